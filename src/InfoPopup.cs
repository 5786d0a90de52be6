/*
 * Centers the popup, activates it and animates its title, message and button in through
 * ShopMenu.showingRecords. The OK button or Escape hides it and shows the screen chosen by mode
 * again. Texts are set before Show, as setupForPurchaseFailed does.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Message popup over the shop or the results screen. Closing it shows again the screen that
/// opened it.
/// </summary>
public class InfoPopup : MonoBehaviour
{
	public enum eIPMode
	{
		shop,
		results
	}

	public SpriteText titleLbl;
	public SpriteText messageLbl;
	public UIButton okBtn;

	/// <summary>
	/// Kept from the last Show; Hide reads it to choose whose showOnly to call.
	/// </summary>
	eIPMode mode;

	public static InfoPopup Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		okBtn.SetInputDelegate(OnOkButton);
		gameObject.SetActive(false);
	}

	public void setupForPurchaseFailed()
	{
		titleLbl.Text = "Purchase failed";
		messageLbl.Text = "The purchase could not be completed. Nothing was charged.";
	}

	public void Show(eIPMode mode)
	{
		this.mode = mode;
		Vector3 localPos = transform.localPosition;
		localPos.x = localPos.y = 0;
		transform.localPosition = localPos;
		gameObject.SetActive(true);

		List<Transform> records = new List<Transform>() { titleLbl.transform, messageLbl.transform, okBtn.transform };
		StartCoroutine(ShopMenu.showingRecords(records, false));
	}

	void Hide()
	{
		gameObject.SetActive(false);
		if (mode == eIPMode.shop) {
			ShopMenu.Instance.showOnly();
		} else {
			ResultsScreen.Instance.showOnly();
		}
	}

	void Update()
	{
		// Update runs only while the popup is active, so Escape closes it only when it is shown.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			AudioManager.Play(AudioManager.SFX.back);
			Hide();
		}
	}

	void OnOkButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			Hide();
		}
	}
}
