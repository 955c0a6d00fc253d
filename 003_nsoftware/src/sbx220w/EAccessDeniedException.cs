using SBBaseClasses;
namespace sbx220w {internal sealed class EAccessDeniedException : SBBaseClasses.ESecureBlackboxError
{public EAccessDeniedException(int errorCode, string message) : base(errorCode, message) {
}
}}
