// Written from their callers (the PKCS#7 message units): ASN.1 tag constants and helpers of SBASN1Tree absent from the
// first commit, and the error a tree load raises when a restriction (size, depth) is broken.
namespace SBASN1Tree
{
	public partial class __Global
	{
		public const byte SB_ASN1_BOOLEAN = 1;
		public const byte SB_ASN1_OBJECT = 6;
		public const byte SB_ASN1_UTF8STRING = 0x0C;
		public const byte SB_ASN1_UTF8_STRING = 0x0C;
		public const byte SB_ASN1_IA5STRING = 0x16;
		public const byte SB_ASN1_SET = 0x31;
		/// <summary>A constructed (fragmented) OCTET STRING.</summary>
		public const byte SB_ASN1_OCTETSTRING_FRG = 0x24;
		public const byte SB_ASN1_A0 = 0xA0;
		public const byte SB_ASN1_A1 = 0xA1;
		public const byte SB_ASN1_A2 = 0xA2;
		public const byte SB_ASN1_A3 = 0xA3;

		/// <summary>The identifier octet and the definite length octets of a value of Len content octets.</summary>
		public static byte[] ASN1WriteTagAndLength(int Tag, long Len)
		{
			return SBBufferUtils.__Global.SBConcatArrays(new byte[] { (byte)Tag }, TElASN1CustomTag.LengthOctets(Len));
		}

		public static void ASN1WriteBoolean(TElASN1SimpleTag Tag, bool Value)
		{
			Tag.TagId = SB_ASN1_BOOLEAN;
			Tag.Content = new byte[] { (byte)(Value ? 0xFF : 0) };
		}

		public static bool ASN1ReadBoolean(TElASN1SimpleTag Tag)
		{
			byte[] c = Tag.Content;
			return c.Length > 0 && c[0] != 0;
		}
	}

	public class EElASN1RestrictionViolationError : SBASN1.EElASN1Error
	{
		public EElASN1RestrictionViolationError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
	}
}
