using UnityEngine;

/// <summary>
/// One entry of the shop's earn-coins tab. A reward price of 0 is shown as "MORE".
/// </summary>
[System.Serializable]
public class EarnCoinsItem
{
	public eEarnCoinsItem ID;
	public string Name;
	public string Description;
	public GameObject icon;
	public Price reward;
}
