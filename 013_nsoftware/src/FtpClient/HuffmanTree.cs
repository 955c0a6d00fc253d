#pragma warning disable

namespace FtpClient {
/// <summary>
/// This class handles the reading and writing of Huffman compression tables.
/// </summary>
internal class HuffmanTree {
    public short[] Frequencies;
    public short[] BitCodes;
    public byte[] CodeLengths;
    public byte MaxCodeLength = 15;
    private BitWriter writer = null;

    /// <summary>
    /// Four-bit reverse lookup: entry i is the bits of i in reverse order, e.g. 1 maps to 8 and 3
    /// maps to 12.
    /// </summary>
    private static byte[] reverseTable;

    static HuffmanTree() {
        reverseTable = null;
        reverseTable = new byte[16];
        reverseTable[0] = 0;
        reverseTable[1] = 8;
        reverseTable[2] = 4;
        reverseTable[3] = 12;
        for (int a = 0; a < 4; a++) {
            reverseTable[     4 + a] = (byte) (((reverseTable[a] +  2) & 0xF));
            reverseTable[ 2 * 4 + a] = (byte) (((reverseTable[a] +  1) & 0xF));
            reverseTable[ 3 * 4 + a] = (byte) (((reverseTable[a] +  3) & 0xF));
        }
    }

    /// <summary>
    /// This function reverses the bits in the argument.
    /// </summary>
    public static short ReverseBits(int value) {
            // Reverses a 16 bit value nibble by nibble, since deflate writes Huffman codes
            // starting from the most significant bit while the writer emits low bits first.
            return (short) ((reverseTable[value & 0xF] << 12) | (reverseTable[(value >> 4) & 0xF] << 8) | (reverseTable[(value >> 8) & 0xF] << 4) | (reverseTable[value >> 12] & 0xF));
    }

    /// <summary>
    /// Construct a Huffman compression table that can hold size symbols.
    /// </summary>
    ///
    /// <param name="size"> the number of symbols </param>
    /// <param name="maxBits"> the maximum dictionary depths allowed </param>
    public HuffmanTree(int size, int maxBits) {
        MaxCodeLength = (byte) maxBits;
        Frequencies = new short[size];
        BitCodes = new short[size];
        CodeLengths = new byte[size];
        for (int f = 0; f < size; f++) {
            Frequencies[f] = 0;
            BitCodes[f] = 0;
            CodeLengths[f] = 0;
        }
    }

    /// <summary>
    /// Creates a compression table.
    /// </summary>
    public void BuildTree() {
        try {
            // First create the dictionaries.
            HuffmanNode root = this.BuildHuffmanTree(Frequencies);
            root.SetCodeLengths(CodeLengths, 0);
            // May shorten codes longer than MaxCodeLength before codes are assigned.
            short[] counts = this.CountLengths(CodeLengths);

            // Now make the bit codes.
            AssignCodes(CodeLengths, counts);
        } catch (EngineException f) {
            if (f.P() == 132) {
                // Fewer than two used symbols: one symbol gets a one bit code.
                SetSingleCode();
            } else {
                throw f;
            }
        }
    }

    /// <summary>
    /// Set the stream to write out values.
    /// </summary>
    ///
    /// <param name="output"> the stream </param>
    public void SetWriter(BitWriter output) {
        writer = output;
    }

    /// <summary>
    /// Writes the code corresponding to symbol to the stream.
    /// </summary>
    ///
    /// <param name="symbol"> the code to write out </param>
    public void WriteSymbol(int symbol) {
            writer.P(BitCodes[symbol], CodeLengths[symbol]);
    }

    /// <summary>
    /// Returns the number of codes up to the last one in use.
    /// </summary>
    ///
    /// <returns> the count </returns>
    public int GetUsedCount() {
            int a = CodeLengths.Length - 1;
            while (CodeLengths[a] == 0 && a > 0) a--;
            return a + 1;
    }

    /// <summary>
    /// Creates a huffman tree from the array with length weights.
    /// </summary>
    private HuffmanNode BuildHuffmanTree(short[] weights) {
        NodeHeap heap = new NodeHeap(weights, weights.Length);
        while (heap.Size > 1) {
            HuffmanNode first = heap.Pop();
            HuffmanNode second = heap.Pop();
            heap.Push(new HuffmanNode(first, second));
        }
        return heap.Pop();
    }

