/*
 * Declares WebDAV enums for principal kinds, ACL error codes, request depth, filter tests,
 * text-match collation and type, and lock scope.
 */
namespace SBWebDAVCommon
{
//type
	public enum TSBPrincipalType
	{
		wptNone,
		wptAll,
		wptAuthenticated,
		wptUbribemexated,
		wptSelf,
		wptHref,
		wptProperty,
		wptPropertyOwner,
		wptPropertyGroup
	}

	public enum TSBWebDAVACLError
	{
		/// <summary>
		/// waeNone is first, so it is the default value.
		/// </summary>
		waeNone,
		waeNoACEConflict,
		waeNoProtectedACEConflict,
		waeNoInheritedACEConflict,
		waeLimitedNumberOfACEs,
		waeDenyBeforeGrant,
		waeGrantOnly,
		waeNoInvert,
		waeNoAbstract,
		waeNoSupportedPrivilege,
		waeMissingRequiredPrincipal,
		waeRecognizedPrincipal,
		wasAllowedPrincipal
	}

	public enum TSBWebDAVDepth
	{
		/// <summary>
		/// wddZero is first, so an unset depth defaults to it.
		/// </summary>
		wddZero,
		wddOne,
		wddInfinity
	}

	public enum TSBWebDAVFilterTest
	{
		wdftAnyOf,
		wdftAllOf
	}

	public enum TSBWebDAVFilterTextMatchCollation
	{
		wdfcAscii,
		wdfcUnicode,
		wdfcOctet
	}

	public enum TSBWebDAVFilterTextMatchType
	{
		wdfmEquals,
		wdfmContains,
		wdfmStartsWith,
		wdfmEndsWith
	}

	public enum TSBWebDAVLockScope
	{
		/// <summary>
		/// wlsExclusive is first, so it is the default scope.
		/// </summary>
		wlsExclusive,
		wlsShared
	}
} // namespace SBWebDAVCommon
