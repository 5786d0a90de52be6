using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One booster of the shown hero in the hero room's list: its level, value and the coin price of
/// the next level. The info button opens the description as a list item right below the card.
/// </summary>
public class CharacterSheetCard : MonoBehaviour
{
	public SpriteText nameLbl;
	public SpriteText levelLbl;
	public SpriteText valueLbl;
	public SpriteText priceLbl;
	public UIButton upgradeBtn;
	public UIButton infoBtn;
	// The description item; a child of the card until it is first shown.
	public UIListItemContainer descr;
	public SpriteText descrLbl;

	static Dictionary<Booster.eBoosterType, string[]> texts = new Dictionary<Booster.eBoosterType, string[]> {
		{ Booster.eBoosterType.respawn, new string[] { "Respawn", "Seconds until the lost hero comes back." } },
		{ Booster.eBoosterType.powerupMagnet, new string[] { "Magnet Time", "The magnet lasts longer." } },
		{ Booster.eBoosterType.powerupFillrateMagnet, new string[] { "Magnet Charge", "Fewer coins fill the magnet ability." } },
		{ Booster.eBoosterType.powerupShield, new string[] { "Shield Time", "The shield lasts longer." } },
		{ Booster.eBoosterType.powerupFillrateShield, new string[] { "Shield Charge", "Fewer coins fill the shield ability." } },
		{ Booster.eBoosterType.powerupRocket, new string[] { "Rocket Time", "The speed boost lasts longer." } },
		{ Booster.eBoosterType.powerupFillrateRocket, new string[] { "Rocket Charge", "Fewer coins fill the speed boost ability." } },
		{ Booster.eBoosterType.powerupShoot, new string[] { "Bowling Time", "The bowling lasts longer." } },
		{ Booster.eBoosterType.powerupFillrateShoot, new string[] { "Bowling Charge", "Fewer coins fill the bowling ability." } },
		{ Booster.eBoosterType.coinMultiplier, new string[] { "Coin Multiplier", "Coins collected in a run count more." } },
		{ Booster.eBoosterType.coinBonus, new string[] { "Coin Bonus", "Extra coins after a run of 1000 or more." } },
		{ Booster.eBoosterType.scoreMultiplier, new string[] { "Score Multiplier", "Adds to the team's score multiplier." } },
		{ Booster.eBoosterType.gemFreq, new string[] { "Crystal Finder", "Free crystals come more often." } },
		{ Booster.eBoosterType.pickupFreq, new string[] { "Power-Up Finder", "Power-ups come more often." } }
	};

	CharacterSheet sheet;
	Booster.eBoosterType type;
	Character c;
	bool descrShown;

	/// <summary>
	/// Runs before the card is added to the list and before its Start.
	/// </summary>
	public void SetCard(CharacterSheet sheet, Booster.eBoosterType type, Character c)
	{
		this.sheet = sheet;
		this.type = type;
		this.c = c;

		nameLbl.Text = texts[type][0];
		descrLbl.Text = texts[type][1];
		upgradeBtn.SetInputDelegate(OnUpgradeButton);
		infoBtn.SetInputDelegate(OnInfoButton);
		refresh();
	}

	void refresh()
	{
		Booster b = c.boosters.GetBooster(type);
		levelLbl.Text = "Level " + b.level + "/" + Booster.MaxLevel;
		valueLbl.Text = b.Value.ToString();
		upgradeBtn.gameObject.SetActive(b.level < Booster.MaxLevel);
		priceLbl.Text = b.level < Booster.MaxLevel ? Booster.UpgradePrices[b.level].ToString() : "MAX";
	}

	void OnUpgradeButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP) return;

		Booster b = c.boosters.GetBooster(type);
		int price = Booster.UpgradePrices[b.level];
		if (UserStats.Coins < price) {
			AudioManager.Play(AudioManager.SFX.error);
			sheet.GoToShop();
			return;
		}

		UserStats.Coins -= price;
		CharacterStats cs = CharacterStats.GetStats(c.ID);
		cs.boosterLevels[type] = b.level + 1;
		c.boosters.SetLevels(cs.boosterLevels);
		CharacterStats.SaveStats(c.ID, false);
		UserStats.SaveStats();
		refresh();
		AudioManager.Play(AudioManager.SFX.buy);

		if (sheet.getSkillUpgradePercentage(c) >= 100) {
			Achievements.Instance.ManageAchievementReporting(Achievements.MaxUpgradeAchievementIDsByCharacterID[c.ID], 100);
		}
	}

	void OnInfoButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP) return;

		AudioManager.Play(AudioManager.SFX.click);
		if (descrShown) {
			sheet.HideDescription(descr);
		} else {
			sheet.ShowDescription(GetComponent<UIListItemContainer>(), descr);
		}
		descrShown = !descrShown;
	}

	void OnDestroy()
	{
		// A shown description is a list item of its own and goes with the list.
		if (!descrShown && descr != null) {
			Destroy(descr.gameObject);
		}
	}
}
