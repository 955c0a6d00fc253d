/*
 * Interns strings taken from ranges of a StringBuilder, so equal character runs return one shared
 * string instance. A lookup hashes the range with a per-instance seed, walks the chained bucket
 * chosen by masking the hash, and adds a new entry on a miss. The bucket array doubles once the
 * entry count reaches its size.
 */
using System;
using System.Text;

using nsoftware.RalnoLor;

namespace Compression.Bzip2{
	internal sealed class SymbolTable
	{
		internal sealed class Entry
		{
        			public string Text;
        			public int Hash;
       			public Entry Next;
       			public Entry(string str, int hash, Compression.Bzip2.SymbolTable.Entry next)         			{
                			Text = str;
                			this.Hash = hash;
                			Next = next;
            			}
        		}

        		private Compression.Bzip2.SymbolTable.Entry[] m_buckets;
        		private int m_count = 0;
        		// must be a power of two - 1

        		private int m_mask;
        		// Seed the hash with a different value every time. This prevents very
	// simple DoS (denial-of-service) attacks based on sending crafted
	// strings that all hash into the same bucket.

        		private int m_seed;

        		/// <summary>
        		/// Starts with 32 buckets; the seed comes from Environment.TickCount, so hash
        		/// values differ between instances and runs.
        		/// </summary>
        		public SymbolTable()
        		{
        			m_mask = 31;
        			m_buckets = new Compression.Bzip2.SymbolTable.Entry[m_mask + 1];
        			m_seed = System.Environment.TickCount;
        		}

    		public string Intern(System.Text.StringBuilder chrs, int start, int limit) 
		{
        		int len = limit - start;
        		// An empty or reversed range returns the empty string without creating an entry.
        		if (len > 0)
        		{
        		int hashCode = m_seed + len;

        		// This code has been explicitly hand-crafted so that it
		// inlines well. Be careful.
		hashCode += chrs[start] ^ (hashCode << 7);

		for (int i = (start+1); i < limit; i++) {
		    hashCode += chrs[i] ^ (hashCode << 7);
		}
		
		hashCode -= (hashCode >> 17);
		hashCode -= (hashCode >> 11);
		hashCode -= (hashCode >>  5);

		// Locate and check the Entry using reference compare and short-circuit evaluation
		Compression.Bzip2.SymbolTable.Entry last = m_buckets[hashCode & m_mask];
		// The stored hash is compared first, so the character-by-character check runs only on
		// likely matches.
		for (Compression.Bzip2.SymbolTable.Entry item = last; item != null; item = item.Next) {
		    if (item.Hash == hashCode && MatchesAt(item.Text, chrs, start, limit)) {
		        return item.Text;
		    }
		}
            	// Create a new Entry if there's no match
            	return AddEntry(chrs.ToString(start, len), hashCode);
            	} else {
		return "";
            	}
        	}

        	private string AddEntry(string str, int hashCode)
        	{
        		// Masking keeps the index within the bucket array even when the hash is negative.
        		int index = hashCode & m_mask;
        		SymbolTable.Entry item = new SymbolTable.Entry(str, hashCode, m_buckets[index]);
        		m_buckets[index] = item;
        		// m_count is compared before it is incremented, so with mask 31 the 32nd entry
        		// triggers growth to 64 buckets and mask 63.
        		if (m_count++ == m_mask) {
		    Rehash();
		}
        		return str;
        	}

        	private void Rehash()
        	{
            			int newMask = (m_mask << 1) + 1;
            			SymbolTable.Entry[] ref2 = new SymbolTable.Entry[newMask + 1];
            			SymbolTable.Entry[] @ref = m_buckets;
            			SymbolTable.Entry nextt;
            			for (int i = 0; i < @ref.Length; i++) {
                			for (SymbolTable.Entry tablee = @ref[i]; tablee != null; tablee = nextt) {
                    				// Each entry keeps its full hash, so it can be placed with the
                    				// wider mask without hashing its text again; chains are
                    				// rebuilt by prepending.
                    				int newI = (int)tablee.Hash & newMask;
                    				nextt = tablee.Next;
                    				tablee.Next = ref2[newI];
                    				ref2[newI] = tablee;
                			}
            			}
            			m_buckets = ref2;
            			m_mask = newMask;
        		}

        		public static bool MatchesAt(string symbol, System.Text.StringBuilder chrs, int start, int limit)
        		{
        		    int len = limit - start;
            		    // Strings of a different length fail at once; otherwise every character is
            		    // compared in order.
            		    if (len == symbol.Length) {
                		for (int i = 0; i < len; i++) {
                    			if (symbol[i] != chrs[start + i]) {
                        			return false;
                    			}
                		}
                	    return true;
            		    } else {
                	    return false;
            		    }
        		}
        	    }// SymbolTable
}
