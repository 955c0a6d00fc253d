/*
 * Integer constants that mark a vault value as plain (0) or encrypted (1).
 */
namespace Core
{
    public class VaultValueKind
    {
        public const int Plain = 0;
        public const int Encrypted = 1;
    }
}
