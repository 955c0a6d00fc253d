/*
 * Holds one PGP one-pass signature packet and converts between its fields and its raw body.
 * BodyLoaded parses FBuffer after the base class has filled it, and BeforeSave builds
 * FInternalBuffer from the fields for writing. In both directions the version byte picks the
 * layout: version 6 carries a length-prefixed salt and a 32-byte fingerprint, and any other
 * version carries an 8-byte key ID. Assign copies every field declared here from another instance
 * of the same class.
 */
using System;
using SBUtils;
using System.Security.Cryptography;
using SBConstants;
using SBX509;
using SBRandom;
using SBPublicKeyCrypto;

using SBSymmetricCrypto;
using SBRSA;
using SBDSA;
using SBRC2;
using SBRC4;
using SBAES;



using SBStrUtils;

using SBPGPUtils;
using SBPGPKeys;
using SBECDSA;
using SBHashFunction;

using SBZlib;


using SBPGPExceptions;

namespace SBPGPEntities
{
    /// <summary>
    /// Every body starts with version, signature class, hash algorithm and public-key algorithm
    /// bytes, and ends with the nested byte; only the middle part depends on the version.
    /// </summary>
    public class TElPGPOnePassSignatureEntity : TElPGPEntity
	{
		protected byte FVersion;
		protected byte FSignatureClass;
		protected int FHashAlgorithm;
		protected int FPublicKeyAlgorithm;
		protected byte[] FSalt;
		/// <summary>
		/// Set only by a version 6 parse or by the property; BeforeSave writes it only when it is
		/// exactly 32 bytes long.
		/// </summary>
		protected byte[] FFingerprint;
		protected byte FNested;

		/// <summary>
		/// Fixed at 8 bytes because BodyLoaded, BeforeSave and Assign all move exactly 8 bytes into
		/// or out of it. The KeyID setter stores the caller's array as is, so callers must pass 8
		/// bytes.
		/// </summary>
		protected byte[] FKeyID = new byte[8];

		public TElPGPOnePassSignatureEntity() : base()
		{
			FPacketType = SBPGPConstants.__Global.PGP_PT_ONE_PASS_SIGNATURE;
			FSalt = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			base.Destroy();
		}
		
		public override void Assign(Object Source)
		{
			base.Assign(Source);
    
			if (!(Source is TElPGPOnePassSignatureEntity))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
	
			FVersion = (Source as TElPGPOnePassSignatureEntity).FVersion;
			FSignatureClass = (Source as TElPGPOnePassSignatureEntity).FSignatureClass;
			FHashAlgorithm = (Source as TElPGPOnePassSignatureEntity).FHashAlgorithm;
			FPublicKeyAlgorithm = (Source as TElPGPOnePassSignatureEntity).FPublicKeyAlgorithm;
			FNested = (Source as TElPGPOnePassSignatureEntity).FNested;
			SBUtils.__Global.SetLength(ref FBuffer, ((Source as TElPGPOnePassSignatureEntity).FBuffer == null) ? 0 : ((Source as TElPGPOnePassSignatureEntity).FBuffer).Length);
			SBBufferUtils.__Global.SBMove((Source as TElPGPOnePassSignatureEntity).FBuffer, 0, FBuffer, 0, (FBuffer == null) ? 0 : FBuffer.Length);
			// The key ID is moved into this instance's existing 8-byte array rather than taking
			// the source's array.
			SBBufferUtils.__Global.SBMove((Source as TElPGPOnePassSignatureEntity).FKeyID, 0, FKeyID, 0, 8);
			FFingerprint = SBBufferUtils.__Global.CloneArray((Source as TElPGPOnePassSignatureEntity).FFingerprint);
			FSalt = SBBufferUtils.__Global.CloneArray((Source as TElPGPOnePassSignatureEntity).FSalt);
		}

		public override void AssignTo(Object Dest)
		{
			if (!(Dest is TElPGPOnePassSignatureEntity))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPOnePassSignatureEntity).Assign(this);
		}

        protected internal override bool IsValidType(byte PacketType)
		{
			bool Result = PacketType == SBPGPConstants.__Global.PGP_PT_ONE_PASS_SIGNATURE;
			return Result;
		}

