/*
 * Models an HTTP/2 WINDOW_UPDATE frame, whose payload is a single 4-byte window size increment
 * written by Serialize and read back by Deserialize.
 */
namespace KerberosClient
{
    internal class WindowUpdateFrame : Http2Frame
    {
        private int _windowSizeIncrement;

        public void SetWindowSizeIncrement(int value)
        {
            this._windowSizeIncrement = value;
        }

        public int GetWindowSizeIncrement()
        {
            return this._windowSizeIncrement;
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            buffer.WriteInt32(this._windowSizeIncrement);
            // 8 is the WINDOW_UPDATE frame type code.
            this._t0E(8);
            this._r9C(buffer.ToArray());
            return base.Serialize();
        }

        public override void Deserialize(byte[] data)
        {
            base.Deserialize(data);
            PacketBuffer buffer = new PacketBuffer(this._mwd());
            this._windowSizeIncrement = buffer.ReadInt32();
        }
    }
}
