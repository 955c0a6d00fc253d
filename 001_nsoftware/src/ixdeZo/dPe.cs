/*
 * Runs extraction and file-list building for an archive component on top of dPu, keeping entries
 * as dPH objects in O. Before extraction it marks each entry as selected or skipped in V and sums
 * the selected sizes into muc. It then walks O and calls the subclass's Cy or CB for each entry
 * that passes the attribute mask f, the exclusion list mrv and the root-folder check. Adding files
 * splits a "|" list, expands wildcards and folders recursively, and drops duplicates through a set
 * of resolved paths. The sync and async paths repeat the same steps in the same order.
 */
namespace ixdeZo {
using System;
using System.IO;
using System.IO.Compression;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;

#pragma warning disable CS0108

/// <summary>
/// Subclasses supply per-entry extraction (Cy or CB) and the hooks Extract calls around the entry
/// loop: Ef or Ea when base.Q is not 1, then EI or EK, then EL after the loop.
/// </summary>
internal abstract class dPe : dPu {
  #region Abstract Methods
  protected internal abstract void Cy(int index);
  protected internal abstract System.Threading.Tasks.Task CB(int index);
  public abstract System.Threading.Tasks.Task EG();
  public abstract void Er();
  public abstract System.Threading.Tasks.Task Ea();
  public abstract void Ef();
  protected internal abstract void EI();
  protected internal abstract System.Threading.Tasks.Task EK();
  protected internal abstract void EL();
  #endregion Abstract Methods

  /// <summary>
  /// C starts true, and the reset methods set it back to true. It lets wildcard walks descend into
  /// subfolders and lets folder patterns in X match by prefix.
  /// </summary>
  public dPe(object owner) : base(owner) {
    base.J = true;
    C = true;
  }

  #region Public Instance Methods
  public virtual dSJ Ev() {
    return O;
  }
  
  /// <summary>
  /// Rejects the call while busy, and clears each entry's -1 markers through s() and base state
  /// through base.m() before the base setter runs. An IOException is passed to e rather than
  /// thrown.
  /// </summary>
  public override void CN(string value) {
    if (base.s()) k(125, "Component is busy.");
    try {
      s();
      base.m();
      base.CN(value);
    }
    catch (System.IO.IOException ex) {
      this.e(ex);
    }
  }
  
  /// <summary>
  /// Sets both values, g and R, of every entry in O to -1.
  /// </summary>
  protected internal void s() {
    for (int i = 0; i < O.Count; i++) {
      ((dPH) O[i]).g(-1L);
      ((dPH) O[i]).R(-1L);
    }
  }
  
  public void b(string value) {
    if (base.s()) k(125, "Component is busy.");
    mrv = value;
  }
  
  private void SetExcludedAttributeMask(int mask) {
    if (base.s()) k(125, "Component is busy.");
    f = mask;
  }
  
  /// <summary>
  /// A value that dWW.k accepts is used as the mask directly. Any exception from it falls back to
  /// letter parsing, where "hr" becomes "HR" and then 2|1 = 3. Letters other than H, S, A and R are
  /// ignored.
  /// </summary>
  private void SetExcludedAttributes(string value) {
    int iResult;
    try {
      int mask = dWW.k(value);
      SetExcludedAttributeMask(mask);
      return;
    }
    catch (Exception ) {
    }
    iResult = 0;
    value = value.ToUpper(CultureInfo.InvariantCulture);
    if (value.IndexOf('H') != -1) iResult |= 2;
    if (value.IndexOf('S') != -1) iResult |= 4;
    if (value.IndexOf('A') != -1) iResult |= 32;
    if (value.IndexOf('R') != -1) iResult |= 1;
    SetExcludedAttributeMask(iResult);
  }
  
  /// <summary>
  /// Inverse of the letter parsing, always in the order H, S, A, R. For example, mask 35 (32+2+1)
  /// gives "HAR".
  /// </summary>
  public string R() {
    string sResult = "";
    if ((f & 2) == 2) sResult += "H";
    if ((f & 4) == 4) sResult += "S";
    if ((f & 32) == 32) sResult += "A";
    if ((f & 1) == 1) sResult += "R";
    return sResult;
  }
  
  public bool l() {
    return extractFilesOnly;
  }
  
  public void m(bool value) {
    extractFilesOnly = value;
  }
  
  public void R(bool value) {
    base.J = value;
  }
  
