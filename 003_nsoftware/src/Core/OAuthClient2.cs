/*
 * Puts an OAuth 2 client and the HTTPS transport it sends requests through behind plain getters,
 * setters, config names and actions, and passes TLS, error, browser-launch and wait events to an
 * owner that implements ITlsClientEvents2. InitializeClients builds a new transport and client
 * pair. It connects the client to that transport and to an in-memory certificate storage, and
 * PrepareClient refills that storage from CertificateStore. Authorize, CompleteAuthorization and
 * an access-token read with AutoRefresh on each call PrepareClient first, to push certificates,
 * HTTP settings, custom parameters and cipher-suite choices into the native objects, and then call
 * ResetSession in a finally block. ClearState rebuilds both native objects and empties the local
 * lists, so every setting made earlier is lost. The nested factory creates instances and is also
 * the value converter that config parsing uses.
 */
using SBCustomCertStorage;
using SBHTTPSClient;
using SBOAuth2;
using SBSimpleOAuth2;
using SBSSLCommon;
using SBStrUtils;
using SBUtils;
using System;
using System.Diagnostics;

namespace Core {
    public class OAuthClient2 : TlsClientSettingsBase
    {
        
        /// <summary>
        /// Holds one shared instance in Instance. It creates OAuthClient2 components for an owner
        /// and context, and GetConverter returns it as the converter for formatting and parsing
        /// config values.
        /// </summary>
        public class OAuthClientFactory : TlsClientSettingsBase.ClientHelper
        {
            public static readonly OAuthClient2.OAuthClientFactory Instance;
            
            
            /// <summary>
            /// The static constructor fills Instance before anything reads it, so RegisterDefault,
            /// UnregisterDefault and GetConverter never see null.
            /// </summary>
            static OAuthClientFactory()
            {
                Instance = new OAuthClient2.OAuthClientFactory();
            }
            
            /// <summary>
            /// Code outside the assembly and its subclasses cannot call this constructor, so
            /// Instance is the factory in normal use.
            /// </summary>
            protected internal OAuthClientFactory()
            {
            }
            
            public override object CreateComponent(object owner, object context)
            {
                return new OAuthClient2(owner, context);
            }
            
            public override Type GetComponentType()
            {
                return typeof(OAuthClient2);
            }
            
            /// <summary>
            /// Open2 and Close2 pass this factory to OAuthClient2.RegisterType and UnregisterType.
            /// </summary>
            public override void Open2()
            {
                OAuthClient2.RegisterType(this);
            }
            
            public override void Close2()
            {
                OAuthClient2.UnregisterType(this);
            }
        }

		 /// <summary>
		 /// Set only when the owner passed to the constructor implements ITlsClientEvents2;
		 /// otherwise it stays null. Every forwarding method below checks it first and drops the
		 /// event when it is null.
		 /// </summary>
		 protected internal ITlsClientEvents2 Events;

        
        /// <summary>
        /// InitializeClients replaces this object, so a reference kept from an earlier call stops
        /// matching it after ClearState. Most public properties read and write it directly.
        /// </summary>
        protected internal SBSimpleOAuth2.TElSimpleOAuth2Client FClient;

        
        /// <summary>
        /// This one transport is both the client's HTTPClient and the source for the byte counters
        /// that the constructor hooks up.
        /// </summary>
        protected internal SBHTTPSClient.TElHTTPSClient FTransport;

        
        /// <summary>
        /// CustomParams returns this collection itself, so callers edit it in place. Its entries
        /// reach FClient only when ApplyCustomParams runs.
        /// </summary>
        protected internal StringNameValuePairCollection CustomParamStore;
        /// <summary>
        /// The certificate list that users see. PrepareClient copies it into
        /// FNativeRedirectURLChain before each operation, so changes between operations take effect
        /// on the next one.
        /// </summary>
        protected internal CertificateList2 CertificateStore;

        /// <summary>
        /// Assigned to FClient.ServerCerts in InitializeClients and refilled from CertificateStore
        /// by PrepareClient.
        /// </summary>
        protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeRedirectURLChain;

