/*
 * Spawns moderate fragments in a series of stints, with the same relax insertion and win hand-off
 * as the other difficulty states. Each stint shortens the required relax gap evenly from the
 * maximum toward the minimum. The win state leads back to Medium while repeats remain and on to
 * Hard after the last one.
 */
using System;
using UnityEngine;

public class MediumState : BaseState {
  IMapFragment SavedPrefab;
  float relaxShorting;

  public MediumState(int minLength, int maxLength, 
                     int minRelaxLength, int maxRelaxLength, 
                     int repeats) {
    MinLength = minLength;
    MaxLength = maxLength;
    Repeats = repeats;
    RelaxLength = maxRelaxLength;

    if (repeats > 1) {
      // Relax length steps evenly across the repeats: minimum 10, maximum 40 and 4 repeats give a
      // step of 10. With one repeat or fewer there is no step.
      relaxShorting = (maxRelaxLength - minRelaxLength) / (repeats - 1f);
    }
    else {
      relaxShorting = 0;
    }

    MinRelaxLength = minRelaxLength;
  }

  public int MaxLength { get; private set; }
  public int MinLength { get; private set; }
  public int NextWinDist { get; private set; }
  public int MinRelaxLength { get; private set; }
  public int RelaxLength { get; private set; }

  public override States Type {
    get {
      return States.Medium;
    }
  }

  public int Repeats { get; private set; }

  void startMediumSegments() {
    NextWinDist = Gamelogic.random.Next(MinLength, MaxLength);
    // Every non-relax entry uses up one repeat before the length is set. In the example,
    // successive stints need relax gaps of 40, 30, 20 and 10.
    Repeats -= 1;
    if (Repeats < 0) {
      // On this path RelaxLength keeps its previous value.
      Debug.LogWarning("Medium segments Repeats<0, wtf?");
    }
    else {
      RelaxLength = (int)(MinRelaxLength + Repeats * relaxShorting);
    }
    GeneratedLength = 0;
  }

  public override void OnSwitchedTo(IState from) {
    if (from.Type == States.Relax) {
      GeneratedLength += (from as RelaxState).GeneratedLength;
    }
    else {
      startMediumSegments();
    }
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
      // Repeats were already decremented at stint start, so the stint that brings them to 0 is the
      // one that leads on to Hard.
      if (Repeats > 0)
        GetState<WinState>(States.Win).NextState = States.Medium;
      else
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

      Parent.SwitchTo(States.Relax);
      return Parent.Current.GetNextFragment();
    }
    else {
      return Instantiate(fragment, true);
    } 
  }

  protected IMapFragment GetRandomFragmentPrefab() {
    return Parent.MapFragmentProvider.GetFragment(FragmentDifficulty.Moderate);
  }
}
