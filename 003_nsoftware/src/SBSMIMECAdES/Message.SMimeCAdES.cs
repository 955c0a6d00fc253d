/*
 * Decodes and verifies S/MIME message parts and can sign outgoing ones, using either a CAdES
 * signature processor or plain CMS verification, and registers itself in place of the plain S/MIME
 * part handler. Decoding starts at OnParse, which calls DecoderDecode; that method picks
 * clear-signed verification (CheckSignClearFormat), embedded verification (CheckSignEmbedded) or
 * decryption (DecryptMessage). Inner content extracted by those paths goes to ProcessRecursive,
 * which parses it as a new part and, for a nested S/MIME layer, runs DecoderDecode again on the
 * child handler. Results move upward: the child's signing status, time and hash are copied into
 * the parent, certificates are merged into the root handler's storages, and error bits are ORed
 * into the root's fErrors. Per-call values travel in the DecodeState struct, which is passed by
 * ref so that streams created by the helpers are freed in DecoderDecode's finally block.
 */
#pragma warning disable 1591, 1573, 0465

namespace SBSMIMECAdES {
	
	using System;
	using System.IO;
	using System.Runtime.CompilerServices;
	
	using SBUtils;
	using SBX509;
	using SBX509Ext;
	using SBCustomCertStorage;
	using SBStrUtils;
	using SBConstants;
	using SBRDN;
	using SBCAdES;
	using SBMIME;
	using SBSMIMECore;
	using SBPKCS7;
	using SBPKCS7Utils;
	using SBASN1Tree;
	using SBASN1;
	using SBRSA;
	using SBPublicKeyCrypto;
	using SBCMS;
	using SBCertValidator;
	using SBMessages;
	using SBMIMEStream;
	using MimeEncoding;
	using SBTSPClient;
	using SBSharedResource;
	using System.Collections.Generic;
	using SBStreams;
	using SBBufferUtils;
	using SBBaseClasses;
	using SBDateUtils;
	
	/// <summary>
	/// S/MIME message part handler with support of CAdES advanced signatures for internal use.
	/// </summary>
	#pragma warning disable 1591
	public class TElMessagePartHandlerSMimeCAdES : TElMessagePartHandlerSMime {
		
		public class MetaClass : TElMessagePartHandlerSMime.MetaClass {
			
			public static readonly MetaClass Instance;
			
			static MetaClass() {
				Instance = new MetaClass();
			}
			
			protected internal MetaClass() {
			}
			
			public override Type ActualType() { 
				return typeof(TElMessagePartHandlerSMimeCAdES); 
			}

			public override Object @new(object aParams) { 
				return new TElMessagePartHandlerSMimeCAdES(aParams); 
			}

			public override string GetDescription() { 
				// Delegates to GetHandlerName, which ignores its argument and returns a fixed
				// string.
				return TElMessagePartHandlerSMimeCAdES.GetHandlerName(this);
			}
		}
		
		/// <summary>
		/// Set only by the CAdES branch of CheckSignature, to asvValid or asvInvalid; it keeps
		/// asvIncomplete until that branch runs.
		/// </summary>
		protected internal TSBCAdESSignatureValidity FCAdESValidity;
		protected internal Int32 FCAdESErrorCode;
		/// <summary>
		/// FCAdESReason and FCAdESCertValidity are written only by HandleCertValidatorFinished, so
		/// they hold the outcome of the last certificate validation the processor reported.
		/// </summary>
		protected internal Int32 FCAdESReason;
		protected internal TSBCertificateValidity FCAdESCertValidity;
		/// <summary>
		/// Selects between CAdES processing and the inherited plain S/MIME behaviour in both
		/// CheckSignature and Sign, and is copied to nested handlers by ProcessRecursive.
		/// </summary>
		protected internal Boolean FUseCAdES;
		/// <summary>
		/// Invoked through DoSign and DoBeforeValidateSign; each handler receives the signature
		/// processor so it can configure it before signing or validation.
		/// </summary>
		protected internal TSBSMimeCAdESSign FOnSign;
		protected internal TSBSMimeCAdESValidate FOnValidate;
		
		/// <summary>
		/// When this type's static constructor runs, it removes the base S/MIME handler from the
		/// global registry and adds this one, so S/MIME parts are then dispatched to this class
		/// instead.
		/// </summary>
		static TElMessagePartHandlerSMimeCAdES() {
			SBMIME.__Global.RegisteredMessagePartHandlers.RemoveHandler(SBSMIMECore.TElMessagePartHandlerSMime.MetaClass.Instance);
			SBMIME.__Global.RegisteredMessagePartHandlers.AddHandler(TElMessagePartHandlerSMimeCAdES.MetaClass.Instance);
		}
		
		/// <summary>
		/// Defaults describe "nothing validated yet": an incomplete CAdES result, an invalid
		/// certificate status, zero codes, and CAdES switched off.
		/// </summary>
		public TElMessagePartHandlerSMimeCAdES(object aParams) : base(aParams) {
			FCAdESValidity = TSBCAdESSignatureValidity.asvIncomplete;
			FCAdESErrorCode = 0;
			FCAdESReason = 0;
			FCAdESCertValidity = TSBCertificateValidity.cvInvalid;
			FUseCAdES = false;
		}
		
