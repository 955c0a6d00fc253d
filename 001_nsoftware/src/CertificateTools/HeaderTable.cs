/*
 * Stores one QPACK table: either the fixed static table loaded at construction, or a dynamic table
 * that appends new entries and evicts the oldest when size would exceed capacity. Each entry costs
 * name length plus value length plus 32, summed in tableSize. For dynamic tables GetEntry takes
 * absolute insert indices and subtracts droppedEntryCount, while FindExactMatch, FindNameMatch and
 * AddEntry return positions in the current list; the two agree only until the first eviction.
 */
using System;
using Asn1Support;

namespace CertificateTools
{
    internal class HeaderTable
	{
		private bool		isDynamic;
		public long			reservedCount;
		/// <summary>
		/// Counts every AddEntry call, including entries later evicted, so it only grows.
		/// </summary>
		private long		insertCount = 0;
		private long		capacity = 0;
		public long			tableSize = 0;
		/// <summary>
		/// Counts evicted entries and is the offset between absolute indices and list positions;
		/// FieldSectionCodec also reads it to decode the required insert count.
		/// </summary>
		public long			droppedEntryCount = 0;
		/// <summary>
		/// Holds HeaderField objects oldest first, so index 0 is always the next entry to evict.
		/// </summary>
		private ObjectList	entries = new ObjectList();

        public HeaderTable(bool dynamic)
        {
			isDynamic = dynamic;
			// The static entries go straight into the list, so a static table's insertCount,
			// tableSize and capacity stay 0.
			if (!isDynamic) LoadStaticTable();
        }

		public long GetCapacity()
		{
			return capacity;
		}

		public void SetCapacity( long value)
		{
			capacity = value;
			// Lowering capacity on a dynamic table evicts at once; a required size of 0 means only
			// the existing size must fit.
			if (isDynamic) EvictToFit(0);
		}

		private void EvictToFit( long required)
		{
			// Evicts from the front until the table plus the required bytes fits. Example:
			// capacity 100 with two 41-byte entries (tableSize 82) and required 41 drops one
			// entry, leaving 41 + 41 = 82. The loop stops once the list is empty, even if required
			// alone exceeds capacity.
			while (entries.Count > 0 && tableSize + required > capacity)
			{
				HeaderField field = (HeaderField)entries[0];
				entries.Remove(field);
				tableSize -= field.GetName().Length + field.GetValue().Length + 32;
				droppedEntryCount++;
			}
		}

		public long GetInsertCount()
		{
			return insertCount;
		}

		public int FindExactMatch( string name, string value)
		{
			for( int i = 0; i < entries.Count; i++)
			{
				HeaderField field = (HeaderField)entries[i];
				// The name is compared through StringUtil._8pC and the value with string.Equals,
				// and the first hit in list order wins.
				if (StringUtil._8pC(field.GetName(), name) == true && field.GetValue().Equals(value))
				{
					return i;
				}
			}
			return -1;
		}
		
