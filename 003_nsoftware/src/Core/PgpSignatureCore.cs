/*
 * Exposes a PGP signature object as a set of read-only values with fixed defaults. AssignSignature
 * is the single entry point that loads a signature, and CopyFrom and cloning go through it. It
 * either builds a new owned object filled from the argument or holds the caller's reference as is.
 * Every Get method reads FSignature when present and returns an empty string, zero, false or a
 * fixed code when it is null, and each public property simply forwards to its Get method. The
 * ownership flag set by AssignSignature decides whether DisposeManaged releases the signature,
 * while ValidityState is kept beside the signature and cleared on every assignment.
 */
using System;
using System.Runtime.InteropServices;

namespace Core
{
	[ParamInfoAttribute("PGPSignature", 518, "")]
	public class PgpSignatureCore : CloneableItem
	{
		/// <summary>
		/// The wrapped signature; may be null, in which case every getter returns its default
		/// instead of touching it.
		/// </summary>
		protected internal SBPGPKeys.TElPGPSignature FSignature;
		protected internal string SignatureTarget;
		/// <summary>
		/// True when this instance created FSignature itself and must dispose it; false when it
		/// only borrows an object the caller passed in.
		/// </summary>
		protected internal bool OwnsSignature;
		/// <summary>
		/// Validity code stored here rather than read from the signature; reset to 0 by each
		/// AssignSignature and carried over only by CopyFrom.
		/// </summary>
		protected internal int ValidityState;
		public override void CopyFrom(CloneableItem source)
		{
			PgpSignatureCore self = this;
			// The type check comes before the casts below, so a source of another type goes to
			// ThrowInvalidObjectType rather than reaching a cast.
			if (!(source is PgpSignatureCore))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			// Passing true makes this instance build its own signature object filled from the
			// source's, so disposing either instance does not dispose the other's signature.
			self.AssignSignature(((PgpSignatureCore)source).FSignature, ((PgpSignatureCore)source).SignatureTarget, true);
			// Must follow AssignSignature, which resets ValidityState to 0; in the other order the
			// copied validity would be wiped out.
			ValidityState = ((PgpSignatureCore)source).Validity;
		}
		public override CloneableItem NewInstance()
		{
			CloneableItem result = new PgpSignatureCore();
			return result;
		}
		public void AssignSignature(SBPGPKeys.TElPGPSignature ASignature, string ATarget, bool AFreeOnDestroy)
		{
			// Release the previous signature only if it was created here; a borrowed one stays
			// with whoever passed it in.
			if (OwnsSignature)
			{
				Object signatureObject = FSignature;
				ValueUtilities.DisposeAndNull(ref signatureObject);
				FSignature = (SBPGPKeys.TElPGPSignature)signatureObject;
			}
			// With ownership, a fresh object is created and filled by Assign, so later disposal
			// touches only that object; a null argument just leaves no signature.
			if (AFreeOnDestroy)
			{
				if (ASignature != null)
				{
					FSignature = new SBPGPKeys.TElPGPSignature();
					FSignature.Assign(ASignature);
				}
				else
				{
					FSignature = null;
				}
			}
			else
			{
				// Without ownership the caller's reference is stored as is, and this class never
				// disposes it.
				FSignature = ASignature;
			}
			SignatureTarget = ATarget;
			OwnsSignature = AFreeOnDestroy;
			// Any newly assigned signature starts with validity 0 until a copy sets it again.
			ValidityState = 0;
		}
		public int GetLeftBits()
		{
			int result;
			if (FSignature != null)
			{
				result = FSignature.LeftBits;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public int GetSignatureClass()
		{
			int result;
			if (FSignature != null)
			{
				result = PgpAlgorithmMapper.MapPgpCodeToIndex(FSignature.SignatureClass);
			}
			else
			{
				// Fixed fallback code returned when no signature is loaded; otherwise the value
				// comes from PgpAlgorithmMapper.
				result = 15;
			}
			return result;
		}
		public string GetTarget()
		{
			string result = SignatureTarget;
			return result;
		}
		public string GetSignerUserId()
		{
			string result;
			if (FSignature != null)
			{
				result = FSignature.SignerUserID;
			}
			else
			{
				result = "";
			}
			return result;
		}
		public string GetSignerKeyId()
		{
			string result;
			if (FSignature != null)
			{
				// The signer's key ID is turned into text by KeyID2Str; with no signature the
				// result is an empty string.
				result = SBPGPUtils.__Global.KeyID2Str(FSignature.SignerKeyID(), true);
			}
			else
			{
				result = "";
			}
			return result;
		}
		public int GetVersion()
		{
			int result;
			if (FSignature != null)
			{
				result = FSignature.Version;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public string GetHashAlgorithmName()
		{
			string result;
			if (FSignature != null)
			{
				result = PgpAlgorithmMapper.GetHashAlgorithmName(FSignature.HashAlgorithm);
			}
			else
			{
				result = "";
			}
			return result;
		}
		public bool GetUseOldPackets()
		{
			bool result;
			if (FSignature != null)
			{
				result = FSignature.UseOldPackets;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public bool GetStrictlyValid()
		{
			bool result;
			if (FSignature != null)
			{
				result = FSignature.StrictlyValid;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public string GetCreationTime()
		{
			string result;
			if (FSignature != null)
			{
				result = ValueUtilities.FormatDateTime(FSignature.CreationTime);
			}
			else
			{
				result = "";
			}
			return result;
		}
		public int GetExpirationTime()
		{
			int result;
			if (FSignature != null)
			{
				result = FSignature.ExpirationTime;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public int GetKeyExpirationTime()
		{
			int result;
			if (FSignature != null)
			{
				result = FSignature.KeyExpirationTime;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Builds one ';'-separated string from up to four preference subpackets, in the order
		/// symmetric ciphers, hashes, compression, then AEAD suites, each item converted to a name.
		/// A missing subpacket contributes nothing, and a separator is written only when text
		/// already precedes the item, so no leading ';' appears. Example: two symmetric entries S1,
		/// S2 and one hash H give "S1;S2;H".
		/// </summary>
		public string GetPreferredAlgorithms()
		{
			int index;
			SBPGPEntities.TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket symmetric;
			SBPGPEntities.TElPGPPreferredHashAlgorithmsSignatureSubpacket hash;
			SBPGPEntities.TElPGPPreferredCompressionAlgorithmsSignatureSubpacket compression;
			SBPGPEntities.TElPGPPreferredAEADCiphersuitesSignatureSubpacket aead;
			string result = "";
			if (FSignature != null)
			{
				symmetric = FSignature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.sePreferredSymAlg, 0) as SBPGPEntities.TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket;
				if (symmetric != null)
				{
					int last;
					last = symmetric.PreferredCount - 1;
					index = 0;
					// The loop runs only when the count is at least 1; last is then raised to the
					// count so the do-while stops after index count-1. A count of 0 skips this
					// subpacket entirely.
					if (index <= last)
					{
						last++;
						do
						{
							string current = result;
							int length;
							// The length check decides whether a separator is needed; result
							// starts empty, so the first item of the whole output goes in without
							// one.
							if (result != null)
							{
								length = current.Length;
							}
							else
							{
								length = 0;
							}
							if (length > 0)
							{
								result = result + ";";
							}
							result = result + SBPGPUtils.__Global.GetSymmetricKeyAlgorithmName(symmetric[index]);
							index = index + 1;
						}
						while (index != last);
					}
				}
				hash = FSignature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.sePreferredHashAlg, 0) as SBPGPEntities.TElPGPPreferredHashAlgorithmsSignatureSubpacket;
				if (hash != null)
				{
					int last;
					last = hash.PreferredCount - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							string current = result;
							int length;
							if (result != null)
							{
								length = current.Length;
							}
							else
							{
								length = 0;
							}
							if (length > 0)
							{
								result = result + ";";
							}
							result = result + SBPGPUtils.__Global.HashAlg2Str(hash[index]);
							index = index + 1;
						}
						while (index != last);
					}
				}
				compression = FSignature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.sePreferredComprAlg, 0) as SBPGPEntities.TElPGPPreferredCompressionAlgorithmsSignatureSubpacket;
				if (compression != null)
				{
					int last;
					last = compression.PreferredCount - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							string current = result;
							int length;
							if (result != null)
							{
								length = current.Length;
							}
							else
							{
								length = 0;
							}
							if (length > 0)
							{
								result = result + ";";
							}
							result = result + SBPGPUtils.__Global.ComprAlg2Str(compression[index]);
							index = index + 1;
						}
						while (index != last);
					}
				}
				aead = FSignature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.sePreferredAEADCiphersuites, 0) as SBPGPEntities.TElPGPPreferredAEADCiphersuitesSignatureSubpacket;
				if (aead != null)
				{
					int last;
					// The AEAD subpacket is sized by Count rather than PreferredCount, and each of
					// its entries is a pair of algorithms.
					last = aead.Count - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							string current = result;
							Int32 length;
							if (result != null)
							{
								length = current.Length;
							}
							else
							{
								length = 0;
							}
							if (length > 0)
							{
								result = result + ";";
							}
							// Each AEAD entry is written as the cipher name, an underscore, then
							// the AEAD mode name, e.g. "C_M".
							result = result + SBPGPUtils.__Global.GetSymmetricKeyAlgorithmName(aead[index].SymmetricKeyAlgorithm) + "_" + SBPGPUtils.__Global.GetAEADAlgorithmName(aead[index].AEADAlgorithm);
							index = index + 1;
						}
						while (index != last);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Packs the key-flags subpacket into a bit mask: certify 1, sign 2, encrypt data 4,
		/// encrypt storage 8, split key 16, group key 32. A key that certifies and signs yields 1+2
		/// = 3; no signature or no subpacket yields 0.
		/// </summary>
		public int GetKeyFlags()
		{
			SBPGPEntities.TElPGPKeyFlagsSignatureSubpacket flagsPacket;
			int flags = 0;
			if (FSignature != null)
			{
				flagsPacket = FSignature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags, 0) as SBPGPEntities.TElPGPKeyFlagsSignatureSubpacket;
				if (flagsPacket != null)
				{
					if (flagsPacket.CertifyOtherKeys)
					{
						flags = flags + 1;
					}
					if (flagsPacket.SignData)
					{
						flags = flags + 2;
					}
					if (flagsPacket.EncryptData)
					{
						flags = flags + 4;
					}
					if (flagsPacket.EncryptStorage)
					{
						flags = flags + 8;
					}
					if (flagsPacket.SplitKey)
					{
						flags = flags + 16;
					}
					if (flagsPacket.GroupKey)
					{
						flags = flags + 32;
					}
				}
			}
			return flags;
		}
		public bool GetExportable()
		{
			bool result;
			if (FSignature != null)
			{
				result = FSignature.Exportable;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public bool GetRevocable()
		{
			bool result;
			if (FSignature != null)
			{
				result = FSignature.Revocable;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public int GetTrustLevel()
		{
			int result;
			if (FSignature != null)
			{
				result = FSignature.TrustLevel;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public int GetTrustAmount()
		{
			int result;
			if (FSignature != null)
			{
				result = FSignature.TrustAmount;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public bool GetPrimaryUserId()
		{
			bool result;
			if (FSignature != null)
			{
				result = FSignature.PrimaryUserID;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public string GetPolicyUrl()
		{
			string result;
			if (FSignature != null)
			{
				result = FSignature.PolicyURL;
			}
			else
			{
				result = "";
			}
			return result;
		}
		public string GetRevocationReason()
		{
			string result;
			if (FSignature != null)
			{
				result = FSignature.ReasonForRevocation;
			}
			else
			{
				result = "";
			}
			return result;
		}
		public int GetCertificationType()
		{
			int result;
			if (FSignature != null)
			{
				// The signature's certification type goes through NormalizeSignatureVersion before
				// being returned.
				result = PgpAlgorithmMapper.NormalizeSignatureVersion(FSignature.CertificationType);
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public bool GetIsRevocation()
		{
			bool result;
			if (FSignature != null)
			{
				result = FSignature.Revocation;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public bool GetIsTextSignature()
		{
			bool result;
			if (FSignature != null)
			{
				result = FSignature.IsTextSignature;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public bool GetValidated()
		{
			bool result;
			if (FSignature != null)
			{
				result = FSignature.Validated;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public int GetValidity()
		{
			// Read from the stored ValidityState, not from the signature object, so it is 0 after
			// every AssignSignature until a copy sets it.
			int result = ValidityState;
			return result;
		}
		public PgpSignatureCore()
		{
			FSignature = null;
			SignatureTarget = "";
			ValidityState = 0;
			OwnsSignature = true;
		}
		public override void DisposeManaged()
		{
			// Mirrors the release in AssignSignature: only an owned signature is disposed, then
			// the base class finishes its own cleanup.
			if (OwnsSignature)
			{
				Object signatureObject = FSignature;
				ValueUtilities.DisposeAndNull(ref signatureObject);
				FSignature = (SBPGPKeys.TElPGPSignature)signatureObject;
			}
			base.DisposeManaged();
		}
		public int LeftBits
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetLeftBits();
			}
		}
		[LabelAttribute("PGPSignatureClass")]
		public int SignatureClass
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetSignatureClass();
			}
		}
		public string Target
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetTarget();
			}
		}
		public string SignerUserId
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetSignerUserId();
			}
		}
		public string SignerKeyId
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetSignerKeyId();
			}
		}
		public int Version
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetVersion();
			}
		}
		public string HashAlgorithm
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetHashAlgorithmName();
			}
		}
		public bool UseOldPackets
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetUseOldPackets();
			}
		}
		public bool StrictlyValid
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetStrictlyValid();
			}
		}
		public string CreationTime
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetCreationTime();
			}
		}
		public int ExpirationTime
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetExpirationTime();
			}
		}
		public int KeyExpirationTime
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetKeyExpirationTime();
			}
		}
		public string PreferredAlgorithms
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetPreferredAlgorithms();
			}
		}
		public int KeyFlags
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetKeyFlags();
			}
		}
		public bool Exportable
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetExportable();
			}
		}
		public bool Revocable
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetRevocable();
			}
		}
		public int TrustLevel
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetTrustLevel();
			}
		}
		public int TrustAmount
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetTrustAmount();
			}
		}
		public bool PrimaryUserId
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetPrimaryUserId();
			}
		}
		public string PolicyUrl
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetPolicyUrl();
			}
		}
		public string RevocationReason
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetRevocationReason();
			}
		}
		[LabelAttribute("PGPCertificationType")]
		public int CertificationType
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetCertificationType();
			}
		}
		public bool Revocation
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetIsRevocation();
			}
		}
		public bool IsTextSignature
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetIsTextSignature();
			}
		}
		public bool Validated
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetValidated();
			}
		}
		[LabelAttribute("PGPSignatureValidity")]
		public int Validity
		{
			get
			{
				PgpSignatureCore self = this;
				return self.GetValidity();
			}
		}
		/// <summary>
		/// Hands out the stored reference itself; when OwnsSignature is true, this same object is
		/// what DisposeManaged and the next AssignSignature dispose.
		/// </summary>
		[PropertyInfoAttribute(false)]
		public SBPGPKeys.TElPGPSignature NativeSignature
		{
			get
			{
				return FSignature;
			}
		}
	}
}
