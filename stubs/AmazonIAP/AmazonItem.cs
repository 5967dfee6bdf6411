// Stand-in for the Amazon In-App Purchasing plugin's AmazonItem: one product the store lists.
public class AmazonItem
{
	public string sku;
	public string title;
	public string description;
	public string price;
}
