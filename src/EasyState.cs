/*
 * Spawns easy fragments until the generated length reaches a random target, then switches to the
 * win state with Medium set as its follow-up. When the gap from the next fragment's entrance plus
 * the last fragment's exit is shorter than RelaxLength, that fragment is held back and a relax
 * stretch is inserted first.
 */
using System;
using UnityEngine;

public class EasyState : BaseState {
  IMapFragment SavedPrefab;

  public EasyState(int minLength, int maxLength, int relaxLength) {
    MinLength = minLength;
    MaxLength = maxLength;
    RelaxLength = relaxLength;
  }

  public int MinLength { get; private set; }
  public int MaxLength { get; private set; }
  public int NextWinDist { get; private set; }
  public int RelaxLength { get; private set; }

  public override States Type {
    get {
      return States.Easy;
    }
  }

  public override void OnSwitchedTo(IState from) {
    // Coming back from relax adds its length to the total, so relax distance counts toward the
    // target. Any other entry starts a new stint.
    if (from.Type == States.Relax) {
      GeneratedLength += (from as RelaxState).GeneratedLength;
    }
    else {
      startEasySegments();
    }
  }

  void startEasySegments() {
    GeneratedLength = 0;
    NextWinDist = Gamelogic.random.Next(MinLength, MaxLength);
  }

  public void SetNextWinDist(int dist) {
    NextWinDist = dist;
  }

  public override IMapFragment GetNextFragment() {
    IMapFragment fragment = null;

    // check if saved prefab, is prefab saved?
    if (SavedPrefab != null) {
      fragment = SavedPrefab;
      SavedPrefab = null;
      return Instantiate(fragment);
    }

    if (GeneratedLength >= NextWinDist) {
      GetState<WinState>(States.Win).NextState = States.Medium;
      return Parent.SwitchTo(States.Win).GetNextFragment();
    }

    fragment = GetRandomFragmentPrefab();

    // is spawning fragment with actual length causing error for next frag

    // should push relax before spawning this
    int fragBuffer = (int) (fragment.LengthOfEntrance +
                      Parent.MapFragmentProvider.LastFragment.LengthOfExit);

    if (fragBuffer < RelaxLength) { // should push relax zone
      SavedPrefab = fragment;
      var relax = GetState<RelaxState>(States.Relax);
      // Relax fills the shortfall: with RelaxLength 30, entrance 8 and exit 10.7, the buffer
      // truncates to 18 and relax is asked for 12.
      relax.DesiredLength = RelaxLength - fragBuffer;
      relax.SwitchTo = this.Type;
      Parent.SwitchTo(States.Relax);

      return Parent.Current.GetNextFragment();
    }
    else {
      return Instantiate(fragment, true);
    } 
  }

  protected IMapFragment GetRandomFragmentPrefab() {
    return Parent.MapFragmentProvider.GetFragment(FragmentDifficulty.Easy);
  }
}
