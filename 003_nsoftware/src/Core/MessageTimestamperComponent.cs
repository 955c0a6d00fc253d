/*
 * Timestamps a message read from a file path, a caller's stream or a byte array, and writes the
 * timestamped result to a file, a caller's stream or the OutputData buffer. Timestamp checks the
 * input and output settings, configures the shared TspClient with the server URL and hash
 * algorithm, registers it with FMessageTimestamper and runs the operation. During that run the
 * TspClient calls back into HandleBeforeRequest, which pushes the current URL, attempt count and
 * policy into it and hooks the TLS validation callbacks, and into HandleTimestampNeeded, which
 * lets the event sink supply the server response. The TLS callbacks record their results in
 * ValidationStateStore and ValidatedCertificates, and GetConfig reads them back out. ResetState
 * rebuilds the clients and restores defaults; both the constructor and ClearState call it.
 */
using System;
using System.IO;
using App.Events;

namespace Core
{
	[TypeInfoAttribute("MessageTimestamper", 287, "")]
	public class MessageTimestamperComponent : ProviderSettings
	{
		/// <summary>
		/// Set only by the constructor, and only when the owner implements ITimestampEvents.
		/// Otherwise it stays null, and every Fire* call in this class is skipped.
		/// </summary>
		protected internal ITimestampEvents EventSink;
		
		/// <summary>
		/// Recreated by every ResetState. The config keys and properties that write into it
		/// (UseUndefSize, MediaType, ProtectMetadata, ExcludeContent, DataUri, TimestampType) are
		/// therefore lost on ClearState.
		/// </summary>
		protected internal SBMessages.TElMessageTimestamper FMessageTimestamper;
		
		/// <summary>
		/// Recreated by ResetState with its three handlers attached. Timestamp configures it and
		/// adds it to FMessageTimestamper.
		/// </summary>
		protected internal FileTspClient TspClient;
		
		/// <summary>
		/// The three input sources are checked in priority order by Timestamp: a non-empty path
		/// wins, then a non-null stream, then InputDataBuffer.
		/// </summary>
		protected internal string InputFilePath;
		protected internal string OutputFilePath;
		protected internal System.IO.Stream InputStreamBuffer; 
		protected internal System.IO.Stream OutputStreamBuffer; 
		protected internal byte[] InputDataBuffer; 
		/// <summary>
		/// Filled only when neither an output path nor an output stream is set. Timestamp resets it
		/// to empty bytes at the start of every run.
		/// </summary>
		protected internal byte[] OutputDataBuffer;
		
		protected internal string MessageFileName;
		/// <summary>
		/// Copied into FMessageTimestamper just before each Timestamp call.
		/// </summary>
		protected internal bool InputIsHash;
		protected internal string TempPath;
		
		
		protected internal string TimestampServerUrl;
		protected internal string HashAlgorithm;
		protected internal string RequestPolicy;
		/// <summary>
		/// HandleTimestampNeeded clears this at the start of each request. A handler of the
		/// TimestampRequest notification can fill it, for example through the TimestampResponse
		/// config key, and then the FireTimestampRequest step is skipped.
		/// </summary>
		protected internal string TimestampResponse;
		/// <summary>
		/// Default 1. Copied into TspClient.MaxAttempts before every request and again after every
		/// TSP error.
		/// </summary>
		protected internal int AttemptCount;
		
		/// <summary>
		/// All three option stores are reset by ResetState. They are passed in the same order to
		/// CertValidatorBinding and to HttpProxyConfigurator.ApplySettings.
		/// </summary>
		protected internal ProxyOptions ClientOptionsStore;
		protected internal SocketSettingsStore ProxyOptionsStore;
		protected internal TlsSettingsData CertificateOptionsStore;
		/// <summary>
		/// Attached to each certificate validator as it is prepared, and detached once that
		/// validator finishes.
		/// </summary>
		protected internal CertValidatorBinding CertValidatorHookStore;
		
		/// <summary>
		/// The list this component owns. ValidationChain either refers to this same list or is
		/// null, so clearing this list also empties ValidationChain.
		/// </summary>
		protected internal CertificateList2 ClientChainStorage;
		protected internal CertificateList2 ValidationChain;
		/// <summary>
		/// Collects every certificate seen by the TLS callbacks. It is cleared at the start of
		/// Timestamp and by ResetState.
		/// </summary>
		protected internal CertificateList2 ValidatedCertificates;
		/// <summary>
		/// Given to the TLS client as its ClientCertStorage once a server certificate is accepted.
		/// Each time, it is refilled from ValidationChain, or emptied when ValidationChain is null.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeTLSClientChain;
		
