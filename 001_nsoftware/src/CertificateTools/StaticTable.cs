/*
 * Keeps an HPACK-style header table: an empty placeholder at slot 0, 61 fixed entries at slots 1
 * to 61, and added entries inserted at slot 62 so that the newest sits first. size counts only the
 * added entries, each as name length plus value length plus 32. EvictToSize removes from the end,
 * where the oldest entry sits, until size fits. Lookups scan from slot 1 and return the first
 * exact, case-sensitive match.
 */
using System;
using Asn1Support;

namespace CertificateTools
{
    class StaticTable
	{
		/// <summary>
		/// The slot just past the placeholder and the 61 fixed entries; InsertEntry always places
		/// new entries here, pushing older ones further down.
		/// </summary>
		public const int NewEntryIndex = 62;
		private int			size;
		private ObjectList	entries = new ObjectList();

		internal StaticTable()
		{
			LoadStaticTable();
		}

		public int GetTableSize()
		{
			return size;
		}

		public void LoadStaticTable()
		{
			// Reloading resets size to 0 and clears every entry, including any that were inserted.
			size = 0;
			entries.Clear();
			// The placeholder keeps the fixed entries at 1-based positions; FindEntry and
			// FindNameIndex start at 1 to skip it.
			entries.Add(new HeaderField("", ""));
			entries.Add(new HeaderField(":authority", ""));
			entries.Add(new HeaderField(":method", "GET"));
			entries.Add(new HeaderField(":method", "POST"));
			entries.Add(new HeaderField(":path", "/"));
			entries.Add(new HeaderField(":path", "/index.html"));
			entries.Add(new HeaderField(":scheme", "http"));
			entries.Add(new HeaderField(":scheme", "https"));
			entries.Add(new HeaderField(":status", "200"));
			entries.Add(new HeaderField(":status", "204"));
			entries.Add(new HeaderField(":status", "206"));
			entries.Add(new HeaderField(":status", "304"));
			entries.Add(new HeaderField(":status", "400"));
			entries.Add(new HeaderField(":status", "404"));
			entries.Add(new HeaderField(":status", "500"));
			entries.Add(new HeaderField("accept-charset", ""));
			entries.Add(new HeaderField("accept-encoding", "gzip, deflate"));
			entries.Add(new HeaderField("accept-language", ""));
			entries.Add(new HeaderField("accept-ranges", ""));
			entries.Add(new HeaderField("accept", ""));
			entries.Add(new HeaderField("access-control-allow-origin", ""));
			entries.Add(new HeaderField("age", ""));
			entries.Add(new HeaderField("allow", ""));
			entries.Add(new HeaderField("authorization", ""));
			entries.Add(new HeaderField("cache-control", ""));
			entries.Add(new HeaderField("content-disposition", ""));
			entries.Add(new HeaderField("content-encoding", ""));
			entries.Add(new HeaderField("content-language", ""));
			entries.Add(new HeaderField("content-length", ""));
			entries.Add(new HeaderField("content-location", ""));
			entries.Add(new HeaderField("content-range", ""));
			entries.Add(new HeaderField("content-type", ""));
			entries.Add(new HeaderField("cookie", ""));
			entries.Add(new HeaderField("date", ""));
			entries.Add(new HeaderField("etag", ""));
			entries.Add(new HeaderField("expect", ""));
			entries.Add(new HeaderField("expires", ""));
			entries.Add(new HeaderField("from", ""));
			entries.Add(new HeaderField("host", ""));
			entries.Add(new HeaderField("if-match", ""));
			entries.Add(new HeaderField("if-modified-since", ""));
			entries.Add(new HeaderField("if-none-match", ""));
			entries.Add(new HeaderField("if-range", ""));
			entries.Add(new HeaderField("if-unmodified-since", ""));
			entries.Add(new HeaderField("last-modified", ""));
			entries.Add(new HeaderField("link", ""));
			entries.Add(new HeaderField("location", ""));
			entries.Add(new HeaderField("max-forwards", ""));
			entries.Add(new HeaderField("proxy-authenticate", ""));
			entries.Add(new HeaderField("proxy-authorization", ""));
			entries.Add(new HeaderField("range", ""));
			entries.Add(new HeaderField("referer", ""));
			entries.Add(new HeaderField("refresh", ""));
			entries.Add(new HeaderField("retry-after", ""));
			entries.Add(new HeaderField("server", ""));
			entries.Add(new HeaderField("set-cookie", ""));
			entries.Add(new HeaderField("strict-transport-security", ""));
			entries.Add(new HeaderField("transfer-encoding", ""));
			entries.Add(new HeaderField("user-agent", ""));
			entries.Add(new HeaderField("vary", ""));
			entries.Add(new HeaderField("via", ""));
			entries.Add(new HeaderField("www-authenticate", ""));
		}

		public HeaderField GetEntry( int index)
		{
			return (HeaderField)entries[index];
		}

		public void EvictToSize( int maxSize)
		{
			// size grows only through InsertEntry, and those entries sit after slot 61, so
			// removing the last element while size is positive removes only inserted entries,
			// oldest first. Example: two 36-byte entries with maxSize 40 removes one, leaving 36.
			while (size > maxSize)
			{
				int last = entries.Count - 1;
				HeaderField field = (HeaderField)entries[last];
				entries.Remove(field);
				size -= field.GetName().Length + field.GetValue().Length + 32;
			}
			return;
		}

		public void InsertEntry( string name, string value)
		{
			entries.Insert(NewEntryIndex, new HeaderField(name, value));
			// Example: name x-a and value 1 add 3 + 1 + 32 = 36 to size.
			size += name.Length + value.Length + 32;
		}

        /// <summary>
        /// Both name and value are compared with string.Equals, so case matters. The scan reaches
        /// fixed entries before inserted ones, and among inserted entries the newest comes first.
        /// </summary>
        public int FindEntry( HeaderField field)
        {
			for( int i = 1; i < entries.Count; i++)
			{
				if (((HeaderField)entries[i]).GetName().Equals(field.GetName()) && ((HeaderField)entries[i]).GetValue().Equals(field.GetValue()))
				{
					return i;
				}
			}
			return -1;
        }

        public int FindNameIndex( string name)
		{
			int index = -1;
			for(int i = 1; i < entries.Count; i++)
			{
				if (((HeaderField)entries[i]).GetName().Equals(name))
				{
					index = i;
					break;
				}
			}
			return index;
		}
	}
}
