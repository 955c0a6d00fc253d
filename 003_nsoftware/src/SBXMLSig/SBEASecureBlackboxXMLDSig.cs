using SBXMLSig;

using SBConstants;
using SBUtils;


namespace SBXMLSig {
	/// <summary>
	/// Class reference for the <see cref="TElXMLSignature"/> type.
	/// </summary>
	internal static class ElXMLSignature {
		/// <summary> Class reference for the <see cref="TElXMLSignature"/> type. </summary>
		public static TElXMLSignature SignatureHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLSigProcessor"/> type.
	/// </summary>
	internal static class ElXMLSigProcessor {
		/// <summary> Class reference for the <see cref="TElXMLSigProcessor"/> type. </summary>
		public static TElXMLSigProcessor SigProcessorHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLSigner"/> type.
	/// </summary>
	internal static class ElXMLSigner {
		/// <summary> Class reference for the <see cref="TElXMLSigner"/> type. </summary>
		public static TElXMLSigner SignerHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLVerifier"/> type.
	/// </summary>
	internal static class ElXMLVerifier {
		/// <summary> Class reference for the <see cref="TElXMLVerifier"/> type. </summary>
		public static TElXMLVerifier VerifierHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLSignatureMethodType"/> type.
	/// </summary>
	internal static class ElXMLSignatureMethodType {
		/// <summary> Class reference for the <see cref="TElXMLSignatureMethodType"/> type. </summary>
		public static TElXMLSignatureMethodType SignatureMethodTypeHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLSignedInfo"/> type.
	/// </summary>
	internal static class ElXMLSignedInfo {
		/// <summary> Class reference for the <see cref="TElXMLSignedInfo"/> type. </summary>
		public static TElXMLSignedInfo SignedInfoHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLManifest"/> type.
	/// </summary>
	internal static class ElXMLManifest {
		/// <summary> Class reference for the <see cref="TElXMLManifest"/> type. </summary>
		public static TElXMLManifest ManifestHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLSignatureProperties"/> type.
	/// </summary>
	internal static class ElXMLSignatureProperties {
		/// <summary> Class reference for the <see cref="TElXMLSignatureProperties"/> type. </summary>
		public static TElXMLSignatureProperties SignaturePropertiesHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLObject"/> type.
	/// </summary>
	internal static class ElXMLObject {
		/// <summary> Class reference for the <see cref="TElXMLObject"/> type. </summary>
		public static TElXMLObject ObjectHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLObjectList"/> type.
	/// </summary>
	internal static class ElXMLObjectList {
		/// <summary> Class reference for the <see cref="TElXMLObjectList"/> type. </summary>
		public static TElXMLObjectList ObjectListHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLSignatureValue"/> type.
	/// </summary>
	internal static class ElXMLSignatureValue {
		/// <summary> Class reference for the <see cref="TElXMLSignatureValue"/> type. </summary>
		public static TElXMLSignatureValue SignatureValueHolder;
	}
}
