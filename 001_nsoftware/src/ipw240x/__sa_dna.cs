/*
 * Builds length-limited canonical Huffman codes from symbol frequencies and run-length encodes a
 * code-length table with symbols 16, 17 and 18, following RFC 1951 as the code's own comments
 * cite. A HuffmanTree is filled with frequencies, then BuildCodes, SetOutput and WriteSymbol are
 * called in that order. A CodeLengthEncoder turns one tree's CodeLengths into a symbol stream,
 * counts those symbols into a second tree and writes them with it. The file also has a zlib input
 * stream that checks the RFC 1950 header and compares a trailing checksum, plus string helpers: a
 * holder, a list, a delimiter tokenizer and a "name[index]=value" setting parser.
 */
using System;

namespace ipw240x {
  /// <summary>
  /// Frequencies, Codes and CodeLengths are parallel arrays indexed by symbol. BuildCodes reads
  /// Frequencies and fills the other two. MaxLength, which the constructor overwrites, caps every
  /// code length.
  /// </summary>
  internal class HuffmanTree {
    public short[] Frequencies;
    public short[] Codes;
    public byte[] CodeLengths;
    /// <summary>
    /// Maps each 4-bit value to its bit-reversed value, for example 1 (0001) to 8 (1000) and 3
    /// (0011) to 12 (1100).
    /// </summary>
    private static byte[] reversedNibbles;

    static HuffmanTree () {
      reversedNibbles = null;
      reversedNibbles = new byte[16];
      reversedNibbles [0] = 0;
      reversedNibbles [1] = 8;
      reversedNibbles [2] = 4;
      reversedNibbles [3] = 12;

      // Entries 4 to 15 come from 0 to 3: setting bit 2 of the index sets bit 1 of the result
      // (+2), bit 3 sets bit 0 (+1), and both add 3. For example, 6 (0110) = rev[2] + 2 = 6.
      for (int i = 0; i < 4; i++) {
        reversedNibbles [4 + i] = (byte)((reversedNibbles[i] + 2) & 0x0F);
        reversedNibbles [8 + i] = (byte)((reversedNibbles[i] + 1) & 0x0F);
        reversedNibbles [12 + i] = (byte)((reversedNibbles[i] + 3) & 0x0F);
      }
    }

    /// <summary>
    /// Reverses the low 16 bits of i by reversing each nibble and swapping nibble positions, so
    /// 0x0001 becomes 0x8000 and 0xC000 becomes 0x0003. i must lie in 0..65535.
    /// </summary>
    public static short ReverseBits (int i) {
      return (short)((reversedNibbles[i & 15] << 12) | (reversedNibbles[(i >> 4) & 15] << 8) | (reversedNibbles[(i >> 8) & 15] << 4) | (reversedNibbles[i >> 12] & 15));
    }

    public byte MaxLength = 15;
    private siy output = null;

    //info about a tree
    public HuffmanTree (int numCodes, int maxLen) { //max number of codes, max number of bits for them
      MaxLength = (byte)maxLen;
      Frequencies = new short[numCodes];
      Codes = new short[numCodes];
      CodeLengths = new byte[numCodes];
      for (int i = 0; i < numCodes; i++) {
        Frequencies[i] = 0;
        Codes[i] = 0;
        CodeLengths[i] = 0;
      }
    }

    //makes a canonical Huffman tree given the code lengths
    public void BuildCodes () {
      try {
        // Lengths come from the tree, are clamped and rebalanced by CountLengths, then turned into
        // codes. AssignCodes sizes its table by MaxLength, so the clamping must happen first.
        sas ht = BuildHuffmanTree (Frequencies);
        ht.y (CodeLengths, 0);
        short[] numCodes = CountLengths (CodeLengths);
        AssignCodes (CodeLengths, numCodes);
      } catch (sMu xi) {
        // Code 132 raised anywhere in these steps switches to the one-symbol fallback. Any other
        // error propagates, including 199 from AssignCodes or RebalanceLengths.
        if (xi.O () == 132) {
          AssignTrivialCode ();
        } else {
          throw xi;
        }
      }
    }

