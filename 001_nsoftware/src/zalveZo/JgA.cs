/*
 * Client for an OData service. It builds request URIs from serviceRootUri, resourcePath and the
 * query options, sends them through inherited members, and parses each response body as either
 * JSON or XML (Atom feed, single entry, EDMX schema or error document). Parsed entries go into the
 * entries list as JgF objects, and schema parsing fills entitySets, entityTypes and complexTypes,
 * which the index fields walk as cursors. Moving the entity set cursor resets the property,
 * complex-type and navigation cursors and raises a property event for each property. odataVersion
 * holds what the caller set, while activeVersion is what requests use and can be moved by
 * OData-Version or DataServiceVersion response headers. In auto mode, tM and p fetch the schema
 * with tR first, and parse and transfer events reach the JuA owner, when there is one, through the
 * forwarders at the end.
 */
namespace zalveZo {
  using System;
  using System.IO;
  using System.Globalization;

  internal sealed class JgA : JAl {
    /// <summary>
    /// These constants are compared against activeVersion, requestFormat and the method codes given
    /// to SendRequestData. VersionAuto is the largest version value, so activeVersion &lt;
    /// VersionV4 holds for V2 and V3 but not for auto mode.
    /// </summary>
    private const int VersionV2 = 0;
    private const int VersionV3 = 1;
    private const int VersionV4 = 2;
    private const int VersionAuto = 3;
    private const int FormatJson = 0;
    private const int FormatAtom = 1;
    private const int MethodGet = 1;
    private const int MethodPost = 2;
    private const int MethodHead = 3;
    private const int MethodPut = 5;
    private const int MethodDelete = 6;
    private const int JsonTypeArray = 1;
    private const int JsonTypeString = 2;

    /// <summary>
    /// Both parsers are created in the constructor with a null component and the shared context,
    /// and Lk disposes them. Reset and each parse call their reset members before loading new text.
    /// </summary>
    private JOW xmlParser;
    private JvI jsonParser;
    /// <summary>
    /// Stays null unless the constructing component is a JuA; every Fire forwarder checks it first.
    /// </summary>
    private JuA owner = null;
    private string serviceRootUri = "";
    private string resourcePath = "";
    private string query = "";
    private string filter = "";
    private string orderBy = "";
    private string select = "";
    private string skip = "";
    private string top = "";
    private string skipToken = "";
    /// <summary>
    /// These cursors index entitySets, the current entity type's property and navigation lists, and
    /// complexTypes. Reset and ParseSchema zero them, and the private setters keep them consistent
    /// with each other.
    /// </summary>
    private int entitySetIndex = 0;
    private int propertyIndex = 0;
    private int complexPropertyIndex = 0;
    private int navigationPropertyIndex = 0;
    private int complexTypeIndex = 0;
    private Jbl feed = new Jbl();
    private int entryIndex = 0;
    /// <summary>
    /// Holds the JgF objects from the last parsed collection or entity; entryIndex picks the one
    /// that the entry accessors work on.
    /// </summary>
    private KQl entries = new KQl();
    /// <summary>
    /// Kept in 0..2 by SetNameAndEmailFormat and passed to the current entry's R and X.
    /// </summary>
    private int nameAndEmailFormat = 0;
    private KQl entitySets = new KQl();
    private KQl entityTypes = new KQl();
    private KQl complexTypes = new KQl();
    /// <summary>
    /// CurrentEntry returns this placeholder when entryIndex is out of range, so the entry
    /// accessors keep working with an empty list. It is replaced on Reset and on u(-1).
    /// </summary>
    private JgF emptyEntry = new JgF();
    /// <summary>
    /// Set only from the count element of an Atom feed, and left at 0 when that text cannot be
    /// converted.
    /// </summary>
    private int totalCount = 0;
    /// <summary>
    /// Extra header text set through hb. SendRequestData appends it after the inherited header
    /// text, and HasHeader searches it too.
    /// </summary>
    private string otherHeaders = "";
    /// <summary>
    /// odataVersion is only changed by sc, while activeVersion is also moved by UpdateVersion. bt
    /// can therefore report auto while requests already use a detected version.
    /// </summary>
    private int odataVersion = VersionAuto;
    private int activeVersion = VersionAuto;
    /// <summary>
    /// Changed only through the "RequestFormat" setting. FormatAtom forces the XML Accept header
    /// and the Atom body even on version 4.
    /// </summary>
    private int requestFormat = FormatJson;
    private bool encodeResourcePath = true;

    /// <summary>
    /// The parsers must exist before Reset runs, because Reset calls their reset members.
    /// </summary>
    public JgA(Object component, Object context) : base(component, context) {
      if (component is JuA) {
        owner = (JuA) component;
      }

      xmlParser = new JOW(null, context);
      jsonParser = new JvI(null, context);
      Reset();
    }

    /// <summary>
    /// Disposes both parsers before handing disposal on to the base class.
    /// </summary>
    public override void Lk(bool disposing) {
      if (xmlParser != null)
        { xmlParser.Dispose(); }
      if (jsonParser != null)
        { jsonParser.Dispose(); }
      base.Lk(disposing);
    }

    /// <summary>
    /// Stores the value after JvJ.Nz as otherHeaders. LP returns that value, and SendRequestData
    /// and HasHeader read it.
    /// </summary>
    public override void hb(String value) {
      otherHeaders = JvJ.Nz(value);
    }

    public override String LP() {
      return otherHeaders;
    }

    public bool y() {
      return encodeResourcePath;
    }

    public void s(bool value) {
      encodeResourcePath = value;
    }

    public void B(String value) {
      skipToken = value;
    }

    public String M() {
      return skipToken;
    }

    public Jbl K() {
      return feed;
    }

    public void i(Jbl value) {
      feed = value;
    }

    /// <summary>
    /// This accessor and the entry accessors after it go through CurrentEntry, so with no entries
    /// loaded they read and write emptyEntry instead of throwing.
    /// </summary>
    public String R() {
      return CurrentEntry().UG();
    }

    public void c(String value) {
      CurrentEntry().g(value);
    }

    /// <summary>
    /// o and g pass nameAndEmailFormat, so the "NameAndEmailFormat" setting decides the format used
    /// for this value.
    /// </summary>
    public String o() {
      return CurrentEntry().R(nameAndEmailFormat);
    }

    public void g(String value) {
      CurrentEntry().X(nameAndEmailFormat, value);
    }

    public int D() {
      return entries.Count;
    }

    public String e() {
      return CurrentEntry().e();
    }

    public void e(String value) {
      CurrentEntry().K(value);
    }

    public int a() {
      return entryIndex;
    }

    /// <summary>
    /// -1 empties the list and installs a fresh emptyEntry; any other out-of-range value throws
    /// 432. With three entries, u(2) selects the third and copies its a() into resourcePath, while
    /// u(3) throws.
    /// </summary>
    public void u(int index) {
      if (index == -1) {
        entryIndex = 0;
        entries.Clear();
        emptyEntry = new zalveZo.JgF();
      }
      else {
        if ((index < 0) || (index >= D()))
          {  throw new KQQ(432, "Invalid index (out of bounds)."); }

        SetEntryIndex(index);
      }
    }

