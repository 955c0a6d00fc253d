using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;
using SBPGPKeys;
using SBPGPEntities;
using SBPGPExceptions;

// TElPGPWriter (absent from the first commit), written from its caller Core.PgpFileWriter (the PGPWriter engine):
// OpenPGP messages (RFC 4880) over the packet layer and the built-in crypto. A literal packet (optionally ZIP/ZLIB
// compressed), signed with v4 RSA signatures (one-pass + signature, detached, or cleartext), encrypted into a
// symmetrically encrypted integrity-protected packet (v1, MDC) under a random session key given to each enabled
// encrypting key (RSA PKESK v3) and/or each passphrase (SKESK v4, iterated and salted S2K), armored on request.
namespace Pgp
{
	public enum TSBPGPEncryptionType
	{
		etPublicKey,
		etPassphrase,
		etBoth
	}

	public enum TSBPGPSignBufferingMethod
	{
		sbmRewind,
		sbmTemporaryStream
	}

	public class TElPGPWriter : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBStringList.TElStringList FArmorHeaders = new SBStringList.TElStringList();
		protected internal SBStringList.TElStringList FPassphrases = new SBStringList.TElStringList();

		public TElPGPKeyring EncryptingKeys;
		public TElPGPKeyring SigningKeys;
		public TSBPGPEncryptionType EncryptionType = TSBPGPEncryptionType.etPublicKey;
		public bool Armor;
		public string ArmorBoundary = "";
		public bool Compress;
		public int CompressionAlgorithm = 1;
		public int CompressionLevel = 6;
		public string Filename = "";
		public int HashAlgorithm = 8;
		public SBPGPConstants.TSBPGPProtectionType Protection = SBPGPConstants.TSBPGPProtectionType.ptNormal;
		public int SymmetricKeyAlgorithm = 7;
		public bool InputIsText;
		public DateTime Timestamp = DateTime.UtcNow;
		public TSBPGPSignBufferingMethod SignBufferingMethod = TSBPGPSignBufferingMethod.sbmRewind;
		public bool UseOldPackets;
		public bool UseNewFeatures = true;
		public bool TextCompatibilityMode;
		public bool UndefInputLength;
		public bool PreserveFilePaths;

		public event SBPGPStreams.TSBPGPKeyPassphraseEvent OnKeyPassphrase;
		public event SBPGPStreams.TSBPGPProgressEvent OnProgress;
		public event SBPGPStreams.TSBPGPTemporaryStreamEvent OnTemporaryStream;

		public TElPGPWriter(object AOwner) : base()
		{
		}

		public SBStringList.TElStringList ArmorHeaders { get { return FArmorHeaders; } }
		public SBStringList.TElStringList Passphrases { get { return FPassphrases; } }

		public void Encrypt(Stream InStream, Stream OutStream, long Count)
		{
			Finish(OutStream, Seal(Body(ReadInput(InStream, Count), false)));
		}

		public void EncryptAndSign(Stream InStream, Stream OutStream, long Count)
		{
			Finish(OutStream, Seal(Body(ReadInput(InStream, Count), true)));
		}

		public void Sign(Stream InStream, Stream OutStream, bool Detached, long Count)
		{
			byte[] data = ReadInput(InStream, Count);
			if (!Detached)
			{
				Finish(OutStream, Body(data, true));
				return;
			}
			MemoryStream ms = new MemoryStream();
			foreach (TElPGPCustomSecretKey key in SignKeys())
				WriteSignature(ms, key, data, InputIsText ? 1 : 0);
			Finish(OutStream, ms.ToArray(), "PGP SIGNATURE");
		}

