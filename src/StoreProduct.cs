/// <summary>
/// A product as a store lists it. price and formattedPrice are the store's display text.
/// </summary>
public class StoreProduct
{
	public string productIdentifier;
	public string title;
	public string description;
	public string price;
	public string formattedPrice;
	public string currencyCode;
}
