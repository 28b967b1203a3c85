/*
 * Drives an excavator-loader's swing, boom, arm, rear bucket and front bucket joints from axis
 * inputs in -1..1. Each fixed step, the inputs are scaled by the share of energy an optional
 * EnergyProvider delivers, smoothed, and integrated into normalized positions. Those positions are
 * mapped to angles between per-part limits and set as joint target rotations, and LateUpdate then
 * copies the joint rotations to the visual transforms. On the first fixed step after enabling, the
 * joints are snapped straight to their start angles and the boom and arm geometry is measured.
 * Auto-levelling uses that geometry to turn boom and arm input into motion of the bucket hinge
 * point in a distance/height plane, solving the joint angles with the law of cosines. A companion
 * input component reads keys every fixed step and writes the five input fields.
 */
using UnityEngine;
using IxberelCommonTools;

namespace VehiclePhysics.Specialized
{

public class ExcavatorLoaderControl : VehicleBehaviour
{
	[Header("Rig & Visuals")]
	public VPVehicleJoint swingJoint;
	public Transform swingTransform;
	public VPVehicleJoint boomJoint;
	public Transform boomTransform;
	public VPVehicleJoint armJoint;
	public Transform armTransform;
	public VPVehicleJoint rearBucketJoint;
	public Transform rearBucketTransform;
	public VPVehicleJoint frontBucketJoint;
	public Transform frontBucketTransform;

	[Header("Motion Limits")]
	public bool swingLimit = false;
	[Space(5)]
	public float minSwingAngle = -90.0f;
	public float maxSwingAngle = 90.0f;
	[Space(5)]
	public float minBoomAngle = 0.0f;
	public float maxBoomAngle = 100.0f;
	public float minArmAngle = 0.0f;
	public float maxArmAngle = 100.0f;
	[Space(5)]
	public float lowMinRearBucketAngle = 0.0f;
	public float lowMaxRearBucketAngle = 150.0f;
	public float highMinRearBucketAngle = 0.0f;
	public float highMaxRearBucketAngle = 150.0f;
	[Space(5)]
	public float minFrontBucketAngle = 0.0f;
	public float maxFrontBucketAngle = 60.0f;

	[Header("Motion Rates")]
	public float swingRate = 0.1f;
	[Space(3)]
	public float boomContractRate = 0.2f;
	public float boomExtendRate = 0.2f;
	[Space(3)]
	public float armContractRate = 0.3f;
	public float armExtendRate = 0.3f;
	[Space(3)]
	public float rearBucketContractRate = 0.3f;
	public float rearBucketExtendRate = 0.3f;
	[Space(3)]
	public float frontBucketContractRate = 0.5f;
	public float frontBucketExtendRate = 0.5f;
	[Space(3)]
	public float autoLeveledMotionRate = 1.5f;

	[Header("Startup"), Range(0.0f, 1.0f)]
	public float swingStartPosition = 0.0f;
	[Range(0.0f, 1.0f)] public float boomStartPosition = 0.5f;
	[Range(0.0f, 1.0f)] public float armStartPosition = 0.5f;
	[Range(0.0f, 1.0f)] public float rearBucketStartPosition = 0.5f;
	[Range(0.0f, 1.0f)] public float frontBucketStartPosition = 0.0f;
	/// <summary>
	/// Applied at the end of the first fixed step through the autoLevelling setter, so it only
	/// takes effect when autoLevellingSupported is true.
	/// </summary>
	public bool enableAutoLevelling = false;

	[Header("Energy consumption")]
	public bool useEnergyProvider = false;
	public float maxSwingEnergy = 100000.0f;
	public float maxHydrodynamicsEnergy = 100000.0f;

	/// <summary>
	/// Passed to EnergyProvider.RegisterOutput together with the matching output.
	/// </summary>
	public int swingPriority = 1;
	public int hydrodynamicsPriority = 2;

	[Header("Inputs"), Range(-1.0f, 1.0f)]
	public float swingInput = 0.0f;
	[Range(-1.0f, 1.0f)] public float boomInput = 0.0f;
	[Range(-1.0f, 1.0f)] public float armInput = 0.0f;
	[Range(-1.0f, 1.0f)] public float rearBucketInput = 0.0f;
	[Range(-1.0f, 1.0f)] public float frontBucketInput = 0.0f;

