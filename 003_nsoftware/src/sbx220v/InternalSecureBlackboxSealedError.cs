/*
 * Sealed internal ESecureBlackboxError subclass whose only constructor forwards code and message
 * to the base.
 */
using SBBaseClasses;

namespace sbx220v
{
    internal sealed class InternalSecureBlackboxSealedError : ESecureBlackboxError
    {
        public InternalSecureBlackboxSealedError(int code, string message) : base(code, message) {}
    }
}
