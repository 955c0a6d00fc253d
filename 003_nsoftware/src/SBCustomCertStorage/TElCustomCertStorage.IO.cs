// Absent from the first commit, written from the callers (Core.UrlCertificateStorage, the CertificateStorage engine):
// the storage's buffer/stream forms and locking, added to the written TElCustomCertStorage (owner: helper u). PEM: the
// certificates one after another, each followed by its private key when it has an extractable one (the key encrypted with the
// password when one is given); loading takes every CERTIFICATE block and gives a key block to the certificate before it.
// PKCS#7: a degenerate signed-data message (certificates only). PFX goes through the PKCS#12 message unit, JKS is written
// nowhere: both raise. The buffer forms follow the size convention of the unit (a short buffer gets the size and false).
// BuildChain follows issuers inside the storage. Begin/EndRead/Write take a reader/writer lock.
using System;
using System.IO;
using SBX509;

namespace SBCustomCertStorage
{
	public partial class TElCustomCertStorage
	{
		// SBPEM's "invalid format" result and TElPKCS7Message's "invalid content info" result (both private in their units).
		const int PEM_INVALID_FORMAT = 7425;
		const int PKCS7_INVALID_CONTENT = 7683;

		readonly System.Threading.ReaderWriterLockSlim FSharedResource = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);

		public void BeginRead() { FSharedResource.EnterReadLock(); }
		public void EndRead() { FSharedResource.ExitReadLock(); }
		public void BeginWrite() { FSharedResource.EnterWriteLock(); }
		public void EndWrite() { FSharedResource.ExitWriteLock(); }

		static bool PutBuffer(byte[] Data, ref byte[] Buffer, ref int Size)
		{
			if (Buffer == null || Buffer.Length < Data.Length)
			{
				Size = Data.Length;
				return false;
			}
			Array.Copy(Data, 0, Buffer, 0, Data.Length);
			Size = Data.Length;
			return true;
		}

		static byte[] ReadStream(Stream Stream, int Count)
		{
			MemoryStream ms = new MemoryStream();
			byte[] buf = new byte[8192];
			long left = Count > 0 ? Count : long.MaxValue;
			int read;
			while (left > 0 && (read = Stream.Read(buf, 0, (int)Math.Min(buf.Length, left))) > 0)
			{
				ms.Write(buf, 0, read);
				left -= read;
			}
			return ms.ToArray();
		}

		public int LoadFromBufferPEM(byte[] Buffer, string Password)
		{
			string text = System.Text.Encoding.ASCII.GetString(Buffer ?? new byte[0]);
			int pos = 0;
			TElX509Certificate last = null;
			while (true)
			{
				int begin = text.IndexOf("-----BEGIN ", pos, StringComparison.Ordinal);
				if (begin < 0)
					break;
				int nameEnd = text.IndexOf("-----", begin + 11, StringComparison.Ordinal);
				if (nameEnd < 0)
					return PEM_INVALID_FORMAT;
				string name = text.Substring(begin + 11, nameEnd - begin - 11);
				string endLine = "-----END " + name + "-----";
				int end = text.IndexOf(endLine, nameEnd, StringComparison.Ordinal);
				if (end < 0)
					return PEM_INVALID_FORMAT;
				pos = end + endLine.Length;
				byte[] block = System.Text.Encoding.ASCII.GetBytes(text.Substring(begin, pos - begin));
				int result;
				if (name.EndsWith("CERTIFICATE", StringComparison.Ordinal) && name.IndexOf("REQUEST", StringComparison.Ordinal) < 0)
				{
					TElX509Certificate cert = new TElX509Certificate(null);
					try
					{
						result = cert.LoadFromBufferPEM(block, Password);
						if (result != 0)
							return result;
						last = this[Add(cert, true)];
					}
					finally
					{
						cert.Free();
					}
				}
				else if (name.EndsWith("PRIVATE KEY", StringComparison.Ordinal) && last != null && !last.PrivateKeyExists)
				{
					result = last.LoadKeyFromBufferPEM(block, Password);
					if (result != 0)
						return result;
				}
			}
			return 0;
		}

