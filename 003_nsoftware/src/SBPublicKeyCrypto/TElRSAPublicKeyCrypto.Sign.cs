// Written from its callers (the X.509 certificate, CRL and request signing, SBPKCS10's SignDetached): the RSA
// public-key crypto's signing is absent. As its verification (TElRSAPublicKeyCrypto.cs) and the first-commit sibling
// TElECDSAPublicKeyCrypto: the provider's SignInit/SignUpdate/SignFinal with the PKCS#1 v1.5 context properties (the
// hash from the signature OID or HashAlgorithm, the DigestInfo prefix, InputIsHash); the signature goes to the output
// at SignFinal.
namespace SBPublicKeyCrypto
{
	public partial class TElRSAPublicKeyCrypto
	{
		protected internal byte[] FSpool;

		protected internal override void SignInit(bool Detached)
		{
			if (!(FKeyMaterial is TElRSAKeyMaterial) || !FKeyMaterial.SecretKey)
				throw new EElPublicKeyCryptoError("Bad key material");
			SBUtils.__Global.SetLength(ref FSpool, 0);

			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoSignDetached, RsaAlgorithm, Params).SignInit(RsaAlgorithm,
					FKeyMaterial.FCryptoKey, Detached, Params, null, null);
			}
			finally
			{
				object paramsObj = Params;
				SBUtils.__Global.FreeAndNil(ref paramsObj);
			}
		}

		/// <summary>The data goes to the provider's hash; a detached PKCS#1 signature has no output before SignFinal.</summary>
		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] Out = null;
			int OutSize = 0;
			FContext.CryptoProvider.SignUpdate(FContext, Buffer, Index, Size, ref Out, 0, ref OutSize, null, null, null);
		}

		/// <summary>Two passes as in TElECDSAPublicKeyCrypto: the size first, then the signature into the spool.</summary>
		protected internal override void SignFinal()
		{
			byte[] sig = null;
			int sigSize = 0;
			SBCryptoProv.TElCustomCryptoProvider cp = FContext.CryptoProvider;
			cp.SignFinal(FContext, ref sig, 0, ref sigSize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, sigSize);
			cp.SignFinal(FContext, ref FSpool, 0, ref sigSize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, sigSize);
			WriteToOutput(FSpool, 0, sigSize);
			cp.ReleaseCryptoContext(ref FContext);
		}
	
		/// <summary>A detached PKCS#1 signature is as long as the modulus; detached verification writes nothing; the other operations are not written.</summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if (Operation == TSBPublicKeyOperation.pkoSignDetached)
			{
				if (!(FKeyMaterial is TElRSAKeyMaterial) || !FKeyMaterial.SecretKey)
					throw new EElPublicKeyCryptoError("Bad key material");
				return (FKeyMaterial.Bits + 7) >> 3;
			}
			if (Operation == TSBPublicKeyOperation.pkoVerifyDetached)
				return 0;
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
	}
}
