/*
 * Extends the base signature settings with XML signature and XAdES options. These are the
 * canonicalization method, an HMAC flag, element identifiers, version and level, claimed roles,
 * and three lists holding data object formats, commitment type indications and qualifying property
 * references. Typed properties cover version, level, canonicalization and the signature value id;
 * most other settings are reached by name, and each name-based method checks its own names before
 * handing anything else to the base class. In this class the three lists change only through the
 * helper-backed config names, CopyFrom and ResetState. ResetState calls the base version first,
 * and DisposeManaged calls it last.
 */
using System;

using SBPDFCore;
using SBPDFSecurity;
using SBConstants;

namespace Core {
	/// <summary>
	/// Defaults are written in both the constructor and ResetState, so a new field needs a value in
	/// each, and CopyFrom and DisposeManaged must cover it too.
	/// </summary>
	public class XadesSignatureConfig : SignatureConfig {
        #region Declarations
        /// <summary>
        /// Created lazily by GetTmpXMLDocument and disposed in DisposeManaged; CopyFrom does not
        /// copy it and ResetState keeps it.
        /// </summary>
        protected internal SBXMLCore.TElXMLDOMDocument FTmpXMLDocument = null; // TElXMLDOMDocument
        /// <summary>
        /// Raw canonicalization code, 1 by default; the public property exposes it converted to an
        /// index through XmlSignatureHelper.
        /// </summary>
        protected internal short CanonicalizationMethodCode; // Word
        protected internal string InclusiveNamespacesPrefixes; // String
        protected internal bool HmacSigningUsed; // Boolean
        protected internal string KeyName; // String
        protected internal string SignatureId; // String
        protected internal string SignedInfoId; // String
        protected internal string SignatureValueIdText; // String
        protected internal string KeyInfoId; // String
        protected internal int XadesVersionValue; // Integer
        protected internal int SignatureLevelValue; // Integer
        /// <summary>
        /// Kept equal to XadesVersionValue == 4 by SetXadesVersion, the constructor and ResetState;
        /// CopyFrom copies both fields together.
        /// </summary>
        protected internal bool IsVersion4; // Boolean
        protected internal string ClaimedRoleText; // String
        protected internal string ClaimedRolesXmlText; // String
        /// <summary>
        /// Owned list edited by name through XmlSignatureHelper, like the two lists below; CopyFrom
        /// assigns the contents and ResetState clears them.
        /// </summary>
        protected internal SBXMLAdES.TElXMLDataObjectFormatList FDataObjectFormats; // TElXMLDataObjectFormatList
        protected internal SBXMLAdES.TElXMLCommitmentTypeIndicationList FCommitmentTypeIndications; // TElXMLCommitmentTypeIndicationList
        protected internal string SignedPropertiesReferenceId; // String
        protected internal string SignedPropertiesId; // String
        protected internal string SignedSignaturePropertiesId; // String
        protected internal string QualifyingPropertiesId; // String
        protected internal string QualifyingPropertiesObjectId; // String
        protected internal SBXMLAdES.TElXMLQualifyingPropertiesReferenceList FQualifyingPropertiesReferences; // TElXMLQualifyingPropertiesReferenceList
        /// <summary>
        /// Created in the constructor and disposed in DisposeManaged; CopyFrom and ResetState leave
        /// it alone.
        /// </summary>
        protected internal ReferenceCollection ExtraSettings = null;
        #endregion

        #region Event dispatchers
        #endregion