  public void g(bool value) {
    if (base.s()) k(125, "Component is busy.");
    C = value;
  }
  
  public bool c() {
    return C;
  }
  #endregion Public Instance Methods

  #region Protected Instance Methods
  /// <summary>
  /// Recursion switch read by the wildcard walk b(pattern, ...), the folder walk in b(basedir,
  /// known) and X.
  /// </summary>
  protected internal bool C;
  /// <summary>
  /// Destination prefix that J sets; it ends in a separator unless it is empty.
  /// </summary>
  protected internal string Q = "";
  /// <summary>
  /// Entry list. Its indices are the index arguments used throughout this class.
  /// </summary>
  protected internal dSJ O = new dSJ();
  /// <summary>
  /// True marks an entry as selected. The array is only ever grown, so slots past O.Count are stale
  /// and every loop here stops at O.Count.
  /// </summary>
  protected internal bool[] V = new bool[0];
  /// <summary>
  /// "|"-separated patterns; entries that match them are excluded.
  /// </summary>
  protected internal string mrv = "";
  /// <summary>
  /// Excluded-attribute bits, ANDed with each entry's g().
  /// </summary>
  protected internal int f = 0;
  private bool extractFilesOnly = false;
  
  /// <summary>
  /// The empty check looks at the folder argument, not at Q, so J("") leaves Q as t("") with no
  /// separator added.
  /// </summary>
  public virtual void J(string folder) {
    this.Q = t(folder);
    if (!folder.Equals("") && !fD(folder)) this.Q += dPu.mty.ToString();
  }
  
  /// <summary>
  /// Handles three settings by name. Dj() chooses the read form, and a write returns "". Any other
  /// setting goes to the base class.
  /// </summary>
  protected internal override async System.Threading.Tasks.Task<string> H(dxV setting) {
    if (setting.u("excludedattributes")) {
      if (setting.Dj()) {
        return R() ?? "";
      }
      SetExcludedAttributes(setting.Dy());
      return "";
    }
    if (setting.u("GuiAvailable")) {
      if (setting.Dj()) {
        return v().ToString() ?? "";
      }
      x(setting.DB());
      return "";
    }
    if (setting.u("ExtractFilesOnly")) {
      if (setting.Dj()) {
        return l().ToString() ?? "";
      }
      m(setting.DB());
      return "";
    }
    string sResult = await base.H(setting);
    return sResult;
  }
  
  /// <summary>
  /// When a name, D and no stream are all present, the name gets the Q prefix. If it already exists
  /// as a directory, only an entry name ending in "/" is accepted; that entry can get its time set
  /// when mtq is on, and it counts as done without any write. Otherwise S performs the write, and
  /// an IOException is reported through e and gives false.
  /// </summary>
  protected internal bool b(string fileName, string entryName, dSy data, long modTime, int index, dSy stream) {
    
    if (!fileName.Equals("") && D && stream == null) {
      fileName = this.Q + fileName;
      A(fileName);
      if (fv(fileName)) {
        if (! entryName.EndsWith("/", StringComparison.Ordinal))
          throw new dxQ(112, "Can't write file " + fileName + ": a directory of that name already exists.");
        if (mtq)
          new dxL(fileName).Y(modTime);
        return true;
      }
    }
    
    bool bResult;
    try {	
      bResult = S(fileName, entryName, data, modTime, index, false, stream);
    }
    catch (System.IO.IOException ex) {
      this.e(ex);
      bResult = false;
    }
    return bResult;
  }
  
  /// <summary>
  /// Async twin of b(fileName, ...) that awaits base.O instead of calling S. Its guard, prefixing
  /// and error handling are the same.
  /// </summary>
  protected internal async System.Threading.Tasks.Task<bool> J(string fileName, string entryName, dSy data, long modTime, int index, dSy stream) {
    if (!fileName.Equals("") && D && stream == null) {
      fileName = this.Q + fileName;
      A(fileName);
      if (fv(fileName)) {
        if (! entryName.EndsWith("/", StringComparison.Ordinal))
          throw new dxQ(112, "Can't write file " + fileName + ": a directory of that name already exists.");
        if (mtq)
          new dxL(fileName).Y(modTime);
        return true;
      }
    }
    
    bool bResult;
    try {	
      bResult = await base.O(fileName, entryName, data, modTime, index, false, stream);
    }
    catch (System.IO.IOException ex) {
      this.e(ex);
      bResult = false;
    }
    return bResult;
  }
  
