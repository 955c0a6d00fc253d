using System;
using System.Collections.Generic;
using System.IO;
using SBPGPEntities;

// The OpenPGP key classes and keyring (absent from the first commit in the form their callers use; the first-commit
// SBPGPSecretKey.designtime.cs needs the signature, trust and stream-processor units), written from their callers
// (Core.NativePgpKey, Core.KeyringComponent, Core.PgpFileWriter, TElPGPWriter, SBXMLEnc, Core.CommonHelpers): a key is
// its key packet (TElPGPPublicKeyEntity / TElPGPSecretKeyEntity) with the packets that follow it (user IDs, signatures)
// kept as read, v4 key IDs and fingerprints, RSA secret values opened with the passphrase.
namespace SBPGPKeys
{
	public partial class TElPGPCustomPublicKey : SBBaseClasses.TSBDisposableBase
	{
		protected internal List<TElPGPKeySignature> FSignatures = new List<TElPGPKeySignature>();
		protected internal TElPGPPublicKeyEntity FEntity = new TElPGPPublicKeyEntity();
		/// <summary>Packets that follow the key packet (signatures, user IDs of a primary key), raw, in order.</summary>
		protected internal List<byte[]> FPackets = new List<byte[]>();
		protected internal bool FEnabled = true;

		public bool Enabled { get { return FEnabled; } set { FEnabled = value; } }
		public int Version { get { return FEntity.Version; } }
		public DateTime Timestamp { get { return FEntity.Timestamp; } }
		public int Expires { get { return FEntity.Expires; } }
		public int PublicKeyAlgorithm { get { return FEntity.PublicKeyAlgorithm; } }
		public int BitsInKey { get { return PGPKeyHelper.MPIBits(FEntity[0]); } }
		public int QBits { get { return PublicKeyAlgorithm == 17 ? PGPKeyHelper.MPIBits(FEntity[1]) : 0; } }
		public int Curve { get { return 0; } }
		/// <summary>True when the algorithm can encrypt (and, with UseKeyFlags, the self-signatures' key flags allow it);
		/// with IncludeSubkeys also when a subkey can.</summary>
		public bool IsEncryptingKey(bool IncludeSubkeys, bool UseKeyFlags = false)
		{
			int a = PublicKeyAlgorithm;
			bool can = (a == 1 || a == 2 || a == 16 || a == 18 || a == 20) && (!UseKeyFlags || (KeyFlags() & 0x0C) != 0);
			return can || (IncludeSubkeys && SubkeyCan(true, UseKeyFlags));
		}

		public bool IsSigningKey(bool IncludeSubkeys, bool UseKeyFlags = false)
		{
			int a = PublicKeyAlgorithm;
			bool can = (a == 1 || a == 3 || a == 17 || a == 19 || a == 22) && (!UseKeyFlags || (KeyFlags() & 0x02) != 0);
			return can || (IncludeSubkeys && SubkeyCan(false, UseKeyFlags));
		}

		protected internal virtual bool SubkeyCan(bool Encrypt, bool UseKeyFlags) { return false; }

		/// <summary>Key flags (subpacket 27) of the key's signatures; all usages when none carries them.</summary>
		protected internal virtual int KeyFlags()
		{
			List<TElPGPKeySignature> sigs = new List<TElPGPKeySignature>(FSignatures);
			TElPGPPublicKey main = this as TElPGPPublicKey;
			if (main != null)
				foreach (TElPGPCustomUser u in main.FUsers)
					sigs.AddRange(u.FSignatures);
			foreach (TElPGPKeySignature s in sigs)
			{
				byte[] f = s.Subpacket(27);
				if (f != null && f.Length > 0)
					return f[0];
			}
			return 0xFF;
		}

		public byte[] KeyFP() { return PGPKeyHelper.Fingerprint(FEntity); }

		public byte[] KeyID()
		{
			byte[] fp = KeyFP();
			byte[] id = new byte[8];
			Array.Copy(fp, fp.Length - 8, id, 0, 8);
			return id;
		}

		public bool Compare(TElPGPCustomPublicKey Key)
		{
			return Key != null && SBPGPUtils.__Global.CompareKeyID(KeyFP(), Key.KeyFP());
		}

		public virtual void Assign(TElPGPCustomPublicKey Source)
		{
			FEntity = new TElPGPPublicKeyEntity();
			FEntity.Assign(Source.FEntity);
			FPackets = new List<byte[]>(Source.FPackets);
			FSignatures = new List<TElPGPKeySignature>(Source.FSignatures);
			FEnabled = Source.FEnabled;
		}

