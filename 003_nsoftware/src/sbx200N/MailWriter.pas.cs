/*
 * Turns a mail-message model into a serialized message by building a tree of SBMIME parts,
 * optionally attaching a signing/encryption handler, filling headers, and assembling the result
 * into a stream, file or byte array. In vcD, WriteMessage validates inputs and then calls
 * SetupStructure, SetupSecurity and SetupHeader in that order before AssembleMessage;
 * UpdateFromAssembled then writes generated values back into mailMessage. Certificate storages
 * built during setup live in fields and are passed to Di.L once the write finishes. vcA and vvN
 * are copyable records with matching list types, vvH parses an address string, and vvX wraps a
 * WebDAV server whose events are forwarded to a vvB owner.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using sbx200;
using sbx200S;

namespace sbx200N
{    
    /// <summary>
    /// Holds the writer's configuration and the message model it serializes; most public accessors
    /// delegate to mailMessage, while encodings, charset, mailer, tag and certificates are stored
    /// in fields here.
    /// </summary>
    public class vcD: fl
    {
        protected vcf owner;
        /// <summary>
        /// Attachment transfer encoding; bf accepts only 0 to 3, and the value goes through viv.F
        /// at assembly time.
        /// </summary>
        protected int attachEncoding;
        protected string charset;
        protected lX encryptionCerts;
        /// <summary>
        /// Created by the constructor and released in oh; this class only exposes it through vg.
        /// </summary>
        protected Zc extraSettings;
        /// <summary>
        /// Header encoding, limited to 0 to 3 by bX and converted with viv.b when the message is
        /// assembled.
        /// </summary>
        protected int headerEncoding;
        /// <summary>
        /// Starts true and controls EncoderIncludeCertificate, but a non-empty signingChain turns
        /// certificate inclusion on regardless of this value.
        /// </summary>
        protected bool includeSigningCertificate;
        protected vcP mailMessage;
        protected string mailer;
        protected string tag;
        protected vck securitySettings;
        /// <summary>
        /// Set by bl to a fresh mA that holds a clone of the caller's certificate, or null;
        /// WriteMessage requires it and a private key on it when signing is enabled.
        /// </summary>
        protected mA signingCert;
        protected lX signingChain;
        protected string tempPath;
        protected int textEncoding;
        /// <summary>
        /// Built by SetupSecurity for each write and passed to Di.L in WriteMessage's finally
        /// block, so it is only populated while a write is in progress.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage encryptionStorage;
        protected SBCustomCertStorage.TElMemoryCertStorage signingStorage;
        /// <summary>
        /// Counts test-mode boundaries; it is zeroed only by the constructor, so successive writes
        /// on one instance keep counting upward.
        /// </summary>
        protected int boundaryCounter;
        /// <summary>
        /// Set through the "TestMode" setting; switches NextBoundary to numbered, repeatable
        /// boundary strings.
        /// </summary>
        protected bool testMode;

        /// <summary>
        /// Supplies the boundary for every multipart container that SetupStructure creates.
        /// </summary>
        protected string NextBoundary()
        {
            if (this.testMode)
            {
                // The counter is incremented before use, so the first test boundary is built from
                // 1, the second from 2, and so on.
                this.boundaryCounter = this.boundaryCounter + 1;
                return "---=_Test_Boundary_" + Di.xL(this.boundaryCounter);
            }
            else
                return Di.q();
        }

        /// <summary>
        /// Returns the symmetric key size in bits. An explicit value from securitySettings.P()
        /// wins; otherwise the factory's default key length for the chosen algorithm is used.
        /// </summary>
        protected int GetEncryptionKeyBits()
        {
            int key = 0;
            int block = 0;
            // A nonzero P() is returned as is, with no check against the algorithm's default.
            if (this.securitySettings.P() != 0)
                return this.securitySettings.P();

            // The same ZX.xN(JU()) conversion gives SetupSecurity its EncoderCryptAlgorithm, so
            // the default length matches the algorithm that is actually used.
            int algorithm = ZX.xN(this.securitySettings.JU());
            SBSymmetricCrypto.TElSymmetricCryptoFactory factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
            try
            {
                factory.GetDefaultKeyAndBlockLengths(algorithm, ref key, ref block);
                // The factory reports the key length in bytes, so a default of 32 yields 256 bits.
                return key * 8;
            }
            finally
            {
                // The factory is passed through Di.L in the finally block, so this step also runs
                // when the lookup fails.
                object tmp = factory;
                Di.L(ref tmp);
                factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)tmp;
            }
        }

        /// <summary>
        /// Converts an algorithm name into the micalg string for the signing handler.
        /// </summary>
        protected string GetMicAlgorithm(string algorithm)
        {
            // ZX.xu turns the name into a numeric code. Eleven codes map to fixed lowercase names
            // in the sha3 and blake2 families.
            switch (ZX.xu(algorithm))
            {
                case 28946:
                    return "sha3-256";
                case 28944:
                    return "sha3-384";
                case 28945:
                    return "sha3-512";
                case 28947:
                    return "blake2s-128";
                case 28948:
                    return "blake2s-160";
                case 28949:
                    return "blake2s-224";
                case 28950:
                    return "blake2s-256";
                case 28951:
                    return "blake2b-160";
                case 28952:
                    return "blake2b-256";
                case 28953:
                    return "blake2b-384";
                case 28954:
                    return "blake2b-512";
                // Any name whose code is not listed is returned unchanged.
                default:
                    return algorithm;
            }
        }

        /// <summary>
        /// Copies addressing and optional header values from mailMessage into msg. WriteMessage
        /// runs it after the part tree and security handler exist, and it writes into msg.MainPart.
        /// </summary>
        protected void SetupHeader(SBMIME.TElMessage msg)
        {
            vcD self = this;
            // The Sender is set only when ln() exists and its I() check is false.
            if ((this.mailMessage.ln() != null) && !this.mailMessage.ln().I())
                msg.Sender.AddAddress(this.mailMessage.ln().S(), this.mailMessage.ln().j());
            // Each list goes through FillAddressList, which first clears the target, so the
            // message ends up with exactly the entries of mailMessage.
            self.FillAddressList(this.mailMessage.xf(), msg.From);
            self.FillAddressList(this.mailMessage.li(), msg.To_);
            self.FillAddressList(this.mailMessage.xr(), msg.CC);
            self.FillAddressList(this.mailMessage.xa(), msg.BCC);
            self.FillAddressList(this.mailMessage.lG(), msg.ReplyTo);
            if (!Di.N(this.mailMessage.xU()))
                msg.SetComments(this.mailMessage.xU());
            // A caller-supplied date is used only when the xw() flag is set and the string is
            // non-empty. Otherwise the Date header gets the current local time in RFC 822 form,
            // and UpdateFromAssembled later reads it back into the model.
            string date = this.mailMessage.xb();
            if (this.mailMessage.xw() && !Di.N(date))
                msg.SetDate(Di.b(date));
            else
                msg.get_HeaderFields("Date").Value = SBUtils.__Global.LocalDateTimeToRFC822DateTimeString(SBUtils.__Global.DateTimeNow());
            if (this.mailMessage.xo())
                msg.RequestDeliveryReceipt = true;
            // A message ID is set only when xm() allows it and one is present; otherwise whatever
            // ID AssembleMessage produces is stored back by UpdateFromAssembled.
            if (this.mailMessage.xm() && !Di.N(this.mailMessage.xc()))
                msg.MessageID = this.mailMessage.xc();
            if (!Di.N(this.mailMessage.xP()))
                msg.SetInReplyTo(this.mailMessage.xP());
            if (!Di.N(this.mailMessage.xz()))
                msg.SetKeywords(this.mailMessage.xz());
            // X-Mailer comes from this writer's mailer field rather than from mailMessage.
            if (!Di.N(this.mailer))
                msg.MainPart.SetFieldValue("X-Mailer", this.mailer, true);
            // viv.Z converts the model's priority value into the form msg.Priority takes.
            msg.Priority = viv.Z(this.mailMessage.lt());
            if (this.mailMessage.lY())
                msg.RequestReadReceipt = true;
            if (!Di.N(this.mailMessage.lQ()))
                msg.SetReferences(this.mailMessage.lQ());
            if (!Di.N(this.mailMessage.ld()))
                msg.SetReturnPath(this.mailMessage.ld());
            if (!Di.N(this.mailMessage.lS()))
                msg.SetSubject(this.mailMessage.lS());
            // Extra header fields are added after the standard ones, in list order.
            if (this.mailMessage.lx() != null)
            {
                // This is the file's common loop form. count becomes Count - 1, the body is
                // skipped when that is negative, and otherwise indices 0 to Count - 1 are visited
                // once each. For a list of 3, i takes the values 0, 1 and 2.
                int count = this.mailMessage.lx().get_Count() - 1, i = 0;
                if (i <= count)
                {
                    count = count + 1;
                    do {
                        fT field = this.mailMessage.lx().c(i);
                        // The false argument is passed to AddField for every custom field, so each
                        // entry is added as its own header field.
                        msg.MainPart.Header.AddField(field.E(), field.U(), false);
                        i = i + 1;
                    } while (i != count);
                }
            }
        }

        /// <summary>
        /// Copies an address list into an SBMIME address list and turns entries that carry a group
        /// name into address groups.
        /// </summary>
        protected void FillAddressList(vcJ source, SBMIME.TElMailAddressList target)
        {
            // If either list is null nothing happens, and the target keeps its current contents.
            if ((source == null) || (target == null))
                return;

            // The target is cleared before the emptiness check, so a non-null empty source leaves
            // the target empty.
            target.Clear();
            if (source.get_Count() == 0)
                return;

            // gname maps group names to groups already created in this call, so each group name
            // yields a single group.
            SBStringList.TElStringList gname = new SBStringList.TElStringList();
            try
            {
                // Group names are matched without regard to case, so "Team" and "team" share one
                // group.
                gname.CaseSensitive = false;
                int count = source.get_Count() - 1, i = 0;
                if (i <= count)
                {
                    count = count + 1;
                    do
                    {
                        vcT address = source.F(i);
                        // Entries whose group name c() is empty go straight into the target.
                        if (Di.N(address.c()))
                            target.AddAddress(address.S(), address.j());
                        else
                        {
                            int index = gname.IndexOf(address.c());
                            SBMIME.TElMailAddressGroup group;
                            // A group is added to target when its name first appears, so groups
                            // keep their first-seen position. Entries A (group "Team"), B (no
                            // group) and C (group "team") give: group Team {A, C}, then B.
                            if (index >= 0)
                                group = gname.get_Objects(index) as SBMIME.TElMailAddressGroup;
                            else
                            {
                                group = new SBMIME.TElMailAddressGroup();
                                group.Name = address.c();
                                target.AddGroup(group, false);
                                gname.AddObject(group.Name, group);
                            }
                            group.AddAddress(address.S(), address.j());
                        }
                        i = i + 1;
                    } while (i != count);
                }
            }
            finally
            {
                // gname is passed through Di.L here, and the group objects it referenced stay in
                // target.
                object tmp = gname;
                Di.L(ref tmp);
                gname = (SBStringList.TElStringList)tmp;
            }
        }

        /// <summary>
        /// Fills a standalone attachment part with the data, optional content ID and description, a
        /// content type, and an "attachment" disposition.
        /// </summary>
        protected void FillAttachmentPart(vcm attachment, SBMIME.TElMessagePart part)
        {
            vcD self = this;
            // Null data is written with a length of 0.
            part.SetData(attachment.Mq(), 0, attachment.Mq() != null ? ((System.Array)attachment.Mq()).Length : 0);
            if (!Di.N(attachment.MY()))
                part.SetContentID(attachment.MY(), false);
            if (!Di.N(attachment.Mw()))
                part.SetContentDescription(attachment.Mw(), false);
            // The fallback type is written into the attachment and into the part.
            if (Di.N(attachment.MM()))
            {
                // The caller's attachment object is changed here, so after a write its type reads
                // "application".
                attachment.I("application");
                part.SetContentType("application", false);
                if (Di.N(attachment.Mg()))
                    part.SetContentSubtype("octet-stream", false);
                else
                    part.SetContentSubtype(attachment.Mg(), false);
            } else
            {
                // When a type is set, the subtype Mg() is passed even if it is empty; the
                // octet-stream fallback applies only when the type is missing.
                part.SetContentType(attachment.MM(), false);
                part.SetContentSubtype(attachment.Mg(), false);
            }
            self.SetDisposition(attachment, false, part);
        }

        /// <summary>
        /// Sets the Content-Disposition value and then rebuilds all of its parameters from the
        /// attachment.
        /// </summary>
        protected void SetDisposition(vcm attachment, bool inline, SBMIME.TElMessagePart part)
        {
            if (inline)
                part.SetContentDisposition("inline", true);
            else
                part.SetContentDisposition("attachment", true);
            // The field is looked up again after it is set, because the parameters are added to
            // the header field object. If it is missing, the value stays without parameters.
            SBMIME.TElMessageHeaderField header = part.Header.GetField("Content-Disposition", 0);
            if (header == null)
                return;

            // Existing parameters are cleared first, so a part that passes through here twice does
            // not end up with duplicate filename or date parameters.
            header.ClearParams();
            if (!Di.N(attachment.Mj()))
                header.AddParam("filename", attachment.Mj());
            // Each date is added only when Di.x is false for it, and is formatted as an RFC 822
            // string from universal time.
            if (!Di.x(attachment.Me()))
                header.AddParam("creation-date", SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.Me()));
            if (!Di.x(attachment.Mk()))
                header.AddParam("modification-date", SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.Mk()));
            if (!Di.x(attachment.Mv()))
                header.AddParam("read-date", SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.Mv()));
            // A size of 0 is still written; only negative values are left out.
            if (attachment.MU() >= 0L)
                header.AddParam("size", Di.xh(attachment.MU()));
        }

        /// <summary>
        /// Builds an S/MIME part handler for signing and/or encryption and attaches it to the main
        /// part, which SetupStructure must already have set.
        /// </summary>
        protected void SetupSecurity(SBMIME.TElMessage msg)
        {
            vcD self = this;
            // With neither signing (Jo) nor encryption (Z) enabled, no handler is created and the
            // message is assembled unprotected.
            if (!this.securitySettings.Jo() && !this.securitySettings.Z())
                return;

            // One handler object carries both the signing and the encryption settings, so a
            // message can be signed and encrypted in one assembly.
            SBSMIMECore.TElMessagePartHandlerSMime handler = new SBSMIMECore.TElMessagePartHandlerSMime(null);
            if (this.securitySettings.Jo())
            {
                handler.EncoderSigned = true;
                // Clear-format (detached) signing is chosen when JL() is 0; any other value
                // selects the other format.
                handler.EncoderSignOnlyClearFormat = this.securitySettings.JL() == 0;
                handler.EncoderMicalg = self.GetMicAlgorithm(this.securitySettings.JJ());
                handler.EncoderSignBeforeCrypt = this.securitySettings.JM();
                handler.EncoderSignTime = SBUtils.__Global.DateTimeClone(this.securitySettings.b());
                handler.EncoderSignRootHeader = this.securitySettings.Jf();
                // The signing certificate's address is not compared with the From address.
                handler.EncoderIgnoreCertAddress = true;
                // The storage is kept in a field so WriteMessage's finally block can pass it to
                // Di.L after assembly.
                this.signingStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
                this.signingStorage.Add(this.signingCert.at_, true);
                // This is the default, and a non-empty chain below overrides it.
                handler.EncoderIncludeCertificate = this.includeSigningCertificate;
                // When chain certificates are present, lm.m adds them to the signing storage, and
                // the signer and issuer certificates are included in the signature.
                if ((this.signingChain != null) && (this.signingChain.get_Count() != 0))
                {
                    lm.m(this.signingChain, this.signingStorage, false);
                    handler.EncoderIncludeCertificate = true;
                    handler.EncoderIncludeIssuerCertificates = true;
                }
                handler.EncoderSignCertStorage = this.signingStorage;
            }
            // WriteMessage has already made sure encryptionCerts is non-empty when Z() is true.
            if (this.securitySettings.Z())
            {
                handler.EncoderCrypted = true;
                // The key size comes from GetEncryptionKeyBits: the explicit setting or the
                // algorithm's default.
                handler.EncoderCryptBitsInKey = self.GetEncryptionKeyBits();
                handler.EncoderCryptAlgorithm = ZX.xN(this.securitySettings.JU());
                handler.EncoderAlignEncryptedKey = true;
                this.encryptionStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
                lm.m(this.encryptionCerts, this.encryptionStorage, true);
                handler.EncoderCryptCertStorage = this.encryptionStorage;
            }
            // Setting the handler on MainPart is why SetupStructure must run first. Replacing the
            // main part afterwards would lose the handler.
            msg.MainPart.MessagePartHandler = handler;
        }

        /// <summary>
        /// Builds the part tree. The HTML body, optionally in a multipart/related container with
        /// inline attachments, is combined with a text body into multipart/alternative, and then
        /// with regular attachments into multipart/mixed when required. Example: text and HTML,
        /// xH() true, one inline image and one PDF, and xJ() true give mixed{ alternative{ text,
        /// related{ html, image } }, pdf }.
        /// </summary>
        protected void SetupStructure(SBMIME.TElMessage msg)
        {
            vcD self = this;
            SBMIME.TElMessagePart text = null;
            SBMIME.TElMessagePart html = null;
            SBMIME.TElMessagePart alt = null;
            SBMIME.TElMessagePart p = null;
            SBMIME.TElMessagePart main = null;
            // The attachment count is read once and used by every later branch.
            int attachmentCount = this.mailMessage.xV().get_Count();
            try
            {
                // With no HTML body, html stays null and the text body or the attachments decide
                // the layout.
                if (Di.N(this.mailMessage.xE()))
                    html = null;
                else if (this.mailMessage.xH())
                {
                    // With xH() set, the HTML goes into a multipart/related container whose first
                    // child is the HTML text part.
                    html = new SBMIME.TElMultiPartList();
                    ((object)html as SBMIME.TElMultiPartList).Boundary = self.NextBoundary();
                    html.SetContentSubtype("related", false);
                    p = new SBMIME.TElPlainTextPart();
                    p.SetContentSubtype("html", false);
                    p.SetText(this.mailMessage.xE());
                    html.AddPart(p);
                    p = null;
                    // Only attachments whose M() is true are added here, each with its content ID
                    // and an inline disposition, so the HTML can refer to them.
                    int count = attachmentCount - 1, i = 0;
                    if (i <= count)
                    {
                        count = count + 1;
                        do {
                            vcm attachment = this.mailMessage.xV().H(i);
                            // The part is set to null right after AddPart, so the finally block
                            // does not also pass a part that now belongs to its parent to Di.L.
                            if (attachment.M())
                            {
                                // viv.L copies type information from the attachment onto the
                                // inline part.
                                p = new SBMIME.TElMessagePart(msg, null);
                                p.SetContentID(attachment.MY(), false);
                                p.SetData(attachment.Mq(), 0, attachment.Mq() != null ? ((System.Array)attachment.Mq()).Length : 0);
                                if (!Di.N(attachment.Mw()))
                                    p.SetContentDescription(attachment.Mw(), false);
                                viv.L(attachment, p);
                                self.SetDisposition(attachment, true, p);
                                html.AddPart(p);
                                p = null;
                            }
                            i = i + 1;
                        } while (i != count);
                    }
                } else
                {
                    // Without xH(), the HTML is a single text/html part and inline attachments get
                    // no related container.
                    html = new SBMIME.TElPlainTextPart(msg, null);
                    html.SetContentSubtype("html", false);
                    html.SetText(this.mailMessage.xE());
                }
                // Without a text body, alt is the HTML structure or null, and the html variable is
                // cleared so the part has a single holder.
                if (Di.N(this.mailMessage.ll()))
                {
                    text = null;
                    alt = html;
                    html = null;
                } else
                {
                    // The text part is created with no subtype call, so it keeps
                    // TElPlainTextPart's default subtype.
                    text = new SBMIME.TElPlainTextPart(msg, null);
                    text.SetText(this.mailMessage.ll());
                    // If there is text but no HTML, the text part itself becomes alt.
                    if (html == null)
                    {
                        alt = text;
                        text = null;
                    } else
                    {
                        // Both bodies present: multipart/alternative with the text first and the
                        // HTML second.
                        alt = new SBMIME.TElMultiPartList(msg, null);
                        ((object)alt as SBMIME.TElMultiPartList).Boundary = self.NextBoundary();
                        alt.SetContentSubtype("alternative", false);
                        alt.AddPart(text);
                        text = null;
                        alt.AddPart(html);
                        html = null;
                    }
                }
                // With no body at all, the layout depends only on the attachment count, and every
                // attachment is included whatever its M() value.
                if(alt == null)
                    if(attachmentCount == 0)
                        main = new SBMIME.TElPlainTextPart(msg, null);
                    else if(attachmentCount == 1)
                    {
                        // A single attachment becomes the whole message body, with no multipart
                        // wrapper.
                        vcm attachment = this.mailMessage.xV().H(0);
                        main = new SBMIME.TElMessagePart();
                        self.FillAttachmentPart(attachment, main);
                    } else {
                        // Two or more attachments with no body are placed side by side in
                        // multipart/mixed.
                        main = new SBMIME.TElMultiPartList(msg, null);
                        ((object)main as SBMIME.TElMultiPartList).Boundary = self.NextBoundary();
                        main.SetContentSubtype("mixed", false);
                        int count = attachmentCount - 1, i = 0;
                        if(i <= count)
                        {
                            count = count + 1;
                            do {
                                vcm attachment = this.mailMessage.xV().H(i);
                                p = new SBMIME.TElMessagePart(msg, null);
                                self.FillAttachmentPart(attachment, p);
                                main.AddPart(p);
                                p = null;
                                i = i + 1;
                            } while (i != count);
                        }
                    }
                else if(!this.mailMessage.xJ())
                {
                    // When xJ() is false, the body becomes the main part and no attachment is
                    // added to the message.
                    main = alt;
                    alt = null;
                } else
                {
                    // Otherwise the body goes first in multipart/mixed, followed by the
                    // attachments.
                    main = new SBMIME.TElMultiPartList(msg, null);
                    ((object)main as SBMIME.TElMultiPartList).Boundary = self.NextBoundary();
                    main.SetContentSubtype("mixed", false);
                    main.AddPart(alt);
                    alt = null;
                    int count = attachmentCount - 1, i = 0;
                    if(i <= count)
                    {
                        count = count + 1;
                        do {
                            vcm attachment = this.mailMessage.xV().H(i);
                            // Attachments with M() true are left out of this list; they reach the
                            // message only through the related part built earlier.
                            if (!attachment.M())
                            {
                                p = new SBMIME.TElMessagePart(msg, null);
                                self.FillAttachmentPart(attachment, p);
                                main.AddPart(p);
                                p = null;
                            }
                            i = i + 1;
                        } while (i != count);
                    }
                }
                // msg takes the tree here, and main is set to null so the finally block does not
                // pass it to Di.L.
                msg.SetMainPart(main, false);
                main = null;
            }
            finally
            {
                // The finally block passes each local that still holds a part to Di.L. After
                // success all of them are null; after an exception, parts not yet attached are the
                // ones affected.
                object tmp = p;
                Di.L(ref tmp);
                p = (SBMIME.TElMessagePart)tmp;
                tmp = text;
                Di.L(ref tmp);
                text = (SBMIME.TElMessagePart)tmp;
                tmp = html;
                Di.L(ref tmp);
                html = (SBMIME.TElMessagePart)tmp;
                tmp = alt;
                Di.L(ref tmp);
                alt = (SBMIME.TElMessagePart)tmp;
                tmp = main;
                Di.L(ref tmp);
                main = (SBMIME.TElMessagePart)tmp;
            }
        }

        /// <summary>
        /// Checks the inputs, builds and assembles the message into output, and then writes
        /// generated values back into mailMessage. V, y and O all end up here.
        /// </summary>
        protected void WriteMessage(Stream output)
        {
            vcD self = this;
            // Each check calls Di.w with a numeric code and a message before any part is built.
            if (output == null)
                Di.w(1048577, "No output stream provided");
            if (this.mailMessage == null)
                Di.w(1048578, "No mail message has been provided");
            // vu() returns the From list of mailMessage.
            vcJ from = self.vu();
            if ((from == null) || (from.get_Count() == 0))
                Di.w(1048578, "The From address is empty; at least one address is required");
            // More than one From address requires a Sender whose j() value is non-empty.
            if ((from.get_Count() > 1) && ((self.vr() == null) ? true : Di.N(self.vr().j())))
                Di.w(1048578, "A non-empty Sender address is required in case of several From addresses");
            // Signing needs a certificate object with an inner certificate, and that certificate
            // must have a private key.
            if (this.securitySettings.Jo())
            {
                if ((this.signingCert == null) ? true : (this.signingCert.at_ == null))
                    Di.w(1048578, "No signing certificate is provided");
                if (!this.signingCert.at_.PrivateKeyExists)
                    Di.w(1048581, "The certificate does not have an associated private key");
            }
            // Encryption needs at least one recipient certificate.
            if (this.securitySettings.Z() && ((this.encryptionCerts == null) ? true : (this.encryptionCerts.get_Count() == 0)))
                Di.w(1048578, "No encryption certificate(s) provided");
            // The message is created with mailMessage.lk(), the same value UpdateFromAssembled
            // later checks.
            SBMIME.TElMessage message = new SBMIME.TElMessage(false, this.mailMessage.lk());
            try
            {
                // self.O is called with a stage label before structure setup and after each later
                // step, each time with the message under construction.
                self.O(0, "MailWriter.BeforeSetupStructure.Message", message);
                self.SetupStructure(message);
                self.O(0, "MailWriter.AfterSetupStructure.Message", message);
                self.SetupSecurity(message);
                self.O(0, "MailWriter.AfterSetupSecurity.Message", message);
                self.SetupHeader(message);
                self.O(0, "MailWriter.AfterSetupHeader.Message", message);
                // A return code of 0 or 1 is treated as success; any other value is reported with
                // Di.m including the code, for example code 2 gives "...with error code 2".
                int asmCode = 0;
                try
                {
                    // The charset and the three encoding settings are converted with viv.b and
                    // viv.F at this point, so changes made before the call apply to this message.
                    asmCode = message.AssembleMessage(output, this.charset, viv.b(this.headerEncoding), viv.F(this.textEncoding), viv.F(this.attachEncoding), false);
                    self.O(0, "MailWriter.Assembled.Message", message);
                }
                catch (Exception ex)
                {
                    // Exceptions from assembly go to fQ.A together with code 22020097, the same
                    // code used for a bad return value.
                    fQ.A(ex, 22020097, "Failed to assemble the mail message");
                }
                if (asmCode != 0 && asmCode != 1)
                    Di.m(22020097, "Failed to assemble a message with error code {0}", new object[] { (object)asmCode });
                // Write-back happens only after assembly has got through both error checks.
                self.UpdateFromAssembled(message);
            }
            finally
            {
                // The message and both certificate storages created by SetupSecurity are passed to
                // Di.L whether the write succeeded or not.
                object tmp = message;
                Di.L(ref tmp);
                message = (SBMIME.TElMessage)tmp;
                tmp = this.encryptionStorage;
                Di.L(ref tmp);
                this.encryptionStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmp;
                tmp = this.signingStorage;
                Di.L(ref tmp);
                this.signingStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmp;
            }
        }

        /// <summary>
        /// Copies values that assembly produced into mailMessage, but only those the caller did not
        /// supply.
        /// </summary>
        protected void UpdateFromAssembled(SBMIME.TElMessage msg)
        {
            // This is the same condition under which SetupHeader wrote the current time, so the
            // Date header found here is that generated value.
            if ((!this.mailMessage.xw() || Di.N(this.mailMessage.xb())))
            {
                SBMIME.TElMessageHeaderField header = msg.MainPart.Header.GetField("Date", 0);
                if (header != null)
                {
                    // If the header cannot be parsed, the model keeps its previous date and flag.
                    DateTime t = Di.j();
                    if (SBUtils.__Global.RFC822TimeStringToUniversalTime(header.Value, ref t))
                    {
                        // The date is stored as a string from Di.g, and Ka(false) is then called
                        // on the model.
                        this.mailMessage.vz(Di.g(t));
                        this.mailMessage.Ka(false);
                    }
                }
            }
            // The ID produced during assembly is stored, and KJ(false) is called on the model.
            if (!this.mailMessage.xm() || Di.N(this.mailMessage.xc()))
            {
                this.mailMessage.Ky(msg.MessageID);
                this.mailMessage.KJ(false);
            }
            // When lk() is empty, the X-Mailer header value is copied straight into the model's
            // djg field.
            if (Di.N(this.mailMessage.lk()))
            {
                SBMIME.TElMessageHeaderField header = msg.MainPart.Header.GetField("X-Mailer", 0);
                if (header != null)
                    this.mailMessage.djg = header.Value;
            }
        }

        /// <summary>
        /// Reads the writer-specific named settings; names are matched without regard to case, and
        /// unknown names go to the base class.
        /// </summary>
        protected override string td(string name)
        {
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BitsInKey"))
                return oB().oi(this.securitySettings.P());

            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IncludeSigningCertificate"))
                return oB().oi(this.includeSigningCertificate);

            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
                return oB().oi(this.tempPath);

            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TestMode"))
                return oB().oi(this.testMode);

            return base.td(name);
        }

        /// <summary>
        /// Writes the named settings in the same way as td. BitsInKey is parsed with
        /// securitySettings.x passed as the fallback, and the two boolean settings get their
        /// current values as the fallback.
        /// </summary>
        protected override void s(string name, string value)
        {
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BitsInKey"))
                this.securitySettings.P(oB().tY(value, this.securitySettings.x));
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IncludeSigningCertificate"))
                this.includeSigningCertificate = oB().b(value, this.includeSigningCertificate);
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
                this.tempPath = oB().A(value);
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TestMode"))
                this.testMode = oB().b(value, this.testMode);
            else
                base.s(name, value);
        }

        /// <summary>
        /// Sets the defaults: UTF-8 charset, encodings of 0, signing certificate included, test
        /// mode off, and new empty collections and models.
        /// </summary>
        public vcD(object owner, object context) : base(owner, context)
        {
            // Owners of any other type are not stored in the owner field.
            if (owner is vcf)
                this.owner = (vcf)owner;
            viv.U();
            this.attachEncoding = 0;
            this.charset = "utf-8";
            this.encryptionCerts = new lX();
            this.extraSettings = new Zc();
            this.headerEncoding = 0;
            this.includeSigningCertificate = true;
            this.mailer = Di.q();
            this.mailMessage = new vcP();
            this.tag = Di.q();
            this.securitySettings = new vck();
            this.signingCert = null;
            this.signingChain = new lX();
            this.tempPath = Di.q();
            this.textEncoding = 0;
            this.encryptionStorage = null;
            this.signingStorage = null;
            this.boundaryCounter = 0;
            this.testMode = false;
            AZ.D().x();
        }

        /// <summary>
        /// Passes every owned object, including both storages, to Di.L and assigns the results back
        /// before calling the base oh.
        /// </summary>
        public override void oh()
        {
            object tmp = this.mailMessage;
            Di.L(ref tmp);
            this.mailMessage = (vcP)tmp;
            tmp = this.encryptionCerts;
            Di.L(ref tmp);
            this.encryptionCerts = (lX)tmp;
            tmp = this.extraSettings;
            Di.L(ref tmp);
            this.extraSettings = (Zc)tmp;
            tmp = this.securitySettings;
            Di.L(ref tmp);
            this.securitySettings = (vck)tmp;
            tmp = this.signingCert;
            Di.L(ref tmp);
            this.signingCert = (mA)tmp;
            tmp = this.signingChain;
            Di.L(ref tmp);
            this.signingChain = (lX)tmp;
            tmp = this.encryptionStorage;
            Di.L(ref tmp);
            this.encryptionStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmp;
            tmp = this.signingStorage;
            Di.L(ref tmp);
            this.signingStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmp;
            base.oh();
        }

        /// <summary>
        /// T, P and L pass their arguments to mailMessage and return its result unchanged.
        /// </summary>
        public int T(byte[] data) => mailMessage.K(data);

        public int P(string value) => mailMessage.r(value);

        public int L(string name, byte[] data) => mailMessage.T(name, data);

        /// <summary>
        /// Opens the file through fQ.D and writes the message into it; the stream is passed to Di.L
        /// even when writing fails.
        /// </summary>
        public void V(string fileName)
        {
            Stream stream = fQ.D(fileName);
            try
            {
                this.WriteMessage(stream);
            }
            finally
            {
                object tmp = stream;
                Di.L(ref tmp);
                stream = (Stream)tmp;
            }
        }

        public void y(Stream output)
        {
            vcD self = this;
            self.WriteMessage(output);
        }

        /// <summary>
        /// Writes the message into a new MemoryStream and returns the bytes produced by fQ.K from
        /// that stream.
        /// </summary>
        public byte[] O()
        {
            vcD self = this;
            MemoryStream stream = new MemoryStream();
            try
            {
                self.WriteMessage(stream);
                return fQ.K(stream);
            }
            finally
            {
                object tmp = stream;
                Di.L(ref tmp);
                stream = (MemoryStream)tmp;
            }
        }

        /// <summary>
        /// The getters below return fields or the matching lists of mailMessage, not copies.
        /// </summary>
        public int M()
        {
            return this.attachEncoding;
        }

        public vcl g()
        {
            return this.mailMessage.xV();
        }

        public vcJ N()
        {
            return this.mailMessage.xa();
        }

        public vcJ r()
        {
            return this.mailMessage.xr();
        }

        public override string pY()
        {
            return this.charset;
        }

        public lX c()
        {
            return this.encryptionCerts;
        }

        public vcJ j()
        {
            return this.mailMessage.xf();
        }

        public int q()
        {
            return this.headerEncoding;
        }

        public string Z()
        {
            return this.mailer;
        }

        public vcP vA()
        {
            return this.mailMessage;
        }

        public fJ vv()
        {
            return this.mailMessage.lx();
        }

        public vcJ vI()
        {
            return this.mailMessage.lG();
        }

        public vck vl()
        {
            return this.securitySettings;
        }

        public vcT ve()
        {
            return this.mailMessage.ln();
        }

        public vcJ vt()
        {
            return this.mailMessage.li();
        }

        public mA vO()
        {
            return this.signingCert;
        }

        public lX vM()
        {
            return this.signingChain;
        }

        public int vW()
        {
            return this.textEncoding;
        }

        public Zc vg()
        {
            return this.extraSettings;
        }

        public string vN()
        {
            return this.tag;
        }

        /// <summary>
        /// Only encodings 0 to 3 are accepted; the range check calls Di.w before the field is set.
        /// </summary>
        public void bf(int value)
        {
            if (value < 0 || value > 3)
                Di.w(1048580, "Invalid mail encoding");
            this.attachEncoding = value;
        }

        public void bb(vcl value) => mailMessage.vC(value);

        public void bd(vcJ value) => mailMessage.vw(value);

        public void bn(vcJ value) => mailMessage.vT(value);

        /// <summary>
        /// An empty charset value is replaced with "utf-8".
        /// </summary>
        public void bA(string value)
        {
            if (Di.N(value))
            {
                this.charset = "utf-8";
                return;
            }
            this.charset = value;
        }

        /// <summary>
        /// The list instance held by the writer is kept: null clears it and any other list is
        /// copied in with tW, so getters already handed out see the change.
        /// </summary>
        public void bi(lX value)
        {
            if (value == this.encryptionCerts)
                return;

            if (value == null)
                this.encryptionCerts.Clear();
            else
                this.encryptionCerts.tW(value);
        }

        /// <summary>
        /// These setters pass the list straight to the matching mailMessage setter.
        /// </summary>
        public void bU(vcJ value) => mailMessage.KK(value);

        public void bX(int value)
        {
            if (value < 0 || value > 3)
                Di.w(1048580, "Invalid mail encoding");
            this.headerEncoding = value;
        }

        public void bQ(string value) => this.mailer = value;

        /// <summary>
        /// The model instance is kept as well: null calls x() on it, and any other model is copied
        /// in with tG.
        /// </summary>
        public void bO(vcP value) {
            if (value == this.mailMessage)
                return;

            if (value == null) mailMessage.x();
            else mailMessage.tG(value);
        }

        public void bR(fJ value) => mailMessage.KU(value);

        public void bC(vcJ value) => mailMessage.KS(value);

        public void bh(vcT value) => mailMessage.KN(value);

        public void bw(vcJ value) => mailMessage.Ko(value);

        /// <summary>
        /// Replaces the signing certificate. The current one is passed to Di.L first, then a new mA
        /// is created and filled by cloning the given certificate, rather than storing the caller's
        /// object.
        /// </summary>
        public void bl(mA value)
        {
            if (value == this.signingCert)
                return;

            object tmp = this.signingCert;
            Di.L(ref tmp);
            this.signingCert = (mA)tmp;
            // A null value leaves the writer with no signing certificate, which WriteMessage
            // rejects when signing is on.
            if (value == null)
                return;

            this.signingCert = new mA();
            value.at_.Clone(this.signingCert.at_, true);
        }

        /// <summary>
        /// Same in-place pattern as bi, applied to the signing chain list.
        /// </summary>
        public void bS(lX value)
        {
            if (value == this.signingChain)
                return;

            if (value == null)
                this.signingChain.Clear();
            else
                this.signingChain.tW(value);
        }

        public void bT(int value)
        {
            if (value < 0 || value > 3)
                Di.w(1048580, "Invalid mail encoding");
            this.textEncoding = value;
        }

        public void bP(string value) => this.tag = value;

        /// <summary>
        /// vu, be and vr are aliases for j (From list), bO (set model) and ve (Sender).
        /// </summary>
        [SpecialName]
        public vcJ vu()
        {
            vcD self = this;
            return self.j();
        }

        [SpecialName]
        public void be(vcP value)
        {
            vcD self = this;
            self.bO(value);
        }

        [SpecialName]
        public vcT vr()
        {
            vcD self = this;
            return self.ve();
        }

        /// <summary>
        /// Returns the shared ih descriptor for this type.
        /// </summary>
        public override Dr.Az oB()
        {
            return ih.a;
        }

        /// <summary>
        /// Descriptor that reports typeof(vcD) and builds new instances through C; its one instance
        /// is created by the static constructor.
        /// </summary>
        public new  class ih: fl.Ay
        {
            internal static readonly vcD.ih a;

            public ih()
            {
            }

            public override System.Type oR()
            {
                return typeof(vcD);
            }

            static ih() => a = new ih();

            public override object C(object owner, object context) => new vcD(owner, context);

            public override void on()
            {
                base.on();
            }

            public override void ov()
            {
                base.ov();
            }
        }
    }

    /// <summary>
    /// Copyable record of nine fields with defaults set by P; vcZ uses it as its element type.
    /// </summary>
    public class vcA: Dy
    {
        protected internal int djy;
        protected internal int J;
        protected internal DateTime djz;
        protected internal bool n;
        protected internal string N;
        protected internal string v;
        protected internal int o;
        protected internal bool dka;
        protected internal string h;

        /// <summary>
        /// Resets to defaults: J is 3, o is 1, the booleans are false, djy is 0, the strings come
        /// from Di.q() and the date from Di.j().
        /// </summary>
        protected internal void P()
        {
            this.djy = 0;
            this.J = 3;
            this.djz = Di.j();
            this.n = false;
            this.N = Di.q();
            this.v = Di.q();
            this.o = 1;
            this.dka = false;
            this.h = Di.q();
        }

        /// <summary>
        /// A null source resets this instance to defaults. Any other type than vcA leads to Di.D()
        /// before copying, and the date is copied with DateTimeClone.
        /// </summary>
        public override void tG(Dy source)
        {
            if (source == null)
            {
                this.P();
                return;
            }
            if (!(source is vcA))
                Di.D();
            base.tG(source);
            this.djy = ((vcA)source).djy;
            this.J = ((vcA)source).J;
            this.djz = SBUtils.__Global.DateTimeClone(((vcA)source).djz);
            this.n = ((vcA)source).n;
            this.N = ((vcA)source).N;
            this.v = ((vcA)source).v;
            this.o = ((vcA)source).o;
            this.dka = ((vcA)source).dka;
            this.h = ((vcA)source).h;
        }

        public override Dy oG()
        {
            return new vcA();
        }

        public vcA()
        {
            this.P();
        }

        public override void oh()
        {
            base.oh();
        }

        public int O() => this.djy;

        public int y() => this.J;

        /// <summary>
        /// The date is returned as the string produced by Di.g.
        /// </summary>
        public string b() => Di.g(this.djz);

        public bool E() => this.n;

        public string j() => this.N;

        public string M() => this.v;

        public int U() => this.o;

        public bool T() => this.dka;

        public string A() => this.h;

        [SpecialName]
        public int V()
        {
            return this.O();
        }

        [SpecialName]
        public int r()
        {
            return this.y();
        }

        [SpecialName]
        public int I()
        {
            return this.U();
        }
    }

    /// <summary>
    /// List type whose oW creates another vcZ and whose oJ creates vcA elements.
    /// </summary>
    public class vcZ: DQ, System.Collections.IList
    {
        public override DQ oW()
        {
            return new vcZ();
        }

        public override Dy oJ()
        {
            return new vcA();
        }

        public vcZ()
        {
        }

        public override void oh()
        {
            base.oh();
        }
    }

    /// <summary>
    /// Address helper that fills the protected address and alias fields from a parsed string.
    /// </summary>
    internal sealed class vvH: SBMIME.TElMailAddress
    {
        public bool V(string value)
        {
            vvH self = this;
            string alias = Di.q();
            string address = Di.q();
            // ParseMail splits the input into alias and address.
            bool parsed = self.ParseMail(value, ref alias, ref address);
            // On failure both fields keep their earlier values, and false is returned.
            if(!parsed)
                return parsed;
            fAddress = address;
            fAlias = alias;
            return parsed;
        }
    }

    /// <summary>
    /// Wraps the WebDAV server: it keeps a user list that is pushed into the server at start,
    /// exposes root, realm and authentication settings, and forwards server events to a vvB owner.
    /// </summary>
    public class vvX: Zm
    {
        protected SBWebDAVServer.TElSimpleWebDAVServer server;
        protected vUi userList;
        protected vUi users;

        /// <summary>
        /// Creates the WebDAV server as the SSL server the base class asks for, and keeps a typed
        /// reference for the accessors and event hookups.
        /// </summary>
        protected override SBSSLServer.TElSimpleSSLServer pt()
        {
            SBSSLServer.TElSimpleSSLServer result = new SBWebDAVServer.TElSimpleWebDAVServer();
            this.server = result as SBWebDAVServer.TElSimpleWebDAVServer;
            // Deletes go through DeleteWithProperties, which is enabled here.
            this.server.DeleteWithProperties = true;
            return result;
        }

        /// <summary>
        /// dff is set only for vvB owners; without one the event handlers leave the server's values
        /// unchanged.
        /// </summary>
        protected override void tu(object owner, object context)
        {
            if(owner is vvB)
                this.dff = (vvB)owner;
        }

        /// <summary>
        /// AttachHandlers reads the server field, so server must be set before the constructor
        /// calls it.
        /// </summary>
        protected virtual void AttachHandlers()
        {
            server.OnQueryQuota += new SBWebDAVServer.TSBSimpleWebDAVQueryQuotaEvent(HandleQueryQuota);
            server.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(this.HandleAuthAttempt);
            server.OnBeforeRequest += new SBWebDAVServer.TSBSimpleWebDAVBeforeRequestEvent(HandleBeforeRequest);
        }

        /// <summary>
        /// The allow flag is converted with Di.xx, passed to the owner, and read back with Di.xp
        /// into the ref parameter. With no owner the value makes the round trip unchanged.
        /// </summary>
        protected virtual void HandleAuthAttempt(object sender, long connectionId, string userName, string password, ref bool allow)
        {
            bool[] allowBox = Di.xx(allow);
            if(this.dff != null)
                ((vvB)(this.dff)).FireAuthAttempt(connectionId, userName, password, allowBox);
            allow = Di.xp(allowBox);
        }

        /// <summary>
        /// Both quota values are sent to the owner and read back; with no owner the server's values
        /// are left untouched.
        /// </summary>
        protected virtual void HandleQueryQuota(object sender, long connectionId, string path, ref long available, ref long used)
        {
            if(this.dff != null)
            {
                long[] availableBox = Di.O(available);
                long[] usedBox = Di.O(used);
                ((vvB)(this.dff)).FireQueryQuota(connectionId, path, availableBox, usedBox);
                available = Di.xN(availableBox);
                used = Di.xN(usedBox);
            }
        }

        /// <summary>
        /// Reports each request's method name and URL to the owner, and answers a rejected request
        /// with 405.
        /// </summary>
        protected void HandleBeforeRequest(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, ref bool accept, ref int statusCode, ref string statusText)
        {
            string method = null;
            if(this.dff != null)
            {
                bool[] acceptBox = Di.xx(accept);
                // Method codes 0 to 7 map to the standard names, and code 8 uses the request's own
                // custom method string; any other code leaves method null.
                switch((int)(request.Method))
                {
                    case 0:
                        method = "GET";
                        break;
                    case 1:
                        method = "POST";
                        break;
                    case 2:
                        method = "HEAD";
                        break;
                    case 3:
                        method = "OPTIONS";
                        break;
                    case 4:
                        method = "DELETE";
                        break;
                    case 5:
                        method = "TRACE";
                        break;
                    case 6:
                        method = "PUT";
                        break;
                    case 7:
                        method = "CONNECT";
                        break;
                    case 8:
                        method = request.CustomMethod;
                        break;
                }
                ((vvB)(this.dff)).FireBeforeRequest(connectionId, method, request.URL, acceptBox);
                accept = Di.xp(acceptBox);
                // Any rejection by the owner, whatever its reason, becomes status 405 "Method Not
                // Allowed".
                if(!accept)
                {
                    statusCode = 405;
                    statusText = "Method Not Allowed";
                }
            }
        }

        /// <summary>
        /// The user list stays one instance: a non-null value is copied into userList and users
        /// points at it; null clears userList and makes users null.
        /// </summary>
        public vUi P() => users;

        public void H(vUi value)
        {
            if (value == users) return;

            if (value != null)
            {
                userList.tW(value);
                users = userList;
            }
            else
            {
                userList.Clear();
                users = null;
            }
        }
        public string g() => server.DocumentRoot;

        public void c(string value) => server.DocumentRoot = value;

        public string L() => server.MetadataRoot;

        public void F(string value) => server.MetadataRoot = value;

        public string I() => server.AuthRealm;

        public void P(string value) => server.AuthRealm = value;

        public bool H() => server.AuthBasic;

        public void V(bool value) => server.AuthBasic = value;

        public bool c() => server.AuthDigest;

        public void D(bool value) => server.AuthDigest = value;

        public int q() => server.AuthDigestExpire;

        public void q(int value) => server.AuthDigestExpire = value;

        /// <summary>
        /// The timeout is stored in milliseconds and returned in whole seconds, truncated: 1500 ms
        /// reads as 1.
        /// </summary>
        public int O() => server.MetadataFlushTimeout / 1000;

        /// <summary>
        /// Seconds are multiplied by 1000 before they are stored, so setting 5 stores 5000.
        /// </summary>
        public void N(int value) => server.MetadataFlushTimeout = 1000 * value;

        protected override string td(string name) => base.td(name);

        protected override void s(string name, string value) => base.s(name, value);

        /// <summary>
        /// The user list is created before AttachHandlers runs; users and userList start as the
        /// same instance.
        /// </summary>
        public vvX(object owner, object context) : base(owner, context)
        {
            userList = new vUi();
            users = userList;
            AttachHandlers();
        }

        /// <summary>
        /// Passes userList to Di.L before the base oh runs.
        /// </summary>
        public override void oh()
        {
            object tmp = userList;
            Di.L(ref tmp);
            userList = (vUi)tmp;
            base.oh();
        }

        /// <summary>
        /// Rebuilds the server's user list from userList each time the server starts, so changes to
        /// the list take effect at the next start.
        /// </summary>
        public override void pp()
        {
            vvX self = this;
            // Users are cleared first, so users removed from userList do not stay in the server
            // after a restart.
            server.Users.Clear();
            int count = userList.get_Count() - 1;
            int i = 0;
            if (i <= count)
            {
                count++;
                do
                {
                    // The f member of each entry is added as a universal user, in list order.
                    server.Users.AddUniversalUser(userList.A(i).f);
                    i++;
                } while (i != count);
            }
            // The hook runs after the users are loaded and before the base start.
            self.O(0, "CWebDAVServer.BeforeStartServer.WebDAVServer", dfd);
            base.pp();
        }

        public override void pu()
        {
            vvX self = this;
            self.O(0, "CWebDAVServer.BeforeStopServer.WebDAVServer", dfd);
            // Metadata is flushed before the base stop.
            server.FlushMetadata();
            base.pu();
        }

        public override Dr.Az oB()
        {
            return il.T;
        }

        /// <summary>
        /// Descriptor for vvX that reports its type and creates instances through C; it has one
        /// shared instance.
        /// </summary>
        public class il : Zm.id
        {
            internal static readonly vvX.il T;

            public il()
            {
            }

            public override System.Type oR()
            {
                return typeof(vvX);
            }

            static il() => T = new vvX.il();

            public override object C(object owner, object context) => new vvX(owner, context);

            public override void on()
            {
                base.on();
            }

            public override void ov()
            {
                base.ov();
            }
        }
    }

    /// <summary>
    /// Copyable snapshot of the extensions and maximum message size reported by an SMTP client.
    /// </summary>
    public class vvN: Dy
    {
        protected internal bool J;
        protected internal bool dkk;
        protected internal bool B;
        protected internal bool e;
        protected internal bool v;
        protected internal bool dkl;
        protected internal int m;
        protected internal bool s;
        protected internal bool g;
        protected internal bool f;

        /// <summary>
        /// Resets every flag to false and the size to 0.
        /// </summary>
        protected internal void U()
        {
            this.J = false;
            this.dkk = false;
            this.B = false;
            this.e = false;
            this.v = false;
            this.dkl = false;
            this.m = 0;
            this.s = false;
            this.g = false;
            this.f = false;
        }

        /// <summary>
        /// Fills the snapshot from a client; null leaves it reset.
        /// </summary>
        protected internal void b(SBSMTPClient.TElSMTPClient client)
        {
            vvN self = this;
            self.U();
            if (client == null)
                return;

            this.B = client.ExtensionEHLOSupported;
            // The other extensions and the size are read only when EHLO is supported. Otherwise
            // they stay false and 0, whatever the client properties hold.
            if (this.B) {
                this.J = client.ExtensionAuthLoginSupported;
                this.dkk = client.ExtensionAuthPlainSupported;
                this.e = client.ExtensionBinarySupported;
                this.v = client.ExtensionChunkingSupported;
                this.dkl = client.ExtensionDSNSupported;
                this.m = client.MaxMessageSize;
                this.s = client.ExtensionSASLLoginSupported;
                this.g = client.ExtensionSizeSupported;
                this.f = client.ExtensionStatusCodesSupported;
            }
        }

        /// <summary>
        /// Same copy rules as vcA.tG: null resets, and any other type than vvN leads to Di.D().
        /// </summary>
        public override void tG(Dy source)
        {
            vvN self = this;
            if(source == null)
            {
                self.U();
                return;
            }
            if(!(source is vvN))
                Di.D();
            base.tG(source);
            this.J = ((vvN)source).J;
            this.dkk = ((vvN)source).dkk;
            this.B = ((vvN)source).B;
            this.e = ((vvN)source).e;
            this.v = ((vvN)source).v;
            this.dkl = ((vvN)source).dkl;
            this.m = ((vvN)source).m;
            this.s = ((vvN)source).s;
            // g is read through H(), which returns the source's g by way of T().
            this.g = ((vvN)source).H();
            this.f = ((vvN)source).f;
        }

        public override Dy oG()
        {
            return new vvN();
        }

        public vvN()
        {
            vvN self = this;
            self.U();
        }

        public override void oh()
        {
            base.oh();
        }

        public bool I() => J;

        public bool K() => dkk;

        public bool S() => this.B;

        public bool y() => e;

        public bool M() => v;

        public bool r() => dkl;

        public int O() => this.m;

        public bool w() => s;

        public bool T() => g;

        public bool P() => f;

        /// <summary>
        /// H is an alias for T.
        /// </summary>
        [SpecialName]
        public bool H()
        {
            vvN self = this;
            return self.T();
        }
    }

    /// <summary>
    /// List type whose oW creates another vvO and whose oJ creates vvN elements.
    /// </summary>
    public class vvO: DQ, System.Collections.IList
    {
        public override DQ oW()
        {
            return new vvO();
        }

        public override Dy oJ()
        {
            return new vvN();
        }

        public vvO()
        {
        }

        public override void oh()
        {
            base.oh();
        }
    }
}
