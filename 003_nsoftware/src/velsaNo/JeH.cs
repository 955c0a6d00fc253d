using System;
using System.IO;

using SBCustomCertStorage;
using SBMIME;
using SBPKCS7Utils;
using SBSMIMECore;

namespace velsaNo {
	/// <summary>
	///  The MailReader class parses a mime message.
	/// </summary>
	public class JeH : za {
		/// <summary>
		///  The MailReader class parses a mime message.
		/// </summary>
		public JeH(Object owner, Object state) : base(owner, state) {
			if (owner is IMailReaderEvents)
				component = (IMailReaderEvents)owner;
			JTa.uN();
			decryptionCertificate = null;
			signingCertificate = null;
			security = new JfJ();
			decryptionInfo = new Jfe();
			message = new JdX();
			securityInfo = new Jed();
			usedCertificates = new JJN();
			ResetAll();
			Jfd.e().X();
		}
		
		// Destructor
		public override void xC() {
			ReleaseValidator();
			Object obj = decryptionCertificate;
			aT.j(ref obj);
			decryptionCertificate = (JJP)obj;
			obj = decryptionInfo;
			aT.j(ref obj);
			decryptionInfo = (Jfe)obj;
			obj = message;
			aT.j(ref obj);
			message = (JdX)obj;
			obj = securityInfo;
			aT.j(ref obj);
			securityInfo = (Jed)obj;
			obj = signingCertificate;
			aT.j(ref obj);
			signingCertificate = (JJP)obj;
			obj = usedCertificates;
			aT.j(ref obj);
			usedCertificates = (JJN)obj;
			obj = security;
			aT.j(ref obj);
			security = (JfJ)obj;
			base.xC();
		}
		
		/// <summary>
		///  Finds a specific attachment and returns its index.
		/// </summary>
		/// <param name="name"> The name of the attachment to be found. </param>
		/// <returns> The attachment's index or -1 if there is no attachment with a specified name. </returns>
		public int ll(string name) {
			int count = message.c.get_Count();
			for (int n = 0; n < count; n++) {
				if (message.c.kJ(n).FA() == name)
					return n;
			}
			return -1;
		}

		/// <summary>
		///  Parses an EML file.
		/// </summary>
		/// <param name="fileName"> A string containing the path to the EML file to be processed. </param>
		public void le(string fileName) {
			Stream stream = zq.f(fileName);
			try {
				ParseStream(stream);
			} finally {
				Object obj = stream;
				aT.j(ref obj);
				stream = (Stream)obj;
			}
		}

		/// <summary>
		///  Parses a mail message presented as a stream object.
		/// </summary>
		/// <param name="stream"> The stream to be processed. </param>
		public void lk(Stream stream) {
			ParseStream(stream);
		}

		/// <summary>
		///  Parses a mail message presented as an array of bytes.
		/// </summary>
		/// <param name="data"> The array of bytes to be processed. </param>
		public void lo(byte[] data) {
			MemoryStream stream = new MemoryStream();
			try {
				// A null array is treated as an empty message of length 0.
				int length = data != null ? data.Length : 0;
				stream.Write(data, 0, length);
				// The stream is rewound because the write above leaves the position at the end of
				// the data.
				stream.Position = 0;
				ParseStream(stream);
			} finally {
				Object obj = stream;
				aT.j(ref obj);
				stream = (MemoryStream)obj;
			}
		}

		/// <summary>
		///  Returns a collection of the message's attachments.
		/// </summary>
		public Jdo X() {
			return message.ui();
		}

		/// <summary>
		///  Specifies the received BCC recipients.
		/// </summary>
		public Jdl f() {
			return message.uB();
		}

		public JJN e() {
			return security.M();
		}

		/// <summary>
		///  Specifies the received CC recipients.
		/// </summary>
		public Jdl j() {
			return message.uZ();
		}

		/// <summary>
		///  The decryption certificate used to decrypt an encrypted message.
		/// </summary>
		public JJP D() {
			return decryptionCertificate;
		}

		public Jfe v() {
			return decryptionInfo;
		}

		/// <summary>
		///  Specifies the received "From:" recipients.
		/// </summary>
		public Jdl w() {
			return message.ru();
		}

		public bool z() {
			return security.kf();
		}

		/// <summary>
		///  The end-user certificates which have been used to sign the message.
		/// </summary>
		public JJN Ky() {
			return security.c();
		}

