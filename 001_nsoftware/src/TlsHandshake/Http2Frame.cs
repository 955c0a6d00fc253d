/*
 * Models the fixed 9-octet HTTP/2 frame header plus its payload, and converts it to and from
 * bytes. Subclasses fill the payload and type, then call SerializeAsync here. It writes a zero
 * length placeholder, then type, flags and stream id, appends the payload and patches the real
 * length in at offset 0. ParseAsync reads the header fields in the same order and takes exactly
 * the stated number of payload octets.
 */
using System;

using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace TlsHandshake {
/// <summary>
/// 
/// RFC 4.1 Frame Format. All frames begin with a fixed 9-octet header followed by a variable-
/// length payload.
/// 
/// Frame header:
///           Frame Payload Length (24):
///            An unsigned 24-bit integer indicating the length of the frame payload, expressed in units of octets.
///
///           Frame Type (8):
///            An 8-bit identifier for the current frame type.
///
///           Frame Flags (8):
///            An 8-bit field reserved for boolean flags specific to the current frame type.
///			
///           Reserved (1):
///            A reserved 1-bit field.  The semantics of this bit are undefined, and the bit MUST remain unset (0x00)
///            when sending and MUST be ignored when receiving.
///
///           Stream Identifier (31):
///            A 31-bit stream identifier
///
/// </summary>
internal class Http2Frame {

    /// <summary>
    /// Data Frame, type=0x0
    /// </summary>
    public const int Data = 0x00;

    /// <summary>
    /// Headers Frame, type=0x1
    /// </summary>
    public const int Headers = 0x01;

    /// <summary>
    /// Priority Frame, type=0x2
    /// </summary>
    public const int Priority = 0x02;

    /// <summary>
    /// RST_STREAM Frame, type=0x3
    /// </summary>
    public const int RstStream = 0x03;

    /// <summary>
    /// Settings Frame, type=0x4
    /// </summary>
    public const int Settings = 0x04;

    /// <summary>
    /// PUSH_PROMISE Frame, type=0x5
    /// </summary>
    public const int PushPromise = 0x05;

    /// <summary>
    /// Ping Frame, type=0x6
    /// </summary>
    public const int Ping = 0x06;

    /// <summary>
    /// GOAWAY Frame, type=0x7
    /// </summary>
    public const int GoAway = 0x07;

    /// <summary>
    /// WINDOW_UPDATE Frame, type=0x8
    /// </summary>
    public const int WindowUpdate = 0x08;

    /// <summary>
    /// CONTINUATION Frame, type=0x9
    /// 6.10 CONTINUATION
    /// </summary>
    public const int Continuation = 0x09;

    /// <summary>
    /// Highest type value listed above.
    /// </summary>
    public const int MaxFrameType = 0x09;
    /// <summary>
    /// Flag bits are per-type; 0x08 means PADDED and 0x04 END_HEADERS in the frames that define
    /// them.
    /// </summary>
    public const int FlagPadded = 0x08;
    public const int FlagEndHeaders = 0x04;

    // Error codes
    public const int NoError = 0x00;
    /// <summary>
    /// Error codes as carried in RST_STREAM and GOAWAY frames.
    /// </summary>
    public const int ProtocolError = 0x01;
    public const int InternalError = 0x02;
    public const int FlowControlError = 0x03;
    public const int SettingsTimeout = 0x04;
    public const int StreamClosed = 0x05;
    public const int FrameSizeError = 0x06;
    public const int RefusedStream = 0x07;
    public const int Cancel = 0x08;
    public const int CompressionError = 0x09;
    public const int ConnectError = 0x0A;
    public const int EnhanceYourCalm = 0x0B;
    public const int InadequateSecurity = 0x0C;
    public const int Http11Required = 0x0D;
    
    /// <summary>
    /// Connection preface string defined from the  "8.1 HTTP Request/Response Exchange"of the RFC.
    /// </summary>
    public const string ClientPreface = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";

    /// <summary>
    /// Set only by ParseAsync; serializing never updates it, so after SerializeAsync GetLength
    /// still returns 0 or the last parsed value.
    /// </summary>
    private int _length;
    private int _frameType;
    private int _flags;
    private int _streamId;

    /// <summary>
    /// Bytes after the header; null serializes as an empty payload.
    /// </summary>
    private byte[] _payload;

    public int GetLength() {
        return this._length;
    }

    public int GetFrameType() {
        return this._frameType;
    }

    public int GetFlags() {
        return this._flags;
    }

    public int GetStreamId() {
        return this._streamId;
    }

    public byte[] GetPayload() {
        return this._payload;
    }

    /// <summary>
    /// Subclasses call this from their own SerializeAsync before calling the base one.
    /// </summary>
    public void SetFrameType(int frameType) {
        this._frameType = frameType;
    }

    public void SetFlags(int flags) {
        this._flags = flags;
    }

    public void SetStreamId(int streamId) {
        this._streamId = streamId;
    }

    public void SetPayload(byte[] payload) {
        this._payload = payload;
    }

    // for client
    async virtual public Task<byte[]> SerializeAsync() {
        ByteBuffer2 writer = new ByteBuffer2();

        // Zero placeholder for the length, since the payload size is written in afterwards.
        writer._s1h(0);
        writer._UMc((byte) this._frameType);

        writer._UMc((byte) this._flags);

        writer._7rg(this._streamId);
        if (this._payload != null) {
            writer._IhC(this._payload);
        }

        // Patches the length field at offset 0: a 5-byte payload gives length 5 and 14 bytes in
        // all, and null gives 0.
        writer._mmh(0, (this._payload == null) ? 0 : this._payload.Length);

        return writer._9RC();
    }

    // for receiver
    async virtual public Task ParseAsync(byte[] input) {
        // Input must start at a frame header; the fields are read in the order SerializeAsync
        // writes them.
        ByteBuffer2 reader = new ByteBuffer2(input);

        this._length = reader._wxA();
        this._frameType = reader._XmD() & 0xFF;
        this._flags = reader._XmD() & 0xFF;
        this._streamId = reader._OJd();
        // Takes exactly the header's stated length; any bytes past that are ignored here.
        this._payload = reader._dLf(this._length);
    }
}
}
