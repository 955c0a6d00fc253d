/*
 * Provides stream stages and helpers for moving file data through coders. DNm runs the in-place
 * converters DNC and DNH over a 131072-byte buffer, DNw applies a block cipher with a key hashed
 * from a password, and DNX and DNi push 1 MiB chunks through DAQ and DAA. DbV reads a folder's
 * files one after another as a single stream, and DNZ splits a written stream back into those
 * files; both walk folder.eiz in order and read or update the DNS records held by Dpp. DNt exposes
 * a byte range of a DkS as a read-only stream, and DbD buffers output in 4096-byte blocks with a
 * running CRC. Decoding stages need their property bytes set through Mp before Mw runs, while DNX
 * produces its property byte only after Mw finishes; DbN renders a DVk tree as XML and Dbb keeps
 * three 32-bit words advanced byte by byte.
 */
using System;
using System.Text;

namespace ipz220c
{
  /// <summary>
  /// Runs one of two in-place byte filters over data read from the stage's first input and written
  /// to its first output, keeping unconverted tail bytes at the front of a fixed buffer between
  /// rounds. The filter is chosen from the method id, and in decode mode the stored properties are
  /// handed to it first.
  /// </summary>
  internal sealed class DNm : DNp
  {
    /// <summary>
    /// Holds carried-over bytes at its front followed by freshly read bytes; its size 131072 is
    /// also hard-coded in Process's free-space calculation, so the two must change together.
    /// </summary>
    private byte[] buffer;
    /// <summary>
    /// When set, WriteOut stops output once written reaches limit; Process sets it from its size
    /// argument, where 0 means no cap.
    /// </summary>
    private bool limited;
    private long limit;
    private long written;
    /// <summary>
    /// Resolves the numeric method id through DNk.C and delegates to the main constructor.
    /// </summary>
    public DNm(bool encoding, long methodId) : this(encoding, DNk.C(methodId)) {}
    /// <summary>
    /// Properties stored by Mp; an empty array until then, and passed to the filter only when
    /// decoding.
    /// </summary>
    private byte[] properties = new byte[0];
    private DNJ filter = null;
    private bool encode = false;
    public DNm(bool encoding, DNk method) : base(method) {
      buffer = new byte[131072];
      encode = encoding;
    }
    /// <summary>
    /// Clears the output count and cap and resets the filter's carried state through Ml, so
    /// CreateFilter must have run first.
    /// </summary>
    private void Reset() {
      written = 0L;
      limited = false;
      filter.Ml();
    }
    /// <summary>
    /// Id 50528515 selects DNC and id 3 selects DNH; any other id leaves filter null.
    /// </summary>
    private void CreateFilter() {
      long id = V().Q;
      if (id == 50528515L) {
	      filter = new DNC();
	    } else if (id == 3L) {
	      filter = new DNH();
	    }
      if (!encode && filter != null) {
	      filter.Mg(properties);
	    }
    }
    /// <summary>
    /// Builds the filter, then processes the whole input with no output cap (size 0).
    /// </summary>
    public override void Mw() {
      CreateFilter();
      Process(0L);
    }
    /// <summary>
    /// Writes the first count bytes of buffer; under a cap, count is cut to what remains, e.g.
    /// limit 100 with 90 written writes at most 10.
    /// </summary>
    private void WriteOut(Dbk output,int count) {
      if (limited) {
	      long remaining = limit - written;
	      if (count > remaining) count = (int) remaining;
	    }
      WriteTo(output,buffer,0,count);
      written += count;
    }
    private void WriteTo(Dbk output,byte[] data,int offset,int count) {
      output.Write(data,offset,count);
    }
    private void Process(long size) {
      Reset();
      int count = 0;
      limited = size != 0L;
      if (limited) limit = size;
      // Each round appends input after the carried-over bytes, lets the filter convert a prefix,
      // writes that prefix and moves the rest to the front.
      while (!limited || written < limit) {
	      int free = 131072 - count;
	      DbO input = C.V(0);
	      int read = input.Read(buffer,count,free);
	      // A negative read counts as no data; DNt.Read returns -1 once its window is exhausted.
	      if (read < 0) {
	        read = 0;
	      }
	      int end = count + read;
	      // The filter returns how many leading bytes are final; later bytes are kept for the next
	      // round because a pattern may continue into unread data. E.g. DNC given 20 bytes with no
	      // match returns 16 and keeps the last 4.
	      count = filter.ID(buffer,end,encode);
	      // If the filter claims more bytes than are present, the gap is zero-filled and the
	      // filter runs again on the padded buffer.
	      if (count > end) {
	        for (;end < count;end++) buffer[end] = 0;
	        count = filter.ID(buffer,end,encode);
	      }
	      Dbk output = ejs.Q(0);
	      // A zero result ends processing: with nothing buffered there is nothing to write,
	      // otherwise the leftover bytes go out unconverted, which is how DNC's final
	      // fewer-than-five bytes reach the output.
	      if (count == 0) {
	        if (end == 0) return;
	        WriteOut(output,end);
	        break;
	      }
	      WriteOut(output,count);
	      // Slides bytes count..end to the start, e.g. end 20 and count 16 moves 4 bytes to
	      // indices 0..3, and the next read fills from index 4.
	      int rest = 0;
	      while (count < end) buffer[rest++] = buffer[count++];
	      count = rest;
	    }
    }
    /// <summary>
    /// Returns the filter's own properties once a filter exists, otherwise whatever Mp stored.
    /// </summary>
    public override byte[] MX()
    {
      if (filter != null)
      {
        return filter.MT();
      }
      else return properties;
    }
    public override void Mp(byte[] value)
    {
      properties = value;
    }
  }

