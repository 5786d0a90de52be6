/*
 * Keeps one state object per States value and switches between them, calling the leaving hook,
 * then the entering hook, then OnStateChanged. The shared machine comes from a StateMachineImpl
 * component in the scene.
 */
using System;
using UnityEngine;

public class StateMachine {
  private static StateMachineImpl instance;
  private IState[] StateMap = new IState[7];

  public static StateMachine Instance {
    get {
      // Reuses the first StateMachineImpl in the scene, or creates one on a new object.
      if (!instance) {
        var objs = UnityEngine.Object.FindSceneObjectsOfType(typeof(StateMachineImpl));

        if (objs != null && objs.Length > 0) {
          instance = objs[0] as StateMachineImpl;
        }
        else {
          var tempObj = new GameObject("StateMachine");
          tempObj.transform.localPosition = Vector3.zero;

          instance = tempObj.AddComponent<StateMachineImpl>();
        }
      }

      return instance.Impl;
    }
  }

  public event Action<IState, IState> OnStateChanged;

  public IMapFragmentProvider MapFragmentProvider { get; set; }
  public IState Current { get; private set; }
  public IState this[States type] {
    get {
      return StateMap[(int)type];
    }
  }

  #region state transfer
  public IState SwitchTo (States newState) {
    // Switching to the current state returns it without any hooks or event.
    if (Current != null && Current.Type == newState) { // setstate to self
      return Current;
    }

    var oldState = Current;
    var newStateObj = StateMap[(int)newState];

    // The entering hook runs after Current changes, so a state that reads Parent.Current inside it
    // sees the new state.
    if (oldState != null) oldState.OnSwitchedFrom(newStateObj);
    Current = StateMap[(int)newState];
    Current.OnSwitchedTo(oldState);
    
    if (OnStateChanged != null) OnStateChanged(oldState, newStateObj);

    return Current;
  }
  #endregion

  public void SetState (States type, IState state) {
    StateMap[(int)type] = state;
    state.Parent = this;
  }

  public IState GetState(States type) {
    // An out-of-range type returns null here, whereas the indexer throws.
    if (StateMap.Length > (int)type) {
      return StateMap[(int)type];
    }
    else {
      return null;
    }
  }
}
