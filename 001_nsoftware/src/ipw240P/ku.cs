/*
 * Keeps an Atom feed or single entry in memory and moves it over HTTP through inherited transfer
 * calls. Received text goes through o or z, which reset state with Nj, parse it into R and rebuild
 * dpl, dpm and dpn from the root element; entries are capped at dps unless dps is -1. Y(path)
 * reads values back by path, Y(name, value) writes feed values into dpm, and b and t serialize the
 * feed through BuildFeedData when a change flag is set. V and s send either the file named by j or
 * the pending entry dpo, then parse the response into dpq and rebuild dpo and dpn from it.
 */
using System;

namespace ipw240P {
  /// <summary>
  ///   The IPWorks Atom Publishing Protocol component.
  /// </summary>
  internal sealed partial class ku : SP {

    /// <summary>
    /// R and dpq are disposed before the base class runs its own S, and each is skipped when null.
    /// </summary>
    public override void S(bool serializing) {
      if (R != null) {
        R.Dispose();
      }

      if (dpq != null) {
        dpq.Dispose();
      }

      base.S(serializing);
    }

    /// <summary>
    /// dpn is built from the new dpm, so dpm must be replaced first; R and dpq are both
    /// reinitialized and given the Atom namespace.
    /// </summary>
    public override async System.Threading.Tasks.Task Nj() {
      dpm = new kF();
      dpn = new ka(dpm.s());
      dpo = new kQ();
      dpp = Md.bfx;
      dpl.Clear();
      await R.LU();
      R.XX(true);
      await dpq.LU();
      dpq.XX(true);
      R.l("http://www.w3.org/2005/Atom");
      dpq.l("http://www.w3.org/2005/Atom");
    }

    /// <summary>
    ///   Gets the current feed data as a byte array.
    /// </summary>
    public byte[] b() {
      // The bytes are rebuilt only when a change flag is set. A dxQ thrown while building replaces
      // dpp with bgh.i of the exception's J() value, so the caller gets bytes instead of the
      // exception.
      if (HasPendingChanges()) {
        try {
          BuildFeedData();
        }
        catch (dxQ e) {
          dpp = bgh.i(e.J());
        }
      }
      return dpp;
    }

    /// <summary>
    /// Returns true when the feed flag dpm.dqo is set or any entry in dpn has dqp set.
    /// </summary>
    private bool HasPendingChanges() {
      if (dpm.dqo) return true;
      for (int i = 0; i < dpn.V(); i++) if (((kQ)dpn.m(i)).dqp) return true;
      return false;
    }

    /// <summary>
    /// Writes the same flag to the feed and to every entry in dpn, so HasPendingChanges then
    /// reports exactly that value.
    /// </summary>
    private void SetChanged(bool changed) {
      dpm.dqo = changed;
      for (int i = 0; i < dpn.V(); i++) ((kQ)dpn.m(i)).dqp = changed;
    }

    public override void NK(string value) {
      this.y = value;
    }

    public override string yj() {
      return this.y;
    }

    public override void NL(string value) {
      // Unlike NK, the value is passed through dxa.F before it is stored. AddSlugHeader later
      // builds on it.
      this.N = dxa.F(value);
    }

    public override string yM() {
      return this.N;
    }

    /// <summary>
    /// Only the "MaxEntries" key is handled here. When headers.Dj() is true, the current dps is
    /// returned as text; otherwise dps is replaced by headers.Dp(). Every other key goes to the
    /// base class.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<string> H(dxV headers) {
      if (headers.u("MaxEntries")) {
        if (headers.Dj()) return dps.ToString() ?? "";
        dps = headers.Dp();
        return "";
      }
      return await base.H(headers);
    }

    public async System.Threading.Tasks.Task h(string prefix, string namespaceUri) {
      // Declarations are appended with no duplicate check. BuildFeedData writes them in insertion
      // order.
      dpl.Add(new dFe(namespaceUri, prefix));
    }

    public async System.Threading.Tasks.Task X(string url) {
      // The Slug line and the content type y are reapplied before each request, because the base
      // values may have been replaced by an earlier call.
      AddSlugHeader();
      base.NK(y);
      tp(Md.bfx);
      await BQ(url);
    }

    /// <summary>
    /// Works on a copy built from this.N and never changes this.N, so calling it again does not
    /// stack Slug lines. The Slug line is added only when dpr is non-empty.
    /// </summary>
    private void AddSlugHeader() {
      dSr headers = new dSr(this.N);
      if (dpr.Length > 0) {
        headers.CL("Slug: " + dpr + "\r\n");
      }
      base.NL(headers.Y());
    }

