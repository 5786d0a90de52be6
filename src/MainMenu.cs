/*
 * Runs the main menu screen and wires each of its buttons to a handler when the component wakes.
 * Start reads the static startMenu to choose the first screen, which can be the booster menu, the
 * hero room, or the main menu itself with an optional hero preview, rating prompt or interstitial
 * ad. It then resets startMenu to MainMenu. Leaving for another screen is done by showing that
 * screen and calling Hide, while Show restores this menu. Several handlers bail out while
 * CharacterSelector is animating, and the social buttons authenticate on demand before opening the
 * platform UI.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour
{
	public enum eMenuScreen
	{
		MainMenu,
		BoosterMenu,
		HeroRoom,
	}
	
	/// <summary>
	/// Static so a caller can set it before this scene loads; Start consumes it once and puts it
	/// back to MainMenu, so later loads open the main menu unless it is set again.
	/// </summary>
	public static eMenuScreen startMenu = eMenuScreen.MainMenu;
	
	public UIButton next;
	public UIButton prev;
	public UIButton start;
	public UIButton settings;
	public UIButton achievements;
	public UIButton heroRoomBtn;
	public UIButton friendsBtn;
	public UIButton everyPlayBtn;
	public UIButton shopBtn;
	
	public GameObject sunburst;
	public GameObject webView;
	public GameObject adLayer;

	public GameObject socialButtons;
	public UIButton fbBtn;
	public UIButton twitterBtn;
	public UIButton youtubeBtn;
	public UIButton teamMultiBtn;
	public SpriteText teamMultiLbl;

	public SpriteText bestScore;
	public SpriteText scoreLevel;
	public GameObject scorePanel;

	public GameObject characterInfoPanel;

	/// <summary>
	/// Seconds counted in Update while the screen is kept awake; it is never reset.
	/// </summary>
	private float sleepTime = 0f;

	/// <summary>
	/// Set in Awake to the latest instance, so other screens can call Show, refreshBestScore and
	/// similar on it.
	/// </summary>
	public static MainMenu Instance { get; private set; }
	
	void Awake()
	{
		EveryplayService.Stop();

		Instance = this;
		next.SetInputDelegate(OnNextButton);
		prev.SetInputDelegate(OnPrevButton);
		start.SetInputDelegate(OnStartButton);
		
		settings.SetInputDelegate(OnSettingsButton);
		achievements.SetInputDelegate(OnAchievementsButton);

		heroRoomBtn.SetInputDelegate(OnHeroRoomButton);
		
		friendsBtn.SetInputDelegate(OnFriendsBtn);
		// The Everyplay button is hidden where the service is unsupported, and jelly leaves it out
		// of its animation in the same case.
		everyPlayBtn.gameObject.SetActive(EveryplayService.IsSupported);
		everyPlayBtn.SetInputDelegate(OnEveryplayBtn);
		
		shopBtn.SetInputDelegate(OnShopBtn);


		BoosterManager.Init();
		
		// The social buttons start hidden; their handlers are still bound below so they work if
		// the panel is activated later.
		socialButtons.gameObject.SetActive(false);
		
		fbBtn.SetInputDelegate(OnFacebookButton);
		twitterBtn.SetInputDelegate(OnTwitterButton);
		youtubeBtn.SetInputDelegate(OnYouTubeButton);
		teamMultiBtn.SetInputDelegate(OnTeamMultiButton);
	}
	
	// Use this for initialization
	void Start()
	{
		// Signs back in silently only for a user who signed in before and is not signed in now,
		// then pushes the platform achievements into Achievements.
		if(UserStats.wasUserAuthenticatedWithSocialNetwork &&
			!Social.localUser.authenticated)
		{
			Social.localUser.Authenticate((bool success) => 
			{
				if(success)
				{
					Social.LoadAchievements((IAchievement[] achievements) => 
					{
						if(achievements.Length == 0) Debug.Log("No achievements returned");
						Achievements.Instance.fetchAchievements(achievements);
					});
				}
			});
		}

		bool needsShowPreview = false;
		// A pending hero preview overrides a booster menu start and forces the main menu, since
		// the preview popup is opened from that branch.
		if (startMenu == eMenuScreen.BoosterMenu || startMenu == eMenuScreen.MainMenu)
		{
			needsShowPreview = HeroPreviewPopup.Instance.shouldShowPreview();
			if (needsShowPreview)
			{
				startMenu = eMenuScreen.MainMenu;
			}
		}

		bool showInterstitial = false;
		// Only one of preview, rating prompt or interstitial happens, in that priority. The ad
		// also needs more than 2 played sessions, no paid user, no double-coin purchase and an
		// available default ad.
		switch (startMenu)
		{
		case eMenuScreen.BoosterMenu:
			Hide();
			BoosterMenu.Instance.Show();
			break;
		case eMenuScreen.HeroRoom:
			ShowCharacterSheet(true);
			break;
		case eMenuScreen.MainMenu:
			if (needsShowPreview)
			{
				showPreviewPopupIfNeeded();
			}
			else if (UniRate.Instance.ShouldPromptForRating())
			{
				UniRate.Instance.LogEvent(true);
			}
			else if (UserStats.PlayedSessions > 2 &&
			         !UserStats.IsPaidUser  &&
			         !UserStats.HasDoubleCoin &&
			         HZInterstitialAd.isAvailable("default"))
			{
				showInterstitial = true;
			}
			break;
		}
        
		// Reset after the switch so this start request is not reused the next time the menu loads.
		startMenu = eMenuScreen.MainMenu;

		refreshBestScore();
		refreshScoreLevel();

		// While the interstitial runs, menu audio is held back and adLayer is active.
		// onInterstitialOver clears adLayer, unsubscribes and starts the same two sounds the else
		// branch plays.
		if (showInterstitial)
		{
			GameObject intGo = new GameObject("Interstitial");
			intGo.AddComponent<Interstitial>();
			Interstitial.Instance.onInterstitialOver += onInterstitialOver;
			Interstitial.Instance.ShowInterstitial();
			adLayer.gameObject.SetActive(true);
		}
		else
		{
			AudioManager.Play(AudioManager.SFX.nature);
			AudioManager.Play(AudioManager.SFX.menu_music);
		}

		// When the preview popup was shown, Hide already deactivated this object, so the entry
		// animation and sunburst are skipped.
		if (!needsShowPreview)
		{
			jelly();
			StartCoroutine(showSunburst());
		}
	}

	void onInterstitialOver()
	{
		adLayer.gameObject.SetActive(false);
		Interstitial.Instance.onInterstitialOver -= onInterstitialOver;
		AudioManager.Play(AudioManager.SFX.nature);
		AudioManager.Play(AudioManager.SFX.menu_music);
	}
	
	/// <summary>
	/// Refreshes the labels and sunburst placement before activating, so the menu never appears
	/// with stale values, then shows the character selector along with it.
	/// </summary>
	public void Show()
	{
		refreshBestScore();
		refreshScoreLevel();
		refreshSunburst();
		gameObject.SetActive(true);
		CharacterSelector.Instance.Show();
		
		jelly();
		StartCoroutine(showSunburst());
	}
	
	/// <summary>
	/// Keeps the sunburst hidden for half a second after the menu appears, then shows it again.
	/// </summary>
	IEnumerator showSunburst()
	{
		sunburst.SetActive(false);
		yield return new WaitForSeconds(.5f);
		sunburst.SetActive(true);
	}
	
	/// <summary>
	/// Collects the buttons and the info panels into two groups and runs ShopMenu.showingRecords on
	/// each as a separate coroutine, so the two groups animate at the same time.
	/// </summary>
	public void jelly()
	{
		List<Transform> pool = new List<Transform>();
		List<Transform> records = new List<Transform>();

		pool.Add(start.gameObject.transform);
		if (EveryplayService.IsSupported)
		{
			pool.Add(everyPlayBtn.gameObject.transform);
		}
		pool.Add(achievements.gameObject.transform);
		pool.Add(settings.gameObject.transform);
		pool.Add(friendsBtn.gameObject.transform);
		pool.Add(heroRoomBtn.gameObject.transform);
		pool.Add(shopBtn.gameObject.transform);
		
		records.Add(MoneyMenu.Instance.gameObject.transform);
		records.Add(scorePanel.gameObject.transform);
		records.Add(TeamPanel.Instance.gameObject.transform);
		records.Add(characterInfoPanel.gameObject.transform);

		StartCoroutine(ShopMenu.showingRecords(pool, false));
		StartCoroutine(ShopMenu.showingRecords(records, false));
	}
	
	public void refreshBestScore()
	{
		// The team multiplier starts at 1 and adds the scoreMultiplier booster value of every
		// character whose status is leader, teamMember1 or teamMember2. Characters without that
		// booster add nothing.
		bestScore.Text = UserStats.BestScore.ToString();
		float multiplier = 1.0f;
		foreach(Character c in CharacterSelector.Instance.Characters)
		{
			CharacterStats s = CharacterStats.GetStats(c.ID);
			if(s.status == eCharacterStatus.leader ||
				s.status == eCharacterStatus.teamMember1 ||
				s.status == eCharacterStatus.teamMember2)
			{
				Booster mb = null;
				if((mb = c.boosters.GetBooster(Booster.eBoosterType.scoreMultiplier)))
				{
					multiplier += mb.Value;
				}
			}
			
		}
		// The cast truncates, so values 1.0 + 0.5 + 1.0 = 2.5 display as "x2".
		teamMultiLbl.Text = "x" + ((int)multiplier);
	}

	public void refreshScoreLevel()
	{
		scoreLevel.Text = string.Empty+UserStats.ScoreLevel;
	}
	
	public void refreshSunburst()
	{
		// The sunburst goes to one of two fixed spots depending on whether the local user is
		// signed in to the social platform.
		if(Social.localUser.authenticated)
		{
			sunburst.transform.localPosition = new Vector3(112.0f, -250.0f, sunburst.transform.localPosition.z);
		}
		else
		{
			sunburst.transform.localPosition = new Vector3(223.0f, -1843.0f, sunburst.transform.localPosition.z);
		}
	}
	
	public void Hide()
	{
		CharacterSelector.Instance.Hide();
		gameObject.SetActive(false);
	}
	
	void Update()
	{
		// After more than 30 accumulated seconds of NeverSleep, the system sleep setting is
		// restored. Because sleepTime is never reset, any later NeverSleep set while this menu
		// updates is reverted on the next frame.
		if (Screen.sleepTimeout == SleepTimeout.NeverSleep)
		{
			sleepTime += Time.deltaTime;
			if (sleepTime > 30.0f)
			{
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
			}
		}

		// Back or Escape hides the menu and opens the quit popup, but only when a QuitPopup
		// instance exists.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (QuitPopup.Instance != null)
			{
				Hide();
				QuitPopup.Instance.Show();
			}
		}

		// Spins the sunburst at 45 degrees per second, independent of frame rate.
		sunburst.transform.Rotate(Vector3.forward, 45.0f * Time.deltaTime);
	}

	void showPreviewPopupIfNeeded()
	{
		HeroPreviewPopup.Instance.show();
		Hide();
	}
	
	#region Button Handlers
	
	void OnFacebookButton(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Application.OpenURL("http://www.facebook.example/pages/example-game");
		}
	}
	
	void OnTwitterButton(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Application.OpenURL("http://www.twitter.example/examplegame");
		}
	}
	
	void OnYouTubeButton(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Application.OpenURL("http://www.youtube.example/examplegame");
		}
	}
	
	/// <summary>
	/// Hides the menu only when a PrizesPopup exists to take its place, so the screen is never left
	/// empty.
	/// </summary>
	void OnTeamMultiButton(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Ignores taps while the character selector is animating in or out, as the start,
			// settings and shop handlers also do.
			if(CharacterSelector.Instance.isComingOrGoingAnim()){return;}
			AudioManager.Play(AudioManager.SFX.click);
			if(PrizesPopup.Instance != null)
			{
				Hide();
				PrizesPopup.Instance.Show();
			}
		}
	}

	void OnNextButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP) return;

		CharacterSelector.Instance.OnRightButtonClicked();
	}
	
	void OnPrevButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP) return;

		CharacterSelector.Instance.OnLeftButtonClicked();
	}
	
	void OnStartButton(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(CharacterSelector.Instance.isComingOrGoingAnim()){return;}
			AudioManager.Play(AudioManager.SFX.click);
			GoToBoosterMenu();
		}
	}
	
	public void GoToBoosterMenu()
	{
		BoosterMenu.Instance.Show();
		Hide();
	}
	
	void OnSettingsButton(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(CharacterSelector.Instance.isComingOrGoingAnim()){return;}
			AudioManager.Play(AudioManager.SFX.click);
			SettingsMenu.Instance.Show();
			Hide();
		}
	}
	
	private void OnAchievementsButton(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play(AudioManager.SFX.click);

			// Captured by the callback so its body runs only on the first invocation, even if
			// Authenticate calls back more than once.
			bool isTappedEvent = true;
			if(Social.localUser.authenticated)
			{
				refreshSunburst();
				Social.ShowAchievementsUI();
			}
			else
			{
				Social.localUser.Authenticate((bool success) => 
				{
					if(isTappedEvent)
					{
						isTappedEvent = false;
						if(success)
						{
							Social.LoadAchievements((IAchievement[] achievements) => 
							{
								if(achievements.Length == 0) Debug.Log("No achievements returned");
								Achievements.Instance.fetchAchievements(achievements);
							});
							// Remembers the sign-in so Start will sign the user in silently on
							// later launches.
							if(!UserStats.wasUserAuthenticatedWithSocialNetwork)
							{
								UserStats.wasUserAuthenticatedWithSocialNetwork = true;
							}
							// Moves the sunburst to its signed-in spot before the platform UI
							// opens.
							refreshSunburst();
							Social.ShowAchievementsUI();
						}
						else
						{
							Debug.Log("Authentication failed!");
						}
					}
				});
			}
		}
	}
	
	void OnHeroRoomButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP) return;

		AudioManager.Play(AudioManager.SFX.click);
		ShowCharacterSheet();
	}
	
	void OnFriendsBtn(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play(AudioManager.SFX.click);
			// Same on-demand sign-in flow as the achievements button, except that it finishes by
			// opening the leaderboard UI. It also loads achievements after a successful sign-in.
			bool isTappedEvent = true;
			if(Social.localUser.authenticated)
			{
				refreshSunburst();
				Social.ShowLeaderboardUI();
			}
			else
			{
				Social.localUser.Authenticate((bool success) => 
				{
					if(isTappedEvent)
					{
						isTappedEvent = false;
						if(success)
						{
							Social.LoadAchievements((IAchievement[] achievements) => 
							{
								if(achievements.Length == 0) Debug.Log("No achievements returned");
								Achievements.Instance.fetchAchievements(achievements);
							});
							if(!UserStats.wasUserAuthenticatedWithSocialNetwork)
							{
								UserStats.wasUserAuthenticatedWithSocialNetwork = true;
							}
							refreshSunburst();
							Social.ShowLeaderboardUI();
						}
						else
						{
							Debug.Log("Authentication failed!");
						}
					}
				});
			}
		}
	}
	
	void OnEveryplayBtn(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			EveryplayService.Show();
		}
	}

	void OnShopBtn(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(CharacterSelector.Instance.isComingOrGoingAnim()){return;}
			AudioManager.Play(AudioManager.SFX.click);
			GoToShop();
		}
	}
	
	/// <summary>
	/// Passes this menu's GameObject to the shop, then hides the menu.
	/// </summary>
	public void GoToShop()
	{
		ShopMenu.Instance.Show(gameObject);
		Hide();
	}
	
	/// <summary>
	/// Skipped entirely while the selector is animating, so the menu stays visible. Start passes
	/// instant = true when it opens directly into the hero room.
	/// </summary>
	public void ShowCharacterSheet(bool instant = false)
	{
		if(CharacterSelector.Instance.isComingOrGoingAnim()){return;}
		CharacterSelector.Instance.ShowSheetForCurrent(instant);
		Hide();
	}
	
	
	#endregion
}
