using System;

using SBPGPExceptions;
using SBStrUtils;
using SBUtils;

namespace SBPGPEntities
{
	/// <summary>
	/// An Intended Recipient Fingerprint signature subpacket, as defined in OpenPGP standard.
	/// </summary>
	public class TElPGPIntendedRecipientFPRSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal byte FKeyVersion;
		internal byte[] FFingerprint;

		private static int GetArrayLength(byte[] Value)
		{
			return Value != null ? Value.Length : 0;
		}

		internal override byte GetPacketType()
		{
			byte result = 35;
			return result;
		}

		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			base.LoadFromBuffer(Buffer, Size);
			if (Size < 1)
			{
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			}

			// Buffer[0] is safe to read only after the Size check above.
			FKeyVersion = Buffer[0];
			if (FKeyVersion != 4 && FKeyVersion != 5 && FKeyVersion != 6)
			{
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			}

			// Size counts the version byte, so a version 4 body must be 1 + 20 bytes.
			if (FKeyVersion == 4 && Size != 21)
			{
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			}

			if ((FKeyVersion == 5 || FKeyVersion == 6) && Size != 33)
			{
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			}

			// Body after the version byte is the fingerprint: 21 - 1 = 20 bytes for version 4, 33
			// - 1 = 32 bytes for versions 5 and 6.
			SBUtils.__Global.SetLength(ref FFingerprint, Size - 1);
			SBBufferUtils.__Global.SBMove(Buffer, 1, FFingerprint, 0, Size - 1);
		}

		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int sz = 0;
			// Only a fingerprint whose length matches the key version is written; any other
			// pairing leaves sz at 0, so nothing is emitted and Size comes back as 0.
			if ((FKeyVersion == 4 && GetArrayLength(FFingerprint) == 20) ||
				(FKeyVersion == 5 || FKeyVersion == 6) && GetArrayLength(FFingerprint) == 32)
			{
				sz = GetArrayLength(FFingerprint) + 1;
			}

			// When Buffer is null or too small, only the needed size is reported, so callers can
			// ask for the size first and then call again with a buffer that big.
			if (sz == 0 || Size < sz || Buffer == null)
			{
				Size = sz;
				return;
			}

			Buffer[0] = FKeyVersion;
			SBBufferUtils.__Global.SBMove(FFingerprint, 0, Buffer, 1, GetArrayLength(FFingerprint));
			Size = sz;
		}

		/// <summary>
		/// Creates an instance of this object.
		/// </summary>
		public TElPGPIntendedRecipientFPRSignatureSubpacket() : base()
		{
			FKeyVersion = 6;
			FFingerprint = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Destroys this instance.
		/// </summary>
		/// <remarks>Call this method when you are done using this object to cleanup.</remarks>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FFingerprint);

			base.Destroy();
		}

		/// <summary>
		/// Assigns another object to self.
		/// </summary>
		public override void Assign(object Source)
		{
			// The base fields are copied before the type check, so a wrong Source type throws
			// after the base part has already changed.
			base.Assign(Source);
			if (!(Source is TElPGPIntendedRecipientFPRSignatureSubpacket))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}

			FKeyVersion = ((TElPGPIntendedRecipientFPRSignatureSubpacket)Source).FKeyVersion;
			// Copies the array so the two objects do not share one fingerprint buffer.
			FFingerprint = SBBufferUtils.__Global.CloneArray(((TElPGPIntendedRecipientFPRSignatureSubpacket)Source).FFingerprint);
		}

		/// <summary>
		/// Assigns an object to another object.
		/// </summary>
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPIntendedRecipientFPRSignatureSubpacket))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}

			((TElPGPIntendedRecipientFPRSignatureSubpacket)Dest).Assign(this);
		}

		/// <summary>
		/// Specifies the key verson for the intended recipient.
		/// </summary>
		public byte KeyVersion
		{
			get
			{
				return this.FKeyVersion;
			}
			set
			{
				this.FKeyVersion = value;
			}
		}

		/// <summary>
		/// Specifies the fingerprint for the intended recipient of the data.
		/// </summary>
		public byte[] Fingerprint
		{
			get
			{
				return this.FFingerprint;
			}
			set
			{
				// Stored as given with no length or version check; SaveToBuffer will write nothing
				// if it does not match KeyVersion.
				this.FFingerprint = value;
			}
		}

    }
}