    public async System.Threading.Tasks.Task<string> Y(string path) {
      // R is seeded from dpm only when it holds nothing, so values set through Y(name, value) can
      // be read before any document is loaded.
      if (R.lvr == null) R.h(dpm.s());
      // Absolute paths must start with /feed/ or /entry/. Relative paths are passed to R
      // unchecked.
      if (path.StartsWith("/", StringComparison.Ordinal)) {
        if (!path.StartsWith("/feed/", StringComparison.Ordinal) && !path.StartsWith("/entry/", StringComparison.Ordinal)) {
          throw new dxQ(501, "Invalid property name");
        }
      }
      string attribute = "";
      int idx;
      // A trailing "@name" selects an attribute. For example, "/feed/title@type" gives path
      // "/feed/title" and attribute "type". When the text just before the first '@' is "[", as in
      // "/feed/link[@rel='x']@href", the next '@' is used instead. With no second '@', the whole
      // path is kept and no attribute is read.
      if (path.IndexOf("@", StringComparison.Ordinal) > 0) {
        idx = path.IndexOf("@", StringComparison.Ordinal);
        if (dxa.t(path, idx - 1, idx).Equals("[")) {
          if (path.IndexOf("@", idx + 1, StringComparison.Ordinal) > idx) {
            idx = path.IndexOf("@", idx + 1, StringComparison.Ordinal);
            attribute = dxa.sa(path, idx + 1);
            path = dxa.t(path, 0, idx);
          }
        }
        else {
          attribute = dxa.sa(path, idx + 1);
          path = dxa.t(path, 0, idx);
        }
      }

      try {
        // Any failure to position R is reported as the same 501 error as a bad prefix.
        R.XW(path);
      }
      catch (Exception) {
        throw new dxQ(501, "Invalid property name");
      }

      string result;
      if (attribute.Length > 0) {
        daI item = FindItem(R.lvq, attribute);
        if (item == null) {
          throw new dxQ(501, "Invalid property name");
        }
        result = item.q();
      }
      else result = R.Wx();
      // R is moved back to the root so that the next lookup starts there.
      R.XW("/");
      return result;
    }

    /// <summary>
    /// Linear search by k(). It returns the first match, or null when no item matches.
    /// </summary>
    private daI FindItem(dSJ items, string name) {
      for (int i = 0; i < items.Count; i++) {
        if (((daI)items[i]).k().Equals(name)) return (daI)items[i];
      }
      return null;
    }

    public async System.Threading.Tasks.Task m(string url) {
      AddSlugHeader();
      base.NK(y);
      // The response is parsed only when a content-type header equals the Atom media type. dpp
      // holds the raw body either way.
      await BD(url);
      dpp = EL();
      for (int i = 0; i < fzy.Count; i++) {
        SH header = (SH)fzy[i];
        if (header != null && dxa.sF(header.BW(), "content-type")) {
          if (dxa.sF(header.BS(), "application/atom+xml")) {
            z(EL());
          }
        }
      }
    }

    /// <summary>
    /// Priority order: an explicit y; then the extension of an existing file j; then y again when j
    /// names a missing file; then the Atom type. For example, "photo.JPG" is lowercased to "jpg"
    /// and gives "image/jpg". Extensions not listed leave the base content type as it was.
    /// </summary>
    private void ApplyContentType() {
      if (this.y.Length > 0) {
        base.NK(this.y);
      }
      else if (j.Length > 0 && new dxL(j).n()) {
        string ext = dxa.sa(j, j.LastIndexOf('.') + 1).ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if (ext.Equals("htm")) base.NK("text/html");
        else if (ext.Equals("txt")) base.NK("text/plain");
        else if (ext.Equals("jpg")) base.NK("image/jpg");
        else if (ext.Equals("gif")) base.NK("image/gif");
        else if (ext.Equals("bmp")) base.NK("image/bmp");
        else if (ext.Equals("png")) base.NK("image/png");
        else if (ext.Equals("exe")) base.NK("application/stream");
      }
      else if (j.Length > 0) {
        base.NK(this.y);
      }
      else {
        base.NK("application/atom+xml");
      }
    }

