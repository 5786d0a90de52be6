/*
 * CacheMetadata pairs a pool index and prefab, fixed at construction, with placement data read
 * from an XML node. Each attribute read passes its own default. InstanceRoot is an empty
 * component.
 */
using System.Xml;
using UnityEngine;

public sealed class CacheMetadata
{
	public CacheMetadata(int idx, GameObject prefab)
	{
		Prefab = prefab;
		Idx = idx;
	}

	public int Idx { get; private set; }
	public string Name { get; private set; }
	public Vector3 Pos { get; private set; }
	public Quaternion Ori { get; private set; }
	public Vector3 Scale { get; private set; }
	public Bounds Bounds { get; private set; }
	public GameObject Prefab { get; private set; }
	public bool IsVisible { get; set; }

	public void LoadFromXml(XmlNode node)
	{
		Name = node.GetAttribute("Name", string.Empty);
		Pos = node.GetAttribute("Pos", Vector3.zero);
		Ori = node.GetAttribute("Ori", Quaternion.identity);
		Scale = node.GetAttribute("Scale", Vector3.one);
		// BoundingCenter is an offset from Pos: Pos (10,0,0) with BoundingCenter (0,1,0) centres
		// the bounds at (10,1,0).
		Bounds = new Bounds(Pos + node.GetAttribute("BoundingCenter", Vector3.zero),
			node.GetAttribute("BoundingExtents", Vector3.zero));
	}
}

public sealed class InstanceRoot : MonoBehaviour
{
	
}
