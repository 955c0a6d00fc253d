/*
 * Reads, creates, appends to, deletes from, updates and checks zip-style archives. The archive's
 * items live in the list khn, and its settings live in private fields that the u dispatcher
 * exposes by name. Scanning (Wp/Wu) opens an XlG reader in y from a stream kjj, a file path kjr or
 * in-memory bytes, fills khn through LoadEntries and sets scanned; update needs that flag, and
 * password verification scans first when it is missing. Compression (WT/WJ) picks a compressor in
 * b() and a writer in kuk, then passes each selected item through Wa/Wf into k/O, which build one
 * Xlj entry, copy its data and write results back into khn. Extraction (Ia/If) retries an entry
 * after asking the owner for a new password when the reader reports error 105.
 */
using System;
using System.IO;
using System.Threading.Tasks;
namespace norviNor {
    using System.Runtime.CompilerServices;
    /// <summary>
    /// Implements Xwm, so WJ/WT can hand this object to the Xau writers they build when kjp is set;
    /// zip-specific state is layered on top of Xfd.
    /// </summary>
    internal class Xsl : Xfd, Xwm {
        /// <summary>
        /// Current reader for the archive. Wu/Wp replace it with an XlG, and the append path O()
        /// replaces it with an Xlh over kjr. ll() closes it through j() but keeps the reference, so
        /// code that opens a new one calls ll() on the old one first.
        /// </summary>
        protected internal XlG y;
        public void fy(byte[] buffer, int offset, int count) {
            v(buffer, count, kjr, X);
        }
        /// <summary>
        /// WJ/WT pass this offset to each new writer through Iy(g()); WK and Wq reset it to 0, and
        /// the StartingOffset setting reads and writes it.
        /// </summary>
        public void U(long offset) {
            startingOffset = offset;
        }
        public long g() {
            return startingOffset;
        }
        public bool l() {
            return inheritPermissions;
        }
        /// <summary>
        /// O() copies this into the temporary Xsl it builds to read the existing archive, so both
        /// objects use the same value.
        /// </summary>
        public void P(bool value) {
            inheritPermissions = value;
        }
        /// <summary>
        /// A null value is stored as "" and pushed into every item already in khn; LoadEntries
        /// gives the same password to items it creates later. In k/O a non-empty value here
        /// overrides the per-item password and also selects W and encryptionAlgorithm over the
        /// per-item values.
        /// </summary>
        public virtual void E(string value) {
            password = (value == null) ? "" : value;
            for (int i = 0; i < khn.Count; i++) {
                ((Xfa)(khn[i])).BP(password);
            }
        }
        public bool m() {
            return enableDeleteFileEvents;
        }
        public bool i() {
            return closeArchiveAfterCompress;
        }
        /// <summary>
        /// With false, WJ/WT set compressState to StateContinue and leave the writer in kuk open,
        /// so the next call adds more items to it; only a call made while this is true finishes and
        /// closes the writer.
        /// </summary>
        public void l(bool value) {
            closeArchiveAfterCompress = value;
        }
        public int E() {
            return compressionMethod;
        }
        /// <summary>
        /// Values 0, 1 and 2 select both the compressor in b() and the method code in k/O; any
        /// other value makes b() fall back to Xwe and leaves the method code untouched in k/O.
        /// </summary>
        public void F(int value) {
            compressionMethod = value;
        }
        public int c() {
            return subAllocSize;
        }
        /// <summary>
        /// Read only when compressionMethod is 1, where b() passes it to Xsr as the second argument
        /// after the model order from U(); the default is 64.
        /// </summary>
        public void h(int value) {
            subAllocSize = value;
        }
        public int U() {
            return maxModelOrder;
        }
        /// <summary>
        /// Used only for compressionMethod 1, as the first argument to Xsr; the default is 16.
        /// </summary>
        public void i(int value) {
            maxModelOrder = value;
        }
        public string x() {
            return ktw;
        }
        /// <summary>
        /// Null becomes "". WJ/WT and the append path hand the value to writers through IS, and
        /// LoadEntries overwrites it with the reader's lbw after a scan.
        /// </summary>
        public void R(string value) {
            if (value == null)
                value = "";
            ktw = value;
        }
        public override XQV WH() {
            return khn;
        }
        /// <summary>
        /// Adds exactly one new Xsa. LoadEntries relies on this, so that index i matches the entry
        /// it has just read.
        /// </summary>
        protected internal override void WD() {
            khn.Add(new Xsa());
        }
        /// <summary>
        /// Turns an item password into the key bytes that IM hands to the reader. An empty password
        /// gives an empty array; otherwise Xas.DT encodes it when kje is empty, and Xas.bP encodes
        /// it with kje when kje is set.
        /// </summary>
        private byte[] GetPasswordBytes(string pwd) {
            if (pwd.Equals(""))
                return new byte[0]; else if (kje.Equals(""))
                return norviNor.Xas.DT(pwd); else
                return norviNor.Xas.bP(pwd, kje);
        }
        /// <summary>
        /// k/O copy this into every new entry through Ub(this.R()); the markastext setting maps to
        /// it, and WK/Wq clear it.
        /// </summary>
        public void A(bool value) {
            ktx = value;
        }
        public bool R() {
            return ktx;
        }
        /// <summary>
        /// WJ/WT accept a global password together with kjp or kji only when this is true;
        /// otherwise they report error 106.
        /// </summary>
        public void b(bool value) {
            kty = value;
        }
        public bool j() {
            return kty;
        }
        /// <summary>
        /// Stores the flag and pushes it into every item in khn. Whenever the global password is
        /// set, k/O use W instead of the per-item value.
        /// </summary>
        public void w(bool value) {
            W = value;
            for (int i = 0; i < khn.Count; i++) {
                ((Xfa)(khn[i])).P(value);
            }
        }
        public bool w() {
            return W;
        }
        /// <summary>
        /// Clearing inMemoryArchive makes Wu/Wp read from kjj or the file path again, and lifts the
        /// in-memory refusal in O(), g and j.
        /// </summary>
        public override void IV(string value) {
            base.IV(value);
            inMemoryArchive = null;
        }
        /// <summary>
        /// Handles named settings: i(name) matches the key, and nq() tells a read from a write. A
        /// read returns the current value as a string, for example "False" for ignoreversion at its
        /// default or "2" for CompressionMethod after F(2). A write stores the value and falls
        /// through to return "". Keys starting with Files. use nD() as the index into khn, and
        /// reading them needs that index to be below khn.Count. Keys that match no branch go to the
        /// base class.
        /// </summary>
        protected internal override async Task<string> u(Xai setting) {
            if (setting.i("StartingOffset"))
                if (setting.nq())
                    return g().ToString() ?? "";
                else
                    U(setting.He());
            else if (setting.i("markastext"))
                if (setting.nq())
                    return R().ToString() ?? "";
                else
                    A(setting.nz());
            else if (setting.i("writetoprogressevent"))
                if (setting.nq())
                    return ((Xff)this).d().ToString() ?? "";
                else
                    N(setting.nz());
            else if (setting.i("enablestreamingencryption"))
                if (setting.nq())
                    return j().ToString() ?? "";
                else
                    b(setting.nz());
            else if (setting.i("aesgenerateuniquekeys"))
                if (setting.nq())
                    return w().ToString() ?? "";
                else
                    w(setting.nz());
            else if (setting.i("ignoreversion"))
                if (setting.nq())
                    return ignoreVersion.ToString() ?? "";
                else
                    ignoreVersion = setting.nz();
            else if (setting.i("Files.CompressionLevel"))
                if (setting.nq() && setting.nD() < khn.Count)
                    return ((Xsa)(khn[setting.nD()])).nW().ToString() ?? "";
                else
                    ((Xsa)(khn[setting.nD()])).Y(setting.Hr());
            else if (setting.i("Files.Salt"))
                if (setting.nq() && setting.nD() < khn.Count) {
                    // The stored salt is passed through Xas.Y(8, ...) and then Xas.Dh before it is
                    // returned as text. The write branch applies Xas.DG to the text, then Xas.N(8,
                    // ...), and stores the result with BF.
                    byte[] salt = ((Xsa)(khn[setting.nD()])).nS();
                    return norviNor.Xas.Dh(norviNor.Xas.Y(8, salt));
                } else {
                    byte[] salt = norviNor.Xas.N(8, norviNor.Xas.DG(setting.nC()));
                    ((Xsa)(khn[setting.nD()])).BF(salt);
                    salt = null;
                }
            else if (setting.i("UseFileModifiedByte"))
                if (setting.nq())
                    return useFileModifiedByte.ToString() ?? "";
                else
                    useFileModifiedByte = setting.nz();
            else if (setting.i("InheritPermissions"))
                if (setting.nq())
                    return inheritPermissions.ToString() ?? "";
                else
                    inheritPermissions = setting.nz();
            else if (setting.i("CompressionMethod"))
                if (setting.nq())
                    return E().ToString() ?? "";
                else
                    F(setting.Hr());
            else if (setting.i("SubAllocSize"))
                if (setting.nq())
                    return c().ToString() ?? "";
                else
                    h(setting.Hr());
            else if (setting.i("MaximumModelOrder"))
                if (setting.nq())
                    return U().ToString() ?? "";
                else
                    i(setting.Hr());
            else if (setting.i("BlockSize"))
                if (setting.nq())
                    return blockSize.ToString() ?? "";
                else
                    blockSize = setting.Hr();
            else if (setting.i("CloseArchiveAfterCompress"))
                if (setting.nq())
                    return i().ToString() ?? "";
                else
                    l(setting.nz());
            else if (setting.i("Files.FileHash"))
                if (setting.nq() && setting.nD() < khn.Count)
                    return ((Xsa)(khn[setting.nD()])).nD();
                else { }
            else if (setting.i("forceZip64Format"))
                if (setting.nq())
                    return forceZip64.ToString() ?? "";
                else
                    forceZip64 = setting.nz();
            else if (setting.i("usePlatformCompressionApi"))
                if (setting.nq())
                    return usePlatformCompressionApi.ToString() ?? "";
                else
                    usePlatformCompressionApi = setting.nz();
            else if (setting.i("EnableDeleteFileEvents"))
                if (setting.nq())
                    return enableDeleteFileEvents.ToString() ?? "";
                else
                    enableDeleteFileEvents = setting.nz();
            else if (setting.i("VerifyPassword"))
                if (setting.nq()) {
                    // Checks the item at nD() by trying to open its data through Z; a negative
                    // index makes Z check every entry.
                    int index = setting.nD();
                    bool valid = await Z(index);
                    return valid.ToString() ?? "";
                } else { }
            else if (setting.i("UseIBM437AsDefaultEncoding"))
                if (setting.nq())
                    return useIBM437AsDefault.ToString() ?? "";
                else
                    useIBM437AsDefault = setting.nz();
            else {
                // Reached only for names that no branch above matched; the base result is returned
                // unchanged.
                string result = await base.u(setting);
                return result;
            }
            // Reached after every write branch, and after Files.FileHash and VerifyPassword, whose
            // write side does nothing.
            return "";
        }
        /// <summary>
        /// Archive bytes that Wu/Wp read instead of kjr when kjj is null. While non-empty, they
        /// also make O(), g and j refuse to run.
        /// </summary>
        private byte[] inMemoryArchive = null;
        /// <summary>
        /// Passed to writers through IS; LoadEntries refills it from the reader's lbw.
        /// </summary>
        protected internal string ktw = "";
        internal bool ktx = false;
        internal bool kty = false;
        internal bool W = false;
        private bool ignoreVersion = false;
        private bool useFileModifiedByte = false;
        private bool inheritPermissions = false;
        private string password = "";
        /// <summary>
        /// k/O use this in place of the per-item algorithm whenever the global password is
        /// non-empty.
        /// </summary>
        private int encryptionAlgorithm = 0;
        private long startingOffset = 0;
        private int compressionMethod = 0;
        private int subAllocSize = 64;
        private int maxModelOrder = 16;
        private int blockSize = 9;
        /// <summary>
        /// True by default, so each compression call finishes and closes its writer unless l(false)
        /// was called first.
        /// </summary>
        private bool closeArchiveAfterCompress = true;
        /// <summary>
        /// Holds StateIdle or StateContinue and decides whether WJ/WT set up a new writer or call
        /// base.g() and keep using kuk. Error paths and a finished run set it back to StateIdle.
        /// </summary>
        private int compressState = StateIdle;
        private bool forceZip64 = false;
        /// <summary>
        /// GetEncodingName consults this only when Xas.DJ reports kje as empty.
        /// </summary>
        private bool useIBM437AsDefault = true;
        /// <summary>
        /// LoadEntries sets this and WK/Wq clear it. j refuses to run without it, and Z scans first
        /// when it is false.
        /// </summary>
        private bool scanned = false;
        private bool enableDeleteFileEvents = false;
        private bool usePlatformCompressionApi = false;
        /// <summary>
        /// Writer shared by successive WT/WJ calls while compressState is StateContinue. It is set
        /// back to null once it has been finished and closed.
        /// </summary>
        internal Xle kuk = null;
        /// <summary>
        /// The owner is stored in kjm only when it is an XwP; that is what i uses for password
        /// prompts and what O() passes to its temporary reader. Any other owner leaves kjm as it
        /// was.
        /// </summary>
        public Xsl(object owner, object parent) : base(parent) {
            if (owner is XwP) {
                kjm = (XwP)owner;
            }
        }
        /// <summary>
        /// Returns the GB() value of an ri object fed with every block read from the source.
        /// Without a stream, it opens filePath as XQr, reads until D returns -1, then closes the
        /// file. With a stream, it counts the bytes read and moves back by that total with
        /// GB(-total), so k can read the same data again when copying; 70000 bytes read gives
        /// GB(-70000). After moving back, a stream whose Ge() is false raises error 106.
        /// </summary>
        private long ComputeCrc(string filePath, XQP stream) {
            if (stream == null) {
                XQr file = new XQr(filePath);
                byte[] buffer = new byte[Xff.kjl];
                int read = 0;
                ri crc = new ri();
                while ((read = file.D(buffer, 0, Xff.kjl)) != -1) crc.en(buffer, 0, read);
                file.MH();
                return crc.GB();
            } else {
                long total = 0; byte[] buffer = new byte[Xff.kjl];
                int read = 0;
                ri crc = new ri();
                while ((read = stream.D(buffer, 0, Xff.kjl)) != -1) {
                    total = total + read;
                    crc.en(buffer, 0, read);
                }
                stream.GB(-total);
                if (!stream.Ge()) {
                    throw new Xal(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
                }
                return crc.GB();
            }
        }
        /// <summary>
        /// Follows the same two paths as ComputeCrc, but awaits k on the file or stream instead of
        /// calling D; O calls this in place of ComputeCrc.
        /// </summary>
        private async Task<long> ComputeCrcAsync(string filePath, XQP stream) {
            if (stream == null) {
                XQr file = new XQr(filePath);
                byte[] buffer = new byte[Xff.kjl];
                int read = 0;
                ri crc = new ri();
                while ((read = await file.k(buffer, 0, Xff.kjl)) != -1) crc.en(buffer, 0, read);
                file.MH();
                return crc.GB();
            } else {
                long total = 0; byte[] buffer = new byte[Xff.kjl];
                int read = 0;
                ri crc = new ri();
                while ((read = await stream.k(buffer, 0, Xff.kjl)) != -1) {
                    total = total + read;
                    crc.en(buffer, 0, read);
                }
                stream.GB(-total);
                if (!stream.Ge()) {
                    throw new Xal(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
                }
                return crc.GB();
            }
        }
        /// <summary>
        /// Builds one archive entry and writes its header through writer.Iu; for non-directories it
        /// then copies the data from stream or filePath into the writer. It returns the entry, or
        /// null when R turns true during the copy, in which case nH is not called. When data is
        /// copied, the source stream is closed in a finally block, whether it was passed in or
        /// opened here.
        /// </summary>
        public Xlj k(string entryName, string filePath, int attributes, string comment, XQP stream, long modifiedTime, Xle writer, int algorithm, string entryPassword, bool uniqueKeys, int level, bool readFile, byte[] salt) {
            // Only Xly and Xlh writers get a call to v for each block; other writers, such as Xau,
            // do not.
            bool reportsProgress = (writer is Xly) || (writer is Xlh);
            Xlj entry = new Xlj(entryName);
            // The entry time comes from modifiedTime, except when the data must be read from
            // filePath with no stream; then the file's HM() is used.
            if (stream != null || !readFile) {
                entry.Up(modifiedTime);
            } else {
                entry.Up(new XQu(filePath).HM());
            }
            entry.UQ(attributes);
            entry.Uy(comment);
            entry.Ub(this.R());
            // Paths accepted by UW, and items with attribute bit 16 (the directory bit), become
            // entries with method 0, UO(10) and zero values from c and t. These entries get no
            // data copy, no encryption and no nH call.
            if (UW(filePath) || (attributes & 16) == 16) {
                entry.x(0);
                entry.UO(10);
                entry.c(0);
                entry.t(0);
                writer.Iu(entry);
            } else {
                // A negative level means V is used instead. Level 0 then stores the data with
                // method 0 and UO(10), the same as a directory.
                if (level < 0)
                    level = V;
                entry.E(level);
                if (level == 0) {
                    entry.x(0);
                    entry.UO(10);
                } else {
                    // The codes follow zip method numbering: 8 is Deflate, and only that case
                    // passes the level to the writer through IX; 98 is PPMd and 12 is BZIP2. These
                    // match the Xsr and XsP compressors that b() builds for methods 1 and 2.
                    switch (compressionMethod) {
                    case 0:
                        entry.x(8);
                        writer.IX(level);
                        break;
                    case 1:
                        entry.x(98);
                        break;
                    case 2:
                        entry.x(12);
                        break;
                    default: break;
                    }
                }
                // The global password wins over entryPassword. With password "p", the entry gets
                // "p", W and encryptionAlgorithm; with password "" and entryPassword "q", it gets
                // "q", uniqueKeys and the algorithm argument. When both are empty, this block is
                // skipped.
                if (!password.Equals("") || !entryPassword.Equals("")) {
                    entry.UU(kje);
                    entry.UW(password.Equals("") ? entryPassword : password);
                    entry.i(true);
                    entry.s((password.Equals("") ? uniqueKeys : W));
                    entry.Ug(salt);
                    algorithm = password.Equals("") ? algorithm : encryptionAlgorithm;
                    // For algorithm 0, the checksum is set on the entry before the header is
                    // written, so the source is read twice: once in ComputeCrc and again in the
                    // copy loop. With useFileModifiedByte set, O(true) is used instead and the
                    // first read is skipped. With neither a stream nor readFile, the value is 0.
                    if (algorithm == 0) {
                        if (!useFileModifiedByte) {
                            entry.b(stream != null || readFile ? ComputeCrc(filePath, stream) : 0L);
                        } else {
                            entry.O(true);
                        }
                    } else {
                        entry.k(algorithm);
                    }
                }
                // The size comes from the stream's r.Length or the file's Hf(). A size above
                // 4200000000 bytes, or forceZip64, sets g(true) on the entry before its header is
                // written.
                if (stream != null) {
                    if (stream.r.Length > 4200000000)
                        entry.g(true);
                } else {
                    if (new XQu(filePath).Hf() > 4200000000)
                        entry.g(true);
                }
                if (forceZip64) {
                    entry.g(true);
                }
                writer.Iu(entry);
                // When no stream was given but readFile is set, the file is opened here so that
                // the same loop copies it; with neither, nothing is copied.
                if (stream == null & readFile)
                    stream = new XQr(filePath);
                if (stream != null) {
                    System.Security.Cryptography.HashAlgorithm hash = null;
                    // A hash is computed only when Xas.DJ returns false for ((Xff)this).E(). The
                    // hash object comes from iw.Dl, and a CryptographicException there becomes
                    // error 300.
                    if (!norviNor.Xas.DJ(((Xff)this).E())) {
                        try {
                            hash = norviNor.iw.Dl(((Xff)this).E());
                        } catch (System.Security.Cryptography.CryptographicException) {
                            throw new Xal(300, "Not supported hash algorithm:" + ((Xff)this).E());
                        }
                    }
                    byte[] buffer = new byte[Xff.kjl]; int read = 0;
                    try {
                        byte[] hashOutput = new byte[Xff.kjl];
                        // The loop stops at end of data (-1) or as soon as R becomes true. Each
                        // block adds to X, feeds the hash when the block is non-empty, and goes to
                        // writer.C, followed by w(0).
                        while ((read = stream.D(buffer, 0, Xff.kjl)) != -1 && !((Xff)this).R) {
                            X = X + read;
                            if (reportsProgress) {
                                v(null, 0, kjr, X);
                            }
                            if (read > 0 && hash != null) {
                                try {
                                    hash.TransformBlock(buffer, 0, read, hashOutput, 0);
                                } catch (System.Security.Cryptography.CryptographicException ex) {
                                    throw new Xal(301, "Error computing hash:" + Xal.P(ex));
                                }
                            }
                            writer.C(buffer, 0, read);
                            ((ni)this).w(0);
                        }
                        if (hash != null) {
                            try {
                                // TransformFinalBlock on a zero-length range completes the hash,
                                // and Q stores the resulting value on the entry.
                                hash.TransformFinalBlock(Xa.bln, 0, 0);
                            } catch (System.Security.Cryptography.CryptographicException ex) {
                                throw new Xal(301, "Error computing hash:" + Xal.P(ex));
                            }
                            entry.Q(hash.Hash);
                        }
                    } finally {
                        // Closes the source even when the caller supplied it, and also when the
                        // copy throws.
                        stream.MH();
                    }
                }
                // After an abort the entry is left unfinished: nH is skipped and the caller
                // receives null.
                if (((Xff)this).R) {
                    return null;
                }
                writer.nH();
            }
            return entry;
        }
        /// <summary>
        /// Asynchronous twin of k with the same steps and results. It awaits Ip for the header, fC
        /// and C(0) for each block, and nI at the end, and it uses ComputeCrcAsync for the
        /// checksum.
        /// </summary>
        public async Task<Xlj> O(string entryName, string filePath, int attributes, string comment, XQP stream, long modifiedTime, Xle writer, int algorithm, string entryPassword, bool uniqueKeys, int level, bool readFile, byte[] salt) {
            bool reportsProgress = (writer is Xly) || (writer is Xlh);
            Xlj entry = new Xlj(entryName);
            if (stream != null || !readFile) {
                entry.Up(modifiedTime);
            } else {
                entry.Up(new XQu(filePath).HM());
            }
            entry.UQ(attributes);
            entry.Uy(comment);
            entry.Ub(this.R());
            if (UW(filePath) || (attributes & 16) == 16) {
                entry.x(0);
                entry.UO(10);
                entry.c(0);
                entry.t(0);
                await writer.Ip(entry);
            } else {
                if (level < 0)
                    level = V;
                entry.E(level);
                if (level == 0) {
                    entry.x(0);
                    entry.UO(10);
                } else {
                    switch (compressionMethod) {
                    case 0:
                        entry.x(8);
                        writer.IX(level);
                        break;
                    case 1:
                        entry.x(98);
                        break;
                    case 2:
                        entry.x(12);
                        break;
                    default: break;
                    }
                }
                if (!password.Equals("") || !entryPassword.Equals("")) {
                    entry.UU(kje);
                    entry.UW(password.Equals("") ? entryPassword : password);
                    entry.i(true);
                    entry.s((password.Equals("") ? uniqueKeys : W));
                    entry.Ug(salt);
                    algorithm = password.Equals("") ? algorithm : encryptionAlgorithm;
                    if (algorithm == 0) {
                        if (!useFileModifiedByte) {
                            entry.b(stream != null || readFile ? await ComputeCrcAsync(filePath, stream) : 0L);
                        } else {
                            entry.O(true);
                        }
                    } else {
                        entry.k(algorithm);
                    }
                }
                if (stream != null) {
                    if (stream.r.Length > 4200000000)
                        entry.g(true);
                } else {
                    if (new XQu(filePath).Hf() > 4200000000)
                        entry.g(true);
                }
                if (forceZip64) {
                    entry.g(true);
                }
                await writer.Ip(entry);
                if (stream == null & readFile)
                    stream = new XQr(filePath);
                if (stream != null) {
                    System.Security.Cryptography.HashAlgorithm hash = null;
                    if (!norviNor.Xas.DJ(((Xff)this).E())) {
                        try {
                            hash = norviNor.iw.Dl(((Xff)this).E());
                        } catch (System.Security.Cryptography.CryptographicException) {
                            throw new Xal(300, "Not supported hash algorithm:" + ((Xff)this).E());
                        }
                    }
                    byte[] buffer = new byte[Xff.kjl]; int read = 0;
                    try {
                        byte[] hashOutput = new byte[Xff.kjl];
                        while ((read = await stream.k(buffer, 0, Xff.kjl)) != -1 && !((Xff)this).R) {
                            X = X + read;
                            if (reportsProgress) {
                                v(null, 0, kjr, X);
                            }
                            if (read > 0 && hash != null) {
                                try {
                                    hash.TransformBlock(buffer, 0, read, hashOutput, 0);
                                } catch (System.Security.Cryptography.CryptographicException ex) {
                                    throw new Xal(301, "Error computing hash:" + Xal.P(ex));
                                }
                            }
                            await writer.fC(buffer, 0, read);
                            await C(0);
                        }
                        if (hash != null) {
                            try {
                                hash.TransformFinalBlock(Xa.bln, 0, 0);
                            } catch (System.Security.Cryptography.CryptographicException ex) {
                                throw new Xal(301, "Error computing hash:" + Xal.P(ex));
                            }
                            entry.Q(hash.Hash);
                        }
                    } finally {
                        stream.MH();
                    }
                }
                if (((Xff)this).R) {
                    return null;
                }
                await writer.nI();
            }
            return entry;
        }
        /// <summary>
        /// Compresses khn[index] through k. skip is a one-element array that starts with R's
        /// answer, is set by the root check and is passed to w so that call can change it; if it
        /// ends up true, the method returns with nothing written.
        /// </summary>
        protected internal virtual void Wa(int index, Xle writer) {
            bool[] skip = new bool[]{R(((Xfa)(khn[index])).nH(), index)};
            // k(index) being false means the relative path leads outside the root folder. The item
            // is skipped, and c reports error 136 with the item name.
            if (!k(index)) {
                skip[0] = true;
                this.c("File has relative path outside the root folder.", 136, index, ((Xfa)(khn[index])).nB(), true);
            }
            this.w(index, skip);
            if (skip[0])
                return;
            // For an item with no stream whose path UW accepts, attributes are read from disk with
            // c(..., true) and stored on the item before the entry is built.
            if (((Xfa)(khn[index])).nK() == null && UW(((Xfa)(khn[index])).nH())) {
                int attributes = this.c(new XQu(((Xfa)(khn[index])).nH()), true);
                ((Xfa)(khn[index])).h(attributes);
            }
            int fileAttributes = ((Xfa)(khn[index])).na();
            string filePassword = ((Xfa)(khn[index])).np();
            if (filePassword == null)
                filePassword = "";
            // The password is placed in a one-element array so that the owner's WM, reached
            // through i, can replace it. For example, an item whose np() is null starts as "" and
            // ends up with whatever the handler writes into passwords[0].
            string[] passwords = new string[]{filePassword};
            this.i(index, passwords);
            if (!filePassword.Equals(passwords[0])) {
                filePassword = passwords[0];
            }
            // Xac.F converts the item's nM() time for the entry; LoadEntries uses Xac.k when it
            // reads times back from the archive.
            Xlj entry = k(((Xfa)(khn[index])).nB(), ((Xfa)(khn[index])).nH(), fileAttributes, ((Xfa)(khn[index])).nf(), ((Xfa)(khn[index])).nK(), Xac.F(((Xfa)(khn.Q(index))).nM()), writer, ((Xfa)(khn[index])).nJ(), filePassword, ((Xfa)(khn[index])).nV(), ((Xfa)(khn[index])).nW(), ((Xfa)(khn[index])).nr(), ((Xfa)(khn[index])).nS());
            // Results are copied back into the item only while R is still false: the entry's Q, b,
            // j and l values, N(true), and the t(index) call.
            if (!((Xff)this).R) {
                ((Xfa)(khn[index])).s(entry.Q());
                ((Xfa)(khn[index])).v(entry.b());
                ((Xfa)(khn[index])).BR(entry.j());
                ((Xfa)(khn[index])).N(true);
                ((Xfa)(khn[index])).BY(entry.l());
                ((Xff)this).t(index);
            }
        }
        /// <summary>
        /// Asynchronous twin of Wa, awaiting O instead of calling k.
        /// </summary>
        protected internal virtual async Task Wf(int index, Xle writer) {
            bool[] skip = new bool[]{R(((Xfa)(khn[index])).nH(), index)};
            if (!k(index)) {
                skip[0] = true;
                this.c("File has relative path outside the root folder.", 136, index, ((Xfa)(khn[index])).nB(), true);
            }
            this.w(index, skip);
            if (skip[0])
                return;
            if (((Xfa)(khn[index])).nK() == null && UW(((Xfa)(khn[index])).nH())) {
                int attributes = this.c(new XQu(((Xfa)(khn[index])).nH()), true);
                ((Xfa)(khn[index])).h(attributes);
            }
            int fileAttributes = ((Xfa)(khn[index])).na();
            string filePassword = ((Xfa)(khn[index])).np();
            if (filePassword == null)
                filePassword = "";
            string[] passwords = new string[]{filePassword};
            this.i(index, passwords);
            if (!filePassword.Equals(passwords[0])) {
                filePassword = passwords[0];
            }
            Xlj entry = await O(((Xfa)(khn[index])).nB(), ((Xfa)(khn[index])).nH(), fileAttributes, ((Xfa)(khn[index])).nf(), ((Xfa)(khn[index])).nK(), Xac.F(((Xfa)(khn.Q(index))).nM()), writer, ((Xfa)(khn[index])).nJ(), filePassword, ((Xfa)(khn[index])).nV(), ((Xfa)(khn[index])).nW(), ((Xfa)(khn[index])).nr(), ((Xfa)(khn[index])).nS());
            if (!((Xff)this).R) {
                ((Xfa)(khn[index])).s(entry.Q());
                ((Xfa)(khn[index])).v(entry.b());
                ((Xfa)(khn[index])).BR(entry.j());
                ((Xfa)(khn[index])).N(true);
                ((Xfa)(khn[index])).BY(entry.l());
                ((Xff)this).t(index);
            }
        }
        /// <summary>
        /// Compares name against each item's nB() in list order, exactly and case-sensitively, so
        /// "a/b.txt" does not match "A/b.txt". O() calls this on its temporary Xsl to find names
        /// that are already in the archive.
        /// </summary>
        public bool c(string name) {
            for (int i = 0; i < khn.Count; i++) if (((Xfa)(khn[i])).nB().Equals(name)) return true;
            return false;
        }
        /// <summary>
        /// Adds items of khn to the existing archive at kjr. It first reports, through N, a busy
        /// state, in-memory or streamed archives, an empty path or a missing file. It then loads
        /// the current entries into a separate Xsl and decides for each item whether to add it,
        /// rename it or replace an existing entry. Replaced entries are removed through y.E, new
        /// ones are written through O with an Xlh writer, and the archive is rescanned on success.
        /// </summary>
        public async Task O() {
            if (((Xff)this).U())
                ((Xff)this).N(125, "Component is busy.");
            // An empty kjr also produces the in-memory message, since no file path is set.
            if (inMemoryArchive != null && inMemoryArchive.Length != 0) {
                ((Xff)this).N(121, "Append not supported for in-memory archives.");
            } else if (kjj != null) {
                ((Xff)this).N(121, "Append not supported for streamed archives.");
            } else if (kjr.Length == 0) {
                ((Xff)this).N(121, "Append not supported for in-memory archives.");
            } else if (!new XQu(kjr).HV()) {
                ((Xff)this).N(119, "A valid archive filename must be specified.");
            }
            bool finished = false;
            try {
                // The temporary Xsl shares kjm and copies inheritPermissions, A() and O(), so it
                // reads the archive the same way. Its khn holds the names already in the archive,
                // while this object's khn keeps the items to add.
                Xsl existing = new Xsl(kjm, new object());
                existing.P(this.l());
                ((Xfd)existing).b(A());
                existing.IV(((Xff)this).O());
                if (((Xff)this).U()) {
                    ((Xff)this).N(125, "Component is busy.");
                }
                // y becomes an Xlh over kjr, built with the compressor from b() and encoding kje,
                // and the temporary Xsl loads the existing entries from it.
                if ((((Xff)this).r == 1) && !y.b()) {
                    y = new Xlh(kjr, b(), kje, kjm);
                    existing.LoadEntries(y);
                } else {
                    ((Xff)this).r = 1;
                    y = new Xlh(kjr, b(), kje, kjm);
                    existing.LoadEntries(y);
                }
                // toAdd is indexed like khn, and toReplace like the archive entries (y.lbz). kjq
                // collects the total size to add, and X is reset before the copy loop adds to it.
                bool[] toAdd = new bool[khn.Count];
                bool[] toReplace = new bool[y.lbz];
                bool hasReplacements = false;
                int addCount = 0;
                kjq = 0;
                X = 0;
                for (int i = 0; i < khn.Count; i++) {
                    toAdd[i] = false;
                    // Items for which t(i) is true are neither added nor counted.
                    if (t(i)) {
                        continue;
                    }
                    Xfa file = (Xfa)(khn[i]);
                    // An item with ne() false, no disk path (Xas.DJ true) and no stream is built
                    // from its name alone. k(false) is set, a name ending in "/" or "\" gets
                    // directory bit 16, and a zero nM() time is replaced by Xar.g() passed through
                    // Xac.k.
                    if (!file.ne() && norviNor.Xas.DJ(file.nH()) && file.nK() == null) {
                        file.k(false);
                        if (file.nB().EndsWith("/", System.StringComparison.Ordinal) || file.nB().EndsWith("\\", System.StringComparison.Ordinal)) {
                            file.h(file.na() | 16);
                        }
                        if (file.nM() == 0) {
                            long now = norviNor.Xar.g();
                            now = norviNor.Xac.k(now);
                            file.A(now);
                        }
                    } else {
                        file.k(true);
                    }
                    // add starts as !nr(); the duplicate check below can only turn it on.
                    bool add = (!file.nr());
                    // Only items with ne() false that R does not exclude are checked against the
                    // archive; all other items keep the starting value of add.
                    if (!file.ne() && !R(file.nH(), i)) {
                        if (!existing.c(file.nB())) {
                            add = true;
                        } else {
                            // A name already in the archive goes to the handler through P,
                            // together with an overwrite flag that defaults to T. A changed name
                            // means the item is added under the new name; otherwise a true flag
                            // adds it and marks the old entry for replacement. For example,
                            // "x.txt" returned as "x(1).txt" adds the item under the new name and
                            // keeps the old entry.
                            string name = file.nB();
                            string[] names = new string[]{name};
                            bool[] overwrite = new bool[]{T};
                            this.P(names, overwrite);
                            bool renamed = !name.Equals(names[0]);
                            bool replace = overwrite[0];
                            if (replace || renamed) {
                                if (renamed) {
                                    add = true;
                                    file.F(names[0]);
                                } else if (replace) {
                                    add = true;
                                    int j = 0;
                                    // Only the first archive entry whose d() equals the name is
                                    // marked.
                                    while (j < y.lbz)
                                    {
                                        if (name.Equals(y.k(j).d()))
                                        {
                                            toReplace[j] = true;
                                            break;
                                        }
                                        j++;
                                    }
                                    hasReplacements = true;
                                }
                            }
                        }
                        // With neither a rename nor an overwrite, the item is not added and c
                        // reports error 133.
                        if (!add) {
                            c("File already exists in the archive.", 133, i, file.nB());
                        }
                    }
                    if (add) {
                        toAdd[i] = true;
                        // The size comes from the stream's r.Length or, for files, from nI(). kjq
                        // later decides whether the writer gets IJ(true).
                        if (file.nK() != null)
                            kjq = kjq + file.nK().r.Length;
                        else
                            kjq = kjq + file.nI();
                        addCount++;
                    }
                }
                // Replacement removes the marked entries through y.E, the same call g uses for
                // deletion, with the temporary Xsl as its argument. The reader is then closed and
                // reopened as a new Xlh over kjr.
                if (hasReplacements) {
                    ((Xff)this).r = 2;
                    await y.E(toReplace, existing);
                    this.ll();
                    y = new Xlh(kjr, b(), kje, kjm);
                    ((Xff)this).r = 1;
                }
                // With nothing to add, no writer work happens and the method goes straight to
                // closing and rescanning.
                if (addCount > 0) {
                    ((Xlh)(y)).IS(x());
                    // The current file size plus kjq above 4200000000 sets IJ(true) on the writer,
                    // and so does the entry-count test below.
                    if ((new norviNor.XQu(kjr).Hf() + kjq) > 4200000000)
                        ((Xlh)(y)).IJ(true);
                    // The existing entries plus the added ones above 65534 also turn on Zip64,
                    // since the plain format's 16-bit entry count tops out at 65535.
                    if ((y.lbz + addCount) > 65534)
                        ((Xlh)(y)).IJ(true);
                    ((Xff)this).r = 2;
                    // Items being added pass the same root check and w handler as in Wa, but R is
                    // not applied again. They are written through O with an empty comment, and
                    // afterwards only N(true) and t(i) are updated.
                    for (int i = 0; i < khn.Count; i++) {
                        if (!toAdd[i])
                            continue;
                        bool[] skip = new bool[]{false};
                        if (!k(i)) {
                            skip[0] = true;
                            this.c("File has relative path outside the root folder.", 136, i, ((Xfa)(khn[i])).nB(), true);
                        }
                        this.w(i, skip);
                        if (skip[0]) {
                            continue;
                        }
                        Xfa file = (Xfa)(khn[i]);
                        int attributes = file.na();
                        await O(file.nB(), file.nH(), attributes, "", file.nK(), Xac.F(file.nM()), (Xlh)(y), file.nJ(), file.np(), file.nV(), file.nW(), file.nr(), file.nS());
                        if (!((Xff)this).R) {
                            file.N(true);
                            ((Xff)this).t(i);
                        }
                    }
                    // An abort ends the writer with m(), and a normal run ends it with nT().
                    if (((Xff)this).R) {
                        await ((Xlh)(y)).m();
                    } else {
                        await ((Xlh)(y)).nT();
                    }
                }
                // finished records that the reader is already closed, so the finally block does
                // not close it again. Unless R is set, Wu then reloads khn from the archive; R is
                // cleared afterwards.
                this.ll();
                finished = true;
                ((Xff)this).r = 0;
                if (!((Xff)this).R) {
                    await Wu();
                }
                ((Xff)this).R = false;
            }
            catch (System.IO.IOException ex)
            {
                this.A(ex);
            }
            finally {
                // Any r value other than 1 is reset to 0, including after errors. Only IOException
                // is caught and passed to A; other exceptions propagate after this cleanup.
                if (((Xff)this).r != 1)
                    ((Xff)this).r = 0;
                if (!finished) {
                    try {
                        this.ll();
                    } catch (System.IO.IOException ex) {
                        this.A(ex);
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the items whose names F matches against pattern but not against e. It rescans
        /// first so that khn lines up with the reader's entries, then calls y.s(), builds selected
        /// by khn index and hands it to y.E, and rescans again unless R is set. For example, with
        /// three items of which only the second matches, selected is {false, true, false}.
        /// </summary>
        public async Task g(string pattern) {
            if (((Xff)this).U())
                ((Xff)this).N(125, "Component is busy.");
            if (inMemoryArchive != null && inMemoryArchive.Length != 0)
                ((Xff)this).N(122, "Delete not supported for in-memory archives.");
            try {
                await Wu();
                await y.s();
                ((Xff)this).r = 2;
                bool[] selected = new bool[khn.Count];
                for (int i = 0; i < khn.Count; i++) selected[i] = (this.F(((Xfa)(khn[i])).nB(), pattern, false) && !this.F(((Xfa)(khn[i])).nB(), e, false));
                await y.E(selected, this);
                ((Xff)this).r = 1;
                if (!((Xff)this).R) {
                    await Wu();
                }
                ((Xff)this).R = false;
            } catch (System.IO.IOException ex)
            {
                this.A(ex);
            }
            finally {
                if (((Xff)this).r != 1)
                    ((Xff)this).r = 0;
            }
        }
        /// <summary>
        /// Follows the same flow as g, but calls y.d with the selection and with a snapshot of khn
        /// taken before the rescan; scanned must already be true.
        /// </summary>
        public async Task j(string pattern) {
            if (((Xff)this).U())
                ((Xff)this).N(125, "Component is busy.");
            if (inMemoryArchive != null && inMemoryArchive.Length != 0)
                ((Xff)this).N(122, "Delete not supported for in-memory archives.");
            if (!scanned)
                ((Xff)this).N(116, "Please scan the archive first before updating.");
            try {
                // Each item is cloned before Wu replaces khn; if Clone throws, the item itself
                // goes into the snapshot instead.
                XQV snapshot = new XQV();
                for (int i = 0; i < khn.Count; i++) {
                    try {
                        snapshot.Add(((Xfa)(khn[i])).Clone());
                    } catch (System.Exception) {
                        snapshot.Add((Xfa)(khn[i]));
                    }
                }
                await Wu();
                await y.s();
                ((Xff)this).r = 2;
                bool[] selected = new bool[khn.Count];
                for (int i = 0; i < khn.Count; i++) selected[i] = (this.F(((Xfa)(khn[i])).nB(), pattern, false) && !this.F(((Xfa)(khn[i])).nB(), e, false));
                await y.d(selected, snapshot, this);
                ((Xff)this).r = 1;
                if (!((Xff)this).R) {
                    await Wu();
                }
                ((Xff)this).R = false;
            } catch (System.IO.IOException ex)
            {
                this.A(ex);
            }
            finally {
                if (((Xff)this).r != 1)
                    ((Xff)this).r = 0;
            }
        }
        /// <summary>
        /// Method 0 and any unknown value give Xwe, 1 gives Xsr with model order U() and c(), and 2
        /// gives XsP with blockSize (default 9). Each call builds a new compressor.
        /// </summary>
        public Xsb b() {
            Xsb compressor;
            switch (compressionMethod) {
            case 0:
                compressor = new Xwe();
                break;
            case 1:
                compressor = new Xsr(U(), this.c());
                break;
            case 2:
                compressor = new XsP(blockSize);
                break;
            default:
                compressor = new Xwe();
                break;
            }
            return compressor;
        }
        /// <summary>
        /// Compresses the selected items of khn asynchronously. On a call made in StateIdle, it
        /// checks WI(), chooses the writer kuk, and applies the offset, the comment and the IJ
        /// flag; on a call made in StateContinue, it calls base.g() and reuses kuk. Items with
        /// base.l[i] true are written through Wf until R turns true, and the writer is finished and
        /// closed only when i() is true. If R is set at the end, the archive file is deleted and WK
        /// resets the settings.
        /// </summary>
        public override async Task WJ() {
            try {
                if (compressState == StateIdle) {
                    if (!WI())
                        return;
                    ((Xff)this).r = 2;
                    XQu archiveFile = kjr.Equals("") ? null : new XQu(kjr);
                    Xsb compressor = this.b();
                    // kjp with kji gives an Xau on kji with this object as its Xwm; kji alone
                    // gives an Xau with no Xwm. kjp without a path gives an Xau on a null stream,
                    // and kjp with a path wraps the file in XQc. Otherwise an Xly writes to the
                    // file through XTV in "rw" mode.
                    if (kjp && kji != null) {
                        kuk = new Xau(kji, compressor, kje, (Xwm)this);
                    } else if (kji != null) {
                        kuk = new Xau(kji, compressor, kje, (Xwm)null);
                    } else if (kjp && archiveFile == null) {
                        kuk = new Xau((XQP)null, compressor, kje, (Xwm)this);
                    } else if (kjp) {
                        kuk = new Xau((XQP)new XQc(archiveFile), compressor, kje, (Xwm)this);
                    } else {
                        kuk = new Xly(new norviNor.XTV(archiveFile, "rw"), compressor, kje);
                    }
                    kuk.Iy(g());
                    kuk.IT(true);
                    kuk.IS(ktw);
                    // IJ(true) is set when kjq exceeds 4200000000, when forceZip64 is on, or when
                    // khn holds 65534 items or more.
                    if (kjq > 4200000000 || forceZip64)
                        kuk.IJ(true);
                    if (!(khn.Count < 65534))
                        kuk.IJ(true);
                    // A global password combined with a streamed writer (kjp or kji) is refused
                    // with error 106 unless kty, the enablestreamingencryption setting, is true.
                    if (!password.Equals("") && (kjp || kji != null)) {
                        if (!kty) {
                            ((Xff)this).N(106, "Streaming not supported while encrypting zip files.");
                        }
                    }
                    // Example: l(false) then WJ leaves kuk open in StateContinue; l(true) then WJ
                    // calls base.g(), writes more items, runs nT, closes the writer and returns to
                    // StateIdle.
                    if (!this.i()) {
                        compressState = StateContinue;
                    }
                } else {
                    base.g();
                }
                for (int i = 0; i < khn.Count; i++)if (base.l[i] && !((Xff)this).R)await Wf(i, kuk);
                if (this.i()) {
                    if (!((Xff)this).R) {
                        await kuk.nT();
                    }
                    // A caller-supplied kji stays open unless D is true; in every other case the
                    // writer is closed with MH.
                    if (kji == null || D) {
                        kuk.MH();
                    }
                    kuk = null;
                    compressState = StateIdle;
                }
            } catch (System.Exception ex) {
                // Any failure returns compressState to StateIdle, closes the writer under the same
                // kji/D rule while ignoring close errors, and sets r to 0. IOException goes to A
                // and Xal is rethrown; anything else becomes error 700 naming its type, such as
                // "Unknown exception type (InvalidOperationException): " followed by the text from
                // Xal.P.
                compressState = StateIdle;
                try {
                    if ((kji == null || D) && kuk != null)
                        kuk.MH();
                } catch (System.Exception) {
                }
                ((Xff)this).r = 0;
                if (ex is System.IO.IOException) {
                    A((System.IO.IOException)ex);
                } else {
                    if (ex is Xal) {
                        throw (Xal)ex;
                    }
                    string typeName = ex.GetType().Name;
                    string message = "Unknown exception type (" + typeName + "): " + Xal.P(ex);
                    throw new Xal(700, message);
                }
            }
            ((Xff)this).r = 0;
            // After an abort, the archive file at kjr is deleted with Ha() (errors ignored), and
            // WK clears the settings.
            if (((Xff)this).R) {
                try {
                    new XQu(kjr).Ha();
                } catch (System.Exception) {
                }
                await WK();
            }
        }
        /// <summary>
        /// Synchronous twin of WJ. It uses Wa for each item, nJ to finish the writer, and Wq for
        /// the reset after an abort.
        /// </summary>
        public override void WT() {
            try {
                if (compressState == StateIdle) {
                    if (!WI())
                        return;
                    ((Xff)this).r = 2;
                    XQu archiveFile = kjr.Equals("") ? null : new XQu(kjr);
                    Xsb compressor = this.b();
                    if (kjp && kji != null) {
                        kuk = new Xau(kji, compressor, kje, (Xwm)this);
                    } else if (kji != null) {
                        kuk = new Xau(kji, compressor, kje, (Xwm)null);
                    } else if (kjp && archiveFile == null) {
                        kuk = new Xau((XQP)null, compressor, kje, (Xwm)this);
                    } else if (kjp) {
                        kuk = new Xau((XQP)new XQc(archiveFile), compressor, kje, (Xwm)this);
                    } else {
                        kuk = new Xly(new norviNor.XTV(archiveFile, "rw"), compressor, kje);
                    }
                    kuk.Iy(g());
                    kuk.IT(true);
                    kuk.IS(ktw);
                    if (kjq > 4200000000 || forceZip64)
                        kuk.IJ(true);
                    if (!(khn.Count < 65534))
                        kuk.IJ(true);
                    if (!password.Equals("") && (kjp || kji != null)) {
                        if (!kty) {
                            ((Xff)this).N(106, "Streaming not supported while encrypting zip files.");
                        }
                    }
                    if (!this.i()) {
                        compressState = StateContinue;
                    }
                } else {
                    base.g();
                }
                for (int i = 0; i < khn.Count; i++)if (base.l[i] && !((Xff)this).R)Wa(i, kuk);
                if (this.i()) {
                    if (!((Xff)this).R) {
                        kuk.nJ();
                    }
                    if (kji == null || D) {
                        kuk.MH();
                    }
                    kuk = null;
                    compressState = StateIdle;
                }
            } catch (System.Exception ex) {
                compressState = StateIdle;
                try {
                    if ((kji == null || D) && kuk != null)
                        kuk.MH();
                } catch (System.Exception) {
                }
                ((Xff)this).r = 0;
                if (ex is System.IO.IOException) {
                    A((System.IO.IOException)ex);
                } else {
                    if (ex is Xal) {
                        throw (Xal)ex;
                    }
                    string typeName = ex.GetType().Name;
                    string message = "Unknown exception type (" + typeName + "): " + Xal.P(ex);
                    throw new Xal(700, message);
                }
            }
            ((Xff)this).r = 0;
            if (((Xff)this).R) {
                try {
                    new XQu(kjr).Ha();
                } catch (System.Exception) {
                }
                Wq();
            }
        }
        /// <summary>
        /// kje wins when Xas.DJ reports it as set. Otherwise the result is "IBM437" while
        /// useIBM437AsDefault is true (the default), and kje as it is when that flag is false.
        /// </summary>
        private string GetEncodingName() {
            if (!norviNor.Xas.DJ(kje)) {
                return kje;
            } else if (useIBM437AsDefault) {
                return "IBM437";
            } else return kje;
        }
        /// <summary>
        /// Rebuilds khn from reader. It clears the list, adds one Xsa per reader entry, and copies
        /// the entry's time, names, values, attributes and flags into it along with the current
        /// global password. It then copies the reader's lbw into ktw and sets scanned. Wu, Wp and
        /// the temporary Xsl in O() call it.
        /// </summary>
        private void LoadEntries(XlG reader) {
            khn.Clear();
            for (int i = 0; i < reader.lbz; i++) {
                Xlj entry = reader.k(i);
                // After WD, index i refers to the new item because khn was cleared first. Both
                // name forms go through b and s with every U+00A0 character replaced by 'á'. Bk
                // receives XV() only when Xu() is true, and 0 otherwise.
                WD();
                ((Xfa)(khn.Q(i))).A(Xac.k(entry.Xb()));
                ((Xfa)(khn[i])).F(this.b(entry.d()).Replace('\u00A0', 'á'));
                ((Xfa)(khn[i])).Z(((Xff)this).s(entry.d()).Replace('\u00A0', 'á'));
                ((Xfa)(khn[i])).v(entry.b());
                ((Xfa)(khn[i])).BR(entry.j());
                ((Xfa)(khn[i])).h(entry.Xw());
                ((Xfa)(khn[i])).O(entry.Xa());
                ((Xfa)(khn[i])).BP(password);
                ((Xfa)(khn[i])).Bh(entry.P());
                ((Xfa)(khn[i])).s(entry.Q());
                ((Xfa)(khn[i])).Bk((entry.Xu() ? entry.XV() : 0));
                ((Xfa)(khn[i])).N(true);
            }
            ktw = reader.lbw;
            scanned = true;
        }
        /// <summary>
        /// Opens the archive for reading and reloads khn, closing any old reader first. The source
        /// is chosen in this order: kjj when it is set; otherwise kjr, when inMemoryArchive is null
        /// or empty (an empty kjr is reported as error 119); otherwise the in-memory bytes. It then
        /// awaits g(), applies usePlatformCompressionApi through R, loads the entries, calls l(),
        /// and leaves r at 1. On any exception, khn is emptied, l() runs and the error goes to A.
        /// </summary>
        public override async Task Wu() {
            if (((Xff)this).U())
                ((Xff)this).N(125, "Component is busy.");
            ((Xff)this).r = 1;
            try {
                if (y != null)
                    this.ll();
                if (kjj != null) {
                    y = new XlG(kjj, GetEncodingName(), kjm, ignoreVersion);
                } else if (inMemoryArchive == null || inMemoryArchive.Length == 0) {
                    if (kjr.Equals(""))
                        ((Xff)this).N(119, "A valid archive filename must be specified.");
                    y = new XlG(kjr, GetEncodingName(), kjm, ignoreVersion);
                } else {
                    y = new XlG(inMemoryArchive, GetEncodingName(), kjm, ignoreVersion);
                }
                await y.g();
                y.R(usePlatformCompressionApi);
                LoadEntries(y);
                y.l();
            }
            catch (System.Exception ex)
            {
                khn.Clear();
                ((Xff)this).l();
                A(ex);
            }
        }
        /// <summary>
        /// Synchronous twin of Wu; it calls N() on the reader instead of awaiting g().
        /// </summary>
        public override void Wp() {
            if (base.U())
                ((Xff)this).N(125, "Component is busy.");
            ((Xff)this).r = 1;
            try {
                if (y != null)
                    this.ll();
                if (kjj != null) {
                    y = new XlG(kjj, GetEncodingName(), kjm, ignoreVersion);
                } else if (inMemoryArchive == null || inMemoryArchive.Length == 0) {
                    if (kjr.Equals(""))
                        ((Xff)this).N(119, "A valid archive filename must be specified.");
                    y = new XlG(kjr, GetEncodingName(), kjm, ignoreVersion);
                } else {
                    y = new XlG(inMemoryArchive, GetEncodingName(), kjm, ignoreVersion);
                }
                y.N();
                y.R(usePlatformCompressionApi);
                LoadEntries(y);
                y.l();
            }
            catch (System.Exception ex)
            {
                khn.Clear();
                base.l();
                A(ex);
            }
        }
        /// <summary>
        /// Hands the item's password to the reader as bytes from GetPasswordBytes. An empty
        /// password leaves the reader's current key in place.
        /// </summary>
        protected internal override void IM(int index) {
            string filePassword = ((Xfa)(khn[index])).np();
            if (!filePassword.Equals("")) y.j(GetPasswordBytes(filePassword));
        }
        protected internal override void WX() {
            y.t();
        }
        protected internal override async Task WS() {
            await y.s();
        }
        protected internal override void Wy() {
            y.l();
        }
        /// <summary>
        /// Closes the reader through j() when there is one. y keeps the closed reader until Wu/Wp
        /// or the append path replace it.
        /// </summary>
        protected internal void ll() {
            if (y != null) {
                y.j();
            }
        }
        /// <summary>
        /// Extracts the entry at index from y. A directory entry (bit 16) only creates its folder
        /// under the prefix r, and only when the path is non-empty, kjg is true and nq() is null; a
        /// failed Hp() is error 113. Other entries are written through w with the reader's data
        /// stream. Their attributes are then applied with v when nq() is null, w reported success,
        /// R is false, kjg is true and the path is not empty.
        /// </summary>
        protected internal override void Ia(int index) {
            try {
                Xlj entry = y.k(index);
                if ((entry.Xw() & 16) != 0) {
                    if (((Xfa)(khn[index])).nH().Length > 0 && kjg && ((Xfa)(khn[index])).nq() == null) {
                        string path = ((Xfd)this).r + ((Xfa)(khn[index])).nH();
                        if (!(new XQu(path)).HV()) {
                            bool created = (new XQu(path)).Hp();
                            if (!created)
                                ((Xff)this).N(113, "Failed to create necessary directories.");
                        }
                    }
                } else {
                    bool written = this.w(((Xfa)(khn[index])).nH(), ((Xfa)(khn[index])).nB(), y.i(index), y.k(index).Xb(), index, ((Xfa)(khn[index])).nq());
                    if (((Xfa)(khn[index])).nq() == null & written && !((Xff)this).R && kjg && !((Xfa)(khn[index])).nH().Equals("")) v(new XQu(((Xfd)this).r + ((Xfa)(khn[index])).nH()), ((Xfa)(khn[index])).na());
                }
            }
            catch (System.IO.IOException ex)
            {
                A(ex);
            }
            catch (Xal ex)
            {
                // Error 105 leads to a password prompt through i, starting from "". An empty
                // answer rethrows; any other answer is stored on the item, applied with IM, and
                // the extraction is retried recursively. The cycle repeats for each further 105
                // error until the handler returns "".
                if (ex.g() == 105) {
                    string[] passwords = new string[]{""};
                    this.i(index, passwords);
                    if (passwords[0].Length == 0) {
                        throw ex;
                    }
                    ((Xfa)(khn[index])).BP(passwords[0]);
                    IM(index);
                    Ia(index);
                } else {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Asynchronous twin of Ia, writing through U and retrying with If.
        /// </summary>
        protected internal override async Task If(int index) {
            try {
                Xlj entry = y.k(index);
                if ((entry.Xw() & 16) != 0) {
                    if (((Xfa)(khn[index])).nH().Length > 0 && kjg && ((Xfa)(khn[index])).nq() == null) {
                        string path = ((Xfd)this).r + ((Xfa)(khn[index])).nH();
                        if (!(new XQu(path)).HV()) {
                            bool created = (new XQu(path)).Hp();
                            if (!created)
                                ((Xff)this).N(113, "Failed to create necessary directories.");
                        }
                    }
                } else {
                    bool written = await U(((Xfa)(khn[index])).nH(), ((Xfa)(khn[index])).nB(), y.i(index), y.k(index).Xb(), index, ((Xfa)(khn[index])).nq());
                    if (((Xfa)(khn[index])).nq() == null & written && !((Xff)this).R && kjg && !((Xfa)(khn[index])).nH().Equals("")) v(new XQu(((Xfd)this).r + ((Xfa)(khn[index])).nH()), ((Xfa)(khn[index])).na());
                }
            }
            catch (System.IO.IOException ex)
            {
                A(ex);
            }
            catch (Xal ex)
            {
                if (ex.g() == 105) {
                    string[] passwords = new string[]{""};
                    this.i(index, passwords);
                    if (passwords[0].Length == 0) {
                        throw ex;
                    }
                    ((Xfa)(khn[index])).BP(passwords[0]);
                    IM(index);
                    await If(index);
                } else {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Closes the reader if one is open.
        /// </summary>
        protected internal override void WL() {
            if (y != null)
                this.ll();
        }
        /// <summary>
        /// After the base reset, clears the global password (and, through E, each item's password),
        /// the comment and the markastext flag. It also resets the offset, scanned and the
        /// zip-specific flags, and returns compressState to StateIdle. WJ calls it after an abort.
        /// </summary>
        public override async Task WK() {
            await base.WK();
            E("");
            R("");
            this.A(false);
            startingOffset = 0;
            scanned = false;
            usePlatformCompressionApi = false;
            forceZip64 = false;
            enableDeleteFileEvents = false;
            compressState = StateIdle;
        }
        /// <summary>
        /// Synchronous counterpart of WK, used by WT after an abort.
        /// </summary>
        public override void Wq() {
            base.Wq();
            E("");
            R("");
            this.A(false);
            startingOffset = 0;
            scanned = false;
            usePlatformCompressionApi = false;
            forceZip64 = false;
            enableDeleteFileEvents = false;
            compressState = StateIdle;
        }
        /// <summary>
        /// Reports whether the data of the entry at index, or of every entry when index is
        /// negative, can be opened with its item password. It scans first when scanned is false,
        /// sets the key for each checked entry through IM, and opens the data stream only for
        /// entries whose P() is true. The first failure sets the result to false and stops the
        /// loop, and the reader is released through l() with errors ignored. For example, index 1
        /// checks only entry 1, and entries whose P() is false leave the result true.
        /// </summary>
        public async Task<bool> Z(int index) {
            bool result = true;
            if (!scanned)
                await Wu();
            try {
                await y.s();
                for (int i = 0; i < y.lbt.Length; i++) {
                    if ((index >= 0) && (index != i))
                        continue;
                    Xlj entry = y.lbt[i];
                    IM(i);
                    if (entry.P()) {
                        XQP stream = null;
                        try {
                            // Opening the stream is the test itself. The stream is closed right
                            // away, and close errors are ignored.
                            stream = y.i(i);
                        } catch (System.Exception) {
                            result = false;
                            break;
                        } finally {
                            if (stream != null) {
                                try {
                                    stream.MH();
                                } catch (System.Exception) {
                                }
                            }
                        }
                        stream = null;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            finally {
                try {
                    y.l();
                }
                catch (System.Exception)
                {
                }
            }
            return result;
        }
        /// <summary>
        /// Forwards to the owner's WM only when kjm is an XwP. Otherwise passwords stays as it came
        /// in, so Wa keeps the item's own password and Ia rethrows the 105 error.
        /// </summary>
        public void i(int index, string[] passwords) {
            if (kjm != null && kjm is XwP) {
                ((XwP)kjm).WM(index, passwords);
            }
        }
        /// <summary>
        /// Values for compressState: with StateIdle, WJ/WT set up a new writer; with StateContinue,
        /// they keep writing to kuk.
        /// </summary>
        private static int StateIdle = 0;
        private static int StateContinue = 1;
    }
}
