/*
 * Implements a block-cipher authenticated encryption engine, plus an abstract AEAD algorithm base,
 * a transform wrapper that drives it, and a BLAKE2 hash selector. GcmEngine keeps all running
 * state in a caller-supplied EaxState: Initialize builds the key schedule, the doubled-block
 * offset table and the nonce-derived starting offset. After that, whole blocks go through
 * ProcessBlocks and ProcessBytes finishes the partial block and writes the tag. AeadAlgorithm
 * stores the key, IV, associated data and tag, and builds transforms from them.
 * SymmetricTransformBase configures such an algorithm, then feeds data in chunks, appending the
 * tag after encryption and splitting it off before decryption.
 */
#region Using directives

using System;
using System.Security;
using System.Security.Cryptography;
using CertificateTools;
#endregion

namespace CertificateTools{
/// <summary>
/// Every routine here is static and works only on the EaxState it is given. Call Initialize first,
/// optionally ProcessBlocks for whole blocks, then ProcessBytes exactly once, because it runs the
/// final block and writes the tag.
/// </summary>
internal class GcmEngine: EaxCipher
{//start class

public GcmEngine(){}



private const int BlockSize = 16; //block size

internal static void Initialize(EaxState ctx, bool enc, byte[] key, byte[] nonce, byte[] aad, int tagLenBits)
{
    // isFinalized being true selects the encryption path in ProcessBlock and ProcessBytes.
    ctx.isFinalized = enc;
    ctx.TagSize = tagLenBits / 8;

    ctx.encKeys = new uint[64];
    ctx.decKeys = new uint[64];
    ctx.rounds = AesCipher._ApG(key, 0, key.Length, ctx.encKeys, ctx.decKeys);
    if (enc)
    {
        // On encryption decKeys is overwritten with the encryption schedule, so ProcessBlock's
        // _kTe call on decKeys uses forward keys.
        Array.Copy(ctx.encKeys, 0, ctx.decKeys, 0, 64);
    }

    ctx.nonce = new byte[BlockSize];
    // A fresh zeroed block is passed through _kTe; the result in ctx.nonce is the offset step for
    // a final partial data block and a final partial AAD block.
    AesCipher._kTe(ctx.nonce, ctx.encKeys, ctx.rounds);
    // nonceBlock is the doubled value; it is mixed into the tag in ProcessBytes.
    DoubleBlock(ctx.nonce, 0, ctx.nonceBlock);

    ctx.macAccumulator = new ByteBuffer2();
    // Doubling once more gives entry 0 of the offset table in macAccumulator; EnsureOffsets
    // extends the table later.
    DoubleBlock(ctx.nonceBlock, 0, ctx.macBlock);
    ctx.macAccumulator._j6j(ctx.macBlock);

    ComputeStretch(nonce, ctx);
    // The low six bits of the nonce's last byte (0..63) choose the bit shift into the stretch for
    // the starting offset.
    SetCounterFromStretch(nonce[nonce.Length - 1] & 0x3F, ctx);

    ctx.nonceMac = new byte[BlockSize];
    ctx.headerMac = new byte[BlockSize];
    ctx.dataMac = new byte[BlockSize];
    ctx.tagMac = new byte[BlockSize];
    ctx.pendingCount = 0;
    ctx.nonceCounter = 0;
    ctx.dataLength = 0;

    if (aad != null)
    {
        BufferInput(aad, ctx);
    }
}//end Initialize

internal static void BufferInput(byte[] src, EaxState ctx)
{
    for (int i = 0; i < src.Length; i++)
    {
        // tagMac serves as the pending AAD buffer until 16 bytes are collected; a short tail stays
        // pending for ProcessBytes to pad.
        ctx.tagMac[ctx.pendingCount] = src[i];
        ctx.pendingCount++;
        if (ctx.pendingCount == BlockSize)
        {
            ProcessAadBlock(ctx);
        }
    }
}// end BufferInput

internal static void ProcessBlocks(EaxState ctx, byte[] source, int offset, int length, byte[] destination, int destOffset)
{
    // Only whole 16-byte blocks are handled; any remainder of length is ignored, so callers pass
    // multiples of BlockSize.
    int blockCount = length / BlockSize;
    for (int i = 0; i < blockCount; i++)
    {
        Array.Copy(source, offset + i * BlockSize, ctx.macBlock, 0, BlockSize);
        ProcessBlock(ctx, ctx.macBlock);
        Array.Copy(ctx.macBlock, 0, destination, destOffset + i * BlockSize, BlockSize);
    }
}

internal static void ProcessBlock(EaxState ctx, byte[] Y)
{
    // When encrypting, the plaintext block is folded into the checksum (nonceMac) before it is
    // overwritten.
    if (ctx.isFinalized)
    {
        XorBlock(ctx.nonceMac, Y, 0);
    }
    ctx.dataLength++;
    // The offset-table entry is chosen by the trailing zeros of the block index. Example: block 4
    // (100b) has ntz 2, so the entry at byte 32 is XORed into the running offset.
    int lai = EnsureOffsets(CountTrailingZeros(ctx.dataLength), ctx);
    XorBlock(ctx.counterBlock, ctx.macAccumulator._R4I(), lai);
    XorBlock(Y, ctx.counterBlock, 0);
    if (ctx.isFinalized)
    {
        AesCipher._kTe(Y, ctx.decKeys, ctx.rounds);
        XorBlock(Y, ctx.counterBlock, 0); //cipherout
    }
    else
    {
        AesCipher._BfE(Y, ctx.decKeys, ctx.rounds);
        XorBlock(Y, ctx.counterBlock, 0); //cipherout
        // When decrypting, the checksum takes the recovered plaintext, so both directions
        // accumulate the same value.
        XorBlock(ctx.nonceMac, Y, 0);
    }
}// end ProcessBlock

/// <summary>
/// Lengths of 16 or more are split: whole blocks are processed in place, then this method recurses
/// on the remainder (0..15 bytes), copying its result back. Only the short call runs the
/// finalisation and tag step.
/// </summary>
internal static void ProcessBytes(EaxState ctx, byte[] cipherText, byte[] tag)
{
    if (cipherText.Length >= BlockSize)
    {
        int extra = cipherText.Length % BlockSize;
        int len = cipherText.Length - extra;
        ProcessBlocks(ctx, cipherText, 0, len, cipherText, 0);
        byte[] extraOut = new byte[extra];
        Array.Copy(cipherText, len, extraOut, 0, extra);
        ProcessBytes(ctx, extraOut, tag);
        Array.Copy(extraOut, 0, cipherText, len, extra);
        return;
    }

    if (ctx.pendingCount > 0)
    {
        // A leftover partial AAD block is padded with 0x80 and zeros, then absorbed using
        // ctx.nonce as its offset step.
        PadFinalBlock(ctx.tagMac, ctx.pendingCount);
        AbsorbHash(ctx.nonce, 0, ctx);
    }

    int endBlockLen = cipherText.Length;
    if (endBlockLen > 0)
    {
        byte[] endBlock = new byte[BlockSize];
        if (endBlockLen >= BlockSize)
        {
            throw new CryptographicException("Invalid arg: data");
        }
        Array.Copy(cipherText, 0, endBlock, 0, endBlockLen);
        if (ctx.isFinalized)
        {
            PadFinalBlock(endBlock, endBlockLen);
            XorBlock(ctx.nonceMac, endBlock, 0);
        }
        // For the final partial block, the offset gets ctx.nonce XORed in, and the _kTe output of
        // that offset is the keystream XORed over the endBlockLen bytes.
        XorBlock(ctx.counterBlock, ctx.nonce, 0);
        byte[] encbuf = new byte[BlockSize];
        Array.Copy(ctx.counterBlock, 0, encbuf, 0, encbuf.Length);
        AesCipher._kTe(encbuf, ctx.encKeys, ctx.rounds);
        XorBlock(endBlock, encbuf, 0);
        Array.Copy(endBlock, 0, cipherText, 0, endBlockLen);
        if (!ctx.isFinalized)
        {
            // After decryption endBlock holds plaintext followed by keystream bytes; padding
            // overwrites those bytes so the checksum sees padded plaintext, as on encryption.
            PadFinalBlock(endBlock, endBlockLen);
            XorBlock(ctx.nonceMac, endBlock, 0);
        }
    }

    // Tag = _kTe(checksum ^ offset ^ nonceBlock) ^ headerMac, truncated to TagSize bytes; the
    // caller receives it in tag.
    XorBlock(ctx.nonceMac, ctx.counterBlock, 0);
    XorBlock(ctx.nonceMac, ctx.nonceBlock, 0);
    AesCipher._kTe(ctx.nonceMac, ctx.encKeys, ctx.rounds);
    XorBlock(ctx.nonceMac, ctx.headerMac, 0);
    Array.Copy(ctx.nonceMac, 0, tag, 0, ctx.TagSize);
}// end ProcessBytes

private static void ProcessAadBlock(EaxState ctx) //aad block complete
{
    ctx.nonceCounter++;
    // AAD blocks keep their own counter and offset (dataMac), separate from the data-block counter
    // dataLength.
    MixAadOffset(EnsureOffsets(CountTrailingZeros(ctx.nonceCounter), ctx), ctx);
    ctx.pendingCount = 0;
}

private static void MixAadOffset(int pos, EaxState ctx)
{
    AbsorbHash(ctx.macAccumulator._R4I(), pos, ctx);
}

private static void AbsorbHash(byte[] src, int pos, EaxState ctx)
{
    // dataMac is the running AAD offset; tagMac, the buffered block, is masked with it, put
    // through _kTe, and summed into headerMac.
    XorBlock(ctx.dataMac, src, pos);
    XorBlock(ctx.tagMac, ctx.dataMac, 0);
    AesCipher._kTe(ctx.tagMac, ctx.encKeys, ctx.rounds);
    XorBlock(ctx.headerMac, ctx.tagMac, 0);
}

private static int EnsureOffsets(int bitsOut, EaxState ctx)
{
    int i;
    // _a7F() >> 4 is used as the number of 16-byte entries already held, so only missing entries
    // up to index bitsOut are appended.
    int cnt = ctx.macAccumulator._a7F() >> 4;
    byte[] aa = new byte[BlockSize];
    for (i = cnt; i <= bitsOut; i++)
    {
        // Each new entry is the double of the previous one, read from byte (i-1)*16. Example: with
        // 1 entry held and bitsOut 2, entries 1 and 2 are appended and 32 is returned.
        int j = (i << 4) - BlockSize;
        DoubleBlock(ctx.macAccumulator._R4I(), j, aa);
        ctx.macAccumulator._j6j(aa);
    }
    return bitsOut << 4;
}

private static void SetCounterFromStretch(int ctrInt, EaxState ctx)
{
    // Example: ctrInt 10 gives octVal 1 and bitVal 2, so each output byte is keyBuffer[k] << 2
    // combined with the top two bits of keyBuffer[k+1], starting at k = 1.
    int bitVal = ctrInt % 8;
    int octVal = ctrInt / 8;
    if (bitVal == 0)
    {
        // A byte-aligned shift needs no bit merging, only a 16-byte copy from offset octVal.
        Array.Copy(ctx.keyBuffer, octVal, ctx.blockBuffer, 0, BlockSize);
        Array.Copy(ctx.blockBuffer, 0, ctx.counterBlock, 0, BlockSize);
        return;
    }
    for (int i = 0; i < BlockSize; i++)
    {
        int t = ctx.keyBuffer[octVal] & 0xFF;
        octVal++;
        int b = ctx.keyBuffer[octVal] & 0xFF;
        ctx.blockBuffer[i] = (byte) (((uint) t << bitVal | (uint) b >> (8 - bitVal)) & 0xFF);
    }
    Array.Copy(ctx.blockBuffer, 0, ctx.counterBlock, 0, BlockSize);
}

private static void ComputeStretch(byte[] value, EaxState ctx)
{
    byte[] Y = new byte[BlockSize];
    // The nonce is right-aligned in a 16-byte block; lengths of 16 or more make the index at the
    // next step negative and throw.
    Array.Copy(value, 0, Y, Y.Length - value.Length, value.Length);
    // Tag size in bytes shifted left by 4; for example 12 bytes gives 0xC0 and 16 bytes wraps to
    // 0.
    Y[0] = (byte) (ctx.TagSize << 4);
    Y[15 - value.Length] = 1;
    // The six bits that picked the shift are cleared, so nonces differing only there share one
    // _kTe call's output.
    Y[15] = (byte) (Y[15] & 0xC0);
    AesCipher._kTe(Y, ctx.encKeys, ctx.rounds);
    Array.Copy(Y, 0, ctx.keyBuffer, 0, BlockSize);
    // keyBuffer grows to 24 bytes, and SetCounterFromStretch reads up to 17 bytes starting at byte
    // octVal (at most 7).
    for (int i = 0; i < 8; i++)
    {
        ctx.keyBuffer[BlockSize + i] = (byte) (Y[i] ^ Y[i + 1]);
    }
}

private static void PadFinalBlock(byte[] buffer, int pos) //FinalBlockPad
{
    buffer[pos++] = 0x80;
    while (pos < BlockSize)
    {
        buffer[pos++] = 0;
    }
}

private static void DoubleBlock(byte[] src, int pos, byte[] dst)
{
    int t = ShiftLeft(src, pos, dst);
    // If a bit carried out of the top, the shift is 0 and 0x87 is XORed into the last byte.
    // Otherwise the shift is 8, 0x87 >> 8 is 0, and nothing changes.
    dst[15] ^= (byte) (0x87 >> ((1 - t) << 3));
}

private static int ShiftLeft(byte[] src, int pos, byte[] dst)
{
    int overFlow = 0;
    // Bytes are shifted from last to first so each byte receives the top bit of the byte after it;
    // the final carry is returned.
    for (int i = 15; i >= 0; i--)
    {
        int b = src[pos + i] & 0xFF;
        dst[i] = (byte) ((b << 1) | overFlow);
        overFlow = (b >> 7) & 1;
    }
    return overFlow;
}

private static void XorBlock(byte[] dst, byte[] source, int offset)
{
    for (int i = BlockSize - 1; i >= 0; i--)
    {
        dst[i] ^= source[offset + i];
    }
}

/// <summary>
/// Example: 12 (1100b) returns 2. Input 0 returns 64 without looping; callers increment their
/// counters first, so they pass 1 or more.
/// </summary>
private static int CountTrailingZeros(long ctz)
{
    if (ctz == 0)
    {
        return 64;
    }
    int j = 0;
    while ((ctz & 0x0001L) == 0)
    {
        j++;
        ctz >>= 1;
    }
    return j;
}

}//end internal class GcmEngine

//AuthEnc container class for AEAD ciphers
internal class BytePair
{//start class
/// <summary>
/// The class holds two byte arrays without copying or validating them.
/// </summary>
public byte[] FirstBytes;
public byte[] SecondBytes;

}//end internal class

}//end CertificateTools ns

