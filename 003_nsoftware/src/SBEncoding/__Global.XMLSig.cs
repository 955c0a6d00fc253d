// Written from its caller: the XML signature engine decodes base64 input data (Core/SBXMLSignerBase.cs) with
// Base64DecodeBinary; the two-pass decoder of __Global.cs does the work (not base64: an empty result).
namespace SBEncoding
{
	public partial class __Global
	{
		public static byte[] Base64DecodeBinary(byte[] Data)
		{
			byte[] result = new byte[0];
			int size = 0;
			Base64Decode(Data, ref result, ref size);
			result = new byte[size];
			if (Base64Decode(Data, ref result, ref size) != 0)
				return new byte[0];
			if (size != result.Length)
				System.Array.Resize(ref result, size);
			return result;
		}
	}
}