	[Header("Input Smoothing")]
	public float swingInputSensitivity = 1.0f;
	public float swingInputGravity = 1.0f;
	[Space(3)]
	public float boomInputSensitivity = 3.0f;
	public float boomInputGravity = 3.0f;
	[Space(3)]
	public float armInputSensitivity = 4.0f;
	public float armInputGravity = 4.0f;
	[Space(3)]
	public float rearBucketInputSensitivity = 5.0f;
	public float rearBucketInputGravity = 5.0f;
	[Space(3)]
	public float frontBucketInputSensitivity = 8.0f;
	public float frontBucketInputGravity = 8.0f;

	[Header("Debug")]
	public bool showDebugLabels = false;


	/// <summary>
	/// The swing position can leave 0..1 when swingLimit is false.
	/// </summary>
	float m_swingPosition = 0.0f;			// 0...1 (revolution)
	float m_boomPosition = 0.0f;            // 0...1 (input power)
	float m_armPosition = 0.0f;             // 0...1 (input power)
	float m_rearBucketPosition = 0.0f;      // 0...1 (input power)
	float m_frontBucketPosition = 0.0f;     // 0...1 (input power)

	public float swingPosition { get { return m_swingPosition; } }
	public float boomPosition { get { return m_boomPosition; } }
	public float armPosition { get { return m_armPosition; } }
	public float rearBucketPosition { get { return m_rearBucketPosition; } }
	public float frontBucketPosition { get { return m_frontBucketPosition; } }

	/// <summary>
	/// True from OnEnableVehicle until the end of the first FixedUpdateVehicle. While it is set,
	/// joint transforms are snapped directly and auto-levelling cannot be switched on.
	/// </summary>
	bool m_firstRun = false;
	float m_effectiveSwingInput = 0.0f;
	float m_effectiveBoomInput = 0.0f;
	float m_effectiveArmInput = 0.0f;
	float m_effectiveRearBucketInput = 0.0f;
	float m_effectiveFrontBucketInput = 0.0f;

	EnergyProvider.Output m_swingEnergyOutput;
	EnergyProvider.Output m_hydrodynamicsEnergyOutput;

	bool m_autoLevelling = false;
	/// <summary>
	/// The bucket hinge point in the local space of boomJoint.otherAnchor: height is local y, and
	/// the distance field holds local z.
	/// </summary>
	float m_autoLevellingHeight = 0.0f;
	float m_autoLevellingDist = 0.0f;
	/// <summary>
	/// Lengths and reference angles are measured once on the first run and reused by the
	/// auto-levelling solver.
	/// </summary>
	float m_boomLen = 0.0f;
	float m_armLen = 0.0f;
	float m_boomReferenceAngle = 0.0f;
	float m_armReferenceAngle = 0.0f;

	public bool autoLevelling
	{
		get
		{
			// Reports false during the first run, even if the flag is set.
			return m_autoLevelling && isActiveAndEnabled && m_firstRun == false;
		}
		set
		{
			// Requests are ignored while the component is disabled, before the first step has
			// finished, or without the required joints and anchors. This is why
			// enableAutoLevelling is applied only after the first step.
			if ((isActiveAndEnabled == false) || (m_firstRun == true) || (autoLevellingSupported == false)) return;

			// Captures the current bucket point before setting the flag, so levelling starts from
			// the present pose.
			if (value == true) EnableAutoLevelling();
			m_autoLevelling = value;
		}
	}

	public bool autoLevellingSupported
	{
		get
		{
			// These supply the three points the solver needs: the boom pivot, the boom-arm joint
			// and the arm-bucket joint, plus the boom's other anchor as the measuring frame.
			return boomJoint != null && armJoint != null && rearBucketJoint != null && boomJoint.thisAnchor != null &&
				   boomJoint.otherAnchor != null && armJoint.otherAnchor != null && rearBucketJoint.otherAnchor != null;
		}
	}

