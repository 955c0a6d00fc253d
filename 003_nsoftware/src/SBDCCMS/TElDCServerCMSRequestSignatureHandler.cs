/*
 * Checks a detached CMS (PKCS#7) signature over a hash on the server side. ValidateSignature
 * treats the signature bytes as the CMS message and the hash bytes as its detached content. It
 * requires exactly one signer and takes that signer's certificate from the message, or asks
 * OnCertificateNeeded for it when the message lacks one. It then verifies the signature and hands
 * the certificate, plus the certificates the message carries, to OnCertificateValidate. Any failed
 * step throws EElDCServerError, so a normal return means the signature was accepted.
 */
using System.Collections.Generic;
using System;

using System.Collections.Generic;
using System;
using SBDCServer;
using SBStringList;
using System.IO;
using SBCMS;
using SBPKICommon;
using SBUtils;
using SBDumper;
using SBConstants;
using SBStrUtils;
using SBCustomCertStorage;
using SBX509;

namespace SBDCCMS
{
	public class TElDCServerCMSRequestSignatureHandler : TElDCServerRequestSignatureHandler
	{
		/// <summary>
		/// Backs the OnCertificateValidate event. When no handler is attached,
		/// DoCertificateValidate returns false and every signature is rejected.
		/// </summary>
		protected internal TSBDCServerCertificateValidateEvent FOnCertificateValidate;

		protected internal TSBDCServerCertificateNeededEvent FOnCertificateNeeded;

		/// <summary>
		/// Forwards to the OnCertificateNeeded handler, passing null as the second argument. With
		/// no handler, Cert comes back null, which makes ValidateSignature throw. FreeOnFinish
		/// tells the caller whether it must free the supplied certificate afterwards.
		/// </summary>
		protected internal void DoCertificateNeeded(ref TElX509Certificate Cert, ref bool FreeOnFinish)
		{
			if (FOnCertificateNeeded != null)
			{
				FOnCertificateNeeded(this, null, ref Cert, ref FreeOnFinish);
			}
			else
			{
				Cert = null;
				FreeOnFinish = false;
			}
		}

		protected internal bool DoCertificateValidate(TElX509Certificate SigningCert, TElMemoryCertStorage OtherCerts)
		{
			// Rejection is the default; a handler has to set Result to true to accept the
			// certificate.
			bool Result = false;
			if (FOnCertificateValidate != null)
			{
				FOnCertificateValidate(this, SigningCert, OtherCerts, ref Result);
			}
			return Result;
		}

		public override void ValidateSignature(byte[] Signature, byte[] Hash, int HashAlgorithm, TElStringList SigParams)
		{
			// Debug dumping happens only when a dumper exists and its level is not ddlNone. A null
			// array is dumped with length 0.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "ValidateSignature", "Signature:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "ValidateSignature", Signature, 0, Signature != null ? Signature.Length : 0);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "ValidateSignature", "Hash:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "ValidateSignature", Hash, 0, Hash != null ? Hash.Length : 0);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "ValidateSignature", "HashAlgorithm: " + SBStrUtils.__Global.IntToStr(HashAlgorithm));
			}
			var pkcs7Sig = new TElSignedCMSMessage();
			try
			{
				MemoryStream tmp1Stream, tmp2Stream;
				// The hash goes into tmp1Stream as the detached content and the signature goes
				// into tmp2Stream as the message. Both positions are reset to 0 so that Open reads
				// each stream from its start.
				tmp1Stream = new MemoryStream();
				try
				{
					tmp2Stream = new MemoryStream();
					try
					{
						tmp1Stream.Write(Hash, 0, Hash != null ? Hash.Length : 0);
						tmp2Stream.Write(Signature, 0, Signature != null ? Signature.Length : 0);
						tmp1Stream.Position = 0;
						tmp2Stream.Position = 0;
						pkcs7Sig.Open(tmp2Stream, tmp1Stream, 0, 0);
						// Zero signers or several signers are both refused.
						if (pkcs7Sig.SignatureCount != 1)
							throw new EElDCServerError("Unsupported signature form");

						var smst = new TElMemoryCertStorage(null);
						try
						{
							TElX509Certificate originatorCert = pkcs7Sig[0].FindSigningCertificate();
							var freeOriginatorCert = false;
							// The certificate supplied by the handler is placed in smst, and smst
							// is set as the message's CertStorage so that Validate can use it.
							if (originatorCert == null)
							{
								DoCertificateNeeded(ref originatorCert, ref freeOriginatorCert);
								if (originatorCert == null)
									throw new EElDCServerError("Originator's certificate was not found");
								smst.Add(originatorCert, true);
								pkcs7Sig.CertStorage = smst;
							}

							try
							{
								// Any result other than csvValid throws before the application's
								// certificate check runs.
								var res = pkcs7Sig[0].Validate();
								if (res != TSBCMSSignatureValidity.csvValid)
									throw new EElDCServerError("Invalid signature");
								var OtherCerts = new TElMemoryCertStorage(null);
								try
								{
									pkcs7Sig.ExtractAllCertificates(OtherCerts);
									// OtherCerts holds every certificate extracted from the
									// message. A false return from the handler rejects the
									// request.
									if (!DoCertificateValidate(originatorCert, OtherCerts))
										throw new EElDCServerError("Failed to validate the originator's certificate");
								}
								finally
								{
									object tmpObject = OtherCerts;
									SBUtils.__Global.FreeAndNil(ref tmpObject);
									OtherCerts = (TElMemoryCertStorage)tmpObject;
								}
							}
							finally
							{
								// Only a certificate supplied by the handler can be freed here,
								// and only when the handler asked for it. A certificate found
								// inside the message is left alone.
								if (freeOriginatorCert)
								{
									object tmpObject = originatorCert;
									SBUtils.__Global.FreeAndNil(ref tmpObject);
									originatorCert = (TElX509Certificate)tmpObject;
								}
							}
						}
						finally
						{
							// The nested finally blocks free objects in reverse order of creation:
							// smst, the signature stream, the hash stream, and then the message.
							object tmpObject = smst;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							smst = (TElMemoryCertStorage)tmpObject;
						}
					}
					finally
					{
						object tmpObject = tmp2Stream;
						SBUtils.__Global.FreeAndNil(ref tmpObject);
						tmp2Stream = (MemoryStream)tmpObject;
					}
				}
				finally
				{
					object tmpObject = tmp1Stream;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					tmp1Stream = (MemoryStream)tmpObject;
				}
			}
			finally
			{
				object tmpObject = pkcs7Sig;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				pkcs7Sig = (TElSignedCMSMessage)tmpObject;
			}
		}

		public override string GetName()
		{
			// The client-side signing handler returns the same name.
			string Result = "pkcs7";
			return Result;
		}

        public event TSBDCServerCertificateValidateEvent OnCertificateValidate
		{
			add { FOnCertificateValidate = Delegate.Combine(FOnCertificateValidate, value) as TSBDCServerCertificateValidateEvent; }
			remove { FOnCertificateValidate = Delegate.Remove(FOnCertificateValidate, value) as TSBDCServerCertificateValidateEvent; }
		}

		public event TSBDCServerCertificateNeededEvent OnCertificateNeeded
		{
			add { FOnCertificateNeeded = Delegate.Combine(FOnCertificateNeeded, value) as TSBDCServerCertificateNeededEvent; }
			remove { FOnCertificateNeeded = Delegate.Remove(FOnCertificateNeeded, value) as TSBDCServerCertificateNeededEvent; }
		}
	}
}
