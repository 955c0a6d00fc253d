/*
 * Parses one MIME mail message from a file, stream or byte array into a MailMessageModel, and
 * records S/MIME decryption and signature results in a VerificationState. ParseMessageStream first
 * clears earlier results, then runs the parser and copies headers and addresses. It then walks the
 * part tree: multipart containers recurse through ProcessMultiPart, text parts fill the plain or
 * HTML body, and the remaining parts become attachments. S/MIME parts detour through
 * ProcessEncrypted and ProcessSigned, which call each other for nested layers and report to the
 * owner through MailEventSink when the owner implements it. A signer certificate found in the
 * message can then be checked by a chain validator created and released inside ValidateChain,
 * while settings and connection options live in fields here or are forwarded to a
 * ConnectionContext.
 */
namespace FtpClientComponent {
using System;
using System.IO;

public class MailMessageReader : MailSessionBase {

	/// <summary>
	/// Null unless the owner given to the constructor implements MailEventSink; every event call
	/// below checks for null first, so without a sink parsing runs without notifications.
	/// </summary>
	protected MailEventSink EventSink;

	protected ConnectionContext Connection;

	/// <summary>
	/// Reader-owned copy made by SetDecryptCert; ProcessEncrypted loads only this certificate into
	/// the decoder's store.
	/// </summary>
	protected CertificateHolder DecryptCert;

	protected ProcessingOptions Options = null;

	protected string HeaderCharset;

	/// <summary>
	/// Zero leaves the parser's own header limit in place; any other value is given to
	/// TElMessage.MaxHeaderSize before parsing.
	/// </summary>
	protected int MaxHeaderSize;

	protected MailMessageModel Model = null;

	protected VerificationState Verification = null;

	protected CertificateHolder SignCert = null;

	protected string TempPath;

	protected string TextCharset;

	/// <summary>
	/// Receives the certificates the chain validator used, merged in by ValidateChain; ResetState
	/// clears it at the start of each parse.
	/// </summary>
	protected CertificateCollection ChainCertificates = null;

	/// <summary>
	/// Moment used for chain validation; when ComHelper.s reports it unset, ValidateChain uses the
	/// current UTC time instead.
	/// </summary>
	protected DateTime ValidationTime;

	/// <summary>
	/// Created by PrepareValidator for each chain check and handed back through ReleaseValidator,
	/// which ValidateChain calls in its finally block.
	/// </summary>
	protected SBCertValidator.TElX509CertificateValidator ChainValidator = null;

	protected string Label;

	/// <summary>
	/// Clears results from the previous parse. ValidationTime is reset when the parse ends, so a
	/// value set through SetValidationTime applies to one parse only.
	/// </summary>
	protected void ResetState()
	{	Model.M();
		Verification.M();
		ChainCertificates.Clear();
		// Model, Verification and ChainCertificates are cleared in place, so the Model and
		// Verification references returned by the getters keep pointing at the same objects across
		// parses; only SignCert is routed through ComHelper.J and stored back.
		object signCert = SignCert;
		ComHelper.J(ref signCert);
		SignCert = (CertificateHolder)signCert;
	}

	/// <summary>
	/// Walks every alternative in order. A non-attachment text/plain part becomes body text only
	/// while ComHelper.P holds for Model.MX(), and text/html likewise for Model.AI(); a text part
	/// that fails its check and is not multipart drops to ProcessAttachment, and nested multiparts
	/// recurse through ProcessMultiPart.
	/// </summary>
	protected void ProcessAlternative(SBMIME.TElMultiPartList list)
	{	int last = list.PartsCount - 1;
		for (int i = 0; i <= last; i++)
		{	SBMIME.TElMessagePart part = list.GetPart(i);
			if (part.IsTextPlain() && !(part.IsAttachment()) && ComHelper.P(Model.MX()))
				ProcessTextPart(part);
			else if (part.IsTextHtml() && !(part.IsAttachment()) && ComHelper.P(Model.AI()))
				ProcessTextPart(part);
			else if (part.IsMultipart())
				ProcessMultiPart(part as SBMIME.TElMultiPartList);
			else
				ProcessAttachment(part);
		}
	}

