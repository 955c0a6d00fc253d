// Written from its caller (Core.CommonHelpers' "base64:" values): a member of the SBEncoding unit's absent __Global, additive to
// SBEncoding/__Global.cs.
namespace SBEncoding
{
	public partial class __Global
	{
		public static byte[] Base64DecodeArray(string Value)
		{
			return System.Convert.FromBase64String(Value ?? "");
		}
	}
}
