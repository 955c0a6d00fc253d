/*
 * Builds, scans and edits a zip archive for a list of file entries held in base.O, with the
 * settings (compression method, passwords, offsets, encoding, size flags) kept as fields.
 * Compression runs through EG (async) or Er (sync): each sets up one writer in ngb, then calls EH
 * or Ev per selected index, and those call L or R to write one entry's header and data. Scanning
 * runs through Ea or Ef: each opens the reader in nfs from a stream, a byte array or a file name,
 * and rebuilds base.O in archive order with LoadEntries. Extraction (Cy, CB), password checks
 * (fD), append (s), delete (ff) and update (fX) all use that scan, so base.O indices must match
 * nfs entry indices. Most operations come in sync and async pairs that mirror each other step for
 * step.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.Sockets;

using nsoftware.Async;
namespace ipw240P {
   #pragma warning disable CS1591
   /// <summary>
   /// Implements dWJ through yf. EG and Er pass this instance as the dWJ argument to a dTL writer
   /// only when W is true.
   /// </summary>
   internal class dkF : dPe,dWJ {
      /// <summary>
      /// Reader over the current archive. Ea/Ef replace it on every scan, and the append path s()
      /// replaces it with dTT instances. z() and QN call q() on it, but the reference itself stays
      /// set afterwards.
      /// </summary>
      protected internal dTy nfs;

      #region dWJ Members

      /// <summary>
      /// Forwards the written block and its length to Mr, together with the archive name mud and
      /// the running byte count mub. The buffer contents are passed on unchanged.
      /// </summary>
      public void yf(byte[] buffer, int offset, int length) {
         Mr(buffer, length, mud, mub);
      }

      #endregion

      public string g() {
         return tempPath;
      }

      public void b(string value) {
         tempPath = value;
      }

      /// <summary>
      /// Stored offset handed to each new writer through ngb.Cr(J()) in EG/Er. QU and Qj reset it
      /// to 0.
      /// </summary>
      public void X(long value) {
         startingOffset = value;
      }

      public long J() {
         return startingOffset;
      }

      public bool m() {
         return inheritPermissions;
      }

      /// <summary>
      /// Read and written by the "InheritPermissions" config key. s() also copies it into the
      /// helper archive it builds.
      /// </summary>
      public void h(bool value) {
         inheritPermissions = value;
      }

      /// <summary>
      /// A null value is stored as the empty string, so later password.Equals("") tests never see
      /// null. The new value is pushed to every entry already in base.O via kB. Entries created
      /// later by LoadEntries receive it there.
      /// </summary>
      public virtual void m(string value) {
         password = (value == null) ? (string)"" : value;
         for (int i = 0; i < base.O.Count; i++) {
            ((dPH) base.O[i]).kB(password);
         }
      }

      public bool F() {
         return enableDeleteFileEvents;
      }

      /// <summary>
      /// When true (the default), EG/Er finish and release the writer at the end of each call. When
      /// false, the writer stays in ngb and compressStage becomes 1, so the next call adds more
      /// entries to the same output.
      /// </summary>
      public bool k() {
         return closeArchiveAfterCompress;
      }

      public void R(bool value) {
         closeArchiveAfterCompress = value;
      }

      /// <summary>
      /// Chooses the compressor in n() and the method code in R/L. Value 0 maps to code 8, 1 to 98
      /// and 2 to 12. Any other value gets a dWT compressor in n(), and R/L's switch sets no method
      /// code for it.
      /// </summary>
      public int R() {
         return compressionMethod;
      }

      public void g(int value) {
         compressionMethod = value;
      }

      /// <summary>
      /// Passed with maximumModelOrder to the dkx compressor that n() builds for method 1. The
      /// default is 64.
      /// </summary>
      public int i() {
         return subAllocSize;
      }

      public void J(int value) {
         subAllocSize = value;
      }

      public int o() {
         return maximumModelOrder;
      }

      public void P(int value) {
         maximumModelOrder = value;
      }

      /// <summary>
      /// String S is handed to each new writer via CG in EG/Er and to the dTT writer in s().
      /// LoadEntries overwrites it with the scanned archive's j value.
      /// </summary>
      public string X() {
         return S;
      }

      /// <summary>
      /// Null is normalised to the empty string, as in the password setter.
      /// </summary>
      public void k(string value) {
         if (value == null) value = "";
         S = value;
      }

      /// <summary>
      /// Returns the live collection itself, so changes made by callers affect this instance
      /// directly.
      /// </summary>
      public override dSJ Ev() {
         return base.O;
      }

      /// <summary>
      /// Adds one new dkQ. LoadEntries calls this once per archive entry right before filling index
      /// i, which keeps the indices aligned.
      /// </summary>
      protected internal override void EZ() {
         base.O.Add((object) new dkQ());
      }

      /// <summary>
      /// Turns a password into bytes for nfs.Ca, as used by Cp. An empty password gives a
      /// zero-length array. Otherwise dxa.so is used when mtm is empty, and dxa.sg with mtm as the
      /// second argument when it is not.
      /// </summary>
      private byte[] GetPasswordBytes(string value) {
         if (value.Equals("")) return new byte[0];
         else if (mtm.Equals("")) return dxa.so(value);
         else return dxa.sg(value, mtm);
      }

      /// <summary>
      /// Flag nft is stamped onto every written entry through entry.gY(V()) in R and L.
      /// </summary>
      public void e(bool value) {
         nft = value;
      }

      public bool V() {
         return nft;
      }

      /// <summary>
      /// Flag u is checked in EG/Er: with a global password and streamed output (W true or mtr
      /// set), a false u stops the run with error 106.
      /// </summary>
      public void l(bool value) {
         u = value;
      }

      public bool d() {
         return u;
      }

      /// <summary>
      /// Sets q and pushes the same value to every current entry via q(value). R and L also use q
      /// in place of the per-file generateUniqueKeys whenever a global password is set.
      /// </summary>
      public void z(bool value) {
         q = value;
         for (int i = 0; i < base.O.Count; i++) {
            ((dPH) base.O[i]).q(value);
         }
      }

      public bool e() {
         return q;
      }

      /// <summary>
      /// Clearing archiveBytes after the base call makes later scans read from mts or the file name
      /// mud. It also lifts the in-memory checks in s(), ff and fX.
      /// </summary>
      public override void CN(string value) {
         base.CN(value);
         archiveBytes = null;
      }

      /// <summary>
      /// Handles one config key. config.u tests the key name, and config.Dj() selects read mode,
      /// which returns the current value as text. Otherwise the parsed value (DE long, DB bool, Dp
      /// int, Dy string) is applied and "" is returned at the end. Keys prefixed "Files." address
      /// base.O[config.QZ()]. Unmatched keys go to base.H.
      /// </summary>
      protected internal override async Task<string> H(dxV config) {
         if (config.u("StartingOffset")) {
            if (config.Dj()) return J().ToString() ?? "";
            X(config.DE());
         } else if (config.u("markastext")) {
            if (config.Dj()) return V().ToString() ?? "";
            e(config.DB());
         } else if (config.u("writetoprogressevent")) {
            if (config.Dj()) return ((dPu)this).o().ToString() ?? "";
            i(config.DB());
         } else if (config.u("enablestreamingencryption")) {
            if (config.Dj()) return d().ToString() ?? "";
            l(config.DB());
         } else if (config.u("aesgenerateuniquekeys")) {
            if (config.Dj()) return e().ToString() ?? "";
            z(config.DB());
         } else if (config.u("ignoreversion")) {
            if (config.Dj()) return ignoreVersion.ToString() ?? "";
            ignoreVersion = config.DB();
         } else if (config.u("Files.CompressionLevel")) {
            // The read path needs QZ() below the entry count. A read with a larger index does not
            // return here but continues to the setter line at that index.
            if (config.Dj() && config.QZ() < base.O.Count)
               return ((dkQ)base.O[config.QZ()]).R().ToString() ?? "";
            ((dkQ)base.O[config.QZ()]).u(config.Dp());
         } else if (config.u("Files.Salt")) {
            // Both directions use a length of 8. A read passes the entry's ts() bytes through
            // dxa.h(8, …) and formats them with dxa.sD. A write parses the text with dxa.se and
            // sizes it with dxa.c(8, …) before storing it via kq.
            if (config.Dj() && config.QZ() < base.O.Count) {
               byte[] currentSalt = ((dkQ)base.O[config.QZ()]).ts();
               return dxa.sD(dxa.h(8, currentSalt));
            }
            byte[] newSalt = dxa.c(8, dxa.se(config.Dy()));
            ((dkQ)base.O[config.QZ()]).kq(newSalt);
            newSalt = null;
         } else if (config.u("UseFileModifiedByte")) {
            if (config.Dj()) return useFileModifiedByte.ToString() ?? "";
            useFileModifiedByte = config.DB();
         } else if (config.u("InheritPermissions")) {
            if (config.Dj()) return inheritPermissions.ToString() ?? "";
            inheritPermissions = config.DB();
         } else if (config.u("CompressionMethod")) {
            if (config.Dj()) return R().ToString() ?? "";
            g(config.Dp());
         } else if (config.u("SubAllocSize")) {
            if (config.Dj()) return i().ToString() ?? "";
            J(config.Dp());
         } else if (config.u("MaximumModelOrder")) {
            if (config.Dj()) return o().ToString() ?? "";
            P(config.Dp());
         } else if (config.u("BlockSize")) {
            if (config.Dj()) return blockSize.ToString() ?? "";
            blockSize = config.Dp();
         } else if (config.u("CloseArchiveAfterCompress")) {
            if (config.Dj()) return k().ToString() ?? "";
            R(config.DB());
         } else if (config.u("Files.FileHash")) {
            // Read-only key: outside read mode, or with an out-of-range index, nothing changes and
            // "" is returned.
            if (config.Dj() && config.QZ() < base.O.Count)
               return ((dkQ)base.O[config.QZ()]).tQ();
         } else if (config.u("forceZip64Format")) {
            if (config.Dj()) return forceZip64.ToString() ?? "";
            forceZip64 = config.DB();
         } else if (config.u("usePlatformCompressionApi")) {
            if (config.Dj()) return usePlatformCompressionApi.ToString() ?? "";
            usePlatformCompressionApi = config.DB();
         } else if (config.u("EnableDeleteFileEvents")) {
            if (config.Dj()) return enableDeleteFileEvents.ToString() ?? "";
            enableDeleteFileEvents = config.DB();
         } else if (config.u("VerifyPassword")) {
            // Read-only key that runs fD on the entry index. A negative index makes fD test every
            // entry, and the result comes back as "True" or "False".
            if (config.Dj()) {
               int chk = config.QZ();
               bool status = await fD(chk);
               return status.ToString() ?? "";
            }
         } else if (config.u("UseIBM437AsDefaultEncoding")) {
            if (config.Dj()) return useIBM437AsDefaultEncoding.ToString() ?? "";
            useIBM437AsDefaultEncoding = config.DB();
         } else if (config.u("TempPath")) {
            // A null tempPath is reported as "". Writing stores the text as given.
            if (config.Dj()) return tempPath ?? "";
            tempPath = config.Dy();
         } else {
            string result = await base.H(config);
            return result;
         }
         return "";
      }

      #region ip_config control
      /// <summary>
      /// When non-empty, Ea/Ef read the archive from these bytes (unless mts is set), and s(), ff
      /// and fX refuse to run.
      /// </summary>
      private byte[] archiveBytes = null;
      protected internal string S = "";
      internal bool nft  = false;
      internal bool u  = false;
      internal bool q  = false;
      private bool ignoreVersion  = false;
      private bool useFileModifiedByte  = false;
      private bool inheritPermissions  = false;
      private string password  = "";
      /// <summary>
      /// Used by R/L as the encryption algorithm whenever the global password is non-empty,
      /// replacing the per-file value.
      /// </summary>
      private int encryptionAlgorithm  = 0;
      private long startingOffset  = 0;
      private int compressionMethod  = 0;
      private int subAllocSize  = 64;
      private int maximumModelOrder  = 16;
      private int blockSize  = 9;
      private bool closeArchiveAfterCompress  = true;
      /// <summary>
      /// Value 0 means the next EG/Er call must create a new writer. Value 1 means ngb is still
      /// open from an earlier call and is reused through b(). It returns to 0 after a closing pass,
      /// on any error, and in QU/Qj.
      /// </summary>
      private int compressStage  = 0;
      private bool forceZip64  = false;
      private bool useIBM437AsDefaultEncoding  = true;
      /// <summary>
      /// Set only by LoadEntries and cleared by QU/Qj. fX refuses to run without it, and fD
      /// triggers a scan when it is false.
      /// </summary>
      private bool archiveScanned  = false;
      private bool enableDeleteFileEvents  = false;
      private bool usePlatformCompressionApi  = false;
      private string tempPath  = null;
      /// <summary>
      /// Writer for the compress run in progress. It is kept between EG/Er calls only while
      /// compressStage is 1.
      /// </summary>
      internal dTx ngb = null;
      #endregion

      /// <summary>
      /// The owner is kept in mtx only when it is a dWP. k(int, string[]) relies on that cast to
      /// reach the owner's password handler, and the dTy/dTT readers receive mtx as well.
      /// </summary>
      public dkF(object owner, object parent) : base(parent) {
         if (owner is dWP)  {
            mtx = (dWP) owner;
         }
      }

      /// <summary>
      /// Reads the whole source once through a dML checksum, in blocks of dPu.mtw, until a read
      /// returns -1. A file path gets its own dST that is released with yD(). A stream instead has
      /// its byte count totalled and is moved back by yD(-total), so R's copy loop rereads the same
      /// bytes. For example, 300000 bytes read gives yD(-300000). A stream whose pM() is false
      /// raises error 106.
      /// </summary>
      private long ComputeChecksum(string fileName, dSy input) {
         if (input == null) {
            dST fileStream = new dST(fileName);
            byte[] buffer = new byte[dPu.mtw];
            int count = 0;
            dML checksum = new dML();
            while ((count = fileStream.a(buffer, 0, dPu.mtw)) != -1) checksum.jv(buffer, 0, count);
            fileStream.yD();
            return checksum.pE();
         } else {
            long total = 0;
            byte[] buffer = new byte[dPu.mtw];
            int count = 0;
            dML checksum = new dML();
            while ((count = input.a(buffer, 0, dPu.mtw)) != -1) {
               total += count;
               checksum.jv(buffer, 0, count);
            }
            input.yD(-total);
            if (!input.pM()) {
               throw new dxQ(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
            }
            return checksum.pE();
         }
      }

      /// <summary>
      /// Async twin of ComputeChecksum with the same two paths, reading through BB. The stream is
      /// rewound by the total byte count before the pM() test.
      /// </summary>
      private async Task<long> ComputeChecksumAsync(string fileName, dSy input) {
         if (input == null) {
            dST fileStream = new dST(fileName);
            byte[] buffer = new byte[dPu.mtw];
            int count = 0;
            dML checksum = new dML();
            while ((count = await fileStream.BB(buffer, 0, dPu.mtw)) != -1) checksum.jv(buffer, 0, count);
            fileStream.yD();
            return checksum.pE();
         }

         long total = 0;
         byte[] readBuffer = new byte[dPu.mtw];
         int read = 0;
         dML streamChecksum = new dML();
         while ((read = await input.BB(readBuffer, 0, dPu.mtw)) != -1) {
            total += read;
            streamChecksum.jv(readBuffer, 0, read);
         }
         input.yD(-total);
         if (!input.pM()) {
            throw new dxQ(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
         }
         return streamChecksum.pE();
      }

      /// <summary>
      /// Writes one entry: builds a dTr, writes its header, copies the data, and returns the entry.
      /// It returns null when the mtn flag stops the copy. Header flags must all be set before
      /// writer.Cx, because the header is written before any data. Ev and s() depend on the
      /// returned entry's sizes and hash.
      /// </summary>
      public dTr R(string name, string fileName, int attributes, string comment, dSy input, long modifiedTime, dTx writer, int fileEncryptionAlgorithm, string filePassword, bool generateUniqueKeys, int compressionLevel, bool readLocalFile, byte[] salt) {
         // The Mr progress call inside the copy loop happens only for dTc or dTT writers.
         bool reportProgress = writer is dTc || writer is dTT;
         dTr entry = new dTr(name);
         // A caller-supplied stream, or readLocalFile false, means the given modifiedTime is used.
         // Otherwise the time is read from the file at fileName through dxL.q().
         if (input != null || !readLocalFile) {
            entry.gs(modifiedTime);
         } else {
            entry.gs(new dxL(fileName).q());
         }
         entry.gX(attributes);
         entry.gD(comment);
         entry.gY(V());
         // A directory-style entry (fv true, or attribute bit 0x10 set) is written as a header
         // only: method 0, gm(10), both sizes zero. No data is copied and Qv is not called. For
         // example, attributes 0x30 has bit 0x10 set, so only the header is written.
         if (fv(fileName) || (attributes & 0x0010) == 16) {
            entry.Y(0);
            entry.gm(10);
            entry.A(0L);
            entry.o(0L);
            writer.Cx(entry);
         } else {
            // A negative level means "use the default I". Level 0 gets the same method 0 and
            // gm(10) as directories, but its data is still copied below.
            if (compressionLevel < 0) compressionLevel = I;
            entry.m(compressionLevel);
            if (compressionLevel == 0) {
               entry.Y(0);
               entry.gm(10);
            } else {
               // Only method 0 passes the level to the writer through CH. Methods 1 and 2 record
               // only their method code.
               switch (compressionMethod) {
                  case 0:
                     entry.Y(8);
                     writer.CH(compressionLevel);
                     break;
                  case 1:
                     entry.Y(98);
                     break;
                  case 2:
                     entry.Y(12);
                     break;
               }
            }
            // Encryption applies when either the global or the per-file password is set, and the
            // global one wins throughout. For example, password "" with filePassword "k1",
            // algorithm 3 and generateUniqueKeys false gives entry password "k1", gg(3) and
            // gU(false). A non-empty global password would instead bring in encryptionAlgorithm
            // and q.
            if (!password.Equals("") || !filePassword.Equals("")) {
               entry.gL(mtm);
               entry.gC(password.Equals("") ? filePassword : password);
               entry.z(true);
               entry.gU(password.Equals("") ? generateUniqueKeys : q);
               entry.gj(salt);
               fileEncryptionAlgorithm = password.Equals("") ? fileEncryptionAlgorithm : encryptionAlgorithm;
               // Algorithm 0 either stamps a checksum from a full pre-read of the data, or, when
               // useFileModifiedByte is set, marks the entry with t(true) and skips that extra
               // read.
               if (fileEncryptionAlgorithm == 0) {
                  if (!useFileModifiedByte) {
                     entry.s(ComputeChecksum(fileName, input));
                  } else {
                     entry.t(true);
                  }
               } else {
                  entry.gg(fileEncryptionAlgorithm);
               }
            }
            // Sources larger than 4,200,000,000 bytes set g(true) on the entry, using the stream
            // length or, for a file, dxL.o(). forceZip64 sets the same flag whatever the size.
            if (input != null) {
               if (input.Q.Length > 4200000000L) {
                  entry.g(true);
               }
            } else if (new dxL(fileName).o() > 4200000000L) {
               entry.g(true);
            }
            if (forceZip64) {
               entry.g(true);
            }
            writer.Cx(entry);
            // The local file is opened only when no stream was given and readLocalFile is true.
            // With no stream and readLocalFile false, no data is copied and the entry is closed
            // right after its header.
            if (input == null & readLocalFile) {
               input = new dST(fileName);
            }
            if (input != null) {
               System.Security.Cryptography.HashAlgorithm hash = null;
               // A hash object is created only when dxa.RR returns false for the name from
               // ((dPu)this).l(). A CryptographicException while creating it becomes error 300
               // carrying that name.
               if (!dxa.RR(((dPu)this).l())) {
                  try {
                     hash = VI.o(((dPu)this).l());
                  } catch (System.Security.Cryptography.CryptographicException) {
                     throw new dxQ(300, "Not supported hash algorithm:" + ((dPu)this).l());
                  }
               }
               byte[] buffer = new byte[dPu.mtw];
               int count = 0;
               try {
                  byte[] hashOutput = new byte[dPu.mtw];
                  // Each block read raises mub, is fed to the hash when it holds bytes, and is
                  // passed to the writer, with V(0) called after every block. The loop ends at end
                  // of data (-1) or as soon as the mtn flag is set.
                  while ((count = input.a(buffer, 0, dPu.mtw)) != -1 && !mtn) {
                     mub += count;
                     if (reportProgress) {
                        this.Mr(null, 0, mud, mub);
                     }
                     if (count > 0 && hash != null) {
                        try {
                           hash.TransformBlock(buffer, 0, count, hashOutput, 0);
                        } catch (System.Security.Cryptography.CryptographicException ex) {
                           throw new dxQ(301, "Error computing hash:" + dxQ.g(ex));
                        }
                     }
                     writer.I(buffer, 0, count);
                     V(0);
                  }
                  if (hash != null) {
                     try {
                        // A zero-length final block from Md.bfx closes the hash. The finished
                        // digest is then stored on the entry through V.
                        hash.TransformFinalBlock(Md.bfx, 0, 0);
                     } catch (System.Security.Cryptography.CryptographicException ex) {
                        throw new dxQ(301, "Error computing hash:" + dxQ.g(ex));
                     }
                     entry.V(hash.Hash);
                  }
               } finally {
                  // yD() is called on the source whether the copy finished, stopped on mtn or
                  // threw.
                  input.yD();
               }
            }
            // Returning null before Qv leaves the entry unfinished. Ev/EH test mtn before reading
            // the result, so they never use this null.
            if (mtn) {
               return null;
            }
            writer.Qv();
         }
         return entry;
      }

      /// <summary>
      /// Async twin of R with the same steps and flags. It uses Cv, Bj, jr and QH on the writer and
      /// ComputeChecksumAsync for the pre-read.
      /// </summary>
      public async Task<dTr> L(string name, string fileName, int attributes, string comment, dSy input, long modifiedTime, dTx writer, int fileEncryptionAlgorithm, string filePassword, bool generateUniqueKeys, int compressionLevel, bool readLocalFile, byte[] salt) {
         bool reportProgress = writer is dTc || writer is dTT;
         dTr entry = new dTr(name);
         if (input != null || !readLocalFile) {
            entry.gs(modifiedTime);
         } else {
            entry.gs(new dxL(fileName).q());
         }
         entry.gX(attributes);
         entry.gD(comment);
         entry.gY(V());
         if (fv(fileName) || (attributes & 0x0010) == 16) {
            entry.Y(0);
            entry.gm(10);
            entry.A(0L);
            entry.o(0L);
            await writer.Cv(entry);
         } else {
            if (compressionLevel < 0) compressionLevel = I;
            entry.m(compressionLevel);
            if (compressionLevel == 0) {
               entry.Y(0);
               entry.gm(10);
            } else {
               int mtype = compressionMethod;
               switch (mtype) {
                  case 0:
                     entry.Y(8);
                     writer.CH(compressionLevel);
                     break;
                  case 1:
                     entry.Y(98);
                     break;
                  case 2:
                     entry.Y(12);
                     break;
               }
            }
            if (!password.Equals("") || !filePassword.Equals("")) {
               entry.gL(mtm);
               entry.gC(password.Equals("") ? filePassword : password);
               entry.z(true);
               entry.gU(password.Equals("") ? generateUniqueKeys : q);
               entry.gj(salt);
               fileEncryptionAlgorithm = password.Equals("") ? fileEncryptionAlgorithm : encryptionAlgorithm;
               if (fileEncryptionAlgorithm == 0) {
                  // The branches are in the opposite order from R, but the outcome matches:
                  // t(true) when useFileModifiedByte is set, otherwise a checksum pre-read.
                  if (useFileModifiedByte) {
                     entry.t(true);
                  } else {
                     entry.s(await ComputeChecksumAsync(fileName, input));
                  }
               } else {
                  entry.gg(fileEncryptionAlgorithm);
               }
            }
            if (input != null) {
               if (input.Q.Length > 4200000000L) {
                  entry.g(true);
               }
            } else if (new dxL(fileName).o() > 4200000000L) {
               entry.g(true);
            }
            if (forceZip64) {
               entry.g(true);
            }
            await writer.Cv(entry);
            if (input == null & readLocalFile) {
               input = new dST(fileName);
            }
            if (input != null) {
               System.Security.Cryptography.HashAlgorithm hash = null;
               if (!dxa.RR(((dPu)this).l())) {
                  try {
                     hash = VI.o(((dPu)this).l());
                  } catch (System.Security.Cryptography.CryptographicException) {
                     throw new dxQ(300, "Not supported hash algorithm:" + ((dPu)this).l());
                  }
               }
               byte[] buffer = new byte[dPu.mtw];
               int count = 0;
               try {
                  byte[] hashOutput = new byte[dPu.mtw];
                  while ((count = await input.BB(buffer, 0, dPu.mtw)) != -1 && !mtn) {
                     mub += count;
                     if (reportProgress) {
                        this.Mr(null, 0, mud, mub);
                     }
                     if (count > 0 && hash != null) {
                        try {
                           hash.TransformBlock(buffer, 0, count, hashOutput, 0);
                        } catch (System.Security.Cryptography.CryptographicException ex) {
                           throw new dxQ(301, "Error computing hash:" + dxQ.g(ex));
                        }
                     }
                     await writer.Bj(buffer, 0, count);
                     await this.jr(0);
                  }
                  if (hash != null) {
                     try {
                        hash.TransformFinalBlock(Md.bfx, 0, 0);
                     } catch (System.Security.Cryptography.CryptographicException ex) {
                        throw new dxQ(301, "Error computing hash:" + dxQ.g(ex));
                     }
                     entry.V(hash.Hash);
                  }
               } finally {
                  input.yD();
               }
            }
            if (mtn) {
               return null;
            }
            await writer.QH();
         }
         return entry;
      }

      /// <summary>
      /// Compresses base.O[index] into the given writer. It settles the skip decision, fills in
      /// attributes from the local file, resolves the password, calls R with the entry's own
      /// settings, and copies the written sizes and hash back onto the entry before calling
      /// u(index).
      /// </summary>
      protected internal virtual void Ev(int index, dTx writer) {
         // Skip is a one-element array so that P(index, skip) can change the decision. A path
         // rejected by base.l forces it true and reports code 136 first.
         bool[] skip = { s(((dPH)base.O[index]).e(), index) };
         if (!base.l(index)) {
            skip[0] = true;
            V("File has relative path outside the root folder.", 136, index, ((dPH)base.O[index]).s(), true);
         }
         P(index, skip);
         if (skip[0]) return;
         // Attributes are re-read from disk only for entries without a stream (tb() null) whose
         // e() path passes fv.
         if (((dPH)base.O[index]).tb() == null && fv(((dPH)base.O[index]).e())) {
            int fileAttributes = V(new dxL(((dPH)base.O[index]).e()), true);
            ((dPH)base.O[index]).w(fileAttributes);
         }
         int attributes = ((dPH)base.O[index]).g();
         string filePassword = ((dPH)base.O[index]).ti();
         if (filePassword == null) filePassword = "";
         // A one-element array lets k and the owner's handler replace the password. The
         // replacement is used only if it differs from the entry's own value.
         string[] passwordRef = { filePassword };
         k(index, passwordRef);
         if (!filePassword.Equals(passwordRef[0])) {
            filePassword = passwordRef[0];
         }
         dTr entry = R(((dPH)base.O[index]).s(), ((dPH)base.O[index]).e(), attributes, ((dPH)base.O[index]).i(), ((dPH)base.O[index]).tb(), dxI.i(((dPH)base.O.m(index)).m()), writer, ((dPH)base.O[index]).tt(), filePassword, ((dPH)base.O[index]).Y(), ((dPH)base.O[index]).R(), ((dPH)base.O[index]).h(), ((dPH)base.O[index]).ts());
         // Results are copied back only when the run was not stopped, which is also the only case
         // where R returns a non-null entry.
         if (!mtn) {
            ((dPH)base.O[index]).t(entry.l());
            ((dPH)base.O[index]).g(entry.s());
            ((dPH)base.O[index]).R(entry.X());
            ((dPH)base.O[index]).V(true);
            ((dPH)base.O[index]).ki(entry.e());
            u(index);
         }
      }

      /// <summary>
      /// Async twin of Ev that calls L in place of R. The skip, attribute, password and copy-back
      /// steps are the same.
      /// </summary>
      protected internal virtual async Task EH(int index, dTx writer) {
         bool[] skip = { s(((dPH)base.O[index]).e(), index) };
         if (!base.l(index)) {
            skip[0] = true;
            V("File has relative path outside the root folder.", 136, index, ((dPH)base.O[index]).s(), true);
         }
         P(index, skip);
         if (skip[0]) return;
         if (((dPH)base.O[index]).tb() == null && fv(((dPH)base.O[index]).e())) {
            int fileAttributes = V(new dxL(((dPH)base.O[index]).e()), true);
            ((dPH)base.O[index]).w(fileAttributes);
         }
         int attributes = ((dPH)base.O[index]).g();
         string filePassword = ((dPH)base.O[index]).ti();
         if (filePassword == null) filePassword = "";
         string[] passwordRef = { filePassword };
         k(index, passwordRef);
         if (!filePassword.Equals(passwordRef[0])) {
            filePassword = passwordRef[0];
         }
         dTr entry = await L(((dPH)base.O[index]).s(), ((dPH)base.O[index]).e(), attributes, ((dPH)base.O[index]).i(), ((dPH)base.O[index]).tb(), dxI.i(((dPH)base.O.m(index)).m()), writer, ((dPH)base.O[index]).tt(), filePassword, ((dPH)base.O[index]).Y(), ((dPH)base.O[index]).R(), ((dPH)base.O[index]).h(), ((dPH)base.O[index]).ts());
         if (!mtn) {
            ((dPH)base.O[index]).t(entry.l());
            ((dPH)base.O[index]).g(entry.s());
            ((dPH)base.O[index]).R(entry.X());
            ((dPH)base.O[index]).V(true);
            ((dPH)base.O[index]).ki(entry.e());
            u(index);
         }
      }

      /// <summary>
      /// Exact, case-sensitive match against each entry's s() name in base.O order, returning on
      /// the first hit. s() calls it on the helper archive once per candidate file.
      /// </summary>
      public bool fb(string name) {
         for (int i = 0; i < base.O.Count; i++)
            if (((dPH) base.O[i]).s().Equals(name)) return true;
         return false;
      }

      /// <summary>
      /// Appends the files in base.O to the existing archive file mud. It loads the archive's
      /// entries into a helper dkF, decides per file whether to write, rename or overwrite, and
      /// removes overwritten entries first. It then writes through a dTT writer, finishes it, and
      /// rescans. Busy, in-memory and streamed archives are refused, and so is a missing archive
      /// file.
      /// </summary>
      public async Task s() {
         if (((dPu)this).s())
            base.k(125, "Component is busy.");

         if (archiveBytes != null && archiveBytes.Length != 0) {
            base.k(121, "Append not supported for in-memory archives.");
         } else if (mts != null) {
            base.k(121, "Append not supported for streamed archives.");
         } else if (mud.Length == 0) {
            base.k(121, "Append not supported for in-memory archives.");
         } else if (!new dxL(mud).n()) {
            base.k(119, "A valid archive filename must be specified.");
         }
         bool fin = false;
         try {
            // Load the entries of the existing archive into a separate instance
            dkF archive = new dkF(mtx, new Object());

            archive.h(m());
            ((dPe)archive).g(c());
            archive.CN(((dPu)this).e());

            if (((dPu)this).s())
               base.k(125, "Component is busy.");

            // Both branches open a fresh dTT on mud and load the helper from it. Only the else
            // branch also sets Q to 1.
            if (((dPu)this).Q == 1 && !nfs.LR()) {
               nfs = new dTT(mud, n(), mtm, mtx);
               archive.LoadEntries(nfs);
            }
            else {
               ((dPu)this).Q = 1;
               nfs = new dTT(mud, n(), mtm, mtx);
               archive.LoadEntries(nfs);
            }

            // Decide which files need to be written and which archive entries are replaced.
            bool[] toWrite = new bool[base.O.Count];
            // Sized by nfs.f, the existing archive's entry count, and indexed like nfs.TM(ix).
            bool[] toReplace = new bool[nfs.f];
            bool replacing = false;
            int writeCount = 0;

            // muc totals the bytes still to be written and drives the large-archive check below.
            // mub restarts the running count used for progress.
            muc = 0;
            mub = 0;
            for (int i = 0; i < base.O.Count; i++) {
               toWrite[i] = false;

               if (!((dPe)this).P(i)) {
                  dPH file = (dPH) base.O[i];

                  // if the local file exists, set the needed properties.
                  if (!file.t() && dxa.RR(file.e()) && file.tb() == null) {
                     file.e(false);
                     if (file.s().EndsWith("/", System.StringComparison.Ordinal) || file.s().EndsWith("\\", System.StringComparison.Ordinal))
                        file.w(file.g() | 0x10);
                     // A zero time stamp is replaced by the current time from dxS.V(), converted
                     // through dxI.F.
                     if (file.m() == 0) {
                        long now = dxS.V();
                        now = dxI.F(now);
                        file.X(now);
                     }
                  } else {
                     file.e(true);
                  }
                  // Writing starts from !file.h(). A name missing from the archive is always
                  // written. For a name already there, q lets the handler rename the file or
                  // confirm the overwrite, with ((dPu)this).J as the starting answer. A rename
                  // wins over an overwrite. If neither happens, code 133 is reported whenever
                  // write is still false.
                  bool write = !file.h();
                  if (!file.t() && !s(file.e(), i)) {
                     if (!archive.fb(file.s())) {
                        write = true;
                     } else {
                        string entryName = file.s();
                        string[] nameRef = { entryName };
                        bool[] overwriteRef = { ((dPu) this).J };
                        q(nameRef, overwriteRef);
                        bool renamed = !entryName.Equals(nameRef[0]);
                        bool overwrite = overwriteRef[0];
                        if (overwrite | renamed) {
                           if (renamed) {
                              write = true;
                              file.A(nameRef[0]);
                           } else if (overwrite) {
                              write = true;
                              // Only the first archive entry with the same name is marked for
                              // replacement.
                              for (int ix = 0; ix < nfs.f; ix++) {
                                 if (entryName.Equals(nfs.TM(ix).J())) {
                                    toReplace[ix] = true;
                                    break;
                                 }
                              }
                              replacing = true;
                           }
                        }
                     }
                     if (!write) MG("File already exists in the archive.", 133, i, file.s());
                  }
                  // A file's size comes from its stream length when tb() is set, otherwise from
                  // th().
                  if (write) {
                     toWrite[i] = true;
                     if (file.tb() != null)
                        muc += file.tb().Q.Length;
                     else
                        muc += file.th();
                     writeCount++;
                  }
               }
            }

            // Entries being overwritten are removed from the archive before new files are added.
            if (replacing) {
               ((dPu)this).Q = 2;
               // Marked entries are removed through F before any new data is written. The reader
               // is then released and reopened on the shortened archive.
               await nfs.F(toReplace, archive);
               z();
               nfs = new dTT(mud, n(), mtm, mtx);
               ((dPu)this).Q = 1;
            }

            if (writeCount > 0)
            {
               ((dTT)nfs).CG(X());
               // The large flag (CS(true)) is set when the current archive size plus muc exceeds
               // 4,200,000,000. It is also set when the combined entry count passes 65534, for
               // example 65000 existing plus 600 new files.
               if (new dxL(mud).o() + muc > 4200000000L)
                  ((dTT) nfs).CS(true);

               // Total number of entries could exceed 65534
               if (base.O.Count + ((dPe)archive).O.Count > 65534)
                  ((dTT) nfs).CS(true);

               ((dPu)this).Q = 2;
               for (int i = 0; i < base.O.Count; i++) {
                  if (toWrite[i]) {
                     bool[] skip = new bool[1];
                     if (!((dPe)this).l(i)) {
                        skip[0] = true;
                        V("File has relative path outside the root folder.", 136, i, ((dPH)base.O[i]).s(), true);
                     }
                     P(i, skip);
                     if (skip[0]) continue;
                     dPH file = (dPH) base.O[i];
                     int attributes = file.g();
                     // Each file goes through L with an empty comment and its own stored password.
                     // The password prompt used by EH/Ev is not offered here.
                     await L(file.s(), file.e(), attributes, "", file.tb(), dxI.i(file.m()), (dTT)nfs, file.tt(), file.ti(), file.Y(), file.R(), file.h(), file.ts());
                     if (!mtn) {
                        file.V(true);
                        u(i);
                     }
                  }
               }
               // A stopped run ends the writer with k(). A complete run finishes it with Qr.
               if (mtn)
                  await ((dTT)nfs).k();
               else
                  await ((dTT)nfs).Qr();
            }
            // After the writer finishes, the reader is released and Q returns to 0. A complete run
            // rescans with Ea so base.O shows the merged archive, and mtn is cleared either way.
            z();
            fin = true;
            ((dPu)this).Q = 0;
            if (!mtn)
               await Ea();
            mtn = false;
         } catch (IOException ex) {
            e(ex);
         }
         finally {
            // Q is forced back to 0 unless it is 1. A failure before fin was set also releases the
            // reader, and an IOException from that goes to e.
            if (((dPu)this).Q != 1)
               ((dPu)this).Q = 0;
            if (!fin) {
               try {
                  z();
               }
               catch (IOException ex) {
                  e(ex);
               }
            }
         }
      }

      /// <summary>
      /// Deletes entries whose name matches pattern according to X, except those that also match
      /// mrv. The archive is rescanned first so base.O matches the reader's entries, and the flags
      /// are indexed by that order. The archive is scanned again afterwards unless the run was
      /// stopped.
      /// </summary>
      public async Task ff(string pattern) {
         if (((dPu)this).s())
            base.k(125, "Component is busy.");

         if (archiveBytes != null && archiveBytes.Length != 0) {
            base.k(122, "Delete not supported for in-memory archives.");
         }

         try {
            await Ea();

            await nfs.z();

            ((dPu)this).Q = 2;

            // true = delete
            bool[] delete = new bool[base.O.Count];

            // delete[i] is true only for a match on pattern combined with no match on mrv.
            for (int i = 0; i < base.O.Count; i++)
               delete[i] = X(((dPH)base.O[i]).s(), pattern, false) && !X(((dPH)base.O[i]).s(), mrv, false);

            await nfs.F(delete, this);

            ((dPu)this).Q = 1;

            if (!mtn)
               await Ea();

            mtn = false;
         } catch (IOException ex) {
            e(ex);
         }
         finally {
            if (((dPu)this).Q != 1)
               ((dPu)this).Q = 0;
         }
      }

      /// <summary>
      /// Updates entries matching pattern, but not mrv, from the settings on this instance's
      /// entries. It needs a prior scan and refuses in-memory archives. The copies taken before the
      /// rescan go to nfs.R along with flags computed on the rescanned list, so the two are paired
      /// by position.
      /// </summary>
      public async Task fX(string pattern) {
         if (((dPu)this).s())
            base.k(125, "Component is busy.");

         if (archiveBytes != null && archiveBytes.Length != 0) {
            base.k(122, "Delete not supported for in-memory archives.");
         }

         if (!archiveScanned) {
            base.k(116, "Please scan the archive first before updating.");
         }

         try {
            dSJ files = new dSJ();
            for (int i = 0; i < base.O.Count; i++) {
               try {
                  // Entries whose Clone throws are added as the original objects, so later changes
                  // to them also appear in files.
                  files.Add(((dPH) base.O[i]).Clone());
               } catch (Exception) {
                  files.Add((dPH)base.O[i]);
               }
            }

            await Ea();

            await nfs.z();

            ((dPu)this).Q = 2;

            bool[] update = new bool[base.O.Count];

            for (int i = 0; i < base.O.Count; i++)
               update[i] = X(((dPH)base.O[i]).s(), pattern, false) && !X(((dPH)base.O[i]).s(), mrv, false);

            await nfs.R(update, files, this);

            ((dPu)this).Q = 1;

            if (!mtn)
               await Ea();

            mtn = false;
         } catch (IOException ex) {
            e(ex);
         }
      }

      /// <summary>
      /// Builds a new compressor from compressionMethod on every call. Method 1 takes the model
      /// order and sub-allocation size, and method 2 takes blockSize. Values other than 1 and 2
      /// give a dWT, the same as 0.
      /// </summary>
      public dky n() {
         dky compressor;
         switch (compressionMethod) {
            case 0:
               compressor = new dWT();
               break;
            case 1:
               compressor = new dkx(o(), this.i());
               break;
            case 2:
               compressor = new dkP(this.blockSize);
               break;
            default:
               compressor = new dWT();
               break;
         }
         return compressor;
      }

      /// <summary>
      /// Async compress. On stage 0 it picks the writer type from W, mtr and the file name,
      /// configures the offset, S and the large flag, and checks the encryption-with-streaming
      /// rule. On stage 1 it reuses ngb after b(). It then writes every index with base.V[i] set,
      /// and finishes the writer if closeArchiveAfterCompress is true.
      /// </summary>
      public override async Task EG() {
         try {
            if (this.compressStage == 0) {
               if (!EH())
                  return;

               ((dPu)this).Q = 2;

               dxL archiveFile = mud.Equals("") ? (dxL)null : new dxL(mud);
               dky compressor = n();

               // Writer choice: with mtr set, a dTL over mtr (given this as dWJ only when W is
               // true). With W and no file name, a dTL with no stream. With W and a file, a dTL
               // over a dSx of the file. Otherwise a dTc over a dSL of the file opened "rw".
               if (W && mtr != null) {
                  ngb = new dTL(mtr, compressor, mtm, (dWJ)this);
               }
               else if (mtr != null) {
                  ngb = new dTL(mtr, compressor, mtm, (dWJ)null);
               } else if (W && archiveFile == null) {
                  ngb = new dTL((dSy)null, compressor, mtm, (dWJ)this);
               } else if (W) {
                  ngb = new dTL((dSy)new dSx(archiveFile), compressor, mtm, (dWJ)this);
               } else {
                  ngb = new dTc(new dSL(archiveFile, "rw"), compressor, mtm);
               }
               ngb.Cr(this.J());
               ngb.CO(true);
               ngb.CG(S);
               if (muc > 4200000000L || forceZip64)
                  ngb.CS(true);

               // The large flag is set at 65534 entries or more. For example, exactly 65534
               // entries sets it.
               if (!(base.O.Count < 65534))
                  ngb.CS(true);

               if (!password.Equals("") && (W || mtr != null)) {
                  if (!u) {
                     base.k(106, "Streaming not supported while encrypting zip files.");
                  }
               }

               // Keeping the writer open moves to stage 1, so the next call skips setup and
               // continues the same output.
               if (!this.k()) {
                  this.compressStage = 1;
               }
            } else {
               b();
            }

            for (int i = 0; i < base.O.Count; i++)
               if (base.V[i] && !mtn)
                  await this.EH(i, ngb);

            // When closing, Qr runs unless stopped. yD() is called when there is no mtr or when C
            // is true, and the stage returns to 0.
            if (this.k()) {
               if (!mtn)
                  await ngb.Qr();
               if (mtr == null || ((dPu)this).C) ngb.yD();
               ngb = null;
               this.compressStage = 0;
            }

         } catch (Exception ex) {
            // Any failure resets the stage and Q and tries yD() on the writer, ignoring errors
            // from that. IOExceptions go to e and dxQ errors are rethrown unchanged. Anything else
            // becomes error 700 with the type name, such as "Unknown exception type
            // (ArgumentException): …".
            this.compressStage = 0;
            try {
               if ((mtr == null || ((dPu)this).C) && ngb != null)
                  ngb.yD();
            }
            catch (Exception) { }
            ((dPu)this).Q = 0;

            if (ex is IOException) {
               e((IOException) ex);
            } else {
               if (ex is dxQ) {
                  throw (dxQ) ex;
               }

               string errMsg = ex.GetType().Name;
               String humanExceptionMessage = "Unknown exception type (" + errMsg + "): " + dxQ.g(ex);
               throw new dxQ(700, humanExceptionMessage);
            }
         }
         ((dPu)this).Q = 0;
         // A stopped run calls c() on dxL(mud), ignoring any error, and then QU() resets the
         // settings.
         if (mtn) {
            // close partial output and exit gracefully.
            try {new dxL(mud).c();} catch (Exception) {}
            await QU();
         }
      }

      /// <summary>
      /// Sync twin of EG that uses Ev, finishes the writer with QG, and resets with Qj after a
      /// stopped run.
      /// </summary>
      public override void Er() {
         try {
            if (this.compressStage == 0) {
               if (!EH())
                  return;

               ((dPu)this).Q = 2;

               dxL archiveFile = mud.Equals("") ? (dxL)null : new dxL(mud);
               dky compressor = n();

               if (W && mtr != null) {
                  ngb = new dTL(mtr, compressor, mtm, (dWJ)this);
               }
               else if (mtr != null) {
                  ngb = new dTL(mtr, compressor, mtm, (dWJ)null);
               } else if (W && archiveFile == null) {
                  ngb = new dTL((dSy)null, compressor, mtm, (dWJ)this);
               } else if (W) {
                  ngb = new dTL((dSy)new dSx(archiveFile), compressor, mtm, (dWJ)this);
               } else {
                  ngb = new dTc(new dSL(archiveFile, "rw"), compressor, mtm);
               }
               ngb.Cr(this.J());
               ngb.CO(true);
               ngb.CG(S);
               if (muc > 4200000000L || forceZip64)
                  ngb.CS(true);

               if (!(base.O.Count < 65534))
                  ngb.CS(true);

               if (!password.Equals("") && (W || mtr != null)) {
                  if (!u) {
                     base.k(106, "Streaming not supported while encrypting zip files.");
                  }
               }

               if (!this.k()) {
                  this.compressStage = 1;
               }
            } else {
               b();
            }

            for (int i = 0; i < base.O.Count; i++)
               if (base.V[i] && !mtn)
                  Ev(i, ngb);

            if (this.k()) {
               if (!mtn)
                  ngb.QG();
               if (mtr == null || ((dPu)this).C) ngb.yD();
               ngb = null;
               this.compressStage = 0;
            }

         } catch (Exception ex) {
            this.compressStage = 0;
            try {
               if ((mtr == null || ((dPu)this).C) && ngb != null)
                  ngb.yD();
            }
            catch (Exception) { }
            ((dPu)this).Q = 0;

            if (ex is IOException) {
               e((IOException) ex);
            } else {
               if (ex is dxQ) {
                  throw (dxQ) ex;
               }

               string errMsg = ex.GetType().Name;
               String humanExceptionMessage = "Unknown exception type (" + errMsg + "): " + dxQ.g(ex);
               throw new dxQ(700, humanExceptionMessage);
            }
         }
         ((dPu)this).Q = 0;
         if (mtn) {
            // close partial output and exit gracefully.
            try {new dxL(mud).c();} catch (Exception) {}
            Qj();
         }
      }

      /// <summary>
      /// Returns mtm unless dxa.RR(mtm) is true. In that case it returns "IBM437" when
      /// useIBM437AsDefaultEncoding is set (the default), otherwise mtm. The result goes to every
      /// dTy reader built in Ea/Ef.
      /// </summary>
      private string GetArchiveEncoding() {
         if (!dxa.RR(mtm)) {
            return mtm;
         }

         if (useIBM437AsDefaultEncoding){
            return "IBM437";
         }else {
            return mtm;
         }
      }

      private void LoadEntries(dTy archive) {
         base.O.Clear();
         for (int i = 0; i < archive.f; i++) {
            dTr entry = archive.TM(i);

            EZ();
            ((dPH) base.O.m(i)).X(dxI.F(entry.CA()));
            ((dPH) base.O[i]).A(c(entry.J()).Replace('\u00A0','á'));
            ((dPH) base.O[i]).c(t(entry.J()).Replace('\u00A0','á'));
            ((dPH) base.O[i]).g(entry.s());
            ((dPH) base.O[i]).R(entry.X());
            ((dPH) base.O[i]).w(entry.QP());
            ((dPH) base.O[i]).i(entry.Qs());
            ((dPH) base.O[i]).kB(password);
            ((dPH) base.O[i]).ke(entry.i());
            ((dPH) base.O[i]).t(entry.l());
            ((dPH) base.O[i]).kO(entry.QA() ? entry.Qf() : 0);
            ((dPH) base.O[i]).V(true);
         }
         S = archive.j;
         archiveScanned = true;
      }

      /// <summary>
      /// Async scan. It marks Q as 1 and releases any earlier reader. It opens a dTy from mts, then
      /// from the mud file (error 119 when mud is empty), or else from archiveBytes, then loads
      /// entries and calls o(). Q is left at 1 on success. Any failure clears base.O, calls
      /// ((dPu)this).m() and passes the exception to e.
      /// </summary>
      public override async Task Ea() {
         if (((dPu)this).s())
            base.k(125, "Component is busy.");

         ((dPu)this).Q = 1;

         try {
            if (nfs != null)
               this.z();

            if (mts != null) {
               nfs = new dTy(mts, GetArchiveEncoding(), mtx, ignoreVersion);
            } else if (archiveBytes == null || archiveBytes.Length == 0) {
               if (mud.Equals(""))
                  base.k(119, "A valid archive filename must be specified.");
               nfs = new dTy(mud, GetArchiveEncoding(), mtx, ignoreVersion);
            } else {
               nfs = new dTy(archiveBytes, GetArchiveEncoding(), mtx, ignoreVersion);
            }
            await nfs.c();
            nfs.Cf(usePlatformCompressionApi);
            this.LoadEntries(nfs);
            nfs.o();
         } catch (Exception exc) {
            base.O.Clear();
            ((dPu)this).m();
            e(exc);
         }
      }

      /// <summary>
      /// Sync twin of Ea that opens the reader with n() in place of awaiting c().
      /// </summary>
      public override void Ef() {
         if (((dPu)this).s())
            base.k(125, "Component is busy.");

         ((dPu)this).Q = 1;

         try {
            if (nfs != null)
               this.z();

            if (mts != null) {
               nfs = new dTy(mts, GetArchiveEncoding(), mtx, ignoreVersion);
            } else if (archiveBytes == null || archiveBytes.Length == 0) {
               if (mud.Equals(""))
                  base.k(119, "A valid archive filename must be specified.");
               nfs = new dTy(mud, GetArchiveEncoding(), mtx, ignoreVersion);
            } else {
               nfs = new dTy(archiveBytes, GetArchiveEncoding(), mtx, ignoreVersion);
            }
            nfs.n();
            nfs.Cf(usePlatformCompressionApi);
            this.LoadEntries(nfs);
            nfs.o();
         } catch (Exception exc) {
            base.O.Clear();
            ((dPu)this).m();
            e(exc);
         }
      }

      /// <summary>
      /// Loads the entry's own password into the reader before it is read. An empty password leaves
      /// the reader's previous password in place.
      /// </summary>
      protected internal override void Cp(int index) {
         string filePassword = ((dPH) base.O[index]).ti();
         if (!filePassword.Equals(""))
            nfs.Ca(this.GetPasswordBytes(filePassword));
      }

      protected internal override void EI() {
         nfs.t();
      }

      protected internal override async Task  EK() {
         await nfs.z();
      }

      protected internal override void EL() {
         nfs.o();
      }

      /// <summary>
      /// Calls q() on the reader when one exists. The nfs field keeps pointing to it.
      /// </summary>
      protected internal  void z() {
         if (nfs != null) {
            nfs.q();
         }
      }

      /// <summary>
      /// Extracts entry index. Entries with attribute bit 0x10 only create the folder Q + e(), and
      /// only when e() is non-empty, D is true and tN() is null; a failed create raises 113. Other
      /// entries go through b with the reader's stream and time. After extraction to disk, X
      /// applies the entry's g() value to the file. Error 105 asks the owner for a password and
      /// retries with it, and an empty answer rethrows.
      /// </summary>
      protected internal override void Cy(int index) {
         try {
            dTr entry = nfs.TM(index);

            if ((entry.QP() & 0x0010) != 0) {
               if (((dPH) base.O[index]).e().Length > 0 && D && ((dPH) base.O[index]).tN() == null) {
                  string directory = this.Q + ((dPH) base.O[index]).e();

                  if (!new dxL(directory).n()) {
                     bool created = new dxL(directory).LV();
                     if (!created)
                        base.k(113, "Failed to create necessary directories.");
                  }
               }
            } else {
               bool extracted = b(((dPH) base.O[index]).e(), ((dPH) base.O[index]).s(), nfs.Tp(index), nfs.TM(index).CA(), index, ((dPH) base.O[index]).tN());

               if (((dPH) base.O[index]).tN() == null & extracted && !mtn && D && !((dPH) base.O[index]).e().Equals("")){
                  this.X(new dxL(this.Q + ((dPH) base.O[index]).e()), ((dPH) base.O[index]).g());
               }
            }
         } catch (IOException exc) {
            e(exc);
         } catch (dxQ error) {
            if (error.b() == 105) {
               string[] passwordRef = new string[1] { "" };
               k(index, passwordRef);
               if (passwordRef[0].Length == 0) {
                  throw error;
               }
               ((dPH) base.O[index]).kB(passwordRef[0]);
               this.Cp(index);
               // The retry recurses, so repeated 105 errors keep prompting as long as the owner
               // returns non-empty passwords.
               this.Cy(index);
            } else {
               throw error;
            }
         }
      }

      /// <summary>
      /// Async twin of Cy. The dxQ is kept in error and handled after the try block, so only errors
      /// raised inside the try trigger the password prompt and retry.
      /// </summary>
      protected internal override async Task CB(int index) {
         dxQ error = null;
         try {
            dTr entry = nfs.TM(index);

            if ((entry.QP() & 0x0010) != 0) {
               if (((dPH) base.O[index]).e().Length > 0 && D && ((dPH) base.O[index]).tN() == null) {
                  string directory = this.Q + ((dPH) base.O[index]).e();

                  if (!new dxL(directory).n()) {
                     bool created = new dxL(directory).LV();
                     if (!created)
                        base.k(113, "Failed to create necessary directories.");
                  }
               }
               return; // no directories to be filled. leaving the output zero length.
            }
            bool extracted = await J(((dPH) base.O[index]).e(), ((dPH) base.O[index]).s(), nfs.Tp(index), nfs.TM(index).CA(), index, ((dPH) base.O[index]).tN());

            if (((dPH) base.O[index]).tN() == null & extracted && !mtn && D && !((dPH) base.O[index]).e().Equals("")) {
               // sets LastWriteTime
               X(new dxL(this.Q + ((dPH) base.O[index]).e()), ((dPH) base.O[index]).g());
            }
         } catch (IOException exc) {
            e(exc);
         } catch (dxQ ex) {
            error = ex;
         }

         if (error != null) {
            if (error.b() == 105) {
               string[] passwordRef = new string[1] { "" };
               k(index, passwordRef);
               if (passwordRef[0].Length == 0) {
                  throw error;
               }
               ((dPH) base.O[index]).kB(passwordRef[0]);
               this.Cp(index);
               await  this.CB(index);
            } else {
               throw error;
            }
         }
      }

      protected internal override void QN() {
         if (nfs != null) this.z();
      }

      /// <summary>
      /// Async reset. After base.QU it clears the global password (also on every entry), S, nft and
      /// tempPath, plus the offset, scan flag, platform-API, zip64 and delete-event flags, and the
      /// stage. The compression settings, encoding choice, ignoreVersion, useFileModifiedByte and
      /// inheritPermissions keep their values.
      /// </summary>
      public override async Task QU() {
         await base.QU();
         m("");
         k("");
         e(false);
         b("");
         startingOffset = 0;
         archiveScanned = false;
         usePlatformCompressionApi = false;
         forceZip64 = false;
         enableDeleteFileEvents = false;
         compressStage = 0;
      }

      /// <summary>
      /// Sync twin of QU that starts from base.Qj.
      /// </summary>
      public override void Qj() {
         base.Qj();
         m("");
         k("");
         e(false);
         b("");
         startingOffset = 0;
         archiveScanned = false;
         usePlatformCompressionApi = false;
         forceZip64 = false;
         enableDeleteFileEvents = false;
         compressStage = 0;
      }

      /// <summary>
      /// Returns false only when opening an entry's stream fails. For each targeted entry with i()
      /// true, it applies the password via Cp and tries nfs.Tp, stopping at the first failure. A
      /// negative index targets every entry. An index matching no entry, or an entry with i()
      /// false, returns true, as do other errors, which the outer catch swallows. The reader's o()
      /// always runs at the end.
      /// </summary>
      public async Task<bool> fD(int index) {
         bool valid = true;
         if (!archiveScanned)
            await Ea();
         try {
            try {
               await nfs.z();
               // The stream is opened only to test the password. It is released right away, and
               // errors from releasing it are ignored.
               for (int i = 0; i < nfs.nng.Length; i++) {
                  if (index < 0 || index == i) {
                     dTr entry = nfs.nng[i];
                     Cp(i);
                     if (entry.i()) {
                        bool failed = false;
                        dSy stream = null;
                        try {
                           try {
                              stream = nfs.Tp(i);
                           } catch (Exception) {
                              valid = false;
                              failed = true;
                           }
                        } finally {
                           if (stream != null) {
                              try {
                                 stream.yD();
                              } catch (Exception) { }
                           }
                        }
                        if (failed) break;
                     }
                  }
               }
            } catch (Exception) { }
         } finally {
            try {
               nfs.o();
            } catch (Exception) { }
         }
         return valid;
      }

      /// <summary>
      /// Passes the request to the owner's EG only when mtx is a dWP. Otherwise the array keeps its
      /// value, so Cy/CB rethrow on the empty answer and Ev/EH keep the entry's own password.
      /// </summary>
      public void k(int index, string[] passwordRef) {
         if (mtx != null && mtx is dWP) {
            ((dWP) mtx).EG(index, passwordRef);
         }
      }
   }
}
