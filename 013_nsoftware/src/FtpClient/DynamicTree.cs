#pragma warning disable

namespace FtpClient {
/// <summary>
/// This class contains a recptable (sic) table for Huffman compression.
/// </summary>
internal sealed class DynamicTree : HuffmanTree {
    /// <summary>
    /// Code length alphabet: 0 to 15 give a length directly, 16 repeats the previous length, 17 and
    /// 18 are runs of zeros.
    /// </summary>
    internal byte[] LengthTokens;
    internal int[] TokenExtras;
    internal int[] TokenExtraBits;
    internal int Count = 0;

    /// <summary>
    /// Constructs a recptacle table. After constructing it, build your input and
    /// call EncodeLengths().
    /// </summary>
    public DynamicTree(int size, int maxBits) : base(size, maxBits) {
        Count = 0;
    }

    /// <summary>
    /// Returns the number of following code lengths equal to the given value.
    /// </summary>
    private int CountRun(int value, int start, int limit) {
        int h = 0;
        while (start < CodeLengths.Length && h < limit && CodeLengths[start++] == value) h++;
        return h;
    }

    /// <summary>
    /// Creates the header for the table.
    /// </summary>
    public void EncodeLengths() {
        int c = 0;
        LengthTokens = new byte[CodeLengths.Length];
        TokenExtras = new int[CodeLengths.Length];
        TokenExtraBits = new int[CodeLengths.Length];
        while (c < CodeLengths.Length) {
            if (CodeLengths[c] == 0) {
                // 18 covers 11 to 138 zeros, so the run is capped at 138 including the current
                // one.
                int run = 1 + this.CountRun(0, c + 1, 137);
                // Trailing zeros are not written, since the header count ends the table; an
                // all-zero table still gets one token.
                if (c + run == CodeLengths.Length) {
                    if (Count == 0) LengthTokens[Count++] = 0;
                    return;
                }
                if (run >= 11) {
                    TokenExtraBits[Count] = 7;
                    TokenExtras[Count] = run - 11;
                    LengthTokens[Count++] = 18;
                    c += run;
                } else if (run >= 3) {
                    TokenExtraBits[Count] = 3;
                    TokenExtras[Count] = run - 3;
                    LengthTokens[Count++] = 17;
                    c += run;
                } else {
                    LengthTokens[Count++] = 0;
                    c++;
                }
            } else {
                // Token 16 repeats the previous length 3 to 6 times, so the run is capped at 7
                // including the literal one.
                int run = 1 + this.CountRun(CodeLengths[c], c + 1, 6);
                LengthTokens[Count++] = CodeLengths[c];
                c++;
                if (run >= 4) {
                    // Only runs of four or more equal lengths use 16; one is written directly and
                    // the rest are repeats, e.g. a run of 5 writes the length and then 16 with
                    // extra 0.
                    TokenExtras[Count] = (byte)(run - 4);
                    TokenExtraBits[Count] = 2;
                    LengthTokens[Count++] = 16;
                    c += run - 1;
                }
            }
        }
    }

    /// <summary>
    /// Writes the table and builds the recptacle table.
    /// </summary>
    public void WriteTokens(BitWriter output, HuffmanTree codes) {
        codes.SetWriter(output);
        for (int g = 0; g < Count; g++) {
            codes.WriteSymbol(LengthTokens[g]);
            // Tokens 16, 17 and 18 are followed by their extra bits.
            if (LengthTokens[g] > 15) {
                output.P(TokenExtras[g], TokenExtraBits[g]);
            }
        }
    }

    /// <summary>
    /// Generates the frequencies for the recptacle table. It uses the weights of
    /// the codes in the respective tables provided to count.
    /// </summary>
    ///
    /// <param name="codes">  the current recptacle table </param>
    public void CountFrequencies(HuffmanTree codes) {
        for (int f = 0; f < Count; f++) codes.Frequencies[LengthTokens[f]]++;
    }

}

}

#pragma warning restore
