/*
 * Sealed error type built from just a code and message, which are handed to ComponentError.
 */
namespace sbx200m {
	internal sealed class ComponentException: ComponentError {
		public ComponentException(int code, string message) : base(code, message) {
		}
	}
}
