// PAdES' enums, absent from the repo: written from their callers (the unit's __Global constants and Core's PDF option
// helper): only the names they use.
namespace PAdES
{
	public enum TSBPAdESSignatureType { pastBasic, pastEnhanced, pastDocumentTimestamp }

	public enum TSBPAdESSignatureSizeEstimationStrategy { psesBasic, psesSmart, psesSmartAndTrialTimestamp, psesPredefinedSize }

	public enum TSBPAdESExtensionIdentifierMode { peimNoExtensionIdentifier, peimESIC, peimADBE, peimADBEIfNotPresent, peimBoth }
}
