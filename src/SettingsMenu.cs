/*
 * Awake hooks every button to a handler and hides the screen, and Show centres it, shows the saved
 * values and lets ShopMenu play the records in. Each tap flips or sets a UserStats value, saves it
 * at once and calls refresh. refresh rebuilds every label and highlight from UserStats alone.
 * Escape or the back button saves again and hands over to MainMenu.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Settings screen: music, sound and tutorial toggles and the control scheme. settings_control 0 is
/// swipe, 1 tilt, 2 tap; Control is read by the run scene, where no settings screen exists.
/// </summary>
public class SettingsMenu : MonoBehaviour
{
	public UIButton backBtn;
	public UIButton musicBtn;
	public UIButton soundBtn;
	public UIButton tutorialBtn;
	public UIButton swipeBtn;
	public UIButton tiltBtn;
	public UIButton tapBtn;

	/// <summary>
	/// The order must match the settings_control numbering that refresh and OnControlButton also
	/// use; a saved value outside 0..2 makes the Control lookup throw.
	/// </summary>
	static MoverController.ControlType[] controls = {
		MoverController.ControlType.swype,
		MoverController.ControlType.tilt2,
		MoverController.ControlType.lr1
	};

	// The tutorial's control screen numbers its choices 0 tilt, 1 tap, 2 slide.
	static int[] controlIndexFromTutorial = { 1, 2, 0 };

	public static SettingsMenu Instance { get; private set; }

	public static MoverController.ControlType Control {
		get { return controls[UserStats.settings_control]; }
	}

	/// <summary>
	/// Maps a tutorial choice through the table above and saves at once, e.g. tutorial index 1
	/// (tap) stores 2; an index outside 0..2 throws.
	/// </summary>
	public static void setControlIndexFromTutorial(int index)
	{
		UserStats.settings_control = controlIndexFromTutorial[index];
		UserStats.SaveStats();
	}

	void Awake()
	{
		// Instance is set before the object deactivates itself, so other scripts can still reach
		// the hidden screen to call init or Show.
		Instance = this;

		backBtn.SetInputDelegate(OnBackButton);
		musicBtn.SetInputDelegate(OnMusicButton);
		soundBtn.SetInputDelegate(OnSoundButton);
		tutorialBtn.SetInputDelegate(OnTutorialButton);
		swipeBtn.SetInputDelegate(OnControlButton);
		tiltBtn.SetInputDelegate(OnControlButton);
		tapBtn.SetInputDelegate(OnControlButton);

		// Hidden until Show; Update, and with it the Escape check, only runs while the screen is
		// active.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Called on every menu-scene load; shows the saved settings and leaves the screen hidden.
	/// </summary>
	public void init()
	{
		refresh();
	}

	public void Show()
	{
		// Only x and y are reset, so the screen moves to its parent's origin but keeps its z.
		Vector3 localPos = transform.localPosition;
		localPos.x = localPos.y = 0;
		transform.localPosition = localPos;
		gameObject.SetActive(true);
		refresh();

		List<Transform> records = new List<Transform>() {
			backBtn.transform, musicBtn.transform, soundBtn.transform, tutorialBtn.transform,
			swipeBtn.transform, tiltBtn.transform, tapBtn.transform
		};
		// The coroutine runs on this component, so the object must already be active, as set
		// above.
		StartCoroutine(ShopMenu.showingRecords(records, false));
	}

	void refresh()
	{
		musicBtn.Text = UserStats.settings_musicOn == 1 ? "Music: On" : "Music: Off";
		soundBtn.Text = UserStats.settings_soundOn == 1 ? "Sound: On" : "Sound: Off";
		tutorialBtn.Text = UserStats.settings_tutorial == 1 ? "Tutorial: On" : "Tutorial: Off";
		// Only the button whose index equals settings_control is highlighted; any other value
		// leaves all three Normal.
		swipeBtn.SetControlState(UserStats.settings_control == 0 ? UIButtonColor.State.Hover : UIButtonColor.State.Normal);
		tiltBtn.SetControlState(UserStats.settings_control == 1 ? UIButtonColor.State.Hover : UIButtonColor.State.Normal);
		tapBtn.SetControlState(UserStats.settings_control == 2 ? UIButtonColor.State.Hover : UIButtonColor.State.Normal);
	}

	void Update()
	{
		// Escape (also the Android back key) does what the back button does, but only while this
		// screen is active.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			backToMainMenu();
		}
	}

	void backToMainMenu()
	{
		AudioManager.Play(AudioManager.SFX.back);
		UserStats.SaveStats();
		gameObject.SetActive(false);
		MainMenu.Instance.Show();
	}

	void OnBackButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			backToMainMenu();
		}
	}

	void OnMusicButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			// Flags are kept as 0 or 1, so 1 - x flips them; music is muted when the new value is
			// 0.
			UserStats.settings_musicOn = 1 - UserStats.settings_musicOn;
			AudioManager.MuteMusic(UserStats.settings_musicOn == 0);
			UserStats.SaveStats();
			refresh();
		}
	}

	void OnSoundButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			UserStats.settings_soundOn = 1 - UserStats.settings_soundOn;
			AudioManager.MuteSound(UserStats.settings_soundOn == 0);
			UserStats.SaveStats();
			// Unlike the other toggles, the click is played only after MuteSound has been given
			// the new value.
			AudioManager.Play(AudioManager.SFX.click);
			refresh();
		}
	}

	void OnTutorialButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			UserStats.settings_tutorial = 1 - UserStats.settings_tutorial;
			UserStats.SaveStats();
			refresh();
		}
	}

	void OnControlButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			UIButton btn = ptr.targetObj as UIButton;
			// The tapped button picks the index; any button other than tilt or tap, swipe
			// included, gives 0.
			UserStats.settings_control = (btn == tiltBtn) ? 1 : (btn == tapBtn) ? 2 : 0;
			UserStats.SaveStats();
			refresh();
		}
	}
}
