// Stand-in for the Unity engine, not Unity itself: the members that src/ calls, and the host's part that the
// components rely on (game objects in a hierarchy, components, messages sent by reflection, a frame step).
// Vector and quaternion arithmetic is handed on to System.Numerics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Numerics = System.Numerics;

namespace UnityEngine
{

public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
/// <summary>
/// The attribute does nothing in this stub, so AddComponent never adds the required component.
/// Unity adds it automatically.
/// </summary>
public class RequireComponentAttribute : Attribute { public RequireComponentAttribute(Type type) { } }


/// <summary>
/// Only these key names exist here, numbered from 0 in the order they are declared. Unity's KeyCode
/// has many more keys, each with a fixed value.
/// </summary>
public enum KeyCode
{
	Comma, Period, PageDown, PageUp, End, Home, Delete, Insert, KeypadDivide,
	LeftControl, RightControl, Keypad2, Keypad3, Keypad5, Keypad6
}


public static class Input
{
	static HashSet<KeyCode> m_held = new HashSet<KeyCode>();
	static HashSet<KeyCode> m_down = new HashSet<KeyCode>();

	public static bool GetKey(KeyCode key) { return m_held.Contains(key); }
	public static bool GetKeyDown(KeyCode key) { return m_down.Contains(key); }

	internal static void Hold(KeyCode[] keys)
	{
		m_down = new HashSet<KeyCode>(keys.Except(m_held));
		m_held = new HashSet<KeyCode>(keys);
	}
}


public static class Time
{
	public static float deltaTime { get; internal set; }
}


public static class Mathf
{
	public const float Rad2Deg = 180.0f / MathF.PI;

	public static float Clamp01(float value) { return Math.Clamp(value, 0.0f, 1.0f); }
	public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	public static float InverseLerp(float a, float b, float value) { return a != b ? Clamp01((value - a) / (b - a)) : 0.0f; }
	public static float Sqrt(float f) { return MathF.Sqrt(f); }
	public static float Atan2(float y, float x) { return MathF.Atan2(y, x); }
	public static float Acos(float f) { return MathF.Acos(f); }
}


public struct Vector2
{
	public float x;
	public float y;

	public Vector2(float x, float y) { this.x = x; this.y = y; }

	public static Vector2 ClampMagnitude(Vector2 vector, float maxLength)
	{
		var v = new Numerics.Vector2(vector.x, vector.y);
		float length = v.Length();
		if (length > maxLength) v *= maxLength / length;
		return new Vector2(v.X, v.Y);
	}
}


public struct Vector3
{
	public float x;
	public float y;
	public float z;

	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

	public static Vector3 up { get { return new Vector3(0.0f, 1.0f, 0.0f); } }
	public static Vector3 right { get { return new Vector3(1.0f, 0.0f, 0.0f); } }

	public static implicit operator Numerics.Vector3(Vector3 v) { return new Numerics.Vector3(v.x, v.y, v.z); }
	public static implicit operator Vector3(Numerics.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
	public static Vector3 operator +(Vector3 a, Vector3 b) { return Numerics.Vector3.Add(a, b); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return Numerics.Vector3.Subtract(a, b); }
	public static float Distance(Vector3 a, Vector3 b) { return Numerics.Vector3.Distance(a, b); }
}


public struct Quaternion
{
	Numerics.Quaternion m_value;

	Quaternion(Numerics.Quaternion value) { m_value = value; }

	internal static readonly Quaternion identity = new Quaternion(Numerics.Quaternion.Identity);
	internal static Quaternion Inverse(Quaternion q) { return new Quaternion(Numerics.Quaternion.Inverse(q.m_value)); }

	public static Quaternion AngleAxis(float angle, Vector3 axis)
	{
		return new Quaternion(Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(axis), angle / Mathf.Rad2Deg));
	}

	public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.m_value * b.m_value); }
	public static Vector3 operator *(Quaternion q, Vector3 v) { return Numerics.Vector3.Transform(v, q.m_value); }
}


public class GameObject
{
	readonly List<Component> m_components = new List<Component>();
	bool m_active = true;

	public string name;
	public Transform transform { get; }

	public GameObject(string name)
	{
		this.name = name;
		transform = new Transform();
		transform.gameObject = this;
	}

	public bool activeInHierarchy { get { return m_active && parentActive; } }

	bool parentActive { get { return transform.parent == null || transform.parent.gameObject.activeInHierarchy; } }

	internal IEnumerable<Component> components { get { return m_components; } }

