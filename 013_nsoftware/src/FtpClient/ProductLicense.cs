using System.ComponentModel;
using System.Text;

namespace FtpClient {
	/// <summary>The licence object the providers hand to LicenseManager: the key bytes it was built from.</summary>
	internal sealed class ProductLicense : License {
		private byte[] key;

		public ProductLicense(byte[] key) {
			this.key = key;
		}

		public override string LicenseKey {
			get { return key == null ? "" : Encoding.Default.GetString(key).TrimEnd('\0'); }
		}

		public override void Dispose() {
			key = null;
		}
	}
}
