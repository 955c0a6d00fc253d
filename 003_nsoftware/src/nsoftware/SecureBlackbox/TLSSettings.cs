/*
 * TLSSettings is a public settings object that keeps no values of its own. Each of its properties
 * forwards to a TlsSettingsData instance and turns any SecureBlackboxErrorBase raised there into a
 * SecureBlackboxException. Its enum-typed properties are cast to and from the int codes the data
 * class stores. TlsSettingsData holds the fields, and some of its setters check or mask their
 * input (base configuration, renegotiation mode, TLS mode, the version and option bit sets, the
 * handshake timeout). Its constructor calls ResetToDefaults, so every field initializer is
 * replaced before first use. Clone, CopyFrom and Dispose decide which data object each wrapper
 * holds and releases.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using Core;

namespace nsoftware.SecureBlackbox {
	public class TLSSettings : ICloneable, IDisposable, IDesignerProperties {
		/// <summary>
		/// The wrapped data object. Every property reads and writes it directly, so it has to be
		/// non-null whenever a property is used.
		/// </summary>
		private TlsSettingsData obj;

		/// <summary>
		/// Creates and owns a fresh data object, which starts at the values ResetToDefaults
		/// assigns.
		/// </summary>
		public TLSSettings() {
			obj = new TlsSettingsData();
		}

		/// <summary>
		/// Wraps an existing data object without copying it. Changes made through this wrapper are
		/// seen by anything else holding the same instance, and Unwrap hands back that same
		/// instance.
		/// </summary>
		internal TLSSettings(TlsSettingsData obj) {
			this.obj = obj;
		}

		internal TlsSettingsData Unwrap() {
			return obj;
		}

		/// <summary>
		/// Every property follows one pattern: call the matching accessor on obj and rethrow a
		/// SecureBlackboxErrorBase as SecureBlackboxException, so callers see only the public
		/// exception type. Other exception types pass through unchanged. The DefaultValue of true
		/// matches what ResetToDefaults sets.
		/// </summary>
		[DefaultValue(true)]
		public bool AutoValidateCertificates {
			get {
				try {
					return obj.GetAutoValidateCertificates();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetAutoValidateCertificates(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The setter passes the enum's int value on. SetBaseConfigurationCode accepts only codes 0
		/// to 3 and rejects anything else, which surfaces here as SecureBlackboxException. The
		/// getter reports any stored ordinal outside 0 to 3 as 0.
		/// </summary>
		[DefaultValue(SecureTransportPredefinedConfigurations.stpcDefault)]
		public SecureTransportPredefinedConfigurations BaseConfiguration {
			get {
				try {
					return (SecureTransportPredefinedConfigurations) obj.GetBaseConfigurationCode();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetBaseConfigurationCode((int) value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string Ciphersuites {
			get {
				try {
					return obj.GetCipherSuites();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetCipherSuites(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Neither direction checks the value. Any int held by the data object is cast to
		/// ClientAuthTypes on read, and SetClientAuth stores whatever int the enum converts to.
		/// </summary>
		[DefaultValue(ClientAuthTypes.ccatNoAuth)]
		public ClientAuthTypes ClientAuth {
			get {
				try {
					return (ClientAuthTypes) obj.GetClientAuth();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetClientAuth((int) value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string ECCurves {
			get {
				try {
					return obj.GetECCurves();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetECCurves(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string Extensions {
			get {
				try {
					return obj.GetExtensions();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetExtensions(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool ForceResumeIfDestinationChanges {
			get {
				try {
					return obj.GetForceResumeIfDestinationChanges();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetForceResumeIfDestinationChanges(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string PreSharedIdentity {
			get {
				try {
					return obj.GetPreSharedIdentity();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetPreSharedIdentity(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Read and written as hex text, although the data object keeps raw bytes. A string that
		/// HexToBytes fails on leaves the key empty instead of raising an error through this
		/// property.
		/// </summary>
		[DefaultValue("")]
		public string PreSharedKey {
			get {
				try {
					return obj.GetPreSharedKey();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetPreSharedKey(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string PreSharedKeyCiphersuite {
			get {
				try {
					return obj.GetPreSharedKeyCiphersuite();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetPreSharedKeyCiphersuite(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Codes 0, 1 and 2 round-trip. The data setter rejects other codes, and the getter reports
		/// 2 for any stored mode whose ordinal is outside that range.
		/// </summary>
		[DefaultValue(RenegotiationAttackPreventionModes.crapmAuto)]
		public RenegotiationAttackPreventionModes RenegotiationAttackPreventionMode {
			get {
				try {
					return (RenegotiationAttackPreventionModes) obj.GetRenegotiationAttackPreventionModeCode();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetRenegotiationAttackPreventionModeCode((int) value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Stored as a plain int, with no range check in either direction.
		/// </summary>
		[DefaultValue(RevocationCheckKinds.crcAuto)]
		public RevocationCheckKinds RevocationCheck {
			get {
				try {
					return (RevocationCheckKinds) obj.GetRevocationCheck();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetRevocationCheck((int) value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The data setter keeps only bits 1 through 1024 of the value and drops higher bits
		/// silently, so reading back can return less than was written.
		/// </summary>
		[DefaultValue(16)]
		public int SSLOptions {
			get {
				try {
					return obj.GetSSLOptions();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetSSLOptions(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The data setter accepts codes 0 to 3, and accepts 4 only while the data object's
		/// InsecureModeAllowed flag is set. That flag has no property on this wrapper.
		/// </summary>
		[DefaultValue(SSLModes.smDefault)]
		public SSLModes TLSMode {
			get {
				try {
					return (SSLModes) obj.GetTLSMode();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetTLSMode((int) value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool UseExtendedMasterSecret {
			get {
				try {
					return obj.GetUseExtendedMasterSecret();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetUseExtendedMasterSecret(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool UseSessionResumption {
			get {
				try {
					return obj.GetUseSessionResumption();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {		
				try {
					obj.SetUseSessionResumption(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The data setter keeps only bits 1 through 32. For example, writing 81 (64 + 16 + 1)
		/// stores 17 because bit 64 is dropped.
		/// </summary>
		[DefaultValue(16)]
		public int Versions {
			get {
				try {
					return obj.GetVersions();
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetVersions(value);
				} catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Releases the data object and clears the reference, so a second call finds obj null and
		/// does nothing. Afterwards the properties and Clone dereference a null obj and throw
		/// NullReferenceException. The designer methods return an empty array and false.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj != null)
				((IDisposable) obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// Wraps the object returned by obj.CloneObject, cast to TlsSettingsData, in a new wrapper
		/// through the internal constructor.
		/// </summary>
		public object Clone() {
			return new TLSSettings((TlsSettingsData) obj.CloneObject());
		}

		/// <summary>
		/// Forwards only when the data object implements IDesignerProperties. Otherwise it returns
		/// an empty array rather than null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDesignerProperties)
				return ((IDesignerProperties) obj).GetDescriptiveProps();
			return new string[] {};
		}

		/// <summary>
		/// Returns false whenever the data object does not implement IDesignerProperties, which
		/// includes after Dispose has cleared obj.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return obj is IDesignerProperties && ((IDesignerProperties) obj).GetShouldSerialize();
		}
	}
}

namespace Core {
	/// <summary>
	/// Backing store for the TLS settings. Most setters store their argument as given. The
	/// code-mapped enums, the two masked flag sets and TLS mode are checked through
	/// ValueUtilities.ThrowWithCode, and SetHandshakeTimeout throws SecureBlackboxErrorBase itself.
	/// </summary>
	[ParamInfo("TLSSettings", 2336, "")]
	public class TlsSettingsData : CloneableItem {
		/// <summary>
		/// The initializer values below never take effect, because the constructor's call to
		/// ResetToDefaults assigns all twenty fields again.
		/// </summary>
		public SBSSLCommon.TSBSSLPredefinedConfiguration FBaseConfiguration;
		public short VersionFlags = ((short) (0));
		public string CipherSuiteList = "";
		public bool ResumptionEnabled = false;
		public bool ForceResume = false;
		public string PskIdentity = "";
		public byte[] PskKeyBytes = ValueUtilities.EmptyBytes();
		public string PskKeyCipherSuite = "";
		public bool ExtendedMasterSecretEnabled = false;
		public string EcCurveList = "";
		public short SslOptionFlags = ((short) (0));
		public SBSSLCommon.TSBRenegotiationAttackPreventionMode FRenegotiationAttackPreventionMode;
		public int TlsModeValue = ((int) (0));
		public bool AutoValidate = false;
		public int RevocationCheckValue = ((int) (0));
		public string ExtensionList = "";
		/// <summary>
		/// Gate for TLS mode 4 in SetTLSMode. It must be true before mode 4 is assigned, because
		/// SetTLSMode checks it only at call time and clearing it later does not change a stored 4.
		/// </summary>
		public bool InsecureModeAllowed = false;
		public string AuxiliaryTextValue = "";
		public int HandshakeTimeoutValue = ((int) (0));
		public int ClientAuthType = ((int) (0));
		/// <summary>
		/// Maps the stored enum by its ordinal. Ordinals 0 to 3 come back unchanged and any other
		/// ordinal reads as 0, so the result is always in 0 to 3.
		/// </summary>
		public int GetBaseConfigurationCode() {
			int result;
			switch ((int) FBaseConfiguration) {
				case 0:
					result = 0;
					break;
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 3:
					result = 3;
					break;
				default:
					result = 0;
					break;
			}
			return ((int) (result));
		}

		/// <summary>
		/// Inverse of GetBaseConfigurationCode: 0 to 3 select the four predefined configurations.
		/// Any other code goes to ThrowWithCode, and the default branch assigns nothing, so the
		/// field keeps its previous value.
		/// </summary>
		public void SetBaseConfigurationCode([Label("SecureTransportPredefinedConfiguration")]int newFBaseConfiguration) {
			int configuration = newFBaseConfiguration;
			switch (configuration) {
				case 0:
					FBaseConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault;
					break;
				case 1:
					FBaseConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcCompatible;
					break;
				case 2:
					FBaseConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcComprehensiveInsecure;
					break;
				case 3:
					FBaseConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcHighlySecure;
					break;
				default:
					ValueUtilities.ThrowWithCode(((int) (1048580)), "Unsupported base TLS configuration");
					break;
			}
		}

		public int GetVersions() {
			// Widening the short to int cannot produce a negative value, because SetVersions
			// stores at most 63.
			int result = ((int) (VersionFlags));
			return ((int) (result));
		}

		/// <summary>
		/// Rebuilds the flags from zero, copying each of the six bits 1, 2, 4, 8, 16 and 32 that is
		/// set in the argument. Because the field is cleared first, a call replaces the whole set
		/// instead of adding to it. For example, 40 (32 + 8) is kept as 40, and 96 (64 + 32)
		/// becomes 32.
		/// </summary>
		public void SetVersions(int newFSSLVersions) {
			VersionFlags = ((short) (0));
			if ((newFSSLVersions & 1) != 0)
				VersionFlags = ((short) (VersionFlags | 1));
			if ((newFSSLVersions & 2) != 0)
				VersionFlags = ((short) (VersionFlags | 2));
			if ((newFSSLVersions & 4) != 0)
				VersionFlags = ((short) (VersionFlags | 4));
			if ((newFSSLVersions & 8) != 0)
				VersionFlags = ((short) (VersionFlags | 8));
			if ((newFSSLVersions & 16) != 0)
				VersionFlags = ((short) (VersionFlags | 16));
			if ((newFSSLVersions & 32) != 0)
				VersionFlags = ((short) (VersionFlags | 32));
		}

		public string GetCipherSuites() {
			string result = CipherSuiteList;
			return ((string) (result));
		}

		public void SetCipherSuites(string newFCiphersuites) {
			CipherSuiteList = newFCiphersuites;
		}

		public bool GetUseSessionResumption() {
			bool result = ResumptionEnabled;
			return ((bool) (result));
		}

		public void SetUseSessionResumption(bool newFAllowResumption) {
			ResumptionEnabled = newFAllowResumption;
		}

		public bool GetForceResumeIfDestinationChanges() {
			bool result = ForceResume;
			return ((bool) (result));
		}

		public void SetForceResumeIfDestinationChanges(bool newFAllowForceResumeIfDestinationChanges) {
			ForceResume = newFAllowForceResumeIfDestinationChanges;
		}

		public string GetPreSharedIdentity() {
			string result = PskIdentity;
			return ((string) (result));
		}

		public void SetPreSharedIdentity(string newFPSKClientID0) {
			PskIdentity = newFPSKClientID0;
		}

		public string GetPreSharedKey() {
			// Hex-encodes the whole key. A null array counts as length 0, so a missing key encodes
			// the same as a zero-length one.
			string result = ValueUtilities.BytesToHex(PskKeyBytes, ((int) (0)), ((int) (PskKeyBytes?.Length ?? 0)));
			return ((string) (result));
		}

		/// <summary>
		/// Any exception from HexToBytes is swallowed and leaves an empty key. A failed assignment
		/// therefore clears the previous key instead of keeping it.
		/// </summary>
		public void SetPreSharedKey(string newFPSKBinaryHexKey) {
			try {
				PskKeyBytes = ValueUtilities.HexToBytes(newFPSKBinaryHexKey);
			} catch (Exception) {
				PskKeyBytes = ValueUtilities.EmptyBytes();
			}
		}

		public string GetPreSharedKeyCiphersuite() {
			string result = PskKeyCipherSuite;
			return ((string) (result));
		}

		public void SetPreSharedKeyCiphersuite(string newFPSKCipherSuite) {
			PskKeyCipherSuite = newFPSKCipherSuite;
		}

		public bool GetUseExtendedMasterSecret() {
			bool result = ExtendedMasterSecretEnabled;
			return ((bool) (result));
		}

		public void SetUseExtendedMasterSecret(bool newFUseExtendedMasterSecret) {
			ExtendedMasterSecretEnabled = newFUseExtendedMasterSecret;
		}

		public string GetECCurves() {
			string result = EcCurveList;
			return ((string) (result));
		}

		public void SetECCurves(string newFECCurves) {
			EcCurveList = newFECCurves;
		}

		public int GetSSLOptions() {
			// Reads as a non-negative int, since SetSSLOptions stores at most 2047, which fits a
			// short.
			int result = ((int) (SslOptionFlags));
			return ((int) (result));
		}

		/// <summary>
		/// Same rebuild as SetVersions, but over eleven bits, 1 through 1024. For example, 2064
		/// (2048 + 16) stores 16. The kept bits add up to at most 2047, so the cast to short cannot
		/// overflow.
		/// </summary>
		public void SetSSLOptions(int newFSSLOptions) {
			SslOptionFlags = ((short) (0));
			if ((newFSSLOptions & 1) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 1));
			if ((newFSSLOptions & 2) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 2));
			if ((newFSSLOptions & 4) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 4));
			if ((newFSSLOptions & 8) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 8));
			if ((newFSSLOptions & 16) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 16));
			if ((newFSSLOptions & 32) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 32));
			if ((newFSSLOptions & 64) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 64));
			if ((newFSSLOptions & 128) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 128));
			if ((newFSSLOptions & 256) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 256));
			if ((newFSSLOptions & 512) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 512));
			if ((newFSSLOptions & 1024) != 0)
				SslOptionFlags = ((short) (SslOptionFlags | 1024));
		}

		/// <summary>
		/// Ordinals 0, 1 and 2 read back as themselves. Anything else reads as 2, the code that
		/// SetRenegotiationAttackPreventionModeCode maps to rapmAuto.
		/// </summary>
		public int GetRenegotiationAttackPreventionModeCode() {
			int result;
			switch ((int) FRenegotiationAttackPreventionMode) {
				case 0:
					result = 0;
					break;
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				default:
					result = 2;
					break;
			}
			return ((int) (result));
		}

		/// <summary>
		/// Codes 0, 1 and 2 select the compatible, strict and auto modes in that order. Other codes
		/// go to ThrowWithCode and leave the field unchanged.
		/// </summary>
		public void SetRenegotiationAttackPreventionModeCode([Label("RenegotiationAttackPreventionModeEnum")]int newFRenegotiationAttackPreventionMode) {
			int mode = newFRenegotiationAttackPreventionMode;
			switch (mode) {
				case 0:
					FRenegotiationAttackPreventionMode = SBSSLCommon.TSBRenegotiationAttackPreventionMode.rapmCompatible;
					break;
				case 1:
					FRenegotiationAttackPreventionMode = SBSSLCommon.TSBRenegotiationAttackPreventionMode.rapmStrict;
					break;
				case 2:
					FRenegotiationAttackPreventionMode = SBSSLCommon.TSBRenegotiationAttackPreventionMode.rapmAuto;
					break;
				default:
					ValueUtilities.ThrowWithCode(((int) (1048580)), "Unsupported renegotiation attack prevention mode");
					break;
			}
		}

		public int GetTLSMode() {
			int result = ((int) (TlsModeValue));
			return ((int) (result));
		}

		/// <summary>
		/// Accepts 0 to 3 at any time, and 4 only while InsecureModeAllowed is true. For example, 4
		/// fails while the flag is false and is stored once InsecureModeAllowedFlag has been set to
		/// true. Negative values and values above 4 always fail.
		/// </summary>
		public void SetTLSMode([Label("SSLMode")]int newFTLSMode) {
			if (newFTLSMode < 0 || newFTLSMode > 4 || (!InsecureModeAllowed && newFTLSMode > 3))
				ValueUtilities.ThrowWithCode(((int) (1048580)), "Unsupported TLS mode");
			TlsModeValue = newFTLSMode;
		}

		public bool GetAutoValidateCertificates() {
			bool result = AutoValidate;
			return ((bool) (result));
		}

		public void SetAutoValidateCertificates(bool newFAutoValidateCertificates) {
			AutoValidate = newFAutoValidateCertificates;
		}

		public int GetRevocationCheck() {
			int result = ((int) (RevocationCheckValue));
			return ((int) (result));
		}

		public void SetRevocationCheck(int newFRevocationCheck) {
			RevocationCheckValue = newFRevocationCheck;
		}

		public string GetExtensions() {
			string result = ExtensionList;
			return ((string) (result));
		}

		public void SetExtensions(string newFExtensions) {
			ExtensionList = newFExtensions;
		}

		public string GetAuxiliaryText() {
			string result = AuxiliaryTextValue;
			return ((string) (result));
		}

		public void SetAuxiliaryText(string newFDestinationID) {
			AuxiliaryTextValue = newFDestinationID;
		}

		public int GetHandshakeTimeout() {
			int result = ((int) (HandshakeTimeoutValue));
			return ((int) (result));
		}

		/// <summary>
		/// Zero and negative values are rejected with SecureBlackboxErrorBase, and the previous
		/// timeout (300 after ResetToDefaults) is kept. Any positive value is stored.
		/// </summary>
		public void SetHandshakeTimeout(int newFTicketValidPeriod) {
			if (newFTicketValidPeriod <= 0)
				throw new SecureBlackboxErrorBase(((int) (1048580)), "Invalid value");
			HandshakeTimeoutValue = newFTicketValidPeriod;
		}

		public int GetClientAuth() {
			int result = ((int) (ClientAuthType));
			return ((int) (result));
		}

		public void SetClientAuth(int newFClientAuth) {
			ClientAuthType = newFClientAuth;
		}

		/// <summary>
		/// The new instance is already at defaults, because its constructor runs ResetToDefaults.
		/// </summary>
		public override CloneableItem NewInstance() {
			CloneableItem result = ((CloneableItem) (new TlsSettingsData()));
			return ((CloneableItem) (result));
		}

		/// <summary>
		/// Sets the effective defaults: versions and options flags both 16, renegotiation mode
		/// auto, TLS mode 0, automatic certificate validation on, revocation check 1, handshake
		/// timeout 300, insecure mode off, and every string and the key empty. Fields are written
		/// directly, so none of the setters' checks run. The wrapper's DefaultValue attributes for
		/// Versions, SSLOptions and AutoValidateCertificates match these.
		/// </summary>
		public void ResetToDefaults() {
			FBaseConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault;
			VersionFlags = ((short) (16));
			SslOptionFlags = ((short) (16));
			CipherSuiteList = "";
			ResumptionEnabled = false;
			ForceResume = false;
			PskIdentity = "";
			PskKeyBytes = ValueUtilities.EmptyBytes();
			PskKeyCipherSuite = "";
			ExtendedMasterSecretEnabled = false;
			EcCurveList = "";
			FRenegotiationAttackPreventionMode = SBSSLCommon.TSBRenegotiationAttackPreventionMode.rapmAuto;
			TlsModeValue = ((int) (0));
			AutoValidate = true;
			RevocationCheckValue = ((int) (1));
			ExtensionList = "";
			InsecureModeAllowed = false;
			AuxiliaryTextValue = "";
			HandshakeTimeoutValue = ((int) (300));
			ClientAuthType = ((int) (0));
		}

		/// <summary>
		/// Throws on a type mismatch before any field changes. The key bytes are cloned so the two
		/// objects never share a buffer.
		/// </summary>
		public override void CopyFrom(CloneableItem source) {
			if (!(source is TlsSettingsData))
				ValueUtilities.ThrowInvalidObjectType();
			// Base state is copied first, then each field of this class. The fields are assigned
			// directly, with no setter checks, so the source's TLS mode and InsecureModeAllowed
			// flag arrive together and the order of the assignments does not matter.
			base.CopyFrom(source);
			FBaseConfiguration = ((TlsSettingsData) source).FBaseConfiguration;
			VersionFlags = ((TlsSettingsData) source).VersionFlags;
			CipherSuiteList = ((TlsSettingsData) source).CipherSuiteList;
			ResumptionEnabled = ((TlsSettingsData) source).ResumptionEnabled;
			ForceResume = ((TlsSettingsData) source).ForceResume;
			PskIdentity = ((TlsSettingsData) source).PskIdentity;
			PskKeyBytes = ValueUtilities.CloneBytes(((TlsSettingsData) source).PskKeyBytes);
			PskKeyCipherSuite = ((TlsSettingsData) source).PskKeyCipherSuite;
			ExtendedMasterSecretEnabled = ((TlsSettingsData) source).ExtendedMasterSecretEnabled;
			EcCurveList = ((TlsSettingsData) source).EcCurveList;
			SslOptionFlags = ((TlsSettingsData) source).SslOptionFlags;
			FRenegotiationAttackPreventionMode = ((TlsSettingsData) source).FRenegotiationAttackPreventionMode;
			TlsModeValue = ((TlsSettingsData) source).TlsModeValue;
			AutoValidate = ((TlsSettingsData) source).AutoValidate;
			RevocationCheckValue = ((TlsSettingsData) source).RevocationCheckValue;
			ExtensionList = ((TlsSettingsData) source).ExtensionList;
			InsecureModeAllowed = ((TlsSettingsData) source).InsecureModeAllowed;
			AuxiliaryTextValue = ((TlsSettingsData) source).AuxiliaryTextValue;
			HandshakeTimeoutValue = ((TlsSettingsData) source).HandshakeTimeoutValue;
			ClientAuthType = ((TlsSettingsData) source).ClientAuthType;
		}

		public TlsSettingsData() {
			ResetToDefaults();
		}

		public override void DisposeManaged() {
			base.DisposeManaged();
		}

		/// <summary>
		/// These return the stored enum and short values unmapped. By contrast,
		/// GetBaseConfigurationCode and GetRenegotiationAttackPreventionModeCode fold unknown
		/// ordinals into a fixed code.
		/// </summary>
		public SBSSLCommon.TSBSSLPredefinedConfiguration GetBaseConfigurationValue() {
			SBSSLCommon.TSBSSLPredefinedConfiguration result = FBaseConfiguration;
			return ((SBSSLCommon.TSBSSLPredefinedConfiguration) (result));
		}

		public short GetVersionFlags() {
			short result = ((short) (VersionFlags));
			return ((short) (result));
		}

		public short GetSslOptionFlags() {
			short result = ((short) (SslOptionFlags));
			return ((short) (result));
		}

		public SBSSLCommon.TSBRenegotiationAttackPreventionMode GetRenegotiationAttackPreventionModeValue() {
			SBSSLCommon.TSBRenegotiationAttackPreventionMode result = FRenegotiationAttackPreventionMode;
			return ((SBSSLCommon.TSBRenegotiationAttackPreventionMode) (result));
		}

		/// <summary>
		/// True for TLS modes 2, 3 and 4 and false for 0 and 1. Because SetTLSMode limits the
		/// stored value to 0 to 4, these are the only outcomes for a mode written through the
		/// setter.
		/// </summary>
		public bool IsModernTlsMode() {
			bool result = TlsModeValue == 2 || TlsModeValue == 3 || TlsModeValue == 4;
			return ((bool) (result));
		}

		/// <summary>
		/// These int properties go through the Get and Set methods rather than the fields, so the
		/// same mapping, masking and range checks apply whichever way a value is written. The local
		/// self is only an alias for this.
		/// </summary>
		[Label("SecureTransportPredefinedConfiguration")]
		public int BaseConfigurationCode {
			get {
				TlsSettingsData self = this;
				return ((int) (self.GetBaseConfigurationCode()));
			}
			set {
				TlsSettingsData self = this;
				self.SetBaseConfigurationCode(value);
			}
		}

		public int Versions {
			get {
				TlsSettingsData self = this;
				return ((int) (self.GetVersions()));
			}
			set {
				TlsSettingsData self = this;
				self.SetVersions(value);
			}
		}

		public string CipherSuites {
			get {
				TlsSettingsData self = this;
				return ((string) (self.GetCipherSuites()));
			}
			set {
				TlsSettingsData self = this;
				self.SetCipherSuites(value);
			}
		}

		public bool UseSessionResumption {
			get {
				TlsSettingsData self = this;
				return ((bool) (self.GetUseSessionResumption()));
			}
			set {
				TlsSettingsData self = this;
				self.SetUseSessionResumption(value);
			}
		}

		public bool ForceResumeIfDestinationChanges {
			get {
				TlsSettingsData self = this;
				return ((bool) (self.GetForceResumeIfDestinationChanges()));
			}
			set {
				TlsSettingsData self = this;
				self.SetForceResumeIfDestinationChanges(value);
			}
		}

		public string PreSharedIdentity {
			get {
				TlsSettingsData self = this;
				return ((string) (self.GetPreSharedIdentity()));
			}
			set {
				TlsSettingsData self = this;
				self.SetPreSharedIdentity(value);
			}
		}

		public string PreSharedKey {
			get {
				TlsSettingsData self = this;
				return ((string) (self.GetPreSharedKey()));
			}
			set {
				TlsSettingsData self = this;
				self.SetPreSharedKey(value);
			}
		}

		/// <summary>
		/// Returns the stored array itself, not a copy, so writing into it changes the key.
		/// SetPreSharedKey replaces the array rather than filling it, so an array fetched earlier
		/// keeps the old bytes.
		/// </summary>
		public byte[] PreSharedKeyBytes {
			get {
				return ((byte[]) (PskKeyBytes));
			}
		}

		public string PreSharedKeyCiphersuite {
			get {
				TlsSettingsData self = this;
				return ((string) (self.GetPreSharedKeyCiphersuite()));
			}
			set {
				TlsSettingsData self = this;
				self.SetPreSharedKeyCiphersuite(value);
			}
		}

		public bool UseExtendedMasterSecret {
			get {
				TlsSettingsData self = this;
				return ((bool) (self.GetUseExtendedMasterSecret()));
			}
			set {
				TlsSettingsData self = this;
				self.SetUseExtendedMasterSecret(value);
			}
		}

		public string ECCurves {
			get {
				TlsSettingsData self = this;
				return ((string) (self.GetECCurves()));
			}
			set {
				TlsSettingsData self = this;
				self.SetECCurves(value);
			}
		}

		public int SSLOptions {
			get {
				TlsSettingsData self = this;
				return ((int) (self.GetSSLOptions()));
			}
			set {
				TlsSettingsData self = this;
				self.SetSSLOptions(value);
			}
		}

		public int RevocationCheck {
			get {
				TlsSettingsData self = this;
				return ((int) (self.GetRevocationCheck()));
			}
			set {
				TlsSettingsData self = this;
				self.SetRevocationCheck(value);
			}
		}

		[Label("RenegotiationAttackPreventionModeEnum")]
		public int RenegotiationAttackPreventionModeCode {
			get {
				TlsSettingsData self = this;
				return ((int) (self.GetRenegotiationAttackPreventionModeCode()));
			}
			set {
				TlsSettingsData self = this;
				self.SetRenegotiationAttackPreventionModeCode(value);
			}
		}

		[Label("SSLMode")]
		public int TLSMode {
			get {
				TlsSettingsData self = this;
				return ((int) (self.GetTLSMode()));
			}
			set {
				TlsSettingsData self = this;
				self.SetTLSMode(value);
			}
		}

		public bool AutoValidateCertificates {
			get {
				TlsSettingsData self = this;
				return ((bool) (self.GetAutoValidateCertificates()));
			}
			set {
				TlsSettingsData self = this;
				self.SetAutoValidateCertificates(value);
			}
		}

		public string Extensions {
			get {
				TlsSettingsData self = this;
				return ((string) (self.GetExtensions()));
			}
			set {
				TlsSettingsData self = this;
				self.SetExtensions(value);
			}
		}

		/// <summary>
		/// Reads and writes the field with no check. Set it before TLSMode when mode 4 is wanted.
		/// </summary>
		public bool InsecureModeAllowedFlag {
			get {
				return ((bool) (InsecureModeAllowed));
			}
			set {
				InsecureModeAllowed = value;
			}
		}

		public string AuxiliaryText {
			get {
				TlsSettingsData self = this;
				return ((string) (self.GetAuxiliaryText()));
			}
			set {
				TlsSettingsData self = this;
				self.SetAuxiliaryText(value);
			}
		}

		/// <summary>
		/// Goes through SetHandshakeTimeout, so zero and negative values throw and leave the old
		/// timeout in place.
		/// </summary>
		public int HandshakeTimeout {
			get {
				TlsSettingsData self = this;
				return ((int) (self.GetHandshakeTimeout()));
			}
			set {
				TlsSettingsData self = this;
				self.SetHandshakeTimeout(value);
			}
		}
	}
}
