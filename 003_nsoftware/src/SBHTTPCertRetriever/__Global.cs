/*
 * Creates a single HTTP certificate retriever factory on first use, stores it in a static field,
 * and registers it with the certificate retriever manager. RegisterHTTPCertificateRetrieverFactory
 * always goes through DefaultHTTPCertificateRetrieverFactory, so each registration hands over that
 * one instance.
 */
using SBUtils;
using SBConstants;
using SBTypes;
using SBCryptoProv;
using SBSimpleSSL;
using SBX509;
using SBX509Ext;
using SBPKCS12;
using SBPEM;
using SBCRL;
using SBCRLStorage;
using SBASN1;
using SBOCSPCommon;
using SBPKICommon;
using SBCustomCertStorage;

namespace SBHTTPCertRetriever
{
	public class __Global
	{
		internal static TElHTTPCertificateRetrieverFactory G_Factory = null;

		public static void RegisterHTTPCertificateRetrieverFactory()
		{
			TElHTTPCertificateRetrieverFactory Factory = DefaultHTTPCertificateRetrieverFactory();
			SBCertRetriever.__Global.CertificateRetrieverManagerAddRef().RegisterCertificateRetrieverFactory(Factory);
		}

		internal static TElHTTPCertificateRetrieverFactory DefaultHTTPCertificateRetrieverFactory()
		{
			// The first null test avoids the global lock after creation. The repeated test inside
			// the lock stops two callers that both saw null from each building and registering
			// their own factory.
			if (G_Factory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_Factory == null)
					{
						G_Factory = new TElHTTPCertificateRetrieverFactory();
						SBUtils.__Global.RegisterGlobalObject(G_Factory);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElHTTPCertificateRetrieverFactory result = G_Factory;
			return result;
		}

	} /* class __Global */
} /* namespace */