  /// <summary>
  /// Scans for bytes 0xE8 or 0xE9 followed by four operand bytes and rewrites the operand as a
  /// little-endian 32-bit value, adding the stream position when encoding and subtracting it when
  /// decoding. P is the stream offset of data[0], and a carries the recent-match mask across calls.
  /// </summary>
  internal sealed class DNC : DNJ
  {
    /// <summary>
    /// Three-bit mask of which of the last three byte positions counted as matches, carried into
    /// the next call; Ml resets it but leaves P.
    /// </summary>
    internal int a;
    public void Ml()
    {
      a = 0;
    }
    /// <summary>
    /// Converts data[0..size) and advances P by the count of finished bytes, so positions in later
    /// calls continue from there.
    /// </summary>
    public int ID(byte[] data,int size, bool encoding)
    {
      int processed = Filter(data,size,P,a,encoding);
      P = P + processed;
      return processed;
    }
    public byte[] MT() {
      return new byte[0];
    }
    public void Mg(byte[] properties) {}
    /// <summary>
    /// True when the low eight bits are 0x00 or 0xFF, the only top-byte values for which an operand
    /// is converted.
    /// </summary>
    private static bool IsValidMsByte(int value)
    {
      value &= 255;
      return value == 0 || value == 255;
    }
    /// <summary>
    /// Indexed by the 3-bit mask: maskAllowed says whether a recent match still permits a new one,
    /// maskBitNumber picks which operand byte, counted from the top, is tested.
    /// </summary>
    static byte[] maskAllowed = new byte[]{1, 1, 1, 0, 1, 0, 0, 0};
    static byte[] maskBitNumber = new byte[]{0, 1, 2, 2, 3, 3, 3, 3};
    internal int P = 0;
    private int Filter(byte[] data, int size, int position, int state, bool encoding)
    {
      byte[] allowed = maskAllowed;
      byte[] bitNumber = maskBitNumber;
      int pos = 0;
      int prevPos;
      int mask = state & 7;
      // Fewer than five bytes cannot hold a marker plus a four-byte operand, so none are finished
      // and the caller keeps them.
      if (size < 5) return 0;
      // Makes position + pos the stream offset just past a five-byte group starting at pos.
      position = position + 5;
      prevPos = -1;
      while (true)
      {
        int cur = pos;
        // Stopping four bytes short of size keeps data[cur+1..cur+4] in range; bytes from there on
        // are left for the next call.
        int end = size - 4;
        for (;cur < end; cur++)
        if ((data[cur] & 0xFE) == 0xE8)
        {
          break;
        }
        pos = cur;
        if (!(cur < end)) break;
        // prevPos becomes the distance back to the previous match; more than three clears the
        // mask, otherwise the mask is shifted by that distance.
        prevPos = pos - prevPos;
        if (prevPos > 3) mask = 0; else {
	        mask = (mask << (prevPos - 1)) & 7;
	        if (mask != 0) {
	          byte value = data[cur + 4 - bitNumber[mask]];
	          // A marker soon after an earlier one is skipped when the mask forbids it or the
	          // tested byte is 0x00 or 0xFF; it is recorded in the mask and the scan moves one
	          // byte on.
	          if (allowed[mask] == 0 || IsValidMsByte(value)) {
	            prevPos = pos;
	            mask = ((mask << 1) & 7) | 1;
	            pos++;
	            continue;
	          }
	        }
	      }
        prevPos = pos;
        // Only an operand whose top byte is 0x00 or 0xFF is converted; otherwise the marker is
        // recorded in the mask and the scan moves one byte on.
        if (IsValidMsByte(data[cur + 4]))
        {
          // Assembles the operand little-endian: bytes 10 00 00 00 give 16.
          long address = (data[cur + 4] << 24) & 0xFF000000L | (data[cur + 3] << 16) & 0xFF0000 | (data[cur + 2] << 8) & 0xFF00 | data[cur + 1] & 0xFF;
          int source = (int) address;
          int dest;
          // Encoding at pos 10 with P 0 gives dest = 5 + 10 + 16 = 31, and decoding 31 gives 31 -
          // 15 = 16. With a nonzero mask, if the selected byte of dest is 0x00 or 0xFF, its lower
          // bits are inverted and the conversion repeats from that value.
          for (;;)
          {
            if (encoding) dest = position + pos + source; else dest = source - (position + pos);
            if (mask == 0)
            {
              break;
            }
            int index;
            int shift = bitNumber[mask] * 8;
            index = (dest >> (24 - shift)) & 255;
            if (!IsValidMsByte(index))
            {
              break;
            }
            source = dest ^ ((1 << (32 - shift)) - 1);
          }
          // Rebuilds the top byte from bit 24 of dest: 0x00 when clear, 0xFF when set, keeping it
          // in the accepted pair; dest 31 gives 1F 00 00 00.
          data[cur + 4] = (byte) (~(((dest >> 24) & 1) - 1));
          data[cur + 3] = (byte) (dest >> 16);
          data[cur + 2] = (byte) (dest >> 8);
          data[cur + 1] = (byte) (dest);
          // A converted group is consumed whole, so the search resumes after its operand.
          pos = pos + 5;
        }
        else {
	        mask = ((mask << 1) & 7) | 1;
	        pos++;
	      }
      }
      // Saves the mask, shifted for the gap from the last match to the returned position, into a;
      // the returned pos counts final bytes.
      prevPos = pos - prevPos;
      a = (prevPos > 3) ? 0 : (mask << (prevPos - 1)) & 7;
      return pos;
    }
  }

