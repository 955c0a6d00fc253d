/*
 * Reports whether data can be received within Timeout by returning the inherited result unchanged.
 */
using SBConstants;
using SBUtils;
using SBX509;
using SBCustomCertStorage;
using SBEncoding;
using SBPEM;
using SBTypes;

namespace SBSimpleSSL
{
    public partial class TElSimpleSSLClient : TElCustomSimpleSSLClient
    {
        public override bool CanReceive(int Timeout)
        {
            bool result = base.CanReceive(Timeout);
            return result;
        }
    }
}
