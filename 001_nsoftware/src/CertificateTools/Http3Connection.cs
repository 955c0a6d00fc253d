/*
 * Runs an HTTP/3 client session over a QUIC connection for an HttpClient2 owner.
 * OpenControlStreams connects and opens the local control, encoder and decoder streams;
 * BuildRequestHeaders, OpenRequestStream, SendHeadersFrame and SendRequestBody then send a request
 * on a bidirectional stream. OnStreamData buffers incoming bytes per stream, identifies the peer's
 * unidirectional streams by their first byte, feeds QPACK instructions to the shared
 * FieldSectionCodec and parses frames on other streams for HandleFrame, which turns headers and
 * data into transfer events on the owner. The remaining overrides forward QUIC events and log
 * lines to the owner.
 */
using System;
using System.Collections;
using System.Text;
using Asn1Support;

namespace CertificateTools {
internal class Http3Connection : QuicConnection
{
    /// <summary>
    /// Stream type values that begin each unidirectional stream, one byte ahead of any frames or
    /// instructions.
    /// </summary>
    private const int ControlStreamType = 0;
    private const int PushStreamType = 1;
    private const int EncoderStreamType = 2;
    private const int DecoderStreamType = 3;
    /// <summary>
    /// Application close code for a normal shutdown; OnClosed does not report a close with this
    /// code as an exception.
    /// </summary>
    private const int H3NoError = 256;

    private HttpClient2 client;

    /// <summary>
    /// Encodes request field sections and decodes response ones. Every Reset creates a new codec,
    /// so table state is not carried over between connections.
    /// </summary>
    private FieldSectionCodec fieldCodec;

    private bool dynamicTableEnabled;
    /// <summary>
    /// Stream ids for the three local and three peer unidirectional streams; -1 means not opened
    /// yet, and GetStreamName compares against them to label log lines.
    /// </summary>
    private long ourControlStreamId = -1L;
    private long peerControlStreamId = -1L;
    private long ourEncoderStreamId = -1L;
    private long peerEncoderStreamId = -1L;
    private long ourDecoderStreamId = -1L;
    private long peerDecoderStreamId = -1L;
    /// <summary>
    /// Maps a peer push stream id to the push id read from that stream's header.
    /// </summary>
    private Hashtable pushStreams = new Hashtable();
    /// <summary>
    /// Sent in a MAX_PUSH_ID frame on the control stream only when it is above zero.
    /// </summary>
    private long maxPushId = 2147483647L;
    /// <summary>
    /// Local QPACK limits, advertised in SETTINGS and passed to the codec with the flag true by
    /// OpenControlStreams.
    /// </summary>
    private long qpackMaxTableCapacity = 1048576L;
    private long qpackMaxBlockedStreams = 10L;
    /// <summary>
    /// Taken from the peer's SETTINGS frame; stays -1 until one arrives.
    /// </summary>
    private long peerMaxFieldSectionSize = -1L;
    /// <summary>
    /// Flat name, value list that is refilled for each PUSH_PROMISE frame.
    /// </summary>
    private ObjectList pushPromiseHeaders = new ObjectList();
    /// <summary>
    /// Holds the bytes received on each stream that are not yet parsed. An entry also marks that
    /// the stream's first chunk, including any type byte, has already been handled.
    /// </summary>
    private Hashtable streamBuffers = new Hashtable();
    /// <summary>
    /// Open request stream ids, stored as both key and value so the table works as a set.
    /// </summary>
    private Hashtable requestStreams = new Hashtable();
    /// <summary>
    /// Content-Length of the current response, or -1 when absent. It is shared across streams, so
    /// it reflects the last HEADERS frame handled.
    /// </summary>
    private long contentLength = -1L;
    private long quicVersion = 1L;

    /// <summary>
    /// Initialize then applies the fixed connection options and clears the per-connection state.
    /// </summary>
    public Http3Connection(HttpClient2 owner)
        : base(null, owner.GetComponent())
    {
        client = owner;
        Initialize();
    }

    public long GetMaxPushId()
    {
        return maxPushId;
    }

