/*
 * Runs the LZ77 stage of deflate. FillWindow copies elements of c from index a up to Q into the
 * 65535-byte window base.m, sliding the window when it would overflow. CompressBlock moves goz
 * through the window and finds repeats through the hash chains HashHead and HashPrev. It records
 * literals and matches in Trees until that BlockEncoder reports its symbol buffer full. Read then
 * has Trees write a block to gpb and resets Trees, then returns through S. When J is 1 or 3 and
 * input is used up, the tail is compressed; the block is flagged last only when J is 1, and J then
 * moves to 2 (from 1) or 0 (from 3).
 */
#pragma warning disable
using System;

namespace FtpClient {
/// <summary>
/// Implements the LZ77 sliding window functionality used in deflate.
/// </summary>
internal sealed class DeflateCompressor : DeflateStreamBase {

    /*
    * The size of the hash array, or the maximum number of hash chains that can
    * exist for a given window (16K).
    */
    public static int HashSize = 16384;

    internal BlockEncoder Trees;

    /// <summary>
    /// Chain limits per level 1 to 6, filled in the constructor with 6, 20, 45, 80, 200 and 1000.
    /// </summary>
    private int[] chainLengths = new int[6];
    internal int MaxChainLength = 80;           // max hash chain length, 80 by default

    internal int MaxMatch;                 // max match length, default 258
    internal short[] HashHead;           // heads of the hash chains
    internal short[] HashPrev;           // the next array of the hash map

    internal int BestLength, MatchStart;

    /// <summary>
    /// Sets the compression level.
    /// </summary>
    public void SetLevel(int level) {
        // Out-of-range levels are clamped. Level 9 becomes 6 and gives a chain length of 1000;
        // level 0 becomes 1 and gives 6.
        if (level < 1) level = 1;
        if (level > 6) level = 6;
        MaxChainLength = chainLengths[level - 1];
    }

    /*
    * Hashes a three byte sequence.
    */ 
    private int Hash(int first, int second, int third) {
        // Masking with 16383 keeps the result inside HashSize. For bytes 1, 2, 3: 64 ^ 16 ^ 3 =
        // 83.
        return ((first << 6) ^ (second << 3) ^ third) & 16383;
    }

    /**
    * Inserts a three character sequence with the given index into the hash
    * chain.
    */
    private void InsertString(int first, int second, int third, int position) {
        // Pushes position onto the front of its chain, and HashPrev[position] links to the former
        // head. Positions are stored as short and read back with & 65535.
        int index = ((first << 6) ^ (second << 3) ^ third) & 16383;
        short previous = HashHead[index];
        HashHead[index] = (short) position;
        HashPrev[position] = previous;
    }

    /*
    * Gets the longest match for the given position.
    */
    private void LongestMatch(int hash, int offset) {
        // Walks the chain from the newest candidate, skipping none, while candidates stay within
        // 32768 bytes of current. Offset 1 searches one byte ahead for lazy matching. BestLength
        // is not reset here, so a later call replaces the match only when it finds a longer one.
        int chain = MaxChainLength;
        int candidate = HashHead[hash] & 65535;
        int current = goz + offset;
        while (candidate != 65535 && candidate >= current - 32768 && chain-- > 0) {
            // Comparing the byte at BestLength first rejects, with one compare, candidates that
            // cannot beat the current best.
            if (base.m[candidate + BestLength] == base.m[current + BestLength]) {
                int length = 0;
                while (length < MaxMatch && base.m[candidate + length] == base.m[current + length]) length++;
                if (length > BestLength) {
                    BestLength = length;
                    MatchStart = candidate;
                    if (length == MaxMatch)
                        return;
                }
            }
            // When the budget runs out, the chain is cut at this candidate, so later searches
            // through it stop here too.
            if (--chain == 0) {
                HashPrev[candidate] = DeflateStreamBase.D;
                break;
            }
            candidate = HashPrev[candidate] & 65535;
        }
    }

    /*
    * Updates the sliding window to delete hashes and head entries that are
    * no longer usable.
    */
    private void SlideHashes(int shift) {
        // Rebases stored positions after the window moves left by shift bytes. With shift 1000, a
        // head of 5000 becomes 4000 and a head of 700 becomes DeflateStreamBase.D.
        for (int j = 0; j < HashSize; j++) {
            int head = HashHead[j] & 65535;
            if (head != 65535) {
                if (head < shift) {
                    HashHead[j] = DeflateStreamBase.D;
                } else {
                    HashHead[j] -= (short) shift;
                }
            }
        }
        // Links for positions below shift are dropped, because the loop starts at shift and writes
        // to v - shift.
        for (int v = shift; v < goz; v++) {
            int previous = HashPrev[v] & 65535;
            if (previous == 65535 || previous < shift) {
                HashPrev[v - shift] = DeflateStreamBase.D;
            } else {
                HashPrev[v - shift] = (short) (previous - shift);
            }
        }
    }

