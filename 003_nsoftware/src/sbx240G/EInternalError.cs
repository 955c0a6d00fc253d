/*
 * An internal exception whose constructors forward each argument unchanged to the
 * ESecureBlackboxError base.
 */
namespace sbx240G {
	internal class  EInternalError : SBBaseClasses.ESecureBlackboxError {
		public EInternalError (int code, string message) : base(code, message)
		{
		}
		/// <summary>
		/// Adds a sub-code and a detail value to the main code and message.
		/// </summary>
		public EInternalError (int code, int subCode, string message, int detail)
		: base(code, subCode, message, detail)
		{
		}
	}
}
