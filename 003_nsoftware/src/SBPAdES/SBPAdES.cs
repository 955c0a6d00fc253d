// SBPAdES: the unit exists in no file of the repo; Core/CommonHelpers.cs registers its handler under this
// name, and the PDF engines name it so too. The handler is PAdES' (PAdES/TElPDFAdvancedPublicKeySecurityHandler.cs,
// the signature handler of the Adobe.PPKLite filter), as SBPDF.__Global is Pdf's.
// Replaces TElPDFAdvancedPublicKeySecurityHandler.Declarations.cs (the handler that signed nothing).
namespace SBPAdES
{
	public class __Global : PAdES.__Global
	{
	}

	public class TElPDFAdvancedPublicKeySecurityHandler : PAdES.TElPDFAdvancedPublicKeySecurityHandler
	{
		public new class MetaClass : PAdES.TElPDFAdvancedPublicKeySecurityHandler.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override object @new() { return new TElPDFAdvancedPublicKeySecurityHandler(); }
		}

		public override Pdf.TElPDFSecurityHandler.MetaClass GetMetaClass() { return MetaClass.Instance; }
	}
}