		/// <summary>
		///  The certificate chains with CA certificates which have been used to validate a message signature.
		/// </summary>
		public JJc KK() {
			return security.L();
		}

		/// <summary>
		///  The reasons for the found certificate chains.
		/// </summary>
		public JJq KB() {
			return security.X();
		}

		/// <summary>
		///  Returns all attachments inside the message.
		/// </summary>
		public JdX KL() {
			return message;
		}

		/// <summary>
		///  Indicates that MailReader should accept expired certificates.
		/// </summary>
		public bool KO() {
			return security.v();
		}

		/// <summary>
		///  The collection of custom mail headers.
		/// </summary>
		public zo Ki() {
			return message.rg();
		}

		/// <summary>
		///  Provides an access to the certificate cache option.
		/// </summary>
		public XM Ka() {
			return security.ks();
		}

		/// <summary>
		///  Specifies the type of the certificates to be decrypted. Defines which certificate chain should be built for the encryption certificate
		/// </summary>
		public int Kc() {
			return security.h();
		}

		/// <summary>
		///  Specifies the received Reply-To recipients.
		/// </summary>
		public Jdl KX() {
			return message.rd();
		}

		/// <summary>
		///  Additional information on the parts of the message
		/// </summary>
		public Jed KS() {
			return securityInfo;
		}

		/// <summary>
		///  Specifies the received sender.
		/// </summary>
		public JdY Kf() {
			return message.rp();
		}

		/// <summary>
		///  Specifies the received "To:" recipients.
		/// </summary>
		public Jdl Km() {
			return message.rW();
		}

		/// <summary>
		///  The certificate which has been used as a sender in a digital signature.
		/// </summary>
		public JJP Ke() {
			return signingCertificate;
		}

		/// <summary>
		///  Provides an access to the mail message verification mechanism status.
		/// </summary>
		public Xq KN() {
			return security.ke();
		}

		/// <summary>
		///  Provides an access to the mail message verification mechanism status.
		/// </summary>
		public Xa Kj() {
			return security.ki();
		}

		/// <summary>
		///  The intermediate CA certificates to be used during chain building.
		/// </summary>
		public JJN KD() {
			return security.j();
		}

		/// <summary>
		///  The intermediate CA certificates from the found chains.
		/// 
		///  </summary>
		public JJN KT() {
			return usedCertificates;
		}

		/// <summary>
		///  The moment of time for which the certificate validity checks would be performed. Should be presented as local time.
		/// 
		///  </summary>
		public string KQ() {
			return aT.U(validationMoment);
		}

		/// <summary>
		///  The intermediate CA certificates to be used during chain building.
		/// </summary>
		public void lI(JJN certificates) {
			security.s(certificates);
		}

		/// <summary>
		///  The decryption certificate used to decrypt an encrypted message.
		/// </summary>
		public void lj(JJP certificate) {
			// Passing the same instance again does nothing. Without this check, the certificate
			// would be released and then cloned from freed data.
			if ((Object)certificate == (Object)decryptionCertificate)
				return;
			Object obj = decryptionCertificate;
			aT.j(ref obj);
			decryptionCertificate = (JJP)obj;
			if (certificate == null)
				return;
			// The reader stores its own clone of the certificate, so the caller keeps ownership of
			// the object it passed in. Passing null simply clears the stored certificate.
			decryptionCertificate = new JJP();
			certificate.sT().Clone(decryptionCertificate.sT(), true);
		}

		/// <summary>
		///  Indicates that MailReader should accept expired certificates.
		/// </summary>
		public void lS(bool value) {
			security.UU(value);
		}

		/// <summary>
		///  The end-user certificates which have been used to sign the message.
		/// </summary>
		public void lq(JJN certificates) {
			security.R(certificates);
		}

		/// <summary>
		///  The certificate chains with CA certificates which have been used to validate a message signature.
		/// </summary>
		public void ld(JJc chains) {
			security.Y(chains);
		}

		/// <summary>
		///  The reasons for the found certificate chains.
		/// </summary>
		public void ly(JJq reasons) {
			security.o(reasons);
		}

		/// <summary>
		///  Returns all attachments inside the message.
		/// </summary>
		public void lC(JdX value) {
			if ((Object)value == (Object)message)
				return;
			if (zq.ka(value))
				message.ES((aw)value);
		}

