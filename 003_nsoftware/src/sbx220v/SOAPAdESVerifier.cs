using nsoftware.SecureBlackbox;

namespace sbx220v
{
	/// <summary>
	/// Marker type for the SOAP protocol version enumeration; it has no members.
	/// </summary>
	[ZF("SOAPProtocolVersion")]
	public class dHa
	{
		public dHa()
		{
		}
	}

	/// <summary>
	/// Marker type for the SOAP response type enumeration.
	/// </summary>
	[ZF("SOAPResponseTypeEnum")]
	public class dHt
	{
		public dHt()
		{
		}
	}
}
