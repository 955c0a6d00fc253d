/*
 * Implements LZW compression and decompression in the Unix compress (.Z) format, with codes packed
 * least significant bit first. l compresses one hap stream into another, keeping strings in its
 * own hash table. A and Q decompress, synchronously and asynchronously, pulling codes through an
 * hiZ bit reader and building strings with Append. All three hand every chunk they produce to pm
 * when one is given, with a percentage of pmInterval. Codes start at 9 bits and widen up to the
 * header's limit.
 */
using System;
using System.Threading.Tasks;

namespace ipw240p {
  internal sealed class hiT {
    public static async Task l(hap inputStream, hap outputStream, hsx pm, long pmInterval) {
      // Magic bytes 1f 9d, then header 0x90: the 0x80 block-mode flag plus a maximum code width of
      // 16 in the low five bits, which is how A and Q parse it.
      outputStream.Cm(0x1f);
      outputStream.Cm(0x9d);
      outputStream.Cm(0x90);
      // Open-addressed hash table of 0x10d9b slots: hashKeys holds (byte << 16 | prefix code), or
      // -1 for an empty slot, and hashCodes holds the code assigned to that pair.
      int[] hashKeys = new int[0x10d9b];
      int[] hashCodes = new int[0x10d9b];
      for (int i = 0; i < 0x10d9b; i++) {
        hashKeys[i] = -1;
      }
      int bits = 9;
      int maxCode = 1 << bits;
      // Code 256 is the block-mode clear code and this encoder never emits it, so new entries
      // start at 257.
      int nextCode = 0x101;
      bool tableFull = false;
      long count = 0L;
      long bitBuffer = 0L;
      int bitCount = 0;
      int prefix = 0;
      int value;
      while ((value = inputStream.CW()) != -1) {
        short current = (short) (value & 0xff);
        count++;
        // The first byte only seeds the prefix; nothing is emitted until a second byte arrives.
        if (count <= 1L) {
          prefix = current;
          continue;
        }
        // Widening happens before this step's code is emitted. The decoder adds each entry one
        // code later than the encoder, so the limit here is 1 << bits rather than (1 << bits) - 1.
        // After 256 codes the encoder has nextCode 513 > 512 and the decoder 512 > 511, so both
        // take the 257th code at 10 bits. At 16 bits the limit is 65535, and past it the table
        // freezes.
        if (!tableFull && nextCode > maxCode) {
          if (bits < 0x10) {
            bits++;
            if (bits < 0x10) {
              maxCode = 1 << bits;
            } else {
              maxCode = (1 << bits) - 1;
            }
          } else {
            tableFull = true;
          }
        }
        // With a byte below 256 and a prefix below 65536, the slot is at most 65535, inside the
        // table.
        int slot = current << 8 ^ prefix;
        int key = (current << 0x10) | prefix;
        int entry = hashKeys[slot];
        if (entry != -1 && entry != key) {
          // On a collision, probe backwards by size - slot - 1 with wraparound until the key
          // matches or an empty slot turns up.
          int step = (0x10d9b - slot) - 1;
          do {
            slot -= step;
            if (slot < 0) {
              slot += 0x10d9b;
            }
            entry = hashKeys[slot];
          }
          while (entry != key && entry != -1);
        }
        // The string is already known: it becomes the new prefix and no output is written.
        if (entry != -1) {
          prefix = hashCodes[slot];
          continue;
        }
        // The string is unknown, so the prefix code is emitted at the current width above the
        // pending bits. For example, 9 pending bits plus a 9-bit code fill bits 0 to 17.
        bitBuffer |= (long) prefix << bitCount;
        bitCount += bits;
        // Only more than 32 pending bits trigger a flush. At most 32 + 16 = 48 bits are ever
        // pending, so the long cannot overflow. The low four bytes go out and the remainder shifts
        // down.
        if (bitCount > 0x20) {
          byte[] chunk = ToBytes(bitBuffer);
          if (pm != null) {
            int percent = 0;
            if (pmInterval != 0L) {
              percent = (int) ((100L * count) / pmInterval);
            }
            pm.Xq(chunk, "", count, percent);
          }
          await outputStream.LT(chunk, 0, chunk.Length);
          bitBuffer = bitBuffer >> 0x20;
          bitCount -= 0x20;
        }
        // Once the table is frozen, lookups still run, but no new strings are added.
        if (!tableFull) {
          hashKeys[slot] = key;
          hashCodes[slot] = nextCode++;
        }
        // The byte that broke the match starts the next string.
        prefix = current;
      }
      // Empty input leaves only the three header bytes. Otherwise the last pending prefix still
      // has to be emitted and flushed.
      if (count > 0L) {
        bitBuffer |= (long) prefix << bitCount;
        bitCount += bits;
        if (bitCount > 0x20) {
          byte[] chunk = ToBytes(bitBuffer);
          if (pm != null) {
            int percent = 0;
            if (pmInterval != 0L) {
              percent = (int) ((100L * count) / pmInterval);
            }
            pm.Xq(chunk, "", count, percent);
          }
          await outputStream.LT(chunk, 0, chunk.Length);
          bitBuffer = bitBuffer >> 0x20;
          bitCount -= 0x20;
        }
        // Leftover bits go out one byte at a time, with the last byte zero-padded. bitCount can
        // drop below zero, which just ends the loop.
        for (int written = 0; (bitCount > 0) && (written < 4); written++) {
          byte last = (byte) (bitBuffer & 0xffL);
          if (pm != null) {
            int percent = 0;
            if (pmInterval != 0L) {
              percent = (int) ((100L * count) / pmInterval);
            }
            pm.Xq(new byte[] { last }, "", count, percent);
          }
          outputStream.Cm(last);
          bitBuffer = bitBuffer >> 8;
          bitCount -= 8;
        }
      }
    }

