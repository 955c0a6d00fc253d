/*
 * Keeps profiles for the local party ("self", stored in me.cfg under the data directory) and for
 * partners, each in a directory named by O(name) that holds partner.cfg and working folders. Only
 * one profile is loaded at a time, in the properties table, which the typed getters and setters
 * read and write. LoadProfile fills that table from a file through the VH parser, and yT writes it
 * back as an XML aggregate made by BuildAggregate. The listing and export methods (O, XM, yW) load
 * other profiles in turn and then reload the previous one by partnerName. Errors and events go to
 * the owning Xtk when there is one.
 */
namespace calvoTro {
  using System;
  
  internal sealed class XHu : fm, NB {
    /// <summary>
    /// Root of every profile path. Empty means unset, and loading, saving, deleting and listing
    /// partners all check it first.
    /// </summary>
    private string dataDir = "";
    /// <summary>
    /// Name of the profile now in properties: "self" for me.cfg, otherwise a partner name. It is
    /// empty after Xh or yh.
    /// </summary>
    private string partnerName = "";
    /// <summary>
    /// When true, SavePartner also creates working folders inside a partner directory it has just
    /// created.
    /// </summary>
    private bool createSubdirectories = true;

    /// <summary>
    /// Maps element names to string values for the loaded profile; each entry is written back as
    /// one child element.
    /// </summary>
    private System.Collections.Hashtable properties = new System.Collections.Hashtable();

    private VH parser = null;
    private Xtk owner = null;

    public XHu(object wrapper, object context) : base(context) {
      // Only an Xtk wrapper gets events. Any other wrapper leaves owner null, and events are then
      // dropped.
      if (wrapper is Xtk) {
        this.owner = (Xtk)wrapper;
      }

      parser = new VH(this, context);
      Xh();
    }

    /// <summary>
    /// Turns a partner name into its directory name. The name's bytes go through SX with Y(3) and
    /// NP(2), and the output is then adjusted char by char: '*' becomes "%2a", "%20" with at least
    /// one char after it becomes a space, and a final '.' becomes "%2E". Example: encoder output
    /// "a%20b." becomes "a b%2E". A trailing "%20" stays as it is, because i &lt; Length - 3 fails
    /// for it.
    /// </summary>
    public static string O(string name) {
      calvoTro.SX encoder = new calvoTro.SX(null, new object());

      encoder.N(calvoTro.Vm.UG(name));
      encoder.Y(3);
      encoder.NP(2);

      string encoded = calvoTro.Vm.Ue(encoder.c());
      calvoTro.Lt result = new calvoTro.Lt();
      for (int i = 0; i < encoded.Length; i++) {
        char ch = encoded[i];

        if (ch == '*') {
          result.Cq("%2a");
        } else if (i < encoded.Length - 3 && ch == '%' && encoded[i + 1] == '2' && encoded[i + 2] == '0') {
          result.Cq(' ');
          i += 2;
        } else if (i == encoded.Length - 1 && ch == '.') {
          result.Cq("%2E");
        } else {
          result.Cq(ch);
        }
      }
      return result.Cm();
    }

    private Nu CreateCertificate(string storeTypeText, string store, string password, string subject) {
      int storeType;
      gC file;

      // No store value means no certificate.
      if(store == null) {
        return null;
      }

      storeType = 0;
      // With no stored type, the type is inferred. A store that fails both c() and tt() is retried
      // under dataDir. The type is then 2 or 3 when a password is present, and 8 or 9 when not;
      // the first of each pair is used when the file passes c().
      if(storeTypeText == null) {
        file = new gC(store);
        if (!file.c() && !file.tt()) {
          file = new gC(dataDir + gC.tc() + store);
        }

        if(password != null) {
          if (file.c()) {
            storeType = 2;
          } else {
            storeType = 3;
          }
        } else {
          if (file.c()) {
            storeType = 8;
          } else {
            storeType = 9;
          }
        }
      }
      else {
        // A stored type must be a decimal integer. Int32.Parse throws FormatException otherwise,
        // and the certificate getters do not catch it.
        storeType = Int32.Parse(storeTypeText);
      }

      if (subject == null) {
        subject = "*";
      }

      return new Nu(storeType, store, password, subject);
    }

