/*
 * Holds an Atom feed model made of a Xrj feed, a Xrk list of XrG entries and a namespace list. It
 * parses XML into that model and serializes it back, and it sends requests through base methods
 * with Slug and content-type headers. Incoming bytes pass through AA, which resets state with IT,
 * strips a UTF-8 BOM and hands the text to ParseXml. ParseXml loads the text into trv and walks
 * /feed or a lone /entry into the model. IX rebuilds data with BuildFeed only while the feed or
 * some entry is flagged as modified. B parses the replies of t and s, and the event overrides
 * forward to owner only when the component is a VwO.
 */
using norviNor;
using System;
using System.IO;

namespace norviNor
{
    internal sealed class XrT : Xzs
  {
    private VOe namespaces = new VOe();
    private Xrj feed = new Xrj();
    private Xrk entries = null;
    private XrG entry = new XrG();
    /// <summary>
    /// Holds either the last received bytes or the last built feed, so IX can return it without
    /// rebuilding.
    /// </summary>
    private byte[] data = VOn.wjw;
    protected internal Vwi trv = null;
    protected internal Vwi B = null;
    private string inputFile = "";
    private string slug = "";
    private string otherHeaders = "";
    private string contentType = "";
    /// <summary>
    /// A value of -1 means no cap on entries kept while parsing; TV changes it through the
    /// "MaxEntries" setting.
    /// </summary>
    private int maxEntries = -1;
    /// <summary>
    /// Stays null unless the component is a VwO, in which case every event override below does
    /// nothing.
    /// </summary>
    private VwO owner = null;

    /// <summary>
    /// trv and B must be created before IT runs, because IT calls methods on both; a VOw thrown by
    /// IT here is swallowed.
    /// </summary>
    public XrT(object component, object context) : base(component, context)
    {
      if (component is VwO) owner = (VwO)component;
      WQ(0L);
      trv = new Vwi(this, context);
      B = new Vwi(this, context);
      ((VOn)this).u.F("UTF-8");
      try
      {
        IT();
      } 
      catch (VOw ) 
      {
      }
    }

    public override void Jz(bool disposing)
    {
      if (trv != null)
      {
        trv.Dispose();
      }
      if (trv != null)
      {
        B.Dispose();
      }
      base.Jz(disposing);
    }

    /// <summary>
    /// Rebuilds feed and entries from scratch, so a feed set earlier through w is dropped; entries
    /// is bound to the new feed's g() node.
    /// </summary>
    public override void IT()
    {
      feed = new Xrj();
      entries = new Xrk(feed.g());
      entry = new XrG();
      this.data = VOn.wjw;
      namespaces.Clear();
      trv.Xf();
      trv.cv(true);
      B.Xf();
      B.cv(true);
      trv.Bv("http://www.w3.org/2005/Atom");
      B.Bv("http://www.w3.org/2005/Atom");
    }

    /// <summary>
    /// Replaces the whole model: the content goes through VOf.O and is then parsed by AA.
    /// </summary>
    public void m(byte[] content)
    {
      AA(VOf.O(content));
    }
    
    /// <summary>
    /// When BuildFeed throws VOw, data becomes the error text from ex.h() encoded with u.iu, and
    /// that is what is returned.
    /// </summary>
    public byte[] IX()
    {
      if (IsModified())
      {
        try
        {
          BuildFeed();
        }
        catch (VOw ex)
        {
          this.data = ((VOn)this).u.iu(ex.h());
        }
      }
        return this.data;
    }

    /// <summary>
    /// Returns false only when the feed flag and every entry flag are clear, which includes the
    /// case of an empty entry list.
    /// </summary>
    private bool IsModified()
    {
      if (feed.tsd) return true; else
      {
        for (int index = 0; index < entries.m(); index++) if (((XrG)entries.P(index)).tsg) return true;
        return false;
      }
    }

    private void SetModified(bool modified)
    {
      feed.tsd = modified;
      for (int index = 0; index < entries.m(); index++) ((XrG)entries.P(index)).tsg = modified;
    }

    public VOe Iy()
    {
      return namespaces;
    }
    
    public Xrj ID()
    {
      return feed;
    }