    private void SetEntryIndex(int index) {
      // Overwriting resourcePath here means tK, tD and p, which build their URI from resourcePath,
      // address the selected entry unless resourcePath is set again afterwards.
      entryIndex = index;
      resourcePath = CurrentEntry().a();
    }

    /// <summary>
    /// Returns emptyEntry for a negative index or one past the end, which is also the state right
    /// after parsing an empty collection.
    /// </summary>
    private JgF CurrentEntry() {
      if ((entryIndex < 0) || (entryIndex >= D())) {
        return emptyEntry;
      }
      return (JgF) entries[entryIndex];
    }

    public KQl c() {
      return CurrentEntry().M();
    }

    public KQl qy() {
      return CurrentEntry().K();
    }

    public String qM() {
      return ((zalveZo.Jbh) CurrentEntry()).R();
    }

    public void Q(String value) {
      CurrentEntry().e(value);
    }

    public String qK() {
      return CurrentEntry().Uj();
    }

    public void V(String value) {
      CurrentEntry().u(value);
    }

    public String qR() {
      return CurrentEntry().UA();
    }

    public void J(String value) {
      CurrentEntry().c(value);
    }

    public String qo() {
      return CurrentEntry().B();
    }

    public String qD() {
      return CurrentEntry().UW();
    }

    public void D(String value) {
      CurrentEntry().xz(value);
    }

    public String qe() {
      return query;
    }

    public void M(String value) {
      query = value;
    }

    public String qa() {
      return filter;
    }

    public void l(String value) {
      filter = value;
    }

    public String qH() {
      return orderBy;
    }

    public void p(String value) {
      orderBy = value;
    }

    public String qc() {
      return select;
    }

    public void sW(String value) {
      select = value;
    }

    public String bx() {
      return skip;
    }

    public void ss(String value) {
      skip = value;
    }

    public String bq() {
      return top;
    }

    public void sB(String value) {
      top = value;
    }

    public String bb() {
      return resourcePath;
    }

    public void si(String value) {
      resourcePath = value;
    }

    public int bt() {
      return odataVersion;
    }

    /// <summary>
    /// Setting both fields lets an explicit choice override any version detected earlier. Reset
    /// passes VersionAuto here.
    /// </summary>
    public void sc(int value) {
      odataVersion = value;
      activeVersion = value;
    }

    /// <summary>
    /// Returns null whenever the index is out of range, which includes having no current entity
    /// type, because by() then reports 0.
    /// </summary>
    public zalveZo.Jgm bP() {
      if ((navigationPropertyIndex < 0) || (navigationPropertyIndex >= by())) {
        return null;
      }

      return (zalveZo.Jgm) CurrentEntityType().B()[navigationPropertyIndex];
    }

    public int by() {
      zalveZo.Jgv entityType = CurrentEntityType();
      if (entityType == null)
        { return 0; }
      return entityType.B().Count;
    }

    public int bN() {
      return navigationPropertyIndex;
    }

    public void sg(int index) {
      if ((index < 0) || (index >= by()))
        {  throw new KQQ(432, "Invalid index (out of bounds)."); }

      SetNavigationPropertyIndex(index);
    }

    private void SetNavigationPropertyIndex(int index) {
      navigationPropertyIndex = index;
    }

    /// <summary>
    /// Null when no schema has been parsed, since entitySets is then empty.
    /// </summary>
    public zalveZo.Jgr bW() {
      if ((entitySetIndex < 0) || (entitySetIndex >= bG())) {
        return null;
      }

      return (zalveZo.Jgr) entitySets[entitySetIndex];
    }

    /// <summary>
    /// The entity set's s() is matched against qualified type names, ignoring case. A set whose s()
    /// is "NS.Product" matches a type whose H() is "NS" and R() is "Product". Returns null without
    /// a current entity set and throws 903 when no type matches.
    /// </summary>
    private zalveZo.Jgv CurrentEntityType() {
      zalveZo.Jgr entitySet = this.bW();
      if (entitySet == null)
        { return null; }
      int index = FindByName(entityTypes, entitySet.s(), true);
      if (index < 0)
        {  throw new KQQ(903, "Cannot find entity type: " + entitySet.s() + "."); }

      return (zalveZo.Jgv) entityTypes[index];
    }

    public int bG() {
      return entitySets.Count;
    }

    public int bv() {
      return entitySetIndex;
    }

    public void su(int index) {
      if ((index < 0) || (index >= bG()))
        {  throw new KQQ(432, "Invalid index (out of bounds)."); }

      SetEntitySetIndex(index);
    }

    /// <summary>
    /// The order matters. entitySetIndex must change before SetPropertyIndex(0) so that the
    /// property and complex-type lookups use the new entity type. The loop then calls B for every
    /// property of that type, which forwards each one to owner.FireProperty.
    /// </summary>
    private void SetEntitySetIndex(int index) {
      entitySetIndex = index;
      SetPropertyIndex(0);
      zalveZo.Jgv entityType = CurrentEntityType();
      if (entityType != null) {
        for (int i = 0;(i < ((zalveZo.JgE) entityType).s().Count);++i) {
          zalveZo.JgW property = (zalveZo.JgW) ((zalveZo.JgE) CurrentEntityType()).s()[i];
          B(property.R(), property.i(), property.B());
        }
      }
      SetNavigationPropertyIndex(0);
    }

    public String[] bK() {
      zalveZo.Jgv entityType = CurrentEntityType();
      if (entityType == null)
        { return null; }
      return entityType.s();
    }

    public zalveZo.JgW bR() {
      if ((propertyIndex < 0) || (propertyIndex >= bo())) {
        return null;
      }

      return (zalveZo.JgW) ((zalveZo.JgE) CurrentEntityType()).s()[propertyIndex];
    }

    public int bo() {
      zalveZo.Jgv entityType = CurrentEntityType();
      if (entityType == null)
        { return 0; }
      return ((zalveZo.JgE) entityType).s().Count;
    }

    public int bD() {
      return propertyIndex;
    }

    public void sF(int index) {
      if ((index < 0) || (index >= bo()))
        {  throw new KQQ(432, "Invalid index (out of bounds)."); }

      SetPropertyIndex(index);
    }

    /// <summary>
    /// An index outside the property list sets propertyIndex to 0 and leaves complexTypeIndex and
    /// complexPropertyIndex as they were. A valid index looks up the property's i() as a qualified
    /// complex type name; a non-complex property gives -1, so be() returns null.
    /// </summary>
    private void SetPropertyIndex(int index) {
      if ((index < 0) || (index >= this.bo())) {
        propertyIndex = 0;
      }
      else {
        propertyIndex = index;
        complexTypeIndex = FindByName(complexTypes, this.bR().i(), true);
        SetComplexPropertyIndex(0);
      }
    }

    /// <summary>
    /// Null when the current property's type did not match a complex type (index -1) or when
    /// complexTypes is empty.
    /// </summary>
    public zalveZo.JgE be() {
      if ((complexTypeIndex < 0) || (complexTypeIndex >= complexTypes.Count)) {
        return null;
      }

      return (zalveZo.JgE) complexTypes[complexTypeIndex];
    }

    /// <summary>
    /// Needs both a current complex type and an in-range complexPropertyIndex; otherwise it returns
    /// null.
    /// </summary>
    public zalveZo.JgW bU() {
      zalveZo.JgE complexType = this.be();
      if (complexType == null)
        { return null; }
      if ((complexPropertyIndex < 0) || (complexPropertyIndex >= complexType.s().Count))
        { return null; }
      return (zalveZo.JgW) complexType.s()[complexPropertyIndex];
    }

