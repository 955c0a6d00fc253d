/*
 * Parses a multipart MIME message from a file, a byte array or a seekable stream into a root part
 * plus an ordered list of parts, and writes a root part and its parts back out as a multipart
 * message. Every load or save goes through RunActionCore or RunActionCoreAsync, which claims
 * _currentAction under SyncRoot, runs one case, and always records _lastAction and clears
 * _currentAction on exit. Parsing stores only offsets and lengths for each part. Part bodies are
 * decoded later by TransferPart, which reopens the source chosen by _lastAction. Writing builds
 * headers and encodes each part through the shared _codec, whose Input and Output are set per part
 * and cleared afterwards.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Globalization;
using System.Security;
#pragma warning disable 1591

using Common;

namespace TlsHandshake {
  internal class MimeMessage : ExpectSession {
    public const int ActionWriteFile = 3;
    public const int ActionWriteMemory = 4;
    public const int ActionClear = 5;
    public const int ActionLoadStream = 6;
    public const int ErrorInvalidPartIndex = 280;
    public const int ErrorUnknownMimeVersion = 281;
    public const int ErrorNoBoundary = 282;
    public const int ErrorInvalidState = 283;
    public const int ErrorBusy = 284;
    public const int ErrorInvalidArgument = 286;
    public const int ErrorOutputStream = 287;
    public const int ErrorInputStream = 289;
    public const int ErrorSeekRequired = 290;
    protected internal const int EncodingKindNone = 0;
    protected internal const int EncodingKindQuotedPrintable = 1;
    protected internal const int EncodingKindBase64 = 2;
    protected internal const int EncodingKindUuencode = 3;
    protected internal const int EncodingKindBinary = 4;
    protected internal const int EncodingKindSevenBit = 5;
    protected internal const int EncodingKindEightBit = 6;
    protected internal const int EncodingKindOther = 7;
    public const int ActionNone = 0;
    public const int ActionParseFile = 1;
    public const int ActionParseStream = 2;
    public const int ActionParseMemory = 3;
    public const int ActionWriteStream = 4;
    public const int ActionReset = 5;
    private const int MaxLineLength = 76;
    private const int SourceFile = 1;
    private const int SourceMemory = 2;
    private const int TargetFile = 1;
    private const int TargetMemory = 2;
    /// <summary>
    /// Single codec shared by every transfer and encode step; its Input and Output are set for one
    /// part at a time and set back to null in a finally block, so two of those calls must not
    /// overlap.
    /// </summary>
    private Base64Armor _codec;
    private string _boundaryPrefix = "boundary";
    /// <summary>
    /// Action now running, or 0 when idle; RunActionCore sets it under SyncRoot and rejects a
    /// second action with ErrorBusy until its finally block resets it.
    /// </summary>
    private int _currentAction;
    /// <summary>
    /// Upper bound on parsed parts; -1 lifts the bound both in the parse loop and in SetMaxParts.
    /// </summary>
    private int _maxParts = 100;
    /// <summary>
    /// Action that finished last; TransferPart and GetRootBody read it to know whether part bodies
    /// still have to be pulled from a file, a byte array or the caller's stream.
    /// </summary>
    private int _lastAction;
    /// <summary>
    /// Header block that the next ReadHeadersAsync call decodes; the parse loop replaces it before
    /// each part, and when it is empty at parse start the parser reads the root header block from
    /// the input.
    /// </summary>
    private byte[] _headerBytes = LicenseChecker.Empty;
    /// <summary>
    /// Source of the last parse: the file name bytes for a file parse, or the raw message bytes for
    /// a memory or stream parse; TransferPart reopens the body source from it.
    /// </summary>
    private byte[] _sourceData = LicenseChecker.Empty;
    private bool _dontQuoteBoundary;
    private bool _includeHeaders;
    private bool _useCrlf = true;
    private bool _allowBlankLineBeforeHeaders;
    private string _tempFilePath = "";
    private Common.ObjectList _parts = new Common.ObjectList();
    /// <summary>
    /// Denominator for progress while writing, set to 1 plus the sum of part sizes so it never
    /// reaches zero.
    /// </summary>
    private long _totalSize;
    /// <summary>
    /// Percentage already assigned to earlier parts while writing; each part adds its share.
    /// </summary>
    private int _progress;
    private bool _dontFoldHeaders;
    private bool _ignoreInvalidQpEncoding;
    /// <summary>
    /// Root part that holds the top-level headers, boundary and body; ClearParts and Initialize
    /// replace it with a fresh instance.
    /// </summary>
    private MimePart _root;
    /// <summary>
    /// Caller-owned stream for ActionLoadStream; it is never closed here and is rewound after
    /// parsing and after each transfer.
    /// </summary>
    private Common.StreamAdapter _inputStream;
    /// <summary>
    /// Caller-owned target for action 7; RunActionCore closes it once the message is written.
    /// </summary>
    private Common.StreamAdapter _outputStream;
    private IMultipartEvents _events;
    /// <summary>
    /// Semicolon-separated entries of the form name:alias that ReadHeadersAsync uses to replace a
    /// part's declared charset.
    /// </summary>
    private string _alternateCharsetNames = "";
    private bool _requireVersionHeader;
    private bool _autoJapaneseCharset;
    private bool _allowMissingBoundary;
    private bool _sanitizeFilename;
    /// <summary>
    /// Events are kept only when the object implements IMultipartEvents; otherwise _events stays
    /// null and the Fire methods do nothing.
    /// </summary>
    public MimeMessage(object events, object context)
      :base(context) {
      if (events is IMultipartEvents) 
        _events = (IMultipartEvents)events;
      Initialize();
    }
    /// <summary>
    /// Returns every setting and all parse state to defaults and creates a new root part; Reset and
    /// ResetAsync both run this.
    /// </summary>
    private void Initialize() {
      // A fresh codec is created so that no Input or Output left from an earlier transfer carries
      // over.
      _codec = new Base64Armor(null, new object());
      _currentAction = 0;
      _lastAction = 0;
      _boundaryPrefix = "boundary";
      _maxParts = 100;
      _dontQuoteBoundary = false;
      _includeHeaders = false;
      _allowBlankLineBeforeHeaders = false;
      _headerBytes = LicenseChecker.Empty;
      _sourceData = LicenseChecker.Empty;
      _totalSize = 0L;
      _progress = 0;
      _dontFoldHeaders = false;
      _ignoreInvalidQpEncoding = false;
      _useCrlf = true;
      _tempFilePath = "";
      _parts = new Common.ObjectList();
      _inputStream = null;
      _outputStream = null;
      _requireVersionHeader = false;
      _autoJapaneseCharset = false;
      _allowMissingBoundary = false;
      _sanitizeFilename = false;
      _root = CreatePart();
    }

    public async Task ResetAsync() {
      Initialize();
      return ;
    }
    
    public void Reset() {
      Initialize();
    }

    public void SetDontFoldHeaders(bool value) {
      _dontFoldHeaders = value;
    }

    public bool GetDontFoldHeaders() {
      return _dontFoldHeaders;
    }

    public bool GetAutoJapaneseCharset() {
      return _autoJapaneseCharset;
    }

    public void SetAutoJapaneseCharset(bool value) {
      _autoJapaneseCharset = value;
    }

    public bool GetAllowMissingBoundary() {
      return _allowMissingBoundary;
    }

    public void SetAllowMissingBoundary(bool value) {
      _allowMissingBoundary = value;
    }

    public bool GetSanitizeFilename() {
      return _sanitizeFilename;
    }

    public void SetSanitizeFilename(bool value) {
      _sanitizeFilename = value;
    }

    /// <summary>
    /// Handles one configuration entry: when the entry is a flag the current value comes back as
    /// text, otherwise the value is stored and an empty string is returned; keys not matched here
    /// go to the base class.
    /// </summary>
    protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry) {
      string result;
      int maxParts;
      bool flag;
      MimePart offsetPart;
      MimePart lengthPart;
      if (entry.KeyEquals("TempFilePath")) {
        if (entry.IsFlag()) {
          result = GetTempFilePath();
        } else {
          SetTempFilePath(entry.GetValue());
          result = "";
        }
      }
      else if (entry.KeyEquals("MaxParts")) {
        if (entry.IsFlag()) {
          maxParts = GetMaxParts();
          result = maxParts.ToString() ?? "";
        } else {
          SetMaxParts(entry.GetInt());
          result = "";
        }
      }
      else if (entry.KeyEquals("IncludeHeaders")) {
        if (entry.IsFlag()) {
          result = _includeHeaders.ToString() ?? "";
        } else {
          _includeHeaders = entry.GetBool();
          result = "";
        }
      }
      else if (entry.KeyEquals("RequireVersionHeader")) {
        if (entry.IsFlag()) {
          result = _requireVersionHeader.ToString() ?? "";
        } else {
          _requireVersionHeader = entry.GetBool();
          result = "";
        }
      }
      else if (entry.KeyEquals("DontFoldHeaders")) {
        if (entry.IsFlag()) {
          flag = GetDontFoldHeaders();
          result = flag.ToString() ?? "";
        } else {
          SetDontFoldHeaders(entry.GetBool());
          result = "";
        }
      }
      else if (entry.KeyEquals("FoldHeaders")) {
        if (entry.IsFlag()) {
          flag = !GetDontFoldHeaders();
          result = flag.ToString() ?? "";
        } else {
          SetDontFoldHeaders(!entry.GetBool());
          result = "";
        }
      }
      else if (entry.KeyEquals("DontQuoteBoundary")) {
        if (entry.IsFlag()) {
          flag = GetDontQuoteBoundary();
          result = flag.ToString() ?? "";
        } else {
          SetDontQuoteBoundary(entry.GetBool());
          result = "";
        }
      }
      else if (entry.KeyEquals("AllowBlankLineBeforeHeaders")) {
        if (entry.IsFlag()) {
          flag = GetAllowBlankLineBeforeHeaders();
          result = flag.ToString() ?? "";
        } else {
          SetAllowBlankLineBeforeHeaders(entry.GetBool());
          result = "";
        }
      }
      else if (entry.KeyEquals("IgnoreInvalidQPEncoding")) {
        if (entry.IsFlag()) {
          result = _ignoreInvalidQpEncoding.ToString() ?? "";
        } else {
          _ignoreInvalidQpEncoding = entry.GetBool();
          result = "";
        }
      }
      else if (entry.KeyEquals("AutoJapaneseCharset")) {
        if (entry.IsFlag()) {
          flag = GetAutoJapaneseCharset();
          result = flag.ToString() ?? "";
        } else {
          SetAutoJapaneseCharset(entry.GetBool());
          result = "";
        }
      }
      else if (entry.KeyEquals("AllowMissingBoundary")) {
        if (entry.IsFlag()) {
          flag = GetAllowMissingBoundary();
          result = flag.ToString() ?? "";
        } else {
          SetAllowMissingBoundary(entry.GetBool());
          result = "";
        }
      }
      else if (entry.KeyEquals("SanitizeFilename")) {
        if (entry.IsFlag()) {
          flag = GetSanitizeFilename();
          result = flag.ToString() ?? "";
        } else {
          SetSanitizeFilename(entry.GetBool());
          result = "";
        }
      }
      else if (entry.KeyEquals("AlternateCharsetNames")) {
        if (entry.IsFlag()) {
          result = _alternateCharsetNames;
        }
        else {
          // The raw value is used so the name:alias entries keep their exact text.
          _alternateCharsetNames = entry.GetRawValue();
          result = "";
        }
      }
      else if (entry.KeyEquals("BodyOffset") && entry.IsFlag()) {
        result = (_root == null ? "" : _root.BodyOffset.ToString()) ?? "";
      }
      else if (entry.KeyEquals("PartsOffset") && entry.IsFlag()) {
        // GetPartAt throws MailException 202 for an index outside the part list, so the null
        // branch is reached only if a stored part is null.
        offsetPart = GetPartAt(entry.GetIndex());
        result = (offsetPart == null ? "" : offsetPart.PartOffset.ToString()) ?? "";
      }
      else if (entry.KeyEquals("PartsLength") && entry.IsFlag()) {
        lengthPart = GetPartAt(entry.GetIndex());
        result = ((lengthPart == null ? "" : lengthPart.PartLength.ToString()) ?? "");
      }
      else {
        result = await base.ProcessOptionAsync(entry).ConfigureAwait(false);
      }
      return result;
    }
    
    /// <summary>
    /// Trims the list when it already holds more parts than the new limit; with a limit of 2 and 5
    /// parts, parts from index 2 on are removed, and -1 never trims.
    /// </summary>
    public void SetMaxParts(int value) {
      _maxParts = value;
      if (_parts.Count > value && value != -1) 
        _parts.RemoveFrom(value);
    }
    
    public int GetMaxParts() {
      return _maxParts;
    }
    
    /// <summary>
    /// A new root is created along with emptying the list, so root headers, boundary and data are
    /// dropped too.
    /// </summary>
    public void ClearParts() {
      _parts.Clear();
      _root = CreatePart();
    }
    
    public async Task<byte[]> GetPartBodyAsync(int index) {
      byte[] result;
      result = await GetPartAt(index).GetBodyAsync().ConfigureAwait(false);
      return result;
    }
    
    public byte[] GetPartBody(int index) {
      return GetPartAt(index).GetBody();
    }

    public async Task<string> GetPartContentAsync(int index) {
      string result;
      result = await GetPartFileNameAsync(index).ConfigureAwait(false);
      return result;
    }

    public async Task DecodePartAsync(int index, Common.StreamAdapter output) {
      await GetPartAt(index).DecodeToAsync(output).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs action 1, ActionParseFile, which treats the root data as a file name and parses that
    /// file.
    /// </summary>
    public async Task LoadFileAsync() {
      await RunActionAsync(1).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Runs action 2, ActionParseStream, which parses the bytes currently held as root data.
    /// </summary>
    public async Task LoadMemoryAsync() {
      await RunActionAsync(2).ConfigureAwait(false);
    }
    
    public void LoadMemory() {
      RunAction(2);
    }
    /// <summary>
    /// Seeking is required because the parser rewinds the stream after reading, and TransferPart
    /// moves it back after each body read; an IOException while probing is reported with the same
    /// error.
    /// </summary>
    public async Task LoadStreamAsync(Common.StreamAdapter stream) {
      try {
        if (!stream.IsSeekable()) 
          throw new MailException(ErrorSeekRequired, "InputStream must have seeking enabled.");
      } catch (IOException ex) {
        throw new MailException(ex, ErrorSeekRequired, "InputStream must have seeking enabled.");
      }
      _inputStream = stream;
      await RunActionAsync(6).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs action 3, ActionWriteFile, which writes the message to the file named by the root data.
    /// </summary>
    public async Task SaveFileAsync() {
      await RunActionAsync(3).ConfigureAwait(false);
    }
    /// <summary>
    /// Runs action 4, ActionWriteMemory, which writes the message into memory and stores the bytes
    /// as root data.
    /// </summary>
    public async Task SaveMemoryAsync() {
      await RunActionAsync(4).ConfigureAwait(false);
    }

    /// <summary>
    /// Stores the target and runs action 7, which writes the message to this stream and then closes
    /// it.
    /// </summary>
    public async Task SetPendingStreamAsync(Common.StreamAdapter stream) {
      _outputStream = stream;
      await RunActionAsync(7).ConfigureAwait(false);
    }
    
    public async Task ClearAsync() {
      await RunActionAsync(5).ConfigureAwait(false);
    }

    public void Clear() {
      RunAction(5);
    }
    
    /// <summary>
    /// The path is normalized before storing and later used as the folder for temporary files in
    /// TransferPart.
    /// </summary>
    public void SetTempFilePath(string value) {
      _tempFilePath = StringUtil.NormalizePath(value);
    }
    
    public string GetTempFilePath() {
      return _tempFilePath;
    }

    public int GetCurrentAction() {
      return _currentAction;
    }

    public string GetBoundary() {
      return _root.GetBoundary();
    }

    public void SetBoundary(string value) {
      _root.SetBoundary(value);
    }

    public string GetRootContentType() {
      return _root.GetContentType();
    }

    public void SetRootContentType(string value) {
      // Setting the same content type again is skipped, so the root part is not touched.
      if (value.Equals(_root.GetContentType()))
        return;
      _root.SetContentType(value);
    }

    /// <summary>
    /// Reads the root part's content ID.
    /// </summary>
    public string GetRootContentLocation() {
      return _root.GetContentId();
    }

    public void SetRootContentLocation(string value) {
      if (value.Equals(_root.GetContentId()))
        return;
      _root.SetContentId(value);
    }

    /// <summary>
    /// After a file or in-memory parse the root body exists only as offsets, so it is decoded into
    /// memory first; a MailException from that step yields an empty array rather than propagating.
    /// </summary>
    public byte[] GetRootBody() {
      if (_lastAction == ActionParseStream || _lastAction == ActionParseFile) {
        try {
          TransferPart(_root, false);
          return _root.Data;
        } catch (MailException ) {
          return LicenseChecker.Empty;
        }
      }
      return _root.Data;
    }

    public void SetRootBodyRange(byte[] data, int offset, int length) {
      SetRootBody(StringUtil.SubArray(data, offset, length));
    }

    public void SetRootBody(byte[] data) {
      // A null body is stored as the shared empty array, so Data is never null after this call.
      _root.Data = data != null ? data : LicenseChecker.Empty;
    }

    public void SetPartBodyRange(int index, byte[] data, int offset, int length) {
      SetPartBodyBytes(index, StringUtil.SubArray(data, offset, length));
    }

    public void SetPartBody(int index, byte[] data) {
      SetPartBodyBytes(index, StringUtil.SubArray(data, 0, data.Length));
    }

    public Common.ObjectList GetRootHeaders() {
      return _root.GetHeaders();
    }

    public void SetRootHeaders(Common.ObjectList headers) {
      _root.SetHeaders(headers);
    }
    public string GetRootCharset() {
      return _root.GetCharset();
    }

    public void SetRootCharset(string value) {
      _root.SetCharset(value);
    }

    public bool GetDontQuoteBoundary() {
      return _dontQuoteBoundary;
    }

    public void SetDontQuoteBoundary(bool value) {
      _dontQuoteBoundary = value;
    }

    public bool GetAllowBlankLineBeforeHeaders() {
      return _allowBlankLineBeforeHeaders;
    }

    public void SetAllowBlankLineBeforeHeaders(bool value) {
      _allowBlankLineBeforeHeaders = value;
    }

    public Common.ObjectList GetParts() {
      return _parts;
    }

    /// <summary>
    /// Indexes below 0 or at or past the part count throw MailException 202 instead of an index
    /// exception from the list.
    /// </summary>
    public MimePart GetPartAt(int index) {
      if (index < 0 || index >= _parts.Count)
        throw new MailException(202, "MIMEPart index was outside the bounds of the array.");
      return (MimePart)_parts[index];
    }

    public string GetPartHeadersText(int index) {
      return GetPartAt(index).GetHeadersText();
    }

    public void SetPartHeadersText(int index, string value) {
      GetPartAt(index).SetHeadersText(value);
    }

    public string GetPartContentType(int index) {
      return GetPartAt(index).GetContentType();
    }

    public void SetPartContentType(int index, string value) {
      GetPartAt(index).SetContentType(value);
    }

    public string GetPartContentId(int index) {
      return GetPartAt(index).GetContentId();
    }

    public void SetPartContentId(int index, string value) {
      GetPartAt(index).SetContentId(value);
    }

    public string GetPartContentDisposition(int index) {
      return GetPartAt(index).GetContentDisposition();
    }

    public void SetPartContentDisposition(int index, string value) {
      GetPartAt(index).SetContentDisposition(value);
    }

    public string GetPartEncoding(int index) {
      return GetPartAt(index).GetEncoding();
    }

    public void SetPartEncoding(int index, string value) {
      GetPartAt(index).SetEncoding(value);
    }

    public int GetPartEncodingKind(int index) {
      return GetPartAt(index).GetEncodingKind();
    }

    public void SetPartEncodingKind(int index, int value) {
      GetPartAt(index).SetEncodingKind(value);
    }

    /// <summary>
    /// Decodes one parsed part's body into memory or into a new temporary file. The body source is
    /// reopened by _lastAction: the file named in _sourceData, the in-memory bytes, or the caller's
    /// stream. It is then limited to the part's BodyOffset and BodyLength range, and the part's
    /// encoding kind decides how it is decoded.
    /// </summary>
    public void TransferPart(MimePart part, bool toFile) {
      Common.StreamAdapter input = null;
      int available = 0;
      try {
        bool ownsInput = true;
        switch (_lastAction) {
          case ActionParseFile:
            try {
              string fileName;
              // When a charset is configured the file name bytes are decoded with it, matching how
              // RunActionCore decoded them during the parse.
              if (TextEncoding.GetCharset().Length > 0)  
                fileName = StringUtil.DecodeBytes(_sourceData, TextEncoding.GetCharset());
              else 
                fileName = StringUtil.BytesToString(_sourceData);
              input = Common.StreamAdapter.Wrap(new Common.ReadAheadStream(Common.StreamAdapter.GetStream(new Common.FileReadAdapter(fileName))));
            } catch (IOException) {
              throw new MailException(303, "Could not open file \"" + StringUtil.BytesToString(_root.Data) + "\".");
            }
            break;
          case ActionParseStream:
            input = new Common.ByteArrayStream(_sourceData);
            break;
          case ActionLoadStream:
            input = _inputStream;
            try {
              // The stream's available count is saved before reading so the finally block can move
              // the stream back by the amount consumed.
              available = _inputStream.Available();
            } catch (IOException ) {}
            // The caller's stream is marked as not owned, so the part reader does not close it.
            ownsInput = false;
            break;
        }
        // Restricts reading to this part's body bytes, so the decoder sees only the range found
        // during parsing.
        _codec.Input = new PartInputStream(input, part.BodyOffset, part.BodyLength, ownsInput);
        Common.LocalFile tempFile = null;
        if (toFile)  {
          try {
            // A new temporary file is created in the configured folder; its path becomes the
            // part's file name once decoding succeeds.
            tempFile = Common.LocalFile.CreateTemp(_tempFilePath);
            _codec.Output = Common.StreamAdapter.Wrap(new Common.ForwardingStream(Common.StreamAdapter.GetStream(new Common.FileWriteAdapter(tempFile))));
          } catch (IOException ) {
            throw new MailException(306, "Could not create temporary file.");
          }
        }
        else {
          _codec.Output = new Common.ResettableStream();
        }
        try {
          switch (part.GetEncodingKind()) {
            case EncodingKindQuotedPrintable:
              _codec.DecodeQuotedPrintable(_ignoreInvalidQpEncoding);
              break;
            case EncodingKindBase64:
              _codec.DecodeBase64();
              break;
            case EncodingKindSevenBit:
              // An empty body skips this path entirely, so no begin line is searched for.
              if (part.BodyLength > 0L) {
                _codec.ReadUuBeginLine();
                _codec.DecodeUuencode();
              }
              break;
            // Any other encoding kind is copied as is, in chunks of up to 65536 bytes.
            default:
              int count;
              byte[] buffer = new byte[65536];
              while ((count = _codec.Input.ReadBuffer(buffer)) > 0) 
                _codec.Output.WriteBytes(buffer, 0, count);
              break;
          }
        } catch (System.IO.IOException) {
          throw new MailException(304, "Could not write to file.");
        }
        // The part ends up holding either the temporary file path or the decoded bytes, not both
        // from this call.
        if (toFile)
          part.SetFileName(tempFile.GetPath());
        else
          part.Data = ((Common.ResettableStream)_codec.Output).GetData();
        tempFile = null;
      }
      finally {
        // The reader over a caller's stream is not closed, so that stream stays usable.
        if (_codec.Input != null && ActionLoadStream != _lastAction) {
          try {
            _codec.Input.Close();
          } catch (IOException) {}
        }
        if (_codec.Output != null) {
          try {
            _codec.Output.Close();
          } catch (IOException) {}
        }
        if (ActionLoadStream == _lastAction && _inputStream != null) {
          try {
            // Available shrinks as bytes are read, so the difference is negative and moves the
            // stream back; with 1000 available before and 600 after, it skips -400 and returns to
            // where it started.
            _inputStream.SkipBytes(_inputStream.Available() - available);
          } catch (IOException) {}
        }
        // The shared codec is cleared so the next encode or transfer starts without stale streams.
        _codec.Input = null;
        _codec.Output = null;
      }
    }
    
    /// <summary>
    /// Async form of TransferPart with the same source choice, decoding and stream restoration,
    /// using the codec's async methods.
    /// </summary>
    public async Task TransferPartAsync(MimePart part, bool toFile) {
      Common.StreamAdapter input = null;
      int available = 0;
      try {
        bool ownsInput = true;
        switch (_lastAction) {
          case ActionParseFile:
            try {
              string fileName;
              if (TextEncoding.GetCharset().Length > 0)  
                fileName = StringUtil.DecodeBytes(_sourceData, TextEncoding.GetCharset());
              else 
                fileName = StringUtil.BytesToString(_sourceData);
              input = Common.StreamAdapter.Wrap(new Common.ReadAheadStream(Common.StreamAdapter.GetStream(new Common.FileReadAdapter(fileName))));
            } catch (IOException) {
              throw new MailException(303, "Could not open file \"" + StringUtil.BytesToString(_root.Data) + "\".");
            }
            break;
          case ActionParseStream:
            input = new Common.ByteArrayStream(_sourceData);
            break;
          case ActionLoadStream:
            input = _inputStream;
            try {
              available = _inputStream.Available();
            } catch (IOException ) {}
            ownsInput = false;
            break;
        }
        _codec.Input = new PartInputStream(input, part.BodyOffset, part.BodyLength, ownsInput);
        Common.LocalFile tempFile = null;
        if (toFile)  {
          try {
            tempFile = Common.LocalFile.CreateTemp(_tempFilePath);
            _codec.Output = Common.StreamAdapter.Wrap(new Common.ForwardingStream(Common.StreamAdapter.GetStream(new Common.FileWriteAdapter(tempFile))));
          } catch (IOException ) {
            throw new MailException(306, "Could not create temporary file.");
          }
        }
        else {
          _codec.Output = new Common.ResettableStream();
        }
        try {
          switch (part.GetEncodingKind()) {
            case EncodingKindQuotedPrintable:
              await _codec.DecodeQuotedPrintableAsync(_ignoreInvalidQpEncoding).ConfigureAwait(false);
              break;
            case EncodingKindBase64:
              await _codec.DecodeBase64Async().ConfigureAwait(false);
              break;
            case EncodingKindSevenBit:
              if (part.BodyLength > 0L) {
                await _codec.ReadUuBeginLineAsync().ConfigureAwait(false);
                await _codec.DecodeUuencodeAsync().ConfigureAwait(false);
              }
              break;
            default:
              int count;
              byte[] buffer = new byte[65536];
              // Raw copy in chunks of up to 65536 bytes, awaited on both read and write.
              while ((count = await _codec.Input.ReadAsync(buffer).ConfigureAwait(false)) > 0) 
                await _codec.Output.WriteAsync(buffer, 0, count).ConfigureAwait(false);
              break;
          }
        } catch (System.IO.IOException) {
          throw new MailException(304, "Could not write to file.");
        }
        if (toFile)
          part.SetFileName(tempFile.GetPath());
        else
          part.Data = ((Common.ResettableStream)_codec.Output).GetData();
        tempFile = null;
      }
      finally {
        if (_codec.Input != null && ActionLoadStream != _lastAction) {
          try {
            _codec.Input.Close();
          } catch (IOException) {}
        }
        if (_codec.Output != null) {
          try {
            _codec.Output.Close();
          } catch (IOException) {}
        }
        // Moves the caller's stream back by the bytes consumed, as in the synchronous version.
        if (ActionLoadStream == _lastAction && _inputStream != null) {
          try {
            _inputStream.SkipBytes(_inputStream.Available() - available);
          } catch (IOException) {}
        }
        _codec.Input = null;
        _codec.Output = null;
      }
    }

    public string GetPartFileName(int index) {
      return GetPartAt(index).GetFileName();
    }

    public async Task<string> GetPartFileNameAsync(int index) {
      string result;
      result = GetPartAt(index).GetFileName();
      return result;
    }

    public void SetPartFileName(int index, string value) {
      GetPartAt(index).SetFileName(value);
    }

    /// <summary>
    /// Slices the root data using the part's offsets, which only gives body bytes when the root
    /// data holds the whole parsed message; the long offsets are cast to int.
    /// </summary>
    public byte[] GetPartBodySlice(int index) {
      MimePart part = GetPartAt(index);
      return StringUtil.SubArray(_root.Data, (int)part.BodyOffset, (int)part.BodyLength);
    }

    public byte[] GetPartBodyBytes(int index) {
      return GetPartAt(index).GetBodyBytes();
    }

    public void SetPartBodyBytes(int index, byte[] data) {
      GetPartAt(index).SetBodyBytes(data);
    }

    public string GetPartBodyText(int index) {
      return GetPartAt(index).GetBodyText();
    }

    public void SetPartBodyText(int index, string value) {
      GetPartAt(index).SetBodyText(value);
    }

    public string GetPartBodyName(int index) {
      return GetPartAt(index).GetBodyName();
    }

    public void SetPartBodyName(int index, string value) {
      GetPartAt(index).SetBodyName(value);
    }

    public string GetPartCharset(int index) {
      return GetPartAt(index).GetCharset();
    }

    public void SetPartCharset(int index, string value) {
      GetPartAt(index).SetCharset(value);
    }

    public int GetPartSize(int index) {
      return GetPartAt(index).GetSize();
    }

    public int GetPartCount() {
      return _parts.Count;
    }

    /// <summary>
    /// Removes the part at the index and every part after it, since RemoveFrom is used.
    /// </summary>
    public void RemovePart(int index) {
      if (index < 0 && index >= _maxParts)
        throw new MailException(280, "Invalid PartIdx index.");
      _parts.RemoveFrom(index);
    }
    
    /// <summary>
    /// Synchronous parser. It reads the root header block, optionally checks the MIME version, and
    /// then either treats the whole remainder as one part or walks boundary delimiters. For each
    /// part it records part and body offsets and lengths without keeping the body bytes. Reading
    /// goes through a ThrottledStream covering the given length and through a BoundaryReadStream
    /// that stops at the current delimiter.
    /// </summary>
    internal void WriteMessage(Common.StreamAdapter stream, long length) {
      BoundaryReadStream reader = new BoundaryReadStream(new ThrottledStream(stream, length, 0, 100, this, SyncRoot), LicenseChecker.HeaderTerminator);
      // An empty header buffer means no header text was seeded, so the block up to the header
      // terminator is read from the input, and CrLf is appended so the last header line is
      // terminated.
      if (_headerBytes.Length == 0) {
        ByteBuffer buffer = new ByteBuffer();
        buffer.SetAllContent(reader.ReadAllBytes2());
        buffer.AppendBytes(LicenseChecker.CrLf);
        _headerBytes = buffer.ToArray();
      }
      // The async header reader is run to completion here so that header events fire in order
      // before any offsets are recorded.
      Common.SyncExtensions.WaitSync(ReadHeadersAsync(_root));
      if (_requireVersionHeader) {
        Common.ObjectList headers = _root.GetHeaders();
        string version = "";
        for (int i = 0; i < headers.Count; i++) {
          Directive header = (Directive)headers[i];
          if (header.MatchesName("MIME-Version")) {
            version = header.GetValue();
            // Parenthesized comments are removed before the comparison, so "1.0 (generated)"
            // becomes "1.0" and passes; a missing header leaves the value empty and fails.
            version = PatternMatcher.ReplaceAll(version, "(\\([^\\)]*\\))", "").Trim();
            break;
          }
        }
        if (!version.Equals("1.0"))
          throw new MailException(281, "Unknown MIME Version.");
      }
      // The reader now sits right after the root headers, so both root offsets start there.
      _root.BodyOffset = reader.GetPosition2();
      _root.PartOffset = reader.GetPosition2();
      // Without a boundary the message is not multipart: the root itself becomes the only part and
      // covers every byte up to the given length.
      if (GetBoundary().Length == 0) {
        _root.BodyLength = (length - _root.BodyOffset);
        _root.PartLength = (length - _root.PartOffset);
        _parts.Add(_root);
      }
      else {
        reader.SetRequireDelimiter(true);
        reader.SetBoundary(StringUtil.StringToBytes("--" + GetBoundary()));
        // Reads the preamble up to the first "--boundary"; the root body length then excludes that
        // delimiter, for example 5 bytes for boundary "abc".
        reader.ReadAllText(TextEncoding);
        _root.BodyLength = (reader.GetPosition2() - _root.BodyOffset - (GetBoundary().Length + 2));
        string delimiter = ("--" + GetBoundary());
        // For boundary "abc", delimiter is "--abc" and delimiterLength is 7; this amount is
        // subtracted from the reader position after each matched delimiter to get the part's end.
        int delimiterLength = delimiter.Length + 2;
        // Each pass parses one part, stopping at the part limit unless it is -1.
        while (_maxParts == -1 || _parts.Count < _maxParts) {
          reader.SetRequireDelimiter(false);
          reader.SetBoundary(LicenseChecker.HeaderTerminator);
          long partOffset = reader.GetPosition2();
          byte[] headerData = reader.ReadAllBytes2();
          // With AllowBlankLineBeforeHeaders an empty first read is skipped and the next block is
          // used; CrLf is put in front of it so it looks like the text that normally follows a
          // delimiter line.
          if (headerData.Length == 0 && GetAllowBlankLineBeforeHeaders()) {
            headerData = reader.ReadAllBytes2();
            if (headerData.Length != 0 && !ByteBuffer.HasPrefix(headerData, StringUtil.StringToBytes("--")) && !ByteBuffer.HasPrefix(headerData, LicenseChecker.CrLf)) {
              ByteBuffer prefixed = new ByteBuffer(LicenseChecker.CrLf);
              prefixed.AppendBytes(headerData);
              headerData = prefixed.ToArray();
            }
          }
          // Text that starts with "--" directly after a delimiter is the closing marker, so
          // parsing ends.
          if (ByteBuffer.HasPrefix(headerData, StringUtil.StringToBytes("--")))
            break;
          MimePart part = CreateNextPart();
          // The delimiter line's trailing CrLf starts the header data; it is dropped, the part
          // offset moves past those 2 bytes, and CrLf is appended to end the header block.
          if (ByteBuffer.HasPrefix(headerData, LicenseChecker.CrLf)) {
            ByteBuffer trimmed = new ByteBuffer();
            trimmed.SetContent(headerData, 2, headerData.Length - 2);
            trimmed.AppendBytes(LicenseChecker.CrLf);
            partOffset += 2;
            _headerBytes = trimmed.ToArray();
          }
          else
            _headerBytes = LicenseChecker.Empty;
          Common.SyncExtensions.WaitSync(ReadHeadersAsync(part));
          part.PartOffset = partOffset;
          part.BodyOffset = reader.GetPosition2();
          reader.SetRequireDelimiter(true);
          // The reader now has to find the next delimiter before the part's body can end.
          reader.SetBoundary(StringUtil.EncodeLabel(delimiter));
          if (!reader.SkipToBoundary()) {
            // On a missing delimiter the part runs to where the reader stopped and parsing ends,
            // but only when AllowMissingBoundary is set; otherwise MailException 282 is thrown.
            if (GetAllowMissingBoundary()) {
              part.BodyLength = reader.GetPosition2() - part.BodyOffset;
              part.PartLength = reader.GetPosition2() - part.PartOffset;
              AddPart(part);
              break;
            }
            else
              throw new MailException(282, "No MIME-boundary found.");
          }
          part.BodyLength = (reader.GetPosition2() - part.BodyOffset - delimiterLength);
          part.PartLength = (reader.GetPosition2() - part.PartOffset - delimiterLength);
          AddPart(part);
        }
      }
      // For a caller's stream, the stream is moved back by every byte the reader consumed, leaving
      // it where it was before the parse.
      if (_currentAction == ActionLoadStream) {
        try {
          stream.SkipBytes(-reader.GetTotalBytesRead());
        } catch (IOException ex) {
          throw new MailException(ex);
        }
      }
    }
    
    /// <summary>
    /// Async version of WriteMessage with the same header, version, boundary and offset logic,
    /// using the reader's async methods and awaiting the header reader directly.
    /// </summary>
    internal async Task ParseAsync(Common.StreamAdapter stream, long length) {
      BoundaryReadStream reader = new BoundaryReadStream(new ThrottledStream(stream, length, 0, 100, this, SyncRoot), LicenseChecker.HeaderTerminator);
      if (_headerBytes.Length == 0) {
        ByteBuffer buffer = new ByteBuffer();
        buffer.SetAllContent(await reader.ReadAllBytesAsync().ConfigureAwait(false));
        buffer.AppendBytes(LicenseChecker.CrLf);
        _headerBytes = buffer.ToArray();
      }
      await ReadHeadersAsync(_root).ConfigureAwait(false);
      if (_requireVersionHeader) {
        Common.ObjectList headers = _root.GetHeaders();
        string version = "";
        for (int i = 0; i < headers.Count; i++) {
          Directive header = (Directive)headers[i];
          if (header.MatchesName("MIME-Version")) {
            version = header.GetValue();
            version = PatternMatcher.ReplaceAll(version, "(\\([^\\)]*\\))", "").Trim();
            break;
          }
        }
        if (!version.Equals("1.0"))
          throw new MailException(281, "Unknown MIME Version.");
      }
      _root.BodyOffset = reader.GetPosition2();
      _root.PartOffset = reader.GetPosition2();
      if (GetBoundary().Length == 0) {
        _root.BodyLength = (length - _root.BodyOffset);
        _root.PartLength = (length - _root.PartOffset);
        _parts.Add(_root);
      }
      else {
        reader.SetRequireDelimiter(true);
        await reader.SetBoundaryAsync(StringUtil.StringToBytes("--" + GetBoundary())).ConfigureAwait(false);
        await reader.ReadAllTextAsync(TextEncoding).ConfigureAwait(false);
        _root.BodyLength = (reader.GetPosition2() - _root.BodyOffset - (GetBoundary().Length + 2));
        string delimiter = ("--" + GetBoundary());
        int delimiterLength = delimiter.Length + 2;
        while (_maxParts == -1 || _parts.Count < _maxParts) {
          reader.SetRequireDelimiter(false);
          await reader.SetBoundaryAsync(LicenseChecker.HeaderTerminator).ConfigureAwait(false);
          long partOffset = reader.GetPosition2();
          byte[] headerData = await reader.ReadAllBytesAsync().ConfigureAwait(false);
          // Same blank-line allowance as the synchronous parser: a second block is read and CrLf
          // is put in front of it unless it is empty or already starts with "--" or CrLf.
          if (headerData.Length == 0 && GetAllowBlankLineBeforeHeaders()) {
            headerData = await reader.ReadAllBytesAsync().ConfigureAwait(false);
            if (headerData.Length != 0 && !ByteBuffer.HasPrefix(headerData, StringUtil.StringToBytes("--")) && !ByteBuffer.HasPrefix(headerData, LicenseChecker.CrLf)) {
              ByteBuffer prefixed = new ByteBuffer(LicenseChecker.CrLf);
              prefixed.AppendBytes(headerData);
              headerData = prefixed.ToArray();
            }
          }
          if (ByteBuffer.HasPrefix(headerData, StringUtil.StringToBytes("--")))
            break;
          MimePart part = CreateNextPart();
          // Drops the leading CrLf left from the delimiter line and moves the part offset by 2, as
          // in WriteMessage.
          if (ByteBuffer.HasPrefix(headerData, LicenseChecker.CrLf)) {
            ByteBuffer trimmed = new ByteBuffer();
            trimmed.SetContent(headerData, 2, headerData.Length - 2);
            trimmed.AppendBytes(LicenseChecker.CrLf);
            partOffset += 2;
            _headerBytes = trimmed.ToArray();
          }
          else
            _headerBytes = LicenseChecker.Empty;
          await ReadHeadersAsync(part).ConfigureAwait(false);
          part.PartOffset = partOffset;
          part.BodyOffset = reader.GetPosition2();
          reader.SetRequireDelimiter(true);
          await reader.SetBoundaryAsync(StringUtil.EncodeLabel(delimiter)).ConfigureAwait(false);
          // A failed search for the next delimiter either ends the part at the reader position,
          // when allowed, or throws 282.
          if (!await reader.SkipToBoundaryAsync().ConfigureAwait(false)) {
            if (GetAllowMissingBoundary()) {
              part.BodyLength = reader.GetPosition2() - part.BodyOffset;
              part.PartLength = reader.GetPosition2() - part.PartOffset;
              AddPart(part);
              break;
            }
            else
              throw new MailException(282, "No MIME-boundary found.");
          }
          part.BodyLength = (reader.GetPosition2() - part.BodyOffset - delimiterLength);
          part.PartLength = (reader.GetPosition2() - part.PartOffset - delimiterLength);
          AddPart(part);
        }
      }
      // Moves a caller's stream back to its starting position so it can be read again.
      if (_currentAction == ActionLoadStream) {
        try {
          stream.SkipBytes(-reader.GetTotalBytesRead());
        } catch (IOException ex) {
          throw new MailException(ex);
        }
      }
    }
    
    /// <summary>
    /// Factory for the root part; a subclass can override it to supply its own part type.
    /// </summary>
    protected internal virtual MimePart CreatePart() {
      return new MimePart(false, this);
    }
    
    /// <summary>
    /// Factory for each part found while parsing; kept apart from CreatePart so the two can differ
    /// in a subclass.
    /// </summary>
    protected internal virtual MimePart CreateNextPart() {
      return new MimePart(false, this);
    }

    internal void SetBoundaryPrefix(string value) {
      _boundaryPrefix = value;
    }

    /// <summary>
    /// Builds the header text for one part. The root first gets defaults: a boundary made from the
    /// prefix and a hex hash of a random int when none is set, "multipart/mixed" when its content
    /// type is empty, and a MIME-Version 1.0 header at the front when absent. Each header line is
    /// folded at 70 unless DontFoldHeaders is set, in which case int.MaxValue leaves it on one
    /// line.
    /// </summary>
    private string BuildHeaders(MimePart part) {
      if (part == _root && GetBoundary().Length == 0)
        SetBoundary(_boundaryPrefix + StringUtil.ToHexString(StringUtil.HashBytes(1, StringUtil.IntToBytes(CryptoProvider.GenerateRandomInt()))));
      if (part == _root && part.GetContentType().Equals(""))
        part.SetContentType("multipart/mixed");
      Common.TextBuilder text = new Common.TextBuilder();
      Common.ObjectList headers = part.GetHeaders();
      if (part == _root) {
        Common.ObjectList rootHeaders = part.GetHeaders();
        if (!HeaderBlock.ContainsField(rootHeaders, "MIME-Version"))
          rootHeaders.InsertAt(new Directive("MIME-Version", "1.0"), 0);
      }
      for (int i = 0; i < headers.Count; i++) {
        Directive header = (Directive)headers[i];
        string prefix = header.GetName11() + ": ";
        if (!_dontFoldHeaders)
          text.AppendString(TextEncoding.FoldHeader(prefix, header.GetValue(), 70));
        else
          text.AppendString(TextEncoding.FoldHeader(prefix, header.GetValue(), int.MaxValue));
        // Every header ends with LineBreak, so the CrLf written after this text by WriteBody forms
        // the blank line before the body.
        text.AppendString(LineBreak);
      }
      return text.ToText();
    }

    /// <summary>
    /// Decodes _headerBytes into header fields and decodes each value. It raises a header event for
    /// each field, then applies the fields to the part. The event index is the current part count,
    /// which is the index the part will get when added after parsing, or -1 for the root.
    /// </summary>
    private async Task ReadHeadersAsync(MimePart part) {
      string text = TextEncoding.DecodeHeaders(_headerBytes);
      Common.ObjectList headers = new Common.ObjectList();
      HeaderBlock.ParseInto(headers, text);
      int i;
      for (i = 0; i < headers.Count; i++) {
        Directive header = (Directive)headers[i];
        header.SetValue(TextEncoding.DecodeHeaderValue(header.GetValue()));
      }
      int partIndex = _parts.Count;
      if (part == _root)
        partIndex = -1;
      for (i = 0; i < headers.Count; i++) {
        Directive header = (Directive)headers[i];
        await FireHeaderAsync(partIndex, header.GetName11(), StringUtil.StringToBytes(header.GetValue())).ConfigureAwait(false);
      }
      part.ApplyHeaders(headers, true, part == _root);
      string charset = part.GetCharsetName();
      // Checks for an entry for this charset; with AlternateCharsetNames "x-sjis:shift_jis" and a
      // declared charset "X-SJIS", the match ignores case and the override becomes "shift_jis".
      if (_alternateCharsetNames.Length > 0 && charset.Length > 0 && _alternateCharsetNames.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains((charset.ToLower(System.Globalization.CultureInfo.InvariantCulture) + ":"))) {
        string[] names = StringUtil.Split(_alternateCharsetNames, ";", true);
        for (int j = 0; j < names.Length; j++) {
          // Every matching entry sets the override, so a later duplicate entry replaces an earlier
          // one.
          if (names[j].ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith((charset.ToLower(System.Globalization.CultureInfo.InvariantCulture) + ":"), StringComparison.Ordinal)) {
            part.SetCharsetOverride(StringUtil.Substring(names[j], charset.Length + 1));
          }
        }
      }
    }

    private void WritePart(Common.StreamAdapter output, int index) {
      EncodePart(output, GetPartAt(index));
    }

    private async Task WritePartAsync(Common.StreamAdapter output, int index) {
      await EncodePartAsync(output, GetPartAt(index)).ConfigureAwait(false);
    }

    /// <summary>
    /// Writes one part's body to the output using the part's encoding kind. The input comes from
    /// the part's own stream if set, else from the file it names, else from its in-memory data. It
    /// is wrapped in a ThrottledStream given this part's slice of the 0 to 100 range.
    /// </summary>
    private void EncodePart(Common.StreamAdapter output, MimePart part) {
      try {
        Common.StreamAdapter input;
        if (part.GetInputStream() != null)
          input = part.GetInputStream();
        else {
          if (!StringUtil.IsNullOrEmpty(part.GetFileName())) {
            try {
              input = Common.StreamAdapter.Wrap(new Common.ReadAheadStream(Common.StreamAdapter.GetStream(new Common.FileReadAdapter(part.GetFileName()))));
            } catch (IOException) {
              throw new MailException(4, "Could not open file \"" + part.GetFileName() + "\" for read.");
            }
          }
          else
            input = new Common.ByteArrayStream(part.Data);
        }
        int size = part.GetSize();
        // Share of the 100 points for this part; with sizes 300 and 699, _totalSize is 1000, so
        // shares are 30 and 69 and the ranges passed are 0 to 30 and 30 to 99.
        int share = (int)(((long)size * 100) / this._totalSize);
        _codec.Input = new ThrottledStream(input, size, _progress, (_progress + share), this, SyncRoot);
        _codec.Output = output;
        _progress += share;
        try {
          switch (part.GetEncodingKind()) {
            case EncodingKindQuotedPrintable:
              _codec.EncodeQuotedPrintable();
              break;
            case EncodingKindBase64:
              _codec.EncodeBase64();
              break;
            // Encoding kinds other than quoted-printable and base64 are copied raw in chunks of up
            // to 20000 bytes.
            default: {
              int count;
              byte[] buffer = new byte[20000];
              while ((count = _codec.Input.ReadBuffer(buffer)) > 0) 
                _codec.Output.WriteBytes(buffer, 0, count);
              break;
            }
          }
        } catch (System.IO.IOException) 
        {
          throw new MailException(ErrorWriteFile, "Could not write to file.");
        }
      } finally {
        // The input is closed whatever its source, including a stream supplied on the part; the
        // output is left open because WriteBody keeps writing to it.
        if (_codec.Input != null) {
          try {
            _codec.Input.Close();
          } catch (IOException ) {}
        }
        _codec.Input = null;
        _codec.Output = null;
      }
    }

    /// <summary>
    /// Async twin of EncodePart with the same input choice, progress share and encoding switch.
    /// </summary>
    private async Task EncodePartAsync(Common.StreamAdapter output, MimePart part) {
      try {
        Common.StreamAdapter input;
        if (part.GetInputStream() != null)
          input = part.GetInputStream();
        else {
          if (!StringUtil.IsNullOrEmpty(part.GetFileName())) {
            try {
              input = Common.StreamAdapter.Wrap(new Common.ReadAheadStream(Common.StreamAdapter.GetStream(new Common.FileReadAdapter(part.GetFileName()))));
            } catch (IOException) {
              throw new MailException(4, "Could not open file \"" + part.GetFileName() + "\" for read.");
            }
          }
          else
            input = new Common.ByteArrayStream(part.Data);
        }
        int size = part.GetSize();
        int share = (int)(((long)size * 100) / this._totalSize);
        _codec.Input = new ThrottledStream(input, size, _progress, (_progress + share), this, SyncRoot);
        _codec.Output = output;
        _progress += share;
        try {
          switch (part.GetEncodingKind()) {
            case EncodingKindQuotedPrintable:
              await _codec.EncodeQuotedPrintableAsync().ConfigureAwait(false);
              break;
            case EncodingKindBase64:
              await _codec.EncodeBase64Async().ConfigureAwait(false);
              break;
            default: {
              int count;
              byte[] buffer = new byte[20000];
              // Raw copy for other encoding kinds, awaiting each read and write.
              while ((count = await _codec.Input.ReadAsync(buffer).ConfigureAwait(false)) > 0) 
                await _codec.Output.WriteAsync(buffer, 0, count).ConfigureAwait(false);
              break;
            }
          }
        } catch (System.IO.IOException) 
        {
          throw new MailException(ErrorWriteFile, "Could not write to file.");
        }
      } finally {
        if (_codec.Input != null) {
          try {
            _codec.Input.Close();
          } catch (IOException ) {}
        }
        _codec.Input = null;
        _codec.Output = null;
      }
    }

    internal void SetUseCrlf(bool value) {
      _useCrlf = value;
    }
    
    private static void WriteData(Common.StreamAdapter stream, byte[] data) {
      WriteData(stream, data, 0, data.Length);
    }
    
    private static async Task WriteDataAsync(Common.StreamAdapter stream, byte[] data) {
      await WriteDataAsync(stream, data, 0, data.Length).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Any exception from the write, not only IOException, is rethrown as a MailException with
    /// ErrorWriteFile and the original as inner exception.
    /// </summary>
    private static void WriteData(Common.StreamAdapter stream, byte[] data, int offset, int length) {
      try {
        stream.WriteBytes(data, offset, length);
      } catch (Exception ex) {
        throw new MailException(ex, ErrorWriteFile, "Could not write to file.");
      }
    }
    
    private static async Task WriteDataAsync(Common.StreamAdapter stream, byte[] data, int offset, int length) {
      try {
        await stream.WriteAsync(data, offset, length).ConfigureAwait(false);
      } catch (Exception ex) {
        throw new MailException(ex, ErrorWriteFile, "Could not write to file.");
      }
    }

    /// <summary>
    /// Writes the whole message. BuildHeaders for the root always runs, even when the root headers
    /// are not written, because it sets the boundary and the default content type used below. Each
    /// part is written as CrLf, its headers, CrLf, its encoded body, CrLf, and the delimiter. The
    /// final delimiter is closed with "--\r\n"; with no parts, only the optional root headers are
    /// written.
    /// </summary>
    private void WriteBody(Common.StreamAdapter output) {
      string headers = BuildHeaders(_root);
      if (_includeHeaders)
        WriteData(output, StringUtil.EncodeLabel(headers));
      if (_parts.Count > 0) {
        if (_useCrlf)
          WriteData(output, LicenseChecker.CrLf);
        byte[] delimiter = StringUtil.EncodeLabel("--" + GetBoundary());
        WriteData(output, delimiter);
        _progress = 0;
        // Starting at 1 keeps the division in EncodePart from dividing by zero when every part is
        // empty.
        _totalSize = 1L;
        for (int i = 0; i < _parts.Count; i++)
          _totalSize += GetPartSize(i);
        for (int i = 0; i < _parts.Count; i++) {
          MimePart part = GetPartAt(i);
          WriteData(output, LicenseChecker.CrLf);
          WriteData(output, StringUtil.EncodeLabel(BuildHeaders(part)));
          WriteData(output, LicenseChecker.CrLf);
          WritePart(output, i);
          WriteData(output, LicenseChecker.CrLf);
          WriteData(output, delimiter);
        }
        WriteData(output, StringUtil.EncodeLabel("--\r\n"));
      }
    }

    /// <summary>
    /// Async twin of WriteBody writing the same byte sequence.
    /// </summary>
    private async Task WriteBodyAsync(Common.StreamAdapter output) {
      string headers = BuildHeaders(_root);
      if (_includeHeaders)
        await WriteDataAsync(output, StringUtil.EncodeLabel(headers)).ConfigureAwait(false);
      if (_parts.Count > 0) {
        if (_useCrlf)
          await WriteDataAsync(output, LicenseChecker.CrLf).ConfigureAwait(false);
        byte[] delimiter = StringUtil.EncodeLabel("--" + GetBoundary());
        await WriteDataAsync(output, delimiter).ConfigureAwait(false);
        _progress = 0;
        _totalSize = 1L;
        for (int i = 0; i < _parts.Count; i++)
          _totalSize += GetPartSize(i);
        for (int i = 0; i < _parts.Count; i++) {
          MimePart part = GetPartAt(i);
          await WriteDataAsync(output, LicenseChecker.CrLf).ConfigureAwait(false);
          await WriteDataAsync(output, StringUtil.EncodeLabel(BuildHeaders(part))).ConfigureAwait(false);
          await WriteDataAsync(output, LicenseChecker.CrLf).ConfigureAwait(false);
          await WritePartAsync(output, i).ConfigureAwait(false);
          await WriteDataAsync(output, LicenseChecker.CrLf).ConfigureAwait(false);
          await WriteDataAsync(output, delimiter).ConfigureAwait(false);
        }
        await WriteDataAsync(output, StringUtil.EncodeLabel("--\r\n")).ConfigureAwait(false);
      }
    }

    public bool IsIdle() {
      return _currentAction == 0;
    }

    public void RunAction(int action) {
      RunActionCore(action);
    }

    public async Task RunActionAsync(int action) {
      await RunActionCoreAsync(action).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs one action from start to end. The busy check and claim happen under SyncRoot, so a
    /// second caller gets ErrorBusy instead of sharing _codec and the part list. Parse actions save
    /// the root data into _sourceData and replace the parts. Write actions stream the message into
    /// the chosen output. Any IOException becomes MailException 303.
    /// </summary>
    private void RunActionCore(int action) {
      lock (SyncRoot) {
        if (_currentAction != 0)
          throw new MailException(ErrorBusy, "Busy performing current action.");
        _currentAction = action;
      }
      Common.StreamAdapter input = null;
      Common.StreamAdapter output = null;
      string fileName;
      try {
        switch (action) {
          case ActionParseFile:
            // For a file parse the root data holds the file name bytes, decoded with the
            // configured charset when one is set.
            _sourceData = _root.Data;
            if (TextEncoding.GetCharset().Length > 0) {
              // _headerBytes is seeded from the root charset value; when that text is non-empty
              // the parser uses it as the root header block instead of reading one from the input.
              _headerBytes = StringUtil.EncodeString(GetRootCharset(), TextEncoding.GetCharset());
              fileName = StringUtil.DecodeBytes(_sourceData, TextEncoding.GetCharset());
            }
            else {
              _headerBytes = StringUtil.StringToBytes(GetRootCharset());
              fileName = StringUtil.BytesToString(_sourceData);
            }
            input = Common.StreamAdapter.Wrap(new Common.ReadAheadStream(Common.StreamAdapter.GetStream(new Common.FileReadAdapter(fileName))));
            // ClearParts replaces the root, so the saved source bytes are put back as the new
            // root's data right after.
            ClearParts();
            _root.Data = _sourceData;
            WriteMessage(input, new Common.LocalFile(fileName).Length);
            break;
          case ActionParseStream:
            _sourceData = _root.Data;
            if (TextEncoding.GetCharset().Length > 0)
              _headerBytes = StringUtil.EncodeString(GetRootCharset(), TextEncoding.GetCharset());
            else
              _headerBytes = StringUtil.StringToBytes(GetRootCharset());
            input = new Common.ByteArrayStream(_root.Data);
            ClearParts();
            _root.Data = _sourceData;
            WriteMessage(input, _sourceData.Length);
            break;
          case ActionLoadStream:
            _sourceData = _root.Data;
            if (TextEncoding.GetCharset().Length > 0)
              _headerBytes = StringUtil.EncodeString(GetRootCharset(), TextEncoding.GetCharset());
            else
              _headerBytes = StringUtil.StringToBytes(GetRootCharset());
            input = _inputStream;
            ClearParts();
            _root.Data = _sourceData;
            // The stream's available count is used as the message length.
            WriteMessage(input, input.Available());
            break;
          case ActionWriteFile:
            output = Common.StreamAdapter.Wrap(new Common.ForwardingStream(Common.StreamAdapter.GetStream(new Common.FileWriteAdapter(StringUtil.BytesToString(_root.Data)))));
            WriteBody(output);
            break;
          case ActionWriteMemory:
            output = new Common.ResettableStream();
            WriteBody(output);
            // The bytes are read out before the finally block closes the output.
            _root.Data = ((Common.ResettableStream)output).GetData();
            break;
          case 7:
            output = _outputStream;
            WriteBody(output);
            break;
          case ActionReset:
            ClearParts();
            break;
        }
      } catch (IOException) {
        throw new MailException(303, "Could not open file.");
      } finally {
        // A caller's input stream is left open for ActionLoadStream, since TransferPart reads from
        // it again later.
        if (input != null && ActionLoadStream != action) {
          try {
            input.Close();
          } catch (IOException ) {}
        }
        if (output != null) {
          try {
            output.Close();
          } catch (IOException ) {}
        }
        input = null;
        output = null;
        // Recorded even when the action throws, so _lastAction always names the last action tried
        // and the object is idle again.
        _lastAction = action;
        _currentAction = 0;
      }
    }
    
    /// <summary>
    /// Async twin of RunActionCore with the same claim, cases, error mapping and cleanup, awaiting
    /// ParseAsync and WriteBodyAsync.
    /// </summary>
    private async Task RunActionCoreAsync(int action) {
      lock (SyncRoot) {
        if (_currentAction != 0)
          throw new MailException(ErrorBusy, "Busy performing current action.");

        _currentAction = action;
      }
      Common.StreamAdapter input = null;
      Common.StreamAdapter output = null;
      try {
        switch (action) {
          case ActionParseFile:
            _sourceData = _root.Data;
            string fileName;
            if (TextEncoding.GetCharset().Length > 0) 
            {
              _headerBytes = StringUtil.EncodeString(GetRootCharset(), TextEncoding.GetCharset());
              fileName = StringUtil.DecodeBytes(_sourceData, TextEncoding.GetCharset());
            }
            else 
            {
              _headerBytes = StringUtil.StringToBytes(GetRootCharset());
              fileName = StringUtil.BytesToString(_sourceData);
            }
            input = Common.StreamAdapter.Wrap(new Common.ReadAheadStream(Common.StreamAdapter.GetStream(new Common.FileReadAdapter(fileName))));
            ClearParts();
            _root.Data = _sourceData;
            await ParseAsync(input, new Common.LocalFile(fileName).Length).ConfigureAwait(false);
            break;
          case ActionParseStream:
            _sourceData = _root.Data;
            if (TextEncoding.GetCharset().Length > 0)
              _headerBytes = StringUtil.EncodeString(GetRootCharset(), TextEncoding.GetCharset());
            else
              _headerBytes = StringUtil.StringToBytes(GetRootCharset());
            input = new Common.ByteArrayStream(_root.Data);
            ClearParts();
            _root.Data = _sourceData;
            await ParseAsync(input, _sourceData.Length).ConfigureAwait(false);
            break;
          case ActionLoadStream:
            _sourceData = _root.Data;
            if (TextEncoding.GetCharset().Length > 0)
              _headerBytes = StringUtil.EncodeString(GetRootCharset(), TextEncoding.GetCharset());
            else
              _headerBytes = StringUtil.StringToBytes(GetRootCharset());
            input = _inputStream;
            ClearParts();
            _root.Data = _sourceData;
            // Parses the caller's stream, using its available count as the length; ParseAsync
            // moves the stream back afterwards.
            await ParseAsync(input, input.Available()).ConfigureAwait(false);
            break;
          case ActionWriteFile:
            output = Common.StreamAdapter.Wrap(new Common.ForwardingStream(Common.StreamAdapter.GetStream(new Common.FileWriteAdapter(StringUtil.BytesToString(_root.Data)))));
            await WriteBodyAsync(output).ConfigureAwait(false);
            break;
          case ActionWriteMemory:
            output = new Common.ResettableStream();
            await WriteBodyAsync(output).ConfigureAwait(false);
            _root.Data = ((Common.ResettableStream)output).GetData();
            break;
          case 7:
            output = _outputStream;
            await WriteBodyAsync(output).ConfigureAwait(false);
            break;
          case ActionReset:
            ClearParts();
            break;
        }
      } catch (IOException) {
        throw new MailException(303, "Could not open file.");
      } finally {
        if (input != null && ActionLoadStream != action) {
          try {
            input.Close();
          } catch (IOException ) {}
        }
        if (output != null) {
          try {
            output.Close();
          } catch (IOException ) {}
        }
        input = null;
        output = null;
        _lastAction = action;
        _currentAction = 0;
      }
    }

    /// <summary>
    /// Forwards one parsed header with its part index, -1 for the root, to the event sink along
    /// with GetOwner(); without a sink nothing happens.
    /// </summary>
    public async virtual Task FireHeaderAsync(int partIndex, string name, byte[] value)
    {
        if (_events != null)
            await _events.FireHeader(partIndex, name, value, GetOwner()).ConfigureAwait(false);
    }

    /// <summary>
    /// Forwards a percentage to the event sink with GetOwner() when one was supplied.
    /// </summary>
    public async virtual Task FireProgressAsync(int percent)
    {
        if (_events != null)
            await _events.FireProgress(percent, GetOwner()).ConfigureAwait(false);
    }

    /// <summary>
    /// Appends a parsed part; parsing calls this for boundary-separated parts, while the root in a
    /// message without a boundary is added to the list directly.
    /// </summary>
    public virtual void AddPart(MimePart part) {
      _parts.Add(part);
    }
  }
}
#pragma warning restore 1591
