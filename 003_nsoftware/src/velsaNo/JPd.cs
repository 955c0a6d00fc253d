/*
 * Converts SBOffice validation statuses, document formats and document types into integers and
 * strings, and reads OpenXML signature line properties by name as text. Every member is static and
 * works only on its arguments, so calls share no state and need no order. The status helpers share
 * one scheme: the unknown or not-modified value gives 0, the listed problem values such as
 * invalid, weak, expired, modified or missing give 2, self-signed gives 3 where that value exists,
 * and any other value gives 4. The property reader returns every result, including its fallbacks,
 * converted through sd.R().xA.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using velsaNo;
using aN;
using velsaNo.SBX509Ext;
using velsaNo.SBSocket;
using velsaNo.SBAsn1;
using velsaNo.SBAttrCert;
using velsaNo.SBCustomCrypto;
using velsaNo.SBOCSP;
using velsaNo.SBOfficeSecurity;
using velsaNo.SBCRLCommon;
using velsaNo.SBTSP;
using velsaNo.SBSignedBlobCommon;
using velsaNo.SBZip;
using velsaNo.SBOffice;
using velsaNo.SBLDAPUtils;
using velsaNo.SBTNEFStream;
using velsaNo.SBTNEF;
using velsaNo.SBSharedResource;
using velsaNo.SBSymmetricCrypto;
using velsaNo.SBX509;
using velsaNo.SBHTTP;
using velsaNo.SBMSTSP;
using velsaNo.SBOfficeCrypto;
using velsaNo.SBPDFDSSUtils;
using velsaNo.SBPort;
using velsaNo.SBTLS;
using velsaNo.SBDNSClient;
using velsaNo.SBHTTPCli;
using velsaNo.SBLDAPClient;
using velsaNo.SBPDFDSSCommon;
using velsaNo.SBPDFWSign;
using velsaNo.SBSASLCommon;
using velsaNo.SBXAdES;
using velsaNo.SBXKBAdES;
using velsaNo.SBXMLEncUtils;
using velsaNo.SBXMLSignUtils;
using velsaNo.SBCustomCertStorage;
using velsaNo.SBXMLEvents;
using velsaNo.SBXMLKeyInfoUtils;
using velsaNo.SBRandom;
using velsaNo.SBAdES;
using velsaNo.SBCMS;
using velsaNo.SBHTTPProxyClient;
using velsaNo.SBPGP;
using velsaNo.SBPadESCommon;
using velsaNo.SBPublicKeyCrypto;
using velsaNo.SBASN1Tree;
using velsaNo.SBBlackbox;
using velsaNo.SBDefaultCryptoProvider;
using velsaNo.SBCertValidation;
using velsaNo.SBWebSocket;
using velsaNo.SBEncryption;
using velsaNo.SBUtils;
using velsaNo.SBPDFDSSReader;
using velsaNo.SBPDFSecurity;
using velsaNo.SBPDFWriter;
using velsaNo.SBPDFSignatureAwareApp;
using velsaNo.SBUtilityStreams;
using velsaNo.SBWebSocketUtils;
using System.Windows.Forms;
using System.Security.AccessControl;
using velsaNo.SBMime;
using System.Security.Permissions;

#pragma warning disable 219, 649, 1574

namespace velsaNo
{
    internal sealed class JPd
    {
        /// <summary>
        /// Unknown gives 0; invalid, weak, expired, revoked and untrusted issuer all give 2;
        /// self-signed gives 3; any value not named in the switch gives 4.
        /// </summary>
        public static int L(TSBOfficeOpenXMLSignatureValidationStatus status)
        {
            switch (status)
            {
                case TSBOfficeOpenXMLSignatureValidationStatus.ossUnknown:
                    return 0;
                case TSBOfficeOpenXMLSignatureValidationStatus.ossInvalid:
                case TSBOfficeOpenXMLSignatureValidationStatus.ossWeak:
                case TSBOfficeOpenXMLSignatureValidationStatus.ossExpired:
                case TSBOfficeOpenXMLSignatureValidationStatus.ossRevoked:
                case TSBOfficeOpenXMLSignatureValidationStatus.ossIssuerNotTrusted:
                    return 2;
                case TSBOfficeOpenXMLSignatureValidationStatus.ossSelfSigned:
                    return 3;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Same grouping as L, applied to the binary signature statuses.
        /// </summary>
        public static int P(TSBOfficeBinarySignatureValidationStatus status)
        {
            switch(status)
            {
                case TSBOfficeBinarySignatureValidationStatus.obssUnknown:
                    return 0;
                case TSBOfficeBinarySignatureValidationStatus.obssInvalid:
                case TSBOfficeBinarySignatureValidationStatus.obssWeak:
                case TSBOfficeBinarySignatureValidationStatus.obssExpired:
                case TSBOfficeBinarySignatureValidationStatus.obssRevoked:
                case TSBOfficeBinarySignatureValidationStatus.obssIssuerNotTrusted:
                    return 2;
                case TSBOfficeBinarySignatureValidationStatus.obssSelfSigned:
                    return 3;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Narrower than L: only invalid, weak and expired give 2, because no revoked or untrusted
        /// issuer values are tested for OpenOffice signatures. Self-signed still gives 3 and
        /// anything else gives 4.
        /// </summary>
        public static int f(TSBOpenOfficeSignatureValidationStatus status)
        {
            switch(status)
            {
                case TSBOpenOfficeSignatureValidationStatus.oosUnknown:
                    return 0;
                case TSBOpenOfficeSignatureValidationStatus.oosInvalid:
                case TSBOpenOfficeSignatureValidationStatus.oosWeak:
                case TSBOpenOfficeSignatureValidationStatus.oosExpired:
                    return 2;
                case TSBOpenOfficeSignatureValidationStatus.oosSelfSigned:
                    return 3;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Part statuses have no self-signed case, so the results are only 0, 2 or 4. A prohibited
        /// signature part counts as 2, along with modified, missing and extra parts.
        /// </summary>
        public static int n(TSBOfficeOpenXMLPartValidationStatus status)
        {
            switch(status)
            {
                case TSBOfficeOpenXMLPartValidationStatus.orpvNotModified:
                    return 0;
                case TSBOfficeOpenXMLPartValidationStatus.orpvModified:
                case TSBOfficeOpenXMLPartValidationStatus.orpvMissing:
                case TSBOfficeOpenXMLPartValidationStatus.orpvExtra:
                case TSBOfficeOpenXMLPartValidationStatus.orpvProhibitedSignaturePart:
                    return 2;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Unprotected is listed on its own but gives 4, the same as the default, so it is kept
        /// apart from the modified, missing and extra entries that give 2.
        /// </summary>
        public static int D(TSBOfficeBinaryEntryValidationStatus status)
        {
            switch (status)
            {
                case TSBOfficeBinaryEntryValidationStatus.obevNotModified:
                    return 0;
                case TSBOfficeBinaryEntryValidationStatus.obevModified:
                case TSBOfficeBinaryEntryValidationStatus.obevMissing:
                case TSBOfficeBinaryEntryValidationStatus.obevExtra:
                    return 2;
                case TSBOfficeBinaryEntryValidationStatus.obevUnprotected:
                    return 4;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// OpenOffice entries: not modified gives 0; modified, missing or extra gives 2; everything
        /// else gives 4.
        /// </summary>
        public static int Y(TSBOpenOfficeEntryValidationStatus status)
        {
            switch (status)
            {
                case TSBOpenOfficeEntryValidationStatus.ooevNotModified:
                    return 0;
                case TSBOpenOfficeEntryValidationStatus.ooevModified:
                case TSBOpenOfficeEntryValidationStatus.ooevMissing:
                case TSBOpenOfficeEntryValidationStatus.ooevExtra:
                    return 2;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Reads one signature line setting from the document's OpenXML part and returns it as text
        /// produced by sd.R().xA.
        /// </summary>
        public static string I(TElOfficeDocument document, String propName)
        {
            String result = default;
            try
            {
                // SignatureLineCount is answered before any index parsing and needs no index. A
                // document or OpenXML part that zq.ka rejects gives a count of 0 instead of an
                // error.
                if (SBStrUtils.__Global.StringEquals(propName, "SignatureLineCount", true))
                {
                    if (!zq.ka(document) || !zq.ka(document.OpenXMLDocument))
                        result = sd.R().xA(0);
                    else
                        result = sd.R().xA(document.OpenXMLDocument.SignatureLineCount);

                    return result;
                }

                // For every other name, a missing OpenXML part returns converted empty text
                // without checking the name or its index.
                if (!zq.ka(document) || !zq.ka(document.OpenXMLDocument))
                {
                    result = sd.R().xA("");
                    return result;
                }

                String name;
                int index;
                // When aT.s accepts propName, aT.X and aT.h split it into the base name and the
                // index. Otherwise the whole string is the name and index 0 is used, so a plain
                // SignatureLineID reads the first line.
                if (aT.s(propName))
                {
                    name = aT.X(propName);
                    index = aT.h(propName);
                } 
                else
                {
                    name = propName;
                    index = 0;
                }

                // The index must be below SignatureLineCount. With two lines, index 1 is the last
                // valid one and index 2 reports error 1048580.
                if ((index < 0) || (index >= document.OpenXMLDocument.SignatureLineCount))
                    aT.Ed(1048580, "Property index out of bound");
                TElOfficeOpenXMLSignatureLine line = document.OpenXMLDocument[index];
                // The remaining names are compared with the base name, without its index, and each
                // returns one property of the selected line.
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineAllowComments", true))
                    result = sd.R().xA(line.AllowComments);
                else                
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineAdditionalSignatureInfo", true))
                    result = sd.R().xA(line.AdditionalSignatureInfo);
                else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineID", true))
                    result = sd.R().xA(line.ID);
                else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineImageData", true))
                    result = sd.R().xA(line.ImageData);
                else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureProviderId", true))
                    result = sd.R().xA(line.SignatureProviderId);
                else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureProviderUrl", true))
                    result = sd.R().xA(line.SignatureProviderUrl);
                else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineShowSignDate", true))
                    result = sd.R().xA(line.ShowSignDate);
                else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSigningInstructions", true))
                    result = sd.R().xA(line.SigningInstructions);
                else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSigner", true))
                    result = sd.R().xA(line.SuggestedSigner);
                else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSigner2", true))
                    result = sd.R().xA(line.SuggestedSigner2);
                else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSuggestedSignerEmail", true))
                    result = sd.R().xA(line.SuggestedSignerEmail);
                else
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSigned", true))
                    result = sd.R().xA(zq.ka(line.SignatureHandler));
                else                
                if (SBStrUtils.__Global.StringEquals(name, "SignatureLineSignatureIndex", true))
                {
                    // Starts at -1 and stays there when the line has no signature handler or that
                    // handler is not among the document's handlers.
                    int signatureIndex = -1;
                    if(zq.ka(line.SignatureHandler))
                    {
                        // Searches the document's handlers from index 0 and keeps the first one
                        // that is the same object as the line's handler. For example, a match at
                        // position 1 returns 1.
                        for (int last = document.OpenXMLDocument.SignatureHandlerCount - 1, i = 0; i <= last; i++)
                            if(((SBOffice.TElOfficeOpenXMLPackage)document.OpenXMLDocument)[i] == line.SignatureHandler)
                            {
                                signatureIndex = i;
                                break;
                            }
                    }
                    result = sd.R().xA(signatureIndex);
                }
                else
                    aT.R("Unknown config property name: " + propName);
            }
            catch (aY)
            {
                // Errors of type aY pass through unchanged, ahead of the general catch below.
                throw;
            }
            catch(Exception ex)
            {
                // Any other exception goes to zq.f with code 1048580 and the text Invalid value.
                zq.f(ex, 1048580, "Invalid value");
            }
            return result;
        }
        /// <summary>
        /// Maps the format to 1 for binary, 2 for OpenXML, 3 for OpenXPS and 4 for OpenDocument. A
        /// rejected document or any other format gives 0.
        /// </summary>
        public static int c(TElOfficeDocument document)
        {
            int result;
            if(!zq.ka(document))
            {
                result = 0;
                return result;
            }
            if (document.DocumentFormat == TSBOfficeDocumentFormat.dfBinary)
                result = 1;
            else
                if (document.DocumentFormat == TSBOfficeDocumentFormat.dfOpenXML)
                result = 2;
            else
                    if (document.DocumentFormat == TSBOfficeDocumentFormat.dfOpenXPS)
                result = 3;
            else
                        if (document.DocumentFormat == TSBOfficeDocumentFormat.dfOpenDocument)
                result = 4;
            else
                result = 0;
            return result;
        }
        /// <summary>
        /// Decides by which sub-document is present rather than by DocumentFormat, testing binary,
        /// OpenXML, OpenDocument and XPS in that order. The first one present names the type, with
        /// XPS always giving the fixed text XPS; when none is present the result is Unknown.
        /// </summary>
        public static string b(TElOfficeDocument document)
        {
            String result;
            if(!zq.ka(document))
            {
                result = "Unknown";
                return result;
            }
            if(zq.ka(document.BinaryDocument))
                result = SBOffice.__Global.BinaryDocumentTypeToString(document.BinaryDocument.DocumentType);
            else
                if(zq.ka(document.OpenXMLDocument))
                result = SBOffice.__Global.OpenXMLDocumentTypeToString(document.OpenXMLDocument.DocumentType);
            else
                    if(zq.ka(document.OpenDocument))
                result = SBOffice.__Global.OpenDocumentTypeToString(document.OpenDocument.DocumentType);
            else
                        if(zq.ka(document.OpenXPSDocument))
                result = "XPS";
            else
                result = "Unknown";
            return result;
        }

        /// <summary>
        /// The empty instance constructor is the only non-static member, and none of the helpers
        /// needs an instance.
        /// </summary>
        public JPd()
        {
        }
    }

}
