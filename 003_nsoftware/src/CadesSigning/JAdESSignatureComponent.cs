/*
 * Wraps a JAdES signature processor as a component that loads JAdES signatures, lists each
 * signature and its countersignatures as flat SignatureData entries, validates them and writes the
 * signed document back out. Open runs LoadSignatures, which reads the input bytes, parses them and
 * rebuilds the entry list in depth-first order. On the outermost call it also validates every
 * entry, unless it is a reload or _BLA is false. Close runs EndUpdate, which serializes once the
 * open count returns to zero. The processor's events are routed to the callbacks here, which
 * forward them as component events and answer certificate, CRL and OCSP lookups from the
 * known-object lists. A shared certificate validator may exist during validation, and the
 * callbacks and helpers check it to decide whether to configure their own.
 */
using CadesSigning;
using SBBaseClasses;
using SBCertValidator;
using SBCRL;
using SBCRLStorage;
using SBCustomCertStorage;
using SBJAdES;
using SBJAdESCore;
using SBOCSPClient;
using SBOCSPStorage;
using SBStringList;
using SBStrUtils;
using SBTSPClient;
using SBUtils;
using SBX509;
using System;
using System.IO;

#pragma warning disable 109


namespace CadesSigning
{
	/// <summary>
	/// Provides methods for extracting and validating JAdES signatures.
	/// </summary>
	public abstract class JAdESSignatureComponent : _VEc
	{
		/// <summary>
		/// Describes the component type to the host. One shared Instance, created in the static
		/// constructor, reports JAdESSignatureComponent as its type and registers or unregisters
		/// itself through the outer class's static descriptor methods.
		/// </summary>
		public class ComponentDescriptor : _VEc._bK
		{
			public static readonly ComponentDescriptor Instance;

			protected internal ComponentDescriptor()
				: base()
			{
			}

			static ComponentDescriptor()
			{
				Instance = new ComponentDescriptor();
			}

			public override Type GetComponentType()
			{
				return typeof(JAdESSignatureComponent);
			}

			public override object CreateInstance(object FOwner, object AParent)
			{
				// Always throws, so the descriptor cannot produce an instance of this abstract
				// type.
				throw new Exception("abstract method");
			}

			public override void RegisterSelf()
			{
				RegisterDescriptor(this);
			}

			public override void UnregisterSelf()
			{
				UnregisterDescriptor(this);
			}
		}

		/// <summary>
		/// A mutable counter passed by ref through GetNativeSignature and FindNestedSignature. Each
		/// visited signature uses up one step, so the walk stops at the entry whose flat index was
		/// requested.
		/// </summary>
		internal struct SignatureIndexCursor
		{
			public int Index;
		}

		/// <summary>
		/// Carries the native signature and the owning component into the static helpers
		/// CopyEmbeddedStorages and RegisterAllTimestamps, which need the owner's storages and its
		/// RegisterEmbeddedTimestamp method.
		/// </summary>
		internal struct SignatureExtractionContext
		{
			public TElJAdESSignatureInfo Sig;

			public JAdESSignatureComponent Owner;
		}

		/// <summary>
		/// Holds input for payload data, not for the signature itself. ApplyProcessorSettings and
		/// the object-needed callback pass InputBuffer, InputFilePath and InputStream to
		/// ErrorLogger._aIB, while LoadFromInput reads the signature from _p6, _Qhc or _QGB.
		/// </summary>
		internal string InputFilePath;

		internal Stream InputStream;

		internal byte[] InputBuffer;

		/// <summary>
		/// When set, LoadSignatures writes the processor's payload out after loading, but only for
		/// a signature that is not detached and whose first entry has _Wx equal to zero.
		/// </summary>
		internal bool ExtractPayloadFlag;

		/// <summary>
		/// Copied into the processor's FlattenedSignature just before each save; the constructor
		/// starts it as true.
		/// </summary>
		internal bool FlattenedOutput;

		/// <summary>
		/// Shared validator, created and released by ValidateAllSignatures, and by
		/// ValidateSignatureInfo when it is null. The certificate callbacks, the timestamp result
		/// callback and ValidateWithCertificate all branch on whether it is null.
		/// </summary>
		internal TElX509CertificateValidator FCertificateValidator;

		/// <summary>
		/// Counts LoadSignatures calls not yet matched by EndUpdate. Input is parsed only while it
		/// is zero, and output is saved only when it returns to zero.
		/// </summary>
		protected internal int OpenCount;

		protected internal TElJAdESSignatureProcessor FSignatureProcessor;

		/// <summary>
		/// When true, SaveSignatures writes compact serialization instead of a JSON string.
		/// </summary>
		protected internal bool CompactSerialization;

		protected internal string OutputFile;

		protected internal bool IsChanged;

		/// <summary>
		/// The store callbacks pass the element to the ChainElementStore event with ID 1 for
		/// certificates, 2 for CRLs and 3 for OCSP responses, the same IDs the retrieve callbacks
		/// use for downloads. URI travels in a string array from _UZb and is read back with _bec,
		/// so a change the handler makes to the array reaches the processor.
		/// </summary>
		internal void tsbJAdESStoreCertificateEventCallback(object Sender, TElJAdESSignatureInfo Signature, TElX509Certificate Cert, ref string URI)
		{
			if (Cert == null)
			{
				return;
			}
			string[] array = ErrorUtils._UZb(URI);
			RaiseChainElementStore(1, Cert.CertificateBinary, array);
			URI = ErrorUtils._bec(array);
		}

		internal void tsbJAdESStoreCRLEventCallback(object Sender, TElJAdESSignatureInfo Signature, TElAbstractCRL CRL, ref string URI)
		{
			if (CRL == null)
			{
				return;
			}
			byte[] array = CRL.SaveToBuffer();
			string[] array2 = ErrorUtils._UZb(URI);
			RaiseChainElementStore(2, array, array2);
			URI = ErrorUtils._bec(array2);
		}

		internal void tsbJAdESStoreOCSPResponseEventCallback(object Sender, TElJAdESSignatureInfo Signature, TElOCSPResponse OCSPResponse, ref string URI)
		{
			byte[] array = null;
			if (OCSPResponse == null)
			{
				return;
			}
			int inserted = 0;
			// The response is saved twice, with a SetLength after each call. The first pass starts
			// from a null buffer and reports a length in inserted; the second writes into the
			// buffer sized to that length.
			OCSPResponse.Save(ref array, 0, ref inserted);
			SBUtils.__Global.SetLength(ref array, inserted);
			OCSPResponse.Save(ref array, 0, ref inserted);
			SBUtils.__Global.SetLength(ref array, inserted);
			string[] array2 = ErrorUtils._UZb(URI);
			RaiseChainElementStore(3, array, array2);
			URI = ErrorUtils._bec(array2);
		}

		/// <summary>
		/// Answers the processor's certificate lookup from FNativeKnownCertificates, with
		/// ReleaseObj false for every outcome. If no entry matches CertID, the ChainElementDownload
		/// event is raised. When _TTb then has a different count from the known list, _LRA is
		/// called and the list is searched once more. If nothing matches, Cert stays null.
		/// </summary>
		internal void tsbJAdESRetrieveCertificateEventCallback(object Sender, TElJAdESSignatureInfo Signature, string URI, TElJAdESCertificateId CertID, ref TElX509Certificate Cert, ref bool ReleaseObj)
		{
			Cert = null;
			ReleaseObj = false;
			int num = 0;
			int num2 = FNativeKnownCertificates.Count - 1;
			if (num <= num2)
			{
				do
				{
					if (CertID.IsMatch(FNativeKnownCertificates[num]))
					{
						Cert = FNativeKnownCertificates[num];
						return;
					}
					num++;
				}
				while (num != num2 + 1);
			}
			// The event gets only URI. Its effect is seen solely by comparing _TTb.Count with the
			// known-certificate count.
			RaiseChainElementDownload(1, URI);
			if (_TTb.Count == FNativeKnownCertificates.Count)
			{
				return;
			}
			_LRA();
			num2 = FNativeKnownCertificates.Count - 1;
			num = 0;
			if (num <= num2)
			{
				do
				{
					if (CertID.IsMatch(FNativeKnownCertificates[num]))
					{
						Cert = FNativeKnownCertificates[num];
						break;
					}
					num++;
				}
				while (num != num2 + 1);
			}
		}