    public void SetOutput (siy stream) {
      output = stream;
    }

    /// <summary>
    /// SetOutput must have been called first. The code and its bit count are passed to output.w.
    /// </summary>
    public void WriteSymbol (int a) {
      output.w ((int)Codes [a], (int)CodeLengths [a]);
    }

    /// <summary>
    /// Returns one past the last symbol with a nonzero length, and never less than 1. For lengths
    /// {3,0,2,0,0} it gives 3.
    /// </summary>
    public int GetUsedCodeCount () {
      int i = CodeLengths.Length - 1;

      while (CodeLengths [i] == 0 && i > 0)
        i--;

      return i + 1;
    }

    private sas BuildHuffmanTree (short[] num_codes) { //converts number of codes of a bit length to a Huffman tree according to RFC 1951
      sab h = new sab (num_codes, num_codes.Length);

      // Each pass removes two items from h and pushes one sas built from them, so the count in h.s
      // drops by one until a single root remains.
      while (h.s > 1) { //larger code length
        sas a = h.r ();   //smallest
        sas b = h.r ();   //next smallest
        h.g (new sas (a, b));
      }

      return h.r ();
    }

    private void RebalanceLengths (byte[] num_codes, short[] limits, int gap) { //assume at least one code of low enough value
      // gap is the Kraft excess in units of 2^-(MaxLength+1). Each pass finds the deepest nonempty
      // length below codelen and moves one code down a level, then cascades downward while excess
      // remains. Each move lowers gap by 1 << (MaxLength - codelen). With MaxLength 15, gap 2 and
      // codes at length 14, one code moves from 14 to 15 and gap reaches 0.
      int codelen = MaxLength;
      do {
        do
          codelen--;
        while (limits [codelen] == 0);
        do {
          limits [codelen]--;
          limits [codelen + 1]++;
          gap -= 1 << (MaxLength - codelen);
          codelen++;
        } while (gap > 0 && codelen < MaxLength);
      } while (gap > 0);

      // An overshoot leaves gap negative. Moving one code from MaxLength back up to MaxLength - 1
      // adds back 2 units, so |gap|/2 codes are moved.
      if (gap < 0) {
        limits [MaxLength] += (short)(gap / 2);
        limits [MaxLength - 1] -= (short)(gap / 2);
      }

      try {
        sab h = new sab (Frequencies, Frequencies.Length);

        // Lengths are handed out from MaxLength downward, limits[b] symbols per length, in the
        // order h yields items. Each item's N indexes num_codes.
        for (int b = MaxLength; b >= 1; b--) {
          for (int i = 0; i < limits [b]; i++) {
            num_codes [h.r () .N] = (byte)b;
          }
        }
      } catch (sMu xi) {
        if (xi.O () == 132) { //unexpected trivial heap - length 1 or less
          throw new sMu (199, "Unexpected trivial heap.");
        }
        throw xi;
      }
    }

    /// <summary>
    /// Converts the clamped lengths recorded in d into the Kraft excess that clamping added, in
    /// units of 2^-(MaxLength+1). With MaxLength 15, two codes at 16 give 2. Two codes at 17 give
    /// 3: each adds 2^-15 - 2^-17. The carry a is halved at each shallower level and must be even
    /// first, otherwise error 199 is thrown.
    /// </summary>
    private int CountOverflow (byte[] d) {
      int ret = 0;
      int a = 0;

      for (int i = MaxLength + 100 - 1; i >= MaxLength + 1; i--) {
        if ((a % 2) != 0)
          throw new sMu (199, "Uneven overflow.");
        a /= 2;
        ret += (d[i] + a);
        a += d[i];
      }

      return ret;
    }

