/*
 * Reads a JAdES (JSON) signature document, turns each signature and countersignature into a
 * JAdESSignatureCore entry, validates them, and writes the signed document back out. Open calls
 * Load, which reads the input into a TElJAdESSignatureProcessor, flattens its signature tree into
 * NewSignatures, and may validate every entry. Close calls EndOperation, which saves once the
 * nesting counter openCount drops back to zero. During loading and validation, the processor's
 * events come back through the tsbJAdES*Callback methods. These forward requests for certificates,
 * CRLs, OCSP responses, HTTP header fields and external objects to the Listener, and write the
 * answers back into the processor. FCertificateValidator is shared state: while it is set, the
 * before/after certificate callbacks do nothing and the validation helpers reuse it rather than
 * creating their own.
 */
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBCustomCertStorage;
using SBX509;
using SBStringList;
using SBJSON;
using SBASN1Tree;
using SBASN1;
using SBOCSPCommon;
using SBOCSPClient;
using SBTSPClient;
using SBPublicKeyCrypto;
using SBCertValidator;
using SBTSPCommon;
using SBCMSUtils;
using SBCMS;
using SBPDFSecurity;
using SBJAdES;
using SBJAdESCore;
using SBCAdES;
using SBSocket;

namespace Core
{
	/// <summary>
	/// Abstract base for the JAdES component. Its signature list is a JAdESSignatureCoreList (see
	/// CreateSignatureList), which is why NewSignatures and ActiveSignatures are cast to that type
	/// throughout.
	/// </summary>
	public abstract class JadesSignatureComponent : ValidationSession
	{
		internal string inputFileName;
		internal System.IO.Stream inputStream;
		internal byte[] inputData;
		internal bool extractPayload;
		internal bool flattened;
		/// <summary>
		/// Shared chain validator. It is non-null only inside ValidateAllSignatures or
		/// ValidateSignatureInfo, and its presence tells the certificate-validate callbacks to
		/// stand aside.
		/// </summary>
		internal SBCertValidator.TElX509CertificateValidator FCertificateValidator;
		/// <summary>
		/// Nesting counter for Load/EndOperation. Input is loaded only when it is 0, and output is
		/// saved only when it returns to 0.
		/// </summary>
		protected internal int openCount;
		protected internal SBJAdES.TElJAdESSignatureProcessor FSignatureProcessor;
		protected internal bool compactFormat;
		protected internal string label;
		protected internal bool isDirty;

		/// <summary>
		/// Builds a fresh processor with all event handlers attached, and drops any shared
		/// validator. Flags and input sources go back to their defaults, so Detached and
		/// JAdESOptions set on the old processor are not carried over.
		/// </summary>
		internal void InitializeProcessor()
		{
			object obj;
			// Dispose the previous processor first so that repeated calls (constructor,
			// ClearState) do not leak it or leave handlers on it.
			if ((FSignatureProcessor != null))
			{
				{
					obj = FSignatureProcessor;
					ValueUtilities.DisposeAndNull(ref obj);
					FSignatureProcessor = (SBJAdES.TElJAdESSignatureProcessor)obj;
				}
			}
			FSignatureProcessor = new SBJAdES.TElJAdESSignatureProcessor();
			FSignatureProcessor.OnBeforeCertificateValidate += (SBJAdES.TSBJAdESBeforeCertificateValidateEvent)tsbJAdESBeforeCertificateValidateEventCallback;
			FSignatureProcessor.OnAfterCertificateValidate += (SBJAdES.TSBJAdESAfterCertificateValidateEvent)tsbJAdESAfterCertificateValidateEventCallback;
			FSignatureProcessor.OnStoreCertificate += (SBJAdES.TSBJAdESStoreCertificateEvent)tsbJAdESStoreCertificateEventCallback;
			FSignatureProcessor.OnStoreCRL += (SBJAdES.TSBJAdESStoreCRLEvent)tsbJAdESStoreCRLEventCallback;
			FSignatureProcessor.OnStoreOCSPResponse += (SBJAdES.TSBJAdESStoreOCSPResponseEvent)tsbJAdESStoreOCSPResponseEventCallback;
			FSignatureProcessor.OnRetrieveCertificate += (SBJAdES.TSBJAdESRetrieveCertificateEvent)tsbJAdESRetrieveCertificateEventCallback;
			FSignatureProcessor.OnRetrieveCRL += (SBJAdES.TSBJAdESRetrieveCRLEvent)tsbJAdESRetrieveCRLEventCallback;
			FSignatureProcessor.OnRetrieveOCSPResponse += (SBJAdES.TSBJAdESRetrieveOCSPResponseEvent)tsbJAdESRetrieveOCSPResponseEventCallback;
			FSignatureProcessor.OnHTTPHeaderRequestTargetNeeded += (SBJAdES.TSBJAdESHTTPHeaderRequestTargetNeededEvent)tsbJAdESHTTPHeaderRequestTargetNeededEventCallback;
			FSignatureProcessor.OnHTTPHeaderFieldNeeded += (SBJAdES.TSBJAdESHTTPHeaderFieldNeededEvent)tsbJAdESHTTPHeaderFieldNeededEventCallback;
			FSignatureProcessor.OnObjectNeeded += (SBJAdES.TSBJAdESObjectNeededEvent)tsbJAdESObjectNeededEventCallback;
			FSignatureProcessor.OnObjectValidate += (SBJAdES.TSBJAdESObjectValidateEvent)tsbJAdESObjectValidateEventCallback;
			FSignatureProcessor.OnTimestampValidationStart += (SBJAdES.TSBJAdESTimestampValidationStartEvent)tsbJAdESTimestampValidationStartEventCallback;
			FSignatureProcessor.OnTimestampValidationResult += (SBJAdES.TSBJAdESTimestampValidationResultEvent)tsbJAdESTimestampValidationResultEventCallback;
			if ((FCertificateValidator != null))
			{
				{
					obj = FCertificateValidator;
					ValueUtilities.DisposeAndNull(ref obj);
					FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
				}
			}
			// Reset the nesting counter so the next Load reads its input again instead of assuming
			// an open document.
			openCount = 0;
			compactFormat = false;
			// Flattened defaults to true; SaveSignatures copies this value into the processor just
			// before writing.
			flattened = true;
			inputFileName = "";
			inputStream = null;
			inputData = ValueUtilities.EmptyBytes();
			extractPayload = false;
		}

		/// <summary>
		/// Hands a certificate the processor wants stored to the listener as DER bytes with element
		/// type 1. The URI travels in a one-element box, so any value the listener writes into it
		/// is returned to the processor through the ref parameter.
		/// </summary>
		internal void tsbJAdESStoreCertificateEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, SBX509.TElX509Certificate Cert, ref string URI)
		{
			// A null certificate is ignored and the URI is left unchanged.
			if (!StreamUtils.IsNotNull(Cert))
			{
				return;
			}
			{
				string[] uriBox;
				byte[] certData = Cert.CertificateBinary;
				{
					uriBox = ValueUtilities.PackString(URI);
					RaiseChainElementStore(1, certData, uriBox);
					URI = ValueUtilities.UnpackString(uriBox);
				}
			}
		}