    /// <summary>
    /// Flags the new feed as modified so that the next IX serializes it.
    /// </summary>
    public void w(Xrj value)
    {
      feed = value;
      feed.tsd = true;
    }

    public override void Tr(string value)
    {
      contentType = value;
    }

    public override string Iu()
    {
      return contentType;
    }

    public VOe IK()
    {
      return entries;
    }

    public override void Te(string value)
    {
      this.otherHeaders = VOf.Q(value);
    }

    public override string Ip()
    {
      return this.otherHeaders;
    }

    public string Iq()
    {
      return slug;
    }

    public void P(string value)
    {
      slug = value;
    }

    public XrG Io()
    {
      return entry;
    }

    public void Y(XrG value)
    {
      entry = value;
    }

    public string IL()
    {
      return inputFile;
    }

    public void N(string value)
    {
      inputFile = value;
    }

    /// <summary>
    /// For "MaxEntries", returns the current cap as text when setting.Q() is true, otherwise stores
    /// setting.k() and returns ""; other settings go to the base.
    /// </summary>
    protected internal override string TV(VOd setting)
    {
      if (setting.m("MaxEntries"))
      {
        if (setting.Q()) return maxEntries.ToString() ?? "";
        maxEntries = setting.k();
      }
      else
      {
        return base.TV(setting);
      }
      return "";
    }

    /// <summary>
    /// Duplicates are not checked; BuildFeed emits namespaces in the order they were added.
    /// </summary>
    public void c(string prefix, string namespaceUri)
    {
      namespaces.Add(new Vwd(namespaceUri, prefix));
    }

    /// <summary>
    /// Headers and content type must be applied before uu is called, and the body is set to VOn.wjw
    /// first.
    /// </summary>
    public void g(string url)
    {
      BuildHeaders();
      base.Tr(contentType);
      this.hG(VOn.wjw);
      uu(url);
    }

    /// <summary>
    /// Parses otherHeaders and adds a Slug line only when slug is set; for example, slug "a"
    /// appends "Slug: a\r\n".
    /// </summary>
    private void BuildHeaders()
    {
      Vhw headers = new Vhw(this.otherHeaders);
      if (slug.Length > 0)
      {
          headers.DJ("Slug: " + slug + "\r\n");
      }
      base.Te(headers.w());
    }

    /// <summary>
    /// Paths that start with "/" must start with "/feed/" or "/entry/", otherwise the call fails
    /// with 501; trv is bound to feed.g() on first use.
    /// </summary>
    public string l(string path)
    {
      if (trv.vup == null) trv.N(feed.g());
      if (path.StartsWith("/", System.StringComparison.Ordinal))
      {
        if (!path.StartsWith("/feed/", System.StringComparison.Ordinal) && !path.StartsWith("/entry/", System.StringComparison.Ordinal))
        {
          throw new VOw(501, "Invalid property name");
        }
      }
      string attributeName = "";
      string value;
      // "/feed/link@href" splits into path "/feed/link" and attribute "href". If the first @
      // directly follows "[", as in "link[@rel='x']@href", that @ belongs to a predicate and the
      // next @ is used; with no second @, the path is kept whole.
      if (path.IndexOf("@", System.StringComparison.Ordinal) > 0)
      {
        int atIndex = path.IndexOf("@", System.StringComparison.Ordinal);
        if (VOf.i(path, atIndex - 1, atIndex) == "[")
        {
          if (path.IndexOf("@", atIndex + 1, System.StringComparison.Ordinal) > atIndex)
          {
            atIndex = path.IndexOf("@", atIndex + 1, System.StringComparison.Ordinal);
            attributeName = VOf.Uy(path, atIndex + 1);
            path = VOf.i(path, 0, atIndex);
          }
        }
        else
        {
          attributeName = VOf.Uy(path, atIndex + 1);
          path = VOf.i(path, 0, atIndex);
        }
      }
      try
      {
        // Any failure while navigating is reported as 501 instead of the original exception.
        trv.cK(path);
      }
      catch (System.Exception) 
      {
        throw new VOw(501, "Invalid property name");
      }
      value = "";
      if (attributeName.Length > 0)
      {
        Vsz attribute = FindAttribute(trv.u, attributeName);
        if (attribute == null) 
        {
          throw new VOw(501, "Invalid property name");
        }
        value = attribute.pX();
      }
      else value = trv.Xz();
      // Resets trv to the root so that the next lookup does not start from the node just read.
      trv.cK("/");
      return value;
    }
    
