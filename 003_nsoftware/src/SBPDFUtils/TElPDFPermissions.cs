// SBPDFUtils' permission set, absent from the repo: written from its callers (Core's PdfOptionHelper and the PDF
// security handlers): the eight flags and DisableAll.
namespace SBPDFUtils
{
	public class TElPDFPermissions : SBBaseClasses.TSBDisposableBase
	{
		public bool Annotations, Assemble, Extract, ExtractAcc, FillInForms, HighQualityPrint, LowQualityPrint, Modify;

		public void DisableAll()
		{
			Annotations = Assemble = Extract = ExtractAcc = FillInForms = HighQualityPrint = LowQualityPrint = Modify = false;
		}
	}
}
