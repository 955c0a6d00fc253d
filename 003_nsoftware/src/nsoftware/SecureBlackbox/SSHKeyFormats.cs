// Absent from the first commit: the public SSH key formats, written from their callers (SSHKey.KeyFormat
// casts Core.KeyAlgorithmMapper.GetFlatKeyFormat's codes to it; the codes are those of that mapper).
namespace nsoftware.SecureBlackbox
{
	public enum SSHKeyFormats
	{
		ckfOpenSSH = 0,
		ckfOpenSSH2 = 1,
		ckfIETF = 2,
		ckfPuTTY = 3,
		ckfX509 = 4,
		ckfBinary = 5,
		ckfSSH1 = 6,
		ckfPGP = 7,
		ckfPKCS8 = 8,
		ckfPuTTY3 = 9,
		ckfOpenSSHCert = 10
	}
}