		public SBPublicKeyCrypto.TElPublicKeyMaterial ExportKeyMaterial() { throw new System.NotSupportedException("Exporting a PGP key's material is not supported"); }

		protected internal virtual void SaveTo(Stream Stream, bool Subkey)
		{
			FEntity.FPacketType = (byte)(Subkey ? 14 : 6);
			FEntity.Save(Stream, null);
			foreach (byte[] p in FPackets)
				Stream.Write(p, 0, p.Length);
		}
	}

	public partial class TElPGPPublicKey : TElPGPCustomPublicKey
	{
		public TElPGPSecretKey SecretKey;
		protected internal List<TElPGPCustomUser> FUsers = new List<TElPGPCustomUser>();
		protected internal List<TElPGPPublicSubkey> FSubkeys = new List<TElPGPPublicSubkey>();

		public int UserIDCount { get { return FUsers.Count; } }
		public TElPGPUserID get_UserIDs(int Index) { FUsers[Index].FOwner = this; return (TElPGPUserID)FUsers[Index]; }
		public int SubkeyCount { get { return FSubkeys.Count; } }
		public TElPGPPublicSubkey this[int Index] { get { return FSubkeys[Index]; } }

		public int AddSubkey(TElPGPPublicSubkey Subkey)
		{
			TElPGPPublicSubkey copy = new TElPGPPublicSubkey();
			copy.Assign(Subkey);
			copy.Supkey = this;
			FSubkeys.Add(copy);
			return FSubkeys.Count - 1;
		}

		public void RemoveSubkey(int Index) { FSubkeys.RemoveAt(Index); }

		protected internal override bool SubkeyCan(bool Encrypt, bool UseKeyFlags)
		{
			foreach (TElPGPPublicSubkey s in FSubkeys)
				if (Encrypt ? s.IsEncryptingKey(false, UseKeyFlags) : s.IsSigningKey(false, UseKeyFlags))
					return true;
			return false;
		}

		public override void Assign(TElPGPCustomPublicKey Source)
		{
			base.Assign(Source);
			FUsers.Clear();
			FSubkeys.Clear();
			TElPGPPublicKey src = Source as TElPGPPublicKey;
			if (src == null)
				return;
			foreach (TElPGPCustomUser u in src.FUsers)
			{
				TElPGPUserID copy = new TElPGPUserID(u.Name);
				copy.FSignatures.AddRange(u.FSignatures);
				FUsers.Add(copy);
			}
			foreach (TElPGPPublicSubkey s in src.FSubkeys)
				AddSubkey(s);
		}

		protected internal override void SaveTo(Stream Stream, bool Subkey)
		{
			base.SaveTo(Stream, false);
			foreach (TElPGPPublicSubkey s in FSubkeys)
				s.SaveTo(Stream, true);
		}
	}

	public partial class TElPGPPublicSubkey : TElPGPCustomPublicKey
	{
		public TElPGPSecretSubkey SecretKey;
		public TElPGPPublicKey Supkey;

		public int SignatureCount { get { return FSignatures.Count; } }
		public TElPGPKeySignature this[int Index] { get { return FSignatures[Index]; } }
	}

