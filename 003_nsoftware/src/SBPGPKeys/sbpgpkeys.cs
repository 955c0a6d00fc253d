/*
 * Holds the PGP trust and key-type constants, the Curve25519 and Curve448 key-agreement helpers,
 * and a wrapper over the flags byte of a trust entity. The Generate helpers fill an EC key
 * material with a fresh clamped scalar D and its public point Q. The Encrypt helpers create an
 * ephemeral scalar and return its public share plus the secret it shares with the key material's
 * public point. The Decrypt helpers multiply the stored D by a received share, which recovers that
 * same secret. Shares and secrets are fixed at 32 bytes for Curve25519 and 56 for Curve448, either
 * left-padded with zeros or trimmed to their trailing bytes.
 */
using System;
namespace SBPGPKeys{
	public class __Global {
		/// <summary>
		/// The ct and kt constants are two separate numberings that both start at 0, so a value on
		/// its own does not show which set it belongs to.
		/// </summary>
		public const short ctGeneric = 0;
		public const short ctPersona = 1;
		public const short ctCasual = 2;
		public const short ctPositive = 3;
		public const short ktUndefined = 0;
		public const short ktNone = 1;
		public const short ktMarginal = 2;
		public const short ktTrusted = 3;
		public const short ktImplicit = 4;
		public const int pgpLastVersion = 6;
		public const string SB_PGP_VERSION = "SecureBlackbox "
		;
		/// <summary>
		/// Builds a Curve25519 key pair: 32 random bytes are clamped and multiplied by the base
		/// point. With NeedReverse the scalar is stored byte-reversed in D, so PGPC25519Decrypt
		/// must be called with the same flag to undo the reversal before use.
		/// </summary>
		static internal void PGPC25519Generate(SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial, bool NeedReverse) {
			byte[] U = null;
			byte[] PrivateKey = null;
			byte[] PublicKey = null;
			int i = 0;
			int stop = 0;
			SBUtils.__Global.SetLength(ref PrivateKey, 32);
			for(i = 0, stop = (31); i <= stop; i++){
				PrivateKey[i] = (byte)(SBRandom.__Global.SBRndGenerate(0xFF));
			}
			// Standard X25519 clamping: clearing the low three bits of byte 0 makes the scalar a
			// multiple of 8 (a random 0xFF becomes 0xF8), and byte 31 gets its top bit cleared and
			// the next bit set.
			PrivateKey[0] = (byte)(PrivateKey[0] & 248);
			PrivateKey[31] = (byte)(PrivateKey[31] & 127);
			PrivateKey[31] = (byte)(PrivateKey[31] | 64);
			try {
				SBUtils.__Global.SetLength(ref U, 32);
				// A 32-byte little-endian u-coordinate with only byte 0 set to 9 is the Curve25519
				// base point.
				U[0] = (byte)(9);
				for(i = 1, stop = (31); i <= stop; i++){
					U[i] = (byte)(0);
				}
				SBUtils.__Global.SetLength(ref PublicKey, 32);
				SBEdMath.__Global.CryptoScalarMult25519(PrivateKey, U, PublicKey);
				if (NeedReverse) {
					PrivateKey = SBBufferUtils.__Global.GetReverseByteArray(PrivateKey);
				}
				KeyMaterial.RawPoints = true;
				KeyMaterial.Curve = 25167;
				KeyMaterial.Q = PublicKey;
				KeyMaterial.D = PrivateKey;
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref U);
				SBUtils.__Global.ReleaseArray(ref PrivateKey);
				SBUtils.__Global.ReleaseArray(ref PublicKey);
			}
		}
		/// <summary>
		/// Curve448 counterpart on 56-byte values, with X448 clamping (two low bits of byte 0
		/// cleared, top bit of byte 55 set) and base point u = 5. There is no reversal option, so
		/// PGPC448Decrypt uses D exactly as stored.
		/// </summary>
		static internal void PGPC448Generate(SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial) {
			byte[] U = null;
			byte[] PrivateKey = null;
			byte[] PublicKey = null;
			int i = 0;
			int stop = 0;
			SBUtils.__Global.SetLength(ref PrivateKey, 56);
			for(i = 0, stop = (55); i <= stop; i++){
				PrivateKey[i] = (byte)(SBRandom.__Global.SBRndGenerate(0xFF));
			}
			PrivateKey[0] = (byte)(PrivateKey[0] & 252);
			PrivateKey[55] = (byte)(PrivateKey[55] | 128);
			try {
				SBUtils.__Global.SetLength(ref U, 56);
				U[0] = (byte)(5);
				for(i = 1, stop = (55); i <= stop; i++){
					U[i] = (byte)(0);
				}
				SBUtils.__Global.SetLength(ref PublicKey, 56);
				SBEdMath.__Global.CryptoScalarMult448(PrivateKey, U, PublicKey);
				KeyMaterial.RawPoints = true;
				KeyMaterial.Curve = 25168;
				KeyMaterial.Q = PublicKey;
				KeyMaterial.D = PrivateKey;
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref U);
				SBUtils.__Global.ReleaseArray(ref PrivateKey);
				SBUtils.__Global.ReleaseArray(ref PublicKey);
			}
		}
		/// <summary>
		/// Sender side of Curve25519 key agreement. A fresh clamped ephemeral scalar gives
		/// PublicShare (scalar times base point) for the recipient and SharedSecret (scalar times
		/// the key material's public point), and the recipient obtains the same secret from
		/// PGPC25519Decrypt. The ephemeral scalar is stored nowhere.
		/// </summary>
		static internal void PGPC25519Encrypt(SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial, ref byte[] PublicShare, ref byte[] SharedSecret) {
			byte[] U = null;
			byte[] PrivateKey = null;
			int i = 0;
			int stop = 0;
			byte[] PublicKey = null;
			int Size = 0;
			SBUtils.__Global.SetLength(ref PrivateKey, 32);
			for(i = 0, stop = (31); i <= stop; i++){
				PrivateKey[i] = (byte)(SBRandom.__Global.SBRndGenerate(0xFF));
			}
			PrivateKey[0] = (byte)(PrivateKey[0] & 248);
			PrivateKey[31] = (byte)(PrivateKey[31] & 127);
			PrivateKey[31] = (byte)(PrivateKey[31] | 64);
			try {
				SBUtils.__Global.SetLength(ref U, 32);
				U[0] = (byte)(9);
				for(i = 1, stop = (31); i <= stop; i++){
					U[i] = (byte)(0);
				}
				SBUtils.__Global.SetLength(ref PublicShare, 32);
				SBEdMath.__Global.CryptoScalarMult25519(PrivateKey, U, PublicShare);
				// Left-pads with zero bytes until the share is 32 long; for example, a 31-byte
				// result gains one leading 0x00.
				while ((PublicShare == null ? 0 : PublicShare.Length) < 32){
					PublicShare = SBBufferUtils.__Global.SBConcatArrays((byte)(0), PublicShare);
				}
				Size = 0;
				// The first SavePublic call, with Size 0, only obtains the needed length; the
				// second call fills a buffer of that length.
				KeyMaterial.SavePublic(ref PublicKey, 0, ref Size);
				SBUtils.__Global.SetLength(ref PublicKey, Size);
				KeyMaterial.SavePublic(ref PublicKey, 0, ref Size);
				// A 33-byte public key carries one leading byte before the 32-byte u-coordinate,
				// and that byte is dropped; any other length is used as is.
				if (Size == (33)) {
					PublicKey = SBBufferUtils.__Global.CloneArray(PublicKey, 1, 32);
				}
				SBUtils.__Global.SetLength(ref SharedSecret, 32);
				SBEdMath.__Global.CryptoScalarMult25519(PrivateKey, PublicKey, SharedSecret);
				while ((SharedSecret == null ? 0 : SharedSecret.Length) < 32){
					SharedSecret = SBBufferUtils.__Global.SBConcatArrays((byte)(0), SharedSecret);
				}
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref U);
				SBUtils.__Global.ReleaseArray(ref PrivateKey);
				SBUtils.__Global.ReleaseArray(ref PublicKey);
			}
		}
		/// <summary>
		/// Same exchange on Curve448 with 56-byte values and base point 5. A 57-byte public key
		/// loses its first byte, and only SharedSecret is left-padded afterwards.
		/// </summary>
		static internal void PGPC448Encrypt(SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial, ref byte[] PublicShare, ref byte[] SharedSecret) {
			byte[] U = null;
			byte[] PrivateKey = null;
			int i = 0;
			int stop = 0;
			byte[] PublicKey = null;
			int Size = 0;
			SBUtils.__Global.SetLength(ref PrivateKey, 56);
			for(i = 0, stop = (55); i <= stop; i++){
				PrivateKey[i] = (byte)(SBRandom.__Global.SBRndGenerate(0xFF));
			}
			PrivateKey[0] = (byte)(PrivateKey[0] & 252);
			PrivateKey[55] = (byte)(PrivateKey[55] | 128);
			try {
				SBUtils.__Global.SetLength(ref U, 56);
				U[0] = (byte)(5);
				for(i = 1, stop = (55); i <= stop; i++){
					U[i] = (byte)(0);
				}
				SBUtils.__Global.SetLength(ref PublicShare, 56);
				SBEdMath.__Global.CryptoScalarMult448(PrivateKey, U, PublicShare);
				Size = 0;
				KeyMaterial.SavePublic(ref PublicKey, 0, ref Size);
				SBUtils.__Global.SetLength(ref PublicKey, Size);
				KeyMaterial.SavePublic(ref PublicKey, 0, ref Size);
				if (Size == (57)) {
					PublicKey = SBBufferUtils.__Global.CloneArray(PublicKey, 1, 56);
				}
				SBUtils.__Global.SetLength(ref SharedSecret, 56);
				SBEdMath.__Global.CryptoScalarMult448(PrivateKey, PublicKey, SharedSecret);
				while ((SharedSecret == null ? 0 : SharedSecret.Length) < 56){
					SharedSecret = SBBufferUtils.__Global.SBConcatArrays((byte)(0), SharedSecret);
				}
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref U);
				SBUtils.__Global.ReleaseArray(ref PrivateKey);
				SBUtils.__Global.ReleaseArray(ref PublicKey);
			}
		}
		/// <summary>
		/// Recipient side: multiplies the private scalar by the sender's share and returns the
		/// 32-byte shared secret. A longer share keeps only its last 32 bytes, so a 33-byte
		/// prefixed value drops byte 0. A shorter share is left-padded with zeros, so 30 bytes gain
		/// two leading 0x00.
		/// </summary>
		static internal byte[] PGPC25519Decrypt(byte[] KexValue, SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial, bool NeedReverse) {
			var result = default(byte[]);
			byte[] PublicShare = null;
			byte[] PrivateKey = null;
			SBUtils.__Global.SetLength(ref result, 32);
			unchecked {
				if ((KexValue == null ? 0 : KexValue.Length) != 32) {
					if ((KexValue == null ? 0 : KexValue.Length) > 32) {
						PublicShare = SBBufferUtils.__Global.CloneArray(KexValue, (KexValue == null ? 0 : KexValue.Length) - 32, 32);
					} else {
						PublicShare = KexValue;
					}
					while ((PublicShare == null ? 0 : PublicShare.Length) < 32){
						PublicShare = SBBufferUtils.__Global.SBConcatArrays((byte)(0), PublicShare);
					}
				} else {
					PublicShare = KexValue;
				}
				// Reverses D back when Generate stored it reversed; using different flags in the
				// two calls gives a different secret from the sender's.
				if (NeedReverse) {
					PrivateKey = SBBufferUtils.__Global.GetReverseByteArray(KeyMaterial.D);
				} else {
					PrivateKey = KeyMaterial.D;
				}
				SBEdMath.__Global.CryptoScalarMult25519(PrivateKey, PublicShare, result);
				return result;
			}

		}
		/// <summary>
		/// Curve448 recipient side: the share is trimmed to its last 56 bytes or left-padded to 56,
		/// then multiplied by D as stored.
		/// </summary>
		static internal byte[] PGPC448Decrypt(byte[] KexValue, SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial) {
			var result = default(byte[]);
			byte[] PublicShare = null;
			SBUtils.__Global.SetLength(ref result, 56);
			unchecked {
				if ((KexValue == null ? 0 : KexValue.Length) != 56) {
					if ((KexValue == null ? 0 : KexValue.Length) > 56) {
						PublicShare = SBBufferUtils.__Global.CloneArray(KexValue, (KexValue == null ? 0 : KexValue.Length) - 56, 56);
					} else {
						PublicShare = KexValue;
					}
					while ((PublicShare == null ? 0 : PublicShare.Length) < 56){
						PublicShare = SBBufferUtils.__Global.SBConcatArrays((byte)(0), PublicShare);
					}
				} else {
					PublicShare = KexValue;
				}
				SBEdMath.__Global.CryptoScalarMult448(KeyMaterial.D, PublicShare, result);
				return result;
			}

		}
	}
	/// <summary>
	/// Adds nothing, so its static members are exactly those of __Global.
	/// </summary>
	public class Unit : __Global {
	};
	/// <summary>
	/// Creates and frees a TElPGPTrustEntity and exposes its Flags byte as typed fields. Several
	/// fields share bits: OwnerTrust and SigTrust both use bits 0-2, KeyLegit uses bits 0-1,
	/// Disabled and Contiguous use bit 5, and BuckStop and WarnOnly use bit 7. Writing one of these
	/// therefore changes the others.
	/// </summary>
	public class TElPGPTrust : SBBaseClasses.TSBDisposableBase {
		protected internal SBPGPEntities.TElPGPTrustEntity FTrust;
		
		internal byte GetOwnerTrust() {
			var result = (byte)(0);
			result = (byte)(FTrust.Flags & 0x07);
			return result;
		}
		
		/// <summary>
		/// Keeps bits 3-7 and replaces bits 0-2, masking out larger values: 9 is stored as 1, and
		/// Flags 0xA3 with value 5 becomes 0xA5.
		/// </summary>
		internal void SetOwnerTrust(byte Value) {
			SetFlags((byte)(FTrust.Flags & 248 | (byte)(Value & 7)
			));
		}
		
		internal bool GetDisabled() {
			bool result = false
			;
			result = (FTrust.Flags & 32) != 0
			;
			return result;
		}
		
		/// <summary>
		/// Sets or clears bit 5 only; 223 is every bit except 32.
		/// </summary>
		internal void SetDisabled(bool Value) {
			if (Value) {
				SetFlags((byte)(FTrust.Flags | 32)
				);
			} else {
				SetFlags((byte)(FTrust.Flags & 223)
				);
			}
		}
		
		internal bool GetBuckStop() {
			bool result = false
			;
			result = (FTrust.Flags & 128) != 0
			;
			return result;
		}
		
		/// <summary>
		/// Uses bit 7, which WarnOnly also reads, so setting BuckStop also makes WarnOnly true.
		/// </summary>
		internal void SetBuckStop(bool Value) {
			if (Value) {
				SetFlags((byte)(FTrust.Flags | 128)
				);
			} else {
				SetFlags((byte)(FTrust.Flags & 127)
				);
			}
		}
		
		internal byte GetKeyLegit() {
			var result = (byte)(0);
			result = (byte)(FTrust.Flags & 3);
			return result;
		}
		
		/// <summary>
		/// Replaces only bits 0-1, so writing KeyLegit 3 over an OwnerTrust of 4 leaves 7 in bits
		/// 0-2.
		/// </summary>
		internal void SetKeyLegit(byte Value) {
			SetFlags((byte)(FTrust.Flags & 252 | (byte)(Value & 3)
			));
		}
		
		internal bool GetWarnOnly() {
			bool result = false
			;
			result = (FTrust.Flags & 128) != 0
			;
			return result;
		}
		
		internal void SetWarnOnly(bool Value) {
			if (Value) {
				SetFlags((byte)(FTrust.Flags | 128)
				);
			} else {
				SetFlags((byte)(FTrust.Flags & 127)
				);
			}
		}
		
		internal byte GetSigTrust() {
			var result = (byte)(0);
			result = (byte)(FTrust.Flags & 7);
			return result;
		}
		
		internal void SetSigTrust(byte Value) {
			SetFlags((byte)(FTrust.Flags & 248 | (byte)(Value & 7)
			));
		}
		
		internal bool GetChecked() {
			bool result = false
			;
			result = (FTrust.Flags & 64) != 0
			;
			return result;
		}
		
		/// <summary>
		/// Bit 6 is the only flag that no other property shares.
		/// </summary>
		internal void SetChecked(bool Value) {
			if (Value) {
				SetFlags((byte)(FTrust.Flags | 64)
				);
			} else {
				SetFlags((byte)(FTrust.Flags & 191)
				);
			}
		}
		
		internal bool GetContiguous() {
			bool result = false
			;
			result = (FTrust.Flags & 32) != 0
			;
			return result;
		}
		
		internal void SetContiguous(bool Value) {
			if (Value) {
				SetFlags((byte)(FTrust.Flags | 32)
				);
			} else {
				SetFlags((byte)(FTrust.Flags & 223)
				);
			}
		}
		
		internal byte GetFlags() {
			var result = (byte)(0);
			result = FTrust.Flags;
			return result;
		}
		
		/// <summary>
		/// Every setter ends here as a whole-byte write with no validation, so any value from 0 to
		/// 255 is accepted, including bits 3-4, which no named property reads.
		/// </summary>
		internal void SetFlags(byte Value) {
			FTrust.Flags = Value;
		}
		public TElPGPTrust() : base() {
			FTrust = new SBPGPEntities.TElPGPTrustEntity();
		}
		/// <summary>
		/// FTrust is passed through an object-typed local because a ref argument must match the
		/// parameter type exactly; whatever FreeAndNil leaves in the local is written back before
		/// the base cleanup runs.
		/// </summary>
		public override void Destroy() {
			object localFTrust = FTrust;
			SBUtils.__Global.FreeAndNil(ref localFTrust);
			FTrust = (SBPGPEntities.TElPGPTrustEntity)(localFTrust);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies Source's entity into this one. A null Source fails the is test and throws
		/// EElPGPInvalidTypeCastException rather than a NullReferenceException.
		/// </summary>
		public void Assign(TElPGPTrust Source) {
			if (!(Source is TElPGPTrust)) {
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FTrust.Assign(Source.FTrust);
		}
		
		/// <summary>
		/// Copies this trust into Dest by calling Dest.Assign; a null Dest throws the same
		/// type-cast exception.
		/// </summary>
		public void AssignTo(TElPGPTrust Dest) {
			if (!(Dest is TElPGPTrust)) {
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			Dest.Assign(this);
		}
		public byte OwnerTrust {
			get {
				return GetOwnerTrust();
			}
			set {
				SetOwnerTrust(value);
			}
		}
		
		public bool Disabled {
			get {
				return GetDisabled();
			}
			set {
				SetDisabled(value);
			}
		}
		
		public bool BuckStop {
			get {
				return GetBuckStop();
			}
			set {
				SetBuckStop(value);
			}
		}
		
		public byte KeyLegit {
			get {
				return GetKeyLegit();
			}
			set {
				SetKeyLegit(value);
			}
		}
		
		public bool WarnOnly {
			get {
				return GetWarnOnly();
			}
			set {
				SetWarnOnly(value);
			}
		}
		
		public byte SigTrust {
			get {
				return GetSigTrust();
			}
			set {
				SetSigTrust(value);
			}
		}
		
		public bool Checked {
			get {
				return GetChecked();
			}
			set {
				SetChecked(value);
			}
		}
		
		public bool Contiguous {
			get {
				return GetContiguous();
			}
			set {
				SetContiguous(value);
			}
		}
		
		/// <summary>
		/// The raw byte behind every property above; assigning it overwrites all of them at once.
		/// </summary>
		public byte Flags {
			get {
				return GetFlags();
			}
			set {
				SetFlags(value);
			}
		}
	};
};
