/*
 * A text child that keeps its text in Text, is built with null name data, attributes and
 * namespaces, and never counts as an element.
 */
using Asn1Support;
namespace CertificateTools
{
	internal class TextNode : ElementNode
	{
		public string Text;

		internal TextNode(ElementNode parent, string text, int startIndex, int endIndex)
			: base(parent, null, null, null, startIndex, endIndex)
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
