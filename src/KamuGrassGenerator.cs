using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts
{
	/// <summary>
	/// Lines both edges of each new track spline with grass tufts from the pool, every spacing
	/// units on the track bottom. A reused spline gives its old tufts back first.
	/// </summary>
	public class KamuGrassGenerator : MonoBehaviour
	{
		public GameObject grassPrefab;
		public float spacing = 40f;

		Dictionary<Spline, List<GameObject>> tufts = new Dictionary<Spline, List<GameObject>>();

		public void OnSplineVisible(Spline s)
		{
			List<GameObject> list;
			if (!tufts.TryGetValue(s, out list)) tufts.Add(s, list = new List<GameObject>());
			foreach (GameObject g in list) {
				if (g && g.transform.parent == s.transform) PrefabPool.Push(grassPrefab, g);
			}
			list.Clear();

			float bottom = s.transform.position.y - s.GetSplineHeight();
			for (float d = 0f; d <= s.length; d += spacing) {
				for (int side = -1; side <= 1; side += 2) {
					Vector3 p = s.CalculateFuturePosition(0f, side * s.width * 0.5f, d);
					p.y = bottom;
					GameObject g = PrefabPool.Pop(grassPrefab, s.transform);
					g.transform.position = p;
					list.Add(g);
				}
			}
		}
	}
}
