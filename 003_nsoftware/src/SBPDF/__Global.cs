// SBPDF's unit functions under the unit's own name: the PDF document's files declare the unit in namespace Pdf,
// while Core/CommonHelpers.cs (security-handler registration, error tables) calls it as SBPDF.__Global; this class gives
// those calls the document's __Global. Replaces __Global.Declarations.cs.
namespace SBPDF
{
	public class __Global : Pdf.__Global
	{
	}
}
