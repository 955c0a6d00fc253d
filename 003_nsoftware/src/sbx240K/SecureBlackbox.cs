/*
 * Builds a MIME mail message from a stored message object and writes it to a stream, a file or a
 * byte array, optionally signed and/or encrypted through an S/MIME CAdES part handler.
 * WriteMessage checks its inputs, creates a TElMessage, then runs SetupStructure, SetupSecurity
 * and SetupHeader in that order, calling m with a stage name after each. It then assembles the
 * message with the configured charset and encodings and copies the generated Date, Message-ID and
 * X-Mailer values back into the message object. The certificate storages are built per write by
 * SetupSecurity and released in WriteMessage's finally block. External signing runs from
 * HandleSign to HandleRemoteSign to ExternalSign, which raises FireExternalSign on the owner.
 */
using nsoftware.DotNetSecureBlackbox;
using System;
using System.Collections.Generic;
namespace sbx240k
{
	public class ABC : fp
	{
		/// <summary>
		/// Set only when the component passed to the constructor is an ABd; while it is null,
		/// ExternalSign returns fo.b() without raising any event.
		/// </summary>
		protected ABd owner;
		/// <summary>
		/// Like headerEncoding and textEncoding, kept in 0..3 by its setter and converted through
		/// AdC when the message is assembled.
		/// </summary>
		protected int attachEncoding;
		protected string charset;
		/// <summary>
		/// Owned by this object: yS copies entries into it with AC instead of replacing the
		/// reference, so callers that hold the list see later changes.
		/// </summary>
		protected Apt encryptionCertificates;
		protected AAp externalCrypto;
		protected int headerEncoding;
		protected bool includeSigningCertificate;
		protected ABr message;
		protected string mailer;
		protected string tag;
		protected ABU securitySettings;
		protected ApG signingCertificate;
		protected Apt signingChain;
		protected string tempPath;
		protected int textEncoding;
		/// <summary>
		/// Both storages exist only during a write: SetupSecurity creates them and WriteMessage's
		/// finally releases them; ResetState, Xn and BV also release any left over.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage encryptionCertStorage;
		protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
		/// <summary>
		/// Advanced only in test mode; resetting it to 0 restarts the boundary numbering.
		/// </summary>
		protected int boundaryCounter;
		protected bool testMode;
		/// <summary>
		/// Called from the constructor and from Bh; it dereferences the collections, so they must
		/// already exist.
		/// </summary>
		private void ResetState()
		{
			ABC self = this;
			encryptionCertificates.Clear();
			this.externalCrypto.u();
			message.m();
			this.securitySettings.b();
			signingChain.Clear();
			// Passing null makes yv release the current signing certificate and return before
			// creating a new one.
			self.yv(null);
			object holder;
			if (this.encryptionCertStorage != null)
			{
				holder = this.encryptionCertStorage;
				fo.v(ref holder);
				this.encryptionCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)holder;
			}
			if (signingCertStorage != null)
			{
				holder = signingCertStorage;
				fo.v(ref holder);
				signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)holder;
			}
			attachEncoding = 0;
			this.charset = "utf-8";
			headerEncoding = 0;
			includeSigningCertificate = true;
			mailer = fo.P();
			tag = fo.P();
			tempPath = fo.P();
			textEncoding = 0;
			boundaryCounter = 0;
			this.testMode = false;
		}
		/// <summary>
		/// In test mode each call takes the next counter value, so the first three multipart
		/// containers built after a reset get 1, 2 and 3 after the fixed prefix; otherwise fo.P()
		/// supplies the boundary.
		/// </summary>
		protected string GenerateBoundary()
		{
			if (this.testMode)
			{
				boundaryCounter++;
				return "---=_Test_Boundary_" + fo.HR(boundaryCounter);
			}
			else
				return fo.P();
		}
		/// <summary>
		/// Called from HandleRemoteSign with the bytes the CAdES processor wants signed. It builds
		/// a parameter string, encodes the data, raises FireExternalSign on the owner and decodes
		/// the handler's reply. For a processor with ExternalHashCalculation true and no PSS the
		/// parameters are "InputIsHash=0;Scheme=PKCS1". With no processor, the hash name and
		/// parameters stay empty. Any exception yields fo.b() instead of propagating to the
		/// processor.
		/// </summary>
		protected byte[] ExternalSign(SBCAdES.TElCAdESSignatureProcessor processor, byte[] data)
		{
			byte[] result;
			if (owner == null)
			{
				result = fo.b();
				return result;
			}
			try
			{
				string signParams = "";
				string hashAlgorithm = "";
				if (processor != null)
				{
					hashAlgorithm = this.securitySettings.oG();
					if (processor.RemoteSigningParams.ExternalHashCalculation)
						signParams = "InputIsHash=0";
					else
						signParams = "InputIsHash=1";
					if (processor.Signature.UsePSS)
					{
						signParams += ";Scheme=PSS";
						// With PSS, extra parameters derived from the signing certificate are
						// appended after the scheme.
						signParams += AAQ.lz(signingCertificate.GT());
					}
					else
						signParams += ";Scheme=PKCS1";
				}
				string encodedData;
				// The same uu() test is repeated after the event, so input encoded through AAQ.H
				// is always decoded through AAQ.F, and plain input gets a plain reply.
				if (this.externalCrypto.uu() == 3 || this.externalCrypto.uu() == 4)
				{
					AAp crypto = this.externalCrypto;
					string operationId = "";
					string algorithm = hashAlgorithm;
					string parameters = signParams;
					byte[] buffer = data;
					int offset = 0;
					byte[] lengthSource = data;
					int length;
					// A null data array is treated as zero length rather than dereferenced.
					if (data != null)
						length = ((System.Array)lengthSource).Length;
					else
					{
						length = 0;
					}
					encodedData = AAQ.H(crypto, operationId, algorithm, parameters, fo.i(buffer, offset, length));
				}
				else
				{
					byte[] buffer = data;
					int offset = 0;
					byte[] lengthSource = data;
					int length;
					if (data != null)
						length = ((System.Array)lengthSource).Length;
					else
					{
						length = 0;
					}
					encodedData = fo.i(buffer, offset, length);
				}
				// The array is passed to the event and read again afterwards, so the handler
				// writes the signature into it.
				string[] signedData = fo.Hs("");
				owner.FireExternalSign("", hashAlgorithm, signParams, encodedData, signedData);
				if (this.externalCrypto.uu() == 3 || this.externalCrypto.uu() == 4)
					result = fo.HQ(AAQ.F(this.externalCrypto, fo.HM(signedData)));
				else
					result = fo.HQ(fo.HM(signedData));
			}
			catch (System.Exception)
			{
				result = fo.b();
			}
			return result;
		}
		/// <summary>
		/// A nonzero v() from the security settings wins. Otherwise the cipher's default key length
		/// in bytes is multiplied by 8, so a 16-byte default key gives 128. The factory is released
		/// even if the lookup throws.
		/// </summary>
		protected int GetBitsInKey()
		{
			int keyLength = 0;
			int blockLength = 0;
			int result;
			if (this.securitySettings.v() != 0)
			{
				result = this.securitySettings.v();
				return result;
			}
			int algorithm = AAQ.lA(this.securitySettings.Z());
			SBSymmetricCrypto.TElSymmetricCryptoFactory factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try
			{
				factory.GetDefaultKeyAndBlockLengths(algorithm, ref keyLength, ref blockLength);
				result = keyLength * 8;
			}
			finally
			{
				object holder = factory;
				fo.v(ref holder);
				factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)holder;
			}
			return result;
		}
		/// <summary>
		/// Maps the hash identifiers listed below to SHA-3 and BLAKE2 micalg names; any other
		/// identifier returns the input string unchanged.
		/// </summary>
		protected string GetMicalgName(string hashAlgorithm)
		{
			switch (AAQ.lQ(hashAlgorithm))
			{
				case 28946:
				{
					return "sha3-256";
				}
				case 28944:
				{
					return "sha3-384";
				}
				case 28945:
				{
					return "sha3-512";
				}
				case 28947:
				{
					return "blake2s-128";
				}
				case 28948:
				{
					return "blake2s-160";
				}
				case 28949:
				{
					return "blake2s-224";
				}
				case 28950:
				{
					return "blake2s-256";
				}
				case 28951:
				{
					return "blake2b-160";
				}
				case 28952:
				{
					return "blake2b-256";
				}
				case 28953:
				{
					return "blake2b-384";
				}
				case 28954:
				{
					return "blake2b-512";
				}
				default:
				{
					return hashAlgorithm;
				}
			}
		}
		/// <summary>
		/// Runs last of the three setup steps, after the main part and its security handler exist,
		/// and writes header fields onto that part.
		/// </summary>
		protected void SetupHeader(SBMIME.TElMessage mimeMessage)
		{
			ABC self = this;
			// A Sender is written only when si() is non-null and its s() is false.
			if (message.si() != null && !message.si().s())
				mimeMessage.Sender.AddAddress(message.si().y(), message.si().W());
			self.FillAddressList(message.lh(), mimeMessage.From);
			self.FillAddressList(message.sT(), mimeMessage.To_);
			self.FillAddressList(message.ld(), mimeMessage.CC);
			self.FillAddressList(message.lA(), mimeMessage.BCC);
			self.FillAddressList(message.se(), mimeMessage.ReplyTo);
			if (!fo.H(message.lc()))
				mimeMessage.SetComments(message.lc());
			string date = message.lQ();
			// The caller's date is used only when lJ() is set and the date text passes fo.H;
			// otherwise the current local time is written as an RFC 822 string, which
			// UpdateMessageFromAssembled later reads back.
			if (message.lJ() && !fo.H(date))
				mimeMessage.SetDate(fo.R(date));
			else
				mimeMessage.get_HeaderFields("Date").Value = SBDateUtils.__Global.LocalDateTimeToRFC822DateTimeString(SBDateUtils.__Global.DateTimeNow());
			if (message.lu())
				mimeMessage.RequestDeliveryReceipt = true;
			if (message.lB() && !fo.H(message.lK()))
				mimeMessage.MessageID = message.lK();
			if (!fo.H(message.lp()))
				mimeMessage.SetInReplyTo(message.lp());
			if (!fo.H(message.lv()))
				mimeMessage.SetKeywords(message.lv());
			if (!fo.H(mailer))
				mimeMessage.MainPart.SetFieldValue("X-Mailer", mailer, true);
			mimeMessage.Priority = AdC.HY(message.sl());
			if (message.ss())
				mimeMessage.RequestReadReceipt = true;
			if (!fo.H(message.sr()))
				mimeMessage.SetReferences(message.sr());
			if (!fo.H(message.sG()))
				mimeMessage.SetReturnPath(message.sG());
			if (!fo.H(message.sX()))
				mimeMessage.SetSubject(message.sX());
			// Copies custom header fields, skipping any name that starts with "Content-" (any
			// case) or equals "MIME-Version", so those headers come only from the part structure
			// built earlier.
			if (message.lz() != null)
			{
				int lastIndex = message.lz().get_Count() - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					// lastIndex is raised by one so the do-while runs exactly Count times; with
					// Count 0 the if above skips the loop.
					lastIndex++;
					do
					{
						II field = message.lz().b(index);
						if (!SBStrUtils.__Global.StringStartsWith(field.T(), "Content-", true) && !SBStrUtils.__Global.StringEqualsIgnoreCase(field.T(), "MIME-Version"))
							mimeMessage.MainPart.Header.AddField(field.T(), field.q(), false);
						index++;
					}
					while (index != lastIndex);
				}
			}
		}
		/// <summary>
		/// Returns without clearing when either argument is null. The target list is cleared before
		/// filling, so a reused list holds only these addresses.
		/// </summary>
		protected void FillAddressList(ABn addresses, SBMIME.TElMailAddressList list)
		{
			if (addresses == null || list == null)
				return;
			list.Clear();
			if (addresses.get_Count() == 0)
				return;
			// Maps group names to group objects already added; CaseSensitive false means "Team"
			// and "team" share one group, named after the first address seen.
			SBStringList.TElStringList groups = new SBStringList.TElStringList();
			try
			{
				groups.CaseSensitive = false;
				int lastIndex = addresses.get_Count() - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						ABk address = addresses.Bz(index);
						// Addresses whose c() passes fo.H go straight into the list; the others go
						// into their named group.
						if (fo.H(address.c()))
							list.AddAddress(address.y(), address.W());
						else
						{
							int groupIndex = groups.IndexOf(address.c());
							SBMIME.TElMailAddressGroup group;
							if (!(groupIndex < 0))
								group = groups.get_Objects(groupIndex) as SBMIME.TElMailAddressGroup;
							else
							{
								group = new SBMIME.TElMailAddressGroup();
								group.Name = address.c();
								// Each group is added to the list once, when its name first
								// appears, and later members are appended to that same object.
								list.AddGroup(group, false);
								groups.AddObject(group.Name, group);
							}
							group.AddAddress(address.y(), address.W());
						}
						index++;
					}
					while (index != lastIndex);
				}
			}
			finally
			{
				object holder = groups;
				fo.v(ref holder);
				groups = (SBStringList.TElStringList)holder;
			}
		}
		/// <summary>
		/// Fills a part from an attachment: data (zero length when un() is null), Content-ID,
		/// description, type and subtype, then an "attachment" disposition.
		/// </summary>
		protected void SetupAttachmentPart(ABG attachment, SBMIME.TElMessagePart part)
		{
			ABC self = this;
			SBMIME.TElMessagePart target = part;
			byte[] data = attachment.un();
			int offset = 0;
			byte[] lengthSource = attachment.un();
			int length;
			if (lengthSource != null)
				length = ((System.Array)lengthSource).Length;
			else
			{
				length = 0;
			}
			target.SetData(data, offset, length);
			if (!fo.H(attachment.uf()))
				part.SetContentID(attachment.uf(), false);
			if (!fo.H(attachment.uu()))
				part.SetContentDescription(attachment.uu(), false);
			// With no content type, the part's type becomes application, and the subtype becomes
			// octet-stream unless one is given. The attachment itself is left as is.
			if (fo.H(attachment.H()))
			{
				part.SetContentType("application", false);
				if (fo.H(attachment.c()))
					part.SetContentSubtype("octet-stream", false);
				else
					part.SetContentSubtype(attachment.c(), false);
			}
			else
			{
				part.SetContentType(attachment.H(), false);
				part.SetContentSubtype(attachment.c(), false);
			}
			self.SetContentDisposition(attachment, false, part);
		}
		/// <summary>
		/// The disposition parameters are cleared before being rebuilt, so a part set up twice
		/// keeps only the current ones.
		/// </summary>
		protected void SetContentDisposition(ABG attachment, bool inline, SBMIME.TElMessagePart part)
		{
			if (inline)
				part.SetContentDisposition("inline", true);
			else
				part.SetContentDisposition("attachment", true);
			SBMIME.TElMessageHeaderField field = part.Header.GetField("Content-Disposition", 0);
			if (field == null)
				return;
			field.ClearParams();
			if (!fo.H(attachment.uj()))
				field.AddParam("filename", attachment.uj());
			if (!fo.s(attachment.Z()))
				field.AddParam("creation-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.Z()));
			if (!fo.s(attachment.uy()))
				field.AddParam("modification-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.uy()));
			if (!fo.s(attachment.uw()))
				field.AddParam("read-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.uw()));
			// Size is written whenever uv() is zero or more, so a zero-byte attachment still gets
			// size 0 and a negative value omits it.
			if (attachment.uv() >= 0L)
				field.AddParam("size", fo.Hv(attachment.uv()));
		}
		/// <summary>
		/// Does nothing unless signing (oo) or encryption (D) is requested; otherwise one handler
		/// is attached to the main part for both operations, so SetupStructure must already have
		/// set the main part.
		/// </summary>
		protected void SetupSecurity(SBMIME.TElMessage mimeMessage)
		{
			ABC self = this;
			if (!this.securitySettings.oo() && !this.securitySettings.D())
				return;
			SBSMIMECAdES.TElMessagePartHandlerSMimeCAdES handler = new SBSMIMECAdES.TElMessagePartHandlerSMimeCAdES(null);
			if (this.securitySettings.oo())
			{
				handler.EncoderSigned = true;
				// Clear-format signing is enabled only when oj() is 0.
				handler.EncoderSignOnlyClearFormat = this.securitySettings.oj() == 0;
				handler.EncoderMicalg = self.GetMicalgName(this.securitySettings.oG());
				handler.EncoderSignBeforeCrypt = this.securitySettings.ob();
				handler.EncoderSignTime = SBDateUtils.__Global.DateTimeClone(this.securitySettings.R());
				handler.EncoderSignRootHeader = this.securitySettings.oK();
				handler.EncoderIgnoreCertAddress = true;
				// The signing certificate is added first to a new storage, so it sits at index 0,
				// which SigningCertIndex relies on below.
				signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
				signingCertStorage.Add((SBX509.TElX509Certificate)signingCertificate.GT(), true);
				handler.EncoderIncludeCertificate = includeSigningCertificate;
				// A non-empty chain forces the certificate and its issuers into the signature,
				// whatever includeSigningCertificate says.
				if (signingChain != null && !(signingChain.get_Count() == 0))
				{
					AAY.d(signingChain, signingCertStorage, false);
					handler.EncoderIncludeCertificate = true;
					handler.EncoderIncludeIssuerCertificates = true;
				}
				handler.EncoderSignCertStorage = signingCertStorage;
				// In external mode signing goes through CAdES, and HandleSign is attached to
				// configure each signature processor.
				if (self.IsExternalSigning())
				{
					handler.UseCAdES = true;
					handler.SigningCertIndex = 0;
					handler.OnSign += new SBSMIMECAdES.TSBSMimeCAdESSign(HandleSign);
				}
			}
			if (this.securitySettings.D())
			{
				handler.EncoderCrypted = true;
				handler.EncoderCryptBitsInKey = self.GetBitsInKey();
				handler.EncoderCryptAlgorithm = AAQ.lA(this.securitySettings.Z());
				handler.EncoderAlignEncryptedKey = true;
				// The encryption storage is built fresh on each write from the current
				// encryptionCertificates.
				this.encryptionCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
				AAY.d(encryptionCertificates, this.encryptionCertStorage, true);
				handler.EncoderCryptCertStorage = this.encryptionCertStorage;
			}
			mimeMessage.MainPart.MessagePartHandler = handler;
		}
		/// <summary>
		/// Chooses the MIME tree. HTML becomes multipart/related (HTML plus attachments whose y()
		/// is true) when ln() is set, or a single HTML part otherwise. Text and HTML together
		/// become multipart/alternative. For example, text, HTML, ln() and lW() set and two
		/// attachments, one with y() true, give mixed[alternative[text, related[html, inline
		/// attachment]], other attachment]. Each local is set to null once its part is handed to a
		/// parent, so the finally releases only parts not yet attached.
		/// </summary>
		protected void SetupStructure(SBMIME.TElMessage mimeMessage)
		{
			ABC self = this;
			SBMIME.TElMessagePart textPart = null;
			SBMIME.TElMessagePart htmlPart = null;
			SBMIME.TElMessagePart bodyPart = null;
			SBMIME.TElMessagePart part = null;
			SBMIME.TElMessagePart mainPart = null;
			int attachmentCount = message.ly().get_Count();
			try
			{
				int lastIndex;
				int index;
				ABG attachment;
				if (fo.H(message.lO()))
					htmlPart = null;
				else if (message.ln())
				{
					htmlPart = new SBMIME.TElMultiPartList();
					((object)htmlPart as SBMIME.TElMultiPartList).Boundary = self.GenerateBoundary();
					htmlPart.SetContentSubtype("related", false);
					part = new SBMIME.TElPlainTextPart();
					part.SetContentSubtype("html", false);
					part.SetText(message.lO());
					htmlPart.AddPart(part);
					part = null;
					lastIndex = attachmentCount - 1;
					index = 0;
					if (index <= lastIndex)
					{
						lastIndex++;
						do
						{
							attachment = message.ly().H(index);
							if (attachment.y())
							{
								// Related parts are always given a Content-ID, and their
								// disposition is "inline" instead of "attachment".
								part = new SBMIME.TElMessagePart(mimeMessage, (SBMIME.TElMessagePart)null);
								part.SetContentID(attachment.uf(), false);
								SBMIME.TElMessagePart target = part;
								byte[] data = attachment.un();
								int offset = 0;
								byte[] lengthSource = attachment.un();
								int length;
								if (lengthSource != null)
									length = ((System.Array)lengthSource).Length;
								else
								{
									length = 0;
								}
								target.SetData(data, offset, length);
								if (!fo.H(attachment.uu()))
									part.SetContentDescription(attachment.uu(), false);
								AdC.a(attachment, part);
								self.SetContentDisposition(attachment, true, part);
								htmlPart.AddPart(part);
								part = null;
							}
							index++;
						}
						while (index != lastIndex);
					}
				}
				else
				{
					htmlPart = new SBMIME.TElPlainTextPart(mimeMessage, (SBMIME.TElMessagePart)null);
					htmlPart.SetContentSubtype("html", false);
					htmlPart.SetText(message.lO());
				}
				// With no text, the HTML part (or null) becomes the body; with text but no HTML,
				// the text part becomes the body.
				if (fo.H(message.sm()))
				{
					textPart = null;
					bodyPart = htmlPart;
					htmlPart = null;
				}
				else
				{
					textPart = new SBMIME.TElPlainTextPart(mimeMessage, (SBMIME.TElMessagePart)null);
					textPart.SetText(message.sm());
					if (htmlPart == null)
					{
						bodyPart = textPart;
						textPart = null;
					}
					else
					{
						bodyPart = new SBMIME.TElMultiPartList(mimeMessage, (SBMIME.TElMessagePart)null);
						((object)bodyPart as SBMIME.TElMultiPartList).Boundary = self.GenerateBoundary();
						bodyPart.SetContentSubtype("alternative", false);
						bodyPart.AddPart(textPart);
						textPart = null;
						bodyPart.AddPart(htmlPart);
						htmlPart = null;
					}
				}
				// With no body: zero attachments give an empty text part, one attachment becomes
				// the main part itself, and two or more go into multipart/mixed. The else further
				// down belongs to this bodyPart == null test.
				if (bodyPart == null)
					if (attachmentCount == 0)
						mainPart = new SBMIME.TElPlainTextPart(mimeMessage, (SBMIME.TElMessagePart)null);
					else if (attachmentCount == 1)
					{
						attachment = message.ly().H(0);
						mainPart = new SBMIME.TElMessagePart();
						self.SetupAttachmentPart(attachment, mainPart);
					}
					else
					{
						mainPart = new SBMIME.TElMultiPartList(mimeMessage, (SBMIME.TElMessagePart)null);
						((object)mainPart as SBMIME.TElMultiPartList).Boundary = self.GenerateBoundary();
						mainPart.SetContentSubtype("mixed", false);
						lastIndex = attachmentCount - 1;
						index = 0;
						if (index <= lastIndex)
						{
							lastIndex++;
							do
							{
								attachment = message.ly().H(index);
								part = new SBMIME.TElMessagePart(mimeMessage, (SBMIME.TElMessagePart)null);
								self.SetupAttachmentPart(attachment, part);
								mainPart.AddPart(part);
								part = null;
								index++;
							}
							while (index != lastIndex);
						}
					}
				else if (!message.lW())
				{
					mainPart = bodyPart;
					bodyPart = null;
				}
				else
				{
					mainPart = new SBMIME.TElMultiPartList(mimeMessage, (SBMIME.TElMessagePart)null);
					((object)mainPart as SBMIME.TElMultiPartList).Boundary = self.GenerateBoundary();
					mainPart.SetContentSubtype("mixed", false);
					mainPart.AddPart(bodyPart);
					bodyPart = null;
					lastIndex = attachmentCount - 1;
					index = 0;
					if (index <= lastIndex)
					{
						lastIndex++;
						do
						{
							attachment = message.ly().H(index);
							// Attachments with y() true were already placed inside the related
							// part, so only the others are added here.
							if (!attachment.y())
							{
								part = new SBMIME.TElMessagePart(mimeMessage, (SBMIME.TElMessagePart)null);
								self.SetupAttachmentPart(attachment, part);
								mainPart.AddPart(part);
								part = null;
							}
							index++;
						}
						while (index != lastIndex);
					}
				}
				// Clearing mainPart after handing it over keeps the finally from releasing the
				// part the message now holds.
				mimeMessage.SetMainPart(mainPart, false);
				mainPart = null;
			}
			finally
			{
				object holder = part;
				fo.v(ref holder);
				part = (SBMIME.TElMessagePart)holder;
				holder = textPart;
				fo.v(ref holder);
				textPart = (SBMIME.TElMessagePart)holder;
				holder = htmlPart;
				fo.v(ref holder);
				htmlPart = (SBMIME.TElMessagePart)holder;
				holder = bodyPart;
				fo.v(ref holder);
				bodyPart = (SBMIME.TElMessagePart)holder;
				holder = mainPart;
				fo.v(ref holder);
				mainPart = (SBMIME.TElMessagePart)holder;
			}
		}
		/// <summary>
		/// Shared by O, K and XG. The checks run in order: stream, message, at least one From
		/// address, a Sender when there are several From addresses, the signing certificate and its
		/// private key (unless signing is external), and encryption certificates; each calls fo.m
		/// with a code and text.
		/// </summary>
		protected void WriteMessage(System.IO.Stream stream)
		{
			ABC self = this;
			if (stream == null)
				fo.m(1048577, "No output stream provided");
			if (message == null)
				fo.m(1048578, "No mail message has been provided");
			ABn fromAddresses = self.wQ();
			if (fromAddresses == null || fromAddresses.get_Count() == 0)
				fo.m(1048578, "The From address is empty; at least one address is required");
			if (fromAddresses.get_Count() > 1 && (self.wX() == null || fo.H(self.wX().W())))
				fo.m(1048578, "A non-empty Sender address is required in case of several From addresses");
			if (this.securitySettings.oo())
			{
				if (signingCertificate == null || signingCertificate.GT() == null)
					fo.m(1048578, "No signing certificate is provided");
				if (!signingCertificate.GT().PrivateKeyExists && !self.IsExternalSigning())
					fo.m(1048581, "The certificate does not have an associated private key");
			}
			if (this.securitySettings.D() && (encryptionCertificates == null || encryptionCertificates.get_Count() == 0))
				fo.m(1048578, "No encryption certificate(s) provided");
			// The stage names passed to m after each step let a listener inspect the TElMessage
			// between steps.
			SBMIME.TElMessage mimeMessage = new SBMIME.TElMessage(false, message.lf());
			try
			{
				self.m(0, "MailWriter.BeforeSetupStructure.Message", (object)mimeMessage);
				self.SetupStructure(mimeMessage);
				self.m(0, "MailWriter.AfterSetupStructure.Message", (object)mimeMessage);
				self.SetupSecurity(mimeMessage);
				self.m(0, "MailWriter.AfterSetupSecurity.Message", (object)mimeMessage);
				self.SetupHeader(mimeMessage);
				self.m(0, "MailWriter.AfterSetupHeader.Message", (object)mimeMessage);
				int result = 0;
				try
				{
					result = mimeMessage.AssembleMessage(stream, this.charset, AdC.He(headerEncoding), AdC.HG(textEncoding), AdC.HG(attachEncoding), false);
					self.m(0, "MailWriter.Assembled.Message", (object)mimeMessage);
				}
				catch (System.Exception ex)
				{
					IM.m(ex, 22020097, "Failed to assemble the mail message");
				}
				// Return codes 0 and 1 are both accepted; any other code is reported with the
				// value in the text.
				if (result != 0 && result != 1)
					fo.v(22020097, "Failed to assemble a message with error code {0}", new object[]{(object)result});
				// Runs after assembly so the Date and Message-ID the assembler produced can be
				// copied back.
				self.UpdateMessageFromAssembled(mimeMessage);
			}
			finally
			{
				// Releasing the storages here means each write builds them again from the current
				// certificates.
				object holder = mimeMessage;
				fo.v(ref holder);
				mimeMessage = (SBMIME.TElMessage)holder;
				holder = this.encryptionCertStorage;
				fo.v(ref holder);
				this.encryptionCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)holder;
				holder = signingCertStorage;
				fo.v(ref holder);
				signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)holder;
			}
		}
		/// <summary>
		/// Reverses SetupHeader's choices: where the Date or Message-ID was generated rather than
		/// supplied, it stores the assembled value in the message and sets the matching flag to
		/// false. The Date is stored only if it parses as RFC 822 time.
		/// </summary>
		protected void UpdateMessageFromAssembled(SBMIME.TElMessage mimeMessage)
		{
			SBMIME.TElMessageHeaderField field;
			if (!message.lJ() || fo.H(message.lQ()))
			{
				field = mimeMessage.MainPart.Header.GetField("Date", 0);
				if (field != null)
				{
					System.DateTime date = fo.K();
					if (SBDateUtils.__Global.RFC822TimeStringToUniversalTime(field.Value, ref date))
					{
						message.Xk(fo.T(date));
						message.Xn(false);
					}
				}
			}
			if (!message.lB() || fo.H(message.lK()))
			{
				message.XE(mimeMessage.MessageID);
				message.XU(false);
			}
			if (fo.H(message.lf()))
			{
				field = mimeMessage.MainPart.Header.GetField("X-Mailer", 0);
				if (field != null)
					message.G = field.Value;
			}
		}
		/// <summary>
		/// Any Y value other than 0 and 1 counts as external signing.
		/// </summary>
		protected bool IsExternalSigning()
		{
			return this.externalCrypto.Y != 0 && this.externalCrypto.Y != 1;
		}
		/// <summary>
		/// Reads a setting by name. BitsInKey reports securitySettings.v(), so 0 there means
		/// GetBitsInKey falls back to the cipher default. Unknown names go to the base class.
		/// </summary>
		protected override string Ah(string name)
		{
			if (fo.e(name, "BitsInKey"))
				return this.BM().Bw((long)this.securitySettings.v());
			else if (fo.e(name, "IncludeSigningCertificate"))
				return this.BM().Bw(includeSigningCertificate);
			else if (fo.e(name, "TempPath"))
				return this.BM().Bw(tempPath);
			else if (fo.e(name, "TestMode"))
				return this.BM().Bw(this.testMode);
			else
				return base.Ah(name);
		}
		/// <summary>
		/// The counterpart of Ah: BitsInKey is written into the security settings through Qn, not
		/// stored here.
		/// </summary>
		protected override void o(string name, string value)
		{
			if (fo.e(name, "BitsInKey"))
				this.securitySettings.Qn(this.BM().q(value));
			else if (fo.e(name, "IncludeSigningCertificate"))
				includeSigningCertificate = this.BM().y(value);
			else if (fo.e(name, "TempPath"))
				tempPath = this.BM().u(value);
			else if (fo.e(name, "TestMode"))
				this.testMode = this.BM().y(value);
			else
				base.o(name, value);
		}
		/// <summary>
		/// The base reset runs first, then this class's own state returns to its defaults.
		/// </summary>
		protected override void Bh()
		{
			ABC self = this;
			base.Bh();
			self.ResetState();
		}
		/// <summary>
		/// When the sender is not a CAdES processor, ExternalSign gets null and sends empty hash
		/// and parameter strings.
		/// </summary>
		protected void HandleRemoteSign(object sender, byte[] data, ref byte[] signature)
		{
			ABC self = this;
			SBCAdES.TElCAdESSignatureProcessor processor;
			if (sender is SBCAdES.TElCAdESSignatureProcessor)
				processor = sender as SBCAdES.TElCAdESSignatureProcessor;
			else
				processor = null;
			signature = self.ExternalSign(processor, data);
		}
		/// <summary>
		/// Attached to OnSign by SetupSecurity. It switches the processor to remote signing, routes
		/// signing to HandleRemoteSign and sets the signature type from externalCrypto.H(): 0 for
		/// PKCS1, 1 for CMS, any other value leaves the default. CreateBaselineB is called only
		/// after all of this is in place.
		/// </summary>
		protected void HandleSign(object sender, SBCAdES.TElCAdESSignatureProcessor processor)
		{
			if (processor == null)
				return;
			processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(HandleRemoteSign);
			processor.RemoteSigningMode = true;
			switch (this.externalCrypto.H())
			{
				case 0:
				{
					processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
					break;
				}
				case 1:
				{
					processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
					break;
				}
			}
			processor.RemoteSigningParams.ExternalHashCalculation = this.externalCrypto.un();
			processor.CreateBaselineB((SBX509.TElX509Certificate)signingCertificate.GT());
		}
		/// <summary>
		/// The collections are created before ResetState runs, because ResetState clears them.
		/// </summary>
		public ABC(object component, object context) : base(component, context)
		{
			ABC self = this;
			if (component is ABd)
				owner = (ABd)component;
			AdC.s();
			encryptionCertificates = new Apt();
			this.externalCrypto = new AAp();
			message = new ABr();
			this.securitySettings = new ABU();
			signingChain = new Apt();
			signingCertificate = null;
			this.encryptionCertStorage = null;
			signingCertStorage = null;
			self.ResetState();
			Apz.e().s();
		}
		/// <summary>
		/// Releases every owned object, including any storages left from an interrupted write,
		/// before base.BV.
		/// </summary>
		public override void BV()
		{
			object holder = message;
			fo.v(ref holder);
			message = (ABr)holder;
			holder = encryptionCertificates;
			fo.v(ref holder);
			encryptionCertificates = (Apt)holder;
			holder = this.externalCrypto;
			fo.v(ref holder);
			this.externalCrypto = (AAp)holder;
			holder = this.securitySettings;
			fo.v(ref holder);
			this.securitySettings = (ABU)holder;
			holder = signingCertificate;
			fo.v(ref holder);
			signingCertificate = (ApG)holder;
			holder = signingChain;
			fo.v(ref holder);
			signingChain = (Apt)holder;
			holder = this.encryptionCertStorage;
			fo.v(ref holder);
			this.encryptionCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)holder;
			holder = signingCertStorage;
			fo.v(ref holder);
			signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)holder;
			base.BV();
		}
		/// <summary>
		/// Unlike ResetState, it leaves externalCrypto and securitySettings as they are and
		/// releases the signing certificate directly instead of going through yv.
		/// </summary>
		public void Xn()
		{
			message.m();
			attachEncoding = 0;
			this.charset = "utf-8";
			encryptionCertificates.Clear();
			headerEncoding = 0;
			includeSigningCertificate = true;
			mailer = fo.P();
			tag = fo.P();
			object holder = signingCertificate;
			fo.v(ref holder);
			signingCertificate = (ApG)holder;
			signingChain.Clear();
			tempPath = fo.P();
			textEncoding = 0;
			holder = this.encryptionCertStorage;
			fo.v(ref holder);
			this.encryptionCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)holder;
			holder = signingCertStorage;
			fo.v(ref holder);
			signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)holder;
			boundaryCounter = 0;
			this.testMode = false;
		}
		public int v(byte[] data)
		{
			return message.Bf(data);
		}
		public int W(string value)
		{
			return message.Bz(value);
		}
		public int T(string value, byte[] data)
		{
			return message.m(value, data);
		}
		/// <summary>
		/// The stream from IM.BY is released in the finally even when WriteMessage fails partway.
		/// </summary>
		public void O(string path)
		{
			ABC self = this;
			System.IO.Stream stream = IM.BY(path);
			try
			{
				self.WriteMessage(stream);
			}
			finally
			{
				object holder = stream;
				fo.v(ref holder);
				stream = (System.IO.Stream)holder;
			}
		}
		public void K(System.IO.Stream stream)
		{
			ABC self = this;
			self.WriteMessage(stream);
		}
		/// <summary>
		/// Writes into a memory stream and returns IM.Br of it; the stream is released after the
		/// return value is taken.
		/// </summary>
		public byte[] XG()
		{
			ABC self = this;
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				self.WriteMessage(stream);
				return IM.Br(stream);
			}
			finally
			{
				object holder = stream;
				fo.v(ref holder);
				stream = (System.IO.MemoryStream)holder;
			}
		}
		public int Xt()
		{
			return attachEncoding;
		}
		public ABt Xr()
		{
			return message.ly();
		}
		public ABn XE()
		{
			return message.lA();
		}
		public ABn XU()
		{
			return message.ld();
		}
		public override string QC()
		{
			return this.charset;
		}
		public Apt XV()
		{
			return encryptionCertificates;
		}
		public ABn Xd()
		{
			return message.lh();
		}
		public int XC()
		{
			return headerEncoding;
		}
		public string Xj()
		{
			return mailer;
		}
		public ABr Xh()
		{
			return message;
		}
		public If XM()
		{
			return message.lz();
		}
		public ABn Xo()
		{
			return message.se();
		}
		public ABU XS()
		{
			return this.securitySettings;
		}
		public ABk Xl()
		{
			return message.si();
		}
		public ABn XI()
		{
			return message.sT();
		}
		public ApG Xf()
		{
			return signingCertificate;
		}
		public Apt Xz()
		{
			return signingChain;
		}
		public int wp()
		{
			return textEncoding;
		}
		public AAp wA()
		{
			return this.externalCrypto;
		}
		public string wB()
		{
			return tag;
		}
		/// <summary>
		/// Accepts 0 to 3 inclusive; -1 or 4 go to fo.m with the encoding error code. yj and yt
		/// apply the same range.
		/// </summary>
		public void g(int value)
		{
			if (value < 0 || value > 3)
				fo.m(1048580, "Invalid mail encoding");
			attachEncoding = value;
		}
		public void N(ABt value)
		{
			message.XQ(value);
		}
		public void yp(ABn value)
		{
			message.XX(value);
		}
		public void yy(ABn value)
		{
			message.Xw(value);
		}
		/// <summary>
		/// A value that passes fo.H falls back to "utf-8", the default ResetState and Xn also use.
		/// </summary>
		public void yF(string value)
		{
			if (fo.H(value))
			{
				this.charset = "utf-8";
				return;
			}
			this.charset = value;
		}
		/// <summary>
		/// Assigning the list to itself is ignored, so it is never cleared before being copied;
		/// null clears it.
		/// </summary>
		public void yS(Apt value)
		{
			if ((object)value == (object)encryptionCertificates)
				return;
			if (value == null)
				encryptionCertificates.Clear();
			else
				encryptionCertificates.AC((fM)value);
		}
		public void yr(ABn value)
		{
			message.Xt(value);
		}
		public void yj(int value)
		{
			if (value < 0 || value > 3)
				fo.m(1048580, "Invalid mail encoding");
			headerEncoding = value;
		}
		public void yH(string value)
		{
			mailer = value;
		}
		/// <summary>
		/// Same rules as yS: itself is ignored, null clears through m(), anything else is copied
		/// with Ad.
		/// </summary>
		public void yd(ABr value)
		{
			if ((object)value == (object)message)
				return;
			if (value == null)
				message.m();
			else
				message.Ad((fh)value);
		}
		public void ym(If value)
		{
			message.XC(value);
		}
		public void ya(ABn value)
		{
			message.XS(value);
		}
		public void yb(ABk value)
		{
			message.XI(value);
		}
		public void yC(ABn value)
		{
			message.Xf(value);
		}
		/// <summary>
		/// Releases the current certificate and stores a clone of the given one in a new ApG, so
		/// later changes to the caller's certificate do not reach this object.
		/// </summary>
		public void yv(ApG value)
		{
			if ((object)value == (object)signingCertificate)
				return;
			object holder = signingCertificate;
			fo.v(ref holder);
			signingCertificate = (ApG)holder;
			if (value == null)
				return;
			signingCertificate = new ApG();
			value.GT().Clone((SBX509.TElX509Certificate)signingCertificate.GT(), true);
		}
		public void yW(Apt value)
		{
			if ((object)value == (object)signingChain)
				return;
			if (value == null)
				signingChain.Clear();
			else
				signingChain.AC((fM)value);
		}
		public void yt(int value)
		{
			if (value < 0 || value > 3)
				fo.m(1048580, "Invalid mail encoding");
			textEncoding = value;
		}
		public void yE(string value)
		{
			tag = value;
		}
		/// <summary>
		/// Used by WriteMessage as the From list; it returns the same list as Xd.
		/// </summary>
		public ABn wQ()
		{
			ABC self = this;
			return self.Xd();
		}
		public void yl(ABr value)
		{
			ABC self = this;
			self.yd(value);
		}
		public ABk wX()
		{
			ABC self = this;
			return self.Xl();
		}
		/// <summary>
		/// Every instance returns the one shared wE.T descriptor.
		/// </summary>
		public override fj.wB BM()
		{
			return ABC.wE.T;
		}
		/// <summary>
		/// Describes ABC: the static constructor creates the single T instance, and S builds a new
		/// ABC for a component and context.
		/// </summary>
		public class wE : fp.wA
		{
			internal static readonly ABC.wE T;
			public wE() : base()
			{
			}
			public override System.Type Bo()
			{
				return typeof(ABC);
			}
			static wE()
			{
				ABC.wE.T = new ABC.wE();
			}
			public override object S(object component, object context)
			{
				return new ABC(component, context);
			}
			public override void BS()
			{
				base.BS();
			}
			public override void Bl()
			{
				base.Bl();
			}
		}
	}
	/// <summary>
	/// Holds nine values with defaults set in H: l is 3, s is 1, the flags are false and the
	/// remaining numbers are 0.
	/// </summary>
	public class ABj : fh
	{
		protected internal int eva;
		protected internal int l;
		protected internal System.DateTime n;
		protected internal bool C;
		protected internal string G;
		protected internal string o;
		protected internal int s;
		protected internal bool evb;
		protected internal string j;
		protected internal void H()
		{
			eva = 0;
			this.l = 3;
			n = fo.K();
			this.C = false;
			this.G = fo.P();
			this.o = fo.P();
			s = 1;
			evb = false;
			j = fo.P();
		}
		/// <summary>
		/// A null source restores H's defaults. A source that is not an ABj goes to fo.x().
		/// Otherwise every field is copied after the base, and the date is cloned rather than
		/// shared.
		/// </summary>
		public override void Ad(fh source)
		{
			ABj self = this;
			if (source == null)
			{
				self.H();
				return;
			}
			if (!(source is ABj))
				fo.x();
			base.Ad(source);
			eva = ((ABj)source).eva;
			this.l = ((ABj)source).l;
			n = SBDateUtils.__Global.DateTimeClone(((ABj)source).n);
			this.C = ((ABj)source).C;
			this.G = ((ABj)source).G;
			this.o = ((ABj)source).o;
			s = ((ABj)source).s;
			evb = ((ABj)source).evb;
			j = ((ABj)source).j;
		}
		public override fh BU()
		{
			return new ABj();
		}
		public ABj() : base()
		{
			ABj self = this;
			self.H();
		}
		public override void BV()
		{
			base.BV();
		}
		public int P()
		{
			return eva;
		}
		public int L()
		{
			return this.l;
		}
		public string a()
		{
			return fo.T(n);
		}
		public bool N()
		{
			return this.C;
		}
		public string y()
		{
			return this.G;
		}
		public string T()
		{
			return this.o;
		}
		public int m()
		{
			return s;
		}
		public bool v()
		{
			return evb;
		}
		public string b()
		{
			return j;
		}
		/// <summary>
		/// W, u and c return the same values as P, L and m.
		/// </summary>
		public int W()
		{
			ABj self = this;
			return self.P();
		}
		public int u()
		{
			ABj self = this;
			return self.L();
		}
		public int c()
		{
			ABj self = this;
			return self.m();
		}
	}
	/// <summary>
	/// A list type whose Bd creates another ABh and whose BC creates ABj items.
	/// </summary>
	public class ABh : fM, System.Collections.IList
	{
		public override fM Bd()
		{
			return new ABh();
		}
		public override fh BC()
		{
			return new ABj();
		}
		public ABh() : base()
		{
		}
		public override void BV()
		{
			base.BV();
		}
	}
}