		/// <summary>
		/// Same round trip as for certificates, but for a CRL serialized with SaveToBuffer and
		/// reported with element type 2.
		/// </summary>
		internal void tsbJAdESStoreCRLEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, SBCRL.TElAbstractCRL CRL, ref string URI)
		{
			if (!StreamUtils.IsNotNull(CRL))
			{
				return;
			}
			{
				string[] uriBox;
				byte[] crlData = CRL.SaveToBuffer();
				{
					uriBox = ValueUtilities.PackString(URI);
					RaiseChainElementStore(2, crlData, uriBox);
					URI = ValueUtilities.UnpackString(uriBox);
				}
			}
		}

		/// <summary>
		/// Same round trip for an OCSP response, reported with element type 3.
		/// </summary>
		internal void tsbJAdESStoreOCSPResponseEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, SBOCSPClient.TElOCSPResponse OCSPResponse, ref string URI)
		{
			string[] uriBox;
			byte[] responseData = null;
			if (!StreamUtils.IsNotNull(OCSPResponse))
			{
				return;
			}
			int size = 0;
			// The first SaveFull runs with an empty buffer and size 0. The buffer is then sized
			// from the size it reports, the second call writes into it, and the final SetLength
			// trims it to the size that the second call reports.
			OCSPResponse.SaveFull(ref responseData, 0, ref size);
			SBUtils.__Global.SetLength(ref responseData, size);
			OCSPResponse.SaveFull(ref responseData, 0, ref size);
			SBUtils.__Global.SetLength(ref responseData, size);
			uriBox = ValueUtilities.PackString(URI);
			RaiseChainElementStore(3, responseData, uriBox);
			URI = ValueUtilities.UnpackString(uriBox);
		}

		/// <summary>
		/// Resolves a certificate the processor asks for. It first searches the native known
		/// certificates. If none matches, it asks the listener to download the certificate and
		/// searches again only if the known-certificate list grew. ReleaseObj stays false, so the
		/// processor does not take ownership of the returned instance.
		/// </summary>
		internal void tsbJAdESRetrieveCertificateEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, string URI, SBJAdESCore.TElJAdESCertificateId CertID, ref SBX509.TElX509Certificate Cert, ref bool ReleaseObj)
		{
			JadesSignatureComponent self = this;
			Cert = null;
			ReleaseObj = false;
			int index, last;
			// The do-while with last incremented walks index from 0 to Count-1 and is skipped when
			// the list is empty. The other loops in this class use the same pattern.
			if (StreamUtils.IsNotNull(CertID))
			{
				last = FNativeKnownCertificates.Count - 1;
				index = 0;
				if (index <= last)
				{
				    last++;
				    do
				    {
						if (CertID.IsMatch(FNativeKnownCertificates[index]))
						{
							Cert = FNativeKnownCertificates[index];
							return;
						}
					    index++;
				    }
				    while (index != last);
				}
			}
			// The listener's chosen action is not read back here; new data is detected only by
			// comparing list sizes below.
			RaiseChainElementDownload(1, URI);
			// Equal counts mean the listener added nothing, so Cert stays null and the processor
			// gets no certificate.
			if ((KnownCertificateList.Count == FNativeKnownCertificates.Count))
			{
				return;
			}
			    // Bring certificates the listener added into the native list before searching
			    // again.
			    self.CopyKnownCertificates();
			if (StreamUtils.IsNotNull(CertID))
			{
				last = FNativeKnownCertificates.Count - 1;
				index = 0;
				if (index <= last)
				{
				    last++;
				    do
				    {
						if (CertID.IsMatch(FNativeKnownCertificates[index]))
						{
							Cert = FNativeKnownCertificates[index];
							return;
						}
					    index++;
				    }
				    while (index != last);
				}
			}
			else
			{
				// With no CertID to match, the last native certificate is returned. After a
				// successful copy this is the last one in the list. Example: 2 native before, 3
				// known after the download, so after the copy index 2 is chosen.
				index = FNativeKnownCertificates.Count - 1;
				Cert = FNativeKnownCertificates[index];
			}
		}

		/// <summary>
		/// CRL counterpart of the certificate lookup: search native CRLs by CRLRef, raise a
		/// download with element type 2, then search again only if KnownCrlList grew. If nothing
		/// matches, CRL stays null.
		/// </summary>
		internal void tsbJAdESRetrieveCRLEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, string URI, SBJAdESCore.TElJAdESCRLReference CRLRef, ref SBCRL.TElAbstractCRL CRL, ref bool ReleaseObj)
		{
			JadesSignatureComponent self = this;
			CRL = null;
			ReleaseObj = false;
			int index;
			int last = FNativeKnownCRLs.Count - 1;
			index = 0;
			if (index <= last)
			{
			    last++;
			    do
			    {
					if (CRLRef.IsMatch(FNativeKnownCRLs[index]))
					{
						CRL = FNativeKnownCRLs[index];
						return;
					}
				    index++;
			    }
			    while (index != last);
			}
			RaiseChainElementDownload(2, URI);
			if ((KnownCrlList.Count == FNativeKnownCRLs.Count))
			{
				return;
			}
			    self.CopyKnownCrls();
			last = FNativeKnownCRLs.Count - 1;
			index = 0;
			if (index <= last)
			{
			    last++;
			    do
			    {
					if (CRLRef.IsMatch(FNativeKnownCRLs[index]))
					{
						CRL = FNativeKnownCRLs[index];
						return;
					}
				    index++;
			    }
			    while (index != last);
			}
		}

		/// <summary>
		/// OCSP counterpart: search by OCSPRef, raise a download with element type 3, then copy and
		/// search again only if KnownOcspList grew. If nothing matches, OCSPResponse stays null.
		/// </summary>
		internal void tsbJAdESRetrieveOCSPResponseEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, string URI, SBJAdESCore.TElJAdESOCSPReference OCSPRef, ref SBOCSPClient.TElOCSPResponse OCSPResponse, ref bool ReleaseObj)
		{
			JadesSignatureComponent self = this;
			OCSPResponse = null;
			ReleaseObj = false;
			int index;
			int last = FNativeKnownOCSPs.Count - 1;
			index = 0;
			if (index <= last)
			{
			    last++;
			    do
			    {
					if (OCSPRef.IsMatch(FNativeKnownOCSPs[index]))
					{
						OCSPResponse = FNativeKnownOCSPs[index];
						return;
					}
				    index++;
			    }
			    while (index != last);
			}
			RaiseChainElementDownload(3, URI);
			if ((KnownOcspList.Count == FNativeKnownOCSPs.Count))
			{
				return;
			}
			    self.CopyKnownOcsps();
			last = FNativeKnownOCSPs.Count - 1;
			index = 0;
			if (index <= last)
			{
			    last++;
			    do
			    {
					if (OCSPRef.IsMatch(FNativeKnownOCSPs[index]))
					{
						OCSPResponse = FNativeKnownOCSPs[index];
						return;
					}
				    index++;
			    }
			    while (index != last);
			}
		}

		/// <summary>
		/// Lets the listener edit the HTTP request target through the "(request target)" field. It
		/// joins method and URI into one string, then splits the edited string back at its first
		/// space.
		/// </summary>
		internal void tsbJAdESHTTPHeaderRequestTargetNeededEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, ref string RequestMethod, ref string RequestURI)
		{
			string[] valueBox;
			string target;
			// A space is inserted only when both parts are non-empty. Otherwise the one non-empty
			// part (or an empty string) is passed on as it is.
			if ((!ValueUtilities.IsNullOrEmptyString(RequestMethod) & !ValueUtilities.IsNullOrEmptyString(RequestURI)))
			{
				target = RequestMethod + " " + RequestURI;
			}
			else
			{
				target = RequestMethod + RequestURI;
			}
			valueBox = ValueUtilities.PackString(target);
			RaiseHttpHeaderFieldNeeded("(request target)", valueBox);
			target = ValueUtilities.UnpackString(valueBox);
			// Example: "POST /api/sign" splits into RequestMethod "POST" and RequestURI
			// "/api/sign". Text with no space goes wholly into RequestMethod, and RequestURI
			// becomes empty.
			int spacePos = ValueUtilities.IndexOfOrdinal(target, new string(' ', 1));
			if (spacePos >= ValueUtilities.Zero())
			{
				RequestMethod = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(target, ValueUtilities.Zero(), spacePos - ValueUtilities.Zero()));
				RequestURI = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(target, spacePos + 1));
			}
			else
			{
				RequestMethod = target;
				RequestURI = "";
			}
		}

		/// <summary>
		/// Asks the listener for the value of a signed HTTP header field and writes the answer back
		/// into FieldValues.
		/// </summary>
		internal void tsbJAdESHTTPHeaderFieldNeededEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, string FieldName, SBStringList.TElStringList FieldValues)
		{
			// The list's Text is passed as one string, and a single string comes back.
			string[] valueBox = ValueUtilities.PackString(FieldValues.Text);
			RaiseHttpHeaderFieldNeeded(FieldName, valueBox);
			{
				string[] parts;
				string value = ValueUtilities.UnpackString(valueBox);
				{
					int i;
					int commaPos = ValueUtilities.IndexOfOrdinal(value, new string(',', 1));
					// A comma-separated answer becomes one trimmed list item per part, with empty
					// parts dropped. Example: "a, b,,c" gives the items a, b and c.
					if (commaPos >= ValueUtilities.Zero())
					{
						FieldValues.Clear();
						parts = SBStrUtils.__Global.StringSplit(value, ',', true);
						if ((parts != null))
						{
							for (i = 0; i < parts.Length; i++)
							{
								value = ValueUtilities.TrimOrEmpty(parts[i]);
								if (!ValueUtilities.IsNullOrEmptyString(value))
								{
									FieldValues.Add(value);
								}
							}
						}
					}
					else
					{
						// Without a comma the answer is assigned through Text, which may still
						// produce several lines if the string contains line breaks.
						FieldValues.Text = value;
					}
				}
			}
		}

		/// <summary>
		/// The listener may change the base64 flag for the referenced object. The bytes returned to
		/// the processor always come from this component's own input (inputData, inputFileName or
		/// inputStream), whatever URI is requested.
		/// </summary>
		internal void tsbJAdESObjectNeededEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, string URI, string AContentType, ref bool b64, ref byte[] Data)
		{
			bool[] b64Box = ValueUtilities.PackBool(b64);
			RaiseObjectNeeded(URI, AContentType, b64Box);
			b64 = ValueUtilities.UnpackBool(b64Box);
			Data = StreamUtils.LoadInputData(inputData, inputFileName, inputStream, TempDirectory, false);
		}

		/// <summary>
		/// Runs before the processor validates a certificate with its own validator. It configures
		/// that validator and attaches it to ChainValidator, but only when no shared
		/// FCertificateValidator is active; the shared one is configured by its owner.
		/// </summary>
		internal void tsbJAdESBeforeCertificateValidateEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, SBX509.TElX509Certificate Cert, SBCertValidator.TElX509CertificateValidator CertValidator)
		{
			JadesSignatureComponent self = this;
			if (StreamUtils.IsNotNull(FCertificateValidator))
			{
				return;
			}
			        self.ApplyCertValidatorSettings(CertValidator);
			        ChainValidator.Attach(CertValidator);
			// Allows CRL lookup by issuer name when the certificate carries no distribution point.
			CertValidator.LookupCRLByNameIfDPNotPresent = true;
		}

		/// <summary>
		/// Paired with the before-callback: it stores the outcome on ActiveNewSignature and
		/// detaches the validator attached there. It is skipped under the same condition, so Attach
		/// and Detach stay balanced.
		/// </summary>
		internal void tsbJAdESAfterCertificateValidateEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, SBX509.TElX509Certificate Cert, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TSBCertificateValidity Validity, int Reason)
		{
			if (StreamUtils.IsNotNull(FCertificateValidator))
			{
				return;
			}
			ActiveNewSignature.UpdateChainValidationResult(CertValidator, Validity, Reason);
			ChainValidator.Detach(CertValidator);
		}

		/// <summary>
		/// Forwards the start of a timestamp check, converting TimestampType through
		/// JAdESConversions.MapHashAlgorithm. The handler may change both ref flags to skip
		/// signature or chain checks.
		/// </summary>
		internal void tsbJAdESTimestampValidationStartEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType, ref bool ValidateSignature, ref bool ValidateChain)
		{
			JadesSignatureComponent self = this;
			self.DoTimestampValidationStart(TSPInfo, JAdESConversions.MapHashAlgorithm(TimestampType), ref ValidateSignature, ref ValidateChain);
		}

		/// <summary>
		/// Converts the timestamp outcome into a code: 0 when its signature is valid, 2 when it is
		/// invalid but TSPInfo exists, 4 when TSPInfo is null. The code is passed on with the chain
		/// result.
		/// </summary>
		internal void tsbJAdESTimestampValidationResultEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason)
		{
			    JadesSignatureComponent self = this;
			int validity;
			if (SignatureValid)
			{
				validity = 0;
			}
			else
			{
				if (StreamUtils.IsNotNull(TSPInfo))
				{
					validity = 2;
				}
				else
				{
					validity = 4;
				}
			}
			        // FCertificateValidator is passed as it stands and is null outside the
			        // shared-validator scope.
			        self.DoTimestampValidationResult(TSPInfo, FCertificateValidator, validity, ChainValidity, ChainReason);
		}

		/// <summary>
		/// Lets the listener judge an external object by its hash. The numeric hash algorithm is
		/// turned into a name first, and the listener's verdict is written back through Valid.
		/// </summary>
		internal void tsbJAdESObjectValidateEventCallback(object Sender, SBJAdES.TElJAdESSignatureInfo Signature, string URI, string AContentType, int HashAlgorithm, byte[] Hash, bool b64, ref bool Valid)
		{
			bool[] validBox = ValueUtilities.PackBool(Valid);
			RaiseObjectValidate(URI, AContentType, CryptoHelpers.GetHashAlgorithmName(HashAlgorithm), Hash, b64, validBox);
			Valid = ValueUtilities.UnpackBool(validBox);
		}

		/// <summary>
		/// Opens the document on the first call only. It reads input, builds the signature list,
		/// raises Loaded, may validate everything, and may extract the payload. Every successful
		/// call raises openCount, so each Load needs a matching EndOperation.
		/// </summary>
		protected internal void Load(bool requireInput, bool skipValidation)
		{
			JadesSignatureComponent self = this;
			if ((openCount == 0))
			{
				LoadInputData(requireInput);
				try
				{
					// Signatures are extracted before the Loaded event so that listeners see a
					// populated list.
					self.ExtractAllSignatures();
					RaiseLoadedEvent();
					// Validation runs only when it is not skipped, Closing is set and at least one
					// signature was found.
					if ((!skipValidation & Closing & (NewSignatures.Count > 0)))
					{
						ValidateAllSignatures();
					}
					// The payload is extracted only for enveloping signatures (not Detached) whose
					// first entry has SignedDataType 0.
					if ((extractPayload && !FSignatureProcessor.Detached && (NewSignatures.Count > 0) && ((JAdESSignatureCoreList)(object)NewSignatures).GetSignatureAt(0).SignedDataType == 0))
					{
						SigningData = StreamUtils.SaveBytesData(FSignatureProcessor.Payload, ProxyHost, InputStream2, TempDirectory);
						NotifyNotification("PayloadExtracted", "");
					}
				}
				catch (SecureBlackboxErrorBase)
				{
					// Component errors pass through unchanged; any other exception is wrapped with
					// a load-failure message. When this happens openCount is not incremented.
					throw;
				}
				catch (System.Exception ex)
				{
					StreamUtils.ThrowWithMessage(ex, "Failed to load the file");
				}
			}
			openCount++;
		}

		/// <summary>
		/// Ends one nesting level. Saving happens only when this call brings openCount to 0 and
		/// save is true. Example: Load, Load, EndOperation(true), EndOperation(true) saves once, on
		/// the second end.
		/// </summary>
		protected internal void EndOperation(bool save)
		{
			openCount--;
			if (((openCount == 0) & save))
			{
				SaveSignatures();
			}
			// An unmatched end drives the count to -1; it is clamped back to 0 and no save
			// happens.
			if ((openCount < 0))
			{
				openCount = 0;
			}
		}

		/// <summary>
		/// Maps a flat signature index to the processor's signature tree in depth-first pre-order,
		/// the same order ExtractSignature uses to fill NewSignatures. Example: top-level A with
		/// countersignature A1, then top-level B: index 0 is A, 1 is A1, 2 is B.
		/// </summary>
		protected internal SBJAdES.TElJAdESSignatureInfo GetNativeSignature(int SigIndex)
		{
			JadesSignatureComponent.SignatureIndexCursor cursor;
			SBJAdES.TElJAdESSignatureInfo sig;
			int i;
			JadesSignatureComponent.SignatureIndexCursor empty;
			empty = default(JadesSignatureComponent.SignatureIndexCursor);
			cursor = empty;
			cursor.Index = SigIndex;
			SBJAdES.TElJAdESSignatureInfo result = null;
			// Each visited node uses up one unit of cursor.Index; the node at which the cursor
			// reaches 0 is the match.
			for (i = 0; ((cursor.Index >= 0) & i < FSignatureProcessor.SignatureCount); i++)
			{
				sig = FSignatureProcessor[i];
				if ((cursor.Index == 0))
				{
					result = sig;
					return result;
				}
				cursor.Index = cursor.Index - 1;
				result = FindCountersignature(ref cursor, sig);
				if (StreamUtils.IsNotNull(result))
				{
					return result;
				}
			}
			// Reached for a negative index, or one past the last node of the tree.
			ValueUtilities.ThrowError("Index out of bounds");
			return result;
		}

		/// <summary>
		/// Appends one signature and then, recursively, its countersignatures to NewSignatures,
		/// copying header, certificate, policy and level data from the native signature info.
		/// ParentSigIndex is -1 for top-level signatures and otherwise the NewSignatures index of
		/// the parent.
		/// </summary>
		protected internal void ExtractSignature(int ParentSigIndex, SBJAdES.TElJAdESSignatureInfo Sig)
		{
			JadesSignatureComponent self = this;
			JadesSignatureComponent.SignatureExtractionContext context;
			JAdESSignatureCore signature;
			SBJAdESCore.TElJAdESSigPolicyQualifier qualifier;
			int i, sigIndex;
			JadesSignatureComponent.SignatureExtractionContext empty;
			empty = default(JadesSignatureComponent.SignatureExtractionContext);
			context = empty;
			context.Sig = Sig;
			context.Owner = this;
			// The new entry's index is the list size before it is appended; countersignatures
			// receive this as their parent index.
			sigIndex = NewSignatures.Count;
			signature = new JAdESSignatureCore();
			object obj;
			try
			{
				if ((ParentSigIndex >= 0))
				{
					// A countersignature records its parent's FullUri.
					signature.Uri2 = NewSignatures.GetEntry(ParentSigIndex).FullUri;
				}
			}
			catch (System.Exception)
			{
				{
					// If reading the parent entry fails, the new entry is disposed before
					// rethrowing, because it has not yet been handed to the list.
					obj = signature;
					ValueUtilities.DisposeAndNull(ref obj);
					signature = (JAdESSignatureCore)obj;
					throw;
				}
			}
			NewSignatures.AppendReference(signature);
			signature.Validator = this;
			signature.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(context.Sig.HashAlgorithm);
			signature.PssUsed = context.Sig.PSSUsed;
			signature.VersionValue = JAdESConversions.GetJAdESVersion(context.Sig.JAdESVersion);
			signature.ObjectTypeValue = context.Sig.ObjectType;
			signature.ContentTypeValue = context.Sig.ContentType;
			signature.DataBase64Enabled = context.Sig.DataBase64;
			signature.SignedDataBytes = SBStrUtils.__Global.StrToUTF8(context.Sig.EncodedSignature);
			signature.KeyIdValue = context.Sig.SigningCertificateInfo.KeyId;
			signature.CertUrl = context.Sig.SigningCertificateInfo.URL;
			// Only the first signing-certificate digest is kept, together with its algorithm name.
			if ((context.Sig.SigningCertificateInfo.DigestCount > 0))
			{
				signature.CertThumbprintBytes = ValueUtilities.CloneBytes(context.Sig.SigningCertificateInfo[0]);
				signature.ThumbprintHashAlgorithm = CryptoHelpers.GetHashAlgorithmName(context.Sig.SigningCertificateInfo.get_DigestAlgorithms(0));
			}
			if ((context.Sig.SigningCertificateInfo.Certificates.Count > 0))
			{
				self.RegisterEmbeddedCertificates(context.Sig.SigningCertificateInfo.Certificates);
			}
			// Checked from the highest level down, so the first match wins: LTA 5, LT 4, T 3, B 2,
			// anything else 1.
			if (context.Sig.IsBaselineLTA())
			{
				signature.LevelValue = 5;
			}
			else
			{
				if (context.Sig.IsBaselineLT())
				{
					signature.LevelValue = 4;
				}
				else
				{
					if (context.Sig.IsBaselineT())
					{
						signature.LevelValue = 3;
					}
					else
					{
						if (context.Sig.IsBaselineB())
						{
							signature.LevelValue = 2;
						}
						else
						{
							signature.LevelValue = 1;
						}
					}
				}
			}
			if ((StreamUtils.IsNotNull(context.Sig.ProtectedHeader) && (context.Sig.ProtectedHeader.Count > 0)))
			{
				signature.ProtectedHeaderValue = context.Sig.ProtectedHeader.Write();
			}
			if ((StreamUtils.IsNotNull(context.Sig.UnprotectedHeader) && (context.Sig.UnprotectedHeader.Count > 0)))
			{
				signature.UnprotectedHeaderValue = context.Sig.UnprotectedHeader.Write();
			}
			signature.SignedDataTypeValue = JAdESConversions.GetJAdESSignedDataType(context.Sig.SignedDataType);
			int last;
			// Level 1 entries skip the detailed copy below; only the signer certificate and
			// countersignatures are handled for them.
			if ((signature.LevelValue != 1))
			{
				signature.CreationDate = context.Sig.ClaimedSigningTime;
				signature.SignedDataText = JAdESConversions.SaveJAdESObjectToString(context.Sig.SignedData);
				signature.SignatureValidFlag = context.Sig.CountersignatureCount > 0;
				signature.ChainValidFlag = (context.Sig.SignedDataTimestampCount > 0) | (context.Sig.SignatureTimestampCount > 0) | (context.Sig.SigAndRefsTimestampCount > 0) | (context.Sig.RefsOnlyTimestampCount > 0) | (context.Sig.ArchiveTimestampCount > 0);
				// Any signature timestamp raises a lower level to 3; LT or LTA set above is kept.
				if ((context.Sig.SignatureTimestampCount > 0) && (signature.LevelValue < 3))
				{
					signature.LevelValue = 3;
				}
				signature.ProductionPlaceText = JAdESConversions.SaveJAdESObjectToString(context.Sig.ProductionPlace);
				// Policy identifier, description and digest are read from PolicyId without a null
				// check on it.
				signature.SigPolicyIdentifier = context.Sig.PolicyId.Id.Id;
				signature.PolicyDescriptionText = context.Sig.PolicyId.Id.Description;
				signature.PolicyHashBytes = ValueUtilities.CloneBytes(context.Sig.PolicyId.DigestValue);
				signature.PolicyHashAlgorithmName = CryptoHelpers.GetHashAlgorithmName(context.Sig.PolicyId.DigestAlgorithm);
				// Each qualifier overwrites the values set by the ones before it, but empty values
				// never overwrite. The last non-empty URI, explicit text, organization and notice
				// numbers are the ones kept.
				last = context.Sig.PolicyId.SigPolicyQualifiers.Count - 1;
				i = 0;
				if (i <= last)
				{
				    last++;
				    do
				    {
						qualifier = context.Sig.PolicyId.SigPolicyQualifiers[i];
						if (!ValueUtilities.IsNullOrEmptyString(qualifier.SPURI))
						{
							signature.SigPolicyUriText = qualifier.SPURI;
						}
						if ((!qualifier.SPUserNotice.IsEmpty()))
						{
							if ((!ValueUtilities.IsNullOrEmptyString(qualifier.SPUserNotice.ExplicitText)))
							{
								signature.PolicyExplicitText = qualifier.SPUserNotice.ExplicitText;
							}
							if ((!ValueUtilities.IsNullOrEmptyString(qualifier.SPUserNotice.NoticeRef.Organization)))
							{
								signature.PolicyUnOrganization = qualifier.SPUserNotice.NoticeRef.Organization;
							}
							    {
							    int[] numbers = qualifier.SPUserNotice.NoticeRef.NoticeNumbers;
							    int count;
							    if ((numbers != null))
							    {
							        count = ((System.Array)numbers).Length;
							    }
							    else
							    {
							        count = 0;
							    }
							    if ((count > 0))
							    {
							        signature.PolicyNoticeNumbers = qualifier.SPUserNotice.NoticeRef.NoticeNumbers;
							    }
							    }
						}
					    i++;
				    }
				    while (i != last);
				}
				// Signer attributes and commitments are copied by serializing the native object to
				// a string and loading it into the entry's own JSON containers.
				JAdESConversions.LoadJAdESObjectFromString(signature.FSignerAttrs, JAdESConversions.SaveJAdESObjectToString(context.Sig.SignerAttrs));
				JAdESConversions.LoadJAdESArrayFromString(signature.FSignerCommitments, JAdESConversions.SaveJAdESArrayToString(context.Sig.SignerCommitments));
				RegisterEmbeddedObjects(ref context, signature);
				if (signature.IsChainValid)
				{
					// Embedded timestamps are registered only when IsChainValid holds for the
					// entry.
					RegisterEmbeddedTimestamps(ref context, sigIndex);
				}
			}
			// The signer certificate is set for every level, including level 1.
			self.SetSignatureSignerCertificate(signature, context.Sig.GetSigningCertificate());
			last = context.Sig.CountersignatureCount - 1;
			i = 0;
			if (i <= last)
			{
			    last++;
			    do
			    {
					// Recursion makes this entry the parent of each of its countersignatures,
					// which produces the pre-order that GetNativeSignature relies on.
					self.ExtractSignature(sigIndex, context.Sig[i]);
				    i++;
			    }
			    while (i != last);
			}
		}

		/// <summary>
		/// Rebuilds all per-document state from the processor. It clears embedded certificates,
		/// CRLs, OCSP responses, signatures and timestamps, then extracts each top-level signature
		/// with its countersignatures.
		/// </summary>
		protected internal void ExtractAllSignatures()
		{
			JadesSignatureComponent self = this;
			EmbeddedCertificates.Clear();
			EmbeddedCrls.Clear();
			EmbeddedOcsps.Clear();
			NewSignatures.Clear();
			// Points the active entry back at the template NewSignature so that no stale list
			// entry stays active.
			ActiveNewSignature = NewSignature;
			Timestamps.Clear();
			int i;
			int last = FSignatureProcessor.SignatureCount - 1;
			i = 0;
			if (i <= last)
			{
			    last++;
			    do
			    {
					self.ExtractSignature(-1, FSignatureProcessor[i]);
				    i++;
			    }
			    while (i != last);
			}
			ClientAuthRequestedFlag = false;
			NotifyNotification("SignaturesLoaded", "");
		}

		/// <summary>
		/// Copies validation options onto the processor. A zero ValidationTimeValue becomes
		/// DateTime.MinValue; otherwise the given moment is used.
		/// </summary>
		protected internal void ApplyValidationSettings(bool loadPayload)
		{
			if (ValueUtilities.IsZeroDate(ValidationTimeValue))
			{
				FSignatureProcessor.ValidationMoment = System.DateTime.MinValue;
			}
			else
			{
				FSignatureProcessor.ValidationMoment = ValidationTimeValue;
			}
			// AllowIncompleteChainFlag drives the processor's OfflineMode.
			FSignatureProcessor.OfflineMode = AllowIncompleteChainFlag;
			FSignatureProcessor.ForceCompleteChainValidation = ForceCompleteChainValidation;
			FSignatureProcessor.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
			// The payload is reloaded from this component's input only when the caller asks, which
			// is the case for detached signatures.
			if (loadPayload)
			{
				FSignatureProcessor.Payload = StreamUtils.LoadInputData(inputData, inputFileName, inputStream, TempDirectory, false);
			}
		}

		/// <summary>
		/// Validates one NewSignatures entry. It lets the listener skip the check or the chain
		/// check, verifies the signature value, then checks the chain and timestamps (level above
		/// 1) or only the certificate chain (level 1). The results are recorded on the entry.
		/// </summary>
		protected internal void ValidateSignature(int sigIndex)
		{
			JadesSignatureComponent self = this;
			JAdESSignatureCore signature;
			SBJAdES.TElJAdESSignatureInfo sigInfo;
			SBX509.TElX509Certificate cert;
			bool doValidate, validateChain;
			bool[] validateBox, chainBox, cancelBox;
			SBJAdES.TSBJAdESValidity validity;
			int reason = 0;
			// Making this entry active lets the after-validate callback store chain results on it.
			ActiveNewSignature = NewSignatures.GetEntry(sigIndex);
			signature = ((JAdESSignatureCoreList)(object)NewSignatures).GetSignatureAt(sigIndex);
			sigInfo = self.GetNativeSignature(sigIndex);
			signature.ResetChainState();
			cert = sigInfo.GetSigningCertificate();
			self.SetSignatureSignerCertificate(signature, cert);
			// If the certificate is not found but Included has the bit with value 4 set, the
			// issuer DN and serial number are recorded so the signer can still be identified.
			if ((StreamUtils.IsNotNull(cert) ? false : (sigInfo.SigningCertificateInfo.Included & 4) > 0))
			{
				signature.Reference = sigInfo.SigningCertificateInfo.IssuerRDN.SaveToDNString();
				signature.Data2 = ValueUtilities.CloneBytes(sigInfo.SigningCertificateInfo.SerialNumber);
			}
			doValidate = true;
			validateChain = true;
			validateBox = ValueUtilities.PackBool(doValidate);
			chainBox = ValueUtilities.PackBool(validateChain);
			NotifySignatureFound(sigIndex, signature.FullUri, signature.Reference2, signature.Data, signature.Payload2, (signature.ResultCode >= 0), validateBox, chainBox);
			doValidate = ValueUtilities.UnpackBool(validateBox);
			validateChain = ValueUtilities.UnpackBool(chainBox);
			// When the listener declines validation, the state becomes 3 for a negative ResultCode
			// and 1 otherwise, and the overall flag is cleared.
			if (!doValidate)
			{
				if ((signature.ResultCode < 0))
				{
					signature.SignatureValidityState = 3;
				}
				else
				{
					signature.SignatureValidityState = 1;
				}
				ClientAuthRequestedFlag = false;
				return;
			}
			cert = null;
			self.RaiseIntercept(0, Label + ".BeforeValidateSignature.JAdESSignatureInfo", sigInfo);
			try
			{
				self.CopyStoragesToNative();
				JadesSignatureComponent current = this;
				// The payload is reloaded only for detached signatures whose SignedDataType is 0.
				current.ApplyValidationSettings((FSignatureProcessor.Detached & (signature.SignedDataType == 0)));
				cert = sigInfo.GetSigningCertificate();
				// This first pass checks only the signature value: the chain and timestamp flags
				// are all false.
				validity = sigInfo.Validate(null, false, false, false, false, ref reason);
				if ((validity == SBJAdES.TSBJAdESValidity.jasvValid))
				{
					signature.SignatureValidityState = 0;
				}
				else
				{
					signature.SignatureValidityState = 2;
				}
			}
			catch (System.Exception)
			{
				// Any exception during the first pass is recorded as state 4 instead of
				// propagating.
				signature.SignatureValidityState = 4;
			}
			self.SetSignatureSignerCertificate(signature, cert);
			cancelBox = ValueUtilities.PackBool(false);
			NotifySignatureValidated(sigIndex, signature.FullUri, signature.Reference2, signature.Data, signature.Payload2, signature.SignatureValidityState, cancelBox);
			// A cancel from the listener aborts the whole validation by throwing.
			if (ValueUtilities.UnpackBool(cancelBox))
			{
				TspHelpers.ThrowCancelled();
			}
			// Chain and timestamp checks run only after the signature value itself has been found
			// valid.
			if ((signature.SignatureValidityState == 0))
			{
				if ((signature.Level != 1))
				{
					self.RaiseIntercept(0, Label + ".BeforeVerifyJAdES.JAdESSignatureProcessor", FSignatureProcessor);
					self.RaiseIntercept(0, Label + ".BeforeVerifyJAdES.JAdESSignatureInfo", sigInfo);
					self.CopyStoragesToNative();
					try
					{
						ValidateSignatureInfo(sigInfo, sigIndex, signature, validateChain, true);
					}
					finally
					{
						// Native storages are cleared even if chain validation throws.
						self.ClearNativeStorages();
					}
				}
				else
				{
					if (validateChain)
					{
						self.CopyStoragesToNative();
						try
						{
							ValidateSignatureCertificate(sigIndex, signature, cert, null);
						}
						finally
						{
							self.ClearNativeStorages();
						}
					}
				}
			}
			// Within ValidateAllSignatures this flag starts true, and any entry with an invalid
			// signature or a non-zero chain result clears it. It therefore stays true only if
			// every entry passed both checks.
			if (((signature.SignatureValidityState != 0) || !(signature.ChainValidityResult == 0)))
			{
				ClientAuthRequestedFlag = false;
			}
		}

		/// <summary>
		/// The Raise methods below forward to the Listener when one is set and do nothing
		/// otherwise; boxed arrays carry the listener's answers back.
		/// </summary>
		protected internal virtual void RaiseLoaded(bool[] cancel)
		{
			if (Listener != null)
			{
				((object)Listener as IXmlObjectEvents).FireLoaded(cancel);
			}
		}

		protected internal virtual void RaiseChainElementStore(int elementType, byte[] elementData, string[] uri)
		{
			if (Listener != null)
			{
				((object)Listener as IXmlObjectEvents).FireChainElementStore(elementType, elementData, uri);
			}
		}

		/// <summary>
		/// Passes empty strings for the two middle arguments. The action box starts at 0 and is not
		/// read back after the call.
		/// </summary>
		protected internal virtual void RaiseChainElementDownload(int elementType, string uri)
		{
			if (Listener != null)
			{
				{
					int[] action = ValueUtilities.PackInt(0);
					Listener.FireChainElementDownload(elementType, "", "", uri, action);
				}
			}
		}

		protected internal virtual void RaiseObjectNeeded(string uri, string contentType, bool[] base64)
		{
			if (Listener != null)
			{
				((object)Listener as IXmlObjectEvents).FireObjectNeeded(uri, contentType, base64);
			}
		}

		protected internal virtual void RaiseHttpHeaderFieldNeeded(string fieldName, string[] fieldValues)
		{
			if (Listener != null)
			{
				((object)Listener as IXmlObjectEvents).FireHTTPHeaderFieldNeeded(fieldName, fieldValues);
			}
		}

		protected internal virtual void RaiseObjectValidate(string uri, string contentType, string hashAlgorithm, byte[] hash, bool base64, bool[] valid)
		{
			if (Listener != null)
			{
				((object)Listener as IXmlObjectEvents).FireObjectValidate(uri, contentType, hashAlgorithm, hash, base64, valid);
			}
		}

		/// <summary>
		/// Supplies the list type that the casts to JAdESSignatureCoreList elsewhere depend on.
		/// </summary>
		protected internal override ConfigEntryList CreateSignatureList()
		{
			ConfigEntryList result = new JAdESSignatureCoreList();
			return result;
		}

		/// <summary>
		/// Input text is the UTF-8 decoding of RawCertificate, the same buffer that LoadInputData
		/// reads when no file or stream is given.
		/// </summary>
		public string GetInputText()
		{
			string result = SBStrUtils.__Global.UTF8ToStr(RawCertificate);
			return result;
		}

		public void SetInputText(string value)
		{
			RawCertificate = SBStrUtils.__Global.StrToUTF8(value);
		}

		/// <summary>
		/// Output text is the UTF-8 decoding of SigningData, which SaveSignatures and payload
		/// extraction fill.
		/// </summary>
		public string GetDataText()
		{
			string result = SBStrUtils.__Global.UTF8ToStr(SigningData);
			return result;
		}

		public string GetLabel()
		{
			string result = label;
			return result;
		}

		public void SetLabel(string value)
		{
			label = value;
		}

		public bool GetCompactFormat()
		{
			bool result = compactFormat;
			return result;
		}

		public virtual void SetCompactFormat(bool value)
		{
			compactFormat = value;
		}

		/// <summary>
		/// Detached is stored on the processor itself, so InitializeProcessor (and therefore
		/// ClearState) resets it.
		/// </summary>
		public bool GetDetached()
		{
			bool result = FSignatureProcessor.Detached;
			return result;
		}

		public void SetDetached(bool value)
		{
			FSignatureProcessor.Detached = value;
		}

		public bool GetFlattened()
		{
			bool result = flattened;
			return result;
		}

		public void SetFlattened(bool value)
		{
			flattened = value;
		}

		public string GetInputFileName()
		{
			string result = inputFileName;
			return result;
		}

		public void SetInputFileName(string value)
		{
			inputFileName = value;
		}

		public System.IO.Stream GetInputStream2()
		{
			System.IO.Stream result = inputStream;
			return result;
		}

		public void SetInputStream2(System.IO.Stream value)
		{
			inputStream = value;
		}

		public byte[] GetInputData()
		{
			byte[] result = inputData;
			return result;
		}

		public void SetInputData(byte[] value)
		{
			// The array is cloned, so later changes to the caller's array do not affect the stored
			// input.
			inputData = ValueUtilities.CloneBytes(value);
		}

		/// <summary>
		/// DataText reads and writes inputData as UTF-8, the same buffer as InputData, which is
		/// used for the payload and external objects.
		/// </summary>
		public string GetDataTextFromBytes()
		{
			string result = SBStrUtils.__Global.UTF8ToStr(inputData);
			return result;
		}

		public void SetDataTextToBytes(string value)
		{
			inputData = SBStrUtils.__Global.StrToUTF8(value);
		}

		public bool GetExtractPayload()
		{
			bool result = extractPayload;
			return result;
		}

		public void SetExtractPayload(bool value)
		{
			extractPayload = value;
		}

		/// <summary>
		/// Returns ActiveSignatures cast to the list type created by CreateSignatureList.
		/// </summary>
		public JAdESSignatureCoreList GetSignatures()
		{
			JAdESSignatureCoreList result = (JAdESSignatureCoreList)(object)ActiveSignatures;
			return result;
		}

		/// <summary>
		/// The "JAdESOptions" key, matched case-insensitively, reads the processor's options
		/// through the descriptor's converter; every other key goes to the base class.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "JAdESOptions"))
			{
				result = GetConverter().FormatString(JAdESConversions.FormatEncodingOptions(FSignatureProcessor.JAdESOptions));
			}
			else
			{
				result = base.GetConfig(name);
			}
			return result;
		}

		/// <summary>
		/// Writing "JAdESOptions" parses the value into processor options; every other key goes to
		/// the base class.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "JAdESOptions"))
			{
				FSignatureProcessor.JAdESOptions = JAdESConversions.ParseEncodingOptions(GetConverter().FormatRaw(value));
			}
			else
			{
				base.SetConfig(name, value);
			}
		}

		/// <summary>
		/// After the base state is cleared, a new processor with default settings replaces the old
		/// one.
		/// </summary>
		protected internal override void ClearState()
		{
			JadesSignatureComponent self = this;
			base.ClearState();
			self.InitializeProcessor();
		}

		public JadesSignatureComponent(object owner, object context) : base(owner, context)
		{
			JadesSignatureComponent self = this;
			// Both fields are nulled first so that InitializeProcessor finds nothing to dispose.
			FSignatureProcessor = null;
			FCertificateValidator = null;
			self.InitializeProcessor();
		}

		/// <summary>
		/// Disposes the processor and any shared validator before the base class releases its own
		/// resources.
		/// </summary>
		public override void DisposeManaged()
		{
			object obj = FSignatureProcessor;
			ValueUtilities.DisposeAndNull(ref obj);
			FSignatureProcessor = (SBJAdES.TElJAdESSignatureProcessor)obj;
			obj = FCertificateValidator;
			ValueUtilities.DisposeAndNull(ref obj);
			FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
			base.DisposeManaged();
		}

		/// <summary>
		/// Descriptor for this abstract component type. Its single static instance also serves as
		/// the value converter (see GetConverter).
		/// </summary>
		public class FormatDescriptor : ValidationSession.ValidationSessionFactory
		{
			public static readonly JadesSignatureComponent.FormatDescriptor Instance54;

			static FormatDescriptor()
			{
				Instance54 = new JadesSignatureComponent.FormatDescriptor();
			}

			protected internal FormatDescriptor() : base()
			{
			}

			public override System.Type GetComponentType()
			{
				return typeof(JadesSignatureComponent);
			}

			/// <summary>
			/// The type is abstract, so the descriptor cannot create an instance and throws.
			/// </summary>
			public override object CreateComponent(object owner, object context)
			{
				throw new System.Exception("abstract method");
			}

			public override void Open2()
			{
				JadesSignatureComponent.RegisterDescriptor(this);
			}

			public override void Close2()
			{
				JadesSignatureComponent.UnregisterDescriptor(this);
			}
		}

		public static void RegisterFormat()
		{
			RegisterDescriptor(JadesSignatureComponent.FormatDescriptor.Instance54);
		}

		public static void UnregisterFormat()
		{
			UnregisterDescriptor(JadesSignatureComponent.FormatDescriptor.Instance54);
		}

		/// <summary>
		/// Opens with input required and validation allowed; it must be matched by Close.
		/// </summary>
		[MethodInfoAttribute("Open")]
		public void Open()
		{
			JadesSignatureComponent self = this;
			self.Load(true, false);
		}

		/// <summary>
		/// Closes one Open; output is written only when this closes the outermost level and save is
		/// true.
		/// </summary>
		[MethodInfoAttribute("Close")]
		public void Close(bool save)
		{
			JadesSignatureComponent self = this;
			self.EndOperation(save);
		}

		/// <summary>
		/// Reloads the document without automatic validation and validates only the signature whose
		/// name matches signatureLabel. The finally block resets the active entry and ends the
		/// operation without saving.
		/// </summary>
		[MethodInfoAttribute("Revalidate")]
		public void Revalidate(string signatureLabel)
		{
			JadesSignatureComponent self = this;
			// Output bytes are cleared first, so no earlier output remains after the revalidation.
			SigningData = ValueUtilities.EmptyBytes();
			try
			{
				self.Load(true, true);
				try
				{
					int index = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(signatureLabel));
					if (index < 0)
					{
						// An unknown label triggers the invalid-label error; the bounds check
						// below also throws if that call returns.
						TspHelpers.RaiseInvalidEntityLabel();
					}
					if ((((index < 0) | (index >= NewSignatures.Count))))
					{
						ValueUtilities.ThrowError("Failed to load signature data");
					}
					self.ValidateSignature(index);
				}
				finally
				{
					ActiveNewSignature = NewSignature;
					self.EndOperation(false);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}

		public JAdESSignatureCoreList Signatures
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetSignatures();
			}
		}

		public string InputText
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetInputText();
			}
			set
			{
				JadesSignatureComponent self = this;
				self.SetInputText(value);
			}
		}

		public string OutputText
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetDataText();
			}
		}

		public string Label3
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetLabel();
			}
			set
			{
				JadesSignatureComponent self = this;
				self.SetLabel(value);
			}
		}

		public bool CompactFormat
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetCompactFormat();
			}
			set
			{
				SetCompactFormat(value);
			}
		}

		public bool Flattened
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetFlattened();
			}
			set
			{
				JadesSignatureComponent self = this;
				self.SetFlattened(value);
			}
		}

		public bool Detached
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetDetached();
			}
			set
			{
				JadesSignatureComponent self = this;
				self.SetDetached(value);
			}
		}

		public string InputFileName
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetInputFileName();
			}
			set
			{
				JadesSignatureComponent self = this;
				self.SetInputFileName(value);
			}
		}

		public System.IO.Stream InputStream4
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetInputStream2();
			}
			set
			{
				JadesSignatureComponent self = this;
				self.SetInputStream2(value);
			}
		}

		public byte[] InputData
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetInputData();
			}
			set
			{
				JadesSignatureComponent self = this;
				self.SetInputData(value);
			}
		}

		public string DataText
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetDataTextFromBytes();
			}
			set
			{
				JadesSignatureComponent self = this;
				self.SetDataTextToBytes(value);
			}
		}

		public bool ExtractPayload
		{
			get
			{
				JadesSignatureComponent self = this;
				return self.GetExtractPayload();
			}
			set
			{
				JadesSignatureComponent self = this;
				self.SetExtractPayload(value);
			}
		}

		/// <summary>
		/// The static descriptor instance acts as the converter used by GetConfig and SetConfig.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return JadesSignatureComponent.FormatDescriptor.Instance54;
		}

		public static void RegisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			ValidationSession.ValidationSessionFactory.Instance3.Open2();
		}

		public static void UnregisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			ValidationSession.ValidationSessionFactory.Instance3.Close2();
		}

		/// <summary>
		/// Chooses one input source and loads it into the processor. ServerUrl is read as a file,
		/// otherwise RawCertificate is used when CertificateStream is null, otherwise the stream is
		/// read. Empty input resets the processor but keeps its Detached and JAdESOptions settings.
		/// </summary>
		internal void LoadInputData(bool requireInput)
		{
			JadesSignatureComponent self = this;
			SigningData = ValueUtilities.EmptyBytes();
			bool fileAndOther;
			// A conflict exists when ServerUrl is set along with CertificateStream or a non-empty
			// RawCertificate, or when CertificateStream and a non-empty RawCertificate are both
			// set.
			if (!ValueUtilities.IsNullOrEmptyString(ServerUrl))
			{
				if (CertificateStream != null)
				{
					fileAndOther = true;
				}
				else
				{
					byte[] raw = RawCertificate;
					int rawLength;
					if (raw != null)
					{
						rawLength = ((System.Array)raw).Length;
					}
					else
					{
						rawLength = 0;
					}
					fileAndOther = rawLength > 0;
				}
			}
			else
			{
				fileAndOther = false;
			}
			bool conflict;
			if (fileAndOther)
			{
				conflict = true;
			}
			else
			{
				if (CertificateStream != null)
				{
					byte[] rawData = RawCertificate;
					int rawDataLength;
					if (rawData != null)
					{
						rawDataLength = ((System.Array)rawData).Length;
					}
					else
					{
						rawDataLength = 0;
					}
					conflict = rawDataLength > 0;
				}
				else
				{
					conflict = false;
				}
			}
			if (conflict)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			// A non-empty ServerUrl must name an existing file before anything is read.
			if ((!ValueUtilities.IsNullOrEmptyString(ServerUrl) & !System.IO.File.Exists(ServerUrl)))
			{
				ValueUtilities.ThrowWithCode(53477377, "The input file does not exist");
			}
			try
			{
				System.IO.Stream stream;
				byte[] data = ValueUtilities.EmptyBytes();
				stream = null;
				if (!ValueUtilities.IsNullOrEmptyString(ServerUrl))
				{
					stream = StreamUtils.OpenReadStream(ServerUrl);
				}
				else
				{
					if (!StreamUtils.IsNotNull(CertificateStream))
					{
						data = RawCertificate;
					}
					else
					{
						stream = CertificateStream;
					}
				}
				bool detached;
				int options;
				string text;
				if (StreamUtils.IsNotNull(stream))
				{
					try
					{
						data = StreamUtils.ReadAllBytes(stream);
					}
					finally
					{
						// Only a stream opened here is disposed; the caller's CertificateStream is
						// left open.
						if ((object)stream != (object)CertificateStream)
						{
							{
								object obj = stream;
								ValueUtilities.DisposeAndNull(ref obj);
								stream = (System.IO.Stream)obj;
							}
						}
					}
				}
				bool missing;
				if (requireInput)
				{
					byte[] dataRef = data;
					int length;
					if (data != null)
					{
						length = ((System.Array)dataRef).Length;
					}
					else
					{
						length = 0;
					}
					// A null or zero-length result counts as missing when input is required.
					missing = length == 0;
				}
				else
				{
					missing = false;
				}
				if (missing)
				{
					ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
				}
				{
					byte[] dataCopy = data;
					int dataLength;
					if (data != null)
					{
						dataLength = ((System.Array)dataCopy).Length;
					}
					else
					{
						dataLength = 0;
					}
					if ((dataLength > 0))
					{
						{
							// Input is decoded as UTF-8 text before being parsed, so byte input
							// must hold the JSON or compact form as UTF-8.
							text = SBStrUtils.__Global.UTF8ToStr(data);
							FSignatureProcessor.LoadFromString(text);
						}
					}
					else
					{
						{
							// Reset would clear these two settings, so they are saved and put
							// back.
							detached = FSignatureProcessor.Detached;
							options = FSignatureProcessor.JAdESOptions;
							FSignatureProcessor.Reset();
							FSignatureProcessor.Detached = detached;
							FSignatureProcessor.JAdESOptions = options;
						}
					}
					self.RaiseIntercept(0, Label + ".AfterLoad.JAdESSignatureProcessor", FSignatureProcessor);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to load the message");
			}
		}

		/// <summary>
		/// Sends the "Loaded" notification, then lets the listener cancel. Cancelling throws error
		/// 1048582, which aborts Load before any validation.
		/// </summary>
		internal void RaiseLoadedEvent()
		{
			NotifyNotification("Loaded", "");
			bool cancel = false;
			bool[] cancelBox = ValueUtilities.PackBool(cancel);
			RaiseLoaded(cancelBox);
			cancel = ValueUtilities.UnpackBool(cancelBox);
			if ((cancel))
			{
				ValueUtilities.ThrowWithCode(1048582, "Cancelled by the user");
			}
		}

		/// <summary>
		/// Validates every entry with one shared validator. ClientAuthRequestedFlag starts true and
		/// ends as the combined result. Because FCertificateValidator is set throughout, the
		/// per-certificate callbacks stand aside and the helpers reuse it.
		/// </summary>
		internal void ValidateAllSignatures()
		{
			JadesSignatureComponent self = this;
			ClientAuthRequestedFlag = true;
			FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				ChainValidator.Attach(FCertificateValidator);
				int i;
				int last = NewSignatures.Count - 1;
				i = 0;
				if (i <= last)
				{
				    last++;
				    do
				    {
						self.ValidateSignature(i);
					    i++;
				    }
				    while (i != last);
				}
			}
			finally
			{
				// Cleanup runs even if a signature's validation throws: the active entry is reset,
				// the validator is detached and disposed, and BindActiveStores is called.
				ActiveNewSignature = NewSignature;
				ChainValidator.Detach(FCertificateValidator);
				{
					object obj = FCertificateValidator;
					ValueUtilities.DisposeAndNull(ref obj);
					FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
				}
				BindActiveStores();
			}
		}

		/// <summary>
		/// Writes all signatures to output in compact or JSON form. It must run only when no Load
		/// is outstanding, and at most one of ProxyHost and InputStream2 may be set.
		/// </summary>
		internal void SaveSignatures()
		{
			    JadesSignatureComponent self = this;
			if ((openCount > 0))
			{
				ValueUtilities.ThrowWithCode(1048579, "Invalid component state");
			}
			if ((!ValueUtilities.IsNullOrEmptyString(ProxyHost) & (InputStream2 != null)))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			try
			{
				    self.RaiseIntercept(0, Label + ".BeforeSave.JAdESSignatureProcessor", FSignatureProcessor);
				// The flattened setting is applied at save time, so changing Flattened later
				// affects only the next save.
				FSignatureProcessor.FlattenedSignature = flattened;
				if ((FSignatureProcessor.SignatureCount > 0))
				{
					    string text;
				    if (compactFormat)
				    {
				        text = FSignatureProcessor.SaveToCompact();
				    }
				    else
				    {
				        text = FSignatureProcessor.SaveToJSONString();
				    }
				    SigningData = StreamUtils.SaveBytesData(SBStrUtils.__Global.StrToUTF8(text), ProxyHost, InputStream2, TempDirectory);
				}
				else
				{
					// With no signatures nothing is written and the output bytes are emptied.
					SigningData = ValueUtilities.EmptyBytes();
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to save the message");
			}
		}

		/// <summary>
		/// Continues the pre-order walk of GetNativeSignature through Sig's countersignatures,
		/// using up one cursor unit per node. It returns null when the target is not in this
		/// subtree, and the cursor is then left reduced by the subtree's size.
		/// </summary>
		internal static SBJAdES.TElJAdESSignatureInfo FindCountersignature(ref JadesSignatureComponent.SignatureIndexCursor cursor, SBJAdES.TElJAdESSignatureInfo Sig)
		{
			SBJAdES.TElJAdESSignatureInfo child;
			int i;
			SBJAdES.TElJAdESSignatureInfo result = null;
			int last = Sig.CountersignatureCount - 1;
			i = 0;
			if (i <= last)
			{
			    last++;
			    do
			    {
					child = Sig[i];
					if ((cursor.Index == 0))
					{
						result = child;
						return result;
					}
					cursor.Index = cursor.Index - 1;
					result = FindCountersignature(ref cursor, child);
					if (StreamUtils.IsNotNull(result))
					{
						return result;
					}
				    i++;
			    }
			    while (i != last);
			}
			return result;
		}

		/// <summary>
		/// Copies the certificates, CRLs and OCSP responses embedded in a signature into temporary
		/// storages and registers them with the owner. The IDs returned are stored on the entry,
		/// and each temporary storage is disposed whether or not registration succeeds.
		/// </summary>
		internal static void RegisterEmbeddedObjects(ref JadesSignatureComponent.SignatureExtractionContext context, JAdESSignatureCore signature)
		{
			SBCustomCertStorage.TElMemoryCertStorage certs = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			SBCRLStorage.TElMemoryCRLStorage crls;
			SBOCSPStorage.TElOCSPResponseStorage ocsps;
			object obj;
			try
			{
				context.Sig.ExtractAllCertificates((SBCustomCertStorage.TElCustomCertStorage)certs, true, true, false);
				signature.ChainCertificateIds = context.Owner.RegisterEmbeddedCertificates(certs);
			}
			finally
			{
				{
					obj = certs;
					ValueUtilities.DisposeAndNull(ref obj);
					certs = (SBCustomCertStorage.TElMemoryCertStorage)obj;
				}
			}
			crls = new SBCRLStorage.TElMemoryCRLStorage((SBBaseClasses.TSBComponentBase)null);
			try
			{
				context.Sig.ExtractAllCRLs((SBCRLStorage.TElCustomCRLStorage)crls, false);
				signature.CrlIds = context.Owner.RegisterEmbeddedCRLs(crls);
			}
			finally
			{
				{
					obj = crls;
					ValueUtilities.DisposeAndNull(ref obj);
					crls = (SBCRLStorage.TElMemoryCRLStorage)obj;
				}
			}
			ocsps = new SBOCSPStorage.TElOCSPResponseStorage();
			try
			{
				context.Sig.ExtractAllOCSPResponses(ocsps, false);
				signature.OcspIds = context.Owner.RegisterEmbeddedOCSPs(ocsps);
			}
			finally
			{
				{
					obj = ocsps;
					ValueUtilities.DisposeAndNull(ref obj);
					ocsps = (SBOCSPStorage.TElOCSPResponseStorage)obj;
				}
			}
		}

		/// <summary>
		/// Registers each embedded timestamp under the entry's index, one category at a time in
		/// this order: signed-data, signature, refs-only, sig-and-refs, archive. Each category is
		/// passed its own fixed type code.
		/// </summary>
		internal static void RegisterEmbeddedTimestamps(ref JadesSignatureComponent.SignatureExtractionContext context, int sigIndex)
		{
			int i;
			int last = context.Sig.SignedDataTimestampCount - 1;
			i = 0;
			if (i <= last)
			{
			    last++;
			    do
			    {
					context.Owner.RegisterEmbeddedTimestamp(sigIndex, context.Sig.get_SignedDataTimestamps(i), 15);
				    i++;
			    }
			    while (i != last);
			}
			last = context.Sig.SignatureTimestampCount - 1;
			i = 0;
			if (i <= last)
			{
			    last++;
			    do
			    {
					context.Owner.RegisterEmbeddedTimestamp(sigIndex, context.Sig.get_SignatureTimestamps(i), 12);
				    i++;
			    }
			    while (i != last);
			}
			last = context.Sig.RefsOnlyTimestampCount - 1;
			i = 0;
			if (i <= last)
			{
			    last++;
			    do
			    {
					context.Owner.RegisterEmbeddedTimestamp(sigIndex, context.Sig.get_RefsOnlyTimestamps(i), 13);
				    i++;
			    }
			    while (i != last);
			}
			last = context.Sig.SigAndRefsTimestampCount - 1;
			i = 0;
			if (i <= last)
			{
			    last++;
			    do
			    {
					context.Owner.RegisterEmbeddedTimestamp(sigIndex, context.Sig.get_SigAndRefsTimestamps(i), 14);
				    i++;
			    }
			    while (i != last);
			}
			last = context.Sig.ArchiveTimestampCount - 1;
			i = 0;
			if (i <= last)
			{
			    last++;
			    do
			    {
					context.Owner.RegisterEmbeddedTimestamp(sigIndex, context.Sig.get_ArchiveTimestamps(i), 7);
				    i++;
			    }
			    while (i != last);
			}
		}

		/// <summary>
		/// Validates only the signer certificate chain, for level 1 entries. A null certificate is
		/// still reported to the listener, with an empty subject and the entry's current results.
		/// The shared validator is reused when present; otherwise a temporary one is created,
		/// attached and disposed.
		/// </summary>
		internal void ValidateSignatureCertificate(int SigIndex, JAdESSignatureCore ASignature, SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates)
		{
			JadesSignatureComponent self = this;
			SBCertValidator.TElX509CertificateValidator validator;
			bool[] cancelBox;
			SBX509.TSBCertificateValidity validity;
			int reason;
			SBX509.TSBCertificateValidity empty;
			empty = default(SBX509.TSBCertificateValidity);
			validity = empty;
			reason = 0;
			if (!StreamUtils.IsNotNull(Certificate))
			{
				cancelBox = ValueUtilities.PackBool(false);
				NotifyChainValidated(SigIndex, ASignature.FullUri, "", ASignature.ChainValidityResult, ASignature.ReasonCode, cancelBox);
				if (ValueUtilities.UnpackBool(cancelBox))
				{
					TspHelpers.ThrowCancelled();
				}
				return;
			}
			if (StreamUtils.IsNotNull(FCertificateValidator))
			{
				// The shared validator's lists are emptied so that data from the previous
				// signature does not carry over.
				FCertificateValidator.ClearTrustedCertificates();
				FCertificateValidator.ClearBlockedCertificates();
				FCertificateValidator.ClearKnownCertificates();
				FCertificateValidator.ClearKnownCRLs();
				FCertificateValidator.ClearKnownOCSPResponses();
				validator = FCertificateValidator;
			}
			else
			{
				validator = new SBCertValidator.TElX509CertificateValidator();
			}
			try
			{
				// Only a validator created here is attached and later detached; the shared one is
				// already attached by ValidateAllSignatures.
				if ((object)FCertificateValidator != (object)validator)
				{
					ChainValidator.Attach(validator);
				}
				self.ApplyCertValidatorSettings(validator);
				validator.LookupCRLByNameIfDPNotPresent = true;
				validator.Validate(Certificate, AdditionalCertificates, ForceCompleteChainValidation, ValidationTimeValue, ref validity, ref reason);
				ASignature.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(validity);
				ASignature.ReasonCode = CryptoHelpers.PassThroughInt(reason);
				ASignature.LogText = validator.InternalLogger.Log.Text;
				cancelBox = ValueUtilities.PackBool(false);
				NotifyChainValidated(SigIndex, ASignature.FullUri, Certificate.SubjectRDN.SaveToDNString(), ASignature.ChainValidityResult, ASignature.ReasonCode, cancelBox);
				if (ValueUtilities.UnpackBool(cancelBox))
				{
					TspHelpers.ThrowCancelled();
				}
			}
			finally
			{
				if ((object)FCertificateValidator != (object)validator)
				{
					ChainValidator.Detach(validator);
					{
						object obj = validator;
						ValueUtilities.DisposeAndNull(ref obj);
						validator = (SBCertValidator.TElX509CertificateValidator)obj;
					}
				}
			}
		}

		/// <summary>
		/// Runs full validation of a signature info (chain and timestamps as requested) through
		/// FCertificateValidator, creating a temporary one when none is shared. Chain result,
		/// reason, log and validity period are copied onto the entry, and the method returns
		/// whether the info validated as valid.
		/// </summary>
		internal bool ValidateSignatureInfo(SBJAdES.TElJAdESSignatureInfo ASigInfo, int SigIndex, JAdESSignatureCore ASignature, bool ValidateChain, bool ValidateTimestamps)
		{
			JadesSignatureComponent self = this;
			SBX509.TElX509Certificate cert;
			bool[] cancelBox;
			SBJAdES.TSBJAdESValidity validity;
			int reason = 0;
			bool ownValidator;
			if (StreamUtils.IsNotNull(FCertificateValidator))
			{
				ownValidator = false;
				FCertificateValidator.ClearTrustedCertificates();
				FCertificateValidator.ClearBlockedCertificates();
				FCertificateValidator.ClearKnownCertificates();
				FCertificateValidator.ClearKnownCRLs();
				FCertificateValidator.ClearKnownOCSPResponses();
			}
			else
			{
				// A validator created here is assigned to FCertificateValidator, so the
				// before/after callbacks stand aside during this call as well.
				FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
				ownValidator = true;
			}
			bool valid;
			try
			{
				if (ownValidator)
				{
					ChainValidator.Attach(FCertificateValidator);
				}
				self.ApplyCertValidatorSettings(FCertificateValidator);
				FCertificateValidator.LookupCRLByNameIfDPNotPresent = true;
				// The processor uses this validator only for the duration of the call; the finally
				// block clears it again.
				FSignatureProcessor.CertificateValidator = FCertificateValidator;
				validity = ASigInfo.Validate(null, ValidateChain, false, ValidateTimestamps, false, ref reason);
				valid = validity == SBJAdES.TSBJAdESValidity.jasvValid;
				ASignature.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(ASigInfo.LastCertificateValidity);
				ASignature.ReasonCode = CryptoHelpers.PassThroughInt(ASigInfo.LastCertificateValidityReason);
				ASignature.LogText = FCertificateValidator.InternalLogger.Log.Text;
				// The validity period runs from the certified signing time to the last archival
				// time reported by the signature info.
				ASignature.ValidFrom = ASigInfo.CertifiedSigningTime;
				ASignature.ValidTo = ASigInfo.LastArchivalTime;
				cert = ASigInfo.GetSigningCertificate();
				cancelBox = ValueUtilities.PackBool(false);
				if (StreamUtils.IsNotNull(cert))
				{
					NotifyChainValidated(SigIndex, ASignature.FullUri, cert.SubjectRDN.SaveToDNString(), ASignature.ChainValidityResult, ASignature.ReasonCode, cancelBox);
				}
				else
				{
					NotifyChainValidated(SigIndex, ASignature.FullUri, "", ASignature.ChainValidityResult, ASignature.ReasonCode, cancelBox);
				}
				if (ValueUtilities.UnpackBool(cancelBox))
				{
					TspHelpers.ThrowCancelled();
				}
			}
			finally
			{
				// Runs even on a cancel or failure, so the processor never keeps a validator that
				// is about to be disposed.
				FSignatureProcessor.CertificateValidator = null;
				if (ownValidator)
				{
					ChainValidator.Detach(FCertificateValidator);
					{
						object obj = FCertificateValidator;
						ValueUtilities.DisposeAndNull(ref obj);
						FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
					}
				}
			}
			return valid;
		}

		/// <summary>
		/// Bundles the signature being extracted with the component that owns it, for the static
		/// registration helpers.
		/// </summary>
		internal struct SignatureExtractionContext
		{
			public SBJAdES.TElJAdESSignatureInfo Sig;
			public JadesSignatureComponent Owner;
		}

		/// <summary>
		/// Holds the remaining flat index during the pre-order search; passed by ref so that every
		/// recursion level sees the same decreasing count.
		/// </summary>
		internal struct SignatureIndexCursor
		{
			public int Index;
		}
	}
}
