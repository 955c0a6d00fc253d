using nsoftware.core.j2cs;
using System.Security.Cryptography;

namespace nsoftware.core {
  internal partial class MaskGenerator {
    internal byte[] first = null;
    internal byte[] second = null;
    internal int length = 0;

    public MaskGenerator(byte[] firstInput, byte[] secondInput, int inputLength) {
      first = firstInput;
      second = secondInput;
      length = inputLength;
    }

    // Hashes the first value, then hashes that digest together with the second value.
    private byte[] HashChained(byte[] firstValue, byte[] secondValue) {
      HashAlgorithm hash = HashAlgorithm.Create("SHA1");
      byte[] inner = ipz72a7.a(hash, firstValue);
      byte[] outer = ipz72a7.a(hash, inner, secondValue);
      return outer;
    }

    // Concatenates 20-byte digest blocks, one per counter value, until the requested size is filled.
    public byte[] GenerateMask(int size) {
      int blockSize = 20;
      // Rounds up to whole 20-byte blocks: size 45 gives 3 blocks, excess 15, so only 5 bytes of
      // the last digest are copied.
      int blockCount = 1 + (size - 1) / blockSize;
      int excess = blockSize * blockCount - size;
      int lastLength = blockSize - excess;
      byte[] mask = new byte[size];
      int copyLength;
      // The counter passed on starts at 1, not 0. A size of 0 still runs one block, but it copies
      // 0 bytes into an empty mask.
      for (int block = 0; block < blockCount; block = block + 1) {
        byte[] digest = a(first, second, block + 1);
        copyLength = blockSize;
        if (block + 1 == blockCount) {
          copyLength = lastLength;
        }

        ipz72e.a(digest, 0, mask, blockSize * block, copyLength);
      }

      return mask;
    }
  }
}
