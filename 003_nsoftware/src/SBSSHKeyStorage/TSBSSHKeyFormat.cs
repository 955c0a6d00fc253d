// Absent from the first commit: the SSH key storage's key-format enumeration, written from its callers
// (TElSSHKey and Core.KeyAlgorithmMapper, whose switch lists the members in this order).
namespace SBSSHKeyStorage
{
	public enum TSBSSHKeyFormat
	{
		kfOpenSSH,
		kfSSH1,
		kfOpenSSH2,
		kfIETF,
		kfPGP,
		kfPKCS8,
		kfPuTTY,
		kfPuTTY3,
		kfX509,
		kfBinary,
		kfOpenSSHCert
	}
}