    /// <summary>
    /// Returns the low 32 bits as four little-endian bytes, matching the least-significant-first
    /// packing.
    /// </summary>
    private static byte[] ToBytes(long bits) {
      byte[] buffer = new byte[4];
      for (int i = 0; i < 4; i++) {
        byte value = (byte) (bits & 0xffL);
        buffer[i] = value;
        bits = bits >> 8;
      }
      return buffer;
    }

    public static void A(hap inputStream, hap outputStream, hsx pm, long pmInterval) {
      // bytesRead counts input bytes for progress. It stands at 3 after the header, then grows by
      // each refill.
      long bytesRead = 1L;
      int value = inputStream.CW();
      if (value < 0) {
        throw new hua(0x66, "Unable to read magic number");
      }
      bytesRead += 1L;
      int magic = (value & 0xff) << 8;
      value = inputStream.CW();
      if (value < 0) {
        throw new hua(0x66, "Unable to read magic number");
      }
      magic += value & 0xff;
      if (magic != 0x1f9d) {
        throw new hua(0x66, "Invalid input magic number.");
      }
      bytesRead += 1L;
      int header = inputStream.CW();
      if (header < 0) {
        throw new hua(0x66, "Unable to read header");
      }
      // Header layout: 0x80 is block mode and 0x1f is the maximum code width; the 0x20 and 0x40
      // bits must be clear.
      bool blockMode = (header & 0x80) > 0;
      int maxCodeBits = header & 0x1f;
      if (maxCodeBits > 0x10) {
        throw new hua(0x66, "Data compressed with " + maxCodeBits.ToString() + " but can only handle 16.");
      }
      if ((header & 0x20) > 0) {
        throw new hua(0x66, "Header extension bit set");
      }
      if ((header & 0x40) > 0) {
        throw new hua(0x66, "Header bit 6 set");
      }
      int codeBits = 9;
      int maxCode = 0x1ff;
      bool moreInput = true;
      byte[] previousCode = null;
      // One slot per possible code; slots 0 to 255 stay empty because literals are decoded
      // directly.
      byte[][] dictionary = new byte[1 << maxCodeBits][];
      // Without block mode, 256 is an ordinary code, so the first new entry takes it.
      int nextCode = blockMode ? 0x101 : 0x100;
      hiZ inputBitReader = new hiZ();
      while (moreInput || (inputBitReader.p() >= codeBits)) {
        // On widening, the reader skips to the next multiple of codeBits*8 bits, since codes come
        // in groups of codeBits bytes, and consumed bytes are dropped. maxCode goes 511, 1023, and
        // so on up to 2^maxCodeBits - 1.
        if ((nextCode > maxCode) && (codeBits < maxCodeBits)) {
          inputBitReader.E(codeBits);
          inputBitReader.c();
          codeBits++;
          maxCode = ((1 + maxCode) * 2) - 1;
        }
        // Refill once the read position reaches the end of the last whole group in the buffer; a
        // read of zero or less ends the input.
        if (moreInput && inputBitReader.I(codeBits)) {
          int read = inputBitReader.D(inputStream);
          bytesRead += read > 0 ? read : (long) 0;
          moreInput = read > 0;
        }
        // Input is exhausted and fewer than codeBits bits remain, so the leftover is padding and
        // decoding stops.
        if (!(moreInput || (inputBitReader.p() >= codeBits))) {
          return;
        }
        int index = inputBitReader.M(codeBits);
        // Codes 0 to 255 are literals and need no table slot; any other code must fit inside the
        // table.
        if ((index > 0xff) && (index >= dictionary.Length)) {
          throw new hua(0x66, "Invalid code in compressed data.");
        }
        if (!(blockMode && (index == 0x100))) {
          byte[] buffer;
          if ((index > 0xff) && ((dictionary[index] != null) && (dictionary[index].Length > 0))) {
            buffer = dictionary[index];
          } else if ((previousCode != null) && ((index > 0xff) && ((dictionary[index] == null) || (dictionary[index].Length == 0)))) {
            buffer = Append(previousCode, previousCode[0]);
          } else {
            buffer = new byte[] { (byte) index };
          }
          if (pm != null) {
            int t = 0;
            if (pmInterval != 0L) {
              t = (int) ((100L * bytesRead) / pmInterval);
            }
            pm.Xq(buffer, "", bytesRead, t);
          }
          if (outputStream != null) {
            outputStream.Cm(buffer);
          }
          // Each code after the first (or after a clear) adds the previous string plus the first
          // byte of this one, until the table is full.
          if ((previousCode != null) && (nextCode < dictionary.Length)) {
            dictionary[nextCode++] = Append(previousCode, buffer[0]);
          }
          previousCode = buffer;
        } else {
          // Clear code: align to the group boundary as on widening, return to 9 bits with 257 as
          // the next code, and drop the previous string so the next code adds no entry.
          inputBitReader.E(codeBits);
          inputBitReader.c();
          dictionary = new byte[1 << maxCodeBits][];
          nextCode = 0x101;
          codeBits = 9;
          maxCode = 0x1ff;
          previousCode = null;
        }
      }
    }

