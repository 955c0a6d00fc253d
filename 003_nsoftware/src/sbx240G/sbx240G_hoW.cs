namespace sbx240G {
	/// <summary>
	/// Marker types whose attributes name the KMIP enumeration sets.
	/// </summary>
	[YK("KMIPObjectState")]
	public class hoL
	{
	}
	
	
	[YK("KMIPObjectStatus")]
	public class hoY
	{
	}
	
	
	[YK("KMIPKeyUsage")]
	public class hKd
	{
	}
}