        protected internal override void BodyLoaded()
		{
			int Count;
			int I;
			Count = (FBuffer == null) ? 0 : FBuffer.Length;
			// 13 is the shortest valid body: 4 header bytes, an 8-byte key ID and the nested byte.
			// Version 6 bodies are longer and are checked again below.
			if (Count < 13)
			{
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			}

			FVersion = FBuffer[0];
			FSignatureClass = FBuffer[1];
			FHashAlgorithm = FBuffer[2];
			FPublicKeyAlgorithm = FBuffer[3];
			I = 4;
            Count -= 4;
			if (FVersion == SBPGPConstants.__Global.PGP_ALGORITHM_VERSION_6)
			{
				int SaltLength = FBuffer[I];
				I++;
                Count--;
                // When GetSaltLength reports a fixed size for the hash, the stored length byte
                // must match it exactly. A result of zero accepts any length.
                if (SBPGPUtils.__Global.GetSaltLength(FHashAlgorithm) > 0 && SBPGPUtils.__Global.GetSaltLength(FHashAlgorithm) != SaltLength)
				{
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}
                if (Count < SaltLength)
				{
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}
				SBUtils.__Global.SetLength(ref FSalt, SaltLength);
                SBBufferUtils.__Global.SBMove(FBuffer, I, FSalt, 0, SaltLength);
				I += SaltLength;
                Count -= SaltLength;
                // Example: a version 6 body with a 16-byte salt is 4 + 1 + 16 + 32 + 1 = 54 bytes.
                if (Count < 32)
				{
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}
                SBUtils.__Global.SetLength(ref FFingerprint, 32);
                SBBufferUtils.__Global.SBMove(FBuffer, I, FFingerprint, 0, 32);
                I += 32;
                Count -= 32;
			}
			else
			{
                // Every version other than 6 takes this key ID layout; no version value is
                // rejected.
                SBBufferUtils.__Global.SBMove(FBuffer, I, FKeyID, 0, 8);
				I += 8;
                Count -= 8;
			}
			if (Count < 1)
			{
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			}
            // The nested byte is the last one read; any bytes after it are ignored.
            FNested = FBuffer[I];
		}

        protected internal override void BeforeSave()
		{
			if (FVersion == SBPGPConstants.__Global.PGP_ALGORITHM_VERSION_6)
			{
				// 38 counts the 4 header bytes, the salt length byte, the 32-byte fingerprint and
				// the nested byte. Example: a 16-byte salt gives 54.
				SBUtils.__Global.SetLength(ref FInternalBuffer, 38 + ((FSalt == null) ? 0 : FSalt.Length));
			}
			else
			{
				SBUtils.__Global.SetLength(ref FInternalBuffer, 13);
			}
			FInternalBuffer[0] = FVersion;
			FInternalBuffer[1] = FSignatureClass;
			FInternalBuffer[2] = (byte) FHashAlgorithm;
			FInternalBuffer[3] = (byte) FPublicKeyAlgorithm;
			int I = 4;
			if (FVersion == SBPGPConstants.__Global.PGP_ALGORITHM_VERSION_6)
			{
				FInternalBuffer[I] = (byte) ((FSalt == null) ? 0 : FSalt.Length);
				I++;
				SBBufferUtils.__Global.SBMove(FSalt, 0, FInternalBuffer, I, (FSalt == null) ? 0 : FSalt.Length);
				I += ((FSalt == null) ? 0 : FSalt.Length);
				// A fingerprint that is not exactly 32 bytes is not written, but its 32 bytes are
				// still skipped, so the nested byte stays at the end.
				if ((FFingerprint == null ? 0 : FFingerprint.Length) == 32)
				{
					SBBufferUtils.__Global.SBMove(FFingerprint, 0, FInternalBuffer, I, 32);
				}

				I += 32;
			}
			else
			{
				SBBufferUtils.__Global.SBMove(FKeyID, 0, FInternalBuffer, 4, 8);
				I += 8;
			}
			// This is index 12 in the key ID layout and index 37 plus the salt length for version
			// 6; in both cases it is the final byte.
			FInternalBuffer[I] = FNested;
		}
		
		public byte SignatureClass
		{
			get
			{
				return FSignatureClass;
			}
			set
			{
				FSignatureClass = value;
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		public int PublicKeyAlgorithm
		{
			get
			{
				return FPublicKeyAlgorithm;
			}
			set
			{
				FPublicKeyAlgorithm = value;
			}
		}

		/// <summary>
		/// The getters here return the stored arrays themselves, so a caller that changes the
		/// returned bytes changes this packet.
		/// </summary>
		public byte[] Salt
		{
			get
			{
				return FSalt;
			}
			set
			{
				SetSalt(value);
			}
		}

		public byte[] KeyID
		{
			get
			{
				return FKeyID;
			}
			set
			{
				FKeyID = value;
			}
		}

		public byte[] Fingerprint
		{
			get
			{
				return FFingerprint;
			}
			set
			{
				SetFingerprint(value);
			}
		}

		public byte Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

		public byte Nested
		{
			get
			{
				return FNested;
			}
			set
			{
				FNested = value;
			}
		}

		protected void SetSalt(byte[] Value)
		{
			FSalt = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected void SetFingerprint(byte[] Value)
		{
			FFingerprint = SBBufferUtils.__Global.CloneArray(Value);
		}
	}
}
