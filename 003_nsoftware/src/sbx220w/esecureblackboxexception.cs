/*
 * Two internal exception types derived from the base error class, whose constructors pass their
 * arguments to the base unchanged.
 */
namespace sbx220w
{
    internal class ESecureBlackboxInternalError : SBBaseClasses.ESecureBlackboxError
    {
        public ESecureBlackboxInternalError(int code, string desc) : base(code, desc) { }
        public ESecureBlackboxInternalError(int code, int errClass, string cmdText, int rowsAffected) : 
            base(code, errClass, cmdText, rowsAffected) { }  
    }

    /// <summary>
    /// Sealed, and it offers only the code-and-description constructor.
    /// </summary>
    internal sealed class ESecureBlackboxSpecificError : ESecureBlackboxInternalError
    {
        public ESecureBlackboxSpecificError(int code, string desc) : base(code, desc) { }
    }
}
