// Written from their callers (SBECDSA's key encoding, the built-in DSA key): ASN.1 tag constants and the single-value helpers of
// SBASN1Tree absent from the first commit.
namespace SBASN1Tree
{
	public partial class __Global
	{
		public const byte SB_ASN1_INTEGER = 2;
		public const byte SB_ASN1_BITSTRING = 3;
		public const byte SB_ASN1_OCTETSTRING = 4;
		public const byte SB_ASN1_SEQUENCE = 0x30;

		/// <summary>The DER encoding of one primitive value: TagId, length, Content.</summary>
		public static byte[] FormatAttributeValue(int TagId, byte[] Content)
		{
			TElASN1SimpleTag T = TElASN1SimpleTag.CreateInstance();
			T.TagId = (byte)TagId;
			T.Content = Content;
			return T.Encode();
		}

		/// <summary>The content of the one DER value in Buffer, its tag in TagId (FormatAttributeValue backwards); empty when none.</summary>
		public static byte[] UnformatAttributeValue(byte[] Buffer, out int TagId)
		{
			TagId = 0;
			return ASN1ReadSimpleValue(Buffer, ref TagId);
		}

		/// <summary>The content of the DER value at the start of Buffer, its tag in Tag; empty when Buffer holds no value.</summary>
		public static byte[] ASN1ReadSimpleValue(byte[] Buffer, ref int Tag)
		{
			TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
			if (Buffer == null || Root.LoadFromBufferSingle(Buffer, 0, Buffer.Length) < 0)
				return new byte[0];
			TElASN1CustomTag V = Root.GetField(0);
			Tag = V.TagId;
			return V.Content;
		}
	}
}
