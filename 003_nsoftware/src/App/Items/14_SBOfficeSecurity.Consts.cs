/*
 * Translates Office library status and format values into this layer's integer codes, and answers
 * named signature-line queries. Each ConvertSignatureValidity overload switches on the raw number
 * of one validation status type and folds it into 0, 2, 3 or 4, with 4 as the catch-all.
 * GetSignatureLineConfigProp resolves a property name, which may carry an index, against the
 * OpenXML document's signature lines and returns the value as a string through ValueFormatter.
 * GetDocumentFormat and GetDocumentType read the document's format and whichever sub-document is
 * present, falling back to Unknown.
 */
using SBOfficeSecurity;
using SBStrUtils;
using System;

namespace App.Items
{
	internal class SignatureStatusMapper
	{
		/// <summary>
		/// Raw 1 gives 0. Raw 2, 3, 5, 6 and 7 give 2, and raw 4 gives 3. Any other value, such as
		/// 0 or 8, gives 4.
		/// </summary>
		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Validity)
		{
			int result;
			switch ((int)Validity)
			{
				case 1:
				{
					result = 0;
					break;
				}
				case 2:
				case 3:
				case 5:
				case 6:
				case 7:
				{
					result = 2;
					break;
				}
				case 4:
				{
					result = 3;
					break;
				}
				default:
				{
					result = 4;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Same table as the OpenXML signature overload: for example, raw 6 gives 2 and raw 4 gives
		/// 3.
		/// </summary>
		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus Validity)
		{
			int result;
			switch ((int)Validity)
			{
				case 1:
				{
					result = 0;
					break;
				}
				case 2:
				case 3:
				case 5:
				case 6:
				case 7:
				{
					result = 2;
					break;
				}
				case 4:
				{
					result = 3;
					break;
				}
				default:
				{
					result = 4;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Here only 2, 3 and 5 give 2, so raw 6 and 7 fall to the default and give 4, unlike the
		/// two overloads above.
		/// </summary>
		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus Validity)
		{
			int result;
			switch ((int)Validity)
			{
				case 1:
				{
					result = 0;
					break;
				}
				case 2:
				case 3:
				case 5:
				{
					result = 2;
					break;
				}
				case 4:
				{
					result = 3;
					break;
				}
				default:
				{
					result = 4;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// No value maps to 3 here. Raw 4 joins 2, 3 and 5 in giving 2, raw 1 gives 0, and
		/// everything else gives 4.
		/// </summary>
		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus Validity)
		{
			int result;
			switch ((int)Validity)
			{
				case 1:
				{
					result = 0;
					break;
				}
				case 2:
				case 3:
				case 4:
				case 5:
				{
					result = 2;
					break;
				}
				default:
				{
					result = 4;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Raw 5 has its own case but yields 4, the same as the default. Raw 2 to 4 give 2 and raw
		/// 1 gives 0.
		/// </summary>
		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus Validity)
		{
			int result;
			switch ((int)Validity)
			{
				case 1:
				{
					result = 0;
					break;
				}
				case 2:
				case 3:
				case 4:
				{
					result = 2;
					break;
				}
				case 5:
				{
					result = 4;
					break;
				}
				default:
				{
					result = 4;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Raw 1 gives 0, raw 2 to 4 give 2, and anything else gives 4.
		/// </summary>
		public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus Validity)
		{
			int result;
			switch ((int)Validity)
			{
				case 1:
				{
					result = 0;
					break;
				}
				case 2:
				case 3:
				case 4:
				{
					result = 2;
					break;
				}
				default:
				{
					result = 4;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// SignatureLineCount is answered on its own. Every other name is split into a base name
		/// and a line index, checked against the line count, and read from that line.
		/// </summary>
		public static string GetSignatureLineConfigProp(SBOffice.TElOfficeDocument Document, string PropName)
		{
			string result = null;
			try
			{
				bool noOpenXml = Document == null || Document.OpenXMLDocument == null;
				// Checked before the null test below, so a missing document or OpenXML part
				// reports a count of 0 instead of an empty value.
				if (SBStrUtils.__Global.StringEquals(PropName, "SignatureLineCount", true))
				{
					if (noOpenXml)
					{
						return Components.ComponentDescriptor.ValueFormatter.FormatInteger(0L);
					}
					return Components.ComponentDescriptor.ValueFormatter.FormatInteger(Document.OpenXMLDocument.SignatureLineCount);
				}
				// Every other name needs a signature line, so without an OpenXML document the
				// answer is a formatted empty string and no index is checked.
				if (noOpenXml)
				{
					return Components.ComponentDescriptor.ValueFormatter.FormatString("");
				}
				SBOffice.TElOfficeOpenXMLSignatureLine line;
				string name;
				int index;
				if (ApiHelper.IsIndexedName(PropName))
				{
					name = ApiHelper.GetBaseName(PropName);
					index = ApiHelper.GetIndex(PropName);
				}
				else
				{
					name = PropName;
					index = 0;
				}
				// With SignatureLineCount 0, every per-line name reaches this error, since index 0
				// is not below a count of 0.
				if (index < 0 || index >= Document.OpenXMLDocument.SignatureLineCount)
				{
					ApiHelper.RaiseError(0x100004, "Property index out of bound");
				}
				line = Document.OpenXMLDocument[index];
				if (SBStrUtils.__Global.StringEquals(name, "SignatureLineAllowComments", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatBoolean(line.AllowComments);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineAdditionalSignatureInfo", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatString(line.AdditionalSignatureInfo);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineID", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatString(line.ID);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineImageData", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatBytes(line.ImageData);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureProviderId", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatString(line.SignatureProviderId);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureProviderUrl", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatString(line.SignatureProviderUrl);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineShowSignDate", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatBoolean(line.ShowSignDate);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSigningInstructions", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatString(line.SigningInstructions);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSigner", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatString(line.SuggestedSigner);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSigner2", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatString(line.SuggestedSigner2);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSignerEmail", true))
				{
					result = Components.ComponentDescriptor.ValueFormatter.FormatString(line.SuggestedSignerEmail);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSigned", true))
				{
					// A line counts as signed when a signature handler is attached to it.
					result = Components.ComponentDescriptor.ValueFormatter.FormatBoolean(line.SignatureHandler != null);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureIndex", true))
				{
					// Stays -1 when the line has no handler, or when its handler is not among the
					// first SignatureHandlerCount entries of the package.
					int signatureIndex = -1;
					if (line.SignatureHandler != null)
					{
						for (int i = 0; i < Document.OpenXMLDocument.SignatureHandlerCount; i++)
						{
							// The cast selects the package's handler indexer instead of the
							// signature-line indexer used to fetch the line. Handlers are compared
							// by reference, so a distinct but equal object does not match.
							if (object.ReferenceEquals(((SBOffice.TElOfficeOpenXMLPackage)Document.OpenXMLDocument)[i], line.SignatureHandler))
							{
								signatureIndex = i;
								break;
							}
						}
					}
					result = Components.ComponentDescriptor.ValueFormatter.FormatInteger(signatureIndex);
				}
				else
				{
					// Names are compared one by one in the chain above. Any name matching none of
					// them ends here.
					ApiHelper.RaiseUnknownName(string.Concat("Unknown config property name: ", PropName));
				}
			}
			catch (AbortException)
			{
				// AbortException passes through unchanged, instead of being relabelled as an
				// Invalid value error by the handler below.
				throw;
			}
			catch (System.Exception ex)
			{
				// Any other exception thrown in the try goes to HandleException with code
				// 0x100004. If that returns, result is whatever had been set, null when the
				// failure came first.
				ErrorHandler2.HandleException(ex, 0x100004, "Invalid value");
			}
			return result;
		}

		/// <summary>
		/// A null document, or any format outside the four listed, gives
		/// OfficeDocumentFormat.Unknown.
		/// </summary>
		public static int GetDocumentFormat(SBOffice.TElOfficeDocument Document)
		{
			int result;
			if (Document == null)
			{
				result = OfficeDocumentFormat.Unknown;
				return result;
			}
			if (Document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary)
			{
				result = OfficeDocumentFormat.Binary;
			}
			else if (Document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML)
			{
				result = OfficeDocumentFormat.OpenXml;
			}
			else if (Document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXPS)
			{
				result = OfficeDocumentFormat.OpenXps;
			}
			else if (Document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument)
			{
				result = OfficeDocumentFormat.OpenDocument;
			}
			else
			{
				result = OfficeDocumentFormat.Unknown;
			}
			return result;
		}

		/// <summary>
		/// Sub-documents are checked in this order and the first non-null one decides. XPS has no
		/// type lookup and returns a fixed string.
		/// </summary>
		public static string GetDocumentType(SBOffice.TElOfficeDocument Document)
		{
			string result;
			if (Document == null)
			{
				result = "Unknown";
				return result;
			}
			if (Document.BinaryDocument != null)
			{
				result = SBOffice.__Global.BinaryDocumentTypeToString(Document.BinaryDocument.DocumentType);
			}
			else if (Document.OpenXMLDocument != null)
			{
				result = SBOffice.__Global.OpenXMLDocumentTypeToString(Document.OpenXMLDocument.DocumentType);
			}
			else if (Document.OpenDocument != null)
			{
				result = SBOffice.__Global.OpenDocumentTypeToString(Document.OpenDocument.DocumentType);
			}
			else if (Document.OpenXPSDocument != null)
			{
				result = "XPS";
			}
			else
			{
				result = "Unknown";
			}
			return result;
		}
	}
}
