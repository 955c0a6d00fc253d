// Written for the build: the SBASN1 unit's __Global is absent from the first commit; only the members the built units call.
namespace SBASN1
{
	public partial class __Global
	{
		/// <summary>Identifier octets of the universal types (X.680/X.690).</summary>
		public const byte SB_ASN1_NULL = 5;
		public const byte SB_ASN1_OBJECT = 6;
		public const byte SB_ASN1_SEQUENCE = 0x30;
		public const byte SB_ASN1_SET = 0x31;

		/// <summary>The DER encoding of NULL.</summary>
		public static byte[] WriteNULL()
		{
			return new byte[] { SB_ASN1_NULL, 0 };
		}

		/// <summary>A SEQUENCE whose content is the given DER elements, in order.</summary>
		public static byte[] WriteArraySequence(byte[][] Elements)
		{
			SBASN1Tree.TElASN1SimpleTag Tag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
			Tag.TagId = SB_ASN1_SEQUENCE;
			System.IO.MemoryStream Content = new System.IO.MemoryStream();
			foreach (byte[] E in Elements)
				Content.Write(E, 0, E.Length);
			Tag.Content = Content.ToArray();
			return Tag.Encode();
		}
			public const byte SB_ASN1_INTEGER = 2;
		public const byte SB_ASN1_OCTETSTRING = 4;
}
}
