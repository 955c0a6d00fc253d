using nsoftware.SecureBlackbox;

namespace BRINELIN.CosyTrack.MiniCertCheck
{
    /// <summary>
    /// A trusted certificate as the form lists it: the list box shows DisplayName
    /// (DisplayMember) and holds Certificate (ValueMember).
    /// </summary>
    public class Cert
    {
        public Certificate Certificate { get; set; }

        public string DisplayName { get; set; }
    }
}
