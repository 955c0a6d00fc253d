/*
 * Represents the SETTINGS frame, type 4, whose payload is a sequence of identifier and value
 * pairs, both variable-length integers. It models three settings: maximum field section size (6),
 * QPACK table capacity (1) and QPACK blocked streams (7). The connection sends one on its control
 * stream and reads the peer's through DecodePayload.
 */
using Asn1Support;

namespace CertificateTools {
internal class SettingsFrame2 : Http3Frame
{
    private const int MaxFieldSectionSizeId = 6;
    private const int QpackMaxTableCapacityId = 1;
    private const int QpackMaxBlockedStreamsId = 7;

    /// <summary>
    /// Defaults to 0, which EncodePayload leaves out; maxFieldSectionSize uses -1 to mean unset.
    /// </summary>
    private long qpackMaxTableCapacity;
    private long maxFieldSectionSize = -1L;
    private long qpackMaxBlockedStreams = 10L;

    public SettingsFrame2()
    {
        frameType = 4L;
    }

    public long GetMaxFieldSectionSize()
    {
        return maxFieldSectionSize;
    }

    public void SetMaxFieldSectionSize(long value)
    {
        maxFieldSectionSize = value;
    }

    public long GetQpackMaxTableCapacity()
    {
        return qpackMaxTableCapacity;
    }

    public void SetQpackMaxTableCapacity(long value)
    {
        qpackMaxTableCapacity = value;
    }

    public long GetQpackMaxBlockedStreams()
    {
        return qpackMaxBlockedStreams;
    }

    public void SetQpackMaxBlockedStreams(long value)
    {
        qpackMaxBlockedStreams = value;
    }

    /// <summary>
    /// Writes only settings with a usable value: field section size when it is zero or more, and
    /// the other two when above zero. Example: the connection's capacity 1048576 and blocked
    /// streams 10, with no field section size, give exactly the pairs (1, 1048576) and (7, 10).
    /// </summary>
    protected internal override void EncodePayload()
    {
        PacketBuffer buffer = new PacketBuffer();
        if (maxFieldSectionSize >= 0L)
        {
            buffer.WriteVarInt(6L);
            buffer.WriteVarInt(maxFieldSectionSize);
        }
        if (qpackMaxTableCapacity > 0L)
        {
            buffer.WriteVarInt(1L);
            buffer.WriteVarInt(qpackMaxTableCapacity);
        }
        if (qpackMaxBlockedStreams > 0L)
        {
            buffer.WriteVarInt(7L);
            buffer.WriteVarInt(qpackMaxBlockedStreams);
        }
        SetEncodedPayload(buffer.ToArray());
    }

    protected internal override void DecodePayload()
    {
        PacketBuffer buffer = new PacketBuffer(payload);
        // Reads pairs until the payload is used up. An unknown identifier has its value read and
        // discarded, and a setting the peer leaves out keeps its field default, such as 10 blocked
        // streams.
        while (buffer.GetRemaining() > 0)
        {
            long identifier = buffer.ReadVarInt();
            long value = buffer.ReadVarInt();
            if (identifier == 6L)
            {
                maxFieldSectionSize = value;
            }
            else if (identifier == 1L)
            {
                qpackMaxTableCapacity = value;
            }
            else if (identifier == 7L)
            {
                qpackMaxBlockedStreams = value;
            }
        }
    }

    public override string ToString()
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        text.Append("[Http3.Settings] Length(" + payload.Length.ToString() + "), MaxFieldSectionSize(" + maxFieldSectionSize.ToString() + "), ");
        text.Append("QPackMaxTableCapacity(" + qpackMaxTableCapacity.ToString() + "), QPackMaxBlockedStreams(" + qpackMaxBlockedStreams.ToString() + ")");
        return text.ToString();
    }
}
}
