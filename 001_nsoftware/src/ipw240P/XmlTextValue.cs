/*
 * Wraps a single text string that can be cloned.
 */
using dxN = AeadCipher.CloneableBase;
namespace ipw240P {
	internal sealed class XmlTextValue : dxN {
		private string text = "";

		public XmlTextValue() {
		}

		public XmlTextValue(string value) {
			text = value;
		}

		public string GetText() {
			return text;
		}

		/// <summary>
		/// A null argument becomes an empty string, so GetText never returns null after SetText.
		/// </summary>
		public void SetText(string value) {
			text = value == null ? "" : value;
		}

		public override object Clone() {
			return this.MemberwiseClone();
		}
	}
}