        #region Virtual methods
        /// <summary>
        /// Creates the DOM document on first use and returns the same instance afterwards;
        /// SetConfigProperty passes it to the commitment type indication helper.
        /// </summary>
        protected internal SBXMLCore.TElXMLDOMDocument GetTmpXMLDocument() {
            if (!StreamUtils.IsNotNull(FTmpXMLDocument))
            {
                FTmpXMLDocument = new SBXMLCore.TElXMLDOMDocument();
            }
            SBXMLCore.TElXMLDOMDocument result = FTmpXMLDocument;
            return result;
        }
        /// <summary>
        /// Converts the stored code to index form through GetCanonicalizationIndex. The setter
        /// converts the other way through ParseCanonicalizationMethod, so a value read and written
        /// back passes through both conversions.
        /// </summary>
        public int GetCanonicalizationMethod() {
			int result = XmlSignatureHelper.GetCanonicalizationIndex(CanonicalizationMethodCode);
			return result;
		}
		public void SetCanonicalizationMethod([LabelAttribute("XMLCanonicalizationMethod")] int value) {
			CanonicalizationMethodCode = XmlSignatureHelper.ParseCanonicalizationMethod(value);
		}
		public int GetSignatureLevel() {
			int result = SignatureLevelValue;
			return result;
		}
		/// <summary>
		/// Accepts 0 to 32 inclusive and otherwise raises the coded error without storing the
		/// value; for example 32 is stored, while 33 and -1 are refused.
		/// </summary>
		public void SetSignatureLevel(int value) {
			if (value >= 0 && value <= 32) {
				SignatureLevelValue = value;
			}
			else {
				ValueUtilities.ThrowWithCode(1048580, "Unsupported level");
			}
		}
        public int GetXadesVersion() {
			int result = XadesVersionValue;
			return result;
		}
		/// <summary>
		/// An equal value returns at once. Any other value updates the version and recomputes
		/// IsVersion4, which is true only for 4; changing from 3 to 4 sets the flag, and changing
		/// from 4 to 2 clears it.
		/// </summary>
		public void SetXadesVersion(int value) {
			if (XadesVersionValue == value) {
				return; 
			}
			XadesVersionValue = value;
			if (value == 4) {
				IsVersion4 = true;
			}
			else {
				IsVersion4 = false;
			}
		}
		/// <summary>
		/// Same OR-chain shape as the base version, with the base result as the innermost term, so
		/// every base name is accepted here as well. List entry names are recognized by the three
		/// XmlSignatureHelper predicates rather than by fixed strings.
		/// </summary>
		protected internal override bool HasConfigProperty(string name) {
			bool result = !(
							!(
								!(
									!(
										!(
											!(
												!(
													!(
														!(
															!(
																!(
																	!(
																		!(
																			!(
																				!(
																					!(
																						!(
																							!base.HasConfigProperty(name) ? ValueUtilities.EqualsIgnoreCase(name, "UseHMACSigning") : true
																						) ? ValueUtilities.EqualsIgnoreCase(name, "HMACSigningUsed") : true
																					) ? ValueUtilities.EqualsIgnoreCase(name, "KeyName") : true
																				) ? ValueUtilities.EqualsIgnoreCase(name, "InclusiveNamespacesPrefixList") : true
																			) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureID") : true
																		) ? ValueUtilities.EqualsIgnoreCase(name, "SignedInfoID") : true
																	) ? ValueUtilities.EqualsIgnoreCase(name, "SignatureValueID") : true
																) ? ValueUtilities.EqualsIgnoreCase(name, "KeyInfoID") : true
															) ? ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceID") : true
														) ? ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesID") : true
													) ? ValueUtilities.EqualsIgnoreCase(name, "SignedSignaturePropertiesID") : true
												) ? ValueUtilities.EqualsIgnoreCase(name, "QualifyingPropertiesID") : true
											) ? ValueUtilities.EqualsIgnoreCase(name, "QualifyingPropertiesObjectID") : true
										) ? ValueUtilities.EqualsIgnoreCase(name, "ClaimedRoleText") : true
									) ? ValueUtilities.EqualsIgnoreCase(name, "ClaimedRolesXML") : true
								) ? XmlSignatureHelper.IsDataObjectFormatProperty(name) : true
							) ? XmlSignatureHelper.IsCommitmentTypeIndicationProperty(name) : true
						) ? XmlSignatureHelper.IsQualifyingPropertiesReferenceProperty(name) : true;
			return result;
		}

