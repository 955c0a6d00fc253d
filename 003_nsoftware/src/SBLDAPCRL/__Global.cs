/*
 * Keeps a single LDAP CRL retriever factory, created on first request, and registers it with the
 * CRL manager. RegisterLDAPCRLRetrieverFactory gets its instance from
 * DefaultLDAPCRLRetrieverFactory, so every call registers the same shared object.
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
using SBCRL;

namespace SBLDAPCRL
{
	public class __Global
	{
		internal static TElLDAPCRLRetrieverFactory G_Factory = null;

		public static void RegisterLDAPCRLRetrieverFactory()
		{
			TElLDAPCRLRetrieverFactory Factory = DefaultLDAPCRLRetrieverFactory();
			SBCRLStorage.__Global.CRLManagerAddRef().RegisterCRLRetrieverFactory(Factory);
		}

		internal static TElLDAPCRLRetrieverFactory DefaultLDAPCRLRetrieverFactory()
		{
			// Once G_Factory is set, the lock is skipped. The check inside the lock keeps callers
			// that raced past the outer check from creating a second factory.
			if (G_Factory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_Factory == null)
					{
						G_Factory = new TElLDAPCRLRetrieverFactory();
						SBUtils.__Global.RegisterGlobalObject(G_Factory);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElLDAPCRLRetrieverFactory result = G_Factory;
			return result;
		}
	} /* class __Global */
}
