/*
 * Adapts SRP key exchange to the TElPublicKeyCrypto model. It supports neither encryption nor
 * signing, and serves only the key-exchange values held in the SRP context of its key material.
 * GetClientKeyParam, GetServerKeyParam and GetServerKey each run an SBSRP step on that shared
 * context and return one of its big-integer fields as bytes. MatchesTrustedPrime checks a modulus
 * against the fixed prime tables by length. The nested MetaClass handles support queries and
 * creation.
 */
#pragma warning disable

using System;

using SBBufferUtils;
using SBSRP;
using SBTypes;

namespace SBPublicKeyCrypto
{

[PopulateAsyncMethods(true)]
public partial class TElSRPPublicKeyCrypto: TElPublicKeyCrypto
{
	/// <summary>
	/// The only algorithm id SupportsAlgorithm accepts; OID lookups always fail.
	/// </summary>
	private const int AlgorithmSRP = 29704;

	protected internal static bool IsAlgorithmSupported(int Alg)
	{
		return SupportsAlgorithm(MetaClass.Instance, Alg);
	}

	protected internal static bool IsAlgorithmSupported(byte[] OID)
	{
		return SupportsAlgorithm(MetaClass.Instance, OID);
	}

	protected internal static string GetName()
	{
		return GetDisplayName(MetaClass.Instance);
	}

	protected internal static string GetDescription()
	{
		return GetLongDescription(MetaClass.Instance);
	}

	protected internal override bool GetSupportsEncryption()
	{
		bool result;
		result = false;
		return result;
	}

	protected internal override bool GetSupportsSigning()
	{
		bool result;
		result = false;
		return result;
	}

	/// <summary>
	/// Does nothing while busy. Only TElSRPKeyMaterial is accepted, since the key methods below
	/// read its SRP context.
	/// </summary>
	protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
	{
		if (FBusy)
			return;
		if (!(Material is TElSRPKeyMaterial))
			throw new EElPublicKeyCryptoError("Bad key material");
		FKeyMaterial = Material;
	}

	public TElSRPPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider): base(CryptoProvider)
	{
	}
	
