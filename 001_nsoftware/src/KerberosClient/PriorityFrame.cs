/*
 * Models an HTTP/2 PRIORITY frame: a 4-byte stream dependency followed by a one-byte weight,
 * written and read in that order.
 */
namespace KerberosClient
{
    internal class PriorityFrame : Http2Frame
    {
        private int _streamDependency;

        private int _weight;

        public void SetStreamDependency(int value)
        {
            this._streamDependency = value;
        }

        public void SetWeight(int value)
        {
            this._weight = value;
        }

        public int GetStreamDependency()
        {
            return this._streamDependency;
        }

        public int GetWeight()
        {
            return this._weight;
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            buffer.WriteInt32(this._streamDependency);
            // Only the low 8 bits of the weight are sent, so 256 would go out as 0; Deserialize
            // reads it back as 0 to 255.
            buffer.WriteSingleByte(unchecked((byte)this._weight));
            // 2 is the PRIORITY frame type code.
            this._t0E(2);
            this._r9C(buffer.ToArray());
            return base.Serialize();
        }

        public override void Deserialize(byte[] data)
        {
            base.Deserialize(data);
            PacketBuffer buffer = new PacketBuffer(this._mwd());
            this._streamDependency = buffer.ReadInt32();
            this._weight = (int)buffer.ReadByte() & 255;
        }
    }
}
