using UnityEngine;

/// <summary>
/// The list record of an earn-coins item; sits with a UIListItemContainer on the root of the template.
/// </summary>
public class EarnCoinsItemTemplate : MonoBehaviour
{
	public GameObject defaultIcon;
	public SpriteText NameLbl;
	public SpriteText DescrLbl;
	public UIButton button;
	public GameObject notAvailableMarker;
	public SpriteText rewardInfo;
	public GameObject coinIcon;
	public GameObject gemIcon;
}
