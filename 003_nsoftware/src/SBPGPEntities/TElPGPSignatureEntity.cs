using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SBPGPExceptions;
using SBPGPUtils;

// The signature packet of SBPGPEntities and its subpackets (absent from the first commit), written from their callers
// (the first-commit SBPGPKeys.TElPGPSignature, Core.PgpSignatureCore, Pgp.TElPGPReader and the first-commit subpacket
// classes TElPGPIntendedRecipientFPRSignatureSubpacket / TElPGPPreferredAEADCiphersuitesSignatureSubpacket): RFC 4880
// section 5.2 (v3, v4) and RFC 9580 (v6: four-byte area lengths, salt). A subpacket keeps its body as read; the typed
// subpackets read and write their values in that body. The trust packet (tag 12) the first-commit TElPGPTrust holds.
namespace SBPGPEntities
{
	public class TElPGPSignatureSubpacket : SBBaseClasses.TSBDisposableBase
	{
		protected internal bool FHashed = true;
		protected internal bool FCritical;
		protected internal byte FType;
		protected internal byte[] FData = new byte[0];

		internal virtual byte GetPacketType() { return FType; }

		protected internal virtual void LoadFromBuffer(byte[] Buffer, int Size)
		{
			FData = new byte[Size];
			Array.Copy(Buffer, FData, Size);
		}

		/// <summary>Only the needed size is reported when Buffer is null or too small.</summary>
		protected internal virtual void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if (Buffer == null || Size < FData.Length)
			{
				Size = FData.Length;
				return;
			}
			Array.Copy(FData, Buffer, FData.Length);
			Size = FData.Length;
		}

		public virtual void Assign(object Source)
		{
			TElPGPSignatureSubpacket src = Source as TElPGPSignatureSubpacket;
			if (src == null)
				return;
			FHashed = src.FHashed;
			FCritical = src.FCritical;
			FType = src.FType;
			FData = (byte[])src.FData.Clone();
		}

		public virtual void AssignTo(object Dest)
		{
			TElPGPSignatureSubpacket dst = Dest as TElPGPSignatureSubpacket;
			if (dst != null)
				dst.Assign(this);
		}

		public bool Hashed { get { return FHashed; } set { FHashed = value; } }
		public bool Critical { get { return FCritical; } set { FCritical = value; } }
		public byte SubpacketType { get { return GetPacketType(); } }

		protected internal uint GetUInt32()
		{
			return FData.Length < 4 ? 0u : ((uint)FData[0] << 24) | ((uint)FData[1] << 16) | ((uint)FData[2] << 8) | FData[3];
		}

		protected internal void SetUInt32(uint Value)
		{
			FData = new byte[] { (byte)(Value >> 24), (byte)(Value >> 16), (byte)(Value >> 8), (byte)Value };
		}

