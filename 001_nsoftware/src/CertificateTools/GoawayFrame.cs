/*
 * Represents a frame of type 7 whose payload is one variable-length integer, a stream id or a push
 * id. The value is encoded from streamId when the frame is written and decoded into streamId when
 * a received payload is loaded.
 */
using Asn1Support;

namespace CertificateTools {
internal class GoawayFrame : Http3Frame
{
    /// <summary>
    /// Remains -1 until it is set or decoded.
    /// </summary>
    private long streamId = -1L;

    public GoawayFrame()
    {
        frameType = 7L;
    }

    public long GetStreamId()
    {
        return streamId;
    }

    public void SetStreamId(long value)
    {
        streamId = value;
    }

    protected internal override void EncodePayload()
    {
        PacketBuffer buffer = new PacketBuffer();
        buffer.WriteVarInt(streamId);
        SetEncodedPayload(buffer.ToArray());
    }

    protected internal override void DecodePayload()
    {
        PacketBuffer buffer = new PacketBuffer(payload);
        streamId = buffer.ReadVarInt();
    }

    public override string ToString()
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        text.Append("[Http3.Goaway] Length(" + payload.Length.ToString() + "), PushId/StreamId(" + streamId.ToString() + ")");
        return text.ToString();
    }
}
}
