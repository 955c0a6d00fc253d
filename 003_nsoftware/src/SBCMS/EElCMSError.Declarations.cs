// Minimal declaration (issue 21): the unit's error class lives in SBCMS.TCMSContent.cs, which stays out of the build (its
// content class names the absent SBASN1Tree.TElASN1DataSource and SBCAdES' signature type). Only the constructor the built
// SBCMS files call.
namespace SBCMS
{
	public class EElCMSError : SBBaseClasses.ESecureBlackboxError
	{
		public EElCMSError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
	}
}