    private short[] CountLengths (byte[] num_codes) { //converts number of codes to number of number of codes by length and assign huffmans
      byte[] overflow = new byte[MaxLength + 100];
      for (int i = 0; i < MaxLength + 100; i++)
        overflow [i] = 0;

      bool overflowed = false;

      short[] limits = new short[MaxLength + 1]; //Length of code indicated by index
      for (int i = 0; i <= MaxLength; i++)
        limits [i] = 0;

      // Any length above MaxLength is recorded in overflow and clamped to MaxLength; overflow
      // holds lengths up to MaxLength + 99. limits counts symbols per length, including unused
      // symbols at index 0.
      for (int i = 0; i < num_codes.Length; i++) {
        if (num_codes [i] > MaxLength) {
          overflow [num_codes [i]]++;
          num_codes [i] = MaxLength;
          overflowed = true;
        }
        limits [num_codes [i]]++;
      }

      if (overflowed)
        RebalanceLengths (num_codes, limits, CountOverflow (overflow));

      return limits;
    }

    private void AssignCodes (byte[] num_codes, short[] limits) { //assigns huffman tree according to RFC 1951
      int start = 0;
      limits [0] = 0;
      // Codes are built left-aligned in 16 bits. vec[bits] is the first code of that length, and
      // each code of that length consumes 1 << (16 - bits) of the space.
      int[] vec = new int[MaxLength + 1]; //vec[t] = 2 * val[t - 1] + cnt_last_val (val of prev code length * 2)
      for (int bits = 1; bits <= MaxLength; bits++) {
        vec [bits] = start;
        start += limits [bits] << (16 - bits);
      }

      // A total of exactly 65536 means the lengths form a complete prefix code. For lengths
      // {1,2,2}: 32768 + 16384 + 16384.
      if (!(start == 65536))
        throw new sMu (199, "Codes do not add up");

      for (int i = 0; i < num_codes.Length; i++) { //populate tree basically, exept vec/val[t] serve the purpose of reversal
        if (num_codes [i] != 0) {
          // Reversing the left-aligned value puts the code's bits in the low bits, first bit
          // lowest. For lengths {1,2,2} the codes become 0, 1 and 3.
          Codes [i] = ReverseBits (vec [num_codes [i]]);
          vec [num_codes [i]] += 1 << (16 - num_codes [i]);
        }
      }
    }

    /// <summary>
    /// Gives length 1 to the first symbol with a nonzero frequency, or to symbol 0 if none has one.
    /// Codes keeps its value of 0 from construction.
    /// </summary>
    private void AssignTrivialCode () {
      int a = 0;
      while (a < Frequencies.Length && Frequencies [a] == 0)
        a++;

      if (a != Frequencies.Length)
        CodeLengths [a] = 1;
      else
        CodeLengths [0] = 1;
    }
  }

  /// <summary>
  /// Call Encode after this tree's CodeLengths are final, then CountFrequencies into a second tree,
  /// build that tree, and call Write.
  /// </summary>
  internal sealed class CodeLengthEncoder : HuffmanTree {
    internal byte[] Symbols;
    internal int[] ExtraValues;
    internal int[] ExtraBits;
    internal int SymbolCount = 0;

    public CodeLengthEncoder (int numCodes, int maxLen) : base (numCodes, maxLen) {
      SymbolCount = 0;
    }

    /// <summary>
    /// Counts how many entries from o onward equal c, stopping at n or at the end of the table. For
    /// lengths {4,4,4,7} with o = 1 and c = 4 it returns 2.
    /// </summary>
    private int GetRepeatCount (int c, int o, int n) {
      int n2 = 0;
      while (o < CodeLengths.Length && n2 < n && CodeLengths [o++] == c)
        n2++;
      return n2;
    }

