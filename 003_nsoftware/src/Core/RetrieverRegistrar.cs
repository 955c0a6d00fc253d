/*
 * Registers the HTTP and LDAP certificate and CRL retriever factories and the HTTP OCSP client
 * factory through one shared registrar. GetInstance creates that registrar on first use under the
 * global lock. EnsureInitialized runs the registrations once and records that in the initialized
 * flag. Initialize runs them again whenever it is called, and Reset clears the flag so the next
 * EnsureInitialized registers again.
 */
using System;
using SBHTTPCertRetriever;
using SBHTTPCRL;
using SBHTTPOCSPClient;
using SBLDAPCertRetriever;
using SBLDAPCRL;

namespace Core
{
    public class RetrieverRegistrar : System.Object
    {
        /// <summary>
        /// Set only by EnsureInitialized and cleared by Reset; Initialize leaves it unchanged.
        /// </summary>
        internal bool initialized;

        /// <summary>
        /// Does nothing when AutoRegisterFactories is off. Each factory gets its own try block, so
        /// one failing registration does not stop the ones after it.
        /// </summary>
        internal void RegisterFactories()
        {
            if ((RegistrationSettings.GetInstance().AutoRegisterFactories))
            {
                try {
                    RegisterHttpCertificateRetriever();
                }
                catch (System.Exception ) {
                }
                try {
                    RegisterHttpCrlRetriever();
                }
                catch (System.Exception ) {
                }
                try {
                    RegisterHttpOcspClient();
                }
                catch (System.Exception ) {
                }
                try {
                    RegisterLdapCertificateRetriever();
                }
                catch (System.Exception ) {
                }
                try {
                    RegisterLdapCrlRetriever();
                }
                catch (System.Exception ) {
                }
            }
        }

        /// <summary>
        /// Empty, so Reset only clears the initialized flag.
        /// </summary>
        internal void ClearState()
        {
        }

        public RetrieverRegistrar() : base()
        {
        }

        static public RetrieverRegistrar GetInstance()
        {
            // Double-checked: the unlocked test skips the lock once the instance exists, and the
            // second test inside the lock stops two racing callers from each creating one.
            if (InstanceHolder.SharedInstance == null)
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (InstanceHolder.SharedInstance == null)
                    {
                        InstanceHolder.SharedInstance = new RetrieverRegistrar();
                        SBUtils.__Global.RegisterGlobalObject(InstanceHolder.SharedInstance);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }
            RetrieverRegistrar result;
            result = InstanceHolder.SharedInstance;
            return result;
        }

        /// <summary>
        /// Registers again whenever called, even after EnsureInitialized, and does not set
        /// initialized.
        /// </summary>
        public void Initialize()
        {
            SBUtils.__Global.AcquireGlobalLock();
            try
            {
                try {
                    RegisterFactories();
                }
                catch (System.Exception ) {
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseGlobalLock();
            }
        }

        public void EnsureInitialized()
        {
            // The flag becomes true even when AutoRegisterFactories is off and nothing was
            // registered. A later change to that setting has no effect here until Reset is called.
            if (!initialized)
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (!initialized)
                    {
                        try {
                            RegisterFactories();
                            // Skipped if RegisterFactories throws, so a later call tries the
                            // registrations again.
                            initialized = true;
                        }
                        catch (System.Exception ) {
                        }
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }
        }

        public void Reset()
        {
            SBUtils.__Global.AcquireGlobalLock();
            try
            {
                try {
                    ClearState();
                    initialized = false;
                }
                catch (System.Exception ) {
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseGlobalLock();
            }
        }

        internal static void RegisterHttpCertificateRetriever()
        {
            SBHTTPCertRetriever.__Global.RegisterHTTPCertificateRetrieverFactory();
        }

        internal static void RegisterHttpCrlRetriever()
        {
            SBHTTPCRL.__Global.RegisterHTTPCRLRetrieverFactory();
        }

        internal static void RegisterHttpOcspClient()
        {
            SBHTTPOCSPClient.__Global.RegisterHTTPOCSPClientFactory();
        }

        internal static void RegisterLdapCertificateRetriever()
        {
            SBLDAPCertRetriever.__Global.RegisterLDAPCertificateRetrieverFactory();
        }

        internal static void RegisterLdapCrlRetriever()
        {
            SBLDAPCRL.__Global.RegisterLDAPCRLRetrieverFactory();
        }

    }
}