  /// <summary>
  /// Replaces each byte with its difference from the byte eki positions earlier when encoding, or
  /// adds it back when decoding, keeping the last eki bytes in V so consecutive calls act as one
  /// stream.
  /// </summary>
  internal sealed class DNH : DNJ
  {
    /// <summary>
    /// Distance in bytes, set by Mg to 1 + the first property byte, so 1 through 256; defaults to
    /// 1.
    /// </summary>
    internal int eki = 1;
    /// <summary>
    /// Last eki bytes seen, oldest first; starts as zeros, so the first eki bytes are differenced
    /// against zero.
    /// </summary>
    internal byte[] V = new byte[256];
    private void ClearHistory()
    {
      for (int index = 0; index < 256; index++)
        V[index] = 0;
    }
    public void Ml()
    {
      ClearHistory();
    }
    /// <summary>
    /// Converts the whole range in place and reports every byte as finished, so DNm never carries
    /// bytes over for it.
    /// </summary>
    public int ID(byte[] data,int size, bool encoding)
    {
      if (encoding)
      {
        Encode(V,eki,data,size);
      }
      else
      {
        Decode(V,eki,data,size);
      }
      return size;
    }
    /// <summary>
    /// Encodes the distance back into the one-byte form Mg reads; distance 1 gives 0.
    /// </summary>
    public byte[] MT()
    {
      byte[] result = new byte[1];
      result[0] = (byte) (eki - 1);
      return result;
    }
    public void Mg(byte[] properties) {
      if (properties != null && properties.Length != 0) {
	      eki = 1 + properties[0];
	    }
    }
    /// <summary>
    /// buf is a ring of the last distance original bytes indexed by j. With distance 2, zero
    /// history and data 5 7 9 11, the output is 5 7 4 4.
    /// </summary>
    private static void Encode(byte[] history,int distance,byte[] data,int size) {
      byte[] buf = new byte[256];
      CopyBytes(buf, 0, history, 0, distance);
      int j = 0;
      int pos = 0;
      while (pos < size) {
	      j = 0;
	      for (;j < distance && pos < size;pos++,j++) {
	        byte current = data[pos];
	        data[pos] = (byte) (current - buf[j]);
	        buf[j] = current;
	      }
	    }
      // j now marks the slot holding the oldest byte; the two copies rotate the ring so history
      // starts there. In the example j ends at 2, becomes 0, and history becomes 9 11.
      if (j == distance) j = 0;
      CopyBytes(history,0,buf,j,distance - j);
      CopyBytes(history,distance - j,buf,0,j);
    }
    private static void CopyBytes(byte[] target,int targetOffset,byte[] source,int sourceOffset,int count) {
      for (int index = 0; index < count; index++) target[targetOffset + index] = source[sourceOffset + index];
    }
    /// <summary>
    /// Inverse of Encode: each byte adds the byte distance back in the decoded output, so 5 7 4 4
    /// with the same history yields 5 7 9 11.
    /// </summary>
    private static void Decode(byte[] history,int distance,byte[] data,int size) {
      byte[] buf = new byte[256];
      int j = 0;
      CopyBytes(buf, 0, history, 0, distance);
      int pos = 0;
      while (pos < size) {
	      j = 0;
	      for (;j < distance && pos < size;pos++,j++) {
	        // The sum goes into both data and the ring, because later bytes must be added to
	        // decoded values.
	        buf[j] = data[pos] = (byte) ((buf[j] + data[pos]) & 255);
	      }
	    }
      if (j == distance) j = 0;
      CopyBytes(history,0,buf,j,distance - j);
      CopyBytes(history,distance - j,buf,0,j);
    }
  }

  /// <summary>
  /// Encrypts or decrypts the stage stream with the cipher XH.o returns for "AES256", in CBC mode
  /// with zero padding, using key and iv. Properties carry the iteration exponent, salt and IV, and
  /// t derives the key by repeated hashing.
  /// </summary>
  internal sealed class DNw : DNp
  {
    private bool encrypt;
    private byte[] key;
    /// <summary>
    /// Bytes read and passed to each TransformBlock call.
    /// </summary>
    private int blockSize = 16;
    /// <summary>
    /// Exponent of the key derivation round count: t runs 2 to this power rounds.
    /// </summary>
    private int cyclesPower = 19;
    private byte[] iv = new byte[16];
    /// <summary>
    /// Number of leading iv bytes written to and read from properties.
    /// </summary>
    private int ivSize = 8;
    private int saltSize = 0;
    private byte[] salt = ZN.dve;
    /// <summary>
    /// A fresh IV is produced at construction; cryptographic errors are rethrown wrapped in Zy.
    /// </summary>
    public DNw(bool encrypting) : base(116459265L)
    {
      encrypt = encrypting;
      try
      {    
      	GenerateIv();
      }
      catch (System.Security.Cryptography.CryptographicException e)
      {
        throw new Zy(e);
      }
    }
    /// <summary>
    /// Reads whole 16-byte blocks and transforms them one at a time; a final short block of 1 to 15
    /// bytes goes through TransformFinalBlock, which with zero padding extends it to a full block
    /// when encrypting. Key must be set through o or t first.
    /// </summary>
    public override void Mw()
    {
      DbO input = t(0);
      Dbk output = L(0);
      try
      {
        System.Security.Cryptography.SymmetricAlgorithm cipher = XH.o("AES256");
        XH.L(cipher,System.Security.Cryptography.CipherMode.CBC);
        XH.H(cipher,iv);
        XH.i(cipher,key);
        XH.C(cipher,System.Security.Cryptography.PaddingMode.Zeros);
        System.Security.Cryptography.ICryptoTransform transform = null;
        if (encrypt)
        {
          transform = cipher.CreateEncryptor();
        }
        else 
        {
          transform = cipher.CreateDecryptor();
        }
        byte[] inBlock = new byte[blockSize];
        byte[] outBlock = new byte[blockSize];
        int read = ReadBlock(input,inBlock,blockSize);
        while (read == blockSize)
        {
          int produced = 0;
          try
          {
            produced = transform.TransformBlock(inBlock,0,read,outBlock,0);
          }
          catch (System.Exception e)
          {
            throw new Zy(e);
          }
          output.Write(outBlock,0,produced);
          read = ReadBlock(input,inBlock,blockSize);
        }
        // An input whose length is a multiple of 16 ends with read 0, so TransformFinalBlock is
        // not called.
        if (read > 0)
        {
          try
          {
            outBlock = transform.TransformFinalBlock(inBlock,0,read);
          }
          catch (System.Exception e)
          {
            throw new Zy(e);
          }
          output.Write(outBlock,0,outBlock.Length);
        }
      }
      catch (System.Security.Cryptography.CryptographicException e)
      {
        throw new Zy(e);
      }
    }
    /// <summary>
    /// Loops until size bytes or a non-positive read; the total is below size only at the end of
    /// input.
    /// </summary>
    private static int ReadBlock(DbO input, byte[] block, int size)
    {
      int total = 0;
      while (total < size)
      {
        int n = input.Read(block,total,size - total);
        if (n <= 0) break;
        total += n;
      }
      return total;
    }
    public override bool Ma()
    {
      return true;
    }
    /// <summary>
    /// First byte holds cyclesPower in bits 0-5, a salt flag in bit 7 and an IV flag in bit 6; the
    /// second holds saltSize-1 in its high nibble and ivSize-1 in its low nibble, followed by salt
    /// and IV bytes. With salt 0 and iv 8 this gives 83, 7 and eight IV bytes.
    /// </summary>
    public override byte[] MX()
    {
      DGC writer;
      byte first, saltByte, ivByte, second;
      // Zeroes iv beyond ivSize so bytes not written to properties are not used.
      for (int index = ivSize; index < iv.Length; index++)
      {
        iv[index] = (byte) 0;
      }
      // Resets the exponent to 19 regardless of what Mp parsed.
      cyclesPower = 19;
      
      writer = new DGC();
      first = (byte) (cyclesPower | ((saltSize == 0? 0 : 1) << 7) | ((ivSize == 0? 0 : 1) << 6));
      writer.YD(first);
      // With neither salt nor IV, only the first byte is written.
      if (saltSize == 0 && ivSize == 0) return writer.P();
      saltByte = (byte) ((saltSize == 0)? 0 : saltSize - 1);
      ivByte = (byte) ((ivSize == 0)? 0 : ivSize - 1);
      second = (byte) ((saltByte << 4) | ivByte);
      writer.YD(second);
      if (saltSize > 0) {
        writer.Iq(salt,0,saltSize);
      }
      if (ivSize > 0) {
        writer.Iq(iv,0,ivSize);
      }
      return writer.P();
    }
    /// <summary>
    /// Inverse of MX: cyclesPower is bits 0-5 of the first byte; if neither flag bit is set,
    /// parsing stops. Otherwise saltSize is bit 7 plus the high nibble and ivSize is bit 6 plus the
    /// low nibble of the second byte, so 83, 7 gives exponent 19, salt 0 and IV 8.
    /// </summary>
    public override void Mp(byte[] value)
    {
      saltSize = 0;
      cyclesPower = 0;
      int pos;
      byte first, second;
      // Clears salt and iv first so bytes beyond the new sizes read as zero.
      for (int index = 0; index < salt.Length; index++) {
	      salt[index] = (byte) 0;
      }
      for (int index = 0; index < iv.Length; index++) {
      	iv[index] = (byte) 0;
      }
      pos = 0;
      if (value == null || value.Length < 1)
      {
        throw new Zy("Invalid AES properties");
      }
      first = value[pos];
      cyclesPower = first & 63;
      if ((first & 192) == 0) return;
      saltSize = (first >> 7) & 1;
      ivSize = (first >> 6) & 1;
      pos++;
      if (value.Length < 2)
      {
        throw new Zy("Invalid AES properties");
      }
      second = value[pos];
      saltSize = saltSize + (second >> 4);
      ivSize = ivSize + (second & 15);
      pos++;
      // Rejects sizes larger than the arrays, or more announced bytes than remain after the two
      // header bytes.
      if (saltSize > salt.Length || ivSize > iv.Length || value.Length - pos < saltSize + ivSize)
      {
        throw new Zy("Invalid AES properties");
      }
      for (int index = 0;index < saltSize;index++,pos++)
      {
        salt[index] = value[pos];
      }
      for (int index = 0;index < ivSize;index++,pos++)
      {
        iv[index] = value[pos];
      }
    }