    //generate bit length encoding alphabet
    public void Encode () {
      int z = 0;

      Symbols = new byte[CodeLengths.Length];
      ExtraValues = new int[CodeLengths.Length];
      ExtraBits = new int[CodeLengths.Length];

      while (z < CodeLengths.Length) {
        if (CodeLengths [z] == 0) { // zero trio
          // At most 138 zeros are counted, which is the largest run symbol 18 encodes: 11 plus a
          // 7-bit extra value of 127.
          int cnt_zeros = 1 + GetRepeatCount (0, z + 1, 137);

          // This holds whenever every entry from z to the end is zero. Those trailing zeros are
          // not emitted, and a single 0 symbol is emitted only if nothing was emitted before.
          if (z + cnt_zeros == CodeLengths.Length) { // entire alphabet is zero
            if (SymbolCount == 0) { // no alphabet zero code - reserve at least one
              Symbols [SymbolCount++] = 0;
            }
            return;
          } 
          
          // 11 to 138 zeros use symbol 18 with 7 extra bits; 3 to 10 zeros use 17 with 3 extra
          // bits. One or two zeros are sent as literal 0 one at a time.
          if (cnt_zeros >= (7 + 4)) { //must be at least 7+4
            ExtraBits [SymbolCount] = 7;
            ExtraValues [SymbolCount] = cnt_zeros - (7 + 4);
            Symbols [SymbolCount++] = 18;
            z += cnt_zeros;
          } else if (cnt_zeros >= (3 + 0)) { //must be at least 3+0
            ExtraBits [SymbolCount] = 3;
            ExtraValues [SymbolCount] = cnt_zeros - (3 + 0);
            Symbols [SymbolCount++] = 17;
            z += cnt_zeros;
          } else {
            Symbols [SymbolCount++] = 0;
            ++z;
          }
        } else { //non-zero run
          // The literal length is always emitted. Up to 6 following repeats are counted, which is
          // the most symbol 16 covers: 3 plus a 2-bit extra value of 3.
          int count = 1 + GetRepeatCount (CodeLengths [z], z + 1, 6);

          Symbols [SymbolCount++] = CodeLengths [z];
          ++z;

          // Symbol 16 repeats the previous length count - 1 times. For five 5s it emits 5, then 16
          // with extra value 1, and z advances by 5. With only 1 or 2 repeats the next entries are
          // handled on later passes.
          if (count >= (3 + 1)) { //must be at least 3+1
            ExtraValues [SymbolCount] = (byte)(count - (3 + 1));
            ExtraBits [SymbolCount] = 2;
            Symbols [SymbolCount++] = 16;
            z += count - 1;
          }
        }
      }
    }

    /// <summary>
    /// tree must hold codes for every symbol used here. Extra bits are written right after their
    /// symbol, and only symbols 16 to 18 have them.
    /// </summary>
    public void Write (siy stream, HuffmanTree tree) {
      tree.SetOutput (stream);

      for (int i = 0; i < SymbolCount; i++) {
        tree.WriteSymbol (Symbols [i]);
        if (Symbols [i] > 15) {
          stream.w (ExtraValues [i], ExtraBits [i]);
        }
      }
    }

    /// <summary>
    /// tree needs at least 19 Frequencies entries, one for each symbol 0 to 18.
    /// </summary>
    public void CountFrequencies (HuffmanTree tree) {
      for (int i = 0; i < SymbolCount; i++)
        tree.Frequencies [Symbols [i]]++;
    }
  }

  /// <summary>
  /// The two-byte header is checked before the first data is returned. Every byte read is fed into
  /// checksum, and nt compares the result with the stream's stored value.
  /// </summary>
  sealed internal class ZlibInputStream : siF {
    private siP checksum;

    public ZlibInputStream (sa i) : this(i, true) {

    }

    private bool headerRead = false;

    /// <summary>
    /// With verify set, the header is read at once. Otherwise it is read on the first C call,
    /// unless SetHeaderRead(true) is called before.
    /// </summary>
    public ZlibInputStream (sa i, bool verify) : base (i, new sid (), 4096) {
      checksum = new siP ();

      if (verify)
        this.ReadHeader ();
    }

