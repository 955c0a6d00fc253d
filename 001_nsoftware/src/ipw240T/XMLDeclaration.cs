/*
 * Holds the version, encoding and standalone flag of an XML declaration, which default to 1.0,
 * utf-8 and true, the same values Reset restores.
 */
using ipworks;
using ipw240T;

namespace ipw240T {
	internal sealed class XMLDeclaration : IEU {
		// Constructors
		public XMLDeclaration() {}
		public XMLDeclaration(string declVersion, string declEncoding, bool declStandalone) {
			// The constructor keeps null arguments as given, whereas the setters turn null into an
			// empty string.
			version = declVersion;
			encoding = declEncoding;
			standalone = declStandalone;
		}

		public void Reset() {
			version = "1.0";
			encoding = "utf-8";
			standalone = true;
		}

		public string GetVersion() {
			return version;
		}

		public void SetVersion(string declVersion) {
			version = (declVersion == null) ? "" : declVersion;
		}

		public string GetEncoding() {
			return encoding;
		}

		public void SetEncoding(string declEncoding) {
			encoding = (declEncoding == null) ? "" : declEncoding;
		}

		public bool GetStandalone() {
			return standalone;
		}

		public void SetStandalone(bool declStandalone) {
			standalone = declStandalone;
		}

		public bool IsEmpty() {
			// A version cleared to an empty string, as SetVersion(null) does, makes the
			// declaration count as empty.
			return (version.Length <= 0);
		}

		public override object Clone() {
			return MemberwiseClone();
		}

		// Private variables
		private string version = "1.0";
		private string encoding = "utf-8";
		private bool standalone = true;
	}
}
