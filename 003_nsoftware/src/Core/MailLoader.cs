/*
 * Parses a MIME mail message from a file, stream or byte array into a shared MimeMessage state
 * object, unwrapping S/MIME encryption and signatures along the way. LoadStream clears the
 * per-message state, parses the message with the configured charsets and header limit, and copies
 * header fields and address lists. It then sends the main part either down the S/MIME path or into
 * LoadData, which recurses through multipart containers by subtype and sorts each leaf into a text
 * body or an attachment. Encrypted parts are decrypted with the one certificate held in
 * DecryptCert. Signed parts record their algorithm, time and verdict in Signature, resolve the
 * signer certificate, and can run chain validation with a validator that is attached before each
 * check and detached after it. Configuration names go first to the validation session settings and
 * then to the charset, header-size and temp-path fields, while the public getters and setters
 * mostly pass straight through to members of StateData or Session.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBTypes;
using SBConstants;
using SBRDN;
using SBStrUtils;
using SBBufferUtils;
using SBRandom;
using SBCryptoProv;
using SBX509;
using SBASN1;
using SBCustomCertStorage;
using SBCertValidator;

namespace Core
{
    public class MailLoader : ProviderSettings
    {
        /// <summary>
        /// Assigned in the constructor only when the owner implements the events interface, so it
        /// can stay null; every callback site checks it before firing.
        /// </summary>
        protected internal IDecryptionSignatureEvents Listener;

        /// <summary>
        /// Validation session: supplies the known, trusted and blocked certificate lists, CRLs,
        /// OCSP data and policy flags, and takes precedence over the local fields for configuration
        /// names in GetConfig and SetConfig.
        /// </summary>
        protected internal CertValidationSettings Session;

        /// <summary>
        /// Owned copy of the decryption certificate, replaced only through SetDecryptionCert.
        /// LoadSMIMEEncryptedMessage puts it into a temporary storage as the only certificate
        /// available for decoding.
        /// </summary>
        protected internal CertificateEntry DecryptCert;

        /// <summary>
        /// Reset by ResetState and exposed through Options; the loading methods here never read it.
        /// </summary>
        protected internal ExternalCryptoSettings ReaderSettings;

        /// <summary>
        /// When empty, LoadStream parses headers as "utf-8" and passes false as the header-charset
        /// flag; otherwise it passes this name and true.
        /// </summary>
        protected internal string HeaderCharset;

        /// <summary>
        /// Zero means LoadStream leaves the parser's MaxHeaderSize untouched; any other value is
        /// copied onto the message before parsing.
        /// </summary>
        protected internal int MaxHeaderSize;

        /// <summary>
        /// Receives everything extracted from the last loaded message: addresses, header values,
        /// text bodies, custom headers and attachment items. It is reset at the start of each load.
        /// </summary>
        protected internal MimeMessage StateData;

        /// <summary>
        /// Collects the encryption and signature results of the current message; Initialize is
        /// called on it at every reset.
        /// </summary>
        protected internal MailSecurityRecord Signature;

        /// <summary>
        /// Owned clone of the signer certificate found for the current message, or null. It is
        /// disposed and replaced on each reset.
        /// </summary>
        protected internal CertificateEntry CurrentSigner;

        /// <summary>
        /// Stored and read back only through the "TempPath" configuration name.
        /// </summary>
        protected internal string TempPath;

        /// <summary>
        /// Text-part counterpart of HeaderCharset: empty means "utf-8" with the text-charset flag
        /// set to false.
        /// </summary>
        protected internal string TextCharset;

        /// <summary>
        /// Holds certificates, not message parts: ValidateSigningCertificateChain copies the
        /// validator's used certificates into it, and UsedCertificates exposes it. Message
        /// attachments go to StateData.Parts.
        /// </summary>
        protected internal CertificateList2 Attachments;

        /// <summary>
        /// The zero date means unset. A non-zero value is the first choice for the chain-validation
        /// moment.
        /// </summary>
        protected internal DateTime Timestamp;

        /// <summary>
        /// Non-null only between AttachValidator and DetachValidator, which bracket each chain
        /// validation.
        /// </summary>
        protected internal TElX509CertificateValidator FValidator;

        protected internal string TagText;

        /// <summary>
        /// Full reset, called by the constructor and ClearState. Unlike ResetMessageState it also
        /// drops the decryption certificate and restores the session and reader settings to their
        /// defaults.
        /// </summary>
        internal void ResetState()
        {
            MailLoader this_ = this;
            // Passing null disposes the held decryption certificate and leaves the field null; see
            // SetDecryptionCert.
            this_.SetDecryptionCert(null);
            this_.Session.ResetDefaults();
            this_.ReaderSettings.ResetDefaults();
            this_.StateData.Reset();
            this_.Signature.Initialize();
            this_.Attachments.Clear();
            // The helper takes a ref object, so the field goes through an object local and the
            // result is cast back into the typed field.
            object signer = CurrentSigner;
            ValueUtilities.DisposeAndNull(ref signer);
            CurrentSigner = (CertificateEntry)signer;
        }

        /// <summary>
        /// Per-message reset run at the start of every LoadStream. It keeps DecryptCert and all
        /// session settings, so they apply to each message loaded afterwards.
        /// </summary>
        protected internal void ResetMessageState()
        {
            MailLoader this_ = this;
            this_.StateData.Reset();
            this_.Signature.Initialize();
            this_.Attachments.Clear();
            // Timestamp goes back to the zero date here, which is how
            // ValidateSigningCertificateChain recognises that no explicit moment is set.
            this_.Timestamp = ValueUtilities.ZeroDate();
            object signer = CurrentSigner;
            ValueUtilities.DisposeAndNull(ref signer);
            CurrentSigner = (CertificateEntry)signer;
        }

        /// <summary>
        /// Shares its rules with LoadMixed and LoadRelated. A non-attachment text/plain part fills
        /// Comments only while Comments is empty, and a text/html part fills Subject only while
        /// Subject is empty. Nested multiparts recurse, and every other part becomes an attachment.
        /// With parts [plain, html, plain], the first fills Comments, the second fills Subject, and
        /// the third fails both checks and becomes an attachment. An empty first text leaves the
        /// field empty, so a later part of the same type overwrites it.
        /// </summary>
        protected internal void LoadAlternative(SBMIME.TElMultiPartList List)
        {
            MailLoader this_ = this;
            for (int i = 0; i <= List.PartsCount - 1; i++)
            {
                SBMIME.TElMessagePart Part = List.GetPart(i);
                if (Part.IsTextPlain() && !Part.IsAttachment() && ValueUtilities.IsNullOrEmptyString(this_.StateData.Comments))
                {
                    this_.LoadText(Part);
                }
                else
                {
                    if (Part.IsTextHtml() && !Part.IsAttachment() && ValueUtilities.IsNullOrEmptyString(this_.StateData.Subject))
                    {
                        this_.LoadText(Part);
                    }
                    else
                    {
                        if (Part.IsMultipart())
                        {
                            this_.LoadMultipart((SBMIME.TElMultiPartList)Part);
                        }
                        else
                        {
                            this_.LoadAttachment(Part);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns one leaf part into a ProtectedItem and appends it to StateData.Parts. The item
        /// fields receive MIME values as follows: Path gets the content type, Name the subtype,
        /// Owner the description and Comment the content ID.
        /// </summary>
        protected internal void LoadAttachment(SBMIME.TElMessagePart Part)
        {
            ProtectedItem Attachment = new ProtectedItem();
            try
            {
                Attachment.Path = Part.ContentType;
                Attachment.Name = Part.ContentSubtype;
                Attachment.Owner = Part.ContentDescription;
                Attachment.Comment = Part.ContentID;
                // -1 marks the size as unknown until a valid size parameter or the data length
                // replaces it.
                Attachment.Size = -1L;
                string Str = null;
                SBMIME.TElMessageHeaderField Field = Part["Content-Disposition"];
                if (Field != null)
                {
                    // Content-Disposition supplies the file name and the creation, modification
                    // and read dates, each converted from RFC 822 form to UTC text, plus the
                    // declared size.
                    Attachment.Source = Field.GetParamValue("filename");
                    Attachment.CreatedText = CommonHelpers.ConvertRfc822DateToUtc(Field.GetParamValue("creation-date"));
                    Attachment.StartTimeText = CommonHelpers.ConvertRfc822DateToUtc(Field.GetParamValue("modification-date"));
                    Attachment.EndTimeText = CommonHelpers.ConvertRfc822DateToUtc(Field.GetParamValue("read-date"));
                    Str = Field.GetParamValue("size");
                    // A missing or unparsable size parameter yields -1, which the length fallback
                    // below then replaces.
                    Attachment.Size = ValueUtilities.ParseLongOrDefault(Str, -1L);
                }
                // When the disposition gives no file name, the "name" parameter of Content-Type is
                // used instead.
                if (ValueUtilities.IsNullOrEmptyString(Attachment.Source))
                {
                    Field = Part["Content-Type"];
                    if (Field != null)
                    {
                        Attachment.Source = Field.GetParamValue("name");
                    }
                }
                // Part.Data belongs to the parsed message, and LoadStream disposes that message
                // once loading ends; the item keeps what CloneBytes returns.
                Attachment.Content = ValueUtilities.CloneBytes(Part.Data);
                // With no usable declared size, Size becomes the byte count of the content, or 0
                // when there is none. For example, size="abc" parses to -1, and 1200 bytes of data
                // then give Size 1200.
                if (Attachment.Size == -1L)
                {
                    ProtectedItem item = Attachment;
                    byte[] content = Attachment.Content;
                    int length;
                    if (content != null)
                    {
                        length = (content).Length;
                    }
                    else
                    {
                        length = 0;
                    }
                    item.Size = length;
                }
            }
            catch (Exception)
            {
            	object item = Attachment;
            	ValueUtilities.DisposeAndNull(ref item);
            	Attachment = (ProtectedItem)item;
                throw;
            }
            StateData.Parts.AppendReference(Attachment);
        }

        /// <summary>
        /// Flattens a multipart tree: every non-multipart leaf, text parts included, is stored as
        /// an attachment in document order.
        /// </summary>
        protected internal void LoadAttachments(SBMIME.TElMultiPartList List)
        {
            MailLoader this_ = this;
            for (int i = 0; i <= List.PartsCount - 1; i++)
            {
                SBMIME.TElMessagePart Part = List.GetPart(i);
                if (Part.IsMultipart())
                {
                    this_.LoadAttachments((SBMIME.TElMultiPartList)Part);
                }
                else
                {
                    this_.LoadAttachment(Part);
                }
            }
        }

        /// <summary>
        /// Dispatch order matters. An attachment disposition wins over content type, so a text file
        /// attachment stays an attachment. Any other text part is loaded as a body with no
        /// empty-field check, overwriting earlier text. Multiparts go to LoadMultipart, and
        /// everything else becomes an attachment.
        /// </summary>
        protected internal void LoadData(SBMIME.TElMessagePart Part)
        {
            MailLoader this_ = this;
            if (Part.IsAttachment())
            {
                this_.LoadAttachment(Part);
            }
            else
            {
                if (Part.IsText())
                {
                    this_.LoadText(Part);
                }
                else
                {
                    if (Part.IsMultipart())
                    {
                        this_.LoadMultipart((SBMIME.TElMultiPartList)Part);
                    }
                    else
                    {
                        this_.LoadAttachment(Part);
                    }
                }
            }
        }

        /// <summary>
        /// Central loader used by LoadFile, LoadFromStream2 and LoadFromBytes. It resets
        /// per-message state, parses, copies header information, then dispatches the main part.
        /// Results accumulate in StateData, Signature, CurrentSigner and Attachments.
        /// </summary>
        protected internal void LoadStream(System.IO.Stream stream)
        {
            MailLoader this_ = this;
            this_.ResetMessageState();
            SBMIME.TElMessage Message = new SBMIME.TElMessage(ValueUtilities.Empty());
            try
            {
                int Res = 0;
                // An explicit charset is passed together with a true flag; otherwise "utf-8" is
                // passed with false for the corresponding flag.
                bool useHeaderCharset = !ValueUtilities.IsNullOrEmptyString(this_.HeaderCharset);
                string headerName;
                if (useHeaderCharset)
                {
                    headerName = this_.HeaderCharset;
                }
                else
                {
                    headerName = "utf-8";
                }
                string Header = headerName;
                bool useTextCharset = !ValueUtilities.IsNullOrEmptyString(this_.TextCharset);
                string textName;
                if (useTextCharset)
                {
                    textName = this_.TextCharset;
                }
                else
                {
                    textName = "utf-8";
                }
                string Text = textName;
                if (this_.MaxHeaderSize != 0)
                {
                    Message.MaxHeaderSize = this_.MaxHeaderSize;
                }
                short options = 2;
                Res = 0;
                try
                {
                    Res = Message.ParseMessage(stream, Header, Text, options, useHeaderCharset, useTextCharset, true);
                    // Exposes the freshly parsed message through the intercept hook before any
                    // data is copied out of it.
                    this_.RaiseIntercept(0, "MailReader.Parsed.Message", Message);
                }
                catch (Exception error)
                {
                	// Any exception from the parser is rethrown through ThrowWithCode with code
                	// 22020098 and a generic parse-failure message.
                	StreamUtils.ThrowWithCode(error, 22020098, "Failed to parse the mail message");
                }
                // Return codes 0, 1 and 9 are accepted and loading continues; any other value is
                // reported with the same code and the numeric result in the message.
                if (Res != 0 && !(Res == 1) && !(Res == 9))
                {
                    ValueUtilities.ThrowFormattedWithCode(22020098, "Failed to parse a message with error code {0}", new object[] {
                        Res
                    });
                }
                this_.LoadHeaderInfo(Message);
                // A message without a main part still has its header information loaded; there is
                // simply no body or attachment to process.
                if (Message.MainPart == null)
                {
                    return;
                }
                if (Message.MainPart.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime)
                {
                    this_.LoadSMIME(Message.MainPart);
                }
                else
                {
                    this_.LoadData(Message.MainPart);
                }
            }
            finally
            {
                object message = Message;
                ValueUtilities.DisposeAndNull(ref message);
                Message = (SBMIME.TElMessage)message;
            }
        }

        /// <summary>
        /// Copies addresses and header values into StateData. Each StateData member receives the
        /// value assigned to it here, not necessarily the one its own name suggests, and the public
        /// getters rely on this same mapping.
        /// </summary>
        protected internal void LoadHeaderInfo(SBMIME.TElMessage Msg)
        {
            MailLoader this_ = this;
            if (Msg.Sender != null && Msg.Sender.Count != 0)
            {
                // Only the first Sender address is taken.
                SBMIME.TElMailAddress Addr = Msg.Sender.GetAddress(0);
                if (Addr != null)
                {
                    MailAddressRecord sender = new MailAddressRecord(Addr.Alias, Addr.Address);
                    this_.StateData.From = sender;
                    object record = sender;
                    ValueUtilities.DisposeAndNull(ref record);
                    sender = (MailAddressRecord)record;
                }
            }
            // Msg.From goes into StateData.Bcc, Msg.To into OtherRecipients and Msg.BCC into
            // StateData.To. GetFrom, GetTo and GetBcc read those same members back, so the public
            // From, To and Bcc match the message headers; change both sides together.
            this_.LoadMailAddresses(Msg.From, this_.StateData.Bcc);
            this_.LoadMailAddresses(Msg.To, this_.StateData.OtherRecipients);
            this_.LoadMailAddresses(Msg.CC, this_.StateData.Cc);
            this_.LoadMailAddresses(Msg.BCC, this_.StateData.To);
            this_.LoadMailAddresses(Msg.ReplyTo, this_.StateData.ReplyTo);
            this_.StateData.MessageId = Msg.Comments;
            DateTime date = ValueUtilities.ZeroDate();
            // Date is set only when the message yields a parsable date; otherwise the value left
            // by the reset stays.
            if (Msg.GetDate(ref date))
            {
                this_.StateData.Date = ValueUtilities.FormatDateTime(date);
            }
            // These flags are only ever set to true here; clearing them relies on StateData.Reset
            // at the start of the load.
            if (Msg.RequestDeliveryReceipt)
            {
                this_.StateData.IsFlagged = true;
            }
            this_.StateData.Sender = Msg.MessageID;
            this_.StateData.TextBody = Msg.InReplyTo;
            this_.StateData.HtmlBody = Msg.Keywords;
            // The field receives all values of the X-Mailer header as returned by
            // get_HeaderFieldValues.
            this_.StateData.ContentIdText = Msg.get_HeaderFieldValues("X-Mailer");
            this_.StateData.Priority = CommonHelpers.PriorityToInt(Msg.Priority);
            if (Msg.RequestReadReceipt)
            {
                this_.StateData.RequestReadReceipt = true;
            }
            this_.StateData.InReplyTo = Msg.References;
            this_.StateData.References = Msg.ReturnPath;
            this_.StateData.Charset = Msg.Subject;
            if (Msg.MainPart == null)
                return;
            // Non-standard headers are collected in two passes: address-list headers first, then
            // plain fields. Headers therefore holds them grouped by kind rather than in the order
            // they appear in the message.
            for (int i = 0; i <= Msg.MainPart.Header.MailAddressListCount - 1; i++)
            {
                SBMIME.TElMailAddressList AL = Msg.MainPart.Header.GetMailAddressList(i);
                if (CommonHelpers.IsStandardHeaderName(AL.FieldName) == false)
                {
                    NameValuePairCore pair = new NameValuePairCore(AL.FieldName, AL.FieldBody);
                    this_.StateData.Headers.AppendReference(pair);
                }
            }
            for (int i = 0; i <= Msg.MainPart.Header.FieldsCount - 1; i++)
            {
                SBMIME.TElMessageHeaderField Field = Msg.MainPart.Header.GetField(i);
                if (CommonHelpers.IsStandardHeaderName(Field.Name) == false)
                {
                    NameValuePairCore pair = new NameValuePairCore(Field.Name, Field.Body);
                    this_.StateData.Headers.AppendReference(pair);
                }
            }
        }

        /// <summary>
        /// Appends every address of Src to Dst, first the ungrouped addresses, then the members of
        /// each group with GroupName set to the group's name. Null entries are skipped.
        /// </summary>
        protected internal void LoadMailAddresses(SBMIME.TElMailAddressList Src, MailAddressRecordList Dst)
        {
            // Returns without change when Src is null, Src.Count is zero or Dst is null.
            if ((Src != null ? Src.Count == 0 : true) || Dst == null)
            {
                return;
            }
            for (int i = 0; i <= Src.Count - 1; i++)
            {
                SBMIME.TElMailAddress Addr = Src.GetAddress(i);
                if (Addr != null)
                {
                    MailAddressRecord record = new MailAddressRecord(Addr.Alias, Addr.Address);
                    Dst.AppendReference(record);
                }
            }
            for (int i = 0; i <= Src.GroupsCount - 1; i++)
            {
                SBMIME.TElMailAddressGroup Grp = Src.GetGroup(i);
                for (int j = 0; j <= Grp.AddressesCount - 1; j++)
                {
                    SBMIME.TElMailAddress Addr = Grp[j];
                    if (Addr != null)
                    {
                        MailAddressRecord record = new MailAddressRecord(Addr.Alias, Addr.Address);
                        record.GroupName = Grp.Name;
                        Dst.AppendReference(record);
                    }
                }
            }
        }

        /// <summary>
        /// Same part rules as LoadAlternative: the first non-attachment plain and HTML parts become
        /// bodies, and everything else recurses or becomes an attachment.
        /// </summary>
        protected internal void LoadMixed(SBMIME.TElMultiPartList List)
        {
            MailLoader this_ = this;
            for (int i = 0; i <= List.PartsCount - 1; i++)
            {
                SBMIME.TElMessagePart Part = List.GetPart(i);
                if (Part.IsTextPlain() && !Part.IsAttachment() && ValueUtilities.IsNullOrEmptyString(this_.StateData.Comments))
                {
                    this_.LoadText(Part);
                }
                else
                {
                    if (Part.IsTextHtml() && !Part.IsAttachment() && ValueUtilities.IsNullOrEmptyString(this_.StateData.Subject))
                    {
                        this_.LoadText(Part);
                    }
                    else
                    {
                        if (Part.IsMultipart())
                        {
                            this_.LoadMultipart((SBMIME.TElMultiPartList)Part);
                        }
                        else
                        {
                            this_.LoadAttachment(Part);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the part handler by multipart subtype, compared case-insensitively. "related"
        /// and "alternative" have their own methods; every other subtype, including "mixed" and
        /// unknown ones, goes to LoadMixed.
        /// </summary>
        protected internal void LoadMultipart(SBMIME.TElMultiPartList List)
        {
            MailLoader this_ = this;
            string subtype = List.ContentSubtype;
            if (SBStrUtils.__Global.StringEquals(subtype, "related", true))
            {
                this_.LoadRelated(List);
            }
            else
            {
                if (SBStrUtils.__Global.StringEquals(subtype, "alternative", true))
                {
                    this_.LoadAlternative(List);
                }
                else
                {
                    this_.LoadMixed(List);
                }
            }
        }

        /// <summary>
        /// Identical rules to LoadAlternative and LoadMixed; inline resources in a related
        /// container end up as attachments with their content IDs kept in Comment.
        /// </summary>
        protected internal void LoadRelated(SBMIME.TElMultiPartList List)
        {
            MailLoader this_ = this;
            for (int i = 0; i <= List.PartsCount - 1; i++)
            {
                SBMIME.TElMessagePart Part = List.GetPart(i);
                if (Part.IsTextPlain() && !Part.IsAttachment() && ValueUtilities.IsNullOrEmptyString(this_.StateData.Comments))
                {
                    this_.LoadText(Part);
                }
                else
                {
                    if (Part.IsTextHtml() && !Part.IsAttachment() && ValueUtilities.IsNullOrEmptyString(this_.StateData.Subject))
                    {
                        this_.LoadText(Part);
                    }
                    else
                    {
                        if (Part.IsMultipart())
                        {
                            this_.LoadMultipart((SBMIME.TElMultiPartList)Part);
                        }
                        else
                        {
                            this_.LoadAttachment(Part);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Guards against parts without an S/MIME handler by falling back to LoadData. Encryption
        /// is tested before signing, so an encrypted-and-signed part goes through
        /// LoadSMIMEEncryptedMessage, which then hands on to the signed path.
        /// </summary>
        protected internal void LoadSMIME(SBMIME.TElMessagePart Part)
        {
            MailLoader this_ = this;
            if (!(Part.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime))
            {
                this_.LoadData(Part);
                return;
            }
            SBSMIMECore.TElMessagePartHandlerSMime Handler = Part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
            if (Handler.DecoderIsCrypted())
            {
                this_.LoadSMIMEEncryptedMessage(Part);
            }
            else
            {
                if (Handler.DecoderIsSigned())
                {
                    this_.LoadSMIMESignedMessage(Part);
                }
                else
                {
                    this_.LoadData(Part);
                }
            }
        }

        /// <summary>
        /// Marks the message as encrypted before any decryption attempt, so EncryptedFlag stays set
        /// even when this method throws.
        /// </summary>
        protected internal void LoadSMIMEEncryptedMessage(SBMIME.TElMessagePart Part)
        {
            MailLoader this_ = this;
            this_.Signature.EncryptedFlag = true;
            SBSMIMECore.TElMessagePartHandlerSMime Handler = Part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
            // The decrypt block runs only when the parser's first pass reported an error. Result
            // code 8194 is the only one that leads to a retry with DecryptCert; any other error
            // code is thrown as is.
            if (Handler.IsError)
            {
                if (Handler.ResultCode != 8194)
                {
                    ValueUtilities.ThrowWithCode(Handler.ResultCode, "Failed to decrypt the message");
                }
                // With no certificate set, the listener is told about each recipient ID: issuer
                // DN, serial number and subject key identifier.
                if (this_.DecryptCert == null)
                {
                    if (this_.Listener != null && Handler.DecoderCertIDs != null)
                    {
                        for (int i = 0; i <= Handler.DecoderCertIDs.Count - 1; i++)
                        {
                            SBPKCS7Utils.TElPKCS7Issuer ID = Handler.DecoderCertIDs[i] as SBPKCS7Utils.TElPKCS7Issuer;
                            this_.Listener.FireDecryptionInfoNeeded(ID.Issuer.SaveToDNString(), ID.SerialNumber, ID.SubjectKeyIdentifier);
                        }
                    }
                }
                // Checked again after the callbacks, so a certificate assigned during them is used
                // for decoding.
                if (this_.DecryptCert == null)
                {
                    ValueUtilities.ThrowWithCode(22020099, "No decryption certificate found");
                }
                int Res = default(int);
                // A temporary memory storage holds only DecryptCert for this one Decode call. The
                // finally block detaches it from the handler and disposes it.
                SBCustomCertStorage.TElMemoryCertStorage MC = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
                try
                {
                    MC.Add((SBX509.TElX509Certificate)(this_.DecryptCert.NativeCertificate), true);
                    Handler.CertificatesStorage = MC;
                    Res = Handler.Decode(true);
                }
                finally
                {
                    Handler.CertificatesStorage = null;
                    object storage = MC;
                    ValueUtilities.DisposeAndNull(ref storage);
                    MC = (SBCustomCertStorage.TElMemoryCertStorage)storage;
                }
                // Decode result 9 is a failure. It is reported as "no decryption certificate" when
                // the handler's code is still 8194, and with the handler's own code otherwise.
                if (Res == 9)
                {
                    if (Handler.ResultCode == 8194)
                    {
                        ValueUtilities.ThrowWithCode(22020099, "No decryption certificate found");
                    }
                    ValueUtilities.ThrowWithCode(Handler.ResultCode, "Failed to decrypt the message");
                }
                this_.Signature.EncryptionAlgorithmName = CryptoHelpers.GetSymmetricAlgorithmName(Handler.DecoderCryptAlgorithm);
            }
            // When the content is also signed, verification runs on the decoded part, or on the
            // outer part if the decoded part has no handler of its own. Otherwise the decoded
            // content is loaded as ordinary data.
            if (Handler.DecoderIsSigned() && Handler.DecodedPart != null)
            {
                if (Handler.DecodedPart.MessagePartHandler == null)
                {
                    this_.LoadSMIMESignedMessage(Part);
                }
                else
                {
                    this_.LoadSMIMESignedMessage(Handler.DecodedPart);
                }
            }
            else
            {
                this_.LoadData(Handler.DecodedPart);
            }
        }

        /// <summary>
        /// Records the signature facts, resolves the signer certificate, notifies the listener,
        /// loads the signed content, and finally validates the signer chain when allowed. Only the
        /// first signer ID is examined.
        /// </summary>
        protected internal void LoadSMIMESignedMessage(SBMIME.TElMessagePart Part)
        {
            MailLoader this_ = this;
            this_.Signature.SignedFlag = true;
            SBSMIMECore.TElMessagePartHandlerSMime Handler = Part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
            SBPKCS7Utils.TElPKCS7Issuer ID = null;
            // Packed booleans handed to FireSignatureFound. After the content is loaded,
            // UnpackBool(Values) decides whether chain validation runs.
            bool[] IgnoredProblems = ValueUtilities.PackBool(true);
            bool[] Values = ValueUtilities.PackBool(true);
            this_.Signature.SigningTimeValue = Handler.DecoderSignTime;
            this_.Signature.HashAlgorithmName = CryptoHelpers.GetHashAlgorithmName(Handler.DecoderHashAlgorithm);
            if (Handler.DecoderCertIDs != null && Handler.DecoderCertIDs.Count != 0)
            {
                ID = Handler.DecoderCertIDs[0] as SBPKCS7Utils.TElPKCS7Issuer;
                // The signer is looked up first among the certificates embedded in the signature,
                // then in Session.KnownCertificates. Both helpers return a fresh clone or null.
                this_.CurrentSigner = this_.ExtractSigningCertificate(Handler.DecoderSignCertStorage, ID);
                if (this_.CurrentSigner == null)
                {
                    this_.CurrentSigner = this_.FindKnownCertificate(ID);
                }
            }
            if (this_.Listener != null && ID != null)
            {
                // The fourth argument tells the listener whether a signer certificate was found.
                this_.Listener.FireSignatureFound(ID.Issuer.SaveToDNString(), ID.SerialNumber, ID.SubjectKeyIdentifier, this_.CurrentSigner != null, IgnoredProblems, Values);
            }
            // A correct signature sets the code to 0. Otherwise error bit 8 or 128 gives 2, bit 16
            // alone gives 3, and with none of these bits the value left by Initialize remains.
            if (Handler.DecoderSignIsCorrectly)
            {
                this_.Signature.SignatureResultCode = 0;
            }
            else
            {
                if (((8 & Handler.Errors) != 0) || (((128 & Handler.Errors) != 0)))
                {
                    this_.Signature.SignatureResultCode = 2;
                }
                else
                {
                    if ((16 & Handler.Errors) != 0)
                    {
                        this_.Signature.SignatureResultCode = 3;
                    }
                }
            }
            if (this_.Listener != null)
            {
                if (this_.CurrentSigner != null)
                {
                    // The validated event reports the resolved certificate's details when one was
                    // found, and otherwise the raw ID from the signature.
                    this_.Listener.FireSignatureValidated(this_.CurrentSigner.IssuerDn, this_.CurrentSigner.SerialNumber, this_.CurrentSigner.SubjectKeyId, this_.Signature.SignatureResult);
                }
                else
                {
                    if (ID != null)
                    {
                        this_.Listener.FireSignatureValidated(ID.Issuer.SaveToDNString(), ID.SerialNumber, ID.SubjectKeyIdentifier, this_.Signature.SignatureResult);
                    }
                }
            }
            // Without a decoded part the content lies in Part itself. For a multipart, only the
            // first child that is not application/pkcs7-signature is loaded, and the loop then
            // stops. In [text/plain, application/pkcs7-signature], the text/plain child goes to
            // LoadData.
            if (Handler.DecodedPart == null)
            {
                if (Part is SBMIME.TElMultiPartList == false)
                {
                    this_.LoadData(Part);
                }
                else
                {
                    for (int i = 0; i <= ((SBMIME.TElMultiPartList)Part).PartsCount - 1; i++)
                    {
                        SBMIME.TElMessagePart Node = ((SBMIME.TElMultiPartList)Part).GetPart(i);
                        if (!Node.IsApplication() || !SBStrUtils.__Global.StringEquals(Node.ContentSubtype, "pkcs7-signature", true))
                        {
                            if (Node.MessagePartHandler == null)
                            {
                                this_.LoadData(Node);
                            }
                            else
                            {
                                this_.LoadSMIMEEncryptedMessage(Node);
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                // A decoded part carrying an S/MIME handler is passed on to
                // LoadSMIMEEncryptedMessage; any other decoded part is loaded as plain data.
                if (Handler.DecodedPart.MessagePartHandler == null || !(Handler.DecodedPart.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime))
                {
                    this_.LoadData(Handler.DecodedPart);
                }
                else
                {
                    this_.LoadSMIMEEncryptedMessage(Handler.DecodedPart);
                }
            }
            // Chain validation runs last, after the content is loaded, and only with a resolved
            // signer and Values still true.
            if (this_.CurrentSigner != null && ValueUtilities.UnpackBool(Values))
            {
                this_.ValidateSigningCertificateChain(Handler);
            }
        }

        /// <summary>
        /// Reads the decoded text of a part. HTML text is stored in StateData.Subject and any other
        /// text subtype in StateData.Comments, replacing what was there.
        /// </summary>
        protected internal void LoadText(SBMIME.TElMessagePart Part)
        {
            MailLoader this_ = this;
            string Str = ValueUtilities.Empty();
            int Res = Part.GetText(ref Str);
            // GetText results 0 and 1 are accepted; anything else throws with the content type,
            // subtype and result code.
            if (Res != 0 && !(Res == 1))
            {
                ValueUtilities.ThrowFormattedWithCode(22020098, "Failed to get text from part {0}/{1} with error code {2}", new object[] {
                    Part.ContentType,
                    Part.ContentSubtype,
                    Res
                });
            }
            if (Part.IsTextHtml())
            {
                this_.StateData.Subject = Str;
            }
            else
            {
                this_.StateData.Comments = Str;
            }
        }

        /// <summary>
        /// Order matters: the session stores are copied, a new validator is created, the session
        /// settings are applied to it, and then it is attached to the chain state. On any failure
        /// DetachValidator undoes the partial work before the exception is rethrown.
        /// </summary>
        protected internal void AttachValidator()
        {
            MailLoader this_ = this;
            try
            {
                this_.Session.CopyAllStores();
                this_.FValidator = new TElX509CertificateValidator();
                this_.Session.ApplyCertValidatorSettings(this_.FValidator);
                this_.Session.ChainState.Attach(this_.FValidator);
            }
            catch
            {
                this_.DetachValidator();
                throw;
            }
        }

        /// <summary>
        /// Copes with a missing validator, as during disposal or a failed attach: it detaches only
        /// if one exists, but always clears the session stores and leaves FValidator null.
        /// </summary>
        protected internal void DetachValidator()
        {
            if (FValidator != null)
            {
                Session.ChainState.Detach(FValidator);
            }
            Session.ClearStores();
            object validator = this.FValidator;
            ValueUtilities.DisposeAndNull(ref validator);
            this.FValidator = (TElX509CertificateValidator)validator;
        }

        /// <summary>
        /// Searches the signature's embedded certificates for the signer. Each certificate is
        /// matched by issuer and serial number or by subject key identifier, depending on the ID's
        /// issuer type. The first match is cloned into a new CertificateEntry owned by the caller;
        /// with no storage, an empty storage, a null ID or no match, the result is null.
        /// </summary>
        protected internal CertificateEntry ExtractSigningCertificate(TElCustomCertStorage Storage, SBPKCS7Utils.TElPKCS7Issuer CertID)
        {
            MailLoader this_ = this;
            CertificateEntry result = null;
            if (Storage == null || Storage.Count == 0 || CertID == null)
            {
                return result;
            }
            for (int i = 0; i <= Storage.Count - 1; i++)
            {
                TElX509Certificate cert = Storage[i];
                if (CertID.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber && SBRDN.__Global.CompareRDN(CertID.Issuer, cert.IssuerRDN) && SBBufferUtils.__Global.CompareContent(CertID.SerialNumber, cert.SerialNumber) || CertID.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier && SBBufferUtils.__Global.CompareContent(CertID.SubjectKeyIdentifier, cert.Extensions.SubjectKeyIdentifier.KeyIdentifier))
                {
                    result = new CertificateEntry();
                    cert.Clone((SBX509.TElX509Certificate)(result.NativeCertificate), false);
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Same matching rules as ExtractSigningCertificate, applied to Session.KnownCertificates;
        /// returns a new clone of the first match, or null.
        /// </summary>
        protected internal CertificateEntry FindKnownCertificate(SBPKCS7Utils.TElPKCS7Issuer CertID)
        {
            MailLoader this_ = this;
            CertificateEntry result = null;
            if (CertID == null || this_.Session.KnownCertificates.Count == 0)
            {
                return result;
            }
            for (int i = 0; i <= this_.Session.KnownCertificates.Count - 1; i++)
            {
                TElX509Certificate cert = this_.Session.KnownCertificates[i].NativeCertificate;
                if (CertID.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber && SBRDN.__Global.CompareRDN(CertID.Issuer, cert.IssuerRDN) && SBBufferUtils.__Global.CompareContent(CertID.SerialNumber, cert.SerialNumber) || CertID.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier && SBBufferUtils.__Global.CompareContent(CertID.SubjectKeyIdentifier, cert.Extensions.SubjectKeyIdentifier.KeyIdentifier))
                {
                    result = new CertificateEntry();
                    cert.Clone((SBX509.TElX509Certificate)(result.NativeCertificate), false);
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Validates the signer's chain against the session configuration, using the signature's
        /// embedded certificates as extra material, and stores the verdict, reason and log in
        /// Signature.
        /// </summary>
        protected internal void ValidateSigningCertificateChain(SBSMIMECore.TElMessagePartHandlerSMime Handler)
        {
            MailLoader this_ = this;
            if (this_.CurrentSigner == null)
            {
                return;
            }
            this_.AttachValidator();
            try
            {
                this_.RaiseIntercept(0, "MailReader.BeforeChainValidate.Validator", this_.FValidator);
                DateTime ValidationMoment;
                // The validation moment is chosen in order: an explicit Timestamp, then the
                // signing time, then the current UTC time. With no Timestamp and a signing time of
                // 10:00 UTC, the chain is judged as of 10:00.
                if (!ValueUtilities.IsZeroDate(this_.Timestamp))
                {
                    ValidationMoment = this_.Timestamp;
                }
                else
                {
                    if (!ValueUtilities.IsZeroDate(this_.Signature.SigningTimeValue))
                    {
                        ValidationMoment = this_.Signature.SigningTimeValue;
                    }
                    else
                    {
                        ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
                    }
                }
                SBX509.TSBCertificateValidity Validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
                int ValidityReason = default(int);
                this_.FValidator.Validate((SBX509.TElX509Certificate)(this_.CurrentSigner.NativeCertificate), Handler.DecoderSignCertStorage, false, ValidationMoment, ref Validity, ref ValidityReason);
                this_.Signature.ChainResultCode = CryptoHelpers.ConvertCertificateValidity(Validity);
                this_.Signature.ChainDetailsCode = CryptoHelpers.PassThroughInt(ValidityReason);
                this_.Signature.ValidationLogText = this_.FValidator.InternalLogger.Log.Text;
                // Every certificate the validator used is copied into Attachments, which
                // UsedCertificates exposes.
                StorageCopier.CopyCertificates((SBCustomCertStorage.TElCustomCertStorage)(this_.FValidator.UsedCertificates), this_.Attachments, false);
                if (this_.Listener != null)
                {
                    this_.Listener.FireChainValidated(this_.CurrentSigner.SubjectDn, this_.Signature.ChainResult, this_.Signature.ChainDetails);
                }
            }
            finally
            {
                this_.DetachValidator();
            }
        }

        /// <summary>
        /// Session settings are matched first, so a session setting with the same name shadows the
        /// local ones. Local names are compared case-insensitively, and unknown names go to the
        /// base class.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            MailLoader this_ = this;
            if (this_.Session.IsKnownSetting(name))
            {
                return this_.Session.GetSetting(name);
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "HeaderCharset"))
            {
                return this_.GetConverter().FormatString(this_.HeaderCharset);
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "MaxHeaderSize"))
            {
                return this_.GetConverter().FormatLong(this_.MaxHeaderSize);
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
            {
                return this_.GetConverter().FormatString(this_.TempPath);
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "TextCharset"))
            {
                return this_.GetConverter().FormatString(this_.TextCharset);
            }
            return base.GetConfig(name);
        }

        /// <summary>
        /// Mirrors GetConfig: the session is tried first, then the local names are parsed through
        /// the converter, and anything else goes to the base class.
        /// </summary>
        protected internal override void SetConfig(string name, string value)
        {
            MailLoader this_ = this;
            if (this_.Session.IsKnownSetting(name))
            {
                this_.Session.SetSetting(name, value);
            }
            else
            {
                if (ValueUtilities.EqualsIgnoreCase(name, "HeaderCharset"))
                {
                    this_.HeaderCharset = this_.GetConverter().FormatRaw(value);
                }
                else
                {
                    if (ValueUtilities.EqualsIgnoreCase(name, "MaxHeaderSize"))
                    {
                        this_.MaxHeaderSize = this_.GetConverter().ParseIntValue(value);
                    }
                    else
                    {
                        if (ValueUtilities.EqualsIgnoreCase(name, "TextCharset"))
                        {
                            this_.TextCharset = this_.GetConverter().FormatRaw(value);
                        }
                        else
                        {
                            if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
                            {
                                this_.TempPath = this_.GetConverter().FormatRaw(value);
                            }
                            else
                            {
                                base.SetConfig(name, value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Base state is cleared first, then this loader's full reset runs.
        /// </summary>
        protected internal override void ClearState()
        {
            MailLoader this_ = this;
            base.ClearState();
            this_.ResetState();
        }

        /// <summary>
        /// Creates every owned helper before calling ResetState, because ResetState dereferences
        /// Session, ReaderSettings, StateData, Signature and Attachments.
        /// </summary>
        public MailLoader(object owner, object id) : base(owner, id)
        {
            MailLoader this_ = this;
            if (owner is IDecryptionSignatureEvents)
            {
                this_.Listener = (IDecryptionSignatureEvents)owner;
            }
            CommonHelpers.InitMimeSupport();
            this_.DecryptCert = null;
            this_.CurrentSigner = null;
            this_.Session = new CertValidationSettings();
            this_.ReaderSettings = new ExternalCryptoSettings();
            this_.StateData = new MimeMessage();
            this_.Signature = new MailSecurityRecord();
            this_.Attachments = new CertificateList2();
            this_.ResetState();
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }

        /// <summary>
        /// DetachValidator runs first because it uses Session.ChainState, and Session is disposed
        /// only after it. The other owned objects are disposed before the base class.
        /// </summary>
        public override void DisposeManaged()
        {
            MailLoader this_ = this;
            this_.DetachValidator();
            object item = DecryptCert;
            ValueUtilities.DisposeAndNull(ref item);
            DecryptCert = (CertificateEntry)item;
            item = ReaderSettings;
            ValueUtilities.DisposeAndNull(ref item);
            ReaderSettings = (ExternalCryptoSettings)item;
            item = StateData;
            ValueUtilities.DisposeAndNull(ref item);
            StateData = (MimeMessage)item;
            item = Signature;
            ValueUtilities.DisposeAndNull(ref item);
            Signature = (MailSecurityRecord)item;
            item = CurrentSigner;
            ValueUtilities.DisposeAndNull(ref item);
            CurrentSigner = (CertificateEntry)item;
            item = Attachments;
            ValueUtilities.DisposeAndNull(ref item);
            Attachments = (CertificateList2)item;
            item = Session;
            ValueUtilities.DisposeAndNull(ref item);
            Session = (CertValidationSettings)item;
            base.DisposeManaged();
        }

        /// <summary>
        /// Registers and unregisters using the Factory2 singleton, which also serves as this
        /// component's converter.
        /// </summary>
        public static void Register()
        {
            RegisterHandler(MailLoader.Factory2.Instance25);
        }

        public static void Unregister()
        {
            UnregisterHandler(MailLoader.Factory2.Instance25);
        }

        /// <summary>
        /// Linear search for the first PartList record whose Comment equals id, using
        /// case-sensitive string equality; returns -1 when none matches.
        /// </summary>
        public int FindPartIndex(string id)
        {
            MailLoader this_ = this;
            int Result = -1;
            for (int i = 0; i <= this_.StateData.PartList.Count - 1; i++)
            {
                if (this_.StateData.PartList.GetRecordAt(i).Comment == id)
                {
                    Result = i;
                    return Result;
                }
            }
            return Result;
        }

        /// <summary>
        /// The file stream opened here is disposed even when parsing fails.
        /// </summary>
        public void LoadFile(string fileName)
        {
            MailLoader this_ = this;
            System.IO.Stream Stream = StreamUtils.OpenReadStream(fileName);
            try
            {
                this_.LoadStream(Stream);
            }
            finally
            {
                object stream = Stream;
                ValueUtilities.DisposeAndNull(ref stream);
                Stream = (System.IO.Stream)stream;
            }
        }

        /// <summary>
        /// The caller keeps ownership of the stream; parsing starts from its current position.
        /// </summary>
        public void LoadFromStream2(System.IO.Stream stream)
        {
            MailLoader this_ = this;
            this_.LoadStream(stream);
        }

        /// <summary>
        /// Copies the bytes into a memory stream and rewinds it to position 0, so parsing starts at
        /// the first byte.
        /// </summary>
        public void LoadFromBytes(byte[] data)
        {
            MailLoader this_ = this;
            System.IO.MemoryStream MS = new System.IO.MemoryStream();
            try
            {
                int length;
                if (data != null)
                {
                    length = (data).Length;
                }
                else
                {
                    length = 0;
                }
                MS.Write(data, 0, length);
                MS.Position = 0L;
                this_.LoadStream(MS);
            }
            finally
            {
                object stream = MS;
                ValueUtilities.DisposeAndNull(ref stream);
                MS = (System.IO.MemoryStream)stream;
            }
        }

        /// <summary>
        /// The attachment items filled by LoadAttachment.
        /// </summary>
        public MailAttachmentRecordList GetAttachmentStore()
        {
            MailLoader this_ = this;
            MailAttachmentRecordList result = this_.StateData.Parts;
            return result;
        }

        /// <summary>
        /// Returns StateData.To, which LoadHeaderInfo fills from the message's BCC header.
        /// </summary>
        public MailAddressRecordList GetBcc()
        {
            MailLoader this_ = this;
            MailAddressRecordList result = this_.StateData.To;
            return result;
        }

        /// <summary>
        /// Returns the session's blocked certificate list.
        /// </summary>
        public CertificateList2 GetCertStorage()
        {
            MailLoader this_ = this;
            CertificateList2 result = this_.Session.BlockedCertificates;
            return result;
        }

        public MailAddressRecordList GetCc()
        {
            MailLoader this_ = this;
            MailAddressRecordList result = this_.StateData.Cc;
            return result;
        }

        /// <summary>
        /// Returns whatever ValueUtilities.EmptyBytes provides; no loader state is involved.
        /// </summary>
        public byte[] GetEmptyBuffer()
        {
            MailLoader this_ = this;
            byte[] result = ValueUtilities.EmptyBytes();
            return result;
        }

        public CertificateEntry GetDecryptionCert()
        {
            MailLoader this_ = this;
            CertificateEntry result = this_.DecryptCert;
            return result;
        }

        public ExternalCryptoSettings GetOptions()
        {
            MailLoader this_ = this;
            ExternalCryptoSettings result = this_.ReaderSettings;
            return result;
        }

        /// <summary>
        /// Returns StateData.Bcc, which LoadHeaderInfo fills from the message's From header.
        /// </summary>
        public MailAddressRecordList GetFrom()
        {
            MailLoader this_ = this;
            MailAddressRecordList result = this_.StateData.Bcc;
            return result;
        }

        /// <summary>
        /// Reads the session's RequireFullChain flag.
        /// </summary>
        public bool GetUseCache()
        {
            MailLoader this_ = this;
            bool result = this_.Session.RequireFullChain;
            return result;
        }

        public CertificateList2 GetKnownCerts()
        {
            MailLoader this_ = this;
            CertificateList2 result = this_.Session.KnownCertificates;
            return result;
        }

        /// <summary>
        /// Returns the session's known CRLs.
        /// </summary>
        public CrlList GetValidatorSettings()
        {
            MailLoader this_ = this;
            CrlList result = this_.Session.KnownCRLs;
            return result;
        }

        /// <summary>
        /// Returns the session's known OCSP responses.
        /// </summary>
        public OcspResponseList GetTrustList()
        {
            MailLoader this_ = this;
            OcspResponseList result = this_.Session.KnownOCSPs;
            return result;
        }

        public MimeMessage GetState()
        {
            MailLoader this_ = this;
            MimeMessage result = this_.StateData;
            return result;
        }

        /// <summary>
        /// Reads the session's PartialChainAllowed flag.
        /// </summary>
        public bool GetStrict()
        {
            MailLoader this_ = this;
            bool result = this_.Session.PartialChainAllowed;
            return result;
        }

        public StringNameValuePairCollection GetHeaderFields()
        {
            MailLoader this_ = this;
            StringNameValuePairCollection result = this_.StateData.Headers;
            return result;
        }

        public string GetTag()
        {
            MailLoader this_ = this;
            string result = this_.TagText;
            return result;
        }

        /// <summary>
        /// Returns the session's ValidationCacheState object.
        /// </summary>
        public ProxyOptions GetErrorLog()
        {
            MailLoader this_ = this;
            ProxyOptions result = this_.Session.ValidationCacheState;
            return result;
        }

        /// <summary>
        /// Returns the session's ValidationMode value.
        /// </summary>
        public int GetLimit()
        {
            MailLoader this_ = this;
            int result = this_.Session.ValidationMode;
            return result;
        }

        public MailAddressRecordList GetReplyTo()
        {
            MailLoader this_ = this;
            MailAddressRecordList result = this_.StateData.ReplyTo;
            return result;
        }

        public MailSecurityRecord GetSignatureInfo()
        {
            MailLoader this_ = this;
            MailSecurityRecord result = this_.Signature;
            return result;
        }

        /// <summary>
        /// Returns StateData.From, set from the first address of the message's Sender header.
        /// </summary>
        public MailAddressRecord GetSender()
        {
            MailLoader this_ = this;
            MailAddressRecord result = this_.StateData.From;
            return result;
        }

        /// <summary>
        /// Returns StateData.OtherRecipients, which LoadHeaderInfo fills from the message's To
        /// header.
        /// </summary>
        public MailAddressRecordList GetTo()
        {
            MailLoader this_ = this;
            MailAddressRecordList result = this_.StateData.OtherRecipients;
            return result;
        }

        public CertificateEntry GetSigningCert()
        {
            MailLoader this_ = this;
            CertificateEntry result = this_.CurrentSigner;
            return result;
        }

        /// <summary>
        /// Returns the session's RevocationCacheState object.
        /// </summary>
        public SocketSettingsStore GetPartsCache()
        {
            MailLoader this_ = this;
            SocketSettingsStore result = this_.Session.RevocationCacheState;
            return result;
        }

        /// <summary>
        /// Returns the session's NetworkSettingsState object.
        /// </summary>
        public TlsSettingsData GetLogEntries()
        {
            MailLoader this_ = this;
            TlsSettingsData result = this_.Session.NetworkSettingsState;
            return result;
        }

        public CertificateList2 GetTrustedCerts()
        {
            MailLoader this_ = this;
            CertificateList2 result = this_.Session.TrustedCertificates;
            return result;
        }

        public CertificateList2 GetUsedCertificates()
        {
            MailLoader this_ = this;
            CertificateList2 result = this_.Attachments;
            return result;
        }

        /// <summary>
        /// Formats Timestamp; after any load this is the zero date, since ResetMessageState clears
        /// it.
        /// </summary>
        public string GetDateText()
        {
            MailLoader this_ = this;
            string result = ValueUtilities.FormatDateTime(this_.Timestamp);
            return result;
        }

        public void SetCertStorage(CertificateList2 value)
        {
            MailLoader this_ = this;
            this_.Session.BlockedCertificates = value;
        }

        /// <summary>
        /// Returning early on the same reference keeps the value from being disposed as the old
        /// certificate. Otherwise the old copy is disposed, and a non-null value is cloned into a
        /// new owned entry, so the caller keeps ownership of what it passed.
        /// </summary>
        public void SetDecryptionCert(CertificateEntry value)
        {
            MailLoader this_ = this;
            if ((object)value == (object)this_.DecryptCert)
            {
                return;
            }
            object cert = this_.DecryptCert;
            ValueUtilities.DisposeAndNull(ref cert);
            this_.DecryptCert = (CertificateEntry)cert;
            if (value == null)
            {
                return;
            }
            this_.DecryptCert = new CertificateEntry();
            value.NativeCertificate.Clone((SBX509.TElX509Certificate)(this_.DecryptCert.NativeCertificate), true);
        }

        public void SetUseCache(bool value)
        {
            MailLoader this_ = this;
            this_.Session.RequireFullChain = value;
        }

        public void SetKnownCerts(CertificateList2 value)
        {
            MailLoader this_ = this;
            this_.Session.KnownCertificates = value;
        }

        public void SetValidatorSettings(CrlList value)
        {
            MailLoader this_ = this;
            this_.Session.KnownCRLs = value;
        }

        public void SetTrustList(OcspResponseList value)
        {
            MailLoader this_ = this;
            this_.Session.KnownOCSPs = value;
        }

        /// <summary>
        /// Copies the contents into the existing StateData instead of replacing the reference, so
        /// objects already obtained through GetState stay current. Null and the loader's own
        /// instance are ignored.
        /// </summary>
        public void SetState(MimeMessage value)
        {
            MailLoader this_ = this;
            if ((object)value == (object)this_.StateData)
            {
                return;
            }
            if (StreamUtils.IsNotNull(value))
            {
                this_.StateData.CopyFrom((CloneableItem)value);
            }
        }

        public void SetStrict(bool value)
        {
            MailLoader this_ = this;
            this_.Session.PartialChainAllowed = value;
        }

        public void SetLimit(int value)
        {
            MailLoader this_ = this;
            this_.Session.ValidationMode = value;
        }

        public void SetTrustedCerts(CertificateList2 value)
        {
            MailLoader this_ = this;
            this_.Session.TrustedCertificates = value;
        }

        /// <summary>
        /// Parsed into Timestamp, which ValidateSigningCertificateChain reads first when choosing
        /// the validation moment.
        /// </summary>
        public void SetDateText(string value)
        {
            MailLoader this_ = this;
            this_.Timestamp = ValueUtilities.ParseDateTime(value);
        }

        public void SetTag(string value)
        {
            MailLoader this_ = this;
            this_.TagText = value;
        }

        public MailAttachmentRecordList AttachmentStore
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetAttachmentStore();
            }
        }

        /// <summary>
        /// Exposes StateData.To, the BCC addresses; see GetBcc.
        /// </summary>
        public MailAddressRecordList Bcc
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetBcc();
            }
        }

        public CertificateList2 CertStorage
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetCertStorage();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetCertStorage(value);
            }
        }

        public MailAddressRecordList Cc
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetCc();
            }
        }

        public CertificateEntry DecryptionCert
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetDecryptionCert();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetDecryptionCert(value);
            }
        }

        public bool UseCache
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetUseCache();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetUseCache(value);
            }
        }

        public ExternalCryptoSettings Options
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetOptions();
            }
        }

        /// <summary>
        /// Exposes StateData.Bcc, the From addresses; see GetFrom.
        /// </summary>
        public MailAddressRecordList From
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetFrom();
            }
        }

        public CertificateList2 KnownCertificates
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetKnownCerts();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetKnownCerts(value);
            }
        }

        public CrlList ValidatorSettings
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetValidatorSettings();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetValidatorSettings(value);
            }
        }

        public OcspResponseList TrustList
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetTrustList();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetTrustList(value);
            }
        }

        /// <summary>
        /// The setter copies into the existing state object; see SetState.
        /// </summary>
        public MimeMessage State
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetState();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetState(value);
            }
        }

        /// <summary>
        /// Maps to the session's PartialChainAllowed flag.
        /// </summary>
        public bool Strict2
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetStrict();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetStrict(value);
            }
        }

        public StringNameValuePairCollection HeaderFields
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetHeaderFields();
            }
        }

        public int Limit
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetLimit();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetLimit(value);
            }
        }

        public MailAddressRecordList ReplyTo
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetReplyTo();
            }
        }

        public ProxyOptions ErrorLog
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetErrorLog();
            }
        }

        public MailSecurityRecord SignatureInfo
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetSignatureInfo();
            }
        }

        public MailAddressRecord Sender
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetSender();
            }
        }

        /// <summary>
        /// Exposes StateData.OtherRecipients, the To addresses.
        /// </summary>
        public MailAddressRecordList To
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetTo();
            }
        }

        public CertificateEntry SigningCert
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetSigningCert();
            }
        }

        public SocketSettingsStore PartsCache
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetPartsCache();
            }
        }

        public TlsSettingsData LogEntries
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetLogEntries();
            }
        }

        public CertificateList2 TrustedCerts
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetTrustedCerts();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetTrustedCerts(value);
            }
        }

        /// <summary>
        /// Certificates collected from the last chain validation, not message parts.
        /// </summary>
        public CertificateList2 UsedCertificates
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetUsedCertificates();
            }
        }

        public string DateText
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetDateText();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetDateText(value);
            }
        }

        public string Tag2
        {
            get
            {
                MailLoader this_ = this;
                return this_.GetTag();
            }

            set
            {
                MailLoader this_ = this;
                this_.SetTag(value);
            }
        }

        /// <summary>
        /// The Factory2 singleton also acts as the value converter that GetConfig and SetConfig use
        /// to format and parse setting strings.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return MailLoader.Factory2.Instance25;
        }

        public static void RegisterHandler(ComponentBase.ValueConverter TheClass)
        {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }

        public static void UnregisterHandler(ComponentBase.ValueConverter TheClass)
        {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }

        /// <summary>
        /// Singleton factory for the loader. The static constructor creates Instance25 once, and
        /// the protected constructor keeps code outside derived types from making more instances.
        /// CreateComponent passes owner through, so an owner implementing the events interface
        /// becomes the listener.
        /// </summary>
        public class Factory2 : ProviderSettings.ProviderFactory
        {
            public static readonly MailLoader.Factory2 Instance25;

            protected internal Factory2() : base()
            {
            }

            static Factory2()
            {
                Instance25 = new MailLoader.Factory2();
            }

            public override System.Type GetComponentType()
            {
                return typeof(MailLoader);
            }

            public override object CreateComponent(object owner, object id)
            {
                return new MailLoader(owner, id);
            }

            public override void Open2()
            {
                MailLoader.RegisterHandler(this);
            }

            public override void Close2()
            {
                MailLoader.UnregisterHandler(this);
            }
        }
    }
}
