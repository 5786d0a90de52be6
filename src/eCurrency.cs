/// <summary>
/// Two currency kinds, coin and gem, with the implicit values 0 and 1.
/// </summary>
public enum eCurrency
{
	coin,
	gem
}
