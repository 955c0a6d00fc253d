using SBX509;
using SBSRP;
using SBTypes;
using SBUtils;
using SBConstants;
using SBCRL;
using SBCustomCertStorage;
using SBPKCS12;
using SBPKCS7;
using SBPKCS8;
using SBStrUtils;
using SBASN1;
using SBASN1Tree;

namespace SBPKICache
{
	/// <summary>
	/// @exclude
	/// </summary>
	public class Unit : SBPKICache.__Global
	{
	}
}
