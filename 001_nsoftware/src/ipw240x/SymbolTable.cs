/*
 * Interns character ranges of a StringBuilder, so equal text always yields the same string object
 * from one table. w hashes the range from c up to but not including e, walks the matching bucket
 * chain and uses D to compare characters. If no entry matches, it builds a new string and stores
 * it through AddSymbol. The bucket count is always a power of two, and mask is that count minus
 * one.
 */
using System;

namespace ipw240x
{
/************************************************************************************************************************/
internal sealed class SymbolTable		/* Simple symbol table */
{
	private SymbolTable.Entry[] buckets;
	private int count;
	private int mask;
	private int hashSeed;

	public SymbolTable() {
		this.mask = 31;
		buckets = new SymbolTable.Entry[this.mask + 1];
		// The seed is taken per instance from the tick count, so hash values differ between tables
		// and between runs.
		this.hashSeed = Environment.TickCount;
	}

	public string w(System.Text.StringBuilder b, int c, int e) {
		int g = e - c;

		// An empty or reversed range returns "" and adds nothing to the table.
		if (!(g > 0)) return "";

		int seed = this.hashSeed + g;

		seed += (b[c] ^ (seed << 7));

		for (int i = c + 1; i < e; i++) {
			seed += (b[i] ^ (seed << 7));
		}

		// These shifts fold high bits down into the low bits that mask selects.
		seed -= (seed >> 17);
		seed -= (seed >> 11);
		seed -= (seed >> 5);

		for (SymbolTable.Entry j = buckets[seed & this.mask];j != null;j = j.next) {
			// The stored hash is compared first, so most non-matching entries skip the character
			// loop.
			if (j.hash == seed && ipw240x.SymbolTable.D(j.symbol, b, c, e)) {
				return j.symbol;
			}
		}

		return this.AddSymbol(b.ToString(c, g), seed);
	}

	private string AddSymbol(string b, int c) {
		int e = c & this.mask;
		ipw240x.SymbolTable.Entry f = new ipw240x.SymbolTable.Entry(b, c, buckets[e]);
		buckets[e] = f;
		// The check uses the count before the increment, so growth happens as the (mask+1)th entry
		// is added: the 32nd entry in 32 buckets grows the table to 64.
		if (this.count++ == this.mask) {
			this.Rehash();
		}
		return b;
	}

	private void Rehash() {
		int b = (this.mask << 1) + 1;
		ipw240x.SymbolTable.Entry[] c = new ipw240x.SymbolTable.Entry[b + 1];
		ipw240x.SymbolTable.Entry[] e = buckets;
		for (int i = 0;i < e.Length;i++) {
			ipw240x.SymbolTable.Entry f = e[i];
			while (f != null) {
				int g = f.hash & b;
				ipw240x.SymbolTable.Entry j = f.next;
				// Existing entries are relinked rather than copied, reusing their stored hash.
				f.next = c[g];
				c[g] = f;
				f = j;
			}
		}
		buckets = c;
		this.mask = b;
	}

	public static bool D(string b, System.Text.StringBuilder c, int e, int f) {
		int g = f - e;
		if (!(g == b.Length)) return false;
		for (int i = 0;i < g;i++) {
			if (!(b[i] == c[e + i])) return false;
		}
		return true;
	}

	internal sealed class Entry
	{
		public string symbol;
		public int hash;
		public SymbolTable.Entry next;

		public Entry(string b, int c, SymbolTable.Entry e) {
			symbol = b;
			hash = c;
			this.next = e;
		}
	}
}

} //end namespace