		/// <summary>
		/// Holds the TLS results exposed by the TLS* config keys. It is re-initialised by
		/// ResetState, by Timestamp, and by HandleBeforeRequest for network URLs.
		/// </summary>
		protected internal ConnectionInfoCore ValidationStateStore;

		/// <summary>
		/// DisposeAndNull takes a ref object, so the typed field is passed through a local object
		/// variable. Whatever value it leaves there is cast back into the field.
		/// </summary>
		private static void ReleaseField<T>(ref T field) where T : class
		{
			object obj = field;
			ValueUtilities.DisposeAndNull(ref obj);
			field = (T) obj;
		}

		/// <summary>
		/// The order matters. The TLS collections are cleared first. Then the TSP client and the
		/// timestamper are disposed and rebuilt with their handlers. The option stores are reset
		/// before CertValidatorHookStore is built, because the binding is constructed from them.
		/// InputDataBuffer and OutputDataBuffer are not touched here.
		/// </summary>
		internal void ResetState()
		{

			// TLS stuff
			ClientChainStorage.Clear();
			ValidatedCertificates.Clear();
			FNativeTLSClientChain.Clear();
			ValidationStateStore.Initialize();

			
			if (TspClient != null)
				 ReleaseField(ref TspClient);
			
			// The new client subscribes to the three events that route its work back into this
			// component: before each attempt, when a response is needed, and on error.
			TspClient = new FileTspClient();
			TspClient.BeforeAttempt += HandleBeforeRequest;
			TspClient.OnTimestampNeeded += HandleTimestampNeeded;
			TspClient.OnTSPError += HandleTspError;
			
			if (FMessageTimestamper != null)
				 ReleaseField(ref FMessageTimestamper);
			
			FMessageTimestamper = new SBMessages.TElMessageTimestamper(null);
			FMessageTimestamper.OnProgress += HandleProgress;
			
			ClientOptionsStore.ResetDefaults();
			ProxyOptionsStore.ResetDefaults();
			CertificateOptionsStore.ResetToDefaults();
			
			if (CertValidatorHookStore != null)
				 ReleaseField(ref CertValidatorHookStore);
			
			// Built after the stores are reset, so the binding receives the freshly defaulted
			// stores.
			CertValidatorHookStore = new CertValidatorBinding(ProxyOptionsStore, ClientOptionsStore, CertificateOptionsStore, null);
			
			// Caller-supplied streams are only dereferenced here, never disposed. Timestamp
			// follows the same rule for streams it did not open.
			InputFilePath = "";
			OutputFilePath = "";
			MessageFileName = "";
			TempPath = "";
			InputStreamBuffer = null;
			OutputStreamBuffer = null;
			TimestampServerUrl = "";
			// Default hash algorithm, passed to TspClient.Configure by each Timestamp call.
			HashAlgorithm = "SHA256";
			RequestPolicy = "";
			AttemptCount = 1;
			TimestampResponse = "";

			InputIsHash = false;
		}
        /// <summary>
        /// Server-certificate callback from the HTTP client. It acts only when the sender is a
        /// TElCustomSimpleSSLClient. For the leaf certificate, the library's verdict seeds a bool
        /// decision that the event sink may overturn. For example, if the library reports cvInvalid
        /// but the sink sets the decision to true, Validity becomes cvOk and the client certificate
        /// storage is installed.
        /// </summary>
        protected internal void tsbCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (!(Sender is SBSimpleSSL.TElCustomSimpleSSLClient))
				return;
			
			SBSimpleSSL.TElCustomSimpleSSLClient client = Sender as SBSimpleSSL.TElCustomSimpleSSLClient;
			ValidationStateStore.ClientAuthRequested2 = client.ConnectionInfo.ClientAuthRequested;
			// A certificate counts as the leaf when it has no chain, or when it is the first entry
			// of its own chain.
			if ((X509Certificate.Chain != null) ? X509Certificate.Chain[0].Equals(X509Certificate) : true)
			{
				StorageCopier.CopyCertificates(X509Certificate, ValidatedCertificates, true);
				bool valid = (Validity == SBX509.TSBCertificateValidity.cvOk);
				// PackBool yields a bool array that the sink can modify during the event;
				// UnpackBool reads the final decision back.
				var actions = ValueUtilities.PackBool(valid);
				// When there is no sink, the decision stays exactly as the library reported it.
				if (EventSink != null)
					EventSink.FireTLSCertValidate(client.RemoteHost, client.RemoteIP, actions);
				if (ValueUtilities.UnpackBool(actions))
				{
					Validity = SBX509.TSBCertificateValidity.cvOk;
					// Acceptance also installs FNativeTLSClientChain on the connection, refilled
					// from ValidationChain or emptied when none is set.
					if (ValidationChain != null)
						StorageCopier.CopyCertificates(ValidationChain, FNativeTLSClientChain, true);
					else
						FNativeTLSClientChain.Clear();
					client.ClientCertStorage = FNativeTLSClientChain;
				}
				else
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
			else {
				// Non-leaf certificates are passed as valid here, so only the leaf's decision
				// affects the connection.
				Validity = SBX509.TSBCertificateValidity.cvOk;
			}
		}
		
