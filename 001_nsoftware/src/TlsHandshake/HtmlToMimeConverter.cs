/*
 * Turns HTML from a string, a stream or a file into a MIME message. A DocumentLoader parser is fed
 * the source and calls back into the handler methods of this object, which fill two parallel
 * buffers: htmlBuffer with a plain-text rendering and textBuffer with re-serialized HTML in which
 * local image, link and background references become cid: values registered in the images and
 * htmlResources lists. SendMessageAsync runs action 1, which re-parses when a source setter marked
 * the input changed and then calls BuildMimeAsync. That method assembles a text/HTML alternative
 * followed by images, attachments and resources, writing either to a temp file or to memory, and
 * replaces the body with the result. Options arrive through ProcessOptionAsync, and transfer
 * events go to the owner when it implements IBrowserTransferEvents.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
    /// <summary> Converts HTML content, together with its images and linked resources, into a MIME message.
    /// </summary>
    internal class HtmlToMimeConverter : ActionRunner, IRemoteCommands
    {

        #region Private Constants

        /// <summary>
        /// Control characters that ExecuteCommand returns for the five recognized entity names, so
        /// decoded entities stay distinct from literal text until RemoveFile or OpenFile turns each
        /// back into a plain character for the text rendering or an entity for the HTML; these
        /// control characters in the source itself are handled the same way.
        /// </summary>
        private const char LessThanMarker = (char)0x0001;		// stands for <
        private const char GreaterThanMarker = (char)0x0002;		// stands for >
        private const char AmpersandMarker = (char)0x0003;		// stands for &
        private const char NbspMarker = (char)0x0004;		// stands for &nbsp; (space)
        private const char QuoteMarker = (char)0x0005;		// stands for &quot;

        #endregion Private Constants

        #region Private Fields

        /// <summary>
        /// 0 while idle and 1 while RunActionAsync is building; GetState returns it, and
        /// RunActionAsync refuses to start a new action unless it is 0.
        /// </summary>
        private int CurrentAction;
        /// <summary>
        /// When true, BuildMimeAsync writes the MIME output to a LocalFile created from
        /// tempFilePath and points the local path at it, instead of appending the output to the
        /// body.
        /// </summary>
        private bool useTempFile;
        private bool overrideFilename;
        /// <summary>
        /// When true, ParseHtmlAsync passes the characters it reads to the parser rather than
        /// appending them to textBuffer; ParseHtmlDirectAsync turns it on for a single parse only.
        /// </summary>
        private bool writeDirect;
        /// <summary>
        /// Set between PRE start and end tags; while it is set, RemoveFile copies whitespace into
        /// the plain text unchanged instead of collapsing each run to one space.
        /// </summary>
        private bool inPreformatted;
        /// <summary>
        /// Set between Style start and end tags; together with removeStyleContent it makes
        /// RemoveFile drop text that sits inside a style element.
        /// </summary>
        private bool inStyle;
        /// <summary>
        /// Set when BuildMimeAsync completes; RunActionAsync skips the build while it is set and
        /// clears it at the end of every run.
        /// </summary>
        private bool isDone;
        /// <summary>
        /// When true and the parse produced HTML but no plain text, BuildMimeAsync uses the HTML
        /// alone instead of wrapping it in a multipart/alternative.
        /// </summary>
        private bool skipEmptyPlaintextPart;
        /// <summary>
        /// When true, a data: URI in an IMG SRC is decoded into an images entry and the HTML refers
        /// to it by cid: instead of carrying the data inline.
        /// </summary>
        private bool convertImgDataToCid;
        private bool removeStyleContent;		// if true, will not process completed Style Tags

        /// <summary>
        /// Created for each build when useTempFile is set; RunActionAsync deletes it and sets it
        /// back to null after every run.
        /// </summary>
        protected internal LocalFile tempFile;
        /// <summary>
        /// Plain-text rendering of the parsed HTML, with entities resolved, whitespace collapsed
        /// outside PRE and line breaks added for block tags; GetBodyString returns it and the
        /// text/plain part is built from it.
        /// </summary>
        private TextBuilder htmlBuffer;
        /// <summary>
        /// Re-serialized HTML with local references rewritten to cid: values; the text/html part is
        /// built from it and GetHtmlText returns it.
        /// </summary>
        private TextBuilder textBuffer;
        /// <summary>
        /// Set by SetHtmlText and SetHtmlFile; PrepareMessageAsync parses only while it is set, and
        /// ParseHtmlAsync clears it.
        /// </summary>
        private bool needsConversion;
        /// <summary>
        /// Set by SetBodyString once the caller replaces the plain text; PrepareMessageAsync then
        /// puts that text back after re-parsing instead of keeping the generated one.
        /// </summary>
        private bool isHtmlReset;
        /// <summary>
        /// Stream handed to LoadHtmlStreamAsync; ParseHtmlAsync reads it only when sourceHtml is
        /// empty.
        /// </summary>
        private StreamAdapter sourceStream;
        private DocumentLoader parser;
        /// <summary>
        /// Taken from a BASE HREF during parsing and combined with later relative references;
        /// cleared at the start of every parse.
        /// </summary>
        private string baseUrl = "";
        /// <summary>
        /// Tag names from the ExcludeTags option, split on commas.
        /// </summary>
        private string[] excludeTags = new string[0];
        /// <summary>
        /// Name of the excluded tag that is currently open; while it is non-empty, RemoveFile
        /// discards text. Only one name is held at a time.
        /// </summary>
        private string excludedTagName = "";
        private IBrowserTransferEvents eventSink;		// receives the events passed on by this object
        /// <summary>
        /// Inline image entries: GetLabel gives the path, GetSource the content id, GetContent the
        /// content type, and entries decoded from data URIs also carry their bytes through
        /// GetBytes.
        /// </summary>
        private ObjectList images = new ObjectList();
        /// <summary>
        /// Non-image linked resources, from LINK HREF and from a BODY BACKGROUND without an image
        /// extension; they are attached as files after the attachments.
        /// </summary>
        private ObjectList htmlResources = new ObjectList();
        private ObjectList attachments = new ObjectList();
        /// <summary>
        /// Holds GetRootCharset from the last build that wrote a MIME structure to output;
        /// GetBodyText appends it, and BuildMimeAsync parses that combination as headers.
        /// </summary>
        private string plainMessageHeader = "";
        /// <summary>
        /// Folder against which relative image and resource paths are resolved; SetCurrentDirectory
        /// turns an empty value into ".".
        /// </summary>
        private string currentDirectory = "";
        private string sourceFilePath = "";
        private string sourceHtml = "";
        private string tempFilePath = "";
        /// <summary>
        /// Encoding kind given to the text and HTML parts; starts at 1 and can be changed with the
        /// MessageTextEncoding option.
        /// </summary>
        private int messageTextEncoding = 1;
        /// <summary>
        /// When non-empty, replaces the root content type chosen for a multipart message.
        /// </summary>
        private string outerMimeContentType = "";

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Keeps the owner as the event sink when it implements IBrowserTransferEvents, then resets
        /// all state.
        /// </summary>
        public HtmlToMimeConverter(object owner, object context) : base(owner, context)
        {
            if (owner is IBrowserTransferEvents)
                eventSink = (IBrowserTransferEvents)owner;

            // Constructors cannot await, so the asynchronous initialization is waited on
            // synchronously here.
            SyncExtensions.WaitSync(InitializeAsync());
        }
        /// <summary>
        /// Puts every field back to its default and creates fresh buffers, lists and parser;
        /// ConnectAsync calls it as well, so it also serves as a full reset between messages.
        /// </summary>
        private async Task InitializeAsync()
        {
            SetTimeout8(60);

            CurrentAction = 0;
            useTempFile = false;
            overrideFilename = false;
            writeDirect = false;
            inPreformatted = false;
            inStyle = false;
            isDone = false;
            skipEmptyPlaintextPart = false;
            baseUrl = "";

            images = new ObjectList();
            htmlResources = new ObjectList();
            attachments = new ObjectList();
            tempFile = null;
            htmlBuffer = null;
            textBuffer = null;
            plainMessageHeader = "";
            currentDirectory = "";
            sourceFilePath = "";
            sourceHtml = "";
            tempFilePath = "";
            messageTextEncoding = 1;
            removeStyleContent = false;        // default is to leave Style Tag content
            excludeTags = new string[0];
            excludedTagName = "";
            outerMimeContentType = "";

            sourceStream = null;
            parser = null;
            needsConversion = false;
            isHtmlReset = false;

            htmlBuffer = new TextBuilder();
            textBuffer = new TextBuilder();
            // The parser receives this object, so its callbacks land in the handler methods
            // further down.
            parser = new DocumentLoader(this, _pMe);
            // Passes the HTMLComments and ValidateLessThanSign settings to the new parser before
            // any source is fed to it.
            await parser._YZf("HTMLComments=true").ConfigureAwait(false);
            await parser._YZf("ValidateLessThanSign=false").ConfigureAwait(false);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Disposes the parser, if one exists, before passing the value on to the base class.
        /// </summary>
        public override void OnGuiAvailable(bool value)
        {
            if (parser != null)
                parser.Dispose();
            base.OnGuiAvailable(value);
        }

        /// <summary>
        /// Re-checks whether the new owner can receive transfer events, replacing the sink only
        /// when it can.
        /// </summary>
        public override void SetOwner(object owner)
        {
            if (owner is IBrowserTransferEvents)
                eventSink = (IBrowserTransferEvents)owner;
            base.SetOwner(owner);
        }

        /// <summary>
        /// Makes no connection; it only resets this object through InitializeAsync.
        /// </summary>
        public override async Task ConnectAsync()
        {
            await InitializeAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Action 1 parses any pending source and builds the MIME message.
        /// </summary>
        public override async Task SendMessageAsync()
        {
            await RunActionAsync(1).ConfigureAwait(false);
        }
        /// <summary>
        /// Action 0 goes to InterruptInternalAsync without touching CurrentAction.
        /// </summary>
        public override async Task InterruptAsync()
        {
            await RunActionAsync(0).ConfigureAwait(false);
        }
        public override int GetState()
        {
            return CurrentAction;
        }

        /// <summary>
        /// Appends the root header text kept by the last build, so callers see headers that match
        /// the MIME body now stored in the base body.
        /// </summary>
        public override string GetBodyText()
        {
            return base.GetBodyText() + plainMessageHeader;
        }

        #endregion Public Methods

        #region CxPMProps Handling

        public string GetTempFilePath()
        {
            return tempFilePath;
        }

        public void SetTempFilePath(string value)
        {
            tempFilePath = StringUtil._qkC(value);
        }

        public string GetOuterMimeContentType()
        {
            return outerMimeContentType;
        }

        public void SetOuterMimeContentType(string value)
        {
            outerMimeContentType = value;
        }

        public bool GetUseTempFile()
        {
            return useTempFile;
        }

        public void SetUseTempFile(bool value)
        {
            useTempFile = value;
        }

        #endregion CxPMProps Handling
        #region CxOpts Handling

        public void SetMessageTextEncoding(int value)
        {
            messageTextEncoding = value;
        }

        #endregion CxOpts Handling
        #region CxProtected Methods

        /// <summary>
        /// Virtual hook that BuildMimeAsync and RunActionAsync consult, so a derived class can
        /// change the choice without changing useTempFile.
        /// </summary>
        protected internal virtual bool IsUsingTempFile()
        {
            return useTempFile;
        }

        /// <summary> Builds the MIME representation of the current message.
        /// </summary>
        /// <remarks>
        /// The body of the message is replaced by its MIME representation.
        /// An exception will be thrown if there is a problem creating a temporary file.
        /// </remarks>
        protected internal async Task BuildMimeAsync()
        {
            // Target for the assembled MIME data: a file stream over the temp file, or an
            // in-memory ResettableStream whose bytes are appended to the body afterwards. The
            // finally block closes it in both cases.
            StreamAdapter output = null;
            try
            {
                if (IsUsingTempFile())
                {
                    // Only the stream wrapper creation below is mapped to error 306; any failure
                    // from this call reaches the caller unchanged.
                    tempFile = LocalFile._vPf(tempFilePath);
                    try
                    {
                        output = StreamAdapter.Wrap(new ForwardingStream(StreamAdapter.GetStream(new FileWriteAdapter(tempFile))));
                    }
                    catch (IOException)
                    {
                        throw new MailException(306, "Error creating temporary file.");
                    }
                }
                else
                {
                    output = new ResettableStream();
                }

                MimeMessage alternative = null;	// holds the plaintext and html parts
                MimeMessage message = new MimeMessage(null, _pMe);

                // One slot for the body (plain text, HTML or their alternative) plus one per
                // image, attachment and resource. Example: 2 images, 1 attachment and no resources
                // give 4 parts.
                int partCount = 1 + images.Count + attachments.Count + htmlResources.Count;
                // No extra parts and no HTML produced: the plain text alone becomes the body, with
                // no MIME structure at all.
                if (partCount == 1 && textBuffer.Length == 0)
                {
                    SetBaseBodyString(htmlBuffer.ToText());
                    SetEncodedBodyText(GetBodyText());
                }
                else if (skipEmptyPlaintextPart && partCount == 1 && textBuffer.Length > 0 && htmlBuffer.Length == 0)
                {
                    // Only HTML produced, no extra parts, and skipping the empty plain part is
                    // enabled: the HTML alone becomes the body.
                    SetBaseBodyString(textBuffer.ToText());
                    SetEncodedBodyText(GetBodyText());
                }
                else
                {
                    await message._YZf("MaxParts=" + partCount.ToString() + "3").ConfigureAwait(false);

                    // Starts from an empty part list and adds exactly partCount empty parts, so
                    // every index the code below writes to already exists.
                    message.GetParts().Clear();

                    for (int index = 0; index < partCount; index++)
                        message.GetParts().Add(new MimePart());

                    // HTML was produced, so a two-part multipart/alternative is built: text/plain
                    // from htmlBuffer at index 0 and text/html from textBuffer at index 1, both
                    // with messageTextEncoding.
                    if (textBuffer.Length > 0)
                    {
                        alternative = new MimeMessage(null, _pMe);

                        alternative.GetParts().Add(new MimePart());	// plaintext version
                        alternative.GetParts().Add(new MimePart());	// html version
                        alternative._L6b(_N9E());
                        alternative.SetRootContentType("multipart/alternative");
                        alternative.SetPartBodyBytes(0, _IqG._ysG(htmlBuffer.ToText()));
                        alternative.SetPartContentType(0, "text/plain");
                        alternative.SetPartEncodingKind(0, messageTextEncoding);

                        alternative.SetPartBodyBytes(1, _IqG._ysG(textBuffer.ToText()));
                        alternative.SetPartEncodingKind(1, messageTextEncoding);
                        alternative.SetPartContentType(1, "text/html");

                        // When _IqG._dEF() returns a non-empty charset, both alternative parts
                        // receive it as a charset= string through SetPartContentId.
                        string charset = _IqG._dEF();
                        if (charset.Length > 0)
                        {
                            alternative.SetPartContentId(0, "charset=\"" + charset + "\"");
                            alternative.SetPartContentId(1, "charset=\"" + charset + "\"");
                        }

                        // With other parts present, the text content goes into part 0 of the outer
                        // message; without them, the alternative is the whole message.
                        if (partCount > 1)
                        {
                            // The plain text is empty here, so the HTML goes into part 0 directly
                            // as text/html, without the alternative wrapper.
                            if (skipEmptyPlaintextPart && htmlBuffer.Length == 0 && textBuffer.Length > 0)
                            {
                                if (_IqG._dEF().Length != 0)
                                    message.SetPartContentId(0, "charset=\"" + _IqG._dEF() + "\"");
                                message.SetPartBodyBytes(0, textBuffer == null ? LicenseChecker.Empty : _IqG._ysG(textBuffer.ToText()));
                                message.SetPartContentType(0, "text/html");
                                message.SetPartEncodingKind(0, messageTextEncoding);
                            }
                            else
                            {
                                // The alternative is serialized to memory and its body copied into
                                // part 0 with encoding kind 4 and the alternative's root charset
                                // value, which nests it inside the outer message.
                                await alternative.SaveMemoryAsync().ConfigureAwait(false);
                                message.SetPartBodyBytes(0, alternative.GetRootBody());
                                message.SetPartEncodingKind(0, 4);
                                message.SetPartCharset(0, alternative.GetRootCharset());
                            }
                        }
                        else
                        {
                            // Alone, the alternative is written straight to output; its root
                            // header text is kept for GetBodyText, and the body becomes the MIME
                            // preamble.
                            await alternative.SetPendingStreamAsync(output).ConfigureAwait(false);
                            plainMessageHeader = alternative.GetRootCharset();
                            SetBaseBodyString("\r\nThis is a message encoded in MIME format.\r\n\r\n");
                            if (IsUsingTempFile())
                                SetLocalPath(tempFile._Maf());
                        }
                    }
                    else if (partCount > 1)
                    {
                        // No HTML but other parts present: the plain text becomes part 0 with type
                        // text/plain and the configured charset and encoding.
                        if (_IqG._dEF().Length != 0)
                            message.SetPartContentId(0, "charset=\"" + _IqG._dEF() + "\"");
                        message.SetPartBodyBytes(0, htmlBuffer == null ? LicenseChecker.Empty : _IqG._ysG(htmlBuffer.ToText()));
                        message.SetPartContentType(0, "text/plain");
                        message.SetPartEncodingKind(0, messageTextEncoding);
                    }
                    else
                    {
                        SetBaseBodyString(htmlBuffer.ToText());
                    }

                    // Root type: outerMimeContentType when it is set, otherwise multipart/related
                    // when there are inline images, otherwise multipart/mixed.
                    if (partCount > 1)
                    {
                        if (outerMimeContentType.Length > 0)
                            message.SetRootContentType(outerMimeContentType);
                        else if (images.Count > 0)
                            message.SetRootContentType("multipart/related");
                        else
                            message.SetRootContentType("multipart/mixed");

                        // Parts after index 0 are filled in a fixed order of images, attachments,
                        // then resources, with partIndex as the next free slot. Example: with 2
                        // images and 1 attachment, the images take 1 and 2 and the attachment
                        // takes 3.
                        int partIndex = 1;
                        for (int imageIndex = 0; imageIndex < images.Count; imageIndex++)
                        {
                            string imagePath = GetImage(imageIndex).GetLabel();
                            imagePath = ResolvePath(imagePath);

                            byte[] imageData = GetImage(imageIndex).GetBytes();

                            // Entries decoded from data URIs carry their bytes and are embedded
                            // directly, falling back to image/bmp when no type is set; any other
                            // image must exist as a file at the resolved path and is added by file
                            // name.
                            if (imageData != null && (imageData.Length != 0))
                            {
                                message.SetPartBodyBytes(partIndex, ((BinaryValue)images[imageIndex]).GetBytes());
                                string imageType = GetImage(imageIndex).GetContent();
                                message.SetPartContentType(partIndex, StringUtil._Hch(imageType) ? "image/bmp" : imageType);
                            }
                            else
                            {
                                EnsureFileExists(imagePath);
                                message.SetPartFileName(partIndex, imagePath);
                            }

                            // The id from registration is set as the part's header text in angle
                            // brackets, matching the cid: value written into the HTML, and the
                            // part is marked inline.
                            string contentId = GetImage(imageIndex).GetSource();
                            message.SetPartHeadersText(partIndex, "<" + contentId + ">");
                            message.SetPartContentDisposition(partIndex, "inline");
                            partIndex++;
                        }

                        for (int i = 0; i < GetAttachmentCount(); i++)
                        {
                            ObjectList parts = message.GetParts();
                            Attachment attachment = (Attachment)attachments[i];

                            // With the OverrideFilename option on, each attachment gets
                            // _YEG(_JEE()) applied before it goes into the message.
                            if (overrideFilename)
                            {
                                attachment._YEG(attachment._JEE());
                            }

                            // The attachment object itself replaces the empty placeholder part at
                            // partIndex.
                            parts._Vig(attachment, partIndex);
                            partIndex++;
                        }

                        for (int i = 0; i < htmlResources.Count; i++)
                        {
                            // Re-registering by index returns the existing content id of the
                            // entry; the path is then resolved against currentDirectory and must
                            // exist as a file.
                            string resourcePath = GetResourcePath(i);
                            string resourceId = RegisterHtmlResource(i, resourcePath);
                            resourcePath = ResolvePath(resourcePath);
                            EnsureFileExists(resourcePath);
                            message.SetPartFileName(partIndex, resourcePath);
                            message.SetPartHeadersText(partIndex, "<" + resourceId + ">");
                            message.SetPartEncodingKind(partIndex, 2);
                            string extension = "";
                            // The extension runs from the last dot and is compared
                            // case-sensitively, so "site.css" gets encoding kind 1 and text/css,
                            // while "SITE.CSS" falls to kind 2 and the stored type.
                            if (resourcePath.LastIndexOf(".") >= 0)
                                extension = StringUtil._05G(resourcePath, resourcePath.LastIndexOf("."));
                            if (extension.Equals(".css"))
                            {
                                message.SetPartEncodingKind(partIndex, 1);
                                message.SetPartContentType(partIndex, "text/css");
                            }
                            else
                            {
                                message.SetPartEncodingKind(partIndex, 2);
                                message.SetPartContentType(partIndex, GetResourceContentType(i));
                            }
                            partIndex++;
                        }

                        // The whole message is written to output and its root header text kept for
                        // GetBodyText; the body becomes the preamble, and with a temp file the
                        // local path points at that file.
                        await message.SetPendingStreamAsync(output).ConfigureAwait(false);
                        plainMessageHeader = message.GetRootCharset();

                        SetBaseBodyString("\r\nThis is a message encoded in MIME format.\r\n\r\n");

                        if (IsUsingTempFile())
                            SetLocalPath(tempFile._Maf());
                    }
                }

                // In memory the output bytes are appended to the body; when the headers parsed
                // from GetBodyText declare base64 transfer encoding, the preamble first goes
                // through StringUtil._SE and _NrF.
                if (!IsUsingTempFile())
                {
                    ObjectList headers = new ObjectList();
                    string body = GetBaseBodyString();

                    HeaderBlock.ParseInto(headers, GetBodyText());
                    Directive encoding = HeaderBlock.FindField(headers, "Content-Transfer-Encoding");
                    if (encoding != null && encoding.GetValue().Equals("base64"))
                        body = StringUtil._NrF(StringUtil._SE(body));

                    SetBaseBodyString(body + StringUtil._FXI(((ResettableStream)output).GetData()));
                }

                isDone = true;
            }
            finally
            {
                // A failure while closing is ignored, so it cannot hide an exception already
                // thrown from the try block.
                if (output != null)
                {
                    try
                    {
                        output.Close();
                    }
                    catch (IOException)
                    {
                        // ignore
                    }
                }
            }
        }

        /// <summary>
        /// Re-parses only when a source setter marked the input changed. If the plain text was
        /// replaced through SetBodyString since then, that text is saved and restored, because
        /// ParseHtmlAsync clears htmlBuffer.
        /// </summary>
        protected internal async Task PrepareMessageAsync()
        {
            if (!needsConversion)
                return;

            string savedText = "";
            bool keepText = isHtmlReset;
            if (keepText)
                savedText = htmlBuffer.ToText();

            await ParseHtmlAsync(false).ConfigureAwait(false);

            if (keepText)
            {
                htmlBuffer.SetLength(0);
                htmlBuffer.AppendString(savedText);
            }
        }

        /// <summary>
        /// Action 0 interrupts and action 1 builds; any other value does nothing. For action 1,
        /// cleanup always runs: isDone is cleared, the temp file is deleted, CurrentAction returns
        /// to 0, and a build error is rethrown only after that.
        /// </summary>
        private async Task RunActionAsync(int action)
        {
            if (action == 0)
            {
                await InterruptInternalAsync().ConfigureAwait(false);
                return;
            }

            if (action != 1)
                return;

            // Parsing happens before the busy check and before the session reset below.
            await PrepareMessageAsync().ConfigureAwait(false);

            lock (_pMe)
            {
                // Checking and setting CurrentAction under the _pMe lock means only one of two
                // concurrent calls can pass into the build.
                if (CurrentAction != 0)
                    throw new MailException(166, "Busy performing current action.");
                ResetSession();
                CurrentAction = action;
            }

            // The error is held rather than thrown, so the temp file removal and state reset below
            // happen on failure too.
            Exception error = null;
            try
            {
                if (!isDone)
                    await BuildMimeAsync().ConfigureAwait(false);
                await DelayAsync4(3).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                error = ex;
            }

            isDone = false;
            if (tempFile != null)
            {
                try
                {
                    tempFile._lmG();
                }
                catch (Exception)
                {
                    // A failed delete is reported through _waf as error 304 and is not thrown; the
                    // reference is dropped either way.
                    await _waf(new MailException(304, "Could not delete temporary file \"" + tempFile._iZI() + "\".")).ConfigureAwait(false);
                }
                tempFile = null;
            }

            // Returns to the idle state under the same lock that guarded the busy check.
            lock (_pMe)
            {
                CurrentAction = 0;
                OnStarting();
                _Fce();
            }

            // ExceptionDispatchInfo rethrows the original exception with its original stack trace.
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Removes all attachments and clears the message fields.
        /// </summary>
        protected internal override void ClearFields()
        {

            if (null != attachments)
            {
                attachments.Clear();
            }

            base.ClearFields();

            plainMessageHeader = "";		// this MIME Body
        }

        /// <summary>
        /// Retrieves or sets the value of the selected config setting.
        /// </summary>
        /// <param name="entry">The config setting to retrieve or set.</param>
        /// <returns>The value of the requested config setting.</returns>
        protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry)
        {
            // Each known key reads the option when IsFlag is true and writes it otherwise; writes
            // return "". Boolean reads use bool.ToString, giving "True" or "False". HTMLComments
            // always goes to the parser, and unknown keys go to the base class.
            if (entry.KeyEquals("CurrentDirectory"))
            {
                if (entry.IsFlag())
                    return GetCurrentDirectory();
                else
                    SetCurrentDirectory(entry.GetValue());
            }
            else if (entry.KeyEquals("TempFilePath"))
            {
                if (entry.IsFlag())
                    return GetTempFilePath();
                else
                    SetTempFilePath(entry.GetValue());
            }
            else if (entry.KeyEquals("OuterMimeContentType"))
            {
                if (entry.IsFlag())
                    return GetOuterMimeContentType();
                else
                    SetOuterMimeContentType(entry.GetValue());
            }
            else if (entry.KeyEquals("OverrideFilename"))
            {
                if (entry.IsFlag())
                    return GetOverrideFilename().ToString();
                else
                    SetOverrideFilename(entry.GetBool());
            }
            else if (entry.KeyEquals("AttachmentType"))
            {
                // AttachmentType and AttachmentEncoding use entry.GetIndex() to index the
                // attachments list directly, without going through EnsureAttachment.
                int attachmentIndex = entry.GetIndex();
                if (entry.IsFlag())
                    return ((Attachment)attachments[attachmentIndex])._snJ();
                else
                    ((Attachment)attachments[attachmentIndex])._7gi(entry.GetValue());
            }
            else if (entry.KeyEquals("MessageTextEncoding"))
            {
                if (entry.IsFlag())
                    return messageTextEncoding.ToString();
                else
                    messageTextEncoding = entry.GetInt();
            }
            else if (entry.KeyEquals("HTMLComments"))
                return await parser.ReadValueAsync(entry).ConfigureAwait(false);
            else if (entry.KeyEquals("UseTempFile"))
            {
                if (entry.IsFlag())
                    return GetUseTempFile().ToString();
                else
                    SetUseTempFile(entry.GetBool());
            }
            else if (entry.KeyEquals("AttachmentEncoding"))
            {
                int attachmentIndex = entry.GetIndex();
                if (entry.IsFlag())
                    return ((Attachment)attachments[attachmentIndex])._lN().ToString();
                else
                    ((Attachment)attachments[attachmentIndex])._HMD(entry.GetInt());
            }
            else if (entry.KeyEquals("ConvertImgData2CID"))
            {
                if (entry.IsFlag())
                    return convertImgDataToCid.ToString();
                else
                    convertImgDataToCid = entry.GetBool();
            }
            else if (entry.KeyEquals("RemoveStyleContent"))
            {
                if (entry.IsFlag())
                    return removeStyleContent.ToString();
                else
                    removeStyleContent = entry.GetBool();
            }
            else if (entry.KeyEquals("ExcludeTags"))
            {
                // Read back as a comma-joined list; a write replaces the whole list with the
                // comma-split value.
                if (entry.IsFlag())
                    return StringUtil._vR(excludeTags, ",");
                else
                    excludeTags = StringUtil._F2g(entry.GetValue(), ",", true, false);
            }
            else if (entry.KeyEquals("SkipEmptyPlaintextPart"))
            {
                if (entry.IsFlag())
                    return skipEmptyPlaintextPart.ToString();
                else
                    skipEmptyPlaintextPart = entry.GetBool();
            }
            else
                return await BaseProcessOptionAsync(entry).ConfigureAwait(false);

            return "";
        }

        /// <summary>
        /// Reads the HTML from the given stream and converts it.
        /// </summary>
        public async Task LoadHtmlStreamAsync(StreamAdapter stream)
        {
            // Parses immediately and clears previously registered images and resources; a
            // non-empty sourceHtml is still read instead of this stream.
            sourceStream = stream;
            isHtmlReset = false;
            await ParseHtmlAsync(true).ConfigureAwait(false);
        }

        /// <summary>
        /// Used before a file is added to the message, so a missing image or resource fails with a
        /// MailException naming the path.
        /// </summary>
        private void EnsureFileExists(string path)
        {
            if (!new LocalFile(path)._d2h())
                throw new MailException(_FId, "File '" + path + "' does not exist.");
        }

        /// <summary>
        /// Range-checks against the current count, then fills a null slot with a new Attachment, so
        /// callers always get an object back.
        /// </summary>
        internal void EnsureAttachment(int index)
        {
            if (index < 0 || index >= attachments.Count)
                throw new MailException(202, "Invalid AttachmentIndex.");

            if (attachments[index] == null)
                attachments._Vig(new Attachment(), index);
        }


        #endregion CxProtected Methods
        #region CxAttachments

        public ObjectList GetAttachments()
        {
            return attachments;
        }

        public int GetAttachmentCount()
        {
            return attachments.Count;
        }

        public Attachment GetAttachment(int index)
        {
            EnsureAttachment(index);
            return (Attachment)attachments[index];
        }

        /// <summary>
        /// Negative counts are ignored; any other count resizes the list through _o3f.
        /// </summary>
        private void SetAttachmentCount(int count)
        {
            if (count < 0)
                return;

            attachments._o3f(count);
        }

        public bool GetOverrideFilename()
        {
            return overrideFilename;
        }

        public void SetOverrideFilename(bool value)
        {
            overrideFilename = value;
        }

        /// <summary>
        /// Grows the list by one and sets the description on the new last entry; GetAttachment
        /// creates that entry when its slot is null.
        /// </summary>
        public void AddAttachment(string description)
        {
            SetAttachmentCount(GetAttachmentCount() + 1);
            GetAttachment(GetAttachmentCount() - 1).SetDescription(description);
        }

        #endregion CxAttachments
        #region CxImages

        /// <summary>
        /// Only images and resources are cleared; attachments stay, because they do not come from
        /// the HTML.
        /// </summary>
        private void ClearResources()
        {
            images.Clear();
            htmlResources.Clear();
        }

        /// <summary>
        /// Resets both buffers and the per-parse state, restarts the parser and feeds it the
        /// source. A non-empty sourceHtml wins over sourceStream, and sourceFilePath is read as
        /// well when set. ParseSegmentAsync(false) then finishes the parse, and both change flags
        /// are cleared.
        /// </summary>
        private async Task ParseHtmlAsync(bool clearResources)
        {
            if (clearResources)
                ClearResources();

            htmlBuffer.SetLength(0);
            textBuffer.SetLength(0);
            inPreformatted = false;
            inStyle = false;
            baseUrl = "";
            excludedTagName = "";

            await parser.ParseNextAsync().ConfigureAwait(false);

            this.parser._uHe(_fiE());

            // One 4096-character buffer serves every read from every source.
            char[] buffer = new char[4096];
            try
            {
                if (sourceHtml.Length > 0 || sourceStream != null)
                {
                    // Stream text is decoded with the charset from _IqG._dEF(); a string needs no
                    // decoding.
                    TextReader rdr = sourceHtml.Length > 0 ? (TextReader)new StringReader(sourceHtml) : NetworkHelpers.CreateTextReaderWithEncoding(sourceStream, _IqG._dEF());
                    int count;
                    while ((count = await rdr.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        if (this.writeDirect)
                            await parser.WriteCharsAsync(buffer, 0, count).ConfigureAwait(false);
                        else
                            textBuffer.AppendChars(buffer, 0, count);
                    }
                }

                if (sourceFilePath.Length > 0)
                {
                    StreamAdapter fileStream = null;
                    try
                    {
                        // The file is decoded the same way and closed in the finally block, with
                        // close errors ignored.
                        fileStream = StreamAdapter.Wrap(new ReadAheadStream(StreamAdapter.GetStream(new FileReadAdapter(sourceFilePath))));
                        TextReader rdr = NetworkHelpers.CreateTextReaderWithEncoding(fileStream, _IqG._dEF());
                        int count;
                        while ((count = await rdr.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                        {
                            if (this.writeDirect)
                                await parser.WriteCharsAsync(buffer, 0, count).ConfigureAwait(false);
                            else
                                textBuffer.AppendChars(buffer, 0, count);
                        }
                    }
                    finally
                    {
                        if (fileStream != null)
                        {
                            try
                            {
                                fileStream.Close();
                            }
                            catch (Exception)
                            {
                                // ignore
                            }
                        }
                    }
                }
            }
            catch (IOException)
            {
                // Any IOException from reading the string, stream or file is reported as error
                // 305.
                throw new MailException(305, "Cannot read file.");
            }

            await parser.ParseSegmentAsync(false).ConfigureAwait(false);

            needsConversion = false;
            isHtmlReset = false;
        }

        /// <summary>
        /// Range-checked through EnsureImage, which also fills a null slot with an empty
        /// BinaryValue.
        /// </summary>
        public BinaryValue GetImage(int index)
        {
            EnsureImage(index);
            return (BinaryValue)images[index];
        }

        internal void EnsureImage(int index)
        {
            if (index < 0 || index >= images.Count)
                throw new MailException(202, "Invalid ImageIndex.");

            if (images[index] == null)
                images._Vig(new BinaryValue(), index);
        }

        public ObjectList GetImages()
        {
            return images;
        }

        #endregion CxImages
        #region CxConnection

        /// <summary>
        /// Returns the rewritten HTML built during parsing, not the source given to SetHtmlText.
        /// </summary>
        public string GetHtmlText()
        {
            return textBuffer.ToText();
        }

        /// <summary>
        /// Only stores the HTML and marks it changed; PrepareMessageAsync parses it later. A
        /// non-empty string takes precedence over a stream and is read together with any HTML file.
        /// </summary>
        public void SetHtmlText(string value)
        {
            sourceHtml = value;
            needsConversion = true;
            isHtmlReset = false;
        }

        public string GetCurrentDirectory()
        {
            return currentDirectory;
        }

        public void SetCurrentDirectory(string value)
        {
            if (value.Equals(""))
                value = ".";
            currentDirectory = value;
        }

        /// <summary>
        /// Rooted paths are kept as they are; relative ones are combined with currentDirectory
        /// through LocalFile, so "img/a.png" with the default "." resolves under the current
        /// folder.
        /// </summary>
        private string ResolvePath(string path)
        {
            path = path.Trim();
            if (Path.IsPathRooted(path))
                return path;

            return new LocalFile(currentDirectory, path)._Maf();
        }

        #endregion CxConnection
        #region CxMessage

        /// <summary>
        /// Gets the file name of the HTML source.
        /// </summary>
        public string GetHtmlFile()
        {
            return sourceFilePath;
        }

        /// <summary>
        /// Sets the file name of the HTML source; its folder becomes the current directory.
        /// </summary>
        public void SetHtmlFile(string value)
        {
            // The stored name goes through StringUtil._qkC, while the folder is taken from the raw
            // value, so relative references in the file resolve against the file's own folder.
            sourceFilePath = StringUtil._qkC(value);
            needsConversion = true;
            isHtmlReset = false;

            if (value.Length > 0)
            {
                LocalFile file = new LocalFile(value);
                SetCurrentDirectory(file._bTD());
            }
        }

        #endregion CxMessage
        #region CxData

        /// <summary>
        /// Keeps letters and digits and replaces every other character with its decimal code, so
        /// equal paths always give equal ids. Example: "a/b.gif" gives "a47b46gif", since '/' is 47
        /// and '.' is 46.
        /// </summary>
        private string ToIdentifier(string value)
        {
            TextBuilder builder = new TextBuilder();

            for (int index = 0; index < value.Length; index++)
            {
                char ch = value[index];
                if (char.IsLetterOrDigit(ch))
                    builder.AppendChar(ch);
                else
                    builder.AppendObject((int)ch);
            }

            return builder.ToText();
        }

        /// <summary>
        /// Linear search comparing each entry's GetText() with exact, case-sensitive equality;
        /// returns -1 when nothing matches.
        /// </summary>
        private int FindByText(string text, ObjectList list)
        {
            for (int i = 0; i < list.Count; i++)
                if (((LogMessage)list[i]).GetText().Equals(text))
                    return i;

            return -1;
        }

        /// <summary>
        /// Returns the content id for a path, adding an entry when needed. A -1 or out-of-range
        /// index falls back to a lookup by path text, so a path referenced twice reuses one entry.
        /// New entries get a type from the text after the first dot (GIF, JPG/JPEG, PNG or BMP,
        /// matched with _f4b), else application/binary; a missing id is generated from the path.
        /// </summary>
        private string RegisterResource(int index, ObjectList list, string path)
        {
            path = StringUtil._KQA(3, path);

            if (index == -1 || index >= list.Count)
                index = FindByText(path, list);

            if (index == -1)
            {
                string extension = path.IndexOf(".") >= 0 ? StringUtil._05G(path, path.IndexOf(".")) : "";

                if (StringUtil._f4b(extension, ".GIF"))
                    list.Add(new BinaryValue(path, this.ToIdentifier(path), "image/gif"));
                else if (StringUtil._f4b(extension, ".JPG") || StringUtil._f4b(extension, ".JPEG"))
                    list.Add(new BinaryValue(path, this.ToIdentifier(path), "image/jpeg"));
                else if (StringUtil._f4b(extension, ".PNG"))
                    list.Add(new BinaryValue(path, this.ToIdentifier(path), "image/png"));
                else if (StringUtil._f4b(extension, ".BMP"))
                    list.Add(new BinaryValue(path, this.ToIdentifier(path), "image/bmp"));
                else
                    list.Add(new BinaryValue(path, this.ToIdentifier(path), "application/binary"));

                index = list.Count - 1;
            }

            string contentId = ((BinaryValue)list[index]).GetSource();
            if (contentId == null)
                ((BinaryValue)list[index]).SetSource(contentId = this.ToIdentifier(path));
            return contentId;
        }

        /// <summary>
        /// Splits "data:&lt;type&gt;;&lt;encoding&gt;,&lt;payload&gt;" and returns "" when the
        /// prefix, semicolon or comma is missing or the encoding is not base64. Example:
        /// "data:image/png;base64,AAAA" gives type "image/png" and the name "data-image47png-sha1-"
        /// followed by the _uxe form of the hash of the decoded bytes.
        /// </summary>
        private string ConvertDataUriToCid(string uri)
        {
            if (!uri.StartsWith("data:"))
                return "";

            uri = StringUtil._05G(uri, ("data:").Length);
            int position = uri.IndexOf(";"); // end of content type
            if (position < 0)
                return "";

            string contentType = StringUtil._Cad(uri, 0, position);
            uri = StringUtil._05G(uri, position + 1).Trim();

            position = uri.IndexOf(","); // end of encoding
            if (position < 0)
                return "";

            string encoding = StringUtil._Cad(uri, 0, position).Trim();
            uri = StringUtil._05G(uri, position + 1).Trim();

            if (!StringUtil._f4b(encoding, "base64"))
                return "";

            byte[] data = StringUtil._djj(uri);

            // encoding must be deterministic for repository to work
            string name = "data-" + ToIdentifier(contentType) + "-sha1-" + StringUtil._uxe(CryptoProvider.ComputeHash("sha1", data));

            // Identical bytes with the same type produce the same name, so repeated data URIs
            // share one image entry and one part.
            int existing = FindByText(name, images);
            if (existing >= 0)
                return ((BinaryValue)images[existing]).GetSource();

            // The entry carries the decoded bytes, so BuildMimeAsync embeds them instead of
            // looking for a file.
            images.Add(new BinaryValue(data, name, contentType));
            return name;
        }

        /// <summary>
        /// Images and resources keep separate lists, so one path can be registered in each with the
        /// same derived id.
        /// </summary>
        private string RegisterImage(int index, string path)
        {
            return RegisterResource(index, images, path);
        }

        private string RegisterHtmlResource(int index, string path)
        {
            return RegisterResource(index, htmlResources, path);
        }

        /// <summary>
        /// Returns the registered path, the same text that FindByText compares against.
        /// </summary>
        private string GetResourcePath(int index)
        {
            return ((LogMessage)htmlResources[index]).GetText();
        }

        private string GetResourceContentType(int index)
        {
            return ((LogMessage)htmlResources[index]).GetTag();
        }

        /// <summary>
        /// Returns the plain text built from the HTML.
        /// </summary>
        public override string GetBodyString()
        {
            return htmlBuffer.ToText();
        }

        /// <summary>
        /// Replaces the plain text and sets isHtmlReset, so PrepareMessageAsync keeps this text
        /// when it re-parses; a null value just empties the buffer.
        /// </summary>
        public override void SetBodyString(string value)
        {
            htmlBuffer.SetLength(0);

            if (value != null)
                htmlBuffer.AppendString(value);

            isHtmlReset = true;
        }
        #endregion CxData
        #region Internal Methods

        public bool GetWriteDirect()
        {
            return writeDirect;
        }

        public void SetWriteDirect(bool value)
        {
            writeDirect = value;
        }

        #region HTML Auxiliary Methods

        /// <summary>
        /// Joins a base URL or folder with a reference. An empty side returns the other; a
        /// reference with ':' as its second character is kept. A leading slash or backslash trims
        /// the base after its first '/' (or first '\' when there is no '/') and drops that
        /// character. Example: base "dir\sub" with "\a.gif" gives "dir\a.gif"; base "images" with
        /// "a.gif" gives "images/a.gif".
        /// </summary>
        private static string CombinePath(string basePath, string path)
        {
            if (StringUtil._Hch(basePath))
                return path;

            if (StringUtil._Hch(path))
                return basePath;

            if (path.Length > 1 && path[1] == ':')
                return path;

            if (path.StartsWith("/") || path.StartsWith("\\"))
            {
                int i = basePath.IndexOf("/");
                if (i < 0)	// not found
                    i = basePath.IndexOf("\\");
                if (i >= 0)
                    basePath = StringUtil._Cad(basePath, 0, i + 1);

                path = StringUtil._05G(path, 1);
            }

            if (!basePath.EndsWith("/") && !basePath.EndsWith("\\"))
                basePath += "/";

            return basePath + path;
        }

        #endregion HTML Auxiliary Methods
        #region CxEvents

        /// <summary>
        /// Passes a connection status change on to the event sink.
        /// </summary>
        public override async Task ConnectThroughProxyAsync(string connectionEvent, int statusCode, string description, string detail, System.Threading.CancellationToken token)
        {
            // Only the event, status code and description are forwarded; the detail argument is
            // not passed on.
            if (eventSink != null)
                await eventSink.FireConnectionStatus(connectionEvent, statusCode, description, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes a protocol trail entry on to the event sink.
        /// </summary>
        public override async Task NotifyProgressAsync(int direction, string message, System.Threading.CancellationToken token)
        {
            if (eventSink != null)
                await eventSink.FirePITrail(direction, message, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes the start of a transfer on to the event sink.
        /// </summary>
        public override async Task FlushAsync(int direction, System.Threading.CancellationToken token)
        {
            if (eventSink != null)
                await eventSink.FireStartTransfer(direction, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes transferred data on to the event sink.
        /// </summary>
        public override async Task WriteAtPositionAsync(int direction, long bytesTransferred, byte[] data, System.Threading.CancellationToken token)
        {
            // The latest data block is stored in the inherited contentBytes even when no sink is
            // set.
            contentBytes = data;
            if (eventSink != null)
                await eventSink.FireTransfer(direction, bytesTransferred, Segments[direction]._zxe(bytesTransferred), data, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes the end of a transfer on to the event sink.
        /// </summary>
        public override async Task CloseAsync(int direction, System.Threading.CancellationToken token)
        {
            if (eventSink != null)
                await eventSink.FireEndTransfer(direction, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes an error on to the event sink.
        /// </summary>
        public override async Task _bub(int errorCode, string description, System.Threading.CancellationToken token)
        {
            if (eventSink != null)
                await eventSink.FireError(errorCode, description, token).ConfigureAwait(false);
        }
        /// <summary>
        /// Synchronous counterpart of _bub: blocks until the sink has handled the error, using the
        /// token from _NRH().
        /// </summary>
        public override void OnProxyError(int errorCode, string description)
        {
            if (eventSink != null)
                SyncExtensions.WaitSync(eventSink.FireError(errorCode, description, _NRH()));
        }

        #endregion CxEvents
        #region HTML Manipulation Methods

        /// <summary>
        /// Handles a run of document text: htmlBuffer gets the plain rendering and textBuffer the
        /// HTML form. Markers become the literal character in plain text and the entity in HTML.
        /// Outside PRE each whitespace run collapses to one space in the plain text, so "a \n b"
        /// yields "a b" there while the HTML keeps it as written. Text is dropped inside an
        /// excluded tag, and inside a style element when removeStyleContent is set.
        /// </summary>
        public async Task RemoveFile(string text, System.Threading.CancellationToken token)
        {
            // Seeded from the end of htmlBuffer, so whitespace still collapses across separate
            // calls and after the line breaks added for block tags.
            bool wasSpace = false;
            if (this.htmlBuffer.Length > 0)
            {
                char ch = StringUtil._v8d(this.htmlBuffer, this.htmlBuffer.Length - 1);
                if (ch == ' ' || ch == '\n')
                    wasSpace = true;
            }

            if (this.removeStyleContent && this.inStyle)
                return;

            if (excludedTagName.Length > 0)
                return;

            foreach (char c in text)
            {
                switch (c)
                {
                    case LessThanMarker:
                        // <
                        this.htmlBuffer.AppendChar('<');
                        wasSpace = false;
                        this.textBuffer.AppendString("&lt;");
                        break;
                    case GreaterThanMarker:
                        // >
                        this.htmlBuffer.AppendChar('>');
                        wasSpace = false;
                        this.textBuffer.AppendString("&gt;");
                        break;
                    case AmpersandMarker:
                        //&
                        this.htmlBuffer.AppendChar('&');
                        wasSpace = false;
                        this.textBuffer.AppendString("&amp;");
                        break;
                    // A non-breaking space counts as whitespace, so ordinary whitespace that
                    // follows it is not doubled in the plain text.
                    case NbspMarker:
                        // &nbsp; (space)
                        this.htmlBuffer.AppendChar(' ');
                        wasSpace = true;
                        this.textBuffer.AppendString("&nbsp;");
                        break;
                    case QuoteMarker:
                        // "
                        this.htmlBuffer.AppendChar('"');
                        wasSpace = false;
                        this.textBuffer.AppendString("&quot;");
                        break;
                    case '\t':	// tab
                    case '\n':	// line feed
                    case '\r':	// carriage return
                    case ' ':	// space
                        this.textBuffer.AppendChar(c);
                        if (this.inPreformatted)
                        {
                            this.htmlBuffer.AppendChar(c);
                        }
                        else
                        {
                            // The skipped whitespace was already written to textBuffer above, so
                            // only the plain text loses it.
                            if (wasSpace)
                                continue;
                            this.htmlBuffer.AppendChar(' ');
                        }
                        wasSpace = true;
                        break;
                    default:
                        this.htmlBuffer.AppendChar(c);
                        wasSpace = false;
                        this.textBuffer.AppendChar(c);
                        break;
                }
            } // end foreach
        }

        /// <summary>
        /// Handles a comment by re-emitting it in the HTML; the plain text gets nothing.
        /// </summary>
        public async Task CreateDirectory(string comment, System.Threading.CancellationToken token)
        {
            textBuffer.AppendString("<!--" + comment + "-->");
        }

        /// <summary>
        /// Same steps as AddAttachment; it finishes without awaiting anything.
        /// </summary>
        public async Task AddAttachmentAsync(string description)
        {
            SetAttachmentCount(GetAttachmentCount() + 1);
            GetAttachment(GetAttachmentCount() - 1).SetDescription(description);
        }

        /// <summary>
        /// Forces write-direct mode so the source characters go to the parser, and restores the
        /// previous setting even when parsing throws; registered images and resources are cleared.
        /// </summary>
        public async Task ParseHtmlDirectAsync()
        {
            bool savedWriteDirect = GetWriteDirect();

            try
            {
                SetWriteDirect(true);
                await ParseHtmlAsync(true).ConfigureAwait(false);
            }
            finally
            {
                SetWriteDirect(savedWriteDirect);
            }
        }

        /// <summary>
        /// Maps the names lt, gt, amp, nbsp and quot (matched with _f4b) to their marker characters
        /// in result[0]; for any other name result[0] is left unchanged.
        /// </summary>
        public async Task ExecuteCommand(string entity, string[] result, System.Threading.CancellationToken token)
        {
            if (StringUtil._f4b(entity, "lt"))
                result[0] = "" + LessThanMarker;
            else if (StringUtil._f4b(entity, "gt"))
                result[0] = "" + GreaterThanMarker;
            else if (StringUtil._f4b(entity, "amp"))
                result[0] = "" + AmpersandMarker;
            else if (StringUtil._f4b(entity, "nbsp"))
                result[0] = "" + NbspMarker;
            else if (StringUtil._f4b(entity, "quot"))
                result[0] = "" + QuoteMarker;
        }

        /// <summary>
        /// Handles an end tag: leaves PRE and Style state, ends exclusion when the name matches the
        /// excluded tag, and writes the closing tag to the HTML unless the element is empty.
        /// </summary>
        public async Task ChangeAttributes(string namespaceUri, string localName, string tagName, bool isEmpty, System.Threading.CancellationToken token)
        {
            if (StringUtil._f4b(tagName, "PRE"))
                this.inPreformatted = false;
            if (StringUtil._f4b(tagName, "Style"))
                this.inStyle = false;

            if (StringUtil._f4b(tagName, this.excludedTagName))
                this.excludedTagName = "";

            if (!isEmpty)
                this.textBuffer.AppendString("</" + tagName + ">");
        }

        /// <summary>
        /// Handles a start tag: writes it with its attributes to textBuffer, updates PRE, Style and
        /// exclusion state, rewrites local references to cid: values, and adds line breaks or
        /// indentation to the plain text for block and cell tags.
        /// </summary>
        public async Task OpenFile(string namespaceUri, string localName, string tagName, bool isEmpty, System.Threading.CancellationToken token)
        {
            this.textBuffer.AppendString("<").AppendString(tagName);

            bool isImage = StringUtil._f4b(tagName, "IMG");
            bool isLink = StringUtil._f4b(tagName, "LINK");
            bool isBody = StringUtil._f4b(tagName, "BODY");
            bool isBase = StringUtil._f4b(tagName, "BASE");

            if (StringUtil._f4b(tagName, "PRE"))
                this.inPreformatted = true;
            if (StringUtil._f4b(tagName, "Style"))
                this.inStyle = true;

            // Exclusion starts only when none is active, and the first matching name in
            // excludeTags is recorded.
            if (excludeTags.Length > 0 && excludedTagName.Length == 0)
            {
                for (int i = 0; i < excludeTags.Length; i++)
                {
                    if (StringUtil._f4b(tagName, excludeTags[i]))
                    {
                        excludedTagName = excludeTags[i];
                        break;
                    }
                }
            }

            int attributeIndex;
            for (attributeIndex = 0; attributeIndex < this.parser.Attributes.Count; attributeIndex++)
            {
                AttributeEntry2 attribute = (AttributeEntry2)this.parser.Attributes[attributeIndex];
                string name = attribute.GetLocalName();
                string value = attribute.GetValue();

                if (value.ToLower(CultureInfo.InvariantCulture).StartsWith("file:///"))
                    value = StringUtil._05G(value, 8);	// strip off file:///

                this.textBuffer.AppendString(" " + name);

                if (value.Length > 0)
                {
                    // A value containing :// is remote; a relative value also counts as remote
                    // once a BASE HREF containing :// has been seen, except for data: URIs. Remote
                    // values are copied with only the marker expansion below.
                    bool isRemote = (value.IndexOf("://") >= 0);

                    if (!isRemote && !StringUtil._Hch(this.baseUrl) && !value.StartsWith("data:"))
                        isRemote = this.baseUrl.IndexOf("://") >= 0;

                    // Single quotes are used when the value contains a double quote after its
                    // first character, otherwise double quotes.
                    char quote = value.IndexOf("\"") > 0 ? '\'' : '\"';

                    this.textBuffer.AppendString("=" + quote);
                    if (isImage && !isRemote && StringUtil._f4b(name, "SRC"))
                    {
                        // Data URIs stay inline unless conversion is enabled; a failed conversion
                        // is reported through OpenTunnelAsync and the attribute is left empty.
                        // Existing cid: values are kept, and any other source is combined with
                        // baseUrl and registered as an image.
                        if (value.StartsWith("data:"))
                        {
                            if (convertImgDataToCid)
                            {
                                string contentId = ConvertDataUriToCid(value);
                                if (StringUtil._Hch(contentId))
                                    await OpenTunnelAsync(0, "Failed to convert IMG data to CID: " + value, token).ConfigureAwait(false);
                                else
                                    this.textBuffer.AppendString("cid:" + contentId);
                            }
                            else
                                this.textBuffer.AppendString(value);
                        }
                        else if (value.StartsWith("cid:"))
                            this.textBuffer.AppendString(value);
                        else
                            this.textBuffer.AppendString("cid:" + RegisterImage(-1, HtmlToMimeConverter.CombinePath(this.baseUrl, value)));
                    }
                    else if (isLink && !isRemote && StringUtil._f4b(name, "HREF") && value[0] != '/')
                        this.textBuffer.AppendString("cid:" + RegisterHtmlResource(-1, HtmlToMimeConverter.CombinePath(this.baseUrl, value)));
                    else if (isBody && !isRemote && StringUtil._f4b(name, "BACKGROUND"))
                    {
                        // BODY BACKGROUND with an image extension is registered as an inline
                        // image, anything else as a resource. A LINK HREF that does not start with
                        // '/' is always registered as a resource.
                        if (IsImageFile(value))
                            this.textBuffer.AppendString("cid:" + RegisterImage(-1, HtmlToMimeConverter.CombinePath(this.baseUrl, value)));
                        else
                            this.textBuffer.AppendString("cid:" + RegisterHtmlResource(-1, HtmlToMimeConverter.CombinePath(this.baseUrl, value)));
                    }
                    else if (isBase && StringUtil._f4b(name, "HREF"))
                    {
                        // The BASE HREF applies only to attributes parsed after it, because
                        // references are rewritten as they are met.
                        this.baseUrl = value;
                        this.textBuffer.AppendString(value);
                    }
                    else
                    {
                        // Attribute values not rewritten above get their markers expanded back
                        // into entities.
                        foreach (char c in value.ToCharArray())
                        {
                            switch (c)
                            {
                                case LessThanMarker:
                                    this.textBuffer.AppendString("&lt;");
                                    break;
                                case GreaterThanMarker:
                                    this.textBuffer.AppendString("&gt;");
                                    break;
                                case AmpersandMarker:
                                    this.textBuffer.AppendString("&amp;");
                                    break;
                                case NbspMarker:
                                    this.textBuffer.AppendString("&nbsp;");
                                    break;
                                case QuoteMarker:
                                    this.textBuffer.AppendString("&quot;");
                                    break;
                                default:
                                    this.textBuffer.AppendChar(c);
                                    break;
                            }
                        }
                    }
                    this.textBuffer.AppendChar(quote);
                }
            } // end outer for loop

            this.textBuffer.AppendString(">");

            // assign line break into left-hand string if present in the html

            if (StringUtil._f4b(tagName, "P"))
                this.htmlBuffer.AppendString("\r\n\r\n");
            else if (StringUtil._f4b(tagName, "BR") || StringUtil._f4b(tagName, "LI") || StringUtil._f4b(tagName, "DT") || StringUtil._f4b(tagName, "DD") || StringUtil._f4b(tagName, "UL") || StringUtil._f4b(tagName, "H1") || StringUtil._f4b(tagName, "H2") || StringUtil._f4b(tagName, "H3") || StringUtil._f4b(tagName, "H4") || StringUtil._f4b(tagName, "H5") || StringUtil._f4b(tagName, "H6") || StringUtil._f4b(tagName, "H7") || StringUtil._f4b(tagName, "H8") || StringUtil._f4b(tagName, "H9") || StringUtil._f4b(tagName, "DIV") || StringUtil._f4b(tagName, "OL") || StringUtil._f4b(tagName, "TR"))
                this.htmlBuffer.AppendString("\r\n");

            // Cells and list items also get two spaces of indentation; LI, DT and DD therefore get
            // a line break followed by two spaces.
            if (StringUtil._f4b(tagName, "TD") || StringUtil._f4b(tagName, "TH") || StringUtil._f4b(tagName, "LI") || StringUtil._f4b(tagName, "DT") || StringUtil._f4b(tagName, "DD"))
                this.htmlBuffer.AppendString("  ");
        }

        /// <summary>
        /// Re-emits a processing instruction in the HTML only.
        /// </summary>
        public async Task GetFileSize(string instruction, System.Threading.CancellationToken token)
        {
            this.textBuffer.AppendString("<?" + instruction + ">");
        }

        /// <summary>
        /// Re-emits a declaration such as a DOCTYPE in the HTML only.
        /// </summary>
        public async Task ListDirectory(string declaration, System.Threading.CancellationToken token)
        {
            this.textBuffer.AppendString("<!" + declaration + ">");
        }

        /// <summary>
        /// Keywords beginning with "if" (case-insensitive) or equal to "endif" are written as
        /// conditional markers like "&lt;![if ...]&gt;"; any other keyword is written with its
        /// content, so CDATA with "x" becomes "&lt;![ CDATA [x]]&gt;".
        /// </summary>
        public async Task RenameFile(string keyword, string content, System.Threading.CancellationToken token)
        {
            if (keyword.ToLower(CultureInfo.InvariantCulture).StartsWith("if") || StringUtil._f4b(keyword, "endif"))
                this.textBuffer.AppendString("<![" + keyword + "]>");
            else
                this.textBuffer.AppendString("<![ " + keyword + " [" + content + "]]>");
        }

        /// <summary>
        /// Appends the text to the HTML verbatim and adds nothing to the plain text except a
        /// separating space when it does not already end in a space or newline.
        /// </summary>
        public async Task ChangeDirectory(string text, System.Threading.CancellationToken token)
        {
            if (this.htmlBuffer.Length > 0)
            {
                char ch = StringUtil._v8d(this.htmlBuffer, this.htmlBuffer.Length - 1);
                if (ch != ' ' && ch != '\n')
                    this.htmlBuffer.AppendChar(' ');
            }

            this.textBuffer.AppendString(text);
        }

        /// <summary>
        /// Produces no output for this callback.
        /// </summary>
        public async Task RemoveDirectory(string path, System.Threading.CancellationToken token)
        {

        }

        /// <summary>
        /// Produces no output for this callback.
        /// </summary>
        public async Task CopyFile(string source, string target, System.Threading.CancellationToken token)
        {
        }

        /// <summary>
        /// Case-insensitive check of five extensions after trimming; only the BODY BACKGROUND
        /// rewrite uses it.
        /// </summary>
        private bool IsImageFile(string path)
        {
            path = path.ToLower(CultureInfo.InvariantCulture).Trim();
            return (path.EndsWith(".jpg") || path.EndsWith(".bmp") || path.EndsWith(".png") || path.EndsWith(".gif") || path.EndsWith(".jpeg"));
        }

        #endregion HTML Manipulation Methods

        #endregion Internal Methods

        #region Missing interface overloads
        // forward declaration to overcome lack of base class visibility

        [DebuggerHidden]
        private void SetBaseBodyString(string value)
        {
            // Reaches the base body setter, since SetBodyString in this class is overridden to
            // mean the plain text.
            base.SetBodyString(value);
        }
        /// <summary>
        /// Reads the base body, which holds the MIME preamble or data after a build rather than the
        /// plain text.
        /// </summary>
        [DebuggerHidden]
        private string GetBaseBodyString()
        {
            return base.GetBodyString();
        }
        [DebuggerHidden]
        private Task<string> BaseProcessOptionAsync(ConfigEntry entry)
        {
            // Lets ProcessOptionAsync pass unknown keys to the base class from its final else
            // branch.
            return base.ProcessOptionAsync(entry);
        }

        #endregion
    }
}