	protected void ProcessAttachment(SBMIME.TElMessagePart part)
	{	AttachmentItem item = new AttachmentItem();
		try
		{	item.P(part.ContentType);
			item.B(part.ContentSubtype);
			item.z(part.ContentDescription);
			item.jj(part.ContentID);
			// -1 marks the size as unknown until the size parameter or the data length replaces
			// it.
			item.js(-1);
			SBMIME.TElMessageHeaderField field = part["Content-Disposition"];
			if (field != null)
			{	item.jV(field.GetParamValue("filename"));
				item.G(FieldParser.Jg(field.GetParamValue("creation-date")));
				item.ji(FieldParser.Jg(field.GetParamValue("modification-date")));
				item.jr(FieldParser.Jg(field.GetParamValue("read-date")));
				// The -1 given to Yj keeps the unknown marker as the fallback.
				item.js(ComHelper.Yj(field.GetParamValue("size"), -1));
			}
			else
			{	field = part["Content-Type"];
				if (field != null)
					item.jV(field.GetParamValue("name"));
			}
			item.E(ComHelper.Ph(part.Data));
			// A size still unknown is taken from the stored data: 120 bytes of data give 120, no
			// data gives 0.
			if (item.NT() == -1)
				item.js((item.Nj() == null)? 0 : (item.Nj()).Length);
		}
		catch(Exception )
		{	object temp = item;
			ComHelper.J(ref temp);
			item = (AttachmentItem)temp;
			throw;
		}
		// Reached only after every field was read without an exception.
		Model.Ao().P(item);
	}

	/// <summary>
	/// Unlike the multipart walkers, any text part here, even one marked as an attachment, goes to
	/// ProcessTextPart. This is the entry for the main part, decoded S/MIME content and signed
	/// subparts.
	/// </summary>
	protected void ProcessPart(SBMIME.TElMessagePart part)
	{	if (part.IsText())
			ProcessTextPart(part);
		else if (part.IsMultipart())
			ProcessMultiPart(part as SBMIME.TElMultiPartList);
		else
			ProcessAttachment(part);
	}

	protected void ParseMessageStream(Stream stream)
	{	ResetState();
		SBMIME.TElMessage message = new SBMIME.TElMessage(ComHelper.C());
		try
		{	bool hasHeaderCharset = !(ComHelper.P(HeaderCharset));
            string headerCharset = ((hasHeaderCharset)) ? HeaderCharset : "utf-8";
            bool hasTextCharset = !(ComHelper.P(TextCharset));
            string textCharset = ((hasTextCharset)) ? TextCharset : "utf-8";
			if (MaxHeaderSize != 0)
				message.MaxHeaderSize = MaxHeaderSize;
			short mode = 2;
			int result = 0;
			try
			{	result = message.ParseMessage(stream, headerCharset, textCharset, mode, hasHeaderCharset, hasTextCharset, true);
				s(0, "MailReader.Parsed.Message", message);
			}
			catch(Exception ex)
			{	LogHelper.a(ex, 22020098, "Failed to assemble the mail message");
			}
			// Only result codes 0, 1 and 9 let the parse continue; any other value goes to
			// ComHelper.t with the code in the message text.
			if ((result != 0 && result != 1) && result != 9)
				ComHelper.t(22020098, "Failed to parse a message with error code {0}", new object[] { result });
			ExtractHeaders(message);
			// A message without a main part keeps just its headers; the finally block still runs.
			if (message.MainPart == null)
				return;
			// The main part's handler type alone decides whether the S/MIME route is taken.
			if (message.MainPart.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime)
				ProcessSmimePart(message.MainPart);
			else
				ProcessPart(message.MainPart);
		}
		finally
		{	ValidationTime = ComHelper.M();
			// The message object is routed through ComHelper.J whether parsing succeeded or threw.
			object temp = message;
			ComHelper.J(ref temp);
			message = (SBMIME.TElMessage)temp;
		}
	}