    public int bf() {
      zalveZo.JgE complexType = this.be();
      if (complexType == null)
        { return 0; }
      return complexType.s().Count;
    }

    public int bS() {
      return complexPropertyIndex;
    }

    public void sQ(int index) {
      if ((index < 0) || (index >= bf()))
        {  throw new KQQ(432, "Invalid index (out of bounds)."); }

      SetComplexPropertyIndex(index);
    }

    private void SetComplexPropertyIndex(int index) {
      complexPropertyIndex = index;
    }

    public String bj() {
      return serviceRootUri;
    }

    public void sA(String value) {
      serviceRootUri = value;
    }

    private int GetNameAndEmailFormat() {
      return nameAndEmailFormat;
    }

    /// <summary>
    /// Values 0, 1 and 2 are accepted and anything else throws 905, so a rejected value leaves the
    /// previous format in place.
    /// </summary>
    private void SetNameAndEmailFormat(int value) {
      if ((value < 0) || (value > 2))
        {  throw new KQQ(905, "NameAndEmailFormat must be between 0 and 2."); }

      nameAndEmailFormat = value;
    }

    /// <summary>
    /// Clears parsed schema and entries, extra headers, the version fields and the encoding flag,
    /// then calls base.Ld and base.LI(60). serviceRootUri, resourcePath, the query options,
    /// skipToken, requestFormat and nameAndEmailFormat keep their values.
    /// </summary>
    private void Reset() {
      entitySets.Clear();
      entityTypes.Clear();
      complexTypes.Clear();
      entitySetIndex = 0;
      propertyIndex = 0;
      complexPropertyIndex = 0;
      navigationPropertyIndex = 0;
      complexTypeIndex = 0;
      otherHeaders = "";
      feed = new Jbl();
      emptyEntry = new zalveZo.JgF();
      entryIndex = 0;
      entries.Clear();
      xmlParser.Qp();
      jsonParser.R();
      totalCount = 0;
      encodeResourcePath = true;
      sc(VersionAuto);

      base.Ld();
      base.LI(60);
    }

    /// <summary>
    /// True for null or zero-length strings; whitespace counts as non-empty.
    /// </summary>
    internal static bool sJ(String value) {
      return ((Object) value == null) || (value.Length <= 0);
    }

