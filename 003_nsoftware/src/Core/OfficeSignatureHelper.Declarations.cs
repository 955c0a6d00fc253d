namespace Core
{
	/// <summary>
	/// Minimal declaration of Core/OfficeSignatureHelper.cs (not built: it needs the office signature layer and the
	/// sub-document classes), holding the three members Core.OfficeDocumentBase names. The format code follows the
	/// first-commit mapping; the document type and signature-line settings raise "unsupported".
	/// </summary>
	internal static class OfficeSignatureHelper
	{
		/// <summary>Codes: 1 Binary, 2 OpenXML, 3 OpenXPS, 4 OpenDocument; a null document and any other format 0.</summary>
		public static int GetDocumentFormat(SBOffice.TElOfficeDocument Document)
		{
			if (Document == null)
				return 0;
			switch (Document.DocumentFormat)
			{
				case SBOfficeCommon.TSBOfficeDocumentFormat.Binary: return 1;
				case SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML: return 2;
				case SBOfficeCommon.TSBOfficeDocumentFormat.OpenXPS: return 3;
				case SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument: return 4;
				default: return 0;
			}
		}

		public static string GetDocumentType(SBOffice.TElOfficeDocument Document)
		{
			throw new SBOfficeCommon.EElOfficeError(733197, "Document types are not supported");
		}

		public static string GetSignatureLineConfigProp(SBOffice.TElOfficeDocument Document, string PropName)
		{
			throw new SBOfficeCommon.EElOfficeError(733197, "Signature lines are not supported");
		}
	}
}
