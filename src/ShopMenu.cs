/*
 * Runs a three-tab store screen: coin packs and boosters sold through in-app purchase, plus free
 * ways to earn coins. The first Show builds each tab's rows, cloning a template per item and
 * keying rows by item ID so that a tapped button can be mapped back to its item. A buy tap starts
 * a purchase. Billing results, subscribed only while the screen is enabled, reach
 * OnShoppingSuccessful, which credits UserStats by SKU and saves. Earn-coin rows grant rewards
 * directly or through incentivized ads, and are added or removed as one-time offers are used. Hide
 * saves and returns to the screen that opened the shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OnePF;
using UnityEngine;

public class ShopMenu : MonoBehaviour
{
	public static ShopMenu Instance { get; private set; }

	public UIButton shopTabBtn;
	public UIButton earncoinsTabBtn;
	public UIButton boostersTabBtn;
	public UIButton exit;
	public List<ShopItem> shopItems;
	public UIScrollList shopScroll;
	public GameObject shopItemTemplate;
	/// <summary>
	/// Filled by initShopItems, mapping each coin item ID to its data and, in shopRecords, to its
	/// cloned row; a duplicate ID makes Add throw.
	/// </summary>
	private Dictionary<eShopItem, ShopItem> shopItemDict;
	private Dictionary<eShopItem, ShopItemTemplate> shopRecords;

	public List<EarnCoinsItem> earnCoinsItems;
	public UIScrollList earnCoinsScroll;
	public GameObject earnCoinsItemTemplate;
	private Dictionary<eEarnCoinsItem, EarnCoinsItem> earnCoinsDict;
	private Dictionary<eEarnCoinsItem, EarnCoinsItemTemplate> earnCoinsRecords;

	public List<ShopItem> boosterItems;
	public UIScrollList boostersScroll;
	public GameObject boosterItemTemplate;
	/// <summary>
	/// Booster counterparts; after a coinDoubler purchase its row is looked up here, so that item
	/// must be in boosterItems.
	/// </summary>
	private Dictionary<eShopItem, ShopItem> boostersDict;
	private Dictionary<eShopItem, ShopItemTemplate> boostersRecords;

	public GameObject topArrow;
	public GameObject bottomArrow;

	/// <summary>
	/// Set when the daily video ad is started; OnEcitButton does not grant the daily reward itself.
	/// </summary>
	public bool wasThatDailyVideo;

	public enum eTab
	{
		shopCoins,
		earnCoins,
		shopBoosters
	}

	private float lastScrollPos = 0.0f;
	/// <summary>
	/// Screen to return to on Hide; cleared there.
	/// </summary>
	private GameObject prevScreen;
	public GameObject panel;
	/// <summary>
	/// Makes Start build the lists once, whether Show or Unity calls it.
	/// </summary>
	private bool started = false;

	void Awake()
	{
		Instance = this;

		exit.SetInputDelegate(OnExitButton);
		shopTabBtn.SetInputDelegate(OnShopButton);
		earncoinsTabBtn.SetInputDelegate(OnEarnCoinsButton);
		boostersTabBtn.SetInputDelegate(OnBoostersButton);

		// The shop starts hidden; Show is the entry point that enables it.
		gameObject.SetActive(false);
	}

	void Start()
	{
		if (!started)
		{
			started = true;

			shopTabBtn.SetControlState(UIButtonColor.State.Hover);
			earncoinsTabBtn.SetControlState(UIButtonColor.State.Normal);
			boostersTabBtn.SetControlState(UIButtonColor.State.Normal);

			earnCoinsScroll.gameObject.SetActive(false);
			boostersScroll.gameObject.SetActive(false);

			initShopItems();
			initEarnCoinsItems();
			initBoosterItems();
		}
	}

	void OnEnable()
	{
		// Handlers are attached only while enabled, so billing results arriving while the shop is
		// disabled, including after hideOnly, are not credited here.
		IAPService.OnPurchaseSucceeded += OnPurchaseSucceeded;
		IAPService.OnConsumePurchaseSucceeded += OnConsumePurchaseSucceeded;
		IAPService.OnTransactionRestored += OnTransactionRestored;
		IAPService.OnPurchaseFailed += OnPurchaseFailed;
		IAPService.OnConsumePurchaseFailed += OnConsumePurchaseFailed;
	}

	void OnDisable()
	{
		IAPService.OnPurchaseSucceeded -= OnPurchaseSucceeded;
		IAPService.OnConsumePurchaseSucceeded -= OnConsumePurchaseSucceeded;
		IAPService.OnTransactionRestored -= OnTransactionRestored;
		IAPService.OnPurchaseFailed -= OnPurchaseFailed;
		IAPService.OnConsumePurchaseFailed -= OnConsumePurchaseFailed;
	}

	public void Show(GameObject prevScreen)
	{
		this.prevScreen = prevScreen;

		// Centres the panel in x and y and keeps its z.
		Vector3 pos = this.transform.localPosition;
		pos.x = pos.y = 0;
		this.transform.localPosition = pos;

		gameObject.SetActive(true);

		// Awake disables the object before Unity runs Start, so Show calls Start to build the
		// lists on first opening; the started flag stops Unity's later call from building them
		// again.
		Start();

		// Requests an ad in advance so that the video offers can be listed.
		if (!HZIncentivizedAd.isAvailable("default"))
		{
			HZIncentivizedAd.fetch("default");
		}

		// The screen's own parts pop in one after another on both axes, since isItemList is false.
		List<Transform> records = new List<Transform>();
		records.Add(MoneyMenu.Instance.gameObject.transform);
		records.Add(panel.transform);
		records.Add(exit.gameObject.transform);
		records.Add(boostersTabBtn.gameObject.transform);
		records.Add(earncoinsTabBtn.gameObject.transform);
		records.Add(shopTabBtn.gameObject.transform);


		StartCoroutine(showingRecords(records, false));

		StartCoroutine(InitShop());
	}

	/// <summary>
	/// Each opening forces the coins tab, even if another tab was left open.
	/// </summary>
	private IEnumerator InitShop()
	{
		if (!shopScroll.gameObject.activeInHierarchy)
		{
			shopTabBtn.SetControlState(UIButtonColor.State.Hover);
			boostersTabBtn.SetControlState(UIButtonColor.State.Normal);
			earncoinsTabBtn.SetControlState(UIButtonColor.State.Normal);

			earnCoinsScroll.gameObject.SetActive(false);
			boostersScroll.gameObject.SetActive(false);
		}

		// The list stays hidden for 0.3 s while the frame animates; once it is active again,
		// showShopTab skips its tab setup and only animates the rows.
		shopScroll.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.3f);
		shopScroll.gameObject.SetActive(true);

		showShopTab();
	}

	public void Hide()
	{
		UserStats.SaveStats();

		// A null or main-menu origin returns to the main menu; an origin with none of these
		// components leaves no screen shown.
		if (prevScreen == null || prevScreen.GetComponent<MainMenu>() != null)
		{
			MainMenu.Instance.Show();
		}
		else if (prevScreen.GetComponent<BoosterMenu>() != null)
		{
			BoosterMenu.Instance.Show();
		}
		else if (prevScreen.GetComponent<CharacterSheet>() != null)
		{
			CharacterSelector.Instance.ShowSheetForCurrent(false);
		}

		prevScreen = null;

		gameObject.SetActive(false);
	}
	#region Shop Tab
	private void initShopItems()
	{
		shopItemDict = new Dictionary<eShopItem, ShopItem>();
		shopRecords = new Dictionary<eShopItem, ShopItemTemplate>();

		for (int i = 0; i < shopItems.Count; i++)
		{
			ShopItem itm = shopItems[i];
			shopItemDict.Add(itm.ID, itm);

			GameObject go = Instantiate(shopItemTemplate) as GameObject;

			ShopItemTemplate record = go.GetComponent<ShopItemTemplate>();

			// Moves the item's own icon into the row at the placeholder's local transform, then
			// hides the placeholder.
			itm.Icon.transform.parent = record.defaultIcon.transform.parent;
			itm.Icon.transform.localPosition = record.defaultIcon.transform.localPosition;
			itm.Icon.transform.localRotation = record.defaultIcon.transform.localRotation;
			itm.Icon.transform.localScale = record.defaultIcon.transform.localScale;
			record.defaultIcon.gameObject.SetActive(false);

			record.NameLbl.Text = itm.Name;
			record.DescrLbl.Text = itm.Description;
			record.button.gameObject.SetActive(true);
			record.ownedMarker.gameObject.SetActive(false);

			// Shows BUY until the store reports a price for this SKU.
			record.priceText.text = "BUY";
			if (IAPService.PriceDict.ContainsKey(itm.SKU))
				record.priceText.text = IAPService.PriceDict[itm.SKU];

			record.button.SetInputDelegate(OnShitButton);

			shopRecords.Add(itm.ID, record);
			shopScroll.AddItem(go);
		}
	}

	public void showShopTab()
	{
		if (!shopScroll.gameObject.activeInHierarchy)
		{
			shopTabBtn.SetControlState(UIButtonColor.State.Hover);
			boostersTabBtn.SetControlState(UIButtonColor.State.Normal);
			earncoinsTabBtn.SetControlState(UIButtonColor.State.Normal);

			earnCoinsScroll.gameObject.SetActive(false);
			shopScroll.gameObject.SetActive(true);
			boostersScroll.gameObject.SetActive(false);
		}

		showRecords(eTab.shopCoins);
	}

	/// <summary>
	/// Gathers the chosen tab's rows in dictionary order for the pop-in animation.
	/// </summary>
	private void showRecords(eTab tab)
	{
		List<Transform> records = new List<Transform>();

		// UI fanfare for showing records
		switch (tab)
		{
			case eTab.shopCoins:
			{
				foreach (KeyValuePair<eShopItem, ShopItemTemplate> record in shopRecords)
				{
					records.Add(record.Value.transform);
				}
				break;
			}
			case eTab.shopBoosters:
			{
				foreach (KeyValuePair<eShopItem, ShopItemTemplate> record in boostersRecords)
				{
					records.Add(record.Value.transform);
				}
				break;
			}
			case eTab.earnCoins:
			{
				foreach (KeyValuePair<eEarnCoinsItem, EarnCoinsItemTemplate> record in earnCoinsRecords)
				{
					records.Add(record.Value.transform);
				}
				break;
			}
		}

		StartCoroutine(showingRecords(records, true));
	}
	/// <summary>
	/// Pops records in, one every 0.05 s: each grows from 0.1 at 6 per second until it passes 1.1,
	/// then shrinks at 1.2 per second back to 1.0. For example, a row reaches 1.1 after about 0.17
	/// s and settles at 1.0 about 0.08 s later.
	/// </summary>
	public static IEnumerator showingRecords(List<Transform> records, bool isItemList)
	{
		// With no records there is nothing to animate; without this, records[0] below would throw.
		if (records.Count == 0)
			yield break;

		List<float> s = new List<float>();
		List<float> sdir = new List<float>();

		for (int i = 0; i < records.Count; i++)
		{
			records[i].gameObject.SetActive(false);
			s.Add(0.1f); //start scale
			sdir.Add(6); //scale resize speed and direction
		}

		float t = 0f;
		// last is the highest index made visible; first is the lowest still animating, and the
		// loop ends once it passes the final record.
		int last = 0; //counter for showing next record
		int first = 0; //counter that goes back to beginning

		records[0].gameObject.SetActive(true);
		while (first < records.Count)
		{
			t += Time.deltaTime;
			if (t > 0.05f)//Litl delay between showing next item
			{
				t = 0;
				last++;
				if (last < records.Count)
				{
					records[last].gameObject.SetActive(true);
				}
			}

			for (int i = first; i < records.Count; i++)
			{
				if (i > last)
					break;
				s[i] += sdir[i] * Time.deltaTime;
				if (sdir[i] > 0 && s[i] > 1.1f)
				{
					s[i] = 1.1f;
					sdir[i] = -sdir[i] * 0.2f;
				}
				else if (sdir[i] < 0 && s[i] < 1.0f)
				{
					s[i] = 1.0f;
					first = i + 1;
				}
				// Stops the animation if a record was destroyed while it ran.
				if (records[i] == null)
				{
					yield break;
				}
				// List rows keep a width of 1 and scale only in height.
				records[i].localScale = new Vector3(isItemList ? 1 : s[i], s[i], 1);
			}

			yield return 0;
		}
	}

	private void OnShitButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play(AudioManager.SFX.click);

			// Maps the tapped button back to its item by comparing it with each row's button in
			// both purchasable tabs.
			UIButton btn = (ptr.targetObj as UIButton);

			ShopItem itm = null;
			foreach (KeyValuePair<eShopItem, ShopItemTemplate> itmRec in shopRecords)
			{
				if (btn == itmRec.Value.button)
				{
					itm = shopItemDict[itmRec.Key];
					break;
				}
			}
			foreach (KeyValuePair<eShopItem, ShopItemTemplate> itmRec in boostersRecords)
			{
				if (btn == itmRec.Value.button)
				{
					itm = boostersDict[itmRec.Key];
					break;
				}
			}

			// The outcome arrives asynchronously through the billing handlers in the Billing
			// region.
			OpenIAB.purchaseProduct(itm.SKU, string.Empty);
		}
	}

	/// <summary>
	/// Credits a completed purchase by SKU, searching coin items first and then boosters; the first
	/// match wins. An unknown SKU logs an error and grants nothing.
	/// </summary>
	public void OnShoppingSuccessful(string sku)
	{

		ShopItem shopItm = shopItems.FirstOrDefault((item) =>
					{
						return item.SKU == sku;
					});

		if (shopItm == null)
		{
			shopItm = boosterItems.FirstOrDefault((item) =>
					{
						return item.SKU == sku;
					});
			if (shopItm == null)
			{
				Debug.LogError("OnShoppingSuccessful - shopItm == null");
				return;
			}
		}

		switch (shopItm.ID)
		{
			// The doubler is a one-time unlock: its row swaps the buy button for the owned marker.
			case eShopItem.coinDoubler:
			{
				UserStats.HasDoubleCoin = true;
				boostersRecords[shopItm.ID].button.gameObject.SetActive(false);
				boostersRecords[shopItm.ID].ownedMarker.gameObject.SetActive(true);
				break;
			}
			case eShopItem.coinPack1:
			case eShopItem.coinPack2:
			case eShopItem.coinPack3:
			case eShopItem.coinPack4:
			case eShopItem.coinPack5:
			case eShopItem.coinPack6:
			{
				// Value is the coin amount for packs and the credit count for save-me credits.
				UserStats.Coins += shopItm.Value;
				break;
			}
			case eShopItem.saveMeCredit:
			{
				UserStats.SaveMeCredit += shopItm.Value;
				break;
			}
			// A booster pack adds one of each of six boosters; the super pack adds five of each.
			case eShopItem.boosterPack:
			{
				UserStats.bDoubleCoinCount += 1;
				UserStats.bGoldenAlienCount += 1;
				UserStats.bHeadStartCount += 1;
				UserStats.bPowerupBoostCount += 1;
				UserStats.bRelayHeroCount += 1;
				UserStats.bScoreMultiCount += 1;
				break;
			}
			case eShopItem.superBoosterPack:
			{
				UserStats.bDoubleCoinCount += 5;
				UserStats.bGoldenAlienCount += 5;
				UserStats.bHeadStartCount += 5;
				UserStats.bPowerupBoostCount += 5;
				UserStats.bRelayHeroCount += 5;
				UserStats.bScoreMultiCount += 5;
				break;
			}
		}

		AudioManager.Play(AudioManager.SFX.buy);

		// Any recognised SKU, restored ones included, marks a paid user and is saved at once.
		UserStats.IsPaidUser = true;
		UserStats.SaveStats();

		// Revenue events go to analytics only outside debug builds, always in USD with the item's
		// configured price.
		if (!Debug.isDebugBuild)
			GA.API.Business.NewEvent(shopItm.Name, "USD", shopItm.Price);
	}

	public void showOnly()
	{
		gameObject.SetActive(true);
	}

	public void hideOnly()
	{
		gameObject.SetActive(false);
	}
	#endregion

	#region Billing

	/// <summary>
	/// New and consumed purchases are credited the same way; a null purchase is logged and ignored.
	/// </summary>
	void OnPurchaseSucceeded(Purchase purchase)
	{
		if (purchase == null)
		{
			Debug.LogError("OnPurchaseSucceeded - purchase == null");
			return;
		}

		OnShoppingSuccessful(purchase.Sku);
	}

	void OnConsumePurchaseSucceeded(Purchase purchase)
	{
		if (purchase == null)
		{
			Debug.LogError("OnConsumePurchaseSucceeded - purchase == null");
			return;
		}

		OnShoppingSuccessful(purchase.Sku);
	}

	/// <summary>
	/// Restored transactions are credited the same way as new purchases.
	/// </summary>
	void OnTransactionRestored(string sku)
	{
		OnShoppingSuccessful(sku);
	}

	void OnPurchaseFailed(string error)
	{
		Debug.LogError("OnPurchaseFailed - error: " + error);
		AudioManager.Play(AudioManager.SFX.error);

		// A failure carrying exactly this cancellation text gets only the error sound; any other
		// failure hides the shop, which unsubscribes billing through OnDisable, and shows the
		// failure popup.
		if (InfoPopup.Instance != null && error != "Transaction cancelled")
		{
			hideOnly();
			InfoPopup.Instance.setupForPurchaseFailed();
			InfoPopup.Instance.Show(InfoPopup.eIPMode.shop);
		}
	}

	void OnConsumePurchaseFailed(string error)
	{
		Debug.LogError("OnConsumePurchaseFailed - error: " + error);
		AudioManager.Play(AudioManager.SFX.error);

		if (InfoPopup.Instance != null && error != "Transaction cancelled")
		{
			hideOnly();
			InfoPopup.Instance.setupForPurchaseFailed();
			InfoPopup.Instance.Show(InfoPopup.eIPMode.shop);
		}
	}

	#endregion

	#region Earn Coins Tab
	/// <summary>
	/// Builds the earn-coins rows and skips offers that are already used or currently unavailable.
	/// </summary>
	private void initEarnCoinsItems()
	{
		if (earnCoinsDict == null)
		{
			earnCoinsDict = new Dictionary<eEarnCoinsItem, EarnCoinsItem>();
			earnCoinsRecords = new Dictionary<eEarnCoinsItem, EarnCoinsItemTemplate>();
		}

		// lastDailyVideo holds DateTime ticks; zero gives year 1, so a daily video never watched
		// counts as a new day.
		DateTime lastDayTime = new DateTime(UserStats.lastDailyVideo);
		// A later year, or a later day of the same local year, counts as the next day: a last
		// watch on day 200 gives true on day 201, and day 365 followed by day 1 of the next year
		// gives true through the year test.
		bool isNextDay = (DateTime.Now.Year > lastDayTime.Year) || (DateTime.Now.Year == lastDayTime.Year && DateTime.Now.DayOfYear > lastDayTime.DayOfYear);


		for (int i = 0; i < earnCoinsItems.Count; i++)
		{
			EarnCoinsItem itm = earnCoinsItems[i];
			// Every item enters earnCoinsDict even when its row is skipped, so later lookups by
			// addRecordToEarnCoins and OnEarnCoinSuccessful still find it.
			earnCoinsDict.Add(itm.ID, itm);

			// With an ad available, the daily video shows on a new day and the sponsored video
			// otherwise; with no ad, neither shows.
			if ((!HZIncentivizedAd.isAvailable("default") || isNextDay) && itm.ID == eEarnCoinsItem.sponsoredVideo)
				continue;

			if ((!HZIncentivizedAd.isAvailable("default") || !isNextDay) && itm.ID == eEarnCoinsItem.dailyVideo)
				continue;

			if (UserStats.didCompleteSurvey && itm.ID == eEarnCoinsItem.completeSurvey)
				continue;

			if (UserStats.didLikeOnFacebook && itm.ID == eEarnCoinsItem.likeOnFB)
				continue;

			if (UserStats.didFollowOnTwitter && itm.ID == eEarnCoinsItem.followOnTwitter)
				continue;

			if (UserStats.didSubscribeOnYouTube && itm.ID == eEarnCoinsItem.subscribeOnYouTube)
				continue;

			addRecordToEarnCoins(itm.ID);
		}
	}

	private void showEarnCoinsTab()
	{
		shopTabBtn.SetControlState(UIButtonColor.State.Normal);
		boostersTabBtn.SetControlState(UIButtonColor.State.Normal);
		earncoinsTabBtn.SetControlState(UIButtonColor.State.Hover);

		earnCoinsScroll.gameObject.SetActive(true);
		shopScroll.gameObject.SetActive(false);
		boostersScroll.gameObject.SetActive(false);

		showRecords(eTab.earnCoins);
	}

	void OnEcitButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play(AudioManager.SFX.click);


			UIButton btn = (ptr.targetObj as UIButton);

			eEarnCoinsItem eci = eEarnCoinsItem.subscribeOnYouTube;
			foreach (KeyValuePair<eEarnCoinsItem, EarnCoinsItemTemplate> itmRec in earnCoinsRecords)
			{
				if (btn == itmRec.Value.button)
				{
					eci = itmRec.Key;
					break;
				}
			}

			switch (eci)
			{
				// One-time link offers credit the reward on the tap, before the page opens, and
				// OnEarnCoinSuccessful removes their row.
				case eEarnCoinsItem.completeSurvey:
				{
					OnEarnCoinSuccessful(eEarnCoinsItem.completeSurvey);
					Application.OpenURL("http://survey.example/000000000000000000000000");
					break;
				}
				case eEarnCoinsItem.dailyVideo:
				{
					// The ad is only started here, with audio paused; this tap grants no reward.
					if (HZIncentivizedAd.isAvailable("default"))
					{
						wasThatDailyVideo = true;
						AudioManager.Pause(true, true);
						HZIncentivizedAd.show("default");
					}
					break;
				}
				case eEarnCoinsItem.followOnTwitter:
				{
					OnEarnCoinSuccessful(eEarnCoinsItem.followOnTwitter);
					Application.OpenURL("http://www.twitter.com/examplegame");
					break;
				}
				case eEarnCoinsItem.gameOffers:
				{
					// Opens the offer wall; this tap grants no reward.
					if (Tapjoy.Instance != null)
						Tapjoy.Instance.setShouldTransition();
					TapjoyPlugin.ShowOffers();
					break;
				}
				case eEarnCoinsItem.likeOnFB:
				{
					OnEarnCoinSuccessful(eEarnCoinsItem.likeOnFB);
					Application.OpenURL("http://www.facebook.com/pages/Example-Game/000000000000000");
					break;
				}
				case eEarnCoinsItem.sponsoredVideo:
				{
					if (HZIncentivizedAd.isAvailable("default"))
					{
						AudioManager.Pause(true, true);
						HZIncentivizedAd.show("default");
					}
					break;
				}
				case eEarnCoinsItem.subscribeOnYouTube:
				{
					OnEarnCoinSuccessful(eEarnCoinsItem.subscribeOnYouTube);
					Application.OpenURL("http://www.youtube.com/examplegame");
					break;
				}
			}

		}
	}

	/// <summary>
	/// Adds the item's reward, truncated to int, to coins or gems by currency, then updates the
	/// offer's row and saves.
	/// </summary>
	public void OnEarnCoinSuccessful(eEarnCoinsItem eci)
	{
		EarnCoinsItem itm = earnCoinsDict[eci];

		if (itm.reward.currency == eCurrency.coin)
		{
			UserStats.Coins += (int)itm.reward.price;
		}
		else
		{
			UserStats.Gems += (int)itm.reward.price;
		}
		AudioManager.Play(AudioManager.SFX.scoring);

		switch (eci)
		{
			case eEarnCoinsItem.dailyVideo:
			{
				// Stores the watch time so the daily offer stays hidden until the next day, and
				// puts the sponsored video at the top of the list in its place.
				UserStats.lastDailyVideo = DateTime.Now.Ticks;
				removeRecordFromEarnCoins(eEarnCoinsItem.dailyVideo);
				addRecordToEarnCoins(eEarnCoinsItem.sponsoredVideo, 0);
				break;
			}
			case eEarnCoinsItem.sponsoredVideo:
			{
				break;
			}
			case eEarnCoinsItem.completeSurvey:
			{
				UserStats.didCompleteSurvey = true;
				removeRecordFromEarnCoins(eEarnCoinsItem.completeSurvey);
				break;
			}
			case eEarnCoinsItem.likeOnFB:
			{
				UserStats.didLikeOnFacebook = true;
				removeRecordFromEarnCoins(eEarnCoinsItem.likeOnFB);
				break;
			}
			case eEarnCoinsItem.followOnTwitter:
			{
				UserStats.didFollowOnTwitter = true;
				removeRecordFromEarnCoins(eEarnCoinsItem.followOnTwitter);
				break;
			}
			case eEarnCoinsItem.subscribeOnYouTube:
			{
				UserStats.didSubscribeOnYouTube = true;
				removeRecordFromEarnCoins(eEarnCoinsItem.subscribeOnYouTube);
				break;
			}
			case eEarnCoinsItem.gameOffers:
			{
				break;
			}
		}

		UserStats.SaveStats();
	}

	public void OnEarnCoinsFailed(eEarnCoinsItem id)
	{
	}

	/// <summary>
	/// An index of -1 appends the row at the end; any other value inserts it at that position. Add
	/// throws if the ID already has a row.
	/// </summary>
	private void addRecordToEarnCoins(eEarnCoinsItem id, int index = -1)
	{
		EarnCoinsItem itm = earnCoinsDict[id];
		GameObject go = Instantiate(earnCoinsItemTemplate) as GameObject;

		EarnCoinsItemTemplate record = go.GetComponent<EarnCoinsItemTemplate>();
		itm.icon.transform.parent = record.defaultIcon.transform.parent;
		itm.icon.transform.localPosition = record.defaultIcon.transform.localPosition;
		itm.icon.transform.localRotation = record.defaultIcon.transform.localRotation;
		itm.icon.transform.localScale = record.defaultIcon.transform.localScale;
		record.defaultIcon.gameObject.SetActive(false);

		record.NameLbl.Text = itm.Name;
		record.DescrLbl.Text = itm.Description;
		record.button.gameObject.SetActive(true);
		record.notAvailableMarker.gameObject.SetActive(false);
		// A reward of zero shows MORE instead of a number.
		record.rewardInfo.Text = ((int)itm.reward.price == 0) ? "MORE" : ((int)itm.reward.price).ToString();
		record.coinIcon.gameObject.SetActive((itm.reward.currency == eCurrency.coin));
		record.gemIcon.gameObject.SetActive((itm.reward.currency == eCurrency.gem));

		record.button.SetInputDelegate(OnEcitButton);

		earnCoinsRecords.Add(itm.ID, record);

		if (index == -1)
			earnCoinsScroll.AddItem(record.gameObject);
		else
			earnCoinsScroll.InsertItem(record.GetComponent<UIListItemContainer>(), index);
	}

	/// <summary>
	/// Takes the row out of the list and the dictionary; an ID with no row makes the lookup throw.
	/// </summary>
	private void removeRecordFromEarnCoins(eEarnCoinsItem id)
	{
		earnCoinsScroll.RemoveItem(earnCoinsRecords[id].GetComponent<UIListItemContainer>(), false);
		earnCoinsRecords.Remove(id);
	}
	#endregion

	#region Boosters Tab
	private void initBoosterItems()
	{
		boostersDict = new Dictionary<eShopItem, ShopItem>();
		boostersRecords = new Dictionary<eShopItem, ShopItemTemplate>();

		for (int i = 0; i < boosterItems.Count; i++)
		{
			ShopItem itm = boosterItems[i];
			boostersDict.Add(itm.ID, itm);

			GameObject go = Instantiate(boosterItemTemplate) as GameObject;

			ShopItemTemplate record = go.GetComponent<ShopItemTemplate>();

			itm.Icon.transform.parent = record.defaultIcon.transform.parent;
			itm.Icon.transform.localPosition = record.defaultIcon.transform.localPosition;
			itm.Icon.transform.localRotation = record.defaultIcon.transform.localRotation;
			itm.Icon.transform.localScale = record.defaultIcon.transform.localScale;
			record.defaultIcon.gameObject.SetActive(false);

			record.NameLbl.Text = itm.Name;
			record.DescrLbl.Text = itm.Description;

			// An owned doubler shows the owned marker and gets no tap handler.
			if (UserStats.HasDoubleCoin && itm.ID == eShopItem.coinDoubler)
			{
				record.button.gameObject.SetActive(false);
				record.ownedMarker.gameObject.SetActive(true);
			}
			else
			{
				record.button.gameObject.SetActive(true);
				record.ownedMarker.gameObject.SetActive(false);

				record.priceText.text = "BUY";
				if (IAPService.PriceDict.ContainsKey(itm.SKU))
					record.priceText.text = IAPService.PriceDict[itm.SKU];
				record.button.SetInputDelegate(OnShitButton);
			}

			boostersRecords.Add(itm.ID, record);
			boostersScroll.AddItem(go);
		}
	}

	public void showBoostersTab()
	{
		if (!boostersScroll.gameObject.activeInHierarchy)
		{
			shopTabBtn.SetControlState(UIButtonColor.State.Normal);
			boostersTabBtn.SetControlState(UIButtonColor.State.Hover);
			earncoinsTabBtn.SetControlState(UIButtonColor.State.Normal);

			earnCoinsScroll.gameObject.SetActive(false);
			shopScroll.gameObject.SetActive(false);
			boostersScroll.gameObject.SetActive(true);
		}

		showRecords(eTab.shopBoosters);
	}

	#endregion

	void Update()
	{
		// Escape is checked before the input block, so it closes the shop even while input is
		// blocked.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			AudioManager.Play(AudioManager.SFX.click);
			Hide();
		}

		if (UIManager.instance.blockInput)
			return;

		if (shopScroll.ScrollPosition != lastScrollPos)
		{
			lastScrollPos = shopScroll.ScrollPosition;
		}
	}

	void OnExitButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play(AudioManager.SFX.back);
			Hide();
		}
	}

	void OnShopButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play(AudioManager.SFX.click);
			showShopTab();
		}
	}

	void OnEarnCoinsButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play(AudioManager.SFX.click);
			showEarnCoinsTab();
		}
	}

	void OnBoostersButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play(AudioManager.SFX.click);
			showBoostersTab();
		}
	}
}
