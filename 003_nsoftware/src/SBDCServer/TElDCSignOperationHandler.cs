/*
 * Handles raw-sign requests on the server side by turning an operation request into either a
 * response carrying the signature or an error message. Process logs the request, lets
 * OnBeforeSignRequest veto it, calls the virtual Sign (which by default just asks OnSignRequest
 * for the bytes) and then reports through OnSignRequestComplete. IsOperationSupported admits only
 * dcRawSign, filtered by the inherited accepted-ID list. PrepareCertificates and AddCertToRDN are
 * helpers for code that signs with certificates from a storage: the first picks a signing
 * certificate and its companions from the remote-signing settings or the search criteria, the
 * second stores a certificate's encoding in an RDN.
 */
using System;

using SBDC; using TSBDCOperation = Messaging.TSBDCOperation; using TSBDCRequestedCertificatesOption = Messaging.TSBDCRequestedCertificatesOption;
using SBDumper;
using SBRDN;
using SBX509;
using SBPublicKeyCrypto;
using SBCustomCertStorage;
namespace SBDCServer
{
	public class TElDCSignOperationHandler: TElDCOperationHandler
	{
		/// <summary>
		/// Raised from Sign to produce the signature bytes; when no handler is attached Sign
		/// returns null.
		/// </summary>
		protected internal TSBDCSignRequestEvent FOnSignRequest;
		protected internal TSBDCBeforeSignRequestEvent FOnBeforeSignRequest;
		protected internal TSBDCSignRequestCompleteEvent FOnSignRequestComplete;
		protected internal TSBDCRemoteSignEvent FOnRemoteSign;
		protected internal TSBDCCertificatesFoundEvent FOnCertificatesFound;
		/// <summary>
		/// Owned by the handler and freed in Destroy; PrepareCertificates reads it only outside
		/// remote signing mode.
		/// </summary>
		protected internal TElDCSignCertificateSearchCriteria FCertSearchCriteria;
		/// <summary>
		/// Selects which branch of PrepareCertificates picks the signing certificate.
		/// </summary>
		protected internal bool FRemoteSigningMode;
		protected internal SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;
		protected internal bool FRequireDefinedSignCert;
		/// <summary>
		/// Set by Process when the call failed with EElDCServerError code 0x00020006, and cleared
		/// at the start of each Process call.
		/// </summary>
		protected internal bool FNoSigningCertificate;
		protected internal override TElDCBaseMessage Process(TElDCOperationRequestMessage Msg)
		{
			TElDCBaseMessage result = default(TElDCBaseMessage);
			TElDCOperationResponseMessage o = null;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && Msg != null)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Msg Operation: " + SBStrUtils.__Global.IntToStr((int) (Msg.Operation)));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Msg OperationID: " + Msg.OperationID);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Msg Source:");
				SBDumper.__Global.Dumper().WriteBinary((TSBDumperDetailLevel) (6), InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", Msg.Source, 0, (Msg.Source == null) ? 0 : ((Msg.Source).Length));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Msg HashAlgorithm:");
				SBDumper.__Global.Dumper().WriteBinary((TSBDumperDetailLevel) (5), InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", Msg.HashAlgorithm, 0, (Msg.HashAlgorithm == null) ? 0 : ((Msg.HashAlgorithm).Length));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Msg TransactionID: " + Msg.TransactionID);
			}
			// Reset first so the outcome of an earlier request does not carry over into this one.
			FNoSigningCertificate = false;
			try
			{
				// The response is built from the request, and its KeysRDN and Pars double as
				// output collections that the events and Sign write into.
				o = new TElDCOperationResponseMessage(Msg);
				o.Operation = Msg.Operation;
				bool doSign = true;
				if (FOnBeforeSignRequest != null)
				{
					// Handlers may clear doSign to cancel; the exception thrown below then goes
					// through the catch block and becomes an error message.
					FOnBeforeSignRequest(this, Msg.Source, Msg.HashAlgorithm, Msg.RequestedCertificates, Msg.SigningCertInfo, Msg.Pars, o.KeysRDN, o.Pars, ref doSign);
				}
				if (!doSign)
				{
					throw new EElDCServerError("Operation interrupted by user");
				}
				// Whatever Sign returns, including null, becomes the response payload.
				o.OperationResult = Sign(Msg.Source, Msg.HashAlgorithm, Msg.RequestedCertificates, Msg.SigningCertInfo, Msg.Pars, o.KeysRDN, o.Pars);
				if (FOnSignRequestComplete != null)
				{
					FOnSignRequestComplete(this, Msg.Source, Msg.HashAlgorithm, Msg.RequestedCertificates, Msg.SigningCertInfo, Msg.Pars, o.KeysRDN, o.Pars, o.OperationResult);
				}
				result = o;
			}
			catch (Exception E)
			{
				// When the global handler asks for it, the exception is rethrown instead of being
				// turned into an error message.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw ;
				FNoSigningCertificate = E is EElDCServerError && ((EElDCServerError)E).ErrorCode == 0x00020006;
				object response = o;
				// The partly filled response is freed and replaced by an error message carrying
				// E.Message and, for ESecureBlackboxError, its ErrorCode; any other exception gets
				// code -1.
				SBUtils.__Global.FreeAndNil(ref response);
				o = (TElDCOperationResponseMessage)response;
				TElDCBaseMessage ErrorMessage = new TElDCErrorMessage(Msg);
				((TElDCErrorMessage)ErrorMessage).ErrorMessage = E.Message;
				if (E is SBBaseClasses.ESecureBlackboxError)
				{
					((TElDCErrorMessage)ErrorMessage).Code = ((SBBaseClasses.ESecureBlackboxError)E).ErrorCode;
				}
				else
				{
					((TElDCErrorMessage)ErrorMessage).Code = -1;
				}
				result = ErrorMessage;
			}
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && result != null)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Result ID: " + result.ID);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Process", "Result Name: " + result.Name);
			}
			return result;
		}
		protected internal override bool IsOperationSupported(TSBDCOperation Operation, string OperationID)
		{
			bool result = default(bool);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "IsOperationSupported", "Operation: " + SBStrUtils.__Global.IntToStr((int) (Operation)));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "IsOperationSupported", "OperationID: " + OperationID);
			}
			// Only dcRawSign is served. A non-empty OperationID must appear in
			// FAcceptedOperationIDs; an empty or null ID passes when that list is empty and
			// otherwise is itself looked up. Examples: list empty and ID "x" gives false; list
			// empty and ID "" gives true; list {"a"} and ID "" gives false.
			result = Operation == TSBDCOperation.dcRawSign;
			if (result)
			{
				if ((OperationID != null) && (OperationID).Length > 0)
				{
					result = FAcceptedOperationIDs.IndexOf(OperationID) >= 0;
				}
				else
				{
					if (FAcceptedOperationIDs.Count != 0)
					{
						result = FAcceptedOperationIDs.IndexOf(OperationID) >= 0;
					}
					else
					{
						result = true;
					}
				}
			}
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "IsOperationSupported", "Result: " + SBUtils.__Global.SBBoolToStr(result));
			}
			return result;
		}
		/// <summary>
		/// Default signing step: forwards all arguments to OnSignRequest and returns whatever the
		/// handlers leave in Result, null if none is attached. With several handlers attached, each
		/// receives the Result set by the one before. Subclasses can override it to sign directly.
		/// </summary>
		protected internal virtual byte[] Sign(byte[] Data, byte[] HashAlg, TSBDCRequestedCertificatesOption RequestedCertificates, TElRelativeDistinguishedName SigningCertInfo, TElRelativeDistinguishedName InputPars, TElRelativeDistinguishedName Keys, TElRelativeDistinguishedName OutputPars)
		{
			byte[] Result = default(byte[]);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "Data:");
				SBDumper.__Global.Dumper().WriteBinary((TSBDumperDetailLevel) (6), InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", Data, 0, (Data == null) ? 0 : ((Data).Length));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "HashAlg:");
				SBDumper.__Global.Dumper().WriteBinary((TSBDumperDetailLevel) (5), InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", HashAlg, 0, (HashAlg == null) ? 0 : ((HashAlg).Length));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "RequestedCertificates: " + SBStrUtils.__Global.IntToStr((int) (RequestedCertificates)));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "SigningCertInfo Count: " + SBStrUtils.__Global.IntToStr(SigningCertInfo.Count));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "InputPars Count: " + SBStrUtils.__Global.IntToStr(InputPars.Count));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "Keys Count: " + SBStrUtils.__Global.IntToStr(Keys.Count));
			}
			if (FOnSignRequest != null)
			{
				FOnSignRequest(this, Data, HashAlg, RequestedCertificates, SigningCertInfo, InputPars, Keys, OutputPars, ref Result);
			}
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", "Result:");
				SBDumper.__Global.Dumper().WriteBinary((TSBDumperDetailLevel) (5), InternalObjectID, "DC", "SBDCServer", "TElDCSignOperationHandler", "Sign", Result, 0, (Result == null) ? 0 : ((Result).Length));
			}
			return Result;
		}
		/// <summary>
		/// Chooses SigningCert from Storage and fills OtherCerts. SigningCert is nulled and
		/// OtherCerts cleared first, so every early return leaves no signing certificate and an
		/// empty list. OtherCerts then follows RequestedCertificates, and OnCertificatesFound fires
		/// only when a signing certificate was found and extra certificates were requested.
		/// </summary>
		protected internal void PrepareCertificates(TSBDCRequestedCertificatesOption RequestedCertificates, TElRelativeDistinguishedName SigningCertInfo, SBCustomCertStorage.TElCustomCertStorage Storage, ref TElX509Certificate SigningCert, SBCustomCertStorage.TElCustomCertStorage OtherCerts)
		{
			SigningCert = null;
			OtherCerts.Clear();
			TElX509Certificate Cert = default(TElX509Certificate);
			int i = 0;
			if (FRemoteSigningMode)
			{
				if (Storage != null)
				{
					// In remote mode a valid CertificateIndex wins outright; otherwise the first
					// certificate whose subject contains SigningCertInfo is taken, or simply the
					// first one when SigningCertInfo is empty. Private keys are not checked on
					// this path.
					if (FRemoteSigningParams.CertificateIndex >= 0 && FRemoteSigningParams.CertificateIndex < Storage.Count)
					{
						SigningCert = Storage[FRemoteSigningParams.CertificateIndex];
						// i records the signing certificate's position so rcoAllAvailable can skip
						// it later; -1 means none was chosen.
						i = FRemoteSigningParams.CertificateIndex;
					}
					else
					{
						i = -1;
						int LastIndex = Storage.Count - 1;
						int j = 0;
						// This guard plus the incremented LastIndex make the loop run j from 0 to
						// Count-1 and skip it entirely for an empty storage.
						if (j <= LastIndex)
						{
							LastIndex++;
							do
							{
								if (SigningCertInfo.Count == 0 || (Storage[j].SubjectRDN.Contains(SigningCertInfo, true)))
								{
									SigningCert = Storage[j];
									i = j;
									break;
								}
								j++;
							} while (j != LastIndex);
						}
					}
				}
				else
				{
					i = -1;
				}
			}
			else
			{
				// With RequireDefinedSignCert set and nothing to search by, leave with no signing
				// certificate rather than taking the first certificate that has a key.
				if (FRequireDefinedSignCert && (FCertSearchCriteria.Empty() && SigningCertInfo.Count == 0))
				{
					return;
				}
				i = -1;
				int LastIndex = Storage.Count - 1;
				int j = 0;
				if (j <= LastIndex)
				{
					LastIndex++;
					do
					{
						Cert = Storage[j];
						// Only certificates with a private key are candidates in this mode.
						if (Cert.PrivateKeyExists)
						{
							// With no search criteria the SigningCertInfo subject match decides;
							// once any criterion is set, SigningCertInfo is not consulted and the
							// first certificate matching any one criterion is taken.
							if (FCertSearchCriteria.Empty() && (SigningCertInfo.Count == 0 || Cert.SubjectRDN.Contains(SigningCertInfo, true)))
							{
								SigningCert = Cert;
								i = j;
								break;
							}
							bool Match = false;
							// Checks run in the order common name, fingerprint, key ID, key usage,
							// each tried only if the earlier ones failed; the common-name check
							// runs whenever the certificate has a common name.
							if ((!(Match)) && !SBStrUtils.__Global.StringIsEmpty(Cert.SubjectName.CommonName))
							{
								Match = SBStrUtils.__Global.StringEquals(Cert.SubjectName.CommonName, FCertSearchCriteria.CommonName);
							}
							if ((!(Match)) && !SBStrUtils.__Global.StringIsEmpty(FCertSearchCriteria.Fingerprint))
							{
								// The criterion fingerprint is compared with the MD5, SHA-1 and
								// SHA-256 digests rendered as strings, so a fingerprint of any of
								// the three kinds can match.
								string authorityMD5 = SBBufferUtils.__Global.DigestToStr128(Cert.GetHashMD5(), true);
								string authoritySHA1 = SBBufferUtils.__Global.DigestToStr160(Cert.GetHashSHA1(), true);
								string authoritySHA256 = SBBufferUtils.__Global.DigestToStr256(Cert.GetHashSHA256(), true);
								Match = SBStrUtils.__Global.StringEquals(authorityMD5, FCertSearchCriteria.Fingerprint, true) || SBStrUtils.__Global.StringEquals(authoritySHA1, FCertSearchCriteria.Fingerprint, true) || SBStrUtils.__Global.StringEquals(authoritySHA256, FCertSearchCriteria.Fingerprint, true);
							}
							if ((!(Match)) && !SBStrUtils.__Global.StringIsEmpty(FCertSearchCriteria.KeyID))
							{
								// The key ID is compared with the subject key identifier extension
								// value as converted by BinaryToString.
								Match = SBStrUtils.__Global.StringEquals(SBBufferUtils.__Global.BinaryToString(Cert.Extensions.SubjectKeyIdentifier.Value), FCertSearchCriteria.KeyID, true);
							}
							if ((!(Match)) && !SBStrUtils.__Global.StringIsEmpty(FCertSearchCriteria.KeyUsage))
							{
								Match = __Global.CheckKeyUsage(Cert, FCertSearchCriteria.KeyUsage);
							}
							if (Match)
							{
								SigningCert = Cert;
								i = j;
								break;
							}
						}
						j++;
					} while (j != LastIndex);
				}
			}
			// No certificate found, or only the signing one wanted: stop without filling
			// OtherCerts and without raising OnCertificatesFound.
			if (SigningCert == null || (RequestedCertificates == TSBDCRequestedCertificatesOption.rcoNone || RequestedCertificates == TSBDCRequestedCertificatesOption.rcoSigningOnly))
			{
				return;
			}
			if (RequestedCertificates == TSBDCRequestedCertificatesOption.rcoChain)
			{
				// Walks up the issuer chain inside Storage, adding each issuer found, and stops
				// when no issuer is found or a self-signed certificate has been added. Example:
				// leaf, intermediate and self-signed root in storage give OtherCerts =
				// intermediate, root.
				Cert = SigningCert;
				do
				{
					i = Storage.GetIssuerCertificate(Cert);
					if (i >= 0)
					{
						Cert = Storage[i];
						OtherCerts.Add(Cert, false);
					}
					else
					{
						Cert = null;
					}
				} while (!((Cert == null) || Cert.SelfSigned));
			}
			else if (RequestedCertificates == TSBDCRequestedCertificatesOption.rcoAllAvailable)
			{
				int LastIndex = Storage.Count - 1;
				int j = 0;
				if (j <= LastIndex)
				{
					LastIndex++;
					do
					{
						// Every other certificate in storage is added, the signing one being
						// skipped by its index i.
						if (j != i)
						{
							OtherCerts.Add(Storage[j], false);
						}
						j++;
					} while (j != LastIndex);
				}
			}
			if (FOnCertificatesFound != null)
			{
				FOnCertificatesFound(this, SigningCert, OtherCerts);
			}
		}
		/// <summary>
		/// Stores the certificate's encoded bytes in Rdn under OID. The first SaveToBuffer call,
		/// made with no buffer, leaves the needed size in Len; Raw is then sized, filled by the
		/// second call, trimmed to the length written, and released after Rdn.Add has received it.
		/// </summary>
		protected internal void AddCertToRDN(TElX509Certificate Cert, TElRelativeDistinguishedName Rdn, byte[] OID)
		{
			byte[] Raw = null;
			int Len = 0;
			Cert.SaveToBuffer(ref Raw, ref Len);
			SBUtils.__Global.SetLength(ref Raw, Len);
			Cert.SaveToBuffer(ref Raw, ref Len);
			SBUtils.__Global.SetLength(ref Raw, Len);
			Rdn.Add(OID, Raw, 4);
			SBUtils.__Global.ReleaseArray(ref Raw);
		}
		public TElDCSignOperationHandler() : base()
		{
			FCertSearchCriteria = new TElDCSignCertificateSearchCriteria();
			FRemoteSigningMode = false;
			FRemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams();
			FRequireDefinedSignCert = false;
			FNoSigningCertificate = false;
		}
		
		/// <summary>
		/// Frees the remote-signing parameters and whatever search-criteria object the property
		/// holds at this point, including one assigned through the CertSearchCriteria setter,
		/// before the base class frees the accepted-ID list.
		/// </summary>
		public override void Destroy()
		{
			object obj = FRemoteSigningParams;
			SBUtils.__Global.FreeAndNil(ref obj);
			FRemoteSigningParams = (SBPublicKeyCrypto.TElRemoteSigningParams)obj;
			obj = FCertSearchCriteria;
			SBUtils.__Global.FreeAndNil(ref obj);
			FCertSearchCriteria = (TElDCSignCertificateSearchCriteria)obj;
			base.Destroy();
		}
		

    	public TElDCSignCertificateSearchCriteria CertSearchCriteria
    	{
    		get
    		{
    			return FCertSearchCriteria;
    		}
    		set
    		{
    			FCertSearchCriteria = value;
    		}
    	}
    	public bool RemoteSigningMode
    	{
    		get
    		{
    			return FRemoteSigningMode;
    		}
    		set
    		{
    			FRemoteSigningMode = value;
    		}
    	}
    	public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
    	{
    		get
    		{
    			return FRemoteSigningParams;
    		}
    	}
    	public bool RequireDefinedSignCert
    	{
    		get
    		{
    			return FRequireDefinedSignCert;
    		}
    		set
    		{
    			FRequireDefinedSignCert = value;
    		}
    	}
    	/// <summary>
    	/// Reflects only the most recent Process call; see Process for when it becomes true.
    	/// </summary>
    	public bool NoSigningCertificate
    	{
    		get
    		{
    			return FNoSigningCertificate;
    		}
    	}

    	/// <summary>
    	/// The event accessors combine and remove delegates on the backing fields, so several
    	/// handlers can be attached; Process and Sign invoke the fields directly.
    	/// </summary>
    	public event TSBDCSignRequestEvent OnSignRequest
    	{
    		add
    		{
    			FOnSignRequest = (TSBDCSignRequestEvent) Delegate.Combine(FOnSignRequest, value);
    		}
    		remove
    		{
    			FOnSignRequest = (TSBDCSignRequestEvent) Delegate.Remove(FOnSignRequest, value);
    		}
    	}
    	public event TSBDCRemoteSignEvent OnRemoteSign
    	{
    		add
    		{
    			FOnRemoteSign = (TSBDCRemoteSignEvent) Delegate.Combine(FOnRemoteSign, value);
    		}
    		remove
    		{
    			FOnRemoteSign = (TSBDCRemoteSignEvent) Delegate.Remove(FOnRemoteSign, value);
    		}
    	}
    	public event TSBDCBeforeSignRequestEvent OnBeforeSignRequest
    	{
    		add
    		{
    			FOnBeforeSignRequest = (TSBDCBeforeSignRequestEvent) Delegate.Combine(FOnBeforeSignRequest, value);
    		}
    		remove
    		{
    			FOnBeforeSignRequest = (TSBDCBeforeSignRequestEvent) Delegate.Remove(FOnBeforeSignRequest, value);
    		}
    	}
    	public event TSBDCSignRequestCompleteEvent OnSignRequestComplete
    	{
    		add
    		{
    			FOnSignRequestComplete = (TSBDCSignRequestCompleteEvent) Delegate.Combine(FOnSignRequestComplete, value);
    		}
    		remove
    		{
    			FOnSignRequestComplete = (TSBDCSignRequestCompleteEvent) Delegate.Remove(FOnSignRequestComplete, value);
    		}
    	}
    	public event TSBDCCertificatesFoundEvent OnCertificatesFound
    	{
    		add
    		{
    			FOnCertificatesFound = (TSBDCCertificatesFoundEvent) Delegate.Combine(FOnCertificatesFound, value);
    		}
    		remove
    		{
    			FOnCertificatesFound = (TSBDCCertificatesFoundEvent) Delegate.Remove(FOnCertificatesFound, value);
    		}
    	}

    }
	
}
