/*
 * Builds and reads the payload of an HTTP/2 DATA frame, leaving the 9-octet header to the base
 * class. Serializing lays out an optional pad-length octet, the data and that many zero octets,
 * sets the type and PADDED flag, then lets the base write the header. Parsing runs the base parse
 * first, then strips the pad-length octet and padding from the payload.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
/// <summary>
/// Data Frame, 6.1. DATA.
///
/// DATA frames (type=0x0) convey arbitrary, variable-length sequences of octets associated with a stream.
/// One or more DATA frames are used, for instance, to carry HTTP request or response payloads.
///
/// DATA frames MAY also contain padding. Padding can be added to DATA frames to obscure the size of messages.
/// Padding is a security feature; see Section 10.7 .
/// </summary>
internal class Http2DataFrame : Http2Frame {
    /// <summary>
    /// END_STREAM bit, tested and set by IsEndStream and SetEndStream.
    /// </summary>
    public const int FlagEndStream = 0x01;
    
    /// <summary>
    ///  PADDED flag.
    /// </summary>
    public const int FlagPaddedBit = 0x08;

    // [PADDED] Pad Length (8):
    // An 8-bit field containing the length of the frame padding in units of octets. This field is
    // conditional and is only present if the PADDED flag is set.
    private int _padLength;

    // [Data] Application data.The amount of data is the remainder of the frame payload after subtracting the length
    // of the other fields that are present
    private byte[] _data;

    public void SetPadLength(int padLength) {
        this._padLength = padLength;
    }

    public void SetData(byte[] data) {
        this._data = data;
    }

    /// <summary>
    /// Fresh array of count bytes; count 0 yields an empty array without touching the source.
    /// </summary>
    public void CopyData(byte[] data, int offset, int count) {
        this._data = new byte[count];
        if (count > 0) {
            Array.Copy(data, offset, this._data, 0, count);
        }
    }

    public int GetPadLength() {
        return this._padLength;
    }

    public byte[] GetData() {
        return this._data;
    }

    public bool IsEndStream() {
        return (this.GetFlags() & 0x01) == 0x01;
    }

    public void SetEndStream() {
        this.SetFlags(this.GetFlags() | 0x01);
    }

    // for client
    async public override Task<byte[]> SerializeAsync() {
        ByteBuffer2 writer = new ByteBuffer2();

        // A pad length of 0 writes no pad octet and leaves the PADDED flag as it was.
        if (this._padLength > 0) {
            writer._UMc((byte) this._padLength);
            this.SetFlags(this.GetFlags() | 0x08);
        }

        writer._IhC(this._data);
        if (this._padLength > 0) {
            writer._IhC(new byte[this._padLength]);
        }

        // Type and payload must be set before the base call, which writes them into the header.
        this.SetFrameType(0);
        this.SetPayload(writer._9RC());

        return await base.SerializeAsync().ConfigureAwait(false);
    }

    async public override Task ParseAsync(byte[] input) {
        await base.ParseAsync(input).ConfigureAwait(false);
        ByteBuffer2 reader = new ByteBuffer2(this.GetPayload());
        int dataLength = this.GetLength();
        if ((this.GetFlags() & 0x08) == 0x08) {
            this._padLength = reader._XmD() & 0xFF;
            // E.g. length 10 with pad length 3 leaves 10 − 1 − 3 = 6 data octets.
            dataLength = dataLength - 1 - this._padLength;
            if (this.GetPadLength() >= this.GetLength()) {
                throw (new MailException(1, "PROTOCOL_ERROR: Receive Data Frame with PadLength " + this.GetPadLength() + " more than dataLen " + dataLength + "."));
            }
        }

        // Trailing padding is left unread.
        this._data = reader._dLf(dataLength);
    }
}
}
