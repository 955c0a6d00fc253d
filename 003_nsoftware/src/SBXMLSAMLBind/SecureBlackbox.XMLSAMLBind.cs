using System;
namespace SBXMLSAMLBind
{
    /// <summary>
    /// Members are in the order of gzip header fields, so each value marks how far header skipping
    /// has got.
    /// </summary>
    public enum TSAMLGZHeaderSkipped
    {
        gzNone = 0,
        gzMagic = 1,
        gzMethod = 2,
        gzFlags = 3,
        gzTimeXFlagsOSCode = 4,
        gzExtra = 5,
        gzFileName = 6,
        gzFileComment = 7,
        gzCRC = 8,
        gzAll = 9,
    }
    public delegate void TSBSAMLBeforeSOAPEnvelope(object Sender, SBXMLSOAP.TElXMLSOAPMessage Msg);
    /// <summary>
    /// The handler may rewrite the received XML before it is parsed.
    /// </summary>
#if SB_SAML_DUPLICATE_DELEGATES
    public delegate void TSBSAMLBindingXMLReceivedEvent(object Sender, bool Request, ref String XML);
#endif
    public enum TSBSAMLDataType
    {
        sdtNone = 0,
        sdtRequest = 1,
        sdtResponse = 2,
        sdtArtifact = 3,
    }
    public enum TSBSAMLPOSTBindingMode
    {
        spmClient = 0,
        spmServer = 1,
    }
    public delegate void TSBSAMLPOSTBindingParseForm(object Sender, String Html, String BodyName, ref String URL, ref String Body, ref String RelayState);
    /// <summary>
    /// The returned value replaces LastValidationResult as the verification outcome.
    /// </summary>
    public delegate SBPublicKeyCrypto.TSBPublicKeyVerificationResult TSBSAMLRedirectBinderAfterSignatureValidate(object Sender, String Issuer, String URL, String SignatureAlg, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, SBPublicKeyCrypto.TSBPublicKeyVerificationResult LastValidationResult);
    /// <summary>
    /// Returning false skips the built-in signature check.
    /// </summary>
    public delegate bool TSBSAMLRedirectBinderBeforeSignatureValidate(object Sender, String Issuer, String URL, String SignatureAlg, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto);
    public delegate byte[] TSBSAMLRedirectBinderSign(object Sender, String URL, String SignatureAlg);
    public delegate bool TSBSAMLRedirectBinderSignatureFound(object Sender, String Issuer, String URL, String SignatureAlg, byte[] Signature, bool KeyFound);
    public delegate bool TSBSAMLRedirectBinderVerify(object Sender, String Issuer, String URL, String SignatureAlg, byte[] Signature);
}
