using System;
using System.IO;
using System.Threading.Tasks;

namespace ipc220m {
  ///<summary>Abstract base class for archive components. This class should never be instantiated.</summary>
  internal abstract class WWW : WWA {
    protected internal bool recursive;
    
    ////metadata and primary methods ////

    protected internal abstract void Mq(int fileEntry);
    protected internal abstract Task Mb(int fileEntry);
    public abstract Task CZ();
    public abstract void MV();
    public abstract Task Mq();
    public abstract void Mb();
    protected internal abstract void MI();
    protected internal abstract Task Mx();
    protected internal abstract void MC();

    ////field variables ////
    protected internal string glz = "";                //Holds the stored path prefix.
    protected internal WJJ gma = new WJJ();          //Holds the files to be processed
    protected internal bool[] gmb = new bool[0];             // Determines files that need to be updated in a store
    protected internal string gmc = "";                //Holds the masks of the files to be processed
    protected internal int O = 0;                    //Holds any archived attributes to be excluded
    private bool extractFilesOnly = false;
    
    /// <summary>
    /// Overwrite (goh) and recursion are on by default, matching what Mg restores.
    /// </summary>
    public WWW(object sync) : base(sync) {
      goh = true;
      recursive = true;
    }
    ////internal methods ////

    public virtual WJJ Cy() {
      return gma;
    }
    
    public override void MV(string storedFile) {
      if (base.d()) m(125, "Component is busy.");

      try {
        d();
        base.j();
        base.MV(storedFile);
      } catch (IOException x) {
        t(x);
      }
    }
    
    //Used to reset entry positions in a store that is about to be updated and must be reopened.
    protected internal void d() {
      // Both positions are set to -1 for every entry before the store is reopened by base.MV.
      for (int i=0; i<gma.Count; i++) {
        ((WWc) gma[i]).i(-1L);
        ((WWc) gma[i]).z(-1L);
      }
    }
    
    ////property access methods ////
    
    public void F(string fileMasks) {
      if (base.d())
        m(125, "Component is busy.");
      gmc = fileMasks;
    }
    
    //attributes accessors
    private void SetExcludedAttributes(int attr) {
      if (base.d())
        m(125, "Component is busy.");
      O = attr;
    }
    private void SetExcludedAttributes(string attr) {
      try {
        int nAttr = WAO.F(attr);
        SetExcludedAttributes(nAttr);
        return;
      }
      catch (Exception) {
      }
      
      // This is the fallback when WAO.F rejects the text. Letters map to FileAttributes values:
      // H=2, S=4, A=32, R=1. For example, "hr" gives 3.
      int n = 0;
      attr = attr.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      if (attr.IndexOf('H') != -1) n |= 2;
      if (attr.IndexOf('S') != -1) n |= 4;
      if (attr.IndexOf('A') != -1) n |= 32;
      if (attr.IndexOf('R') != -1) n |= 1;
      SetExcludedAttributes(n);
    }

    /// <summary>
    /// The letters come out in H, S, A, R order. For example, O=33 gives "AR".
    /// </summary>
    public string Y() {
      string attrs = "";
      if ((O & 2) == 2) attrs += "H";
      if ((O & 4) == 4) attrs += "S";
      if ((O & 32) == 32) attrs += "A";
      if ((O & 1) == 1) attrs += "R";
      return attrs;
    }

    public bool t() {
      return extractFilesOnly;
    }
    
    public void Y(bool value) {
      extractFilesOnly = value;
    }
    
    //method accessors
    public void L(bool overwrite) {
      goh = overwrite;
    }
    
    public void j(bool value) {
      if (base.d())
        m(125, "Component is busy.");
      recursive = value;
    }
    
    public bool S() {
      return recursive;
    }
    
    ///<summary>Sets the prefix joined to stored paths, adding a trailing separator when needed.</summary>
    public virtual void c(string prefix) {
      glz = G(prefix);
      // The trailing separator is decided from the raw prefix. An empty prefix leaves glz as G("")
      // with no separator added.
      if (!prefix.Equals("") && !XX(prefix)) glz += WWA.gof.ToString();
    }
    
