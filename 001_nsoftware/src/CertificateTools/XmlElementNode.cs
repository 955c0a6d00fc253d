/*
 * Describes an XML element by prefix, local name and namespace URI, and keeps a list of
 * NamespaceDeclaration entries that are added and looked up on the element.
 */
using System;

namespace CertificateTools
{
    internal class XmlElementNode
    {
        /// <summary>
        /// Arguments are stored by position: the first as prefix, the second as localName, the
        /// third as namespaceUri.
        /// </summary>
        public XmlElementNode(String _Cache, String _Message, String _userInfo)
        {
            localName = _Message;
            namespaceUri = _userInfo;
            prefix = _Cache;
        }
        public XmlElementNode() : this("", "", "")
        {
        }

        public String GetQualifiedName()
        {
            // With no prefix, the qualified name is the local name alone; prefix x and name item
            // give x:item.
            return ((prefix.Length > 0) ? prefix + ":" + localName : localName);
        }

        public NamespaceDeclaration AddAttribute(String command, String formString)
        {
            NamespaceDeclaration _tMsg = new NamespaceDeclaration(formString, command);
            attributes.Add(_tMsg);

            return _tMsg;
        }

        public NamespaceDeclaration FindAttribute(String _FormString)
        {
            // Searches from the newest entry back, so when two entries share a prefix, the one
            // added last is returned; returns null when none matches.
            for (int i = attributes.Count - 1; i >= 0; i--)
            {
                NamespaceDeclaration _tMsg = (NamespaceDeclaration)attributes[i];
                if (_tMsg.GetPrefix().Equals(_FormString))
                {
                    return _tMsg;
                }
            }

            return null;
        }

        public String localName;
        public String prefix;
        public String namespaceUri;
        public bool IsEmpty = false;
        public Asn1Support.ObjectList attributes = new Asn1Support.ObjectList();
    }
}
