using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Asks before quitting. Yes saves and quits; no or Escape returns to the main menu.
/// </summary>
public class QuitPopup : MonoBehaviour
{
	public UIButton yesBtn;
	public UIButton noBtn;

	// The Escape press that opened the popup must not close it in the same frame.
	float shownTime = -1f;

	public static QuitPopup Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		yesBtn.SetInputDelegate(OnYesButton);
		noBtn.SetInputDelegate(OnNoButton);
		gameObject.SetActive(false);
	}

	public void Show()
	{
		Vector3 localPos = transform.localPosition;
		localPos.x = localPos.y = 0;
		transform.localPosition = localPos;
		gameObject.SetActive(true);
		shownTime = Time.time;

		List<Transform> records = new List<Transform>() { yesBtn.transform, noBtn.transform };
		StartCoroutine(ShopMenu.showingRecords(records, false));
	}

	void Hide()
	{
		gameObject.SetActive(false);
		MainMenu.Instance.Show();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && Time.time != shownTime) {
			AudioManager.Play(AudioManager.SFX.back);
			Hide();
		}
	}

	void OnYesButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			UserStats.SaveStats();
			Application.Quit();
		}
	}

	void OnNoButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.back);
			Hide();
		}
	}
}
