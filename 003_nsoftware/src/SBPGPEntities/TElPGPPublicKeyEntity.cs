using System;
using SBPGPExceptions;

// The public-key packet (tags 6 and 14; absent from the first commit), written from its callers: the first-commit
// TElPGPSecretKeyEntity (LoadPublicKeyFields/SavePublicKeyFields, FVersion) and TElPGPSecretKey (Version, Timestamp,
// Expires, PublicKeyAlgorithm, the key values FKey[0..5], AssignFromSecret). Layout as RFC 4880 5.5.2 and RFC 9580 5.5.2
// (v2/v3 with validity days, v4, v5/v6 with a four-byte key material length). Each key value is kept as encoded in the
// packet (an MPI with its bit count, an OID or KDF field with its length byte, or the raw X25519/X448/Ed25519/Ed448 key).
namespace SBPGPEntities
{
	public class TElPGPPublicKeyEntity : TElPGPEntity
	{
		protected internal byte FVersion;
		protected internal DateTime FTimestamp;
		/// <summary>Validity in days (v2/v3 keys only; 0 = no expiration).</summary>
		protected internal int FExpires;
		protected internal int FPublicKeyAlgorithm;
		protected internal byte[][] FValues = new byte[6][];

		protected internal override bool IsValidType(byte PacketType)
		{
			return (PacketType == 6) || (PacketType == 14);
		}

		protected internal override void BodyLoaded()
		{
			int offset = 0;
			int length = (FBuffer == null) ? 0 : FBuffer.Length;
			LoadPublicKeyFields(ref offset, ref length);
		}

		protected internal override void BeforeSave()
		{
			SavePublicKeyFields();
		}

		/// <summary>Reads the public fields from FBuffer at Offset; Offset and Length (the bytes left) move past them.</summary>
		protected internal void LoadPublicKeyFields(ref int Offset, ref int Length)
		{
			Need(Length, 6);
			FVersion = FBuffer[Offset];
			if (FVersion < 2 || FVersion > 6)
				throw new EElPGPInvalidPacketException("Unknown PGP packet version");
			uint time = (uint)((FBuffer[Offset + 1] << 24) | (FBuffer[Offset + 2] << 16) | (FBuffer[Offset + 3] << 8) | FBuffer[Offset + 4]);
			FTimestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(time);
			Offset += 5; Length -= 5;
			FExpires = 0;
			if (FVersion < 4)
			{
				Need(Length, 3);
				FExpires = (FBuffer[Offset] << 8) | FBuffer[Offset + 1];
				Offset += 2; Length -= 2;
			}
			FPublicKeyAlgorithm = FBuffer[Offset];
			Offset++; Length--;
			int end = Offset + Length;
			if (FVersion >= 5)
			{
				Need(Length, 4);
				long materialLength = ((long)FBuffer[Offset] << 24) | (uint)((FBuffer[Offset + 1] << 16) | (FBuffer[Offset + 2] << 8) | FBuffer[Offset + 3]);
				Offset += 4; Length -= 4;
				Need(Length, materialLength);
				end = Offset + (int)materialLength;
			}
			for (int i = 0; i < FValues.Length; i++)
				FValues[i] = null;
			int[] kinds = ValueKinds(FPublicKeyAlgorithm);
			for (int i = 0; i < kinds.Length; i++)
			{
				int size;
				if (kinds[i] == 0)
					size = SBPGPUtils.__Global.MPIntSize(FBuffer, Offset, end - Offset);
				else if (kinds[i] == 1)
				{
					Need(end - Offset, 1);
					size = 1 + FBuffer[Offset];
				}
				else
					size = kinds[i];
				Need(end - Offset, size);
				FValues[i] = new byte[size];
				Buffer.BlockCopy(FBuffer, Offset, FValues[i], 0, size);
				Offset += size;
				Length -= size;
			}
			if (FVersion >= 5 && Offset != end)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
		}

