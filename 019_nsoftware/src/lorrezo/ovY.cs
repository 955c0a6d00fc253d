/*
 * Writes a ZIP archive entry by entry, with sync and async twins that follow the same steps. J or
 * V opens an entry: it closes any open entry, writes a local header with zeroed CRC and size slots
 * and an optional 20-byte Zip64 area, and sets up traditional or oVr-wrapped encryption. wu or wb
 * then stream the entry's data. K or P close the entry, work out its sizes, fill in the descriptor
 * through r (async J) and add the entry to the list. MZ or HA write the central directory, any
 * Zip64 end records and the end record, then set the list to null; gxg is the running archive
 * offset throughout.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace lorrezo
{
   internal sealed class oVY : oCl, okV
   {
      /// <summary>
      /// The 12-byte traditional encryption header built by InitTraditionalHeader and written right
      /// after the local header; its length is added to the entry's size when the entry closes.
      /// </summary>
      internal byte[] w;

      public void h(string comment)
      {
         archiveComment = comment;
      }
      public void c(bool enabled)
      {
         // When set, trailing descriptors carry 8-byte sizes and the Zip64 end records are
         // written; entries past the 32-bit limits also need it, or CheckZip64 throws.
         zip64 = enabled;
      }
      /// <summary>
      /// useTime decides whether the check byte comes from the time or from the CRC; with the CRC,
      /// its top two bytes fill positions 10 and 11.
      /// </summary>
      private void InitTraditionalHeader(byte[] password, long crc, int time, bool useTime)
      {
         base.q = new oVG(password);
         // All 12 bytes start random; only the last one or two are then overwritten with check
         // bytes.
         this.w = new byte[12];
         using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
         {
            rng.GetBytes(this.w);
         }
         
         // Example: time 0x5A3C gives w[11] = 0x5A; crc 0x12345678 gives w[10] = 0x34 and w[11] =
         // 0x12.
         if (useTime)
         {
            this.w[11] = (byte) (time >> 8);
         }
         else
         {
            this.w[10] = (byte) (crc >> 16);
            this.w[11] = (byte) (crc >> 24);
         }
         
         // Each byte is XORed with q.r() before q.Mn is fed the plain byte, the same order wu uses
         // on stored data.
         for (int i = 0; i < 12; i++)
         {
            byte value = (byte) (this.w[i] ^ base.q.r());
            base.q.Mn(this.w[i]);
            this.w[i] = value;
         }
      }
      private bool zip64 = false;
      private string archiveComment = "";
      /// <summary>
      /// Created for the first entry that takes the X() path and reused by later ones; a non-empty
      /// hK() on a later entry overwrites u and sets V(true) for every following entry.
      /// </summary>
      private ooB encryptionSettings = null;
      /// <summary>
      /// The entry between J/V and K/P; null when none is open, which wu, wb, K and P reject with
      /// oin 199.
      /// </summary>
      private oVw currentEntry = null;
      /// <summary>
      /// Finished entries for the central directory; null once the directory is written, which
      /// makes later J/V throw and later MZ/HA return at once.
      /// </summary>
      private oiz entries = new oiz();
      private Go checksum = new Go();
      /// <summary>
      /// Count of bytes handed to wu/wb for the open entry; J/V reset it to zero.
      /// </summary>
      internal long gxf = 0L;
      /// <summary>
      /// Running byte offset in the archive; it becomes each entry's header offset and, in MZ/HA,
      /// the central directory offset.
      /// </summary>
      internal long gxg = 0L;
      /// <summary>
      /// Encoding name used by EncodeString; when it is empty, oim.su is used.
      /// </summary>
      internal string v = "";
      
      /// <summary>
      /// If e is an oki, it is given this writer through ME.
      /// </summary>
      public oVY(oiC b, oCf e, string f) : base(b, e)
      {
         v = f;
         
         if (e is oki)
         {
            ((oki)e).ME(this);
         }
      }
      
      /// <summary>
      /// Adds the given entries to the list that MZ/HA write into the central directory, without
      /// writing any local data for them.
      /// </summary>
      public void K(oVw[] list)
      {
         for (int i = 0; i < list.Length; i++)
         {
            entries.Add(list[i]);
         }
      }

      /// <summary>
      /// Sets the starting value of gxg; later header offsets and the directory offset count from
      /// it.
      /// </summary>
      public void P(long offset)
      {
         gxg = offset;
      }
      /// <summary>
      /// A preset value (hP() other than -1) is returned unchanged; otherwise bits are built up.
      /// Example: D() true, gpn.HE() true, v "utf-8", method 8 with P() 2 gives 0x1|0x8|0x800|0x4 =
      /// 0x80D.
      /// </summary>
      private int GetFlags(oVw entry)
      {
         if (!(entry.hP() == -1))
         {
            return entry.hP();
         }

         int flags = 0;
         
         if (entry.D())
         {
            flags |= 0x1;
         }
         
         if (gpn.HE())
         {
            flags |= 0x8;
         }
         
         // The 0x800 bit (UTF-8 names in ZIP) needs v to pass the oim.kR check and to match "UTF8"
         // or "UTF-8" in any case.
         if (!oim.kR(v) && (v.ToUpper(CultureInfo.InvariantCulture).Equals("UTF8") || v.ToUpper(CultureInfo.InvariantCulture).Equals("UTF-8")))
         {
            flags |= 0x800;
         }
         
         // Only methods 8 and 9 get these option bits; P() values other than 1, 2 and 6 add none.
         if ((entry.K() == 8) || (entry.K() == 9))
         {
            if (entry.P() == 1)
            {
               flags |= 0x6;
            }
            else
            {
               if (entry.P() == 2)
               {
                  flags |= 0x4;
               }
               else
               {
                  if (entry.P() == 6)
                  {
                     flags |= 0x2;
                  }
               }
            }
         }
         
         return flags;
      }
      /// <summary>
      /// Sets the "restore" label that c() needs later; does nothing unless gpn is an oVz.
      /// </summary>
      public void h()
      {
         if (gpn is oVz)
         {
            ((oVz)gpn).MZ("restore");
         }
      }
      /// <summary>
      /// currentEntry is cleared first, so the HA call below neither closes nor lists the pending
      /// entry. Throws oin 199 when gpn is not an oVz or HA("restore") returns false; afterwards
      /// the archive is finished and entries is null.
      /// </summary>
      public async Task c()
      {
         currentEntry = null;
         
         if (gpn is oVz)
         {
            if (!((oVz)gpn).HA("restore"))
            {
               throw new oin(199, "Unable to restore file.");
            }
            ((oVz)gpn).s();
            await this.HA();
         }
         else
         {
            throw new oin(199, "No restore point marked.");
         }
      }
      /// <summary>
      /// No entries can be added once MZ/HA has run. For stored entries (method 0), entry.P is
      /// given entry.I() before the header is written.
      /// </summary>
      public void J(oVw entry)
      {
         if (entries == null)
         {
            throw new oin(199, "Can't put another zip entry -- stream was finished!");
         }

         int method = entry.K();
         
         if (method == 0)
         {
            entry.P(entry.I());
         }
         
         // Closing the previous entry here advances gxg, so the rm(gxg) call below records this
         // entry's real header offset.
         if (currentEntry != null)
         {
            K();
         }
         
         entry.rm(gxg);
         entry.s(method);
         // Local file header fields in ZIP order: signature 0x04034B50, version, flags, method and
         // time, then the "descriptor" label and three zero values in the CRC and two size slots,
         // which r refills when HA finds that label.
         base.K(67324752);
         base.c(entry.hG());
         base.c(GetFlags(entry));
         base.c(entry.r());
         base.K(entry.hW());
         gpn.MZ("descriptor");
         base.K(0);
         base.K(0);
         base.K(0);
         // Encoded with v; an unknown encoding surfaces as IOException.
         byte[] nameBytes = EncodeString(entry.c());
         
         // hV() runs before hu() is measured, so the extra length written here matches the extra
         // bytes written after the name.
         if (entry.X())
         {
            entry.hV();
         }
         
         int extraLength = entry.hu().Length;
         // The 20 reserved bytes follow the "zip64header" label as one zero int and two zero longs
         // (4 + 8 + 8); r overwrites them with header id 1, length 16 and both sizes.
         int zip64Length = entry.h() ? 20 : 0;
         base.c(nameBytes.Length);
         base.c(extraLength + zip64Length);
         gpn.wk(nameBytes, 0, nameBytes.Length);
         
         if (entry.h())
         {
            gpn.MZ("zip64header");
            base.K(0);
            base.P(0L);
            base.P(0L);
         }
         
         gpn.wk(entry.hu(), 0, extraLength);
         // Per-entry counters restart here, and checksum.J() runs before any data reaches wu.
         gxf = 0L;
         currentEntry = entry;
         checksum.J();

         // n.Mv() is called only for methods 98, 8 and 12, the same set that K treats as going
         // through n.
         switch (method)
         {
            case 98:
            case 8:
            case 12:
                  base.n.Mv();
               break;
         }
         
         // With D() set, X() wraps gpn in an oVr built from hc(), hn() and the shared settings and
         // clears q; otherwise q is keyed from hn() and the 12-byte header is written straight
         // after the extra field. Unencrypted entries clear q.
         if (entry.D())
         {
            if (entry.X())
            {
               if (encryptionSettings == null)
               {
                  encryptionSettings = new ooB();
                  encryptionSettings.V(!entry.hl());
               }
               if (entry.hK() != null && entry.hK().Length != 0)
               {
                  encryptionSettings.u = entry.hK();
                  encryptionSettings.V(true);
               }
               gpn = new oVr(gpn, entry.hc(), entry.hn(), encryptionSettings);
               base.q = null;
            }
            else
            {
               InitTraditionalHeader(entry.hn(), entry.V(), entry.hW(), entry.W());
               gpn.wk(this.w, 0, this.w.Length);
            }
         }
         else
         {
            base.q = null;
         }
      }
      /// <summary>
      /// Async twin of J(entry): it awaits P() to close the open entry and writes through gpn.wd,
      /// with the same steps in the same order.
      /// </summary>
      public async Task V(oVw entry)
      {
         if (entries == null)
         {
            throw new oin(199, "Can't put another zip entry -- stream was finished!");
         }

         int method = entry.K();
         if (method == 0)
         {
            entry.P(entry.I());
         }
         
         if (currentEntry != null)
         {
            await this.P();
         }
         
         entry.rm(gxg);
         entry.s(method);
         ((oCl)this).K(67324752);
         ((oCl)this).c(entry.hG());
         ((oCl)this).c(GetFlags(entry));
         ((oCl)this).c(entry.r());
         ((oCl)this).K(entry.hW());
         gpn.MZ("descriptor");
         ((oCl)this).K(0);
         ((oCl)this).K(0);
         ((oCl)this).K(0);
         byte[] nameBytes = EncodeString(entry.c());
         
         if (entry.X())
         {
            entry.hV();
         }
         
         int extraLength = entry.hu().Length;
         int zip64Length = (entry.h() ? 20 : 0);
         ((oCl)this).c(nameBytes.Length);
         ((oCl)this).c(extraLength + zip64Length);
         await gpn.wd(nameBytes, 0, nameBytes.Length);
         
         if (entry.h())
         {
            gpn.MZ("zip64header");
            ((oCl)this).K(0);
            ((oCl)this).P(0L);
            ((oCl)this).P(0L);
         }
         
         await gpn.wd(entry.hu(), 0, extraLength);
         gxf = 0L;
         currentEntry = entry;
         checksum.J();
         switch (method)
         {
            case 98:
            case 8:
            case 12:
                  ((oCl)this).n.Mv();
               break;
         }
         
         // The same three cases as J, tested in another order: no D() clears q, D() without X()
         // writes the traditional header, D() with X() wraps gpn in oVr.
         if (!entry.D())
         {
            ((oCl)this).q = null;
         }
         else if (!entry.X())
         {
            InitTraditionalHeader(entry.hn(), entry.V(), entry.hW(), entry.W());
            await gpn.wd(w, 0, w.Length);
         }
         else
         {
            if (encryptionSettings == null)
            {
               encryptionSettings = new ooB();
               encryptionSettings.V(!entry.hl());
            }
            if (entry.hK() != null)
            {
               if (entry.hK().Length != 0)
               {
                  encryptionSettings.u = entry.hK();
                  encryptionSettings.V(true);
               }
            }
            gpn = new oVr(gpn, entry.hc(), entry.hn(), encryptionSettings);
            ((oCl)this).q = null;
         }
      }
      /// <summary>
      /// Size is n.V() after base.MZ() for methods 8, 98 and 12, and otherwise gxf, the raw byte
      /// count. Encryption overhead is then added: 12 bytes for the traditional header, or
      /// wrapper.r() once gpn has been replaced by wrapper.X().
      /// </summary>
      public void K()
      {
         if (currentEntry == null)
         {
            throw new oin(199, "current entry is null");
         }
         
         if (currentEntry.K() == 8 || currentEntry.K() == 98 || currentEntry.K() == 12)
         {
            base.MZ();
         }
         
         long size = currentEntry.K() == 8 || currentEntry.K() == 98 || currentEntry.K() == 12 ? base.n.V() : gxf;
         
         // N records checksum.Gu() when there is no password or D() is false; for traditional
         // encryption it does so only when W() holds, and it records 0 on the oVr path.
         if (currentEntry.hn().Length != 0 && currentEntry.D())
         {
            if (!currentEntry.X())
            {
               if (currentEntry.W())
               {
                  currentEntry.N(checksum.Gu());
               }
               size += this.w.Length;
            }
            else
            {
               oVr wrapper = (oVr)gpn;
               gpn = wrapper.X();
               size += wrapper.r();
               currentEntry.N(0L);
            }
         }
         else
         {
            currentEntry.N(checksum.Gu());
         }
         
         // Example: a stored 100-byte entry named "a.txt" (5 bytes), with no extra, no Zip64 and
         // traditional encryption, has size 112, and gxg grows by 112 + 30 + 5 = 147 before r adds
         // 16 or 24 for any trailing descriptor.
         currentEntry.c(gxf);
         currentEntry.P(size);
         gxg += size;
         // 30 is the fixed part of the local header; the name, extra field and 20-byte Zip64 area
         // that J wrote are added so that gxg lands where the next header begins.
         gxg += 30 + EncodeString(currentEntry.c()).Length + currentEntry.hu().Length + (currentEntry.h() ? 20 : 0);
         // r must run before the entry is listed and currentEntry is cleared, because it reads
         // that entry's CRC and sizes.
         this.r();
         entries.Add(currentEntry);
         currentEntry = null;
      }
      /// <summary>
      /// Async twin of K(); it awaits base.HA(), wrapper.s() and J() at the same points.
      /// </summary>
      public async Task P()
      {
         if (currentEntry == null)
         {
            throw new oin(199, "current entry is null");
         }
         
         if (currentEntry.K() == 8 || currentEntry.K() == 98 || currentEntry.K() == 12)
         {
            await base.HA();
         }
         
         long size = ((currentEntry.K() == 8 || currentEntry.K() == 98 || currentEntry.K() == 12) ? base.n.V() : gxf);
         
         if (currentEntry.hn().Length != 0 && currentEntry.D())
         {
            if (!currentEntry.X())
            {
               if (currentEntry.W())
               {
                  currentEntry.N(checksum.Gu());
               }
               size += w.Length;
            }
            else
            {
               oVr wrapper = (oVr)gpn;
               gpn = await wrapper.s();
               size += wrapper.r();
               currentEntry.N(0L);
            }
         }
         else
         {
            currentEntry.N(checksum.Gu());
         }
         
         currentEntry.c(gxf);
         currentEntry.P(size);
         gxg += size;
         gxg += (long)(30 + EncodeString(currentEntry.c()).Length + currentEntry.hu().Length + (currentEntry.h() ? 20 : 0));
         await this.J();
         entries.Add(currentEntry);
         currentEntry = null;
      }
      /// <summary>
      /// When W() is set or HA("descriptor") returns false, a trailing descriptor (signature
      /// 0x08074B50, CRC, sizes) follows the data, with 8-byte sizes if zip64 is set, and gxg and
      /// rc grow by 16 or 24. Otherwise CRC and sizes go into the slots after the label; Zip64
      /// entries get -1 there and their real sizes in the reserved area.
      /// </summary>
      public void r()
      {
         bool hasDescriptor = gpn.HA("descriptor");
         long compressedSize = currentEntry.s();
         // gxf is reloaded from currentEntry.I() and below stands for the uncompressed size.
         gxf = currentEntry.I();
         
         if (currentEntry.W() || !hasDescriptor)
         {
            if (hasDescriptor)
            {
               gpn.Hx();
            }
            base.K(134695760);
            base.K((int) currentEntry.V());
            
            if (zip64)
            {
               base.P(compressedSize);
               base.P(gxf);
            }
            else
            {
               base.K((int) compressedSize);
               base.K((int) gxf);
            }
            // Example: a 32-bit descriptor is 4 signature + 4 CRC + 4 + 4 = 16 bytes; with zip64
            // each size takes 8 bytes, adding 8 for a total of 24.
            gxg += 16L;
            
            if (zip64)
            {
               gxg += 8L;
            }
            
            gpn.HY();
            currentEntry.rc(zip64 ? 24 : 16);
         }
         else if (hasDescriptor)
         {
            // Reached only when the label was found and W() is false. The -1 values written for
            // Zip64 entries are the 0xFFFFFFFF markers that point readers to the extra field.
            base.K((int) currentEntry.V());
            
            if (!currentEntry.h())
            {
               base.K((int) compressedSize);
               base.K((int) gxf);
            }
            else
            {
               base.K(-1);
               base.K(-1);
               gpn.Hx();
               // Header id 1, length 16 and the two longs, uncompressed first, exactly fill the 20
               // bytes J reserved.
               gpn.HA("zip64header");
               base.c(1);
               base.c(16);
               base.P(gxf);
               base.P(compressedSize);
            }
            
            gpn.Hx();
         }
      }
      /// <summary>
      /// Async twin of r(); the trailing-descriptor path awaits gpn.Hk() where r calls gpn.HY().
      /// </summary>
      public async Task J()
      {
         bool hasDescriptor = gpn.HA("descriptor");
         long compressedSize = currentEntry.s();
         gxf = currentEntry.I();
         
         if (currentEntry.W() || !hasDescriptor)
         {
            if (hasDescriptor)
            {
               gpn.Hx();
            }
            ((oCl)this).K(134695760);
            ((oCl)this).K((int)currentEntry.V());
            if (zip64)
            {
               ((oCl)this).P(compressedSize);
               ((oCl)this).P(gxf);
            }
            else
            {
               ((oCl)this).K((int)compressedSize);
               ((oCl)this).K((int)gxf);
            }
            gxg += 16L;
            if (zip64)
            {
               gxg += 8L;
            }
            await gpn.Hk();
            currentEntry.rc(zip64 ? 24 : 16);
         }
         else if (hasDescriptor)
         {
            ((oCl)this).K((int)currentEntry.V());
            if (!currentEntry.h())
            {
               ((oCl)this).K((int)compressedSize);
               ((oCl)this).K((int)gxf);
            }
            else
            {
               ((oCl)this).K(-1);
               ((oCl)this).K(-1);
               gpn.Hx();
               gpn.HA("zip64header");
               ((oCl)this).c(1);
               ((oCl)this).c(16);
               ((oCl)this).P(gxf);
               ((oCl)this).P(compressedSize);
            }
            gpn.Hx();
         }
      }
      /// <summary>
      /// The checksum sees the plain bytes first, because stored encrypted data is then XORed in
      /// place, overwriting the caller's buffer. Method 0 goes straight to gpn, method 12 to
      /// CompressBzip2, and every other method to base.wu.
      /// </summary>
      public override void wu(byte[] buffer, int offset, int count)
      {
         if (currentEntry == null)
         {
            throw new oin(199, "current entry is null");
         }
         
         // The checksum is updated only when hn() is empty or W() is set.
         if (currentEntry.hn().Length == 0 || currentEntry.W())
         {
            checksum.T(buffer, offset, count);
         }
         
         switch (currentEntry.K())
         {
            case 0:
               if (currentEntry.z())
               {
                  for (int i = offset; i < offset + count; i++)
                  {
                     byte value = (byte) (buffer[i] ^ base.q.r());
                     base.q.Mn(buffer[i]);
                     buffer[i] = value;
                  }
               }
               gpn.wk(buffer, offset, count);
               break;
            case 12:
               CompressBzip2(buffer, offset, count);
               break;
            default:
               base.wu(buffer, offset, count);
               break;
         }
         // gxf counts input bytes, not output bytes, so for stored entries it is the data size K
         // uses.
         gxf += (long) count;
      }
      /// <summary>
      /// Async twin of wu, with the same checksum-then-encrypt order.
      /// </summary>
      public override async Task wb(byte[] sourceBytes, int sourceOffset, int dataSize)
      {
         if (currentEntry == null)
         {
            throw new oin(199, "current entry is null");
         }

         if (currentEntry.hn().Length == 0 || currentEntry.W())
         {
            checksum.T(sourceBytes, sourceOffset, dataSize);
         }

         switch (currentEntry.K())
         {
            case 0:
               if (currentEntry.z())
               {
                  for (int i = sourceOffset; i < sourceOffset + dataSize; i++)
                  {
                     byte b = (byte)(sourceBytes[i] ^ base.q.r());
                     base.q.Mn(sourceBytes[i]);
                     sourceBytes[i] = b;
                  }
               }

               await this.gpn.wd(sourceBytes, sourceOffset, dataSize);
               break;
            case 12:
               await CompressBzip2Async(sourceBytes, sourceOffset, dataSize);
               break;
            default:
               await base.wb(sourceBytes, sourceOffset, dataSize);
               break;
         }

         gxf += (long)dataSize;
      }
      
      /// <summary>
      /// Feeds n in pieces of at most 1000 bytes and calls wM(null, 0, 0) after each; for example,
      /// 2500 bytes go in as 1000, 1000 and 500, and a zero or negative count does nothing.
      /// </summary>
      private void CompressBzip2(byte[] buffer, int offset, int count)
      {
         while (count > 0)
         {
            int chunk = ((count < 1000) ? count : 1000);
            base.n.t(buffer, offset, chunk);
            base.n.wM(null, 0, 0);
            offset += chunk;
            count -= chunk;
         }
      }
      
      /// <summary>
      /// Async twin of CompressBzip2 that awaits wH after each piece.
      /// </summary>
      private async Task CompressBzip2Async(byte[] buffer, int offset, int count)
      {
         while (count > 0)
         {
            int chunk = ((count < 1000) ? count : 1000);
            base.n.t(buffer, offset, chunk);
            await base.n.wH(null, 0, 0);
            offset += chunk;
            count -= chunk;
         }
      }
      
      /// <summary>
      /// Any exception thrown by h(buffer, count) is caught and dropped, so callers never see this
      /// call fail.
      /// </summary>
      public void wG(byte[] buffer, int offset, int count)
      {
         try
         {
            h(buffer, count);
         }
         catch (Exception)
         {
         }
      }
      /// <summary>
      /// An oin from oim.su or oim.va becomes an IOException naming v, which the header and
      /// directory writers let through.
      /// </summary>
      private byte[] EncodeString(string text)
      {
         try
         {
            if (v.Equals(""))
            {
               return oim.su(text);
            }
            return oim.va(text, v);
         }
         catch (oin)
         {
            throw new IOException("Invalid encoding " + v + ".");
         }
      }

      /// <summary>
      /// Both the entry's h() and the archive-wide zip64 flag must be set, or the same IOException
      /// is thrown.
      /// </summary>
      private void CheckZip64(oVw entry)
      {
         if (!entry.h())
         {
            throw new IOException("Expected to be writing Zip64 format archive.");
         }
         if (!zip64)
         {
            throw new IOException("Expected to be writing Zip64 format archive.");
         }
      }
      /// <summary>
      /// Zip64 end of central directory record and locator. 44 is the record length after its
      /// signature and length fields, 45 is written as both versions, and the disk numbers are
      /// zero. gxg is not advanced while the directory is written, so gxg is the directory start
      /// and gxg + directorySize is where this record begins.
      /// </summary>
      public void h(int entryCount, int directorySize)
      {
         base.K(0x6064B50);
         base.P(44L);
         base.c(45);
         base.c(45);
         base.P(0L);
         base.P(entryCount);
         base.P(entryCount);
         base.P(directorySize);
         base.P(gxg);
         base.K(0x7064B50);
         base.K(0);
         base.P(gxg + directorySize);
         base.K(1);
      }
      
      /// <summary>
      /// Returns at once if the archive is already finished; otherwise any open entry is closed
      /// with K() before the directory is written.
      /// </summary>
      public override void MZ()
      {
         if (entries == null)
         {
            return;
         }
         
         if (currentEntry != null)
         {
            K();
         }
         
         byte[] commentBytes = EncodeString(archiveComment);
         int directorySize = 0;
         
         for (int i = 0; i < entries.Count; i++)
         {
            var entry = (oVw) entries[i];
            int extraSize = 0;
            int method = entry.r();
            // Central directory header: signature 0x02014B50, hG() as both version made by and
            // version needed, then flags, method, time and CRC.
            base.K(0x2014B50);
            base.c(entry.hG());
            base.c(entry.hG());
            base.c(GetFlags(entry));
            base.c((short)method);
            base.K(entry.hW());
            base.K((int) entry.V());
            long compressedSize = entry.s();
            
            // 4294967294 is 0xFFFFFFFE, so any value from 0xFFFFFFFF up is written as -1 and moved
            // to the Zip64 extra. Example: compressedSize 5000000000 writes -1 and adds 8 bytes;
            // with the 4-byte id and length, extraSize becomes 12.
            if (compressedSize > 4294967294L)
            {
               CheckZip64(entry);
               base.K(-1);
               extraSize += 8;
            }
            else
            {
               base.K((int) compressedSize);
            }
            long uncompressedSize = entry.I();
            
            if (uncompressedSize > 4294967294L)
            {
               CheckZip64(entry);
               base.K(-1);
               extraSize += 8;
            }
            else
            {
               base.K((int) uncompressedSize);
            }

            // The header offset gets no placeholder here; it is written after the attributes, as
            // -1 when it goes to the extra.
            long headerOffset = entry.hr();
            if (headerOffset > 4294967294L)
            {
               CheckZip64(entry);
               extraSize += 8;
            }

            
            if (extraSize > 0)
            {
               extraSize += 4;
            }

            byte[] nameBytes = EncodeString(entry.c());
            base.c(nameBytes.Length);
            byte[] extra = entry.hu();
            base.c(extra.Length + extraSize);
            byte[] entryComment = EncodeString(entry.ho());
            base.c(entryComment.Length);
            // Disk number start is 0, and internal attributes are 1 when hM() holds.
            base.c(0);
            base.c(entry.hM() ? 1 : 0);
            
            // A name ending in "/" must have bit 16 set in hT(), or an IOException is thrown.
            if (entry.c().EndsWith("/", StringComparison.Ordinal) && (entry.hT() & 16) == 0)
            {
               throw new IOException("Mismatch in directory attribute.");
            }
            
            base.K(entry.hT());
            
            if (headerOffset > 4294967294L)
            {
               base.K(-1);
            }
            else
            {
               base.K((int) headerOffset);
            }
            
            gpn.wk(nameBytes, 0, nameBytes.Length);
            
            // Zip64 extra: id 1, data length extraSize - 4, then uncompressed size, compressed
            // size and offset in that order, each only when it is over the limit.
            if (extraSize > 0)
            {
               base.c(1);
               base.c(extraSize - 4);
               
               if (uncompressedSize > 4294967294L)
               {
                  base.P(uncompressedSize);
               }
               if (compressedSize > 4294967294L)
               {
                  base.P(compressedSize);
               }
               if (headerOffset > 4294967294L)
               {
                  base.P(headerOffset);
               }
            }
            
            gpn.wk(extra, 0, extra.Length);
            gpn.wk(entryComment, 0, entryComment.Length);
            // 46 is the fixed header size; for example, an 8-byte name with no extra or comment
            // adds 54.
            directorySize += 46 + nameBytes.Length + extraSize + extra.Length + entryComment.Length;
         }
         
         if (zip64)
         {
            h(entries.Count, directorySize);
         }
         
         base.K(0x6054B50);
         base.c(0);
         base.c(0);
         // Counts of 65534 or more are written as -1 in both 16-bit fields; the Zip64 record
         // holding the real count exists only when zip64 is set.
         int count = ((entries.Count >= 65534) ? -1 : entries.Count);
         base.c((short)count);
         base.c((short)count);
         base.K(directorySize);
         // The directory offset is written as -1 once gxg exceeds 4200000000, leaving the real
         // value to the Zip64 records.
         int directoryOffset = (gxg > 4200000000L) ? -1 : ((int)gxg);
         base.K(directoryOffset);
         base.c(commentBytes.Length);
         gpn.wk(commentBytes, 0, commentBytes.Length);
         gpn.HY();
         // A null list marks the archive as finished for J, V, MZ and HA.
         entries = null;
      }
      /// <summary>
      /// Async twin of MZ with the same layout and checks; it awaits P() and gpn.Hk().
      /// </summary>
      public override async Task HA()
      {
         if (entries == null)
         {
            return;
         }
         
         if (currentEntry != null)
         {
            await this.P();
         }
         
         byte[] commentBytes = EncodeString(archiveComment);
         int directorySize = 0;
         
         for (int i = 0; i < entries.Count; i++)
         {
            var entry = (oVw) entries[i];
            int extraSize = 0;
            int method = entry.r();
            ((oCl)this).K(33639248);
            ((oCl)this).c(entry.hG());
            ((oCl)this).c(entry.hG());
            ((oCl)this).c(GetFlags(entry));
            ((oCl)this).c((short)method);
            ((oCl)this).K(entry.hW());
            ((oCl)this).K((int)entry.V());
            long compressedSize = entry.s();
            if (compressedSize > 4294967294L)
            {
               CheckZip64(entry);
               ((oCl)this).K(-1);
               extraSize += 8;
            }
            else
            {
               ((oCl)this).K((int)compressedSize);
            }
            long uncompressedSize = entry.I();
            if (uncompressedSize > 4294967294L)
            {
               CheckZip64(entry);
               ((oCl)this).K(-1);
               extraSize += 8;
            }
            else
            {
               ((oCl)this).K((int)uncompressedSize);
            }
            long headerOffset = entry.hr();
            if (headerOffset > 4294967294L)
            {
               CheckZip64(entry);
               extraSize += 8;
            }
            if (extraSize > 0)
            {
               extraSize += 4;
            }
            byte[] nameBytes = EncodeString(entry.c());
            ((oCl)this).c(nameBytes.Length);
            byte[] extra = entry.hu();
            ((oCl)this).c(extra.Length + extraSize);
            byte[] entryComment = EncodeString(entry.ho());
            ((oCl)this).c(entryComment.Length);
            ((oCl)this).c(0);
            ((oCl)this).c(entry.hM() ? 1 : 0);
            if (entry.c().EndsWith("/", StringComparison.Ordinal) && (entry.hT() & 16) == 0)
            {
               throw new IOException("Mismatch in directory attribute.");
            }
            ((oCl)this).K(entry.hT());
            if (headerOffset > 4294967294L)
            {
               ((oCl)this).K(-1);
            }
            else
            {
               ((oCl)this).K((int)headerOffset);
            }

            await gpn.wd(nameBytes, 0, nameBytes.Length);

            if (extraSize > 0)
            {
               ((oCl)this).c(1);
               ((oCl)this).c(extraSize - 4);
               if (uncompressedSize > 4294967294L)
               {
                  ((oCl)this).P(uncompressedSize);
               }
               if (compressedSize > 4294967294L)
               {
                  ((oCl)this).P(compressedSize);
               }
               if (headerOffset > 4294967294L)
               {
                  ((oCl)this).P(headerOffset);
               }
            }

            await gpn.wd(extra, 0, extra.Length);
            await gpn.wd(entryComment, 0, entryComment.Length);
            directorySize += 46 + nameBytes.Length + extraSize + extra.Length + entryComment.Length;
         }
         
         if (zip64)
         {
            h(entries.Count, directorySize);
         }
         
         ((oCl)this).K(101010256);
         ((oCl)this).c(0);
         ((oCl)this).c(0);
         int count = ((entries.Count < 65534) ? entries.Count : (-1));
         ((oCl)this).c((short)count);
         ((oCl)this).c((short)count);
         ((oCl)this).K(directorySize);
         int directoryOffset = ((gxg > 4200000000L) ? (-1) : ((int)gxg));
         ((oCl)this).K(directoryOffset);
         ((oCl)this).c(commentBytes.Length);
         await gpn.wd(commentBytes, 0, commentBytes.Length);
         await gpn.Hk();
         entries = null;
      }
      /// <summary>
      /// HA runs first, and gpn.Hd() runs even if HA throws.
      /// </summary>
      public override async Task Hw()
      {
         try
         {
            await this.HA();
         }
         finally
         {
            gpn.Hd();
         }
      }
   }
}
