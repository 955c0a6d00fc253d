using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;
using SBPGPEntities;
using SBPGPExceptions;
using SBPGPKeys;

// The stream-processing layer of the PGP reader (absent from the first commit), written from its caller Pgp.TElPGPReader:
// a processing unit takes the bytes of one layer of a message, recognises the layer by its first packet (or armor line)
// and hands it to the matching stream, which gives the next layer's bytes: dearmoring (ASCII armor, RFC 4880 6.2),
// decrypting (public-key/passphrase session keys, RFC 4880 5.1/5.3, into a symmetrically encrypted integrity-protected
// packet with MDC, 5.13), decompressing (ZIP, ZLIB) and, ending the chain, unenveloping (one-pass signatures, literal
// data, signatures) or clear-text verifying (7). The reader adds a unit for each non-final layer and pumps each unit's
// output into the next. A unit works when its input is complete (NFinalize): the memory strategy and data-packet-length
// settings are held only. The hashing pools keep one hash context per (algorithm, salt) over the literal data.
namespace SBPGPStreams
{
	public delegate void TSBPGPPassphraseEvent(object Sender, ref string Passphrase, ref bool Cancel);

	public delegate void TSBPGPSignaturesEvent(object Sender, TElPGPSignature[] Signatures, TSBPGPSignatureValidity[] Validities);

	public delegate void TSBPGPKeyIDsEvent(object Sender, byte[][] KeyIDs);

	public delegate void TSBPGPStreamNotifyEvent(object Sender);

	public delegate void TSBPGPNewStreamEvent(object Sender, TElPGPStream Stream, ref bool Atomic);

	public delegate void TSBPGPSignatureEntityEvent(object Sender, TElPGPSignatureEntity Sig);

	public delegate void TSBPGPHashAlgorithmEvent(object Sender, int HashAlg, int SigClass, byte SigVersion, byte[] Salt);

	/// <summary>Any packet: tag and body (old and new formats, partial lengths: the TElPGPEntity framing).</summary>
	internal class TElPGPAnyPacket : TElPGPEntity
	{
		protected internal override bool IsValidType(byte PacketType) { return true; }

		/// <summary>The packets of Data in order, each with the offset it starts at.</summary>
		internal static List<KeyValuePair<int, TElPGPAnyPacket>> Split(byte[] Data)
		{
			List<KeyValuePair<int, TElPGPAnyPacket>> r = new List<KeyValuePair<int, TElPGPAnyPacket>>();
			MemoryStream ms = new MemoryStream(Data, false);
			while (ms.Position < ms.Length)
			{
				int start = (int)ms.Position;
				TElPGPAnyPacket p = new TElPGPAnyPacket();
				p.LoadFromStream(ms);
				r.Add(new KeyValuePair<int, TElPGPAnyPacket>(start, p));
			}
			return r;
		}

		internal static T Load<T>(byte[] Data, int Start) where T : TElPGPEntity, new()
		{
			T e = new T();
			MemoryStream ms = new MemoryStream(Data, false);
			ms.Position = Start;
			e.LoadFromStream(ms);
			return e;
		}
	}

	public abstract class TElPGPStream : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElPGPProcessingUnit FUnit;

		/// <summary>Reads what the stream's owner needs to know before processing (algorithm, ...).</summary>
		protected internal virtual void Start(byte[] Input) { }

		/// <summary>The next layer's bytes (the final content for the stream that ends the chain).</summary>
		protected internal abstract byte[] Process(byte[] Input);

