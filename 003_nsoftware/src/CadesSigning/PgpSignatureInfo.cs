/*
 * Holds a PGP signature's attributes as plain ints, strings and bools. AssignSignature reads them
 * from a TElPGPSignature, converting enumerations, the key ID and the creation time along the way,
 * CopyFrom duplicates another instance, and the read-only properties return each value through its
 * Get method. Nothing is computed at read time, so the fields hold what the last AssignSignature
 * or CopyFrom left, or their type defaults if neither ran.
 */
namespace CadesSigning
{
	using SBPGPKeys;

	[ElementInfo("PGPSignature", 518, "")]
	public class PgpSignatureInfo : SettingsItem
	{
		/// <summary>
		/// The constructor is empty, so until a copy or assignment these fields hold the language
		/// defaults: 0, false and null strings.
		/// </summary>
		protected internal int SignatureClassValue;
		protected internal string SignerKeyIdValue;
		protected internal int VersionValue;
		protected internal string HashAlgorithmValue;
		protected internal bool UseOldPacketsValue;
		protected internal bool StrictlyValidValue;
		protected internal string CreationTimeValue;
		/// <summary>
		/// KeyExpirationTimeValue and ExpirationTimeValue are ints copied straight from the
		/// signature with no conversion.
		/// </summary>
		protected internal int KeyExpirationTimeValue;
		protected internal int ExpirationTimeValue;
		protected internal bool ExportableValue;
		protected internal bool RevocableValue;
		/// <summary>
		/// TrustLevelValue and TrustAmountValue likewise pass through unchanged from the signature.
		/// </summary>
		protected internal int TrustLevelValue;
		protected internal int TrustAmountValue;
		protected internal int RegularExpressionCountValue;
		protected internal bool PrimaryUserIdValue;
		protected internal string PolicyUrlValue;
		protected internal string SignerUserIdValue;
		protected internal string ReasonForRevocationValue;
		protected internal int CertificationTypeValue;
		protected internal bool RevocationValue;
		protected internal bool IsTextSignatureValue;
		/// <summary>
		/// ValidatedValue mirrors the signature's Validated flag at assignment time; later changes
		/// on that signature object are not seen here.
		/// </summary>
		protected internal bool ValidatedValue;
		protected internal int ValidityValue;
		/// <summary>
		/// Values are read through the source's public properties, which return the same stored
		/// fields, so every field including ValidityValue is carried over.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is PgpSignatureInfo))
			{
				ErrorUtils.RaiseInvalidSource();
			}
			SignatureClassValue = (source as PgpSignatureInfo).SignatureClass;
			SignerKeyIdValue = (source as PgpSignatureInfo).SignerKeyId;
			VersionValue = (source as PgpSignatureInfo).Version;
			HashAlgorithmValue = (source as PgpSignatureInfo).HashAlgorithm;
			UseOldPacketsValue = (source as PgpSignatureInfo).UseOldPackets;
			StrictlyValidValue = (source as PgpSignatureInfo).StrictlyValid;
			CreationTimeValue = (source as PgpSignatureInfo).CreationTime;
			KeyExpirationTimeValue = (source as PgpSignatureInfo).KeyExpirationTime;
			ExpirationTimeValue = (source as PgpSignatureInfo).ExpirationTime;
			ExportableValue = (source as PgpSignatureInfo).Exportable;
			RevocableValue = (source as PgpSignatureInfo).Revocable;
			TrustLevelValue = (source as PgpSignatureInfo).TrustLevel;
			TrustAmountValue = (source as PgpSignatureInfo).TrustAmount;
			RegularExpressionCountValue = (source as PgpSignatureInfo).RegularExpressionCount;
			PrimaryUserIdValue = (source as PgpSignatureInfo).PrimaryUserId;
			PolicyUrlValue = (source as PgpSignatureInfo).PolicyUrl;
			SignerUserIdValue = (source as PgpSignatureInfo).SignerUserId;
			ReasonForRevocationValue = (source as PgpSignatureInfo).ReasonForRevocation;
			CertificationTypeValue = (source as PgpSignatureInfo).CertificationType;
			RevocationValue = (source as PgpSignatureInfo).Revocation;
			IsTextSignatureValue = (source as PgpSignatureInfo).IsTextSignature;
			ValidatedValue = (source as PgpSignatureInfo).Validated;
			ValidityValue = (source as PgpSignatureInfo).Validity;
		}
		/// <summary>
		/// Returns a new instance whose fields hold the language defaults.
		/// </summary>
		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new PgpSignatureInfo();
			return item;
		}
		/// <summary>
		/// A null signature is ignored and every field keeps its previous value.
		/// </summary>
		public void AssignSignature(TElPGPSignature Signature)
		{
			if (Signature != null)
			{
				// Signature class and certification type are stored as ints from AlgorithmNames
				// and the hash algorithm as its name, so the stored values no longer depend on
				// SBPGPKeys types.
				SignatureClassValue = AlgorithmNames.SignatureClassToInt(Signature.SignatureClass);
				// The signer key ID is rendered to a string once here, and GetSignerKeyId returns
				// that string.
				SignerKeyIdValue = SBPGPUtils.__Global.KeyID2Str(Signature.SignerKeyID(), true);
				VersionValue = Signature.Version;
				HashAlgorithmValue = AlgorithmNames.HashAlgorithmToName(Signature.HashAlgorithm);
				UseOldPacketsValue = Signature.UseOldPackets;
				StrictlyValidValue = Signature.StrictlyValid;
				// Creation time is stored as the string from ErrorUtils.DateTimeToString, so
				// callers get text rather than a date value.
				CreationTimeValue = ErrorUtils.DateTimeToString(Signature.CreationTime);
				KeyExpirationTimeValue = Signature.KeyExpirationTime;
				ExpirationTimeValue = Signature.ExpirationTime;
				ExportableValue = Signature.Exportable;
				RevocableValue = Signature.Revocable;
				TrustLevelValue = Signature.TrustLevel;
				TrustAmountValue = Signature.TrustAmount;
				RegularExpressionCountValue = Signature.RegularExpressionCount;
				PrimaryUserIdValue = Signature.PrimaryUserID;
				PolicyUrlValue = Signature.PolicyURL;
				SignerUserIdValue = Signature.SignerUserID;
				ReasonForRevocationValue = Signature.ReasonForRevocation;
				CertificationTypeValue = AlgorithmNames.CertificationTypeToInt(Signature.CertificationType);
				RevocationValue = Signature.Revocation;
				IsTextSignatureValue = Signature.IsTextSignature;
				// ValidityValue is not among the values set here, so after AssignSignature it
				// keeps whatever it held before.
				ValidatedValue = Signature.Validated;
			}
		}
		/// <summary>
		/// Each Get method returns its field unchanged and is what the matching property calls.
		/// </summary>
		public int GetSignatureClass()
		{
			int result = SignatureClassValue;
			return result;
		}
		public string GetSignerKeyId()
		{
			string result = SignerKeyIdValue;
			return result;
		}
		public int GetVersion()
		{
			int result = VersionValue;
			return result;
		}
		public string GetHashAlgorithm()
		{
			string result = HashAlgorithmValue;
			return result;
		}
		public bool GetUseOldPackets()
		{
			bool result = UseOldPacketsValue;
			return result;
		}
		public bool GetStrictlyValid()
		{
			bool result = StrictlyValidValue;
			return result;
		}
		public string GetCreationTime()
		{
			string result = CreationTimeValue;
			return result;
		}
		public int GetKeyExpirationTime()
		{
			int result = KeyExpirationTimeValue;
			return result;
		}
		public int GetExpirationTime()
		{
			int result = ExpirationTimeValue;
			return result;
		}
		public bool GetExportable()
		{
			bool result = ExportableValue;
			return result;
		}
		public bool GetRevocable()
		{
			bool result = RevocableValue;
			return result;
		}
		public int GetTrustLevel()
		{
			int result = TrustLevelValue;
			return result;
		}
		public int GetTrustAmount()
		{
			int result = TrustAmountValue;
			return result;
		}
		public int GetRegularExpressionCount()
		{
			int result = RegularExpressionCountValue;
			return result;
		}
		public bool GetPrimaryUserId()
		{
			bool result = PrimaryUserIdValue;
			return result;
		}
		public string GetPolicyUrl()
		{
			string result = PolicyUrlValue;
			return result;
		}
		public string GetSignerUserId()
		{
			string result = SignerUserIdValue;
			return result;
		}
		public string GetReasonForRevocation()
		{
			string result = ReasonForRevocationValue;
			return result;
		}
		public int GetCertificationType()
		{
			int result = CertificationTypeValue;
			return result;
		}
		public bool GetRevocation()
		{
			bool result = RevocationValue;
			return result;
		}
		public bool GetIsTextSignature()
		{
			bool result = IsTextSignatureValue;
			return result;
		}
		public bool GetValidated()
		{
			bool result = ValidatedValue;
			return result;
		}
		public int GetValidity()
		{
			int result = ValidityValue;
			return result;
		}
		public PgpSignatureInfo()
		{
		}
		public override void ReleaseReferences()
		{
			base.ReleaseReferences();
		}
		/// <summary>
		/// The ElementName attribute gives this property the name PGPSignatureClass, which differs
		/// from the property name.
		/// </summary>
		[ElementName("PGPSignatureClass")]
		public int SignatureClass
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetSignatureClass();
			}
		}
		public string SignerKeyId
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetSignerKeyId();
			}
		}
		public int Version
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetVersion();
			}
		}
		public string HashAlgorithm
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetHashAlgorithm();
			}
		}
		public bool UseOldPackets
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetUseOldPackets();
			}
		}
		public bool StrictlyValid
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetStrictlyValid();
			}
		}
		public string CreationTime
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetCreationTime();
			}
		}
		public int KeyExpirationTime
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetKeyExpirationTime();
			}
		}
		public int ExpirationTime
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetExpirationTime();
			}
		}
		public bool Exportable
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetExportable();
			}
		}
		public bool Revocable
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetRevocable();
			}
		}
		public int TrustLevel
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetTrustLevel();
			}
		}
		public int TrustAmount
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetTrustAmount();
			}
		}
		public int RegularExpressionCount
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetRegularExpressionCount();
			}
		}
		public bool PrimaryUserId
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetPrimaryUserId();
			}
		}
		public string PolicyUrl
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetPolicyUrl();
			}
		}
		public string SignerUserId
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetSignerUserId();
			}
		}
		public string ReasonForRevocation
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetReasonForRevocation();
			}
		}
		/// <summary>
		/// ElementName PGPCertificationType differs from the property name; like every property
		/// here it has no setter, so values change through AssignSignature or CopyFrom.
		/// </summary>
		[ElementName("PGPCertificationType")]
		public int CertificationType
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetCertificationType();
			}
		}
		public bool Revocation
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetRevocation();
			}
		}
		public bool IsTextSignature
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetIsTextSignature();
			}
		}
		public bool Validated
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetValidated();
			}
		}
		/// <summary>
		/// Appears under ElementName PGPSignatureValidity; within this class its value is set only
		/// by CopyFrom, otherwise it stays 0.
		/// </summary>
		[ElementName("PGPSignatureValidity")]
		public int Validity
		{
			get
			{
				PgpSignatureInfo self = this;
				return self.GetValidity();
			}
		}
	}
}