    public void ReadHeader () { //process header - no dictionaries
      int cmpr = base.L.Y ();
      if (cmpr == -1)
        throw new System.IO.IOException ("The ZLIB header is invalid.");

      int flgs = base.L.Y ();
      if (flgs == -1)
        throw new System.IO.IOException ("The ZLIB header is invalid.");

      // Per RFC 1950, the low nibble of the first byte is the method and must be 8. A value above
      // 0x7F would mean a window larger than 32K, and flag bit 0x20 requests a preset dictionary.
      if ((cmpr & 0x0F) != 0x08) //compression method - deflate - always 8
        throw new System.IO.IOException ("Unsupported compression algorithm, or stream is not in zlib format.");
      if (cmpr > 0x7F)
        throw new System.IO.IOException ("Unsupported LZ77 window size.");

      if ((flgs & 0x20) == 0x20)
        throw new System.IO.IOException ("Dictionaries are not supported.");

      // The two bytes read as a big-endian number must be a multiple of 31. For example, 0x78 0x9C
      // gives 30876 = 31 × 996.
      if ((((cmpr << 8) + flgs) % 31) != 0)
        throw new System.IO.IOException ("FCHECK value is incorrect.");

      // dbp is advanced by 2, one for each header byte consumed here.
      dbp += 2L;

      headerRead = true;
    }

    public void SetHeaderRead (bool verified) {
      headerRead = verified;
    }

    /// <summary>
    /// Only the bytes base.C reports as read, which is read bytes starting at off, are added to the
    /// checksum. A return of 0 or -1 adds nothing.
    /// </summary>
    public override int C (byte[] b, int off, int length) {
      if (!headerRead) {
        ReadHeader ();
      }

      int read = base.C (b, off, length);

      if (read > 0) {
        checksum.bh (b, off, read);
      }

      return read;
    }

    /// <summary>
    /// Compares the checksumLength (4) bytes from this.a with checksum.hl() one by one. The first
    /// mismatch throws error 127.
    /// </summary>
    protected internal override void nt () {
      byte[] hash = this.a (checksumLength);
      byte[] hash2 = checksum.hl ();

      for (int i = 0; i < hash.Length; i++)
        if (!(hash [i] == hash2 [i]))
          throw new sMu (127, "The Adler-32 checksum is incorrect.");
    }

    private static int checksumLength = 4;
  }

  sealed internal class StringHolder {
    private string text = "";

    public int GetLength () {
      return text.Length;
    }

    public int Clear () {
      text = "";
      return 0;
    }

    public string Get () {
      return text;
    }

    public string GetString () {
      return text;
    }

    /// <summary>
    /// null is stored as "", so Get and GetString return "" rather than null after a Set(null).
    /// Set, Clear and CopyFrom return 0.
    /// </summary>
    public int Set (string s) {
      text = (s == null) ? "" : s;
      return 0;
    }

    public int CopyFrom (StringHolder sb) {
      text = sb.GetString ();
      return 0;
    }
  }

  sealed internal class StringList {
    private d items = new d ();

    /// <summary>
    /// Out-of-range indexes and null entries both give "", so callers cannot tell them from an
    /// empty string.
    /// </summary>
    public string GetString (int index) {
      if (index < 0 || index >= items.Count) {
        return "";
      } else if (items [index] == null) {
        return "";
      } else {
        return items [index].ToString ();
      }
    }

    public int Add (int value) {
      items.Add ("" + value);
      return 0;
    }

    public int Add (string value) {
      items.Add (value);
      return 0;
    }

    public int SetCount (int value) {
      items.w (value);
      return 0;
    }

    public int Insert (int index, string value) {
      items.q (value, index);
      return 0;
    }

    public int GetCount () {
      return items.Count;
    }

    public void Clear () {
      items.w (0);
    }

    /// <summary>
    /// Text that is not a valid int, including "", gives 0, the same result as a stored "0".
    /// </summary>
    public int GetInt (int index) {
      int value = 0;
      try {
        value = Int32.Parse (GetString (index));
      } catch (Exception) {
        return 0;
      }
      return value;
    }

    public int IndexOf (string s) {
      return items.IndexOf (s);
    }

    public int RemoveAt (int index) {
      if (index >= 0 && index < items.Count) {
        items.RemoveAt (index);
      }
      return 0;
    }

