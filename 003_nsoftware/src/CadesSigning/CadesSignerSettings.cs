/*
 * Holds the configuration and the results of CAdES signing and validation, and maps named string
 * settings onto them. Most values live in a CmsSignerState object. The public Get/Set methods and
 * properties read and write its fields, and the certificate-validator callbacks store validity,
 * reason and log text there. GetSetting and SetSetting first let the state handle a name. They
 * then match fixed names to boolean fields or to single bits of the CmsOpt option masks, and pass
 * any other name to the base class. The signing callbacks forward to overridable hooks, and the
 * nested SettingsFactory singleton creates instances and is the factory GetFactory returns.
 */
using System;

namespace CadesSigning
{
	public class CadesSignerSettings : ProviderSettings
	{
		/// <summary>
		/// Backing store for nearly every public setting and result below. It is created in the
		/// constructor and passed through ErrorUtils._0RA in ReleaseResources.
		/// </summary>
		protected internal CmsSignerState State;
		/// <summary>
		/// Boolean switches read and written by name through GetSetting and SetSetting; the
		/// constructor gives each its default.
		/// </summary>
		protected internal bool DeepTimestampCheck, DeepCountersignatureCheck, AllowPartialValidationInfo, SkipTimestampedSignatures;
		protected internal bool ReportInvalidTimestamps, AddSigningCertReference, AddIrrevocableCertReferences, AddAllUsedCertReferences;
		protected internal bool UseArchivalTimestampV3;
		protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeSigningChain;
		protected internal bool UseUndefSize;
		protected internal bool SuppressValuesInC;
		/// <summary>
		/// Log text of the most recent validator run only. The text accumulated across runs is kept
		/// in State and returned by GetValidatorLog.
		/// </summary>
		protected internal string ValidatorLog;
		/// <summary>
		/// Two bit masks for the CmsOpt options. A bit in SetFlags means explicitly on, a bit in
		/// ClearFlags means explicitly off, and a bit in neither means never set. Both start at
		/// zero.
		/// </summary>
		protected internal int SetFlags, ClearFlags;
		protected internal bool ReadCmFlag() { var value = State._Cm; return value; }
		protected internal void SetCmFlag(bool value) { State._Cm = value; }
		/// <summary>
		/// Keeps the two masks disjoint for the bits in index: turning on adds them to SetFlags and
		/// removes them from ClearFlags, and turning off does the reverse. Example: with SetFlags 0
		/// and ClearFlags 0x4, SetOptionFlag(0x4, true) leaves SetFlags 0x4 and ClearFlags 0. A
		/// multi-bit index moves all its bits at once.
		/// </summary>
		protected internal void SetOptionFlag(int index, bool value) { if (value) { SetFlags |= index; ClearFlags &= ~(index); } else { ClearFlags |= index; SetFlags &= ~(index); } }
		/// <summary>
		/// True only when every bit of index is in SetFlags, so an option explicitly cleared and
		/// one never set both read as false. Example: with SetFlags 0x4, TestOptionFlag(0x4) is
		/// true, but TestOptionFlag(0x6) is false because 0x4 &amp; 0x6 is 0x4, not 0x6.
		/// </summary>
		protected internal bool TestOptionFlag(int index) { bool result; if ((SetFlags & index) == index) { result = true; } else if ((ClearFlags & index) == index) { result = false; } else { result = false; } return result; }
		/// <summary>
		/// The state gets the first chance: any name State._PGb accepts is answered by State._GAB
		/// and never reaches the fixed names below. Remaining names are tried in order with
		/// ErrorUtils._akc, and the first match wins. Each boolean is formatted through the
		/// factory's _rsB. The nineteen CmsOpt names each map to one bit from 0x1 to 0x40000 and
		/// read TestOptionFlag, so an option never set reports false. Unmatched names go to
		/// base.GetSetting. The name-to-bit table must stay identical to the one in SetSetting.
		/// </summary>
		protected internal override string GetSetting(string s) { CadesSignerSettings e = this; string result; if (State._PGb(s)) { result = State._GAB(s); } else if (ErrorUtils._akc(s, "IgnoreChainValidationErrors")) { result = GetFactory()._rsB(IgnoreChainValidationErrors); } else if (ErrorUtils._akc(s, "DeepTimestampValidation")) { result = GetFactory()._rsB(DeepTimestampCheck); } else if (ErrorUtils._akc(s, "DeepCountersignatureValidation")) { result = GetFactory()._rsB(DeepCountersignatureCheck); } else if (ErrorUtils._akc(s, "AllowPartialValidationInfo")) { result = GetFactory()._rsB(AllowPartialValidationInfo); } else if (ErrorUtils._akc(s, "SkipValidationTimestampedSignatures")) { result = GetFactory()._rsB(SkipTimestampedSignatures); } else if (ErrorUtils._akc(s, "ReportInvalidTimestamps")) { result = GetFactory()._rsB(ReportInvalidTimestamps); } else if (ErrorUtils._akc(s, "AddReferenceToSigningCert")) { result = GetFactory()._rsB(AddSigningCertReference); } else if (ErrorUtils._akc(s, "AddReferencesToIrrevocableCerts")) { result = GetFactory()._rsB(AddIrrevocableCertReferences); } else if (ErrorUtils._akc(s, "AddReferencesToAllUsedCertsAndRevInfo")) { result = GetFactory()._rsB(AddAllUsedCertReferences); } else if (ErrorUtils._akc(s, "UseArchivalTimestampV3")) { result = GetFactory()._rsB(UseArchivalTimestampV3); } else if (ErrorUtils._akc(s, "CmsOptInsertMessageDigests")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000001)); } else if (ErrorUtils._akc(s, "CmsOptInsertSigningTime")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000002)); } else if (ErrorUtils._akc(s, "CmsOptInsertContentType")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000004)); } else if (ErrorUtils._akc(s, "CmsOptUseGeneralizedTimeFormat")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000008)); } else if (ErrorUtils._akc(s, "CmsOptIncludeCertToMessage")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000010)); } else if (ErrorUtils._akc(s, "CmsOptIncludeCertToAttributes")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000020)); } else if (ErrorUtils._akc(s, "CmsOptImzagerMIMCompatibility")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000040)); } else if (ErrorUtils._akc(s, "CmsOptForceSigningCertificateV2Usage")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000080)); } else if (ErrorUtils._akc(s, "CmsOptAnnexKArchiveTimestampV2Mode")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000100)); } else if (ErrorUtils._akc(s, "CmsOptDigitPADSSCompatibility")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000200)); } else if (ErrorUtils._akc(s, "CmsOptCompareRDNAsStrings")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000400)); } else if (ErrorUtils._akc(s, "CmsOptIgnoreDERReqInArchiveTimestamps")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00000800)); } else if (ErrorUtils._akc(s, "CmsOptSkipEnvContentInfoOnSigArchival")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00001000)); } else if (ErrorUtils._akc(s, "CmsOptUseGenericSigAlgorithmOIDs")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00002000)); } else if (ErrorUtils._akc(s, "CmsOptUsePlainContentForTimestampHashes")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00004000)); } else if (ErrorUtils._akc(s, "CmsOptUseATSHashIndexV1")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00008000)); } else if (ErrorUtils._akc(s, "CmsOptCheckATSHashIndexElements")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00010000)); } else if (ErrorUtils._akc(s, "CmsOptDEREncodeContentForATSv2")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00020000)); } else if (ErrorUtils._akc(s, "CmsOptUseATSHashIndexV3")) { result = GetFactory()._rsB(e.TestOptionFlag(0x00040000)); } else if (ErrorUtils._akc(s, "UseUndefSize")) { result = GetFactory()._rsB(UseUndefSize); } else if (ErrorUtils._akc(s, "SuppressValuesInC")) { result = GetFactory()._rsB(SuppressValuesInC); } else { result = base.GetSetting(s); } return result; }
		/// <summary>
		/// Mirrors GetSetting branch for branch. Names claimed by State._PGb are stored through
		/// State._KHc. Fixed names store the factory's _Nd result for Value in the matching field
		/// or option bit, and any other name goes to base.SetSetting. IgnoreChainValidationErrors
		/// is written through the property, so it lands in State. Example:
		/// "CmsOptInsertSigningTime" calls SetOptionFlag(0x2, ...), and GetSetting reads bit 0x2
		/// back for that name.
		/// </summary>
		protected internal override void SetSetting(string s, string Value) { CadesSignerSettings e = this; if (State._PGb(s)) { State._KHc(s, Value); } else if (ErrorUtils._akc(s, "IgnoreChainValidationErrors")) { IgnoreChainValidationErrors = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "DeepTimestampValidation")) { DeepTimestampCheck = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "DeepCountersignatureValidation")) { DeepCountersignatureCheck = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "AllowPartialValidationInfo")) { AllowPartialValidationInfo = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "SkipValidationTimestampedSignatures")) { SkipTimestampedSignatures = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "ReportInvalidTimestamps")) { ReportInvalidTimestamps = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "AddReferenceToSigningCert")) { AddSigningCertReference = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "AddReferencesToIrrevocableCerts")) { AddIrrevocableCertReferences = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "AddReferencesToAllUsedCertsAndRevInfo")) { AddAllUsedCertReferences = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "UseArchivalTimestampV3")) { UseArchivalTimestampV3 = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "CmsOptInsertMessageDigests")) { e.SetOptionFlag(0x00000001, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptInsertSigningTime")) { e.SetOptionFlag(0x00000002, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptInsertContentType")) { e.SetOptionFlag(0x00000004, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptUseGeneralizedTimeFormat")) { e.SetOptionFlag(0x00000008, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptIncludeCertToMessage")) { e.SetOptionFlag(0x00000010, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptIncludeCertToAttributes")) { e.SetOptionFlag(0x00000020, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptImzagerMIMCompatibility")) { e.SetOptionFlag(0x00000040, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptForceSigningCertificateV2Usage")) { e.SetOptionFlag(0x00000080, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptAnnexKArchiveTimestampV2Mode")) { e.SetOptionFlag(0x00000100, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptDigitPADSSCompatibility")) { e.SetOptionFlag(0x00000200, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptCompareRDNAsStrings")) { e.SetOptionFlag(0x00000400, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptIgnoreDERReqInArchiveTimestamps")) { e.SetOptionFlag(0x00000800, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptSkipEnvContentInfoOnSigArchival")) { e.SetOptionFlag(0x00001000, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptUseGenericSigAlgorithmOIDs")) { e.SetOptionFlag(0x00002000, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptUsePlainContentForTimestampHashes")) { e.SetOptionFlag(0x00004000, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptUseATSHashIndexV1")) { e.SetOptionFlag(0x00008000, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptCheckATSHashIndexElements")) { e.SetOptionFlag(0x00010000, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptDEREncodeContentForATSv2")) { e.SetOptionFlag(0x00020000, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "CmsOptUseATSHashIndexV3")) { e.SetOptionFlag(0x00040000, GetFactory()._Nd(Value)); } else if (ErrorUtils._akc(s, "UseUndefSize")) { UseUndefSize = GetFactory()._Nd(Value); } else if (ErrorUtils._akc(s, "SuppressValuesInC")) { SuppressValuesInC = GetFactory()._Nd(Value); } else { base.SetSetting(s, Value); } }
		/// <summary>
		/// Writes each source attribute's algorithm string, converted with StrToOID, as the key at
		/// index i, and adds its signature bytes to that entry's values. Destination.Count is set
		/// to Source.Count before the writes, which go by index from 0. A null Source leaves
		/// Destination as it is apart from the optional clear. An empty one makes upper -1, so the
		/// i &lt;= upper guard skips the do-while.
		/// </summary>
		protected internal void CopyAttributes(SignatureAttributeList Source, SBPKCS7Utils.TElPKCS7Attributes Destination, bool ClearDestination) { if (ClearDestination) { Destination.Clear(); } if (Source != null) { Destination.Count = Source.Count; var upper = Source.Count - 1; int i = 0; if (i <= upper) { upper++; do { Destination[i] = SBStrUtils.__Global.StrToOID(Source[i].GetAlgorithm()); Destination.get_Values(i).Add(Source[i].GetSignatureBytes()); ++i; } while (!(i == upper)); } } }
		/// <summary>
		/// Reverse of the overload above. Each entry becomes a new Signature2 whose Algorithm is
		/// the OID as a string and whose Signature is only the first value of that entry; further
		/// values are not copied. Items go to Destination._XBB one at a time, in source order.
		/// </summary>
		protected internal void CopyAttributes(SBPKCS7Utils.TElPKCS7Attributes Source, SignatureAttributeList Destination, bool ClearDestination) { if (ClearDestination) { Destination.Clear(); } if (Source != null) { int i = 0; var upper = Source.Count - 1; if (i <= upper) { upper++; do { var attribute = new Signature2(); attribute.Algorithm = SBStrUtils.__Global.OIDToStr(Source[i]); attribute.Signature = Source.get_Values(i)[0]; Destination._XBB(attribute); ++i; } while (!(i == upper)); } } }
		/// <summary>
		/// Runs before a certificate validator starts. It applies the state's validator settings
		/// and attaches the validator to State._WzB. Only after that does it force
		/// LookupCRLByNameIfDPNotPresent on, so this value holds whatever the applied settings
		/// contained. It pairs with the finished callback, which detaches the validator.
		/// </summary>
		protected internal void tsbCAdESCertValidatorPreparedEventCallback(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert) { State.ApplyCertValidatorSettings(CertValidator); State._WzB.Attach(CertValidator); CertValidator.LookupCRLByNameIfDPNotPresent = true; }
		/// <summary>
		/// Runs when a validator finishes. It appends that validator's log to State._jPc, so the
		/// text accumulates across runs, while ValidatorLog is overwritten with this run's log
		/// alone. Validity and Reason are converted through AlgorithmMapper into the state fields
		/// that ChainValidity and ValidationResult read. The validator is detached last, after its
		/// log has been read.
		/// </summary>
		protected internal void tsbCAdESCertValidatorFinishedEventCallback(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason) { State._jPc = State._jPc + CertValidator.InternalLogger.Log.Text; State._7Eb = AlgorithmMapper.ConvertCertificateValidity(Validity); State._OTB = AlgorithmMapper._Tib(Reason); ValidatorLog = CertValidator.InternalLogger.Log.Text; State._WzB.Detach(CertValidator); }
		/// <summary>
		/// Narrows Sender to a signature processor, or to null when it is any other type, and
		/// forwards to the overridable ProcessorBeforeSign; overrides must accept a null Proc.
		/// </summary>
		protected internal void tsbCAdESBeforeSignEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain) { SBCAdES.TElCAdESSignatureProcessor processor; if (Sender is SBCAdES.TElCAdESSignatureProcessor) { processor = Sender as SBCAdES.TElCAdESSignatureProcessor; } else { processor = null; } ProcessorBeforeSign(processor, Signature, Cert, Chain); }
		/// <summary>
		/// Same narrowing as the before-sign callback, forwarding to
		/// ProcessorBeforeAddValidationTimestamp.
		/// </summary>
		protected internal void tsbCAdESBeforeAddValidationTimestampEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCMS.TSBCMSTimestampType TimestampType, SBTSPClient.TElCustomTSPClient TSPClient) { SBCAdES.TElCAdESSignatureProcessor processor; if (Sender is SBCAdES.TElCAdESSignatureProcessor) { processor = Sender as SBCAdES.TElCAdESSignatureProcessor; } else { processor = null; } ProcessorBeforeAddValidationTimestamp(processor, Signature, TimestampType, TSPClient); }
		/// <summary>
		/// Empty here; an overriding class adds its own work before a signature is produced or a
		/// validation timestamp is added.
		/// </summary>
		protected internal virtual void ProcessorBeforeSign(SBCAdES.TElCAdESSignatureProcessor Proc, SBCMS.TElCMSSignature Signature, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain) { }
		protected internal virtual void ProcessorBeforeAddValidationTimestamp(SBCAdES.TElCAdESSignatureProcessor Proc, SBCMS.TElCMSSignature Signature, SBCMS.TSBCMSTimestampType TimestampType, SBTSPClient.TElCustomTSPClient TSPClient) { }
		/// <summary>
		/// Empty hooks with no behaviour in this class; a subclass supplies it by overriding.
		/// </summary>
		protected internal virtual void OnBoolArrayOption(string name, bool[] values) { }
		protected internal virtual void OnBinaryOption(string name, string value, string extra, byte[] data, bool[] flags) { }
		protected internal virtual void OnStringOption(string value) { }
		protected internal virtual void OnStringPairOption(string name, string value) { }
		/// <summary>
		/// These switches start on: deep timestamp and countersignature validation, skipping
		/// timestamped signatures, reporting invalid timestamps, archival timestamp v3 and
		/// UseUndefSize. Partial validation info, the three certificate-reference options and
		/// SuppressValuesInC start off. Both option masks start at zero, so every CmsOpt setting
		/// reads false until SetSetting turns it on.
		/// </summary>
		public CadesSignerSettings(object owner, object parent) : base(owner, parent) { State = new CmsSignerState(); State._HiA = false; DeepTimestampCheck = true; DeepCountersignatureCheck = true; AllowPartialValidationInfo = false; SkipTimestampedSignatures = true; ReportInvalidTimestamps = true; AddSigningCertReference = false; AddIrrevocableCertReferences = false; AddAllUsedCertReferences = false; UseArchivalTimestampV3 = true; FNativeSigningChain = new SBCustomCertStorage.TElMemoryCertStorage(null); UseUndefSize = true; SuppressValuesInC = false; SetFlags = 0; ClearFlags = 0; ComponentRegistry._vlc()._TMB(); }
		/// <summary>
		/// Each owned object goes through ErrorUtils._0RA by reference, and whatever it leaves in
		/// the reference is written back to the field. The signing chain and the state are handled
		/// before base.ReleaseResources runs.
		/// </summary>
		public override void ReleaseResources() { object OH = FNativeSigningChain; ErrorUtils._0RA(ref OH); FNativeSigningChain = (SBCustomCertStorage.TElMemoryCertStorage)OH; OH = State; ErrorUtils._0RA(ref OH); State = (CmsSignerState)OH; base.ReleaseResources(); }
		public static void RegisterDefaultProvider() { RegisterProvider(CadesSignerSettings.SettingsFactory.Instance10); }
		public static void UnregisterDefaultProvider() { UnregisterProvider(CadesSignerSettings.SettingsFactory.Instance10); }
		/// <summary>
		/// These accessor pairs hold no data of their own: each reads or writes one field of State,
		/// so the values go wherever the State object goes.
		/// </summary>
		public int GetValidationLevel() { var Value = State._ZB; return Value; }
		public void SetValidationLevel(int Value) { State._ZB = Value; }
		public bool GetIgnoreChainErrors() { var Value = State._fdc; return Value; }
		public void SetIgnoreChainErrors(bool Value) { State._fdc = Value; }
		public bool GetExtendedValidation() { var Value = State._boA; return Value; }
		public void SetExtendedValidation(bool Value) { State._boA = Value; }
		public CertificateCollection GetSigningList() { var Value = State._jOB; return Value; }
		public void SetSigningList(CertificateCollection Value) { State._jOB = Value; }
		public CertificateCollection GetTimestampList() { var Value = State._HHb; return Value; }
		public void SetTimestampList(CertificateCollection Value) { State._HHb = Value; }
		public CertificateCollection GetArchiveList() { var Value = State._TiB; return Value; }
		public void SetArchiveList(CertificateCollection Value) { State._TiB = Value; }
		public ChainSettings GetValidatorSettings() { var Value = State._hLb; return Value; }
		public void SetValidatorSettings(ChainSettings Value) { State._hLb = Value; }
		public CipherNode GetRevocationSettings() { var Value = State._0p; return Value; }
		public void SetRevocationSettings(CipherNode Value) { State._0p = Value; }
		public int GetValidationTimeout() { var Value = State._tOA; return Value; }
		public void SetValidationTimeout(int Value) { State._tOA = Value; }
		/// <summary>
		/// Returns the log accumulated over the finished validators, not the single-run
		/// ValidatorLog field.
		/// </summary>
		public string GetValidatorLog() { var Value = State._jPc; return Value; }
		/// <summary>
		/// Both this value and the next are written by the validator-finished callback, from the
		/// converted Validity and Reason.
		/// </summary>
		public int GetChainValidity() { var Value = State._7Eb; return Value; }
		public int GetValidationResult() { var Value = State._OTB; return Value; }
		public ChainValidityResult GetSignerInfo() { var Value = State._1Hc; return Value; }
		public LoggerInfo GetLoggerInfo() { var Value = State._wBc; return Value; }
		public TlsOptions GetValidatorOptions() { var Value = State._V6B; return Value; }
		public CertificateCollection GetOutputList() { var Value = State._BOA; return Value; }
		public void SetOutputList(CertificateCollection Value) { State._BOA = Value; }
		public CertificateCollection GetFinalList() { var Value = State._xtb; return Value; }
		/// <summary>
		/// The properties wrap the Get/Set methods above; those without a setter expose results
		/// kept in State.
		/// </summary>
		public int ValidationLevel { get { CadesSignerSettings m = this; var Value = m.GetValidationLevel(); return Value; } set { CadesSignerSettings m = this; m.SetValidationLevel(value); } }
		/// <summary>
		/// GetSetting and SetSetting use this property for the IgnoreChainValidationErrors name, so
		/// that setting is stored in State.
		/// </summary>
		public bool IgnoreChainValidationErrors { get { CadesSignerSettings m = this; var Value = m.GetIgnoreChainErrors(); return Value; } set { CadesSignerSettings m = this; m.SetIgnoreChainErrors(value); } }
		public bool ExtendedValidation { get { CadesSignerSettings m = this; var Value = m.GetExtendedValidation(); return Value; } set { CadesSignerSettings m = this; m.SetExtendedValidation(value); } }
		public CertificateCollection SigningList { get { CadesSignerSettings m = this; var Value = m.GetSigningList(); return Value; } set { CadesSignerSettings m = this; m.SetSigningList(value); } }
		public CertificateCollection TimestampList { get { CadesSignerSettings m = this; var Value = m.GetTimestampList(); return Value; } set { CadesSignerSettings m = this; m.SetTimestampList(value); } }
		public CertificateCollection ArchiveList { get { CadesSignerSettings m = this; var Value = m.GetArchiveList(); return Value; } set { CadesSignerSettings m = this; m.SetArchiveList(value); } }
		public ChainSettings ValidatorSettingsProperty { get { CadesSignerSettings m = this; var Value = m.GetValidatorSettings(); return Value; } set { CadesSignerSettings m = this; m.SetValidatorSettings(value); } }
		public CipherNode RevocationSettingsProperty { get { CadesSignerSettings m = this; var Value = m.GetRevocationSettings(); return Value; } set { CadesSignerSettings m = this; m.SetRevocationSettings(value); } }
		public int ValidationTimeout { get { CadesSignerSettings m = this; var Value = m.GetValidationTimeout(); return Value; } set { CadesSignerSettings m = this; m.SetValidationTimeout(value); } }
		public string ValidatorLogText { get { CadesSignerSettings m = this; var Value = m.GetValidatorLog(); return Value; } }
		[ElementName("ChainValidity")]
		public int ChainValidity { get { CadesSignerSettings m = this; var Value = m.GetChainValidity(); return Value; } }
		public int ValidationResult { get { CadesSignerSettings m = this; var Value = m.GetValidationResult(); return Value; } }
		public ChainValidityResult SignerInfoProperty { get { CadesSignerSettings m = this; var Value = m.GetSignerInfo(); return Value; } }
		public LoggerInfo LoggerInfoProperty { get { CadesSignerSettings m = this; var Value = m.GetLoggerInfo(); return Value; } }
		public TlsOptions ValidatorOptionsProperty { get { CadesSignerSettings m = this; var Value = m.GetValidatorOptions(); return Value; } }
		public CertificateCollection OutputList { get { CadesSignerSettings m = this; var Value = m.GetOutputList(); return Value; } set { CadesSignerSettings m = this; m.SetOutputList(value); } }
		public CertificateCollection FinalList { get { CadesSignerSettings m = this; var Value = m.GetFinalList(); return Value; } }
		/// <summary>
		/// Supplies the factory whose _rsB and _Nd GetSetting and SetSetting use for every boolean
		/// setting.
		/// </summary>
		public override ComponentHost.ValueConverter GetFactory() { return CadesSignerSettings.SettingsFactory.Instance10; }
		/// <summary>
		/// The factory argument is not read; the call activates
		/// ProviderSettings.SettingsFactory.Instance, and UnregisterProvider deactivates that same
		/// instance.
		/// </summary>
		public static void RegisterProvider(ComponentHost.ValueConverter factory) { ProviderSettings.SettingsFactory.Instance.Activate(); }
		public static void UnregisterProvider(ComponentHost.ValueConverter factory) { ProviderSettings.SettingsFactory.Instance.Deactivate(); }
		/// <summary>
		/// Singleton factory: the static constructor creates Instance10 once and the constructor is
		/// protected. CreateInstance builds a new settings object for the given owner and parent.
		/// </summary>
		public class SettingsFactory : ProviderSettings.SettingsFactory
		{
			public static readonly CadesSignerSettings.SettingsFactory Instance10;
			protected internal SettingsFactory() { }
			static SettingsFactory() { Instance10 = new CadesSignerSettings.SettingsFactory(); }
			public override Type GetManagedType() { return typeof(CadesSignerSettings); }
			public override object CreateInstance(object owner, object parent) { return new CadesSignerSettings(owner, parent); }
			/// <summary>
			/// Activate and Deactivate route back to the static RegisterProvider and
			/// UnregisterProvider, passing this factory.
			/// </summary>
			public override void Activate() { CadesSignerSettings.RegisterProvider(this); }
			public override void Deactivate() { CadesSignerSettings.UnregisterProvider(this); }
		}
	}
}
