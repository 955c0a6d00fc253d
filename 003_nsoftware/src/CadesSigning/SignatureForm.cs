/*
 * Names four signing modes with values zero through three.
 */
namespace CadesSigning
{
    public enum SignatureForm
    {
        csaSignEnveloping = 0,
        csaSignDetached = 1,
        csaCountersign = 2,
        csaAddSerialSignature = 3,
    }
}