    /// <summary>
    /// Formats the list as "[a,b,c]", or "[]" when it is empty.
    /// </summary>
    public override string ToString () {
      System.Text.StringBuilder sb = new System.Text.StringBuilder ("[");

      if (this.items.Count > 0) {
        sb.Append (items [0].ToString ());
        for (int i = 1; i < this.items.Count; i++) {
          sb.Append (",");
          sb.Append (items [i].ToString ());
        }
      }

      sb.Append ("]");

      return sb.ToString ();

    }
  }

  /// <summary>
  /// Tokens are read either through HasMoreTokens and NextToken or through Next. With trimFields
  /// set, runs of delimiters are skipped; without it, each delimiter ends one field, so empty
  /// fields appear.
  /// </summary>
  internal class Tokenizer : sl {
    private int position; //current index
    private int nextTokenIndex; //index of next best token
    private int length; //string length
    private string text; //operating string
    private string delimiters; //separator characters
    private bool returnDelimiters;

    public void SetTrimFields (bool value) {
      trimFields = value;
    }

    private bool rescan;
    private bool handleQuotes;
    private bool trimFields = true;
    internal Tokenizer () {
      Reset ();
    }

    public void Reset () {
      text = "";
      position = 0;
      nextTokenIndex = -1;
      rescan = false;
      length = 0;
      delimiters = " \t\n\r\f";
      returnDelimiters = false;
      trimFields = true;
      handleQuotes = false;
    }

    public void SetString (string operating_str, string delim) {
      position = 0;
      nextTokenIndex = -1;
      rescan = false;
      text = operating_str;
      length = text.Length;
      delimiters = delim;
      returnDelimiters = false;

      ComputeMaxDelimiter ();
    }

    public string Next () {
      return NextToken ();
    }

    /// <summary>
    /// Holds the highest delimiter character, so any character above it is known to be no delimiter
    /// without calling IndexOf.
    /// </summary>
    private char maxDelimiter;

    private void ComputeMaxDelimiter () {
      if (delimiters == null) {
        maxDelimiter = '\0';
      } else {
        char max = '\0';
        for (int i = 0; i < delimiters.Length; i++) {
          char c = delimiters [i];
          if (max < c)
            max = c;
        }
        maxDelimiter = max;
      }
    }

    internal Tokenizer (string _operating_str, string delim, bool dict) {
      position = 0;
      nextTokenIndex = -1;
      rescan = false;
      text = _operating_str;
      length = _operating_str.Length;
      delimiters = delim;
      returnDelimiters = dict;

      ComputeMaxDelimiter ();

      this.trimFields = true;
      handleQuotes = false;
    }

    /// <summary>
    /// Returns index unchanged when trimFields is false. The loop also does nothing when
    /// returnDelimiters is set, so delimiters are not skipped then.
    /// </summary>
    private int SkipDelimiters (int index) {
      if (delimiters == null)
        delimiters = "";

      int iNextDelimiter = index;
      if (!trimFields) {
        return iNextDelimiter;
      }

      while (!returnDelimiters) {
        if (iNextDelimiter >= length) {
          break;
        }

        char c = text [iNextDelimiter];
        if (c > maxDelimiter || delimiters.IndexOf (c) < 0) {
          break;
        }
        iNextDelimiter++;
      }

      return iNextDelimiter;
    }

    /// <summary>
    /// Given the index of an opening double or single quote
    /// specifies the index of the closing quote.
    /// </summary>
    /// <param name="index">The opening quote</param>
    /// <returns>The index of the matching quote</returns>
    private int ClosingQuoteIndex (int index) {
      char c = text [index];
      index++;

      while (index < length) {
        char t = text [index];
        if (t == '\\') {
          index++;
        } else if (t == c) {
          index++;
          break;
        }
        index++;
      }

      return (index);
    }

