/*
 * Describes an XML element by prefix, local name and namespace URI, and holds namespace
 * declarations that are added and later looked up by prefix.
 */
using System;
using Common;

namespace TlsHandshake {
  internal class ElementDescriptor {
    public String localName;
    public String prefix;
    public String namespaceUri;
    public Boolean isRequired;

    public ElementDescriptor() : this("", "", "") {
    }
    public ObjectList children = new ObjectList();

    public ElementDescriptor(String elementPrefix, String elementLocalName, String elementNamespaceUri) {
      localName = elementLocalName;
      namespaceUri = elementNamespaceUri;
      prefix = elementPrefix;
    }

    /// <summary>
    /// Joins prefix and local name with a colon, so "ds" and "Signature" give "ds:Signature"; an
    /// empty prefix returns the local name alone.
    /// </summary>
    public String GetQualifiedName() {
      if (prefix.Length > 0) {
        return prefix + ":" + localName;
      }
      return localName;
    }

    public XmlNamespace AddChild(String childPrefix, String uri) {
      XmlNamespace child = new XmlNamespace(uri, childPrefix);
      children.Add((System.Object)child);
      return child;
    }

    public XmlNamespace FindChild(String childPrefix) {
      // Searches newest first, so a later declaration of a prefix shadows an earlier one.
      for (int index = children.Count - 1; index >= 0; index--) {
        XmlNamespace child = (XmlNamespace)children[index];
        if (child.GetPrefix().Equals(childPrefix)) {
          return child;
        }
      }
      return null;
    }
  }
}
