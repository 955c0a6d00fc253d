/*
 * Builds and sends WebDAV requests (LOCK, UNLOCK, MKCOL, COPY, MOVE, DELETE, HEAD, PROPFIND,
 * PROPPATCH and plain transfers) on top of the aV base, and keeps lock details, a property list,
 * namespace declarations and listed resources between calls. Most request methods first call Ra to
 * reset the base while keeping connection settings, build headers with RH, set the method and URI
 * on the base, run the request and clear per-request values in a finally block. XML bodies are
 * assembled from the property and namespace lists, with CY choosing the prefix used for DAV:
 * elements. While parseResponse is 1, response data reaches responseParser through the V override,
 * and the base's callbacks are forwarded to an hxw owner when one exists.
 */
namespace ipw240p
{
#region Imports

using System;
using System.Globalization;
using System.Text;
using System.Threading;

#endregion

// Main class for WebDAV.
internal class hqZ : aV
{
    /// <summary>
    /// Extra header text set through the JR override; RH seeds every request's headers with it.
    /// </summary>
    private string otherHeaders = "";
    /// <summary>
    /// Only reset to empty by RR in this class; when it is non-empty, CopyOrMove sends it as the
    /// request body.
    /// </summary>
    private string postData = "";

    /// <summary>
    /// Lock token: when set it is sent in an If header on LOCK, COPY and MOVE, and in a Lock-Token
    /// header on UNLOCK. hY replaces it with the server's token, and hK clears it after a
    /// successful UNLOCK.
    /// </summary>
    private string lockToken = "";
    private string lockScope = "";
    private string lockType = "write";
    private string lockOwner = "";
    /// <summary>
    /// Kept in header form ("", "Infinite" or "Second-N"), as built by hJ or as copied from a LOCK
    /// response.
    /// </summary>
    private string lockTimeout = "";

    /// <summary>
    /// Set to true only while ho's PROPFIND is running, and reset in its finally block.
    /// </summary>
    public bool nlu = false;
    /// <summary>
    /// 0 sends no Depth header; 1, 2 and 3 map to Depth 0, 1 and infinity in AppendDepthHeader.
    /// </summary>
    private int depth = 0;
    /// <summary>
    /// Set to 1 only during A's request; V feeds response data to responseParser only while this is
    /// 1.
    /// </summary>
    private int parseResponse = 0;
    private hCp responseParser = null;

    /// <summary>
    /// Namespace declarations as hCw entries, built from a URI and a prefix (see k). CK, v, CY and
    /// GetNamespacePrefix read this list, and A clears it before each request.
    /// </summary>
    protected internal hyB nly = new hyB();
    private hCk xmlReader = null;

    private hyB properties = new hyB();
    private hyB resources = new hyB();

    /// <summary>
    /// Extra property names from the QueryPropertyNames setting; ho adds them to its PROPFIND body.
    /// </summary>
    public hyh nma = new hyh();

    /// <summary>
    /// -1 lets s store every listed resource, 0 stores none, and a positive value caps how many are
    /// stored.
    /// </summary>
    private int maxResources = -1;
    private string dirListContentLength = "";

    private bool overwrite = false;

    /// <summary>
    /// Value passed to the base by hb, hd and o, and cleared in their finally blocks; the LP and LK
    /// overrides also reset it.
    /// </summary>
    protected internal string u = "";
    /// <summary>
    /// Data buffer: hb stores the response here, and he and hd send it. hZ.bme is its default and
    /// the value used to clear request data.
    /// </summary>
    protected internal byte[] nmc = hZ.bme;

    private string user = "";
    private string password = "";

    private hxw eventSink = null;

    /// <summary>
    /// The owner receives events only when it is an hxw. hyf.A(JT()) runs the reset, with hua
    /// failures ignored, and Ed(0L) sets the starting value that TransferredDataLimit later reads
    /// through CB.
    /// </summary>
    public hqZ(Object owner, Object syncRoot) : base(owner, syncRoot)
    {
      if (owner is hxw) {
        eventSink = (hxw)owner;
      }

      try {
        hyf.A(JT());
      }
      catch (hua) {
      }

      Ed(0L);
      
      // responseParser is handed this instance, so it can call back into this class while V feeds
      // it text.
      responseParser = new hCp(this, syncRoot);
      xmlReader = new hCk(owner, syncRoot);
    }

    public override void P(bool disposing)
    {
      if (responseParser != null)
        responseParser.Dispose();
      base.P(disposing);
    }

    public override void JR(string value)
    {
      // The stored value goes through huu.v. Request methods pass the result of RH, not this
      // field, to base.JR.
      otherHeaders = huu.v(value);
    }

    protected internal void fo(string value)
    {
      // Goes straight to the base's JR and bypasses the override that stores otherHeaders.
      base.JR(value);
    }

    public override String CX()
    {
      return otherHeaders;
    }

