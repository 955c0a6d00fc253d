/*
 * Reads a MIME mail message from a file, stream or byte array and turns it into a dHi message, an
 * attachment list and S/MIME security results. ReadMessage clears old results, parses with
 * TElMessage and copies the headers. It then walks the part tree: S/MIME parts go through the
 * decrypt and signature steps, which hand their inner content back to the plain walk of text,
 * multipart and attachment parts. The fields message, securityInfo, signingCertificate and
 * usedCertificates are shared by these steps and hold the output of the last read. Chain
 * validation runs after a signed part's content is processed, with a validator built from
 * chainSettings and released in the same call.
 */
using System;
using SBBufferUtils;
using SBStrUtils;
using SBRDN;
using SBPKCS7Utils;
using SBCustomCertStorage;
using SBX509;
using SBDateUtils;
using SBMIME;
using SBUtils;
using System.IO;
using SBConstants;

#pragma warning disable 219, 162
namespace sbx240K
{
	public class dHK : zw
	{
		/// <summary>
		/// Set only when the owner passed to the constructor is a dHv; every event call checks it
		/// for null, so a reader without one raises no events.
		/// </summary>
		protected dHv eventHandler;
		protected ddp chainSettings;
		/// <summary>
		/// Holds a copy made in Dc, not the caller's object; while it is null, ProcessEncryptedPart
		/// raises DecryptionInfoNeeded events before decoding.
		/// </summary>
		protected ddf decryptionCertificate;
		protected ddJ externalCrypto;
		protected string headerCharset;
		protected int maxHeaderSize;
		protected dHi message;
		protected dHO securityInfo;
		protected ddf signingCertificate;
		protected string tempPath;
		protected string textCharset;
		protected ddH usedCertificates;
		/// <summary>
		/// Set by Dl and reset at the end of every ReadMessage; ValidateChain prefers it over the
		/// signing time and the current time.
		/// </summary>
		protected DateTime validationMoment;
		/// <summary>
		/// Exists only between CreateValidator and ReleaseValidator, both called from
		/// ValidateChain.
		/// </summary>
		protected SBCertValidator.TElX509CertificateValidator validator;
		protected string profile;
		
		/// <summary>
		/// Clears the decryption certificate through Dc(null) and resets chain settings, external
		/// crypto and all read results; used by the constructor and by ve.
		/// </summary>
		private void ResetState()
		{
			Dc((ddf) null);
			chainSettings.gx();
			externalCrypto.J();
			message.d();
			securityInfo.J();
			usedCertificates.Clear();
			object released = signingCertificate;
			Qe.G(ref released);
			signingCertificate = (ddf) released;
		}
		
		/// <summary>
		/// Empties the output of a previous read but keeps configuration such as the decryption
		/// certificate and chain settings; ReadMessage calls it first so results of two reads never
		/// mix.
		/// </summary>
		protected void ClearResults()
		{
			message.d();
			securityInfo.J();
			usedCertificates.Clear();
			object released = signingCertificate;
			Qe.G(ref released);
			signingCertificate = (ddf) released;
		}
		
		/// <summary>
		/// Visits every part in order. A plain or HTML part not marked as an attachment is read as
		/// body text only while Qe.W holds for the stored plain (fm) or HTML (da) text; once it no
		/// longer holds, later parts of that kind fall through to AddAttachment. Nested multiparts
		/// recurse through ProcessMultipart.
		/// </summary>
		protected void ProcessAlternative(TElMultiPartList list)
		{
			dHK self = this;
			// With PartsCount 3, last starts at 2, passes the guard, becomes 3, and the do-while
			// visits indexes 0, 1 and 2; with PartsCount 0 the guard skips the loop.
			int last = list.PartsCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				
				do
				{
					TElMessagePart part = list.GetPart(index);
					if (part.IsTextPlain() && !part.IsAttachment() && Qe.W(message.fm()))
						self.ReadText(part);
					else
						if (part.IsTextHtml() && !part.IsAttachment() && Qe.W(message.da()))
						self.ReadText(part);
					else
						if (part.IsMultipart())
						self.ProcessMultipart(part as TElMultiPartList);
					else
						self.AddAttachment(part);
					
					index++;
				}
				while (!(index == last));
			}
		}
		
