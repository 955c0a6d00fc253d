/*
 * Turns the data held in a TElMailMessage into a MIME message written to a stream, optionally
 * signed, encrypted or both. Callers fill in the message, recipients, attachments, certificates
 * and security settings through the public setters, then call a Save method; every Save method
 * goes through Assemble. Assemble validates the input, builds a TElMessage part tree in
 * AssembleStructure, attaches an S/MIME handler in SetupSecurity, copies headers in AssignSender,
 * writes the output, and then copies the generated Date, Message-ID and X-Mailer back into the
 * stored message. When CAdES external signing is chosen, the signature is produced by DoSign,
 * DoRemoteSign and DoExternalSign, which forward the request to the owning component's
 * ExternalSign event.
 */
using System;
using System.IO;

using SBMIME;
using SBCAdES;
using SBX509;
using SBCustomCertStorage;
using SBSMIMECAdES;
using SBSymmetricCrypto;
using SBStringList;

namespace SecureBlackbox
{

/// <summary>
/// The TElMailWriter is used to build S/MIME 3.x encoded messages from plain data.
/// </summary>
public class TElMailWriter : TmpSBComponentBase
{
	/// <summary>
	/// Error codes passed to SBBase.RaiseError. ERROR_NO_MAIL_MESSAGE is also used by Assemble for
	/// a missing From address, a missing Sender and missing certificates.
	/// </summary>
	private const int ERROR_NO_OUTPUT_STREAM = 0x100001;
	private const int ERROR_NO_MAIL_MESSAGE = 0x100002;
	private const int ERROR_INVALID_MAIL_ENCODING = 0x100004;
	private const int ERROR_NO_PRIVATE_KEY = 0x100005;
	private const int ERROR_FAILED_TO_ASSEMBLE = 0x1500001;

	/// <summary>
	/// Hash identifiers as returned by AlgorithmicUtils.TranslateHashAlgorithm. MapHashAlgorithm
	/// turns each of them into a lowercase micalg name.
	/// </summary>
	private const int HASH_SHA3_384 = 28944;
	private const int HASH_SHA3_512 = 28945;
	private const int HASH_SHA3_256 = 28946;
	private const int HASH_BLAKE2S_128 = 28947;
	private const int HASH_BLAKE2S_160 = 28948;
	private const int HASH_BLAKE2S_224 = 28949;
	private const int HASH_BLAKE2S_256 = 28950;
	private const int HASH_BLAKE2B_160 = 28951;
	private const int HASH_BLAKE2B_256 = 28952;
	private const int HASH_BLAKE2B_384 = 28953;
	private const int HASH_BLAKE2B_512 = 28954;

	/// <summary>
	/// Set only when the constructor's owner is a TMailWriterComponent. DoExternalSign needs it to
	/// fire the ExternalSign event, and returns an empty signature without it.
	/// </summary>
	protected TMailWriterComponent FOwner;
	protected int FEncoding;
	protected string FCharset;
	protected TElCertificateHelperList FEncryptionCertificates;
	protected TElExternalSigningParams FExternalSigning;
	protected int FHeadersEncoding;
	protected bool FIncludeSigningCertificate;
	protected TElMailMessage FMessage;
	protected string FXMailer;
	protected string FProfile;
	protected TElMailSecuritySettings FSecuritySettings;
	protected TElCertificateHelper FSigningCertificate;
	protected TElCertificateHelperList FAdditionalCertificates;
	protected string FTempPath;
	protected int FPartEncoding;
	/// <summary>
	/// SetupSecurity creates these storages for each assembly. They are disposed in Assemble's
	/// finally block, and also by Reset, InitProperties and Dispose. The S/MIME handler reads them
	/// while the message is written, so they must outlive SetupSecurity.
	/// </summary>
	protected TElMemoryCertStorage TempEncryptionStorage;
	protected TElMemoryCertStorage TempSigningStorage;
	/// <summary>
	/// TestSequence numbers the repeatable boundaries that NextBoundary hands out while FTestMode
	/// is on.
	/// </summary>
	protected int TestSequence;
	protected bool FTestMode;

	/// <summary>
	/// Restores the options to their defaults and empties the owned collections. It calls Clear on
	/// those objects, so the constructor must create them before calling it. Defaults are charset
	/// utf-8, all encodings 0, the signing certificate included, and test mode off.
	/// </summary>
	private void InitProperties()
	{
		FEncryptionCertificates.Clear();
		FExternalSigning.Reset();
		FMessage.Clear();
		FSecuritySettings.Clear();
		FAdditionalCertificates.Clear();
		// SetSigningCertificate(null) disposes any current helper and leaves the field null.
		SetSigningCertificate(null);
		if (TempEncryptionStorage != null){
			object stub = TempEncryptionStorage;
			SBBase.DisposeAndNull(ref stub);
			TempEncryptionStorage = (TElMemoryCertStorage)stub;
		}
		if (TempSigningStorage != null){
			object stub = TempSigningStorage;
			SBBase.DisposeAndNull(ref stub);
			TempSigningStorage = (TElMemoryCertStorage)stub;
		}
		FEncoding = 0;
		FCharset = "utf-8";
		FHeadersEncoding = 0;
		FIncludeSigningCertificate = true;
		FXMailer = System.String.Empty;
		FProfile = System.String.Empty;
		FTempPath = System.String.Empty;
		FPartEncoding = 0;
		TestSequence = 0;
		FTestMode = false;
	}

	/// <summary>
	/// In test mode each call returns the next numbered boundary, so output can be repeated. For
	/// example, the first two calls give ---=_Test_Boundary_1 and ---=_Test_Boundary_2. Outside
	/// test mode it returns an empty string.
	/// </summary>
	protected string NextBoundary()
	{
		if (FTestMode){
			TestSequence++;
			return "---=_Test_Boundary_" + SBBase.IntToStr(TestSequence);
		}

		return System.String.Empty;
	}