		public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string Password)
		{
			MemoryStream ms = new MemoryStream();
			for (int i = 0; i < Count; i++)
			{
				byte[] part = this[i].SaveToBuffer(Password, 2);
				ms.Write(part, 0, part.Length);
				if (this[i].PrivateKeyExists && this[i].PrivateKeyExtractable)
				{
					byte[] key;
					if (!this[i].SaveKeyToBufferPEM(out key, Password))
						return false;
					ms.Write(key, 0, key.Length);
				}
			}
			return PutBuffer(ms.ToArray(), ref Buffer, ref Size);
		}

		public int LoadFromBufferPKCS7(byte[] Buffer)
		{
			SBPKCS7.TElPKCS7Message msg = new SBPKCS7.TElPKCS7Message();
			try
			{
				int result = msg.LoadFromBuffer(Buffer);
				if (result != 0)
					return result;
				if (msg.ContentType != SBPKCS7.TSBPKCS7ContentType.ctSignedData)
					return PKCS7_INVALID_CONTENT;
				for (int i = 0; i < msg.SignedData.Certificates.Count; i++)
					Add(msg.SignedData.Certificates[i], false);
				return 0;
			}
			finally
			{
				msg.Free();
			}
		}

		public bool SaveToBufferPKCS7(ref byte[] Buffer, ref int Size)
		{
			SBPKCS7.TElPKCS7Message msg = new SBPKCS7.TElPKCS7Message();
			try
			{
				msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctSignedData;
				msg.SignedData.Version = 1;
				for (int i = 0; i < Count; i++)
					msg.SignedData.Certificates.Add(this[i], false);
				byte[] data = null;
				int size = 0;
				msg.SaveToBuffer(ref data, ref size);
				data = new byte[size];
				if (!msg.SaveToBuffer(ref data, ref size))
					return false;
				Array.Resize(ref data, size);
				return PutBuffer(data, ref Buffer, ref Size);
			}
			finally
			{
				msg.Free();
			}
		}

		public int LoadFromBufferPFX(byte[] Buffer, string Password)
		{
			SBPKCS12.TElPKCS12Message msg = new SBPKCS12.TElPKCS12Message();
			try
			{
				msg.Password = Password;
				int result = msg.LoadFromBuffer(Buffer);
				if (result != 0)
					return result;
				for (int i = 0; i < msg.Certificates.Count; i++)
					Add(msg.Certificates[i], true);
				return 0;
			}
			finally
			{
				msg.Free();
			}
		}

		public int SaveToBufferPFX(ref byte[] Buffer, int StartIndex, ref int Size, string Password)
		{
			SBPKCS12.TElPKCS12Message msg = new SBPKCS12.TElPKCS12Message();
			try
			{
				msg.Password = Password;
				for (int i = 0; i < Count; i++)
					msg.Certificates.Add(this[i], true);
				byte[] data;
				int result = msg.SaveToBuffer(out data);
				if (result != 0)
					return result;
				int size = data.Length;
				if (Buffer == null || Buffer.Length - StartIndex < size)
				{
					Size = size;
					return SBPKCS12.__Global.SB_PKCS12_ERROR_BUFFER_TOO_SMALL;
				}
				Array.Copy(data, 0, Buffer, StartIndex, size);
				Size = size;
				return 0;
			}
			finally
			{
				msg.Free();
			}
		}

		public int LoadFromStreamPEM(Stream Stream, string Password, int Count)
		{
			return LoadFromBufferPEM(ReadStream(Stream, Count), Password);
		}

		public int LoadFromStreamPKCS7(Stream Stream, int Count)
		{
			return LoadFromBufferPKCS7(ReadStream(Stream, Count));
		}

		public int LoadFromStreamPFX(Stream Stream, string Password, int Count)
		{
			return LoadFromBufferPFX(ReadStream(Stream, Count), Password);
		}

		public int LoadFromStreamJKS(Stream Stream, string Password, int Count, object Options)
		{
			throw new EElCertStorageError("JKS storages are not supported");
		}

		public void SaveToStreamJKS(Stream Stream, string Password)
		{
			throw new EElCertStorageError("JKS storages are not supported");
		}

		public void SaveToStreamPEM(Stream Stream, string Password)
		{
			byte[] buf = null;
			int size = 0;
			SaveToBufferPEM(ref buf, ref size, Password);
			buf = new byte[size];
			if (!SaveToBufferPEM(ref buf, ref size, Password))
				throw new EElCertStorageError("Failed to save the storage");
			Stream.Write(buf, 0, size);
		}

		public void SaveToStreamPKCS7(Stream Stream)
		{
			byte[] buf = null;
			int size = 0;
			SaveToBufferPKCS7(ref buf, ref size);
			buf = new byte[size];
			if (!SaveToBufferPKCS7(ref buf, ref size))
				throw new EElCertStorageError("Failed to save the storage");
			Stream.Write(buf, 0, size);
		}

		public void SaveToStreamPFX(Stream Stream, string Password)
		{
			byte[] buf = null;
			int size = 0;
			SaveToBufferPFX(ref buf, 0, ref size, Password);
			buf = new byte[size];
			int result = SaveToBufferPFX(ref buf, 0, ref size, Password);
			if (result != 0)
				throw new EElCertStorageError(result, "Failed to save the storage");
			Stream.Write(buf, 0, size);
		}

		public TElX509CertificateChain BuildChain(TElX509Certificate Certificate)
		{
			TElX509CertificateChain chain = new TElX509CertificateChain(null);
			TElX509Certificate current = Certificate;
			chain.Add(current, true);
			for (int depth = 0; depth < Count && !current.SelfSigned; depth++)
			{
				TElX509Certificate issuer = null;
				for (int i = 0; i < Count; i++)
					if (!ReferenceEquals(this[i], current) && __Global.IsIssuerCertificate(current, this[i], false))
					{
						issuer = this[i];
						break;
					}
				if (issuer == null)
					break;
				chain.Add(issuer, true);
				current = issuer;
			}
			return chain;
		}
	}
}
