/*
 * Tests ExcavatorLoaderControl on the example vehicle with its keyboard input turned off. Each
 * test builds an inactive root, sets fields on the control, activates the root and runs frames of
 * dt seconds. It then compares positions, joint targets and transforms with values worked out from
 * the rates and angle ranges. The tests cover smoothed motion and clamping, the swing limit,
 * energy sharing between swing and hydraulics, and auto-levelling. With auto-levelling on, the
 * rear bucket pivot moves along one axis at a time, and motion past a limit is refused.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static VehiclePhysics.Specialized.Tests.Rig;

namespace VehiclePhysics.Specialized.Tests
{

public class ExcavatorLoaderControlTests
{
	[Fact]
	public void HeldInputsMoveEachPartAtItsRateAndTheJointsAndVisualsFollow()
	{
		GameObject root = Build();
		var excavator = root.GetComponent<ExcavatorLoaderControl>();
		// The arm is driven at -1 below, so this contract rate is the one checked.
		excavator.armContractRate = 0.25f;
		root.SetActive(true);

		// A frame with zero inputs sets the joints to the start positions. The boom starts at 0.5,
		// which with the example's symmetric range means 0 degrees.
		Run(root, 1);
		AssertJointsAndVisualsFollow(excavator);
		Assert.Equal(0.5f, excavator.boomPosition);

		excavator.swingInput = 1.0f;
		excavator.boomInput = 1.0f;
		excavator.armInput = -1.0f;
		excavator.rearBucketInput = 1.0f;
		excavator.frontBucketInput = -1.0f;
		Run(root, 1);

		// Smoothed: the first frame's input is its sensitivity times the frame time
		Assert.Equal(1.0f * dt * 0.1f * dt, excavator.swingPosition, 6);
		// For example, the boom's input reaches 3 × 0.02 = 0.06 in the first frame and moves it
		// 0.06 × 0.2 × 0.02 = 0.00024. That takes it to 0.50024.
		Assert.Equal(0.5f + 3.0f * dt * 0.2f * dt, excavator.boomPosition, 6);
		Assert.Equal(0.5f - 4.0f * dt * 0.25f * dt, excavator.armPosition, 6);
		Assert.Equal(0.5f + 5.0f * dt * 0.3f * dt, excavator.rearBucketPosition, 6);
		// The front bucket is driven downward from 0, so it stays clamped at 0.
		Assert.Equal(0.0f, excavator.frontBucketPosition);

		// After 60 frames the smoothed inputs are at full ±1. From then on one frame moves each
		// part by its rate times dt, for example 0.2 × 0.02 = 0.004 for the boom.
		Run(root, 60);
		float swing = excavator.swingPosition, boom = excavator.boomPosition, arm = excavator.armPosition, bucket = excavator.rearBucketPosition;
		Run(root, 1);
		Assert.Equal(0.1f * dt, excavator.swingPosition - swing, 5);
		Assert.Equal(0.2f * dt, excavator.boomPosition - boom, 5);
		Assert.Equal(-0.25f * dt, excavator.armPosition - arm, 5);
		Assert.Equal(0.3f * dt, excavator.rearBucketPosition - bucket, 5);
		AssertJointsAndVisualsFollow(excavator);

		// 200 more frames drive the boom and the rear bucket to 1 and the arm to 0. The swing is
		// not checked because it is not limited by default.
		Run(root, 200);
		Assert.Equal(1.0f, excavator.boomPosition);
		Assert.Equal(0.0f, excavator.armPosition);
		Assert.Equal(1.0f, excavator.rearBucketPosition);
		AssertJointsAndVisualsFollow(excavator);
	}


	/// <summary>
	/// The swing turns 360 degrees per unit of position about up. The boom and the arm interpolate
	/// between their minimum and maximum angles. The rear bucket turns 150 degrees and the front
	/// bucket 60 degrees per unit, both about right.
	/// </summary>
	static void AssertJointsAndVisualsFollow(ExcavatorLoaderControl excavator)
	{
		AssertJointAndVisual(excavator.swingJoint, excavator.swingTransform, 360.0f * excavator.swingPosition, Vector3.up);
		AssertJointAndVisual(excavator.boomJoint, excavator.boomTransform, Mathf.Lerp(excavator.minBoomAngle, excavator.maxBoomAngle, excavator.boomPosition), Vector3.right);
		AssertJointAndVisual(excavator.armJoint, excavator.armTransform, Mathf.Lerp(excavator.minArmAngle, excavator.maxArmAngle, excavator.armPosition), Vector3.right);
		AssertJointAndVisual(excavator.rearBucketJoint, excavator.rearBucketTransform, 150.0f * excavator.rearBucketPosition, Vector3.right);
		AssertJointAndVisual(excavator.frontBucketJoint, excavator.frontBucketTransform, 60.0f * excavator.frontBucketPosition, Vector3.right);
	}


	/// <summary>
	/// The target is the negative angle. The stub joint applies referenceRotation times the inverse
	/// of targetRotation, so the joint's local rotation comes out at +angle, and the visual must
	/// equal it exactly.
	/// </summary>
	static void AssertJointAndVisual(VPVehicleJoint joint, Transform visual, float angle, Vector3 axis)
	{
		AssertSameRotation(Quaternion.AngleAxis(-angle, axis), joint.targetRotation);
		AssertSameRotation(Quaternion.AngleAxis(angle, axis), joint.transform.localRotation);
		Assert.Equal(joint.transform.localRotation, visual.localRotation);
	}


	[Fact]
	public void TheSwingStaysWithinItsAnglesWhenLimitedAndTurnsOnPastARevolutionWhenNot()
	{
		GameObject limitedRoot = Build();
		GameObject freeRoot = Build();
		var limited = limitedRoot.GetComponent<ExcavatorLoaderControl>();
		var free = freeRoot.GetComponent<ExcavatorLoaderControl>();
		limited.swingLimit = true;
		limitedRoot.SetActive(true);
		freeRoot.SetActive(true);
		limited.swingInput = 1.0f;
		free.swingInput = 1.0f;

		// 1100 frames are 22 s. At 0.1 per second the free swing reaches a little under 2.2 once
		// the smoothing ramp is counted, hence the check for more than 2.0.
		Run(limitedRoot, 1100);
		Run(freeRoot, 1100);
		Assert.Equal(1.0f, limited.swingPosition);
		// With the limit on, position 1 stands for +90 degrees and position 0 below for -90
		// degrees. The free swing's angle is 360 degrees times its position.
		AssertSameRotation(Quaternion.AngleAxis(90.0f, Vector3.up), limited.swingJoint.transform.localRotation);
		Assert.True(free.swingPosition > 2.0f);
		AssertSameRotation(Quaternion.AngleAxis(360.0f * free.swingPosition, Vector3.up), free.swingJoint.transform.localRotation);

		limited.swingInput = -1.0f;
		Run(limitedRoot, 1100);
		Assert.Equal(0.0f, limited.swingPosition);
		AssertSameRotation(Quaternion.AngleAxis(-90.0f, Vector3.up), limited.swingJoint.transform.localRotation);
	}


	[Fact]
	public void EnergyServesTheSwingBeforeTheHydraulicsAndAMissingProviderOnlyWarns()
	{
		GameObject limitedRoot = Build();
		GameObject unlimitedRoot = Build();
		BackhoeLoaderExample.UseEnergyProvider(limitedRoot, 110000.0f);
		var limited = limitedRoot.GetComponent<ExcavatorLoaderControl>();
		var unlimited = unlimitedRoot.GetComponent<ExcavatorLoaderControl>();
		unlimited.useEnergyProvider = true;

		TextWriter error = Console.Error;
		var warnings = new StringWriter();
		Console.SetError(warnings);
		limitedRoot.SetActive(true);
		unlimitedRoot.SetActive(true);
		Console.SetError(error);
		// The error stream is captured only around activation. The warning comes from the root
		// that has useEnergyProvider on but no provider. That root then moves at full rate, as the
		// next check shows.
		Assert.Contains("doesn't have an energy provider", warnings.ToString());

		foreach (ExcavatorLoaderControl excavator in new[] { limited, unlimited })
		{
			excavator.swingInput = 1.0f;
			excavator.boomInput = 1.0f;
		}
		// After 60 frames the smoothed inputs are at full, so the single frame that follows
		// measures the rates alone.
		Run(limitedRoot, 60);
		Run(unlimitedRoot, 60);
		float limitedSwing = limited.swingPosition, limitedBoom = limited.boomPosition;
		float unlimitedSwing = unlimited.swingPosition, unlimitedBoom = unlimited.boomPosition;
		Run(limitedRoot, 1);
		Run(unlimitedRoot, 1);

		// The swing demands 100000 and gets it; the hydraulics demand 25000 and get the 10000 left
		Assert.Equal(0.2f * dt, unlimited.boomPosition - unlimitedBoom, 5);
		Assert.Equal(unlimited.swingPosition - unlimitedSwing, limited.swingPosition - limitedSwing, 6);
		// The hydraulics get 10000 of the 25000 they demand, which is 0.4. So the limited boom
		// moves 0.4 times as far as the unlimited one.
		Assert.Equal(0.4f * (unlimited.boomPosition - unlimitedBoom), limited.boomPosition - limitedBoom, 6);
	}


	/// <summary>
	/// Gives the angle of the transform's world forward direction in the y-z plane, in degrees.
	/// </summary>
	static float Pitch(Transform transform)
	{
		Vector3 forward = transform.forward;
		return Mathf.Atan2(forward.y, forward.z) * Mathf.Rad2Deg;
	}


	[Fact]
	public void AutoLevellingMovesTheBucketPivotAlongOneAxisHoldsItsPitchAndRefusesWhatTheLimitsCannotReach()
	{
		GameObject root = Build();
		var excavator = root.GetComponent<ExcavatorLoaderControl>();
		excavator.enableAutoLevelling = true;
		root.SetActive(true);
		Run(root, 1);
		Assert.True(excavator.autoLevelling);

		// The rear bucket hinges at this anchor, which moves with the arm.
		Transform pivot = excavator.rearBucketJoint.otherAnchor;
		Vector3 start = pivot.position;
		float pitch = Pitch(excavator.rearBucketTransform);

		excavator.boomInput = 1.0f;
		Run(root, 30);
		excavator.boomInput = 0.0f;
		// Twenty idle frames let the smoothed boom input decay before the pivot is measured.
		Run(root, 20);
		Vector3 moved = pivot.position;
		Assert.Equal(start.y, moved.y, 4);
		Assert.True(moved.z < start.z - 0.5f);
		Assert.Equal(pitch, Pitch(excavator.rearBucketTransform), 2);

		excavator.armInput = 1.0f;
		Run(root, 30);
		Assert.Equal(moved.z, pivot.position.z, 4);
		Assert.True(pivot.position.y > moved.y + 0.5f);
		Assert.Equal(pitch, Pitch(excavator.rearBucketTransform), 2);

		// Downward the boom's limit is reached first, then outward the arm's: the pivot stops on its line, and a
		// refused motion is not stored up
		AssertRefusedAndNotStoredUp(root, pivot, input => excavator.armInput = input, position => position.z);
		// The arm input is zeroed so that only the boom moves in the second check.
		excavator.armInput = 0.0f;
		AssertRefusedAndNotStoredUp(root, pivot, input => excavator.boomInput = input, position => position.y);
	}


	/// <summary>
	/// Lets the previous motion settle, then drives the input to -1 for 300 frames until a limit
	/// stops the pivot. It checks that the held coordinate did not change and that 10 more frames
	/// move nothing. Finally it reverses the input and expects motion within 25 frames, which shows
	/// that no refused motion was stored up.
	/// </summary>
	static void AssertRefusedAndNotStoredUp(GameObject root, Transform pivot, Action<float> setInput, Func<Vector3, float> heldCoordinate)
	{
		Run(root, 20);
		float held = heldCoordinate(pivot.position);
		setInput(-1.0f);
		Run(root, 300);
		Vector3 stopped = pivot.position;
		Assert.Equal(held, heldCoordinate(stopped), 4);
		Run(root, 10);
		Assert.Equal(stopped, pivot.position);

		setInput(1.0f);
		Run(root, 25);
		Assert.NotEqual(stopped, pivot.position);
	}


	[Fact]
	public void AutoLevellingCannotBeSwitchedOnBeforeTheFirstRunOrWithoutItsJointsAndAnchors()
	{
		GameObject root = Build();
		var excavator = root.GetComponent<ExcavatorLoaderControl>();
		root.SetActive(true);
		// autoLevelling is set after activation but before any frame has run. It still reads false
		// after the frame, so the setting was refused.
		excavator.autoLevelling = true;
		Run(root, 1);
		Assert.False(excavator.autoLevelling);

		Transform armPivot = excavator.armJoint.otherAnchor;
		// Without the arm's pivot anchor, auto-levelling is reported unsupported and the setter
		// refuses it. Once the anchor is restored, after the first run, the setter accepts it.
		excavator.armJoint.otherAnchor = null;
		Assert.False(excavator.autoLevellingSupported);
		excavator.autoLevelling = true;
		Assert.False(excavator.autoLevelling);

		excavator.armJoint.otherAnchor = armPivot;
		excavator.autoLevelling = true;
		Assert.True(excavator.autoLevelling);
	}
}

} // namespace VehiclePhysics.Specialized.Tests
