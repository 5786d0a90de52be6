using UnityEngine;

/// <summary>
/// One store product of the shop's coin or booster tab. Icon is a scene object, one per item; the
/// shop moves it into the item's list record.
/// </summary>
[System.Serializable]
public class ShopItem
{
	public eShopItem ID;
	public string Name;
	public string Description;
	public string SKU;
	public int Price;
	public int Value;
	public GameObject Icon;
}
