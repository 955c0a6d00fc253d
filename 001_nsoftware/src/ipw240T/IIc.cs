using System;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;
namespace ipw240T {
internal sealed class IIc : DR, IbL, IFY {
  // Static constructor, creates the static tables describing
  // the elements of the channel and of the items.
  private static string[] versionNames;
  /// <summary>
  /// Runs parallel to versionNames by index.
  /// </summary>
  private static int[] versionFlags;
  private static System.Collections.Hashtable channelElements;
  private static System.Collections.Hashtable channelAttributes;
  private static System.Collections.Hashtable itemAttributes;
  private static System.Collections.Hashtable itemElements;
  /// <summary>
  /// Fills the lookup tables once per type. Keys for image and textInput children are slash paths
  /// such as "image/url", which is the element part SplitPath produces for "channel/image/url".
  /// </summary>
  static IIc() {
    versionNames = new string[4]{"","0.91","0.92","2.0" };
    versionFlags = new int[4]{0,1,2,4 };
    channelElements = new System.Collections.Hashtable();
    channelAttributes = new System.Collections.Hashtable();
    itemAttributes = new System.Collections.Hashtable();
    itemElements = new System.Collections.Hashtable();
    Ig.y(channelElements,"title",new IIw(1,1));
    Ig.y(channelElements,"link",new IIw(1,1));
    Ig.y(channelElements,"description",new IIw(1,1));
    Ig.y(channelElements,"language",new IIw(1,1));
    Ig.y(channelElements,"copyright",new IIw(1,0));
    Ig.y(channelElements,"managingEditor",new IIw(1,0));
    Ig.y(channelElements,"webMaster",new IIw(1,0));
    Ig.y(channelElements,"pubDate",new IIw(1,0));
    Ig.y(channelElements,"lastBuildDate",new IIw(1,0));
    Ig.y(channelElements,"docs",new IIw(1,0));
    Ig.y(channelElements,"ttl",new IIw(4,0));
    Ig.y(channelElements,"generator",new IIw(4,0));
    Ig.y(channelElements,"rating",new IIw(1,0));
    Ig.y(channelElements,"skipHours",new IIw(1,0));
    Ig.y(channelElements,"skipDays",new IIw(1,0));
    Ig.y(channelElements,"category",new IIw(4,0));
    Ig.y(channelElements,"cloud",new IIw(2,0));
    Ig.y(channelElements,"image/description",new IIw(1,1));
    Ig.y(channelElements,"image/url",new IIw(1,1));
    Ig.y(channelElements,"image/title",new IIw(1,1));
    Ig.y(channelElements,"image/link",new IIw(1,1));
    Ig.y(channelElements,"image/width",new IIw(1,0));
    Ig.y(channelElements,"image/height",new IIw(1,0));
    Ig.y(channelElements,"textInput/title",new IIw(1,1));
    Ig.y(channelElements,"textInput/description",new IIw(1,1));
    Ig.y(channelElements,"textInput/name",new IIw(1,1));
    Ig.y(channelElements,"textInput/link",new IIw(1,1));
    Ig.y(itemElements,"title",new IIw(1,1));
    Ig.y(itemElements,"description",new IIw(1,1));
    Ig.y(itemElements,"link",new IIw(1,0));
    Ig.y(itemElements,"author",new IIw(4,0));
    Ig.y(itemElements,"comments",new IIw(4,0));
    Ig.y(itemElements,"pubDate",new IIw(4,0));
    Ig.y(itemElements,"source",new IIw(2,0));
    Ig.y(itemElements,"category",new IIw(2,0));
    Ig.y(itemElements,"guid",new IIw(4,0));
    Ig.y(itemElements,"enclosure",new IIw(2,0));
    return;
  }
  //
  // Member fields
  //
  // Channel element.
  private IIP channel = new IIP();
  // Channel attributes
  private IEE rssAttributes = new IEE();
  // Item Container.
  private IEE items = new IEE();
  // Used to adjust how many items this component
  // will add to the Items Collection.
  private int maxItems = - 1;
  // Version of RSS to generate.
  private int rssVersion = 0;
  // Prolog for created document.
  private string xmlProlog = "";
  // Byte array used to store the xml being parsed.
  private byte[] feedData = ipw240T.IL.bea;
  // Set when the feed must be regenerated.
  private bool changed = false;
  // XML parser used to read incoming feeds.
  private IRZ xmlParser = null;
  // Internal http for retrieving remote files
  // The object for interacting with the remote host.
  private tD http = null;
  // Check content-type before parsing
  private bool checkContentType = true;
  // Receiver of the fired events.
  private IvX events = null;
  /// <summary>
  /// Value format passed to modified items in BuildFeed. J accepts only 0 or 1.
  /// </summary>
  public int ihb = 0;
  //
  // {Public} Methods
  //
  public IIc(object owner,object context) : base (owner,context)
  {
    // Stays null when the owner does not implement IvX, and every Fire call below checks for that.
    events = owner as IvX;
    Wq(0L);
    // The parser gets this instance as its handler, so its callbacks arrive at the handler methods
    // at the end of this class.
    xmlParser = new IRZ(this,context);
    // UTF-8 is the default text encoding until ParseFeed finds an encoding in a prolog.
    bem.i("UTF-8");
    http = new tD(this,context);
    try {
      // Runs the asynchronous reset synchronously. An IKZ from the reset is swallowed so
      // construction still succeeds.
      IoU.C(this.It());
    }
    catch (IKZ) {
    }
  }
 /// <summary>
 /// Disposes the parser and the HTTP helper before the base class.
 /// </summary>
 public override void j(bool disposing) {
    if (xmlParser != null) xmlParser .Dispose();
    if (http != null) http .Dispose();
    base.j (disposing);
  }

