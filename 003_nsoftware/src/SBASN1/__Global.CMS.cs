// Written from their callers (SBPKCS7Utils' timestamped-data metadata): string tag constants of SBASN1 absent from the
// first commit.
namespace SBASN1
{
	public partial class __Global
	{
		public const byte SB_ASN1_UTF8STRING = 0x0C;
		public const byte SB_ASN1_IA5STRING = 0x16;

		/// <summary>A SEQUENCE of the DER elements in List, in order (SBTSPServer's TSTInfo).</summary>
		public static byte[] WriteListSequence(SBLists.TElByteArrayList List)
		{
			byte[] content = new byte[0];
			for (int i = 0; i < List.Count; i++)
				content = SBBufferUtils.__Global.SBConcatArrays(content, List[i]);
			return WritePrimitive(0x30, content);
		}

		/// <summary>A GeneralizedTime element (tag 0x18) of Value (SBTSPServer's genTime).</summary>
		public static byte[] WriteGeneralizedTime(System.DateTime Value)
		{
			return WritePrimitive(0x18, SBUtils.__Global.BytesOfString(SBDateUtils.__Global.DateTimeToGeneralizedTime(Value)));
		}

		/// <summary>A UTCTime element (tag 0x17) around the text form Value (SBCMS' signing-time attribute).</summary>
		public static byte[] WriteUTCTime(string Value)
		{
			return WritePrimitive(0x17, SBUtils.__Global.BytesOfString(Value));
		}
	}
}
