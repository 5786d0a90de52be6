/// <summary>
/// An amount of coins or gems (a shop reward, a character's price).
/// </summary>
[System.Serializable]
public class Price
{
	public eCurrency currency;
	public float price;
}
