// Stand-in for the Amazon In-App Purchasing plugin's AmazonReceipt: the receipt of one purchase.
public class AmazonReceipt
{
	public string sku;
}
