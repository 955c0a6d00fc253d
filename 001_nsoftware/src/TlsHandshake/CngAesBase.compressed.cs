using System.Text;
using System.Security.Cryptography;
using System.Security;
namespace TlsHandshake
{
/// <summary>
/// Performs encryption and decryption using the CNG AES implementation
/// </summary>
[System.Security.SecuritySafeCritical]
internal class CngAesGcm:CngAesBase
{
/// <summary>
/// Creates an AES object
/// </summary>
public CngAesGcm()
{
// CNG takes the chaining mode as a UTF-16 string. It is set on the provider before any key is
// imported.
byte[] chainMode=Encoding.Unicode.GetBytes(NCryptConstants.ChainModeGcm); // BCRYPT_CHAIN_MODE_GCM
NCryptConstants.SetProperty(providerHandle,NCryptConstants.ChainingModeProperty,chainMode);
}//CNGAesGcm

/// <summary>
/// Generates a random initialization vector (IV)
/// </summary>
public override void GenerateIV()
{
// 12 bytes (96 bits) is the standard GCM nonce length.
SetIvValue(SecureRandomSource.GenerateRandomBytes(12));
}//GenerateIV
}// CNGAesGcm
}// namespace
