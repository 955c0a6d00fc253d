/*
 * Reads, writes and edits the entries of a JKS-style keystore held in memory. Each entry is either
 * a private key, kept as a password-protected EncodedKey with its own certificate chain, or a
 * trusted certificate, kept as the first element of an otherwise keyless chain. Every certificate
 * read or written goes through the ViaSha helpers, which feed each byte into the shared
 * ShaContext, so the running SHA-1 covers the data in the exact order it was read or written. Key
 * protection in Encryptkey and Decryptkey XORs the key with a SHA-1 keystream derived from the
 * password and a random 20-byte seed, and appends a SHA-1 check value.
 */
using System;
using SBX509;
using SBSHA;
using SBTypes;

namespace Keystore.Jks2
{
	/// <summary>
	/// The store owns the certificates in its chains: they are created by cloning on add and freed
	/// in Destroy.
	/// </summary>
	public class JksStore : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// The array is resized one element at a time by the add and delete methods, so its length
		/// is kept equal to FEntries_Count.
		/// </summary>
		internal TJKSEntry[] FEntries;
		
		/// <summary>
		/// The count of live entries, and the upper bound that every index check compares against.
		/// </summary>
		internal int FEntries_Count;
		
		/// <summary>
		/// A running SHA-1 state shared by all ViaSha helpers. It is updated in place and never
		/// reset in the shown methods, so bytes hashed by different calls accumulate into one
		/// digest.
		/// </summary>
		internal TSHA1Context ShaContext;
		
		/// <summary>
		/// The constructor sets this to true.
		/// </summary>
		internal bool FIgnoreBadStorageSignature;
		
		/// <summary>
		/// An entry counts as a private key only when its EncodedKey is non-null and non-empty.
		/// Entries added as trusted certificates, or by AddPrivateKey with an empty key, report
		/// false.
		/// </summary>
		public bool GetIsPrivateKey(int Index)
		{
			bool result;
			byte[] encodedKey;
			int keyLength;
			// Throws when Index is not below FEntries_Count. With 3 entries, an Index of 3 gives 4
			// > 3 and throws.
			if ((Index + 1) > FEntries_Count)
			{
				throw new EElJKSError("Index out of entries count!");
			}
			encodedKey = FEntries[Index].EncodedKey;
			if (encodedKey == null)
			{
				keyLength = 0;
			}
			else
			{
				keyLength = encodedKey.Length;
			}
			result = (!(keyLength == 0));
			return result;
		}
		
		/// <summary>
		/// Returns the length of the entry's chain, with a null chain counted as 0. For a
		/// trusted-certificate entry this is normally 1.
		/// </summary>
		public int GetChainCount(int Index)
		{
			int result;
			TElX509Certificate[] chain;
			int chainLength;
			if ((Index + 1) > FEntries_Count)
			{
				throw new EElJKSError("Index out of entries count!");
			}
			chain = FEntries[Index].Certificate_Chain;
			if (chain == null)
			{
				chainLength = 0;
			}
			else
			{
				chainLength = chain.Length;
			}
			result = chainLength;
			return result;
		}
		
