/*
 * Declares two int-backed KMIP enums whose members number from zero, so kitEncryption and
 * tatDefault are both 0.
 */
namespace SBKMIPConstants
{
    public enum TSBKMIPKeyInformationType : int
    {
        kitEncryption,
        kitMACSignature,
    }

    
    public enum TSBKMIPTemplateAttributeType : int
    {
        tatDefault,
        tatCommon,
        tatPrivate,
        tatPublic,
    }

}
