using System;
using System.ComponentModel;
using Core;


namespace nsoftware.SecureBlackbox
{
	/// <summary>
	///   Implements an XAdES signature as defined in technical report ETSI TS 101 903.
	/// </summary>
	public class XAdESSignature : System.ICloneable, System.IDisposable, IDesignerProperties
	{
		/// <summary>
		/// Every public member forwards to this native object; after Dispose it is null, so any
		/// later property access or Clone throws a NullReferenceException rather than a
		/// SecureBlackboxException.
		/// </summary>
		private NativeXAdESSignature obj;
		public XAdESSignature() : base()
		{
			obj = new NativeXAdESSignature();
		}

		/// <summary>
		/// Wraps an existing native object without copying it, so changes made through this wrapper
		/// are visible to every other holder of the same native instance, such as the native list
		/// it came from.
		/// </summary>
		internal XAdESSignature(NativeXAdESSignature obj)
		{
			this.obj = obj;
		}

		/// <summary>
		/// Hands out the live native object, not a copy; the list wrapper stores this reference, so
		/// the list and this wrapper share one state.
		/// </summary>
		internal NativeXAdESSignature Unwrap()
		{
			return obj;
		}
		/// <summary>
		///
		///  Specifies the canonicalization algorithm that was used to generate the signature.
		/// </summary>
		[DefaultValue(XMLCanonicalizationMethods.cxcmNone)]
		public XMLCanonicalizationMethods CanonicalizationMethod
		{
			get
			{
				// Each accessor follows the same pattern: only SecureBlackboxErrorBase raised by
				// the native layer is rewrapped as SecureBlackboxException, and any other
				// exception type passes through unchanged.
				try
				{
					// The enum cast does not check its range, so an integer the native side
					// returns outside XMLCanonicalizationMethods still becomes an enum value
					// without error.
					return (XMLCanonicalizationMethods)obj.GetCanonicalizationMethod();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					// The enum travels as its integer value, so the numeric values of
					// XMLCanonicalizationMethods must stay in step with what the native setter
					// accepts.
					obj.SetCanonicalizationMethod((int)value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Specifies additional details of the chain validation result.
		/// </summary>
		[DefaultValue(0)]
		public int ChainValidationDetails
		{
			get
			{
				try
				{
					return obj.GetReasonCode();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Specifies the certificate chain validation result.
		/// </summary>
		[DefaultValue(ChainValidities.cvtValid)]
		public ChainValidities ChainValidationResult
		{
			get
			{
				try
				{
					return (ChainValidities)obj.GetChainValidityResult();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  This property stores the value of the ClaimedSigningTime signed property.
		/// </summary>
		[DefaultValue("")]
		public string ClaimedSigningTime
		{
			get
			{
				try
				{
					return obj.GetCreationDateText();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					// The getter reads the text form and the setter passes the string straight to
					// SetCreationDate, so any format check happens on the native side.
					obj.SetCreationDate(value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Specifies the compatibility errors (if any) that were found in the signature.
		/// </summary>
		[DefaultValue(0)]
		public int CompatibilityErrors
		{
			get
			{
				try
				{
					return obj.GetStatusCode();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Indicates whether the signature contains additional long-term information that could be used to validate the signature at any future time.
		/// </summary>
		[DefaultValue(false)]
		public bool ContainsLongTermInfo
		{
			get
			{
				try
				{
					return obj.ReadOverallValid();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  This property stores the value of the SignerRole/EntityLabel signed property. For compatibility with the XAdES 1.3.2, the property contains a single Assertion claim.
		/// </summary>
		[DefaultValue("")]
		public string EntityLabel
		{
			get
			{
				try
				{
					return obj.GetFullUri();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Specifies the digest algorithm that was used to generate the signature.
		/// </summary>
		[DefaultValue("Unknown")]
		public string HashAlgorithm
		{
			get
			{
				try
				{
					return obj.GetDigestAlgorithm();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					obj.SetDigestAlgorithm(value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  The RDN of the issuer of the signing certificate.
		/// </summary>
		/// <remarks>
		/// 	<para>This property returns the issuer of the signing certificate. The issuer is returned as a distinguished name with RDNs separated by forward slash symbols, e.g.:<br /><i>C=US/O=Custom CA/CN=Custom CA</i></para>
		/// </remarks>
		[DefaultValue("")]
		public string IssuerRDN
		{
			get
			{
				try
				{
					return obj.GetReference();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  This property stores the archival time that has been specified by the user when signing the document.
		/// </summary>
		[DefaultValue("")]
		public string LastArchivalTime
		{
			get
			{
				try
				{
					return obj.GetValidToText();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Specifies the XAdES signature level.
		/// </summary>
		[DefaultValue(AdESSignatureLevels.aslBaselineB)]
		public AdESSignatureLevels Level
		{
			get
			{
				try
				{
					// Same unchecked cast as the other enum properties: AdESSignatureLevels values
					// must match the integers the native layer uses.
					return (AdESSignatureLevels)obj.GetSignatureLevel();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					obj.SetSignatureLevel((int)value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  This property stores the value of the SignerRole/ParentEntity signed property. For compatibility with the XAdES 1.3.2, the property contains a single Assertion claim.
		/// </summary>
		[DefaultValue("")]
		public string ParentEntity
		{
			get
			{
				try
				{
					return obj.GetUri();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					obj.SetUri(value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  This property stores the hash of the policy document.
		/// </summary>
		[DefaultValue("")]
		public string PolicyHash
		{
			get
			{
				try
				{
					return obj.GetSigPolicyHashText();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyHash(value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  This property stores the signature policy hash algorithm.
		/// </summary>
		[DefaultValue("")]
		public string PolicyHashAlgorithm
		{
			get
			{
				try
				{
					return obj.GetSigPolicyHashAlgorithm();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyHashAlgorithm(value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  This property stores the identifier of the policy that governs the signature validation and creation process.
		/// </summary>
		[DefaultValue("")]
		public string PolicyID
		{
			get
			{
				try
				{
					return obj.GetSigPolicyId();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyId(value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  This property stores the URI of the policy that governs the signature validation and creation process.
		/// </summary>
		[DefaultValue("")]
		public string PolicyURI
		{
			get
			{
				try
				{
					return obj.GetSigPolicyUri();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					obj.SetSigPolicyUri(value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  The serial number of the signing certificate.
		/// </summary>
		public byte[] SerialNumber
		{
			get
			{
				try
				{
					// Returns whatever array the native getter returns; whether callers get a copy
					// or shared storage depends on GetData.
					return obj.GetData();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  The signature value.
		/// </summary>
		public byte[] SignatureBytes
		{
			get
			{
				try
				{
					return obj.GetSignedDataBytes();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Specifies the type of XML signature that was used in XAdES signature.
		/// </summary>
		[DefaultValue(XMLSignatureTypes.cxstEnveloped)]
		public XMLSignatureTypes SignatureType
		{
			get
			{
				try
				{
					return (XMLSignatureTypes)obj.GetSignatureType();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					obj.SetSignatureType((int)value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Specifies the signature validation result.
		/// </summary>
		[DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities SignatureValidationResult
		{
			get
			{
				try
				{
					return (SignatureValidities)obj.GetSignatureValidityState();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  The signing certificate key identifier (subject key ID).  This ID could be used to match the correct certificate when performing private key operations.
		/// </summary>
		public byte[] SubjectKeyID
		{
			get
			{
				try
				{
					return obj.GetPayload();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  This property stores a distinguished name that identifies the signing certificate's subject.
		/// </summary>
		/// <remarks>
		/// 	<para>This property returns the subject of the signing certificate. The subject is returned as a distinguished name with RDNs separated by forward slash symbols. e.g.:</para>
		/// 	<para><i>C=US/O=Custom CA/CN=Cert1</i></para>
		/// </remarks>
		[DefaultValue("")]
		public string SubjectRDN
		{
			get
			{
				try
				{
					return obj.GetLabel();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Indicates whether the signature has document timestamps that confirm its legitimacy at a certain point in time.
		/// </summary>
		[DefaultValue(false)]
		public bool Timestamped
		{
			get
			{
				try
				{
					return obj.ReadChainValidFlag();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  This property stores the value of the ValidatedSigningTime signed property.
		/// </summary>
		[DefaultValue("")]
		public string ValidatedSigningTime
		{
			get
			{
				try
				{
					return obj.GetValidFromText();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Returns the validation log for the current signature, if the signature validation routine has been called.
		/// </summary>
		/// <remarks>
		/// 	<para>This property contains the full description of the validation process. It is intended for debugging purposes, but can also be used to get a clear idea of why a particular certificate or signature is marked as invalid.</para>
		/// </remarks>
		[DefaultValue("")]
		public string ValidationLog
		{
			get
			{
				try
				{
					return obj.GetLog();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Specifies which version of the XAdES format is used for signing and verification.
		/// </summary>
		[DefaultValue(XAdESVersions.xav132)]
		public XAdESVersions XAdESVersion
		{
			get
			{
				try
				{
					return (XAdESVersions)obj.GetXadesVersion();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					obj.SetXadesVersion((int)value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		/// <summary>
		///
		///  Specifies an XML element that is used to generate a signature for detached XML signature type. Also, this XML element is used as a container for enveloped signature.
		/// </summary>
		[DefaultValue("")]
		public string XMLElement
		{
			get
			{
				try
				{
					return obj.GetIdentifier();
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
			set
			{
				try
				{
					obj.SetIdentifier(value);
				}
				catch (SecureBlackboxErrorBase _)
				{
					throw new SecureBlackboxException(_);
				}
			}
		}
		public void Dispose()
		{
			// Both operands test the same condition, so this behaves as a single null check; it
			// keeps a repeated Dispose from calling into a null object.
			if ((obj != null) && (obj != null))
			{
				((System.IDisposable)obj).Dispose();
			}
			// Clearing the reference makes a second Dispose a no-op, but leaves the wrapper
			// unusable for everything else.
			obj = null;
		}
		/// <summary>
		///
		/// Copy this object (all its properties) to a new instance and returns it.
		/// </summary>
		public object Clone()
		{
			// Unlike the internal constructor, this builds a new native object through
			// CloneObject, so the copy does not share state with the original.
			return new XAdESSignature((NativeXAdESSignature)obj.CloneObject());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// The designer members return neutral results, an empty array or false, when the
			// native object does not implement IDesignerProperties.
			if ((object)obj is IDesignerProperties)
			{
				return ((IDesignerProperties)(object)obj).GetDescriptiveProps();
			}
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			// Short-circuit evaluation means the interface cast only happens after the type test
			// has passed.
			return ((object)obj is IDesignerProperties) && (((IDesignerProperties)(object)obj).GetShouldSerialize());
		}
	}
}
namespace Core
{
	[ParamInfoAttribute("XAdESSignature", 1804, "")]
	public class NativeXAdESSignature : XmlSignatureItem
	{

		public override CloneableItem NewInstance()
		{
			CloneableItem a = new NativeXAdESSignature();
			return a;
		}

		public override void CopyFrom(CloneableItem a)
		{

			// Accepts only another NativeXAdESSignature; any other CloneableItem is rejected
			// before the base copy runs.
			if (!((object)a is NativeXAdESSignature)) ValueUtilities.ThrowInvalidObjectType();
			base.CopyFrom(a);
		}

		public NativeXAdESSignature() : base()
		{

		}
	}
}
