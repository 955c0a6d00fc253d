// CryptoHelpers.GetSchemeFromParams (Core.SigningService's scheme parameters), moved unchanged from the
// unbuilt Core/CryptoHelpers.cs.
namespace Core
{
	public partial class CryptoHelpers
	{
		/// <summary>
		/// When Scheme appears more than once, the last value wins. An entry without '=' throws,
		/// and empty input returns "".
		/// </summary>
		public static string GetSchemeFromParams(string Params)
		{
			string[] ParamList;
			string PName, PVal;
			int i;
			string R = "";

			if (SBStrUtils.__Global.StringIsEmpty(Params))
				return R;

			ParamList = SBStrUtils.__Global.StringSplit(Params, ';', true);
			if (ParamList != null)
				for (i = 0; i < ParamList.Length; i++)
				{
					if (!SBStrUtils.__Global.StringSplitPV(ParamList[i], out PName, out PVal, '='))
						ValueUtilities.ThrowWithCode(0x00100002, "Invalid scheme params value");
					if (SBStrUtils.__Global.StringEquals(ValueUtilities.TrimOrEmpty(PName), "Scheme", true))
						R = ValueUtilities.TrimOrEmpty(PVal);
				}
			return R;
		}
	}
}
