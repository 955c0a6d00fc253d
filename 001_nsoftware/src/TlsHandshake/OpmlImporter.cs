/*
 * Walks an OPML document with a cursor-style XPath loader and reports what it finds to an optional
 * IFeedCore callback object. ImportFromUrlAsync prepares the loader, reads the file, then
 * ParseOpmlAsync checks that the root is "opml", reports each head child as a name/content pair,
 * and descends the body's outline elements recursively with a depth counter. Every step into a
 * child is paired with a ".." step back out, so each helper must leave the loader's shared cursor
 * where it found it. Without an IFeedCore, parsing still runs but nothing is reported.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
    class OpmlImporter : ExpectSession
    {
    /// <summary>
    /// Raised by ParseOpmlAsync when the top element is not named "opml".
    /// </summary>
    public const int MissingRootErrorCode = 800;
    // impl err

    public const int MissingFieldErrorCode = 801;
    // missing required OPML elements

    private DocumentLoader loader;

    /// <summary>
    /// Stays null unless the constructor's first argument implements IFeedCore; the Add methods
    /// then skip their callbacks.
    /// </summary>
    private IFeedCore feedCore;

    // bridge ref
    // **********************************************************************
    // OpmlImporter
    // **********************************************************************
    public OpmlImporter(object e, object o) : base(o)
    {
      // Objects that do not implement IFeedCore are ignored here rather than rejected.
      if (e is IFeedCore)
      {
        feedCore = (IFeedCore)e;
      }
      loader = new DocumentLoader(null, o);
    }

    // **********************************************************************
    // OnGuiAvailable
    // **********************************************************************
    public override void OnGuiAvailable(bool e)
    {
      // The loader is disposed before the base class handles the notification.
      if (loader != null)
      {
        loader.Dispose();
      }
      base.OnGuiAvailable(e);
    }

    // **********************************************************************
    // ImportFromUrlAsync: Imports an OPML file.
    // **********************************************************************
    public async Task ImportFromUrlAsync(string e)
    {
      // The order matters: ParseOpmlAsync navigates the content loaded by ReadFileAsync, so it has
      // to run after the read.
      await PrepareReaderAsync().ConfigureAwait(false);
      loader.SetBuildDom(true);
      await loader.ReadFileAsync(e).ConfigureAwait(false);
      await ParseOpmlAsync().ConfigureAwait(false);
    }
    public string ReadNodeText(string e)
    {
      // Reads the named attribute at the loader's current cursor position.
      return loader.GetAttribute(e);
    }

    // **********************************************************************
    // InitializeAsync: Prepares the reader for a new OPML document.
    // **********************************************************************
    public async Task InitializeAsync()
    {
      await PrepareReaderAsync().ConfigureAwait(false);
    }
    public void Reset()
    {
      ResetLoader();
    }

    // **********************************************************************
    // ResetLoader
    // **********************************************************************
    private void ResetLoader()
    {
      // Re-applies the same two flags as PrepareReaderAsync, but without the ParseNextAsync step.
      loader.ResetParser();
      loader.SetBuildDom(true);
      loader.SetCollectText(true);
    }

    // **********************************************************************
    // PrepareReaderAsync
    // **********************************************************************
    private async Task PrepareReaderAsync()
    {
      await loader.ParseNextAsync().ConfigureAwait(false);
      loader.SetBuildDom(true);
      loader.SetCollectText(true);
    }

    // **********************************************************************
    // ParseOpmlAsync
    // **********************************************************************
    private async Task ParseOpmlAsync()
    {
      // Moves the cursor to the document root so that the name check below tests the top element.
      loader.ValidateXPath("/");

      if (!(IsNodeName("opml")))
      {
        throw new MailException(OpmlImporter.MissingRootErrorCode, "Missing OPML root element.");
        // impl err

      }

      if (loader.HasXPathMatch("head"))
      {
        loader.ValidateXPath("head");

        // Head children are read from the returned node objects, so the cursor does not move for
        // each one.
        Clock3.ObjectList elements = loader.GetElements();
        for (int i = 0; i < elements.Count; i++)
        {
          XmlNode node = (XmlNode)( elements[i]);
          await AddFeedAsync(node.GetName5(), node.GetContent()).ConfigureAwait(false);
        }
        loader.ValidateXPath("..");
      }

      if (loader.HasXPathMatch("body"))
      {
        loader.ValidateXPath("body");

        // XPath positions are 1-based, so the loop runs from 1 to Count inclusive; a body with
        // three children visits "[1]", "[2]" and "[3]".
        for (int i = 1; i <= loader.GetElements().Count; i++)
        {
          // Children that are not outlines are entered and left again without being reported.
          loader.ValidateXPath("[" + i.ToString() + "]");

          if (IsNodeName("outline"))
          {
            // Top-level outlines are reported at depth 0.
            await ParseOutlineAsync(0).ConfigureAwait(false);
          }
          loader.ValidateXPath("..");
        }
        loader.ValidateXPath("..");
      }
    }

    // **********************************************************************
    // ParseOutlineAsync
    // **********************************************************************
    private async Task ParseOutlineAsync(int e)
    {
      Clock3.TextBuilder extras = new Clock3.TextBuilder();
      string text = "";
      string type = "";
      string title = "";
      string url = "";
      string xmlUrl = "";
      string htmlUrl = "";
      string created = "";
      string description = "";

      // Names are matched case-sensitively. A repeated attribute overwrites the earlier value, and
      // any name not listed goes into extras.
      for (int k = 0; k < loader.Attributes.Count; k++)
      {
        AttributeEntry2 attr = (AttributeEntry2)loader.Attributes[k];
        if (attr.GetLocalName().Equals("text"))
        {
          text = attr.GetValue();
        }
        else
        if (attr.GetLocalName().Equals("type"))
        {
          type = attr.GetValue();
        }
        else
        if (attr.GetLocalName().Equals("title"))
        {
          title = attr.GetValue();
        }
        else
        if (attr.GetLocalName().Equals("url"))
        {
          url = attr.GetValue();
        }
        else
        if (attr.GetLocalName().Equals("xmlUrl"))
        {
          xmlUrl = attr.GetValue();
        }
        else
        if (attr.GetLocalName().Equals("htmlUrl"))
        {
          htmlUrl = attr.GetValue();
        }
        else
        if (attr.GetLocalName().Equals("created"))
        {
          created = attr.GetValue();
        }
        else
        if (attr.GetLocalName().Equals("description"))
        {
          description = attr.GetValue();
        }
        else
        {
          // Only names are kept, joined by commas: unknown attributes "category" and "isComment"
          // give "category,isComment", and their values are dropped.
          if (extras.Length > 0)
          {
            extras.AppendString(",");
          }
          extras.AppendString(attr.GetLocalName());
        }
      }
      // A parent is reported before its children, so callbacks arrive in pre-order with their
      // depth.
      await AddOutlineAsync(e, text, type, title, url, xmlUrl, htmlUrl, created, description, extras.ToText()).ConfigureAwait(false);

      for (int c = 1; c <= loader.GetElements().Count; c++)
      {
        loader.ValidateXPath("[" + c.ToString() + "]");

        if (IsNodeName("outline"))
        {
          // Nested outlines get one more level of depth, so an outline directly under a top-level
          // one is reported at depth 1.
          await ParseOutlineAsync(e + 1).ConfigureAwait(false);
        }
        loader.ValidateXPath("..");
      }
    }

    // **********************************************************************
    // ReadField
    // **********************************************************************
    private string ReadField(string e, bool o)
    {
      // On success the cursor is returned to its start. A missing child returns "" unless o marks
      // it as required.
      if (loader.HasXPathMatch(e))
      {
        loader.ValidateXPath(e);
        string value = loader.GetNodeInnerText();
        loader.ValidateXPath("..");
        return value;
      }
      else if (o)
      {
        throw new MailException(OpmlImporter.MissingFieldErrorCode, "Missing required field \"" + e + "\".");
      }
      return "";
    }

    // **********************************************************************
    // IsNodeName
    // **********************************************************************
    private bool IsNodeName(string e)
    {
      // The comparison is case-sensitive, so "OPML" would not match "opml".
      return loader.GetNodeValue().Equals(e);
    }

    // **********************************************************************
    // AddFeedAsync
    // **********************************************************************
    protected internal async Task AddFeedAsync(string e, string o)
    {
      if (feedCore != null)
      {
        // The callback is awaited, so headers are reported one at a time in document order.
        await feedCore.OnOpmlHeaderAsync(e, o, _NRH()).ConfigureAwait(false);
      }
    }

    // **********************************************************************
    // AddOutlineAsync
    // **********************************************************************
    protected internal async Task AddOutlineAsync(int e, string o, string s, string d, string url, string z, string htmlUrl, string created, string p, string extraAttributes)
    {
      if (feedCore != null)
      {
        // Forwards every collected attribute value, including empty strings for attributes the
        // outline lacked.
        await feedCore.OnOpmlOutlineAsync(e, o, s, d, url, z, htmlUrl, created, p, extraAttributes, _NRH()).ConfigureAwait(false);
      }
    }
    }
}