    /// <summary>
    /// Hashes 1000 rounds of clock ticks and random values with the hash XH.y("sha-1") returns,
    /// then copies the first ivSize bytes of the digest into iv.
    /// </summary>
    private void GenerateIv()
    {
      DGC writer = new DGC();
      System.Security.Cryptography.HashAlgorithm hash = XH.y("sha-1");
      System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create();
      byte[] randomBytes = new byte[4];
      byte[] data = null;
      for (int round = 0; round < 1000; round++)
      {
        System.DateTime now;
        now = System.DateTime.Now;
        writer.YD((int) now.Ticks);
        data = writer.P();
        hash.TransformBlock(data,0,data.Length,data,0);
        random.GetBytes(randomBytes);
        long value = System.BitConverter.ToInt32(randomBytes, 0) & 0x7FFFFFFF;
        for (int j = 0; j < 8; j++)
        {
          value = value >> (j * 8);
          writer.YD((int) value);
        }
        data = writer.P();
        hash.TransformBlock(data,0,data.Length,data,0);
      }
      // Finishes with an empty block so the digest can be taken from the hash.
      hash.TransformFinalBlock(ZN.dve,0,0);
      data = XH.i(hash);
      for (int index = 0; index < ivSize; index++)
      {
        iv[index] = data[index];
      }
    }
    /// <summary>
    /// Sets the key directly, bypassing derivation in t.
    /// </summary>
    public void o(byte[] value)
    {
      key = value;
    }
    public byte[] L()
    {
      return key;
    }
    /// <summary>
    /// Hashes the UTF-16 bytes of ejt followed by an 8-byte little-endian counter, 2 to the power
    /// cyclesPower times, with the counter going 0, 1, 2 and so on; the final digest becomes key.
    /// Exponent 19 means 524288 rounds.
    /// </summary>
    public void t()
    {
      System.Security.Cryptography.HashAlgorithm hash = XH.y("sha256");
      byte[] password = null;
      
      password = System.Text.Encoding.Unicode.GetBytes(ejt);
      byte[] output = null;
      // output only receives the input copies TransformBlock makes, so it must hold the longer of
      // the password and the 8 counter bytes.
      if (password.Length > 8)
      {
      	output = new byte[password.Length];
      }
      else
      {
      	output = new byte[8];
      }
      long rounds = 1 << cyclesPower;
      byte[] counter = new byte[8];
      for (long round = 0; round < rounds; round++)
      {
        hash.TransformBlock(password,0,password.Length,output,0);
        hash.TransformBlock(counter,0,8,output,0);
        // Little-endian increment: a byte wrapping to 0 carries into the next, so FF 00 becomes 00
        // 01.
        for (int j = 0; j < 8; j++)
        {
          ref byte current = ref counter[j];
          byte next = (byte) (current + 1);
          current = next;
          if ((next & 255) != 0) {
            break;
          }
        }
      }
      hash.TransformFinalBlock(ZN.dve,0,0);
      key = XH.i(hash);
    }
  }

  /// <summary>
  /// Compresses the whole stage input with DAQ in 1 MiB chunks, then records a one-byte property
  /// derived from the dictionary size; MX returns an empty array until Mw finishes.
  /// </summary>
  internal sealed class DNX : DNp
  {
    private byte[] properties = null;
    private int level = 1;

    public DNX() : base(33L)
    {
    }
    public override byte[] MX() {
      if (properties != null)
      {
        return properties;
      }
      else return new byte[0];
    }

    /// <summary>
    /// Sets the level that ConfigureDictionary maps to a dictionary size.
    /// </summary>
    public void Q(int value)
    {
      level = value;
    }

    private DGm input;
    private DGm output;
    /// <summary>
    /// Keeps the DGm view of the input for Mw as well as registering the stream with the base.
    /// </summary>
    public override void IE(int index, DbO stream)
    {
      base.IE(index, stream);
      input = stream.MR();
    }