		/// <summary>
		///  Indicates that MailReader should accept expired certificates.
		/// </summary>
		public void lN(bool value) {
			security.UJ(value);
		}

		/// <summary>
		///  Specifies the type of the certificates to be decrypted. Defines which certificate chain should be built for the encryption certificate
		/// </summary>
		public void lh(int value) {
			security.z(value);
		}

		public void lV(JJN certificates) {
			security.P(certificates);
		}

		/// <summary>
		///  The moment of time for which the certificate validity checks would be performed. Should be presented as local time.
		/// 
		///  </summary>
		public void lM(string value) {
			validationMoment = aT.e(value);
		}

		public string Kr() {
			return storedPath;
		}

		public void lu(string value) {
			storedPath = value;
		}

		protected IMailReaderEvents component;
		protected JfJ security;
		protected JJP decryptionCertificate;
		protected Jfe decryptionInfo;
		protected string headerCharset;
		protected int maxHeaderSize;
		protected JdX message;
		protected Jed securityInfo;
		protected JJP signingCertificate;
		protected string tempPath;
		protected string textCharset;
		protected JJN usedCertificates;
		protected DateTime validationMoment;

		/// <summary>
		/// A full reset also drops the decryption certificate and the security settings, unlike
		/// ResetMessage.
		/// </summary>
		private void ResetAll() {
			lj(null);
			security.f();
			decryptionInfo.I();
			message.kZ();
			securityInfo.L();
			usedCertificates.Clear();
			Object obj = signingCertificate;
			aT.j(ref obj);
			signingCertificate = (JJP)obj;
		}

		protected void ResetMessage() {
			message.kZ();
			securityInfo.L();
			usedCertificates.Clear();
			Object obj = signingCertificate;
			aT.j(ref obj);
			signingCertificate = (JJP)obj;
		}

		protected void ProcessAlternative(TElMultiPartList list) {
			int count = list.PartsCount;
			for (int n = 0; n < count; n++) {
				TElMessagePart part = list.GetPart(n);
				// Only the first plain-text body and the first HTML body are kept. Any later text
				// part, like any inline text part marked as an attachment, is stored as an
				// attachment instead.
				if (part.IsTextPlain() && !part.IsAttachment() && aT.a(message.rm()))
					ProcessText(part);
				else if (part.IsTextHtml() && !part.IsAttachment() && aT.a(message.rr()))
					ProcessText(part);
				else if (part.IsMultipart())
					ProcessMultipart(part as TElMultiPartList);
				else
					ProcessAttachment(part);
			}
		}

		protected void ProcessAttachment(TElMessagePart part) {
			JdG attachment = new JdG();
			try {
				attachment.kg(part.ContentType);
				attachment.ky(part.ContentSubtype);
				attachment.kH(part.ContentDescription);
				attachment.kS(part.ContentID);
				// -1 marks the size as unknown. If the Content-Disposition header gives no size,
				// the length of the decoded data is used instead.
				attachment.kl(-1L);
				TElMessageHeaderField field = part["Content-Disposition"];
				if (field != null) {
					attachment.kd(field.GetParamValue("filename"));
					attachment.km(JTa.kW(field.GetParamValue("creation-date")));
					attachment.kp(JTa.kW(field.GetParamValue("modification-date")));
					attachment.kQ(JTa.kW(field.GetParamValue("read-date")));
					attachment.kl(aT.xx(field.GetParamValue("size"), -1L));
				}
				// When Content-Disposition carries no filename, the Content-Type "name" parameter
				// is used as a fallback.
				if (aT.a(attachment.FR())) {
					field = part["Content-Type"];
					if (field != null)
						attachment.kd(field.GetParamValue("name"));
				}
				attachment.kT(aT.qd(part.Data));
				if (attachment.Fs() == -1L) {
					byte[] data = attachment.Fg();
					attachment.kl(data != null ? data.Length : 0);
				}
			} catch (Exception) {
				Object obj = attachment;
				aT.j(ref obj);
				attachment = (JdG)obj;
				throw;
			}
			message.ui().h(attachment);
		}

		protected void ProcessPart(TElMessagePart part) {
			if (part.IsAttachment())
				ProcessAttachment(part);
			else if (part.IsText())
				ProcessText(part);
			else if (part.IsMultipart())
				ProcessMultipart(part as TElMultiPartList);
			else
				ProcessAttachment(part);
		}

