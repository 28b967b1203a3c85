// The example: does the hosts' part for the components of src/. It builds one backhoe loader as a Unity scene would
// hold it, then reads lines "FRAMES [KEY ...]" from standard input, holds those keys for FRAMES frames of 0.02 s
// and prints the vehicle's state after each line.
using System;
using System.Globalization;
using UnityEngine;

namespace VehiclePhysics.Specialized
{

/// <summary>
/// Builds the example vehicle and runs it from standard input. Build and UseEnergyProvider are also
/// called by the tests.
/// </summary>
public static class BackhoeLoaderExample
{
	/// <summary>
	/// Each frame that Main runs lasts this long, and Time.deltaTime gets this value. The tests' dt
	/// is this same constant.
	/// </summary>
	public const float frameTime = 0.02f;


	// Returns the vehicle's root still inactive, so that a setting can be changed before SetActive(true)
	public static GameObject Build()
	{
		var root = new GameObject("Backhoe Loader");
		// The root is deactivated before any component is added, so no Awake or OnEnable runs
		// until SetActive(true). By then the joints and the caller's settings are all in place.
		root.SetActive(false);
		root.AddComponent<VehicleBase>();
		var excavator = root.AddComponent<ExcavatorLoaderControl>();
		root.AddComponent<ExcavatorLoaderControlInput>();
		var stabilizers = root.AddComponent<StabilizersControl>();
		root.AddComponent<StabilizersControlInput>();

		// Auto-levelling takes the start pose as the boom's and arm's zero angle: their ranges are centred on it
		excavator.minBoomAngle = -50.0f;
		excavator.maxBoomAngle = 50.0f;
		excavator.minArmAngle = -60.0f;
		excavator.maxArmAngle = 60.0f;

		// Boom connected to swing, arm to boom, bucket to arm; each visual placed as its part
		Transform body = root.transform;
		excavator.swingJoint = AddJoint(body, body, "Swing", new Vector3(0.0f, 1.0f, 1.0f), out excavator.swingTransform);
		excavator.boomJoint = AddJoint(excavator.swingJoint.transform, excavator.swingTransform, "Boom", new Vector3(0.0f, 0.5f, 0.5f), out excavator.boomTransform);
		excavator.armJoint = AddJoint(excavator.boomJoint.transform, excavator.boomTransform, "Arm", new Vector3(0.0f, 2.0f, 2.0f), out excavator.armTransform);
		excavator.rearBucketJoint = AddJoint(excavator.armJoint.transform, excavator.armTransform, "Rear Bucket", new Vector3(0.0f, -2.0f, 1.0f), out excavator.rearBucketTransform);
		// The front bucket and both stabilizers hang from the body, not from the swing, so turning
		// the swing leaves them where they are.
		excavator.frontBucketJoint = AddJoint(body, body, "Front Bucket", new Vector3(0.0f, 0.5f, -2.5f), out excavator.frontBucketTransform);
		stabilizers.leftStabilizer.joint = AddJoint(body, body, "Left Stabilizer", new Vector3(-1.0f, 0.5f, 0.5f), out stabilizers.leftStabilizer.transform);
		stabilizers.rightStabilizer.joint = AddJoint(body, body, "Right Stabilizer", new Vector3(1.0f, 0.5f, 0.5f), out stabilizers.rightStabilizer.transform);
		return root;
	}


	/// <summary>
	/// Call this before the root is activated. The tests show that a control with useEnergyProvider
	/// on and no provider only prints a warning at activation.
	/// </summary>
	public static void UseEnergyProvider(GameObject root, float energyPerStep)
	{
		// VehicleBase hands this provider out through GetInternalObject. It calls Deliver after
		// the FixedUpdateVehicle of its behaviours.
		root.GetComponent<VehicleBase>().energyProvider = new EnergyProvider { energyPerStep = energyPerStep };
		root.GetComponent<ExcavatorLoaderControl>().useEnergyProvider = true;
	}


	/// <summary>
	/// Makes a joint object at the pivot under the parent and returns it. The joint's own anchor
	/// sits at the joint's origin, and the other anchor sits under the parent at the same pivot, so
	/// the two coincide at the start. The visual goes under parentVisual at the same local pivot,
	/// so the visual chain mirrors the joint chain.
	/// </summary>
	static VPVehicleJoint AddJoint(Transform parent, Transform parentVisual, string name, Vector3 pivot, out Transform visual)
	{
		VPVehicleJoint joint = AddChild(parent, name, pivot).gameObject.AddComponent<VPVehicleJoint>();
		// A zero local position puts this anchor on the joint's own origin, so it moves with the
		// joint.
		joint.thisAnchor = AddChild(joint.transform, name + " Anchor", new Vector3(0.0f, 0.0f, 0.0f));
		// This anchor stays fixed to the parent while the joint moves.
		joint.otherAnchor = AddChild(parent, name + " Pivot", pivot);
		visual = AddChild(parentVisual, name + " Visual", pivot);
		return joint;
	}


