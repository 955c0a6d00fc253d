using System.Security.Cryptography.X509Certificates;

namespace FtpClient {
	/// <summary>A certificate the engine uses or was shown (the TLS peer's, or one to accept).</summary>
	internal sealed class CertificateHandle {
		public X509Certificate2 Value;

		public CertificateHandle(X509Certificate2 value) {
			Value = value;
		}
	}

	/// <summary>The firewall a connection goes through; the engines here connect directly.</summary>
	internal sealed class FirewallSettings {
		public object Clone() { return MemberwiseClone(); }
	}
}
