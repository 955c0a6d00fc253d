using System;
using System.IO.Compression;
using System.Security.Cryptography;

namespace TlsHandshake {
	/// <summary>	Implements the CCM (Counter with CBC-MAC) mode.  	</summary>
	///
	/// <remarks>	Implementation is based on RFC 3610.  Keys from 128 to 256 bits may be used.	</remarks>

	
	internal class CcmCore:CcmAlgorithm {
		private const int N_BLOCK_SIZE = 16;

		/* Constructor */
		public CcmCore() {}

		
		internal static void ProcessCcm( CcmAlgorithm.CcmParameters parameters, byte[] data, int cbOffset, int cbData, bool encryptFlag) {
			if(parameters.Nonce == null || parameters.Nonce.Length < 7 || parameters.Nonce.Length > 13) {
				throw new CryptographicException("Invalid nonce.");
			}

			if(parameters.Tag == null || parameters.Tag.Length != parameters.TagSize) {
				throw new CryptographicException("Invalid parameter: tag.");
			} 

			// L is the size of the length field: 15 minus the nonce length. For example, a 13-byte
			// nonce gives L = 2 and data must stay below 65536 bytes. When L is 4 or more, no
			// limit is checked here.
			int L = 15 - parameters.Nonce.Length;

			if(L < 4 && cbData >= (1 << (8 * L))) {
				throw new CryptographicException("The data is too large.");
			}

			byte[] ctr1 = new byte[N_BLOCK_SIZE];
			ctr1[0] = (byte)((uint)(L - 1) & 7);

			Array.Copy(parameters.Nonce, 0, ctr1, 1, parameters.Nonce.Length);

			//Get a wrapper cipher
			AesCipher cipher = new AesCipher();
			cipher.SetKeyValue(parameters.Key);
			cipher.SetIvValue(ctr1);

			//Block cipher mode - Counter
			cipher.Mode = (CipherMode)6;
			cipher.Padding = PaddingMode.None;

		  	CbcMacEngine mac = new CbcMacEngine(new AesCipher(), parameters.Key);
			mac.Initialize();

			int offset = cbOffset;
			int blockSize = cipher.GetBlockSizeBits() / 8;

			if(encryptFlag) {
				ICryptoTransform ctrEncryptor = cipher.CreateEncryptor();
				byte[] ctr1_0 = ComputeCbcMac(parameters, mac, data, cbOffset, cbData);

				try {
					// Counter block 0 is used first, to encrypt the CBC-MAC, so the same encryptor
					// continues with counter 1 for the data. Changing this order shifts every
					// keystream block.
					ctrEncryptor.TransformBlock(ctr1_0, 0, ctr1_0.Length, ctr1_0, 0);
				}
				catch(Exception e) {
					throw new CryptographicException(e.ToString());
				}

				//The tag is the first tag bytes of ctr1_0
				Array.Copy(ctr1_0, 0, parameters.Tag, 0, parameters.TagSize);

				// Stops one block short of the end, so the last 1 to 16 bytes always go through
				// TransformFinalBlock. For example, 40 bytes give full blocks at 0 and 16 and an
				// 8-byte tail, and 32 bytes leave a 16-byte tail.
				for(; offset < (cbOffset + cbData) - blockSize; offset += blockSize) {
					try {
						ctrEncryptor.TransformBlock(data, offset, ctr1_0.Length, data, offset);
					}
					catch(Exception e) {
						throw new CryptographicException(e.ToString());
					}
				}

				byte[] encryptedBuff;

				if(cbData + cbOffset - offset > 0) {
					encryptedBuff = new byte[blockSize];
					Array.Copy(data, offset, encryptedBuff, 0, cbData + cbOffset - offset);
				}
				else {
					encryptedBuff = new byte[0];
				}

				try {
					encryptedBuff = ctrEncryptor.TransformFinalBlock(encryptedBuff, 0, encryptedBuff.Length);
				}
				catch(Exception e) {
					throw new CryptographicException(e.ToString());
				}

				Array.Copy(encryptedBuff, 0, data, offset, cbData + cbOffset - offset);

				return;
			}
			else {
				ICryptoTransform ctrDecryptor = cipher.CreateDecryptor();
				byte[] ctr1_0 = new byte[blockSize];
				byte[] T;
				bool authenticated;

				try {
					Array.Copy(parameters.Tag, 0, ctr1_0, 0, parameters.TagSize);

					// Decrypting the zero-padded tag with counter block 0 yields the expected MAC
					// in its first TagSize bytes.
					ctrDecryptor.TransformBlock(ctr1_0, 0, ctr1_0.Length, ctr1_0, 0);
					offset += ctrDecryptor.TransformBlock(data, cbOffset, cbData, data, cbOffset);
				
					int lastCount = cbData - offset + cbOffset;
					byte[] lastBlock = new byte[blockSize];

					Array.Copy(data, offset, lastBlock, 0, lastCount);
					Array.Copy(ctrDecryptor.TransformFinalBlock(lastBlock, 0, blockSize), 0, data, offset, lastCount);
				}
				catch(Exception e) {
					throw new CryptographicException(e.ToString());
				}

				// The MAC covers the plaintext, so it is recomputed only after the data has been
				// decrypted in place.
				T = ComputeCbcMac(parameters, mac, data, cbOffset, cbData);

				authenticated = true;

				for(int i = 0; i < parameters.TagSize; i++) {
					if(T[i] != ctr1_0[i]) {
						authenticated = false;
					}
				}

				if(!authenticated) {
					throw new CryptographicException("Failed to decrypt. Invalid Mac.");
				}
			}
		}