		/// <summary>
		/// Tests this class's names first, then the list-backed names through XmlSignatureHelper.
		/// Any other name falls to the base method, which handles the shared names and the
		/// unknown-name error.
		/// </summary>
		protected internal override string GetConfigProperty(string name) {
			string result;
			// UseHMACSigning and HMACSigningUsed are two names for the same flag.
			if (!ValueUtilities.EqualsIgnoreCase(name, "UseHMACSigning") ? ValueUtilities.EqualsIgnoreCase(name, "HMACSigningUsed") : true) {
				result = ComponentBase.ValueConverter.Default.FormatBool(HmacSigningUsed);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "KeyName")) {
				result = ComponentBase.ValueConverter.Default.FormatString(KeyName);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "InclusiveNamespacesPrefixList")) {
				result = ComponentBase.ValueConverter.Default.FormatString(InclusiveNamespacesPrefixes);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureID")) {
				result = ComponentBase.ValueConverter.Default.FormatString(SignatureId);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignedInfoID")) {
				result = ComponentBase.ValueConverter.Default.FormatString(SignedInfoId);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureValueID")) {
				result = ComponentBase.ValueConverter.Default.FormatString(SignatureValueIdText);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "KeyInfoID")) {
				result = ComponentBase.ValueConverter.Default.FormatString(KeyInfoId);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceID")) {
				result = ComponentBase.ValueConverter.Default.FormatString(SignedPropertiesReferenceId);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesID")) {
				result = ComponentBase.ValueConverter.Default.FormatString(SignedPropertiesId);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignedSignaturePropertiesID")) {
				result = ComponentBase.ValueConverter.Default.FormatString(SignedSignaturePropertiesId);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "QualifyingPropertiesID")) {
				result = ComponentBase.ValueConverter.Default.FormatString(QualifyingPropertiesId);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "QualifyingPropertiesObjectID")) {
				result = ComponentBase.ValueConverter.Default.FormatString(QualifyingPropertiesObjectId);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ClaimedRoleText")) {
				result = ComponentBase.ValueConverter.Default.FormatString(ClaimedRoleText);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ClaimedRolesXML")) {
				result = ComponentBase.ValueConverter.Default.FormatString(ClaimedRolesXmlText);
			} else if (XmlSignatureHelper.IsDataObjectFormatProperty(name)) {
				result = ComponentBase.ValueConverter.Default.FormatString(XmlSignatureHelper.GetDataObjectFormatConfigProp(FDataObjectFormats, name));
			} else if (XmlSignatureHelper.IsCommitmentTypeIndicationProperty(name)) {
				result = ComponentBase.ValueConverter.Default.FormatString(XmlSignatureHelper.GetCommitmentTypeIndicationConfigProp(FCommitmentTypeIndications, name));
			} else if (XmlSignatureHelper.IsQualifyingPropertiesReferenceProperty(name)) {
				result = ComponentBase.ValueConverter.Default.FormatString(XmlSignatureHelper.GetQualifyingPropertiesReferenceConfigProp(FQualifyingPropertiesReferences, name));
			} else {
				result = base.GetConfigProperty(name);
			}
			return result;
		}

		/// <summary>
		/// Uses the same name order as GetConfigProperty. The HMAC flag is parsed through
		/// ParseBoolValue and every other value passes through FormatRaw.
		/// </summary>
		protected internal override void SetConfigProperty(string name, string value) {
			XadesSignatureConfig self = this;
			if (!ValueUtilities.EqualsIgnoreCase(name, "UseHMACSigning") ? ValueUtilities.EqualsIgnoreCase(name, "HMACSigningUsed") : true) {
				HmacSigningUsed = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "KeyName")) {
				KeyName = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "InclusiveNamespacesPrefixList")) {
				InclusiveNamespacesPrefixes = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureID")) {
				SignatureId = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignedInfoID")) {
				SignedInfoId = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureValueID")) {
				SignatureValueIdText = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "KeyInfoID")) {
				KeyInfoId = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesReferenceID")) {
				SignedPropertiesReferenceId = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignedPropertiesID")) {
				SignedPropertiesId = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SignedSignaturePropertiesID")) {
				SignedSignaturePropertiesId = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "QualifyingPropertiesID")) {
				QualifyingPropertiesId = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "QualifyingPropertiesObjectID")) {
				QualifyingPropertiesObjectId = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ClaimedRoleText")) {
				ClaimedRoleText = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ClaimedRolesXML")) {
				ClaimedRolesXmlText = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (XmlSignatureHelper.IsDataObjectFormatProperty(name)) {
				XmlSignatureHelper.SetDataObjectFormatConfigProp(FDataObjectFormats, name, ComponentBase.ValueConverter.Default.FormatRaw(value));
			} else if (XmlSignatureHelper.IsCommitmentTypeIndicationProperty(name)) {
				// Commitment type indications are the only list setter given the temporary DOM
				// document, which is created here on first need.
				XmlSignatureHelper.SetCommitmentTypeIndicationConfigProp(FCommitmentTypeIndications, self.GetTmpXMLDocument(), name, ComponentBase.ValueConverter.Default.FormatRaw(value));
			} else if (XmlSignatureHelper.IsQualifyingPropertiesReferenceProperty(name)) {
				XmlSignatureHelper.SetQualifyingPropertiesReferenceConfigProp(FQualifyingPropertiesReferences, name, ComponentBase.ValueConverter.Default.FormatRaw(value));
			} else {
				// Names not handled here go to the base, which covers the PSS and policy names and
				// reports unknown names.
				base.SetConfigProperty(name, value);
			}
		}
		/// <summary>
		/// Checks the type, then copies this class's simple fields. List contents are copied with
		/// Assign, so each object keeps its own list instances; the base fields are copied last.
		/// </summary>
		public override void CopyFrom(CloneableItem source) {
			if (!(source is XadesSignatureConfig)) ValueUtilities.ThrowInvalidObjectType();
			XadesSignatureConfig other = source as XadesSignatureConfig;
			this.CanonicalizationMethodCode = other.CanonicalizationMethodCode;
			this.InclusiveNamespacesPrefixes = other.InclusiveNamespacesPrefixes;
			this.HmacSigningUsed = other.HmacSigningUsed;
			this.KeyName = other.KeyName;
			this.SignatureId = other.SignatureId;
			this.SignedInfoId = other.SignedInfoId;
			this.SignatureValueIdText = other.SignatureValueIdText;
			this.KeyInfoId = other.KeyInfoId;
			this.SignatureLevelValue = other.SignatureLevelValue;
			this.XadesVersionValue = other.XadesVersionValue;
			this.IsVersion4 = other.IsVersion4;
			this.SignedPropertiesReferenceId = other.SignedPropertiesReferenceId;
			this.SignedPropertiesId = other.SignedPropertiesId;
			this.SignedSignaturePropertiesId = other.SignedSignaturePropertiesId;
			this.QualifyingPropertiesId = other.QualifyingPropertiesId;
			this.QualifyingPropertiesObjectId = other.QualifyingPropertiesObjectId;
			this.ClaimedRoleText = other.ClaimedRoleText;
			this.ClaimedRolesXmlText = other.ClaimedRolesXmlText;
			// ExtraSettings and the temporary DOM document are not copied.
			this.FDataObjectFormats.Assign(other.FDataObjectFormats);
			this.FCommitmentTypeIndications.Assign(other.FCommitmentTypeIndications);
			this.FQualifyingPropertiesReferences.Assign(other.FQualifyingPropertiesReferences);
			base.CopyFrom(source);
		}
		
		/// <summary>
		/// The base constructor runs first. The defaults here are canonicalization code 1, level 2
		/// and version 3 with IsVersion4 false, the same values ResetState restores.
		/// </summary>
		public XadesSignatureConfig() : base() {
            this.FTmpXMLDocument = null;
            this.CanonicalizationMethodCode = 1;
            this.InclusiveNamespacesPrefixes = ValueUtilities.Empty();
            this.HmacSigningUsed = false;
            this.KeyName = "";
            this.SignatureId = "";
            this.SignedInfoId = "";
            this.SignatureValueIdText = "";
            this.KeyInfoId = "";
            this.SignatureLevelValue = 2;
            this.XadesVersionValue = 3;
            this.IsVersion4 = false;
            this.SignedPropertiesReferenceId = "";
            this.SignedPropertiesId = "";
            this.SignedSignaturePropertiesId = "";
            this.QualifyingPropertiesId = "";
            this.QualifyingPropertiesObjectId = "";
            this.ClaimedRoleText = "";
            this.ClaimedRolesXmlText = "";
			this.FDataObjectFormats = new SBXMLAdES.TElXMLDataObjectFormatList();
			this.FCommitmentTypeIndications = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
            this.FQualifyingPropertiesReferences = new SBXMLAdES.TElXMLQualifyingPropertiesReferenceList();
            this.ExtraSettings = new ReferenceCollection();
        }
		
        /// <summary>
        /// Frees the three lists, the temporary DOM document and ExtraSettings with the same
        /// object-local ref pattern as the base, then runs the base cleanup.
        /// </summary>
        public override void DisposeManaged() {
			object argo1 = this.FDataObjectFormats;
			ValueUtilities.DisposeAndNull(ref argo1);
			this.FDataObjectFormats = (SBXMLAdES.TElXMLDataObjectFormatList)argo1;
			object argo2 = this.FCommitmentTypeIndications;
			ValueUtilities.DisposeAndNull(ref argo2);
			this.FCommitmentTypeIndications = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)argo2;
			object argo3 = this.FQualifyingPropertiesReferences;
			ValueUtilities.DisposeAndNull(ref argo3);
			this.FQualifyingPropertiesReferences = (SBXMLAdES.TElXMLQualifyingPropertiesReferenceList)argo3;
			object argo4 = this.FTmpXMLDocument;
			ValueUtilities.DisposeAndNull(ref argo4);
			this.FTmpXMLDocument = (SBXMLCore.TElXMLDOMDocument)argo4;
			object argo5 = this.ExtraSettings;
			ValueUtilities.DisposeAndNull(ref argo5);
			this.ExtraSettings = (ReferenceCollection)argo5;
            base.DisposeManaged();
        }

        /// <summary>
        /// The base reset runs first and also clears the chain state. This class then restores its
        /// constructor values and clears the lists in place. XadesVersionValue is set directly
        /// rather than through SetXadesVersion, so IsVersion4 is reset explicitly beside it.
        /// </summary>
        public override void ResetState() {
			base.ResetState();
			CanonicalizationMethodCode = 1;
			InclusiveNamespacesPrefixes = ValueUtilities.Empty();
			HmacSigningUsed = false;
			KeyName = "";
			SignatureId = "";
			SignedInfoId = "";
			SignatureValueIdText = "";
			KeyInfoId = "";
			SignatureLevelValue = 2;
			XadesVersionValue = 3;
			IsVersion4 = false;
			SignedPropertiesReferenceId = "";
			SignedPropertiesId = "";
			SignedSignaturePropertiesId = "";
			QualifyingPropertiesId = "";
			QualifyingPropertiesObjectId = "";
			ClaimedRoleText = "";
			ClaimedRolesXmlText = "";
			this.FDataObjectFormats.Clear();
			this.FCommitmentTypeIndications.Clear();
			this.FQualifyingPropertiesReferences.Clear();
		}
		#endregion

		#region Interface
		#endregion
		
		#region Indexed properties
		#endregion
		
		#region Properties
		/// <summary>
		/// Exposes the index form, not the raw stored code.
		/// </summary>
		[LabelAttribute("XMLCanonicalizationMethod")]
		public int XmlCanonicalizationMethod {
			get {
				XadesSignatureConfig self = this;
				return self.GetCanonicalizationMethod();
			}
			set {
				XadesSignatureConfig self = this;
				self.SetCanonicalizationMethod(value);
			}
		}
		/// <summary>
		/// The setter goes through SetXadesVersion, so IsVersion4 stays in step.
		/// </summary>
		[LabelAttribute("XAdESVersionEnum")]
		public int XAdESVersionEnum {
			get {
				XadesSignatureConfig self = this;
				return self.GetXadesVersion();
			}
			set {
				XadesSignatureConfig self = this;
				self.SetXadesVersion(value);
			}
		}
		/// <summary>
		/// The setter range-checks the value through SetSignatureLevel.
		/// </summary>
		[LabelAttribute("AdESSignatureLevels")]
		public int AdesSignatureLevels {
			get {
				XadesSignatureConfig self = this;
				return self.GetSignatureLevel();
			}
			set {
				XadesSignatureConfig self = this;
				self.SetSignatureLevel(value);
			}
		}
		/// <summary>
		/// Reads and writes the field directly with no conversion; the same value is reachable by
		/// name as SignatureValueID.
		/// </summary>
		public string SignatureValueId {
			get {
				return SignatureValueIdText;
			}
			set {
				SignatureValueIdText = value;
			}
		}
		#endregion
	}
}