    /**
    * Compresses the window contents into symbols until the block is full.
    */
    private bool CompressBlock(bool partial) {
        int index, previous;
        bool full = false;
        int hash;
        // Stops 259 bytes short of base.x, leaving room for a 258-byte match that starts one byte
        // ahead.
        int limit = base.x - 257 - 2;
        // Restored on every call because CompressRemaining lowers MaxMatch near the end of input.
        MaxMatch = 258;
        while (goz < limit) {
            hash = Hash(base.m[goz], base.m[goz + 1], base.m[goz + 2]);
            BestLength = 0;
            if (HashHead[hash] != DeflateStreamBase.D) {
                LongestMatch(hash, 0);
            }
            // Lazy matching: the position one byte ahead is also tried. If it matches longer, the
            // current byte goes out as a literal and the longer match is used. For example, length
            // 4 at goz 100 and length 7 at 101 give a literal for byte 100, then a match of 7 at
            // 101.
            if (BestLength > 2) {
                int firstLength = BestLength;
                hash = Hash(base.m[goz + 1], base.m[goz + 2], base.m[goz + 3]);
                if (HashHead[hash] != DeflateStreamBase.D) {
                    LongestMatch(hash, 1);
                    if (firstLength < BestLength) {
                        InsertString(base.m[goz], base.m[goz + 1], base.m[goz + 2], goz);
                        /* append the byte before the match & try again */
                        full = Trees.AddLiteral(base.m[goz++] & 0xFF);
                        if (full) {
                            return true;
                        }
                    }
                }
                InsertString(base.m[goz], base.m[goz + 1], base.m[goz + 2], goz);
                // The distance is goz minus MatchStart; goz 500 and MatchStart 300 give a distance
                // of 200.
                full = Trees.AddMatch(BestLength, goz - MatchStart);
                int matchEnd = goz + BestLength;
                goz++;
                // On a full block goz jumps past the match, and the skipped positions are not
                // hashed.
                if (full) {
                    goz = matchEnd;
                    return true;
                }
                // Inserts every position inside the match so later searches can reach them.
                while (goz < matchEnd) {
                    index = ((base.m[goz] << 6) ^ (base.m[goz + 1] << 3) ^ base.m[goz + 2]) & 16383;
                    previous = HashHead[index];
                    HashHead[index] = (short) goz;
                    HashPrev[goz] = (short) previous;
                    goz++;
                }
            } else {
                index = ((base.m[goz] << 6) ^ (base.m[goz + 1] << 3) ^ base.m[goz + 2]) & 16383;
                previous = HashHead[index];
                HashHead[index] = (short) goz;
                HashPrev[goz] = (short) previous;
                full = Trees.AddLiteral(base.m[goz++] & 0xFF);
            }
            if (full) {
                return true;
            }
        }
        // In partial mode the last 259 bytes stay for a later call; otherwise the tail is finished
        // here.
        if (partial) {
            return false;
        }
        CompressRemaining();
        return true;
    }

    /*
    * Compresses the bytes left at the end of the input.
    */
    private void CompressRemaining() {
        // Finishes the end of input without lazy matching. MaxMatch is capped at the bytes left,
        // so 100 remaining bytes allow at most a 100-byte match. Positions in the last two bytes
        // lack three bytes to hash, and the final loop emits them as literals.
        bool full = true;
        while (goz < base.x - 2) {
            int hash = Hash(base.m[goz], base.m[goz + 1], base.m[goz + 2]);
            BestLength = 0;
            if (HashHead[hash] != DeflateStreamBase.D) {
                MaxMatch = base.x - goz < 258 ? base.x - goz : 258;
                LongestMatch(hash, 0);
            }
            InsertString(base.m[goz], base.m[goz + 1], base.m[goz + 2], goz);
            if (BestLength >= 3) {                
                full = Trees.AddMatch(BestLength, goz - MatchStart);
                int matchEnd = goz + BestLength;                
                goz++;
                while (goz < matchEnd) {
                    if (goz < base.x - 2) {
                        InsertString(base.m[goz], base.m[goz + 1], base.m[goz + 2], goz);
                    }
                    goz++;
                }
            } else {
                full = Trees.AddLiteral(base.m[goz++] & 0xFF);
            }
            if (full) {
                return;
            }
        }
        while (goz < base.x) {
            full = Trees.AddLiteral(base.m[goz++] & 0xFF);
            if (full)
                return;
        }
    }