		/// <summary>
		/// Same search, event and second search as the certificate lookup, here over
		/// FNativeKnownCRLs with CRLRef, download ID 2, and _5Sc with _22 for the refresh.
		/// </summary>
		internal void tsbJAdESRetrieveCRLEventCallback(object Sender, TElJAdESSignatureInfo Signature, string URI, TElJAdESCRLReference CRLRef, ref TElAbstractCRL CRL, ref bool ReleaseObj)
		{
			CRL = null;
			ReleaseObj = false;
			int num = 0;
			int num2 = FNativeKnownCRLs.Count - 1;
			if (num <= num2)
			{
				do
				{
					if (CRLRef.IsMatch(FNativeKnownCRLs[num]))
					{
						CRL = FNativeKnownCRLs[num];
						return;
					}
					num++;
				}
				while (num != num2 + 1);
			}
			RaiseChainElementDownload(2, URI);
			if (_5Sc.Count == FNativeKnownCRLs.Count)
			{
				return;
			}
			_22();
			num2 = FNativeKnownCRLs.Count - 1;
			num = 0;
			if (num <= num2)
			{
				do
				{
					if (CRLRef.IsMatch(FNativeKnownCRLs[num]))
					{
						CRL = FNativeKnownCRLs[num];
						break;
					}
					num++;
				}
				while (num != num2 + 1);
			}
		}

		/// <summary>
		/// Same pattern for OCSP responses, over FNativeKnownOCSPs with OCSPRef, download ID 3, and
		/// _w0c with _iK.
		/// </summary>
		internal void tsbJAdESRetrieveOCSPResponseEventCallback(object Sender, TElJAdESSignatureInfo Signature, string URI, TElJAdESOCSPReference OCSPRef, ref TElOCSPResponse OCSPResponse, ref bool ReleaseObj)
		{
			OCSPResponse = null;
			ReleaseObj = false;
			int num = 0;
			int num2 = FNativeKnownOCSPs.Count - 1;
			if (num <= num2)
			{
				do
				{
					if (OCSPRef.IsMatch(FNativeKnownOCSPs[num]))
					{
						OCSPResponse = FNativeKnownOCSPs[num];
						return;
					}
					num++;
				}
				while (num != num2 + 1);
			}
			RaiseChainElementDownload(3, URI);
			if (_w0c.Count == FNativeKnownOCSPs.Count)
			{
				return;
			}
			_iK();
			num2 = FNativeKnownOCSPs.Count - 1;
			num = 0;
			if (num <= num2)
			{
				do
				{
					if (OCSPRef.IsMatch(FNativeKnownOCSPs[num]))
					{
						OCSPResponse = FNativeKnownOCSPs[num];
						break;
					}
					num++;
				}
				while (num != num2 + 1);
			}
		}

		/// <summary>
		/// Offers the handler the request target as one string and splits its answer back into
		/// method and URI. When _bM is false for both parts they are joined with one space, so
		/// "GET" and "/sig" give "GET /sig". Otherwise they are concatenated with nothing between.
		/// </summary>
		internal void tsbJAdESHTTPHeaderRequestTargetNeededEventCallback(object Sender, TElJAdESSignatureInfo Signature, ref string RequestMethod, ref string RequestURI)
		{
			string[] array;
			string text;
			if (!ErrorUtils._bM(RequestMethod) && !ErrorUtils._bM(RequestURI))
			{
				text = RequestMethod + " " + RequestURI;
			}
			else
			{
				text = RequestMethod + RequestURI;
			}
			array = ErrorUtils._UZb(text);
			RaiseHttpHeaderFieldNeeded("(request target)", array);
			string ASValue = ErrorUtils._bec(array);
			// _NPA gives the position of a space in the handler's value. At or past _itc(), the
			// text before it becomes RequestMethod and the text after it RequestURI, each passed
			// through _VTA. Without such a position, the whole value is the method and the URI is
			// emptied.
			int num = ErrorUtils._NPA(ASValue, new string(' ', 1));
			if (num >= ErrorUtils._itc())
			{
				RequestMethod = ErrorUtils._VTA(ErrorUtils._uPA(ASValue, ErrorUtils._itc(), num - ErrorUtils._itc()));
				RequestURI = ErrorUtils._VTA(ErrorUtils._HAB(ASValue, num + 1));
			}
			else
			{
				RequestMethod = ASValue;
				RequestURI = "";
			}
		}

		/// <summary>
		/// The list's Text goes to the handler as one value. If the answer contains a comma, it is
		/// split on commas and each part, passed through _VTA, is added unless _bM holds for it.
		/// Otherwise the answer replaces Text as it is.
		/// </summary>
		internal void tsbJAdESHTTPHeaderFieldNeededEventCallback(object Sender, TElJAdESSignatureInfo Signature, string FieldName, TElStringList FieldValues)
		{
			string[] array = ErrorUtils._UZb(FieldValues.Text);
			RaiseHttpHeaderFieldNeeded(FieldName, array);
			string text = ErrorUtils._bec(array);
			int num = ErrorUtils._NPA(text, new string(',', 1));
			if (num >= ErrorUtils._itc())
			{
				FieldValues.Clear();
				string[] array2 = SBStrUtils.__Global.StringSplit(text, ',', true);
				if (array2 != null)
				{
					int num2 = 0;
					int num3 = array2.Length;
					if (num2 < num3)
					{
						do
						{
							text = ErrorUtils._VTA(array2[num2]);
							if (!ErrorUtils._bM(text))
							{
								FieldValues.Add(text);
							}
							num2++;
						}
						while (num2 != num3);
					}
				}
			}
			else
			{
				FieldValues.Text = text;
			}
		}

		/// <summary>
		/// The handler may change b64 through the one-element array. Data is then read from
		/// InputBuffer, InputFilePath and InputStream, whatever URI or content type was requested.
		/// </summary>
		internal void tsbJAdESObjectNeededEventCallback(object Sender, TElJAdESSignatureInfo Signature, string URI, string AContentType, ref bool b64, ref byte[] Data)
		{
			bool[] array = ErrorUtils._TxB(b64);
			RaiseObjectNeeded(URI, AContentType, array);
			b64 = ErrorUtils._g1A(array);
			Data = ErrorLogger._aIB(InputBuffer, InputFilePath, InputStream, _SE, false);
		}

		/// <summary>
		/// Runs when the processor validates a certificate with its own validator. It configures
		/// and attaches that validator only when no shared validator exists. The after-validate
		/// callback then records the log and detaches it, so the two callbacks must keep the same
		/// condition.
		/// </summary>
		internal void tsbJAdESBeforeCertificateValidateEventCallback(object Sender, TElJAdESSignatureInfo Signature, TElX509Certificate Cert, TElX509CertificateValidator CertValidator)
		{
			if (FCertificateValidator == null)
			{
				ApplyCertValidatorSettings(CertValidator);
				ValidatorRegistry.Attach(CertValidator);
				CertValidator.LookupCRLByNameIfDPNotPresent = true;
			}
		}

