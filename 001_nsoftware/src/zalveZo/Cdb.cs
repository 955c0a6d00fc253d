/*
 * Implements a WebDAV client on top of the HTTP base class uX. Each request method calls nR to
 * reset per-request state while keeping a few saved settings, then builds headers from Z and
 * AppendDepth and sets the method, resource and body. It awaits base.qP and undoes its per-request
 * settings in a finally block. Request XML bodies are built from the namespace list jve and the
 * property list properties, with SU supplying the DAV: prefix. While n runs, response bytes reach
 * dirListParser through the transfer callback A, and each resource it reports comes back through x
 * into resources. The other callbacks forward to the owner's events only when the owner is a CAJ.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace zalveZo {

#pragma warning disable CS0672   

  internal class Cdb : uX {

    /// <summary>
    /// Depth values 1 to 3 become the Depth header values 0, 1 and infinity; the default 0 sends no
    /// Depth header at all.
    /// </summary>
    private const int DepthZero = 1;
    private const int DepthOne = 2;
    private const int DepthInfinity = 3;

    /// <summary>
    /// Set through the kr override and returned by Sm; Z starts every header block with this text.
    /// </summary>
    private string otherHeaders = "";
    /// <summary>
    /// When not empty, it is sent as the body of COPY and MOVE requests.
    /// </summary>
    private string copyMoveBody = "";
    private string lockToken = "";
    private string lockScope = "";
    /// <summary>
    /// K clears this to "", and a successful Qm overwrites it with the server's locktype.
    /// </summary>
    private string lockType = "write";
    private string lockOwner = "";
    /// <summary>
    /// Kept in header form ("", "Infinite" or "Second-n"), written by F and by Qm's response
    /// parsing, and read by g.
    /// </summary>
    private string lockTimeout = "";
    /// <summary>
    /// True only while QL's PROPFIND is in progress.
    /// </summary>
    public bool v = false;
    private int depth = 0;
    /// <summary>
    /// Set to 1 only while n awaits its request; A feeds response text to dirListParser only when
    /// this is 1.
    /// </summary>
    private int parseResponse = 0;
    private CdY dirListParser = null;
    protected internal Cpm jve = new Cpm();
    private CbK responseXml = null;
    private Cpm properties = new Cpm();
    private Cpm resources = new Cpm();
    public CpA jvh = new CpA();
    /// <summary>
    /// A value of -1 stores every listed resource, 0 stores none, and a positive value caps the
    /// count; see x.
    /// </summary>
    private int maxResources = -1;
    private string dirListContentLength = "";
    private bool overwrite = false;
    /// <summary>
    /// Passed to the base as a request setting by QC, QO and W, and cleared after qL and qx run.
    /// </summary>
    protected internal string M = "";
    /// <summary>
    /// Serves as the request body for QN and QO, and receives the response body in QC.
    /// </summary>
    protected internal byte[] jvl = zalveZo.JJ.biy;
    /// <summary>
    /// savedValueA and savedValueB are put back into the base by nR, so they survive the
    /// per-request reset.
    /// </summary>
    private string savedValueA = "";
    private string savedValueB = "";
    private CAJ events = null;

    /// <summary>
    /// Events are raised only when the owner is a CAJ. Any CpJ thrown by the initial reset is
    /// ignored, and pv(0L) writes the value that the TransferredDataLimit setting reads back
    /// through Jd.
    /// </summary>
    public Cdb(object owner, object context) : base(owner, context) {
      if (owner is CAJ) events = (CAJ)owner;
      try {
        COd.u(km());
      } catch (CpJ) {
      }
      this.pv(0L);
      dirListParser = new CdY(this, context);
      responseXml = new CbK(owner, context);
    }

    public override void h(bool force) {
      // The parser is disposed before the base cleanup runs.
      if(dirListParser != null) dirListParser.Dispose();
      base.h(force);
    }

    /// <summary>
    /// Extra headers are kept locally and merged by Z; Q is the way to reach the base setter
    /// directly.
    /// </summary>
    public override void kr(string data) {
      otherHeaders = CpX.n(data);
    }

    protected internal void Q(string data) {
      base.kr(data);  
    }

    public override string Sm() { return otherHeaders; }
    /**
     * <summary>Sets the depth used for requests.</summary>
     * <param name="header">Depth value.</param>
     */
    public void p(int header) { 
      depth = header; 
    }
    /**
     * <summary>Returns the depth used for requests.</summary>
     * <returns>Depth value.</returns>
     */
    public int p() { return depth; }

    /// <summary>
    /// A depth of 0 or any value outside 1 to 3 appends nothing.
    /// </summary>
    private void AppendDepth(COY b) {

      switch (depth) {
        case DepthZero:
          b.Uj("Depth: 0\r\n");
          break;
        
        case DepthOne:
          b.Uj("Depth: 1\r\n");
          break;
        
        case DepthInfinity:
          b.Uj("Depth: infinity\r\n");
          break;
        
      }
    }

    public override string qP() { return savedValueA; }
    
    public override void qC(string data) {
      savedValueA = CpX.D(data);
    }

    public override string qC() { return savedValueB; }
    
    public override void qY(string data) {
      savedValueB = CpX.D(data);
    }

    public override string qW() { return M; }
    /// <summary>
    /// The write is done under the bjo lock.
    /// </summary>
    public override void Sr(string data) {
      lock (bjo) {
        M = CpX.D(data); 
      }
    }

    /**
     * <summary>Returns the resource data.</summary>
     * <returns>The resource data, as a byte array.</returns>
     */
    public byte[] n() { return jvl; }
    /**
     * <summary>Sets the resource data.</summary>
     * <param name="data">The resource data, as a byte array.</param>
     */
    public void R(byte[] data) { jvl = data; }

    public override async Task qL(COS sender) {
      await base.qL(sender);
      if (sender != null)
        M = "";
    }

    public override async Task qx(COS sender) {
      await base.qx(sender);
      if (gey != null)
        M = "";
    }

    /**
     * <summary>Sets the lock token.</summary>
     * <param name="data">The lock token.</param>
     */
    public void D(string data) { lockToken = (data != null ? data : ""); }
    
    public string R() { return lockToken; } 
    /**
     * <summary>Set the scope of the lock when using Lock().</summary>
     * <returns>The scope of the lock when using Lock().</returns>
     */
    public void K(string data) { this.lockScope = (data != null ? data : ""); }
    
    public string l() { return this.lockScope; }
    /**
     * <summary>Set the type of resources that are to be locked when using Lock().</summary>
     * <returns>The type of resources that are to be locked when using Lock().</returns>
     */
    public void B(string data) { lockType = (data != null ? data : ""); }
    
    public string J() { return lockType; }
    /**
     * <summary>Gets/sets the URL of the person or entity who has asserted the write lock.</summary>
     * <returns>The URL of the person or entity who has asserted the write lock.</returns>
     */
    public void T(string data) { lockOwner = (data != null ? data : ""); }
    
    public string X() { return lockOwner; }
    /**
     * <summary>Sets the length of time to hold the lock with the Lock() method.</summary>
     * <param name="timeout">Timeout value to send the server.</param>
     */
    public void F(int data) { lockTimeout = (data == 0 ? "" : (data == -1 ? "Infinite" : "Second-" + data)); }
    
    /// <summary>
    /// Reverses F, ignoring case: "Second-30" gives 30, "Infinite" gives -1, and anything else
    /// gives 0. The text after the seven-character prefix is taken by CpX.sp, parsed as a long and
    /// cast to int.
    /// </summary>
    public int g() {
      if(lockTimeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("second-", StringComparison.Ordinal)) {
        return (int)long.Parse(CpX.sp(lockTimeout, "second-".Length));
      }else if(lockTimeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("infinite")) {
        return -1;
      }
      return 0;
    }
    /**
     * <summary>Gets/sets the list of namespace/prefix pairs for submitting PROPFIND or PROPPATCH calls.</summary>
     * <returns>The list of namespace/prefix pairs for submitting PROPFIND or PROPPATCH calls.</returns>
     */
    public Cpm s() { return jve; }

    /// <summary>
    /// Adds a DAV: entry with prefix "xmlns" only when no entry already has the URI "DAV:", so
    /// every XML body declares that namespace.
    /// </summary>
    protected internal virtual void Sx() {
      for(int i = 0; i < jve.Count; i++) {
        CbJ ns = (CbJ)jve[i];
        if("DAV:".Equals(ns.o())) return;
      }
      jve.Add(new CbJ("DAV:", "xmlns"));
    }

    /// <summary>
    /// Returns one space-separated attribute for each namespace entry, to follow the root element
    /// name; any CpJ during the loop leaves the text built so far.
    /// </summary>
    protected internal string D() {
      COY sb = new COY();

      Sx();

      try {
        for(int i = 0; i < jve.Count; i++) {
          CbJ ns = (CbJ)jve[i];
          sb.Uj(" " + ns.ToString());
        }
      }catch(CpJ) {
      }

      return sb.K();
    }

    /**
     * <summary>Gets the specified DAV property.</summary>
     * <param name="index">The DAV property index.</param>
     * <returns>The specified DAV property.</returns>
     */
    public OJ y(int index) {
      // X runs first, so a null slot is filled with an empty OJ instead of returning null.
      X(index);
      return (OJ)properties[index];
    }
    /// <summary>
    /// Throws CpJ 202 for an index outside 0 to Count-1.
    /// </summary>
    internal void X(int index) {
      if(index < 0 || !(index < properties.Count)) {
        throw new CpJ(202, "Invalid DAVPropertyIndex.");
      }
      if(properties[index] == null) 
        properties.fr(new OJ(), index);

    }

    internal void F() {
      properties.Clear();
    }

    /**
     * <summary>Return the entire DAV property list.</summary>
     */
    public Cpm Q() { return properties; }
    /**
     * <summary>The number of DAV properties.</summary>
     * <returns>A value which is 1 greater than the maximum allowable PropertyIndex.</returns>
     */
    public int B() { return properties.Count; }

    /// <summary>
    /// When val is greater than the count, empty OJ entries are appended; for example, a count of 2
    /// with Z(5) appends three. Otherwise val is passed to properties.Q.
    /// </summary>
    internal void Z(int val) {
      if(val <= properties.Count)
        properties.Q(val);
      else {
        for(int i = properties.Count; i < val; i++) {
          properties.Add(new OJ());
        }
      }
    }

    /**
     * <summary>Enables the caller to add a custom OJ object.</summary>
     * This is useful when the caller wishes to use a DAV property that is not
     * in the built-in list.
     */
    public void Qj(OJ value) {
      properties.Add(value);
    }

    /// <summary>
    /// The range check is against a(), the resource count, and a null slot is filled with an empty
    /// OK.
    /// </summary>
    private void CheckResourceIndex(int index) {
      if(index < 0 || !(index < a())) {
        throw new CpJ(202, "Invalid DAVResourceIndex.");
      }
      if(resources[index] == null)
        resources.fr(new OK(), index);
    }

    /**
     * <summary>Any DAV resource descriptors returned in the response (e.g., the result of a Dir() command).</summary>
     */
    public Cpm i() { return resources; }
    
    /**
     * <summary>The number of DAV resources returned in a response.</summary>
     * <returns>A value which is 1 greater than the maximum allowable ResourceIndex.</returns>
     */
    public int a() { return resources.Count; }

    /// <summary>
    /// Resolves named settings. When xmltree.y() is true a branch returns the value; otherwise it
    /// stores the given value and returns "". Any name not matched here goes to the base.
    /// </summary>
    protected internal override async Task<string> Y(Chn xmltree) {
      string result;

      if (xmltree.Uj("MaxResources")) {
        if (!xmltree.y()) {
          maxResources = xmltree.o();
          result = "";
        } else result = maxResources.ToString() ?? "";
      } else if (xmltree.Uj("IsDir") && xmltree.y()) {
        // An out-of-range index throws CpJ 202 through CheckResourceIndex.
        int index = xmltree.l();
        CheckResourceIndex(index);

        result = ((OK)resources[index]).B().ToString() ?? "";
      } else if (xmltree.Uj("QueryPropertyNames")) {
        if (!xmltree.y()) {
          jvh.R();
          // The comma-separated input replaces the whole jvh list, and the getter joins it again:
          // "a:x,b:y" becomes two entries and reads back as "a:x,b:y".
          string[] names = CpX.w(xmltree.H(), ",", true);
          for (int i = 0; i < names.Length; i++)
            jvh.y(names[i]);

          result = "";
        } else {
          StringBuilder sb = new StringBuilder();
          if (jvh.e() > 0) {
            sb.Append(jvh.l(0));
            for (int i = 1; i < jvh.e(); i++) {
              sb.Append(",");
              sb.Append(jvh.l(i));
            }
          }

          result = sb.ToString();
        }
      } else if (xmltree.Uj("XChildCount")) {
        if (xmltree.y()) {
          // The X* readers work on responseXml, which W loads from XML responses.
          int count = responseXml.JQ();
          result = count.ToString() ?? "";
        } else result = "";
      } else if (xmltree.Uj("XChildName")) {
        if (xmltree.y()) {
          int index = xmltree.l();
          // An index outside the current child count yields "" instead of throwing.
          if ((index >= 0) && (index < responseXml.JQ())) {
            result = ((rn)responseXml.CF()[index]).B();
          } else result = "";
        } else result = "";
      } else if (xmltree.Uj("XChildXText")) {
        if (xmltree.y()) {
          int index = xmltree.l();
          if ((index >= 0) && (index < responseXml.JQ())) {
            result = ((rn)responseXml.CF()[index]).aa();
          } else result = "";
        } else result = "";
      } else if (xmltree.Uj("XElement")) {
        if (xmltree.y()) {
          result = responseXml.JX();
        } else result = "";
      } else if (xmltree.Uj("XParent")) {
        if (xmltree.y()) {
          result = responseXml.JK();
        } else result = "";
      } else if (xmltree.Uj("XPath")) {
        if (xmltree.y()) {
          result = responseXml.JY();
        } else {
          // Setting XPath moves the position in responseXml that the other X* readers use.
          responseXml.pV(xmltree.n());
          result = "";
        }
      } else if (xmltree.Uj("XSubTree")) {
        if (xmltree.y()) {
          result = responseXml.Cn();
        } else result = "";
      } else if (xmltree.Uj("XText")) {
        if (xmltree.y()) {
          result = responseXml.Jb();
        } else result = "";
      } else if (xmltree.Uj("TransferredDataLimit")) {
        if (xmltree.y()) {
          result = Jd().ToString() ?? "";
        } else {
          pv(xmltree.D());
          result = "";
        }
      } else if (xmltree.Uj("DirListContentLength") && xmltree.y()) {
        result = dirListContentLength;
      } else {
        result = await base.Y(xmltree);
      }

      return result;
    }
    
    /**
     * <summary>Finds a DAV property by name.</summary>
     * <param name="prope">Name of the property.</param>
     * <returns>The index of the property, or -1 if not found.</returns>
     */
    public int Qp(string prope) {
      for(int i = 0; i < properties.Count; i++) {
        if(CpX.sG(prope, y(i).B())) return i;
      }
      return -1;
    }

    /// <summary>
    /// Returns the index of the first property whose name is empty, or -1 when there is none.
    /// </summary>
    public int u() {
      for(int i = 0; i < properties.Count; i++) {
        if(CpX.sG("", y(i).B())) return i;
      }
      return -1;
    }

    /// <summary>
    /// If no property has this name, an entry with an empty name and an empty value is reused. If
    /// none exists, a new DAV: property is appended. The inner loop moves i to the next
    /// empty-named slot at or after it.
    /// </summary>
    public async Task e(string name, string value) {
      // Worked case with names ["a","",""] and values ["1","x",""]: e("b","2") finds no "b", so i
      // skips to 1. Slot 1's value "x" is not empty, so i moves on to 2, which is empty, and slot
      // 2 becomes b=2.
      int index = Qp(name);
      if(index == -1) {
        for(int i = 0; i < properties.Count; i++) {
          // i moves to the next empty-named index; break when there is none.
          while(i < properties.Count && !CpX.sG("", y(i).B())) i++;
          if(i == properties.Count) break;
          if(y(i).e().Equals("")) {
            index = i;
            break;
          }
        }
      }
      if (index == -1) {
        properties.Add(new OJ("DAV:", name, 0, "", value, ""));
      } else {
        y(index).J(name);
        y(index).F(value);
      }
    }

    public async Task R(string prefix, string uri) {
      jve.Add(new CbJ(uri, prefix));
    }

    /// <summary>
    /// Unlike Qp, this compares names with exact, case-sensitive Equals. It throws CpJ 472 when
    /// nothing matches.
    /// </summary>
    public async Task<string> QS(string propname) {
      for (int i = 0; i < properties.Count; i++) {
        if (y(i).B().Equals(propname)) {
          return y(i).e();
        }
      }

      throw new CpJ(472, "No such property: " + propname + ".");
    }

    public override async Task km() {
      K();
    }
    
    /// <summary>
    /// Clears every lock field, including lockType, so BuildLockInfo leaves out locktype until it
    /// is set again. It also empties the property, namespace and query-name lists.
    /// </summary>
    protected internal void K() {
      base.qU();
      
      this.mW(60);
      
      otherHeaders = copyMoveBody = lockToken = lockScope = lockType = lockOwner = lockTimeout = M = "";
      depth = 0;
      overwrite = false;
      properties.Clear();      
      jve.Clear();
      jvh.R();
      dirListContentLength = "";
    }

    /// <summary>
    /// Sends LOCK. With a stored token, the If header is sent and the lockinfo body is left out;
    /// with no token, the body from BuildLockInfo is sent. Only a 200 or 201 status is accepted
    /// after qP returns, and the lock fields are then reloaded from the response XML.
    /// </summary>
    public async Task Qm(string resource) {
      COY headers = Z();
      AppendDepth(headers);
      if (lockTimeout.Length > 0) headers.Uj("Timeout: ").Uj(lockTimeout).Uj("\r\n");
      if (lockToken.Length > 0) headers.Uj("If: (<").Uj(lockToken).Uj(">)\r\n");

      nR();
      base.Sq(resource);
      pg("LOCK");

      base.kr(headers.K());
      if (lockToken.Length == 0) 
        hF(CpX.sL(BuildLockInfo()));

      try {
        await base.qP(2);
      } finally {
        pg("");
        hF(zalveZo.JJ.biy);
      }

      // Every lock field is overwritten from the response, and a field missing there becomes "". A
      // missing locktoken throws CpJ 476, and any other status throws CpJ 9999.
      if (hq(JC()).Equals("200") || hq(JC()).Equals("201")) {
        CbK response = new CbK(null, bjo);
        await response.u(bjj.D(JA()), true);

        if (response.pp("/prop/lockdiscovery/activelock/locktype/[1]")) {
          response.pV("/prop/lockdiscovery/activelock/locktype/[1]");
          lockType = response.JC();
        }else lockType = "";

        if (response.pp("/prop/lockdiscovery/activelock/lockscope/[1]")) {
          response.pV("/prop/lockdiscovery/activelock/lockscope/[1]");
          lockScope = response.JC();
        }else lockScope = "";

        if (response.pp("/prop/lockdiscovery/activelock/owner/href")) {
          response.pV("/prop/lockdiscovery/activelock/owner/href");
          lockOwner = response.Jb();
        }else lockOwner = "";

        if (response.pp("/prop/lockdiscovery/activelock/timeout")) {
          response.pV("/prop/lockdiscovery/activelock/timeout");
          lockTimeout = response.Jb();
        }else lockTimeout = "";

        if (response.pp("/prop/lockdiscovery/activelock/locktoken/href")) {
          response.pV("/prop/lockdiscovery/activelock/locktoken/href");
          lockToken = response.Jb();
        }else throw new CpJ(476, "Server did not return a locktoken value.");
      } else {
        throw new CpJ(9999, "Unknown server response: " + JC() + ".");
      }
    }

    /// <summary>
    /// The token is sent in a Lock-Token header and is cleared only when qP returns without
    /// throwing.
    /// </summary>
    public async Task Qu(string resource) {
      COY headers = Z();

      if (lockToken.Length > 0) headers.Uj("Lock-Token: <").Uj(lockToken).Uj(">\r\n");
      nR();          
      base.kr(headers.K());
      base.Sq(resource);
      pg("UNLOCK");

      try {
        await base.qP(2);
      } finally {
        pg("");
      }
      lockToken = "";
    }

    /// <summary>
    /// A 207 status after MKCOL is treated as failure and throws CpJ 471.
    /// </summary>
    public async Task QR(string resource) {
      nR();
      base.kr(Z().K());
      base.Sq(resource);
      pg("MKCOL");

      try {
        await base.qP(2);
      } finally {
        pg("");
      }

      if (hq(JC()).Equals("207")) {
        throw new CpJ(471, "Server error: " + JC());
      }
    }

    /// <summary>
    /// M is passed to base.Sr only for this request. The response body JA() replaces jvl, and Sr is
    /// reset even on failure.
    /// </summary>
    public async Task QC(string resource) {
      try {
        nR();
        base.Sr(M);
        base.kr(Z().K());
        base.Sq(resource);

        await base.qP(1);

        jvl = JA();
      } finally {
        base.Sr("");
      }
    }

    /// <summary>
    /// jvl is the request body, and the body is reset to the empty buffer afterwards, even when qd
    /// throws.
    /// </summary>
    public async Task QN(string resource) {
      nR();

      hF(jvl);

      base.kr(Z().K());

      try {
        await base.qd(resource);
      } finally {
        hF(zalveZo.JJ.biy);
      }
    }

    /// <summary>
    /// Like QN, but it sends through base.qU and also sets and clears M through rl.i around the
    /// request.
    /// </summary>
    public async Task QO(string resource) {
      try {
        nR();

        ((rl)this).i(M);

        hF(jvl);

        base.kr(Z().K());

        await base.qU(resource);
      } finally {
        ((rl)this).i("");
        hF(zalveZo.JJ.biy);
      }
    }

    public async Task u(string source_uri, string destination_uri) {
      await CopyOrMove("COPY", source_uri, destination_uri);
    }

    public async Task l(string source_uri, string destination_uri) {
      await CopyOrMove("MOVE", source_uri, destination_uri);
    }

    /// <summary>
    /// As with MKCOL, a 207 status throws CpJ 471.
    /// </summary>
    public async Task QI(string resource) {
      nR();          
      base.kr(Z().K());
      base.Sq(resource);
      pg("DELETE");

      try {
        await base.qP(2);
      } finally {
        pg("");
      }

      if (hq(JC()).Equals("207")) {
        throw new CpJ(471, "Server error: " + JC());
      }
    }

    /// <summary>
    /// Asks only for property names. With a DAV: prefix "D", the elements come out as D:propfind
    /// and D:propname.
    /// </summary>
    public async Task QA(string resource) {
      string headerns = SU();
      string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><" + headerns + "propfind" + D() + "><" + headerns + "propname/></" + headerns + "propfind>";
      await n(resource, "PROPFIND", body);
    }

    public async Task QD(string collection) {
      await n(collection, "PROPFIND", BuildPropFind());
    }

    public async Task QG(string collection) {
      await n(collection, "PROPPATCH", BuildPropertyUpdate());
    }

    /// <summary>
    /// With no query names the PROPFIND body is empty. Otherwise it requests allprop and then adds
    /// each jvh name as an empty element.
    /// </summary>
    public async Task QL(string collection) {
      // Set only while the listing runs. It is reset even if n() throws.
      v = true;
      resources.Clear();
      string body = "";

      if (jvh.e() > 0) {
        COY sb = new COY();
        sb.Uj("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        string headerns = SU();
        sb.Uj("<" + headerns + "propfind" + D() + ">").Uj("<" + headerns + "allprop/>");
        for (int i = 0; i < jvh.e(); i++)
          sb.Uj("<").Uj(jvh.l(i)).Uj("/>");
        sb.Uj("</" + headerns + "propfind>");
        body = sb.K();
      }

      try {
        await n(collection, "PROPFIND", body);
      }
      finally {
        v = false;
      }
    }

    /// <summary>
    /// Sends HEAD. A CpJ with a 404 status gives false and any other CpJ is rethrown; otherwise the
    /// result is true only for status 200.
    /// </summary>
    public async Task<bool> Qv(string resource) {
      nR();

      base.kr(Z().K());
      base.Sq(resource);
      pg("HEAD");                      

      try {
        try {
          await base.qP(3);
        } catch (CpJ) {
          if (!CpX.kB(JC()) && hq(JC()).Equals("404")) {
            return false;
          }
          throw;
        }
      } finally {
        pg("");
      }

      return hq(JC()).Equals("200");
    }

    /// <summary>
    /// Sends any method. responseXml is reset through CE after qP, and it is loaded only when the
    /// content type contains text/xml or application/xml and the decoded text is not empty.
    /// </summary>
    public virtual async Task W(string method, string resource, string data) {
      try {
        nR();
        pg(method);
        ((rl)this).i(M);
        base.kr(Z().K());
        base.Sq(resource);
        if(data.Length > 0)
          hF(bjj.w(data));

        await base.qP(2);

        await responseXml.CE();

        if (Cg().Contains("text/xml") || Cg().Contains("application/xml")) {                        
          CpY text = new CpY();
          text.D(bjj.D(JA()));
          if (text.e() > 0) {
            responseXml.Yz(true);
            await responseXml.YF(text.c());
          }
        }
      } finally {
        ((rl)this).i("");
        pg("");
        hF(zalveZo.JJ.biy);
      }
    }
    
    /// <summary>
    /// Starts from otherHeaders and adds Cache-Control: no-cache when Cv().T() is not empty.
    /// </summary>
    protected internal COY Z() {
      COY sb = new COY(otherHeaders);

      if(this.Cv().T().Length > 0)
        sb.Uj("Cache-Control: no-cache\r\n");

      return sb;
    }

    /// <summary>
    /// The Destination value goes through CpX.sk when CO() is true. The Overwrite: T header is sent
    /// only when overwrite is true, and the If header only when a token is held. A 207 status
    /// throws CpJ 471.
    /// </summary>
    private async Task CopyOrMove(string method, string resource, string destination) {
      COY headers = Z();
      headers.Uj("Destination: ").Uj(CO() ? CpX.sk(destination) : destination).Uj("\r\n");
      AppendDepth(headers);

      if(overwrite) headers.Uj("Overwrite: ").Uj("T").Uj("\r\n");
      if (lockToken.Length > 0) headers.Uj("If: (<").Uj(lockToken).Uj(">)\r\n");

      if (copyMoveBody.Length > 0)
        hF(CpX.sL(copyMoveBody));

      nR();

      pg(method);
      base.Sq(resource);
      base.kr(headers.K());

      try {
        await base.qP(2);
      } finally {
        pg("");
      }

      if(hq(JC()).Equals("207")) {
        throw new CpJ(471, "Server error: " + JC());
      }
    }
    
    /// <summary>
    /// With prefix "D:", the scope "exclusive" becomes
    /// &lt;D:lockscope&gt;&lt;D:exclusive/&gt;&lt;/D:lockscope&gt;. Any other scope or type text is
    /// used verbatim as the element name, and the owner element is always written, even when empty.
    /// </summary>
    private string BuildLockInfo() {
      COY sb = new COY();
      string headerns = SU();

      sb.Uj("<?xml version=\"1.0\" encoding=\"utf-8\"?>").Uj("<" + headerns + "lockinfo" + D() + ">");

      if (lockScope.Length > 0) {
        string st = lockScope;
        if (st.Equals("exclusive") || st.Equals("shared"))
          st = headerns + st;
          
        sb.Uj("<" + headerns + "lockscope>").
          Uj("<").Uj(st).Uj("/>").
          Uj("</" + headerns + "lockscope>");
      }

      if (lockType.Length > 0) {
        string st = lockType;
        if (st.Equals("write"))
          st = headerns + st;
          
        sb.Uj("<" + headerns + "locktype>").
          Uj("<").Uj(st).Uj("/>").
          Uj("</" + headerns + "locktype>");
      }

      sb.Uj("<" + headerns + "owner>").
        Uj("<" + headerns + "href>").
        Uj(lockOwner).Uj("</" + headerns + "href>").
        Uj("</" + headerns + "owner>");
      sb.Uj("</" + headerns + "lockinfo>");

      return sb.K();
    }

    /// <summary>
    /// Returns the prefix plus ":" of the last DAV: entry whose prefix is neither empty nor
    /// "xmlns"; for example, (DAV:, "D") gives "D:". Otherwise it returns "", so elements are
    /// written without a prefix.
    /// </summary>
    protected internal virtual string SU() {
      string headerns = "";
      for(int i = 0; i < jve.Count; i++) {
        CbJ ns = (CbJ)jve[i];
        if(ns.o().Equals("DAV:") && ns.p().Length > 0 && !ns.p().Equals("xmlns"))
          headerns = ((CbJ)jve[i]).p() + ":";
      }

      return headerns;
    }

    /// <summary>
    /// With no properties it asks for allprop. Otherwise it lists each property as an empty
    /// element, and a property whose i() is not empty gets its prefix from GetPrefix.
    /// </summary>
    private string BuildPropFind() {
      COY sb = new COY();

      sb.Uj("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      string headerns = SU();

      sb.Uj("<" + headerns + "propfind" + D() + ">");
      if(properties.Count == 0) {
        sb.Uj("<" + headerns + "allprop/>");
      }else {
        sb.Uj("<" + headerns + "prop>");
        for(int i = 0; i < properties.Count; i++) {
          OJ prop = y(i);
          sb.Uj("<").Uj(prop.i().Length > 0 ? this.GetPrefix(prop.i()) : headerns).Uj(prop.B() + "/>");
        }
        sb.Uj("</" + headerns + "prop>");
      }
      sb.Uj("</" + headerns + "propfind>");

      return sb.K();
    }

    /// <summary>
    /// Returns the first matching non-"xmlns" prefix, or "", which leaves the element unprefixed.
    /// </summary>
    private string GetPrefix(string href) {
      for(int i = 0; i < jve.Count; i++) {
        CbJ ns = (CbJ)jve[i];
        if(ns.o().Equals(href) && !ns.p().Equals("xmlns")) return ns.p() + ":";
      }
      return "";
    }

    /// <summary>
    /// Indexed by a property's c() value: 1 gives set, 2 gives remove, and 0 is skipped by
    /// BuildPropertyUpdate.
    /// </summary>
    private static string[] patchActions = new string[3]{"",
    "set",
    "remove"};

    /// <summary>
    /// Each property with a non-zero action gets its own set or remove block, and the value is
    /// written as element text without escaping. For example, displayname=x with action 1 and
    /// prefix "D:" gives
    /// &lt;D:set&gt;&lt;D:prop&gt;&lt;D:displayname&gt;x&lt;/D:displayname&gt;&lt;/D:prop&gt;&lt;/D:set&gt;.
    /// </summary>
    private string BuildPropertyUpdate() {
      COY sb = new COY();

      string headerns = SU();
      sb.Uj("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

      sb.Uj("<" + headerns + "propertyupdate" + D() + ">");
      bool hasOperation = false;
      for(int i = 0; i < properties.Count; i++) {
        int action = y(i).c();
        if(action == 0) continue;
        hasOperation = true;
        OJ prop = y(i);
        sb.Uj("<" + headerns + patchActions[action] + ">").
          Uj("<" + headerns + "prop>").
          Uj("<").Uj(prop.i().Length > 0 ? this.GetPrefix(prop.i()) : headerns).Uj(prop.B());
        if(prop.e().Length > 0) {
          sb.Uj(">" + prop.e() + "</").Uj(prop.i().Length > 0 ? this.GetPrefix(prop.i()) : headerns).Uj(prop.B() + ">");
        } else {
          sb.Uj("/>");
        }
        sb.Uj("</" + headerns + "prop>").Uj("</" + headerns + patchActions[action] + ">");
      }

      // Throws CpJ 477 when every property has action 0.
      if(!hasOperation) {
        throw new CpJ(477, "PatchProperties cannot be performed when no property operations are specified.");
      }
      sb.Uj("</" + headerns + "propertyupdate>");

      return sb.K();
    }

    /// <summary>
    /// The caller builds the body before this runs, because jve is cleared here. Later bodies
    /// therefore declare only DAV:, which Sx re-adds, unless namespaces are added again. The
    /// properties list and the parser state are reset before the response arrives.
    /// </summary>
    protected internal async Task n(string resource, string method, string data) {
      nR();          

      COY headers = Z();
      AppendDepth(headers);          
      base.kr(headers.K());
      kW("text/xml; charset=\"utf-8\"");
      pg(method);
      base.Sq(resource);
      hF(CpX.sL(data));

      // Opens the window in which A hands response text to dirListParser; the finally block closes
      // it.
      parseResponse = 1;
      properties.Q(0);
      jve.Clear();
      dirListParser.vr();

      try {
        await base.qP(2);
      } finally {
        hF(zalveZo.JJ.biy);
        pg("");
        parseResponse = 0;
      }
    }

    /// <summary>
    /// Snapshots the method, savedValueA and savedValueB, the counters, the strings, the list and a
    /// clone of the Cv() settings. It then resets the base with qU and restores them all. If the
    /// clone throws, the settings are not restored.
    /// </summary>
    protected internal void nR() {
      zO savedSettings = null;
      string savedMethod = base.J();

      try {
        savedSettings = (zO)this.Cv().Clone();
      }catch(Exception) { }      

      int savedCount = this.CA();
      string savedValueC = this.CY();
      string savedValueD = this.CS();

      Cpm savedList = new Cpm();
      savedList.AddRange(this.Jb());

      base.qU();

      o(savedMethod);
      base.qC(savedValueA);
      base.qY(savedValueB);
      this.hg(savedCount);
      this.hn(savedValueC);
      this.hS(savedValueD);
      this.pn(savedList);
      if(savedSettings != null) hk(savedSettings);
    }

    /// <summary>
    /// Response text is parsed only when the direction is 1, a PROPFIND is running and the status
    /// starts with "2". Parser errors go to A(e), and other CpJ errors are swallowed. Because
    /// everything sits inside the events check, nothing is parsed when the owner is not a CAJ.
    /// </summary>
    public override void A(int dir, long progress, byte[] buffer) {
      if(events != null) {
        events.FireTransfer(dir, progress, gfc[dir].e(progress), buffer);
        try {
          if(dir == 1 && parseResponse == 1 && hq(this.JC()).StartsWith("2", StringComparison.Ordinal)) {
            try {
              string text = CpX.sO(buffer);
              dirListParser.vW(text);
            } catch(CpJ e) {
              A(e);
            }
          }
        } catch(CpJ) {
        }
      }
    }

    /// <summary>
    /// Only the host, port and SSL status are forwarded; detail is dropped.
    /// </summary>
    public override void L(string host, int port, string sslstatus, string detail) {
      if(events != null) {
        events.FireConnectionStatus(host, port, sslstatus);
      }
    }

    public override async Task A(int direction, string param) {
      if (events != null) {
        events.FireConnected(direction, param);            
      }
    }

    public override async Task j(int direction, string param) {
      await base.j(direction, param);

      if (events != null) {
        events.FireDisconnected(direction, param);          
      }
    }
    
    /// <summary>
    /// Header events are raised only when bjk is null, and cookie events further down follow the
    /// same rule.
    /// </summary>
    public override void O(string field, string value) {
      if(events != null && this.bjk == null) events.FireHeader(field, value);
    }

    public override void b(string location, bool[] accept) {
      if(events != null) events.FireRedirect(location, accept);
    }

    public override void G(string version, int status_code, string description) {
      if(events != null) events.FireStatus(version, status_code, description);
    }

    public override void N(int level, string message, string logtype) {
      if(events != null) events.FireLog(level, message, logtype);
    }

    public override void kO(int direction) {
      if(events != null) events.FireStartTransfer(direction);
    }

    public override void kb(int direction) {
      if(events != null) events.FireEndTransfer(direction);
    }

    public override void m(int error_code, string description) {
      if(events != null) events.FireError(error_code, description);
    }

    public override void I(string name, string value, string path, string domain, string expires, bool secure) {
      if(events != null && bjk == null) events.FireSetCookie(name, value, path, domain, expires, secure);
    }

    /// <summary>
    /// Raised for each property element that the listing parser reports.
    /// </summary>
    public void B(string element, string value) {
      if(events != null) events.FireResourceProperties(element, value);
    }

    /// <summary>
    /// Called by the listing parser for each resource. A resource is stored only while under the
    /// maxResources limit: with a cap of 2, the third resource is not stored, but
    /// dirListContentLength still takes its Id and the DirList event still fires.
    /// </summary>
    public virtual void x(string name, string contType, string creationDate, long Id, string lastModified, string resType, bool isDir) {      
      if (maxResources == -1 || (maxResources > 0 && resources.Count < maxResources)) {
        OK resource = new OK(name, contType, creationDate, Id, lastModified, resType, isDir);
        resources.Add(resource);
      }       

      dirListContentLength = Id.ToString() ?? "";   

      if (events != null)
        events.FireDirList(name, contType, creationDate, Id, lastModified, resType);

    }
  }
}