	public partial class TElPGPCustomUser : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FName = "";
		protected internal TElPGPPublicKey FOwner;
		protected internal List<TElPGPKeySignature> FSignatures = new List<TElPGPKeySignature>();
		public string Name { get { return FName; } set { FName = value; } }
	}

	public partial class TElPGPUserID : TElPGPCustomUser
	{
		public TElPGPUserID(string Name) { FName = Name; }

		public int SignatureCount { get { return FSignatures.Count; } }
		public TElPGPKeySignature this[int Index] { get { return FSignatures[Index]; } }
	}

	/// <summary>A signature packet on a user ID or subkey, kept as read; the key expiration time (hashed subpacket 9) read from it.</summary>
	public partial class TElPGPKeySignature
	{
		protected internal byte[] FPacket;

		public TElPGPKeySignature(byte[] Packet) { FPacket = Packet; Loaded(); }

		partial void Loaded();

		/// <summary>Seconds from key creation to expiry (0: none) in a v4 signature.</summary>
		public int KeyExpirationTime
		{
			get
			{
				byte[] v = Subpacket(9);
				return v == null || v.Length < 4 ? 0 : (v[0] << 24) | (v[1] << 16) | (v[2] << 8) | v[3];
			}
		}

		/// <summary>The data of the first hashed subpacket of Type in a v4 signature; null when absent.</summary>
		public byte[] Subpacket(int Type)
		{
			int len = PGPKeyHelper.BodyLength(FPacket);
			int p = FPacket.Length - len;
			if (len < 6 || FPacket[p] != 4)
				return null;
			int end = p + 6 + ((FPacket[p + 4] << 8) | FPacket[p + 5]);
			for (int i = p + 6; i < end && end <= FPacket.Length; )
			{
				int sl = FPacket[i++];
				if (sl >= 192 && sl < 255) { sl = ((sl - 192) << 8) + FPacket[i++] + 192; }
				else if (sl == 255) { sl = (FPacket[i] << 24) | (FPacket[i + 1] << 16) | (FPacket[i + 2] << 8) | FPacket[i + 3]; i += 4; }
				if (sl < 1 || i + sl > end)
					return null;
				if ((FPacket[i] & 0x7F) == Type)
					return PGPKeyHelper.Slice(FPacket, i + 1, sl - 1);
				i += sl;
			}
			return null;
		}
	}

	public partial class TElPGPCustomSecretKey : SBBaseClasses.TSBDisposableBase
	{
		public string Passphrase = "";
		protected internal TElPGPSecretKeyEntity FEntity = new TElPGPSecretKeyEntity();
		protected internal int FCurve;
		protected internal bool FEnabled = true;
		protected internal TElPGPCustomPublicKey FPublic;

		public TElPGPCustomPublicKey PublicKey { get { return FPublic; } }
		public bool Enabled { get { return FEnabled; } set { FEnabled = value; } }
		public int Version { get { return FEntity.Version; } }
		public DateTime Timestamp { get { return FEntity.Timestamp; } }
		public int Expires { get { return FEntity.Expires; } }
		public int PublicKeyAlgorithm { get { return FEntity.PublicKeyAlgorithm; } }
		public int BitsInKey { get { return FPublic.BitsInKey; } }
		public int QBits { get { return FPublic.QBits; } }
		public int Curve { get { return FCurve; } set { FCurve = value; } }
		public bool IsEncryptingKey(bool IncludeSubkeys, bool UseKeyFlags = false) { return FPublic.IsEncryptingKey(IncludeSubkeys, UseKeyFlags); }
		public bool IsSigningKey(bool IncludeSubkeys, bool UseKeyFlags = false) { return FPublic.IsSigningKey(IncludeSubkeys, UseKeyFlags); }
		public int EncryptionAlgorithm { get { return FEntity.SymmetricAlgorithm; } }
		public SBPGPConstants.TSBPGPProtectionType Protection
		{
			get { return FEntity.S2KUsage == 0 ? SBPGPConstants.TSBPGPProtectionType.ptNone : (FEntity.S2KUsage == 254 ? SBPGPConstants.TSBPGPProtectionType.ptHigh : SBPGPConstants.TSBPGPProtectionType.ptNormal); }
		}

		public byte[] KeyFP() { return FPublic.KeyFP(); }
		public byte[] KeyID() { return FPublic.KeyID(); }
		public bool Compare(TElPGPCustomSecretKey Key) { return Key != null && FPublic.Compare(Key.FPublic); }

		public virtual void Assign(TElPGPCustomSecretKey Source)
		{
			FEntity = new TElPGPSecretKeyEntity();
			FEntity.Assign(Source.FEntity);
			FEnabled = Source.FEnabled;
			Passphrase = Source.Passphrase;
		}

		/// <summary>True when Passphrase opens the secret values (their SHA-1 or checksum matches).</summary>
		public bool PassphraseValid() { return DecryptSecret() != null; }

		public SBPublicKeyCrypto.TElPublicKeyMaterial ExportKeyMaterial(bool Public) { throw new System.NotSupportedException("Exporting a PGP key's material is not supported"); }

		/// <summary>The secret MPIs (without check value) opened with Passphrase; null when the passphrase is wrong.</summary>
		protected internal byte[] DecryptSecret()
		{
			byte[] data = FEntity.EncryptedKey;
			int usage = FEntity.S2KUsage;
			if (usage == 0)
				return PGPKeyHelper.CheckSum16(data, data.Length - 2) ? PGPKeyHelper.Take(data, data.Length - 2) : null;
			if (usage != 254 && usage != 255)
				throw new SBPGPExceptions.EElPGPException("Unsupported secret key protection");
			int alg = FEntity.SymmetricAlgorithm;
			byte[] key = FEntity.S2K.GetSymmetricKey(Passphrase, SBPGPUtils.__Global.SKGetKeySize(alg));
			SBSymmetricCrypto.TElSymmetricCrypto crypto = null;
			SBPGPUtils.__Global.SymmetricInitialize(alg, ref crypto, key, FEntity.IV);
			if (crypto == null)
				throw new SBPGPExceptions.EElPGPException("Unsupported symmetric algorithm");
			byte[] plain = new byte[data.Length];
			int size = plain.Length;
			try
			{
				crypto.Decrypt(data, 0, data.Length, ref plain, 0, ref size);
			}
			finally
			{
				SBPGPUtils.__Global.SymmetricFinalize(ref crypto);
			}
			if (usage == 254)
			{
				int n = plain.Length - 20;
				if (n < 0 || !SBPGPUtils.__Global.CompareKeyID(PGPKeyHelper.SHA1(plain, n), PGPKeyHelper.Slice(plain, n, 20)))
					return null;
				return PGPKeyHelper.Take(plain, n);
			}
			return PGPKeyHelper.CheckSum16(plain, plain.Length - 2) ? PGPKeyHelper.Take(plain, plain.Length - 2) : null;
		}

		protected internal void SaveTo(Stream Stream, bool Subkey, bool Signatures)
		{
			FEntity.FPacketType = (byte)(Subkey ? 7 : 5);
			FEntity.Save(Stream, null);
			foreach (byte[] p in FPublic.FPackets)
				if (Signatures || p.Length < 1 || PGPKeyHelper.Tag(p) != 2)
					Stream.Write(p, 0, p.Length);
		}
	}

	public partial class TElPGPSecretKey : TElPGPCustomSecretKey
	{
		protected internal List<TElPGPSecretSubkey> FSubkeys = new List<TElPGPSecretSubkey>();

		public TElPGPSecretKey() { FPublic = new TElPGPPublicKey(); ((TElPGPPublicKey)FPublic).SecretKey = this; }

		public new TElPGPPublicKey PublicKey { get { return (TElPGPPublicKey)FPublic; } }
		public int SubkeyCount { get { return FSubkeys.Count; } }
		public TElPGPSecretSubkey this[int Index] { get { return FSubkeys[Index]; } }

		public int AddSubkey(TElPGPSecretSubkey Subkey)
		{
			TElPGPSecretSubkey copy = new TElPGPSecretSubkey();
			copy.Assign(Subkey);
			copy.Supkey = this;
			FSubkeys.Add(copy);
			PublicKey.FSubkeys.Add((TElPGPPublicSubkey)copy.FPublic);
			((TElPGPPublicSubkey)copy.FPublic).Supkey = PublicKey;
			return FSubkeys.Count - 1;
		}

		public void RemoveSubkey(int Index)
		{
			PublicKey.FSubkeys.Remove((TElPGPPublicSubkey)FSubkeys[Index].FPublic);
			FSubkeys.RemoveAt(Index);
		}

		public override void Assign(TElPGPCustomSecretKey Source)
		{
			base.Assign(Source);
			FPublic.Assign(Source.FPublic);
			PublicKey.FSubkeys.Clear();
			FSubkeys.Clear();
			TElPGPSecretKey src = Source as TElPGPSecretKey;
			if (src != null)
				foreach (TElPGPSecretSubkey s in src.FSubkeys)
					AddSubkey(s);
		}
	}

	public partial class TElPGPSecretSubkey : TElPGPCustomSecretKey
	{
		public TElPGPSecretKey Supkey;

		public TElPGPSecretSubkey() { FPublic = new TElPGPPublicSubkey(); ((TElPGPPublicSubkey)FPublic).SecretKey = this; }

		public new TElPGPPublicSubkey PublicKey { get { return (TElPGPPublicSubkey)FPublic; } }

		public override void Assign(TElPGPCustomSecretKey Source)
		{
			base.Assign(Source);
			FPublic.Assign(Source.FPublic);
		}
	}

	/// <summary>Public and secret keys read from / written to OpenPGP transferable key sequences (binary or armored).</summary>
	public class TElPGPKeyring : SBBaseClasses.TSBDisposableBase
	{
		protected internal List<TElPGPPublicKey> FPublicKeys = new List<TElPGPPublicKey>();
		protected internal List<TElPGPSecretKey> FSecretKeys = new List<TElPGPSecretKey>();
		protected internal SBStringList.TElStringList FArmorHeaders = new SBStringList.TElStringList();

		public string ArmorBoundary = "";
		public bool SaveSecretKeySignatures;
		public bool WriteTrust;

		public TElPGPKeyring(object AOwner) { }

		public SBStringList.TElStringList ArmorHeaders { get { return FArmorHeaders; } }
		public int PublicCount { get { return FPublicKeys.Count; } }
		public int SecretCount { get { return FSecretKeys.Count; } }
		public TElPGPPublicKey this[int Index] { get { return FPublicKeys[Index]; } }
		public TElPGPSecretKey get_SecretKeys(int Index) { return FSecretKeys[Index]; }

		public void Clear()
		{
			FPublicKeys.Clear();
			FSecretKeys.Clear();
		}

		public int AddPublicKey(TElPGPPublicKey Key)
		{
			if (Key.SecretKey is TElPGPSecretKey)
				return AddSecretKey((TElPGPSecretKey)Key.SecretKey);
			TElPGPPublicKey copy = new TElPGPPublicKey();
			copy.Assign(Key);
			FPublicKeys.Add(copy);
			return FPublicKeys.Count - 1;
		}

		public int AddSecretKey(TElPGPSecretKey Key)
		{
			TElPGPSecretKey copy = new TElPGPSecretKey();
			copy.Assign(Key);
			FSecretKeys.Add(copy);
			FPublicKeys.Add(copy.PublicKey);
			return FSecretKeys.Count - 1;
		}

		/// <summary>The key or subkey with KeyID among the public keys from StartIndex on: it is put in Key and its top-level
		/// key's number, counted from 1, is returned (0: none).</summary>
		public int FindPublicKeyByID(byte[] KeyID, ref TElPGPCustomPublicKey Key, int StartIndex)
		{
			for (int i = Math.Max(StartIndex, 0); i < FPublicKeys.Count; i++)
			{
				List<TElPGPCustomPublicKey> keys = new List<TElPGPCustomPublicKey>();
				keys.Add(FPublicKeys[i]);
				keys.AddRange(FPublicKeys[i].FSubkeys);
				foreach (TElPGPCustomPublicKey k in keys)
					if (SBPGPUtils.__Global.CompareKeyID(k.KeyID(), KeyID))
					{
						Key = k;
						return i + 1;
					}
			}
			return 0;
		}

		public void RemovePublicKey(int Index, bool RemoveSecret)
		{
			TElPGPPublicKey key = FPublicKeys[Index];
			FPublicKeys.RemoveAt(Index);
			if (RemoveSecret && key.SecretKey != null)
				FSecretKeys.Remove((TElPGPSecretKey)key.SecretKey);
		}

		/// <summary>Keys whose ID (long or short hex) or first user name contains Filter (all when empty).</summary>
		public void ListKeys(bool PublicOnly, string Filter, ref SBLists.ArrayList Keys)
		{
			foreach (TElPGPPublicKey k in FPublicKeys)
			{
				string id = SBPGPUtils.__Global.KeyID2Str(k.KeyID(), true);
				if (string.IsNullOrEmpty(Filter) || id.IndexOf(Filter, StringComparison.OrdinalIgnoreCase) >= 0 ||
					(k.UserIDCount > 0 && k.get_UserIDs(0).Name.IndexOf(Filter, StringComparison.OrdinalIgnoreCase) >= 0))
					Keys.Add(!PublicOnly && k.SecretKey != null ? (object)k.SecretKey : k);
			}
		}

		public void Load(string PublicKeysFile, string SecretKeysFile, bool Clear)
		{
			if (Clear)
				this.Clear();
			foreach (string f in new string[] { PublicKeysFile, SecretKeysFile })
				if (!string.IsNullOrEmpty(f))
					using (FileStream s = new FileStream(f, FileMode.Open, FileAccess.Read))
						Load(s, null, false);
		}

		public void Load(Stream PublicKeys, Stream SecretKeys, bool Clear)
		{
			if (Clear)
				this.Clear();
			foreach (Stream s in new Stream[] { PublicKeys, SecretKeys })
				if (s != null)
					LoadPackets(PGPKeyHelper.Dearmor(s));
		}

		protected internal void LoadPackets(byte[] Data)
		{
			int pos = 0;
			TElPGPPublicKey pub = null;
			TElPGPSecretKey sec = null;
			List<byte[]> tail = null;
			TElPGPCustomUser user = null;
			TElPGPCustomPublicKey signed = null;
			while (pos < Data.Length)
			{
				int start = pos;
				int tag = PGPKeyHelper.ReadHeader(Data, ref pos);
				byte[] packet = new byte[pos - start];
				Array.Copy(Data, start, packet, 0, packet.Length);
				MemoryStream ms = new MemoryStream(packet);
				if (tag == 6)
				{
					pub = new TElPGPPublicKey();
					pub.FEntity.LoadFromStream(ms);
					FPublicKeys.Add(pub);
					sec = null;
					user = null;
					signed = null;
					tail = pub.FPackets;
				}
				else if (tag == 5)
				{
					sec = new TElPGPSecretKey();
					sec.FEntity.LoadFromStream(ms);
					sec.FPublic.FEntity.AssignFromSecret(sec.FEntity);
					FSecretKeys.Add(sec);
					pub = sec.PublicKey;
					FPublicKeys.Add(pub);
					user = null;
					signed = null;
					tail = pub.FPackets;
				}
				else if (tag == 14 && pub != null && sec == null)
				{
					TElPGPPublicSubkey sub = new TElPGPPublicSubkey();
					sub.FEntity.LoadFromStream(ms);
					sub.Supkey = pub;
					pub.FSubkeys.Add(sub);
					signed = sub;
					tail = sub.FPackets;
				}
				else if (tag == 7 && sec != null)
				{
					TElPGPSecretSubkey sub = new TElPGPSecretSubkey();
					sub.FEntity.LoadFromStream(ms);
					sub.FPublic.FEntity.AssignFromSecret(sub.FEntity);
					sub.Supkey = sec;
					sec.FSubkeys.Add(sub);
					((TElPGPPublicSubkey)sub.FPublic).Supkey = pub;
					pub.FSubkeys.Add((TElPGPPublicSubkey)sub.FPublic);
					signed = sub.FPublic;
					tail = sub.FPublic.FPackets;
				}
				else if (tail != null)
				{
					if (tag == 13)
						pub.FUsers.Add(user = new TElPGPUserID(System.Text.Encoding.UTF8.GetString(packet, packet.Length - PGPKeyHelper.BodyLength(packet), PGPKeyHelper.BodyLength(packet))));
					else if (tag == 2 && (signed != null || user != null))
						(signed != null ? signed.FSignatures : user.FSignatures).Add(new TElPGPKeySignature(packet));
					if (tag != 12 || WriteTrust)
						tail.Add(packet);
				}
				else
					throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP key data");
			}
		}

		/// <summary>Writes the public keys to PublicKeys and the secret keys to SecretKeys (either may be null), armored when Armor.</summary>
		public void Save(Stream PublicKeys, Stream SecretKeys, bool Armor)
		{
			if (PublicKeys != null)
			{
				MemoryStream ms = new MemoryStream();
				foreach (TElPGPPublicKey k in FPublicKeys)
					k.SaveTo(ms, false);
				PGPKeyHelper.Write(PublicKeys, ms.ToArray(), Armor ? "PGP PUBLIC KEY BLOCK" : null, FArmorHeaders, ArmorBoundary);
			}
			if (SecretKeys != null)
			{
				MemoryStream ms = new MemoryStream();
				foreach (TElPGPSecretKey k in FSecretKeys)
				{
					k.SaveTo(ms, false, true);
					foreach (TElPGPSecretSubkey s in k.FSubkeys)
						s.SaveTo(ms, true, SaveSecretKeySignatures);
				}
				PGPKeyHelper.Write(SecretKeys, ms.ToArray(), Armor ? "PGP PRIVATE KEY BLOCK" : null, FArmorHeaders, ArmorBoundary);
			}
		}

		public void Save(string PublicKeysFile, string SecretKeysFile, bool Armor)
		{
			if (!string.IsNullOrEmpty(PublicKeysFile))
				using (FileStream s = new FileStream(PublicKeysFile, FileMode.Create))
					Save(s, null, Armor);
			if (!string.IsNullOrEmpty(SecretKeysFile))
				using (FileStream s = new FileStream(SecretKeysFile, FileMode.Create))
					Save(null, s, Armor);
		}
	}
}