namespace CertificateTools{

//AuthEncryptor: Defines an interface for authenticated encryption schemes.
internal abstract class AeadAlgorithm: BlockCipher
{//start class

    /// <summary>
    /// The algorithm ids and names below map to each other through ParseAlgorithm and
    /// ToAlgorithmName.
    /// </summary>
    public const int CodeBase = 2001;
    public const int AesGcmId = 0; //AES_GCM
    public const int ChaCha20Poly1305Id = 1; //ChaCha20Poly1305
    public const int InvalidId = 2; //Invalid

    public const string AesGcmName = "AES-GCM";
    public const string ChaCha20Poly1305Name = "CHACHA20-POLY1305";
    public const string InvalidName = "Invalid";


/// <summary>
/// Stored in bits; 0 means unset and bypasses validation in SetTagLength.
/// </summary>
private int tagLength = 0;//The length of the Authentication Tag produced by the algorithm.
/// <summary>
/// Subclasses must fill this before SetTagLength is given a nonzero length, because IsValidTagSize
/// reads it.
/// </summary>
protected System.Security.Cryptography.KeySizes[] ValidTagSizes;


protected byte[] Tag = new Byte[0];
private byte[] associatedData = new Byte[0]; //The data to be authenticated

public abstract ICipherTransform CreateEncryptorCore (byte[] key, byte[] iv, byte[] lpAD);

public abstract ICipherTransform CreateDecryptorCore (byte[] key, byte[] iv, byte[] lpAD, byte[] lpNonce);

public virtual void SetAad (byte[] data)
{
    // The AAD is cloned, so later changes to the caller's array do not reach transforms built
    // afterwards.
    associatedData = (byte[]) data.Clone();
}

public virtual byte[] GetAad ()
{
    return associatedData;
}

public virtual void SetTag (byte[] lpNonce)
{
    // The array reference is stored as given, without a clone; CreateDecryptorWithIv and
    // BuildDecryptor pass it on.
    Tag = lpNonce;
}

public virtual byte[] GetTag ()
{
    return Tag;
}

public virtual int GetTagLength ()
{
    return tagLength;
}

public virtual void SetTagLength (int length)
{
    if (length != 0 && !IsValidTagSize(length))
    {
        throw new CryptographicException("Tag length is not valid.");
    }
    tagLength = length;
}

public override void SetIv (byte[] data)
{
    IVValue = (byte[]) data.Clone();
}

public virtual bool TrySetIv (byte[] data)
{
    if (IsValidIvLength(data.Length * 8))
    {
        IVValue = (byte[]) data.Clone();
        return true;
    }
    return false;
}

//ICryptoTransform:
public override ICryptoTransform CreateEncryptor()
{
    // Only encryption generates a missing key; CreateDecryptor passes KeyValue as it stands.
    if (KeyValue == null)
    {
        GenerateKey();
    }
    return BuildEncryptor(KeyValue, IVValue, associatedData);
}//end CreateEncryptor

public override ICryptoTransform CreateDecryptor()
{
    return BuildDecryptor(KeyValue, IVValue, associatedData);
}//end CreateDecryptor

public override ICryptoTransform CreateEncryptorWithIv(byte[] Key, byte[] Nonce)
{
    return CreateEncryptorCore(Key, Nonce, associatedData);
}//end CreateEncryptorWithIv

public override ICryptoTransform CreateDecryptorWithIv(byte[] Key, byte[] Nonce)
{
    return CreateDecryptorCore(Key, Nonce, associatedData, Tag);
}//end CreateDecryptorWithIv

public ICipherTransform BuildEncryptor(byte[] entropy, byte[] nonce, byte[] aad)
{
    return CreateEncryptorCore(entropy, nonce, aad);
}

public ICipherTransform BuildDecryptor (byte[] entropy, byte[] nonce, byte[] aad)
{
    return CreateDecryptorCore(entropy, nonce, aad, Tag);
}

private bool IsValidTagSize (int length)
{
    for (int i = 0; i < ValidTagSizes.Length; i++)
    {
        System.Security.Cryptography.KeySizes keySizes = ValidTagSizes[i];
        // Each range is walked from MinSize to MaxSize in SkipSize steps. Example: 96..128 step 8
        // accepts 96, 104, 112, 120 and 128. A SkipSize of 0 tests only MinSize, which also avoids
        // an endless loop.
        for (int j = keySizes.MinSize; j <= keySizes.MaxSize; j += keySizes.SkipSize)
        {
            if (j == length)
            {
                return true;
            }
            if (keySizes.SkipSize == 0)
            {
                break;
            }
        }
    }
    return false;
}

protected virtual bool IsValidIvLength (int length)
{
    return true;
}

public static int ParseAlgorithm (string algName)
{
    // Upper-casing with the invariant culture makes "aes-gcm" match AesGcmName; unknown names
    // throw.
    algName = algName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
    if (AesGcmName.Equals(algName)) return AesGcmId;
    if (ChaCha20Poly1305Name.Equals(algName)) return ChaCha20Poly1305Id;

    throw new CryptographicException("Cryptographic algorithm " + algName + " is not supported.");
}

public static string ToAlgorithmName (int algID)
{
    if (algID == AesGcmId) return AesGcmName;
    if (algID == ChaCha20Poly1305Id) return ChaCha20Poly1305Name;
    // Unknown ids, including InvalidId, map to "Invalid" instead of throwing.
    return InvalidName;
}

}//end class

}//end CertificateTools ns

