using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security;
namespace TlsHandshake
{
/// <summary>
/// Symmetric AES algorithm class
/// </summary>
[System.Security.SecuritySafeCritical]
internal class CngAesCbc:BlockCipherBase
{
/// <summary>
/// Creates an AES algorithm object
/// </summary>
public CngAesCbc()
{
LegalKeySizesValue=new KeySizes[] { new KeySizes(128, 256, 64) };
LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
BlockSizeValue=128;
FeedbackSizeValue=128;
// Defaults are a 256-bit key, CBC mode and no padding.
KeySizeValue=256;
ModeValue=CipherMode.CBC;
PaddingValue=PaddingMode.None;
}//CNGAesManaged

/// <summary>
/// Creates a symmetric AES decryptor object with the specified Key property
/// </summary>
/// <param name="key">Secret key used for the symmetric algorithm.</param>
/// <param name="iv">Initialization vector used for the symmetric algorithm.</param>
/// <returns></returns>
public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
{
// Mode, padding and feedback size are taken at creation. Later property changes do not affect a
// transform already created.
return new CngSymmetricTransform(key,iv,false,ModeValue,PaddingValue,FeedbackSize);
}// CreateDecryptor

/// <summary>
/// Creates a symmetric AES encryptor object with the specified Key property
/// </summary>
/// <param name="key">Secret key used for the symmetric algorithm.</param>
/// <param name="iv">Initialization vector used for the symmetric algorithm.</param>
/// <returns></returns>
public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
{
return new CngSymmetricTransform(key,iv,true,ModeValue,PaddingValue,FeedbackSize);
}// CreateEncryptor

/// <summary>
/// Generates a random initialization vector (IV)
/// </summary>
public override void GenerateIV()
{
// The IV is one block, i.e. 16 bytes.
SetIvValue(SecureRandomSource.GenerateRandomBytes(BlockSizeValue / 8));
}//GenerateIV

/// <summary>
/// Generates a random symmetric key of the correct length for the current algorithm
/// </summary>
public override void GenerateKey()
{
SetKey(SecureRandomSource.GenerateRandomBytes(KeySizeValue / 8));
}//GenerateKey
}// CNGAesManaged
}// class