		protected internal bool GetFlag() { return FData.Length > 0 && FData[0] != 0; }
		protected internal void SetFlag(bool Value) { FData = new byte[] { (byte)(Value ? 1 : 0) }; }
		protected internal string GetText(int Start) { return FData.Length <= Start ? "" : Encoding.UTF8.GetString(FData, Start, FData.Length - Start).TrimEnd('\0'); }
	}

	public class TElPGPCreationTimeSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 2; }
		public DateTime CreationTime
		{
			get { return SBPGPUtils.__Global.TimestampToDateTime(GetUInt32()); }
			set { SetUInt32(SBPGPUtils.__Global.DateTimeToTimestamp(value)); }
		}
	}

	public class TElPGPExpirationTimeSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 3; }
		public int ExpirationTime { get { return (int)GetUInt32(); } set { SetUInt32((uint)value); } }
	}

	public class TElPGPExportableCertificationSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 4; }
		public bool Exportable { get { return GetFlag(); } set { SetFlag(value); } }
	}

	public class TElPGPTrustSignatureSubpacket : TElPGPSignatureSubpacket
	{
		public TElPGPTrustSignatureSubpacket() { FData = new byte[2]; }
		internal override byte GetPacketType() { return 5; }
		public byte Level { get { return FData.Length > 0 ? FData[0] : (byte)0; } set { FData = new byte[] { value, Amount }; } }
		public byte Amount { get { return FData.Length > 1 ? FData[1] : (byte)0; } set { FData = new byte[] { Level, value }; } }
	}

	public class TElPGPRegularExpressionSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 6; }
		/// <summary>Null-terminated on the wire.</summary>
		public string Expression
		{
			get { return GetText(0); }
			set { byte[] t = Encoding.UTF8.GetBytes(value ?? ""); FData = new byte[t.Length + 1]; Array.Copy(t, FData, t.Length); }
		}
	}

	public class TElPGPRevocableSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 7; }
		public bool Revocable { get { return GetFlag(); } set { SetFlag(value); } }
	}

	public class TElPGPKeyExpirationTimeSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 9; }
		public int Expires { get { return (int)GetUInt32(); } set { SetUInt32((uint)value); } }
	}

	/// <summary>A list of one-byte algorithm numbers in order of preference.</summary>
	public class TElPGPPreferredAlgorithmsSignatureSubpacket : TElPGPSignatureSubpacket
	{
		/// <summary>Growing the count adds zero entries, shrinking it drops the last ones.</summary>
		public int PreferredCount { get { return FData.Length; } set { byte[] d = new byte[value]; Array.Copy(FData, d, Math.Min(value, FData.Length)); FData = d; } }
		public byte this[int Index] { get { return FData[Index]; } set { FData[Index] = value; } }
		public void AddPreferred(byte Algorithm)
		{
			byte[] d = new byte[FData.Length + 1];
			Array.Copy(FData, d, FData.Length);
			d[FData.Length] = Algorithm;
			FData = d;
		}
		public void ClearPreferred() { FData = new byte[0]; }
	}

	public class TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket : TElPGPPreferredAlgorithmsSignatureSubpacket
	{
		internal override byte GetPacketType() { return 11; }
	}

	public class TElPGPRevocationKeySignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 12; }
	}

	public class TElPGPIssuerKeyIDSignatureSubpacket : TElPGPSignatureSubpacket
	{
		public TElPGPIssuerKeyIDSignatureSubpacket() { FData = new byte[8]; }
		internal override byte GetPacketType() { return 16; }
		public byte[] KeyID { get { return (byte[])FData.Clone(); } set { FData = (byte[])value.Clone(); } }
	}

	public class TElPGPNotationDataSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 20; }
	}

	public class TElPGPPreferredHashAlgorithmsSignatureSubpacket : TElPGPPreferredAlgorithmsSignatureSubpacket
	{
		internal override byte GetPacketType() { return 21; }
	}

	public class TElPGPPreferredCompressionAlgorithmsSignatureSubpacket : TElPGPPreferredAlgorithmsSignatureSubpacket
	{
		internal override byte GetPacketType() { return 22; }
	}

	public class TElPGPKeyServerPreferencesSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 23; }
	}

	public class TElPGPPreferredKeyServerSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 24; }
	}

	public class TElPGPPrimaryUserIDSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 25; }
		public bool Primary { get { return GetFlag(); } set { SetFlag(value); } }
	}

	public class TElPGPPolicyURLSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 26; }
		public string URL { get { return GetText(0); } set { FData = Encoding.UTF8.GetBytes(value ?? ""); } }
	}

	public class TElPGPKeyFlagsSignatureSubpacket : TElPGPSignatureSubpacket
	{
		public TElPGPKeyFlagsSignatureSubpacket() { FData = new byte[1]; }
		internal override byte GetPacketType() { return 27; }
		protected bool Get(int Bit) { return FData.Length > 0 && (FData[0] & Bit) != 0; }
		protected void Set(int Bit, bool Value)
		{
			if (FData.Length == 0)
				FData = new byte[1];
			FData[0] = (byte)(Value ? FData[0] | Bit : FData[0] & ~Bit);
		}
		public bool CertifyOtherKeys { get { return Get(0x01); } set { Set(0x01, value); } }
		public bool SignData { get { return Get(0x02); } set { Set(0x02, value); } }
		public bool EncryptData { get { return Get(0x04); } set { Set(0x04, value); } }
		public bool EncryptStorage { get { return Get(0x08); } set { Set(0x08, value); } }
		public bool SplitKey { get { return Get(0x10); } set { Set(0x10, value); } }
		public bool GroupKey { get { return Get(0x80); } set { Set(0x80, value); } }
	}

	public class TElPGPSignersUserIDSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 28; }
		public string UserID { get { return GetText(0); } set { FData = Encoding.UTF8.GetBytes(value ?? ""); } }
	}

	/// <summary>A reason code byte followed by the comment.</summary>
	public class TElPGPReasonForRevocationSignatureSubpacket : TElPGPSignatureSubpacket
	{
		public TElPGPReasonForRevocationSignatureSubpacket() { FData = new byte[1]; }
		internal override byte GetPacketType() { return 29; }
		public byte Reason { get { return FData.Length > 0 ? FData[0] : (byte)0; } set { FData[0] = value; } }
		public string Comment
		{
			get { return GetText(1); }
			set { byte[] t = Encoding.UTF8.GetBytes(value ?? ""); byte[] d = new byte[t.Length + 1]; d[0] = Reason; Array.Copy(t, 0, d, 1, t.Length); FData = d; }
		}
	}

	public class TElPGPFeaturesSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 30; }
	}

	public class TElPGPTargetSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 31; }
	}

	public class TElPGPEmbeddedSignatureSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 32; }
	}

	/// <summary>Key version byte, then the fingerprint; the key ID is its last 8 bytes (v4) or its first 8 (v5, v6).</summary>
	public class TElPGPIssuerFPRSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType() { return 33; }
		public byte[] Fingerprint
		{
			get { return FData.Length < 1 ? new byte[0] : PGPBytes.Slice(FData, 1, FData.Length - 1); }
			set { FData = new byte[value.Length + 1]; FData[0] = (byte)(value.Length == 20 ? 4 : 6); Array.Copy(value, 0, FData, 1, value.Length); }
		}
		public byte[] KeyID
		{
			get
			{
				byte[] fp = Fingerprint;
				if (fp.Length < 8)
					return new byte[8];
				return FData[0] == 4 ? PGPBytes.Slice(fp, fp.Length - 8, 8) : PGPBytes.Slice(fp, 0, 8);
			}
		}
	}

	/// <summary>An X.509 certificate (DER) carried in a signature; subpacket type 100 (RFC 4880's private range).</summary>
	public class TElPGPX509SignatureSubpacket : TElPGPSignatureSubpacket
	{
		protected internal SBX509.TElX509Certificate FCertificate = new SBX509.TElX509Certificate();
		internal override byte GetPacketType() { return 100; }

		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			base.LoadFromBuffer(Buffer, Size);
			FCertificate.LoadFromBuffer(FData, 0, FData.Length);
		}

		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[] der;
			if (FCertificate.SaveToBuffer(out der))
				FData = der;
			base.SaveToBuffer(ref Buffer, ref Size);
		}

		public SBX509.TElX509Certificate Certificate { get { return FCertificate; } }
	}

	internal static class PGPBytes
	{
		internal static byte[] Slice(byte[] Data, int Index, int Count)
		{
			byte[] r = new byte[Count];
			Array.Copy(Data, Index, r, 0, Count);
			return r;
		}
	}

	/// <summary>The subpackets of a signature, hashed and unhashed, in order.</summary>
	public class TElPGPSignatureSubpackets
	{
		protected internal List<TElPGPSignatureSubpacket> FList = new List<TElPGPSignatureSubpacket>();

		public int Count { get { return FList.Count; } }
		public object this[int Index] { get { return FList[Index]; } }
		public int Add(TElPGPSignatureSubpacket Subpacket) { FList.Add(Subpacket); return FList.Count - 1; }
		public void Clear() { FList.Clear(); }

		protected internal int Find(byte Type, int Index)
		{
			for (int i = 0; i < FList.Count; i++)
				if (FList[i].SubpacketType == Type && Index-- == 0)
					return i;
			return -1;
		}

		public TElPGPSignatureSubpacket GetSubpacket(byte Type, int Index)
		{
			int i = Find(Type, Index);
			return i < 0 ? null : FList[i];
		}

		public bool RemoveSubpacket(byte Type, int Index) { return RemoveSubpacketByIndex(Find(Type, Index)); }

		public bool RemoveSubpacketByIndex(int Index)
		{
			if (Index < 0 || Index >= FList.Count)
				return false;
			FList.RemoveAt(Index);
			return true;
		}

		/// <summary>A subpacket object of the class for the wire type (the plain base for types without one).</summary>
		public static TElPGPSignatureSubpacket Create(byte Type)
		{
			switch (Type)
			{
				case 2: return new TElPGPCreationTimeSignatureSubpacket();
				case 3: return new TElPGPExpirationTimeSignatureSubpacket();
				case 4: return new TElPGPExportableCertificationSignatureSubpacket();
				case 5: return new TElPGPTrustSignatureSubpacket();
				case 6: return new TElPGPRegularExpressionSignatureSubpacket();
				case 7: return new TElPGPRevocableSignatureSubpacket();
				case 9: return new TElPGPKeyExpirationTimeSignatureSubpacket();
				case 11: return new TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket();
				case 12: return new TElPGPRevocationKeySignatureSubpacket();
				case 16: return new TElPGPIssuerKeyIDSignatureSubpacket();
				case 20: return new TElPGPNotationDataSignatureSubpacket();
				case 21: return new TElPGPPreferredHashAlgorithmsSignatureSubpacket();
				case 22: return new TElPGPPreferredCompressionAlgorithmsSignatureSubpacket();
				case 23: return new TElPGPKeyServerPreferencesSignatureSubpacket();
				case 24: return new TElPGPPreferredKeyServerSignatureSubpacket();
				case 25: return new TElPGPPrimaryUserIDSignatureSubpacket();
				case 26: return new TElPGPPolicyURLSignatureSubpacket();
				case 27: return new TElPGPKeyFlagsSignatureSubpacket();
				case 28: return new TElPGPSignersUserIDSignatureSubpacket();
				case 29: return new TElPGPReasonForRevocationSignatureSubpacket();
				case 30: return new TElPGPFeaturesSignatureSubpacket();
				case 31: return new TElPGPTargetSignatureSubpacket();
				case 32: return new TElPGPEmbeddedSignatureSignatureSubpacket();
				case 33: return new TElPGPIssuerFPRSignatureSubpacket();
				case 35: return new TElPGPIntendedRecipientFPRSignatureSubpacket();
				case 39: return new TElPGPPreferredAEADCiphersuitesSignatureSubpacket();
				case 100: return new TElPGPX509SignatureSubpacket();
			}
			TElPGPSignatureSubpacket s = new TElPGPSignatureSubpacket();
			s.FType = Type;
			return s;
		}
	}

	/// <summary>Signature packet (tag 2).</summary>
	public class TElPGPSignatureEntity : TElPGPEntity
	{
		protected internal byte FVersion = 4;
		protected internal byte FSignatureClass;
		protected internal int FPublicKeyAlgorithm;
		protected internal int FHashAlgorithm;
		protected internal DateTime FCreationTime;
		protected internal byte[] FKeyID = new byte[8];
		protected internal ushort FLeftBits;
		protected internal byte[] FSalt = new byte[0];
		protected internal TSBPGPSignatureMaterial FSignatureMaterial;
		protected internal TElPGPSignatureSubpackets FSubpackets = new TElPGPSignatureSubpackets();
		/// <summary>The hashed part as read (version through the hashed subpackets), which a verifier hashes.</summary>
		protected internal byte[] FHashedPart;

		public TElPGPSignatureEntity() : base() { FPacketType = 2; }

		public byte Version { get { return FVersion; } set { FVersion = value; } }
		public byte SignatureClass { get { return FSignatureClass; } set { FSignatureClass = value; } }
		public int PublicKeyAlgorithm { get { return FPublicKeyAlgorithm; } set { FPublicKeyAlgorithm = value; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public DateTime CreationTime { get { return FCreationTime; } set { FCreationTime = value; } }
		public byte[] KeyID { get { return FKeyID; } set { FKeyID = value; } }
		public ushort LeftBits { get { return FLeftBits; } set { FLeftBits = value; } }
		public byte[] Salt { get { return FSalt; } set { FSalt = value ?? new byte[0]; } }
		public TSBPGPSignatureMaterial SignatureMaterial { get { return FSignatureMaterial; } set { FSignatureMaterial = value; } }
		public TElPGPSignatureSubpackets Subpackets { get { return FSubpackets; } }

		/// <summary>The hashed part: as read, or built from the fields and hashed subpackets.</summary>
		public byte[] HashedPart
		{
			get
			{
				if (FHashedPart != null)
					return FHashedPart;
				MemoryStream m = new MemoryStream();
				WriteHashedPart(m);
				return m.ToArray();
			}
		}

		public void SaveToStream(Stream Stream) { Save(Stream, null); }

		protected internal override void BodyLoaded()
		{
			byte[] b = FBuffer;
			int p = 0;
			try
			{
				FVersion = b[p++];
				FSubpackets.Clear();
				if (FVersion == 2 || FVersion == 3)
				{
					if (b[p++] != 5)
						throw new EElPGPInvalidSignatureException("Invalid signature packet");
					FHashedPart = PGPBytes.Slice(b, p, 5);
					FSignatureClass = b[p++];
					FCreationTime = SBPGPUtils.__Global.TimestampToDateTime(ReadUInt(b, ref p, 4));
					FKeyID = PGPBytes.Slice(b, p, 8);
					p += 8;
					FPublicKeyAlgorithm = b[p++];
					FHashAlgorithm = b[p++];
				}
				else if (FVersion == 4 || FVersion == 6)
				{
					int lenSize = FVersion == 4 ? 2 : 4;
					FSignatureClass = b[p++];
					FPublicKeyAlgorithm = b[p++];
					FHashAlgorithm = b[p++];
					int hl = (int)ReadUInt(b, ref p, lenSize);
					ReadSubpackets(b, p, hl, true);
					p += hl;
					FHashedPart = PGPBytes.Slice(b, 0, p);
					int ul = (int)ReadUInt(b, ref p, lenSize);
					ReadSubpackets(b, p, ul, false);
					p += ul;
				}
				else
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version: " + FVersion);
				FLeftBits = (ushort)ReadUInt(b, ref p, 2);
				if (FVersion == 6)
				{
					int sl = b[p++];
					FSalt = PGPBytes.Slice(b, p, sl);
					p += sl;
				}
				FSignatureMaterial = new TSBPGPSignatureMaterial();
				if (FPublicKeyAlgorithm == 17 || FPublicKeyAlgorithm == 19 || FPublicKeyAlgorithm == 22 || FPublicKeyAlgorithm == 16 || FPublicKeyAlgorithm == 20)
				{
					FSignatureMaterial.Value0 = ReadMPI(b, ref p);
					FSignatureMaterial.Value1 = ReadMPI(b, ref p);
				}
				else if (FPublicKeyAlgorithm == 1 || FPublicKeyAlgorithm == 3)
					FSignatureMaterial.Value0 = ReadMPI(b, ref p);
				else
					FSignatureMaterial.Value0 = PGPBytes.Slice(b, p, b.Length - p);
			}
			catch (IndexOutOfRangeException)
			{
				throw new EElPGPInvalidSignatureException("Invalid signature packet");
			}
			catch (ArgumentException)
			{
				throw new EElPGPInvalidSignatureException("Invalid signature packet");
			}
		}

		protected internal override void BeforeSave()
		{
			MemoryStream m = new MemoryStream();
			if (FVersion == 2 || FVersion == 3)
			{
				m.WriteByte(FVersion);
				m.WriteByte(5);
				m.WriteByte(FSignatureClass);
				WriteUInt(m, SBPGPUtils.__Global.DateTimeToTimestamp(FCreationTime), 4);
				m.Write(FKeyID, 0, 8);
				m.WriteByte((byte)FPublicKeyAlgorithm);
				m.WriteByte((byte)FHashAlgorithm);
			}
			else
			{
				WriteHashedPart(m);
				byte[] area = Area(false);
				WriteUInt(m, (uint)area.Length, FVersion == 4 ? 2 : 4);
				m.Write(area, 0, area.Length);
			}
			WriteUInt(m, FLeftBits, 2);
			if (FVersion == 6)
			{
				m.WriteByte((byte)FSalt.Length);
				m.Write(FSalt, 0, FSalt.Length);
			}
			foreach (byte[] v in new byte[][] { FSignatureMaterial.Value0, FSignatureMaterial.Value1 })
				if (v != null)
					m.Write(v, 0, v.Length);
			FInternalBuffer = m.ToArray();
		}

		protected internal void WriteHashedPart(Stream m)
		{
			m.WriteByte(FVersion);
			m.WriteByte(FSignatureClass);
			m.WriteByte((byte)FPublicKeyAlgorithm);
			m.WriteByte((byte)FHashAlgorithm);
			byte[] area = Area(true);
			WriteUInt(m, (uint)area.Length, FVersion == 4 ? 2 : 4);
			m.Write(area, 0, area.Length);
		}

		/// <summary>The hashed or unhashed subpackets encoded (RFC 4880 5.2.3.1).</summary>
		protected internal byte[] Area(bool Hashed)
		{
			MemoryStream m = new MemoryStream();
			foreach (TElPGPSignatureSubpacket s in FSubpackets.FList)
			{
				if (s.Hashed != Hashed)
					continue;
				byte[] body = null;
				int size = 0;
				s.SaveToBuffer(ref body, ref size);
				body = new byte[size];
				s.SaveToBuffer(ref body, ref size);
				int len = size + 1;
				if (len < 192)
					m.WriteByte((byte)len);
				else if (len < 16320)
				{
					m.WriteByte((byte)(((len - 192) >> 8) + 192));
					m.WriteByte((byte)(len - 192));
				}
				else
				{
					m.WriteByte(255);
					WriteUInt(m, (uint)len, 4);
				}
				m.WriteByte((byte)(s.SubpacketType | (s.Critical ? 0x80 : 0)));
				m.Write(body, 0, size);
			}
			return m.ToArray();
		}

		protected internal void ReadSubpackets(byte[] B, int Start, int Length, bool Hashed)
		{
			int p = Start, end = Start + Length;
			if (end > B.Length)
				throw new EElPGPInvalidSignatureException("Invalid signature subpackets");
			while (p < end)
			{
				int len = B[p++];
				if (len >= 192 && len < 255)
					len = ((len - 192) << 8) + B[p++] + 192;
				else if (len == 255)
					len = (int)ReadUInt(B, ref p, 4);
				if (len < 1 || p + len > end)
					throw new EElPGPInvalidSignatureException("Invalid signature subpackets");
				TElPGPSignatureSubpacket s = TElPGPSignatureSubpackets.Create((byte)(B[p] & 0x7F));
				s.FCritical = (B[p] & 0x80) != 0;
				s.FHashed = Hashed;
				s.LoadFromBuffer(PGPBytes.Slice(B, p + 1, len - 1), len - 1);
				FSubpackets.Add(s);
				p += len;
			}
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			TElPGPSignatureEntity src = Source as TElPGPSignatureEntity;
			if (src == null)
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FVersion = src.FVersion;
			FSignatureClass = src.FSignatureClass;
			FPublicKeyAlgorithm = src.FPublicKeyAlgorithm;
			FHashAlgorithm = src.FHashAlgorithm;
			FCreationTime = src.FCreationTime;
			FKeyID = (byte[])src.FKeyID.Clone();
			FLeftBits = src.FLeftBits;
			FSalt = (byte[])src.FSalt.Clone();
			FSignatureMaterial = src.FSignatureMaterial;
			FHashedPart = src.FHashedPart;
			FSubpackets.Clear();
			foreach (TElPGPSignatureSubpacket s in src.FSubpackets.FList)
			{
				TElPGPSignatureSubpacket c = (TElPGPSignatureSubpacket)Activator.CreateInstance(s.GetType());
				c.Assign(s);
				if (c is TElPGPX509SignatureSubpacket && s.FData.Length > 0)
					((TElPGPX509SignatureSubpacket)c).FCertificate.LoadFromBuffer(c.FData, 0, c.FData.Length);
				FSubpackets.Add(c);
			}
		}

		protected internal static uint ReadUInt(byte[] B, ref int P, int Size)
		{
			uint r = 0;
			for (int i = 0; i < Size; i++)
				r = (r << 8) | B[P++];
			return r;
		}

		protected internal static void WriteUInt(Stream S, uint V, int Size)
		{
			for (int i = Size - 1; i >= 0; i--)
				S.WriteByte((byte)(V >> (8 * i)));
		}

		/// <summary>An MPI with its two-byte bit count.</summary>
		protected internal static byte[] ReadMPI(byte[] B, ref int P)
		{
			int len = ((B[P] << 8 | B[P + 1]) + 7) / 8 + 2;
			byte[] r = PGPBytes.Slice(B, P, len);
			P += len;
			return r;
		}
	}

	/// <summary>Writes to a stream through the entities' write event (TElPGPSignature.SaveOnePassToStream).</summary>
	public class TElPGPStreamIO : SBBaseClasses.TSBDisposableBase
	{
		protected internal Stream FStream;

		public TElPGPStreamIO(Stream AStream) { FStream = AStream; }

		public void Write(object Sender, byte[] Buffer, int Index, int Count) { FStream.Write(Buffer, Index, Count); }
	}

	/// <summary>Trust packet (tag 12): one flags byte.</summary>
	public class TElPGPTrustEntity : TElPGPEntity
	{
		public byte Flags;

		public TElPGPTrustEntity() : base() { FPacketType = 12; }

		protected internal override void BodyLoaded() { Flags = FBuffer.Length > 0 ? FBuffer[0] : (byte)0; }
		protected internal override void BeforeSave() { FInternalBuffer = new byte[] { Flags }; }

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (Source is TElPGPTrustEntity)
				Flags = ((TElPGPTrustEntity)Source).Flags;
		}
	}
}
