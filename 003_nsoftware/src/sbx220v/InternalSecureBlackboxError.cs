/*
 * Internal, inheritable ESecureBlackboxError subclass that adds no members of its own.
 */
using SBBaseClasses;

namespace sbx220v
{
    internal class InternalSecureBlackboxError : ESecureBlackboxError
    {
        public InternalSecureBlackboxError(int code, string message) : base(code, message) {}

        /// <summary>
        /// Passes all four arguments unchanged to the base constructor.
        /// </summary>
        public InternalSecureBlackboxError(int code, int extendedCode, string message, int flags) : base(code, extendedCode, message, flags) {}
    }
}
