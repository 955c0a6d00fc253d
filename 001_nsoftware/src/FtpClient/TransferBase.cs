/*
 * Holds the shared state and steps of an HTTP upload or download: the source file name or data,
 * the caller's streams, the start offset and byte range, the encryption and compression settings,
 * the header lists and the logged request and response text. Downloads call StartTransfer, which
 * sends the body to a stream, the local file or a temp file. DownloadAsync then copies the body
 * out, or decrypts and decompresses the temp file through EncryptFileAsync. Uploads go through
 * PutStreamAsync, which reads FragmentSize pieces, hands each to OnChunkReadAsync and can hash
 * them. Progress comes from a small state machine fed by OnStartTransfer, OnTransfer and
 * OnEndTransfer, and ExecuteRequestAsync sends a request and passes its body to the abstract
 * response handlers.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using FtpLogging;

namespace FtpClient
{
  /// <summary>
  /// Subclasses supply the actual request sending and response parsing through the three abstract
  /// members. This class supplies configuration, stream routing, ciphers, hashing, chunking and
  /// progress on top of the inherited connection.
  /// </summary>
  internal abstract class TransferBase : HttpConnection
  {
    // Upload/Download constants
    public const int TransferIdle = 0;
    public const int TransferStarting = 1;
    public const int TransferRunning = 2;
    public const int TransferCompleted = 3;
    public const int TransferFailed = 4;
    public const int TransferAborted = 5;

    // Encryption algorithms
    public const int EncryptionAes = 0;
    public const int EncryptionBlowfish = 1;
    public const int EncryptionCast = 2;
    public const int EncryptionDes = 3;
    public const int EncryptionIdea = 4;
    public const int EncryptionRc2 = 5;
    public const int EncryptionRc4 = 6;
    /// <summary>
    /// CreateSymmetricAlgorithm maps this value to the "xxtea" cipher. SetEncryptionAlgorithm
    /// accepts it because it lies inside the 0 to 12 range it checks.
    /// </summary>
    public const int Pending = 7;
    public const int EncryptionTripleDes = 8;
    public const int EncryptionTwofish = 9;
    public const int EncryptionRijndael = 10;
    public const int EncryptionChaCha = 11;
    public const int EncryptionXSalsa20 = 12;
    protected internal const int DirectionClient = 0;
    protected internal const int DirectionServer = 1;
    /// <summary>
    /// 262144 bytes (256 KiB) is the read buffer size for CipherStreamAsync and for the plain copy
    /// loop in EncryptFileAsync.
    /// </summary>
    public const int BufferSize = 262144;

    // Auxiliary status
    private const int AuxiliaryClient = 0;
    private const int AuxiliaryServer = 1;
    private const int AuxiliaryBoth = 2;
    private const int AuxiliaryOther = 3;

    // Compression Mode
    public const int CompressionNone = 0;
    public const int CompressionEnabled = 1;

    public const string PathSeparator = "/";
    public const string BackslashSeparator = "\\";
    public const string ContentTypeJson = "application/json";
    public const string ContentTypeOctetStream = "application/octet-stream";
    public const string ContentTypeXml = "application/xml";

    /// <summary>
    /// 10485760 bytes is 10 MiB, the default upload piece size that ResetDefaults restores.
    /// </summary>
    public const int DefaultFragmentSize = 10485760;
    public const int MinFragmentSize = 1;
    public const int MaxFragmentSize = 2147483647;

    public const string HeaderContentLength = "Content-Length";
    public const string HeaderContentMd5 = "Content-MD5";
    public const string HeaderETag = "ETag";
    public const string HeaderIfMatch = "If-Match";
    public const string HeaderLastModified = "Last-Modified";
    public const string HeaderLocation = "Location";
    public const string HeaderRange = "Range";

    public const string HeaderMsRange = "x-ms-range";

    public const int ActionPatch = 7;
    public const int ActionMove = 8;

    public const string ListSeparator = "<#[|]#>";

    public const int ErrorGeneral = 600;
    public const int ErrorCrypto = 601;
    public const int ErrorTransferredRequestOff = 602;
    public const int ErrorNoInput = 603;
    public const int ErrorMissingValue = 604;
    public const int ErrorRequest = 605;
    public const int ErrorAborted = 606;
    public const int ErrorResponse = 607;
    public const int ErrorFileExists = 608;
    public const int ErrorResumeStream = 609;
    public const int ErrorTempFileRequired = 610;
    public const int ErrorFile = 611;
    public const int ErrorStream = 612;

    public const string ParamComp = "comp";
    public const string ParamDelimiter = "delimiter";
    public const string ParamDescription = "description";
    public const string ParamFields = "fields";
    public const string ParamFile = "file";
    public const string ParamFolder = "folder";
    public const string ParamId = "id";
    public const string ParamLimit = "limit";
    public const string ParamMarker = "marker";
    public const string ParamMaxResults = "maxresults";
    public const string ParamName = "name";
    public const string ParamOffset = "offset";
    public const string ParamOp = "op";
    public const string ParamPath = "path";
    public const string ParamPrefix = "prefix";
    public const string ParamQuery = "query";
    public const string ParamRecursive = "recursive";
    public const string ParamResType = "restype";
    public const string ParamType = "type";
    public const string ParamInclude = "include";

    /// <summary>
    /// IsProgressActive and UpdateProgress test progressState against this value, and
    /// EndProgressCore stores it.
    /// </summary>
    private const int ProgressInactive = 0;
    private const int ResponseIndex = 1;

    /// <summary>
    /// UnknownLength is the count that OnStartTransfer passes to UpdateProgress. EndOfTransfer is
    /// the count that OnEndTransfer passes, so neither can be mistaken for a real byte count.
    /// </summary>
    private const int UnknownLength = -1;
    private const int NoOffset = -1;
    private const int EndOfTransfer = -2;

    /// <summary>
    /// States of the progress machine. The nested pair tracks a chunked upload started by
    /// BeginNestedProgress, and the transfer pair tracks a single download started by
    /// BeginProgress. Each "Start" state fires once and then moves to its running state.
    /// </summary>
    private const int ProgressStateIdle = 0;
    private const int ProgressStateNestedStart = 1;
    private const int ProgressStateNested = 2;
    private const int ProgressStateTransferStart = 3;
    private const int ProgressStateTransfer = 4;

    // Progress status
    public const int ProgressNone = 0;
    public const int ProgressRunning = 1;
    public const int ProgressDone = 2;

    public const long UnknownSize = -1;

    public const string JsonIdPath = "/json/id";

    // Multipart Status
    public const int MultipartNone = 0;
    public const int MultipartFirst = 1;
    public const int MultipartMiddle = 2;
    public const int MultipartLast = 3;

    // Status variables
    protected internal bool AccumulatePages;
    private bool allowTransferEventOnly;
    protected internal BodyBuilder DownloadTempFile = new BodyBuilder ();
    protected internal BodyBuilder EncryptionIv = new BodyBuilder ();
    protected internal BodyBuilder EncryptionKey = new BodyBuilder ();
    protected internal BodyBuilder EncryptionPassword = new BodyBuilder ();
    protected internal ChunkBuffer SourceData = new ChunkBuffer ();
    /// <summary>
    /// Applied as the connection's maximum transfer size only while a transfer runs. StartTransfer
    /// sets it through ApplyTransferredDataLimit(true), and ResetTransfer puts the maximum back to
    /// 0.
    /// </summary>
    protected internal long TransferredDataLimit;
    protected internal int EncryptionAlgorithm;
    protected internal int EncryptionPasswordKdf;
    protected internal int FragmentSize;
    protected internal bool OverwriteEnabled;
    protected internal bool ProgressAbsolute;
    protected internal int ProgressStep;
    /// <summary>
    /// Offset in bytes where an upload continues or a ranged download begins. SetStartByte clamps
    /// negatives to 0, and PutStreamAsync sets it back to 0 after a successful upload.
    /// </summary>
    protected internal long StartByte;
    protected internal bool UsePlatformHash;
    protected internal bool paused;
    private int compressionMethod;
    private ITransferProgressEvents events;
    /// <summary>
    /// StartTransfer hands this stream to the connection as the output stream, so downloaded bytes
    /// go into it, wrapped for decryption or decompression when needed.
    /// </summary>
    protected internal ByteStream SourceStream;
    protected internal BodyBuilder RangeHeader = new BodyBuilder ();
    protected internal BodyBuilder RawRequestBuffer = new BodyBuilder ();
    protected internal BodyBuilder RawResponseBuffer = new BodyBuilder ();
    protected internal BodyBuilder TempPath = new BodyBuilder ();
    /// <summary>
    /// During uploads and hashing this stream is read as the input. GetUploadStreamPosition and
    /// SeekUploadStream use it to save and restore the read position.
    /// </summary>
    protected internal ByteStream DestinationStream;
    protected internal bool TraceEnabled;
    protected internal bool OAuthResetData = true;
    /// <summary>
    /// Upload piece counters. PutStreamAsync sets them and passes them to OnProgressChunk, and they
    /// return to 0 when it finishes.
    /// </summary>
    private int totalChunks;
    private int currentChunk;
    private bool interrupted;
    protected internal ObjectList RequestHeaders = new ObjectList ();
    protected internal ObjectList ResponseHeaders = new ObjectList ();
    protected internal bool DisableResume;
    /// <summary>
    /// progressBase plus progressCurrent is the number of bytes done, and progressTotal is the
    /// target. EndProgressCore sets all three to -1 when progress is inactive.
    /// </summary>
    private int progressState;
    private long progressBase;
    private int lastPercent;
    private long progressCurrent;
    /// <summary>
    /// Nesting count for BeginNestedProgress, so only the outermost call starts a new progress run.
    /// </summary>
    private int progressDepth;
    private long progressTotal;
    protected internal BodyBuilder ExtraData = new BodyBuilder ();

    /// <summary>
    /// Shared by ComputeHash and HashStreamAsync. ComputeHash initialises it before any input is
    /// fed.
    /// </summary>
    private BlockPadding hasher = new BlockPadding ();

    /// <summary>
    /// UTF-8 byte order mark, which ReadRequestBody strips before decoding a response body.
    /// </summary>
    public static byte[] Utf8Bom = new byte[]{0xEF, 0xBB, 0xBF};

    protected internal abstract Task SendDataAsync (string path, int action, byte[] data, int length, bool parseResponse);
    protected internal abstract Task HandleErrorResponseAsync (BodyBuilder response);
    protected internal abstract Task HandleResponseAsync (BodyBuilder response);
    /// <summary>
    /// Events are forwarded only when the first argument implements ITransferProgressEvents.
    /// Otherwise the On* overrides below update progress but fire nothing.
    /// </summary>
    public TransferBase (Object e, Object o) : base (e, o)
    {
      if (e is ITransferProgressEvents)
        events = (ITransferProgressEvents)e;
      ResetDefaults ();
    }

    // Restore default properties
    private void ResetDefaults ()
    {
      // External status
      AccumulatePages = true;
      TraceEnabled = false;
      SourceStream = null;
      TransferredDataLimit = 0;
      EncryptionAlgorithm = 0;
      EncryptionPasswordKdf = 0;
      totalChunks = 0;
      currentChunk = 0;
      FragmentSize = DefaultFragmentSize;
      interrupted = false;
      OverwriteEnabled = false;
      ProgressAbsolute = true;
      progressDepth = 0;
      ProgressStep = 1;
      DisableResume = false;
      StartByte = 0;
      DestinationStream = null;
      SetUsePlatformHash (true);
      paused = false;
      // EndProgress sets the depth to 0 and all progress fields to -1, so a reset never leaves a
      // half-finished progress run behind.
      EndProgress ();
      ClearLogBuffers ();
      SetMode (DefaultMode);
      DownloadTempFile.Clear ();
      EncryptionIv.Clear ();
      EncryptionKey.Clear ();
      EncryptionPassword.Clear ();
      SourceData.Reset ();
      RequestHeaders.Clear ();
      ResponseHeaders.Clear ();
      RangeHeader.Clear ();
      ExtraData.Clear ();
      TempPath.Clear ();
      // ResetDefaults is synchronous and also runs from the constructor, so the asynchronous
      // configuration call is run to completion with RunSync.
      BackgroundTasks.RunSync<string> (ConfigAsync ("AlwaysFireStartTransfer=True"));
      allowTransferEventOnly = false;
      TextCodec.SetRequestCharset ("utf-8");
      TextCodec.SetResponseCharset ("utf-8");
      compressionMethod = 0;
    }

    public int GetEncryptionAlgorithm ()
    {
      return EncryptionAlgorithm;
    }

    public void SetEncryptionAlgorithm (int value)
    {
      // The accepted range is 0 to 12 (EncryptionXSalsa20), and it includes the value 7 named
      // Pending.
      if (value < 0 || value > EncryptionXSalsa20)
        throw new OAuthException (202, "Invalid encryption algorithm.");
      EncryptionAlgorithm = value;
    }

    public string GetEncryptionIv ()
    {
      return EncryptionIv.GetString ();
    }

    public void SetEncryptionIv (string value)
    {
      EncryptionIv.Assign (value);
    }

    public string GetEncryptionKey ()
    {
      return EncryptionKey.GetString ();
    }

    public void SetEncryptionKey (string value)
    {
      EncryptionKey.Assign (value);
    }

    public string GetEncryptionPassword ()
    {
      return EncryptionPassword.GetString ();
    }

    public void SetEncryptionPassword (string value)
    {
      EncryptionPassword.Assign (value);
    }

    public int GetEncryptionPasswordKdf ()
    {
      return EncryptionPasswordKdf;
    }

    public void SetEncryptionPasswordKdf (int value)
    {
      // Value 0 selects the PasswordDeriver path in DeriveKeyAndIv. Value 1 selects PBKDF2 with
      // HMAC-SHA256. In FIPS mode DeriveKeyAndIv rejects 0.
      if (value < 0 || value > 1)
        throw new OAuthException (202, "Invalid KDF algorithm.");
      EncryptionPasswordKdf = value;
    }

    public virtual int GetFragmentSize ()
    {
      return FragmentSize;
    }

    public virtual void SetFragmentSize (int value)
    {
      // The lower bound 1 is MinFragmentSize, so a piece size of 0 can never reach the divisions
      // in PutStreamAsync.
      if (value < 1 || value > MaxFragmentSize)
        throw new OAuthException (202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
      FragmentSize = value;
    }

    public string GetSourceFilePath ()
    {
      return GetSourceFileName ();
    }

    /// <summary>
    /// A non-empty file name clears both caller streams, so the named file becomes the transfer
    /// target or source. An empty name leaves the streams as they are.
    /// </summary>
    public void SetSourceFilePath (string value)
    {
      SourceData.SetFileName (value);

      if (SourceData.FileNameLength () != 0)
      {
        SetSourceStream (null);

        SetDestinationStream (null);
      }
    }

    public string GetSourceFileName ()
    {
      return SourceData.GetFileName ();
    }

    public ChunkBuffer GetSourceData ()
    {
      return SourceData;
    }

    /// <summary>
    /// Copies the given buffer's content into SourceData. As with SetSourceFilePath, a non-empty
    /// file name in it detaches both streams.
    /// </summary>
    public async Task ProcessSourceAsync (ChunkBuffer value)
    {
      SourceData.CopyFrom (value);

      if (SourceData.FileNameLength () > 0)
      {
        await SetSourceStreamAsync (null);

        await SetDestinationStreamAsync (null);
      }
    }

    protected internal virtual void OnSourceData (ChunkBuffer value)
    {
    }

    public bool IsOverwriteEnabled ()
    {
      return OverwriteEnabled;
    }

    public void SetOverwriteEnabled (bool value)
    {
      OverwriteEnabled = value;
    }

    public int GetProgressStep ()
    {
      return ProgressStep;
    }

    public void SetProgressStep (int value)
    {
      // FireProgressIfNeeded fires when the percent has moved by at least this step. With 0, any
      // update whose percent has not dropped fires.
      if (value < 0 || value > 99)
        throw new OAuthException (202, "Valid values for ProgressStep are 0 to 99, inclusive.");
      ProgressStep = value;
    }

    public long GetStartByte ()
    {
      return StartByte;
    }

    public void SetStartByte (long value)
    {
      // Negative offsets are stored as 0, so later code can test StartByte > 0 to detect a resume.
      StartByte = value < 0 ? 0 : value;
    }

    public bool GetIsPaused ()
    {
      return paused;
    }

    public void SetIsPaused (bool value)
    {
      paused = value;
    }

    public void SetUsePlatformHash (bool value)
    {
      if (value != UsePlatformHash)
      {
        UsePlatformHash = value;
      }
    }

    public void SetCompressionMethod (int value)
    {
      // Values 1 to 3 turn compression on, and IsCompressed is true for any of them. The streams
      // receive the value minus 1, so 1 maps to 0 and 3 maps to 2.
      if (value < 0 || value > 3)
        throw new OAuthException (202, "Invalid compression method.");
      compressionMethod = value;
    }

    public int GetCompressionMethod ()
    {
      return compressionMethod;
    }

    /// <summary>
    /// The base reset runs first. Then the transfer size limit is cleared, and ResetDefaults
    /// restores this class's settings on top.
    /// </summary>
    public override async Task ResetAsync ()
    {
      await base.ResetAsync ();

      SetMaxTransferSize (0);

      ResetDefaults ();
    }

    /// <summary>
    /// Each known name either returns the current value as text when the line is a query, or
    /// applies the new value and returns "". Names not matched here go to the base class.
    /// </summary>
    protected internal override async Task<string> ExecuteConfigOptionAsync (ConfigLine line)
    {
      if (line.Is ("AccumulatePages"))
      {
        if (line.IsQuery ())
        {
          return AccumulatePages ? "True" : "False";
        }
        else
        {
          AccumulatePages = line.GetBool ();
        }
      }
      else if (line.Is ("AllowTransferEventOnly"))
      {
        if (line.IsQuery ())
        {
          return allowTransferEventOnly ? "True" : "False";
        }
        else
        {
          allowTransferEventOnly = line.GetBool ();
        }
      }
      else if (line.Is ("DownloadTempFile"))
      {
        if (line.IsQuery ())
        {
          return DownloadTempFile.GetString ();
        }
        else
        {
          DownloadTempFile.Assign (line.GetValue ());
        }
      }
      else if (line.Is ("EncryptionIV"))
      {
        if (line.IsQuery ())
        {
          return GetEncryptionIv ();
        }
        else
        {
          SetEncryptionIv (line.GetValue ());
        }
      }
      else if (line.Is ("EncryptionKey"))
      {
        if (line.IsQuery ())
        {
          return GetEncryptionKey ();
        }
        else
        {
          SetEncryptionKey (line.GetValue ());
        }
      }
      else if (line.Is ("EncryptionPasswordKDF"))
      {
        if (line.IsQuery ())
        {
          return GetEncryptionPasswordKdf ().ToString () ?? "";
        }
        else
        {
          SetEncryptionPasswordKdf (line.GetInt ());
        }
      }
      else if (line.Is ("FragmentSize"))
      {
        if (line.IsQuery ())
        {
          return GetFragmentSize ().ToString () ?? "";
        }
        else
        {
          SetFragmentSize (line.GetInt ());
        }
      }
      else if (line.Is ("Interrupt"))
      {
        // Only the query form acts. It calls the base InterruptAsync directly, so the interrupted
        // flag read by ThrowIfInterrupted is not set from here.
        if (line.IsQuery ())
        {
          await base.InterruptAsync ();
        }
      }
      else if (line.Is ("ProgressAbsolute"))
      {
        if (line.IsQuery ())
        {
          return ProgressAbsolute ? "True" : "False";
        }
        else
        {
          ProgressAbsolute = line.GetBool ();
        }
      }
      else if (line.Is ("ProgressStep"))
      {
        if (line.IsQuery ())
        {
          return GetProgressStep ().ToString () ?? "";
        }
        else
        {
          SetProgressStep (line.GetInt ());
        }
      }
      else if (line.Is ("RawRequest") || line.Is ("FullRequest"))
      {
        // Both the query and the set form require TransferredRequest to be on. The set form
        // changes nothing.
        if (!IsTransferredRequestEnabled ())
          throw new OAuthException (ErrorTransferredRequestOff, "You must set TransferredRequest to On first.");
        if (line.IsQuery ())
        {
          return RawRequestBuffer.GetString ();
        }
      }
      else if (line.Is ("RawResponse") || line.Is ("FullResponse"))
      {
        if (!IsTransferredRequestEnabled ())
          throw new OAuthException (ErrorTransferredRequestOff, "You must set TransferredRequest to On first.");
        if (line.IsQuery ())
        {
          return RawResponseBuffer.GetString ();
        }
      }
      else if (line.Is ("TempPath"))
      {
        if (line.IsQuery ())
        {
          return TempPath.GetString ();
        }
        else
        {
          TempPath.Assign (line.GetValue ());
        }
      }
      else if (line.Is ("TransferredDataLimit"))
      {
        if (line.IsQuery ())
        {
          return TransferredDataLimit.ToString () ?? "";
        }
        else
        {
          TransferredDataLimit = line.GetLong ();
        }
      }
      else if (line.Is ("UsePlatformHash"))
      {
        if (line.IsQuery ())
        {
          return UsePlatformHash ? "True" : "False";
        }
        else
        {
          SetUsePlatformHash (line.GetBool ());
        }
      }
      else if (line.Is ("OAuthResetData"))
      {
        if (line.IsQuery ())
        {
          return OAuthResetData.ToString () ?? "";
        }
        else
        {
          OAuthResetData = line.GetBool ();
        }
      }
      else
      {
        return await base.ExecuteConfigOptionAsync (line);
      }

      return "";
    }

    /// <summary>
    /// The flag is set before the base call, so ThrowIfInterrupted in a running loop sees it even
    /// if the base call throws.
    /// </summary>
    public override async Task InterruptAsync ()
    {
      interrupted = true;

      await base.InterruptAsync ();
    }

    /// <summary>
    /// A non-null stream resets SourceData, so the stream replaces any file name or data. Passing
    /// null only detaches the stream.
    /// </summary>
    public async Task SetSourceStreamAsync (ByteStream stream)
    {
      SourceStream = stream;

      if (SourceStream != null)
      {
        SourceData.Reset ();
      }
    }

    public void SetSourceStream (ByteStream stream)
    {
      SourceStream = stream;

      if (SourceStream != null)
      {
        SourceData.Reset ();
      }
    }

    /// <summary>
    /// Like SetSourceStreamAsync, a non-null stream resets SourceData and null only detaches.
    /// </summary>
    public async Task SetDestinationStreamAsync (ByteStream stream)
    {
      DestinationStream = stream;

      if (DestinationStream != null)
      {
        SourceData.Reset ();
      }
    }

    public void SetDestinationStream (ByteStream stream)
    {
      DestinationStream = stream;

      if (DestinationStream != null)
      {
        SourceData.Reset ();
      }
    }

    /// <summary>
    /// The flag is cleared before throwing, so one interrupt request produces exactly one
    /// exception.
    /// </summary>
    protected internal void ThrowIfInterrupted ()
    {
      if (interrupted)
      {
        interrupted = false;

        throw new OAuthException (ErrorInterrupted, "Interrupted.");
      }
    }

    /// <summary>
    /// Turns a method name into the action code that SendRequestAsync and SetHttpAction use: GET 1,
    /// POST 2, HEAD 3, PUT 5, DELETE 6, PATCH 7, MOVE 8. Names that match none of these return
    /// defaultAction.
    /// </summary>
    protected internal int GetHttpActionCode (string method, int defaultAction)
    {
      if (CompareText ("GET", method) == 0)
        return 1;
      else if (CompareText ("POST", method) == 0)
        return 2;
      else if (CompareText ("HEAD", method) == 0)
        return 3;
      else if (CompareText ("PUT", method) == 0)
        return 5;
      else if (CompareText ("DELETE", method) == 0)
        return 6;
      else if (CompareText ("PATCH", method) == 0)
        return ActionPatch;
      else if (CompareText ("MOVE", method) == 0)
        return ActionMove;
      return defaultAction;
    }

    /// <summary>
    /// The inverse of GetHttpActionCode. Any code outside the seven listed, such as 4, throws error
    /// 202.
    /// </summary>
    protected internal void SetHttpAction (int action, BodyBuilder method)
    {
      switch (action)
      {
        case 1:
          method.Assign ("GET");
          break;
        case 2:
          method.Assign ("POST");
          break;
        case 3:
          method.Assign ("HEAD");
          break;
        case 5:
          method.Assign ("PUT");
          break;
        case 6:
          method.Assign ("DELETE");
          break;
        case ActionPatch:
          method.Assign ("PATCH");
          break;
        case ActionMove:
          method.Assign ("MOVE");
          break;
        default:
          throw new OAuthException (202, "Invalid HTTP action.");
      }
    }

    protected internal bool IsProgressActive ()
    {
      return (progressState != ProgressInactive);
    }

    /// <summary>
    /// A negative position, such as the -1 that GetUploadStreamPosition returns with no stream,
    /// skips the seek. An IOException becomes ErrorStream.
    /// </summary>
    protected internal void SeekUploadStream (long position)
    {
      if (DestinationStream != null && position >= 0)
      {
        try
        {
          DestinationStream.BaseStream.Seek (position, SeekOrigin.Begin);
        }
        catch (IOException ex)
        {
          throw new OAuthException (ErrorStream, OAuthException.MessageOf (ex));
        }
      }
    }

    /// <summary>
    /// Returns -1 when there is no upload stream, and throws when the stream cannot seek, because
    /// ComputeHash must seek back after reading it.
    /// </summary>
    protected internal long GetUploadStreamPosition ()
    {
      if (DestinationStream == null)
        return -1;
      if (!DestinationStream.CanSeek ())
        throw new OAuthException (ErrorStream, "Upload stream must support seeking.");
      return DestinationStream.BaseStream.Position;

    }

    protected internal void ApplyTransferredDataLimit (bool value)
    {
      SetMaxTransferSize (value ? TransferredDataLimit : 0);
    }

    /// <summary>
    /// Picks one input in this order: data, the fileName argument, the upload stream, the source
    /// file, then fallbackData. The digest is written to output as Base64 text when encode is true,
    /// and as raw bytes otherwise.
    /// </summary>
    protected internal void ComputeHash (string hashAlgorithm, string fileName, DigestContext data, DigestContext fallbackData,
				  bool closeStream, bool encode, BodyBuilder output)
    {
      try
        {
	  // Init runs inside its own try so that an unknown or unavailable algorithm is reported as
	  // error 2801 before any input is opened.
	  hasher.Init (hashAlgorithm, false, UsePlatformHash);
        }
      catch (CryptographicException ex)
        {
	  throw new OAuthException (2801, ex.Message);
        }

      byte[] hash = null;

      ByteStream fileStream = null;

      try
        {	
	  if (data != null)
            {
	      hasher.Update (data.GetBuffer (), 0, data.Length (), true);
            }
	  else if (fileName.Length > 0)
            {
	      fileStream = new BodyStream (fileName);
	      BackgroundTasks.RunSync (HashStreamAsync (fileStream));
            }
	  else if (DestinationStream != null)
            {
	      // The read position is saved before hashing and restored after, so the same stream can
	      // still be uploaded from where it stood. With closeStream set, the stream is closed and
	      // detached instead.
	      long position = GetUploadStreamPosition ();
	      BackgroundTasks.RunSync (HashStreamAsync (DestinationStream));
	      SeekUploadStream (position);
	      if (closeStream)
                {
		  DestinationStream.Close ();
		  DestinationStream = null;
                }
            }
	  else if (SourceData.FileNameLength () > 0)
            {
	      fileStream = new BodyStream (GetSourceFileName ());
	      BackgroundTasks.RunSync (HashStreamAsync (fileStream));
            }
	  else
            {
	      hasher.Update (fallbackData.GetBuffer (), 0, fallbackData.Length (), true);
            }
	  hash = hasher.GetHash ();

        }
      catch (Exception ex)
        {
	  // Any failure during hashing, including one from the file stream, is rethrown as an
	  // OAuthException.
	  throw new OAuthException (ex);
        }
      finally
        {
	  // Only the file stream opened by this method is closed here, and close errors are ignored.
	  // The upload stream is left to the closeStream branch above.
	  if (fileStream != null)
            {
	      try
                {
		  fileStream.Close ();
                }
	      catch (Exception) { }
            }
        }


      if (encode)
        {
	  output.Assign (StringUtil.BytesToString (StringUtil.EncodeBase64 (hash, false)));
        }
      else
        {
	  output.Clear ();
	  output.AppendBytes (hash);
	  output.Commit ();
        }
    }

    /// <summary>
    /// Feeds the stream to the shared hasher in 32 KiB reads until a read returns 0 or less, then
    /// finalises it so ComputeHash can call GetHash.
    /// </summary>
    private async Task HashStreamAsync (ByteStream stream)
    {
      byte[] buffer = new byte[32768];

      try
        {
	  int read = 0;

	  while (true)
            {
	      read = await stream.ReadAsync (buffer, 0, buffer.Length);

	      if (read <= 0)
		break;

	      hasher.Update (buffer, 0, read, false);

            }

	  hasher.Final (Defaults.EmptyBytes, true);

	  buffer = null;
        }
      catch (Exception)
        {

        }
    }

    /// <summary>
    /// Any one of password, IV or key being set turns on encryption for uploads and decryption for
    /// downloads.
    /// </summary>
    protected internal bool RequiresEncryption ()
    {
      return (EncryptionPassword.Length () > 0 || EncryptionIv.Length () > 0 || EncryptionKey.Length () > 0);
    }

    protected internal bool IsCompressed ()
    {
      return compressionMethod > CompressionNone;
    }

    /// <summary>
    /// Maps an EncryptionAlgorithm value to a cipher instance. Some ciphers get a fixed key size in
    /// bits: RC2 128, RC4 2048, 3DES 192 and Blowfish 56 × 8 = 448. An unknown value, or a
    /// CryptographicException, becomes ErrorCrypto.
    /// </summary>
    protected internal SymmetricAlgorithm CreateSymmetricAlgorithm (int algorithm)
    {
      try
        {
	  switch (algorithm)
            {
	      case EncryptionAes:
		return HashFactory.Create ("aes");
	      case EncryptionDes:
		return HashFactory.Create ("des");
	      case EncryptionIdea:
		return HashFactory.Create ("idea");
	      case EncryptionRc2:
		SymmetricAlgorithm rc2 = HashFactory.Create ("rc2");
		HashFactory.SetKeySize (rc2, 128);
		return rc2;
	      case EncryptionRc4:

		SymmetricAlgorithm rc4 = HashFactory.Create ("rc4");
		HashFactory.SetKeySize (rc4, 2048);
		return rc4;
	      case EncryptionChaCha:
		return HashFactory.Create ("chacha20");
	      case EncryptionTripleDes:
		SymmetricAlgorithm tripleDes = HashFactory.Create ("3des");
		HashFactory.SetKeySize (tripleDes, 192);
		return tripleDes;
	      case EncryptionBlowfish:
		SymmetricAlgorithm blowfish = HashFactory.Create ("blowfish");
		HashFactory.SetKeySize (blowfish, 56 * 8);
		return blowfish;
	      case EncryptionTwofish:
		return HashFactory.Create ("twofish");
	      case EncryptionCast:
		return HashFactory.Create ("cast5");
	      case Pending:
		return HashFactory.Create ("xxtea");
	      case EncryptionRijndael:
		return HashFactory.Create ("Rijndael");
	      case EncryptionXSalsa20:
		return HashFactory.Create ("salsa20");
	      default:
		throw new OAuthException (ErrorCrypto, "Unsupported algorithm");
            }
        }
      catch (CryptographicException ex)
        {
	  throw new OAuthException (ErrorCrypto, (ex.Message));
        }
    }

    /// <summary>
    /// IV length in bytes. ChaCha uses 12 and XSalsa20 uses 24. Every other cipher uses one block,
    /// so a 128-bit block gives 16 bytes.
    /// </summary>
    internal int GetIvSize (int algorithm, int blockSize)
    {
      if (algorithm == EncryptionChaCha)
	return 12;
      else if (algorithm == EncryptionXSalsa20)
	return 24;
      else
	return blockSize / 8;
    }

    /// <summary>
    /// Encrypts or decrypts input into output in CBC mode with PKCS7 padding, using the key and IV
    /// from DeriveKeyAndIv. Bytes are gathered in pending and transformed in whole blocks, and the
    /// rest is flushed by TransformFinalBlock.
    /// </summary>
    private async Task CipherStreamAsync (ByteStream input, ByteStream output, bool encrypt)
    {
      SymmetricAlgorithm algorithm = CreateSymmetricAlgorithm (EncryptionAlgorithm);

      HashFactory.SetMode (algorithm, CipherMode.CBC);

      HashFactory.SetPadding (algorithm, PaddingMode.PKCS7);

      bool isStreamCipher = (EncryptionAlgorithm == EncryptionRc4 || EncryptionAlgorithm == EncryptionChaCha || EncryptionAlgorithm == EncryptionXSalsa20);

      BodyBuilder key = new BodyBuilder ();

      BodyBuilder iv = new BodyBuilder ();

      DeriveKeyAndIv (key, iv);

      try
	{
	  HashFactory.SetIv (algorithm, iv.ToBytes ());

	  HashFactory.SetKey (algorithm, key.ToBytes ());
	}
      catch (CryptographicException)
	{
	  throw new OAuthException (2801, "Error when generating Key and IV.");
	}

      byte[] buffer = new byte[BufferSize];

      int read = 0;

      DigestContext transformed = new DigestContext ();

      DigestContext pending = new DigestContext ();

      int state = MultipartNone;

      ICryptoTransform transform;

      try
	{
	  if (encrypt)
	    transform = algorithm.CreateEncryptor ();
	  else
	    transform = algorithm.CreateDecryptor ();
	}
      catch (CryptographicException ex)
        {	  
	  throw new OAuthException (ex);
        }

      try
	{

	  while (true)
	    {
	      read = await input.ReadBlockAsync (buffer);

	      if (read <= 0)
		break;

	      transformed.Clear ();

	      int blockSize = HashFactory.GetBlockSize (algorithm) / 8;

	      state = (encrypt) ? MultipartMiddle : MultipartLast;

	      pending.Append (buffer, read);

	      int count = 0;

	      // Stream ciphers transform all pending bytes. Block ciphers keep back at least one full
	      // block for TransformFinalBlock, which adds or strips the padding. With 16-byte blocks
	      // and 262144 pending bytes, (16384 - 1) × 16 = 262128 bytes are transformed and 16 are
	      // kept. With 20 pending bytes, (1 - 1) × 16 = 0 are transformed.
	      if (isStreamCipher)
		count = pending.Length ();
	      else
		count = (pending.Length () / blockSize - 1) * blockSize;

	      if (count > 0)
		{
		  try
		    {
		      byte[] block = new byte[count];

		      int written = transform.TransformBlock (pending.ToArray (), 0, count, block, 0);

		      transformed.Append (block, written);

		    }
		  catch (Exception ex)
		    {
		      throw new OAuthException (OAuthException.MessageOf (ex));
		    }

		  pending.RemoveStart (count);

		}

	      output.Write (transformed.ToArray ());

	    }

	  // When decrypting, state becomes MultipartLast after any read, so it is still MultipartNone
	  // only if the input was empty. That case throws, except for RC4.
	  if (read <= 0 && !encrypt && state != MultipartLast && EncryptionAlgorithm != EncryptionRc4)
	    {
	      throw new OAuthException ("Input cannot be empty.");
	    }

	  byte[] finalBlock;

	  try
	    {
	      // Flushes the held-back bytes. For block ciphers this pads on encryption and checks and
	      // removes the padding on decryption.
	      finalBlock = transform.TransformFinalBlock (pending.ToArray (), 0, pending.Length ());
	    }
	  catch (Exception ex)
	    {
	      throw new OAuthException (OAuthException.CodeOf (ex), OAuthException.MessageOf (ex));
	    }

	  output.Write (finalBlock);

	}
      catch (IOException ex)
	{
	  throw new OAuthException (305, "An I/O exception has occurred: " + OAuthException.MessageOf (ex));
	}
    }

    /// <summary>
    /// In encrypt mode, reads the caller stream, the data or the source file, compresses first when
    /// enabled, and writes the result to path. In decrypt mode, reads path and writes to the source
    /// file or to memory, with the decompressor placed after decryption. This is the reverse order,
    /// so each mode undoes the other.
    /// </summary>
    protected internal async Task EncryptFileAsync (string path, bool encrypt, DigestContext data, ByteStream stream)
    {

      // The check accepts either data or a source file name.
      if (data == null && GetLength (GetSourceFileName ()) == 0)
	{
	  throw new OAuthException (508, "Must provide either a file or data to encrypt/decrypt.");
	}

      bool closeInput = true;

      bool closeOutput = true;

      ByteStream output = null;

      ByteStream input = null;

      MemoryBuffer memoryOutput = null;

      if (encrypt)
	{
	  try
	    {
	      output = new FileReadSource (path);
	    }
	  catch (FileNotFoundException ex)
	    {
	      throw new OAuthException (306, "An I/O exception has occurred: " + OAuthException.MessageOf (ex));
	    }

	  if (stream != null)
	    {
	      // A caller-supplied stream is closed afterwards only when ShouldCloseStreams allows it.
	      // Streams opened here are always closed.
	      closeInput = ShouldCloseStreams ();

	      input = stream;
	    }
	  else if (data != null && data.Length () > 0)
	    {
	      input = new FileReader2 (data.ToArray ());
	    }
	  else
	    {
	      try
		{
		  input = new BodyStream (GetSourceFileName ());
		}
	      catch (FileNotFoundException ex)
		{
		  throw new OAuthException (305, "An I/O exception has occurred: " + OAuthException.MessageOf (ex));
		}

	    }

	  if (IsCompressed ())
	    {
	      // Wrapping the input means bytes are compressed as they are read, so the cipher sees
	      // compressed data.
	      ByteStream compressed = new CompressStream (input, compressionMethod - 1);
	      input = compressed;
	    }

	}
      else
	{
	  try
	    {
	      input = new BodyStream (path);
	    }
	  catch (FileNotFoundException ex)
	    {
	      throw new OAuthException (305, "An I/O exception has occurred: " + OAuthException.MessageOf (ex));
	    }

	  if (GetLength (GetSourceFileName ()) > 0)
	    {
	      try
		{
		  output = new FileReadSource (GetSourceFileName ());
		}
	      catch (FileNotFoundException ex)
		{
		  throw new OAuthException (306, "An I/O exception has occurred: " + OAuthException.MessageOf (ex));
		}
	    }
	  else
	    {
	      // With no local file to decrypt into, output goes to a memory buffer that is copied into
	      // data once closed.
	      memoryOutput = new MemoryBuffer ();
	      output = memoryOutput;
	    }

	  if (IsCompressed ())
	    {
	      // Decrypted bytes are written into the decompressor, which writes the expanded data to
	      // the file or memory output.
	      DecompressStream decompressed = new DecompressStream (output, compressionMethod - 1);
	      output = decompressed;

	    }

	}

      try
	{
	  // Without encryption settings the bytes are copied as they are, still passing through the
	  // compressor or decompressor when compression is on.
	  if (RequiresEncryption ())
	    {
	      await CipherStreamAsync (input, output, encrypt);
	    }
	  else
	    {
	      byte[] buffer = new byte[BufferSize];

	      int read = 0;

	      while (true)
		{
		  read = await input.ReadBlockAsync (buffer);

		  if (read <= 0)
		    break;

		  await output.WriteAsync (buffer, 0, read);

		}

	      buffer = null;

	    }
	}
      catch (IOException ex)
	{
	  throw new OAuthException (305, "An I/O exception has occurred: " + OAuthException.MessageOf (ex));

	}
      finally
	{
	  try
	    {
	      if (closeInput && input != null)
		{
		  input.Close ();

		  input = null;
		}

	      if (closeOutput && output != null)
		{
		  output.Close ();

		  output = null;

		  // Memory output is copied after the decompressor wrote its last block on close.
		  if (memoryOutput != null && !encrypt && GetLength (GetSourceFileName ()) == 0)
		    {
		      // The memory copy is taken only after Close, so the decompressor's last block is
		      // included.
		      data.SetBytes (memoryOutput.ToArray ());

		    }

		}

	    }
	  catch (IOException)
	    {

	      throw new OAuthException (304, "Error writing data.");
	    }

	}
    }

    /// <summary>
    /// When streams are not closed automatically, a DecryptingStream must be told to Finish so its
    /// final padded block is written. ClearState calls this after detaching the output stream.
    /// </summary>
    private void FinishDecryption (ByteStream stream)
    {
      if (stream != null && stream is DecryptingStream && !ShouldCloseStreams ())
	{
	  try
	    {
	      stream.Finish ();
	    }
	  catch (Exception ex)
	    {
	      throw new OAuthException (ex, 2801, "Error during decryption.");
	    }
	}
    }

    /// <summary>
    /// Builds a CBC/PKCS7 decryptor for the DecryptingStream used by StartTransfer. In FIPS mode
    /// only AES is allowed, or 3DES when BlockPadding reports FIPS support.
    /// </summary>
    protected internal ICryptoTransform CreateDecryptor ()
    {
      BodyBuilder key = new BodyBuilder ();

      BodyBuilder iv = new BodyBuilder ();

      DeriveKeyAndIv (key, iv);

      if (Defaults.FipsMode && EncryptionAlgorithm != EncryptionAes)
	{
	  if (EncryptionAlgorithm != EncryptionTripleDes || !BlockPadding.IsFipsAvailable ())
	    throw new OAuthException ("FIPS does not support this algorithm.");
	}

      try
	{
	  SymmetricAlgorithm algorithm = CreateSymmetricAlgorithm (EncryptionAlgorithm);

	  HashFactory.SetMode (algorithm, CipherMode.CBC);

	  HashFactory.SetPadding (algorithm, PaddingMode.PKCS7);

	  return algorithm.CreateDecryptor (key.ToBytes (), iv.ToBytes ());
	}
      catch (Exception ex)
	{
	  throw new OAuthException (ex.Message);
	}
    }

    /// <summary>
    /// When both key and IV are given, they are decoded by ImportPasswordKey and the password is
    /// not used. Otherwise the password is required and stretched into key and IV lengths that
    /// match the chosen cipher.
    /// </summary>
    protected internal void DeriveKeyAndIv (BodyBuilder key, BodyBuilder iv)
    {
      if (EncryptionKey.Length () > 0 && EncryptionIv.Length () > 0)
	{
	  ImportPasswordKey (EncryptionKey.ToBytes (), key);

	  ImportPasswordKey (EncryptionIv.ToBytes (), iv);

	  return;
	}

      if (EncryptionPassword.Length () == 0)
	throw new OAuthException (ErrorMissingValue, "EncryptionPassword must be set unless both EncryptionKey and EncryptionIV are specified.");

      if (Defaults.FipsMode && EncryptionPasswordKdf == 0)
	throw new OAuthException (ErrorCrypto, "The specified EncryptionPasswordKDF is not FIPS compliant.");

      try
	{
	  SymmetricAlgorithm algorithm = CreateSymmetricAlgorithm (EncryptionAlgorithm);

	  // Lengths come from the cipher itself: key size in bits divided by 8, and the IV size from
	  // GetIvSize.
	  int keySize = HashFactory.GetKeySize (algorithm) / 8;

	  int ivSize = GetIvSize (EncryptionAlgorithm, HashFactory.GetBlockSize (algorithm));

	  byte[] keyBytes = new byte[keySize];

	  byte[] ivBytes = new byte[ivSize];

	  if (EncryptionPasswordKdf == 0)
	    {
	      PasswordDeriver deriver = new PasswordDeriver ();

	      deriver.SetPassword (EncryptionPassword.GetString ());

	      deriver.Derive (10, keyBytes, ivBytes, false);
	    }
	  else if (EncryptionPasswordKdf == 1)
	    {
	      // The PBKDF2 salt is the SHA-256 digest of the password. One output of keySize + ivSize
	      // bytes is split with the key first. A 32-byte key and 16-byte IV take 48 bytes: bytes
	      // 0–31 form the key and bytes 32–47 the IV.
	      byte[] salt = BlockPadding.Hash ("sha256", EncryptionPassword.ToBytes ());

	      byte[] derived = BlockPadding.DeriveBytes ("HMACSHA256", EncryptionPassword.ToBytes (), salt, Pbkdf2Iterations, keySize + ivSize);

	      Array.Copy (derived, 0, keyBytes, 0, keyBytes.Length);

	      Array.Copy (derived, keyBytes.Length, ivBytes, 0, ivBytes.Length);
	    }

	  key.SetBytes (keyBytes);

	  iv.SetBytes (ivBytes);
	}
      catch (Exception)
	{
	  // Any failure in this block, including an unsupported algorithm, is reported as the same
	  // error 2801.
	  throw new OAuthException (2801, "Error when generating Key and IV.");
	}
    }

    /// <summary>
    /// Decodes the configured key or IV text through BerWriter in format 8, using KeyEncoding, with
    /// strict checking off. When decoding throws, the output is left empty.
    /// </summary>
    protected internal void ImportPasswordKey (byte[] value, BodyBuilder output)
    {
      BerWriter decoder = new BerWriter (null, KeyEncoding);

      decoder.SetStrict (false);

      decoder.SetInput (value);

      decoder.SetFormat (8);

      try
	{
	  decoder.Decode ();
	}
      catch (OAuthException)
	{
	  output.SetBytes (Defaults.EmptyBytes);
	  return;
	}

      output.SetBytes (decoder.GetOutput ());
    }

    /// <summary>
    /// When the response length counter is 0, calls Create on the local file path and turns an
    /// IOException into ErrorFile. DownloadAsync calls this for file targets.
    /// </summary>
    protected internal void DeleteTempFile ()
    {
      if (Counters[ResponseIndex].Length == 0)
	{
	  try
	    {
	      new ByteBufferStream (GetSourceFileName ()).Create ();
	    }
	  catch (IOException ex)
	    {
	      throw new OAuthException (ErrorFile, OAuthException.MessageOf (ex));
	    }
	}
    }

    protected internal void DeleteFileQuietly (string path)
    {
      if (path == null || path.Length == 0)
	return;

      try
	{
	  new ByteBufferStream (path).Delete ();
	}
      catch (Exception) { }
    }

    /// <summary>
    /// Creates a temp file under TempPath and stores its path. StartTransfer uses this when no
    /// DownloadTempFile is configured.
    /// </summary>
    protected internal void GenerateTempPath (BodyBuilder output)
    {
      string path = ByteBufferStream.CreateTemp (TempPath.GetString ()).GetPath ();

      output.Assign (path);
    }

    /// <summary>
    /// Returns 0 for an empty path without touching the file system.
    /// </summary>
    protected internal long GetFileSize (string path)
    {
      if (GetLength (path) > 0)
	return new ByteBufferStream (path).Length;

      return 0;
    }

    /// <summary>
    /// Bytes left to upload, by priority: the upload stream's length minus its position (0 if that
    /// fails), then the source file length, then the data length.
    /// </summary>
    protected internal long GetRemainingLength (DigestContext data)
    {
      if (DestinationStream != null)
	{
	  try
	    {
	      return DestinationStream.BaseStream.Length - DestinationStream.BaseStream.Position;
	    }
	  catch (Exception)
	    {
	      return 0;
	    }
	}

      if (SourceData.FileNameLength () != 0)
	return new ByteBufferStream (GetSourceFileName ()).Length;

      if (data.Length () != 0)
	return data.Length ();

      return 0;
    }

    protected internal void CheckSourceReadable ()
    {
      if (SourceData.FileNameLength () > 0 && !new ByteBufferStream (GetSourceFileName ()).Exists ())
	throw new OAuthException (ErrorFile, "Cannot open file \"" + GetSourceFileName () + "\" for reading.");
    }

    /// <summary>
    /// Throws only when overwrite is off, the file exists, StartByte is 0 and the download is not a
    /// resume. A resume means resume is enabled and a Range is set that does not start at "0-".
    /// </summary>
    protected internal void CheckOverwrite ()
    {
      if (SourceData.FileNameLength () > 0)
	{
	  bool exists = new ByteBufferStream (GetSourceFileName ()).Exists ();

	  if (!OverwriteEnabled & exists && StartByte == 0)
	    {
	      if (DisableResume || RangeHeader.Length () == 0 || RangeHeader.StartsWith ("0-"))
		throw new OAuthException (ErrorFileExists, "LocalFile exists and Overwrite is set to False.");
	    }
	}
    }

    /// <summary>
    /// Builds the HTTP Range value from StartByte and the Range setting. With StartByte 0 and Range
    /// "100-199" the result is "bytes=100-199". With StartByte 50 and no Range it is "bytes=50-".
    /// With StartByte 50 and Range "100-199", 50 is added to the start, giving "bytes=150-199".
    /// With neither set, header stays empty.
    /// </summary>
    protected internal void BuildRangeHeader (BodyBuilder header)
    {
      header.Clear ();

      if (StartByte <= 0 && RangeHeader.Length () > 0)
	{
	  header.Assign ("bytes=");

	  header.Append (RangeHeader.GetString ());

	  return;
	}

      if (StartByte > 0)
	{
	  long start = StartByte;

	  long end = -1;

	  if (RangeHeader.Length () > 0)
	    {
	      int dash = RangeHeader.IndexOf ('-');

	      // With StartByte set, the Range value needs a number before the dash. A missing dash or
	      // a leading one, as in "-500", is rejected.
	      if (dash <= 0)
		throw new OAuthException (202, "The Range property's value is not formatted correctly.");

	      header.CopyFrom (RangeHeader);

	      header.Keep (0, dash);

	      start += header.ToLong ();

	      if (RangeHeader.Length () > dash + 1)
		{
		  header.Assign (RangeHeader.Substring (dash + 1));

		  end = header.ToLong ();

		  // The shifted start must stay below the range end. StartByte 100 with Range "100-199"
		  // gives 200 ≥ 199 and throws.
		  if (start >= end)
		    throw new OAuthException (202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
		}
	    }

	  header.Assign ("bytes=");

	  header.AppendLong (start);

	  header.AppendChar ('-');

	  if (end > -1)
	    header.AppendLong (end);
	}
    }

    /// <summary>
    /// On a resume, the connection is switched to append mode. For encrypted or compressed
    /// downloads the append goes to DownloadTempFile, and resuming into a stream is refused. For
    /// plain downloads it goes to the local file. The &amp;&amp; in the first test binds tighter
    /// than ||, so compression alone takes the first branch.
    /// </summary>
    protected internal void ResumeDownload (bool decrypt)
    {
      if (StartByte > 0 || !DisableResume && RangeHeader.Length () > 0 && !RangeHeader.StartsWith ("0-"))
	{
	  if (decrypt && RequiresEncryption () || IsCompressed ())
	    {
	      if (SourceStream != null)
		throw new OAuthException (ErrorResumeStream, "Resuming a download of an encrypted file to a stream is not supported.");

	      if (DownloadTempFile.Length () > 0)
		SetAppend (true);
	    }
	  else if (SourceData.FileNameLength () > 0)
	    {
	      SetAppend (true);
	    }
	}
    }

    protected internal void BeginTransfer (bool decrypt)
    {
      BeginTransfer (decrypt, -1);
    }

    protected internal void BeginTransfer (bool decrypt, long length)
    {
      StartTransfer (decrypt, length, true);
    }

    /// <summary>
    /// Chooses where downloaded bytes go before the request runs, applies the data limit, and
    /// optionally starts progress. The overwrite check runs only when a local file, not a stream,
    /// is the target.
    /// </summary>
    protected internal void StartTransfer (bool decrypt, long length, bool beginProgress)
    {
      if (SourceStream == null && SourceData.FileNameLength () > 0)
	CheckOverwrite ();

      ApplyTransferredDataLimit (true);

      if (decrypt && RequiresEncryption () || IsCompressed ())
	{
	  if (SourceStream != null)
	    {
	      ByteStream output = SourceStream;

	      // The decryptor is wrapped around the decompressor, so received bytes are decrypted
	      // first and then decompressed on their way into SourceStream.
	      if (IsCompressed ())
		output = new DecompressStream (SourceStream, compressionMethod - 1);

	      if (decrypt && RequiresEncryption ())
		output = new DecryptingStream (output, CreateDecryptor ());

	      base.SetOutputStream (output);
	    }
	  else
	    {
	      if (DownloadTempFile.Length () == 0)
		{
		  // A resumed encrypted or compressed download must name its temp file. A generated path
		  // is a new file with no earlier bytes to append to.
		  if (StartByte > 0 || !DisableResume && RangeHeader.Length () > 0 && !RangeHeader.StartsWith ("0-"))
		    throw new OAuthException (ErrorTempFileRequired, "DownloadTempFile must be specified when resuming download of an encrypted file.");

		  GenerateTempPath (DownloadTempFile);
		}

	      // The encrypted or compressed body lands in the temp file, and DownloadAsync turns it
	      // into the final output afterwards.
	      base.SetLocalFile (DownloadTempFile.GetString ());
	    }
	}
      else if (SourceStream != null)
	{
	  base.SetOutputStream (SourceStream);
	}
      else if (SourceData.FileNameLength () > 0)
	{
	  base.SetLocalFile (GetSourceFilePath ());
	}

      if (beginProgress)
	BeginProgress (length);
    }

    /// <summary>
    /// Undoes the per-transfer setup from StartTransfer: progress, append mode, the data limit, and
    /// then the headers, files and streams through ClearState.
    /// </summary>
    protected internal void ResetTransfer ()
    {
      EndProgress ();

      SetAppend (false);

      ApplyTransferredDataLimit (false);

      ClearState ();
    }

    /// <summary>
    /// Copies the response body into data only for a plain download to memory. Encrypted,
    /// compressed and temp-file downloads are left to DownloadAsync.
    /// </summary>
    protected internal void WriteEmptyBody (DigestContext data)
    {
      if (IsCompressed () || RequiresEncryption () || DownloadTempFile.Length () > 0)
	return;

      if (DownloadTempFile.Length () == 0 && SourceStream == null && SourceData.FileNameLength () == 0)
	data.SetBytes (GetResponseBody ());
    }

    /// <summary>
    /// Plain downloads, or any download without a temp file, copy the body into data when there is
    /// no file or stream target. For a file target they call DeleteTempFile. Encrypted or
    /// compressed downloads in a temp file are decrypted or decompressed into the file or data, and
    /// the temp file is deleted even if that fails.
    /// </summary>
    protected internal async Task DownloadAsync (DigestContext data, bool decrypt)
    {
      if (!decrypt && !IsCompressed () || DownloadTempFile.Length () == 0)
	{
	  if (SourceStream == null)
	    {
	      if (SourceData.FileNameLength () == 0)
		WriteResponseBody (data);
	      else
		DeleteTempFile ();
	    }
	}

      if ((decrypt || IsCompressed ()) && DownloadTempFile.Length () > 0)
	{
	  try
	    {
	      await EncryptFileAsync (DownloadTempFile.GetString (), false, data, null);
	    }
	  finally
	    {
	      DeleteFileQuietly (DownloadTempFile.GetString ());

	      DownloadTempFile.Clear ();
	    }
	}
    }

    /// <summary>
    /// Sets the request body source in this order: the fileName argument, the upload stream, then
    /// the source file. Returns true only when none of these is present.
    /// </summary>
    protected internal async Task<bool> ExecuteAsync (string fileName)
    {
      if (GetLength (fileName) > 0)
	{
	  SetUploadFile (fileName);

	  return false;
	}

      if (DestinationStream != null)
	{
	  await base.SetUploadStreamAsync (DestinationStream);

	  return false;
	}

      if (SourceData.FileNameLength () > 0)
	{
	  SetUploadFile (GetSourceFileName ());

	  return false;
	}

      return true;
    }

    /// <summary>
    /// Reads one piece starting at StartByte into chunk, of size min(FragmentSize, length -
    /// StartByte). With length 25 MiB, FragmentSize 10 MiB and StartByte 20 MiB, the piece is 5
    /// MiB. Files and streams are read until the piece is full, and in-memory data is sliced at
    /// StartByte.
    /// </summary>
    private async Task ReadChunkAsync (ByteStream stream, DigestContext data, bool fromFile, long length, DigestContext chunk)
    {
      int size = (int) (length - StartByte > FragmentSize ? FragmentSize : length - StartByte);

      if (DestinationStream != null | fromFile)
	{
	  chunk.SetLength (size);

	  int remaining = size;

	  while (remaining > 0)
	    {
	      try
		{
		  int read = await stream.ReadAsync (chunk.GetBuffer (), size - remaining, remaining);

		  // A short stream or file throws here instead of sending a partly filled piece. The chunk
		  // is cleared before the error is reported.
		  if (read <= 0)
		    throw new IOException ("Unexpected end of data.");

		  remaining -= read;
		}
	      catch (IOException ex)
		{
		  chunk.Clear ();

		  if (fromFile)
		    throw new OAuthException (ErrorFile, "Error when reading file: " + OAuthException.MessageOf (ex));

		  throw new OAuthException (ErrorStream, "Error when reading stream: " + OAuthException.MessageOf (ex));
		}
	    }
	}
      else
	{
	  chunk.Set (data.Slice ((int) StartByte), size);
	}
    }

    protected internal async Task PutFileAsync (long length, DigestContext data, string fileName)
    {
      await PutStreamAsync (length, data, fileName, "", null);
    }

    /// <summary>
    /// Uploads length bytes in pieces, optionally computing a Base64 digest of all pieces into
    /// hashOutput. A file source is opened and seeked to StartByte. A stream source is seeked to
    /// StartByte. Each piece goes to OnChunkReadAsync.
    /// </summary>
    protected internal async Task PutStreamAsync (long length, DigestContext data, string fileName, string hashAlgorithm, BodyBuilder hashOutput)
    {
      // An empty upload only reports progress at 0% and then 100%. Errors from the handlers are
      // ignored, and no file or stream is opened.
      if (length == 0)
	{
	  try
	    {
	      FireProgress (0, 0, 0, 0);
	    }
	  catch (Exception) { }

	  try
	    {
	      FireProgress (0, 0, 0, 100);
	    }
	  catch (Exception) { }

	  return;
	}

      bool useFile = false;

      BlockPadding chunkHasher = null;

      bool computeHash = GetLength (hashAlgorithm) > 0 && hashOutput != null;

      if (computeHash)
	{
	  try
	    {
	      hashOutput.Clear ();

	      chunkHasher = new BlockPadding ();

	      chunkHasher.Init (hashAlgorithm, false, UsePlatformHash);
	    }
	  catch (CryptographicException ex)
	    {
	      throw new OAuthException (2801, ex.Message);
	    }
	}

      BodyStream fileStream = null;

      if (GetLength (fileName) > 0 || DestinationStream == null && SourceData.FileNameLength () > 0)
	{
	  string path = GetLength (fileName) > 0 ? fileName : GetSourceFileName ();

	  try
	    {
	      fileStream = new BodyStream (path);

	      if (StartByte > 0)
		fileStream.Seek (StartByte);
	    }
	  catch (Exception)
	    {
	      if (fileStream != null)
		{
		  try
		    {
		      fileStream.Close ();
		    }
		  catch (IOException) { }
		}

	      throw new OAuthException (ErrorFile, "Cannot open file \"" + path + "\" for reading.");
	    }

	  useFile = true;
	}
      else if (DestinationStream != null && StartByte > 0)
	{
	  try
	    {
	      DestinationStream.Seek (StartByte);
	    }
	  catch (Exception)
	    {
	      throw new OAuthException (ErrorStream, "Could not seek upload stream to StartByte.");
	    }
	}

      // Rounds up. length 25 MiB with FragmentSize 10 MiB gives 2 + 1 = 3 pieces. currentChunk
      // starts at StartByte / FragmentSize, so a resume at 20 MiB starts at piece 2.
      totalChunks = (int) (length / FragmentSize) + (length % FragmentSize == 0 ? 0 : 1);

      currentChunk = (int) (StartByte / FragmentSize);

      if (StartByte < length)
	{
	  BeginNestedProgress (length);

	  try
	    {
	      try
		{
		  DigestContext chunk = new DigestContext ();

		  // ReadChunkAsync reads from StartByte but does not change it. This loop ends only if
		  // StartByte is advanced during each pass, which OnChunkReadAsync overrides must do.
		  while (StartByte < length)
		    {
		      DoEvents ();

		      await ReadChunkAsync (useFile ? fileStream : DestinationStream, data, useFile, length, chunk);

		      await OnChunkReadAsync (chunk, length);

		      if (computeHash)
			{
			  try
			    {
			      chunkHasher.Update (chunk.GetBuffer (), 0, chunk.Length (), false);
			    }
			  catch (CryptographicException ex)
			    {
			      throw new OAuthException (2801, ex.Message);
			    }
			}

		      currentChunk++;

		      bool[] abort = new bool[1];

		      // The handler sets abort[0] to stop the upload, which ends in ErrorAborted after the
		      // file is closed.
		      OnProgressChunk (currentChunk, totalChunks, abort);

		      if (abort[0])
			throw new OAuthException (ErrorAborted, "Upload was aborted by user.");
		    }
		}
	      catch (OAuthException)
		{
		  if (useFile)
		    {
		      try
			{
			  fileStream.Close ();
			}
		      catch (IOException) { }
		    }

		  // The opened file is closed before the error is rethrown. The finally block ends the
		  // nested progress either way.
		  throw;
		}
	    }
	  finally
	    {
	      EndProgress ();
	    }
	}

      if (computeHash)
	{
	  try
	    {
	      chunkHasher.Final (Defaults.EmptyBytes, true);

	      hashOutput.Assign (StringUtil.BytesToString (StringUtil.EncodeBase64 (chunkHasher.GetHash (), false)));
	    }
	  catch (CryptographicException ex)
	    {
	      throw new OAuthException (2801, ex.Message);
	    }
	}

      // A finished upload clears the resume offset and piece counters, so the next upload starts
      // from the beginning.
      StartByte = 0;

      currentChunk = totalChunks = 0;

      if (DestinationStream != null && ShouldCloseStreams ())
	{
	  try
	    {
	      DestinationStream.Close ();
	    }
	  catch (Exception ex)
	    {
	      throw new OAuthException (ErrorStream, "Error when closing stream: " + OAuthException.MessageOf (ex));
	    }
	}

      if (useFile)
	{
	  try
	    {
	      fileStream.Close ();
	    }
	  catch (IOException ex)
	    {
	      throw new OAuthException (ErrorFile, "Error when closing file: " + OAuthException.MessageOf (ex));
	    }
	}
    }

    /// <summary>
    /// Hook called with each piece read by PutStreamAsync. Subclasses send the piece here. The base
    /// does nothing.
    /// </summary>
    protected internal virtual async Task OnChunkReadAsync (DigestContext chunk, long length)
    {
    }

    /// <summary>
    /// Percent done from progressBase + progressCurrent over progressTotal. An unknown total
    /// returns -1. 512 of 2048 gives 25. Reaching the total gives exactly 100. A total of 0 in a
    /// running state also counts as 100.
    /// </summary>
    private int GetProgressPercent ()
    {
      long done = progressBase + progressCurrent;

      if (progressTotal == -1)
	return -1;

      if (done == 0)
	{
	  if (progressTotal == 0 && (progressState == ProgressStateNested || progressState == ProgressStateTransfer))
	    {
	      return 100;
	    }
	  return ProgressNone;
	}

      if (done == progressTotal)
	return 100;
      return (int) ((double) done / (double) progressTotal * 100.0);
    }

    protected internal void FinishProgress ()
    {
      BeginProgress (-1);
    }

    /// <summary>
    /// Starts a single-request progress run. With ProgressAbsolute, StartByte 1000 and length 5000,
    /// counting starts at 1000 of 5000. With relative progress it starts at 0 of 4000. A negative
    /// length leaves the total at -1, to be resolved from the response when the first event
    /// arrives.
    /// </summary>
    protected internal void BeginProgress (long length)
    {
      EndProgress ();

      progressBase = (ProgressAbsolute) ? StartByte : 0;

      progressCurrent = 0;

      if (length >= 0)
	{
	  progressTotal = length;

	  if (!ProgressAbsolute)
	    progressTotal -= StartByte;
	}

      progressState = ProgressStateTransferStart;
    }

    /// <summary>
    /// Only the outermost call resets and starts a nested run. Inner calls only increase the depth,
    /// and each EndProgress call lowers it again.
    /// </summary>
    protected internal void BeginNestedProgress (long length)
    {
      if (progressDepth == 0)
	{
	  EndProgress ();

	  progressDepth++;

	  progressBase = (ProgressAbsolute) ? StartByte : 0;

	  progressCurrent = 0;

	  progressTotal = length;

	  if (!ProgressAbsolute)
	    progressTotal -= StartByte;

	  progressState = ProgressStateNestedStart;
	}
      else
	{
	  progressDepth++;
	}

    }

    /// <summary>
    /// Fires when the total is unknown, at 100%, or when the percent has moved by at least
    /// ProgressStep since the last firing. After EndProgress, lastPercent is -1. With step 1 the
    /// first 0% fires (0 - (-1) = 1), but with step 5 it does not.
    /// </summary>
    private void FireProgressIfNeeded (int direction)
    {
      int percent = GetProgressPercent ();

      if (percent == -1 || percent == 100 || (percent - lastPercent) >= ProgressStep)
	{
	  lastPercent = percent;
	  FireProgress (direction, (progressBase + progressCurrent), progressTotal, lastPercent);
	}
    }

    protected internal void EndProgress ()
    {
      EndProgressCore (false);
    }

    /// <summary>
    /// Without force, progress is cleared only when the depth drops to 0 or below. With force, it
    /// is cleared at once whatever the nesting.
    /// </summary>
    private void EndProgressCore (bool force)
    {
      progressDepth--;

      if (force || progressDepth <= 0)
	{
	  progressDepth = 0;

	  progressState = ProgressInactive;

	  progressBase = progressCurrent = progressTotal = -1;

	  lastPercent = -1;
	}
    }

    /// <summary>
    /// Feeds a count from the connection's events into the progress state. Nested runs accept only
    /// direction 0 and download runs only direction 1, and everything is ignored while inactive.
    /// </summary>
    private void UpdateProgress (int direction, long count)
    {
      if ((progressState == ProgressInactive) ||
	  (progressState <= ProgressStateNested && direction != AuxiliaryClient) || (progressState >= ProgressStateTransferStart && direction != AuxiliaryServer))
	{
	  return;
	}

      switch (progressState)
	{

	  case ProgressStateNestedStart:


	    try
	      {
		FireProgressIfNeeded (direction);
	      }
	    finally
	      {
		progressState = ProgressStateNested;
	      }
	    break;

	  case ProgressStateNested:

	    // -1 from a start event carries no count. -2 from an end event either completes the run or
	    // folds the finished request into progressBase. For example, base 0 and current 10 MiB
	    // with a total of 25 MiB become base 10 MiB and current 0, so the next request's counts
	    // add on top.
	    if (count != UnknownLength)
	      {
		if (count == EndOfTransfer)
		  {

		    if ((progressBase + progressCurrent) == progressTotal)
		      {
			count = 0;
		      }
		    else
		      {
			progressBase += progressCurrent;

			progressCurrent = 0;

			return;
		      }

		  }
		else if ((progressBase + count) > progressTotal)
		  {
		    // Counts that would pass the total are capped at total minus base, so the reported
		    // percent never goes above 100.
		    count = progressTotal - progressBase;
		  }

		if (count >= 0)
		  progressCurrent = count;

		try
		  {
		    FireProgressIfNeeded (direction);
		  }
		finally
		  {

		    if ((progressBase + progressCurrent) == progressTotal)
		      {
			EndProgressCore (true);
		      }
		  }
	      }

	    break;

	  case ProgressStateTransferStart:


	    if (progressTotal < 0)
	      {
		// The total is taken from the response length counter, plus StartByte in absolute mode. It
		// stays unknown only when both the request and the response report length type 2.
		if (GetResponseLengthType () == 2 && GetRequestLengthType () == 2)
		  {
		    progressTotal = UnknownLength;
		  }
		else
		  {
		    progressTotal = Counters[ResponseIndex].Length;

		    if (ProgressAbsolute)
		      progressTotal += StartByte;
		  }
	      }

	    try
	      {
		FireProgressIfNeeded (direction);
	      }
	    finally
	      {
		progressState = ProgressStateTransfer;
	      }

	    break;

	  case ProgressStateTransfer:

	    // At the end event, a run with an unknown total is ended at once. A run that already
	    // reached its total is closed by the check after firing.
	    if (count == EndOfTransfer)
	      {
		if ((progressBase + progressCurrent) == progressTotal)
		  {
		    count = 0;
		  }
		else if (progressTotal == UnknownLength)
		  {
		    EndProgressCore (true);
		    return;
		  }

	      }

	    if (count >= 0)
	      progressCurrent = count;

	    try
	      {
		FireProgressIfNeeded (direction);
	      }
	    finally
	      {
		if ((progressBase + progressCurrent) == progressTotal)
		  {
		    EndProgressCore (true);
		  }
	      }


	    break;
	}


    }

    protected internal async Task UploadFileAsync (string path, int action, string text)
    {
      await UploadChunkAsync (path, action, text, true);
    }

    /// <summary>
    /// The text is encoded with the request charset and sent with length -1.
    /// </summary>
    protected internal async Task UploadChunkAsync (string path, int action, string text, bool parseResponse)
    {
      await SendDataAsync (path, action, TextCodec.GetBytes (text), -1, parseResponse);
    }

    /// <summary>
    /// Detaches every per-transfer target and header list. The output stream is captured before it
    /// is detached, so a DecryptingStream can still be finished and write its last block.
    /// </summary>
    protected internal virtual void ClearState ()
    {
      RequestHeaders.Clear ();

      ResponseHeaders.Clear ();

      base.SetLocalFile ("");

      SetUploadFile ("");

      ByteStream output = GetOutputStream ();
      base.SetOutputStream (null);

      base.SetInputStream (null);
      FinishDecryption (output);
    }

    /// <summary>
    /// Reads the response body as text with the response charset. A leading UTF-8 byte order mark
    /// is skipped so it does not appear as a character.
    /// </summary>
    protected internal void ReadRequestBody (BodyBuilder response)
    {
      byte[] body = GetResponseBody ();

      if (ByteCollector.StartsWith (body, Utf8Bom))
        {
	  response.Assign (TextCodec.GetString (body, Utf8Bom.Length, body.Length - Utf8Bom.Length));
	  return;
        }

      response.Assign (TextCodec.GetString (body));
    }

    protected internal virtual void OnRetry ()
    {

    }

    protected internal void WriteResponseBody (DigestContext data)
    {
      data.SetBytes (GetResponseBody ());
    }

    /// <summary>
    /// Sends a request and routes the body to the error or success handler. PATCH and MOVE are sent
    /// as PUT (5) with a method override, which is cleared again even when sending throws.
    /// </summary>
    protected internal async Task ExecuteRequestAsync (int action, bool parseResponse)
    {
      OAuthException error = null;

      try
      {

        if (action == ActionPatch)
        {
          SetHttpMethodOverride ("PATCH");

          action = 5;
        }
        else if (action == ActionMove)
        {
          SetHttpMethodOverride ("MOVE");

          action = 5;
        }

        await SendRequestAsync (action);

      }
      catch (OAuthException e)
      {
        error = e;
      }
      finally
      {
        SetHttpMethodOverride ("");
      }

      BodyBuilder response = new BodyBuilder ();

      if (error != null)
      {
        ReadRequestBody (response);

        // A failed request with a body is passed to HandleErrorResponseAsync before the original
        // error is rethrown, except for errors 301 and 201. Without a body, a failed HEAD (action
        // 3) calls OnRetry first. action was only rewritten for PATCH and MOVE, so this still
        // tests the original HEAD.
        if (response.Length () > 0 && error.GetCode () != 301 && error.GetCode () != 201)
        {
          await HandleErrorResponseAsync (response);

          throw error;
        }
        else
        {
          if (action == 3)
          {
            OnRetry ();
          }

          throw error;
        }
      }

      if (parseResponse)
      {
        ReadRequestBody (response);

        await HandleResponseAsync (response);
      }
    }

    /// <summary>
    /// Appends the sent header bytes, when present, and the request body, both decoded as ASCII.
    /// </summary>
    private void AppendRawRequest (BodyBuilder output)
    {
      if (!IsTransferredRequestEnabled ())
      {
        throw new OAuthException (ErrorTransferredRequestOff, "You must set TransferredRequest to ON first.");
      }

      output.Append ((RequestHeaderBytes != null ? StringUtil.AsciiToString (RequestHeaderBytes) : "") + StringUtil.AsciiToString (RequestBody.GetBytes ()));
    }

    private void AppendRawResponse (BodyBuilder output)
    {
      if (!IsTransferredRequestEnabled ())
      {
        throw new OAuthException (ErrorTransferredRequestOff, "You must set TransferredRequest to ON first.");
      }

      output.Append (GetStatusLine () + LineBreak + GetResponseHeadersText () + LineBreak + StringUtil.BytesToString (GetResponseBody ()));
    }

    /// <summary>
    /// Returns the value of the first parsed response header that matches name, or "" when none
    /// does.
    /// </summary>
    protected internal string GetHeaderValue (string name)
    {
      ObjectList headers = GetParsedHeaders ();

      for (int i = 0; i < headers.Count; i++)
      {
	global::HeaderEntry header = (global::HeaderEntry) headers[i];
	if (header.Matches (name))
	  {
	    return header.GetValue ();
	  }
      }

      return "";
    }

    /// <summary>
    /// Appends the last request and response to the raw log buffers when TransferredRequest is on,
    /// with begin and end markers when TraceEnabled is set. Exceptions are caught, so logging never
    /// interrupts a transfer.
    /// </summary>
    protected internal void AppendTransferredMessage ()
      {
        if (!IsTransferredRequestEnabled ())
          return;

        try
	  {
	    if (TraceEnabled)
	      {
		RawRequestBuffer.Append ("*********BEGIN REQUEST*********\r\n");
	      }

	    AppendRawRequest (RawRequestBuffer);

	    if (TraceEnabled)
	      {
		RawRequestBuffer.Append ("\r\n*********END REQUEST*********\r\n");

		RawResponseBuffer.Append ("*********BEGIN RESPONSE*********\r\n");
	      }

	    AppendRawResponse (RawResponseBuffer);

	    if (TraceEnabled)
	      {
		RawResponseBuffer.Append ("\r\n*********END RESPONSE*********\r\n");
	      }

	  }
        catch (Exception)
	  {
	  }
      }

    protected internal void ClearLogBuffers ()
    {
      RawRequestBuffer.Clear ();
      RawResponseBuffer.Clear ();
    }

    /// <summary>
    /// Request headers keep duplicates, so repeated names are all sent. The response header setters
    /// below replace an existing value instead.
    /// </summary>
    protected internal void SetRequestHeader (string name, string value)
    {
      AddHeader (RequestHeaders, name, value, true);
    }

    protected internal void SetRequestHeaderInt (string name, int value)
    {
      HeaderEntry entry = new HeaderEntry ();

      entry.SetName (name);

      entry.SetInt (value);

      SetHeaderEntry (RequestHeaders, entry, true);
    }

    protected internal void SetRequestHeaderLong (string name, long value)
    {
      HeaderEntry entry = new HeaderEntry ();

      entry.SetName (name);

      entry.SetLong (value);

      SetHeaderEntry (RequestHeaders, entry, true);
    }

    protected internal void SetRequestHeaderIfNotEmpty (string name, string value)
    {
      if (value != null && GetLength (value) > 0)
	{
	  SetRequestHeader (name, value);
	}
    }

    protected internal void SetResponseHeaderInt (string name, int value)
    {
      HeaderEntry entry = new HeaderEntry ();

      entry.SetName (name);

      entry.SetInt (value);

      SetHeaderEntry (ResponseHeaders, entry, false);
    }

    protected internal void SetResponseHeaderLong (string name, long value)
    {
      HeaderEntry entry = new HeaderEntry ();

      entry.SetName (name);

      entry.SetLong (value);

      SetHeaderEntry (ResponseHeaders, entry, false);
    }

    protected internal void SetResponseHeader (string name, string value)
    {
      AddHeader (ResponseHeaders, name, value, false);
    }

    protected internal void AddHeader (ObjectList headers,
				  string name,
				  string value,
				  bool allowDuplicates)
    {
      HeaderEntry entry = new HeaderEntry ();

      entry.SetName (name);

      entry.SetValue (value);

      SetHeaderEntry (headers, entry, allowDuplicates);
    }

    /// <summary>
    /// An entry with an empty name is dropped. Without duplicates, an existing entry with the same
    /// name (case-insensitive) gets the new value. Otherwise the entry is appended.
    /// </summary>
    private void SetHeaderEntry (ObjectList headers, HeaderEntry entry, bool allowDuplicates)
    {
      if (GetLength (entry.GetName ()) == 0)
	return;

      int index = (allowDuplicates) ? -1 : FindHeaderIndex (headers, entry.GetName ());

      if (index >= 0)
	{
	  ((HeaderEntry) headers[index]).SetValue (entry.GetValue ());
	}
      else
	{
	  headers.Add (entry);
	}
    }

    protected internal void SetResponseHeaderIntIf (bool condition, string name, int value)
    {
      if (condition)
	{
	  SetResponseHeaderInt (name, value);
	}
    }

    protected internal void SetResponseHeaderLongIf (bool condition, string name, long value)
    {
      if (condition)
	{
	  SetResponseHeaderLong (name, value);
	}
    }

    protected internal void SetResponseHeaderIf (bool condition, string name, string value)
    {
      if (condition)
	{
	  SetResponseHeader (name, value);
	}
    }

    protected internal void SetResponseHeaderIfNotEmpty (string name, string value)
    {
      SetResponseHeaderIf (value != null && GetLength (value) > 0, name, value);
    }

    protected internal bool HasHeader (ObjectList headers, string name)
    {
      return FindHeaderIndex (headers, name) >= 0;
    }

    /// <summary>
    /// Returns the index of the first header whose name matches, ignoring case, or -1.
    /// </summary>
    protected internal int FindHeaderIndex (ObjectList headers, string name)
    {
      for (int i = 0; i < headers.Count; i++)
      {
	HeaderEntry entry = (HeaderEntry) headers[i];

	if (CompareIgnoreCase (name, entry.GetName ()) == 0)
        {
	  return i;
	}
      }

      return -1;
    }

    /// <summary>
    /// Removes only the first match, so duplicates added by SetRequestHeader may remain.
    /// </summary>
    protected internal void RemoveHeader (ObjectList headers, string name)
    {
      int index = FindHeaderIndex (headers, name);

      if (index >= 0)
        headers.RemoveAt (index);
    }

    /// <summary>
    /// True only when every bit of flag is set in value. 6 with flag 2 gives true, and 6 with flag
    /// 3 gives 6 &amp; 3 = 2, which is false. A flag of 0 always gives true.
    /// </summary>
    protected internal bool HasFlag (int value, int flag)
    {
      return ((value & flag) == flag);
    }

    protected internal void AppendTimestamp (BodyBuilder output)
    {
      output.Assign (StringUtil.GetTimestamp ());
    }

    /// <summary>
    /// Joins the list items with separator into output, which is cleared first even when the list
    /// is empty.
    /// </summary>
    protected internal void AppendList (ParameterList list, string separator, BodyBuilder output)
    {
      output.Clear ();

      if (list.Count () == 0)
	return;

      for (int i = 0; i < list.Count (); i++)
	{
	  if (i > 0)
	    {
	      output.Append (separator);
	    }

	  output.Append (list.Get (i));
	}
    }

    protected internal void ReadLines (string text, string separator,
				  ParameterList list)
    {
      ReadLinesInto (text, separator, list, true, false, false);
    }

    /// <summary>
    /// Empty text returns without clearing list. Otherwise list is replaced by the separated items,
    /// trimmed when trim is set. Empty items are dropped unless keepEmpty is set, and repeats are
    /// dropped unless allowDuplicates is set.
    /// </summary>
    protected internal void ReadLinesInto (string text, string separator, ParameterList list,
				  bool trim, bool keepEmpty, bool allowDuplicates)
    {
      if (GetLength (text) == 0)
	return;

      LineReader reader = new LineReader (text, separator, false);

      reader.SetSkipEmpty (!keepEmpty);

      list.Clear ();

      BodyBuilder line = new BodyBuilder ();

      while (reader.HasNext ())
	{
	  line.Assign (reader.Next ());

	  if (trim)
	    {
	      line.Trim ();

	      if (!keepEmpty && line.Length () == 0)
		continue;
	    }

	  if (allowDuplicates || list.IndexOf (line.GetString ()) < 0)
	    {
	      list.Add (line.GetString ());
	    }

	}

    }

    /// <summary>
    /// Normalises a separated list through ReadLines (trimmed, no empties, no repeats) and rejoins
    /// it with the same separator. Empty text leaves output untouched.
    /// </summary>
    protected internal void ReadListInto (string text, string separator,
				  BodyBuilder output)
    {
      if (GetLength (text) == 0)
	return;

      ParameterList list = new ParameterList ();
      ReadLines (text, separator, list);
      AppendList (list, separator, output);
    }

    /// <summary>
    /// With firstSegment, one leading "/" is removed and the path is split at the first "/":
    /// "/a/b/c" gives directory "a" and name "b/c". Otherwise it splits at the last "/": "a/b/c"
    /// gives "a/b" and "c", and "abc" gives "" and "abc". A trailing "/" leaves name unchanged.
    /// </summary>
    public static void SplitPath (string path, BodyBuilder directory,
			     BodyBuilder name, bool firstSegment)
    {
      directory.Assign (path);

      if (firstSegment)
	if (directory.StartsWith (PathSeparator))
	  directory.RemoveStart (1);

      int index = (firstSegment) ? directory.IndexOf (PathSeparator) : directory.LastIndexOf (PathSeparator);

      if (index > -1)
	{
	  if (index < directory.Length () - 1)
	    name.Assign (directory.Substring (index + 1));

	  directory.Keep (0, index);
	}
      else
	{
	  if (!firstSegment)
	    {
	      name.Assign (directory.GetString ());

	      directory.Assign ("");
	    }
	}
    }

    protected internal void RequireNonEmpty (string value, string message)
    {
      RequireValue (value, message, false);
    }

    /// <summary>
    /// missingValueError selects ErrorMissingValue (604). Otherwise the code is 202. A null value
    /// and an empty value both throw.
    /// </summary>
    protected internal void RequireValue (string value, string message, bool missingValueError)
    {
      if (value == null || GetLength (value) == 0)
	{
	  throw new OAuthException ((missingValueError) ? ErrorMissingValue : 202, message);
	}
    }

    /// <summary>
    /// Forwards the event, then passes EndOfTransfer (-2) so the progress machine can complete or
    /// fold the finished request.
    /// </summary>
    public override void OnEndTransfer (int direction)
    {
      if (events != null)
	events.FireEndTransfer (direction);

      UpdateProgress (direction, -2);
    }

    public override void OnError (int code, string description)
    {
      if (events != null)
	{
	  events.FireError (code, description);
	}

    }

    public virtual void OnProgressChunk (int current, int total, bool[] abort)
    {

    }

    public override void OnHeader (string field, string value)
    {
      if (events != null)
	{
	  events.FireHeader (field, value);
	}

    }

    public override void OnLog (int level, string message,
			       string logType)
      {
      if (events != null)
	{
	  events.FireLog (level, message, logType);
	}
      }

    public void FireProgress (int direction, long bytesTransferred, long totalBytes, int percentDone)
    {
      if (events != null)
	events.FireProgress (direction, bytesTransferred, totalBytes, percentDone);
    }

    /// <summary>
    /// Forwards the event, then passes UnknownLength (-1), which lets the progress machine fire its
    /// start state.
    /// </summary>
    public override void OnStartTransfer (int direction)
      {
        if (events != null)
	  events.FireStartTransfer (direction);

	UpdateProgress (direction, -1);
      }

    /// <summary>
    /// With AllowTransferEventOnly, bodies of responses whose status does not start with 4 or 5 are
    /// discarded, leaving the data only in this event. Error bodies are kept for
    /// ExecuteRequestAsync. Progress is then updated with the connection's running transferred
    /// count, not with the size of this block.
    /// </summary>
    public override void OnTransfer (int direction, long bytesTransferred,
			       int percentDone, byte[] text)
    {
      if (allowTransferEventOnly)
	{
	  string statusCode = "";
	  try
	    {
	      statusCode = GetResponseField (StatusCodeField);
	    }
	  catch (Exception) { }

	  if (!statusCode.StartsWith ("4", StringComparison.Ordinal) && !statusCode.StartsWith ("5", StringComparison.Ordinal))
	    DiscardResponseBody ();

	}

      if (events != null)
	events.FireTransfer (direction, bytesTransferred, percentDone, text);

      UpdateProgress (direction, GetTransferredCount ());
    }
  }
}
