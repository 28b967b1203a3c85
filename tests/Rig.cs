using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VehiclePhysics.Specialized.Tests
{

/// <summary>
/// Tests run one at a time, since Input, Time and Console are process-wide statics.
/// </summary>
static class Rig
{
	public const float dt = BackhoeLoaderExample.frameTime;


	// The example's vehicle, still inactive, its keyboard inputs off so that a test sets the controls' inputs itself
	public static GameObject Build()
	{
		GameObject root = BackhoeLoaderExample.Build();
		root.GetComponent<ExcavatorLoaderControlInput>().enabled = false;
		root.GetComponent<StabilizersControlInput>().enabled = false;
		return root;
	}


	public static void Run(GameObject root, int frames, params KeyCode[] keys)
	{
		for (int i = 0; i < frames; i++) root.RunFrame(dt, keys);
	}


	public static void AssertSameRotation(Quaternion expected, Quaternion actual)
	{
		var forward = new Vector3(0.0f, 0.0f, 1.0f);
		// Only where each rotation sends +z is compared, so rotations that differ only about z
		// count as equal.
		Assert.True(Vector3.Distance(expected * forward, actual * forward) < 1e-4f);
	}
}

} // namespace VehiclePhysics.Specialized.Tests
