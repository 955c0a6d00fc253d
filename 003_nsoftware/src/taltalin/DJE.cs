/*
 * Provides one shared object, created lazily under the global lock, that registers the HTTP and
 * LDAP certificate, CRL and OCSP retriever factories at most once per process. GetInstance creates
 * the instance, keeps it in DDf.J and registers it as a global object, and
 * RegisterDynamicLibraries then runs the registrations.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using Thread=System.Threading.Thread;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Windows.Forms;
using SBConstants;
namespace taltalin {
    public class DJE {
        
        /// <summary>
        /// Set only after RegisterDynamicComponents returns, so an attempt that throws leaves it
        /// false and a later call tries again.
        /// </summary>
        private bool FDynamicsRegistered;
        
        private void RegisterDynamicComponents()
        {
	        // When lE.J().D() is false nothing is registered, yet the caller still marks
	        // registration as done.
	        if (!lE.J().D()) return;
            // Each factory is registered in its own try block, so one failure does not stop the
            // remaining registrations.
            try { this.RegisterHTTPCertificateRetrieverFactory(); } catch (Exception E) {}
            try { this.RegisterHTTPCRLRetrieverFactory(); } catch (Exception E) {}
            try { this.RegisterHTTPOCSPClientFactory(); } catch (Exception E) {}
            try { this.RegisterLDAPCertificateRetrieverFactory(); } catch (Exception E) {}
            try { this.RegisterLDAPCRLRetrieverFactory(); } catch (Exception E) {}
        }
        
        public DJE() {}
        
        public void RegisterDynamicLibraries() {
            DJE Self = this;
	        // The flag is checked once without the lock to skip locking once registration is done,
	        // and again under the lock because another thread may have finished in between.
	        if (!this.FDynamicsRegistered) {
                SBUtils.__Global.AcquireGlobalLock();
                try {
                    if (!this.FDynamicsRegistered) {
                        try {
                            Self.RegisterDynamicComponents();
                            FDynamicsRegistered = true;
                        } catch (Exception E) {}
                    }
                } finally { SBUtils.__Global.ReleaseGlobalLock(); }
            }
        }

        public static DJE GetInstance() {
            // Same double check as in RegisterDynamicLibraries: the second test under the lock
            // stops two threads from each creating an instance.
            if (DDf.J == null) {
                SBUtils.__Global.AcquireGlobalLock();
                try {
                    if (DDf.J == null) {
                        DDf.J = new DJE();
                        SBUtils.__Global.RegisterGlobalObject(DDf.J);
                    }
                } finally { SBUtils.__Global.ReleaseGlobalLock(); }
			}
            return DDf.J;
        }
        
        //factories for the dynamically linked libraries
        private void RegisterHTTPCertificateRetrieverFactory() { SBHTTPCertRetriever.__Global.RegisterHTTPCertificateRetrieverFactory();
            return; }
        
        private void RegisterHTTPCRLRetrieverFactory() { SBHTTPCRL.__Global.RegisterHTTPCRLRetrieverFactory();
            return; }
        
        private void RegisterHTTPOCSPClientFactory() { SBHTTPOCSPClient.__Global.RegisterHTTPOCSPClientFactory();
            return; }

        private void RegisterLDAPCertificateRetrieverFactory() { SBLDAPCertRetriever.__Global.RegisterLDAPCertificateRetrieverFactory();
            return; }

        private void RegisterLDAPCRLRetrieverFactory() { SBLDAPCRL.__Global.RegisterLDAPCRLRetrieverFactory();
            return; }
    }
}
