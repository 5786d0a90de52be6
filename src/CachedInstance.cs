/*
 * IResetableRouter forwards the three lifecycle callbacks to a wrapped IResetable. PrefabPoolImpl
 * parents pooled objects at its own origin and clears PrefabPool's instances when it is destroyed.
 */
using UnityEngine;

class IResetableRouter : IResetable
{
	/// <summary>
	/// Must be set before any callback arrives, because every override calls it without a null
	/// check.
	/// </summary>
	public IResetable Resetable;

	public override void OnCreated()
	{
		Resetable.OnCreated();
	}

	public override void OnRecreated()
	{
		Resetable.OnRecreated();
	}

	public override void OnRecycled()
	{
		Resetable.OnRecycled();
	}
}

public class PrefabPoolImpl : MonoBehaviour
{
	public void Add(GameObject go)
	{
		go.transform.parent = this.transform;
		go.transform.localPosition = Vector3.zero;
	}

	void OnDestroy()
	{
		PrefabPool.ClearInstances();
	}
}

public class StateMachineImpl : MonoBehaviour
{
	public StateMachine Impl { get; set; }

	void Awake()
	{
		Impl = new StateMachine();
	}
}