    protected internal override async Task<string> b(WIB config) {
      if (config.m("excludedattributes")) {
        if (config.K())
          return Y();
        SetExcludedAttributes(config.o());
        return "";
      }

      if (config.m("GuiAvailable")) {
        if (config.K())
          return I().ToString();
        C(config.P());
        return "";
      }
        
      if (config.m("ExtractFilesOnly")) {
        if (config.K())
          return t().ToString();
        Y(config.P());
        return "";
      }
        
      return await base.b(config);
    }

    ////internal & protected internal methods ////

    ///<summary>Used to add files by name.
    ///Files added by this method will be indexed and added
    ///to the store immediately, but not saved until the store
    ///is compressed.</summary>
    protected internal bool v(string archivedPath, string lpszFile, WJV dirsOnly, long lPointer, int pAttr, WJV inputStream) {
      bool retVal;
      // The glz prefix and the directory check apply only to a non-empty path added while gob is
      // set and without an input stream.
      if (!archivedPath.Equals("") && gob && inputStream == null) {
        archivedPath = glz + archivedPath;
        P(archivedPath);
        // If the path already exists as a directory, only a directory name ending in "/" is
        // accepted (error 112 otherwise). Nothing is added in that case.
        if (XF(archivedPath)) {
          if (!lpszFile.EndsWith("/", System.StringComparison.Ordinal))  {
            throw new WIQ(112, "Can't write file " + archivedPath + ": a directory of that name already exists.");
          }
          
          // If caller trying to add directory that already exists in store - only going to update attributes
          if (T)
            new WJA(archivedPath).S(lPointer);                    
          return true;
        }
      }
      
      try {
        retVal = o(archivedPath, lpszFile, dirsOnly, lPointer, pAttr, false, inputStream);
      } catch (IOException x) {
        t(x);
        retVal = false;
      }
      
      return retVal;
    }
    
    ///<summary>Asynchronous variant of adding files by name.</summary>
    protected internal async Task<bool> f(string archivedPath, string lpszFile, WJV dirsOnly, long lPointer, int pAttr, WJV inputStream) {
      if (!archivedPath.Equals("") && gob && inputStream == null) {
        archivedPath = glz + archivedPath;
        P(archivedPath);
        if (XF(archivedPath)) {
          if (!lpszFile.EndsWith("/", System.StringComparison.Ordinal)) {
            throw new WIQ(112, "Can't write file " + archivedPath + ": a directory of that name already exists.");
          }
          
          // If caller trying to add directory that already exists in store - only going to update attributes
          if (T) new WJA(archivedPath).S(lPointer);
          
          return true;
        }
      }
      
      try {
        return await i(archivedPath, lpszFile, dirsOnly, lPointer, pAttr, false, inputStream);
      } catch (IOException x) {
        t(x);
      }
      
      return false;
    }

    protected internal bool K(int idx) {
      //there is no value to store, skip
      if (((WWc) gma[idx]).qi().Equals(""))
        return false;
      
      //attribute-based skip
      if ((O & ((WWc) gma[idx]).S()) != 0) {
        return true;
      }
      
      // Comparing canonical forms catches different spellings of the goo path.
      if (!goo.Equals("")) {
        string temp = new WJA(((WWc) gma[idx]).qi()).d();
        string temp2 = new WJA(goo).d();
        if (temp.Equals(temp2))
          return true;
      }
      
      return v(((WWc) gma[idx]).qi(), gmc, true);
    }
    
    /* Determines whether or not a file in the list should be skipped.
       Returns true if the file is empty-named or cannot be opened for reading.*/
    protected internal bool d(string tempString, int count) {
      // Entries fed from an input stream are never skipped, but they must have a compressed name
      // (error 124).
      if (((WWc) gma[count]).hw() != null) {
        if (((WWc) gma[count]).qa().Length == 0) {
          throw new WIQ(124, "Must specify a compressed name when using the InputStream functionality.");
        }
        return false;
      }
      if (tempString.Equals("")) return true;
      
      WJA temp = new WJA(tempString);
      // Directories are not test-opened.
      if (temp.u())
        return false;
      
      try {
        // The file is opened and closed at once only to prove it is readable. On failure, K
        // reports error 111 and the entry is skipped.
        if(h) {
          FileStream fs = new FileStream(tempString, FileMode.Open, FileAccess.Read, FileShare.Read);
          fs.Close();
        } else {
          WJx fs = new WJx(tempString);
          fs.ID();
        }
      } catch (IOException) {
        K("Could not open file for read.", 111, count, tempString);  
        return true;
      }
      return false;
    }

