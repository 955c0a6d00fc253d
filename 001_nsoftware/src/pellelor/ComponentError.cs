/*
 * Supplies a sealed error type that hands its code and message unchanged to the aliased base
 * exception.
 */
using Hoe = CertificateTools.NativeException;
using pellelor;

namespace pellelor
{
    internal sealed class ComponentError : Hoe
    {
        public ComponentError(int code, string message) : base(code, message)
        {
        }
    }
}
