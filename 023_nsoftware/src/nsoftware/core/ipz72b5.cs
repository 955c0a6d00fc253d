/*
 * Checks license codes kept as NUL-terminated byte arrays. A code is normalised to a 32-symbol
 * alphabet and compared with a check value recomputed from it through a keyed 64-bit block
 * transform. The type character at index 5 then decides whether the license must also match this
 * machine's node id, a site code or an expiry window. The node id comes from the machine name
 * through the same check-value routine. Most routines work in place, so callers must pass buffers
 * with room for padding and the terminator.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security;
using System.Security.Permissions;

using nsoftware.core;
using nsoftware.core.j2cs;


//auxiliary functions needed for licensing
namespace nsoftware.core  {
        internal partial class ipz72b5 {

       // base-32 alphabet
       internal static byte[] jd;

       // Function to determine  if character is a valid key type character
       public static bool h(byte b) {return ((b == 'A') || (b == 'B') || (b == 'C') || (b == 'X') || (b == 'S') ||(b == 'T'));}

       // Function to determine  if character is an X, identifying a key with an expiry date
       public static bool g(byte b) {return (b == 'X');}

       // Function to determine  if character is an A, B or C
       public static bool f(byte b) {return ((b == 'A') || (b == 'B') || (b == 'C'));}

       // Function to determine  if character is a C or T, identifying a key bound to a site code
       public static bool e(byte b) {return ((b == 'C') || (b == 'T'));}

       // Function to determine  if character is a B
       public static bool d(byte b) {return (b == 'B');}

       // encrypts one 64-bit block with a 128-bit key
       internal static void a(uint[] block, uint[] key) {
         // Each of the 32 rounds advances the running sum and mixes each half into the other with
         // shifts of 4 and 5 and all four key words. The uint additions wrap modulo 2^32.
         uint left = block[0];
         uint right = block[1];
         uint sum = 0;
         uint delta = 0x9E3779B9;
         uint rounds = 32;
         while (rounds-- > 0) {
           sum += delta;
           left += ((right << 4) + key[0]) ^ (right + sum) ^ ((right >> 5) + key[1]);
           right += ((left << 4) + key[2]) ^ (left + sum) ^ ((left >> 5) + key[3]);
         }
         block[0] = left;
         block[1] = right;
       }

       // reads a little-endian 32-bit value
       internal static uint f(byte[] data, int offset) {
         // Builds the value from the highest byte down. For example, bytes 01 02 03 04 give
         // 0x04030201.
         uint value = data[offset + 3] & 255u;
         value = value * 256u + (data[offset + 2] & 255u);
         value = value * 256u + (data[offset + 1] & 255u);
         value = value * 256u + (data[offset] & 255u);
         return value;
       }

       // writes a little-endian 32-bit value
       internal static void a(uint value, byte[] data, int offset) {
         // Inverse of f: the low byte is stored first.
         data[offset++] = (byte)value;
         data[offset++] = (byte)(value >> 8 & 255u);
         data[offset++] = (byte)(value >> 16 & 255u);
         data[offset] = (byte)(value >> 24 & 255u);
       }

       /// <summary>
       /// Reads two data words and four key words, runs the block transform and writes the two
       /// result words back as bytes.
       /// </summary>
       internal static void a(byte[] data, int offset, byte[] key) {
         uint[] block = new uint[2];
         uint[] keyWords = new uint[4];
         for (int n = 0; n < 2; n++) {
           block[n] = f(data, offset + n * 4);
         }
         for (int n = 0; n < 4; n++) {
           keyWords[n] = f(key, offset + n * 4);
         }
         a(block, keyWords);
         for (int n = 0; n < 2; n++) {
           a(block[n], data, n * 4);
         }
       }

static ipz72b5() {
  // The alphabet leaves out I, L, O and Q, so each index 0..31 has exactly one symbol.
  jd = Encoding.ASCII.GetBytes("0123456789ABCDEFGHJKMNPRSTUVWXYZ");
}

internal static byte c(byte ch) {
  // Only the low five bits count. For example, 37 % 32 = 5 gives '5'.
  byte value = jd[ch % 32];
  return value;}

internal static sbyte b(byte ch) {
  // convert lowecase to uppercase
  if(ch >= 97 && ch <= 122) ch -= 32;

  // convert similar-looking characters to their equivalents
  if(ch == 73) ch = 49;  // I -> 1
  if(ch == 76) ch = 49;  // L to 1
  if(ch == 79) ch = 48;  // O to 0

  // Returns the symbol's index 0..31, or -1 if the folded byte is not in the alphabet. For
  // example, 'q' folds to 'Q', which is absent, so the result is -1.
  sbyte i=0;
  for(i = 0; i < 32; ++i) {
    if(ch == jd[i]) return i;
  }
  return -1;}

internal static byte a(byte ch) {
  // convert lowecase to uppercase
  if(ch >= 97 && ch <= 122) ch -= 32;
  // Only ASCII lowercase is folded; all other bytes are returned unchanged.
  byte upper=ch;

  return upper;}

internal static int d(byte[] pa, int n) {
  int r;
  int w;
  r = w = n;
  // Compacts in place from n up to the first NUL, keeping valid symbols in canonical form and
  // dropping the rest. For example, "ab-c" becomes "ABC".
  for(; pa[r]!=0; ++r) {
    sbyte i =b(pa[r]);
    if(-1 != i)
      pa[w++] =c((byte)( i));
    else
      pa[r] = 0;
  }
  // Zeroes the tail left by dropped characters so the result stays NUL-terminated. The return
  // value is the number of characters kept.
  for(int k = w; k < r; k++)
    pa[k] = 0;
  int count = w - n;
  return count;}

internal static byte[] c(byte[] pa, int length) {
  while(length % 5 != 0) pa[length++] = 0;
  pa[length] = 0;
  // The input is zero-padded to a multiple of 5 bytes, and every 5 bytes give 8 symbols because 40
  // bits make eight 5-bit groups. For example, 12 bytes pad to 15 and give 24 symbols. Each output
  // byte is then mapped through c.
  int encodedLength = length / 5 * 8;
  byte[] encoded = new byte[encodedLength + 1];
  int k;
  for(k = 0; k < length; k++)
    encoded[k] = pa[k];
  e(encoded, length * 8);
  for(k = 0; k < encodedLength; k++)
    encoded[k] = c(encoded[k]);
  encoded[encodedLength] = 0;
  return encoded;}

       // shifts the first 16 bytes by the values of the two digit characters
       protected internal static void a(byte[] pa, byte first, byte second) {
               int k;
               // Adds both digit values to each of the first 16 bytes, with byte overflow
               // wrapping. For example, '3' and '4' add 7.
               for (k=0;k<16;k++)
                 pa[k] = (byte) (pa[k] + (first - 48) + (second - 48));}

       internal static byte[] b(byte[] data, byte[] extra, byte[] key) {
                // b(result, 8) expands the first 8 bytes into 16 hex digits in place, and the
                // terminator at 12 keeps only the first 12.
                byte[] result = c(data, extra, key);
                result = c(result, 8);
                result[12] = 0;
                return result;}

       public static int b(byte[] data, byte[] extra, byte[] code, byte[] key) {
                // The supplied code is copied up to its first NUL into a 31-byte buffer and
                // normalised there before the comparison.
                byte[] normalized = new byte[31];
                int n = 0;
        for(;n<code.Length && code[n]!=0; n++) {
                        normalized[n] = code[n];}
                normalized[n]=0;
                d(normalized,0);                      // normalize the code to the base-32 alphabet

                // The expected value has 12 characters, so a code passes only if its normalised
                // form has exactly 12 characters that all match.
                byte[] expected = b(data,extra,key);

                int allZero = 1;
                n=0;

                for(;n<12;n++) {
                        if(normalized[n]!=0)
                                allZero = 0;

                        if(normalized[n]==0) {
                                return 1; // codes with nulls in key portion aren't valid
                        }

                        if(normalized[n]!=expected[n])
                                return 2; // key is invalid
                }

                if(normalized[12]!=0)
                        return 3;  // the checksum is wrong

                if(allZero==1)
                        return 4; // all zero key isn't valid

                return 0;
}

       public static ipz72i a() {
        // The machine name goes into a 100-byte buffer after an 'A' prefix and through the same
        // check-value routine as license codes. The first 8 characters become the node id, and any
        // failure reading the name yields "00000000".
        byte[] buffer = new byte[100];
        byte[] nameBytes;
        try {
                ipz72i machineName = ipz72i.a(System.Environment.MachineName);
                nameBytes = machineName.c();
        } catch(Exception) {
                return ipz72i.a("00000000");
        }

        ipz72e.a(nameBytes,0,buffer,1,nameBytes.Length);
        buffer[0] = Convert.ToByte('A');

        byte[] key = Encoding.ASCII.GetBytes("KEY-PLACEHOLDER!");

        byte[] hash = b(buffer,new byte[0],key);
        return new ipz72i(hash,0,8);}

/// <summary>
/// Expands each byte into two uppercase hex digits, working from the end so no input byte is
/// overwritten before it is read. data must hold 2*length bytes; for example, {0x3F} becomes "3F".
/// </summary>
public static byte[] b(byte[] data, int length) {
  byte[] hexDigits = Encoding.ASCII.GetBytes("0123456789ABCDEF");
  int k;
  for(k = length - 1; k >= 0; --k) {
    byte value = data[k];
    data[2 * k + 1] = hexDigits[value & 0x0F];
    value >>= 4;
    data[2 * k] = hexDigits[value];
  }
  return data;}

/// <summary>
/// Lays out a 64-byte record with the code at 0..39, the node id at 40..47 and the check value at
/// 50..61, then hex-expands it to 128 characters plus a NUL, so output needs at least 129 bytes. A
/// code that is empty after normalisation returns output with a leading NUL.
/// </summary>
public static byte[] a(byte[] output, byte[] code, byte[] nodeId, byte[] key) {
  if(output != null) output[0] = 0;
  d(code, 0);
  if(code[0] == 0) return output;
  byte[] check = b(code,nodeId,key);
  int k = 0;
  for(k = 0; k < 40; k++) output[k] = code[k];
  for(k = 40; k < 48; k++) output[k] = nodeId[k-40];
  for(k = 50; k < 62; k++) output[k] = check[k-50];
  output = b(output, 64);
  output[128] = 0;
  return (output);}

public static byte[] a(byte[] output, byte[] code, byte[] key) {
  // Same as the four-argument overload, using this machine's node id.
  byte[] nodeId = a().c();
  byte[] result = a(output,code,nodeId,key);
  return result;}

public static int a(byte[] license, byte[] key, int siteCode) {
  if(license == null) return 17;
  // Fields are read at the offsets the record builder writes: code 0..39, extra 40..48 and check
  // 50..61. Results are 17 for null or short input, 18 for an empty record, any nonzero result of
  // the code check, 10 for a bad type, 20 for a node mismatch and 11 for a site code mismatch.
  int last = license.Length-1;
  if(last < 128) return 17; // to small to be a key
  license = a(license, 128);
  license[64] = 0;
  if(license[0] == 0) return 18;
  byte[] code = new byte[40];
  byte[] extra = new byte[9];
  byte[] check = new byte[16];
  int k = 0;
  for(k = 0; k < 40; k++) code[k] = license[k];
  for(k = 40; k < 49; k++) extra[k-40] = license[k];
  for(k = 50; k < 62; k++) check[k-50] = license[k];
  int result = b(code, extra, check, key);
  if(result != 0) return result;
  // Types A, B and C skip the node check. Any other valid type must carry this machine's node id
  // at 40..47 and then gets the expiry check. Only C is then compared with siteCode; for example,
  // digits '0','7' require siteCode 7.
  byte type = a(license[5]);
  if(!h(type)) return 10; // the 'type' character is not what it should be
  if(!f(type)) {
    byte[] nodeId = a().c();
    for(k = 0; k < 8; k++ ) if(nodeId[k] != license[40 + k]) return 20;
    return b(license);
  }
  if(e(type)) {
    if(siteCode != 10*(license[6] - 48) +(license[7] - 48)) return 11;
  }
  return (0);}

public static int b(byte[] key) {
    key[key.Length-1] = 0; // ensure that the key can be a string
    d(key,0);
    if(g(key[5])) {
      // The count uses 365-day years from 2000 and 30-day months, with month digits at 6..7, day
      // at 8..9, year at 10..11 and grace days at 12..13. With grace 10, a key is accepted from 10
      // days before its expiry count to 10 days after it; later gives 9 and earlier gives 12.
      int graceDays=10*(key[12] - 48) +(key[13] - 48);
      DateTime now=DateTime.Now;
      int today =365*(now.Year-2000)+30*now.Month+now.Day;
      int expiry =365*(10*(key[10] - 48) +(key[11] - 48))+30*(10*(key[6] - 48) +(key[7] - 48))+(10*(key[8] - 48) +(key[9] - 48));
      if(today>expiry+graceDays) return 9;
      if(today<expiry-graceDays) return 12;
    }
    return 0;}

// Returns the number of days left before an expiring key runs out, or zero.
public static int a(byte[] key) {
    // Counts only from the expiry day on, returning 0 before it and after the grace period. In
    // between it gives the remaining grace days; for example, grace 10 and today = expiry + 3 give
    // 7.
    key[key.Length-1] = 0; // ensure that the key can be a string
    d(key,0);
    if(g(key[5])) {
      int graceDays=10*(key[12] - 48) +(key[13] - 48);
      DateTime now=DateTime.Now;
      int today =365*(now.Year-2000)+30*now.Month+now.Day;
      int expiry =365*(10*(key[10] - 48) +(key[11] - 48))+30*(10*(key[6] - 48) +(key[7] - 48))+(10*(key[8] - 48) +(key[9] - 48));
      if(today>expiry+graceDays) return 0; // key is expired, return a zero count
      if(today<expiry) return 0;
      else return expiry+graceDays-today; // else count the days from today till the expiration day, return the count
    }
    return 0;}

} }
