/*
 * Plays the mystery box reward screen. Show positions and activates the panel, starts the shaking
 * animation and its delayed sound, then runs the show coroutine. That coroutine maps the box level
 * to an eMysteryBox and decides from the hero unlock order whether gems may be won. It then draws
 * and saves a gift through MysteryBox and, on a 2 s and 3 s timeline, lights the matching icon,
 * shows the text and grants the gift. Hide turns everything off so the next Show starts with no
 * icon lit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MysteryGUI : MonoBehaviour
{
	public GameObject gift_headStart;
	public GameObject gift_goldenAlien;
	public GameObject gift_doubleCoin;
	public GameObject gift_scoreMulti;
	public GameObject gift_powerupBoost;
	public GameObject gift_relayHero;
	public GameObject gift_coin;
	public GameObject gift_gem1;
	public GameObject gift_gem2;
	public GameObject gift_gem3;
	public GameObject gift_gem4;
	public GameObject gift_diploma;
	public GameObject sunBurstRay;
	
	/// <summary>
	/// Filled in Awake so that Awake and Hide can switch every icon off in one loop.
	/// </summary>
	private List<GameObject> gift_icons;
	
	public GameObject alienShake;
	public GameObject cap;
	public SpriteText rewardText;
	public SpriteText levelText;
	public Animation giftAnim;
	
	public GameObject panel;
	public GameObject congrats;
	
	public static MysteryGUI Instance { get; private set; }
	
	void Awake()
	{
		Instance = this;
		alienShake.SetActive(false);
		
		gift_icons = new List<GameObject>();
		gift_icons.Add(gift_headStart);
		gift_icons.Add(gift_goldenAlien);
		gift_icons.Add(gift_doubleCoin);
		gift_icons.Add(gift_scoreMulti);
		gift_icons.Add(gift_powerupBoost);
		gift_icons.Add(gift_relayHero);
		gift_icons.Add(gift_coin);
		gift_icons.Add(gift_gem1);
		gift_icons.Add(gift_gem2);
		gift_icons.Add(gift_gem3);
		gift_icons.Add(gift_gem4);
		gift_icons.Add(gift_diploma);
		foreach(GameObject g in gift_icons)
			g.SetActive(false);
		
		// The screen stays hidden until Show is called.
		gameObject.SetActive(false);
	}
	
	public void Show(int mysteryBoxLevel, bool heroUnlocked)
	{
		Vector3 localPos = transform.localPosition;
		// Only x and y are reset; z keeps its value.
		localPos.x = localPos.y = 0;
		transform.localPosition = localPos;
		gameObject.SetActive(true);
		
		List<Transform> records = new List<Transform>();
		
		records.Add(panel.transform);
		records.Add(congrats.transform);
		records.Add(ResultsScreen.Instance.bottom2.transform);
		
		 StartCoroutine(ShopMenu.showingRecords(records, false));
		
		
		// Level -1 is the same case that maps to box 0 in show.
		cap.SetActive(mysteryBoxLevel == -1);
		
		alienShake.SetActive(true);
		Animation anim = alienShake.GetComponentInChildren<Animation>();
		anim.Rewind();
		anim.Play();
		
		StartCoroutine(playShakeSound());
		
		levelText.Text = "" + UserStats.ScoreLevel;
		StartCoroutine(show(mysteryBoxLevel, heroUnlocked));
	}
	
	IEnumerator playShakeSound(){
		yield return new WaitForSeconds(1);
		AudioManager.Play(AudioManager.SFX.shake);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
		alienShake.SetActive(false);
		foreach(GameObject g in gift_icons)
			g.SetActive(false);
	}
	
	IEnumerator show(int mysteryBoxLevel, bool heroUnlocked)
	{
		rewardText.Text = "";
		//Get mystery box
		int giftBox = mysteryBoxLevel + 1;
		
		if(giftBox < 1)
			giftBox = 0;
		else if(giftBox > 5){
			Debug.LogWarning("Mystery GUI - giftbox>5");
			giftBox = 5;
		}
		
		int gemType = -1;
		// gemType is the next hero's index in the unlock order. It stays -1 when a hero was just
		// unlocked, none is pending, or the ID is not in the list, and then gems are excluded from
		// the draw.
		if(!heroUnlocked && UserStats.nextUnlockingHeroID != -1)
		{
			//check which gem to unlock the next hero....
			for(int i = 0; i < CharacterSelector.heroIDsUnlockOrder.Length; i++){
				if(UserStats.nextUnlockingHeroID == CharacterSelector.heroIDsUnlockOrder[i])
				{
					gemType = i;
					break;
				}
			}
		}
		
		eMysteryGift exclude = eMysteryGift.none;
		
		if(gemType == -1) //no hero to unlock, don't give them gems...
			exclude = eMysteryGift.gem;
		
		MysteryGift gift = MysteryBox.Instance.GetMysteryGift((eMysteryBox) giftBox, exclude, true);
		
		//Animate airballoon+gift
		float t = 0;
		
		// t carries over into the second loop, so the icon appears at 2 s and the text and grant
		// at 3 s.
		while(t < 2.0f)
		{
			t+=Time.deltaTime;
			yield return 0;
		}
		
		giftAnim.Rewind();
		giftAnim.Play();
		AudioManager.Play(AudioManager.SFX.reward_flop);
		
		activateGiftIcon(gift.gift, gemType);
		
		
		while(t < 3.0f) //2.0f + 1s
		{
			t+=Time.deltaTime;
			yield return 0;
		}
		
		rewardText.Text = "" + gift.description;
		AudioManager.Play(AudioManager.SFX.reward);
		// The gift is granted only here, after MysteryBox has already saved the draw.
		MysteryBox.Instance.ProcessGift(gift);
	}
	
	private void activateGiftIcon(eMysteryGift g, int gemType)
	{
		switch (g)
		{
		case eMysteryGift.bDoubleCoin:
			gift_doubleCoin.SetActive(true);
			break;
		case eMysteryGift.bGoldenAlien:
			gift_goldenAlien.SetActive(true);
			break;
		case eMysteryGift.bHeadStart:
			gift_headStart.SetActive(true);
			break;
		case eMysteryGift.bPowerupBoost:
			gift_powerupBoost.SetActive(true);
			break;
		case eMysteryGift.bRelayHero:
			gift_relayHero.SetActive(true);
			break;
		case eMysteryGift.bScoreMulti:
			gift_scoreMulti.SetActive(true);
			break;
		case eMysteryGift.coin:
			gift_coin.SetActive(true);
			break;
		case eMysteryGift.gem:
			// gemType 0 to 3 selects one of four gem icons; any other value lights none of them.
			gift_gem1.SetActive(gemType == 0);
			gift_gem2.SetActive(gemType == 1);
			gift_gem3.SetActive(gemType == 2);
			gift_gem4.SetActive(gemType == 3);
			break;
		case eMysteryGift.diploma:
			gift_diploma.SetActive(true);
			break;
		}
	}
	
	void Update(){
		// Turns the ray 45 degrees per second, independent of frame rate.
		sunBurstRay.transform.Rotate(Vector3.forward, 45 * Time.deltaTime);
		
	}
}
