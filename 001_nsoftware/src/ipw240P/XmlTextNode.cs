/*
 * Holds character data as a leaf tree node with no name record, attributes or namespaces, and
 * reports itself as text rather than an element.
 */
using System;
namespace ipw240P 
{
    internal sealed class XmlTextNode : XmlTreeNode {
        public String Text;
        internal XmlTextNode(XmlTreeNode parent, String text, int startOffset, int endOffset) : base(parent, (MIP) null, (eaa) null, (eaa) null, startOffset, endOffset)
            {
            Text = text;
        }
        public override bool IsText()
        {
            return true;
        }
        public override bool IsElement()
        {
            return false;
        }
    }
}
