using UnityEngine;

/// <summary>
/// The flames of a FixedTimedFire: they burn while the jet grows and is full, and die out while it
/// shrinks and is off.
/// </summary>
public class FixedTimeFireTrapEffectController : MonoBehaviour {

    public ParticleSystem ps;

    public void SetStateTo(FixedTimedFire.States s) {
        if (s == FixedTimedFire.States.ActiveAnim || s == FixedTimedFire.States.Active) {
            ps.Play();
        } else {
            ps.Stop();
        }
    }
}