	/// <summary>
	/// Produces the signature for a remote-signing request by firing the owner's ExternalSign
	/// event. With a processor present, it builds the parameter string from the processor's
	/// settings: ExternalHashCalculation false and UsePSS false give InputIsHash=1;Scheme=PKCS1.
	/// With a null processor, the algorithm and parameters stay empty. A missing owner, or any
	/// exception, yields an empty byte array instead of an error.
	/// </summary>
	protected byte[] DoExternalSign(TElCAdESSignatureProcessor AProcessor, byte[] ABuffer)
	{
		if (FOwner == null){
			return SBBase.EmptyBytes();
		}

		try{
			string HashParams = "";
			string HashAlgorithm = "";
			if (AProcessor != null){
				HashAlgorithm = FSecuritySettings.GetHashAlgorithm();
				if (AProcessor.RemoteSigningParams.ExternalHashCalculation){
					HashParams = "InputIsHash=0";
				}
				else{
					HashParams = "InputIsHash=1";
				}

				// For PSS, the scheme name is followed by parameters derived from the stored
				// signing certificate.
				if (AProcessor.Signature.UsePSS){
					HashParams = HashParams + ";Scheme=PSS";
					HashParams = HashParams + AlgorithmicUtils.GetPSSParams(FSigningCertificate.GetCertificate());
				}
				else{
					HashParams = HashParams + ";Scheme=PKCS1";
				}
			}

			int BufferLength = ABuffer != null ? ABuffer.Length : 0;
			// With input formats 3 and 4, the writer hashes the buffer itself before firing the
			// event, and the reply is passed through DecodeHash. With other formats, the raw
			// buffer goes out and the reply is returned as is.
			bool CalculateHash = FExternalSigning.GetInputFormat() == 3 || FExternalSigning.GetInputFormat() == 4;
			string hashValue;
			if (CalculateHash)
				hashValue = AlgorithmicUtils.CalculateHash(FExternalSigning, "", HashAlgorithm, HashParams, SBBase.BytesToString(ABuffer, 0, BufferLength));
			else
				hashValue = SBBase.BytesToString(ABuffer, 0, BufferLength);
			// RefStr gives the event handler a one-element array to write its answer into.
			// UnrefStr reads that answer back.
			string[] ReturnValue = SBBase.RefStr("");
			FOwner.FireExternalSign("", HashAlgorithm, HashParams, hashValue, ReturnValue);
			if (CalculateHash){
				return SBBase.StringToBytes(AlgorithmicUtils.DecodeHash(FExternalSigning, SBBase.UnrefStr(ReturnValue)));
			}

			return SBBase.StringToBytes(SBBase.UnrefStr(ReturnValue));
		}
		catch (System.Exception){
			return SBBase.EmptyBytes();
		}
	}

	/// <summary>
	/// Returns the encryption key length in bits. A non-zero CryptBitsInKey wins. Otherwise the
	/// factory's default key length in bytes for the chosen algorithm is multiplied by 8, so a
	/// 16-byte default gives 128.
	/// </summary>
	protected int AdjustKeyLength()
	{
		int BlockSize = 0;
		int KeySize = 0;

		if (FSecuritySettings.GetCryptBitsInKey() != 0){
			return FSecuritySettings.GetCryptBitsInKey();
		}

		int algorithm = AlgorithmicUtils.TranslateSymmetricAlgorithm(FSecuritySettings.GetEncryptionAlgorithm());
		TElSymmetricCryptoFactory factory = new TElSymmetricCryptoFactory();
		try{
			factory.GetDefaultKeyAndBlockLengths(algorithm, ref KeySize, ref BlockSize);
			return KeySize * 8;
		}
		finally{
			object stub = factory;
			SBBase.DisposeAndNull(ref stub);
			factory = (TElSymmetricCryptoFactory)stub;
		}
	}

	/// <summary>
	/// Supplies the micalg value for signed messages. Names that translate to one of the SHA-3 or
	/// BLAKE2 identifiers get a fixed lowercase form; a value that translates to HASH_SHA3_256
	/// becomes sha3-256. Any other input is returned exactly as given.
	/// </summary>
	protected string MapHashAlgorithm(string Algorithm)
	{
		switch(AlgorithmicUtils.TranslateHashAlgorithm(Algorithm)){
			case HASH_SHA3_256:
				return "sha3-256";
			case HASH_SHA3_384:
				return "sha3-384";
			case HASH_SHA3_512:
				return "sha3-512";
			case HASH_BLAKE2S_128:
				return "blake2s-128";
			case HASH_BLAKE2S_160:
				return "blake2s-160";
			case HASH_BLAKE2S_224:
				return "blake2s-224";
			case HASH_BLAKE2S_256:
				return "blake2s-256";
			case HASH_BLAKE2B_160:
				return "blake2b-160";
			case HASH_BLAKE2B_256:
				return "blake2b-256";
			case HASH_BLAKE2B_384:
				return "blake2b-384";
			case HASH_BLAKE2B_512:
				return "blake2b-512";
			default:
				return Algorithm;
		}
	}

