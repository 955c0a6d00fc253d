/*
 * Holds namespace-level helpers for the built-in public-key provider: enum members re-exported as
 * constants, RSA key-format names, and small routines that keep no state. TrimParam strips leading
 * zero bytes from a parameter, AddAlgorithmPrefix wraps a hash and its OID in a DER DigestInfo
 * structure, IsConsistentMGF checks that a mask-generation value is paired with a matching hash
 * value, and AlgorithmPrefixNeeded always answers true.
 */
namespace SBCryptoProvBuiltInPKI {
public static class __Global {

/// <summary>
/// Each constant mirrors one enum member so callers can name it without the enum type prefix.
/// </summary>
public const TSBBuiltInPublicKeyOperation pkoEncrypt = TSBBuiltInPublicKeyOperation.pkoEncrypt;
public const TSBBuiltInPublicKeyOperation pkoDecrypt = TSBBuiltInPublicKeyOperation.pkoDecrypt;
public const TSBBuiltInPublicKeyOperation pkoSign = TSBBuiltInPublicKeyOperation.pkoSign;
public const TSBBuiltInPublicKeyOperation pkoSignDetached = TSBBuiltInPublicKeyOperation.pkoSignDetached;
public const TSBBuiltInPublicKeyOperation pkoVerify = TSBBuiltInPublicKeyOperation.pkoVerify;
public const TSBBuiltInPublicKeyOperation pkoVerifyDetached = TSBBuiltInPublicKeyOperation.pkoVerifyDetached;
public const TSBBuiltInRSAPublicKeyCryptoType rsapktPKCS1 = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
public const TSBBuiltInRSAPublicKeyCryptoType rsapktOAEP = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
public const TSBBuiltInRSAPublicKeyCryptoType rsapktPSS = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
public const TSBBuiltInRSAPublicKeyCryptoType rsapktSSL3 = TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
public const TSBBuiltInRSACryptoKeyFormat rsaPKCS1 = TSBBuiltInRSACryptoKeyFormat.rsaPKCS1;
public const TSBBuiltInRSACryptoKeyFormat rsaOAEP = TSBBuiltInRSACryptoKeyFormat.rsaOAEP;
public const TSBBuiltInRSACryptoKeyFormat rsaPSS = TSBBuiltInRSACryptoKeyFormat.rsaPSS;
public const TSBMLDSASecretKeyFormat mdskfPlain = TSBMLDSASecretKeyFormat.mdskfPlain;
public const TSBMLDSASecretKeyFormat mdskfSeed = TSBMLDSASecretKeyFormat.mdskfSeed;
public const TSBMLDSASecretKeyFormat mdskfExpandedKey = TSBMLDSASecretKeyFormat.mdskfExpandedKey;
public const TSBMLDSASecretKeyFormat mdskfBoth = TSBMLDSASecretKeyFormat.mdskfBoth;
public const TSBMLKEMSecretKeyFormat mkskfPlain = TSBMLKEMSecretKeyFormat.mkskfPlain;
public const TSBMLKEMSecretKeyFormat mkskfSeed = TSBMLKEMSecretKeyFormat.mkskfSeed;
public const TSBMLKEMSecretKeyFormat mkskfExpandedKey = TSBMLKEMSecretKeyFormat.mkskfExpandedKey;
public const TSBMLKEMSecretKeyFormat mkskfBoth = TSBMLKEMSecretKeyFormat.mkskfBoth;

/// <summary>
/// Byte-string values naming the RSA key formats, used as key property values.
/// </summary>
internal static readonly SBConstants.TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_PKCS1 = (SBConstants.TByteArrayConst)"pkcs#1";
internal static readonly SBConstants.TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_OAEP = (SBConstants.TByteArrayConst)"oaep";
internal static readonly SBConstants.TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_PSS = (SBConstants.TByteArrayConst)"pss";



#region Dependencies

/// <summary>
/// Skips leading zero bytes and copies the rest, so an all-zero or empty input comes back as the
/// single byte {0} rather than an empty array. Example: {0,0,5,7} gives {5,7}, and {0,0} gives {0}.
/// </summary>
internal static byte[] TrimParam(byte[] Par) {
	int i = 0;
	while(Par != null && i < ((Par != null) ? Par.Length : 0) && Par[i] == 0) {
		i++;
	}
	byte[] RetVal = SBBufferUtils.__Global.CloneArray(Par, i);
	if(((RetVal != null) ? RetVal.Length : 0) == 0) {
		SBUtils.__Global.SetLength(ref RetVal, 1);
		RetVal[0] = 0;
	}
	return RetVal;
}

#endregion


#region Dependencies

/// <summary>
/// MGFAlg 513 is accepted with any HashAlg; each other listed MGF value passes only when paired
/// with its one HashAlg value, and any unlisted pair returns false.
/// </summary>
internal static bool IsConsistentMGF(int MGFAlg, int HashAlg) {
	bool RetVal = MGFAlg == 513 || MGFAlg == 514 && HashAlg == 28929 || MGFAlg == 515 && HashAlg == 28935 || MGFAlg == 516 && HashAlg == 28932 || MGFAlg == 517 && HashAlg == 28933 || MGFAlg == 518 && HashAlg == 28934 || MGFAlg == 519 && HashAlg == 28937 || MGFAlg == 520 && HashAlg == 28941;
	return RetVal;
}


#endregion


#region Dependencies

/// <summary>
/// Thin wrapper that hands the conversion to LIntToPointer, passing Arr by reference so the callee
/// can replace the array.
/// </summary>
internal static void LIntToByteArray(SBMath.TLInt V, ref byte[] Arr) {
	SBMath.__Global.LIntToPointer(V, ref Arr);
}


#endregion


#region Dependencies

/// <summary>
/// Builds the DER DigestInfo SEQUENCE { SEQUENCE { OID, NULL }, OCTET STRING hash } from the inside
/// out, writing each length as a single byte. Example: a 9-byte OID gives an 11-byte OID element
/// plus 2 bytes of NULL, wrapped to 15; a 32-byte hash adds 34 bytes, making 49, and the outer
/// header brings the result to 51 bytes.
/// </summary>
internal static byte[] AddAlgorithmPrefix(byte[] Hash, byte[] HashFuncOID) {
	//ASN without parameters
	byte[] RetVal = SBUtils.__Global.BytesOfString((string)("\x0006" + new string((char)(int)(HashFuncOID != null ? HashFuncOID.Length : 0), 1)));
	RetVal = SBBufferUtils.__Global.SBConcatArrays(RetVal, HashFuncOID);
	//plus ASN null
	RetVal = SBBufferUtils.__Global.SBConcatArrays(RetVal, SBUtils.__Global.BytesOfString((string)("\x0005\x0000")));

	//Enclosing sequence
	RetVal = SBBufferUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString((string)("\x0030" + new string((char)(int)(RetVal != null ? RetVal.Length : 0), 1))), RetVal);
	RetVal = SBBufferUtils.__Global.SBConcatArrays(RetVal, SBBufferUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString((string)("\x0004" + new string((char)(int)(Hash != null ? Hash.Length : 0), 1))), Hash));

	//Enclosing sequence
	RetVal = SBBufferUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString((string)("\x0030" + new string((char)(int)(RetVal != null ? RetVal.Length : 0), 1))), RetVal);
	return RetVal;
}


#endregion


#region Dependencies

/// <summary>
/// Returns a constant true; no input affects the answer.
/// </summary>
internal static bool AlgorithmPrefixNeeded() {
	bool RetVal = true;
	return RetVal;
}


#endregion

}

}
