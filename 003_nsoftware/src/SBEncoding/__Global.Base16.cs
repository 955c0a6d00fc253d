// Written from its caller (SBOTPCommon's generators): a member of the SBEncoding unit's absent __Global, additive to
// SBEncoding/__Global.cs.
namespace SBEncoding
{
	public partial class __Global
	{
		/// <summary>Bytes of hexadecimal text, two digits a byte, most significant first.</summary>
		public static byte[] Base16DecodeString(string Value)
		{
			byte[] Result = new byte[Value.Length / 2];
			for (int i = 0; i < Result.Length; i++)
				Result[i] = System.Convert.ToByte(Value.Substring(i * 2, 2), 16);
			return Result;
		}
	}
}
