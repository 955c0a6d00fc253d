/*
 * Authenticated encryption: the first 64 keystream bytes from ChaCha20Cipher become the key for
 * the CounterCipher authenticator. The AAD is authenticated first, then data is encrypted or
 * decrypted in place while the ciphertext is fed to the authenticator, and Finish adds padding and
 * lengths, then produces or checks the tag. Callers set key, nonce, AAD and counter with
 * Initialize (or Reinitialize for a new nonce), call Encrypt or Decrypt one or more times, then
 * Finish. The state field ties these together: the first Process call after StateInitial keys the
 * cipher and absorbs the AAD, later calls continue the same keystream, and a successful
 * ProcessFinal returns to StateInitial. Stream mode skips the 16-byte padding and the length
 * block.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

namespace KerberosClient {
internal class GcmMode
{
    private const int StateInitial = 0;
    private const int StateInProcess = 1;
    private const int StateFinalize = 2;
    private int state;
    private long dataLength;
    private byte[] aad;
    private byte[] nonce;
    private byte[] key;
    private long counter;
    private int keySize;
    private bool streamMode;
    private ChaCha20Cipher cipher = new ChaCha20Cipher();
    private CounterCipher mac = new CounterCipher();
    /// <summary>
    /// Finish picks its direction from this flag, which the most recent Encrypt or Decrypt call
    /// sets.
    /// </summary>
    private bool encrypting = true;
    private byte[] tag = new byte[16];
    private int tagBits = 128;

    public GcmMode()
    {
        Reset();
    }

    public int Reset()
    {
        cipher.Reset();
        mac.Reset();
        state = StateInitial;
        dataLength = 0;

        encrypting = true;
        tag = new byte[16];
        tagBits = 128;  // according to NIST SP 800-38d, Recommendation for Block Cipher Modes of Operation: Galois/Counter Mode (GCM) and GMAC.
        aad = null;
        nonce = null;
        key = null;
        counter = 0;
        streamMode = false;

        return 0;
    }

    public byte[] GetTag()
    {
        return tag;
    }

    public void SetTag(byte[] value)
    {
        tag = value;
    }

    public bool GetStreamMode()
    {
        return streamMode;
    }

    public void SetStreamMode(bool value)
    {
        streamMode = value;
    }

    public void SetKeySize(int value)
    {
        keySize = value;
    }

    public int GetKeySize()
    {
        return keySize;
    }

    /// <summary>
    /// Only stores the parameters; the cipher is keyed on the next Process call. State and
    /// dataLength are left as they are.
    /// </summary>
    public void Initialize(byte[] key, byte[] nonce, byte[] aad, byte[] tag, int tagBits, long counter, bool encrypting)
    {
        this.key = key;
        this.nonce = nonce;
        this.aad = aad;
        this.tag = tag;
        this.tagBits = tagBits;
        this.counter = counter;
        this.encrypting = encrypting;
        mac.Restart();
    }

    /// <summary>
    /// Keeps the key and counter but restarts the message, so the next Process call re-derives the
    /// authenticator key for the new nonce.
    /// </summary>
    public void Reinitialize(byte[] nonce, byte[] aad, byte[] tag, int tagBits)
    {
        this.nonce = nonce;
        this.aad = aad;
        this.tag = tag;
        this.tagBits = tagBits;

        cipher.Reset();
        mac.Reset();

        dataLength = 0;
        state = StateInitial;
    }

    public byte[] Encrypt(byte[] data)
    {
        data = Process(data, true);
        encrypting = true;
        return data;
    }

    public byte[] Decrypt(byte[] data)
    {
        data = Process(data, false);
        encrypting = false;
        return data;
    }

    /// <summary>
    /// On decryption the computed tag is compared with the one given to Initialize, Reinitialize or
    /// SetTag.
    /// </summary>
    public byte[] Finish(byte[] data, int offset, int length)
    {
        return ProcessFinal(data, offset, length, tag, encrypting);
    }

    /// <summary>
    /// Encrypting 64 zero bytes yields the raw keystream at the starting counter, and that block
    /// keys the authenticator. Data is then encrypted with the keystream that follows, so the key
    /// block is never reused for data.
    /// </summary>
    private void InitializeCipher(byte[] key, byte[] nonce, long counter, int keySize)
    {
        byte[] macKeyBlock = new byte[64];
        cipher.SetKeyAndNonce(key, nonce, counter, keySize);
        cipher.EncryptUpdate(macKeyBlock);

        mac.SetKey(macKeyBlock);

        state = StateInitial; // initialize complete
    }

    private void ProcessAad(byte[] data)
    {
        // A 5-byte AAD gets 11 zero bytes, so authenticated data starts on a 16-byte boundary.
        int remainder = data.Length % 16;
        mac.Update(data, 0, data.Length);
        if (remainder > 0 && !streamMode)
        {
            byte[] padding = new byte[16 - remainder];
            mac.Update(padding, 0, padding.Length);
        }

        state = StateInProcess; // in process
    }

    private byte[] Process(byte[] data, bool forEncryption)
    {
        // Only the first call of a message does setup; later calls find StateFinalize and keep the
        // running keystream and authenticator.
        if (state != StateFinalize)
        {
            InitializeCipher(key, nonce, counter, keySize);
            ProcessAad(aad);
        }

        if (state == StateInProcess)
        {
            state = StateFinalize; // finalize mode
        }

        if (state != StateFinalize)
        {
            throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
        }

        if (data == null)
        {
            data = new byte[0];
        }

        dataLength += data.Length;

        // EncryptUpdate changes the array in place, so the authenticator must see ciphertext:
        // after the transform when encrypting, before it when decrypting.
        if (forEncryption)
        { // encryption
            cipher.EncryptUpdate(data); // ctext

            mac.Update(data, 0, data.Length);
        }
        else
        { // decryption
            mac.Update(data, 0, data.Length);
            cipher.EncryptUpdate(data); // ctext
        }

        return data;
    }

    private byte[] ProcessFinal(byte[] data, int offset, int length, byte[] expectedTag, bool forEncryption)
    {
        if (offset + length > data.Length)
        {
            throw new System.Exception("Offset and length combination goes beyond bounds of array.");
        }
        // Working on a copy keeps the in-place transform from altering the caller's array.
        byte[] buffer = new byte[length];
        Array.Copy(data, offset, buffer, 0, length);

        byte[] result = Process(buffer, forEncryption);

        if (state != StateFinalize)
        {
            throw new System.Security.Cryptography.CryptographicException("Invalid arguments");
        }

        if (!streamMode)
        {
            byte[] lengthBlock = new byte[8];
            // With 20 data bytes the remainder is 4, so 12 zero bytes are added.
            int remainder = (int)(dataLength % 16);
            if (remainder > 0)
            {
                byte[] padding = new byte[16 - remainder];
                mac.Update(padding, 0, padding.Length);
            }

            // Both lengths are byte counts, AAD first, each written as 8 little-endian bytes.
            WriteUInt64LittleEndian(lengthBlock, (ulong)aad.Length);
            mac.Update(lengthBlock, 0, lengthBlock.Length);
            WriteUInt64LittleEndian(lengthBlock, (ulong)dataLength);
            mac.Update(lengthBlock, 0, lengthBlock.Length);
        }

        mac.Final();

        if (forEncryption)
        {
            // An existing tag array is filled, not replaced, so it must hold at least tagBits / 8
            // bytes (16 for 128 bits).
            if (tag == null)
            {
                tag = new byte[tagBits / 8];
            }
            Array.Copy(mac.GetResult(), 0, tag, 0, tagBits / 8);
        }
        else
        {
            if (expectedTag == null || expectedTag.Length == 0)
            {
                throw new System.Security.Cryptography.CryptographicException("tag not exists.");
            }

            // This comparison takes the same time whatever the bytes are. A tag of a different
            // length than tagBits / 8 bytes never matches.
            if (!System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(expectedTag, mac.GetResult().AsSpan(0, tagBits / 8)))
            {
                throw new MailException(2001, "Failed to decrypt: invalid cipher/tag.");
            }
        }
        // Reached only on success; a tag mismatch throws first and leaves state at StateFinalize.
        state = StateInitial;	// initialize complete
        dataLength = 0;

        return result;
    }

    private static void WriteUInt64LittleEndian(byte[] buffer, ulong value)
    {
        // The low 32 bits come from value and the high 32 from high, so 0x0000000100000002 becomes
        // 02 00 00 00 01 00 00 00.
        int high = (int)(value >> 32);
        if (buffer == null || buffer.Length < 8)
        {
            buffer = new byte[8];
        }
        for (int i = 0; i < 4; i++)
        {
            buffer[i] = (byte)(value >> (8 * i));
        }
        for (int j = 0; j < 4; j++)
        {
            buffer[4 + j] = (byte)(high >> (8 * j));
        }
    }
} // GcmMode
} // KerberosClient