    protected internal bool F() {
      if (base.d())
        m(125, "Component is busy.");
      base.j();
      gom = 0L;
      gon = 0L;
      
      // gmb only grows. Slots past gma.Count may hold stale values but are never read.
      if (gmb.Length < gma.Count) gmb = new bool[gma.Count];
      
      for (int i=0; i<gma.Count; i++) {
        // If no compressed name was set, it defaults to base.S of the stored path.
        if (((WWc) gma[i]).qa().Equals(""))  //default qa to qi if not set before.
          ((WWc) gma[i]).m(base.S(((WWc) gma[i]).qi()));

        bool skip = K(i);
        gmb[i] = !skip;
        if (!skip) {
          // Stream entries count their stream length toward gon; other entries count qt().
          if (((WWc) gma[i]).hw() != null)
            gon += ((WWc) gma[i]).hw().S.Length;
          else
            gon += ((WWc) gma[i]).qt();        
        }
      }
      return true;
    }

    protected internal override bool Ch() {
      if (base.d())
        m(125, "Component is busy.");
      base.j();

      if(!base.Ch())
        return false;
      
      return F();
    }
    
    //Extracts or compresses the selected files, overwrite is only used in extract
    private void ProcessEntries(bool overwrite) {
      E = 3;
      for (int count=0; count<gma.Count; count++) {
        if (gnx) {
          break;
        }
        // A one-element array lets S change the skip decision for this entry. With overwrite the
        // entry starts as skipped unless gmb selected it; without overwrite it starts as not
        // skipped.
        bool[] skip = {(overwrite? !gmb[count] : false)};
        S(count, skip);
        if (skip[0]) {
          continue;
        }
        // Entries whose attributes intersect the excluded set O are passed over here even if S
        // left them unskipped.
        if ((((WWc) gma[count]).S() & O) != 0)
          continue;
        MI(count);
        try {
          // In extract-files-only mode, the entry's X value is replaced by base.S of its stored
          // path before processing.
          if (t()) {
            ((WWc) gma[count]).X(base.S(((WWc) gma[count]).qi()));
          }
          Mq(count);
        } catch (WIQ ex) {
          // E is 1 while the failure is reported through K and is set back to 3 afterwards, so one
          // failing entry does not end the loop.
          E = 1;
          K(ex.K(), ex.j(), count, ((WWc) gma[count]).qi());
          E = 3;
        }
        v(count);
      }
      E = 1;
    }

    ///<summary>Extracts or compresses the selected files, overwrite is only used in extract</summary>
    private async Task ProcessEntriesAsync(bool overwrite) {
      E = 3;
      for (int count=0; count<gma.Count; count++) {
        if (gnx) {
          break;
        }
        bool[] skip = {(overwrite? !gmb[count] : false)};
        S(count, skip);
        if (skip[0]) {
          continue;
        }
        if ((((WWc) gma[count]).S() & O) != 0)
          continue;
        MI(count);
        try {
          if (t()) {
            ((WWc) gma[count]).X(base.S(((WWc) gma[count]).qi()));
          }
          await Mb(count);
        } catch (WIQ ex) {
          // E is 1 while the failure is reported through K and is set back to 3 afterwards, so one
          // failing entry does not end the loop.
          E = 1;
          K(ex.K(), ex.j(), count, ((WWc) gma[count]).qi());
          E = 3;
        }
        v(count);
      }
      E = 1;
    }

    //Used to initialize a single entry before it is processed.
    protected internal virtual void MI(int idx) {}

