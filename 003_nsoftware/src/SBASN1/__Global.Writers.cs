// Written from their callers (SBPKCS10's request encoder): DER writers of the SBASN1 unit's __Global, absent from the first commit.
// Each returns one DER element: the identifier octet, the definite length and the content.
namespace SBASN1
{
	public partial class __Global
	{
		static byte[] WriteElement(byte TagId, byte[] Content)
		{
			SBASN1Tree.TElASN1SimpleTag Tag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
			Tag.TagId = TagId;
			Tag.Content = Content ?? new byte[0];
			return Tag.Encode();
		}

		static byte[] Concat(byte[][] Elements)
		{
			System.IO.MemoryStream Content = new System.IO.MemoryStream();
			foreach (byte[] E in Elements)
				if (E != null)
					Content.Write(E, 0, E.Length);
			return Content.ToArray();
		}

		public static byte[] WriteOID(byte[] OID)
		{
			return WriteElement(SB_ASN1_OBJECT, OID);
		}

		/// <summary>A SET holding the given DER elements in the order given.</summary>
		public static byte[] WriteSet(byte[][] Elements)
		{
			return WriteElement(SB_ASN1_SET, Concat(Elements));
		}

		/// <summary>The context-specific constructed [0] element holding the given DER elements.</summary>
		public static byte[] WriteA0(byte[][] Elements)
		{
			return WriteElement(0xA0, Concat(Elements));
		}

		/// <summary>A BIT STRING of whole octets (no unused bits).</summary>
		public static byte[] WriteBitString(byte[] Data)
		{
			byte[] Content = new byte[(Data == null ? 0 : Data.Length) + 1];
			if (Data != null)
				System.Array.Copy(Data, 0, Content, 1, Data.Length);
			return WriteElement(3, Content);
		}

		/// <summary>The minimal two's-complement encoding of Number under TagId (2 for INTEGER).</summary>
		public static byte[] WriteInteger(int Number, byte TagId)
		{
			byte[] b = System.BitConverter.GetBytes(Number);
			System.Array.Reverse(b);
			int i = 0;
			while (i < 3 && ((b[i] == 0 && (b[i + 1] & 0x80) == 0) || (b[i] == 0xFF && (b[i + 1] & 0x80) != 0)))
				i++;
			byte[] Content = new byte[4 - i];
			System.Array.Copy(b, i, Content, 0, Content.Length);
			return WriteElement(TagId, Content);
		}
	}
}
