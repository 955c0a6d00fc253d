/*
 * Extends SignatureSettings with XAdES and XML signature options: scalar fields for identifiers,
 * canonicalization, version and form codes, plus three library lists this object owns. The options
 * are reachable through typed properties and through name-based GetConfig and SetConfig, which
 * check this class's names first and fall back to the base class; IsUnknownProperty adds the same
 * names to the base class's answer. The constructor and Reset set identical defaults, CopyFrom
 * duplicates every option except the temporary XML document, and Initialize releases the lists and
 * that document.
 */
namespace CadesSigning
{
	using SBXMLAdES;
	using SBXMLCore;

	public class XadesSignatureSettings : SignatureSettings
	{
		/// <summary>
		/// Created lazily by GetTmpXMLDocument and used only when setting commitment type
		/// indication options; CopyFrom and Reset leave it alone.
		/// </summary>
		protected internal TElXMLDOMDocument FTmpXMLDocument;
		/// <summary>
		/// Kept in the library's short code form; the public int value is converted both ways by
		/// XmlElementLocator.
		/// </summary>
		protected internal short CanonicalizationMethodCode;
		protected internal string InclusiveNamespacesPrefixes;
		protected internal bool HmacSigningUsed;
		protected internal string KeyName;
		protected internal string SignatureId;
		protected internal string SignedInfoId;
		protected internal string SignatureValueId;
		protected internal string KeyInfoId;
		protected internal bool IncludeSigningTime;
		/// <summary>
		/// XadesVersionCode and XadesFormCode are likewise kept as library codes and converted on
		/// every get and set.
		/// </summary>
		protected internal short XadesVersionCode;
		protected internal short XadesFormCode;
		/// <summary>
		/// Written by SetXadesVersion and restored by CopyFrom, Reset and the constructor; no
		/// property of this class reads it.
		/// </summary>
		protected internal bool IsLongTermForm;
		protected internal string ClaimedRoleText;
		protected internal string ClaimedRolesXml;
		/// <summary>
		/// The three lists are created in the constructor and owned by this object: CopyFrom fills
		/// them with Assign, Reset clears them and Initialize frees them.
		/// </summary>
		protected internal TElXMLDataObjectFormatList FDataObjectFormats;
		protected internal TElXMLCommitmentTypeIndicationList FCommitmentTypeIndications;
		protected internal string SignedPropertiesReferenceId;
		protected internal string SignedPropertiesId;
		protected internal string SignedSignaturePropertiesId;
		protected internal string QualifyingPropertiesId;
		protected internal string QualifyingPropertiesObjectId;
		protected internal TElXMLQualifyingPropertiesReferenceList FQualifyingPropertiesReferences;
		/// <summary>
		/// Creates the document on first use, so a null field after construction or Initialize is
		/// replaced with a new one on the next call.
		/// </summary>
		protected internal TElXMLDOMDocument GetTmpXMLDocument()
		{
			if (FTmpXMLDocument == null)
			{
				FTmpXMLDocument = new TElXMLDOMDocument();
			}
			TElXMLDOMDocument document = FTmpXMLDocument;
			return document;
		}
		public int GetCanonicalizationMethod()
		{
			int result = XmlElementLocator.CanonicalizationMethodToInt(CanonicalizationMethodCode);
			return result;
		}
		/// <summary>
		/// The parameter carries the ElementName XMLCanonicalizationMethod, matching the attribute
		/// on the CanonicalizationMethod property.
		/// </summary>
		public void SetCanonicalizationMethod([ElementName("XMLCanonicalizationMethod")] int value)
		{
			CanonicalizationMethodCode = XmlElementLocator.IntToCanonicalizationMethod(value);
		}
		public bool GetSigningTimeIncluded()
		{
			bool result = IncludeSigningTime;
			return result;
		}
		public void SetSigningTimeIncluded(bool value)
		{
			IncludeSigningTime = value;
		}
		public int GetXadesForm()
		{
			int result = XmlElementLocator.XadesFormToInt(XadesFormCode);
			return result;
		}
		public void SetXadesForm(int value)
		{
			XadesFormCode = XmlElementLocator.IntToXadesForm(value);
		}
		public int GetXadesVersion()
		{
			int result = XmlElementLocator.XadesVersionToInt(XadesVersionCode);
			return result;
		}
		/// <summary>
		/// The int is turned into a library code first; if that code equals the stored one nothing
		/// changes, IsLongTermForm included.
		/// </summary>
		public void SetXadesVersion(int value)
		{
			short code = XmlElementLocator.IntToXadesVersion(value);
			if (XadesVersionCode == code)
			{
				return;
			}
			XadesVersionCode = code;
			// IsLongTermForm follows the int argument, not the code, and only value 4 sets it
			// true; for example moving from another version to 4 sets it true, while setting 4
			// again returns early and leaves it as it is.
			if (value == 4)
			{
				IsLongTermForm = true;
			}
			else
			{
				IsLongTermForm = false;
			}
		}
		/// <summary>
		/// The result is true when the base check returns true, when the name is one of the fifteen
		/// exact names handled by GetConfig, or when any of the three list predicates matches; each
		/// nested !(..) ? test : true step ORs in one more test. For example, with the base
		/// returning false, KeyName makes the chain true at its third test and every later step
		/// stays true.
		/// </summary>
		protected internal override bool IsUnknownProperty(string name)
		{
			bool result = !(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!base.IsUnknownProperty(name) ? ErrorUtils.SameText(name, "UseHMACSigning") : true) ? ErrorUtils.SameText(name, "HMACSigningUsed") : true) ? ErrorUtils.SameText(name, "KeyName") : true) ? ErrorUtils.SameText(name, "InclusiveNamespacesPrefixList") : true) ? ErrorUtils.SameText(name, "SignatureID") : true) ? ErrorUtils.SameText(name, "SignedInfoID") : true) ? ErrorUtils.SameText(name, "SignatureValueID") : true) ? ErrorUtils.SameText(name, "KeyInfoID") : true) ? ErrorUtils.SameText(name, "SignedPropertiesReferenceID") : true) ? ErrorUtils.SameText(name, "SignedPropertiesID") : true) ? ErrorUtils.SameText(name, "SignedSignaturePropertiesID") : true) ? ErrorUtils.SameText(name, "QualifyingPropertiesID") : true) ? ErrorUtils.SameText(name, "QualifyingPropertiesObjectID") : true) ? ErrorUtils.SameText(name, "ClaimedRoleText") : true) ? ErrorUtils.SameText(name, "ClaimedRolesXML") : true) ? XmlElementLocator.IsDataObjectFormatConfigProp(name) : true) ? XmlElementLocator.IsCommitmentTypeIndicationConfigProp(name) : true) ? XmlElementLocator.IsQualifyingPropertiesReferenceConfigProp(name) : true;
			return result;
		}
		/// <summary>
		/// Names are tested in a fixed order, fifteen exact names through ErrorUtils.SameText, then
		/// the data object format, commitment type indication and qualifying properties reference
		/// predicates, and anything left goes to the base class, so the first match decides which
		/// value is returned.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			// UseHMACSigning and HMACSigningUsed are two names for the same flag; the ternary is
			// true when either name matches.
			if (!ErrorUtils.SameText(name, "UseHMACSigning") ? ErrorUtils.SameText(name, "HMACSigningUsed") : true)
			{
				// Each value is turned into config text by the shared ComponentHost.ValueConverter
				// instance, booleans with BoolToConfig and strings with StringToConfig.
				result = ComponentHost.ValueConverter.Instance.BoolToConfig(HmacSigningUsed);
			}
			else if (ErrorUtils.SameText(name, "KeyName"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(KeyName);
			}
			else if (ErrorUtils.SameText(name, "InclusiveNamespacesPrefixList"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(InclusiveNamespacesPrefixes);
			}
			else if (ErrorUtils.SameText(name, "SignatureID"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(SignatureId);
			}
			else if (ErrorUtils.SameText(name, "SignedInfoID"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(SignedInfoId);
			}
			else if (ErrorUtils.SameText(name, "SignatureValueID"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(SignatureValueId);
			}
			else if (ErrorUtils.SameText(name, "KeyInfoID"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(KeyInfoId);
			}
			else if (ErrorUtils.SameText(name, "SignedPropertiesReferenceID"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(SignedPropertiesReferenceId);
			}
			else if (ErrorUtils.SameText(name, "SignedPropertiesID"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(SignedPropertiesId);
			}
			else if (ErrorUtils.SameText(name, "SignedSignaturePropertiesID"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(SignedSignaturePropertiesId);
			}
			else if (ErrorUtils.SameText(name, "QualifyingPropertiesID"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(QualifyingPropertiesId);
			}
			else if (ErrorUtils.SameText(name, "QualifyingPropertiesObjectID"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(QualifyingPropertiesObjectId);
			}
			else if (ErrorUtils.SameText(name, "ClaimedRoleText"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(ClaimedRoleText);
			}
			else if (ErrorUtils.SameText(name, "ClaimedRolesXML"))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(ClaimedRolesXml);
			}
			else if (XmlElementLocator.IsDataObjectFormatConfigProp(name))
			{
				// List-backed names read the item value that XmlElementLocator picks out of the
				// list by name.
				result = ComponentHost.ValueConverter.Instance.StringToConfig(XmlElementLocator.GetDataObjectFormatConfigProp(FDataObjectFormats, name));
			}
			else if (XmlElementLocator.IsCommitmentTypeIndicationConfigProp(name))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(XmlElementLocator.GetCommitmentTypeIndicationConfigProp(FCommitmentTypeIndications, name));
			}
			else if (XmlElementLocator.IsQualifyingPropertiesReferenceConfigProp(name))
			{
				result = ComponentHost.ValueConverter.Instance.StringToConfig(XmlElementLocator.GetQualifyingPropertiesReferenceConfigProp(FQualifyingPropertiesReferences, name));
			}
			else
			{
				result = base.GetConfig(name);
			}
			return result;
		}
		/// <summary>
		/// Mirrors GetConfig's name order, converting the incoming text with ConfigToBool or
		/// ConfigToString before storing it.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			XadesSignatureSettings self = this;
			if (!ErrorUtils.SameText(name, "UseHMACSigning") ? ErrorUtils.SameText(name, "HMACSigningUsed") : true)
			{
				HmacSigningUsed = ComponentHost.ValueConverter.Instance.ConfigToBool(value);
			}
			else if (ErrorUtils.SameText(name, "KeyName"))
			{
				KeyName = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "InclusiveNamespacesPrefixList"))
			{
				InclusiveNamespacesPrefixes = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "SignatureID"))
			{
				SignatureId = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "SignedInfoID"))
			{
				SignedInfoId = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "SignatureValueID"))
			{
				SignatureValueId = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "KeyInfoID"))
			{
				KeyInfoId = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "SignedPropertiesReferenceID"))
			{
				SignedPropertiesReferenceId = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "SignedPropertiesID"))
			{
				SignedPropertiesId = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "SignedSignaturePropertiesID"))
			{
				SignedSignaturePropertiesId = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "QualifyingPropertiesID"))
			{
				QualifyingPropertiesId = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "QualifyingPropertiesObjectID"))
			{
				QualifyingPropertiesObjectId = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "ClaimedRoleText"))
			{
				ClaimedRoleText = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (ErrorUtils.SameText(name, "ClaimedRolesXML"))
			{
				ClaimedRolesXml = ComponentHost.ValueConverter.Instance.ConfigToString(value);
			}
			else if (XmlElementLocator.IsDataObjectFormatConfigProp(name))
			{
				XmlElementLocator.SetDataObjectFormatConfigProp(FDataObjectFormats, name, ComponentHost.ValueConverter.Instance.ConfigToString(value));
			}
			else if (XmlElementLocator.IsCommitmentTypeIndicationConfigProp(name))
			{
				// Only this branch needs an XML document, so the temporary one is created here on
				// demand and passed along with the list.
				XmlElementLocator.SetCommitmentTypeIndicationConfigProp(FCommitmentTypeIndications, self.GetTmpXMLDocument(), name, ComponentHost.ValueConverter.Instance.ConfigToString(value));
			}
			else if (XmlElementLocator.IsQualifyingPropertiesReferenceConfigProp(name))
			{
				XmlElementLocator.SetQualifyingPropertiesReferenceConfigProp(FQualifyingPropertiesReferences, name, ComponentHost.ValueConverter.Instance.ConfigToString(value));
			}
			else
			{
				// Names not claimed above fall through to the base class, so an unrecognised name
				// is handled there.
				base.SetConfig(name, value);
			}
		}
		/// <summary>
		/// After the type check every scalar option is copied, the three lists take the source's
		/// contents through Assign on this object's own list instances, and base.CopyFrom runs
		/// last.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is XadesSignatureSettings))
			{
				ErrorUtils.RaiseInvalidSource();
			}
			XadesSignatureSettings other = source as XadesSignatureSettings;
			CanonicalizationMethodCode = other.CanonicalizationMethodCode;
			InclusiveNamespacesPrefixes = other.InclusiveNamespacesPrefixes;
			HmacSigningUsed = other.HmacSigningUsed;
			KeyName = other.KeyName;
			SignatureId = other.SignatureId;
			SignedInfoId = other.SignedInfoId;
			SignatureValueId = other.SignatureValueId;
			KeyInfoId = other.KeyInfoId;
			IncludeSigningTime = other.IncludeSigningTime;
			XadesVersionCode = other.XadesVersionCode;
			XadesFormCode = other.XadesFormCode;
			IsLongTermForm = other.IsLongTermForm;
			SignedPropertiesReferenceId = other.SignedPropertiesReferenceId;
			SignedPropertiesId = other.SignedPropertiesId;
			SignedSignaturePropertiesId = other.SignedSignaturePropertiesId;
			QualifyingPropertiesId = other.QualifyingPropertiesId;
			QualifyingPropertiesObjectId = other.QualifyingPropertiesObjectId;
			ClaimedRoleText = other.ClaimedRoleText;
			ClaimedRolesXml = other.ClaimedRolesXml;
			// The fields are not reassigned, so this object keeps its own list instances rather
			// than taking the source's list references.
			FDataObjectFormats.Assign(other.FDataObjectFormats);
			FCommitmentTypeIndications.Assign(other.FCommitmentTypeIndications);
			FQualifyingPropertiesReferences.Assign(other.FQualifyingPropertiesReferences);
			base.CopyFrom(source);
		}
		/// <summary>
		/// Sets the same defaults as Reset and also creates the three lists that Reset later only
		/// clears; the temporary document starts null.
		/// </summary>
		public XadesSignatureSettings()
		{
			FTmpXMLDocument = null;
			CanonicalizationMethodCode = 1;
			InclusiveNamespacesPrefixes = ErrorUtils.EmptyString();
			HmacSigningUsed = false;
			KeyName = "";
			SignatureId = "";
			SignedInfoId = "";
			SignatureValueId = "";
			KeyInfoId = "";
			IncludeSigningTime = true;
			XadesVersionCode = 3;
			XadesFormCode = 2;
			IsLongTermForm = false;
			SignedPropertiesReferenceId = "";
			SignedPropertiesId = "";
			SignedSignaturePropertiesId = "";
			QualifyingPropertiesId = "";
			QualifyingPropertiesObjectId = "";
			ClaimedRoleText = "";
			ClaimedRolesXml = "";
			FDataObjectFormats = new TElXMLDataObjectFormatList();
			FCommitmentTypeIndications = new TElXMLCommitmentTypeIndicationList();
			FQualifyingPropertiesReferences = new TElXMLQualifyingPropertiesReferenceList();
		}
		/// <summary>
		/// Each list and the temporary document go through ErrorUtils.FreeAndNil by reference and
		/// the field is set back from the variable, so the field holds whatever that call leaves;
		/// base.Initialize runs only after all four.
		/// </summary>
		public override void Initialize()
		{
			object item = FDataObjectFormats;
			ErrorUtils.FreeAndNil(ref item);
			FDataObjectFormats = (TElXMLDataObjectFormatList)item;
			item = FCommitmentTypeIndications;
			ErrorUtils.FreeAndNil(ref item);
			FCommitmentTypeIndications = (TElXMLCommitmentTypeIndicationList)item;
			item = FQualifyingPropertiesReferences;
			ErrorUtils.FreeAndNil(ref item);
			FQualifyingPropertiesReferences = (TElXMLQualifyingPropertiesReferenceList)item;
			item = FTmpXMLDocument;
			ErrorUtils.FreeAndNil(ref item);
			FTmpXMLDocument = (TElXMLDOMDocument)item;
			base.Initialize();
		}
		public override void Reset()
		{
			// base.Reset runs first, then this class restores its defaults; the list objects are
			// kept and only emptied, unlike in Initialize.
			base.Reset();
			CanonicalizationMethodCode = 1;
			InclusiveNamespacesPrefixes = ErrorUtils.EmptyString();
			HmacSigningUsed = false;
			KeyName = "";
			SignatureId = "";
			SignedInfoId = "";
			SignatureValueId = "";
			KeyInfoId = "";
			IncludeSigningTime = true;
			XadesVersionCode = 3;
			XadesFormCode = 2;
			IsLongTermForm = false;
			SignedPropertiesReferenceId = "";
			SignedPropertiesId = "";
			SignedSignaturePropertiesId = "";
			QualifyingPropertiesId = "";
			QualifyingPropertiesObjectId = "";
			ClaimedRoleText = "";
			ClaimedRolesXml = "";
			// Clear is called on the existing lists, so Reset needs them to still be present.
			FDataObjectFormats.Clear();
			FCommitmentTypeIndications.Clear();
			FQualifyingPropertiesReferences.Clear();
		}
		[ElementName("XMLCanonicalizationMethod")]
		public int CanonicalizationMethod
		{
			get
			{
				XadesSignatureSettings self = this;
				return self.GetCanonicalizationMethod();
			}
			set
			{
				XadesSignatureSettings self = this;
				self.SetCanonicalizationMethod(value);
			}
		}
		public bool SigningTimeIncluded
		{
			get
			{
				XadesSignatureSettings self = this;
				return self.GetSigningTimeIncluded();
			}
			set
			{
				XadesSignatureSettings self = this;
				self.SetSigningTimeIncluded(value);
			}
		}
		[ElementName("XAdESVersionEnum")]
		public int XadesVersion
		{
			get
			{
				XadesSignatureSettings self = this;
				return self.GetXadesVersion();
			}
			// Property writes go through SetXadesVersion, so the early return and the
			// IsLongTermForm update apply here too.
			set
			{
				XadesSignatureSettings self = this;
				self.SetXadesVersion(value);
			}
		}
		[ElementName("XAdESFormEnum")]
		public int XadesForm
		{
			get
			{
				XadesSignatureSettings self = this;
				return self.GetXadesForm();
			}
			set
			{
				XadesSignatureSettings self = this;
				self.SetXadesForm(value);
			}
		}
		/// <summary>
		/// Reads and writes the same field as the SignatureValueID config name, with no conversion
		/// in either direction.
		/// </summary>
		public string SignatureValueIdentifier
		{
			get
			{
				return SignatureValueId;
			}
			set
			{
				SignatureValueId = value;
			}
		}
	}
}