	static Transform AddChild(Transform parent, string name, Vector3 localPosition)
	{
		Transform child = new GameObject(name).transform;
		child.parent = parent;
		child.localPosition = localPosition;
		return child;
	}


	/// <summary>
	/// Returns 1 for bad arguments without running anything. It returns 0 once standard input ends.
	/// </summary>
	public static int Main(string[] args)
	{
		GameObject root = Build();
		float energyPerStep = 0.0f;
		if (args.Length > 0)
		{
			// Only the exact form "--energy N" is accepted. N is parsed with the invariant
			// culture, so "110000" or "1.5" reads the same under any locale.
			if (args.Length != 2 || args[0] != "--energy" || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out energyPerStep))
			{
				Console.Error.WriteLine("Usage: example [--energy N]");
				return 1;
			}
			UseEnergyProvider(root, energyPerStep);
		}
		// Activation runs Awake and OnEnable here, after any energy provider has been set.
		root.SetActive(true);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Empty entries are dropped, so repeated spaces do no harm. Tabs do not separate
			// words.
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// A blank line prints nothing and runs no frames.
			if (words.Length == 0) continue;

			var keys = new KeyCode[words.Length - 1];
			// A negative or non-numeric count prints a message, and the line is skipped without
			// running a frame. "0" is accepted: it runs nothing but still prints the state.
			if (!int.TryParse(words[0], out int frames) || frames < 0)
			{
				Console.WriteLine("Not a frame count: " + words[0]);
				continue;
			}
			string unknown = null;
			// The loop stops at the first unknown key, and only that key is reported. For example,
			// "5 Bogus" prints "Unknown key: Bogus" and runs no frames.
			for (int i = 1; i < words.Length && unknown == null; i++)
			{
				// IsDefined with a string matches names exactly and case-sensitively, so "comma"
				// or "3" counts as unknown.
				if (Enum.IsDefined(typeof(KeyCode), words[i])) keys[i - 1] = Enum.Parse<KeyCode>(words[i]);
				else unknown = words[i];
			}
			if (unknown != null)
			{
				Console.WriteLine("Unknown key: " + unknown);
				continue;
			}

			// The same keys are held in every frame. GetKeyDown sees a key only in the first frame
			// where it was not held before, and that includes the last frame of the previous line.
			for (int i = 0; i < frames; i++) root.RunFrame(frameTime, keys);
			// Each accepted line prints one state line, after all of its frames have run.
			Console.WriteLine(State(root));
		}
		return 0;
	}


	static string State(GameObject root)
	{
		var excavator = root.GetComponent<ExcavatorLoaderControl>();
		var stabilizers = root.GetComponent<StabilizersControl>();
		Transform bucket = excavator.rearBucketTransform;
		// The bucket's forward direction is taken in the swing visual's frame, so turning the
		// swing leaves the pitch alone. Forward (0, 0, 1) gives 0 degrees and (0, 1, 0) gives 90.
		Vector3 forward = excavator.swingTransform.InverseTransformVector(bucket.forward);
		float pitch = Mathf.Atan2(forward.y, forward.z) * Mathf.Rad2Deg;
		return string.Format(CultureInfo.InvariantCulture,
			"swing {0:0.000} boom {1:0.000} arm {2:0.000} rear bucket {3:0.000} front bucket {4:0.000} auto-levelling {5}" +
			" | rear bucket at ({6:0.000}, {7:0.000}, {8:0.000}) pitch {9:0.00}" +
			" | stabilizers left {10:0.000} at height {11:0.000}, right {12:0.000} at height {13:0.000}",
			excavator.swingPosition, excavator.boomPosition, excavator.armPosition, excavator.rearBucketPosition,
			excavator.frontBucketPosition, excavator.autoLevelling ? "on" : "off",
			bucket.position.x, bucket.position.y, bucket.position.z, pitch,
			stabilizers.leftPosition, stabilizers.leftStabilizer.transform.position.y,
			stabilizers.rightPosition, stabilizers.rightStabilizer.transform.position.y);
	}
}

} // namespace VehiclePhysics.Specialized
