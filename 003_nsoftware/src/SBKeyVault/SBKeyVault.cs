/*
 * Declares four int-backed enums for encryption algorithm, environment, key type and signature
 * algorithm. Each numbers its members from zero in declared order.
 */
namespace SBKeyVault
{
    public enum TSBKeyVaultEncryptionAlgorithm : int
    {
        vaultRSA1_5,
        vaultRSA_OAEP,
        vaultRSA_OAEP_256,
    }

    
    public enum TSBKeyVaultEnvironment : int
    {
        vaultCloud,
        vaultChinaCloud,
        vaultUSGoverment,
        vaultGermanCloud,
    }

    
    public enum TSBKeyVaultKeyType : int
    {
        vaultKeyUnknown,
        vaultKeyRSA,
        vaultKeyEC,
    }

    
    /// <summary>
    /// This enum has ten members, from vaultRS256 = 0 to vaultES512 = 9. Reordering them shifts the
    /// int value of every later member.
    /// </summary>
    public enum TSBKeyVaultSignatureAlgorithm : int
    {
        vaultRS256,
        vaultRS384,
        vaultRS512,
        vaultPS256,
        vaultPS384,
        vaultPS512,
        vaultES256,
        vaultES256K,
        vaultES384,
        vaultES512,
    }

}
