/*
 * Represents a frame of type 3 whose payload is a single variable-length integer, the push id.
 * EncodePayload writes pushId into the payload before Http3Frame.WriteFrame frames it, and
 * DecodePayload reads it back after Http3Frame.LoadPayload stores the received bytes.
 */
using Asn1Support;

namespace CertificateTools {
internal class CancelPushFrame : Http3Frame
{
    /// <summary>
    /// Stays -1 until it is set or decoded from a received payload.
    /// </summary>
    private long pushId = -1L;

    public CancelPushFrame()
    {
        frameType = 3L;
    }

    public long GetPushId()
    {
        return pushId;
    }

    public void SetPushId(long value)
    {
        pushId = value;
    }

    protected internal override void EncodePayload()
    {
        PacketBuffer buffer = new PacketBuffer();
        buffer.WriteVarInt(pushId);
        SetEncodedPayload(buffer.ToArray());
    }

    protected internal override void DecodePayload()
    {
        PacketBuffer buffer = new PacketBuffer(payload);
        pushId = buffer.ReadVarInt();
    }

    public override string ToString()
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        text.Append("[Http3.CancelPush] Length(" + payload.Length.ToString() + "), PushId(" + pushId.ToString() + ")");
        return text.ToString();
    }
}
}