	public override void OnEnableVehicle()
	{
		// Each enable restarts from the start positions with zero smoothed input and
		// auto-levelling off.
		m_swingPosition = swingStartPosition;
		m_boomPosition = boomStartPosition;
		m_armPosition = armStartPosition;
		m_rearBucketPosition = rearBucketStartPosition;
		m_frontBucketPosition = frontBucketStartPosition;
		m_effectiveSwingInput = 0.0f;
		m_effectiveBoomInput = 0.0f;
		m_effectiveArmInput = 0.0f;
		m_effectiveRearBucketInput = 0.0f;
		m_effectiveFrontBucketInput = 0.0f;
		m_autoLevelling = false;
		m_firstRun = true;

		if (useEnergyProvider == true)
		{
			// If no provider is found, both outputs stay null and the energy scaling below is
			// skipped, so the inputs pass through at full strength.
			var energyProvider = vehicle.GetInternalObject(typeof(EnergyProvider)) as EnergyProvider;
			if (energyProvider != null)
			{
				m_swingEnergyOutput = new EnergyProvider.Output();
				m_hydrodynamicsEnergyOutput = new EnergyProvider.Output();
				energyProvider.RegisterOutput(swingPriority, m_swingEnergyOutput);
				energyProvider.RegisterOutput(hydrodynamicsPriority, m_hydrodynamicsEnergyOutput);
			}
			else
			{
				m_swingEnergyOutput = null;
				m_hydrodynamicsEnergyOutput = null;
				DebugLogWarning("This vehicle doesn't have an energy provider. Hydraulic systems will work without restrictions");
			}
		}
		else
		{
			m_swingEnergyOutput = null;
			m_hydrodynamicsEnergyOutput = null;
		}
	}


