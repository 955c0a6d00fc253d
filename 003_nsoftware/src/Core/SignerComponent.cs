/*
 * Builds and resets the signing component, exposes its settings through getters, setters and named
 * config values, and registers a factory for it. The constructor creates every container and pairs
 * each list with an alias field, then calls ResetState, which disposes and recreates
 * FMessageSigner and the TSP client, rewires their events and returns the settings to their
 * defaults. Setters for certificates and lists copy into the owned containers and point the alias
 * at them, or null the alias when given null; the signing operations read those aliases.
 * DisposeManaged releases the owned objects before the base class.
 */
using System;
using System.Runtime.CompilerServices;

namespace Core
{
	public partial class SignerComponent : ProviderSettings
	{
		/// <summary>
		/// Recreates the signer and TSP client rather than clearing them, so every signer-level
		/// setting (hash, MAC, PSS, content type, signing time) returns to the signer's own
		/// defaults. It needs all containers to exist, which the constructor ensures before calling
		/// it.
		/// </summary>
		internal void ResetState()
		{
			SignerComponent self = this;
			object temp;
			if (FMessageSigner != null)
			{
				temp = FMessageSigner;
				ValueUtilities.DisposeAndNull(ref temp);
				FMessageSigner = (SBMessages.TElMessageSigner) temp;
			}
			FMessageSigner = new SBMessages.TElMessageSigner(null);
			// Wired on every new signer instance, since the previous instance was disposed just
			// above.
			FMessageSigner.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
			if (TimestampClient != null)
			{
				temp = TimestampClient;
				ValueUtilities.DisposeAndNull(ref temp);
				TimestampClient = (FileTspClient) temp;
			}
			TimestampClient = new FileTspClient();
			TimestampClient.BeforeAttempt += new NotifyEvent(HandleBeforeTimestamp);
			TimestampClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
			TimestampClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(HandleTspError);
			AuthAttributes.Clear();
			UnauthAttributes.Clear();
			ExtraCerts.Clear();
			FSigningCerts.Clear();
			NativeExtraCerts.Clear();
			CollectedCerts.Clear();
			FNativeTLSClientChain.Clear();
			AsyncSettings.ResetDefaults();
			TlsSession.Initialize();
			self.SetSignerCertificate(null);
			self.SetRecipientCertificate(null);
			HttpClientSettings.ResetDefaults();
			CookieCacheStore.ResetDefaults();
			ValidationSettings.ResetToDefaults();
			if (CertValidatorTrackerField != null)
			{
				temp = CertValidatorTrackerField;
				ValueUtilities.DisposeAndNull(ref temp);
				CertValidatorTrackerField = (CertValidatorBinding) temp;
			}
			// The tracker is built from the HTTP, cookie and validation settings that were reset
			// just above.
			CertValidatorTrackerField = new CertValidatorBinding(CookieCacheStore, HttpClientSettings, ValidationSettings, null);
			// Defaults: embedded signature, no input or output names or streams, no TSP server and
			// one timestamp attempt.
			SignatureKind = 2;
			InputFileName = "";
			OutputFileName = "";
			InputStream = null;
			OutputStream = null;
			TempPath = "";
			TspServerUrl = "";
			TspHashAlgorithm = "";
			TspReqPolicy = "";
			TspAttemptCount = 1;
			TimestampResponse = "";
			InputIsHash = false;
		}
		
