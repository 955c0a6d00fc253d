/*
 * Holds the settings and the validation outcome of one signature. These cover identifying text,
 * raw data, signature policy attributes, dates, validity codes, and the certificates, CRLs and
 * OCSP responses gathered while a chain was checked. Settings are reached through typed properties
 * or by name through HasConfigProperty, GetConfigProperty and SetConfigProperty, which subclasses
 * extend before deferring here. UpdateChainValidationResult folds a certificate validator's
 * outcome into the stored state and derives OverallValid from it. The constructor, ResetState and
 * ResetChainState write the same defaults, so a new field needs a default in each, and CopyFrom
 * and DisposeManaged must cover it too.
 */
using System;
using SBCustomCertStorage;
using SBCRLStorage;
using SBPDFSecurity;
using SBCMSUtils;
using SBStrUtils;

namespace Core {
	/// <summary>
	/// Base settings and result holder for a signature. Cloning goes through CopyFrom and cleanup
	/// through DisposeManaged; subclasses override both and chain back to these versions.
	/// </summary>
	public class SignatureConfig : CloneableItem {
		#region Declarations
		/// <summary>
		/// Optional validation session, null after construction; neither CopyFrom nor ResetState
		/// touches it. When it is set, UpdateChainValidationResult offers it the collected
		/// certificates and lets it decide the final completeness check.
		/// </summary>
		protected internal ValidationSession Validator = null;
		protected internal string BaseUri; // String
		protected internal string Uri2; // String
		/// <summary>
		/// Starts at -1 in the constructor and in ResetState; no method of this class changes it
		/// afterwards.
		/// </summary>
		protected internal int ResultCode; // Integer
		protected internal string Reference; // String
		protected internal byte[] Data2; // ByteArray
		protected internal byte[] Payload; // ByteArray
		protected internal string Label2; // String
		/// <summary>
		/// Converted chain validity code written by UpdateChainValidationResult, 3 by default; only
		/// 0 and 1 count as an acceptable chain when OverallValid is computed.
		/// </summary>
		protected internal int ChainValidityResult; // Integer
		protected internal int ReasonCode; // Integer
		/// <summary>
		/// Must be 0 for OverallValid to become true. UpdateChainValidationResult reads it but does
		/// not set it, and the defaults put it at 1.
		/// </summary>
		protected internal int SignatureValidityState; // Integer
		protected internal int StatusCode; // Integer
		protected internal string LogText; // String
		protected internal DateTime CreationDate; // DateTime
		protected internal DateTime ValidFrom; // DateTime
		protected internal DateTime ValidTo; // DateTime
		protected internal bool ChainValidFlag; // Boolean
		protected internal bool SignatureValidFlag; // Boolean
		/// <summary>
		/// Combined verdict, false by default and after ResetChainState; set by
		/// UpdateChainValidationResult.
		/// </summary>
		protected internal bool OverallValid; // Boolean
		protected internal byte[] SignedDataBytes; // ByteArray
		protected internal string DigestAlgorithmName; // String
		/// <summary>
		/// Reached by name as UsePSS or PSSUsed; no typed property of this class exposes it.
		/// </summary>
		protected internal bool PssUsed; // Boolean
		protected internal string ProductionPlaceText; // String
		/// <summary>
		/// Policy hash as bytes; the SigPolicyHash property converts it to and from text.
		/// </summary>
		protected internal byte[] PolicyHashBytes; // ByteArray
		protected internal string PolicyHashAlgorithmName; // String
		protected internal string SigPolicyIdentifier; // String
		protected internal string SigPolicyUriText; // String
		protected internal string PolicyDescriptionText; // String
		protected internal string PolicyExplicitText; // String
		protected internal int[] PolicyNoticeNumbers; // IntegerArray
		protected internal string PolicyUnOrganization; // String
		/// <summary>
		/// Identifier lists handed, together with the three Used lists, to
		/// Validator.ContainsAllRequired; this class only ever resizes them to length 0.
		/// </summary>
		protected internal int[] ChainCertificateIds; // IntegerArray
		protected internal int[] CrlIds; // IntegerArray
		protected internal int[] OcspIds; // IntegerArray
		/// <summary>
		/// Certificates, CRLs and OCSP responses gathered from the certificate validator. They are
		/// owned by this object, created in the constructor, cleared by ResetChainState and
		/// disposed by DisposeManaged.
		/// </summary>
		protected internal CertificateList2 UsedCertificates = null;
		protected internal CrlList UsedCrls = null;
		protected internal OcspResponseList UsedOcspResponses = null;
		#endregion

