/*
 * Reads a ZIP archive from a file, a byte array or a stream through the reader t and builds the
 * entry table B from its central directory, including Zip64 records. It validates each entry's
 * local header before handing out a decrypting and decompressing stream for that entry. It can
 * also rewrite the archive into a temporary file to drop or replace entries, then move that file
 * over the original and parse it again. The entry table, the Zip64 flag m and the central
 * directory offset k are shared by parsing, rewriting and reading, so VF or Vl must run before any
 * other call. The VX, Vo and VN methods let the underlying file be released and reopened, and they
 * re-parse it only when its timestamp has changed.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace pellelor
{
  /// <summary>
  /// Holds one open archive and tracks its position state in t, so the methods below depend on
  /// seeks made by earlier calls.
  /// </summary>
  internal class rVA
  {
    /// <summary>
    /// Random-access reader over the archive bytes; all the Vp/VV/VQ/Vm reads advance its position.
    /// </summary>
    internal pellelor.rVo t;
    
    
    /// <summary>
    /// Entries in central directory order; it is null after wy or while a changed file is being
    /// re-parsed, and n(int) refuses to run in that state.
    /// </summary>
    internal pellelor.rVe[] B;

    /// <summary>
    /// Archive-level comment read from the end record, left empty when the comment length is zero.
    /// </summary>
    internal string T = "";
    /// <summary>
    /// Path of the archive file, empty for byte-array and stream sources; rewrite and reopen use it
    /// to find the file on disk.
    /// </summary>
    internal string Q = "";
    /// <summary>
    /// Set when Zip64 structures are present or needed; once true it makes the parser apply Zip64
    /// extra fields and makes the rewriters emit Zip64 trailer records.
    /// </summary>
    protected internal bool m = false;
    /// <summary>
    /// When true, the parser skips the disk-count and version-needed checks in the Zip64 locator
    /// and record.
    /// </summary>
    private bool lenient = false;
    /// <summary>
    /// Shared helper passed to every AES decrypting stream; it is created lazily by the first AES
    /// entry found.
    /// </summary>
    internal pellelor.rtr mlg = null;
    internal long k = 0;																// Central directory offset
    /// <summary>
    /// Character encoding name for names and comments without the UTF-8 flag; an empty string
    /// selects the rQF default conversions.
    /// </summary>
    internal string b = "";
    
    /// <summary>
    /// Receives error reports from yZ and can tell it to ignore them.
    /// </summary>
    private pellelor.rpy owner;
    private bool option = false;
    /// <summary>
    /// Password bytes; an empty array means no password, and opening an encrypted entry then fails
    /// with code 105.
    /// </summary>
    protected internal byte[] mli = new byte[0];
    /// <summary>
    /// Entry count from the end record, or -1 until the central directory has been read.
    /// </summary>
    public int mlj = -1;
    
    
    /// <summary>
    /// 2000-byte buffer reused by CopyBytes, allocated on first use.
    /// </summary>
    private byte[] copyBuffer;
    /// <summary>
    /// File timestamp recorded by VX and compared by Vo, Vc and VN to detect outside changes.
    /// </summary>
    private long closedTimestamp = 0;
    private bool closed = false;
    /// <summary>
    /// Working copy of an extra-field block; FindExtraField replaces it with the block minus the
    /// removed record.
    /// </summary>
    internal byte[] F = null;
    
    
    public virtual void R(byte[] password)
    {
      mli = password;
    }
    
    
    public rVA(pellelor.rpy owner)
    {
      this.owner = owner;
    }
    
    
    /// <summary>
    /// Opens the file at fileName. A file longer than 4294967295 bytes cannot be addressed by
    /// 32-bit ZIP offsets, so m is set before any parsing.
    /// </summary>
    public rVA(string fileName, string encoding, pellelor.rpy owner, bool lenient) : 
            this(owner)
    {
      this.lenient = lenient;
      b = encoding;
      Q = fileName;
      pellelor.rmt file = new pellelor.rmt(fileName);
      if (file.D() > 4294967295L)
      {
        this.m = true;
      }
      this.t = new pellelor.rVo(file, "r");
    }
    
    
    /// <summary>
    /// Wraps an in-memory archive; Q stays empty, so the delete, update and reopen paths treat it
    /// as not file-backed.
    /// </summary>
    public rVA(byte[] data, string encoding, pellelor.rpy owner, bool lenient) : 
            this(owner)
    {
      this.lenient = lenient;
      b = encoding;
      Q = "";
      t = new pellelor.rVo(data);
    }
    
    
    public rVA(pellelor.rmU stream, string encoding, pellelor.rpy owner, bool lenient) : 
            this(owner)
    {
      this.lenient = lenient;
      b = encoding;
      Q = "";
      t = new pellelor.rVo(stream);
    }
    
    
    public void E(bool value)
    {
      this.option = value;
    }
    
    
    /// <summary>
    /// Assembles length bytes starting at offset, last byte first, so the bytes 0x34 0x12 with
    /// length 2 give 0x1234. It throws if the span would run past the array.
    /// </summary>
    private static long ParseLittleEndian(byte[] data, int offset, int length)
    {
      long result;
      if ((offset > (data.Length - length)))
      {
        throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
      }
      result = 0;
      for (int index = (length - 1); (index >= 0); index--)
      {
        result = ((result << 8) 
          | (data[(offset + index)] & 255));
      }
      return result;
    }
    
    
    public static int J(byte[] data, int offset)
    {
      return ((int)(rVA.ParseLittleEndian(data, offset, 2)));
    }
    
    
    public static long M(byte[] data, int offset)
    {
      return rVA.ParseLittleEndian(data, offset, 8);
    }
    
    
    /// <summary>
    /// Reads one byte and masks it to 0..255 so that a signed value cannot spread sign bits into
    /// the wider reads.
    /// </summary>
    internal int Vp()
    {
      return (t.s() & 255);
    }
    
    
    /// <summary>
    /// C# evaluates operands left to right, so the first byte read becomes the low byte, which
    /// gives a little-endian 16-bit read.
    /// </summary>
    internal int VV()
    {
      return (this.Vp() 
        | (this.Vp() << 8));
    }
    
    
    internal int VQ()
    {
      return (this.VV() 
        | (this.VV() << 16));
    }
    
    
    /// <summary>
    /// Reads two 32-bit halves, low half first; each is masked to unsigned before the shift so that
    /// a negative low half cannot set the high bits.
    /// </summary>
    internal long Vm()
    {
      return ((this.VQ() & 4294967295L) 
        | ((this.VQ() & 4294967295L) << 32));
    }
    
    
    /// <summary>
    /// Reads length bytes synchronously and decodes them as UTF-8 when the entry flag asks for it,
    /// otherwise with encoding b or the default.
    /// </summary>
    internal string E(int length, bool utf8)
    {
      byte[] buffer;
      buffer = new byte[length];
      t.J(buffer, 0, buffer.Length);
      if (utf8)
      {
        return pellelor.rQF.le(buffer);
      }
      return (this.b.Equals("") 
        ? pellelor.rQF.ls(buffer) 
        : pellelor.rQF.Fg(buffer, b));
    }
    
    
    /// <summary>
    /// Async twin of E(int, bool); it decodes the bytes the same way but awaits the read.
    /// </summary>
    internal async Task<string> h(int length, bool utf8)
    {
      byte[] buffer = new byte[length];
      await t.M(buffer, 0, buffer.Length);
      if (utf8)
      {
        return pellelor.rQF.le(buffer);
      }
      return (this.b.Equals("") 
        ? pellelor.rQF.ls(buffer) 
        : pellelor.rQF.Fg(buffer, this.b));
    }
   
    
    /// <summary>
    /// Finds the Zip64 end locator, which sits 20 bytes before the end record: the start value is
    /// one above that spot and is decremented before the first probe. The search goes backward, but
    /// no further than 65557 bytes from the file end, which is the 22-byte end record plus the
    /// largest comment. The code then follows the locator to the Zip64 end record, checks it, and
    /// loads mlj and k from its 64-bit fields.
    /// </summary>
    internal void h(long endRecordStart)
    {
      long locatorPosition;
      locatorPosition = (endRecordStart - 20 + 1);
      while (true)
      {
        locatorPosition--;
        if (((locatorPosition < 0)
          || ((t.f() - locatorPosition) > 65557)))
        {
          throw new pellelor.rQX(101, "The central directory was not found.");
        }
        this.t.mQ(locatorPosition);
        if ((this.VQ() == 117853008))
        {
          break;
        }
      }
      // The locator's first field is the disk holding the Zip64 end record; it must be disk 0.
      if ((this.VQ() != 0))
      {
        throw new pellelor.rQX(101, "Archives spanning multiple disks are not supported.");
      }
      long zip64EndRecord = this.Vm();
      if (((this.lenient != true) 
        && (this.VQ() != 1)))
      {
        throw new pellelor.rQX(101, "Archives spanning multiple disks are not supported.");
      }
      // Jumps to the Zip64 end record at the 64-bit offset just read from the locator.
      t.mQ(zip64EndRecord);
     
      int signature = this.VQ();
     
      if (signature != 101075792)
      {
        throw new pellelor.rQX(101, "The Zip64 central directory was not found.");
      }
      this.Vm();													// size of record
      this.VV();													// version made by
      int versionNeeded = this.VV();								// version needed to extract
     
      if ((this.lenient != true)
        && (versionNeeded > 45)) 
      {
        throw new pellelor.rQX(101, "The archive was created using an unsupported version of Zip.");
      }
      // Reads this disk's number and the central directory's start disk together as one 8-byte
      // value, so both must be zero.
      long diskNumbers = this.Vm();
      if ((diskNumbers != 0))
      {
        throw new pellelor.rQX(101, "Archives spanning multiple disks are not supported.");
      }
      this.Vm();													// entries on this disk
      long totalEntries = this.Vm();								// total number of entries
      // Each central header takes at least 46 bytes, so an entry count larger than the file length
      // divided by 46 cannot be real and is rejected.
      if (((totalEntries < 0) 
        || (totalEntries > (t.f() / 46))))
      {
        throw new pellelor.rQX(101, "Invalid number of entries in the Zip64 central directory.");
      }
      mlj = ((int)(totalEntries));
      this.Vm();													// size of central directory
      k = this.Vm();
    }
    
    
    /// <summary>
    /// Removes the Zip64 extended-information record (header id 1) from F and returns its payload,
    /// or an empty array if the record is absent.
    /// </summary>
    private byte[] TakeZip64Extra()
    {
      return this.FindExtraField(this.F, 1, true);
    }
    
    
    /// <summary>
    /// Walks the extra-field records, each a 2-byte id and a 2-byte size followed by size bytes,
    /// and returns the payload of the first record with headerId. When remove is true, F becomes
    /// extra without that record: for a 24-byte block holding a 16-byte record at position 0, F
    /// ends up as the remaining 4 bytes. A block that ends cleanly without a match gives an empty
    /// array, and a truncated header or payload throws.
    /// </summary>
    private byte[] FindExtraField(byte[] extra, int headerId, bool remove)
    {
      int position;
      
      if ((extra.Length == 0))
      {
        return (new byte[0]);
      }
      if ((extra.Length < 4))
      {
        throw new pellelor.rQX(101, "Invalid format for extra data.");
      }
      
      for (position = 0; ; )
      {
        if ((position == extra.Length))
        {
          return (new byte[0]);
        }
        if ((extra.Length < (position + 4)))
        {
          throw new pellelor.rQX(101, "Invalid format for extra data.");
        }
        int id;
        int size;
        id = rVA.J(extra, position);
        size = rVA.J(extra, (position + 2));
        if ((id != headerId))
        {
          position = (position + 4 + size);
          continue;
        }
        byte[] field;
        
        field = new byte[size];
        
        if (((position + 4 + size) > extra.Length))
        {
          throw new pellelor.rQX(101, "Unexpected end to extra data.");
        }
        
        System.Array.Copy(extra, (position + 4), field, 0, field.Length);
        if ((remove != true))
        {
          return field;
        }
        
        // Rebuilds F from the bytes before the record and the bytes after it, leaving out the
        // 4-byte header and the payload.
        this.F = new byte[(extra.Length - (field.Length + 4))];
        
        System.Array.Copy(extra, 0, this.F, 0, position);
        
        System.Array.Copy(extra, (position + 4 + field.Length), this.F, position, (this.F.Length - position));
        
        return field;
      }
    }
    
    
    /// <summary>
    /// Strips the Zip64 record from the entry's extra data and stores what remains back on the
    /// entry, so that later rewrites do not duplicate it. It then fills in each size or offset that
    /// the central header marked as 0xFFFFFFFF. The Zip64 payload holds only the marked fields, in
    /// a fixed order: uncompressed size, compressed size, then local header offset, and position
    /// advances 8 bytes per field consumed.
    /// </summary>
    private void ApplyZip64Extra(pellelor.rVe entry)
    {
      byte[] extra;
      
      extra = entry.wv();
      
      this.F = extra;
      
      byte[] zip64;
      
      zip64 = this.TakeZip64Extra();
      
      extra = this.F;
      
      entry.Wy(extra);
      
      if ((zip64.Length != 0))
      {
        entry.W(true);
      }
      
      int position;
      
      position = 0;
      
      if ((entry.v() == 4294967295L))
      {
        entry.E(rVA.M(zip64, position));
        position = (position + 8);
      }
      
      if ((entry.x() == 4294967295L))
      {
        entry.u(rVA.M(zip64, position));
        position = (position + 8);
      }
      
      if ((entry.wx() == 4294967295L))
      {
        entry.Wg(rVA.M(zip64, position));
        position = (position + 8);
      }
    }
    
    
    /// <summary>
    /// In a local header, the Zip64 record must hold exactly the uncompressed size followed by the
    /// compressed size (16 bytes). A temporary entry carries the two values back to
    /// CheckLocalHeader, and any other payload length throws. As a side effect, F is overwritten.
    /// </summary>
    private pellelor.rVe ParseLocalZip64Extra(byte[] extra)
    {
      pellelor.rVe result;
      
      result = new pellelor.rVe("dummy");
      
      this.F = extra;
      byte[] zip64;
      
      zip64 = this.TakeZip64Extra();
      
      int position;
      
      position = 0;
      
      result.E(rVA.M(zip64, position));
      
      position = (position + 8);
      result.u(rVA.M(zip64, position));
      
      position = (position + 8);
      
      if ((position != zip64.Length))
      {
        throw new pellelor.rQX(101, ("Invalid Zip64 Local Extra Data Header. [" 
          + position + "]"));
      }
      
      return result;
    }
    
    
    /// <summary>
    /// Steps backward one byte at a time from position looking for a central file header signature.
    /// It returns the first offset found, or -1 if none exists down to offset 0.
    /// </summary>
    internal long D(long position)
    {
      while ((position >= 0))
      {
        t.mQ(position);
        if ((this.VQ() == 33639248))
        {
          return position;
        }
        position--;
      }
      return -1;
    }
    
    
    /// <summary>
    /// Scans forward from offset 0 for local file header signatures and returns the offset of the
    /// one at zero-based entryIndex, or -1. Only bytes before the reader's current position are
    /// searched. After a hit, the scan resumes past the signature.
    /// </summary>
    internal long a(int entryIndex)
    {
      long limit;
      
      limit = t.n();
      int found;
      
      found = -1;
      for (long position = 0; (position < (limit - 4)); position++)
      {
        t.mQ(position);
        if ((this.VQ() == 67324752))
        {
          found++;
          if ((found == entryIndex))
          {
            return position;
          }
          position = (position + 4);
        }
      }
      return -1;
    }
    
    
    /// <summary>
    /// Synchronous parse of the central directory. The end record is found by scanning back from
    /// the last possible spot (file length minus 22), and Zip64 values replace the 16- and 32-bit
    /// fields when those are saturated. One header is then read per entry into B.
    /// </summary>
    internal void VF()
    {
      long searchPosition;
      
      searchPosition = (t.f() - 22);
      do
      {
        if (((searchPosition < 0)
          || ((t.f() - searchPosition) > 65557)))
        {
          throw new pellelor.rQX(101, "The central directory was not found.");
        }
        // searchPosition is post-decremented, so after the loop it points one byte before the end
        // record; D uses it later as a fallback start.
        t.mQ(searchPosition--);
      } while ((this.VQ() != 101010256));
     
      long endRecordStart;
      endRecordStart = (t.n() - 4);
      if ((this.VV() != 0)) 
      {
        throw new pellelor.rQX(101, "Archives spanning multiple disks are not supported.");
      }
      
      t.mQ((endRecordStart + 10));
      
      mlj = this.VV();							// number of entries in the central directory
      
      t.mQ((endRecordStart + 16));
      
      k = (this.VQ() & 4294967295L);				// offset of the first central directory header
      
      // A saturated offset or entry count means the real values live in the Zip64 end record,
      // which h then reads over k and mlj.
      if (((this.k == 4294967295L) 
        || (mlj == 65535)))
      {
        m = true;
        h(endRecordStart);
      }
      
      t.mQ((endRecordStart + 20));
      
      int commentLength;
      
      commentLength = this.VV();					// zip file comment length
     
      if ((commentLength > 0)) 
      {
        T = E(commentLength, false);
      }
     
      t.mQ(k);
      B = new pellelor.rVe[mlj];
     
      bool rescanned;
      
      rescanned = false;
      int index;
      
      index = 0;
      while ((index < mlj))
      {
        long headerStart;
        
        headerStart = t.n();
        // If the recorded offset does not land on a central header, the code scans backward once
        // from the end record for a header signature and restarts the loop from there. This covers
        // archives whose offsets are shifted by leading data, and a second mismatch is fatal.
        if ((this.VQ() != 33639248))
        {
          if ((rescanned != true))
          {
            rescanned = true;
            long found;
            
            found = D(searchPosition);
            if ((found >= 0))
            {
              k = found;
              t.mQ(k);
              continue;
            }
          }
          throw new pellelor.rQX(101, "Wrong central directory signature.");
        }
        
        // Skips version-made-by at offset 4 and reads version-needed at offset 6; the fields after
        // flags are read sequentially.
        t.mQ((headerStart + 6));
        
        int versionNeeded;

        versionNeeded = this.VV();
        t.mQ((headerStart + 8));

        int flags = this.VV();
          
        bool encrypted;					// Compressed data is encrypted
           
        encrypted = ((flags & 1) == 1); 
          
        bool utf8;						// UTF-8 encoding is used
            
        utf8 = ((flags & 2048) == 2048);
               
        int method;
            
        method = this.VV();								// Compression method
        
        int dosTime;
        
        dosTime = this.VQ();
        
        int crc;
        crc = this.VQ();
 
        long compressedSize;
        compressedSize = (this.VQ() & 4294967295L);
        
        long uncompressedSize;
        uncompressedSize = (this.VQ() & 4294967295L);
        
        int nameLength;
        nameLength = this.VV();
        
        int extraLength;
        extraLength = this.VV();
         
        int fileCommentLength;
        fileCommentLength = this.VV();
        // Skips the disk-start and internal-attribute fields, so the 4-byte value read next is the
        // external attributes at offset 38.
        this.VV();
        this.VV();
        int attributes;
 
        attributes = this.VQ();
        
        t.mQ((headerStart + 42));
 
        long localHeaderOffset;
        localHeaderOffset = (this.VQ() & 4294967295L);
        
        // Any field left at 0xFFFFFFFF means the entry depends on a Zip64 extra record, so m turns
        // on and ApplyZip64Extra runs for this and later entries.
        if (((localHeaderOffset == 4294967295L) 
          || (compressedSize == 4294967295L) 
          || (uncompressedSize == 4294967295L)))
        {
          m = true;
        }

        // An offset of 0 is only plausible for the first entry of an unshifted archive. Otherwise
        // the local header is located by counting signatures with a, and the reader position is
        // restored afterwards so the name is read from the right spot.
        if (((localHeaderOffset == 0) 
          && ((rescanned == true) 
          || (index > 0))))
        {
          long savedPosition;
          
          savedPosition = t.n();
          
          long localHeader;
          
          localHeader = a(index);
          if ((localHeader >= 0))
          {
            localHeaderOffset = localHeader;
          }
          
          t.mQ(savedPosition);
        }
 
        string name;
        
        name = E(nameLength, utf8);
 
        pellelor.rVe entry;
        
        entry = new pellelor.rVe(name);
        
        // Method 99 is recorded by calling h(true) instead of storing it as the method.
        if ((method != 99)) 
        {
          entry.q(method);
        }
        else
        {
          entry.h(true);
        }
        entry.L((crc & 4294967295L));
        entry.E(uncompressedSize);
        entry.u(compressedSize);
        entry.WE(dosTime);
        entry.M(encrypted);
        entry.WX(flags);
        entry.Wj(versionNeeded);
        entry.WS(attributes);
        entry.Wr(index);
        entry.Wg(localHeaderOffset);
 
        if ((extraLength > 0))
        {
          byte[] extra;
          
          extra = new byte[extraLength];
          t.J(extra, 0, extraLength);
          entry.Wy(extra);
          
          if (m)
          {
            ApplyZip64Extra(entry);
          }
          
          bool strongEncryption;

          // Flag bit 6 marks strong encryption; its header travels in extra record 23, which is
          // stored when present and non-empty.
          strongEncryption = ((flags & 64) != 0);
          
          if ((strongEncryption != false))
          {
            byte[] encryptionHeader;
            
            encryptionHeader = this.FindExtraField(extra, 23, false);
            if (((encryptionHeader != null) 
              && (encryptionHeader.Length != 0)))
            {
              entry.WL(encryptionHeader);
            }
          }
 
          // For entries reporting T(), the record with id 39169 is handed to the entry and the
          // shared helper mlg is created if needed.
          if ((entry.T() == true)) 
          {
            byte[] aesHeader;
            aesHeader = this.FindExtraField(extra, 39169, false);
            entry.Wi(aesHeader);
            if ((mlg == null)) 
            {
              mlg = new pellelor.rtr();
            }
          }
        }
        
        if ((fileCommentLength > 0)) 
        {
          entry.Wv(E(fileCommentLength, utf8));
        }
 
        this.B[index] = entry;
        index++;
      }
    }
    
    
    /// <summary>
    /// Async version of VF with the same steps and checks; only the string and extra-field reads
    /// are awaited. The D, a and Zip64 locator calls stay synchronous.
    /// </summary>
    internal async Task Vl()
    {
      long searchPosition;
      
      searchPosition = (t.f() - 22);
      do
      {
        if (((searchPosition < 0) 
          || ((t.f() - searchPosition) > 65557)))
        {
          throw new pellelor.rQX(101, "The central directory was not found.");
        }
        t.mQ(searchPosition--);
      } while ((this.VQ() != 101010256));
     
      long endRecordStart;
      endRecordStart = (t.n() - 4);
      if ((this.VV() != 0)) 
      {
        throw new pellelor.rQX(101, "Archives spanning multiple disks are not supported.");
      }
      t.mQ((endRecordStart + 10)); 
      mlj = this.VV();							// number of entries in the central directory
      t.mQ((endRecordStart + 16));
      k = (this.VQ() & 4294967295L);				// offset of the first central directory header
      
      if (((this.k == 4294967295L) 
        || (mlj == 65535)))
      {
        m = true;
        h(endRecordStart);
      }
      
      t.mQ((endRecordStart + 20));
      int commentLength;
      commentLength = this.VV();					// zip file comment length
     
      if ((commentLength > 0)) 
      {
        T = await h(commentLength, false);
      }
     
      t.mQ(k);
      B = new pellelor.rVe[mlj];					// entries of the central directory
      
      bool rescanned;
      
      rescanned = false;
      int index;
      
      index = 0;
      while ((index < mlj))
      {
        long headerStart;
        
        headerStart = t.n();
        if ((this.VQ() != 33639248))
        {
          if ((rescanned != true))
          {
            rescanned = true;
            long found;
            
            found = D(searchPosition);
            if ((found >= 0))
            {
              k = found;
              t.mQ(k);
              continue;
            }
          }
          throw new pellelor.rQX(101, "Wrong central directory signature.");
        }
        
        t.mQ((headerStart + 6));
 
        int versionNeeded = this.VV();
        
        t.mQ((headerStart + 8));
        
        int flags = this.VV();
        
        bool encrypted;
        
        encrypted = ((flags & 1) == 1); 			// Compressed data is encrypted
        bool utf8;
        
        utf8 = ((flags & 2048) == 2048); 			// UTF-8 encoding is used
        
        int method = this.VV();					// Compression method
        
        int dosTime = this.VQ();
        
        int crc = this.VQ();
 
        long compressedSize = (this.VQ() & 4294967295L);
        
        long uncompressedSize = (this.VQ() & 4294967295L);
        
        int nameLength = this.VV();
        
        int extraLength = this.VV();
        
        int fileCommentLength = this.VV();
        
        this.VV();
        
        this.VV();
        
        int attributes = this.VQ();
        t.mQ((headerStart + 42));
 
        long localHeaderOffset = (this.VQ() & 4294967295L);
        
        if (((localHeaderOffset == 4294967295L) 
          || (compressedSize == 4294967295L) 
          || (uncompressedSize == 4294967295L)))
        {
          m = true;
        }
        if (((localHeaderOffset == 0) 
          && ((rescanned == true) 
          || (index > 0))))
        {
          long savedPosition;
          savedPosition = t.n();
          long localHeader;
          localHeader = a(index);
          if ((localHeader >= 0L))
          {
            localHeaderOffset = localHeader;
          }
          t.mQ(savedPosition);
        }
        
        string name = await h(nameLength, utf8);
        
        pellelor.rVe entry = new pellelor.rVe(name);
        
        if ((method != 99))
        {
          entry.q(method);
        }
        else
        {
          entry.h(true);
        }

        entry.L((crc & 4294967295L));
        entry.E(uncompressedSize);
        entry.u(compressedSize);
        entry.WE(dosTime);
        entry.M(encrypted);
        entry.WX(flags);
        entry.Wj(versionNeeded);
        entry.WS(attributes);
        entry.Wr(index);
        entry.Wg(localHeaderOffset);
        
        if ((extraLength > 0))
        {
          byte[] extra = new byte[extraLength];
          
          await t.M(extra, 0, extraLength);
          
          entry.Wy(extra);
        
          if ((this.m == true)) 
          {
            this.ApplyZip64Extra(entry);
          }
          bool strongEncryption = ((flags & 64) != 0);
          
          if ((strongEncryption != false)) 
          {
            byte[] encryptionHeader = this.FindExtraField(extra, 23, false);
            if (((encryptionHeader != null) 
              && (encryptionHeader.Length != 0)))
            {
              entry.WL(encryptionHeader);
            }
          }
          if ((entry.T() == true)) 
          {
            byte[] aesHeader = this.FindExtraField(extra, 39169, false);
            entry.Wi(aesHeader);
            if ((mlg == null)) 
            {
              mlg = new pellelor.rtr();
            }
          }
        }
        
        if ((fileCommentLength > 0))
        {
          pellelor.rVe commented = entry;
          string comment = await h(fileCommentLength, utf8);
          commented.Wv(comment);
        }
        B[index] = entry;
        index++;
      }
    }
    
    
    public pellelor.rVe x(int index)
    {
      return this.B[index];
    }
    
    
    /// <summary>
    /// Reports an error to the owner through a one-element array that starts as recoverable and
    /// that the owner may change. The error is thrown unless the final value is true, so the owner
    /// decides whether parsing continues.
    /// </summary>
    protected internal void yZ(bool recoverable, pellelor.rQX error, int index)
    {
      bool[] ignore;
      ignore = new bool[] {
        recoverable};
      this.owner.ry(error.k(), 0, index, Q, ignore);
      if ((ignore[0] != true))
      {
        throw error;
      }
    }
    
    
    /// <summary>
    /// Compares the local header at the entry's offset with the central record and returns the
    /// offset where the compressed data starts: header + 30 + name length + extra length.
    /// Mismatches go through yZ; only a DOS time mismatch is marked recoverable, and it is skipped
    /// when the local time is zero.
    /// </summary>
    private long CheckLocalHeader(pellelor.rVe entry, int index)
    {
      long headerStart;
      headerStart = entry.wx();
      
      t.mQ(headerStart);
      
      if ((this.VQ() != 67324752))
      {
        this.yZ(false, new pellelor.rQX(101, "Wrong local header signature"), index); 
      }
         
      t.mQ((headerStart + 6));
     
      int flags;
      flags = this.VV();
     
      if ((entry.O() != ((flags & 1) == 1)))
      {
        this.yZ(false, new pellelor.rQX(101, "Encryption bit mismatch"), index);
      }
     
      if ((entry.h() != this.VV()))
      {
        this.yZ(false, new pellelor.rQX(101, "Compression method mismatch"), index); 
      }
     
      long dosTime;
      dosTime = this.VQ();
      if (((dosTime != 0) 
        && (entry.nu() != dosTime)))
      {
        this.yZ(true, new pellelor.rQX(101, "Dos time mismatch"), index); 
      }
  
      t.mQ((headerStart + 26));
     
      int nameLength;
      int extraLength;
      nameLength = this.VV();
      extraLength = this.VV();
      
      long dataStart;
      
      dataStart = (headerStart + 30 + nameLength + extraLength);
      
      long uncompressedSize = 0;
      long compressedSize = 0;
      
      // When flag bit 3 is set, the CRC and sizes follow the data in a descriptor, so the local
      // header fields are not compared.
      if (((flags & 8) == 8))
      {
        return dataStart;
      }
      
      t.mQ((headerStart + 14));
      
      if ((entry.C() != (this.VQ() & 4294967295L)))
      {
        this.yZ(false, new pellelor.rQX(101, "CRC mismatch"), index); 
      }
      
      long localCompressed = (this.VQ() & 4294967295L);
      long localUncompressed = (this.VQ() & 4294967295L);
      
      if ((localCompressed != 4294967295L))
      {
        compressedSize = localCompressed;
      }
      
      if ((localUncompressed != 4294967295L))
      {
        uncompressedSize = localUncompressed;
      }
      // A 0xFFFFFFFF local size means both sizes come from the local Zip64 record. Those values
      // replace both locals, not just the saturated one.
      if (((localCompressed == 4294967295L) 
        || (localUncompressed == 4294967295L)))
      {
        t.mQ((headerStart + 30 + nameLength));
        
        byte[] extra;
        
        extra = new byte[extraLength];
        for (int position = 0; (position < extraLength); position++)
        {
          extra[position] = t.s();
        }
        
        pellelor.rVe zip64;
        
        zip64 = this.ParseLocalZip64Extra(extra);
        compressedSize = zip64.x();
        uncompressedSize = zip64.v();
      }
      
      if ((uncompressedSize != entry.v()))
      {
        this.yZ(false, new pellelor.rQX(101, "Decompressed size mismatch in local header"), index); 
      }
      
      if ((compressedSize != entry.x()))
      {
        this.yZ(false, new pellelor.rQX(101, "Compressed size mismatch in local header"), index); 
      }
      
      return dataStart;
    }
    
    
    /// <summary>
    /// Emits the low length bytes of value, least significant first; a value of -1 with a length of
    /// 4 writes the 0xFFFFFFFF marker.
    /// </summary>
    private void WriteLittleEndian(pellelor.rgB output, long value, int length)
    {
      for (int position = 0; (position < length); position++)
      {
        output.wN((byte)(value >> (8 * position)));
      }
    }
    
    
    /// <summary>
    /// Copies length bytes in chunks of up to 2000, so 4500 bytes go as 2000, 2000 and 500. A
    /// length of -1 copies until a read returns fewer bytes than asked, which is how callers copy
    /// to the end of the file. Before each chunk a cancelled progress object (M true) stops the
    /// copy early, so callers check M afterwards.
    /// </summary>
    private async Task CopyBytes(pellelor.rVo source, pellelor.rgB output, long length, pellelor.rKX progress)
    {
      if (copyBuffer == null)
      {
        copyBuffer = new byte[2000];
      }
      long remaining = length;
      int read = 0;
      while (remaining != 0)
      {
        if (progress != null)
        {
          if (progress.M())
          {
            return;
          }
          await progress.i(0);
        }
        int chunk = ((remaining <= 2000) && (remaining > -1)) ? (int)remaining : 2000;
        read = await source.M(copyBuffer, 0, chunk);
        await output.yS(copyBuffer, 0, read);
        // A short read ends the copy at once, even if bytes remain.
        remaining = (read == chunk) ? (remaining - chunk) : 0;
      }
    }
    
    
    /// <summary>
    /// Removes the entries flagged in deleted by streaming the archive into a temporary file. Kept
    /// entries are copied verbatim, the central directory is patched with new offsets, and the
    /// Zip64 and end records are rewritten with new counts and sizes. The temporary file then
    /// replaces the original, which is re-parsed. Cancellation deletes the temporary file and
    /// leaves the original untouched.
    /// </summary>
    public async Task n(bool[] deleted, pellelor.rKX progress)
    {
      if (!t.a())
      {
        throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
      }
      pellelor.rmt tempFile = pellelor.rmt.b("ipwz", "tmp");
      pellelor.rgB output = new pellelor.rgB(tempFile);
      t.mQ(0);
      long[] newOffsets = new long[B.Length];
      long writtenBytes = 0;
      int keptCount = 0;
      
      // Entries are read sequentially from offset 0, so each entry's size is the gap to the next
      // entry's local header, and the last one runs up to k. This relies on B being in file order
      // with no gaps.
      for (int index = 0; index < B.Length; index++)
      {
        long entrySize;
        if (index == B.Length - 1)
        {
          entrySize = k - B[index].wx();
        }
        else
        {
          entrySize = B[index + 1].wx() - B[index].wx();
        }
        // When pS is true, the progress object can change the deletion choice for each entry
        // through a one-element array.
        if (progress.pS())
        {
          bool[] skip = new bool[] { deleted[index] };
          progress.L(index, skip);
          deleted[index] = skip[0];
        }
        if (!deleted[index])
        {
          keptCount++;
          await CopyBytes(t, output, entrySize, progress);
          if (progress.M())
          {
            output.wy();
            tempFile.L();
            return;
          }
          newOffsets[index] = writtenBytes;
          writtenBytes += entrySize;
        }
        else
        {
          long toSkip = entrySize;
          int maxSkip = 1000000000;
          // Skips in steps of at most 1000000000 bytes because mp takes an int.
          while (toSkip > maxSkip)
          {
            t.mp(maxSkip);
            toSkip -= maxSkip;
          }
          t.mp((int)toSkip);
        }
        if (progress.pS())
        {
          progress.x(index);
        }
      }
      
      // At this point the reader sits at k. Each kept central header is copied in pieces so that
      // the extra length and the local header offset can be replaced.
      int centralSize = 0;
      for (int index = 0; index < B.Length; index++)
      {
        long headerStart = t.n();
        t.mQ(headerStart + 28);
        int nameLength = VV();
        t.mQ(headerStart + 32);
        int commentLength = VV();
        t.mQ(headerStart + 30);
        int extraLength = VV();
        t.mQ(headerStart);
        if (deleted[index])
        {
          t.mp(46);
          t.mp(nameLength + commentLength + extraLength);
          continue;
        }
        int zip64Length = 0;
        // The Zip64 record needs 8 bytes for each value at or above 0xFFFFFFFF, plus 4 bytes for
        // its own header once any value is present.
        if (B[index].x() > 4294967294L) zip64Length += 8;
        if (B[index].v() > 4294967294L) zip64Length += 8;
        if (newOffsets[index] > 4294967294L) zip64Length += 8;
        if (zip64Length > 0) zip64Length += 4;
        
        // The first 30 bytes run from the signature through the name length; the old extra length
        // is then replaced by the Zip64 length plus the entry's stored extra, which
        // ApplyZip64Extra has already stripped of its Zip64 record.
        await CopyBytes(t, output, 30, null);
        WriteLittleEndian(output, zip64Length + B[index].wv().Length, 2);
        t.mp(2);
        // Copies the comment length, disk start, and internal and external attributes (10 bytes),
        // then writes the new offset in place of the old one.
        await CopyBytes(t, output, 10, null);
        if (newOffsets[index] > 4294967294L) WriteLittleEndian(output, -1, 4); else WriteLittleEndian(output, newOffsets[index], 4);
        t.mp(4);
        await CopyBytes(t, output, nameLength, null);
        if (zip64Length > 0)
        {
          // Writes the Zip64 record with header id 1, in the required order of uncompressed size,
          // compressed size, then offset.
          WriteLittleEndian(output, 1, 2);
          WriteLittleEndian(output, zip64Length - 4, 2);
          if (B[index].v() > 4294967294L) WriteLittleEndian(output, B[index].v(), 8);
          if (B[index].x() > 4294967294L) WriteLittleEndian(output, B[index].x(), 8);
          if (newOffsets[index] > 4294967294L) WriteLittleEndian(output, newOffsets[index], 8);
        }
        output.wN(B[index].wv());
        t.mp(extraLength);
        await CopyBytes(t, output, commentLength, null);
        centralSize += 46 + nameLength + commentLength + B[index].wv().Length + zip64Length;
      }
      
      // The signature after the central directory shows whether a Zip64 end record follows.
      int signature = VQ();
      if (signature == 101075792)
      {
        m = true;
      }
      if (m)
      {
        Y(signature, output);
        // Copies the 20 bytes after the signature (record size, versions, disk numbers) and then
        // writes the new entry counts, central directory size and offset, skipping the 32 old
        // bytes.
        await CopyBytes(t, output, 20, null);
        WriteLittleEndian(output, keptCount, 8);
        WriteLittleEndian(output, keptCount, 8);
        WriteLittleEndian(output, centralSize, 8);
        WriteLittleEndian(output, writtenBytes, 8);
        t.mp(32);
        // Copies the locator signature and disk field, then points the locator at the new Zip64
        // record, which sits just after the new central directory.
        await CopyBytes(t, output, 8, null);
        WriteLittleEndian(output, writtenBytes + centralSize, 8);
        t.mp(8);
        await CopyBytes(t, output, 4, null);
        signature = VQ();
      }
      Y(signature, output);
      await CopyBytes(t, output, 4, null);
      int entryCount = keptCount;
      // The 16-bit count fields hold 65535 as a saturation marker once more than 65534 entries
      // remain.
      if (entryCount > 65534) entryCount = 65535;
      for (int pass = 0; pass < 2; pass++)
      {
        WriteLittleEndian(output, entryCount, 2);
      }
      WriteLittleEndian(output, centralSize, 4);
      // With Zip64, the 32-bit offset is saturated and readers take the real value from the Zip64
      // record.
      if (m) WriteLittleEndian(output, -1, 4); else WriteLittleEndian(output, writtenBytes, 4);
      t.mp(12);
      // A length of -1 copies the rest of the source, which is the archive comment.
      await CopyBytes(t, output, -1, null);
      output.wy();
      t.P();
      
      // pA selects copy-then-delete; otherwise the original must first be removed with L, and the
      // temporary file is moved into its place.
      bool copyFile = progress.pA();
      pellelor.rmt archiveFile = new pellelor.rmt(Q);
      if (!copyFile && !archiveFile.L())
      {
        throw new System.IO.IOException("Unable to overwrite file " + Q + ".");
      }
      MoveFile(tempFile, archiveFile, copyFile);
      t = new pellelor.rVo(archiveFile, "r");
      await Vl();
    }
    
    
    /// <summary>
    /// Rewrites the archive so that entries flagged in modified are replaced from items while the
    /// others are copied verbatim. Unlike n, it builds every central header fresh from the entry
    /// objects instead of copying the old ones. It then patches the trailer records, swaps the
    /// temporary file in and re-parses it.
    /// </summary>
    public async Task wr(bool[] modified, pellelor.rmp items, pellelor.rKX progress)
    {
      if (!t.a())
      {
        throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
      }
      pellelor.rmt tempFile = pellelor.rmt.b("ipwz", "tmp");
      pellelor.rgB output = new pellelor.rgB(tempFile);
      t.mQ(0);
      long[] newOffsets = new long[B.Length];
      long writtenBytes = 0;
      int entryCount = 0;
      
      for (int index = 0; index < B.Length; index++)
      {
        long entrySize;
        if (index == B.Length - 1)
        {
          entrySize = k - B[index].wx();
        }
        else
        {
          entrySize = B[index + 1].wx() - B[index].wx();
        }
        if (!modified[index])
        {
          entryCount++;
          await CopyBytes(t, output, entrySize, progress);
          if (progress.M())
          {
            output.wy();
            tempFile.L();
            return;
          }
          newOffsets[index] = writtenBytes;
          writtenBytes += entrySize;
          continue;
        }
        
        entryCount++;
        long toSkip = entrySize;
        int maxSkip = 100000000;
        while (toSkip > maxSkip)
        {
          t.mp(maxSkip);
          toSkip -= maxSkip;
        }
        t.mp((int)toSkip);
        
        // Each replaced entry gets its own writer over the temporary output. The writer switches
        // to Zip64 when D on the progress object exceeds 4200000000 or when py holds 65534 or more
        // items.
        pellelor.rQB writer = new pellelor.rQB((pellelor.rmU)output, progress.Vt(), b);
        writer.mK(false);
        if (((pellelor.rtg)progress).D() > 4200000000L) writer.mt(true);
        if (progress.py().Count >= 65534) writer.mt(true);
        
        bool renamed = false;
        // If the item's ll value still equals the entry name, the old compressed bytes are reused
        // behind a freshly written local header. Otherwise the item is compressed again through
        // progress.M, and the new CRC is stored back on the py item.
        if (!((pellelor.rtj)items[index]).ll().Equals(B[index].n()))
        {
          renamed = true;
        }
        pellelor.rVe newEntry = null;
        if (!renamed)
        {
          pellelor.rKj item = (pellelor.rKj)items[index];
          newEntry = (pellelor.rVe)B[index].nh();
          CopyItemSettings(item, newEntry);
          long headerOffset = B[index].wx();
          long compressedSize = B[index].x();
          t.mQ(headerOffset + 26);
          // The data offset is the local header plus 30 plus the name and extra lengths read from
          // that header.
          long dataOffset = headerOffset + 30 + VV() + VV();
          await writer.mV(newEntry);
          t.mQ(dataOffset);
          await CopyBytes(t, output, compressedSize, progress);
          t.mQ(headerOffset + entrySize);
          await writer.R();
        }
        else
        {
          pellelor.rtj item = (pellelor.rtj)items[index];
          newEntry = await progress.M(item.s(), item.ll(), item.n(), item.f(), item.lU(), pellelor.rmB.a(((pellelor.rtj)items.q(index)).P()), (pellelor.rQi)writer, item.lj(), item.la(), item.I(), item.W(), item.a(), item.lc());
          if (newEntry != null) ((pellelor.rtj)progress.py()[index]).W(newEntry.C());
        }
        // On success the entry replaces B[index] and writtenBytes advances by the sizes the writer
        // produced. On cancellation the partial temporary file is deleted and the original is left
        // as it was.
        if (!progress.M())
        {
          B[index] = newEntry;
          newOffsets[index] = writtenBytes;
          writtenBytes += newEntry.x();
          writtenBytes += 30 + EncodeName(B[index].n()).Length + B[index].wv().Length + (B[index].Y() ? 20 : 0);
          writtenBytes += newEntry.wx();
          writtenBytes += newEntry.nw();
        }
        else
        {
          output.wy();
          tempFile.L();
          return;
        }
      }
      
      // Central headers are generated from B. The old headers are still read, but only to move the
      // reader past them so that the trailer copy starts at the right place.
      int centralSize = 0;
      for (int index = 0; index < B.Length; index++)
      {
        pellelor.rVe entry = B[index];
        int zip64Length = 0;
        int method = entry.h();
        Y(33639248, output);
        // nY is written both as version made by and as version needed.
        D(entry.nY(), output);
        D(entry.nY(), output);
        D(GetFlags(entry), output);
        D(method, output);
        Y(entry.nu(), output);
        Y((int)entry.C(), output);
        long compressedSize = entry.x();
        if (compressedSize > 4294967294L)
        {
          Y(-1, output);
          zip64Length += 8;
        }
        else
        {
          Y((int)compressedSize, output);
        }
        long uncompressedSize = entry.v();
        if (uncompressedSize > 4294967294L)
        {
          Y(-1, output);
          zip64Length += 8;
        }
        else
        {
          Y((int)uncompressedSize, output);
        }
        if (newOffsets[index] > 4294967294L)
        {
          zip64Length += 8;
        }
        if (zip64Length > 0)
        {
          zip64Length += 4;
        }
        byte[] nameBytes = EncodeName(entry.n());
        D(nameBytes.Length, output);
        byte[] extraBytes = entry.wv();
        D(extraBytes.Length + zip64Length, output);
        byte[] commentBytes = EncodeName(entry.wf());
        D(commentBytes.Length, output);
        D(0, output);
        D(entry.wT() ? 1 : 0, output);
        // A name ending in '/' denotes a directory, so it must carry external attribute bit 16;
        // the code throws otherwise.
        if (entry.n().EndsWith("/", StringComparison.Ordinal) && (entry.wO() & 16) == 0)
        {
          throw new System.IO.IOException("Mismatch in directory attribute.");
        }
        Y(entry.wO(), output);
        if (newOffsets[index] > 4294967294L)
        {
          Y(-1, output);
        }
        else
        {
          Y((int)newOffsets[index], output);
        }
        await output.yS(nameBytes, 0, nameBytes.Length);
        
        long headerStart = t.n();
        t.mQ(headerStart + 28);
        int nameLength = VV();
        t.mQ(headerStart + 32);
        int commentLength = VV();
        t.mQ(headerStart + 30);
        int extraLength = VV();
        t.mQ(headerStart + 42);
        t.mp(4);
        t.mp(nameLength);
        if (zip64Length > 0)
        {
          WriteLittleEndian(output, 1, 2);
          WriteLittleEndian(output, zip64Length - 4, 2);
          if (B[index].v() > 4294967294L) WriteLittleEndian(output, B[index].v(), 8);
          if (B[index].x() > 4294967294L) WriteLittleEndian(output, B[index].x(), 8);
          if (newOffsets[index] > 4294967294L) WriteLittleEndian(output, newOffsets[index], 8);
        }
        output.wN(B[index].wv());
        t.mp(extraLength);
        t.mp(commentLength);
        output.wN(commentBytes);
        centralSize += 46 + nameBytes.Length + commentBytes.Length + B[index].wv().Length + zip64Length;
      }
      
      // Copies the Zip64 end record signature and its 20 fixed bytes, then writes the new counts,
      // size and offset, as n does.
      if (m)
      {
        await CopyBytes(t, output, 24, null);
        WriteLittleEndian(output, entryCount, 8);
        WriteLittleEndian(output, entryCount, 8);
        WriteLittleEndian(output, centralSize, 8);
        WriteLittleEndian(output, writtenBytes, 8);
        t.mp(32);
        await CopyBytes(t, output, 8, null);
        WriteLittleEndian(output, writtenBytes + centralSize, 8);
        t.mp(8);
        await CopyBytes(t, output, 4, null);
      }
      // Copies the end record signature and the disk-number fields (8 bytes) before writing the
      // new counts.
      await CopyBytes(t, output, 8, null);
      int recordCount = entryCount;
      if (recordCount > 65534) recordCount = 65535;
      for (int pass = 0; pass < 2; pass++)
      {
        WriteLittleEndian(output, recordCount, 2);
      }
      WriteLittleEndian(output, centralSize, 4);
      if (m) WriteLittleEndian(output, -1, 4); else WriteLittleEndian(output, writtenBytes, 4);
      t.mp(12);
      await CopyBytes(t, output, -1, null);
      output.wy();
      t.P();
      
      pellelor.rmt archiveFile = new pellelor.rmt(Q);
      bool copyFile = progress.pA();
      if (!copyFile && !archiveFile.L())
      {
        throw new System.IO.IOException("Unable to overwrite file " + Q + ".");
      }
      MoveFile(tempFile, archiveFile, copyFile);
      t = new pellelor.rVo(archiveFile, "r");
      await Vl();
    }
          
    /// <summary>
    /// Transfers the item's CRC, sizes, time, attributes, comment and other settings onto the
    /// cloned entry whose compressed data is being reused.
    /// </summary>
    private void CopyItemSettings(pellelor.rKj item, pellelor.rVe entry)
    {
      entry.L(item.lt());
      entry.E(item.lH());
      entry.u(item.b());
      entry.Wf(pellelor.rmB.a(item.P()));
      entry.P(item.s());
      entry.WS(item.n());
      entry.Wv(item.f());
      entry.a(item.W());
      entry.Wc(item.lj());
    }

    
    /// <summary>
    /// With copy set, the file is copied over the destination and the source is deleted; otherwise
    /// rmt.k performs the move.
    /// </summary>
    private void MoveFile(pellelor.rmt source, pellelor.rmt destination, bool copy)
    {
      if ((copy == true))
      {
        System.IO.File.Copy(source.XX(), destination.XX(), true);
        System.IO.File.Delete(source.XX());
      }
      else
      {
        source.k(destination);
      }
    }
    
    /// <summary>
    /// Returns the flags stored on the entry unless they are -1, in which case only bit 0 is built,
    /// from the encryption state.
    /// </summary>
    private int GetFlags(pellelor.rVe entry)
    {
      if ((entry.wD() != -1))
      {
        return entry.wD();
      }
 
      int flags;
      flags = 0;
      if (entry.O())
      {
        flags = (flags | 1);
      }
      return flags;
    }

    /// <summary>
    /// Writes the low 16 bits of value in little-endian order.
    /// </summary>
    protected internal void D(int value, pellelor.rgB output)
    {
      output.wN((byte)value);
      output.wN((byte)(value >> 8));
    }
    
    
    /// <summary>
    /// Writes value as 32 bits in little-endian order by emitting the low half, then the high half.
    /// </summary>
    protected internal void Y(int value, pellelor.rgB output)
    {
      this.D(value, output);
      this.D((value >> 16), output);
    }
    
    
    /// <summary>
    /// Encodes text with encoding b, or with the default when b is empty. An encoding failure is
    /// reported as an IOException naming b.
    /// </summary>
    private byte[] EncodeName(string text)
    {
      try
      {
        if ((b == ""))
        {
          return pellelor.rQF.lW(text);
        }
        return pellelor.rQF.Fq(text, b);
      }
      catch (pellelor.rQX)
      {
        throw new System.IO.IOException("Invalid encoding " + b + ".");
      }
    }
    
    
    /// <summary>
    /// Returns a readable stream for one entry after checking its local header. A stream limited to
    /// the compressed size is wrapped in a decryptor when needed, then in a decompressor chosen by
    /// entry.u(); the CRC is checked unless entry.f() is true.
    /// </summary>
    public pellelor.rmU n(int index)
    {
      if ((this.B == null))
      {
        throw new pellelor.rQX(199, "Zip file has closed");
      }
      
      pellelor.rVe entry = x(index);

      long dataStart = CheckLocalHeader(entry, index);
      
      int method = entry.u();
      
      pellelor.rmU stream;
      
      stream = new pellelor.rVU(this.t, dataStart, entry.x());
      
      // Decryption is chosen in this order: AES (T) with its stored header and shared helper mlg,
      // then the wu variant, then the CRC- and time-keyed decryptor for the remaining encrypted
      // entries.
      if ((entry.O() == true))
      {
        if ((this.mli.Length == 0))
        {
          throw new pellelor.rQX(105, "A password is required, but was not supplied.");
        }
        if ((entry.T() == true))
        {
          stream = new pellelor.rtB(stream, this.mli, entry.wG(), entry.x(), this.mlg);
        }
        else if ((entry.wu() == true))
        {
          stream = new pellelor.rVt(stream, this.mli, entry.x(), entry.C(), entry.v());
        }
        else
        {
          stream = new pellelor.rVS(stream, this.mli, entry.C(), entry.nu());
        }
      }
      bool validate;
      validate = (entry.f() != true);
      // Method 0 is stored, 8 deflate, 9 deflate64, 98 PPMd and 12 bzip2; any other method throws
      // code 199.
      switch (method)
      {
        case 0:
        {
          return new pellelor.rVd(stream, ((int)((entry.C() 
            & 4294967295L))), validate);
        }
        case 8:
        {
          return new pellelor.rpc(stream, new pellelor.rpg(), 4096, ((int)((entry.C() 
            & 4294967295L))), validate);
        }
        case 9: // deflate 64
        {
          return new pellelor.rpc(stream, new pellelor.rpF(), 4096, ((int)((entry.C() 
            & 4294967295L))), validate);
        }
        case 98: // ppmd
        {
          return new pellelor.rpc(stream, new pellelor.rpA(entry.x()), 4096, ((int)((entry.C() 
            & 4294967295L))), validate);
        }
        case 12: // bzip2
        {
          return new pellelor.rpN(stream, new pellelor.rpl(), 4096, ((int)((entry.C() 
            & 4294967295L))), validate); 
        }
        default:
        {
          throw new pellelor.rQX(199, "Unsupported compression method");
        }
      }
    }
    
    
    /// <summary>
    /// Closes the reader unless VX already did, and drops the entry table so that later n(int)
    /// calls fail.
    /// </summary>
    public virtual void wy()
    {
      if ((closed != true))
      {
        t.P();
      }
      this.B = null;
    }
    
    
    /// <summary>
    /// Releases the file while keeping the entry table, and for file-backed archives records the
    /// file timestamp so that a later reopen can tell whether the file changed.
    /// </summary>
    public void VX()
    {
      t.P();
      this.closed = true;
      if ((t.a() != true))
      {
        return;
      }
      this.closedTimestamp = new pellelor.rmt(Q).h();
    }
    
    
    /// <summary>
    /// Ends a temporary close without reopening: the flag is cleared, an open reader is closed, and
    /// the saved timestamp is reset.
    /// </summary>
    public void Vj()
    {
      if ((this.closed == true))
      {
        closed = false;
      }
      else
      {
        t.P();
      }
      this.closedTimestamp = 0;
    }
    
    
    /// <summary>
    /// Reopens the file after VX. If the timestamp differs, B is cleared and the central directory
    /// is parsed again; an IOException during that parse closes the new reader before it is
    /// rethrown.
    /// </summary>
    public void Vo()
    {
      if ((t.a() != true))
      {
        return;
      }
      closed = false;
      pellelor.rmt file = new pellelor.rmt(Q);
      t = new pellelor.rVo(file, "r");
      if ((this.closedTimestamp != new pellelor.rmt(Q).h()))
      {
        this.B = null;
        try
        {
          this.VF();
        }
        catch (System.IO.IOException ex)
        {
          this.t.P();
          throw ex;
        }
      }
    }
    
    
    /// <summary>
    /// Async twin of Vo that re-parses with Vl.
    /// </summary>
    public async Task Vc()
    {
      if ((t.a() != true))
      {
        return;
      }
      closed = false;
      pellelor.rmt file = new pellelor.rmt(Q);
      t = new pellelor.rVo(file, "r");
      if ((closedTimestamp != new pellelor.rmt(Q).h()))
      {
        this.B = null;
        try
        {
          await this.Vl();
        }
        catch (System.IO.IOException ex)
        {
          this.t.P();
          throw ex;
        }
      }
    }
    
    
    /// <summary>
    /// Reports whether the file's timestamp differs from the one saved by VX; in-memory archives
    /// always report false.
    /// </summary>
    public bool VN()
    {
      if ((t.a() != true)) 
      {
        return false;
      }
      pellelor.rmt file;
      file = new pellelor.rmt(this.Q);
      return (this.closedTimestamp 
        != file.h());
    }
  }
}
