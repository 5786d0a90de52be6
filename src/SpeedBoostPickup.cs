using UnityEngine;

/// <summary>
/// The rocket: the flock flies high in arrow formation at a raised speed. The head start uses it
/// with a very long duration, until the flock reaches a save zone (PickupManager.StopSpeedBoost).
/// </summary>
public class SpeedBoostPickup : Pickup {

    public float SpeedMultiplier = 2f;

    public override void OnCollected() {
        Raj.Instance.NormalSpeeding = false;
        Raj.Instance.mc.speed = Raj.Instance.mc.maxSpeed * SpeedMultiplier;
        Raj.Instance.ChangeVerticalSpace(Raj.eHeightLevel.boostFly, false);
        Bogyo.formation = true;
        AudioManager.Play(AudioManager.SFX.rocket);
    }

    public override void OnDurationEnd() {
        base.OnDurationEnd();
        Bogyo.formation = false;
        Raj.Instance.ChangeVerticalSpace(Raj.eHeightLevel.normalFly, false);
        // the speed ramp takes over again from the next frame
        Raj.Instance.NormalSpeeding = true;
    }

    // The running countdown ends on its next step and finishes through OnDurationEnd.
    public void Stop() {
        ActDuration = 0;
    }
}
