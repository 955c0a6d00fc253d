/*
 * Two-bit mode: cvoValidateSignatureAndChain is 3, which equals cvoValidateSignature |
 * cvoValidateChain (1 | 2).
 */
namespace CadesSigning
{
public enum SignatureValidationMode
{
    cvoDontValidate = 0,

    cvoValidateSignature = 1,

    cvoValidateChain = 2,

    cvoValidateSignatureAndChain = 3
}
}