    public async System.Threading.Tasks.Task V(string url) {
      AddSlugHeader();
      ApplyContentType();
      // File branch: a missing file raises 303. The file name is set through cQ.t before BT and
      // cleared afterwards.
      if (j.Length > 0) {
        if (!new dxL(j).n()) {
          throw new dxQ(303, "Cannot find file \"" + j + "\".");
        }
        ((cQ)this).t(j);
        tp(Md.bfx);
        await BT(url);
        ((cQ)this).t("");
      }
      else {
        EnsureAtomNamespace();
        // The current namespace list is handed to dpo as a Clone, then dpo is serialized as the
        // request body.
        dpo.X((dSJ)dpl.Clone());
        dxo writer = new dxo();
        dpo.V(writer);
        tp(writer.Dj());
        await BT(url);
        // The server's reply is parsed into dpq. dpo and dpn are then replaced by an entry built
        // from its root, so dpn holds only that returned entry.
        await dpq.fI(bgh.c(EL()));
        dpo = new kQ(dpq.lvr, dpq.lvr.EW(), -1, dpq.WL());
        dpn.Clear();
        dpn.Add(new kQ(dpq.lvr, dpq.lvr.EW(), -1, dpq.WL()));
      }
      dpp = EL();
    }

    /// <summary>
    /// Same flow as V, but the request is sent through BW instead of BT.
    /// </summary>
    public async System.Threading.Tasks.Task s(string url) {
      AddSlugHeader();
      ApplyContentType();
      if (j.Length > 0) {
        if (!new dxL(j).n()) {
          throw new dxQ(303, "Cannot find file \"" + j + "\".");
        }
        ((cQ)this).t(j);
        tp(Md.bfx);
        await BW(url);
        ((cQ)this).t("");
      }
      else {
        EnsureAtomNamespace();
        dpo.X((dSJ)dpl.Clone());
        dxo writer = new dxo();
        dpo.V(writer);
        tp(writer.Dj());
        await BW(url);
        await dpq.fI(bgh.c(EL()));
        dpo = new kQ(dpq.lvr, dpq.lvr.EW(), -1, dpq.WL());
        dpn.Clear();
        dpn.Add(new kQ(dpq.lvr, dpq.lvr.EW(), -1, dpq.WL()));
      }
      dpp = EL();
    }

    public async System.Threading.Tasks.Task Y(string name, string value) {
      // Only the /feed/ prefix is accepted and stripped; for example, "/feed/title" becomes
      // "title". /entry/ paths are rejected here, unlike in the reader.
      if (name.StartsWith("/", StringComparison.Ordinal)) {
        if (!name.StartsWith("/feed/", StringComparison.Ordinal)) {
          throw new dxQ(501, "Invalid property name");
        }
        name = dxa.sa(name, "/feed/".Length);
      }
      dpm.e(name, value);
    }

    public async System.Threading.Tasks.Task t(string fileName) {
      // The build clears every change flag, so the b call below returns the new dpp without
      // building again. An IOException becomes error 304.
      BuildFeedData();
      try {
        dSy stream = new dSQ(new dSx(fileName));
        byte[] data = b();
        await stream.Bj(data, 0, data.Length);
        stream.yD();
      }
      catch (System.IO.IOException) {
        throw new dxQ(304, "Can't write to file \"" + fileName + "\".");
      }
    }

    public async System.Threading.Tasks.Task o(string text) {
      await Nj();
      SetChanged(false);
      await R.fa(text);
      R.XW("/");
      dpl = R.Ly();
      R.XW("/feed");
      dpm.i(R.lvr);
      dpn = new ka(R.lvr);
      dFJ cur = R.lvr.EC();
      int entryCount = 0;
      while (cur != null) {
        // entryCount counts every child, not just entries. For example, children title, entry,
        // link, entry give the entries indices 1 and 3.
        if (dxa.sF("entry", cur.Ey())) {
          if (dps == -1 || dpn.V() < dps) {
            dpn.b(new kQ(cur, R.lvr, entryCount, ""));
          }
        }
        entryCount++;
        cur = cur.ET();
      }
      SetChanged(false);
    }

    /// <summary>
    /// Unlike m, any non-empty response is parsed, whatever its content type.
    /// </summary>
    public async System.Threading.Tasks.Task A(string url) {
      AddSlugHeader();
      base.NK(y);
      await BD(url);
      dpp = EL();
      if (dpp != null && dpp.Length != 0) {
        z(dpp);
      }
    }

    protected internal void z(byte[] data) {
      // State is reset through Nj before the new bytes are stored.
      dSN.b(Nj());
      dpp = data;
      // When dxo.q matches the start of the data against f, the first f.Length bytes are skipped
      // before the text is converted.
      if (dxo.q(data, f)) ParseDocument(bgh.X(data, f.Length, data.Length - f.Length));
      else ParseDocument(bgh.c(data));
    }

