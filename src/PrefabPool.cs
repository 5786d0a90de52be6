using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps used instances per prefab for reuse. Pushed instances wait inactive under a PrefabPoolImpl
/// holder, which is made when first needed and goes with its scene; the IResetable scripts of an
/// instance hear OnCreated, OnRecreated and OnRecycled.
/// </summary>
public static class PrefabPool
{
	static Dictionary<int, Stack<GameObject>> pools = new Dictionary<int, Stack<GameObject>>();
	static PrefabPoolImpl holder;

	/// <summary>
	/// A pooled instance, or a new one, under parent (null is the scene root).
	/// </summary>
	public static GameObject Pop(GameObject prefab, Transform parent = null)
	{
		Stack<GameObject> stack;
		if (pools.TryGetValue(prefab.GetInstanceID(), out stack) && stack.Count > 0) {
			GameObject go = stack.Pop();
			go.transform.parent = parent;
			go.SetActive(true);
			foreach (IResetable r in go.GetComponentsInChildren<IResetable>(true)) r.OnRecreated();
			return go;
		}

		GameObject created = Object.Instantiate(prefab) as GameObject;
		created.transform.parent = parent;
		foreach (IResetable r in created.GetComponentsInChildren<IResetable>(true)) r.OnCreated();
		return created;
	}

	public static void Push(GameObject prefab, GameObject instance)
	{
		if (!holder) holder = new GameObject("PrefabPool").AddComponent<PrefabPoolImpl>();
		holder.Add(instance);
		instance.SetActive(false);
		foreach (IResetable r in instance.GetComponentsInChildren<IResetable>(true)) r.OnRecycled();

		Stack<GameObject> stack;
		if (!pools.TryGetValue(prefab.GetInstanceID(), out stack)) {
			pools.Add(prefab.GetInstanceID(), stack = new Stack<GameObject>());
		}
		stack.Push(instance);
	}

	/// <summary>
	/// Forgets every pooled instance and the holder (called when the holder is destroyed).
	/// </summary>
	public static void ClearInstances()
	{
		pools.Clear();
		holder = null;
	}
}
