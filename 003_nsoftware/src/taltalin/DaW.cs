/*
 * Reads a MIME mail message from a file, a stream or a byte array and copies its headers, body
 * text, attachments and S/MIME results into the DaB held in k and the Dau held in feg. N resets
 * per-message state, parses with SBMIME.TElMessage, hands headers to S and then walks the part
 * tree: R picks a walker by multipart subtype, c takes body text, i turns other leaves into
 * attachments, and P routes S/MIME parts to e for decryption or D for signature checking. D finds
 * the signer certificate with u or z and, when asked, Wb validates its chain with a validator that
 * H creates and c() tears down. Events go to the owning Dam when there is one.
 */
namespace taltalin
{

	
	public class DaW : lH
	{
		
		/// <summary>
		/// Set only when the constructor's owner is a Dam; each Fire call checks it for null first.
		/// </summary>
		protected Dam h;
		
		protected DJT g;
		
		/// <summary>
		/// Decryption certificate, held as a clone made in WU; e reads it and may raise when it is
		/// null.
		/// </summary>
		protected DJX l;
		
		protected DJH fee;
		
		protected string T;
		
		/// <summary>
		/// Header size limit; 0 leaves the parser's MaxHeaderSize untouched.
		/// </summary>
		protected int fef;
		
		protected DaB k;
		
		protected Dau feg;
		
		/// <summary>
		/// Signer certificate found by D through u or z; null when no stored certificate matched.
		/// </summary>
		protected DJX feh;
		
		protected string r;
		
		protected string y;
		
		/// <summary>
		/// Receives the certificates the chain validator used in Wb.
		/// </summary>
		protected DJg fei;
		
		/// <summary>
		/// Validation moment; Wb prefers it over the signing time.
		/// </summary>
		protected System.DateTime fej;
		
		/// <summary>
		/// Exists only between a call to H and the matching c().
		/// </summary>
		protected SBCertValidator.TElX509CertificateValidator fek;
		
		protected string d;
		
		/// <summary>
		/// Resets the reader's state: WU(null) drops the decryption certificate, the helper objects
		/// are reset and the signer certificate is handed to pW.e. Called from the constructor and
		/// from yk, so g, fee, k, feg and fei must already exist.
		/// </summary>
		private void ResetState()
		{
			DaW reader = this;
			reader.WU(null);
			g.Q();
			fee.J();
			k.u();
			feg.b();
			fei.Clear();
			object holder = feh;
			pW.e(ref holder);
			feh = (DJX)holder;
		}
		
		/// <summary>
		/// Per-message reset run at the start of N; unlike ResetState it keeps the decryption
		/// certificate l and the settings held in g and fee, so the same reader can parse several
		/// messages in turn. fej is reset here through pW.ay().
		/// </summary>
		protected void i()
		{
			k.u();
			feg.b();
			fei.Clear();
			fej = pW.ay();
			object holder = feh;
			pW.e(ref holder);
			feh = (DJX)holder;
		}
		