    private void Process(bool overwrite, string lpszBaseDir) {
      try {
        gnx = false;
        if (base.d())
          m(125, "Component is busy.");
        if (E != 1) {
          Mb();
        }
        MI();

        gom = 0L;
        gon = 0L;
        if (overwrite) {
          if (gmb.Length < gma.Count)
            gmb = new bool[gma.Count];
          
          for (int i=0; i<gma.Count; i++) {
            // An entry is selected only when its name matches the lpszBaseDir masks and does not
            // match the gmc masks; only selected entries add their qt() to gon.
            gmb[i] = v(((WWc) gma[i]).qa(), lpszBaseDir, false) && !v(((WWc) gma[i]).qa(), gmc, false);
            if (gmb[i])
              gon += ((WWc) gma[i]).qt();
          }
        } else {
          // Without overwrite, every entry counts toward gon, including ones skipped later.
          for (int i=0; i<gma.Count; i++)
            gon += ((WWc) gma[i]).qt();
        }
        
        ProcessEntries(overwrite);
        MC();
      } catch (Exception e) {
        // On any failure the file list is cleared before t handles the exception.
        gma.Clear();
        base.j();
        t(e);
      }
    }

    private async Task ProcessAsync(bool overwrite, string lpszBaseDir) {
      try {
        gnx = false;
        if (base.d())
          m(125, "Component is busy.");
        if (E != 1) {
          await Mq();
        }
        await Mx(); 
        gom = 0L;
        gon = 0L;
        if (overwrite) {
          if (gmb.Length < gma.Count)
            gmb = new bool[gma.Count];
          
          for (int i=0; i<gma.Count; i++) {
            gmb[i] = v(((WWc) gma[i]).qa(), lpszBaseDir, false) && !v(((WWc) gma[i]).qa(), gmc, false);
            if (gmb[i])
              gon += ((WWc) gma[i]).qt();
          }
        } else {
          for (int i=0; i<gma.Count; i++)
            gon += ((WWc) gma[i]).qt();
        }
        
        await ProcessEntriesAsync(overwrite);
        MC();
      } catch (Exception e) {
        gma.Clear();
        base.j();
        t(e);
      }
    }
    
    ///<summary>Processes the included files.</summary>
    public virtual async Task X() {
      await ProcessAsync(false, "");
    }
    
    ///<summary>Processes the included files.</summary>
    public virtual void j() {
      Process(false, "");
    }
    
    ///<summary>Processes the selected files, with overwriting.</summary>
    public virtual async Task i(string lpszBaseDir) {
      await ProcessAsync(true, lpszBaseDir);
    }
    
    ///<summary>Adds the given path to the file list, recursing into directories when asked.</summary>
    protected internal void P(string absPath, string relPath, WJJ fileList, WJA toAdd, bool isDir, bool recursive) {
      // if we haven't been passed the file we need to index (typically when the method is recurring) - index it!
      if (toAdd == null) {
        toAdd = new WJA(absPath);
        isDir = toAdd.u();
      }

      string fullCanonPath = toAdd.d();
      
      if (!goo.Equals("")) {                                                
        string fullpath = (new WJA(goo)).d();
        if (fullCanonPath.Equals(fullpath))
          return;  
      }
      
      //avoid cyclic loopage - don't recursively index these files
      bool seen = fileList.Contains(fullCanonPath);
      if (seen && !(isDir && recursive)) {
        return;
      }
      if (!seen) fileList.Add(fullCanonPath);
      
      // A directory given with an empty relative path is not added as an entry itself. Only its
      // contents are added, and only when recursing.
      if (!seen && (!isDir || relPath.Length > 0)) {
        MM();
      
        // Directory entries always get a trailing "/" so XX recognises them later.
        if (isDir && !XX(relPath)) {
          relPath += "/";
        }
        
        ((WWc) gma[gma.Count-1]).m(relPath);
        ((WWc) gma[gma.Count-1]).X(absPath);
        int adAttrs = o(toAdd, isDir);
        ((WWc) gma[gma.Count-1]).W(new WAO(adAttrs).d());
      }
      
      if (isDir & recursive) {
        // A directory is walked once; a link back to a parent finds it marked and stops.
        if (fileList.Contains(AppendSeparator(fullCanonPath))) return;
        fileList.Add(AppendSeparator(fullCanonPath));
        WJA dir = toAdd.X();
        
        //obtain objs in dir
        string[] files = dir.wF();
        if (files == null)
          return; //no files in dir
          
        for(int count = 0; count < files.Length; count++) {
          string temp = AppendSeparator(absPath) + files[count];
          string tempo = AppendSeparator(relPath) + files[count];
          // Children are passed with toAdd null, so step 455 indexes each one again and finds out
          // whether it is a directory.
          P(temp, tempo, fileList, null, false, recursive);
        }   //end for
      }
    }
    