		protected void ParseStream(Stream stream) {
			// Only the per-message state is cleared here. The decryption certificate and the
			// security settings persist, so one configured reader can parse several messages in a
			// row.
			ResetMessage();
			// The message object is released in the finally block below, so every part handled
			// during processing must be copied into this reader before ParseStream returns.
			TElMessage mail = new TElMessage(aT.e());
			try {
				// An empty configured charset falls back to "utf-8". The flag passed alongside
				// tells the parser whether the charset was set explicitly.
				bool useHeaderCharset = !aT.a(headerCharset);
				string headerCs = useHeaderCharset ? headerCharset : "utf-8";
				bool useTextCharset = !aT.a(textCharset);
				string textCs = useTextCharset ? textCharset : "utf-8";
				// A value of zero means that no limit is configured, so the parser keeps its own
				// default header size limit.
				if (maxHeaderSize != 0)
					mail.MaxHeaderSize = maxHeaderSize;
				short options = 2;
				int result = 0;
				try {
					// Result codes 0, 1 and 9 are accepted as a usable parse; any other nonzero
					// code is raised as error 22020098. The headers are still read afterwards even
					// when the parse returned 1 or 9.
					result = mail.ParseMessage(stream, headerCs, textCs, options, useHeaderCharset, useTextCharset, true);
					U(0, "MailReader.Parsed.Message", (object)mail);
				} catch (Exception ex) {
					zq.f(ex, 22020098, "Failed to parse the mail message");
				}
				if (result != 0 && result != 1 && result != 9)
					aT.T(22020098, "Failed to parse a message with error code {0}", new object[]{result});
				ReadHeaders(mail);
				if (mail.MainPart == null)
					return;
				// A top-level S/MIME handler sends the message through decryption or signature
				// checks first. Any other message is walked as plain MIME parts.
				if (mail.MainPart.MessagePartHandler is TElMessagePartHandlerSMime)
					ProcessSecuredPart(mail.MainPart);
				else
					ProcessPart(mail.MainPart);
			} finally {
				validationMoment = aT.a();
				Object obj = mail;
				aT.j(ref obj);
				mail = (TElMessage)obj;
			}
		}

		protected void ReadHeaders(TElMessage mail) {
			// Only the first Sender address is kept. The temporary object is released after the
			// call, so uZ must keep its own copy of the address.
			if (mail.Sender != null && mail.Sender.Count != 0) {
				TElMailAddress address = mail.Sender.GetAddress(0);
				if (address != null) {
					JdY sender = new JdY(address.Alias, address.Address);
					message.uZ(sender);
					Object obj = sender;
					aT.j(ref obj);
					sender = (JdY)obj;
				}
			}
			ReadAddresses(mail.From, message.ru());
			ReadAddresses(mail.To_, message.rW());
			ReadAddresses(mail.CC, message.uZ());
			ReadAddresses(mail.BCC, message.uB());
			ReadAddresses(mail.ReplyTo, message.rd());
			message.uV(mail.Comments);
			DateTime date = aT.a();
			if (mail.GetDate(ref date))
				message.uC(aT.U(date));
			if (mail.RequestDeliveryReceipt)
				message.ug(true);
			message.uT(mail.MessageID);
			message.ud(mail.InReplyTo);
			message.uS(mail.Keywords);
			message.fds = mail.get_HeaderFieldValues("X-Mailer");
			message.uQ(JTa.ks(mail.Priority));
			if (mail.RequestReadReceipt)
				message.ul(true);
			message.uF(mail.References);
			message.uB(mail.ReturnPath);
			message.rE(mail.Subject);
			if (mail.MainPart == null)
				return;
			// Address-list header fields and ordinary header fields are gathered into the custom
			// header collection. Names that JTa.ki accepts are skipped there.
			int count = mail.MainPart.Header.MailAddressListCount;
			for (int n = 0; n < count; n++) {
				TElMailAddressList list = mail.MainPart.Header.GetMailAddressList(n);
				if (!JTa.ki(list.FieldName)) {
					zG header = new zG(list.FieldName, list.FieldBody);
					message.rg().h(header);
				}
			}
			count = mail.MainPart.Header.FieldsCount;
			for (int n = 0; n < count; n++) {
				TElMessageHeaderField field = mail.MainPart.Header.GetField(n);
				if (!JTa.ki(field.Name)) {
					zG header = new zG(field.Name, field.Body);
					message.rg().h(header);
				}
			}
		}

