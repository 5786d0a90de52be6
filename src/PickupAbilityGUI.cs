using UnityEngine;

/// <summary>
/// The leader's ability button: its bar fills with coins, and a tap uses the ability. It is hidden
/// while there is no ability or the ability is in use.
/// </summary>
public class PickupAbilityGUI : MonoBehaviour {

    public UIButton button;
    public CircularProgressbar progressbar;

    void Awake() {
        button.SetInputDelegate(OnAbilityButton);
    }

    public void SetActPickupType(Pickup.ePickupType t) {
        button.Text = t.ToString();
        button.gameObject.SetActive(t != Pickup.ePickupType.none);
        progressbar.gameObject.SetActive(t != Pickup.ePickupType.none);
    }

    // Coins keep counting past the target, so the bar stops at full.
    public void SetFillingProgress(float p) {
        progressbar.Value = Mathf.Clamp01(p);
    }

    private void OnAbilityButton(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            PickupManager.Instance.UseActPickupAbility();
        }
    }
}