	protected void ExtractHeaders(SBMIME.TElMessage message)
	{	if (message.Sender != null && message.Sender.Count != 0)
		{	SBMIME.TElMailAddress sender = message.Sender.GetAddress(0);
			if (sender != null)
			{	MailAddressEntry entry = new MailAddressEntry(sender.Alias, sender.Address);
				Model.ij(entry);
				object temp = entry;
				ComHelper.J(ref temp);
				entry = (MailAddressEntry)temp;
			}
		}
		// Each address list is appended to the model collection it maps to; CopyAddresses returns
		// quietly on a null source or target.
		CopyAddresses(message.From, Model.AC());
		CopyAddresses(message.To_, Model.Mn());
		CopyAddresses(message.CC, Model.AJ());
		CopyAddresses(message.BCC, Model.Af());
		CopyAddresses(message.ReplyTo, Model.Mr());
		Model.sC(message.Comments);
		DateTime date = ComHelper.M();
		// The date is stored only when GetDate reports success; the two receipt flags below are
		// only ever set to true here.
		if (message.GetDate(ref date))
			Model.sP(ComHelper.C(date));
		if (message.RequestDeliveryReceipt)
			Model.sm(true);
		Model.sz(message.MessageID);
		Model.@is(message.InReplyTo);
		Model.ii(message.Keywords);
		Model.A = message.get_HeaderFieldValues("X-Mailer");
		Model.iu(FieldParser.JJ(message.Priority));
		if (message.RequestReadReceipt)
			Model.ix(true);
		Model.io(message.References);
		Model.iG(message.ReturnPath);
		Model.il(message.Subject);
		// Every main-part header field for which FieldParser.JL returns false is also kept as a
		// raw name/body pair in Model.Az().
		int last = message.MainPart.Header.FieldsCount - 1;
		for (int i = 0; i <= last; i++)
		{	SBMIME.TElMessageHeaderField field = message.MainPart.Header.GetField(i);
			if (field != null && !(FieldParser.JL(field.Name)))
			{	HeaderEntry header = new HeaderEntry(field.Name, field.Body);
				Model.Az().P(header);
			}
		}
	}

	/// <summary>
	/// Appends plain addresses first, then members of each address group with the group name set on
	/// the entry through U. A null list, a list whose Count is 0, or a null target returns at once,
	/// before groups are read; null addresses are skipped. Example: one plain address plus a group
	/// of two yields three entries, the last two tagged with the group name.
	/// </summary>
	protected void CopyAddresses(SBMIME.TElMailAddressList list, AddressCollection target)
	{	if ((list == null? true : list.Count == 0) || target == null)
			return;
		int last = list.Count - 1;
		for (int i = 0; i <= last; i++)
		{	SBMIME.TElMailAddress address = list.GetAddress(i);
			if (address != null)
			{	MailAddressEntry entry = new MailAddressEntry(address.Alias, address.Address);
				target.P(entry);
			}
		}
		last = list.GroupsCount - 1;
		for (int i = 0; i <= last; i++)
		{	SBMIME.TElMailAddressGroup group = list.GetGroup(i);
			int lastAddress = group.AddressesCount - 1;
			for (int j = 0; j <= lastAddress; j++)
			{	SBMIME.TElMailAddress address = group[j];
				if (address != null)
				{	MailAddressEntry entry = new MailAddressEntry(address.Alias, address.Address);
					entry.U(group.Name);
					target.P(entry);
				}
			}
		}
	}

	/// <summary>
	/// Same per-part dispatch as ProcessAlternative.
	/// </summary>
	protected void ProcessMixed(SBMIME.TElMultiPartList list)
	{	int last = list.PartsCount - 1;
		for (int i = 0; i <= last; i++)
		{	SBMIME.TElMessagePart part = list.GetPart(i);
			if (part.IsTextPlain() && !(part.IsAttachment()) && ComHelper.P(Model.MX()))
				ProcessTextPart(part);
			else if (part.IsTextHtml() && !(part.IsAttachment()) && ComHelper.P(Model.AI()))
				ProcessTextPart(part);
			else if (part.IsMultipart())
				ProcessMultiPart(part as SBMIME.TElMultiPartList);
			else
				ProcessAttachment(part);
		}
	}

