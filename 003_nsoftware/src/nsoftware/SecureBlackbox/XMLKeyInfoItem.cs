namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Written from its callers (absent from the first commit): the public KeyInfo entry of the XML decryptor's key list
	/// (XMLKeyInfoItemList). It wraps the core item (Core.XmlKeyInfoItem) the engine holds; the list wraps what the engine
	/// returns and hands back Unwrap(). Only the members called.
	/// </summary>
	public class XMLKeyInfoItem {
		private readonly Core.XmlKeyInfoItem impl;

		internal XMLKeyInfoItem(Core.XmlKeyInfoItem impl) {
			this.impl = impl;
		}

		internal Core.XmlKeyInfoItem Unwrap() {
			return impl;
		}

		public XMLKeyInfoItem Clone() {
			return new XMLKeyInfoItem((Core.XmlKeyInfoItem)impl.CloneItem());
		}
	}
}