		/// <summary>RFC 4880 section 7: dash-escaped text followed by the armored signatures of its canonical form.</summary>
		public void ClearTextSign(Stream InStream, Stream OutStream, long Count)
		{
			string text = Encoding.UTF8.GetString(ReadInput(InStream, Count)).Replace("\r\n", "\n");
			string[] lines = text.Split('\n');
			StringBuilder canon = new StringBuilder();
			StringBuilder shown = new StringBuilder();
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].TrimEnd(' ', '\t', '\r');
				canon.Append(line);
				if (i < lines.Length - 1)
					canon.Append("\r\n");
				shown.Append(lines[i].StartsWith("-") ? "- " + lines[i] : lines[i]).Append("\r\n");
			}
			MemoryStream sigs = new MemoryStream();
			List<TElPGPCustomSecretKey> keys = SignKeys();
			foreach (TElPGPCustomSecretKey key in keys)
				WriteSignature(sigs, key, Encoding.UTF8.GetBytes(canon.ToString()), 1);
			StringBuilder head = new StringBuilder("-----BEGIN PGP SIGNED MESSAGE-----\r\nHash: ");
			head.Append(HashName(HashAlgorithm)).Append("\r\n\r\n").Append(shown);
			byte[] h = Encoding.UTF8.GetBytes(head.ToString());
			OutStream.Write(h, 0, h.Length);
			PGPKeyHelper.Write(OutStream, sigs.ToArray(), "PGP SIGNATURE", FArmorHeaders, "");
		}

		public void EncryptFiles(SBStringList.TElStringList Files, SBStringList.TElStringList Names, string ArchiveName, Stream OutStream)
		{
			throw new EElPGPException("Encrypting several files is not supported: the TAR writer is not available");
		}

		public void EncryptAndSignFiles(SBStringList.TElStringList Files, SBStringList.TElStringList Names, string ArchiveName, Stream OutStream)
		{
			throw new EElPGPException("Encrypting several files is not supported: the TAR writer is not available");
		}

		public void SignFiles(SBStringList.TElStringList Files, SBStringList.TElStringList Names, string ArchiveName, Stream OutStream)
		{
			throw new EElPGPException("Signing several files is not supported: the TAR writer is not available");
		}

		protected internal byte[] ReadInput(Stream InStream, long Count)
		{
			MemoryStream ms = new MemoryStream();
			byte[] buf = new byte[65536];
			long left = Count > 0 ? Count : long.MaxValue;
			int n;
			while (left > 0 && (n = InStream.Read(buf, 0, (int)Math.Min(buf.Length, left))) > 0)
			{
				ms.Write(buf, 0, n);
				left -= n;
				bool cancel = false;
				if (OnProgress != null)
					OnProgress(this, ms.Length, Count, ref cancel);
				if (cancel)
					throw new EElPGPException("Operation cancelled");
			}
			return ms.ToArray();
		}

		protected internal void Finish(Stream OutStream, byte[] Message, string ArmorType = "PGP MESSAGE")
		{
			PGPKeyHelper.Write(OutStream, Message, Armor ? ArmorType : null, FArmorHeaders, ArmorBoundary);
		}

		/// <summary>The literal packet, signed (one-pass signatures, literal, signatures) and compressed as set.</summary>
		protected internal byte[] Body(byte[] Data, bool Signed)
		{
			MemoryStream body = new MemoryStream();
			List<TElPGPCustomSecretKey> keys = Signed ? SignKeys() : new List<TElPGPCustomSecretKey>();
			int sigClass = InputIsText ? 1 : 0;
			for (int i = 0; i < keys.Count; i++)
			{
				TElPGPOnePassSignatureEntity ops = new TElPGPOnePassSignatureEntity();
				ops.Version = 3;
				ops.SignatureClass = (byte)sigClass;
				ops.HashAlgorithm = HashAlgorithm;
				ops.PublicKeyAlgorithm = keys[i].PublicKeyAlgorithm;
				ops.KeyID = keys[i].KeyID();
				ops.Nested = (byte)(i == keys.Count - 1 ? 1 : 0);
				ops.Save(body, null);
			}
			string name = PreserveFilePaths ? Filename : Path.GetFileName(Filename ?? "");
			byte[] nameBytes = Encoding.UTF8.GetBytes(name);
			MemoryStream lit = new MemoryStream();
			lit.WriteByte((byte)(InputIsText ? 't' : 'b'));
			lit.WriteByte((byte)nameBytes.Length);
			lit.Write(nameBytes, 0, nameBytes.Length);
			WriteUInt32(lit, ToTimestamp(Timestamp));
			lit.Write(Data, 0, Data.Length);
			WritePacket(body, 11, lit.ToArray());
			for (int i = keys.Count - 1; i >= 0; i--)
				WriteSignature(body, keys[i], Data, sigClass);
			if (!Compress || CompressionAlgorithm == 0)
				return body.ToArray();
			MemoryStream comp = new MemoryStream();
			comp.WriteByte((byte)CompressionAlgorithm);
			byte[] plain = body.ToArray();
			if (CompressionAlgorithm == 2)
			{
				comp.WriteByte(0x78);
				comp.WriteByte(0x9C);
			}
			else if (CompressionAlgorithm != 1)
				throw new EElPGPException("Unsupported compression algorithm");
			using (System.IO.Compression.DeflateStream z = new System.IO.Compression.DeflateStream(comp, CompressionLevel == 0 ? System.IO.Compression.CompressionLevel.NoCompression : System.IO.Compression.CompressionLevel.Optimal, true))
				z.Write(plain, 0, plain.Length);
			if (CompressionAlgorithm == 2)
				WriteUInt32(comp, Adler32(plain));
			MemoryStream packet = new MemoryStream();
			WritePacket(packet, 8, comp.ToArray());
			return packet.ToArray();
		}

		/// <summary>Session-key packets and the integrity-protected encrypted packet around Body.</summary>
		protected internal byte[] Seal(byte[] Body)
		{
			int alg = SymmetricKeyAlgorithm;
			int keySize = SBPGPUtils.__Global.SKGetKeySize(alg);
			int blockSize = SBPGPUtils.__Global.SKGetBlockSize(alg);
			byte[] sessionKey = Random(keySize);
			MemoryStream outp = new MemoryStream();
			int recipients = 0;
			if (EncryptionType != TSBPGPEncryptionType.etPassphrase && EncryptingKeys != null)
				for (int i = 0; i < EncryptingKeys.PublicCount; i++)
				{
					TElPGPPublicKey key = EncryptingKeys[i];
					if (key.Enabled && key.IsEncryptingKey(false, true))
						recipients += WritePKESK(outp, key, alg, sessionKey);
					for (int j = 0; j < key.SubkeyCount; j++)
						if (key[j].Enabled && key[j].IsEncryptingKey(false, true))
							recipients += WritePKESK(outp, key[j], alg, sessionKey);
				}
			if (EncryptionType != TSBPGPEncryptionType.etPublicKey)
				for (int i = 0; i < FPassphrases.Count; i++)
					recipients += WriteSKESK(outp, FPassphrases[i], alg, sessionKey);
			if (recipients == 0)
				throw new EElPGPException("No encryption keys or passphrases");
			// SEIPD v1: random prefix with its last two bytes repeated, the body, then the MDC packet over all of it.
			byte[] prefix = Random(blockSize + 2);
			prefix[blockSize] = prefix[blockSize - 2];
			prefix[blockSize + 1] = prefix[blockSize - 1];
			byte[] plain = new byte[prefix.Length + Body.Length + 22];
			Array.Copy(prefix, plain, prefix.Length);
			Array.Copy(Body, 0, plain, prefix.Length, Body.Length);
			plain[plain.Length - 22] = 0xD3;
			plain[plain.Length - 21] = 0x14;
			Array.Copy(PGPKeyHelper.SHA1(plain, plain.Length - 20), 0, plain, plain.Length - 20, 20);
			byte[] enc = Cipher(alg, sessionKey, plain);
			byte[] seipd = new byte[enc.Length + 1];
			seipd[0] = 1;
			Array.Copy(enc, 0, seipd, 1, enc.Length);
			WritePacket(outp, 18, seipd);
			return outp.ToArray();
		}

		protected internal int WritePKESK(Stream Out, TElPGPCustomPublicKey Key, int Alg, byte[] SessionKey)
		{
			if (Key.PublicKeyAlgorithm != 1 && Key.PublicKeyAlgorithm != 2)
				throw new EElPGPException("Unsupported public key algorithm " + Key.PublicKeyAlgorithm);
			byte[] m = new byte[SessionKey.Length + 3];
			m[0] = (byte)Alg;
			Array.Copy(SessionKey, 0, m, 1, SessionKey.Length);
			int sum = 0;
			foreach (byte b in SessionKey)
				sum += b;
			m[m.Length - 2] = (byte)(sum >> 8);
			m[m.Length - 1] = (byte)sum;
			byte[] n = MPIValue(Key.FEntity[0]), e = MPIValue(Key.FEntity[1]);
			byte[] c = new byte[n.Length];
			int size = c.Length;
			if (!SBRSA.__Global.Encrypt(m, n, e, ref c, ref size))
				throw new EElPGPException("RSA encryption failed");
			TElPGPPublicKeyEncryptedSessionKeyEntity pkesk = new TElPGPPublicKeyEncryptedSessionKeyEntity();
			pkesk.Version = 3;
			pkesk.KeyID = Key.KeyID();
			pkesk.PublicKeyAlgorithm = Key.PublicKeyAlgorithm;
			SBPGPUtils.TSBPGPEncryptedSymmetricKey ek = new SBPGPUtils.TSBPGPEncryptedSymmetricKey();
			ek.Value0 = ToMPI(c, size);
			pkesk.EncryptedKey = ek;
			pkesk.Save(Out, null);
			return 1;
		}

		/// <summary>SKESK v4: iterated and salted SHA-256 S2K; the session key encrypted under the S2K key (CFB, zero IV).</summary>
		protected internal int WriteSKESK(Stream Out, string Passphrase, int Alg, byte[] SessionKey)
		{
			TElPGPS2K s2k = new TElPGPS2K();
			s2k.S2KType = 3;
			s2k.HashAlgorithm = 8;
			s2k.Salt = Random(8);
			s2k.Count = (byte)(Protection == SBPGPConstants.TSBPGPProtectionType.ptHigh ? 0xFF : 0x60);
			byte[] kek = s2k.GetSymmetricKey(Passphrase, SBPGPUtils.__Global.SKGetKeySize(Alg));
			byte[] plain = new byte[SessionKey.Length + 1];
			plain[0] = (byte)Alg;
			Array.Copy(SessionKey, 0, plain, 1, SessionKey.Length);
			MemoryStream body = new MemoryStream();
			body.WriteByte(4);
			body.WriteByte((byte)Alg);
			byte[] spec = s2k.Save();
			body.Write(spec, 0, spec.Length);
			byte[] esk = Cipher(Alg, kek, plain);
			body.Write(esk, 0, esk.Length);
			WritePacket(Out, 3, body.ToArray());
			return 1;
		}

		protected internal byte[] Cipher(int Alg, byte[] Key, byte[] Data)
		{
			SBSymmetricCrypto.TElSymmetricCrypto crypto = null;
			SBPGPUtils.__Global.SymmetricInitialize(Alg, ref crypto, Key, new byte[SBPGPUtils.__Global.SKGetBlockSize(Alg)]);
			if (crypto == null)
				throw new EElPGPException("Unsupported symmetric algorithm " + Alg);
			try
			{
				byte[] outBuf = new byte[Data.Length];
				int size = outBuf.Length;
				crypto.Encrypt(Data, 0, Data.Length, ref outBuf, 0, ref size);
				return outBuf;
			}
			finally
			{
				SBPGPUtils.__Global.SymmetricFinalize(ref crypto);
			}
		}

		/// <summary>The enabled signing keys (top-level keys and subkeys), each with a passphrase that opens it.</summary>
		protected internal List<TElPGPCustomSecretKey> SignKeys()
		{
			List<TElPGPCustomSecretKey> keys = new List<TElPGPCustomSecretKey>();
			for (int i = 0; SigningKeys != null && i < SigningKeys.SecretCount; i++)
			{
				TElPGPSecretKey key = SigningKeys.get_SecretKeys(i);
				if (key.Enabled && key.IsSigningKey(false, true))
					keys.Add(key);
				for (int j = 0; j < key.SubkeyCount; j++)
					if (key[j].Enabled && key[j].IsSigningKey(false, true))
						keys.Add(key[j]);
			}
			if (keys.Count == 0)
				throw new EElPGPException("No signing keys");
			foreach (TElPGPCustomSecretKey key in keys)
			{
				bool cancel = false;
				while (!key.PassphraseValid())
				{
					string pass = key.Passphrase;
					if (OnKeyPassphrase != null)
						OnKeyPassphrase(this, key, ref pass, ref cancel);
					// No handler, a cancel, or no other passphrase offered: the key cannot be opened.
					if (OnKeyPassphrase == null || cancel || pass == key.Passphrase)
						throw new EElPGPException("No valid passphrase for key " + SBPGPUtils.__Global.KeyID2Str(key.KeyID(), true));
					key.Passphrase = pass;
				}
			}
			return keys;
		}

		/// <summary>A v4 RSA signature packet (RFC 4880 5.2.3) over Data: creation time hashed, issuer unhashed.</summary>
		protected internal void WriteSignature(Stream Out, TElPGPCustomSecretKey Key, byte[] Data, int SigClass)
		{
			if (Key.PublicKeyAlgorithm != 1 && Key.PublicKeyAlgorithm != 3)
				throw new EElPGPException("Unsupported signing algorithm " + Key.PublicKeyAlgorithm);
			byte[] data = Data;
			if (SigClass == 1)
				data = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(Data).Replace("\r\n", "\n").Replace("\n", "\r\n"));
			MemoryStream hashed = new MemoryStream();
			hashed.WriteByte(4);
			hashed.WriteByte((byte)SigClass);
			hashed.WriteByte((byte)Key.PublicKeyAlgorithm);
			hashed.WriteByte((byte)HashAlgorithm);
			hashed.WriteByte(0);
			hashed.WriteByte(6);
			hashed.WriteByte(5);
			hashed.WriteByte(2);
			WriteUInt32(hashed, ToTimestamp(DateTime.UtcNow));
			byte[] head = hashed.ToArray();
			MemoryStream toHash = new MemoryStream();
			toHash.Write(data, 0, data.Length);
			toHash.Write(head, 0, head.Length);
			toHash.WriteByte(4);
			toHash.WriteByte(0xFF);
			WriteUInt32(toHash, (uint)head.Length);
			byte[] digest;
			byte[] prefix;
			using (System.Security.Cryptography.HashAlgorithm h = CreateHash(HashAlgorithm, out prefix))
				digest = h.ComputeHash(toHash.ToArray());
			byte[] secret = Key.DecryptSecret();
			int pos = 0;
			BigInteger d = ReadMPI(secret, ref pos);
			BigInteger n = FromBE(MPIValue(Key.PublicKey.FEntity[0]));
			int k = (PGPKeyHelper.MPIBits(Key.PublicKey.FEntity[0]) + 7) / 8;
			byte[] em = new byte[k];
			em[1] = 1;
			for (int i = 2; i < k - prefix.Length - digest.Length - 1; i++)
				em[i] = 0xFF;
			Array.Copy(prefix, 0, em, k - prefix.Length - digest.Length, prefix.Length);
			Array.Copy(digest, 0, em, k - digest.Length, digest.Length);
			byte[] s = ToBE(BigInteger.ModPow(FromBE(em), d, n));
			MemoryStream body = new MemoryStream();
			body.Write(head, 0, head.Length);
			body.WriteByte(0);
			body.WriteByte(10);
			body.WriteByte(9);
			body.WriteByte(16);
			byte[] id = Key.KeyID();
			body.Write(id, 0, 8);
			body.WriteByte(digest[0]);
			body.WriteByte(digest[1]);
			int skip = 0;
			while (skip < s.Length - 1 && s[skip] == 0)
				skip++;
			byte[] mpi = ToMPI(SubArray(s, skip), s.Length - skip);
			body.Write(mpi, 0, mpi.Length);
			WritePacket(Out, 2, body.ToArray());
		}

		protected internal static System.Security.Cryptography.HashAlgorithm CreateHash(int Alg, out byte[] DigestInfo)
		{
			switch (Alg)
			{
				case 2:
					DigestInfo = new byte[] { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2B, 0x0E, 0x03, 0x02, 0x1A, 0x05, 0x00, 0x04, 0x14 };
					return System.Security.Cryptography.SHA1.Create();
				case 8:
					DigestInfo = new byte[] { 0x30, 0x31, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01, 0x05, 0x00, 0x04, 0x20 };
					return System.Security.Cryptography.SHA256.Create();
				case 9:
					DigestInfo = new byte[] { 0x30, 0x41, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x02, 0x05, 0x00, 0x04, 0x30 };
					return System.Security.Cryptography.SHA384.Create();
				case 10:
					DigestInfo = new byte[] { 0x30, 0x51, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x03, 0x05, 0x00, 0x04, 0x40 };
					return System.Security.Cryptography.SHA512.Create();
			}
			throw new EElPGPException("Unsupported hash algorithm " + Alg);
		}

		protected internal static string HashName(int Alg)
		{
			switch (Alg)
			{
				case 2: return "SHA1";
				case 9: return "SHA384";
				case 10: return "SHA512";
				default: return "SHA256";
			}
		}

		protected internal static byte[] Random(int Count)
		{
			byte[] r = new byte[Count];
			using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
				rng.GetBytes(r);
			return r;
		}

		protected internal static uint ToTimestamp(DateTime Time)
		{
			DateTime utc = Time.Kind == DateTimeKind.Local ? Time.ToUniversalTime() : Time;
			double s = (utc - new DateTime(1970, 1, 1)).TotalSeconds;
			return s <= 0 ? 0u : (uint)s;
		}

		protected internal static void WriteUInt32(Stream S, uint V)
		{
			S.WriteByte((byte)(V >> 24));
			S.WriteByte((byte)(V >> 16));
			S.WriteByte((byte)(V >> 8));
			S.WriteByte((byte)V);
		}

		/// <summary>A new-format packet with a definite length.</summary>
		protected internal static void WritePacket(Stream S, int Tag, byte[] Body)
		{
			S.WriteByte((byte)(0xC0 | Tag));
			int len = Body.Length;
			if (len < 192)
				S.WriteByte((byte)len);
			else if (len < 8384)
			{
				S.WriteByte((byte)(((len - 192) >> 8) + 192));
				S.WriteByte((byte)(len - 192));
			}
			else
			{
				S.WriteByte(0xFF);
				WriteUInt32(S, (uint)len);
			}
			S.Write(Body, 0, Body.Length);
		}

		protected internal static uint Adler32(byte[] Data)
		{
			uint a = 1, b = 0;
			foreach (byte d in Data)
			{
				a = (a + d) % 65521;
				b = (b + a) % 65521;
			}
			return (b << 16) | a;
		}

		protected internal static byte[] MPIValue(byte[] Mpi)
		{
			return SubArray(Mpi, 2);
		}

		protected internal static BigInteger ReadMPI(byte[] Data, ref int Pos)
		{
			int len = (((Data[Pos] << 8) | Data[Pos + 1]) + 7) / 8;
			byte[] v = new byte[len];
			Array.Copy(Data, Pos + 2, v, 0, len);
			Pos += 2 + len;
			return FromBE(v);
		}

		protected internal static byte[] ToMPI(byte[] Value, int Size)
		{
			int skip = 0;
			while (skip < Size - 1 && Value[skip] == 0)
				skip++;
			int bits = (Size - skip) * 8;
			for (int b = Value[skip]; bits > 0 && (b & 0x80) == 0; b <<= 1)
				bits--;
			byte[] r = new byte[Size - skip + 2];
			r[0] = (byte)(bits >> 8);
			r[1] = (byte)bits;
			Array.Copy(Value, skip, r, 2, Size - skip);
			return r;
		}

		protected internal static byte[] SubArray(byte[] Data, int Start)
		{
			byte[] r = new byte[Data.Length - Start];
			Array.Copy(Data, Start, r, 0, r.Length);
			return r;
		}

		/// <summary>Big-endian unsigned bytes to/from BigInteger (little-endian two's complement).</summary>
		protected internal static BigInteger FromBE(byte[] Data)
		{
			byte[] r = new byte[Data.Length + 1];
			for (int i = 0; i < Data.Length; i++)
				r[i] = Data[Data.Length - 1 - i];
			return new BigInteger(r);
		}

		protected internal static byte[] ToBE(BigInteger Value)
		{
			byte[] le = Value.ToByteArray();
			int len = le.Length;
			while (len > 1 && le[len - 1] == 0)
				len--;
			byte[] r = new byte[len];
			for (int i = 0; i < len; i++)
				r[i] = le[len - 1 - i];
			return r;
		}
	}
}
