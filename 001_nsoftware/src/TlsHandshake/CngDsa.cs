/*
 * Reads DSA key material out of a CNG key handle and signs or verifies hashes with it.
 * ExportParametersCore calls _5Rf when no key handle is open yet, then ReadKeyBlob exports the key
 * blob and parses it into _parameters, which GetCachedParameters later returns unchanged. SignHash
 * and VerifySignature need a non-zero _keyHandle and pass the caller's hash straight to the native
 * calls. Any non-zero native status from an export or a signing call goes through CheckError,
 * which always throws.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;

using TlsHandshake;

namespace TlsHandshake
{
	internal partial class CngDsa : CngAlgorithmBase, IDisposable
	{
		/// <summary>
		/// Cache of the last parsed key; ReadKeyBlob overwrites it on every export, so callers of
		/// GetCachedParameters see whatever the most recent export produced.
		/// </summary>
		private DSAParameters _parameters;

		public void ImportParameters(DSAParameters parameters)
		{
			_HwB(parameters);
		}

		~CngDsa()
		{
			_ygb(false);
		}

		public void Dispose()
		{
			_ygb(true);
			GC.SuppressFinalize(this);
		}

		public DSAParameters GetCachedParameters()
		{
			return _parameters;
		}

		public DSAParameters ExportParameters(int keySize)
		{
			return ExportParametersCore(keySize, true);
		}

		/// <summary>
		/// The parse writes into the field by reference, so the returned struct and the cache hold
		/// the same freshly read values.
		/// </summary>
		public DSAParameters ExportParametersCore(int keySize, bool includePrivate)
		{
			if (_keyHandle == IntPtr.Zero)
			{
				_5Rf(keySize);
			}
			ReadKeyBlob(includePrivate, ref this._parameters);
			return _parameters;
		}

		/// <summary>
		/// Uses the usual two-call export: the first call, with a null buffer, only reports the
		/// required size in size; the second fills a buffer of exactly that size.
		/// </summary>
		private void ReadKeyBlob(bool includePrivate, ref DSAParameters parameters)
		{
			uint status;

			int size = 0;
			string blobType = (includePrivate ? NCryptConstants._4kB : NCryptConstants._0sh);
			status = CngNativeMethods._PVA(_keyHandle, IntPtr.Zero, blobType, IntPtr.Zero, null, 0, out size, 0);
			if (status != 0)
			{
				CheckError(status);
			}
			byte[] blob = new byte[size];
			status = CngNativeMethods._PVA(_keyHandle, IntPtr.Zero, blobType, IntPtr.Zero, blob, blob.Length, out size, 0);
			if (status != 0)
			{
				CheckError(status);
			}
			// Starts from an empty struct so fields that this blob layout lacks, such as X in a
			// public blob, stay null.
			parameters = default(DSAParameters);
			string keyType = "";
			int offset = 0;
			bool isVersion2 = false;
			// The first four bytes select the layout: two magics mean the version 1 layout and two
			// mean version 2, each pair split into public and private; any other magic throws.
			if (ByteBuffer.RangeEquals(blob, 0, NCryptConstants._5lh, offset, 4))
			{
				keyType = NCryptConstants._0sh;
			}
			else if (ByteBuffer.RangeEquals(blob, 0, NCryptConstants._MEc, offset, 4))
			{
				keyType = NCryptConstants._4kB;
			}
			else if (ByteBuffer.RangeEquals(blob, 0, NCryptConstants._gII, offset, 4))
			{
				isVersion2 = true;
				keyType = NCryptConstants._0sh;
			}
			else
			{
				if (!ByteBuffer.RangeEquals(blob, 0, NCryptConstants._O3b, offset, 4))
				{
					throw new MailException("Specified DSA keys are invalid.");
				}
				isVersion2 = true;
				keyType = NCryptConstants._4kB;
			}
			offset += 4;
			if (!isVersion2)
			{
				// Version 1 layout with a 128-byte key length: magic 0-3, length 4-7, counter
				// 8-11, seed 12-31, Q 32-51, P 52-179, G 180-307, Y 308-435, and in a private blob
				// X 436-455.
				int keyLength = (int)StringUtil._nHj(blob, offset, 4);
				offset += 4;
				parameters.Counter = (int)StringUtil._a8i(blob, offset, 4);
				offset += 4;
				parameters.Seed = new byte[20];
				Array.Copy(blob, offset, parameters.Seed, 0, 20);
				offset += 20;
				parameters.Q = new byte[20];
				Array.Copy(blob, offset, parameters.Q, 0, 20);
				offset += 20;
				parameters.P = new byte[keyLength];
				Array.Copy(blob, offset, parameters.P, 0, keyLength);
				offset += keyLength;
				parameters.G = new byte[keyLength];
				Array.Copy(blob, offset, parameters.G, 0, keyLength);
				offset += keyLength;
				parameters.Y = new byte[keyLength];
				Array.Copy(blob, offset, parameters.Y, 0, keyLength);
				offset += keyLength;
				if (keyType == NCryptConstants._4kB)
				{
					parameters.X = new byte[20];
					Array.Copy(blob, offset, parameters.X, 0, 20);
				}
			}
			else
			{
				// Version 2 reads the key length and then steps 12 bytes, past that field and the
				// next eight bytes, before reading seed length, group size and counter; Q and X
				// take the group size, P, G and Y the key length.
				int keyLength = (int)StringUtil._nHj(blob, offset, 4);
				offset += 12;
				int seedLength = (int)StringUtil._nHj(blob, offset, 4);
				offset += 4;
				int groupSize = (int)StringUtil._nHj(blob, offset, 4);
				offset += 4;
				parameters.Counter = (int)StringUtil._a8i(blob, offset, 4);
				offset += 4;
				parameters.Seed = new byte[seedLength];
				Array.Copy(blob, offset, parameters.Seed, 0, seedLength);
				offset += seedLength;
				parameters.Q = new byte[groupSize];
				Array.Copy(blob, offset, parameters.Q, 0, groupSize);
				offset += groupSize;
				parameters.P = new byte[keyLength];
				Array.Copy(blob, offset, parameters.P, 0, keyLength);
				offset += keyLength;
				parameters.G = new byte[keyLength];
				Array.Copy(blob, offset, parameters.G, 0, keyLength);
				offset += keyLength;
				parameters.Y = new byte[keyLength];
				Array.Copy(blob, offset, parameters.Y, 0, keyLength);
				offset += keyLength;
				if (keyType == NCryptConstants._4kB)
				{
					parameters.X = new byte[groupSize];
					Array.Copy(blob, offset, parameters.X, 0, groupSize);
				}
			}
			// A counter of -1 is stored as counter 0 with no seed.
			if (parameters.Counter == -1)
			{
				parameters.Counter = 0;
				parameters.Seed = null;
			}
		}

		/// <summary>
		/// Same two-call pattern as the export: size query with a null output buffer, then the real
		/// signature into an array of that size.
		/// </summary>
		public byte[] SignHash(byte[] hash, string hashAlgorithm, int flags)
		{
			byte[] signature = null;
			uint status;

			int size = 0;
			if (_keyHandle == IntPtr.Zero)
			{
				throw new MailException("Specified DSA keys are invalid.");
			}
			status = CngNativeMethods._ahE(_keyHandle, IntPtr.Zero, hash, hash.Length, null, 0, out size, 0);
			if (status != 0)
			{
				CheckError(status);
			}
			signature = new byte[size];
			status = CngNativeMethods._ahE(_keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, 0);
			if (status != 0)
			{
				CheckError(status);
			}
			return signature;
		}

		public bool VerifySignature(byte[] signature, byte[] hash, string hashAlgorithm)
		{
			if (_keyHandle == IntPtr.Zero)
			{
				throw new MailException("Specified DSA keys are invalid.");
			}
			// Returns true only for status 0; any other status, failures included, yields false
			// instead of an exception.
			return (CngNativeMethods._yyI(_keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0) == 0);
		}

		/// <summary>
		/// Four known NCrypt status codes get the messages shown; any other non-zero code is
		/// reported in hexadecimal, e.g. "Inner Error: 0x80090030".
		/// </summary>
		private void CheckError(uint status)
		{
			if (status == 0)
			{
				return;
			}
			else if (status == 0x80090026)
			{
				throw new MailException("Inner Error: The supplied handle is invalid.");
			}
			else if (status == 0x80090028)
			{
				throw new MailException("Inner Error: The buffer supplied to a function was too small.");
			}
			else if (status == 0x80090029)
			{
				throw new MailException("Inner Error: The requested operation is not supported.");
			}
			else if (status == 0x80090027)
			{
				throw new MailException("Inner Error: The parameter is incorrect.");
			}
			throw new MailException("Inner Error: 0x" + Convert.ToString(status, 16));
		}

		/// <summary>
		/// Zero means no key; every signing or verifying path checks this first.
		/// </summary>
		private IntPtr _keyHandle = IntPtr.Zero;

		private static string _algorithmName = "DSA";
	}
}
