// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names, and the qualified-status lookup CertificateManager's entry names. The
// first-commit unit stays out of the build; this holds the setting, and the lookup (which needs the TSL downloads, XML
// signature checks and the validator) raises "unsupported".
namespace SBTrustedList
{
	public partial class TElTSLManager : SBPKICache.TElCacheSwitch
	{
		public string GetQualifiedStatusEx(SBX509.TElX509Certificate Certificate, object Storage, bool UseDefaultTSLs, SBStringList.TElStringList CustomTSLs,
			SBHTTPSClient.TElHTTPSClient HTTPClient, SBCertValidator.TElX509CertificateValidator CertValidator, System.DateTime ValidationMoment,
			ref SBTrustedListCore.TElTrustServiceStatusList StatusList, ref SBTrustedListCore.TElTSLTSPType TSP, ref SBTrustedListCore.TElTSLTSPService Service,
			ref SBTrustedListCore.TElTSLServiceHistoryInstance HistoryInstance, ref bool DefinitelyNonQualified, ref bool Qualified)
		{
			throw new System.NotSupportedException("Trusted list lookups are not supported");
		}

		// (br) The certificate validator's trusted-list lookups (only with CheckTrustedLists): declarations, raising as above.
		public SBX509.TElX509Certificate FindCACertificate(SBX509.TElX509Certificate Certificate, bool UseDefaultTSLs, SBStringList.TElStringList CustomTSLs,
			bool OfflineMode, SBHTTPSClient.TElHTTPSClient HTTPClient, SBCertValidator.TElX509CertificateValidator CertValidator, System.DateTime ValidationMoment, ref bool Trusted)
		{
			throw new System.NotSupportedException("Trusted list lookups are not supported");
		}

		public SBX509.TElX509Certificate FindCertificate(SBCustomCertStorage.TElCertificateLookup Lookup, bool UseDefaultTSLs, SBStringList.TElStringList CustomTSLs,
			bool OfflineMode, SBHTTPSClient.TElHTTPSClient HTTPClient, SBCertValidator.TElX509CertificateValidator CertValidator, System.DateTime ValidationMoment, ref bool Trusted)
		{
			throw new System.NotSupportedException("Trusted list lookups are not supported");
		}

		public bool IsTrustedCertificate(SBX509.TElX509Certificate Certificate, bool UseDefaultTSLs, SBStringList.TElStringList CustomTSLs,
			bool OfflineMode, SBHTTPSClient.TElHTTPSClient HTTPClient, SBCertValidator.TElX509CertificateValidator CertValidator, System.DateTime ValidationMoment)
		{
			throw new System.NotSupportedException("Trusted list lookups are not supported");
		}
	}

	// (ch) Named by Core.CertificateValidator2's qualified-status lookup: the manager's offline switch, lock, TSL download/store
	// events and its retrieve/validation logs (empty: nothing is retrieved), held.
	public delegate void TSBTSLManagerStoreTSLEvent(object Sender, string URL, System.IO.Stream ContentStream);

	public delegate void TSBTSLManagerDownloadTSLEvent(object Sender, string URL, System.IO.Stream ContentStream);

	public partial class TElTSLManager
	{
		public bool OfflineMode;
		public event TSBTSLManagerDownloadTSLEvent OnDownloadTSL;
		public event TSBTSLManagerStoreTSLEvent OnStoreTSL;
		public readonly SBStringList.TElStringList RetrieveLog = new SBStringList.TElStringList();
		public readonly SBStringList.TElStringList ValidationLog = new SBStringList.TElStringList();
		readonly object FLockObject = new object();

		public void Lock() { System.Threading.Monitor.Enter(FLockObject); }
		public void Unlock() { System.Threading.Monitor.Exit(FLockObject); }
	}

	public class __Global
	{
		static readonly TElTSLManager G_Manager = new TElTSLManager();

		public static TElTSLManager TSLManager() { return G_Manager; }
	}
}
