/*
 * Computes an AES-based CMAC tag. Update checks the algorithm name and key length, sets up an ECB
 * cipher without padding, resets state and derives two subkeys. UpdateRange chains full blocks
 * through chainValue and holds the most recent block of up to 16 bytes in buffer. With final set,
 * it masks that block with a subkey and encrypts it into digest. Read GetDigest before
 * CompleteDigest, because CompleteDigest empties digest.
 */
using System;
using System.Security.Cryptography;
namespace CertificateTools
{
	internal class AesCmac : IMessageDigest
	{
		private static readonly int BlockSize = 16;
		private static byte Rb = 135;
		private byte[] digest = new byte[0];
		private byte[] chainValue = new byte[BlockSize];
		private byte[] buffer = new byte[BlockSize];
		private BlockCipher cipher;
		private ICryptoTransform encryptor;
		private byte[] subkey1;
		private byte[] subkey2;
		private int bufferedCount;
		public void Update(string algorithm, byte[] key) 
		{
			if (!algorithm.Equals("AESCMAC")) 
			{
				throw new CryptographicException("Unsupported CMAC algorithm.");
			}
			if (key.Length != 16 && key.Length != 24 && key.Length != 32) 
			{
				throw new CryptographicException("AES CMAC requires 16, 24, or 32 byte key.");
			}
			cipher = new AesCipher();
			cipher._lHb(key);
			cipher.Mode = CipherMode.ECB;
			cipher.Padding = PaddingMode.None;
			Reset();
			subkey1 = new byte[16];
			subkey2 = new byte[16];
			GenerateSubkeys();
		}
		public void CompleteDigest() 
		{
			Reset();
		}
		public void UpdateRange(byte[] data, int offset, int count, bool final) 
		{
			// Tops up a partly filled buffer, which is encrypted only if more input follows, so a
			// block that ends the message waits for final handling; e.g. 10 buffered plus 10 new
			// fills it with 6, processes it, and leaves 4.
			if (bufferedCount > 0 && count > 0) 
			{
				int num = ((bufferedCount + count < BlockSize) ? count : (BlockSize - bufferedCount));
				Array.Copy(data, offset, buffer, bufferedCount, num);
				offset += num;
				count -= num;
				bufferedCount += num;
				if (count > 0) 
				{
					ProcessBlock(buffer, 0, BlockSize);
					bufferedCount = 0;
				}
			}
			if (count > BlockSize) 
			{
				// (count - 1) / 16 always leaves 1 to 16 bytes unprocessed; 32 bytes process one
				// block and keep 16.
				int num = (count - 1) / BlockSize;
				for (int i = 0; i < num; i++) 
				{
					ProcessBlock(data, offset, BlockSize);
					offset += BlockSize;
					count -= BlockSize;
				}
			}
			if (count > 0) 
			{
				Array.Copy(data, offset, buffer, 0, count);
				bufferedCount = count;
			}
			if (final) 
			{
				ProcessFinalBlock(buffer, 0, bufferedCount);
			}
		}
		public byte[] GetDigest() 
		{
			return digest;
		}
		private void Reset() 
		{
			digest = new byte[0];
			chainValue = new byte[BlockSize];
			buffer = new byte[BlockSize];
			bufferedCount = 0;
			// A fresh encryptor and a zeroed chainValue start a new chain with the same key.
			encryptor = cipher.CreateEncryptor();
		}
		private void GenerateSubkeys() 
		{
			byte[] array = new byte[BlockSize];
			byte[] array2;
			ICryptoTransform cryptoTransform = cipher.CreateEncryptor();
			try 
			{
				array2 = cryptoTransform.TransformFinalBlock(array, 0, BlockSize);
			}
			catch (Exception ex) 
			{
				throw new CryptographicException(ex.ToString());
			}
			// ShiftLeft returns the bit shifted out of the top; when it is set, Rb is folded into
			// the last byte.
			if (ShiftLeft(array2, 0, subkey1) != 0) 
			{
				subkey1[BlockSize - 1] ^= Rb;
			}
			if (ShiftLeft(subkey1, 0, subkey2) != 0) 
			{
				subkey2[BlockSize - 1] ^= Rb;
			}
		}
		private void ProcessBlock(byte[] data, int offset, int count) 
		{
			byte[] array = new byte[BlockSize];
			Array.Copy(data, offset, array, 0, count);
			XorInto(array, chainValue);
			try 
			{
				encryptor.TransformBlock(array, 0, BlockSize, chainValue, 0);
			}
			catch (Exception ex) 
			{
				throw new CryptographicException(ex.ToString());
			}
		}
		private void ProcessFinalBlock(byte[] data, int offset, int count) 
		{
			byte[] array = new byte[BlockSize];
			Array.Copy(data, offset, array, 0, count);
			// A full last block uses subkey1; a shorter one, including an empty message, gets a
			// 128 byte after the data, zero fill and subkey2.
			if (count == BlockSize) 
			{
				XorInto(array, subkey1);
			}
			else 
			{
				array[count] = 128;
				XorInto(array, subkey2);
			}
			XorInto(array, chainValue);
			try 
			{
				digest = encryptor.TransformFinalBlock(array, 0, BlockSize);
			}
			catch (Exception ex) 
			{
				throw new CryptographicException(ex.ToString());
			}
		}
		private static int ShiftLeft(byte[] input, int offset, byte[] output) 
		{
			int num = 0;
			// Runs from the last byte to the first so each byte takes the top bit of the byte
			// after it; input 0x80 00… gives 0x00 00… and returns 1.
			for (int i = 15; i >= 0; i--) 
			{
				int num2 = input[offset + i] & 255;
				output[i] = (byte)(num2 << 1 | num);
				num = (num2 >> 7 & 1);
			}
			return num;
		}
		private static void XorInto(byte[] target, byte[] source) 
		{
			for (int i = 0; i < target.Length; i++) 
			{
				target[i] ^= source[i];
			}
		}
	}
}
