/*
 * A comment child that keeps its text in Content, is built with null name data, attributes and
 * namespaces, and never counts as an element.
 */
using Asn1Support;
namespace CertificateTools
{
	internal class CommentNode : ElementNode
	{
		public string Content;

		internal CommentNode(ElementNode parent, string content, int startIndex, int endIndex)
			: base(parent, null, null, null, startIndex, endIndex)
		{
			Content = content;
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