		/// <summary>	Computes the CBC-MAC over the CCM header, the associated data and the message.	</summary>
		///
		/// <param name="ccmp">  	CCM parameters holding key, nonce, associated data and tag size. 	</param>
		/// <param name="mac">	CBC-MAC engine to be used. 	</param>
		/// <param name="m">		message to be authenticated. 	</param>
		/// <param name="m_offset">		offset of the message. 	</param>
		/// <param name="m_len">		length of the message. 	</param>
		///
		/// <returns>	byte array containing the MAC. 	</returns>

		
		internal static byte[] ComputeCbcMac(CcmAlgorithm.CcmParameters ccmp, CbcMacEngine mac, byte[] m, int m_offset, int m_len) {
			// First authentication block
			byte[] B0 = new byte[N_BLOCK_SIZE];

			// Authenticator flags.
			bool adataPresent = (ccmp.AssociatedData != null) && (ccmp.AssociatedData.Length > 0);

			if(adataPresent) {
				B0[0] |= 0x40;
			}

			// Bits 3 to 5 hold (TagSize - 2) / 2 and bits 0 to 2 hold L - 1. With associated data,
			// a 16-byte tag and a 13-byte nonce, the byte is 0x40 | 0x38 | 0x01 = 0x79.
			B0[0] |= (byte)((((ccmp.TagSize - 2) / 2) & 7) << 3);
			B0[0] |= (byte)(((15 - ccmp.Nonce.Length) - 1) & 7);

			//Fill with nonce (n) information
			Array.Copy(ccmp.Nonce, 0, B0, 1, ccmp.Nonce.Length);
		
			int move = m_len;
			int off = 1;

			// Writes the message length big-endian at the end of B0; for example, 300 gives 0x01
			// 0x2C in the last two bytes.
			while(move > 0) {
				B0[B0.Length - off] = (byte)(move & 0xFF);        
				move >>= 8;
				off++;
			}

			mac.TransformBlock(B0, 0, B0.Length, null, 0);

			if(adataPresent) {
				int i;

				// Associated data shorter than 0xFF00 bytes gets a 2-byte length; longer data gets
				// 0xFF 0xFE and a 4-byte length.
				if (ccmp.AssociatedData.Length < (1 << 16) - (1 << 8))
				{
					i = 2;
					mac.UpdateByte((byte) (ccmp.AssociatedData.Length >> 8));
					mac.UpdateByte((byte) ccmp.AssociatedData.Length);
				}
				else {
					i = 6;
					mac.UpdateByte((byte) 0xFF);
					mac.UpdateByte((byte) 0xFE);
					mac.UpdateByte((byte) (ccmp.AssociatedData.Length >> 24));
					mac.UpdateByte((byte) (ccmp.AssociatedData.Length >> 16));
					mac.UpdateByte((byte) (ccmp.AssociatedData.Length >> 8));
					mac.UpdateByte((byte) ccmp.AssociatedData.Length);
				}

				mac.TransformBlock(ccmp.AssociatedData, 0, ccmp.AssociatedData.Length, null, 0);

				// Zero padding makes the length prefix plus the associated data fill whole blocks.
				// For example, 20 bytes give (2 + 20) % 16 = 6, so ten zero bytes follow.
				i = (i + ccmp.AssociatedData.Length) % N_BLOCK_SIZE;

				if(i != 0) {
					for (int j = i; j != N_BLOCK_SIZE; j++) {
						mac.UpdateByte(0);
					}
				}
			}

			mac.TransformFinalBlock(m, m_offset, m_len);
			return mac.Hash;
		}
	}
}