    /// <summary>
    /// Returns the index of the next delimiter at or after index, or length if there is none. With
    /// handleQuotes on, a quoted span is skipped whole, and a backslash inside it hides the next
    /// character.
    /// </summary>
    private int NextDelimiterIndex (int index) {
      int iNextDelimiter = index;
      char xChar;
      while (iNextDelimiter < length) {
        xChar = text [iNextDelimiter];
        if (handleQuotes && (xChar == '"' || xChar == '\'')) {
          iNextDelimiter = ClosingQuoteIndex (iNextDelimiter);
          if (iNextDelimiter >= length) {
            break;
          }
        }
        if (xChar <= maxDelimiter && delimiters.IndexOf (xChar) >= 0) {
          break;
        }
        iNextDelimiter++;
      }

      // When delimiters are returned and the token starts on one, the end moves past it, so that
      // single delimiter becomes the token.
      if (returnDelimiters && (index == iNextDelimiter)) {
        xChar = text [iNextDelimiter];
        if ((xChar <= maxDelimiter) && (delimiters.IndexOf (xChar) >= 0)) {
          iNextDelimiter++;
        }
      }

      return iNextDelimiter;
    }

    /// <summary>
    /// Determine if there are more tokens.
    /// </summary>
    /// <returns>true if there is another token</returns>
    public bool HasMoreTokens () {
      nextTokenIndex = SkipDelimiters (position);

      return (nextTokenIndex < length);
    }

    /// <summary>
    /// Returns the next token from the string.
    /// </summary>
    /// <returns>the next token</returns>
    public string NextToken () {
      // Reuses the start found by HasMoreTokens when one is cached. The cache is cleared so the
      // next call scans again.
      position = ((nextTokenIndex < 0) || rescan) ? SkipDelimiters (position) : nextTokenIndex;
      rescan = false;
      nextTokenIndex = -1;
      if (position < length) {
        int iIndex = position;
        position = NextDelimiterIndex (position);
        if (trimFields)
          return saE.sR (text, iIndex, position);
        else {
          // Steps past the delimiter that ended the field. For "a,,b" with "," the boundaries are
          // 0–1, 2–2 and 3–4, so the middle field is empty.
          position++;
          return saE.sR (text, iIndex, (position) - 1);
        }
      } else {
        return "";
      }
    }

    #region IEnumerator Members

    public override bool b () {
      return HasMoreTokens ();
    }

    public override object s () {
      return NextToken ();
    }

    #endregion
  }

  /// <summary>
  /// Text without "=" gives a flag whose value stays "". An empty or null string leaves every field
  /// at its default.
  /// </summary>
  sealed internal class SettingEntry {
    private string settingName = "";
    private string settingValue = "";
    private bool isFlag = false;
    private int cachedIndex = -1;
    private string indexText = "";

    public SettingEntry (string str) : this (str, false) {

    }

    public SettingEntry (string str, bool has_unicode) {
      if (str == null || str.Length == 0) {
        return;
      }

      // Only the first "=" splits name from value, so "k=a=b" gives name "k" and value "a=b".
      int i = str.IndexOf ("=", StringComparison.Ordinal);

      if (i == -1) {
        isFlag = true;
        settingName = str.Trim ();
      } else {
        settingName = saE.sR (str, 0, i).Trim ();

        if (i < str.Length - 1) {
          settingValue = saE.al (str, i + 1).Trim ();
        }

        // A leading quote is dropped, and so is a trailing one if present, so "\"x\"" becomes x.
        // Both checks are made after the value is trimmed.
        if (settingValue.StartsWith ("\"", StringComparison.Ordinal)) {

          int len = settingValue.Length;

          if (settingValue [len - 1] == '"') { //cannot be 0
            len--;
          }

          settingValue = saE.sR (settingValue, 1, len);

          // \r, \n and \t become control characters. Any other escaped character is kept without
          // its backslash, so \" gives " and \\ gives \. A lone trailing backslash stays.
          if (has_unicode) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder ();
            for (int z = 0; z < settingValue.Length; z++) {
              if (settingValue [z] == '\\' && z + 1 < settingValue.Length) {
                z++;
                if (settingValue [z] == 'r') {
                  sb.Append ('\r');
                } else if (settingValue [z] == 'n') {
                  sb.Append ('\n');
                } else if (settingValue [z] == 't') {
                  sb.Append ('\t');
                } else {
                  sb.Append (settingValue [z]);
                }
              } else {
                sb.Append (settingValue [z]);
              }
            }

            settingValue = sb.ToString ();
          }
        }
      }

