/*
 * Runs a WebSocket client session on top of an HTTP connection. OpenConnection(true) sends an
 * upgrade request, checks the 101 response in ValidateHandshake and switches to frame handling;
 * OpenConnection(false) runs the closing handshake. Outgoing data from WriteAsync, SendTextAsync
 * and ReadStreamAsync is wrapped into frames, deflated when permessage-deflate was agreed, and
 * either written blocking through SendPacketAsync or queued in pendingOutput through
 * ProcessFramesAsync when the timeout is zero. Received bytes arrive through SendRawAsync, which
 * parses frames, answers pings and close frames, inflates compressed payloads and hands data to
 * the stream handler, the line reader or the component. The state field gates the public send
 * methods and decides how received bytes are treated, while the sending and processingFrames flags
 * make concurrent writers wait on DoEventsAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace FtpClient
{
  /// <summary>
  /// Extends HttpConnection, so the upgrade request, headers, timeouts and raw socket writes come
  /// from the base class; this class adds framing, the closing handshake and event forwarding.
  /// </summary>
  internal class WebSocketSession : HttpConnection
  {
    /// <summary>
    /// Value that Initialize puts back into disconnectTimeout; OpenConnection(false) applies it
    /// only while the base timeout is zero.
    /// </summary>
    private const int DefaultDisconnectTimeout = 60;

    /// <summary>
    /// Values of the state field: sessions start closed, OpenConnection moves through connecting to
    /// connected, and a close frame from either side leads through closing to closed.
    /// </summary>
    private const int StateConnecting = 0;
    private const int StateConnected = 1;
    private const int StateClosing = 2;
    private const int StateClosed = 3;

    /// <summary>
    /// Sent in the Sec-WebSocket-Version header and passed to every frame this class builds.
    /// </summary>
    private const int WebSocketVersion = 13;

    /// <summary>
    /// Frame opcodes; OpContinuation marks each frame after the first of a message split across
    /// frames.
    /// </summary>
    private const int OpContinuation = 0;
    private const int OpText = 1;
    private const int OpBinary = 2;
    private const int OpClose = 8;
    private const int OpPing = 9;
    private const int OpPong = 10;

    /// <summary>
    /// Set only when the owner given to the constructor is a WebSocketComponent; every event and
    /// log path checks it for null, so a session with another owner raises no events.
    /// </summary>
    private WebSocketComponent component;

    /// <summary>
    /// Chooses the opcode in WriteAsync: 0 picks text or binary by inspecting the data, 1 forces
    /// text, 2 forces binary, and any other value is used directly as the opcode.
    /// </summary>
    private int frameMode;

    /// <summary>
    /// True while SendPacketAsync writes a frame; other senders wait on DoEventsAsync until it
    /// clears.
    /// </summary>
    private bool sending;
    /// <summary>
    /// Optional sink set by SetHandlerAsync; each received data payload is written to it before
    /// DataIn fires.
    /// </summary>
    private FtpLogging.ByteStream incomingStream;

    /// <summary>
    /// Set through the BufferMessage option; when true, a data frame that has only partly arrived
    /// is not delivered in pieces but waits until it is complete.
    /// </summary>
    private bool bufferMessage;

    /// <summary>
    /// Bytes of the current outgoing message; each send method resets it to zero first, and
    /// GetTransferredBytes reports it.
    /// </summary>
    private int transferredBytes;

    /// <summary>
    /// Keeps ProcessFramesAsync from running twice at once; a second caller spins on DoEventsAsync
    /// until the first finishes.
    /// </summary>
    private bool processingFrames;

    /// <summary>
    /// Set through the MessageLength option; when positive, non-blocking WriteAsync calls are
    /// treated as parts of one message of this many bytes, with the final bit cleared until
    /// messageOffset reaches it.
    /// </summary>
    private int messageLength;

    /// <summary>
    /// Bytes of the current MessageLength message already written; a nonzero value makes the next
    /// frame a continuation.
    /// </summary>
    private int messageOffset;

    /// <summary>
    /// When true, the next FlushPendingAsync that is not stopped by code 135 fires ReadyToSend
    /// once; set on connect and when a queued write stops with code 135.
    /// </summary>
    private bool readyToSendPending;

    /// <summary>
    /// Adds Keep-Alive to the Connection header of the upgrade request.
    /// </summary>
    public bool useKeepAlive;

    /// <summary>
    /// Nonzero offers permessage-deflate in the handshake and lets ValidateHandshake turn
    /// compression on when the server accepts it.
    /// </summary>
    private int extensionFlags;

    /// <summary>
    /// Set only by ValidateHandshake; while true, outgoing payloads are deflated and marked
    /// compressed, and incoming frames flagged compressed are inflated.
    /// </summary>
    private bool compressionEnabled;

    /// <summary>
    /// Created on the first compressed incoming message and dropped after each message when
    /// serverNoContextTakeover is true, so every message is inflated with a fresh context.
    /// </summary>
    private MessageInflater inflater;

    /// <summary>
    /// Created on demand for each outgoing compressed payload and dropped afterwards when
    /// clientNoContextTakeover is true, which every assignment in this class sets.
    /// </summary>
    private MessageDeflater deflater;

    /// <summary>
    /// Collects compressed payload pieces of a frame that has not fully arrived, because inflation
    /// runs only on the whole message.
    /// </summary>
    private ByteCollector fragmentBuffer;

    protected internal int state = StateClosed;

    private String origin = "";

    private String subProtocol = "";

    /// <summary>
    /// Size limit given to frames built with one, size of the read buffer in ReadStreamAsync and
    /// upper bound of each chunk in non-blocking WriteAsync; changed through the MaxFrameSize
    /// option.
    /// </summary>
    private int maxFrameSize = 131072;

    /// <summary>
    /// Parser for the frame being received; it persists across SendRawAsync calls so a frame split
    /// over several socket reads is assembled.
    /// </summary>
    private WebSocketFrame incomingFrame = new WebSocketFrame();

    /// <summary>
    /// Received bytes not yet consumed by incomingFrame.Parse; while connecting in connectionMode 3
    /// it also holds the raw bytes that arrive.
    /// </summary>
    private ByteCollector receiveBuffer = new ByteCollector();

    /// <summary>
    /// Payload of the most recent pong; SendPingAsync clears it and waits until it equals the ping
    /// it sent.
    /// </summary>
    private Byte[] lastPong = Defaults.EmptyBytes;

    /// <summary>
    /// Code and reason of the current close, set when this side starts a close or a peer's close
    /// frame is parsed, and reported through NotifyDisconnected.
    /// </summary>
    private int closeCode = 1000;

    private String closeReason = WebSocketFrame.GetCloseReason(1000);

    /// <summary>
    /// Code for the next close frame this side sends, -1 meaning 1000; OpenConnection(false) uses
    /// it once and resets it.
    /// </summary>
    private int disconnectStatusCode = -1;

    private String disconnectStatusDescription = "";

    /// <summary>
    /// Random key sent in the upgrade request; ValidateHandshake derives the expected
    /// Sec-WebSocket-Accept value from it.
    /// </summary>
    private String secWebSocketKey = "";

    private int disconnectTimeout = DefaultDisconnectTimeout;

    /// <summary>
    /// Queue of encoded frame bytes waiting to be written in non-blocking mode; ProcessFramesAsync
    /// writes the head chunk and removes it only after the write succeeds.
    /// </summary>
    private BodyBuilder pendingOutput = new BodyBuilder();
    /// <summary>
    /// Context-takeover settings agreed with the server; true drops the compressor or decompressor
    /// after each message.
    /// </summary>
    private bool clientNoContextTakeover = true;
    private bool serverNoContextTakeover = true;

    /// <summary>
    /// When enabled through SetBufferingAsync, received payloads are split into lines and each line
    /// is delivered as its own DataIn event.
    /// </summary>
    private LineReader lineReader = new LineReader();


    /// <summary>
    /// Keeps the owner as component only when it is a WebSocketComponent, then puts the session
    /// into its closed starting state.
    /// </summary>
    public WebSocketSession(Object owner, Object parent)
      : base(owner, parent)
    {
      if (owner is WebSocketComponent)
      {
        component = (WebSocketComponent)owner;
      }

      Initialize();

    }

    /// <summary>
    /// Returns the session to a closed state and sets the base connection to mode 1, the WS and WSS
    /// scheme names and upgrade support; called by the constructor and by ResetAsync. Compression
    /// settings, extension flags, the line reader and the pending output queue are not touched here
    /// and keep their values.
    /// </summary>
    private void Initialize()
    {

      state = StateClosed;

      frameMode = 0;

      origin = "";
      subProtocol = "";
      maxFrameSize = 131072;

      incomingFrame.Reset();

      receiveBuffer.Clear();

      sending = false;

      closeCode = DefaultCloseCode;
      closeReason = WebSocketFrame.GetCloseReason(DefaultCloseCode);
      disconnectStatusCode = -1;
      disconnectStatusDescription = "";

      secWebSocketKey = "";

      incomingStream = null;

      bufferMessage = false;

      transferredBytes = 0;

      disconnectTimeout = DefaultDisconnectTimeout;

      messageLength = 0;

      messageOffset = 0;

      SetMode(1);

      protocolName = "WS";
      plainScheme = "WS";
      secureScheme = "WSS";
      SetUpgradeEnabled(true);
    }

    /// <summary>
    /// While connecting, only the socket is checked so the handshake can run; otherwise the session
    /// counts as open only when connected, so a closing session reports closed even while the
    /// socket is up.
    /// </summary>
    public override bool IsOpen()
    {
      if (state == StateConnecting)
      {
        return base.IsOpen();
      }
      else
      {
        return base.IsOpen() && state == StateConnected;
      }
    }


    /// <summary>
    /// With connect true, performs the opening handshake; with false, sends a close frame if needed
    /// and waits for the peer's reply. ConnectToAsync, ReopenAsync and StopConnectionAsync all lead
    /// here.
    /// </summary>
    public override async
      Task
      OpenConnection(bool connect)

    {
      if (connect)
      {
        if (state == StateConnected)
        {
          throw new OAuthException(104, "Already connected. If you want to reconnect, close the current connection first.");
        }
        transferredBytes = 0;
        // Connecting before the request makes IsOpen and SendRawAsync treat the response as HTTP
        // and not as frames.
        state = StateConnecting;

        readyToSendPending = true;
        SetMode(1);
        await SendRequestAsync(1);

        // Code and reason phrase come from the response status line; only 101 continues the
        // upgrade.
        int statusCode = IntParser.Parse(GetStatusCodeText(GetStatusLine()));
        String statusText = GetReasonPhrase(GetStatusLine());

        if (statusCode == 101)
        {
          if (ValidateHandshake())
          {
            // Finishes HTTP response handling with the bytes already buffered, before the state
            // becomes connected.
            await CompleteResponseAsync(false, GetResponseBuffer());
            NotifyConnectionStatus("Websocket connection complete.", 0, "OK", "");
            NotifyConnected(0, "OK");
            state = StateConnected;
            // Passing an empty array once the state is connected makes SendRawAsync parse any
            // bytes already waiting in receiveBuffer as frames.
            await SendRawAsync(Defaults.EmptyBytes, false);
            await SetAcceptDataAsync(true);

            // Fires ReadyToSend, since readyToSendPending was set at the start of the connect.
            await FlushPendingAsync();
          }
          else
          {
            // A 101 response that fails validation is answered with a 1002 close frame, and the
            // state is left closing so the socket waits for the peer's close.
            statusCode = 1002;
            statusText = WebSocketFrame.GetCloseReason(1002);
            ReportError(4003, "Invalid handshake packet.");
            NotifyConnectionStatus("Websocket connection broken.", statusCode, statusText, "");
            await SendPacketAsync(WebSocketFrame.CreateCloseFrame(WebSocketVersion, statusCode, statusText, true));
            state = StateClosing;
          }
        }
        else
        {
          // Any other status leaves the session closed and reports the server's own code and
          // reason.
          state = StateClosed;
          NotifyConnectionStatus("Websocket connection broken.", statusCode, statusText, "");
        }

      }
      else
      {
        // Nothing to do for a session already closed or closing, so repeated calls return at once.
        if (state == StateClosed || state == StateClosing)
        {
          return;
        }

        try
        {
          // A close requested during the handshake waits until connecting ends.
          while (state == StateConnecting)
          {
            await DoEventsAsync();
          }

          if (state == StateConnected)
          {
            state = StateClosing;
            // A DisconnectStatusCode set beforehand overrides 1000 for this close only, and both
            // settings are cleared afterwards. Example: code 1001 with an empty description sends
            // 1001 with the reason text from GetCloseReason(1001).
            closeCode = (disconnectStatusCode > -1) ? disconnectStatusCode : 1000;
            closeReason = IsNullOrEmpty(disconnectStatusDescription) ? WebSocketFrame.GetCloseReason(closeCode) : disconnectStatusDescription;
            disconnectStatusCode = -1;
            disconnectStatusDescription = "";

            try
            {
              await SendPacketAsync(WebSocketFrame.CreateCloseFrame(WebSocketVersion, closeCode, closeReason, true));
            }
            catch (OAuthException sendError)
            {
              // Send failures are rethrown with code 4002, keeping the original description.
              throw new OAuthException(4002, sendError.GetDescription());
            }
          }

          // With a base timeout of 0 the wait for the peer's close frame could go on forever, so
          // disconnectTimeout applies for this wait and the saved value is restored in the finally
          // block.
          int savedTimeout = GetTimeout();
          bool useDisconnectTimeout = (savedTimeout == 0 && disconnectTimeout > 0);
          if (useDisconnectTimeout)
          {
            SetTimeout(disconnectTimeout);
            ResetTimer();
          }

          try
          {
            // SendRawAsync sets the state to closed when the peer's close frame arrives, which
            // ends this loop; CheckTimeout ends it otherwise.
            while (base.IsOpen() && state == StateClosing)
            {
              await DoEventsAsync();
              CheckTimeout();
            }
          }
          finally
          {
            if (useDisconnectTimeout)
            {
              SetTimeout(savedTimeout);
            }
          }
        }
        finally
        {
          // The state ends closed even when sending or waiting throws.
          state = StateClosed;
        }

      }

    }


    public int GetFrameMode()
    {
      return frameMode;
    }

    public void SetFrameMode(int mode)
    {
      frameMode = mode;
    }

    public int GetExtensionFlags()
    {
      return extensionFlags;
    }
    public void SetExtensionFlags(int flags)
    {
      extensionFlags = flags;
    }


    /// <summary>
    /// Sends length bytes of data from offset. With a positive timeout it builds one frame and
    /// sends it blocking; with a timeout of zero it splits the data into chunks of at most
    /// maxFrameSize, queues their encoded bytes through ProcessFramesAsync and flushes at the end.
    /// </summary>
    public override async
      Task
      WriteAsync(Byte[] data, int offset, int length)

    {

      if (data == null || data.Length == 0)
      {
        return;
      }

      if (state != StateConnected)
      {
        throw new OAuthException(1117, "Action impossible while not connected.");
      }

      int opcode;

      switch (frameMode)
      {
        case 0:
          // Example: with frameMode 0, data that WebSocketFrame.IsText accepts goes out with
          // opcode 1 (text), anything else with opcode 2 (binary).
          opcode = (WebSocketFrame.IsText(data, offset, length)) ? OpText : OpBinary;
          break;
        case 1:
          opcode = OpText;
          break;
        case 2:
          opcode = OpBinary;
          break;
        default:
          opcode = frameMode;
          break;
      }

      transferredBytes = 0;

      if (GetTimeout() > 0)
      {
        // The compressed array replaces data, so offset and length are reset to cover all of it.
        if (compressionEnabled)
        {
          if (deflater == null)
          {
            deflater = new MessageDeflater();
          }
          data = await deflater.CompressAsync(data, offset, length, false);
          // StripTrailer removes the deflate flush tail before framing; SendRawAsync adds it back
          // with AppendTrailer before inflating.
          data = MessageDeflater.StripTrailer(data);
          if (clientNoContextTakeover)
          {
            deflater = null;
          }

          offset = 0;
          length = data.Length;
        }

        WebSocketFrame frame = new WebSocketFrame(WebSocketVersion, opcode, true, data, offset, length, maxFrameSize);

        frame.SetCompressed(compressionEnabled);

        await SendPacketAsync(frame);

        // Records the sent length, which is the compressed length when compression is on.
        transferredBytes = length;
        return;
      }

      // Writes an already queued chunk first so earlier frames go out before this data.
      await ProcessFramesAsync(null, 0, 0);

      do
      {
        // Example with messageLength 0: length 300000 and maxFrameSize 131072 gives chunks of
        // 131072, 131072 and 37856, each a final frame with the same opcode, because messageOffset
        // stays zero.
        int chunkLength = Math.Min(length, maxFrameSize);
        // With MessageLength set, a chunk never crosses the end of the declared message. Example:
        // messageLength 100, messageOffset 80 and 50 bytes to write give a 20-byte final
        // continuation frame, messageOffset wraps to 0, and the other 30 bytes start a new message
        // with a non-final frame.
        if (messageLength > 0)
        {
          int remaining = messageLength - messageOffset;
          if (remaining < chunkLength)
          {
            chunkLength = remaining;
          }
        }
        WebSocketFrame chunkFrame = null;
        if (compressionEnabled)
        {
          if (deflater == null)
          {
            deflater = new MessageDeflater();
          }
          byte[] compressed = await deflater.CompressAsync(data, transferredBytes + offset, chunkLength, false);
          compressed = MessageDeflater.StripTrailer(compressed);
          if (clientNoContextTakeover)
          {
            deflater = null;
          }
          chunkFrame = new WebSocketFrame(WebSocketVersion, (messageOffset > 0) ? OpContinuation : opcode, true, compressed, 0, compressed.Length, -1);
          chunkFrame.SetCompressed(true);
        }
        else
        {
          chunkFrame = new WebSocketFrame(WebSocketVersion, (messageOffset > 0) ? OpContinuation : opcode, true, data, transferredBytes + offset, chunkLength, -1);
        }
        transferredBytes += chunkLength;
        length -= chunkLength;
        if (messageLength > 0)
        {
          chunkFrame.SetFinal(false);
          messageOffset += chunkLength;
          if (messageOffset >= messageLength)
          {
            messageOffset = messageOffset % messageLength;
            chunkFrame.SetFinal(true);
          }
        }
        {
          // Encoded frames are queued, not sent directly; each ProcessFramesAsync call writes at
          // most one queued chunk.
          byte[] frameBytes = chunkFrame.ToBytes();

          await ProcessFramesAsync(frameBytes, 0, frameBytes.Length);

        }
      } while (length > 0);

      // Tries the next queued chunk and fires ReadyToSend if one is owed.
      await FlushPendingAsync();
    }

    public String GetOrigin()
    {
      return origin;
    }
    public void SetOrigin(String value)
    {
      origin = value;
    }
    /// <summary>
    /// A change runs ProcessLinesAsync at once, so lines the reader already holds are delivered
    /// under the new setting; setting the current value does nothing.
    /// </summary>
    public Task SetBufferingAsync(bool enable)
    {
      if (enable == IsBuffering())
      {
        return Task.CompletedTask;
      }
      lineReader.SetEnabled(enable);
      return ProcessLinesAsync();
    }
    public bool IsBuffering()
    {
      return lineReader.IsEnabled();
    }
    public String GetSubProtocol()
    {
      return subProtocol;
    }
    public void SetSubProtocol(String value)
    {
      subProtocol = value;
    }



    public override int GetTransferredBytes()
    {
      return transferredBytes;
    }

    public Task ApplyBufferingAsync(bool enable)
    {
      return SetBufferingAsync(enable);
    }

    /// <summary>
    /// Reconnects to the URL last set on the connection.
    /// </summary>
    public override Task ReopenAsync()
    {
      return ConnectToAsync(GetUrl());
    }

    public async Task ConnectToAsync(String address)
    {
      Log("Connecting to: " + address, "Info");
      SetUrl(address);
      await OpenConnection(true);
    }

    public override Task StopConnectionAsync()
    {
      return OpenConnection(false);
    }

    /// <summary>
    /// Sends a ping with a 4-byte random payload and waits until a pong with the same payload
    /// arrives, the connection drops or CheckTimeout ends the wait. A pong with any other payload
    /// leaves lastPong unequal and the loop continues.
    /// </summary>
    public async Task SendPingAsync()
    {
      if (state != StateConnected)
      {
        throw new OAuthException(1117, "Action impossible while not connected.");
      }

      byte[] pingPayload = BlockPadding.RandomBytes(4);
      lastPong = Defaults.EmptyBytes;
      await SendPacketAsync(new WebSocketFrame(WebSocketVersion, OpPing, true, pingPayload, 0, 4, -1));
      ResetTimer();

      while (!ByteCollector.AreEqual(lastPong, pingPayload))
      {
        if (!IsOpen())
        {
          throw new OAuthException(1117, "The connection is disconnected.");
        }
        await DoEventsAsync();
        CheckTimeout();
      }
    }

    /// <summary>
    /// The base reset runs first, then Initialize restores this session's fields.
    /// </summary>
    public override async Task ResetAsync()
    {
      await base.ResetAsync();
      Initialize();
    }

    /// <summary>
    /// Handles the session's configuration lines: a query returns the current value, any other line
    /// sets it and returns an empty string. StatusLine, TransferredData and URL can only be queried
    /// here, and names not listed go to the base class.
    /// </summary>
    protected internal override async Task<string> GetOptionAsync(ConfigLine line)
    {
      if (line.Is("StatusLine"))
      {
        if (line.IsQuery())
        {
          return GetStatusLine();
        }
      }
      else if (line.Is("TransferredData"))
      {
        if (line.IsQuery())
        {
          return StringUtil.FromBytes(GetTransferredData());
        }
      }
      else if (line.Is("MaxFrameSize"))
      {
        if (line.IsQuery())
        {
          return maxFrameSize.ToString();
        }
        maxFrameSize = line.GetInt();
      }
      else if (line.Is("DisconnectStatusCode"))
      {
        if (line.IsQuery())
        {
          return disconnectStatusCode.ToString();
        }
        disconnectStatusCode = line.GetInt();
      }
      else if (line.Is("DisconnectStatusDescription"))
      {
        if (line.IsQuery())
        {
          return disconnectStatusDescription;
        }
        disconnectStatusDescription = line.GetString();
      }
      else if (line.Is("BufferMessage"))
      {
        if (line.IsQuery())
        {
          return bufferMessage.ToString();
        }
        bufferMessage = line.GetBool();
      }
      else if (line.Is("URL"))
      {
        if (line.IsQuery())
        {
          return GetUrl() ?? "";
        }
      }
      else if (line.Is("DisconnectTimeout"))
      {
        if (line.IsQuery())
        {
          return disconnectTimeout.ToString();
        }
        disconnectTimeout = line.GetInt();
      }
      else if (line.Is("MessageLength"))
      {
        if (line.IsQuery())
        {
          return messageLength.ToString();
        }
        // Setting MessageLength restarts the count, so the next write begins a new message.
        messageLength = line.GetInt();
        messageOffset = 0;
      }
      else if (line.Is("MaxLineLength"))
      {
        if (line.IsQuery())
        {
          return lineReader.MaxLineLength.ToString();
        }
        lineReader.MaxLineLength = line.GetInt();
      }
      else if (line.Is("AcceptData"))
      {
        if (line.IsQuery())
        {
          return GetAcceptData().ToString();
        }
        await SetAcceptDataAsync(line.GetBool());
      }
      else
      {
        return await base.GetOptionAsync(line);
      }
      return "";
    }

    /// <summary>
    /// Encodes the text as UTF-8 and sends it as one text frame limited by maxFrameSize, always
    /// through SendPacketAsync. transferredBytes reports the UTF-8 length before compression, while
    /// WriteAsync reports the compressed length.
    /// </summary>
    public override async Task SendTextAsync(String text)
    {
      if (IsNullOrEmpty(text))
      {
        return;
      }

      if (state != StateConnected)
      {
        throw new OAuthException(1117, "Action impossible while not connected.");
      }
      transferredBytes = 0;
      byte[] textBytes = StringUtil.ToUtf8(text);
      int textLength = textBytes.Length;

      if (compressionEnabled)
      {
        if (deflater == null)
        {
          deflater = new MessageDeflater();
        }
        textBytes = await deflater.CompressAsync(textBytes, 0, textBytes.Length, false);
        textBytes = MessageDeflater.StripTrailer(textBytes);
        if (clientNoContextTakeover)
        {
          deflater = null;
        }
      }

      WebSocketFrame textFrame = new WebSocketFrame(WebSocketVersion, OpText, true, textBytes, 0, textBytes.Length, maxFrameSize);

      textFrame.SetCompressed(compressionEnabled);

      await SendPacketAsync(textFrame);

      transferredBytes = textLength;
    }

    /// <summary>
    /// Goes through WriteAsync, so frameMode picks the opcode and the timeout picks blocking or
    /// queued sending; data.Length is read here, so data must not be null.
    /// </summary>
    public override async Task SendBinaryAsync(byte[] data)
    {
      await WriteAsync(data, 0, data.Length);
    }



    /// <summary>
    /// Stores the stream that receives each incoming data payload; null stops stream output.
    /// </summary>
    public override async Task SetHandlerAsync(FtpLogging.ByteStream handler)
    {
      incomingStream = handler;
    }

    /// <summary>
    /// Reads source to its end and sends the content as one message. Without compression each read
    /// becomes a frame held back one step, so the last one can be marked final; with compression
    /// all bytes are gathered, compressed once and sent as one frame. When closeSource is true the
    /// source is closed afterwards and close errors are ignored.
    /// </summary>
    public override async Task ReadStreamAsync(FtpLogging.ByteStream source, bool closeSource)
    {
      if (state != StateConnected)
      {
        throw new OAuthException(1117, "Action impossible while not connected.");
      }

      try
      {
        try
        {
          // Needs a dispatcher that can block or a nonzero timeout, because this path sends with
          // SendPacketAsync and never queues.
          if (!dispatcher.CanBlock() && GetTimeout() == 0)
          {
            throw new OAuthException(702, "This operation cannot be performed in a non-blocking manner.");
          }

          byte[] readBuffer = new byte[maxFrameSize];

          int bytesRead = -1;

          WebSocketFrame frame = null;
          int opcode = OpBinary;
          // frameMode 1 sends text; 0, 2 and any other value send binary, since this path does not
          // inspect the data.
          switch (frameMode)
          {
            case 0:
            case 2:
              opcode = OpBinary;
              break;
            case 1:
              opcode = frameMode;
              break;
          }
          transferredBytes = 0;

          int frameLength = 0;
          ByteCollector collected = new ByteCollector(65536);

          while ((bytesRead = await source.ReadAsync(readBuffer, 0, readBuffer.Length)) > 0)
          {
            if (compressionEnabled)
            {
              collected.Add(readBuffer, 0, bytesRead);
              continue;
            }

            // Example: reads of 100, 100 and 40 bytes send a non-final 100-byte frame when the
            // second read arrives, another when the third arrives, and the 40-byte frame marked
            // final after the loop; only the first carries the text or binary opcode.
            if (frame != null)
            {
              frame.SetFinal(false);
              await SendPacketAsync(frame);
              transferredBytes += frameLength;
              frame = null;
            }

            frame = new WebSocketFrame(WebSocketVersion, opcode, true, readBuffer, 0, bytesRead, -1);
            opcode = OpContinuation;
            frameLength = bytesRead;
          }

          if (compressionEnabled)
          {
            if (deflater == null)
            {
              deflater = new MessageDeflater();
            }
            byte[] compressed = await deflater.CompressAsync(collected.ToArray(), 0, collected.Count(), false);
            compressed = MessageDeflater.StripTrailer(compressed);
            if (clientNoContextTakeover)
            {
              deflater = null;
            }
            collected.Clear();

            if (compressed.Length != 0)
            {
              frame = new WebSocketFrame(WebSocketVersion, opcode, true, compressed, 0, compressed.Length, maxFrameSize);
              frame.SetCompressed(true);
              frameLength = compressed.Length;
            }
          }

          // If the source yields no bytes, frame stays null and nothing is sent.
          if (frame != null)
          {
            frame.SetFinal(true);
            await SendPacketAsync(frame);
            transferredBytes += frameLength;
          }
        }
        catch (System.IO.IOException readError)
        {
          // Read failures become code 305 carrying the original message.
          throw new OAuthException(305, "Cannot read from stream: " + OAuthException.FormatMessage(readError));
        }
      }
      finally
      {

        try
        {
          if (closeSource && source != null)
          {
            source.Close();
          }
        }
        catch (System.IO.IOException) { }
      }
    }

    /// <summary>
    /// Forwards log entries to the component; without one they are dropped.
    /// </summary>
    public override void LogEvent(int level, String message, String category)
    {
      if (component != null)
      {
        component.FireLog(level, message, category);
      }
    }

    /// <summary>
    /// Delivers every complete line the reader holds, each as a DataIn event with opcode 0; the
    /// flag the reader fills in goes out as the event's last argument.
    /// </summary>
    private async Task ProcessLinesAsync()
    {
      bool[] lineFlags = new bool[1];

      while (true)
      {
        byte[] line = lineReader.ReadLine(lineFlags);
        if (line == null)
        {
          break;
        }
        await NotifyDataInAsync(0, line, false, lineFlags[0]);
      }

    }

    /// <summary>
    /// Checks the 101 response headers: Upgrade must contain websocket and Connection must contain
    /// upgrade, compared case-insensitively, and Sec-WebSocket-Accept must contain the base64 hash
    /// of secWebSocketKey joined with the fixed handshake GUID. A returned Sec-WebSocket-Protocol
    /// must occur within the requested subProtocol, whose value it then replaces. It also decides
    /// whether compression is on.
    /// </summary>
    private bool ValidateHandshake()
    {
      HeaderEntry header = HeaderParser.Find(responseHeaders, "Upgrade");
      if (header == null)
      {
        return false;
      }
      String value = header.GetValue().ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (value.IndexOf("websocket", StringComparison.Ordinal) < 0)
      {
        return false;
      }
      header = HeaderParser.Find(responseHeaders, "Connection");
      if (header == null)
      {
        return false;
      }
      value = header.GetValue().ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (value.IndexOf("upgrade", StringComparison.Ordinal) < 0)
      {
        return false;
      }

      // The key is the one WriteHandshakeHeaders generated for this request, so validation relies
      // on those headers having been written.
      Byte[] acceptHash = StringUtil.ToBytes(secWebSocketKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
      acceptHash = StringUtil.Hash(7, acceptHash);
      header = HeaderParser.Find(responseHeaders, "Sec-WebSocket-Accept");
      if (header == null)
      {
        return false;
      }
      value = header.GetValue().ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (value.IndexOf(StringUtil.ToBase64(acceptHash).ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0)
      {
        return false;
      }

      header = HeaderParser.Find(responseHeaders, "Sec-WebSocket-Protocol");
      if (header != null)
      {
        value = header.GetValue().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        // Example: requesting "chat, superchat" and receiving "chat" passes because the server
        // value is found inside the requested text; a protocol returned when none was requested
        // fails.
        if (IsNullOrEmpty(subProtocol) || subProtocol.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(value, StringComparison.Ordinal) < 0)
        {
          return false;
        }
        subProtocol = header.GetValue();
      }

      // Compression is reset on every handshake and turns on only when this side offered it and
      // the server's extension header names permessage-deflate; serverNoContextTakeover follows
      // whether that header also names server_no_context_takeover.
      compressionEnabled = false;
      header = HeaderParser.Find(responseHeaders, "Sec-WebSocket-Extensions");
      if (header != null)
      {
        value = header.GetValue().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if (extensionFlags != 0 && value.Contains("permessage-deflate"))
        {
          compressionEnabled = true;
          serverNoContextTakeover = value.Contains("server_no_context_takeover");
          clientNoContextTakeover = true;
          LogEvent(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
        }
      }
      return true;
    }
    /// <summary>
    /// Writes one frame and its fragments with blocking sends. Queued non-blocking output is
    /// drained first so frames keep their order, and concurrent callers wait on the sending flag. A
    /// send failure disconnects the socket and throws code 4001.
    /// </summary>
    private async Task SendPacketAsync(WebSocketFrame frame)
    {
      if (frame == null)
      {
        return;
      }

      if (pendingOutput.Count() > 0)
      {
        ResetTimer();

        // Waits until the base connection is ready before pushing one queued chunk.
        while (!IsReadyToSend())
        {
          await DoEventsAsync();
        }

        await ProcessFramesAsync(null, 0, 0);
      }

      while (sending)
      {
        await DoEventsAsync();
      }

      lock (syncRoot)
      {
        sending = true;
      }

      try
      {
        Exception sendError = null;

        try
        {
          // The frame's own bytes go first, then each fragment it holds, in order.
          await SendBytesAsync(frame.ToBytes(), 1);
        }
        catch (Exception error)
        {
          sendError = error;
        }

        if (sendError != null)
        {
          await DisconnectAsync(false, false);

          throw new OAuthException(sendError, 4001, "Error sending packet: " + OAuthException.FormatMessage(sendError));
        }

        for (int fragmentIndex = 0; fragmentIndex < frame.FragmentCount(); fragmentIndex++)
        {
          try
          {
            await SendBytesAsync(frame.GetFragment(fragmentIndex).ToBytes(), 1);
          }
          catch (Exception error)
          {
            sendError = error;
          }

          if (sendError != null)
          {
            await DisconnectAsync(false, false);

            throw new OAuthException(sendError, 4001, "Error sending packet: " + OAuthException.FormatMessage(sendError));
          }
        }
      }
      finally
      {
        // Cleared even after a failure so waiting senders can continue.
        sending = false;
      }
    }

    /// <summary>
    /// Adds the given range to pendingOutput and tries to write the head chunk through the base
    /// WriteAsync. The chunk is removed only after a full write; on code 135 the bytes the base
    /// reports as written are skipped so the next attempt resumes inside the chunk,
    /// readyToSendPending is set, and the error is rethrown for the caller to handle.
    /// </summary>
    private async Task ProcessFramesAsync(Byte[] data, int offset, int length)
    {
      while (processingFrames)
      {
        await DoEventsAsync();
      }

      try
      {
        processingFrames = true;

        if (data != null && length > 0)
        {
          pendingOutput.Enqueue(StringUtil.Copy(data, offset, length));
        }

        if (pendingOutput.Count() > 0)
        {
          try
          {
            byte[] chunk = pendingOutput.Peek();
            await base.WriteAsync(chunk, 0, chunk.Length);
            pendingOutput.Dequeue();
          }
          catch (OAuthException writeError)
          {
            if (writeError.GetCode() == 135)
            {
              int sent = base.GetTransferredBytes();
              if (sent > 0)
              {
                pendingOutput.Skip(sent);
              }
              readyToSendPending = true;
            }
            throw writeError;
          }
        }
      }
      finally
      {
        processingFrames = false;
      }
    }

    protected internal override void OnStarting()
    {
      base.OnStarting();
    }


    /// <summary>
    /// Raises DataIn on the component with the opcode, payload, final flag and last flag; nothing
    /// happens without a component.
    /// </summary>
    protected internal virtual async
      Task
      NotifyDataInAsync(int opcode, Byte[] data, bool isFinal, bool isMasked)
    {

      if (component != null)
      {
        component.FireDataIn(opcode, data, isFinal, isMasked);
      }
    }
    protected internal virtual void NotifyPing(Byte[] payload, bool isPong)
    {
      if (component != null)
      {
        component.FirePing(payload, isPong);
      }
    }

    /// <summary>
    /// Reports a close three ways: a ConnectionStatus event, a log line and the Disconnected event.
    /// </summary>
    public virtual void NotifyDisconnected(int code, String description)
    {
      NotifyConnectionStatus("Websocket disconnected.", code, description, "");

      Log("WebSocket Connection Closed: " + description, LogInfo);
      if (component != null)
      {
        component.FireDisconnected(code, description);
      }

    }
    /// <summary>
    /// Adds the upgrade headers to the outgoing request. A new 16-byte random key is generated for
    /// every request and kept for ValidateHandshake, and an empty origin is sent as the literal
    /// text null. With extensionFlags nonzero, permessage-deflate is offered without context
    /// takeover in both directions and both takeover flags are set back to true.
    /// </summary>
    protected internal override void WriteHandshakeHeaders(FtpLogging.TextBuilder request)
    {
      request.Append("Upgrade: websocket").Append(LineBreak);

      if (useKeepAlive)
      {
        request.Append("Connection: Upgrade,Keep-Alive").Append(LineBreak);
      }
      else
      {
        request.Append("Connection: Upgrade").Append(LineBreak);
      }

      secWebSocketKey = StringUtil.ToBase64(BlockPadding.RandomBytes(16));
      request.Append("Sec-WebSocket-Key: " + secWebSocketKey).Append(LineBreak);
      request.Append("Sec-WebSocket-Version: " + WebSocketVersion.ToString()).Append(LineBreak);

      if (!IsNullOrEmpty(subProtocol))
      {
        request.Append("Sec-WebSocket-Protocol: " + subProtocol).Append(LineBreak);
      }

      request.Append("Origin: " + ((IsNullOrEmpty(origin)) ? "null" : origin)).Append(LineBreak);

      if (extensionFlags != 0)
      {
        clientNoContextTakeover = true;
        serverNoContextTakeover = true;
        request.Append("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").Append(LineBreak);
      }

    }

    /// <summary>
    /// Entry point for received bytes. While connected or closing they join receiveBuffer and
    /// frames are parsed and handled in a loop; while connecting in connectionMode 3 they are only
    /// stored, with a line ending added on the final part; otherwise the base HTTP handling takes
    /// them. Exceptions go to HandleError instead of propagating.
    /// </summary>
    public override async Task SendRawAsync(byte[] data, bool final)
    {
      try
      {
        if (state == StateConnected || state == StateClosing)
        {
          receiveBuffer.Append(data);
          int consumed;

          do
          {
            // Parse reads from the start of the buffer and returns how many bytes it used, which
            // are removed so the next pass starts at unparsed data; the loop ends when nothing was
            // consumed or the buffer is empty.
            consumed = incomingFrame.Parse(receiveBuffer.ToArray(), 0);
            receiveBuffer.Remove(0, consumed);
            // A frame that is neither complete nor holding partial data needs more bytes, so
            // parsing stops until the next call.
            if (!incomingFrame.IsComplete() && !incomingFrame.HasData())
            {
              break;
            }
            if (!incomingFrame.IsComplete() && bufferMessage)
            {
              continue;
            }

            switch (incomingFrame.GetOpcode())
            {
              case OpPong:
                // Kept so SendPingAsync can compare it with the payload it sent.
                lastPong = incomingFrame.GetPayload();
                NotifyPing(lastPong, true);
                break;
              case OpPing:
                byte[] pingPayload = incomingFrame.GetPayload();
                NotifyPing(pingPayload, false);
                // Each ping is answered at once with a pong carrying the same payload.
                await SendPacketAsync(new WebSocketFrame(WebSocketVersion, OpPong, true, pingPayload, 0, pingPayload.Length, -1));
                break;
              case OpClose:

                // Closing means this side sent its close frame first; the peer's reply completes
                // the handshake and ends the wait in OpenConnection(false).
                if (state == StateClosing)
                {
                  NotifyDisconnected(closeCode, closeReason);
                  state = StateClosed;
                  await DisconnectAsync(false, false);
                }
                else
                {
                  // Peer-started close: the first two payload bytes hold the status code and the
                  // rest the UTF-8 reason, so a two-byte payload carrying 1001 gives code 1001
                  // with the text from GetCloseReason(1001). A 1000 close frame is sent back, and
                  // a failure to send it is ignored because the socket is disconnected next
                  // anyway.
                  state = StateClosing;
                  closeCode = 1000;
                  closeReason = WebSocketFrame.GetCloseReason(closeCode);

                  byte[] closePayload = incomingFrame.GetPayload();
                  if (closePayload != null && closePayload.Length != 0)
                  {
                    closeCode = (int)WebSocketFrame.ReadNumber(closePayload, 0, 2);
                    closeReason = StringUtil.FromUtf8(closePayload, 2, closePayload.Length - 2);
                    if (IsNullOrEmpty(closeReason))
                    {
                      closeReason = WebSocketFrame.GetCloseReason(closeCode);
                    }
                  }

                  try
                  {
                    await SendPacketAsync(WebSocketFrame.CreateCloseFrame(WebSocketVersion, 1000, WebSocketFrame.GetCloseReason(1000), true));
                  }
                  catch (Exception) { }
                  NotifyDisconnected(closeCode, closeReason);
                  state = StateClosed;
                  await DisconnectAsync(false, false);
                }
                break;

              default:

                // A complete frame yields its whole payload; a partial one hands out the bytes
                // received so far through TakeData.
                byte[] payload = null;

                if (incomingFrame.IsComplete())
                {
                  payload = incomingFrame.GetPayload();
                }
                else
                {
                  payload = incomingFrame.TakeData();
                }

                // Compressed data is inflated only as a whole, so partial pieces wait in
                // fragmentBuffer and the complete frame's payload is appended to them;
                // AppendTrailer restores the flush tail that the sender removes before inflation.
                if (compressionEnabled && incomingFrame.IsCompressed())
                {
                  if (!incomingFrame.IsComplete())
                  {
                    if (fragmentBuffer == null)
                    {
                      fragmentBuffer = new ByteCollector();
                    }
                    fragmentBuffer.Add(payload, 0, payload.Length);
                    break;
                  }
                  else
                  {
                    if (fragmentBuffer != null)
                    {
                      fragmentBuffer.Add(payload, 0, payload.Length);
                      payload = fragmentBuffer.ToArray();
                      fragmentBuffer.Clear();
                    }
                    if (inflater == null)
                    {
                      inflater = new MessageInflater();
                    }
                    payload = MessageDeflater.AppendTrailer(payload);
                    payload = inflater.Decompress(payload, 0, payload.Length);
                    if (serverNoContextTakeover)
                    {
                      inflater = null;
                    }
                  }
                }


                // Stream write errors are reported through HandleError but do not stop event
                // delivery.
                try
                {
                  if (incomingStream != null)
                  {
                    incomingStream.Write(payload);
                  }
                }
                catch (Exception streamError)
                {
                  HandleError(streamError);
                }

                int opcode = incomingFrame.GetOpcode();

                bool isFinal = incomingFrame.IsComplete();

                // An empty partial piece raises no event.
                if ((payload.Length == 0) && (false == isFinal))
                {
                  break;
                }

                // In line mode payloads feed the line reader, and only complete lines raise
                // DataIn, so frame boundaries and opcodes are not reported.
                if (lineReader.IsEnabled())
                {
                  lineReader.Append(payload);
                  await ProcessLinesAsync();
                  break;
                }

                await NotifyDataInAsync(opcode, payload, isFinal, false);

                break;
            }

            // A complete frame is reset for the next one; a partial frame keeps its header state
            // but drops the data already delivered.
            if (incomingFrame.IsComplete())
            {
              incomingFrame.Reset();
            }
            else
            {
              incomingFrame.ClearData();
            }
          } while (consumed > 0 && receiveBuffer.Count() > 0);
        }
        else if (state == StateConnecting && connectionMode == 3)
        {
          receiveBuffer.Append(data);

          if (!final)
            return;

          receiveBuffer.Append(Defaults.LineEnding);
        }
        else
        {
          await base.SendRawAsync(data, final);
        }
      }
      catch (Exception error)
      {
        // Errors that are not OAuthException are wrapped before HandleError.
        HandleError((error is OAuthException) ? (OAuthException)error : new OAuthException(error));
      }
    }
    public virtual void NotifyConnected(int code, String description)
    {
      Log("WebSocket Connection Complete", LogInfo);
      if (component != null)
      {
        component.FireConnected(code, description);
      }
    }
    public override void NotifyConnectionStatus(String connectionEvent, int code, String description, String details)
    {
      if (component != null)
      {
        component.FireConnectionStatus(connectionEvent, code, description);
      }
    }





    /// <summary>
    /// Raises Disconnected once unless the session is already closed, using the stored close code
    /// while closing and 1001 otherwise, then marks the session closed.
    /// </summary>
    public override async Task CloseAsync(int code, String description)
    {
      if (state == StateClosing)
      {
        NotifyDisconnected(closeCode, closeReason);
      }
      else if (state != StateClosed)
      {
        NotifyDisconnected(1001, WebSocketFrame.GetCloseReason(1001));
      }
      state = StateClosed;
    }

    private static bool IsNullOrEmpty(String value)
    {
      return (value == null || !(value.Length > 0));
    }

    public override void NotifyError(int code, String description)
    {
      if (component != null)
      {
        component.FireError(code, description);
      }
    }
    public override void NotifyHeader(String field, String value)
    {
      if (component != null)
      {
        component.FireHeader(field, value);
      }
    }

    /// <summary>
    /// Pushes at most one queued chunk, then fires ReadyToSend if one is owed. Code 135 means the
    /// socket cannot take more yet, so the method returns quietly and ReadyToSend waits for a later
    /// flush. Does nothing unless connected.
    /// </summary>
    public override async Task FlushPendingAsync()
    {
      if (state != StateConnected)
      {
        return;
      }
      if (pendingOutput != null && pendingOutput.Count() > 0)
      {
        try
        {
          await ProcessFramesAsync(null, 0, 0);
        }
        catch (OAuthException flushError)
        {
          if (flushError.GetCode() == 135)
          {
            return;
          }
          throw flushError;
        }
      }
      if (component != null && readyToSendPending)
      {
        readyToSendPending = false;
        component.FireReadyToSend();
      }

    }
    public override void NotifyRedirect(String location, bool[] accept)
    {
      if (component != null)
      {
        component.FireRedirect(location, accept);
      }
    }
    public override void NotifySetCookie(String name, String value, String expires, String domain, String path, bool secure)
    {
      if (component != null)
      {
        component.FireSetCookie(name, value, expires, domain, path, secure);
      }
    }
  }
}