    // The depth used for the operations.
    public void fa(int value)
    {
      depth = value;
    }

    public int l()
    {
      return depth;
    }

    private void AppendDepthHeader(hyZ headers)
    {
      // The stored depth is offset by one from the header value, because 0 means no header. For
      // example, fa(3) produces "Depth: infinity", and any value outside 1 to 3 adds nothing.
      switch (depth) {
        case (1):
          headers.So("Depth: 0\r\n");
          break;
        case (2):
          headers.So("Depth: 1\r\n");
          break;
        case (3):
          headers.So("Depth: infinity\r\n");
          break;
      }
    }

    public override String Ld()
    {
      return user;
    }

    public override void Lq(String value)
    {
      user = huu.A(value);
    }

    public override String Lq()
    {
      return password;
    }

    public override void LV(String value)
    {
      password = huu.A(value);
    }

    public override String La()
    {
      return u;
    }

    public override void CR(String value)
    {
      // Writes to u are made under bmw, the same object that is passed to the hCk instance created
      // in hY.
      lock (bmw) {
        u = huu.A(value);
      }
    }

    public byte[] H()
    {
      return nmc;
    }

    public void fN(byte[] value)
    {
      nmc = value;
    }

    public override async System.Threading.Tasks.Task LP(hap target)
    {
      await base.LP(target);

      // u is cleared only when a non-null target was given.
      if (target != null)
        u = "";
    }

    public override async System.Threading.Tasks.Task LK(hap target)
    {
      await base.LK(target);

      if (iew != null)
        u = "";
    }

    public void fz(String value)
    {
      lockToken = (value != null) ? value : "";
    }

    public String s()
    {
      return lockToken;
    }

    public void hu(String value)
    {
      lockScope = (value != null) ? value : "";
    }

    public String t()
    {
      return lockScope;
    }

    public void hT(String value)
    {
      lockType = (value != null) ? value : "";
    }

    public String B()
    {
      return lockType;
    }

    public void hX(String value)
    {
      lockOwner = (value != null) ? value : "";
    }

    public String j()
    {
      return lockOwner;
    }

    public void hJ(int seconds)
    {
      // Converts seconds to header form: 0 gives "" (no Timeout header), -1 gives "Infinite", and
      // 300 gives "Second-300".
      lockTimeout = (seconds == 0) ? "" : ((seconds == -1) ? "Infinite" : ("Second-" + seconds.ToString()));
    }

    public int Q()
    {
      // Reverses hJ without regard to case. For "Second-300", huu.qG gets the timeout and the
      // prefix length 7, and its result is parsed as a long and narrowed to int. "Infinite" gives
      // -1, and any other text gives 0.
      if (lockTimeout.ToLower(CultureInfo.InvariantCulture).StartsWith("second-", StringComparison.Ordinal)) {
        return (int) Int64.Parse(huu.qG(lockTimeout, "second-".Length));
      }
      if (lockTimeout.ToLower(CultureInfo.InvariantCulture).Equals("infinite")) {
        return -1;
      }
      return 0;
    }

    public hyB O()
    {
      return nly;
    }

    protected internal virtual void CK()
    {
      // Adds the DAV: namespace with the "xmlns" prefix only when no entry for the DAV: URI exists
      // yet, so calling this repeatedly adds no duplicates.
      for (int i = 0; i < nly.Count; i++) {
        hCw ns = (hCw) nly[i];
        if ("DAV:".Equals(ns.B())) {
          return;
        }
      }

      nly.Add(new hCw("DAV:", "xmlns"));
    }

    protected internal String v()
    {
      hyZ builder = new hyZ();
      // CK runs first, so the DAV: declaration is always written, even when the caller added no
      // namespaces.
      CK();
      try {
        for (int i = 0; i < nly.Count; i++) {
          hCw ns = (hCw) nly[i];
          // Each declaration is preceded by a space so the result can be appended directly after
          // an element name.
          builder.So(" " + ns.ToString());
        }
      }
      catch (hua) { // do nothing
      }
      return builder.y();
    }

    // A property used in either a propfind, a proppatch or a lock request.  
    public ul hC(int index)
    {
      // hL validates the index and fills an empty slot, so the cast never sees null.
      hL(index);
      return (ul) properties[index];
    }

    internal void hL(int index)
    {
      // The index must be in the range 0 to Count-1, or hua 202 is thrown.
      if (index < 0 || !(index < properties.Count)) {
        throw new hua(202, "Invalid DAVPropertyIndex.");
      }

      if (properties[index] == null) {
        // Empty slots are filled lazily with a blank ul when first accessed.
        properties.D(new ul(), index);
      }
    }

    internal void x()
    {
      properties.Clear();
    }

    public hyB M()
    {
      return properties;
    }

    public int w()
    {
      return properties.Count;
    }