      // "foo[3]" gives name "foo" and index text "3", and "a[1]b" gives name "ab". If "]" is
      // missing, the rest of the name is the index text.
      i = settingName.IndexOf ("[", StringComparison.Ordinal);
      if (i != -1) {
        int j = settingName.IndexOf ("]", i, StringComparison.Ordinal);
        if (j < 0) {
          j = settingName.Length;
        }
        if (j != i) {
          indexText = saE.sR (settingName, i + 1, j).Trim();
        }
        settingName = saE.sR (settingName, 0, i) + (j == settingName.Length ? "" : saE.al (settingName, j + 1));
      }
    }

    /// <summary>
    /// -1 means no index or non-numeric index text. A failed parse leaves -1, so the parse is tried
    /// again on every call.
    /// </summary>
    public int GetIndex () {
      if (cachedIndex < 0) {
        try {
          cachedIndex = Int32.Parse (indexText);
        } catch (Exception) {
        }
      }

      return cachedIndex;
    }

    public string GetIndexText () {
      return indexText;
    }

    public bool IsFlag () {
      return isFlag;
    }

    public bool NameEquals (string name) {
      return saE.aO (settingName, name);
    }

    public string GetName () {
      return settingName;
    }

    public string GetValue () {
      return settingValue;
    }

    public string GetCharSequence () {
      return settingValue;
    }

    /// <summary>
    /// Values are lowercased and trimmed first, so "YES" and " True" count. Any other value throws
    /// error 202.
    /// </summary>
    public bool GetBool () {
      string value = settingValue.ToLower (System.Globalization.CultureInfo.InvariantCulture).Trim ();

      if (value.Equals ("1") || value.Equals ("yes") || value.Equals ("true")) {
        return true;
      } else if (value.Equals ("0") || value.Equals ("no") || value.Equals ("false")) {
        return false;
      } else {
        throw new sMu (202, "Error parsing boolean value \"" + settingName + "\": [" + settingValue + "]");
      }
    }

    /// <summary>
    /// The same words as GetBool map to 1 and 0. Otherwise a "0x" prefix (or "0X", after
    /// lowercasing) selects saE.bj, and anything else is parsed as decimal. Any failure becomes
    /// error 202.
    /// </summary>
    public int GetInt () {
      string value = settingValue.ToLower (System.Globalization.CultureInfo.InvariantCulture).Trim ();

      if (value.Equals ("1") || value.Equals ("yes") || value.Equals ("true")) {
        return 1;
      } else if (value.Equals ("0") || value.Equals ("no") || value.Equals ("false")) {
        return 0;
      } else {
        try {
          if (value.StartsWith ("0x", StringComparison.Ordinal)) {
            return (int)saE.bj (saE.al (value, 2));
          }
          return Int32.Parse (value);
        } catch (Exception) {
          throw new sMu (202, "Error parsing integer value \"" + settingName + "\": [" + settingValue + "]");
        }

      }
    }

    /// <summary>
    /// Unlike GetInt, yes/no and true/false are not accepted; only "0x"-prefixed text or decimal
    /// text is parsed.
    /// </summary>
    public long GetLong () {
      string value = settingValue.ToLower (System.Globalization.CultureInfo.InvariantCulture).Trim ();

      try {
        if (value.StartsWith ("0x", StringComparison.Ordinal)) {
          return saE.ba (saE.al (value, 2));
        }
        return Int64.Parse (value);
      } catch (Exception) {
        throw new sMu (202, "Error parsing long value \"" + settingName + "\": [" + settingValue + "]");
      }
    }
  }
}