    ///<summary>Initializes next entry record</summary>
    protected internal virtual void MM() {
      gma.Add(new WWc());
    }

    private static string AppendSeparator(string fragment) {
      // An empty fragment stays empty, so top-level names are used bare. For example, "" plus
      // "a.txt" gives "a.txt".
      if (fragment.Length == 0) {
        return "";
      }
      char c = fragment[fragment.Length-1];
      if (c == WWA.gof || c == '/')
        return fragment;
      else
        return fragment + WWA.gof.ToString();
    }
    
    ///<summary>Used to recursively add files by pattern.
    ///Files added by this method will be indexed and added
    ///to the store immediately, but not saved until the store
    ///is compressed.</summary>
    protected internal void j(string path, string pattern, string destina, WJJ fileList) {
      // An empty pattern searches the current directory ".".
      if (pattern.Equals("")) pattern = ".";
      WJA temp = new WJA(pattern).X();
      string[] temps = temp.wF();     //get all files in the directory
      string tempString = "";
      if (temps == null)       //nothing to check
        return;
      for (int count = 0; count < temps.Length; count++) {
        if (gnx)
          return;
        ((l) this).j(0);
        tempString = pattern;
        char c = pattern[pattern.Length-1];
        if (c != WWA.gof && c != '/')
          tempString += WWA.gof.ToString();
        tempString += temps[count];
        WJA tempTempFile = new WJA(tempString);
        bool isDirectory = tempTempFile.u();
        
        if (isDirectory) {
          // Subdirectories are only visited when recursive is set. A directory gets an entry only
          // if its name matches the mask, but it is walked whether or not it matches.
          if (recursive) {
            if (j(temps[count], path))
              P(tempString, destina + temps[count] + "/", fileList, tempTempFile, isDirectory, false);
            j(path, tempString, destina + temps[count] + "/", fileList);
          }
        } else if (j(temps[count], path)) {
          P(tempString, destina + temps[count], fileList, tempTempFile, isDirectory, false);
        }
      }
    }
    
    /* Handles adding the entry info and 
       recursing (if need be) for 1 search item */
    protected internal void S(string searchItem, WJJ fileList) {
      // A search item without wildcards is added by its full path, with base.S of that path as the
      // relative name. A wildcard item is split, and base.S(searchItem) is used as the mask for j.
      if (!S(searchItem))
        P(base.i(searchItem), base.S(base.i(searchItem)), fileList, null, false, recursive);
      else
        j(base.S(searchItem), X(searchItem), "", fileList);
    }
    
    private WJJ GetStoredPaths() {
      WJJ ret = new WJJ();
      for (int count=0; count<gma.Count; count++)
        ret.Add(new WJA(((WWc) gma[count]).qi()).d());
      return ret;
    }

    ///<summary>Adds the files matching the given masks to the file list.
    ///All files added will not be saved until the store is
    ///compressed or closed.</summary>
    public async Task a(string lpszBaseDir) {
      if (base.d())
        m(125, "Component is busy.");
      
      try {
        base.j();
        
        WJJ fileList = GetStoredPaths();
        WJm m2 = new WJm(lpszBaseDir, "|");
        // Masks are separated by "|" and trimmed. If gnx is set part way through, the loop stops
        // and Mw resets the component.
        while(m2.K() && !gnx) {
          S(m2.Y().Trim(), fileList);
        }
        
        if (gnx) {
          await Mw();
        }
        
        fileList = null;
        m2 = null;
      } catch (IOException x) {
        t(x);
      }
    }
    
    ////startup routines ////

    public virtual async Task Mw() {
      MV("");
      gma.Clear();
      SetExcludedAttributes(0);
      this.e(false);
      c(false);
      F("");
      c("");
      L(true);
      j(true);
      o("");
      gnx = false;
    }

    public virtual void Mg() {
      MV("");

      gma.Clear();
      
      SetExcludedAttributes(0);
      this.e(false);
      c(false);
      F("");
      c("");

      L(true);
      j(true);
      o("");
      gnx = false;
    }

    public override void x(bool bParam) {
      // The local state is reset before the base class handles the flag.
      Mg();
      base.x(bParam);
    }
    
    ////internal classification routines ////
    