        /// <summary>
        /// Raw text set through SetCipherSuites or the LocalServerCiphersuites config. It holds
        /// tokens separated by commas or semicolons, each with an optional leading '+' or '-', and
        /// is applied only by ApplyCipherSuites.
        /// </summary>
        protected internal string CipherSuites;

        
        /// <summary>
        /// Resets this component to a fresh native state. It empties the three local stores,
        /// disposes any existing transport and client, builds new ones and wires their events, then
        /// clears the cipher-suite text. The constructor and ClearState both run it.
        /// </summary>
        internal void InitializeClients()
        {
            OAuthClient2 self = this;
            // The stores are cleared here, not recreated, so CertificateList2 and CustomParams
            // references already given to callers stay valid.
            CertificateStore.Clear();
            FNativeRedirectURLChain.Clear();
            CustomParamStore.Clear();
            object @obj;
            // The old transport is disposed before a new one takes its place. The value goes
            // through an object variable because DisposeAndNull takes a ref object.
            if (FTransport != null)
            {
                @obj = FTransport;
                ValueUtilities.DisposeAndNull(ref @obj);
                FTransport = (SBHTTPSClient.TElHTTPSClient)@obj;
            }
            // The transport has to exist before the client, because the client's HTTPClient is set
            // to it further down.
            FTransport = new SBHTTPSClient.TElHTTPSClient();
            FTransport.RequestCompressionGZip = false;
            self.SetupHTTPClientEvents(FTransport);
            // Transport errors go to OnTransportError, which passes only the error code on to
            // Events.
            FTransport.OnError += new TSBErrorEvent(self.OnTransportError);
            if (FClient != null)
            {
                @obj = FClient;
                ValueUtilities.DisposeAndNull(ref @obj);
                FClient = (SBSimpleOAuth2.TElSimpleOAuth2Client)@obj;
            }
            FClient = new SBSimpleOAuth2.TElSimpleOAuth2Client();
            // With AutoRefresh on by default, GetAccessToken takes its prepare-and-reset path
            // whenever the client reports that it can refresh.
            FClient.AutoRefresh = true;
            FClient.HTTPClient = FTransport;
            // The client gets the same storage object that PrepareClient fills, so copying into
            // FNativeRedirectURLChain is enough for the client to see the certificates.
            FClient.ServerCerts = FNativeRedirectURLChain;
            FClient.OnLaunchBrowser += new TSBSimpleOAuth2LaunchBrowserEvent(self.OnLaunchBrowser);
            FClient.OnWait += new TSBSimpleOAuth2WaitEvent(self.OnWait);
            CipherSuites = ValueUtilities.Empty();
        }

        
        /// <summary>
        /// Runs after each prepared operation, in a finally block, and calls the base
        /// ClearNativeStores.
        /// </summary>
        protected internal void ResetSession()
        {
            OAuthClient2 self = this;
            self.ClearNativeStores();
        }

        
        /// <summary>
        /// Pushes CustomParamStore onto FClient. An empty store clears the client's custom
        /// parameters. Otherwise each pair is set in index order, and a name that appears twice
        /// ends with the value of its later entry.
        /// </summary>
        protected internal void ApplyCustomParams()
        {
            if (CustomParamStore.Count == 0)
            {
                FClient.ClearCustomParams();
                return;
            }
            NameValuePairCore pair;
            // Loop bounds: last starts at Count - 1 and is raised by one before the loop, so with
            // Count 3 the loop runs num = 0, 1, 2 and stops when num reaches 3.
            int last = CustomParamStore.Count - 1;
            int num = 0;
            if (num <= last)
            {
                last++;
                do
                {
                    pair = CustomParamStore.ItemAt(num);
                    FClient.SetCustomParam(pair.Name, pair.Value);
                    num++;
                }
                while (num != last);
            }
        }

        
        /// <summary>
        /// Turns the CipherSuites text into enable flags and priorities on FClient. Each token is
        /// matched against the table of cipher-suite names, indices 0 through 241. Enabled suites
        /// get falling priorities in the order they are listed.
        /// </summary>
        protected internal void ApplyCipherSuites()
        {
            // Priority for the next enabled suite. It starts at 10000 and goes down by one for
            // each suite that is enabled.
            int num = 10000;
            // Commas are turned into semicolons first, so both work as separators: "a,b;c" becomes
            // "a;b;c" before splitting.
            string suite = SBStrUtils.__Global.StringReplace(CipherSuites, new string(',', 1), new string(';', 1));
            string[] array = SBStrUtils.__Global.StringSplit(suite, ';', true);
            if (array != null)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    suite = array[i];
                    bool value = true;
                    // A leading '-' disables the suite. A leading '+' or no sign enables it.
                    // Either sign is then removed before the name is compared.
                    if (suite[ValueUtilities.Zero()] == '-')
                    {
                        value = false;
                    }
                    if (suite[ValueUtilities.Zero()] == '-' || suite[ValueUtilities.Zero()] == '+')
                    {
                        suite = SBStrUtils.__Global.StringRemove(suite, 0, 1);
                    }
                    // The token "all" sets the flag for all 242 indices (0 through 241) to value.
                    // The name search below still runs for the same token afterwards.
                    if (suite == "all")
                    {
                        ushort allLast = 241;
                        short allIndex = 0;
                        if (allIndex <= allLast)
                        {
                            allLast += 1;
                            do
                            {
                                FClient[allIndex] = value;
                                allIndex += 1;
                            }
                            while (allIndex != allLast);
                        }
                    }
                    // Linear search through the name table. The first name that matches sets that
                    // one index and stops the search. A token that matches no name changes
                    // nothing.
                    ushort suiteLast = 241;
                    short suiteIndex = 0;
                    if (suiteIndex <= suiteLast)
                    {
                        suiteLast += 1;
                        do
                        {
                            if (SBStrUtils.__Global.StringEquals(suite, SBSSLConstants.__Global.SSLCipherSuiteNames[(int)suiteIndex], true))
                            {
                                FClient[suiteIndex] = value;
                                // Only enabled suites get a priority. For "-all,X,Y" with X and Y
                                // in the table, everything is disabled first, then X gets priority
                                // 10000 and Y gets 9999, so X ranks above Y.
                                if (value)
                                {
                                    FClient.set_ServerCipherSuitePriorities(suiteIndex, num);
                                    num--;
                                }
                                break;
                            }
                            suiteIndex += 1;
                        }
                        while (suiteIndex != suiteLast);
                    }
                }
            }
        }

        
        /// <summary>
        /// Pushes all local state into the native objects, in this order: the certificate list into
        /// the shared storage, the base stores, the HTTP settings on the transport, then custom
        /// parameters and cipher suites on the client. Authorize, FinishAuthorization and the
        /// refreshing path of GetAccessToken call it before any network call.
        /// </summary>
        protected internal void PrepareClient()
        {
            OAuthClient2 self = this;
            StorageCopier.CopyCertificates(CertificateStore, FNativeRedirectURLChain, true);
            self.CopyStoresToNative();
            self.ApplyHTTPClientSettings(FTransport);
            self.ApplyCustomParams();
            self.ApplyCipherSuites();
        }

        
        /// <summary>
        /// Second step of the split flow. It prepares the client, hands the redirect URL to
        /// CompleteAuthorization, and resets the session in finally, whether or not completion
        /// throws.
        /// </summary>
        protected internal void FinishAuthorization(string redirectUrl)
        {
            OAuthClient2 self = this;
            self.PrepareClient();
            try
            {
                FClient.CompleteAuthorization(redirectUrl);
            }
            finally
            {
                self.ResetSession();
            }
        }

        
        /// <summary>
        /// First step of the split flow. Only custom parameters are applied here, not certificates,
        /// HTTP settings or cipher suites, and no ResetSession follows. It returns the string that
        /// the client's StartAuthorization produces.
        /// </summary>
        protected internal string BeginAuthorization()
        {
            OAuthClient2 self = this;
            self.ApplyCustomParams();
            string result = FClient.StartAuthorization();
            return result;
        }

        
        protected internal override string ResetCache(string name, StringNameValuePairCollection values)
        {
            string result = base.ResetCache(name, values);
            return result;
        }

        
        /// <summary>
        /// The handler fills signedData, a one-element array, to return the signature. When Events
        /// is null, the array is left as it was passed in.
        /// </summary>
        protected internal override void RequestSignature(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            if (Events != null)
            {
                Events.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
            }
        }

        
        /// <summary>
        /// The handler writes its decision into accept[0]. With no Events the array is left
        /// unchanged, so whatever the caller put there stands.
        /// </summary>
        protected internal override void ReportCertificateValidation(string serverHost, string serverIp, bool[] accept)
        {
            if (Events != null)
            {
                Events.FireTLSCertValidate(serverHost, serverIp, accept);
            }
        }

        
        protected internal override void RequestClientCertificate(string host, string caNames)
        {
            if (Events != null)
            {
                Events.FireTLSCertNeeded(host, caNames);
            }
        }

        
        protected internal override void ReportPskIdentity(string host, string hint)
        {
            if (Events != null)
            {
                Events.FireTLSPSK(host, hint);
            }
        }

        
        /// <summary>
        /// The handler can set abort[0] to stop the session. With no Events the caller's value
        /// stands.
        /// </summary>
        protected internal override void ReportSessionInit(string host, bool[] abort)
        {
            if (Events != null)
            {
                Events.FireTLSHandshake(host, abort);
            }
        }

        
        protected internal override void ReportHandshakeEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            if (Events != null)
            {
                Events.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
            }
        }

        
        protected internal override void ReportSessionClosed(string host)
        {
            if (Events != null)
            {
                Events.FireTLSShutdown(host);
            }
        }

        
        protected internal override void ReportOcspStatus(string host, string status)
        {
        }

        
        /// <summary>
        /// Hooked to HandshakeData.SentBytesCounter in the constructor. The sender is ignored, and
        /// the value is read from whichever transport FTransport holds at call time.
        /// </summary>
        protected internal long GetBytesSent(object sender)
        {
            long result = FTransport.TotalBytesSent;
            return result;
        }

        
        protected internal long GetBytesReceived(object sender)
        {
            long result = FTransport.TotalBytesReceived;
            return result;
        }

        
        /// <summary>
        /// Only errorCode is forwarded, with an empty description. The fatal and remote flags are
        /// not passed on.
        /// </summary>
        protected internal void OnTransportError(object sender, int errorCode, bool fatal, bool remote)
        {
            if (Events != null)
            {
                Events.FireError(errorCode, "");
            }
        }

        
        /// <summary>
        /// Gives the owner first chance to open the URL. The flag goes into a one-element array so
        /// the handler can set it to true. If no handler claims it, or there are no Events,
        /// Process.Start opens the URL.
        /// </summary>
        protected internal void OnLaunchBrowser(object sender, string url)
        {
            bool flag = false;
            if (Events != null)
            {
                bool[] handled = ValueUtilities.PackBool(flag);
                Events.FireLaunchBrowser(url, handled);
                flag = ValueUtilities.UnpackBool(handled);
            }
            if (!flag)
            {
                Process.Start(url);
            }
        }

        
        /// <summary>
        /// Relays the client's wait callback. cancel goes out in an array and comes back into the
        /// ref parameter, so the handler can set it. With no Events, cancel keeps the value the
        /// client passed. elapsed is cast to int for the event.
        /// </summary>
        protected internal void OnWait(object sender, uint elapsed, ref bool cancel)
        {
            if (Events == null)
            {
                return;
            }
            bool[] cancelFlag = ValueUtilities.PackBool(cancel);
            Events.FireWait((int)elapsed, cancelFlag);
            cancel = ValueUtilities.UnpackBool(cancelFlag);
        }

        
        /// <summary>
        /// Case-insensitive. "plain" gives plain mode, and "s256" or "sha256" give S256. Any other
        /// text, empty included, turns PKCE off instead of raising an error.
        /// </summary>
        protected internal SBOAuth2.TSBOAuth2PKCEMode DecodePKCEMode(string Value)
        {
            SBOAuth2.TSBOAuth2PKCEMode result;
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(Value, "plain"))
            {
                result = TSBOAuth2PKCEMode.pkcePlain;
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Value, "s256") || SBStrUtils.__Global.StringEqualsIgnoreCase(Value, "sha256"))
            {
                result = TSBOAuth2PKCEMode.pkceS256;
            }
            else
            {
                result = TSBOAuth2PKCEMode.pkceNone;
            }
            return result;
        }

        
        /// <summary>
        /// The reverse of DecodePKCEMode, using the short names only. A mode set from "SHA256"
        /// reads back as "s256", and any unknown enum value reads as an empty string.
        /// </summary>
        protected internal string PkceModeName()
        {
            string text;
            switch (FClient.PKCEMode)
            {
                case SBOAuth2.TSBOAuth2PKCEMode.pkceNone:
                    text = "none";
                    break;
                case SBOAuth2.TSBOAuth2PKCEMode.pkcePlain:
                    text = "plain";
                    break;
                case SBOAuth2.TSBOAuth2PKCEMode.pkceS256:
                    text = "s256";
                    break;
                default:
                    text = "";
                    break;
            }
            return text;
        }

        
        /// <summary>
        /// Handles the OAuth-specific config names, compared without regard to case, and passes
        /// every other name to the base class. Strings and numbers go through the factory
        /// converter. PKCEMode returns its name directly.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            OAuthClient2 self = this;
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "CacheControl"))
            {
                result = GetConverter().FormatString(FClient.CacheControl);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "IDToken"))
            {
                result = GetConverter().FormatString(FClient.IDToken);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "PKCEMode"))
            {
                result = self.PkceModeName();
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "GrantTypeString"))
            {
                result = GetConverter().FormatString(self.GetGrantTypeString());
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "EncodeScope"))
            {
                // Options bit 0 backs EncodeScope and bit 1 backs AddOpenIDScope. With Options =
                // 3, both read back as true.
                bool flag = (FClient.Options & 1) == 1;
                result = GetConverter().FormatBool(flag);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "AddOpenIDScope"))
            {
                bool flag = (FClient.Options & 2) == 2;
                result = GetConverter().FormatBool(flag);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "ListenURL"))
            {
                result = GetConverter().FormatString(self.GetListenUrl());
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "LocalServerBaseConfiguration"))
            {
                // Reports the numeric code from GetServerConfiguration (0 to 3), not the enum
                // name.
                result = GetConverter().FormatLong(self.GetServerConfiguration());
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "LocalServerCiphersuites"))
            {
                result = GetConverter().FormatString(self.GetCipherSuites());
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "LocalServerVersions"))
            {
                result = GetConverter().FormatLong(self.GetServerVersions());
            }
            else
            {
                result = base.GetConfig(name);
            }
            return result;
        }

        
        /// <summary>
        /// Mirrors GetConfig for the writable names. IDToken has no branch here, so setting it goes
        /// to the base class. Numeric values are parsed by the converter and then checked by the
        /// typed setters, which can throw.
        /// </summary>
        protected internal override void SetConfig(string name, string value)
        {
            OAuthClient2 self = this;
            if (ValueUtilities.EqualsIgnoreCase(name, "CacheControl"))
            {
                FClient.CacheControl = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "PKCEMode"))
            {
                FClient.PKCEMode = self.DecodePKCEMode(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "GrantTypeString"))
            {
                self.SetGrantTypeString(GetConverter().FormatRaw(value));
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "EncodeScope"))
            {
                bool flag = GetConverter().ParseBoolValue(value);
                if (flag)
                {
                    FClient.Options |= 1;
                }
                else
                {
                    // -2 is every bit except bit 0, so only EncodeScope is cleared: Options 3
                    // becomes 2 and the AddOpenIDScope bit stays.
                    FClient.Options &= -2;
                }
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "AddOpenIDScope"))
            {
                bool flag = GetConverter().ParseBoolValue(value);
                if (flag)
                {
                    FClient.Options |= 2;
                }
                else
                {
                    // -3 clears only bit 1: Options 3 becomes 1.
                    FClient.Options &= -3;
                }
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "ListenURL"))
            {
                self.SetListenUrl(GetConverter().FormatRaw(value));
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "LocalServerBaseConfiguration"))
            {
                // SetServerConfiguration accepts only 0 to 3 and throws for any other parsed
                // number.
                self.SetServerConfiguration(GetConverter().ParseIntValue(value));
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "LocalServerCiphersuites"))
            {
                self.SetCipherSuites(GetConverter().FormatRaw(value));
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "LocalServerVersions"))
            {
                self.SetServerVersions(GetConverter().ParseIntValue(value));
                return;
            }
            base.SetConfig(name, value);
        }

        
        /// <summary>
        /// Base state is cleared first, then both native objects are rebuilt. Every FClient and
        /// FTransport setting, the certificate list, the custom parameters and the cipher-suite
        /// text go back to their defaults.
        /// </summary>
        protected internal override void ClearState()
        {
            OAuthClient2 self = this;
            base.ClearState();
            self.InitializeClients();
        }

        
        /// <summary>
        /// Builds the component for an owner. Events is taken from the owner if it implements the
        /// events interface.
        /// </summary>
        public OAuthClient2(object owner, object context) : base(owner, context)
        {
            OAuthClient2 self = this;
            if (owner is ITlsClientEvents2)
            {
                Events = (ITlsClientEvents2)owner;
            }
            // Both native fields start as null, so the first InitializeClients has nothing to
            // dispose.
            FTransport = null;
            FClient = null;
            // The stores must exist before InitializeClients, because it calls Clear on each of
            // them.
            CertificateStore = new CertificateList2();
            FNativeRedirectURLChain = new SBCustomCertStorage.TElMemoryCertStorage();
            CustomParamStore = new StringNameValuePairCollection();
            // Hooks the TLS byte counters to the transport's running totals through GetBytesSent
            // and GetBytesReceived.
            HandshakeData.SentBytesCounter += new SenderLengthHandler(self.GetBytesSent);
            HandshakeData.ReceivedBytesCounter += new SenderLengthHandler(self.GetBytesReceived);
            self.InitializeClients();
        }

        
        /// <summary>
        /// Disposes the client, the certificate list, the shared storage, the transport and the
        /// parameter store, setting each field to null, then disposes the base. After this, any
        /// member that reads FClient or FTransport must not be called.
        /// </summary>
        public override void DisposeManaged()
        {
            object item = FClient;
            ValueUtilities.DisposeAndNull(ref item);
            FClient = (SBSimpleOAuth2.TElSimpleOAuth2Client)item;
            item = CertificateStore;
            ValueUtilities.DisposeAndNull(ref item);
            CertificateStore = (CertificateList2)item;
            item = FNativeRedirectURLChain;
            ValueUtilities.DisposeAndNull(ref item);
            FNativeRedirectURLChain = (SBCustomCertStorage.TElMemoryCertStorage)item;
            item = FTransport;
            ValueUtilities.DisposeAndNull(ref item);
            FTransport = (SBHTTPSClient.TElHTTPSClient)item;
            item = CustomParamStore;
            ValueUtilities.DisposeAndNull(ref item);
            CustomParamStore = (StringNameValuePairCollection)item;
            base.DisposeManaged();
        }

        
        /// <summary>
        /// Registers through the shared factory instance. UnregisterDefault reverses it.
        /// </summary>
        public static void RegisterDefault()
        {
            RegisterType(OAuthClientFactory.Instance);
        }

        
        public static void UnregisterDefault()
        {
            UnregisterType(OAuthClientFactory.Instance);
        }

        
        /// <summary>
        /// Runs the complete authorization in one call and returns the client's result. Intercept
        /// hooks see the client and transport before the call and the client after it, and the
        /// session is reset in finally.
        /// </summary>
        public bool Authorize()
        {
            OAuthClient2 self = this;
            self.PrepareClient();
            // Each intercept gets a fixed id string and the native object, so an observer can
            // change that object before Authorize runs.
            self.RaiseIntercept(0, "OAuthClient.BeforeAuthorize.SimpleOAuth2Client", FClient);
            self.RaiseIntercept(0, "OAuthClient.BeforeAuthorize.HTTPSClient", FTransport);
            bool result;
            try
            {
                bool authorized;
                try
                {
                    authorized = FClient.Authorize();
                }
                catch (Exception ex)
                {
                    // If RethrowIfError returns without throwing, the method goes on with false as
                    // the result.
                    authorized = false;
                    StreamUtils.RethrowIfError(ex);
                }
                // Raised only when the inner block completes, and not when an exception is
                // propagating.
                self.RaiseIntercept(0, "OAuthClient.AfterAuthorize.SimpleOAuth2Client", FClient);
                result = authorized;
            }
            finally
            {
                self.ResetSession();
            }
            return result;
        }

        
        /// <summary>
        /// Adds the names StartAuthorization, which returns the auth URL text, and
        /// CompleteAuthorization, which takes the redirect URL as param and returns an empty
        /// string. Other names go to the base class.
        /// </summary>
        public override string DoAction(string name, string param)
        {
            OAuthClient2 self = this;
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "StartAuthorization"))
            {
                result = self.BeginAuthorization();
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "CompleteAuthorization"))
            {
                self.FinishAuthorization(param);
                result = ValueUtilities.Empty();
            }
            else
            {
                result = base.DoAction(name, param);
            }
            return result;
        }

        
        public string StartAuthorization()
        {
            OAuthClient2 self = this;
            string result = self.BeginAuthorization();
            return result;
        }

        
        public void CompleteAuthorization(string redirectUrl)
        {
            this.FinishAuthorization(redirectUrl);
        }

        
        /// <summary>
        /// Three paths. With AutoRefresh on and no refresh possible, the stored token is returned
        /// without any preparation. With AutoRefresh on and a refresh possible, the client is
        /// prepared, the token is read, and the session is reset in finally. With AutoRefresh off,
        /// the token is read without preparation or reset.
        /// </summary>
        public string GetAccessToken()
        {
            OAuthClient2 self = this;
            string result = null;
            if (FClient.AutoRefresh)
            {
                if (!FClient.CanRefresh())
                {
                    result = FClient.AccessToken;
                    return result;
                }
                self.PrepareClient();
                self.ApplyCustomParams();
            }
            try
            {
                try
                {
                    result = FClient.AccessToken;
                }
                catch (Exception ex)
                {
                    // If RethrowIfError returns without throwing, result keeps its initial null
                    // and null is returned.
                    StreamUtils.RethrowIfError(ex);
                }
            }
            finally
            {
                // AutoRefresh is read again here, so the reset matches the current setting rather
                // than the one that chose the path above.
                if (FClient.AutoRefresh)
                {
                    self.ResetSession();
                }
            }
            return result;
        }

        
        public string GetAuthUrl()
        {
            string result = FClient.AuthURL;
            return result;
        }

        
        public bool GetAutoRefresh()
        {
            bool result = FClient.AutoRefresh;
            return result;
        }

        
        public string GetClientId()
        {
            string result = FClient.ClientID;
            return result;
        }

        
        public string GetClientSecret()
        {
            string result = FClient.ClientSecret;
            return result;
        }

        
        public StringNameValuePairCollection GetCustomParams()
        {
            StringNameValuePairCollection result = this.CustomParamStore;
            return result;
        }

        
        /// <summary>
        /// The client's expiry time is returned as text through ValueUtilities.FormatDateTime.
        /// SetExpiresAt parses the same kind of text back.
        /// </summary>
        public string GetExpiresAt()
        {
            string result = ValueUtilities.FormatDateTime(FClient.ExpiresAt);
            return result;
        }

        
        public int GetExpiresIn()
        {
            int result = FClient.ExpiresIn;
            return result;
        }

        
        /// <summary>
        /// An empty response list gives an empty string instead of the list's Text.
        /// </summary>
        public string GetFailureResponse()
        {
            string result;
            if (FClient.FailureResponse.Count == 0)
            {
                result = ValueUtilities.Empty();
            }
            else
            {
                result = FClient.FailureResponse.Text;
            }
            return result;
        }

        
        /// <summary>
        /// Grant types map to 0 through 6 in the order of the cases. SetGrantType uses the same
        /// numbers, so a value read here can be written back. Any other enum value throws.
        /// </summary>
        public int GetGrantType()
        {
            int num = 0;
            switch (FClient.GrantType)
            {
                case SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode:
                    num = 0;
                    break;
                case SBOAuth2.TSBOAuth2GrantType.oauthImplicit:
                    num = 1;
                    break;
                case SBOAuth2.TSBOAuth2GrantType.oauthResourceOwnerPassword:
                    num = 2;
                    break;
                case SBOAuth2.TSBOAuth2GrantType.oauthClientCredentials:
                    num = 3;
                    break;
                case SBOAuth2.TSBOAuth2GrantType.oidcHybridIdToken:
                    num = 4;
                    break;
                case SBOAuth2.TSBOAuth2GrantType.oidcHybridToken:
                    num = 5;
                    break;
                case SBOAuth2.TSBOAuth2GrantType.oidcHybridAll:
                    num = 6;
                    break;
                default:
                    ValueUtilities.ThrowWithCode(1048580, "Unsupported OAuth grant type");
                    break;
            }
            return num;
        }

        
        public string GetIdToken()
        {
            string result = FClient.IDToken;
            return result;
        }

        
        /// <summary>
        /// Keep-alive lives on the transport, not the client, and maps to 0 through 3. An unknown
        /// enum value throws.
        /// </summary>
        public int GetKeepAlivePolicy()
        {
            int num = 0;
            switch (FTransport.KeepAlivePolicy)
            {
                case TSBHTTPKeepAlivePolicy.kapStandardDefined:
                    num = 0;
                    break;
                case TSBHTTPKeepAlivePolicy.kapPreferKeepAlive:
                    num = 1;
                    break;
                case TSBHTTPKeepAlivePolicy.kapRelyOnServer:
                    num = 2;
                    break;
                case TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled:
                    num = 3;
                    break;
                default:
                    ValueUtilities.ThrowWithCode(19922945, "Unsupported keep-alive policy");
                    break;
            }
            return num;
        }

        
        public string GetListenUrl()
        {
            string result = FClient.ListenURL;
            return result;
        }

        
        /// <summary>
        /// Maps the predefined TLS configuration to 0 through 3. Unlike the other enum getters, an
        /// unrecognised value reads as 0 instead of throwing.
        /// </summary>
        public int GetServerConfiguration()
        {
            int result;
            switch (FClient.ServerConfiguration)
            {
                case SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault:
                    result = 0;
                    break;
                case SBSSLCommon.TSBSSLPredefinedConfiguration.spcCompatible:
                    result = 1;
                    break;
                case SBSSLCommon.TSBSSLPredefinedConfiguration.spcComprehensiveInsecure:
                    result = 2;
                    break;
                case SBSSLCommon.TSBSSLPredefinedConfiguration.spcHighlySecure:
                    result = 3;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        
        /// <summary>
        /// Returns the stored text exactly as set, not what ApplyCipherSuites last enabled on the
        /// client.
        /// </summary>
        public string GetCipherSuites()
        {
            string result = CipherSuites;
            return result;
        }

        
        public int GetServerVersions()
        {
            int result = FClient.ServerVersions;
            return result;
        }

        
        public string GetPassword()
        {
            string result = FClient.Password;
            return result;
        }

        
        public string GetRedirectUrl()
        {
            string result = FClient.RedirectURL;
            return result;
        }

        
        public string GetRefreshToken()
        {
            string result = FClient.RefreshToken;
            return result;
        }

        
        public string GetScope()
        {
            string result = FClient.Scope;
            return result;
        }

        
        public string GetState()
        {
            string result = FClient.State;
            return result;
        }

        
        public string GetSuccessResponse()
        {
            string result;
            if (FClient.SuccessResponse.Count == 0)
            {
                result = ValueUtilities.Empty();
            }
            else
            {
                result = FClient.SuccessResponse.Text;
            }
            return result;
        }

        
        public int GetTimeout()
        {
            int result = FClient.Timeout;
            return result;
        }

        
        public string GetTokenType()
        {
            string result = FClient.TokenType;
            return result;
        }

        
        public string GetTokenUrl()
        {
            string result = FClient.TokenURL;
            return result;
        }

        
        public string GetUsername()
        {
            string result = FClient.Username;
            return result;
        }

        
        public string GetGrantTypeString()
        {
            string result = FClient.GrantTypeString;
            return result;
        }

        
        public CertificateList2 GetCertificates()
        {
            CertificateList2 result = CertificateStore;
            return result;
        }

        
        public void SetAccessToken(string value)
        {
            FClient.AccessToken = value;
        }

        
        public void SetAuthUrl(string value)
        {
            FClient.AuthURL = value;
        }

        
        public void SetAutoRefresh(bool value)
        {
            FClient.AutoRefresh = value;
        }

        
        public void SetClientId(string value)
        {
            FClient.ClientID = value;
        }

        
        public void SetClientSecret(string value)
        {
            FClient.ClientSecret = value;
        }

        
        public void SetExpiresAt(string value)
        {
            FClient.ExpiresAt = ValueUtilities.ParseDateTime(value);
        }

        
        public void SetFailureResponse(string response)
        {
            if (ValueUtilities.IsNullOrEmptyString(response))
            {
                FClient.FailureResponse.Clear();
                return;
            }
            FClient.FailureResponse.Text = response;
        }

        
        /// <summary>
        /// Accepts 0 through 6, matching GetGrantType. Any other number throws and leaves the grant
        /// type unchanged.
        /// </summary>
        public void SetGrantType(int grantType)
        {
            int num = grantType;
            switch (num)
            {
                case 0:
                    FClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode;
                    return;
                case 1:
                    FClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthImplicit;
                    return;
                case 2:
                    FClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthResourceOwnerPassword;
                    return;
                case 3:
                    FClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthClientCredentials;
                    return;
                case 4:
                    FClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oidcHybridIdToken;
                    return;
                case 5:
                    FClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oidcHybridToken;
                    return;
                case 6:
                    FClient.GrantType = SBOAuth2.TSBOAuth2GrantType.oidcHybridAll;
                    return;
            }
            ValueUtilities.ThrowWithCode(1048580, "Unsupported OAuth grant type");
        }

        
        /// <summary>
        /// Accepts 0 through 3, matching GetKeepAlivePolicy. Any other number throws.
        /// </summary>
        public void SetKeepAlivePolicy(int policy)
        {
            int num = policy;
            switch (num)
            {
                case 0:
                    FTransport.KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapStandardDefined;
                    return;
                case 1:
                    FTransport.KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
                    return;
                case 2:
                    FTransport.KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapRelyOnServer;
                    return;
                case 3:
                    FTransport.KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled;
                    return;
            }
            ValueUtilities.ThrowWithCode(1048580, "Unsupported keep-alive policy");
        }

        
        public void SetListenUrl(string value)
        {
            FClient.ListenURL = value;
        }

        
        /// <summary>
        /// Accepts 0 through 3, matching GetServerConfiguration. Any other number throws and leaves
        /// the configuration unchanged.
        /// </summary>
        public void SetServerConfiguration(int configuration)
        {
            int num = configuration;
            switch (num)
            {
                case 0:
                    FClient.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault;
                    return;
                case 1:
                    FClient.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcCompatible;
                    return;
                case 2:
                    FClient.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcComprehensiveInsecure;
                    return;
                case 3:
                    FClient.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcHighlySecure;
                    return;
            }
            ValueUtilities.ThrowWithCode(1048580, "Unsupported base TLS configuration");
        }

        
        /// <summary>
        /// Only stores the text. Nothing reaches the client until the next PrepareClient.
        /// </summary>
        public void SetCipherSuites(string value)
        {
            CipherSuites = value;
        }

        
        /// <summary>
        /// Copies only bits 0 through 5 of value into the client's version mask and drops all
        /// higher bits: 71 (64 + 7) becomes 7, and 64 becomes 0.
        /// </summary>
        public void SetServerVersions(int value)
        {
            short num = 0;
            if ((value & 1) != 0)
            {
                num |= 1;
            }
            if ((value & 2) != 0)
            {
                num |= 2;
            }
            if ((value & 4) != 0)
            {
                num |= 4;
            }
            if ((value & 8) != 0)
            {
                num |= 8;
            }
            if ((value & 16) != 0)
            {
                num |= 16;
            }
            if ((value & 32) != 0)
            {
                num |= 32;
            }
            FClient.ServerVersions = num;
        }

        
        public void SetPassword(string value)
        {
            FClient.Password = value;
        }

        
        public void SetRedirectUrl(string value)
        {
            FClient.RedirectURL = value;
        }

        
        public void SetRefreshToken(string value)
        {
            FClient.RefreshToken = value;
        }

        
        public void SetScope(string value)
        {
            FClient.Scope = value;
        }

        
        public void SetState(string value)
        {
            FClient.State = value;
        }

        
        /// <summary>
        /// Null or empty text clears the client's response list. Anything else replaces its Text.
        /// </summary>
        public void SetSuccessResponse(string response)
        {
            if (ValueUtilities.IsNullOrEmptyString(response))
            {
                FClient.SuccessResponse.Clear();
                return;
            }
            FClient.SuccessResponse.Text = response;
        }

        
        public void SetTimeout(int timeout)
        {
            FClient.Timeout = timeout;
        }

        
        public void SetTokenUrl(string value)
        {
            FClient.TokenURL = value;
        }

        
        public void SetUsername(string value)
        {
            FClient.Username = value;
        }

        
        public void SetGrantTypeString(string value)
        {
            FClient.GrantTypeString = value;
        }

        
        /// <summary>
        /// Copies entries into CertificateStore rather than keeping the caller's list. Passing the
        /// same list returns at once, so the store is not copied into itself. Passing null empties
        /// the store.
        /// </summary>
        public void SetCertificates(CertificateList2 certificates)
        {
            if (object.ReferenceEquals(certificates, CertificateStore))
            {
                return;
            }
            if (StreamUtils.IsNotNull((ObjectCollection)certificates))
            {
                CertificateStore.CopyFrom((ObjectCollection)certificates);
                return;
            }
            CertificateStore.Clear();
        }

        
        /// <summary>
        /// Reading the token goes through GetAccessToken, so a read can prepare the client and
        /// reset the session when AutoRefresh is on.
        /// </summary>
        public string AccessToken
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetAccessToken();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetAccessToken(value);
            }
        }
        
        public string AuthUrl
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetAuthUrl();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetAuthUrl(value);
            }
        }
        
        public bool AutoRefresh
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetAutoRefresh();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetAutoRefresh(value);
            }
        }
        
        public string ClientId
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetClientId();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetClientId(value);
            }
        }
        
        public string ClientSecret
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetClientSecret();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetClientSecret(value);
            }
        }
        
        /// <summary>
        /// Read-only. It returns the live collection, and edits to it are sent on the next
        /// ApplyCustomParams.
        /// </summary>
        public StringNameValuePairCollection CustomParams
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetCustomParams();
            }
        }
        
        public string ExpiresAt
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetExpiresAt();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetExpiresAt(value);
            }
        }
        
        /// <summary>
        /// Read-only. The value comes straight from the client.
        /// </summary>
        public int ExpiresIn
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetExpiresIn();
            }
        }
        
        public string FailureResponse
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetFailureResponse();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetFailureResponse(value);
            }
        }
        
        public int GrantType
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetGrantType();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetGrantType(value);
            }
        }
        
        /// <summary>
        /// Read-only. The IDToken config name is also read-only here.
        /// </summary>
        public string IdToken
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetIdToken();
            }
        }
        
        /// <summary>
        /// Goes to the transport, not the OAuth client.
        /// </summary>
        public int KeepAlivePolicy
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetKeepAlivePolicy();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetKeepAlivePolicy(value);
            }
        }
        
        public string Password
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetPassword();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetPassword(value);
            }
        }
        
        public string RedirectUrl
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetRedirectUrl();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetRedirectUrl(value);
            }
        }
        
        public string Username
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetUsername();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetUsername(value);
            }
        }
        
        public string GrantTypeString
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetGrantTypeString();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetGrantTypeString(value);
            }
        }
        
        /// <summary>
        /// The getter returns the live list. The setter copies from the given list, as described at
        /// SetCertificates.
        /// </summary>
        public CertificateList2 Certificates
        {
            get
            {
                OAuthClient2 self = this;
                return self.GetCertificates();
            }
            set
            {
                OAuthClient2 self = this;
                self.SetCertificates(value);
            }
        }
        
        /// <summary>
        /// Every instance returns the factory singleton, so all components share one converter.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            ValueConverter result = OAuthClientFactory.Instance;
            return result;
        }

        
        /// <summary>
        /// Both register and unregister go to ClientHelper.Instance2 through Open2 or Close2.
        /// </summary>
        public static void RegisterType(ComponentBase.ValueConverter converter)
        {
            TlsClientSettingsBase.ClientHelper.Instance2.Open2();
        }

        
        public static void UnregisterType(ComponentBase.ValueConverter converter)
        {
            TlsClientSettingsBase.ClientHelper.Instance2.Close2();
        }
    }
}
