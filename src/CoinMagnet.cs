using UnityEngine;

/// <summary>
/// The magnet pickup: collected, it hands itself to Raj.PickUpCoinMagnet, whose CoinMagnetEffect
/// pulls coins to the flock (Coin.MagnetOn) for the pickup's duration.
/// </summary>
public class CoinMagnet : Pickup {

    public float Radius = 50f;
    public GameObject EffectPrefab;

    // how long the magnet pulls; Raj.PickUpCoinMagnet hands it to a CoinMagnetEffect
    public float Time {
        get { return Duration; }
    }

    public override void OnCollected() {
        Raj.Instance.PickUpCoinMagnet(this);
        AudioManager.Play(AudioManager.SFX.magnet_start);
    }

    public override void OnDurationEnd() {
        base.OnDurationEnd();
        AudioManager.Play(AudioManager.SFX.magnet_stop);
    }
}
