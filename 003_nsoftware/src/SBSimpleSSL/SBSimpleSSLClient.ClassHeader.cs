using SBTypes;

namespace SBSimpleSSL
{
    [PopulateAsyncMethods(true)]
    public partial class TElSimpleSSLClient : TElCustomSimpleSSLClient
    {
    }
}
