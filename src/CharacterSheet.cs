/*
 * Drives the character detail screen. Show moves the main camera to camPos, then
 * OnCharacterSheetOpen lines up every character from CharacterSelector in a horizontal row centred
 * on refCharPos and fills the scroll list with one card per booster the selected character has.
 * Each frame, Update reads the first touch inside the swipe rectangle, drags the row with a
 * rubber-band limit, and snaps it to the nearest character on release or to a tapped one,
 * rescaling characters near the centre. The buy button starts an in-app purchase whose result
 * returns through IAPService events, handled only while the object is enabled. Exiting animates
 * the camera back and shows the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterSheet : MonoBehaviour 
{
	public CharacterSheetCard defaultCard;
	public UIScrollList scrollList;
	
	public UIButton exitBtn;
	public UIButton buyBtn;

	public TextMesh priceText;

	public SpriteText buyBtnPriceText;
	public PackedSprite buyBtnPriceCoin;
	public PackedSprite buyBtnPriceGem;

	public Animation anim;
	
	private Character c;
	
	public GameObject sunburst;
	
	public GameObject topArrow;
	public GameObject bottomArrow;
	public static CharacterSheet Instance { get; private set; }
	private float lastScrollPos = -1;
	
	public Transform refCharPos;
	public Transform camPos;
	private List<Character> Characters;
	
	public List<Nametag> nametags;
	
	/// <summary>
	/// Fixed order of booster types: refreshCharacter creates cards in this order, and
	/// getSkillUpgradePercentage averages levels over the same set.
	/// </summary>
	private List<Booster.eBoosterType> boosters = new List<Booster.eBoosterType>()
	{
		Booster.eBoosterType.respawn, 
		Booster.eBoosterType.powerupMagnet, 
		Booster.eBoosterType.powerupFillrateMagnet, 

		Booster.eBoosterType.powerupShield, 
		Booster.eBoosterType.powerupFillrateShield, 

		Booster.eBoosterType.powerupRocket, 
		Booster.eBoosterType.powerupFillrateRocket, 

		Booster.eBoosterType.powerupShoot, 
		Booster.eBoosterType.powerupFillrateShoot, 

		Booster.eBoosterType.coinMultiplier, 
		Booster.eBoosterType.coinBonus, 
		Booster.eBoosterType.scoreMultiplier, 

		Booster.eBoosterType.gemFreq, 
		Booster.eBoosterType.pickupFreq
	};
	
	public Camera guiCamera;
	/// <summary>
	/// Set in the inspector as points in the GUI camera's world space. Start overwrites both with
	/// their screen positions, so after Start they bound the swipe rectangle in pixels.
	/// </summary>
	public Vector3 swypeAreaMin;
	public Vector3 swypeAreaMax;

	private bool started;
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start() 
	{
		// Show calls Start directly when the sheet opens before Unity has run it. The flag keeps
		// the screen-point conversion from being applied twice.
		if (started)
			return;
		
		swypeAreaMin = guiCamera.WorldToScreenPoint(swypeAreaMin);
		swypeAreaMax = guiCamera.WorldToScreenPoint(swypeAreaMax);
		
		exitBtn.SetInputDelegate(onExitBtn);
		buyBtn.SetInputDelegate(onBuyBtn);
		
		// The sheet starts hidden, and Show reactivates it right after calling Start.
		gameObject.SetActive(false);
		
		started = true;
	}
	
	void OnEnable()
	{
		// Purchase results are handled only while the sheet is enabled, because OnDisable removes
		// the same handlers.
		IAPService.OnPurchaseSucceeded += IAPService_OnPurchaseSucceeded;
		IAPService.OnPurchaseFailed += IAPService_OnPurchaseFailed;
	}
	
	void OnDisable()
	{
		IAPService.OnPurchaseSucceeded -= IAPService_OnPurchaseSucceeded;
		IAPService.OnPurchaseFailed -= IAPService_OnPurchaseFailed;
	}
	
	public void GoToShop()
	{
		ShopMenu.Instance.Show(gameObject);
		Hide();
	}
	
	public void ShowDescription(IUIListObject card, IUIListObject descr)
	{
		// Places the description item directly after its card; a card at index 3 gets its
		// description at index 4.
		scrollList.InsertItem(descr, card.Index+1, false);
	}
	
	public void HideDescription(IUIListObject descr)
	{
		scrollList.RemoveItem(descr, false);
	}
	
	public void Show(Character c, bool instant = false)
	{
		if (!started)
			Start();

		// Only x and y are reset, so the sheet returns to its parent's origin while keeping its
		// depth.
		var pos = transform.localPosition;
		pos.x = pos.y = 0;
		transform.localPosition = pos;
		
		gameObject.SetActive(true);
		// The list stays hidden until animateCam finishes and OnCharacterSheetOpen turns it back
		// on.
		scrollList.gameObject.SetActive(false);
		this.c = c;
		Characters = CharacterSelector.Instance.Characters;
		
		var stats = CharacterStats.GetStats(c.ID);
		buyBtn.gameObject.SetActive(stats.status == eCharacterStatus.inShop);
		
		if (stats.status == eCharacterStatus.inShop)
		{
			// Shown when the store has reported no price for this SKU.
			priceText.text = "N/A";
			if (IAPService.PriceDict.ContainsKey(c.SKU))
				priceText.text = IAPService.PriceDict[c.SKU];
		}

		var animated = new List<Transform>();
		animated.Add(MoneyMenu.Instance.gameObject.transform);
		animated.Add(anim.gameObject.transform);
		animated.Add(exitBtn.gameObject.transform);
		if (stats.status == eCharacterStatus.inShop)
			animated.Add(buyBtn.gameObject.transform);
		
		StartCoroutine(ShopMenu.showingRecords(animated, false));
		
		// A camera animation already running is not restarted; it still ends by calling
		// OnCharacterSheetOpen.
		if (!animatingCam)
			StartCoroutine(animateCam(instant));
	}
	
	public void Hide()
	{
		// Parks every character far to the right instead of deactivating them.
		foreach (var c in Characters)
			c.gameObject.transform.position = Vector3.right * 3000;
		
		foreach (var n in nametags)
			n.Hide();
		
		gameObject.SetActive(false);
	}
	
	bool animatingCam = false;
	/// <summary>
	/// Moves the main camera from its current pose to camPos. t grows by four times the frame time,
	/// so the move takes about a quarter second, or one frame when instant is set. The characters
	/// are laid out only after the camera arrives, because the layout projects positions through
	/// the main camera.
	/// </summary>
	IEnumerator animateCam(bool instant = false)
	{
		animatingCam = true;

		var startPos = Camera.main.transform.position;
		var startRot = Camera.main.transform.rotation;

		float t = 0;
		while(t < 1)
		{
			t += Time.deltaTime * 4;
			if (t > 1)
				t = 1;
			if (instant)
				t = 1;

			Camera.main.transform.position = Vector3.Lerp(startPos, camPos.position, t);
			Camera.main.transform.rotation = Quaternion.Lerp(startRot, camPos.rotation,  t);
			yield return 0;
		}

		animatingCam = false;

		OnCharacterSheetOpen();
	}
		
	List<Vector3> refPosList;
	int currentIdx = 0;
	float dx;
	float dx5;
	float dx52;
	Vector3 visibleStart;
	Vector3 visibleEnd;
	Vector3 lineStart;
	Vector3 lineEnd;
    public void OnCharacterSheetOpen()
    {
		scrollList.gameObject.SetActive(true);

		refreshCharacter();
		CharacterSelector.Instance.bgr2.SetActive(true);

		Characters = CharacterSelector.Instance.Characters;
		currentIdx = CharacterSelector.Instance.currentIdx;

		var tmpPos = Camera.main.WorldToScreenPoint(refCharPos.position);

		// visibleStart and visibleEnd are the world points half a screen width left and right of
		// the reference position, at its depth, so dx is the visible world width there.
		visibleStart = tmpPos - Vector3.right * Screen.width * 0.5f;
		visibleStart = Camera.main.ScreenToWorldPoint(visibleStart);
		
		visibleEnd = tmpPos + Vector3.right * Screen.width * 0.5f;
		visibleEnd = Camera.main.ScreenToWorldPoint(visibleEnd);
		
		refPosList = new List<Vector3>();
		dx = visibleEnd.x - visibleStart.x;
		// dx5 is the spacing between neighbouring characters, a fifth of the visible width; a
		// visible width of 10 units gives 2 units between characters.
		dx5 = (visibleEnd.x - visibleStart.x) / 5.0f;
		dx52 = dx5 * 0.5f;
		
		for (int i = 0; i < 5;i++)
		{
			refPosList.Add(new Vector3(visibleStart.x + dx52 + dx5*i, refCharPos.position.y, refCharPos.position.z));
		}
		
		for (int i = 0; i < Characters.Count; i++)
		{
			// Places the selected index exactly on refCharPos. With currentIdx 2, index 0 sits two
			// spacings to the left and index 3 one spacing to the right.
			var pos = new Vector3((i - currentIdx) * dx5 + refCharPos.position.x, refCharPos.position.y, refCharPos.position.z);
			
			if (pos.x > lineEnd.x)
				lineEnd = pos;
			else if (pos.x < lineStart.x)
				lineStart = pos;
			
			Characters[i].transform.position = pos;
			Characters[i].transform.rotation = refCharPos.rotation;
			
			if (nametags.Count > i)
				nametags[i].Show(Characters[i]);
			// A character whose boosters average the full level reports the max-upgrade
			// achievement each time the sheet opens.
			if (getSkillUpgradePercentage(Characters[i]) >= 100)
				Achievements.Instance.ManageAchievementReporting(Achievements.MaxUpgradeAchievementIDsByCharacterID[Characters[i].ID], 100);
		}
		
		updateSizes();
	}

    void removeCards()
    {
		scrollList.ClearList(true);
	}

    /// <summary>
    /// Rebuilds the card list for the current character c. The old cards are cleared and one card
    /// is created for each listed booster type the character has. The scroll position and
    /// buy-button price are then reset, and the new cards are animated in.
    /// </summary>
    void refreshCharacter()
    {
		removeCards();
		
		var animated = new List<Transform>();
		foreach (var key in boosters)
		{
			var boost = c.boosters.GetBooster(key);
			if( boost != null)
			{
				var card = createCard(key);
				animated.Add(card.transform);
			}
		}
		
		//gettin the records shown. but first lets reset them
		lastScrollPos = -1;
		// Setting lastScrollPos to -1 forces Update to recompute the arrow visibility on the next
		// frame.
		scrollList.ScrollPosition = 0;
		
		var stats = CharacterStats.GetStats(c.ID);
		buyBtn.gameObject.SetActive(stats.status == eCharacterStatus.inShop);
		
		if (stats.status == eCharacterStatus.inShop)
		{
			priceText.text = "N/A";
			if (IAPService.PriceDict.ContainsKey(c.SKU))
				priceText.text = IAPService.PriceDict[c.SKU];
		}
		
		if (buyBtn.gameObject.activeInHierarchy)
		{
			// The price comes from the store as text, so the coin and gem icons on the button are
			// hidden.
			buyBtnPriceCoin.gameObject.SetActive(false);
			buyBtnPriceGem.gameObject.SetActive(false);
		}
		
		StartCoroutine(ShopMenu.showingRecords(animated, true));
	}
	
	private GameObject createCard(Booster.eBoosterType bt)
	{
		var place = (Instantiate(defaultCard.gameObject) as GameObject);
		
		var card = place.GetComponent<CharacterSheetCard>();
		card.SetCard(this, bt, c);

		scrollList.AddItem(place);

		return place;
	}
	
	/// <summary>
	/// Returns the average booster level as a percentage of level 5, using integer division; levels
	/// summing to 12 over 6 boosters give 1200 / 30 = 40. A character with no boosters gets 0,
	/// since count is raised to 1 to avoid dividing by zero.
	/// </summary>
	public double getSkillUpgradePercentage(Character character)
	{
		int sum = 0;
		int count = 0;
		foreach (var key in boosters)
		{
			var boost = character.boosters.GetBooster(key);
			if (boost != null)
			{
				sum += boost.level;
				count++;
			}
		}
		
		if (count == 0)
			count = 1;
		
		return sum * 100 / (count * 5);
	}
	
	void BackToMainMenu()
	{
		AudioManager.Play(AudioManager.SFX.back);
		StartCoroutine(showMainMenu());
	}
	
	void onExitBtn(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			BackToMainMenu();
	}
	
	void onBuyBtn(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			// Only a character with a store SKU can be bought; the outcome arrives later through
			// the IAPService handlers.
			if (!string.IsNullOrEmpty(c.SKU))
				OnePF.OpenIAB.purchaseProduct(c.SKU, string.Empty);
		}
	}
	
	/// <summary>
	/// Reverses animateCam. Controls and characters are hidden first, the camera lerps to the
	/// character selector's camera pose over about a quarter second, and only then is the sheet
	/// hidden and the main menu shown.
	/// </summary>
	IEnumerator showMainMenu()
	{
		buyBtn.gameObject.SetActive(false);
		exitBtn.gameObject.SetActive(false);
		anim.gameObject.SetActive(false);
		CharacterSelector.Instance.bgr2.SetActive(false);
		
		foreach (var c in Characters)
			c.gameObject.transform.position = Vector3.right * 3000;
		
		var startPos = Camera.main.transform.position;
		var startRot = Camera.main.transform.rotation;
		var destPos = CharacterSelector.Instance.camPos.position;
		var destRot = CharacterSelector.Instance.camPos.rotation;
		
		float t = 0;
		while(t < 1)
		{
			t += Time.deltaTime * 4;
			if (t > 1)
				t = 1;
			
			Camera.main.transform.position = Vector3.Lerp(startPos, destPos, t);
			Camera.main.transform.rotation = Quaternion.Lerp(startRot, destRot,  t);
			yield return 0;
		}
		
		Hide();
		MainMenu.Instance.Show();
	}
	
	private bool tap = false;
	private bool inSwype = false;
	/// <summary>
	/// Horizontal movement in pixels that a touch must exceed before it counts as a swipe rather
	/// than a tap.
	/// </summary>
	float tapTreshold = 30;
	private bool lastTouched = false;
	private Vector2 touchStart;
	private float sliderDelta;
	private Vector3 defaultSize = new Vector3(1.0f, 1.0f, 1.0f);
	private Vector3 bigSize = new Vector3(2.0f, 2.0f, 2.0f);
	
	/// <summary>
	/// Shifts the whole row by movex with a rubber-band limit at both ends. When the first
	/// character would pass right of refCharPos, or the last one left of it, the step is scaled
	/// down by the overshoot, and it can never pass more than one spacing. With refCharPos.x 0 and
	/// dx5 2, a first character at -0.5 and movex 1 overshoot by 0.5, so movex becomes 1 * (1 -
	/// 0.5/2) = 0.75.
	/// </summary>
	void moveSliders(float movex)
	{
		if (movex == 0)
			return;
		
		if (movex > 0)
		{
			var pos = Characters[0].transform.position;
			if (pos.x + movex > refCharPos.position.x)
			{
				if (pos.x + movex > refCharPos.position.x + dx5)
					movex =  refCharPos.position.x + dx5 - pos.x;
				else
					movex *= 1 - ((pos.x + movex) - refCharPos.position.x) / dx5;
			}
		}
		else
		{
			var pos = Characters[Characters.Count-1].transform.position;
			if (pos.x + movex < refCharPos.position.x)
			{
				if (pos.x + movex < refCharPos.position.x - dx5)
					movex =  refCharPos.position.x - dx5 - pos.x;
				else
					movex *= 1 - (refCharPos.position.x - (pos.x + movex)) / dx5;
			}
		}
		
		foreach (var c in Characters)
			c.transform.position += movex * Vector3.right;
		
		updateSizes();
	}
	
	/// <summary>
	/// Picks the character whose x is closest to refCharPos, taking the first one on a tie, and
	/// slides to it.
	/// </summary>
	void normalizeSlider()
	{
		float dist = float.MaxValue;
		int min = -1;
		for (int i = 0; i < Characters.Count; i++)
		{
			var pos = Characters[i].transform.position;
			var tdist = Mathf.Abs(pos.x - refCharPos.position.x);
			if (tdist < dist)
			{
				dist = tdist;
				min = i;
			}
		}
		
		slideTo(min);
	}
	
	/// <summary>
	/// Makes characterIDX current and stores in distToSlide how far the row must move to centre it;
	/// updateCharacterScroll consumes that distance. When the index changes, the characters face
	/// forward if already centred, or turn toward the slide direction after a tap, and the cards
	/// are rebuilt.
	/// </summary>
	void slideTo(int characterIDX)
	{
		bool firstIn = currentIdx != characterIDX;
		
		currentIdx = characterIDX;
		c = Characters[currentIdx];
		CharacterSelector.Instance.currentIdx = currentIdx;
		distToSlide = refCharPos.position.x - Characters[currentIdx].transform.position.x;

		if (firstIn)
		{
			if (distToSlide == 0)
			{
				StartCoroutine(rotateHeroes(180f));
				crossFadeAnim(eBugAnim.idle);
			}
			else if (tap) 
				StartCoroutine(rotateHeroes(distToSlide < 0 ? 270f : 90f));
			
			AudioManager.Play(AudioManager.SFX.swipe);
			refreshCharacter();
		}
		else if (tap)
		{
			crossFadeAnim(eBugAnim.idle);
		}
	}
	
	/// <summary>
	/// A 0.7 second cooldown per animation type keeps crossFadeAnim from restarting the same
	/// cross-fade every frame.
	/// </summary>
	bool canCrossFadeIdleAgain = true;
	IEnumerator waitForIdleAnim()
	{
		yield return new WaitForSeconds(0.7f);
		canCrossFadeIdleAgain = true;
	}
	
	bool canCrossFadeFlyAgain = true;
	IEnumerator waitForFlyAnim()
	{
		yield return new WaitForSeconds(0.7f);
		canCrossFadeFlyAgain = true;
	}
	
	/// <summary>
	/// Scales each character by its distance from the centre: scale 2 at refCharPos, falling
	/// linearly to 1 at one spacing away, and 1 beyond. Half a spacing away gives 1.5.
	/// </summary>
	void updateSizes()
	{
		float pos0 = refCharPos.position.x;
		float consider1 = pos0 - dx5;
		float consider2 = pos0 + dx5;
		for (int i = 0; i < Characters.Count; i++)
		{
			var pos = Characters[i].transform.position;
			
			if (pos.x < consider1 || pos.x > consider2)
			{
				if (Characters[i].transform.localScale != defaultSize)
				{
					Characters[i].transform.localScale = defaultSize;
				}
			}
			else
			{
				float diff = Mathf.Abs(pos.x - pos0)/dx5;
				Characters[i].transform.localScale = Vector3.Lerp(bigSize, defaultSize, diff);
			}
		}
	}
	
	Vector3 lastMousePos;
	float distToSlide;
	Vector2 lastTouchPos;
	void Update()
	{
		// The scroll arrows are recomputed only when the list has moved.
		if (scrollList.ScrollPosition != lastScrollPos)
		{
			topArrow.SetActive(!scrollList.IsTopVisible());
			bottomArrow.SetActive(!scrollList.IsBottomVisible());
			lastScrollPos = scrollList.ScrollPosition;
		}
		
		updateCharacterScroll();
		// The sunburst behind the buy button spins at 45 degrees per second only while the button
		// is shown.
		if (buyBtn.gameObject.activeInHierarchy)
			sunburst.transform.Rotate(Vector3.forward, 45.0f * Time.deltaTime);
		
		if (Input.GetKeyDown(KeyCode.Escape))
        	BackToMainMenu();
	}
	
	
	/// <summary>
	/// Handles the first touch only. A touch inside the swipe rectangle starts the fly animation,
	/// and once it moves more than tapTreshold pixels horizontally it drags the row. Releasing ends
	/// in normalizeSlider after a swipe, or in a tap otherwise. With no touch, any remaining
	/// distToSlide is consumed at 35 units per second.
	/// </summary>
	private void updateCharacterScroll()
	{
		bool isInSlideArea = false;
		if (Input.touchCount > 0)
		{
			var pos = Input.touches[0].position;
			isInSlideArea = (pos.x > swypeAreaMin.x && pos.x < swypeAreaMax.x) && (pos.y > swypeAreaMin.y && pos.y < swypeAreaMax.y);
		}
		
		if (isInSlideArea)
		{
			var touchpos = Input.touches[0].position;
			if(!lastTouched)
			{
				lastTouched = true;
				touchStart = touchpos;
				crossFadeAnim(eBugAnim.fly);
			}
			else if(Mathf.Abs(touchpos.x - touchStart.x) > tapTreshold)
			{
				inSwype = true;
			}
			
			if (inSwype)
				moveSliders((Input.touches[0].position.x - lastTouchPos.x)/Screen.width * dx);
			
			lastTouchPos = Input.touches[0].position;
		}
		else
		{
			if (lastTouched)
			{
				if (inSwype)
				{
					inSwype = false;
					normalizeSlider();
				}
				else 
					tap = true;
			}
			
			lastTouched = false;
			
			if (distToSlide != 0)
			{
				// With distToSlide 1 at 0.02 s per frame, the row moves 0.7 and 0.3 remains. On
				// the next frame the step exceeds the rest, so the row snaps the last 0.3 and the
				// characters turn forward into idle.
				float delta = 35 * Time.deltaTime;
				if (delta > Mathf.Abs(distToSlide))
				{
					delta = distToSlide;
					distToSlide = 0;
					StartCoroutine(rotateHeroes(180f));
					crossFadeAnim(eBugAnim.idle);
				}
				else
				{
					delta *= Mathf.Sign(distToSlide);
					distToSlide -= delta;
				}
				
				for (int i = 0; i < Characters.Count; i++)
				{
					Characters[i].transform.position += delta * Vector3.right;
				}
				
				updateSizes();
			}
		}
		
		if (tap)
		{
			// The tap is resolved with a raycast from where the touch began, and the first hit
			// collider belonging to a character selects it.
			var v3 = new Vector3(touchStart.x, touchStart.y,0);
			var ray = Camera.main.ScreenPointToRay(v3);
			RaycastHit[] hits = Physics.RaycastAll(ray);
			var found = false;
			for (int i = 0; i < hits.Length; i++)
			{
				var go = hits[i].collider.gameObject;
				for (int j = 0; j < Characters.Count; j++)
				{
					if (Characters[j].gameObject == go)
					{
						slideTo(j);
						found = true;
						break;
					}
				}
				
				if (found)
					break;
			}
			
			if (!found)
				crossFadeAnim(eBugAnim.idle);
			
			tap = false;
		}
	}

	/// <summary>
	/// Cross-fades every character's Bogyo animation only when that animation type's cooldown has
	/// run out; otherwise the request is dropped.
	/// </summary>
	private void crossFadeAnim(eBugAnim animType)
	{
		switch (animType)
		{
			case eBugAnim.fly:
				if (canCrossFadeFlyAgain)
				{
					canCrossFadeFlyAgain = false;
					StartCoroutine(waitForFlyAnim());
					foreach (var c in Characters)
					{
						var bogyo = c.GetComponent<Bogyo>();
						bogyo.CrossFadeAnim(animType);
					}
				}
				break;
			case eBugAnim.idle:
				if (canCrossFadeIdleAgain)
				{
					canCrossFadeIdleAgain = false;
					StartCoroutine(waitForIdleAnim());
					foreach (var c in Characters)
					{
						var bogyo = c.GetComponent<Bogyo>();
						bogyo.CrossFadeAnim(animType);
					}
				}
				break;
		}
	}
	
	/// <summary>
	/// Turns every character toward the given yaw. Each frame lerps from the current rotation with
	/// a growing t, reaching the target after about a ninth of a second.
	/// </summary>
	IEnumerator rotateHeroes(float to)
	{
		float t = 0;
		while(t < 1)
		{
			t += Time.deltaTime * 9;
			if (t > 1)
				t = 1;
			
			foreach (var c in Characters)
				c.transform.localRotation = Quaternion.Lerp(c.transform.localRotation, Quaternion.Euler(0f, to, 0f), t);

			yield return 0;
		}
	}
	
	void IAPService_OnPurchaseFailed(string obj)
	{
		AudioManager.Play(AudioManager.SFX.error);
	}
	
	/// <summary>
	/// Handles a purchase for any character in the list, not only the one shown. It marks the
	/// character owned, saves its stats, rebuilds the cards so the buy button disappears, updates
	/// the selector, reports the unlock achievement and flags the user as paid.
	/// </summary>
	void IAPService_OnPurchaseSucceeded(OnePF.Purchase obj)
	{
		Debug.Log("CharacterSheet - IAPService_OnPurchaseSucceeded " + obj.Sku);
		var purchased = findCharacterBySku(obj.Sku);
		if (purchased == null)
			return;
		var stats = CharacterStats.GetStats(purchased.ID);
		stats.status = eCharacterStatus.owned;
		CharacterStats.SaveStats(purchased.ID, true);
		refreshCharacter();
		CharacterSelector.Instance.refreshHeroUnlockSystem();
		Achievements.Instance.ManageAchievementReporting(Achievements.UnlockAchievementIDsByCharacterID[purchased.ID], 100);
		AudioManager.Play(AudioManager.SFX.buy);
		UserStats.IsPaidUser = true;
	}
	
	/// <summary>
	/// Checks the current character first, then the whole list; an empty SKU never matches.
	/// </summary>
	private Character findCharacterBySku(string sku)
	{
		if (string.IsNullOrEmpty(sku))
			return null;
		if (c != null && c.SKU == sku)
			return c;
		if (Characters != null)
			foreach (var ch in Characters)
				if (ch.SKU == sku)
					return ch;
		return null;
	}
}
