/*
 * Maps string keys to byte arrays in a Hashtable; Load returns null for unknown keys, Store throws
 * on duplicates.
 */
using System.Collections;

namespace Archiving
{
	internal sealed class BinaryStore
	{
		public void Store(string key, byte[] data)
		{
			this.entries.Add(key, data);
		}
		public byte[] Load(string key)
		{
            if (entries.ContainsKey(key))
                return (byte[])(entries[key]);
            return null;
        }


		private Hashtable entries = new Hashtable();
	}
}
