/*
 * Reads an OPML document with the HKo reader and reports its content through the HVw wrapper.
 * J(file) resets the reader, loads the file and walks from the root: first an event for each child
 * tag of head with its name and value, then a depth-first walk of the body's outline elements.
 * Each outline event carries its depth, its known attributes and a list of the names of its other
 * attributes. Navigation uses MZ path strings, and every descent is paired with ".." so the reader
 * is back at the parent afterwards.
 */
using System;

namespace pellelor
{
  internal sealed class Hrd : rAK
  {
    private HKo xml = null;
    private HVw wrapper = null;

    public Hrd(Object pWrapper, Object co) : base(co)
    {
      if (pWrapper is HVw) {
        wrapper = (HVw) pWrapper;
      }
      xml = new HKo(null, co);
    }

    public override void gF(bool disposing) {
      // The XML reader is created by this object, so it is disposed here before the base.
      if (xml != null) xml.Dispose();
      base.gF(disposing);
    }


    public void J(string pFile)
    {
      ResetParser();
      xml.MW(true);
      xml.Mg(pFile);

      ParseDocument();
    }

    public string M(string pDocument)
    {
      return xml.MS(pDocument);
    }


    public void J()
    {
      ResetParser();
    }


    private void ResetParser()
    {
      xml.Xi();
      xml.MW(true);
      xml.MU(true);
    }

    private void ParseDocument()
    {
      // Every parse starts from the document root, whatever the reader's position.
      xml.MZ("/");

      // Find the OPML root element.
      if (!IsElement("opml")) {
        // Throws 800 when the root element is not exactly "opml".
        throw new Hoe(800, "Missing OPML root element.");
      }

      // Find the head element.
      if (xml.Mf("head")) {
        xml.MZ("head");

        Hct headTags = xml.MB();
        for (int x = 0; x < headTags.Count; x++) {
          HKX headTag = (HKX)headTags[x];
          J(headTag.J(), headTag.T());
        }
        xml.MZ("..");
      }

      // Find the body element.
      if (xml.Mf("body")) {
        xml.MZ("body");
        // Children are addressed by one-based "[x]" position, and the count is read again after
        // each return with "..". Elements that are not outlines are skipped.
        for (int x = 1; x <= xml.MB().Count; x++) {
          xml.MZ("[" + x + "]");
          if (IsElement("outline")) {
            ParseOutline(0); //Top level outline corresponds to depth 0.
          }
          xml.MZ("..");
        }
        xml.MZ("..");
      }
    }

    private void ParseOutline(int depth)
    {
      // Fire the OPML element event using the relevant information.
      Hce extAttributes = new Hce();
      string outlineText = "";
      string outlineType = "";
      string outlineTitle = "";
      string outlineUrl = "";
      string outlineXmlUrl = "";
      string outlineHtmlUrl = "";
      string outlineCreated = "";
      string outlineDescription = "";

      // Attribute names are compared with case, so "XMLURL" counts as an extra attribute, not as
      // xmlUrl.
      for (int x = 0; x < xml.xij.Count; x++) {
        HKQ currAttr = (HKQ)xml.xij[x];
        if (currAttr.R().Equals("text")) {
          outlineText = currAttr.Y();
        } else if (currAttr.R().Equals("type")) {
          outlineType = currAttr.Y();
        } else if (currAttr.R().Equals("title")) {
          outlineTitle = currAttr.Y();
        } else if (currAttr.R().Equals("url")) {
          outlineUrl = currAttr.Y();
        } else if (currAttr.R().Equals("xmlUrl")) {
          outlineXmlUrl = currAttr.Y();
        } else if (currAttr.R().Equals("htmlUrl")) {
          outlineHtmlUrl = currAttr.Y();
        } else if (currAttr.R().Equals("created")) {
          outlineCreated = currAttr.Y();
        } else if (currAttr.R().Equals("description")) {
          outlineDescription = currAttr.Y();
        } else {
          // Other attribute names are joined with commas; attributes text, foo and bar give
          // "foo,bar".
          if (extAttributes.J() > 0) extAttributes.Ni(",");
          extAttributes.Ni(currAttr.R());
        }
      }
      // The event for a parent fires before those of its children.
      J(depth, outlineText, outlineType, outlineTitle, outlineUrl, outlineXmlUrl, outlineHtmlUrl, outlineCreated, outlineDescription, extAttributes.u());

      // Check for child OPML elements and fire new events if found.
      for (int x = 1; x <= xml.MB().Count; x++) {
        xml.MZ("[" + x + "]");
        if (IsElement("outline")) ParseOutline(depth + 1);
        xml.MZ("..");
      }
    }

    private bool IsElement(string pName)
    {
      return xml.Mr().Equals(pName);
    }

    // Event wrappers.

    protected internal void J(string tag, string value)
    {
      if (wrapper != null) {
        wrapper.VX(tag, value);
      }
    }

    protected internal void J(int depth, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string created, string description, string extAttributes)
    {
      if (wrapper != null) {
        wrapper.y(depth, text, type, title, url, xmlUrl, htmlUrl, created, description, extAttributes);
      }
    }
  }
}
