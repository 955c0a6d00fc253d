/*
 * Opens the connection by passing straight to the inherited Open, with no extra steps.
 */
using SBBaseClasses;
using SBUtils;
using SBSocket;
using SBX509;
using SBTypes;

namespace SBSimpleSSL
{
    public partial class TElSimpleSSLClient : TElCustomSimpleSSLClient
    {
        public override void Open()
        {
            base.Open();
        }
    }
}
