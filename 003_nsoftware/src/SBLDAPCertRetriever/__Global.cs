/*
 * Creates one LDAP certificate retriever factory on demand, holds it in a static field, and
 * registers it with the certificate retriever manager. RegisterLDAPCertificateRetrieverFactory
 * always obtains it through DefaultLDAPCertificateRetrieverFactory, so repeated calls pass the
 * same instance.
 */
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using CER = SBCustomCertStorage;
using SBUtils;
using SBConstants;
using SBTypes;
using SBCryptoProv;
using SBSimpleSSL;
using SBX509;
using SBX509Ext;
using SBPKCS12;
using SBCustomCertStorage;
using SBCRLStorage;

namespace SBLDAPCertRetriever
{
	public class __Global
	{
		internal static TElLDAPCertificateRetrieverFactory G_Factory = null;

		public static void RegisterLDAPCertificateRetrieverFactory()
		{
			TElLDAPCertificateRetrieverFactory Factory = DefaultLDAPCertificateRetrieverFactory();
			SBCertRetriever.__Global.CertificateRetrieverManagerAddRef().RegisterCertificateRetrieverFactory(Factory);
		}

		internal static TElLDAPCertificateRetrieverFactory DefaultLDAPCertificateRetrieverFactory()
		{
			// The outer test lets later callers return without locking. The inner test, made under
			// the global lock, ensures that only the first of several racing callers constructs
			// and registers the factory.
			if (G_Factory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_Factory == null)
					{
						G_Factory = new TElLDAPCertificateRetrieverFactory();
						SBUtils.__Global.RegisterGlobalObject(G_Factory);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElLDAPCertificateRetrieverFactory result = G_Factory;
			return result;
		}

	} /* class __Global */
} /* namespace */