	/// <summary>
	/// Subtypes related and alternative get their own walkers; every other subtype goes through
	/// ProcessMixed. All three walkers apply the same per-part rules.
	/// </summary>
	protected void ProcessMultiPart(SBMIME.TElMultiPartList list)
	{	string subtype = list.ContentSubtype;
		if (SBStrUtils.__Global.StringEquals(subtype, "related", true))
			ProcessRelated(list);
		else if (SBStrUtils.__Global.StringEquals(subtype, "alternative", true))
			ProcessAlternative(list);
		else
			ProcessMixed(list);
	}

	/// <summary>
	/// Same per-part dispatch as ProcessAlternative.
	/// </summary>
	protected void ProcessRelated(SBMIME.TElMultiPartList list)
	{	int last = list.PartsCount - 1;
		for (int i = 0; i <= last; i++)
		{	SBMIME.TElMessagePart part = list.GetPart(i);
			if (part.IsTextPlain() && !(part.IsAttachment()) && ComHelper.P(Model.MX()))
				ProcessTextPart(part);
			else if (part.IsTextHtml() && !(part.IsAttachment()) && ComHelper.P(Model.AI()))
				ProcessTextPart(part);
			else if (part.IsMultipart())
				ProcessMultiPart(part as SBMIME.TElMultiPartList);
			else
				ProcessAttachment(part);
		}
	}

	/// <summary>
	/// Encryption is tested before signing; when the decoder reports both, ProcessEncrypted hands
	/// the signed layer on afterwards. Parts without an S/MIME handler, or with neither flag, go
	/// through ProcessPart.
	/// </summary>
	protected void ProcessSmimePart(SBMIME.TElMessagePart part)
	{	if (!(part.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime))
		{	ProcessPart(part);
			return;
		}
		SBSMIMECore.TElMessagePartHandlerSMime handler = part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
		if (handler.DecoderIsCrypted())
			ProcessEncrypted(part);
		else if (handler.DecoderIsSigned())
			ProcessSigned(part);
		else
			ProcessPart(part);
	}

	protected void ProcessEncrypted(SBMIME.TElMessagePart part)
	{	Verification.dng = true;
		SBSMIMECore.TElMessagePartHandlerSMime handler = part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
		if (handler.IsError)
		{	if (handler.ResultCode != 8194)
				ComHelper.YQ(handler.ResultCode, "Failed to decrypt the message");
			// Without a decryption certificate each recipient identifier is reported through
			// FireDecryptionInfoNeeded; DecryptCert is checked again afterwards, so an event
			// handler that supplies one lets decoding go on.
			if (DecryptCert == null)
			{	if (EventSink != null && handler.DecoderCertIDs != null)
				{	int last = handler.DecoderCertIDs.Count - 1;
					for (int i = 0; i <= last; i++)
					{	SBPKCS7Utils.TElPKCS7Issuer issuer = handler.DecoderCertIDs[i] as SBPKCS7Utils.TElPKCS7Issuer;
						EventSink.FireDecryptionInfoNeeded(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier);
					}
				}
			}
			if (DecryptCert == null)
				ComHelper.YQ(22020099, "No decryption certificate found");
			// A temporary store holding only DecryptCert is attached for this one Decode call and
			// the handler's reference is set to null in finally.
			SBCustomCertStorage.TElMemoryCertStorage storage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			int result;
			try
			{	storage.Add(DecryptCert.v, true);
				handler.CertificatesStorage = storage;
				result = handler.Decode(true);
			}
			finally
			{	handler.CertificatesStorage = null;
				object temp = storage;
				ComHelper.J(ref temp);
				storage = (SBCustomCertStorage.TElMemoryCertStorage)temp;
			}
			// Decode result 9 raises an error, with the certificate text when ResultCode is 8194.
			if (result == 9)
			{	if (handler.ResultCode == 8194)
					ComHelper.YQ(22020099, "No decryption certificate found");
				ComHelper.YQ(handler.ResultCode, "Failed to decrypt the message");
			}
			// The encryption algorithm is recorded only on this decoding path.
			Verification.a = SecurityMapper.QI(handler.DecoderCryptAlgorithm);
		}
		// Signed content inside the decrypted data goes to ProcessSigned: the outer part when the
		// decoded part has no handler of its own, otherwise the decoded part.
		if (handler.DecoderIsSigned() && handler.DecodedPart != null)
			if (handler.DecodedPart.MessagePartHandler == null)
				ProcessSigned(part);
			else
				ProcessSigned(handler.DecodedPart);
		else
			ProcessPart(handler.DecodedPart);
	}

