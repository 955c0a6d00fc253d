/*
 * Translates the Office signing library's validation enums, document format and document type into
 * plain integers and strings, and serves read-only signature line properties by name. Each
 * ConvertSignatureValidity overload collapses one status enum into a small set of codes.
 * GetSignatureLineConfigProp parses a property name with an optional bracketed index and reads
 * that entry from the document's OpenXML signature line list. The format and type helpers inspect
 * a possibly null document and fall back to 0 or "Unknown" when it or its sub-document is missing.
 * None of the methods keep state between calls.
 */
using System;

namespace Core
{
    internal class OfficeSignatureHelper
    {
        /// <summary>
        /// Document-level status: no signatures gives 0, the five listed
        /// signed-but-not-fully-trusted or valid outcomes all give 2, invalid signatures give 3,
        /// and any other value falls to 4.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Validity)
        {
            switch (Validity)
            {
                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ossvsNoSignatures:
                    return 0;
                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ossvsUntrustedSigner:
                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ossvsInconclusive:
                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ossvsSignedButUntrustedIdentity:
                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ossvsValidIdentity:
                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ossvsValidIdentityOutsideSigningTime:
                    return 2;
                case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ossvsInvalidSignatures:
                    return 3;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Same mapping as the OpenXML document overload, applied case for case to the
        /// binary-format status values.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus Validity)
        {
            switch (Validity)
            {
                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.obsvsNoSignatures:
                    return 0;
                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.obsvsUntrustedSigner:
                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.obsvsInconclusive:
                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.obsvsSignedButUntrustedIdentity:
                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.obsvsValidIdentity:
                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.obsvsValidIdentityOutsideSigningTime:
                    return 2;
                case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.obsvsInvalidSignatures:
                    return 3;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Only three statuses are listed for the 2 bucket here; any status not named in this
        /// switch lands in the default and returns 4.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus Validity)
        {
            switch (Validity)
            {
                case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.oosvsNoSignatures:
                    return 0;
                case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.oosvsUntrustedSigner:
                case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.oosvsInconclusive:
                case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.oosvsValidIdentity:
                    return 2;
                case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.oosvsInvalidSignatures:
                    return 3;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Per-part status, where the scale differs from the document overloads: all signatures
        /// valid gives 0, while no signatures, a third-party variant, and some or all broken
        /// signatures share 2; no value maps to 3.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus Validity)
        {
            switch (Validity)
            {
                case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.oopsAllSignaturesAreValid:
                    return 0;
                case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.oopsNoSignatures:
                case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.oopsThirdPartyVariantOfSameContent:
                case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.oopsSomeSignaturesAreBroken:
                case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.oopsAllSignaturesAreBroken:
                    return 2;
                default:
                    return 4;
            }
        }

        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus Validity)
        {
            switch (Validity)
            {
                case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.obesvsAllSignaturesAreValid:
                    return 0;
                case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.obesvsNoSignatures:
                case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.obesvsSomeSignaturesAreBroken:
                case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.obesvsAllSignaturesAreBroken:
                    return 2;
                // Data integrity violation is listed only to document it; it falls through to the
                // default and returns 4 like any unlisted value.
                case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.obesvsDataIntegrityViolation:
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Per-entry status with the same scale as the other entry overloads: all valid gives 0,
        /// the missing or broken cases give 2, everything else gives 4.
        /// </summary>
        public static int ConvertSignatureValidity(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus Validity)
        {
            switch (Validity)
            {
                case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.oesvsAllSignaturesAreValid:
                    return 0;
                case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.oesvsNoSignatures:
                case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.oesvsSomeSignaturesAreBroken:
                case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.oesvsAllSignaturesAreBroken:
                    return 2;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Returns the named property formatted as a string, or raises an error for an index out of
        /// range or an unknown name; names are matched case-insensitively.
        /// </summary>
        public static string GetSignatureLineConfigProp(SBOffice.TElOfficeDocument Document, string PropName)
        {
            string ResultString = default;
            try
            {
                // SignatureLineCount is answered before any document checks so it needs no index
                // and still works on an empty or non-OpenXML document.
                if (SBStrUtils.__Global.StringEquals(PropName, "SignatureLineCount", true))
                {
                    // A null document and a document without an OpenXML part are treated alike and
                    // report a count of zero.
                    if (StreamUtils.IsNotNull(Document) ? 
                (StreamUtils.IsNotNull(Document.OpenXMLDocument) ? false : true) : true)
                    {
                        ResultString = ComponentBase.ValueConverter.Default.FormatLong(0L);
                    }
                    else
                    {
                        ResultString = ComponentBase.ValueConverter.Default.FormatLong(Document.OpenXMLDocument.SignatureLineCount);
                    }

                    return ResultString;
                }

                // Any other property on a missing or non-OpenXML document yields a formatted empty
                // string, even when the name is unknown, because the name is only checked further
                // down.
                if (StreamUtils.IsNotNull(Document) ? 
                (StreamUtils.IsNotNull(Document.OpenXMLDocument) ? false : true) : true)
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatString("");
                    return ResultString;
                }

                string PropSubName;
                int NumberEnd;
                // "SignatureLineID[2]" splits into base name "SignatureLineID" and index 2; a name
                // without brackets reads entry 0.
                if (ValueUtilities.HasBracketIndex(PropName))
                {
                    PropSubName = ValueUtilities.ExtractBaseName(PropName);
                    NumberEnd = ValueUtilities.ExtractBracketInt(PropName);
                }
                else
                {
                    PropSubName = PropName;
                    NumberEnd = 0;
                }

                // With three signature lines, indices 0 to 2 pass and "[3]" or a negative index
                // reports code 1048580; with no lines even index 0 fails this check.
                if (NumberEnd < 0 ||
                NumberEnd >= Document.OpenXMLDocument.SignatureLineCount)
                {
                    ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
                }

                // Every branch below reads from this one entry, so the property name decides only
                // which field is formatted.
                SBOffice.TElOfficeOpenXMLSignatureLine SigLine = Document.OpenXMLDocument[NumberEnd];
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineAllowComments", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatBool(SigLine.AllowComments);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineAdditionalSignatureInfo", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatString(SigLine.AdditionalSignatureInfo);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineID", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatString(SigLine.ID);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineImageData", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatBytes(SigLine.ImageData);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineSignatureProviderId", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatString(SigLine.SignatureProviderId);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineSignatureProviderUrl", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatString(SigLine.SignatureProviderUrl);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineShowSignDate", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatBool(SigLine.ShowSignDate);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineSigningInstructions", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatString(SigLine.SigningInstructions);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineSuggestedSigner", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatString(SigLine.SuggestedSigner);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineSuggestedSigner2", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatString(SigLine.SuggestedSigner2);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineSuggestedSignerEmail", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatString(SigLine.SuggestedSignerEmail);
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineSigned", true))
                {
                    ResultString = ComponentBase.ValueConverter.Default.FormatBool(StreamUtils.IsNotNull(SigLine.SignatureHandler));
                }
                else
                if (SBStrUtils.__Global.StringEquals(PropSubName, "SignatureLineSignatureIndex", true))
                {
                    int Index = -1;
                    if (StreamUtils.IsNotNull(SigLine.SignatureHandler))
                    {
                        // The package is searched by reference identity, so only the very same
                        // handler object matches, and the first match ends the loop.
                        int LastIndex = Document.OpenXMLDocument.SignatureHandlerCount - 1;
                        for (int I = 0; I <= LastIndex; I++)
                            if ((object)((SBOffice.TElOfficeOpenXMLPackage)Document.OpenXMLDocument)[I] == (object)SigLine.SignatureHandler)
                            {
                                Index = I;
                                break;
                            }
                    }

                    ResultString = ComponentBase.ValueConverter.Default.FormatLong(Index);
                }
                else
                {
                    // The message carries the full name as passed, bracket suffix included.
                    ValueUtilities.ThrowError("Unknown config property name: " + PropName);
                }

            }
            catch (SecureBlackboxErrorBase)
            {

                throw;
            }
            catch (Exception e)
            {
                StreamUtils.ThrowWithCode(e, 1048580, "Invalid value");
            }

            return ResultString;
        }

        /// <summary>
        /// Numbers the container format from 1 to 4 in the order Binary, OpenXML, OpenXPS,
        /// OpenDocument; a null document and an unrecognised format both give 0, so 0 alone cannot
        /// tell them apart.
        /// </summary>
        public static int GetDocumentFormat(SBOffice.TElOfficeDocument Document)
        {
            int Result;
            if (!StreamUtils.IsNotNull(Document))
            {
                Result = 0;
                return Result;
            }

            if (Document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary)
            {
                Result = 1;
            }
            else
            if (Document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML)
            {
                Result = 2;
            }
            else
            if (Document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXPS)
            {
                Result = 3;
            }
            else
            if (Document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument)
            {
                Result = 4;
            }
            else
            {
                Result = 0;
            }

            return Result;
        }

        /// <summary>
        /// Returns a readable type name from whichever sub-document is present; a null document
        /// gives "Unknown".
        /// </summary>
        public static string GetDocumentType(SBOffice.TElOfficeDocument Document)
        {
            string Result;
            if (!StreamUtils.IsNotNull(Document))
            {
                Result = "Unknown";
                return Result;
            }

            // Sub-documents are tested in the order binary, OpenXML, OpenDocument, XPS, and the
            // first non-null one decides the result.
            if (StreamUtils.IsNotNull(Document.BinaryDocument))
            {
                Result = SBOffice.__Global.BinaryDocumentTypeToString(Document.BinaryDocument.DocumentType);
            }
            else
            if (StreamUtils.IsNotNull(Document.OpenXMLDocument))
            {
                Result = SBOffice.__Global.OpenXMLDocumentTypeToString(Document.OpenXMLDocument.DocumentType);
            }
            else
            if (StreamUtils.IsNotNull(Document.OpenDocument))
            {
                Result = SBOffice.__Global.OpenDocumentTypeToString(Document.OpenDocument.DocumentType);
            }
            else
            if (StreamUtils.IsNotNull(Document.OpenXPSDocument))
            {
                // XPS documents have no per-type conversion here and always report the fixed text
                // "XPS".
                Result = "XPS";
            }
            else
            {
                // Reached when the document exists but none of the four sub-documents is set.
                Result = "Unknown";
            }

            return Result;
        }
    }
}
