// Stand-in for the vehicle physics core (VehiclePhysics), not the core itself: a vehicle that runs its behaviours
// and shares out energy, and a joint that puts its part at its target at once, with no forces.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VehiclePhysics
{

public class VehicleBehaviour : MonoBehaviour
{
	public VehicleBase vehicle { get; private set; }

	void OnEnable()
	{
		vehicle = GetComponent<VehicleBase>();
		OnEnableVehicle();
	}

	void OnDisable() { OnDisableVehicle(); }

	public virtual void OnEnableVehicle() { }
	public virtual void OnDisableVehicle() { }
	public virtual void FixedUpdateVehicle() { }
	public virtual void UpdateVehicle() { }
	public virtual int GetUpdateOrder() { return 0; }

	public void DebugLogWarning(string message) { Console.Error.WriteLine(GetType().Name + ": " + message); }
}


public class VehicleBase : MonoBehaviour
{
	// The stand-in's own setting: the energy provider that GetInternalObject hands out, if any
	public EnergyProvider energyProvider = null;

	public object GetInternalObject(Type type)
	{
		return type.IsInstanceOfType(energyProvider) ? energyProvider : null;
	}

	void FixedUpdate()
	{
		foreach (VehicleBehaviour behaviour in EnabledBehaviours()) behaviour.FixedUpdateVehicle();
		if (energyProvider != null) energyProvider.Deliver();
	}

	void Update()
	{
		foreach (VehicleBehaviour behaviour in EnabledBehaviours()) behaviour.UpdateVehicle();
	}

	VehicleBehaviour[] EnabledBehaviours()
	{
		return gameObject.components.OfType<VehicleBehaviour>().Where(b => b.isActiveAndEnabled).OrderBy(b => b.GetUpdateOrder()).ToArray();
	}
}


public class EnergyProvider
{
	public class Output
	{
		public float maximum;
		public float demanded;
		public float delivered;
	}

	// The stand-in's own setting: the energy it can deliver each step
	public float energyPerStep = 0.0f;

	readonly List<KeyValuePair<int, Output>> m_outputs = new List<KeyValuePair<int, Output>>();

	public void RegisterOutput(int priority, Output output)
	{
		m_outputs.Add(new KeyValuePair<int, Output>(priority, output));
	}

	// Serves the outputs in priority order, lowest number first, each as much as it demands of what is left
	internal void Deliver()
	{
		float left = energyPerStep;
		foreach (Output output in m_outputs.OrderBy(o => o.Key).Select(o => o.Value))
		{
			output.delivered = Math.Min(output.demanded, left);
			left -= output.delivered;
		}
	}
}


public class VPVehicleJoint : MonoBehaviour
{
	public Transform thisAnchor;
	public Transform otherAnchor;
	public Quaternion targetRotation;
	public Quaternion referenceRotation;
	public Vector3 targetPosition;
	public Vector3 referencePosition;

	void Awake()
	{
		referenceRotation = transform.localRotation;
		referencePosition = transform.localPosition;
		targetRotation = Quaternion.identity;
	}

	void FixedUpdate()
	{
		transform.localRotation = referenceRotation * Quaternion.Inverse(targetRotation);
		transform.localPosition = referencePosition + targetPosition;
	}
}

} // namespace VehiclePhysics
