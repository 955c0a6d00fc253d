/*
 * Holds a comment's text as a tree node, and reports itself as a comment rather than an element.
 */
namespace ipw240P {
	internal sealed class XmlCommentNode : XmlTreeNode {
		public string Text;
		internal static byte[] SharedData;

		internal XmlCommentNode(XmlTreeNode parentNode, string text, int tagStart, int tagEnd) : base(parentNode, null, null, null, tagStart, tagEnd) {
			this.Text = text;
		}

		public override bool IsComment() {
			return true;
		}

		public override bool IsElement() {
			return false;
		}
	}
}