    /// <summary>
    /// Linear search by exact pT() name that returns the first match, or null when none matches.
    /// </summary>
    private Vsz FindAttribute(VOe attributes, string name)
    {
      for (int index = 0; index < attributes.Count; index++)
      {
        if (((Vsz)attributes[index]).pT().Equals(name)) return (Vsz)attributes[index];
      }
      return null;
    }

    /// <summary>
    /// The reply is always stored in data; it is parsed into the model only when a content-type
    /// header matches application/atom+xml.
    /// </summary>
    public void j(string url)
    {
      BuildHeaders();
      base.Tr(contentType);
      up(url);
      this.data = TF();
      for (int index = 0; index < udd.Count; index++)
      {
        XzV header = (XzV)udd[index];
        if (header != null && VOf.UO(header.g(), "content-type"))
        {
          if (VOf.UO(header.i(), "application/atom+xml"))
          {
            AA(TF());
          }
        }
      }
    }
    
    /// <summary>
    /// Priority order: an explicit contentType first, then the extension of an existing input file,
    /// and then application/atom+xml when no input file is set. An unlisted extension leaves the
    /// base type unchanged. "photo.JPG" gives "jpg" and so image/jpg; a name with no dot uses the
    /// whole name as its extension.
    /// </summary>
    private void SetRequestContentType()
    {
      if (contentType.Length > 0)
      {
        base.Tr(contentType);
      }
      else if (inputFile.Length > 0 && new VOO(inputFile).E())
      {
        string extension = VOf.Uy(inputFile, inputFile.LastIndexOf('.') + 1).ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if (extension.Equals("htm")) base.Tr("text/html");
        else if (extension.Equals("txt")) base.Tr("text/plain");
        else if (extension.Equals("jpg")) base.Tr("image/jpg");
        else if (extension.Equals("gif")) base.Tr("image/gif");
        else if (extension.Equals("bmp")) base.Tr("image/bmp");
        else if (extension.Equals("png")) base.Tr("image/png");
        else if (extension.Equals("exe")) base.Tr("application/stream");
      }
      else if (inputFile.Length > 0)
      {
        // The input file does not exist here, so contentType is empty and is passed as it is.
        base.Tr(contentType);
      }
      else
      {
        base.Tr("application/atom+xml");
      }
    }

    /// <summary>
    /// With an input file, the file must exist (error 303), is attached through E for the uS call,
    /// and is detached afterwards.
    /// </summary>
    public void t(string url)
    {
      BuildHeaders();
      SetRequestContentType();
      if (inputFile.Length > 0)
      {
        if (!new VOO(inputFile).E())
        {
          throw new VOw(303, "Cannot find file \"" + inputFile + "\".");
        }
        E(inputFile);
        this.hG(VOn.wjw);
        uS(url);
        E("");
      }
      else
      {
        EnsureAtomNamespace();
        // Without an input file, the current entry is serialized with a copy of the namespaces as
        // the body.
        entry.l((VOe)namespaces.Clone());
        VOT body = new VOT();
        entry.Hl(body);
        this.hG(body.SC());
        uS(url);
        // The reply is parsed into B, and entry and the single list item become two separate XrG
        // objects built from the same reply node.
        B.Gc(((VOn)this).u.A(TF()));
        entry = new XrG(B.vup, B.vup.t(), -1, B.Xy());
        entries.Clear();
        entries.Add(new XrG(B.vup, B.vup.t(), -1, B.Xy()));
      }
      this.data = TF();
    }

    /// <summary>
    /// Follows the same steps as t, but sends through uy instead of uS.
    /// </summary>
    public void s(string url)
    {
      BuildHeaders();
      SetRequestContentType();
      if (inputFile.Length > 0)
      {
        if (!new VOO(inputFile).E())
        {
          throw new VOw(303, "Cannot find file \"" + inputFile + "\".");
        }
        E(inputFile);
        this.hG(VOn.wjw);
        uy(url);
        E("");
      }
      else
      {
        EnsureAtomNamespace();
        entry.l((VOe)namespaces.Clone());
        VOT body = new VOT();
        entry.Hl(body);
        this.hG(body.SC());
        uy(url);
        B.Gc(((VOn)this).u.A(TF()));
        entry = new XrG(B.vup, B.vup.t(), -1, B.Xy());
        entries.Clear();
        entries.Add(new XrG(B.vup, B.vup.t(), -1, B.Xy()));
      }
      this.data = TF();
    }

