using UnityEngine;

/// <summary>
/// A magnet on Raj for Time seconds (Raj.PickUpCoinMagnet stacks the time); it shows EffectPrefab
/// and pulls coins while it lasts, then removes itself.
/// </summary>
public class CoinMagnetEffect : MonoBehaviour {

    public float Time;
    public float Radius;
    public GameObject EffectPrefab;

    GameObject effect;

    void Start() {
        Coin.MagnetOn = true;
        effect = Instantiate(EffectPrefab) as GameObject;
        effect.transform.parent = transform;
        effect.transform.localPosition = Vector3.zero;
    }

    void Update() {
        if (Raj.Instance.Stopped) return;
        Time -= UnityEngine.Time.deltaTime;
        if (Time <= 0f) {
            Destroy(this);
        }
    }

    void OnDestroy() {
        Coin.MagnetOn = false;
        Destroy(effect);
    }
}