namespace CertificateTools{

internal abstract class SymmetricTransformBase: ISymmetricCipher
{//start SymmetricTransformBase

protected System.Security.Cryptography.SymmetricAlgorithm Algorithm;//SymmetricAlgorithm
protected System.Security.Cryptography.ICryptoTransform Transform; //ICryptoTransform

protected bool Decrypting;

public abstract void SetCipherParams (string Algorithm,
                        byte[] KeyValue,
                        byte[] IVValue,
                        bool Rounds,
                        System.Security.Cryptography.CipherMode Mode,
                        System.Security.Cryptography.PaddingMode Padding,
                        string SKID);//SetKeyParameters

/// <summary>
/// EncryptBlock and DecryptBlock handle chunks the same way: the final chunk goes to
/// TransformFinalBlock, and other chunks go to TransformBlock.
/// </summary>
public byte[] EncryptBlock (byte[] Source,
                   int Offset,
                   int Count,
                   bool EOF)
{//start EncryptBlock
    byte[] pbHh;

    if (EOF)
    {
        pbHh = Transform.TransformFinalBlock (Source, Offset, Count);
    }
    else
    {
        pbHh = new byte[Count];
        int liEo = Transform.TransformBlock (Source, Offset, Count, pbHh, 0);
        // The transform may write fewer bytes than it was given, so the output is trimmed to the
        // count it reports.
        if (liEo != Count)
        {
            byte[] arrTemp = new byte[liEo];
            Array.Copy (pbHh, 0, arrTemp, 0, liEo);
            pbHh = arrTemp;
        }
    }

    return pbHh;
}//end EncryptBlock

public virtual byte[] DecryptBlock (byte[] Source,
                   int Offset,
                   int Count,
                   bool EOF)
{//begin DecryptBlock
    byte[] pbHh;

    if (EOF)
    {
        pbHh = Transform.TransformFinalBlock (Source, Offset, Count);
    }
    else
    {
        pbHh = new byte[Count];
        int liEo = Transform.TransformBlock (Source, Offset, Count, pbHh, 0);
        if (liEo != Count)
        {
            byte[] arrTemp = new byte[liEo];
            Array.Copy (pbHh, 0, arrTemp, 0, liEo);
            pbHh = arrTemp;
        }
    }

    return pbHh;
}//end DecryptBlock

public void EncryptInto (byte[] IVValue, int TLength, byte[] AAD, bool EOF)
{
    // An empty IV leaves the algorithm's current IV in place.
    if (IVValue.Length != 0)
    {
        if (Algorithm is BlockCipher)
        {
            ((BlockCipher)Algorithm).SetIv (IVValue);
        }
        else
        {
            Algorithm.IV = IVValue;
        }
    }

    ((AeadAlgorithm) Algorithm).SetTagLength (TLength * 8);
    ((AeadAlgorithm) Algorithm).SetAad (AAD);
    // Non-short-circuit &, so both operands are evaluated; _Zeg(true) is called only when both are
    // true.
    if (Algorithm is IAeadFinalizer & EOF)
    {
        ((IAeadFinalizer) Algorithm)._Zeg (true);
    }

    // The transform is built last because CreateEncryptor and CreateDecryptor read the IV, tag
    // length and AAD set above.
    if (Decrypting == true)
    {
        Transform = Algorithm.CreateDecryptor ();
    }
    else
    {
        Transform = Algorithm.CreateEncryptor ();
    }
}//end EncryptInto

public byte[] EncryptPadded (byte[] Source,
                   int Offset,
                   int Count,
                   bool EOF)
{//begin EncryptPadded
    byte[] pbHh; //result
    if (EOF)
    {
        byte[] temp = Transform.TransformFinalBlock (Source, Offset, Count);
        // On the final chunk the transform's TakeOutput bytes (the tag) are appended after the
        // ciphertext.
        byte[] tag = ((ICipherTransform) Transform).TakeOutput ();

        pbHh = new byte[temp.Length + tag.Length];
        Array.Copy (temp, 0, pbHh, 0, temp.Length);
        Array.Copy (tag, 0, pbHh, temp.Length, tag.Length);
    }
    else
    {
        pbHh = new byte[Count];
        int liEo = Transform.TransformBlock (Source, Offset, Count, pbHh, 0);
        if (liEo != Count)
        {
            byte[] arrTemp = new byte[liEo];
            Array.Copy (pbHh, 0, arrTemp, 0, liEo);
            pbHh = arrTemp;
        }
    }

    return pbHh;
}//end EncryptPadded

public byte[] DecryptPadded (byte[] Source,
                   int Offset,
                   int Count,
                   bool EOF)
{//begin DecryptPadded
    byte[] pbHh; //result
    if (EOF)
    {
        // The last GetTagLength()/8 bytes of the final chunk are the tag. Example: Count 40 with a
        // 16-byte tag reads the tag from Offset+24 and decrypts 24 bytes. Count must be at least
        // the tag length.
        byte[] tag = new byte[((AeadAlgorithm) Algorithm).GetTagLength () / 8];
        Array.Copy (Source, Offset + Count - tag.Length, tag, 0, tag.Length);
        ((ICipherTransform) Transform).SetIv (tag);
        pbHh = Transform.TransformFinalBlock(Source, Offset, Count - tag.Length);
    }
    else
    {
        pbHh = new byte[Count];
        int liEo = Transform.TransformBlock (Source, Offset, Count, pbHh, 0);
        if (liEo != Count)
        {
            byte[] arrTemp = new byte[liEo];
            Array.Copy (pbHh, 0, arrTemp, 0, liEo);
            pbHh = arrTemp;
        }
    }

    return pbHh;
}//end DecryptPadded
}//end SymmetricTransformBase class

}//end CertificateTools ns

