/*
 * Represents a SAML ManageNameIDRequest as a public wrapper around a NameIdRequestCore. The core
 * keeps the current name identifier plus three alternative string values: a new ID, a new
 * encrypted ID and a terminate value. Wrapper properties forward to the core's Get and Set methods
 * and convert Core.SecureBlackboxErrorBase into SecureBlackboxException. AssignNative fills the
 * core from a native TElSAMLManageNameIDRequestElement. ExportNative writes the core back,
 * emitting only one of the three alternatives in a fixed order of precedence. The core builds its
 * NameId element in the constructor before resetting fields and disposes it in DisposeManaged.
 */
using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// An abstract representation of a SAML ManageNameIDRequest message.
	/// </summary>
	///
	public class SAMLManageNameIDRequest : ICloneable, IDisposable, Core.IDesignerProperties
	{
		/// <summary>
		/// Holds all state; Dispose sets it to null, after which the wrapper must not be used.
		/// </summary>
		private Core.NameIdRequestCore obj;
		
		/// <summary>
		/// Creates a new object.
		/// </summary>
		///
		public SAMLManageNameIDRequest() {
			obj = new Core.NameIdRequestCore();
		}
		/// <summary>
		/// Wraps the given core without copying, so the wrapper and the caller share it; Clone uses
		/// this for the object from CloneObject.
		/// </summary>
		internal SAMLManageNameIDRequest(Core.NameIdRequestCore obj) {
			this.obj = obj;
		}

		internal Core.NameIdRequestCore Unwrap() {
			return obj;
		}


		// Properties.
		
		/// <summary>
    /// This is the identifier referencing the managed subject.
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
    /// This is the new encrypted identifier value to use for future communications.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string NewEncryptedID {
			get
			{
				try
				{
					return obj.GetNewEncryptedId();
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
					// Kept as plain text; on export it becomes the TextValue of a new
					// TElSAMLEncryptedElement, but only when NewID is empty.
					obj.SetNewEncryptedId((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This is the new identifier value to use for future communications.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string NewID {
			get
			{
				try
				{
					return obj.GetNewId();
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
					obj.SetNewId((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This indicates that the use of the name identifier is to be terminated.
    /// </summary>
    /// 
		[System.ComponentModel.DefaultValue("")]
		public string Terminate {
			get
			{
				try
				{
					return obj.GetTerminate();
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
					// Any non-empty text is written as a Terminate element on export, and only
					// when NewID and NewEncryptedID are both empty.
					obj.SetTerminate((value));
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
    /// This method cleans up internal data structures when the SAMLManageNameIDRequest is used.
    /// </summary>
		/// <remarks>
		/// Dispose should always be called after <b>SAMLManageNameIDRequest</b> usage.
		/// It is the correct way to get rid of the data the component holds.
		/// </remarks>
		
		public void Dispose() {
			// obj is cleared even when the core is not IDisposable.
			if (obj != null && (obj is IDisposable)) 
				((IDisposable)obj).Dispose();
			obj = null;
		}
		
		/// <summary>
		/// This method creates a copy of the SAMLManageNameIDRequest. Use it to make copies
		/// of SAMLManageNameIDRequest objects.
		/// </summary>
		
		public object Clone() {
			return new SAMLManageNameIDRequest((Core.NameIdRequestCore)obj.CloneObject());
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is Core.IDesignerProperties) {
				return ((Core.IDesignerProperties)obj).GetDescriptiveProps();
			}
			// An empty array, not null, is returned when the core lacks IDesignerProperties.
			return new string[0];
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// False whenever the core does not implement IDesignerProperties.
			return (obj is Core.IDesignerProperties) && ((Core.IDesignerProperties)obj).GetShouldSerialize();
		}
	}
}
namespace Core
{
	using System;
	using nsoftware.SecureBlackbox;

	public class NameIdRequestCore : CloneableItem
	{
		protected internal string NewId;
		protected internal IdentifierElement NameId;
		protected internal string NewEncryptedId;
		protected internal string TerminateText;
		
		public override CloneableItem NewInstance()
		{
			CloneableItem retval0_ = new Core.NameIdRequestCore();
			return ((Core.NameIdRequestCore)retval0_);
		}
		
		/// <summary>
		/// Resets NameId in place and empties the three alternative values; NameId must be created
		/// before this runs.
		/// </summary>
		public void ResetFields()
		{
			this.NameId.ResetFields();
			this.NewId = "";
			this.NewEncryptedId = "";
			this.TerminateText = "";
		}
		
		public override void CopyFrom(CloneableItem Source)
		{
			if (!(Source is Core.NameIdRequestCore))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			// NameId is copied into this object's own element; the strings are read through the
			// source's Value properties.
			this.NameId.CopyFrom((Core.CloneableItem)(((Core.NameIdRequestCore)Source).NameId));
			this.NewId = ((Core.NameIdRequestCore)Source).NewIdValue;
			this.NewEncryptedId = ((Core.NameIdRequestCore)Source).NewEncryptedIdValue;
			this.TerminateText = ((Core.NameIdRequestCore)Source).TerminateValue;
		}
		
		public void AssignNative(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
		{
			if (!(Source is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			this.NameId.AssignNative(Source.NameID, Handler);
			// NewID is taken as is, while the two element-backed values below are read only when
			// their element is present.
			this.NewId = Source.NewID;
			// An absent encrypted ID or Terminate element leaves the value empty.
			this.NewEncryptedId = "";
			this.TerminateText = "";
			if (Source.NewEncryptedID != null)
			{
				this.NewEncryptedId = Source.NewEncryptedID.TextValue;
			}
			if (Source.Terminate != null)
			{
				this.TerminateText = Source.Terminate.TextValue;
			}
		}
		
		public void ExportNative(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler, bool Relaxed)
		{
			// Dest.NameID is always replaced with a fresh element, even when NameId is empty, so
			// any earlier NameID on Dest is discarded.
			Dest.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
			this.NameId.ExportNative(Dest.NameID, Handler);
			// Only the first non-empty value of NewId, NewEncryptedId and TerminateText is
			// written, and null counts as empty. For example, with NewId empty, NewEncryptedId "x"
			// and TerminateText "y", only a NewEncryptedID element holding "x" is created.
			if (((this.NewId != null) ? this.NewId.Length : 0) > 0)
			{
				Dest.NewID = this.NewId;
			}
			else
			{
				if (((this.NewEncryptedId != null) ? this.NewEncryptedId.Length : 0) > 0)
				{
					Dest.NewEncryptedID = new SBXMLSAMLCore.TElSAMLEncryptedElement();
					Dest.NewEncryptedID.TextValue = this.NewEncryptedId;
				}
				else
				{
					if (((this.TerminateText != null) ? this.TerminateText.Length : 0) > 0)
					{
						Dest.Terminate = new SBXMLSAMLCore.TElSAMLElement();
						Dest.Terminate.TextValue = this.TerminateText;
					}
					else
					{
						// When all three are empty, a strict export throws with the code shown,
						// while Relaxed leaves Dest with only the NameID.
						if (!Relaxed)
						{
							throw new SecureBlackboxErrorBase(1048580, "Invalid value");
						}
					}
				}
			}
		}
		
		public string GetNewId()
		{
			string retval0_ = this.NewId;
			return retval0_;
		}
		
		public void SetNewId(string AValue)
		{
			this.NewId = AValue;
		}
		
		public string GetNameId()
		{
			string retval0_ = NameId.BuildString();
			return retval0_;
		}
		
		public void SetNameId(string AValue)
		{
			// Parses the text into the existing NameId element; GetNameId builds the string form
			// back with BuildString.
			SamlNameId.NameIdDescriptor.Instance8.ParseInto(AValue, NameId);
		}
		
		public string GetNewEncryptedId()
		{
			string retval0_ = NewEncryptedId;
			return retval0_;
		}
		
		public void SetNewEncryptedId(string AValue)
		{
			NewEncryptedId = AValue;
		}
		
		public string GetTerminate()
		{
			string retval0_ = TerminateText;
			return retval0_;
		}
		
		public void SetTerminate(string AValue)
		{
			TerminateText = AValue;
		}
		
		public NameIdRequestCore() : base()
		{
			Core.NameIdRequestCore self = this;
			// NameId must exist before ResetFields, which calls NameId.ResetFields.
			this.NameId = new Core.IdentifierElement();
			self.ResetFields();
		}
		
		public override void DisposeManaged()
		{
			// Passed through an object local because DisposeAndNull takes a ref object; the
			// helper's result is written back to NameId before the base class cleans up.
			object temp = this.NameId;
			ValueUtilities.DisposeAndNull(ref temp);
			this.NameId = ((Core.IdentifierElement)(temp));
			base.DisposeManaged();
		}
		
		/// <summary>
		/// Value properties wrap the Get and Set methods; CopyFrom reads a source through them.
		/// </summary>
		public string NewIdValue
		{
			get
			{
				Core.NameIdRequestCore self = this;
				return self.GetNewId();
			}
			set
			{
				Core.NameIdRequestCore self = this;
				self.SetNewId(value);
			}
		}
		public string NameIdValue
		{
			get
			{
				Core.NameIdRequestCore self = this;
				return self.GetNameId();
			}
			set
			{
				Core.NameIdRequestCore self = this;
				self.SetNameId(value);
			}
		}
		public string NewEncryptedIdValue
		{
			get
			{
				Core.NameIdRequestCore self = this;
				return self.GetNewEncryptedId();
			}
			set
			{
				Core.NameIdRequestCore self = this;
				self.SetNewEncryptedId(value);
			}
		}
		public string TerminateValue
		{
			get
			{
				Core.NameIdRequestCore self = this;
				return self.GetTerminate();
			}
			set
			{
				Core.NameIdRequestCore self = this;
				self.SetTerminate(value);
			}
		}
	}
}
