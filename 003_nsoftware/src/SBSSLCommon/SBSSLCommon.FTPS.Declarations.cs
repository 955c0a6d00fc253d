// Minimal declaration: the SSL engine's extension-set base and its "extensions prepared" event as the FTPS
// client (SBSimpleFTPS) names them. The engine unit holding them is in no file of the repo.
namespace SBSSLCommon
{
	public delegate void TSBExtensionsPreparedEvent(object Sender, TSBSSLExtensionDisposition Disposition);

	public partial class TElCustomSSLExtensions
	{
	}
}
