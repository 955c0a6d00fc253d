/*
 * Configures a symmetric cipher with a fixed 64-bit block, CBC mode and no padding by default, and
 * draws random keys and IVs sized from the current settings. The encryptor and decryptor factories
 * pass the key, IV and the current mode, padding and feedback size to separate transform classes.
 */
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
#nullable enable

namespace melnoLor 
{
internal class Block64CipherAlgorithm : SymmetricCipherBase
{
public Block64CipherAlgorithm ()
{
        // Short keys allow 8 to 128 bits in 8-bit steps; otherwise only 112, 120 or 128 bits.
        LegalKeySizesValue =
        new System.Security.Cryptography.KeySizes[]{new System.Security.Cryptography.KeySizes (CipherSettings.AllowShortKeys ? 8 : 112, 128, 8)};
        LegalBlockSizesValue =
        new System.Security.Cryptography.KeySizes[]{new System.Security.Cryptography.KeySizes (64, 64, 0)};
        BlockSizeValue =
        64;
        FeedbackSizeValue =
        64;
        // The default key size is 64 bits when short keys are allowed, otherwise 128 bits.
        KeySizeValue =
        CipherSettings.AllowShortKeys ? 64 : 128;
        ModeValue =
        CipherMode.CBC;
        PaddingValue =
        PaddingMode.None;
}
public override void GenerateKey ()
{
        // Bits become bytes, so a 128-bit key size yields 16 random bytes.
        SetKey (RandomBytes.Generate (KeySizeValue / 8));
}
public override void GenerateIV ()
{
        // The IV is one block long: 64 / 8 = 8 bytes.
        this.SetIV(RandomBytes.Generate(BlockSizeValue / 8));
}

public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] b, byte[] c)
{
        // Mode, padding and feedback size are read when this is called, so change them before
        // creating a transform.
        return new Block64Decryptor(b, c, ModeValue, PaddingValue, FeedbackSizeValue);
}
public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] b, byte[] c)
{
        return new Block64Encryptor(b, c, ModeValue, PaddingValue, FeedbackSizeValue);
}

}
}