    internal void hf(int count)
    {
      // Shrinks through properties.c when count is not above the current size. Otherwise it pads
      // with blank ul entries, so hf(5) on three properties adds two.
      if (count <= properties.Count) {
        properties.c(count);
      }
      else {
        for (int i = properties.Count; i < count; i++) {
          properties.Add(new ul());
        }
      }
    }

    public void hh(ul property)
    {
      properties.Add(property);
    }

    private void CheckResourceIndex(int index)
    {
      if (index < 0 || !(index < Z())) {
        throw new hua(202, "Invalid DAVResourceIndex.");
      }

      // Works like hL, but against the resource list and with its own error text.
      if (resources[index] == null) {
        resources.D(new ui(), index);
      }
    }

    public hyB p()
    {
      return resources;
    }

    public int Z()
    {
      return resources.Count;
    }

    protected internal override async System.Threading.Tasks.Task<String> q(hus setting)
    {
      // For each named setting, y() selects between reading and writing. A write stores the value
      // and returns "", and a read returns the current text.
      if (setting.l("MaxResources")) {
        if (!setting.y()) {
          maxResources = setting.t();
          return "";
        }

        return maxResources.ToString();
      }

      if (setting.l("IsDir")) {
        if (setting.y()) {
          int index = setting.l();
          // A bad index throws hua 202; a null entry is replaced by a blank ui before it is read.
          CheckResourceIndex(index);
          return ((ui) resources[index]).c().ToString();
        }
      }
      else if (setting.l("QueryPropertyNames")) {
        if (!setting.y()) {
          nma.p();
          // A comma-separated list replaces all earlier names: "a,b" stores two names. The read
          // branch below joins them back with commas.
          string[] names = huu.D(setting.M(), ",", true);
          for (int i = 0; i < names.Length; i++) {
            nma.I(names[i]);
          }

          return "";
        }

        StringBuilder builder = new StringBuilder();
        if (nma.c() > 0) {
          builder.Append(nma.g(0));
          for (int i = 1; i < nma.c(); i++) {
            builder.Append(",");
            builder.Append(nma.g(i));
          }
        }

        return builder.ToString();
      }
      else if (setting.l("XChildCount")) {
        if (setting.y()) {
          // The X* settings read from xmlReader, which o fills from XML responses, so they reflect
          // the most recent such request.
          int childCount = xmlReader.Hl();
          return childCount.ToString();
        }
        return "";
      }
      else if (setting.l("XChildName")) {
        if (setting.y()) {
          int xChildIndex = setting.l();
          // An out-of-range child index returns "" instead of throwing.
          if (xChildIndex >= 0 && xChildIndex < xmlReader.Hl()) {
            return ((kM) xmlReader.Rj()[xChildIndex]).Q();
          }
        }
        return "";
      }
      else if (setting.l("XChildXText")) {
        if (setting.y()) {
          int xChildIndex = setting.l();
          if (xChildIndex >= 0 && xChildIndex < xmlReader.Hl()) {
            return ((kM) xmlReader.Rj()[xChildIndex]).dd();
          }
        }
        return "";
      }
      else if (setting.l("XElement")) {
        if (setting.y()) {
          return xmlReader.Rw();
        }
        return "";
      }
      else if (setting.l("XParent")) {
        if (setting.y()) {
          return xmlReader.RZ();
        }
        return "";
      }
      else if (setting.l("XPath")) {
        if (setting.y()) {
          return xmlReader.Hd();
        }
        else {
          // Writing XPath moves xmlReader to the given path; later reads of XElement, XText and
          // the others use that position.
          xmlReader.oS(setting.x());
        }
        return "";
      }
      else if (setting.l("XSubTree")) {
        if (setting.y()) {
          return xmlReader.RM();
        }
        return "";
      }
      else if (setting.l("XText")) {
        if (setting.y()) {
          return xmlReader.HH();
        }
        return "";
      }
      else if (setting.l("TransferredDataLimit")) {
        if (setting.y()) {
          return CB().ToString();
        }
        else {
          // Stored through Ed and read back through CB, the same pair the constructor initialises
          // with Ed(0L).
          Ed(setting.j());
        }
        return "";
      }
      else if (setting.l("DirListContentLength")) {
        if (setting.y()) {
          return dirListContentLength;
        }
      }

      // Call base
      string result = await base.q(setting);
      return result;
    }

    public int hm(String name)
    {
      for (int i = 0; i < properties.Count; i++) {
        // Compares with huu.qm and returns the first match, or -1 if none.
        if (huu.qm(name, hC(i).p())) {
          return i;
        }
      }
      return -1;
    }

    public int Rl()
    {
      for (int i = 0; i < properties.Count; i++) {
        // Finds the first property whose name matches "", using the same comparison as hm.
        if (huu.qm("", hC(i).p())) {
          return i;
        }
      }
      return -1;
    }