    public override void Iw(int index, Dbk stream)
    {
      base.Iw(index, stream);
      output = stream.MN();
    }

    public override void Mw()
    {
      try {
	      DAG options = new DAG();
	      ConfigureDictionary(options);
	      DAQ encoder = new DAQ((System.IO.Stream) output, options);
	      int size = 1048576;
	      byte[] chunk = new byte[size];
	      while(true)
	      {
	        int read = input.Iv(chunk,0,size);
	        if (!(read > 0)) {
	          break;
	        }
	        encoder.Write(chunk,0,read);
	      }
	      // Called once after all input is written; the property byte is computed only afterwards.
	      encoder.jj();
	      
	      properties = new byte[1];
	      // When options.A() is zero the property is 0; otherwise the dictionary size, raised to
	      // at least 4096, minus one is passed to DAe.L and 23 is subtracted.
	      if (options.A() == 0) {
	      	properties[0] = 0;
	      }
	      else {
	        int dictionarySize = System.Math.Max(options.J(), 4096);
	        properties[0] = (byte) (DAe.L(dictionarySize - 1) - 23);
	      }
	    }
	    catch (System.IO.IOException e) {
	      throw new Zy(e);
	    }
    }

    /// <summary>
    /// Level 1 or below gives 256 KiB, 2 gives 1 MiB, 3 gives 16 MiB, 4 gives 32 MiB and higher
    /// levels 64 MiB; the initial 131072 is always replaced.
    /// </summary>
    private void ConfigureDictionary(DAG options)
    {
      int size = 131072;
      if (!(level > 1))
      {
        size = 262144;
      }
      else if (level == 2) {
      	size = 1048576;
      }
      else if (level == 3) {
      	size = 16777216;
      }
      else if (level == 4) {
      	size = 33554432;
      }
      else {
      	size = 67108864;
      }
      // A DAt from options.o is ignored, leaving options with whatever size it already held.
      try
      {
        options.o(size);
      }
      catch (DAt)
      {
      }
    }
  }

  /// <summary>
  /// Decompresses with DAA using a dictionary size decoded from the one property byte set through
  /// Mp, writing 1 MiB chunks to output and calling YF at the end; Mp must run before Mw.
  /// </summary>
  internal sealed class DNi : DNp
  {
    private DGm input;
    private DGm output;
    private byte[] properties;

    public DNi() : base(33L)
    {
    }

    public override void Mw()
    {
      try
      {
        // Accepts exactly one property byte with a value from 0 to 37.
        if (properties.Length != 1 || (properties[0] & 255) > 37) throw new DAt("Unsupported LZMA2 properties");
        // Size is (2 plus the low bit) shifted left by half the byte plus 11: byte 0 gives 4096,
        // 18 gives 2 MiB, 19 gives 3 MiB, and 37 gives 3 shifted left by 29.
        int dictionarySize = 2 | (properties[0] & 1);
        dictionarySize <<= (int) ((properties[0] >> 1) + 11);
        DAA decoder = new DAA(input, dictionarySize);
        int size = 1048576;
        byte[] chunk = new byte[size];
        while (true)
        {
          int read = decoder.m(chunk,0,size);
          if (!(read > 0)) {
            break;
          }
          output.Iq(chunk,0,read);
        }
        output.YF();
      }
      catch (System.IO.IOException e)
      {
        throw new Zy(e);
      }
    }

    public override void Mp(byte[] value)
    {
      properties = value;
    }

    public override void IE(int index, DbO stream)
    {
      base.IE(index, stream);
      input = stream.MR();
    }

    public override void Iw(int index, Dbk stream)
    {
      base.Iw(index, stream);
      output = stream.MN();
    }
  }

  /// <summary>
  /// Holds a per-file record, and converts time values: r turns milliseconds counted from unixEpoch
  /// into units of 1/10000 millisecond counted from fileTimeEpoch, and L reverses it.
  /// </summary>
  internal sealed class DNS
  {
    /// <summary>
    /// Zero means not yet computed; GetEpochOffset fills it on first use.
    /// </summary>
    private static long epochOffset = (long) 0;

    public static long r(long time)
    {
      long offset = GetEpochOffset();
      return (time + offset) * 10000L;
    }

    /// <summary>
    /// Integer division drops the sub-millisecond part, so L(r(t)) equals t, but r(L(f)) truncates
    /// f to a multiple of 10000.
    /// </summary>
    public static long L(long fileTime)
    {
      long offset = GetEpochOffset();
      return (fileTime / 10000L) - offset;
    }

    public string T = "";
    public long B;
    public bool eko = false;
    public int ekp = 0;
    public bool Q = false;
    public long N;
    public long R;
    public long a = (long) 0;
    public long j;
    public int l = 0;
    public bool h = false;
    public bool V = false;
    public DGm ekq = null;
    public long o = (long) 0;
    public int k = 0;

    /// <summary>
    /// True only when Q is false and a is positive.
    /// </summary>
    public bool f()
    {
      return !Q && a > 0L;
    }

    /// <summary>
    /// Builds a new instance and copies each field; ekq is a reference, so the copy shares the same
    /// stream object.
    /// </summary>
    public object i()
    {
      try
      {
        DNS copy = (DNS) System.Activator.CreateInstance(GetType());
        copy.Q = Q;
        copy.T = T;
        copy.k = k;
        copy.ekp = ekp;
        copy.eko = eko;
        copy.l = l;
        copy.h = h;
        copy.a = a;
        copy.ekq = ekq;
        copy.j = j;
        copy.B = B;
        copy.N = N;
        copy.R = R;
        copy.V = V;
        copy.o = o;
        return copy;
      }
      catch (System.Exception e)
      {
        throw new Zy(e);
      }
    }

    /// <summary>
    /// Milliseconds between the two DateTime values, computed once and cached.
    /// </summary>
    private static long GetEpochOffset()
    {
      if (epochOffset == (long) 0)
      {
        int first = 1;
        System.DateTime unixEpoch = new System.DateTime(1970,first,first);
        System.DateTime fileTimeEpoch = new System.DateTime(1601,first,first);
        long difference = (long) ((unixEpoch - fileTimeEpoch).TotalMilliseconds);
        epochOffset = difference;
      }
      return epochOffset;
    }
  }

