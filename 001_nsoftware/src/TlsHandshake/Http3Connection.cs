/*
 * Runs HTTP/3 over a QUIC connection on behalf of an owning HttpConnection. Outgoing requests take
 * this path: BuildRequestHeaders, then AllocateRequestStreamId, then SendHeadersFrameAsync and
 * SendRequestBodyAsync, which encode through the shared QpackCodec and write frames with the QUIC
 * base class. Incoming bytes enter through WriteBlockAsync. It reads the type byte of each peer
 * unidirectional stream and buffers unparsed bytes per stream. It then hands the bytes to QPACK or
 * to ProcessFrameAsync, which reports header fields and body chunks to the owner as SetOptionAsync
 * event codes. ResetState clears the shared stream ids and tables, and OpenLocalStreams must set
 * the encoder and decoder stream ids before any QPACK instructions are written.
 */
namespace TlsHandshake {
  using Common;
  using System;
  using System.Collections;
  using System.Runtime.CompilerServices;
  using System.Text;
  using System.Threading;
  using System.Threading.Tasks;
  
  /// <summary>
  /// Internal class representing an HTTP/3 connection.
  /// </summary>
  internal class Http3Connection : QuicConnection {
    #region StreamType enum declaration
    
    /// <summary>
    /// Stream type values. The value is written as the first byte of each unidirectional stream
    /// this side opens, and WriteBlockAsync compares it with the first byte of each peer stream.
    /// </summary>
    private const int ControlStreamType = 0;
    
    private const int PushStreamType = 1;
    
    private const int EncoderStreamType = 2;
    
    private const int DecoderStreamType = 3;
    
    #endregion
    
    #region ErrorCode enum declaration
    
    /// <summary>
    /// Passed with the stream id in ReleaseRequestStreamAsync. ReadHeaderAsync does not record this
    /// code as an error.
    /// </summary>
    private const int H3NoError = 256;
    
    #endregion

    #region FrameType declaration

    /// <summary>
    /// Frame type values matched by the switch in ProcessFrameAsync. A frame of any other type is
    /// logged and then ignored.
    /// </summary>
    private const int FrameTypeData = 0;

    private const int FrameTypeHeaders = 1;

    private const int FrameTypeSettings = 4;

    private const int FrameTypePushPromise = 5;

    #endregion

    #region Log levels and notification codes

    /// <summary>
    /// Levels passed as the first argument to LogAsync.
    /// </summary>
    private const int LogLevelError = 1;

    private const int LogLevelInfo = 3;

    /// <summary>
    /// Code sent to the owner when the peer opens a unidirectional stream whose type byte is not 0
    /// to 3.
    /// </summary>
    private const int UnknownStreamCode = 202;

    /// <summary>
    /// Error code of the MailException thrown when the request body cannot be sent.
    /// </summary>
    private const int SendBodyFailedCode = 151;

    /// <summary>
    /// Format argument for StringUtil.EncodeBytes when the request body is logged.
    /// </summary>
    private const int BodyLogFormat = 8;

    /// <summary>
    /// Event codes passed to connection.SetOptionAsync. For each response the owner gets one
    /// EventHeader per field, then EventHeadersComplete, then EventBody per DATA frame, and finally
    /// EventBodyComplete.
    /// </summary>
    private const int EventHeader = 0;

    private const int EventHeadersComplete = 1;

    private const int EventBody = 2;

    private const int EventBodyComplete = 3;

    #endregion

    #region Fields

    /// <summary>
    /// Owner that receives every callback, log line and event. The constructor sets it and
    /// DetachTransport clears it.
    /// </summary>
    private HttpConnection connection;

    /// <summary>
    /// QPACK codec shared by every stream. ResetState replaces it, which discards its dynamic table
    /// state.
    /// </summary>
    private QpackCodec qpack;

    /// <summary>
    /// Read only by ResetState: when true the QUIC timeout is the owner's timeout, otherwise 0.
    /// </summary>
    private bool earlyDataEnabled;

    /// <summary>
    /// A value of -1 means the stream has not been opened. GetStreamName compares these ids to name
    /// streams in log lines.
    /// </summary>
    private long ourControlStreamId = -1L;

    private long peerControlStreamId = -1L;

    private long ourEncoderStreamId = -1L;