	/// <summary>
	/// Copies header-level data from FMessage onto the assembled message: sender, address lists,
	/// text headers, date, receipt requests, priority and custom headers. Empty strings are skipped
	/// rather than written as empty headers.
	/// </summary>
	protected void AssignSender(TElMessage AMessage)
	{
		if (FMessage.GetSender() != null && !FMessage.GetSender().IsEmpty())
			AMessage.Sender.AddAddress(FMessage.GetSender().GetDisplayName(), FMessage.GetSender().GetAddress());
		AssignMailAddresses(FMessage.GetFrom(), AMessage.From);
		AssignMailAddresses(FMessage.GetTo(), AMessage.To_);
		AssignMailAddresses(FMessage.GetCC(), AMessage.CC);
		AssignMailAddresses(FMessage.GetBCC(), AMessage.BCC);
		AssignMailAddresses(FMessage.GetReplyTo(), AMessage.ReplyTo);
		if (!SBBase.IsStringEmpty(FMessage.GetComments()))
			AMessage.SetComments(FMessage.GetComments());
		string DT = FMessage.GetDateTimeString();
		// The stored date string is used only when UseDateTimeString is set and the string is
		// non-empty. Otherwise the Date header gets the current local time in RFC 822 form, which
		// UpdateMessage later reads back.
		if (FMessage.GetUseDateTimeString() && !SBBase.IsStringEmpty(DT))
			AMessage.SetDate(SBBase.RFC822StringToDateTime(DT));
		else
			AMessage.get_HeaderFields("Date").Value = SBDateUtils.__Global.LocalDateTimeToRFC822DateTimeString(SBDateUtils.__Global.DateTimeNow());
		if (FMessage.GetDispositionNotificationTo()){
			AMessage.RequestDeliveryReceipt = true;
		}

		if (FMessage.GetUseMessageID() && !SBBase.IsStringEmpty(FMessage.GetMessageID()))
			AMessage.MessageID = FMessage.GetMessageID();

		if (!SBBase.IsStringEmpty(FMessage.GetInReplyTo()))
			AMessage.SetInReplyTo(FMessage.GetInReplyTo());
		if (!SBBase.IsStringEmpty(FMessage.GetKeywords()))
			AMessage.SetKeywords(FMessage.GetKeywords());
		if (!SBBase.IsStringEmpty(FXMailer))
			AMessage.MainPart.SetFieldValue("X-Mailer", FXMailer, true);
		AMessage.Priority = MailUtils.TranslatePriority(FMessage.GetPriority());
		if (FMessage.GetReadReceiptTo()){
			AMessage.RequestReadReceipt = true;
		}

		if (!SBBase.IsStringEmpty(FMessage.GetReferences()))
			AMessage.SetReferences(FMessage.GetReferences());
		if (!SBBase.IsStringEmpty(FMessage.GetReturnPath()))
			AMessage.SetReturnPath(FMessage.GetReturnPath());
		if (!SBBase.IsStringEmpty(FMessage.GetSubject()))
			AMessage.SetSubject(FMessage.GetSubject());
		// Custom headers are added to the main part, except names starting with Content- (in any
		// case) and MIME-Version, which are left to the part structure.
		if (FMessage.GetHeaders() != null){
			int cnt = FMessage.GetHeaders().Count - 1;
			for (int I = 0; I <= cnt; I++){
				TElStringPair P = FMessage.GetHeaders().GetItem(I);
				if (!SBStrUtils.__Global.StringStartsWith(P.GetName(), "Content-", true) && !SBStrUtils.__Global.StringEqualsIgnoreCase(P.GetName(), "MIME-Version"))
					AMessage.MainPart.Header.AddField(P.GetName(), P.GetValue(), false);
			}

		}
	}

	/// <summary>
	/// Rebuilds ATarget from ASource. A null source or target changes nothing. Otherwise the target
	/// is cleared first, so an empty source leaves an empty list. Recipients with a group name go
	/// into one group per name, matched case-insensitively: A in Team, B with no group and C in
	/// team give a group Team holding A and C, plus B as a plain address.
	/// </summary>
	protected void AssignMailAddresses(TElMailRecipientList ASource, TElMailAddressList ATarget)
	{
		if (ASource == null || ATarget == null)
			return;

		ATarget.Clear();
		if (ASource.Count == 0)
			return;

		TElStringList groups = new TElStringList();
		try{
			groups.CaseSensitive = false;
			int cnt = ASource.Count - 1;
			for (int I = 0; I <= cnt; I++){
				TElMailRecipientItem R = ASource.GetItem(I);
				if (SBBase.IsStringEmpty(R.GetGroupName()))
					ATarget.AddAddress(R.GetDisplayName(), R.GetAddress());
				else{
					int pos = groups.IndexOf(R.GetGroupName());
					TElMailAddressGroup grp;
					if (pos >= 0)
						grp = groups.get_Objects(pos) as TElMailAddressGroup;
					else{
						grp = new TElMailAddressGroup();
						grp.Name = R.GetGroupName();
						// A group is added to the target the first time its name is seen, and it
						// is remembered in groups so later members with the same name land in it.
						ATarget.AddGroup(grp, false);
						groups.AddObject(grp.Name, grp);
					}

					grp.AddAddress(R.GetDisplayName(), R.GetAddress());
				}

			}

		}
		finally{
			object stub = groups;
			SBBase.DisposeAndNull(ref stub);
			groups = (TElStringList)stub;
		}
	}

	/// <summary>
	/// Copies an attachment's data, Content-ID and description onto a part, then marks the part's
	/// disposition as attachment. Null data becomes zero length. Without a content type, an empty
	/// subtype falls back to octet-stream; with a content type, the type and subtype are copied as
	/// given.
	/// </summary>
	protected void AssignAttachmentData(TElMailAttachment AAttachment, TElMessagePart APart)
	{
		APart.SetData(AAttachment.GetData(), 0, AAttachment.GetData() == null ? 0 : AAttachment.GetData().Length);
		if (!SBBase.IsStringEmpty(AAttachment.GetContentID()))
			APart.SetContentID(AAttachment.GetContentID(), false);
		if (!SBBase.IsStringEmpty(AAttachment.GetContentDescription()))
			APart.SetContentDescription(AAttachment.GetContentDescription(), false);
		if (SBBase.IsStringEmpty(AAttachment.GetContentType()))
		{
			// The part gets the "application" type; the caller's attachment object is left as is.
			APart.SetContentType("application", false);
			if (SBBase.IsStringEmpty(AAttachment.GetContentSubtype()))
				APart.SetContentSubtype("octet-stream", false);
			else
				APart.SetContentSubtype(AAttachment.GetContentSubtype(), false);
		}
		else{
			APart.SetContentType(AAttachment.GetContentType(), false);
			APart.SetContentSubtype(AAttachment.GetContentSubtype(), false);
		}

		AssignAttachmentDispositionParams(AAttachment, false, APart);
	}

