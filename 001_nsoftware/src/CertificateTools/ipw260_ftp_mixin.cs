/*
 * Four internal helpers sit here: an rcp file-transfer client, a stream that doubles dots at line
 * starts, an HTTP client that parses its response as XML or JSON, and a header-text parser.
 * RcpClient.RunAction marks one action busy under syncRoot, sends an "rcp -f" or "rcp -t" command
 * with the remote path quoted, and then either reads the server's "C" header and lets
 * OnDataReceived count file bytes into a local file, or sends its own header and the local file.
 * DocumentParser runs an HTTP method, sends the body to whichever parser fits the returned content
 * type, and forwards parser and connection events to its owner. HeaderParser joins folded header
 * lines into name/value entries.
 */
using System;
using System.IO;
using Asn1Support;

namespace CertificateTools {
  /// <summary>
  /// Runs one rcp transfer at a time; currentAction is the busy flag and is only changed while
  /// syncRoot is held.
  /// </summary>
  internal class RcpClient : RcmdClient {
    public const int ErrorBusy = 305;
    public const int ErrorLocalFileRequired = 306;
    public const int ErrorRemoteFileRequired = 307;
    public const int ErrorFileWrite = 309;
    public const int ErrorProtocol = 311;
    public const int ErrorNotConnected = 310;
    public const int ErrorInvalidState = 344;
    public const int ErrorTimeout = 345;
    /// <summary>
    /// Remaining file bytes while receiving; -1 means incoming data is still protocol lines and
    /// goes to the base handler instead of the file.
    /// </summary>
    private int bytesRemaining;
    /// <summary>
    /// Opened only by a receive action and closed in RunAction's finally block, which then leaves
    /// it as it is.
    /// </summary>
    private FileWriteStream localStream;
    /// <summary>
    /// 0 or 1, kept in step with the protocol code set by SetProtocolMode.
    /// </summary>
    private int protocolMode;
    /// <summary>
    /// 0 when idle, 1 while receiving, 2 while sending.
    /// </summary>
    private int currentAction;
    /// <summary>
    /// Set only when the owner implements IProgressListener; otherwise the connection events below
    /// are dropped.
    /// </summary>
    private IProgressListener listener;
    /// <summary>
    /// Octal permission text that goes into the send header, e.g. "C0600 2048 name\n".
    /// </summary>
    private string fileMode = "0600";
    private string remoteFile = "";
    /// <summary>
    /// Collects everything the remote side writes to stderr; used as the message when a receive
    /// reply is not a "C" line.
    /// </summary>
    private ByteBuffer2 stderrBuffer = new ByteBuffer2();
    public RcpClient(object owner, object syncObject) : base(syncObject) {
      if (owner is IProgressListener) {
        listener = (IProgressListener)owner;
      }
      InitDefaults();
    }
    public override void ResetState() {
      InitDefaults();
    }
    /// <summary>
    /// Shared by the constructor and ResetState, so both leave the client idle, in protocol mode 0,
    /// with a 60 second timeout.
    /// </summary>
    private void InitDefaults() {
      fileMode = "0600";
      bytesRemaining = 0;
      remoteFile = "";
      stderrBuffer = new ByteBuffer2();
      localStream = null;
      protocolMode = 0;
      currentAction = 0;
      SetTimeout(60);
    }
    public void ReceiveFile() {
      StartAction(1);
    }
    public void SendFile() {
      StartAction(2);
    }
    public int GetCurrentAction() {
      return currentAction;
    }
    public string GetFileMode() {
      return fileMode;
    }
    /// <summary>
    /// A null argument is stored as an empty string so later Length checks cannot fail.
    /// </summary>
    public void SetFileMode(string value) {
      fileMode = (value != null) ? value : "";
    }
    public string GetRemoteFile() {
      return remoteFile;
    }
    public void SetRemoteFile(string value) {
      remoteFile = (value != null) ? value : "";
    }
    public string GetLocalPath() {
      return GetLocalUser();
    }
    public void SetLocalPath(string value) {
      SetLocalUser(value);
    }
    public string GetLastResponse() {
      return GetRemoteUser();
    }
    public void SetLastResponse(string value) {
      SetRemoteUser(value);
    }
    public int GetProtocolMode() {
      return protocolMode;
    }
    /// <summary>
    /// The value is checked before it is stored, so an invalid value throws 202 and leaves the
    /// current mode and protocol code unchanged.
    /// </summary>
    public void SetProtocolMode(int value) {
      switch (value) {
      case 0:
        SetProtocolCode(512);
        break;
      case 1:
        SetProtocolCode(514);
        break;
      default:
        throw new NativeException(202, "Invalid protocol.");
      }
      protocolMode = value;
    }
    public bool IsIdle2() {
      return currentAction == 0;
    }
    public void StartAction(int action) {
      RunAction(action);
    }
    /// <summary>
    /// Wraps the value in single quotes for the remote shell; an embedded quote becomes '\''
    /// (close, escaped quote, reopen), so it's turns into 'it'\''s'.
    /// </summary>
    private static string QuoteArgument(string value) {
      return "'" + value.Replace("'", "'\\''") + "'";
    }
    /// <summary>
    /// Action 0 just closes; 1 receives and 2 sends. Errors from the transfer are recorded, and
    /// then re-thrown from the finally block after cleanup.
    /// </summary>
    private void RunAction(int action) {
      if (action == 0) {
        Close();
        return;
      }
      object lockObject = syncRoot;
      bool lockTaken = false;
      try {
        System.Threading.Monitor.Enter(lockObject, ref lockTaken);
        // This throw happens before the cleanup try block, so a busy client keeps its current
        // action and its connection.
        if (currentAction != 0) {
          throw new NativeException(305, "Busy performing current action.");
        }
        // The busy check and the claim of the action happen inside one lock, so two callers cannot
        // both start.
        ResetTransferState();
        currentAction = action;
      }
      finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(lockObject);
        }
      }
      try {
        // These checks run after the action is claimed, so their errors still go through the
        // cleanup below, which resets currentAction.
        if (GetLocalFile().Length == 0) {
          throw new NativeException(306, "A valid local file is required for this operation.");
        }
        if (remoteFile.Length == 0) {
          throw new NativeException(ErrorRemoteFileRequired, "A valid remote file is required for this operation.");
        }
        // Replies are read as newline-terminated lines until the file body starts; bytesRemaining
        // -1 keeps OnDataReceived in line mode.
        stderrBuffer.Clear();
        SetTerminator(ByteConstants.Newline);
        bytesRemaining = -1;
        switch (action) {
        case 1:
          StartCommandCore("rcp -f " + QuoteArgument(remoteFile), false);
          // Sends NullSeparatorBytes and reads the next reply into lastLine.
          SendAndReadLine(NullSeparatorBytes);
          // A reply starting with "D" gets one more round trip, so the line after it must be the
          // "C" file header.
          if (lastLine.StartsWith("D", StringComparison.Ordinal)) {
            SendAndReadLine(NullSeparatorBytes);
          }
          int start;
          if (!lastLine.StartsWith("C", StringComparison.Ordinal)) {
            // The reply line itself is used as the message when it starts with NullSeparator;
            // otherwise the collected stderr text is used.
            string message = "RCP protocol error. " + ((lastLine.StartsWith(NullSeparator, StringComparison.Ordinal)) ? lastLine : stderrBuffer.GetText());
            throw new NativeException(ErrorProtocol, message);
          }
          // The size is the second space-separated field: for "C0644 1234 file", start is 6 and
          // end is 10, giving "1234". Any parse failure becomes ErrorProtocol.
          start = lastLine.IndexOf(' ') + 1;
          int end = lastLine.IndexOf(' ', start);
          try {
            bytesRemaining = int.Parse(StringUtil.Substring(lastLine, start, end));
          }
          catch (Exception) {
            throw new NativeException(ErrorProtocol, "RCP protocol error. Invalid server response");
          }
          try {
            localStream = new FileWriteStream(GetLocalFile());
          }
          catch (IOException) {
            throw new NativeException(ErrorFileAccess, "Cannot write to file \"" + GetLocalFile() + "\".");
          }
          // With an empty terminator the file body reaches OnDataReceived as raw chunks; the sent
          // separator lets the server begin, and OnDataReceived ends the wait by dropping the
          // connection once the byte count is reached.
          SetTerminator(ByteConstants.Empty);
          SendBytes(NullSeparatorBytes);
          SetReceiving(true);
          WaitForResponse();
          break;
        case 2:
          StartCommandCore("rcp -t " + QuoteArgument(remoteFile), false);
          // Its Length is the byte count placed in the header.
          ExpiryInfo fileInfo = new ExpiryInfo(LocalFileName);
          if (fileInfo == null) {
            throw new NativeException(305, "Could not open file \"" + LocalFileName + "\".");
          }
          // Replies are now delimited by NullSeparatorBytes, so an empty lastLine means the header
          // was accepted and any text is reported as the error.
          SetTerminator(NullSeparatorBytes);
          SendAndReadLine(StringUtil.ToBytes("C" + fileMode + " " + fileInfo.Length.ToString() + " " + remoteFile + "\n"));
          if (lastLine.Length > 0) {
            throw new NativeException(ErrorProtocol, "RCP protocol error. " + lastLine + ".");
          }
          SendFileData(LocalFileName, 2, 1, false);
          // Dropping the connection after the data is how the send action ends.
          SetConnected(false);
          break;
        }
        return;
      }
      catch (NativeException error) {
        SetError(error);
        return;
      }
      finally {
        // Any stderrText turns into a protocol error, even when the transfer itself completed.
        if (stderrText.Length > 0) {
          SetError(new NativeException(ErrorProtocol, "RCP protocol error. " + stderrText + "."));
        }
        // Cleanup runs under the lock: close the file, disconnect, return to idle, then throw any
        // recorded error.
        lockObject = syncRoot;
        lockTaken = false;
        try {
          System.Threading.Monitor.Enter(lockObject, ref lockTaken);
          if (localStream != null) {
            try {
              localStream.Close();
            }
            catch (IOException) {
              SetError(new NativeException(ErrorFileAccess, "Cannot write to local file."));
            }
          }
          // Read before Disconnect runs.
          NativeException error = pendingError;
          try {
            Disconnect(false, false);
          }
          finally {
            // In a finally block so the client becomes idle even when Disconnect throws.
            currentAction = 0;
          }
          EndAction();
          if (error != null) {
            throw error;
          }
        }
        finally {
          if (lockTaken) {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
      }
    }
    public override void OnConnected(int statusCode, string description) {
      if (listener != null) {
        listener.FireConnected(statusCode, description);
      }
    }
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (listener != null) {
        listener.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }
    public override void OnDisconnected(int statusCode, string description) {
      if (listener != null) {
        listener.FireDisconnected(statusCode, description);
      }
    }
    /// <summary>
    /// In line mode (-1) data goes to the base handler. Otherwise a chunk is cut to the bytes still
    /// expected: with 100 remaining and a 150-byte chunk, only the first 100 are written.
    /// </summary>
    public override void OnDataReceived(byte[] data, bool endOfLine) {
      if (bytesRemaining == -1) {
        base.OnDataReceived(data, endOfLine);
        return;
      }
      if (data.Length > bytesRemaining) {
        // Math.Max keeps the array length at zero or more if the count is already negative.
        byte[] part = new byte[Math.Max(bytesRemaining, 0)];
        Array.Copy(data, part, part.Length);
        data = part;
      }
      try {
        localStream.WriteBytes(data);
      }
      catch (IOException) {
        // A write failure is recorded and the connection is dropped, so the waiting RunAction
        // returns and reports it.
        SetError(new NativeException(ErrorFileAccess, "Cannot write to file."));
        try {
          Disconnect(false, false);
        }
        catch (NativeException) {}
        return;
      }
      bytesRemaining -= data.Length;
      // Once every byte has arrived, an acknowledgement is sent and the connection is dropped;
      // errors are ignored here because this runs inside the receive callback.
      if (bytesRemaining <= 0) {
        try {
          SendBytes(NullSeparatorBytes);
        }
        catch (NativeException) {}
        try {
          SetConnected(false);
        }
        catch (NativeException) {}
      }
    }
    public override void OnStdErrReceived(byte[] data, bool endOfLine) {
      stderrBuffer.Append(data);
    }
  }
  /// <summary>
  /// Copies bytes from innerStream and emits an extra '.' before any '.' that starts a line,
  /// including the very first byte of the stream.
  /// </summary>
  internal class DotStuffingStream : ByteStream {
    /// <summary>
    /// position is the read index in buffer and available is the number of unread bytes from there.
    /// </summary>
    private int position;
    private int available;
    internal ByteStream innerStream;
    private byte[] buffer = new byte[0];
    /// <summary>
    /// True at stream start and after each LF byte (10).
    /// </summary>
    private bool atLineStart = true;
    internal DotStuffingStream(ByteStream inner) {
      innerStream = inner;
    }
    /// <summary>
    /// Returns -1 only when ReadRange reports end of stream; otherwise the byte is masked to 0 to
    /// 255.
    /// </summary>
    public override int ReadByte() {
      byte[] single = new byte[1];
      if (ReadRange(single, 0, 1) != -1) {
        return (int)(single[0] & 255);
      }
      return -1;
    }
    public override int ReadRange(byte[] target, int offset, int count) {
      // When enough unread bytes are already buffered, the inner stream is not read at all.
      if (count > available) {
        byte[] previous = buffer;
        buffer = new byte[count];
        // Unread bytes move to the front of a new buffer of size count, and the inner stream fills
        // the rest.
        ArrayUtil.Copy(previous, position, buffer, 0, available);
        int read = innerStream.ReadRange(buffer, available, count - available);
        if (read == -1) {
          // End of stream is reported only after all buffered bytes have been returned.
          if (available == 0) {
            return -1;
          }
        }
        else {
          available += read;
        }
        position = 0;
      }
      int written = 0;
      int limit = position + available;
      while (written < count && position < limit) {
        // A line-start '.' is written once without advancing position and clears atLineStart, so
        // the next pass copies the same '.' again. With count 4 and ".ab\n" buffered, the output
        // is "..ab" and "\n" stays buffered.
        if (buffer[position] == 46 && atLineStart) {
          target[offset + written++] = 46;
          atLineStart = false;
        }
        else {
          atLineStart = (buffer[position] == 10);
          target[offset + written++] = buffer[position++];
        }
      }
      // Input that did not fit, because doubled dots take extra output space, stays buffered for
      // the next call.
      available = limit - position;
      return written;
    }
    public override void Close() {
      innerStream.Close();
    }
  }
  /// <summary>
  /// HTTP client that parses the response body with xmlHandler or jsonHandler; the accessors below
  /// read from whichever parser last ran, and the event methods forward to the owner's IXmlEvents.
  /// </summary>
  internal class DocumentParser : HttpClient2, IFileOperations, IAuthenticationCommands {
    protected internal const int ProcessingNone = 0;
    protected internal const int ProcessingTrimWhitespace = 1;
    protected internal const int ProcessingEntityDecode = 2;
    protected internal const int ProcessingFull = 3;
    /// <summary>
    /// Both parsers are built with this object as owner and share its syncRoot.
    /// </summary>
    protected internal XmlParser xmlHandler;
    private HttpClient jsonHandler;
    private IXmlEvents events;
    private string filter;
    /// <summary>
    /// 0 to 3, checked by SetProcessingOptions.
    /// </summary>
    private int processingOptions;
    /// <summary>
    /// True after ParseXml and false after ParseJson; it selects the parser behind each accessor.
    /// </summary>
    protected internal bool useXml = true;
    public DocumentParser(object owner, object syncObject) : base(owner, syncObject) {
      if (owner is IXmlEvents) {
        events = (IXmlEvents)owner;
      }
      xmlHandler = new XmlParser(this, syncRoot);
      jsonHandler = new HttpClient(this, syncRoot);
      InitDefaults();
    }
    private void InitDefaults() {
      SetTransferredDataLimit(-1L);
      filter = "";
      processingOptions = 0;
      SetPostData(ByteConstants.Empty);
      SetContentType("text/xml");
      SetTimeout(60);
    }
    public override void Dispose(bool disposing) {
      if (xmlHandler != null) {
        xmlHandler.Dispose();
      }
      if (jsonHandler != null) {
        jsonHandler.Dispose();
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// Handles five extra named properties; a set returns "", and any other name goes to the base
    /// class. Setting "ParseJSON" parses the current response body as JSON.
    /// </summary>
    protected internal override string HandleProperty(PropertyRequest request) {
      if (request.Is("From")) {
        if (request.IsGet()) {
          return base.GetFrom() ?? "";
        }
        base.SetFrom(request.GetString());
      }
      else if (request.Is("CacheContent")) {
        if (request.IsGet()) {
          return xmlHandler.GetCacheContent().ToString() ?? "";
        }
        xmlHandler.SetCacheContent(request.GetBool());
      }
      else if (request.Is("ParseJSON")) {
        if (!request.IsGet()) {
          ParseJson();
        }
      }
      else if (request.Is("AttachedFile")) {
        if (request.IsGet()) {
          return GetAttachedFile();
        }
        SetAttachedFile(request.GetFileValue());
      }
      else if (request.Is("StringProcessingOptions")) {
        if (request.IsGet()) {
          return GetProcessingOptions().ToString() ?? "";
        }
        SetProcessingOptions(request.GetInt());
      }
      else {
        return base.HandleProperty(request);
      }
      return "";
    }
    /// <summary>
    /// Restores the InitDefaults values, calls base ExecuteMethod(4), and clears both parsers.
    /// </summary>
    public override void Reset() {
      SetTransferredDataLimit(-1L);
      filter = "";
      processingOptions = 0;
      SetPostData(ByteConstants.Empty);
      base.ExecuteMethod(4);
      SetContentType("text/xml");
      SetTimeout(60);
      xmlHandler.Clear();
      jsonHandler.Clear();
    }
    public override void Get(string url) {
      SendRequest(url, 1);
    }
    public override void Post(string url) {
      SendRequest(url, 2);
    }
    public override void Put(string url) {
      SendRequest(url, 5);
    }
    public override void Patch(string url) {
      SendRequest(url, 7);
    }
    public override void Query(string url) {
      SendRequest(url, 8);
    }
    /// <summary>
    /// The request error is held so the returned body is still parsed. A parse error is thrown only
    /// if the request succeeded; otherwise the request error is thrown after parsing.
    /// </summary>
    private void SendRequest(string url, int method) {
      NativeException requestError = null;
      SetUrl(url);
      try {
        ExecuteMethod(method);
      }
      catch (NativeException error) {
        requestError = error;
      }
      try {
        // The match is ordinal and case-sensitive, and "xml" is checked first, so a type
        // containing both words is parsed as XML. A body of any other type is decoded with the
        // charset and passed to OnCharacters.
        if (GetReturnedContentType().IndexOf("xml", StringComparison.Ordinal) >= 0) {
          ParseXml();
        }
        else if (GetReturnedContentType().IndexOf("json", StringComparison.Ordinal) >= 0) {
          ParseJson();
        }
        else {
          OnCharacters(StringUtil.Decode(GetResponseBody(), GetCharset()));
        }
      }
      catch (NativeException parseError) {
        if (requestError == null) {
          throw parseError;
        }
      }
      if (requestError != null) {
        throw requestError;
      }
    }
    protected internal void ParseXml() {
      useXml = true;
      xmlHandler.Clear();
      // The XML parser gets only 0 or 1: options 0 and 1 map to 0, and options 2 and 3 map to 1.
      xmlHandler.SetStringProcessingOptions((processingOptions <= 1) ? 0 : 1);
      xmlHandler.Write(StringUtil.BytesToString(GetResponseBody()));
      // When a filter is set and matches, the node is selected and a NativeException with code 0
      // carrying the node name is thrown, which SendRequest passes on when the request itself
      // succeeded.
      if (filter.Length > 0 && xmlHandler.HasXPathMatch(filter)) {
        xmlHandler.ValidateXPath(filter);
        throw new NativeException(0, xmlHandler.GetNodeName());
      }
    }
    private void ParseJson() {
      useXml = false;
      jsonHandler.Clear();
      // Unlike ParseXml, the JSON parser gets the option value unchanged.
      jsonHandler.SetStringProcessingOptions(processingOptions);
      jsonHandler.Parse(StringUtil.BytesToString(GetResponseBody()));
      if (filter.Length > 0 && jsonHandler.HasXPath(filter)) {
        jsonHandler.SetXPath(filter);
        throw new NativeException(0, jsonHandler.GetText());
      }
    }
    public string GetXmlValue(string name) {
      if (!useXml) {
        return "";
      }
      return xmlHandler.GetAttribute(name);
    }
    public bool HasElement(string path) {
      if (!useXml) {
        return jsonHandler.HasXPath(path);
      }
      return xmlHandler.HasNode(path);
    }
    public bool HasAttribute(string path) {
      if (!useXml) {
        return jsonHandler.TryXPath(path);
      }
      return xmlHandler.SelectionExists(path);
    }
    public bool IsAtEnd() {
      return xmlHandler.GetValidateNesting();
    }
    public void SetValidation(bool value) {
      xmlHandler.SetValidateNesting(value);
    }
    public bool HasChildren() {
      if (!useXml) {
        return jsonHandler.GetBuildDom();
      }
      return xmlHandler.GetBuildDom();
    }
    /// <summary>
    /// Applied to both parsers so the setting holds whichever format is parsed next.
    /// </summary>
    public void SetNamespaceAware(bool value) {
      xmlHandler.SetBuildDom(value);
      jsonHandler.SetBuildDom(value);
    }
    public int GetProcessingOptions() {
      return processingOptions;
    }
    /// <summary>
    /// Values outside 0 to 3 throw 202 and leave the current value unchanged.
    /// </summary>
    public void SetProcessingOptions(int value) {
      if (value < 0 || value > 3) {
        throw new NativeException(202, "StringProcessingOptions may be set to 0, 1, 2, or 3.");
      }
      processingOptions = value;
    }
    public ObjectList GetNodes() {
      if (!useXml) {
        return new ObjectList();
      }
      return xmlHandler.GetNamespaces();
    }
    /// <summary>
    /// For JSON, each child path becomes an ElementNode named after the child, with its path name
    /// as text.
    /// </summary>
    public ObjectList GetAttributes() {
      if (useXml) {
        return xmlHandler.GetChildNodes();
      }
      ObjectList paths = jsonHandler.GetChildren();
      ObjectList result = new ObjectList();
      for (int i = 0; i < paths.Count; i++) {
        PathNode node = (PathNode)paths[i];
        ElementNode element = new ElementNode(null, "", node.GetName(), "", "", new ObjectList(), new ObjectList(), 0, 0);
        element.SetText(node.GetPathName());
        result.Add(element);
      }
      return result;
    }
    public string GetText() {
      if (!useXml) {
        return jsonHandler.GetElement();
      }
      return xmlHandler.GetNodeFullText();
    }
    /// <summary>
    /// Null or empty input is accepted; any other value throws ErrorNotImplemented.
    /// </summary>
    public void ValidateEncoding(string value) {
      if (!StringUtil.IsNullOrEmpty(value)) {
        throw new NativeException(ErrorNotImplemented, "Not yet implemented.");
      }
    }
    public string GetCurrentTag() {
      if (!useXml) {
        return "";
      }
      return xmlHandler.GetNodeOuterValue();
    }
    public void ValidateCharset(string value) {
      if (!StringUtil.IsNullOrEmpty(value)) {
        throw new NativeException(ErrorNotImplemented, "Not yet implemented.");
      }
    }
    public string GetName() {
      if (!useXml) {
        return jsonHandler.GetParent();
      }
      return xmlHandler.GetParentNodeFullText();
    }
    public string GetLocalName() {
      if (!useXml) {
        return jsonHandler.GetXPath();
      }
      return xmlHandler.GetSelectedValue();
    }
    /// <summary>
    /// Selects a path in whichever parser last ran.
    /// </summary>
    public void SetValue(string path) {
      if (useXml) {
        xmlHandler.ValidateXPath(path);
        return;
      }
      jsonHandler.SetXPath(path);
    }
    public string GetNamespace() {
      if (!useXml) {
        return "";
      }
      return xmlHandler.GetNodeNamespace();
    }
    public void ValidateVersion(string value) {
      if (!StringUtil.IsNullOrEmpty(value)) {
        throw new NativeException(ErrorNotImplemented, "Not yet implemented.");
      }
    }
    public string GetSystemId() {
      if (!useXml) {
        return jsonHandler.GetSubTree();
      }
      return xmlHandler.GetNodeStartText();
    }
    public string GetErrorText() {
      if (!useXml) {
        return jsonHandler.GetText();
      }
      return xmlHandler.GetNodeName();
    }
    public void ValidateLanguage(string value) {
      if (!StringUtil.IsNullOrEmpty(value)) {
        throw new NativeException(ErrorNotImplemented, "Not yet implemented.");
      }
    }
    public ObjectList GetChildNodes() {
      if (!useXml) {
        return new ObjectList();
      }
      return xmlHandler.GetAttributeCollection();
    }
    public string GetFilter() {
      return filter;
    }
    public void SetFilter(string value) {
      filter = value;
    }
    public override void OnConnected(int statusCode, string description) {
      if (events != null) {
        events.FireConnected(statusCode, description);
      }
    }
    public override void OnStartTransfer(int direction) {
      if (events != null) {
        events.FireStartTransfer(direction);
      }
    }
    public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (events != null) {
        events.FireTransfer(direction, bytesTransferred, percentDone, text);
      }
    }
    public override void OnEndTransfer(int direction) {
      if (events != null) {
        events.FireEndTransfer(direction);
      }
    }
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (events != null) {
        events.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }
    public override void FireRedirect(string location, bool[] accept) {
      if (events != null) {
        events.FireRedirect(location, accept);
      }
    }
    public override void OnDisconnected(int statusCode, string description) {
      if (events != null) {
        events.FireDisconnected(statusCode, description);
      }
    }
    /// <summary>
    /// Headers are not forwarded while an error is pending; the same holds for cookies below.
    /// </summary>
    public override void FireHeader(string field, string value) {
      if (events != null && pendingError == null) {
        events.FireHeader(field, value);
      }
    }
    public override void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (events != null && pendingError == null) {
        events.FireSetCookie(name, value, expires, domain, path, secure);
      }
    }
    public override void OnError4(int errorCode, string description) {
      if (events != null) {
        events.FireError(errorCode, description);
      }
    }
    public override void FireStatus(string httpVersion, int statusCode, string description) {
      if (events != null) {
        events.FireStatus(httpVersion, statusCode, description);
      }
    }
    public override void OnLog(int logLevel, string message, string logType) {
      if (events != null) {
        events.FireLog(logLevel, message, logType);
      }
    }
    /// <summary>
    /// Also the target of the explicit IFileOperations.DeleteFile and
    /// IAuthenticationCommands.SendUsername members.
    /// </summary>
    public virtual void OnCharacters(string text) {
      if (events != null) {
        events.FireCharacters(text);
      }
    }
    void IFileOperations.DeleteFile(string text) { this.OnCharacters(text); }
    void IAuthenticationCommands.SendUsername(string text) { this.OnCharacters(text); }
    public virtual void MakeDirectory(string text) {
      if (events != null) {
        events.FireComment(text);
      }
    }
    public virtual void CopyFile(string namespaceUri, string element, string qName, bool isEmpty) {
      if (events != null) {
        events.FireEndElement(namespaceUri, element, qName, isEmpty);
      }
    }
    /// <summary>
    /// Sends an end-element event with only the element name and with isEmpty false.
    /// </summary>
    public virtual void SendPassword(string element) {
      if (events != null) {
        events.FireEndElement("", element, "", false);
      }
    }
    public virtual void RemoveDirectory(string prefix) {
      if (events != null) {
        events.FireEndPrefixMapping(prefix);
      }
    }
    public virtual void ListNames(string entity, string[] value) {
      if (events != null) {
        events.FireEvalEntity(entity, value);
      }
    }
    /// <summary>
    /// Also the target of IAuthenticationCommands.SendDomain and IFileOperations.ChangeDirectory.
    /// </summary>
    public virtual void OnIgnorableWhitespace(string text) {
      if (events != null) {
        events.FireIgnorableWhitespace(text);
      }
    }
    void IAuthenticationCommands.SendDomain(string text) { this.OnIgnorableWhitespace(text); }
    void IFileOperations.ChangeDirectory(string text) { this.OnIgnorableWhitespace(text); }
    public virtual void GetFileInfo(string text) {
      if (events != null) {
        events.FireMeta(text);
      }
    }
    public virtual void CheckExists(string text) {
      if (events != null) {
        events.FirePI(text);
      }
    }
    public virtual void MoveFile(string sectionId, string text) {
      if (events != null) {
        events.FireSpecialSection(sectionId, text);
      }
    }
    public virtual void AppendFile(string namespaceUri, string element, string qName, bool isEmpty) {
      if (events != null) {
        events.FireStartElement(namespaceUri, element, qName, isEmpty);
      }
    }
    public virtual void SendToken(string element) {
      if (events != null) {
        events.FireStartElement("", element, "", false);
      }
    }
    public virtual void RenameEntry(string prefix, string uri) {
      if (events != null) {
        events.FireStartPrefixMapping(prefix, uri);
      }
    }
    public void Login() {}
    public void Logout() {}
  }
  /// <summary>
  /// Only space and tab count as folding whitespace here; CR and LF do not.
  /// </summary>
  internal class HeaderParser {
    private static bool IsWhitespace(char c) {
      return c == ' ' || c == '\t';
    }
    private string source = "";
    private ObjectList headers = new ObjectList();
    internal HeaderParser() {}
    /// <summary>
    /// Parses right away, so the counts and indexes are ready when the constructor returns.
    /// </summary>
    internal HeaderParser(string text) {
      SetSource(text);
      Parse();
    }
    public void SetSource(string text) {
      source = text;
    }
    public int GetCount() {
      return headers.Count;
    }
    public string GetName(int index) {
      return ((Header2)headers[index]).GetHeaderName();
    }
    public string GetValue(int index) {
      return ((Header2)headers[index]).GetHeaderValue();
    }
    /// <summary>
    /// Replaces the stored list with the entries parsed from source.
    /// </summary>
    public void Parse() {
      ParseInto(headers, source);
    }
    /// <summary>
    /// A line that starts with whitespace continues a header, so it has no name; a line with no
    /// colon is taken as a name in full.
    /// </summary>
    internal static string GetHeaderName(string line) {
      if (line == null || line.Length == 0 || IsWhitespace(line[0])) {
        return "";
      }
      int colon = line.IndexOf(':');
      if (colon == -1) {
        colon = line.Length;
      }
      return StringUtil.Substring(line, 0, colon);
    }
    /// <summary>
    /// A continuation line is returned whole. Otherwise ": " is preferred over ":", so "Host: a"
    /// and "Host:a" both give "a"; a line with no colon gives "".
    /// </summary>
    internal static string GetHeaderValue(string line) {
      if (line == null || line.Length == 0 || IsWhitespace(line[0])) {
        return StringUtil.SubstringFrom(line, 0);
      }
      int colon = line.IndexOf(": ", StringComparison.Ordinal);
      if (colon != -1) {
        return StringUtil.SubstringFrom(line, colon + 2);
      }
      colon = line.IndexOf(':');
      if (colon == -1) {
        return "";
      }
      return StringUtil.SubstringFrom(line, colon + 1);
    }
    public static void ParseInto(ObjectList list, string text) {
      ParseHeaders(list, text, null);
    }
    /// <summary>
    /// Clears list first. Each pass gathers one logical line, splits it at the first colon outside
    /// double quotes, and trims the name and the value. A line with no colon is skipped and
    /// reported in errors[0] when errors is given.
    /// </summary>
    public static void ParseHeaders(ObjectList list, string text, string[] errors) {
      list.Clear();
      if (text == null || text.Length == 0) {
        return;
      }
      int pos = 0;
      while (pos < text.Length) {
        string line = "";
        while (pos < text.Length) {
          int lineEnd = text.IndexOf("\r\n", pos, StringComparison.Ordinal);
          if (lineEnd == -1) {
            int lineStart = pos;
            pos = text.Length;
            line += StringUtil.SubstringFrom(text, lineStart);
            break;
          }
          // A CRLF followed by space or tab is kept inside the line, so "A: 1\r\n 2\r\nB: 3"
          // yields A with value "1\r\n 2", then B with value "3".
          line += StringUtil.Substring(text, pos, lineEnd);
          pos = lineEnd + 2;
          // A CRLF at the very end of the text ends the line without looking past it.
          if (pos == text.Length) {
            break;
          }
          if (!IsWhitespace(text[pos])) {
            break;
          }
          line += "\r\n";
        }
        // Blank lines, such as a double CRLF, produce no entry.
        if (line.Length == 0) {
          continue;
        }
        int index = 0;
        bool inQuotes = false;
        for (; index < line.Length; index++) {
          char c = line[index];
          if (c == '"') {
            inQuotes = !inQuotes;
          }
          if (c == ':' && !inQuotes) {
            break;
          }
        }
        if (index >= line.Length) {
          if (errors != null) {
            errors[0] = "Invalid header line '" + line + "'.";
          }
          continue;
        }
        string name = StringUtil.Substring(line, 0, index++);
        name = name.Trim();
        while (index < line.Length && IsWhitespace(line[index])) {
          index++;
        }
        string value = StringUtil.SubstringFrom(line, index);
        value = value.Trim();
        // A line whose name trims to empty adds its value to the previous header instead of making
        // a new one.
        if (name.Length == 0) {
          ((Header2)ArrayHelpers.LastItemOrNull(list)).AppendValue(value);
        }
        else {
          list.Add(new Header2(name, value));
        }
      }
    }
    /// <summary>
    /// Each named entry becomes "Name: value\r\n", and an unnamed one becomes " value\r\n".
    /// </summary>
    public static string ToHeaderString(ObjectList list) {
      string result = "";
      for (int i = 0; i < list.Count; i++) {
        Header2 header = (Header2)list[i];
        if (header.GetHeaderName().Length > 0) {
          result = result + header.GetHeaderName() + ":";
        }
        result = result + " " + header.GetHeaderValue() + "\r\n";
      }
      return result;
    }
    public static bool ContainsName(ObjectList list, string name) {
      for (int i = 0; i < list.Count; i++) {
        if (((Header2)list[i]).IsNamed(name)) {
          return true;
        }
      }
      return false;
    }
    public static Header2 FindHeader(ObjectList list, string name) {
      if (list == null) {
        return null;
      }
      for (int i = 0; i < list.Count; i++) {
        Header2 header = (Header2)list[i];
        if (header.IsNamed(name)) {
          return header;
        }
      }
      return null;
    }
    /// <summary>
    /// Returns "" both when the header is missing and when its value is empty.
    /// </summary>
    public static string FindValue(ObjectList list, string name) {
      Header2 header = FindHeader(list, name);
      if (header != null) {
        return header.GetHeaderValue();
      }
      return "";
    }
    /// <summary>
    /// Removes each CRLF that is followed by space or tab and keeps the others: "a\r\n b\r\nc"
    /// becomes "a b\r\nc". A CRLF at the very end is dropped.
    /// </summary>
    public static string UnfoldHeader(string text) {
      string result = "";
      int pos = 0;
      while (pos < text.Length) {
        int lineEnd = text.IndexOf("\r\n", pos, StringComparison.Ordinal);
        if (lineEnd < 0) {
          result += StringUtil.SubstringFrom(text, pos);
          pos = text.Length;
        }
        else {
          result += StringUtil.Substring(text, pos, lineEnd);
          pos = lineEnd + 2;
          if (pos < text.Length && !IsWhitespace(text[pos])) {
            result += "\r\n";
          }
        }
      }
      return result;
    }
  }
  /// <summary>
  /// Both bounds are inclusive; the constructor takes the maximum before the minimum.
  /// </summary>
  internal class ValueRange {
    private int maximum;
    private int minimum;
    internal ValueRange(int max, int min) {
      maximum = max;
      minimum = min;
    }
    public bool FitsMaximum(int value) {
      return value <= maximum;
    }
    public bool FitsMinimum(int value) {
      return value >= minimum;
    }
  }
}
