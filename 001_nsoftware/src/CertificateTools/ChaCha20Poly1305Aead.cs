/*
 * Encrypts or decrypts with ChaCha20Cipher and authenticates the result with a one-time
 * authenticator. The first Process call derives the MAC key from the keystream block at the
 * initial counter and absorbs the padded AAD, moving _state from StateInitial through StateAad to
 * StateData. Later Encrypt or Decrypt calls stream data, and ProcessRange closes the message
 * through DoFinal, which appends the lengths and produces or checks the tag. Key, nonce and AAD
 * must be set through Configure before the first call.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools
{
	internal class ChaCha20Poly1305Aead
	{
		private const int StateInitial = 0;
		private const int StateAad = 1;
		private const int StateData = 2;
		/// <summary>
		/// StateData means the MAC key is set and the AAD absorbed; DoFinal returns it to
		/// StateInitial.
		/// </summary>
		private int _state;
		/// <summary>
		/// Total data bytes across the Encrypt and Decrypt calls and the final chunk, used for the
		/// padding and the length block.
		/// </summary>
		private long _dataLength;
		private ChaCha20Cipher _cipher = new ChaCha20Cipher();
		private OneTimeAuthenticator _mac = new OneTimeAuthenticator();
		private byte[] _aad;
		private byte[] _nonce;
		private byte[] _key;
		private long _initialCounter;
		private int _counterMode;
		private bool _authDisabled;
		private bool _encrypting = true;
		private byte[] _tag = new byte[16];
		private int _tagBits = 128;
		public ChaCha20Poly1305Aead()
		{
			this.ResetState();
		}
		public int ResetState()
		{
			this._cipher.Reset();//reset cipher
			this._mac.ResetState();//reset buffer
			this._state = StateInitial;
			this._dataLength = 0L;
			this._encrypting = true;
			this._tag = new byte[16];
			this._tagBits = 128;
			this._aad = null;
			this._nonce = null;
			this._key = null;
			this._initialCounter = 0L;
			this._authDisabled = false;
			return 0;
		}
		public byte[] GetTag()
		{
			return this._tag;
		}
		public void SetTag(byte[] tag)
		{
			this._tag = tag;
		}
		public bool IsAuthenticationDisabled()
		{
			return this._authDisabled;
		}
		public void SetAuthenticationDisabled(bool disabled)
		{
			this._authDisabled = disabled;
		}
		public void SetCounterMode(int mode)
		{
			this._counterMode = mode;
		}
		public int GetCounterMode()
		{
			return this._counterMode;
		}
		/// <summary>
		/// Stores the parameters and reinitializes the MAC without touching _state; SetParameters
		/// instead resets the cipher, the MAC, the length and the state, but not the key.
		/// </summary>
		public void Configure(byte[] key, byte[] nonce, byte[] aad, byte[] tag, int tagBits, long counter, bool encrypting)
		{
			this._key = key;
			this._nonce = nonce;
			this._aad = aad;
			this._tag = tag;
			this._tagBits = tagBits;
			this._initialCounter = counter;
			this._encrypting = encrypting;
			this._mac.Reinitialize();
		}
		public void SetParameters(byte[] nonce, byte[] aad, byte[] tag, int tagBits)
		{
			this._nonce = nonce;
			this._aad = aad;
			this._tag = tag;
			this._tagBits = tagBits;
			this._cipher.Reset();
			this._mac.ResetState();
			this._dataLength = 0L;
			this._state = StateInitial;
		}
		/// <summary>
		/// Records the direction in _encrypting, which ProcessRange later uses to decide between
		/// producing and checking the tag.
		/// </summary>
		public byte[] Encrypt(byte[] data)
		{
			data = this.Process(data, true);
			this._encrypting = true;
			return data;
		}
		public byte[] Decrypt(byte[] data)
		{
			data = this.Process(data, false);
			this._encrypting = false;
			return data;
		}
		public byte[] ProcessRange(byte[] data, int offset, int length)
		{
			return this.DoFinal(data, offset, length, this._tag, this._encrypting);
		}
		/// <summary>
		/// Encrypting 64 zero bytes uses one whole keystream block as the MAC key, so data that
		/// follows starts at the next block; counter 0 keys the MAC and data begins at block 1.
		/// </summary>
		private void InitMac(byte[] key, byte[] nonce, long counter, int mode)
		{
			byte[] macKey = new byte[64];
			this._cipher.SetKeyAndNonce(key, nonce, counter, mode);
			this._cipher.ApplyKeystream(macKey);
			this._mac.SetKey(macKey);
			this._state = StateInitial;
		}
		private void ProcessAad(byte[] aad)
		{
			int remainder = aad.Length % 16;
			this._mac.UpdateRange(aad, 0, aad.Length);
			// Padding to a 16-byte boundary is skipped when authentication is disabled; 20 AAD
			// bytes, for example, get 12 zero bytes.
			if (remainder > 0 && !this._authDisabled)//go to fill 16 bytes
			{
				byte[] padding = new byte[16 - remainder];
				this._mac.UpdateRange(padding, 0, padding.Length);
			}
			this._state = StateAad;
		}
		/// <summary>
		/// Both directions feed the ciphertext to the MAC: encryption applies the keystream first,
		/// and decryption MACs the bytes before decrypting them in place.
		/// </summary>
		private byte[] Process(byte[] data, bool encrypt)
		{
			if (this._state != StateData)
			{
				this.InitMac(this._key, this._nonce, this._initialCounter, this._counterMode);
				this.ProcessAad(this._aad);
			}
			if (this._state == StateAad)
			{
				this._state = StateData;
			}
			if (this._state != StateData)
			{
				throw new CryptographicException("Invalid arguments.");
			}
			if (data == null)
			{
				data = new byte[0];
			}
			this._dataLength += data.Length;
			if (encrypt)
			{
				this._cipher.ApplyKeystream(data);
				this._mac.UpdateRange(data, 0, data.Length);
			}
			else
			{
				this._mac.UpdateRange(data, 0, data.Length);
				this._cipher.ApplyKeystream(data);
			}
			return data;
		}
		private byte[] DoFinal(byte[] data, int offset, int length, byte[] tag, bool encrypt)
		{
			if (offset + length > data.Length)
			{
				throw new Exception("Offset and length combination goes beyond bounds of array.");
			}
			byte[] chunk = new byte[length];
			Array.Copy(data, offset, chunk, 0, length);
			byte[] output = this.Process(chunk, encrypt);
			if (this._state != StateData)
			{
				throw new CryptographicException("Invalid arguments");
			}
			if (!this._authDisabled)
			{
				byte[] lengthBytes = new byte[8];
				// Pads the data to 16 bytes, then appends the AAD and data lengths as 8-byte
				// little-endian values; 20 AAD bytes and 30 data bytes add 2 padding bytes, then
				// 14 00… and 1E 00….
				int remainder = (int)(this._dataLength % 16L);
				if (remainder > 0)
				{
					byte[] padding = new byte[16 - remainder];
					this._mac.UpdateRange(padding, 0, padding.Length);
				}
				WriteLength(lengthBytes, (ulong)this._aad.Length);
				this._mac.UpdateRange(lengthBytes, 0, lengthBytes.Length);
				WriteLength(lengthBytes, (ulong)this._dataLength);
				this._mac.UpdateRange(lengthBytes, 0, lengthBytes.Length);
			}
			this._mac.Finish();
			if (encrypt)
			{
				if (this._tag == null)
				{
					this._tag = new byte[this._tagBits / 8];
				}
				// Only the first tagBits/8 bytes of the MAC output are kept, which is 16 for the
				// default 128 bits.
				System.Buffer.BlockCopy(this._mac.GetTag(), 0, this._tag, 0, this._tagBits / 8);
			}
			else
			{
				if (tag == null || tag.Length == 0)
				{
					throw new CryptographicException("tag not exists.");
				}
				// A mismatch raises NativeException 2001, and the decrypted chunk is not returned.
				if (!StringUtil._zOC(tag, StringUtil.CopyRange(this._mac.GetTag(), 0, this._tagBits / 8)))
				{
					throw new NativeException(2001, "Failed to decrypt: invalid cipher/tag.");
				}
			}
			// Back in StateInitial, the next Process call derives the MAC key again from the
			// initial counter.
			this._state = StateInitial;
			this._dataLength = 0L;
			return output;
		}

		//writes a length as 8 little-endian bytes
		private static void WriteLength(byte[] buffer, ulong value)
		{
			// The low four bytes come from value and the next four from its upper 32 bits, so 300
			// gives 2C 01 00 00 00 00 00 00.
			int high = (int)(value >> 32);
			if (buffer == null || buffer.Length < 8)
			{
				buffer = new byte[8];
			}
			for (int i = 0; i < 4; i++)
			{
				buffer[i] = (byte)(value >> 8 * i);
			}
			for (int i = 0; i < 4; i++)
			{
				buffer[4 + i] = (byte)(high >> 8 * i);
			}
		}
	}
}