		/// <summary>
		/// The owner becomes the Notifier only when it implements ITlsSignEvents. FMessageSigner,
		/// TimestampClient and the tracker start null so ResetState's dispose branches skip them on
		/// the first call.
		/// </summary>
		public SignerComponent(object owner, object options) : base(owner, options)
		{
			SignerComponent self = this;
			if (owner is ITlsSignEvents)
			{
				Notifier = (ITlsSignEvents) owner;
			}
			FMessageSigner = null;
			TimestampClient = null;
			AuthAttributes = new RawAttributeList();
			// Each alias starts as the same object as its list, so by default the operations read
			// the lists that callers fill.
			AuthAttributesCopy = AuthAttributes;
			UnauthAttributes = new RawAttributeList();
			UnauthAttributesCopy = UnauthAttributes;
			ExtraCerts = new CertificateList2();
			ExtraCertsRef = ExtraCerts;
			NativeExtraCerts = new CertificateList2();
			NativeExtraCertsRef = NativeExtraCerts;
			CollectedCerts = new CertificateList2();
			FNativeTLSClientChain = new SBCustomCertStorage.TElMemoryCertStorage(null);
			FSigningCerts = new SBCustomCertStorage.TElMemoryCertStorage(null);
			AsyncSettings = new ExternalCryptoSettings();
			TlsSession = new ConnectionInfoCore();
			SignerCertHolder = new CertificateEntry();
			SignerCert = null;
			RecipientCertHolder = new CertificateEntry();
			RecipientCert = null;
			HttpClientSettings = new ProxyOptions();
			CookieCacheStore = new SocketSettingsStore();
			ValidationSettings = new TlsSettingsData();
			CertValidatorTrackerField = null;
			// Must follow the allocations above, since ResetState clears and resets these
			// containers.
			self.ResetState();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}
		
		public ExternalCryptoSettings GetAsyncSettings()
		{
			ExternalCryptoSettings result = AsyncSettings;
			return result;
		}
		
		public ProxyOptions GetHttpSettings()
		{
			ProxyOptions result = HttpClientSettings;
			return result;
		}
		
		public SocketSettingsStore GetCookieCache()
		{
			SocketSettingsStore result = CookieCacheStore;
			return result;
		}
		
		public TlsSettingsData GetValidationSettings()
		{
			TlsSettingsData result = ValidationSettings;
			return result;
		}
		
		public CertificateList2 GetNativeExtraCertificates()
		{
			CertificateList2 result = NativeExtraCertsRef;
			return result;
		}
		
		/// <summary>
		/// The identity check keeps the list from copying onto itself. A non-null value is copied
		/// into the owned list; null clears it and nulls the alias, so an accepted TLS server then
		/// gets an empty client chain.
		/// </summary>
		public void SetNativeExtraCertificates(CertificateList2 value)
		{
			if ((object) value != NativeExtraCertsRef)
			{
				if (StreamUtils.IsNotNull(value))
				{
					NativeExtraCerts.CopyFrom((ObjectCollection) value);
					NativeExtraCertsRef = NativeExtraCerts;
				}
				else
				{
					NativeExtraCerts.Clear();
					NativeExtraCertsRef = null;
				}
			}
		}
		
		public CertificateList2 GetCollectedCertificates()
		{
			CertificateList2 result = CollectedCerts;
			return result;
		}
		