	public override void FixedUpdateVehicle()
	{
		// Swing

		float effectiveSwingInput = 1.0f;

		// The scale factor is delivered divided by demanded. For example, a maximum of 100000 and
		// an input of 0.5 demand 50000; if 25000 is delivered, the factor is 0.5 and the input
		// becomes 0.25. Zero demand gives a factor of 0.
		if (m_swingEnergyOutput != null)
		{
			m_swingEnergyOutput.maximum = maxSwingEnergy;
			m_swingEnergyOutput.demanded = m_swingEnergyOutput.maximum * MathUtility.FastAbs(swingInput);
			effectiveSwingInput = (m_swingEnergyOutput.demanded > 0.0f) ? m_swingEnergyOutput.delivered / m_swingEnergyOutput.demanded : 0.0f;
		}

		m_effectiveSwingInput = InputUtility.GetBipolarAxis(m_effectiveSwingInput, swingInput * effectiveSwingInput, swingInputSensitivity, swingInputGravity);

		if (swingLimit) m_swingPosition = Mathf.Clamp01(m_swingPosition + m_effectiveSwingInput * swingRate * Time.deltaTime);
		else m_swingPosition += m_effectiveSwingInput * swingRate * Time.deltaTime;

		// Boom, arm and buckets

		float effectiveHydrodynamicsInput = 1.0f;

		if (m_hydrodynamicsEnergyOutput != null)
		{
			m_hydrodynamicsEnergyOutput.maximum = maxHydrodynamicsEnergy;
			// Demand is the maximum times the mean of the four absolute inputs. With full boom and
			// arm input and no other input, that is 100000 * 2 / 4 = 50000. The single resulting
			// factor scales all four inputs.
			m_hydrodynamicsEnergyOutput.demanded = m_hydrodynamicsEnergyOutput.maximum * (MathUtility.FastAbs(boomInput) + MathUtility.FastAbs(armInput) + 
																				  MathUtility.FastAbs(rearBucketInput) + MathUtility.FastAbs(frontBucketInput)) / 4.0f;
			effectiveHydrodynamicsInput = (m_hydrodynamicsEnergyOutput.demanded > 0.0f) ? m_hydrodynamicsEnergyOutput.delivered / m_hydrodynamicsEnergyOutput.demanded : 0.0f;
		}

		m_effectiveBoomInput = InputUtility.GetBipolarAxis(m_effectiveBoomInput, boomInput * effectiveHydrodynamicsInput, boomInputSensitivity, boomInputGravity);
		m_effectiveArmInput = InputUtility.GetBipolarAxis(m_effectiveArmInput, armInput * effectiveHydrodynamicsInput, armInputSensitivity, armInputGravity);
		m_effectiveRearBucketInput = InputUtility.GetBipolarAxis(m_effectiveRearBucketInput, rearBucketInput * effectiveHydrodynamicsInput, rearBucketInputSensitivity, rearBucketInputGravity);
		m_effectiveFrontBucketInput = InputUtility.GetBipolarAxis(m_effectiveFrontBucketInput, frontBucketInput * effectiveHydrodynamicsInput, frontBucketInputSensitivity, frontBucketInputGravity);

		// In auto-levelling, the negated boom input moves the bucket point horizontally and the
		// arm input moves it vertically; these replace the direct boom and arm integration.
		if (m_autoLevelling && !m_firstRun)
		{
			float prevAutoLevellingDist = m_autoLevellingDist;
			float prevAutoLevellingHeight = m_autoLevellingHeight;
			// ClampMagnitude limits diagonal moves: (1, 1) becomes about (0.707, 0.707), so the
			// point's speed never exceeds autoLeveledMotionRate.
			Vector2 inputClamped = Vector2.ClampMagnitude(new Vector2(-m_effectiveBoomInput, m_effectiveArmInput), 1.0f);
			ApplyAutoLevelInput(ref m_autoLevellingDist, inputClamped.x, autoLeveledMotionRate);
			ApplyAutoLevelInput(ref m_autoLevellingHeight, inputClamped.y, autoLeveledMotionRate);
			// Triangle of boom, arm and pivot-to-point line. With boomLen 3, armLen 4 and dist 5:
			// angleB = acos(18/30) ≈ 53.13 degrees and angleC = acos(0) = 90 degrees. angleA is
			// the elevation of the point, and A+B is the boom's angle in that plane.
			float dist = Mathf.Sqrt(m_autoLevellingHeight * m_autoLevellingHeight + m_autoLevellingDist * m_autoLevellingDist);
			float angleA = Mathf.Atan2(m_autoLevellingHeight, m_autoLevellingDist) * Mathf.Rad2Deg;
			float angleB = Mathf.Acos((dist * dist + m_boomLen * m_boomLen - m_armLen * m_armLen) / (2.0f * dist * m_boomLen)) * Mathf.Rad2Deg;
			float currentBoomAngle = angleA + angleB;
			float angleC = Mathf.Acos((m_armLen * m_armLen + m_boomLen * m_boomLen - dist * dist) / (2.0f * m_armLen * m_boomLen)) * Mathf.Rad2Deg;
			// Joint angles are taken as differences from the reference angles measured on the
			// first run, then checked against the same limits used for positions.
			float boomDiff = m_boomReferenceAngle - currentBoomAngle;
			float armDiff = m_armReferenceAngle - angleC;

			// Acos yields NaN when the point is out of reach, for example when dist exceeds
			// boomLen+armLen. In that case, or when a limit would be crossed, the point is
			// restored, so it stays at the last valid pose.
			if (!float.IsNaN(boomDiff) && !float.IsNaN(armDiff) &&
				WithinRange(boomDiff, minBoomAngle, maxBoomAngle) &&
				WithinRange(armDiff, minArmAngle, maxArmAngle))
			{
				float previousBoomPosition = m_boomPosition;
				float previousArmPosition = m_armPosition;

				m_boomPosition = Mathf.InverseLerp(minBoomAngle, maxBoomAngle, boomDiff);
				m_armPosition = Mathf.InverseLerp(minArmAngle, maxArmAngle, armDiff);

				float boomAngleDiff = Mathf.Lerp(minBoomAngle, maxBoomAngle, m_boomPosition) - Mathf.Lerp(minBoomAngle, maxBoomAngle, previousBoomPosition);
				float armAngleDiff = Mathf.Lerp(minArmAngle, maxArmAngle, m_armPosition) - Mathf.Lerp(minArmAngle, maxArmAngle, previousArmPosition);
				ApplyAutoLevellingBucketInput(ref m_rearBucketPosition, boomAngleDiff + armAngleDiff, previousArmPosition, m_armPosition);
			}
			else
			{
				m_autoLevellingDist = prevAutoLevellingDist;
				m_autoLevellingHeight = prevAutoLevellingHeight;
			}
		}
		else
		{
			// Without auto-levelling, the smoothed inputs integrate directly into clamped
			// positions.
			ApplyInput(ref m_boomPosition, m_effectiveBoomInput, boomContractRate, boomExtendRate);
			ApplyInput(ref m_armPosition, m_effectiveArmInput, armContractRate, armExtendRate);
		}

		ApplyInput(ref m_rearBucketPosition, m_effectiveRearBucketInput, rearBucketContractRate, rearBucketExtendRate);
		ApplyInput(ref m_frontBucketPosition, m_effectiveFrontBucketInput, frontBucketContractRate, frontBucketExtendRate);

		// Physics

		if (swingJoint != null)
		{
			float swingAngle = swingLimit ? Mathf.Lerp(minSwingAngle, maxSwingAngle, m_swingPosition) : 360.0f * m_swingPosition;
			// The target is relative to the joint's reference rotation. On the first run the
			// transform is also set directly, so the rig starts in the start pose.
			swingJoint.targetRotation = Quaternion.AngleAxis(-swingAngle, Vector3.up) * swingJoint.referenceRotation;

			if (m_firstRun)
				swingJoint.transform.localRotation = Quaternion.AngleAxis(swingAngle, Vector3.up);
		}

		UpdateAttachmentJoint(boomJoint, minBoomAngle, maxBoomAngle, m_boomPosition);
		UpdateAttachmentJoint(armJoint, minArmAngle, maxArmAngle, m_armPosition);

		if (rearBucketJoint != null)
		{
			// The rear bucket angle depends on the arm position as well, so moving the arm alone
			// changes this target.
			float rearBucketAngle = GetRearBucketAngle(m_rearBucketPosition, m_armPosition);
			rearBucketJoint.targetRotation = Quaternion.AngleAxis(-rearBucketAngle, Vector3.right) * rearBucketJoint.referenceRotation;

			if (m_firstRun)
				rearBucketJoint.transform.localRotation = Quaternion.AngleAxis(rearBucketAngle, Vector3.right);
		}

		UpdateAttachmentJoint(frontBucketJoint, minFrontBucketAngle, maxFrontBucketAngle, m_frontBucketPosition);

		// Visual

		if (m_firstRun)
		{
			// Only available if joints and anchors were combined correctly (boom connected to swing, arm to boom, bucket to arm)
			if (autoLevellingSupported)
			{
				// Read after this step's snap, so the lengths and angles reflect the start pose.
				Vector3 boomStartPoint = boomJoint.thisAnchor.position;
				Vector3 boomJointPoint = armJoint.otherAnchor.position;
				Vector3 armPoint = rearBucketJoint.otherAnchor.position;

				m_boomReferenceAngle = Get2DAngle(boomJoint.otherAnchor.forward, boomJointPoint - boomStartPoint, boomJoint.otherAnchor, true);
				m_armReferenceAngle = Get2DAngle(boomStartPoint - boomJointPoint, armPoint - boomJointPoint, boomJoint.otherAnchor, true);
				m_boomLen = Vector3.Distance(boomStartPoint, boomJointPoint);
				m_armLen = Vector3.Distance(boomJointPoint, armPoint);
			}

			m_firstRun = false;

			// Goes through the property, whose checks now pass because m_firstRun was just
			// cleared.
			if(enableAutoLevelling)
				autoLevelling = true;
		}
	}


