// Written from their callers (SBOCSPClient's and SBOCSPServer's request/response writers): DER writers of the SBASN1 unit's
// __Global, absent from the first commit, next to the ones in __Global.Writers.cs.
namespace SBASN1
{
	public partial class __Global
	{
		/// <summary>One element with identifier octet TagId around Value (Value is the content, primitive or not).</summary>
		public static byte[] WritePrimitive(byte TagId, byte[] Value)
		{
			return WriteElement(TagId, Value);
		}

		public static byte[] WriteOctetString(byte[] Value)
		{
			return WriteElement(SB_ASN1_OCTETSTRING, Value);
		}

		/// <summary>The context-specific constructed [0] element around one DER element.</summary>
		public static byte[] WriteExplicit(byte[] Data)
		{
			return WriteElement(0xA0, Data);
		}

		/// <summary>Number (big-endian two's complement content octets) under TagId.</summary>
		public static byte[] WriteInteger(byte[] Number, byte TagId)
		{
			return WriteElement(TagId, Number);
		}
	}
}
