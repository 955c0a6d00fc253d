using System;
using System.ComponentModel;

using Core;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Read-only view of PgpSignatureCore; every getter turns SecureBlackboxException2 into the
	/// public SecureBlackboxException and lets other exceptions through.
	/// </summary>
	public class PGPSignature : ICloneable, IDisposable, IDesignerProperties
	{
		private PgpSignatureCore obj;

		public PGPSignature()
		{
			obj = new PgpSignatureCore();
		}


		/// <summary>
		/// Shares the given core object instead of copying it, so later changes to it show through
		/// this wrapper.
		/// </summary>
		internal PGPSignature(PgpSignatureCore obj)
		{
			this.obj = obj;
		}

		internal PgpSignatureCore Unwrap()
		{
			return obj;
		}
			
		/// <summary>
		///   The certification type.
		/// </summary>
		[DefaultValue(PGPCertificationTypes.pctGeneric)]
		public PGPCertificationTypes CertificationType
		{
			get {
				try
				{
					// The raw value is cast without a range check, so a value outside
					// PGPCertificationTypes comes through as an unnamed enum value.
					return (PGPCertificationTypes)obj.GetCertificationType();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The creation time of signature.
		/// </summary>
		[DefaultValue("")]
		public string CreationTime
		{
			get {
				try
				{
					return obj.GetCreationTime();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The expiration time.
		/// </summary>
		[DefaultValue(0)]
		public int ExpirationTime
		{
			get {
				try
				{
					return obj.GetExpirationTime();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   If <b>True</b>, signature is exportable.
		/// </summary>
		[DefaultValue(false)]
		public bool Exportable
		{
			get {
				try
				{
					return obj.GetExportable();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The algorithm used for computing signature.
		/// </summary>
		[DefaultValue("")]
		public string HashAlgorithm
		{
			get {
				try
				{
					return obj.GetHashAlgorithmName();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   Used for quick signature checking.
		/// </summary>
		[DefaultValue(0)]
		public int HashMark
		{
			get {
				try
				{
					// HashMark is read from GetLeftBits; the name differs but the value is the
					// same.
					return obj.GetLeftBits();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The key expiration time.
		/// </summary>
		[DefaultValue(0)]
		public int KeyExpirationTime
		{
			get {
				try
				{
					return obj.GetKeyExpirationTime();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The key flags.
		/// </summary>
		[DefaultValue(0)]
		public int KeyFlags
		{
			get {
				try
				{
					return obj.GetKeyFlags();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   If <b>True</b>, signature uses legacy PGP format.
		/// </summary>
		[DefaultValue(false)]
		public bool LegacyFormat
		{
			get {
				try
				{
					// LegacyFormat is read from GetUseOldPackets.
					return obj.GetUseOldPackets();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The signature policy URL.
		/// </summary>
		[DefaultValue("")]
		public string PolicyURL
		{
			get {
				try
				{
					return obj.GetPolicyUrl();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The preferred algorithms for the signature.
		/// </summary>
		[DefaultValue("")]
		public string PreferredAlgorithms
		{
			get {
				try
				{
					return obj.GetPreferredAlgorithms();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   If <b>True</b>, UserID is primary.
		/// </summary>
		[DefaultValue(false)]
		public bool PrimaryUserID
		{
			get {
				try
				{
					return obj.GetPrimaryUserId();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The reason for revocation.
		/// </summary>
		[DefaultValue("")]
		public string ReasonForRevocation
		{
			get {
				try
				{
					return obj.GetRevocationReason();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   If <b>True</b>, signature is revocable.
		/// </summary>
		[DefaultValue(false)]
		public bool Revocable
		{
			get {
				try
				{
					return obj.GetRevocable();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   If <b>True</b>, signature is a revocation one.
		/// </summary>
		[DefaultValue(false)]
		public bool Revocation
		{
			get {
				try
				{
					return obj.GetIsRevocation();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The signature class.
		/// </summary>
		[DefaultValue(PGPSignatureClasses.pscDocument)]
		public PGPSignatureClasses SignatureClass
		{
			get {
				try
				{
					// Cast without a range check, so a value outside PGPSignatureClasses comes
					// through unnamed.
					return (PGPSignatureClasses)obj.GetSignatureClass();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The ID of the key used for generating this signature.
		/// </summary>
		[DefaultValue("")]
		public string SignerKeyID
		{
			get {
				try
				{
					return obj.GetSignerKeyId();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The UserID corresponding to the signing key.
		/// </summary>
		[DefaultValue("")]
		public string SignerUserID
		{
			get {
				try
				{
					return obj.GetSignerUserId();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   If <b>True</b>, signature is strictly valid.
		/// </summary>
		[DefaultValue(false)]
		public bool StrictlyValid
		{
			get {
				try
				{
					return obj.GetStrictlyValid();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The ID of the key being certified.
		/// </summary>
		[DefaultValue("")]
		public string Target
		{
			get {
				try
				{
					return obj.GetTarget();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   If <b>True</b>, signature is a text mode one.
		/// </summary>
		[DefaultValue(false)]
		public bool TextSignature
		{
			get {
				try
				{
					return obj.GetIsTextSignature();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   Amount of trust for the key being certified.
		/// </summary>
		[DefaultValue(0)]
		public int TrustAmount
		{
			get {
				try
				{
					return obj.GetTrustAmount();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   Level of trust for the key being certified.
		/// </summary>
		[DefaultValue(0)]
		public int TrustLevel
		{
			get {
				try
				{
					return obj.GetTrustLevel();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   If <b>True</b>, signature has been validated.
		/// </summary>
		[DefaultValue(false)]
		public bool Validated
		{
			get {
				try
				{
					return obj.GetValidated();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   Validity of the PGP signature.
		/// </summary>
		[DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities Validity
		{
			get {
				try
				{
					// Cast without a range check, so a value outside SignatureValidities comes
					// through unnamed.
					return (SignatureValidities)obj.GetValidity();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The version of the signature.
		/// </summary>
		[DefaultValue(0)]
		public int Version
		{
			get {
				try
				{
					return obj.GetVersion();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		


		/// <summary>
		/// After Dispose obj is null, so any getter or Clone then throws NullReferenceException,
		/// which the catch blocks do not convert.
		/// </summary>
		public void Dispose()
		{
			if(this.obj != null && this.obj is IDisposable)
				((IDisposable)this.obj).Dispose();
			this.obj = null;
		}

		public Object Clone()
		{
			// Clone relies on CloneObject returning a PgpSignatureCore; any other type throws
			// InvalidCastException.
			return new PGPSignature((PgpSignatureCore)obj.CloneObject());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Falls back to an empty array rather than null when the inner object has no designer
			// properties.
			if(obj is IDesignerProperties)
				return ((IDesignerProperties)obj).GetDescriptiveProps();
			return new string[] {};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			// Returns false when the inner object has no designer properties, so nothing is
			// serialized for it.
			return obj is IDesignerProperties && ((IDesignerProperties)obj).GetShouldSerialize();
		}

	}
}
