/*
 * Produces a PKCS#7/CMS signature for a distributed-signing request and reports the certificates
 * used. Sign treats the incoming data as a precomputed hash. It builds a signed CMS message around
 * it and applies either the request's options or the handler's own settings. It then signs locally
 * or through the OnRemoteSign event, optionally adds a timestamp from a client supplied by
 * OnTSPClientNeeded, and returns the encoded message. In remote-CMS mode the event instead returns
 * a finished CMS blob, which is parsed to recover the signing certificate and chain. SigningState
 * carries the parameter list and the current signature between Sign and the static helpers.
 */
using System;
using System.IO;
using SBCMS;
using SBCustomCertStorage;
using SBDC; using TSBDCOperation = Messaging.TSBDCOperation; using TSBDCRequestedCertificatesOption = Messaging.TSBDCRequestedCertificatesOption;
using SBDCDef;
using SBDCServer;
using SBDCPKIConstants;
using SBDumper;
using SBPublicKeyCrypto;
using SBRDN;
using SBStrUtils;
using SBStreams;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBBufferUtils;
using SBStringList;
using SBDateUtils;
using SBLists;
using SBTSPClient;
namespace SBDCCMS
{
	public class TElDCCMSSignOperationHandler : TElDCSignOperationHandler
	{
		/// <summary>
		/// Sentinel meaning no TSP hash algorithm has been configured; the constructor starts with
		/// it, and Sign then falls back to the algorithm named in the request.
		/// </summary>
		private const int HashAlgorithmUnknown = 32767;
		protected internal TSBDCCMSTSPClientNeededEvent FOnTSPClientNeeded;
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		protected internal TSBDCCMSPreparedEvent FOnCMSPrepared;
		protected internal int FTspHashAlgorithm;
		protected internal DateTime FSigningTime;
		protected internal bool FIgnoreRequestSigningTime;
		protected internal bool FIgnoreRequestPKCS7Settings;
		protected internal bool FAlwaysTimestampSigs;
		/// <summary>
		/// HashAlg is the OID of the digest algorithm, converted to the library's numeric
		/// identifier. The encoded CMS message is returned, and the signing and chain certificates
		/// are appended to Keys as a side effect.
		/// </summary>
		protected internal override byte[] Sign(byte[] Data, byte[] HashAlg, TSBDCRequestedCertificatesOption RequestedCertificates, TElRelativeDistinguishedName SigningCertInfo, TElRelativeDistinguishedName InputPars, TElRelativeDistinguishedName Keys, TElRelativeDistinguishedName OutputPars)
		{
			int I;
			var _self = this;
			SigningState state = new SigningState();
			state.InputPars = InputPars;
			byte[] remoteSignature = null;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(26))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "Data:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", Data, 0, Data == null ? 0 : Data.Length);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "HashAlg:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", HashAlg, 0, HashAlg == null ? 0 : HashAlg.Length);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "RequestedCertificates: " + SBStrUtils.__Global.IntToStr((int) RequestedCertificates));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "SigningCertInfo Count: " + SBStrUtils.__Global.IntToStr(SigningCertInfo.Count));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "InputPars Count: " + SBStrUtils.__Global.IntToStr(state.InputPars.Count));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "Keys Count: " + SBStrUtils.__Global.IntToStr(Keys.Count));
			}
			System.IO.MemoryStream remoteSignatureStream = null;
			// A certificate storage is required unless the remote-signing parameters ask for a
			// complete CMS signature, in which case the certificate comes back inside the remote
			// result.
			if ((FCertStorage == null) && (!FRemoteSigningMode || FRemoteSigningParams.SignatureType != TSBRemoteSignatureType.rstCMS))
			{
				throw new EElDCCMSSignOperationHandlerError(131078, "No signing certificate");
			}
			SBX509.TElX509Certificate cert = null;
			// Collects chain certificates to report in Keys; it is freed in the outer finally on
			// every path.
			TElMemoryCertStorage chainStorage = new TElMemoryCertStorage(null);
			byte[] Result = null;
			try
			{
				if (!FRemoteSigningMode || FRemoteSigningParams.SignatureType != TSBRemoteSignatureType.rstCMS)
				{
					// Selects the signing certificate and fills chainStorage according to
					// RequestedCertificates and SigningCertInfo; a null cert afterwards means
					// nothing suitable was found.
					_self.PrepareCertificates(RequestedCertificates, SigningCertInfo, FCertStorage, ref cert, chainStorage);
					if (cert == null)
					{
						throw new EElDCCMSSignOperationHandlerError(131078, "No signing certificate");
					}
				}
				TElDCPKCS7SignParameters pars = new TElDCPKCS7SignParameters();
				try
				{
					// Request parameters are loaded even when IgnoreRequestPKCS7Settings is set,
					// because PSS, the signing time and the timestamp flags below still come from
					// them.
					pars.LoadFromRDN(state.InputPars);
					TElSignedCMSMessage msg = new TElSignedCMSMessage();
					try
					{
						if (!FRemoteSigningMode || FRemoteSigningParams.SignatureType != TSBRemoteSignatureType.rstCMS)
						{
							// Data is loaded as the content and marked with ContentIsHash; the
							// signature added next is the message's only one, so index 0 refers to
							// it.
							msg.CreateNew(Data, 0, Data == null ? 0 : Data.Length);
							msg.Content.ContentIsHash = true;
							msg.AddSignature();
							state.Sig = msg[0];
							state.Sig.DigestAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(HashAlg);
							// Each request flag sets or clears one bit of SigningOptions; when
							// request settings are ignored, the signature keeps its default
							// options, version, attributes and content type.
							if (!FIgnoreRequestPKCS7Settings)
							{
								SetSigningOption(ref state, 1, pars.InsertMessageDigests);
								SetSigningOption(ref state, 2, pars.InsertSigningTime);
								SetSigningOption(ref state, 4, pars.InsertContentType);
								SetSigningOption(ref state, 8, pars.UseGeneralizedTimeFormat);
								SetSigningOption(ref state, 16, pars.IncludeCertsToSgnData);
								SetSigningOption(ref state, 32, pars.InsertSigningCertificateAttr);
								SetSigningOption(ref state, 128, pars.ForceSigningCertificateV2Usage);
								if (pars.SgnDataVersion != 0)
								{
									msg.ContentVersion = pars.SgnDataVersion;
								}
								pars.CustomSignedAttributes.Copy(state.Sig.CustomSignedAttributes);
								pars.CustomUnsignedAttributes.Copy(state.Sig.CustomUnsignedAttributes);
								state.Sig.ContentType = SBBufferUtils.__Global.CloneArray(pars.ContentType);
								msg.UseUndefSize = pars.UseUndefSize;
							}
							// Signing time priority: the request value unless ignored, then the
							// configured SigningTime, then the current UTC time if SigningTime is
							// empty.
							if (!FIgnoreRequestSigningTime)
							{
								state.Sig.SigningTime = pars.SigningTime;
							}
							else if (SBDateUtils.__Global.IsEmptyDateTime(FSigningTime))
							{
								state.Sig.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
							}
							else
							{
								state.Sig.SigningTime = FSigningTime;
							}
							// The PSS choice always follows the request, even when other request
							// settings are ignored.
							state.Sig.UsePSS = pars.UsePSS;
							// The handler sees the message after every option is applied and
							// before signing, so its changes are still included in what gets
							// signed.
							if (FOnCMSPrepared != null)
							{
								FOnCMSPrepared(this, msg);
							}
							// Here remote mode means remote signing of the hash only: the
							// private-key operation goes through RemoteSignCallback while the CMS
							// structure is built locally.
							if (FRemoteSigningMode)
							{
								state.Sig.SignRemote(cert, RemoteSignCallback, _self.RemoteSigningParams.ExternalHashCalculation, _self, FCertStorage);
							}
							else
							{
								state.Sig.Sign(cert, FCertStorage);
							}
						}
						else if (this.FOnRemoteSign != null)
						{
							// In remote-CMS mode the event receives the raw data and must return
							// an encoded CMS message; a null or empty result aborts the operation.
							FOnRemoteSign(this, Data, ref remoteSignature);

							if ((remoteSignature == null) || (remoteSignature.Length == 0))
							{
								throw new EElDCCMSSignOperationHandlerError(9266, "Remote signing failed");
							}

							remoteSignatureStream = new System.IO.MemoryStream();
							remoteSignatureStream.Write(remoteSignature, 0, (remoteSignature != null) ? remoteSignature.Length : 0);
							remoteSignatureStream.Position = 0;
							// The returned blob is parsed into msg, so the timestamp and save
							// steps below work on the remote signature just as on a locally built
							// one.
							msg.Open(remoteSignatureStream, null, 0, 0);

							if (msg.SignatureCount > 0)
							{
								cert = msg[0].FindSigningCertificate();
								state.Sig = msg[0];

								// Every embedded certificate other than the signing one is
								// reported as chain; when no signing certificate is found, none
								// are added.
								for (I = 0; I <= msg.Certificates.Count - 1; I++)
								{
									if (cert != null && !msg.Certificates[I].SameCertificate(cert))
										chainStorage.Add(msg.Certificates[I], true);
								}
							}
						}

						// Timestamp when the request asks for it or AlwaysTimestampSigs forces it.
						bool addTimestamp = !pars.Timestamp ? FAlwaysTimestampSigs : true;
						if (addTimestamp)
						{
							byte[] tspSrv = pars.TimestampServiceID;
							// cancel starts true; the exception below fires only when a handler
							// clears it, while a handler that leaves ts null simply skips
							// timestamping.
							bool cancel = true;
							TElCustomTSPClient ts = null;
							if (FOnTSPClientNeeded != null)
							{
								FOnTSPClientNeeded(this, tspSrv, ref ts, ref cancel);
							}
							if (!cancel)
							{
								throw new EElDCCMSSignOperationHandlerError("Failed to acquire a TSP client object");
							}
							if (ts != null)
							{
								// A configured TspHashAlgorithm overrides the request's timestamp
								// hash algorithm; the sentinel defers to the request.
								if (FTspHashAlgorithm != HashAlgorithmUnknown)
								{
									ts.HashAlgorithm = FTspHashAlgorithm;
								}
								else
								{
									ts.HashAlgorithm = pars.TimestampHashAlgorithm;
								}
								state.Sig.AddTimestamp(ts);
							}
						}
						System.IO.MemoryStream outMs = new System.IO.MemoryStream();
						try
						{
							msg.Save(outMs);
							// The saved stream is copied into a byte array of exactly its size,
							// after rewinding because writing left the position at the end.
							SBUtils.__Global.SetLength(ref Result, (int)SBStreams.__Global.StreamSize(outMs));
							outMs.Position = 0;
							outMs.Read(Result, 0, Result == null ? 0 : Result.Length);
						}
						finally
						{
							// FreeAndNil takes a ref Object, hence the temporary variable and cast
							// back; the same pattern is used for every disposal in this class.
							Object tmpStream = outMs;
							SBUtils.__Global.FreeAndNil(ref tmpStream);
							outMs = (System.IO.MemoryStream) tmpStream;
						}
					}
					finally
					{
						Object tmpMsg = msg;
						SBUtils.__Global.FreeAndNil(ref tmpMsg);
						msg = (TElSignedCMSMessage) tmpMsg;
					}
				}
				finally
				{
					Object tmpPars = pars;
					SBUtils.__Global.FreeAndNil(ref tmpPars);
					pars = (TElDCPKCS7SignParameters) tmpPars;
				}
				// The signing certificate is reported unless no certificates were requested or
				// none was found; whatever chainStorage holds is added in every case.
				bool addSigningCert = RequestedCertificates == TSBDCRequestedCertificatesOption.rcoNone ? false : cert != null;
				if (addSigningCert)
				{
					_self.AddCertToRDN(cert, Keys, SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE);
				}
				for (I = 0; I <= chainStorage.Count - 1; I++)
				{
					_self.AddCertToRDN(chainStorage[I], Keys, SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE);
				}
			}
			finally
			{
				Object tmpStorage = chainStorage;
				SBUtils.__Global.FreeAndNil(ref tmpStorage);
				chainStorage = (TElMemoryCertStorage) tmpStorage;

				// This stream exists only on the remote-CMS path.
				if (remoteSignatureStream != null)
				{
					Object tmpRead = remoteSignatureStream;
					SBUtils.__Global.FreeAndNil(ref tmpRead);
					remoteSignatureStream = (System.IO.MemoryStream) tmpRead;
				}
			}
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "Result:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", Result, 0, Result == null ? 0 : Result.Length);
			}
			return Result;
		}

		/// <summary>
		/// Accepts only dcPKCS7Sign. A non-empty OperationID must be in FAcceptedOperationIDs; an
		/// empty ID passes when that list is empty and otherwise must itself be listed. Example:
		/// list {"x"} with ID "" gives false; empty list with ID "" gives true; empty list with ID
		/// "x" gives false.
		/// </summary>
		protected internal override bool IsOperationSupported(TSBDCOperation Operation, string OperationID)
		{
			var _self = this;
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "IsOperationSupported", "Operation: " + SBStrUtils.__Global.IntToStr((int) Operation));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "IsOperationSupported", "OperationID: " + OperationID);
			}
			bool Result = Operation == TSBDCOperation.dcPKCS7Sign;
			if (Result)
			{
				if ((OperationID != null ? OperationID.Length : 0) > 0)
				{
					Result = _self.FAcceptedOperationIDs.IndexOf(OperationID) >= 0;
				}
				else
				{
					Result = _self.FAcceptedOperationIDs.Count == 0 ? true : _self.FAcceptedOperationIDs.IndexOf(OperationID) >= 0;
				}
			}
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "IsOperationSupported", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			return Result;
		}
		
		/// <summary>
		/// Passed to SignRemote: forwards the hash to OnRemoteSign and always reports success, even
		/// when no handler is attached and SignedHash stays unchanged.
		/// </summary>
		protected internal bool RemoteSignCallback(Object Sender, Object Param, byte[] Hash, ref byte[] SignedHash)
		{
			bool Result;
			if (this.FOnRemoteSign != null)
			{
				FOnRemoteSign(this, Hash, ref SignedHash);
			}
			Result = true;
			return Result;
		}

		/// <summary>
		/// Defaults: no storage, TSP hash taken from each request, empty signing time, request
		/// settings honored, timestamps only when requested.
		/// </summary>
		public TElDCCMSSignOperationHandler() 
		{
			FCertStorage = null;
			FTspHashAlgorithm = HashAlgorithmUnknown;
			FSigningTime = SBDateUtils.__Global.EmptyDateTime();
			FIgnoreRequestSigningTime = false;
			FIgnoreRequestPKCS7Settings = false;
			FAlwaysTimestampSigs = false;
		}

		public override void Destroy()
		{
			// Only drops the reference; the storage is not freed here, so its lifetime stays with
			// whoever assigned it.
			FCertStorage = null;
			base.Destroy(); 
		}

		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}

		/// <summary>
		/// Left at the constructor's sentinel, each request's timestamp hash algorithm is used
		/// instead.
		/// </summary>
		public int TspHashAlgorithm
		{
			get { return FTspHashAlgorithm; }
			set { FTspHashAlgorithm = value; }
		}

		/// <summary>
		/// Used only when IgnoreRequestSigningTime is true; an empty value means the current UTC
		/// time at signing.
		/// </summary>
		public DateTime SigningTime
		{
			get { return FSigningTime; }
			set { FSigningTime = value; }
		}

		public bool IgnoreRequestSigningTime
		{
			get { return FIgnoreRequestSigningTime; }
			set { FIgnoreRequestSigningTime = value; }
		}

		public bool IgnoreRequestPKCS7Settings
		{
			get { return FIgnoreRequestPKCS7Settings; }
			set { FIgnoreRequestPKCS7Settings = value; }
		}

		public bool AlwaysTimestampSigs
		{
			get { return FAlwaysTimestampSigs; }
			set { FAlwaysTimestampSigs = value; }
		}

		/// <summary>
		/// Raised when a timestamp is needed; the handler receives the request's timestamp service
		/// ID and returns a client and the cancel flag.
		/// </summary>
		public event TSBDCCMSTSPClientNeededEvent OnTSPClientNeeded
		{
			add
			{
				FOnTSPClientNeeded += value;
			}
			remove
			{
				FOnTSPClientNeeded -= value;
			}
		}

		/// <summary>
		/// Raised with the fully configured message just before it is signed; never raised in
		/// remote-CMS mode.
		/// </summary>
		public event TSBDCCMSPreparedEvent OnCMSPrepared
		{
			add
			{
				FOnCMSPrepared += value;
			}
			remove
			{
				FOnCMSPrepared -= value;
			}
		}

		/// <summary>
		/// Linear search of InputPars by OID, returning a copy of the first matching value or a
		/// copy of Def when none matches, so callers may change the result freely.
		/// </summary>
		internal static byte[] GetInputParameter(ref TElDCCMSSignOperationHandler.SigningState state, byte[] ParamID, byte[] Def)
		{
			int index;
			for (index = 0; index <= state.InputPars.Count - 1; index++)
			{
				if (SBBufferUtils.__Global.CompareContent(ParamID, state.InputPars.get_OIDs(index)))
				{
					return SBBufferUtils.__Global.CloneArray(state.InputPars[index]);
				}
			}
			return SBBufferUtils.__Global.CloneArray(Def);
		}

		/// <summary>
		/// Example: options 3 with Option 2 and Value false gives 3 &amp; ~2 = 1; with Value true
		/// it stays 3.
		/// </summary>
		internal static void SetSigningOption(ref TElDCCMSSignOperationHandler.SigningState state, int Option, bool Value)
		{
			if (Value)
			{
				state.Sig.SigningOptions = state.Sig.SigningOptions | Option;
			}
			else
			{
				state.Sig.SigningOptions = state.Sig.SigningOptions & (~ Option);
			}
		}

		/// <summary>
		/// Passed by ref to the static helpers so they read the same parameters and update the same
		/// signature.
		/// </summary>
		internal struct SigningState
		{
			public TElRelativeDistinguishedName InputPars;
			public TElCMSSignature Sig;
		}
	}
}
