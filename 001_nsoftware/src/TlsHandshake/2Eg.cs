/*
 * Declares data structs that pair raw native pointers with managed strings, a certificate store
 * contract, key and signature interfaces that expose BigNumber values, a buffered writer contract
 * and two enums. The types link through return values: ICertificateStore.ExportPrivateKey returns
 * AsymmetricKey, which every private or session key interface here extends, and ExportPublicKey
 * returns CertificateResult, which IEcPublicKey extends. There are no method bodies here, so
 * nothing in this code fixes shared state or a call order.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using System.Threading;
using IPWorksSysInt;
using Common;
namespace TlsHandshake
{
	//Managed structures

    internal struct NativeEntry{
		/// <summary>
		/// A raw pointer held next to managed copies of text; nothing in this struct ties the
		/// pointer's lifetime to the strings.
		/// </summary>
		public IntPtr Pointer;
		public string Name;
		public string Value;
		/// <summary>
		/// A nested struct, so copying a NativeEntry also copies all five pointers by value.
		/// </summary>
		public NativeStringSet Strings;
		public Int32 Code;
	}
	/// <summary>
	/// Five raw pointers with no count field; default(NativeStringSet) has every slot set to
	/// IntPtr.Zero.
	/// </summary>
	internal struct NativeStringSet {
		public IntPtr First;
		public IntPtr Second;
		public IntPtr Third;
		public IntPtr Fourth;
		public IntPtr Fifth;
	}
	/// <summary>
	/// Because it extends IDisposable, every implementer must supply Dispose and can be used in a
	/// using statement. CloseStore is a separate member, so closing the store and disposing the
	/// object are two distinct calls in this contract.
	/// </summary>
	internal interface ICertificateStore : IDisposable
	{
		/// <summary>
		/// Takes four trailing option strings, while CreateCertificateFromTemplate below takes the
		/// same parameters minus the fourth.
		/// </summary>
		void CreateCertificate(string subject, int serialNumber, int validity, int keySize, Certificate2 issuer, ConnectionSettings2 settings, ObjectList extensions, string keyUsage, int flags, string option1, string option2, string option3, string option4);
		/// <summary>
		/// This is the only asynchronous member and the only one that takes a CancellationToken.
		/// </summary>
		Task ImportCertificatesAsync(CertificateManager manager, CancellationToken cancellationToken);
		void RemoveCertificate(string subject);
		/// <summary>
		/// Three lookups return ConnectionSettings2: by thumbprint, by subject plus key bytes, or
		/// by issuer plus serial. The serial is a string there, although CreateCertificate takes
		/// serialNumber as an int.
		/// </summary>
		ConnectionSettings2 FindByThumbprint(string thumbprint);
		ConnectionSettings2 FindByKeyData(string subject, byte[] keyData);
		ConnectionSettings2 FindByIssuerAndSerial(string issuer, string serialNumber);
		byte[] ExportCertificate(string subject);
		Certificate2[] GetCertificateChain(string subject);
		IntPtr GetHandle();
		int GetKeySize();
		string GetCertificateProperty(string subject);
		bool HasPrivateKey(string subject);
		string GetKeyContainerName(string subject);
		/// <summary>
		/// AsymmetricKey is the base of IEcPrivateKey, ISessionKey, RsaPrivateKeyStruct and
		/// PrivateKey, so callers can test the result against any of them.
		/// </summary>
		AsymmetricKey ExportPrivateKey(string subject);
		string GetPublicKeyPem(string subject, byte[] keyData);
		/// <summary>
		/// CertificateResult is extended by IEcPublicKey, so an IEcPublicKey can be returned here.
		/// </summary>
		CertificateResult ExportPublicKey(string subject, byte[] keyData);
		void ImportPrivateKey(byte[] keyData, string password, string subject, int flags);
		void CreateCertificateFromTemplate(string subject, int serialNumber, int validity, int keySize, Certificate2 issuer, ConnectionSettings2 settings, ObjectList extensions, string keyUsage, int flags, string option1, string option2, string option3);
		void Open(int storeType, byte[] store, string password);
		void CloseStore();
		void SetHandle(IntPtr handle);
		string CreateCertificateRequest(byte[] keyData, int keySize, int flags, int hashType, string subject);
		/// <summary>
		/// Hashtable is the non-generic collection, so its keys and values come back as object and
		/// need casts.
		/// </summary>
		Hashtable CreateHashtable();
	}
	internal interface HandshakeBase
	{
		/// <summary>
		/// Code that holds only this interface can fetch a CancellationToken to pass to the async
		/// calls declared in this namespace.
		/// </summary>
		CancellationToken GetCancellationToken();
	}
	internal interface IChainHandler
	{
		/// <summary>
		/// Both lists are mutable List instances, so any change the handler makes to them is seen
		/// by the caller.
		/// </summary>
		Task HandleChainAsync(Certificate2 certificate, Certificate2 issuer, string hostName, string status, System.Collections.Generic.List<string> names, byte[] data, System.Collections.Generic.List<byte[]> chain, CancellationToken cancellationToken);
	}
	/// <summary>
	/// Implementers must also supply GetEncoded from IConnectionHandler and GetCurve from
	/// ICurveKey.
	/// </summary>
	internal interface IEcPrivateKey : AsymmetricKey, IConnectionHandler, ICurveKey
	{
		BigNumber GetPrivateValue();
	}
	internal interface IBufferedWriter
	{
		void SetAutoFlush(bool value);
		/// <summary>
		/// WriteThrough is synchronous, while WriteBufferedAsync returns a Task that the caller
		/// must await.
		/// </summary>
		void WriteThrough(byte[] buffer,int offset,int count);
		Task WriteBufferedAsync(byte[] buffer,int offset,int count);
		void WriteSingleByte(int value);
		void FinishWrite();
		Task FlushBufferedAsync();
		void EndStream();
		/// <summary>
		/// Marks are keyed by a string name. RewindToMark returns a bool the caller can check,
		/// while RestorePosition returns nothing.
		/// </summary>
		void SetMark(string name);
		bool RewindToMark(string name);
		void RestorePosition();
		bool IsForwardOnly();
	}
	
	/// <summary>
	/// CBC is pinned to 1 and the rest count up, so ECB is 2 and XTS is 7. Zero has no name, so
	/// default(BlockCipherMode) matches no member.
	/// </summary>
	public enum BlockCipherMode {CBC = 1,ECB,OFB,CFB,CTS,CTR, XTS}
	
	/// <summary>
	/// Its GetValue has the same signature as PrivateKey.GetValue, so a class implementing both
	/// needs only one such method.
	/// </summary>
	internal interface ISessionKey : ISessionProvider, AsymmetricKey, IConnectionHandler
	{
		BigNumber GetValue();
	}
	internal interface SessionState
	{
		BigNumber GetValueA();
		BigNumber GetValueB();
		BigNumber GetValueC();
	}
	
	/// <summary>
	/// ICurveKey and IConnectionHandler are mixed into the key interfaces here, so every key type
	/// that extends them must supply GetCurve or GetEncoded.
	/// </summary>
	internal interface ICurveKey {EcCurve GetCurve();}
	internal interface IConnectionHandler { byte[] GetEncoded();}
	internal interface IEcPublicKey : CertificateResult, IConnectionHandler, ICurveKey
	{
		EcPointCoords GetPoint();
	}
	/// <summary>
	/// GenerateKey and GetKey return AlgorithmParameters, the same type LoadKey accepts, so a key
	/// read out of one engine can be loaded into another.
	/// </summary>
	internal interface EdDsaEngine
	{
		void LoadKey(AlgorithmParameters parameters);
		void ResetKey();
		AlgorithmParameters GetKey();
		AlgorithmParameters GenerateKey(int keySize);
		void SetKeySize(int keySize);
		byte[] EncryptData(byte[] data);
		bool VerifySignature(byte[] data, byte[] signature);
		/// <summary>
		/// SignData and VerifySignatureWithPadding take the same bool and context arguments, while
		/// VerifySignature takes neither.
		/// </summary>
		byte[] SignData(byte[] data,bool flag,byte[] context);
		bool VerifySignatureWithPadding(byte[] data,byte[] signature,bool flag,byte[] context);
		byte[] EncryptPadded(AlgorithmParameters parameters,int mode,byte[] data,byte[] label,byte[] seed);
		byte[] EncryptOaep(AlgorithmParameters parameters,string hashAlgorithm,byte[] data,byte[] label,byte[] seed,byte[] mask,byte[] output);
	}
	/// <summary>
	/// GetPart1 to GetPart6 sit on top of the GetValue inherited from PrivateKey, so an implementer
	/// exposes seven BigNumber values in all.
	/// </summary>
	internal interface RsaPrivateKeyStruct : PrivateKey, AsymmetricKey, IConnectionHandler, IKeyProvider
	{
		BigNumber GetPart1();
		BigNumber GetPart2();
		BigNumber GetPart3();
		BigNumber GetPart4();
		BigNumber GetPart5();
		BigNumber GetPart6();
	}
	internal interface PrivateKey : AsymmetricKey, IConnectionHandler, IKeyProvider
	{
		BigNumber GetValue();
	}
	/// <summary>
	/// This interface is public, unlike the key interfaces above, so types outside this assembly
	/// can implement it.
	/// </summary>
	public interface CngAlgorithmBase
	{
		void ImportParameters(System.Security.Cryptography.DSAParameters parameters);
		void ResetState();
		/// <summary>
		/// DSAParameters is a struct, so each returned value is a separate copy, though its
		/// byte-array fields still refer to the arrays the implementer holds.
		/// </summary>
		System.Security.Cryptography.DSAParameters GetCachedParameters();
		System.Security.Cryptography.DSAParameters ExportParameters(int keySize);
		byte[] SignHash(byte[] hash,string hashAlgorithm,int keySize);
		bool VerifySignature(byte[] hash,byte[] signature,string hashAlgorithm);
	}
	
	/// <summary>
	///   The type of message buttons to display.
	/// </summary>
	public enum MessageButtons { 
	  /// <summary>
	  /// These take default numbering, so OK is 0 and RetryCancel is 5, which makes
	  /// default(MessageButtons) equal to OK.
	  /// </summary>
	  OK, OKCancel, AbortRetryIgnore, YesNoCancel, YesNo, RetryCancel
	}
}
