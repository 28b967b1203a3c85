// Stand-in for the maker's common tools (IxberelCommonTools), not the tools themselves: the members that src/ calls.
using System;
using UnityEngine;

namespace IxberelCommonTools
{

public class HelpBoxAttribute : Attribute { public HelpBoxAttribute(string text) { } }


public static class MathUtility
{
	public static float FastAbs(float value) { return Math.Abs(value); }

	public static float ClampAngle360(float angle)
	{
		angle %= 360.0f;
		return angle < 0.0f ? angle + 360.0f : angle;
	}
}


public static class InputUtility
{
	// Moves a -1..1 axis toward its target over Time.deltaTime, at sensitivity units per second away from zero
	// and at gravity toward zero, never past the target.
	public static float GetBipolarAxis(float current, float target, float sensitivity, float gravity)
	{
		bool awayFromZero = current == 0.0f || (current > 0.0f) == (target > current);
		float step = (awayFromZero ? sensitivity : gravity) * Time.deltaTime;
		return current < target ? Math.Min(current + step, target) : Math.Max(current - step, target);
	}
}

} // namespace IxberelCommonTools