		/// <summary>The stream for the layer Input begins with.</summary>
		internal static TElPGPStream Create(byte[] Input)
		{
			if (Input.Length == 0)
				throw new EElPGPStreamException("No PGP data");
			if ((Input[0] & 0x80) == 0)
			{
				string head = Encoding.ASCII.GetString(Input, 0, Math.Min(Input.Length, 256)).TrimStart();
				if (head.StartsWith("-----BEGIN PGP SIGNED MESSAGE-----"))
					return new TElPGPClearTextVerifyingStream();
				if (head.StartsWith("-----BEGIN PGP"))
					return new TElPGPDearmoringStream();
				throw new EElPGPStreamException("Unknown data format");
			}
			int tag = (Input[0] & 0x40) != 0 ? Input[0] & 0x3F : (Input[0] >> 2) & 0x0F;
			switch (tag)
			{
				case 1:
				case 3:
				case 9:
				case 18:
				case 20:
					return new TElPGPDecryptingStream();
				case 8:
					return new TElPGPDecompressingStream();
				case 2:
				case 4:
				case 10:
				case 11:
					return new TElPGPUnenvelopingStream();
			}
			throw new EElPGPInvalidPacketTypeException("Unexpected packet type " + tag);
		}
	}

	/// <summary>One layer of the message: bytes written in, the layer's stream chosen and run at NFinalize, its output read out.</summary>
	public class TElPGPProcessingUnit : SBBaseClasses.TSBDisposableBase
	{
		protected internal MemoryStream FInput = new MemoryStream();
		protected internal byte[] FOutput = new byte[0];
		protected internal int FOutputPos;
		protected internal bool FFinished;
		protected internal bool FAtomic;
		protected internal long FProcessedLength;
		protected internal TElPGPStream FStream;
		public Pgp.TSBPGPMemoryConsumptionStrategy FMemoryConsumptionStrategy;
		public bool FIgnoreDataPacketLengths;

		public event TSBPGPNewStreamEvent OnNewStream;
		public event TSBPGPStreamNotifyEvent OnFinish;
		public event TSBPGPSignatureEntityEvent OnSignature;
		public event TSBPGPHashAlgorithmEvent OnHashAlgorithm;

		public bool Finished { get { return FFinished; } }
		public bool Atomic { get { return FAtomic; } }
		public TElPGPStream Stream { get { return FStream; } }
		public long ProcessedLength { get { return FProcessedLength; } }
		/// <summary>Bytes passed over before the layer's data: none (leading blank space is part of the armor).</summary>
		public long SkippedLength { get { return 0; } }

		public void Write(byte[] Buffer, int Index, int Count)
		{
			if (Count > 0)
				FInput.Write(Buffer, Index, Count);
		}

		public int Read(ref byte[] Buffer, int Count)
		{
			int n = Math.Min(Count, FOutput.Length - FOutputPos);
			Array.Copy(FOutput, FOutputPos, Buffer, 0, n);
			FOutputPos += n;
			return n;
		}

		/// <summary>The input is complete: the layer is processed, then OnFinish lets the owner pass its output on.</summary>
		public void NFinalize()
		{
			if (FFinished)
				return;
			byte[] input = FInput.ToArray();
			FStream = TElPGPStream.Create(input);
			FStream.FUnit = this;
			FStream.Start(input);
			bool atomic = false;
			if (OnNewStream != null)
				OnNewStream(this, FStream, ref atomic);
			FAtomic = atomic;
			FOutput = FStream.Process(input);
			FOutputPos = 0;
			FProcessedLength = input.Length;
			FFinished = true;
			if (OnFinish != null)
				OnFinish(this);
		}

		internal void DoSignature(TElPGPSignatureEntity Sig)
		{
			if (OnSignature != null)
				OnSignature(this, Sig);
		}

		internal void DoHashAlgorithm(int HashAlg, int SigClass, byte SigVersion, byte[] Salt)
		{
			if (OnHashAlgorithm != null)
				OnHashAlgorithm(this, HashAlg, SigClass, SigVersion, Salt);
		}
	}

	/// <summary>ASCII armor removed: Boundary is the armor type ("PGP MESSAGE"), Headers its "Key: Value" lines.</summary>
	public class TElPGPDearmoringStream : TElPGPStream
	{
		public string Boundary = "";
		public SBStringList.TElStringList Headers = new SBStringList.TElStringList();
		public TSBPGPStreamNotifyEvent FOnInfo;

		protected internal override byte[] Process(byte[] Input)
		{
			string[] lines = Encoding.ASCII.GetString(Input).Replace("\r", "").Split('\n');
			int i = 0;
			while (i < lines.Length && !lines[i].StartsWith("-----BEGIN "))
				i++;
			if (i == lines.Length)
				throw new EElPGPStreamException("No armor header");
			Boundary = lines[i].Substring(11).TrimEnd().TrimEnd('-');
			Headers.Clear();
			for (i++; i < lines.Length && lines[i].Trim() != ""; i++)
				Headers.Add(lines[i]);
			if (FOnInfo != null)
				FOnInfo(this);
			StringBuilder b64 = new StringBuilder();
			for (i++; i < lines.Length && !lines[i].StartsWith("-----") && !lines[i].StartsWith("="); i++)
				b64.Append(lines[i].Trim());
			byte[] bin;
			try
			{
				bin = Convert.FromBase64String(b64.ToString());
			}
			catch (FormatException)
			{
				throw new EElPGPStreamException("Invalid armored data");
			}
			if (i < lines.Length && lines[i].StartsWith("=") && lines[i].Substring(1).Trim() != Convert.ToBase64String(PGPKeyHelper.CRC24(bin)))
				throw new EElPGPStreamException("Armor checksum mismatch");
			return bin;
		}

		/// <summary>Dearmors Count bytes of InStream (the rest of it when Count is 0 or less) into OutStream.</summary>
		public void ProcessStream(Stream InStream, Stream OutStream, int Count)
		{
			MemoryStream ms = new MemoryStream();
			byte[] buf = new byte[65536];
			long left = Count > 0 ? Count : long.MaxValue;
			int n;
			while (left > 0 && (n = InStream.Read(buf, 0, (int)Math.Min(buf.Length, left))) > 0)
			{
				ms.Write(buf, 0, n);
				left -= n;
			}
			byte[] bin = Process(ms.ToArray());
			OutStream.Write(bin, 0, bin.Length);
		}
	}

	/// <summary>The session key found through a PKESK (RSA) for a key of Keyring or an SKESK for a passphrase, then the
	/// encrypted data opened: SEIPD v1 (CFB, MDC checked). Unprotected (tag 9) and AEAD (tag 20, SEIPD v2) data raise.</summary>
	public class TElPGPDecryptingStream : TElPGPStream
	{
		public TElPGPKeyring Keyring;
		public TSBPGPPassphraseEvent FOnPassphrase;
		public TSBPGPKeyPassphraseEvent FOnKeyPassphrase;
		public TSBPGPKeyIDsEvent FOnKeyIDs;
		public TSBPGPStreamNotifyEvent FOnDecryptionStart;
		protected internal int FAlgorithm = -1;
		protected internal int FAEADAlgorithm;
		protected internal SBPGPConstants.TSBPGPProtectionType FProtection = SBPGPConstants.TSBPGPProtectionType.ptNone;
		protected internal bool FSymmetricallyEncrypted;

		public int Algorithm { get { return FAlgorithm; } }
		public int AEADAlgorithm { get { return FAEADAlgorithm; } }
		public SBPGPConstants.TSBPGPProtectionType Protection { get { return FProtection; } }
		public short EncryptedProtection { get { return (short)FProtection; } }
		/// <summary>True when the session key came from a passphrase.</summary>
		public bool SymmetricallyEncrypted { get { return FSymmetricallyEncrypted; } }

		protected internal override byte[] Process(byte[] Input)
		{
			List<TElPGPPublicKeyEncryptedSessionKeyEntity> pkesks = new List<TElPGPPublicKeyEncryptedSessionKeyEntity>();
			List<TElPGPSymmetricKeyEncryptedSessionKeyEntity> skesks = new List<TElPGPSymmetricKeyEncryptedSessionKeyEntity>();
			TElPGPAnyPacket data = null;
			foreach (KeyValuePair<int, TElPGPAnyPacket> p in TElPGPAnyPacket.Split(Input))
			{
				int tag = p.Value.PacketType;
				if (tag == 1)
					pkesks.Add(TElPGPAnyPacket.Load<TElPGPPublicKeyEncryptedSessionKeyEntity>(Input, p.Key));
				else if (tag == 3)
					skesks.Add(TElPGPAnyPacket.Load<TElPGPSymmetricKeyEncryptedSessionKeyEntity>(Input, p.Key));
				else if (tag == 9 || tag == 18 || tag == 20)
				{
					data = p.Value;
					break;
				}
				else if (tag != 10)
					throw new EElPGPInvalidPacketTypeException("Unexpected packet type " + tag);
			}
			if (data == null)
				throw new EElPGPStreamException("No encrypted data");
			if (data.PacketType != 18 || data.FBuffer.Length < 1 || data.FBuffer[0] != 1)
				throw new EElPGPStreamException("Unsupported encrypted data packet (only integrity-protected data, version 1, is supported)");
			FProtection = SBPGPConstants.TSBPGPProtectionType.ptNormal;
			byte[][] ids = new byte[pkesks.Count][];
			for (int i = 0; i < ids.Length; i++)
				ids[i] = pkesks[i].KeyID;
			if (FOnKeyIDs != null)
				FOnKeyIDs(this, ids);
			byte[] body = PGPBytes.Slice(data.FBuffer, 1, data.FBuffer.Length - 1);
			byte[] plain = null;
			foreach (TElPGPPublicKeyEncryptedSessionKeyEntity pkesk in pkesks)
				if ((plain = DecryptWithKey(pkesk, body)) != null)
					break;
			if (plain == null && skesks.Count > 0)
				plain = DecryptWithPassphrase(skesks, body);
			if (plain == null)
				throw new EElPGPStreamException("No key or passphrase opens the message");
			if (FOnDecryptionStart != null)
				FOnDecryptionStart(this);
			int bs = SBPGPUtils.__Global.SKGetBlockSize(FAlgorithm);
			int n = plain.Length - bs - 2 - 22;
			if (n < 0 || plain[plain.Length - 22] != 0xD3 || plain[plain.Length - 21] != 0x14 ||
				!SBPGPUtils.__Global.CompareKeyID(PGPKeyHelper.SHA1(plain, plain.Length - 20), PGPBytes.Slice(plain, plain.Length - 20, 20)))
				throw new EElPGPStreamException("Modification detection code mismatch: the data is damaged");
			return PGPBytes.Slice(plain, bs + 2, n);
		}

		/// <summary>Body decrypted under the session key; null when the quick check (repeated prefix bytes) fails.</summary>
		protected internal byte[] Open(int Alg, byte[] Key, byte[] Body)
		{
			int bs = SBPGPUtils.__Global.SKGetBlockSize(Alg);
			if (bs <= 0 || Key == null || Key.Length != SBPGPUtils.__Global.SKGetKeySize(Alg) || Body.Length < bs + 2)
				return null;
			SBSymmetricCrypto.TElSymmetricCrypto crypto = null;
			SBPGPUtils.__Global.SymmetricInitialize(Alg, ref crypto, Key, new byte[bs]);
			if (crypto == null)
				throw new EElPGPStreamException("Unsupported symmetric algorithm " + Alg);
			byte[] plain = new byte[Body.Length];
			int size = plain.Length;
			try
			{
				crypto.Decrypt(Body, 0, Body.Length, ref plain, 0, ref size);
			}
			finally
			{
				SBPGPUtils.__Global.SymmetricFinalize(ref crypto);
			}
			if (plain[bs - 2] != plain[bs] || plain[bs - 1] != plain[bs + 1])
				return null;
			FAlgorithm = Alg;
			return plain;
		}

		/// <summary>The secret key (or subkey) of Keyring with the PKESK's key ID, opened with its passphrase, decrypts the
		/// session key (RSA, EME-PKCS1-v1_5; RFC 4880 5.1).</summary>
		protected internal byte[] DecryptWithKey(TElPGPPublicKeyEncryptedSessionKeyEntity Pkesk, byte[] Body)
		{
			if (Keyring == null || (Pkesk.PublicKeyAlgorithm != 1 && Pkesk.PublicKeyAlgorithm != 2))
				return null;
			for (int i = 0; i < Keyring.SecretCount; i++)
			{
				TElPGPSecretKey main = Keyring.get_SecretKeys(i);
				List<TElPGPCustomSecretKey> keys = new List<TElPGPCustomSecretKey>();
				keys.Add(main);
				for (int j = 0; j < main.SubkeyCount; j++)
					keys.Add(main[j]);
				foreach (TElPGPCustomSecretKey key in keys)
				{
					if (!key.Enabled || !SBPGPUtils.__Global.CompareKeyID(key.KeyID(), Pkesk.KeyID) || !Unlock(key))
						continue;
					byte[] secret = key.DecryptSecret();
					int pos = 0;
					BigInteger d = Pgp.TElPGPWriter.ReadMPI(secret, ref pos);
					byte[] nBytes = Pgp.TElPGPWriter.MPIValue(key.FPublic.FEntity[0]);
					BigInteger n = Pgp.TElPGPWriter.FromBE(nBytes);
					BigInteger c = Pgp.TElPGPWriter.FromBE(Pgp.TElPGPWriter.MPIValue(Pkesk.EncryptedKey.Value0));
					byte[] m = Pgp.TElPGPWriter.ToBE(BigInteger.ModPow(c, d, n));
					// EM = 0x00 0x02 PS 0x00 M: the leading zero is gone from the integer, so m starts at 0x02.
					int sep = Array.IndexOf(m, (byte)0, 1);
					if (m[0] != 2 || sep < 9 || m.Length - sep - 1 < 4)
						continue;
					byte[] msg = PGPBytes.Slice(m, sep + 1, m.Length - sep - 1);
					byte[] sk = PGPBytes.Slice(msg, 1, msg.Length - 3);
					int sum = 0;
					foreach (byte b in sk)
						sum += b;
					if ((ushort)sum != ((msg[msg.Length - 2] << 8) | msg[msg.Length - 1]))
						continue;
					byte[] plain = Open(msg[0], sk, Body);
					if (plain != null)
						return plain;
				}
			}
			return null;
		}

		/// <summary>True when the key's passphrase opens it, asking through FOnKeyPassphrase until it does, the handler
		/// cancels or offers no other passphrase.</summary>
		protected internal bool Unlock(TElPGPCustomSecretKey Key)
		{
			while (!Key.PassphraseValid())
			{
				string pass = Key.Passphrase;
				bool cancel = false;
				if (FOnKeyPassphrase == null)
					return false;
				FOnKeyPassphrase(this, Key, ref pass, ref cancel);
				if (pass == Key.Passphrase && !cancel)
					return false;
				Key.Passphrase = pass;
				if (cancel)
					return Key.PassphraseValid();
			}
			return true;
		}

		protected internal byte[] DecryptWithPassphrase(List<TElPGPSymmetricKeyEncryptedSessionKeyEntity> Skesks, byte[] Body)
		{
			string last = null;
			while (FOnPassphrase != null)
			{
				string pass = "";
				bool cancel = false;
				FOnPassphrase(this, ref pass, ref cancel);
				if (pass == last && !cancel)
					return null;
				last = pass;
				foreach (TElPGPSymmetricKeyEncryptedSessionKeyEntity s in Skesks)
				{
					if (s.Version != 4)
						continue;
					int alg;
					byte[] sk = s.DecryptSessionKey(pass, out alg);
					if (sk == null)
						continue;
					if (s.EncryptedKey != null && s.EncryptedKey.Length > 0)
					{
						alg = sk[0];
						sk = PGPBytes.Slice(sk, 1, sk.Length - 1);
					}
					byte[] plain = Open(alg, sk, Body);
					if (plain != null)
					{
						FSymmetricallyEncrypted = true;
						return plain;
					}
				}
				if (cancel)
					return null;
			}
			return null;
		}
	}

	/// <summary>A compressed data packet (tag 8) inflated: 0 uncompressed, 1 ZIP (raw deflate), 2 ZLIB.</summary>
	public class TElPGPDecompressingStream : TElPGPStream
	{
		public TSBPGPStreamNotifyEvent FOnDecompressionStart;
		protected internal int FAlgorithm;
		protected internal byte[] FBody;

		public int Algorithm { get { return FAlgorithm; } }

		protected internal override void Start(byte[] Input)
		{
			List<KeyValuePair<int, TElPGPAnyPacket>> packets = TElPGPAnyPacket.Split(Input);
			if (packets.Count != 1 || packets[0].Value.FBuffer.Length < 1)
				throw new EElPGPDecompressionStreamException("Invalid compressed data");
			FBody = packets[0].Value.FBuffer;
			FAlgorithm = FBody[0];
		}

		protected internal override byte[] Process(byte[] Input)
		{
			if (FOnDecompressionStart != null)
				FOnDecompressionStart(this);
			if (FAlgorithm == 0)
				return PGPBytes.Slice(FBody, 1, FBody.Length - 1);
			if (FAlgorithm != 1 && FAlgorithm != 2)
				throw new EElPGPDecompressionStreamException("Unsupported compression algorithm " + FAlgorithm);
			int skip = FAlgorithm == 2 ? 3 : 1;
			MemoryStream outp = new MemoryStream();
			try
			{
				using (System.IO.Compression.DeflateStream z = new System.IO.Compression.DeflateStream(new MemoryStream(FBody, skip, FBody.Length - skip), System.IO.Compression.CompressionMode.Decompress))
					z.CopyTo(outp);
			}
			catch (InvalidDataException)
			{
				throw new EElPGPDecompressionStreamException("Invalid compressed data");
			}
			return outp.ToArray();
		}
	}

	/// <summary>The final layer of a message: one-pass signatures announce their hash algorithms, the literal data is given
	/// out (and hashed into the pools), signatures are passed to the unit's owner.</summary>
	public class TElPGPUnenvelopingStream : TElPGPStream
	{
		public TElPGPHashingPool HashingPool;
		public TElPGPHashingPool TextHashingPool;
		public TElPGPHashingPool BuggyTextHashingPool;
		public TSBPGPStreamNotifyEvent FOnInfo;
		protected internal string FFilename = "";
		protected internal DateTime FTimestamp;
		protected internal bool FTextMode;

		public string Filename { get { return FFilename; } }
		public DateTime Timestamp { get { return FTimestamp; } }
		public bool TextMode { get { return FTextMode; } }

		protected internal override byte[] Process(byte[] Input)
		{
			MemoryStream outp = new MemoryStream();
			bool literal = false, onePass = false;
			foreach (KeyValuePair<int, TElPGPAnyPacket> p in TElPGPAnyPacket.Split(Input))
			{
				byte[] b = p.Value.FBuffer;
				switch (p.Value.PacketType)
				{
					case 4:
						TElPGPOnePassSignatureEntity ops = TElPGPAnyPacket.Load<TElPGPOnePassSignatureEntity>(Input, p.Key);
						FUnit.DoHashAlgorithm(ops.HashAlgorithm, ops.SignatureClass, ops.Version, ops.Salt);
						onePass = true;
						break;
					case 11:
						if (literal || b.Length < 6 || b.Length < 6 + b[1])
							throw new EElPGPInvalidPacketException("Invalid literal data packet");
						literal = true;
						FTextMode = b[0] == (byte)'t' || b[0] == (byte)'u';
						FFilename = Encoding.UTF8.GetString(b, 2, b[1]);
						int ts = 2 + b[1];
						FTimestamp = SBPGPUtils.__Global.TimestampToDateTime(((uint)b[ts] << 24) | ((uint)b[ts + 1] << 16) | ((uint)b[ts + 2] << 8) | b[ts + 3]);
						if (FOnInfo != null)
							FOnInfo(this);
						int start = ts + 4;
						foreach (TElPGPHashingPool pool in new TElPGPHashingPool[] { HashingPool, TextHashingPool, BuggyTextHashingPool })
							if (pool != null)
							{
								pool.Update(b, start, b.Length - start);
								pool.NFinalize();
							}
						outp.Write(b, start, b.Length - start);
						break;
					case 2:
						TElPGPSignatureEntity sig = TElPGPAnyPacket.Load<TElPGPSignatureEntity>(Input, p.Key);
						// A signature before the data (no one-pass packet) announces its hash algorithm itself.
						if (!literal && !onePass)
							FUnit.DoHashAlgorithm(sig.HashAlgorithm, sig.SignatureClass, sig.Version, sig.Salt);
						FUnit.DoSignature(sig);
						break;
					case 10:
						break;
					default:
						throw new EElPGPInvalidPacketTypeException("Unexpected packet type " + p.Value.PacketType);
				}
			}
			if (!literal)
				throw new EElPGPStreamException("No literal data");
			return outp.ToArray();
		}
	}

	/// <summary>A clear-text signed message (RFC 4880 section 7): the dash-unescaped text is given out, its canonical form
	/// (trailing blanks removed, CRLF line ends) is checked against the armored signatures with the keys of Keyring.</summary>
	public class TElPGPClearTextVerifyingStream : TElPGPStream
	{
		public TElPGPKeyring Keyring;
		public TSBPGPKeyIDsEvent FOnKeyIDs;
		public TSBPGPSignaturesEvent FOnSignatures;
		public Stream TempStream;

		protected internal override byte[] Process(byte[] Input)
		{
			string all = Encoding.UTF8.GetString(Input).Replace("\r\n", "\n");
			string[] lines = all.Split('\n');
			int i = 0;
			while (i < lines.Length && !lines[i].StartsWith("-----BEGIN PGP SIGNED MESSAGE-----"))
				i++;
			for (i++; i < lines.Length && lines[i].Trim() != ""; i++)
			{
			}
			List<string> text = new List<string>();
			for (i++; i < lines.Length && !lines[i].StartsWith("-----BEGIN PGP SIGNATURE-----"); i++)
				text.Add(lines[i].StartsWith("- ") ? lines[i].Substring(2) : lines[i]);
			if (i == lines.Length)
				throw new EElPGPVerifyingStreamException("No signature block");
			StringBuilder canon = new StringBuilder();
			for (int k = 0; k < text.Count; k++)
			{
				if (k > 0)
					canon.Append("\r\n");
				canon.Append(text[k].TrimEnd(' ', '\t'));
			}
			byte[] shown = Encoding.UTF8.GetBytes(string.Join("\r\n", text.ToArray()));
			Stream buffer = TempStream ?? new MemoryStream();
			buffer.Write(shown, 0, shown.Length);
			byte[] sigData = new TElPGPDearmoringStream().Process(Encoding.ASCII.GetBytes(string.Join("\n", lines, i, lines.Length - i)));
			List<TElPGPSignature> sigs = new List<TElPGPSignature>();
			foreach (KeyValuePair<int, TElPGPAnyPacket> p in TElPGPAnyPacket.Split(sigData))
				if (p.Value.PacketType == 2)
					sigs.Add(new TElPGPSignature(TElPGPAnyPacket.Load<TElPGPSignatureEntity>(sigData, p.Key)));
			byte[][] ids = new byte[sigs.Count][];
			TSBPGPSignatureValidity[] vals = new TSBPGPSignatureValidity[sigs.Count];
			byte[] canonical = Encoding.UTF8.GetBytes(canon.ToString());
			for (int k = 0; k < sigs.Count; k++)
			{
				ids[k] = sigs[k].SignerKeyID();
				TElPGPHashingPool pool = new TElPGPHashingPool();
				pool.Add(sigs[k].HashAlgorithm, sigs[k].Salt, true);
				pool.Update(canonical, 0, canonical.Length);
				TElPGPCustomPublicKey key = null;
				if (pool.Count == 0)
					vals[k] = TSBPGPSignatureValidity.svUnknownAlgorithm;
				else if (Keyring == null || Keyring.FindPublicKeyByID(ids[k], ref key, 0) <= 0)
					vals[k] = TSBPGPSignatureValidity.svNoKey;
				else
					vals[k] = key.Verify(pool[0], sigs[k], null) ? TSBPGPSignatureValidity.svValid : TSBPGPSignatureValidity.svCorrupted;
			}
			if (FOnKeyIDs != null)
				FOnKeyIDs(this, ids);
			if (FOnSignatures != null)
				FOnSignatures(this, sigs.ToArray(), vals);
			return shown;
		}
	}

	/// <summary>Hash contexts over the same data, one per (algorithm, salt). Text pools hash the data with line ends made
	/// CRLF (CompMode: as the data is, for writers that hashed text unchanged). A v6 salt is hashed before the data.</summary>
	public class TElPGPHashingPool : SBBaseClasses.TSBDisposableBase
	{
		protected internal List<SBHashFunction.TElHashFunction> FContexts = new List<SBHashFunction.TElHashFunction>();
		protected internal List<int> FAlgorithms = new List<int>();
		protected internal List<byte[]> FSalts = new List<byte[]>();
		protected internal bool FLastCR;
		public bool DataIsText;
		public bool CompMode;

		public int Count { get { return FContexts.Count; } }
		public SBHashFunction.TElHashFunction this[int Index] { get { return FContexts[Index]; } }

		public void Clear()
		{
			FContexts.Clear();
			FAlgorithms.Clear();
			FSalts.Clear();
			FLastCR = false;
		}

		/// <summary>A context for the algorithm and salt; with Unique none when one is there already. Algorithms the crypto
		/// provider lacks get none.</summary>
		public void Add(int HashAlg, byte[] Salt, bool Unique)
		{
			if (Unique && GetContextByAlgorithm(HashAlg, Salt) >= 0)
				return;
			SBHashFunction.TElHashFunction h;
			try
			{
				h = new SBHashFunction.TElHashFunction(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(HashAlg));
			}
			catch (Exception)
			{
				return;
			}
			byte[] salt = Salt ?? new byte[0];
			if (salt.Length > 0)
				h.Update(salt, 0, salt.Length);
			FContexts.Add(h);
			FAlgorithms.Add(HashAlg);
			FSalts.Add(salt);
		}

		public int GetContextByAlgorithm(int HashAlg, byte[] Salt)
		{
			byte[] salt = Salt ?? new byte[0];
			for (int i = 0; i < FContexts.Count; i++)
				if (FAlgorithms[i] == HashAlg && FSalts[i].Length == salt.Length && (salt.Length == 0 || SBPGPUtils.__Global.CompareKeyID(FSalts[i], salt)))
					return i;
			return -1;
		}

		public void Update(byte[] Buffer, int Start, int Count)
		{
			if (FContexts.Count == 0 || Count <= 0)
				return;
			byte[] data = PGPBytes.Slice(Buffer, Start, Count);
			if (DataIsText && !CompMode)
			{
				MemoryStream m = new MemoryStream();
				foreach (byte b in data)
				{
					if (b == (byte)'\n' && !FLastCR)
						m.WriteByte((byte)'\r');
					m.WriteByte(b);
					FLastCR = b == (byte)'\r';
				}
				data = m.ToArray();
			}
			foreach (SBHashFunction.TElHashFunction h in FContexts)
				h.Update(data, 0, data.Length);
		}

		/// <summary>End of the data: the line-end state is reset (the contexts stay open for the verifiers).</summary>
		public void NFinalize()
		{
			FLastCR = false;
		}
	}
}
