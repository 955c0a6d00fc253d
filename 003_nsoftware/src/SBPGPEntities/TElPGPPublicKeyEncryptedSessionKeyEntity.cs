/*
 * Reads and writes the body of a type-1 PGP packet that names a recipient key and carries
 * encrypted session key material. BodyLoaded walks FBuffer once with an index and a
 * remaining-length counter, filling the version, recipient identifier, algorithm number and the
 * one or two parts of FEncryptedKey. BeforeSave rebuilds the same layout into FInternalBuffer from
 * those fields. Version 6 names the recipient by an optional length-prefixed fingerprint, while
 * versions 2 and 3 carry an eight-byte key ID; GetKeyID hides this difference by deriving an ID
 * from whichever form is present.
 */
using System;

using SBBufferUtils;
using SBUtils;
using SBPGPUtils;
using SBPGPExceptions;
using static SBBufferUtils.__Global;
using static SBUtils.__Global;
using static SBPGPUtils.__Global;

namespace SBPGPEntities
{
	public class TElPGPPublicKeyEncryptedSessionKeyEntity : TElPGPEntity
	{
		/// <summary>
		/// Selects the recipient layout: 6 means a fingerprint block, 2 or 3 mean the eight-byte
		/// FKeyID.
		/// </summary>
		protected internal byte FVersion;

		/// <summary>
		/// Only read and written when FVersion is not 6.
		/// </summary>
		protected internal byte[] FKeyID = new byte[8];

		protected internal byte FKeyVersion;

		/// <summary>
		/// Holds the fingerprint without its leading key-version byte, which lives in FKeyVersion
		/// instead.
		/// </summary>
		protected internal byte[] FFingerprint;

		protected internal int FPublicKeyAlgorithm;

		protected internal SBPGPUtils.TSBPGPEncryptedSymmetricKey FEncryptedKey;

		protected internal override bool IsValidType(byte PacketType)
		{
			bool result;
			result = (PacketType == 1);
			return result;
		}

