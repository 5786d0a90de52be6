/*
 * Shows an icon for each booster that BoosterManager reports active, laid out in a row to the
 * right of startPos in a fixed order. Awake maps each booster type to its inspector icon and
 * publishes the instance. Start, and any later caller of Refresh, then rebuilds the row and
 * reports the fully-loaded achievement when all six types are active.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameBoostersGUI : MonoBehaviour {

    public GameObject headStartIcon;
    public GameObject goldenAlienIcon;
    public GameObject tripleCoinIcon;
    public GameObject scoreBoostIcon;
    public GameObject powerupBoostIcon;
    public GameObject relayHeroIcon;

    public Transform startPos;

    /// <summary>
    /// Fixed left-to-right order of the row; each entry must be a key of iconDict, or the lookup in
    /// Refresh throws.
    /// </summary>
    List<Booster.eBoosterType> orderedList = new List<Booster.eBoosterType>() 
    { 
        Booster.eBoosterType.headStart, 
        Booster.eBoosterType.goldenAlien,
        Booster.eBoosterType.coinMultiplier,
        Booster.eBoosterType.scoreMultiplier,
        Booster.eBoosterType.powerupDurationBoost,
        Booster.eBoosterType.relayHero
    }; 
    Dictionary<Booster.eBoosterType, GameObject> iconDict; 

    public static IngameBoostersGUI Instance { get; private set; }
    void Awake()
    {
        Instance = this;

        iconDict = new Dictionary<Booster.eBoosterType, GameObject>() 
        { 
	        {Booster.eBoosterType.headStart, headStartIcon},
            {Booster.eBoosterType.goldenAlien, goldenAlienIcon},
            {Booster.eBoosterType.coinMultiplier, tripleCoinIcon},
            {Booster.eBoosterType.scoreMultiplier, scoreBoostIcon},
            {Booster.eBoosterType.powerupDurationBoost, powerupBoostIcon},
            {Booster.eBoosterType.relayHero, relayHeroIcon}
        }; 
    }
	// Use this for initialization
	void Start ()
	{
        Refresh();
	}

    public void Refresh()
    {
        float offset = 0;
        int count = 0;
        for (int i = 0; i < orderedList.Count; i++)
        {
            // Every icon is visited each refresh, so icons for boosters that ended are hidden here
            // too.
            GameObject icon = iconDict[orderedList[i]];
            if (BoosterManager.Instance.IsBoosterActive(orderedList[i]))
            {
                icon.SetActive(true);
                // Each shown icon sits 100 units right of the previous one. With only goldenAlien
                // and scoreMultiplier active they land at startPos and at startPos plus 100;
                // inactive types leave no gap.
                icon.transform.position = startPos.position + offset * Vector3.right;
                offset += 100f;
                count++;

            }
            else
            {
                icon.SetActive(false);
            }
        }

        // Six is the length of orderedList, so the achievement is reported only when every booster
        // is active.
        if (count == 6)
        {
            Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_FullyLoaded, 100.0f);
        }
    }
}
