/*
 * Three empty classes, each carrying a KMIP name through a YK attribute.
 */
namespace sbx240G {
	[YK("KMIPObjectState")]
	public class KMIPObjectStateTag
	{
	}
	
	
	[YK("KMIPObjectStatus")]
	public class KMIPObjectStatusTag
	{
	}
	
	
	[YK("KMIPKeyUsage")]
	public class KMIPKeyUsageTag
	{
	}
}
