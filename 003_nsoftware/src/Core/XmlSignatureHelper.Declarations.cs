// The members of Core/XmlSignatureHelper.cs the XML encryptor/decryptor engines call, moved unchanged out of it (the class
// is partial; one mend: CreateNamespaceMap read NamespaceEntry's URI as NamespaceURI, the property is NamespaceUri). The
// rest of XmlSignatureHelper names the XAdES units (SBXMLAdES), which are not built.
namespace Core
{
  using System;
  using SBXMLDefs;
  using SBXMLCore;

  public partial class XmlSignatureHelper
  {
    /// <summary>
    /// Unknown methods fall back to the same name as method 3. A bad value therefore still yields a
    /// usable name instead of failing.
    /// </summary>
    public static string CanonicalizationMethodToName(short method)
    {
      int algorithm;
      short value = default;
      value = method;
      switch (value)
      {
        case 0:
          algorithm = 28675;
          break;
        case 1:
          algorithm = 28677;
          break;
        case 2:
          algorithm = 28678;
          break;
        case 3:
          algorithm = 28679;
          break;
        case 4:
          algorithm = 28697;
          break;
        case 5:
          algorithm = 28698;
          break;
        case 6:
          algorithm = 28699;
          break;
        case 7:
          algorithm = 28704;
          break;
        default:
          algorithm = 28679;
          break;
      }

      string name = CryptoHelpers.GetSymmetricAlgorithmName(algorithm);
      return name;
    }

    /// <summary>
    /// Unrecognised names map to method 3, which matches the fallback in
    /// CanonicalizationMethodToName.
    /// </summary>
    public static short CanonicalizationMethodFromName(string name)
    {
      int algorithm = CryptoHelpers.GetSymmetricAlgorithmId(name);
      short method;
      switch (algorithm)
      {
        case 28677:
          method = 1;
          break;
        case 28678:
          method = 2;
          break;
        case 28679:
          method = 3;
          break;
        case 28697:
          method = 4;
          break;
        case 28698:
          method = 5;
          break;
        case 28699:
          method = 6;
          break;
        default:
          switch (algorithm)
          {
            case 28675:
              method = 0;
              break;
            case 28704:
              method = 7;
              break;
            default:
              method = 3;
              break;
          }
          break;
      }

      return method;
    }

