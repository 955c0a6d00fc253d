/*
 * A sealed subtype of BlackboxError that is built only from a code and a message.
 */
namespace FtpClientComponent {
	internal sealed class BlackboxFailure : BlackboxError {

		public BlackboxFailure(int code, string message) : base(code, message) {
		}

	}
}