		protected internal override void BodyLoaded()
		{
			int index = 0;
			// A null buffer is treated as empty and rejected below.
			int bufLen = (FBuffer == null) ? 0 : FBuffer.Length;
			if (bufLen < 1)
			{
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			}
			FVersion = FBuffer[index];
			index++; bufLen--;
			if ((FVersion != 2) && (FVersion != 3) && (FVersion != 6))
			{
				throw new EElPGPInvalidPacketException("Unknown PGP packet version");
			}

			int fpLen;
			if (FVersion == 6)
			{
				// At least the fingerprint length byte and the algorithm byte must remain.
				if (bufLen < 2)
				{
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}
				fpLen = FBuffer[index];
				index++; bufLen--;
				// A zero length means no fingerprint follows; FFingerprint and FKeyVersion then
				// keep whatever values they had.
				if (fpLen > 0)
				{
					// The fingerprint block plus the algorithm byte after it must fit; for fpLen
					// 21 that is 22 bytes.
					if (bufLen < fpLen + 1)
					{
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					}
					FKeyVersion = FBuffer[index];
					if (FKeyVersion != 4 && FKeyVersion != 5 && FKeyVersion != 6)
					{
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					}
					if ((FKeyVersion == 6 || FKeyVersion == 5) && fpLen != 33)
					{
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					}
					if (FKeyVersion == 4 && fpLen != 21)
					{
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					}
					// The first block byte is the key version, so fpLen 21 yields a 20-byte
					// fingerprint copied from index + 1.
					SetLength(ref FFingerprint, fpLen - 1);
					SBMove(FBuffer, index + 1, FFingerprint, 0, fpLen - 1);
					index += fpLen;
					bufLen -= fpLen;
				}
			}
			else
			{
				// Eight key ID bytes plus the algorithm byte.
				if (bufLen < 9)
				{
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}
				SBMove(FBuffer, index, FKeyID, 0, 8);
				index += 8; bufLen -= 8;
			}
			// Both branches above have already checked that this byte exists.
			FPublicKeyAlgorithm = FBuffer[index];
			index++; bufLen--;
			if ((FPublicKeyAlgorithm == 1) || (FPublicKeyAlgorithm == 2))
			{
				// The MPI is copied in its encoded form as sized by MPIntSize; nothing follows it,
				// so index is not advanced.
				int tmpLength = MPIntSize(FBuffer, index, bufLen);
				SetLength(ref FEncryptedKey.Value0, tmpLength);
				SBMove(FBuffer, index, FEncryptedKey.Value0, 0, tmpLength);
			}
			 else

			if (FPublicKeyAlgorithm == 18)
			{
				int tmpLength = MPIntSize(FBuffer, index, bufLen);
				SetLength(ref FEncryptedKey.Value0, tmpLength);
				SBMove(FBuffer, index, FEncryptedKey.Value0, 0, tmpLength);
				index += tmpLength;
				bufLen -= tmpLength;
				// The length byte and the bytes it counts must both be present, e.g. a length of
				// 40 needs 41 remaining bytes.
				if ((bufLen < 1)||(bufLen < FBuffer[index] + 1))
				{
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}

				tmpLength = FBuffer[index];
				SetLength(ref FEncryptedKey.Value1, tmpLength);
				SBMove(FBuffer, index + 1, FEncryptedKey.Value1, 0, tmpLength);
			}
			 else

			if ((FPublicKeyAlgorithm == 20) || (FPublicKeyAlgorithm == 16))
			{
				int tmpLength = MPIntSize(FBuffer, index, bufLen);
				SetLength(ref FEncryptedKey.Value0, tmpLength);
				SBMove(FBuffer, index, FEncryptedKey.Value0, 0, tmpLength);
				index += tmpLength;
				bufLen -= tmpLength;

				// The second MPI is sized against the remaining length left after the first.
				tmpLength = MPIntSize(FBuffer, index, bufLen);
				SetLength(ref FEncryptedKey.Value1, tmpLength);
				SBMove(FBuffer, index, FEncryptedKey.Value1, 0, tmpLength);
			}
			 else

			if (FPublicKeyAlgorithm == 25)
			{
				// A fixed 32-byte field with no length prefix, followed by a length-prefixed
				// field.
				int tmpLength = 32;
				if (bufLen < tmpLength)
				{
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}
				SetLength(ref FEncryptedKey.Value0, tmpLength);
				SBMove(FBuffer, index, FEncryptedKey.Value0, 0, tmpLength);
				index += tmpLength;
				bufLen -= tmpLength;
				if ((bufLen < 1) || (bufLen < FBuffer[index] + 1))
				{
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}

				tmpLength = FBuffer[index];
				SetLength(ref FEncryptedKey.Value1, tmpLength);
				SBMove(FBuffer, index + 1, FEncryptedKey.Value1, 0, tmpLength);
			}
			else if (FPublicKeyAlgorithm == 26)
			{
				// Same layout as the previous branch, but with a fixed 56-byte first field.
				int tmpLength = 56;
				if (bufLen < tmpLength)
				{
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}
				SetLength(ref FEncryptedKey.Value0, tmpLength);
				SBMove(FBuffer, index, FEncryptedKey.Value0, 0, tmpLength);
				index += tmpLength;
				bufLen -= tmpLength;
				if ((bufLen < 1) || (bufLen < FBuffer[index] + 1))
				{
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				}

				tmpLength = FBuffer[index];
				SetLength(ref FEncryptedKey.Value1, tmpLength);
				SBMove(FBuffer, index + 1, FEncryptedKey.Value1, 0, tmpLength);
			}
			else
            {
				// Any algorithm number not handled above rejects the packet.
				throw new EElPGPInvalidPacketException("Unknown Public Key algorithm");
			}
		}