		public int FindNameMatch( string name)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				if (StringUtil._8pC(((HeaderField)entries[i]).GetName(), name) == true)
				{
					return i;
				}
			}
			return -1;
		}

        public HeaderField GetEntry(int index)
        {
			// Example: after 5 inserts with 2 evicted, index 3 maps to position 1 and index 1 maps
			// to -1, which yields null; static tables use the index directly.
			long position = isDynamic ? index - droppedEntryCount : index;
			if (position < 0 || position >= entries.Count)
			{
				return null;
			}
			return (HeaderField)entries[(int)position];
        }

        public bool IsNameEligible(string name, string value)
        {
			return false;
        }

        public int AddEntry( string name, string value)
		{
			// Eviction makes room before appending. If the entry alone exceeds capacity, the table
			// is emptied and the entry is still appended, so callers that must respect capacity
			// check first, as AddDecoderEntry does.
			if (isDynamic) EvictToFit(name.Length + value.Length + 32);
			entries.Add(new HeaderField(name, value));
			tableSize += name.Length + value.Length + 32;
			insertCount++;
			// The returned list position equals insertCount - droppedEntryCount - 1, so it matches
			// the absolute index only while nothing has been evicted.
			return entries.Count - 1;
		}

		private void LoadStaticTable()
		{
			entries = new ObjectList();
			// Reference "Appendix A." https://www.rfc-editor.org/rfc/rfc9204.html#name-static-table-2
			entries.Add(new HeaderField(":authority", ""));
			entries.Add(new HeaderField(":path", "/"));
			entries.Add(new HeaderField("age", "0"));
			entries.Add(new HeaderField("content-disposition", ""));
			entries.Add(new HeaderField("content-length", "0"));
			entries.Add(new HeaderField("cookie", ""));
			entries.Add(new HeaderField("date", ""));
			entries.Add(new HeaderField("etag", ""));
			entries.Add(new HeaderField("if-modified-since", ""));
			entries.Add(new HeaderField("if-none-match", ""));
			entries.Add(new HeaderField("last-modified", ""));
			entries.Add(new HeaderField("link", ""));
			entries.Add(new HeaderField("location", ""));
			entries.Add(new HeaderField("referer", ""));
			entries.Add(new HeaderField("set-cookie", ""));
			entries.Add(new HeaderField(":method", "CONNECT"));
			entries.Add(new HeaderField(":method", "DELETE"));
			entries.Add(new HeaderField(":method", "GET"));
			entries.Add(new HeaderField(":method", "HEAD"));
			entries.Add(new HeaderField(":method", "OPTIONS"));
			entries.Add(new HeaderField(":method", "POST"));
			entries.Add(new HeaderField(":method", "PUT"));
			entries.Add(new HeaderField(":scheme", "http"));
			entries.Add(new HeaderField(":scheme", "https"));
			entries.Add(new HeaderField(":status", "103"));
			entries.Add(new HeaderField(":status", "200"));
			entries.Add(new HeaderField(":status", "304"));
			entries.Add(new HeaderField(":status", "404"));
			entries.Add(new HeaderField(":status", "503"));
			entries.Add(new HeaderField("accept", "*/*"));
			entries.Add(new HeaderField("accept", "application/dns-message"));
			entries.Add(new HeaderField("accept-encoding", "gzip, deflate, br"));
			entries.Add(new HeaderField("accept-ranges", "bytes"));
			entries.Add(new HeaderField("access-control-allow-headers", "cache-control"));
			entries.Add(new HeaderField("access-control-allow-headers", "content-type"));
			entries.Add(new HeaderField("access-control-allow-origin", "*"));
			entries.Add(new HeaderField("cache-control", "max-age=0"));
			entries.Add(new HeaderField("cache-control", "max-age=2592000"));
			entries.Add(new HeaderField("cache-control", "max-age=604800"));
			entries.Add(new HeaderField("cache-control", "no-cache"));
			entries.Add(new HeaderField("cache-control", "no-store"));
			entries.Add(new HeaderField("cache-control", "public, max-age=31536000"));
			entries.Add(new HeaderField("content-encoding", "br"));
			entries.Add(new HeaderField("content-encoding", "gzip"));
			entries.Add(new HeaderField("content-type", "application/dns-message"));
			entries.Add(new HeaderField("content-type", "application/javascript"));
			entries.Add(new HeaderField("content-type", "application/json"));
			entries.Add(new HeaderField("content-type", "application/x-www-form-urlencoded"));
			entries.Add(new HeaderField("content-type", "image/gif"));
			entries.Add(new HeaderField("content-type", "image/jpeg"));
			entries.Add(new HeaderField("content-type", "image/png"));
			entries.Add(new HeaderField("content-type", "text/css"));
			entries.Add(new HeaderField("content-type", "text/html;charset=utf-8"));
			entries.Add(new HeaderField("content-type", "text/plain"));
			entries.Add(new HeaderField("content-type", "text/plain;charset=utf-8"));
			entries.Add(new HeaderField("range", "bytes=0-"));
			entries.Add(new HeaderField("strict-transport-security", "max-age=31536000"));
			entries.Add(new HeaderField("strict-transport-security", "max-age=31536000;includesubdomains"));
			entries.Add(new HeaderField("strict-transport-security", "max-age=31536000;includesubdomains;preload"));
			entries.Add(new HeaderField("vary", "accept-encoding"));
			entries.Add(new HeaderField("vary", "origin"));
			entries.Add(new HeaderField("x-content-type-options", "nosniff"));
			entries.Add(new HeaderField("x-xss-protection", "1; mode=block"));
			entries.Add(new HeaderField(":status", "100"));
			entries.Add(new HeaderField(":status", "204"));
			entries.Add(new HeaderField(":status", "206"));
			entries.Add(new HeaderField(":status", "302"));
			entries.Add(new HeaderField(":status", "400"));
			entries.Add(new HeaderField(":status", "403"));
			entries.Add(new HeaderField(":status", "421"));
			entries.Add(new HeaderField(":status", "425"));
			entries.Add(new HeaderField(":status", "500"));
			entries.Add(new HeaderField("accept-language", ""));
			entries.Add(new HeaderField("access-control-allow-credentials", "FALSE"));
			entries.Add(new HeaderField("access-control-allow-credentials", "TRUE"));
			entries.Add(new HeaderField("access-control-allow-headers", "*"));
			entries.Add(new HeaderField("access-control-allow-methods", "get"));
			entries.Add(new HeaderField("access-control-allow-methods", "get, post, options"));
			entries.Add(new HeaderField("access-control-allow-methods", "options"));
			entries.Add(new HeaderField("access-control-expose-headers", "content-length"));
			entries.Add(new HeaderField("access-control-request-headers", "content-type"));
			entries.Add(new HeaderField("access-control-request-method", "get"));
			entries.Add(new HeaderField("access-control-request-method", "post"));
			entries.Add(new HeaderField("alt-svc", "clear"));
			entries.Add(new HeaderField("authorization", ""));
			entries.Add(new HeaderField("content-security-policy", "script-src 'none';object-src 'none';base-uri 'none'"));
			entries.Add(new HeaderField("early-data", "1"));
			entries.Add(new HeaderField("expect-ct", ""));
			entries.Add(new HeaderField("forwarded", ""));
			entries.Add(new HeaderField("if-range", ""));
			entries.Add(new HeaderField("origin", ""));
			entries.Add(new HeaderField("purpose", "prefetch"));
			entries.Add(new HeaderField("server", ""));
			entries.Add(new HeaderField("timing-allow-origin", "*"));
			entries.Add(new HeaderField("upgrade-insecure-requests", "1"));
			entries.Add(new HeaderField("user-agent", ""));
			entries.Add(new HeaderField("x-forwarded-for", ""));
			entries.Add(new HeaderField("x-frame-options", "deny"));
			entries.Add(new HeaderField("x-frame-options", "sameorigin"));
		}
	}
}