    /// <summary>
    /// Reverses O. Spaces go back to "%20", and "%2a" that is not in the last three chars goes back
    /// to '*'; SX then decodes with NP(1). The listing methods compare the result with each
    /// profile's Organization.
    /// </summary>
    private string DecodeName(string dirName) {
      calvoTro.Lt buffer = new calvoTro.Lt();

      for (int i = 0; i < dirName.Length; i++) {
        char ch = dirName[i];

        if (ch == ' ') {
          buffer.Cq("%20");
        } else if (i < dirName.Length - 3 && ch == '%' && dirName[i + 1] == '2' && dirName[i + 2] == 'a') {
          buffer.Cq('*');
          i += 2;
        } else {
          buffer.Cq(ch);
        }
      }

      calvoTro.SX decoder = new calvoTro.SX(null, this);

      decoder.F(calvoTro.Vm.UG(buffer.Cm()));
      decoder.Y(3);
      decoder.NP(1);

      string decoded = calvoTro.Vm.Ue(decoder.S());
      return decoded;
    }

    private string EscapeXml(string text) {
      calvoTro.Lt buffer;
      char ch;

      if (text == null) {
        return null;
      }

      buffer = new calvoTro.Lt(text.Length);
      for (int i = 0; i < text.Length; i++) {
        ch = text[i];

        // Characters above 127 are written as numeric references, so "é" becomes "&#233;" and the
        // output stays ASCII.
        if (ch > 127) {
          // A surrogate pair is merged into one code point and both chars are consumed through
          // ++i, so U+1F600 becomes "&#128512;". A lone surrogate is written as its own char
          // value.
          buffer.Cq("&#" + (char.IsHighSurrogate(ch) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]) ? char.ConvertToUtf32(ch, text[++i]) : (int)ch) + ";");
        } else if (ch < ' ' && (ch == '\t' || ch == '\n' || ch == '\r')) {
          buffer.Cq(ch);
        } else {
          // The five XML special chars become named entities, so a<b&c becomes a&lt;b&amp;c.
          switch (ch) {
            case '<':
              buffer.Cq("&lt;");
              break;
            case '>':
              buffer.Cq("&gt;");
              break;
            case '\'':
              buffer.Cq("&apos;");
              break;
            case '"':
              buffer.Cq("&quot;");
              break;
            case '&':
              buffer.Cq("&amp;");
              break;
            default:
              buffer.Cq(ch);
              break;
          }
        }
      }
      return buffer.Cm();
    }

    /// <summary>
    /// Works depth first: each child of a directory (Z) is handled before Q is called on the entry
    /// itself. The first child that returns false or throws stops the walk and returns false, so
    /// the entries that follow and the parent are left untouched.
    /// </summary>
    private bool DeleteRecursive(gC file) {
      string[] children;

      if (file.Z()) {
        children = file.tK();
        for (int i = 0; i < children.Length; i++) {
          bool deleted = false;
                    try
                    {
                        deleted = this.DeleteRecursive(new gC(file.u(), children[i]));
                    }
                    catch (System.Exception){}
          if (!deleted) {
            return false;
          }
        }
      }
      return file.Q();
    }

    /// <summary>
    /// Only a value that XR matches against "true" reads as true; null and anything else read as
    /// false.
    /// </summary>
    private bool ParseBool(string value) {
      if (value == null || !calvoTro.Vm.XR(value, "true")) {
        return false;
      }
      return true;
    }

    private string FormatBool(bool value) {
      if (value) {
        return "true";
      }
      return "false";
    }

    /// <summary>
    /// Parses a MyInfo or PartnerInfo document from a file path (fromFile) or from XML text, and
    /// copies each child element of the root into the profile. The parser is reset first, so state
    /// from an earlier parse does not carry over.
    /// </summary>
    private void LoadAggregate(string source, string rootName, bool fromFile) {
      parser.UW();
      parser.tg(true);

      int count = 0;
      string elementName, message;
      calvoTro.aB children;
      int i;
      calvoTro.Vp child;
      string name, value;

      if (fromFile) {
        parser.c(source);
      } else {
        parser.d(source);
      }

      // With no root given, the first element decides. MyInfo makes this the self profile;
      // PartnerInfo takes the partner name from its Organization child. Any other root raises VC
      // 607.
      if (rootName == null) {
        parser.tP("/[1]");
        elementName = parser.BS();

        if (elementName.Equals("MyInfo")) {
          rootName = "MyInfo";
          this.partnerName = "self";
        } else if (elementName.Equals("PartnerInfo")) {
          rootName = "PartnerInfo";
          parser.tP("/PartnerInfo/Organization");
          this.partnerName = parser.Bi();
        } else {
          message = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
          throw new calvoTro.VC(607, message);
        }
      }

      parser.tP("/" + rootName);
      children = parser.H();
      count = children.Q();

      for (i = 0; i < count; i++) {
        child = (calvoTro.Vp)children.k(i);
        name = child.Q();
        value = child.N();
        // DataDir is not stored as a property. It goes through u, which checks that the directory
        // exists and can throw VC 601 partway through the loop.
        if (name.Equals("DataDir")) {
          u(value);
        } else {
          // properties is not cleared here, so an import merges into whatever profile is already
          // loaded.
          calvoTro.St.p(properties, name, value);
        }
      }
    }

    private void LoadSelf() {
      try {
        // A missing me.cfg is not an error; the self profile just stays empty.
        gC file = new gC(dataDir + gC.r() + "me.cfg");

        if (file.c()) {
          LoadAggregate(file.u(), "MyInfo", true);
        }
                return;
      } catch (System.Exception ex) {
        string message = "Cannot load self profile: " + VC.Q(ex);
                throw new calvoTro.VC(604, message);
      }
    }

    /// <summary>
    /// Builds the aggregate as text: the root element, then one child per non-empty property. When
    /// includeDataDir is set, a DataDir element is added, holding the directory's u() path, or
    /// empty if dataDir is not an accessible directory.
    /// </summary>
    private calvoTro.Lt BuildAggregate(string rootName, bool includeDataDir) {
      calvoTro.Lt result = new calvoTro.Lt();

      result.Cq("<" + EscapeXml(rootName) + ">\n");
      System.Collections.IEnumerator keys = calvoTro.St.Q(properties);
      while (keys.MoveNext()) {
        string key = (string) keys.Current;
        string value = (string) calvoTro.St.f(properties, key);

        // Null values are left out as well; the setters allow null values to be stored.
        if (value != null && !value.Equals("")) {
          // Keys are written as element names without escaping, so a key passed to a must already
          // be a valid XML name. Values are escaped.
          result.Cq("<" + key + ">" + EscapeXml(value) + "</" + key + ">\n");
        }
      }

      if (includeDataDir) {
        string dirPath = "";
                try
                {
                    gC dir = new gC(dataDir);
                    if (dir.Z())
                    {
                        dirPath = dir.u();
                    }
                }
                catch (System.Exception) { }
        result.Cq("<DataDir>" + dirPath + "</DataDir>\n");
      }

      result.Cq("</" + EscapeXml(rootName) + ">\n");
      return result;
    }

    /// <summary>
    /// Writes MyInfo without DataDir to me.cfg. Write failures become VC 603, and IOExceptions
    /// while closing are ignored.
    /// </summary>
    private void SaveSelf() {
            calvoTro.Lt aggregate = BuildAggregate("MyInfo", false);
      byte[] data = Vm.UG(aggregate.Cm());
      string path = dataDir + gC.r() + "me.cfg";
      calvoTro.Li stream = null;

      try {
        stream = new calvoTro.Li(path, false);
        stream.C(data, 0, data.Length);
      } catch (System.Exception ex) {
        string message = "Cannot save self profile: " + VC.Q(ex);
                throw new calvoTro.VC(603, message);
      } finally {
        try {
          if (stream != null) {
            stream.ED();
          }
        } catch (System.IO.IOException) {}
      }
    }

    /// <summary>
    /// Checks run in order: data directory (602), then name (606).
    /// </summary>
    private void LoadProfile(string name, bool fireDirectoryEvent) {
      if (dataDir == null || dataDir.Length == 0) {
                throw new calvoTro.VC(602, "This operation requires data directory to be set.");
      }
      if (name == null || name.Equals("")) {
                throw new calvoTro.VC(606, "Partner name not specified.");
      }

      // properties is replaced and partnerName set before the file is read. A failed load
      // therefore leaves an empty profile under the requested name.
      this.properties = new System.Collections.Hashtable();
      this.partnerName = name;

      if (calvoTro.Vm.XR(name, "self")) {
        LoadSelf();
      } else {
        LoadPartner(name, fireDirectoryEvent);
      }
    }

    /// <summary>
    /// The self profile is emptied, not removed: me.cfg is rewritten as an empty MyInfo element.
    /// </summary>
    private void DeleteSelf() {
      this.properties = new System.Collections.Hashtable();
      SaveSelf();
    }

    private void LoadPartner(string name, bool fireDirectoryEvent) {
            try
            {
                // The path travels in a one-element array so the FirePartnerDirectory handler can
                // replace it. The file is then read from whatever directory[0] holds, but the
                // error message still shows O(name).
                string[] directory = new string[1];
                directory[0] = dataDir + gC.r() + O(name);
                if(fireDirectoryEvent && this.owner != null)
                {
                    this.owner.FirePartnerDirectory(name, directory);
                }
                gC file = new gC(directory[0] + gC.r() + "partner.cfg");

                if (file.c())
                {
                    LoadAggregate(file.u(), "PartnerInfo", true);
                }
                else
                {
                    string message = "No such partner. [" + name + "] Directory expected [" + O(name) + "]";
                    // This VC is caught just below and wrapped again, so the caller sees VC 606
                    // with this text inside the outer message.
                    throw new calvoTro.VC(606, message);
                }

                return;
            }
            catch (System.Exception ex)
            {
                string message = "Cannot load partner profile. " + VC.Q(ex);
                throw new calvoTro.VC(606, message);
            }
    }

    /// <summary>
    /// Saving always sets Organization to the given name. Flags that are absent get defaults:
    /// RequestMDNSigned and RequestMDNSynchronous become true, the rest false. A flag stored as an
    /// empty string is kept as it is.
    /// </summary>
    private void SavePartner(string name) {
      string dirName = O(name);
      gC dir = new gC(dataDir + gC.r() + dirName);
      string message;

      calvoTro.St.p(properties, "Organization", name);
      if (calvoTro.St.f(properties, "RequestMDNSigned") == null) {
        calvoTro.St.p(properties, "RequestMDNSigned", "true");
      }
      if (calvoTro.St.f(properties, "RequestMDNSynchronous") == null) {
        calvoTro.St.p(properties, "RequestMDNSynchronous", "true");
      }
      if (calvoTro.St.f(properties, "RequestMDN") == null) {
        calvoTro.St.p(properties, "RequestMDN", "false");
      }
      if (calvoTro.St.f(properties, "RequireSign") == null) {
        calvoTro.St.p(properties, "RequireSign", "false");
      }
      if (calvoTro.St.f(properties, "RequireEncrypt") == null) {
        calvoTro.St.p(properties, "RequireEncrypt", "false");
      }
      if (calvoTro.St.f(properties, "OptionSign") == null) {
        calvoTro.St.p(properties, "OptionSign", "false");
      }
      if (calvoTro.St.f(properties, "OptionEncrypt") == null) {
        calvoTro.St.p(properties, "OptionEncrypt", "false");
      }
      if (calvoTro.St.f(properties, "OptionCompress") == null) {
        calvoTro.St.p(properties, "OptionCompress", "false");
      }

      // Working folders are created only with a new partner directory. An existing directory is
      // used as it is, without checking its folders.
      if (!dir.c()) {
        if (!dir.ta()) {
          message = "Cannot save partner profile: cannot create the partner directory.";
          throw new calvoTro.VC(605, message);
        }

        if (createSubdirectories) {
          bool created = true;
          dir = new gC(dataDir + gC.r() + dirName + gC.r() + "Incoming");

          if (!dir.c()) {
            created = dir.ta();
          }
          dir = new gC(dataDir + gC.r() + dirName + gC.r() + "Logs");

          if (!dir.c()) {
            created = dir.ta();
          }
          dir = new gC(dataDir + gC.r() + dirName + gC.r() + "Outgoing");

          if (!dir.c()) {
            created = dir.ta();
          }
          dir = new gC(dataDir + gC.r() + dirName + gC.r() + "Pending");

          if (!dir.c()) {
            created = dir.ta();
          }
          dir = new gC(dataDir + gC.r() + dirName + gC.r() + "PendingInfo");

          if (!dir.c()) {
            created = dir.ta();
          }
          dir = new gC(dataDir + gC.r() + dirName + gC.r() + "Sent");

          if (!dir.c()) {
            created = dir.ta();
          }

          if (!created) {
            message = "Could not create partner directory structure.";
                        throw new calvoTro.VC(605, message);
          }
        }
      }

      // The partner file is written without DataDir. Errors become VC 605, and IOExceptions while
      // closing are ignored.
      calvoTro.Lt aggregate = BuildAggregate("PartnerInfo", false);
      byte[] data = Vm.UG(aggregate.Cm());
      string path = dataDir + gC.r() + dirName + gC.r() + "partner.cfg";
      calvoTro.Li stream = null;

      try {
        stream = new calvoTro.Li(path, false);
        stream.C(data, 0, data.Length);
      } catch (System.Exception ex) {
        message = "Cannot save partner profile: " + VC.Q(ex);
        throw new calvoTro.VC(605, message);
      } finally {
        try {
          if (stream != null) {
            stream.ED();
          }
        } catch (System.IO.IOException) {
        }
      }
    }

    /// <summary>
    /// The partner directory is removed only when partner.cfg exists, so an unknown name does
    /// nothing. The result of DeleteRecursive is ignored; only an exception becomes VC 606.
    /// </summary>
    private void DeletePartner(string name) {
      properties = new System.Collections.Hashtable();

      try{
				gC file = new gC(dataDir + gC.r() + O(name) + gC.r() + "partner.cfg");

					if (file.c()) {
						DeleteRecursive(new gC(dataDir + gC.r() + O(name)));
				}
        return;
      } catch (System.Exception) {
                throw new calvoTro.VC(606, "Cannot load partner profile: no such partner.");
      }
    }

    public string l() {
      return this.partnerName;
    }

    /// <summary>
    /// Counts entries under dataDir that are directories and whose decoded name equals the
    /// Organization in their own partner.cfg. Each entry is loaded without the directory event, and
    /// per-entry failures are ignored. Returns 0 when dataDir is unset or on any outer error.
    /// </summary>
    public int O() {
      int count = 0;

      if (dataDir == null || dataDir.Length == 0) {
        return count;
      }

      string previous = this.partnerName;
      gC dir;
      string[] entries;

      try {
        dir = new gC(dataDir);
        if (dir.Z()) {
          entries = dir.tK();

          for (int i = 0; i < entries.Length; i++) {
            try {
              gC entry = new gC(dir.u(), entries[i]);

              if (entry.Z()) {
                LoadProfile(DecodeName(entries[i]), false);
                if (DecodeName(entries[i]).Equals(this.XO())) {
                  count++;
                }
              }
            } catch (System.Exception) {}
          }
        }

        // Reloads the profile that was active before. When none was, the last profile scanned
        // stays in properties and partnerName.
        if (previous != null && !previous.Equals("")) {
          LoadProfile(previous, false);
        }
      } catch (System.Exception) {}

      return count;
    }

    public void u(string directory) {
      gC dir;

      // Null or empty clears the data directory without a check. Any other value must pass Z(),
      // and any failure, including an exception from gC, becomes VC 601.
      if (directory == null || directory.Equals("")) {
        dataDir = directory;
      } else {
        try {
          dir = new gC(directory);
          if (!dir.Z()) {
            throw new calvoTro.VC(601, "Cannot access data directory.");
          }
          dataDir = directory;
        } catch (System.Exception) {
          throw new calvoTro.VC(601, "Cannot access data directory.");
        }
      }
    }

    public string Y() {
      return dataDir;
    }

    public bool T() {
      return createSubdirectories;
    }

    public void Z(bool value) {
      createSubdirectories = value;
    }

    /// <summary>
    /// Returns the path of a named folder in the current partner's directory, with no c() check
    /// that it exists. Returns null for an empty partnerName, for "self", or when anything throws
    /// (null partnerName included). S, M, u, Xi, XX and Xb follow the same pattern.
    /// </summary>
    public string F() {
      try {
        if (!(this.partnerName.Equals("") || this.partnerName.Equals("self"))) {
          gC dir = new gC(dataDir + gC.r() + O(this.partnerName) + gC.r() + "Deleted");

          return dir.u();
        }
      } catch (System.Exception) {}
      return null;
    }

    /// <summary>
    /// Incoming folder of the current partner.
    /// </summary>
    public string S() {
      try {
        if (!(this.partnerName.Equals("") || this.partnerName.Equals("self"))) {
          gC dir = new gC(dataDir + gC.r() + O(this.partnerName) + gC.r() + "Incoming");

          return dir.u();
        }
      } catch (System.Exception) {}
      return null;
    }

    /// <summary>
    /// Logs folder of the current partner.
    /// </summary>
    public string M() {
      try {
        if (!(this.partnerName.Equals("") || this.partnerName.Equals("self"))) {
          gC dir = new gC(dataDir + gC.r() + O(this.partnerName) + gC.r() + "Logs");

          return dir.u();
        }
      } catch (System.Exception) {}
      return null;
    }

    /// <summary>
    /// Outgoing folder of the current partner.
    /// </summary>
    public string u() {
      try {
        if (!(this.partnerName.Equals("") || this.partnerName.Equals("self"))) {
          gC dir = new gC(dataDir + gC.r() + O(this.partnerName) + gC.r() + "Outgoing");

          return dir.u();
        }
      } catch (System.Exception) {}
      return null;
    }

    /// <summary>
    /// Pending folder of the current partner.
    /// </summary>
    public string Xi() {
      try {
        if (!(this.partnerName.Equals("") || this.partnerName.Equals("self"))) {
          gC dir = new gC(dataDir + gC.r() + O(this.partnerName) + gC.r() + "Pending");

          return dir.u();
        }
      } catch (System.Exception) {}
      return null;
    }

    /// <summary>
    /// PendingInfo folder of the current partner.
    /// </summary>
    public string XX() {
      try {
        if (!(this.partnerName.Equals("") || this.partnerName.Equals("self"))) {
          gC dir = new gC(dataDir + gC.r() + O(this.partnerName) + gC.r() + "PendingInfo");

          return dir.u();
        }
      } catch (System.Exception) {}
      return null;
    }

    /// <summary>
    /// Sent folder of the current partner.
    /// </summary>
    public string Xb() {
      try {
        if (!(this.partnerName.Equals("") || this.partnerName.Equals("self"))) {
          gC dir = new gC(dataDir + gC.r() + O(this.partnerName) + gC.r() + "Sent");

          return dir.u();
        }
      } catch (System.Exception) {}
      return null;
    }

    public string Xc() {
      return (string) calvoTro.St.f(properties, "Email");
    }

    public void yi(string value) {
      calvoTro.St.p(properties, "Email", value);
    }

    public string XP() {
      return (string) calvoTro.St.f(properties, "AsyncMDNUrl");
    }

    public void yy(string value) {
      calvoTro.St.p(properties, "AsyncMDNUrl", value);
    }

    /// <summary>
    /// SSLCertPassword is written by ym together with the other SSL certificate fields.
    /// </summary>
    public string XD() {
      return (string) calvoTro.St.f(properties, "SSLCertPassword");
    }

    public string Xl() {
      return (string) calvoTro.St.f(properties, "Url");
    }

    public void yO(string value) {
      calvoTro.St.p(properties, "Url", value);
    }

    public string XO() {
      return (string) calvoTro.St.f(properties, "Organization");
    }

    public void yS(string value) {
      calvoTro.St.p(properties, "Organization", value);
    }

    /// <summary>
    /// Returns null when no EncryptionCert is stored. A stored type is parsed; with no type,
    /// CreateCertificate infers one from the password and file.
    /// </summary>
    public Nu Xn() {
      string storeType = (string) calvoTro.St.f(properties, "EncryptionCertStoreType");
      string subject = (string) calvoTro.St.f(properties, "EncryptionCertSubject");
      string store = (string) calvoTro.St.f(properties, "EncryptionCert");

      if (store == null) {
        return null;
      }

      string password = (string) calvoTro.St.f(properties, "EncryptionCertPassword");
      return CreateCertificate(storeType, store, password, subject);
    }

    /// <summary>
    /// Stores the type as decimal text so the getter can parse it back. The store bytes are turned
    /// into text with Vm.Ue. A null password or subject is stored as null, and BuildAggregate skips
    /// nulls when saving.
    /// </summary>
    public void yl(Nu cert) {
      calvoTro.St.p(properties, "EncryptionCertStoreType", "" + cert.T());
      calvoTro.St.p(properties, "EncryptionCert", Vm.Ue(cert.k()));
      calvoTro.St.p(properties, "EncryptionCertPassword", cert.j());
      calvoTro.St.p(properties, "EncryptionCertSubject", cert.sn());
    }

    /// <summary>
    /// Same as Xn, using the SigningCert keys.
    /// </summary>
    public Nu XE() {
      string storeType = (string) calvoTro.St.f(properties, "SigningCertStoreType");
      string subject = (string) calvoTro.St.f(properties, "SigningCertSubject");
      string store = (string) calvoTro.St.f(properties, "SigningCert");

      if (store == null) {
        return null;
      }

      string password = (string) calvoTro.St.f(properties, "SigningCertPassword");

      return CreateCertificate(storeType, store, password, subject);
    }

    public void yX(Nu cert) {
      calvoTro.St.p(properties, "SigningCertStoreType", "" + cert.T());
      calvoTro.St.p(properties, "SigningCert", Vm.Ue(cert.k()));
      calvoTro.St.p(properties, "SigningCertPassword", cert.j());
      calvoTro.St.p(properties, "SigningCertSubject", cert.sn());
    }

    /// <summary>
    /// Same as Xn, using the SSLCert keys.
    /// </summary>
    public Nu XA() {
      string storeType = (string) calvoTro.St.f(properties, "SSLCertStoreType");
      string subject = (string) calvoTro.St.f(properties, "SSLCertSubject");
      string store = (string) calvoTro.St.f(properties, "SSLCert");

      if (store == null) {
        return null;
      }

      string password = (string) calvoTro.St.f(properties, "SSLCertPassword");
      
      return CreateCertificate(storeType, store, password, subject);
    }

    public void ym(Nu cert) {
      calvoTro.St.p(properties, "SSLCertStoreType", "" + cert.T());
      calvoTro.St.p(properties, "SSLCert", Vm.Ue(cert.k()));
      calvoTro.St.p(properties, "SSLCertPassword", cert.j());
      calvoTro.St.p(properties, "SSLCertSubject", cert.sn());
    }

    /// <summary>
    /// These flags read false when absent; SavePartner writes the false defaults explicitly.
    /// </summary>
    public bool XY() {
      return ParseBool((string) calvoTro.St.f(properties, "OptionSign"));
    }

    public void yd(bool value) {
      calvoTro.St.p(properties, "OptionSign", FormatBool(value));
    }

    public bool XR() {
      return ParseBool((string) calvoTro.St.f(properties, "OptionEncrypt"));
    }

    public void yE(bool value) {
      calvoTro.St.p(properties, "OptionEncrypt", FormatBool(value));
    }

    public bool Xq() {
      return ParseBool((string) calvoTro.St.f(properties, "OptionCompress"));
    }

    public void yR(bool value) {
      calvoTro.St.p(properties, "OptionCompress", FormatBool(value));
    }

    public bool XT() {
      return ParseBool((string) calvoTro.St.f(properties, "RequireSign"));
    }

    public void yn(bool value) {
      calvoTro.St.p(properties, "RequireSign", FormatBool(value));
    }

    public bool XF() {
      return ParseBool((string) calvoTro.St.f(properties, "RequestMDN"));
    }

    public void yK(bool value) {
      calvoTro.St.p(properties, "RequestMDN", FormatBool(value));
    }

    public bool XJ() {
      return ParseBool((string) calvoTro.St.f(properties, "RequireEncrypt"));
    }

    public void ya(bool value) {
      calvoTro.St.p(properties, "RequireEncrypt", FormatBool(value));
    }

    /// <summary>
    /// Unlike the other flags, a missing or empty RequestMDNSigned reads as true, matching the
    /// default SavePartner writes.
    /// </summary>
    public bool XS() {
      string value = (string) calvoTro.St.f(properties, "RequestMDNSigned");

      if (value == null || value.Equals("")) {
        return true;
      }
      return ParseBool((string) calvoTro.St.f(properties, "RequestMDNSigned"));
    }

    public void yp(bool value) {
      calvoTro.St.p(properties, "RequestMDNSigned", FormatBool(value));
    }

    /// <summary>
    /// Missing or empty RequestMDNSynchronous also reads as true.
    /// </summary>
    public bool Xg() {
      string value = (string) calvoTro.St.f(properties, "RequestMDNSynchronous");

      if (value == null || value.Equals("")) {
        return true;
      }
      return ParseBool((string) calvoTro.St.f(properties, "RequestMDNSynchronous"));
    }

    public void yc(bool value) {
      calvoTro.St.p(properties, "RequestMDNSynchronous", FormatBool(value));
    }

    /// <summary>
    /// Loads a profile and lets the owner redirect the partner directory.
    /// </summary>
    public void yF(string name) {
      LoadProfile(name, true);
    }

    /// <summary>
    /// partnerName is set before dataDir is checked, so a 602 failure still changes the current
    /// name.
    /// </summary>
    public void yT(string name) {
      partnerName = name;

      if (dataDir == null || dataDir.Length == 0) {
                throw new calvoTro.VC(602, "This operation requires data directory to be set.");
      }

      if (calvoTro.Vm.XR(name, "self")) {
        SaveSelf();
      } else {
        SavePartner(name);
      }
    }

    /// <summary>
    /// The current name is cleared first, so after a delete no profile is current, whatever the
    /// outcome.
    /// </summary>
    public void yh(string name) {
      partnerName = "";

      if (dataDir == null || dataDir.Length == 0) {
                throw new calvoTro.VC(602, "This operation requires data directory to be set.");
      }

      if (calvoTro.Vm.XR(name, "self")) {
        DeleteSelf();
      } else {
        DeletePartner(name);
      }
    }

    /// <summary>
    /// Exports a profile as XML with DataDir. The profile is loaded first (with the directory
    /// event), then the previous profile is reloaded in finally, even when loading throws.
    /// </summary>
    public string yW(string name) {
      string previous = this.partnerName;
      string result = "";
      calvoTro.Lt aggregate;

      if (dataDir == null || dataDir.Length == 0) {
                throw new calvoTro.VC(602, "This operation requires data directory to be set.");
      }

      try {
        LoadProfile(name, true);
        // The root is picked by an exact, case-sensitive comparison with "self", while LoadProfile
        // routes with XR.
        if (name.Equals("self")) {
          aggregate = BuildAggregate("MyInfo", true);
          result = aggregate.Cm();
        } else {
          aggregate = BuildAggregate("PartnerInfo", true);
          result = aggregate.Cm();
        }
      } finally {
        if (previous != null && !previous.Equals("")) {
          LoadProfile(previous, false);
        }
      }

      return result;
    }

    /// <summary>
    /// Imports XML text. The root picks self or partner and sets partnerName, but nothing is saved.
    /// VC errors are rewrapped as 607; other exceptions pass through unchanged.
    /// </summary>
    public void yJ(string aggregate) {
            try
            {
                LoadAggregate(aggregate, null, false);
                return;
            }
            catch (calvoTro.VC ex)
            {
                throw new calvoTro.VC(607, "Invalid aggregate: " + calvoTro.VC.Q(ex));
            }
    }

    /// <summary>
    /// Scans every directory under dataDir, loads its profile, and raises FirePartner with
    /// Organization and Url when the decoded directory name matches Organization under XR.
    /// Per-entry failures are skipped. A dataDir that is not a directory raises VC 601, and the
    /// previous profile is still reloaded in finally.
    /// </summary>
    public void XM() {
      string previous = this.partnerName;
      gC dir;
      string[] entries;

      if (dataDir == null || dataDir.Length == 0) {
                throw new calvoTro.VC(602, "This operation requires data directory to be set.");
      }

      dir = new gC(dataDir);

      try {
        if (dir.Z()) {
          entries = dir.tK();

          if (entries != null) {
            for (int i = 0; i < entries.Length; i++) {
              try {
                gC entry = new gC(dir.u(), entries[i]);
                if (entry.Z()) {
                  LoadProfile(DecodeName(entries[i]), false);
                  string organization = this.XO();
                  if (this.owner != null && Vm.XR(organization, DecodeName(entries[i]))) {
                    this.owner.FirePartner(this.XO(), Xl());
                  }
                }
              } catch (System.Exception) { }
            }
          }
        } else {
                    throw new calvoTro.VC(601, "Cannot access data directory.");
        }
      } finally {
        if (previous != null && !previous.Equals("")) {
          LoadProfile(previous, false);
        }
      }
    }

    /// <summary>
    /// Raw access by element name, for properties with no typed accessor.
    /// </summary>
    public string yB(string name) {
      return (string) calvoTro.St.f(properties, name);
    }

    public void a(string name, string value) {
      calvoTro.St.p(properties, name, value);
    }

    /// <summary>
    /// Raises FireProperty once per stored property; without an owner nothing happens.
    /// </summary>
    public void XK() {
      if (this.owner != null) {
        System.Collections.IEnumerator keys = calvoTro.St.Q(properties);
        string name;
        string value;

        while (keys.MoveNext()) {
          name = (string) keys.Current;
          value = (string) calvoTro.St.f(properties, name);
          this.owner.FireProperty(name, value);
        }
      }
    }

    /// <summary>
    /// Resets to the constructed state. properties is cleared in place here, while LoadProfile
    /// replaces it with a new table.
    /// </summary>
    public void Xh() {
      parser.UW();
      parser.tg(true);

      this.dataDir = "";
      this.partnerName = "";
      this.createSubdirectories = true;
      properties.Clear();
    }

    /// <summary>
    /// These members have empty bodies. LoadAggregate reads everything it needs through parser
    /// queries (tP, BS, Bi, H), so nothing is collected here.
    /// </summary>
    public void EU(string text) {}
    public void EC(string text) {}

    public void C(string name, string prefix, string uri, bool flag) {}

    public void Eh(string text) {}

    /// <summary>
    /// Errors reach the owner only when one is set; otherwise they are dropped.
    /// </summary>
    public override void FireError(int code, string description) {
      if (owner != null) {
        this.owner.FireError(code, description);
      }
    }

    public void J(string name, string[] values) {}

    public void ER(string text) {}
    public void Eg(string text) {}

    public void ED(string text) {}

    public void n(string name, string value) {}
    public void h(string name, string prefix, string uri, bool flag) {}
    public void i(string name, string value) {}
  }
}
