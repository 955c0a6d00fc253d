/*
 * Defines where authenticated-data digests are placed. The using aliases bind the
 * certificate-option type names to SBProvider, and an alias takes precedence over a same-named
 * type brought in by a namespace import, so these names always resolve to SBProvider.
 */
namespace SBAuthDataStream
{
	using SBArrayUtils;
	using SBPublicKeyCrypto;
	using SBCustomCertStorage;
	using SBUtils;
	using SBASN1;
	using SBASN1Tree;
	using SBX509;
	using SBX509Ext;
	using SBSymmetricCrypto;
	using SBPublicKeyCert;
	using SBPublicKeyCertMgr;
	using SBConstants;
	using SBCryptoProv;
	using SBRDN;
	using SBProvider;
	using SBCMS;
	using SBHTTP;

	using TSBPublicKeyCertSaveOptions = SBProvider.TSBPublicKeyCertSaveOptions;
	using TSBPublicKeyCertStorageOptions = SBProvider.TSBPublicKeyCertStorageOptions;
	using TSBPublicKeyCertLibraryOptions = SBProvider.TSBPublicKeyCertLibraryOptions;
	using TSBPublicKeyCertLocations = SBProvider.TSBPublicKeyCertLocations;
	using TSBPublicKeyCertStorageSystemOptions = SBProvider.TSBPublicKeyCertStorageSystemOptions;

	/// <summary>
	/// Zero means no digests, so an uninitialized field of this type defaults to addlNoDigests.
	/// </summary>
	public enum TSBAuthenticatedDataDigestsLocation
	{
		addlNoDigests = 0,
		addlExternal = 1,
		addlEmbedded = 2,
		addlAppended = 3
	}
}
