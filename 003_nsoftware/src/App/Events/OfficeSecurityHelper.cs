/*
 * Converts Office security library results into the integer codes and strings used by the rest of
 * this code. The ConvertSignatureValidity overloads read each library validation status as its int
 * value and map it to 0, 2, 3 or 4. GetSignatureLineConfigProp answers named config queries about
 * signature lines in an OpenXML document and returns each value as a string through the default
 * conversion context. GetDocumentFormat and GetDocumentType report the format and document type of
 * a loaded document, answering Unknown for null.
 */
using System;

namespace App.Events
{
    internal class OfficeSecurityHelper
    {
        /// <summary>
        /// Status 1 maps to 0, 4 to 3, and 2, 3, 5, 6 and 7 to 2; every other value, 0 included,
        /// maps to 4.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Validity)
        {
            int result;
            switch ((int)Validity)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                case 3:
                case 5:
                case 6:
                case 7:
                    result = 2;
                    break;
                case 4:
                    result = 3;
                    break;
                default:
                    result = 4;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Uses the same mapping as the OpenXML signature overload: 1 to 0, 4 to 3, 2, 3 and 5 to 7
        /// to 2, the rest to 4.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus Validity)
        {
            int result;
            switch ((int)Validity)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                case 3:
                case 5:
                case 6:
                case 7:
                    result = 2;
                    break;
                case 4:
                    result = 3;
                    break;
                default:
                    result = 4;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Like the other signature overloads, but only 2, 3 and 5 map to 2, so 6 and 7 fall
        /// through to 4 here.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus Validity)
        {
            int result;
            switch ((int)Validity)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                case 3:
                case 5:
                    result = 2;
                    break;
                case 4:
                    result = 3;
                    break;
                default:
                    result = 4;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Part status has no case giving 3: 1 maps to 0, 2 to 5 map to 2, and anything else to 4.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus Validity)
        {
            int result;
            switch ((int)Validity)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                    result = 2;
                    break;
                default:
                    result = 4;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Entry status 1 maps to 0 and 2 to 4 map to 2; status 5 gives 4, the same as the default.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus Validity)
        {
            int result;
            switch ((int)Validity)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                case 3:
                case 4:
                    result = 2;
                    break;
                case 5:
                    result = 4;
                    break;
                default:
                    result = 4;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same as the binary entry overload: 1 to 0, 2 to 4 to 2, everything else to 4.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus Validity)
        {
            int result;
            switch ((int)Validity)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                case 3:
                case 4:
                    result = 2;
                    break;
                default:
                    result = 4;
                    break;
            }
            return result;
        }

        public static string GetSignatureLineConfigProp(SBOffice.TElOfficeDocument Document, string PropName)
        {
            string result = null;
            try
            {
                // SignatureLineCount is checked before the document test, so it can answer 0 when
                // no OpenXML document is loaded.
                if (SBStrUtils.__Global.StringEquals(PropName, "SignatureLineCount", true))
                {
                    if (Document == null || Document.OpenXMLDocument == null)
                    {
                        return ConversionHelpers.ConversionContext.Default.FromInt64(0L);
                    }
                    return ConversionHelpers.ConversionContext.Default.FromInt64(Document.OpenXMLDocument.SignatureLineCount);
                }
                // Any other name with no OpenXML document returns the empty-string conversion
                // without checking the name, so an unknown name is only reported once a document
                // is loaded.
                if (Document == null || Document.OpenXMLDocument == null)
                {
                    return ConversionHelpers.ConversionContext.Default.FromString("");
                }
                string name;
                int index;
                // BindingHelper splits an indexed name into its base name and index; the base name
                // is what the comparisons below test.
                if (BindingHelper.IsIndexedName(PropName))
                {
                    name = BindingHelper.GetBaseName(PropName);
                    index = BindingHelper.GetIndex(PropName);
                }
                else
                {
                    name = PropName;
                    index = 0;
                }
                // Valid indexes run from 0 to SignatureLineCount - 1; with 2 lines, index 2
                // reports error 1048580.
                if (index < 0 || index >= Document.OpenXMLDocument.SignatureLineCount)
                {
                    BindingHelper.RaiseError(1048580, "Property index out of bound");
                }
                SBOffice.TElOfficeOpenXMLSignatureLine line = Document.OpenXMLDocument[index];
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineAllowComments", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromBoolean(line.AllowComments);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineAdditionalSignatureInfo", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromString(line.AdditionalSignatureInfo);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineID", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromString(line.ID);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineImageData", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromBytes(line.ImageData);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureProviderId", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromString(line.SignatureProviderId);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureProviderUrl", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromString(line.SignatureProviderUrl);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineShowSignDate", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromBoolean(line.ShowSignDate);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSigningInstructions", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromString(line.SigningInstructions);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSigner", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromString(line.SuggestedSigner);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSigner2", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromString(line.SuggestedSigner2);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSignerEmail", true))
                {
                    result = ConversionHelpers.ConversionContext.Default.FromString(line.SuggestedSignerEmail);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSigned", true))
                {
                    // A line counts as signed whenever it has a signature handler; nothing else is
                    // checked.
                    result = ConversionHelpers.ConversionContext.Default.FromBoolean(line.SignatureHandler != null);
                }
                else if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureIndex", true))
                {
                    // Stays -1 when the line has no handler or its handler is not in the package's
                    // handler list.
                    int signatureIndex = -1;
                    if (line.SignatureHandler != null)
                    {
                        int handlerCount = Document.OpenXMLDocument.SignatureHandlerCount;
                        for (int i = 0; i < handlerCount; i++)
                        {
                            // Compares by reference, so the result is the position of that exact
                            // handler object; example: if it is the package's third handler, the
                            // index is 2.
                            if (object.ReferenceEquals(((SBOffice.TElOfficeOpenXMLPackage)Document.OpenXMLDocument)[i], line.SignatureHandler))
                            {
                                signatureIndex = i;
                                break;
                            }
                        }
                    }
                    result = ConversionHelpers.ConversionContext.Default.FromInt64(signatureIndex);
                }
                else
                {
                    // Unknown names are reported through RaiseConfigError, and result is not
                    // assigned on this path.
                    BindingHelper.RaiseConfigError("Unknown config property name: " + PropName);
                }
            }
            catch (Pop3Exception)
            {
                // Pop3Exception is rethrown as is, while any other exception goes to
                // HandleException with code 1048580 and the text Invalid value.
                throw;
            }
            catch (Exception ex)
            {
                ErrorLogger.HandleException(ex, 1048580, "Invalid value");
            }
            // Still null when control gets here after the unknown-name or the handled-exception
            // path.
            return result;
        }

        /// <summary>
        /// Maps the library's document format to OfficeDocumentFormat; a null document or any
        /// format other than the four listed gives Unknown (0).
        /// </summary>
        public static int GetDocumentFormat(SBOffice.TElOfficeDocument Document)
        {
            if (Document == null)
            {
                return OfficeDocumentFormat.Unknown;
            }
            int result;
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
        /// Asks the sub-documents in the order binary, OpenXML, OpenDocument, XPS and uses the
        /// first one present; XPS yields the fixed text XPS with no type conversion, and none
        /// present gives Unknown.
        /// </summary>
        public static string GetDocumentType(SBOffice.TElOfficeDocument Document)
        {
            if (Document == null)
            {
                return "Unknown";
            }
            string result;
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
