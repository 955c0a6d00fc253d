using SBPGPKeys;
using SBPGP;
using SBX509;
using SBTypes;
using SBClient;
using SBPGPCertStorage;
using SBPGPMessages;
using SBTLSConnection;
using SBTLSServer;
using SBTLSCommon;


namespace SBPGPTLS
{
	/// <summary>
	/// <para>Client-side certificate type handler.</para>
	/// </summary>
	public class TElSSLClientPGPCertificateTypeHandler : SBPGPTLS.TElSSLPGPCertificateTypeHandler
	{
		public TElSSLClientPGPCertificateTypeHandler() : base() { }
	}

	/// <summary>
	/// <para>Server-side <i>sslServerCertificateTypes</i> extension implementation.</para>
	/// </summary>
	/// <remarks>
	/// If supplied with PGP certificate and certificate chain, it will
	/// send them to the client upon request. If not available, it will send SSL certificate chain instead.
	///
	/// </remarks>
	public class TElSSLServerPGPCertificateTypeHandler : SBPGPTLS.TElSSLPGPCertificateTypeHandler
	{
		/// <summary>
		/// Holds the key descriptor choice; the KeyDescriptorType property reads and writes it
		/// directly, with no checks.
		/// </summary>
		protected internal TSBPGPKeyDescriptorType FKeyDescriptorType;

		public TElSSLServerPGPCertificateTypeHandler() : base()
		{
			// A new handler starts with kdtKey, so a combined descriptor is only used when a
			// caller sets it.
			FKeyDescriptorType = TSBPGPKeyDescriptorType.kdtKey;
		}

		/// <summary>
		/// <para>Specifies whether a combined key descriptor should be presented to TLS client, if available.</para>
		/// </summary>
		public TSBPGPKeyDescriptorType KeyDescriptorType { get { return FKeyDescriptorType; } set { FKeyDescriptorType = value; } }
	}
}
