/*
 * Walks a WebDAV multistatus document as a state machine. Depending on session.IsListing, it
 * either reports each resource's properties or builds one directory entry per propstat. y moves
 * state forward (0 outside, 1 in multistatus, 2 in response, 3 in propstat, 4 in prop) and counts
 * ignored elements in skipDepth. U and its async twin O, which have identical bodies, unwind the
 * same states. Hf and xW route text into whatever buffer currentText points to, while HU and HO
 * copy raw characters into responseXml and propertyXml whenever those are open.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient{
  internal sealed class MultiStatusParser : NativeEngine {
    DavSession session;
    internal MultiStatusParser(DavSession form, object provider) : base(null, provider){
      session = form;
      this.WH(false);
      this.WW(true);
    }

    /// <summary>
    /// Returns at once on null or empty input. Each character is copied into the open capture
    /// buffers and then forwarded to base.HU as a one-character string, awaited before the next
    /// one. If base processing runs y, U or O, the capture buffers therefore open and close between
    /// characters rather than partway through a chunk.
    /// </summary>
    public override async System.Threading.Tasks.Task HU(string txt) {
      if (txt == null || txt.Length == 0) return;

      for (int i = 0; i < txt.Length; i++) {
        char c = txt[i];
        if (propertyXml != null) propertyXml.sG(c);
        if (responseXml != null) responseXml.L((int) c);
        await base.HU(ByteSlicer.g(txt, i, i + 1));
      }
    }

    /// <summary>
    /// Synchronous twin of HU with the same per-character copy and forward; keep the two in step
    /// when changing either.
    /// </summary>
    public override void HO(string txt) {
      if (txt == null || txt.Length == 0) return;

      for (int i = 0; i < txt.Length; i++) {
        char c = txt[i];
        if (propertyXml != null) propertyXml.sG(c);
        if (responseXml != null) responseXml.L((int) c);
        base.HO(ByteSlicer.g(txt, i, i + 1));
      }
    }

    public override void Hb() {
      base.Hb();
      // Returning to state 0 means the next element must again be DAV:multistatus before anything
      // is collected.
      state = 0;
    }

    /// <summary>
    /// Joins two attribute sources for a start tag: the pending attrNames/attrValues pairs recorded
    /// by xv, and the entries of base.c written as prefix:name="value", with the prefix and colon
    /// left out when the prefix is empty. Exceptions on a pair are swallowed; those on a base.c
    /// entry are passed to v.
    /// </summary>
    private string BuildAttributes() {
      CipherSuiteWriter attrs = new CipherSuiteWriter();
      for (int i = 0; i < attrNames.Count; i++) {
        try {
          attrs.sG("").sG((string) attrNames[i]).sG("=\"").sG((string) attrValues[i]).sG("\"");
        }
        catch (Exception e) {
        }
      }
      for (int i = 0; i < base.c.Count; i++) {
        XmlAttribute2 attr = (XmlAttribute2) base.c[i];
        try {
          attrs.sG(" ").sG(string.IsNullOrEmpty(attr.GetPrefix()) ? "" : attr.GetPrefix() + ":").sG(attr.GetName()).sG("=\"").sG(attr.GetRawValue()).sG("\"");
        }
        catch (EngineException e) {
          v(e);
        }
      }
      // The clone is kept so the property end handler can later write these attributes out as the
      // property's xmlns text.
      nsAttributes = (ObjectList) base.c.Clone();
      return attrs.q();
    }
    public override void y(string scheme, string localName, string rawName, bool empty) {
      // Clearing currentText on every element start means text is captured only for elements whose
      // branch below sets it again.
      currentText = null;

      // Outside state 4, an element nested in an ignored one is only counted, and the same guard
      // in U and O uncounts its end. In state 4, skipDepth instead measures depth inside prop, so
      // the guard lets those elements through.
      if (skipDepth > 0 && state != 4) {
        skipDepth++;
        return;
      }

      // The scheme is joined directly to the local name, so "DAV:" and "href" give "DAV:href".
      string qName = scheme + localName;

      switch (state) {
      case 0:
        if (qName.Equals("DAV:multistatus")) {
          state = 1;
        }
        else {
          // An unexpected top-level element is ignored along with its whole subtree.
          skipDepth++;
        }
        break;
      case 1:
        if (qName.Equals("DAV:response")) {
          state = 2;
          // Each response starts with an empty property list, so properties never carry over
          // between resources.
          session.ClearProperties();
          responseXml = new ByteBuffer();

          hrefText = new CipherSuiteWriter();
          responseXml.u("<").u(rawName).u(BuildAttributes()).u(">");
        }
        else {
          skipDepth++;
        }
        break;
      case 2:
        if (qName.Equals("DAV:href")) {
          // href here, and status or responsedescription in state 3, still fall through to
          // skipDepth++. Their ends are therefore absorbed by the skip guard and the state is
          // unchanged. Only propstat and prop break before the increment, because their ends must
          // change state.
          currentText = hrefText;
        }
        else if (qName.Equals("DAV:propstat")) {
          state = 3;
          // Recording the current count marks where this propstat's properties begin, so the
          // status handler labels only those.
          firstProperty = session.GetPropertyCount();
          statusText = new CipherSuiteWriter();
          break;
        }
        skipDepth++;
        break;
      case 3:
        if (qName.Equals("DAV:status")){
          currentText = statusText;
        }
        else if (qName.Equals("DAV:prop")) {
          state = 4;
          break;
        }
        else if (qName.Equals("DAV:responsedescription")) {
          currentText = descriptionText;
        }
        skipDepth++;
        break;
      case 4:
        // skipDepth 0 means the element is a direct child of prop, that is, a property; deeper
        // elements only raise skipDepth.
        if (skipDepth == 0) {
          // The five standard DAV names and any name for which PropertyNames.r is non-negative get
          // a fresh buffer. Other properties are counted, but their text is not kept.
          if (session.IsListing) {
            if (qName.Equals("DAV:displayname")){
              currentText = new CipherSuiteWriter();
            }
            else if (qName.Equals("DAV:getcontentlanguage")){
              currentText = new CipherSuiteWriter();
            }
            else if (qName.Equals("DAV:getcontentlength")){
              currentText = new CipherSuiteWriter();
            }
            else if (qName.Equals("DAV:getcontenttype")){
              currentText = new CipherSuiteWriter();
            }
            else if (qName.Equals("DAV:getlastmodified")){
              currentText = new CipherSuiteWriter();
            }
            else if (session.PropertyNames.r(localName) >= 0) {
              currentText = new CipherSuiteWriter();

            }
          }
          else {
            // Every property opens a raw-XML buffer with its own start tag, closed with "/>" when
            // empty is set.
            propertyXml = new CipherSuiteWriter();
            propertyXml.sG("<").sG(rawName).sG(BuildAttributes()).sG(empty? "/>" : ">");
          }
        }
        skipDepth++;
        break;
      }
    }

    public override void U(string scheme, string localName, string rawName, bool empty) {
      if (skipDepth > 0 && state != 4) {
        skipDepth--;
        return;
      }

      switch (state) {
      case 1:
        // Ending multistatus returns to state 0, so a following multistatus element would be read
        // again.
        state = 0;
        break;
      case 2:
        state = 1;
        // Only the non-listing path reports per response; listing mode reports per propstat in
        // case 3.
        if (!session.IsListing) {
          session.OnResourceProperties(hrefText.q(), responseXml.r());
        }
        hrefText = null;
        responseXml = null;
        break;
      case 3:
        state = 2;
        if (session.IsListing) {
          // One OnDirList call per propstat, carrying the response href, the five standard texts
          // and the collection flag.
          session.OnDirList(hrefText.q(), 
                displayName.q(),
                contentLanguage.q(),
                contentLength.q(),
                contentType.q(),
                lastModified.q(),
                isCollection);
        }
        else {
          try {
            // Both helpers read the same status text. If ParseStatusCode throws it returns "200",
            // which also suppresses the description suffix below.
            string status = ParseStatusCode(statusText.q());
            string responseDescription = ParseStatusText(statusText.q());

            if (!status.Equals("200") && descriptionText.S() > 0) {
              responseDescription = responseDescription + ": " + descriptionText.q();
            }

            // Every property added since the propstat opened is passed responseDescription. With 3
            // properties before and 2 added, indices 3 and 4 are visited. A firstProperty of -1
            // skips the loop.
            if (firstProperty > -1 && statusText.S() > 0) {
              for (int i = firstProperty; i < session.GetPropertyCount(); i++) {
                session.GetProperty(i).A(responseDescription);
              }
            }
          }
          catch (EngineException e) {
          }
        }
        // Fresh buffers and a cleared collection flag keep one propstat's values from leaking into
        // the next within the same response.
        displayName = new CipherSuiteWriter();
        contentLanguage = new CipherSuiteWriter();
        contentLength = new CipherSuiteWriter();
        contentType = new CipherSuiteWriter();
        lastModified = new CipherSuiteWriter();
        isCollection = false;

        // In listing mode, properties gathered for this propstat are dropped when
        // PropertyNames.P() is positive.
        if (session.PropertyNames.P() > 0 && session.IsListing) session.ClearProperties();

        firstProperty = -1;
        statusText = new CipherSuiteWriter();
        break;
      case 4:
        if (skipDepth == 0) {
          // skipDepth 0 at an end in state 4 is the end of prop itself, returning to propstat.
          state = 3;
        }
        else {
          skipDepth--;

          // Reaching 0 after the decrement means a direct property element is ending, so its
          // gathered text is stored now.
          if (skipDepth == 0) {
            string qnm = scheme + localName;

            try {
              if (session.IsListing) {
                if (qnm.Equals("DAV:displayname")){
                  displayName = currentText;
                }
                else if (qnm.Equals("DAV:getcontentlanguage")){
                  contentLanguage = currentText;
                }
                else if (qnm.Equals("DAV:getcontentlength")){
                  contentLength = currentText;
                }
                else if (qnm.Equals("DAV:getcontenttype")){
                  contentType = currentText;
                }
                else if (qnm.Equals("DAV:getlastmodified")){
                  lastModified = currentText;
                }
                else if (session.PropertyNames.r(localName) >= 0) {
                  // Each requested extra property grows the session list by one and takes the
                  // local name, the namespace scheme and the text, or "" when no buffer was
                  // opened.
                  int ind = session.GetPropertyCount();
                  session.ResizeProperties(ind + 1);
                  DavProperty2 p = session.GetProperty(ind);
                  p.F(localName);
                  p.T(scheme);
                  p.r(currentText == null ? "" : currentText.q());
                }
              }
              else {
                int ind = session.GetPropertyCount();
                session.ResizeProperties(ind + 1);
                DavProperty2 p = session.GetProperty(ind);
                string xmlns = "";

                // The attributes snapshotted by BuildAttributes are joined with single spaces into
                // one xmlns string, then cleared so the next property starts from its own
                // snapshot.
                for (int i = 0; i < nsAttributes.Count; i++) {
                  if (i > 0) {
                    xmlns = xmlns + " ";
                  }

                  XmlAttribute2 attr = (XmlAttribute2) nsAttributes[i];
                  xmlns = xmlns + attr.GetPrefix() + ":" + attr.GetName() + "=\"" + attr.GetRawValue() + "\"";
                }

                nsAttributes.Clear();

                // For "D:getetag" the prefix is "D". A name without a colon yields "", which
                // LookupNamespace matches against an empty header prefix.
                string prefix = rawName.IndexOf(":", StringComparison.Ordinal) >= 0 ? ByteSlicer.g(rawName, 0, rawName.IndexOf(":", StringComparison.Ordinal)) : "";
                p.i(xmlns);
                p.F(localName);
                p.T(LookupNamespace(prefix));

                string value_Renamed = propertyXml.q();
                // For "<a:x>v</a:x>", startindex is 5 and endindex is 6, so the value is the span
                // between them. For "<a:x/>", startindex is 6 and endindex is 0, and no value is
                // set.
                int startindex = value_Renamed.IndexOf(">", StringComparison.Ordinal) + 1;
                int endindex = value_Renamed.LastIndexOf("<", StringComparison.Ordinal);

                if (startindex > 0 && endindex > startindex) {
                  p.r(ByteSlicer.g(value_Renamed, startindex, endindex));
                }
                propertyXml = null;
              }
            }
            catch (EngineException e) {
            }
          }
          // is this a collection?
          else if (skipDepth == 1 && session.IsListing) {
            string qnm = scheme + localName;
            // Reached when a grandchild of prop ends. Opening resourcetype and then collection
            // takes skipDepth 0→1→2, and the collection end brings it back to 1.
            if (qnm.Equals("DAV:collection")) isCollection = true;
          }
        }
        break;
      }
    }
    /// <summary>
    /// Async counterpart of U with the same body; a change to either must be mirrored.
    /// </summary>
    public override async Task O(string scheme, string localName, string rawName, bool empty) {
      if (skipDepth > 0 && state != 4) {
        skipDepth--;
        return;
      }

      switch (state) {
      case 1:
        state = 0;
        break;
      case 2:
        state = 1;
        if (!session.IsListing) {
          session.OnResourceProperties(hrefText.q(), responseXml.r());
        }
        hrefText = null;
        responseXml = null;
        break;
      case 3:
        state = 2;
        if (session.IsListing) {
          session.OnDirList(hrefText.q(), 
                displayName.q(),
                contentLanguage.q(),
                contentLength.q(),
                contentType.q(),
                lastModified.q(),
                isCollection);
        }
        else {
          try {
            string status = ParseStatusCode(statusText.q());
            string responseDescription = ParseStatusText(statusText.q());

            if (!status.Equals("200") && descriptionText.S() > 0) {
              responseDescription = responseDescription + ": " + descriptionText.q();
            }

            if (firstProperty > -1 && statusText.S() > 0) {
              for (int i = firstProperty; i < session.GetPropertyCount(); i++) {
                session.GetProperty(i).A(responseDescription);
              }
            }
          }
          catch (EngineException e) {
          }
        }
        displayName = new CipherSuiteWriter();
        contentLanguage = new CipherSuiteWriter();
        contentLength = new CipherSuiteWriter();
        contentType = new CipherSuiteWriter();
        lastModified = new CipherSuiteWriter();
        isCollection = false;

        if (session.PropertyNames.P() > 0 && session.IsListing) session.ClearProperties();

        firstProperty = -1;
        statusText = new CipherSuiteWriter();
        break;
      case 4:
        if (skipDepth == 0) {
          state = 3;
        }
        else {
          skipDepth--;

          if (skipDepth == 0) {
            string qnm = scheme + localName;

            try {
              if (session.IsListing) {
                if (qnm.Equals("DAV:displayname")){
                  displayName = currentText;
                }
                else if (qnm.Equals("DAV:getcontentlanguage")){
                  contentLanguage = currentText;
                }
                else if (qnm.Equals("DAV:getcontentlength")){
                  contentLength = currentText;
                }
                else if (qnm.Equals("DAV:getcontenttype")){
                  contentType = currentText;
                }
                else if (qnm.Equals("DAV:getlastmodified")){
                  lastModified = currentText;
                }
                else if (session.PropertyNames.r(localName) >= 0) {
                  int ind = session.GetPropertyCount();
                  session.ResizeProperties(ind + 1);
                  DavProperty2 p = session.GetProperty(ind);
                  p.F(localName);
                  p.T(scheme);
                  p.r(currentText == null ? "" : currentText.q());
                }
              }
              else {
                int ind = session.GetPropertyCount();
                session.ResizeProperties(ind + 1);
                DavProperty2 p = session.GetProperty(ind);
                string xmlns = "";

                for (int i = 0; i < nsAttributes.Count; i++) {
                  if (i > 0) {
                    xmlns = xmlns + " ";
                  }

                  XmlAttribute2 attr = (XmlAttribute2) nsAttributes[i];
                  xmlns = xmlns + attr.GetPrefix() + ":" + attr.GetName() + "=\"" + attr.GetRawValue() + "\"";
                }

                nsAttributes.Clear();

                string prefix = rawName.IndexOf(":", StringComparison.Ordinal) >= 0 ? ByteSlicer.g(rawName, 0, rawName.IndexOf(":", StringComparison.Ordinal)) : "";
                p.i(xmlns);
                p.F(localName);
                p.T(LookupNamespace(prefix));

                string value_Renamed = propertyXml.q();
                int startindex = value_Renamed.IndexOf(">", StringComparison.Ordinal) + 1;
                int endindex = value_Renamed.LastIndexOf("<", StringComparison.Ordinal);

                if (startindex > 0 && endindex > startindex) {
                  p.r(ByteSlicer.g(value_Renamed, startindex, endindex));
                }
                propertyXml = null;
              }
            }
            catch (EngineException e) {
            }
          }
          // is this a collection?
          else if (skipDepth == 1 && session.IsListing) {
            string qnm = scheme + localName;
            if (qnm.Equals("DAV:collection")) isCollection = true;
          }
        }
        break;
      }
    }

    public override void xk(string entity, CipherSuiteWriter txt) {
      // Five named entities map to their characters, and "#" followed by digits becomes the
      // character with that decimal code.
      txt.q(0);

      if (entity.Equals("lt")) {
        txt.sG("<");
      }
      else if (entity.Equals("gt")) {
        txt.sG(">");
      }
      else if (entity.Equals("amp")) {
        txt.sG("&");
      }
      else if (entity.Equals("apos")) {
        txt.sG("'");
      }
      else if (entity.Equals("quot")) {
        txt.sG("\"");
      }
      else if (entity.StartsWith("#", StringComparison.Ordinal)) {
        try {
          // int.Parse reads decimal only, so a hex reference such as "#x41" throws. The exception
          // is swallowed and the final check handles it.
          char entity_char = (char) int.Parse(ByteSlicer.cO(entity, 1));
          txt.sG(entity_char);
        }
        catch (Exception e) {
        }
      }
      // Unknown names and rejected numeric references reach this check without a branch having
      // written to txt, and the reference is written back as &name;.
      if (txt.S() == 0) {
        txt.sG("&" + entity + ";");
      }
    }

    /// <summary>
    /// Returns g() of the first header whose S() equals the prefix, in list order, or "" when none
    /// matches.
    /// </summary>
    private string LookupNamespace(string prefix) {
      for (int i=0; i< session.GetHeaders().Count; i++) {
        XmlNamespace xs = (XmlNamespace) session.GetHeaders()[i];

        if (xs.S().Equals(prefix)) {
          return xs.g();
        }
      }
      return "";
    }

    /// <summary>
    /// Skips the first Tokenizer value and returns the second; any exception yields "200".
    /// </summary>
    protected internal string ParseStatusCode(string status){
      Tokenizer curSt = new Tokenizer(status);

      try{
        curSt.g();
        return curSt.g();
      }
      catch (Exception ex){
        return "200";
      }
    }
    
    protected internal string ParseStatusText(string status){
      Tokenizer curSt = new Tokenizer(status);

      try{
        curSt.g();
        string stCode = curSt.g();

        // If the code value is "404" in "HTTP/1.1 404 Not Found", i = 9 + 3 + 1 = 13, the first
        // index past the space after the code.
        int i = status.IndexOf(stCode, StringComparison.Ordinal) + stCode.Length + 1;

        // A status that ends at the code, leaving i at or past the length, yields "OK".
        if (i < status.Length) return ByteSlicer.cO(status, i);
        else return "OK";
      }
      catch (Exception ex){
        return "OK";
      }
    }

    public override void xv(string localName, string value_Renamed) {
      // A header is added only when no existing entry's g() equals the value, so a second prefix
      // bound to the same value adds no header.
      ObjectList xs = session.GetHeaders();
      bool found = false;

      for (int i = 0; i < xs.Count; i++) {
        if (((XmlNamespace) xs[i]).g().Equals(value_Renamed)) {
          found = true;
        }
      }

      if (! found) {
        session.GetHeaders().Add(new XmlNamespace(value_Renamed, localName));
      }

      // Add/Change attribute
      int index = attrNames.IndexOf(localName);
      // attrNames and attrValues are parallel lists; a name already present keeps its index and
      // passes the new value to attrValues.K at that index.
      if (index < 0) {
        attrNames.Add(localName);
        attrValues.Add(value_Renamed);
      }
      else {
        attrValues.K(value_Renamed, index);
      }
    }

    public override void Hl(string localName) {
      // Remove attribute
      int index = attrNames.IndexOf(localName);
      if (index > -1) {
        // Both lists lose the same index so names and values stay aligned.
        attrNames.RemoveAt(index);
        attrValues.RemoveAt(index);
      }
    }

    public override void Hf(string data) {
      // Text outside the elements that set currentText is dropped.
      if (currentText != null) {
        currentText.sG(data);
      }
    }

    public override void xW(string sectionType, string sectionData) {
      if (currentText != null) {
        // Only CDATA sections count as text; other section types are ignored even when a buffer is
        // open.
        if (sectionType.Equals("CDATA")) {
          currentText.sG(sectionData);
        }
      }
    }
    /// <summary>
    /// hrefText lasts one response; statusText and the five listing buffers are renewed at each
    /// propstat end.
    /// </summary>
    private CipherSuiteWriter hrefText = new CipherSuiteWriter(); 
		private CipherSuiteWriter statusText = new CipherSuiteWriter();
		private CipherSuiteWriter descriptionText = new CipherSuiteWriter();
			private CipherSuiteWriter displayName = new CipherSuiteWriter();
    private CipherSuiteWriter contentLanguage = new CipherSuiteWriter();
     private CipherSuiteWriter contentLength = new CipherSuiteWriter();
    private CipherSuiteWriter contentType = new CipherSuiteWriter();
    private CipherSuiteWriter lastModified = new CipherSuiteWriter();

		/// <summary>
		/// Points at whichever buffer receives the current element's text; it is null between such
		/// elements.
		/// </summary>
		private CipherSuiteWriter currentText;

		/// <summary>
		/// Open only while a property is being captured outside listing mode.
		/// </summary>
		private CipherSuiteWriter propertyXml; 
		private bool isCollection = false;
		private ByteBuffer responseXml;
    /// <summary>
    /// Counts ignored nesting outside prop and depth below prop inside it.
    /// </summary>
    private int skipDepth;
    private int state = 0;

    /// <summary>
    /// -1 means no propstat is open.
    /// </summary>
    private int firstProperty = -1;
    private ObjectList attrNames = new ObjectList();
    private ObjectList attrValues = new ObjectList();
    private ObjectList nsAttributes = new ObjectList();
  }}