    public void SetMaxPushId(long value)
    {
        maxPushId = value;
    }

    public bool GetDynamicTableEnabled()
    {
        return dynamicTableEnabled;
    }

    public void SetDynamicTableEnabled(bool value)
    {
        dynamicTableEnabled = value;
    }

    public void SetConnected(bool connected)
    {
        if (connected)
        {
            OpenControlStreams();
        }
        else
        {
            CloseConnection();
        }
    }

    /// <summary>
    /// The order matters. Reset clears any earlier connection's state before Connect, the control
    /// stream carries SETTINGS as its first frame, and the encoder and decoder streams each start
    /// with their one-byte type before any instruction is sent on them.
    /// </summary>
    public void OpenControlStreams()
    {
        Reset();
        Config("ConnectionTimeout=" + client.GetTimeout().ToString());
        localHost = client.GetLocalHost();
        Connect(client.GetRemoteHost(), client.GetRemotePort());
        ourControlStreamId = OpenUnidirectionalStream();
        ObjectList frames = new ObjectList();
        SettingsFrame2 settings = new SettingsFrame2();
        settings.SetQpackMaxTableCapacity(qpackMaxTableCapacity);
        settings.SetQpackMaxBlockedStreams(qpackMaxBlockedStreams);
        frames.Add(settings);
        if (GetMaxPushId() > 0L)
        {
            MaxPushIdFrame maxPushIdFrame = new MaxPushIdFrame();
            maxPushIdFrame.SetMaxPushId(GetMaxPushId());
            frames.Add(maxPushIdFrame);
        }
        // Stream type 0 makes SendFrames prefix the control stream type byte ahead of SETTINGS
        // and, when maxPushId is above zero, ahead of MAX_PUSH_ID.
        SendFrames(ourControlStreamId, frames, 0, false);
        ourEncoderStreamId = OpenUnidirectionalStream();
        byte[] streamType = new byte[]{2};
        SendBytes(ourEncoderStreamId, streamType, 0, 1);
        ourDecoderStreamId = OpenUnidirectionalStream();
        streamType = new byte[]{3};
        SendBytes(ourDecoderStreamId, streamType, 0, 1);
        Log(3, "Open Our Encoder Stream(id=" + ourEncoderStreamId.ToString() + ")", "Info");
        Log(3, "Open Our Decoder Stream(id=" + ourDecoderStreamId.ToString() + ")", "Info");
        // Local limits reach the codec only after the streams exist, with the flag true;
        // HandleFrame later passes the peer's limits with false.
        fieldCodec.SetTableLimits(true, qpackMaxTableCapacity, qpackMaxBlockedStreams);
    }

    public void CloseConnection()
    {
        Disconnect();
    }