		protected void ReadAddresses(TElMailAddressList list, Jdl target) {
			if (list == null || list.Count == 0 || target == null)
				return;
			int count = list.Count;
			for (int n = 0; n < count; n++) {
				TElMailAddress address = list.GetAddress(n);
				if (address != null) {
					JdY entry = new JdY(address.Alias, address.Address);
					target.h(entry);
				}
			}
			// Members of address groups are added after the ungrouped addresses, and each one is
			// tagged with its group name.
			int groupCount = list.GroupsCount;
			for (int n = 0; n < groupCount; n++) {
				TElMailAddressGroup group = list.GetGroup(n);
				int addressCount = group.AddressesCount;
				for (int k = 0; k < addressCount; k++) {
					TElMailAddress address = group[k];
					if (address != null) {
						JdY entry = new JdY(address.Alias, address.Address);
						entry.f(group.Name);
						target.h(entry);
					}
				}
			}
		}

		protected void ProcessMixed(TElMultiPartList list) {
			int count = list.PartsCount;
			for (int n = 0; n < count; n++) {
				TElMessagePart part = list.GetPart(n);
				if (part.IsTextPlain() && !part.IsAttachment() && aT.a(message.rm()))
					ProcessText(part);
				else if (part.IsTextHtml() && !part.IsAttachment() && aT.a(message.rr()))
					ProcessText(part);
				else if (part.IsMultipart())
					ProcessMultipart(part as TElMultiPartList);
				else
					ProcessAttachment(part);
			}
		}

		protected void ProcessMultipart(TElMultiPartList list) {
			string subtype = list.ContentSubtype;
			if (SBStrUtils.__Global.StringEquals(subtype, "related", true))
				ProcessRelated(list);
			else if (SBStrUtils.__Global.StringEquals(subtype, "alternative", true))
				ProcessAlternative(list);
			else
				ProcessMixed(list);
		}

		protected void ProcessRelated(TElMultiPartList list) {
			int count = list.PartsCount;
			for (int n = 0; n < count; n++) {
				TElMessagePart part = list.GetPart(n);
				if (part.IsTextPlain() && !part.IsAttachment() && aT.a(message.rm()))
					ProcessText(part);
				else if (part.IsTextHtml() && !part.IsAttachment() && aT.a(message.rr()))
					ProcessText(part);
				else if (part.IsMultipart())
					ProcessMultipart(part as TElMultiPartList);
				else
					ProcessAttachment(part);
			}
		}

		protected void ProcessSecuredPart(TElMessagePart part) {
			if (!(part.MessagePartHandler is TElMessagePartHandlerSMime)) {
				ProcessPart(part);
				return;
			}
			TElMessagePartHandlerSMime handler = part.MessagePartHandler as TElMessagePartHandlerSMime;
			if (handler.DecoderIsCrypted())
				ProcessEncrypted(part);
			else if (handler.DecoderIsSigned())
				ProcessSigned(part);
			else
				ProcessPart(part);
		}

