/*
 * Checks a PKCS#1 RSA signature made over an already computed hash, then has the host application
 * judge the signer's certificate. ValidateSignature reads hex-encoded certificates from the
 * SigParams name/value list and falls back to the OnCertificateNeeded event when no signing
 * certificate loads. It verifies the signature with that certificate's key, and only after a
 * successful check passes the certificate and the other collected certificates to
 * OnCertificateValidate. Every failure is reported by throwing EElDCServerError; success simply
 * returns.
 */
using System;

using SBX509;
using SBCustomCertStorage;
using SBPublicKeyCrypto;
using SBStringList;
using SBDumper;

namespace SBDCServer
{
	public class TElDCServerPKCS1RequestSignatureHandler : TElDCServerRequestSignatureHandler
	{
		// pkcs1 signature

		protected internal TSBDCServerCertificateValidateEvent FOnCertificateValidate;
		protected internal TSBDCServerCertificateNeededEvent FOnCertificateNeeded;

		/// <summary>
		/// Without a subscriber the certificate comes back null and FreeOnFinish false, which makes
		/// ValidateSignature raise its not-found error. A subscriber that sets FreeOnFinish to
		/// false keeps ownership of the certificate it supplies, since ValidateSignature then does
		/// not free it.
		/// </summary>
		protected internal void DoCertificateNeeded(ref TElX509Certificate Cert, ref bool FreeOnFinish)
		{
			if (FOnCertificateNeeded != null)
				FOnCertificateNeeded(this, null, ref Cert, ref FreeOnFinish);
			else
			{
				Cert = null;
				FreeOnFinish = false;
			}
		}

		/// <summary>
		/// The result starts false and only a subscriber can change it, so with no
		/// OnCertificateValidate handler attached every signature, even a correct one, ends in the
		/// not-valid error.
		/// </summary>
		protected internal bool DoCertificateValidate(TElX509Certificate SigningCert, TElMemoryCertStorage OtherCerts)
		{
			bool result = false;
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, SigningCert, OtherCerts, ref result);

			return result;
		}



		public override void ValidateSignature(byte[] Signature, byte[] Hash, int HashAlgorithm, TElStringList SigParams)
		{
			int i;

			// Dumping the inputs happens only when a dumper exists and its level is not ddlNone;
			// SigParams entries are written one by one after their count.
			if ((TElDumper.Dumper() != null) && (TElDumper.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				TElDumper.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", "Signature:", Signature, 0, Signature == null ? 0 : Signature.Length);
				TElDumper.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", "Hash:", Hash, 0, Hash == null ? 0 : Hash.Length);
				TElDumper.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", "HashAlgorithm: " + SBStrUtils.__Global.IntToStr(HashAlgorithm));
				if (SigParams != null)
				{
					TElDumper.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", "SigParams: " + SBStrUtils.__Global.IntToStr(SigParams.Count));
					for (i = 0; i <= SigParams.Count-1; i++)
					{
						TElDumper.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerPKCS1RequestSignatureHandler", "ValidateSignature", SigParams[i]);
					}
				}
			}

			TElX509Certificate SigningCert = null;
			// True means this method frees the signing certificate at the end; only
			// DoCertificateNeeded can set it to false.
			bool FreeCert = true;
			TElMemoryCertStorage OtherCerts = new TElMemoryCertStorage(null);
			TElX509Certificate OtherCert = new TElX509Certificate(null);
			try
			{
				for (i = 0; i <= SigParams.Count-1; i++)
				{
					// Only the first SigningCertificate entry that loads is kept: a value that
					// fails to parse is freed back to null, so a later SigningCertificate entry
					// still gets a try.
					if (SBStrUtils.__Global.StringEquals(SigParams.Name(i), "SigningCertificate") && SigningCert == null)
					{
						byte[] Data = SBEncoding.__Global.Base16DecodeString(SigParams.Value(i));
						SigningCert = new TElX509Certificate(null);
						try
						{
							SigningCert.LoadFromBuffer((byte[])(Data), 0, Data == null ? 0 : Data.Length);
						}
						catch
						{
							SBUtils.__Global.FreeAndNil(ref SigningCert);
						}
					}
					else if (SBStrUtils.__Global.StringEquals(SigParams.Name(i), "OtherCertificate"))
					{
						// Each OtherCertificate value is loaded into the same OtherCert object and
						// then added to the storage; a value that fails to load or add is skipped
						// without an error.
						byte[] Data = SBEncoding.__Global.Base16DecodeString(SigParams.Value(i));
						try
						{
							OtherCert.LoadFromBuffer((byte[])(Data), 0, Data == null ? 0 : Data.Length);
							OtherCerts.Add(OtherCert, true);
						}
						catch
						{
						}
					}
				}

				if (SigningCert == null)
					DoCertificateNeeded(ref SigningCert, ref FreeCert);

				if (SigningCert == null)
					throw new EElDCServerError("Originator's certificate not found");

				// create a PKCS#1 verifier
				TElRSAPublicKeyCrypto io = new TElRSAPublicKeyCrypto();
				try
				{
					// InputIsHash tells the verifier the Hash bytes are already the digest, so
					// HashAlgorithm must name the algorithm that produced them.
					io.InputIsHash = true;
					io.HashAlgorithm = HashAlgorithm;
					io.KeyMaterial = SigningCert.KeyMaterial;
					TSBPublicKeyVerificationResult Check = io.VerifyDetached((byte[])(Hash), 0, Hash == null ? 0 : Hash.Length, (byte[])(Signature), 0, Signature == null ? 0 : Signature.Length);

					if (Check != TSBPublicKeyVerificationResult.pkvrSuccess)
					{
						throw new EElDCServerError("Invalid originator's signature");
					}

					// Certificate validation runs after the signature check, so the validate
					// handler only ever sees certificates whose key matched the signature.
					if (!DoCertificateValidate(SigningCert, OtherCerts))
					{
						throw new EElDCServerError("Originator's certificate is not valid");
					}
				}
				finally
				{
					SBUtils.__Global.FreeAndNil(ref io);
				}
			}
			finally
			{
				// The temporary storage and loader object are always freed here; the signing
				// certificate only when FreeCert is still true.
				SBUtils.__Global.FreeAndNil(ref OtherCerts);
				SBUtils.__Global.FreeAndNil(ref OtherCert);
				if (FreeCert)
				{
					SBUtils.__Global.FreeAndNil(ref SigningCert);
				}
			}
		}

		public override string GetName()
		{
			string result = "pkcs1";
			return result;
		}

		public event TSBDCServerCertificateValidateEvent OnCertificateValidate
		{
			add
			{
				FOnCertificateValidate = (TSBDCServerCertificateValidateEvent)(System.Delegate.Combine(FOnCertificateValidate, value));
			}
			remove
			{
				FOnCertificateValidate = (TSBDCServerCertificateValidateEvent)(System.Delegate.Remove(FOnCertificateValidate, value));
			}
		}

		public event TSBDCServerCertificateNeededEvent OnCertificateNeeded
		{
			add
			{
				FOnCertificateNeeded = (TSBDCServerCertificateNeededEvent)(System.Delegate.Combine(FOnCertificateNeeded, value));
			}
			remove
			{
				FOnCertificateNeeded = (TSBDCServerCertificateNeededEvent)(System.Delegate.Remove(FOnCertificateNeeded, value));
			}
		}

		public TElDCServerPKCS1RequestSignatureHandler()
		{
		}
	}
}
