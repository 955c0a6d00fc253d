/*
 * Holds a CDATA section's raw content as a tree node, and reports itself as CDATA rather than an
 * element.
 */
namespace ipw240P {
	internal sealed class XmlCDataNode : XmlTreeNode {
		public string Content;

		internal XmlCDataNode(XmlTreeNode parentNode, string content, int tagStart, int tagEnd) : base(parentNode, null, null, null, tagStart, tagEnd) {
			this.Content = content;
		}

		public override bool IsCData() {
			return true;
		}

		public override bool IsElement() {
			return false;
		}
	}
}
