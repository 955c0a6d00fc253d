/*
 * Interns character ranges of a StringBuilder: k hashes the range with a per-instance seed taken
 * from the tick count, searches one bucket chain, and returns the stored string on a match, so
 * equal ranges share one object. Misses are added at the chain head, and the table doubles once
 * the entry count reaches the bucket count.
 */
namespace ipw240P {

using System;
using System.Text;


#pragma warning disable 1591
#pragma warning disable 0169
#pragma warning disable 0414

// NameTable (String Interning)
// -- A cache table for string objects.

sealed class NameTable {

    internal sealed class Entry {

        public string Value;
        public int Hash;
        public Entry Next;
        public Entry( string value, int hash, Entry next ) {
            Value = value;
            Hash = hash;
            this.Next = next;
        }
    }
    private Entry[] buckets;
    private int count;
    /// <summary>
    /// Bucket count minus one, kept as 2^n - 1 so that hash &amp; mask is a slot; a negative hash
    /// still lands in range, e.g. -5 &amp; 31 = 27.
    /// </summary>
    private int mask;
    private int seed;

    public NameTable() {
        mask = 31;
        buckets = new Entry[mask + 1];
        seed = System.Environment.TickCount;
    }

    public string k( StringBuilder buffer, int start, int end ) {
        // First calculate the length
        int length = end - start;

        // An empty or reversed range returns "" without storing anything.
        if ( length > 0 ) {
            int hash = seed + length;

            // Start with a seed based on time
            hash += buffer[start] ^ (hash << 7);
            for ( int pos = start + 1 ; pos < end ; pos++ ) {
                hash += buffer[pos] ^ (hash << 7);
            }
            hash -= (hash >> 17);
            hash -= (hash >> 11);
            hash -= (hash >> 5);

            Entry entry = buckets[hash & mask];
            while ( entry != null ) {
                if ( entry.Hash == hash && NameTable.g( entry.Value, buffer, start, end ) ) {
                    return entry.Value;
                }
                entry = entry.Next;
            }
            return add( buffer.ToString( start, length ), hash );
        }
        return "";
    }

    private string add( string value, int hash ) {
        int slot = hash & mask;
        Entry entry = new Entry( value, hash, buckets[slot] );
        buckets[slot] = entry;
        // Tests the count before incrementing: with mask 31 the 32nd entry grows the table to 64
        // buckets.
        if ( count++ == mask ) {
            //-- create the larger table
            rehash();
        }
        return value;
    }

    private void rehash() {
        int newMask = (mask << 1) + 1;
        Entry[] newBuckets = new Entry[newMask + 1];
        Entry[] oldBuckets = buckets;
        Entry entry, next;
        // Entries are relinked rather than recreated, each placed by its stored hash under the new
        // mask.
        for ( int index = 0 ; index < oldBuckets.Length ; index++ ) {
            entry = oldBuckets[index];
            while ( entry != null ) {
                int slot = entry.Hash & newMask;
                next = entry.Next;
                entry.Next = newBuckets[slot];
                newBuckets[slot] = entry;
                entry = next;
            }
        }
        buckets = newBuckets;
        mask = newMask;
    }

    public static bool g( string value, StringBuilder buffer, int start, int end ) {
        int length = end - start;
        // The length check comes first so the character loop stays inside both value and the
        // range.
        if ( length != value.Length) return false;
        for ( int pos = 0 ; pos < length ; pos++) {
            if ( !( value[pos] == buffer[start + pos] ) ) return false;
        }
        return true;
    }
}

}
