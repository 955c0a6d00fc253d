/*
 * Holds an HTTP/2 CONTINUATION frame, which carries a further piece of an HPACK header block.
 * Serialize writes the stored fragment as the whole payload and hands it to the base frame.
 * Deserialize keeps the raw payload and at once decodes it into header fields against the
 * connection's shared dynamic table.
 */
using IPWorks.KeyChecks;

namespace KerberosClient
{
    internal class ContinuationFrame : Http2Frame
    {
        public const int EndHeadersFlag = 4;

        private byte[] _headerBlockFragment;

        private ObjectList _headers = new ObjectList();

        private ConnectionContext _connection;

        public void SetHeaderBlockFragment(byte[] value)
        {
            this._headerBlockFragment = value;
        }

        public byte[] GetHeaderBlockFragment()
        {
            return this._headerBlockFragment;
        }

        public ObjectList GetHeaders()
        {
            return this._headers;
        }

        public bool HasEndHeadersFlag()
        {
            // Flag bit 4 (END_HEADERS) marks the last fragment of the header block.
            return (this._KNC() & 4) == 4;
        }

        public ContinuationFrame(ConnectionContext connection)
        {
            this._connection = connection;
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            buffer.WriteBytes(this._headerBlockFragment);
            // 9 is the CONTINUATION frame type code; it and the payload go to the base frame
            // before base.Serialize runs.
            this._t0E(9);
            this._r9C(buffer.ToArray());
            return base.Serialize();
        }

        public override void Deserialize(byte[] data)
        {
            base.Deserialize(data);
            PacketBuffer buffer = new PacketBuffer(this._mwd());
            this._headerBlockFragment = buffer.ReadRemaining();
            // Decoding here changes the connection's dynamic table for incrementally indexed
            // literals, so continuation frames must be deserialized in arrival order.
            this._headers = HeadersFrame.DecodeHeaders(this._headerBlockFragment, 0, this._kXB(), this._connection);
        }
    }
}
