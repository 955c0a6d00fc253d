using Core;
using System;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Public wrapper around OfficeSignatureCore. Every member forwards to the core object and
	/// rethrows library errors as SecureBlackboxException.
	/// </summary>
	public class OfficeSignature : ICloneable, IDisposable, IDesignerProperties
	{
		private Core.OfficeSignatureCore obj;
		
		/// <summary>Returns the details about the chain validation result.</summary>
		[DefaultValue((int)0)]
		public int ChainValidationDetails
		{
			get
			{
				try
				{
					return obj.GetReasonCode();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the signing certificate validation result.</summary>
		[DefaultValue(ChainValidities.cvtValid)]
		public ChainValidities ChainValidationResult
		{
			get
			{
				try
				{
					return (ChainValidities)obj.GetChainValidityResult();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Allows to get and set the claimed signing time.</summary>
		[DefaultValue("")]
		public string ClaimedSigningTime
		{
			get
			{
				try
				{
					return obj.GetCreationDateText();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetCreationDate(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the set of compatibility problems seen during the signature parsing.</summary>
		[DefaultValue((int)0)]
		public int CompatibilityErrors
		{
			get
			{
				try
				{
					return obj.GetStatusCode();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Indicates whether the signature contains information that can be used for long-term validation.</summary>
		[DefaultValue(false)]
		public bool ContainsLongTermInfo
		{
			get
			{
				try
				{
					return obj.ReadOverallValid();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Use this property to enable/disable the signing of core document properties.</summary>
		[DefaultValue(false)]
		public bool CorePropertiesSigned
		{
			get
			{
				try
				{
					return obj.GetCorePropertiesSigned();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetCorePropertiesSigned(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Use this property to enable/disable the signing of document data.</summary>
		[DefaultValue(false)]
		public bool DocumentSigned
		{
			get
			{
				try
				{
					return obj.GetDocumentSigned();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetDocumentSigned(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the entity label element content.</summary>
		[DefaultValue("")]
		public string EntityLabel
		{
			get
			{
				try
				{
					return obj.GetFullUri();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the validity interval end for a long-term signature.</summary>
		[DefaultValue("")]
		public string ExpireTime
		{
			get
			{
				try
				{
					return obj.GetExpireTime();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the signature digest algorithm.</summary>
		[DefaultValue("Unknown")]
		public string HashAlgorithm
		{
			get
			{
				try
				{
					return obj.GetDigestAlgorithm();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetDigestAlgorithm(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the signing certificate's issuer name.</summary>
		[DefaultValue("")]
		public string IssuerRDN
		{
			get
			{
				try
				{
					return obj.GetReference();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the time of the last archival.</summary>
		[DefaultValue("")]
		public string LastArchivalTime
		{
			get
			{
				try
				{
					return obj.GetValidToText();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Specifies the associated signature's level in accordance to the standard.</summary>
		[DefaultValue(AdESSignatureLevels.aslBES)]
		public AdESSignatureLevels Level
		{
			get
			{
				try
				{
					return (AdESSignatureLevels)obj.GetSignatureLevel();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSignatureLevel((int)value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Signature policy hash to be included in the signature.</summary>
		[DefaultValue("")]
		public string PolicyHash
		{
			get
			{
				try
				{
					return obj.GetSigPolicyHashText();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyHash(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Sets the hash algorithm for the signature policy.</summary>
		[DefaultValue("")]
		public string PolicyHashAlgorithm
		{
			get
			{
				try
				{
					return obj.GetSigPolicyHashAlgorithm();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyHashAlgorithm(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Specifies the signature policy identifier to include in the signature.</summary>
		[DefaultValue("")]
		public string PolicyID
		{
			get
			{
				try
				{
					return obj.GetSigPolicyId();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyId(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Specifies the URI of the signature policy.</summary>
		[DefaultValue("")]
		public string PolicyURI
		{
			get
			{
				try
				{
					return obj.GetSigPolicyUri();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyUri(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the serial number of the signing certificate.</summary>
		public byte[] SerialNumber
		{
			get
			{
				try
				{
					return obj.GetData();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the contents of the signature.</summary>
		public byte[] SignatureBytes
		{
			get
			{
				try
				{
					return obj.GetSignedDataBytes();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Holds the comments to display in the signature visualization.</summary>
		[DefaultValue("")]
		public string SignatureInfoComments
		{
			get
			{
				try
				{
					return obj.GetSignatureComments();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSignatureComments(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Holds text to display in the signature visualization.</summary>
		[DefaultValue("")]
		public string SignatureInfoText
		{
			get
			{
				try
				{
					return obj.GetSignatureText();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSignatureText(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Use this property to enable/disable the signing of document origin.</summary>
		[DefaultValue(false)]
		public bool SignatureOriginSigned
		{
			get
			{
				try
				{
					return obj.GetSignatureOriginSigned();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSignatureOriginSigned(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the signature type.</summary>
		[DefaultValue(OfficeSignatureTypes.ostDefault)]
		public OfficeSignatureTypes SignatureType
		{
			get
			{
				try
				{
					return (OfficeSignatureTypes)obj.GetSignatureType();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSignatureType((int)value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the signature validation result.</summary>
		[DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities SignatureValidationResult
		{
			get
			{
				try
				{
					return (SignatureValidities)obj.GetSignatureValidityState();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the signing certificate's subject key identifier.</summary>
		public byte[] SubjectKeyID
		{
			get
			{
				try
				{
					return obj.GetPayload();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the signing certificate's subject name.</summary>
		[DefaultValue("")]
		public string SubjectRDN
		{
			get
			{
				try
				{
					return obj.GetLabel();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns whether the signature is timestamped or not.</summary>
		[DefaultValue(false)]
		public bool Timestamped
		{
			get
			{
				try
				{
					return obj.ReadChainValidFlag();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Returns the signing time value provided by the timestamp, when present, or the value of the claimed signing time otherwise.</summary>
		[DefaultValue("")]
		public string ValidatedSigningTime
		{
			get
			{
				try
				{
					return obj.GetValidFromText();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Holds signature verification log entries.</summary>
		[DefaultValue("")]
		public string ValidationLog
		{
			get
			{
				try
				{
					return obj.GetLog();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>Use this property to set the XAdES version.</summary>
		[DefaultValue(XAdESVersions.xav132)]
		public XAdESVersions XAdESVersion
		{
			get
			{
				try
				{
					return (XAdESVersions)obj.GetXadesVersion();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetXadesVersion((int)value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// Disposes the wrapped core and sets it to null. Any member used after this will fail on
		/// the null reference.
		/// </summary>
		public void Dispose()
		{
			if (obj != null && obj != null)
			{
				((IDisposable)obj).Dispose();
			}
			obj = null;
		}
		
		/// <summary>
		/// Wraps a clone of the core object, so the copy and the original do not share state.
		/// </summary>
		public object Clone()
		{
			return new OfficeSignature((Core.OfficeSignatureCore)obj.CloneObject());
		}
		
		/// <summary>
		/// Wraps an existing core without copying it, so changes made through either side are seen
		/// by both.
		/// </summary>
		internal OfficeSignature(Core.OfficeSignatureCore obj)
		{
			this.obj = obj;
		}
		
		internal Core.OfficeSignatureCore Unwrap()
		{
			return obj;
		}
		
		public OfficeSignature()
		{
			obj = new Core.OfficeSignatureCore();
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// A core that does not implement IDesignerProperties yields an empty list, and for
			// GetShouldSerialize below it yields false.
			if (obj is Core.IDesignerProperties)
			{
				return ((Core.IDesignerProperties)obj).GetDescriptiveProps();
			}
			return new string[0];
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			return obj is Core.IDesignerProperties && ((Core.IDesignerProperties)obj).GetShouldSerialize();
		}
	}
}