    // Adds the property, or replaces its value if it is already present.
    public async System.Threading.Tasks.Task c(String name, String value)
    {
      int index;
      // Example: if "author" is absent and property 2 has an empty name and an empty value, slot 2
      // is renamed to "author" and given the value. If no such slot exists, a new DAV: property is
      // appended.
      index = hm(name);

      // Not found by name, so an existing slot is reused instead of adding a new one. The first
      // property at or after the loop index whose name is empty is found, and the loop variable is
      // replaced by that index.
      if (index == -1) {
        // Loop through, looking for empty values.
        for (int slot = 0; slot < properties.Count; slot = slot + 1) {
          slot = NextEmptyNameIndex(slot);

          // Return if no further properties
          if (slot == -1) break;

          // The slot is taken only if its value is also empty. Otherwise the loop advances from
          // the found index and the search is repeated.
          if (hC(slot).r().Equals("")) {
            index = slot;
            break;
          }
        }
      }

      if (index == -1) {
        // Set a new property
        properties.Add(new ul("DAV:", name, 0, "", value, ""));
      }
      else {
        hC(index).A(name);
        hC(index).v(value);
      }
    }

    private int NextEmptyNameIndex(int start)
    {
      for (int i = start; i < properties.Count; i++) {
        if (huu.qm("", hC(i).p())) {
          return i;
        }
      }
      return -1;
    }

    public async System.Threading.Tasks.Task k(String prefix, String namespaceUri)
    {
      // Appends without checking for duplicates. A clears this list at the start of each request,
      // so the declarations apply to the body built for that request.
      nly.Add(new hCw(namespaceUri, prefix));
    }

    public async System.Threading.Tasks.Task<String> hS(String name)
    {
      int i;

      for (i = 0; i < properties.Count; i++) {
        // Matches the name exactly with Equals, unlike hm. An unknown name throws hua 472.
        if (hC(i).p().Equals(name)) {
          return hC(i).r();
        }
      }
      throw new hua(472, "No such property: " + name + ".");
    }

    public override async System.Threading.Tasks.Task JT()
    {
      RR();
    }

    protected internal void RR()
    {
      // Resets the base, sets To(60) and empties all lock, header, property, namespace and
      // query-name state. Resources and the max-resources limit are left unchanged.
      base.LY();
      To(60);
      otherHeaders = postData = lockToken = lockScope = lockType = lockOwner = lockTimeout = "";
      u = "";
      depth = 0;
      overwrite = false;
      properties.Clear();
      nly.Clear();
      nma.p();
      dirListContentLength = "";
    }

    // Locks the resource.  On success the lock details returned by the server
    // are stored, including the new lock token.  Throws an error on failure.
    public async System.Threading.Tasks.Task hY(String resourceUri)
    {
      hyZ headers = RH();
      AppendDepthHeader(headers);

      // Only a non-empty timeout is sent, so hJ(0) leaves the server to choose.
      if (lockTimeout.Length > 0) headers.So("Timeout: ").So(lockTimeout).So("\r\n");
      // With a token already held, the LOCK is sent with an If header and no body (see the check
      // below), instead of a new lockinfo body.
      if (lockToken.Length > 0) headers.So("If: (<").So(lockToken).So(">)\r\n");

      Ra();

      base.Cf(resourceUri);
      Es("LOCK");
      base.JR(headers.y());

      // The lockinfo body is built only when no token is held.
      if (lockToken.Length == 0)
        HT(huu.AR(BuildLockBody()));

      try {
        await base.Ld(2);
      }
      finally {
        // The method and body are cleared even if the request throws, so they do not carry into
        // the next call.
        Es("");
        HT(hZ.bme);
      }

      // Only "200" and "201" from Ha(qA()) are parsed; any other value throws hua 9999.
      if (Ha(qA()).Equals("200") || Ha(qA()).Equals("201")) {
        hCk reader = new hCk(null, bmw);
        // Parses a separate hCk from the response data, so the reader behind the X* settings is
        // left unchanged.
        await reader.Xe(bmr.YX(CO()), true);

        if (reader.oT("/prop/lockdiscovery/activelock/locktype/[1]")) {
          reader.oS("/prop/lockdiscovery/activelock/locktype/[1]");
          lockType = reader.Re();
        }
        else {
          // Each lock field that is missing from the response is set to "", so values from the
          // request do not remain.
          lockType = "";
        }

        if (reader.oT("/prop/lockdiscovery/activelock/lockscope/[1]")) {
          reader.oS("/prop/lockdiscovery/activelock/lockscope/[1]");
          lockScope = reader.Re();
        }
        else {
          lockScope = "";
        }

        if (reader.oT("/prop/lockdiscovery/activelock/owner/href")) {
          reader.oS("/prop/lockdiscovery/activelock/owner/href");
          lockOwner = reader.HH();
        }
        else {
          lockOwner = "";
        }

        if (reader.oT("/prop/lockdiscovery/activelock/timeout")) {
          reader.oS("/prop/lockdiscovery/activelock/timeout");
          lockTimeout = reader.HH();
        }
        else {
          lockTimeout = "";
        }

        if (reader.oT("/prop/lockdiscovery/activelock/locktoken/href")) {
          reader.oS("/prop/lockdiscovery/activelock/locktoken/href");
          lockToken = reader.HH();
        }
        else {
          // A successful response without a token throws hua 476. The fields read above stay
          // updated, but the old token is kept.
          throw new hua(476, "Server did not return a locktoken value.");
        }
      }
      else {
        throw new hua(9999, "Unknown server response: " + qA() + ".");
      }
    }

