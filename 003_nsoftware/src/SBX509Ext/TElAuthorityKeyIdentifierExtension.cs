// Absent from the first commit under this name: the certificate's authority key identifier extension is the same extension
// (same OID and fields) as the first-commit SBCRL.TElAuthorityKeyIdentifierCRLExtension, so it is joined to that class.
namespace SBX509Ext
{
	public class TElAuthorityKeyIdentifierExtension : SBCRL.TElAuthorityKeyIdentifierCRLExtension
	{
	}
}