  #region "Assignment methods"
  // Assignment methods for the several types of
  // properties this component has.
  public void o(string feed) {
    // The string is converted to bytes and parsed at once, which replaces the whole current model.
    feedData = IKq.Vi(feed);
    this.ParseFeed();
  }
  // Returns the feed as an xml string.
  public string S() {
    // When nothing is dirty, the stored bytes are decoded as they are, so parsed text comes back
    // unchanged.
    if (this.NeedsRebuild()) {
      // This method will raise an exception
      // if invalid data is contained in
      // the component. In that case
      // the error text will be returned.
      try {
        BuildFeed();
      }
      catch (IKZ ex) {
        // On a build error the error text becomes the feed data. changed is still set, so the next
        // call tries to build again.
        feedData = IKq.Vi(ex.g());
      }
    }
    return bem.h(feedData);
  }

  // This method determines if the feed must be
  // regenerated.
  private bool NeedsRebuild() {
    if (this.changed== true) {
      return true;
    } else {
      for (int i = 0; i < this.items.Count; i++) {
        // A dirty item forces a rebuild even when the feed-level flag is clear.
        if (this.GetItem(i).I) return true;
      }
      return false;
    }
  }

  //
  public void V(int version) {
    // The range matches the indexes of versionNames, 0 to 3.
    if (version < 0 || version > 3) {
      throw new IKZ(230,"Invalid RSS version.");
    }
    rssVersion = version;
    this.changed = true;
  }
  public int w() {
    return rssVersion;
  }

  public IRt C(int index) {
    N(index);
    return(IRt)rssAttributes[index];
  }

  /// <summary>
  /// Rejects indexes outside the attribute list with error 232. A null slot is filled with a new
  /// IRt, so callers of C never get null.
  /// </summary>
  internal void N(int index) {
    if (index < 0 || index >= rssAttributes.Count) {
      throw new IKZ(232,"Invalid array index.");
    }
    if (rssAttributes[index] == null) {
      rssAttributes.p(new IRt(),index);
    }
  }
  //
  //
  public IEE J() {
    return this.rssAttributes;
  }
  //
  public IIP r() {
    return this.channel;
  }
  //
  public void x(IIP value) {
    this.channel = value;
  }

