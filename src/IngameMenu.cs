/*
 * Shows the run's counters and popups and drives pausing. Pausing sets Time.timeScale to 0, pauses
 * audio and Gamelogic; resuming restores them and runs a three-second countdown that holds the
 * flock through Raj._321go. Paused tracks these phases, so the pause button acts only while
 * running. Alien rewards and a new leader show as short-lived clones of template labels.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The HUD of a run. It sits on the GUI camera (PickupGUI projects through its camera). Paused is
/// null while running, true while the pause menu is shown and false during the 3-2-1 countdown.
/// </summary>
public class IngameMenu : MonoBehaviour {

    public UIButton pauseButton;
    public UIButton resumeButton;
    public UIButton quitButton;
    public UIButton SaveMeButton;
    public GameObject pauseMenu;
    public GameObject saveMePanel;
    public GameObject respawnIcon;

    public SpriteText speedLabel;
    public SpriteText coinsLabel;
    public SpriteText gemsLabel;
    public SpriteText scoreMultiplierLabel;
    public SpriteText nextSaveZoneLabel;
    public SpriteText infoLabel;
    public SpriteText saveMeTimeLabel;
    public SpriteText saveMePriceLabel;
    public SpriteText countdownLabel;
    public SpriteText leaderLabel;
    // cloned for each alien reward, shown for popupTime
    public SpriteText popupLabel;
    public float popupTime = 1f;

    public PickupGUI pickupGUI;
    public PickupAbilityGUI pickupAbilityGUI;

    public static IngameMenu Instance { get; private set; }

    public bool? Paused { get; private set; }

    void Awake() {
        Instance = this;
        // Null lets the pause button work from the first frame, since OnPauseButton opens the menu
        // only while Paused is null.
        Paused = null;

        pauseButton.SetInputDelegate(OnPauseButton);
        resumeButton.SetInputDelegate(OnResumeButton);
        quitButton.SetInputDelegate(OnQuitButton);
        SaveMeButton.SetInputDelegate(OnSaveMeButton);

        // Every panel starts hidden; popupLabel and leaderLabel stay inactive as templates that
        // popup clones.
        pauseMenu.SetActive(false);
        saveMePanel.SetActive(false);
        respawnIcon.SetActive(false);
        countdownLabel.gameObject.SetActive(false);
        nextSaveZoneLabel.gameObject.SetActive(false);
        leaderLabel.gameObject.SetActive(false);
        popupLabel.gameObject.SetActive(false);
    }

    void Start() {
        RefreshCoins();
        RefreshGems();
    }

    public void showPauseMenu() {
        Paused = true;
        // The pause button is hidden with the menu shown, so it cannot open the menu a second
        // time.
        Time.timeScale = 0f;
        AudioManager.Pause(true);
        Gamelogic.Instance.Pause();
        pauseButton.gameObject.SetActive(false);
        pauseMenu.SetActive(true);
    }

    public void StartHidePause() {
        pauseMenu.SetActive(false);
        pauseButton.gameObject.SetActive(true);
        // Scaled time must run again before StartCountDown, because WaitForSeconds counts scaled
        // time and would never finish at timeScale 0.
        Time.timeScale = 1f;
        AudioManager.Pause(false);
        Gamelogic.Instance.UnPause();
        StartCountDown();
    }

    // The pause button only; the rescues hide it while they run.
    public void HidePause() {
        pauseButton.gameObject.SetActive(false);
    }

    public void ShowPause() {
        pauseButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// The flock stands (Raj._321go) for three seconds before the run goes on.
    /// </summary>
    public void StartCountDown() {
        StartCoroutine(countDown());
    }

    IEnumerator countDown() {
        // False marks the countdown; a pause tap during it is ignored because OnPauseButton needs
        // null.
        Paused = false;
        Raj.Instance._321go = true;
        countdownLabel.gameObject.SetActive(true);
        AudioManager.Play(AudioManager.SFX.countdown);
        // Three one-second steps: the label reads 3, then 2, then 1, then hides.
        for(int i = 3; i > 0; i--) {
            countdownLabel.Text = i.ToString();
            yield return new WaitForSeconds(1f);
        }
        countdownLabel.gameObject.SetActive(false);
        // The respawn icon that ShowRespawn turned on is cleared here, when a countdown ends.
        respawnIcon.SetActive(false);
        Raj.Instance._321go = false;
        Paused = null;
    }

    public void SetSpeedLabel(float speed) {
        // The cast truncates toward zero, so 12.9 shows as 12.
        speedLabel.Text = ((int)speed).ToString();
    }

    public void RefreshCoins() {
        coinsLabel.Text = UserStats.SessionCoins.ToString();
    }

    public void RefreshGems() {
        gemsLabel.Text = UserStats.SessionGems.ToString();
    }

    public void SetScoreMultiplier(int m) {
        scoreMultiplierLabel.Text = "x" + m;
    }

    // -1 means the save zone is reached
    public void SetNextSaveZone(float meters) {
        // Any negative value hides the label; 0 or more shows it, with 152.7 reading 152m.
        nextSaveZoneLabel.gameObject.SetActive(meters >= 0f);
        nextSaveZoneLabel.Text = (int)meters + "m";
    }

    public void SetInfoText(string text) {
        infoLabel.Text = text;
    }

    public void ShowSaveMe() {
        int price = Gamelogic.Instance.getSaveMePrice();
        // A price of 0 or less shows BUY in place of a number.
        saveMePriceLabel.Text = price > 0 ? price.ToString() : "BUY";
        saveMePanel.SetActive(true);
    }

    public void SetSaveMeTime(int seconds) {
        saveMeTimeLabel.Text = seconds.ToString();
    }

    // Raj.OnSaveMe calls this once the hero is back, so the save-me panel goes here.
    public void ShowRespawn() {
        saveMePanel.SetActive(false);
        respawnIcon.SetActive(true);
    }

    public void OnNewLeader() {
        // boids[0] is taken as the leader; its name goes to a clone of leaderLabel at the
        // template's own position.
        StartCoroutine(popup(leaderLabel, Raj.Instance.boids[0].character.Name, leaderLabel.transform.position));
    }

    public void OnAlienCoinReward(int coins, Vector3 worldPos) {
        RefreshCoins();
        showPopupAt("+" + coins, worldPos);
    }

    public void OnGetScoreForAliens(int score, Vector3 worldPos) {
        showPopupAt("+" + score, worldPos);
    }

    // The popup stands where the alien is seen on screen.
    void showPopupAt(string text, Vector3 worldPos) {
        // The alien's world position goes to viewport coordinates through the game camera, then
        // back to a world point of this object's GUI camera; z takes the template's depth so the
        // clone sits on the GUI plane.
        Vector3 p = camera.ViewportToWorldPoint(Cam.Instance.Camera.WorldToViewportPoint(worldPos));
        p.z = popupLabel.transform.position.z;
        StartCoroutine(popup(popupLabel, text, p));
    }

    // A copy of the template shows the text for popupTime.
    IEnumerator popup(SpriteText template, string text, Vector3 pos) {
        // Each call clones the template, so several popups can show at once while the template
        // stays inactive.
        SpriteText label = Instantiate(template) as SpriteText;
        label.transform.parent = template.transform.parent;
        label.transform.position = pos;
        label.Text = text;
        label.gameObject.SetActive(true);
        // WaitForSeconds counts scaled time, so at timeScale 0 a popup stays up until play
        // resumes.
        yield return new WaitForSeconds(popupTime);
        Destroy(label.gameObject);
    }

    private void OnPauseButton(ref POINTER_INFO ptr) {
        // Taps are ignored during the countdown (false) and while the menu is shown (true).
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && Paused == null) {
            AudioManager.Play(AudioManager.SFX.click);
            showPauseMenu();
        }
    }

    private void OnResumeButton(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            AudioManager.Play(AudioManager.SFX.click);
            StartHidePause();
        }
    }

    private void OnQuitButton(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            AudioManager.Play(AudioManager.SFX.back);
            // Quit is tapped from the pause menu, so scaled time and audio are restored before the
            // session ends.
            Time.timeScale = 1f;
            AudioManager.Pause(false);
            Gamelogic.Instance.EndSession(true);
        }
    }

    private void OnSaveMeButton(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            AudioManager.Play(AudioManager.SFX.click);
            Gamelogic.Instance.OnSaveMeButtonClicked();
        }
    }
}