    /// <summary>
    /// This function redistributes overlows.
    /// </summary>
    ///
    /// <param name="lengths"> the lenths of the codes </param>
    /// <param name="counts"> the number of codes </param>
    /// <param name="overflow">  the number of overflows </param>
    private void RedistributeOverflow(byte[] lengths, short[] counts, int overflow) {
        int bits = MaxCodeLength;
        do {
            // Finds the deepest length below the maximum that still has codes, then moves codes
            // one level deeper to free space for the clamped ones.
            while (counts[--bits] == 0) { }
            do {
                counts[bits]--;
                counts[bits + 1]++;
                // Each move one level deeper frees 2^(MaxCodeLength - bits) units, measured at the
                // maximum length.
                overflow -= 1 << (MaxCodeLength - bits);
                bits++;
            } while (overflow > 0 && bits < MaxCodeLength);
        } while (overflow > 0);
        if (overflow < 0) {
            counts[MaxCodeLength] += (short) (overflow/2);
            counts[MaxCodeLength - 1] -= (short) (overflow/2);
        }
        try {
            // Lengths are handed out again by frequency: the rarest symbols leave the heap first
            // and get the longest codes.
            NodeHeap heap = new NodeHeap(Frequencies, Frequencies.Length);
            for (int length = MaxCodeLength; length >= 1; length--) {
                for (int u = 0; u < counts[length]; u++)
                    lengths[heap.Pop().Symbol] = (byte) length;
            }
        } catch (EngineException z) {
            if (z.P() == 132) throw new EngineException(199, "Unexpected trivial heap.");
            throw z;
        }
    }

    /// <summary>
    /// This function finds overflows.
    /// </summary>
    ///
    /// <returns> the number of overflows </returns>
    private int CountOverflow(byte[] overflowCounts) {
        int total = 0;
        int carry = 0;
        // Walks the too-long lengths from deepest upward; two codes at one level weigh as much as
        // one code a level higher, hence the halving.
        for (int bits = MaxCodeLength + 100 - 1; bits >= (MaxCodeLength + 1); --bits) {
            if (carry % 2 != 0) throw new EngineException(199, "Uneven overflow.");
            carry /= 2;
            total += (overflowCounts[bits] + carry);
            carry += overflowCounts[bits];
        }
        return total;
    }

    /// <summary>
    /// This function counts overflows.
    /// </summary>
    /// <returns> the counter</returns>
    private short[] CountLengths(byte[] lengths) {
        // 100 extra slots leave room for tree depths above MaxCodeLength.
        byte[] overflowCounts = new byte[MaxCodeLength + 100];

        for (int h = 0; h < (MaxCodeLength + 100); h++) overflowCounts[h] = 0;
        bool overflowed = false;

        short[] counts = new short[MaxCodeLength + 1];

        for (int k = 0; k <= MaxCodeLength; k++) counts[k] = 0;
        for (int r = 0; r < lengths.Length; r++) {
            if (lengths[r] > MaxCodeLength) {
                overflowCounts[lengths[r]]++;
                lengths[r] = MaxCodeLength;
                overflowed = true;
            }
            counts[lengths[r]]++;
        }
        if (overflowed) {
            this.RedistributeOverflow(lengths, counts, this.CountOverflow(overflowCounts));
        }
        return counts;
    }

    /// <summary>
    /// Given the bit code lengths, it generates the canonic Huffman ordering.
    /// </summary>
    ///
    /// <param name="lengths"> the code lengths </param>
    /// <param name="counts"> the number of codes per length </param>
    private void AssignCodes(byte[] lengths, short[] counts) {
        int code = 0;

        // lowest possible code for a particular length
        counts[0] = 0;
        int[] nextCode = new int[MaxCodeLength + 1];
        for (int h = 1; h <= MaxCodeLength; h++) {
            nextCode[h] = code;
            // Codes are aligned to 16 bits, so a complete code set adds up to exactly 65536; e.g.
            // two length 1 codes give 2 × 32768.
            code += counts[h] << (16 - h);
        }
        if (code != 65536) throw new EngineException(199, "Codes do not add up");
        for (int l = 0; l < lengths.Length; l++) {
            if (lengths[l] != 0) {
                // Codes of the same length are handed out in symbol order, giving the canonical
                // Huffman codes deflate expects.
                BitCodes[l] = ReverseBits(nextCode[lengths[l]]);
                nextCode[lengths[l]] += (1 << (16 - lengths[l]));
            }
        }
    }

    /// <summary>
    /// Sets the code lengths to 1 for a single code.
    /// </summary>
    private void SetSingleCode() {
        int a = 0;
        while (a < Frequencies.Length && Frequencies[a] == 0) a++;
        // With no used symbol at all, symbol 0 still gets a code so the table is valid.
        if (a != Frequencies.Length) CodeLengths[a] = 1; else CodeLengths[0] = 1;
    }
}

}

#pragma warning restore
