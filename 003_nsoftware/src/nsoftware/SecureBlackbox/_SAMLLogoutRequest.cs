/*
 * Represents a SAML LogoutRequest as a public wrapper around a LogoutRequestCore, which keeps the
 * name identifier, session indexes, reason and expiry time. Each wrapper property forwards to a
 * Get or Set method on the core and turns a Core.SecureBlackboxErrorBase into a
 * SecureBlackboxException. The core moves data to and from the native TElSAMLLogoutRequestElement:
 * AssignNative fills its fields from that element and ExportNative writes them back. Between the
 * two, the session indexes live as one line-separated string. The core creates its NameId element
 * in the constructor before resetting fields, and releases it in DisposeManaged.
 */
using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// An abstract representation of a SAML LogoutRequest message.
	/// </summary>
	///
	public class SAMLLogoutRequest : ICloneable, IDisposable, Core.IDesignerProperties
	{
		/// <summary>
		/// Core object that holds all state; every property reads and writes it, and Dispose sets
		/// it to null, so the wrapper must not be used after that.
		/// </summary>
		private Core.LogoutRequestCore obj;
		
		/// <summary>
		/// Creates a new object.
		/// </summary>
		///
		public SAMLLogoutRequest() {
			obj = new Core.LogoutRequestCore();
		}
		/// <summary>
		/// Wraps an existing core without copying it, so changes made through either reference are
		/// seen by both; Clone uses this to wrap the object CloneObject returns.
		/// </summary>
		internal SAMLLogoutRequest(Core.LogoutRequestCore obj) {
			this.obj = obj;
		}

		internal Core.LogoutRequestCore Unwrap() {
			return obj;
		}


		// Properties.
		
		/// <summary>
    /// This is the name identifier the logout request relates to.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string NameID {
			get
			{
				try
				{
					return obj.GetNameId();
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
					obj.SetNameId((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is a moment until the logout request is considered valid.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string NotOnOrAfter {
			get
			{
				try
				{
					return obj.GetNotOnOrAfter();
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
					obj.SetNotOnOrAfter((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is the reason the logout has been initiated.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string Reason {
			get
			{
				try
				{
					return obj.GetReason();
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
					obj.SetReason((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is a set of session indexes logout relates to.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string SessionIndexes {
			get
			{
				try
				{
					return obj.GetSessionIndexes();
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
					// The string is stored exactly as given; it is only split into separate
					// indexes when the core exports to a native element.
					obj.SetSessionIndexes((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This method cleans up internal data structures when the SAMLLogoutRequest is used.
    /// </summary>
		/// <remarks>
		/// Dispose should always be called after <b>SAMLLogoutRequest</b> usage.
		/// It is the correct way to get rid of the data the component holds.
		/// </remarks>
		
		public void Dispose() {
			// The core is disposed only when it implements IDisposable, but obj is cleared in
			// either case.
			if (obj != null && (obj is IDisposable)) 
				((IDisposable)obj).Dispose();
			obj = null;
		}
		
		/// <summary>
		/// This method creates a copy of the SAMLLogoutRequest. Use it to make copies
		/// of SAMLLogoutRequest objects.
		/// </summary>
		
		public object Clone() {
			// Wraps whatever CloneObject returns in a new wrapper through the internal
			// constructor.
			return new SAMLLogoutRequest((Core.LogoutRequestCore)obj.CloneObject());
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Returns an empty array rather than null when the core does not implement
			// IDesignerProperties.
			if (obj is Core.IDesignerProperties) {
				return ((Core.IDesignerProperties)obj).GetDescriptiveProps();
			}
			return new string[0];
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return (obj is Core.IDesignerProperties) && ((Core.IDesignerProperties)obj).GetShouldSerialize();
		}
	}
}
namespace Core
{
	using System;
	using nsoftware.SecureBlackbox;

	/// <summary>
	/// Keeps the LogoutRequest values and converts them to and from the native protocol element;
	/// the NameId element is owned by this object.
	/// </summary>
	public class LogoutRequestCore : CloneableItem
	{
		protected internal IdentifierElement NameId;
		protected internal string SessionIndexText;
		protected internal string Reason;
		protected internal string NotOnOrAfter;
		
		public override CloneableItem NewInstance()
		{
			CloneableItem retval0_ = new Core.LogoutRequestCore();
			return ((Core.LogoutRequestCore)retval0_);
		}
		
		/// <summary>
		/// Empties the strings and resets NameId in place, so NameId must already exist when this
		/// runs.
		/// </summary>
		public void ResetFields()
		{
			this.NameId.ResetFields();
			this.SessionIndexText = "";
			this.Reason = "";
			this.NotOnOrAfter = "";
		}
		
		public override void CopyFrom(CloneableItem Source)
		{
			// A source of another type goes to ThrowInvalidObjectType before the casts below.
			if (!(Source is Core.LogoutRequestCore))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			// The source's NameId is copied into this object's own element, not shared by
			// reference.
			this.NameId.CopyFrom((Core.CloneableItem)(((Core.LogoutRequestCore)Source).NameId));
			this.SessionIndexText = ((Core.LogoutRequestCore)Source).SessionIndexesValue;
			this.Reason = ((Core.LogoutRequestCore)Source).ReasonValue;
			this.NotOnOrAfter = ((Core.LogoutRequestCore)Source).NotOnOrAfterValue;
		}
		
		public void AssignNative(SBXMLSAMLProtocol.TElSAMLLogoutRequestElement Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
		{
			if (!(Source is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			this.NameId.AssignNative(Source.NameID, Handler);
			// Starts empty because the loop below appends to it.
			this.SessionIndexText = "";
			this.Reason = Source.Reason;
			// The native date-time is kept as text from FormatDateTime; ExportNative turns it back
			// with ParseDateTime.
			this.NotOnOrAfter = ValueUtilities.FormatDateTime(Source.NotOnOrAfter);
			
			int i = 0;
			// Joins the indexes with CRLF between them and none after the last, so indexes a, b
			// and c become a CRLF b CRLF c. With an empty list upperBound is -1, the check fails
			// and the text stays empty.
			int upperBound = Source.SessionIndexes.Count - 1;
			i = 0;
			if (i <= upperBound)
			{
				// Raising the bound to Count lets the do-while stop right after the last index.
				upperBound += 1;
				do
				{
					this.SessionIndexText += Source.SessionIndexes[i];
					if (i != Source.SessionIndexes.Count - 1)
					{
						this.SessionIndexText += "\r\n";
					}
					i++;
				}
				while (i != upperBound);
			}
		}
		
		public void ExportNative(SBXMLSAMLProtocol.TElSAMLLogoutRequestElement Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
		{
			// An empty NameId leaves Dest.NameID as it was; otherwise a NameID element is created
			// only when Dest has none, and is then filled.
			if (!this.NameId.IsEmpty())
			{
				if (Dest.NameID == null)
				{
					Dest.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
				}
				this.NameId.ExportNative(Dest.NameID, Handler);
			}
			Dest.Reason = this.Reason;
			Dest.NotOnOrAfter = ValueUtilities.ParseDateTime(this.NotOnOrAfter);
			
			string[] sessionIndexes = Core.SamlBindingConverters.SplitLines(this.SessionIndexText);
			
			// Clearing first keeps indexes already on Dest from mixing with the exported ones; if
			// SplitLines returns null the list stays empty.
			Dest.SessionIndexes.Clear();
			if (sessionIndexes != null)
			{
				for (int idx = 0; idx < sessionIndexes.Length; idx++)
				{
					Dest.SessionIndexes.Add(sessionIndexes[idx]);
				}
			}
		}
		
		public string GetNameId()
		{
			string retval0_ = NameId.BuildString();
			return retval0_;
		}
		
		public void SetNameId(string AValue)
		{
			// Parses the text into the existing NameId element through NameIdDescriptor.Instance8;
			// GetNameId rebuilds a string from that element with BuildString.
			SamlNameId.NameIdDescriptor.Instance8.ParseInto(AValue, this.NameId);
		}
		
		public string GetSessionIndexes()
		{
			string retval0_ = SessionIndexText;
			return retval0_;
		}
		
		public void SetSessionIndexes(string AValue)
		{
			SessionIndexText = AValue;
		}
		
		public string GetReason()
		{
			string retval0_ = Reason;
			return retval0_;
		}
		
		public void SetReason(string AValue)
		{
			Reason = AValue;
		}
		
		public string GetNotOnOrAfter()
		{
			string retval0_ = NotOnOrAfter;
			return retval0_;
		}
		
		public void SetNotOnOrAfter(string AValue)
		{
			NotOnOrAfter = AValue;
		}
		
		public LogoutRequestCore() : base()
		{
			Core.LogoutRequestCore self = this;
			// NameId is created before ResetFields because ResetFields calls NameId.ResetFields.
			this.NameId = new Core.IdentifierElement();
			self.ResetFields();
		}
		
		public override void DisposeManaged()
		{
			// The field goes through an object local because DisposeAndNull takes a ref object;
			// whatever the helper leaves in temp is written back to NameId before the base
			// cleanup.
			object temp = this.NameId;
			ValueUtilities.DisposeAndNull(ref temp);
			this.NameId = ((Core.IdentifierElement)(temp));
			base.DisposeManaged();
		}
		
		/// <summary>
		/// The Value properties forward to the Get and Set methods; CopyFrom reads a source through
		/// them.
		/// </summary>
		public string NameIdValue
		{
			get
			{
				Core.LogoutRequestCore self = this;
				return self.GetNameId();
			}
			set
			{
				Core.LogoutRequestCore self = this;
				self.SetNameId(value);
			}
		}
		public string SessionIndexesValue
		{
			get
			{
				Core.LogoutRequestCore self = this;
				return self.GetSessionIndexes();
			}
			set
			{
				Core.LogoutRequestCore self = this;
				self.SetSessionIndexes(value);
			}
		}
		public string ReasonValue
		{
			get
			{
				Core.LogoutRequestCore self = this;
				return self.GetReason();
			}
			set
			{
				Core.LogoutRequestCore self = this;
				self.SetReason(value);
			}
		}
		public string NotOnOrAfterValue
		{
			get
			{
				Core.LogoutRequestCore self = this;
				return self.GetNotOnOrAfter();
			}
			set
			{
				Core.LogoutRequestCore self = this;
				self.SetNotOnOrAfter(value);
			}
		}
	}
}
