/*
 * Holds the settings of one XAdES signature on an office document and exposes them in two ways: as
 * typed properties backed by Get/Set methods, and as string-named config properties read and
 * written through HasConfigProperty, GetConfigProperty and SetConfigProperty. Names this class
 * does not handle fall through to the base class, so both layers answer the same lookup. Most text
 * and image settings live in one owned signature-info record, while the remaining state sits in
 * plain fields. The constructor and ResetState apply the same defaults. CopyFrom copies every
 * field before the base state, and DisposeManaged releases the two owned objects before the base
 * does.
 */
using System;
namespace Core
{
	[ParamInfoAttribute("OfficeSignature", 4353, "")]
	public class OfficeSignatureCore : XadesSignatureConfig
	{
		[LabelAttribute("OfficeSignatureType")]
		public int SignatureType
		{
			get
			{
				OfficeSignatureCore self = this;
				return self.GetSignatureType();
			}
			set
			{
				OfficeSignatureCore self = this;
				// Out-of-range values are not rejected; SetSignatureType stores 0 instead.
				self.SetSignatureType(value);
			}
		}
		
		public bool DocumentSigned
		{
			get
			{
				OfficeSignatureCore self = this;
				return self.GetDocumentSigned();
			}
			set
			{
				OfficeSignatureCore self = this;
				self.SetDocumentSigned(value);
			}
		}
		
		public bool SignatureOriginSigned
		{
			get
			{
				OfficeSignatureCore self = this;
				return self.GetSignatureOriginSigned();
			}
			set
			{
				OfficeSignatureCore self = this;
				self.SetSignatureOriginSigned(value);
			}
		}
		
		public bool CorePropertiesSigned
		{
			get
			{
				OfficeSignatureCore self = this;
				return self.GetCorePropertiesSigned();
			}
			set
			{
				OfficeSignatureCore self = this;
				self.SetCorePropertiesSigned(value);
			}
		}
		
		public string SignatureText
		{
			get
			{
				OfficeSignatureCore self = this;
				return self.GetSignatureText();
			}
			set
			{
				OfficeSignatureCore self = this;
				// Stored in the signature-info record, the same field the "SignatureInfoText"
				// config name reads and writes, so both routes see one value.
				self.SetSignatureText(value);
			}
		}
		
		public string SignatureComments
		{
			get
			{
				OfficeSignatureCore self = this;
				return self.GetSignatureComments();
			}
			set
			{
				OfficeSignatureCore self = this;
				self.SetSignatureComments(value);
			}
		}
		
		public string ExpireTime
		{
			get
			{
				OfficeSignatureCore self = this;
				return self.GetExpireTime();
			}
			set
			{
				OfficeSignatureCore self = this;
				// The string is parsed into ExpireDate, and the getter formats it back with the
				// matching ValueUtilities helper.
				self.SetExpireTime(value);
			}
		}
		
		/// <summary>
		/// Kept within 0..5 by SetSignatureType; CopyFrom takes the source value as it is.
		/// </summary>
		protected internal int SignatureKind;
		protected internal bool IsDocumentSigned;
		protected internal bool IsSignatureOriginSigned;
		protected internal bool IsCorePropertiesSigned;
		/// <summary>
		/// Starts as SBDateUtils' empty date time until ExpireTime or the "ExpireTime" config name
		/// sets it.
		/// </summary>
		protected internal System.DateTime ExpireDate;
		/// <summary>
		/// Owned record created in the constructor and released in DisposeManaged; most
		/// "SignatureInfo*" config names map onto it or onto its SignatureInfoV2 sub-record.
		/// </summary>
		protected internal SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 FSignatureInfoV1;
		/// <summary>
		/// Exposed only through the "SignatureId" config name; starts as "#auto".
		/// </summary>
		protected internal string SignatureId2;
		protected internal string SignaturePartName;
		/// <summary>
		/// Starts at -1; the "SignatureLineIndex" config name accepts any integer without a range
		/// check.
		/// </summary>
		protected internal int SignatureLineIndex;
		/// <summary>
		/// Owned list, emptied by ResetState, filled from the source by CopyFrom, and released in
		/// DisposeManaged.
		/// </summary>
		protected internal RawSignedPartList ExtensionList;
		
