/*
 * Lazily builds one HTTP OCSP client factory, keeps it in a static field, and registers it with
 * the OCSP client manager. It also exposes two uppercase media type strings for OCSP replies and
 * responses. RegisterHTTPOCSPClientFactory reaches the factory only through
 * DefaultHTTPOCSPClientFactory.
 */
using SBUtils;
using SBConstants;
using SBTypes;
using SBCryptoProv;
using SBSimpleSSL;
using SBX509;
using SBASN1;
using SBASN1Tree;
using SBOCSPCommon;
using SBOCSPClient;
using SBX509Ext;
using SBPKICommon;

namespace SBHTTPOCSPClient
{
	public class __Global
	{
		public const string sOCSPReply = "APPLICATION/OCSP-REPLY";
		public const string sOCSPResponse = "APPLICATION/OCSP-RESPONSE";
		internal static TElHTTPOCSPClientFactory G_Factory = null;

		public static void RegisterHTTPOCSPClientFactory()
		{
			TElHTTPOCSPClientFactory Factory = DefaultHTTPOCSPClientFactory();
			SBOCSPClient.__Global.OCSPClientManagerAddRef().RegisterOCSPClientFactory(Factory);
		}

		internal static TElHTTPOCSPClientFactory DefaultHTTPOCSPClientFactory()
		{
			// G_Factory is checked once without the lock for speed and again under the global
			// lock, so concurrent first callers end up sharing one created and registered factory.
			if (G_Factory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_Factory == null)
					{
						G_Factory = new TElHTTPOCSPClientFactory();
						SBUtils.__Global.RegisterGlobalObject(G_Factory);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElHTTPOCSPClientFactory result = G_Factory;
			return result;
		}

	} /* class __Global */
} /* namespace */
