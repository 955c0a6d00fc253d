/*
 * Holds one record of public values: text, numbers, byte arrays, two Cwo items and flags, and
 * copies it through a shallow clone.
 */
namespace lorrezo
{
    internal sealed class StateRecord : owT
    {
        /// <summary>
        /// MemberwiseClone copies fields shallowly, so a clone shares the Data, Key and Extra
        /// arrays and both Cwo objects with its source.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        public string Name = "";
        public string Text = "";
        public int Kind = 0;
        public byte[] Data = oea.A;
        public long Start = 0;
        public long End = 0;
        public long Position = 0;
        public long Length = 0;
        /// <summary>
        /// Each new record creates its own Cwo objects, but a clone reuses the source's.
        /// </summary>
        public Cwo FirstItem = new Cwo();
        public Cwo SecondItem = new Cwo();
        public bool Enabled = false;
        public int Mode = 0;
        public byte[] Key = oea.A;
        public byte[] Extra = oea.A;

    }
}