		internal void tsbJAdESAfterCertificateValidateEventCallback(object Sender, TElJAdESSignatureInfo Signature, TElX509Certificate Cert, TElX509CertificateValidator CertValidator, TSBCertificateValidity Validity, int Reason)
		{
			if (FCertificateValidator == null)
			{
				// The result goes to _stA, which RevalidateSignature points at the entry being
				// validated.
				_stA.UpdateValidationResult(CertValidator.InternalLogger.Log.Text, Validity, Reason);
				ValidatorRegistry.Detach(CertValidator);
			}
		}

		internal void tsbJAdESTimestampValidationStartEventCallback(object Sender, TElJAdESSignatureInfo Signature, TElClientTSPInfo TSPInfo, int TimestampType, ref bool ValidateSignature, ref bool ValidateChain)
		{
			DoTimestampValidationStart(TSPInfo, JAdESHelper._2ib(TimestampType), ref ValidateSignature, ref ValidateChain);
		}

		/// <summary>
		/// The result code is 0 when the timestamp's signature is valid, 2 when it is invalid and
		/// TSPInfo is present, and 4 when it is invalid without TSPInfo. The shared validator's log
		/// is taken and then reset, so each timestamp reports only the text written since the
		/// previous one.
		/// </summary>
		internal void tsbJAdESTimestampValidationResultEventCallback(object Sender, TElJAdESSignatureInfo Signature, TElClientTSPInfo TSPInfo, int TimestampType, bool SignatureValid, TSBCertificateValidity ChainValidity, int ChainReason)
		{
			string chainErrorText;
			int num;
			if (SignatureValid)
			{
				num = 0;
			}
			else if (TSPInfo != null)
			{
				num = 2;
			}
			else
			{
				num = 4;
			}
			if (FCertificateValidator != null)
			{
				chainErrorText = FCertificateValidator.InternalLogger.Log.Text;
				FCertificateValidator.InternalLogger.Reset();
			}
			else
			{
				chainErrorText = "";
			}
			DoTimestampValidationResult(TSPInfo, num, AlgorithmMapper.ConvertCertificateValidity(ChainValidity), AlgorithmMapper._Tib(ChainReason), chainErrorText);
		}

		/// <summary>
		/// Valid round-trips through a one-element array, so the handler can overturn the
		/// processor's hash check. The hash algorithm is first converted to the string the event
		/// takes.
		/// </summary>
		internal void tsbJAdESObjectValidateEventCallback(object Sender, TElJAdESSignatureInfo Signature, string URI, string AContentType, int HashAlgorithm, byte[] Hash, bool b64, ref bool Valid)
		{
			bool[] array = ErrorUtils._TxB(Valid);
			RaiseObjectValidate(URI, AContentType, AlgorithmMapper._iCb(HashAlgorithm), Hash, b64, array);
			Valid = ErrorUtils._g1A(array);
		}

		/// <summary>
		/// Only the outermost call does work; nested calls just raise OpenCount, and each call
		/// needs one matching EndUpdate. The steps are: parse the input, rebuild the entry list,
		/// fire Loaded (which may cancel), validate every entry unless AReload is set, _BLA is
		/// false or the list is empty, and then optionally write out the payload.
		/// </summary>
		protected internal void LoadSignatures(bool ALoading, bool AReload)
		{
			if (OpenCount == 0)
			{
				LoadFromInput(ALoading);
				try
				{
					ResetAndExtractSignatures();
					NotifyLoadedAndCheckCancel();
					if (!AReload && _BLA && _AYB.Count > 0)
					{
						ValidateAllSignatures();
					}
					// Payload extraction needs a signature that is not detached and a first entry
					// with _Wx equal to zero. The result goes to _5e, the bytes OutputText
					// decodes.
					if (ExtractPayloadFlag && !FSignatureProcessor.Detached && _AYB.Count > 0 && Signatures._x8c(0)._Wx == 0)
					{
						_5e = ErrorLogger._ENc(FSignatureProcessor.Payload, _G0A, _6bB, _SE);
						_or("PayloadExtracted", "");
					}
				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception original)
				{
					ErrorLogger._5cb(original, "Failed to load the file");
				}
			}
			OpenCount++;
		}

		/// <summary>
		/// Decrements the open count and saves only when it reaches zero with ASaveData set. A call
		/// with no open session takes the count to -1, which skips the save, and the count is then
		/// clamped back to 0.
		/// </summary>
		protected internal void EndUpdate(bool ASaveData)
		{
			OpenCount--;
			if (OpenCount == 0 && ASaveData)
			{
				SaveSignatures();
			}
			if (OpenCount < 0)
			{
				OpenCount = 0;
			}
		}

		/// <summary>
		/// Maps a flat entry index to the native signature by walking top-level signatures and
		/// their countersignatures depth-first, the same order in which ExtractSignature fills the
		/// list. Example: top-level A with countersignatures A1 and A2, then B, gives index 0 A, 1
		/// A1, 2 A2 and 3 B. For index 3 the cursor drops to 2 at A, to 1 at A1 and to 0 at A2, and
		/// B is returned at the next top-level step.
		/// </summary>
		protected internal TElJAdESSignatureInfo GetNativeSignature(int SigIndex)
		{
			SignatureIndexCursor cursor = default(SignatureIndexCursor);
			cursor.Index = SigIndex;
			TElJAdESSignatureInfo result = null;
			int num = 0;
			while (cursor.Index >= 0 && num < FSignatureProcessor.SignatureCount)
			{
				TElJAdESSignatureInfo tElJAdESSignatureInfo = FSignatureProcessor[num];
				if (cursor.Index == 0)
				{
					result = tElJAdESSignatureInfo;
					return result;
				}
				cursor.Index--;
				num++;
				result = FindNestedSignature(ref cursor, tElJAdESSignatureInfo);
				if (result != null)
				{
					return result;
				}
			}
			// Reached when the index is negative or lies beyond the last signature of the walk.
			ErrorUtils._CkB("Index out of bounds");
			return result;
		}

