/*
 * Holds one extension record made of an identifier string, a byte-array value and a critical flag,
 * which callers read and replace through the accessor methods and copy with Clone.
 */
namespace ipc220B
{
    using ipedq220B;

    internal sealed class ExtensionEntry : jEf
    {
        private string oid = "";
        private byte[] value = new byte[0];
        private bool critical = false;

        public ExtensionEntry() { }

        public ExtensionEntry (string oid, byte[] value, bool critical)
        {
            this.oid = oid;
            // The array is kept as given here, whereas SetValue passes its argument through jAU.wk
            // first.
            this.value = value;
            this.critical = critical;
        }

        public string GetOid ()
        {
            return this.oid;
        }

        public byte[] GetValue ()
        {
            // Returns the stored array itself, so a caller's writes to it change this entry.
            return this.value;
        }

        public bool IsCritical ()
        {
            return this.critical;
        }

        public void SetValue (byte[] value)
        {
            this.value = jAU.wk (value);
        }

        public void SetCritical (bool critical)
        {
            this.critical = critical;
        }

        public void SetOid (string oid)
        {
            this.oid = oid;
        }

        public override object Clone ()
        {
            // MemberwiseClone is shallow, so the clone and the original share one value array
            // until either calls SetValue.
            return this.MemberwiseClone ();
        }
    }
}
