/*
 * Builds an email message from an HTML source. The source can be a string, a stream or a file; it
 * is read in 4096-character chunks and, when useParser is on, fed to an HTML parser created with
 * this builder as its sink. The sink methods rebuild the HTML into htmlText and derive a
 * plain-text version with collapsed whitespace into plainText, while local IMG, LINK and BODY
 * BACKGROUND references are rewritten to "cid:" ids and recorded in the images and linkedFiles
 * lists. When OpenChannelAsync starts a send, RefreshTextAsync re-reads a changed source, and
 * ComposeMessageAsync then assembles the text/plain and text/html alternative, inline parts,
 * attachments and linked files into a MIME body, written either to a temporary file or to memory,
 * before the transfer runs. Settings are read and written by name in ProcessSettingAsync, and
 * transfer events are forwarded to an optional IFileTransferEvents sink.
 */
using System;
using System.Threading.Tasks;
namespace FtpClient {
  internal sealed class HtmlMessageBuilder : SmtpMailer2, IFormDataSink {
    /// <summary>
    /// Zero means no transfer is in progress; TransferAsync refuses to start while it is non-zero
    /// and resets it to zero in its finally block.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// When true, ComposeMessageAsync writes the MIME body to a file at tempFilePath; when false it
    /// builds the body in memory and appends it to the message text.
    /// </summary>
    private bool useTempFile = true;
    /// <summary>
    /// Exposed through the OverrideFilename setting; when it is set, each attachment is passed
    /// through its A call with its own bZ value before being placed in the MIME body.
    /// </summary>
    private bool overrideFilename = false;
    /// <summary>
    /// When false, ReadSourceAsync copies the source into htmlText as it is, and no plain text or
    /// cid rewriting is produced.
    /// </summary>
    private bool useParser = false;
    /// <summary>
    /// inPre keeps whitespace verbatim in the plain text, and inStyle lets RemoveStyleContent drop
    /// text inside STYLE; start tags set both flags and end tags clear them.
    /// </summary>
    private bool inPre = false;
    private bool inStyle = false;
    /// <summary>
    /// Set after a successful ComposeMessageAsync so that TransferAsync does not compose twice; it
    /// is cleared whenever a full send ends.
    /// </summary>
    private bool composed = false;
    /// <summary>
    /// Holds the value of the most recent BASE HREF attribute; relative references after it are
    /// combined with it, and it also decides whether a relative value is treated as a URI.
    /// </summary>
    private string baseHref = "";
    private bool convertImgDataToCid = false;
    private bool removeStyleContent = false;

    /// <summary>
    /// Inline image parts, each referenced from the HTML by its content id; entries come from IMG
    /// SRC, BODY BACKGROUND and converted data URIs.
    /// </summary>
    private ObjectList images = new ObjectList();

    /// <summary>
    /// Non-image files referenced by LINK HREF or by a non-image BODY BACKGROUND, sent as extra
    /// parts with content ids.
    /// </summary>
    private ObjectList linkedFiles = new ObjectList();

    /// <summary>
    /// Attachment slots; EnsureAttachment fills a null slot with a new entry on first access.
    /// </summary>
    private ObjectList attachments = new ObjectList();
    protected internal FileHandle tempFileHandle = null;
    private CipherSuiteWriter plainText = null;
    private CipherSuiteWriter htmlText = null;
    private string extraHeaders = "";
    private string currentDirectory = "";
    private string sourceFilePath = "";
    private string sourceHtml = "";
    private string tempFilePath = "";
    /// <summary>
    /// Used as the encoding of the generated text/plain and text/html parts, and settable through
    /// MessageTextEncoding.
    /// </summary>
    private int messageTextEncoding = 1;
    /// <summary>
    /// sourceChanged marks that the source HTML or file changed since the last read; messageTextSet
    /// marks that the caller set the plain text explicitly, so RefreshTextAsync keeps it across a
    /// re-read.
    /// </summary>
    private bool sourceChanged = false;
    private bool messageTextSet = false;
    /// <summary>
    /// When non-empty, this overrides the automatic choice of multipart/related or multipart/mixed
    /// for the outer container.
    /// </summary>
    private string outerMimeContentType = "";
    private StreamAdapter sourceStream = null;
    private NativeEngine parser = null;

    private IFileTransferEvents events = null;

    /// <summary>
    /// The owner becomes the event sink when it implements IFileTransferEvents; AttachEventSink can
    /// replace it later.
    /// </summary>
    public HtmlMessageBuilder(object owner, object context) : base(owner, context) {
      if (owner is IFileTransferEvents) {
        events = (IFileTransferEvents)owner;
      }

      CommandSender.g(InitializeAsync());
    }

    /// <summary>
    /// Returns the builder's fields to their defaults, creates fresh text buffers, and creates a
    /// new parser with this builder as its sink, configured with HTMLComments=true and
    /// ValidateLessThanSign=false. The constructor and ResetAsync both use it.
    /// </summary>
    private async System.Threading.Tasks.Task InitializeAsync() {
      currentAction = 0;
      useTempFile = true;
      overrideFilename = false;
      useParser = false;
      inPre = false;
      inStyle = false;
      composed = false;
      baseHref = "";
      images = new ObjectList();
      linkedFiles = new ObjectList();
      attachments = new ObjectList();
      tempFileHandle = null;
      plainText = null;
      htmlText = null;
      extraHeaders = "";
      currentDirectory = "";
      sourceFilePath = "";
      sourceHtml = "";
      tempFilePath = "";
      messageTextEncoding = 1;
      removeStyleContent = false;
      outerMimeContentType = "";
      sourceStream = null;
      parser = null;
      sourceChanged = false;
      messageTextSet = false;
      plainText = new CipherSuiteWriter();
      htmlText = new CipherSuiteWriter();
      parser = new NativeEngine(this, this.alr);
      await parser.k("HTMLComments=true");
      await parser.k("ValidateLessThanSign=false");
    }

