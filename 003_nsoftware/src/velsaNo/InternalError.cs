using SBBaseClasses;

namespace velsaNo
{
    /// <summary>
    /// Derives from ESecureBlackboxError, so handlers catching that library error type also catch
    /// this one.
    /// </summary>
    class InternalError : ESecureBlackboxError
    {
        public InternalError(int code, string message) : base(code, message)
        {
        }

        /// <summary>
        /// Forwards category and extra unchanged to the base constructor.
        /// </summary>
        public InternalError(int code, int category, string message, int extra) : base(code, category, message, extra)
        {
        }
    }

    sealed class SpecificInternalError : InternalError
    {
        public SpecificInternalError(int code, string message) : base(code, message)
        {
        }
    }
}
