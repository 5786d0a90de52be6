/*
 * Shows one hero's details along with the buttons that fit its status, and handles equipping,
 * leader choice and in-app purchase for that hero. SetCharacter stores the hero and its
 * CharacterStats and redraws the panel. Each button handler changes state through TeamPanel and
 * then redraws through refreshContents. Purchase results arrive as IAPService events, which the
 * panel subscribes to only while enabled. A success whose SKU matches the shown hero marks the
 * hero owned, saves it, refreshes the unlock system and reports its unlock achievement.
 */
using UnityEngine;
using OnePF;


public class CharacterInfoPanel : MonoBehaviour
{
    public static CharacterInfoPanel Instance { get; private set; }
    
    public SpriteText nameLbl;
    public SpriteText descriptionLbl;
    public SpriteText equipInfo;
    public UIButton equipButton;
    public UIButton buyButton;
    public TextMesh priceText; 
    public SpriteText leaderInfoLbl;
    public UIButton leaderTrueBtn;
    public UIButton leaderFalseBtn;
    public PackedSprite warningSign;

    /// <summary>
    /// The hero currently shown and its stats. Both stay null until SetCharacter is called.
    /// </summary>
    private Character c;
    private CharacterStats cs;

    public GameObject leaderSunburst;
	public GameObject buySunburst;
	public GameObject justUnlocked;

	/// <summary>
	/// These arrays are indexed by character ID, so each needs an entry at every ID that can be
	/// shown. Only the crystal array is null-checked when hiding.
	/// </summary>
	public GameObject[] crystalsByBugID;

	public GameObject[] skillIconsByBugID;
	public GameObject[] heroBgrsByBugID;

	public SpriteText crystalInfo;

    private void Awake() {
        Instance = this;
    }
    
    private void Start() {
       equipButton.SetInputDelegate(onEquipBtn);
       buyButton.SetInputDelegate(onBuyBtn);
       leaderTrueBtn.SetInputDelegate(onLeaderTrueBtn);
       leaderFalseBtn.SetInputDelegate(onLeaderFalseBtn);

       // Does nothing until SetCharacter has supplied a hero, because refreshContents returns on a
       // null character.
       refreshContents();
    }

	void OnEnable() {
		IAPService.OnPurchaseSucceeded += IAPService_OnPurchaseSucceeded;
		IAPService.OnPurchaseFailed += IAPService_OnPurchaseFailed;
	}

	void OnDisable() {
		IAPService.OnPurchaseSucceeded -= IAPService_OnPurchaseSucceeded;
		IAPService.OnPurchaseFailed -= IAPService_OnPurchaseFailed;
	}

    public void SetCharacter(Character c) {
        this.c = c;
        this.cs = CharacterStats.GetStats(c.ID);
        refreshContents();
    }
    
    /// <summary>
    /// Hides every per-hero object, then shows those for the current hero and picks one of three
    /// layouts: locked (crystals and buy button), owned but not in the team (Equip), or any other
    /// status (Unequip plus leader controls).
    /// </summary>
    private void refreshContents() {
        if (c == null) {
            return;
        }

		justUnlocked.SetActive(c.ID == CharacterSelector.Instance.justUnlockedHero);

		for (int i=0; i<crystalsByBugID.Length; i++) {
			if (crystalsByBugID[i] == null) {
				continue;
			}

			crystalsByBugID[i].SetActive(false);
			crystalInfo.gameObject.SetActive(false);
		}

		for (int i=0; i<skillIconsByBugID.Length; i++) {
			skillIconsByBugID[i].SetActive(false);
		}
		skillIconsByBugID[c.ID].SetActive(true);

		for (int i=0; i<heroBgrsByBugID.Length; i++) {
			heroBgrsByBugID[i].SetActive(false);
		}
		heroBgrsByBugID[c.ID].SetActive(true);

        nameLbl.Text = c.Name;
        // Locked heroes place the description lower (y 145 instead of 175) to leave room for the
        // crystal counter.
        descriptionLbl.transform.localPosition = (cs.status == eCharacterStatus.locked)? new Vector3(0, 145, 0) : new Vector3(0, 175, 0);
        descriptionLbl.Text = c.Descr;
        
        leaderInfoLbl.gameObject.SetActive(false);
        leaderTrueBtn.gameObject.SetActive(false);
        leaderFalseBtn.gameObject.SetActive(false);
        warningSign.gameObject.SetActive(false);
        
        if (cs.status == eCharacterStatus.locked) {
			crystalsByBugID[c.ID].SetActive(true);
			crystalInfo.gameObject.SetActive(true);
			// Only the hero next in unlock order shows the player's gems. For example, 40 gems and
			// a price of 100 read "40/100", while any other locked hero reads "0/100".
			if (c.ID != UserStats.nextUnlockingHeroID) {
				crystalInfo.Text = "0" + "/" + c.crystalPrice.ToString();
			}
			else {
				crystalInfo.Text = UserStats.Gems.ToString() + "/" + c.crystalPrice.ToString();
			}
            equipButton.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(true);

			// Stays "N/A" when the store has returned no price for this SKU.
			priceText.text = "N/A";
			if (IAPService.PriceDict.ContainsKey(c.SKU)) {
				priceText.text = IAPService.PriceDict[c.SKU];
			}

            equipInfo.Text = string.Empty;
        }
        else {
            equipButton.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(false);
            if (cs.status == eCharacterStatus.owned) {
                equipButton.Text = "Equip";
                equipInfo.Text = c.Name + " is not in team";
            }
            else {
                // A team member that is not the leader gets the button for making it leader.
                if (cs.status == eCharacterStatus.leader) {
                    leaderTrueBtn.gameObject.SetActive(true);
                    leaderInfoLbl.gameObject.SetActive(true);
                    leaderInfoLbl.Text = c.Name + " is the Leader";
                }
                else {
                    leaderFalseBtn.gameObject.SetActive(true);                    
                    leaderInfoLbl.gameObject.SetActive(true);
                    leaderInfoLbl.Text = "Tap to set as Leader";           
                }
                equipButton.Text = "Unequip";
                equipInfo.Text = c.Name + " in team now!";
            }
        }
    }
    
