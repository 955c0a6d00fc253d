#pragma warning disable

namespace FtpClient {
/// <summary>
/// The <b>BlockEncoder</b> class is used to code data using the deflate.
/// </summary>
internal sealed class BlockEncoder {
    internal DynamicTree LiteralTree;
    internal DynamicTree DistanceTree;
    internal HuffmanTree CodeLengthTree;
    internal byte[] Symbols;
    internal short[] Distances;
    internal int SymbolCount;

    /// <summary>
    /// Deflate writes the code length code lengths in this fixed order so trailing zeros can be
    /// cut.
    /// </summary>
    internal byte[] CodeLengthOrder = new byte[19];

    /// <summary>
    /// Constructs the deflater.
    /// </summary>
    public BlockEncoder() {
        CodeLengthOrder[0] = 16;
        CodeLengthOrder[1] = 17;
        CodeLengthOrder[2] = 18;
        CodeLengthOrder[3] = 0;
        CodeLengthOrder[4] = 8;
        CodeLengthOrder[5] = 7;
        CodeLengthOrder[6] = 9;
        CodeLengthOrder[7] = 6;
        CodeLengthOrder[8] = 10;
        CodeLengthOrder[9] = 5;
        CodeLengthOrder[10] = 11;
        CodeLengthOrder[11] = 4;
        CodeLengthOrder[12] = 12;
        CodeLengthOrder[13] = 3;
        CodeLengthOrder[14] = 13;
        CodeLengthOrder[15] = 2;
        CodeLengthOrder[16] = 14;
        CodeLengthOrder[17] = 1;
        CodeLengthOrder[18] = 15;
        LiteralTree = new DynamicTree(286, 15);
        DistanceTree = new DynamicTree(30, 15);
        CodeLengthTree = new HuffmanTree(19, 7);
        // Blocks hold at most 16384 symbols; a Distances entry of 0 marks a literal.
        Symbols = new byte[16384];
        Distances = new short[16384];
        SymbolCount = 0;
    }

    /// <summary>
    /// Force the deflater to re-init using no dictionary.
    /// </summary>
    public void Reset() {
        LiteralTree = new DynamicTree(286, 15);
        DistanceTree = new DynamicTree(30, 15);
        CodeLengthTree = new HuffmanTree(19, 7);
        for (int c = 0; c < 16384; c++) {
            Symbols[c] = 0;
            Distances[c] = 0;
        }
        SymbolCount = 0;
    }

    /// <summary>
    /// Returns the heading for a literal.
    /// </summary>
    private int LengthCode(int length) {
        // Lengths are stored minus 3, so 255 means a match of 258, which has its own code 285.
        if (length == 255) return 285;
        int code = 257;
        // Each doubling of the length moves up four codes; e.g. stored 20 gives 257+4+4+5 = 270.
        while (length >= 8) {
            code += 4;
            length >>= 1;
        }
        return code + length;
    }


    /// <summary>
    /// Returns the distance heading for the number.
    /// </summary>
    private int DistanceCode(int distance) {
        // Codes are found from distance - 1 by halving with 2 codes per power of two; e.g.
        // distance 5 gives 4, which maps to code 4.
        --distance;
        int code = 0;
        if (distance > 0x1FF) {
            code += 16;
            distance >>= 8;
        }
        if (distance > 0x1F) {
            code += 8;
            distance >>= 4;
        }
        if (distance > 0x7) {
            code += 4;
            distance >>= 2;
        }
        if (distance > 0x3) {
            code += 2;
            distance >>= 1;
        }
        return code + distance;
    }

    /// <summary>
    /// Records a literal that didn't repeat.
    /// </summary>
    ///
    /// <param name="literal"> the character </param>
    ///
    /// <returns> true if it is time to compress and output </returns>
    public bool AddLiteral(int literal) {
        this.Symbols[SymbolCount] = (byte) literal;
        this.Distances[SymbolCount] = 0;
        SymbolCount++;
        LiteralTree.Frequencies[literal]++;
        return (SymbolCount == 16384) ? true : false;
    }

