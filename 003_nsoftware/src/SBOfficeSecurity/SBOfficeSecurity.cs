/*
 * Defines result enums for validating signatures on binary, OpenXML and OpenDocument files, at the
 * whole-signature level and per entry or per part. It also defines where an embedded certificate
 * is placed and hooks that receive the TElXMLSigner during XML signing.
 */
using System.Security;
using SBCAdES;
using SBCRL;
using SBConstants;
using SBCustomCertStorage;
using SBDSA;
using SBOCSPClient;
using SBOCSPCommon;
using SBOfficeCommon;
using SBOfficeSecurity;
using SBPublicKeyCrypto;
using SBRSA;
using SBSHA;
using SBUtils;
using SBWinCertStorage;
using SBX509;
using SBXMLDefs;
using SBXMLEnc;
using SBXMLSec;
using SBXMLUtils;

namespace SBOfficeSecurity
{
    /// <summary>
    /// EntryNotSigned = 5 exists here but not in the OpenDocument entry enum, which stops at
    /// EntryIsMissing = 4.
    /// </summary>
    public enum TSBOfficeBinaryEntryValidationStatus : int
    {
        Unknown,
        Valid,
        InvalidSignature,
        InvalidDigest,
        EntryIsMissing,
        EntryNotSigned,
    }

    
    /// <summary>
    /// Both signature enums use the ints 0 to 7. Only member 2 differs in name: ValidButNotEntries
    /// here, ValidButNotParts in the OpenXML enum.
    /// </summary>
    public enum TSBOfficeBinarySignatureValidationStatus : int
    {
        Unknown,
        Valid,
        ValidButNotEntries,
        InvalidSignature,
        NoCertificate,
        InvalidPackageObjectReferenceDigest,
        InvalidApplicationObjectReferenceDigest,
        InvalidReferenceDigest,
    }

    
    /// <summary>
    /// InSignature = 0 is the default, and None = 3 is the last member, not the first.
    /// </summary>
    public enum TSBOfficeOpenXMLEmbedCertificate : int
    {
        InSignature,
        InCertificatePart,
        InSignedCertificatePart,
        None,
    }

    
    /// <summary>
    /// InvalidContentType = 4 has no binary counterpart, so PartIsMissing is 5 here while
    /// EntryIsMissing is 4.
    /// </summary>
    public enum TSBOfficeOpenXMLPartValidationStatus : int
    {
        Unknown,
        Valid,
        InvalidSignature,
        InvalidDigest,
        InvalidContentType,
        PartIsMissing,
    }

    
    public enum TSBOfficeOpenXMLSignatureValidationStatus : int
    {
        Unknown,
        Valid,
        ValidButNotParts,
        InvalidSignature,
        NoCertificate,
        InvalidPackageObjectReferenceDigest,
        InvalidApplicationObjectReferenceDigest,
        InvalidReferenceDigest,
    }

    public delegate void TSBOfficeXMLAfterSignEvent(object Sender, SBXMLSig.TElXMLSigner Signer);
    public delegate void TSBOfficeXMLBeforeSignEvent(object Sender, SBXMLSig.TElXMLSigner Signer);
    public delegate void TSBOfficeXMLPrepareSignatureEvent(object Sender, SBXMLSig.TElXMLSigner Signer);

    public enum TSBOpenOfficeEntryValidationStatus : int
    {
        Unknown,
        Valid,
        InvalidSignature,
        InvalidDigest,
        EntryIsMissing,
    }

}