	/// <summary>
	/// Sets the disposition to inline or attachment, then replaces its parameters with the
	/// filename, the creation, modification and read dates in UTC RFC 822 form, and the size. An
	/// empty name or date is left out. The size is written whenever it is zero or more, so 0
	/// appears and a negative size does not.
	/// </summary>
	protected void AssignAttachmentDispositionParams(TElMailAttachment AAttachment, bool IsInline, TElMessagePart APart)
	{
		if (IsInline)
			APart.SetContentDisposition("inline", true);
		else
			APart.SetContentDisposition("attachment", true);

		TElMessageHeaderField dfield = APart.Header.GetField("Content-Disposition", 0);
		if (dfield == null)
			return;

		dfield.ClearParams();
		if (!SBBase.IsStringEmpty(AAttachment.GetFilename()))
			dfield.AddParam("filename", AAttachment.GetFilename());
		if (!SBBase.IsEmptyDate(AAttachment.GetCreationDate()))
			dfield.AddParam("creation-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(AAttachment.GetCreationDate()));
		if (!SBBase.IsEmptyDate(AAttachment.GetModificationDate()))
			dfield.AddParam("modification-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(AAttachment.GetModificationDate()));
		if (!SBBase.IsEmptyDate(AAttachment.GetReadDate()))
			dfield.AddParam("read-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(AAttachment.GetReadDate()));
		if (AAttachment.GetSize() >= 0)
			dfield.AddParam("size", SBBase.Int64ToStr(AAttachment.GetSize()));
	}

	/// <summary>
	/// Attaches an S/MIME handler to the main part when signing, encryption or both are requested.
	/// When neither is requested, the part gets no handler.
	/// </summary>
	protected void SetupSecurity(TElMessage AMessage)
	{
		if (!FSecuritySettings.GetSign() && !FSecuritySettings.GetEncrypt()){
			return;
		}

		TElMessagePartHandlerSMimeCAdES handler = new TElMessagePartHandlerSMimeCAdES(null);
		if (FSecuritySettings.GetSign())
		{
			handler.EncoderSigned = true;
			// Signature format 0 selects clear-signed output.
			handler.EncoderSignOnlyClearFormat = FSecuritySettings.GetSignatureFormat() == 0;
			handler.EncoderMicalg = MapHashAlgorithm(FSecuritySettings.GetHashAlgorithm());
			handler.EncoderSignBeforeCrypt = FSecuritySettings.GetSignBeforeEncrypt();
			handler.EncoderSignTime = SBDateUtils.__Global.DateTimeClone(FSecuritySettings.GetSigningTime());
			handler.EncoderSignRootHeader = FSecuritySettings.GetSignRootHeader();
			handler.EncoderIgnoreCertAddress = true;
			// The signing certificate goes in first, so it sits at index 0, which SigningCertIndex
			// refers to in the CAdES case.
			TempSigningStorage = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			TempSigningStorage.Add((TElX509Certificate)FSigningCertificate.GetCertificate(), true);
			handler.EncoderIncludeCertificate = FIncludeSigningCertificate;
			// Additional certificates are added to the same storage. When there are any, the
			// signing and issuer certificates are included whatever IncludeSigningCertificate
			// says.
			if (FAdditionalCertificates != null && FAdditionalCertificates.Count != 0){
				TElCollectionConverter.CertList2Storage(FAdditionalCertificates, (TElCustomCertStorage)TempSigningStorage, false);
				handler.EncoderIncludeCertificate = true;
				handler.EncoderIncludeIssuerCertificates = true;
			}
			
			handler.EncoderSignCertStorage = TempSigningStorage;
			// With CAdES, the handler calls DoSign, which switches the signature processor to
			// remote signing through the ExternalSign event.
			if (UseCAdES())
			{
				handler.UseCAdES = true;
				handler.SigningCertIndex = 0;
				handler.OnSign += new TSBSMimeCAdESSign(this.DoSign);
			}
		}

		// The encryption certificates are copied into a temporary storage that the handler uses
		// for the recipients. The key size comes from AdjustKeyLength.
		if (FSecuritySettings.GetEncrypt()){
			handler.EncoderCrypted = true;
			handler.EncoderCryptBitsInKey = AdjustKeyLength();
			handler.EncoderCryptAlgorithm = AlgorithmicUtils.TranslateSymmetricAlgorithm(FSecuritySettings.GetEncryptionAlgorithm());
			handler.EncoderAlignEncryptedKey = true;
			TempEncryptionStorage = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			TElCollectionConverter.CertList2Storage(FEncryptionCertificates, (TElCustomCertStorage)TempEncryptionStorage, true);
			handler.EncoderCryptCertStorage = TempEncryptionStorage;
		}

		AMessage.MainPart.MessagePartHandler = handler;
	}

	/// <summary>
	/// Builds the MIME part tree from the text bodies and attachments. HTML with
	/// AssignAttachmentsToHTMLText becomes multipart/related holding the HTML and each inline
	/// attachment. Plain text and HTML together become multipart/alternative, and either alone
	/// stays a single part. With no body, zero attachments give an empty text part, one attachment
	/// becomes the root itself, and more give multipart/mixed. With a body and attachments, the
	/// root is multipart/mixed holding the body and each non-inline attachment.
	/// </summary>
	protected void AssembleStructure(TElMessage AMessage)
	{
		TElMessagePart body = null;
		TElMessagePart third = null;
		TElMessagePart alternative = null;
		TElMessagePart attachmentPart = null;
		TElMessagePart root = null;

		int n = FMessage.GetAttachments().Count;
		try{
			if (SBBase.IsStringEmpty(FMessage.GetHTMLText()))
				third = null;
			else if (FMessage.GetAssignAttachmentsToHTMLText()){
				third = new TElMultiPartList();
				((TElMultiPartList)third).Boundary = NextBoundary();
				third.SetContentSubtype("related", false);
				attachmentPart = new TElPlainTextPart();
				attachmentPart.SetContentSubtype("html", false);
				((TElPlainTextPart)attachmentPart).SetText(FMessage.GetHTMLText());
				((TElMultiPartList)third).AddPart(attachmentPart);
				// Each local is set to null as soon as its part is handed to a parent. The finally
				// block therefore disposes only parts never attached, which happens only when an
				// exception stops the build.
				attachmentPart = null;
				int cnt = n - 1;
				for (int I = 0; I <= cnt; I++){
					TElMailAttachment A = FMessage.GetAttachments().GetItem(I);
					if (A.IsInline()){
						attachmentPart = new TElMessagePart(AMessage, (TElMessagePart)null);
						attachmentPart.SetContentID(A.GetContentID(), false);
						attachmentPart.SetData(A.GetData(), 0, A.GetData() == null ? 0 : A.GetData().Length);
						if (!SBBase.IsStringEmpty(A.GetContentDescription()))
							attachmentPart.SetContentDescription(A.GetContentDescription(), false);
						MailUtils.ApplyAttachmentMIMEType(A, attachmentPart);
						AssignAttachmentDispositionParams(A, true, attachmentPart);
						((TElMultiPartList)third).AddPart(attachmentPart);
						attachmentPart = null;
					}

				}

			}
			else{
				third = new TElPlainTextPart(AMessage, (TElMessagePart)null);
				third.SetContentSubtype("html", false);
				((TElPlainTextPart)third).SetText(FMessage.GetHTMLText());
			}

			// Moves the parts so that alternative holds whatever body exists: HTML only, plain
			// text only, or both wrapped in multipart/alternative.
			if (SBBase.IsStringEmpty(FMessage.GetPlainText())){
				body = null;
				alternative = third;
				third = null;
			}
			else{
				body = new TElPlainTextPart(AMessage, (TElMessagePart)null);
				((TElPlainTextPart)body).SetText(FMessage.GetPlainText());
				if (third == null){
					alternative = body;
					body = null;
				}
				else{
					alternative = new TElMultiPartList(AMessage, (TElMessagePart)null);
					((TElMultiPartList)alternative).Boundary = NextBoundary();
					alternative.SetContentSubtype("alternative", false);
					((TElMultiPartList)alternative).AddPart(body);
					body = null;
					((TElMultiPartList)alternative).AddPart(third);
					third = null;
				}

			}

			if (alternative == null){
				if (n == 0)
					root = new TElPlainTextPart(AMessage, (TElMessagePart)null);
				else if (n == 1){
					TElMailAttachment A = FMessage.GetAttachments().GetItem(0);
					root = new TElMessagePart();
					AssignAttachmentData(A, root);
				}
				else{
					root = new TElMultiPartList(AMessage, (TElMessagePart)null);
					((TElMultiPartList)root).Boundary = NextBoundary();
					root.SetContentSubtype("mixed", false);
					int cnt = n - 1;
					for (int I = 0; I <= cnt; I++){
						TElMailAttachment A = FMessage.GetAttachments().GetItem(I);
						attachmentPart = new TElMessagePart(AMessage, (TElMessagePart)null);
						AssignAttachmentData(A, attachmentPart);
						((TElMultiPartList)root).AddPart(attachmentPart);
						attachmentPart = null;
					}

				}

			}
			else if (!FMessage.HasAttachments()){
				// Without attachments, the body part itself becomes the root.
				root = alternative;
				alternative = null;
			}
			else {
				root = new TElMultiPartList(AMessage, (TElMessagePart)null);
				((TElMultiPartList)root).Boundary = NextBoundary();
				root.SetContentSubtype("mixed", false);
				((TElMultiPartList)root).AddPart(alternative);
				alternative = null;
				int cnt = n - 1;
				// Inline attachments are skipped here; only the related branch above adds them.
				for (int I = 0; I <= cnt; I++){
					TElMailAttachment A = FMessage.GetAttachments().GetItem(I);
					if (!A.IsInline()){
						attachmentPart = new TElMessagePart(AMessage, (TElMessagePart)null);
						AssignAttachmentData(A, attachmentPart);
						((TElMultiPartList)root).AddPart(attachmentPart);
						attachmentPart = null;
					}

				}
			}

			// SetMainPart takes the tree over, so root is cleared to keep the finally block from
			// disposing it.
			AMessage.SetMainPart(root, false);
			root = null;
		}
		finally{
			object stub = attachmentPart;
			SBBase.DisposeAndNull(ref stub);
			attachmentPart = (TElMessagePart)stub;
			stub = body;
			SBBase.DisposeAndNull(ref stub);
			body = (TElMessagePart)stub;
			stub = third;
			SBBase.DisposeAndNull(ref stub);
			third = (TElMessagePart)stub;
			stub = alternative;
			SBBase.DisposeAndNull(ref stub);
			alternative = (TElMessagePart)stub;
			stub = root;
			SBBase.DisposeAndNull(ref stub);
			root = (TElMessagePart)stub;
		}
	}

	/// <summary>
	/// Validates the input, builds the message and writes it to AOutput. All checks run before any
	/// object is created: an output stream, a message, at least one From address, and a Sender
	/// address when From holds more than one. Signing needs a signing certificate, which must have
	/// a private key unless CAdES external signing is used. Encryption needs at least one
	/// encryption certificate.
	/// </summary>
	protected void Assemble(Stream AOutput)
	{
		if (AOutput == null){
			SBBase.RaiseError(ERROR_NO_OUTPUT_STREAM, "No output stream provided");
		}

		if (FMessage == null){
			SBBase.RaiseError(ERROR_NO_MAIL_MESSAGE, "No mail message has been provided");
		}

		TElMailRecipientList From = GetFromList();
		if (From == null || From.Count == 0){
			SBBase.RaiseError(ERROR_NO_MAIL_MESSAGE, "The From address is empty; at least one address is required");
		}

		if (From.Count > 1 && (GetSenderItem() == null || SBBase.IsStringEmpty(GetSenderItem().GetAddress()))){
			SBBase.RaiseError(ERROR_NO_MAIL_MESSAGE, "A non-empty Sender address is required in case of several From addresses");
		}

		if (FSecuritySettings.GetSign()){
			if (FSigningCertificate == null || FSigningCertificate.GetCertificate() == null)
			{
				SBBase.RaiseError(ERROR_NO_MAIL_MESSAGE, "No signing certificate is provided");
			}

			if (!FSigningCertificate.GetCertificate().PrivateKeyExists && !UseCAdES()){
				SBBase.RaiseError(ERROR_NO_PRIVATE_KEY, "The certificate does not have an associated private key");
			}

		}

		if (FSecuritySettings.GetEncrypt() && (FEncryptionCertificates == null || FEncryptionCertificates.Count == 0)){
			SBBase.RaiseError(ERROR_NO_MAIL_MESSAGE, "No encryption certificate(s) provided");
		}

		TElMessage message = new TElMessage(false, FMessage.GetXMailer());
		try{
			// The steps must run in this order: the structure comes first so that SetupSecurity
			// can attach its handler to the new main part, then the headers. A build event fires
			// after each step, so handlers see the message at that stage.
			DoBuildMessageEvent(0, "MailWriter.BeforeSetupStructure.Message", message);
			AssembleStructure(message);
			DoBuildMessageEvent(0, "MailWriter.AfterSetupStructure.Message", message);
			SetupSecurity(message);
			DoBuildMessageEvent(0, "MailWriter.AfterSetupSecurity.Message", message);
			AssignSender(message);
			DoBuildMessageEvent(0, "MailWriter.AfterSetupHeader.Message", message);
			int rv = 0;
			try{
				// Header, part and message encodings are translated from their 0 to 3 settings.
				// Any exception while writing is raised again as ERROR_FAILED_TO_ASSEMBLE.
				rv = message.AssembleMessage(AOutput, FCharset, MailUtils.TranslateHeaderEncoding(FHeadersEncoding), MailUtils.TranslateContentEncoding(FPartEncoding), MailUtils.TranslateContentEncoding(FEncoding), false);
				DoBuildMessageEvent(0, "MailWriter.Assembled.Message", message);
			}
			catch (System.Exception E){
				ComponentUtils.RaiseFromException(E, ERROR_FAILED_TO_ASSEMBLE, "Failed to assemble the mail message");
			}

			// Return codes 0 and 1 count as success. Any other value raises an error that carries
			// the code.
			if (rv != 0 && rv != 1){
				SBBase.RaiseError(ERROR_FAILED_TO_ASSEMBLE, "Failed to assemble a message with error code {0}", new object[]{ rv });
			}

			// Reached only after a successful write; copies generated values back into FMessage.
			UpdateMessage(message);
		}
		finally{
			// The temporary certificate storages are released here whether or not the write
			// succeeded, so each Assemble call builds new ones.
			object stub = message;
			SBBase.DisposeAndNull(ref stub);
			message = (TElMessage)stub;
			stub = TempEncryptionStorage;
			SBBase.DisposeAndNull(ref stub);
			TempEncryptionStorage = (TElMemoryCertStorage)stub;
			stub = TempSigningStorage;
			SBBase.DisposeAndNull(ref stub);
			TempSigningStorage = (TElMemoryCertStorage)stub;
		}
	}

	/// <summary>
	/// Writes values produced by the assembler back into FMessage. A generated Date is parsed to
	/// UTC and stored with UseDateTimeString turned off, so the next assembly again stamps the
	/// current time. A generated Message-ID is stored the same way with UseMessageID off, and an
	/// X-Mailer header fills an empty XMailer.
	/// </summary>
	protected void UpdateMessage(TElMessage AMessage)
	{
		if (!FMessage.GetUseDateTimeString() || SBBase.IsStringEmpty(FMessage.GetDateTimeString())){
			TElMessageHeaderField hf = AMessage.MainPart.Header.GetField("Date", 0);
			if (hf != null){
				DateTime UTDT = SBBase.EmptyDateTime();
				if (SBDateUtils.__Global.RFC822TimeStringToUniversalTime(hf.Value, ref UTDT)){
					FMessage.SetDateTimeString(SBBase.DateTimeToStr(UTDT));
					FMessage.SetUseDateTimeString(false);
				}
			}

		}

		if (!FMessage.GetUseMessageID() || SBBase.IsStringEmpty(FMessage.GetMessageID())){
			FMessage.SetMessageID(AMessage.MessageID);
			FMessage.SetUseMessageID(false);
		}

		if (SBBase.IsStringEmpty(FMessage.GetXMailer())){
			TElMessageHeaderField hf = AMessage.MainPart.Header.GetField("X-Mailer", 0);
			if (hf != null)
				FMessage.FXMailer = hf.Value;
		}

	}

	/// <summary>
	/// Any SigningMode other than 0 and 1 sends signing through CAdES and the ExternalSign event
	/// instead of a local private key.
	/// </summary>
	protected bool UseCAdES()
	{
		return FExternalSigning.SigningMode != 0 && FExternalSigning.SigningMode != 1;
	}

	/// <summary>
	/// Property names are matched case-insensitively, and unknown names go to the base class.
	/// BitsInKey reads and writes the security settings' CryptBitsInKey, where 0 lets
	/// AdjustKeyLength use the algorithm's default.
	/// </summary>
	protected override string GetRuntimeProperty(string propName)
	{
		if (SBBase.SameText(propName, "BitsInKey")) return GetFactory().FormatValue((long)FSecuritySettings.GetCryptBitsInKey()); else if (SBBase.SameText(propName, "IncludeSigningCertificate")) return GetFactory().FormatValue(FIncludeSigningCertificate); else if (SBBase.SameText(propName, "TempPath")) return GetFactory().FormatValue(FTempPath); else if (SBBase.SameText(propName, "TestMode")) return GetFactory().FormatValue(FTestMode); else return base.GetRuntimeProperty(propName);
	}

	protected override void SetRuntimeProperty(string propName, string propValue)
	{
		if (SBBase.SameText(propName, "BitsInKey")) FSecuritySettings.SetCryptBitsInKey(GetFactory().ParseInt(propValue)); else if (SBBase.SameText(propName, "IncludeSigningCertificate")) FIncludeSigningCertificate = GetFactory().ParseBool(propValue); else if (SBBase.SameText(propName, "TempPath")) FTempPath = GetFactory().ParseString(propValue); else if (SBBase.SameText(propName, "TestMode")) FTestMode = GetFactory().ParseBool(propValue); else base.SetRuntimeProperty(propName, propValue);
	}

	protected override void DoReset()
	{
		base.DoReset();
		InitProperties();
	}

	/// <summary>
	/// Remote-signing callback from the CAdES processor. A sender of any other type is passed on as
	/// null, so DoExternalSign sends empty algorithm and parameter strings.
	/// </summary>
	protected void DoRemoteSign(object Sender, byte[] Hash, ref byte[] SignedHash)
	{
		TElCAdESSignatureProcessor processor;
		if (Sender is TElCAdESSignatureProcessor) processor = Sender as TElCAdESSignatureProcessor; else processor = null;
		SignedHash = DoExternalSign(processor, Hash);
	}

	/// <summary>
	/// Called by the S/MIME handler for CAdES signing. It sends the processor's signing through
	/// DoRemoteSign and maps SignatureType 0 to PKCS#1 and 1 to CMS; other values leave the
	/// processor's setting alone. It then creates a baseline B signature with the stored signing
	/// certificate.
	/// </summary>
	protected void DoSign(object Sender, TElCAdESSignatureProcessor SignatureProcessor)
	{
		if (SignatureProcessor == null){
			return;

		}

		SignatureProcessor.OnRemoteSign += new TSBCAdESRemoteSignEvent(this.DoRemoteSign);
		SignatureProcessor.RemoteSigningMode = true;
		switch(FExternalSigning.GetSignatureType()){
			case 0:
				SignatureProcessor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				break;
			case 1:
				SignatureProcessor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				break;
		}

		SignatureProcessor.RemoteSigningParams.ExternalHashCalculation = FExternalSigning.GetExternalHashCalculation();
		SignatureProcessor.CreateBaselineB((TElX509Certificate)FSigningCertificate.GetCertificate());
	}

	/// <summary>
	/// Creates each owned collection before calling InitProperties, which clears them.
	/// </summary>
	public TElMailWriter(object POwner, object AImplementation) : base(POwner, AImplementation)
	{
		if (POwner is TMailWriterComponent) FOwner = (TMailWriterComponent)POwner;
		MailUtils.CheckLicense();
		FEncryptionCertificates = new TElCertificateHelperList();
		FExternalSigning = new TElExternalSigningParams();
		FMessage = new TElMailMessage();
		FSecuritySettings = new TElMailSecuritySettings();
		FAdditionalCertificates = new TElCertificateHelperList();
		FSigningCertificate = null;
		TempEncryptionStorage = null;
		TempSigningStorage = null;
		InitProperties();
		LicenseManager.GetInstance().ShowDemoMessage();

	}

	/// <summary>
	/// Disposes the objects the writer owns, including the temporary storages, before calling the
	/// base Dispose.
	/// </summary>
	public override void Dispose(){
		object stubObj;

		stubObj = FMessage;
		SBBase.DisposeAndNull(ref stubObj);
		FMessage = (TElMailMessage)stubObj;

		stubObj = FEncryptionCertificates;
		SBBase.DisposeAndNull(ref stubObj);
		FEncryptionCertificates = (TElCertificateHelperList)stubObj;

		stubObj = FExternalSigning;
		SBBase.DisposeAndNull(ref stubObj);
		FExternalSigning = (TElExternalSigningParams)stubObj;

		stubObj = FSecuritySettings;
		SBBase.DisposeAndNull(ref stubObj);
		FSecuritySettings = (TElMailSecuritySettings)stubObj;

		stubObj = FSigningCertificate;
		SBBase.DisposeAndNull(ref stubObj);
		FSigningCertificate = (TElCertificateHelper)stubObj;

		stubObj = FAdditionalCertificates;
		SBBase.DisposeAndNull(ref stubObj);
		FAdditionalCertificates = (TElCertificateHelperList)stubObj;

		stubObj = TempEncryptionStorage;
		SBBase.DisposeAndNull(ref stubObj);
		TempEncryptionStorage = (TElMemoryCertStorage)stubObj;

		stubObj = TempSigningStorage;
		SBBase.DisposeAndNull(ref stubObj);
		TempSigningStorage = (TElMemoryCertStorage)stubObj;

		base.Dispose();

	}

	/// <summary>
	/// Resets the message, certificates and options to their defaults. Unlike InitProperties, it
	/// leaves the security settings and external-signing parameters as they are.
	/// </summary>
	public void Reset()
	{
		FMessage.Clear();
		FEncoding = 0;
		FCharset = "utf-8";
		FEncryptionCertificates.Clear();
		FHeadersEncoding = 0;
		FIncludeSigningCertificate = true;
		FXMailer = System.String.Empty;
		FProfile = System.String.Empty;
		object stub = FSigningCertificate;
		SBBase.DisposeAndNull(ref stub);
		FSigningCertificate = (TElCertificateHelper)stub;
		FAdditionalCertificates.Clear();
		FTempPath = System.String.Empty;
		FPartEncoding = 0;
		stub = TempEncryptionStorage;
		SBBase.DisposeAndNull(ref stub);
		TempEncryptionStorage = (TElMemoryCertStorage)stub;
		stub = TempSigningStorage;
		SBBase.DisposeAndNull(ref stub);
		TempSigningStorage = (TElMemoryCertStorage)stub;
		TestSequence = 0;
		FTestMode = false;
	}

	/// <summary>
	/// The Attach methods pass straight to FMessage and return what it returns.
	/// </summary>
	public int AttachBytes(byte[] Data)
	{
		return FMessage.AddAttachment(Data);
	}

	public int AttachFile(string FileName)
	{
		return FMessage.AddAttachmentFile(FileName);
	}

	public int AttachImage(string ID, byte[] Data)
	{
		return FMessage.AddImage(ID, Data);
	}

	/// <summary>
	/// The file stream is disposed even when Assemble raises an error.
	/// </summary>
	public void SaveToFile(string FileName)
	{
		Stream s = ComponentUtils.CreateFileStream(FileName);
		try{
			Assemble(s);
		}
		finally{
			object stub = s;
			SBBase.DisposeAndNull(ref stub);
			s = (Stream)stub;
		}
	}

	public void SaveToStream(Stream AStream)
	{
		Assemble(AStream);
	}

	/// <summary>
	/// Assembles into a memory stream, returns its contents as a byte array, and disposes the
	/// stream afterwards.
	/// </summary>
	public byte[] SaveToMemory()
	{
		MemoryStream memory = new MemoryStream();
		try{
			Assemble(memory);
			return ComponentUtils.StreamToBytes(memory);
		}
		finally{
			object stub = memory;
			SBBase.DisposeAndNull(ref stub);
			memory = (MemoryStream)stub;
		}
	}

	public int Encoding()
	{
		return FEncoding;
	}

	public TElMailAttachmentList Attachments()
	{
		return FMessage.GetAttachments();
	}

	public TElMailRecipientList GetBCC()
	{
		return FMessage.GetBCC();
	}

	public TElMailRecipientList GetCC()
	{
		return FMessage.GetCC();
	}

	public override string Charset()
	{
		return FCharset;
	}

	public TElCertificateHelperList GetEncryption()
	{
		return FEncryptionCertificates;
	}

	public TElMailRecipientList GetFrom()
	{
		return FMessage.GetFrom();
	}

	public int HeadersEncoding()
	{
		return FHeadersEncoding;
	}

	public string XMailer()
	{
		return FXMailer;
	}

	public TElMailMessage GetMessage()
	{
		return FMessage;
	}

	public TElStringPairList GetHeaders()
	{
		return FMessage.GetHeaders();
	}

	public TElMailRecipientList GetReplyTo()
	{
		return FMessage.GetReplyTo();
	}

	public TElMailSecuritySettings GetSecuritySettings()
	{
		return FSecuritySettings;
	}

	public TElMailRecipientItem GetSender()
	{
		return FMessage.GetSender();
	}

	public TElMailRecipientList GetTo()
	{
		return FMessage.GetTo();
	}

	public TElCertificateHelper GetSigningCertificate()
	{
		return FSigningCertificate;
	}

	public TElCertificateHelperList GetAdditional()
	{
		return FAdditionalCertificates;
	}

	public int PartEncoding()
	{
		return FPartEncoding;
	}

	public TElExternalSigningParams GetExternalSigning()
	{
		return FExternalSigning;
	}

	public string Profile()
	{
		return FProfile;
	}

	/// <summary>
	/// The Encoding, HeadersEncoding and PartEncoding setters accept only 0 to 3 and raise
	/// ERROR_INVALID_MAIL_ENCODING for any other value.
	/// </summary>
	public void SetEncoding(int AValue)
	{
		if (AValue < 0 || AValue > 3)
			SBBase.RaiseError(ERROR_INVALID_MAIL_ENCODING, "Invalid mail encoding");
		FEncoding = AValue;
	}

	public void AssignAttachments(TElMailAttachmentList AValue)
	{
		FMessage.SetAttachments(AValue);
	}

	public void AssignBCC(TElMailRecipientList AValue)
	{
		FMessage.SetBCC(AValue);
	}

	public void AssignCC(TElMailRecipientList AValue)
	{
		FMessage.SetCC(AValue);
	}

	/// <summary>
	/// An empty charset falls back to utf-8.
	/// </summary>
	public void SetCharset(string AValue)
	{
		if (SBBase.IsStringEmpty(AValue))
			FCharset = "utf-8";
		else
			FCharset = AValue;
	}

	/// <summary>
	/// Passing the writer's own list does nothing and null empties it. Any other list is applied
	/// through Assign onto the writer's list, so the writer keeps its own instance.
	/// </summary>
	public void AssignEncryption(TElCertificateHelperList AValue)
	{
		if (AValue == FEncryptionCertificates)
			return;
		if (AValue == null)
			FEncryptionCertificates.Clear();
		else
			FEncryptionCertificates.Assign(AValue);
	}

	public void AssignFrom(TElMailRecipientList AValue)
	{
		FMessage.SetFrom(AValue);
	}

	public void SetHeadersEncoding(int AValue)
	{
		if (AValue < 0 || AValue > 3)
			SBBase.RaiseError(ERROR_INVALID_MAIL_ENCODING, "Invalid mail encoding");
		FHeadersEncoding = AValue;
	}

	public void SetXMailer(string AValue)
	{
		FXMailer = AValue;
	}

	/// <summary>
	/// Follows the same pattern as AssignEncryption: its own instance is ignored, null clears, and
	/// anything else goes through Assign.
	/// </summary>
	public void SetMessage(TElMailMessage AValue)
	{
		if (AValue == FMessage)
			return;
		if (AValue == null)
			FMessage.Clear();
		else
			FMessage.Assign(AValue);
	}

	public void AssignHeaders(TElStringPairList AValue)
	{
		FMessage.SetHeaders(AValue);
	}

	public void AssignReplyTo(TElMailRecipientList AValue)
	{
		FMessage.SetReplyTo(AValue);
	}

	public void SetSender(TElMailRecipientItem AValue)
	{
		FMessage.SetSender(AValue);
	}

	public void AssignTo(TElMailRecipientList AValue)
	{
		FMessage.SetTo(AValue);
	}

	/// <summary>
	/// Disposes the current helper. For a non-null value, it then creates a new helper and clones
	/// the given certificate into it, so the writer owns its helper. The identity check stops a
	/// caller from disposing the very helper it is passing back in.
	/// </summary>
	public void SetSigningCertificate(TElCertificateHelper AValue)
	{
		if (AValue == FSigningCertificate)
			return;
		object stub = FSigningCertificate;
		SBBase.DisposeAndNull(ref stub);
		FSigningCertificate = (TElCertificateHelper)stub;
		if (AValue == null)
			return;
		FSigningCertificate = new TElCertificateHelper();
		AValue.GetCertificate().Clone((TElX509Certificate)FSigningCertificate.GetCertificate(), true);
	}

	public void AssignAdditional(TElCertificateHelperList AValue)
	{
		if (AValue == FAdditionalCertificates){
			return;
		}

		if (AValue == null){
			FAdditionalCertificates.Clear();
			return;
		}

		FAdditionalCertificates.Assign(AValue);
	}

	public void SetPartEncoding(int AValue)
	{
		if (AValue < 0 || AValue > 3)
			SBBase.RaiseError(ERROR_INVALID_MAIL_ENCODING, "Invalid mail encoding");
		FPartEncoding = AValue;
	}

	public void SetProfile(string AValue)
	{
		FProfile = AValue;
	}

	/// <summary>
	/// Aliases used by Assemble for the From list and the Sender. SetMessageValue passes on to
	/// SetMessage.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]public TElMailRecipientList GetFromList()
	{
	return GetFrom();
	}

	[System.Runtime.CompilerServices.SpecialName]public void SetMessageValue(TElMailMessage AMessage)
	{
	SetMessage(AMessage);
	}

	[System.Runtime.CompilerServices.SpecialName]public TElMailRecipientItem GetSenderItem()
	{
	return GetSender();
	}

	public override TmpSBBase.TFactory GetFactory()
	{
		return TElMailWriter.TFactory.Instance;
	}

	/// <summary>
	/// Factory for this component. Instance is one shared object created by the static constructor,
	/// and CreateInstance builds writers with the given owner.
	/// </summary>
	public class TFactory : TmpSBComponentBase.TComponentFactory
	{
		internal static readonly TElMailWriter.TFactory Instance;

		public TFactory()
		{
		}

		static TFactory()
		{
			Instance = new TElMailWriter.TFactory();
		}

		public override System.Type GetComponentType()
		{
			return typeof(TElMailWriter);
		}

		public override object CreateInstance(object AOwner, object AImplementation)
		{
			return new TElMailWriter(AOwner, AImplementation);
		}

		public override void Register()
		{
			base.Register();
		}

		public override void Unregister()
		{
			base.Unregister();
		}
	}

}  // class TElMailWriter
} // namespace body
