/*
 * Models an HTTP/2 PING frame whose payload is only opaque data, written as-is and read back as
 * the whole payload. Flag 1 marks the reply that acknowledges a received ping.
 */
namespace KerberosClient
{
    internal class PingFrame : Http2Frame
    {
        public const int NoPingFlags = 0;

        public const int PingAckFlag = 1;

        private byte[] _opaqueData;

        public void SetOpaqueData(byte[] value)
        {
            this._opaqueData = value;
        }

        public byte[] GetOpaqueData()
        {
            return this._opaqueData;
        }

        public bool HasAckFlag()
        {
            return (this._KNC() & 1) == 1;
        }

        public void SetAckFlag()
        {
            // ORs the flag in so that other flag bits stay set.
            this._ZnB(this._KNC() | 1);
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            buffer.WriteBytes(this._opaqueData);
            // 6 is the PING frame type code.
            this._t0E(6);
            this._r9C(buffer.ToArray());
            return base.Serialize();
        }

        public override void Deserialize(byte[] data)
        {
            base.Deserialize(data);
            PacketBuffer buffer = new PacketBuffer(this._mwd());
            this._opaqueData = buffer.ReadRemaining();
        }
    }
}