	/// <summary>
	/// Copies joint rotations to the visuals after physics, so the visible parts follow the
	/// simulated joints.
	/// </summary>
	void LateUpdate()
	{
		UpdateAttachmentTransform(swingTransform, swingJoint);
		UpdateAttachmentTransform(boomTransform, boomJoint);
		UpdateAttachmentTransform(armTransform, armJoint);
		UpdateAttachmentTransform(rearBucketTransform, rearBucketJoint);
		UpdateAttachmentTransform(frontBucketTransform, frontBucketJoint);
	}


	/// <summary>
	/// Example: input -0.5, contract rate 0.2 and dt 0.02 change the position by -0.002, and the
	/// result is clamped to 0..1.
	/// </summary>
	void ApplyInput(ref float position, float input, float contractRate, float extendRate)
	{
		float rate = (input < 0.0f) ? contractRate : extendRate;
		position = Mathf.Clamp01(position + input * rate * Time.deltaTime);
	}


	void UpdateAttachmentJoint(VPVehicleJoint joint, float minAngle, float maxAngle, float position)
	{
		if (joint != null)
		{
			float angle = Mathf.Lerp(minAngle, maxAngle, position);
			joint.targetRotation = Quaternion.AngleAxis(-angle, Vector3.right) * joint.referenceRotation;

			if (m_firstRun)
				joint.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.right);
		}
	}


