/*
 * Models an HTTP/2 GOAWAY frame: a 4-byte last stream ID, a 4-byte error code and optional
 * trailing debug data. Serialize packs them in that order and Deserialize reads them back in the
 * same order.
 */
namespace KerberosClient
{
    internal class GoAwayFrame : Http2Frame
    {
        private int _lastStreamId;

        private int _errorCode;

        private byte[] _debugData;

        public void SetLastStreamId(int value)
        {
            this._lastStreamId = value;
        }

        public void SetErrorCode(int value)
        {
            this._errorCode = value;
        }

        public void SetDebugData(byte[] value)
        {
            this._debugData = value;
        }

        public int GetLastStreamId()
        {
            return this._lastStreamId;
        }

        public int GetErrorCode()
        {
            return this._errorCode;
        }

        public byte[] GetDebugData()
        {
            return this._debugData;
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            buffer.WriteInt32(this._lastStreamId);
            buffer.WriteInt32(this._errorCode);
            // A null debug array is left out, giving an 8-byte payload.
            if (this._debugData != null)
            {
                buffer.WriteBytes(this._debugData);
            }
            // 7 is the GOAWAY frame type code.
            this._t0E(7);
            this._r9C(buffer.ToArray());
            return base.Serialize();
        }

        public override void Deserialize(byte[] data)
        {
            base.Deserialize(data);
            PacketBuffer buffer = new PacketBuffer(this._mwd());
            this._lastStreamId = buffer.ReadInt32();
            this._errorCode = buffer.ReadInt32();
            // Debug data is set only when bytes remain after the two integers; otherwise the field
            // keeps its earlier value, which is null on a new instance.
            if (buffer.GetRemaining() > 0)
            {
                this._debugData = buffer.ReadRemaining();
            }
        }
    }
}
