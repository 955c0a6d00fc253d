/*
 * Builds an in-memory schema from a JSON-style schema file plus a separate segments file. i sets
 * up the reader and calls ParseSchema, which requires Release and DocumentType, resolves and loads
 * the segment table, then turns /json/TransactionSet into loops. LoadSegments reads Qualifiers
 * before Segments, because each element's qualifierref is looked up in the qualifiers already
 * read. When dpl is true, segment tables are shared through the static cache keyed by path, and
 * T() empties that cache.
 */
using System.Collections;
using System.IO;

namespace ibe160C
{
  internal sealed class IJE : uK
  {
    /// <summary>
    /// Process-wide switch. When true, ParseSchema goes through GetCachedSegments, so schemas that
    /// name the same segments path share one segment Hashtable instead of reparsing the file.
    /// </summary>
    public static bool dpl = false;

    /// <summary>
    /// Maps a segments file path to its parsed segment Hashtable. GetCachedSegments fills it and
    /// T() empties it.
    /// </summary>
    private static Hashtable cache = new Hashtable();

    /// <summary>
    /// Parses a schema file; IO failures are wrapped as EdiEngineException. With no segments path, segments come
    /// from the schema's directory.
    /// </summary>
    public static IJl i(string schemaPath, string segmentsPath)
    {
      FilePath file = new FilePath(schemaPath);
      JsonDocumentReader parser = new JsonDocumentReader(null, new object());
      parser.x(true);
      parser.F(true);
      parser.C(true);
      parser.e(false);
      try {
        // Only IOException is wrapped here. An EdiEngineException raised while parsing, such as
        // code 1044, passes through unchanged.
        return ParseSchema(parser, file, segmentsPath);
      } catch (IOException ex) {
        throw new EdiEngineException(ex);
      }
    }

    public static void T() {
      lock (cache) {
        cache.Clear();
      }
    }

    private static IJl ParseSchema(JsonDocumentReader parser, FilePath file, string segmentsPath) {
      IJl result = new IJl();

      ReadFile(parser, file.wv());
      string release = "";
      // Release is required, and it is also used below to build the default segments file name, so
      // it has to be read before the segments path is resolved.
      if (parser.q("/json/Release")) {
        release = parser.x();
        result.C(release);
      }
      else {
        throw new EdiEngineException(1044, "Invalid schema.");
      }
      if (parser.q("/json/DocumentType"))
        result.v(parser.x());
      else
        throw new EdiEngineException(1044, "Invalid schema.");
      Hashtable segments;
      // A null or empty segmentsPath selects a default file. Example: with file.w() giving "/s"
      // and release "R1", the first candidate is "/s/MelmeTro_R1.json"; if Iul.wv rejects it,
      // "/s/R1.json" is used.
      if ((segmentsPath == null) || (segmentsPath.Length <= 0)) {
        string directory = file.w() +
          '/';
        string path = directory + "MelmeTro_" + release + ".json";
        if (!Iul.wv(path)) {
          path = directory + release + ".json";
        }
        if (dpl)
        {
          segments = GetCachedSegments(path);
          result.x(segments);
        }
        else {
          result.x(LoadSegments(path));
        }
      }
      else if (dpl)
      {
        segments = GetCachedSegments(segmentsPath);
        result.x(segments);
      }
      else {
        result.x(LoadSegments(segmentsPath));
      }

      // ParseTransactionSet starts at the first child of TransactionSet and walks its siblings, so
      // each top-level entry becomes one loop.
      result.b(ParseTransactionSet(parser.o("/json/TransactionSet").T()));

      return result;
    }

    private static IJv ParseElement(JsonNode node, Hashtable qualifiers)
    {
      IJv element = new IJv();
      // Keys not listed below are ignored, and a later key overwrites an earlier one that sets the
      // same value.
      JsonNode child = node.T();
      while (child != null) {
        string key = Iul.j(child.j());
        string value = child.o();
        if (key.Equals("id"))
          element.K(value);
        else if (key.Equals("name"))
          element.H(value);
        else if (key.Equals("desc"))
          element.q(value);
        else if (key.Equals("required"))
          element.T(value);
        else if (key.Equals("repeat"))
          element.P(Iul.v(child.o()));
        else if (key.Equals("datatype"))
          element.U(value);
        else if (key.Equals("length"))
        {
          // "length" sets both bounds. Example: 5 gives minlength 5 and, through G(), maxlength 5;
          // a later minlength or maxlength key still overrides either bound.
          element.y(Iul.v(value));
          element.F(element.G());
        }
        else if (key.Equals("minlength"))
          element.y(Iul.v(value));
        else if (key.Equals("maxlength"))
          element.F(Iul.v(value));
        else if (key.Equals("qualifiers"))
          element.Z(ParseQualifier(child));
        else if (key.Equals("count"))
          element.v(Iul.v(value));
        else if (key.Equals("components"))
          ParseComponents(element, child, qualifiers);
        else if (key.Equals("qualifierref"))
        {
          string reference = value;
          reference = reference.Trim();

          // The trimmed reference has to equal a qualifier name stored by LoadSegments. Otherwise
          // the whole parse stops with 1044, and the message names the reference.
          IJu qualifier = (IJu)wx.M(qualifiers, reference);

          if (qualifier == null) {
            throw new EdiEngineException(1044, "Invalid schema: Cannot find Qualifier \"" + reference + "\".");
          }

          element.Z(qualifier);
        }

        child = child.l();
      }
      return element;
    }