    private long peerEncoderStreamId = -1L;

    private long ourDecoderStreamId = -1L;

    private long peerDecoderStreamId = -1L;

    // stream id: push id
    private Hashtable pushStreams = new Hashtable();

    /// <summary>
    /// Besides its own use, a positive value is also sent as the push id of the MAX_PUSH_ID frame
    /// in OpenLocalStreams.
    /// </summary>
    private long maxHeaderListSize = System.Int32.MaxValue;

    /// <summary>
    /// 1048576 bytes (1 MiB). It is advertised in our SETTINGS frame and applied to the local
    /// codec.
    /// </summary>
    private long qpackMaxTableCapacity = 1048576L;

    /// <summary>
    /// Maximum number of blocked streams, advertised in our SETTINGS frame and applied to the local
    /// codec.
    /// </summary>
    private long qpackBlockedStreams = 10L;

    /// <summary>
    /// Taken from the peer's SETTINGS frame; it stays -1 until one arrives.
    /// </summary>
    private long peerMaxFieldSectionSize = -1L;

    // Header fields of the last received push promise
    private ObjectList pushPromiseHeaders = new ObjectList();

    // stream id: received bytes not parsed yet
    private Hashtable partialFrames = new Hashtable();

    /// <summary>
    /// Ids of the bidirectional streams opened by AllocateRequestStreamId, stored with the id as
    /// both key and value. WriteBlockAsync parses frames only on streams listed here, on push
    /// streams, or on the peer control stream.
    /// </summary>
    private Hashtable requestStreams = new Hashtable();

    /// <summary>
    /// A single value for the whole connection. Each HEADERS frame overwrites it, and -1 means the
    /// last headers had no content-length.
    /// </summary>
    private long contentLength = -1L;

    /// <summary>
    /// Passed to SetMaxStreamsBidi on every ResetState.
    /// </summary>
    private long maxStreamsBidi = 1L;
    #endregion

    #region Constructors

    /// <summary>
    /// The owner is stored before InitializeProtocol because ResetState reads it. earlyDataEnabled
    /// is still false here, so the initial timeout is 0.
    /// </summary>
    public Http3Connection(HttpConnection owner) : base(null, owner.GetTransportConfig()) {
      connection = owner;
      InitializeProtocol();
    }
    #endregion

    #region Public methods