  /// <summary>
  /// True means the entry is excluded. An empty e() returns false at once. After that, a shared
  /// attribute bit, a resolved path equal to the resolved mud, or a match against mrv (resolving
  /// both sides) each exclude the entry.
  /// </summary>
  protected internal bool P(int index) {
    bool bResult;
    if (((dPH) O[index]).e().Equals("")) return false;
    if ((f & ((dPH) O[index]).g()) != 0) {
      bResult = true;
    } else {
      if (!mud.Equals("")) {
        string file = new dxL(((dPH) O[index]).e()).LW();
        string folder = new dxL(mud).LW();
        if (file.Equals(folder)) return true;
      }
      bResult = X(((dPH) O[index]).e(), mrv, true);
    }
    return bResult;
  }
  
  /// <summary>
  /// True means the entry cannot be read. A stream entry with no compressed name throws 124, and
  /// other stream entries give false. An empty name gives true, and a directory gives false. A
  /// regular file is test-opened, either as a FileStream when mtu is set or through dST; an
  /// IOException is reported through MG and gives true.
  /// </summary>
  protected internal bool s(string fileName, int index) {
    if (((dPH) O[index]).tb() != null) {
      if (((dPH) O[index]).s().Length == 0) {
        throw new dxQ(124, "Must specify a compressed name when using the InputStream functionality.");
      }
      return false;
    }
    if (fileName.Equals("")) return true;
    if (new dxL(fileName).LG()) return false;
    try {
      if (mtu) {
        FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read,System.IO.FileShare.Read);
        fs.Close();
      }
      else {
        dST fis = new dST(fileName);
        fis.yD();
      }
    } catch (System.IO.IOException ) {
      MG("Could not open file for read.", 111, index, fileName);
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// Fills in missing compressed names from kk(e()). It sets V[i] = !P(i) and adds to muc the
  /// stream length or th() of each selected entry.
  /// </summary>
  protected internal bool b() {
    if (base.s()) k(125, "Component is busy.");
    base.m();
    
    mub = 0L;
    muc = 0L;
    
    if (V.Length < O.Count) V = new bool[O.Count];
    
    for (int i = 0; i < O.Count; i++) {
      if (((dPH) O[i]).s().Equals("")) ((dPH) O[i]).A(this.kk(((dPH) O[i]).e()));
      bool sel = this.P(i);
      V[i] = !sel;
      if (!sel) {
        if (((dPH) O[i]).tb() != null)
          muc += ((dPH) O[i]).tb().Q.Length;
        else muc += ((dPH) O[i]).th();
      }
    }
    return true;
  }
  
  /// <summary>
  /// Runs the busy check, then base.EH(), and builds the selection only if that returned true.
  /// </summary>
  protected internal override bool EH() {
    if (base.s()) k(125, "Component is busy.");
    base.m();
    if (! base.EH()) return false;
    return this.b();
  }
  
  /// <summary>
  /// base.Q stays 3 for the whole loop and drops to 1 only while an error is reported, and again at
  /// the end. Setting mtn stops the loop before the next entry.
  /// </summary>
  private void ExtractEntries(bool selectedOnly) {
    int index;
    
    base.Q = 3;
    for (index = 0; index < O.Count; index++) {
      if (mtn)
        break;
      
      // The one-element array is read again after P(index, sel), so a change P makes through it
      // decides whether the entry is skipped.
      bool[] sel = new bool[] {selectedOnly ? !V[index] : false};
      // The containment check is skipped when Q is rooted per dxa.RR or when W is set. An entry
      // that fails it is skipped and reported with 136.
      if (!dxa.RR(this.Q)) {
        if (!W) {
          if (!IsInsideRootFolder(index)) {
            sel[0] = true;
            base.V("File has relative path outside the root folder.", 136, index, ((dPH) O[index]).e(), true);
          }
        }
      }
      this.P(index, sel);
      if (sel[0]) continue;
      if ((((dPH) O[index]).g() & f) != 0) continue;
      Cp(index);
      // The name saved here is restored in finally, so ExtractFilesOnly's kk form applies only
      // during this entry's Cy call. A dxQ failure is reported through MG, and the loop goes on
      // with u(index).
      string oldfile = ((dPH) O[index]).e();
      try {
        if (l()) {
          ((dPH) O[index]).c(this.kk(((dPH) O[index]).e()));
        }
        Cy(index);
      } catch (dxQ ex) {
        base.Q = 1;
        MG(ex.J(), ex.b(), index, ((dPH) O[index]).e());
        base.Q = 3;
      }	finally {
        ((dPH) O[index]).c(oldfile);
      }
      u(index);
    }
    base.Q = 1;
  }
  
  /// <summary>
  /// Same steps as ExtractEntries, but awaits CB for each entry.
  /// </summary>
  private async System.Threading.Tasks.Task ExtractEntriesAsync(bool selectedOnly) {
    int index;
    
    base.Q = 3;
    for (index = 0; index < O.Count; index++) {
      if (mtn)
        break;
      
      bool[] sel = new bool[] {selectedOnly ? !V[index] : false};
      if (!dxa.RR(this.Q)) {
        if (!W) {
          if (!IsInsideRootFolder(index)) {
            sel[0] = true;
            base.V("File has relative path outside the root folder.", 136, index, ((dPH) O[index]).e(), true);
          }
        }
      }
      this.P(index, sel);
      if (sel[0]) continue;
      if ((((dPH) O[index]).g() & f) != 0) continue;
      Cp(index);
      string oldfile = ((dPH) O[index]).e();
      try {
        if (l()) {
          ((dPH) O[index]).c(this.kk(((dPH) O[index]).e()));
        }
        await CB(index);
      } catch (dxQ ex) {
        base.Q = 1;
        MG(ex.J(), ex.b(), index, ((dPH) O[index]).e());
        base.Q = 3;
      }	finally {
        ((dPH) O[index]).c(oldfile);
      }
      u(index);
    }
    base.Q = 1;
  }
  
  /// <summary>
  /// Rooted entry names pass. A relative name is joined to Q and checked with R, so with Q "out/"
  /// the name "../x" becomes "out/../x", which fails once resolved outside "out".
  /// </summary>
  private bool IsInsideRootFolder(int index) {
    dPH o = ((dPH) O[index]);
    string fileOut = o.e();
    if (!dxa.RR(fileOut)) {
      fileOut = this.Q + fileOut;
      return R(this.Q, fileOut);
    }
    return true;
  }
  
  /// <summary>
  /// Same containment rule for the compressed name s(), measured against the current directory ".".
  /// </summary>
  protected internal bool l(int index) {
    dPH o = ((dPH) O[index]);
    string fileIn = o.s();
    if (!dxa.RR(fileIn)) {
      fileIn = "./" + fileIn;
      return R(".", fileIn);
    }
    return true;
  }
  
  public static bool F() {
    return Md.e();
  }
  
  /// <summary>
  /// Prefix test on the resolved forms of both paths, lower-cased first when F() is true. For
  /// example, "C:\Out\" against "c:\out\a.txt" passes only in that case-insensitive mode. The
  /// prefix must end at a separator, so "C:\out" does not accept "C:\outside\a.txt". An
  /// IOException while resolving counts as outside.
  /// </summary>
  public static bool R(string prePath, string fullPath) {
    dxL inPre = new dxL(prePath);
    dxL inFull = new dxL(fullPath);

    try {
      string pre = inPre.LW();
      string full = inFull.LW();
      if (F()) {
        pre = pre.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        full = full.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      }
      // The equality test runs before the separator is appended, so the root path itself counts as
      // inside.
      if (full.Equals(pre)) return true;
      if (!pre.EndsWith("/", StringComparison.Ordinal) && !pre.EndsWith("\\", StringComparison.Ordinal)) pre += dPu.mty;
      return full.StartsWith(pre, StringComparison.Ordinal);
    } catch (System.IO.IOException ) {
      return false;
    }
  }
  
  /// <summary>
  /// Hook called just before each entry is extracted. It is empty here.
  /// </summary>
  protected internal virtual void Cp(int index) {
  }
  
  /// <summary>
  /// In selected mode, V[i] is true only when the compressed name matches files and does not match
  /// mrv, with no resolving on either side, and muc sums only those entries. Otherwise every th()
  /// is counted. Any exception clears O, resets base state and goes to e, so a failed run leaves no
  /// entries.
  /// </summary>
  private void Extract(bool selectedOnly, string files) {
    try {
      mtn = false;
      if (base.s()) k(125, "Component is busy.");
      if (! (base.Q == 1)) Ef();
      EI();
      mub = 0L;
      muc = 0L;
      if (selectedOnly) {
        if (V.Length < O.Count) V = new bool[O.Count];
        for (int i = 0; i < O.Count; i++) {
          V[i] = X(((dPH) O[i]).s(), files, false) && ! X(((dPH) O[i]).s(), mrv, false);

          if (V[i]) muc += ((dPH) O[i]).th();
        }
      } else {
        for (int i = 0; i < O.Count; i++) muc += ((dPH) O[i]).th();
      }
      
      ExtractEntries(selectedOnly);
      EL();
    } catch (Exception ex) {
      O.Clear();
      base.m();
      this.e(ex);
    }
  }
  
  private async System.Threading.Tasks.Task ExtractAsync(bool selectedOnly, string files) {
    try {
      mtn = false;
      if (base.s()) k(125, "Component is busy.");
      if (! (base.Q == 1)) await Ea();
      await EK();
      mub = 0L;
      muc = 0L;
      if (selectedOnly) {
        if (V.Length < O.Count) V = new bool[O.Count];
        for (int i = 0; i < O.Count; i++) {
          V[i] = X(((dPH) O[i]).s(), files, false) && ! X(((dPH) O[i]).s(), mrv, false);

          if (V[i]) muc += ((dPH) O[i]).th();
        }
      } else {
        for (int i = 0; i < O.Count; i++) muc += ((dPH) O[i]).th();
      }
      
      await ExtractEntriesAsync(selectedOnly);
      EL();
    } catch (Exception ex) {
      O.Clear();
      base.m();
      this.e(ex);
    }
  }
  
  /// <summary>
  /// Extracts every entry asynchronously.
  /// </summary>
  public virtual async System.Threading.Tasks.Task m() {
    await ExtractAsync(false, "");
  }
  
  /// <summary>
  /// Synchronous form that extracts every entry.
  /// </summary>
  public virtual void h() {
    Extract(false, "");
  }
  
  /// <summary>
  /// Extracts only the entries whose compressed names match the "|" list in files.
  /// </summary>
  public virtual async System.Threading.Tasks.Task z(string files) {
    await ExtractAsync(true, files);
  }
  
  /// <summary>
  /// Adds one entry for each resolved path not yet in known. A path equal to the resolved mud is
  /// skipped. A directory becomes an entry only when entryName is non-empty, so a top folder given
  /// with "" adds just its contents. Directory names get a trailing "/".
  /// </summary>
  protected internal void w(string path, string entryName, dSJ known, dxL inFile, bool isDir, bool recurse) {
    if (inFile == null) {
      inFile = new dxL(path);
      isDir = inFile.LG();
    }
    string fileResolved = inFile.LW();
    if (!mud.Equals("")) {
      string folder = new dxL(mud).LW();
      if (fileResolved.Equals(folder)) return;
    }
    if (!known.Contains(fileResolved)) {
      known.Add(fileResolved);
      if (!isDir || entryName.Length > 0) {
        EZ();
        if (isDir && !fD(entryName)) {
          entryName = entryName + "/";
        }
        ((dPH) O[O.Count - 1]).A(entryName);
        ((dPH) O[O.Count - 1]).c(path);
        // The attribute value from base.V is stored on the new last entry in the form dWW.b()
        // gives.
        int attr = base.V(inFile, isDir);
        ((dPH) O[O.Count - 1]).w(new dWW(attr).b());
      }
      // Children are passed with inFile null, so each one is probed again for being a directory.
      // For example, path "src" with entryName "" yields entry "a.txt" for "src\a.txt", because
      // AppendSeparator("") returns "".
      if (isDir && recurse) {
        dxL dir = inFile.Lf();
        string[] files = dir.Lx();
        if (files == null) return;
        for (int i = 0; i < files.Length; i++) {
          string _pathWithTrailingSlashR = AppendSeparator(path) + files[i];
          string _pathWithTrailingSlashL = AppendSeparator(entryName) + files[i];
          w(_pathWithTrailingSlashR, _pathWithTrailingSlashL, known, null, false, recurse);
        }
      }
    }
  }
  
  /// <summary>
  /// w writes into O[O.Count - 1], so an override must still append exactly one entry at the end.
  /// </summary>
  protected internal virtual void EZ() {
    O.Add(new dPH());
  }
  
  /// <summary>
  /// Adds dPu.mty unless the string is empty or already ends in mty or '/'.
  /// </summary>
  private static string AppendSeparator(string s) {
    if (s.Length == 0) {
      return "";
    }
    
    char cL = s[s.Length - 1];
    if (cL == dPu.mty || cL == '/') return s;
    else return s + dPu.mty.ToString();
  }
  
  /// <summary>
  /// Wildcard walk that applies the same pattern at every folder level. With "*.cs" on "src", it
  /// adds "a.cs" and, when C is set, descends into "src\lib" with the prefix "lib/". A matching
  /// folder is added without recursion inside w, because this method does the descent. The walk
  /// checks mtn for each child.
  /// </summary>
  protected internal void b(string pattern, string folder, string baseResolved, dSJ known) {
    if (folder.Equals("")) folder = ".";
    dxL parsed = new dxL(folder).Lf();
    string[] children = parsed.Lx();
    string path = "";
    if (children == null) return;
    for (int i = 0; i < children.Length; i++) {
      if (mtn) return;
      base.V(0);
      path = folder;

      // This index is safe because an empty folder was replaced with "." above.
      char cL = folder[folder.Length - 1];
      if (cL != dPu.mty && cL != '/') path += dPu.mty.ToString();
      path += children[i];
      
      dxL current = new dxL(path);
      bool bDir = current.LG();
      
      if (bDir) {
        if (C) {
          if (h(children[i], pattern)) {
            w(path, baseResolved + children[i] + "/", known, current, bDir, false);
          }
          b(pattern, path, baseResolved + children[i] + "/", known);
        }
      }	else {
        if (h(children[i], pattern)) {
          w(path, baseResolved + children[i], known, current, bDir, false);
        }
      }
    }
  }
  
  /// <summary>
  /// A plain path goes to w with recursion set by C. A wildcard path has its pattern and folder
  /// split apart and starts the walk with an empty entry prefix.
  /// </summary>
  protected internal void b(string basedir, dSJ known) {
    
    if (! fX(basedir)) w(kO(basedir), this.kk(kO(basedir)), known, null, false, C);
    else b(this.kk(basedir), this.R(basedir), "", known);
  }
  
  /// <summary>
  /// Seeds the duplicate set with entries already in O, so adding the same files again does not add
  /// them twice.
  /// </summary>
  private dSJ CollectResolvedPaths() {
    dSJ known = new dSJ();
    for (int i = 0; i < O.Count; i++)
      known.Add(new dxL(((dPH) O[i]).e()).LW());
    return known;
  }
  
  /// <summary>
  /// Each "|" part is trimmed and added in order until mtn is set. After cancellation, QU resets
  /// the whole component state.
  /// </summary>
  public async System.Threading.Tasks.Task ff(string files) {
    if (base.s()) k(125, "Component is busy.");
    try {
      base.m();
      dSJ known = CollectResolvedPaths();
      dSe dirSeq = new dSe(files, "|");
      while (dirSeq.X() && !mtn) {
        this.b(dirSeq.k().Trim(), known);
      }
      
      if (mtn) await QU();
    } 
    catch (System.IO.IOException ex) {
      this.e(ex);
    }
  }
  
  /// <summary>
  /// Clears the entries and restores the defaults: no excluded attributes or patterns, empty Q,
  /// base.J and C true. mtn is cleared last, and CN("") still runs the busy check.
  /// </summary>
  public virtual async System.Threading.Tasks.Task QU() {
    CN("");
    O.Clear();
    SetExcludedAttributeMask(0);
    w(false);
    i(false);
    b("");
    this.J("");
    this.R(true);
    this.g(true);
    X("");
    mtn = false;
  }
  
  /// <summary>
  /// Synchronous copy of QU with the same reset steps in the same order.
  /// </summary>
  public virtual void Qj() {
    CN("");
    O.Clear();
    SetExcludedAttributeMask(0);
    w(false);
    i(false);
    b("");
    this.J("");
    this.R(true);
    this.g(true);
    X("");
    mtn = false;
  }
  
  /// <summary>
  /// Resets this class's state before the base setter runs.
  /// </summary>
  public override void S(bool value) {
    Qj();
    base.S(value);
  }
  
  /// <summary>
  /// True when nV matches any non-empty "|" pattern. In resolve mode both sides are rebuilt from
  /// the resolved this.R() part plus kk(), and an IOException skips only that pattern.
  /// </summary>
  protected internal bool X(string nV, string files, bool resolve) {
    dSe seq = new dSe(files, "|");
    while (seq.X()) {
      string current = seq.k().Trim();
      if (current.Length == 0) continue;
      if (resolve) {
        if (!this.R(current).Equals("")) {
          try {
            string cR_base = new dxL(this.R(current)).LW();
            if (! fD(cR_base))
              cR_base = cR_base + dPu.mty.ToString();
            current = cR_base + this.kk(current);
          } catch (System.IO.IOException ) {
            continue;
          }
        }
        if (!this.R(nV).Equals("")) {
          try {
            string cR_base = new dxL(this.R(nV)).LW();
            if (! fD(cR_base))
              cR_base = cR_base + dPu.mty.ToString();
            nV = cR_base + this.kk(nV);
          } catch (System.IO.IOException ) {
            continue;
          }
        }
      }
      if (F(nV, current)) {
        return true;
      }
      // A pattern ending in a slash acts as a folder. For example, with "docs/" against "docs" the
      // pattern is longer and nV has no slash, so "docs"+"/" matches.
      if (fD(current)) {
        if (! (current.Length > nV.Length)) {
          if (F(dxa.t(nV, 0, current.Length), current)) {
            return true;
          }
        }
        else if (! fD(nV)) {
          if (F(nV + "\\", current) || F(nV + "/", current)) {
            return true;
          }
        }
      }
      // When kk(current) differs from current, the this.R() parts must be equal, or, with C set
      // and a wildcard pattern, nV's part must start with the pattern's part. The kk() forms are
      // then wildcard-matched.
      string icurrent = this.kk(current);
      if (! icurrent.Equals(current)) {
        if (F(this.R(current), this.R(nV)) || (C && m(this.R(nV), this.R(current)) && fX(current))) {
          string inV = this.kk(nV);
          if (inV.Length > 0)
            if (h(inV, icurrent)) return true;
        }
      }	else {
        if (fX(current) && h(this.kk(nV), current)) {
          return true;
        }
      }
    }
    return false;
  }
  
  /// <summary>
  /// Equality after turning mty into '/', and upper-cased when base.h() is false. For example,
  /// "A\b" equals "a/B" in that mode.
  /// </summary>
  protected internal bool F(string firststr, string secondstr) {
    firststr = firststr.Replace(dPu.mty, '/');
    secondstr = secondstr.Replace(dPu.mty, '/');
    if (! base.h()) {
      firststr = firststr.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      secondstr = secondstr.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
    }
    return firststr.Equals(secondstr);
  }
  
  /// <summary>
  /// Prefix test under the same case rule, but without the separator normalization that F applies.
  /// </summary>
  protected internal bool m(string firststr, string secondstr) {
    if (! base.h()) {
      firststr = firststr.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      secondstr = secondstr.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
    }
    return firststr.StartsWith(secondstr, StringComparison.Ordinal);
  }
  
  /// <summary>
  /// Wildcard match by dxT.EK, with both sides upper-cased when base.h() is false.
  /// </summary>
  protected internal bool h(string name, string pattern) {
    if (! base.h()) {
      name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      pattern = pattern.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
    }
    return dxT.EK(name, pattern);
  }
  
  /// <summary>
  /// Treats '?', '*' or an unescaped '[' as a wildcard. "[1]" counts as a wildcard, but "a\[1]"
  /// does not.
  /// </summary>
  protected internal bool fX(string value) {
    for (int i = 0; i < value.Length; i++) {
      char ch = value[i];
      if (ch == '?' || ch  == '*') {
        return true;
      }
      else if (ch  == '[') {
        if ((i == 0) || !(value[i - 1] == '\\')) {
          return true;
        }
      }
    }
    return false;
  }
  
  protected internal bool fv(string path) {
    return new dxL(path).LG();
  }
  
  /// <summary>
  /// Empty strings count as having no trailing separator.
  /// </summary>
  protected internal bool fD(string path) {
    if (path.Length == 0) return false;
    char cL = path[path.Length - 1];
    return cL == '/' || cL == '\\';
  }
  
  protected internal override bool QM() {
    return true;
  }
  #endregion Protected Instance Methods

  #region Protected Instance Fields
  protected internal static int mrx = 256;
  #endregion Protected Instance Fields
}

}
