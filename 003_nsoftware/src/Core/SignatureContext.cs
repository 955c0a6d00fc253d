// Written from its callers: the context the SAML SP and IdP hosts attach to each signature handler
// (Handler.Tag) while it works: the connection and session the events report, and the known certificates the
// verifying handler checks references against (a storage filled from the host's certificate list).
namespace Core
{
    public class SignatureContext : DisposableBase
    {
        public long ConnectionId;
        public string SessionId = "";
        public SBCustomCertStorage.TElMemoryCertStorage KnownCerts = new SBCustomCertStorage.TElMemoryCertStorage();

        public void Init(long connectionId, string sessionId, CertificateList2 certificates)
        {
            ConnectionId = connectionId;
            SessionId = sessionId;
            KnownCerts.Clear();
            if (certificates != null)
                for (int i = 0; i < certificates.Count; i++)
                    if (certificates[i].NativeCertificate != null)
                        KnownCerts.Add(certificates[i].NativeCertificate, true);
        }

        /// <summary>Drops the known certificates once the handler's work is over (the SP host's name).</summary>
        public void Cleanup()
        {
            KnownCerts.Clear();
        }

        /// <summary>The IdP host's name for Cleanup.</summary>
        public void Release()
        {
            Cleanup();
        }
    }
}
