/*
 * Buffers one block of DEFLATE symbols (literals and length/distance matches) while counting how
 * often each code is used in the two trees, then writes the block with dynamic Huffman codes.
 * Callers add symbols until an Add method returns true, then call WriteBlock, then Reset, because
 * WriteBlock leaves both the buffer and the counts in place.
 */
namespace XmlEncryption {
internal sealed class DeflateBlockWriter {
 internal HuffmanTreeEncoder literalTree;
 internal HuffmanTreeEncoder distanceTree;
 internal HuffmanTree codeLengthTree;
 /// <summary>
 /// symbolBytes holds either a literal byte or a match length minus 3, and distances holds the
 /// match distance, with 0 meaning a literal.
 /// </summary>
 internal byte[] symbolBytes;
 internal short[] distances;
 internal int bufferCount;
 /// <summary>
 /// DEFLATE's transmission order for the 19 code-length symbols, which puts the rarely used lengths
 /// last so that trailing zero entries can be trimmed from the header.
 /// </summary>
 internal byte[] CodeLengthOrder = new byte[19];
 public DeflateBlockWriter() {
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
 literalTree = new HuffmanTreeEncoder(286, 15);
 distanceTree = new HuffmanTreeEncoder(30, 15);
 codeLengthTree = new HuffmanTree(19, 7);
 symbolBytes = new byte[16384];
 distances = new short[16384];
 bufferCount = 0;
 }
 public void Reset() {
 literalTree = new HuffmanTreeEncoder(286, 15);
 distanceTree = new HuffmanTreeEncoder(30, 15);
 codeLengthTree = new HuffmanTree(19, 7);
 for (int i = 0; i < 16384; i++) {
 symbolBytes[i] = 0;
 distances[i] = 0;
 }
 bufferCount = 0;
 }
 /// <summary>
 /// A stored length (match length minus 3) below 8 gives 257 plus that length, and each halving
 /// while it is 8 or more adds 4. Stored 20 goes 20, 10, 5, giving 257+4+4+5 = 270, and stored 255
 /// is mapped straight to 285.
 /// </summary>
 private int GetLengthCode(int length) {
 if (length == 255) return 285;
 else {
 int code = 257;
 while (length >= 8) {
 code += 4;
 length >>= 1;
 }
 return code + length;
 }
 }
 /// <summary>
 /// Works on distance minus 1 and narrows its range in steps. For distance 5, 4 exceeds 3, which
 /// adds 2 and halves it to 2, giving code 4.
 /// </summary>
 private int GetDistanceCode(int distance) {
 distance--;
 int code = 0;
 if (distance > 511) {
 code += 16;
 distance >>= 8;
 }
 if (distance > 31) {
 code += 8;
 distance >>= 4;
 }
 if (distance > 7) {
 code += 4;
 distance >>= 2;
 }
 if (distance > 3) {
 code += 2;
 distance >>= 1;
 }
 return code + distance;
 }
 public bool AddLiteral(int literal) {
 symbolBytes[bufferCount] = (byte) literal;
 distances[bufferCount] = 0;
 bufferCount++;
 literalTree.H[literal]++;
 return bufferCount == 16384;
 }
 public bool AddMatch(int length, int distance) {
 symbolBytes[bufferCount] = (byte) (length - 3);
 distances[bufferCount] = (short) distance;
 bufferCount++;
 literalTree.H[GetLengthCode(length - 3)]++;
 distanceTree.H[GetDistanceCode(distance)]++;
 return bufferCount == 16384;
 }
 public void WriteBlock(BitWriter writer, bool isFinal) {
 // End-of-block symbol 256 is always sent last, so it must be counted to receive a code.
 literalTree.H[256]++;
 literalTree.S();
 distanceTree.S();
 literalTree.RunLengthEncode();
 distanceTree.RunLengthEncode();
 literalTree.CountFrequencies(codeLengthTree);
 distanceTree.CountFrequencies(codeLengthTree);
 codeLengthTree.S();
 // Counts code-length entries up to the last nonzero one in CodeLengthOrder order, with a minimum
 // of 4, which the 4-bit header field stores minus 4.
 int codeLengthCount = 4;
 for (int i = 18; i > codeLengthCount; i--) if (codeLengthTree.gpi[CodeLengthOrder[i]] != 0) codeLengthCount = i + 1;
 writer.c(isFinal ? 1 : 0, 1);
 writer.c(2, 2);
 writer.c((literalTree.k()) - 257, 5);
 writer.c((distanceTree.k()) - 1, 5);
 writer.c(codeLengthCount - 4, 4);
 for (int i = 0; i < codeLengthCount; i++) writer.c(codeLengthTree.gpi[CodeLengthOrder[i]], 3);
 literalTree.WriteTree(writer, codeLengthTree);
 distanceTree.WriteTree(writer, codeLengthTree);
 literalTree.m(writer);
 distanceTree.m(writer);
 for (int i = 0; i < bufferCount; i++) {
 if (distances[i] == 0) literalTree.U(symbolBytes[i] & 255);
 else {
 int length = symbolBytes[i] & 255;
 int distance = distances[i] & 65535;
 int lengthCode = GetLengthCode(length);
 int distanceCode = GetDistanceCode(distance);
 literalTree.U(lengthCode);
 // Codes 261-284 carry (code-261)/4 extra bits taken from the stored length, so code 270 sends 2
 // bits.
 if (lengthCode >= 261 && lengthCode <= 284) {
 int lengthBits = (lengthCode - 261) / 4;
 writer.c(length & ((1 << lengthBits) - 1), lengthBits);
 }
 distanceTree.U(distanceCode);
 if (distanceCode >= 4) {
 int distanceBits = (distanceCode - 2) / 2;
 writer.c((distance - 1) & ((1 << distanceBits) - 1), distanceBits);
 }
 }
 }
 literalTree.U(256);
 }
}

}
