/*
 * Declares two empty classes, tagged with ZF attributes, for a SOAP protocol version and a SOAP
 * response type.
 */
using nsoftware.SecureBlackbox;

namespace sbx220v
{
	[ZF("SOAPProtocolVersion")]
	public class SOAPProtocolVersionTag
	{
		public SOAPProtocolVersionTag()
		{
		}
	}

	[ZF("SOAPResponseTypeEnum")]
	public class SOAPResponseTypeTag
	{
		public SOAPResponseTypeTag()
		{
		}
	}
}