    /// <summary>
    /// Returns a flat list that alternates name and value: the four pseudo-headers first, then the
    /// owner's ordinary headers. For :authority the port is appended only when it differs from the
    /// scheme default, so https on port 443 gives just the host, while port 8443 gives host:8443.
    /// </summary>
    public ObjectList BuildRequestHeaders(string scheme, string method, string path)
    {
        ObjectList headers = new ObjectList();
        headers.Add(":method");
        headers.Add(method.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
        headers.Add(":scheme");
        headers.Add(scheme);
        headers.Add(":path");
        headers.Add(path);
        headers.Add(":authority");
        int defaultPort = (scheme.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("https") ? 443 : 80);
        headers.Add(client.GetHost() + (client.GetPort() == defaultPort ? "" : ":" + client.GetPort().ToString()));
        // Each header line is split at its first colon, and lines without one are skipped. Host is
        // dropped because :authority already carries it, and Connection is dropped as well.
        foreach (string line in StringUtil.Split(client.BuildHeaderText(method, false), LineBreak))
        {
            int colon = line.IndexOf(":", StringComparison.Ordinal);
            if (colon >= 0)
            {
                string name = StringUtil.Substring(line, 0, colon).Trim();
                string value = StringUtil.SubstringFrom(line, colon + 1).Trim();
                if (!StringUtil.EqualsIgnoreCase(name, "Host") && !StringUtil.EqualsIgnoreCase(name, "Connection"))
                {
                    headers.Add(name);
                    headers.Add(value);
                }
            }
        }
        return headers;
    }

    /// <summary>
    /// Registering the new bidirectional stream in requestStreams lets OnStreamData accept frames
    /// on it and lets GetStreamName label it.
    /// </summary>
    public long OpenRequestStream()
    {
        long streamId = OpenBidirectionalStream();
        IDictionary streams = requestStreams;
        object key = streamId;
        object value = streamId;
        ThreadWaiter.SetItem(streams, key, value);
        return streamId;
    }

    /// <summary>
    /// Any encoder instructions produced while encoding are sent on our encoder stream before the
    /// HEADERS frame, so the peer has the table entries the field section refers to. fin ends the
    /// request stream with this frame, as for a request with no body.
    /// </summary>
    public void SendHeadersFrame(long streamId, ObjectList headers, bool fin)
    {
        FrameBuffer fieldSection = new FrameBuffer();
        FrameBuffer encoderInstructions = new FrameBuffer();
        fieldCodec.EncodeFieldSection(headers, encoderInstructions, fieldSection);
        if (encoderInstructions.GetLength() > 0)
        {
            SendBytes(ourEncoderStreamId, encoderInstructions.ToArray(), 0, encoderInstructions.GetLength());
        }
        HeadersFrame headersFrame = new HeadersFrame();
        headersFrame.SetEncodedFieldSection(fieldSection.ToArray());
        Log(3, "==> stream id: " + streamId.ToString() + ", frame: " + headersFrame.ToString(), "Frame");
        PacketBuffer packet = new PacketBuffer();
        headersFrame.WriteFrame(packet);
        BeginSend(streamId, packet.ToArray(), 0, packet.GetLength(), fin);
    }

    /// <summary>
    /// Sends the body as DATA frames read in chunks of up to 5242880 bytes. The stream is marked
    /// finished on a short read, or otherwise with a trailing empty DATA frame. Example: a
    /// 12582912-byte body gives chunks of 5242880, 5242880 and 2097152; the last one is short, so
    /// it carries fin and no empty frame follows. A body of exactly 5242880 bytes gives one full
    /// frame, then an empty frame with fin.
    /// </summary>
    public void SendRequestBody(long streamId, ByteStream body, bool closeBody)
    {
        try
        {
            client.LogVerbose("Sending Body", "Info");
            int count = 0;
            bool finSent = false;
            byte[] buffer = null;
            buffer = new byte[5242880];
            while ((count = body.ReadRange(buffer, 0, buffer.Length)) > 0)
            {
                if (client.GetLogLevel() >= 3)
                {
                    client.LogDebug(StringUtil.BytesToString(StringUtil.FormatDump(8, buffer, 0, count, true)), "RequestBody");
                }
                DataFrame dataFrame = new DataFrame();
                // A full buffer is handed over as is, because SetData copies it; a partial buffer
                // is trimmed to count bytes first.
                dataFrame.SetData((count == buffer.Length ? buffer : StringUtil.CopyRange(buffer, 0, count)));
                finSent = (count < buffer.Length);
                SendFrame(streamId, dataFrame, -1, finSent);
            }
            if (!finSent)
            {
                // Nothing sent so far ended the stream, so an empty DATA frame ends it.
                DataFrame lastFrame = new DataFrame();
                lastFrame.SetData(new byte[0]);
                SendFrame(streamId, lastFrame, -1, true);
            }
        }
        catch (Exception ex)
        {
            string message = "Failed to send body: " + NativeException.GetMessage(ex);
            throw new NativeException(ex, 151, message);
        }
        finally
        {
            // When the caller asked for it, the body is closed even after a failure, and an
            // IOException from Close is ignored so it cannot replace the original exception.
            if (closeBody)
            {
                try
                {
                    body.Close();
                }
                catch (System.IO.IOException)
                {
                }
            }
            client.LogVerbose("Finished sending body", "Info");
        }
    }

    /// <summary>
    /// Closes the stream with code 256, the no-error value, and removes it from the request set.
    /// </summary>
    public void ReleaseRequestStream(long streamId)
    {
        CloseStream(streamId, 256L);
        requestStreams.Remove(streamId);
    }

    /// <summary>
    /// Runs once from the constructor; OpenControlStreams repeats only the Reset part before each
    /// connect.
    /// </summary>
    public void Initialize()
    {
        SetKeepAlive(true);
        SetTargetHost("h3");
        SetMaxCloseDelay(0);
        Reset();
    }

    public void Detach()
    {
        client = null;
    }

    /// <summary>
    /// Replaces the codec, forgets every stream id, buffer and push mapping, and clears the content
    /// length so the next connection starts fresh.
    /// </summary>
    private void Reset()
    {
        fieldCodec = new FieldSectionCodec(this);
        SetLogLevel(dynamicTableEnabled ? client.GetLogLevel() : 0);
        SetVersionNumber((int)quicVersion);
        ourControlStreamId = -1L;
        peerControlStreamId = -1L;
        ourEncoderStreamId = -1L;
        peerEncoderStreamId = -1L;
        ourDecoderStreamId = -1L;
        peerDecoderStreamId = -1L;
        pushStreams.Clear();
        streamBuffers.Clear();
        requestStreams.Clear();
        contentLength = -1L;
    }

    /// <summary>
    /// Writes every frame into one packet, preceded by a stream type byte when streamType is not
    /// negative, and sends it in a single BeginSend so the frames go out in order. The log text has
    /// one entry per frame.
    /// </summary>
    private void SendFrames(long streamId, ObjectList frames, int streamType, bool fin)
    {
        PacketBuffer packet = new PacketBuffer();
        if (streamType >= 0)
        {
            packet.WriteByte(streamType);
        }
        StringBuilder logText = new StringBuilder();
        for (int i = 0; i < frames.Count; i++)
        {
            Http3Frame frame = (Http3Frame)frames[i];
            frame.WriteFrame(packet);
            if (i > 0)
            {
                logText.Append(LineBreak);
            }
            logText.Append("Sending (StreamId:" + streamId.ToString() + ", StreamName:" + GetStreamName(streamId) + ")\r\n==> " + frame.ToString());
        }
        BeginSend(streamId, packet.ToArray(), 0, packet.GetLength(), fin);
        Log(3, logText.ToString(), "Info");
    }

    /// <summary>
    /// Single-frame form of SendFrames; SendRequestBody passes -1 because request streams carry no
    /// type byte.
    /// </summary>
    private void SendFrame(long streamId, Http3Frame frame, int streamType, bool fin)
    {
        PacketBuffer packet = new PacketBuffer();
        if (streamType >= 0)
        {
            packet.WriteByte(streamType);
        }
        frame.WriteFrame(packet);
        BeginSend(streamId, packet.ToArray(), 0, packet.GetLength(), fin);
        Log(3, "Sending (StreamId:" + streamId.ToString() + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
        Log(3, "==> " + frame.ToString(), "Frame");
    }

    /// <summary>
    /// Dispatches on frame type. SETTINGS (4) records the peer's limits, HEADERS (1) and DATA (0)
    /// drive the owner's transfer events, and PUSH_PROMISE (5) is decoded into pushPromiseHeaders.
    /// Other types, such as GOAWAY, are only logged.
    /// </summary>
    private void HandleFrame(long streamId, Http3Frame frame)
    {
        Log(3, "Receiving (StreamId:" + streamId.ToString() + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
        Log(3, "<== " + frame.ToString(), "Frame");
        switch ((int)frame.GetFrameType())
        {
            case 4:
                {
                    SettingsFrame2 settings = (SettingsFrame2)frame;
                    peerMaxFieldSectionSize = settings.GetMaxFieldSectionSize();
                    // The peer's limits go to the codec with the flag false, the counterpart of
                    // the local limits set in OpenControlStreams.
                    fieldCodec.SetTableLimits(false, settings.GetQpackMaxTableCapacity(), settings.GetQpackMaxBlockedStreams());
                    break;
                }

            case 1:
                {
                    ObjectList headers = new ObjectList();
                    PacketBuffer decoderInstructions = new PacketBuffer();
                    fieldCodec.DecodeFieldSection(((HeadersFrame)frame).GetEncodedFieldSection(), headers, streamId, decoderInstructions);
                    // Decoder instructions produced while decoding are sent synchronously on our
                    // decoder stream before the headers are delivered.
                    if (decoderInstructions.GetLength() > 0)
                    {
                        SendSync(ourDecoderStreamId, decoderInstructions.ToArray(), 0, decoderInstructions.GetLength(), false);
                    }
                    // Each name, value pair is delivered as a separate event 0, with :status
                    // first. Event 1 then follows all the headers, and event 3 follows at once
                    // when the response has nothing more to come.
                    MoveStatusToFront(headers);
                    ObjectList header = new ObjectList();
                    for (int i = 0; i < headers.Count; i += 2)
                    {
                        header.Clear();
                        header.Add(headers[i]);
                        header.Add(headers[i + 1]);
                        client.OnTransferEvent(0, header);
                    }
                    // Content-Length must be read before IsResponseComplete, which compares the
                    // received bytes against it.
                    ReadContentLength(headers);
                    client.OnTransferEvent(1, "");
                    if (IsResponseComplete(streamId))
                    {
                        client.OnTransferEvent(3, "");
                    }
                    break;
                }

            case 0:
                // Each DATA payload is delivered as event 2. Completion is checked after every
                // frame, so event 3 fires when the stream has finished or Content-Length bytes
                // have arrived.
                client.OnTransferEvent(2, ((DataFrame)frame).GetData());
                if (IsResponseComplete(streamId))
                {
                    client.OnTransferEvent(3, "");
                }
                break;

            case 5:
                // Cleared first, so only the latest promise's headers are kept.
                pushPromiseHeaders.Clear();
                PacketBuffer pushDecoderInstructions = new PacketBuffer();
                fieldCodec.DecodeFieldSection(((PushPromiseFrame)frame).GetEncodedFieldSection(), pushPromiseHeaders, streamId, pushDecoderInstructions);
                if (pushDecoderInstructions.GetLength() > 0)
                {
                    SendSync(ourDecoderStreamId, pushDecoderInstructions.ToArray(), 0, pushDecoderInstructions.GetLength(), false);
                }
                break;
        }
    }

    private string GetStreamName(long streamId)
    {
        if (streamId == ourControlStreamId)
        {
            return "Our Control Stream";
        }
        if (streamId == peerControlStreamId)
        {
            return "Peer Control Stream";
        }
        if (streamId == ourEncoderStreamId)
        {
            return "Our Encoder Stream";
        }
        if (streamId == peerEncoderStreamId)
        {
            return "Peer Encoder Stream";
        }
        if (streamId == ourDecoderStreamId)
        {
            return "Our Decoder Stream";
        }
        if (streamId == peerDecoderStreamId)
        {
            return "Peer Decoder Stream";
        }
        if (requestStreams.ContainsKey(streamId))
        {
            return "Request/Response Stream";
        }
        if (pushStreams.ContainsKey(streamId))
        {
            return "Push Stream";
        }
        return "Unknown stream";
    }

    /// <summary>
    /// Moves the :status pair to the front of the flat list so the owner sees the status before the
    /// other headers. Example: [date, x, :status, 200] has index 2 and becomes [:status, 200, date,
    /// x]. Index 0 needs no move, and -1, meaning no status, leaves the list unchanged.
    /// </summary>
    private void MoveStatusToFront(ObjectList headers)
    {
        int index = headers.IndexOf(":status");
        if (index > 0)
        {
            string status = (string)headers[index + 1];
            headers.RemoveAt(index + 1);
            headers.RemoveAt(index);
            headers.InsertAt(":status", 0);
            headers.InsertAt(status, 1);
        }
    }

    /// <summary>
    /// Keeps the last content-length header found, compared case-insensitively, or -1 if there is
    /// none.
    /// </summary>
    private void ReadContentLength(ObjectList headers)
    {
        contentLength = -1L;
        for (int i = 0; i < headers.Count; i += 2)
        {
            if (StringUtil.EqualsIgnoreCase((string)headers[i], "content-length"))
            {
                contentLength = StringUtil.ParseLong((string)headers[i + 1]);
            }
        }
    }

    /// <summary>
    /// A stream that is no longer known counts as finished, and unparsed buffered bytes mean more
    /// frames are pending. Otherwise a received FIN ends the response, as does a positive
    /// Content-Length that the received byte count has reached. Example: Content-Length 1000 with
    /// 1000 bytes received and an empty buffer returns true even before FIN.
    /// </summary>
    private bool IsResponseComplete(long streamId)
    {
        QuicStream stream = FindStream(streamId);
        if (stream == null)
        {
            return true;
        }
        PacketBuffer buffer = (PacketBuffer)ThreadWaiter.GetItem(streamBuffers, streamId);
        if (buffer != null && buffer.GetLength() > 0)
        {
            return false;
        }
        if (stream.IsFinReceived())
        {
            return true;
        }
        if (contentLength > 0L && client.GetBytesReceived() >= contentLength)
        {
            return true;
        }
        return false;
    }

    public void Log(int level, string message, string category)
    {
        client.OnLog(level, message, category);
    }

    public override void OnStreamOpened(long streamId)
    {
    }

    /// <summary>
    /// The first chunk on a stream creates its buffer. On a server-initiated unidirectional stream
    /// (stream type 3), the first byte names the peer stream's role and is skipped, and on a push
    /// stream the push id is read and skipped too. Later chunks are appended and routed by stream
    /// id: encoder and decoder instructions go to the codec, and other known streams are parsed
    /// into frames until ReadFrame needs more bytes.
    /// </summary>
    public override void OnStreamData(long streamId, byte[] data, int offset, int length)
    {
        try
        {
            PacketBuffer buffer = (PacketBuffer)ThreadWaiter.GetItem(streamBuffers, streamId);
            if (buffer == null)
            {
                if (FindStream(streamId).GetStreamType() == 3)
                {
                    byte streamType = data[0];
                    if (streamType == 0)
                    {
                        Log(3, "Peer Control Stream opened(id=" + streamId.ToString() + ")", "Info");
                        peerControlStreamId = streamId;
                    }
                    else if (streamType == 1)
                    {
                        // The push id follows the type byte; the bytes it took, read from the
                        // header's position, are skipped along with the type byte.
                        PacketBuffer pushHeader = new PacketBuffer(StringUtil.CopyRange(data, 1, data.Length - 1));
                        long pushId = pushHeader.ReadVarInt();
                        IDictionary pushes = pushStreams;
                        object pushKey = streamId;
                        object pushValue = pushId;
                        ThreadWaiter.SetItem(pushes, pushKey, pushValue);
                        Log(3, "Peer Push Stream opened(id=" + streamId.ToString() + ", push id=" + pushId.ToString() + ")", "Info");
                        offset += pushHeader.GetPosition();
                        length -= pushHeader.GetPosition();
                    }
                    else if (streamType == 2)
                    {
                        Log(3, "Peer Encoder Stream opened(id=" + streamId.ToString() + ")", "Info");
                        peerEncoderStreamId = streamId;
                    }
                    else
                    {
                        if (streamType != 3)
                        {
                            // Records a buffer before returning, so later chunks on that stream
                            // are ignored as data of an unknown stream.
                            RaiseError(202, "Unknown Server Initiated Unidirectional Stream: " + streamId.ToString() + ", ignore the data: " + StringUtil.ToHex(data));
                            ThreadWaiter.SetItem(streamBuffers, streamId, new PacketBuffer());
                            return;
                        }
                        Log(3, "Peer Decoder Stream opened(id=" + streamId.ToString() + ")", "Info");
                        peerDecoderStreamId = streamId;
                    }
                    // Skips the type byte in every case that reaches this point.
                    offset++;
                    length--;
                }
                buffer = new PacketBuffer();
                IDictionary buffers = streamBuffers;
                object bufferKey = streamId;
                object bufferValue = buffer;
                ThreadWaiter.SetItem(buffers, bufferKey, bufferValue);
            }
            // Appends at the end, then parses from the start. ReadFrame removes consumed bytes, so
            // between chunks the buffer holds only unparsed data.
            buffer.SetPosition(buffer.GetLength());
            buffer.Write(data, offset, length);
            // A first chunk that held only the type byte leaves nothing to parse yet.
            if (buffer.GetLength() == 0)
            {
                return;
            }
            buffer.ResetPosition();
            if (streamId == peerEncoderStreamId)
            {
                PacketBuffer decoderInstructions = new PacketBuffer();
                // Any decoder instructions produced while processing are sent synchronously on our
                // decoder stream.
                fieldCodec.ProcessEncoderInstructions(buffer, decoderInstructions);
                if (decoderInstructions.GetLength() > 0)
                {
                    SendSync(ourDecoderStreamId, decoderInstructions.ToArray(), 0, decoderInstructions.GetLength(), false);
                }
            }
            else if (streamId == peerDecoderStreamId)
            {
                fieldCodec.ProcessDecoderInstructions(buffer);
            }
            else
            {
                // Data on a stream that is not the peer's control stream, a push stream or a
                // request stream is dropped. Its buffer stays, so later chunks on that stream are
                // dropped too.
                if (streamId != peerControlStreamId && !pushStreams.ContainsKey(streamId) && !requestStreams.ContainsKey(streamId))
                {
                    Log(3, "Unknown stream(id=" + streamId.ToString() + "), ignore the data", "Info");
                    return;
                }
                // A null frame means the next frame is incomplete; it waits in the buffer for the
                // next chunk.
                while (buffer.GetRemaining() > 0)
                {
                    Http3Frame frame = Http3Frame.ReadFrame(buffer);
                    if (frame == null)
                    {
                        break;
                    }
                    HandleFrame(streamId, frame);
                }
            }
        }
        catch (Exception exception)
        {
            Log(1, "Error: " + NativeException.GetMessage(exception), "Info");
            client.ReportException(exception);
        }
    }

    /// <summary>
    /// Removes every piece of bookkeeping kept for the finished stream.
    /// </summary>
    public override void OnStreamFinished(long streamId)
    {
        Log(3, GetStreamName(streamId) + " is close(id=" + streamId.ToString() + ")", "Info");
        if (requestStreams.ContainsKey(streamId))
        {
            requestStreams.Remove(streamId);
        }
        if (streamBuffers.ContainsKey(streamId))
        {
            streamBuffers.Remove(streamId);
        }
        if (pushStreams.ContainsKey(streamId))
        {
            pushStreams.Remove(streamId);
        }
    }

    public override void OnHandshakeNotice(string message)
    {
        client.RaiseSslStatus(message);
    }

    public override void OnSecureDataReceived(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
    {
        client.RaiseSslAuthentication(certEncoded, certSubject, certIssuer, status, accept);
    }

    public override void OnDisconnected(int code, string description)
    {
        client.OnConnected(code, description);
    }

    public override void OnStatusChanged(string connectionEvent, int statusCode, string description)
    {
        client.OnConnectionStatus(connectionEvent, statusCode, description, "");
    }

    /// <summary>
    /// Codes above zero other than 256, the no-error code, are reported to the owner as exceptions
    /// before the disconnect event.
    /// </summary>
    public override void OnClosed(int code, string description)
    {
        if (code > 0 && code != 256)
        {
            client.ReportException(new NativeException(code, description));
        }
        client.OnDisconnected(code, description);
    }

    public override void RaiseError(int code, string message)
    {
        client.OnError(code, message);
    }

    /// <summary>
    /// The prefix separates QUIC-layer messages from HTTP/3 messages in the owner's log.
    /// </summary>
    public override void OnLogMessage(int level, string message, string category)
    {
        client.OnLog(level, "[QUIC]" + message, category);
    }

    public override void OnStreamLimit(long streamId)
    {
    }
}
}
