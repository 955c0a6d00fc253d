/*
 * Runs a block transform that subclasses supply through ProcessRegister, in several chaining
 * modes. Every mode works on the shared register _gfD of _v6b bytes, and _LIB holds the feedback
 * or counter value between calls. TransformFinalBlock chooses the path: the _ulC flag selects
 * EncryptEcb, CTS selects EncryptCts, and the other modes run through _C2C before padding is
 * checked and stripped.
 */
using System;
using System.Security.Cryptography;

namespace App.Cryptography {
	internal abstract class CtsBlockTransform : BlockCipherTransform {
		/// <summary>
		/// Must transform _gfD in place; every caller reads the result back from it.
		/// </summary>
		protected abstract void ProcessRegister();
		protected CtsBlockTransform(byte[] key, int keyOffset, int keyLength, CipherMode mode, PaddingMode padding, int feedbackSize) : base(key, keyOffset, keyLength, mode, padding, feedbackSize) { }
		protected override void EncryptCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			while (count > 0) {
				Array.Copy(input, inputOffset, _gfD, 0, _v6b);
				inputOffset += _v6b;
				ProcessRegister();
				Array.Copy(_gfD, 0, output, outputOffset, _v6b);
				outputOffset += _v6b;
				count -= _v6b;
			}
		}
		protected override void DecryptCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			while (count > 0) {
				Array.Copy(input, inputOffset, _gfD, 0, _v6b);
				ProcessRegister();
				for (int i = 0; i < _v6b; i++) {
					// Each _LIB byte is used for the XOR before it is replaced by the ciphertext
					// byte, so the next block chains on this one.
					_gfD[i] ^= _LIB[i];
					_LIB[i] = input[inputOffset++];
				}
				Array.Copy(_gfD, 0, output, outputOffset, _v6b);
				outputOffset += _v6b;
				count -= _v6b;
			}
		}
		protected override void EncryptOfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			Array.Copy(_LIB, 0, _gfD, 0, _v6b);
			while (count > 0) {
				ProcessRegister();
				// A short last chunk is allowed: 20 bytes on a 16-byte block run as 16, then 4.
				int chunk = Math.Min(count, _v6b);
				for (int i = 0; i < chunk; i++) output[outputOffset++] = (byte)(_gfD[i] ^ input[inputOffset++]);
				count -= chunk;
			}
			// Storing the register lets a later call continue the same keystream.
			Array.Copy(_gfD, 0, _LIB, 0, _v6b);
		}
		protected override void EncryptCfb8(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			Array.Copy(_LIB, 0, _gfD, 0, _v6b);
			byte[] register = new byte[_v6b];
			while (count > 0) {
				Array.Copy(_gfD, 0, register, 0, _v6b);
				ProcessRegister();
				output[outputOffset++] = (byte)(_gfD[0] ^ input[inputOffset++]);
				count--;
				// Sets the last byte first because the copy below fills only indices 0 to _v6b-2,
				// which shifts the register left by one byte.
				_gfD[_v6b - 1] = output[outputOffset - 1];
				Array.Copy(register, 1, _gfD, 0, _v6b - 1);
			}
			Array.Copy(_gfD, 0, _LIB, 0, _v6b);
		}
		protected override void DecryptCfb8(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			Array.Copy(_LIB, 0, _gfD, 0, _v6b);
			byte[] register = new byte[_v6b];
			while (count > 0) {
				Array.Copy(_gfD, 0, register, 0, _v6b);
				ProcessRegister();
				byte value = (byte)(_gfD[0] ^ input[inputOffset]);
				_gfD[_v6b - 1] = input[inputOffset++];
				output[outputOffset++] = value; count--;
				Array.Copy(register, 1, _gfD, 0, _v6b - 1);
			}
			Array.Copy(_gfD, 0, _LIB, 0, _v6b);
		}
		protected override void DecryptCfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			Array.Copy(_LIB, 0, _gfD, 0, _v6b);
			while (count > 0) {
				ProcessRegister();
				int chunk = Math.Min(count, _v6b);
				for (int i = 0; i < chunk; i++) {
					byte value = (byte)(_gfD[i] ^ input[inputOffset]);
					// Feeds the ciphertext byte back into the register for the next
					// ProcessRegister call.
					_gfD[i] = input[inputOffset++];
					output[outputOffset++] = value;
					count--;
				}
			}
			Array.Copy(_gfD, 0, _LIB, 0, _v6b);
		}
		protected override void EncryptEcb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			// Resizes _gfD to exactly count bytes so the whole input sits in the register for a
			// single ProcessRegister call.
			if (_gfD == null || _gfD.Length != count) _gfD = new byte[count];
			Array.Copy(input, inputOffset, _gfD, 0, count); ProcessRegister();
			Array.Copy(_gfD, 0, output, outputOffset, count);
		}
		protected override byte[] EncryptCts(byte[] input, int inputOffset, int count) {
			byte[] buffer = new byte[count + _r6A];
			int written = _7oE(input, inputOffset, count, buffer, 0);
			if (_r6A <= _v6b) throw new Exception("CTS require the cipher text to be longer than one block.");
			byte[] savedIv = new byte[_v6b];
			Array.Copy(_LIB, 0, savedIv, 0, _v6b);
			// Puts the _MOB bytes after its first block into _LIB, zero-filled, for the first
			// DecryptCbc. This needs _r6A to be at most 2*_v6b. With _v6b 16 and _r6A 20, that is
			// 4 bytes and 12 zeros.
			Array.Copy(_MOB, _v6b, _LIB, 0, _r6A - _v6b);
			for (int n = _r6A - _v6b; n < _v6b; n++) _LIB[n] = 0;
			byte[] firstBlock = new byte[_v6b];
			DecryptCbc(_MOB, 0, _v6b, firstBlock, 0);
			// DecryptCbc changed _LIB, so it is restored before the second block.
			Array.Copy(savedIv, 0, _LIB, 0, _v6b);
			byte[] lastBlock = new byte[_v6b];
			Array.Copy(_MOB, _v6b, lastBlock, 0, _r6A - _v6b);
			Array.Copy(firstBlock, _r6A - _v6b, lastBlock, _r6A - _v6b, 2 * _v6b - _r6A);
			byte[] secondBlock = new byte[_v6b];
			DecryptCbc(lastBlock, 0, _v6b, secondBlock, 0);
			byte[] result = new byte[written + _r6A];
			Array.Copy(buffer, 0, result, 0, written);
			Array.Copy(secondBlock, 0, result, written, secondBlock.Length);
			// Appends only the first _r6A - _v6b bytes of firstBlock, so the result holds written
			// + _r6A bytes.
			Array.Copy(firstBlock, 0, result, written + secondBlock.Length, _r6A - _v6b);
			return result;
		}
		protected override void EncryptCtr(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			while (count > 0) {
				Array.Copy(_LIB, 0, _gfD, 0, _v6b);
				ProcessRegister();
				int chunk = _v6b;
				if (count < _v6b) chunk = count;
				for (int i = 0; i < chunk; i++) output[outputOffset++] = (byte)(_gfD[i] ^ input[inputOffset++]);
				count -= chunk;
				// _LIB changes only here, because each block transforms a copy of it.
				_ZNC(_LIB);
			}
		}
		public virtual void UpdateState(byte[] first, byte[] second, byte[] third, int value) { }
		public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
			if (inputOffset + count > input.Length) throw new Exception("Offset and length combination goes beyond bounds of array.");
			byte[] output;
			if (_ulC) {
				byte[] block = new byte[count];
				EncryptEcb(input, inputOffset, count, block, 0);
				return block;
			}
			if (_yUe == CipherMode.CTS) return EncryptCts(input, inputOffset, count);
			// Only OFB, and CFB without padding, accept lengths that are not a multiple of _v6b.
			if (_yUe != CipherMode.OFB) if (_yUe != CipherMode.CFB || _lEd != PaddingMode.None) if (count % _v6b != 0) throw new Exception("Length must be a multiple of InputBlockSize.");
			output = new byte[count];
			_C2C(input, inputOffset, count, output, 0);
			if (_yUe != CipherMode.OFB) {
				int padLength = 0;
				switch (_lEd) {
					case PaddingMode.PKCS7:
					case PaddingMode.ANSIX923:
					case PaddingMode.ISO10126:
						padLength = output[output.Length - 1];
						// The last byte is the pad length and must lie between 1 and _v6b.
						if (padLength == 0 || padLength > _v6b || padLength > output.Length) throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
						if (_lEd != PaddingMode.ISO10126) {
							byte expected = _lEd == PaddingMode.PKCS7 ? (byte)padLength : (byte)0;
							int mismatch = 0;
							// Every pad byte but the last is checked before deciding. With PKCS7
							// and a last byte of 3, the two bytes before it must also be 3.
							// ISO10126 bytes are not checked.
							for (int i = output.Length - padLength; i < output.Length - 1; i++) mismatch |= output[i] ^ expected;
							if (mismatch != 0) throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
						}
						break;
					// Counts trailing zero bytes, so an all-zero output trims to empty.
					case PaddingMode.Zeros:
						while (output.Length > padLength && output[output.Length - (1 + padLength)] == 0) padLength++;
						break;
				}
				// PaddingMode.None leaves padLength at 0, so nothing is trimmed.
				if (padLength < 0 || padLength > output.Length) throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
				if (padLength > 0) {
					byte[] trimmed = new byte[output.Length - padLength];
					Array.Copy(output, 0, trimmed, 0, trimmed.Length);
					output = trimmed;
				}
			}
			return output;
		}
	}
}
