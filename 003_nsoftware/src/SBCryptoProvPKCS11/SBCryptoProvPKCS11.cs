/*
 * Declares PKCS#11 provider types: an internal bool-returning predicate over PKCS#11 objects, an
 * event that exposes attribute lists, and enums for context operations, context types and object
 * operations.
 */
using System;
using System.Security.Cryptography;

namespace SBCryptoProvPKCS11
{
	internal delegate bool TSBPKCS11ConditionalListFunc(object Sender, SBPKCS11Base.TElPKCS11Object Obj, byte[] ObjType, SBPKCS11Base.TElPKCS11Object AssociatedWithObj, System.Object Data, SBCryptoProv.TElCPParameters Pars);

	/// <summary>
	/// Receives the key, the object operation and separate public and private attribute lists,
	/// which the handler can inspect or change before use.
	/// </summary>
	public delegate void TSBPKCS11CryptoProviderAttributesPreparedEvent(object Sender, SBCryptoProv.TElCustomCryptoKey CryptoKey, TSBPKCS11CryptoObjectOperation Operation, SBPKCS11Base.TElPKCS11AttributeList PubSet, SBPKCS11Base.TElPKCS11AttributeList PrivSet);

	public enum TSBPKCS11CryptoContextOperation
	{
		ccoUndefined = 0,
		ccoEncrypt = 1,
		ccoDecrypt = 2,
		ccoSign = 3,
		ccoVerify = 4,
		ccoSignDetached = 5,
		ccoVerifyDetached = 6,
		ccoHash = 7
	}

	public enum TSBPKCS11CryptoContextType
	{
		cctUndefined = 0,
		cctSymCrypto = 1,
		cctPKICrypto = 2,
		cctHash = 3,
		cctHMAC = 4
	}

	/// <summary>
	/// Values 0 to 7: generating keys or key pairs, then creating each kind of object.
	/// </summary>
	public enum TSBPKCS11CryptoObjectOperation
	{
		pcooGenerateKeyPair = 0,
		pcooGenerateKey = 1,
		pcooCreatePublicKey = 2,
		pcooCreatePrivateKey = 3,
		pcooCreateDomainParams = 4,
		pcooCreateSecretKey = 5,
		pcooCreateCertificate = 6,
		pcooCreateData = 7
	}

}
