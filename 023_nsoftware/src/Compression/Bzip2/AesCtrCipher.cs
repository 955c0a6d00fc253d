/*
 * Produces an AES counter-mode keystream and XORs it over data in place. Each keystream block is
 * the encryption of a 16-byte counter that starts at 1 and is incremented after every block.
 * Encrypting and decrypting are therefore the same call, and data must pass through it in stream
 * order.
 */
using System;

namespace Compression.Bzip2{
    internal sealed class AesCtrCipher
    {
       	internal System.Security.Cryptography.SymmetricAlgorithm Algorithm = null;
        	internal System.Security.Cryptography.ICryptoTransform Encryptor = null;
       	internal byte[] CounterBlock = new byte[16];
        	internal int BlockSize = 16;

    		public AesCtrCipher(byte[] key) {
        			Algorithm = Bj.h("aes");
        			Bj.U(Algorithm, System.Security.Cryptography.CipherMode.ECB);
        			Encryptor = Algorithm.CreateEncryptor(key, new byte[BlockSize]);
        			for (int i=1; i<CounterBlock.Length; i++) CounterBlock[i] = 0;
        			CounterBlock[0] = 1;
    		}

    		public int GetBlockSize()
    		{
        			return BlockSize;
    		}

    		/// <summary>
    		/// Treats CounterBlock as a little-endian number: byte 0 is incremented first, and the
    		/// carry moves up only when a byte wraps to zero, so {255,0,...} becomes {0,1,...}.
    		/// </summary>
    		private void IncrementCounter() {
        			for(int i = 0; i < CounterBlock.Length ; i++) {
            				CounterBlock[i] = (byte) ((CounterBlock[i] + 1) & 0xFF);
            				if (CounterBlock[i] != 0)
                				return;
            		}
    		}

    		public byte[] NextKeyStream() {
        			byte[] b = new byte[CounterBlock.Length];
        			Encryptor.TransformBlock(CounterBlock, 0, 16, b, 0);
        			IncrementCounter();
        			return b; 
    		}

    		public void Transform(byte[] data) {
        			TransformBytes(data, 0, data.Length);
    		}

    		public void TransformBytes(byte[] data, int offset, int count) {
        			// Only whole 16-byte blocks are accepted, and any other count throws before a
        			// keystream block is used; any failure inside the loop is rethrown as
        			// IOException.
        			if ((count % BlockSize) != 0) throw new System.IO.IOException("EncryptData: Block size mismatch.");
        			try {
        				while (count > 0) {
            					byte[] xorb = NextKeyStream();
            					for(int i = 0; i < xorb.Length; i++) data[offset + i] ^= xorb[i];
            					offset += BlockSize;
            					count -= BlockSize;
        				}
        			} catch(System.Exception) { throw new System.IO.IOException("EncryptData: Unable to encrypt data.");}
    		}        
    }// AesCtrCipher
}
