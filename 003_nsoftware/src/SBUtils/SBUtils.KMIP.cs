// Written from its caller (TElKMIPNode's boolean values): a member of the SBUtils unit's absent __Global, additive to the
// other written parts.
namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>The reverse of SBBoolToStr: "True" (any case) gives true, any other text false.</summary>
		public static bool SBStrToBool(string Value)
		{
			return string.Equals(Value, "True", System.StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Buffer resized to Length bytes (kept bytes copied, new ones zero).</summary>
		public static void SetArrayLength(ref byte[] Buffer, int Length)
		{
			System.Array.Resize(ref Buffer, Length);
		}
	}
}