    private static void ParseComponents(IJv element, JsonNode node, Hashtable qualifiers)
    {
      JsonNode child = node.T();
      while (child != null) {
        // Components are parsed by ParseElement itself, so they can nest to any depth and use the
        // same qualifier table. Adding one through element.i clears the element's data type.
        IJv component = ParseElement(child, qualifiers);
        if (component == null)
          break;
        element.i(component);

        child = child.l();
      }
    }

    private static void ReadFile(JsonDocumentReader parser, string path)
    {
      EngineStream stream = null;
      try {
        stream = new FileInputStream(path);
        // The file reaches the parser in chunks of up to 10000 bytes. Each chunk is converted by
        // Pb.F and passed to parser.K.
        byte[] buffer = new byte[10000];
        int read;
        while ((read = stream.ca(buffer)) > 0)
          parser.K(Pb.F(buffer, 0, read));
      }
      catch (IOException ex) {
        // Read failures become code 1000. A failure while closing is swallowed, so it cannot
        // replace an exception already in flight.
        throw new EdiEngineException(1000, "Could not parse file: " + EdiEngineException.G(ex));
      } finally {
        if (stream != null)
          try { stream.EV();
          } catch (IOException) { }
      }
    }

    private static Hashtable LoadSegments(string path)
    {
      Hashtable segments = new Hashtable();

      JsonDocumentReader parser = new JsonDocumentReader(null, new object());
      parser.x(true);
      parser.F(true);
      parser.C(true);
      parser.e(false);
      ReadFile(parser, path);

      Hashtable qualifiers = new Hashtable();

      // Qualifiers are optional and Segments is required. Qualifiers are read first so that
      // qualifierref lookups in ParseElement can find them.
      JsonNode qualifiersNode = parser.o("/json/Qualifiers");
      JsonNode node = null;

      if (qualifiersNode != null) {
        node = qualifiersNode.T();
        while (node != null) {
          IJu qualifier = ParseQualifier(node);
          wx.M(qualifiers, qualifier.F(), qualifier);

          node = node.l();
        }
      }

      JsonNode segmentsNode = parser.o("/json/Segments");
      if (segmentsNode == null) {
        throw new EdiEngineException(1044, "Invalid schema.");
      }

      node = segmentsNode.T();
      while (node != null) {
        IJC segment = ParseSegment(node, qualifiers);
        // A segment node with no name yields null, which ends the loop; later siblings are then
        // left unread.
        if (segment == null)
          break;
        wx.M(segments, segment.x(), segment);

        node = node.l();
      }

      return segments;
    }

    private static IJu ParseQualifier(JsonNode node)
    {
      IJu qualifier = new IJu();
      JsonNode current = node;
      // The node's own name becomes the qualifier name. Each child adds its name as a code and its
      // value as a description, so q(i) and P(i) describe the same entry.
      qualifier.r(current.j());
      current = current.T();
      while (current != null) {
        qualifier.T(current.j());
        qualifier.x(current.o());
        current = current.l();
      }

      return qualifier;
    }

    private static IJC ParseSegment(JsonNode node, Hashtable qualifiers)
    {
      string tag = node.j();
      if (tag == null) {
        return null;
      }
      IJC segment = new IJC(tag);
      JsonNode elementsNode = node.K("Elements");
      JsonNode child = elementsNode.T();
      while (child != null) {
        IJv element = ParseElement(child, qualifiers);
        if (element == null)
          break;
        segment.e(element);
        child = child.l();
      }

      return segment;
    }

    private static EngineArrayList ParseTransactionSet(JsonNode node)
    {
      EngineArrayList loops = new EngineArrayList();
      JsonNode first = node;
      for (JsonNode current = first; current != null; current =
        current.l())
      {
        IJn loop = ParseLoop(current);
        loops.Add(loop);
      }

      return loops;
    }
    private static IJn ParseLoop(JsonNode node) {
      IJn loop = new IJn();
      JsonNode child = node.T();
      while (child != null) {
        string key = Iul.j(child.j());
        string value = child.o();
        if (key.Equals("id"))
          loop.m(value);
        else if (key.Equals("min"))
        {
          int min = Iul.v(value);
          loop.F(min);
        }
        else if (key.Equals("max"))
        {
          // Quotes are stripped before the value is read. Example: "\"5\"" sets 5, "0" or any
          // negative value is raised to 1, and "unbounded" becomes 999999.
          string max = value.Replace("\"", "");
          if (Pb.fq(max, "unbounded"))
          {
            loop.w(999999);
          }
          else {
            int limit = Iul.v(max);
            loop.w(limit <= 0 ? 1 : limit);
          }
        }
        else if (key.Equals("loop"))
        {
          ParseChildren(child, loop);
        } else if (key.Equals("choice")) {
          loop.P(true);
          ParseChildren(child, loop);
        }

        child = child.l();
      }
      return loop;
    }

    private static void ParseChildren(JsonNode node, IJn parent)
    {
      JsonNode child = node.T();
      while (child != null) {
        IJn loop = ParseLoop(child);
        if (loop == null)
          break;
        parent.q(loop);
        child = child.l();
      }
    }

    private static Hashtable GetCachedSegments(string path) {
      // A path that is already cached is not parsed again. Otherwise LoadSegments parses the file,
      // and the result is stored under the path inside the lock.
      if (cache.ContainsKey(path))
        return (Hashtable)wx.M(cache, path);
      Hashtable segments = LoadSegments(path);

      lock (cache) {
        wx.M(cache, path, segments); }
      return segments;
    }
  }
}
