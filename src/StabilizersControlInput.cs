using UnityEngine;

namespace VehiclePhysics.Specialized
{

/// <summary>
/// Reads keyboard keys into the inputs of the StabilizersControl on the same object.
/// </summary>
[RequireComponent(typeof(StabilizersControl))]
public class StabilizersControlInput : VehicleBehaviour
{
	[Range(0.01f, 2.0f)]
	public float movementRate = 1.0f;

	[Space(5)]
	public KeyCode leftStow = KeyCode.Keypad5;
	public KeyCode leftDeploy = KeyCode.Keypad2;
	public KeyCode rightStow = KeyCode.Keypad6;
	public KeyCode rightDeploy = KeyCode.Keypad3;


	StabilizersControl m_stabilizers = null;


	public override int GetUpdateOrder()
	{
		return -1;	// Movement is read in Update, so it must be updated before related effects and logic that use it
	}


	public override void OnEnableVehicle()
	{
		m_stabilizers = GetComponent<StabilizersControl>();
	}


	public override void OnDisableVehicle()
	{
		// Clears both inputs so the stabilizers stop once this component no longer writes them.
		m_stabilizers.leftInput = 0.0f;
		m_stabilizers.rightInput = 0.0f;
	}


	public override void FixedUpdateVehicle()
	{
		// Values must be calculated in here too, because VP usually resets them to 0 in the Update,
		// and external scripts wouldn't be able to take control.

		float leftInput = 0.0f;
		float rightInput = 0.0f;

		// Stow is negative and deploy is positive; pressing both keys of a side cancels to zero.
		if (Input.GetKey(leftStow)) leftInput -= 1.0f;
		if (Input.GetKey(leftDeploy)) leftInput += 1.0f;
		if (Input.GetKey(rightStow)) rightInput -= 1.0f;
		if (Input.GetKey(rightDeploy)) rightInput += 1.0f;

		// movementRate scales both sides, so 2 gives inputs of up to ±2.
		m_stabilizers.leftInput = leftInput * movementRate;
		m_stabilizers.rightInput = rightInput * movementRate;
	}
}

} // namespace VehiclePhysics::Specialized
