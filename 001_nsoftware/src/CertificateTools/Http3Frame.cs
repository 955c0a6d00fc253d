/*
 * Base for HTTP/3 frames. A frame is a type plus a payload byte array, and subclasses map the
 * payload to and from their own fields through EncodePayload and DecodePayload. WriteFrame
 * serialises a frame into a PacketBuffer, and ReadFrame parses one from a receive buffer,
 * returning null until a whole frame is present and otherwise creating the subclass that matches
 * the type.
 */
using System;
using Asn1Support;

namespace CertificateTools {
internal class Http3Frame
{
    public const int DataFrameType = 0;
    public const int HeadersFrameType = 1;
    public const int CancelPushFrameType = 3;
    public const int SettingsFrameType = 4;
    public const int PushPromiseFrameType = 5;
    public const int GoawayFrameType = 7;
    public const int MaxPushIdFrameType = 13;

    protected internal long frameType;
    /// <summary>
    /// Starts empty; SetEncodedPayload stores a copy, or the empty array for null.
    /// </summary>
    protected internal byte[] payload = ByteConstants.Empty;

    public long GetFrameType()
    {
        return frameType;
    }

    /// <summary>
    /// EncodePayload runs first so the payload reflects the subclass fields at write time; then the
    /// type and the length-prefixed payload are written.
    /// </summary>
    public void WriteFrame(PacketBuffer buffer)
    {
        EncodePayload();
        buffer.WriteVarInt(frameType);
        buffer.WriteBytesWithLength(payload);
    }

    /// <summary>
    /// Copies the received bytes. DecodePayload is skipped for an empty payload, so the subclass
    /// fields keep their defaults, such as -1 for a push id.
    /// </summary>
    public void LoadPayload(byte[] data)
    {
        payload = StringUtil.CloneBytes(data);
        if (payload.Length != 0)
        {
            DecodePayload();
        }
    }

    protected internal virtual void EncodePayload()
    {
    }

    protected internal virtual void DecodePayload()
    {
    }

    protected internal void SetEncodedPayload(byte[] data)
    {
        if (data == null)
        {
            payload = ByteConstants.Empty;
            return;
        }
        payload = StringUtil.CloneBytes(data);
    }

    /// <summary>
    /// Returns null, with the position restored, whenever the buffer does not yet hold a complete
    /// frame header and payload. Example: type 0 and length 10 with only 6 payload bytes present
    /// returns null and leaves every byte for the next call.
    /// </summary>
    public static Http3Frame ReadFrame(PacketBuffer buffer)
    {
        if (buffer.GetLength() < 2)
        {
            return null;
        }
        int type = -1;
        int length = -1;
        long rawType = -1L;
        long rawLength = -1L;
        int start = buffer.GetPosition();
        Http3Frame frame = null;
        try
        {
            rawType = buffer.ReadVarInt();
            rawLength = buffer.ReadVarInt();
        }
        catch (Exception)
        {
            buffer.SetPosition(start);
            return null;
        }
        // A negative length, or one beyond int range, cannot be buffered, so it is thrown as an
        // error rather than treated as incomplete data.
        if (rawLength < 0L || rawLength > int.MaxValue)
        {
            throw new System.IO.InvalidDataException("Frame length out of range: " + rawLength.ToString());
        }
        length = (int)rawLength;
        // Types beyond int range become -1 and so take the default branch.
        type = (rawType >= 0L && rawType <= int.MaxValue) ? (int)rawType : -1;
        if (buffer.GetRemaining() < length)
        {
            buffer.SetPosition(start);
            return null;
        }
        switch (type)
        {
            case 0:
                frame = new DataFrame();
                break;
            case 1:
                frame = new HeadersFrame();
                break;
            case 3:
                frame = new CancelPushFrame();
                break;
            case 4:
                frame = new SettingsFrame2();
                break;
            case 5:
                frame = new PushPromiseFrame();
                break;
            case 7:
                frame = new GoawayFrame();
                break;
            case 13:
                frame = new MaxPushIdFrame();
                break;
            // An unknown frame type has its payload consumed and skipped, then parsing restarts on
            // the remaining bytes.
            default:
                if (length > 0)
                {
                    buffer.ReadBytes(length);
                }
                buffer.RemoveRange(0, buffer.GetPosition());
                buffer.ResetPosition();
                return ReadFrame(buffer);
        }
        frame.LoadPayload(buffer.ReadBytes(length));
        // Consumed bytes are removed from the front, so the caller's buffer keeps only unparsed
        // data and its next frame starts at position zero.
        buffer.RemoveRange(0, buffer.GetPosition());
        buffer.ResetPosition();
        return frame;
    }
}
}