    public async override System.Threading.Tasks.Task ResetAsync() {
      await InitializeAsync();
    }

    /// <summary>
    /// Disposes the parser before the base class so that its resources are released together with
    /// the builder.
    /// </summary>
    public override void Dispose(bool disposing) {
      if (parser != null) {
        parser.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// The new sink replaces the event target only if it implements IFileTransferEvents; the base
    /// class receives it in every case.
    /// </summary>
    public override void AttachEventSink(object sink) {
      if (sink is IFileTransferEvents) {
        events = (IFileTransferEvents)sink;
      }

      base.AttachEventSink(sink);
    }

    /// <summary>
    /// Action 1 refreshes the text, composes the message and sends it; SendPartialAsync uses action
    /// 0, which only runs W.
    /// </summary>
    public async override System.Threading.Tasks.Task OpenChannelAsync() {
      await TransferAsync(1);
    }

    public async override System.Threading.Tasks.Task SendPartialAsync() {
      await TransferAsync(0);
    }

    public override int GetCurrentAction() {
      return currentAction;
    }

    /// <summary>
    /// extraHeaders holds the MIME headers produced by the last composition, so those headers
    /// follow the base headers.
    /// </summary>
    public override string GetOtherHeaders() {
      return base.GetOtherHeaders() + extraHeaders;
    }

    public string IsIdle() {
      return tempFilePath;
    }

    public void SendTextAsync(string path) {
      tempFilePath = ByteSlicer.N(path);
    }

    public string GetOuterMimeContentType() {
      return outerMimeContentType;
    }

    public void SetOuterMimeContentType(string contentType) {
      outerMimeContentType = contentType;
    }

    public bool GetUseTempFile() {
      return this.useTempFile;
    }

    public void BuildHeaders(bool value) {
      this.useTempFile = value;
    }

    protected internal bool IsTempFileMode() {
      return this.useTempFile;
    }

    /**
     * <summary> Builds the MIME body of the message from the text, HTML, inline images, linked files and attachments. </summary>
     */
    protected internal async System.Threading.Tasks.Task ComposeMessageAsync() {
      // output stays null if opening the temporary file fails, and the finally block checks for
      // that before finishing it.
      StreamAdapter output = null;

      try {
        // In temp-file mode the file at tempFilePath becomes the output; an IOException while
        // opening it is reported as error 306.
        if (IsTempFileMode()) {
          tempFileHandle = FileHandle.e(tempFilePath);
          try {
            output = (StreamAdapter)(System.IO.Stream)new TransferStream(new StringStream(tempFileHandle));
          } catch (System.IO.IOException) {
            throw new EngineException(306, "Error creating temporary file.");
          }
        } else {
          output = new ByteWriter();
        }

        HttpTransport alternative = null;
        HttpTransport mixed = new HttpTransport(null, alr);
        // Counts one part for the text (or the text/HTML alternative) plus one per image,
        // attachment and linked file; for example, 2 images and 1 attachment give 4 parts,
        // numbered 0 to 3.
        int partCount = 1 + images.Count + attachments.Count + linkedFiles.Count;

        // With plain text only, no HTML and no extra parts, the message text is set from plainText
        // and no MIME structure is built.
        if (partCount == 1 && htmlText.S() == 0) {
          base.SetMessageText(plainText.q());
          StoreOtherHeaders(GetOtherHeaders());
        } else {
          await mixed.k("MaxParts=" + partCount + 3);
          mixed.sE().Clear();
          for (int i = 0; i < partCount; i++) {
            mixed.sE().Add(new MutableFileVariable());
          }

          // With HTML present, the plain text goes in part 0 and the HTML in part 1 of a
          // multipart/alternative; both use messageTextEncoding and, when aln.L() is non-empty,
          // the same charset parameter.
          if (htmlText.S() > 0) {
            alternative = new HttpTransport(null, alr);
            alternative.sE().Add(new MutableFileVariable());
            alternative.sE().Add(new MutableFileVariable());
            alternative.E(((ILicenseGate)this).B());
            alternative.HH("multipart/alternative");
            alternative.xc(0, aln.X(plainText.q()));
            alternative.xm(0, "text/plain");
            alternative.xk(0, messageTextEncoding);
            alternative.xc(1, aln.X(htmlText.q()));
            alternative.xk(1, messageTextEncoding);
            alternative.xm(1, "text/html");
            string charset = aln.L();
            if (charset.Length > 0) {
              alternative.xI(0, "charset=\"" + charset + "\"");
              alternative.xI(1, "charset=\"" + charset + "\"");
            }

            // When there are other parts, the alternative is rendered first and nested as part 0
            // of the outer container, with its sV() headers attached to that part; otherwise the
            // alternative alone forms the whole body.
            if (partCount > 1) {
              await alternative.sx();
              mixed.xc(0, alternative.so());
              mixed.xk(0, 4);
              mixed.xR(0, alternative.sV());
            } else {
              // The alternative's sV() result becomes extraHeaders and the message text becomes a
              // fixed MIME preamble; in memory mode the rendered body is appended to that preamble
              // after the branches.
              await alternative.K(output);
              extraHeaders = alternative.sV();
              base.SetMessageText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
              if (IsTempFileMode()) {
                ((FileAttachable)this).N(tempFileHandle.i());
              }
            }
          } else {
            // Without HTML but with extra parts, the plain text is part 0 of the outer container;
            // a null plainText falls back to ILicenseGate.D.
            if (partCount > 1) {
              if (aln.L().Length != 0) {
                mixed.xI(0, "charset=\"" + aln.L() + "\"");
              }
              mixed.xc(0, plainText == null ? ILicenseGate.D : aln.X(plainText.q()));
              mixed.xm(0, "text/plain");
              mixed.xk(0, messageTextEncoding);
            } else {
              base.SetMessageText(plainText.q());
            }
          }

          // An explicit outer content type wins; otherwise any inline image makes the container
          // multipart/related so that cid references resolve, and multipart/mixed is used in all
          // other cases.
          if (partCount > 1) {
            if (outerMimeContentType.Length > 0) {
              mixed.HH(outerMimeContentType);
            } else if (images.Count > 0) {
              mixed.HH("multipart/related");
            } else {
              mixed.HH("multipart/mixed");
            }

            // Parts after 0 are numbered in the order images, then attachments, then linked files,
            // which matches the sum used for partCount.
            int part = 1;
            for (int i = 0; i < images.Count; i++, part++) {
              string imagePath = GetImagePart(i).q();
              imagePath = ResolvePath(imagePath);
              byte[] imageData = GetImagePart(i).V();
              // Images from data URIs carry their own bytes and are embedded directly; file-based
              // images must exist (error 303 otherwise) and are added from the resolved path.
              if (imageData != null && imageData.Length != 0) {
                mixed.xc(part, ((lC)images[i]).V());
                mixed.xm(part, "image/bmp");
              } else {
                CheckFileExists(imagePath);
                mixed.xG(part, imagePath);
              }
              // The same content id that was written into the HTML as "cid:..." is placed on the
              // part in angle brackets, and the part is marked inline.
              string contentId = ((KerberosTarget)GetImagePart(i)).GetRealm();
              mixed.xp(part, "<" + contentId + ">");
              mixed.xE(part, "inline");
            }

            for (int i = 0; i < GetAttachmentCount(); i++, part++) {
              ObjectList parts = mixed.sE();
              ly attachment = (ly)attachments[i];
              if (overrideFilename) {
                attachment.A(attachment.bZ());
              }
              parts.K(attachment, part);
            }

            for (int i = 0; i < linkedFiles.Count; i++, part++) {
              string filePath = GetLinkedFileName(i);
              // Called with a valid index, AddLinkedFile returns the existing entry's content id,
              // creating one if the entry has none.
              string contentId = AddLinkedFile(i, filePath);
              filePath = ResolvePath(filePath);
              CheckFileExists(filePath);
              mixed.xG(part, filePath);
              mixed.xp(part, "<" + contentId + ">");
              mixed.xk(part, 2);
              string extension = "";
              if (filePath.LastIndexOf(".", System.StringComparison.Ordinal) >= 0) {
                extension = ByteSlicer.cO(filePath, filePath.IndexOf(".", System.StringComparison.Ordinal));
              }
              // A ".css" extension gives a text/css part with encoding 1; every other linked file
              // uses encoding 2 and the content type recorded for it.
              if (extension.Equals(".css")) {
                mixed.xk(part, 1);
                mixed.xm(part, "text/css");
              } else {
                mixed.xk(part, 2);
                mixed.xm(part, GetLinkedFileType(i));
              }
            }

            // The outer container's headers become extraHeaders and the message text becomes a
            // fixed preamble, as in the alternative-only case.
            await mixed.K(output);
            extraHeaders = mixed.sV();
            base.SetMessageText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
            if (IsTempFileMode()) {
              ((FileAttachable)this).N(tempFileHandle.i());
            }
          }
        }

        // In memory mode the rendered body bytes are appended to the message text, so the text
        // carries the whole MIME body.
        if (!IsTempFileMode()) {
          base.SetMessageText(base.GetMessageText() + ByteSlicer.cj(((ByteWriter)output).Hf()));
        }

        // Lets TransferAsync skip composition; TransferAsync clears this flag again after each
        // send.
        composed = true;
      } finally {
        // The output is finished through bt even when composition throws; an IOException at that
        // point is ignored so that it does not replace the original exception.
        if (output != null) {
          try {
            output.bt();
          } catch (System.IO.IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Re-reads the source only when it changed since the last read, and keeps the inline parts
    /// already collected. ReadSourceAsync would overwrite plain text the caller set explicitly with
    /// text derived from the HTML, so that text is saved first and put back afterwards.
    /// </summary>
    protected internal async System.Threading.Tasks.Task RefreshTextAsync() {
      if (sourceChanged) {
        string savedText = "";
        bool keepText = messageTextSet;
        if (keepText) {
          savedText = plainText.q();
        }

        await ReadSourceAsync(false);
        if (keepText) {
          plainText.q(0);
          plainText.sG(savedText);
        }
      }
    }

    /// <summary>
    /// Action 0 just runs W and action 1 performs a full send; any other value does nothing.
    /// </summary>
    private async System.Threading.Tasks.Task TransferAsync(int action) {
      if (action == 0) {
        await W();
      } else if (action == 1) {
        await RefreshTextAsync();

        // This is checked after the text refresh, so a second send while one is running fails with
        // error 166.
        if (currentAction != 0) {
          throw new EngineException(166, "Busy performing current action.");
        }

        Close();
        currentAction = action;

        // The finally block runs whether composing or sending fails: it clears composed, releases
        // the temporary file and frees currentAction so that the next send can start.
        try {
          if (!composed) {
            await ComposeMessageAsync();
          }

          await RunActionAsync(3);
        } finally {
          composed = false;
          if (tempFileHandle != null) {
            try {
              // A failure here is reported through v with error 304 rather than thrown, so it does
              // not mask the outcome of the send.
              tempFileHandle.K();
            } catch (System.Exception) {
              v(new EngineException(304, "Could not delete temporary file \"" + tempFileHandle.V() + "\"."));
            }

            tempFileHandle = null;
          }

          currentAction = 0;
          ((ITimeoutProvider)this).K();
          ((ILicenseGate)this).V();
        }
      }
    }

    /// <summary>
    /// Attachments are cleared together with the base settings and the stored MIME headers.
    /// </summary>
    protected internal override void ClearSettings() {
      if (this.attachments != null)
        this.attachments.Clear();
      base.ClearSettings();
      extraHeaders = "";
    }

    /// <summary>
    /// Dispatches a named setting. The branch taken when setting.V() is true returns the current
    /// value; the other branch applies the value and falls through to return an empty string.
    /// Unknown names go to the base class, and HTMLComments goes to the parser.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<string> ProcessSettingAsync(CommandArgs setting) {
      if (setting.sG("CurrentDirectory")) {
        if (setting.V()) {
          return DisconnectAsync();
        } else
          SetCurrentDirectory(setting.T());
      } else if (setting.sG("TempFilePath")) {
        if (setting.V()) {
          return IsIdle();
        } else
          SendTextAsync(setting.T());
      } else if (setting.sG("OuterMimeContentType")) {
        if (setting.V()) {
          return GetOuterMimeContentType();
        } else
          SetOuterMimeContentType(setting.T());
      } else if (setting.sG("OverrideFilename")) {
        if (setting.V()) {
          return GetEncodeAttachments().ToString() ?? "";
        } else
          SetEncodeAttachments(setting.K());
      } else if (setting.sG("AttachmentType")) {
        // The attachment index comes from setting.j().
        int index = setting.j();
        if (setting.V()) {
          return ((ly)attachments[index]).by();
        } else
          ((ly)attachments[index]).JR(setting.T());
      } else if (setting.sG("MessageTextEncoding")) {
        if (setting.V()) {
          return messageTextEncoding.ToString() ?? "";
        } else
          messageTextEncoding = setting.d();
      } else if (setting.sG("HTMLComments")) {
        string result = await parser.k(setting);
        return result;
      } else if (setting.sG("UseTempFile")) {
        if (setting.V()) {
          return GetUseTempFile().ToString() ?? "";
        } else
          BuildHeaders(setting.K());
      } else if (setting.sG("AttachmentEncoding")) {
        int index = setting.j();
        if (setting.V()) {
          return ((ly)attachments[index]).bO().ToString() ?? "";
        } else
          ((ly)attachments[index]).C(setting.d());
      } else if (setting.sG("ConvertImgData2CID")) {
        if (setting.V()) {
          return convertImgDataToCid.ToString() ?? "";
        } else
          convertImgDataToCid = setting.K();
      } else if (setting.sG("RemoveStyleContent")) {
        if (setting.V()) {
          return removeStyleContent.ToString() ?? "";
        } else
          removeStyleContent = setting.K();
      } else {
        string result = await base.ProcessSettingAsync(setting);
        return result;
      }

      return "";
    }

    /// <summary>
    /// The stream is read at once, which clears inline parts collected from an earlier source; in
    /// ReadSourceAsync a non-empty sourceHtml is read in place of the stream.
    /// </summary>
    public async System.Threading.Tasks.Task SetSourceStreamAsync(StreamAdapter stream) {
      sourceStream = stream;
      messageTextSet = false;
      await ReadSourceAsync(true);
    }

    /// <summary>
    /// Throws error 303, naming the path, when the FileHandle's P check is false.
    /// </summary>
    private void CheckFileExists(string path) {
      if (!new FileHandle(path).P()) throw new EngineException(303, "File '" + path + "' does not exist.");
    }

    public ObjectList GetAttachments() {
      return this.attachments;
    }

    public ly GetAttachment(int index) {
      this.EnsureAttachment(index);
      return (ly)this.attachments[index];
    }

    /// <summary>
    /// Valid indexes run from 0 to Count-1, and anything else gives error 202; a null slot within
    /// range is filled with a new attachment, so callers never receive null.
    /// </summary>
    internal void EnsureAttachment(int index) {

      if (index < 0 || index >= this.attachments.Count) {
        throw new EngineException(202, "Invalid AttachmentIndex.");
      }

      if (this.attachments[index] == null) {
        this.attachments.K(new ly(), index);
      }

      return;
    }

    public int GetAttachmentCount() {
      return this.attachments.Count;
    }

    /// <summary>
    /// Negative counts are ignored.
    /// </summary>
    private void ResizeAttachments(int count) {
      if (count >= 0) {
        this.attachments.r(count);
      }
    }

    public bool GetEncodeAttachments() {
      return overrideFilename;
    }

    public void SetEncodeAttachments(bool value) {
      overrideFilename = value;
    }

    public async System.Threading.Tasks.Task CloseChannelAsync() {
      await ReadSourceAsync(true);
    }

    /// <summary>
    /// Grows the list by one; GetAttachment then fills the new last slot if it is null before the
    /// path is handed to it.
    /// </summary>
    public async System.Threading.Tasks.Task AddAttachmentAsync(string path) {
      ResizeAttachments(this.GetAttachmentCount() + 1);
      this.GetAttachment(this.GetAttachmentCount() - 1).S(path);
    }

    private void ClearInlineParts() {
      images.Clear();
      this.linkedFiles.Clear();
    }

    /**
     * <summary> Reads the HTML source and fills the plain-text and HTML versions of the message. </summary>
     */
    private async System.Threading.Tasks.Task ReadSourceAsync(bool clearParts) {
      // Inline parts are cleared only when the source itself was replaced, while RefreshTextAsync
      // keeps them. The parse state is reset so that an unclosed PRE or STYLE, or a BASE href,
      // from the previous document does not carry over.
      if (clearParts) ClearInlineParts();

      plainText.q(0);
      htmlText.q(0);
      inPre = false;
      inStyle = false;
      baseHref = "";

      parser.Hb();
      parser.P(p());

      char[] buffer = new char[4096];

      try {
        // A non-empty sourceHtml is read in preference to the stream; a source file, if one is
        // set, is read afterwards into the same output.
        if (sourceHtml.Length > 0 || sourceStream != null) {
          System.IO.TextReader reader;
          if (sourceHtml.Length > 0) {
            reader = new System.IO.StringReader(sourceHtml);
          } else {
            reader = ThreadWaiter.s(sourceStream, aln.L());
          }

          int count;
          while ((count = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0) {
            // With the parser, each chunk goes to the parser created with this builder as its
            // sink; without it, the raw HTML is copied into htmlText and plainText receives
            // nothing.
            if (useParser) {
              await parser.A(buffer, 0, count);
            } else {
              htmlText.QD(buffer, 0, count);
            }
          }
        }

        if (sourceFilePath.Length > 0) {
          StreamAdapter fileStream = null;

          try {
            fileStream = (StreamAdapter)(System.IO.Stream)new UploadStream(new ByteArrayStream(sourceFilePath));
            System.IO.TextReader fileReader = ThreadWaiter.s(fileStream, aln.L());

            int count;
            while ((count = await fileReader.ReadAsync(buffer, 0, buffer.Length)) > 0) {
              if (useParser) {
                await parser.A(buffer, 0, count);
              } else {
                htmlText.QD(buffer, 0, count);
              }
            }
          } finally {
            // The file stream is closed whenever it was opened, and errors while closing it are
            // ignored.
            try {
              if (fileStream != null) fileStream.bt();
            } catch (System.Exception) {
            }

          }
        }
      } catch (System.IO.IOException) {
        // Any IOException while reading the HTML, the stream or the file surfaces as error 305.
        throw new EngineException(305, "Cannot read file.");
      }

      parser.Wo(false);
      // Marks the source as read and any explicitly set plain text as superseded.
      sourceChanged = false;
      messageTextSet = false;
    }

    public lC GetImagePart(int index) {
      this.EnsureImagePart(index);
      return (lC)images[index];
    }

    /// <summary>
    /// Follows the same range rule as EnsureAttachment: an out-of-range index gives error 202, and
    /// a null slot is filled with a new image part.
    /// </summary>
    internal void EnsureImagePart(int index) {
      if (index < 0 || index >= images.Count) {
        throw new EngineException(202, "Inavlid ImageIndex.");
      }

      if (images[index] == null) {
        images.K(new lC(), index);
      }

      return;
    }

    public ObjectList PrepareSessionAsync() {
      return images;
    }

    public string GetHeaderText() {
      return htmlText.q();
    }

    /// <summary>
    /// Only marks the source as changed, so the HTML is read at the next send;
    /// SetSourceStreamAsync, by contrast, reads at once.
    /// </summary>
    public void SetSourceHtml(string html) {
      sourceHtml = html;
      sourceChanged = true;
      messageTextSet = false;
    }

    public string DisconnectAsync() {
      return currentDirectory;
    }

    /// <summary>
    /// An empty directory becomes "." so that ResolvePath never combines a path with an empty base.
    /// </summary>
    public void SetCurrentDirectory(string directory) {
      if (directory.Equals("")) {
        directory = ".";
      }

      currentDirectory = directory;
    }

    /// <summary>
    /// Trims the path; rooted paths are used as they are, and relative ones are resolved against
    /// currentDirectory, which SetSourceFilePath points at the source file's folder.
    /// </summary>
    private string ResolvePath(string path) {
      path = path.Trim();

      if (System.IO.Path.IsPathRooted(path)) {
        return path;
      }

      return new FileHandle(currentDirectory, path).i();
    }

    public string GetSourceFilePath() {
      return sourceFilePath;
    }

    /// <summary>
    /// As with SetSourceHtml, the file is read at the next send. currentDirectory becomes the path
    /// up to and including the last FileHandle.j(), so relative image paths resolve beside the
    /// file.
    /// </summary>
    public void SetSourceFilePath(string path) {
      sourceFilePath = ByteSlicer.N(path);
      sourceChanged = true;
      messageTextSet = false;

      if (path.Length > 0) {
        SetCurrentDirectory(ByteSlicer.g(path, 0, path.LastIndexOf(FileHandle.j(), System.StringComparison.Ordinal) + 1));
      }
    }

    /// <summary>
    /// Builds a content id from a path: letters and digits are kept, and every other character is
    /// added as its integer code, for example '/' as 47 and '.' as 46.
    /// </summary>
    private string EncodeContentId(string value) {
      CipherSuiteWriter result = new CipherSuiteWriter();
      for (int i = 0; i < value.Length; i++) {
        char current = value[i];
        if (char.IsLetterOrDigit(current)) {
          result.sG(current);
        } else {
          result.sG((object)(int)current);
        }
      }

      return result.q();
    }

    /// <summary>
    /// Searches linearly by each entry's GetHost value and returns -1 when there is no match;
    /// ConvertDataUriToContentId also searches with its generated id.
    /// </summary>
    private int IndexOfPart(string path, ObjectList parts) {
      for (int i = 0; i < parts.Count; i++) {
        if (((KerberosTarget)parts[i]).GetHost().Equals(path)) return i;
      }

      return -1;
    }

    /// <summary>
    /// An index of -1, or one out of range, means the path is looked up. If it is not found, a new
    /// entry is added with a content type taken from the extension: "logo.png" gives image/png, and
    /// an unknown extension gives application/binary. Repeated references to the same path
    /// therefore share one part and one content id.
    /// </summary>
    private string GetOrAddPart(int index, ObjectList parts, string path) {
      path = ByteSlicer.N(3, path);
      if (index == -1 || index >= parts.Count) {
        index = IndexOfPart(path, parts);
      }

      if (index == -1) {

        // Add a document

        string extension = path.IndexOf(".", System.StringComparison.Ordinal) >= 0 ? ByteSlicer.cO(path, path.IndexOf(".", System.StringComparison.Ordinal)) : "";

        if (ByteSlicer.cP(extension, ".GIF")) {
          parts.Add(new lC(path, EncodeContentId(path), "image/gif"));
        } else if (ByteSlicer.cP(extension, ".JPG") || ByteSlicer.cP(extension, ".JPEG")) {
          parts.Add(new lC(path, EncodeContentId(path), "image/jpeg"));
        } else if (ByteSlicer.cP(extension, ".PNG")) {
          parts.Add(new lC(path, EncodeContentId(path), "image/png"));
        } else if (ByteSlicer.cP(extension, ".BMP")) {
          parts.Add(new lC(path, EncodeContentId(path), "image/bmp"));
        } else {
          parts.Add(new lC(path, EncodeContentId(path), "application/binary"));
        }

        index = parts.Count - 1;
      }

      // An entry without a content id gets one generated from the path, which is stored so that
      // later references match it.
      string contentId = ((KerberosTarget)parts[index]).GetRealm();
      if (contentId == null)
        ((lC)parts[index]).K(contentId = EncodeContentId(path));
      return contentId;
    }

    /// <summary>
    /// Accepts only "data:&lt;type&gt;;&lt;encoding&gt;,&lt;payload&gt;" with base64 encoding, and
    /// returns "" for anything else, which the caller reports as a conversion failure. For
    /// "data:image/png;base64,..." the media type is "image/png".
    /// </summary>
    private string ConvertDataUriToContentId(string uri) {
      if (!uri.StartsWith("data:", System.StringComparison.Ordinal)) return "";

      // remove data:[; base64],
      uri = ByteSlicer.cO(uri, "data:".Length);
      int separator = uri.IndexOf(";", System.StringComparison.Ordinal);
      if (separator < 0) return "";
      string mediaType = ByteSlicer.g(uri, 0, separator);
      uri = ByteSlicer.cO(uri, separator + 1).Trim();

      separator = uri.IndexOf(",", System.StringComparison.Ordinal);
      if (separator < 0) return "";
      string encoding = ByteSlicer.g(uri, 0, separator).Trim();
      uri = ByteSlicer.cO(uri, separator + 1).Trim();
      if (!ByteSlicer.cP(encoding, "base64")) return "";

      byte[] data = ByteSlicer.X(uri);

      string contentId = "data-" + (EncodeContentId(mediaType)) + "-sha1-" + (ByteSlicer.ch(WT.P(data)));

      // If an image with this id is already in the list, its content id is reused instead of
      // adding a duplicate part.
      int index = IndexOfPart(contentId, images);

      if (index >= 0) return ((KerberosTarget)images[index]).GetRealm();

      images.Add(new lC(data, contentId, mediaType));

      return contentId;
    }

    private string AddImage(int index, string path) {
      return GetOrAddPart(index, images, path);
    }

    private string AddLinkedFile(int index, string path) {
      return GetOrAddPart(index, linkedFiles, path);
    }

    private string GetLinkedFileName(int index) {
      return ((KerberosTarget)linkedFiles[index]).GetHost();
    }

    private string GetLinkedFileType(int index) {
      return ((KerberosTarget)linkedFiles[index]).GetService();
    }

    public override string GetMessageText() {
      return plainText.q();
    }

    /// <summary>
    /// Replaces the plain text and records that it was set explicitly, so that RefreshTextAsync
    /// keeps it in place of text derived from the HTML.
    /// </summary>
    public override void SetMessageText(string text) {
      plainText.q(0);
      if (text != null) plainText.sG(text);
      messageTextSet = true;
    }

    public bool GetUseEncoder() {
      return useParser;
    }

    public void SetUseEncoder(bool value) {
      useParser = value;
    }

    /// <summary>
    /// Joins a base href and a reference. If either one is qm, the other is returned; a
    /// drive-letter path such as "C:\x.gif" is returned unchanged; and a separator is inserted when
    /// needed, so "images" and "a.gif" give "images/a.gif".
    /// </summary>
    private static string CombinePath(string baseDir, string path) {
      if (ByteSlicer.qm(baseDir)) return path;
      if (ByteSlicer.qm(path)) return baseDir;
      if (path.Length > 1 && path[1] == ':') {
        return path;
      }

      // For a reference that starts with a slash, baseDir is kept only up to and including its
      // first slash, and the reference's own leading slash is dropped.
      if (path.StartsWith("/", System.StringComparison.Ordinal) || path.StartsWith("\\", System.StringComparison.Ordinal)) {
        int slash = baseDir.IndexOf("/", System.StringComparison.Ordinal);
        if (slash < 0) slash = baseDir.IndexOf("\\", System.StringComparison.Ordinal);
        if (slash >= 0) baseDir = ByteSlicer.g(baseDir, 0, slash + 1);
        path = ByteSlicer.cO(path, 1);
      }

      if (!baseDir.EndsWith("/", System.StringComparison.Ordinal) && !baseDir.EndsWith("\\", System.StringComparison.Ordinal)) baseDir += "/";

      return baseDir + path;
    }

    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (events != null) events.FireConnectionStatus(connectionEvent, statusCode, description);
    }

    public override void OnPITrail(int direction, string message) {
      if (events != null) events.FirePITrail(direction, message);
    }

    public override void OnStartTransfer(int direction) {
      if (events != null) events.FireStartTransfer(direction);
    }

    /// <summary>
    /// The data is stored in transferData before the event is raised.
    /// </summary>
    public override void OnTransfer(int direction, long bytesTransferred, byte[] data) {
      transferData = data;
      if (events != null) events.FireTransfer(direction, bytesTransferred, dsq[direction].P(bytesTransferred), data);
    }

    public override void OnEndTransfer(int direction) {
      if (events != null) events.FireEndTransfer(direction);
    }

    /// <summary>
    /// Forwards errors to the event sink; AddFieldWithHeader also uses it with code 0 to report a
    /// data URI that could not be converted.
    /// </summary>
    public override void SetScope(int errorCode, string description) {
      if (events != null) events.FireError(errorCode, description);
    }

    public void SetClientId(string text) {
      bool lastWasSpace = false;
      string characters;

      // Starts from whether the text collected so far ends in a space or a newline, so a
      // whitespace run split across calls is still collapsed.
      if (plainText.S() > 0) {
        char last = ByteSlicer.cT(plainText, plainText.S() - 1);
        if (last == ' ' || last == '\n') {
          lastWasSpace = true;
        }
      }
      // With RemoveStyleContent on, text inside STYLE is dropped from both versions.
      if (removeStyleContent && inStyle) return;

      characters = text;
      for (int i = 0; i < characters.Length; i++) {
        char current = characters[i];
        switch (current) {
        case '\t':
        case '\n':
        case '\r':
        case ' ':
          htmlText.sG(current);
          if (inPre) {
            plainText.sG(current);
          } else {
            // This break leaves only the switch, which skips the repeated space.
            if (lastWasSpace) {
              break;
            }

            plainText.sG(' ');
          }

          lastWasSpace = true;
          break;
        case '\u0001':
          plainText.sG('<');
          lastWasSpace = false;
          htmlText.sG("&lt;");
          break;
        case '\u0002':
          plainText.sG('>');
          lastWasSpace = false;
          htmlText.sG("&gt;");
          break;
        case '\u0003':
          plainText.sG('&');
          lastWasSpace = false;
          htmlText.sG("&amp;");
          break;
        // A non-breaking space becomes a space in plainText and counts as whitespace for
        // collapsing.
        case '\u0004':
          plainText.sG(' ');
          lastWasSpace = true;
          htmlText.sG("");
          break;
        case '\u0005':
          plainText.sG('"');
          lastWasSpace = false;
          htmlText.sG("&quot;");
          break;
        default:
          plainText.sG(current);
          lastWasSpace = false;
          htmlText.sG(current);
          break;
        }
      }
    }

    public void SetValue(string name, string value) {
    }

    public void SetFileName(string text) {
    }

    /// <summary>
    /// Makes plainText end in whitespace, then appends the text to htmlText unchanged.
    /// </summary>
    public void SetState(string text) {
      if (plainText.S() > 0) {
        char last = ByteSlicer.cT(plainText, plainText.S() - 1);
        if (last != ' ' && last != '\n') plainText.sG(' ');
      }

      htmlText.sG(text);
    }

    public void AddFile(string entity, string[] replacement) {
      if (ByteSlicer.cP(entity, "lt")) {
        replacement[0] = "\u0001";
      } else if (ByteSlicer.cP(entity, "gt")) {
        replacement[0] = "\u0002";
      } else if (ByteSlicer.cP(entity, "amp")) {
        replacement[0] = "\u0003";
      } else if (ByteSlicer.cP(entity, "nbsp")) {
        replacement[0] = "\u0004";
      } else if (ByteSlicer.cP(entity, "quot")) {
        replacement[0] = "\u0005";
      } else {
      }
    }

    /// <summary>
    /// Writes a start tag back into htmlText with its attributes and adds plain-text layout.
    /// Relative IMG SRC, LINK HREF and BODY BACKGROUND values are replaced by "cid:" references to
    /// parts registered in images or linkedFiles.
    /// </summary>
    public void AddFieldWithHeader(string ns, string uri, string tag, bool isEmpty) {
      htmlText.sG("<").sG(tag);

      bool isImgTag = ByteSlicer.cP(tag, "IMG");
      bool isLinkTag = ByteSlicer.cP(tag, "LINK");
      bool isBodyTag = ByteSlicer.cP(tag, "BODY");
      bool isBaseTag = ByteSlicer.cP(tag, "BASE");
      if (ByteSlicer.cP(tag, "PRE")) inPre = true;
      if (ByteSlicer.cP(tag, "Style")) inStyle = true;

      for (int i = 0; i < parser.c.Count; i++) {
        XmlAttribute2 attribute = (XmlAttribute2)parser.c[i];

        string name = attribute.GetName();
        string value = attribute.GetRawValue();
        if (value.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("file:///", System.StringComparison.Ordinal)) {
          value = ByteSlicer.cO(value, 8);
        }

        htmlText.sG(" " + name);
        if (value.Length > 0) {
          // A value counts as a URI if it contains "://", or, once a BASE href is set and the
          // value is not a data URI, if that href contains it; URI values are left as references.
          bool isUri = value.IndexOf("://", System.StringComparison.Ordinal) >= 0;
          if (!isUri && !ByteSlicer.qm(baseHref) && !value.StartsWith("data:", System.StringComparison.Ordinal)) isUri = baseHref.IndexOf("://", System.StringComparison.Ordinal) >= 0;
          // Single quotes delimit the value when it contains a double quote after its first
          // character; otherwise double quotes are used.
          char quote = value.IndexOf("\"", System.StringComparison.Ordinal) > 0 ? '\'' : '"';
          htmlText.sG("=" + quote);
          // Data URIs are turned into image parts only when ConvertImgData2CID is on; otherwise
          // they are kept inline as written.
          if (isImgTag && !isUri && ByteSlicer.cP(name, "SRC")) {
            if (value.StartsWith("data:", System.StringComparison.Ordinal)) {
              if (convertImgDataToCid) {
                string contentId = ConvertDataUriToContentId(value);
                if (ByteSlicer.qm(contentId))
                  SetScope(0, "Failed to convert IMG data to CID: " + value);
                else
                  htmlText.sG("cid:" + contentId);
              } else {
                htmlText.sG(value);
              }
            } else {
              htmlText.sG("cid:" + (AddImage(-1, CombinePath(baseHref, value))));
            }
          } else if (isLinkTag && !isUri && (ByteSlicer.cP(name, "HREF")) && (value[0] != '/')) {
            htmlText.sG("cid:" + (AddLinkedFile(-1, CombinePath(baseHref, value))));
          } else if (isBodyTag && !isUri && ByteSlicer.cP(name, "BACKGROUND")) {
            if (IsImageFile(value)) {
              htmlText.sG("cid:" + (AddImage(-1, CombinePath(baseHref, value))));
            } else {
              htmlText.sG("cid:" + (AddLinkedFile(-1, CombinePath(baseHref, value))));
            }
          } else if (isBaseTag && (ByteSlicer.cP(name, "HREF"))) {
            baseHref = value;
            htmlText.sG(value);
          } else {
            // Other values are copied, with entity markers turned back into their entities.
            for (int j = 0; j < value.Length; j++) {
              char current = value[j];
              switch (current) {
              case '\u0001':
                htmlText.sG("&lt;");
                break;
              case '\u0002':
                htmlText.sG("&gt;");
                break;
              case '\u0003':
                htmlText.sG("&amp;");
                break;
              case '\u0004':
                htmlText.sG("");
                break;
              case '\u0005':
                htmlText.sG("&quot;");
                break;
              default:
                htmlText.sG((current));
                break;
              }
            }
          }

          htmlText.sG(quote);
        }
      }

      htmlText.sG(">");
      // P starts a blank line in plainText and the listed block-level tags start a single line
      // break; TD, TH and list or definition items are then indented by two spaces, so LI gives a
      // line break followed by two spaces.
      if (ByteSlicer.cP(tag, "P")) {
        plainText.sG("\r\n\r\n");
      } else if (ByteSlicer.cP(tag, "BR") || ByteSlicer.cP(tag, "LI") || ByteSlicer.cP(tag, "DT") || ByteSlicer.cP(tag, "DD") || ByteSlicer.cP(tag, "UL") || ByteSlicer.cP(tag, "H1") || ByteSlicer.cP(tag, "H2") || ByteSlicer.cP(tag, "H3") || ByteSlicer.cP(tag, "H4") || ByteSlicer.cP(tag, "H5") || ByteSlicer.cP(tag, "H6") || ByteSlicer.cP(tag, "H7") || ByteSlicer.cP(tag, "H8") || ByteSlicer.cP(tag, "H9") || ByteSlicer.cP(tag, "DIV") || ByteSlicer.cP(tag, "OL") || ByteSlicer.cP(tag, "TR")) {
        plainText.sG("\r\n");
      }

      if (ByteSlicer.cP(tag, "TD") || ByteSlicer.cP(tag, "TH") || ByteSlicer.cP(tag, "LI") || ByteSlicer.cP(tag, "DT") || ByteSlicer.cP(tag, "DD")) {
        plainText.sG("  ");
      }
    }

    /// <summary>
    /// Handles an end tag: it leaves PRE or STYLE mode and writes the closing tag unless isEmpty is
    /// set.
    /// </summary>
    public void AddField(string ns, string uri, string tag, bool isEmpty) {
      if (ByteSlicer.cP(tag, "PRE")) {
        inPre = false;
      }

      if (ByteSlicer.cP(tag, "Style")) {
        inStyle = false;
      }

      if (!isEmpty) {
        htmlText.sG("</" + tag + ">");
      }
    }

    /// <summary>
    /// This and the next three methods write processing instructions, comments, bracketed sections
    /// and declarations back into htmlText, so the HTML version keeps them.
    /// </summary>
    public void SetCharset(string instruction) {
      htmlText.sG("<?" + instruction + ">");
    }

    public void SetPassword(string comment) {
      htmlText.sG("<!--" + comment + "-->");
    }

    /// <summary>
    /// Keywords that start with "if", or equal endif, are written as bracketed markers without the
    /// text; other keywords wrap the text.
    /// </summary>
    public void SetHeader(string keyword, string text) {
      if (keyword.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("if", System.StringComparison.Ordinal) || ByteSlicer.cP(keyword, "endif")) {
        htmlText.sG("<![" + keyword + "]>");
      } else {
        htmlText.sG("<![ " + keyword + " [" + text + "]]>");
      }
    }

    public void SetBoundary(string declaration) {
      htmlText.sG("<!" + declaration + ">");
    }

    /// <summary>
    /// Checks the trimmed path's extension, ignoring case, against jpg, jpeg, png, gif and bmp; the
    /// result decides whether a BODY BACKGROUND becomes an image or a linked file.
    /// </summary>
    private bool IsImageFile(string path) {
      path = path.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
      if (path.EndsWith(".jpg", System.StringComparison.Ordinal) || path.EndsWith(".bmp", System.StringComparison.Ordinal) || path.EndsWith(".png", System.StringComparison.Ordinal) || path.EndsWith(".gif", System.StringComparison.Ordinal) || path.EndsWith(".jpeg", System.StringComparison.Ordinal)) {
        return true;
      } else {
        return false;
      }
    }
  }

}
