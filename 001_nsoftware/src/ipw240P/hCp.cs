/*
 * Parses a WebDAV multistatus XML body event by event, tracking nesting with a numeric state (0
 * outside, 1 in multistatus, 2 in response, 3 in propstat, 4 in prop) and a skipDepth counter for
 * elements that are ignored or captured. Start-element calls (TT) advance the state and choose a
 * text buffer, character events (fN, XS) fill that buffer, and end-element calls (TX) store or
 * report what was collected and step the state back. When owner.nlu is true, the listed DAV
 * properties and names accepted by owner.nma.v are gathered and passed to owner.s once per
 * propstat. Otherwise each property element is captured as raw text, and the whole response is
 * rebuilt in responseXml and passed to owner.E. Namespace declarations from Xm are kept both in
 * owner.O() and in the in-scope prefix lists used to rebuild tags.
 */
using System;
using System.Resources;
using ipw240p;

namespace ipw240p
{
  internal sealed class hCp : hCk
  {

    hqZ owner;
    /// <summary>
    /// Nesting depth below the element that started skipping or capturing; zero means the next
    /// start tag is interpreted by the state machine.
    /// </summary>
    private int skipDepth = 0;
    /// <summary>
    /// Buffer that fN and XS append character data to; null means text is dropped.
    /// </summary>
    private hyZ currentText = null;
    /// <summary>
    /// Raw copy of the current property element when owner.nlu is false, seeded with its start tag
    /// and then extended character by character in fo and fa.
    /// </summary>
    private hyZ rawElement = null;
    /// <summary>
    /// Raw copy of the current response, built the same way and handed to owner.E when the response
    /// ends.
    /// </summary>
    private huT responseXml = null;

    private hyZ href = new hyZ();
    private hyZ status = new hyZ();
    private hyZ responseDescription = new hyZ();
    private hyZ displayName = new hyZ();
    private hyZ contentLanguage = new hyZ();
    private hyZ contentLength = new hyZ();
    private hyZ contentType = new hyZ();
    private hyZ lastModified = new hyZ();

    private bool isCollection = false;
    private int state = 0;
    /// <summary>
    /// Stays -1 until a propstat starts; it then holds owner.w() from that moment, so the status
    /// can be applied to entries added since.
    /// </summary>
    private int firstPropertyIndex = -1;

    /// <summary>
    /// prefixes and namespaceUris are parallel lists of in-scope declarations, where index i of one
    /// pairs with index i of the other.
    /// </summary>
    private hyB prefixes = new hyB();
    private hyB namespaceUris = new hyB();
    /// <summary>
    /// Attributes of the last start tag passed through BuildAttributeList, read when a raw property
    /// element ends.
    /// </summary>
    private hyB currentAttributes = new hyB();

    internal hCp(hqZ owner, object context) : base(null, context)
    {
      this.owner = owner;
      oA(false);
      oo(true);
    }

    public async override System.Threading.Tasks.Task fo(string text)
    {
      if ((text == null) || (text.Length == 0))
        return;
      // Each character is mirrored into whichever raw buffers are open before it is handed to the
      // base class one character at a time, so the copies keep pace with what the base consumes.
      for (int i = 0; i < text.Length; ++i)
      {
        char c = (text[i]);
        if (rawElement != null)
          rawElement.So(c);
        if (responseXml != null)
          responseXml.M((int)c);
        await base.fo(huu.E(text, i, i + 1));
      }
    }

    public override void fa(string text)
    {
      if ((text == null) || (text.Length == 0))
        return;
      for (int i = 0; i < text.Length; ++i)
      {
        char c = (text[i]);
        if (rawElement != null)
          rawElement.So(c);
        if (responseXml != null)
          responseXml.M((int)c);
        base.fa(huu.E(text, i, i + 1));
      }
    }

    public override void fR()
    {
      // state returns to 0 so the next document starts outside multistatus.
      base.fR();
      state = 0;
    }

