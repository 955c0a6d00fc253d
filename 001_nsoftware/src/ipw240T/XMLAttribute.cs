/*
 * Holds one XML attribute name, which can be read, replaced and copied through Clone.
 */
using ipworks;
using ipw240T;

namespace ipw240T {
	internal sealed class XMLAttribute : IEU {
		// Constructors
		public XMLAttribute() {}
		public XMLAttribute(string attributeName) {
			// Unlike SetName, this constructor stores null as given.
			name = attributeName;
		}

		public string GetName() {
			return name;
		}

		public void SetName(string attributeName) {
			name = (attributeName == null) ? "" : attributeName;
		}

		public override object Clone() {
			return MemberwiseClone();
		}

		// Private variables
		private string name = "";
	}
}