		/// <summary>
		/// Serves named settings through the converter, matching names case-insensitively; unknown
		/// names fall back to the base class. The TLS entries report what the last TLS validation
		/// recorded in TlsSession.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "UseUndefSize"))
			{
				result = GetConverter().FormatBool(FMessageSigner.UseUndefSize);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ContentType"))
			{
				result = GetConverter().FormatString(SBStrUtils.__Global.OIDToStr(FMessageSigner.ContentType));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UsePSS"))
			{
				result = GetConverter().FormatBool(FMessageSigner.UsePSS);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				result = GetConverter().FormatString(TempPath);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSClientAuthRequested"))
			{
				result = GetConverter().FormatBool(TlsSession.ClientAuthRequested);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSValidationLog"))
			{
				result = GetConverter().FormatString(TlsSession.ValidationLog2);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSChainValidationResult"))
			{
				result = GetConverter().FormatLong(TlsSession.ChainValidationResultValue);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSChainValidationDetails"))
			{
				result = GetConverter().FormatLong(TlsSession.ChainValidationDetailsValue);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AsyncDocumentID"))
			{
				result = GetConverter().FormatString(AsyncSettings.Notes);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampResponse"))
			{
				result = GetConverter().FormatString(TimestampResponse);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspHashAlgorithm"))
			{
				result = GetConverter().FormatString(TspHashAlgorithm);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspReqPolicy"))
			{
				result = GetConverter().FormatString(TspReqPolicy);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspAttemptCount"))
			{
				result = GetConverter().FormatLong(TspAttemptCount);
			}
			else
			{
				result = base.GetConfig(name);
			}
			return result;
		}
		
		/// <summary>
		/// The TLS names readable in GetConfig have no branch here and fall through to the base
		/// class. UseUndefSize, ContentType and UsePSS are stored on FMessageSigner and therefore
		/// reset when ResetState recreates it.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "UseUndefSize"))
			{
				FMessageSigner.UseUndefSize = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ContentType"))
			{
				// The text is parsed as an OID string into the signer's ContentType.
				FMessageSigner.ContentType = SBStrUtils.__Global.StrToOID(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "UsePSS"))
			{
				FMessageSigner.UsePSS = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				TempPath = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AsyncDocumentID"))
			{
				AsyncSettings.Notes = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampResponse"))
			{
				TimestampResponse = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspHashAlgorithm"))
			{
				TspHashAlgorithm = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspReqPolicy"))
			{
				TspReqPolicy = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspAttemptCount"))
			{
				// Parsed as an integer and copied into the TSP client's MaxAttempts before each
				// attempt.
				TspAttemptCount = GetConverter().ParseIntValue(value);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}
		
		/// <summary>
		/// Clears the base state first, then resets this component's own state through ResetState.
		/// </summary>
		protected internal override void ClearState()
		{
			SignerComponent self = this;
			base.ClearState();
			self.ResetState();
		}
		
		public string GetInputFile()
		{
			string result = InputFileName;
			return result;
		}
		
		public void SetInputFile(string value)
		{
			InputFileName = value;
		}
		
		public string GetOutputFile()
		{
			string result = OutputFileName;
			return result;
		}
		
		public void SetOutputFile(string value)
		{
			OutputFileName = value;
		}
		
		public System.IO.Stream GetInputStream()
		{
			System.IO.Stream result = InputStream;
			return result;
		}
		
		public void SetInputStream(System.IO.Stream value)
		{
			InputStream = value;
		}
		
		public System.IO.Stream GetOutputStream()
		{
			System.IO.Stream result = OutputStream;
			return result;
		}
		
		public void SetOutputStream(System.IO.Stream value)
		{
			OutputStream = value;
		}
		
		public byte[] GetInputBytes()
		{
			byte[] result = InputBytes;
			return result;
		}
		
		/// <summary>
		/// The stored array is the one CloneBytes returns, not the caller's reference.
		/// </summary>
		public void SetInputBytes(byte[] value)
		{
			InputBytes = ValueUtilities.CloneBytes(value);
		}
		
		public byte[] GetOutputBytes()
		{
			byte[] result = OutputBytes;
			return result;
		}
		
		public CertificateEntry GetSignerCertificate()
		{
			CertificateEntry result = SignerCert;
			return result;
		}
		
		/// <summary>
		/// Passing the current SignerCert changes nothing. A non-null value is copied into the
		/// owned holder and SignerCert points at it; null invalidates the holder's native
		/// certificate and clears SignerCert, so the non-async signing operations throw until a new
		/// certificate is set.
		/// </summary>
		public void SetSignerCertificate(CertificateEntry value)
		{
			if ((object) value != SignerCert)
			{
				if (StreamUtils.IsNotNull(value))
				{
					SignerCertHolder.CopyFrom((CloneableItem) value);
					SignerCert = SignerCertHolder;
				}
				else
				{
					if (SignerCertHolder.NativeCertificate != null)
					{
						SignerCertHolder.NativeCertificate.Invalidate();
					}
					SignerCert = null;
				}
			}
		}
		
		public CertificateEntry GetRecipientCertificate()
		{
			CertificateEntry result = RecipientCert;
			return result;
		}
		
		/// <summary>
		/// Same holder pattern as SetSignerCertificate; a null recipient makes the MAC operations
		/// throw.
		/// </summary>
		public void SetRecipientCertificate(CertificateEntry value)
		{
			if ((object) value != RecipientCert)
			{
				if (StreamUtils.IsNotNull(value))
				{
					RecipientCertHolder.CopyFrom((CloneableItem) value);
					RecipientCert = RecipientCertHolder;
				}
				else
				{
					if (RecipientCertHolder.NativeCertificate != null)
					{
						RecipientCertHolder.NativeCertificate.Invalidate();
					}
					RecipientCert = null;
				}
			}
		}
		
		public CertificateList2 GetExtraCertificates()
		{
			CertificateList2 result = ExtraCerts;
			return result;
		}
		
		/// <summary>
		/// Compared against the owned list rather than the alias. Null clears only ExtraCertsRef
		/// and keeps the list's entries, which PrepareSigner then skips.
		/// </summary>
		public void SetExtraCertificates(CertificateList2 value)
		{
			if ((object) value != ExtraCerts)
			{
				if (StreamUtils.IsNotNull(value))
				{
					ExtraCerts.CopyFrom((ObjectCollection) value);
					ExtraCertsRef = ExtraCerts;
				}
				else
				{
					ExtraCertsRef = null;
				}
			}
		}
		
		public int GetSignatureType()
		{
			int result = SignatureKind;
			return result;
		}
		
		public void SetSignatureType(int value)
		{
			SignatureKind = value;
		}
		
		/// <summary>
		/// The algorithm is held on FMessageSigner as an id and converted to and from its name by
		/// CryptoHelpers.
		/// </summary>
		public string GetHashAlgorithm()
		{
			string result = CryptoHelpers.GetHashAlgorithmName(FMessageSigner.HashAlgorithm);
			return result;
		}
		
		public void SetHashAlgorithm(string value)
		{
			FMessageSigner.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(value);
		}
		
		public string GetMacAlgorithm()
		{
			string result = CryptoHelpers.GetDigestAlgorithmName(FMessageSigner.MacAlgorithm);
			return result;
		}
		
		public void SetMacAlgorithm(string value)
		{
			FMessageSigner.MacAlgorithm = CryptoHelpers.GetDigestAlgorithmId(value);
		}
		
		public string GetSigningTime()
		{
			string result = ValueUtilities.FormatDateTime(FMessageSigner.SigningTime);
			return result;
		}
		
		public void SetSigningTime(string value)
		{
			FMessageSigner.SigningTime = ValueUtilities.ParseDateTime(value);
		}
		
		public string GetTspServer()
		{
			string result = TspServerUrl;
			return result;
		}
		
		public void SetTspServer(string value)
		{
			TspServerUrl = value;
		}
		
		public RawAttributeList GetAuthenticatedAttributes()
		{
			RawAttributeList result = AuthAttributes;
			return result;
		}
		
		/// <summary>
		/// Null clears only the alias: AuthAttributes keeps its entries and AddAttribute still
		/// appends to it, but PrepareSigner passes null as the source.
		/// </summary>
		public void SetAuthenticatedAttributes(RawAttributeList value)
		{
			if ((object) value != AuthAttributes)
			{
				if (StreamUtils.IsNotNull(value))
				{
					AuthAttributes.CopyFrom(value);
					AuthAttributesCopy = AuthAttributes;
				}
				else
				{
					AuthAttributesCopy = null;
				}
			}
		}
		
		public RawAttributeList GetUbribemexatedAttributes()
		{
			RawAttributeList result = UnauthAttributes;
			return result;
		}
		
		public void SetUbribemexatedAttributes(RawAttributeList value)
		{
			if ((object) value != UnauthAttributes)
			{
				if (StreamUtils.IsNotNull(value))
				{
					UnauthAttributes.CopyFrom(value);
					UnauthAttributesCopy = UnauthAttributes;
				}
				else
				{
					UnauthAttributesCopy = null;
				}
			}
		}
		
		public bool GetInputIsHash()
		{
			bool result = InputIsHash;
			return result;
		}
		
		public void SetInputIsHash(bool value)
		{
			InputIsHash = value;
		}
		
		/// <summary>
		/// Disposes each owned object through DisposeAndNull, nulling its field, and calls the base
		/// class last.
		/// </summary>
		public override void DisposeManaged()
		{
			object temp = SignerCertHolder;
			ValueUtilities.DisposeAndNull(ref temp);
			SignerCertHolder = (CertificateEntry) temp;
			temp = RecipientCertHolder;
			ValueUtilities.DisposeAndNull(ref temp);
			RecipientCertHolder = (CertificateEntry) temp;
			temp = ExtraCerts;
			ValueUtilities.DisposeAndNull(ref temp);
			ExtraCerts = (CertificateList2) temp;
			temp = FMessageSigner;
			ValueUtilities.DisposeAndNull(ref temp);
			FMessageSigner = (SBMessages.TElMessageSigner) temp;
			temp = FSigningCerts;
			ValueUtilities.DisposeAndNull(ref temp);
			FSigningCerts = (SBCustomCertStorage.TElMemoryCertStorage) temp;
			temp = TimestampClient;
			ValueUtilities.DisposeAndNull(ref temp);
			TimestampClient = (FileTspClient) temp;
			temp = AuthAttributes;
			ValueUtilities.DisposeAndNull(ref temp);
			AuthAttributes = (RawAttributeList) temp;
			temp = UnauthAttributes;
			ValueUtilities.DisposeAndNull(ref temp);
			UnauthAttributes = (RawAttributeList) temp;
			temp = SignerCertHolder;
			ValueUtilities.DisposeAndNull(ref temp);
			SignerCertHolder = (CertificateEntry) temp;
			temp = ExtraCerts;
			ValueUtilities.DisposeAndNull(ref temp);
			ExtraCerts = (CertificateList2) temp;
			temp = AsyncSettings;
			ValueUtilities.DisposeAndNull(ref temp);
			AsyncSettings = (ExternalCryptoSettings) temp;
			temp = CertValidatorTrackerField;
			ValueUtilities.DisposeAndNull(ref temp);
			CertValidatorTrackerField = (CertValidatorBinding) temp;
			temp = NativeExtraCerts;
			ValueUtilities.DisposeAndNull(ref temp);
			NativeExtraCerts = (CertificateList2) temp;
			temp = CollectedCerts;
			ValueUtilities.DisposeAndNull(ref temp);
			CollectedCerts = (CertificateList2) temp;
			temp = FNativeTLSClientChain;
			ValueUtilities.DisposeAndNull(ref temp);
			FNativeTLSClientChain = (SBCustomCertStorage.TElMemoryCertStorage) temp;
			temp = TlsSession;
			ValueUtilities.DisposeAndNull(ref temp);
			TlsSession = (ConnectionInfoCore) temp;
			temp = HttpClientSettings;
			ValueUtilities.DisposeAndNull(ref temp);
			HttpClientSettings = (ProxyOptions) temp;
			temp = CookieCacheStore;
			ValueUtilities.DisposeAndNull(ref temp);
			CookieCacheStore = (SocketSettingsStore) temp;
			temp = ValidationSettings;
			ValueUtilities.DisposeAndNull(ref temp);
			ValidationSettings = (TlsSettingsData) temp;
			base.DisposeManaged();
		}
		
		/// <summary>
		/// Registration goes through RegisterType, which calls Open2 on
		/// ProviderSettings.ProviderFactory.Instance and does not use its converter argument;
		/// unregistering mirrors this with Close2.
		/// </summary>
		public new static void RegisterComponent()
		{
			RegisterType(SignerComponent.SignerComponentFactory.Instance86);
		}
		
		/// <summary>
		/// The factory singleton also serves as the value converter that GetConfig and SetConfig
		/// use.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return SignerComponent.SignerComponentFactory.Instance86;
		}
		
		public new static void RegisterType(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}
		
		public new static void UnregisterComponent()
		{
			UnregisterType(SignerComponent.SignerComponentFactory.Instance86);
		}
		
		public new static void UnregisterType(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}
		
		/// <summary>
		/// Factory that creates components; its singleton Instance86 is built once by the static
		/// constructor.
		/// </summary>
		public class SignerComponentFactory : ProviderSettings.ProviderFactory
		{
			public static readonly SignerComponent.SignerComponentFactory Instance86;
			
			protected internal SignerComponentFactory() { }
			
			public override Type GetComponentType()
			{
				return typeof(SignerComponent);
			}
			
			public override object CreateComponent(object owner, object options)
			{
				return new SignerComponent(owner, options);
			}
			
			/// <summary>
			/// Open2 and Close2 route back to the static RegisterType and UnregisterType.
			/// </summary>
			public override void Open2()
			{
				SignerComponent.RegisterType(this);
			}
			
			public override void Close2()
			{
				SignerComponent.UnregisterType(this);
			}
			
			static SignerComponentFactory()
			{
				Instance86 = new SignerComponent.SignerComponentFactory();
			}
		}
	}
}
