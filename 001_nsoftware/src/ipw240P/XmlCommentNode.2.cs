/*
 * Holds the text of an XML comment as a leaf tree node with no name record, attributes or
 * namespaces, and reports itself as a comment rather than an element.
 */
using System;
namespace ipw240P 
{
    internal sealed class XmlCommentNode : XmlTreeNode {
        public String Content;
        internal XmlCommentNode(XmlTreeNode parent, String content, int startOffset, int endOffset) : base(parent, (MIP) null, (eaa) null, (eaa) null, startOffset, endOffset) {
            this.Content = content;
        }
        public override bool IsComment()
        {
            return true;
        }
        public override bool IsElement()
        {
            return false;
        }
    }
}
