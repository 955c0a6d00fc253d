/*
 * Stops TLS by passing Silent unchanged to the inherited StopTLS; the override adds nothing.
 */
using SBBaseClasses;
using SBUtils;
using SBConstants;
using SBTypes;
using SBSocket;

namespace SBSimpleSSL
{
    public partial class TElSimpleSSLClient : TElCustomSimpleSSLClient
    {
        public override void StopTLS(bool Silent)
        {
            base.StopTLS(Silent);
        }
    }
}
