/*
 * Identifier constants for the vault group and the password vault.
 */
namespace Core
{
    public class VaultIds
    {
        public const int SB_SA_ID_VAULT_BASE = 5632;
        public const int SB_SA_ID_PASSWORD_VAULT = 5633;
    }
}