		/// <summary>
		/// Pairs with the finished callback, which calls Detach on the same validator; the binding
		/// stays attached for the whole validation.
		/// </summary>
		protected internal void tsbsslCertValidatorPreparedEventCallback(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			CertValidatorHookStore.Attach(CertValidator);
		}

		/// <summary>
		/// Runs after full chain validation. It stores the log, result, details and client-auth
		/// flag in ValidationStateStore and records the certificate. When AutoValidateCertificates
		/// is on and a sink exists, the sink can then override the verdict, in the same way as the
		/// per-certificate callback.
		/// </summary>
		protected internal void tsbsslCertValidatorFinishedEventCallback(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (!(Sender is SBSimpleSSL.TElCustomSimpleSSLClient))
				return;
			
			SBSimpleSSL.TElCustomSimpleSSLClient client = Sender as SBSimpleSSL.TElCustomSimpleSSLClient;
			// The log is appended rather than replaced. It therefore collects every validation
			// since ValidationStateStore was last initialised.
			ValidationStateStore.ValidationLog2 = ValidationStateStore.ValidationLog2 + CertValidator.InternalLogger.Log.Text;
			ValidationStateStore.ChainValidationResultValue = CryptoHelpers.ConvertCertificateValidity(Validity);
			ValidationStateStore.ChainValidationDetailsValue = CryptoHelpers.PassThroughInt(Reason);
			ValidationStateStore.ClientAuthRequested2 = client.ConnectionInfo.ClientAuthRequested;
			StorageCopier.CopyCertificates(Cert, ValidatedCertificates, true);
			// Without AutoValidateCertificates or without a sink, Validity is left as the
			// validator set it.
			if ((CertificateOptionsStore.AutoValidateCertificates && (EventSink != null)))
			{
				bool[] actions;
				if (Validity == SBX509.TSBCertificateValidity.cvOk)
					actions = ValueUtilities.PackBool(true);
				else
					actions = ValueUtilities.PackBool(false);
				EventSink.FireTLSCertValidate(client.RemoteHost, client.RemoteIP, actions);
				if (ValueUtilities.UnpackBool(actions))
				{
					Validity = SBX509.TSBCertificateValidity.cvOk;
					if (ValidationChain != null)
						StorageCopier.CopyCertificates(ValidationChain, FNativeTLSClientChain, true);
					else
						FNativeTLSClientChain.Clear();
					client.ClientCertStorage = FNativeTLSClientChain;
				}
				else
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
			// Undoes the Attach made when this validator was prepared.
			CertValidatorHookStore.Detach(CertValidator);
		}

		/// <summary>
		/// Lets the application supply the TSP server's response. The whole request is read from
		/// position zero and converted to text. The sink first gets a TimestampRequest
		/// notification, then a TimestampRequest event if no response was set yet. success becomes
		/// true only after the response bytes have been written.
		/// </summary>
		protected internal void HandleTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream response, ref bool success)
		{
			byte[] requestBytes = null;
			
			success = false;
			// The array is sized to the full request length, and the position is rewound so
			// reading starts at the first byte wherever the writer left the stream.
			SBUtils.__Global.SetLength(ref requestBytes, (int) request.Length);
			request.Position = 0;

			request.Read(requestBytes, 0, requestBytes.Length);

			string requestText = ValueUtilities.BinaryToString(requestBytes, 0, requestBytes.Length);
			
			// Any response set before this request is discarded. Only one set during the
			// notification, or returned by the event, is used.
			TimestampResponse = "";

			byte[] responseBytes;
			
			if (EventSink != null)
            {
                EventSink.FireNotification("TimestampRequest", requestText);
                // A null response and an empty response are treated alike, as length zero.
                if ((TimestampResponse == null ? 0 : TimestampResponse.Length) == 0)
                {
                    // The sink writes its response text into action; UnpackString reads it back
                    // afterwards.
                    var action = ValueUtilities.PackString("");
                    var actions = ValueUtilities.PackBool(true);
                    EventSink.FireTimestampRequest(TimestampServerUrl, requestText, action, actions);
                    TimestampResponse = ValueUtilities.UnpackString(action);
                }
            }
			
			// If StringToBinary or Write throws, the exception is swallowed and success stays
			// false.
			if ((TimestampResponse == null ? 0 : TimestampResponse.Length) > 0)
			{
				try 
				{
					responseBytes = ValueUtilities.StringToBinary(TimestampResponse);
					response.Write(responseBytes, 0, (responseBytes != null ? responseBytes.Length : 0));
					success = true;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Reports the error as a TimestampError notification, with the text built by
		/// FormatResultMessage. It then sets MaxAttempts on the reporting client back to
		/// AttemptCount.
		/// </summary>
		protected internal void HandleTspError(object sender, int errorCode, int status, int failureInfo, string message)
		{
			if (EventSink != null)
				EventSink.FireNotification("TimestampError", FileTspClient.FormatResultMessage(errorCode, status, failureInfo, message));
			if (sender is FileTspClient)
				(sender as FileTspClient).MaxAttempts = AttemptCount;
		}

		/// <summary>
		/// Forwards timestamper progress as a Progress notification. cancel is never changed, so
		/// the operation always continues.
		/// </summary>
		protected internal void HandleProgress(object sender, long total, long processed, ref bool cancel)
		{
			if (EventSink != null)
				EventSink.FireNotification("Progress", StreamUtils.BuildRangePath(total, processed));
		}

		/// <summary>
		/// Runs before each request attempt and pushes the current settings into the client, so
		/// changes made since Configure take effect.
		/// </summary>
		protected internal void HandleBeforeRequest(object sender)
		{
			if (!(sender is FileTspClient))
				return;
			FileTspClient tspClient = sender as FileTspClient;
			
			if (EventSink != null)
				EventSink.FireNotification("BeforeTimestamp", "");
			// The URL is overridden only when TimestampServerUrl is non-empty.
			tspClient.MaxAttempts = AttemptCount;
			if (!ValueUtilities.IsNullOrEmptyString(TimestampServerUrl))
				tspClient.Url = TimestampServerUrl;
			
			// An empty RequestPolicy clears ReqPolicy with an empty array, so a policy from an
			// earlier call does not linger.
			if (!ValueUtilities.IsNullOrEmptyString(RequestPolicy))
				tspClient.ReqPolicy = SBStrUtils.__Global.StrToOID(RequestPolicy);
			else
				tspClient.ReqPolicy = SBUtils.__Global.EmptyArray();
			
			// For network URLs, the TLS state is reset and the HTTP client gets the validation
			// callbacks.
			if (tspClient.IsNetworkUrl())
			{
				ValidationStateStore.Initialize();
				var client = tspClient.HTTPClient;
				// Removing each handler before adding it leaves exactly one subscription per
				// event, even though this runs on every attempt against the same HTTP client.
				client.OnCertificateValidate -= tsbCertificateValidateEventCallback;
				client.OnCertValidatorPrepared -= tsbsslCertValidatorPreparedEventCallback;
				client.OnCertValidatorFinished -= tsbsslCertValidatorFinishedEventCallback;
				client.OnCertificateValidate += tsbCertificateValidateEventCallback;
				client.OnCertValidatorPrepared += tsbsslCertValidatorPreparedEventCallback;
				client.OnCertValidatorFinished += tsbsslCertValidatorFinishedEventCallback;

				// Applies the proxy, client and TLS options to the HTTP client, then sets up
				// cookie caching.
				HttpProxyConfigurator.ApplySettings(client, ProxyOptionsStore, ClientOptionsStore, CertificateOptionsStore);
				SetupCookieCaching(client);
			}
		}

		/// <summary>
		/// Keys are matched ignoring case, and unknown keys fall through to the base class.
		/// TimestampType returns GetTimestampTypeName's text directly instead of passing it through
		/// the converter.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "UseUndefSize"))
				result = GetConverter().FormatBool(FMessageTimestamper.UseUndefSize);
			else if (ValueUtilities.EqualsIgnoreCase(name, "MediaType"))
				result = GetConverter().FormatString(FMessageTimestamper.MediaType);
			else if (ValueUtilities.EqualsIgnoreCase(name, "ProtectMetadata"))
				result = GetConverter().FormatBool(FMessageTimestamper.ProtectMetadata);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
				result = GetConverter().FormatString(TempPath);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSClientAuthRequested"))
				result = GetConverter().FormatBool(ValidationStateStore.ClientAuthRequested);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSValidationLog"))
				result = GetConverter().FormatString(ValidationStateStore.ValidationLog2);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSChainValidationResult"))
				result = GetConverter().FormatLong(ValidationStateStore.ChainValidationResultValue);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TLSChainValidationDetails"))
				result = GetConverter().FormatLong(ValidationStateStore.ChainValidationDetailsValue);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampResponse"))
				result = GetConverter().FormatString(TimestampResponse);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampType"))
				result = GetTimestampTypeName();
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspHashAlgorithm"))
				result = GetConverter().FormatString(HashAlgorithm);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspReqPolicy"))
				result = GetConverter().FormatString(RequestPolicy);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspAttemptCount"))
				result = GetConverter().FormatLong(AttemptCount);
			else
				result = base.GetConfig(name);
			return result;
		}

		/// <summary>
		/// Only the keys listed here are stored by this class. The TLS* result keys are not handled
		/// here, so they fall through to base.SetConfig.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "UseUndefSize"))
				FMessageTimestamper.UseUndefSize = GetConverter().ParseBoolValue(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "MediaType"))
				FMessageTimestamper.MediaType = GetConverter().FormatRaw(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "ProtectMetadata"))
				FMessageTimestamper.ProtectMetadata = GetConverter().ParseBoolValue(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
				TempPath = GetConverter().FormatRaw(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampResponse"))
				TimestampResponse = GetConverter().FormatRaw(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TimestampType"))
				SetTimestampTypeName(GetConverter().FormatRaw(value));
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspHashAlgorithm"))
				HashAlgorithm = GetConverter().FormatString(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspReqPolicy"))
				RequestPolicy = GetConverter().FormatString(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TspAttemptCount"))
				AttemptCount = GetConverter().ParseIntValue(value);
			else
				base.SetConfig(name, value);
		}

		/// <summary>
		/// The base state is cleared first, then this component's clients, stores and defaults are
		/// rebuilt.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			ResetState();
		}

		public string GetInputFilePath()
		{
			var result = InputFilePath;
			return result;
		}

		public void SetInputFilePath(string value)
		{
			InputFilePath = value;
		}

		public string GetOutputFilePath()
		{
			var result = OutputFilePath;
			return result;
		}

		public void SetOutputFilePath(string value)
		{
			OutputFilePath = value;
		}

		public System.IO.Stream GetInputStream()
		{
			var result = InputStreamBuffer;
			return result;
		}

		public void SetInputStream(System.IO.Stream value)
		{
			InputStreamBuffer = value;
		}

		public System.IO.Stream GetOutputStream()
		{
			var result = OutputStreamBuffer;
			return result;
		}

		public void SetOutputStream(System.IO.Stream value)
		{
			OutputStreamBuffer = value;
		}

		public byte[] GetInputData()
		{
			var result = InputDataBuffer;
			return result;
		}

		public void SetInputData(byte[] value)
		{
			InputDataBuffer = ValueUtilities.CloneBytes(value);
		}

		public byte[] GetOutputData()
		{
			var result = OutputDataBuffer;
			return result;
		}

		public string GetTimestampServer()
		{
			var result = TimestampServerUrl;
			return result;
		}

		public void SetTimestampServer(string value)
		{
			TimestampServerUrl = value;
		}

		/// <summary>
		/// ExcludeContent is stored inverted, as FMessageTimestamper.IncludeContent.
		/// </summary>
		public bool GetExcludeContent()
		{
			var result = !FMessageTimestamper.IncludeContent;
			return result;
		}

		public void SetExcludeContent(bool value)
		{
			FMessageTimestamper.IncludeContent = !value;
		}

		public string GetDataUri()
		{
			var result = FMessageTimestamper.DataURI;
			return result;
		}

		public void SetDataUri(string value)
		{
			FMessageTimestamper.DataURI = value;
		}

		public string GetFileName()
		{
			var result = MessageFileName;
			return result;
		}

		public void SetFileName(string value)
		{
			MessageFileName = value;
		}

		/// <summary>
		/// Maps the three known types to their names. Any other value yields an empty string.
		/// </summary>
		public string GetTimestampTypeName()
		{
			string result = "";
			switch (FMessageTimestamper.TimestampType)
			{
				case SBMessages.TSBMessageTimestamperTimestampType.mttRFC5544:
					result = "RFC5544";
					break;
				case SBMessages.TSBMessageTimestamperTimestampType.mttCMS:
					result = "CMS";
					break;
				case SBMessages.TSBMessageTimestamperTimestampType.mttTSPReply:
					result = "TSPReply";
					break;
			}
			return result;
		}

		/// <summary>
		/// Unrecognised names are ignored, and the current type is kept.
		/// </summary>
		public void SetTimestampTypeName(string value)
		{
			if (SBStrUtils.__Global.StringEquals(value, "RFC5544", true))
				FMessageTimestamper.TimestampType = SBMessages.TSBMessageTimestamperTimestampType.mttRFC5544;
			else if (SBStrUtils.__Global.StringEquals(value, "CMS", true))
				FMessageTimestamper.TimestampType = SBMessages.TSBMessageTimestamperTimestampType.mttCMS;
			else if (SBStrUtils.__Global.StringEquals(value, "TSPReply", true))
				FMessageTimestamper.TimestampType = SBMessages.TSBMessageTimestamperTimestampType.mttTSPReply;
		}

		/// <summary>
		/// Numeric form of the same mapping: 1 = RFC5544, 2 = CMS, 3 = TSPReply, and 0 for anything
		/// else. For example, after SetTimestampTypeCode(2), TimestampType returns "CMS".
		/// </summary>
		public int GetTimestampTypeCode()
		{
			int result = 0;
			switch (FMessageTimestamper.TimestampType)
			{
				case SBMessages.TSBMessageTimestamperTimestampType.mttRFC5544:
					result = 1;
					break;
				case SBMessages.TSBMessageTimestamperTimestampType.mttCMS:
					result = 2;
					break;
				case SBMessages.TSBMessageTimestamperTimestampType.mttTSPReply:
					result = 3;
					break;
			}
			return result;
		}

		/// <summary>
		/// Values other than 1, 2 and 3 are ignored, and the type is unchanged.
		/// </summary>
		public void SetTimestampTypeCode(int value)
		{
			if (value == 1)
				FMessageTimestamper.TimestampType = SBMessages.TSBMessageTimestamperTimestampType.mttRFC5544;
			else if (value == 2)
				FMessageTimestamper.TimestampType = SBMessages.TSBMessageTimestamperTimestampType.mttCMS;
			else if (value == 3)
				FMessageTimestamper.TimestampType = SBMessages.TSBMessageTimestamperTimestampType.mttTSPReply;
		}

		public string GetHashAlgorithm()
		{
			var result = HashAlgorithm;
			return result;
		}

		public void SetHashAlgorithm(string value)
		{
			HashAlgorithm = value;
		}

		public bool GetInputIsHash()
		{
			var result = InputIsHash;
			return result;
		}

		public void SetInputIsHash(bool value)
		{
			InputIsHash = value;
		}

		public ProxyOptions GetClientOptions()
		{
			var result = ClientOptionsStore;
			return result;
		}

		public SocketSettingsStore GetProxyOptions()
		{
			var result = ProxyOptionsStore;
			return result;
		}

		public TlsSettingsData GetCertificateOptions()
		{
			var result = CertificateOptionsStore;
			return result;
		}

		public CertificateList2 GetValidationChain()
		{
			var result = ValidationChain;
			return result;
		}

		/// <summary>
		/// Passing the list already held does nothing, which also covers passing back
		/// ClientChainStorage itself. A non-null list is copied into the owned ClientChainStorage,
		/// and ValidationChain then points at that owned copy. Passing null empties the owned list
		/// and sets ValidationChain to null.
		/// </summary>
		public void SetValidationChain(CertificateList2 value)
		{
			if ((object) value != (object) ValidationChain)
			{
				if (StreamUtils.IsNotNull(value))
				{
					ClientChainStorage.CopyFrom((ObjectCollection) value);
					ValidationChain = ClientChainStorage;
				}
				else
				{
					ClientChainStorage.Clear();
					ValidationChain = null;
				}
			}
		}

		public CertificateList2 GetValidatedCertificates()
		{
			var result = ValidatedCertificates;
			return result;
		}

		/// <summary>
		/// TspClient, FMessageTimestamper and CertValidatorHookStore are nulled first, so
		/// ResetState skips disposing them. The collections and stores must exist before ResetState
		/// runs, because it clears and resets them.
		/// </summary>
		public MessageTimestamperComponent(object owner, object context) : base(owner, context)
		{
			if (owner is ITimestampEvents)
				EventSink = (ITimestampEvents) owner;
			TspClient = null;
			FMessageTimestamper = null;
			
			ClientChainStorage = new CertificateList2();
			ValidationChain = ClientChainStorage;
			ValidatedCertificates = new CertificateList2();
			FNativeTLSClientChain = new SBCustomCertStorage.TElMemoryCertStorage(null);
			ValidationStateStore = new ConnectionInfoCore();
			ClientOptionsStore = new ProxyOptions();
			ProxyOptionsStore = new SocketSettingsStore();
			CertificateOptionsStore = new TlsSettingsData();
			CertValidatorHookStore = null;
			
			// Builds the TSP client, the timestamper and the validator binding, and sets the
			// defaults.
			ResetState();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		/// <summary>
		/// Releases each object this component created. ValidationChain is not released separately,
		/// because it is either ClientChainStorage or null.
		/// </summary>
		public override void DisposeManaged()
		{
			 ReleaseField(ref TspClient);
			 ReleaseField(ref FMessageTimestamper);
			 ReleaseField(ref CertValidatorHookStore);
			 ReleaseField(ref ClientChainStorage);
			 ReleaseField(ref ValidatedCertificates);
			 ReleaseField(ref FNativeTLSClientChain);
			 ReleaseField(ref ValidationStateStore);
			 ReleaseField(ref CertificateOptionsStore);
			 ReleaseField(ref ClientOptionsStore);
			 ReleaseField(ref ProxyOptionsStore);
			base.DisposeManaged();
		}

		/// <summary>
		/// Passes the factory singleton to RegisterType, which ignores its argument and calls Open2
		/// on ProviderSettings.ProviderFactory.Instance.
		/// </summary>
		public static void RegisterSelf()
		{
			RegisterType(MessageTimestamperComponent.MessageTimestamperFactory.Instance100);
		}

		public static void UnregisterSelf()
		{
			UnregisterType(MessageTimestamperComponent.MessageTimestamperFactory.Instance100);
		}

		/// <summary>
		/// The rules are checked before any stream is opened. At least one input must exist. The
		/// input path and input stream are mutually exclusive, as are the output path and output
		/// stream. A server URL with an http, https or virtual prefix is required. Streams opened
		/// here are disposed afterwards, while caller-supplied streams are left open.
		/// </summary>
		[MethodInfoAttribute("Timestamp")]
		public void Timestamp()
		{
			// For example, with no path, no stream and a zero-length InputData, this throws.
			if (ValueUtilities.IsNullOrEmptyString(InputFilePath) && InputStreamBuffer == null && (InputDataBuffer == null || InputDataBuffer.Length == 0))
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			
			// InputData may be set alongside a path or a stream; it is simply ignored because of
			// the priority order.
			if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && InputStreamBuffer != null)
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			
			if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && File.Exists(InputFilePath) == false)
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
			
			if (!ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamBuffer != null)
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			
			
			// Removing the client at index 0 before adding TspClient keeps repeated Timestamp
			// calls from registering it again and again.
			FMessageTimestamper.RemoveTSPClient(0);
			if (!ValueUtilities.IsNullOrEmptyString(TimestampServerUrl))
			{
				// The prefix check passes the same third argument as the other string helpers
				// here; other schemes end in the unsupported-type error.
				if ((SBStrUtils.__Global.StringStartsWith(TimestampServerUrl, "http://", true) || SBStrUtils.__Global.StringStartsWith(TimestampServerUrl, "https://", true)) || SBStrUtils.__Global.StringStartsWith(TimestampServerUrl, "virtual://", true))
				{
					TspClient.Configure(TimestampServerUrl, HashAlgorithm, "", 28932);
					FMessageTimestamper.AddTSPClient(TspClient);
				}
				else
					ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type");
			}
			else
				ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
			
			// Reset up front, so OutputData is empty rather than stale if this run fails.
			OutputDataBuffer = ValueUtilities.EmptyBytes();
			
			// Priority order: input path, then input stream, then a memory stream built over
			// InputDataBuffer.
			System.IO.Stream inputStream = !ValueUtilities.IsNullOrEmptyString(InputFilePath) ? StreamUtils.OpenReadStream(InputFilePath) : 
				InputStreamBuffer == null ? StreamUtils.CreateMemoryStream(InputDataBuffer) : InputStreamBuffer;
			
			// Cleared so that the TLS results describe only this run.
			ValidatedCertificates.Clear();
			ValidationStateStore.Initialize();

			try 
            {
				System.IO.Stream outputStream = !ValueUtilities.IsNullOrEmptyString(OutputFilePath) ? StreamUtils.CreateWriteStream(OutputFilePath) :
                    OutputStreamBuffer == null ? new MemoryStream() : OutputStreamBuffer;
				
				try {
                    // The intercept sees the timestamper before FileName and InputIsHash are set
                    // for this run.
                    RaiseIntercept(0, "MessageTimestamper.BeforeTimestamp.MessageTimestamper", FMessageTimestamper);

					// Without an explicit FileName, the file-name part of the input path is used.
					if (ValueUtilities.IsNullOrEmptyString(MessageFileName))
						FMessageTimestamper.FileName = SBStrUtils.__Global.SBExtractFileName(InputFilePath);
					else
						FMessageTimestamper.FileName = MessageFileName;
					FMessageTimestamper.InputIsHash = InputIsHash;
					// A non-zero result is rethrown with the same code. The finally blocks still
					// release the streams opened here.
					int err = FMessageTimestamper.Timestamp(inputStream, outputStream, 0);
					if (err != 0)
						ValueUtilities.ThrowWithCode(err, "Timestamping failed");
					// Only the internal memory stream is read back into OutputData.
					if (ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamBuffer == null)
						OutputDataBuffer = StreamUtils.ReadAllBytes(outputStream);
				}
				finally 
                {
					// The reference comparison ensures that only a stream created in this method
					// is released, never the caller's.
					if ((object)outputStream != (object)OutputStreamBuffer) 
                        ReleaseField(ref outputStream);
				}
			}
			finally 
            {
				// Same rule for input: a file stream or a memory stream created here is released,
				// while the caller's InputStream is kept.
				if ((object)inputStream != (object)InputStreamBuffer) 
                    ReleaseField(ref inputStream);
			}
		}

		/// <summary>
		/// Each property delegates to its Get/Set method, so any rule in those methods also applies
		/// through the property.
		/// </summary>
		public string InputFile { get { return GetInputFilePath(); }
        set{ SetInputFilePath(value); } }

		public string OutputFile { get { return GetOutputFilePath(); }
        set{ SetOutputFilePath(value); } }

		public System.IO.Stream InputStream { get { return GetInputStream(); }
        set{ SetInputStream(value); } }

		public System.IO.Stream OutputStream { get { return GetOutputStream(); }
        set{ SetOutputStream(value); } }

        public byte[] InputData { get { return GetInputData(); }
        set{ SetInputData(value); } }

		/// <summary>
		/// Read-only; it is filled only by Timestamp.
		/// </summary>
		public byte[] OutputData { get { return GetOutputData(); } }

        public string TimestampServer { get { return GetTimestampServer(); }
        set{ SetTimestampServer(value); } }

		public bool ExcludeContent { get { return GetExcludeContent(); }
        set{ SetExcludeContent(value); } }

        public string DataUri { get { return GetDataUri(); }
        set{ SetDataUri(value); } }

		public string FileName { get { return GetFileName(); }
        set{ SetFileName(value); } }

		public string TimestampType { get { return GetTimestampTypeName(); }
        set{ SetTimestampTypeName(value); } }

		public int TimestampTypeCode { get { return GetTimestampTypeCode(); }
        set{ SetTimestampTypeCode(value); } }

		/// <summary>
		/// The factory singleton also serves as the value converter that GetConfig and SetConfig
		/// use to parse and format values.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return MessageTimestamperFactory.Instance100;
		}

		/// <summary>
		/// The converter argument is not used; registration goes through
		/// ProviderSettings.ProviderFactory.Instance.
		/// </summary>
		public static void RegisterType(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterType(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Creates MessageTimestamperComponent instances, and supplies the converter singleton
		/// returned by GetConverter.
		/// </summary>
		public class MessageTimestamperFactory : ProviderSettings.ProviderFactory
		{
			public static readonly MessageTimestamperFactory Instance100;

			protected internal MessageTimestamperFactory()
			{
			}

			/// <summary>
			/// Creates Instance100 before RegisterSelf, UnregisterSelf and GetConverter first use
			/// it.
			/// </summary>
			static MessageTimestamperFactory()
			{
				Instance100 = new MessageTimestamperFactory();
			}

			public override Type GetComponentType()
			{
				return typeof(MessageTimestamperComponent);
			}

			public override object CreateComponent(object owner, object context)
			{
				return new MessageTimestamperComponent(owner, context);
			}

			/// <summary>
			/// Open2 and Close2 forward to the outer class's RegisterType and UnregisterType.
			/// </summary>
			public override void Open2()
			{
				RegisterType(this);
			}

			public override void Close2()
			{
				UnregisterType(this);
			}
		}
	}
}
