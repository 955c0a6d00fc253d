/*
 * Turns a tree's per-symbol gpi values into DEFLATE code-length symbols, folding runs into repeat
 * codes 16, 17 and 18 with extra bits. CountFrequencies feeds these symbols into the code-length
 * tree before WriteTree emits them through it.
 */
namespace XmlEncryption {
internal sealed class HuffmanTreeEncoder : HuffmanTree {

 internal byte[] Symbols;
 internal int[] ExtraBits;
 internal int[] ExtraBitLengths;
 internal int symbolCount = 0;
 public HuffmanTreeEncoder(int elementCount, int maxBitLength) : base(elementCount, maxBitLength) {
 symbolCount = 0;
 }
 private int CountRun(int value, int start, int max) {
 int count = 0;
 while (start < gpi.Length && count < max && gpi[start++] == value) count++;
 return count;
 }
 /// <summary>
 /// Zero runs of 11-138 become 18 with 7 extra bits and runs of 3-10 become 17 with 3 extra bits. A
 /// nonzero value is sent once, and 3-6 further copies of it become 16 with 2 extra bits.
 /// </summary>
 public void RunLengthEncode() {
 int index = 0;
 Symbols = new byte[gpi.Length];
 ExtraBits = new int[gpi.Length];
 ExtraBitLengths = new int[gpi.Length];
 while (index < gpi.Length) {
 if (gpi[index] == 0) {
 int zeroRun = 1 + CountRun(0, index + 1, 137);
 // Trailing zeros are dropped entirely, and a single 0 is emitted only if nothing else was.
 if (index + zeroRun == gpi.Length) {
 if (symbolCount == 0) Symbols[symbolCount++] = 0;
 return;
 }
 else if (zeroRun >= 11) {
 ExtraBitLengths[symbolCount] = 7;
 ExtraBits[symbolCount] = zeroRun - 11;
 Symbols[symbolCount++] = 18;
 index += zeroRun;
 }
 else if (zeroRun >= 3) {
 ExtraBitLengths[symbolCount] = 3;
 ExtraBits[symbolCount] = zeroRun - 3;
 Symbols[symbolCount++] = 17;
 index += zeroRun;
 }
 else {
 Symbols[symbolCount++] = 0;
 index++;
 }
 }
 else {
 int run = 1 + CountRun(gpi[index], index + 1, 6);
 Symbols[symbolCount++] = gpi[index];
 index++;
 if (run >= 4) {
 ExtraBits[symbolCount] = (byte) (run - 4);
 ExtraBitLengths[symbolCount] = 2;
 Symbols[symbolCount++] = 16;
 index += run - 1;
 }
 }
 }
 }
 public void WriteTree(BitWriter writer, HuffmanTree codeTree) {
int i;
 codeTree.m(writer);
 for (i = 0; i < symbolCount; i++) {
 codeTree.U(Symbols[i]);
 if (Symbols[i] > 15) writer.c(ExtraBits[i], ExtraBitLengths[i]);
 }

 }
 public void CountFrequencies(HuffmanTree codeTree) {
int i;
 for (i = 0; i < symbolCount; i++) codeTree.H[Symbols[i]]++;

 }
}

}
