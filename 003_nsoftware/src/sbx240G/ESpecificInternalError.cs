/*
 * A sealed EInternalError subclass that takes only a code and a message.
 */
namespace sbx240G {
	internal sealed class  ESpecificInternalError : EInternalError {
		public ESpecificInternalError(int code, string message) : base(code, message) { }
	}
}
