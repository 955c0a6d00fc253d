/*
 * Builds an outgoing mail body from HTML or plain text. The body comes from a string, a stream or
 * a file. The tag, text and entity handlers below fill a plain-text builder and an HTML builder,
 * and they rewrite local IMG, LINK and BACKGROUND references to cid: links that are collected as
 * images or linked files. A send runs through PerformAction. It reparses a dirty body, claims the
 * busy flag under a lock on mpn, has BuildMessage write the MIME parts, and runs RunAction(3). It
 * then always clears its state and the temp file. Settings go through ProcessSetting. Transfer
 * events are forwarded to an optional IHtmlmailerBase sink.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace FtpClient
{
    internal sealed partial class MimeMessage : SmtpMailer, IMimeMessage
    {
        /// <summary>
        /// The listener becomes the event sink only when it implements IHtmlmailerBase; otherwise
        /// the On* forwarders stay silent. Initialize runs after the base constructor, so the
        /// base's mpn exists when the parser is created with it.
        /// </summary>
        public MimeMessage(object listener, object syncRoot) : base(listener, syncRoot)
        {
            if (listener is IHtmlmailerBase)
            {
                this.eventSink = (IHtmlmailerBase)listener;
            }
            this.Initialize();
        }

        /// <summary>
        /// Holds 0 while idle and the action number (1 for send) while PerformAction runs. It is
        /// read and written under a lock on mpn, so a second send during a first fails with error
        /// 166.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// When true, BuildMessage writes the MIME body to a temp file taken from TempFilePath.
        /// When false, it builds the body in a memory stream and appends the result to the body
        /// text.
        /// </summary>
        private bool useTempFile = true;
        /// <summary>
        /// Set through the OverrideFilename setting and checked for each attachment in
        /// BuildMessage's attachment loop.
        /// </summary>
        private bool encodeAttachments = false;
        private bool useHtmlMode = false;
        /// <summary>
        /// True between a PRE start tag and its end tag. While it is set, AppendText copies
        /// whitespace into plainText as is instead of collapsing it.
        /// </summary>
        private bool inPreformatted = false;
        /// <summary>
        /// True inside a Style element. When RemoveStyleContent is also on, AppendText drops the
        /// element's text.
        /// </summary>
        private bool inStyle = false;
        /// <summary>
        /// Lets PerformAction skip BuildMessage when a build already succeeded. PerformAction
        /// clears it in its finally block, so the next send builds again.
        /// </summary>
        private bool messageBuilt = false;
        /// <summary>
        /// Holds the HREF of the last BASE tag seen in the current parse. Later relative IMG, LINK
        /// and BACKGROUND values are combined with it, and a value containing :// makes them count
        /// as remote.
        /// </summary>
        private string baseHref = "";
        /// <summary>
        /// Set by the ConvertImgData2CID setting. When true, IMG data: URIs become inline image
        /// parts referenced through cid:.
        /// </summary>
        private bool convertImgDataToCid = false;

        /// <summary>
        /// Puts every field back to its starting value and creates fresh builders and a new parser
        /// built with this instance and mpn. The constructor and ResetSession both use it. A reset
        /// therefore drops the body, images, linked files and attachments, and also settings such
        /// as UseTempFile, MessageTextEncoding and ConvertImgData2CID.
        /// </summary>
        private void Initialize()
        {
            this.currentAction = 0;
            this.useTempFile = true;
            this.encodeAttachments = false;
            this.useHtmlMode = false;
            this.inPreformatted = false;
            this.inStyle = false;
            this.messageBuilt = false;
            this.baseHref = "";
            this.images = new DirEntryList2();
            this.linkedFiles = new DirEntryList2();
            this.attachments = new DirEntryList2();
            this.TempFile = null;
            this.plainText = null;
            htmlText = null;
            this.mimeHeaders = "";
            this.currentDirectory = "";
            this.bodyFilePath = "";
            this.bodyText = "";
            this.tempFilePath = "";
            this.textEncoding = 1;
            this.removeStyleContent = false;
            this.outerContentType = "";
            this.bodyStream = null;
            this.parser = null;
            this.bodyDirty = false;
            this.plainTextOverridden = false;
            this.plainText = new HeaderBuilder();
            htmlText = new HeaderBuilder();
            this.parser = new XmlTextParser(this, mpn);
            this.parser.ny("HTMLComments=true");
            this.parser.ny("ValidateLessThanSign=false");
        }

        public override void ResetSession()
        {
            this.Initialize();
        }

        /// <summary>
        /// Disposes the parser, when one exists, before the base class closes.
        /// </summary>
        public override void Close(bool disposing)
        {
            if (parser != null)
            {
                this.parser.Dispose();
            }
            base.Close(disposing);
        }

        /// <summary>
        /// A listener that does not implement IHtmlmailerBase leaves the earlier sink in place, but
        /// the base class still receives the listener.
        /// </summary>
        public override void SetEventSink(object listener)
        {
            if (listener is IHtmlmailerBase)
            {
                this.eventSink = (IHtmlmailerBase)listener;
            }
            base.SetEventSink(listener);
        }

        /// <summary>
        /// Both entry points go through PerformAction: 1 sends and 0 stops.
        /// </summary>
        public override void SendMessage()
        {
            this.PerformAction(1);
        }

        internal override void Stop()
        {
            this.PerformAction(0);
        }

        public override int GetCurrentAction()
        {
            return this.currentAction;
        }

        /// <summary>
        /// mimeHeaders holds the top-level part headers from the last BuildMessage, so they come
        /// after the caller's own headers. It stays empty until a multipart or HTML message has
        /// been built.
        /// </summary>
        public override string GetOtherHeaders()
        {
            return base.GetOtherHeaders() + this.mimeHeaders;
        }

        /// <summary>
        /// Holds the headers of the top-level MIME part written by BuildMessage. ClearMessage and
        /// Initialize empty it.
        /// </summary>
        private string mimeHeaders = "";
        /// <summary>
        /// Serves as the base for relative resource paths in ResolvePath. SetAuthUser sets it to
        /// the body file's folder part, and an empty value is stored as ".".
        /// </summary>
        private string currentDirectory = "";
        private string bodyFilePath = "";
        /// <summary>
        /// Holds the body given as a string. When it is non-empty, ParseBody reads it instead of
        /// bodyStream; bodyFilePath, if set, is read after it into the same output.
        /// </summary>
        private string bodyText = "";
        private string tempFilePath = "";
        /// <summary>
        /// Passed to bp for every text part in BuildMessage. It is exposed as the
        /// MessageTextEncoding setting.
        /// </summary>
        private int textEncoding = 1;
        private bool removeStyleContent = false;
        /// <summary>
        /// When non-empty, it replaces the multipart/related or multipart/mixed choice for the
        /// top-level part.
        /// </summary>
        private string outerContentType = "";
        private MessageStream bodyStream = null;
        private XmlTextParser parser = null;
        private IHtmlmailerBase eventSink = null;

        public string GetTempFilePath()
        {
            return this.tempFilePath;
        }

        /// <summary>
        /// Stores the TempFilePath setting after ByteArrayHelper.X. When UseTempFile is on,
        /// BuildMessage passes the stored value to FileLocator.K.
        /// </summary>
        public void ExpandAddress(string value)
        {
            this.tempFilePath = ByteArrayHelper.X(value);
        }

        public string GetOuterContentType()
        {
            return this.outerContentType;
        }

        /// <summary>
        /// Stores the OuterMimeContentType setting. It is used only when the message has more than
        /// one part.
        /// </summary>
        public void SendQueuedFiles(string value)
        {
            this.outerContentType = value;
        }

        public bool GetUseTempFile()
        {
            return this.useTempFile;
        }

        public void SetUseTempFile(bool value)
        {
            this.useTempFile = value;
        }

        protected internal bool IsUsingTempFile()
        {
            return this.useTempFile;
        }

        /// <summary>
        /// Assembles the message body. partCount is one slot for the text (or
        /// multipart/alternative) part plus one slot per image, attachment and linked file. For
        /// example, 2 images, 1 attachment and no linked files give 4 slots: text in 0, images in 1
        /// and 2, the attachment in 3. With one slot and htmlText.Y() equal to 0, the plain text is
        /// sent as it is. Otherwise the parts go to the stream, the top-level headers go to
        /// mimeHeaders, and the body text becomes a short MIME preamble. messageBuilt is set only
        /// when every step finishes.
        /// </summary>
        protected internal void BuildMessage()
        {
            MessageStream stream = null;
            try
            {
                int index = 0;
                int attachmentIndex;
                // A failure to open the temp file is reported as error 306. TempFile is already
                // set at that point, so PerformAction's finally block still tries to delete it.
                if (this.IsUsingTempFile())
                {
                    this.TempFile = FileLocator.K(this.tempFilePath);
                    try
                    {
                        stream = new ReadThrottleStream(new FileWriteStream(this.TempFile));
                    }
                    catch (System.IO.IOException)
                    {
                        throw new EngineException2(306, "Error creating temporary file.");
                    }
                }
                else
                {
                    stream = new MemoryMessageStream();
                }
                MimePart alternativePart = null;
                MimePart mainPart = new MimePart(null, mpn);
                int partCount = 1 + this.images.Count + this.attachments.Count + this.linkedFiles.Count;
                if (partCount == 1 && this.htmlText.Y() == 0)
                {
                    // base.SetBodyText is used here and below because this class's own SetBodyText
                    // rewrites plainText and sets plainTextOverridden. The base call sets the
                    // outgoing body without touching the parsed builders.
                    base.SetBodyText(this.plainText.o());
                    this.SetOtherHeadersRaw(this.GetOtherHeaders());
                }
                else
                {
                    mainPart.ny("MaxParts=" + partCount.ToString() + 3.ToString());
                    // Every slot first gets an empty MimeSubPart, so the later calls that take a
                    // slot index (bE, bt, bp, bI, bH) find a sub-part at each position from 0 to
                    // partCount - 1.
                    mainPart.TF().Clear();
                    index = 0;
                    while (index < partCount)
                    {
                        mainPart.TF().Add(new MimeSubPart());
                        index++;
                    }
                    // When HTML is present, a multipart/alternative part holds the plain text at
                    // sub-part 0 and the HTML at sub-part 1. Both use textEncoding, and both get a
                    // charset parameter when TextEncoding.C() is non-empty.
                    if (this.htmlText.Y() > 0)
                    {
                        alternativePart = new MimePart(null, mpn);
                        alternativePart.TF().Add(new MimeSubPart());
                        alternativePart.TF().Add(new MimeSubPart());
                        alternativePart.mG(((ISyncRootProvider)this).e());
                        alternativePart.h("multipart/alternative");
                        alternativePart.bE(0, TextEncoding.e(this.plainText.o()));
                        alternativePart.bt(0, "text/plain");
                        alternativePart.bp(0, this.textEncoding);
                        alternativePart.bE(1, TextEncoding.e(this.htmlText.o()));
                        alternativePart.bp(1, this.textEncoding);
                        alternativePart.bt(1, "text/html");
                        string charset = TextEncoding.C();
                        if (charset.Length > 0)
                        {
                            alternativePart.bs(0, new StringBuilder().Append("charset=\"").Append(charset).ToString() + "\"");
                            alternativePart.bs(1, new StringBuilder().Append("charset=\"").Append(charset).ToString() + "\"");
                        }
                        // With other parts present, the alternative part is nested as slot 0 of
                        // the main part with value 4 for bp. With no other parts, it is the whole
                        // message: it is written straight to the stream and its headers become
                        // mimeHeaders.
                        if (partCount > 1)
                        {
                            alternativePart.K();
                            mainPart.bE(0, alternativePart.e());
                            mainPart.bp(0, 4);
                            mainPart.bk(0, alternativePart.M());
                        }
                        else
                        {
                            alternativePart.q(stream);
                            this.mimeHeaders = alternativePart.M();
                            base.SetBodyText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
                            if (this.IsUsingTempFile())
                            {
                                this.A(this.TempFile.HT());
                            }
                        }
                    }
                    else if (partCount > 1)
                    {
                        // With no HTML but with other parts, slot 0 carries the plain text as
                        // text/plain, with the same charset handling as the alternative part.
                        if (TextEncoding.C().Length != 0)
                        {
                            mainPart.bs(0, new StringBuilder().Append("charset=\"").Append(TextEncoding.C()).ToString() + "\"");
                        }
                        mainPart.bE(0, (this.plainText == null) ? ISyncRootProvider.o : TextEncoding.e(this.plainText.o()));
                        mainPart.bt(0, "text/plain");
                        mainPart.bp(0, this.textEncoding);
                    }
                    else
                    {
                        base.SetBodyText(this.plainText.o());
                    }
                    // Chooses the top-level type. OuterMimeContentType is used when set. Otherwise
                    // any image makes it multipart/related, so the cid: references point inside
                    // the message; with no images it is multipart/mixed.
                    if (partCount > 1)
                    {
                        if (this.outerContentType.Length > 0)
                        {
                            mainPart.h(this.outerContentType);
                        }
                        else if (this.images.Count > 0)
                        {
                            mainPart.h("multipart/related");
                        }
                        else
                        {
                            mainPart.h("multipart/mixed");
                        }
                        // Slot 0 holds the text part, so resource slots start at 1. They follow
                        // the same image, attachment, linked-file order that was used to size
                        // partCount.
                        int partIndex = 1;
                        index = 0;
                        while (index < this.images.Count)
                        {
                            // Each image path is resolved against currentDirectory. An image that
                            // holds bytes, such as one from a data: URI, is embedded from those
                            // bytes. Otherwise its file must exist (error 303) and is added by
                            // path. Every image is marked inline, with its Content-ID in angle
                            // brackets to match the cid: written into the HTML.
                            string imagePath = this.GetImage(index).GetValue();
                            imagePath = this.ResolvePath(imagePath);
                            byte[] imageData = this.GetImage(index).GetBytes();
                            if (imageData != null && imageData.Length != 0)
                            {
                                mainPart.bE(partIndex, ((BinaryBody)this.images[index]).GetBytes());
                                mainPart.bt(partIndex, "image/bmp");
                            }
                            else
                            {
                                this.EnsureFileExists(imagePath);
                                mainPart.bI(partIndex, imagePath);
                            }
                            string contentId = this.GetImage(index).GetContentId();
                            mainPart.bH(partIndex, "<" + contentId + ">");
                            mainPart.bn(partIndex, "inline");
                            partIndex++;
                            index++;
                        }
                        attachmentIndex = 0;
                        // GetHeaderList returns the attachment count. Each AttachmentItem is
                        // handed to parts.M with its slot index. When OverrideFilename is on,
                        // u(L()) is applied to the item first.
                        while (attachmentIndex < this.GetHeaderList())
                        {
                            DirEntryList2 parts = mainPart.TF();
                            AttachmentItem attachment = (AttachmentItem)this.attachments[attachmentIndex];
                            if (this.encodeAttachments)
                            {
                                attachment.u(attachment.L());
                            }
                            parts.M(attachment, partIndex);
                            partIndex++;
                            attachmentIndex++;
                        }
                        index = 0;
                        while (index < this.linkedFiles.Count)
                        {
                            // The content ID comes from the existing list entry by index, before
                            // the path is resolved. The resolved file must exist (error 303).
                            string filePath = this.GetLinkedFilePath(index);
                            string contentId = this.GetLinkedFileContentId(index, filePath);
                            filePath = this.ResolvePath(filePath);
                            this.EnsureFileExists(filePath);
                            mainPart.bI(partIndex, filePath);
                            mainPart.bH(partIndex, "<" + contentId + ">");
                            mainPart.bp(partIndex, 2);
                            // The extension is taken starting from the first "." when the path
                            // contains any dot. ".css" gives text/css with bp value 1; every other
                            // file gets bp value 2 and the content type stored on its entry.
                            string extension = "";
                            if (filePath.LastIndexOf(".", System.StringComparison.Ordinal) >= 0)
                            {
                                extension = ByteArrayHelper.SJ(filePath, filePath.IndexOf(".", System.StringComparison.Ordinal));
                            }
                            if (extension.Equals(".css"))
                            {
                                mainPart.bp(partIndex, 1);
                                mainPart.bt(partIndex, "text/css");
                            }
                            else
                            {
                                mainPart.bp(partIndex, 2);
                                mainPart.bt(partIndex, this.GetLinkedFileContentType(index));
                            }
                            partIndex++;
                            index++;
                        }
                        // The finished main part goes to the stream, its headers go to
                        // mimeHeaders, and the body text becomes the MIME preamble.
                        mainPart.q(stream);
                        this.mimeHeaders = mainPart.M();
                        base.SetBodyText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
                        if (this.IsUsingTempFile())
                        {
                            this.A(this.TempFile.HT());
                        }
                    }
                }
                // In memory mode, the memory stream's EE() output, passed through
                // ByteArrayHelper.Pj, is appended after the current body text. That text is the
                // preamble, or the plain text in the single-part case.
                if (!this.IsUsingTempFile())
                {
                    base.SetBodyText(new StringBuilder().Append(base.GetBodyText()).Append(ByteArrayHelper.Pj(((MemoryMessageStream)stream).EE())).ToString());
                }
                this.messageBuilt = true;
            }
            finally
            {
                // stream.nR() runs whether the build succeeded or failed. An IOException from it
                // is swallowed, so it cannot replace an exception already leaving the try block.
                if (stream != null)
                {
                    try
                    {
                        stream.nR();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reparses only while bodyDirty is still set; ParseBody clears it when it completes. Plain
        /// text set through SetBodyText is saved first and put back afterwards, because ParseBody
        /// empties plainText. References are not cleared, and GetOrAddContentId finds existing
        /// entries by path instead of adding them again.
        /// </summary>
        protected internal void ReloadBody()
        {
            if (this.bodyDirty)
            {
                string text = "";
                bool flag = this.plainTextOverridden;
                if (flag)
                {
                    text = this.plainText.o();
                }
                this.ParseBody(false);
                if (flag)
                {
                    this.plainText.S(0);
                    this.plainText.vI(text);
                }
            }
        }

        /// <summary>
        /// Action 0 calls sG, and any value other than 0 or 1 does nothing. For a send, the busy
        /// check runs under the lock before the try block, so a rejected call (error 166) leaves
        /// the running action's state and temp file alone. The finally block always clears
        /// messageBuilt, tries to delete the temp file, and resets currentAction under the same
        /// lock.
        /// </summary>
        private void PerformAction(int action)
        {
            if (action == 0)
            {
                this.sG();
            }
            else
            {
                if (action != 1)
                {
                    return;
                }
                this.ReloadBody();
                lock (mpn)
                {
                    if (this.currentAction != 0)
                    {
                        throw new EngineException2(166, "Busy performing current action.");
                    }
                    this.ResetTransfer();
                    this.currentAction = action;
                }
                try
                {
                    if (!this.messageBuilt)
                    {
                        this.BuildMessage();
                    }
                    this.RunAction(3);
                }
                finally
                {
                    this.messageBuilt = false;
                    if (this.TempFile != null)
                    {
                        try
                        {
                            this.TempFile.r();
                        }
                        catch (System.Exception)
                        {
                            // A failed delete is passed to vt as error 304 instead of being
                            // thrown, so it does not hide the outcome of the send.
                            this.vt(new EngineException2(304, new StringBuilder().Append("Could not delete temporary file \"").Append(this.TempFile.T()).ToString() + "\"."));
                        }
                        this.TempFile = null;
                    }
                    lock (mpn)
                    {
                        this.currentAction = 0;
                        this.sk();
                        ((ISyncRootProvider)this).i();
                    }
                }
            }
        }

        /// <summary>
        /// Only attachments are cleared here. Images and linked files stay, because they come from
        /// the parsed body and ParseBody(true) rebuilds them.
        /// </summary>
        protected internal override void ClearMessage()
        {
            if (this.attachments != null) this.attachments.Clear();
            base.ClearMessage();
            this.mimeHeaders = "";
        }

        /// <summary>
        /// Dispatches by setting name. When setting.T() is true, the current value is returned as a
        /// string; otherwise the new value from setting.A(), j() or C() is stored and "" is
        /// returned. HTMLComments goes to the parser whatever T() returns. Names not listed here
        /// fall through to the base class.
        /// </summary>
        protected internal override string ProcessSetting(SettingAccessor setting)
        {
            if (setting.i("CurrentDirectory"))
            {
                if (setting.T())
                {
                    return this.GetCurrentDirectory();
                }
                this.SetCurrentDirectory(setting.A());
            }
            else if (setting.i("TempFilePath"))
            {
                if (setting.T())
                {
                    return this.GetTempFilePath();
                }
                this.ExpandAddress(setting.A());
            }
            else if (setting.i("OuterMimeContentType"))
            {
                if (setting.T())
                {
                    return this.GetOuterContentType();
                }
                this.SendQueuedFiles(setting.A());
            }
            else if (setting.i("OverrideFilename"))
            {
                if (setting.T())
                {
                    return this.GetEncodeAttachments().ToString();
                }
                this.SetEncodeAttachments(setting.j());
            }
            else if (setting.i("AttachmentType"))
            {
                // AttachmentType and AttachmentEncoding are indexed: setting.i() picks the
                // attachment entry that is read or changed.
                int index = setting.i();
                if (setting.T())
                {
                    return ((AttachmentItem)this.attachments[index]).K();
                }
                ((AttachmentItem)this.attachments[index]).pQ(setting.A());
            }
            else if (setting.i("MessageTextEncoding"))
            {
                if (setting.T())
                {
                    return this.textEncoding.ToString();
                }
                this.textEncoding = setting.C();
            }
            else
            {
                if (setting.i("HTMLComments"))
                {
                    return this.parser.GetSetting(setting);
                }
                if (setting.i("UseTempFile"))
                {
                    if (setting.T())
                    {
                        return this.GetUseTempFile().ToString();
                    }
                    this.SetUseTempFile(setting.j());
                }
                else if (setting.i("AttachmentEncoding"))
                {
                    int index = setting.i();
                    if (setting.T())
                    {
                        return ((MimeSubPart)((AttachmentItem)this.attachments[index])).X().ToString();
                    }
                    ((AttachmentItem)this.attachments[index]).h(setting.C());
                }
                else if (setting.i("ConvertImgData2CID"))
                {
                    if (setting.T()) return this.convertImgDataToCid.ToString();
                    this.convertImgDataToCid = setting.j();
                }
                else if (setting.i("RemoveStyleContent"))
                {
                    if (setting.T()) return this.removeStyleContent.ToString();
                    this.removeStyleContent = setting.j();
                }
                else
                {
                    return base.ProcessSetting(setting);
                }
            }
            return "";
        }

        /// <summary>
        /// Replaces the body source with a stream and reparses at once, which drops collected
        /// images and linked files. A non-empty bodyText still takes precedence over the stream in
        /// ParseBody.
        /// </summary>
        public void QueueMessageStream(MessageStream stream)
        {
            this.bodyStream = stream;
            this.plainTextOverridden = false;
            this.ParseBody(true);
        }

        /// <summary>
        /// A missing file is reported as error 303, with the path in the message.
        /// </summary>
        private void EnsureFileExists(string path)
        {
            if (!new FileLocator(path).A()) throw new EngineException2(303, new StringBuilder().Append("File '").Append(path).ToString() + "' does not exist.");
        }

        public DirEntryList2 GetHeadersString()
        {
            return attachments;
        }

        /// <summary>
        /// Valid indexes run from 0 to Count - 1; any other index gives error 202. An empty slot
        /// gets a new AttachmentItem on first access.
        /// </summary>
        public AttachmentItem GetAttachment(int index)
        {
            this.EnsureAttachment(index);
            return (AttachmentItem)this.attachments[index];
        }

        internal void EnsureAttachment(int index)
        {
            if (index < 0 || !(index < attachments.Count))
            {
                throw new EngineException2(202, "Invalid AttachmentIndex.");
            }
            if (this.attachments[index] == null)
            {
                this.attachments.M(new AttachmentItem(), index);
            }
        }

        public int GetHeaderList()
        {
            return this.attachments.Count;
        }

        /// <summary>
        /// Negative counts are ignored; every other count is passed to attachments.P.
        /// </summary>
        private void SetAttachmentCount(int count)
        {
            if (!(count < 0))
            {
                this.attachments.P(count);
            }
        }

        public bool GetEncodeAttachments()
        {
            return this.encodeAttachments;
        }

        public void SetEncodeAttachments(bool value)
        {
            this.encodeAttachments = value;
        }

        public void LoadBody()
        {
            this.ParseBody(true);
        }

        /// <summary>
        /// Grows the list by one and passes fileName to o on the new last entry. With 2
        /// attachments, the count becomes 3 and entry 2 receives the name.
        /// </summary>
        public void AddAttachment(string fileName)
        {
            this.SetAttachmentCount(this.GetHeaderList() + 1);
            this.GetAttachment(this.GetHeaderList() - 1).o(fileName);
        }

        /// <summary>
        /// Holds the inline images collected from IMG SRC, from image-type BODY BACKGROUND values
        /// and from converted data: URIs. Each one becomes a part after the text slot.
        /// </summary>
        private DirEntryList2 images = new DirEntryList2();
        /// <summary>
        /// Holds the files from LINK HREF and from non-image BODY BACKGROUND values. They are
        /// placed after the attachments.
        /// </summary>
        private DirEntryList2 linkedFiles = new DirEntryList2();
        private DirEntryList2 attachments = new DirEntryList2();
        /// <summary>
        /// Set by BuildMessage when UseTempFile is on. PerformAction deletes the file and sets this
        /// back to null.
        /// </summary>
        protected internal FileLocator TempFile = null;
        /// <summary>
        /// plainText collects the text rendering, with collapsed whitespace and line breaks for
        /// block tags. htmlText collects the rewritten HTML, or the raw body when HTML mode is off.
        /// </summary>
        private HeaderBuilder plainText = null;
        private HeaderBuilder htmlText = null;
        /// <summary>
        /// Set when a new body text or body file is supplied, and cleared when ParseBody completes.
        /// ReloadBody reparses only while it is set.
        /// </summary>
        private bool bodyDirty = false;
        /// <summary>
        /// Set by SetBodyText so that ReloadBody keeps a caller-supplied plain text across a
        /// reparse. Every completed parse clears it.
        /// </summary>
        private bool plainTextOverridden = false;

        /// <summary>
        /// Attachments are left alone; only the resources found by parsing are dropped.
        /// </summary>
        private void ClearReferences()
        {
            this.images.Clear();
            this.linkedFiles.Clear();
        }

        /// <summary>
        /// Resets both builders and the per-parse state, then reads the sources in 4096-character
        /// chunks into the same output. bodyText is read when non-empty, else bodyStream, and then
        /// bodyFilePath when set. In HTML mode the characters go to the parser; otherwise they go
        /// to htmlText unchanged. Any IOException while reading becomes error 305 and leaves
        /// bodyDirty and plainTextOverridden as they were, since both are cleared only after
        /// FinishInput.
        /// </summary>
        private void ParseBody(bool clearReferences)
        {
            if (clearReferences)
            {
                this.ClearReferences();
            }
            this.plainText.S(0);
            this.htmlText.S(0);
            this.inPreformatted = false;
            this.inStyle = false;
            this.baseHref = "";
            this.parser.ResetParser();
            this.parser.vW(this.pH());
            try
            {
                if (this.bodyText.Length > 0 || this.bodyStream != null)
                {
                    TextReader textReader;
                    if (this.bodyText.Length > 0)
                    {
                        textReader = new StringReader(this.bodyText);
                    }
                    else
                    {
                        textReader = ThreadWaiter2.bZ(this.bodyStream, TextEncoding.C());
                    }
                    char[] array = new char[4096];
                    int count;
                    while ((count = textReader.Read(array, 0, array.Length)) > 0)
                    {
                        if (this.useHtmlMode)
                        {
                            this.parser.AppendChars(array, 0, count);
                        }
                        else
                        {
                            this.htmlText.Jt(array, 0, count);
                        }
                    }
                }
                if (this.bodyFilePath.Length > 0)
                {
                    MessageStream fileStream = null;
                    try
                    {
                        // The file stream is closed in its own finally block, and any exception
                        // from that is ignored, so a close failure does not mask a read error.
                        fileStream = new WriteStream(new FileReadStream(this.bodyFilePath));
                        TextReader textReader = ThreadWaiter2.bZ(fileStream, TextEncoding.C());
                        char[] array2 = new char[4096];
                        int count2;
                        while ((count2 = textReader.Read(array2, 0, array2.Length)) > 0)
                        {
                            if (this.useHtmlMode)
                            {
                                this.parser.AppendChars(array2, 0, count2);
                            }
                            else
                            {
                                this.htmlText.Jt(array2, 0, count2);
                            }
                        }
                    }
                    finally
                    {
                        try
                        {
                            if (fileStream != null) fileStream.nR();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
            catch (System.IO.IOException)
            {
                throw new EngineException2(305, "Cannot read file.");
            }
            this.parser.FinishInput(false);
            this.bodyDirty = false;
            this.plainTextOverridden = false;
        }

        public BinaryBody GetImage(int index)
        {
            this.EnsureImage(index);
            return (BinaryBody)this.images[index];
        }

        /// <summary>
        /// Follows the same rules as EnsureAttachment. The index must be from 0 to Count - 1, or
        /// error 202 is raised, and an empty slot gets a new BinaryBody.
        /// </summary>
        internal void EnsureImage(int index)
        {
            if (index < 0 || !(index < images.Count))
            {
                throw new EngineException2(202, "Inavlid ImageIndex.");
            }
            if (this.images[index] == null)
            {
                this.images.M(new BinaryBody(), index);
            }
        }

        public DirEntryList2 GetImages()
        {
            return images;
        }

        public string GetPlainTextBody()
        {
            return this.htmlText.o();
        }

        /// <summary>
        /// Stores the text and reparses at once. This drops collected images and linked files, and
        /// any plain text set earlier through SetBodyText.
        /// </summary>
        public void SetBodyFromText(string text)
        {
            this.bodyText = text;
            this.bodyDirty = true;
            this.plainTextOverridden = false;
            this.ParseBody(true);
        }

        public string GetCurrentDirectory()
        {
            return this.currentDirectory;
        }

        /// <summary>
        /// An empty directory is stored as ".", so ResolvePath still has a base to combine with.
        /// </summary>
        public void SetCurrentDirectory(string directory)
        {
            if (directory.Equals(""))
            {
                directory = ".";
            }
            this.currentDirectory = directory;
        }

        /// <summary>
        /// Trims leading and trailing spaces. A rooted path is used as it is; any other path is
        /// combined with currentDirectory through FileLocator.
        /// </summary>
        private string ResolvePath(string path)
        {
            path = path.Trim();
            if (System.IO.Path.IsPathRooted(path))
            {
                return path;
            }
            return new FileLocator(this.currentDirectory, path).HT();
        }

        public string GetBodyFilePath()
        {
            return this.bodyFilePath;
        }

        /// <summary>
        /// Stores the body file path, reparses, and then sets currentDirectory to the part of the
        /// path up to and including the last FileLocator.d() separator. Relative resources then
        /// resolve beside the body file when BuildMessage runs. Setting the directory after the
        /// parse is enough, because references keep their unresolved paths. An empty path leaves
        /// currentDirectory unchanged.
        /// </summary>
        public void SetAuthUser(string path)
        {
            this.bodyFilePath = ByteArrayHelper.X(path);
            this.bodyDirty = true;
            this.plainTextOverridden = false;
            this.ParseBody(true);
            if (path.Length > 0)
            {
                this.SetCurrentDirectory(ByteArrayHelper.Dx(path, 0, path.LastIndexOf(FileLocator.d(), System.StringComparison.Ordinal) + 1));
            }
        }

        /// <summary>
        /// Derives a Content-ID from a path. Letters and digits are passed through as they are. Any
        /// other character is passed as its boxed int code, so "." contributes 46 and "/"
        /// contributes 47 instead of the character. The same path therefore yields the same ID each
        /// time.
        /// </summary>
        private string EncodeContentId(string path)
        {
            HeaderBuilder builder = new HeaderBuilder();
            for (int i = 0; i < path.Length; i++)
            {
                char ch = path[i];
                if (char.IsLetterOrDigit(ch))
                {
                    builder.vI(ch);
                }
                else
                {
                    builder.vI((object)(int)ch);
                }
            }
            return builder.o();
        }

        /// <summary>
        /// Searches the list in order for an exact, case-sensitive match on the stored file path,
        /// and returns -1 when there is none. AddDataUriImage uses it with a generated ID in place
        /// of a path.
        /// </summary>
        private int FindByPath(string path, DirEntryList2 list)
        {
            int index = 0;
            while (index < list.Count)
            {
                if (((AttachmentReference)list[index]).GetFilePath().Equals(path)) return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Returns the Content-ID for a resource and adds the resource when needed. The path is
        /// first passed through ByteArrayHelper.S(3, ...). An index of -1, or one past the end,
        /// means a search by path. A new entry gets an ID from EncodeContentId and a content type
        /// chosen from the extension after the first ".": .GIF, .JPG/.JPEG, .PNG and .BMP get their
        /// image types, anything else gets application/binary. An entry whose ID is null gets one
        /// generated and stored.
        /// </summary>
        private string GetOrAddContentId(int index, DirEntryList2 list, string path)
        {
            path = ByteArrayHelper.S(3, path);
            if (index == -1 || !(index < list.Count))
            {
                index = this.FindByPath(path, list);
            }
            if (index == -1)
            {
                string extension = path.IndexOf(".", System.StringComparison.Ordinal) >= 0 ? ByteArrayHelper.SJ(path, path.IndexOf(".", System.StringComparison.Ordinal)) : "";
                if (ByteArrayHelper.Sx(extension, ".GIF"))
                {
                    list.Add(new BinaryBody(path, this.EncodeContentId(path), "image/gif"));
                }
                else if (ByteArrayHelper.Sx(extension, ".JPG") || ByteArrayHelper.Sx(extension, ".JPEG"))
                {
                    list.Add(new BinaryBody(path, this.EncodeContentId(path), "image/jpeg"));
                }
                else if (ByteArrayHelper.Sx(extension, ".PNG"))
                {
                    list.Add(new BinaryBody(path, this.EncodeContentId(path), "image/png"));
                }
                else if (ByteArrayHelper.Sx(extension, ".BMP"))
                {
                    list.Add(new BinaryBody(path, this.EncodeContentId(path), "image/bmp"));
                }
                else
                {
                    list.Add(new BinaryBody(path, this.EncodeContentId(path), "application/binary"));
                }
                index = list.Count - 1;
            }
            string contentId = ((BinaryBody)list[index]).GetContentId();
            if (contentId == null) ((BinaryBody)list[index]).SetContentId(contentId = this.EncodeContentId(path));
            return contentId;
        }

        /// <summary>
        /// Accepts only the form data:&lt;media type&gt;;&lt;encoding&gt;,&lt;payload&gt; with
        /// encoding base64, and returns "" for anything else; WriteStartTag then reports that
        /// through OnError. The ID joins the encoded media type with the Sha1Hasher.j value of the
        /// decoded bytes. When an identical image comes up again, the existing entry's ID is
        /// returned. For "data:image/png;base64,..." the media type is "image/png" and the encoding
        /// is "base64".
        /// </summary>
        private string AddDataUriImage(string uri)
        {
            if (!uri.StartsWith("data:", System.StringComparison.Ordinal)) return ""; else
            {
                uri = ByteArrayHelper.SJ(uri, 5);
                int pos = uri.IndexOf(";", System.StringComparison.Ordinal);
                if (pos < 0) return ""; else
                {
                    string mediaType = ByteArrayHelper.Dx(uri, 0, pos);
                    uri = ByteArrayHelper.SJ(uri, pos + 1).Trim();
                    pos = uri.IndexOf(",", System.StringComparison.Ordinal);
                    if (pos < 0) return ""; else
                    {
                        string encoding = ByteArrayHelper.Dx(uri, 0, pos).Trim();
                        uri = ByteArrayHelper.SJ(uri, pos + 1).Trim();
                        if (!ByteArrayHelper.Sx(encoding, "base64")) return ""; else
                        {
                            byte[] data = ByteArrayHelper.S(uri);
                            string contentId = "data-" + this.EncodeContentId(mediaType) + "-sha1-" + ByteArrayHelper.PI(Sha1Hasher.j(data));
                            int existing = this.FindByPath(contentId, this.images);
                            if (existing >= 0) return ((BinaryBody)this.images[existing]).GetContentId(); else
                            {
                                this.images.Add(new BinaryBody(data, contentId, mediaType));
                                return contentId;
                            }
                        }
                    }
                }
            }
        }

        private string GetImageContentId(int index, string path)
        {
            return this.GetOrAddContentId(index, this.images, path);
        }

        private string GetLinkedFileContentId(int index, string path)
        {
            return this.GetOrAddContentId(index, this.linkedFiles, path);
        }

        private string GetLinkedFilePath(int index)
        {
            return ((AttachmentReference)this.linkedFiles[index]).GetFilePath();
        }

        private string GetLinkedFileContentType(int index)
        {
            return ((AttachmentReference)this.linkedFiles[index]).GetContentType();
        }

        public override string GetBodyText()
        {
            return this.plainText.o();
        }

        public override void SetBodyText(string text)
        {
            this.plainText.S(0);
            if (text != null) this.plainText.vI(text);
            this.plainTextOverridden = true;
        }

        public bool GetUseHtmlMode()
        {
            return this.useHtmlMode;
        }

        public void SetUseHtmlMode(bool value)
        {
            this.useHtmlMode = value;
        }

        /// <summary>
        /// Joins baseHref and a relative reference. When ByteArrayHelper.cP holds for the base, the
        /// relative is returned, and the reverse for the relative. A relative with a drive letter,
        /// such as "C:\x.gif", is returned as is. A leading "/" or "\" cuts the base after its
        /// first separator and drops that character. Otherwise "/" is added when the base has no
        /// trailing separator, so "images" and "a.gif" give "images/a.gif".
        /// </summary>
        private static string CombineUrl(string basePath, string relativePath)
        {
            if (ByteArrayHelper.cP(basePath)) return relativePath; else if (ByteArrayHelper.cP(relativePath)) return basePath; else if (relativePath.Length > 1 && relativePath[1] == ':')
            {
                return relativePath;
            }
            if (relativePath.StartsWith("/", System.StringComparison.Ordinal) || relativePath.StartsWith("\\", System.StringComparison.Ordinal))
            {
                int pos = basePath.IndexOf("/", System.StringComparison.Ordinal);
                if (pos < 0) pos = basePath.IndexOf("\\", System.StringComparison.Ordinal);
                if (pos >= 0)
                {
                    basePath = ByteArrayHelper.Dx(basePath, 0, pos + 1);
                }
                relativePath = ByteArrayHelper.SJ(relativePath, 1);
            }
            if (!basePath.EndsWith("/", System.StringComparison.Ordinal) && !basePath.EndsWith("\\", System.StringComparison.Ordinal)) basePath += "/";
            return basePath + relativePath;
        }

        /// <summary>
        /// These handlers forward to the event sink only when one was set; without a sink the
        /// events are dropped.
        /// </summary>
        public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra)
        {
            if (this.eventSink != null) this.eventSink.FireConnectionStatus(connectionEvent, statusCode, description);
        }

        public override void OnTrail(int direction, string message)
        {
            if (this.eventSink != null) this.eventSink.FirePITrail(direction, message);
        }

        public override void OnStartTransfer(int direction)
        {
            if (this.eventSink != null) this.eventSink.FireStartTransfer(direction);
        }

        /// <summary>
        /// The raw bytes are kept in transferBytes before the sink is called. The third argument
        /// comes from the lbj entry for the same direction.
        /// </summary>
        public override void OnTransfer(int direction, long bytesTransferred, byte[] text)
        {
            this.transferBytes = text;
            if (this.eventSink != null) this.eventSink.FireTransfer(direction, bytesTransferred, lbj[direction].P(bytesTransferred), text);
        }

        public override void OnEndTransfer(int direction)
        {
            if (this.eventSink != null) this.eventSink.FireEndTransfer(direction);
        }

        public override void OnError(int errorCode, string description)
        {
            if (this.eventSink != null) this.eventSink.FireError(errorCode, description);
        }

        /// <summary>
        /// Writes a run of text to both builders. htmlText keeps every whitespace character.
        /// Outside PRE, plainText collapses each run of tab, CR, LF or space to one space, and
        /// lastWasSpace starts from plainText's last character so runs that span calls also
        /// collapse. The entity markers become the literal character in plainText and the entity
        /// again in htmlText; the nbsp marker becomes a space in plainText and nothing in htmlText.
        /// For example, "a \r\n b" outside PRE gives "a b" in plainText.
        /// </summary>
        public void AppendText(string text)
        {
            bool lastWasSpace = false;
            if (this.plainText.Y() > 0)
            {
                char last = ByteArrayHelper.Sm(this.plainText, this.plainText.Y() - 1);
                if (last == ' ' || last == '\n')
                {
                    lastWasSpace = true;
                }
            }
            // With RemoveStyleContent on, text inside a Style element reaches neither builder.
            if (this.removeStyleContent && this.inStyle) return;
            string value = text;
            int i = 0;
            while (i < value.Length)
            {
                char ch = value[i];
                switch (ch)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        this.htmlText.vI(ch);
                        if (this.inPreformatted)
                        {
                            this.plainText.vI(ch);
                        }
                        else
                        {
                            if (lastWasSpace)
                            {
                                break;
                            }
                            this.plainText.vI(' ');
                        }
                        lastWasSpace = true;
                        break;
                    case '\u0001':
                        this.plainText.vI('<');
                        lastWasSpace = false;
                        this.htmlText.vI("&lt;");
                        break;
                    case '\u0002':
                        this.plainText.vI('>');
                        lastWasSpace = false;
                        this.htmlText.vI("&gt;");
                        break;
                    case '\u0003':
                        this.plainText.vI('&');
                        lastWasSpace = false;
                        this.htmlText.vI("&amp;");
                        break;
                    case '\u0004':
                        this.plainText.vI(' ');
                        lastWasSpace = true;
                        this.htmlText.vI("");
                        break;
                    case '\u0005':
                        this.plainText.vI('"');
                        lastWasSpace = false;
                        this.htmlText.vI("&quot;");
                        break;
                    default:
                        this.plainText.vI(ch);
                        lastWasSpace = false;
                        this.htmlText.vI(ch);
                        break;
                }
                i++;
            }
        }

        /// <summary>
        /// Script blocks and text blocks add nothing to either builder.
        /// </summary>
        public void OnScriptBlock(string text, string language)
        {
        }

        public void OnTextBlock(string text)
        {
        }

        /// <summary>
        /// plainText gets only a separating space, and only when it does not already end in a space
        /// or newline. htmlText gets the text itself.
        /// </summary>
        public void AppendSpacedText(string text)
        {
            if (this.plainText.Y() > 0)
            {
                char last = ByteArrayHelper.Sm(this.plainText, this.plainText.Y() - 1);
                if (last != ' ' && last != '\n') this.plainText.vI(' ');
            }
            this.htmlText.vI(text);
        }

        /// <summary>
        /// Maps the five entities lt, gt, amp, nbsp and quot to marker characters 1 to 5 in
        /// result[0]. AppendText and the attribute output can then tell a decoded entity from a
        /// literal character and escape it again for HTML. Any other name leaves result[0]
        /// untouched.
        /// </summary>
        public void ResolveEntity(string entity, string[] result)
        {
            if (ByteArrayHelper.Sx(entity, "lt"))
            {
                result[0] = "\u0001";
            }
            else if (ByteArrayHelper.Sx(entity, "gt"))
            {
                result[0] = "\u0002";
            }
            else if (ByteArrayHelper.Sx(entity, "amp"))
            {
                result[0] = "\u0003";
            }
            else if (ByteArrayHelper.Sx(entity, "nbsp"))
            {
                result[0] = "\u0004";
            }
            else if (ByteArrayHelper.Sx(entity, "quot"))
            {
                result[0] = "\u0005";
            }
        }

        /// <summary>
        /// Writes a start tag back into htmlText and updates the plain-text layout. PRE and Style
        /// set the mode flags. Local IMG SRC, LINK HREF and BODY BACKGROUND values become cid:
        /// references that register the resource. BASE HREF is recorded for later values. Other
        /// values are copied with the entity markers turned back into entities. An attribute with
        /// an empty value is written as a bare name.
        /// </summary>
        public void WriteStartTag(string namespaceUri, string prefix, string tagName, bool isEmpty)
        {
            this.htmlText.vI("<").vI(tagName);
            bool isImg = ByteArrayHelper.Sx(tagName, "IMG");
            bool isLink = ByteArrayHelper.Sx(tagName, "LINK");
            bool isBody = ByteArrayHelper.Sx(tagName, "BODY");
            bool isBase = ByteArrayHelper.Sx(tagName, "BASE");
            if (ByteArrayHelper.Sx(tagName, "PRE")) this.inPreformatted = true;
            if (ByteArrayHelper.Sx(tagName, "Style")) this.inStyle = true;
            for (int i = 0; i < this.parser.attributeList.Count; i++)
            {
                XmlAttribute attribute = (XmlAttribute)this.parser.attributeList[i];
                string name = attribute.GetName();
                string value = attribute.GetValue();
                if (value.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("file:///", System.StringComparison.Ordinal))
                {
                    value = ByteArrayHelper.SJ(value, 8);
                }
                this.htmlText.vI(" " + name);
                if (value.Length > 0)
                {
                    // A value counts as remote when it contains ://, or when it is not a data: URI
                    // and the current BASE HREF contains ://. Remote values are copied instead of
                    // being turned into cid: references.
                    bool isRemote = value.IndexOf("://", System.StringComparison.Ordinal) >= 0;
                    if (!isRemote && !ByteArrayHelper.cP(this.baseHref) && !value.StartsWith("data:", System.StringComparison.Ordinal)) isRemote = this.baseHref.IndexOf("://", System.StringComparison.Ordinal) >= 0;
                    // Single quotes wrap the value when it has a double quote after its first
                    // character, which keeps the quoting balanced.
                    char quote = value.IndexOf("\"", System.StringComparison.Ordinal) > 0 ? '\'' : '"';
                    this.htmlText.vI("=" + quote);
                    if (isImg && !isRemote && ByteArrayHelper.Sx(name, "SRC"))
                    {
                        if (value.StartsWith("data:", System.StringComparison.Ordinal))
                        {
                            if (this.convertImgDataToCid)
                            {
                                string contentId = this.AddDataUriImage(value);
                                // A failed conversion is reported through OnError with code 0, and
                                // the attribute is left with an empty quoted value.
                                if (ByteArrayHelper.cP(contentId)) this.OnError(0, new StringBuilder().Append("Failed to convert IMG data to CID: ").Append(value).ToString()); else this.htmlText.vI("cid:" + contentId);
                            }
                            else
                            {
                                this.htmlText.vI(value);
                            }
                        }
                        else
                        {
                            this.htmlText.vI("cid:" + this.GetImageContentId(-1, CombineUrl(this.baseHref, value)));
                        }
                    }
                    else if (isLink && !isRemote && ByteArrayHelper.Sx(name, "HREF") && value[0] != '/')
                    {
                        // LINK HREF values that start with "/" skip this branch and are copied
                        // unchanged.
                        this.htmlText.vI("cid:" + this.GetLinkedFileContentId(-1, CombineUrl(this.baseHref, value)));
                    }
                    else if (isBody && !isRemote && ByteArrayHelper.Sx(name, "BACKGROUND"))
                    {
                        if (this.IsImageFile(value))
                        {
                            this.htmlText.vI("cid:" + this.GetImageContentId(-1, CombineUrl(this.baseHref, value)));
                        }
                        else
                        {
                            this.htmlText.vI("cid:" + this.GetLinkedFileContentId(-1, CombineUrl(this.baseHref, value)));
                        }
                    }
                    else if (isBase && ByteArrayHelper.Sx(name, "HREF"))
                    {
                        // BASE HREF affects only attributes parsed after it, because baseHref is
                        // read at each attribute.
                        this.baseHref = value;
                        this.htmlText.vI(value);
                    }
                    else
                    {
                        char[] array = value.ToCharArray();
                        int pos = 0;
                        while (pos < array.Length)
                        {
                            switch (array[pos])
                            {
                                case '\u0001':
                                    this.htmlText.vI("&lt;");
                                    break;
                                case '\u0002':
                                    this.htmlText.vI("&gt;");
                                    break;
                                case '\u0003':
                                    this.htmlText.vI("&amp;");
                                    break;
                                case '\u0004':
                                    this.htmlText.vI("");
                                    break;
                                case '\u0005':
                                    this.htmlText.vI("&quot;");
                                    break;
                                default:
                                    this.htmlText.vI(array[pos]);
                                    break;
                            }
                            pos++;
                        }
                    }
                    this.htmlText.vI(quote);
                }
            }
            this.htmlText.vI(">");
            // Sets the plain-text layout. P starts a paragraph with two CRLF pairs, and the listed
            // block tags start with one CRLF. Table cells and list items get two spaces of indent,
            // so LI, DT and DD get both a CRLF and the indent.
            if (ByteArrayHelper.Sx(tagName, "P"))
            {
                this.plainText.vI("\r\n\r\n");
            }
            else if (ByteArrayHelper.Sx(tagName, "BR") || ByteArrayHelper.Sx(tagName, "LI") || ByteArrayHelper.Sx(tagName, "DT") || ByteArrayHelper.Sx(tagName, "DD") || ByteArrayHelper.Sx(tagName, "UL") || ByteArrayHelper.Sx(tagName, "H1") || ByteArrayHelper.Sx(tagName, "H2") || ByteArrayHelper.Sx(tagName, "H3") || ByteArrayHelper.Sx(tagName, "H4") || ByteArrayHelper.Sx(tagName, "H5") || ByteArrayHelper.Sx(tagName, "H6") || ByteArrayHelper.Sx(tagName, "H7") || ByteArrayHelper.Sx(tagName, "H8") || ByteArrayHelper.Sx(tagName, "H9") || ByteArrayHelper.Sx(tagName, "DIV") || ByteArrayHelper.Sx(tagName, "OL") || ByteArrayHelper.Sx(tagName, "TR"))
            {
                this.plainText.vI("\r\n");
            }
            if (ByteArrayHelper.Sx(tagName, "TD") || ByteArrayHelper.Sx(tagName, "TH") || ByteArrayHelper.Sx(tagName, "LI") || ByteArrayHelper.Sx(tagName, "DT") || ByteArrayHelper.Sx(tagName, "DD"))
            {
                this.plainText.vI("  ");
            }
        }

        /// <summary>
        /// End tags only update the PRE and Style flags and htmlText; plainText gets nothing. A
        /// self-closed tag (isEmpty) gets no closing tag.
        /// </summary>
        public void WriteEndTag(string namespaceUri, string prefix, string tagName, bool isEmpty)
        {
            if (ByteArrayHelper.Sx(tagName, "PRE"))
            {
                this.inPreformatted = false;
            }
            if (ByteArrayHelper.Sx(tagName, "Style"))
            {
                this.inStyle = false;
            }
            if (!isEmpty)
            {
                this.htmlText.vI("</" + tagName + ">");
            }
        }

        public void WriteProcessingInstruction(string text)
        {
            this.htmlText.vI("<?" + text + ">");
        }

        public void WriteComment(string text)
        {
            this.htmlText.vI("<!--" + text + "-->");
        }

        /// <summary>
        /// A condition starting with "if" in any case, or equal to endif, is written in the
        /// &lt;![...]&gt; form. Any other condition is written with its content in brackets, in the
        /// shape of a CDATA section.
        /// </summary>
        public void WriteConditionalComment(string condition, string content)
        {
            if (condition.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("if", System.StringComparison.Ordinal) || ByteArrayHelper.Sx(condition, "endif"))
            {
                this.htmlText.vI("<![" + condition + "]>");
            }
            else
            {
                this.htmlText.vI("<![ " + condition + " [" + content + "]]>");
            }
        }

        public void WriteDeclaration(string text)
        {
            this.htmlText.vI("<!" + text + ">");
        }

        /// <summary>
        /// Lowercases and trims the path, then checks for .jpg, .jpeg, .bmp, .png or .gif. The
        /// result decides whether a BODY BACKGROUND becomes an image or a linked file.
        /// </summary>
        private bool IsImageFile(string path)
        {
            path = path.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
            if (path.EndsWith(".jpg", System.StringComparison.Ordinal) || path.EndsWith(".bmp", System.StringComparison.Ordinal) || path.EndsWith(".png", System.StringComparison.Ordinal) || path.EndsWith(".gif", System.StringComparison.Ordinal) || path.EndsWith(".jpeg", System.StringComparison.Ordinal))
            {
                return true;
            }
            return false;
        }
    }
}