    /// <summary>
    /// "/feed/title" becomes "title"; names without a leading slash go to feed.v unchanged, and any
    /// other slash path fails with 501.
    /// </summary>
    public void N(string name, string value)
    {
      if (name.StartsWith("/", System.StringComparison.Ordinal))
      {
        if (!name.StartsWith("/feed/", System.StringComparison.Ordinal))
        {
          throw new VOw(501, "Invalid property name");
        }
        name = VOf.Uy(name, "/feed/".Length);
      }
      feed.v(name, value);
    }

    /// <summary>
    /// BuildFeed clears the modified flags, so IX returns the freshly built bytes; an IOException
    /// is reported as error 304.
    /// </summary>
    public void b(string fileName)
    {
      BuildFeed();
      try
      {
        Vhl stream = new Vhm(new Vhk(fileName));
        byte[] content = IX();
        stream.ML(content, 0, content.Length);
        stream.TT();
      }
      catch (System.IO.IOException ) 
      {
        throw new VOw(304, "Can't write to file \"" + fileName + "\".");
      }
    }

    /// <summary>
    /// Loads the file through trv and requires a /feed element. position counts every child node,
    /// not only entries, so each XrG gets its index among all siblings.
    /// </summary>
    public void Z(string fileName)
    {
      IT();
      SetModified(false);
      trv.GN(fileName);
      trv.cK("/");
      namespaces = trv.XW();
      trv.cK("/feed");
      feed.l(trv.vup);
      entries = new Xrk(trv.vup);
      Vwn node = trv.vup.l();
      int position = 0;
      for (; node != null; node = node.k())
      {
        if (VOf.UO("entry", node.U()))
        {
          // With maxEntries 2 and five entries, only the first two are kept, but position still
          // advances past the rest.
          if (maxEntries == -1 || entries.m() < maxEntries)
          {
            entries.c(new XrG(node, trv.vup, position, ""));
          }
        }
        position++;
      }
      SetModified(false);
    }

    /// <summary>
    /// Unlike j, any non-empty reply is parsed, whatever its content type.
    /// </summary>
    public void Am(string url)
    {
      BuildHeaders();
      base.Tr(contentType);
      up(url);
      this.data = TF();
      if (this.data != null && this.data.Length != 0)
      {
        AA(this.data);
      }
    }

    /// <summary>
    /// IT runs first so that nothing from the previous model survives. Content that begins with EF
    /// BB BF is decoded from offset 3 so that the BOM is not part of the XML text.
    /// </summary>
    protected internal void AA(byte[] content)
    {
      IT();
      this.data = content;
      if (VOT.w(content, Utf8Bom)) ParseXml(((VOn)this).u.E(content, Utf8Bom.Length, content.Length - Utf8Bom.Length)); else ParseXml(((VOn)this).u.A(content));
    }

    /// <summary>
    /// A root element named "entry" becomes a single entry at position 0 that uses trv.vup as both
    /// node and parent. Any other root must contain /feed, or a VOw is thrown.
    /// </summary>
    private void ParseXml(string xml)
    {
      SetModified(false);
      trv.Gc(xml);
      trv.cK("/");
      namespaces = trv.XW();
      if (trv.XD().Equals("entry"))
      {
        trv.cK("/entry");
        entries = new Xrk(trv.vup);
        entries.c(new XrG(trv.vup, trv.vup, 0, ""));
      }
      else
      {
        try
        {
          trv.cK("/feed");
        }
        catch (System.Exception) 
        {
          throw new VOw("Invalid feed: feed element not found.");
        }
        feed.l(trv.vup);
        entries = new Xrk(trv.vup);
        Vwn node = trv.vup.l();
        int position = 0;
        for (; node != null; node = node.k())
        {
          if (VOf.UO("entry", node.U()))
          {
            if (maxEntries == -1 || entries.m() < maxEntries)
            {
              entries.c(new XrG(node, trv.vup, position, ""));
            }
          }
          position++;
        }
      }
      // Clears the flags on the newly parsed entries so that IX returns the received bytes instead
      // of rebuilding them.
      SetModified(false);
    }
    
