/*
 * Encryption choices, numbered explicitly from 0 (eaDefault) to 3.
 */
namespace nsoftware.RalnoLor {
    public enum EncryptionAlgorithms
    {
        eaDefault = 0,
		eaAESWeak = 1,
		eaAESStrong = 2,
		eaAESMaximum = 3,
    }
}