    /* The matching routine. Checks the path against each mask, either by file name,
       by directory, or recursively when the recursive flag is set */
    protected internal bool v(string path, string masks, bool doStar) {
      WJm st = new WJm(masks, "|");
      while (st.K()) {
        string currMask = st.Y().Trim();
        if (currMask.Length == 0) {
          continue;
        }
        
        // With doStar, the directory parts of both the mask and the path are made canonical and
        // given a trailing separator before comparing. If either cannot be resolved, that mask is
        // skipped.
        if (doStar) {
          if (!X(currMask).Equals("")) {  // destination specified - need to calculate full path to match against path
            try {
              string dir = new WJA(X(currMask)).d();
              if (!XX(dir))
                dir += WWA.gof.ToString();
              currMask = dir + base.S(currMask);                
            } catch (IOException) {
              continue;
            }
          }
          if (!X(path).Equals("")) {    // path specified - need to calculate full path to compare against
            try {
              string root0 = new WJA(X(path)).d();
              if (!XX(root0))              
                root0 += WWA.gof.ToString();
              path = root0 + base.S(path);
            } catch (IOException) {
              continue;
            }
          }
        }
        
        // filename matches
        if (F(path, currMask)) {
          return true;
        }
        
        // directory matches
        if (XX(currMask)) {
          if (!(currMask.Length > path.Length)) {
            if (F(WIf.Y(path, 0, currMask.Length), currMask)) {
              return true;
            }
          } else if (!XX(path)) {
            if (F(path + "\\", currMask) || F(path + "/", currMask))
              return true;
          }
        }
        
        //check for recursive match
        string fileName = base.S(currMask);
        // When the mask has a directory part, the file name is wildcard-matched only if the
        // directories are equal, or if recursion is on, the path's directory starts with the
        // mask's directory and the mask holds wildcards.
        if (!fileName.Equals(currMask)) {
          if (F(X(currMask), X(path)) ||                                    //the paths match
              (recursive && X(X(path), X(currMask)) && S(currMask))) { //file is included in directory based on recursive status
            string fileName_ = base.S(path);
            if (fileName_.Length > 0)
              if (j(fileName_, fileName))  //the file name matches the search pattern, return true
                return true;
          }
        //not recursive, check filename matching
        } else {
          // A bare mask without wildcards was already tried by the exact compare above, so only
          // wildcard masks are matched against the file name here.
          if (S(currMask) && j(base.S(path), currMask)) {
            return true;
          }
        }
      }
      return false;
    }
    
    protected internal bool F(string x, string y) {
      // Separators are normalised to '/'. Case is folded only when gog is false.
      x = x.Replace(WWA.gof,'/');
      y = y.Replace(WWA.gof,'/');
      if (!WWA.gog) {
        x = x.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        y = y.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      }
      return x.Equals(y);
    }
    protected internal bool X(string x, string y) {
      if (!WWA.gog) {
        x = x.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        y = y.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      }
      // This is an ordinal prefix test after optional case folding.
      return x.StartsWith(y, System.StringComparison.Ordinal);
    }
    protected internal bool j(string path, string mask) {
      if (!WWA.gog) {
        path = path.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        mask = mask.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      }
      return WIU.o(path, mask);
    }
    
    //classification functions
    //returns true if the string holds wildcard characters
    protected internal bool S(string lpszSRC) {
      for (int i = 0; i < lpszSRC.Length; i++) {
        char curr = lpszSRC[i];
        if (curr == '?' || curr == '*') {
          return true;
        }
        // A '[' counts as a wildcard unless a backslash precedes it. For example, "a[b]" is a
        // wildcard and "a\[b" is not.
        if (curr == '[') {
          if (i == 0 || lpszSRC[i-1] != '\\') {
            return true;
          }
        }
      }
      return false;
    }
    
    protected internal bool XF(string path) {
      WJA f = new WJA(path);
      return f.u();
    }

    protected internal bool XX(string path) {
      // An empty path never counts as ending in a separator.
      if (path.Length == 0)
        return false;
      
      char ch = path[path.Length-1];
      return (ch == '/' || ch == '\\');
    }
    
    protected internal override bool Ml() {
      return true;
    }
    
    protected internal static int gmd = 256;
  }
}