		/// <summary>
		/// Turns one native signature into a SignatureData entry and appends it. It then recurses
		/// into the countersignatures with this entry's index as their parent, so each parent
		/// precedes its countersignatures in the list. Top-level calls pass -1 as ParentSigIndex.
		/// </summary>
		protected internal void ExtractSignature(int ParentSigIndex, TElJAdESSignatureInfo Sig)
		{
			int sigIndex;
			int num4;
			SignatureExtractionContext context = default(SignatureExtractionContext);
			context.Sig = Sig;
			context.Owner = this;
			// The new entry's index is the list count before the entry is added.
			// RegisterAllTimestamps and the countersignature recursion both use it.
			sigIndex = _AYB.Count;
			SignatureData signature = new SignatureData();
			try
			{
				signature._NVB = ParentSigIndex;
				signature._doc = AlgorithmMapper._iCb(context.Sig.HashAlgorithm);
				signature._f3 = context.Sig.PSSUsed;
				signature._QUB = JAdESHelper._0kA(context.Sig.JAdESVersion);
				signature._3p = context.Sig.ObjectType;
				signature._n0c = context.Sig.ContentType;
				signature._L3A = context.Sig.DataBase64;
				signature._ldB = SBStrUtils.__Global.StrToUTF8(context.Sig.EncodedSignature);
				signature._8x = context.Sig.SigningCertificateInfo.KeyId;
				signature._erB = context.Sig.SigningCertificateInfo.URL;
				// Only the first digest of the signing-certificate reference, and its algorithm,
				// are kept.
				if (context.Sig.SigningCertificateInfo.DigestCount > 0)
				{
					signature._vfA = ErrorUtils._3oB(context.Sig.SigningCertificateInfo[0]);
					signature._D5 = AlgorithmMapper._iCb(context.Sig.SigningCertificateInfo.get_DigestAlgorithms(0));
				}
				if (context.Sig.SigningCertificateInfo.Certificates.Count > 0)
				{
					// Certificates carried in the signing-certificate info go into _N9c, the same
					// storage CopyEmbeddedStorages fills.
					CertificateCopier.CopyCertificates(context.Sig.SigningCertificateInfo.Certificates, _N9c, false, false, true);
				}
				// Levels are tested from the highest down and the first match wins: LTA gives 4,
				// LT 3, T 2, B 1, and none 0.
				if (context.Sig.IsBaselineLTA())
				{
					signature._tqb = 4;
				}
				else if (context.Sig.IsBaselineLT())
				{
					signature._tqb = 3;
				}
				else if (context.Sig.IsBaselineT())
				{
					signature._tqb = 2;
				}
				else if (context.Sig.IsBaselineB())
				{
					signature._tqb = 1;
				}
				else
				{
					signature._tqb = 0;
				}
				if (context.Sig.ProtectedHeader != null && context.Sig.ProtectedHeader.Count > 0)
				{
					signature._yfB = context.Sig.ProtectedHeader.Write();
				}
				if (context.Sig.UnprotectedHeader != null && context.Sig.UnprotectedHeader.Count > 0)
				{
					signature._jtb = context.Sig.UnprotectedHeader.Write();
				}
				signature._Gmb = JAdESHelper.GetJAdESSignedDataType(context.Sig.SignedDataType);
				// Policy, timestamp, signer-attribute and embedded-storage data are read only when
				// a baseline level was found.
				if (signature._tqb != 0)
				{
					signature._96B = context.Sig.ClaimedSigningTime;
					signature._jyc = JAdESHelper.SaveJAdESObjectToString(context.Sig.SignedData);
					signature._4B = context.Sig.CountersignatureCount > 0;
					// Any one of the five timestamp kinds sets this flag.
					signature._nSA = context.Sig.SignedDataTimestampCount > 0 || context.Sig.SignatureTimestampCount > 0 || context.Sig.SigAndRefsTimestampCount > 0 || context.Sig.RefsOnlyTimestampCount > 0 || context.Sig.ArchiveTimestampCount > 0;
					// A signature timestamp raises the level to at least 2. An LT or LTA level
					// assigned above is kept.
					if (context.Sig.SignatureTimestampCount > 0 && signature._tqb < 2)
					{
						signature._tqb = 2;
					}
					signature._PUb = JAdESHelper.SaveJAdESObjectToString(context.Sig.ProductionPlace);
					signature._Ao = context.Sig.PolicyId.Id.Id;
					signature._8aA = context.Sig.PolicyId.Id.Description;
					signature._b4b = ErrorUtils._3oB(context.Sig.PolicyId.DigestValue);
					signature._AvB = AlgorithmMapper._iCb(context.Sig.PolicyId.DigestAlgorithm);
					// For each qualifier, every non-empty value overwrites its field. With several
					// qualifiers, the last non-empty SPURI, notice text, organization and
					// notice-number array win.
					int num3 = context.Sig.PolicyId.SigPolicyQualifiers.Count - 1;
					if (num3 >= 0)
					{
						for (num4 = 0; num4 <= num3; num4++)
						{
							TElJAdESSigPolicyQualifier tElJAdESSigPolicyQualifier = context.Sig.PolicyId.SigPolicyQualifiers[num4];
							if (!ErrorUtils._bM(tElJAdESSigPolicyQualifier.SPURI))
							{
								signature._kt = tElJAdESSigPolicyQualifier.SPURI;
							}
							if (!tElJAdESSigPolicyQualifier.SPUserNotice.IsEmpty())
							{
								if (!ErrorUtils._bM(tElJAdESSigPolicyQualifier.SPUserNotice.ExplicitText))
								{
									signature._NC = tElJAdESSigPolicyQualifier.SPUserNotice.ExplicitText;
								}
								if (!ErrorUtils._bM(tElJAdESSigPolicyQualifier.SPUserNotice.NoticeRef.Organization))
								{
									signature._ABc = tElJAdESSigPolicyQualifier.SPUserNotice.NoticeRef.Organization;
								}
								int[] array = tElJAdESSigPolicyQualifier.SPUserNotice.NoticeRef.NoticeNumbers;
								int num2;
								if (array != null)
								{
									num2 = array.Length;
								}
								else
								{
									num2 = 0;
								}
								if (num2 > 0)
								{
									signature._zoc = tElJAdESSigPolicyQualifier.SPUserNotice.NoticeRef.NoticeNumbers;
								}
							}
						}
					}
					// Signer attributes and commitments are copied by writing the native object to
					// a string and loading that string into the entry's own object.
					JAdESHelper.LoadJAdESObjectFromString(signature.FSignerAttrs, JAdESHelper.SaveJAdESObjectToString(context.Sig.SignerAttrs));
					JAdESHelper.LoadJAdESArrayFromString(signature.FSignerCommitments, JAdESHelper.SaveJAdESArrayToString(context.Sig.SignerCommitments));
					CopyEmbeddedStorages(ref context);
					if (signature._cKA)
					{
						RegisterAllTimestamps(ref context, sigIndex);
					}
				}
				SetSignatureSignerCertificate(signature, context.Sig.GetSigningCertificate());
			}
			catch (Exception)
			{
				object aObj = signature;
				ErrorUtils._0RA(ref aObj);
				signature = (SignatureData)aObj;
				throw;
			}
			_AYB._XBB(signature);
			int num = context.Sig.CountersignatureCount - 1;
			if (num < 0)
			{
				return;
			}
			for (num4 = 0; num4 <= num; num4++)
			{
				ExtractSignature(sigIndex, context.Sig[num4]);
			}
		}

		/// <summary>
		/// Empties the certificate, CRL and OCSP storages and the entry list before extraction, so
		/// a reload keeps nothing from the previous document. _rXc is cleared here and set again
		/// only by ValidateAllSignatures.
		/// </summary>
		protected internal void ResetAndExtractSignatures()
		{
			_N9c.Clear();
			_CEc.Clear();
			_Ihb.Clear();
			_AYB.Clear();
			_stA = _s3c;
			_VBA.Clear();
			int num = FSignatureProcessor.SignatureCount - 1;
			if (num >= 0)
			{
				for (int i = 0; i <= num; i++)
				{
					ExtractSignature(-1, FSignatureProcessor[i]);
				}
			}
			_rXc = false;
			_or("SignaturesLoaded", "");
		}

		/// <summary>
		/// A _eKc for which _YX holds is sent as DateTime.MinValue; otherwise the value itself is
		/// sent. AImplicitPayload loads the payload from the component's input buffer, file or
		/// stream.
		/// </summary>
		protected internal void ApplyProcessorSettings(bool AImplicitPayload)
		{
			if (ErrorUtils._YX(_eKc))
			{
				FSignatureProcessor.ValidationMoment = DateTime.MinValue;
			}
			else
			{
				FSignatureProcessor.ValidationMoment = _eKc;
			}
			FSignatureProcessor.OfflineMode = _it;
			FSignatureProcessor.ForceCompleteChainValidation = _SvB;
			FSignatureProcessor.IgnoreChainValidationErrors = _XqB;
			if (AImplicitPayload)
			{
				FSignatureProcessor.Payload = ErrorLogger._aIB(InputBuffer, InputFilePath, InputStream, _SE, false);
			}
		}

