/*
 * Declares a shared message constant, reachable through Unit because Unit inherits from __Global.
 */
using SBCRLEx;
using SBCRL;
using SBCustomCertStorage;
using SBUtils;
using SBConstants;
using SBSHA;
using SBStrUtils;

namespace SBCRLEx
{
    public class __Global
    {
        public const string SCryptoOrKeyMaterialEmpty = "Cryptographic engine or Key Material are empty";
    }

    public class Unit : __Global
	{
	}
}
// namespace SBCRLEx
