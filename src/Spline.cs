using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The centre line of a track piece, straight from node to node, and its left and right edges.
/// The track runs along +z and the edges lie width/2 to either side in x. Spline values are
/// distances along the centre line from the first node.
/// </summary>
public class Spline : MonoBehaviour
{
	public enum eType
	{
		normal, crossEnter, crossExitLeft, crossExitRight
	}

	public eType SplineType;
	public List<SplineNode> nodes = new List<SplineNode>();
	public float width = 60f;
	public Renderer path_renderer;
	public Renderer pathEdge_renderer;

	[HideInInspector] public Spline nextSpline1, nextSpline2, prevSpline;

	/// <summary>
	/// World-space edge points, one per node, sorted by z as the nodes are. TransformPoints makes
	/// new lists, so copies of this object never share them.
	/// </summary>
	[HideInInspector] public List<Vector3> hpl = new List<Vector3>();
	[HideInInspector] public List<Vector3> hpr = new List<Vector3>();

	/// <summary>
	/// z distance from the first to the last node, rounded to whole units (relax pieces are
	/// looked up by it: 25, 50, 100 or 200).
	/// </summary>
	public float zlength {
		get { return (float)System.Math.Round(nodes[nodes.Count - 1].transform.position.z - nodes[0].transform.position.z); }
	}

	public float length {
		get {
			float l = 0f;
			for (int i = 1; i < nodes.Count; i++) {
				l += (nodes[i].transform.position - nodes[i - 1].transform.position).magnitude;
			}
			return l;
		}
	}

	public void TransformPoints()
	{
		hpl = new List<Vector3>();
		hpr = new List<Vector3>();
		Vector3 half = Vector3.right * width * 0.5f;
		for (int i = 0; i < nodes.Count; i++) {
			hpl.Add(nodes[i].transform.position - half);
			hpr.Add(nodes[i].transform.position + half);
		}
	}

	/// <summary>
	/// Called once this spline has been turned and moved to start where last ends. A pooled piece
	/// keeps the links of its last use, so its successors are cleared: none follow it yet.
	/// </summary>
	public void OnContinueSpline(Spline last)
	{
		prevSpline = last;
		nextSpline1 = nextSpline2 = null;
	}

	/// <summary>
	/// The spline value of the centre-line point nearest to pos; dist is pos's sideways (x) offset
	/// from it. Returns -1 without at least two nodes.
	/// </summary>
	public float GetSplineValOfPoint(Vector3 pos, out float dist)
	{
		float best = -1f, bestSqr = float.MaxValue, val = 0f;
		dist = 0f;
		for (int i = 1; i < nodes.Count; i++) {
			Vector3 a = nodes[i - 1].transform.position;
			Vector3 seg = nodes[i].transform.position - a;
			float segLen = seg.magnitude;
			float along = segLen > 0f ? Mathf.Clamp(Vector3.Dot(pos - a, seg / segLen), 0f, segLen) : 0f;
			Vector3 p = a + (segLen > 0f ? seg / segLen * along : Vector3.zero);
			if ((pos - p).sqrMagnitude < bestSqr) {
				bestSqr = (pos - p).sqrMagnitude;
				best = val + along;
				dist = pos.x - p.x;
			}
			val += segLen;
		}
		return best;
	}

	/// <summary>
	/// The point at spline value toVal (past the ends the end segments continue), dist to the side.
	/// </summary>
	public Vector3 CalculateFuturePosition(float fromVal, float dist, float toVal)
	{
		Vector3 a = nodes[0].transform.position;
		for (int i = 1; i < nodes.Count; i++) {
			a = nodes[i - 1].transform.position;
			Vector3 seg = nodes[i].transform.position - a;
			if (toVal <= seg.magnitude || i == nodes.Count - 1) {
				return a + seg.normalized * toVal + Vector3.right * dist;
			}
			toVal -= seg.magnitude;
		}
		return a + Vector3.right * dist;
	}

	/// <summary>
	/// How far the track bottom lies below this transform: the flock flies at the nodes' height
	/// and runs Raj.groundHeightLevel lower.
	/// </summary>
	public float GetSplineHeight()
	{
		return transform.position.y - nodes[0].transform.position.y - Raj.groundHeightLevel;
	}
}
