/*
 * Extension methods that rebuild a Unity Color or Vector3 from a dictionary that holds each
 * component under its own key: the field name plus "_r", "_g", "_b", "_a", or upper-case "_X",
 * "_Y", "_Z".
 */
using System.Collections.Generic;
using DorveRo.Network;
using UnityEngine;

public static class UnityJsonParsingExtensions
{
	public static Color GetColor(this IDictionary<string, object> obj, string fieldName, Color defaultColor = default(Color))
	{
		// If any one component key is missing, the whole default is returned; for default(Color)
		// that is all zeros, transparent black.
		if (obj.ContainsKey(fieldName + "_r") && obj.ContainsKey(fieldName + "_g") && obj.ContainsKey(fieldName + "_b") && obj.ContainsKey(fieldName + "_a"))
		{
			return new Color(obj.GetFloat(fieldName + "_r"), obj.GetFloat(fieldName + "_g"), obj.GetFloat(fieldName + "_b"), obj.GetFloat(fieldName + "_a"));
		}
		return defaultColor;
	}

	public static Vector3 GetVector3(this IDictionary<string, object> obj, string fieldName, Vector3 defaultValue = default(Vector3))
	{
		if (obj.ContainsKey(fieldName + "_X") && obj.ContainsKey(fieldName + "_Y") && obj.ContainsKey(fieldName + "_Z"))
		{
			return new Vector3(obj.GetFloat(fieldName + "_X"), obj.GetFloat(fieldName + "_Y"), obj.GetFloat(fieldName + "_Z"));
		}
		return defaultValue;
	}
}