		/// <summary>
		/// Validates one entry in stages. _d6B may clear two flags. Clearing the first ends the
		/// process with result 1, or 3 when _Kn is negative. The second is passed on as whether to
		/// check the chain. Next the signature value alone is validated, giving 0 if valid, 2 if
		/// not and 4 on an exception. Only a 0 result goes on to chain validation.
		/// </summary>
		protected internal void RevalidateSignature(int ASigIndex)
		{
			int aErrCode = 0;
			_stA = _AYB.GetItem(ASigIndex);
			SignatureData signature = ((_wSA)_AYB)._x8c(ASigIndex);
			// This relies on the entry list and GetNativeSignature sharing the same depth-first
			// order.
			TElJAdESSignatureInfo nativeSignature = GetNativeSignature(ASigIndex);
			signature._S8A();
			TElX509Certificate signingCertificate = nativeSignature.GetSigningCertificate();
			SetSignatureSignerCertificate(signature, signingCertificate);
			// When there is no certificate but bit value 4 of Included is set, the issuer name and
			// serial number from the reference are stored on the entry.
			if (signingCertificate == null && (nativeSignature.SigningCertificateInfo.Included & 4) > 0)
			{
				signature._qTc = nativeSignature.SigningCertificateInfo.IssuerRDN.SaveToDNString();
				signature._web = ErrorUtils._3oB(nativeSignature.SigningCertificateInfo.SerialNumber);
			}
			bool isValid1 = true;
			bool isValid2 = true;
			bool[] isValid1Buf = ErrorUtils._TxB(isValid1);
			bool[] isValid2Buf = ErrorUtils._TxB(isValid2);
			_d6B(ASigIndex, signature._bT, signature._7Yc, signature._biB, signature._KiA >= 0, isValid1Buf, isValid2Buf);
			isValid1 = ErrorUtils._g1A(isValid1Buf);
			isValid2 = ErrorUtils._g1A(isValid2Buf);
			if (!isValid1)
			{
				if (signature._Kn < 0)
				{
					signature._tBB = 3;
				}
				else
				{
					signature._tBB = 1;
				}
				_rXc = false;
				return;
			}
			signingCertificate = null;
			_6H(0, _4uc + ".BeforeValidateSignature.JAdESSignatureInfo", nativeSignature);
			try
			{
				_g8B();
				// The payload is loaded from the input only when the processor is detached and the
				// entry's _Wx is zero.
				ApplyProcessorSettings(FSignatureProcessor.Detached && signature._Wx == 0);
				signingCertificate = nativeSignature.GetSigningCertificate();
				// Validate runs with chain and timestamp checks off, so this result reflects the
				// signature value only.
				TSBJAdESValidity tSBJAdESValidity = nativeSignature.Validate(null, false, false, false, ref aErrCode);
				if (tSBJAdESValidity != TSBJAdESValidity.jasvValid)
				{
					signature._tBB = 2;
				}
				else
				{
					signature._tBB = 0;
				}
			}
			catch (Exception)
			{
				signature._tBB = 4;
			}
			SetSignatureSignerCertificate(signature, signingCertificate);
			_gjb(ASigIndex, signature._bT, signature._7Yc, signature._biB, signature._tBB);
			if (signature._tBB == 0)
			{
				// With _GeA non-zero, the processor checks chain and timestamps through
				// ValidateSignatureInfo. Otherwise, if chain checking was kept on, only the
				// signing certificate is validated, through ValidateWithCertificate.
				if (signature._GeA != 0)
				{
					_6H(0, _4uc + ".BeforeVerifyJAdES.JAdESSignatureProcessor", FSignatureProcessor);
					_6H(0, _4uc + ".BeforeVerifyJAdES.JAdESSignatureInfo", nativeSignature);
					_g8B();
					try
					{
						ValidateSignatureInfo(nativeSignature, ASigIndex, signature, isValid2, true);
					}
					finally
					{
						_Eg();
					}
				}
				else if (isValid2)
				{
					_g8B();
					try
					{
						ValidateWithCertificate(ASigIndex, signature, signingCertificate, null);
					}
					finally
					{
						_Eg();
					}
				}
			}
			// One failed signature or one non-zero chain result clears the overall flag for the
			// whole load.
			if (signature._tBB != 0 || signature._2uA != 0)
			{
				_rXc = false;
			}
		}

		/// <summary>
		/// Each Raise method forwards to _Vbb when it is set and does nothing otherwise.
		/// </summary>
		protected internal virtual void RaiseLoaded(bool[] ACancelAll)
		{
			if (_Vbb != null)
			{
				((IManifestEvents)_Vbb).FireLoaded(ACancelAll);
			}
		}

		protected internal virtual void RaiseChainElementStore(int AElemID, byte[] AEncodedElem, string[] URI)
		{
			if (_Vbb != null)
			{
				((IManifestEvents)_Vbb).FireChainElementStore(AElemID, AEncodedElem, URI);
			}
		}

		protected internal virtual void RaiseChainElementDownload(int AElemID, string URI)
		{
			if (_Vbb != null)
			{
				// The download event gets empty strings in two arguments; only URI carries data.
				_Vbb.FireChainElementDownload(AElemID, "", "", URI, ErrorUtils._obB(0));
			}
		}

		protected internal virtual void RaiseObjectNeeded(string URI, string AContentType, bool[] AStopDownload)
		{
			if (_Vbb != null)
			{
				((IManifestEvents)_Vbb).FireObjectNeeded(URI, AContentType, AStopDownload);
			}
		}

		protected internal virtual void RaiseHttpHeaderFieldNeeded(string HeaderName, string[] HeaderValues)
		{
			if (_Vbb != null)
			{
				((IManifestEvents)_Vbb).FireHTTPHeaderFieldNeeded(HeaderName, HeaderValues);
			}
		}

		protected internal virtual void RaiseObjectValidate(string URI, string AContentType, string AHashAlgorithm, byte[] AHashValue, bool AB64, bool[] AIsValid)
		{
			if (_Vbb != null)
			{
				((IManifestEvents)_Vbb).FireObjectValidate(URI, AContentType, AHashAlgorithm, AHashValue, AB64, AIsValid);
			}
		}

		protected internal override ItemList CreateSignatureList()
		{
			return new _wSA();
		}

		/// <summary>
		/// InputText is backed by _QGB, the bytes LoadFromInput parses as the signature.
		/// InputBufferText and InputBytes are backed by InputBuffer, which supplies payload
		/// instead.
		/// </summary>
		public string GetInputText()
		{
			return SBStrUtils.__Global.UTF8ToStr(_QGB);
		}

		public void SetInputText(string a)
		{
			_QGB = SBStrUtils.__Global.StrToUTF8(a);
		}

		/// <summary>
		/// _5e is written by SaveSignatures and by payload extraction, and emptied at the start of
		/// each load and of Revalidate.
		/// </summary>
		public string GetOutputText()
		{
			return SBStrUtils.__Global.UTF8ToStr(_5e);
		}

		public string GetOutputFilePath()
		{
			return OutputFile;
		}

		public void SetOutputFilePath(string a)
		{
			OutputFile = a;
		}

		public bool GetCompactFormat()
		{
			return CompactSerialization;
		}

		public virtual void SetCompactFormat(bool a)
		{
			CompactSerialization = a;
		}

		/// <summary>
		/// Detached is stored on the processor, not in a field. LoadFromInput keeps it across a
		/// reset with no input.
		/// </summary>
		public bool GetDetached()
		{
			return FSignatureProcessor.Detached;
		}

		public void SetDetached(bool a)
		{
			FSignatureProcessor.Detached = a;
		}

		public bool GetSaveFlattened()
		{
			return FlattenedOutput;
		}

		public void SetSaveFlattened(bool a)
		{
			FlattenedOutput = a;
		}

		public string GetInputFileName()
		{
			return InputFilePath;
		}

		public void SetInputFileName(string a)
		{
			InputFilePath = a;
		}

		public Stream GetInputStream()
		{
			return InputStream;
		}

		public void SetInputStream(Stream a)
		{
			InputStream = a;
		}

		public byte[] GetInputBytes()
		{
			return InputBuffer;
		}

		public void SetInputBytes(byte[] a)
		{
			InputBuffer = ErrorUtils._3oB(a);
		}

