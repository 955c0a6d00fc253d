using System.Collections.ObjectModel;

namespace nsoftware.SecureBlackbox {
    /// <summary>A list of OCSP responses (known or used by a component).</summary>
    public sealed partial class OCSPResponseList : Collection<OCSPResponse> {
    }
}