		/// <summary>Writes the public fields to FInternalBuffer.</summary>
		protected internal void SavePublicKeyFields()
		{
			System.IO.MemoryStream s = new System.IO.MemoryStream();
			s.WriteByte(FVersion);
			uint time = (uint)(FTimestamp.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			for (int i = 3; i >= 0; i--)
				s.WriteByte((byte)(time >> (8 * i)));
			if (FVersion < 4)
			{
				s.WriteByte((byte)(FExpires >> 8));
				s.WriteByte((byte)FExpires);
			}
			s.WriteByte((byte)FPublicKeyAlgorithm);
			int materialLength = 0;
			foreach (byte[] v in FValues)
				materialLength += (v == null) ? 0 : v.Length;
			if (FVersion >= 5)
				for (int i = 3; i >= 0; i--)
					s.WriteByte((byte)(materialLength >> (8 * i)));
			foreach (byte[] v in FValues)
				if (v != null)
					s.Write(v, 0, v.Length);
			FInternalBuffer = s.ToArray();
		}

		/// <summary>The key values of an algorithm: 0 = MPI, 1 = field with a length byte (curve OID, KDF
		/// parameters), n > 1 = n raw bytes.</summary>
		private static int[] ValueKinds(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: case 2: case 3: return new int[] { 0, 0 };            // RSA: n, e
				case 16: case 20: return new int[] { 0, 0, 0 };              // Elgamal: p, g, y
				case 17: return new int[] { 0, 0, 0, 0 };                    // DSA: p, q, g, y
				case 18: return new int[] { 1, 0, 1 };                       // ECDH: curve OID, point, KDF parameters
				case 19: case 22: return new int[] { 1, 0 };                 // ECDSA, EdDSA (legacy): curve OID, point
				case 25: case 27: return new int[] { 32 };                   // X25519, Ed25519
				case 26: return new int[] { 56 };                            // X448
				case 28: return new int[] { 57 };                            // Ed448
				default: throw new EElPGPInvalidPacketException("Unknown Public Key algorithm");
			}
		}

		private static void Need(long Left, long Count)
		{
			if (Left < Count)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
		}

		/// <summary>Takes the public fields of a secret-key packet.</summary>
		public void AssignFromSecret(TElPGPSecretKeyEntity Secret)
		{
			FVersion = Secret.FVersion;
			FTimestamp = Secret.FTimestamp;
			FExpires = Secret.FExpires;
			FPublicKeyAlgorithm = Secret.FPublicKeyAlgorithm;
			for (int i = 0; i < FValues.Length; i++)
				FValues[i] = SBBufferUtils.__Global.CloneArray(Secret.FValues[i]);
		}

		public TElPGPPublicKeyEntity() : base()
		{
			FPacketType = 6;
			FVersion = 4;
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPPublicKeyEntity))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			TElPGPPublicKeyEntity src = Source as TElPGPPublicKeyEntity;
			FVersion = src.FVersion;
			FTimestamp = src.FTimestamp;
			FExpires = src.FExpires;
			FPublicKeyAlgorithm = src.FPublicKeyAlgorithm;
			for (int i = 0; i < FValues.Length; i++)
				FValues[i] = SBBufferUtils.__Global.CloneArray(src.FValues[i]);
		}

		public byte Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}

		public DateTime Timestamp
		{
			get { return FTimestamp; }
			set { FTimestamp = value; }
		}

		public int Expires
		{
			get { return FExpires; }
			set { FExpires = value; }
		}

		public int PublicKeyAlgorithm
		{
			get { return FPublicKeyAlgorithm; }
			set { FPublicKeyAlgorithm = value; }
		}

		/// <summary>The Index-th key value as encoded in the packet (nil past the algorithm's values).</summary>
		public byte[] this[int Index]
		{
			get { return FValues[Index]; }
			set { FValues[Index] = value; }
		}
	}
}
