/*
 * Holds the local database file name, secure_auth_suite.db.
 */
namespace Secure.Auth.Suite.Common.Utils
{
    internal static class Constants
    {
        internal const string DB_NAME = "secure_auth_suite.db";
    }
}
