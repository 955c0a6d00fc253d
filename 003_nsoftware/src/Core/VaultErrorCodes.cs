/*
 * Error code constants raised by vault operations. The unsupported-format code is the one
 * VaultEntry.LoadFromTag throws.
 */
namespace Core
{
    public class VaultErrorCodes
    {
        public const int SB_ERROR_VAULT_FILE_NOT_EXISTS = 51380225;
        public const int SB_ERROR_VAULT_UNSUPPORTED_FORMAT = 51380226;
        public const int SB_ERROR_VAULT_ENTRY_NOT_FOUND = 51380227;
        public const int SB_ERROR_VAULT_ENTRY_EXISTS = 51380228;
    }
}