		/// <summary>
		/// Reads one certificate record: a 2-byte big-endian type-name length, the type name, a
		/// 4-byte big-endian data length and the data. It returns 0 once an "X.509" record has been
		/// loaded into Cert, 2 on any short read, and 6 when the type name is anything else.
		/// </summary>
		internal int LoadCertFromStream(System.IO.Stream Stream, ref TElX509Certificate Cert)
		{
			int result;
			string ResultVariable = null;
			byte[] HeaderBuf = default(byte[]);
			byte[] TypeName = default(byte[]);
			int offset;
			int Res;
			object TempBuf;
			int i;
			try
			{
				HeaderBuf = SBBufferUtils.__Global.NewByteArray(4);
				offset = 2;
				TempBuf = HeaderBuf;
				// LoadFromStreamViaSha returns either Count or 0, never a partial amount, so any
				// value other than 2 means the stream ended early.
				Res = LoadFromStreamViaSha(Stream, ref TempBuf, 2);
				HeaderBuf = (byte[])(TempBuf);
				if (Res != 2)
				{
					i = 2;
					result = i;
					return result;
				}
				ResultVariable = "";
				// For an "X.509" record the two bytes are 00 05, so i becomes 5 and the next read
				// takes the five type-name bytes.
				i = (int) __Global.BEData2Int(HeaderBuf, 2);
				SBUtils.__Global.SetLength(ref HeaderBuf, offset + i);
				TypeName = SBBufferUtils.__Global.NewByteArray(i);
				TempBuf = TypeName;
				Res = LoadFromStreamViaSha(Stream, ref TempBuf, i);
				TypeName = (byte[])(TempBuf);
				if (Res != i)
				{
					i = 2;
					result = i;
					return result;
				}
				SBBufferUtils.__Global.SBMove(TypeName, 0, HeaderBuf, offset, Res);
				offset += i;
				ResultVariable = SBUtils.__Global.StringOfBytes(TypeName);
				SBUtils.__Global.SetLength(ref HeaderBuf, offset + 4);
				SBUtils.__Global.SetLength(ref TypeName, 4);
				TempBuf = TypeName;
				Res = LoadFromStreamViaSha(Stream, ref TempBuf, 4);
				TypeName = (byte[])(TempBuf);
				if (Res != 4)
				{
					i = 2;
					result = i;
					return result;
				}
				SBBufferUtils.__Global.SBMove(TypeName, 0, HeaderBuf, offset, Res);
				offset += 4;
				// The 4-byte buffer is reused here to carry the certificate length.
				i = (int) __Global.BEData2Int(TypeName, 4);
				Res = i;
				if (ResultVariable == "X.509")
				{
					SBUtils.__Global.SetLength(ref HeaderBuf, offset + Res);
					SBUtils.__Global.SetLength(ref TypeName, Res);
					TempBuf = TypeName;
					i = LoadFromStreamViaSha(Stream, ref TempBuf, Res);
					TypeName = (byte[])(TempBuf);
					SBBufferUtils.__Global.SBMove(TypeName, 0, HeaderBuf, offset, i);
					offset += Res;
					if (Res != i)
					{
						i = 2;
						result = i;
						return result;
					}
					// Cert must already be an instance; it is filled from the bytes just read and
					// not replaced.
					Cert.LoadFromBuffer(TypeName, 0, Res);
					i = 0;
					result = i;
					return result;
				}
				i = 6;
				result = i;
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref HeaderBuf);
				SBUtils.__Global.ReleaseArray(ref TypeName);
				SBUtils.__Global.ReleaseString(ref ResultVariable);
			}
		}
		
		/// <summary>
		/// Follows the same record layout and return codes as LoadCertFromStream, but reads from
		/// Src_Buffer at BufferPos. Each successful read advances BufferPos, so when the call
		/// succeeds BufferPos sits just past the record.
		/// </summary>
		internal int LoadCertFromBuffer(byte[] Src_Buffer, int BufferSize, ref int BufferPos, ref TElX509Certificate Cert)
		{
			int result;
			string ResultVariable = null;
			byte[] TypeName = default(byte[]);
			int i;
			int os;
			object TempBuf;
			try
			{
				TypeName = SBBufferUtils.__Global.NewByteArray(4);
				os = 0;
				TempBuf = TypeName;
				i = LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref TempBuf, 2);
				TypeName = (byte[])(TempBuf);
				if (i != 2)
				{
					os = 2;
					result = os;
					return result;
				}
				ResultVariable = "";
				os = (int) __Global.BEData2Int(TypeName, 2);
				SBUtils.__Global.SetLength(ref TypeName, os);
				TempBuf = TypeName;
				i = LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref TempBuf, os);
				TypeName = (byte[])(TempBuf);
				if (i != os)
				{
					os = 2;
					result = os;
					return result;
				}
				ResultVariable = SBUtils.__Global.StringOfBytes(TypeName);
				SBUtils.__Global.SetLength(ref TypeName, 4);
				TempBuf = TypeName;
				i = LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref TempBuf, 4);
				TypeName = (byte[])(TempBuf);
				if (i != 4)
				{
					os = 2;
					result = os;
					return result;
				}
				os = (int) __Global.BEData2Int(TypeName, 4);
				i = os;
				if (ResultVariable == "X.509")
				{
					SBUtils.__Global.SetLength(ref TypeName, os);
					TempBuf = TypeName;
					os = LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref TempBuf, i);
					TypeName = (byte[])(TempBuf);
					if (i != os)
					{
						os = 2;
						result = os;
						return result;
					}
					Cert.LoadFromBuffer(TypeName, 0, i);
					os = 0;
				}
				else
				{
					os = 6;
				}
				result = os;
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TypeName);
				SBUtils.__Global.ReleaseString(ref ResultVariable);
			}
		}
		
		/// <summary>
		/// Writes a record in the layout LoadCertFromStream reads: 00 05, the bytes of "X.509", a
		/// 4-byte big-endian length and the encoded certificate. It returns 0 on success and 3 when
		/// any write reports fewer bytes than requested.
		/// </summary>
		internal int SaveCertToStream(System.IO.Stream Stream, TElX509Certificate Cert)
		{
			int result;
			string ResultVariable = null;
			byte[] HeaderBuf = default(byte[]);
			byte[] CertBuf = default(byte[]);
			int Res;
			ushort Count;
			try
			{
				result = 0;
				HeaderBuf = SBBufferUtils.__Global.NewByteArray(4);
				ResultVariable = "X.509";
				__Global.Int2BEData((uint) ResultVariable.Length, ref HeaderBuf, 2);
				Res = SaveToStreamViaSha(Stream, ref HeaderBuf, 2);
				if (Res != 2)
				{
					result = 3;
					return result;
				}
				CertBuf = SBUtils.__Global.BytesOfString(ResultVariable);
				Res = SaveToStreamViaSha(Stream, ref CertBuf, CertBuf.Length);
				if (Res != ResultVariable.Length)
				{
					result = 3;
					return result;
				}
				// Cert.SaveToBuffer receives a 32000-byte buffer with Res as its capacity, and Res
				// comes back holding the encoded length that is written below.
				SBUtils.__Global.SetLength(ref HeaderBuf, 32000);
				Res = 32000;
				Cert.SaveToBuffer(ref HeaderBuf, ref Res);
				SBUtils.__Global.SetLength(ref CertBuf, 4);
				__Global.Int2BEData((uint) Res, ref CertBuf, 4);
				// Count is a ushort. Written lengths stay within the 32000-byte buffer, so the
				// cast keeps the value.
				Count = (ushort) SaveToStreamViaSha(Stream, ref CertBuf, 4);
				if (Count != 4)
				{
					result = 3;
					return result;
				}
				Count = (ushort) SaveToStreamViaSha(Stream, ref HeaderBuf, Res);
				if (Res != Count)
				{
					result = 3;
					return result;
				}
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref HeaderBuf);
				SBUtils.__Global.ReleaseArray(ref CertBuf);
				SBUtils.__Global.ReleaseString(ref ResultVariable);
			}
		}
		
		/// <summary>
		/// Produces the same bytes as SaveCertToStream, but copies them into DstBuffer at BufferPos
		/// and advances it. DstBuffer must already have room for 2 + 5 + 4 + the certificate length
		/// bytes past BufferPos, because SaveToBufferViaSha does not grow it.
		/// </summary>
		internal int SaveCertToBuffer(TElX509Certificate Cert, ref byte[] DstBuffer, int BufferSize, ref int BufferPos)
		{
			int result;
			string ResultVariable = null;
			byte[] HeaderBuf = default(byte[]);
			byte[] CertBuf = default(byte[]);
			int Res;
			ushort Count;
			try
			{
				result = 0;
				HeaderBuf = SBBufferUtils.__Global.NewByteArray(4);
				ResultVariable = "X.509";
				__Global.Int2BEData((uint) ResultVariable.Length, ref HeaderBuf, 2);
				Res = SaveToBufferViaSha(HeaderBuf, ref DstBuffer, ref BufferPos, 2);
				if (Res != 2)
				{
					result = 3;
					return result;
				}
				CertBuf = SBUtils.__Global.BytesOfString(ResultVariable);
				Res = SaveToBufferViaSha(CertBuf, ref DstBuffer, ref BufferPos, CertBuf.Length);
				if (Res != ResultVariable.Length)
				{
					result = 3;
					return result;
				}
				SBUtils.__Global.SetLength(ref HeaderBuf, 32000);
				Res = 32000;
				Cert.SaveToBuffer(ref HeaderBuf, ref Res);
				SBUtils.__Global.SetLength(ref CertBuf, 4);
				__Global.Int2BEData((uint) Res, ref CertBuf, 4);
				Count = (ushort) SaveToBufferViaSha(CertBuf, ref DstBuffer, ref BufferPos, 4);
				if (Count != 4)
				{
					result = 3;
					return result;
				}
				Count = (ushort) SaveToBufferViaSha(HeaderBuf, ref DstBuffer, ref BufferPos, Res);
				if (Res != Count)
				{
					result = 3;
					return result;
				}
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref HeaderBuf);
				SBUtils.__Global.ReleaseArray(ref CertBuf);
				SBUtils.__Global.ReleaseString(ref ResultVariable);
			}
		}
		
		/// <summary>
		/// Makes a single Stream.Read and passes only the bytes actually returned as the buffer
		/// size. A short read therefore makes LoadFromBufferViaSha return 0 without hashing
		/// anything, even though those bytes have already been taken from the stream.
		/// </summary>
		internal int LoadFromStreamViaSha(System.IO.Stream Stream, ref object Buffer, int Count)
		{
			int result;
			byte[] TempBuffer = null;
			int ActualCount;
			int BufferPos;
			try
			{
				SBUtils.__Global.SetLength(ref TempBuffer, Count);
				ActualCount = Stream.Read(TempBuffer, 0, Count);
				BufferPos = 0;
				result = LoadFromBufferViaSha(TempBuffer, ActualCount, ref BufferPos, ref Buffer, Count);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuffer);
			}
			return result;
		}
		
		/// <summary>
		/// Hashes the bytes into ShaContext before writing them. If Stream.Write throws and
		/// DefaultExceptionHandler does not ask for a rethrow, the method returns 0, but the hash
		/// has already included those bytes.
		/// </summary>
		internal int SaveToStreamViaSha(System.IO.Stream Stream, ref byte[] Buffer, int Count)
		{
			int result;
			byte[] TempBuffer = null;
			int BufferPos;
			try
			{
				SBUtils.__Global.SetLength(ref TempBuffer, Count);
				BufferPos = 0;
				result = SaveToBufferViaSha(Buffer, ref TempBuffer, ref BufferPos, Count);
				try
				{
					Stream.Write(TempBuffer, 0, BufferPos);
				}
				catch (System.Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					result = 0;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuffer);
			}
			return result;
		}
		
		/// <summary>
		/// Returns 0 and leaves BufferPos and ShaContext untouched when fewer than Count bytes
		/// remain. For example, with BufferSize 10, BufferPos 8 and Count 4, 12 &gt; 10, so nothing
		/// is read.
		/// </summary>
		internal int LoadFromBufferViaSha(byte[] Src_Buffer, int BufferSize, ref int BufferPos, ref object Buffer, int Count)
		{
			int result;
			byte[] TempBuffer = null;
			if ((BufferPos + Count) > BufferSize)
			{
				result = 0;
				return result;
			}
			try
			{
				SBUtils.__Global.SetLength(ref TempBuffer, Count);
				SBBufferUtils.__Global.SBMove(Src_Buffer, BufferPos, TempBuffer, 0, Count);
				SBSHA.__Global.HashSHA1(ref ShaContext, TempBuffer, (uint) Count);
				// Buffer must hold a byte[] of at least Count bytes, because the copy goes into it
				// as a byte array.
				SBBufferUtils.__Global.SBMove(TempBuffer, 0, Buffer as byte[], 0, Count);
				BufferPos = BufferPos + Count;
				result = Count;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuffer);
			}
			return result;
		}
		
		/// <summary>
		/// Hashes Count bytes of Buffer into ShaContext, copies them into DstBuffer at BufferPos
		/// and advances BufferPos. It always returns Count.
		/// </summary>
		internal int SaveToBufferViaSha(byte[] Buffer, ref byte[] DstBuffer, ref int BufferPos, int Count)
		{
			int result;
			byte[] TempBuffer = null;
			try
			{
				SBUtils.__Global.SetLength(ref TempBuffer, Count);
				SBBufferUtils.__Global.SBMove(Buffer, 0, TempBuffer, 0, Count);
				SBSHA.__Global.HashSHA1(ref ShaContext, TempBuffer, (uint) Count);
				SBBufferUtils.__Global.SBMove(TempBuffer, 0, DstBuffer, BufferPos, Count);
				BufferPos = BufferPos + Count;
				result = Count;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuffer);
			}
			return result;
		}
		
		/// <summary>
		/// Data is laid out as a 20-byte seed, the masked key and a 20-byte check hash, so Key gets
		/// Data.Length - 40 bytes and Data needs at least 40. The result is true only when
		/// SHA-1(Pass + recovered key) matches the trailing 20 bytes, so a wrong password shows up
		/// as false rather than an exception.
		/// </summary>
		internal bool Decryptkey(byte[] Data, byte[] Pass, ref byte[] Key)
		{
			bool result;
			TSHA1Context SHA1;
			TMessageDigest160 Digest;
			byte[] Xorkey = default(byte[]);
			byte[] ControlHash = default(byte[]);
			byte[] Data2 = default(byte[]);
			int n;
			int i;
			try
			{
				Xorkey = SBBufferUtils.__Global.NewByteArray(20);
				ControlHash = SBBufferUtils.__Global.NewByteArray(20);
				Data2 = SBBufferUtils.__Global.NewByteArray(20);
				Key = SBBufferUtils.__Global.NewByteArray((Data == null ? 0 : Data.Length) - 40);
				SBBufferUtils.__Global.SBMove(Data, 0, Xorkey, 0, 20);
				SBBufferUtils.__Global.SBMove(Data, (Data == null ? 0 : Data.Length) - 20, ControlHash, 0, 20);
				// Each round hashes Pass followed by the previous 20-byte block, starting from the
				// seed, and XORs the digest into the next 20 masked bytes. A 50-byte key takes
				// three rounds, and the last round uses only 10 digest bytes.
				n = 0;
				while (n < Key.Length)
				{
					SBSHA.__Global.InitializeSHA1(out SHA1);
					SBSHA.__Global.HashSHA1(ref SHA1, Pass, (uint) (Pass == null ? 0 : Pass.Length));
					SBSHA.__Global.HashSHA1(ref SHA1, Xorkey, (uint) Xorkey.Length);
					Digest = SBSHA.__Global.FinalizeSHA1(ref SHA1);
					Data2 = SBBufferUtils.__Global.DigestToByteArray160(Digest);
					SBBufferUtils.__Global.SBMove(Data2, 0, Xorkey, 0, 20);
					for (i = 0; (i < Xorkey.Length) && (n < Key.Length); i++)
					{
						Key[n] = (byte) (Xorkey[i]^Data[n+ 20]);
						n++;
					}
				}
				SBSHA.__Global.InitializeSHA1(out SHA1);
				SBSHA.__Global.HashSHA1(ref SHA1, Pass, (uint) (Pass == null ? 0 : Pass.Length));
				SBSHA.__Global.HashSHA1(ref SHA1, Key, (uint) Key.Length);
				Digest = SBSHA.__Global.FinalizeSHA1(ref SHA1);
				Data2 = SBBufferUtils.__Global.DigestToByteArray160(Digest);
				result = SBBufferUtils.__Global.CompareMem(ControlHash, Data2);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Xorkey);
				SBUtils.__Global.ReleaseArray(ref ControlHash);
				SBUtils.__Global.ReleaseArray(ref Data2);
			}
			return result;
		}
		
		/// <summary>
		/// Works as the reverse of Decryptkey. Encrypted is resized to KeyLength + 40, its first 20
		/// bytes get a fresh random seed, and the last 20 get SHA-1(Pass + Key). Because the seed
		/// is random, encrypting the same key twice gives different output. The method always
		/// returns true.
		/// </summary>
		internal bool Encryptkey(byte[] Key, byte[] Pass, ref byte[] Encrypted)
		{
			bool result;
			TSHA1Context SHA1;
			TMessageDigest160 Digest;
			byte[] Xorkey = default(byte[]);
			byte[] Data = null;
			int n;
			int i;
			int KeyLength = Key == null ? 0 : Key.Length;
			SBUtils.__Global.SetLength(ref Encrypted, KeyLength + 40);
			SBUtils.__Global.SetLength(ref Data, 20);
			SBRandom.__Global.SBRndGenerate(ref Data, 20);
			SBBufferUtils.__Global.SBMove(Data, 0, Encrypted, 0, 20);
			n = 0;
			while (n < KeyLength)
			{
				SBSHA.__Global.InitializeSHA1(out SHA1);
				SBSHA.__Global.HashSHA1(ref SHA1, Pass, (uint) (Pass == null ? 0 : Pass.Length));
				SBSHA.__Global.HashSHA1(ref SHA1, Data, (uint) Data.Length);
				Digest = SBSHA.__Global.FinalizeSHA1(ref SHA1);
				Xorkey = SBBufferUtils.__Global.DigestToByteArray160(Digest);
				SBBufferUtils.__Global.SBMove(Xorkey, 0, Data, 0, 20);
				SBUtils.__Global.ReleaseArray(ref Xorkey);
				// Data now holds the latest digest, which is both this round's mask and the input
				// to the next round's hash.
				for (i = 0; (i < Data.Length) && (n < KeyLength); i++)
				{
					Encrypted[n + 20] = (byte) (Data[i]^Key[n]);
					n++;
				}
			}
			SBSHA.__Global.InitializeSHA1(out SHA1);
			SBSHA.__Global.HashSHA1(ref SHA1, Pass, (uint) (Pass == null ? 0 : Pass.Length));
			SBSHA.__Global.HashSHA1(ref SHA1, Key, (uint) KeyLength);
			Digest = SBSHA.__Global.FinalizeSHA1(ref SHA1);
			Xorkey = SBBufferUtils.__Global.DigestToByteArray160(Digest);
			SBBufferUtils.__Global.SBMove(Xorkey, 0, Encrypted, Encrypted.Length - 20, 20);
			SBUtils.__Global.ReleaseArray(ref Xorkey);
			result = true;
			SBUtils.__Global.ReleaseArray(ref Data);
			return result;
		}
		
		/// <summary>
		/// Starts with an empty entry array, and FEntries_Count keeps its default of 0.
		/// </summary>
		public JksStore()
		{
			FEntries = new TJKSEntry[0];
			FIgnoreBadStorageSignature = true;
		}
		
		/// <summary>
		/// Frees every certificate in every chain before emptying the arrays, which is why the add
		/// methods store clones and not the caller's objects.
		/// </summary>
		public override void Destroy()
		{
			int i;
			int i1;
			object Temp;
			if (FEntries != null)
			{
				for (i = 1; i <= FEntries.Length; i++)
				{
					for (i1 = 1; i1 <= (FEntries[i - 1].Certificate_Chain == null ? 0 : FEntries[i - 1].Certificate_Chain.Length); i1++)
					{
						FEntries[i - 1].Certificate_Chain[i1 - 1].Free();
					}
					Temp = FEntries[i - 1].Certificate_Chain;
					SBUtils.__Global.SetLength(ref Temp, 0);
					FEntries[i - 1].Certificate_Chain = (TElX509Certificate[]) Temp;
				}
				Temp = FEntries;
				SBUtils.__Global.SetLength(ref Temp, 0);
				FEntries = (TJKSEntry[]) Temp;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Pass is converted with StringToUniBe, and those bytes are what the keystream and check
		/// hash are computed from. The same conversion must be used on both the encrypt and decrypt
		/// sides.
		/// </summary>
		public bool GetPrivateKey(int Index, string Pass, ref byte[] Key)
		{
			bool result;
			byte[] Pass2 = null;
			if (!GetIsPrivateKey(Index))
			{
				throw new EElJKSError("Entry is not a private key!");
			}
			Pass2 = __Global.StringToUniBe(Pass);
			result = Decryptkey(FEntries[Index].EncodedKey, Pass2, ref Key);
			SBUtils.__Global.ReleaseArray(ref Pass2);
			return result;
		}
		
		/// <summary>
		/// Only works on an entry that already holds a key. The stored EncodedKey is replaced by a
		/// new encryption of Key under Pass, with a new random seed.
		/// </summary>
		public bool SetPrivateKey(int Index, string Pass, byte[] Key)
		{
			bool result;
			byte[] Pass2 = null;
			if (!GetIsPrivateKey(Index))
			{
				throw new EElJKSError("Entry is not a private key!");
			}
			Pass2 = __Global.StringToUniBe(Pass);
			result = Encryptkey(Key, Pass2, ref FEntries[Index].EncodedKey);
			SBUtils.__Global.ReleaseArray(ref Pass2);
			return result;
		}
		
		/// <summary>
		/// Appends an entry and returns the new entry count, so the new entry's index is the result
		/// minus 1. For example, the first call on an empty store returns 1 for index 0.
		/// </summary>
		public int AddPrivateKey(string Pass, byte[] Key)
		{
			int result;
			byte[] Pass2 = null;
			object Temp;
			int KeyLength = Key == null ? 0 : Key.Length;
			Pass2 = __Global.StringToUniBe(Pass);
			FEntries_Count++;
			Temp = FEntries;
			SBUtils.__Global.SetLength(ref Temp, FEntries_Count);
			FEntries = (TJKSEntry[]) Temp;
			FEntries[FEntries_Count - 1].Certificate_Chain = new TElX509Certificate[0];
			FEntries[FEntries_Count - 1].EncodedKey = new byte[KeyLength + 40];
			// An empty Key leaves EncodedKey empty, so GetIsPrivateKey reports the new entry as
			// not a private key, and the key-certificate methods will reject it.
			if (KeyLength == 0)
			{
				SBUtils.__Global.SetLength(ref FEntries[FEntries_Count - 1].EncodedKey, 0);
			}
			else
			{
				Encryptkey(Key, Pass2, ref FEntries[FEntries_Count - 1].EncodedKey);
			}
			FEntries[FEntries_Count - 1].Alias = "";
			FEntries[FEntries_Count - 1].CreationDate = System.DateTime.Now;
			// The creation time is stored in UTC.
			FEntries[FEntries_Count - 1].CreationDate = FEntries[FEntries_Count - 1].CreationDate.ToUniversalTime();
			result = FEntries_Count;
			SBUtils.__Global.ReleaseArray(ref Pass2);
			return result;
		}
		
		/// <summary>
		/// Returns the instance held in the chain, which the store frees in Destroy.
		/// </summary>
		public TElX509Certificate GetKeyCertificate(int Index, int Cert_Index)
		{
			TElX509Certificate result;
			if (!GetIsPrivateKey(Index))
			{
				throw new EElJKSError("Entry is not a private key!");
			}
			if ((Cert_Index + 1) > GetChainCount(Index))
			{
				throw new EElJKSError("Cert number out of index!");
			}
			result = FEntries[Index].Certificate_Chain[Cert_Index];
			return result;
		}
		
		/// <summary>
		/// Stores a clone of Cert, so the caller keeps ownership of the object passed in. Returns
		/// the new chain length, so the added certificate's index is the result minus 1.
		/// </summary>
		public int AddKeyCertificate(int Index, TElX509Certificate Cert)
		{
			int result;
			object Temp;
			if (!GetIsPrivateKey(Index))
			{
				throw new EElJKSError("Entry is not a private key!");
			}
			Temp = FEntries[Index].Certificate_Chain;
			SBUtils.__Global.SetLength(ref Temp, (FEntries[Index].Certificate_Chain == null ? 0 : FEntries[Index].Certificate_Chain.Length) + 1);
			FEntries[Index].Certificate_Chain = (TElX509Certificate[]) Temp;
			FEntries[Index].Certificate_Chain[FEntries[Index].Certificate_Chain.Length - 1] = new TElX509Certificate((SBBaseClasses.TSBComponentBase) null);
			Cert.Clone(FEntries[Index].Certificate_Chain[FEntries[Index].Certificate_Chain.Length - 1], true);
			result = FEntries[Index].Certificate_Chain.Length;
			return result;
		}
		
		public void DelKeyCertificate(int Index, int Cert_Index)
		{
			int n;
			int i;
			object Temp;
			if (!GetIsPrivateKey(Index))
			{
				throw new EElJKSError("Entry is not a private key!");
			}
			if ((Cert_Index + 1) > GetChainCount(Index))
			{
				throw new EElJKSError("Cert number out of index!");
			}
			// Shifts the later certificates down by one and shrinks the array. For example, with 3
			// certificates and Cert_Index 0, elements 1 and 2 move to 0 and 1, and the length
			// becomes 2.
			n = GetChainCount(Index);
			for (i = Cert_Index + 1; i <= (n - 1); i++)
			{
				FEntries[Index].Certificate_Chain[i - 1] = FEntries[Index].Certificate_Chain[i];
			}
			Temp = FEntries[Index].Certificate_Chain;
			SBUtils.__Global.SetLength(ref Temp, n - 1);
			FEntries[Index].Certificate_Chain = (TElX509Certificate[]) Temp;
		}
		
		/// <summary>
		/// Only the first chain element is returned, and the entry must have no key.
		/// </summary>
		public TElX509Certificate GetTrustedCertificate(int Index)
		{
			TElX509Certificate result;
			if (GetIsPrivateKey(Index))
			{
				throw new EElJKSError("Entry is not a trusted certificate!");
			}
			if (GetChainCount(Index) == 0)
			{
				throw new EElJKSError("Cert number out of index!");
			}
			result = FEntries[Index].Certificate_Chain[0];
			return result;
		}
		
		public int AddTrustedCertificate(TElX509Certificate Cert)
		{
			int result;
			object Temp;
			FEntries_Count++;
			Temp = FEntries;
			SBUtils.__Global.SetLength(ref Temp, FEntries_Count);
			FEntries = (TJKSEntry[]) Temp;
			FEntries[FEntries_Count - 1].Certificate_Chain = new TElX509Certificate[1];
			FEntries[FEntries_Count - 1].EncodedKey = new byte[0];
			FEntries[FEntries_Count - 1].Certificate_Chain[0] = new TElX509Certificate((SBBaseClasses.TSBComponentBase) null);
			Cert.Clone(FEntries[FEntries_Count - 1].Certificate_Chain[0], true);
			FEntries[FEntries_Count - 1].Alias = "";
			FEntries[FEntries_Count - 1].CreationDate = System.DateTime.Now;
			FEntries[FEntries_Count - 1].CreationDate = FEntries[FEntries_Count - 1].CreationDate.ToUniversalTime();
			result = FEntries_Count;
			return result;
		}
		
		public void DelTrustedCertificate(int Index)
		{
			int n;
			int i;
			object Temp;
			if (GetIsPrivateKey(Index))
			{
				throw new EElJKSError("Entry is not a trusted certificate!");
			}
			// Frees only the first chain certificate, then shifts later entries down by one, so
			// every entry after Index gets an index one lower.
			if (GetChainCount(Index) > 0)
				FEntries[Index].Certificate_Chain[0].Free();
			n = FEntries_Count - 1;
			for (i = Index + 1; i <= n; i++)
			{
				FEntries[i - 1] = FEntries[i];
			}
			Temp = FEntries;
			SBUtils.__Global.SetLength(ref Temp, FEntries_Count - 1);
			FEntries = (TJKSEntry[]) Temp;
			FEntries_Count--;
		}
		
		/// <summary>
		/// These accessors index FEntries directly, without the FEntries_Count check the other
		/// methods make.
		/// </summary>
		public string GetAlias(int Index)
		{
			string result;
			result = FEntries[Index].Alias;
			return result;
		}
		
		public void SetAlias(int Index, string Alias)
		{
			FEntries[Index].Alias = Alias;
		}
		
		public int Entries_Count
		{
			get { return FEntries_Count; }
		}
		
		/// <summary>
		/// Exposes the chain length per entry under the indexer name PrivateKeyCert_Count.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("PrivateKeyCert_Count")]
		public int this[int index]
		{
			get { return GetChainCount(index); }
		}
		
		/// <summary>
		/// Marked SpecialName so it surfaces as an indexed IsPrivateKey accessor. It simply returns
		/// GetIsPrivateKey.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool get_IsPrivateKey(int Index)
		{
			bool result;
			result = GetIsPrivateKey(Index);
			return result;
		}
		
		public bool IgnoreBadStorageSignature { get { return FIgnoreBadStorageSignature; } set { FIgnoreBadStorageSignature = value; } }
	}
	
}
