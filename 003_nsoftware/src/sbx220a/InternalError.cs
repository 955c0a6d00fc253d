/*
 * Three exception types derive from ESecureBlackboxError; each constructor only forwards its
 * arguments to the base, adding no state or behavior.
 */
namespace sbx220a
{
    class InternalError : SBBaseClasses.ESecureBlackboxError
    {
        public InternalError(int code, string message) : base(code, message) { }
        public InternalError(int code, int subCode, string message, int extra) : base(code, subCode, message, extra) { }
    }

    /// <summary>
    /// Derives from InternalError, so a catch for InternalError also catches this type.
    /// </summary>
    sealed class SpecificInternalError : InternalError
    {
        public SpecificInternalError(int code, string message) : base(code, message) { }
    }

    sealed class DetailedError : SBBaseClasses.ESecureBlackboxError
    {
        public DetailedError(int code, string message) : base(code, message) { }
        public DetailedError(int code, string message, string details) : base(code, message, details) { }
    }
}
