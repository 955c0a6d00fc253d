/*
 * Holds the configuration for X.509 certificate validation. This includes owned lists of trusted,
 * blocked and known certificates, CRLs and OCSP responses, matching native in-memory storages,
 * option flags, cache-age numbers and three helper stores that are wrapped in a
 * CertValidatorBinding. The constructor creates every owned object and then calls ResetDefaults.
 * List contents reach the native storages only through CopyAllStores or the per-kind Copy methods.
 * ApplyCertValidatorSettings then hands those native storages and the flags to a validator.
 * GetSetting, SetSetting and IsKnownSetting expose a named subset of the options as strings, and
 * DisposeManaged releases every owned object.
 */
namespace Core {

using System;

public class CertValidationSettings : DisposableBase {
	/// <summary>
	/// Each list kind has a pair of fields. The owned collection is created once in the
	/// constructor. The Active reference either points at that owned collection or is null after
	/// null was assigned through the public property. The public getters return the Active
	/// reference, so a caller who clears a list by assigning null gets null back, not an empty
	/// list.
	/// </summary>
	protected internal CertificateList2 TrustedCertCollection;
	protected internal CertificateList2 ActiveTrustedCerts;
	protected internal CertificateList2 BlockedCertCollection;
	protected internal CertificateList2 ActiveBlockedCerts;
	protected internal CertificateList2 KnownCertCollection;
	protected internal CertificateList2 ActiveKnownCerts;
	/// <summary>
	/// CRLs and OCSP responses follow the same owned-collection and Active-reference pairing as the
	/// certificate lists above.
	/// </summary>
	protected internal CrlList CrlCollection;
	protected internal CrlList ActiveCrls;
	protected internal OcspResponseList OcspCollection;
	protected internal OcspResponseList ActiveOcsps;
	/// <summary>
	/// These native storages are what ApplyCertValidatorSettings passes to the validator. They are
	/// filled from the owned collections by CopyAllStores and the Copy methods, and emptied by
	/// ResetDefaults and ClearStores.
	/// </summary>
	protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeTrustedCertificates;
	protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeBlockedCertificates;
	protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeKnownCertificates;
	protected internal SBCRLStorage.TElMemoryCRLStorage FNativeKnownCRLs;
	protected internal SBOCSPStorage.TElOCSPResponseStorage FNativeKnownOCSPs;
	protected internal int GracePeriodValue;
	/// <summary>
	/// ResetDefaults sets this to 1. It is passed unchanged as the first option to
	/// CryptoHelpers.ApplySettings.
	/// </summary>
	protected internal int ValidationModeValue;
	/// <summary>
	/// Only the value 1 selects a preference for complete CRLs in ApplyCertValidatorSettings. Zero
	/// and every other value select delta CRLs.
	/// </summary>
	protected internal int DeltaCrlPreferenceValue;
	protected internal bool PartialChainAllowedValue;
	protected internal bool ForceCompleteChainValue;
	/// <summary>
	/// When this is true, ApplyCertValidatorSettings passes true in place of RequireFullChainValue.
	/// </summary>
	protected internal bool TolerateMinorChainIssuesValue;
	protected internal bool RequireFullChainValue;
	protected internal bool UseSystemCertificatesValue;
	protected internal bool IgnoreSystemTrustValue;
	protected internal bool UseMicrosoftCtlValue;
	protected internal bool UseEnvStoragesValue;
	protected internal bool EvaluateSystemTrustValue;
	protected internal bool EvaluateSystemTrustSslValue;
	protected internal bool EvaluateSelfSignedTrustValue;
	protected internal bool ImplicitlyTrustSelfSignedValue;
	protected internal bool IgnoreOcspNoCheckValue;
	protected internal bool PromoteLongOcspValue;
	protected internal bool CheckValidityPeriodValue;
	protected internal bool ForceCompleteTrustedValue;
	protected internal bool UseValidationCacheValue;
	protected internal bool IgnoreChainLoopsValue;
	protected internal bool DislikeOpenEndedOcspValue;
	/// <summary>
	/// These six cache numbers all default to 0. ApplyCertValidatorSettings copies them one by one
	/// to the validator's cached CRL and OCSP properties. They can also be read and written
	/// together as the single RevocationCacheAgePolicy string.
	/// </summary>
	protected internal int CrlOverlapTimeValue;
	protected internal int OcspOverlapTimeValue;
	protected internal int CrlMaxAgeValue;
	protected internal int OcspMaxAgeValue;
	protected internal int CrlMaxAgeRatioValue;
	protected internal int OcspMaxAgeRatioValue;
	/// <summary>
	/// The constructor creates these three stores once. ResetDefaults resets them in place rather
	/// than replacing them, so the CertValidatorBinding and any HTTP client configured through
	/// ApplyHTTPClientSettings share the same instances.
	/// </summary>
	protected internal ProxyOptions ValidationCacheStore;
	protected internal SocketSettingsStore RevocationCacheStore;
	protected internal TlsSettingsData NetworkSettingsStore;
	/// <summary>
	/// This is null only while the constructor runs up to ResetDefaults, and again after
	/// DisposeManaged. The chain-related names in GetSetting, SetSetting and IsKnownSetting work
	/// only while it is non-null.
	/// </summary>
	protected internal CertValidatorBinding ChainStateStore;
	/// <summary>
	/// These three values default to 3, 0 and the empty string. ResetLabel and ResetDefaults both
	/// restore them.
	/// </summary>
	protected internal int ChainDepthLimitValue;
	protected internal int ExtraChainFlagsValue;
	protected internal string ConfigLabelValue;
	/// <summary>
	/// The setter copies the given list's items into the owned collection instead of keeping the
	/// caller's object, so later changes to the caller's list do not reach these settings. Passing
	/// null empties the owned collection and makes the getter return null. A later non-null
	/// assignment points the Active reference back at the owned collection.
	/// </summary>
	protected internal void SetBlockedCerts(CertificateList2 value) {
		// Comparing references turns assigning the getter's own result back into a no-op, so
		// CopyFrom is never asked to copy the owned collection into itself.
		if (value != this.ActiveBlockedCerts) {
			if (StreamUtils.IsNotNull(value)) {
				this.BlockedCertCollection.CopyFrom(value);
				this.ActiveBlockedCerts = this.BlockedCertCollection;
			} else {
				this.BlockedCertCollection.Clear();
				this.ActiveBlockedCerts = null;
			}
		}
	}
	/// <summary>
	/// Uses the same copy-or-clear rule as SetBlockedCerts, applied to the known-certificate
	/// collection.
	/// </summary>
	protected internal void SetKnownCerts(CertificateList2 value) {
		if (value != this.ActiveKnownCerts) {
			if (StreamUtils.IsNotNull(value)) {
				this.KnownCertCollection.CopyFrom(value);
				this.ActiveKnownCerts = this.KnownCertCollection;
			} else {
				this.KnownCertCollection.Clear();
				this.ActiveKnownCerts = null;
			}
		}
	}
	/// <summary>
	/// Uses the same copy-or-clear rule, applied to the owned CRL list.
	/// </summary>
	protected internal void SetKnownCrls(CrlList value) {
		if (value != this.ActiveCrls) {
			if (StreamUtils.IsNotNull(value)) {
				this.CrlCollection.CopyFrom(value);
				this.ActiveCrls = this.CrlCollection;
			} else {
				this.CrlCollection.Clear();
				this.ActiveCrls = null;
			}
		}
	}
	/// <summary>
	/// Uses the same copy-or-clear rule, applied to the owned OCSP response list.
	/// </summary>
	protected internal void SetKnownOcsps(OcspResponseList value) {
		if (value != this.ActiveOcsps) {
			if (StreamUtils.IsNotNull(value)) {
				this.OcspCollection.CopyFrom(value);
				this.ActiveOcsps = this.OcspCollection;
			} else {
				this.OcspCollection.Clear();
				this.ActiveOcsps = null;
			}
		}
	}
	/// <summary>
	/// Uses the same copy-or-clear rule, applied to the trusted-certificate collection.
	/// </summary>
	protected internal void SetTrustedCerts(CertificateList2 value) {
		if (value != this.ActiveTrustedCerts) {
			if (StreamUtils.IsNotNull(value)) {
				this.TrustedCertCollection.CopyFrom(value);
				this.ActiveTrustedCerts = this.TrustedCertCollection;
			} else {
				this.TrustedCertCollection.Clear();
				this.ActiveTrustedCerts = null;
			}
		}
	}
	/// <summary>
	/// The order is required. Every collection, native storage and helper store must exist before
	/// ResetDefaults runs, because ResetDefaults clears each of them and builds the
	/// CertValidatorBinding from the three stores. Setting ChainStateStore to null first means the
	/// disposal step inside ResetDefaults has nothing to release on this first call.
	/// </summary>
	public CertValidationSettings() {
		CertValidationSettings settings = this;
		this.TrustedCertCollection = new CertificateList2();
		this.BlockedCertCollection = new CertificateList2();
		this.KnownCertCollection = new CertificateList2();
		this.CrlCollection = new CrlList();
		this.OcspCollection = new OcspResponseList();
		this.ActiveTrustedCerts = this.TrustedCertCollection;
		this.ActiveBlockedCerts = this.BlockedCertCollection;
		this.ActiveKnownCerts = this.KnownCertCollection;
		this.ActiveCrls = this.CrlCollection;
		this.ActiveOcsps = this.OcspCollection;
		this.FNativeTrustedCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
		this.FNativeBlockedCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
		this.FNativeKnownCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
		this.FNativeKnownCRLs = new SBCRLStorage.TElMemoryCRLStorage();
		this.FNativeKnownOCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
		this.ValidationCacheStore = new ProxyOptions();
		this.RevocationCacheStore = new SocketSettingsStore();
		this.NetworkSettingsStore = new TlsSettingsData();
		this.ChainStateStore = null;
		settings.ResetDefaults();
	}
	/// <summary>
	/// The binding is released first, before the stores it was built over are disposed. The Active
	/// references are nulled afterwards because they alias the owned collections that were just
	/// disposed. The base class's DisposeManaged is called last.
	/// </summary>
	public override void DisposeManaged() {
		Object item;
		// DisposeAndNull takes its argument as a ref Object. Each field is therefore routed
		// through the shared temporary and then cast back, so the result DisposeAndNull leaves in
		// the temporary is written into the typed field.
		item = this.ChainStateStore; ValueUtilities.DisposeAndNull(ref item); this.ChainStateStore = (CertValidatorBinding) item;
		item = this.FNativeTrustedCertificates; ValueUtilities.DisposeAndNull(ref item); this.FNativeTrustedCertificates = (SBCustomCertStorage.TElMemoryCertStorage) item;
		item = this.FNativeBlockedCertificates; ValueUtilities.DisposeAndNull(ref item); this.FNativeBlockedCertificates = (SBCustomCertStorage.TElMemoryCertStorage) item;
		item = this.FNativeKnownCertificates; ValueUtilities.DisposeAndNull(ref item); this.FNativeKnownCertificates = (SBCustomCertStorage.TElMemoryCertStorage) item;
		item = this.FNativeKnownCRLs; ValueUtilities.DisposeAndNull(ref item); this.FNativeKnownCRLs = (SBCRLStorage.TElMemoryCRLStorage) item;
		item = this.FNativeKnownOCSPs; ValueUtilities.DisposeAndNull(ref item); this.FNativeKnownOCSPs = (SBOCSPStorage.TElOCSPResponseStorage) item;
		item = this.TrustedCertCollection; ValueUtilities.DisposeAndNull(ref item); this.TrustedCertCollection = (CertificateList2) item;
		item = this.BlockedCertCollection; ValueUtilities.DisposeAndNull(ref item); this.BlockedCertCollection = (CertificateList2) item;
		item = this.KnownCertCollection; ValueUtilities.DisposeAndNull(ref item); this.KnownCertCollection = (CertificateList2) item;
		item = this.CrlCollection; ValueUtilities.DisposeAndNull(ref item); this.CrlCollection = (CrlList) item;
		item = this.OcspCollection; ValueUtilities.DisposeAndNull(ref item); this.OcspCollection = (OcspResponseList) item;
		// Clearing these keeps the getters from handing out references to disposed collections.
		this.ActiveTrustedCerts = null;
		this.ActiveBlockedCerts = null;
		this.ActiveKnownCerts = null;
		this.ActiveCrls = null;
		this.ActiveOcsps = null;
		item = this.ValidationCacheStore; ValueUtilities.DisposeAndNull(ref item); this.ValidationCacheStore = (ProxyOptions) item;
		item = this.RevocationCacheStore; ValueUtilities.DisposeAndNull(ref item); this.RevocationCacheStore = (SocketSettingsStore) item;
		item = this.NetworkSettingsStore; ValueUtilities.DisposeAndNull(ref item); this.NetworkSettingsStore = (TlsSettingsData) item;
		base.DisposeManaged();
	}
	/// <summary>
	/// This empties the owned collections and native storages in place but leaves the Active
	/// references as they were. A list that was set to null still reads as null after a reset. It
	/// also rebuilds the chain binding and writes every option field back to its default.
	/// </summary>
	public void ResetDefaults() {
		this.TrustedCertCollection.Clear();
		this.BlockedCertCollection.Clear();
		this.KnownCertCollection.Clear();
		this.CrlCollection.Clear();
		this.OcspCollection.Clear();
		this.FNativeTrustedCertificates.Clear();
		this.FNativeBlockedCertificates.Clear();
		this.FNativeKnownCertificates.Clear();
		this.FNativeKnownCRLs.Clear();
		this.FNativeKnownOCSPs.Clear();
		this.ValidationCacheStore.ResetDefaults();
		this.RevocationCacheStore.ResetDefaults();
		this.NetworkSettingsStore.ResetToDefaults();
		// The previous binding is disposed before a new one is built over the same three stores
		// and this object. A ChainState reference obtained before the reset therefore points to a
		// disposed binding.
		Object item = this.ChainStateStore; ValueUtilities.DisposeAndNull(ref item); this.ChainStateStore = (CertValidatorBinding) item;
		this.ChainStateStore = new CertValidatorBinding(this.RevocationCacheStore, this.ValidationCacheStore, this.NetworkSettingsStore, this);
		// Defaults: ValidationMode is 1 and ChainDepthLimit is 3. ForceCompleteChainValidation,
		// UseSystemCertificates, EvaluateSystemTrustForSSL,
		// EvaluateSystemTrustForSelfSignedCertificates, CheckValidityPeriodForTrusted,
		// ForceCompleteChainValidationForTrusted and UseValidationCache are true. Every other flag
		// is false, and every other number is 0.
		this.GracePeriodValue = 0;
		this.ValidationModeValue = 1;
		this.DeltaCrlPreferenceValue = 0;
		this.PartialChainAllowedValue = false;
		this.ForceCompleteChainValue = true;
		this.TolerateMinorChainIssuesValue = false;
		this.RequireFullChainValue = false;
		this.UseSystemCertificatesValue = true;
		this.IgnoreSystemTrustValue = false;
		this.UseMicrosoftCtlValue = false;
		this.UseEnvStoragesValue = false;
		this.EvaluateSystemTrustValue = false;
		this.EvaluateSystemTrustSslValue = true;
		this.EvaluateSelfSignedTrustValue = true;
		this.ImplicitlyTrustSelfSignedValue = false;
		this.IgnoreOcspNoCheckValue = false;
		this.PromoteLongOcspValue = false;
		this.CheckValidityPeriodValue = true;
		this.ForceCompleteTrustedValue = true;
		this.IgnoreChainLoopsValue = false;
		this.DislikeOpenEndedOcspValue = false;
		this.CrlOverlapTimeValue = 0;
		this.OcspOverlapTimeValue = 0;
		this.CrlMaxAgeValue = 0;
		this.OcspMaxAgeValue = 0;
		this.CrlMaxAgeRatioValue = 0;
		this.OcspMaxAgeRatioValue = 0;
		this.ChainDepthLimitValue = 3;
		this.ExtraChainFlagsValue = 0;
		this.ConfigLabelValue = "";
		this.UseValidationCacheValue = true;
	}
	/// <summary>
	/// The validator receives the native storages, not the owned lists. Edits made through
	/// TrustedCertificates, KnownCRLs and the other list properties therefore reach it only after
	/// CopyAllStores or the matching Copy method. The third ApplySettings argument combines two
	/// flags. If TolerateMinorChainIssues is true, it is true. Otherwise it equals
	/// RequireFullChain, so false and false gives false, and false and true gives true. The options
	/// after ApplySettings are assigned directly to validator properties.
	/// </summary>
	public void ApplyCertValidatorSettings(SBCertValidator.TElX509CertificateValidator CertValidator) {
		CryptoHelpers.ApplySettings(CertValidator, this.ValidationModeValue, this.PartialChainAllowedValue, (!this.TolerateMinorChainIssuesValue) ? this.RequireFullChainValue : true, this.GracePeriodValue, this.UseSystemCertificatesValue, this.IgnoreSystemTrustValue, this.UseMicrosoftCtlValue, this.FNativeTrustedCertificates, this.FNativeKnownCertificates, this.FNativeKnownCRLs, this.FNativeKnownOCSPs, this.FNativeBlockedCertificates, this.NetworkSettingsStore.UseSessionResumption, this.NetworkSettingsStore.AuxiliaryText, this.NetworkSettingsStore.HandshakeTimeout);
		CertValidator.ImplicitlyTrustSelfSignedCertificates = this.ImplicitlyTrustSelfSignedValue;
		CertValidator.IgnoreOCSPNoCheckExtension = this.IgnoreOcspNoCheckValue;
		CertValidator.PromoteLongOCSPResponses = this.PromoteLongOcspValue;
		CertValidator.CheckValidityPeriodForTrusted = this.CheckValidityPeriodValue;
		CertValidator.ForceCompleteChainValidationForTrusted = this.ForceCompleteTrustedValue;
		CertValidator.CacheValidationResults = this.UseValidationCacheValue;
		CertValidator.CachedCRLOverlapTime = this.CrlOverlapTimeValue;
		CertValidator.CachedOCSPResponseOverlapTime = this.OcspOverlapTimeValue;
		CertValidator.CachedCRLMaxAge = this.CrlMaxAgeValue;
		CertValidator.CachedOCSPResponseMaxAge = this.OcspMaxAgeValue;
		CertValidator.CachedCRLMaxAgeRatio = this.CrlMaxAgeRatioValue;
		CertValidator.CachedOCSPResponseMaxAgeRatio = this.OcspMaxAgeRatioValue;
		CertValidator.IgnoreChainLoops = this.IgnoreChainLoopsValue;
		CertValidator.DislikeOpenEndedOCSPs = this.DislikeOpenEndedOcspValue;
		CertValidator.UseEnvStorages = this.UseEnvStoragesValue;
		// DeltaCrlPreferenceValue 1 maps to dcpPreferCompleteCRL. The default value 0 and any
		// other number, such as 2 or -1, map to dcpPreferDeltaCRL.
		switch (this.DeltaCrlPreferenceValue) {
			case 1: CertValidator.DeltaCRLPreference = SBCertValidator.TSBDeltaCRLPreference.dcpPreferCompleteCRL; break;
			default: CertValidator.DeltaCRLPreference = SBCertValidator.TSBDeltaCRLPreference.dcpPreferDeltaCRL; break;
		}
		CertValidator.EvaluateSystemTrust = this.EvaluateSystemTrustValue;
		CertValidator.EvaluateSystemTrustForSSL = this.EvaluateSystemTrustSslValue;
		CertValidator.EvaluateSystemTrustForSelfSignedCertificates = this.EvaluateSelfSignedTrustValue;
	}
	/// <summary>
	/// This passes the same three shared stores the chain binding uses, so a reset done through
	/// ResetDefaults applies to both.
	/// </summary>
	public void ApplyHTTPClientSettings(SBHTTPSClient.TElHTTPSClient Client) {
		HttpProxyConfigurator.ApplySettings(Client, this.RevocationCacheStore, this.ValidationCacheStore, this.NetworkSettingsStore);
	}
	/// <summary>
	/// Names are compared case-insensitively. There are 26 general option names, and the chain of
	/// conditional expressions stops at the first match. The 8 chain-related names are recognised
	/// only while ChainState is non-null. Of those 8, SetSetting accepts only ChainInterimResult
	/// and ChainInterimDetails for writing, even though all 8 are reported as known here.
	/// </summary>
	public virtual bool IsKnownSetting(string name) {
		CertValidationSettings settings = this;
		bool known = ValueUtilities.EqualsIgnoreCase(name, "GracePeriod") ? true : ValueUtilities.EqualsIgnoreCase(name, "DeltaCRLPreference") ? true : ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidation") ? true : ValueUtilities.EqualsIgnoreCase(name, "TolerateMinorChainIssues") ? true : ValueUtilities.EqualsIgnoreCase(name, "UseSystemCertificates") ? true : ValueUtilities.EqualsIgnoreCase(name, "IgnoreSystemTrust") ? true : ValueUtilities.EqualsIgnoreCase(name, "UseMicrosoftCTL") ? true : ValueUtilities.EqualsIgnoreCase(name, "UseEnvStorages") ? true : ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrust") ? true : ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSSL") ? true : ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSelfSignedCertificates") ? true : ValueUtilities.EqualsIgnoreCase(name, "ImplicitlyTrustSelfSignedCertificates") ? true : ValueUtilities.EqualsIgnoreCase(name, "IgnoreOCSPNoCheckExtension") ? true : ValueUtilities.EqualsIgnoreCase(name, "PromoteLongOCSPResponses") ? true : ValueUtilities.EqualsIgnoreCase(name, "CheckValidityPeriodForTrusted") ? true : ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidationForTrusted") ? true : ValueUtilities.EqualsIgnoreCase(name, "UseValidationCache") ? true : ValueUtilities.EqualsIgnoreCase(name, "RevocationCacheAgePolicy") ? true : ValueUtilities.EqualsIgnoreCase(name, "CachedCRLOverlapTime") ? true : ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseOverlapTime") ? true : ValueUtilities.EqualsIgnoreCase(name, "CachedCRLMaxAge") ? true : ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseMaxAge") ? true : ValueUtilities.EqualsIgnoreCase(name, "CachedCRLMaxAgeRatio") ? true : ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseMaxAgeRatio") ? true : ValueUtilities.EqualsIgnoreCase(name, "IgnoreChainLoops") ? true : ValueUtilities.EqualsIgnoreCase(name, "DislikeOpenEndedOCSPs");
		// The chain names are consulted only when no general name matched, which mirrors the
		// branch order in GetSetting and SetSetting.
		if (!known && StreamUtils.IsNotNull(settings.ChainState)) {
			known = ValueUtilities.EqualsIgnoreCase(name, "ChainInterimResult") ? true : ValueUtilities.EqualsIgnoreCase(name, "ChainInterimDetails") ? true : ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCert") ? true : ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCACert") ? true : ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCRLSize") ? true : ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCRL") ? true : ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentOCSP") ? true : ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentOCSPSigner");
		}
		return known;
	}
	/// <summary>
	/// Matches names case-insensitively in the same order as IsKnownSetting. Integer options are
	/// formatted with FormatLong and booleans with FormatBool. Chain certificates, CRLs and OCSP
	/// responses are encoded through the CryptoHelpers EncodeConfig methods. A name that matches
	/// nothing, or a chain name read while ChainState is null, goes to ThrowError with the name in
	/// the message.
	/// </summary>
	public virtual string GetSetting(string name) {
		CertValidationSettings settings = this;
		string result = default;
		if (ValueUtilities.EqualsIgnoreCase(name, "GracePeriod")) {
			result = ComponentBase.ValueConverter.Default.FormatLong(settings.GracePeriod);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "DeltaCRLPreference")) {
			result = ComponentBase.ValueConverter.Default.FormatLong(settings.DeltaCRLPreference);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidation")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.ForceCompleteChainValidation);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "TolerateMinorChainIssues")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.TolerateMinorChainIssues);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "UseSystemCertificates")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.UseSystemCertificates);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreSystemTrust")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.IgnoreSystemTrust);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "UseMicrosoftCTL")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.UseMicrosoftCTL);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "UseEnvStorages")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.UseEnvStorages);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrust")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.EvaluateSystemTrust);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSSL")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.EvaluateSystemTrustForSSL);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSelfSignedCertificates")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.EvaluateSystemTrustForSelfSignedCertificates);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ImplicitlyTrustSelfSignedCertificates")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.ImplicitlyTrustSelfSignedCertificates);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreOCSPNoCheckExtension")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.IgnoreOCSPNoCheckExtension);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "PromoteLongOCSPResponses")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.PromoteLongOCSPResponses);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CheckValidityPeriodForTrusted")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.CheckValidityPeriodForTrusted);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidationForTrusted")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.ForceCompleteChainValidationForTrusted);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "UseValidationCache")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.UseValidationCache);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "RevocationCacheAgePolicy")) {
			// The policy string is built from six leading zeros followed by the CRL max age, ratio
			// and overlap time, then the OCSP max age, ratio and overlap time.
			// ApplyRevocationCacheAgePolicy parses with the same argument layout, so setting the
			// string read from here writes the same six fields.
			result = ComponentBase.ValueConverter.Default.FormatString(CryptoHelpers.FormatRevocationCachePolicy(0, 0, 0, 0, 0, 0, settings.CrlMaxAgeValue, settings.CrlMaxAgeRatioValue, settings.CrlOverlapTimeValue, settings.OcspMaxAgeValue, settings.OcspMaxAgeRatioValue, settings.OcspOverlapTimeValue));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLOverlapTime")) {
			result = ComponentBase.ValueConverter.Default.FormatLong(settings.CachedCRLOverlapTime);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseOverlapTime")) {
			result = ComponentBase.ValueConverter.Default.FormatLong(settings.CachedOCSPResponseOverlapTime);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLMaxAge")) {
			result = ComponentBase.ValueConverter.Default.FormatLong(settings.CachedCRLMaxAge);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseMaxAge")) {
			result = ComponentBase.ValueConverter.Default.FormatLong(settings.CachedOCSPResponseMaxAge);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLMaxAgeRatio")) {
			result = ComponentBase.ValueConverter.Default.FormatLong(settings.CachedCRLMaxAgeRatio);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseMaxAgeRatio")) {
			result = ComponentBase.ValueConverter.Default.FormatLong(settings.CachedOCSPResponseMaxAgeRatio);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreChainLoops")) {
			// IgnoreChainLoops and DislikeOpenEndedOCSPs have no public property in this class, so
			// their backing fields are read directly.
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.IgnoreChainLoopsValue);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "DislikeOpenEndedOCSPs")) {
			result = ComponentBase.ValueConverter.Default.FormatBool(settings.DislikeOpenEndedOcspValue);
		} else if (StreamUtils.IsNotNull(settings.ChainState)) {
			if (ValueUtilities.EqualsIgnoreCase(name, "ChainInterimResult")) {
				result = ComponentBase.ValueConverter.Default.FormatLong(settings.ChainState.CertificateValidity);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ChainInterimDetails")) {
				result = ComponentBase.ValueConverter.Default.FormatLong(settings.ChainState.ValidationReason);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCert")) {
				result = ComponentBase.ValueConverter.Default.FormatString(CryptoHelpers.EncodeConfigCert(settings.ChainState.ChainCurrentCert));
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCACert")) {
				result = ComponentBase.ValueConverter.Default.FormatString(CryptoHelpers.EncodeConfigCert(settings.ChainState.ChainCurrentCACert));
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCRLSize")) {
				result = ComponentBase.ValueConverter.Default.FormatLong(settings.ChainState.ChainCurrentCRL.CRLSize);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentCRL")) {
				result = ComponentBase.ValueConverter.Default.FormatString(CryptoHelpers.EncodeConfigCRL(settings.ChainState.ChainCurrentCRL));
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentOCSP")) {
				result = ComponentBase.ValueConverter.Default.FormatString(CryptoHelpers.EncodeConfigOCSP(settings.ChainState.ChainCurrentOCSP));
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ChainCurrentOCSPSigner")) {
				result = ComponentBase.ValueConverter.Default.FormatString(CryptoHelpers.EncodeConfigCert(settings.ChainState.ChainCurrentOCSPSigner));
			} else {
				ValueUtilities.ThrowError("Unknown config property name: " + name);
			}
		} else {
			ValueUtilities.ThrowError("Unknown config property name: " + name);
		}
		return result;
	}
	/// <summary>
	/// Mirrors GetSetting. Integer options are parsed with ParseIntValue and booleans with
	/// ParseBoolValue, and the result is assigned through the same properties or fields that
	/// GetSetting reads. Only two chain names are writable here. Any other name, including the six
	/// read-only chain names, goes to ThrowError.
	/// </summary>
	public virtual void SetSetting(string name, string value) {
		CertValidationSettings settings = this;
		if (ValueUtilities.EqualsIgnoreCase(name, "GracePeriod")) {
			settings.GracePeriod = ComponentBase.ValueConverter.Default.ParseIntValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "DeltaCRLPreference")) {
			settings.DeltaCRLPreference = ComponentBase.ValueConverter.Default.ParseIntValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidation")) {
			settings.ForceCompleteChainValidation = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "TolerateMinorChainIssues")) {
			settings.TolerateMinorChainIssues = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "UseSystemCertificates")) {
			settings.UseSystemCertificates = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreSystemTrust")) {
			settings.IgnoreSystemTrust = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "UseMicrosoftCTL")) {
			settings.UseMicrosoftCTL = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "UseEnvStorages")) {
			settings.UseEnvStorages = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrust")) {
			settings.EvaluateSystemTrust = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSSL")) {
			settings.EvaluateSystemTrustForSSL = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSelfSignedCertificates")) {
			settings.EvaluateSystemTrustForSelfSignedCertificates = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ImplicitlyTrustSelfSignedCertificates")) {
			settings.ImplicitlyTrustSelfSignedCertificates = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreOCSPNoCheckExtension")) {
			settings.IgnoreOCSPNoCheckExtension = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "PromoteLongOCSPResponses")) {
			settings.PromoteLongOCSPResponses = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CheckValidityPeriodForTrusted")) {
			settings.CheckValidityPeriodForTrusted = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidationForTrusted")) {
			settings.ForceCompleteChainValidationForTrusted = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "UseValidationCache")) {
			settings.UseValidationCache = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "RevocationCacheAgePolicy")) {
			// The raw string passes through FormatRaw before being parsed into all six cache-age
			// fields at once.
			settings.ApplyRevocationCacheAgePolicy(ComponentBase.ValueConverter.Default.FormatRaw(value));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLOverlapTime")) {
			settings.CachedCRLOverlapTime = ComponentBase.ValueConverter.Default.ParseIntValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseOverlapTime")) {
			settings.CachedOCSPResponseOverlapTime = ComponentBase.ValueConverter.Default.ParseIntValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLMaxAge")) {
			settings.CachedCRLMaxAge = ComponentBase.ValueConverter.Default.ParseIntValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseMaxAge")) {
			settings.CachedOCSPResponseMaxAge = ComponentBase.ValueConverter.Default.ParseIntValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedCRLMaxAgeRatio")) {
			settings.CachedCRLMaxAgeRatio = ComponentBase.ValueConverter.Default.ParseIntValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CachedOCSPResponseMaxAgeRatio")) {
			settings.CachedOCSPResponseMaxAgeRatio = ComponentBase.ValueConverter.Default.ParseIntValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreChainLoops")) {
			settings.IgnoreChainLoopsValue = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "DislikeOpenEndedOCSPs")) {
			settings.DislikeOpenEndedOcspValue = ComponentBase.ValueConverter.Default.ParseBoolValue(value);
		} else if (StreamUtils.IsNotNull(settings.ChainState)) {
			if (ValueUtilities.EqualsIgnoreCase(name, "ChainInterimResult")) {
				settings.ChainState.CertificateValidity = ComponentBase.ValueConverter.Default.ParseIntValue(value);
			} else if (ValueUtilities.EqualsIgnoreCase(name, "ChainInterimDetails")) {
				settings.ChainState.ValidationReason = ComponentBase.ValueConverter.Default.ParseIntValue(value);
			} else {
				ValueUtilities.ThrowError("Unknown config property name: " + name);
			}
		} else {
			ValueUtilities.ThrowError("Unknown config property name: " + name);
		}
	}
	/// <summary>
	/// Restores only the label, the chain depth limit and the extra flags, using the same defaults
	/// as ResetDefaults: an empty string, 3 and 0. All other settings are left untouched.
	/// </summary>
	public void ResetLabel() {
		this.ConfigLabelValue = "";
		this.ChainDepthLimitValue = 3;
		this.ExtraChainFlagsValue = 0;
	}
	/// <summary>
	/// Empties only the native storages. The owned lists keep their items, so a later CopyAllStores
	/// refills the native storages from them.
	/// </summary>
	public virtual void ClearStores() {
		this.FNativeTrustedCertificates.Clear();
		this.FNativeBlockedCertificates.Clear();
		this.FNativeKnownCertificates.Clear();
		this.FNativeKnownCRLs.Clear();
		this.FNativeKnownOCSPs.Clear();
	}
	/// <summary>
	/// Reads the owned collections directly rather than the Active references. Every StorageCopier
	/// call passes true as its last argument.
	/// </summary>
	public void CopyAllStores() {
		StorageCopier.CopyCertificates(this.TrustedCertCollection, this.FNativeTrustedCertificates, true);
		StorageCopier.CopyCertificates(this.BlockedCertCollection, this.FNativeBlockedCertificates, true);
		StorageCopier.CopyCertificates(this.KnownCertCollection, this.FNativeKnownCertificates, true);
		StorageCopier.CopyCRLs(this.CrlCollection, this.FNativeKnownCRLs, true);
		StorageCopier.CopyOCSPs(this.OcspCollection, this.FNativeKnownOCSPs, true);
	}
	/// <summary>
	/// CopyKnownCerts, CopyKnownCrls and CopyKnownOcsps update one native storage each. The trusted
	/// and blocked native storages are updated only by CopyAllStores.
	/// </summary>
	public void CopyKnownCerts() {
		StorageCopier.CopyCertificates(this.KnownCertCollection, this.FNativeKnownCertificates, true);
	}
	public void CopyKnownCrls() {
		StorageCopier.CopyCRLs(this.CrlCollection, this.FNativeKnownCRLs, true);
	}
	public void CopyKnownOcsps() {
		StorageCopier.CopyOCSPs(this.OcspCollection, this.FNativeKnownOCSPs, true);
	}
	/// <summary>
	/// The Native getters return the live storage objects that ApplyCertValidatorSettings passes
	/// on, not copies of them.
	/// </summary>
	public SBCustomCertStorage.TElMemoryCertStorage NativeTrustedCertificates {
		get {
			return this.FNativeTrustedCertificates;
		}
	}
	public SBCustomCertStorage.TElMemoryCertStorage NativeBlockedCertificates {
		get {
			return this.FNativeBlockedCertificates;
		}
	}
	public SBCustomCertStorage.TElMemoryCertStorage NativeKnownCertificates {
		get {
			return this.FNativeKnownCertificates;
		}
	}
	public SBCRLStorage.TElMemoryCRLStorage NativeKnownCRLs {
		get {
			return this.FNativeKnownCRLs;
		}
	}
	public SBOCSPStorage.TElOCSPResponseStorage NativeKnownOCSPs {
		get {
			return this.FNativeKnownOCSPs;
		}
	}
	/// <summary>
	/// Returns the current binding. ResetDefaults disposes and replaces this object, so callers
	/// should fetch it again after a reset rather than keep an earlier reference.
	/// </summary>
	public CertValidatorBinding ChainState {
		get {
			return this.ChainStateStore;
		}
	}
	/// <summary>
	/// The getter returns the owned collection, or null after null was assigned. The setter copies
	/// items in through SetTrustedCerts rather than keeping the given object.
	/// </summary>
	public CertificateList2 TrustedCertificates {
		get {
			return this.ActiveTrustedCerts;
		}
		set {
			CertValidationSettings settings = this;
			settings.SetTrustedCerts(value);
		}
	}
	public CertificateList2 BlockedCertificates {
		get {
			return this.ActiveBlockedCerts;
		}
		set {
			CertValidationSettings settings = this;
			settings.SetBlockedCerts(value);
		}
	}
	public CertificateList2 KnownCertificates {
		get {
			return this.ActiveKnownCerts;
		}
		set {
			CertValidationSettings settings = this;
			settings.SetKnownCerts(value);
		}
	}
	public CrlList KnownCRLs {
		get {
			return this.ActiveCrls;
		}
		set {
			CertValidationSettings settings = this;
			settings.SetKnownCrls(value);
		}
	}
	public OcspResponseList KnownOCSPs {
		get {
			return this.ActiveOcsps;
		}
		set {
			CertValidationSettings settings = this;
			settings.SetKnownOcsps(value);
		}
	}
	/// <summary>
	/// Read by ApplyCertValidatorSettings but not reachable by name through GetSetting or
	/// SetSetting. The same holds for PartialChainAllowed and RequireFullChain below.
	/// </summary>
	public int ValidationMode {
		get {
			return this.ValidationModeValue;
		}
		set {
			this.ValidationModeValue = value;
		}
	}
	public int DeltaCRLPreference {
		get {
			return this.DeltaCrlPreferenceValue;
		}
		set {
			this.DeltaCrlPreferenceValue = value;
		}
	}
	public bool PartialChainAllowed {
		get {
			return this.PartialChainAllowedValue;
		}
		set {
			this.PartialChainAllowedValue = value;
		}
	}
	/// <summary>
	/// Has no effect on the value passed to the validator while TolerateMinorChainIssues is true.
	/// </summary>
	public bool RequireFullChain {
		get {
			return this.RequireFullChainValue;
		}
		set {
			this.RequireFullChainValue = value;
		}
	}
	/// <summary>
	/// These getters expose the three shared stores that the chain binding and
	/// ApplyHTTPClientSettings also use.
	/// </summary>
	public ProxyOptions ValidationCacheState {
		get {
			return this.ValidationCacheStore;
		}
	}
	public SocketSettingsStore RevocationCacheState {
		get {
			return this.RevocationCacheStore;
		}
	}
	public TlsSettingsData NetworkSettingsState {
		get {
			return this.NetworkSettingsStore;
		}
	}
	/// <summary>
	/// ChainDepthLimit, ExtraChainFlags and ConfigLabel are restored by ResetLabel as well as by
	/// ResetDefaults.
	/// </summary>
	public int ChainDepthLimit {
		get {
			return this.ChainDepthLimitValue;
		}
		set {
			this.ChainDepthLimitValue = value;
		}
	}
	public int ExtraChainFlags {
		get {
			return this.ExtraChainFlagsValue;
		}
		set {
			this.ExtraChainFlagsValue = value;
		}
	}
	public string ConfigLabel {
		get {
			return this.ConfigLabelValue;
		}
		set {
			this.ConfigLabelValue = value;
		}
	}
	/// <summary>
	/// Passed unchanged to ApplySettings, and exposed by name as GracePeriod. The default is 0.
	/// </summary>
	public int GracePeriod {
		get {
			return this.GracePeriodValue;
		}
		set {
			this.GracePeriodValue = value;
		}
	}
	public bool ForceCompleteChainValidation {
		get {
			return this.ForceCompleteChainValue;
		}
		set {
			this.ForceCompleteChainValue = value;
		}
	}
	/// <summary>
	/// While this is true, ApplyCertValidatorSettings passes true for the full-chain argument
	/// regardless of RequireFullChain.
	/// </summary>
	public bool TolerateMinorChainIssues {
		get {
			return this.TolerateMinorChainIssuesValue;
		}
		set {
			this.TolerateMinorChainIssuesValue = value;
		}
	}
	public bool UseSystemCertificates {
		get {
			return this.UseSystemCertificatesValue;
		}
		set {
			this.UseSystemCertificatesValue = value;
		}
	}
	public bool IgnoreSystemTrust {
		get {
			return this.IgnoreSystemTrustValue;
		}
		set {
			this.IgnoreSystemTrustValue = value;
		}
	}
	public bool UseMicrosoftCTL {
		get {
			return this.UseMicrosoftCtlValue;
		}
		set {
			this.UseMicrosoftCtlValue = value;
		}
	}
	public bool UseEnvStorages {
		get {
			return this.UseEnvStoragesValue;
		}
		set {
			this.UseEnvStoragesValue = value;
		}
	}
	public bool EvaluateSystemTrust {
		get {
			return this.EvaluateSystemTrustValue;
		}
		set {
			this.EvaluateSystemTrustValue = value;
		}
	}
	public bool EvaluateSystemTrustForSSL {
		get {
			return this.EvaluateSystemTrustSslValue;
		}
		set {
			this.EvaluateSystemTrustSslValue = value;
		}
	}
	public bool EvaluateSystemTrustForSelfSignedCertificates {
		get {
			return this.EvaluateSelfSignedTrustValue;
		}
		set {
			this.EvaluateSelfSignedTrustValue = value;
		}
	}
	public bool ImplicitlyTrustSelfSignedCertificates {
		get {
			return this.ImplicitlyTrustSelfSignedValue;
		}
		set {
			this.ImplicitlyTrustSelfSignedValue = value;
		}
	}
	public bool IgnoreOCSPNoCheckExtension {
		get {
			return this.IgnoreOcspNoCheckValue;
		}
		set {
			this.IgnoreOcspNoCheckValue = value;
		}
	}
	public bool PromoteLongOCSPResponses {
		get {
			return this.PromoteLongOcspValue;
		}
		set {
			this.PromoteLongOcspValue = value;
		}
	}
	public bool CheckValidityPeriodForTrusted {
		get {
			return this.CheckValidityPeriodValue;
		}
		set {
			this.CheckValidityPeriodValue = value;
		}
	}
	public bool ForceCompleteChainValidationForTrusted {
		get {
			return this.ForceCompleteTrustedValue;
		}
		set {
			this.ForceCompleteTrustedValue = value;
		}
	}
	public bool UseValidationCache {
		get {
			return this.UseValidationCacheValue;
		}
		set {
			this.UseValidationCacheValue = value;
		}
	}
	/// <summary>
	/// The six cached-age properties below can also be set together through the
	/// RevocationCacheAgePolicy name in SetSetting.
	/// </summary>
	public int CachedCRLOverlapTime {
		get {
			return this.CrlOverlapTimeValue;
		}
		set {
			this.CrlOverlapTimeValue = value;
		}
	}
	public int CachedOCSPResponseOverlapTime {
		get {
			return this.OcspOverlapTimeValue;
		}
		set {
			this.OcspOverlapTimeValue = value;
		}
	}
	public int CachedCRLMaxAge {
		get {
			return this.CrlMaxAgeValue;
		}
		set {
			this.CrlMaxAgeValue = value;
		}
	}
	public int CachedOCSPResponseMaxAge {
		get {
			return this.OcspMaxAgeValue;
		}
		set {
			this.OcspMaxAgeValue = value;
		}
	}
	public int CachedCRLMaxAgeRatio {
		get {
			return this.CrlMaxAgeRatioValue;
		}
		set {
			this.CrlMaxAgeRatioValue = value;
		}
	}
	public int CachedOCSPResponseMaxAgeRatio {
		get {
			return this.OcspMaxAgeRatioValue;
		}
		set {
			this.OcspMaxAgeRatioValue = value;
		}
	}
	/// <summary>
	/// Parses the policy string directly into the six backing fields by reference. The six leading
	/// zeros sit in the same positions FormatRevocationCachePolicy uses in GetSetting, so writing
	/// back a string read from GetSetting round-trips these fields.
	/// </summary>
	internal void ApplyRevocationCacheAgePolicy(string policy) {
		CryptoHelpers.ParseRevocationCachePolicy(policy, 0, 0, 0, 0, 0, 0, ref this.CrlMaxAgeValue, ref this.CrlMaxAgeRatioValue, ref this.CrlOverlapTimeValue, ref this.OcspMaxAgeValue, ref this.OcspMaxAgeRatioValue, ref this.OcspOverlapTimeValue);
	}
}
}