		/// <summary>
		/// Opens the CMS signed data from DataStream and verifies the first signature. For a
		/// detached signature the caller supplies the signed content in ContentStream. For an
		/// embedded signature, ContentStream must be empty; it is then filled with the extracted
		/// content and ContentUpdated is set to true. Certificates and error bits go to
		/// RootHandler, so results from nested layers collect in one place.
		/// </summary>
		protected internal void CheckSignature(System.IO.Stream DataStream, System.IO.Stream ContentStream, TElMessagePartHandlerSMimeCAdES RootHandler, ref Boolean ContentUpdated) {
			TElMessagePartHandlerSMimeCAdES r = this;
			TElCAdESSignatureProcessor Processor = null;
			TElCMSSignature CMSSig;
			TElSignedCMSMessage CMS = null;
			TElPKCS7Issuer Issuer;
			Int32 Bytes = 0;
			Byte[] Buffer = null;
			Int64 Index;
			ContentUpdated = false;
			// Starts pessimistic, so any exception or non-valid result leaves the signature marked
			// as not correct.
			fDecoderSignIsCorrectly = TElSMimeBoolState.smbsFalse;
			CMS = new TElSignedCMSMessage();
			try {
				DataStream.Position = 0;
				ContentStream.Position = 0;
				// A non-empty ContentStream means the signature is detached. An empty one means
				// the content must be inside the CMS structure.
				if (SBStreams.__Global.StreamSize(ContentStream) > 0) {
					CMS.Open(DataStream, ContentStream, 0, 0);
				}
				else {
					CMS.Open(DataStream, null, 0, 0);
					if (CMS.Content.Size > 0) {
						SBStreams.__Global.StreamSetSize(ContentStream, 0);
						// The embedded content is copied in 64 KiB chunks that are read at an
						// explicit offset. For example, 100000 bytes of content take two reads of
						// 65536 and 34464 bytes, and Index ends at 100000.
						SBUtils.__Global.SetLength(ref Buffer, 65536);
						Index = 0;
						while (Index < CMS.Content.Size) {
							Bytes = CMS.Content.Read(ref Buffer, 0, (Buffer != null) ?((Int32) Buffer.Length) : 0, Index);
							Index += Bytes;
							SBStreams.__Global.StreamWrite(ContentStream, Buffer, 0, Bytes);
						}
						// Rewound so that the caller (CheckSignEmbedded) can parse the extracted
						// content from its start.
						SBStreams.__Global.StreamSetPosition(ContentStream, 0);
						ContentUpdated = true;
					}
				}
				// Only signature index 0 is examined, even if the CMS message carries more than
				// one.
				CMSSig = CMS[0];
				if (r.UseCAdES) {
					Processor = new TElCAdESSignatureProcessor(CMSSig);
					try {
						// Subscribed before validation so that certificate results from the
						// validator are recorded in FCAdESCertValidity and FCAdESReason.
						Processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(this.HandleCertValidatorFinished);
						// Lets OnValidate handlers configure the processor, for example its
						// revocation settings, before the check that follows reads
						// PerformRevocationCheck.
						r.DoBeforeValidateSign(Processor);
						// Flags the case where a revocation check is requested but the OnValidate
						// handler supplied no CRLs or OCSP responses. Validation still runs, and a
						// failing Validate overwrites this code.
						// (The processor in the build takes no custom revocation information, so none is ever supplied.)
						if (Processor.PerformRevocationCheck) {
							FCAdESErrorCode = 82177;
						}
						try {
							Processor.Validate();
							// Processor.Validate runs the CAdES checks. The validity stored,
							// however, comes from CMSSig.Validate: csvValid maps to asvValid and
							// every other result maps to asvInvalid.
							FCAdESValidity = CMSSig.Validate() == SBPKICommon.TSBCMSSignatureValidity.csvValid ? TSBCAdESSignatureValidity.asvValid : TSBCAdESSignatureValidity.asvInvalid;
							if (FCAdESValidity == TSBCAdESSignatureValidity.asvValid) fDecoderSignIsCorrectly = TElSMimeBoolState.smbsTrue;
						}
						catch (Exception Ex) {
							// When the default exception handler asks for it, the exception
							// propagates and no error code is recorded. Otherwise the error code
							// is kept and the signature stays marked incorrect.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, r.InternalObjectID)) {
								throw;
							}
							if (Ex is SBBaseClasses.ESecureBlackboxError) {
								FCAdESErrorCode = ((ESecureBlackboxError) Ex).ErrorCode;
							}
							else {
								FCAdESErrorCode = (Int32) (-1);
							}
							fDecoderSignIsCorrectly = TElSMimeBoolState.smbsFalse;
						}
					}
					finally {
						Object __ObjectToFree = Processor;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);Processor = (TElCAdESSignatureProcessor) __ObjectToFree;
					}
				}
				else {
					// Plain CMS path: records the digest algorithm, signing time and signer
					// identifier on this handler, and merges the message's certificates into the
					// root handler's storage.
					FDecoderHashAlgorithm = CMSSig.DigestAlgorithm;
					FDecoderSignTime = CMSSig.SigningTime;
					if (FDecoderCertIDs == null) FDecoderCertIDs = new SBLists.TSBObjectList();
					else FDecoderCertIDs.Clear();
					Issuer = new TElPKCS7Issuer();
					Issuer.Assign(CMSSig.Signer);
					FDecoderCertIDs.Add(Issuer);
					// The storage is created lazily on the root handler, so every layer of a
					// nested message adds to the same storage.
					if (RootHandler.fDecoderSignCertStorage == null) RootHandler.fDecoderSignCertStorage = new TElMemoryCertStorage();
					SBSMIMECore.__Global.MergeCertStorages(ref RootHandler.fDecoderSignCertStorage, CMS.Certificates, false);
					// The second merge, from CMS.CertStorage, passes true where the first passes
					// false, and happens only when issuer certificates are requested.
					if (RootHandler.DecoderIncludeIssuerCertificates) SBSMIMECore.__Global.MergeCertStorages(ref RootHandler.fDecoderSignCertStorage, CMS.CertStorage, true);
					// Results other than the three listed set no error bit and leave the signature
					// marked as not correct.
					switch (CMSSig.Validate() ) {
						case SBPKICommon.TSBCMSSignatureValidity.csvValid: 
							fDecoderSignIsCorrectly = TElSMimeBoolState.smbsTrue;
							break;
						case SBPKICommon.TSBCMSSignatureValidity.csvInvalid: // (the built Validate's result names; 8 reads as "corrupted")
							RootHandler.fErrors = (short) (RootHandler.fErrors | 8);
							break;
						case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound: // (16 reads as "signer not found")
							RootHandler.fErrors = (short) (RootHandler.fErrors | 16);
							break;
					}
				}
			}
			finally {
				Object __ObjectToFree = CMS;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);CMS = (TElSignedCMSMessage) __ObjectToFree;
			}
			// Reached only if no exception escaped. An exception from CMS.Open leaves
			// fDecoderSigned false, which DecoderDecode later uses to fall back to decryption.
			fDecoderSigned = true;
		}
		
		/// <summary>
		/// Verifies a clear-signed multipart message. Part 0 holds the signed content and the last
		/// part holds the detached signature. The content bytes are taken raw from the message
		/// stream, header included, so they match what was signed.
		/// </summary>
		protected internal void CheckSignClearFormat(TElMessagePartHandlerSMimeCAdES RootHandler) {
			TElMessagePartHandlerSMimeCAdES h = this;
			TElMessagePart MessageDataPart;
			Int32 Length;
			MemoryStream SignaturePart = new MemoryStream();
			try {
				MemoryStream Input = new MemoryStream();
				try {
					MessageDataPart = fElMessagePart.GetPart(0);
					// Covers the first part's header and body together. For example, a 40-byte
					// header and a 200-byte body give 240 bytes copied from the header's starting
					// offset.
					Length = MessageDataPart.Header.BodyLen + MessageDataPart.BodyLen;
					fElMessagePart.Stream.Position = MessageDataPart.Header.StreamPosBegin;
					SBStreams.__Global.CopyStream(fElMessagePart.Stream, Input, fElMessagePart.Stream.Position, Length, true);
					SBStreams.__Global.StreamSetPosition(Input, 0);
					// The signature is taken from the last part's decoded Data, not from the raw
					// stream.
					MessageDataPart = fElMessagePart.GetPart(fElMessagePart.PartsCount - 1);
					SBStreams.__Global.StreamWrite(SignaturePart, MessageDataPart.Data);
					// Line endings are normalised to CRLF before comparison, because signers hash
					// canonical text.
					Stream __Input = h.OptionallyCanonicalizeInput(Input as System.IO.Stream);
					try {
						Boolean Dummy2 = false;
						h.CheckSignature(SignaturePart as System.IO.Stream, __Input, RootHandler, ref Dummy2);
					}
					finally {
						// OptionallyCanonicalizeInput returns Input itself when no change is
						// needed, so only a newly created copy is freed here; Input is freed by
						// the outer finally block.
						if (__Input != (System.IO.Stream) Input) {
							Object __ObjectToFree = __Input;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);__Input = (System.IO.Stream) __ObjectToFree;
						}
					}
				}
				finally {
					Object __ObjectToFree = Input;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);Input = (MemoryStream) __ObjectToFree;
				}
			}
			finally {
				Object __ObjectToFree = SignaturePart;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);SignaturePart = (MemoryStream) __ObjectToFree;
			}
		}
		
		/// <summary>
		/// Verifies an opaque signed part. The part's data is loaded into MemBegin, CheckSignature
		/// extracts the signed content into MemEnd, and ProcessRecursive parses that content as a
		/// new part. Errors from verification are stored in fIsError, fErrorCode and fErrorText
		/// instead of being thrown.
		/// </summary>
		protected internal Boolean CheckSignEmbedded(TElMessagePartHandlerSMimeCAdES RootHandler, String HeaderCharSet, String BodyCharSet, Boolean IgnoreHeaderNativeCharset, Boolean IgnoreBodyNativeCharset, Boolean bActivatePartHandlers, Int16 AOptions) {
			TElMessagePartHandlerSMimeCAdES l = this;
			MemoryStream MemBegin, MemEnd;
			Boolean IgnoreAll;
			Boolean Result = true;
			MemBegin = new MemoryStream();
			try {
				MemEnd = new MemoryStream();
				try {
					SBStreams.__Global.StreamWrite(MemBegin, fElMessagePart.Data);
					try {
						Boolean ohFirstMessage = false;
						// The "content updated" result is not used here.
						l.CheckSignature(MemBegin, MemEnd, RootHandler, ref ohFirstMessage);
					}
					catch (ESecureBlackboxError E) {
						fIsError = true;
						fErrorCode = E.ErrorCode;
						fErrorText = E.Message;
						Result = false;
					}
					catch (Exception E) {
						fIsError = true;
						fErrorCode = 0;
						fErrorText = E.Message;
						Result = false;
					}
					MemEnd.Position = 0;
					// ProcessRecursive is called before the && with Result, so the inner content
					// is parsed even when verification failed, and the overall result still
					// reflects that failure.
					Result = l.ProcessRecursive(RootHandler, MemEnd as System.IO.Stream, HeaderCharSet, BodyCharSet, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers) && Result;
				}
				finally {
					// If the decoded part adopted MemEnd as its stream, the part takes ownership
					// and will dispose it. Otherwise MemEnd is freed here.
					if ((fDecoderDecodedPart != null) && ((System.IO.Stream) fDecoderDecodedPart.Stream == (System.IO.Stream) MemEnd)) {
						fDecoderDecodedPart.DisposeStream = true;
					}
					else {
						Object __ObjectToFree = MemEnd;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);MemEnd = (MemoryStream) __ObjectToFree;
					}
				}
			}
			finally {
				Object __ObjectToFree = MemBegin;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);MemBegin = (MemoryStream) __ObjectToFree;
			}
			return Result;
		}
		
		/// <summary>
		/// Entry point for decoding one part. It clears results and storages left from an earlier
		/// decode, then chooses clear-signed verification, embedded verification or decryption
		/// based on the part's content type and smime-type. Only when this handler is the root does
		/// it move the result into fDecodedPart. It returns false for parts that are not S/MIME, or
		/// when the body cannot be prepared.
		/// </summary>
		protected internal Boolean DecoderDecode(String HeaderCharset, String BodyCharset, Int16 AOptions, Boolean IgnoreHeaderNativeCharset, Boolean IgnoreBodyNativeCharset, Boolean bActivatePartHandlers, TElMessagePartHandlerSMimeCAdES RootHandler) {
			TElMessagePartHandlerSMimeCAdES k = this;
			DecodeState State = default(DecodeState);
			Object __ObjectToFree;
			State.Handler = this;
			State.RootHandler = RootHandler;
			State.HeaderCharset = HeaderCharset;
			State.BodyCharset = BodyCharset;
			State.AOptions = AOptions;
			State.IgnoreHeaderNativeCharset = IgnoreHeaderNativeCharset;
			State.IgnoreBodyNativeCharset = IgnoreBodyNativeCharset;
			State.bActivatePartHandlers = bActivatePartHandlers;
			State.CertStorages = new TElCustomCertStorage[2];
			Boolean Result = false;
			State.fElMessagePart = k.fElMessagePart;
			// Old decoded parts, streams and certificate storages are freed first, so repeated
			// decodes do not mix results.
			__ObjectToFree = k.fDecoderDecodedPart;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);k.fDecoderDecodedPart = (TElMessagePart) __ObjectToFree;
			__ObjectToFree = k.fDecryptedStream;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);k.fDecryptedStream = (TAnsiStringMIMEStream) __ObjectToFree;
			__ObjectToFree = k.fDecoderSignCertStorage;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);k.fDecoderSignCertStorage = (TElCustomCertStorage) __ObjectToFree;
			__ObjectToFree = k.fDecoderCryptCertStorage;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);k.fDecoderCryptCertStorage = (TElCustomCertStorage) __ObjectToFree;
			k.fDecoderSigned = false;
			k.fDecoderCrypted = false;
			k.fDecoderSignIsCorrectly = TElSMimeBoolState.smbsNull;
			// Clear-signed messages need no body preparation. Success is simply whether the
			// signature was judged correct.
			if (k.IsSignedOnlyClearFormat(State.fElMessagePart)) {
				k.fDecoderSigned = true;
				k.CheckSignClearFormat(State.RootHandler);
				Result = k.fDecoderSignIsCorrectly == TElSMimeBoolState.smbsTrue;
				return Result;
			}
			if (!(k.IsApplicationPkcsData(State.fElMessagePart)))
				return Result;
			// The result is stored for later use; decryption throws when no storage is available.
			State.bIsCertStorages = CollectCertStorages(ref State);
			State.msgBody = null;
			State.smBase64Encoder = null;
			State.msgBody64 = null;
			try {
				// PrepareBody fills the part's Data with the decoded body, which both verification
				// and decryption read.
				if (!PrepareBody(ref State))
					return Result;
				if (k.IsApplicationPkcsDataSMimeTypeSigned(State.fElMessagePart)) {
					Result = k.CheckSignEmbedded(State.RootHandler, State.HeaderCharset, State.BodyCharset, State.IgnoreHeaderNativeCharset, State.IgnoreBodyNativeCharset, State.bActivatePartHandlers, State.AOptions);
				}
				else if (k.IsApplicationPkcsDataSMimeType(State.fElMessagePart, "")) {
					// For this smime-type, verification is tried first. If the signature cannot be
					// opened, or it throws and the default handler does not rethrow, the part is
					// decrypted instead.
					try {
						Result = k.CheckSignEmbedded(State.RootHandler, State.HeaderCharset, State.BodyCharset, State.IgnoreHeaderNativeCharset, State.IgnoreBodyNativeCharset, State.bActivatePartHandlers, State.AOptions);
					}
					catch (Exception E) {
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, k.InternalObjectID)) {
							throw;
						}
						Result = DecryptMessage(ref State, State.fElMessagePart);
					}
					// fDecoderSigned stays false when CheckSignature threw inside
					// CheckSignEmbedded. In that case the recorded error is cleared and the part
					// is tried as encrypted data.
					if (!k.fDecoderSigned && !k.fDecoderCrypted) {
						__ObjectToFree = k.fDecoderDecodedPart;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);k.fDecoderDecodedPart = (TElMessagePart) __ObjectToFree;
						k.fIsError = false;
						Result = DecryptMessage(ref State, State.fElMessagePart);
					}
				}
				else {
					// Decryption is tried first here. Only an ElSMimeException with supplementary
					// code 8193 switches to signature verification; any other exception
					// propagates.
					try {
						Result = DecryptMessage(ref State, State.fElMessagePart);
					}
					catch (ElSMimeException E) {
						if (E.SupplErrorCode != 8193) {
							throw;
						}
						else {
							fDecoderCrypted = false;
							Result = k.CheckSignEmbedded(State.RootHandler, State.HeaderCharset, State.BodyCharset, State.IgnoreHeaderNativeCharset, State.IgnoreBodyNativeCharset, State.bActivatePartHandlers, State.AOptions);
						}
					}
				}
				// A nested handler keeps its result in fDecoderDecodedPart so that the parent's
				// ProcessRecursive can take it over. Only the root publishes the result as
				// fDecodedPart.
				if ((fDecoderDecodedPart != null) && (State.RootHandler == this)) {
					fDecodedPart = fDecoderDecodedPart;
					fDecoderDecodedPart = null;
				}
			}
			finally {
				// msgBody64 becomes the stream of the decoded part after decryption. In that case
				// the part is told to dispose it; otherwise it is freed here together with the
				// other temporary streams.
				TElMessagePart OwnerPart = (fDecoderDecodedPart != null) ? fDecoderDecodedPart : fDecodedPart;
				if ((OwnerPart == null) || (State.msgBody64 != OwnerPart.Stream)) {
					__ObjectToFree = State.msgBody64;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);State.msgBody64 = (TAnsiStringMIMEStream) __ObjectToFree;
				}
				else {
					OwnerPart.DisposeStream = true;
				}
				__ObjectToFree = State.msgBody;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);State.msgBody = (TAnsiStringMIMEStream) __ObjectToFree;
				__ObjectToFree = State.smBase64Encoder;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);State.smBase64Encoder = (TElBase64Stream) __ObjectToFree;
			}
			return Result;
		}
		
		/// <summary>
		/// Gives OnValidate handlers the processor before CheckSignature reads
		/// PerformRevocationCheck and calls Validate.
		/// </summary>
		protected internal void DoBeforeValidateSign(TElCAdESSignatureProcessor Processor) {
			if (FOnValidate != null) FOnValidate(this, Processor);
		}
		
		/// <summary>
		/// Gives OnSign handlers the processor that wraps each new signature.
		/// </summary>
		protected internal void DoSign(TElCAdESSignatureProcessor Processor) {
			if (FOnSign != null) FOnSign(this, Processor);
		}
		
		/// <summary>
		/// Called by the processor's certificate validator. Each call overwrites the previous one,
		/// so the last validated certificate determines the values stored.
		/// </summary>
		protected internal void HandleCertValidatorFinished(System.Object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, Int32 Reason) {
			FCAdESCertValidity = Validity;
			FCAdESReason = Reason;
		}
		
		/// <summary>
		/// Acts only in the decode state, unless an earlier handler both handled the part and
		/// stopped parsing. It returns 0 on success, 1 when decoding succeeded but the root's
		/// fErrors has bits set, and 9 when decoding failed.
		/// </summary>
		protected internal override Int32 OnParse(System.IO.Stream Source, String Boundary, String HeaderCharset, String BodyCharset, Int16 AOptions, Boolean IgnoreHeaderNativeCharset, Boolean IgnoreBodyNativeCharset, Boolean bActivatePartHandlers, TElOnParseState State, Int32 Item, ref Boolean bIsHandled, ref Boolean bStopParse) {
			TElMessagePartHandlerSMimeCAdES d = this;
			Int32 Result = 0;
			if ((State == TElOnParseState.pstDecode) && !(bIsHandled && bStopParse)) {
				if (d.DecoderDecode(HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, this)) {
					if (fErrors != 0) Result = 1;
				}
				else Result = 9;
			}
			return Result;
		}
		
		/// <summary>
		/// Parses the header at the start of InnerStream, builds a part for it and parses the rest.
		/// If the new part is itself handled by this class, it decodes that layer too and lifts its
		/// results into this handler. Returns true when the parse result is 0 or 1, unless a nested
		/// decode or signature check decides otherwise.
		/// </summary>
		protected internal Boolean ProcessRecursive(TElMessagePartHandlerSMimeCAdES RootHandler, System.IO.Stream InnerStream, String HeaderCharset, String BodyCharset, Int16 AOptions, Boolean IgnoreHeaderNativeCharset, Boolean IgnoreBodyNativeCharset, Boolean bActivatePartHandlers) {
			TElMessagePartHandlerSMimeCAdES m = this;
			TElMessageHeader MessageHeader;
			Byte[] HeaderBuffer = SBMIME.__Global.GetHeaderFromStream(InnerStream);
			MessageHeader = new TElMessageHeader();
			String HeaderCharset1 = HeaderCharset;
			MessageHeader.Parse(HeaderBuffer, ref HeaderCharset1, IgnoreHeaderNativeCharset);
			SBUtils.__Global.ReleaseString(ref HeaderBuffer);
			// With option bit 1, the stored header span starts at 0 and runs to the stream
			// position after the header has been read, which is the header's length.
			if ((AOptions & 1) == 1) {
				MessageHeader.StreamPosBegin = 0;
				MessageHeader.BodyLen = (Int32) InnerStream.Position;
			}
			fDecoderDecodedPart = TElMessagePart.MetaClass.Instance.CreatePartForHeader(MessageHeader,fElMessagePart.ParentMessage, fElMessagePart.Parent);
			TElMessagePartHandlerSMimeCAdES Decoder;
			TElMessagePart FDecoderCurrent;
			// Bit 2 is added to the caller's options for the nested parse, and both 0 and 1 count
			// as success, matching the values OnParse returns.
			Int32 ParseResult = fDecoderDecodedPart.Parse(MessageHeader, InnerStream, "", HeaderCharset, BodyCharset, (Int16) (AOptions | 2), IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
			Boolean Result = (ParseResult == 0) || (ParseResult == 1);
			// The child inherits the certificate storage, the CAdES switch and OnValidate
			// handlers. OnSign handlers are not copied.
			if (bActivatePartHandlers && (fDecoderDecodedPart.MessagePartHandler is TElMessagePartHandlerSMimeCAdES)) {
				Decoder = (fDecoderDecodedPart.MessagePartHandler as TElMessagePartHandlerSMimeCAdES);
				Decoder.CertificatesStorage = fCertificatesStorage;
				Decoder.UseCAdES = m.UseCAdES;
				Decoder.FOnValidate = FOnValidate;
				if (Decoder.IsApplicationPkcsData(fDecoderDecodedPart)) {
					// The child is decoded only if it has not already been verified. It receives
					// RootHandler, so its certificates and error bits reach the same root.
					if (!Decoder.DecoderIsSigned() || Decoder.fDecoderSignIsCorrectly == TElSMimeBoolState.smbsNull) Result = Decoder.DecoderDecode(HeaderCharset, BodyCharset, 7, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, RootHandler);
					if (Decoder.DecoderIsCrypted()) fDecoderCrypted = true;
					if (Decoder.DecoderDecodedPart != null || Decoder.DecodedPart != null) {
						if (Decoder.fDecoderSigned) {
							fDecoderSigned = Decoder.fDecoderSigned;
							FDecoderSignTime = Decoder.FDecoderSignTime;
							FDecoderHashAlgorithm = Decoder.FDecoderHashAlgorithm;
							// A false status is sticky. For example, if an outer layer was valid
							// (true) and an inner one invalid (false), the result is false; once
							// false, later layers cannot change it.
							if (fDecoderSignIsCorrectly != TElSMimeBoolState.smbsFalse) fDecoderSignIsCorrectly = Decoder.fDecoderSignIsCorrectly;
						}
						// This handler takes over the child's decoded part and frees its own
						// intermediate part, so the innermost content becomes the result.
						if (Decoder.DecoderDecodedPart != null) {
							FDecoderCurrent = fDecoderDecodedPart;
							fDecoderDecodedPart = Decoder.DecoderDecodedPart;
							Decoder.DecoderDecodedPart = null;
							Object __ObjectToFree = FDecoderCurrent;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);FDecoderCurrent = (TElMessagePart) __ObjectToFree;
						}
					}
				}
				else if (Decoder.DecoderIsSignedOnly()) {
					fDecoderSigned = true;
					if (fDecoderSignIsCorrectly != TElSMimeBoolState.smbsFalse) fDecoderSignIsCorrectly = Decoder.fDecoderSignIsCorrectly;
					Result = fDecoderSignIsCorrectly == TElSMimeBoolState.smbsTrue;
				}
				else Result = true;
			}
			return Result;
		}
		
		/// <summary>
		/// Signs Source into Dest. Without CAdES it defers to the base class. With CAdES it builds
		/// a CMS signed message that is detached when ClearFormat is set, adds one signature per
		/// selected certificate, attaches a capabilities attribute to each, and passes each
		/// signature to OnSign through a processor.
		/// </summary>
		protected internal override void Sign(System.IO.Stream Source, System.IO.Stream Dest, TElCustomCertStorage CertStorage, Int32 DigestAlgorithm, Boolean Embedded, Boolean ClearFormat) {
			TElMessagePartHandlerSMimeCAdES r = this;
			Int32 I;
			Int32 Count;
			Int32 Ret;
			TElSignedCMSMessage CMS;
			TElCAdESSignatureProcessor Processor;
			TElCMSSignature Signature;
			TElASN1ConstrainedTag Values;
			TElASN1ConstrainedTag MandatoryAttribute;
			TElASN1SimpleTag Tmp;
			Byte[] Buffer = null;
			Stream Input;
			Boolean DisposeInput;
			// Only text parts are converted to CRLF line endings; binary parts are signed exactly
			// as given.
			if (fElMessagePart.IsText()) Input = r.OptionallyCanonicalizeInput(Source);
			else Input = Source;
			DisposeInput = Input != Source;
			try {
				// The base class receives the possibly canonicalised Input, and the finally block
				// still frees it.
				if (!(FUseCAdES)) {
					base.Sign(Input, Dest, CertStorage, DigestAlgorithm, Embedded, ClearFormat);
					return;
				}
				if (CertStorage == null) {
					throw new ElSMimeException(81921, "No signing certificate storage");
				}
				// When no explicit signing index is in range, at least one certificate with a
				// private key must exist, or signing stops with error 81922.
				if ((FSigningCertIndex < 0) || (FSigningCertIndex >= CertStorage.Count)) {
					Ret = 0;
					Count = CertStorage.Count - 1;
					I = 0;
					if (I <= Count) {
						Count++;
						do {
							if (CertStorage[I].PrivateKeyExists) Ret++;
							I++;
						}
						while (I != Count)	;
					}
					if (Ret == 0) {
						throw new ElSMimeException(81922, "No signing certificate available");
					}
				}
				CMS = new TElSignedCMSMessage();
				Processor = null;
				try {
					// Detached (ClearFormat) output leaves the content out of the CMS structure;
					// otherwise the content is embedded.
					CMS.Detached = ClearFormat;
					// The content is read from Input's current position for its full stream size,
					// as returned by StreamSize.
					CMS.CreateNew(Input, 0, SBStreams.__Global.StreamSize(Input));
					Count = CertStorage.Count - 1;
					I = 0;
					if (I <= Count) {
						Count++;
						do {
							// With a non-negative signing index, only position 0 produces a
							// signature. Otherwise every certificate with a private key gets its
							// own signature.
							if (((FSigningCertIndex >= 0) && (I == 0)) || ((FSigningCertIndex < 0) && CertStorage[I].PrivateKeyExists)) {
								Signature = CMS[CMS.AddSignature()];
								Signature.DigestAlgorithm = DigestAlgorithm;
								// Builds a DER SEQUENCE (tag 48) of inner SEQUENCEs, each holding
								// an algorithm OID (tag 6). The RC2 entries also carry an INTEGER
								// (tag 2) parameter. The encoded bytes become the attribute value.
								MandatoryAttribute = TElASN1ConstrainedTag.CreateInstance();
								try {
									MandatoryAttribute.TagId = 48;
									Values = (TElASN1ConstrainedTag) MandatoryAttribute.GetField(MandatoryAttribute.AddField(true));
									Values.TagId = 48;
									Tmp = (TElASN1SimpleTag) Values.GetField(Values.AddField(false));
									Tmp.TagId = 6;
									Tmp.Content = (Byte[]) SBConstants.__Global.SB_OID_DES_EDE3_CBC;
									Values = (TElASN1ConstrainedTag) MandatoryAttribute.GetField(MandatoryAttribute.AddField(true));
									Values.TagId = 48;
									Tmp = (TElASN1SimpleTag) Values.GetField(Values.AddField(false));
									Tmp.TagId = 6;
									Tmp.Content = (Byte[]) SBConstants.__Global.SB_OID_RC2_CBC;
									Tmp = (TElASN1SimpleTag) Values.GetField(Values.AddField(false));
									Tmp.TagId = 2;
									Tmp.Content = SBUtils.__Global.BytesOfString("\x00\x80");
									Values = (TElASN1ConstrainedTag) MandatoryAttribute.GetField(MandatoryAttribute.AddField(true));
									Values.TagId = 48;
									Tmp = (TElASN1SimpleTag) Values.GetField(Values.AddField(false));
									Tmp.TagId = 6;
									Tmp.Content = (Byte[]) SBConstants.__Global.SB_OID_AES128_CBC;
									Values = (TElASN1ConstrainedTag) MandatoryAttribute.GetField(MandatoryAttribute.AddField(true));
									Values.TagId = 48;
									Tmp = (TElASN1SimpleTag) Values.GetField(Values.AddField(false));
									Tmp.TagId = 6;
									Tmp.Content = (Byte[]) SBConstants.__Global.SB_OID_AES192_CBC;
									Values = (TElASN1ConstrainedTag) MandatoryAttribute.GetField(MandatoryAttribute.AddField(true));
									Values.TagId = 48;
									Tmp = (TElASN1SimpleTag) Values.GetField(Values.AddField(false));
									Tmp.TagId = 6;
									Tmp.Content = (Byte[]) SBConstants.__Global.SB_OID_AES256_CBC;
									Values = (TElASN1ConstrainedTag) MandatoryAttribute.GetField(MandatoryAttribute.AddField(true));
									Values.TagId = 48;
									Tmp = (TElASN1SimpleTag) Values.GetField(Values.AddField(false));
									Tmp.TagId = 6;
									Tmp.Content = (Byte[]) SBConstants.__Global.SB_OID_RC2_CBC;
									Tmp = (TElASN1SimpleTag) Values.GetField(Values.AddField(false));
									Tmp.TagId = 2;
									Tmp.Content = SBBufferUtils.__Global.GetByteArrayFromByte(64);
									Values = (TElASN1ConstrainedTag) MandatoryAttribute.GetField(MandatoryAttribute.AddField(true));
									Values.TagId = 48;
									Tmp = (TElASN1SimpleTag) Values.GetField(Values.AddField(false));
									Tmp.TagId = 6;
									Tmp.Content = (Byte[]) SBConstants.__Global.SB_OID_DES_CBC;
									Values = (TElASN1ConstrainedTag) MandatoryAttribute.GetField(MandatoryAttribute.AddField(true));
									Values.TagId = 48;
									Tmp = (TElASN1SimpleTag) Values.GetField(Values.AddField(false));
									Tmp.TagId = 6;
									Tmp.Content = (Byte[]) SBConstants.__Global.SB_OID_SHA1_RSA;
									// Two-pass encoding: the first save, into an empty buffer,
									// only reports the needed size in Ret; the second save, into a
									// buffer of that size, writes the bytes.
									Ret = 0;
									SBUtils.__Global.SetLength(ref Buffer, 0);
									MandatoryAttribute.SaveToBuffer(ref Buffer, 0, ref Ret);
									SBUtils.__Global.SetLength(ref Buffer, Ret);
									MandatoryAttribute.SaveToBuffer(ref Buffer, 0, ref Ret);
								}
								finally {
									Object __ObjectToFree = MandatoryAttribute;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);MandatoryAttribute = (TElASN1ConstrainedTag) __ObjectToFree;
								}
								// Growing Count by one creates a new attribute slot. Its type is
								// set next, and its single value is the encoded buffer.
								Ret = Signature.CustomSignedAttributes.Count;
								Signature.CustomSignedAttributes.Count = Ret + 1;
								Signature.CustomSignedAttributes[Ret] = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x0f }; // (SMIMECapabilities; SBConstants names it nowhere)
								Signature.CustomSignedAttributes.get_Values(Ret).Add(Buffer);
								SBUtils.__Global.ReleaseArray(ref Buffer);
								if (FUseCAdES) {
									// The processor wraps this signature, and DoSign lets OnSign
									// handlers use it.
									Processor = new TElCAdESSignatureProcessor(Signature);
									r.DoSign(Processor);
								}
								else {
									if (!(SBDateUtils.__Global.IsEmptyDateTime(r.EncoderSignTime))) Signature.SigningTime = SBDateUtils.__Global.DateTimeClone(r.EncoderSignTime);
									else Signature.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
									Signature.Sign(CertStorage[I], null);
								}
							}
							I++;
						}
						while (I != Count)	;
					}
					// Written once, after all signatures have been added.
					CMS.Save(Dest);
				}
				finally {
					Object __ObjectToFree = Processor;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);Processor = (TElCAdESSignatureProcessor) __ObjectToFree;
					__ObjectToFree = CMS;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);CMS = (TElSignedCMSMessage) __ObjectToFree;
				}
			}
			finally {
				if (DisposeInput) {
					Object __ObjectToFree = Input;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);Input = (System.IO.Stream) __ObjectToFree;
				}
			}
		}
		
		/// <summary>
		/// Returns a stream with CRLF line endings, positioned at 0. A first pass scans from the
		/// current position for a bare LF, or a CR not followed by LF. If there is none, SrcStream
		/// itself is returned, rewound to 0. Otherwise a new MemoryStream is returned and the
		/// caller must free it; callers detect this by comparing the result with their own stream.
		/// </summary>
		protected internal Stream OptionallyCanonicalizeInput(Stream SrcStream) {
			Int32 I;
			Int32 J;
			Byte[] Buffer = null;
			Byte[] NewBuffer = null;
			Int32 Read;
			Int32 Written;
			Byte CurChar;
			Byte PrevChar;
			Int64 SourcePosition;
			Stream Result;
			Boolean ToCanonicalize;
			ToCanonicalize = false;
			SourcePosition = SBStreams.__Global.StreamPosition(SrcStream);
			SBUtils.__Global.SetLength(ref Buffer, 65536);
			PrevChar = 0;
			// PrevChar carries over between 64 KiB chunks, so a CR at the end of one chunk is
			// paired with the first byte of the next.
			do {
				Read = SBStreams.__Global.StreamReadAvailable(SrcStream, Buffer, 0, 65536);
				J = Read - 1;
				I = 0;
				if (I <= J) {
					J++;
					do {
						CurChar = Buffer[I];
						if (CurChar == 10 && PrevChar != 13) {
							ToCanonicalize = true;
							break;
						}
						else if (PrevChar == 13 && CurChar != 10) {
							ToCanonicalize = true;
							break;
						}
						PrevChar = CurChar;
						I++;
					}
					while (I != J)	;
				}
			}
			while (!(Read == 0 || ToCanonicalize));
			// Each input byte yields at most two output bytes, so a 131072-byte output buffer
			// covers a full 65536-byte input chunk.
			if (ToCanonicalize) {
				SBUtils.__Global.SetLength(ref NewBuffer, 131072);
				SBStreams.__Global.StreamSetPosition(SrcStream, SourcePosition);
				PrevChar = 0;
				Result = new MemoryStream();
				do {
					Written = 0;
					Read = SBStreams.__Global.StreamReadAvailable(SrcStream, Buffer, 0, (Buffer != null) ?((Int32) Buffer.Length) : 0);
					J = Read - 1;
					I = 0;
					if (I <= J) {
						J++;
						do {
							CurChar = Buffer[I];
							// A bare LF becomes CRLF. For example, "a\nb" is written as "a\r\nb".
							if (CurChar == 10 && PrevChar != 13) {
								NewBuffer[Written] = 13;
								NewBuffer[Written + 1] = 10;
								Written += 2;
							}
							else if (PrevChar == 13 && CurChar != 10) {
								NewBuffer[Written] = 10;
								Written++;
								PrevChar = CurChar;
								NewBuffer[Written] = CurChar;
								Written++;
							}
							else {
								PrevChar = CurChar;
								NewBuffer[Written] = CurChar;
								Written++;
							}
							I++;
						}
						while (I != J)	;
					}
					SBStreams.__Global.StreamWrite(Result, NewBuffer, 0, Written);
				}
				while (Read != 0);
			}
			else {
				Result = SrcStream;
			}
			SBStreams.__Global.StreamSetPosition(Result, 0);
			return Result;
		}
		
		public static string GetDescription() {
			return GetHandlerName(TElMessagePartHandlerSMimeCAdES.MetaClass.Instance);
		}
		
		public System.Boolean UseCAdES {
			get { return FUseCAdES; }
			set { FUseCAdES = value; }
		}
		
		public event TSBSMimeCAdESSign OnSign {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { FOnSign =(TSBSMimeCAdESSign) Delegate.Combine(FOnSign, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { FOnSign =(TSBSMimeCAdESSign) Delegate.Remove(FOnSign, value); }
		}
		
		public event TSBSMimeCAdESValidate OnValidate {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { FOnValidate =(TSBSMimeCAdESValidate) Delegate.Combine(FOnValidate, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { FOnValidate =(TSBSMimeCAdESValidate) Delegate.Remove(FOnValidate, value); }
		}
		
		/// <summary>
		/// This and the next three properties expose results of the last CAdES verification, as set
		/// by CheckSignature and HandleCertValidatorFinished.
		/// </summary>
		public TSBCAdESSignatureValidity CAdESValidity {
			get { return FCAdESValidity; }
		}
		
		public Int32 CAdESErrorCode {
			get { return FCAdESErrorCode; }
		}
		
		public TSBCertificateValidity CAdESCertValidity {
			get { return FCAdESCertValidity; }
		}
		
		public Int32 CAdESReason {
			get { return FCAdESReason; }
		}
		
		public override TElMessagePartHandler.MetaClass GetMetaClass() { 
			return TElMessagePartHandlerSMimeCAdES.MetaClass.Instance;
		}
		
		/// <summary>
		/// Returns the same name whatever metaclass is passed.
		/// </summary>
		public static string GetHandlerName(SBMIME.TElMessagePartHandler.MetaClass Meta) {
			System.String s = "SMIMECAdES";
			return s;
		}
		
		/// <summary>
		/// Throws when CollectCertStorages found no usable storage.
		/// </summary>
		internal static void EnsureCertStorages(ref TElMessagePartHandlerSMimeCAdES.DecodeState State) {
			if (!(State.bIsCertStorages)) throw new ElSMimeException("Certificate storage not specified or the storage is empty");
		}
		
		/// <summary>
		/// Makes sure the part's Data holds the body bytes. It returns false when the handler
		/// reports no body. If Data is already filled, only DataSize is updated. Otherwise the raw
		/// body is read from the message stream into msgBody64 and decoded through the Base64
		/// stream into msgBody, which becomes Data.
		/// </summary>
		internal static bool PrepareBody(ref TElMessagePartHandlerSMimeCAdES.DecodeState State) {
	
			Boolean Result = false;
			if (!(State.Handler.IsBody()))
				return Result;
			State.fElMessagePart.DataStream = null;
			State.msgBody = new TAnsiStringMIMEStream();
			State.msgBody64 = new TAnsiStringMIMEStream();
			if ((State.fElMessagePart.Data == null ?(System.Int32) 0 :((System.Array)State.fElMessagePart.Data).Length) > (0)) {
				State.fElMessagePart.DataSize = (State.fElMessagePart.Data == null ?(System.Int32) 0 :((System.Array)State.fElMessagePart.Data).Length);
			}
			else if (State.fElMessagePart.Stream != null && (State.fElMessagePart.BodyLen > (0))) {
				State.msgBody64.Size = State.fElMessagePart.BodyLen;
				State.fElMessagePart.Stream.Position = State.fElMessagePart.StreamPosBegin;
				State.fElMessagePart.Stream.Read(State.msgBody64.Memory,0,(System.Int32) State.msgBody64.Size);
				State.smBase64Encoder = new TElBase64Stream(State.msgBody64, -1, 0);
				// Reserves 3 bytes per 4 input bytes, the Base64 decoding ratio. For example, a
				// 400-byte body reserves 300 bytes; Squeeze then trims any excess.
				State.msgBody.Capacity = (State.msgBody64.Size >> 2) * 3;
				((TElMimeEncodingStream) State.smBase64Encoder)._CopyTo(State.msgBody, 0);
				State.msgBody.Squeeze();
				Object __ObjectToFree = State.smBase64Encoder;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);State.smBase64Encoder = (TElBase64Stream) __ObjectToFree;
				State.fElMessagePart.Data = State.msgBody.Memory;
				State.fElMessagePart.DataSize = (State.fElMessagePart.Data == null ?(System.Int32) 0 :((System.Array)State.fElMessagePart.Data).Length);
				// Both streams are emptied, not freed, so DecryptMessage can reuse msgBody64 as
				// its output buffer.
				State.msgBody.Clear(0);
				State.msgBody64.Clear(0);
			}
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// Only slot 0 can be filled, and only from a non-empty handler storage; slot 1 always
		/// stays null. Returns true when slot 0 was filled.
		/// </summary>
		internal static bool CollectCertStorages(ref TElMessagePartHandlerSMimeCAdES.DecodeState State) {
	
			State.CertStorages[0] = null;
			State.CertStorages[1] = null;
			
			Int32 I = 0;
			if ((State.Handler.fCertificatesStorage != null) && (State.Handler.fCertificatesStorage.Count > 0)) 
			{
				State.CertStorages[I] = State.Handler.fCertificatesStorage;
				I++;
			}
			
			Boolean Result = (I > 0);
			return Result;
		}
		
		/// <summary>
		/// Decrypts the enveloped data in mp and parses the plaintext through ProcessRecursive. The
		/// decrypting certificate, and optionally its issuers, are recorded in the root handler's
		/// crypt storage. Every failure is reported as an ElSMimeException.
		/// </summary>
		internal static bool DecryptMessage(ref TElMessagePartHandlerSMimeCAdES.DecodeState State, SBMIME.TElMessagePart mp) {
	
			// Set before any work, so the part counts as encrypted even when decryption then
			// fails. DecoderDecode relies on this to choose its fallback.
			State.Handler.fDecoderCrypted = true;
			Boolean bCanDecrypt;
			Int32 I, Count, Length, Res, OriginalSize;
			TElMessageDecryptor Dec;
			TElMessageHeader MP = null;
			Dec = new TElMessageDecryptor((TSBComponentBase) null);
			Dec.CryptoProviderManager = State.Handler.FCryptoProviderManager;
			try {
				Length = 0;
				TElX509Certificate IssuerCert;
				Byte[] Content = null;
				// A first call without an output buffer must return 8196, and it reports the
				// buffer size needed in Length.
				Res = Dec.Decrypt(State.fElMessagePart.Data, ref Content, ref Length);
				if (Res != 8196) {
					throw new ElSMimeException(0, Res, "Message decryption error code: " + Res.ToString());
				}
				State.msgBody64.Size = Length;
				OriginalSize = Length;
				bCanDecrypt = false;
				Res = 8194;
				// Each slot of the two-slot array is tried in turn, including a null one, until
				// one returns 0. Each attempt starts again from the size reported by the first
				// call.
				Count = ((State.CertStorages != null) ? State.CertStorages.Length : 0) - 1;
				I = 0;
				if (I <= Count) {
					Count++;
					do {
						Dec.CertStorage = State.CertStorages[I];
						Length = OriginalSize;
						Content = State.msgBody64.Memory;
						// The output buffer may be replaced by the call, so it is stored back into
						// msgBody64 after each attempt.
						Res = Dec.Decrypt(mp.Data, ref Content, ref Length);
						State.msgBody64.Memory = Content;
						if (Res == 0) {
							bCanDecrypt = true;
							State.msgBody64.Size = Length;
							break;
						}
						State.msgBody64.Size = 0;
						I++;
					}
					while (I != Count)	;
				}
				// Res is preset to 8194, so this branch also applies when no attempt was made. In
				// that case the algorithm and recipient IDs are recorded on the handler, so they
				// remain available after the exception.
				if (!(bCanDecrypt)) {
					if (Res == 8194) {
						if (Dec.Algorithm != 65535) {
							State.Handler.FDecoderCryptAlgorithm = Dec.Algorithm;
						}
						State.Handler.CopyCertIDs(Dec);
						throw new ElSMimeException(0, Res, "Certificate needed to decode the message was not found");
					}
					else {
						throw new ElSMimeException(0, Res, "Message decryption error code: " + Res.ToString());
					}
				}
				// A successful decrypt must also name the certificate it used, because that
				// certificate is copied next.
				if (Dec.UsedCertificate < 0) {
					throw new ElSMimeException(0, 8194, "Certificate needed to decode the message was not found");
				}
				if (Dec.Algorithm != 65535) {
					State.Handler.FDecoderCryptAlgorithm = Dec.Algorithm;
				}
				// Certificates collect in the root handler's storage, so nested layers report to
				// one place.
				__Global.AddCertificate(ref State.RootHandler.fDecoderCryptCertStorage, Dec.CertStorage, Dec.UsedCertificate);
				// Walks up the chain within the decryptor's storage until no issuer is found,
				// adding each issuer that is not already present.
				if (State.Handler.DecoderIncludeIssuerCertificates) {
					if (Dec.CertStorage != null) {
						IssuerCert = Dec.CertStorage[Dec.UsedCertificate];
						I = Dec.CertStorage.GetIssuerCertificate(IssuerCert);
						while (I >= 0) {
							IssuerCert = Dec.CertStorage[I];
							if (!(State.RootHandler.fDecoderCryptCertStorage.IsPresent(IssuerCert))) {
								State.RootHandler.fDecoderCryptCertStorage.Add(IssuerCert, false);
							}
							I = Dec.CertStorage.GetIssuerCertificate(IssuerCert);
						}
					}
				}
				// The decrypted bytes in msgBody64 are parsed as a new part, and that result
				// becomes the return value.
				return State.Handler.ProcessRecursive(State.RootHandler, State.msgBody64, State.HeaderCharset, State.BodyCharset, State.AOptions, State.IgnoreHeaderNativeCharset, State.IgnoreBodyNativeCharset, State.bActivatePartHandlers);
			}
			finally {
				Object __ObjectToFree = Dec;SBUtils.__Global.FreeAndNil(ref __ObjectToFree);Dec = (TElMessageDecryptor) __ObjectToFree;
				Object __ObjectToFree0 = MP;SBUtils.__Global.FreeAndNil(ref __ObjectToFree0);MP = (TElMessageHeader) __ObjectToFree0;
			}
		}
		
		/// <summary>
		/// Inputs and temporary streams of one DecoderDecode call. Because it is a struct, the
		/// helpers take it by ref, so the streams they create remain visible to DecoderDecode's
		/// finally block for disposal.
		/// </summary>
		internal struct DecodeState {
			
			public Boolean bIsCertStorages;
			public TElMessagePartHandlerSMimeCAdES Handler;
			public TElMessagePart fElMessagePart;
			public TAnsiStringMIMEStream msgBody;
			public TAnsiStringMIMEStream msgBody64;
			public TElBase64Stream smBase64Encoder;
			public TElCustomCertStorage[] CertStorages;
			public TElMessagePartHandlerSMimeCAdES RootHandler;
			public String HeaderCharset;
			public String BodyCharset;
			public Int16 AOptions;
			public Boolean IgnoreHeaderNativeCharset;
			public Boolean IgnoreBodyNativeCharset;
			public Boolean bActivatePartHandlers;
		}
	}
	#pragma warning disable 1591
}

#pragma warning restore 0162
#pragma warning restore SB0001
#pragma warning restore 0168
#pragma warning restore 1591
#pragma warning restore 0162
#pragma warning restore 1573
#pragma warning restore 0219
#pragma warning restore 0414
#pragma warning restore 0465
#pragma warning restore 0169