    public static SBXMLCore.TElXMLNamespaceMap CreateNamespaceMap(NamespaceCollection XPathNamespaces)
    {
      NamespaceEntry entry;
      int index;
      SBXMLCore.TElXMLNamespaceMap map = new SBXMLCore.TElXMLNamespaceMap();
      try
      {
        // Caller-supplied prefixes are added before the fixed list. The fixed entries cover XML
        // Schema, XML-DSig, XML Encryption, the four XAdES namespaces, EBICS, SOAP, SOAP-SEC and
        // WS-Security.
        if (StreamUtils.IsNotNull(XPathNamespaces))
        {
          int last = XPathNamespaces.Count - 1;
          index = 0;
          if (index <= last)
          {
            last++;
            do
            {
              entry = (NamespaceEntry)XPathNamespaces[index];
              map.AddNamespace(entry.Prefix, entry.NamespaceUri);
              index++;
            }
            while (index != last);
          }
        }

        map.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema", false);
        map.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance", false);
        map.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#", false);
        map.AddNamespace("dsig", "http://www.w3.org/2000/09/xmldsig#", false);
        map.AddNamespace("dsig11", "http://www.w3.org/2009/xmldsig11#", false);
        map.AddNamespace("dsig2", "http://www.w3.org/2010/xmldsig2#", false);
        map.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#", false);
        map.AddNamespace("xenc11", "http://www.w3.org/2009/xmlenc11#", false);
        map.AddNamespace("xadesv111", "http://uri.etsi.org/01903/v1.1.1#", false);
        map.AddNamespace("xadesv122", "http://uri.etsi.org/01903/v1.2.2#", false);
        map.AddNamespace("xadesv132", "http://uri.etsi.org/01903/v1.3.2#", false);
        map.AddNamespace("xadesv141", "http://uri.etsi.org/01903/v1.4.1#", false);
        map.AddNamespace("h3", "http://www.ebics.org/H003", false);
        map.AddNamespace("h4", "urn:org:ebics:H004", false);
        map.AddNamespace("h5", "urn:org:ebics:H005", false);
        map.AddNamespace("SOAP-ENV", "http://schemas.xmlsoap.org/soap/envelope/", false);
        map.AddNamespace("env", SBXMLDefs.__Global.xmlSOAPEnvelopeNamespace_v1_2.DefaultVersion, false);
        map.AddNamespace("soapv11", "http://schemas.xmlsoap.org/soap/envelope/", false);
        map.AddNamespace("soapv12", SBXMLDefs.__Global.xmlSOAPEnvelopeNamespace_v1_2.DefaultVersion, false);
        map.AddNamespace("SOAP-SEC", "http://schemas.xmlsoap.org/soap/security/2000-12", false);
        map.AddNamespace("wssev10", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
        map.AddNamespace("wssev11", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd");
        map.AddNamespace("wsu", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", false);
      }
      catch (Exception)
      {
        object disposed = map;
        ValueUtilities.DisposeAndNull(ref disposed);
        map = (SBXMLCore.TElXMLNamespaceMap)disposed;
        throw;
      }

      return map;
    }

    public static SBXMLCore.TElXMLDOMElement FindXMLElement(SBXMLCore.TElXMLDOMDocument XMLDocument, string XMLElement, NamespaceCollection XPathNamespaces)
    {
      SBXMLCore.TElXMLDOMNode node = FindXMLNode(XMLDocument, XMLElement, XPathNamespaces);
      SBXMLCore.TElXMLDOMElement element;
      // Only element nodes are returned. An attribute or text node found by the path yields null.
      if (StreamUtils.IsNotNull(node) && node.NodeType == 1)
        element = node as SBXMLCore.TElXMLDOMElement;
      else
        element = null;
      return element;
    }

    /// <summary>
    /// Lookup order: a null document gives null; an empty path gives the document element; an
    /// "#id"-style local URI gives an ID lookup; anything else is tried as XPath and then by
    /// FindNode.
    /// </summary>
    public static SBXMLCore.TElXMLDOMNode FindXMLNode(SBXMLCore.TElXMLDOMDocument XMLDocument, string XMLNode, NamespaceCollection XPathNamespaces)
    {
      SBXMLCore.TElXMLNamespaceMap map;
      string id;
      SBXMLCore.TElXMLDOMNode node;
      if (!StreamUtils.IsNotNull(XMLDocument))
      {
        node = null;
        return node;
      }

      if (ValueUtilities.IsNullOrEmptyString(XMLNode))
      {
        node = XMLDocument.DocumentElement;
        return node;
      }

      // For local URIs the default ID lookup runs first, and the "*" variant is only a fallback
      // when it finds nothing.
      if (SBXMLUtils.__Global.ExtractIdFromLocalURI(XMLNode, out id))
      {
        node = SBXMLUtils.__Global.FindElementById(XMLDocument.DocumentElement, id);
        if (!StreamUtils.IsNotNull(node))
        {
          node = SBXMLUtils.__Global.FindElementById(XMLDocument.DocumentElement, id, new string('*', 1));
        }

        return node;
      }

      // XPath errors and misses are swallowed on purpose so that the FindNode fallback below still
      // runs. The map is disposed in either case.
      try
      {
        map = CreateNamespaceMap(XPathNamespaces);
        try
        {
          node = XMLDocument.SelectFirstNode(XMLNode, map);
          if (StreamUtils.IsNotNull(node))
          {
            return node;
          }
        }
        finally
        {
          object disposed = map;
          ValueUtilities.DisposeAndNull(ref disposed);
          map = (SBXMLCore.TElXMLNamespaceMap)disposed;
        }
      }
      catch (Exception)
      {
      }

      node = XMLDocument.FindNode(XMLNode, true);
      return node;
    }

    public static SBXMLCore.TElXMLNodeSet FindXMLNodeSet(SBXMLCore.TElXMLDOMDocument XMLDocument, string XMLNode, NamespaceCollection XPathNamespaces)
    {
      SBXMLCore.TElXMLNamespaceMap map;
      SBXMLCore.TElXMLDOMElement element;
      SBXMLCore.TElXMLDOMNode node;
      string id;
      SBXMLCore.TElXMLNodeSet result = null;
      if (ValueUtilities.IsNullOrEmptyString(XMLNode))
      {
        // An empty path yields a set with the document element, or an empty set when the document
        // has no root. It is never null.
        result = new SBXMLCore.TElXMLNodeSet(false);
        element = XMLDocument.DocumentElement;
        if (StreamUtils.IsNotNull(element))
          result.Add(element);
        return result;
      }

      if (SBXMLUtils.__Global.ExtractIdFromLocalURI(XMLNode, out id))
      {
        result = new SBXMLCore.TElXMLNodeSet(false);
        element = SBXMLUtils.__Global.FindElementById(XMLDocument.DocumentElement, id);
        if (!StreamUtils.IsNotNull(element))
          element = SBXMLUtils.__Global.FindElementById(XMLDocument.DocumentElement, id, new string('*', 1));
        if (StreamUtils.IsNotNull(element))
          result.Add(element);
        return result;
      }

      try
      {
        map = CreateNamespaceMap(XPathNamespaces);
        try
        {
          // An empty node set returned by the XPath query is kept, and the FindNode result is
          // added to it below instead of building another set.
          result = XMLDocument.SelectNodes(XMLNode, map);
          if (result.Count > 0)
          {
            return result;
          }
        }
        finally
        {
          object disposed = map;
          ValueUtilities.DisposeAndNull(ref disposed);
          map = (SBXMLCore.TElXMLNamespaceMap)disposed;
        }
      }
      catch (Exception)
      {
      }

      node = XMLDocument.FindNode(XMLNode, true);
      if (!StreamUtils.IsNotNull(result))
        result = new SBXMLCore.TElXMLNodeSet(false);
      if (StreamUtils.IsNotNull(node))
        result.Add(node);
      return result;
    }

    public static void ReplaceKeyInfoWithCustomXML(SBXMLCore.TElXMLDOMElement KeyInfoParent, string CustomXML)
    {
      if (!StreamUtils.IsNotNull(KeyInfoParent))
      {
        throw new EElXMLError(725003, "No XML element available.");
      }

      SBXMLCore.TElXMLDOMDocument document = KeyInfoParent.OwnerDocument;
      TElXMLDOMNodeList parsedNodes, sourceNodes;
      SBXMLCore.TElXMLDOMElement previousKeyInfo;
      SBXMLCore.TElXMLDOMElement keyInfo = SBXMLSec.__Global.FindChildElementSig(KeyInfoParent, "KeyInfo");
      SBXMLCore.TElXMLDOMNode node;
      if (!StreamUtils.IsNotNull(keyInfo))
      {
        if (ValueUtilities.IsNullOrEmptyString(CustomXML))
          return;
        // A new KeyInfo is created only when custom XML is supplied. An empty string with no
        // existing KeyInfo changes nothing.
        keyInfo = document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyInfo");
        // KeyInfo goes directly after EncryptionMethod, or after SignatureValue when that is
        // missing. If neither is present, or the found node is last, it is appended at the end of
        // the parent.
        node = SBXMLSec.__Global.FindChildElementEnc(KeyInfoParent, "EncryptionMethod");
        if (!StreamUtils.IsNotNull(node))
          node = SBXMLSec.__Global.FindChildElementSig(KeyInfoParent, "SignatureValue");
        if (StreamUtils.IsNotNull(node))
          node = node.NextSibling;
        if (StreamUtils.IsNotNull(node))
          KeyInfoParent.InsertBefore(keyInfo, node);
        else
          KeyInfoParent.AppendChild((SBXMLCore.TElXMLDOMNode)keyInfo);
      }

      parsedNodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(CustomXML, document);
      // The old KeyInfo children are moved into a detached shallow clone rather than deleted.
      // Custom XML can then pull individual children back. Whatever is never claimed is disposed
      // together with the clone in the finally block.
      previousKeyInfo = (SBXMLCore.TElXMLDOMElement)keyInfo.CloneNode(false);
      try
      {
        while (StreamUtils.IsNotNull(keyInfo.FirstChild))
          previousKeyInfo.AppendChild(keyInfo.DetachChild(keyInfo.FirstChild));
        if (StreamUtils.IsNotNull(parsedNodes))
        {
          sourceNodes = null;
          node = parsedNodes.GetFirstNode();
          while (StreamUtils.IsNotNull(node))
          {
            // If the custom XML contains its own KeyInfo wrapper, only that element's children are
            // used. Only the first KeyInfo found is considered; without one, the top-level parsed
            // nodes are taken as the content.
            if ((node.NodeType == 1) && node.LocalName == "KeyInfo")
            {
              sourceNodes = node.ChildNodes;
              break;
            }

            node = parsedNodes.GetNextNode(node);
          }

          if (!StreamUtils.IsNotNull(sourceNodes))
            sourceNodes = parsedNodes;
          node = sourceNodes.GetFirstNode();
          while (StreamUtils.IsNotNull(node))
          {
            // An element counts as a placeholder when it has one of the listed KeyInfo child
            // names, no child elements and only whitespace text. A placeholder asks to keep the
            // existing child of the same local name at this position instead of inserting new
            // content. Example: custom XML "<X509Data/><KeyName>k</KeyName>" keeps the previous
            // X509Data and then adds a new KeyName.
            if ((node.NodeType == 1) && (!XMLElementHasChildElements(node as SBXMLCore.TElXMLDOMElement)) && (SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim((node as SBXMLCore.TElXMLDOMElement).TextContent))) && (SBStrUtils.__Global.StringEquals(node.LocalName, "KeyName") || SBStrUtils.__Global.StringEquals(node.LocalName, "KeyValue") || SBStrUtils.__Global.StringEquals(node.LocalName, "X509Data") || SBStrUtils.__Global.StringEquals(node.LocalName, "PGPData") || SBStrUtils.__Global.StringEquals(node.LocalName, "RetrievalMethod") || SBStrUtils.__Global.StringEquals(node.LocalName, "AgreementMethod") || SBStrUtils.__Global.StringEquals(node.LocalName, "DerivedKey") || SBStrUtils.__Global.StringEquals(node.LocalName, "EncryptedKey") || SBStrUtils.__Global.StringEquals(node.LocalName, "SecurityTokenReference")))
            {
              if (StreamUtils.IsNotNull(previousKeyInfo))
              {
                SBXMLCore.TElXMLDOMNode existing = previousKeyInfo.FirstChild;
                for (; StreamUtils.IsNotNull(existing); existing = existing.NextSibling)
                {
                  if ((existing.NodeType == 1) && existing.LocalName == node.LocalName)
                  {
                    break;
                  }
                }

                // Only the first previous child with that local name is reused. A placeholder with
                // no match adds nothing. Because the match is detached, a second placeholder of
                // the same name picks the next one.
                if (StreamUtils.IsNotNull(existing))
                  keyInfo.AppendChild(previousKeyInfo.DetachChild(existing));
              }
            }
            else
            {
              // Non-placeholder nodes are deep-cloned from the parsed list. They are never moved,
              // so disposing parsedNodes afterwards cannot take them out of the document.
              keyInfo.AppendChild(node.CloneNode(true));
            }

            node = sourceNodes.GetNextNode(node);
          }
        }
      }
      finally
      {
        object disposed = parsedNodes;
        ValueUtilities.DisposeAndNull(ref disposed);
        parsedNodes = (TElXMLDOMNodeList)disposed;
        disposed = previousKeyInfo;
        ValueUtilities.DisposeAndNull(ref disposed);
        previousKeyInfo = (SBXMLCore.TElXMLDOMElement)disposed;
      }
    }

    /// <summary>
    /// Semicolons and commas are both turned into spaces. An empty result becomes "#default", and
    /// exactly "#auto" becomes "", so "#auto" can never reach callers as a literal.
    /// </summary>
    public static string NormalizeSelectorList(string value)
    {
      string result = ValueUtilities.TrimOrEmpty(SBStrUtils.__Global.StringReplace(SBStrUtils.__Global.StringReplace(value, new string(';', 1), new string(' ', 1)), new string(',', 1), new string(' ', 1)));
      if (ValueUtilities.IsNullOrEmptyString(result))
        result = "#default";
      if (SBStrUtils.__Global.StringEquals(result, "#auto"))
        result = "";
      return result;
    }

    /// <summary>
    /// Only element children count; text, comments and processing instructions are ignored. A null
    /// element yields false.
    /// </summary>
    public static bool XMLElementHasChildElements(SBXMLCore.TElXMLDOMElement Element)
    {
      SBXMLCore.TElXMLDOMNode child;
      bool result = false;
      if (!StreamUtils.IsNotNull(Element) || !StreamUtils.IsNotNull(Element.FirstChild))
        return result;
      for (child = Element.FirstChild; StreamUtils.IsNotNull(child); child = child.NextSibling)
      {
        if (child.NodeType == 1)
        {
          result = true;
          return result;
        }
      }

      return result;
    }
  }
}