		public string GetInputBufferText()
		{
			return SBStrUtils.__Global.UTF8ToStr(InputBuffer);
		}

		public void SetInputBufferText(string a)
		{
			InputBuffer = SBStrUtils.__Global.StrToUTF8(a);
		}

		public bool GetExtractPayload()
		{
			return ExtractPayloadFlag;
		}

		public void SetExtractPayload(bool a)
		{
			ExtractPayloadFlag = a;
		}

		public _wSA GetSignatures()
		{
			return (_wSA)_AYB;
		}

		/// <summary>
		/// Only the name JAdESOptions, matched with _akc, is handled here. It maps to the
		/// processor's option value through the descriptor's conversion, and any other name goes to
		/// the base class.
		/// </summary>
		protected internal override string GetExtendedProperty(string Propname)
		{
			if (ErrorUtils._akc(Propname, "JAdESOptions"))
			{
				return GetDescriptor()._wQA(JAdESHelper._cnb(FSignatureProcessor.JAdESOptions));
			}
			return base.GetExtendedProperty(Propname);
		}

		protected internal override void SetExtendedProperty(string Propname, string Value)
		{
			if (ErrorUtils._akc(Propname, "JAdESOptions"))
			{
				FSignatureProcessor.JAdESOptions = JAdESHelper._UNc(GetDescriptor()._2wb(Value));
			}
			else
			{
				base.SetExtendedProperty(Propname, Value);
			}
		}

		/// <summary>
		/// Creates the processor and hooks all fourteen of its events to the callbacks above before
		/// any load. The defaults are JSON serialization, flattened output, no input file or
		/// stream, and no payload extraction.
		/// </summary>
		public JAdESSignatureComponent(object AOwner, object AParent)
			: base(AOwner, AParent)
		{
			OpenCount = 0;
			FSignatureProcessor = new TElJAdESSignatureProcessor();
			FSignatureProcessor.OnBeforeCertificateValidate += tsbJAdESBeforeCertificateValidateEventCallback;
			FSignatureProcessor.OnAfterCertificateValidate += tsbJAdESAfterCertificateValidateEventCallback;
			FSignatureProcessor.OnStoreCertificate += tsbJAdESStoreCertificateEventCallback;
			FSignatureProcessor.OnStoreCRL += tsbJAdESStoreCRLEventCallback;
			FSignatureProcessor.OnStoreOCSPResponse += tsbJAdESStoreOCSPResponseEventCallback;
			FSignatureProcessor.OnRetrieveCertificate += tsbJAdESRetrieveCertificateEventCallback;
			FSignatureProcessor.OnRetrieveCRL += tsbJAdESRetrieveCRLEventCallback;
			FSignatureProcessor.OnRetrieveOCSPResponse += tsbJAdESRetrieveOCSPResponseEventCallback;
			FSignatureProcessor.OnHTTPHeaderRequestTargetNeeded += tsbJAdESHTTPHeaderRequestTargetNeededEventCallback;
			FSignatureProcessor.OnHTTPHeaderFieldNeeded += tsbJAdESHTTPHeaderFieldNeededEventCallback;
			FSignatureProcessor.OnObjectNeeded += tsbJAdESObjectNeededEventCallback;
			FSignatureProcessor.OnObjectValidate += tsbJAdESObjectValidateEventCallback;
			FSignatureProcessor.OnTimestampValidationStart += tsbJAdESTimestampValidationStartEventCallback;
			FSignatureProcessor.OnTimestampValidationResult += tsbJAdESTimestampValidationResultEventCallback;
			CompactSerialization = false;
			FlattenedOutput = true;
			InputFilePath = "";
			InputStream = null;
			InputBuffer = ErrorUtils._G3b();
			ExtractPayloadFlag = false;
			FCertificateValidator = null;
		}

		/// <summary>
		/// Releases the processor and the shared validator before the base class releases its
		/// references.
		/// </summary>
		public override void ReleaseReferences()
		{
			object aObj = FSignatureProcessor;
			ErrorUtils._0RA(ref aObj);
			FSignatureProcessor = (TElJAdESSignatureProcessor)aObj;
			aObj = FCertificateValidator;
			ErrorUtils._0RA(ref aObj);
			FCertificateValidator = (TElX509CertificateValidator)aObj;
			base.ReleaseReferences();
		}

		public static void RegisterComponent()
		{
			RegisterDescriptor(ComponentDescriptor.Instance);
		}

		public static void UnregisterComponent()
		{
			UnregisterDescriptor(ComponentDescriptor.Instance);
		}

		/// <summary>
		/// Open and Close must be paired. An Open inside an open session only raises the count.
		/// </summary>
		[ActionAttribute("Open")]
		public void Open()
		{
			LoadSignatures(ALoading: true, AReload: false);
		}

		[ActionAttribute("Close")]
		public void Close(bool ASaveData)
		{
			EndUpdate(ASaveData);
		}

