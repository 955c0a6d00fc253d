// Minimal declaration (issue 21): SBPAdES (the PAdES signature handler) exists in no file of the repo; only what
// Core/CommonHelpers.cs's handler registration names. The handler registers as the signature handler of the
// Adobe.PPKLite filter; it signs nothing: the base's signing steps raise "Security handler not intended for signing".
// Replaces __Global.Declarations.cs, whose Initialize raised (the PDF engines' constructors call it).
namespace SBPAdES
{
	public class __Global
	{
		// The unit's error table and globals are not in the repo: nothing to initialize.
		public static void Initialize()
		{
		}
	}

	public class TElPDFAdvancedPublicKeySecurityHandler : Pdf.TElPDFSecurityHandler
	{
		public new class MetaClass : Pdf.TElPDFSecurityHandler.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			public override object @new() { return new TElPDFAdvancedPublicKeySecurityHandler(); }
		}

		public override Pdf.TElPDFSecurityHandler.MetaClass GetMetaClass() { return MetaClass.Instance; }

		public override string GetName() { return "Adobe.PPKLite"; }

		public override bool IsSignatureHandler() { return true; }
	}
}
