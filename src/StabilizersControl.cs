using UnityEngine;
using UnityEngine.Serialization;

namespace VehiclePhysics.Specialized
{

/// <summary>
/// Moves two stabilizer joints vertically between the stowed and deployed offsets, one position per
/// side.
/// </summary>
public class StabilizersControl : VehicleBehaviour
{
	[System.Serializable]
	public class Stabilizer
	{
		public VPVehicleJoint joint;
		public Transform transform;
	}

	public Stabilizer leftStabilizer;
	public Stabilizer rightStabilizer;

	public bool visualsInWorldCoordinates = false;

	[FormerlySerializedAs("verticalDeployedPosition")]
	public float deployedPosition = 0.5f;
	[Space(5), FormerlySerializedAs("verticalStowedPosition")]
	public float stowedPosition = 0.0f;
	[Space(5), Range(0.0f, 2.0f)] public float rate = 0.1f;
	[Range(0.0f, 1.0f)] public float startPosition = 0.0f;

	[Space(5), Range(-1.0f, 1.0f)]
	public float leftInput = 0.0f;
	public float rightInput = 0.0f;


	float m_leftPosition = 0.0f;
	float m_rightPosition = 0.0f;

	public float leftPosition { get { return m_leftPosition; } }
	public float rightPosition { get { return m_rightPosition; } }

	bool m_firstRun = false;


	public override void OnEnableVehicle()
	{
		m_leftPosition = startPosition;
		m_rightPosition = startPosition;
		m_firstRun = true;
	}


	// Common Code

	public override void FixedUpdateVehicle()
	{
		// For example, rate 0.1 at full input takes 10 s from stowed to deployed; positions stay
		// in 0..1.
		m_leftPosition = Mathf.Clamp01(m_leftPosition + leftInput * rate * Time.deltaTime);
		m_rightPosition = Mathf.Clamp01(m_rightPosition + rightInput * rate * Time.deltaTime);
		UpdateJoint(leftStabilizer.joint, stowedPosition, deployedPosition, m_leftPosition);
		UpdateJoint(rightStabilizer.joint, stowedPosition, deployedPosition, m_rightPosition);
		// Cleared only after both sides have been placed at their start positions.
		m_firstRun = false;
	}


	// When the Rigidbody interpolation option of Vehicle Body is used, we need to update the visual
	// stabilizers right after the sub-frame physics have been simulated (otherwise they would appear
	// to lag behind during sub-frames). Unity doesn't have the option to run scripts in between physics
	// and interpolation, so the best that can be done is updating the visual stabilizers in LateUpdate
	// and reduce the effect of the lag due to fixed frame rates as much as possible.

	void LateUpdate()
	{
		UpdateTransform(leftStabilizer.transform, leftStabilizer.joint);
		UpdateTransform(rightStabilizer.transform, rightStabilizer.joint);
	}


	void UpdateJoint(VPVehicleJoint joint, float minPosition, float maxPosition, float position)
	{
		if (joint != null)
		{
			// Position 0 gives the stowed offset and 1 gives the deployed offset. Only Y of the
			// target is replaced; X and Z are kept.
			float target = Mathf.Lerp(minPosition, maxPosition, position);

			Vector3 targetPosition = joint.targetPosition;
			targetPosition.y = target;
			joint.targetPosition = targetPosition;

			// On the first run, we really set the joint to the position calculated above.
			// Regular input will then only change the target position (soft force).

			if (m_firstRun)
				joint.transform.localPosition = joint.referencePosition + new Vector3(0.0f, target, 0.0f);
		}
	}


	void UpdateTransform(Transform trans, VPVehicleJoint joint)
	{
		if (joint != null && trans != null)
		{
			// World mode copies the world position instead of the local one.
			if (visualsInWorldCoordinates) trans.position = joint.transform.position;
			else trans.localPosition = joint.transform.localPosition;
		}
	}
}

} // namespace VehiclePhysics::Specialized
