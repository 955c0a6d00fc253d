/*
 * Represents the common envelope of a SAML message: version, ID, issue time, issuer, subject,
 * destination, consent, reply reference, signing and XML header flags, content type and signature
 * check result. A public SAMLMessage wraps a MessageCore; each property forwards to a Get or Set
 * on the core and converts Core.SecureBlackboxErrorBase into SecureBlackboxException. The content
 * type, its string form and the validation result are read-only on the wrapper and can be changed
 * only on the core. Issuer and subject are kept as IdentifierElement objects and exposed as
 * strings: they are parsed on set and rebuilt on get.
 */
using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// An abstract representation of a SAML message envelope.
	/// </summary>
	///
	public class SAMLMessage : ICloneable, IDisposable, Core.IDesignerProperties
	{
		/// <summary>
		/// Holds every value the properties expose; Dispose sets it to null, after which no
		/// property may be used.
		/// </summary>
		private Core.MessageCore obj;
		
		/// <summary>
		/// Creates a new object.
		/// </summary>
		///
		public SAMLMessage() {
			obj = new Core.MessageCore();
		}
		/// <summary>
		/// Wraps an existing core without copying, so its state is shared with whoever holds it;
		/// Clone uses this for the CloneObject result.
		/// </summary>
		internal SAMLMessage(Core.MessageCore obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Hands internal code the same core instance, so changes made through it show up in this
		/// wrapper.
		/// </summary>
		internal Core.MessageCore Unwrap() {
			return obj;
		}


		// Properties.
		
		/// <summary>
    /// This is a URI reference representing the subject's consent to the message.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string Consent {
			get
			{
				try
				{
					return obj.GetConsent();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					obj.SetConsent((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is the type of the encapsulated message.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue(SAMLContentTypes.cstyNone)]
		public SAMLContentTypes ContentType {
			get
			{
				try
				{
					// The stored int code is cast straight to SAMLContentTypes with no range
					// check, so a code outside the enum comes back as that bare number.
					return (SAMLContentTypes)obj.GetContentType();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is the type of the encapsulated message as a string.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string ContentTypeString {
			get
			{
				try
				{
					// The core stores this text apart from the numeric code; neither is derived
					// from the other here.
					return obj.GetContentTypeString();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is the intended final destination of the message.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string Destination {
			get
			{
				try
				{
					return obj.GetDestination();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					obj.SetDestination((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is a unique identifier assigned to the message.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string ID {
			get
			{
				try
				{
					return obj.GetId();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					obj.SetId((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is the ID of the message which triggered the current encapsulated one.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string InResponseTo {
			get
			{
				try
				{
					return obj.GetInResponseTo();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					obj.SetInResponseTo((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is the timestamp of the issue instant.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string IssueInstant {
			get
			{
				try
				{
					// Kept and returned as text; the core does no date parsing for this value.
					return obj.GetIssueInstant();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					obj.SetIssueInstant((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is the issuer of the message.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string Issuer {
			get
			{
				try
				{
					return obj.GetIssuer();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					obj.SetIssuer((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is the signature validation result.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities SignatureValidationResult {
			get
			{
				try
				{
					// The stored int is cast to SignatureValidities; a freshly reset core holds 0.
					return (SignatureValidities)obj.GetValidationResult();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// Whether to sign the message.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue(false)]
		public bool Signed {
			get
			{
				try
				{
					return obj.GetSigned();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					obj.SetSigned((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is the person identified by this message.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string Subject {
			get
			{
				try
				{
					return obj.GetSubject();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					obj.SetSubject((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// The version of the SAML protocol conformed to by the message.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("2.0")]
		public string Version {
			get
			{
				try
				{
					// Reads "2.0" after ResetFields; any string is accepted on set without
					// checking.
					return obj.GetVersion();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					obj.SetVersion((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This property defines whether the XML header is written for this XML element.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue(false)]
		public bool XMLHeader {
			get
			{
				try
				{
					return obj.GetXmlHeader();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					obj.SetXmlHeader((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This method cleans up internal data structures when the SAMLMessage is used.
    /// </summary>
		/// <remarks>
		/// Dispose should always be called after <b>SAMLMessage</b> usage.
		/// It is the correct way to get rid of the data the component holds.
		/// </remarks>
		
		public void Dispose() {
			// The core is disposed only when it implements IDisposable, and obj is always cleared.
			if (obj != null && (obj is IDisposable)) 
				((IDisposable)obj).Dispose();
			obj = null;
		}
		
		/// <summary>
		/// This method creates a copy of the SAMLMessage. Use it to make copies
		/// of SAMLMessage objects.
		/// </summary>
		
		public object Clone() {
			// Wraps whatever CloneObject returns in a new SAMLMessage through the internal
			// constructor.
			return new SAMLMessage((Core.MessageCore)obj.CloneObject());
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is Core.IDesignerProperties) {
				return ((Core.IDesignerProperties)obj).GetDescriptiveProps();
			}
			// An empty array instead of null when the core does not implement IDesignerProperties.
			return new string[0];
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// False when the core lacks IDesignerProperties.
			return (obj is Core.IDesignerProperties) && ((Core.IDesignerProperties)obj).GetShouldSerialize();
		}
	}
}
namespace Core
{
	using System;
	using nsoftware.SecureBlackbox;

	/// <summary>
	/// Holds the envelope values; the two IdentifierElement fields are owned by this object,
	/// created in the constructor and disposed in DisposeManaged.
	/// </summary>
	public class MessageCore : CloneableItem
	{
		protected internal string Version;
		protected internal string Consent;
		protected internal bool Signed;
		protected internal string Destination;
		/// <summary>
		/// Numeric content type, read on the wrapper as SAMLContentTypes; 0 after reset.
		/// </summary>
		protected internal int ContentTypeCode;
		protected internal string Id;
		protected internal IdentifierElement IssuerNameId;
		protected internal IdentifierElement SubjectNameId;
		protected internal string ContentTypeString;
		protected internal string InResponseTo;
		protected internal string IssueInstant;
		/// <summary>
		/// Numeric signature check result, read on the wrapper as SignatureValidities; 0 after
		/// reset.
		/// </summary>
		protected internal int ValidationResult;
		protected internal bool XmlHeader;
		
		public override CloneableItem NewInstance()
		{
			CloneableItem retval0_ = new Core.MessageCore();
			return ((Core.MessageCore)retval0_);
		}
		
		public void ResetFields()
		{
			// Version is the only field reset to a non-empty value. The identifier elements are
			// reset in place, so they must already exist.
			this.Version = "2.0";
			this.Consent = "";
			this.Signed = false;
			this.Destination = "";
			this.ContentTypeCode = 0;
			this.Id = "";
			this.IssuerNameId.ResetFields();
			this.SubjectNameId.ResetFields();
			this.ContentTypeString = "";
			this.InResponseTo = "";
			this.IssueInstant = "";
			this.ValidationResult = 0;
			this.XmlHeader = false;
		}
		
		public override void CopyFrom(CloneableItem Source)
		{
			if (!(Source is Core.MessageCore))
			{
				// A source of another type goes to ThrowInvalidObjectType before any cast.
				ValueUtilities.ThrowInvalidObjectType();
			}
			this.Version = ((Core.MessageCore)Source).VersionValue;
			this.Consent = ((Core.MessageCore)Source).ConsentValue;
			this.Signed = ((Core.MessageCore)Source).SignedValue;
			this.Destination = ((Core.MessageCore)Source).DestinationValue;
			// Both the content type text and the code are copied, since the core keeps them
			// independently.
			this.ContentTypeString = ((Core.MessageCore)Source).ContentTypeStringValue;
			this.ContentTypeCode = ((Core.MessageCore)Source).ContentTypeCodeValue;
			this.Id = ((Core.MessageCore)Source).IdValue;
			// Issuer and subject are copied element to element through the Core accessors, so this
			// object keeps its own element instances rather than the source's.
			this.IssuerNameId.CopyFrom((Core.CloneableItem)(((Core.MessageCore)Source).IssuerNameIdCore));
			this.SubjectNameId.CopyFrom((Core.CloneableItem)(((Core.MessageCore)Source).SubjectNameIdCore));
			this.InResponseTo = ((Core.MessageCore)Source).InResponseToValue;
			this.IssueInstant = ((Core.MessageCore)Source).IssueInstantValue;
			// The validation result is copied too, so a clone reports the same check outcome as
			// its source.
			this.ValidationResult = ((Core.MessageCore)Source).ValidationResultValue;
			this.XmlHeader = ((Core.MessageCore)Source).XmlHeaderValue;
		}

		public string GetVersion()
		{
			string retval0_ = this.Version;
			return retval0_;
		}
		
		public void SetVersion(string AValue)
		{
			this.Version = AValue;
		}
		
		public string GetConsent()
		{
			string retval0_ = this.Consent;
			return retval0_;
		}
		
		public void SetConsent(string AValue)
		{
			this.Consent = AValue;
		}
		
		public bool GetSigned()
		{
			bool retval0_ = this.Signed;
			return retval0_;
		}
		
		public void SetSigned(bool AValue)
		{
			this.Signed = AValue;
		}
		
		public string GetDestination()
		{
			string retval0_ = this.Destination;
			return retval0_;
		}
		
		public void SetDestination(string AValue)
		{
			this.Destination = AValue;
		}
		
		public int GetContentType()
		{
			int retval0_ = this.ContentTypeCode;
			return ((int)(retval0_));
		}
		
		/// <summary>
		/// Sets the code the wrapper exposes read-only as ContentType; ContentTypeString is left
		/// unchanged.
		/// </summary>
		public void SetContentType(int AValue)
		{
			this.ContentTypeCode = AValue;
		}
		
		public string GetId()
		{
			string retval0_ = this.Id;
			return retval0_;
		}
		
		public void SetId(string AValue)
		{
			this.Id = AValue;
		}
		
		public string GetIssuer()
		{
			// Builds the issuer string from IssuerNameId on each call; no string form is stored.
			string retval0_ = this.IssuerNameId.BuildString();
			return retval0_;
		}
		
		public void SetIssuer(string AValue)
		{
			// Parses the text into the existing IssuerNameId element via
			// NameIdDescriptor.Instance8; the element object itself is kept.
			SamlNameId.NameIdDescriptor.Instance8.ParseInto(AValue, this.IssuerNameId);
		}
		
		public string GetSubject()
		{
			string retval0_ = this.SubjectNameId.BuildString();
			return retval0_;
		}
		
		public void SetSubject(string AValue)
		{
			// The same parse as SetIssuer, but into SubjectNameId.
			SamlNameId.NameIdDescriptor.Instance8.ParseInto(AValue, this.SubjectNameId);
		}
		
		public string GetContentTypeString()
		{
			string retval0_ = this.ContentTypeString;
			return retval0_;
		}
		
		/// <summary>
		/// Sets the text the wrapper exposes read-only as ContentTypeString; ContentTypeCode is
		/// left unchanged.
		/// </summary>
		public void SetContentTypeString(string AValue)
		{
			this.ContentTypeString = AValue;
		}
		
		public string GetInResponseTo()
		{
			string retval0_ = this.InResponseTo;
			return retval0_;
		}
		
		public void SetInResponseTo(string AValue)
		{
			this.InResponseTo = AValue;
		}
		
		public string GetIssueInstant()
		{
			string retval0_ = this.IssueInstant;
			return retval0_;
		}
		
		public void SetIssueInstant(string AValue)
		{
			this.IssueInstant = AValue;
		}
		
		public int GetValidationResult()
		{
			int retval0_ = this.ValidationResult;
			return ((int)(retval0_));
		}
		
		/// <summary>
		/// Sets the value the wrapper exposes read-only as SignatureValidationResult.
		/// </summary>
		public void SetValidationResult(int AValue)
		{
			this.ValidationResult = AValue;
		}
		
		public bool GetXmlHeader()
		{
			bool retval0_ = this.XmlHeader;
			return retval0_;
		}
		
		public void SetXmlHeader(bool AValue)
		{
			this.XmlHeader = AValue;
		}
		
		public MessageCore() : base()
		{
			Core.MessageCore self = this;
			// Both identifier elements are created before ResetFields, which calls ResetFields on
			// each of them.
			this.IssuerNameId = new Core.IdentifierElement();
			this.SubjectNameId = new Core.IdentifierElement();
			self.ResetFields();
		}
		
		public override void DisposeManaged()
		{
			// Each element passes through an object local because DisposeAndNull takes a ref
			// object. The helper's result is written back to the field before the base class runs
			// its own cleanup.
			object temp = this.IssuerNameId;
			ValueUtilities.DisposeAndNull(ref temp);
			this.IssuerNameId = ((Core.IdentifierElement)(temp));
			temp = this.SubjectNameId;
			ValueUtilities.DisposeAndNull(ref temp);
			this.SubjectNameId = ((Core.IdentifierElement)(temp));
			base.DisposeManaged();
		}
		
		/// <summary>
		/// The Value properties forward to the Get and Set methods, and CopyFrom reads another core
		/// through them.
		/// </summary>
		public bool SignedValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetSigned();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetSigned(value);
			}
		}
		
		public string IssueInstantValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetIssueInstant();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetIssueInstant(value);
			}
		}
		
		public string VersionValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetVersion();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetVersion(value);
			}
		}
		public string ConsentValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetConsent();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetConsent(value);
			}
		}
		public string DestinationValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetDestination();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetDestination(value);
			}
		}
		public int ContentTypeCodeValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetContentType();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetContentType(value);
			}
		}
		public string IdValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetId();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetId(value);
			}
		}
		public int ValidationResultValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetValidationResult();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetValidationResult(value);
			}
		}
		public string SubjectValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetSubject();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetSubject(value);
			}
		}
		/// <summary>
		/// Returns the element itself rather than a string, so CopyFrom can copy issuer data
		/// element to element; callers get the live instance.
		/// </summary>
		public Core.IdentifierElement IssuerNameIdCore
		{
			get
			{
				return this.IssuerNameId;
			}
		}
		/// <summary>
		/// The live SubjectNameId element, used by CopyFrom in the same way as IssuerNameIdCore.
		/// </summary>
		public Core.IdentifierElement SubjectNameIdCore
		{
			get
			{
				return this.SubjectNameId;
			}
		}
		public string ContentTypeStringValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetContentTypeString();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetContentTypeString(value);
			}
		}
		public string InResponseToValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetInResponseTo();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetInResponseTo(value);
			}
		}
		public bool XmlHeaderValue
		{
			get
			{
				Core.MessageCore self = this;
				return self.GetXmlHeader();
			}
			set
			{
				Core.MessageCore self = this;
				self.SetXmlHeader(value);
			}
		}
	}
}