		/// <summary>
		/// Builds a dHX from the part's content type, description, ID and Content-Disposition
		/// parameters, and adds it to message.dB() only after every step succeeded. On an exception
		/// the half-built object goes through Qe.G and the exception is rethrown, so the list never
		/// gets a partial entry.
		/// </summary>
		protected void AddAttachment(TElMessagePart part)
		{
			dHX attachment = new dHX();
			try
			{
				attachment.V(part.ContentType);
				attachment.F(part.ContentSubtype);
				attachment.DS(part.ContentDescription);
				attachment.DW(part.ContentID);
				// -1 marks an unknown size; it stays so unless the size parameter or the data
				// length sets it.
				attachment.DG(-1);
				TElMessageHeaderField field = part["Content-Disposition"];
				if (field != null)
				{
					attachment.Di(field.GetParamValue("filename"));
					attachment.A(dnw.nx(field.GetParamValue("creation-date")));
					attachment.DY(dnw.nx(field.GetParamValue("modification-date")));
					attachment.Dh(dnw.nx(field.GetParamValue("read-date")));
					attachment.DG(Qe.Jy(field.GetParamValue("size"), -1L));
				}
				
				// Falls back to the Content-Type name parameter when Qe.W holds for the name taken
				// from Content-Disposition, which includes the case of no disposition header at
				// all.
				if (Qe.W(attachment.pr()))
				{
					field = part["Content-Type"];
					if (field != null)
						attachment.Di(field.GetParamValue("name"));
				}
				
				attachment.DD(Qe.WM(part.Data));
				// Example: with no size parameter the size stays -1, so 2048 data bytes give a
				// size of 2048; null data gives 0.
				if (attachment.pa() == -1)
				{
					byte[] data = attachment.pl();
					attachment.DG((data != null ? data.Length : 0));
				}
			}
			catch (System.Exception)
			{
				object released = attachment;
				Qe.G(ref released);
				attachment = (dHX) released;
				throw;
			}
			
			message.dB().df(attachment);
		}
		
		/// <summary>
		/// The attachment flag is tested first, so a text part marked as an attachment is stored as
		/// an attachment; a part that is neither text nor multipart also ends up as one.
		/// </summary>
		protected void ProcessPart(TElMessagePart part)
		{
			dHK self = this;
			if (part.IsAttachment())
				self.AddAttachment(part);
			else
				if (part.IsText())
				self.ReadText(part);
			else
				if (part.IsMultipart())
				self.ProcessMultipart(part as TElMultiPartList);
			else
				self.AddAttachment(part);
		}
		
		/// <summary>
		/// Shared entry point of DS, Di and DW.
		/// </summary>
		protected void ReadMessage(Stream stream)
		{
			dHK self = this;
			self.ClearResults();
			TElMessage mail = new TElMessage(Qe.G());
			try
			{
				// Each charset falls back to utf-8 when Qe.W holds for the configured value; the
				// two flags tell ParseMessage whether the caller supplied them.
				bool customHeaderCharset = !Qe.W(headerCharset);
				string headerEncoding;
				if (customHeaderCharset) headerEncoding = headerCharset; else headerEncoding = "utf-8";
				bool customTextCharset = !Qe.W(textCharset);
				string textEncoding;
				if (customTextCharset) textEncoding = textCharset; else textEncoding = "utf-8";
				// Zero keeps the parser's own header limit.
				if (maxHeaderSize != 0) mail.MaxHeaderSize = maxHeaderSize;
				int mode = 2;
				int result = 0;
				try
				{
					result = mail.ParseMessage(stream, headerEncoding, textEncoding, (short) mode, customHeaderCharset, customTextCharset, true);
					self.J(0, "MailReader.Parsed.Message", mail);
				}
				catch (System.Exception e)
				{
					// An exception from parsing is passed to zs.l with code 22020098 and a
					// parse-failure message.
					zs.l(e, 22020098, "Failed to parse the mail message");
				}
				
				// Result codes 0, 1 and 9 are accepted; any other code goes to Qe.d with code
				// 22020098.
				if (result != 0 && result != 1 && result != 9)
					Qe.d(22020098, "Failed to parse a message with error code {0}", new object[] {result});
				
				// Headers are copied before the body, so they are filled even when the message has
				// no main part.
				self.ReadHeaders(mail);
				if (mail.MainPart == null)
					return ;
				
				// A main part with an S/MIME handler takes the decrypt and signature path; any
				// other main part takes the plain part walk.
				if (mail.MainPart.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime)
					self.ProcessSecuredPart(mail.MainPart);
				else
					self.ProcessPart(mail.MainPart);
			}
			finally
			{
				// Resets the validation moment when the read ends, so a moment set through Dl
				// applies to one read only.
				validationMoment = Qe.X();
				object released = mail;
				Qe.G(ref released);
				mail = (TElMessage) released;
			}
		}
		
