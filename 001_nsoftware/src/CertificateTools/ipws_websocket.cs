/*
 * Implements a WebSocket client on top of HttpClient2: SetConnected(true) sends an HTTP upgrade
 * request whose headers come from OnBuildHeaders, checks the reply in ValidateHandshake, and then
 * changes state so that ReceiveData parses incoming bytes as WebSocket frames instead of HTTP.
 * Outgoing data goes through SendBytes, SendText and SendStream. These build WebSocketFrame
 * objects, compressed by DeflateCodec when permessage-deflate was negotiated, and write them
 * through SendFrame or, when Timeout is 0, through a send queue drained by FlushSendQueue and
 * NotifyReadyToSend. Events are forwarded to the owner when it is an IWebSocketEventListener.
 * LineBuffer splits received data into lines when message buffering is on, and
 * CompressionOutputStream collects deflate output.
 */
namespace CertificateTools {
using System;
using Asn1Support;

/// <summary>
/// WebSocket client layered on the HTTP client, which performs the upgrade request and owns the
/// socket. The state field drives the behaviour: 0 while the handshake runs, 1 once frames may
/// flow, 2 while a close handshake is in progress, and 3 when idle or closed.
/// </summary>
internal class WebSocketClient : HttpClient2 {
    private const    int            DefaultDisconnectTimeout = 60;
    /// <summary>
    /// The numbers 0 and 1 have names, but the code writes states 2 and 3 as plain literals
    /// throughout.
    /// </summary>
    private const    int            StateConnecting          = 0;
    private const    int            StateConnected           = 1;
    private const    int            NormalCloseCode          = 1000;
    /// <summary>
    /// Stays null unless the owner passed to the constructor implements the interface; every Fire
    /// call checks for null first.
    /// </summary>
    private          IWebSocketEventListener listener;
    /// <summary>
    /// Selects the opcode in SendBytes: 0 lets VerifyAcceptKey choose text or binary, 1 is text, 2
    /// is binary, and any other value is used as the opcode as it stands.
    /// </summary>
    private          int            frameType;
    /// <summary>
    /// Set while SendFrame writes a frame and its sub-frames, so that a second SendFrame polls
    /// until the first one finishes instead of interleaving bytes.
    /// </summary>
    private          bool           sending;
    private          ByteStream     payloadSink;
    /// <summary>
    /// When true, ReceiveData holds back partial frames and handles a data frame only once it is
    /// complete (the BufferMessage property).
    /// </summary>
    private          bool           bufferMessage;
    /// <summary>
    /// Payload bytes of the most recent send call that have gone out; GetPendingBytes returns this
    /// value.
    /// </summary>
    private          int            bytesSent;
    /// <summary>
    /// Guards FlushSendQueue against re-entry, because the Poll calls it makes can run event code
    /// that sends again.
    /// </summary>
    private          bool           flushing;
    /// <summary>
    /// MessageLength property: when it is above 0, non-blocking SendBytes calls are split into
    /// fragments of one logical message of this many bytes. messageOffset records how far into that
    /// message the sends have reached.
    /// </summary>
    private          int            messageLength;
    private          int            messageOffset;
    /// <summary>
    /// Makes NotifyReadyToSend fire the ReadyToSend event once. It is set on connect and whenever a
    /// queued send could not finish.
    /// </summary>
    private          bool           readyToSendPending;
    protected internal int state           = 3;
    public           bool           useKeepAlive;
    private          string         origin               = "";
    private          string         subprotocol          = "";
    private          int            maxFrameSize         = 131072;
    /// <summary>
    /// Any value other than 0 makes OnBuildHeaders offer permessage-deflate. The level value itself
    /// is not read anywhere here.
    /// </summary>
    private          int            deflateLevel;
    /// <summary>
    /// Set only by ValidateHandshake, when the server accepted permessage-deflate; it controls
    /// compression on send and inflation of RSV1 frames.
    /// </summary>
    private          bool           deflateEnabled;
    /// <summary>
    /// Parser state for the frame being received. It keeps partial frames and fragments across
    /// ReceiveData calls.
    /// </summary>
    private          WebSocketFrame currentFrame         = new WebSocketFrame();
    private          Inflater       inflater;
    private          DeflateCodec   compressor;
    /// <summary>
    /// Collects compressed fragments of a message until the final one arrives, because inflation
    /// runs on the whole message.
    /// </summary>
    private          ByteBuffer2    compressedFragments;
    /// <summary>
    /// Holds bytes received but not yet parsed into frames, including any that arrive while the
    /// handshake is still being handled.
    /// </summary>
    private          ByteBuffer2    receiveBuffer        = new ByteBuffer2();
    /// <summary>
    /// Payload of the most recent pong frame. PingAndWait compares it to the payload it sent.
    /// </summary>
    private          byte[]         lastPong             = ByteConstants.Empty;
    private          int            closeCode            = 1000;
    private          string         closeReason          = WebSocketFrame.GetCloseReason(1000);
    /// <summary>
    /// -1 means no DisconnectStatusCode was set. In that case Disconnect sends 1000.
    /// </summary>
    private          int            disconnectStatusCode = -1;
    private          string         disconnectStatusDescription = "";
    private          string         handshakeKey         = "";
    private          int            disconnectTimeout    = DefaultDisconnectTimeout;
    /// <summary>
    /// Outgoing frame bytes that could not be written in non-blocking mode. They are written before
    /// any new frame.
    /// </summary>
    private          TextBuffer     sendQueue            = new TextBuffer();
    /// <summary>
    /// When true, the compressor is dropped after each message so that no deflate history carries
    /// into the next one. serverNoContextTakeover does the same for the inflater.
    /// </summary>
    private          bool           clientNoContextTakeover = true;
    private          bool           serverNoContextTakeover = true;
    private          LineBuffer     lineBuffer           = new LineBuffer();
    /// <summary>
    /// The owner doubles as the event listener when it implements IWebSocketEventListener.
    /// </summary>
    public WebSocketClient(object owner, object context) : base(owner, context) {
        if (owner is IWebSocketEventListener) {
            listener = (IWebSocketEventListener) owner;
        }
        InitializeState();
    }
    /// <summary>
    /// Returns the connection settings to defaults and resets the HTTP base to use the WS and WSS
    /// schemes with keep-alive. Deflate settings, frameType and the send queue are left as they
    /// are.
    /// </summary>
    private void InitializeState() {
        state = 3;
        frameType = 0;
        origin = "";
        subprotocol = "";
        maxFrameSize = 131072;
        currentFrame.Reset();
        receiveBuffer.Clear();
        sending = false;
        closeCode = NormalCloseCode;
        closeReason = WebSocketFrame.GetCloseReason(NormalCloseCode);
        disconnectStatusCode = -1;
        disconnectStatusDescription = "";
        handshakeKey = "";
        payloadSink = null;
        bufferMessage = false;
        bytesSent = 0;
        disconnectTimeout = DefaultDisconnectTimeout;
        messageLength = 0;
        messageOffset = 0;
        SetFollowRedirects(1);
        defaultScheme = "WS";
        httpScheme = "WS";
        httpsScheme = "WSS";
        SetKeepAlive(true);
    }
    /// <summary>
    /// While the handshake runs (state 0), the HTTP transport decides whether the connection is
    /// open. After that, the connection also has to be in state 1, so a closing connection (state
    /// 2) reports false.
    /// </summary>
    public override bool IsOpen() {
        if (state == StateConnecting) {
            return base.IsOpen();
        }
        return base.IsOpen() && state == StateConnected;
    }
    /// <summary>
    /// Moves an idle client (state 3) to state 0 when the base transport reports it has opened, so
    /// that ReceiveData treats the bytes that follow as handshake data.
    /// </summary>
    internal override void HandleTransportClosed(bool opened, bool remote) {
        if (opened && state == 3) {
            state = StateConnecting;
        }
        base.HandleTransportClosed(opened, remote);
    }
    /// <summary>
    /// With connect true, performs the upgrade request and blocks until the reply is checked. With
    /// false, runs the close handshake and always ends in state 3.
    /// </summary>
    public override void SetConnected(bool connect) {
        if (connect) {
            if (state == StateConnected) {
                throw new NativeException(104, "Already connected. If you want to reconnect, close the current connection first.");
            }
            bytesSent = 0;
            state = StateConnecting;
            readyToSendPending = true;
            SetFollowRedirects(1);
            // Sends the HTTP upgrade request and reads the response; the status line is parsed
            // from it next.
            ExecuteMethod(1);
            int statusCode = ParseInt(ParseStatusCode(GetStatusLine()));
            string description = ParseStatusDescription(GetStatusLine());
            // 101 is the only status that means the server switched protocols. Any other status
            // leaves the client idle and reports the code in a connection status event.
            if (statusCode == 101) {
                if (!ValidateHandshake()) {
                    statusCode = 1002;
                    description = WebSocketFrame.GetCloseReason(1002);
                    OnError(4003, "Invalid handshake packet.");
                    OnConnectionStatus("Websocket connection broken.", statusCode, description, "");
                    // A reply that fails validation still gets a close frame with code 1002. State
                    // 2 then waits for the server's close reply.
                    SendFrame(WebSocketFrame.CreateCloseFrame(13, statusCode, description, true));
                    state = 2;
                    return;
                }
                // The body-read mode is switched off before the state becomes 1, so that
                // ReceiveData no longer feeds the HTTP parser.
                SetReadMode(false, GetReadLength());
                OnConnectionStatus("Websocket connection complete.", 0, "OK", "");
                OnHandshakeComplete(0, "OK");
                state = StateConnected;
                // Passing an empty array makes ReceiveData parse any frame bytes that were
                // buffered in receiveBuffer during the handshake.
                ReceiveData(ByteConstants.Empty, false);
                SetAcceptData(true);
                NotifyReadyToSend();
                return;
            }
            state = 3;
            OnConnectionStatus("Websocket connection broken.", statusCode, description, "");
            return;
        }
        // Disconnecting while idle or already closing does nothing.
        if (state == 3 || state == 2) {
            return;
        }
        try {
            // A connection still in the handshake is polled until it either connects or fails, so
            // that the close frame goes out only on an upgraded connection.
            while (state == StateConnecting) {
                Poll();
            }
            if (state == StateConnected) {
                state = 2;
                // The DisconnectStatusCode and DisconnectStatusDescription properties apply to
                // this close only; they are reset so the next close falls back to 1000 and its
                // standard reason.
                closeCode = disconnectStatusCode > -1 ? disconnectStatusCode : NormalCloseCode;
                closeReason = IsNullOrEmpty(disconnectStatusDescription) ? WebSocketFrame.GetCloseReason(closeCode) : disconnectStatusDescription;
                disconnectStatusCode = -1;
                disconnectStatusDescription = "";
                try {
                    SendFrame(WebSocketFrame.CreateCloseFrame(13, closeCode, closeReason, true));
                } catch (NativeException ex) {
                    throw new NativeException(4002, ex.GetMessageText());
                }
            }
            int savedTimeout = GetTimeout();
            // The disconnect timeout applies only when the ordinary Timeout is 0. For example,
            // with Timeout 0 and DisconnectTimeout 60, the wait for the server's close reply is
            // bounded by 60 and Timeout goes back to 0 afterwards.
            bool useDisconnectTimeout = savedTimeout == 0 && disconnectTimeout > 0;
            if (useDisconnectTimeout) {
                SetTimeout(disconnectTimeout);
                StartTimer();
            }
            try {
                // Polls until the server's close frame arrives (ReceiveData then sets state 3) or
                // the transport closes; CheckTimeout ends the loop with an exception.
                while (base.IsOpen() && state == 2) {
                    Poll();
                    CheckTimeout();
                }
                return;
            }
            finally {
                if (useDisconnectTimeout) {
                    SetTimeout(savedTimeout);
                }
            }
        }
        finally {
            // Whatever happens while closing, the client ends up idle.
            state = 3;
        }
    }
    public int GetFrameType() {
        return frameType;
    }
    public void SetFrameType(int value) {
        frameType = value;
    }
    public int GetDeflateLevel() {
        return deflateLevel;
    }
    public void SetDeflateLevel(int value) {
        deflateLevel = value;
    }
    /// <summary>
    /// Sends a binary or text message. With a Timeout above 0 it sends one frame and blocks. With a
    /// Timeout of 0 it writes through the send queue, cutting the data into chunks of at most
    /// maxFrameSize bytes, and may stop with code 135 when the socket cannot take more data.
    /// </summary>
    public override void SendBytes(byte[] data, int offset, int length) {
        // Null or empty data is ignored without checking the connection state.
        if (data == null || data.Length == 0) {
            return;
        }
        if (state != StateConnected) {
            throw new NativeException(NotConnectedError, "Action impossible while not connected.");
        }
        lock (syncRoot) {
            int opcode = 2;
            switch(frameType){
                case 0:
                if (WebSocketFrame.VerifyAcceptKey(data, offset, length)) {
                    opcode = 1;
                }
                else {
                    opcode = 2;
                }
                break;
                case 1:
                opcode = 1;
                break;
                case 2:
                opcode = 2;
                break;
                default:
                opcode = frameType;
                break;
            }
            // bytesSent is cleared so that GetPendingBytes counts only this call.
            bytesSent = 0;
            if (GetTimeout() > 0) {
                if (deflateEnabled) {
                    if (compressor == null) {
                        compressor = new DeflateCodec();
                    }
                    // Each call is compressed as a whole message. The trailing empty deflate block
                    // is then removed by FixDeflateTail, and RSV1 on the frame tells the peer that
                    // the payload is compressed.
                    data = compressor.Compress(data, offset, length, false);
                    data = DeflateCodec.FixDeflateTail(data);
                    if (clientNoContextTakeover) {
                        compressor = null;
                    }
                    offset = 0;
                    length = data.Length;
                }
                // maxFrameSize is passed to the frame; SendFrame then writes the frame's bytes and
                // every sub-frame it reports.
                WebSocketFrame frame = new WebSocketFrame(13, opcode, true, data, offset, length, maxFrameSize);
                frame.SetRsv1(deflateEnabled);
                SendFrame(frame);
                bytesSent = length;
            }
            else {
                // Anything still queued from an earlier call is written first, so frames leave in
                // order.
                FlushSendQueue(null, 0, 0);
                // Each chunk becomes one frame. When MessageLength is set, a chunk also stops at
                // the end of the current message.
                do {
                    int chunk = Math.Min(length, maxFrameSize);
                    if (messageLength > 0) {
                        int remaining = messageLength - messageOffset;
                        if (remaining < chunk) {
                            chunk = remaining;
                        }
                    }
                    WebSocketFrame chunkFrame = null;
                    if (deflateEnabled) {
                        if (compressor == null) {
                            compressor = new DeflateCodec();
                        }
                        byte[] compressed = compressor.Compress(data, bytesSent + offset, chunk, false);
                        compressed = DeflateCodec.FixDeflateTail(compressed);
                        if (clientNoContextTakeover) {
                            compressor = null;
                        }
                        // A chunk that continues a message already started (messageOffset above 0)
                        // gets opcode 0, which marks a continuation frame.
                        chunkFrame = new WebSocketFrame(13, messageOffset > 0 ? 0 : opcode, true, compressed, 0, compressed.Length, -1);
                        chunkFrame.SetRsv1(true);
                    }
                    else {
                        chunkFrame = new WebSocketFrame(13, messageOffset > 0 ? 0 : opcode, true, data, bytesSent + offset, chunk, -1);
                    }
                    bytesSent += chunk;
                    length -= chunk;
                    // Example: with MessageLength 10, sending 6 bytes gives a non-final frame and
                    // messageOffset 6. A following 4-byte send gets opcode 0 and brings
                    // messageOffset to 10; the modulo sets it back to 0 and the frame is marked
                    // final.
                    if (messageLength > 0) {
                        chunkFrame.SetFinal(false);
                        messageOffset += chunk;
                        if (messageOffset >= messageLength) {
                            messageOffset %= messageLength;
                            chunkFrame.SetFinal(true);
                        }
                    }
                    byte[] frameBytes = chunkFrame.ToBytes();
                    FlushSendQueue(frameBytes, 0, frameBytes.Length);
                }
                while (length > 0);
                // If all the chunks were written, this fires ReadyToSend when one is pending.
                NotifyReadyToSend();
            }
        }
    }
    public string GetOrigin() {
        return origin;
    }
    public void SetOrigin(string value) {
        origin = value;
    }
    /// <summary>
    /// Switching the mode delivers whatever LineBuffer already holds: with the delimiter removed,
    /// ReadLine returns the whole rest of the buffer.
    /// </summary>
    public void SetBufferMessages(bool value) {
        if (value != IsBufferingMessages()) {
            lineBuffer.SetDelimiter(value);
            DeliverBufferedLines();
        }
    }
    public bool IsBufferingMessages() {
        return lineBuffer.HasDelimiter();
    }
    public string GetSubprotocol() {
        return subprotocol;
    }
    public void SetSubprotocol(string value) {
        subprotocol = value;
    }
    /// <summary>
    /// Returns the count for the last send call, not the base transport's pending bytes.
    /// </summary>
    public override int GetPendingBytes() {
        return bytesSent;
    }
    public void SetBuffering(bool value) {
        SetBufferMessages(value);
    }
    public override void OpenDefault() {
        ConnectTo(GetUrl());
    }
    public void ConnectTo(string url) {
        LogMessage("Connecting to: " + url, LogCategory);
        SetUrl(url);
        SetConnected(true);
    }
    public override void Disconnect() {
        SetConnected(false);
    }
    /// <summary>
    /// Sends the text as one UTF-8 text frame (opcode 1), compressed when deflate was negotiated.
    /// bytesSent ends up as the uncompressed length.
    /// </summary>
    public override void SendText(string text) {
        if (IsNullOrEmpty(text)) {
            return;
        }
        if (state != StateConnected) {
            throw new NativeException(NotConnectedError, "Action impossible while not connected.");
        }
        bytesSent = 0;
        byte[] data = StringUtil.Utf8Encode(text);
        int length = data.Length;
        if (deflateEnabled) {
            if (compressor == null) {
                compressor = new DeflateCodec();
            }
            data = compressor.Compress(data, 0, data.Length, false);
            data = DeflateCodec.FixDeflateTail(data);
            if (clientNoContextTakeover) {
                compressor = null;
            }
        }
        WebSocketFrame frame = new WebSocketFrame(13, 1, true, data, 0, data.Length, maxFrameSize);
        frame.SetRsv1(deflateEnabled);
        SendFrame(frame);
        bytesSent = length;
    }
    public override void SendData(byte[] data) {
        SendBytes(data, 0, data.Length);
    }
    public override void SetPayloadSink(ByteStream sink) {
        payloadSink = sink;
    }
    public void PingAndWait() {
        if (state != StateConnected) {
            throw new NativeException(NotConnectedError, "Action impossible while not connected.");
        }
        // A random payload lets the matching pong be told apart from earlier ones, which is also
        // why lastPong is cleared first. The wait ends only on a matching pong, or with an
        // exception when the connection drops or the timeout passes.
        byte[] payload = CryptoFacade.GetRandomBytes(4);
        // ByteBuffer2.AreEqual compares by content; an empty array cannot match the 4-byte
        // payload.
        lastPong = ByteConstants.Empty;
        // Opcode 9 is a ping frame. ReceiveData stores the payload of the pong frame (opcode 10)
        // in lastPong.
        SendFrame(new WebSocketFrame(13, 9, true, payload, 0, 4, -1));
        StartTimer();
        while (true) {
            if (ByteBuffer2.AreEqual(lastPong, payload)) {
                break;
            }
            if (!IsOpen()) {
                throw new NativeException(NotConnectedError, "The connection is disconnected.");
            }
            Poll();
            CheckTimeout();
        }
    }
    public override void Reset() {
        base.Reset();
        InitializeState();
    }
    /// <summary>
    /// Handles the WebSocket-specific configuration properties and passes all others to the base
    /// class. Setting a property returns an empty string; StatusLine, TransferredData and URL can
    /// only be read here.
    /// </summary>
    protected internal override string HandleProperty(PropertyRequest request) {
        if (request.IsNamed("StatusLine")) {
            if (request.IsGet()) {
                return GetStatusLine();
            }
        }
        else if (request.IsNamed("TransferredData")) {
            if (request.IsGet()) {
                return StringUtil.BytesToString(GetResponseBody());
            }
        }
        else if (request.IsNamed("MaxFrameSize")) {
            if (request.IsGet()) {
                return maxFrameSize.ToString() ?? "";
            }
            maxFrameSize = request.GetInt();
        }
        else if (request.IsNamed("DisconnectStatusCode")) {
            if (request.IsGet()) {
                return disconnectStatusCode.ToString() ?? "";
            }
            disconnectStatusCode = request.GetInt();
        }
        else if (request.IsNamed("DisconnectStatusDescription")) {
            if (request.IsGet()) {
                return disconnectStatusDescription;
            }
            disconnectStatusDescription = request.GetString();
        }
        else if (request.IsNamed("BufferMessage")) {
            if (request.IsGet()) {
                return bufferMessage.ToString() ?? "";
            }
            bufferMessage = request.GetBool();
        }
        else if (request.IsNamed("URL")) {
            if (request.IsGet()) {
                return GetUrl() ?? "";
            }
        }
        else if (request.IsNamed("DisconnectTimeout")) {
            if (request.IsGet()) {
                return disconnectTimeout.ToString() ?? "";
            }
            disconnectTimeout = request.GetInt();
        }
        else if (request.IsNamed("MessageLength")) {
            if (request.IsGet()) {
                return messageLength.ToString() ?? "";
            }
            // A new MessageLength starts a fresh message, so the position inside the old one is
            // dropped.
            messageLength = request.GetInt();
            messageOffset = 0;
        }
        else if (request.IsNamed("MaxLineLength")) {
            if (request.IsGet()) {
                return lineBuffer.maxLineLength.ToString() ?? "";
            }
            lineBuffer.maxLineLength = request.GetInt();
        }
        else if (request.IsNamed("AcceptData")) {
            if (request.IsGet()) {
                return GetAcceptData().ToString() ?? "";
            }
            SetAcceptData(request.GetBool());
        }
        else {
            return base.HandleProperty(request);
        }
        return "";
    }
    protected internal override void ResetRedirect() {
        base.ResetRedirect();
    }
    /// <summary>
    /// Adds the upgrade headers to the handshake request. A new random 16-byte key is generated for
    /// every request and kept in handshakeKey, because ValidateHandshake derives the expected
    /// accept value from it.
    /// </summary>
    protected internal override void OnBuildHeaders(Asn1Support.TextBuffer headers) {
        headers.AppendString("Upgrade: websocket").AppendString(CrLf);
        if (useKeepAlive) {
           headers.AppendString("Connection: Upgrade,Keep-Alive").AppendString(CrLf);
        }
        else {
           headers.AppendString("Connection: Upgrade").AppendString(CrLf);
        }
        handshakeKey = StringUtil.BytesToString(StringUtil.Base64Encode(CryptoFacade.GetRandomBytes(16)));
        headers.AppendString("Sec-WebSocket-Key: " + handshakeKey).AppendString(CrLf);
        headers.AppendString("Sec-WebSocket-Version: " + System.Convert.ToString(13)).AppendString(CrLf);
        if (!IsNullOrEmpty(subprotocol)) {
           headers.AppendString("Sec-WebSocket-Protocol: " + subprotocol).AppendString(CrLf);
        }
        // An empty Origin is sent as the literal string null, not omitted.
        headers.AppendString("Origin: " + (IsNullOrEmpty(origin) ? "null" : origin)).AppendString(CrLf);
        // Offering deflate always asks for no context takeover in both directions, so the flags
        // are reset to true here; ValidateHandshake then sets serverNoContextTakeover from the
        // server's reply.
        if (deflateLevel != 0) {
           clientNoContextTakeover = true;
           serverNoContextTakeover = true;
           headers.AppendString("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").AppendString(CrLf);
        }
    }
    /// <summary>
    /// Entry point for received bytes. Before the upgrade they go to the HTTP parser or wait in
    /// receiveBuffer. In states 1 and 2 they are parsed frame by frame in a loop, and control
    /// frames, close handling and data delivery happen here. Errors are reported through
    /// ReportError, not thrown.
    /// </summary>
    public override void ReceiveData(byte[] data, bool endOfData) {
        try {
            switch (state) {
                case StateConnecting:
                    // When responseState is 3 during the handshake, bytes are kept in
                    // receiveBuffer rather than given to the HTTP parser. SetConnected later
                    // parses them as frames through its ReceiveData call with an empty array.
                    if (responseState == 3) {
                        receiveBuffer.Append(data);
                        if (!endOfData) {
                            break;
                        }
                        receiveBuffer.Append(ByteConstants.LineTerminator);
                        break;
                    }
                    base.ReceiveData(data, endOfData);
                    break;
                case StateConnected:
                case 2:
                    receiveBuffer.Append(data);
                    int consumed;
                    do {
                        // Parse starts from the start of the unparsed bytes. The bytes it consumed
                        // are removed so that the next pass starts at the next frame. The loop
                        // stops when a pass consumes nothing or the buffer is empty.
                        consumed = currentFrame.Parse(receiveBuffer.ToArray(), 0);
                        receiveBuffer.Remove(0, consumed);
                        if (currentFrame.IsComplete() || currentFrame.HasPendingData()) {
                            // With BufferMessage on, a partial frame is skipped until it is
                            // complete. Otherwise partial data frames are delivered as they
                            // arrive, without the end-of-message flag.
                            if (currentFrame.IsComplete() || !bufferMessage) {
                                byte[] pingData, payload;
                                switch (currentFrame.GetOpcode()) {
                                    case 10:
                                        lastPong = currentFrame.GetFullPayload();
                                        OnPingReceived(lastPong, true);
                                        break;
                                    case 9:
                                        pingData = currentFrame.GetFullPayload();
                                        OnPingReceived(pingData, false);
                                        // A ping is answered with a pong (opcode 10) that carries
                                        // the same payload.
                                        SendFrame(new WebSocketFrame(13, 10, true, pingData, 0, pingData.Length, -1));
                                        break;
                                    case 8:
                                        // If this side already sent a close (state 2), the
                                        // server's close frame finishes the handshake, and the
                                        // code and reason reported are the ones this side sent.
                                        if (state == 2) {
                                            OnClosedEvent(closeCode, closeReason);
                                            state = 3;
                                            HandleTransportClosed(false, false);
                                        }
                                        else {
                                            state = 2;
                                            closeCode = NormalCloseCode;
                                            closeReason = WebSocketFrame.GetCloseReason(closeCode);
                                            byte[] closePayload = currentFrame.GetFullPayload();
                                            if (closePayload != null && closePayload.Length >= 2) {
                                                // The first two payload bytes hold the close code in
                                                // big-endian order, so the bytes 0x03 0xE8 give
                                                // 1000; the rest is the UTF-8 reason. Without a
                                                // reason, or without a payload, the standard reason
                                                // for the code is used.
                                                closeCode = (int) WebSocketFrame.ReadBigEndian(closePayload, 0, 2);
                                                closeReason = closePayload.Length > 2 ? StringUtil.Utf8Decode(closePayload, 2, closePayload.Length - 2) : "";
                                                if (IsNullOrEmpty(closeReason)) {
                                                    closeReason = WebSocketFrame.GetCloseReason(closeCode);
                                                }
                                            }
                                            try {
                                                try {
                                                    // The close reply always uses code 1000. A failure
                                                    // to send it is ignored so that the closed event and
                                                    // the move to state 3 still happen.
                                                    SendFrame(WebSocketFrame.CreateCloseFrame(13, NormalCloseCode, WebSocketFrame.GetCloseReason(NormalCloseCode), true));
                                                }
                                                catch (Exception) {
                                                }
                                            }
                                            finally {
                                                OnClosedEvent(closeCode, closeReason);
                                                state = 3;
                                                HandleTransportClosed(false, false);
                                            }
                                        }
                                        break;
                                    default:
                                        payload = null;
                                        if (currentFrame.IsComplete()) {
                                            payload = currentFrame.GetFullPayload();
                                        }
                                        else {
                                            payload = currentFrame.GetLastFrameData();
                                        }
                                        // Compressed fragments are collected until the message is
                                        // complete, then inflated in one step. AddDeflateTail puts
                                        // back the empty-block tail the sender removed, and the
                                        // inflater is dropped afterwards when the server does not
                                        // keep context.
                                        if (deflateEnabled && currentFrame.IsRsv1()) {
                                            if (!currentFrame.IsComplete()) {
                                                if (compressedFragments == null) {
                                                    compressedFragments = new ByteBuffer2();
                                                }
                                                compressedFragments.AppendRange(payload, 0, payload.Length);
                                                break;
                                            }
                                            if (compressedFragments != null) {
                                                compressedFragments.AppendRange(payload, 0, payload.Length);
                                                payload = compressedFragments.ToArray();
                                                compressedFragments.Clear();
                                            }
                                            if (inflater == null) {
                                                inflater = new Inflater();
                                            }
                                            payload = DeflateCodec.AddDeflateTail(payload);
                                            payload = inflater.Inflate(payload, 0, payload.Length);
                                            if (serverNoContextTakeover) {
                                                inflater = null;
                                            }
                                        }
                                        // An error from the payload sink is reported through
                                        // ReportError, and the data is still delivered as an event
                                        // after it.
                                        try {
                                            if (payloadSink != null) {
                                                payloadSink.WriteBytes(payload);
                                            }
                                        }
                                        catch (Exception sinkError) {
                                            ReportError(new NativeException(sinkError));
                                        }
                                        int opcode = currentFrame.GetOpcode();
                                        bool isFinal = currentFrame.IsComplete();
                                        // Empty payloads are delivered only when they end a
                                        // message. With line buffering on, data goes through
                                        // LineBuffer, and lines are delivered with format 0
                                        // instead of the frame's opcode.
                                        if (payload.Length != 0 | isFinal) {
                                            if (lineBuffer.HasDelimiter()) {
                                                lineBuffer.Append(payload);
                                                DeliverBufferedLines();
                                            }
                                            else {
                                                OnDataReceived(opcode, payload, isFinal, false);
                                            }
                                        }
                                        break;
                                }
                                // A complete frame resets the parser. A partial one keeps its
                                // header and drops only the data already delivered, so the next
                                // bytes continue the same frame.
                                if (currentFrame.IsComplete()) {
                                    currentFrame.Reset();
                                }
                                else {
                                    currentFrame.ResetPayload();
                                }
                            }
                        }
                        else {
                            break;
                        }
                    }
                    while (consumed > 0 && receiveBuffer.Size() > 0);
                    break;
                default:
                    base.ReceiveData(data, endOfData);
                    break;
            }
        }
        catch (Exception ex) {
            ReportError(ex is NativeException ? (NativeException) ex : new NativeException(ex));
        }
    }
    /// <summary>
    /// Sends the whole stream as one message. Without deflate, each read becomes one frame and is
    /// held back until the next read shows it was not the last, so only the final frame gets the
    /// FIN bit. With deflate, the whole stream is collected and sent as one compressed frame.
    /// </summary>
    public override void SendStream(ByteStream input, bool closeStream) {
        if (state != StateConnected) {
            throw new NativeException(NotConnectedError, "Action impossible while not connected.");
        }
        try {
            // Reading the stream needs blocking calls, so this refuses non-blocking mode unless
            // BlockingSupport reports it can block.
            if (!BlockingSupport.IsAvailable() && GetTimeout() == 0) {
                throw new NativeException(NonBlockingError, "This operation cannot be performed in a non-blocking manner.");
            }
            byte[] chunk = new byte[maxFrameSize];
            int read = -1;
            WebSocketFrame pending = null;
            int opcode = 2;
            // Only frameType 1 sends the stream as text; 0, 2 and any other value send binary, and
            // VerifyAcceptKey is not consulted here.
            switch (frameType) {
                case 0:
                case 2:
                    opcode = 2;
                    break;
                case 1:
                    opcode = frameType;
                    break;
            }
            bytesSent = 0;
            int pendingLength = 0;
            ByteBuffer2 collected = new ByteBuffer2(65536);
            while ((read = input.ReadRange(chunk, 0, chunk.Length)) > 0) {
                lock (syncRoot) {
                    if (deflateEnabled) {
                        collected.AppendRange(chunk, 0, read);
                    }
                    else {
                        if (pending != null) {
                            pending.SetFinal(false);
                            SendFrame(pending);
                            bytesSent += pendingLength;
                            pending = null;
                        }
                        pending = new WebSocketFrame(13, opcode, true, chunk, 0, read, -1);
                        // Every frame after the first one is a continuation frame with opcode 0.
                        opcode = 0;
                        pendingLength = read;
                    }
                }
            }
            if (deflateEnabled) {
                if (compressor == null) {
                    compressor = new DeflateCodec();
                }
                byte[] compressed = compressor.Compress(collected.ToArray(), 0, collected.Size(), false);
                compressed = DeflateCodec.FixDeflateTail(compressed);
                if (clientNoContextTakeover) {
                    compressor = null;
                }
                collected.Clear();
                if (compressed.Length != 0) {
                    pending = new WebSocketFrame(13, opcode, true, compressed, 0, compressed.Length, maxFrameSize);
                    pending.SetRsv1(true);
                    pendingLength = compressed.Length;
                }
            }
            // An empty stream without deflate leaves pending null, so no frame is sent.
            if (pending != null) {
                pending.SetFinal(true);
                SendFrame(pending);
                bytesSent += pendingLength;
            }
        }
        catch (System.IO.IOException readError) {
            throw new NativeException(StreamError, "Cannot read from stream: " + NativeException.Describe(readError));
        }
        finally {
            // The stream is closed even when reading fails, if closeStream asks for it; an
            // IOException from closing is ignored.
            try {
                if (closeStream && input != null) {
                    input.Close();
                }
            }
            catch (System.IO.IOException) {
            }
        }
    }
    public override void OnLog(int level, string message, string logType) {
        if (listener != null) {
            listener.FireLog(level, message, logType);
        }
    }
    /// <summary>
    /// Passes every line that LineBuffer can currently return to OnDataReceived with format 0. The
    /// endOfLine flag tells a complete line apart from a chunk that was cut at MaxLineLength.
    /// </summary>
    private void DeliverBufferedLines() {
        bool[] lineComplete = new bool[1];
        while (true) {
            byte[] line = lineBuffer.ReadLine(lineComplete);
            if (line == null) {
                break;
            }
            OnDataReceived(0, line, false, lineComplete[0]);
        }
    }
    /// <summary>
    /// Appends data to the send queue and tries to write the whole queue through the base class. On
    /// a full write the queue is cleared. When an error with code 135 occurs, the bytes the base
    /// reports as written are dropped from the front of the queue and readyToSendPending is set, so
    /// that NotifyReadyToSend retries and fires the event. Every error is rethrown.
    /// </summary>
    private void FlushSendQueue(byte[] data, int offset, int length) {
        lock (syncRoot) {
            while (flushing) {
                Poll();
            }
            try {
                flushing = true;
                if (data != null && length > 0) {
                    sendQueue.Append(StringUtil.SubArray(data, offset, length));
                }
                if (sendQueue.Size() > 0) {
                    try {
                        byte[] queued = sendQueue.Peek();
                        base.SendBytes(queued, 0, queued.Length);
                        sendQueue.Clear();
                    }
                    catch (NativeException ex) {
                        if (ex.GetCode() == 135) {
                            int written = base.GetPendingBytes();
                            if (written > 0) {
                                sendQueue.Skip(written);
                            }
                            readyToSendPending = true;
                        }
                        throw ex;
                    }
                }
            }
            finally {
                flushing = false;
            }
        }
    }
    /// <summary>
    /// Checks the server's upgrade reply: Upgrade must contain websocket and Connection must
    /// contain upgrade, ignoring case. Sec-WebSocket-Accept must contain the value derived from
    /// handshakeKey. A Sec-WebSocket-Protocol header must name something within the configured
    /// subprotocol. On success it also decides whether deflate is on.
    /// </summary>
    private bool ValidateHandshake() {
        Header2 header = HeaderParser.FindHeader(requestHeaders, "Upgrade");
        if (header == null) {
            return false;
        }
        string value = header.GetHeaderValue().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if (value.IndexOf("websocket", StringComparison.Ordinal) < 0) {
            return false;
        }
        header = HeaderParser.FindHeader(requestHeaders, "Connection");
        if (header == null) {
            return false;
        }
        value = header.GetHeaderValue().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if (value.IndexOf("upgrade", StringComparison.Ordinal) < 0) {
            return false;
        }
        // The expected accept value is the key joined to the fixed GUID of the WebSocket protocol,
        // hashed and then Base64-encoded. The comparison below is a case-insensitive containment
        // test.
        byte[] expected = StringUtil.AsciiEncode(handshakeKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
        expected = StringUtil.ComputeHash(7, expected);
        header = HeaderParser.FindHeader(requestHeaders, "Sec-WebSocket-Accept");
        if (header == null) {
            return false;
        }
        value = header.GetHeaderValue().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if (value.IndexOf(StringUtil.BytesToString(StringUtil.Base64Encode(expected)).ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0) {
            return false;
        }
        header = HeaderParser.FindHeader(requestHeaders, "Sec-WebSocket-Protocol");
        if (header != null) {
            value = header.GetHeaderValue().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // The server's value has to be a substring of the configured value, ignoring case. For
            // example, configured "chat, superchat" and server "chat" passes, and subprotocol then
            // becomes "chat".
            if (IsNullOrEmpty(subprotocol) || subprotocol.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(value, StringComparison.Ordinal) < 0) {
                return false;
            }
            subprotocol = header.GetHeaderValue();
        }
        deflateEnabled = false;
        header = HeaderParser.FindHeader(requestHeaders, "Sec-WebSocket-Extensions");
        if (header != null) {
            value = header.GetHeaderValue().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // Deflate is turned on only when this side offered it (deflateLevel not 0) and the
            // server's Extensions header mentions permessage-deflate.
            if (deflateLevel != 0 && value.Contains("permessage-deflate")) {
                deflateEnabled = true;
                serverNoContextTakeover = value.Contains("server_no_context_takeover");
                clientNoContextTakeover = true;
                OnLog(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
            }
        }
        return true;
    }
    /// <summary>
    /// Writes one frame and then its sub-frames, in order. It first drains anything left in the
    /// send queue and waits for any other SendFrame to finish. A write failure closes the transport
    /// and is rethrown as error 4001.
    /// </summary>
    private void SendFrame(WebSocketFrame frame) {
        if (frame == null) {
            return;
        }
        // Queued bytes from non-blocking sends must go out before this frame, so this waits until
        // the socket is writable and flushes the queue.
        if (sendQueue.Size() > 0) {
            StartTimer();
            while (!IsWritable()) {
                Poll();
            }
            FlushSendQueue(null, 0, 0);
        }
        while (sending) {
            Poll();
        }
        lock (syncRoot) {
            sending = true;
        }
        try {
            lock (syncRoot) {
                try {
                    SendRaw(frame.ToBytes(), 1);
                }
                catch (Exception ex) {
                    HandleTransportClosed(false, false);
                    string message = "Error sending packet: " + NativeException.Describe(ex);
                    throw new NativeException(ex, 4001, message);
                }
            }
            for (int i = 0; i < frame.GetSubFrameCount(); i++) {
                lock (syncRoot) {
                    try {
                        SendRaw(frame.GetSubFrame(i).ToBytes(), 1);
                    }
                    catch (Exception ex) {
                        HandleTransportClosed(false, false);
                        string message = "Error sending packet: " + NativeException.Describe(ex);
                        throw new NativeException(ex, 4001, message);
                    }
                }
            }
        }
        finally {
            sending = false;
        }
    }
    public virtual void OnHandshakeComplete(int statusCode, string description) {
        LogMessage("WebSocket Connection Complete", LogCategory);
        if (listener != null) {
            listener.FireConnected(statusCode, description);
        }
    }
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail) {
        if (listener != null) {
            listener.FireConnectionStatus(connectionEvent, statusCode, description);
        }
    }
    protected internal virtual void OnDataReceived(int dataFormat, byte[] text, bool endOfMessage, bool endOfLine) {
        if (listener != null) {
            listener.FireDataIn(dataFormat, text, endOfMessage, endOfLine);
        }
    }
    protected internal virtual void OnPingReceived(byte[] payload, bool response) {
        if (listener != null) {
            listener.FirePing(payload, response);
        }
    }
    public virtual void OnClosedEvent(int statusCode, string description) {
        OnConnectionStatus("Websocket disconnected.", statusCode, description, "");
        LogMessage("WebSocket Connection Closed: " + description, LogCategory);
        if (listener != null) {
            listener.FireDisconnected(statusCode, description);
        }
    }
    /// <summary>
    /// Reports the transport's disconnection with the right code: during a close handshake (state
    /// 2) the stored close code and reason are used; when already closed (state 3) nothing is
    /// reported; otherwise 1001 is used. In every case the client ends in state 3.
    /// </summary>
    public override void OnDisconnected(int statusCode, string description) {
        switch (state) {
            case 2:
                OnClosedEvent(closeCode, closeReason);
                break;
            case 3:
                break;
            default:
                OnClosedEvent(1001, WebSocketFrame.GetCloseReason(1001));
                break;
        }
        state = 3;
    }
    public override void OnError5(int errorCode, string description) {
        if (listener != null) {
            listener.FireError(errorCode, description);
        }
    }
    public override void FireHeader(string field, string value) {
        if (listener != null) {
            listener.FireHeader(field, value);
        }
    }
    /// <summary>
    /// Called when the socket can take more data. It writes queued frames and fires ReadyToSend
    /// only after the queue has drained. Code 135 means the queue still holds data, so it returns
    /// without firing the event.
    /// </summary>
    public override void NotifyReadyToSend() {
        if (state != StateConnected) {
            return;
        }
        lock (syncRoot) {
            if (sendQueue != null && sendQueue.Size() > 0) {
                try {
                    FlushSendQueue(null, 0, 0);
                }
                catch (NativeException ex) {
                    if (ex.GetCode() == 135) {
                        return;
                    }
                    throw ex;
                }
            }
        }
        if (listener != null && readyToSendPending) {
            readyToSendPending = false;
            listener.FireReadyToSend();
        }
    }
    public override void FireRedirect(string location, bool[] accept) {
        if (listener != null) {
            listener.FireRedirect(location, accept);
        }
    }
    public override void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
        if (listener != null) {
            listener.FireSetCookie(name, value, expires, domain, path, secure);
        }
    }
    private static bool IsNullOrEmpty(string value) {
        return value == null || !(value.Length > 0);
    }
}
/// <summary>
/// Compresses message data with one deflate stream whose output is gathered in a
/// CompressionOutputStream. Keeping one instance across calls keeps the compression history; the
/// client drops it when no context takeover applies.
/// </summary>
internal class DeflateCodec {
    private CompressionOutputStream output;
    private DeflateStream2 deflater;
    public DeflateCodec() {
        output = new CompressionOutputStream();
        deflater = new DeflateStream2(output);
    }
    /// <summary>
    /// With finish false, the deflater is flushed and the instance stays usable for later messages.
    /// With finish true, the deflater is closed, and a further call fails because the output stream
    /// refuses writes. Any failure is wrapped in a NativeException with code 0.
    /// </summary>
    public byte[] Compress(byte[] data, int offset, int length, bool finish) {
        try {
            deflater.WriteRange(data, offset, length);
            if (finish) {
               deflater.Close();
            }
            else {
               deflater.Flush();
            }
            return output.TakeBytes();
        }
        catch (Exception ex) {
            throw new NativeException(0, "Failed to compress the data: " + NativeException.Describe(ex));
        }
    }
    public static byte[] CompressOnce(byte[] data, int offset, int length) {
        DeflateCodec codec = new DeflateCodec();
        return codec.Compress(data, offset, length, true);
    }
    /// <summary>
    /// When the flushed output ends with the 4-byte empty block 00 00 FF FF, those bytes are
    /// removed; for example, 10 bytes become 6. Otherwise one zero byte is appended. Null or empty
    /// input is returned unchanged.
    /// </summary>
    public static byte[] FixDeflateTail(byte[] data) {
        if (data == null || data.Length == 0) {
            return data;
        }
        if (ByteBuffer2.EndsWith(data, DeflateTail)) {
            data = StringUtil.SubArray(data, 0, data.Length - 4);
            return data;
        }
        byte[] result = new byte[data.Length + 1];
        ArrayUtil.Copy(data, 0, result, 0, data.Length);
        result[data.Length] = 0;
        return result;
    }
    /// <summary>
    /// Undoes FixDeflateTail before inflating by appending 00 00 FF FF unless the data already ends
    /// with it; null is returned as it is.
    /// </summary>
    public static byte[] AddDeflateTail(byte[] data) {
        if (data != null && !ByteBuffer2.EndsWith(data, DeflateTail)) {
            byte[] result = new byte[data.Length + 4];
            ArrayUtil.Copy(data, 0, result, 0, data.Length);
            ArrayUtil.Copy(DeflateTail, 0, result, data.Length, 4);
            return result;
        }
        return data;
    }
    private static byte[] DeflateTail = new byte[] {0, 0, 255, 255};
}
/// <summary>
/// In-memory sink for deflate output. TakeBytes returns everything written since the last call and
/// empties the buffer, so each Compress call gets only its own output.
/// </summary>
internal class CompressionOutputStream : ByteStream {
    private bool closed;
    private ByteBuffer2 buffer = new ByteBuffer2();
    public override void WriteByte(int value) {
        // Once Close has run, writes throw IOException, but TakeBytes still returns what was
        // written before.
        if (closed) {
            throw new System.IO.IOException("Output stream was already closed.");
        }
        buffer.AppendByte((byte) ((value) & 255));
    }
    public override void WriteRange(byte[] data, int offset, int length) {
        if (closed) {
            throw new System.IO.IOException("Output stream was already closed.");
        }
        buffer.AppendRange(data, offset, length);
    }
    public override void Close() {
        closed = true;
    }
    public long GetLength() {
        return buffer.Size();
    }
    public byte[] TakeBytes() {
        byte[] bytes = buffer.ToArray();
        buffer.Clear();
        return bytes;
    }
}
/// <summary>
/// Splits received data into lines on the delimiter and cuts lines longer than maxLineLength into
/// chunks. With no delimiter set, ReadLine returns everything buffered in one piece.
/// </summary>
internal class LineBuffer {
   public byte[] delimiter = ByteConstants.Empty;
   public int maxLineLength = 2048;
   /// <summary>
   /// Start of the unread bytes in buffer. Bytes before it were already returned and are removed
   /// when the buffer runs dry or no complete line remains.
   /// </summary>
   private int readOffset;
   private ByteBuffer2 buffer = new ByteBuffer2();
   public bool HasDelimiter() {
      return delimiter.Length != 0;
   }
   public void SetDelimiter(bool enabled) {
      if (enabled) {
         delimiter = ByteConstants.LineTerminator;
      }
      else {
         delimiter = ByteConstants.Empty;
      }
   }
   public void Append(byte[] data) {
      buffer.Append(data);
   }
   /// <summary>
   /// Returns the next line without its delimiter and sets lineComplete[0], or returns null when
   /// nothing complete is available. When maxLineLength bytes arrive without a delimiter, they are
   /// returned as a chunk with lineComplete[0] false.
   /// </summary>
   public byte[] ReadLine(bool[] lineComplete) {
      lineComplete[0] = false;
      if (buffer.Size() - readOffset == 0) {
         if (readOffset > 0) {
            buffer.Clear();
            readOffset = 0;
         }
         return null;
      }
      if (delimiter.Length == 0) {
         byte[] remainder = buffer.CopyFrom(readOffset);
         buffer.Clear();
         readOffset = 0;
         return remainder;
      }
      // Example with maxLineLength 2048 and 3000 unread bytes that contain no delimiter: limit
      // 2048 is within the buffer, so the first 2048 bytes come back as a chunk. On the next call
      // limit 4096 passes the end, no delimiter is found, the consumed bytes are removed, and null
      // is returned.
      int limit = readOffset + maxLineLength;
      // When fewer than maxLineLength bytes remain, the search runs to the end of the buffer; a
      // missing delimiter means the line is still incomplete, so it waits for more data.
      if (limit > buffer.Size()) {
         int index = buffer.IndexOf(delimiter, readOffset);
         if (index < 0) {
            if (readOffset > 0) {
               buffer.Remove(0, readOffset);
               readOffset = 0;
            }
            return null;
         }
         lineComplete[0] = true;
         byte[] line = StringUtil.SubArray(buffer.GetBuffer(), readOffset, index - readOffset);
         readOffset = index + delimiter.Length;
         return line;
      }
      int delimiterIndex = buffer.IndexOfInRange(delimiter, readOffset, limit);
      if (delimiterIndex < 0) {
         byte[] chunk = StringUtil.SubArray(buffer.GetBuffer(), readOffset, maxLineLength);
         readOffset += maxLineLength;
         return chunk;
      }
      lineComplete[0] = true;
      byte[] lineData = StringUtil.SubArray(buffer.GetBuffer(), readOffset, delimiterIndex - readOffset);
      readOffset = delimiterIndex + delimiter.Length;
      return lineData;
   }
}
}
