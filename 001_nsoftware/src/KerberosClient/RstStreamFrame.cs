/*
 * Models an HTTP/2 RST_STREAM frame, whose payload is a single 4-byte error code written by
 * Serialize and read back by Deserialize.
 */
namespace KerberosClient
{
    internal class RstStreamFrame : Http2Frame
    {
        private int _errorCode;

        public void SetErrorCode(int value)
        {
            this._errorCode = value;
        }

        public int GetErrorCode()
        {
            return this._errorCode;
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            buffer.WriteInt32(this._errorCode);
            // 3 is the RST_STREAM frame type code.
            this._t0E(3);
            this._r9C(buffer.ToArray());
            return base.Serialize();
        }

        public override void Deserialize(byte[] data)
        {
            base.Deserialize(data);
            PacketBuffer buffer = new PacketBuffer(this._mwd());
            this._errorCode = buffer.ReadInt32();
        }
    }
}
