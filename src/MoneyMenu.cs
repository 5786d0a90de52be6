/*
 * Shows the player's coin total on a button and, when the button is tapped, opens the shop through
 * whichever menu is currently active.
 */
using UnityEngine;

public class MoneyMenu : MonoBehaviour {

	public static MoneyMenu Instance {get; private set; }
	
	public UIButton coinBtn;
	
	/// <summary>
	/// Starts at -1 so that the first Update differs from any real balance and writes the label.
	/// </summary>
	int coin = -1;
	
	void Awake()
	{
		Instance = this;
		coinBtn.SetInputDelegate(OnButtonCoin);
	}

    public void Show()
	{
		gameObject.SetActive(true);
	}

    public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	void Update()
	{
	    // The label is rewritten only when the balance changes, not on every frame.
	    if(coin != UserStats.Coins)
		{
		    coin = UserStats.Coins;
		    coinBtn.Text = coin.ToString();
		}
	}
	
	void OnButtonCoin(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			showShop();
			AudioManager.Play(AudioManager.SFX.click);
		}
	}
	
	void showShop()
    {
		// Menus are checked in this order, and the first active one handles the request; if none
		// is active, the tap only plays the click.
		if (MainMenu.Instance.gameObject.activeInHierarchy)
	    {
	        MainMenu.Instance.GoToShop();
	    }
		else if (BoosterMenu.Instance.gameObject.activeInHierarchy)
		{
			 BoosterMenu.Instance.GoToShop();
		}
		else if (CharacterSheet.Instance.gameObject.activeInHierarchy)
		{
			CharacterSheet.Instance.GoToShop();
		}
		else if (ShopMenu.Instance.gameObject.activeInHierarchy)
		{
			ShopMenu.Instance.showShopTab();
		}
	}
}
