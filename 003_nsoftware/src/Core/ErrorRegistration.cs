/*
 * Registers three error message strings with SBErrors.__Global, passing the numbers 42991617 and
 * 42991619 alongside them.
 */
namespace Core {
    internal class ErrorRegistration {
        public static void RegisterErrorMessages() {
            // Wiring-in the error messages.
            SBErrors.__Global.RegisterErrors(ErrorMessages, 42991617, 42991619);
        }

        /// <summary>
        /// The static initializer fills this array before RegisterErrorMessages can first run, so
        /// it is never null when passed.
        /// </summary>
        public static readonly string[] ErrorMessages = {
            "Cannot change algorithm for existing key",
            "The file was not found",
            "Failed to decrypt data"
        };
    }
}
