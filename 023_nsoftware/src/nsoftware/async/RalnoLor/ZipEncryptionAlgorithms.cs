/*
 * Same four names and values as nsoftware.RalnoLor.ZipEncryptionAlgorithms.
 */
namespace nsoftware.async.RalnoLor {
    public enum ZipEncryptionAlgorithms
    {
        eaDefault = 0,
		eaAESWeak = 1,
		eaAESStrong = 2,
		eaAESMaximum = 3,
    }
}