    // Unlocks the resource using the lock token.  Throws an error on failure.
    public async System.Threading.Tasks.Task hK(String resourceUri)
    {
      hyZ headers = RH();
      // With no token held, UNLOCK is sent without a Lock-Token header.
      if (lockToken.Length > 0)
        headers.So("Lock-Token: <").So(lockToken).So(">\r\n");

      Ra();
      base.JR(headers.y());
      base.Cf(resourceUri);
      Es("UNLOCK");

      try {
        await base.Ld(2);
      }
      finally {
        Es("");
      }
      // Reached only when the request did not throw, so a failed UNLOCK keeps the token.
      lockToken = "";
    }

    // Makes a collection on the server.  Throws an error on failure.
    public async System.Threading.Tasks.Task hP(String resourceUri)
    {
      Ra();
      base.JR(RH().y());
      base.Cf(resourceUri);
      Es("MKCOL");

      try {
        await base.Ld(2);
      }
      finally {
        Es("");
      }

      // The response is read as a success, but a 207 (WebDAV Multi-Status) is treated as a failure
      // and throws hua 471.
      if (Ha(qA()).Equals("207")) {
        throw new hua(471, "Server error: " + qA());
      }
    }

    public async System.Threading.Tasks.Task hb(String resourceUri)
    {
      try {
        Ra();
        // Uses base.CR rather than this class's CR override, so clearing it in finally does not
        // also wipe u.
        base.CR(u);
        base.JR(RH().y());
        base.Cf(resourceUri);

        await base.Ld(1);

        // The response data replaces nmc, where he and hd can send it.
        nmc = CO();
      }
      finally {
        base.CR("");
      }
    }

    public async System.Threading.Tasks.Task he(String resourceUri)
    {
      Ra();
      // nmc is sent as the request data and replaced with hZ.bme in finally, whether or not the
      // request succeeds.
      HT(nmc);
      base.JR(RH().y());

      try {
        await base.LS(resourceUri);
      }
      finally {
        HT(hZ.bme);
      }
    }

    public async System.Threading.Tasks.Task hd(String resourceUri)
    {
      try {
        Ra();
        D(u);
        HT(nmc);
        base.JR(RH().y());

        await base.LY(resourceUri);
      }
      finally {
        D("");
        HT(hZ.bme);
      }
    }

    // Copies the resource to the destination.
    public async System.Threading.Tasks.Task n(String source, String destination)
    {
      await CopyOrMove("COPY", source, destination);
    }

    // Moves the resource to the destination.
    public async System.Threading.Tasks.Task w(String source, String destination)
    {
      await CopyOrMove("MOVE", source, destination);
    }

    // Deletes the resource.  Throws an error on failure.
    public async System.Threading.Tasks.Task hq(String resourceUri)
    {
      Ra();
      base.JR(RH().y());
      base.Cf(resourceUri);
      Es("DELETE");

      try {
        await base.Ld(2);
      }
      finally {
        Es("");
      }
        
      if (Ha(qA()).Equals("207")) {
        throw new hua(471, "Server error: " + qA());
      }
    }

    // Issues a propfind asking for the property names of the resource.
    public async System.Threading.Tasks.Task hV(String resourceUri)
    {
      string prefix, body;

      prefix = CY();
      // With DAV prefix "D:" this gives <D:propfind ...><D:propname/></D:propfind>, with the
      // declarations from v() written inside the opening tag.
      body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + "<" + prefix + "propfind" + v() + ">" + "<" +
          prefix + "propname/>" + "</" + prefix + "propfind>";

      await A(resourceUri, "PROPFIND", body);
    }

    // Issues a propfind for the selected properties (or all of them).
    public async System.Threading.Tasks.Task hG(String resourceUri)
    {
      await A(resourceUri, "PROPFIND", BuildPropfindBody());
    }

    // Issues a proppatch with the property operations that are set.
    public async System.Threading.Tasks.Task hi(String resourceUri)
    {
      await A(resourceUri, "PROPPATCH", BuildProppatchBody());
    }