namespace CertificateTools{

internal class Blake2Hasher
{//start Blake2Hasher

    private HashAlgorithm hashAlgorithm;

    private byte[] hashValue = new byte[0];

    public void InitializeByName(string algorithm, byte[] key, int outputLength)
    {
        // Matching is case-insensitive and covers only the two BLAKE2 variants; anything else
        // throws.
        string alg = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if (alg.Equals("blake2b"))
        {
            hashAlgorithm = new Blake2bHasher(key, outputLength);
        }
        else if (alg.Equals("blake2s"))
        {
            hashAlgorithm = new Blake2sDigest(key, outputLength);
        }
        else
        {
            throw new CryptographicException("Could not create hash algorithm: " + '\"' + algorithm + '\"' + " not supported.");
        }
        // Initialize runs here, so HashBlock can be called right away.
        hashAlgorithm.Initialize();
    }

    public void HashBlock (byte[] source, int offset, int count, bool eof)
    {
        if (eof)
        {
            hashAlgorithm.TransformFinalBlock (source, offset, count);
            // Only the final call stores a result; until then GetHashValue returns the empty
            // array.
            hashValue = hashAlgorithm.Hash;
        }
        else
        {
            hashAlgorithm.TransformBlock (source, offset, count, null, 0);
        }
    }

    public void ResetHash ()
    {
        // The algorithm is reinitialised and the previous result cleared, so a new message can be
        // hashed.
        hashAlgorithm.Initialize();
        hashValue = new byte[0];
    }

    public byte[] GetHashValue ()
    {
        return hashValue;
    }

    public IBlockBuffer CreateInstance()
    {
        // Each call returns a new HashFunction, independent of this hasher's state.
        return new HashFunction();
    }

}//end Blake2Hasher class
}//end CertificateTools ns