	/// <summary>
	/// Example: low/high minimums 0/20, low/high maximums 150/130, arm 0.5 and bucket 0.5 give a
	/// range of 10..140 and an angle of 75.
	/// </summary>
	float GetRearBucketAngle(float bucketPosition, float armPosition)
	{
		float minAngle = Mathf.Lerp(lowMinRearBucketAngle, highMinRearBucketAngle, armPosition);
		float maxAngle = Mathf.Lerp(lowMaxRearBucketAngle, highMaxRearBucketAngle, armPosition);
		return Mathf.Lerp(minAngle, maxAngle, bucketPosition);
	}


	void UpdateAttachmentTransform(Transform trans, VPVehicleJoint joint)
	{
		if (joint != null && trans != null)
			trans.localRotation = joint.transform.localRotation;
	}


	/// <summary>
	/// Converts the rear bucket hinge to the boom anchor's local space; its y and z form the plane
	/// the solver works in.
	/// </summary>
	void EnableAutoLevelling()
	{
		Vector3 bucketEnd = rearBucketJoint.otherAnchor.position;
		Vector3 boomSpace = boomJoint.otherAnchor.InverseTransformPoint(bucketEnd);
		m_autoLevellingHeight = boomSpace.y;
		m_autoLevellingDist = boomSpace.z;
	}


	/// <summary>
	/// Unclamped; the caller rejects unreachable results and restores the previous value.
	/// </summary>
	void ApplyAutoLevelInput(ref float position, float input, float rate)
	{
		position += input * rate * Time.deltaTime;
	}


	/// <summary>
	/// Accepts the limits in either order: with min 100 and max 0, a value of 50 is in range.
	/// </summary>
	bool WithinRange(float value, float min, float max)
	{
		if (min < max) return value >= min && value <= max;
		return value >= max && value <= min;
	}


	/// <summary>
	/// Both vectors are moved into the reference's local space and projected onto its y-z plane,
	/// dropping x. The signed angle comes from atan2 of the 2D cross and dot products, and is then
	/// passed through MathUtility.ClampAngle360 when use360Range is set.
	/// </summary>
	float Get2DAngle(Vector3 from, Vector3 to, Transform reference, bool use360Range = true)
	{
		to = reference.InverseTransformVector(to);
		from = reference.InverseTransformVector(from);
		float dotProduct = to.y * from.y + to.z * from.z;
		float angle = Mathf.Atan2(to.y * from.z - to.z * from.y, dotProduct) * Mathf.Rad2Deg;
		if (use360Range) angle = MathUtility.ClampAngle360(angle);
		return angle;
	}


	/// <summary>
	/// The bucket angle shifts both because its range moves with the arm and because the boom and
	/// arm rotate. The sum is divided by the current range width and subtracted. Example: a range
	/// width of 150 and a total of 3 degrees lower the position by 0.02.
	/// </summary>
	void ApplyAutoLevellingBucketInput(ref float bucketPosition, float diffAngle, float previousArmPosition, float currentArmPosition)
	{
		float previousBucketAngle = GetRearBucketAngle(bucketPosition, previousArmPosition);
		float bucketAngleDiff = GetRearBucketAngle(bucketPosition, currentArmPosition) - previousBucketAngle;
		float minBucketAngle = Mathf.Lerp(lowMinRearBucketAngle, highMinRearBucketAngle, currentArmPosition);
		float maxBucketAngle = Mathf.Lerp(lowMaxRearBucketAngle, highMaxRearBucketAngle, currentArmPosition);
		bucketPosition -= (diffAngle + bucketAngleDiff) / MathUtility.FastAbs(maxBucketAngle - minBucketAngle);
	}
}