    // Issues a propfind that lists the resources.
    public async System.Threading.Tasks.Task ho(String resourceUri)
    {
      nlu = true;

      // Resources from earlier listings are discarded; s adds the new ones as the response is
      // parsed.
      resources.Clear();

      string body = "";
      // With no query names the body stays empty. Otherwise allprop is requested and each name
      // from nma is added as an empty element, written as given.
      if (nma.c() > 0) {
        hyZ builder = new hyZ();
        builder.So("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        string prefix = CY();
        builder.So("<").So(prefix).So("propfind").So(v()).So(
            ">").So("<").So(prefix).So("allprop/>");
        for (int i = 0; i < nma.c(); i++) {
          builder.So("<").So(nma.g(i)).So("/>");
        }

        builder.So("</").So(prefix).So("propfind>");

        body = builder.y();
      }

      try {
        await A(resourceUri, "PROPFIND", body);
      }
      finally {
        nlu = false;
      }
    }

    // Returns whether the resource exists on the server.
    public async System.Threading.Tasks.Task<bool> ha(String resourceUri)
    {
      Ra();
      base.JR(RH().y());
      base.Cf(resourceUri);
      Es("HEAD");

      try {
        try {
          await base.Ld(3);
        }
        catch (hua) {
          // A 404 becomes false instead of an error; any other failure is rethrown.
          if (!huu.oS(qA()) && Ha(qA()).Equals("404")) return false;
          throw;
        }
      }
      finally {
        Es("");
      }

      // Only "200" counts as existing, so a 204, for example, returns false.
      return (Ha(qA()).Equals("200"));
    }

    public virtual async System.Threading.Tasks.Task o(String method, String resourceUri, String body)
    {
      try {
        Ra();
        Es(method);
        D(u);
        base.JR(RH().y());
        base.Cf(resourceUri);
        // An empty body sends no request data.
        if (body.Length > 0) {
          HT(bmr.YJ(body));
        }

        await base.Ld(2);
        // xmlReader is prepared before any response is loaded, so a non-XML response leaves the X*
        // settings with nothing from earlier requests.
        await xmlReader.Ra();

        // Only content types containing text/xml or application/xml are loaded into xmlReader.
        // When huZ reports t() as 0, it returns before loading.
        if (qL().Contains("text/xml") || qL().Contains("application/xml")) {
          huZ document = new huZ();
          document.I(bmr.YX(CO()));
          if (document.t() == 0) return;
          xmlReader.oA(true);
          await xmlReader.AQ(document.l());
        }
      }
      finally {
        D("");
        Es("");
        HT(hZ.bme);
      }
    }

    /// <summary>
    /// Indexed by a property's H() value in BuildProppatchBody: 0 means no operation, 1 means set
    /// and 2 means remove.
    /// </summary>
    private static string[] propertyOperations = new string[3]{"", "set", "remove"};

    protected internal hyZ RH()
    {
      // Starts from otherHeaders; callers then add their own headers, so user headers come first.
      hyZ headers = new hyZ(otherHeaders);
      // qH() is the same object that Ra clones as the hpV proxy. When its v() is non-empty, a
      // no-cache header is added.
      if (qH().v().Length > 0) {
        headers.So("Cache-Control: no-cache\r\n");
      }

      return headers;
    }

    private async System.Threading.Tasks.Task CopyOrMove(String method, String source, String destination)
    {
      hyZ headers = RH();
      // The destination goes through huu.Ao only when qf() is true; otherwise it is sent as given.
      headers.So("Destination: ").So(qf() ? huu.Ao(destination) : destination).So("\r\n");
      AppendDepthHeader(headers);

      // Overwrite: T is sent only when overwrite is set, and RR resets it to false.
      if (overwrite) headers.So("Overwrite: ").So("T").So("\r\n");
      if (lockToken.Length > 0) headers.So("If: (<").So(lockToken).So(">)\r\n");

      if (postData.Length > 0) HT(huu.AR(postData));

      Ra();
      Es(method);
      base.Cf(source);
      base.JR(headers.y());

      try {
        await base.Ld(2);
      }
      finally {
        Es("");
      }

      if (Ha(qA()).Equals("207")) {
        throw new hua(471, "Server error: " + qA());
      }
    }

    private string BuildLockBody()
    {
      string prefix;
      hyZ builder = new hyZ();

      prefix = CY();

      builder.So("<?xml version=\"1.0\" encoding=\"utf-8\"?>").So("<" + prefix + "lockinfo" + v() + ">");

      if (lockScope.Length > 0) {
        String scope = lockScope;
        // Only the standard "exclusive" and "shared" scopes get the DAV prefix; any other scope
        // text is used as the element name without change.
        if (scope.Equals("exclusive") || scope.Equals("shared")) {
          scope = prefix + scope;
        }
        builder.So("<" + prefix + "lockscope>").So("<").So(scope).So("/>").So("</" +
            prefix + "lockscope>");
      }

      if (lockType.Length > 0) {
        String type = lockType;
        if (type.Equals("write")) {
          type = prefix + type;
        }
        builder.So("<" + prefix + "locktype>").So("<").So(type).So("/>").So("</" +
            prefix + "locktype>");
      }

      // The owner element is always written, even when lockOwner is empty.
      builder.So("<" + prefix + "owner>").So("<" + prefix + "href>").So(lockOwner).So("</" +
          prefix + "href>").So("</" + prefix + "owner>");

      builder.So("</" + prefix + "lockinfo>");

      return builder.y();
    }

    protected internal virtual string CY()
    {
      String prefix = "";
      for (int i = 0; i < nly.Count; i++) {
        hCw ns = (hCw) nly[i];
        // Skips the "xmlns" default declaration that CK adds. If several prefixes are bound to
        // DAV:, the last one wins. "D" gives "D:", and no named prefix gives "".
        if (ns.B().Equals("DAV:") && ns.g().Length > 0 &&
            !ns.g().Equals("xmlns")) {
          prefix = ((hCw) nly[i]).g() + ":";
        }
      }

      return prefix;
    }

    private string BuildPropfindBody()
    {
      String prefix;
      hyZ builder = new hyZ();
      builder.So("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      prefix = CY();
      builder.So("<" + prefix + "propfind" + v() + ">");
      // With no properties the request asks for allprop; otherwise each property is listed inside
      // prop.
      if (properties.Count == 0) {
        builder.So("<" + prefix + "allprop/>");
      }
      else {
        builder.So("<" + prefix + "prop>");
        for (int i = 0; i < properties.Count; i++) {
          ul property = hC(i);
          // A property with a namespace uses that namespace's prefix, and one without uses the DAV
          // prefix. For example, "getetag" with no namespace and prefix "D:" becomes <D:getetag/>.
          builder.So("<").So(property.l().Length > 0 ? GetNamespacePrefix(property.l()) : prefix).So(property.p() +
              "/>");
        }

        builder.So("</" + prefix + "prop>");
      }

      builder.So("</" + prefix + "propfind>");

      return builder.y();
    }

    private String GetNamespacePrefix(String namespaceUri)
    {
      for (int i = 0; i < nly.Count; i++) {
        hCw ns = (hCw) nly[i];
        // Returns the first non-"xmlns" prefix bound to the URI, or "" when the URI is declared
        // only as a default namespace or not at all.
        if (ns.B().Equals(namespaceUri) && !ns.g().Equals("xmlns")) return ns.g() + ":";
      }

      return "";
    }

    private String BuildProppatchBody()
    {
      String prefix;
      hyZ builder = new hyZ();
      prefix = CY();
      builder.So("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      builder.So("<" + prefix + "propertyupdate" + v() + ">");

      bool hasOperation = false;
      for (int i = 0; i < properties.Count; i++) {
        int action = hC(i).H();
        // Properties with operation 0 are skipped, so only set or remove entries reach the body.
        if (action == 0) {
          continue;
        }
        else {
          hasOperation = true;
        }

        ul property = hC(i);
        // Each operation gets its own set or remove wrapper with a single prop inside it.
        builder.So("<" + prefix + propertyOperations[action] + ">").So("<" + prefix + "prop>").So("<").So(
            property.l().Length > 0 ? GetNamespacePrefix(property.l()) :
            prefix).So(property.p());

        // A non-empty value becomes element content; an empty value gives a self-closing element.
        if (property.r().Length > 0) {
          builder.So(">" + property.r() + "</").So(property.l().Length > 0 ? GetNamespacePrefix(property.l()) : prefix).So(property.p() + ">");
        }
        else {
          builder.So("/>");
        }

        builder.So("</" + prefix + "prop>").So("</" + prefix + propertyOperations[action] + ">");
      }

      if (!hasOperation) {
        // A body with no operations is never sent, because hua 477 is thrown first.
        throw new hua(477, "PatchProperties cannot be performed when no property operations are specified.");
      }

      builder.So("</" + prefix + "propertyupdate>");

      return builder.y();
    }

    protected internal async System.Threading.Tasks.Task A(String resourceUri, String method, String body)
    {
      Ra();
      hyZ headers = RH();
      AppendDepthHeader(headers);
      // The body string is already built by the caller, so the namespace list cleared below was
      // used for it before being cleared.
      base.JR(headers.y());
      Ja("text/xml; charset=\"utf-8\"");
      Es(method);
      base.Cf(resourceUri);
      HT(huu.AY(body));
      // Turns on feeding of response data to responseParser in V. It is turned off in finally.
      parseResponse = 1;
      // The property list is emptied through the same c call that hf uses to shrink, and
      // responseParser.fR() runs before the request, so properties parsed from this response start
      // from an empty list.
      properties.c(0);
      nly.Clear();
      responseParser.fR();

      try {
        await base.Ld(2);
      }
      finally {
        HT(hZ.bme);
        Es("");
        parseResponse = 0;
      }
    }

    protected internal void Ra()
    {
      hpV proxy = null;
      // Captures values that must outlive base.LY(): base.x(), the qD, qx and qB values, a copy of
      // the cookies and a clone of the proxy. A failed clone is ignored.
      String savedSetting = base.x();
      int savedNumber;
      String savedFirst, savedSecond;
      hyB savedCookies;
      try {
        proxy = (hpV) qH().Clone();
      }
      catch (System.Exception ) {
      }

      savedNumber = qD();
      savedFirst = qx();
      savedSecond = qB();

      savedCookies = new hyB();
      savedCookies.AddRange(CD());

      // Reset happens between capture and restore; user and password are then restored from this
      // class's own fields.
      base.LY();
      O(savedSetting);
      base.Lq(user);
      base.LV(password);

      Hs(savedNumber);
      HG(savedFirst);
      Hx(savedSecond);

      EG(savedCookies);
      // The proxy is restored only when the clone succeeded.
      if (proxy != null) Hq(proxy);
    }

    public override void V(int direction, long bytesTransferred, byte[] data)
    {
      if (eventSink != null) {
        // FireTransfer gets the byte count both as given and as converted by iez[direction].p.
        eventSink.FireTransfer(direction, bytesTransferred, iez[direction].p(bytesTransferred), data);

        try {
          // Feeding the parser sits inside the eventSink check, so it happens only when an hxw
          // owner exists. It also needs direction 1, parseResponse 1 and a value from Ha(qA())
          // that starts with "2".
          if ((direction == 1) && (parseResponse == 1) && Ha(qA()).StartsWith("2", StringComparison.Ordinal)) {
            try {
              string text = huu.AK(data);
              responseParser.fa(text);
            } catch (hua ex) {
              // A parser failure is passed to the V(hua) overload instead of ending the transfer.
              V(ex);
            }
          }
        }
        catch (hua) {
            // do nothing
        }
      }
    }

    public override void K(string connectionEvent, int statusCode, string description, string extra)
    {
      eventSink?.FireConnectionStatus(connectionEvent, statusCode, description);
    }

    public override async System.Threading.Tasks.Task V(int statusCode, string description)
    {
      if (eventSink != null) {
        eventSink.FireConnected(statusCode, description);
      }
    }

    public override async System.Threading.Tasks.Task i(int statusCode, string description)
    {
      await base.i(statusCode, description);

      if (eventSink != null) {
        eventSink.FireDisconnected(statusCode, description);
      }
    }

    public override void R(string field, string value)
    {
      // Header events fire only while bms is null; the SetCookie forwarder below uses the same
      // check.
      if (eventSink != null && bms == null) {
        eventSink.FireHeader(field, value);
      }
    }

    public override void N(string location, bool[] accept)
    {
      if (eventSink != null) {
        eventSink.FireRedirect(location, accept);
      }
    }

    public override void G(string httpVersion, int statusCode, string statusDescription)
    {

      if (eventSink != null) {
        eventSink.FireStatus(httpVersion, statusCode, statusDescription);
      }

    }

    public override void b(int logLevel, string message, string logType)
    {
      if (eventSink != null) {
        eventSink.FireLog(logLevel, message, logType);
      }
    }

    public override void JN(int direction)
    {
      if (eventSink != null) {
        eventSink.FireStartTransfer(direction);
      }
    }

    public override void Jz(int direction)
    {
      if (eventSink != null) {
        eventSink.FireEndTransfer(direction);
      }
    }

    public override void T(int errorCode, string description)
    {
      if (eventSink != null) {
        eventSink.FireError(errorCode, description);
      }
    }

    public override void X(string name, string value, string expires, string domain, string path, bool secure)
    {
      if (eventSink != null && bms == null) {
        eventSink.FireSetCookie(name, value, expires, domain, path, secure);
      }
    }

    public void E(string name, string value)
    {
      if (eventSink != null) {
        eventSink.FireResourceProperties(name, value);
      }
    }

    public virtual void s(String resourceUri, String displayName, String contentLanguage, long contentLength, String contentType, String lastModified, bool isDir)
    {
      // Example: with maxResources 2, the third listed resource is not stored, but its DirList
      // event still fires.
      if (maxResources == -1 || (maxResources > 0 && resources.Count < maxResources)) {
        ui resource = new ui(resourceUri, displayName, contentLanguage, contentLength, contentType, lastModified,
            isDir);
        resources.Add(resource);
      }

      // Holds the content length of the most recent listed resource, even one that was not stored,
      // and is read through the DirListContentLength setting.
      dirListContentLength = (contentLength.ToString() ?? "");

      if (eventSink != null) {
        eventSink.FireDirList(resourceUri, displayName, contentLanguage, contentLength, contentType, lastModified);
      }
    }
  }
}