		/// <summary>
		/// Walker for multipart/alternative. A plain-text or HTML part that is not an attachment
		/// goes to c only while pW.J holds for the body k already has (fZ for plain, fC for HTML);
		/// when that test fails the part falls through and, unless it is multipart, is stored by i
		/// as an attachment. Nested multiparts recurse through R.
		/// </summary>
		protected void b(SBMIME.TElMultiPartList parts)
		{
			DaW reader = this;
			// Count minus one, then plus one again: with PartsCount 0 last becomes -1 and the body
			// is skipped; with 3, last returns to 3 and indexes 0, 1 and 2 are visited.
			int last = parts.PartsCount;
			last--;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBMIME.TElMessagePart part = parts.GetPart(index);
					if (part.IsTextPlain() && !part.IsAttachment() && pW.J(this.k.fZ()))
						reader.c(part);
					else if (part.IsTextHtml() && !part.IsAttachment() && pW.J(this.k.fC()))
						reader.c(part);
					else if (part.IsMultipart())
						reader.R(!(part is SBMIME.TElMultiPartList) ? null : (SBMIME.TElMultiPartList)part);
					else
						reader.i(part);
					index++;
				}
				while (index != last);
			}
		}
		
		/// <summary>
		/// Turns a leaf part into a DaX attachment and appends it to k.fa() only after all fields
		/// are filled; a failure releases the half-built DaX and rethrows, so nothing partial is
		/// added.
		/// </summary>
		protected void i(SBMIME.TElMessagePart part)
		{
			DaX attachment = new DaX();
			try
			{
				attachment.D(part.ContentType);
				attachment.P(part.ContentSubtype);
				attachment.RR(part.ContentDescription);
				attachment.Rv(part.ContentID);
				// -1 marks the size as unknown until the Content-Disposition size parameter or the
				// data length replaces it.
				attachment.RJ((long) (-1));
				SBMIME.TElMessageHeaderField field = part["Content-Disposition"];
				if (field != null)
				{
					attachment.Rm(field.GetParamValue("filename"));
					attachment.c(Dmn.DS(field.GetParamValue("creation-date")));
					attachment.Rw(Dmn.DS(field.GetParamValue("modification-date")));
					attachment.Ra(Dmn.DS(field.GetParamValue("read-date")));
					// pW.z gets -1 as its second argument, the same value the check below treats
					// as unknown.
					attachment.RJ(pW.z(field.GetParamValue("size"), (long) (-1)));
				}
				// When pW.J holds for the filename taken from Content-Disposition, the name
				// parameter of Content-Type is used instead.
				if (pW.J(attachment.Gu()))
				{
					field = part["Content-Type"];
					if (field != null)
						attachment.Rm(field.GetParamValue("name"));
				}
				attachment.RG(pW.Wh(part.Data));
				// Example: no size parameter and 1,200 bytes of data leave GK() at -1 here, so the
				// size becomes 1200; null data gives 0.
				if (attachment.GK() == (long) (-1))
				{
					byte[] data = attachment.GG();
					attachment.RJ(data != null ? data.Length : 0);
				}
			}
			catch (System.Exception)
			{
				object holder = attachment;
				pW.e(ref holder);
				attachment = (DaX)holder;
				throw;
			}
			k.fa().N(attachment);
		}
		
		/// <summary>
		/// Dispatch for a single part: the attachment test comes first, so a text file sent as an
		/// attachment reaches i, not c. Unlike b, Y and o, text here goes to c without checking
		/// what k already holds.
		/// </summary>
		protected void V(SBMIME.TElMessagePart part)
		{
			DaW reader = this;
			if (part.IsAttachment())
				reader.i(part);
			else if (part.IsText())
				reader.c(part);
			else if (part.IsMultipart())
				reader.R(!(part is SBMIME.TElMultiPartList) ? null : (SBMIME.TElMultiPartList)part);
			else
				reader.i(part);
		}
		
		/// <summary>
		/// Parse entry shared by WM, Wq and Wi. Order matters: i() clears the previous results
		/// first, S copies headers before the part walk, and the TElMessage is released in finally
		/// even when parsing or a handler throws.
		/// </summary>
		protected void N(System.IO.Stream stream)
		{
			DaW reader = this;
			reader.i();
			SBMIME.TElMessage message = new SBMIME.TElMessage(pW.aT());
			try
			{
				// When pW.J holds for T, utf-8 is used instead and false is passed as the matching
				// ParseMessage flag; y is handled the same way for text.
				bool useHeaderCharset = !pW.J(T);
				string headerCharset;
				if (useHeaderCharset)
					headerCharset = T;
				else
					headerCharset = "utf-8";
				bool useTextCharset = !pW.J(y);
				string textCharset;
				if (useTextCharset)
					textCharset = y;
				else
					textCharset = "utf-8";
				// 0 keeps the parser's own MaxHeaderSize.
				if (fef != 0)
					message.MaxHeaderSize = fef;
				int options = 2;
				int result = 0;
				try
				{
					result = message.ParseMessage(stream, headerCharset, textCharset, (short) options, useHeaderCharset, useTextCharset, true);
					reader.k(0, "MailReader.Parsed.Message", message);
				}
				catch (System.Exception ex)
				{
					// A parse exception is handed to lm.o with code 22020098; if lm.o returns,
					// result is still 0, so the code check below passes and the walk continues on
					// what was parsed.
					lm.o(ex, 22020098, "Failed to parse the mail message");
				}
				// Codes 0, 1 and 9 are accepted; any other code goes to pW.J with 22020098 and the
				// code as its argument.
				if (result != 0 && result != 1 && result != 9)
					pW.J(22020098, "Failed to parse a message with error code {0}", new object[]{result});
				reader.S(message);
				if (message.MainPart == (SBMIME.TElMessagePart) null)
					return ;
				// An S/MIME handler on the main part sends it through P for decryption or
				// signature checks; otherwise V dispatches it.
				if ((object) message.MainPart.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime)
					reader.P(message.MainPart);
				else
					reader.V(message.MainPart);
			}
			finally
			{
				object holder = message;
				pW.e(ref holder);
				message = (SBMIME.TElMessage)holder;
			}
		}
		
		/// <summary>
		/// Copies header data into k: the first sender, each address list, scalar headers, and then
		/// every address-list field and plain header field as a name/body lT entry in k.fn(),
		/// except names for which Dmn.Dr holds.
		/// </summary>
		protected void S(SBMIME.TElMessage message)
		{
			DaW reader = this;
			SBMIME.TElMailAddress address;
			DaI sender;
			object holder;
			// Only the first Sender address is used; the DaI is handed to k.oi and then released.
			if (message.Sender != (SBMIME.TElMailAddressList) null && message.Sender.Count != 0)
			{
				address = message.Sender.GetAddress(0);
				if (address != (SBMIME.TElMailAddress) null)
				{
					sender = new DaI(address.Alias, address.Address);
					k.oi(sender);
					holder = sender;
					pW.e(ref holder);
					sender = (DaI)holder;
				}
			}
			reader.J(message.From, k.fP());
			reader.J(message.To_, k.Wr());
			reader.J(message.CC, k.fJ());
			reader.J(message.BCC, k.fd());
			reader.J(message.ReplyTo, k.WG());
			k.yG(message.Comments);
			System.DateTime date = pW.ay();
			// date starts as pW.ay(); k.yK is called only when GetDate reports a date.
			if (message.GetDate(ref date))
				k.yK(pW.u(date));
			// Receipts are only switched on; a false flag makes no call on k.
			if (message.RequestDeliveryReceipt)
				k.yN(true);
			k.@or(message.MessageID);
			k.oo(message.InReplyTo);
			k.oP(message.Keywords);
			k.L = message.get_HeaderFieldValues("X-Mailer");
			k.oh(Dmn.DQ(message.Priority));
			if (message.RequestReadReceipt)
				k.of(true);
			k.oC(message.References);
			k.os(message.ReturnPath);
			k.ov(message.Subject);
			// Address-list fields and plain fields are counted separately in the header, so both
			// collections are walked to put every header into k.fn().
			int last = message.MainPart.Header.MailAddressListCount;
			last--;
			int index = 0;
			SBMIME.TElMailAddressList addressList;
			lT entry;
			if (index <= last)
			{
				last++;
				do
				{
					addressList = message.MainPart.Header.GetMailAddressList(index);
					if (!Dmn.Dr(addressList.FieldName))
					{
						entry = new lT(addressList.FieldName, addressList.FieldBody);
						k.fn().N(entry);
					}
					index++;
				}
				while (index != last);
			}
			last = message.MainPart.Header.FieldsCount;
			last--;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBMIME.TElMessageHeaderField field = message.MainPart.Header.GetField(index);
					if (!Dmn.Dr(field.Name))
					{
						entry = new lT(field.Name, field.Body);
						k.fn().N(entry);
					}
					index++;
				}
				while (index != last);
			}
		}
		
		/// <summary>
		/// Appends each address of source to target as a DaI, then each member of each group,
		/// tagged with the group name through t. Returns early on a null target, a null source or a
		/// source.Count of 0; in that last case groups are skipped too, since the check looks only
		/// at Count.
		/// </summary>
		protected void J(SBMIME.TElMailAddressList source, Daf target)
		{
			if ((source != (SBMIME.TElMailAddressList) null ? source.Count == 0 : true) || target == (Daf) null)
				return ;
			int last = source.Count;
			last--;
			int index = 0;
			SBMIME.TElMailAddress address;
			DaI entry;
			if (index <= last)
			{
				last++;
				do
				{
					address = source.GetAddress(index);
					if (address != (SBMIME.TElMailAddress) null)
					{
						entry = new DaI(address.Alias, address.Address);
						target.N(entry);
					}
					index++;
				}
				while (index != last);
			}
			last = source.GroupsCount;
			last--;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					// Example: a group named Team with two members adds two DaI entries with t set
					// to Team.
					SBMIME.TElMailAddressGroup group = source.GetGroup(index);
					int lastInGroup = group.AddressesCount;
					lastInGroup--;
					int groupIndex = 0;
					if (groupIndex <= lastInGroup)
					{
						lastInGroup++;
						do
						{
							address = group[groupIndex];
							if (address != (SBMIME.TElMailAddress) null)
							{
								entry = new DaI(address.Alias, address.Address);
								entry.t(group.Name);
								target.N(entry);
							}
							groupIndex++;
						}
						while (groupIndex != lastInGroup);
					}
					index++;
				}
				while (index != last);
			}
		}
		
		/// <summary>
		/// Walker for multipart subtypes other than related and alternative; its dispatch matches b
		/// and o, so a text part is taken as body only while pW.J holds for the body k already has.
		/// </summary>
		protected void Y(SBMIME.TElMultiPartList parts)
		{
			DaW reader = this;
			int last = parts.PartsCount;
			last--;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBMIME.TElMessagePart part = parts.GetPart(index);
					if (part.IsTextPlain() && !part.IsAttachment() && pW.J(this.k.fZ()))
						reader.c(part);
					else if (part.IsTextHtml() && !part.IsAttachment() && pW.J(this.k.fC()))
						reader.c(part);
					else if (part.IsMultipart())
						reader.R(!(part is SBMIME.TElMultiPartList) ? null : (SBMIME.TElMultiPartList)part);
					else
						reader.i(part);
					index++;
				}
				while (index != last);
			}
		}
		
		/// <summary>
		/// Chooses a walker by case-insensitive subtype: related goes to o, alternative to b, and
		/// any other subtype to Y.
		/// </summary>
		protected void R(SBMIME.TElMultiPartList parts)
		{
			DaW reader = this;
			string subtype = parts.ContentSubtype;
			if (SBStrUtils.__Global.StringEquals(subtype, "related", true))
				reader.o(parts);
			else if (SBStrUtils.__Global.StringEquals(subtype, "alternative", true))
				reader.b(parts);
			else
				reader.Y(parts);
		}
		
		/// <summary>
		/// Walker for multipart/related; same dispatch as b and Y.
		/// </summary>
		protected void o(SBMIME.TElMultiPartList parts)
		{
			DaW reader = this;
			int last = parts.PartsCount;
			last--;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBMIME.TElMessagePart part = parts.GetPart(index);
					if (part.IsTextPlain() && !part.IsAttachment() && pW.J(this.k.fZ()))
						reader.c(part);
					else if (part.IsTextHtml() && !part.IsAttachment() && pW.J(this.k.fC()))
						reader.c(part);
					else if (part.IsMultipart())
						reader.R(!(part is SBMIME.TElMultiPartList) ? null : (SBMIME.TElMultiPartList)part);
					else
						reader.i(part);
					index++;
				}
				while (index != last);
			}
		}
		
		/// <summary>
		/// Routes a part by its handler state: not S/MIME goes to V, encrypted to e, signed to D,
		/// and an S/MIME part that is neither is treated as ordinary content. Encryption is tested
		/// first, so signed-and-encrypted data is decrypted before any signature check.
		/// </summary>
		protected void P(SBMIME.TElMessagePart part)
		{
			DaW reader = this;
			if (!(part.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime))
			{
				reader.V(part);
				return ;
			}
			SBSMIMECore.TElMessagePartHandlerSMime handler = (part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime);
			if (handler.DecoderIsCrypted())
				reader.e(part);
			else if (handler.DecoderIsSigned())
				reader.D(part);
			else
				reader.V(part);
		}
		
		/// <summary>
		/// Decrypts an S/MIME part, records the result in feg and continues with the decrypted
		/// content.
		/// </summary>
		protected void e(SBMIME.TElMessagePart part)
		{
			DaW reader = this;
			// fdz is set before anything can fail, so it stays true even when decryption raises.
			feg.fdz = true;
			SBSMIMECore.TElMessagePartHandlerSMime handler = (part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime);
			if (handler.IsError)
			{
				// 8194 is the only handler error let through here; it leads to the certificate
				// lookup below, any other code raises.
				if (handler.ResultCode != 8194)
					pW.R(handler.ResultCode, "Failed to decrypt the message");
				int last;
				int index;
				SBPKCS7Utils.TElPKCS7Issuer issuer;
				// With no certificate in l, the owner is told each recipient ID (issuer DN,
				// serial, key identifier) through FireDecryptionInfoNeeded; l is checked again
				// afterwards, so a certificate placed in l while the event runs is used.
				if (l == null)
				{
					if (h != null && handler.DecoderCertIDs != null)
					{
						last = handler.DecoderCertIDs.Count;
						last--;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								issuer = handler.DecoderCertIDs[index] as SBPKCS7Utils.TElPKCS7Issuer;
								h.FireDecryptionInfoNeeded(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier);
								index++;
							}
							while (index != last);
						}
					}
				}
				if (l == null)
					pW.R(22020099, "No decryption certificate found");
				// The certificate sits in a temporary store only for this Decode call; finally
				// detaches the store from the handler and releases it on every path.
				SBCustomCertStorage.TElMemoryCertStorage storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
				int decodeResult;
				try
				{
					storage.Add((SBX509.TElX509Certificate) l.ms(), true);
					handler.CertificatesStorage = storage;
					decodeResult = handler.Decode(true);
				}
				finally
				{
					handler.CertificatesStorage = null;
					object holder = storage;
					pW.e(ref holder);
					storage = (SBCustomCertStorage.TElMemoryCertStorage)holder;
				}
				// Decode result 9 raises: a handler code of 8194 is reported as no decryption
				// certificate (22020099), any other with the handler's own code.
				if (decodeResult == 9)
				{
					if (handler.ResultCode == 8194)
						pW.R(22020099, "No decryption certificate found");
					pW.R(handler.ResultCode, "Failed to decrypt the message");
				}
				feg.fea = DJz.dg(handler.DecoderCryptAlgorithm);
			}
			// Signed content inside the envelope goes to D; when the decrypted part has no
			// handler, the outer part is passed instead.
			if (handler.DecoderIsSigned() && handler.DecodedPart != (SBMIME.TElMessagePart) null)
			{
				if (handler.DecodedPart.MessagePartHandler == (SBMIME.TElMessagePartHandler) null)
					reader.D(part);
				else
					reader.D(handler.DecodedPart);
			}
			else
				reader.V(handler.DecodedPart);
		}
		
		/// <summary>
		/// Records signature data in feg, finds the signer certificate, reports through the owner's
		/// events, processes the signed content and may validate the chain.
		/// </summary>
		protected void D(SBMIME.TElMessagePart part)
		{
			DaW reader = this;
			feg.fec = true;
			SBSMIMECore.TElMessagePartHandlerSMime handler = (part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime);
			SBPKCS7Utils.TElPKCS7Issuer issuer = null;
			// Both flags are one-element arrays passed to FireSignatureFound; validateChain is
			// read back through pW.Wx at the end, so the value the event leaves there decides
			// whether Wb runs.
			bool[] validateSignature = pW.Wq(true);
			bool[] validateChain = pW.Wq(true);
			feg.fdy = handler.DecoderSignTime;
			feg.feb = DJz.dC(handler.DecoderHashAlgorithm);
			// Only the first signer ID is used. The message's own certificate storage is searched
			// first, then the collection in g.P() through z.
			if (handler.DecoderCertIDs != null && handler.DecoderCertIDs.Count != 0)
			{
				issuer = handler.DecoderCertIDs[0] as SBPKCS7Utils.TElPKCS7Issuer;
				feh = reader.u(handler.DecoderSignCertStorage, issuer);
				if (feh == null)
					feh = reader.z(issuer);
			}
			if (h != null && issuer != null)
				h.FireSignatureFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, feh != null, validateSignature, validateChain);
			// Status in feg.y: 0 for a correct signature, 2 when error bit 8 or 128 is set, 3 for
			// bit 16; with none of these it keeps its earlier value. Example: Errors 136 (8 plus
			// 128) gives 2.
			if (handler.DecoderSignIsCorrectly)
				feg.y = 0;
			else if (((handler.Errors & 8) != 0) || ((handler.Errors & 128) != 0))
				feg.y = 2;
			else if ((handler.Errors & 16) != 0)
				feg.y = 3;
			if (h != null)
			{
				// Reports the found certificate's details when there is one, otherwise the raw
				// issuer ID.
				if (feh != null)
					h.FireSignatureValidated(feh.mJ(), feh.mw(), feh.mL(), feg.Ub());
				else if (issuer != null)
					h.FireSignatureValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, feg.Ub());
			}
			// With no decoded part and a multipart body, the first subpart that is not
			// application/pkcs7-signature is processed and the loop stops. Example: [text/plain,
			// application/pkcs7-signature] sends text/plain to V; a subpart carrying a handler
			// goes to e.
			if (handler.DecodedPart == (SBMIME.TElMessagePart) null)
			{
				if (!(part is SBMIME.TElMultiPartList))
					reader.V(part);
				else
				{
					int last = (part as SBMIME.TElMultiPartList).PartsCount;
					last--;
					int index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							SBMIME.TElMessagePart subPart = (part as SBMIME.TElMultiPartList).GetPart(index);
							if (!subPart.IsApplication() || !SBStrUtils.__Global.StringEquals(subPart.ContentSubtype, "pkcs7-signature", true))
							{
								if (subPart.MessagePartHandler == null)
									reader.V(subPart);
								else
									reader.e(subPart);
								break;
							}
							index++;
						}
						while (index != last);
					}
				}
			}
			else if (handler.DecodedPart.MessagePartHandler == null || !(handler.DecodedPart.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime))
				reader.V(handler.DecodedPart);
			else
				reader.e(handler.DecodedPart);
			// Chain validation needs both a signer certificate and a true validateChain.
			if (feh != null && pW.Wx(validateChain))
				reader.Wb(handler);
		}
		
		/// <summary>
		/// Stores the part's decoded text as the HTML body through om or as the plain body through
		/// oB. GetText results 0 and 1 are accepted; other codes go to pW.J with 22020098, the
		/// content type and the code.
		/// </summary>
		protected void c(SBMIME.TElMessagePart part)
		{
			string text = pW.aT();
			int result = part.GetText(ref text);
			if (result != 0 && result != 1)
				pW.J(22020098, "Failed to get text from part {0}/{1} with error code {2}", new object[]{part.ContentType, part.ContentSubtype, result});
			if (part.IsTextHtml())
				this.k.om(text);
			else
				this.k.oB(text);
		}
		
		/// <summary>
		/// Prepares g and registers a fresh validator with it; if any step throws, c() undoes what
		/// was done and the exception is rethrown. Each call needs a matching c(), as Wb does in
		/// its finally.
		/// </summary>
		protected void H()
		{
			DaW reader = this;
			try
			{
				g.D();
				fek = new SBCertValidator.TElX509CertificateValidator();
				g.t(fek);
				g.m().m(fek);
			}
			catch (System.Exception)
			{
				reader.c();
				throw;
			}
		}
		
		/// <summary>
		/// Undoes H: unregisters fek from g.m() when it exists, calls g.dg() and releases fek. Also
		/// runs from ys, where fek may be null.
		/// </summary>
		protected void c()
		{
			if (fek != null)
				g.m().Y(fek);
			g.dg();
			object holder = fek;
			pW.e(ref holder);
			fek = (SBCertValidator.TElX509CertificateValidator)holder;
		}
		
		/// <summary>
		/// Searches storage for the certificate named by issuer and returns a new DJX holding a
		/// clone, or null. IssuerType 0 matches on issuer RDN plus serial number, type 1 on the
		/// subject key identifier. A null or empty storage, or a null issuer, returns null at once.
		/// </summary>
		protected DJX u(SBCustomCertStorage.TElCustomCertStorage storage, SBPKCS7Utils.TElPKCS7Issuer issuer)
		{
			DJX found = null;
			if ((storage != (SBCustomCertStorage.TElCustomCertStorage) null ? storage.Count == 0 : true) || issuer == (SBPKCS7Utils.TElPKCS7Issuer) null)
				return found;
			int last = storage.Count;
			last--;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBX509.TElX509Certificate certificate = storage[index];
					if (((int) issuer.IssuerType == 0 && SBRDN.__Global.CompareRDN(issuer.Issuer, certificate.IssuerRDN) && SBBufferUtils.__Global.CompareContent(issuer.SerialNumber, certificate.SerialNumber)) || ((int) issuer.IssuerType == 1 && SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier)))
					{
						found = new DJX();
						// The clone goes into the new DJX; the storage's certificate is left in
						// place.
						certificate.Clone((SBX509.TElX509Certificate) found.ms(), false);
						return found;
					}
					index++;
				}
				while (index != last);
			}
			return found;
		}
		
		/// <summary>
		/// Same matching as u, over the certificates in g.P(); null when issuer is null, the
		/// collection is empty, or nothing matches.
		/// </summary>
		protected DJX z(SBPKCS7Utils.TElPKCS7Issuer issuer)
		{
			DJX found = null;
			if (issuer != (SBPKCS7Utils.TElPKCS7Issuer) null ? g.P().get_Count() == 0 : true)
				return found;
			int last = g.P().get_Count();
			last--;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBX509.TElX509Certificate certificate = g.P().Q(index).ms();
					if (((int) issuer.IssuerType == 0 && SBRDN.__Global.CompareRDN(issuer.Issuer, certificate.IssuerRDN) && SBBufferUtils.__Global.CompareContent(issuer.SerialNumber, certificate.SerialNumber)) || ((int) issuer.IssuerType == 1 && SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier)))
					{
						found = new DJX();
						certificate.Clone((SBX509.TElX509Certificate) found.ms(), false);
						return found;
					}
					index++;
				}
				while (index != last);
			}
			return found;
		}
		
		/// <summary>
		/// Validates the chain of the signer certificate feh and copies validity, reason, log text
		/// and the used certificates into feg and fei, then reports through FireChainValidated. H
		/// and c() bracket the work, so the validator exists only for this call.
		/// </summary>
		protected void Wb(SBSMIMECore.TElMessagePartHandlerSMime handler)
		{
			DaW reader = this;
			if (feh == (DJX) null)
				return ;
			reader.H();
			try
			{
				reader.k(0, "MailReader.BeforeChainValidate.Validator", fek);
				// Moment choice: fej when pW.x does not hold for it, else the signing time in
				// feg.fdy, else the current UTC time.
				System.DateTime validationMoment;
				if (!pW.x(fej))
					validationMoment = fej;
				else if (!pW.x(feg.fdy))
					validationMoment = feg.fdy;
				else
					validationMoment = SBDateUtils.__Global.DateTimeUtcNow();
				// Start values for the by-reference results of Validate.
				SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
				int reason = 0;
				fek.Validate((SBX509.TElX509Certificate) feh.ms(), handler.DecoderSignCertStorage, false, validationMoment, ref validity, ref reason);
				feg.G = DJz.yO(validity);
				feg.h = DJz.yE(reason);
				feg.fed = fek.InternalLogger.Log.Text;
				DDa.R((SBCustomCertStorage.TElCustomCertStorage) fek.UsedCertificates, fei, false);
				if (h != null)
					h.FireChainValidated(feh.mh(), feg.D(), feg.c());
			}
			finally
			{
				reader.c();
			}
		}
		
		/// <summary>
		/// Returns the index of the first entry in k.T whose Gn() equals name exactly (ordinal,
		/// case-sensitive), or -1.
		/// </summary>
		public int WW(string name)
		{
			int result = -1;
			int last = k.T.get_Count();
			last--;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (k.T.b(index).Gn() == name)
					{
						result = index;
						return result;
					}
					index++;
				}
				while (index != last);
			}
			return result;
		}
		
		/// <summary>
		/// Opens the file through lm.b, parses it with N and releases the stream even when parsing
		/// throws.
		/// </summary>
		public void WM(string fileName)
		{
			DaW reader = this;
			System.IO.Stream stream = lm.b(fileName);
			try
			{
				reader.N(stream);
			}
			finally
			{
				object holder = stream;
				pW.e(ref holder);
				stream = (System.IO.Stream)holder;
			}
		}
		
		/// <summary>
		/// Parses from the caller's stream; the stream is not released here.
		/// </summary>
		public void Wq(System.IO.Stream stream)
		{
			DaW reader = this;
			reader.N(stream);
		}
		
		/// <summary>
		/// Copies data into a MemoryStream and rewinds it to 0 so N reads from the first byte; the
		/// stream is released in finally.
		/// </summary>
		public void Wi(byte[] data)
		{
			DaW reader = this;
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				stream.Write(data, 0, !(data != null) ? 0 : data.Length);
				stream.Position = 0L;
				reader.N(stream);
			}
			finally
			{
				object holder = stream;
				pW.e(ref holder);
				stream = (System.IO.MemoryStream)holder;
			}
		}
		
		public Dag f()
		{
			Dag result = k.fa();
			return result;
		}
		
		public Daf D()
		{
			Daf result = k.fd();
			return result;
		}
		
		public DJg N()
		{
			DJg result = g.R();
			return result;
		}
		
		public Daf t()
		{
			Daf result = k.fJ();
			return result;
		}
		
		public DJX u()
		{
			return l;
		}
		
		public DJH Q()
		{
			DJH result = fee;
			return result;
		}
		
		public Daf V()
		{
			Daf result = k.fP();
			return result;
		}
		
		public bool Y()
		{
			bool result = g.z();
			return result;
		}
		
		public DJg z()
		{
			DJg result = g.P();
			return result;
		}
		
		public DJQ io()
		{
			DJQ result = g.G();
			return result;
		}
		
		public DJk ii()
		{
			DJk result = g.c();
			return result;
		}
		
		public DaB iH()
		{
			return this.k;
		}
		
		/// <summary>
		/// Same result as iH.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public DaB ig()
		{
			DaW reader = this;
			return reader.iH();
		}
		
		public bool ir()
		{
			bool result = g.f();
			return result;
		}
		
		public lc ic()
		{
			lc result = k.fn();
			return result;
		}
		
		public string iE()
		{
			return d;
		}
		
		public Hr iX()
		{
			Hr result = g.JQ();
			return result;
		}
		
		public int ip()
		{
			int result = g.N();
			return result;
		}
		
		public Daf @if()
		{
			Daf result = k.WG();
			return result;
		}
		
		public Dau iD()
		{
			return feg;
		}
		
		public DaI iB()
		{
			DaI result = k.WI();
			return result;
		}
		
		public Daf iN()
		{
			Daf result = k.Wr();
			return result;
		}
		
		public DJX iM()
		{
			return feh;
		}
		
		public Hp it()
		{
			Hp result = g.JJ();
			return result;
		}
		
		public HE iu()
		{
			HE result = g.JD();
			return result;
		}
		
		public DJg iQ()
		{
			DJg result = g.V();
			return result;
		}
		
		public DJg iW()
		{
			return fei;
		}
		
		/// <summary>
		/// fej formatted through pW.u; WR sets it from text through pW.c.
		/// </summary>
		public string @is()
		{
			string result = pW.u(fej);
			return result;
		}
		
		public void WT(DJg value)
		{
			g.m(value);
		}
		
		/// <summary>
		/// Replaces the decryption certificate with a clone. Passing the current object returns at
		/// once, since otherwise it would be released before being copied; null just clears l. The
		/// clone call passes true as its second argument, where u and z pass false.
		/// </summary>
		public void WU(DJX certificate)
		{
			if ((object) certificate == (object) l)
				return ;
			object holder = l;
			pW.e(ref holder);
			l = (DJX)holder;
			if (certificate == null)
				return ;
			l = new DJX();
			certificate.ms().Clone((SBX509.TElX509Certificate) l.ms(), true);
		}
		
		public void WF(bool value)
		{
			g.Gh(value);
		}
		
		public void Wl(DJg value)
		{
			g.w(value);
		}
		
		public void WX(DJQ value)
		{
			g.P(value);
		}
		
		public void WV(DJk value)
		{
			g.x(value);
		}
		
		/// <summary>
		/// Copies value's contents into the existing k through rs, so k keeps its identity; null
		/// and the current object are ignored.
		/// </summary>
		public void WN(DaB value)
		{
			if ((object) value == (object) this.k)
				return ;
			if (value != null)
				this.k.rs((pn) value);
		}
		
		public void WS(bool value)
		{
			g.z(value);
		}
		
		public void Wk(int value)
		{
			g.b(value);
		}
		
		public void WY(DJg value)
		{
			g.Q(value);
		}
		
		public void WR(string value)
		{
			fej = pW.c(value);
		}
		
		public void Wh(string value)
		{
			d = value;
		}
		
		public override pu.wy yn()
		{
			return xJ.h;
		}
		
		/// <summary>
		/// Reads a named setting: names g recognises through yX are answered by g; HeaderCharset,
		/// MaxHeaderSize, TempPath and TextCharset are formatted through yn(); anything else goes
		/// to the base class.
		/// </summary>
		protected override string rp(string name)
		{
			string value;
			if (g.yX(name))
				value = g.yh(name);
			else if (pW.x(name, "HeaderCharset"))
				value = yn().yB(T);
			else if (pW.x(name, "MaxHeaderSize"))
				value = yn().yB((long) fef);
			else if (pW.x(name, "TempPath"))
				value = yn().yB(this.r);
			else if (pW.x(name, "TextCharset"))
				value = yn().yB(y);
			else
				value = base.rp(name);
			return value;
		}
		
		/// <summary>
		/// Mirror of rp for writes with the same precedence: g first, then this reader's four
		/// settings, then the base class. MaxHeaderSize is parsed through yn().t.
		/// </summary>
		protected override void M(string name, string value)
		{
			if (g.yX(name))
				g.rB(name, value);
			else if (pW.x(name, "HeaderCharset"))
				T = yn().G(value);
			else if (pW.x(name, "MaxHeaderSize"))
				fef = yn().t(value);
			else if (pW.x(name, "TextCharset"))
				y = yn().G(value);
			else if (pW.x(name, "TempPath"))
				this.r = yn().G(value);
			else
				base.M(name, value);
		}
		
		/// <summary>
		/// Base reset first, then this reader's own state through ResetState.
		/// </summary>
		protected override void yk()
		{
			DaW reader = this;
			base.yk();
			reader.ResetState();
		}
		
		/// <summary>
		/// The helpers must be created before ResetState, which calls reset methods on each of
		/// them; l and feh start null so ResetState finds no certificate to drop.
		/// </summary>
		public DaW(System.Object owner, System.Object parameter) : base(owner, parameter)
		{
			DaW reader = this;
			// Only a Dam owner receives events; with any other owner h stays null and each Fire
			// call is skipped.
			if (owner is Dam)
				h = (Dam)owner;
			Dmn.f();
			l = null;
			feh = null;
			g = new DJT();
			fee = new DJH();
			k = new DaB();
			feg = new Dau();
			fei = new DJg();
			reader.ResetState();
			DJE.w().V();
		}
		
		/// <summary>
		/// c() runs first because it calls into g; g is released last for the same reason, then the
		/// base class finishes.
		/// </summary>
		public override void ys()
		{
			DaW reader = this;
			reader.c();
			object holder = l;
			pW.e(ref holder);
			l = (DJX)holder;
			holder = fee;
			pW.e(ref holder);
			fee = (DJH)holder;
			holder = k;
			pW.e(ref holder);
			k = (DaB)holder;
			holder = feg;
			pW.e(ref holder);
			feg = (Dau)holder;
			holder = feh;
			pW.e(ref holder);
			feh = (DJX)holder;
			holder = fei;
			pW.e(ref holder);
			fei = (DJg)holder;
			holder = g;
			pW.e(ref holder);
			g = (DJT)holder;
			base.ys();
		}
	
		/// <summary>
		/// Factory for DaW: yZ reports the type, W builds a reader for an owner and parameter, and
		/// the single static instance h is what yn() returns.
		/// </summary>
		public class xJ : lH.wE
		{
		
			
			internal static readonly DaW.xJ h;
			
			public xJ()
			{
			}
			
			public override System.Type yZ()
			{
				System.Type type = typeof(DaW);
				return type;
			}
			
			static xJ()
			{
				h = new DaW.xJ();
			}
			
			public override System.Object W(System.Object owner, System.Object parameter)
			{
				System.Object instance = new DaW(owner, parameter);
				return instance;
			}
			
			public override void dT()
			{
				base.dT();
			}
			
			public override void dr()
			{
				base.dr();
			}
		}
	}
}