  /// <summary>
  /// Read-only stream over the byte range [offset, offset+size) of a DkS: i is the current absolute
  /// position, h the start and Q the end.
  /// </summary>
  internal sealed class DNt : System.IO.Stream, DbO
  {
    internal DkS C;
    internal long i;
    internal long Q;
    internal long h;
    internal bool ekr = false;

    /// <summary>
    /// Moves the file to the range start at once; I/O errors are wrapped in Zy.
    /// </summary>
    public DNt(DkS file, long offset, long size)
    {
      C = file;
      h = offset;
      i = offset;
      Q = offset + size;
      ekr = false;
      try {
	      file.H(i);
	    }
      catch (System.IO.IOException e) {
	      throw new Zy(e);
	    }
    }

    /// <summary>
    /// When set, Read stops seeking C to i before each read and relies on C's current position.
    /// </summary>
    public void f(bool value)
    {
      ekr = value;
    }
    /// <summary>
    /// Clamps count to the bytes left; once the range is exhausted a positive request returns -1
    /// rather than 0.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
      if (count > Q - i)
      {
        count = (int) (Q - i);
        if (count == 0)
        {
          return -1;
        }
      }
      try
      {
        // Repositioning each time keeps reads correct even if C was moved between calls.
        if (!ekr)
        {
          C.H(i);
        }
        int read = C.x(buffer,offset,count);
        if (read > 0)
        {
          i = i + read;
        }
        return read;
      }
      catch (System.IO.IOException e)
      {
        throw new Zy(e);
      }
    }
    /// <summary>
    /// Bytes consumed since the range start.
    /// </summary>
    public long Mc()
    {
      return i - h;
    }
    public override void Close()
    {
    }
    public long Mh()
    {
      return Q - h;
    }

