using UnityEngine;

/// <summary>
/// The list record of a shop item; sits with a UIListItemContainer on the root of the template.
/// </summary>
public class ShopItemTemplate : MonoBehaviour
{
	public GameObject defaultIcon;
	public SpriteText NameLbl;
	public SpriteText DescrLbl;
	public UIButton button;
	public GameObject ownedMarker;
	public TextMesh priceText;
}
