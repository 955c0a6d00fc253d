using System;
using System.Security.Cryptography;
using CertificateTools;
using Xunit;

// AES-XTS as the symmetric provider wires it: a CNG transform in XTS mode (7) on the library's own XTS.
public class XtsTests {
	[Fact]
	public void XtsTransformMatchesIeee1619Vector1AndRoundTrips() {
		byte[] key = new byte[32], plain = new byte[32];
		var enc = new CngCryptoTransform(key, null, true, (CipherMode)7, PaddingMode.None, 0);
		enc.SetWinImplementation(false);
		byte[] cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
		Assert.Equal("917CF69EBD68B2EC9B9FE9A3EADDA692CD43D2F59598ED858C02C2652FBF922E", BitConverter.ToString(cipher).Replace("-", ""));
		var dec = new CngCryptoTransform(key, null, false, (CipherMode)7, PaddingMode.None, 0);
		dec.SetWinImplementation(false);
		Assert.Equal(plain, dec.TransformFinalBlock(cipher, 0, cipher.Length));
	}

	[Fact]
	public void IdeaEncryptorMatchesPublishedVector() {
		byte[] key = { 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 0, 6, 0, 7, 0, 8 }, plain = { 0, 0, 0, 1, 0, 2, 0, 3 };
		var enc = new IdeaCipher().CreateEncryptor(key, new byte[8]);
		Assert.Equal("11FBED2B01986DE5", BitConverter.ToString(enc.TransformFinalBlock(plain, 0, 8)).Replace("-", ""));
	}
}
