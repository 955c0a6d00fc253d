// Written from the JAdES units' callers.
namespace SBCRL
{
	public partial class TElCRLObjectFactory
	{
		/// <summary>A new, empty X.509 CRL object the caller owns.</summary>
		public TElAbstractCRL CreateDefaultCRLObject()
		{
			return new TElCertificateRevocationList();
		}
	}
}
