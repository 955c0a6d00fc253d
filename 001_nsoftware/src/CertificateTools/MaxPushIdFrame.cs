/*
 * Represents a frame of type 13 carrying one variable-length integer, the largest push id
 * accepted; OpenControlStreams sends it on the control stream after SETTINGS.
 */
using Asn1Support;

namespace CertificateTools {
internal class MaxPushIdFrame : Http3Frame
{
    /// <summary>
    /// Stays -1 until it is set or decoded from a received payload.
    /// </summary>
    private long maxPushId = -1L;

    public MaxPushIdFrame()
    {
        frameType = 13L;
    }

    public long GetMaxPushId()
    {
        return maxPushId;
    }

    public void SetMaxPushId(long value)
    {
        maxPushId = value;
    }

    /// <summary>
    /// Rebuilt from maxPushId each time WriteFrame runs.
    /// </summary>
    protected internal override void EncodePayload()
    {
        PacketBuffer buffer = new PacketBuffer();
        buffer.WriteVarInt(maxPushId);
        SetEncodedPayload(buffer.ToArray());
    }

    protected internal override void DecodePayload()
    {
        PacketBuffer buffer = new PacketBuffer(payload);
        maxPushId = buffer.ReadVarInt();
    }

    public override string ToString()
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        text.Append("[Http3.MaxPushId] Length(" + payload.Length.ToString() + "), PushId(" + maxPushId.ToString() + ")");
        return text.ToString();
    }
}
}
