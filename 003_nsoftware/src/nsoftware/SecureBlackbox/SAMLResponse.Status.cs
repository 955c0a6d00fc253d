// Written from its callers (absent from the first commit): ResponseCore.GetStatus, the reverse of the first-commit
// SetStatusFromCode: the top-level code's category in bits 16-23 (Success 0, Requester 1, Responder 2, VersionMismatch 3,
// any other 255) and the second-level code's number in the low 16 bits (0 when none, 65535 when unknown).
namespace Core {
    public partial class ResponseCore
    {
        static readonly string[] StatusCategories = { "Success", "Requester", "Responder", "VersionMismatch" };

        static readonly string[] StatusSubCodes = { "", "AuthnFailed", "InvalidAttrNameOrValue", "InvalidNameIDPolicy", "NoAuthnContext",
            "NoAvailableIDP", "NoPassive", "NoSupportedIDP", "PartialLogout", "ProxyCountExceeded", "RequestDenied", "RequestUnsupported",
            "RequestVersionDeprecated", "RequestVersionTooHigh", "RequestVersionTooLow", "ResourceNotRecognized", "TooManyResponses",
            "UnknownAttrProfile", "UnknownPrincipal", "UnsupportedBinding" };

        public int GetStatus()
        {
            const string Prefix = "urn:oasis:names:tc:SAML:2.0:status:";
            int category = 255, sub = 65535;
            for (int i = 0; i < StatusCategories.Length; i++)
                if (StatusCodeValueText == Prefix + StatusCategories[i]) category = i;
            if (string.IsNullOrEmpty(StatusCodeSubValueText)) sub = 0;
            else for (int i = 1; i < StatusSubCodes.Length; i++)
                if (StatusCodeSubValueText == Prefix + StatusSubCodes[i]) sub = i;
            return (category << 16) | sub;
        }
    }
}