/// <summary>
/// Guarantees the sibling component that OnEnableVehicle fetches with GetComponent.
/// </summary>
[RequireComponent(typeof(ExcavatorLoaderControl))]
public class ExcavatorLoaderControlInput : VehicleBehaviour
{
	/// <summary>
	/// Scales every input written to the excavator, so 0.5 makes each key give ±0.5.
	/// </summary>
	[Range(0.01f, 2.0f)]
	public float movementRate = 1.0f;

	[Space(5)]
	public KeyCode swingLeft = KeyCode.Comma;
	public KeyCode swingRight = KeyCode.Period;
	public KeyCode boomUp = KeyCode.PageDown;
	public KeyCode boomDown = KeyCode.PageUp;
	public KeyCode armUp = KeyCode.End;
	public KeyCode armDown = KeyCode.Home;

	/// <summary>
	/// Holding Ctrl makes these keys drive the front bucket instead of the rear bucket.
	/// </summary>
	[HelpBox("Use Ctrl + Rear Bucket for opening the Front Bucket")]
	public KeyCode rearBucketUp = KeyCode.Delete;
	public KeyCode rearBucketDown = KeyCode.Insert;

	[Space(5)]
	public KeyCode toggleAutoLevelling = KeyCode.KeypadDivide;


	ExcavatorLoaderControl m_excavator = null;


	public override int GetUpdateOrder()
	{
		return -1;	// Movement is read in Update, so it must be updated before related effects and logic that use it
	}


	public override void OnEnableVehicle()
	{
		m_excavator = GetComponent<ExcavatorLoaderControl>();
	}


	/// <summary>
	/// Zeroes the inputs so the excavator stops moving once keyboard control is disabled;
	/// m_excavator was set in OnEnableVehicle.
	/// </summary>
	public override void OnDisableVehicle()
	{
		m_excavator.swingInput = 0.0f;
		m_excavator.boomInput = 0.0f;
		m_excavator.armInput = 0.0f;
		m_excavator.rearBucketInput = 0.0f;
		m_excavator.frontBucketInput = 0.0f;
	}


	public override void FixedUpdateVehicle()
	{
		// Values must be calculated in here too, because VP usually resets them to 0 in the Update,
		// and external scripts wouldn't be able to take control.

		float swingInput = 0.0f;
		// Holding both opposite keys cancels to 0.
		if (Input.GetKey(swingLeft)) swingInput -= 1.0f;
		if (Input.GetKey(swingRight)) swingInput += 1.0f;

		float boomInput = 0.0f;
		if (Input.GetKey(boomUp)) boomInput += 1.0f;
		if (Input.GetKey(boomDown)) boomInput -= 1.0f;

		float armInput = 0.0f;
		if (Input.GetKey(armUp)) armInput += 1.0f;
		if (Input.GetKey(armDown)) armInput -= 1.0f;

		float rearBucketInput = 0.0f;
		// Without a rear bucket joint, or while either Control key is held, the rear bucket keys
		// drive the front bucket. Only one of the two inputs is non-zero in any step.
		float frontBucketInput = 0.0f;

		// Rear bucket must be batched together with front bucket counterpart. It makes no sense without them
		if (m_excavator.rearBucketJoint == null || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
		{
			// Open/close the full bucket
			if (Input.GetKey(rearBucketUp)) frontBucketInput += 1.0f;
			if (Input.GetKey(rearBucketDown)) frontBucketInput -= 1.0f;
		}
		else
		{
			// Fill rear bucket
			if (Input.GetKey(rearBucketUp)) rearBucketInput += 1.0f;
			if (Input.GetKey(rearBucketDown)) rearBucketInput -= 1.0f;
		}

		m_excavator.swingInput = swingInput * movementRate;
		m_excavator.boomInput = boomInput * movementRate;
		m_excavator.armInput = armInput * movementRate;
		m_excavator.rearBucketInput = rearBucketInput * movementRate;
		m_excavator.frontBucketInput = frontBucketInput * movementRate;
	}


	// Handled on Update since it needs to read key Down from client (if needed).
	public override void UpdateVehicle()
	{
		// GetKeyDown is read in Update so a single press is not missed; the setter may still
		// ignore the toggle, for example during the first run or without the required anchors.
		if (Input.GetKeyDown(toggleAutoLevelling))
			m_excavator.autoLevelling = !m_excavator.autoLevelling;
	}
}

} // namespace VehiclePhysics::Specialized