    /// <summary>
    /// Records repeating data where dist is the distance of the repeating data,
    /// and length is the length.
    /// </summary>
    ///
    /// <param name="length"> the length of the repeating stream </param>
    /// <param name="dist"> the distance back to repeat </param>
    ///
    /// <returns> true if it is time to compress and output </returns>
    public bool AddMatch(int length, int dist) {
        // Fits in a byte because match lengths run from 3 to 258.
        this.Symbols[SymbolCount] = (byte)(length - 3);
        this.Distances[SymbolCount] = (short) dist;
        SymbolCount++;
        this.LiteralTree.Frequencies[LengthCode(length - 3)]++;
        this.DistanceTree.Frequencies[DistanceCode(dist)]++;
        return (SymbolCount == 16384) ? true : false;
    }

    /// <summary>
    /// Codes the data onto the output stream.
    /// </summary>
    ///
    /// <param name="output"> the stream to write the coded data to </param>
    ///
    /// <param name="last"> true if this is the last block </param>
    public void WriteBlock(BitWriter output, bool last) {
        // Counts the end-of-block symbol 256 written at the end of every block.
        LiteralTree.Frequencies[256]++;
        LiteralTree.BuildTree();
        DistanceTree.BuildTree();
        LiteralTree.EncodeLengths();
        DistanceTree.EncodeLengths();
        LiteralTree.CountFrequencies(CodeLengthTree);
        DistanceTree.CountFrequencies(CodeLengthTree);
        CodeLengthTree.BuildTree();
        int codeCount = 4;
        // At least four code length codes are always sent; the count stops at the last non-zero
        // one in transmit order.
        for (int h = 18; h > codeCount; h--)
            if (CodeLengthTree.CodeLengths[CodeLengthOrder[h]] != 0) codeCount = h + 1;
        output.P((last ? 1 : 0), 1);
        output.P(2, 2); // type 2
        // Header fields are HLIT, HDIST and HCLEN as offsets from their minimums 257, 1 and 4.
        output.P(LiteralTree.GetUsedCount() - 257, 5);
        output.P(DistanceTree.GetUsedCount() - 1, 5);
        output.P(codeCount - 4, 4);
        for (int l = 0; l < codeCount; l++) output.P(CodeLengthTree.CodeLengths[CodeLengthOrder[l]], 3);
        LiteralTree.WriteTokens(output, CodeLengthTree);
        DistanceTree.WriteTokens(output, CodeLengthTree);

        // Load the values back in from the above initialized code model
        LiteralTree.SetWriter(output);
        DistanceTree.SetWriter(output);

        // Loop through the saved literals
        for (int t = 0; t < SymbolCount; t++) {
            if (Distances[t] == 0) {
                LiteralTree.WriteSymbol(Symbols[t] & 0xFF);
            } else {
                int value = Symbols[t] & 0xFF;                 // value
                int distance = Distances[t] & 0xFFFF;
                int lengthCode = LengthCode(value);
                int distanceCode = DistanceCode(distance);
                LiteralTree.WriteSymbol(lengthCode);        // symbol for the value
                if (lengthCode >= 261 && lengthCode <= 284) {
                    // Length codes 261 to 284 take (code - 261) / 4 extra bits, e.g. 270 takes 2
                    // bits.
                    int extraBits = (lengthCode - 261)/4;
                    output.P(value & ((1 << extraBits) - 1), extraBits);
                }
                DistanceTree.WriteSymbol(distanceCode);          // distance
                if (distanceCode >= 4) {
                    // Distance codes from 4 up take (code - 2) / 2 extra bits; lower codes have
                    // none.
                    int distanceBits = (distanceCode - 2)/2;
                    output.P((distance-1) & ((1 << distanceBits) - 1), distanceBits);
                }
            }
        }
        LiteralTree.WriteSymbol(256); // end of block
    }
}

}

#pragma warning restore