		/// <summary>
		/// Reloads without the full validation pass, checks the index against the entry list and
		/// validates that one entry. It then always restores _stA to _s3c and closes the session
		/// without saving.
		/// </summary>
		[ActionAttribute("Revalidate")]
		public void Revalidate(int ASigIndex)
		{
			_5e = ErrorUtils._G3b();
			try
			{
				LoadSignatures(ALoading: true, AReload: true);
				try
				{
					if (ASigIndex < 0 || ASigIndex >= _AYB.Count)
					{
						ErrorUtils._CkB("Failed to load signature data");
					}
					RevalidateSignature(ASigIndex);
				}
				finally
				{
					_stA = _s3c;
					EndUpdate(ASaveData: false);
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception original)
			{
				ErrorLogger._5cb(original, "Operation failed");
			}
		}

		/// <summary>
		/// The properties below only forward to the Get and Set methods above.
		/// </summary>
		public _wSA Signatures
		{
			get
			{
				return GetSignatures();
			}
		}

		public string InputText
		{
			get
			{
				return GetInputText();
			}
			set
			{
				SetInputText(value);
			}
		}

		public string OutputText
		{
			get
			{
				return GetOutputText();
			}
		}

		public string OutputFilePath
		{
			get
			{
				return GetOutputFilePath();
			}
			set
			{
				SetOutputFilePath(value);
			}
		}

		public bool CompactFormat
		{
			get
			{
				return GetCompactFormat();
			}
			set
			{
				SetCompactFormat(value);
			}
		}

		public bool SaveFlattened
		{
			get
			{
				return GetSaveFlattened();
			}
			set
			{
				SetSaveFlattened(value);
			}
		}

		public bool DetachedSignature
		{
			get
			{
				return GetDetached();
			}
			set
			{
				SetDetached(value);
			}
		}

		public string InputFileName
		{
			get
			{
				return GetInputFileName();
			}
			set
			{
				SetInputFileName(value);
			}
		}

		public Stream InputSource
		{
			get
			{
				return GetInputStream();
			}
			set
			{
				SetInputStream(value);
			}
		}

		public byte[] InputBytes
		{
			get
			{
				return GetInputBytes();
			}
			set
			{
				SetInputBytes(value);
			}
		}

		public string InputBufferText
		{
			get
			{
				return GetInputBufferText();
			}
			set
			{
				SetInputBufferText(value);
			}
		}

		public bool ExtractPayload
		{
			get
			{
				return GetExtractPayload();
			}
			set
			{
				SetExtractPayload(value);
			}
		}

		public override ComponentHost.ValueConverter GetDescriptor()
		{
			return ComponentDescriptor.Instance;
		}

		public static void RegisterDescriptor(ComponentHost.ValueConverter descriptor)
		{
			_VEc._bK._k4B.RegisterSelf();
		}

		public static void UnregisterDescriptor(ComponentHost.ValueConverter descriptor)
		{
			_VEc._bK._k4B.UnregisterSelf();
		}

		/// <summary>
		/// Chooses the signature source and parses it. _p6 cannot be combined with _Qhc or a
		/// non-empty _QGB, _Qhc cannot be combined with a non-empty _QGB, and a named file must
		/// exist. The source is _p6 first, then _QGB when _Qhc is null, and otherwise _Qhc.
		/// </summary>
		internal void LoadFromInput(bool requireData)
		{
			_5e = ErrorUtils._G3b();
			int bufferLength = (_QGB != null) ? _QGB.Length : 0;
			bool fileWithOther = !ErrorUtils._bM(_p6) && (_Qhc != null || bufferLength > 0);
			if (fileWithOther || (_Qhc != null && bufferLength > 0))
			{
				ErrorUtils._iGc(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ErrorUtils._bM(_p6) && !System.IO.File.Exists(_p6))
			{
				ErrorUtils._iGc(53477377, "The input file does not exist");
			}
			try
			{
				byte[] array = ErrorUtils._G3b();
				Stream stream = null;
				Stream stream2;
				if (!ErrorUtils._bM(_p6))
				{
					stream = ErrorLogger._Cmc(_p6);
					stream2 = stream;
				}
				else if (_Qhc == null)
				{
					array = _QGB;
					stream2 = null;
				}
				else
				{
					stream2 = _Qhc;
				}
				if (stream2 != null)
				{
					try
					{
						array = ErrorLogger._0Wc(stream2);
					}
					finally
					{
						// A stream opened here from _p6 is released after reading; the caller's
						// _Qhc is not released here.
						if (stream2 != _Qhc)
						{
							object aObj = stream2;
							ErrorUtils._0RA(ref aObj);
							stream2 = (Stream)aObj;
						}
					}
				}
				// With requireData false, an empty source is allowed and leads to the reset below.
				if (requireData && ((array != null) ? array.Length : 0) == 0)
				{
					ErrorUtils._iGc(1048578, "Neither input filename nor an input stream have been provided");
				}
				int num;
				if (array != null)
				{
					num = array.Length;
				}
				else
				{
					num = 0;
				}
				if (num > 0)
				{
					string value = SBStrUtils.__Global.UTF8ToStr(array);
					FSignatureProcessor.LoadFromString(value);
				}
				else
				{
					// Detached and JAdESOptions are read before Reset and written back after it,
					// so these settings survive a load with no input.
					bool detached = FSignatureProcessor.Detached;
					int jAdESOptions = FSignatureProcessor.JAdESOptions;
					FSignatureProcessor.Reset();
					FSignatureProcessor.Detached = detached;
					FSignatureProcessor.JAdESOptions = jAdESOptions;
				}
				_6H(0, _4uc + ".AfterLoad.JAdESSignatureProcessor", FSignatureProcessor);
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception original)
			{
				ErrorLogger._5cb(original, "Failed to load the message");
			}
		}

		/// <summary>
		/// The handler receives a one-element array that starts as false; setting it to true raises
		/// the "Cancelled by the user" error. The local is named isValid but holds that cancel
		/// flag.
		/// </summary>
		internal void NotifyLoadedAndCheckCancel()
		{
			_or("Loaded", "");
			bool isValid = false;
			bool[] aCancelAll = ErrorUtils._TxB(isValid);
			RaiseLoaded(aCancelAll);
			isValid = ErrorUtils._g1A(aCancelAll);
			if (isValid)
			{
				ErrorUtils._iGc(1048582, "Cancelled by the user");
			}
		}

		/// <summary>
		/// Sets _rXc first, so any failing entry in RevalidateSignature can clear it. One validator
		/// is shared by all entries, which makes the certificate callbacks skip their own setup.
		/// The finally block resets _stA and detaches and releases the validator even when an entry
		/// throws.
		/// </summary>
		internal void ValidateAllSignatures()
		{
			_rXc = true;
			FCertificateValidator = new TElX509CertificateValidator();
			try
			{
				ValidatorRegistry.Attach(FCertificateValidator);
				ApplyCertValidatorSettings(FCertificateValidator);
				FCertificateValidator.LookupCRLByNameIfDPNotPresent = true;
				int num = _AYB.Count - 1;
				if (num >= 0)
				{
					int num2 = 0;
					do
					{
						RevalidateSignature(num2);
						num2++;
					}
					while (num2 != num + 1);
				}
			}
			finally
			{
				_stA = _s3c;
				ValidatorRegistry.Detach(FCertificateValidator);
				object aObj = FCertificateValidator;
				ErrorUtils._0RA(ref aObj);
				FCertificateValidator = (TElX509CertificateValidator)aObj;
			}
		}

		/// <summary>
		/// Refuses to run while a session is open, and when both _G0A and _6bB are set. With no
		/// signatures the output is emptied instead of written.
		/// </summary>
		internal void SaveSignatures()
		{
			if (OpenCount > 0)
			{
				ErrorUtils._iGc(1048579, "Invalid component state");
			}
			if (!ErrorUtils._bM(_G0A) && _6bB != null)
			{
				ErrorUtils._iGc(1048578, "Either output filename or output stream should be specified, but not both");
			}
			try
			{
				_6H(0, _4uc + ".BeforeSave.JAdESSignatureProcessor", FSignatureProcessor);
				// Set just before serializing, so the current SaveFlattened value is the one used.
				FSignatureProcessor.FlattenedSignature = FlattenedOutput;
				if (FSignatureProcessor.SignatureCount > 0)
				{
					string value;
					if (CompactSerialization)
					{
						value = FSignatureProcessor.SaveToCompact();
					}
					else
					{
						value = FSignatureProcessor.SaveToJSONString();
					}
					byte[] partBuffer = SBStrUtils.__Global.StrToUTF8(value);
					_5e = ErrorLogger._ENc(partBuffer, _G0A, _6bB, _SE);
				}
				else
				{
					_5e = ErrorUtils._G3b();
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception original)
			{
				ErrorLogger._5cb(original, "Failed to save the message");
			}
		}

		/// <summary>
		/// Continues the depth-first walk of GetNativeSignature inside one signature, spending one
		/// cursor step per countersignature before descending into it. A null result means the
		/// index lies past this subtree, and the caller moves on with the reduced cursor.
		/// </summary>
		internal static TElJAdESSignatureInfo FindNestedSignature(ref SignatureIndexCursor cursor, TElJAdESSignatureInfo Sig)
		{
			TElJAdESSignatureInfo result = null;
			int num = Sig.CountersignatureCount - 1;
			if (num < 0)
			{
				return result;
			}
			for (int i = 0; i <= num; i++)
			{
				TElJAdESSignatureInfo tElJAdESSignatureInfo = Sig[i];
				if (cursor.Index == 0)
				{
					result = tElJAdESSignatureInfo;
					return result;
				}
				cursor.Index--;
				result = FindNestedSignature(ref cursor, tElJAdESSignatureInfo);
				if (result != null)
				{
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Copies the certificates, CRLs and OCSP responses found in the signature into the owner's
		/// _N9c, _CEc and _Ihb. Each kind passes through a temporary storage that its finally block
		/// releases, even when the copy fails.
		/// </summary>
		internal static void CopyEmbeddedStorages(ref SignatureExtractionContext context)
		{
			TElMemoryCertStorage tElMemoryCertStorage = new TElMemoryCertStorage(null);
			try
			{
				context.Sig.ExtractAllCertificates(tElMemoryCertStorage, true, true, false);
				CertificateCopier.CopyCertificates(tElMemoryCertStorage, context.Owner._N9c, false, false, true);
			}
			finally
			{
				object aObj = tElMemoryCertStorage;
				ErrorUtils._0RA(ref aObj);
				tElMemoryCertStorage = (TElMemoryCertStorage)aObj;
			}
			TElMemoryCRLStorage tElMemoryCRLStorage = new TElMemoryCRLStorage(null);
			try
			{
				context.Sig.ExtractAllCRLs(tElMemoryCRLStorage, false);
				CertificateCopier.CopyCRLs(tElMemoryCRLStorage, context.Owner._CEc, false, true);
			}
			finally
			{
				object aObj = tElMemoryCRLStorage;
				ErrorUtils._0RA(ref aObj);
				tElMemoryCRLStorage = (TElMemoryCRLStorage)aObj;
			}
			TElOCSPResponseStorage tElOCSPResponseStorage = new TElOCSPResponseStorage();
			try
			{
				context.Sig.ExtractAllOCSPResponses(tElOCSPResponseStorage, false);
				CertificateCopier.CopyOCSPs(tElOCSPResponseStorage, context.Owner._Ihb, false, true);
			}
			finally
			{
				object aObj = tElOCSPResponseStorage;
				ErrorUtils._0RA(ref aObj);
				tElOCSPResponseStorage = (TElOCSPResponseStorage)aObj;
			}
		}

		/// <summary>
		/// Registers every embedded timestamp under the entry index. They are grouped by kind in a
		/// fixed order, and each kind has its own type code.
		/// </summary>
		internal static void RegisterAllTimestamps(ref SignatureExtractionContext context, int ASigIndex)
		{
			int num = context.Sig.SignedDataTimestampCount - 1;
			if (num >= 0)
			{
				for (int i = 0; i <= num; i++)
				{
					context.Owner.RegisterEmbeddedTimestamp(ASigIndex, context.Sig.get_SignedDataTimestamps(i), 15);
				}
			}
			num = context.Sig.SignatureTimestampCount - 1;
			if (num >= 0)
			{
				for (int i = 0; i <= num; i++)
				{
					context.Owner.RegisterEmbeddedTimestamp(ASigIndex, context.Sig.get_SignatureTimestamps(i), 12);
				}
			}
			num = context.Sig.RefsOnlyTimestampCount - 1;
			if (num >= 0)
			{
				for (int i = 0; i <= num; i++)
				{
					context.Owner.RegisterEmbeddedTimestamp(ASigIndex, context.Sig.get_RefsOnlyTimestamps(i), 13);
				}
			}
			num = context.Sig.SigAndRefsTimestampCount - 1;
			if (num >= 0)
			{
				for (int i = 0; i <= num; i++)
				{
					context.Owner.RegisterEmbeddedTimestamp(ASigIndex, context.Sig.get_SigAndRefsTimestamps(i), 14);
				}
			}
			num = context.Sig.ArchiveTimestampCount - 1;
			if (num >= 0)
			{
				for (int i = 0; i <= num; i++)
				{
					context.Owner.RegisterEmbeddedTimestamp(ASigIndex, context.Sig.get_ArchiveTimestamps(i), 7);
				}
			}
		}

		/// <summary>
		/// Reports the signer's chain result for one entry. A null certificate reports an empty
		/// subject with the entry's existing _2uA and _3HB. Otherwise the shared validator is
		/// reused when it exists. If not, a temporary validator is created, configured and
		/// attached, and the finally block detaches and releases it; the shared one is left to the
		/// method that created it.
		/// </summary>
		internal void ValidateWithCertificate(int SigIndex, SignatureData ASignature, TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates)
		{
			TSBCertificateValidity Validity = default(TSBCertificateValidity);
			int Reason = 0;
			if (Certificate == null)
			{
				_a1b(SigIndex, "", ASignature._2uA, ASignature._3HB);
				return;
			}
			TElX509CertificateValidator tElX509CertificateValidator;
			if (FCertificateValidator != null)
			{
				tElX509CertificateValidator = FCertificateValidator;
			}
			else
			{
				tElX509CertificateValidator = new TElX509CertificateValidator();
			}
			try
			{
				if (FCertificateValidator != tElX509CertificateValidator)
				{
					ValidatorRegistry.Attach(tElX509CertificateValidator);
					ApplyCertValidatorSettings(tElX509CertificateValidator);
					tElX509CertificateValidator.LookupCRLByNameIfDPNotPresent = true;
				}
				// Uses _SvB as the complete-chain setting and _eKc as the validation time, the
				// same fields ApplyProcessorSettings gives the processor.
				tElX509CertificateValidator.Validate(Certificate, AdditionalCertificates, _SvB, _eKc, ref Validity, ref Reason);
				ASignature._2uA = AlgorithmMapper.ConvertCertificateValidity(Validity);
				ASignature._3HB = AlgorithmMapper._Tib(Reason);
				ASignature._3h = tElX509CertificateValidator.InternalLogger.Log.Text;
				_a1b(SigIndex, Certificate.SubjectRDN.SaveToDNString(), ASignature._2uA, ASignature._3HB);
			}
			finally
			{
				if (FCertificateValidator != tElX509CertificateValidator)
				{
					ValidatorRegistry.Detach(tElX509CertificateValidator);
					object aObj = tElX509CertificateValidator;
					ErrorUtils._0RA(ref aObj);
					tElX509CertificateValidator = (TElX509CertificateValidator)aObj;
				}
			}
		}

		/// <summary>
		/// Runs the processor's full check of one signature. If no shared validator exists, one is
		/// created and stored in FCertificateValidator for the duration. The certificate callbacks
		/// then skip their own setup, and the timestamp callback can read the validator's log. The
		/// finally block detaches the validator from the processor and releases it only when it was
		/// created here.
		/// </summary>
		internal bool ValidateSignatureInfo(TElJAdESSignatureInfo ASigInfo, int SigIndex, SignatureData ASignature, bool ValidateChain, bool ValidateTimestamps)
		{
			int aErrCode = 0;
			bool flag;
			if (FCertificateValidator == null)
			{
				FCertificateValidator = new TElX509CertificateValidator();
				flag = true;
			}
			else
			{
				flag = false;
			}
			try
			{
				if (flag)
				{
					ValidatorRegistry.Attach(FCertificateValidator);
					ApplyCertValidatorSettings(FCertificateValidator);
					FCertificateValidator.LookupCRLByNameIfDPNotPresent = true;
				}
				FSignatureProcessor.CertificateValidator = FCertificateValidator;
				TSBJAdESValidity aValidity = ASigInfo.Validate(null, ValidateChain, false, ValidateTimestamps, ref aErrCode);
				// The return value reflects only the overall validity. The chain outcome,
				// validator log, certified signing time and last archival time are stored on the
				// entry.
				bool result = aValidity == TSBJAdESValidity.jasvValid;
				ASignature._2uA = AlgorithmMapper.ConvertCertificateValidity(ASigInfo.LastCertificateValidity);
				ASignature._3HB = AlgorithmMapper._Tib(ASigInfo.LastCertificateValidityReason);
				ASignature._3h = FCertificateValidator.InternalLogger.Log.Text;
				ASignature._UYc = ASigInfo.CertifiedSigningTime;
				ASignature._lXB = ASigInfo.LastArchivalTime;
				TElX509Certificate signingCertificate = ASigInfo.GetSigningCertificate();
				if (signingCertificate != null)
				{
					_a1b(SigIndex, signingCertificate.SubjectRDN.SaveToDNString(), ASignature._2uA, ASignature._3HB);
				}
				else
				{
					_a1b(SigIndex, "", ASignature._2uA, ASignature._3HB);
				}
				return result;
			}
			finally
			{
				FSignatureProcessor.CertificateValidator = null;
				if (flag)
				{
					ValidatorRegistry.Detach(FCertificateValidator);
					object aObj = FCertificateValidator;
					ErrorUtils._0RA(ref aObj);
					FCertificateValidator = (TElX509CertificateValidator)aObj;
				}
			}
		}
	}
}
