using SBBaseClasses;
namespace sbx220w {internal sealed class EDuplicateAttributeException : SBBaseClasses.ESecureBlackboxError
{public EDuplicateAttributeException(int errorCode, string message) : base(errorCode, message) {
}public EDuplicateAttributeException(int errorCode, string message, string details) : base(errorCode, message, details) {
}
}}
