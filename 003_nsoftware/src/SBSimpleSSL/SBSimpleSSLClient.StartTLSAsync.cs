/*
 * Starts TLS on the connection by passing straight to the inherited StartTLS.
 */
using SBBaseClasses;
using SBUtils;
using SBCustomCertStorage;
using SBX509;
using SBTypes;

namespace SBSimpleSSL
{
    public partial class TElSimpleSSLClient : TElCustomSimpleSSLClient
    {
        public override void StartTLS()
        {
            base.StartTLS();
        }
    }
}