    /*
    * Copies data from the source to the sliding window.
    */
    private void FillWindow() {
        // When the new data would not fit and goz is past 32768, the window slides so goz lands at
        // 32768, keeping 32768 bytes of history. With goz 40000 the shift is 7232, and base.x
        // drops by the same amount.
        if (base.x + Q - a >= 65535 && goz > 32768) {
            int shift = goz - 32768;
            System.Array.Copy(base.m, shift, base.m, 0, base.x - shift);
            SlideHashes(shift);
            goz -= shift;
            base.x = base.x - shift;
        }
        // Copies as many elements from c, starting at a, as fit in the free part of base.m, and
        // advances both a and base.x.
        int length = Math.Min(65535 - base.x, Q - a);
        System.Array.Copy(c, a, base.m, base.x, length);
        base.x = base.x + length;
        a += length;
    }

    /*
    * Compresses the window and reads out compressed bytes.
    */
    public override int Read(byte[] buffer, int offset, int count) {
        if (!gpb.M()) return S(buffer, offset, count);
        if (a < Q) FillWindow();
        // Compresses only while at least 257 bytes lie beyond goz.
        if (goz + 257 <= base.x) {
            bool full = CompressBlock(true);
            if (full) {
                // Trees keeps adding to its frequencies, so it is reset after each block it
                // writes.
                Trees.WriteBlock(gpb, false);
                Trees.Reset();
                return S(buffer, offset, count);
            }
        }
        // While more elements remain to be copied, the call repeats to refill the window before
        // the final compression.
        if ((J == 1 || J == 3) && a < Q) return Read(buffer, offset, count);
        if (J == 1 || J == 3) {
            CompressBlock(false);
            // If Trees filled before the end of the window, a non-final block goes out and the
            // rest waits for the next call.
            if (goz != base.x) {
                Trees.WriteBlock(gpb, false);
                Trees.Reset();
                return S(buffer, offset, count);
            } else {
                Trees.WriteBlock(gpb, (J == 1));
                Trees.Reset();
                if (J == 1) gpb.q();
                J = (J == 1) ? 2 : 0;
                return S(buffer, offset, count);
            }
        } else if (J == 2) {
            return S(buffer, offset, count);
        }
        // Reached only when J is 0 and nothing is left to compress.
        return 0;
    }

    /// <summary>
    /// Same steps as Read, except that the refill repeat is awaited; block writing stays
    /// synchronous.
    /// </summary>
    public override async System.Threading.Tasks.Task<int> ReadAsync(byte[] buffer, int offset, int count) {
        if (!gpb.M()) return S(buffer, offset, count);
        if (a < Q) FillWindow();
        if (goz + 257 <= base.x) {
            bool full = CompressBlock(true);
            if (full) {
                Trees.WriteBlock(gpb, false);
                Trees.Reset();
                return S(buffer, offset, count);
            }
        }
        if ((J == 1 || J == 3) && a < Q) return await ReadAsync(buffer, offset, count);
        if (J == 1 || J == 3) {
            CompressBlock(false);
            if (goz != base.x) {
                Trees.WriteBlock(gpb, false);
                Trees.Reset();
                return S(buffer, offset, count);
            } else {
                Trees.WriteBlock(gpb, (J == 1));
                Trees.Reset();
                if (J == 1) gpb.q();
                J = (J == 1) ? 2 : 0;
                return S(buffer, offset, count);
            }
        } else if (J == 2) {
            return S(buffer, offset, count);
        }
        return 0;
    }

    /// <summary>
    /// Constructs a compressor with empty hash chains.
    /// </summary>
    public DeflateCompressor() {
        chainLengths[0] = 6;
        chainLengths[1] = 20;
        chainLengths[2] = 45;
        chainLengths[3] = 80;
        chainLengths[4] = 200;
        chainLengths[5] = 1000;
        Trees = new BlockEncoder();
        gpb = new BitWriter();
        J = 0;
        gpa = 0;

        // The window and HashPrev both hold 65535 entries, so each window position has a link
        // slot.
        base.m = new byte[65535];
        goz = 0;
        base.x = 0;
        HashHead = new short[HashSize];
        for (int h = 0; h < HashSize; h++) {
            HashHead[h] = DeflateStreamBase.D;
        }
        HashPrev = new short[65535];
        for (int k = 0; k < 65535; k++) {
            HashPrev[k] = DeflateStreamBase.D;
        }
        // Reset also calls base.Reset and Trees.Reset on top of the chain initialisation done
        // above.
        Reset();
    }

    /// <summary>
    /// Reinits the compressor with empty hash chains.
    /// </summary>
    public override void Reset() {
        base.Reset();
        Trees.Reset();
        for (int h = 0; h < HashSize; h++) {
            HashHead[h] = DeflateStreamBase.D;
        }
        for (int k = 0; k < 65535; k++) {
            HashPrev[k] = DeflateStreamBase.D;
        }
    }
}

}

#pragma warning restore
