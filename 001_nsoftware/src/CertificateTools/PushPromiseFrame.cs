/*
 * Represents a frame of type 5 whose payload is a push id followed by an encoded field section
 * that fills the rest. HandleFrame decodes that section with the connection's codec into a flat
 * name, value list.
 */
using Asn1Support;

namespace CertificateTools {
internal class PushPromiseFrame : Http3Frame
{
    private long pushId = -1L;
    private byte[] encodedFieldSection = ByteConstants.Empty;

    public PushPromiseFrame()
    {
        frameType = 5L;
    }

    public long GetPushId()
    {
        return pushId;
    }

    public void SetPushId(long value)
    {
        pushId = value;
    }

    public byte[] GetEncodedFieldSection()
    {
        return encodedFieldSection;
    }

    public void SetEncodedFieldSection(byte[] value)
    {
        // Keeps the given array itself; EncodePayload copies its bytes into the payload only when
        // the frame is written.
        encodedFieldSection = value;
    }

    protected internal override void EncodePayload()
    {
        PacketBuffer buffer = new PacketBuffer();
        buffer.WriteVarInt(pushId);
        buffer.WriteBytes(encodedFieldSection);
        SetEncodedPayload(buffer.ToArray());
    }

    protected internal override void DecodePayload()
    {
        PacketBuffer buffer = new PacketBuffer(payload);
        pushId = buffer.ReadVarInt();
        // Everything after the push id belongs to the field section, so the section carries no
        // length of its own.
        encodedFieldSection = buffer.ReadBytes(buffer.GetRemaining());
    }

    public override string ToString()
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        text.Append("[Http3.PushPromiseFrame] Length(" + payload.Length.ToString() + "), PushId(" + pushId.ToString() + "), EncodedFieldSection(" + StringUtil.ToHex(encodedFieldSection) + ")");
        return text.ToString();
    }
}
}
