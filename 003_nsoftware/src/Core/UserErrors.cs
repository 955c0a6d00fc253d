/*
 * Registers a one-entry table of user error messages, passing the same number, 25165825, for both
 * numeric arguments.
 */
namespace Core
{
    internal class UserErrors
    {
        public static void RegisterUserErrors()
        {
            SBErrors.__Global.RegisterErrors(ErrorMessages, 25165825, 25165825);
        }
        public static readonly string[] ErrorMessages = new string[]
        {
            "User not found"
        };
    }
}
