// Minimal declaration (issue 21): the validation session a timestamp's policy may be (Core.TimestampDetails tests for it).
// The first-commit Core/ValidationSession.cs stays out of the build (it rests on the HTTPS client, the trusted-list units and
// the full certificate validator). The trusted-list check is held, off by default; the session's checks raise "unsupported".
namespace Core
{
	public class ValidationSession : ProviderSettings
	{
		public ValidationSession(object owner, object options) : base(owner, options)
		{
		}

		public bool TrustedListCheck { get; set; }

		public void AddEmbeddedCertificate(CertificateEntry entry)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public virtual bool ContainsAllRequired(CertificateList2 certificates, int[] certificateIds, CrlList crls, int[] crlIds, OcspResponseList ocsps, int[] ocspIds)
		{
			ValueUtilities.ThrowNotSupported();
			return false;
		}
	}
}
