using SBXMLSAMLCore;

using SBConstants;
using SBUtils;


namespace SBXMLSAMLCore {
	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBAnyURI"/> object.
	/// </summary>
	internal static class TSBAnyURI {
		/// <summary> Initializes or returns a value for the <see cref="TSBAnyURI"/> object. </summary>
		public static string AnyUriValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElSAMLAuthnContextClassRef"/> object.
	/// </summary>
	internal static class TElSAMLAuthnContextClassRef {
		/// <summary> Initializes or returns a value for the <see cref="TElSAMLAuthnContextClassRef"/> object. </summary>
		public static string AuthnContextClassRefValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElSAMLAuthnContextDeclRef"/> object.
	/// </summary>
	internal static class TElSAMLAuthnContextDeclRef {
		/// <summary> Initializes or returns a value for the <see cref="TElSAMLAuthnContextDeclRef"/> object. </summary>
		public static string AuthnContextDeclRefValue;
	}


	/// <summary>
	/// Class reference for the <see cref="TElSAMLAuthnContextDecl"/> type.
	/// </summary>
	internal static class TElSAMLAuthnContextDecl {
		/// <summary> Class reference for the <see cref="TElSAMLAuthnContextDecl"/> type. </summary>
		public static TElSAMLElement AuthnContextDeclHolder;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElSAMLAuthenticatingAuthority"/> object.
	/// </summary>
	internal static class TElSAMLAuthenticatingAuthority {
		/// <summary> Initializes or returns a value for the <see cref="TElSAMLAuthenticatingAuthority"/> object. </summary>
		public static string AuthenticatingAuthorityValue;
	}
}