		protected internal override bool HasConfigProperty(string name)
		{
			// The nested ternaries reduce to a plain OR: the result is true if the base class
			// knows the name, or if the name matches any of the 17 names below, compared without
			// regard to case.
			bool result = !(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!base.HasConfigProperty(name) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoIncluded") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoText") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoComments") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoDelegateSuggestedSigner") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoDelegateSuggestedSigner2") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoDelegateSuggestedSignerEmail") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoImage") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoValidLnImage") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoInvalidLnImage") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoSignatureType") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoAddress1") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoAddress2") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureId") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignaturePartName") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureLineIndex") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SignTime") : true) ? ValueUtilities.EqualsIgnoreCase(name, "ExpireTime") : true;
			return result;
		}
		
		protected internal override string GetConfigProperty(string name)
		{
			string result;
			// Each branch turns one stored value into text with the default converter, matching
			// names without regard to case, so "signtime" finds the SignTime branch.
			if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoIncluded"))
			{
				result = ComponentBase.ValueConverter.Default.FormatBool(FSignatureInfoV1.Included);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoText"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(FSignatureInfoV1.SignatureText);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoComments"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(FSignatureInfoV1.SignatureComments);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoDelegateSuggestedSigner"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(FSignatureInfoV1.DelegateSuggestedSigner);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoDelegateSuggestedSigner2"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(FSignatureInfoV1.DelegateSuggestedSigner2);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoDelegateSuggestedSignerEmail"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(FSignatureInfoV1.DelegateSuggestedSignerEmail);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoImage"))
			{
				result = ComponentBase.ValueConverter.Default.FormatBytes(FSignatureInfoV1.SignatureImage);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoValidLnImage"))
			{
				result = ComponentBase.ValueConverter.Default.FormatBytes(FSignatureInfoV1.ValidSignatureLnImage);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoInvalidLnImage"))
			{
				result = ComponentBase.ValueConverter.Default.FormatBytes(FSignatureInfoV1.InvalidSignatureLnImage);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoSignatureType"))
			{
				// This is the signature-info record's own type field, separate from SignatureKind,
				// and it is not clamped to 0..5.
				result = ComponentBase.ValueConverter.Default.FormatLong(FSignatureInfoV1.SignatureType);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoAddress1"))
			{
				// The address values sit in the SignatureInfoV2 sub-record reached through the
				// info record, not in the record itself.
				result = ComponentBase.ValueConverter.Default.FormatString(FSignatureInfoV1.SignatureInfoV2.Address1);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoAddress2"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(FSignatureInfoV1.SignatureInfoV2.Address2);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureId"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(SignatureId2);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignaturePartName"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(SignaturePartName);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureLineIndex"))
			{
				result = ComponentBase.ValueConverter.Default.FormatLong(SignatureLineIndex);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignTime"))
			{
				// SignTime reads CreationDate, which this class inherits, so it shares state with
				// the base class's creation date.
				result = ComponentBase.ValueConverter.Default.FormatString(ValueUtilities.FormatDateTime(CreationDate));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ExpireTime"))
			{
				result = ComponentBase.ValueConverter.Default.FormatString(ValueUtilities.FormatDateTime(ExpireDate));
			}
			else
			{
				result = base.GetConfigProperty(name);
			}
			return result;
		}
		
		protected internal override void SetConfigProperty(string name, string value)
		{
			// Text values are stored after FormatRaw, while bool, integer and byte values go
			// through the converter's Parse methods; names are matched as in GetConfigProperty.
			if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoIncluded"))
			{
				FSignatureInfoV1.Included = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoText"))
			{
				FSignatureInfoV1.SignatureText = ComponentBase.ValueConverter.Default.FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoComments"))
			{
				FSignatureInfoV1.SignatureComments = ComponentBase.ValueConverter.Default.FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoDelegateSuggestedSigner"))
			{
				FSignatureInfoV1.DelegateSuggestedSigner = ComponentBase.ValueConverter.Default.FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoDelegateSuggestedSigner2"))
			{
				FSignatureInfoV1.DelegateSuggestedSigner2 = ComponentBase.ValueConverter.Default.FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoDelegateSuggestedSignerEmail"))
			{
				FSignatureInfoV1.DelegateSuggestedSignerEmail = ComponentBase.ValueConverter.Default.FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoImage"))
			{
				FSignatureInfoV1.SignatureImage = ComponentBase.ValueConverter.Default.ParseBytesValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoValidLnImage"))
			{
				FSignatureInfoV1.ValidSignatureLnImage = ComponentBase.ValueConverter.Default.ParseBytesValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoInvalidLnImage"))
			{
				FSignatureInfoV1.InvalidSignatureLnImage = ComponentBase.ValueConverter.Default.ParseBytesValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoSignatureType"))
			{
				// Unlike SetSignatureType, any integer is stored here.
				FSignatureInfoV1.SignatureType = ComponentBase.ValueConverter.Default.ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoAddress1"))
			{
				FSignatureInfoV1.SignatureInfoV2.Address1 = ComponentBase.ValueConverter.Default.FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureInfoAddress2"))
			{
				FSignatureInfoV1.SignatureInfoV2.Address2 = ComponentBase.ValueConverter.Default.FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureId"))
			{
				SignatureId2 = ComponentBase.ValueConverter.Default.FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignaturePartName"))
			{
				SignaturePartName = ComponentBase.ValueConverter.Default.FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureLineIndex"))
			{
				SignatureLineIndex = ComponentBase.ValueConverter.Default.ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "SignTime"))
			{
				// Writing SignTime changes the inherited CreationDate that GetConfigProperty
				// reports back.
				CreationDate = ValueUtilities.ParseDateTime(ComponentBase.ValueConverter.Default.FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ExpireTime"))
			{
				ExpireDate = ValueUtilities.ParseDateTime(ComponentBase.ValueConverter.Default.FormatRaw(value));
			}
			else
			{
				base.SetConfigProperty(name, value);
			}
		}
		
		/// <summary>
		/// Returns every office field to the values the constructor gives, so a reset object
		/// matches a new one.
		/// </summary>
		public override void ResetState()
		{
			// Base state is reset first, and then each office field gets the value the constructor
			// gives it.
			base.ResetState();
			SignatureKind = 0;
			IsDocumentSigned = true;
			IsSignatureOriginSigned = false;
			IsCorePropertiesSigned = false;
			ExpireDate = SBDateUtils.__Global.EmptyDateTime();
			// Included is set again after Clear so the record ends in the same state as a freshly
			// constructed one.
			FSignatureInfoV1.Clear();
			FSignatureInfoV1.Included = true;
			SignatureId2 = "#auto";
			SignaturePartName = "";
			SignatureLineIndex = -1;
			ExtensionList.Clear();
		}
		
		public override CloneableItem NewInstance()
		{
			// Gives a new object of this type holding the constructor defaults.
			CloneableItem item = new OfficeSignatureCore();
			return item;
		}
		
		public override void CopyFrom(CloneableItem source)
		{
			// Any source of another type goes to ThrowInvalidObjectType before the casts below.
			if (!(source is OfficeSignatureCore))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			SignatureKind = (source as OfficeSignatureCore).SignatureKind;
			IsDocumentSigned = (source as OfficeSignatureCore).IsDocumentSigned;
			IsSignatureOriginSigned = (source as OfficeSignatureCore).IsSignatureOriginSigned;
			IsCorePropertiesSigned = (source as OfficeSignatureCore).IsCorePropertiesSigned;
			ExpireDate = (source as OfficeSignatureCore).ExpireDate;
			// The info record and the extension list are filled through Assign and CopyFrom on
			// this object's own instances, so the fields still point to the objects this instance
			// created and later disposes.
			FSignatureInfoV1.Assign((source as OfficeSignatureCore).FSignatureInfoV1);
			SignatureId2 = (source as OfficeSignatureCore).SignatureId2;
			SignaturePartName = (source as OfficeSignatureCore).SignaturePartName;
			SignatureLineIndex = (source as OfficeSignatureCore).SignatureLineIndex;
			ExtensionList.CopyFrom((ObjectCollection)(source as OfficeSignatureCore).ExtensionList);
			// Base state is copied after the office fields.
			base.CopyFrom(source);
		}
		
		public int GetSignatureType()
		{
			int result = SignatureKind;
			return result;
		}
		
		public void SetSignatureType(int value)
		{
			// Example: 3 is stored as 3, while -1 or 6 are stored as 0.
			if (value >= 0 && value <= 5)
			{
				SignatureKind = value;
			}
			else
			{
				SignatureKind = 0;
			}
		}
		
		public bool GetDocumentSigned()
		{
			bool result = IsDocumentSigned;
			return result;
		}
		
		public void SetDocumentSigned(bool value)
		{
			IsDocumentSigned = value;
		}
		
		public bool GetSignatureOriginSigned()
		{
			bool result = IsSignatureOriginSigned;
			return result;
		}
		
		public void SetSignatureOriginSigned(bool value)
		{
			IsSignatureOriginSigned = value;
		}
		
		public bool GetCorePropertiesSigned()
		{
			bool result = IsCorePropertiesSigned;
			return result;
		}
		
		public void SetCorePropertiesSigned(bool value)
		{
			IsCorePropertiesSigned = value;
		}
		
		public string GetSignatureText()
		{
			string result = FSignatureInfoV1.SignatureText;
			return result;
		}
		
		public void SetSignatureText(string value)
		{
			FSignatureInfoV1.SignatureText = value;
		}
		
		public string GetSignatureComments()
		{
			string result = FSignatureInfoV1.SignatureComments;
			return result;
		}
		
		public void SetSignatureComments(string value)
		{
			FSignatureInfoV1.SignatureComments = value;
		}
		
		public string GetExpireTime()
		{
			string result = ValueUtilities.FormatDateTime(ExpireDate);
			return result;
		}
		
		public void SetExpireTime(string value)
		{
			ExpireDate = ValueUtilities.ParseDateTime(value);
		}
		
		/// <summary>
		/// IsDocumentSigned starts as true, so a new signature covers document data unless the
		/// caller turns it off. ResetState restores this default.
		/// </summary>
		public OfficeSignatureCore()
		{
			SignatureKind = 0;
			IsDocumentSigned = true;
			IsSignatureOriginSigned = false;
			IsCorePropertiesSigned = false;
			ExpireDate = SBDateUtils.__Global.EmptyDateTime();
			// This record is owned by the instance; ResetState clears it in place rather than
			// replacing it.
			FSignatureInfoV1 = new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();
			FSignatureInfoV1.Included = true;
			SignatureId2 = "#auto";
			SignaturePartName = "";
			SignatureLineIndex = -1;
			ExtensionList = new RawSignedPartList();
		}
		
		
		public override void DisposeManaged()
		{
			// DisposeAndNull takes a ref object, so each owned field passes through a local object
			// variable and the result is cast back into the field.
			object obj = FSignatureInfoV1;
			ValueUtilities.DisposeAndNull(ref obj);
			FSignatureInfoV1 = (SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)obj;
			obj = ExtensionList;
			ValueUtilities.DisposeAndNull(ref obj);
			ExtensionList = (RawSignedPartList)obj;
			// The owned objects are released before the base class disposes its own state.
			base.DisposeManaged();
		}
	}
}
