using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Extension methods the scripts call on engine and XML types.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// The first T on the parents of c, or null.
	/// </summary>
	public static T FindParent<T>(this Component c) where T : Component
	{
		for (Transform t = c.transform.parent; t != null; t = t.parent) {
			T found = t.GetComponent<T>();
			if (found) return found;
		}
		return null;
	}

	/// <summary>
	/// Calls a on root and on every transform below it, depth first.
	/// </summary>
	public static void ForEachRootAndChild(this Transform root, Action<Transform> a)
	{
		a(root);
		for (int i = 0; i < root.childCount; i++) {
			root.GetChild(i).ForEachRootAndChild(a);
		}
	}

	public static string GetAttribute(this XmlNode n, string name, string def)
	{
		XmlAttribute a = n.Attributes[name];
		return a == null ? def : a.Value;
	}

	/// <summary>
	/// Reads "x,y,z" (invariant culture; parentheses and spaces allowed).
	/// </summary>
	public static Vector3 GetAttribute(this XmlNode n, string name, Vector3 def)
	{
		float[] f = numbers(n.GetAttribute(name, (string)null));
		return f == null ? def : new Vector3(f[0], f[1], f[2]);
	}

	/// <summary>
	/// Reads "x,y,z,w".
	/// </summary>
	public static Quaternion GetAttribute(this XmlNode n, string name, Quaternion def)
	{
		float[] f = numbers(n.GetAttribute(name, (string)null));
		return f == null ? def : new Quaternion(f[0], f[1], f[2], f[3]);
	}

	static float[] numbers(string s)
	{
		if (s == null) return null;
		return Array.ConvertAll(s.Trim('(', ')', ' ').Split(','), p => float.Parse(p, CultureInfo.InvariantCulture));
	}
}
