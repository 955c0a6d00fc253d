using System.Collections.ObjectModel;

namespace nsoftware.SecureBlackbox {
    /// <summary>A list of certificates (trusted, known or used by a component).</summary>
    public sealed partial class CertificateList : Collection<Certificate> {
    }
}
