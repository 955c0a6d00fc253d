/*
 * Same four names and values as nsoftware.RalnoLor.EncryptionAlgorithms.
 */
namespace nsoftware.async.RalnoLor {
    public enum EncryptionAlgorithms
    {
        eaDefault = 0,
		eaAESWeak = 1,
		eaAESStrong = 2,
		eaAESMaximum = 3,
    }
}
