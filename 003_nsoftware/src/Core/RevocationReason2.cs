/*
 * Revocation reason codes; apart from Unspecified at zero, each is a distinct power of two, so
 * several reasons can be ORed into one int.
 */
namespace Core
{
    [ClassName("RevocationReason")]
    public class RevocationReason2 /* enum */
        {
            public const int
                Unspecified = 0,
                KeyCompromise = 1,
                CaCompromise = 2,
                AffiliationChanged = 4,
                Superseded = 8,
                CessationOfOperation = 16,
                CertificateHold = 32,
                RemoveFromCrl = 64,
                PrivilegeWithdrawn = 128,
                AaCompromise = 256,
                Reserved = 512;
    }

}