		protected void ProcessEncrypted(TElMessagePart part) {
			securityInfo.feq = true;
			TElMessagePartHandlerSMime handler = part.MessagePartHandler as TElMessagePartHandlerSMime;
			// When the handler reports an error, the part has not been decoded yet. Result code
			// 8194 is the only error that is retried with a certificate. Any other code is raised
			// at once.
			if (handler.IsError) {
				if (handler.ResultCode != 8194)
					aT.Ed(handler.ResultCode, "Failed to decrypt the message");
				// Each recipient ID (issuer DN, serial and key identifier) is offered to the
				// caller through DecryptionInfoNeeded, which gives the caller a chance to supply a
				// certificate via lj before the second decode attempt.
				if (decryptionCertificate == null && component != null && handler.DecoderCertIDs != null) {
					int count = handler.DecoderCertIDs.Count;
					for (int n = 0; n < count; n++) {
						TElPKCS7Issuer issuer = handler.DecoderCertIDs[n] as TElPKCS7Issuer;
						component.FireDecryptionInfoNeeded(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier);
					}
				}
				if (decryptionCertificate == null)
					aT.Ed(22020099, "No decryption certificate found");
				// A temporary store holding just the one certificate is attached for this Decode
				// call only. It is detached and released in finally, whether or not decoding
				// succeeds.
				TElMemoryCertStorage storage = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
				int result;
				try {
					storage.Add(decryptionCertificate.sT(), true);
					handler.CertificatesStorage = storage;
					result = handler.Decode(true);
				} finally {
					handler.CertificatesStorage = null;
					Object obj = storage;
					aT.j(ref obj);
					storage = (TElMemoryCertStorage)obj;
				}
				// If the retry returns 9, a repeated 8194 is reported as "no certificate found".
				// Every other result code is reported as a decryption failure.
				if (result == 9) {
					if (handler.ResultCode == 8194)
						aT.Ed(22020099, "No decryption certificate found");
					aT.Ed(handler.ResultCode, "Failed to decrypt the message");
				}
				securityInfo.fer = JfV.kc(handler.DecoderCryptAlgorithm);
			}
			// Encrypted content may wrap a signature. If the decoded part has no handler of its
			// own, the signature is read from the outer part's handler.
			if (handler.DecoderIsSigned() && handler.DecodedPart != null) {
				if (handler.DecodedPart.MessagePartHandler == null) {
					ProcessSigned(part);
				} else {
					ProcessSigned(handler.DecodedPart);
				}
			} else {
				ProcessPart(handler.DecodedPart);
			}
		}