    private void ParseDocument(string text) {
      SetChanged(false);
      R.fW(text);
      R.XW("/");
      dpl = R.Ly();
      // An entry root yields a single entry at index 0, and dpm keeps the defaults from Nj. Any
      // other root must be feed, or a dxQ is thrown.
      if (R.WW().Equals("entry")) {
        R.XW("/entry");
        dpn = new ka(R.lvr);
        dpn.b(new kQ(R.lvr, R.lvr, 0, ""));
      }
      else {
        try {
          R.XW("/feed");
        }
        catch (Exception) {
          throw new dxQ("Invalid feed: feed element not found.");
        }
        dpm.i(R.lvr);
        dpn = new ka(R.lvr);
        int entryCount = 0;
        for (dFJ cur = R.lvr.EC(); cur != null; cur = cur.ET()) {
          if (dxa.sF("entry", cur.Ey())) {
            if (dps == -1 || dpn.V() < dps) {
              dpn.b(new kQ(cur, R.lvr, entryCount, ""));
            }
          }
          entryCount++;
        }
      }
      SetChanged(false);
    }

    /// <summary>
    /// Passes when any declaration uses the Atom namespace or the prefix U. Otherwise Atom is added
    /// under U, which BuildFeedData writes as the bare default namespace.
    /// </summary>
    private void EnsureAtomNamespace() {
      for (int i = 0; i < dpl.Count; i++) {
        dFe ns = (dFe)dpl[i];
        if ("http://www.w3.org/2005/Atom".Equals(ns.g()) || U.Equals(ns.X())) {
          return;
        }
      }
      dpl.Add(new dFe("http://www.w3.org/2005/Atom", U));
    }

    private void BuildFeedData() {
      dxo writer = new dxo();
      // Prefix "dc" is written as xmlns:dc="…", while prefix U is written as plain xmlns="…". The
      // body comes from dpm.SU.
      writer.P("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");
      EnsureAtomNamespace();
      for (int i = 0; i < dpl.Count; i++) {
        dFe ns = (dFe)dpl[i];
        writer.R(" xmlns");
        if (!ns.X().Equals(U)) {
          writer.R(":");
          writer.R(ns.X());
        }
        writer.R("=\"");
        writer.R(ns.g());
        writer.R("\"");
      }
      writer.R(">");
      dpm.SU(writer);
      writer.R("\r\n</feed>");
      dpp = writer.Dj();
      // Clearing the flags stops b from rebuilding until a value changes again.
      SetChanged(false);
    }

    #region Event Handlers

    /// <summary>
    /// Each handler below forwards to i only when it is set; otherwise the event is dropped.
    /// </summary>
    public override async System.Threading.Tasks.Task G(int scheme, string term) {
      if (i != null) i.V(scheme, term);
    }

    /// <summary>
    /// The login argument is not passed on.
    /// </summary>
    public override void W(string subject, int errorCode, string errorDescription, string login) {
      if (i != null)
        i.k(subject, errorCode, errorDescription);
    }

    public override async System.Threading.Tasks.Task a(int scheme, string term) {
      // The base handler is awaited before i is notified.
      await base.a(scheme, term);
      if (i != null) i.S(scheme, term);
    }

    public override void NZ(int rowEventParam) {
      if (i != null) i.B(rowEventParam);
    }

    public override async System.Threading.Tasks.Task G(int rowEventParam, long lastWriteParam, byte[] buffer) {
      // The value handed to i is looked up from gyl by the row index, using lastWriteParam.
      if (i != null) i.O(rowEventParam, lastWriteParam, gyl[rowEventParam].J(lastWriteParam), buffer);
    }

    public override void yU(int httpVersion) {
      if (i != null) i.k(httpVersion);
    }

    public override void FireError(int errorCode, string description) {
      if (i != null) i.X(errorCode, description);
    }

    public override void K(string connectionEvent, string statusLine) {
      if (i != null) i.y(connectionEvent, statusLine);
    }

    public override void L(string direction, bool[] passwordFlag) {
      if (i != null) i.k(direction, passwordFlag);
    }

    public override void M(string payload, string subject, string keywords, string messageCats, string attachmentPaths, bool tooBig) {
      if (i != null) i.h(payload, subject, keywords, messageCats, attachmentPaths, tooBig);
    }

    public override void r(string subject, int statusCode, string description) {
      if (i != null) i.e(subject, statusCode, description);
    }

    public override void O(int rowEventParam, string category, string action) {
      if (i != null) i.B(rowEventParam, category, action);
    }

    #endregion

    /// <summary>
    /// f is the byte prefix that z checks for. U is the prefix value that BuildFeedData treats as
    /// the default namespace.
    /// </summary>
    static ku() {
      f = new byte[] {0xEF, 0xBB, 0xBF};
      U = "xmlns";
    }
  }
}