    /// <summary>
    /// Owned heroes are equipped and all others unequipped. A false result from TeamPanel shows the
    /// warning and a message instead of redrawing. The main menu's best score is refreshed after
    /// every tap either way.
    /// </summary>
    private void onEquipBtn(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            if (cs.status == eCharacterStatus.owned) {
                if (TeamPanel.Instance.Equip(c)) {
                    refreshContents();
                    AudioManager.Play(AudioManager.SFX.click);
                }
                else {
                    warningSign.gameObject.SetActive(true);
                    AudioManager.Play(AudioManager.SFX.error);
                    equipInfo.Text = "Team is full! Unequip first."; 
                }
            }
            else {
                if (TeamPanel.Instance.UnEquip(c)) {
                    refreshContents();
					AudioManager.Play(AudioManager.SFX.click);
                }
                else {
                    warningSign.gameObject.SetActive(true);
                    AudioManager.Play(AudioManager.SFX.error);
                    equipInfo.Text = "Hey, you need a Hero!"; 
                }
            }
            MainMenu.Instance.refreshBestScore();
        }
    }
    
    private void onBuyBtn(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && !string.IsNullOrEmpty(c.SKU)) {
			// Only starts the purchase. The result comes back through the IAPService events
			// handled below.
			OpenIAB.purchaseProduct(c.SKU, string.Empty);
        } 
    }
    
    private void onLeaderTrueBtn(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            
        }    
    }
    
    private void onLeaderFalseBtn(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            TeamPanel.Instance.SetLeader(c);
            refreshContents();
            AudioManager.Play(AudioManager.SFX.reward);
        }    
    }

	private void IAPService_OnPurchaseFailed(string obj) {
		AudioManager.Play(AudioManager.SFX.error);
	}

	private void IAPService_OnPurchaseSucceeded(Purchase obj) {

Debug.Log("CharacterInfoPanel - IAPService_OnPurchaseSucceeded " + obj.Sku);

		// These events fire for any purchase, so anything that does not match the shown hero's SKU
		// is ignored.
		if (c == null || cs == null || string.IsNullOrEmpty(c.SKU) || obj == null || obj.Sku != c.SKU) {
			return;
		}
		
		onHeroBought();
	}

	private void onHeroBought() {
        // Status is set before the redraw so the panel switches to the owned layout, and is then
        // saved.
        cs.status = eCharacterStatus.owned;
        refreshContents();
        CharacterStats.SaveStats(c.ID, true);

        CharacterSelector.Instance.refreshHeroUnlockSystem();

        Achievements.Instance.ManageAchievementReporting(Achievements.UnlockAchievementIDsByCharacterID[c.ID], 100);

        AudioManager.Play(AudioManager.SFX.buy);

		UserStats.IsPaidUser = true;
    }
    
    private void Update() {
        
        if (leaderFalseBtn.gameObject.activeInHierarchy) {
            // Spins the sunburst at 45 degrees per second while its button is visible.
            leaderSunburst.transform.Rotate(Vector3.forward, 45 * Time.deltaTime);
        }
        
        if (buyButton.gameObject.activeInHierarchy) {
            buySunburst.transform.Rotate(Vector3.forward, 45 * Time.deltaTime);
        }
    }
}