  // Accessing the items array.
  public IEE p() {
    return this.items;
  }

  public int A() {
    return this.items.Count;
  }

  /// <summary>
  /// Shared bounds check for GetItem. It throws the same 232 error as N.
  /// </summary>
  private void CheckItemIndex(int index) {
    if (index < 0 || index >= this.items.Count) {
      throw new IKZ(232,"Invalid array index.");
    }
  }

  private IIM GetItem(int index) {
    CheckItemIndex(index);
    return (IIM)this.items[index];
  }

  public void J(int format) {
    if (format == 0 || format == 1) {
      this.ihb = format;
    }
    else throw new IKZ(202,"Invalid value for ValueFormat.");
  }

  public int T() {
    return this.ihb;
  }
  #endregion

  #region "Methods"
  protected internal override async Task<string> L(IKL config) {
    string result = "";
    // Each branch reads the setting when config.F() is true and writes it otherwise. Names not
    // matched here fall through to the base class.
    if (config.y("ValueFormat")) {
      if (config.F()) {
        result = this.T().ToString()??"";
      }
      else this.J(config.C());
    } else if (config.y("GetPropertyCount")) {
      result = this.CountProperties(config.r());
    } else if (config.y("MaxItems")) {
      if (config.F()) {
        result = this.maxItems.ToString()??"";
      }
      else this.maxItems = config.C();
    } else if (config.y("XMLProlog")) {
      if (config.F()) {
        result = this.xmlProlog;
      }
      else {
        this.xmlProlog = config.h();
        // A new prolog marks the feed dirty so S rewrites the header.
        this.changed= true;
      }
    } else if (config.y("ItemAdditionalData") && !config.F()) {
      // Write-only. An index outside the items list is silently ignored.
      int index = config.b();
      if (index >= 0 && index < this.items.Count) {
        ((IIM)this.items[index]).yg(config.h());
      }
    } else if (config.y("CheckContentType")) {
      if (config.F()) {
        result = this.checkContentType.ToString()??"";
      }
      else this.checkContentType = config.x();
    } else {
      result = await base.L(config);
    }
    return result;
  }
  // Used by the GetPropertyCount setting for the element
  // addressed by the given path.
  private string CountProperties(string path) {
    // For example, "item[1]/category" gives container "item[1]" and element "category".
    string[] parts = SplitPath(path);
    IIs container = this.GetContainer(parts[0]);
    return container.o(parts[1]);
  }
  // Splits a path into container, element and attribute.
  // "/" separates the container from the element and
  // "@" introduces an attribute.
  private string[] SplitPath(string path) {
    string[] parts = new string[3];
    int pos = path.IndexOf("/", StringComparison.Ordinal);
    // When there is no "/" or it is the first character, the container is "channel" and the path
    // is kept whole. For example, "title@lang" gives ["channel","title","lang"].
    if (pos <= 0) {
      parts[0] = "channel";
      pos = 0;
    }
    else if (pos > 0) {
      parts[0] = IKq.si(path,0,pos);
      path = IKq.sJ(path,pos + 1);
    }
    pos = path.IndexOf("@", StringComparison.Ordinal);
    if (pos < 0) {
      parts[1] = path;
      parts[2] = "";
    }
    else {
      parts[1] = IKq.si(path,0,pos);
      // For example, "item[2]/guid@isPermaLink" gives ["item[2]","guid","isPermaLink"].
      parts[2] = IKq.sJ(path,pos + 1);
    }
    return parts;
  }
  // Returns the value of an element or attribute that is
  // not part of the public api.
  public async Task<string> m(string name){
    // Image and textInput names are matched case-insensitively and placed under the channel. For
    // example, "image/url" becomes "channel/image/url", which yields the "image/url" element of
    // the channel.
    if (name.ToLower(CultureInfo.InvariantCulture).StartsWith("image",StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput",StringComparison.Ordinal)) {
      name = "channel/" + name;
    }
    string[] parts = SplitPath(name);
    IIs container = GetContainer(parts[0]);
    IIs element = container.K(parts[1]);
    if (element == null) {
      throw new IKZ(233,"Invalid property name (" + name + ").");
    }
    // A non-empty third part means an attribute of the element. A null attribute value means the
    // attribute does not exist.
    if (parts[2].Length > 0) {
      string value = element.N(parts[2]);
      if (value == null) {
        throw new IKZ(233,"Invalid attribute name (" + name + ").");
      }
      return value;
    }
    return element.V();
  }
  // Sets the value of an element or attribute that is
  // not part of the public api.
  public async Task A(string name, string value){
    if (name.ToLower(CultureInfo.InvariantCulture).StartsWith("image",StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput",StringComparison.Ordinal)) {
      name = "channel/" + name;
    }
    string[] parts = SplitPath(name);
    IIs container = GetContainer(parts[0]);
    IIs element = container.K(parts[1]);
    if (element == null) {
      throw new IKZ(233,"Invalid property name (" + name + ").");
    }
    if (parts[2].Length > 0) {
      element.g(parts[2], value);
    }
    else {
      element.C(value);
    }
    // Marks both the feed and the container dirty, so NeedsRebuild sees the change even after
    // changed is cleared.
    this.changed = true;
    container.I = true;
  }
  public async Task F(string url){
    await this.kB(url);
    // Only stores a copy of the downloaded body. Parsing happens in p.
    this.feedData = IKq.N(this.vf());
  }
  // Adds a feed from the file specified. The file
  // must be a valid Rss feed.
  public override async Task kP(string file) {
    // Passes the encoded current feed to yi before the base request, then keeps a copy of the
    // response body as the new feed data.
    yi(bem.S(this.S()));
    await base.kP(file);
    this.feedData = IKq.N(vf());
  }

  public async Task p(string url) {
    await this.F(url);
    // Atom responses are refused only while CheckContentType is on.
    if (checkContentType && IKq.so(this.vW(),"application/atom+xml")) {
      throw new IKZ(230,"Cannot parse Atom data.");
    }
    this.ParseFeed();
  }

  public async Task i(string title) {
    // Both short overloads insert at index 0, so new items go to the front.
    await w(0,title,"","");
  }
  public async Task w(string title,string description,string link){
    await w(0,title,description,link);
  }

  public async Task w(int index,string title,string description, string link) {
    // && binds tighter than ||. With an empty list only a negative index is rejected. Otherwise
    // the index must be below ItemCount.
    if (index < 0 || A() > 0 && index >= A()) {
      throw new IKZ(202,"Index must be between 0 and ItemCount.");
    }
    items.Z(new IIM(title, description,link), index);
    changed= true;
  }

  public async Task F(string prefix, string uri) {
    rssAttributes.Add(new IRt(uri, prefix));
    changed= true;
  }

  internal int q(string prefix) {
    for (int i = 0; i < rssAttributes.Count; i++) {
      // Returns the first attribute whose prefix equals the given one exactly, or -1.
      if (C(i).V().Equals(prefix)) return i;
    }
    return -1;
  }

  public async Task x(string prefix, string uri){
    if (prefix.Length == 0) {
      // An empty prefix updates the default namespace at slot 0. C throws 232 when no attributes
      // exist yet.
      C(0).F(uri);
    }
    else {
      int index = q(prefix);
      if (index >= 0) {
        C(index).F(uri);
      }
      else {
        // An unknown prefix adds a new namespace declaration.
        await F(prefix, uri);
      }
    }
    changed = true;
  }

  /// <summary>
  /// Clears the whole model. ParseFeed calls this, so parsing always starts from an empty channel,
  /// item list and prolog. The version goes back to 3 and the value format to 0.
  /// </summary>
  public override async Task It(){
    this.channel.Be();
    this.items.Clear();
    this.feedData = ipw240T.IL.bea;
    this.rssVersion = 3;
    this.rssAttributes.Clear();
    await this.xmlParser.bW();
    this.xmlParser.Wy(true);
    this.xmlProlog = "";
    this.changed = false;
    this.J(0);
    this.http.A();
    this.tf(60);
  }
  public async Task<string> g(string name){
    return this.http.p(name);
  }
  public async Task z(string name){
    await this.http.w(name);
  }
  // Reads a feed from the file specified.
  public async Task Vo(string file){
    IEX buffer = new IEX();
    IoY stream = null;
    try {
      try {
        stream = new IEt(new IoN(file));
        // Reads in 16 KB chunks until a read returns 0, appending each chunk to buffer.
        byte[] chunk = new byte[16384];
        int count;
        while ((count = await stream.b(chunk, 0, chunk.Length)) > 0) {
          buffer.N(chunk, 0, count);
        }
      }
      catch (IOException) {
        // Any IOException while opening or reading is reported as error 305 naming the file.
        throw new IKZ(305,"Can't read file \"" + file + "\".");
      }
    }
    finally {
      if (stream != null) {
        try {
          // Close failures are ignored so they cannot hide the original error or result.
          stream.se();
        }
        catch (IOException) {
        }
      }
    }
    this.feedData = buffer.N();
    this.ParseFeed();
  }
  // Writes the feed to the file specified.
  public async Task VV(string file){
    IoY stream = null;
    try {
      try {
        stream = new IEZ(new IoH(file));
        // Writes what S returns, so a failed rebuild writes the error text.
        byte[] data = this.bem.S(this.S());
        await stream.sZ(data, 0, data.Length);
      }
      catch (IOException) {
        throw new IKZ(304,"Can't write to file \"" + file + "\".");
      }
    }
    finally {
      if (stream != null) {
        try {
          stream.se();
        }
        catch (IOException) {
        }
      }
    }
  }
  private IIs GetContainer(string name) {
    if (IKq.so(name,"channel")) {
      return this.channel;
    }
    if (!name.ToLower(CultureInfo.InvariantCulture).StartsWith("item",StringComparison.Ordinal)) {
      throw new IKZ(233,"Invalid property name (" + name + ").");
    }
    int index = - 1;
    // For "item" the index stays -1, which ends in error 232 below. Longer names need "[" right
    // after "item".
    if (!(name.Length <= 4)) {
      if (!(name[4] == '[')) {
        throw new IKZ(233,"Invalid property name (" + name + ").");
      }
      index = name.IndexOf("]",4,StringComparison.Ordinal);
    }
    if (index > - 1) {
      // The bracketed number is 1-based. For example, "item[2]" maps to items index 1.
      index = int.Parse(IKq.si(name,5,index)) - 1;
    }
    else {
      throw new IKZ(232,"Invalid array index.");
    }
      return (IIs)this.items[index];
  }
  //
  private void BuildFeed() {
    string version;
    if (rssVersion != 0) {
      // Version 0 writes no version attribute. Otherwise the name comes from versionNames, such as
      // version="2.0" for 3.
      version = "version=\"" + versionNames[rssVersion] + "\"";
    }
    else {
      version = "";
    }
    // When channel.U() is empty, a fixed value is set with E before writing.
    if ((this.channel.U()).Equals("")) {
      this.channel.E("IPWorks Version 7.0 RSS Component");
    }
    IoR output = new IoR();
    // A custom prolog is written as given and ended with CRLF if needed. Otherwise a UTF-8 XML
    // declaration is used.
    if (xmlProlog != null && xmlProlog.Length > 0) {
      output.cf(xmlProlog);
      if (!xmlProlog.EndsWith("\r\n",StringComparison.Ordinal)) {
        output.cf("\r\n");
      }
    }
    else {
      output.cf("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
    }
    output.cf("<rss " + version);
    for (int i = 0; i < rssAttributes.Count; i++) {
      IRt attribute = C(i);
      output.cf(" xmlns");
      // An empty prefix writes a bare xmlns. For example, prefix "dc" with uri X writes
      // xmlns:dc="X".
      if (attribute.V().Length > 0) {
        output.cf(":");
        output.cf(attribute.V());
      }
      output.cf("=\"");
      output.cf(attribute.o());
      output.cf("\"");
    }
    output.cf(">\r\n");
    // visitor pattern traversal for building xml rss file.
    this.channel.J(output);
    this.channel.BY(output);
    this.channel.Ax(output);
    this.channel.AS(output);
    for (int i = 0; i < this.items.Count; i++) {
      // Modified items are written again using the current value format. Unmodified items write
      // their stored text d() as it is.
      if (this.GetItem(i).I) {
        IIs temp=(IIs)this.items[i];
        temp.m(this.T()) ;
        temp.F(output);
      }
      else {
        output.cf(this.GetItem(i).d());
      }
    }
    this.channel.l(output);
    output.cf("");
    feedData = IKq.Vi(output.N());
    // Clearing the flag makes later S calls return these bytes without rebuilding.
    changed= false;
  }
  //
  private void ParseFeed() {
    // Get the data as it is for
    // checking of XML header.
    string text = bem.h(feedData);
    // Parse any text not part of the feed.
    int xmlStart = text.IndexOf("<?xml",StringComparison.Ordinal);
    // Get the encoding from the xml prolog.
    int encodingStart = text.IndexOf("encoding=\"",StringComparison.Ordinal);
    // Moves past the ten characters of encoding=" to the start of the name.
    encodingStart = (encodingStart > 0) ? encodingStart + 10 : encodingStart;
    // setting the encoding that was retrieved.
    if (xmlStart >= 0 && encodingStart > 0 && encodingStart < text.IndexOf(">",xmlStart,StringComparison.Ordinal)) {
      // The encoding is used only when it appears before the first ">" after "<?xml", that is,
      // inside the declaration. The bytes are then decoded again with it.
      string encoding = IKq.si(text,encodingStart,text.IndexOf("\"",encodingStart,StringComparison.Ordinal));
      bem.i(encoding);
	  text = bem.h(feedData);
    }
    byte[] copy;
    // Copy as the Reset call will zero it out.
    copy = IKq.N(feedData);
    IoU.C(this.It());
    // Copy the byte version back before we
    // finish.
    feedData = copy;
    // Check for unicode prolog that can be lost from this point on.
    if (text != null && text.Length > 0) {
      if (text.StartsWith("ȹƇƑ",StringComparison.Ordinal)) {
        // Strips this leading marker before the text reaches the parser.
        text = IKq.sJ(text,"ȹƇƑ".Length);
      }
      xmlParser.yE(text);
      //sets default version
      rssVersion = 3;
      xmlParser.WL("/");
      // Obtain the Attributes for the Rss Element.
      rssAttributes = xmlParser.bL();
      // Set the correct version based on the
      // version attribute of the RSS Element.
      string version = xmlParser.yt("version");
      for (int i = 0; i < versionNames.Length; i++) {
        if (versionNames[i].Equals(version)) {
          rssVersion = i;
        }
      }
      // Walks from the parser's root node. Elements at the top level that are not recognized have
      // no parent and are dropped.
      ReadChildren(null,xmlParser.kos);
    }
    // A freshly parsed feed counts as clean, so S returns the parsed bytes.
    changed= false;
  }
  private void ReadChildren(IIs parent, IRq node) {
    for (IRq child = node.i(); child != null; child = child.U()) {
      string name = child.x();
      IIs element = null;
      if (IKq.so(name,"channel")) {
        // The channel loads itself from the node, and its children are then read into it.
        channel.y(xmlParser,child,false);
        ReadChildren(channel,child);
      }
      else if (IKq.so(name,"image")) {
        // Children of image and textInput are added directly to the channel, which matches the
        // slash keys in the tables.
        ReadChildren(channel,child);
      }
      else if (IKq.so(name,"textInput")) {
        ReadChildren(channel,child);
      }
      else if (IKq.so(name,"item")) {
        element = new IIM(xmlParser,child,false);
        // Only the first MaxItems items are kept
        // when MaxItems is set.
        if (maxItems == - 1 || this.items.Count < maxItems) {
          this.items.Add(element);
        }
        // Children are still read into an item that was not kept because of MaxItems, but it never
        // reaches the list.
        ReadChildren(element,child);
      }
      else {
        // Any other element becomes a generic IIs appended to the current parent.
        element = new IIs(xmlParser,child,true);
        if (parent != null) {
          parent.Add(element);
        }
      }
    }
  }
  // Everything below here is event invocation.
  // The base class provides the invocation logic,
  // the the class just raises the event.
  public override async Task M(int statusCode,string description) {
    // All event overrides below only forward their arguments to the owner's matching Fire method
    // when an owner receiver exists.
    if (this.events != null) this.events.FireConnected(statusCode,description);
  }
  public override void Y(string connectionEvent, int statusCode, string description, string extra) {
    if (events != null) {
      events.FireConnectionStatus(connectionEvent, statusCode, description);
    }
  }
  public override async Task O(int statusCode,string description) {
    if (this.events != null) {
      this.events.FireDisconnected(statusCode,description);
    }
  }

  // Event Invocation
  public override void If(int direction) {
    if (events != null) {
      this.events.FireStartTransfer(direction);
    }
  }
  public override void M(int direction,long bytesTransferred,byte[] text) {
    if (events != null) {
      // The third argument comes from this.v for the given direction, computed from the byte
      // count.
      events.FireTransfer(direction,bytesTransferred,this.v[direction].p(bytesTransferred),text);
    }
  }
  public override void IQ(int direction) {
    if (this.events != null) {
      this.events.FireEndTransfer(direction);
    }
  }
  public override void t(int errorCode,string description) {
    if (this.events != null) {
      this.events.FireError(errorCode,description);
    }
  }
  public override void Q(string field,string value) {
    if (this.events != null) {
      this.events.FireHeader(field,value);
    }
  }
  public override void X(string location,bool[] accept) {
    if (this.events != null) {
      this.events.FireRedirect(location,accept);
    }
  }
  public override void t(string name,string value,string expires,string domain,string path,bool secure) {
    if (this.events != null) {
      this.events.FireSetCookie(name,value,expires,domain,path,secure);
    }
  }
  public override void a(string httpVersion,int statusCode,string description) {
    if (this.events != null) {
      this.events.FireStatus(httpVersion,statusCode,description);
    }
  }
  public override void G(int logLevel,string message,string logType) {
    if (this.events != null) {
      this.events.FireLog(logLevel,message,logType);
    }
  }
  public void Rt(string field,string value) {
    if (this.events != null) {
      this.events.FireOPMLHeader(field,value);
    }
  }
  public void W(int level,string text,string typeName,string title,string url,string xmlUrl,string htmlUrl,string created,string description,string otherAttrs) {
    if (this.events != null) {
      this.events.FireOPMLOutline(level,text,typeName,title,url,xmlUrl,htmlUrl,created,description,otherAttrs);
    }
  }
  // eventhandlers.
  //
  public void sZ(string text) {
  }
  /// <summary>
  /// The parser's other callbacks are ignored. The parsed tree is read afterwards in ReadChildren.
  /// </summary>
  public void kI(string text) {
  }
  public void n(string name,string value,string extra,bool flag) {
  }
  public void kW(string text) {
  }
  public void tD(string name,string[] values) {
  }
  public void kt(string text) {
  }
  public void ks(string text) {
  }
  // Adds the prolog to the document.
  public void kR(string instruction) {
    // Each processing instruction the parser reports is appended as its own CRLF-ended line.
    // Because It() clears the prolog before parsing, a parsed feed keeps its declarations when it
    // is rebuilt.
    this.xmlProlog = xmlProlog + "<?" + instruction + "?>\r\n";
  }
  public void tY(string name, string value) {
  }
  public void O(string name, string value, string extra, bool flag) {
  }
  public void tc(string name, string value) {
  }
  #endregion "Methods"
}
}
