/*
 * Builds, reads and edits zip-style archives. The list lgu holds one CFQ record per entry. Writing
 * creates a writer in W (fh or fL), then hands each selected index to fN(int, Chg) or fP(int,
 * Chg), which call x or q to emit the header, the encryption settings, the data and an optional
 * hash. Reading goes through the reader in ltc: fP() or fN() rebuilds lgu through LoadEntries, and
 * UE or Um extracts one index. Append (CC), delete (ss) and update (sk) rescan the archive and set
 * base.v to 2 while rewriting it, then back to 1 or 0. Settings arrive as text through Y and are
 * stored in fields that x, q and CJ read later.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace zalveZo {

  internal class CtJ : Cgn, Ctu
  {
    /// <summary>
    /// Reader for an existing archive. Scans assign a ChS here, and CC assigns a ChI when
    /// appending; CQ closes it.
    /// </summary>
    protected internal ChS ltc;

    // The in-memory archive data.
    private byte[] archiveData = null;

    // The comment for the entire archive.
    protected internal string ltd = "";

    /// <summary>
    /// Passes only length to B, together with liu and the running total lis, which is the same
    /// argument order x and q use when they report progress.
    /// </summary>
    public void SW(byte[] data, int offset, int length) {
      B(data, length, liu, lis);
    }

    public void s(long offset) {
      startingOffset = offset;
    }
    public long X() {
      return startingOffset;
    }

    public bool J() {
      return inheritPermissions;
    }

    public void D(bool value) {
      inheritPermissions = value;
    }

    /// <summary>
    /// Null becomes "". The value is pushed to every existing record, and LoadEntries applies it to
    /// records it creates later. In x and q, a non-empty value overrides each entry's own password.
    /// </summary>
    public virtual void X(string value) {
      password = value == null ? "" : value;
      for (int i = 0; i < lgu.Count; i++) {
        ((CFQ)lgu[i]).UT(password);
      }
    }

    public bool K() {
      return enableDeleteFileEvents;
    }

    public bool Q() {
      return closeArchiveAfterCompress;
    }

    public void V(bool value) {
      closeArchiveAfterCompress = value;
    }

    public int g() {
      return compressionMethod;
    }

    public void Q(int value) {
      compressionMethod = value;
    }

    public int F() {
      return subAllocSize;
    }

    public void n(int value) {
      subAllocSize = value;
    }

    public int l() {
      return maxModelOrder;
    }

    public void B(int value) {
      maxModelOrder = value;
    }

    public string p() {
      return ltd;
    }

    public void M(string value) {
      if (value == null) value = "";
      ltd = value;
    }

    public override Cpm fU() {
      return lgu;
    }

    protected internal override void fG() {
      lgu.Add(new CtK());
    }

    /// <summary>
    /// An empty value gives an empty array. Otherwise the value is converted by CpX.se when base.f
    /// is empty, or by CpX.sr with base.f when it is not.
    /// </summary>
    private byte[] GetPasswordBytes(string value) {
      if (value.Equals("")) {
        return new byte[0];
      }
      else if (base.f.Equals("")) {
        return CpX.se(value);
      }
      return CpX.sr(value, base.f);
    }

    public void y(bool value) {
      lte = value;
    }

    public bool u() {
      return lte;
    }

    public void i(bool value) {
      o = value;
    }

    public bool n() {
      return o;
    }

    /// <summary>
    /// Stored in v and pushed to every record. When the component-wide password is in use, x reads
    /// v instead of the per-entry uniqueKeys argument.
    /// </summary>
    public void e(bool value) {
      v = value;
      for (int i = 0; i < lgu.Count; i++) {
        ((CFQ)lgu[i]).l(value);
      }
    }

    public bool CX() {
      return v;
    }

    /// <summary>
    /// Dropping archiveData makes the next scan read from the file name or stream instead of an old
    /// buffer.
    /// </summary>
    public override void dz(string value) {
      base.dz(value);
      archiveData = null;
    }

    /// <summary>
    /// Each branch handles one setting name. When config.y() is true it returns the current value
    /// as text; otherwise it stores the supplied value and returns "". Names no branch handles go
    /// to base.Y.
    /// </summary>
    protected internal override async Task<string> Y(Chn config) {
      if (config.Uj("StartingOffset")) {
        if (config.y()) {
          return X().ToString();
        }
        s(config.D());
        return "";
      }
      if (config.Uj("markastext")) {
        if (config.y()) {
          return u().ToString();
        }
        y(config.s());
        return "";
      }
      if (config.Uj("writetoprogressevent")) {
        if (config.y()) {
          return w().ToString();
        }
        ((CFX)this).w(config.s());
        return "";
      }
      if (config.Uj("enablestreamingencryption")) {
        if (config.y()) {
          return n().ToString();
        }
        i(config.s());
        return "";
      }
      if (config.Uj("aesgenerateuniquekeys")) {
        if (config.y()) {
          return CX().ToString();
        }
        e(config.s());
        return "";
      }
      if (config.Uj("ignoreversion")) {
        if (config.y()) {
          return ignoreVersion.ToString();
        }
        ignoreVersion = config.s();
        return "";
      }
      // Per-entry setting: config.l() chooses the record in lgu. The read path only answers when
      // that index is below lgu.Count.
      if (config.Uj("Files.CompressionLevel")) {
        if (config.y() && config.l() < lgu.Count) {
          return ((CtK)lgu[config.l()]).s().ToString();
        }
        ((CtK)lgu[config.l()]).M(config.o());
        return "";
      }
      // The salt is read from and stored on the CtK record through vp and UB. The 8 passed to
      // CpX.M and CpX.V is given without explanation. fN, fP and CC later pass vp() to x or q as
      // salt.
      if (config.Uj("Files.Salt")) {
        if (config.y() && config.l() < lgu.Count) {
          byte[] salt = ((CtK)lgu[config.l()]).vp();
          return CpX.st(CpX.M(8, salt));
        }
        byte[] newSalt = CpX.V(8, CpX.sL(config.H()));
        ((CtK)lgu[config.l()]).UB(newSalt);
        return "";
      }
      if (config.Uj("UseFileModifiedByte")) {
        if (config.y()) {
          return useFileModifiedByte.ToString();
        }
        useFileModifiedByte = config.s();
        return "";
      }
      if (config.Uj("InheritPermissions")) {
        if (config.y()) {
          return inheritPermissions.ToString();
        }
        inheritPermissions = config.s();
        return "";
      }
      if (config.Uj("CompressionMethod")) {
        if (config.y()) {
          return g().ToString();
        }
        Q(config.o());
        return "";
      }
      if (config.Uj("SubAllocSize")) {
        if (config.y()) {
          return F().ToString();
        }
        n(config.o());
        return "";
      }
      if (config.Uj("MaximumModelOrder")) {
        if (config.y()) {
          return l().ToString();
        }
        B(config.o());
        return "";
      }
      if (config.Uj("BlockSize")) {
        if (config.y()) {
          return blockSize.ToString();
        }
        blockSize = config.o();
        return "";
      }
      if (config.Uj("CloseArchiveAfterCompress")) {
        if (config.y()) {
          return Q().ToString();
        }
        V(config.s());
        return "";
      }
      // Read-only: a write request leaves the record unchanged and returns "".
      if (config.Uj("Files.FileHash")) {
        if (config.y() && config.l() < lgu.Count) {
          return ((CtK)lgu[config.l()]).vM();
        }
        return "";
      }
      if (config.Uj("forceZip64Format")) {
        if (config.y()) {
          return forceZip64.ToString();
        }
        forceZip64 = config.s();
        return "";
      }
      if (config.Uj("usePlatformCompressionApi")) {
        if (config.y()) {
          return usePlatformCompressionApi.ToString();
        }
        usePlatformCompressionApi = config.s();
        return "";
      }
      if (config.Uj("EnableDeleteFileEvents")) {
        if (config.y()) {
          return enableDeleteFileEvents.ToString();
        }
        enableDeleteFileEvents = config.s();
        return "";
      }
      // Read-only: reading runs sX on config.l(), so a negative index checks every entry, and the
      // result is returned as "True" or "False".
      if (config.Uj("VerifyPassword")) {
        if (config.y()) {
          bool valid = await sX(config.l());
          return valid.ToString();
        }
        return "";
      }
      if (config.Uj("UseIBM437AsDefaultEncoding")) {
        if (config.y()) {
          return useIBM437AsDefaultEncoding.ToString();
        }
        useIBM437AsDefaultEncoding = config.s();
        return "";
      }
      // Setting names not matched above fall through to the base class.
      return await base.Y(config);
    }

    /// <summary>
    /// Text flag. x and q copy it to each new entry through CM.
    /// </summary>
    internal bool lte = false;
    /// <summary>
    /// Must be true when a password is combined with stream output, otherwise fL and fh raise error
    /// 106.
    /// </summary>
    internal bool o = false;
    internal bool v = false;
    private bool ignoreVersion = false;
    private bool useFileModifiedByte = false;
    private bool inheritPermissions = false;
    private string password = "";
    /// <summary>
    /// Used as the encryption value in x and q whenever the component-wide password is set. 0 takes
    /// the checksum path.
    /// </summary>
    private int encryptionAlgorithm = 0;
    private long startingOffset = 0;
    private int compressionMethod = 0; //Compression Method
    /// <summary>
    /// subAllocSize and maxModelOrder are handed to CtF when compressionMethod is 1; blockSize goes
    /// to CtE when it is 2.
    /// </summary>
    private int subAllocSize = 64; //suballocSize
    private int maxModelOrder = 16; //MaxModelOrder
    private int blockSize = 9; //BlockSize
    /// <summary>
    /// When true, each fL or fh call finishes and closes W. When false, state becomes StateOpen and
    /// the next call reuses W.
    /// </summary>
    private bool closeArchiveAfterCompress = true;
    private int state = StateIdle; //State

    private bool forceZip64 = false;
    private bool useIBM437AsDefaultEncoding = true;

    /// <summary>
    /// Set only by LoadEntries and cleared by fj and fW. sk refuses to run without it, and sX scans
    /// first when it is false.
    /// </summary>
    private bool isScanned = false;
    private bool enableDeleteFileEvents = false;
    private bool usePlatformCompressionApi = false;
    /// <summary>
    /// Writer for the compress path. It exists only between opening in fL or fh and the end of that
    /// call, or across calls while state is StateOpen.
    /// </summary>
    internal Chg W = null;

    /// <summary>
    /// owner is kept in t only when it is a ClE. Otherwise the password callback in i does nothing
    /// and the passwords passed in stay unchanged.
    /// </summary>
    public CtJ(object owner, object parent) : base(parent) {
      if (owner is ClE) {
        this.t = (ClE)owner;
      }
    }

    /// <summary>
    /// Computes the checksum that x stores before the entry header. With no stream it reads the
    /// file at fileName in blocks of CFX.lio until j returns -1, then calls St on the file.
    /// </summary>
    private long ComputeCrc(string fileName, COS input) {
      if (input == null) {
        COI file = new COI(fileName);
        byte[] buffer = new byte[CFX.lio];
        int read = 0;
        CJX crc = new CJX();
        while ((read = file.j(buffer, 0, CFX.lio)) != -1) {
          crc.mC(buffer, 0, read);
        }
        file.St();
        return crc.vv();
      }
      else {
        // A caller stream is read here and again by x for the entry data. So after hashing, Sf is
        // given minus the byte count, and CpJ 106 reports a stream that vm() rejects.
        long total = 0;
        byte[] buffer = new byte[CFX.lio];
        int read = 0;
        CJX crc = new CJX();
        while ((read = input.j(buffer, 0, CFX.lio)) != -1) {
          total += read;
          crc.mC(buffer, 0, read);
        }
        input.Sf(-total);
        if (!input.vm()) {
          throw new CpJ(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
        }
        return crc.vv();
      }
    }

    /// <summary>
    /// Awaitable version of ComputeCrc using qq, used by q. The stream must meet the same Sf and
    /// vm() conditions.
    /// </summary>
    private async Task<long> ComputeCrcAsync(string fileName, COS input) {
      if (input == null) {
        COI file = new COI(fileName);
        byte[] buffer = new byte[CFX.lio];
        int read = 0;
        CJX crc = new CJX();
        while ((read = await file.qq(buffer, 0, CFX.lio)) != -1) {
          crc.mC(buffer, 0, read);
        }
        file.St();
        return crc.vv();
      }
      else {
        long total = 0;
        byte[] buffer = new byte[CFX.lio];
        int read = 0;
        CJX crc = new CJX();
        while ((read = await input.qq(buffer, 0, CFX.lio)) != -1) {
          total += read;
          crc.mC(buffer, 0, read);
        }
        input.Sf(-total);
        if (!input.vm()) {
          throw new CpJ(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
        }
        return crc.vv();
      }
    }

    /// <summary>
    /// Writes one entry to output and returns the ChY describing it. It returns null when lih
    /// becomes true during the data loop. input, when non-null, is read, and St is called on it in
    /// the finally block.
    /// </summary>
    public ChY x(string name, string path, int attributes, string attributeText, COS input, long modified, Chg output, int encryption, string entryPassword, bool uniqueKeys, int level, bool useFile, byte[] salt){
      // Progress through B is reported only for Chl and ChI writers; a Chp writer gets none.
      bool reportProgress = (output is Chl || output is ChI);

      ChY entry = new ChY(name);

      // With neither a stream nor a path-backed source, the caller-supplied modified value is used
      // instead of the file's time from Cpp.cc().
      if(input == null && useFile) {
        entry.CW((new Cpp(path)).cc());
      } else {
        entry.CW(modified);
      }

      entry.CI(attributes);
      entry.Cu(attributeText);  //set the attributes

      entry.CM(this.u());

      // Directory paths and attributes containing bit 16 get method 0, CY(10) and zero T and n.
      // After Ux the method returns, so no password, size or data step runs.
      if (eS(path) || ((attributes & 16) == 16)) {
        entry.K(0);
        entry.CY(10);
        entry.T(0);
        entry.n(0);

        output.Ux(entry);
        return entry;
      }

      // Any negative level means the default liq; level 0 then stores the entry the same way a
      // directory is stored.
      if (level < 0) {
        level = liq;
      }

      entry.M(level);

      if (level == 0) {
        entry.K(0);

        entry.CY(10);
      } else {
        // compressionMethod 0, 1 and 2 give method codes 8, 98 and 12, matching the compressors CJ
        // builds. Only method 0 passes level on to the writer through Uh. Other values leave the
        // method unset.
        switch (compressionMethod) {
          case (0):
            entry.K(8);
            output.Uh(level);
            break;
          case (1):
            entry.K(98);
            break;
          case (2):
            entry.K(12);
            break;
          default:
            break;
        }
      }

      //Password

      if (!(password.Equals("") && entryPassword.Equals(""))) {
        // Runs when either password is set, and the component password wins. Example: password ""
        // with entryPassword "k" uses "k", uniqueKeys and encryption as passed. Password "p"
        // instead uses "p", v and encryptionAlgorithm.
        entry.Z(f);
        entry.Cj(password.Equals("") ? entryPassword : password);
        entry.e(true);
        entry.g(password.Equals("") ? uniqueKeys : v);
        entry.s(salt);

        encryption = password.Equals("") ? encryption : this.encryptionAlgorithm;

        if (encryption == 0) //its no AES
        {
          // Without useFileModifiedByte, the checksum must be known before Ux writes the header,
          // so the source is read in advance. With neither input nor useFile it is 0.
          if (!useFileModifiedByte) {
            entry.Q(input != null || useFile ? ComputeCrc(path, input) : 0L);
          }
          else {
            entry.V(true);
          }
        }
        else {
          entry.l(encryption);
        }
      }

      if (input != null) {
        // Sources longer than 4,200,000,000 bytes call entry.o(true), the same call forceZip64
        // forces below.
        if (input.mgg.Length > 4200000000L) {
          entry.o(true);
        }
      }
      else {
        if (((new Cpp(path)).ch()) > 4200000000L) {
          entry.o(true);
        }
      }

      if (this.forceZip64) {
        entry.o(true);
      }

      // Ux must come after every header field above is set, and before any data is written through
      // r.
      output.Ux(entry);

      // The file is opened only now, after ComputeCrc has read and closed its own copy.
      if (input == null && useFile) {
        input = new COI(path);
      }

      if (input != null) {
        //compute file hash
        HashAlgorithm hash = null;
        // A hash is built only when CpX.kB is false for the name from s(). A
        // CryptographicException there becomes CpJ 300.
        if (!CpX.kB(((CFX)this).s())) {
          try{
            hash = Qu.u(((CFX)this).s());
          }catch(CryptographicException){
            throw new CpJ(300, "Not supported hash algorithm:" + ((CFX)this).s());
          }
        }

        byte[] buffer = new byte[CFX.lio];
        int read = 0;
        try {
          // lis keeps growing across entries, so progress passed to B is cumulative for the whole
          // operation, not per file. Setting lih stops the loop after the current block.
          while (((read = input.j(buffer, 0, CFX.lio)) != -1) && !lih) {
            this.lis += read;

            if (reportProgress) {
              B((byte[])null, 0, liu, this.lis);
            }

            if (read > 0 && hash != null) {
              try {
                byte[] hashOutput = new byte[CFX.lio];
                hash.TransformBlock(buffer, 0, read, hashOutput, 0);
              }catch(CryptographicException e){
                throw new CpJ(301, "Error computing hash:" + CpJ.s(e));
              }
            }

            output.r(buffer, 0, read);
            ((vz)this).s(0);
          }

          if (hash != null) {
            try
            {
              // The hash is finished with a zero-length final block, and the digest is stored on
              // the entry with u.
              hash.TransformFinalBlock(JJ.biy, 0, 0);
            }catch(CryptographicException e){
              throw new CpJ(301, "Error computing hash:" + CpJ.s(e));
            }
            entry.u(hash.Hash);
          }
        }
        finally {
          input.St();
        }
      }

      // An entry interrupted by lih gets no tU call and returns null. The callers then skip
      // copying results into lgu.
      if (lih) {
        return null;
      }

      output.tU();
      return entry;
    }

    /// <summary>
    /// Awaitable version of x with the same steps. It uses UL for the header, ComputeCrcAsync, qm
    /// for data, mG in place of s(0), and tx to finish.
    /// </summary>
    public async Task<ChY> q(string name, string path, int attributes, string attributeText, COS input, long modified, Chg output, int encryption, string entryPassword, bool uniqueKeys, int level, bool useFile, byte[] salt) {
      bool reportProgress = (output is Chl || output is ChI);

      ChY entry = new ChY(name);

      if (input == null && useFile) {
        entry.CW((new Cpp(path)).cc());
      } else {
        entry.CW(modified);
      }

      entry.CI(attributes);
      entry.Cu(attributeText);  //set the attributes

      entry.CM(this.u());

      // Same directory rule as x: bit 16 or a directory path writes a header only and returns.
      if (eS(path) || ((attributes & 16) == 16)) {
        entry.K(0);
        entry.CY(10);
        entry.T(0);
        entry.n(0);

        await output.UL(entry);
        return entry;
      }

      if (level < 0) {
        level = liq;
      }

      entry.M(level);

      if (level == 0) {
        entry.K(0);
        entry.CY(10);
      } else {
        switch (compressionMethod) {
          case (0):
            entry.K(8);
            output.Uh(level);
            break;
          case (1):
            entry.K(98);
            break;
          case (2):
            entry.K(12);
            break;
          default:
            break;
        }
      }

      // The password priority is the same as in x: a non-empty component password overrides
      // entryPassword, uniqueKeys and encryption.
      if (!(password.Equals("") && entryPassword.Equals(""))) {
        entry.Z(f);
        entry.Cj(password.Equals("") ? entryPassword : password);
        entry.e(true);
        entry.g(password.Equals("") ? uniqueKeys : v);
        entry.s(salt);

        encryption = password.Equals("") ? encryption : this.encryptionAlgorithm;

        if (encryption == 0) //its no AES
        {
          if (!useFileModifiedByte) {
            entry.Q(input != null || useFile ? await ComputeCrcAsync(path, input) : 0L);
          }
          else {
            entry.V(true);
          }
        }
        else {
          entry.l(encryption);
        }
      }

      // Same size test as x: over 4,200,000,000 bytes, or forceZip64, calls entry.o(true).
      if (input != null) {
        if (input.mgg.Length > 4200000000L) {
          entry.o(true);
        }
      }
      else {
        if (((new Cpp(path)).ch()) > 4200000000L) {
          entry.o(true);
        }
      }

      if (this.forceZip64) {
        entry.o(true);
      }

      await output.UL(entry);

      if (input == null && useFile) {
        input = new COI(path);
      }

      if (input != null) {
        //compute file hash
        HashAlgorithm hash = null;
        if (!CpX.kB(((CFX)this).s())) {
          try {
            hash = Qu.u(((CFX)this).s());
          } catch (CryptographicException) {
            throw new CpJ(300, "Not supported hash algorithm:" + ((CFX)this).s());
          }
        }

        byte[] buffer = new byte[CFX.lio];
        int read = 0;
        try {
          // Unlike x, one output buffer is reused for every TransformBlock call; its contents are
          // not read.
          byte[] hashOutput = new byte[CFX.lio];
          while (((read = await input.qq(buffer, 0, CFX.lio)) != -1) && !lih) {
            this.lis += read;

            if (reportProgress) {
              B((byte[])null, 0, liu, this.lis);
            }

            if (read > 0 && hash != null) {
              try {
                hash.TransformBlock(buffer, 0, read, hashOutput, 0);
              } catch (CryptographicException e) {
                throw new CpJ(301, "Error computing hash:" + CpJ.s(e));
              }
            }

            await output.qm(buffer, 0, read);
            await mG(0);
          }

          if (hash != null) {
            try {
              hash.TransformFinalBlock(JJ.biy, 0, 0);
            } catch (CryptographicException e) {
              throw new CpJ(301, "Error computing hash:" + CpJ.s(e));
            }
            entry.u(hash.Hash);
          }
        }
        finally {
          input.St();
        }
      }

      if (lih) {
        return null;
      }

      await output.tx();
      return entry;
    }

    /// <summary>
    /// Writes lgu[index] through x. skip is a one-element array so that base.o can change the
    /// decision set by p and by the root-folder check. A path outside the root forces a skip and
    /// reports error 136.
    /// </summary>
    protected internal virtual void fN(int index, Chg output)
    {
      bool[] skip = {this.p(((CFQ)lgu[index]).R(), index)};

      if (!base.i(index))
      {
        skip[0] = true;
        s("File has relative path outside the root folder.", 136, index, ((CFQ)lgu[index]).M(), true);
      }

      base.o(index, skip);

      if (skip[0]) {
        return;
      }

      // A directory record with no stream gets its attributes from the directory itself through c.
      // x then sees bit 16 in most such cases and writes a header only.
      if (((CFQ)lgu[index]).vl() == null && eS(((CFQ)lgu[index]).R())) {
        int dirAttributes = c(new Cpp(((CFQ)lgu[index]).R()), true);
        ((CFQ)lgu[index]).s(dirAttributes);
      }

      int attributes = ((CFQ)lgu[index]).u();
      string entryPassword = ((CFQ)lgu[index]).vQ();
      if (entryPassword == null)
        entryPassword = "";
      // The password callback may replace the record's password for this entry only; a null
      // password is treated as "".
      string[] passwords = {entryPassword};
      i(index, passwords);

      if (!entryPassword.Equals(passwords[0])){
        entryPassword = passwords[0];
      }

      ChY entry = (x(((CFQ)lgu[index]).M(), ((CFQ)lgu[index]).R(), attributes, ((CFQ)lgu[index]).p(), ((CFQ)lgu[index]).vl(), Cpt.F(((CFQ)lgu.B(index)).n()), output, ((CFQ)lgu[index]).o(), entryPassword, ((CFQ)lgu[index]).Q(), ((CFQ)lgu[index]).s(), ((CFQ)lgu[index]).F(), ((CFQ)lgu[index]).vp()));

      // After a completed write, the stored results from the ChY (M, w, o and n) are copied back
      // into the record, the record is flagged with H(true), and D(index) runs.
      if (!this.lih)
      {
        ((CFQ)lgu[index]).R(entry.M());
        ((CFQ)lgu[index]).Q(entry.w());
        ((CFQ)lgu[index]).D(entry.o());
        ((CFQ)lgu[index]).H(true);
        ((CFQ)lgu[index]).UH(entry.n());
        D(index);
      }
    }

    /// <summary>
    /// Awaitable version of fN(int, Chg), used by fL. It applies the same skip, directory-attribute
    /// and password steps, then calls q.
    /// </summary>
    protected internal virtual async Task fP(int index, Chg output)
    {
      bool[] skip = {this.p(((CFQ)lgu[index]).R(), index)};
      if (!base.i(index))
      {
        skip[0] = true;
        s("File has relative path outside the root folder.", 136, index, ((CFQ)lgu[index]).M(), true);
      }

      base.o(index, skip);

      if (skip[0])
      {
        return;
      }

      if (((CFQ)lgu[index]).vl() == null && eS(((CFQ)lgu[index]).R()))
      {
        int dirAttributes = c(new Cpp(((CFQ)lgu[index]).R()), true);
        ((CFQ)lgu[index]).s(dirAttributes);
      }

      int attributes = ((CFQ)lgu[index]).u();
      string entryPassword = ((CFQ)lgu[index]).vQ();
      if (entryPassword == null)
        entryPassword = "";
      string[] passwords = {entryPassword};
      i(index, passwords);
      if (!entryPassword.Equals(passwords[0]))
      {
        entryPassword = passwords[0];
      }

      ChY entry = await q(((CFQ)lgu[index]).M(), ((CFQ)lgu[index]).R(), attributes, ((CFQ)lgu[index]).p(), ((CFQ)lgu[index]).vl(), Cpt.F(((CFQ)lgu.B(index)).n()), output, ((CFQ)lgu[index]).o(), entryPassword, ((CFQ)lgu[index]).Q(), ((CFQ)lgu[index]).s(), ((CFQ)lgu[index]).F(), ((CFQ)lgu[index]).vp());

      if (!this.lih)
      {
        ((CFQ)lgu[index]).R(entry.M());
        ((CFQ)lgu[index]).Q(entry.w());
        ((CFQ)lgu[index]).D(entry.o());
        ((CFQ)lgu[index]).H(true);
        ((CFQ)lgu[index]).UH(entry.n());
        D(index);
      }
    }

    /// <summary>
    /// Linear scan using ordinal, case-sensitive equality against each record's M().
    /// </summary>
    public bool sf(string name) {
      for (int i = 0; i < this.lgu.Count; i++) {
        if (((CFQ)lgu[i]).M().Equals(name)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Appends the selected records to the archive file liu. In-memory and stream archives are
    /// refused. Existing names go through the H callback, which can rename them, replace them or
    /// report them as already present.
    /// </summary>
    public async Task CC()
    {
      if (this.H())
      {
        this.s(125, "Component is busy.");
      }

      if (archiveData != null && archiveData.Length != 0) {
        this.s(121, "Append not supported for in-memory archives.");
      }
      else if (L != null) {
        this.s(121, "Append not supported for streamed archives.");
      }
      else if (liu.Length == 0) {
        this.s(121, "Append not supported for in-memory archives.");
      }
      else if (!(new Cpp(liu)).e()) {
        this.s(119, "A valid archive filename must be specified.");
      }

      bool closed = false;
      try {
        try {
          // A second CtJ with copied settings loads the existing entries, so that sf can test for
          // name clashes without disturbing this component's own list.
          CtJ existing = new CtJ(t, new Object());
          existing.D(J());
          existing.w(V());
          existing.dz(this.a());

          if (this.H())
          {
            this.s(125, "Component is busy.");
          }

          if (base.v == 1 && !ltc.i()) {
            this.ltc = new ChI(liu, CJ(), f, t);
            existing.LoadEntries(ltc);
          }
          else {
            base.v = 1;
            this.ltc = new ChI(liu, CJ(), f, t);
            existing.LoadEntries(ltc);
          }

          bool[] add = new bool[lgu.Count];
          bool[] replace = new bool[ltc.x];
          bool hasReplaced = false;
          int count = 0;
          this.lit = 0;
          this.lis = 0;

          for (int i = 0; i < lgu.Count; i++)
          {
            add[i] = false;

            if (!base.y(i)) {
              CFQ entry = (CFQ) lgu[i];

              // Records with no path and no stream become name-only entries. A trailing slash or
              // backslash adds bit 16, and a zero time becomes the current time converted through
              // Cpt.s.
              if (!entry.D() && CpX.kB(entry.R()) && entry.vl() == null) {
                entry.B(false);
                if (entry.M().EndsWith("/", StringComparison.Ordinal) || entry.M().EndsWith("\\", StringComparison.Ordinal)) {
                  entry.s(entry.u() | 16);
                }

                if (0 == entry.n()) {
                  long time = CpF.e();
                  time = Cpt.s(time);
                  entry.e(time);
                }
              }
              else {
                entry.B(true);
              }

              bool shouldAdd = !entry.F();
              if (!entry.D() && !p(entry.R(), i))
              {
                if (!existing.sf(entry.M())) {
                  shouldAdd = true;
                }
                else {
                  string name = entry.M();
                  string[] names = {name};
                  // The overwrite default comes from j. A changed name in names[0] adds the record
                  // under that name. Otherwise overwrite marks the first archive entry with the
                  // same name in replace, and the record is added again.
                  bool[] overwrite = {j};
                  H(names, overwrite);
                  bool renamed = (!name.Equals(names[0]));
                  bool replaceExisting = overwrite[0];

                  if (renamed || replaceExisting) {
                    if (renamed) {
                      shouldAdd = true;
                      entry.o(names[0]);
                    }
                    else if (replaceExisting) {
                      shouldAdd = true;
                      for (int k = 0; k < ltc.x; k++) {
                        if (name.Equals(ltc.H(k).s())) {
                          replace[k] = true;
                          break;
                        }
                      }
                      hasReplaced = true;
                    }
                  }
                }

                if (!shouldAdd) {
                  this.s("File already exists in the archive.", 133, i, entry.M());
                }
              }

              // lit totals the bytes to add, using the stream length or J() for each record. Below
              // it is compared with the file size.
              if (shouldAdd) {
                add[i] = true;

                if (entry.vl() != null) {
                  this.lit += entry.vl().mgg.Length;
                }
                else {
                  this.lit += entry.J();
                }

                count++;
              }
            }
          }

          //remove the entries that are replaced
          if (hasReplaced)
          {
            // Replaced entries are removed first. The reader is then closed and reopened with a
            // fresh ChI, so the append sees the rewritten file.
            base.v = 2;
            await ltc.e(replace, existing);

            this.CQ();
            ltc = new ChI(liu, CJ(), f, t);
            base.v = 1;
          }

          //add files.
          if (count > 0)
          {
            ((ChI)ltc).UN(p());
            // Example: a 4,000,000,000-byte archive plus 300,000,000 new bytes exceeds
            // 4,200,000,000, which calls Ud(true). More than 65534 total entries does the same.
            if ((new Cpp(liu)).ch() + this.lit > 4200000000L)
            {
              ((ChI)ltc).Ud(true);
            }
            if (ltc.x + count > 65534) {
              ((ChI)ltc).Ud(true);
            }

            base.v = 2;

            for (int i = 0; i < this.lgu.Count; i++)
            {
              if (!add[i])
              {
                continue;
              }

              bool[] skip = new bool[1];
              if (!base.i(i))
              {
                skip[0] = true;
                s("File has relative path outside the root folder.", 136, i, ((CFQ)lgu[i]).M(), true);
              }

              base.o(i, skip);

              if (skip[0])
              {
                continue;
              }

              CFQ entry = (CFQ) lgu[i];
              int attributes = entry.u();
              await q(entry.M(), entry.R(), attributes, "", entry.vl(), Cpt.F(entry.n()), (ChI)ltc, entry.o(), entry.vQ(), entry.Q(), entry.s(), entry.F(), entry.vp());

              if (!lih)
              {
                entry.H(true);
                D(i);
              }
            }

            // A write cut short by lih ends through s(); a full run ends through th().
            if (this.lih)
            {
              await ((ChI)ltc).s();
            }
            else
            {
              await ((ChI)ltc).th();
            }
          }

          // The reader is closed and base.v returns to 0 before rescanning, so fN() sees the new
          // file. closed stops the finally block from calling CQ a second time.
          this.CQ();
          closed = true;
          base.v = 0;

          if (!this.lih)
          {
            await this.fN();
          }

          this.lih = false;
        }
        catch (IOException e) {
          this.X(e);
        }
      }
      finally {
        // Reached on every exit path, so a failure never leaves base.v at 2.
        if (base.v != 1) {
          base.v = 0;
        }
        if (!closed) {
          try {
            this.CQ();
          }
          catch (IOException e) {
            this.X(e);
          }
        }
      }
    }

    /// <summary>
    /// Deletes every entry whose name matches pattern and does not match lgv. It rescans first, so
    /// the indexes in the delete mask line up with the reader's entries, then rescans again after
    /// ltc.e rewrites the archive.
    /// </summary>
    public async Task ss(string pattern)
    {
      if (this.H()) {
        this.s(125, "Component is busy.");
      }
      if (archiveData != null && archiveData.Length != 0) {
        this.s(122, "Delete not supported for in-memory archives.");
      }

      try {
        await this.fN();
        await ltc.g();

        base.v = 2;

        bool[] delete = new bool[lgu.Count];

        //remove from the archive.
        for (int i = 0; i < lgu.Count; i++) {
          delete[i] = X(((CFQ)lgu[i]).M(), pattern, false) && !X(((CFQ)lgu[i]).M(), lgv, false);
        }

        await ltc.e(delete, this);

        base.v = 1;

        if (!this.lih) {
          await this.fN();
        }

        this.lih = false;
      }
      catch (IOException e){
        this.X(e);
      }
      finally {
        if (base.v != 1) {
          base.v = 0;
        }
      }
    }

    /// <summary>
    /// Updates entries whose names match pattern but not lgv. The current records are copied with
    /// Clone first, falling back to the same reference, because the rescan below rebuilds lgu from
    /// the archive. ltc.B receives both the copies and the selection mask.
    /// </summary>
    public async Task sk(string pattern)
    {
      if (this.H()) {
        this.s(125, "Component is busy.");
      }
      if (archiveData != null && archiveData.Length != 0) {
        this.s(122, "Delete not supported for in-memory archives.");
      }
      if (!isScanned) {
        this.s(116, "Please scan the archive first before updating.");
      }

      try {
        Cpm originals = new Cpm();
        for (int i = 0; i < this.lgu.Count; i++) {
          try {
            originals.Add(((CFQ)this.lgu[i]).Clone());
          } catch (Exception) {
            originals.Add((CFQ)this.lgu[i]);
          }
        }

        await this.fN();
        await ltc.g();

        base.v = 2;

        bool[] selected = new bool[this.lgu.Count];
        for (int i = 0; i < this.lgu.Count; i++)
        {
          selected[i] = X(((CFQ)lgu[i]).M(), pattern, false) && !X(((CFQ)lgu[i]).M(), lgv, false);
        }

        await ltc.B(selected, originals, this);

        base.v = 1;

        if (!this.lih) {
          await this.fN();
        }

        this.lih = false;
      }
      catch (IOException e){
        this.X(e);
      }
      finally {
        if (base.v != 1) {
          base.v = 0;
        }
      }
    }

    /// <summary>
    /// Maps compressionMethod to a compressor: 1 gives CtF with l() and F(), 2 gives CtE with
    /// blockSize, and 0 or any other value gives Clg.
    /// </summary>
    public CtA CJ() {
      CtA compressor;
      switch (compressionMethod) {
        case (0):
          compressor = new Clg();
          break;
        case (1):
          compressor = new CtF(this.l(), F());
          break;
        case (2):
          compressor = new CtE(blockSize);
          break;
        default:
          compressor = new Clg();
          break;
      }
      return compressor;
    }

    /// <summary>
    /// Compresses the selected records. When idle it returns early if fx() is false, otherwise it
    /// opens W. When state is StateOpen it calls base.Q() and reuses the existing W.
    /// </summary>
    public override async Task fL() {
      try {
        if (this.state == StateIdle) {
          if (!this.fx()) {
            return;
          }

          base.v = 2;

          Cpp archive = (this.liu.Equals("") ? null : new Cpp(this.liu));
          CtA compressor = this.CJ();
          // Picks the writer from lir and the CFX.x stream. Any x stream, or lir alone, gives a
          // Chp; only lir with x set, or lir without x, passes this as the Ctu. Neither gives a
          // Chl over the file liu opened with "rw".
          if (this.lir && ((CFX)this).x != null) {
            this.W = new Chp(((CFX)this).x, compressor, this.f, this);
          }
          else if (((CFX)this).x != null) {
            this.W = new Chp(((CFX)this).x, compressor, this.f, (Ctu) null);
          }
          else if (this.lir && archive == null) {
            this.W = new Chp((COS) null, compressor, this.f, this);
          }
          else if (this.lir) {
            this.W = new Chp(new COg(archive), compressor, this.f, this);
          }
          else {
            this.W = new Chl(new COp(archive, "rw"), compressor, this.f);
          }

          this.W.UP(this.X());
          this.W.UU(true);
          this.W.UN(this.ltd);

          // Same thresholds as CC: lit above 4,200,000,000, forceZip64, or 65534 or more records
          // calls Ud(true) on the writer.
          if (this.lit > 4200000000L || this.forceZip64) {
            this.W.Ud(true);
          }

          if (this.lgu.Count >= 65534) {
            this.W.Ud(true);
          }

          if (!this.password.Equals("") && (this.lir || ((CFX)this).x != null)) {
            if (!this.o) {
              this.s(106, "Streaming not supported while encrypting zip files.");
            }
          }
          if (!this.Q()) {
            this.state = StateOpen;
          }
        }
        else {
          base.Q();
        }

        for (int i = 0; i < lgu.Count; i++) {
          if (base.x[i] && !lih) {
            await this.fP(i, W);
          }
        }

        if (Q()) {
          if (!lih) {
            await this.W.th();
          }

          // St is called on W only when no CFX.x stream was given or S is true, so a caller's
          // stream is otherwise left open.
          if (((CFX)this).x == null || this.S) {
            this.W.St();
          }

          this.W = null;
          this.state = StateIdle;
        }
      }
      catch (Exception error) {
        // Any failure resets state to idle and tries to close W, ignoring errors. IOException goes
        // to X(IOException) and CpJ is rethrown. Anything else becomes CpJ 700, e.g. "Unknown
        // exception type (InvalidOperationException): " followed by CpJ.s(error).
        this.state = StateIdle;
        try {
          if ((((CFX)this).x == null || this.S) && W != null) {
            this.W.St();
          }
        }
        catch (Exception) {
        }
        base.v = 0;

        if (error is IOException) {
          this.X((IOException) error);
        }
        else {
          if (error is CpJ) {
            throw (CpJ) error;
          }
          string typeName = error.GetType().Name;
          string message = "Unknown exception type (" + typeName + "): " + CpJ.s(error);

          throw new CpJ(700, message);
        }
      }

      base.v = 0;

      // When lih stopped the run, Z is called on liu, with failures ignored, and fj resets the
      // component.
      if (this.lih) {
        try {
          (new Cpp(this.liu)).Z();
        }
        catch (Exception) {
        }
        await fj();
      }
    }

    /// <summary>
    /// Blocking version of fL, with the same writer choice and limits. It uses fN(int, Chg) per
    /// record, tL to finish and fW to reset.
    /// </summary>
    public override void fh() {
      try {
        if (this.state == StateIdle) {
          if (!this.fx()) {
            return;
          }

          base.v = 2;

          Cpp archive = (this.liu.Equals("") ? null : new Cpp(this.liu));
          CtA compressor = this.CJ();
          if (this.lir && ((CFX)this).x != null) {
            this.W = new Chp(((CFX)this).x, compressor, this.f, this);
          }
          else if (((CFX)this).x != null) {
            this.W = new Chp(((CFX)this).x, compressor, this.f, (Ctu) null);
          }
          else if (this.lir && archive == null) {
            this.W = new Chp((COS) null, compressor, this.f, this);
          }
          else if (this.lir) {
            this.W = new Chp(new COg(archive), compressor, this.f, this);
          }
          else {
            this.W = new Chl(new COp(archive, "rw"), compressor, this.f);
          }

          this.W.UP(this.X());
          this.W.UU(true);
          this.W.UN(this.ltd);

          if (this.lit > 4200000000L || this.forceZip64) {
            this.W.Ud(true);
          }

          if (this.lgu.Count >= 65534) {
            this.W.Ud(true);
          }

          if (!this.password.Equals("") && (this.lir || ((CFX)this).x != null)) {
            if (!this.o) {
              this.s(106, "Streaming not supported while encrypting zip files.");
            }
          }
          if (!this.Q()) {
            this.state = StateOpen;
          }
        }
        else {
          base.Q();
        }

        // go through the list of files and write them out.
        for (int i = 0; i < lgu.Count; i++) {
          if (base.x[i] && !lih) {
            this.fN(i, W);
          }
        }

        if (Q()) {
          if (!lih) {
            this.W.tL();
          }

          if (((CFX)this).x == null || this.S) {
            this.W.St();
          }

          this.W = null;
          this.state = StateIdle;
        }
      }
      catch (Exception error) {
        this.state = StateIdle;
        try {
          if ((((CFX)this).x == null || this.S) && W != null) {
            this.W.St();
          }
        }
        catch (Exception) {
        }
        base.v = 0;

        if (error is IOException) {
          this.X((IOException) error);
        }
        else {
          if (error is CpJ) {
            throw (CpJ) error;
          }
          String typeName = error.GetType().Name;
          string message = "Unknown exception type (" + typeName + "): " + CpJ.s(error);

          throw new CpJ(700, message);
        }
      }

      base.v = 0;

      if (this.lih) {
        try {
          (new Cpp(((CFX)this).liu)).Z();
        }
        catch (Exception) {
        }
        fW();
      }
    }

    /// <summary>
    /// Blocking scan. Any previous reader is closed, then the source is chosen in order: the L
    /// stream, the file liu (error 119 when empty), or archiveData. The entries are loaded, and the
    /// reader is then passed to y().
    /// </summary>
    public override void fP()
    {
      if (H())
      {
        s(125, "Component is busy.");
      }
      base.v = 1;

      try {
        if (ltc != null) {
          this.CQ();
        }

        if (L != null) {
          this.ltc = new ChS(L, this.GetEncoding(), t, this.ignoreVersion);
        } else if (archiveData == null || archiveData.Length == 0) {
          if (this.liu.Equals("")) {
            this.s(119, "A valid archive filename must be specified.");
          }

          ltc = new ChS(liu, GetEncoding(), t, ignoreVersion);
        }
        else {
          this.ltc = new ChS(this.archiveData, this.GetEncoding(), this.t, ignoreVersion);
        }

        this.ltc.w();
        this.ltc.M(usePlatformCompressionApi);
        this.LoadEntries(ltc);
        this.ltc.y();
      }
      catch (Exception e){
        // On any failure the record list is emptied and n() runs before the error goes to X, so
        // lgu never holds half of a scan.
        this.lgu.Clear();
        ((CFX)this).n();
        this.X(e);
      }
    }

    /// <summary>
    /// Rebuilds lgu with one fG-created record per archive entry in reader order, so record i
    /// matches reader index i in UE, Um and sX.
    /// </summary>
    private void LoadEntries(ChS archive)
    {
      this.lgu.Clear();

      for (int i = 0; i < archive.x; i++)
      {
        ChY entry = archive.H(i);
        this.fG();

        ((CFQ) (this.lgu[i])).e(Cpt.s(entry.LC()));
        ((CFQ) (this.lgu[i])).o(T(entry.s()).Replace('\u00A0', 'á'));
        ((CFQ) (this.lgu[i])).K(J(entry.s()).Replace('\u00A0', 'á'));
        ((CFQ) (this.lgu[i])).Q(entry.w());
        ((CFQ) (this.lgu[i])).D(entry.o());
        ((CFQ) (this.lgu[i])).s(entry.Ld());
        ((CFQ) (this.lgu[i])).V(entry.Le());
        ((CFQ) (this.lgu[i])).UT(password);
        ((CFQ) (this.lgu[i])).UU(entry.a());
        ((CFQ) (this.lgu[i])).R(entry.M());
        ((CFQ) (this.lgu[i])).a(entry.Lx() ? entry.Lf() : 0);
        ((CFQ) (this.lgu[i])).H(true);
      }

      this.ltd = archive.E;

      this.isScanned = true;
    }

    /// <summary>
    /// Gives the reader this record's password bytes before reading the entry. An empty password
    /// leaves the reader unchanged.
    /// </summary>
    protected internal override void UI(int index)
    {
      string entryPassword = ((CFQ)(this.lgu[index])).vQ();

      if (!entryPassword.Equals(""))
      {
        ltc.y(this.GetPasswordBytes(entryPassword));
      }
    }

    /// <summary>
    /// Awaitable version of fP(), with the same source order. It uses o() instead of w() to open
    /// the reader.
    /// </summary>
    public override async Task fN()
    {
      if (H())
      {
        s(125, "Component is busy.");
      }
      base.v = 1;

      try
      {
        if (ltc != null)
        {
          this.CQ();
        }

        if (L != null)
        {
          ltc = new ChS(L, this.GetEncoding(), t, ignoreVersion);
        }
        else if (archiveData == null || archiveData.Length == 0)
        {
          if (liu.Equals(""))
          {
            s(119, "A valid archive filename must be specified.");
          }
          ltc = new ChS(liu, this.GetEncoding(), t, ignoreVersion);
        }
        else
        {
          ltc = new ChS(archiveData, this.GetEncoding(), t, ignoreVersion);
        }
        await this.ltc.o();

        this.ltc.M(usePlatformCompressionApi);
        this.LoadEntries(ltc);
        this.ltc.y();
      }
      catch (Exception e)
      {
        this.lgu.Clear();
        ((CFX)this).n();
        this.X(e);
      }
    }

    protected internal override void fC(){
      ltc.Q();
    }

    protected internal override async Task fY(){
      await ltc.g();
    }

    protected internal override void fA(){
      ltc.y();
    }

    protected internal void CQ() {
      if (ltc != null) {
        ltc.p();
      }
    }

    /// <summary>
    /// Extracts one entry. Entries with bit 16 create the folder under base.W when A is set, the
    /// name is non-empty and vs() is null; a failure reports error 113. Other entries go through l.
    /// </summary>
    protected internal override void UE(int index) {
      try {
        ChY entry = ltc.H(index);

        String fileNameStr = ((CFQ)(lgu[index])).R();

        if (((entry.Ld()) & 16) != 0) {
          if (fileNameStr.Length > 0 && base.A && ((CFQ)(lgu[index])).vs() == null) {
            string directory = base.W + fileNameStr;

            if (!(new Cpp(directory)).e()) {
              bool created = (new Cpp(directory)).ca();

              if (!created) {
                s(113, "Failed to create necessary directories.");
              }
            }
          }
        }
        else {
          bool extracted = l(((CFQ)(lgu[index])).R(), ((CFQ)(lgu[index])).M(), ltc.qM(index), ltc.H(index).LC(), index, ((CFQ)(lgu[index])).vs());

          // Attributes are applied only to entries written to disk: with no vs() target, l
          // reporting success, no lih, A set and a non-empty name.
          if (((CFQ)(lgu[index])).vs() == null && extracted && !lih && base.A && !((CFQ)(lgu[index])).R().Equals("")) {
            X(new Cpp(base.W + fileNameStr), ((CFQ)(lgu[index])).u());
          }
        }
      }
      catch (IOException e) {
        this.X(e);
      }
      catch (CpJ e) {
        // Error 105 asks the callback for a password. An empty reply rethrows the error. Otherwise
        // the password is stored, sent to the reader through UI, and extraction is retried; this
        // repeats for as long as each reply is non-empty and 105 recurs.
        if (e.c() == 105) {
          string[] passwords = {""}; //a base folder is not necessary outside of the password callback.
          i(index, passwords);

          if (passwords[0].Length == 0) {
            throw e;
          }

          ((CFQ)(lgu[index])).UT(passwords[0]);
          UI(index);
          UE(index);
        }
        else {
          throw e;
        }
      }
    }

    /// <summary>
    /// state compares against these two values: StateIdle means fL or fh must open a new W, and
    /// StateOpen means W stays open from an earlier call.
    /// </summary>
    private static int StateIdle = 0;
    private static int StateOpen = 1;

    /// <summary>
    /// Awaitable version of UE, with the same directory, attribute and password-retry rules. It
    /// uses i in place of l.
    /// </summary>
    protected internal override async Task Um(int index) {
      try {
        ChY entry = ltc.H(index);

        if (((entry.Ld()) & 16) != 0) {
          if (((CFQ)(lgu[index])).R().Length > 0 && base.A && ((CFQ)(lgu[index])).vs() == null)
          {
            string directory = base.W + ((CFQ)(lgu[index])).R();

            if (!(new Cpp(directory)).e())
            {
              bool created = (new Cpp(directory)).ca();

              if (!created)
              {
                s(113, "Failed to create necessary directories.");
              }
            }
          }
        }
        else
        {
          bool extracted = await i(((CFQ)(lgu[index])).R(), ((CFQ)(lgu[index])).M(), ltc.qM(index), ltc.H(index).LC(), index, ((CFQ)(lgu[index])).vs());
          if (((CFQ)(lgu[index])).vs() == null && extracted && !lih && base.A && !((CFQ)(lgu[index])).R().Equals(""))
          {
            X(new Cpp(base.W + ((CFQ)(lgu[index])).R()), ((CFQ)(lgu[index])).u());
          }
        }
      }
      catch (IOException e) {
        X(e);
      }
      catch (CpJ e) {
        if (e.c() == 105) {
          string[] passwords = {""}; //a base folder is not necessary outside of the password callback.
          i(index, passwords);

          if (passwords[0].Length == 0) {
            throw e;
          }

          ((CFQ)(lgu[index])).UT(passwords[0]);
          UI(index);
          await Um(index);
        }
        else {
          throw e;
        }
      }
    }

    protected internal override void fO() {
      if (ltc != null) {
        this.CQ();
      }
    }

    /// <summary>
    /// Resets the password, the comment, the text flag, the offset, isScanned, the platform-API,
    /// zip64 and delete-event flags, and the state. Compression method, sizes and the other
    /// settings from Y keep their values.
    /// </summary>
    public override async Task fj()
    {
      await base.fj();
      this.X("");
      this.M("");
      this.y(false);
      startingOffset = 0;
      this.isScanned = false;
      this.usePlatformCompressionApi = false;
      this.forceZip64 = false;
      this.enableDeleteFileEvents = false;
      state = StateIdle;
    }

    public override void fW()
    {
      base.fW();
      this.X("");
      this.M("");
      this.y(false);
      startingOffset = 0;
      this.isScanned = false;
      this.usePlatformCompressionApi = false;
      this.forceZip64 = false;
      this.enableDeleteFileEvents = false;
      state = StateIdle;
    }

    /// <summary>
    /// Example: index -1 checks every entry, index 2 checks only entry 2, and an index past the end
    /// checks nothing and returns true. Only entries whose a() is true are opened with qM, and the
    /// first failure stops the loop with false.
    /// </summary>
    public async Task<bool> sX(int index) {
      bool valid = true;
      if (!isScanned) {
        await fN();
      }

      try {
        try {
          await ltc.g();
          for (int i = 0; i < ltc.X.Length; i++) {
            if (index >= 0 && index != i) {
              continue;
            }

            ChY entry = ltc.X[i];
            UI(i);
            if (entry.a()) {
              COS stream = null;
              try {
                stream = ltc.qM(i);
              }
              catch (Exception) {
                valid = false;
                break;
              }
              finally {
                if (stream != null) {
                  try {
                    stream.St();
                  }
                  catch (Exception) {
                  }
                }
              }
            }
          }
        }
        catch (Exception) {
        }
      }
      finally {
        try {
          ltc.y();
        }
        catch (Exception) {
        }
      }
      return valid;
    }

    #region Events Related
    /// <summary>
    /// passwords is an in/out array: the ClE handler may replace passwords[0], which callers then
    /// read back.
    /// </summary>
    public void i(int index, string[] passwords) {
      if (t != null && t is ClE) {
        ((ClE) t).fC(index, passwords);
      }
    }

    /// <summary>
    /// A non-empty f is always used. Otherwise useIBM437AsDefaultEncoding selects "IBM437", and f
    /// is returned when that flag is off.
    /// </summary>
    private string GetEncoding()
    {
      if(!CpX.kB(f)) {
        return f;
      }
      else if (useIBM437AsDefaultEncoding) {
        return "IBM437";
      }

      return f;
    }

    #endregion END Events Related

  }
}
