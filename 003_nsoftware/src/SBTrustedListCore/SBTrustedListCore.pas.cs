/*
 * Declares the three-way result of matching trusted-list criteria.
 */
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBUtils;
using SBConstants;
using SBCustomCertStorage;
using SBX509;

namespace SBTrustedListCore
{
	public enum TSBTSLCriteriaMatchResult
    {
		/// <summary>
		/// Listed first, so it is the default value of the enum.
		/// </summary>
		tslcmUnsupported,
		tslcmNoMatch,
		tslcmMatch
    }
} // namespace SBTrustedListCore