    /// <summary>
    /// Adds Atom as the default namespace unless some namespace already has the Atom URI or the
    /// default prefix.
    /// </summary>
    private void EnsureAtomNamespace()
    {
      for (int index = 0; index < namespaces.Count; index++)
      {
        Vwd ns = (Vwd)namespaces[index];
        if ("http://www.w3.org/2005/Atom".Equals(ns.l()) || XmlnsPrefix.Equals(ns.U()))
        {
          return;
        }
      }
      namespaces.Add(new Vwd("http://www.w3.org/2005/Atom", XmlnsPrefix));
    }
    
    /// <summary>
    /// Example: ("a","urn:x") is written as xmlns:a="urn:x", while the default prefix is written as
    /// xmlns="…". feed.Dg writes the child content between the tags.
    /// </summary>
    private void BuildFeed()
    {
      VOT builder = new VOT();
      builder.F("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");
      EnsureAtomNamespace();
      for (int index = 0; index < namespaces.Count; index++)
      {
        Vwd ns = (Vwd)namespaces[index];
        builder.v(" xmlns");
        if (!ns.U().Equals(XmlnsPrefix))
        {
          builder.v(":");
          builder.v(ns.U());
        }
        builder.v("=\"");
        builder.v(ns.l());
        builder.v("\"");
      }
      builder.v(">");
      feed.Dg(builder);
      builder.v("\r\n</feed>");
      this.data = builder.SC();
      SetModified(false);
    }

    public override void WS(int statusCode, string description)
    {
      if (owner != null) owner.FireConnected(statusCode, description);
    }

    /// <summary>
    /// extra is not passed on to owner.
    /// </summary>
    public override void Vq(string connectionEvent, int statusCode, string description, string extra)
    {
      if (owner != null)
      {
        owner.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    /// <summary>
    /// The base handler runs before owner is notified.
    /// </summary>
    public override void Wy(int statusCode, string description)
    {
      base.Wy(statusCode, description);
      if (owner != null)
      {
        owner.FireDisconnected(statusCode, description);
      }
    }

    public override void Ta(int direction)
    {
      if (owner != null)
      {
        owner.FireStartTransfer(direction);
      }
    }

    public override void MG(int direction, long bytesTransferred, byte[] text)
    {
      if (owner != null)
      {
        // y[direction].v(bytesTransferred) supplies the extra value passed along with the raw
        // count.
        owner.FireTransfer(direction, bytesTransferred, ((Vuh)this).y[direction].v(bytesTransferred), text);
      }
    }

    public override void Tf(int direction)
    {
      if (owner != null)
      {
        owner.FireEndTransfer(direction);
      }
    }

    public override void WD(int errorCode, string description)
    {
      if (owner != null)
      {
        owner.FireError(errorCode, description);
      }
    }

    public override void WK(string field, string value)
    {
      if (owner != null)
      {
        owner.FireHeader(field, value);
      }
    }

    public override void Wq(string location, bool[] accept)
    {
      if (owner != null)
      {
        owner.FireRedirect(location, accept);
      }
    }

    public override void q(string name, string value, string expires, string domain, string path, bool secure)
    {
      if (owner != null)
      {
        owner.FireSetCookie(name, value, expires, domain, path, secure);
      }
    }

    public override void MW(string httpVersion, int statusCode, string description)
    {
      if (owner != null)
      {
        owner.FireStatus(httpVersion, statusCode, description);
      }
    }

    public override void Mn(int logLevel, string message, string logType)
    {
      if (owner != null)
      {
        owner.FireLog(logLevel, message, logType);
      }
    }

    /// <summary>
    /// The UTF-8 byte order mark that AA checks for and skips.
    /// </summary>
    private static byte[] Utf8Bom = new byte[]{0xef, 0xbb, 0xbf};
    /// <summary>
    /// Marks the default namespace: a Vwd with this prefix is written without a ":prefix" suffix.
    /// </summary>
    private static string XmlnsPrefix = "xmlns";
  }
}
