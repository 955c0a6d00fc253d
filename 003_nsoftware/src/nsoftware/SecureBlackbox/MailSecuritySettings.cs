/*
 * Keeps the mail protection options in a Core.MailSecurityState and exposes them through the
 * public MailSecuritySettings wrapper. These options are the claimed signing time, the sign and
 * encrypt switches, the cipher and hash names, the signature format, the sign-before-encrypt order
 * and header protection. Each wrapper property forwards to the state's Get or Set method and
 * rethrows any Core.SecureBlackboxErrorBase as SecureBlackboxException. MailSecurityState does the
 * validation: algorithm names are checked against fixed id lists and the signature format against
 * 0 and 1, while the boolean setters take any value. Construction, a null CopyFrom source and
 * managed disposal all run ResetDefaults, so each of those paths leaves the same default values.
 */
using System;
using System.Security.Permissions;
using System.ComponentModel;
using Core;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Public face of a MailSecurityState; it stores no option values of its own, only the
	/// reference in obj.
	/// </summary>
	public class MailSecuritySettings : ICloneable, IDisposable, Core.IDesignerProperties
	{
		/// <summary>
		/// The wrapped state that every property reads and writes; Dispose sets it to null.
		/// </summary>
		private MailSecurityState obj;

		/// <summary>
		/// Starts from a new state, so every option begins with the values set by
		/// MailSecurityState.ResetDefaults.
		/// </summary>
		public MailSecuritySettings()
		{
			this.obj = new MailSecurityState();
		}

		// The following constructor is required since MailSecurityState operations
		// always return objects of base MailSecurityState class.
		internal MailSecuritySettings(MailSecurityState obj)
		{
			this.obj = obj;
		}

		/// <summary>
		/// Hands back the wrapped instance itself, not a copy, so changes made through it are seen
		/// through this wrapper too.
		/// </summary>
		internal Core.MailSecurityState Unwrap()
		{
			return this.obj;
		}

		/// <summary>
		/// Designates desired signing time.
		/// </summary>
		[DefaultValue("")]
		public string ClaimedSigningTime
		{
			// Like every property below, the getter and setter pass straight to the state and only
			// translate the core error type; the text is parsed on set and formatted on get by the
			// state.
			get
			{
				try
				{
					return obj.GetClaimedSigningTime();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetClaimedSigningTime(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Indicates whether message encryption is enabled.
		/// </summary>
		[DefaultValue(false)]
		public bool Encrypt
		{
			get
			{
				try
				{
					return obj.GetEncrypt();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetEncrypt(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies algorithm the message will be encrypted with.
		/// </summary>
		[DefaultValue("AES128")]
		public string EncryptionAlgorithm
		{
			get
			{
				try
				{
					return obj.GetEncryptionAlgorithm();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetEncryptionAlgorithm(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies hash algorithm to use when signing the message.
		/// </summary>
		[DefaultValue("SHA256")]
		public string HashAlgorithm
		{
			get
			{
				try
				{
					return obj.GetHashAlgorithm();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetHashAlgorithm(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Controls whether the message must be signed.
		/// </summary>
		[DefaultValue(false)]
		public bool Sign
		{
			get
			{
				try
				{
					return obj.GetSign();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSign(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Signature attachment format.
		/// </summary>
		[DefaultValue(MailSignatureFormats.msMultipartSigned)]
		public MailSignatureFormats SignatureFormat
		{
			get
			{
				try
				{
					// The state keeps the format as a plain int; this cast and the (int) cast in
					// the setter convert between it and MailSignatureFormats, and
					// SetSignatureFormat rejects any int other than 0 or 1.
					return (MailSignatureFormats)obj.GetSignatureFormat();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSignatureFormat((int)value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Order in which a signature and encryption are applied to the message.
		/// </summary>
		/// <remarks>
		/// When this property is set to true (the default), the message is signed before encryption.
		/// </remarks>
		[DefaultValue(true)]
		public bool SignBeforeEncrypt
		{
			get
			{
				try
				{
					return obj.GetSignBeforeEncrypt();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSignBeforeEncrypt(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies whether message header is protected when signing or encrypting the message.
		/// </summary>
		[DefaultValue(false)]
		public bool SignMessageHeader
		{
			get
			{
				try
				{
					return obj.GetSignMessageHeader();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSignMessageHeader(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Disposes the wrapped state and clears the reference; a second call finds obj null and
		/// does nothing.
		/// </summary>
		public void Dispose()
		{
			if (obj != null)
            {
                if (obj != null)
                {
                    ((IDisposable)obj).Dispose();
                }
            }
            obj = null;
		}

		/// <summary>
		/// Wraps the state's CloneObject result in a new wrapper through the internal constructor;
		/// the cast throws InvalidCastException if CloneObject returns some other type.
		/// </summary>
		public System.Object Clone()
		{
			return new MailSecuritySettings((MailSecurityState)obj.CloneObject());
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Delegates only when the wrapped state implements Core.IDesignerProperties; otherwise
			// there are no descriptive property names to report, so an empty array comes back.
			if ((object)obj is Core.IDesignerProperties)
				return ((Core.IDesignerProperties)(object)obj).GetDescriptiveProps();
			return new string[0];
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			// False when the state does not implement Core.IDesignerProperties, otherwise whatever
			// the state reports.
			return (object)obj is Core.IDesignerProperties && ((Core.IDesignerProperties)(object)obj).GetShouldSerialize();
		}

	}

}

namespace Core
{
	/// <summary>
	/// Field store for the mail security options; the Get and Set methods hold the validation, and
	/// the properties at the end route through them, so both ways in apply the same rules.
	/// </summary>
	public class MailSecurityState : CloneableItem
	{
		/// <summary>
		/// The fields are protected internal, so other code in the assembly can read and write them
		/// directly, without the checks in the Set methods.
		/// </summary>
		protected internal int VersionNumber;
		protected internal DateTime SigningTimeValue;
		protected internal bool EncryptEnabled;
		protected internal string EncryptionAlgorithmName;
		protected internal string HashAlgorithmName;
		protected internal bool SignEnabled;
		protected internal int SignatureFormatValue;
		protected internal bool SignBeforeEncryptEnabled;
		protected internal bool SignMessageHeaderEnabled;

		/// <summary>
		/// Shared by the constructor, CopyFrom(null) and DisposeManaged, so all three give the same
		/// starting state; the two algorithm names here match the fallbacks the algorithm setters
		/// use for null or empty input.
		/// </summary>
		protected internal void ResetDefaults()
		{
			VersionNumber=0;
			SigningTimeValue=ValueUtilities.ZeroDate();
			EncryptEnabled=false;
			EncryptionAlgorithmName="AES128";
			HashAlgorithmName="SHA256";
			SignEnabled=false;
			SignatureFormatValue=0;
			SignBeforeEncryptEnabled=true;
			SignMessageHeaderEnabled=false;
		}

		/// <summary>
		/// True only for the ten ids listed; SetEncryptionAlgorithm calls it with the id that
		/// CryptoHelpers.GetSymmetricAlgorithmId returns for a name.
		/// </summary>
		protected internal bool IsSupportedEncryption(int algorithmId)
		{
			bool result = algorithmId==28673 || algorithmId==28674 || algorithmId==28675 || algorithmId==28676 || algorithmId==28677 || algorithmId==28678 || algorithmId==28679 || algorithmId==29954 || algorithmId==29955 || algorithmId==29956;
			return result;
		}

		/// <summary>
		/// True only for the sixteen ids listed; SetHashAlgorithm calls it with the id that
		/// CryptoHelpers.GetHashAlgorithmId returns for a name.
		/// </summary>
		protected internal bool IsSupportedHash(int algorithmId)
		{
			bool result = algorithmId==28930 || algorithmId==28929 || algorithmId==28932 || algorithmId==28933 || algorithmId==28934 || algorithmId==28946 || algorithmId==28944 || algorithmId==28945 || algorithmId==28947 || algorithmId==28948 || algorithmId==28949 || algorithmId==28950 || algorithmId==28951 || algorithmId==28952 || algorithmId==28953 || algorithmId==28954;
			return result;
		}

		/// <summary>
		/// Copies every option field from another MailSecurityState after the base class has copied
		/// its own part.
		/// </summary>
		public override void CopyFrom(CloneableItem other)
		{
			MailSecurityState self = this;

			// A null source is not an error: it resets this instance to defaults instead.
			if (other==null)
			{
				self.ResetDefaults();
				return;
			}
			// Any other CloneableItem type is handed to ValueUtilities.ThrowInvalidObjectType
			// before the casts below are reached.
			if(!(other is MailSecurityState))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			base.CopyFrom(other);
			VersionNumber=((MailSecurityState)other).VersionNumber;
			// The signing time goes through SBDateUtils.__Global.DateTimeClone; the other fields
			// are assigned directly, so the two instances end up referring to the same immutable
			// string objects.
			SigningTimeValue=SBDateUtils.__Global.DateTimeClone(((MailSecurityState)other).SigningTimeValue);
			EncryptEnabled=((MailSecurityState)other).EncryptEnabled;
			EncryptionAlgorithmName=((MailSecurityState)other).EncryptionAlgorithmName;
			HashAlgorithmName=((MailSecurityState)other).HashAlgorithmName;
			SignEnabled=((MailSecurityState)other).SignEnabled;
			SignatureFormatValue=((MailSecurityState)other).SignatureFormatValue;
			SignBeforeEncryptEnabled=((MailSecurityState)other).SignBeforeEncryptEnabled;
			SignMessageHeaderEnabled=((MailSecurityState)other).SignMessageHeaderEnabled;
		}

		/// <summary>
		/// Returns a fresh instance whose constructor has already applied ResetDefaults.
		/// </summary>
		public override CloneableItem NewInstance()
		{
			CloneableItem val = new MailSecurityState();
			return val;
		}

		public MailSecurityState() : base () 
		{
			MailSecurityState self = this;
			self.ResetDefaults();
		}

		/// <summary>
		/// Resets every option to its default before the base class disposes, so the option fields
		/// hold default values after disposal.
		/// </summary>
		public override void DisposeManaged()
		{
			MailSecurityState self = this;

			self.ResetDefaults();
			base.DisposeManaged();
		}

		/// <summary>
		/// Converts the stored DateTime to text with ValueUtilities.FormatDateTime on every read;
		/// only the DateTime is kept, not the string that was set.
		/// </summary>
		public string GetClaimedSigningTime()
		{
			string result = ValueUtilities.FormatDateTime(SigningTimeValue);
			return result;
		}

		public bool GetEncrypt()
		{
			bool result = EncryptEnabled;
			return result;
		}

		public string GetEncryptionAlgorithm()
		{
			string result = EncryptionAlgorithmName;
			return result;
		}

		public string GetHashAlgorithm()
		{
			string result = HashAlgorithmName;
			return result;
		}

		public bool GetSign()
		{
			bool result = SignEnabled;
			return result;
		}

		public int GetSignatureFormat()
		{
			int result = SignatureFormatValue;
			return result;
		}

		public bool GetSignBeforeEncrypt()
		{
			bool result = SignBeforeEncryptEnabled;
			return result;
		}

		public bool GetSignMessageHeader()
		{
			bool result = SignMessageHeaderEnabled;
			return result;
		}

		/// <summary>
		/// Parses the text into SigningTimeValue; what happens with empty or unparsable input is
		/// decided by ValueUtilities.ParseDateTime.
		/// </summary>
		public void SetClaimedSigningTime(string value)
		{
			SigningTimeValue=ValueUtilities.ParseDateTime(value);
		}

		public void SetEncrypt(bool value)
		{
			EncryptEnabled=value;
		}

		/// <summary>
		/// Null or empty input restores "AES128" without any lookup; any other name is stored
		/// exactly as given once its id passes the checks, so case and spelling are not normalized.
		/// </summary>
		public void SetEncryptionAlgorithm(string value)
		{
			MailSecurityState self = this;
		
			if(ValueUtilities.IsNullOrEmptyString(value))
			{
				EncryptionAlgorithmName="AES128";
				return;
			}
			int algorithmId;
			algorithmId=CryptoHelpers.GetSymmetricAlgorithmId(value);
			// The name is refused with code 1048580 when the lookup returns 32767 or an id outside
			// IsSupportedEncryption's list, so a name the lookup knows can still be rejected here.
			if(algorithmId==32767 || !self.IsSupportedEncryption(algorithmId))
			{
				ValueUtilities.ThrowWithCode(1048580, @"Unsupported encryption algorithm");
			}
			EncryptionAlgorithmName=value;
		}

		/// <summary>
		/// Same shape as SetEncryptionAlgorithm: null or empty restores "SHA256", and any other
		/// name must resolve to an id other than 32767 that IsSupportedHash accepts, or error
		/// 1048580 is raised.
		/// </summary>
		public void SetHashAlgorithm(string value)
		{
			MailSecurityState self = this;
		
			if(ValueUtilities.IsNullOrEmptyString(value))
			{
				HashAlgorithmName="SHA256";
				return;
			}
			int algorithmId;
			algorithmId=CryptoHelpers.GetHashAlgorithmId(value);
			if(algorithmId==32767 || !self.IsSupportedHash(algorithmId))
			{
				ValueUtilities.ThrowWithCode(1048580, @"Unsupported hash algorithm");
			}
			HashAlgorithmName=value;
		}

		public void SetSign(bool value)
		{
			SignEnabled=value;
		}

		/// <summary>
		/// Accepts only 0 and 1; for example, 2 or -1 goes to ValueUtilities.ThrowWithCode with
		/// code 1048580.
		/// </summary>
		public void SetSignatureFormat(int value)
		{
			if(value!=0 && value!=1)
			{
				ValueUtilities.ThrowWithCode(1048580, @"Unsupported signature format");
			}
			SignatureFormatValue=value;
		}

		public void SetSignBeforeEncrypt(bool value)
		{
			SignBeforeEncryptEnabled=value;
		}

		public void SetSignMessageHeader(bool value)
		{
			SignMessageHeaderEnabled=value;
		}

		/// <summary>
		/// Version has no validation; CopyFrom copies it and ResetDefaults sets it to 0.
		/// </summary>
		public int Version
		{
			get
			{
				return VersionNumber;
			}
			set
			{
				VersionNumber=value;
			}
		}

		/// <summary>
		/// This property and SigningTime both expose SigningTimeValue, one as formatted text and
		/// one as the raw DateTime.
		/// </summary>
		public string ClaimedSigningTime
		{
			get
			{
				MailSecurityState self = this;
				return self.GetClaimedSigningTime();
			}
			set
			{
				MailSecurityState self = this;
				self.SetClaimedSigningTime(value);
			}
		}

		/// <summary>
		/// Read-only: the time can be changed only through ClaimedSigningTime or
		/// SetClaimedSigningTime.
		/// </summary>
		public System.DateTime SigningTime
		{
			get
			{
				return SigningTimeValue;
			}
		}

		public bool Encrypt
		{
			get
			{
				MailSecurityState self = this;
				return self.GetEncrypt();
			}
			set
			{
				MailSecurityState self = this;
				self.SetEncrypt(value);
			}
		}

		/// <summary>
		/// Goes through SetEncryptionAlgorithm, so assigning this property is validated the same
		/// way as calling the method.
		/// </summary>
		public string EncryptionAlgorithm
		{
			get
			{
				MailSecurityState self = this;
				return self.GetEncryptionAlgorithm();
			}
			set
			{
				MailSecurityState self = this;
				self.SetEncryptionAlgorithm(value);
			}
		}

		public string HashAlgorithm
		{
			get
			{
				MailSecurityState self = this;
				return self.GetHashAlgorithm();
			}
			set
			{
				MailSecurityState self = this;
				self.SetHashAlgorithm(value);
			}
		}

		public bool Sign
		{
			get
			{
				MailSecurityState self = this;
				return self.GetSign();
			}
			set
			{
				MailSecurityState self = this;
				self.SetSign(value);
			}
		}

		public int SignatureFormat
		{
			get
			{
				MailSecurityState self = this;
				return self.GetSignatureFormat();
			}
			set
			{
				MailSecurityState self = this;
				self.SetSignatureFormat(value);
			}
		}

		public bool SignBeforeEncrypt
		{
			get
			{
				MailSecurityState self = this;
				return self.GetSignBeforeEncrypt();
			}
			set
			{
				MailSecurityState self = this;
				self.SetSignBeforeEncrypt(value);
			}
		}

		public bool SignMessageHeader
		{
			get
			{
				MailSecurityState self = this;
				return self.GetSignMessageHeader();
			}
			set
			{
				MailSecurityState self = this;
				self.SetSignMessageHeader(value);
			}
		}
	}

}
