using UnityEngine;

/// <summary>
/// The magnet pickup: while it runs, coins are pulled to the flock (Coin.MagnetOn).
/// </summary>
public class CoinMagnet : Pickup {

    public float Radius = 50f;
    public GameObject EffectPrefab;

    // how long the magnet pulls; Raj.PickUpCoinMagnet hands it to a CoinMagnetEffect
    public float Time {
        get { return Duration; }
    }

    public override void OnCollected() {
        Coin.MagnetOn = true;
        AudioManager.Play(AudioManager.SFX.magnet_start);
    }

    public override void OnDurationEnd() {
        base.OnDurationEnd();
        Coin.MagnetOn = false;
        AudioManager.Play(AudioManager.SFX.magnet_stop);
    }
}
