/*
 * Models an HTTP/2 PUSH_PROMISE frame: optional pad length, promised stream ID, header block, then
 * padding. Serialize writes the header block exactly as set, already encoded. Deserialize also
 * decodes it into _headers with HeadersFrame.DecodeHeaders against the connection's dynamic table,
 * so frames must be read in arrival order.
 */
using IPWorks.KeyChecks;

namespace KerberosClient
{
    internal class PushPromiseFrame : Http2Frame
    {
        public const int PushEndHeadersFlag = 4;

        public const int PushPaddedFlag = 8;

        private int _padLength;

        private int _promisedStreamId;

        private byte[] _headerBlock;

        private ObjectList _headers = new ObjectList();

        private ConnectionContext _connection;

        public void SetPadLength(int value)
        {
            this._padLength = value;
        }

        public void SetPromisedStreamId(int value)
        {
            this._promisedStreamId = value;
        }

        public void SetHeaderBlock(byte[] value)
        {
            this._headerBlock = value;
        }

        public ObjectList GetHeaders()
        {
            return this._headers;
        }

        public bool HasEndHeadersFlag()
        {
            return (this._KNC() & 4) == 4;
        }

        public PushPromiseFrame(ConnectionContext connection)
        {
            this._connection = connection;
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            if (this._padLength > 0)
            {
                buffer.WriteByte(this._padLength);
                // Sets PADDED (8) whenever padding is requested, so callers need not set it.
                this._ZnB(this._KNC() | 8);
            }
            buffer.WriteInt32(this._promisedStreamId);
            buffer.WriteBytes(this._headerBlock);
            if (this._padLength > 0)
            {
                buffer.WriteBytes(new byte[this._padLength]);
            }
            // 5 is the PUSH_PROMISE frame type code.
            this._t0E(5);
            this._r9C(buffer.ToArray());
            return base.Serialize();
        }

        public override void Deserialize(byte[] data)
        {
            base.Deserialize(data);
            PacketBuffer buffer = new PacketBuffer(this._mwd());
            int length = this._kXB();
            if ((this._KNC() & 8) == 8)
            {
                this._padLength = (int)buffer.ReadByte() & 255;
                // Subtracts the pad-length byte and the padding so that only the ID and the header
                // block remain. For example, a 30-byte payload with pad length 5 leaves 24; after
                // the 4-byte ID the header block is 20 bytes, and the 5 pad bytes are left unread.
                length = length - 1 - this._padLength;
            }
            this._promisedStreamId = buffer.ReadInt32();
            this._headerBlock = buffer.ReadBytes(length - 4);
            this._headers = HeadersFrame.DecodeHeaders(this._headerBlock, 0, this._headerBlock.Length, this._connection);
        }
    }
}
