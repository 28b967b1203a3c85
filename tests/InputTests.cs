/*
 * Drives the two keyboard input components with held keys on the example vehicle, with inputs on
 * and a movementRate of 0.5. It then reads the input fields they set on the controls. It checks
 * the sign each key gives, the auto-levelling toggle, and that Delete drives the front bucket once
 * the rear bucket joint is gone. It also checks that disabling the input component zeroes the
 * inputs at once.
 */
using UnityEngine;
using Xunit;
using static VehiclePhysics.Specialized.Tests.Rig;

namespace VehiclePhysics.Specialized.Tests
{

public class InputTests
{
	[Fact]
	public void ExcavatorKeysSetTheInputsToggleAutoLevellingAndAreZeroedOnDisable()
	{
		GameObject root = BackhoeLoaderExample.Build();
		var excavator = root.GetComponent<ExcavatorLoaderControl>();
		var input = root.GetComponent<ExcavatorLoaderControlInput>();
		input.movementRate = 0.5f;
		root.SetActive(true);

		Run(root, 1, KeyCode.Comma, KeyCode.PageDown, KeyCode.Home, KeyCode.Delete);
		// The order is swing, boom, arm, rear bucket, front bucket. So Comma gives -0.5 to the
		// swing, PageDown +0.5 to the boom, Home -0.5 to the arm and Delete +0.5 to the rear
		// bucket.
		Assert.Equal(new[] { -0.5f, 0.5f, -0.5f, 0.5f, 0.0f }, Inputs(excavator));
		Run(root, 1, KeyCode.Period, KeyCode.PageUp, KeyCode.End, KeyCode.Insert, KeyCode.LeftControl);
		Assert.Equal(new[] { 0.5f, -0.5f, 0.5f, 0.0f, -0.5f }, Inputs(excavator));

		Run(root, 2, KeyCode.KeypadDivide);
		Assert.True(excavator.autoLevelling);
		// A frame with no keys releases KeypadDivide, so the next hold counts as a fresh key-down.
		Run(root, 1);
		Run(root, 2, KeyCode.KeypadDivide);
		Assert.False(excavator.autoLevelling);

		excavator.rearBucketJoint = null;
		Run(root, 1, KeyCode.Delete);
		Assert.Equal(new[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.5f }, Inputs(excavator));

		Run(root, 1, KeyCode.Comma);
		// In the stub, disabling sends OnDisable at once, so the inputs are already zero without
		// running a frame.
		input.enabled = false;
		Assert.Equal(new[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f }, Inputs(excavator));
	}


	static float[] Inputs(ExcavatorLoaderControl e)
	{
		return new[] { e.swingInput, e.boomInput, e.armInput, e.rearBucketInput, e.frontBucketInput };
	}


	[Fact]
	public void StabilizerKeysSetEachSideAndAreZeroedOnDisable()
	{
		GameObject root = BackhoeLoaderExample.Build();
		var stabilizers = root.GetComponent<StabilizersControl>();
		var input = root.GetComponent<StabilizersControlInput>();
		input.movementRate = 0.5f;
		root.SetActive(true);

		Run(root, 1, KeyCode.Keypad2, KeyCode.Keypad6);
		Assert.Equal(0.5f, stabilizers.leftInput);
		Assert.Equal(-0.5f, stabilizers.rightInput);
		Run(root, 1, KeyCode.Keypad5, KeyCode.Keypad3);
		Assert.Equal(-0.5f, stabilizers.leftInput);
		Assert.Equal(0.5f, stabilizers.rightInput);

		input.enabled = false;
		Assert.Equal(0.0f, stabilizers.leftInput);
		Assert.Equal(0.0f, stabilizers.rightInput);
	}
}

} // namespace VehiclePhysics.Specialized.Tests