		protected internal override void BeforeSave()
		{
			// The buffer is grown with SetLength before each write; bufLen tracks its total size
			// and curPos the next write position.
			int bufLen = 1;
			SetLength(ref FInternalBuffer, bufLen);

			int tmpLen;

			int curPos = 0;
			FInternalBuffer[curPos] = FVersion;
			curPos++;

			if (FVersion == 6)
			{
				// A fingerprint is written only when its length matches the key version, the same
				// test GetKeyID uses; otherwise a zero length byte is written.
				if ((FKeyVersion == 4) && FFingerprint != null && FFingerprint.Length == 20)
				{
					bufLen += 1 + 1 + 20;
					SetLength(ref FInternalBuffer, bufLen);

					// serialize the V4 fingerprint
					FInternalBuffer[curPos] = 21;
					FInternalBuffer[curPos + 1] = FKeyVersion;
					SBMove(FFingerprint, 0, FInternalBuffer, curPos + 2, 20);
					curPos += 22;
				}
				else 
				if (((FKeyVersion == 5) || (FKeyVersion == 6)) && FFingerprint != null && FFingerprint.Length == 32)
				{
					bufLen += 1 + 1 + 32;
					SetLength(ref FInternalBuffer, bufLen);

					// serialize the V5/V6 fingerprint
					FInternalBuffer[curPos] = 33;
					FInternalBuffer[curPos + 1] = FKeyVersion;
					SBMove(FFingerprint, 0, FInternalBuffer, curPos + 2, 32);
					curPos += 34;
				}
				else
				{
					bufLen += 1;
					SetLength(ref FInternalBuffer, bufLen);

					FInternalBuffer[curPos] = 0;
					curPos++;
				}
			}
			else
			{
				bufLen += 8;
				SetLength(ref FInternalBuffer, bufLen);

				SBMove(FKeyID, 0, FInternalBuffer, curPos, 8);
				curPos += 8;
			}

			bufLen++;
			SetLength(ref FInternalBuffer, bufLen);
			FInternalBuffer[curPos] = (byte)FPublicKeyAlgorithm;
			curPos++;

			if ((FPublicKeyAlgorithm == 1) || (FPublicKeyAlgorithm == 2))
			{
				// Value0 is written verbatim with no extra header, mirroring how BodyLoaded stored
				// the encoded MPI.
				bufLen += FEncryptedKey.Value0?.Length ?? 0;
				SetLength(ref FInternalBuffer, bufLen);

				tmpLen = FEncryptedKey.Value0?.Length ?? 0;
				SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, curPos, tmpLen);
			}
			 else
			if (FPublicKeyAlgorithm == 18)
			 {
			 	// The extra byte is the length prefix written before Value1.
			 	bufLen += (FEncryptedKey.Value0?.Length ?? 0) + (FEncryptedKey.Value1?.Length ?? 0) + 1;
			 	SetLength(ref FInternalBuffer, bufLen);
			 
			 	tmpLen = FEncryptedKey.Value0?.Length ?? 0;
			 	SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, curPos, tmpLen);
			 	curPos += tmpLen;
			 
			 	tmpLen = FEncryptedKey.Value1?.Length ?? 0;
			 	FInternalBuffer[curPos] = (byte)tmpLen;
			 	SBMove(FEncryptedKey.Value1, 0, FInternalBuffer, curPos + 1, tmpLen);
			 }
			 else
			if ((FPublicKeyAlgorithm == 20) || (FPublicKeyAlgorithm == 16))
			 {
				// Both values are already MPI-encoded, so they are concatenated with no separator.
				bufLen += (FEncryptedKey.Value0?.Length ?? 0) + (FEncryptedKey.Value1?.Length ?? 0);
			 	SetLength(ref FInternalBuffer, bufLen);
			 
			 	tmpLen = FEncryptedKey.Value0?.Length ?? 0;
			 	SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, curPos, tmpLen);
			 	curPos += tmpLen;
			 
