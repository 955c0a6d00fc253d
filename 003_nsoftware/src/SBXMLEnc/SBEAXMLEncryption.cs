using SBXMLEnc;

using SBArrayTypes;
using SBControlsTypes;
using SBConstants;
using SBUtils;


namespace SBXMLEnc {
	/// <summary>
	/// Class reference for the <see cref="TElXMLCipherReference"/> type.
	/// </summary>
	internal static class ElXMLCipherReference {
		/// <summary> Class reference for the <see cref="TElXMLCipherReference"/> type. </summary>
		public static TElXMLCipherReference CipherReferenceHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLCipherData"/> type.
	/// </summary>
	internal static class ElXMLCipherData {
		/// <summary> Class reference for the <see cref="TElXMLCipherData"/> type. </summary>
		public static TElXMLCipherData CipherDataHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLEncryptionMethodType"/> type.
	/// </summary>
	internal static class ElXMLEncryptionMethodType {
		/// <summary> Class reference for the <see cref="TElXMLEncryptionMethodType"/> type. </summary>
		public static TElXMLEncryptionMethodType EncryptionMethodTypeHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLEncryptionProperties"/> type.
	/// </summary>
	internal static class ElXMLEncryptionProperties {
		/// <summary> Class reference for the <see cref="TElXMLEncryptionProperties"/> type. </summary>
		public static TElXMLEncryptionProperties EncryptionPropertiesHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLEncryptedType"/> type.
	/// </summary>
	internal static class ElXMLEncryptedType {
		/// <summary> Class reference for the <see cref="TElXMLEncryptedType"/> type. </summary>
		public static TElXMLEncryptedType EncryptedTypeHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLEncryptedKey"/> type.
	/// </summary>
	internal static class ElXMLEncryptedKey {
		/// <summary> Class reference for the <see cref="TElXMLEncryptedKey"/> type. </summary>
		public static TElXMLEncryptedKey EncryptedKeyHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLDecryptionExcept"/> type.
	/// </summary>
	internal static class ElXMLDecryptionExcept {
		/// <summary> Class reference for the <see cref="TElXMLDecryptionExcept"/> type. </summary>
		public static TElXMLDecryptionExcept DecryptionExceptHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLCustomDecryptionTransform"/> type.
	/// </summary>
	internal static class ElXMLCustomDecryptionTransform {
		/// <summary> Class reference for the <see cref="TElXMLCustomDecryptionTransform"/> type. </summary>
		public static TElXMLCustomDecryptionTransform CustomDecryptionTransformHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLDecryptionTransform"/> type.
	/// </summary>
	internal static class ElXMLDecryptionTransform {
		/// <summary> Class reference for the <see cref="TElXMLDecryptionTransform"/> type. </summary>
		public static TElXMLDecryptionTransform DecryptionTransformHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLBinaryDecryptionTransform"/> type.
	/// </summary>
	internal static class ElXMLBinaryDecryptionTransform {
		/// <summary> Class reference for the <see cref="TElXMLBinaryDecryptionTransform"/> type. </summary>
		public static TElXMLBinaryDecryptionTransform BinaryDecryptionTransformHolder;
	}
}