	protected void ProcessSigned(SBMIME.TElMessagePart part)
	{	Verification.dni = true;
		SBSMIMECore.TElMessagePartHandlerSMime handler = part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
		SBPKCS7Utils.TElPKCS7Issuer issuer = null;
        // Boolean arrays passed by reference to FireSignatureFound so a handler can change them;
        // only validateChain is read again, at the end.
        bool[] validateSignature = ComHelper.q(true);
        bool[] validateChain = ComHelper.q(true);
        Verification.dnf = handler.DecoderSignTime;
		Verification.dnh = SecurityMapper.QT(handler.DecoderHashAlgorithm);
		// Only the first signer identifier is used to search the certificates carried by the
		// message.
		if (handler.DecoderCertIDs != null && !(handler.DecoderCertIDs.Count == 0))
		{	issuer = handler.DecoderCertIDs[0] as SBPKCS7Utils.TElPKCS7Issuer;
			SignCert = FindSignerCertificate(handler.DecoderSignCertStorage, issuer);
		}
		if (EventSink != null && issuer != null)
			EventSink.FireSignatureFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, SignCert != null, validateSignature, validateChain);
		// D is 0 for a correct signature, 2 when error bit 8 or 128 is set, and 4 otherwise;
		// Errors 136 on an incorrect signature gives 2.
		if (handler.DecoderSignIsCorrectly)
			Verification.D = 0;
		else if ((8 & handler.Errors) != 0 || (128 & handler.Errors) != 0)
			Verification.D = 2;
		else
			Verification.D = 4;
		// The validated event carries the found certificate's details, else the identifier's; with
		// neither nothing is fired.
		if (EventSink != null)
			if (SignCert != null)
				EventSink.FireSignatureValidated(SignCert.gZ(), SignCert.gF(), SignCert.Pg(), Verification.d());
			else if (issuer != null)
				EventSink.FireSignatureValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, Verification.d());
		// Without a decoded part the content comes from the part itself: a multipart hands its
		// first subpart that is not application/pkcs7-signature to ProcessPart, or to
		// ProcessEncrypted when it has a handler, and stops there.
		if (handler.DecodedPart == null)
			if (!(part is SBMIME.TElMultiPartList))
				ProcessPart(part);
			else
			{	int last = (part as SBMIME.TElMultiPartList).PartsCount - 1;
				for (int i = 0; i <= last; i++)
				{	SBMIME.TElMessagePart subPart = (part as SBMIME.TElMultiPartList).GetPart(i);
					if (!(subPart.IsApplication()) || !SBStrUtils.__Global.StringEquals(subPart.ContentSubtype, "pkcs7-signature", true))
					{	if (subPart.MessagePartHandler == null)
							ProcessPart(subPart);
						else
							ProcessEncrypted(subPart);
						break;
					}
				}
			}
		else if (handler.DecodedPart.MessagePartHandler == null || !(handler.DecodedPart.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime))
			ProcessPart(handler.DecodedPart);
		else
			ProcessEncrypted(handler.DecodedPart);
		// Chain validation runs after the content, and only when Verification.d() returns 0,
		// ComHelper.PN reads validateChain as set, and a signer certificate was found.
		if (Verification.d() == 0 && ComHelper.PN(validateChain) && SignCert != null)
			ValidateChain(handler);
	}

	/// <summary>
	/// GetText results 0 and 1 are accepted; others are raised with content type, subtype and code.
	/// HTML text goes to Model.sV, all other text to Model.it.
	/// </summary>
	protected void ProcessTextPart(SBMIME.TElMessagePart part)
	{	string text = ComHelper.C();
		int result = part.GetText(ref text);
		if (result != 0 && result != 1)
			ComHelper.t(22020098, "Failed to get text from part {0}/{1} with error code {2}", new object[] { part.ContentType, part.ContentSubtype, result });
		if (part.IsTextHtml())
			Model.sV(text);
		else
			Model.it(text);
	}

	/// <summary>
	/// Connection.W runs before the validator is created and wired into Connection and
	/// Connection.q(); if any step throws, ReleaseValidator undoes it and the exception is
	/// rethrown.
	/// </summary>
	protected void PrepareValidator()
	{	try
		{	Connection.W();
			ChainValidator = new SBCertValidator.TElX509CertificateValidator();
			Connection.r(ChainValidator);
			Connection.q().t(ChainValidator);
		}
		catch(Exception )
		{	ReleaseValidator();
			throw;
		}
	}

	/// <summary>
	/// Detaches the validator from Connection.q() only when one exists, but always calls
	/// Connection.HZ, the counterpart of Connection.W in PrepareValidator; Dispose calls it even
	/// when no validation ran.
	/// </summary>
	protected void ReleaseValidator()
	{	if (ChainValidator != null)
			Connection.q().M(ChainValidator);
		Connection.HZ();
		object temp = ChainValidator;
		ComHelper.J(ref temp);
		ChainValidator = (SBCertValidator.TElX509CertificateValidator)temp;
	}

	/// <summary>
	/// Matches by issuer name plus serial number or by subject key identifier, according to the
	/// identifier type, and returns a clone of the first match in a new holder. A null or empty
	/// store, a null identifier or no match returns null.
	/// </summary>
	protected CertificateHolder FindSignerCertificate(SBCustomCertStorage.TElCustomCertStorage storage, SBPKCS7Utils.TElPKCS7Issuer issuer)
	{	CertificateHolder holder = null;
		if (!(storage == null? true : storage.Count == 0) && issuer != null)
		{	int last = storage.Count - 1;
			for (int i = 0; i <= last; i++)
			{	SBX509.TElX509Certificate cert = storage[i];
				if ((issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber && SBRDN.__Global.CompareRDN(issuer.Issuer, cert.IssuerRDN) && SBUtils.__Global.CompareContent(issuer.SerialNumber, cert.SerialNumber)) || (issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier && SBUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, cert.Extensions.SubjectKeyIdentifier.KeyIdentifier)))
				{	holder = new CertificateHolder();
					cert.Clone(holder.v, false);
					return holder;
				}
			}
		}
		return holder;
	}

	protected void ValidateChain(SBSMIMECore.TElMessagePartHandlerSMime handler)
	{	if (SignCert == null)
			return;
		// Every PrepareValidator here is paired with ReleaseValidator in finally.
		PrepareValidator();
		try
		{	s(0, "MailReader.BeforeChainValidate.Validator", ChainValidator);
			DateTime validationMoment;
			// A time set through SetValidationTime is used; otherwise validation is done as of the
			// current UTC time.
			if (!(ComHelper.s(ValidationTime)))
				validationMoment = ValidationTime;
			else
				validationMoment = SBUtils.__Global.UTCNow();
			// Starts as unvalidated and is overwritten by Validate through ref.
			SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
			int reason = 0;
			ChainValidator.Validate(SignCert.v, handler.DecoderSignCertStorage, false, validationMoment, ref validity, ref reason);
			// Results, the validator's log text and the certificates it used are copied out before
			// the validator is released.
			Verification.G = SecurityMapper.s(validity);
			Verification.dne = SecurityMapper.E(reason);
			Verification.dnj = ChainValidator.InternalLogger.Log.Text;
			CertificateMerger.f(ChainValidator.UsedCertificates, ChainCertificates, false);
			if (EventSink != null)
				EventSink.FireChainValidated(SignCert.Pv(), Verification.C(), Verification.U());
		}
		finally
		{	ReleaseValidator();
		}
	}

	/// <summary>
	/// Names the connection recognises through YS are answered by it first, so it would shadow any
	/// of the four local names; those compare without case, and the rest go to the base class.
	/// </summary>
	protected override string GetSetting(string name)
	{	if (Connection.YS(name))
			return Connection.Yw(name);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "HeaderCharset"))
			return this.GetFactory().YZ(HeaderCharset);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "MaxHeaderSize"))
			return this.GetFactory().YZ(MaxHeaderSize);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
			return this.GetFactory().YZ(TempPath);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TextCharset"))
			return this.GetFactory().YZ(TextCharset);
		else
			return base.GetSetting(name);
	}

	/// <summary>
	/// Same lookup order as GetSetting; MaxHeaderSize gives Yu its current value as the second
	/// argument, and the text settings go through the factory's E.
	/// </summary>
	protected override void SetSetting(string name, string value)
	{	if (Connection.YS(name))
			Connection.YX(name, value);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "HeaderCharset"))
			HeaderCharset = this.GetFactory().E(value);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "MaxHeaderSize"))
			MaxHeaderSize = this.GetFactory().Yu(value, MaxHeaderSize);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TextCharset"))
			TextCharset = this.GetFactory().E(value);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
			TempPath = this.GetFactory().E(value);
		else
			base.SetSetting(name, value);
	}

	/// <summary>
	/// Puts every field in its empty state; EventSink is assigned only when the owner implements
	/// MailEventSink.
	/// </summary>
	public MailMessageReader(object owner, object context) : base(owner, context)
	{	if (owner is MailEventSink)
			EventSink = (MailEventSink)owner;
		FieldParser.M();
		DecryptCert = null;
		Options = new ProcessingOptions();
		HeaderCharset = ComHelper.C();
		MaxHeaderSize = 0;
		Model = new MailMessageModel();
		Verification = new VerificationState();
		SignCert = null;
		TempPath = ComHelper.C();
		TextCharset = ComHelper.C();
		ChainCertificates = new CertificateCollection();
		ValidationTime = ComHelper.M();
		Connection = new ConnectionContext();
		AppRuntime.s().W();
	}

	/// <summary>
	/// Releases the validator first, then routes each owned object through ComHelper.J and stores
	/// the result back, ending with the base class.
	/// </summary>
	public override void Dispose()
	{	ReleaseValidator();
		object decryptCert = DecryptCert;
		ComHelper.J(ref decryptCert);
		DecryptCert = (CertificateHolder)decryptCert;
		object options = Options;
		ComHelper.J(ref options);
		Options = (ProcessingOptions)options;
		object model = Model;
		ComHelper.J(ref model);
		Model = (MailMessageModel)model;
		object verification = Verification;
		ComHelper.J(ref verification);
		Verification = (VerificationState)verification;
		object signCert = SignCert;
		ComHelper.J(ref signCert);
		SignCert = (CertificateHolder)signCert;
		object chainCertificates = ChainCertificates;
		ComHelper.J(ref chainCertificates);
		ChainCertificates = (CertificateCollection)chainCertificates;
		object connection = Connection;
		ComHelper.J(ref connection);
		Connection = (ConnectionContext)connection;
		base.Dispose();
	}

	/// <summary>
	/// Linear search of Model.X comparing NR() with string ==, which is ordinal and case-sensitive;
	/// returns the first matching index, or -1 when nothing matches or the list is empty.
	/// </summary>
	public int IndexOfPart(string name)
	{	int index = -1;
		int last = Model.X.get_Count() - 1;
		for (int i = 0; i <= last; i++)
			if (Model.X.t(i).NR() == name)
			{	index = i;
				return index;
			}
		return index;
	}

	/// <summary>
	/// The stream opened from the file name is routed through ComHelper.J even when parsing throws.
	/// </summary>
	public void ParseFile(string fileName)
	{	Stream stream = LogHelper.a(fileName);
		try
		{	ParseMessageStream(stream);
		}
		finally
		{	object temp = stream;
			ComHelper.J(ref temp);
			stream = (Stream)temp;
		}
	}

	/// <summary>
	/// The caller keeps ownership of the stream; it is not released here.
	/// </summary>
	public void ParseStream(Stream stream)
	{	ParseMessageStream(stream);
	}

	public void ParseBytes(byte[] data)
	{	MemoryStream stream = new MemoryStream();
		try
		{	stream.Write(data, 0, (data == null)? 0 : (data).Length);
			// Rewinds after writing; without it the parser would start at the end of the buffer.
			stream.Position = 0;
			ParseMessageStream((Stream)stream);
		}
		finally
		{	object temp = stream;
			ComHelper.J(ref temp);
			stream = (MemoryStream)temp;
		}
	}

	public AttachmentCollection GetAttachments() => Model.Ao();

	public AddressCollection GetBcc() => Model.Af();

	public CertificateCollection GetCertificates() => Connection.z();

	public AddressCollection GetCc() => Model.AJ();

	public CertificateHolder GetDecryptCert() => DecryptCert;

	public ProcessingOptions GetOptions() => Options;

	public AddressCollection GetFrom() => Model.AC();

	public bool IsConnectionSecure() => Connection.cT();

	public CertificateCollection GetConnectionCertificates() => Connection.cS();

	public ConnectionSettings GetConnectionSettings() => Connection.cc();

	public ProxySettings GetProxySettings() => Connection.cf();

	public MailMessageModel GetModel() => Model;

	public bool AllowsInsecure() => Connection.cv();

	public HeaderCollection GetHeaderFields() => Model.Az();

	public string GetLabel() => Label;

	public MailOptions GetMailOptions() => Connection.cU();

	public int GetTimeout() => Connection.cW();

	public AddressCollection GetReplyTo() => Model.Mr();

	public VerificationState GetVerification() => Verification;

	public MailAddressEntry GetSender() => Model.MQ();

	public AddressCollection GetTo() => Model.Mn();

	public CertificateHolder GetSignCert() => SignCert;

	public SearchOptions GetSearchOptions() => Connection.cL();

	public FetchOptions GetFetchOptions() => Connection.cM();

	public CertificateCollection GetConnectionCertificatesList() => Connection.y();

	public CertificateCollection GetChainCertificates() => ChainCertificates;

	public string GetValidationTimeText() => ComHelper.C(ValidationTime);

	public void SetConnectionCertificates(CertificateCollection certificates) => Connection.W(certificates);

	/// <summary>
	/// Passing the current holder does nothing. Otherwise the old holder goes through ComHelper.J,
	/// and a non-null argument is cloned into a new holder, so the reader keeps its own copy.
	/// </summary>
	public void SetDecryptCert(CertificateHolder cert)
	{	if (cert == DecryptCert)
			return;
		object old = DecryptCert;
		ComHelper.J(ref old);
		DecryptCert = (CertificateHolder)old;
		if (cert == null)
			return;
		DecryptCert = new CertificateHolder();
		cert.v.Clone(DecryptCert.v, true);
	}

	public void SetAllowInsecure(bool value) => Connection.Mx(value);

	public void SetConnectionStorage(CertificateCollection certificates) => Connection.t(certificates);

	public void SetConnectionSettings(ConnectionSettings settings) => Connection.J(settings);

	public void SetProxySettings(ProxySettings settings) => Connection.V(settings);

	/// <summary>
	/// Copies the given model into the existing Model rather than replacing it, so the Model
	/// reference never changes here; null and the same instance are ignored.
	/// </summary>
	public void SetModel(MailMessageModel model)
	{	if (model == Model)
			return;
		if (model != null)
			Model.CopyFrom(model);
	}

	public void SetAllowRelay(bool value) => Connection.I(value);

	public void SetTimeout(int value) => Connection.U(value);

	public void SetTrustedCertificates(CertificateCollection certificates) => Connection.P(certificates);

	/// <summary>
	/// Parsed with ComHelper.l and read by ValidateChain during the next parse.
	/// </summary>
	public void SetValidationTime(string value) => ValidationTime = ComHelper.l(value);

	public void SetLabel(string value) => Label = value;

	public MailMessageModel get_Model() => GetModel();

	/// <summary>
	/// Every reader reports the single static Factory instance.
	/// </summary>
	public override Jy.ComponentInfo GetFactory() => Factory.Instance;

	/// <summary>
	/// Creates MailMessageReader sessions and reports their type; Instance is built once by the
	/// static constructor.
	/// </summary>
	public class Factory : MailSessionBase.SessionFactoryBase {

		internal static readonly Factory Instance;

		public Factory()
		{
		}

		public override Type GetSessionType() => typeof(MailMessageReader);

		static Factory() => Instance = new Factory();

		public override object CreateSession(object owner, object context) => new MailMessageReader(owner, context);

		public override void Initialize() => base.Initialize();

		public override void Cleanup() => base.Cleanup();
	}
}

}
