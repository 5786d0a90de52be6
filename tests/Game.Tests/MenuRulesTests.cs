/*
 * Checks the menu rules: team size and leader changes, hero unlock order and price, saved
 * character stats, run totals, billing and achievement reporting. Each test holds a Play in a
 * using block, so the Play is disposed even when an assertion fails. The test then calls the
 * game's singletons and reads the results back, using Restart where a value must outlive a reload.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using OnePF;
using UnityEngine;
using Xunit;

// The rules the menu jobs rest on, called as the menus call them.
public class MenuRulesTests
{
	static Character Hero(int id)
	{
		return CharacterSelector.Instance.Characters.Find(c => c.ID == id);
	}

	static eCharacterStatus Status(int id)
	{
		return CharacterStats.GetStats(id).status;
	}

	[Fact]
	public void TeamHoldsOneToThreeHeroesWithALeader()
	{
		using (Play p = new Play(Play.Returning("Bug0_STATUS", 1, "Bug2_STATUS", 1))) {
			p.Do("wait 0.1");
			TeamPanel team = TeamPanel.Instance;
			Assert.True(team.Equip(Hero(0)));
			// Three heroes fill the team, so a fourth Equip is refused; hero 0 joined behind
			// leader 1 and member 3.
			Assert.False(team.Equip(Hero(2)));
			Assert.Equal(new[] { eCharacterStatus.leader, eCharacterStatus.teamMember1, eCharacterStatus.teamMember2 },
				new[] { Status(1), Status(3), Status(0) });

			// Removing the leader moves the others up one place: 3 leads and 0 becomes the first
			// member.
			Assert.True(team.UnEquip(Hero(1)));
			Assert.Equal(new[] { eCharacterStatus.owned, eCharacterStatus.leader, eCharacterStatus.teamMember1 },
				new[] { Status(1), Status(3), Status(0) });

			// SetLeader swaps 0 with the old leader 3.
			team.SetLeader(Hero(0));
			Assert.Equal(eCharacterStatus.leader, Status(0));
			Assert.Equal(eCharacterStatus.teamMember1, Status(3));

			Assert.True(team.UnEquip(Hero(0)));
			// With 3 alone, removing it is refused, so the team never empties.
			Assert.False(team.UnEquip(Hero(3)));
			Assert.Equal(eCharacterStatus.leader, Status(3));
			Assert.Equal("2", p.Saved("Bug3_STATUS"));
		}
	}

	[Fact]
	public void HeroesUnlockInOrderAndJoinTheTeamWhileThereIsRoom()
	{
		using (Play p = new Play("Gems", 0)) {
			p.Do("wait 0.1");
			Assert.Equal(1, UserStats.nextUnlockingHeroID);
			List<int> unlocked = new List<int>();
			for (int i = 0; i < 4; i++) {
				// One gem short leaves justUnlockedHero at -1; at exactly the price the hero
				// unlocks and the price is spent in full, leaving 0.
				UserStats.Gems = Hero(UserStats.nextUnlockingHeroID).crystalPrice - 1;
				CharacterSelector.Instance.refreshHeroUnlockSystem();
				Assert.Equal(-1, CharacterSelector.Instance.justUnlockedHero);
				UserStats.Gems++;
				CharacterSelector.Instance.refreshHeroUnlockSystem();
				unlocked.Add(CharacterSelector.Instance.justUnlockedHero);
				Assert.Equal(0, UserStats.Gems);
			}
			Assert.Equal(CharacterSelector.heroIDsUnlockOrder, unlocked.ToArray());
			Assert.Equal(-1, UserStats.nextUnlockingHeroID);
			// The default bug starts alone; Buzz and Shell push in as leaders, Hopper and Glow find it full.
			Assert.Equal(new[] { eCharacterStatus.leader, eCharacterStatus.teamMember1, eCharacterStatus.teamMember2, eCharacterStatus.owned, eCharacterStatus.owned },
				new[] { Status(4), Status(1), Status(3), Status(0), Status(2) });
		}
	}

	[Fact]
	public void CharacterStatusAndBoosterLevelsRoundTrip()
	{
		CharacterBoosterLevels l = CharacterBoosterLevels.Parse("respawn:2;coinBonus:1");
		Assert.Equal(2, l[Booster.eBoosterType.respawn]);
		Assert.Equal(0, l[Booster.eBoosterType.gemFreq]);
		// Parsing its own output three more times must equal the first result, so the conversion
		// is stable.
		Assert.Equal(CharacterBoosterLevels.Parse(l), CharacterBoosterLevels.Parse(CharacterBoosterLevels.Parse(CharacterBoosterLevels.Parse(l))));

		using (Play p = new Play()) {
			p.Do("wait 0.1");
			CharacterStats cs = CharacterStats.GetStats(4);
			cs.boosterLevels[Booster.eBoosterType.gemFreq] = 3;
			cs.status = eCharacterStatus.owned;
			CharacterStats.SaveStats(4, true);
			p.Restart();
			Assert.Equal(eCharacterStatus.owned, Status(4));
			Booster b = Hero(4).boosters.GetBooster(Booster.eBoosterType.gemFreq);
			Assert.Equal(3, b.level);
			Assert.Equal(Booster.LevelValues[Booster.eBoosterType.gemFreq][3], b.Value);
			Assert.Null(Hero(4).boosters.GetBooster(Booster.eBoosterType.pickupFreq));
		}
	}

	[Fact]
	public void SessionEndFoldsTheRunIntoSavedStats()
	{
		using (Play p = new Play("Coins", 100, "BestScore", 1000)) {
			p.Do("wait 0.1");
			// 800 × 1.5 = 1200 beats the best of 1000; 40 × 2 = 80 coins join the 100 held, making
			// 180, and 80 is also the best run's coins.
			Play.EndSession(true, 800, scoreMulti: 1.5f, coins: 40, coinMulti: 2f, saved: 3);
			p.Restart();
			Assert.Equal("1200", p.Stat("BestScore"));
			Assert.Equal("180", p.Stat("Coins"));
			Assert.Equal("80", p.Stat("BestSessionCoins"));
			Assert.Equal("3", p.Stat("TotalBugsSaved"));
			Assert.Equal("1", p.Stat("PlayedSessions"));
			Assert.Equal("0", p.Stat("SessionScore"));

			// A run of 100 keeps the best at 1200 and raises the count to 2, both already saved
			// before any Restart.
			Play.EndSession(true, 100);
			Assert.Equal("1200", p.Saved("BestScore"));
			Assert.Equal("2", p.Saved("PlayedSessions"));
		}
	}

	[Fact]
	public void BillingRefusesUnlessATestLetsThePurchaseThrough()
	{
		using (Play p = new Play("Coins", 100)) {
			List<string> failed = new List<string>();
			// The event is static, so the handler is removed in finally to keep it from hearing
			// later tests.
			IAPService.OnPurchaseFailed += failed.Add;
			try {
				p.Do("wait 1", "tap ShopBtn", "wait 1", "tap BuyBtn", "wait 0.1");
				Assert.Equal(1, failed.Count);
				Assert.NotEqual("Transaction cancelled", failed[0]);
				Assert.Equal("100", p.Stat("Coins"));

				BillingTestControl.SucceedNextPurchase();
				// The one allowed purchase adds 1000 coins and is saved at once, with no new
				// failure.
				p.Do("tap InfoOkBtn", "tap BuyBtn", "wait 0.1");
				Assert.Equal("1100", p.Stat("Coins"));
				Assert.Equal("1100", p.Saved("Coins"));
				Assert.Equal(1, failed.Count);
			}
			finally {
				IAPService.OnPurchaseFailed -= failed.Add;
			}
		}
	}

	[Fact]
	public void AchievementProgressIsReportedOnlyWhenItRises()
	{
		using (Play p = new Play()) {
			p.Do("wait 1");
			string log = p.Output(() => Achievements.Instance.ManageAchievementReporting("TEST_ID", 50));
			Assert.DoesNotContain("Successfully", log);

			p.Do("tap AchievementsBtn");
			log = p.Output(() => {
				// Only rises count: 50, 80 and 120 give three successes, while the repeats and the
				// drop to 40 are skipped; 120 is held as 100.
				foreach (double progress in new[] { 50.0, 50.0, 40.0, 80.0, 80.0, 120.0 })
					Achievements.Instance.ManageAchievementReporting("TEST_ID", progress);
			});
			Assert.Equal(3, Regex.Matches(log, @"Successfully \w+ achievement progress \(TEST_ID\)").Count);
			double reported = 0;
			// The callback runs before LoadAchievements returns, so reported is set when the
			// assert reads it.
			Social.LoadAchievements(all => reported = System.Array.Find(all, a => a.id == "TEST_ID").percentCompleted);
			Assert.Equal(100.0, reported);
		}
	}
}
