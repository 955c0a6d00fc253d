// Minimal declaration: the qualified-service property lookup QualifiedInfoCore names. The first-commit one in
// TslConfigProperties.cs reads the trusted-list model, which is not built (its lookup raises "unsupported", so no list, provider
// or service is ever found): the two log properties read the manager's logs, a missing list/provider/service gives "", and
// reading a found service raises "unsupported".
namespace Core
{
    public partial class TslConfigProperties
    {
        public static string GetQualifiedInfoConfigProp(string PropName, SBTrustedListCore.TElTrustServiceStatusList TSL, SBTrustedListCore.TElTSLTSPType TSP, SBTrustedListCore.TElTSLTSPService TSPService, SBTrustedListCore.TElTSLServiceHistoryInstance HistoryInstance)
        {
            if (SBStrUtils.__Global.StringEquals(PropName, "TSLsRetrieveLog", true))
            {
                return SBTrustedList.__Global.TSLManager().RetrieveLog.Text;
            }
            if (SBStrUtils.__Global.StringEquals(PropName, "TSLsValidationLog", true))
            {
                return SBTrustedList.__Global.TSLManager().ValidationLog.Text;
            }
            if (!StreamUtils.IsNotNull(TSL) || !StreamUtils.IsNotNull(TSP) || !StreamUtils.IsNotNull(TSPService))
            {
                return "";
            }
            throw new System.NotSupportedException("Trusted list properties are not supported");
        }
    }
}
