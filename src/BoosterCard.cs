using UnityEngine;
using System;

/// <summary>
/// A pre-run booster on the booster menu. Buying adds one to the booster's stock (UserStats) and
/// marks it active for the next run; the start button spends one of each active booster.
/// </summary>
public class BoosterCard : MonoBehaviour
{
	public Booster.eBoosterType boosterType;
	public int price = 1000;
	public eHint hint;
	public UIButton buyBtn;
	public SpriteText countLbl;
	public SpriteText priceLbl;
	public GameObject activeMarker;

	public HintView hintView;

	public event Action<BoosterCard> notEnoughMoney;
	public event Action<BoosterCard> activeBoostersChanged;

	void Awake()
	{
		buyBtn.SetInputDelegate(OnBuyButton);
	}

	void OnEnable()
	{
		refresh();
	}

	void refresh()
	{
		countLbl.Text = addToCount(0).ToString();
		priceLbl.Text = price.ToString();
		activeMarker.SetActive(BoosterManager.activeBoosters.Contains(boosterType));
	}

	/// <summary>
	/// Adds n to this booster's stock in UserStats and returns the new count.
	/// </summary>
	int addToCount(int n)
	{
		switch (boosterType) {
		case Booster.eBoosterType.headStart:
			return UserStats.bHeadStartCount += n;
		case Booster.eBoosterType.goldenAlien:
			return UserStats.bGoldenAlienCount += n;
		case Booster.eBoosterType.coinMultiplier:
			return UserStats.bDoubleCoinCount += n;
		case Booster.eBoosterType.scoreMultiplier:
			return UserStats.bScoreMultiCount += n;
		case Booster.eBoosterType.powerupDurationBoost:
			return UserStats.bPowerupBoostCount += n;
		case Booster.eBoosterType.relayHero:
			return UserStats.bRelayHeroCount += n;
		}
		return 0;
	}

	void OnBuyButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP) return;

		if (UserStats.Coins < price) {
			AudioManager.Play(AudioManager.SFX.error);
			if (notEnoughMoney != null) {
				notEnoughMoney(this);
			}
			return;
		}

		UserStats.Coins -= price;
		addToCount(1);
		UserStats.SaveStats();
		if (!BoosterManager.activeBoosters.Contains(boosterType)) {
			BoosterManager.activeBoosters.Add(boosterType);
		}
		refresh();
		AudioManager.Play(AudioManager.SFX.buy);
		if (hintView != null) {
			hintView.SetCategory(hint);
		}
		if (activeBoostersChanged != null) {
			activeBoostersChanged(this);
		}
	}

	/// <summary>
	/// Takes the booster off the active list without touching its stock; true if it was active.
	/// </summary>
	public bool Discard()
	{
		bool wasActive = BoosterManager.activeBoosters.Remove(boosterType);
		activeMarker.SetActive(false);
		return wasActive;
	}
}