			 	tmpLen = FEncryptedKey.Value1?.Length ?? 0;
			 	SBMove(FEncryptedKey.Value1, 0, FInternalBuffer, curPos, tmpLen);
			 }
			 else
			 if (FPublicKeyAlgorithm == 25)
			 {
				// 32 fixed bytes of Value0, one length byte, then Value1.
				bufLen += 32 + (FEncryptedKey.Value1?.Length ?? 0) + 1;
			 	SetLength(ref FInternalBuffer, bufLen);
			 
				tmpLen = 32;
			 	SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, curPos, tmpLen);
			 	curPos += tmpLen;
			 
			 	tmpLen = FEncryptedKey.Value1?.Length ?? 0;
			 	FInternalBuffer[curPos] = (byte)tmpLen;
			 	SBMove(FEncryptedKey.Value1, 0, FInternalBuffer, curPos + 1, tmpLen);
			 }
			 else if (FPublicKeyAlgorithm == 26)
			 {
				 // 57 is the 56 fixed bytes of Value0 plus the length byte.
				 bufLen += 57 + (FEncryptedKey.Value1?.Length ?? 0);
				 SetLength(ref FInternalBuffer, bufLen);

				 tmpLen = 56;
				 SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, curPos, tmpLen);
				 curPos += tmpLen;

				 tmpLen = FEncryptedKey.Value1?.Length ?? 0;
				 FInternalBuffer[curPos] = (byte)tmpLen;
				 SBMove(FEncryptedKey.Value1, 0, FInternalBuffer, curPos + 1, tmpLen);
			 }

		}

		/// <summary>
		/// For a 20-byte version 4 fingerprint the ID is its last eight bytes (offsets 12 to 19);
		/// for a 32-byte fingerprint it is the first eight. Without a matching fingerprint a
		/// version 6 packet yields eight zero bytes.
		/// </summary>
		protected internal byte[] GetKeyID()
		{
			byte[] result = new byte[8];

			if (FVersion == 6)
			{
				if ((FKeyVersion == 4) && FFingerprint != null && FFingerprint.Length == 20)
				{
					SBMove(FFingerprint, 12, result, 0, 8);
					return result;
				}
				else
				if (((FKeyVersion == 5) || (FKeyVersion == 6)) && FFingerprint != null && FFingerprint.Length == 32)
				{
					SBMove(FFingerprint, 0, result, 0, 8);
					return result;
				}
				else
				{
					ZeroBytes(result);
					return result;
				}
			}
			else
			{
				SBMove(FKeyID, 0, result, 0, 8);
				return result;
			}
		}

		/// <summary>
		/// Copies the first eight bytes into the existing FKeyID array rather than replacing it.
		/// </summary>
		protected internal void SetKeyID(byte[] value)
		{
			SBMove(value, 0, FKeyID, 0, 8);
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not reach the entity.
		/// </summary>
		protected internal void SetFingerprint(byte[] Value)
		{
			FFingerprint = CloneArray(Value);
		}

		public TElPGPPublicKeyEncryptedSessionKeyEntity() : base()
		{
			// Defaults to version 3, so a new entity writes the eight-byte key ID form unless
			// Version is changed.
			FPacketType = 1;
			FVersion = 3;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Arrays are cloned, so the two entities share no buffers afterwards; the raw FBuffer is
		/// copied too.
		/// </summary>
		public override void Assign(Object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPPublicKeyEncryptedSessionKeyEntity)) throw new EElPGPInvalidTypeCastException("Invalid type cast");
			SBMove((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FKeyID, 0, FKeyID, 0, 8);
			FFingerprint = CloneArray((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FFingerprint);
			FPublicKeyAlgorithm = (Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FPublicKeyAlgorithm;
			FVersion = (Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FVersion;
			FKeyVersion = (Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FKeyVersion;
			FEncryptedKey.Value0 = CloneArray((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FEncryptedKey.Value0);
			FEncryptedKey.Value1 = CloneArray((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FEncryptedKey.Value1);
			FBuffer = CloneArray((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FBuffer);
		}

		public override void AssignTo(Object Dest)
		{
			// Delegates to Dest.Assign, so the copy rules live in one place.
			if (!(Dest is TElPGPPublicKeyEncryptedSessionKeyEntity)) throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPPublicKeyEncryptedSessionKeyEntity).Assign(this);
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

		public byte KeyVersion
		{
			get
			{
				return FKeyVersion;
			}
			set
			{
				FKeyVersion = value;
			}
		}

		public byte[] KeyID
		{
			get
			{
				
				// Returns a freshly built array; for version 6 FKeyID is ignored and the ID comes
				// from the fingerprint.
				TElPGPPublicKeyEncryptedSessionKeyEntity _this = this;
				return _this.GetKeyID();
			}
			set
			{
				// Stores the caller's array itself, unlike SetKeyID, which copies into the
				// existing one.
				FKeyID = value;
			}
		}

		public byte[] Fingerprint
		{
			get
			{
				// Returns the internal array, so changes through it alter the entity, while the
				// setter stores a copy.
				return FFingerprint;
			}
			set
			{
				TElPGPPublicKeyEncryptedSessionKeyEntity _this = this;
				_this.SetFingerprint(value);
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

		public SBPGPUtils.TSBPGPEncryptedSymmetricKey EncryptedKey
		{
			get
			{
				return FEncryptedKey;
			}
			set
			{
				FEncryptedKey = value;
			}
		}
	}
}
