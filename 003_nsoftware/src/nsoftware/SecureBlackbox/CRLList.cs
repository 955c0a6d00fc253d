using System.Collections.ObjectModel;

namespace nsoftware.SecureBlackbox {
    /// <summary>A list of CRLs (known or used by a component).</summary>
    public sealed partial class CRLList : Collection<CRL> {
    }
}
