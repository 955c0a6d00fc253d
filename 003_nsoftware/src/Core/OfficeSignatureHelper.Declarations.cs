namespace Core
{
	/// <summary>
	/// Minimal declaration of Core/OfficeSignatureHelper.cs (not built: its converters name another version's status
	/// values, and it needs SBOffice's *DocumentTypeToString and the signature line's settings), holding the three members Core.OfficeDocumentBase names and the validity converters the Office signer/verifier engines call. The format code follows the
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

		// The validity codes of the engines (0 valid, 1 unknown, 2 corrupted, 3 signer not found, 4 failure) for the built
		// SBOfficeSecurity status enums. The first-commit helper's converters name another version's enum values
		// (ossvs*/oops*/...), which the built SBOfficeSecurity.cs does not have, so they are written here over the built ones.
		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Validity)
		{
			switch (Validity)
			{
				case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.Valid: return 0;
				case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.Unknown: return 1;
				case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.NoCertificate: return 3;
				default: return 2;
			}
		}

		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus Validity)
		{
			switch (Validity)
			{
				case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.Valid: return 0;
				case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.Unknown: return 1;
				case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.NoCertificate: return 3;
				default: return 2;
			}
		}

		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus Validity)
		{
			switch (Validity)
			{
				case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.Valid: return 0;
				case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.Unknown: return 1;
				case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.NoCertificate: return 3;
				default: return 2;
			}
		}

		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus Validity)
		{
			return Validity == SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.Valid ? 0 : Validity == SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.Unknown ? 1 : 2;
		}

		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus Validity)
		{
			return Validity == SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.Valid ? 0 : Validity == SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.Unknown ? 1 : 2;
		}

		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus Validity)
		{
			return Validity == SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.Valid ? 0 : Validity == SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.Unknown ? 1 : 2;
		}
	}
}
