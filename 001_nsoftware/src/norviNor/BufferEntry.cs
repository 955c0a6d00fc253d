/*
 * Stores one long either in a local field or at offset 8 past the entry's position; GetValue and
 * SetValue branch on the same null check, so a value written one way is read back the same way.
 */
namespace norviNor
{
    internal sealed class BufferEntry : Xls
    {
        private long localValue;

        public BufferEntry(Xla buffer, int offset) : base(buffer, offset)
        {
        }

        public BufferEntry()
        {
        }

        public long GetValue()
        {
            if (r == null)
            {
                return this.localValue;
            }
            else
            {
                return r.IT(this.lat + 8);
            }
        }

        public void SetValue(long value)
        {
            if (r == null)
            {
                this.localValue = value;
            }
            else
            {
                r.E(this.lat + 8, value);
            }
        }

        /// <summary>
        /// The new view takes this entry's r and lat.
        /// </summary>
        public static Xll ToView(BufferEntry entry)
        {
            return new Xll(entry.r, entry.lat);
        }

        public int Advance(int count)
        {
            // Each step moves 12 units: from lat 0, Advance(2) returns 24.
            lat += count * 12;
            return lat;
        }
    }
}