    /// <summary>
    /// Rebuilds a start tag's attribute text: an xmlns declaration for every in-scope prefix, then
    /// each ogt attribute as an optional y() plus a colon, then l()="k()". With prefix D bound to
    /// DAV: and one attribute whose y() is empty, l() is lang and k() is en, the result is '
    /// xmlns:D="DAV:" lang="en"'.
    /// </summary>
    private string BuildAttributeList()
    {
      hyZ result = new hyZ();
      for (int i = 0; i < prefixes.Count; ++i)
      {
        try
        {
          result.So(" xmlns:").So(((string) (prefixes[i]))).So("=\"").So(((string)(namespaceUris[i]))).So("\"");
        }
        catch (Exception)
        {
        }
      }
      for (int i = 0; i < ogt.Count; ++i)
      {
        hCn attribute = ((hCn)(ogt[i]));
        try
        {
          result.So(" ").So(string.IsNullOrEmpty(attribute.y()) ? "" : attribute.y() + ":").So(attribute.l()).So("=\"").So(attribute.k()).So("\"");
        }
        catch (hua ex)
        {
          V(ex);
        }
      }
      // The snapshot is what TX later reads for the property element's attributes.
      currentAttributes = ((hyB)(ogt.Clone()));
      return result.y();
    }

    public override void TT(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
    {
      currentText = null;
      // Outside prop, an open skip only deepens, so descendants of an ignored or text-collecting
      // element are not interpreted.
      if ((skipDepth > 0) && (state != 4))
      {
        ++skipDepth;
        return;
      }
      // Names are compared as namespace plus local name, e.g. 'DAV:' + 'response' gives
      // 'DAV:response'.
      string name = namespaceUri + localName;
      switch (state)
      {
        case 0:
          if (name.Equals("DAV:multistatus"))
          {
            state = 1;
            return;
          }
          ++skipDepth;
          return;
        case 1:
          if (name.Equals("DAV:response"))
          {
            state = 2;
            owner.x();
            responseXml = new huT();
            href = new hyZ();
            // responseXml starts with the rebuilt opening tag, and later characters arrive through
            // fo and fa.
            responseXml.c("<").c(qualifiedName).c(BuildAttributeList()).c(">");
            return;
          }
          ++skipDepth;
          return;
        case 2:
          if (name.Equals("DAV:href"))
          {
            // href, status and responsedescription fall through to ++skipDepth, so their text is
            // collected while skipped and their end tag only unwinds the depth.
            currentText = href;
          }
          else if (name.Equals("DAV:propstat"))
          {
            state = 3;
            // TX applies the status to every index from this value up to owner.w() at propstat
            // end.
            firstPropertyIndex = owner.w();
            status = new hyZ();
            return;
          }
          ++skipDepth;
          return;
        case 3:
          if (name.Equals("DAV:status"))
          {
            currentText = status;
          }
          else if (name.Equals("DAV:prop"))
          {
            state = 4;
            return;
          }
          else if (name.Equals("DAV:responsedescription"))
          {
            currentText = responseDescription;
          }
          ++skipDepth;
          return;
      }
      // In state 4 a nonzero skipDepth means the tag is inside a property element, so nested tags
      // only deepen.
      if (skipDepth != 0)
      {
        ++skipDepth;
        return;
      }
      // Only the listed DAV properties or names accepted by owner.nma.v get a fresh buffer; any
      // other property leaves currentText null and its text is dropped.
      if (owner.nlu)
      {
        if (name.Equals("DAV:displayname"))
        {
          currentText = new hyZ();
        }
        else if (name.Equals("DAV:getcontentlanguage"))
        {
          currentText = new hyZ();
        }
        else if (name.Equals("DAV:getcontentlength"))
        {
          currentText = new hyZ();
        }
        else if (name.Equals("DAV:getcontenttype"))
        {
          currentText = new hyZ();
        }
        else if (name.Equals("DAV:getlastmodified"))
        {
          currentText = new hyZ();
        }
        else if (owner.nma.v(localName) >= 0)
        {
          currentText = new hyZ();
        }
      }
      else
      {
        // Every property is captured raw, starting with its rebuilt start tag.
        rawElement = new hyZ();
        rawElement.So("<").So(qualifiedName).So(BuildAttributeList()).So(isEmpty ? "/>" : ">");
      }
      // The property element itself counts as depth 1.
      ++skipDepth;
    }

    public override void TX(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
    {
      // Mirrors TT: outside prop, skipped elements only unwind depth, which includes the href,
      // status and responsedescription collectors.
      if ((skipDepth > 0) && (state != 4))
      {
        --skipDepth;
        return;
      }
      switch (state)
      {
        case 1:
          state = 0;
          return;
        case 2:
          state = 1;
          if (!owner.nlu)
          {
            owner.E(href.y(), responseXml.M());
          }
          href = null;
          responseXml = null;
          return;
        case 3:
          state = 2;
          if (owner.nlu)
          {
            // An empty getcontentlength gives 0; otherwise its text goes through huu.Ax.
            owner.s(href.y(), displayName.y(), contentLanguage.y(), (contentLength.l() == 0) ? 0 : huu.Ax(contentLength.y()), contentType.y(), lastModified.y(), isCollection);
          }
          else
          {
            try
            {
              // For status 'HTTP/1.1 404 Not Found' with description 'gone', code is '404' and
              // statusText becomes 'Not Found: gone'; a 200 code never gets the description
              // appended.
              string code = A(status.y());
              string statusText = Q(status.y());
              if (!code.Equals("200") && (responseDescription.l() > 0))
              {
                statusText += ": " + responseDescription.y();
              }
              // Only entries added during this propstat receive the status, and only if the status
              // element had text.
              if ((firstPropertyIndex > -1) && (status.l() > 0))
              {
                for (int i = firstPropertyIndex; i < owner.w(); ++i)
                {
                  owner.hC(i).x(statusText);
                }
              }
            }
            catch (hua)
            {
            }
          }
          // Per-propstat values are reset so the next propstat in the same response starts empty.
          displayName = new hyZ();
          contentLanguage = new hyZ();
          contentLength = new hyZ();
          contentType = new hyZ();
          lastModified = new hyZ();
          isCollection = false;
          if ((owner.nma.c() > 0) && owner.nlu) owner.x();
          firstPropertyIndex = -1;
          status = new hyZ();
          return;
        case 4:
          break;
        default:
          return;
      }
      // In prop with no depth, this is the end of prop itself, so the state returns to propstat.
      if (skipDepth == 0)
      {
        state = 3;
        return;
      }
      --skipDepth;
      // When depth drops to 0, the closing tag ends a top-level property and its collected value
      // is stored.
      if (skipDepth == 0)
      {
        string name = namespaceUri + localName;
        try
        {
          if (owner.nlu)
          {
            if (name.Equals("DAV:displayname"))
            {
              displayName = currentText;
            }
            else if (name.Equals("DAV:getcontentlanguage"))
            {
              contentLanguage = currentText;
            }
            else if (name.Equals("DAV:getcontentlength"))
            {
              contentLength = currentText;
            }
            else if (name.Equals("DAV:getcontenttype"))
            {
              contentType = currentText;
            }
            else if (name.Equals("DAV:getlastmodified"))
            {
              lastModified = currentText;
            }
            else if (owner.nma.v(localName) >= 0)
            {
              // A new entry is made at index owner.w() after owner.hf(index+1), then filled with
              // the local name, namespace URI and text.
              int index = owner.w();
              owner.hf(index+1);
              ul property = owner.hC(index);
              property.A(localName);
              property.Q(namespaceUri);
              property.v((currentText == null) ? "" : currentText.y());
            }
          }
          else
          {
            int index = owner.w();
            owner.hf(index+1);
            ul property = owner.hC(index);
            // Attributes are joined with spaces as y():l()="k()".
            string attributes = "";
            for (int j = 0; j < currentAttributes.Count; ++j)
            {
              if (j > 0)
              {
                attributes += " ";
              }
              hCn attribute = ((hCn)(currentAttributes[j]));
              attributes += attribute.y() + ":" + attribute.l() +"=\"" + attribute.k() + "\"";
            }
            currentAttributes.Clear();
            // The prefix is the part of qualifiedName before the first colon, e.g. 'D' from
            // 'D:foo', or empty when there is no colon.
            string prefix = (qualifiedName.IndexOf(":", StringComparison.Ordinal) >= 0) ? huu.E(qualifiedName, 0, qualifiedName.IndexOf(":", StringComparison.Ordinal)) : "";
            property.l(attributes);
            property.A(localName);
            property.Q(GetNamespaceForPrefix(prefix));
            string raw = rawElement.y();
            // The value is the text between the first '>' and the last '<' of the raw copy: for
            // '<D:foo>ab</D:foo>', start is 7 and end is 9, giving 'ab'. For '<D:foo/>', end is 0,
            // so no value is set.
            int start = raw.IndexOf(">", StringComparison.Ordinal) + 1;
            int end = raw.LastIndexOf("<", StringComparison.Ordinal);
            if ((start > 0) && (end > start))
            {
              property.v(huu.E(raw, start, end));
            }
            rawElement = null;
          }
        }
        catch (hua)
        {
        }
      }
      else if ((skipDepth == 1) && owner.nlu)
      {

        // Depth 1 after unwinding means the closing element was a direct child of a property
        // element, and a DAV:collection there sets isCollection.
        string name = namespaceUri + localName;
        if (name.Equals("DAV:collection")) isCollection = true;
      }
    }

    public async override System.Threading.Tasks.Task TJ(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
    {
      // Runs the synchronous end handler, and nothing is awaited.
      TX(namespaceUri, localName, qualifiedName, isEmpty);
    }

    /// <summary>
    /// Fills buffer with one of the five predefined XML entities, or with '#' plus decimal digits
    /// parsed by int.Parse, so '#65' yields 'A'. For '#x41', int.Parse throws and the exception is
    /// swallowed, so like an unknown name it is written back as '&amp;#x41;'.
    /// </summary>
    public override void XW(string entityName, hyZ buffer)
    {
      buffer.v(0);
      if (entityName.Equals("lt"))
      {
        buffer.So("<");
      }
      else if (entityName.Equals("gt"))
      {
        buffer.So(">");
      }
      else if (entityName.Equals("amp"))
      {
        buffer.So("&");
      }
      else if (entityName.Equals("apos"))
      {
        buffer.So("'");
      }
      else if (entityName.Equals("quot"))
      {
        buffer.So("\"");
      }
      else if (entityName.StartsWith("#", StringComparison.Ordinal))
      {
        try
        {
          char c = (char)int.Parse(huu.qG(entityName, 1));
          buffer.So(c);
        }
        catch (Exception)
        {
        }
      }
      if (buffer.l() == 0)
      {
        buffer.So("&" + entityName + ";");
      }
    }

    /// <summary>
    /// Linear search of owner.O() for the first entry whose g() equals prefix, returning its B(),
    /// or an empty string when none matches.
    /// </summary>
    string GetNamespaceForPrefix(string prefix)
    {
      for (int i = 0; i < owner.O().Count; ++i)
      {
        hCw ns = ((hCw)(owner.O()[i]));
        if (ns.g().Equals(prefix))
        {
          return ns.B();
        }
      }
      return "";
    }

    /// <summary>
    /// Returns the second value hyn's y() yields; with space-separated tokens, 'HTTP/1.1 404 Not
    /// Found' gives '404'. Any failure yields '200'.
    /// </summary>
    protected internal string A(string statusLine)
    {
      hyn tokens = new hyn(statusLine);
      try
      {
        tokens.y();
        return tokens.y();
      }
      catch (Exception)
      {
        return "200";
      }
    }
    /// <summary>
    /// Returns the text after the code and one separator: for 'HTTP/1.1 207 Multi-Status', start =
    /// 9 + 3 + 1 = 13, giving 'Multi-Status'. Nothing after the code, or any failure, yields 'OK'.
    /// </summary>
    protected internal string Q(string statusLine)
    {
      hyn tokens = new hyn(statusLine);
      try
      {
        tokens.y();
        string code = tokens.y();
        int start = statusLine.IndexOf(code, StringComparison.Ordinal) + code.Length + 1;
        if (start < statusLine.Length)
          return huu.qG(statusLine, start);
        else
          return "OK";
      }
      catch (Exception)
      {
        return "OK";
      }
    }
    /// <summary>
    /// In owner.O() only the first prefix seen for a URI is kept, while the in-scope lists rebind
    /// an already declared prefix to its new URI at the same index.
    /// </summary>
    public override void Xm(string prefix, string uri)
    {
      hyB namespaces = owner.O();
      bool known = false;
      for (int i = 0; i < namespaces.Count; ++i) {
        if (((hCw)(namespaces[i])).B().Equals(uri))
        {
          known = true;
        }
      }
      if (!known)
      {
        owner.O().Add(new hCw(uri, prefix));
      }
      int index = prefixes.IndexOf(prefix);
      if (index < 0)
      {
        prefixes.Add(prefix);
        namespaceUris.Add(uri);
      }
      else
      {
        namespaceUris.D(uri, index);
      }
    }
    /// <summary>
    /// Ends a prefix's scope by removing the pair at the same index from both parallel lists.
    /// </summary>
    public override void fR(string prefix)
    {
      int index = prefixes.IndexOf(prefix);
      if (index > -1)
      {
        prefixes.RemoveAt(index);
        namespaceUris.RemoveAt(index);
      }
    }
    /// <summary>
    /// Character data goes only to the buffer chosen by the latest start tag; with none chosen it
    /// is discarded.
    /// </summary>
    public override void fN(string text)
    {
      if (currentText != null)
      {
        currentText.So(text);
      }
    }

    public override void XS(string kind, string data)
    {
      if (currentText != null)
      {
        // Only CDATA sections add text; other kinds are ignored.
        if (kind.Equals("CDATA"))
        {
          currentText.So(data);
        }
      }
    }
  }

}
