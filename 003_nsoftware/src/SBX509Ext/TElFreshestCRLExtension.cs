using System.Runtime.CompilerServices;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBCRL;
using SBStrUtils;
using SBRDN;
using SBPKCS7Utils;
using SBUtils;
using SBX509Ext;
using SBBaseClasses;
namespace SBX509Ext
{
	/// <summary>
	/// TElFreshestCRLExtension class implements the Freshest CRL (previously known as Delta CRL distribution point)
	/// extension.
	/// </summary>
	public class TElFreshestCRLExtension : TElCRLDistributionPointsExtension
	{
		protected internal override byte[] GetOID()
		{
			byte[] result;
			// Returns a copy so callers cannot alter the shared OID constant; everything else is
			// inherited from the CRL distribution points extension.
			result = SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_FRESHEST_CRL);
			return result;
		}
	}
}