    /// <summary>
    /// Decodes the same way as A, except that refills await hiZ.A and the clear code is tested
    /// first; output writes stay synchronous.
    /// </summary>
    public static async Task Q(hap inputStream, hap outputStream, hsx pm, long pmInterval) {
      long bytesRead = 1L;
      int value = inputStream.CW();
      if (value < 0) {
        throw new hua(0x66, "Unable to read magic number");
      }
      bytesRead += 1;
      int magic = (value & 0xff) << 8;
      value = inputStream.CW();
      if (value < 0) {
        throw new hua(0x66, "Unable to read magic number");
      }
      magic += value & 0xff;
      if (magic != 0x1f9d) {
        throw new hua(0x66, "Invalid input magic number.");
      }
      bytesRead += 1;
      int header = inputStream.CW();
      if (header < 0) {
        throw new hua(0x66, "Unable to read header");
      }
      bool blockMode = (header & 0x80) > 0;
      int maxCodeBits = header & 0x1f;
      if (maxCodeBits > 0x10) {
        throw new hua(0x66, "Data compressed with " + maxCodeBits.ToString() + " but can only handle 16.");
      }
      if ((header & 0x20) > 0) {
        throw new hua(0x66, "Header extension bit set");
      }
      if ((header & 0x40) > 0) {
        throw new hua(0x66, "Header bit 6 set");
      }
      int codeBits = 9;
      int maxCode = 0x1ff;
      bool moreInput = true;
      byte[] previousCode = null;
      byte[][] dictionary = new byte[1 << maxCodeBits][];
      int nextCode = blockMode ? 0x101 : 0x100;
      var inputBitReader = new hiZ();
      while (moreInput || (inputBitReader.p() >= codeBits)) {
        if ((nextCode > maxCode) && (codeBits < maxCodeBits)) {
          inputBitReader.E(codeBits);
          inputBitReader.c();
          codeBits++;
          maxCode = ((1 + maxCode) * 2) - 1;
        }
        if (moreInput && inputBitReader.I(codeBits)) {
          int read = await inputBitReader.A(inputStream);
          bytesRead += read > 0 ? read : (long) 0;
          moreInput = read > 0;
        }
        if (!(moreInput || (inputBitReader.p() >= codeBits))) {
          return;
        }
        int index = inputBitReader.M(codeBits);
        if ((index > 0xff) && (index >= dictionary.Length)) {
          throw new hua(0x66, "Invalid code in compressed data.");
        }
        if (blockMode && (index == 0x100)) {
          inputBitReader.E(codeBits);
          inputBitReader.c();
          dictionary = new byte[1 << maxCodeBits][];
          nextCode = 0x101;
          codeBits = 9;
          maxCode = 0x1ff;
          previousCode = null;
        } else {
          byte[] buffer;
          if ((index > 0xff) && ((dictionary[index] != null) && (dictionary[index].Length > 0))) {
            buffer = dictionary[index];
          } else if ((previousCode != null) && ((index > 0xff) && ((dictionary[index] == null) || (dictionary[index].Length == 0)))) {
            buffer = Append(previousCode, previousCode[0]);
          } else {
            buffer = new byte[] { (byte) index };
          }
          if (pm != null) {
            int t = 0;
            if (pmInterval != 0L) {
              t = (int) ((100L * bytesRead) / pmInterval);
            }
            pm.Xq(buffer, "", bytesRead, t);
          }
          if (outputStream != null) {
            outputStream.Cm(buffer);
          }
          if ((previousCode != null) && (nextCode < dictionary.Length)) {
            dictionary[nextCode++] = Append(previousCode, buffer[0]);
          }
          previousCode = buffer;
        }
      }
    }

    /// <summary>
    /// Copies into a new array one byte longer, so strings already stored in the table are never
    /// modified.
    /// </summary>
    private static byte[] Append(byte[] code, byte value) {
      byte[] buffer = new byte[code.Length + 1];
      for (int i = 0; i < code.Length; i++) {
        buffer[i] = code[i];
      }
      buffer[code.Length] = value;
      return buffer;
    }
  }
}