		#region Event dispatchers
		#endregion

		#region Virtual methods
		/// <summary>
		/// Each layer of the form !(A) ? B : true evaluates to A || B, so the nesting is a flat
		/// case-insensitive OR over the names, tested from the innermost UsePSS outward with
		/// short-circuit. For example "sigpolicyuri" fails the earlier tests and matches
		/// SigPolicyURI, giving true; a name in none of the tests gives false.
		/// </summary>
		protected internal virtual bool HasConfigProperty(string name) {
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
																		!ValueUtilities.EqualsIgnoreCase(name, "UsePSS") ? ValueUtilities.EqualsIgnoreCase(name, "PSSUsed") : true
																	) ? ValueUtilities.EqualsIgnoreCase(name, "ProductionPlace") : true
																) ? ValueUtilities.EqualsIgnoreCase(name, "SigPolicyID") : true
															) ? ValueUtilities.EqualsIgnoreCase(name, "SigPolicyDescription") : true
														) ? ValueUtilities.EqualsIgnoreCase(name, "SigPolicyHash") : true
													) ? ValueUtilities.EqualsIgnoreCase(name, "SigPolicyHashAlgorithm") : true
												) ? ValueUtilities.EqualsIgnoreCase(name, "SigPolicyURI") : true
											) ? ValueUtilities.EqualsIgnoreCase(name, "SigPolicyExplicitText") : true
										) ? ValueUtilities.EqualsIgnoreCase(name, "SigPolicyNoticeNumbers") : true
									) ? ValueUtilities.EqualsIgnoreCase(name, "SigPolicyNoticeOrganization") : true
								) ? ValueUtilities.EqualsIgnoreCase(name, "PolicyExplicitText") : true
							) ? ValueUtilities.EqualsIgnoreCase(name, "PolicyUNNumbers") : true
						) ? ValueUtilities.EqualsIgnoreCase(name, "PolicyUNOrganization") : true;
			return result;
		}
		
		/// <summary>
		/// Finds the field by case-insensitive name and renders it as text through the default
		/// ValueConverter. Several settings accept two names, each pair written as !A ? B : true,
		/// meaning A or B. A name with no branch goes to ThrowError, and the null default is
		/// returned only if that call comes back.
		/// </summary>
		protected internal virtual string GetConfigProperty(string name) {
			string result = default(string);  // String
			// UsePSS and PSSUsed are two names for the same flag.
			if (!ValueUtilities.EqualsIgnoreCase(name, "UsePSS") ? ValueUtilities.EqualsIgnoreCase(name, "PSSUsed") : true) {
				result = ComponentBase.ValueConverter.Default.FormatBool(PssUsed);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ProductionPlace")) {
				result = ComponentBase.ValueConverter.Default.FormatString(ProductionPlaceText);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SigPolicyID")) {
				result = ComponentBase.ValueConverter.Default.FormatString(SigPolicyIdentifier);
			} else if (!ValueUtilities.EqualsIgnoreCase(name, "SigPolicyDescription") ? ValueUtilities.EqualsIgnoreCase(name, "PolicyDescription") : true) {
				result = ComponentBase.ValueConverter.Default.FormatString(PolicyDescriptionText);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SigPolicyHash")) {
				// The policy hash is the one byte-valued setting here, so it goes through
				// FormatBytes.
				result = ComponentBase.ValueConverter.Default.FormatBytes(PolicyHashBytes);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SigPolicyHashAlgorithm")) {
				result = ComponentBase.ValueConverter.Default.FormatString(PolicyHashAlgorithmName);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SigPolicyURI")) {
				result = ComponentBase.ValueConverter.Default.FormatString(SigPolicyUriText);
			} else if (!ValueUtilities.EqualsIgnoreCase(name, "SigPolicyExplicitText") ? ValueUtilities.EqualsIgnoreCase(name, "PolicyExplicitText") : true) {
				result = ComponentBase.ValueConverter.Default.FormatString(PolicyExplicitText);
			} else if (!ValueUtilities.EqualsIgnoreCase(name, "SigPolicyNoticeNumbers") ? ValueUtilities.EqualsIgnoreCase(name, "PolicyUNNumbers") : true) {
				// Notice numbers are an int array and are rendered through FormatIntArray.
				result = ComponentBase.ValueConverter.Default.FormatIntArray(PolicyNoticeNumbers);
			} else if (!ValueUtilities.EqualsIgnoreCase(name, "SigPolicyNoticeOrganization") ? ValueUtilities.EqualsIgnoreCase(name, "PolicyUNOrganization") : true) {
				result = ComponentBase.ValueConverter.Default.FormatString(PolicyUnOrganization);
			} else {
				ValueUtilities.ThrowError("Unknown config property name: " + name);
			}
			return result;
		}
		/// <summary>
		/// Matches GetConfigProperty branch for branch, with the same names and aliases, and parses
		/// the text into each field's type. Flags go through ParseBoolValue, the hash through
		/// ParseBytesValue, number lists through ParseIntArrayValueOr and plain text through
		/// FormatRaw.
		/// </summary>
		protected internal virtual void SetConfigProperty(string name, string value) {
			if (!ValueUtilities.EqualsIgnoreCase(name, "UsePSS") ? ValueUtilities.EqualsIgnoreCase(name, "PSSUsed") : true) {
				PssUsed = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ProductionPlace")) {
				ProductionPlaceText = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SigPolicyID")) {
				SigPolicyIdentifier = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (!ValueUtilities.EqualsIgnoreCase(name, "SigPolicyDescription") ? ValueUtilities.EqualsIgnoreCase(name, "PolicyDescription") : true) {
				PolicyDescriptionText = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SigPolicyHash")) {
				PolicyHashBytes = ComponentBase.ValueConverter.Default.ParseBytesValue(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SigPolicyHashAlgorithm")) {
				// Unlike the other text settings, the algorithm name passes through
				// CheckHashAlgorithm before it is stored, the same check SetSigPolicyHashAlgorithm
				// applies.
				PolicyHashAlgorithmName = TspHelpers.CheckHashAlgorithm(ComponentBase.ValueConverter.Default.FormatRaw(value));
			} else if (ValueUtilities.EqualsIgnoreCase(name, "SigPolicyURI")) {
				SigPolicyUriText = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (!ValueUtilities.EqualsIgnoreCase(name, "SigPolicyExplicitText") ? ValueUtilities.EqualsIgnoreCase(name, "PolicyExplicitText") : true) {
				PolicyExplicitText = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else if (!ValueUtilities.EqualsIgnoreCase(name, "SigPolicyNoticeNumbers") ? ValueUtilities.EqualsIgnoreCase(name, "PolicyUNNumbers") : true) {
				// An empty int array is supplied as the parser's fallback value.
				PolicyNoticeNumbers = ComponentBase.ValueConverter.Default.ParseIntArrayValueOr(value, new int[0]);
			} else if (!ValueUtilities.EqualsIgnoreCase(name, "SigPolicyNoticeOrganization") ? ValueUtilities.EqualsIgnoreCase(name, "PolicyUNOrganization") : true) {
				PolicyUnOrganization = ComponentBase.ValueConverter.Default.FormatRaw(value);
			} else {
				ValueUtilities.ThrowError("Unknown config property name: " + name);
			}
		}
		/// <summary>
		/// Rejects a source that is not a SignatureConfig through ThrowInvalidObjectType before
		/// casting. It then copies settings and results field by field and finishes with the base
		/// copy.
		/// </summary>
		public override void CopyFrom(CloneableItem source) {
			if (!(source is SignatureConfig)) ValueUtilities.ThrowInvalidObjectType();
			SignatureConfig other = source as SignatureConfig;
			this.BaseUri = other.BaseUri;
			this.Uri2 = other.Uri2;
			this.ResultCode = other.ResultCode;
			this.Reference = other.Reference;
			// Data2, Payload and SignedDataBytes pass through CloneBytes.
			this.Data2 = ValueUtilities.CloneBytes(other.Data2);
			this.Payload = ValueUtilities.CloneBytes(other.Payload);
			this.Label2 = other.Label2;
			this.ChainValidityResult = other.ChainValidityResult;
			this.ReasonCode = other.ReasonCode;
			this.SignatureValidityState = other.SignatureValidityState;
			this.StatusCode = other.StatusCode;
			this.LogText = other.LogText;
			this.CreationDate = other.CreationDate;
			this.ValidFrom = other.ValidFrom;
			this.ValidTo = other.ValidTo;
			this.ChainValidFlag = other.ChainValidFlag;
			this.SignatureValidFlag = other.SignatureValidFlag;
			this.OverallValid = other.OverallValid;
			this.SignedDataBytes = ValueUtilities.CloneBytes(other.SignedDataBytes);
			this.DigestAlgorithmName = other.DigestAlgorithmName;
			this.PssUsed = other.PssUsed;
			this.ProductionPlaceText = other.ProductionPlaceText;
			// PolicyHashBytes here and PolicyNoticeNumbers below are assigned directly, so after
			// the copy both objects refer to the same two arrays.
			this.PolicyHashBytes = other.PolicyHashBytes;
			this.PolicyHashAlgorithmName = other.PolicyHashAlgorithmName;
			this.SigPolicyIdentifier = other.SigPolicyIdentifier;
			this.SigPolicyUriText = other.SigPolicyUriText;
			this.PolicyDescriptionText = other.PolicyDescriptionText;
			this.PolicyExplicitText = other.PolicyExplicitText;
			this.PolicyNoticeNumbers = other.PolicyNoticeNumbers;
			this.PolicyUnOrganization = other.PolicyUnOrganization;
			// Validator, the three Used lists and the identifier arrays are left as they were; the
			// base part is copied last.
			base.CopyFrom(source);
		}
		#endregion

		#region Interface
		/// <summary>
		/// Joins Uri2 with BaseUri through JoinWithSeparator. BaseUri has no public setter in this
		/// class, so only the Uri part can be changed from outside.
		/// </summary>
		public string GetFullUri() {
			string result = TspHelpers.JoinWithSeparator(Uri2, BaseUri);
			return result;
		}
		public string GetUri() {
			string result = Uri2;
			return result;
		}
		public void SetUri(string value) {
			Uri2 = value;
		}
		public string GetReference() {
			string result = Reference;
			return result;
		}
		public byte[] GetData() {
			byte[] result = Data2;
			return result;
		}
		public byte[] GetPayload() {
			byte[] result = Payload;
			return result;
		}
		public string GetLabel() {
			string result = Label2;
			return result;
		}
		public int GetReasonCode() {
			int result = ReasonCode;
			return result;
		}
		public int GetChainValidityResult() {
			int result = ChainValidityResult;
			return result;
		}
		public int GetSignatureValidityState() {
			int result = SignatureValidityState;
			return result;
		}
		public int GetStatusCode() {
			int result = StatusCode;
			return result;
		}
		public string GetLog() {
			string result = LogText;
			return result;
		}
		/// <summary>
		/// Dates are stored as DateTime and turned into text through FormatDateTime on every read.
		/// </summary>
		public string GetCreationDateText() {
			string result = ValueUtilities.FormatDateTime(CreationDate);
			return result;
		}
		/// <summary>
		/// Parses the text with ParseDateTime, so the stored value is a DateTime rather than the
		/// given string.
		/// </summary>
		public void SetCreationDate(string value) {
			CreationDate = ValueUtilities.ParseDateTime(value);
		}
		public string GetValidFromText() {
			string result = ValueUtilities.FormatDateTime(ValidFrom);
			return result;
		}
		public string GetValidToText() {
			string result = ValueUtilities.FormatDateTime(ValidTo);
			return result;
		}
		public bool ReadChainValidFlag() {
			bool result = ChainValidFlag;
			return result;
		}
		public bool ReadSignatureValidFlag() {
			bool result = SignatureValidFlag;
			return result;
		}
		public bool ReadOverallValid() {
			bool result = OverallValid;
			return result;
		}
		public byte[] GetSignedDataBytes() {
			byte[] result = SignedDataBytes;
			return result;
		}
		public string GetDigestAlgorithm() {
			string result = DigestAlgorithmName;
			return result;
		}
		/// <summary>
		/// Null or empty input restores the SHA256 default without reaching CheckHashAlgorithm; for
		/// example SetDigestAlgorithm("") leaves DigestAlgorithmName as "SHA256". Any other value
		/// goes through CheckHashAlgorithm.
		/// </summary>
		public void SetDigestAlgorithm(string value) {
			if (ValueUtilities.IsNullOrEmptyString(value)) {
				DigestAlgorithmName = "SHA256";
			}
			else {
				DigestAlgorithmName = TspHelpers.CheckHashAlgorithm(value);
			}
		}
		public string GetProductionPlace() {
			string result = ProductionPlaceText;
			return result;
		}
		public void SetProductionPlace(string value) {
			ProductionPlaceText = value;
		}
		public string GetSigPolicyHashText() {
			// A null hash array is passed with length 0, so the conversion is never asked for the
			// Length of null.
			string result = ValueUtilities._k8b(PolicyHashBytes, 0, (PolicyHashBytes != null ? PolicyHashBytes.Length : 0));
			return result;
		}
		/// <summary>
		/// Decodes the text into bytes with DecodeBinaryValue; the getter above renders the stored
		/// bytes back as text.
		/// </summary>
		public void SetSigPolicyHash(string value) {
			PolicyHashBytes = TspHelpers.DecodeBinaryValue(value);
		}
		public string GetSigPolicyHashAlgorithm() {
			string result = PolicyHashAlgorithmName;
			return result;
		}
		public void SetSigPolicyHashAlgorithm(string value) {
			// Unlike SetDigestAlgorithm, there is no empty-value fallback here; every value goes
			// to CheckHashAlgorithm.
			PolicyHashAlgorithmName = TspHelpers.CheckHashAlgorithm(value);
		}
		public string GetSigPolicyId() {
			string result = SigPolicyIdentifier;
			return result;
		}
		public void SetSigPolicyId(string value) {
			SigPolicyIdentifier = value;
		}
		public string GetSigPolicyUri() {
			string result = SigPolicyUriText;
			return result;
		}
		public void SetSigPolicyUri(string value) {
			SigPolicyUriText = value;
		}

		/// <summary>
		/// Sets every field to its starting value. ResetState together with ResetChainState
		/// restores the same values later, except that they clear the three Used lists instead of
		/// creating new ones and leave Validator as it is.
		/// </summary>
		public SignatureConfig() : base() {
            this.Validator = null;
            this.BaseUri = "";
            this.Uri2 = "";
            this.ResultCode = -1;
            this.Reference = "";
            this.Data2 = ValueUtilities.EmptyBytes();
            this.Payload = ValueUtilities.EmptyBytes();
            this.Label2 = "";
            this.ChainValidityResult = 3;
            this.ReasonCode = 0;
            this.SignatureValidityState = 1;
            this.StatusCode = 0;
            this.LogText = "";
            this.CreationDate = ValueUtilities.ZeroDate();
            this.ValidFrom = ValueUtilities.ZeroDate();
            this.ValidTo = ValueUtilities.ZeroDate();
            this.ChainValidFlag = false;
            this.SignatureValidFlag = false;
            this.OverallValid = false;
            this.SignedDataBytes = ValueUtilities.EmptyBytes();
            this.DigestAlgorithmName = "SHA256";
            this.PssUsed = false;
            this.ProductionPlaceText = "";
            this.PolicyHashBytes = ValueUtilities.EmptyBytes();
            this.PolicyHashAlgorithmName = "";
            this.SigPolicyIdentifier = "";
            this.SigPolicyUriText = "";
            this.PolicyDescriptionText = "";
            this.PolicyExplicitText = "";
            this.PolicyNoticeNumbers = new int[0];
            this.PolicyUnOrganization = "";
            this.UsedCertificates = new CertificateList2();
            this.UsedCrls = new CrlList();
            this.UsedOcspResponses = new OcspResponseList();
            // The identifier arrays are still unset here; ResizeInts gives each of them length 0.
            this.ChainCertificateIds = ValueUtilities.ResizeInts(this.ChainCertificateIds, 0);
            this.CrlIds = ValueUtilities.ResizeInts(this.CrlIds, 0);
            this.OcspIds = ValueUtilities.ResizeInts(this.OcspIds, 0);
        }
		
        /// <summary>
        /// Each owned list passes through an object-typed local, because a ref argument must match
        /// the parameter type exactly. The cast back stores whatever DisposeAndNull leaves in that
        /// local. The base cleanup runs last.
        /// </summary>
        public override void DisposeManaged() {
            this.ChainCertificateIds = ValueUtilities.ResizeInts(this.ChainCertificateIds, 0);
            this.CrlIds = ValueUtilities.ResizeInts(this.CrlIds, 0);
            this.OcspIds = ValueUtilities.ResizeInts(this.OcspIds, 0);
			object argo1 = this.UsedCertificates;
			ValueUtilities.DisposeAndNull(ref argo1);
			this.UsedCertificates = (CertificateList2)argo1;
			object argo2 = this.UsedCrls;
			ValueUtilities.DisposeAndNull(ref argo2);
			this.UsedCrls = (CrlList)argo2;
			object argo3 = this.UsedOcspResponses;
			ValueUtilities.DisposeAndNull(ref argo3);
			this.UsedOcspResponses = (OcspResponseList)argo3;
            base.DisposeManaged();
        }

        /// <summary>
        /// Virtual so that subclasses can reset their own settings after calling this. It restores
        /// the constructor values of the configuration and result fields, then ResetChainState
        /// clears the validation outcome and the collected items.
        /// </summary>
        public virtual void ResetState() {
			SignatureConfig self = this;
				self.BaseUri = "";
				self.Uri2 = "";
				self.ResultCode = -1;
				self.Reference = "";
				self.Data2 = ValueUtilities.EmptyBytes();
				self.Payload = ValueUtilities.EmptyBytes();
				self.Label2 = "";
				self.CreationDate = ValueUtilities.ZeroDate();
				self.ValidFrom = ValueUtilities.ZeroDate();
				self.ValidTo = ValueUtilities.ZeroDate();
				self.ChainValidFlag = false;
				self.SignatureValidFlag = false;
				self.SignedDataBytes = ValueUtilities.EmptyBytes();
				self.DigestAlgorithmName = "SHA256";
				self.PssUsed = false;
				self.ProductionPlaceText = "";
				self.PolicyHashBytes = ValueUtilities.EmptyBytes();
				self.PolicyHashAlgorithmName = "";
				self.SigPolicyIdentifier = "";
				self.SigPolicyUriText = "";
				self.PolicyDescriptionText = "";
				self.PolicyExplicitText = "";
				self.PolicyNoticeNumbers = new int[0];
				self.PolicyUnOrganization = "";
				self.ChainCertificateIds = ValueUtilities.ResizeInts(self.ChainCertificateIds, 0);
				self.CrlIds = ValueUtilities.ResizeInts(self.CrlIds, 0);
				self.OcspIds = ValueUtilities.ResizeInts(self.OcspIds, 0);
			self.ResetChainState();
		}
        /// <summary>
        /// Clears only what UpdateChainValidationResult accumulates or derives, so a chain can be
        /// validated again without losing the signature's settings. It calls Clear on the three
        /// Used lists, so those lists must exist, as they do after the constructor.
        /// </summary>
        public void ResetChainState() {
			this.LogText = "";
			this.ChainValidityResult = 3;
			this.ReasonCode = 0;
			this.SignatureValidityState = 1;
			this.StatusCode = 0;
			this.OverallValid = false;
            this.UsedCertificates.Clear();
            this.UsedCrls.Clear();
            this.UsedOcspResponses.Clear();
		}
		
		/// <summary>
		/// Records one validator run. It stores the converted validity and reason, appends the
		/// validator's log and copies its used items, offers the certificates to Validator when
		/// trusted-list checking is on, and then computes OverallValid in up to two stages.
		/// Repeated calls append to LogText rather than replace it.
		/// </summary>
		public void UpdateChainValidationResult(SBCertValidator.TElX509CertificateValidator ACertValidator, SBX509.TSBCertificateValidity AValidity, int AReason) {
			this.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(AValidity);
			this.ReasonCode = CryptoHelpers.PassThroughInt(AReason);
			// A null validator skips the log and item copying, but the checks below still run on
			// whatever the lists already hold.
			if (StreamUtils.IsNotNull(ACertValidator)) {
				// The CRLF separator is added only when there is already log text, so the first
				// entry has no leading line break; "A" followed by "B" gives "A\r\nB".
				if (!ValueUtilities.IsNullOrEmptyString(this.LogText)) {
					this.LogText += "\r\n";
				}
				this.LogText += ACertValidator.InternalLogger.Log.Text;
				ACertValidator.InternalLogger.Reset();
				StorageCopier.CopyCertificates((SBCustomCertStorage.TElCustomCertStorage)(ACertValidator.UsedCertificates), this.UsedCertificates, false);
				StorageCopier.CopyCRLs((SBCRLStorage.TElCustomCRLStorage)(ACertValidator.UsedCRLs), this.UsedCrls, false, false);
				StorageCopier.CopyOCSPs(ACertValidator.UsedOCSPResponses, this.UsedOcspResponses, false, false);
			}
			// With a session that has TrustedListCheck on, every certificate in UsedCertificates
			// is passed to AddEmbeddedCertificate, including any that earlier calls left in the
			// list.
			if (StreamUtils.IsNotNull(this.Validator) && this.Validator.TrustedListCheck) {
				int _i;
				int _to;
			    _to = this.UsedCertificates.Count - 1;
				// The do-while guarded by _i <= _to visits indexes 0 to Count-1. With Count 0, _to
				// is -1 and the body never runs.
				_i = 0; if (_i <= _to) do {
					this.Validator.AddEmbeddedCertificate(this.UsedCertificates.GetItem2(_i));
					_i = _i + 1;
				} while (_i != _to + 1);
			}
			// The first stage accepts only SignatureValidityState 0 with ChainValidityResult 0 or
			// 1. With the default state of 1 the result is false; with state 0 and chain result 1
			// it is true, and the checks below decide.
			this.OverallValid = (
						this.SignatureValidityState == 0 && (
							this.ChainValidityResult == 0 || 
							this.ChainValidityResult == 1
						)
					);
			// A failed first stage is final; the completeness checks can only turn true into
			// false.
			if (!this.OverallValid)
				return;
			// With a session, ContainsAllRequired decides completeness from the collected items
			// and the three identifier arrays.
			if (StreamUtils.IsNotNull(this.Validator)) {
				this.OverallValid = this.Validator.ContainsAllRequired(this.UsedCertificates, this.ChainCertificateIds, this.UsedCrls, this.CrlIds, this.UsedOcspResponses, this.OcspIds);
			} else {
				// Without a session, every certificate, CRL and OCSP response must report source 1
				// or 2, and the first item with any other value sets OverallValid false and
				// returns. For example, two certificates with origins 1 and 2 followed by a CRL
				// with source 3 end at that CRL.
				int _i;
				int _to;
			    _to = this.UsedCertificates.Count - 1;
				_i = 0; if (_i <= _to) do {
					if (this.UsedCertificates.GetItem2(_i).SourceOrigin != 1 && this.UsedCertificates.GetItem2(_i).SourceOrigin != 2) {
					    this.OverallValid = false;
					    return;
					}
					_i = _i + 1;
				} while (_i != _to + 1);
			    _to = this.UsedCrls.Count - 1;
				_i = 0; if (_i <= _to) do {
					if (this.UsedCrls.GetCrl(_i).Source != 1 && this.UsedCrls.GetCrl(_i).Source != 2) {
						this.OverallValid = false;
						return;
					}
					_i = _i + 1;
				} while (_i != _to + 1);
			    _to = this.UsedOcspResponses.Count - 1;
				_i = 0; if (_i <= _to) do {
					if (this.UsedOcspResponses.GetResponse(_i).GetSource() != 1 && this.UsedOcspResponses.GetResponse(_i).GetSource() != 2) {
						this.OverallValid = false;
						return;
					}
					_i = _i + 1;
				} while (_i != _to + 1);
			}
		}
		
		#endregion
		
		#region Indexed properties
		#endregion

		#region Properties
		/// <summary>
		/// Read-only; the value is built by GetFullUri on each read.
		/// </summary>
		public string FullUri {
			get {
				SignatureConfig self = this;
				return self.GetFullUri();
			}
		}
		public string Uri {
			get {
				SignatureConfig self = this;
				return self.GetUri();
			}
			set {
				SignatureConfig self = this;
				self.SetUri(value);
			}
		}
		/// <summary>
		/// Read-only, like Data, Payload2 and Label below; these values have no public setter in
		/// this class.
		/// </summary>
		public string Reference2 {
			get {
				SignatureConfig self = this;
				return self.GetReference();
			}
		}
		public byte[] Data {
			get {
				SignatureConfig self = this;
				return self.GetData();
			}
		}
		public byte[] Payload2 {
			get {
				SignatureConfig self = this;
				return self.GetPayload();
			}
		}
		public string Label {
			get {
				SignatureConfig self = this;
				return self.GetLabel();
			}
		}
		/// <summary>
		/// Raw code stored by UpdateChainValidationResult, 3 until the first call or after
		/// ResetChainState.
		/// </summary>
		[LabelAttribute("ChainValidity")]
		public int ChainValidity {
			get {
				SignatureConfig self = this;
				return self.GetChainValidityResult();
			}
		}
		public int ValidityReason {
			get {
				SignatureConfig self = this;
				return self.GetReasonCode();
			}
		}
		/// <summary>
		/// Read-only here. It is 1 by default, and no method of this class sets it to anything
		/// else.
		/// </summary>
		[LabelAttribute("SignatureValidity")]
		public int SignatureValidity {
			get {
				SignatureConfig self = this;
				return self.GetSignatureValidityState();
			}
		}
		public int Status {
			get {
				SignatureConfig self = this;
				return self.GetStatusCode();
			}
		}
		public string Log {
			get {
				SignatureConfig self = this;
				return self.GetLog();
			}
		}
		/// <summary>
		/// The getter formats the stored DateTime and the setter parses the text.
		/// </summary>
		public string CreationDateText {
			get {
				SignatureConfig self = this;
				return self.GetCreationDateText();
			}
			set {
				SignatureConfig self = this;
				self.SetCreationDate(value);
			}
		}
		public string ValidFromText {
			get {
				SignatureConfig self = this;
				return self.GetValidFromText();
			}
		}
		public string ValidToText {
			get {
				SignatureConfig self = this;
				return self.GetValidToText();
			}
		}
		public bool IsChainValid {
			get {
				SignatureConfig self = this;
				return self.ReadChainValidFlag();
			}
		}
		public bool IsSignatureValid {
			get {
				SignatureConfig self = this;
				return self.ReadSignatureValidFlag();
			}
		}
		/// <summary>
		/// True only after UpdateChainValidationResult accepted the signature state and chain
		/// result and the completeness checks passed.
		/// </summary>
		public bool IsValid {
			get {
				SignatureConfig self = this;
				return self.ReadOverallValid();
			}
		}
		public byte[] SignedData {
			get {
				SignatureConfig self = this;
				return self.GetSignedDataBytes();
			}
		}
		/// <summary>
		/// Setting null or empty restores SHA256.
		/// </summary>
		public string DigestAlgorithm {
			get {
				SignatureConfig self = this;
				return self.GetDigestAlgorithm();
			}
			set {
				SignatureConfig self = this;
				self.SetDigestAlgorithm(value);
			}
		}
		public string ProductionPlace {
			get {
				SignatureConfig self = this;
				return self.GetProductionPlace();
			}
			set {
				SignatureConfig self = this;
				self.SetProductionPlace(value);
			}
		}
		/// <summary>
		/// Text form of PolicyHashBytes, decoded on set and converted back to text on every get.
		/// </summary>
		public string SigPolicyHash {
			get {
				SignatureConfig self = this;
				return self.GetSigPolicyHashText();
			}
			set {
				SignatureConfig self = this;
				self.SetSigPolicyHash(value);
			}
		}
		/// <summary>
		/// The setter validates the name through CheckHashAlgorithm.
		/// </summary>
		public string SigPolicyHashAlgorithm {
			get {
				SignatureConfig self = this;
				return self.GetSigPolicyHashAlgorithm();
			}
			set {
				SignatureConfig self = this;
				self.SetSigPolicyHashAlgorithm(value);
			}
		}
		public string SigPolicyId {
			get {
				SignatureConfig self = this;
				return self.GetSigPolicyId();
			}
			set {
				SignatureConfig self = this;
				self.SetSigPolicyId(value);
			}
		}
		public string SigPolicyUri {
			get {
				SignatureConfig self = this;
				return self.GetSigPolicyUri();
			}
			set {
				SignatureConfig self = this;
				self.SetSigPolicyUri(value);
			}
		}
		#endregion
	}
}
