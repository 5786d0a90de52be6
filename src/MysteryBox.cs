/*
 * Holds fixed reward tables, one list of MysteryGift entries per eMysteryBox, built once in Awake
 * and reached through the static Instance. GetMysteryGift draws a random entry from a table and
 * can skip one gift type. When asked, it also records the drawn slot as a bit in PlayerPrefs, so
 * that slot is not drawn again until every eligible slot has been used. The drawn gift gets a
 * cached display text, and ProcessGift later adds its count to the matching UserStats total and
 * saves the stats.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One table entry, holding gift type, amount and text. The same instance is stored in the table
/// and handed out by GetMysteryGift, so its description, once filled, stays on the entry for later
/// draws.
/// </summary>
public class MysteryGift{
	public eMysteryGift gift;
	public int count;
	/// <summary>
	/// Empty means not built yet; GetMysteryGift fills it through createDescription on the first
	/// draw.
	/// </summary>
	public string description = string.Empty;
	
	public MysteryGift(eMysteryGift gift, int count){
		this.gift = gift;
		this.count = count;
	}
}

public class MysteryBox : MonoBehaviour
{
	public static MysteryBox Instance { get; private set; }
	
	/// <summary>
	/// The order of each list fixes the bit GetMysteryGift saves for an entry: entry i uses bit 1
	/// &lt;&lt; i of an int, so a box can hold at most 32 distinct slots; the largest here has 15.
	/// </summary>
	private Dictionary<eMysteryBox, List<MysteryGift>> boxes = new Dictionary<eMysteryBox, List<MysteryGift>>();
	
	
	
	void Awake(){
		Instance = this;
		
		// Dictionary.Add throws on a repeated key, so each eMysteryBox is added only once; asking
		// GetMysteryGift for a box never added makes its lookup throw.
		boxes = new Dictionary<eMysteryBox, List<MysteryGift>>();
		
		//common mystery box:
	
		List<MysteryGift> specialBox = new List<MysteryGift>();
		boxes.Add(eMysteryBox.common, specialBox);		
		// With only one entry, a saved draw from this box uses it up, resets and draws it again
		// each time.
		boxes[eMysteryBox.common].Add(new MysteryGift(eMysteryGift.diploma, 1));
		
		//scoreLevels1
		specialBox = new List<MysteryGift>();
		boxes.Add(eMysteryBox.scoreLevels1, specialBox);
		boxes[eMysteryBox.scoreLevels1].Add(new MysteryGift(eMysteryGift.coin, 1500));
		boxes[eMysteryBox.scoreLevels1].Add(new MysteryGift(eMysteryGift.coin, 3000));
		boxes[eMysteryBox.scoreLevels1].Add(new MysteryGift(eMysteryGift.coin, 5000));
			boxes[eMysteryBox.scoreLevels1].Add(new MysteryGift(eMysteryGift.gem, 3));
			boxes[eMysteryBox.scoreLevels1].Add(new MysteryGift(eMysteryGift.gem, 5));
			boxes[eMysteryBox.scoreLevels1].Add(new MysteryGift(eMysteryGift.bGoldenAlien, 3));
			boxes[eMysteryBox.scoreLevels1].Add(new MysteryGift(eMysteryGift.bDoubleCoin, 1));
			boxes[eMysteryBox.scoreLevels1].Add(new MysteryGift(eMysteryGift.bScoreMulti, 1));
		
		//scoreLevels2
		specialBox = new List<MysteryGift>();
		boxes.Add(eMysteryBox.scoreLevels2, specialBox);
		boxes[eMysteryBox.scoreLevels2].Add(new MysteryGift(eMysteryGift.coin, 3000));
		boxes[eMysteryBox.scoreLevels2].Add(new MysteryGift(eMysteryGift.coin, 5000));
		boxes[eMysteryBox.scoreLevels2].Add(new MysteryGift(eMysteryGift.coin, 7500));
		boxes[eMysteryBox.scoreLevels2].Add(new MysteryGift(eMysteryGift.gem, 10));
		boxes[eMysteryBox.scoreLevels2].Add(new MysteryGift(eMysteryGift.gem, 15));
		boxes[eMysteryBox.scoreLevels2].Add(new MysteryGift(eMysteryGift.bPowerupBoost, 3));
		boxes[eMysteryBox.scoreLevels2].Add(new MysteryGift(eMysteryGift.bScoreMulti, 1));
		boxes[eMysteryBox.scoreLevels2].Add(new MysteryGift(eMysteryGift.bRelayHero, 1));
		
		//scoreLevels3
		specialBox = new List<MysteryGift>();
		boxes.Add(eMysteryBox.scoreLevels3, specialBox);
		boxes[eMysteryBox.scoreLevels3].Add(new MysteryGift(eMysteryGift.coin, 5000));
		boxes[eMysteryBox.scoreLevels3].Add(new MysteryGift(eMysteryGift.coin, 7500));
		boxes[eMysteryBox.scoreLevels3].Add(new MysteryGift(eMysteryGift.coin, 10000));
		boxes[eMysteryBox.scoreLevels3].Add(new MysteryGift(eMysteryGift.gem, 30));
		boxes[eMysteryBox.scoreLevels3].Add(new MysteryGift(eMysteryGift.gem, 40));
		boxes[eMysteryBox.scoreLevels3].Add(new MysteryGift(eMysteryGift.gem, 50));
		boxes[eMysteryBox.scoreLevels3].Add(new MysteryGift(eMysteryGift.bHeadStart, 5));
		boxes[eMysteryBox.scoreLevels3].Add(new MysteryGift(eMysteryGift.bDoubleCoin, 3));
		boxes[eMysteryBox.scoreLevels3].Add(new MysteryGift(eMysteryGift.bScoreMulti, 3));
		
		//scoreLevels4
		specialBox = new List<MysteryGift>();
		boxes.Add(eMysteryBox.scoreLevels4, specialBox);
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.coin, 10000));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.coin, 12500));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.coin, 15000));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.gem, 50));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.gem, 60));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.gem, 70));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.gem, 100));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.gem, 120));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.bRelayHero, 1));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.bRelayHero, 3));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.bDoubleCoin, 3));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.bDoubleCoin, 5));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.bScoreMulti, 1));
		boxes[eMysteryBox.scoreLevels4].Add(new MysteryGift(eMysteryGift.bScoreMulti, 3));
		
		//scoreLevels5
		specialBox = new List<MysteryGift>();
		boxes.Add(eMysteryBox.scoreLevels5, specialBox);
		// Repeated entries are separate slots with their own bits, so a repeated gift is more
		// likely and can come up more than once per cycle.
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.coin, 12500));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.coin, 15000));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.coin, 18750));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bRelayHero, 3));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bRelayHero, 3));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bRelayHero, 5));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bRelayHero, 5));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bDoubleCoin, 3));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bDoubleCoin, 3));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bDoubleCoin, 5));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bDoubleCoin, 5));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bScoreMulti, 3));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bScoreMulti, 3));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bScoreMulti, 5));
		boxes[eMysteryBox.scoreLevels5].Add(new MysteryGift(eMysteryGift.bScoreMulti, 5));
		
	}
	
	/// <summary>
	/// Gets a random mystery gift from specified box. If saveBox is set to true, it automatically saves gift
	/// and the user doesn't get it the next time!!!
	/// </summary>
	/// <returns>The mystery gift.</returns>
	/// <param name="fromBox">From box.</param>
	/// <param name="saveBox">If set to <c>true</c> save box.</param>
	/// <param name="exclude">Gift type that should be excluded, example: exclude gems.</param>
	public MysteryGift GetMysteryGift(eMysteryBox fromBox, eMysteryGift exclude = eMysteryGift.none, bool saveBox = false)
	{
		//get saved value for this box
		int savedValue = 0;
		// Without saving, savedValue stays 0, every non-excluded entry is eligible, and
		// PlayerPrefs is neither read nor written.
		if(saveBox)
			savedValue = PlayerPrefs.GetInt("MysteryBox" + (int) fromBox, 0);
		
		
		List<MysteryGift> giftBox = boxes[fromBox];
		List<int> freeOptions = new List<int>();
		// check for selected gift
		for(int i = 0; i < giftBox.Count; i++)
		{
			// Example for scoreLevels1 with a saved mask of 0b00000101 and exclude gem: entries 0
			// and 2 are skipped as used, 3 and 4 as gems, leaving {1, 5, 6, 7}.
			int stadie = 1 << i;
			
			if((savedValue & stadie) != 0)
				continue;
			
			if(exclude != eMysteryGift.none && giftBox[i].gift == exclude)
				continue;
			
			freeOptions.Add(i);
		}
		
		// When every slot is used or excluded, the mask is cleared and the list refilled with all
		// non-excluded entries, starting a new cycle. The box must hold at least one entry not of
		// the excluded type, or the list stays empty for the pick below.
		if(freeOptions.Count == 0)
		{
			Debug.LogWarning("kimerult a mysterybox! " + fromBox);
			savedValue = 0;
			
			for(int i = 0; i < giftBox.Count; i++)
			{
				if(exclude != eMysteryGift.none && giftBox[i].gift == exclude)
					continue;
				
				freeOptions.Add(i);
			}
		}
		
		// The random position in freeOptions maps back to an index into the box list.
		int randomChoice = freeOptions[ Gamelogic.random.Next(freeOptions.Count) ];
		
		if(saveBox)
		{
			// Continuing the example, picking entry 5 gives 0b00100101 = 37; after a reset only
			// the new bit is set.
			savedValue |= 1 << randomChoice;
			
			PlayerPrefs.SetInt("MysteryBox" + (int) fromBox, savedValue);
			// Stored at once, before the gift is granted, so the slot counts as used even before
			// ProcessGift runs.
			PlayerPrefs.Save();
		}
		
		MysteryGift gift = boxes[fromBox][randomChoice];
		
		// Built once and kept on the shared entry; a type with no case in createDescription, such
		// as diploma, gets empty text and is rebuilt on every draw.
		if(gift.description == string.Empty)
		{
			gift.description = createDescription(gift);
		}
		
		return gift;
	}
	
	/// <summary>
	/// Builds the text from count and type, e.g. coin with 1500 gives "1500 Coins"; types with no
	/// case return an empty string.
	/// </summary>
	private string createDescription(MysteryGift g)
	{
		string s = string.Empty;
		
		switch(g.gift)
		{
		case eMysteryGift.bDoubleCoin:
			s += ""+g.count+" x Triple Coin";
			break;
		case eMysteryGift.bGoldenAlien:
			s += ""+g.count+" x Golden Alien";
			break;
		case eMysteryGift.bHeadStart:
			s += ""+g.count+" x Head Start";
			break;
		case eMysteryGift.bPowerupBoost:
			s += ""+g.count+" x Power-Up Boost";
			break;
		case eMysteryGift.bRelayHero:
			s += ""+g.count+" x Relay Hero";
			break;
		case eMysteryGift.bScoreMulti:
			s += ""+g.count+" x Score Booster";
			break;
		case eMysteryGift.coin:
			s += ""+g.count+" Coins";
			break;
		case eMysteryGift.gem:
			s += ""+g.count+" Crystals";
			break;
		}
		
		return s;
	}
	
	/// <summary>
	/// Adds the count to the UserStats total for the gift's type; diploma and none change nothing,
	/// yet the stats are still saved. Each call grants again, so call it once per drawn gift.
	/// </summary>
	public void ProcessGift(MysteryGift gift)
	{
		
		switch(gift.gift)
		{
		case eMysteryGift.bDoubleCoin:
			UserStats.bDoubleCoinCount += gift.count;
			break;
		case eMysteryGift.bGoldenAlien:
			UserStats.bGoldenAlienCount += gift.count;
			break;
		case eMysteryGift.bHeadStart:
			UserStats.bHeadStartCount += gift.count;
			break;
		case eMysteryGift.bPowerupBoost:
			UserStats.bPowerupBoostCount += gift.count;
			break;
		case eMysteryGift.bRelayHero:
			UserStats.bRelayHeroCount += gift.count;
			break;
		case eMysteryGift.bScoreMulti:
			UserStats.bScoreMultiCount += gift.count;
			break;
		case eMysteryGift.coin:
			UserStats.Coins += gift.count;
			break;
		case eMysteryGift.gem:
			UserStats.Gems += gift.count;
			break;

		}
		
		UserStats.SaveStats();
	}
}
