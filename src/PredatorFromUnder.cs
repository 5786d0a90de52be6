/*
 * Trap that lies hidden below its origin until something enters its trigger, then cycles Attack,
 * Eat and FallBack before rearming. Attack raises a spawned effect from AttackFrom to the local
 * origin, Eat holds it there, and FallBack lowers it again. StateTime counts down each phase.
 * Start spawns the trigger child, and ResetTo lays out the starting state. Contacts outside Ambush
 * record a trap death.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Rigidbody))]
public class PredatorFromUnder : MonoBehaviour 
{
	public enum States : byte
	{
		Ambush = 0,
		Attack,
		Eat,
		FallBack,
		
		/// <summary>
		/// Not a real state; its value is the number of states and is used to wrap the cycle.
		/// </summary>
		Max,
	}
	
	public Collider TriggerPrefab;
    private Collider Trigger;
	public GameObject EffectPrefab;
	public AvoidStates AvoidState = AvoidStates.None;
	
	private GameObject Effect;
	
	private States State = States.Ambush;
	private float StateTime;
	
	public float AttackTime = 0.5f;
	public Vector3 AttackFrom = new Vector3(0, -20, 0);
	public float EatTime = 1.5f;
	public float FallBackTime = 0.7f;
	
	void Awake()
	{
		// Detaching before destroying makes childCount drop at once, so the loop ends. Children
		// from an earlier edit-mode run are removed before Start spawns new ones.
		while (transform.childCount > 0)
		{
			var child = transform.GetChild(0);
			if (child)
			{
				child.transform.parent = null;
				DestroyImmediate(child.gameObject);
			}
		}
	}
	
	void Start() 
	{
        Trigger = Instantiate(TriggerPrefab) as Collider;
		Trigger.transform.parent = transform;
		Trigger.transform.localPosition = Vector3.zero;
		Trigger.transform.localRotation = Quaternion.identity;
		ResetTo(State);
	}
	
	void Update()
	{
		// Ambush has no timer; only OnTriggerEnter leaves it.
		if (State == States.Ambush) return;
		
		StateTime -= Time.deltaTime;
		if (StateTime <= 0)
		{
			SwitchTo(GetNextState());
			return;
		}
		
		switch (State)
		{
		case States.Attack:
			{
				// Fraction of the phase elapsed: with AttackTime 0.5 and 0.2 left, a is 0.6 and
				// the effect's y is -20 * 0.4 = -8.
				var a = (AttackTime - StateTime)/AttackTime;
				Effect.transform.localPosition = Vector3.Lerp(AttackFrom, Vector3.zero, a);
			}
			break;
			
		case States.FallBack:
			{
				var a = (FallBackTime - StateTime)/FallBackTime;
				Effect.transform.localPosition = Vector3.Lerp(Vector3.zero, AttackFrom, a);
			}
			break;
		}
	}
	
	/// <summary>
	/// Builds a state from scratch, placing a new effect at the origin for every state other than
	/// Ambush. SwitchTo instead starts Attack at AttackFrom and reuses that effect for Eat and
	/// FallBack.
	/// </summary>
	private void ResetTo(States state)
	{
		switch (state)
		{
		case States.Ambush:
			DestroyEffect();
            Trigger.gameObject.SetActive(true);
			break;
			
		case States.Attack:
			DestroyEffect();
			CreateEffect(Vector3.zero);
            Trigger.gameObject.SetActive(false);
			StateTime = AttackTime;
			break;
			
		case States.Eat:
			DestroyEffect();
			CreateEffect(Vector3.zero);
            Trigger.gameObject.SetActive(false);
			StateTime = EatTime;
			break;
			
		case States.FallBack:
			DestroyEffect();
			CreateEffect(Vector3.zero);
            Trigger.gameObject.SetActive(false);
			StateTime = FallBackTime;
			break;
		}
		
		State = state;
	}
	
	private void SwitchTo(States state)
	{
		switch (state)
		{
		case States.Ambush:
			DestroyEffect();
            Trigger.gameObject.SetActive(true);
			StateTime = 0;
			break;

		case States.Attack:
			DestroyEffect();
            Trigger.gameObject.SetActive(false);
			CreateEffect(AttackFrom);
			StateTime = AttackTime;
			break;
			
		// Keeps the effect spawned in Attack, which Update then lowers during FallBack.
		case States.Eat:
			StateTime = EatTime;
			break;
			
		case States.FallBack:
			StateTime = FallBackTime;
			break;
		}
		
		State = state;
	}
	
	private GameObject CreateEffect(Vector3 position)
	{
		Effect = Instantiate(EffectPrefab) as GameObject;
		Effect.transform.parent = transform;
		Effect.transform.localPosition = position;
		Effect.transform.localRotation = Quaternion.identity;
		return Effect;
	}
	
	private void DestroyEffect()
	{
		if (Effect)
			Destroy(Effect);
		Effect = null;
	}
	
	private States GetNextState()
	{
		// FallBack (3) + 1 = 4, and 4 % 4 wraps to Ambush (0).
		return (States)(((int)State + 1)%(int)States.Max);
	}
	
	/// <summary>
	/// In Ambush any entering collider starts the attack. In every other state the collider's
	/// object is destroyed, a trap death is recorded and AvoidState becomes Contacted.
	/// </summary>
	private void OnTriggerEnter(Collider col)
	{
		if (State == States.Ambush)
		{
			SwitchTo(States.Attack);
		}
		else
		{
			StatisticsCollector.Collect(Statistics.DeathByTrap);
			AvoidState = AvoidStates.Contacted;
			Destroy(col.gameObject);
		}
	}

}
