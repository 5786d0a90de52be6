/*
 * A pickup whose effect is the static ShieldOn flag, set with a sound on collection and cleared
 * with a sound when its duration ends.
 */
using UnityEngine;

public class Shield : Pickup {

    public static bool ShieldOn = false;

    public void OnKillingTrapTriggered(Collider bogyo, GameObject trap, float timePenalty)
    {
    }

    public override void OnCollected()
    {
        ShieldOn = true;
        AudioManager.Play(AudioManager.SFX.shield_start);
    }

    public override void OnDurationEnd()
    {
        base.OnDurationEnd();
        ShieldOn = false;
        AudioManager.Play(AudioManager.SFX.shield_stop);
    }
}
