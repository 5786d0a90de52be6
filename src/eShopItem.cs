/// <summary>
/// Ten shop item IDs, valued 0 to 9 in order; ShopItem.ID holds one.
/// </summary>
public enum eShopItem
{
	coinDoubler,
	coinPack1,
	coinPack2,
	coinPack3,
	coinPack4,
	coinPack5,
	coinPack6,
	saveMeCredit,
	boosterPack,
	superBoosterPack
}
