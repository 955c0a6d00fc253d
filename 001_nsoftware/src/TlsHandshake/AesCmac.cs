using System;
using System.Security.Cryptography;

namespace TlsHandshake
{
	// computes AES-CMAC message authentication codes
	// https://en.wikipedia.org/wiki/CMAC
	// http://csrc.nist.gov/publications/nistpubs/800-38B/SP_800-38B.pdf

	class AesCmac : IStreamAdapter
	{
		// byte size of block cipher
		private static readonly int BlockSize = 16;
		// byte value used when deriving the subkeys
		private static byte Rb = (byte)0x87;
		// cipher algoritm
		private BlockCipherBase _cipher;
		// current encryptor
		private System.Security.Cryptography.ICryptoTransform _encryptor;
		// subkeys derived from the cipher key
		private byte[] _subkey1;
		private byte[] _subkey2;
		private int _bufferLength;
		private byte[] _mac = new byte[0];
		private byte[] _lastBlock = new byte[BlockSize];
		private byte[] _buffer = new byte[BlockSize];

		// constructor
		public AesCmac() {}

		// supporting members

		public void WriteEntry(string algorithm, byte[] key) {
			// verify proper CMAC method
			if(!algorithm.Equals("AESCMAC"))
				throw new CryptographicException("Unsupported CMAC algorithm.");

			// verify proper key length
			if(key.Length != 16 && key.Length != 24 && key.Length != 32)
				throw new CryptographicException("AES CMAC requires 16, 24, or 32 byte key.");

			// get AES
			_cipher = new AesCipher();
			_cipher.SetKey(key);
			// Chaining and padding are done by hand, so the cipher must not add its own.
			_cipher.Mode = CipherMode.ECB;
			_cipher.Padding = PaddingMode.None;
			// init AES encryption with 0s
			Reset();

			// init buffers
			_subkey1 = new byte[BlockSize];
			_subkey2 = new byte[BlockSize];

			// set subkeys
			GenerateSubkeys();
		}

		// reset the hash
		public void Finish()
		{
			// init hash values
			Reset();
		}

		// appends data to the MAC
		public void WriteBlock(byte[] data, int offset, int count, bool isFinal) {
			// A filled buffer is pushed only when more bytes follow, so a full final block still
			// reaches the subkey 1 path.
			if(_bufferLength > 0 && count > 0) {
				int n = _bufferLength + count >= BlockSize ? BlockSize - _bufferLength : count;
				System.Array.Copy(data, offset, _buffer, _bufferLength, n);
				offset   += n;
				count	-= n;
				_bufferLength += n;
				// not done with buffer
				if(count > 0) {
					// push buffer
					ProcessBlock(_buffer, 0, BlockSize);
					_bufferLength = 0;
				}
			}

			if(count > BlockSize) {
				// (count - 1) keeps at least one byte back, so the last block always waits for
				// ProcessFinalBlock; e.g. count 32 gives 1 block now and 16 bytes buffered.
				var blkCnt = (count - 1) / BlockSize;
				for(var i = 0; i < blkCnt; i++) {
					ProcessBlock(data, offset, BlockSize);
					offset += BlockSize;
					count -= BlockSize;
				}
			}

			if(count > 0) {
				System.Array.Copy(data, offset, _buffer, 0, count);
				_bufferLength = count;
			}

			// With no data written, this pads an empty block to 0x80 and uses subkey 2.
			if(isFinal) {
				// push what's left to encrypt
				ProcessFinalBlock(_buffer, 0, _bufferLength);
			}
		}

		// returns data hash
		public byte[] ReadBuffer() {
			// Empty until a final write; Reset swaps in a new array, so a returned code is kept.
			return _mac;
		}

		// init to new state
		private void Reset() {
			// reset buffers
			_mac = new byte[0];
			_lastBlock = new byte[BlockSize];
			_buffer = new byte[BlockSize];
			_bufferLength = 0;
			// encryptor must be created anew for each usage
			_encryptor = _cipher.CreateEncryptor();
		}

		// derive the two subkeys
		private void GenerateSubkeys() {
			byte[] zero = new byte[BlockSize];
			byte[] k0;
			ICryptoTransform aes = _cipher.CreateEncryptor();
			try {
				k0 = aes.TransformFinalBlock(zero, 0, BlockSize);
			} catch(System.Exception ex) {
				throw new CryptographicException(ex.ToString());
			}
			// Doubling in GF(2^128): if the top bit falls out, Rb is XORed into the low byte;
			// subkey 2 doubles subkey 1.
			if(ShiftLeft(k0, 0, _subkey1) != 0) 
				_subkey1[BlockSize-1] ^= Rb;
			if(ShiftLeft(_subkey1, 0, _subkey2) != 0)
				_subkey2[BlockSize-1] ^= Rb;
		}

		// encrypt current block and update output
		private void ProcessBlock(byte[] data, int offset, int count) {
			byte[] b = new byte[BlockSize];
			System.Array.Copy(data, offset, b, 0, count);

			// XOR previous encrypted block with this one
			Xor(b, _lastBlock);
			// encrypt this block, so next pass will XOR with it
			try {
				// Output goes straight into _lastBlock, so ECB plus this XOR gives CBC chaining
				// from a zero start.
				_encryptor.TransformBlock(b, 0, BlockSize, _lastBlock, 0);
			} catch(System.Exception ex) {
				throw new CryptographicException(ex.ToString());
			}
		}

		// handle final block
		private void ProcessFinalBlock(byte[] data, int offset, int count) {
			byte[] b = new byte[BlockSize];
			System.Array.Copy(data, offset, b, 0, count);

			// determine XOR behavior
			if(count == BlockSize)
				// if full block, use first value
				Xor(b, _subkey1);
			else {
				// partial block
				// padding
				b[count] = 0x80;
				Xor(b, _subkey2);
			}

			// XOR previous encrypted block with this one
			Xor(b, _lastBlock);

			// encrypt this block one last time, store in _mac
			try {
				_mac = _encryptor.TransformFinalBlock(b, 0, BlockSize);
			} catch(System.Exception ex) {
				throw new CryptographicException(ex.ToString());
			}
		}

		// shifts a block left by one bit into outV, returning
		// the bit shifted out
		private static int ShiftLeft(byte[] data, int offset, byte[] outV) {
			int inV = 0;
			for(int i = BlockSize-1; i >= 0; i--) {
				int v = data[offset+i] & 0xff;
				outV[i] = (byte)((v << 1) | inV);
				inV = (v >> 7) & 1;
			}
			return inV;
		}

		// XORs the second byte array into the first one in place
		private static void Xor(byte[] target, byte[] source) {
			for(int i = 0; i < target.Length; i++)
				target[i] ^= source[i];
		}
	}
}
