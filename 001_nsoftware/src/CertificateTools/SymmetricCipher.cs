using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace CertificateTools
{
    /// <summary>
    /// The managed symmetric cipher engine (written from its callers): the framework AES/3DES/DES/RC2, the
    /// shipped IDEA/GCM/CCM classes, and RC4, Blowfish, Twofish, CAST5, IDEA, TEA, XTEA, ChaCha20 and Salsa20 over
    /// BouncyCastle engines. _pw/_23e/_o9C/_qSc/_2RG/_Ki are the names the EC encryption code uses for
    /// SetCipherParams/EncryptInto/EncryptBlock/EncryptPadded/DecryptBlock/DecryptPadded.
    /// </summary>
    internal partial class SymmetricCipher : SymmetricTransformBase
    {
        public override void SetCipherParams(string algName, byte[] keyBytes, byte[] ivBytes, bool forDecryption, CipherMode cipherMode, PaddingMode paddingMode, string details)
        {
            string name = algName.ToLowerInvariant();
            switch (name)
            {
                case "aes": case "rijndael": Algorithm = Aes.Create(); break;
                case "3des": case "tripledes": Algorithm = TripleDES.Create(); break;
                case "des": Algorithm = DES.Create(); break;
                case "rc2": { RC2 rc2 = RC2.Create(); rc2.KeySize = keyBytes.Length * 8; rc2.EffectiveKeySize = keyBytes.Length * 8; Algorithm = rc2; break; }
                case "aes-gcm": case "aes-ccm": case "chacha20-poly1305": Algorithm = new BcAeadAlgorithm(name); break;
                default: Algorithm = new BcSymmetricAlgorithm(name, keyBytes.Length); break;
            }
            if (details != null && details.Length > 0)
            {
                foreach (string pairStr in StringUtil.Split(details, ","))
                {
                    string[] pair = StringUtil.Split(pairStr, "=");
                    if (pair.Length != 2) continue;
                    if (StringUtil.EqualsIgnoreCase(pair[0].Trim(), "BlockSize")) Algorithm.BlockSize = int.Parse(pair[1].Trim());
                    else if (StringUtil.EqualsIgnoreCase(pair[0].Trim(), "FeedbackSize")) Algorithm.FeedbackSize = int.Parse(pair[1].Trim());
                }
            }
            if (Algorithm is BlockCipher) ((BlockCipher)Algorithm).SetKey(keyBytes); else Algorithm.Key = keyBytes;
            if (ivBytes != null && ivBytes.Length > 0)
            {
                if (Algorithm is BlockCipher) ((BlockCipher)Algorithm).SetIv(ivBytes); else Algorithm.IV = ivBytes;
            }
            if (cipherMode > 0) Algorithm.Mode = cipherMode;
            if (paddingMode > 0) Algorithm.Padding = paddingMode;
            Decrypting = forDecryption;
            // The AEAD modes get their transform from EncryptInto, once nonce, tag length and AAD are known.
            if (!(Algorithm is AeadAlgorithm))
                Transform = forDecryption ? Algorithm.CreateDecryptor() : Algorithm.CreateEncryptor();
        }

        public void _pw(string algName, byte[] keyBytes, byte[] ivBytes, bool forDecryption, CipherMode cipherMode, PaddingMode paddingMode, string details)
        {
            SetCipherParams(algName, keyBytes, ivBytes, forDecryption, cipherMode, paddingMode, details);
        }
        public void _23e(byte[] iv, int tagLength, byte[] aad, bool eof) { EncryptInto(iv, tagLength, aad, eof); }
        public byte[] _o9C(byte[] data, int offset, int count, bool final) { return EncryptBlock(data, offset, count, final); }
        public byte[] _qSc(byte[] data, int offset, int count, bool final) { return EncryptPadded(data, offset, count, final); }
        public byte[] _2RG(byte[] data, int offset, int count, bool final) { return DecryptBlock(data, offset, count, final); }
        public byte[] _Ki(byte[] data, int offset, int count, bool final) { return DecryptPadded(data, offset, count, final); }
    }

    /// <summary>A SymmetricAlgorithm over a BouncyCastle block or stream engine (CBC/ECB/CFB/OFB, framework paddings).</summary>
    internal class BcSymmetricAlgorithm : SymmetricAlgorithm
    {
        private readonly string name;
        private byte[] key;
        private byte[] iv;

        public BcSymmetricAlgorithm(string name, int keyLength)
        {
            this.name = name;
            int block = IsStream ? 8 : CreateEngine().GetBlockSize() * 8;
            BlockSizeValue = block;
            FeedbackSizeValue = block;
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(block, block, 0) };
            LegalKeySizesValue = new KeySizes[] { new KeySizes(8, 2048, 8) };
            KeySizeValue = keyLength * 8;
            ModeValue = IsStream ? CipherMode.ECB : CipherMode.CBC;
            PaddingValue = IsStream ? PaddingMode.None : PaddingMode.PKCS7;
        }

        private bool IsStream { get { return name == "rc4" || name == "arcfour" || name == "chacha20" || name == "salsa20"; } }

        private IBlockCipher CreateEngine()
        {
            switch (name)
            {
                case "blowfish": return new BlowfishEngine();
                case "twofish": return new TwofishEngine();
                case "cast5": case "cast128": return new Cast5Engine();
                case "tea": return new TeaEngine();
                case "xtea": return new XteaEngine();
                case "idea": return new IdeaEngine();
                default: throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
            }
        }

        public override byte[] Key { get { return key; } set { key = (byte[])value.Clone(); KeySizeValue = key.Length * 8; } }
        public override byte[] IV { get { return iv ?? new byte[IsStream ? 0 : BlockSizeValue / 8]; } set { iv = (byte[])value.Clone(); } }
        public override void GenerateKey() { key = CryptoRandom.GetBytes(KeySizeValue / 8); }
        public override void GenerateIV() { iv = CryptoRandom.GetBytes(BlockSizeValue / 8); }
        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { return new BcTransform(CreateCipher(true, rgbKey, rgbIV)); }
        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { return new BcTransform(CreateCipher(false, rgbKey, rgbIV)); }

        private IBufferedCipher CreateCipher(bool encrypt, byte[] rgbKey, byte[] rgbIV)
        {
            KeyParameter keyParameter = new KeyParameter(rgbKey);
            if (IsStream)
            {
                IStreamCipher stream;
                ICipherParameters parameters = keyParameter;
                if (name == "rc4" || name == "arcfour") stream = new RC4Engine();
                else
                {
                    stream = name == "chacha20" ? (rgbIV != null && rgbIV.Length == 12 ? (IStreamCipher)new ChaCha7539Engine() : new ChaChaEngine()) : new Salsa20Engine();
                    parameters = new ParametersWithIV(keyParameter, rgbIV);
                }
                BufferedStreamCipher streamCipher = new BufferedStreamCipher(stream);
                streamCipher.Init(encrypt, parameters);
                return streamCipher;
            }
            IBlockCipher engine = CreateEngine();
            IBlockCipherMode mode;
            bool needsIv = true;
            switch (ModeValue)
            {
                case CipherMode.ECB: mode = new EcbBlockCipher(engine); needsIv = false; break;
                case CipherMode.CFB: mode = new CfbBlockCipher(engine, FeedbackSizeValue); break;
                case CipherMode.OFB: mode = new OfbBlockCipher(engine, FeedbackSizeValue); break;
                case CipherMode.CBC: mode = new CbcBlockCipher(engine); break;
                default: throw new CryptographicException("Cipher mode " + ModeValue + " is not supported for " + name + ".");
            }
            IBlockCipherPadding padding = null;
            switch (PaddingValue)
            {
                case PaddingMode.PKCS7: padding = new Pkcs7Padding(); break;
                case PaddingMode.Zeros: padding = new ZeroBytePadding(); break;
                case PaddingMode.ANSIX923: padding = new X923Padding(); break;
                case PaddingMode.ISO10126: padding = new ISO10126d2Padding(); break;
            }
            BufferedBlockCipher cipher = padding != null && (ModeValue == CipherMode.CBC || ModeValue == CipherMode.ECB)
                ? new PaddedBufferedBlockCipher(mode, padding) : new BufferedBlockCipher(mode);
            cipher.Init(encrypt, needsIv ? (ICipherParameters)new ParametersWithIV(keyParameter, rgbIV ?? new byte[engine.GetBlockSize()]) : keyParameter);
            return cipher;
        }
    }

    /// <summary>
    /// AES-GCM, AES-CCM or ChaCha20-Poly1305 over BouncyCastle. Encryption returns the ciphertext and leaves the
    /// tag for TakeOutput; decryption takes the expected tag through SetIv before the final block.
    /// </summary>
    internal class BcAeadAlgorithm : AeadAlgorithm
    {
        private readonly string name;
        public BcAeadAlgorithm(string name)
        {
            this.name = name;
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            ValidTagSizes = new KeySizes[] { new KeySizes(32, 128, 8) };
            KeySizeValue = 256;
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            SetTagLength(128);
        }
        public override void GenerateKey() { SetKey(CryptoRandom.GetBytes(KeySizeValue / 8)); }
        public override void GenerateIV() { SetIv(CryptoRandom.GetBytes(12)); }
        private IAeadCipher Create()
        {
            if (name == "chacha20-poly1305") return new ChaCha20Poly1305();
            if (name == "aes-ccm") return new CcmBlockCipher(new AesEngine());
            return new GcmBlockCipher(new AesEngine());
        }
        public override ICipherTransform CreateEncryptorCore(byte[] key, byte[] iv, byte[] aad)
        {
            return new BcAeadTransform(Create(), true, key, iv, aad, GetTagLength());
        }
        public override ICipherTransform CreateDecryptorCore(byte[] key, byte[] iv, byte[] aad, byte[] tag)
        {
            BcAeadTransform t = new BcAeadTransform(Create(), false, key, iv, aad, GetTagLength());
            if (tag != null && tag.Length > 0) t.SetIv(tag);
            return t;
        }
    }

    internal class BcAeadTransform : ICipherTransform
    {
        private readonly IAeadCipher cipher;
        private readonly bool encrypt;
        private readonly int tagBytes;
        private byte[] tag = new byte[0];
        public BcAeadTransform(IAeadCipher cipher, bool encrypt, byte[] key, byte[] iv, byte[] aad, int tagBits)
        {
            this.cipher = cipher;
            this.encrypt = encrypt;
            tagBytes = tagBits / 8;
            cipher.Init(encrypt, new AeadParameters(new KeyParameter(key), tagBits, iv, aad));
        }
        public bool CanReuseTransform { get { return false; } }
        public bool CanTransformMultipleBlocks { get { return true; } }
        public int InputBlockSize { get { return 1; } }
        public int OutputBlockSize { get { return 1; } }
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            byte[] o = new byte[cipher.GetUpdateOutputSize(inputCount)];
            int n = cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, o, 0);
            Array.Copy(o, 0, outputBuffer, outputOffset, n);
            return n;
        }
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] input = new byte[inputCount + (encrypt ? 0 : tag.Length)];
            Array.Copy(inputBuffer, inputOffset, input, 0, inputCount);
            if (!encrypt) Array.Copy(tag, 0, input, inputCount, tag.Length);
            byte[] o = new byte[cipher.GetOutputSize(input.Length)];
            int n = cipher.ProcessBytes(input, 0, input.Length, o, 0);
            try { n += cipher.DoFinal(o, n); }
            catch (InvalidCipherTextException ex) { throw new CryptographicException(ex.Message); }
            if (!encrypt) { byte[] plain = new byte[n]; Array.Copy(o, plain, n); return plain; }
            byte[] data = new byte[n - tagBytes];
            Array.Copy(o, data, data.Length);
            tag = new byte[tagBytes];
            Array.Copy(o, n - tagBytes, tag, 0, tagBytes);
            return data;
        }
        public byte[] TakeOutput() { return tag; }
        /// <summary>For decryption: the expected tag.</summary>
        public void SetIv(byte[] value) { tag = value ?? new byte[0]; }
        public void Dispose() { }
    }

    /// <summary>ICryptoTransform over a BouncyCastle buffered cipher.</summary>
    internal class BcTransform : ICryptoTransform
    {
        private readonly IBufferedCipher cipher;
        public BcTransform(IBufferedCipher cipher) { this.cipher = cipher; }
        public bool CanReuseTransform { get { return false; } }
        public bool CanTransformMultipleBlocks { get { return true; } }
        public int InputBlockSize { get { return Math.Max(1, cipher.GetBlockSize()); } }
        public int OutputBlockSize { get { return Math.Max(1, cipher.GetBlockSize()); } }
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            byte[] result = cipher.ProcessBytes(inputBuffer, inputOffset, inputCount);
            if (result == null) return 0;
            Array.Copy(result, 0, outputBuffer, outputOffset, result.Length);
            return result.Length;
        }
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            try { return cipher.DoFinal(inputBuffer, inputOffset, inputCount); }
            catch (InvalidCipherTextException ex) { throw new CryptographicException(ex.Message); }
            catch (DataLengthException ex) { throw new CryptographicException(ex.Message); }
        }
        public void Dispose() { }
    }
}