    public DGm MR()
    {
      return (DGm) (System.IO.Stream) this;
    }
    public override bool CanRead => true;
    public override bool CanSeek => true;
    public override bool CanWrite => false;
    public override void Flush()
    {
    }
    public override long Length => Q - h;
    /// <summary>
    /// Position and Seek use absolute offsets in C, unlike Mc and Length, which are relative to h;
    /// neither checks the range.
    /// </summary>
    public override long Position
    {
      get
      {
        return i;
      }
      set
      {
        i = value;
      }
    }
    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
      switch (origin)
      {
        case System.IO.SeekOrigin.Begin:
          i = offset;
          break;
        case System.IO.SeekOrigin.Current:
          i = i + offset;
          break;
        case System.IO.SeekOrigin.End:
          i = Q + offset;
          break;
      }
      return i;
    }
    public override void SetLength(long value)
    {
      throw new System.NotSupportedException("no need to implement");
    }
    public override void Write(byte[] buffer, int offset, int count)
    {
      throw new System.NotSupportedException("no need to implement");
    }
  }

  /// <summary>
  /// Splits one written stream across a folder's files in order, using each record's a as its size,
  /// computing a CRC per file and passing every chunk to writer.h.
  /// </summary>
  internal sealed class DNZ : System.IO.Stream, Dbk
  {
    private DND writer = null;
    private DpC folder = null;
    private Dpp database = null;
    private CZ crc = new CZ();
    private long length = 0L;
    private int fileIndex = 0;
    private long fileWritten = 0L;
    private long totalWritten = 0L;
    private bool fileOpen = false;
    private long fileSize = 0L;
    private DGm fileStream = null;

    public DNZ(DpC folderInfo,Dpp archiveDatabase,DND fileWriter)
    {
      writer = fileWriter;
      folder = folderInfo;
      database = archiveDatabase;
    }

    public override void Write(byte[] buffer,int offset, int count)
    {
      int pos = offset;
      while (count != 0)
      {
        // Bytes arriving after the last file are dropped.
        if (!(fileIndex < folder.eiz.k()))
        {
          return;
        }
        if (fileOpen)
        {
          long remaining = fileSize - fileWritten;
          // Takes the smaller of count and the file's remaining bytes: writing 10 bytes when 4
          // remain sends 4, then moves to the next file.
          long chunk = (count < remaining)? count : remaining;
          int fileId;
          // Without a stream from writer.Ip, the data is still counted, CRC'd and passed to
          // writer.h.
          if (fileStream != null)
          {
            try
            {
              fileStream.Iq(buffer,pos,(int) chunk);
            }
            catch (System.IO.IOException e)
            {
              throw new Zy(e);
            }
          }
          crc.V(buffer,(uint) pos,(uint) chunk);
          fileId = folder.eiz.t(fileIndex);
          writer.h(fileId,buffer,pos,(int) chunk);
          pos = pos + (int) chunk;
          fileWritten = fileWritten + chunk;
          totalWritten = totalWritten + chunk;
          remaining = remaining - chunk;
          count = count - (int) chunk;
          // A finished file is reported at once, and zero-size files right after it are handled
          // before the next chunk.
          if (remaining == 0L)
          {
            CloseFile();
            SkipEmptyFiles();
          }
        }
        else
        {
          SkipEmptyFiles();
          OpenFile();
        }
      }
    }

    /// <summary>
    /// Resets the CRC and per-file count, takes the size from the record's a and gets the file's
    /// stream from writer.Ip.
    /// </summary>
    private void OpenFile()
    {
      fileWritten = 0L;
      crc.P();
      if (!(fileIndex < folder.eiz.k())) {
        return;
      }
      int fileId = folder.eiz.t(fileIndex);
      DNS file = database.i(fileId);
      fileSize = file.a;
      fileStream = writer.Ip(fileId,file.Q);
      fileOpen = true;
    }

    /// <summary>
    /// Reports the file's CRC through writer.ID and advances to the next file.
    /// </summary>
    private void CloseFile()
    {
      int fileId = folder.eiz.t(fileIndex);
      writer.ID(fileId,(int) crc.o());
      fileStream = null;
      fileIndex++;
      fileWritten = 0L;
      fileSize = 0L;
      fileOpen = false;
    }

    /// <summary>
    /// Zero-size records are opened and closed at once so each still gets its Ip and ID calls;
    /// stops at the first non-empty record.
    /// </summary>
    private void SkipEmptyFiles()
    {
      while (fileIndex < folder.eiz.k())
      {
        int fileId = folder.eiz.t(fileIndex);
        DNS file = database.i(fileId);
        if (file.a != 0L) {
          break;
        }
        OpenFile();
        CloseFile();
      }
    }

    /// <summary>
    /// Resets per-file progress so writing restarts at the first file; totalWritten is kept.
    /// </summary>
    public override void Close()
    {
      try
      {
        base.Close();
      }
      catch (System.IO.IOException e)
      {
        throw new Zy(e);
      }
      fileStream = null;
      fileIndex = 0;
      fileWritten = 0L;
      fileSize = 0L;
      fileOpen = false;
    }
    public long Mh()
    {
      return length;
    }
    public void MD(long value)
    {
      length = value;
    }
    public DGm MN()
    {
      return (DGm) (System.IO.Stream) this;
    }
    public int MK()
    {
      return 0;
    }
    public long Mc()
    {
      return totalWritten;
    }
    public override void Flush()
    {
    }
    public override bool CanRead => false;
    public override bool CanSeek => false;
    public override bool CanWrite => true;
    public override long Length => Mh();
    public override long Position {
      get { return Mc(); }
      set { }
    }
    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
      throw new System.NotSupportedException("no need to implement");
    }

    public override void SetLength(long value)
    {
      throw new System.NotSupportedException("no need to implement");
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      throw new System.NotSupportedException("no need to implement");
    }
  }

  /// <summary>
  /// Joins the streams of a folder's files into one read stream, CRCing each file and writing its
  /// CRC and actual size back into its DNS record when the file ends.
  /// </summary>
  internal sealed class DbV : System.IO.Stream, DbO, Dbp
  {
    private DpC folder = null;
    private Dpp database = null;
    private DNO callback = null;
    private long totalRead = 0L;
    private long length = 0L;
    private DGm fileStream = null;
    private bool fileOpen = false;
    private int fileIndex = 0;
    private CZ crc = new CZ();
    private long fileRead = 0L;
    private long fileSize = 0L;
    public DbV(DpC folderInfo,Dpp archiveDatabase,DNO handler)
    {
      callback = handler;
      folder = folderInfo;
      database = archiveDatabase;
    }
    /// <summary>
    /// Returns bytes from at most one file per call, so it can return fewer than count while input
    /// remains; it returns 0 only after the last file.
    /// </summary>
    public override int Read(byte[] buffer,int offset, int count)
    {
      int result = 0;
      while (count > 0)
      {
        if (!(fileIndex < folder.eiz.k()))
        {
          break;
        }
        if (fileOpen)
        {
          if (fileStream != null)
          {
            int read = 0;
            // Caps the read at the file's remaining declared size, e.g. 3 bytes left and count 100
            // reads at most 3.
            long wanted = fileSize - fileRead;
            if (wanted > count)
            {
              wanted = count;
            }
            try
            {
              read = fileStream.Iv(buffer,offset,(int) wanted);
              if (read > 0)
              {
                crc.V(buffer,(uint) offset,(uint) read);
                fileRead = fileRead + read;
                totalRead = totalRead + read;
              }
            }
            catch (System.IO.IOException e)
            {
              throw new Zy(e);
            }
            // The file is closed when its stream ends or its declared size is reached, whichever
            // comes first.
            if (read <= 0 || !(fileRead < fileSize))
            {
              CloseFile();
            }
            // An empty read moves on to the next file instead of returning 0 to the caller.
            if (!(read > 0))
            {
              continue;
            }
            result = read;
            callback.Ip(buffer,offset,result);
          }
          break;
        }
        OpenNextFile();
      }
      return result;
    }

    /// <summary>
    /// Writes results back: l gets the CRC, h is set and a becomes the bytes actually read, so a
    /// stream shorter than declared shrinks a. fileIndex advances even when no file was open.
    /// </summary>
    private void CloseFile()
    {
      length = length + fileRead;
      if (fileStream != null)
      {
        try
        {
          fileOpen = false;
          fileStream.Yb();
          fileStream = null;
          if (fileIndex >= 0 && fileIndex < folder.eiz.k())
          {
            DNS file = database.i(folder.eiz.t(fileIndex));
            file.l = (int) crc.o();
            file.h = true;
            file.a = fileRead;
          }
        }
        catch (System.IO.IOException e)
        {
          throw new Zy(e);
        }
      }
      fileIndex++;
      fileSize = 0L;
      fileRead = 0L;
    }
    public long Mc()
    {
      return totalRead;
    }
    public long Mh()
    {
      return length;
    }
    public DGm MR()
    {
      return (DGm) (System.IO.Stream) this;
    }
    public override void Close()
    {
      CloseFile();
    }
    /// <summary>
    /// Takes the stream from the record's ekq, or else from callback.Mb(file.k); records yielding
    /// no stream are passed over.
    /// </summary>
    private void OpenNextFile()
    {
      crc.P();
      fileRead = 0L;
      fileSize = 0L;
      for (;fileIndex < folder.eiz.k();fileIndex++)
      {
        DNS file = database.i(folder.eiz.t(fileIndex));
        if (file.ekq != null) {
          fileStream = file.ekq;
        } else {
          fileStream = callback.Mb(file.k);
        }
        if (fileStream != null)
        {
          fileOpen = true;
          fileSize = file.a;
          break;
        }
      }
    }
    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override void Flush()
    {
    }
    public override long Length => Mh();
    public override long Position {
      get { return Mc(); }
      set { }
    }
    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
      throw new System.NotSupportedException("no need to implement");
    }
    public override void SetLength(long value)
    {
      throw new System.NotSupportedException("no need to implement");
    }
    public override void Write(byte[] buffer, int offset, int count)
    {
      throw new System.NotSupportedException("no need to implement");
    }
    /// <summary>
    /// Returns a of the record at index, throwing Zy outside [0, k()).
    /// </summary>
    public long MU(int index)
    {
      if (index < 0 || !(index < database.k()))
      {
        throw new Zy("Index out of range");
      }
      return database.i(index).a;
    }
  }

  /// <summary>
  /// Buffers writes in 4096-byte blocks to either a DGm or a DGS; each flush also updates a CRC and
  /// passes the same bytes to the callback.
  /// </summary>
  internal sealed class DbD : System.IO.Stream, Dbk
  {
    private bool toStream = false;
    private DGS sink = null;
    private DGm stream = null;
    private long length = 0L;
    private long position = 0L;
    private CZ crc = new CZ();
    private DNO callback = null;
    private byte[] buffer = new byte[4096];
    private int buffered = 0;

    public DbD(DGS output, DNO handler)
    {
      sink = output;
      toStream = false;
      callback = handler;
    }

    public DbD(DGm output, DNO handler)
    {
      stream = output;
      toStream = true;
      callback = handler;
    }
    public long Mh()
    {
      return length;
    }
    public void MD(long value)
    {
      length = value;
    }
    public DGm MN()
    {
      return (DGm) (System.IO.Stream) this;
    }
    /// <summary>
    /// The CRC covers only flushed bytes; buffered bytes count after Flush or Close.
    /// </summary>
    public int MK()
    {
      return (int) crc.o();
    }

    /// <summary>
    /// Counts bytes when accepted, before they are flushed.
    /// </summary>
    public long Mc()
    {
      return position;
    }
    /// <summary>
    /// Flushes first only when the buffer is full, so it may stay full after this returns.
    /// </summary>
    public void ME(int value)
    {
      position = position + 1;
      if (!(buffered < 4096))
      {
        Flush();
      }
      buffer[buffered] = (byte) (value & 255);
      buffered++;
    }

    public override void Write(byte[] data, int offset, int size)
    {
      position = position + size;
      int pos = offset;
      // Copies in pieces no larger than the free space: 1000 buffered plus 5000 written fills
      // 3096, flushes, then leaves 1904 buffered.
      while (size > 0)
      {
        if (!(buffered < 4096))
        {
          Flush();
        }
        int free = 4096 - buffered;
        int chunk = (free < size)? free : size;
        for (int index = 0; index < chunk; index++)
        {
          buffer[buffered + index] = data[pos + index];
        }
        pos = pos + chunk;
        buffered = buffered + chunk; 
        size = size - chunk;
      }
    }

    public override void WriteByte(byte value)
    {
      ME(value);
    }

    public override void Close()
    {
      Flush();
    }

    /// <summary>
    /// With toStream and a null stream the bytes go nowhere but are still CRC'd and passed to the
    /// callback; buffered is reset either way.
    /// </summary>
    public override void Flush()
    {
      try
      {
        if (toStream)
        {
          if (stream != null)
          {
            stream.Iq(buffer,0,buffered);
          }
        }
        else
        {
          sink.o(buffer,0,buffered);
        }
        crc.V(buffer,0u,(uint) buffered);
        if (callback != null)
        {
          callback.IS(buffer,0,buffered);
        }
        buffered = 0;
      }
      catch (System.IO.IOException e)
      {
        throw new Zy(e);
      }
    }
    public override bool CanRead => false;
    public override bool CanSeek => false;
    public override bool CanWrite => true;
    public override long Length => Mh();
    public override long Position {
      get { return Mc(); }
      set { }
    }
    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
      throw new System.NotSupportedException("no need to implement");
    }

    public override void SetLength(long value)
    {
      throw new System.NotSupportedException("no need to implement");
    }

    public override int Read(byte[] data, int offset, int size)
    {
      throw new System.NotSupportedException("no need to implement");
    }
  }

  /// <summary>
  /// Renders a DVk element tree as an XML string through an XmlTextWriter over a StringWriter.
  /// </summary>
  internal sealed class DbN
  {
    private static System.Xml.XmlWriter CreateWriter(System.IO.TextWriter output)
    {
      return new System.Xml.XmlTextWriter(output);
    }
    /// <summary>
    /// The flush in finally pushes partial output into the StringWriter even if WriteElement
    /// throws; the exception still propagates.
    /// </summary>
    public static string Mw(DVk element)
    {
      System.IO.TextWriter output = new System.IO.StringWriter();
      System.Xml.XmlWriter writer = CreateWriter(output);
      try
      {
        WriteElement(element,writer);
      }
      finally
      {
        writer.Flush();
      }
      return output.ToString();
    }
    /// <summary>
    /// Passes t() as prefix, k() as local name and L() as namespace, writes attributes, recurses
    /// into children from J() via n(), then writes e() as text after all children.
    /// </summary>
    private static void WriteElement(DVk element, System.Xml.XmlWriter writer)
    {
      writer.WriteStartElement(element.t(),element.k(),element.L());
      DVk child;
      for (int index = 0; index < element.a.Count; index++)
      {
        DVO attribute = (DVO) element.a[index];
        writer.WriteAttributeString(attribute.i,attribute.V);
      }
      child = element.J();
      for (;child != null;child = child.n())
      {
        WriteElement(child,writer);
      }
      writer.WriteString(element.e());
      writer.WriteEndElement();
    }
  }

  /// <summary>
  /// Keeps three 32-bit words that L advances with each byte; H derives a byte from key2 alone. The
  /// parameterless constructor leaves all three zero until r is called.
  /// </summary>
  internal sealed class Dbb
  {
    private uint key0 = 0u;
    private uint key1 = 0u;
    private uint key2 = 0u;
    public Dbb() {}
    public Dbb(byte[] password)
    {
      r(password);
    }
    /// <summary>
    /// Loads fixed start values, then feeds the password through L; calling it again restarts from
    /// those values.
    /// </summary>
    public void r(byte[] password)
    {
    	key0 = 305419896u;
    	key1 = 591751049u;
    	key2 = 878082192u;
      t(password);
    }
    /// <summary>
    /// temp is the low 16 bits of key2 with bit 1 set, and the result is bits 8-15 of
    /// temp*(temp^1); low bits 0 give temp 2, product 6 and result 0.
    /// </summary>
    public byte H()
    {
      uint temp = (uint) ((key2 & 65535u) | 2u);
      return (byte) ((temp * (temp ^ 1u)) >> 8);
    }
    /// <summary>
    /// Each step uses the value just updated: key0 takes the byte through ZS.t, key1 adds key0's
    /// low byte then steps as key1*134775813+1, wrapping mod 2^32 when unchecked, and key2 takes
    /// key1's top byte through ZS.t.
    /// </summary>
    public void L(byte value)
    {
      key0 = ZS.t(key0, value);
      key1 = key1 + (key0 & 255u);
      key1 = (key1 * 134775813u) + 1u;
      key2 = ZS.t(key2, (byte) (key1 >> 24));
    }
    /// <summary>
    /// Applies L to each byte in order.
    /// </summary>
    public void t(byte[] data)
    {
      for (int index = 0; index < data.Length; index++)
      {
        L(data[index]);
      }
    }
  }
}
