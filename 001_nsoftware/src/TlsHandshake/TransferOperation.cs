/*
 * Holds the settings of an HTTP file transfer and drives the transfer itself. Settings cover a
 * local path or caller streams, fragment size, resume offset and range, encryption and
 * compression, and they can be set through typed setters or named config entries in
 * HandleRequestAsync. Uploads are read fragment by fragment in UploadChunkAsync, with an optional
 * running hash. Downloads go to a file, a stream or memory; encrypted or compressed downloads pass
 * through a wrapping stream or a temp file that ProcessPendingAsync decodes with
 * TransferToStreamAsync. ExecuteRequestAsync sends each request and routes the body either to
 * ParseErrorAsync on failure or to ApplyAsync on success. Transport callbacks are forwarded to the
 * owner's event sink and drive a progress state machine in shared fields, so StartProgress or
 * BeginProgressScope must run before the callbacks for any progress to be reported.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Text;
using System.IO;

#pragma warning disable CS0108 // hides inherited member

namespace TlsHandshake
{
  /// <summary>
  /// Subclasses supply SendRequestAsync, ParseErrorAsync and ApplyAsync. The constants below are
  /// the shared codes for states, cipher ids, HTTP actions, error numbers and query parameter
  /// names.
  /// </summary>
  internal abstract class TransferOperation : HttpConnection
  {
    public const int StateIdle = 0;
    public const int StateStarted = 1;
    public const int StatePaused = 2;
    public const int StateFinished = 3;
    public const int StateFailed = 4;
    public const int StateCancelled = 5;

    /// <summary>
    /// Cipher ids stored in EncryptionAlgorithm. SetEncryptionAlgorithm accepts exactly 0 through
    /// 12, and GetAlgorithmName maps each id to the name handed to CryptoProvider.
    /// </summary>
    public const int AlgorithmAes = 0;
    public const int AlgorithmBlowfish = 1;
    public const int AlgorithmCast5 = 2;
    public const int AlgorithmDes = 3;
    public const int AlgorithmIdea = 4;
    public const int AlgorithmRc2 = 5;
    public const int AlgorithmRc4 = 6;
    public const int AlgorithmXxtea = 7;
    public const int Algorithm3Des = 8;
    public const int AlgorithmTwofish = 9;
    public const int AlgorithmRijndael = 10;
    public const int AlgorithmChaCha20 = 11;
    public const int AlgorithmSalsa20 = 12;

    /// <summary>
    /// Password KDF selector. DeriveKeyAndIv branches on exactly these two values, and
    /// SetEncryptionPasswordKdf rejects anything outside 0..1.
    /// </summary>
    protected internal const int KdfPbkdf2 = 0;
    protected internal const int KdfSha256 = 1;

    /// <summary>
    /// Read buffer used by TransformStreamAsync and by the plain copy loop in
    /// TransferToStreamAsync: 256 * 1024 = 262144 bytes.
    /// </summary>
    public const int BufferSize = 256 * 1024;

    public const int ModeUpload = 0;
    public const int ModeDownload = 1;

    public const string PathSeparator = "/";
    public const string AltPathSeparator = "\\";
    public const string JsonMediaType = "application/json";
    public const string OctetMediaType = "application/octet-stream";
    public const string XmlMediaType = "application/xml";
    /// <summary>
    /// Default upload fragment is 10 * 1024 * 1024 = 10485760 bytes; SetFragmentSize enforces 1
    /// through Int32.MaxValue.
    /// </summary>
    public const int DefaultFragmentSize = 10 * 1024 * 1024;
    public const int MinFragmentSize = 1;
    public const int MaxFragmentSize = 2147483647;
    public const string HeaderContentLength = "Content-Length";
    public const string HeaderContentMd5 = "Content-MD5";
    public const string HeaderETag = "ETag";
    public const string HeaderIfMatch = "If-Match";
    public const string HeaderLastModified = "Last-Modified";
    public const string HeaderLocation = "Location";
    public const string HeaderRange = "Range";
    public const string HeaderXMsRange = "x-ms-range";

    /// <summary>
    /// Actions beyond the plain verbs. ExecuteRequestAsync sends 7, 8 and 9 as action 5 with the
    /// verb string overridden.
    /// </summary>
    public const int ActionPatch = 7;
    public const int ActionMove = 8;
    public const int ActionOptions = 9;

    public const string TokenDelimiter = "<#[|]#>";

    /// <summary>
    /// Error numbers thrown with MailException by this class, e.g. ErrorFileExists from
    /// CheckOverwrite and ErrorTempFileRequired from BeginTransferCore.
    /// </summary>
    public const int ErrorUnknown = 600;
    public const int ErrorUnsupported = 601;
    public const int ErrorNotTransferred = 602;
    public const int ErrorInvalidState3 = 603;
    public const int ErrorNullArgument = 604;
    public const int ErrorInvalidData = 605;
    public const int ErrorAborted = 606;
    public const int ErrorUnexpectedEnd = 607;
    public const int ErrorFileExists = 608;
    public const int ErrorEncryptedStream = 609;
    public const int ErrorTempFileRequired = 610;
    public const int ErrorFileIo = 611;
    public const int ErrorStreamIo = 612;

    // KNOWN URL PARAMETERS
    public const string Comp = "comp";

    public const string Delimiter = "delimiter";

    public const string Description = "description";

    public const string Fields = "fields";

    public const string File = "file";

    public const string Folder = "folder";

    public const string Id = "id";

    public const string Limit = "limit";

    public const string Marker = "marker";

    public const string MaxResults = "maxresults";

    public const string Name = "name";

    public const string Offset = "offset";

    public const string Op = "op";

    public const string Path = "path";

    public const string Prefix = "prefix";

    public const string Query3 = "query";

    public const string Recursive = "recursive";

    public const string RestType = "restype";

    public const string Type = "type";

    public const string Include = "include";

    /// <summary>
    /// Byte-order mark that ReadResponseBody strips from the front of a response body before
    /// decoding it as text.
    /// </summary>
    public static byte[] Utf8Bom = new byte[3] { 0xEF, 0xBB, 0xBF };

    public const int ModeRead = 0;
    public const int ModeWrite = 1;
    public const int ModeAppend = 2;

    public const long UnknownSize = -1;

    public const string JsonIdPath = "/json/id";

    public const int LogLevelOff = 0;
    public const int LogLevelError = 1;
    public const int LogLevelInfo = 2;
    public const int LogLevelDebug = 3;

    /* Protected Fields */
    protected internal bool AccumulatePages = false; // accumulatepages
    /// <summary>
    /// When set, WriteBlockAsync calls FlushBuffer for every received block whose status line does
    /// not start with 4 or 5.
    /// </summary>
    private bool allowTransferEventOnly = false; // allowtransfereventonly
    /// <summary>
    /// Passed to SetRangeOffset by BeginProgressReport(true). It can be set only through the
    /// TransferredDataLimit config entry.
    /// </summary>
    protected internal long TransferredDataLimit = 0; // transferreddatalimit
    protected internal int EncryptionAlgorithm = 0; // encryptionalgorithm
    protected internal int EncryptionPasswordKdf = 0; // encryptionpasswordkdf
    /// <summary>
    /// Bytes per upload chunk. UploadChunkAsync also uses it to compute chunkCount and the index of
    /// the first chunk when resuming.
    /// </summary>
    protected internal int FragmentSize = 0; // fragmentsize
    protected internal bool Overwrite = false; // overwrite
    /// <summary>
    /// When true, progress counts include StartByte, so a resumed transfer reports its position
    /// from the start of the file; when false, StartByte is subtracted from the total.
    /// </summary>
    protected internal bool ProgressAbsolute; // progressabsolute
    /// <summary>
    /// Minimum percent change between two progress events. A value of 0 fires on every callback.
    /// </summary>
    protected internal int ProgressStep = 0; // progressstep
    /// <summary>
    /// Resume offset. Upload reads skip this many bytes, download ranges are shifted by it, and
    /// UploadChunkAsync sets it back to 0 when it finishes.
    /// </summary>
    protected internal long StartByte = 0; // startbyte
    protected internal bool AllowEmptyUpload = false;
    /// <summary>
    /// 0 means no compression. Values 1 to 3 reach the codec streams as 0 to 2.
    /// </summary>
    private int compressionMethod = 0; // compressionmethod
    /// <summary>
    /// The owner, cast in the constructor. While it is null, every event-forwarding method returns
    /// without doing anything.
    /// </summary>
    private IBaseEventSink eventSink = null;
    /// <summary>
    /// Download target stream. It is exclusive with a local path: attaching a stream clears Source,
    /// and setting a path detaches the stream.
    /// </summary>
    protected internal Common.StreamAdapter InputStream = null; // downloadstream
    /// <summary>
    /// Upload source stream. ProcessFileAsync also hashes it and GetRemainingLength measures it.
    /// </summary>
    protected internal Common.StreamAdapter OutputStream = null; // uploadstream
    protected internal bool EnableRequestLog = false;
    /// <summary>
    /// Fragment totals for the current upload, reported to ProcessChunkAsync and reset to 0 once
    /// the upload ends.
    /// </summary>
    private int chunkCount = 0; // numchunks
    private int chunksUploaded = 0; // numchunksuploaded
    /// <summary>
    /// Set by CloseAsync2 and consumed once by ThrowIfInterrupted. ExecuteRequestAsync clears it
    /// before every request.
    /// </summary>
    private bool interrupted = false; // interrupted

    protected internal bool SkipExisting = false;
    /// <summary>
    /// Progress state: 0 idle, 1 upload armed, 2 upload running, 3 download armed, 4 download
    /// running. ReportProgressAsync moves it forward, and ResetProgress returns it to 0.
    /// </summary>
    private int progressMode = 0;
    /// <summary>
    /// Bytes finished before the current request. progressBase + progressCurrent is the reported
    /// position, and after a reset all three counters hold -1 as "unset".
    /// </summary>
    private long progressBase = 0;
    /// <summary>
    /// Percent of the last fired event. It is reset to -1, so the first check sees 0 - (-1) = 1 and
    /// fires whenever ProgressStep is 0 or 1.
    /// </summary>
    private int lastPercent = 0;
    private long progressCurrent;
    /// <summary>
    /// Nesting depth of BeginProgressScope. Only the outermost scope sets the counters up, and only
    /// returning to depth 0 resets them.
    /// </summary>
    private int progressDepth = 0;
    private long progressTotal = 0;

    /// <summary>
    /// File where encrypted or compressed downloads land before ProcessPendingAsync decodes them.
    /// BeginTransferCore generates one when this is empty and the transfer is not a resume.
    /// </summary>
    protected internal TextBuffer DownloadTempFile = new TextBuffer(); // downloadtempfile
    protected internal TextBuffer EncryptionIv = new TextBuffer(); // encryptioniv
    protected internal TextBuffer EncryptionKey = new TextBuffer(); // encryptionkey
    protected internal TextBuffer EncryptionPassword = new TextBuffer(); // encryptionpassword
    /// <summary>
    /// Local file context. Its path is the local file in both directions: the upload source and the
    /// download target.
    /// </summary>
    protected internal ResponseContext Source = new ResponseContext(); // localfile
    protected internal TextBuffer Range = new TextBuffer(); // range
    protected internal TextBuffer RawRequest = new TextBuffer(); // rawrequest
    protected internal TextBuffer RawResponse = new TextBuffer(); // rawresponse
    /// <summary>
    /// Directory handed to LocalFile.CreateTemp by GenerateTempPath.
    /// </summary>
    protected internal TextBuffer TempPath = new TextBuffer(); // temppath
    protected internal bool OAuthResetData = true;
    /// <summary>
    /// RequestHeaders keeps repeated names. ExtraHeaders replaces the value of an entry that
    /// already has the same name; see AddEntry.
    /// </summary>
    protected internal Common.ObjectList RequestHeaders = new Common.ObjectList();
    protected internal Common.ObjectList ExtraHeaders = new Common.ObjectList();
    protected internal TextBuffer TempBuffer = new TextBuffer();
    /// <summary>
    /// Shared by ProcessFileAsync and HashStreamAsync. It holds one digest at a time, so those
    /// calls must not overlap.
    /// </summary>
    private CryptoProvider hashProvider = new CryptoProvider();

    /* Constructor/Destructor */
    public TransferOperation(object owner, object options) : base(owner, options)
    {
      // Events are delivered only when the owner implements IBaseEventSink.
      if (owner is IBaseEventSink)
      {
        eventSink = (IBaseEventSink)owner;
      }
      // The same reset runs again from InterruptAsync, so construction and interruption leave the
      // same state.
      ResetDefaults();
    }

    /* Abstracted Methods */
    protected internal abstract System.Threading.Tasks.Task SendRequestAsync(string url, int action, byte[] body, int length, bool parseResponse);
    /// <summary>
    /// Called by ExecuteRequestAsync with a non-empty error body; the original failure is rethrown
    /// after it returns.
    /// </summary>
    protected internal abstract System.Threading.Tasks.Task ParseErrorAsync(TextBuffer errorBody);

    /// <summary>
    /// Receives the decoded body of a successful request when parseResponse is true.
    /// </summary>
    protected internal abstract System.Threading.Tasks.Task ApplyAsync(TextBuffer response);

    /// <summary>
    /// Returns every setting, buffer and counter to its default. AccumulatePages ends up true here
    /// even though its field initializer is false, because this runs from the constructor.
    /// </summary>
    private void ResetDefaults()
    {
      AccumulatePages = true; // accumulatepages
      EnableRequestLog = false;
      InputStream = null; // downloadstream
      TransferredDataLimit = 0; // transferreddatalimit
      EncryptionAlgorithm = 0; // encryptionalgorithm
      EncryptionPasswordKdf = 0; // encryptionpasswordkdf
      chunkCount = 0; // numchunks
      chunksUploaded = 0; // numchunksuploaded
      FragmentSize = DefaultFragmentSize; // fragmentsize
      interrupted = false; // interrupted
      Overwrite = false; // overwrite
      ProgressAbsolute = true; // progressabsolute
      progressDepth = 0;
      ProgressStep = 1; // progressstep
      SkipExisting = false;
      StartByte = 0; // startbyte
      OutputStream = null; // uploadstream
      AllowEmptyUpload = false;
      // At construction progressDepth is 0, so this call's decrement goes below zero and
      // ResetProgress clears every progress counter to -1.
      EndProgressScope();
      ClearLogBuffers();

      /* Reset constants */
      ResetConstants(DefaultConstants);

      /* User-defined Property Data */
      DownloadTempFile.Clear(); // downloadtempfile
      EncryptionIv.Clear(); // encryptioniv
      EncryptionKey.Clear(); // encryptionkey
      EncryptionPassword.Clear(); // encryptionpassword
      Source.Clear(); // localfile
      RequestHeaders.Clear();
      ExtraHeaders.Clear();
      Range.Clear(); // range
      TempBuffer.Clear();
      TempPath.Clear(); // temppath

      SetEndOfStream(true);

      allowTransferEventOnly = false; // allowtransfereventonly
      // Bodies and request strings are decoded and encoded as UTF-8 unless this is changed later.
      TextEncoding.SetCodePage("utf-8");
      TextEncoding.SetCharset("utf-8");

      compressionMethod = 0;
    }

    /* Property Accessors/Mutators */
    public int GetEncryptionAlgorithm()
    {
      // The setter below is the only guard; the field itself is set directly by ResetDefaults.
      return this.EncryptionAlgorithm; // encryptionalgorithm
    }
    public void SetEncryptionAlgorithm(int algorithm)
    {
      // Accepts AlgorithmAes (0) through AlgorithmSalsa20 (12). For example, 13 or -1 throws code
      // 202.
      if ((algorithm < 0 || algorithm > AlgorithmSalsa20))
      {
        throw new MailException(202, "Invalid encryption algorithm.");
      }
      EncryptionAlgorithm = algorithm;
    }

    public string GetEncryptionIv()
    {
      return this.EncryptionIv.GetString(); // encryptioniv
    }

    public void SetEncryptionIv(string value)
    {

      this.EncryptionIv.SetString(value);
    }

    public string GetEncryptionKey()
    {
      return this.EncryptionKey.GetString(); // encryptionkey
    }

    public void SetEncryptionKey(string value)
    {

      this.EncryptionKey.SetString(value);
    }

    public string GetEncryptionPassword()
    {
      return this.EncryptionPassword.GetString(); // encryptionpassword
    }

    public void SetEncryptionPassword(string value)
    {

      this.EncryptionPassword.SetString(value);
    }

    public int GetEncryptionPasswordKdf()
    {
      return this.EncryptionPasswordKdf; // encryptionpasswordkdf
    }
    public void SetEncryptionPasswordKdf(int kdf)
    {
      if ((kdf < 0 || kdf > 1))
      {
        throw new MailException(202, "Invalid KDF algorithm.");
      }
      EncryptionPasswordKdf = kdf;
    }

    public virtual int GetFragmentSize()
    {
      return this.FragmentSize; // fragmentsize
    }

    public virtual void SetFragmentSize(int size)
    {
      // For example, 0 throws while 1 is stored. The upper bound equals Int32.MaxValue, so only
      // values below 1 can fail in practice.
      if ((size < 1 || size > MaxFragmentSize))
      {
        throw new MailException(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
      }
      FragmentSize = size;
    }

    public string GetLocalFile()
    {
      return GetLocalPath(); // localfile
    }
    /// <summary>
    /// A non-empty path detaches both streams, leaving the local file as the only source and
    /// target. An empty path leaves any attached stream in place.
    /// </summary>
    public void SetLocalPath(string path)
    {
      Source.SetPath(path);
      if (Source.PathLength() != 0)
      {
        SetInputStream(null);
        SetOutputStream(null);
      }
    }

    public string GetLocalPath()
    {
      return Source.GetPath(); // localfile
    }
    public ResponseContext GetSource()
    {
      return Source;
    }
    /// <summary>
    /// Copies the whole context into Source. Like SetLocalPath, it detaches both streams when the
    /// context carries a path.
    /// </summary>
    public async System.Threading.Tasks.Task RunTransferAsync(ResponseContext context)
    {
      Source.CopyFrom(context);

      if (Source.PathLength() != 0)
      {
        await SetInputStreamAsync(null).ConfigureAwait(false);
        await SetOutputStreamAsync(null).ConfigureAwait(false);
      }
    }

    protected internal virtual void OnSourceSet(ResponseContext context)
    {
    }

    public bool GetOverwrite()
    {
      return this.Overwrite; // overwrite
    }

    public void SetOverwrite(bool value)
    {

      this.Overwrite = value;
    }

    public int GetProgressStep()
    {
      return this.ProgressStep; // progressstep
    }

    public void SetProgressStep(int step)
    {
      // Percent steps from 0 to 99; 0 makes FireProgressIfDueAsync report on every callback.
      if ((step < 0 || step > 99))
      {
        throw new MailException(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
      }
      ProgressStep = step;
    }

    public long GetStartByte()
    {
      return this.StartByte; // startbyte
    }

    public void SetStartByte(long value)
    {
      // Negative values clamp to 0, so -5 is stored as 0.
      this.StartByte = value < 0 ? 0 : value;
    }

    public bool GetAllowEmptyUpload()
    {
      return this.AllowEmptyUpload;
    }

    public void SetAllowEmptyUpload(bool value)
    {

      this.AllowEmptyUpload = value;
    }

    public void SetCompressionMethod(int method)
    {
      // 0 disables compression; 1 to 3 select the codec variant, which is passed on as method - 1.
      if ((method < 0 || method > 3))
      {
        throw new MailException(202, "Invalid compression method.");
      }
      compressionMethod = method;
    }

    public int GetCompressionMethod()
    {
      return compressionMethod;
    }

    /// <summary>
    /// Interrupts the base first, then clears the range offset and all settings. A later transfer
    /// therefore starts from defaults instead of resuming.
    /// </summary>
    public override async System.Threading.Tasks.Task InterruptAsync()
    {
      await base.InterruptAsync().ConfigureAwait(false);
      SetRangeOffset(0);
      ResetDefaults();
    }

    /// <summary>
    /// Handles named config entries. A flag entry reads the current value back as text; any other
    /// entry parses its value, stores it through the same validated setter and returns an empty
    /// string. Names not matched here fall through to the base.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<string> HandleRequestAsync(ConfigEntry entry)
    {

      if (entry.KeyEquals("AccumulatePages"))
      {
        if (entry.IsFlag())
        {
          return this.AccumulatePages ? "True" : "False"; // accumulatepages
        }
        AccumulatePages = entry.GetBool(); // accumulatepages
        return "";
      }

      if (entry.KeyEquals("AllowTransferEventOnly"))
      {
        if (entry.IsFlag())
        {
          return this.allowTransferEventOnly ? "True" : "False"; // allowtransfereventonly
        }
        allowTransferEventOnly = entry.GetBool(); // allowtransfereventonly
        return "";
      }

      if (entry.KeyEquals("DownloadTempFile"))
      {
        if (entry.IsFlag())
        {
          return this.DownloadTempFile.GetString(); // downloadtempfile
        }
        this.DownloadTempFile.SetString(entry.GetValue()); // downloadtempfile
        return "";
      }

      if (entry.KeyEquals("EncryptionIV"))
      {
        if (entry.IsFlag())
        {
          return this.GetEncryptionIv(); // encryptioniv
        }
        this.SetEncryptionIv(entry.GetValue()); // encryptioniv
        return "";
      }

      if (entry.KeyEquals("EncryptionKey"))
      {
        if (entry.IsFlag())
        {
          return this.GetEncryptionKey(); // encryptionkey
        }
        this.SetEncryptionKey(entry.GetValue()); // encryptionkey
        return "";
      }

      if (entry.KeyEquals("EncryptionPasswordKDF"))
      {
        if (entry.IsFlag())
        {
          return this.GetEncryptionPasswordKdf().ToString(); // encryptionpasswordkdf
        }
        this.SetEncryptionPasswordKdf(entry.GetInt()); // encryptionpasswordkdf
        return "";
      }

      if (entry.KeyEquals("FragmentSize"))
      {
        if (entry.IsFlag())
        {
          return this.GetFragmentSize().ToString(); // fragmentsize
        }
        this.SetFragmentSize(entry.GetInt()); // fragmentsize
        return "";
      }

      // Acts only on the flag form. It closes through the base directly, so the interrupted flag
      // that this class's CloseAsync2 sets is not raised.
      if (entry.KeyEquals("Interrupt"))
      {
        if (entry.IsFlag())
        {
          await base.CloseAsync2().ConfigureAwait(false);
        }
        return "";
      }

      if (entry.KeyEquals("ProgressAbsolute"))
      {
        if (entry.IsFlag())
        {
          return this.ProgressAbsolute ? "True" : "False"; // progressabsolute
        }
        ProgressAbsolute = entry.GetBool(); // progressabsolute
        return "";
      }

      if (entry.KeyEquals("ProgressStep"))
      {
        if (entry.IsFlag())
        {
          return this.GetProgressStep().ToString(); // progressstep
        }
        this.SetProgressStep(entry.GetInt()); // progressstep
        return "";
      }

      // The raw logs are read-only and require buffering. Setting them returns an empty string and
      // changes nothing.
      if (entry.KeyEquals("RawRequest") || entry.KeyEquals("FullRequest"))
      {
        if (!this.IsBuffering())
        {
          throw new MailException(ErrorNotTransferred, "You must set TransferredRequest to On first.");
        }
        if (!entry.IsFlag())
        {
          return "";
        }
        return this.RawRequest.GetString(); // rawrequest
      }

      if (entry.KeyEquals("RawResponse") || entry.KeyEquals("FullResponse"))
      {
        if (!this.IsBuffering())
        {
          throw new MailException(ErrorNotTransferred, "You must set TransferredRequest to On first.");
        }
        if (!entry.IsFlag())
        {
          return "";
        }
        return this.RawResponse.GetString(); // rawresponse
      }

      if (entry.KeyEquals("TempPath"))
      {
        if (entry.IsFlag())
        {
          return this.TempPath.GetString(); // temppath
        }
        this.TempPath.SetString(entry.GetValue()); // temppath
        return "";
      }

      if (entry.KeyEquals("TransferredDataLimit"))
      {
        if (entry.IsFlag())
        {
          return this.TransferredDataLimit.ToString(); // transferreddatalimit
        }
        this.TransferredDataLimit = entry.GetLong(); // transferreddatalimit
        return "";
      }

      if (entry.KeyEquals("OAuthResetData"))
      {
        if (entry.IsFlag())
        {
          // bool.ToString yields "True" or "False", the same text the other boolean entries
          // return.
          return this.OAuthResetData.ToString();
        }
        this.OAuthResetData = entry.GetBool();
        return "";
      }
      /* END PROPERTY LIST */

      /* User-defined (custom) and unknown properties */
      return await base.HandleRequestAsync(entry).ConfigureAwait(false);
    }


    /// <summary>
    /// Records the interruption before closing, so the next ThrowIfInterrupted call raises it.
    /// </summary>
    public override async System.Threading.Tasks.Task CloseAsync2()
    {
      this.interrupted = true;
      await base.CloseAsync2().ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task SetInputStreamAsync(Common.StreamAdapter stream)
    {
      // Attaching a non-null stream clears Source so the stream and the local file stay exclusive.
      // Passing null only detaches the stream.
      this.InputStream = stream;
      if (this.InputStream != null)
      {
        Source.Clear();
      }
    }
    public void SetInputStream(Common.StreamAdapter stream)
    {
      // Synchronous twin of SetInputStreamAsync, with the same rule.
      InputStream = stream;
      if (InputStream != null)
      {
        Source.Clear();
      }
    }
    public async System.Threading.Tasks.Task SetOutputStreamAsync(Common.StreamAdapter stream)
    {
      // A non-null upload stream clears Source just as the download stream does.
      this.OutputStream = stream;
      if (this.OutputStream != null)
      {
        Source.Clear();
      }
    }
    public void SetOutputStream(Common.StreamAdapter stream)
    {
      OutputStream = stream;
      if (OutputStream != null)
      {
        Source.Clear();
      }
    }

    /* Controlling methods */
    protected internal void ThrowIfInterrupted()
    {
      // The flag is cleared before throwing, so one interruption produces exactly one exception.
      if (interrupted)
      {
        interrupted = false;
        throw new MailException(ErrorInterrupted, "Interrupted.");
      }
    }
    /// <summary>
    /// Case-insensitive map from verb to action: GET 1, POST 2, HEAD 3, PUT 5, DELETE 6, PATCH 7,
    /// MOVE 8. Code 4 is never produced, and any other verb, such as OPTIONS, returns
    /// defaultAction.
    /// </summary>
    protected internal int ParseHttpMethod(string method, int defaultAction)
    {
      if ((CompareIgnoreCase("GET", method) == 0))
      {
        return 1;
      }
      if ((CompareIgnoreCase("POST", method) == 0))
      {
        return 2;
      }
      if ((CompareIgnoreCase("HEAD", method) == 0))
      {
        return 3;
      }
      if ((CompareIgnoreCase("PUT", method) == 0))
      {
        return 5;
      }
      if ((CompareIgnoreCase("DELETE", method) == 0))
      {
        return 6;
      }
      if ((CompareIgnoreCase("PATCH", method) == 0))
      {
        return 7;
      }
      if ((CompareIgnoreCase("MOVE", method) == 0))
      {
        return 8;
      }
      return defaultAction;
    }

    /// <summary>
    /// Inverse of ParseHttpMethod. Codes 4 and 9, and any code outside the mapped set, throw 202.
    /// </summary>
    protected internal void WriteHttpMethod(int action, TextBuffer output)
    {
      switch (action)
      {
        case 1:
          output.SetString("GET");
          break;
        case 2:
          output.SetString("POST");
          break;
        case 3:
          output.SetString("HEAD");
          break;
        case 5:
          output.SetString("PUT");
          break;
        case 6:
          output.SetString("DELETE");
          break;
        case 7:
          output.SetString("PATCH");
          break;
        case 8:
          output.SetString("MOVE");
          break;
        default:
          throw new MailException(202, "Invalid HTTP action.");
      }
    }


    protected internal bool IsProgressActive()
    {
      return (progressMode != 0);
    }

    /// <summary>
    /// A negative position, which GetOutputPosition returns when no stream is attached, is ignored.
    /// Callers can therefore pass that result back without checking it.
    /// </summary>
    protected internal void SeekOutput(long position)
    {
      if (OutputStream != null && position >= 0)
      {
        try
        {
          OutputStream.baseStream.Seek(position, System.IO.SeekOrigin.Begin);
        }
        catch (IOException ex)
        {
          throw new MailException(ErrorStreamIo, MailException.GetMessage(ex));
        }
      }
    }
    /// <summary>
    /// Returns -1 when there is no stream. A non-seekable stream throws, because ProcessFileAsync
    /// must restore the position after it reads the stream to the end.
    /// </summary>
    protected internal long GetOutputPosition()
    {
      if (OutputStream == null)
      {
        return -1;
      }
      else if (!OutputStream.IsSeekable())
      {
        throw new MailException(ErrorStreamIo, "Upload stream must support seeking.");
      }
      else
      {
        return OutputStream.baseStream.Position;
      }
    }

    protected internal void BeginProgressReport(bool limited)
    {
      // Uses TransferredDataLimit only for downloads started through BeginTransferCore;
      // ResetTransferState passes false to clear the offset back to 0.
      SetRangeOffset(limited ? TransferredDataLimit : 0);
    }

    /// <summary>
    /// Hashes the first available source in this order: data, filePath, the upload stream, the
    /// local file, then fallback. The digest goes into result as hex text, or as raw bytes when
    /// asHex is false. An unknown algorithm throws 2801, and any other failure is wrapped in
    /// MailException.
    /// </summary>
    protected internal async System.Threading.Tasks.Task ProcessFileAsync(string algorithm, string filePath, BinaryBuffer data, BinaryBuffer fallback, bool closeStream, bool asHex, TextBuffer result)
    {
      try
      {
        this.hashProvider.SetAlgorithm(algorithm);
      }
      catch (System.Security.Cryptography.CryptographicException ex)
      {
        throw new MailException(2801, ex.Message);
      }

      byte[] digest = null;
      Common.StreamAdapter file = null;

      try
      {
        if (data != null)
        {
          this.hashProvider.AppendDataRange(data.GetBuffer(), 0, data.Length(), true); // data
        }
        else if (filePath.Length > 0)
        {
          file = new Common.FileReadAdapter(filePath);
          await this.HashStreamAsync(file).ConfigureAwait(false);
        }
        else if (this.OutputStream != null)
        {
          // The position is saved before hashing reads the stream to its end, so the upload can
          // later start from the same place.
          long position = GetOutputPosition();
          await this.HashStreamAsync(this.OutputStream).ConfigureAwait(false);
          this.SeekOutput(position);
          // Closing here also detaches the stream, so later upload calls see no stream.
          if (closeStream)
          {
            this.OutputStream.Close();
            this.OutputStream = null;
          }
        }
        else if (Source.PathLength() > 0)
        {
          file = new Common.FileReadAdapter(GetLocalPath());
          await this.HashStreamAsync(file).ConfigureAwait(false);
        }
        else
        {
          // Reached only when data, filePath, the upload stream and the local path are all absent;
          // fallback must then be non-null.
          this.hashProvider.AppendDataRange(fallback.GetBuffer(), 0, fallback.Length(), true); // source
        }

        digest = this.hashProvider.FinalizeHash();
      }
      catch (Exception ex)
      {
        throw new MailException(ex);
      }
      finally
      {
        // The temporary reader is closed quietly, so a close error cannot hide the hashing result
        // or its exception.
        if (file != null)
        {
          try
          {
            file.Close();
          }
          catch (Exception)
          {
          }
        }
      }

      if (asHex)
      {
        result.SetString(StringUtil.DecodeAscii(StringUtil.ToHex(digest, false)));
      }
      else
      {
        result.Clear();
        result.AppendBytes(digest);
        result.FinishBytes();
      }
    }

    /// <summary>
    /// Feeds the stream to hashProvider in 32768-byte reads with the final flag false. It then
    /// makes one more append with the final flag true, which completes the data before
    /// FinalizeHash.
    /// </summary>
    private async System.Threading.Tasks.Task HashStreamAsync(Common.StreamAdapter stream)
    {
      try
      {
        byte[] buffer = new byte[32768];
        int read = 0;

        while ((read = await stream.ReadAsyncRange(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
        {
          this.hashProvider.AppendDataRange(buffer, 0, read, false);
        }
        this.hashProvider.AppendData(LicenseChecker.Empty, true);
      }
      catch (Exception)
      {
        throw;
      }

    }

    protected internal bool HasEncryptionSettings()
    {
      // Any one of password, IV or key turns encryption on. DeriveKeyAndIv later decides whether
      // the key and IV or the password supplies the material.
      return (this.EncryptionPassword.Length() > 0 || this.EncryptionIv.Length() > 0 || this.EncryptionKey.Length() > 0);
    }

    protected internal bool IsCompressed()
    {
      // compressionMethod 0 means no compression; 1 to 3 do compress.
      return this.compressionMethod > 0;
    }

    protected internal string GetAlgorithmName(int algorithm)
    {
      // Names handed to CryptoProvider. Only Rijndael is capitalized, and any id outside 0..12
      // throws ErrorUnsupported.
      switch (algorithm)
      {
        case AlgorithmAes:
          return "aes";
        case AlgorithmDes:
          return "des";
        case AlgorithmIdea:
          return "idea";
        case AlgorithmRc2:
          return "rc2";
        case AlgorithmRc4:
          return "rc4";
        case AlgorithmChaCha20:
          return "chacha20";
        case Algorithm3Des:
          return "3des";
        case AlgorithmBlowfish:
          return "blowfish";
        case AlgorithmTwofish:
          return "twofish";
        case AlgorithmCast5:
          return "cast5";
        case AlgorithmXxtea:
          return "xxtea";
        case AlgorithmRijndael:
          return "Rijndael";
        case AlgorithmSalsa20:
          return "salsa20";
        default:
          throw new MailException(ErrorUnsupported, "Unsupported algorithm");
      }
    }

    protected internal int GetKeyLengthBytes(int algorithm)
    {
      // Fixed key sizes for RC2 (16), RC4 (256), 3DES (24) and Blowfish (56) bytes. Other ciphers
      // take CryptoProvider's key size in bits divided by 8, so 256 bits gives 32 bytes.
      switch (algorithm)
      {
        case AlgorithmRc2:
          return 16;
        case AlgorithmRc4:
          return 256;
        case Algorithm3Des:
          return 24;
        case AlgorithmBlowfish:
          return 56;
        default:
          return CryptoProvider.GetSymmetricKeySize(GetAlgorithmName(algorithm)) / 8;
      }
    }

    internal int GetIvLengthBytes(int algorithm)
    {
      // ChaCha20 returns the constant AlgorithmSalsa20, whose value is 12, and Salsa20 returns 24.
      // Block ciphers use their block size in bytes, so a 128-bit block gives 16.
      if (algorithm == AlgorithmChaCha20)
      {
        return AlgorithmSalsa20;
      }
      else if (algorithm == AlgorithmSalsa20)
      {
        return 24;
      }
      return CryptoProvider.GetBlockBitsByName(GetAlgorithmName(algorithm)) / 8;
    }

    /// <summary>
    /// Streams input through a cipher built from DeriveKeyAndIv, in CBC mode with PKCS7 padding.
    /// Whole blocks are processed as they arrive and the tail is flushed with the final call. A
    /// cipher that cannot be set up throws ErrorUnsupported, and I/O errors become code 305.
    /// </summary>
    private async System.Threading.Tasks.Task TransformStreamAsync(Common.StreamAdapter input, Common.StreamAdapter output, bool encrypt)
    {
      CryptoProvider cipher = new CryptoProvider();
      string algorithm = GetAlgorithmName(this.EncryptionAlgorithm);

      // These three are treated as stream ciphers, so every pending byte can be processed at once
      // without holding a block back.
      bool isStreamCipher = (this.EncryptionAlgorithm == AlgorithmRc4 || this.EncryptionAlgorithm == AlgorithmChaCha20 || this.EncryptionAlgorithm == AlgorithmSalsa20);

      TextBuffer key = new TextBuffer();
      TextBuffer iv = new TextBuffer();

      DeriveKeyAndIv(key, iv);

      try
      {
        cipher.InitializeSymmetric(algorithm, key.GetBytes(), iv.GetBytes(), !encrypt, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
      }
      catch (System.Security.Cryptography.CryptographicException ex)
      {
        throw new MailException(ErrorUnsupported, ex.Message);
      }

      byte[] buffer = new byte[BufferSize];
      int read = 0;
      BinaryBuffer transformed = new BinaryBuffer();
      BinaryBuffer pending = new BinaryBuffer();

      // state stays 0 until the first read. After any read it is 2 when encrypting and 3 when
      // decrypting, which the empty-input check below relies on.
      int state = 0;

      try
      {
        while ((read = await input.ReadAsync(buffer).ConfigureAwait(false)) > 0)
        {

          byte[] block;
          int count = 0, produced = 0;

          transformed.Clear();

          int blockSize = CryptoProvider.GetBlockBitsByName(algorithm) / 8;

          state = encrypt ? 2 : 3;

          pending.Append(buffer, read);
          if (isStreamCipher)
          {
            count = pending.Length();
          }
          else
          {
            // At least one full block is always held back for the final padded call. Example: 100
            // pending bytes with a 16-byte block gives (6 - 1) * 16 = 80 processed and 20 kept; 16
            // pending bytes gives 0.
            count = ((pending.Length() / blockSize) - 1) * blockSize;
          }

          if (count > 0)
          {
            try
            {
              if (encrypt)
              {
                block = cipher.EncryptSymmetric(pending.ToArray(), 0, count, false);
              }
              else
              {
                block = cipher.DecryptSymmetric(pending.ToArray(), 0, count, false);
              }
              produced = block.Length;
              transformed.Append(block, produced);
            }
            catch (Exception ex)
            {
              throw new MailException(MailException.GetMessage(ex));
            }
            // Only the processed prefix is dropped, so the held-back tail joins the next read.
            pending.RemoveFront(count);
          }
          // Writes whatever this read produced, which may be empty when the bytes are still being
          // held back.
          output.WriteBuffer(transformed.ToArray());
        }

        // Decrypting empty input fails here because state is still 0 when the loop never ran.
        // Encrypting empty input goes on and emits a final padded block, and RC4 is exempt from
        // the check.
        if (read <= 0 && !encrypt && state != 3 && EncryptionAlgorithm != AlgorithmRc4)
        {
          throw new MailException("Input cannot be empty.");
        }

        byte[] last;
        try
        {
          // The final call processes the remaining tail with the last-block flag set, so padding
          // is added on encrypt and checked and stripped on decrypt.
          if (encrypt)
          {
            last = cipher.EncryptSymmetric(pending.ToArray(), 0, pending.Length(), true);
          }
          else
          {
            last = cipher.DecryptSymmetric(pending.ToArray(), 0, pending.Length(), true);
          }
        }
        catch (Exception ex)
        {
          throw new MailException(MailException.ErrorCodeOf(ex), MailException.GetMessage(ex));
        }
        output.WriteBuffer(last);
      }
      catch (System.IO.IOException ex)
      {
        throw new MailException(305, "An I/O exception has occurred: " + MailException.GetMessage(ex));
      }
    }

    /// <summary>
    /// With encrypt set, it reads the stream, data or local file and writes an encoded file at
    /// path. Otherwise it decodes the file at path into the local file, or into data when no local
    /// path is set. Compression and encryption layers are added only when configured, and a plain
    /// copy is used when no key material exists.
    /// </summary>
    protected internal async System.Threading.Tasks.Task TransferToStreamAsync(string path, bool encrypt, BinaryBuffer data, Common.StreamAdapter stream)
    {
      // At least one of data or a local path must be present; a caller stream alone does not
      // satisfy this check.
      if (data == null && this.LengthOf(GetLocalPath()) == 0)
      {
        throw new MailException(508, "Must provide either a file or data to encrypt/decrypt.");
      }

      Common.StreamAdapter input, output;
      Common.ResettableStream memoryOutput = null;

      // Output is always closed. A caller stream used as input stays open when ShouldCloseStreams
      // is false.
      bool closeInput = true, closeOutput = true;
      if (encrypt)
      {
        try
        {
          output = new Common.FileWriteAdapter(path);
        }
        catch (System.IO.FileNotFoundException ex)
        {
          throw new MailException(306, "An I/O exception has occurred: " + MailException.GetMessage(ex));
        }
        if (stream != null)
        {
          closeInput = this.ShouldCloseStreams();
          input = stream;
        }
        else if (data != null && data.Length() > 0)
        {
          input = new Common.ByteArrayStream(data.ToArray());
        }
        else
        {
          try
          {
            input = new Common.FileReadAdapter(GetLocalPath());
          }
          catch (System.IO.FileNotFoundException ex)
          {
            throw new MailException(305, "An I/O exception has occurred: " + MailException.GetMessage(ex));
          }
        }

        // Compression happens before encryption: the encoder wraps the plaintext input, so the
        // cipher sees compressed bytes.
        if (this.IsCompressed())
        {
          EncodingStream encoder;
          encoder = new EncodingStream(input, this.compressionMethod - 1);
          input = encoder;
        }
      }
      else
      {
        try
        {
          input = new Common.FileReadAdapter(path);
        }
        catch (System.IO.FileNotFoundException ex)
        {
          throw new MailException(305, "An I/O exception has occurred: " + MailException.GetMessage(ex));
        }
        if (this.LengthOf(GetLocalPath()) > 0)
        {
          try
          {
            output = new Common.FileWriteAdapter(GetLocalPath());
          }
          catch (System.IO.FileNotFoundException ex)
          {
            throw new MailException(306, "An I/O exception has occurred: " + MailException.GetMessage(ex));
          }
        }
        else
        {
          // Without a local path, decoded bytes collect in memory and are copied into data only
          // after output is closed.
          output = memoryOutput = new Common.ResettableStream();
        }
        // On the way back, the cipher output feeds the decompressing writer, which reverses the
        // encode order.
        if (this.IsCompressed())
        {
          BufferedWriteStream writer;
          writer = new BufferedWriteStream(output, this.compressionMethod - 1);
          output = writer;
        }
      }
      try
      {
        // With no key material, the bytes are copied unchanged, with any compression layer still
        // applied.
        if (this.HasEncryptionSettings())
        {
          await this.TransformStreamAsync(input, output, encrypt).ConfigureAwait(false);
        }
        else
        {

          byte[] buffer = new byte[BufferSize];
          int read = 0;

          while ((read = await input.ReadAsync(buffer).ConfigureAwait(false)) > 0)
          {
            await output.WriteAsync(buffer, 0, read).ConfigureAwait(false);
          }
        }
      }
      catch (System.IO.IOException ex)
      {
        throw new MailException(305, "An I/O exception has occurred: " + MailException.GetMessage(ex));
      }
      finally
      {
        try
        {
          // Input is closed first. The nested finally still closes output when closing input
          // throws.
          if (closeInput && input != null)
          {
            input.Close();
            input = null;
          }
        }
        catch (System.IO.IOException)
        {
          throw new MailException(304, "Error writing data.");
        }
        finally
        {
          try
          {
            if (closeOutput && output != null)
            {
              // The decompressing writer holds its last block until it is closed, so the memory
              // buffer is read only after output is closed.
              output.Close();
              output = null;
              // The copy into data happens only on the decode path with no local file, which is
              // exactly when memoryOutput was created.
              if (memoryOutput != null && !encrypt && this.LengthOf(GetLocalPath()) == 0)
              {
                data.SetBytes(memoryOutput.GetData());
              }
            }
          }
          catch (System.IO.IOException)
          {
            throw new MailException(304, "Error writing data.");
          }
        }
      }
    }
    /// <summary>
    /// Flushes an EncryptingStream that this class will not close itself, so its last block still
    /// reaches the caller's stream. Failures become code 2801.
    /// </summary>
    private void FlushDecryptor(Common.StreamAdapter stream)
    {
      if (stream != null && stream is EncryptingStream && !this.ShouldCloseStreams())
      {
        try
        {
          ((EncryptingStream)stream).Flush();
        }
        catch (Exception ex)
        {
          throw new MailException(ex, 2801, "Error during decryption.");
        }
      }
    }

    /// <summary>
    /// Builds the cipher used for encrypted stream downloads from the same key and IV derivation as
    /// TransformStreamAsync.
    /// </summary>
    protected internal CryptoProvider CreateCipher()
    {
      TextBuffer key = new TextBuffer();
      TextBuffer iv = new TextBuffer();

      DeriveKeyAndIv(key, iv);

      // Under FipsMode, only AES (0), or 3DES (8) when CryptoProvider allows it, is accepted.
      if (LicenseChecker.FipsMode && EncryptionAlgorithm != 0)
      {
        if (EncryptionAlgorithm != 8 || !CryptoProvider.IsTripleDesAllowed())
        {
          throw new MailException("FIPS does not support this algorithm.");
        }
      }

      try
      {
        CryptoProvider cipher = new CryptoProvider();
        cipher.InitializeSymmetric(GetAlgorithmName(this.EncryptionAlgorithm), key.GetBytes(), iv.GetBytes(), true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);

        return cipher;
      }
      catch (Exception ex)
      {
        throw new MailException(ex.Message);
      }
    }

    /// <summary>
    /// When both EncryptionKey and EncryptionIv are set, they are base64-decoded as they stand.
    /// Otherwise both are derived from EncryptionPassword with the KDF chosen in
    /// EncryptionPasswordKdf, sized by GetKeyLengthBytes and GetIvLengthBytes.
    /// </summary>
    protected internal void DeriveKeyAndIv(TextBuffer key, TextBuffer iv)
    {
      if (this.EncryptionKey.Length() > 0 && this.EncryptionIv.Length() > 0)
      {
        UnwrapKey(this.EncryptionKey.GetBytes(), key);
        UnwrapKey(this.EncryptionIv.GetBytes(), iv);
      }
      else
      {
        if (this.EncryptionPassword.Length() == 0)
        {
          throw new MailException(ErrorNullArgument, "EncryptionPassword must be set unless both EncryptionKey and EncryptionIV are specified.");
        }
        // Under FipsMode, only the SHA-256 based KDF is allowed with a password.
        if (LicenseChecker.FipsMode)
        {
          if (this.EncryptionPasswordKdf == KdfPbkdf2)
          {
            throw new MailException(ErrorUnsupported, "The specified EncryptionPasswordKDF is not FIPS compliant.");
          }
        }

        try
        {
          int keyLength = GetKeyLengthBytes(this.EncryptionAlgorithm);
          int ivLength = GetIvLengthBytes(this.EncryptionAlgorithm);

          byte[] keyBytes = new byte[keyLength];
          byte[] ivBytes = new byte[ivLength];

          if (this.EncryptionPasswordKdf == KdfPbkdf2)
          {
            PasswordKeyDeriver deriver = new PasswordKeyDeriver();
            deriver.SetPassword(this.EncryptionPassword.GetString());
            deriver.DeriveKeyAndIv(10, keyBytes, ivBytes, false);
          }
          else if (this.EncryptionPasswordKdf == KdfSha256)
          {
            // The salt is the SHA-256 digest of the password itself, so the same password always
            // yields the same key and IV.
            byte[] salt = CryptoProvider.ComputeHash("sha256", this.EncryptionPassword.GetBytes());
            byte[] derived = CryptoProvider.DeriveKeyPbkdf2("HMACSHA256", this.EncryptionPassword.GetBytes(), salt, KdfIterations, keyLength + ivLength);
            // One derived block is split into key then IV. For example, with a key length of 24
            // and an IV length of 8, 32 bytes are derived: bytes 0-23 form the key and bytes 24-31
            // the IV.
            System.Array.Copy(derived, 0, keyBytes, 0, keyBytes.Length);
            System.Array.Copy(derived, keyBytes.Length, ivBytes, 0, ivBytes.Length);
          }
          key.SetBytes(keyBytes);
          iv.SetBytes(ivBytes);
        }
        catch (Exception)
        {
          // Any derivation failure, including an unknown cipher id, surfaces as code 2801 with one
          // fixed message.
          throw new MailException(2801, "Error when generating Key and IV.");
        }
      }
    }

    /// <summary>
    /// Decodes base64 key material. Input that fails to decode yields an empty buffer instead of an
    /// error.
    /// </summary>
    protected internal void UnwrapKey(byte[] data, TextBuffer output)
    {
      Base64Armor armor = new Base64Armor(null, CodecContext);
      armor.SetEncode(false);
      armor.SetInput(data);
      armor.SetFormat(8);
      try
      {
        armor.Run();
      }
      catch (MailException)
      {
        output.SetBytes(LicenseChecker.Empty);
        return;
      }
      output.SetBytes(armor.GetOutput());
    }

    protected internal void EnsureLocalFileExists()
    {
      // No body bytes means nothing created the file, so an empty file is made to keep the local
      // target present after a zero-length download.
      if (this.Transfers[1].ContentLength == 0)
      {
        try
        {
          new Common.LocalFile(this.GetLocalPath()).CreateEmpty();
        }
        catch (System.IO.IOException ex)
        {
          throw new MailException(ErrorFileIo, MailException.GetMessage(ex));
        }
      }
    }

    protected internal void DeleteFileQuietly(string path)
    {
      // null or empty paths are skipped, and delete errors are ignored, so cleanup in finally
      // blocks cannot throw.
      if (path == null || path.Length == 0)
      {
        return;
      }

      try
      {
        new Common.LocalFile(path).Delete();
      }
      catch (Exception)
      {
      }
    }

    protected internal void GenerateTempPath(TextBuffer output)
    {
      // Creates the file in TempPath and stores its path in output.
      string path = Common.LocalFile.CreateTemp(this.TempPath.GetString()).GetPath();
      output.SetString(path);
    }

    protected internal long GetFileSizeOrZero(string path)
    {
      // A missing or empty path gives 0 without touching the file system.
      if (this.LengthOf(path) > 0)
      {
        return new Common.LocalFile(path).Length;
      }
      else
      {
        return 0;
      }
    }
    /// <summary>
    /// Gives the upload size from the stream, the local file or data, in that order. For a stream
    /// it is the bytes left after the current position, and 0 when the stream cannot report its
    /// length.
    /// </summary>
    protected internal long GetRemainingLength(BinaryBuffer data)
    {
      long remaining;
      if (this.OutputStream != null)
      {
        try
        {
          remaining = this.OutputStream.baseStream.Length - this.OutputStream.baseStream.Position;
        }
        catch (Exception)
        {
          remaining = 0;
        }
      }
      else if (Source.PathLength() != 0)
      {
        return new Common.LocalFile(GetLocalPath()).Length;
      }
      else
      {
        if (data.Length() != 0)
        {
          return data.Length();
        }
        else
        {
          return 0;
        }
      }
      return remaining;
    }

    protected internal void EnsureSourceReadable()
    {
      // An empty local path passes, because the data then comes from a stream or memory.
      if ((Source.PathLength() > 0) && !(new Common.LocalFile(GetLocalPath()).Exists()))
      {
        throw new MailException(ErrorFileIo, "Cannot open file \"" + GetLocalPath() + "\" for reading.");
      }
    }

    /// <summary>
    /// Refuses to replace an existing local file when Overwrite is false and the download is not a
    /// resume. StartByte 0 with no Range, a Range starting at "0-", or SkipExisting all count as
    /// not a resume.
    /// </summary>
    protected internal void CheckOverwrite()
    {
      if (!(Source.PathLength() <= 0))
      {
        bool exists = (new Common.LocalFile(GetLocalPath()).Exists());
        if (!(Overwrite) && exists && StartByte == 0)
        {
          if (SkipExisting || Range.Length() == 0 || Range.StartsWith("0-"))
          {
            throw new MailException(ErrorFileExists, "LocalFile exists and Overwrite is set to False.");
          }
        }
      }
    }

    /// <summary>
    /// Writes the Range header value. Examples: Range "100-199" with StartByte 0 gives
    /// "bytes=100-199"; the same Range with StartByte 50 gives "bytes=150-199"; StartByte 50 and no
    /// Range gives "bytes=50-". "-500" throws, as does StartByte 100 with "100-199", since 200
    /// &gt;= 199.
    /// </summary>
    protected internal void BuildRangeHeader(TextBuffer output)
    {
      output.Clear();

      if (StartByte <= 0 && Range.Length() > 0)
      {
        output.SetString("bytes=");
        output.Append(Range.GetString());
      }
      else if (StartByte > 0)
      {
        long first = StartByte;
        long last = -1;

        if (Range.Length() > 0)
        {
          int dash = Range.IndexOf('-');
          if (dash <= 0)
          {
            throw new MailException(202, "The Range property's value is not formatted correctly.");
          }

          output.CopyFrom(Range);
          output.SubstringInPlace(0, dash);
          first += output.ParseLong();
          if (Range.Length() > dash + 1)
          {
            output.SetString(Range.Substring(dash + 1));
            last = output.ParseLong();
            if (first >= last)
            {
              throw new MailException(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
            }
          }
        }

        output.SetString("bytes=");
        output.AppendLong(first);
        output.AppendChar('-');
        if (last > -1)
        {
          output.AppendLong(last);
        }
      }
    }

    protected internal void ResumeDownloadIfNeeded(bool encrypted)
    {
      // Runs only for a resume: StartByte > 0, or a Range not starting at "0-" while SkipExisting
      // is false.
      if (StartByte > 0 || (!(SkipExisting) && Range.Length() > 0 && !(Range.StartsWith("0-"))))
      {
        // Precedence makes this (encrypted && HasEncryptionSettings()) || IsCompressed().
        if (encrypted && HasEncryptionSettings() || IsCompressed())
        {
          // Resuming into a caller stream cannot work when the bytes must pass through a cipher or
          // decompressor.
          if (InputStream != null)
          {
            throw new MailException(ErrorEncryptedStream, "Resuming a download of an encrypted file to a stream is not supported.");
          }
          if (DownloadTempFile.Length() > 0)
          {
            SetAutoDecompress2(true);
          }
        }
        else if (this.Source.PathLength() > 0)
        {
          SetAutoDecompress2(true);
        }
      }
    }

    protected internal void BeginDownload(bool encrypted)
    {
      BeginDownloadAt(encrypted, -1);
    }

    protected internal void BeginDownloadAt(bool encrypted, long length)
    {
      BeginTransferCore(encrypted, length, true);
    }

    /// <summary>
    /// Chooses where download bytes go. An encrypted or compressed download goes to the caller
    /// stream wrapped in decoder streams, or to DownloadTempFile; a plain one goes to the caller
    /// stream or the local file. It then arms progress when startProgress is set, with length -1
    /// meaning the total comes from the response.
    /// </summary>
    protected internal void BeginTransferCore(bool encrypted, long length, bool startProgress)
    {
      // The overwrite rule applies only when writing to the local file.
      if (InputStream == null && Source.PathLength() > 0)
      {
        CheckOverwrite();
      }

      BeginProgressReport(true);

      Common.StreamAdapter target;

      if (encrypted && HasEncryptionSettings() || IsCompressed())
      {
        if (InputStream != null)
        {
          target = InputStream;

          if (this.IsCompressed())
          {
            // Writes enter the outer EncryptingStream first, then the decompressing writer, then
            // the caller's stream, which mirrors the encode order.
            target = new BufferedWriteStream(InputStream, this.compressionMethod - 1);
          }
          if (encrypted && HasEncryptionSettings())
          {
            target = new EncryptingStream(target, CreateCipher());
          }
          base.OnTrace(target);
        }
        else
        {
          if (DownloadTempFile.Length() == 0)
          {
            // A resume must append to a temp file that already exists, so a fresh temp path is
            // generated only for a transfer starting from 0.
            if (StartByte > 0 || !(SkipExisting) && !(Range.Length() == 0) && !(Range.StartsWith("0-")))
            {
              throw new MailException(ErrorTempFileRequired, "DownloadTempFile must be specified when resuming download of an encrypted file.");
            }
            else
            {
              this.GenerateTempPath(DownloadTempFile);
            }
          }
          base.SetOutputFile(DownloadTempFile.GetString());
        }
      }
      else if (InputStream != null)
      {
        base.OnTrace(InputStream);
      }
      else if (Source.PathLength() > 0)
      {
        base.SetOutputFile(GetLocalFile());
      }

      if (startProgress)
      {
        StartProgress(length);
      }
    }
    /// <summary>
    /// Closes out one request: ends the progress scope, turns auto-decompression off, clears the
    /// range offset and detaches every session target.
    /// </summary>
    protected internal void ResetTransferState()
    {
      EndProgressScope();
      SetAutoDecompress2(false);
      BeginProgressReport(false);
      ClearSession();
    }
    protected internal void AppendPendingData(BinaryBuffer data)
    {
      // Copies the response body into data only for plain downloads that have no temp file, stream
      // or local file to receive it.
      if ((IsCompressed() || HasEncryptionSettings()) || DownloadTempFile.Length() > 0)
      {
        return;
      }
      else if ((DownloadTempFile.Length() == 0 && InputStream == null && Source.PathLength() == 0))
      {
        data.SetBytes(GetRequestBody());
      }
    }
    /// <summary>
    /// Finishes a download after the request. A plain download without a stream either reads the
    /// body into data or makes sure an empty local file exists. An encrypted or compressed download
    /// with a temp file is decoded into the local file or data, and the temp file is always deleted
    /// and forgotten.
    /// </summary>
    protected internal async System.Threading.Tasks.Task ProcessPendingAsync(BinaryBuffer data, bool encrypted)
    {
      if ((!encrypted && !this.IsCompressed()) || DownloadTempFile.Length() == 0)
      {
        if (InputStream == null)
        {
          if (Source.PathLength() == 0)
          {
            this.ReadSourceInto(data);
          }
          else
          {
            this.EnsureLocalFileExists();
          }
        }
      }
      if ((!encrypted && !this.IsCompressed()) || DownloadTempFile.Length() <= 0)
      {
        return;
      }
      try
      {
        await this.TransferToStreamAsync(DownloadTempFile.GetString(), false, data, null).ConfigureAwait(false);
      }
      finally
      {
        this.DeleteFileQuietly(DownloadTempFile.GetString());
        DownloadTempFile.Clear();
      }
    }
    protected internal async System.Threading.Tasks.Task<bool> CheckDestinationAsync(string path)
    {
      // Picks the upload body: an explicit path, then the upload stream, then the local file.
      // Returns true only when none exist, so the caller must supply the body itself.
      if (this.LengthOf(path) > 0)
      {
        this.SetUploadFile(path);
      }
      else if (this.OutputStream != null)
      {
        await base.HandleRedirectAsync(this.OutputStream).ConfigureAwait(false);
      }
      else if (Source.PathLength() > 0)
      {
        this.SetUploadFile(GetLocalPath());
      }
      else
      {
        return true;
      }
      return false;
    }

    private async System.Threading.Tasks.Task FillChunkAsync(Common.StreamAdapter stream, BinaryBuffer data, bool fromFile, long end, BinaryBuffer chunk)
    {
      // Size is the lesser of FragmentSize and the bytes left. Example: length 25 MiB, StartByte
      // 20 MiB and a 10 MiB fragment give 5 MiB.
      int size = (int)((end - this.StartByte) > FragmentSize ? FragmentSize : (end - this.StartByte));
      int remaining = size;

      if ((this.OutputStream != null || fromFile))
      {
        chunk.Resize(size);
      }
      else
      {
        // In-memory data is copied straight from offset StartByte with no read loop.
        chunk.CopyFrom(data.Slice((int)this.StartByte), size);
        return;
      }

      while (remaining > 0)
      {
        try
        {
          // Reads can return fewer bytes than asked, so it keeps reading at offset size -
          // remaining until the chunk is full.
          int read = await stream.ReadAsyncRange(chunk.GetBuffer(), size - remaining, remaining).ConfigureAwait(false);

          if (read <= 0)
          {
            // A short source is an error, because chunk sizes were planned from the declared
            // length.
            throw new IOException("Unexpected end of data.");
          }

          remaining = remaining - read;
        }
        catch (IOException ex)
        {
          chunk.Clear();
          if (fromFile)
          {
            throw new MailException(ErrorFileIo, "Error when reading file: " + MailException.GetMessage(ex));
          }
          else
          {
            throw new MailException(ErrorStreamIo, "Error when reading stream: " + MailException.GetMessage(ex));
          }
        }
      }
    }

    protected internal async System.Threading.Tasks.Task ReadFileChunkAsync(long length, BinaryBuffer data, string filePath)
    {
      // An empty algorithm and a null hash turn hashing off.
      await this.UploadChunkAsync(length, data, filePath, "", null).ConfigureAwait(false);
    }

    /// <summary>
    /// Uploads length bytes from StartByte in FragmentSize chunks, from filePath, the local file,
    /// the upload stream or data. Each filled chunk goes to CommitChunksAsync, is optionally
    /// hashed, and is reported to ProcessChunkAsync, which can abort. Afterwards it resets
    /// StartByte and the counters, puts the hex digest into hash, and closes the sources it owns.
    /// </summary>
    protected internal async System.Threading.Tasks.Task UploadChunkAsync(long length, BinaryBuffer data, string filePath, string hashAlgorithm, TextBuffer hash)
    {
      // A zero-length upload fires only a 0% and a 100% event, ignoring handler errors, and sends
      // nothing.
      if (length == 0)
      {
        try
        {
          await this.FireProgressAsync(0, 0, 0, 0, this.GetCancellationToken()).ConfigureAwait(false);
        }
        catch (Exception)
        {
        }
        try
        {
          await this.FireProgressAsync(0, 0, 0, 100, this.GetCancellationToken()).ConfigureAwait(false);
        }
        catch (Exception)
        {
        }
        return;
      }

      bool fromFile = false;
      CryptoProvider hasher = null;

      bool computeHash = (this.LengthOf(hashAlgorithm) > 0 && hash != null);

      if (computeHash)
      {
        try
        {
          hash.Clear();

          hasher = new CryptoProvider();

          hasher.SetAlgorithm(hashAlgorithm);
        }
        catch (System.Security.Cryptography.CryptographicException ex)
        {
          throw new MailException(2801, ex.Message);
        }
      }

      Common.FileReadAdapter file = null;

      // A file is used when filePath is given, or when no upload stream exists and a local path is
      // set.
      if (this.LengthOf(filePath) > 0 || (this.OutputStream == null && this.Source.PathLength() > 0))
      {
        string path = this.LengthOf(filePath) > 0 ? filePath : GetLocalPath();
        try
        {
          file = new Common.FileReadAdapter(path);
          if (this.StartByte > 0)
          {
            file.SkipBytes(this.StartByte);
          }
        }
        catch (Exception)
        {
          if (file != null)
          {
            try
            {
              file.Close();
            }
            catch (IOException)
            {
            }
          }

          throw new MailException(ErrorFileIo, "Cannot open file \"" + path + "\" for reading.");
        }
        fromFile = true;
      }
      else if ((this.OutputStream != null && this.StartByte > 0))
      {
        try
        {
          this.OutputStream.SkipBytes(this.StartByte);
        }
        catch (Exception)
        {
          throw new MailException(ErrorStreamIo, "Could not seek upload stream to StartByte.");
        }
      }

      // Ceiling division: 25 MiB with 10 MiB fragments gives 2 + 1 = 3 chunks.
      this.chunkCount = (int)(length / this.FragmentSize + (length % this.FragmentSize == 0 ? 0 : 1));
      // A resume from StartByte 20 MiB starts counting at chunk 2 of 3.
      this.chunksUploaded = (int)(this.StartByte / this.FragmentSize);

      if (this.StartByte < length)
      {
        this.BeginProgressScope(length);

        try
        {
          BinaryBuffer chunk = new BinaryBuffer();

          // StartByte is the loop position, and this loop body does not advance it itself, so the
          // per-chunk steps that follow each fill must move it forward for the loop to end.
          while (this.StartByte < length)
          {
            this.CheckInterrupt(); // Check for interrupt.

            await this.FillChunkAsync(!fromFile ? this.OutputStream : file, data, fromFile, length, chunk).ConfigureAwait(false);

            await this.CommitChunksAsync(chunk, length).ConfigureAwait(false);

            if (computeHash)
            {
              try
              {
                hasher.AppendDataRange(chunk.GetBuffer(), 0, chunk.Length(), false);
              }
              catch (System.Security.Cryptography.CryptographicException ex)
              {
                throw new MailException(2801, ex.Message);
              }
            }

            this.chunksUploaded = this.chunksUploaded + 1;

            // A one-element array lets the async handler hand back the abort decision.
            bool[] aborted = new bool[1];
            await this.ProcessChunkAsync(this.chunksUploaded, this.chunkCount, aborted, GetCancellationToken()).ConfigureAwait(false);
            if (aborted[0])
            {
              throw new MailException(ErrorAborted, "Upload was aborted by user.");
            }
          }
        }
        catch (MailException)
        {
          // On a failure, the file opened here is closed before rethrowing, and the progress scope
          // ends in the finally block.
          if (fromFile)
          {
            try
            {
              file.Close();
            }
            catch (IOException)
            {
            }
          }
          throw;
        }
        finally
        {
          this.EndProgressScope();
        }
      }

      if (computeHash)
      {
        try
        {
          // Completes the running hash after the last chunk, so the digest covers the chunks in
          // upload order.
          hasher.AppendData(LicenseChecker.Empty, true);
          hash.SetString(StringUtil.DecodeAscii(StringUtil.ToHex(hasher.FinalizeHash(), false)));
        }
        catch (System.Security.Cryptography.CryptographicException ex)
        {
          throw new MailException(2801, ex.Message);
        }

      }

      this.StartByte = 0;
      this.chunksUploaded = this.chunkCount = 0;

      if (this.OutputStream != null)
      {
        // The upload stream is closed only when ShouldCloseStreams allows it; it stays attached
        // either way.
        if (this.ShouldCloseStreams())
        {
          try
          {
            this.OutputStream.Close();
          }
          catch (Exception ex)
          {
            throw new MailException(ErrorStreamIo, "Error when closing stream: " + MailException.GetMessage(ex));
          }
        }
      }

      if (fromFile)
      {
        try
        {
          file.Close();
        }
        catch (IOException ex)
        {
          throw new MailException(ErrorFileIo, "Error when closing file: " + MailException.GetMessage(ex));
        }
      }
    }

    /// <summary>
    /// Empty hook that receives each filled chunk and the total length.
    /// </summary>
    protected internal virtual async System.Threading.Tasks.Task CommitChunksAsync(BinaryBuffer chunk, long length)
    {
    }


    /* Event-Like methods */
    protected internal virtual void ClearSession()
    {
      // Clears headers and all session targets. The current stream is captured before
      // OnTrace(null) so FlushDecryptor can still flush it.
      this.RequestHeaders.Clear();
      this.ExtraHeaders.Clear();
      base.SetOutputFile("");
      this.SetUploadFile("");
      Common.StreamAdapter current = GetOutputStream();
      base.OnTrace(null);
      base.OnLog(null);
      FlushDecryptor(current);
    }
    /* ============================================== */

    protected internal void ReadResponseBody(TextBuffer output)
    {
      // Decodes the body with TextEncoding, skipping a leading UTF-8 byte-order mark.
      byte[] body = GetRequestBody();

      if (ByteBuffer.HasPrefix(body, Utf8Bom))
      {
        output.SetString(this.TextEncoding.GetString(body, Utf8Bom.Length, body.Length - Utf8Bom.Length));
      }
      else
      {
        output.SetString(this.TextEncoding.GetString(body));
      }
    }
    /// <summary>
    /// Empty hook, called when a HEAD request fails without an error body to parse.
    /// </summary>
    protected internal virtual void HandleHeadFailure()
    {
    }
    protected internal void ReadSourceInto(BinaryBuffer data)
    {
      // Copies the raw body bytes unchanged.
      data.SetBytes(this.GetRequestBody());
    }
    /// <summary>
    /// Sends one request through RespondToChallengeAsync. A failure with a non-empty body that is
    /// not error 301 or 201 first goes through ParseErrorAsync, and the original exception is
    /// always rethrown. On success, the body is passed to ApplyAsync when parseResponse is true.
    /// </summary>
    protected internal async System.Threading.Tasks.Task ExecuteRequestAsync(int action, bool parseResponse)
    {
      if (this.interrupted) { this.interrupted = false; }

      MailException failure = null;
      try
      {
        // PATCH, MOVE and OPTIONS go out as action 5 with the verb overridden.
        if (action == ActionPatch)
        {
          this.SetVerb("PATCH");
          action = 5;
        }
        else if (action == ActionMove)
        {
          this.SetVerb("MOVE");
          action = 5;
        }
        else if (action == ActionOptions)
        {
          this.SetVerb("OPTIONS");
          action = 5;
        }

        await this.RespondToChallengeAsync(action).ConfigureAwait(false);
      }
      catch (MailException ex)
      {
        failure = ex;
      }
      finally
      {
        // The verb override is always cleared, so it cannot leak into the next request.
        this.SetVerb("");
      }

      TextBuffer body = new TextBuffer();

      if (failure != null)
      {
        this.ReadResponseBody(body);
        if (body.Length() > 0 && !(failure.GetErrorCode() == 301 || failure.GetErrorCode() == 201))
        {
          await this.ParseErrorAsync(body).ConfigureAwait(false);
          throw failure;
        }

        // action has already been rewritten, so only a genuine HEAD (3) reaches HandleHeadFailure.
        if (action == 3)
        {
          this.HandleHeadFailure();
        }
        throw failure;
      }

      if (parseResponse)
      {
        this.ReadResponseBody(body);

        await this.ApplyAsync(body).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Appends the Latin-1 text of bodyBuffer, when present, followed by responseHeaders; throws
    /// when buffering is off.
    /// </summary>
    private void AppendRequestLog(TextBuffer output)
    {
      if (!IsBuffering())
      {
        throw new MailException(ErrorNotTransferred, "You must set TransferredRequest to ON first.");
      }
      output.Append((bodyBuffer != null ? StringUtil.DecodeLatin1(bodyBuffer) : "") + StringUtil.DecodeLatin1(responseHeaders.ToArray()));
    }

    /// <summary>
    /// Appends the status line, the raw data and the body text, separated by LineBreak.
    /// </summary>
    private void AppendResponseLog(TextBuffer output)
    {
      if (!IsBuffering())
      {
        throw new MailException(ErrorNotTransferred, "You must set TransferredRequest to ON first.");
      }
      output.Append(GetStatusLine() + LineBreak + GetRawData() + LineBreak + StringUtil.DecodeAscii(GetRequestBody()));
    }

    /// <summary>
    /// Returns the value of the first header matching name, or "" when no header matches.
    /// </summary>
    protected internal string FindHeaderValue(string name)
    {
      Common.ObjectList headers = GetHeaders();
      for (int i = 0; i < headers.Count; i++)
      {
        Directive header = (Directive)headers[i];
        if (header.MatchesName(name))
        {
          return header.GetValue();
        }
      }
      return "";
    }

    /// <summary>
    /// Appends one exchange to RawRequest and RawResponse, with banner lines when EnableRequestLog
    /// is set. Any failure is swallowed, so logging never breaks a request.
    /// </summary>
    protected internal void LogTransferredRequest()
    {
      if (!IsBuffering())
      {
        return;
      }
      try
      {
        if (EnableRequestLog)
        {
          RawRequest.Append("*********BEGIN REQUEST*********\r\n");
        }
        AppendRequestLog(RawRequest);
        if (EnableRequestLog)
        {
          RawRequest.Append("\r\n*********END REQUEST*********\r\n");
          RawResponse.Append("*********BEGIN RESPONSE*********\r\n");
        }
        AppendResponseLog(RawResponse);
        if (EnableRequestLog)
        {
          RawResponse.Append("\r\n*********END RESPONSE*********\r\n");
        }
      }
      catch (Exception)
      {
      }
    }

    protected internal void ClearLogBuffers()
    {
      RawRequest.Clear();
      RawResponse.Clear();
    }

    protected internal void SetRequestHeader(string name, string value)
    {
      SetHeader(RequestHeaders, name, value, true);
    }

    /// <summary>
    /// Adds the header even when the name already exists, like SetRequestHeader.
    /// </summary>
    protected internal void SetRequestHeaderInt(string name, int value)
    {
      NameValueEntry entry = new NameValueEntry();
      entry.SetName(name);
      entry.SetValueInt(value);
      AddEntry(RequestHeaders, entry, true);
    }

    protected internal void SetRequestHeaderLong(string name, long value)
    {
      NameValueEntry entry = new NameValueEntry();
      entry.SetName(name);
      entry.SetValueLong(value);
      AddEntry(RequestHeaders, entry, true);
    }

    protected internal void SetRequestHeaderIfNotEmpty(string name, string value)
    {
      if (value != null && LengthOf(value) > 0)
      {
        SetRequestHeader(name, value);
      }
    }

    /// <summary>
    /// ExtraHeaders entries are replaced by name instead of duplicated.
    /// </summary>
    protected internal void SetExtraHeaderInt(string name, int value)
    {
      NameValueEntry entry = new NameValueEntry();
      entry.SetName(name);
      entry.SetValueInt(value);
      AddEntry(ExtraHeaders, entry, false);
    }

    protected internal void SetExtraHeaderLong(string name, long value)
    {
      NameValueEntry entry = new NameValueEntry();
      entry.SetName(name);
      entry.SetValueLong(value);
      AddEntry(ExtraHeaders, entry, false);
    }

    protected internal void SetExtraHeader(string name, string value)
    {
      SetHeader(ExtraHeaders, name, value, false);
    }

    protected internal void SetHeader(Common.ObjectList list, string name, string value, bool allowDuplicates)
    {
      NameValueEntry entry = new NameValueEntry();
      entry.SetName(name);
      entry.SetValue(value);
      AddEntry(list, entry, allowDuplicates);
    }

    /// <summary>
    /// Entries with an empty name are dropped. When allowDuplicates is false, an existing entry
    /// found by IndexOfHeader keeps its position and only takes the new value; otherwise the entry
    /// is appended.
    /// </summary>
    private void AddEntry(Common.ObjectList list, NameValueEntry entry, bool allowDuplicates)
    {
      if (LengthOf(entry.GetName()) == 0)
      {
        return;
      }
      int index = allowDuplicates ? -1 : IndexOfHeader(list, entry.GetName());
      if (index >= 0)
      {
        ((NameValueEntry)list[index]).SetValue(entry.GetValue());
        return;
      }
      list.Add(entry);
    }

    protected internal void SetExtraHeaderIfInt(bool condition, string name, int value)
    {
      if (condition)
      {
        SetExtraHeaderInt(name, value);
      }
    }

    protected internal void SetExtraHeaderIfLong(bool condition, string name, long value)
    {
      if (condition)
      {
        SetExtraHeaderLong(name, value);
      }
    }

    protected internal void SetExtraHeaderIf(bool condition, string name, string value)
    {
      if (condition)
      {
        SetExtraHeader(name, value);
      }
    }

    protected internal void SetHeaderIfNotEmpty(string name, string value)
    {
      // Adds the header only when value is non-null and non-empty.
      SetExtraHeaderIf(value != null && LengthOf(value) > 0, name, value);
    }

    protected internal bool ContainsHeader(Common.ObjectList list, string name)
    {
      return IndexOfHeader(list, name) >= 0;
    }

    /// <summary>
    /// Linear search using CompareNames; returns -1 when no entry matches.
    /// </summary>
    protected internal int IndexOfHeader(Common.ObjectList list, string name)
    {
      for (int i = 0; i < list.Count; i++)
      {
        NameValueEntry entry = (NameValueEntry)list[i];
        if (CompareNames(name, entry.GetName()) == 0)
        {
          return i;
        }
      }
      return -1;
    }

    protected internal void RemoveHeader(Common.ObjectList list, string name)
    {
      // Removes only the first matching entry.
      int index = IndexOfHeader(list, name);
      if (index >= 0)
      {
        list.RemoveAt(index);
      }
    }

    protected internal bool HasFlag(int value, int flag)
    {
      // Example: value 6 and flag 2 gives true; flag 3 gives false, since 6 & 3 = 2.
      return (value & flag) == flag;
    }

    protected internal void WriteSeparator(TextBuffer output)
    {
      output.SetString(StringUtil.CreateSeparator());
    }

    /// <summary>
    /// Example: items a, b, c with "," give "a,b,c". An empty list leaves output cleared.
    /// </summary>
    protected internal void JoinStrings(StringList items, string separator, TextBuffer output)
    {
      output.Clear();
      if (items.Count() == 0)
      {
        return;
      }
      for (int i = 0; i < items.Count(); i++)
      {
        if (i > 0)
        {
          output.Append(separator);
        }
        output.Append(items.Get(i));
      }
    }

    protected internal void CollectPaths(string text, string separator, StringList result)
    {
      CollectPathsFiltered(text, separator, result, true, false, false);
    }

    /// <summary>
    /// Splits text on separator and, by default, trims items and drops empties and repeats. For
    /// example, "a, b,,a" with "," gives a and b.
    /// </summary>
    protected internal void CollectPathsFiltered(string text, string separator, StringList result, bool trim, bool keepEmpty, bool allowDuplicates)
    {
      // Empty text returns before result.Clear, so result keeps its earlier contents.
      if (LengthOf(text) == 0)
      {
        return;
      }
      DottedNameTokenizer tokenizer = new DottedNameTokenizer(text, separator, false);
      tokenizer.SetSkipEmpty(!keepEmpty);
      result.Clear();
      TextBuffer item = new TextBuffer();
      while (tokenizer.HasNext())
      {
        item.SetString(tokenizer.Next());
        if (trim)
        {
          item.Trim();
          if (!keepEmpty && item.Length() == 0)
          {
            continue;
          }
        }
        if (allowDuplicates || result.IndexOf(item.GetString()) < 0)
        {
          result.Add(item.GetString());
        }
      }
    }

    /// <summary>
    /// Normalizes a separated list through CollectPaths and joins it back. Example: " a,a , b"
    /// becomes "a,b".
    /// </summary>
    protected internal void CollectPathsAsText(string text, string separator, TextBuffer output)
    {
      if (LengthOf(text) == 0)
      {
        return;
      }
      StringList items = new StringList();
      CollectPaths(text, separator, items);
      JoinStrings(items, separator, output);
    }

    /// <summary>
    /// Examples: "a/b/c.txt" with fromStart false gives parent "a/b" and name "c.txt". "/a/b/c"
    /// with fromStart true drops the leading slash and gives parent "a" and name "b/c". A trailing
    /// slash leaves name untouched.
    /// </summary>
    public static void SplitLastPathSegment(string path, TextBuffer parent, TextBuffer name, bool fromStart)
    {
      parent.SetString(path);
      if (fromStart && parent.StartsWith("/"))
      {
        parent.RemoveStart(1);
      }
      int index = fromStart ? parent.IndexOfString("/") : parent.LastIndexOf("/");
      if (index > -1)
      {
        if (index < parent.Length() - 1)
        {
          name.SetString(parent.Substring(index + 1));
        }
        parent.SubstringInPlace(0, index);
        return;
      }
      // With no slash, fromStart false makes the whole path the name, while fromStart true keeps
      // it as the parent and leaves name unchanged.
      if (!fromStart)
      {
        name.SetString(parent.GetString());
        parent.SetString("");
      }
    }

    protected internal void ValidateNonEmpty(string value, string message)
    {
      ValidateArgument(value, message, false);
    }

    protected internal void ValidateArgument(string value, string message, bool isNullError)
    {
      // null and "" both fail, with ErrorNullArgument or 202 depending on isNullError.
      if (value == null || LengthOf(value) == 0)
      {
        throw new MailException(isNullError ? ErrorNullArgument : 202, message);
      }
    }

    /// <summary>
    /// Raises EndTransfer, then feeds progress the end marker -2.
    /// </summary>
    public override async System.Threading.Tasks.Task ReadHeaderAsync(int direction, CancellationToken token)
    {
      if (this.eventSink != null)
      {
        await this.eventSink.FireEndTransfer(direction, token).ConfigureAwait(false);
      }

      await this.ReportProgressAsync(direction, -2).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task FireErrorAsync(int code, string message, CancellationToken token)
    {
      if (this.eventSink != null)
        await this.eventSink.FireError(code, message, token).ConfigureAwait(false);
    }
    public override void RaiseError(int code, string message)
    {
      // Blocks until the handler finishes, for callers that cannot await.
      if (this.eventSink != null)
        Common.SyncExtensions.WaitSync(this.eventSink.FireError(code, message, GetCancellationToken()));
    }
    /// <summary>
    /// Default per-chunk hook. It leaves aborted[0] false, so the upload continues.
    /// </summary>
    public virtual async System.Threading.Tasks.Task ProcessChunkAsync(int chunk, int total, bool[] aborted, CancellationToken token)
    {
    }
    public override async System.Threading.Tasks.Task ApplyCredentialsAsync(string field, string value, CancellationToken token)
    {
      if (this.eventSink != null)
        await this.eventSink.FireHeader(field, value, token).ConfigureAwait(false);
    }

    public override async System.Threading.Tasks.Task ExchangeAsync(int level, string message, string logType, CancellationToken token)
    {
      if (this.eventSink != null)
        await this.eventSink.FireLog(level, message, logType, token).ConfigureAwait(false);
    }
    public override void RaiseLog(int level, string message, string logType)
    {
      if (this.eventSink != null)
        Common.SyncExtensions.WaitSync(this.eventSink.FireLog(level, message, logType, GetCancellationToken()));
    }

    public async System.Threading.Tasks.Task FireProgressAsync(int direction, long bytes, long total, int percent, CancellationToken token)
    {
      if (this.eventSink != null)
        await this.eventSink.FireProgress(direction, bytes, total, percent, token).ConfigureAwait(false);
    }
    /// <summary>
    /// Raises StartTransfer, then feeds progress the start marker -1.
    /// </summary>
    public override async System.Threading.Tasks.Task WaitForReplyAsync(int direction, CancellationToken token)
    {
      if (this.eventSink != null)
        await this.eventSink.FireStartTransfer(direction, token).ConfigureAwait(false);

      await this.ReportProgressAsync(direction, -1).ConfigureAwait(false);
    }
    /// <summary>
    /// Forwards a received block to the sink, then updates progress with the total bytes read.
    /// Status text that cannot be parsed leaves status empty, which counts as not an error for the
    /// flush check.
    /// </summary>
    public override async System.Threading.Tasks.Task WriteBlockAsync(int direction, long bytes, int percent, byte[] text, CancellationToken token)
    {
      if (this.allowTransferEventOnly)
      {
        string status = "";
        try
        {
          status = this.ParseStatusLine(this.ResponseText);
        }
        catch (Exception)
        {
        }
        if (!status.StartsWith("4", StringComparison.Ordinal) && !status.StartsWith("5", StringComparison.Ordinal))
        {
          this.FlushBuffer();
        }
      }

      if (this.eventSink != null)
        await this.eventSink.FireTransfer(direction, bytes, percent, text, token).ConfigureAwait(false);

      await this.ReportProgressAsync(direction, this.GetTotalBytesRead()).ConfigureAwait(false);
    }
    /* Misc internal methods */
    private int GetPercent()
    {
      // Example: base 0, current 50 and total 200 give 25. An unknown total (-1) gives -1. A zero
      // total gives 100 once the transfer is running (mode 2 or 4) and 0 while it is only armed.
      long done = progressBase + progressCurrent;
      if (progressTotal == -1)
      {
        return -1;
      }
      else if (done == 0)
      {
        if (progressTotal == 0)
        {
          if (progressMode == 2 || progressMode == 4)
          {
            return 100;
          }
        }
        return 0;
      }
      else if (done == progressTotal)
      {
        return 100;
      }
      else
      {
        return (int)((((double)done) / ((double)progressTotal)) * 100);
      }
    }

    protected internal void CompleteProgress()
    {
      // Arms download progress with an unknown total, which ReportProgressAsync later fills from
      // the response length.
      StartProgress(-1);
    }

    /// <summary>
    /// Arms download progress (mode 3). A known length becomes the total, less StartByte when
    /// ProgressAbsolute is false. A negative length keeps the -1 set by EndProgressScope.
    /// </summary>
    protected internal void StartProgress(long length)
    {
      EndProgressScope();

      progressBase = ProgressAbsolute ? StartByte : 0;
      progressCurrent = 0;

      if (length >= 0)
      {
        progressTotal = length;
        if (!ProgressAbsolute)
        {
          progressTotal -= StartByte;
        }
      }

      progressMode = 3;
    }

    protected internal void BeginProgressScope(long length)
    {
      // Only the outermost scope arms upload progress (mode 1); nested calls only deepen the
      // count.
      if (progressDepth == 0)
      {
        EndProgressScope();
        progressDepth++;

        progressBase = ProgressAbsolute ? StartByte : 0;

        progressCurrent = 0;
        progressTotal = length;
        if (!ProgressAbsolute)
        {
          progressTotal -= StartByte;
        }

        progressMode = 1;
      }
      else
      {
        progressDepth++;
      }
    }

    /// <summary>
    /// Rebases the position once part of the total is known to be done. Example: progressTotal 100,
    /// total 60 and remaining 20 give progressBase 100 - 40 = 60.
    /// </summary>
    protected internal void AdjustProgress(long remaining, long total)
    {
      if (progressMode == 0)
      {
        return;
      }

      progressBase = progressTotal - (total - remaining);
      progressCurrent = 0;
    }
    private async System.Threading.Tasks.Task FireProgressIfDueAsync(int direction)
    {
      int percent = this.GetPercent();
      // Fires when the percent is unknown, complete, or at least ProgressStep above the last
      // event.
      if (percent == -1 || percent == 100 || (percent - lastPercent) >= ProgressStep)
      {
        lastPercent = percent;
        await this.FireProgressAsync(direction, progressBase + progressCurrent, progressTotal, lastPercent, this.GetCancellationToken()).ConfigureAwait(false);
      }
    }

    protected internal void EndProgressScope()
    {
      ResetProgress(false);
    }
    /// <summary>
    /// Each call undoes one scope; force or reaching depth 0 clears everything to the idle, unset
    /// state.
    /// </summary>
    private void ResetProgress(bool force)
    {
      progressDepth--;
      if (force || progressDepth <= 0)
      {
        progressDepth = 0;
        progressMode = 0;
        progressBase = progressCurrent = progressTotal = -1;
        lastPercent = -1;
      }
    }

    /// <summary>
    /// Advances the progress state machine for a transport callback, where bytes is a running
    /// count, -1 for start or -2 for end. Armed modes fire one initial event and switch to running.
    /// Running modes update the position, fire when due, and reset once the total is reached.
    /// </summary>
    private async System.Threading.Tasks.Task ReportProgressAsync(int direction, long bytes)
    {
      if (this.progressMode == 0)
      {
        return;
      }

      // Upload modes (1, 2) react only to direction 0, and download modes (3, 4) only to direction
      // 1.
      if ((this.progressMode <= 2 && direction != 0) || (this.progressMode >= 3 && direction != 1))
      {
        return;
      }

      switch (this.progressMode)
      {
        case 1:
          try
          {
            await this.FireProgressIfDueAsync(direction).ConfigureAwait(false);
          }
          finally
          {
            this.progressMode = 2;
          }
          return;

        case 2:
          if (bytes == -1)
          {
            return;
          }
          // At the end of one request in a multi-request upload, finished bytes fold into
          // progressBase. Example: after a 10 MiB chunk of 25 MiB, base becomes 10 MiB, so the
          // next chunk's 4 MiB reports 14 MiB.
          if (bytes == -2)
          {
            if (this.progressBase + this.progressCurrent == this.progressTotal)
            {
              bytes = 0;
            }
            else
            {
              this.progressBase = this.progressBase + this.progressCurrent;
              this.progressCurrent = 0;
              return;
            }
          }
          else
          {
            // Counts that would pass the total are clamped: base 20, bytes 10, total 25 stores 5.
            if ((this.progressBase + bytes) > this.progressTotal)
            {
              bytes = this.progressTotal - this.progressBase;
            }
          }
          if (bytes >= 0)
          {
            this.progressCurrent = bytes;
          }
          try
          {
            await this.FireProgressIfDueAsync(direction).ConfigureAwait(false);
          }
          finally
          {
            // Reaching the total ends tracking, so later callbacks are ignored.
            if (this.progressBase + this.progressCurrent == this.progressTotal)
            {
              this.ResetProgress(true);
            }
          }
          return;

        case 3:
          // A total still unset is taken from the response length, plus StartByte when
          // ProgressAbsolute is set. When GetResponseCode2() is 2 and GetRetryCount() is 2, the
          // total stays unknown.
          if (this.progressTotal < 0)
          {
            if (this.GetResponseCode2() == 2 && this.GetRetryCount() == 2)
            {
              this.progressTotal = -1;
            }
            else
            {
              this.progressTotal = this.Transfers[1].ContentLength;
              if (this.ProgressAbsolute)
              {
                this.progressTotal = this.progressTotal + this.StartByte;
              }
            }
          }

          try
          {
            await this.FireProgressIfDueAsync(direction).ConfigureAwait(false);
          }
          finally
          {
            this.progressMode = 4;
          }
          return;

        case 4:
          if (bytes == -2)
          {
            if (this.progressBase + this.progressCurrent == this.progressTotal)
            {
              bytes = 0;
            }
            else
            {
              // An end marker with an unknown total stops tracking without a final event.
              if (this.progressTotal == -1)
              {
                this.ResetProgress(true);
                return;
              }
            }
          }
          if (bytes >= 0)
          {
            this.progressCurrent = bytes;
          }
          try
          {
            await this.FireProgressIfDueAsync(direction).ConfigureAwait(false);
          }
          finally
          {
            if (this.progressBase + this.progressCurrent == this.progressTotal)
            {
              this.ResetProgress(true);
            }
          }
          return;
      }
    }

    /* PROTECTED CONVENTIONS */
    protected internal async System.Threading.Tasks.Task DownloadFileAsync(string url, int action, string body)
    {
      // Sends with response parsing on.
      await this.RetryOperationAsync(url, action, body, true).ConfigureAwait(false);
    }
    protected internal async System.Threading.Tasks.Task RetryOperationAsync(string url, int action, string body, bool parseResponse)
    {
      // The body string is encoded with TextEncoding, and length -1 is passed to SendRequestAsync.
      await this.SendRequestAsync(url, action, TextEncoding.GetBytes(body), -1, parseResponse).ConfigureAwait(false);
    }
  }
}
