/*
 * States of a map-generation state machine. Each GetNextFragment either produces a fragment
 * through Parent.MapFragmentProvider or switches Parent to another state and returns that state's
 * fragment in the same call. Relax emits relax pieces until a rounded-up length is spent. Win
 * emits one save zone, then win fragments up to MaxLength. Start emits one start fragment and
 * moves on. Tutorial walks a fixed sequence and then hands over to Win, with Easy set to follow.
 */
using UnityEngine;

public partial class BaseState : IState
{
	public StateMachine Parent { get; set; }
	public float GeneratedLength { get; protected set; }

	public virtual void OnSwitchedTo(IState from)
	{
		GeneratedLength = 0;
	}

	public virtual void OnSwitchedFrom(IState to)
	{
	}

	/// <summary>
	/// Gets the instance from the provider, tags it with this state, and always records it as
	/// LastGeneratedFragment. LastFragment and GeneratedLength are updated only when their flags
	/// ask for it.
	/// </summary>
	public IMapFragment Instantiate(IMapFragment prefab, bool setAsLastFragment, bool increaseGeneratedLength)
	{
		var fragment = Parent.MapFragmentProvider.GetFragmentInstance(prefab);
		fragment.CreatedBy = this;
		
		if(setAsLastFragment)
			Parent.MapFragmentProvider.LastFragment = fragment;
		
		if(increaseGeneratedLength)
			GeneratedLength += fragment.SplineLength;

		return Parent.MapFragmentProvider.LastGeneratedFragment = fragment;
	}

	public T GetState<T>(States state)
	{
		// Casting through object lets the caller choose T. A non-null state of another type throws
		// InvalidCastException.
		return (T) (object) Parent[state];
	}
}

public class RelaxState : BaseState
{
	private float remainingLength;

	public override States Type { get { return States.Relax; }}
	public States SwitchTo { get; set; }
	public int DesiredLength { get; set; }

	public override void OnSwitchedTo(IState from)
	{
		base.OnSwitchedTo(from);
		// Integer division rounds DesiredLength up to a multiple of 25: 130 gives 5, 5*25 = 125 <
		// 130, so 150 remains.
		var len = DesiredLength / 25;

		remainingLength = len * 25;

		if(remainingLength < DesiredLength)
			remainingLength += 25;
	}

	public override IMapFragment GetNextFragment()
	{
		IMapFragment result = null;

		// Takes the largest piece that fits, so 150 becomes 100 and then 50. GeneratedLength grows
		// by these nominal sizes, which is why Instantiate is later told not to add spline length.
		if(200 <= remainingLength)
		{
			result = Parent.MapFragmentProvider.GetRelaxFragment(200);

			remainingLength -= 200;
			GeneratedLength += 200;
		}
		else if(100 <= remainingLength)
		{
			result = Parent.MapFragmentProvider.GetRelaxFragment(100);

			remainingLength -= 100;
			GeneratedLength += 100;
		}
		else if(50 <= remainingLength)
		{
			result = Parent.MapFragmentProvider.GetRelaxFragment(50);

			remainingLength -= 50;
			GeneratedLength += 50;
		}
		else if(25 <= remainingLength)
		{
			result = Parent.MapFragmentProvider.GetRelaxFragment(25);

			remainingLength -= 25;
			GeneratedLength += 25;	
		}
		else
		{
			// Below 25, including a DesiredLength of 0, the state hands over at once and returns
			// the next state's fragment.
			return Parent.SwitchTo(SwitchTo).GetNextFragment();
		}

		return Instantiate(result, false, false);
	}
}

public class WinState : BaseState
{
	public override States Type { get { return States.Win; }}
	
	public States NextState { get; set; }
	public int MaxLength { get; private set; }
	public bool SaveZoneGenerated { get; set; }

	public WinState(int maxLength)
	{
		MaxLength = maxLength;
	}

	/// <summary>
	/// Skips the base call and resets its own counters, so each visit starts with a fresh save
	/// zone.
	/// </summary>
	public override void OnSwitchedTo(IState from)
	{
		GeneratedLength = 0;
		SaveZoneGenerated = false;
	}

	public override IMapFragment GetNextFragment()
	{
		// Checked before adding, so the last win fragment can push GeneratedLength past MaxLength.
		if(GeneratedLength < MaxLength)
		{
			if(!SaveZoneGenerated)
			{
				ResultsScreen.debug_saveZoneCount++;
				SaveZoneGenerated = true;
				// Not counted toward GeneratedLength, so MaxLength covers only the win fragments.
				return Instantiate(Parent.MapFragmentProvider.GetFragment(FragmentDifficulty.Save), true, false);
			}

			return Instantiate(Parent.MapFragmentProvider.GetFragment(FragmentDifficulty.Win), true, true);
		}
		else
		{
			return Parent.SwitchTo(NextState).GetNextFragment();
		}
	}
}

public class StartState : BaseState
{
	public override States Type { get { return States.Start; } }

	States nextState;

	public StartState(States nextState = States.Easy)
	{
		this.nextState = nextState;
	}

	public override IMapFragment GetNextFragment()
	{
		var frag = Instantiate(Parent.MapFragmentProvider.GetFragment(FragmentDifficulty.Start), true, false);

		// Switching after instantiating means this call still returns the start fragment, and the
		// next call goes to nextState.
		Parent.SwitchTo(nextState);
		return frag; 
	}
}

public class TutorialState : BaseState
{
	MapFragment[] frags;
	int currFragIndex = 0;

	public override States Type { get { return States.Tutorial; } }
	public bool TutorialEnd { get; private set; }

	public TutorialState(MapFragment[] tutorialSequence)
	{
		TutorialEnd = false;
		frags = tutorialSequence;
	}

	/// <summary>
	/// Empty, so GeneratedLength and currFragIndex carry over. After the sequence is used up, any
	/// return to this state goes straight to Win.
	/// </summary>
	public override void OnSwitchedTo(IState from)
	{
	}

	public override IMapFragment GetNextFragment()
	{
		IMapFragment frag = null;

		if(currFragIndex == frags.Length)
		{
			TutorialEnd = true;
			GetState<WinState>(States.Win).NextState = States.Easy;
			return Parent.SwitchTo(States.Win).GetNextFragment();
		}
		else
		{
			// Each tutorial entry is used through its CachedFragment component.
			frag = frags[currFragIndex].GetComponent<CachedFragment>();
			++currFragIndex;
		}
		return Instantiate(frag, true, true);
	}
}