    /// <summary>
    /// Compares invariant lower-case forms. Either string being null or empty gives false, so M("",
    /// "") is false while M("Feed", "feed") is true.
    /// </summary>
    internal static bool M(String first, String second) {
      if (sJ(first) || sJ(second))
        { return false; }
      return first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Joins with exactly one slash: "svc" with "Products" and "svc/" with "Products" both give
    /// "svc/Products". An empty uri returns the path as given, without passing it through CJ.
    /// </summary>
    private String AppendPath(String uri, String path, bool encode) {
      if (sJ(path))
        { return uri; }
      if (sJ(uri))
        { return path; }
      if (encode) {
        path = this.CJ(path, false);
      }
      return uri +  ((uri.EndsWith("/", System.StringComparison.Ordinal)) ? "" : "/") + path;
    }

    /// <summary>
    /// The first option gets "?" and later ones "&amp;". For example, "svc/P" with "$top=5" gives
    /// "svc/P?$top=5", and adding "$skip=2" then gives "svc/P?$top=5&amp;$skip=2". The option text
    /// is appended unchanged, so callers encode values first.
    /// </summary>
    private String AppendQuery(String uri, String option) {
      if (sJ(option))
        { return uri; }
      return uri +  ((uri.IndexOf("?", System.StringComparison.Ordinal) < 0) ? "?" : "&") + option;
    }

    /// <summary>
    /// An empty or null body is sent as KKz.j; any other body is converted with wjv.p.
    /// </summary>
    private void SendRequest(int method, String uri, String body) {
      if (sJ(body)) {
        SendRequestData(method, uri, KKz.j);
      }
      else {
        SendRequestData(method, uri, wjv.p(body));
      }
    }

    /// <summary>
    /// Sends the request, reads the response body even after a failure, and then either throws or
    /// parses the body. Parsing depends on ae(): exactly "application/json" goes to ParseJson with
    /// the Content-Type header value, and anything else goes to ParseXml.
    /// </summary>
    private void SendRequestData(int method, String uri, byte[] data) {
      KQQ error = null;
      to(1);
      Ld(uri);
      this.bK(data);
      // otherHeaders is appended to the inherited header text only for this call; base.hb receives
      // an empty string once the call returns or fails.
      if (LP().Length > 0)
        { base.hb(base.LP() + LP()); }
      // The KQQ is caught rather than left to propagate, so the response body can still be read
      // and used as the error text.
      try {
        hj(method);
      }
      catch (KQQ ex) {
        error = ex;
      }
      base.hb("");

      byte[] response = fs();
      String text = "";
      // When KQS.Q matches Utf8Bom, the first three bytes are skipped before decoding, so the
      // parsers never see the byte order mark.
      if (KQS.Q(response, Utf8Bom)) {
        text = wjv.R(response, Utf8Bom.Length, response.Length - Utf8Bom.Length);
      }
      else {
        text = wjv.M(response);
      }

      // With no body, or with error code 151 and qH(fH()) starting with "4", the original error is
      // rethrown. In every other failure the body text becomes the message of a new 902 error.
      if (error != null) {
        if (sJ(text) || ((error.c() == 151) && qH(fH()).StartsWith("4", System.StringComparison.Ordinal))) {
          throw error;
        }
        else
        {  throw new KQQ(902, text); }
      }

      // An empty successful body skips parsing, so entries and the schema keep what the previous
      // response loaded.
      if (sJ(text))
        { return; }

      if (ae().Equals("application/json")) {
        JAE contentTypeHeader = JlA.X(uas, "Content-Type");
        String contentType = contentTypeHeader.D();
        ParseJson(text, contentType);
      }
      else {
        ParseXml(text);
      }
    }

    private void ParseJson(String json, String contentType) {
      jsonParser.R();
      jsonParser.F(true);
      jsonParser.g(true);
      jsonParser.NH(json);
      jsonParser.ND("/");

      int jsonFormat = JgF.y(contentType);
      if (jsonParser.NF("/json/@odata.context")) {
        String context = jsonParser.Lw();
        if (jsonParser.NF("/json/value")) {
          // A value that is not an array clears nothing and loads nothing, but SetEntryIndex(0)
          // still runs, so resourcePath comes from the first existing entry or from emptyEntry.
          if (jsonParser.Ls() == JsonTypeArray) {
            entries.Clear();
            int child = 1;
            // Walks the children of /json by one-based position; the post-increment tries [1], [2]
            // and so on until NF stops accepting a path.
            while (jsonParser.NF("/json/[" + (child++) + "]")) {
              String name = jsonParser.Le();
              if (M("value", name)) {
                int position = 1;
                String itemPath = "[1]";
                // The first item is addressed as "[1]" and later ones as "../[n]". entries was
                // cleared just above and each item adds one, so entries.Count + 1 equals position
                // and the stored path for item 2 is "/json/value/[2]/".
                while (jsonParser.NF(itemPath)) {
                  zalveZo.JgF entry = new zalveZo.JgF(jsonParser.uja, position,  jsonParser.Lo(), "/json/value/[" + (entries.Count + 1).ToString() + "]/", jsonFormat, context, resourcePath);
                  entries.Add((Object)entry);
                  FireEntryFor(entry);
                  itemPath = "../[" + (++position) + "]";
                }
              } else if (M("@odata.nextLink", name)) {
                String nextLink = jsonParser.Lw();
                // The token is taken from just after "$skiptoken=", an offset of 11 characters, to
                // the end of the link. A later call to to() sends it back as $skiptoken.
                int tokenStart = nextLink.IndexOf("$skiptoken=", System.StringComparison.Ordinal);
                if (tokenStart >= 0) {
                  tokenStart += "$skiptoken=".Length;
                  skipToken = KQJ.s(nextLink, tokenStart, nextLink.Length);
                }
              }
            }
          }
          SetEntryIndex(0);
        } else {
          // A single entity is stored with the path "/json/" and position 1. Its @odata.etag
          // replaces the entry's tag only when non-empty.
          entries.Clear();
          jsonParser.ND("/json");
          zalveZo.JgF entry = new zalveZo.JgF(jsonParser.f, 1,  jsonParser.Lo(), "/json/", jsonFormat, context, resourcePath);
          if (jsonParser.NF("/json/@odata.etag")) {
            String etag = jsonParser.Lw();
            if (!sJ(etag))
              { entry.K(etag); }
          }
          entries.Add((Object)entry);
          FireEntryFor(entry);
          SetEntryIndex(0);
        }
      }
      else if (jsonParser.NF("/json/error")) {
        String message = "";
        if (jsonParser.NF("/json/error/code")) {
          message = message + "Code: " + jsonParser.Lw();
        }
        if (jsonParser.NF("/json/error/message")) {
          if (!sJ(jsonParser.Lw())) {
            if (!sJ(message))
              { message = message + ", "; }
            message = message + "Message: " + jsonParser.Lw();
          }
        }
        throw new KQQ(902, message);
      }
    }

    /// <summary>
    /// Dispatches on the root element name, ignoring case: edmx, feed, entry or error. A document
    /// with any other root changes nothing.
    /// </summary>
    private void ParseXml(String xml) {
      xmlParser.Qp();
      xmlParser.i(false);
      xmlParser.se(true);
      xmlParser.Ch(xml);
      xmlParser.kD("/");

      String root = xmlParser.Qr();
      if (M(root, "edmx")) {
        ParseSchema();
      }
      else if (M(root, "feed")) {
        entries.Clear();
        xmlParser.kD("/feed");
        feed.y(xmlParser.h);
        zalveZo.JOu node = xmlParser.h.Nb();
        // position counts every child of feed, not only entries, so the first entry after three
        // header elements gets position 3. Its stored path still uses entries.Count + 1 and is
        // "/feed/entry[1]".
        int position = 0;
        for (;(node != null);node = node.Nz()) {
          if (M("entry", node.NA())) {
            zalveZo.JgF entry = new zalveZo.JgF(node, xmlParser.h, position, "",
              "/feed/entry[" + (entries.Count + 1).ToString() +
              "]");
            entries.Add((Object)entry);
            FireEntryFor(entry);
          } else if (M("link", node.NA()) && node.V("rel", "next")) {
            for (int i = 0;(i < node.vst.Count);++i) {
              zalveZo.JOl attribute = (zalveZo.JOl) node.vst[i];
              if (M(attribute.s(), "href")) {
                String href = attribute.V();
                int tokenStart = href.IndexOf("$skiptoken=", System.StringComparison.Ordinal);
                if (tokenStart >= 0) {
                  tokenStart += "$skiptoken=".Length;
                  skipToken = KQJ.s(href, tokenStart, href.Length);
                }
                break;
              }
            }
          } else if (M("count", node.NA())) {
            // Any exception while converting the count text with KQJ.eS leaves totalCount at 0
            // instead of failing the parse.
            try {
              totalCount = KQJ.eS(xmlParser.hQ());
            }
            catch (Exception) {
              totalCount = 0;
            }
          }
          ++position;
        }
        SetEntryIndex(0);
      }
      else if (M(root, "entry")) {
        entries.Clear();
        xmlParser.kD("/entry");
        zalveZo.JgF entry = new zalveZo.JgF(xmlParser.h, xmlParser.h, 0, "", "/entry");
        String etag = xmlParser.sV("etag");

        if (sJ(etag))
          { etag = GetETagHeader(); }
        if (!sJ(etag))
          { entry.K(etag); }

        entries.Add((Object)entry);
        FireEntryFor(entry);
        SetEntryIndex(0);
      }
      else if (M(root, "error")) {
        String message = "";
        if (xmlParser.sz("/error/code")) {
          if (!sJ(xmlParser.hQ()))
            { message = message + "Code: " + xmlParser.hQ(); }
        }
        if (xmlParser.sz("/error/message")) {
          if (!sJ(xmlParser.hQ())) {
            if (!sJ(message))
              { message = message + ", "; }
            message = message + "Message: " + xmlParser.hQ();
          }
        }
        throw new KQQ(902, message);
      }
    }

    /// <summary>
    /// Returns D() of the first item in uas whose F() is "etag" ignoring case, or "" when there is
    /// none.
    /// </summary>
    private String GetETagHeader() {
      for (int i = 0;(i < uas.Count);++i) {
        JAE header = (JAE) uas[i];
        if (M(header.F(), "etag")) {
          return header.D();
        }
      }
      return "";
    }

    /// <summary>
    /// Returns 2 only for the version 4 EDMX namespace together with Version exactly "4.0"; every
    /// other combination gives 1. ParseSchema checks &lt; 2 to decide whether associations must be
    /// resolved.
    /// </summary>
    private static int GetSchemaVersion(String namespaceUri, String version) {
      if (namespaceUri.Equals("http://docs.oasis-open.org/odata/ns/edmx") && version.Equals("4.0"))
        { return 2; }
      return 1;
    }

    /// <summary>
    /// Rebuilds all schema lists and zeroes every cursor. It visits each Schema[n] under
    /// /Edmx/DataServices and sorts its children into entity sets, entity types, complex types and
    /// associations (associations only before version 4). It ends with su(0), so a schema without
    /// an EntitySet throws 432 there.
    /// </summary>
    private void ParseSchema() {
      entitySets.Clear();
      entityTypes.Clear();
      complexTypes.Clear();
      KQl associations = new KQl();
      entitySetIndex = navigationPropertyIndex = complexTypeIndex = propertyIndex = complexPropertyIndex = 0;
      xmlParser.kD("/Edmx");

      int schemaVersion = GetSchemaVersion(xmlParser.QN(), xmlParser.sV("Version"));
      xmlParser.kD("/Edmx/DataServices");
      int schema = 1;
      while (xmlParser.kX("/Edmx/DataServices/Schema[" + schema.ToString() + "]")) {
        String schemaNamespace = xmlParser.sV("Namespace");
        // childCount is read once before the loop because kD moves the parser to each child, after
        // which QZ would describe a different node.
        for (int childCount = xmlParser.QZ(), child = 1;(child <= childCount);++child) {
          String childPath = "/Edmx/DataServices/Schema[" + schema.ToString() + "]/[" + child.ToString() + "]";
          xmlParser.kD(childPath);
          if (M(xmlParser.Qr(), "EntityContainer")) {
            int set = 1;
            while (xmlParser.kX(childPath + "/EntitySet[" + set.ToString() + "]")) {
              // Each entity set is reported to the owner through sz(entitySet.R()) as soon as it
              // is read.
              zalveZo.Jgr entitySet = new zalveZo.Jgr(schemaNamespace, xmlParser, schemaVersion);
              sz(entitySet.R());
              entitySets.Add((Object)entitySet);
              ++set;
            }

          } else if (M(xmlParser.Qr(), "EntityType")) {
            entityTypes.Add((Object)new zalveZo.Jgv(schemaNamespace, xmlParser, schemaVersion));

          } else if (M(xmlParser.Qr(), "ComplexType")) {
            complexTypes.Add((Object)new zalveZo.JgE(schemaNamespace, xmlParser, schemaVersion));

          } else if (schemaVersion < 2 && M(xmlParser.Qr(), "Association")) {
            associations.Add((Object)new zalveZo.JgI(schemaNamespace, xmlParser));
          }
        }

        ++schema;
      }

      // Before version 4, navigation properties name a relationship instead of carrying the target
      // details. Each one is matched to its association by qualified name, and the from and to
      // role values are copied onto it. Any missing relationship or role throws 903.
      if (schemaVersion < 2) {
        for (int i = 0;(i < entityTypes.Count);++i) {
          zalveZo.Jgv entityType = (zalveZo.Jgv) entityTypes[i];
          for (int j = 0;(j < entityType.B().Count);++j) {
            zalveZo.Jgm navigation = (zalveZo.Jgm) entityType.B()[j];

            int index = FindByName(associations, navigation.CE(), true);
            if (index < 0)
              {  throw new KQQ(903, "Cannot find relationship: " + navigation.CE() + "."); }
            zalveZo.JgI association = (zalveZo.JgI) associations[index];
            navigation.H(association.s());
            navigation.R(association.K());

            zalveZo.Jgg fromRole = association.y(navigation.X());
            if (fromRole == null)
              {  throw new KQQ(903, "Cannot find from role: " + navigation.X() + "."); }
            navigation.s(((zalveZo.Jgn) fromRole).s());
            navigation.B(fromRole.R());
            navigation.i(fromRole.s());
            navigation.c(((zalveZo.Jgn) fromRole).K());
            // g is called only for a non-zero K(). When both roles have one, the to role's value
            // is applied last and remains.
            if (fromRole.K() != 0)
              { navigation.g(fromRole.K()); }

            zalveZo.Jgg toRole = association.y(navigation.p());
            if (toRole == null)
              {  throw new KQQ(903, "Cannot find to role: " + navigation.p() + "."); }

            navigation.e(((zalveZo.Jgn) toRole).s());
            navigation.u(toRole.R());
            navigation.F(toRole.s());
            navigation.Q(((zalveZo.Jgn) toRole).K());
            if (toRole.K() != 0)
              { navigation.g(toRole.K()); }
          }
        }
      }

      su(0);
    }

    /// <summary>
    /// Returns the first match or -1, and also -1 for an empty name. With qualified set, an item
    /// whose H() is "NS" and R() is "Order" matches "ns.order", because M ignores case.
    /// </summary>
    private int FindByName(KQl items, String name, bool qualified) {
      if (sJ(name))
        { return -1; }

      for (int i = 0;(i < items.Count);++i) {
        zalveZo.Jgn item = (zalveZo.Jgn) items[i];
        if (M(name, (qualified ? item.H() + "." : "") + item.R())) {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Lower-cases its own copy of the path and reads the one-based number between "entry[" or
    /// "/json/value/[" and the first "]/". "/feed/entry[2]/title" gives "2" and entries[1]. Without
    /// an index, "entry/" or "json/" paths give the first entry or emptyEntry, and relative paths
    /// give the current entry. An index not followed by "]/", as in "/feed/entry[2]", falls through
    /// to null.
    /// </summary>
    private zalveZo.JgF FindEntryForPath(String path) {
      if (sJ(path))
        { return null; }

      path = path.ToLower(CultureInfo.InvariantCulture);
      bool isJson = false;
      int start = path.IndexOf("entry[", System.StringComparison.Ordinal);
      if (start < 0) {
        start = path.IndexOf("/json/value/[", System.StringComparison.Ordinal);
        isJson = true;
      }
      else {
        isJson = false;
      }

      if (start >= 0) {
        int end = path.IndexOf("]/", System.StringComparison.Ordinal);
        if (-1 != end) {
          String number;
          if (isJson)
            { number = KQJ.s(path, start + 13, end); }
          else
          {  number = KQJ.s(path, start + 6, end); }
          int position = 0;

          try {
            position = int.Parse(number);
          }
          catch (Exception)

          {  return null; }

          // JSON paths and Atom paths both use XPath's one-based index, so "entry[1]" reads
          // entries[0] and position 0 is rejected.
          if (isJson && (position > 0) && (position <= D())) {
            return (zalveZo.JgF) entries[position - 1];
          }
          else if (!isJson && (position > 0) && (position <= D())) {
            return (zalveZo.JgF) entries[position - 1];
          }
          else
          {  return null; }
        }
      }
      else {
        if ((path.IndexOf("entry/", System.StringComparison.Ordinal) >= 0) || (path.IndexOf("json/", System.StringComparison.Ordinal) >= 0)) {
          if (D() > 0)
            { return (zalveZo.JgF) entries[0]; }
          return emptyEntry;
        }
        else if (path[0]  != '/') {
          return CurrentEntry();
        }
      }

      return null;
    }

    /// <summary>
    /// Reduces an entry path to the part after the entry prefix. The offsets passed to KQJ.oI are:
    /// just past the "]/" that follows "entry[" (15 for "/feed/entry[2]/content"), 6 for "entry/",
    /// past the "]/" found after position 12 for "json/value/[", and 5 for "json/". The path keeps
    /// its case here, unlike in FindEntryForPath.
    /// </summary>
    private String GetRelativePath(String path, zalveZo.JgF entry) {
      if (sJ(path))
        { return ""; }

      if (entry != null && entry.y()) {
        int start = path.IndexOf("entry[", System.StringComparison.Ordinal);
        if (start >= 0) {
          return KQJ.oI(path, path.IndexOf("]/", start, System.StringComparison.Ordinal) + 2);
        }
        else if (path.IndexOf("entry/", System.StringComparison.Ordinal) >= 0) {
          return KQJ.oI(path, 6);
        } else if (path.IndexOf("json/value/[", System.StringComparison.Ordinal) >= 0) {
          start = path.IndexOf("]/", 12, System.StringComparison.Ordinal);
          if (start < 0)
            { return ""; }
          return KQJ.oI(path, start + 2);
        } else if (path.IndexOf("json/", System.StringComparison.Ordinal) >= 0) {
          return KQJ.oI(path, 5);
        }

        return path;
      }

      // For other entries, a "content/properties/" match is preferred over a plain "properties/"
      // match, so the kept part starts at content when it is present.
      int index = path.IndexOf("properties/", System.StringComparison.Ordinal);
      if (index >= 0) {
        if (path.IndexOf("content/properties/", System.StringComparison.Ordinal) >= 0) {
          index = path.IndexOf("content/properties/", System.StringComparison.Ordinal);
        }
        return KQJ.oI(path, index);
      }

      // A bare name such as "Name" gets the prefix of the first property's l() up to and including
      // "properties/". If that prefix is "content/properties/", the new path
      // "content/properties/Name" is resolved by the recursive call.
      String referencePath = null;
      if (entry != null && entry.K().Count != 0) {
        JgO firstProperty = (JgO) entry.K()[0];
        referencePath = firstProperty.l();
      }

      if ((Object) referencePath != null) {
        int end = referencePath.IndexOf("properties/", System.StringComparison.Ordinal);
        path = KQJ.s(referencePath, 0, end + 11) + path;
        return GetRelativePath(path, entry);
      }

      return "";
    }

    /// <summary>
    /// Both "1.0" and "2.0" map to VersionV2, and unknown prefixes keep the current version. A
    /// change is logged at level 1, and activeVersion is written only when the detected value
    /// differs.
    /// </summary>
    private void UpdateVersion(String version) {
      if (!KQJ.Sl(version)) {
        int detected = activeVersion;
        if (version.StartsWith("4.0", System.StringComparison.Ordinal))
          { detected = VersionV4; }
        else if (version.StartsWith("3.0", System.StringComparison.Ordinal))
          { detected = VersionV3; }
        else if (version.StartsWith("2.0", System.StringComparison.Ordinal))
          { detected = VersionV2; }
        else if (version.StartsWith("1.0", System.StringComparison.Ordinal))
          { detected = VersionV2; }
        else if (KQJ.ox(version, "auto"))
          { detected = VersionAuto; }

        if (detected != activeVersion) {
          qh(1, "Changing OData Version to " + version, "Info");
          activeVersion = detected;
        }
      }
    }

    /// <summary>
    /// Version 2 or 3, or the Atom format, gets the XML types. Version 4 with JSON gets full
    /// metadata. Auto mode with JSON reaches the last branch and gets odata=verbose.
    /// </summary>
    private void SetAcceptHeader() {
      if ((activeVersion < VersionV4) || (requestFormat == FormatAtom))
        { ba("application/atom+xml,application/atomsvc+xml,application/xml"); }
      else if (activeVersion == VersionV4 && requestFormat == FormatJson)
        { ba("application/json;odata.metadata=full"); }
      else if (requestFormat == FormatJson)
        { ba("application/json;odata=verbose"); }
    }

    /// <summary>
    /// Auto mode sends both the version 4 and the version 3 maximum, so a service of either kind
    /// can answer.
    /// </summary>
    private void AddVersionHeaders() {
      switch (activeVersion) {
        case VersionV4:
          AddHeader("OData-MaxVersion", "4.0");
          break;
        case VersionV3:
          AddHeader("MinDataServiceVersion", "3.0");
          AddHeader("MaxDataServiceVersion", "3.0");
          break;
        case VersionV2:
          AddHeader("MinDataServiceVersion", "2.0");
          AddHeader("MaxDataServiceVersion", "2.0");
          break;
        default:
          AddHeader("OData-MaxVersion", "4.0");
          AddHeader("MaxDataServiceVersion", "3.0");
          break;
      }
    }

    /// <summary>
    /// A header already present, under any case, is left alone. Otherwise "name: value" and CRLF
    /// are put in front of the existing inherited header text.
    /// </summary>
    private void AddHeader(String name, String value) {
      if (!HasHeader(name)) {
        String headers = name + ": " + value + "\r\n" + base.LP();
        base.hb(headers);
      }
    }

    /// <summary>
    /// True only for version 4 with the JSON format. tM and p call tR in auto mode first, so a
    /// version header seen during that call can settle activeVersion before this check.
    /// </summary>
    private bool UseJson() {
      return (activeVersion == VersionV4) && (requestFormat == FormatJson);
    }

    /// <summary>
    /// Creates an entry with POST to the service root plus resourcePath and the raw query; filter,
    /// order, paging and skipToken are not added. The body is the current entry serialized as JSON
    /// or as Atom XML, following UseJson.
    /// </summary>
    public void tM() {
      if (activeVersion == VersionAuto) {
        tR();
      }

      zalveZo.JgF entry = CurrentEntry();
      String uri = serviceRootUri;
      uri = AppendPath(uri, resourcePath, y());
      uri = AppendQuery(uri, query);

      SetAcceptHeader();
      AddVersionHeaders();

      if (UseJson()) {
        bR("application/json");
        SendRequestData(MethodPost, uri, entry.c());
      }
      else {
        bR("application/atom+xml");
        SendRequestData(MethodPost, uri, entry.F(xmlParser.Qf(), false, activeVersion));
      }
    }

    /// <summary>
    /// The URL is used exactly as given, without the service root. MERGE and unknown names are
    /// passed to tc. MERGE then goes out with MethodPut, while an unknown name such as "PATCH"
    /// keeps MethodGet. The finally block gives tc an empty string again even when the request
    /// throws.
    /// </summary>
    public void l(String method, String url, String body) {
      if (sJ(method))
        { method = "GET"; }
      method = method.ToUpper(CultureInfo.InvariantCulture);
      int methodCode = MethodGet;
      bool methodOverride = false;
      if (M(method, "GET")) {
        methodCode = MethodGet;
      }
      else if (M(method, "DELETE")) {
        methodCode = MethodDelete;
      }
      else if (M(method, "HEAD")) {
        methodCode = MethodHead;
      }
      else if (M(method, "POST")) {
        methodCode = MethodPost;
      }
      else if (M(method, "PUT")) {
        methodCode = MethodPut;
      } else if (M(method, "MERGE")) {
        tc(method);
        methodOverride = true;
        methodCode = MethodPut;
      }
      else {
        tc(method);
        methodOverride = true;
      }

      try {
        SendRequest(methodCode, url, body);
      }
      finally {
        if (methodOverride)
          { tc(""); }
      }
    }

    /// <summary>
    /// Adds If-Match with the current entry's tag unless the header text already contains If-Match.
    /// After the DELETE succeeds, the current entry is removed locally. Deleting index 2 of 3 moves
    /// the cursor to 1. Deleting the last remaining entry calls u(-1), which empties the list.
    /// Deleting index 0 of 3 keeps index 0 without refreshing resourcePath.
    /// </summary>
    public void tK() {
      if (!sJ(this.e()) && !HasHeader("If-Match")) {
        base.hb("If-Match:" + this.e() + "\r\n" + base.LP());
      }

      String uri = serviceRootUri;
      uri = AppendPath(uri, resourcePath, y());
      uri = AppendQuery(uri, query);
      SendRequest(MethodDelete, uri, "");
      if (entryIndex < entries.Count)
        { entries.RemoveAt(entryIndex); }
      if (entryIndex >= entries.Count) {
        this.u(entries.Count - 1);
      }
    }

    /// <summary>
    /// Searches the inherited header text plus otherHeaders as one lower-cased string, so the name
    /// counts as present wherever it appears in that text.
    /// </summary>
    private bool HasHeader(String name) {
      String headers = base.LP() + otherHeaders;
      if (sJ(headers))
        { return false; }

      headers = headers.ToLower(CultureInfo.InvariantCulture);
      return headers.IndexOf(name.ToLower(CultureInfo.InvariantCulture), System.StringComparison.Ordinal) >= 0;
    }

    /// <summary>
    /// Resolves the entry and the entry-relative path, then reads the value with entry.xb. When no
    /// entry matches or the relative path is empty, it throws 207.
    /// </summary>
    public String sl(String xpath) {
      zalveZo.JgF entry = FindEntryForPath(xpath);
      String relativePath = GetRelativePath(xpath, entry);
      if (entry != null && !sJ(relativePath))
        { return entry.xb(relativePath); }

      throw new KQQ(207, "Invalid xPath, please check if xPath is correct.");
    }

    /// <summary>
    /// Uses the same resolution as sl and writes through entry.tm. p also calls it to mirror a
    /// successful server update locally.
    /// </summary>
    public void X(String xpath, String value) {
      zalveZo.JgF entry = FindEntryForPath(xpath);
      String relativePath = GetRelativePath(xpath, entry);
      if (entry != null && !sJ(relativePath))
        { entry.tm(relativePath, value); }
      else
      {  throw new KQQ(207, "Invalid xPath, please check if xPath is correct."); }
    }

    /// <summary>
    /// A root that already contains "$metadata" is used as is; otherwise the segment is appended
    /// without encoding. An EDMX reply reaches ParseSchema through SendRequestData and ParseXml.
    /// </summary>
    public void tR() {
      if (sJ(serviceRootUri))
        {  throw new KQQ(901, "The ServiceRootURI must be set before get schema."); }

      String uri = serviceRootUri;
      if (uri.IndexOf("$metadata", System.StringComparison.Ordinal) < 0) {
        uri = AppendPath(uri, "$metadata", false);
      }
      SendRequest(MethodGet, uri, "");
    }

    /// <summary>
    /// Options follow a fixed order: the raw query, then $filter, $orderby, $select, $skip, $top
    /// and $skiptoken, each value passed through CJ. With filter and top set, the URI takes the
    /// form "svc/Products?$filter=...&amp;$top=...". skipToken survives Reset and is refreshed by
    /// each paged response, so repeated calls move through the pages.
    /// </summary>
    public void to() {
      if (sJ(serviceRootUri))
        {  throw new KQQ(901, "The ServiceRootURI must be set before do action."); }

      String uri = serviceRootUri;
      uri = AppendPath(uri, resourcePath, y());
      uri = AppendQuery(uri, query);
      if (!sJ(filter)) {
        uri = AppendQuery(uri, "$filter=" + this.CJ(filter, true));
      }
      if (!sJ(orderBy)) {
        uri = AppendQuery(uri, "$orderby=" + this.CJ(orderBy, true));
      }
      if (!sJ(select)) {
        uri = AppendQuery(uri, "$select=" + this.CJ(select, true));
      }
      if (!sJ(skip)) {
        uri = AppendQuery(uri, "$skip=" + this.CJ(skip, true));
      }
      if (!sJ(top)) {
        uri = AppendQuery(uri, "$top=" + this.CJ(top, true));
      }
      if (!sJ(skipToken)) {
        uri = AppendQuery(uri, "$skiptoken=" + this.CJ(skipToken, true));
      }

      SetAcceptHeader();
      AddVersionHeaders();
      SendRequest(MethodGet, uri, "");
    }

    public override void xS() {
      Reset();
    }

    /// <summary>
    /// Matches the unqualified R() of each entity set. Through su, it also moves every dependent
    /// cursor and raises the property events.
    /// </summary>
    public void sN(String name) {
      int index = FindByName(entitySets, name, false);
      if (index < 0)
        {  throw new KQQ(432, "Could not find schema entity: " + name + "."); }

      su(index);
    }

    public void sp(String name) {
      zalveZo.Jgv entityType = CurrentEntityType();
      if (entityType == null)
        {  throw new KQQ(432, "Could not find schema property: " + name + "."); }

      int index = FindByName( ((zalveZo.JgE) entityType).s(), name, false);
      if (index < 0)
        {  throw new KQQ(432, "Could not find schema property: " + name + "."); }

      sF(index);
    }

    /// <summary>
    /// complexTypeIndex changes before sQ(0) runs, so a complex type with no properties is selected
    /// and then throws 432.
    /// </summary>
    public void sx(String name) {
      int index = FindByName(complexTypes, name, false);
      if (index < 0)
        {  throw new KQQ(432, "Could not find schema complex type: " + name + "."); }

      complexTypeIndex = index;
      sQ(0);
    }

    /// <summary>
    /// Sends the whole current entry with PUT, in the same format choice as tM and with the same
    /// If-Match rule as tK.
    /// </summary>
    public void tD() {
      zalveZo.JgF entry = CurrentEntry();
      if (!sJ(this.e()) && !HasHeader("If-Match")) {
        base.hb("If-Match:" + this.e() + "\r\n" + base.LP());
      }

      String uri = serviceRootUri;
      uri = AppendPath(uri, resourcePath, y());
      uri = AppendQuery(uri, query);

      SetAcceptHeader();
      AddVersionHeaders();

      if (UseJson()) {
        bR("application/json");
        SendRequestData(MethodPut, uri, entry.c());
      }
      else {
        bR("application/atom+xml");
        SendRequestData(MethodPut, uri, entry.F(xmlParser.Qf(), false, activeVersion));
      }
    }

    public void p(String xpath, String value) {
      byte[] data;
      bool updateLocal = true;
      String httpMethod = "";
      if (activeVersion == VersionAuto) {
        tR();
      }

      if (UseJson()) {

        int valueType;
        // A path that the JSON parser does not accept is sent as a string value and is not copied
        // into the local entry afterwards.
        if (jsonParser.NF(xpath)) {
          valueType = jsonParser.Ls();
        }
        else {
          valueType = JsonTypeString;
          updateLocal = false;
        }

        String entryType = qR();
        // A type name without a leading '#' gets one, so "NS.Product" is sent as "#NS.Product".
        if (!KQJ.Sl(entryType) && (entryType[0] != '#'))
          { entryType = "#" + entryType; }

        KQl properties = new KQl();
        if (!KQJ.Sl(entryType)) {
          properties.Add((Object) new zalveZo.Jgh("@odata.type", entryType, JsonTypeString));
        }
        properties.Add((Object) new zalveZo.Jgh(xpath, value, valueType));

        zalveZo.Jgt jsonWriter = new zalveZo.Jgt();
        data = jsonWriter.s(properties);
        httpMethod = "PATCH";

        bR("application/json");
      }
      else {
        xmlParser.kD(xpath);
        zalveZo.JOu element = xmlParser.vtj;

        JmC xmlWriter = new JmC(null, ((KKz)this).v);
        xmlWriter.J(" ");
        xmlWriter.n("1.0", true, true);

        xmlWriter.s(element.NA(), element.NG());
        // Each JOr from xmlParser.Qf() becomes an attribute named "xmlns", or "xmlns:" plus its
        // J(), so the copied element keeps its prefix declarations in a standalone body.
        for (int i = 0;(i < xmlParser.Qf().Count);++i) {
          zalveZo.JOr xmlNamespace = (zalveZo.JOr) xmlParser.Qf()[i];
          String attributeName = "xmlns";
          if (!sJ(xmlNamespace.J()))
            { attributeName = attributeName + ":" + xmlNamespace.J(); }
          xmlWriter.s(attributeName, "", xmlNamespace.X());
        }

        for (int i = 0;(i < element.vst.Count);++i) {
          zalveZo.JOl attribute = (zalveZo.JOl) element.vst[i];
          String name = attribute.X();
          if (!sJ(name))
            { name = name + ":"; }
          name = name + attribute.s();
          xmlWriter.s(name, attribute.D(), attribute.V());
        }
        xmlWriter.l(value);
        xmlWriter.M();
        data = xmlWriter.e();
        bR("application/xml");
      }

      if (!sJ(this.e()) && !HasHeader("If-Match")) {
        base.hb("If-Match:" + this.e() + "\r\n" + base.LP());
      }

      String uri = serviceRootUri;
      uri = AppendPath(uri, resourcePath, y());
      uri = AppendQuery(uri, query);

      if (!KQJ.Sl(httpMethod))
        { tc(httpMethod); }
      try {
        SendRequestData(MethodPut, uri, data);
      }
      finally {
        if (!KQJ.Sl(httpMethod))
          { tc(""); }
      }
      // Only the JSON branch can clear updateLocal. If xpath cannot be resolved against the loaded
      // entries, X throws 207 even though the server call already succeeded.
      if (updateLocal)
        { X(xpath, value); }
      String etag = GetETagHeader();
      if (!sJ(etag))
        { this.e(etag); }
    }

    public bool sY(String xpath) {
      return xmlParser.sp(xpath);
    }

    /// <summary>
    /// In each branch, a true Cq() returns the current value as text and a false one stores the
    /// value from the setting. ReadFile and ReadJSONFile with a true Cq(), and GenerateEntryXML
    /// with a false one, fall through to base.Lm. RequestFormat stores any integer as given; on
    /// version 4, values other than 0 and 1 match no Accept branch and make UseJson false.
    /// </summary>
    protected internal override String Lm(KQX setting) {
      if (setting.s("TransferredHeaders")) {
        if (setting.Cq())
          { return fo(); }

      } else if ((setting.s("ReadFile") || setting.s("ReadJSONFile")) && !setting.Cq()) {
        zalveZo.KQS buffer = new zalveZo.KQS();
        zalveZo.KdK stream = null;
        try {
          stream = (zalveZo.KdK)(Stream)(new zalveZo.KQW(new zalveZo.KdY(setting.Cf())));
          // Reads the file in 16384-byte chunks until qG returns 0. Errors while closing the
          // stream are ignored, so only read failures become error 305.
          byte[] chunk = new byte[16384];
          int read;
          while ((read = stream.qG(chunk, 0, chunk.Length)) > 0) {
            buffer.n(chunk, 0, read);
          }
        }
        catch (IOException) {
          throw new KQQ(305, "Can't read file \"" + setting.Cf() + "\".");
        }
        finally {
          if (stream != null) {
            try {
              stream.LA();
            }
            catch (IOException) {
              /* No action needed. */
            }
          }
        }

        // JSON read from a file has no response Content-Type, so ParseJson receives an empty
        // string for it.
        if (setting.s("ReadJSONFile"))
          { ParseJson(buffer.n(), ""); }
        else
        {  ParseXml(buffer.n()); }

      } else if (setting.s("NameAndEmailFormat")) {
        if (setting.Cq())
          { return GetNameAndEmailFormat().ToString() ?? ""; }

        SetNameAndEmailFormat(setting.CU());

      } else if (setting.s("GenerateEntryXML") && setting.Cq()) {
        return KQJ.eh(CurrentEntry().F(xmlParser.Qf(), true, activeVersion));

      } else if (setting.s("EncodeResourcePath")) {
        if (setting.Cq())
          { return y().ToString() ?? ""; }

        s(setting.Cd());

      }
      else if(setting.s("RequestFormat")) {
        if(setting.Cq())
        { return requestFormat.ToString()?? ""; }
        requestFormat = setting.CU();
      }
      else {
        return base.Lm(setting);
      }

      return "";
    }

    /// <summary>
    /// Called by ParseSchema for each entity set; does nothing without an owner.
    /// </summary>
    public void sz(String name) {
      if (owner != null)
        { owner.FireEntity(name); }
    }

    /// <summary>
    /// The same id, title, summary and tag getters the public accessors use are read from the new
    /// entry before it becomes current.
    /// </summary>
    private void FireEntryFor(JgF entry) {
      this.l(entry.UG(), entry.Uj(), ((Jbh) entry).R(),  entry.e());
    }

    public void l(String id, String title, String summary, String etag) {
      if (owner != null)
        { owner.FireEntry(id, title, summary, etag); }
    }

    /// <summary>
    /// Called for each property by SetEntitySetIndex, so selecting an entity set reports that set's
    /// whole property list.
    /// </summary>
    public void B(String name, String typeName, bool nullable) {
      if (owner != null)
        { owner.FireProperty(name, typeName, nullable); }
    }

    public override void tk(int statusCode, String description) {
      if (owner != null)
        { owner.FireConnected(statusCode, description); }
    }

    /// <summary>
    /// The base handler runs before the owner hears of the disconnect.
    /// </summary>
    public override void tv(int statusCode, String description) {
      base.tv(statusCode, description);
      if (owner != null) {
        owner.FireDisconnected(statusCode, description);
      }
    }

    /// <summary>
    /// Version headers are applied before the owner sees the header, so the owner already observes
    /// the updated activeVersion.
    /// </summary>
    public override void tS(String field, String value) {
      if (KQJ.ox(field, "OData-Version") || KQJ.ox(field, "DataServiceVersion")) {
        UpdateVersion(value);
      }
      if (owner != null)
        { owner.FireHeader(field, value); }
    }

    public override void mI(String name, String value, String expires, String domain, String path, bool secure) {
      if (owner != null)
        { owner.FireSetCookie(name, value, expires, domain, path, secure); }
    }

    /// <summary>
    /// This handler and the two after it forward only when direction is 1; other directions are
    /// dropped.
    /// </summary>
    public override void Lf(int direction) {
      if (direction == 1)
      if (owner != null)
        { owner.FireStartTransfer(direction); }
    }

    public override void kS(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (direction == 1)
      if (owner != null)
        { owner.FireTransfer(direction, bytesTransferred, percentDone, text); }
    }

    public override void Lt(int direction) {
      if (direction == 1)
      if (owner != null)
        { owner.FireEndTransfer(direction); }
    }

    public override void tI(int errorCode, String description) {
      if (owner != null)
        { owner.FireError(errorCode, description); }
    }

    public override void qL(String httpVersion, int statusCode, String description) {
      if (owner != null)
        { owner.FireStatus(httpVersion, statusCode, description); }
    }

    public override void qh(int logLevel, String message, String logType) {
      if (owner != null) {
        owner.FireLog(logLevel, message, logType);
      }
    }

    /// <summary>
    /// The three-byte UTF-8 byte order mark, compared with the start of each response body in
    /// SendRequestData.
    /// </summary>
    private readonly static byte[] Utf8Bom = {(byte) 239, (byte) 187, (byte) 191};
  }
}