    public long GetMaxHeaderListSize() {
      return maxHeaderListSize;
    }
    /// <summary>
    /// This value also decides whether OpenLocalStreams adds a MAX_PUSH_ID frame: one is sent only
    /// when it is above 0.
    /// </summary>
    public void SetMaxHeaderListSize(System.Int64 value) {
      maxHeaderListSize = value;
    }
    public bool IsEarlyDataEnabled() {
      return earlyDataEnabled;
    }
    /// <summary>
    /// Takes effect at the next ResetState, which runs at the start of OpenLocalStreams.
    /// </summary>
    public void SetEarlyDataEnabled(System.Boolean value) {
      earlyDataEnabled = value;
    }
    public async System.Threading.Tasks.Task InitializeAsync(bool isClient) {
      // A client opens its own streams and sends SETTINGS. Otherwise only the send loop is
      // started, and peer streams are handled as they arrive.
      if (isClient)
        await OpenLocalStreams().ConfigureAwait(false);
      else
        await AwaitPeerSettings().ConfigureAwait(false);
    }
    // Opens our control stream and QPACK streams and sends our settings.
    public async System.Threading.Tasks.Task OpenLocalStreams() {
      // Runs first so that a repeated call starts with a new codec and empty tables before new
      // stream ids are assigned.
      ResetState();
      await ConfigAsync("ConnectionTimeout=" + connection.GetConnectionTimeout()).ConfigureAwait(false);
      sessionState = connection.GetSessionState();
      // Passes the owner's remote host and port to SendCloseAsync before any stream is opened.
      await SendCloseAsync(connection.GetRemoteHost(), connection.GetRemotePort()).ConfigureAwait(false);
      ourControlStreamId = OpenUniStream();
      ObjectList frames = new ObjectList();
      SettingsFrame settings = new SettingsFrame();
      settings.SetQpackMaxTableCapacity(qpackMaxTableCapacity);
      settings.SetQpackMaxBlockedStreams(qpackBlockedStreams);
      // SETTINGS comes first on the control stream, followed by the optional MAX_PUSH_ID frame.
      frames.Add(settings);
      if (GetMaxHeaderListSize() > 0) {
        MaxPushIdFrame maxPushId = new MaxPushIdFrame();
        maxPushId.SetPushId(GetMaxHeaderListSize());
        frames.Add(maxPushId);
      }
      // A flags value of 0 makes SendFramesAsync write the varint 0 (ControlStreamType) before the
      // frames, so the peer sees a control stream.
      await SendFramesAsync(ourControlStreamId, frames, 0, false).ConfigureAwait(false);
      // Create QPACK encoder stream
      ourEncoderStreamId = OpenUniStream();
      // The encoder stream has no frames; its single type byte 2 marks it, and QPACK instructions
      // follow later in SendHeadersFrameAsync.
      await WriteStreamAsync(ourEncoderStreamId, new byte[]{EncoderStreamType}, 0, 1).ConfigureAwait(false);
      // Create QPACK decoder stream
      ourDecoderStreamId = OpenUniStream();
      await WriteStreamAsync(ourDecoderStreamId, new byte[]{DecoderStreamType}, 0, 1).ConfigureAwait(false);
      await LogAsync(LogLevelInfo, "Open Our Encoder Stream(id=" + ourEncoderStreamId + ")", "Info").ConfigureAwait(false);
      await LogAsync(LogLevelInfo, "Open Our Decoder Stream(id=" + ourDecoderStreamId + ")", "Info").ConfigureAwait(false);
      // Applies our advertised limits to the codec after the streams exist. The peer's limits are
      // applied through the false variant in ProcessFrameAsync.
      qpack.SetCapacities(true, qpackMaxTableCapacity, qpackBlockedStreams);
    }
    public async System.Threading.Tasks.Task AwaitPeerSettings() {
      await StartSendLoopAsync().ConfigureAwait(false);
    }
    /// <summary>
    /// Returns the request header fields: the pseudo-header fields followed by the other request headers.
    /// </summary>
    public async System.Threading.Tasks.Task<ObjectList> BuildRequestHeaders(string scheme, string method, string path) {
      // The list alternates name and value, and the four pseudo-header fields come before the
      // regular headers.
      ObjectList headers = new ObjectList();
      headers.Add(":method");
      headers.Add(method.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
      headers.Add(":scheme");
      headers.Add(scheme);
      headers.Add(":path");
      headers.Add(path);
      headers.Add(":authority");
      // The scheme is compared case-insensitively. For "HTTPS" with port 8443 the authority gets
      // ":8443" appended, while port 443 gets no suffix.
      int defaultPort = scheme.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("https") ? 443 : 80;
      headers.Add(connection.GetPath() + (connection.GetPort() != defaultPort ? (":" + connection.GetPort()) : ""));
      // The owner returns its request headers as one block, which is split into lines at CRLF.
      string rawHeaders = await connection.ReadBodyAsync(method, false).ConfigureAwait(false);
      foreach (string line in StringUtil.Split(rawHeaders, "\r\n")) {
        // Lines without a colon are skipped. The split is at the first colon, so "X-A: b:c" gives
        // the name "X-A" and the value "b:c".
        int i = line.IndexOf(":", System.StringComparison.Ordinal);
        if (i >= 0) {
          string name = StringUtil.Substring(line, 0, i).Trim();
          string value = StringUtil.SubstringFrom(line, i + 1).Trim();
          // Host is dropped because :authority carries the host, and Connection is dropped because
          // HTTP/3 forbids connection-specific fields.
          if (!StringUtil.EqualsIgnoreCase(name, "Host") && !StringUtil.EqualsIgnoreCase(name, "Connection")) {
            headers.Add(name);
            headers.Add(value);
          }
        }
      }
      return headers;
    }
    public long AllocateRequestStreamId() {
      long streamId = OpenBidiStream();
      // Registering the id lets WriteBlockAsync parse the response frames on this stream and lets
      // GetStreamName label it.
      NetworkHelpers.SyncSet(requestStreams, streamId, streamId);
      return streamId;
    }
    public async System.Threading.Tasks.Task SendHeadersFrameAsync(long streamId, ObjectList headers, bool endStream) {
      ByteBuffer2 fieldSection = new ByteBuffer2();
      ByteBuffer2 encoderInstructions = new ByteBuffer2();
      // A single call produces both the encoder-stream instructions and the field section that
      // goes in the HEADERS frame.
      qpack.EncodeHeaders(headers, encoderInstructions, fieldSection);
      if (encoderInstructions.GetLength() > 0)
        await WriteStreamAsync(ourEncoderStreamId, encoderInstructions.GetBytes(), 0, encoderInstructions.GetLength()).ConfigureAwait(false);
      HeadersFrame frame = new HeadersFrame();
      frame.SetEncodedFieldSection(fieldSection.GetBytes());
      await LogAsync(LogLevelInfo, "==> stream id: " + streamId + ", frame: " + frame, "Frame").ConfigureAwait(false);
      VarIntBuffer buffer = new VarIntBuffer();
      frame.WriteTo(buffer);
      // Callers pass endStream true when the request has no body, so the HEADERS frame also ends
      // the stream.
      await WriteStreamDataAsync(streamId, buffer.GetBytes(), 0, buffer.GetLength(), endStream).ConfigureAwait(false);
    }
    public async System.Threading.Tasks.Task SendRequestBodyAsync(long streamId, StreamAdapter body, bool endStream) {
      try {
        await connection.LogInfoAsync("Sending Body", "Info").ConfigureAwait(false);
        int count;
        bool finSent = false;
        // A 5 MiB (5242880-byte) read buffer. Each read becomes one DATA frame.
        byte[] buffer = new byte[1024 * 1024 * 5];
        while (0 < (count = await body.ReadAsyncRange(buffer, 0, buffer.Length).ConfigureAwait(false))) {
          // The body bytes are logged only when connection.GetTimeout() returns 3 or more.
          if (connection.GetTimeout() >= 3)
            await connection.LogDebugAsync(StringUtil.GetString(StringUtil.EncodeBytes(BodyLogFormat, buffer, 0, count, true)), "RequestBody").ConfigureAwait(false);
          DataFrame frame = new DataFrame();
          // A full read passes the buffer itself. This is possible because the next read happens
          // only after SendFrameAsync has serialized and written this frame.
          frame.SetData(count == buffer.Length ? buffer : StringUtil.CopyRange(buffer, 0, count));
          // A short read is taken as the end of the body and sends FIN. For a 7 MB body, the first
          // read of 5242880 bytes leaves finSent false, and the second read of about 1.76 MB sets
          // it true.
          finSent = count < buffer.Length;
          // Flags of -1 mean no stream-type prefix, as is right for a request stream.
          await SendFrameAsync(streamId, frame, -1, finSent).ConfigureAwait(false);
        }
        // This branch is reached when the body is empty, or when every read filled the buffer, as
        // with a body of exactly 5 MiB.
        if (!finSent) {
          // Nothing sent so far ended the stream, so an empty DATA frame ends it.
          DataFrame lastFrame = new DataFrame();
          lastFrame.SetData(new byte[0]);
          await SendFrameAsync(streamId, lastFrame, -1, true).ConfigureAwait(false);
        }
      } catch (Exception ex) {
        // Any failure, including a read failure, is rethrown as a MailException with code 151.
        throw new MailException(ex, SendBodyFailedCode, "Failed to send body: " + MailException.GetMessage(ex));
      } finally {
        // The body is closed only when the caller ends the stream, and an IOException from Close
        // is ignored.
        if (endStream) {
          try {
            body.Close();
          } catch (System.IO.IOException) {
          }
        }
        // Runs in finally, so this line is logged even when sending failed.
        await connection.LogInfoAsync("Finished sending body", "Info").ConfigureAwait(false);
      }
    }
    public async System.Threading.Tasks.Task ReleaseRequestStreamAsync(long streamId) {
      // Passes the stream id and H3NoError (256) to SendMaxStreamDataAsync. The stream is then
      // dropped from requestStreams, so any later data on it is logged as unknown and ignored.
      await SendMaxStreamDataAsync(streamId, (long)H3NoError).ConfigureAwait(false);
      requestStreams.Remove(streamId);
    }
    public override async System.Threading.Tasks.Task SetPositionAsync(long streamId) {
    }
    #endregion

    #region Protected / Private methods
    
    /// <summary>
    /// Sets keep-alive, the "h3" application protocol and a max ack delay exponent of 0, then
    /// clears the per-connection state.
    /// </summary>
    public void InitializeProtocol() {
      SetKeepAliveEnabled(true);
      SetApplicationProtocol("h3");
      SetMaxAckDelayExponent(0);
      ResetState();
    }
    public void DetachTransport() {
      // Clears the owner reference that the constructor set.
      connection = null;// forget the owning connection
    }
    // Resets the per-connection state.
    private void ResetState() {
      qpack = new QpackCodec(this);
      // The early-data setting chooses between the owner's timeout and 0.
      SetTimeout(earlyDataEnabled ? connection.GetTimeout() : 0);
      SetMaxStreamsBidi((int)maxStreamsBidi);
      // All six ids go back to -1, so GetStreamName no longer matches streams from an earlier
      // attempt.
      ourControlStreamId = -1L;
      peerControlStreamId = -1L;
      ourEncoderStreamId = -1L;
      peerEncoderStreamId = -1L;
      ourDecoderStreamId = -1L;
      peerDecoderStreamId = -1L;
      pushStreams.Clear();
      partialFrames.Clear();
      requestStreams.Clear();
      contentLength = -1L;
    }
    // Send frames on a stream, preceded by the stream type if flags is not negative
    private async System.Threading.Tasks.Task SendFramesAsync(long streamId, ObjectList frames, int flags, bool endStream) {
      // Every frame is serialized into one buffer and sent with a single write, so the peer
      // receives the optional type prefix and the frames together.
      VarIntBuffer buffer = new VarIntBuffer();
      // A non-negative flags value becomes a varint stream-type prefix; for example, 0 becomes the
      // single byte 0x00.
      if (flags >= 0)
        buffer.WriteVarInt(flags);
      StringBuilder log = new StringBuilder();
      for (int i = 0; i < frames.Count; i++) {
        Http3Frame frame = (Http3Frame)frames[i];
        frame.WriteTo(buffer);
        if (i > 0)
          log.Append("\r\n");
        log.Append("Sending (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")\r\n==> " + frame);
      }
      await WriteStreamDataAsync(streamId, buffer.GetBytes(), 0, buffer.GetLength(), endStream).ConfigureAwait(false);
      // Logged after the write, with one entry per frame joined by CRLF.
      await LogAsync(LogLevelInfo, log.ToString(), "Info").ConfigureAwait(false);
    }
    // Send a frame
    private async System.Threading.Tasks.Task SendFrameAsync(long streamId, Http3Frame frame, int flags, bool endStream) {
      // The single-frame form of SendFramesAsync; the flags value works the same way.
      VarIntBuffer buffer = new VarIntBuffer();
      if (flags >= 0)
        buffer.WriteVarInt(flags);
      frame.WriteTo(buffer);
      await WriteStreamDataAsync(streamId, buffer.GetBytes(), 0, buffer.GetLength(), endStream).ConfigureAwait(false);
      await LogAsync(LogLevelInfo, "Sending (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")", "Info").ConfigureAwait(false);
      await LogAsync(LogLevelInfo, "==> " + frame, "Frame").ConfigureAwait(false);
    }
    // Receive a frame
    private async System.Threading.Tasks.Task ProcessFrameAsync(long streamId, Http3Frame frame) {
      await LogAsync(LogLevelInfo, "Receiving (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")", "Info").ConfigureAwait(false);
      await LogAsync(LogLevelInfo, "<== " + frame, "Frame").ConfigureAwait(false);
      switch ((int)frame.GetFrameType()) {
        case FrameTypeData:
          // The owner receives the raw DATA payload. After that, the stream is checked for
          // completion.
          await connection.SetOptionAsync(EventBody, ((DataFrame)frame).GetData()).ConfigureAwait(false);
          if (IsResponseComplete(streamId))
            await connection.SetOptionAsync(EventBodyComplete, "").ConfigureAwait(false);
          break;
        case FrameTypeHeaders: {
            // Receives the response headers
            ObjectList headers = new ObjectList();
            // Any acknowledgements the decoder produces while decoding go to our decoder stream.
            VarIntBuffer decoderInstructions = new VarIntBuffer();
            await qpack.DecodeFieldSectionAsync(((HeadersFrame)frame).GetEncodedFieldSection(), headers, streamId, decoderInstructions).ConfigureAwait(false);
            if (decoderInstructions.GetLength() > 0)
              await WriteStreamChunkAsync(ourDecoderStreamId, decoderInstructions.GetBytes(), 0, decoderInstructions.GetLength(), false).ConfigureAwait(false);
            // Moves ":status" to the beginning of the list.
            MoveStatusFirst(headers);
            // This one list is cleared and refilled for each pair, so the owner receives the same
            // object every time, holding only the current name and value.
            ObjectList field = new ObjectList();
            for (int i = 0; i < headers.Count; i += 2) {
              field.Clear();
              field.Add(headers[i]);
              field.Add(headers[i + 1]);
              // Notify the caller.
              await connection.SetOptionAsync(EventHeader, field).ConfigureAwait(false);
            }
            // Runs before the completion check, which compares the owner's byte count with the new
            // content-length.
            ReadContentLength(headers);
            await connection.SetOptionAsync(EventHeadersComplete, "").ConfigureAwait(false);
            // A response with no body can be complete as soon as its headers arrive, for example
            // when the stream already carries FIN.
            if (IsResponseComplete(streamId))
              await connection.SetOptionAsync(EventBodyComplete, "").ConfigureAwait(false);
          }
          break;
        case FrameTypeSettings:
          SettingsFrame settings = (SettingsFrame)frame;
          // The peer's limits go to the codec through the false call, the counterpart of the true
          // call made in OpenLocalStreams.
          peerMaxFieldSectionSize = settings.GetMaxFieldSectionSize();
          qpack.SetCapacities(false, settings.GetQpackMaxTableCapacity(), settings.GetQpackMaxBlockedStreams());
          break;
        case FrameTypePushPromise: {
            // Only the most recent push promise is kept, and its fields are only stored here.
            pushPromiseHeaders.Clear();// clears the previously received push promise headers.
            VarIntBuffer decoderInstructions = new VarIntBuffer();
            await qpack.DecodeFieldSectionAsync(((PushPromiseFrame)frame).GetEncodedFieldSection(), pushPromiseHeaders, streamId, decoderInstructions).ConfigureAwait(false);
            if (decoderInstructions.GetLength() > 0)
              await WriteStreamChunkAsync(ourDecoderStreamId, decoderInstructions.GetBytes(), 0, decoderInstructions.GetLength(), false).ConfigureAwait(false);
          }
          break;
      }
    }
    // Gets the stream name from the stream id
    private string GetStreamName(long streamId) {
      // The first match wins. An unopened id is -1, and QUIC stream ids are never negative, so an
      // unopened entry never matches.
      if (streamId == ourControlStreamId)
        return "Our Control Stream";
      if (streamId == peerControlStreamId)
        return "Peer Control Stream";
      if (streamId == ourEncoderStreamId)
        return "Our Encoder Stream";
      if (streamId == peerEncoderStreamId)
        return "Peer Encoder Stream";
      if (streamId == ourDecoderStreamId)
        return "Our Decoder Stream";
      if (streamId == peerDecoderStreamId)
        return "Peer Decoder Stream";
      if (requestStreams.ContainsKey(streamId))
        return "Request/Response Stream";
      if (pushStreams.ContainsKey(streamId))
        return "Push Stream";
      return "Unknown stream";
    }
    // Move the ":status" pseudo header field to the beginning of the list.
    private void MoveStatusFirst(ObjectList headers) {
      // An index of 0 (already first) or -1 (absent) leaves the list unchanged. For example,
      // [content-type, text/html, :status, 200] gives index 2 and becomes [:status, 200,
      // content-type, text/html].
      int index = headers.IndexOf((object)":status");
      if (index > 0) {
        string status = (string)headers[index + 1];// save the HTTP status code.
        // Remove ":status" field from the original position
        headers.RemoveAt(index + 1);
        headers.RemoveAt(index);
        // Add ":status" (with the HTTP status code) to the beginning of the list.
        headers.InsertAt(":status", 0);
        headers.InsertAt(status, 1);
      }
    }
    // get the content-length if the content-length header field is received from the peer.
    private void ReadContentLength(ObjectList headers) {
      // Reset first so that a response without the header leaves -1. If the header appears more
      // than once, the last value wins.
      contentLength = -1;
      for (int i = 0; i < headers.Count; i += 2) {
        if (StringUtil.EqualsIgnoreCase((string)headers[i], "content-length")) {
          contentLength = StringUtil.ParseLong((string)headers[i + 1]);
        }
      }
    }
    /// <summary>
    /// Returns true if the response on the stream is complete.
    /// </summary>
    private bool IsResponseComplete(long streamId) {
      // The stream is gone, so nothing more is expected on it.
      QuicStream stream = FindStream(streamId);
      // Checks run in order: a missing stream, then buffered bytes, then FIN, then content-length.
      // With a content-length of 1000 and 1000 bytes counted by the owner, the result is true. A
      // content-length of 0 fails the check above 0, so only FIN or a missing stream completes
      // that response.
      if (stream == null)
        return true;
      VarIntBuffer partial = (VarIntBuffer)NetworkHelpers.SyncGet(partialFrames, streamId);
      // If a partial frame is buffered, receiving is not finished yet.
      if (partial != null && partial.GetLength() > 0)
        return false;
      if (stream.IsFinalFrame())
        return true;
      // The whole body announced by content-length has been received.
      if (contentLength > 0 && connection.GetTotalBytes() >= contentLength)
        return true;
      return false;
    }
    #endregion
    
    #region Callback methods
    public async System.Threading.Tasks.Task LogAsync(int level, string message, string category) {
      // Every log line goes to the owner's ExchangeAsync with this connection's cancellation
      // token.
      await connection.ExchangeAsync(level, message, category, GetCancellationToken()).ConfigureAwait(false);
    }
    // Called when data is received on a QUIC stream.
    public override async System.Threading.Tasks.Task WriteBlockAsync(long streamId, byte[] data, int offset, int count) {
      try {
        // A missing entry means this is the first data on the stream, which is when a
        // unidirectional stream's type byte must be read.
        VarIntBuffer buffer = (VarIntBuffer)NetworkHelpers.SyncGet(partialFrames, streamId);
        if (buffer == null) {
          // Only streams for which FindStream reports type 3 have their first byte read as a
          // stream type. A request stream goes straight to a new buffer.
          if (FindStream(streamId).GetStreamType() == 3) {
            // The first byte of a unidirectional stream is its stream type
            byte streamType = data[0];
            if (streamType == ControlStreamType) {
              await LogAsync(LogLevelInfo, "Peer Control Stream opened(id=" + streamId + ")", "Info").ConfigureAwait(false);
              peerControlStreamId = streamId;
            } else if (streamType == PushStreamType) {
              // Read the push ID
              VarIntBuffer pushIdBuffer = new VarIntBuffer(StringUtil.CopyRange(data, 1, data.Length - 1));
              long pushId = pushIdBuffer.ReadVarInt();
              NetworkHelpers.SyncSet(pushStreams, streamId, pushId);
              await LogAsync(LogLevelInfo, "Peer Push Stream opened(id=" + streamId + ", push id=" + pushId + ")", "Info").ConfigureAwait(false);
              offset += pushIdBuffer.GetPosition();
              count -= pushIdBuffer.GetPosition();
            } else if (streamType == EncoderStreamType) {
              await LogAsync(LogLevelInfo, "Peer Encoder Stream opened(id=" + streamId + ")", "Info").ConfigureAwait(false);
              peerEncoderStreamId = streamId;
            } else if (streamType == DecoderStreamType) {
              await LogAsync(LogLevelInfo, "Peer Decoder Stream opened(id=" + streamId + ")", "Info").ConfigureAwait(false);
              peerDecoderStreamId = streamId;
            } else {
              // Ignore other stream types from the peer.
              await connection.SendHeaderAsync(UnknownStreamCode, "Unknown Server Initiated Unidirectional Stream: " + streamId + ", ignore the data: " + StringUtil.ToHex(data), GetCancellationToken()).ConfigureAwait(false);
              NetworkHelpers.SyncSet(partialFrames, streamId, new VarIntBuffer());
              return;
            }
            // Consume the stream type byte
            offset++;
            count--;
          }
          // Stored so that bytes from later chunks go after whatever this call leaves unparsed.
          buffer = new VarIntBuffer();
          NetworkHelpers.SyncSet(partialFrames, streamId, buffer);
        }
        buffer.SetPosition(buffer.GetLength());
        buffer.Append(data, offset, count);
        // Returns early when nothing is left, for example when the chunk held only the stream type
        // byte.
        if (buffer.GetLength() == 0)
          return;
        buffer.Compact();
        if (streamId == peerEncoderStreamId) {
          VarIntBuffer decoderInstructions = new VarIntBuffer();
          // Encoder instructions from the peer update the codec, and any acknowledgements it
          // produces go out on our decoder stream.
          await qpack.ProcessEncoderInstructionsAsync(buffer, decoderInstructions).ConfigureAwait(false);
          if (decoderInstructions.GetLength() > 0)
            await WriteStreamChunkAsync(ourDecoderStreamId, decoderInstructions.GetBytes(), 0, decoderInstructions.GetLength(), false).ConfigureAwait(false);
        } else if (streamId == peerDecoderStreamId) {
          qpack.ProcessDecoderStream(buffer);
        } else if (streamId == peerControlStreamId || pushStreams.ContainsKey(streamId) || requestStreams.ContainsKey(streamId)) {
          // Parses as many whole frames as the buffer holds. ReadFrame returns null on an
          // incomplete frame, whose bytes stay buffered until the next call.
          while (buffer.GetRemaining() > 0) {
            // Try to interpret bytes received on a request/control/push stream.
            Http3Frame frame = Http3Frame.ReadFrame(buffer);
            if (frame == null)
              break;
            await ProcessFrameAsync(streamId, frame).ConfigureAwait(false);
          }
        } else {
          await LogAsync(LogLevelInfo, "Unknown stream(id=" + streamId + "), ignore the data", "Info").ConfigureAwait(false);
        }
      } catch (Exception ex) {
        // Errors are logged and stored as the owner's last error, and they are not rethrown to the
        // caller.
        await LogAsync(LogLevelError, "Error: " + MailException.GetMessage(ex), "Info").ConfigureAwait(false);
        connection.SetLastError(ex);
      }
    }
    #endregion

    #region QuicConnection Implementation
    public override async System.Threading.Tasks.Task FlushRequestAsync(long streamId) {
      // The name is looked up before the tables change, so the log line still shows which kind of
      // stream closed.
      await LogAsync(LogLevelInfo, GetStreamName(streamId) + " is close(id=" + streamId + ")", "Info").ConfigureAwait(false);
      // Forget the closed stream
      if (requestStreams.ContainsKey(streamId))
        requestStreams.Remove(streamId);
      if (partialFrames.ContainsKey(streamId))
        partialFrames.Remove(streamId);
      if (pushStreams.ContainsKey(streamId))
        pushStreams.Remove(streamId);
    }
    #endregion

    #region TransportCallback Implementation
    public override async System.Threading.Tasks.Task DeleteAsync(string message) {
      await connection.SendHeadersAsync(message).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task PutObjectAsync(byte[] data, string name, string value, string extra, bool[] flags) {
      await connection.SubmitFormDataAsync(data, name, value, extra, flags).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task OpenAsync(int code, string reason) {
      await connection.ReportStatusAsync(code, reason).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task WriteHeaderAsync(string name, int code, string detail) {
      await connection.SendRequestAsync(name, code, detail, "", GetCancellationToken()).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task ReadHeaderAsync(int code, string message) {
      // Only a positive code other than H3NoError is stored as an error, but every code is still
      // passed to the owner.
      if (code > 0 && code != H3NoError)
        connection.SetLastError(new MailException(code, message));
      await connection.SendResponseAsync(code, message).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task SendPageAsync(int code, string message, System.Threading.CancellationToken token) {
      await connection.SendHeaderAsync(code, message, token).ConfigureAwait(false);
    }
    public override void ForwardError(int code, string message) {
      connection.RaiseError(code, message);
    }
    public override async System.Threading.Tasks.Task SendTextAsync(int code, string text, string detail) {
      // Messages are prefixed with "[QUIC]" so that the owner's log can tell them apart from
      // HTTP/3 lines.
      await connection.ExchangeAsync(code, "[QUIC]" + text, detail, GetCancellationToken()).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task SeekAsync(long streamId) {
    }
    #endregion    
  }
}