	// As Unity does: null public fields of [Serializable] classes get a new instance; Awake and OnEnable follow
	// at once when the object is active, else when it first becomes so.
	public T AddComponent<T>() where T : Component, new()
	{
		var component = new T();
		component.gameObject = this;
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.FieldType.IsDefined(typeof(SerializableAttribute), false) && field.FieldType.GetConstructor(Type.EmptyTypes) != null
				&& field.GetValue(component) == null)
				field.SetValue(component, Activator.CreateInstance(field.FieldType));
		}
		m_components.Add(component);
		if (activeInHierarchy) Activate(component);
		return component;
	}

	public T GetComponent<T>() where T : class
	{
		return m_components.OfType<T>().FirstOrDefault();
	}

	public void SetActive(bool value)
	{
		if (value == m_active) return;
		m_active = value;
		if (parentActive) HierarchyActivated(value);
	}

	void HierarchyActivated(bool active)
	{
		foreach (Component component in m_components.ToArray())
		{
			if (active) Activate(component);
			else if (component is Behaviour behaviour && behaviour.enabled) component.Send("OnDisable");
		}
		foreach (Transform child in transform.children.ToArray())
			if (child.gameObject.m_active) child.gameObject.HierarchyActivated(active);
	}

	static void Activate(Component component)
	{
		if (!component.awoken)
		{
			component.awoken = true;
			component.Send("Awake");
		}
		if (component is Behaviour behaviour && behaviour.enabled) component.Send("OnEnable");
	}

	// The stand-in's own frame step, not a Unity API: holds the given keys for one frame of deltaTime seconds
	// and sends FixedUpdate, then Update, then LateUpdate to the enabled behaviours of this object and its children.
	public void RunFrame(float deltaTime, params KeyCode[] heldKeys)
	{
		Time.deltaTime = deltaTime;
		Input.Hold(heldKeys);
		var behaviours = new List<Behaviour>();
		CollectBehaviours(behaviours);
		// FixedUpdate runs exactly once per frame here, with Time.deltaTime equal to the frame
		// time, and no Start message is ever sent. Unity runs the fixed step as often as the fixed
		// timestep fits the elapsed time, and it calls Start before the first Update.
		foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
			foreach (Behaviour behaviour in behaviours)
				if (behaviour.isActiveAndEnabled) behaviour.Send(message);
	}

	void CollectBehaviours(List<Behaviour> behaviours)
	{
		behaviours.AddRange(m_components.OfType<Behaviour>());
		foreach (Transform child in transform.children) child.gameObject.CollectBehaviours(behaviours);
	}
}


public class Component
{
	internal bool awoken = false;

	public GameObject gameObject { get; internal set; }
	public Transform transform { get { return gameObject.transform; } }

	public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

	// Unity's messages: the most derived method of that name, private ones and those of base classes included
	internal void Send(string message)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = GetType(); type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(message, flags, null, Type.EmptyTypes, null);
			if (method != null)
			{
				// An exception thrown in a message goes straight out to the caller here. Unity
				// logs it and goes on with the other scripts.
				method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
				return;
			}
		}
	}
}


public class Behaviour : Component
{
	bool m_enabled = true;

	public bool enabled
	{
		get { return m_enabled; }
		set
		{
			if (value == m_enabled) return;
			m_enabled = value;
			if (gameObject.activeInHierarchy) Send(value ? "OnEnable" : "OnDisable");
		}
	}

	public bool isActiveAndEnabled { get { return m_enabled && gameObject.activeInHierarchy; } }
}


public class MonoBehaviour : Behaviour
{
}


// Setting parent keeps the local pose (Unity's SetParent(parent, false)); there is no scale.
public class Transform : Component
{
	Transform m_parent = null;
	internal readonly List<Transform> children = new List<Transform>();

	public Vector3 localPosition;
	public Quaternion localRotation = Quaternion.identity;

	public Transform parent
	{
		get { return m_parent; }
		set
		{
			if (m_parent != null) m_parent.children.Remove(this);
			m_parent = value;
			if (value != null) value.children.Add(this);
		}
	}

	Quaternion rotation { get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; } }

	public Vector3 position
	{
		get { return m_parent == null ? localPosition : m_parent.position + m_parent.rotation * localPosition; }
		set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
	}

	public Vector3 forward { get { return rotation * new Vector3(0.0f, 0.0f, 1.0f); } }

	public Vector3 InverseTransformPoint(Vector3 point) { return InverseTransformVector(point - position); }
	public Vector3 InverseTransformVector(Vector3 vector) { return Quaternion.Inverse(rotation) * vector; }
}

} // namespace UnityEngine


namespace UnityEngine.Serialization
{

public class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } }

} // namespace UnityEngine.Serialization