		protected void ProcessSigned(TElMessagePart part) {
			securityInfo.fes = true;
			TElMessagePartHandlerSMime handler = part.MessagePartHandler as TElMessagePartHandlerSMime;
			TElPKCS7Issuer issuer = null;
			// Both flags start as true. The SignatureFound handler may clear either one, and the
			// flag in validateChain later decides whether ValidateChain runs.
			bool[] validateSignature = aT.qg(true), validateChain = aT.qg(true);
			securityInfo.fep = handler.DecoderSignTime;
			securityInfo.k = JfV.kU(handler.DecoderHashAlgorithm);
			if (handler.DecoderCertIDs != null && handler.DecoderCertIDs.Count != 0) {
				issuer = handler.DecoderCertIDs[0] as TElPKCS7Issuer;
				// The signer is first looked up in the certificates carried inside the signature.
				// Only when it is not found there is the list supplied through lq searched. Only
				// the first signer ID is checked.
				signingCertificate = FindCertificateInStorage(handler.DecoderSignCertStorage, issuer);
				if (signingCertificate == null) {
					signingCertificate = FindKnownCertificate(issuer);
				}
			}
			if (component != null && issuer != null) {
				component.FireSignatureFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, signingCertificate != null, validateSignature, validateChain);
			}
			// If none of these branches matches, P keeps whatever value it already had. Error bits
			// 8 or 128 map to 2, and bit 16 maps to 3.
			if (handler.DecoderSignIsCorrectly)
				securityInfo.P = 0;
			else if ((handler.Errors & 8) != 0 || (handler.Errors & 128) != 0)
				securityInfo.P = 2;
			else if ((handler.Errors & 16) != 0)
				securityInfo.P = 3;
			if (component != null) {
				if (signingCertificate != null) {
					component.FireSignatureValidated(signingCertificate.sL(), signingCertificate.sj(), signingCertificate.sB(), securityInfo.f());
				} else if (issuer != null) {
					component.FireSignatureValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, securityInfo.f());
				}
			}
			// With no decoded part, the signature is detached (multipart/signed). The first
			// sub-part that is not application/pkcs7-signature is treated as the content, and the
			// loop stops there.
			if (handler.DecodedPart == null) {
				if (!(part is TElMultiPartList)) {
					ProcessPart(part);
				} else {
					TElMultiPartList list = part as TElMultiPartList;
					int count = list.PartsCount;
					for (int n = 0; n < count; n++) {
						TElMessagePart subPart = list.GetPart(n);
						if (!subPart.IsApplication() || !SBStrUtils.__Global.StringEquals(subPart.ContentSubtype, "pkcs7-signature", true)) {
							if (subPart.MessagePartHandler == null)
								ProcessPart(subPart);
							else
								ProcessEncrypted(subPart);
							break;
						}
					}
				}
			} else {
				if (handler.DecodedPart.MessagePartHandler == null || !(handler.DecodedPart.MessagePartHandler is TElMessagePartHandlerSMime))
					ProcessPart(handler.DecodedPart);
				else
					ProcessEncrypted(handler.DecodedPart);
			}
			// The chain is validated only after the content has been processed, and only when a
			// signer certificate was found and no event handler switched validation off.
			if (signingCertificate != null && aT.qm(validateChain))
				ValidateChain(handler);
		}

		protected void ProcessText(TElMessagePart part) {
			string text = aT.e();
			int result = part.GetText(ref text);
			// Result codes 0 and 1 from GetText are accepted. Any other code is raised as error
			// 22020098 and names the part's content type.
			if (result != 0 && result != 1)
				aT.T(22020098, "Failed to get text from part {0}/{1} with error code {2}", new object[]{part.ContentType, part.ContentSubtype, result});
			if (part.IsTextHtml())
				message.uN(text);
			else
				message.uW(text);
		}

		/// <summary>
		/// If setup fails partway through, the validator is released before the exception is
		/// rethrown, so it is never left half-registered.
		/// </summary>
		protected void CreateValidator() {
			try {
				security.e();
				validator = new SBCertValidator.TElX509CertificateValidator();
				security.v(validator);
				security.U().kJ(validator);
			} catch (Exception) {
				ReleaseValidator();
				throw;
			}
		}

		protected void ReleaseValidator() {
			if (validator != null)
				security.U().kE(validator);
			security.kr();
			Object obj = validator;
			aT.j(ref obj);
			validator = (SBCertValidator.TElX509CertificateValidator)obj;
		}

		protected JJP FindCertificateInStorage(TElCustomCertStorage storage, TElPKCS7Issuer issuer) {
			JJP result = null;
			if (storage == null || storage.Count == 0 || issuer == null)
				return result;
			int count = storage.Count;
			for (int n = 0; n < count; n++) {
				SBX509.TElX509Certificate certificate = storage[n];
				// A match uses issuer DN plus serial number, or the subject key identifier,
				// depending on the ID type. The result is a clone, so it stays valid after the
				// store is released.
				if ((issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber && SBRDN.__Global.CompareRDN(issuer.Issuer, certificate.IssuerRDN) && SBBufferUtils.__Global.CompareContent(issuer.SerialNumber, certificate.SerialNumber)) || (issuer.IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier && SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier))) {
					result = new JJP();
					certificate.Clone(result.sT(), false);
					return result;
				}
			}
			return result;
		}

		protected JJP FindKnownCertificate(TElPKCS7Issuer issuer) {
			JJP result = null;
			if (issuer == null || security.c().get_Count() == 0)
				return result;
			int count = security.c().get_Count();
			for (int n = 0; n < count; n++) {
				SBX509.TElX509Certificate certificate = security.c().Y(n).sT();
				if ((issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber && SBRDN.__Global.CompareRDN(issuer.Issuer, certificate.IssuerRDN) && SBBufferUtils.__Global.CompareContent(issuer.SerialNumber, certificate.SerialNumber)) || (issuer.IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier && SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier))) {
					result = new JJP();
					certificate.Clone(result.sT(), false);
					return result;
				}
			}
			return result;
		}

		protected void ValidateChain(TElMessagePartHandlerSMime handler) {
			if (signingCertificate == null) return;
			CreateValidator();
			try {
				U(0, "MailReader.BeforeChainValidate.Validator", (object)validator);
				DateTime moment;
				// The validation time is chosen in this order: the configured moment, then the
				// signing time from the signature, then the current UTC time.
				if (!aT.q(validationMoment))
					moment = validationMoment;
				else if (!aT.q(securityInfo.fep))
					moment = securityInfo.fep;
				else
					moment = SBDateUtils.__Global.DateTimeUtcNow();
				SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
				int reason = 0;
				validator.Validate(signingCertificate.sT(), handler.DecoderSignCertStorage, false, moment, ref validity, ref reason);
				securityInfo.O = JfV.X(validity);
				securityInfo.feo = JfV.M(reason);
				securityInfo.s = validator.InternalLogger.Log.Text;
				JfM.s(validator.UsedCertificates, usedCertificates, false);
				if (component != null)
					component.FireChainValidated(signingCertificate.sX(), securityInfo.v(), securityInfo.R());
			} finally {
				// The validator is created for each validation and is always released, even when
				// Validate or an event handler throws.
				ReleaseValidator();
			}
		}

		public JdX Kv() {
			return KL();
		}

		public override aN.sd xT() => sb.L;
		/// <summary>
		/// Configuration string for the MailReader class.
		/// </summary>
		protected override string EQ(string name) {
			if (security.xr(name))
				return security.xO(name);
			else if (aT.EW(name, "HeaderCharset"))
				return xT().xA(headerCharset);
			else if (aT.EW(name, "MaxHeaderSize"))
				return xT().xA(maxHeaderSize);
			else if (aT.EW(name, "TempPath"))
				return xT().xA(tempPath);
			else if (aT.EW(name, "TextCharset"))
				return xT().xA(textCharset);
			else
				return base.EQ(name);
		}
		/// <summary>
		/// Configuration string for the MailReader class.
		/// </summary>
		protected override void S(string name, string value) {
			if (security.xr(name))
				security.EA(name, value);
			else if (aT.EW(name, "HeaderCharset"))
				headerCharset = xT().L(value);
			else if (aT.EW(name, "MaxHeaderSize"))
				maxHeaderSize = xT().K(value);
			else if (aT.EW(name, "TextCharset"))
				textCharset = xT().L(value);
			else if (aT.EW(name, "TempPath"))
				tempPath = xT().L(value);
			else
				base.S(name, value);
		}
		/// <summary>
		/// Resets all internal variables.
		/// </summary>
		protected override void xN() {
			base.xN();
			ResetAll();
		}

		protected string storedPath;
		protected SBCertValidator.TElX509CertificateValidator validator;

		public class sb : za.se {
			public sb() {
			}

			internal readonly static sb L;

			public override Type xH() => typeof(JeH);

			static sb() => L = new sb();

			public override object p(object owner, object state) => new JeH(owner, state);

			public override void xd() => base.xd();

			public override void xS() => base.xS();
		}
	}

	sealed class JeV : TElMailAddress {
		public bool v(string value) {
			string alias = aT.e(), address = aT.e();
			bool parsed = ParseMail(value, ref alias, ref address);
			if (!parsed)
				return parsed;
			fAddress = address;
			fAlias = alias;
			return parsed;
		}
	}

	public class Jer : aP {
		public Jer() {
			items = new System.Collections.ArrayList();
			resource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			capacity = 100;
		}

		public override void xC() {
			R();
			Object obj = items;
			aT.j(ref obj);
			items = (System.Collections.ArrayList)obj;
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref resource);
		}

		/// <summary>
		/// The first free entry is reused before a new one is appended. The whole update runs under
		/// the write lock.
		/// </summary>
		public void a(long key, JdH data) {
			Lock();
			try {
				Jek entry = null;
				int count = items.Count;
				for (int n = 0; n < count; n++) {
					if ((items[n] as Jek).a()) {
						entry = items[n] as Jek;
						break;
					}
				}
				if (entry != null) {
					entry.U(false);
					entry.q(key);
					// When a free entry is reused with null data, the existing data is released
					// and the entry's reference to it is cleared.
					if (data == null) {
						if (entry.I() != null) {
							JdH old = entry.I();
							Object obj = old;
							aT.j(ref obj);
							old = (JdH)obj;
							entry.R((JdH)null);
						}
					} else {
						if (entry.I() == null)
							entry.R(new JdH());
						entry.I().ES(data);
					}
				} else {
					entry = new Jek();
					entry.a(this);
					entry.U(false);
					entry.q(key);
					entry.R(new JdH());
					entry.I().ES(data);
					items.Add(entry);
				}
			} finally {
				Unlock();
			}
		}

		protected void Lock() => resource.WaitToWrite();

		protected void Unlock() => resource.Done();

		/// <summary>
		/// Each entry's data is released before the entry itself, and the list is cleared while the
		/// lock is still held.
		/// </summary>
		public void R() {
			Lock();
			try {
				int count = items.Count;
				for (int n = 0; n < count; n++) {
					Object obj;
					if ((items[n] as Jek).I() != null) {
						JdH data = (items[n] as Jek).I();
						obj = data;
						aT.j(ref obj);
						data = (JdH)obj;
					}
					Jek entry = items[n] as Jek;
					obj = entry;
					aT.j(ref obj);
					entry = (Jek)obj;
				}
				items.Clear();
			} finally {
				Unlock();
			}
		}

		protected System.Collections.ArrayList items;

		protected SBSharedResource.TElSharedResource resource;

		protected int capacity;
	}
}
