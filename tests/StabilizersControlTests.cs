/*
 * Runs the stabilizers with both visuals moved under a separate object raised 2 units. It does
 * this once with visualsInWorldCoordinates off and once with it on. Each side moves at 0.1 per
 * second times its input, with no smoothing, and is clamped to 0..1. A position maps to a joint
 * height that starts at stowedPosition (-0.25) and rises 0.75 per unit.
 */
using UnityEngine;
using Xunit;
using static VehiclePhysics.Specialized.Tests.Rig;

namespace VehiclePhysics.Specialized.Tests
{

public class StabilizersControlTests
{
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void InputsMoveEachStabilizerBetweenStowedAndDeployedAndTheVisualsFollow(bool visualsInWorldCoordinates)
	{
		GameObject root = Build();
		var stabilizers = root.GetComponent<StabilizersControl>();
		stabilizers.visualsInWorldCoordinates = visualsInWorldCoordinates;
		stabilizers.stowedPosition = -0.25f;

		// The visuals in a frame of their own, away from the vehicle's
		var visuals = new GameObject("Visuals");
		visuals.transform.localPosition = new Vector3(0.0f, 2.0f, 0.0f);
		stabilizers.leftStabilizer.transform.parent = visuals.transform;
		stabilizers.rightStabilizer.transform.parent = visuals.transform;
		root.SetActive(true);

		stabilizers.leftInput = 1.0f;
		stabilizers.rightInput = 0.5f;
		Run(root, 10);
		// Ten frames at input 1 give 10 × 0.1 × 0.02 = 0.02. The right side, at input 0.5, gets
		// half of that.
		Assert.Equal(10 * 0.1f * dt, stabilizers.leftPosition, 6);
		Assert.Equal(10 * 0.05f * dt, stabilizers.rightPosition, 6);
		AssertStabilizer(stabilizers, stabilizers.leftStabilizer, stabilizers.leftPosition);
		AssertStabilizer(stabilizers, stabilizers.rightStabilizer, stabilizers.rightPosition);

		stabilizers.rightInput = -1.0f;
		Run(root, 1000);
		Assert.Equal(1.0f, stabilizers.leftPosition);
		Assert.Equal(0.0f, stabilizers.rightPosition);
		AssertStabilizer(stabilizers, stabilizers.leftStabilizer, 1.0f);
		AssertStabilizer(stabilizers, stabilizers.rightStabilizer, 0.0f);
	}


	static void AssertStabilizer(StabilizersControl stabilizers, StabilizersControl.Stabilizer stabilizer, float position)
	{
		Transform joint = stabilizer.joint.transform;
		// For example, position 1 gives -0.25 + 0.75 = 0.5. The joint's local y then becomes 0.5 +
		// 0.5 = 1.0, since Build put the joint at y 0.5.
		float height = -0.25f + 0.75f * position;
		Assert.Equal(height, stabilizer.joint.targetPosition.y, 5);
		Assert.Equal(0.5f + height, joint.localPosition.y, 5);
		// In world mode the visual lands on the joint's world position, even though its parent is
		// raised 2. Otherwise the local position is copied, so the visual sits 2 higher.
		if (stabilizers.visualsInWorldCoordinates) Assert.Equal(0.0f, Vector3.Distance(joint.position, stabilizer.transform.position), 5);
		else Assert.Equal(joint.localPosition, stabilizer.transform.localPosition);
	}
}

} // namespace VehiclePhysics.Specialized.Tests