		/// <summary>
		/// Copies the envelope headers into message, then appends the main part's headers,
		/// address-list fields first and other fields after, skipping any name for which dnw.nV
		/// holds.
		/// </summary>
		protected void ReadHeaders(TElMessage mail)
		{
			dHK self = this;
			TElMailAddress address;
			dHr sender;
			object released;
			// Only the first sender address is used.
			if (mail.Sender != null && mail.Sender.Count != 0)
			{
				address = mail.Sender.GetAddress(0);
				if (address != null)
				{
					sender = new dHr(address.Alias, address.Address);
					message.sn(sender);
					released = sender;
					Qe.G(ref released);
					sender = (dHr) released;
				}
			}
			
			self.ReadAddressList(mail.From, message.dK());
			self.ReadAddressList(mail.To_, message.fX());
			self.ReadAddressList(mail.CC, message.dp());
			self.ReadAddressList(mail.BCC, message.dn());
			self.ReadAddressList(mail.ReplyTo, message.fG());
			message.GJ(mail.Comments);
			DateTime date = Qe.X();
			// The date is stored only when GetDate reports one.
			if (mail.GetDate(ref date))
				message.Gy(Qe.M(date));
			
			// The receipt flags are only ever set to true here; a false in the mail leaves message
			// as it is.
			if (mail.RequestDeliveryReceipt)
				message.GK(true);
			
			message.GZ(mail.MessageID);
			message.sG(mail.InReplyTo);
			message.ss(mail.Keywords);
			message.fbp = mail.get_HeaderFieldValues("X-Mailer");
			message.sH(dnw.np(mail.Priority));
			if (mail.RequestReadReceipt)
				message.sE(true);
			
			message.sW(mail.References);
			message.sv(mail.ReturnPath);
			message.sQ(mail.Subject);
			if (mail.MainPart == null)
				return ;
			int last = mail.MainPart.Header.MailAddressListCount - 1;
			int index = 0;
			TElMailAddressList list;
			zX headerField;
			if (index <= last)
			{
				last++;
				
				do
				{
					list = mail.MainPart.Header.GetMailAddressList(index);
					if (!dnw.nV(list.FieldName))
					{
						headerField = new zX(list.FieldName, list.FieldBody);
						message.fH().df(headerField);
					}
					
					index++;
				}
				while (!(index == last));
			}
			
			last = mail.MainPart.Header.FieldsCount - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				
				do
				{
					TElMessageHeaderField field = mail.MainPart.Header.GetField(index);
					if (!dnw.nV(field.Name))
					{
						headerField = new zX(field.Name, field.Body);
						message.fH().df(headerField);
					}
					
					index++;
				}
				while (!(index == last));
			}
		}
		
		/// <summary>
		/// Adds one dHr per address, then one per member of each group, tagging group members with
		/// the group name through I; null addresses are skipped. A null list, a list whose Count is
		/// 0, or a null target adds nothing.
		/// </summary>
		protected void ReadAddressList(TElMailAddressList list, dHu target)
		{
			if ((list != null ? list.Count == 0 : true) || target == null)
				return ;
			
			int last = list.Count - 1;
			int index = 0;
			TElMailAddress address;
			dHr entry;
			if (index <= last)
			{
				last++;
				
				do
				{
					address = list.GetAddress(index);
					if (address != null)
					{
						entry = new dHr(address.Alias, address.Address);
						target.df(entry);
					}
					
					index++;
				}
				while (!(index == last));
			}
			
			last = list.GroupsCount - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				
				do
				{
					TElMailAddressGroup group = list.GetGroup(index);
					int lastInGroup = group.AddressesCount - 1;
					int member = 0;
					if (member <= lastInGroup)
					{
						lastInGroup++;
						
						do
						{
							address = group[member];
							if (address != null)
							{
								entry = new dHr(address.Alias, address.Address);
								entry.I(group.Name);
								target.df(entry);
							}
							
							member++;
						}
						while (!(member == lastInGroup));
					}
					
					index++;
				}
				while (!(index == last));
			}
		}
		
		/// <summary>
		/// Applies the same per-part rules as ProcessAlternative; reached for every multipart
		/// subtype other than related and alternative.
		/// </summary>
		protected void ProcessMixed(TElMultiPartList list)
		{
			dHK self = this;
			int last = list.PartsCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				
				do
				{
					TElMessagePart part = list.GetPart(index);
					if (part.IsTextPlain() && !part.IsAttachment() && Qe.W(message.fm()))
						self.ReadText(part);
					else
						if (part.IsTextHtml() && !part.IsAttachment() && Qe.W(message.da()))
						self.ReadText(part);
					else
						if (part.IsMultipart())
						self.ProcessMultipart(part as TElMultiPartList);
					else
						self.AddAttachment(part);
					
					index++;
				}
				while (!(index == last));
			}
		}
		
		/// <summary>
		/// Dispatches on the multipart subtype; mixed, or any subtype not matched here, takes the
		/// ProcessMixed branch.
		/// </summary>
		protected void ProcessMultipart(TElMultiPartList list)
		{
			dHK self = this;
			string subtype = list.ContentSubtype;
			if (SBStrUtils.__Global.StringEquals(subtype, "related", true))
				self.ProcessRelated(list);
			else
				if (SBStrUtils.__Global.StringEquals(subtype, "alternative", true))
				self.ProcessAlternative(list);
			else
				self.ProcessMixed(list);
		}
		
		/// <summary>
		/// Same per-part walk as ProcessMixed, used for multipart/related lists.
		/// </summary>
		protected void ProcessRelated(TElMultiPartList list)
		{
			dHK self = this;
			int last = list.PartsCount - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				
				do
				{
					TElMessagePart part = list.GetPart(index);
					if (part.IsTextPlain() && !part.IsAttachment() && Qe.W(message.fm()))
						self.ReadText(part);
					else
						if (part.IsTextHtml() && !part.IsAttachment() && Qe.W(message.da()))
						self.ReadText(part);
					else
						if (part.IsMultipart())
						self.ProcessMultipart(part as TElMultiPartList);
					else
						self.AddAttachment(part);
					
					index++;
				}
				while (!(index == last));
			}
		}
		
		/// <summary>
		/// The encrypted test comes before the signed one, so a part that is both goes to
		/// ProcessEncryptedPart, which then hands any signed content on to ProcessSignedPart.
		/// </summary>
		protected void ProcessSecuredPart(TElMessagePart part)
		{
			dHK self = this;
			if (!(part.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime))
			{
				self.ProcessPart(part);
				return ;
			}
			
			SBSMIMECore.TElMessagePartHandlerSMime handler = part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
			if (handler.DecoderIsCrypted())
				self.ProcessEncryptedPart(part);
			else
				if (handler.DecoderIsSigned())
				self.ProcessSignedPart(part);
			else
				self.ProcessPart(part);
		}
		
		/// <summary>
		/// Marks the result as encrypted in securityInfo.n. When the handler reports an error, it
		/// decodes again with the decryption certificate in a temporary memory storage and records
		/// the cipher. The decoded content then goes to ProcessSignedPart when it is also signed,
		/// otherwise to ProcessPart.
		/// </summary>
		protected void ProcessEncryptedPart(TElMessagePart part)
		{
			dHK self = this;
			securityInfo.n = true;
			SBSMIMECore.TElMessagePartHandlerSMime handler = part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
			if (handler.IsError)
			{
				// Any result code other than 8194 goes to Qe.y as a decryption failure; 8194
				// continues to the certificate lookup.
				if (handler.ResultCode != 8194)
					Qe.y(handler.ResultCode, "Failed to decrypt the message");
				
				int last;
				int index;
				// With no decryption certificate set, one DecryptionInfoNeeded event is raised per
				// recipient ID with its issuer DN, serial number and key identifier. The field is
				// checked again afterwards, so a certificate set during the events is used.
				if (this.decryptionCertificate == null)
				{
					if ((eventHandler != null) && (handler.DecoderCertIDs != null))
					{
						last = handler.DecoderCertIDs.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							
							do
							{
								SBPKCS7Utils.TElPKCS7Issuer issuer = handler.DecoderCertIDs[index] as SBPKCS7Utils.TElPKCS7Issuer;
								eventHandler.FireDecryptionInfoNeeded(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier);
								index++;
							}
							while (!(index == last));
						}
					}
				}
				
				if (this.decryptionCertificate == null)
					Qe.y(22020099, "No decryption certificate found");
				
				// The storage exists only for this Decode call; the finally detaches it from the
				// handler before passing it to Qe.G, so the handler is not left pointing at it.
				SBCustomCertStorage.TElMemoryCertStorage storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
				int result;
				try
				{
					storage.Add((TElX509Certificate) this.decryptionCertificate.fL(), true);
					handler.CertificatesStorage = storage;
					result = handler.Decode(true);
				}
				finally
				{
					handler.CertificatesStorage = null;
					object released = storage;
					Qe.G(ref released);
					storage = (SBCustomCertStorage.TElMemoryCertStorage) released;
				}
				// Result 9 with result code 8194 is reported under code 22020099 as a missing
				// certificate; any other result code with 9 is reported as a decryption failure.
				if (result == 9)
				{
					if (handler.ResultCode == 8194)
						Qe.y(22020099, "No decryption certificate found");
					Qe.y(handler.ResultCode, "Failed to decrypt the message");
				}
				securityInfo.X = dda.LJ(handler.DecoderCryptAlgorithm);
			}
			
			if (handler.DecoderIsSigned() && handler.DecodedPart != null)
			{
				if (handler.DecodedPart.MessagePartHandler == null)
					self.ProcessSignedPart(part);
				else
					self.ProcessSignedPart(handler.DecodedPart);
			}
			else
				self.ProcessPart(handler.DecodedPart);
		}
		
		/// <summary>
		/// Records signing time, hash algorithm and signature status in securityInfo, finds the
		/// signer's certificate and raises SignatureFound and SignatureValidated. It then processes
		/// the signed content and, last, validates the chain when a certificate was found and the
		/// event left validateChain set.
		/// </summary>
		protected void ProcessSignedPart(TElMessagePart part)
		{
			dHK self = this;
			securityInfo.L = true;
			SBSMIMECore.TElMessagePartHandlerSMime handler = part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
			SBPKCS7Utils.TElPKCS7Issuer issuer = null;
			// The flags are passed to FireSignatureFound as arrays so the event can change them;
			// validateChain is read back through Qe.vj before chain validation.
			bool[] validateSignature = Qe.vq(true);
			bool[] validateChain = Qe.vq(true);
			securityInfo.U = handler.DecoderSignTime;
			securityInfo.y = dda.Ly(handler.DecoderHashAlgorithm);
			// Only the first signer ID is looked up, first among the certificates carried by the
			// message, then among the known certificates in chainSettings.pD().
			if (handler.DecoderCertIDs != null && handler.DecoderCertIDs.Count != 0)
			{
				issuer = handler.DecoderCertIDs[0] as SBPKCS7Utils.TElPKCS7Issuer;
				signingCertificate = self.FindCertificateInStorage(handler.DecoderSignCertStorage, issuer);
				if (signingCertificate == null)
					signingCertificate = self.FindKnownCertificate(issuer);
			}
			
			if (eventHandler != null && issuer != null)
				eventHandler.FireSignatureFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, signingCertificate != null, validateSignature, validateChain);
			
			// Status B is 0 for a correct signature, 2 when error bit 8 or 128 is set, 3 when only
			// bit 16 is set, and otherwise left as it was. Example: Errors 24 (bits 8 and 16)
			// gives 2, because the earlier test wins.
			if (handler.DecoderSignIsCorrectly)
				securityInfo.B = 0;
			else
				if (!((8 & handler.Errors) == 0) || !((128 & handler.Errors) == 0))
				securityInfo.B = 2;
			else
				if (!((16 & handler.Errors) == 0))
				securityInfo.B = 3;
			
			if (eventHandler != null)
			{
				if (signingCertificate != null)
					eventHandler.FireSignatureValidated(signingCertificate.ft(), signingCertificate.fr(), signingCertificate.fw(), securityInfo.Jg());
				else
					if (issuer != null)
					eventHandler.FireSignatureValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, securityInfo.Jg());
			}
			
			// Without a decoded part, the first subpart that is not application/pkcs7-signature is
			// processed, through ProcessEncryptedPart when it has a handler, and the loop stops
			// there.
			if (handler.DecodedPart == null)
			{
				if (!(part is TElMultiPartList))
					self.ProcessPart(part);
				else
				{
					int last = (part as TElMultiPartList).PartsCount - 1;
					int index = 0;
					if (index <= last)
					{
						last++;
						
						do
						{
							TElMessagePart subpart = (part as TElMultiPartList).GetPart(index);
							if (!subpart.IsApplication() || !SBStrUtils.__Global.StringEquals(subpart.ContentSubtype, "pkcs7-signature", true))
							{
								if (subpart.MessagePartHandler == null)
									self.ProcessPart(subpart);
								else
									self.ProcessEncryptedPart(subpart);
								break;
							}
							
							index++;
						}
						while (!(index == last));
					}
				}
			}
			else
				if (handler.DecodedPart.MessagePartHandler == null || !(handler.DecodedPart.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime))
				self.ProcessPart(handler.DecodedPart);
			else
				self.ProcessEncryptedPart(handler.DecodedPart);
			// Chain validation comes after the content, so body and attachments are already read
			// when ChainValidated fires.
			if (signingCertificate != null && Qe.vj(validateChain))
				self.ValidateChain(handler);
		}
		
		/// <summary>
		/// Result codes 0 and 1 from GetText are accepted; others go to Qe.d with the part's type,
		/// subtype and code.
		/// </summary>
		protected void ReadText(TElMessagePart part)
		{
			string text = Qe.G();
			int result = part.GetText(ref text);
			if (result != 0 && result != 1)
				Qe.d(22020098, "Failed to get text from part {0}/{1} with error code {2}", new object[] {part.ContentType, part.ContentSubtype, result});
			
			if (part.IsTextHtml())
				message.GC(text);
			else
				message.sO(text);
		}
		
		/// <summary>
		/// Must be paired with ReleaseValidator: chainSettings.gz runs here and gD there, and the
		/// new validator is registered through gv and pv().L. On failure the partial setup is
		/// undone before the exception is rethrown.
		/// </summary>
		protected void CreateValidator()
		{
			dHK self = this;
			try
			{
				chainSettings.gz();
				validator = new SBCertValidator.TElX509CertificateValidator();
				chainSettings.gv(validator);
				chainSettings.pv().L(validator);
			}
			catch (System.Exception)
			{
				self.ReleaseValidator();
				throw;
			}
		}
		
		/// <summary>
		/// Also runs with no validator, as from vo: the pv().O call is skipped but gD still runs.
		/// </summary>
		protected void ReleaseValidator()
		{
			if (validator != null)
				chainSettings.pv().O(validator);
			
			chainSettings.gD();
			object released = validator;
			Qe.G(ref released);
			validator = (SBCertValidator.TElX509CertificateValidator) released;
		}
		
		/// <summary>
		/// Returns a clone, in a new ddf, of the first certificate matching the issuer, either by
		/// issuer DN plus serial number or by subject key identifier as IssuerType says. Returns
		/// null for a null or empty storage, a null issuer, or no match.
		/// </summary>
		protected ddf FindCertificateInStorage(SBCustomCertStorage.TElCustomCertStorage storage, SBPKCS7Utils.TElPKCS7Issuer issuer)
		{
			ddf result = null;
			if ((storage != null ? storage.Count == 0 : true) || issuer == null)
				return result;
			
			int last = storage.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				
				do
				{
					TElX509Certificate certificate = storage[index];
					if (((issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerial) && SBRDN.__Global.CompareRDN(issuer.Issuer, certificate.IssuerRDN) && SBBufferUtils.__Global.CompareContent(issuer.SerialNumber, certificate.SerialNumber)) || ((issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier) && SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier)))
					{
						result = new ddf();
						certificate.Clone((TElX509Certificate) result.fL(), false);
						return result;
					}
					
					index++;
				}
				while (!(index == last));
			}
			
			return result;
		}
		
		/// <summary>
		/// Same matching as FindCertificateInStorage, over the known certificates in
		/// chainSettings.pD().
		/// </summary>
		protected ddf FindKnownCertificate(SBPKCS7Utils.TElPKCS7Issuer issuer)
		{
			ddf result = null;
			// Returns null when issuer is null or the known list is empty.
			if (issuer != null ? chainSettings.pD().get_Count() == 0 : true)
				return result;
			
			int last = chainSettings.pD().get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				
				do
				{
					TElX509Certificate certificate = ((TElX509Certificate) chainSettings.pD().E(index).fL());
					if (((issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerial) && SBRDN.__Global.CompareRDN(issuer.Issuer, certificate.IssuerRDN) && SBBufferUtils.__Global.CompareContent(issuer.SerialNumber, certificate.SerialNumber)) || ((issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier) && SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier)))
					{
						result = new ddf();
						certificate.Clone((TElX509Certificate) result.fL(), false);
						return result;
					}
					
					index++;
				}
				while (!(index == last));
			}
			
			return result;
		}
		
		protected void ValidateChain(SBSMIMECore.TElMessagePartHandlerSMime handler)
		{
			dHK self = this;
			if (signingCertificate == null)
				return ;
			
			self.CreateValidator();
			try
			{
				self.J(0, "MailReader.BeforeChainValidate.Validator", validator);
				DateTime moment;
				// The moment is the one set through Dl when Qe.F does not hold for it, else the
				// signing time from the message, else the current UTC time.
				if (!Qe.F(validationMoment))
					moment = validationMoment;
				else
					if (!Qe.F(securityInfo.U))
					moment = securityInfo.U;
				else
					moment = SBDateUtils.__Global.DateTimeUtcNow();
				
				TSBCertificateValidity validity = TSBCertificateValidity.cvChainUnvalidated;
				int reason = 0;
				// Intermediate certificates come from the storage carried in the message; validity
				// and reason start as unvalidated and 0 and are filled by Validate.
				validator.Validate((TElX509Certificate) signingCertificate.fL(), handler.DecoderSignCertStorage, false, moment, ref validity, ref reason);
				// Results, the validator's log text and the certificates it used are copied out
				// before the finally releases the validator.
				securityInfo.Y = dda.h(validity);
				securityInfo.d = dda.V(reason);
				securityInfo.fck = validator.InternalLogger.Log.Text;
				dfY.J((SBCustomCertStorage.TElCustomCertStorage) validator.UsedCertificates, usedCertificates, false);
				if (eventHandler != null)
					eventHandler.FireChainValidated(signingCertificate.fi(), securityInfo.Jb(), securityInfo.Jx());
			}
			finally
			{
				self.ReleaseValidator();
			}
		}
		
		/// <summary>
		/// Reads a named setting; chainSettings answers any name it knows first, so those names are
		/// never served by the local fields below.
		/// </summary>
		protected override string Yi(string name)
		{
			if (chainSettings.vH(name))
				return chainSettings.vS(name);
			else
				if (Qe.d(name, "HeaderCharset"))
				return vl().vo(headerCharset);
			else
					if (Qe.d(name, "MaxHeaderSize"))
				return vl().vo(maxHeaderSize);
			else
						if (Qe.d(name, "TempPath"))
				return vl().vo(tempPath);
			else
							if (Qe.d(name, "TextCharset"))
				return vl().vo(textCharset);
			else
								return base.Yi(name);
		}
		
		/// <summary>
		/// Mirrors Yi: chainSettings takes any name it knows, the four local names are converted
		/// through vl(), and other names go to the base class.
		/// </summary>
		protected override void q(string name, string value)
		{
			if (chainSettings.vH(name))
				chainSettings.YH(name, value);
			else
				if (Qe.d(name, "HeaderCharset"))
				headerCharset = vl().E(value);
			else
					if (Qe.d(name, "MaxHeaderSize"))
				maxHeaderSize = vl().W(value);
			else
						if (Qe.d(name, "TextCharset"))
				textCharset = vl().E(value);
			else
							if (Qe.d(name, "TempPath"))
				tempPath = vl().E(value);
			else
								base.q(name, value);
		}
		
		protected override void ve()
		{
			dHK self = this;
			// base.ve runs before ResetState.
			base.ve();
			self.ResetState();
		}
		
		public override QH.Xe vl()
		{
			return dHK.iy.Instance;
		}
		
		/// <summary>
		/// Factory held as the singleton Instance: vf reports the dHK type and w builds a new
		/// reader for the given owner and options.
		/// </summary>
		public class iy : zw.Xd
		{
			internal static readonly dHK.iy Instance;
			
			public iy()
			{
			}
			
			public override Type vf()
			{
				return typeof(dHK);
			}
			
			static iy()
			{
				Instance = new dHK.iy();
			}
			
			public override object w(object owner, object options)
			{
				return new dHK(owner, options);
			}
			
			public override void vr()
			{
				base.vr();
			}
			
			public override void vq()
			{
				base.vq();
			}
		}
		
		public dHK(object owner, object options) : base(owner, options)
		{
			dHK self = this;
			if (owner is dHv)
				eventHandler = (dHv) owner;
			
			dnw.J();
			this.decryptionCertificate = null;
			signingCertificate = null;
			// All helper objects are created before ResetState, which calls into each of them.
			chainSettings = new ddp();
			this.externalCrypto = new ddJ();
			message = new dHi();
			securityInfo = new dHO();
			usedCertificates = new ddH();
			self.ResetState();
			ddO.gz().gt();
		}
		
		public override void vo()
		{
			dHK self = this;
			// ReleaseValidator runs first because it uses chainSettings, which is passed to Qe.G
			// last, just before base.vo.
			self.ReleaseValidator();
			object released = this.decryptionCertificate;
			Qe.G(ref released);
			this.decryptionCertificate = (ddf) released;
			released = this.externalCrypto;
			Qe.G(ref released);
			this.externalCrypto = (ddJ) released;
			released = message;
			Qe.G(ref released);
			message = (dHi) released;
			released = securityInfo;
			Qe.G(ref released);
			securityInfo = (dHO) released;
			released = signingCertificate;
			Qe.G(ref released);
			signingCertificate = (ddf) released;
			released = usedCertificates;
			Qe.G(ref released);
			usedCertificates = (ddH) released;
			released = chainSettings;
			Qe.G(ref released);
			chainSettings = (ddp) released;
			base.vo();
		}
		
		/// <summary>
		/// Returns the index of the first entry of message.o whose pq() equals name exactly, or -1
		/// when none does or the list is empty.
		/// </summary>
		public int DD(string name)
		{
			int result = -1;
			int last = message.o.get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				
				do
				{
					if (message.o.J(index).pq() == name)
					{
						result = index;
						return result;
					}
					
					index++;
				}
				while (!(index == last));
			}
			
			return result;
		}
		
		public void DS(string fileName)
		{
			dHK self = this;
			// The stream from zs.d is passed to Qe.G in the finally, whether or not ReadMessage
			// completes.
			Stream stream = zs.d(fileName);
			try
			{
				self.ReadMessage(stream);
			}
			finally
			{
				object released = stream;
				Qe.G(ref released);
				stream = (Stream) released;
			}
		}
		
		/// <summary>
		/// The caller keeps the stream; nothing here closes it.
		/// </summary>
		public void Di(Stream stream)
		{
			dHK self = this;
			self.ReadMessage(stream);
		}
		
		/// <summary>
		/// Copies the bytes into a memory stream and rewinds it to 0 so parsing starts at the first
		/// byte; null data gives an empty stream.
		/// </summary>
		public void DW(byte[] data)
		{
			dHK self = this;
			MemoryStream stream = new MemoryStream();
			try
			{
				stream.Write(data, 0, (data != null ? data.Length : 0));
				stream.Position = 0;
				self.ReadMessage(stream);
			}
			finally
			{
				object released = stream;
				Qe.G(ref released);
				stream = (MemoryStream) released;
			}
		}
		
		public dHt T()
		{
			return message.dB();
		}
		
		public dHu G()
		{
			return message.dn();
		}
		
		public ddH O()
		{
			return chainSettings.pp();
		}
		
		public dHu A()
		{
			return message.dp();
		}
		
		public ddf Z()
		{
			return this.decryptionCertificate;
		}
		
		public ddJ jv()
		{
			return this.externalCrypto;
		}
		
		public dHu jj()
		{
			return message.dK();
		}
		
		public bool jx()
		{
			return chainSettings.pn();
		}
		
		public ddH jq()
		{
			return chainSettings.pD();
		}
		
		public ddC ji()
		{
			return chainSettings.pK();
		}
		
		public dds jY()
		{
			return chainSettings.pH();
		}
		
		public dHi jL()
		{
			return message;
		}
		
		public bool jR()
		{
			return chainSettings.po();
		}
		
		public zt jH()
		{
			return message.fH();
		}
		
		public string jb()
		{
			return profile;
		}
		
		public aY jc()
		{
			return chainSettings.pU();
		}
		
		public int jT()
		{
			return chainSettings.pS();
		}
		
		public dHu jK()
		{
			return message.fG();
		}
		
		public dHO jS()
		{
			return securityInfo;
		}
		
		public dHr jf()
		{
			return message.fu();
		}
		
		public dHu jm()
		{
			return message.fX();
		}
		
		public ddf jG()
		{
			return signingCertificate;
		}
		
		public @as je()
		{
			return chainSettings.pm();
		}
		
		public aw jU()
		{
			return chainSettings.pe();
		}
		
		public ddH jp()
		{
			return chainSettings.pg();
		}
		
		public ddH jw()
		{
			return usedCertificates;
		}
		
		/// <summary>
		/// After a read this reflects the reset done at the end of ReadMessage, not the value set
		/// through Dl.
		/// </summary>
		public string jO()
		{
			return Qe.M(validationMoment);
		}
		
		public void DY(ddH value)
		{
			chainSettings.gD(value);
		}
		
		/// <summary>
		/// Stores a copy of the certificate in a new ddf; passing the object already held changes
		/// nothing, and null only clears the old one.
		/// </summary>
		public void Dc(ddf certificate)
		{
			if (certificate == this.decryptionCertificate)
				return ;
			
			object released = this.decryptionCertificate;
			Qe.G(ref released);
			this.decryptionCertificate = (ddf) released;
			if (certificate == null)
				return ;
			
			this.decryptionCertificate = new ddf();
			certificate.fL().Clone((TElX509Certificate) this.decryptionCertificate.fL(), true);
		}
		
		public void Dh(bool value)
		{
			chainSettings.gU(value);
		}
		
		public void DG(ddH value)
		{
			chainSettings.gK(value);
		}
		
		public void Du(ddC value)
		{
			chainSettings.gH(value);
		}
		
		public void DK(dds value)
		{
			chainSettings.gS(value);
		}
		
		/// <summary>
		/// The field keeps its own instance: when zs.dB holds for the value, its contents are
		/// copied in through YB rather than the reference being replaced.
		/// </summary>
		public void Dr(dHi value)
		{
			if (value == message)
				return ;
			
			if (zs.dB(value))
				message.YB(value as Qm);
		}
		
		public void Dn(bool value)
		{
			chainSettings.gn(value);
		}
		
		public void Db(int value)
		{
			chainSettings.go(value);
		}
		
		public void DM(ddH value)
		{
			chainSettings.gp(value);
		}
		
		/// <summary>
		/// Applies to the next read only, since ReadMessage resets the moment when it ends.
		/// </summary>
		public void Dl(string value)
		{
			validationMoment = Qe.N(value);
		}
		
		public void DQ(string value)
		{
			profile = value;
		}
		
		/// <summary>
		/// Returns the same object as jL.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public dHi jA()
		{
			dHK self = this;
			return self.jL();
		}
	}
}
