/*
 * Keeps one lazily created HTTP CRL retriever factory in a shared static field and registers it
 * with the CRL manager. RegisterHTTPCRLRetrieverFactory obtains the instance through
 * DefaultHTTPCRLRetrieverFactory, so repeated registrations pass the same object.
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

namespace SBHTTPCRL
{
	public class __Global
	{
		internal static TElHTTPCRLRetrieverFactory G_Factory = null;

		public static void RegisterHTTPCRLRetrieverFactory()
		{
			TElHTTPCRLRetrieverFactory Factory = DefaultHTTPCRLRetrieverFactory();
			SBCRLStorage.__Global.CRLManagerAddRef().RegisterCRLRetrieverFactory(Factory);
		}

		internal static TElHTTPCRLRetrieverFactory DefaultHTTPCRLRetrieverFactory()
		{
			// The unlocked check skips the global lock once the factory exists. The second check,
			// made under the lock, lets only one caller create and register it when several pass
			// the first check together.
			if (G_Factory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_Factory == null)
					{
						G_Factory = new TElHTTPCRLRetrieverFactory();
						SBUtils.__Global.RegisterGlobalObject(G_Factory);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElHTTPCRLRetrieverFactory result = G_Factory;
			return result;
		}

	} /* class __Global */
} /* namespace */
