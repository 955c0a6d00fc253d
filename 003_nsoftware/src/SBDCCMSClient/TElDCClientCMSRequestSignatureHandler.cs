/*
 * Builds the detached CMS (PKCS#7) signature over a hash that the server handler later verifies.
 * SignHash picks the signing certificate and creates a message whose content is the hash. It sets
 * the digest and fingerprint algorithms and the signing time, then raises OnBeforeSign. If the
 * signer is still unsigned after that, it signs, raises OnAfterSign, and returns the saved message
 * bytes. Failures throw EElDCSigningError.
 */
using System.Collections.Generic;
using System;

using System.IO;
using System.Collections.Generic;
using System;
using SBStringList;
using SBDCSec;
using SBCMS;
using SBDateUtils;
using SBUtils;
using SBDumper;
using SBConstants;
using SBStreams;
using SBStrUtils;
using SBX509;

namespace SBDCCMSClient
{
	public class TElDCClientCMSRequestSignatureHandler : TElDCClientRequestSignatureHandler
	{
		protected internal TSBDCBeforeCMSSignEvent FOnBeforeSign;

		protected internal TSBDCAfterCMSSignEvent FOnAfterSign;
		public TElDCClientCMSRequestSignatureHandler() : base() { }

		public override byte[] SignHash(byte[] Hash, TElDCParameters Pars, TElStringList SigParams)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMSClient", "TElDCClientCMSRequestSignatureHandler", "SignHash", "Hash:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMSClient", "TElDCClientCMSRequestSignatureHandler", "SignHash", Hash, 0, Hash != null ? Hash.Length : 0);
			}

			// A null storage produces the same error as a storage that holds no key.
			if (Pars.SecurityParameters.CertStorage == null)
				throw new EElDCSigningError("No signing certificate found");

			TElSignedCMSMessage pkcs7sig;
			TElX509Certificate signingCert = null;

			// The first certificate that has a private key wins. For example, with storage [A
			// without a key, B with a key, C with a key], B is chosen.
			for (int i = 0; i <= Pars.SecurityParameters.CertStorage.Count - 1; i++)
			{
				if (Pars.SecurityParameters.CertStorage[i].PrivateKeyExists)
				{
					signingCert = Pars.SecurityParameters.CertStorage[i];
					break;
				}
			}

			if (signingCert == null)
				throw new EElDCSigningError("No signing certificate found");

			pkcs7sig = new TElSignedCMSMessage();
			byte[] Result = null;
			try
			{
				// The hash bytes become the content. Detached = true keeps that content out of the
				// saved message, and the server supplies the hash separately.
				pkcs7sig.CreateNew(Hash, 0, Hash != null ? Hash.Length : 0);
				pkcs7sig.Detached = true;
				// AddSignature returns an index, and signer is the entry at that index.
				var signer = pkcs7sig[pkcs7sig.AddSignature()];
				signer.DigestAlgorithm = Pars.SecurityParameters.HashAlgorithm;
				signer.FingerprintAlgorithm = Pars.SecurityParameters.HashAlgorithm;
				signer.SigningTime = SBDateUtils.__Global.UTCNow();
				// The handler may change signer attributes, or sign the signer itself. If its
				// State becomes cssSigned, the built-in Sign call is skipped.
				if (FOnBeforeSign != null)
					FOnBeforeSign(this, signer);
				if (signer.State != TSBCMSSignatureState.cssSigned)
					signer.Sign(signingCert, Pars.SecurityParameters.CertStorage);
				if (FOnAfterSign != null)
					FOnAfterSign(this, signer);
				var tmpStream = new MemoryStream();
				try
				{
					pkcs7sig.Save(tmpStream);
					// Result is sized to the saved stream's length, and the stream is rewound
					// before the bytes are copied out.
					Result = new byte[(int)SBStreams.__Global.StreamSize(tmpStream)];
					tmpStream.Position = 0;
					tmpStream.Read(Result, 0, Result != null ? Result.Length : 0);
				}
				finally
				{
					object tmpObject = tmpStream;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					tmpStream = (MemoryStream)tmpObject;
				}
			}
			finally
			{
				object tmpObject = pkcs7sig;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				pkcs7sig = (TElSignedCMSMessage)tmpObject;
			}

			// Result outlives the freed message and stream, so it can still be dumped here.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMSClient", "TElDCClientCMSRequestSignatureHandler", "SignHash", "Result:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMSClient", "TElDCClientCMSRequestSignatureHandler", "SignHash", Result, 0, Result != null ? Result.Length : 0);
			}
			return Result;
		}

		public override string GetName()
		{
			string Result = "pkcs7";
			return Result;
		}

		public event TSBDCBeforeCMSSignEvent OnBeforeSign
		{
			add { FOnBeforeSign = Delegate.Combine(FOnBeforeSign, value) as TSBDCBeforeCMSSignEvent; }
			remove { FOnBeforeSign = Delegate.Remove(FOnBeforeSign, value) as TSBDCBeforeCMSSignEvent; }
		}

		public event TSBDCAfterCMSSignEvent OnAfterSign
		{
			add { FOnAfterSign = Delegate.Combine(FOnAfterSign, value) as TSBDCAfterCMSSignEvent; }
			remove { FOnAfterSign = Delegate.Remove(FOnAfterSign, value) as TSBDCAfterCMSSignEvent; }
		}
	}
}