	/// <summary>
	/// The OID and Alg arguments of these constructors are not checked or used; they only choose
	/// which base constructor runs.
	/// </summary>
	public TElSRPPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null): this(CryptoProvider) {}
	
	public TElSRPPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null): this(CryptoProvider) {}

	public TElSRPPublicKeyCrypto(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider) {}

	public TElSRPPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider) {}

	public TElSRPPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
	{
	}

	/// <summary>
	/// Computes the server-side TLS key on the key material's SRP context and returns its S field
	/// as bytes.
	/// </summary>
	public void GetServerKey(ref byte[] PMS)
	{
		TElSRPKeyMaterial SRPKeyMaterial = FKeyMaterial as TElSRPKeyMaterial;
		SBSRP.__Global.SrpPrepareServerKeyTLS(ref SRPKeyMaterial.FSRPContext);
		PMS = SBSRP.__Global.SrpLIntToBytesImplicit(SRPKeyMaterial.FSRPContext.S);
	}
	
	/// <summary>
	/// Derives X from the user name, password and the context's salt, writing it into the shared
	/// context before the client key step runs on that context. It returns A as bytes.
	/// </summary>
	public void GetClientKeyParam(string UserName, string UserPassword, ref byte[] EncPMS)
	{
		TElSRPKeyMaterial SRPKeyMaterial = FKeyMaterial as TElSRPKeyMaterial;
		SBSRP.__Global.SrpPrepareClientX(UserName, UserPassword, SRPKeyMaterial.FSRPContext.Salt, ref SRPKeyMaterial.FSRPContext.X);
		SBSRP.__Global.SrpPrepareClientKeyTLS(ref SRPKeyMaterial.FSRPContext);
		EncPMS = SBSRP.__Global.SrpLIntToBytesImplicit(SRPKeyMaterial.FSRPContext.A);
	}
	
	/// <summary>
	/// Has the key material prepare the server parameters, then returns B from the same context as
	/// bytes.
	/// </summary>
	public void GetServerKeyParam(ref byte[] EncPMS)
	{
		TElSRPKeyMaterial SRPKeyMaterial = FKeyMaterial as TElSRPKeyMaterial;
		SRPKeyMaterial.PrepareServerKeyParam();
		EncPMS = SBSRP.__Global.SrpLIntToBytesImplicit(SRPKeyMaterial.FSRPContext.B);
	}
	
	public static bool IsTrustedPrime(byte[] N)
	{
		return MatchesTrustedPrime(MetaClass.Instance, N);
	}

	public override TElPublicKeyCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}

	protected internal static bool SupportsAlgorithm(TElPublicKeyCrypto.MetaClass @this, int Alg)
	{
		bool result;
		result = Alg == AlgorithmSRP;
		return result;
	}

	protected internal static bool SupportsAlgorithm(TElPublicKeyCrypto.MetaClass @this, byte[] OID)
	{
		bool result;
		result = false;
		return result;
	}

	protected internal static string GetDisplayName(TElPublicKeyCrypto.MetaClass @this)
	{
		string result;
		result = "SRP";
		return result;
	}

	protected internal static string GetLongDescription(TElPublicKeyCrypto.MetaClass @this)
	{
		string result;
		result = "Implements base SRP key exchange functionality";
		return result;
	}

	/// <summary>
	/// Accepts N only when its byte length matches one table size and its bytes equal that table.
	/// Example: 256 bytes are compared only with TSRPPrimes_2048, and 200 bytes match nothing. A
	/// null N counts as length 0 and is rejected.
	/// </summary>
	public static bool MatchesTrustedPrime(MetaClass @this, byte[] N)
	{
		bool result;
		int len = N == null ? 0 : N.Length;
		result = (len == 128 && SBBufferUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_1024, N)) || 
			(len == 192 && SBBufferUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_1536, N)) || 
			(len == 256 && SBBufferUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_2048, N)) || 
			(len == 384 && SBBufferUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_3072, N)) || 
			(len == 512 && SBBufferUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_4096, N)) || 
			(len == 768 && SBBufferUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_6144, N)) || 
			(len == 1024 && SBBufferUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_8192, N));
		return result;
	}

	/// <summary>
	/// Singleton metaclass; it adds IsTrustedPrime, which forwards to MatchesTrustedPrime.
	/// </summary>
	public class MetaClass : TElPublicKeyCrypto.MetaClass
	{
		public static readonly MetaClass Instance = new MetaClass();

		protected internal MetaClass()
		{
		}

		public override global::System.Type ActualType()
		{
			return typeof(TElSRPPublicKeyCrypto);
		}

		protected internal override bool IsAlgorithmSupported(int Alg)
		{
			return TElSRPPublicKeyCrypto.SupportsAlgorithm(this, Alg);
		}

		protected internal override bool IsAlgorithmSupported(byte[] OID)
		{
			return TElSRPPublicKeyCrypto.SupportsAlgorithm(this, OID);
		}

		protected internal override string GetName()
		{
			return TElSRPPublicKeyCrypto.GetDisplayName(this);
		}

		protected internal override string GetDescription()
		{
			return TElSRPPublicKeyCrypto.GetLongDescription(this);
		}

		public override object Create(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElSRPPublicKeyCrypto(CryptoProvider);
		}

		public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElSRPPublicKeyCrypto(OID, CryptoProvider);
		}

		public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElSRPPublicKeyCrypto(Alg, CryptoProvider);
		}

		public override object Create(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElSRPPublicKeyCrypto(OID, Manager, CryptoProvider);
		}

		public override object Create(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElSRPPublicKeyCrypto(Alg, Manager, CryptoProvider);
		}

		public override object Create(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return new TElSRPPublicKeyCrypto(Manager, CryptoProvider);
		}

		public override object Create()
		{
			return new TElSRPPublicKeyCrypto();
		}

		public virtual bool IsTrustedPrime(byte[] N)
		{
			return TElSRPPublicKeyCrypto.MatchesTrustedPrime(this, N);
		}
	}
}
} // namespace SBPublicKeyCrypto
