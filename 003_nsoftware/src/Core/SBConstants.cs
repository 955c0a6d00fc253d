/*
 * Groups SAML-related integer codes into classes of named constants. Most groups are plain
 * enumerations that count up from zero. SamlOptionFlags and SamlProcessingFlags hold single-bit
 * values that can be combined with bitwise OR.
 */
using System.Security.Cryptography;


namespace Core
{
	/// <summary>
	/// The data type codes run from 0 to 3, where 0 (csdtNone) stands for no data.
	/// </summary>
	public class SamlDataTypes
	{
		public const int csdtNone = 0;
		public const int csdtRequest = 1;
		public const int csdtResponse = 2;
		public const int csdtArtifact = 3;
	}


	/// <summary>
	/// Three codes that run from 0 to 2.
	/// </summary>
	public class SamlStateCodes
	{
		public const int Primary = 0;
		public const int Secondary = 1;      
		public const int Tertiary = 2;
	}

	/// <summary>
	/// The three outcome codes for an authorization decision: permit, deny and indeterminate.
	/// </summary>
	public class SamlDecisionKinds
	{
		public const int csadnPermit = 0;
		public const int csadnDeny = 1;
		public const int csadnIndeterminate = 2;
	}


	public class SamlOperationCodes
	{
		public const int Code0 = 0;
		public const int Code1 = 1;
		public const int Code2 = 2;
		public const int Code3 = 3;
		public const int Code4 = 4;
	}

	/// <summary>
	/// Binding codes run from 0 to 5. csbtNone (0) is the value that means no binding was chosen.
	/// </summary>
	public class SamlBindingTypes
	{
		public const int csbtNone = 0;
		public const int csbtSOAP = 1;
		public const int csbtPAOS = 2;
		public const int csbtRedirect = 3;
		public const int csbtPOST = 4;
		public const int csbtArtifact = 5;
	}

	/// <summary>
	/// The four forms an assertion can take: a reference by ID, a reference by URI, a plain
	/// assertion or an encrypted one.
	/// </summary>
	public class SamlAssertionKinds
	{
		public const int csatAssertionIDRef = 0;
		public const int csatAssertionURIRef = 1;
		public const int csatAssertion = 2;
		public const int csatEncryptedAssertion = 3;
	}

	/// <summary>
	/// Condition kinds for an assertion, numbered 0 to 4.
	/// </summary>
	public class SamlConditionTypes
	{
		public const int csctAudienceRestriction = 0;
		public const int csctOneTimeUse = 1;
		public const int csctProxyRestriction = 2;
		public const int csctNotBefore = 3;
		public const int csctNotOnOrAfter = 4;
	}

	public class SamlStatementTypes
	{
		public const int csastAuthn = 0;
		public const int csastAttribute = 1;
		public const int csastAuthzDecision = 2;
	}

	/// <summary>
	/// The two peer roles, client (0) and server (1).
	/// </summary>
	public class SamlPeerModes
	{
		public const int cspmClient = 0;
		public const int cspmServer = 1;
	}

	/// <summary>
	/// Message type codes from 0 (none) to 12. The request kinds come first, then Response and
	/// Assertion.
	/// </summary>
	public class SamlMessageTypes
	{
		public const int cstyNone = 0;
		public const int cstyAssertionIDRequest = 1;
		public const int cstySubjectQuery = 2;
		public const int cstyAuthnQuery = 3;
		public const int cstyAttributeQuery = 4;
		public const int cstyAuthzDecisionQuery = 5;
		public const int cstyAuthnRequest = 6;
		public const int cstyManageNameIDRequest = 7;
		public const int cstyLogoutRequest = 8;
		public const int cstyNameIDMappingRequest = 9;
		public const int cstyArtifactResolve = 10;
		public const int cstyResponse = 11;
		public const int cstyAssertion = 12;
	}

	/// <summary>
	/// The four response kinds, numbered 0 to 3.
	/// </summary>
	public class SamlResponseTypes
	{
		public const int csrtResponse = 0;
		public const int csrtArtifactResponse = 1;
		public const int csrtNameIDMappingResponse = 2;
		public const int csrtLogoutResponse = 3;
	}

	/// <summary>
	/// Each value sets exactly one bit, so any mix of the three fits in the low three bits, up to a
	/// combined value of 7.
	/// </summary>
	public class SamlOptionFlags
	{
		public const int FlagBit1 = 0x0001;
		public const int FlagBit2 = 0x0002;
		public const int FlagBit4 = 0x0004;
	}

	/// <summary>
	/// Each value is a single bit. The gap between 0x40 and 0x10000 leaves bits 7 to 15 unused, so
	/// a mask can hold both groups.
	/// </summary>
	public class SamlProcessingFlags
	{
		public const int Flag1 = 0x00000001;
		public const int Flag2 = 0x00000002;
		public const int Flag4 = 0x00000004;
		public const int Flag8 = 0x00000008;
		public const int Flag16 = 0x00000010;
		public const int Flag32 = 0x00000020;
		public const int Flag64 = 0x00000040; 
		public const int Flag65536 = 0x00010000;
		public const int Flag131072 = 0x00020000;
		public const int Flag262144 = 0x00040000;
		public const int Flag524288 = 0x00080000;
		public const int Flag1048576 = 0x00100000;
		public const int Flag2097152 = 0x00200000;
	}

	/// <summary>
	/// Four codes numbered 0 to 3.
	/// </summary>
	public class SamlKindCodes
	{
		public const int Code0 = 0;
		public const int Code1 = 1;
		public const int Code2 = 2;
		public const int Code3 = 3;
	}

	/// <summary>
	/// Six codes numbered 0 to 5.
	/// </summary>
	public class SamlStageCodes
	{
		public const int Code0 = 0;
		public const int Code1 = 1;
		public const int Code2 = 2;
		public const int Code3 = 3;
		public const int Code4 = 4;
		public const int Code5 = 5;
	}

	/// <summary>
	/// Seven codes numbered 0 to 6.
	/// </summary>
	public class SamlEventCodes
	{
		public const int Code0 = 0;
		public const int Code1 = 1;
		public const int Code2 = 2;
		public const int Code3 = 3;
		public const int Code4 = 4;
		public const int Code5 = 5;
		public const int Code6 = 6;
	}

	/// <summary>
	/// Four codes numbered 0 to 3.
	/// </summary>
	public class SamlRoleCodes
	{
		public const int Code0 = 0;
		public const int Code1 = 1;
		public const int Code2 = 2;
		public const int Code3 = 3;
	}

}
