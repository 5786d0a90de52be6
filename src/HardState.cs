/*
 * Runs the same fragment cycle at hard difficulty. Hard fragments are spawned until a random
 * length target is met, and relax stretches are inserted where the entrance-plus-exit gap falls
 * short of RelaxLength. When the target is met, the win state is given Hard as its follow-up.
 */
using System;
using UnityEngine;

public class HardState : BaseState {
  IMapFragment SavedPrefab;

  public HardState(int minLength, int maxLength, int relaxLength) {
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
      return States.Hard;
    }
  }

  public override void OnSwitchedTo(IState from) {
    // A return from relax keeps the running total. Any other entry draws a new NextWinDist and
    // zeroes the total.
    if (from.Type == States.Relax) {
      GeneratedLength += (from as RelaxState).GeneratedLength;
    }
    else {
      startHardSegments();
    }
  }

  void startHardSegments() {
    NextWinDist = Gamelogic.random.Next(MinLength, MaxLength);
    GeneratedLength = 0;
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
      GetState<WinState>(States.Win).NextState = States.Hard;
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
      relax.DesiredLength = RelaxLength - fragBuffer;
      relax.SwitchTo = this.Type;
      // SwitchTo returns the now-current relax state, whose fragment is returned here. The saved
      // hard fragment waits until Hard is switched back to.
      return Parent.SwitchTo(States.Relax).GetNextFragment();
    }
    else {
      return Instantiate(fragment, true);
    } 
  }

  protected IMapFragment GetRandomFragmentPrefab() {
    return Parent.MapFragmentProvider.GetFragment(FragmentDifficulty.Hard);
  }
}
