/*
 * Wraps a SAML identity provider server (TElSimpleSAMLIdPServer) in a settings-driven adapter. The
 * constructor builds the server with in-memory session, artifact and password stores. It also
 * subscribes handlers to the server's connection, TLS, session, metadata, binding, credential,
 * listening and exception events, and each handler forwards to the owner's ServerEventSink when
 * the owner is one. Many accessors write straight through to FServer. Certificates, certificate
 * lists, transport options and metadata details instead stay in adapter fields until StartServer,
 * ApplyCertificates or the metadata callback pushes them onto the server, so StartServer must run
 * after configuration. Flags and XML reach the sink as arrays that it may edit and that are read
 * back, letting it veto or rewrite what the server does.
 */
using System;
using System.IO;

using SBSAMLIdentityProvider;

using SBSocket;

using SBSSLServer;

using SBTCPServer;

using SBUtils;

using SBXMLSAMLBind;

using SBXMLSAMLCommon;

using SBXMLSAMLCore;

using SBXMLSAMLMetadata;

using SBXMLSec;

using SBXMLUtils;

using SBCustomCertStorage;

namespace CadesSigning {

  /// <summary>
  /// Named settings go through GetSetting and SetSetting, falling back to ProviderSettings;
  /// instances are created by the nested AdapterDescriptor.
  /// </summary>
  public class SamlIdPServerAdapter : ProviderSettings
  {
    /// <summary>
    /// Null unless the constructor's owner implements ServerEventSink. Every handler tests it
    /// before firing, so without a sink the handlers still do their local work (SSL fields,
    /// metadata edits, logging) but notify no one.
    /// </summary>
    protected internal ServerEventSink EventSink = null;

    /// <summary>
    /// Created once in the constructor; most accessors read or write its properties directly.
    /// </summary>
    protected internal SBSAMLIdentityProvider.TElSimpleSAMLIdPServer FServer = null;

    /// <summary>
    /// Memory-backed helpers attached to FServer in the constructor; FAuthSource holds the logins
    /// added through AddAuthUser and AddAuthUserWithEmail.
    /// </summary>
    protected internal SBXMLSAMLCommon.TElCustomSessionManager FSessionMgr;

    protected internal SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource FAuthSource = null;

    protected internal SBXMLSAMLCommon.TElCustomArtifactStorage FArtifactStorage;

    /// <summary>
    /// Store/Value pair: the Store is an owned object kept for the adapter's lifetime, and Value
    /// either points to that same Store or is null after null was assigned. Getters return Value,
    /// setters load into Store, and StartServer reads Store.
    /// </summary>
    protected internal CertificateCollection ServerListStore;

    protected internal CertificateCollection ServerListValue;

    /// <summary>
    /// Native copy of ServerListStore built by StartServer only when that list is not empty, then
    /// set as FServer.CertStorage; StopServer clears it.
    /// </summary>
    protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeServerCertificates;

    protected internal CertificateCollection SigningListStore;

    protected internal CertificateCollection SigningListValue;

    /// <summary>
    /// Native copy of SigningListStore, filled by StartServer and set as
    /// FServer.SigningCertStorage; StopServer clears it.
    /// </summary>
    protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeSigningCertificates;

    /// <summary>
    /// Same Store/Value scheme for single certificates. ApplyCertificates hands each Store's
    /// NativeCertificate to FServer whenever the Store is non-null, so a null Value does not keep
    /// the Store from being applied.
    /// </summary>
    protected internal CertificateInfo SigningCertificateStore;

    protected internal CertificateInfo SigningCertificateValue;

    protected internal CertificateInfo EncryptionCertificateStore;

    protected internal CertificateInfo EncryptionCertificateValue;

    protected internal CertificateInfo MetaSigningCertificateStore;

    protected internal CertificateInfo MetaSigningCertificateValue;

    protected internal CertificateInfo ConfirmationCertificateStore;

    protected internal CertificateInfo ConfirmationCertificateValue;

    /// <summary>
    /// When true, StartServer does all configuration but leaves FServer inactive.
    /// </summary>
    protected internal bool SkipStart;

    /// <summary>
    /// Written by OnSslError: 1 when the last TLS error came from the remote side, 0 when it was
    /// local.
    /// </summary>
    protected internal int SslFailureFlag;

    /// <summary>
    /// Written by OnSslError: 2 for a fatal error, 1 otherwise; the constructor starts it at 1.
    /// </summary>
    protected internal int SslErrorSeverity;

    /// <summary>
    /// Kept only as a value of the TempPath setting.
    /// </summary>
    protected internal string TempPath;

    /// <summary>
    /// Copied to FServer.SocketSettings.DualStack by StartServer.
    /// </summary>
    protected internal bool DualStack;

    /// <summary>
    /// 0 disables client certificates, 1 requests one, and any other value requires one; read only
    /// by StartServer.
    /// </summary>
    protected internal int ClientAuthLevel;

    /// <summary>
    /// StartServer reads ServerOptions._f4B into FServer.UseIPv6 and applies ServerProfile to the
    /// server.
    /// </summary>
    protected internal LoggerInfo ServerOptions;

    protected internal ServerProfileSettings ServerProfile;

    protected internal CrlManagerOptions ServerPolicy;

    /// <summary>
    /// Organization fields feed the Organization element of prepared metadata; OrganizationLang is
    /// used as the language of the name, display name and URL alike.
    /// </summary>
    protected internal string OrganizationName;

    protected internal string OrganizationDisplayName;

    protected internal string OrganizationUrl;

    protected internal string OrganizationLang;

    /// <summary>
    /// Semicolon-separated name=value details, parsed into a ContactPerson element each time
    /// metadata is prepared.
    /// </summary>
    protected internal string ContactPerson;

    /// <summary>
    /// Signature options for the metadata signature handler. Empty strings leave the handler's own
    /// method unchanged, while SignatureAfterIssuer is always applied.
    /// </summary>
    protected internal string CanonicalizationUri2;

    protected internal bool SignatureAfterIssuer;

    protected internal string SignatureMethodUri;

    protected internal string DigestMethodUri;

    /// <summary>
    /// Relays an incoming connection to the sink: _TxB wraps Accept in a bool array the sink may
    /// change, and _g1A reads the possibly changed answer back. Without a sink, Accept keeps the
    /// server's value.
    /// </summary>
    protected internal void tsbtcpServerAcceptEventCallback(object Sender, SBSocket.TElSocket NewSocket, ref bool Accept) {
      if (EventSink != null) {
        bool[] aAccept = ErrorUtils._TxB(Accept);
        EventSink.FireAccept(NewSocket.RemoteIPAddress, NewSocket.Port, aAccept);
        Accept = ErrorUtils._g1A(aAccept);
      }
    }

    /// <summary>
    /// Reports a new connection with its id and the socket's remote address and port.
    /// </summary>
    protected internal void tsbtcpServerConnectEventCallback(object Sender, long ConnectionId, SBSocket.TElSocket NewSocket) {
      if (EventSink != null) {
        EventSink.FireConnect(ConnectionId, NewSocket.RemoteIPAddress, NewSocket.Port);
      }
    }

    /// <summary>
    /// Only a TElSimpleSAMLIdPServerSessionThread sender carries a connection id; any other sender
    /// is reported as -1, the same fallback the other handlers use.
    /// </summary>
    protected internal void OnTcpServerDisconnect(object sender) {
      if (EventSink != null) {
        long ConnectionId;
        if (sender is TElSimpleSAMLIdPServerSessionThread) {
          ConnectionId = (sender as TElSimpleSAMLIdPServerSessionThread).ConnectionId;
        } else ConnectionId = -1;
        EventSink.FireDisconnect(ConnectionId);
      }
    }

    /// <summary>
    /// Records the TLS error in SslErrorSeverity and SslFailureFlag before notifying, so the fields
    /// change even without a sink, and each new error overwrites the last values. The sink receives
    /// the code with an empty message.
    /// </summary>
    protected internal void OnSslError(object sender, int errorCode, bool fatal, bool remote) {
      if (fatal) {
        SslErrorSeverity = 2;
      } else {
        SslErrorSeverity = 1;
      }
      if (remote) {
        SslFailureFlag = 1;
      } else {
        SslFailureFlag = 0;
      }
      if (EventSink != null) {
        EventSink.FireError(errorCode, "");
      }
    }

    /// <summary>
    /// Serves both OnSessionCreate and OnSessionDestroy and tells them apart by the session stage.
    /// idpsStart reports an established session with its login, idpsFinish reports a closed one,
    /// and any other stage reports nothing.
    /// </summary>
    protected internal void tsbsamlSessionEventCallback(object Sender, SBXMLSAMLCommon.TElSAMLSession Session) {
      if (EventSink == null) return;
      TElSAMLIDPSession idpSession = Session as TElSAMLIDPSession;
      TElSimpleSAMLServerSessionThread thread = Sender as TElSimpleSAMLServerSessionThread;
      if (idpSession.Stage == TSBSAMLIDPStage.idpsStart) {
        EventSink.FireSessionEstablished(thread.ConnectionId, idpSession.Login);
      } else if (idpSession.Stage == TSBSAMLIDPStage.idpsFinish) {
        EventSink.FireSessionClosed(thread.ConnectionId);
      }
    }

    /// <summary>
    /// Completes the IdP metadata as the server prepares it. It adds Organization and ContactPerson
    /// from the adapter fields, applies the signature options to the signature handler, then lets
    /// the sink view and rewrite the whole XML. Metadata whose root is not an entity descriptor is
    /// left untouched and not reported.
    /// </summary>
    protected internal void tsbsamlMetadataPreparedEventCallback(object Sender, SBXMLSAMLMetadata.TElSAMLMetadata Metadata, ref bool Abort) {
      if (! (Metadata.RootElement is TElSAMLEntityDescriptorElement)) return;

      TElSAMLEntityDescriptorElement spDescriptor = Metadata.RootElement as TElSAMLEntityDescriptorElement;

      // The Organization element is added only when a name is set. Display name and URL are
      // attached only inside it, so setting them without OrganizationName adds nothing.
      if (OrganizationName != null && OrganizationName.Length > 0) {
        spDescriptor.Organization = new TElSAMLOrganizationElement();

        TElSAMLOrganizationNameElement orgName = new TElSAMLOrganizationNameElement();
        orgName.Value = OrganizationName;
        orgName.Lang = OrganizationLang;
        spDescriptor.Organization.OrganizationNames.Add(orgName);

        if (OrganizationDisplayName != null && OrganizationDisplayName.Length > 0) {
          TElSAMLOrganizationDisplayNameElement orgDisplayName = new TElSAMLOrganizationDisplayNameElement();
          orgDisplayName.Value = OrganizationDisplayName;
          orgDisplayName.Lang = OrganizationLang;
          spDescriptor.Organization.OrganizationDisplayNames.Add(orgDisplayName);
        }

        if (OrganizationUrl != null && OrganizationUrl.Length > 0) {
          TElSAMLOrganizationURLElement orgURL = new TElSAMLOrganizationURLElement();
          orgURL.Value = OrganizationUrl;
          orgURL.Lang = OrganizationLang;
          spDescriptor.Organization.OrganizationURLs.Add(orgURL);
        }
      }

      // Example input: "type=support;company=Example;telephone=123;extension.ns.dept=Sales" yields
      // a support contact with a company, one telephone number and one extension element.
      if (ContactPerson != null && ContactPerson.Length > 0) {
        TElSAMLContactPersonElement contactPerson = new TElSAMLContactPersonElement();
        // Stays other when no type detail is given or its value is none of the five recognised
        // words.
        contactPerson.ContactType = TSBSAMLContactType.sctOther;

        TElSAMLElement element;

        // Splits the text at each ';'; empty or null pieces are skipped below.
        string[] splOfDetails = ErrorUtils._Epc(ContactPerson, ';', true);
        if (splOfDetails != null) {
          foreach (string tmp in splOfDetails) {
            int sep;

            if (tmp == null || tmp.Length == 0) continue;

            // Each piece is split around its '=' sign at sep: the name comes from the text before
            // sep and the value from the text after it.
            sep = ErrorUtils._NPA(tmp, new string('=', 1));
            string rawName = ErrorUtils._VTA(ErrorUtils._uPA(tmp, ErrorUtils._itc(), sep - ErrorUtils._hWA() - 1));
            string detailName = ErrorUtils._vR(rawName);
            string detailValue = ErrorUtils._HAB(tmp, sep + 1);

            // Recognised names fill fields of the contact. email and telephone add to lists, so
            // repeating them adds several entries, whereas repeating company, givenname or surname
            // keeps the last value.
            if (SBStrUtils.__Global.StringEquals(detailName, "type")) {
              detailValue = ErrorUtils._VTA(ErrorUtils._vR(detailValue));

              if (SBStrUtils.__Global.StringEquals(detailValue, "technical")) {
                contactPerson.ContactType = TSBSAMLContactType.sctTechnical;
              } else if (SBStrUtils.__Global.StringEquals(detailValue, "support")) {
                contactPerson.ContactType = TSBSAMLContactType.sctSupport;
              } else if (SBStrUtils.__Global.StringEquals(detailValue, "administrative")) {
                contactPerson.ContactType = TSBSAMLContactType.sctAdministrative;
              } else if (SBStrUtils.__Global.StringEquals(detailValue, "billing")) {
                contactPerson.ContactType = TSBSAMLContactType.sctBilling;
              } else if (SBStrUtils.__Global.StringEquals(detailValue, "other")) {
                contactPerson.ContactType = TSBSAMLContactType.sctOther;
              }
            } else if (SBStrUtils.__Global.StringEquals(detailName, "company")) {
              contactPerson.Company = detailValue;
            } else if (SBStrUtils.__Global.StringEquals(detailName, "email")) {
              contactPerson.EmailAddresses.Add(detailValue);
            } else if (SBStrUtils.__Global.StringEquals(detailName, "telephone")) {
              contactPerson.TelephoneNumbers.Add(detailValue);
            } else if (SBStrUtils.__Global.StringEquals(detailName, "givenname")) {
              contactPerson.GivenName = detailValue;
            } else if (SBStrUtils.__Global.StringEquals(detailName, "surname")) {
              contactPerson.SurName = detailValue;
            } else {
              // Any other name becomes an extension element. A leading "extension." is dropped
              // (the offset adds 10, its length), and the rest is split at its last dot into
              // namespace and tag. "extension.ns.dept=Sales" gives namespace "ns", tag "dept" and
              // content "Sales"; a name with no dot gets an empty namespace.
              if (SBStrUtils.__Global.StringStartsWith(detailName, "extension.")) rawName = ErrorUtils._HAB(rawName, ErrorUtils._itc() + 10);
              sep = SBStrUtils.__Global.StringLastIndexOf(rawName, '.');
              string tagNamespace, tagName;
              if (sep >= 0) {
                tagNamespace = SBStrUtils.__Global.StringSubstring(rawName, 0, sep);
                tagName = SBStrUtils.__Global.StringSubstring(rawName, sep + 1);
              } else {
                tagNamespace = "";
                tagName = rawName;
              }

              element = new TElSAMLSimpleValueElement();
              (element as TElSAMLSimpleValueElement).TagName = tagName;
              (element as TElSAMLSimpleValueElement).TagContent = detailValue;
              (element as TElSAMLSimpleValueElement).TagNamespace = tagNamespace;
              contactPerson.Extensions.Add(element);
            }
          }
        }

        // The contact is added whenever ContactPerson is non-empty, even if no detail was
        // recognised, in which case it carries only the default type.
        spDescriptor.ContactPersons.Add(contactPerson);
      }

      // Applied only when the metadata is signed through a TElSAMLSignatureHandler; each non-empty
      // URI is converted to the library's method value.
      if (Metadata.Handler is TElSAMLSignatureHandler) {
        if (CanonicalizationUri2 != null && CanonicalizationUri2.Length > 0) (Metadata.Handler as TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(CanonicalizationUri2);
        (Metadata.Handler as TElSAMLSignatureHandler).SignatureAfterIssuer = SignatureAfterIssuer;
        if (SignatureMethodUri != null && SignatureMethodUri.Length > 0) (Metadata.Handler as TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(SignatureMethodUri);
        if (DigestMethodUri != null && DigestMethodUri.Length > 0) (Metadata.Handler as TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(DigestMethodUri);
      }

      // The metadata round-trips through text. It is saved to memory and decoded from UTF-8, then
      // _UZb splits it into a string array the sink can edit, and _bec joins the result back
      // before it is reloaded.
      if (EventSink != null) {
        long ConnectionId;
        if (Sender is TElSimpleSAMLServerSessionThread) {
          ConnectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        } else ConnectionId = -1;

        byte[] ac;

        using (MemoryStream ms = new MemoryStream()) {
          Metadata.SaveToStream(ms);
          ac = SBStreams.__Global.StreamReadAll(ms);
        }

        string[] str = ErrorUtils._UZb(SBStrUtils.__Global.UTF8ToStr(ac));

        EventSink.FireMetadataRequest(ConnectionId, str);
        ac = SBStrUtils.__Global.StrToUTF8(ErrorUtils._bec(str));

        // An empty result or a failed reload sets Abort, and a successful reload clears it;
        // without a sink Abort is never touched here.
        if (ac != null && ac.Length > 0) {
          using (MemoryStream ms = new MemoryStream()) {
            try {
              SBStreams.__Global.StreamWrite((Stream)ms, ac);
              SBStreams.__Global.SetStreamPosition(ms, 0L);
              Metadata.LoadFromStream(ms);
              Abort = false;
            } catch (Exception) {
              Abort = true;
            }
          }
        } else Abort = true;
      }
    }

    /// <summary>
    /// Lets the sink inspect and replace an outgoing SAML message. MessageType is 1 for a request
    /// and 2 for a response, info is passed through, and the XML travels as a string array that is
    /// joined back into xml afterwards.
    /// </summary>
    protected internal void OnBindingXmlPrepared(object sender, bool request, string info, ref string xml) {
      if (EventSink != null) {
        long ConnectionId;
        if (sender is TElSimpleSAMLServerSessionThread) {
          ConnectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        } else ConnectionId = -1;
        int MessageType;
        if (request) {
          MessageType = 1;
        } else MessageType = 2;
        string[] str = ErrorUtils._UZb(xml);
        EventSink.FireAssertionCreated(ConnectionId, MessageType, info, str);
        xml = ErrorUtils._bec(str);
      }
    }

    /// <summary>
    /// Same pattern as OnBindingXmlPrepared for received messages, without info; the joined array
    /// replaces xml.
    /// </summary>
    protected internal void OnBindingXmlReceived(object sender, bool request, ref string xml) {
      if (EventSink != null) {
        long ConnectionId;
        if (sender is TElSimpleSAMLServerSessionThread) {
          ConnectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        } else ConnectionId = -1;
        int MessageType;
        if (request) {
          MessageType = 1;
        } else MessageType = 2;
        string[] str = ErrorUtils._UZb(xml);
        EventSink.FireAssertionReceived(ConnectionId, MessageType, str);
        xml = ErrorUtils._bec(str);
      }
    }

    /// <summary>
    /// The sink decides whether a login is valid: the server's current verdict goes in as a
    /// one-element array, and whatever the sink leaves there becomes valid. Without a sink the
    /// verdict is left as is.
    /// </summary>
    protected internal void OnVerifyCredentials(object sender, string login, string password, string spName, ref bool valid) {
      if (EventSink != null) {
        long ConnectionId;
        if (sender is TElSimpleSAMLServerSessionThread) {
          ConnectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        } else ConnectionId = -1;

        bool[] ae = ErrorUtils._TxB(valid);
        EventSink.FireVerifyCredentials(ConnectionId, login, password, spName, ae);
        valid = ErrorUtils._g1A(ae);
      }
    }

    /// <summary>
    /// Reports "ListeningStarted" with the address as host:port, the port formatted by _OJ.
    /// </summary>
    protected internal void OnListeningStarted(object sender, string host, int port) {
      if (EventSink != null) {
        EventSink.FireNotification("ListeningStarted", host + ":" + ErrorUtils._OJ(port));
      }
    }

    /// <summary>
    /// Reports "ListeningStopped" in the same host:port form.
    /// </summary>
    protected internal void OnListeningStopped(object sender, string host, int port) {
      if (EventSink != null) {
        EventSink.FireNotification("ListeningStopped", host + ":" + ErrorUtils._OJ(port));
      }
    }

    /// <summary>
    /// Maps the exception to a numeric code: TCP server errors and library errors keep their own
    /// ErrorCode, and anything else gets the fixed fallback code. The exception is logged through
    /// ErrorLogger._BCb whether or not a sink exists.
    /// </summary>
    protected internal void OnServerException(object sender, System.Exception exception) {
      if (EventSink != null) {
        int errorCode;
        if (exception is SBTCPServer.EElTCPServerError)
          errorCode = (exception as SBTCPServer.EElTCPServerError).ErrorCode;
        else if (exception is SBBaseClasses.ESecureBlackboxError)
          errorCode = (exception as SBBaseClasses.ESecureBlackboxError).ErrorCode;
        else
          errorCode = 425721857;

        EventSink.FireError(errorCode, exception.Message);
      }

      ErrorLogger._BCb(exception, 425721857, "Server listener error");
    }

    /// <summary>
    /// Pushes the four single certificates from their Store objects to FServer. StartServer and
    /// both metadata-saving methods call it, so changes made through the certificate setters reach
    /// the server only at those points.
    /// </summary>
    protected internal void ApplyCertificates() {
      if (SigningCertificateStore != null) FServer.SigningCertificate = SigningCertificateStore.NativeCertificate;
      if (EncryptionCertificateStore != null) FServer.EncryptionCertificate = EncryptionCertificateStore.NativeCertificate;
      if (MetaSigningCertificateStore != null) FServer.MetaSigningCertificate = MetaSigningCertificateStore.NativeCertificate;
      if (ConfirmationCertificateStore != null) FServer.ConfirmationCertificate = ConfirmationCertificateStore.NativeCertificate;
    }

    /// <summary>
    /// Reads the server's live state rather than a cached flag.
    /// </summary>
    public bool GetActive() {
      bool localResult = FServer.Active;
      return localResult;
    }

    public string GetHost() {
      string localResult = FServer.Host;
      return localResult;
    }

    public void SetHost(string value) {
      FServer.Host = value;
    }

    public string GetUrl() {
      string localResult = FServer.URL;
      return localResult;
    }

    public void SetUrl(string value) {
      FServer.URL = value;
    }

    public int GetPort() {
      int localResult = FServer.Port;
      return localResult;
    }

    public void SetPort(int value) {
      FServer.Port = value;
    }

    public bool GetSkipStart() {
      bool localResult = SkipStart;
      return localResult;
    }

    public void SetSkipStart(bool value) {
      SkipStart = value;
    }

    /// <summary>
    /// Returns the Value field, which is null after the list was set to null.
    /// </summary>
    public CertificateCollection GetServerListStore() {
      CertificateCollection localResult = ServerListValue;
      return localResult;
    }

    /// <summary>
    /// Loads the caller's collection into the owned ServerListStore with _pTB, so the caller's
    /// object itself is not kept. Null clears the store and makes the getter return null, and
    /// assigning the current Value or the store itself does nothing.
    /// </summary>
    public void SetServerListStore(CertificateCollection value) {
      if (value != ServerListValue && value != ServerListStore)
      if (value != null) {
        ServerListStore._pTB((KeyListBase) value);
        ServerListValue = ServerListStore;
      } else {
        ServerListStore.Clear();
        ServerListValue = null;
      }
    }

    public CertificateCollection GetSigningListStore() {
      CertificateCollection localResult = SigningListValue;
      return localResult;
    }

    /// <summary>
    /// Same scheme as SetServerListStore, for the signing certificate list.
    /// </summary>
    public void SetSigningListStore(CertificateCollection value) {
      if (value != SigningListValue && value != SigningListStore)
      if (value != null) {
        SigningListStore._pTB((KeyListBase) value);
        SigningListValue = SigningListStore;
      } else {
        SigningListStore.Clear();
        SigningListValue = null;
      }
    }

    public CertificateInfo GetSigningCertificateValue() {
      CertificateInfo localResult = SigningCertificateValue;
      return localResult;
    }

    /// <summary>
    /// Copies the given certificate into the owned SigningCertificateStore with CopyFrom, so later
    /// changes to the caller's object are not seen. Null calls Invalidate on the store's native
    /// certificate, if there is one, and makes the getter return null, but ApplyCertificates still
    /// reads the store.
    /// </summary>
    public void SetSigningCertificateValue(CertificateInfo value) {
      if (value != SigningCertificateValue) {
        if (value != null) {
          SigningCertificateStore.CopyFrom((SettingsItem) value);
          SigningCertificateValue = SigningCertificateStore;
        } else {
          if (SigningCertificateStore.NativeCertificate != null)
            SigningCertificateStore.NativeCertificate.Invalidate();
          SigningCertificateValue = null;
        }
      }
    }

    public CertificateInfo GetEncryptionCertificateValue() {
      CertificateInfo localResult = EncryptionCertificateValue;
      return localResult;
    }

    /// <summary>
    /// Same copy-or-invalidate scheme as SetSigningCertificateValue, for the encryption
    /// certificate.
    /// </summary>
    public void SetEncryptionCertificateValue(CertificateInfo value) {
      if (value != EncryptionCertificateValue) {
        if (value != null) {
          EncryptionCertificateStore.CopyFrom((SettingsItem) value);
          EncryptionCertificateValue = EncryptionCertificateStore;
        } else {
          if (EncryptionCertificateStore.NativeCertificate != null)
            EncryptionCertificateStore.NativeCertificate.Invalidate();
          EncryptionCertificateValue = null;
        }
      }
    }

    public CertificateInfo GetMetaSigningCertificateValue() {
      CertificateInfo localResult = MetaSigningCertificateValue;
      return localResult;
    }

    /// <summary>
    /// Same copy-or-invalidate scheme as SetSigningCertificateValue, for the metadata signing
    /// certificate.
    /// </summary>
    public void SetMetaSigningCertificateValue(CertificateInfo value) {
      if (value != MetaSigningCertificateValue) {
        if (value != null) {
          MetaSigningCertificateStore.CopyFrom((SettingsItem) value);
          MetaSigningCertificateValue = MetaSigningCertificateStore;
        } else {
          if (MetaSigningCertificateStore.NativeCertificate != null)
            MetaSigningCertificateStore.NativeCertificate.Invalidate();
          MetaSigningCertificateValue = null;
        }
      }
    }

    public string GetMetadataUrl() {
      string localResult = FServer.MetadataURL;
      return localResult;
    }

    public void SetMetadataUrl(string value) {
      FServer.MetadataURL = value;
    }

    public bool GetSignMetadata() {
      bool localResult = FServer.SignMetadata;
      return localResult;
    }

    public void SetSignMetadata(bool value) {
      FServer.SignMetadata = value;
    }

    public CertificateInfo GetConfirmationCertificateValue() {
      CertificateInfo localResult = ConfirmationCertificateValue;
      return localResult;
    }

    /// <summary>
    /// Same copy-or-invalidate scheme as SetSigningCertificateValue, for the confirmation
    /// certificate.
    /// </summary>
    public void SetConfirmationCertificateValue(CertificateInfo value) {
      if (value != ConfirmationCertificateValue) {
        if (value != null) {
          ConfirmationCertificateStore.CopyFrom((SettingsItem) value);
          ConfirmationCertificateValue = ConfirmationCertificateStore;
        } else {
          if (ConfirmationCertificateStore.NativeCertificate != null)
            ConfirmationCertificateStore.NativeCertificate.Invalidate();
          ConfirmationCertificateValue = null;
        }
      }
    }

    public bool GetWantAuthnRequestsSigned() {
      bool localResult = FServer.WantAuthnRequestsSigned;
      return localResult;
    }

    public void SetWantAuthnRequestsSigned(bool value) {
      FServer.WantAuthnRequestsSigned = value;
    }

    public string GetSingleSignOnService() {
      string localResult = FServer.SingleSignOnService;
      return localResult;
    }

    public void SetSingleSignOnService(string value) {
      FServer.SingleSignOnService = value;
    }

    public string GetSingleLogoutService() {
      string localResult = FServer.SingleLogoutService;
      return localResult;
    }

    public void SetSingleLogoutService(string value) {
      FServer.SingleLogoutService = value;
    }

    public string GetArtifactResolutionService() {
      string localResult = FServer.ArtifactResolutionService;
      return localResult;
    }

    public void SetArtifactResolutionService(string value) {
      FServer.ArtifactResolutionService = value;
    }

    public string GetAttributeQueryService() {
      string localResult = FServer.AttributeQueryService;
      return localResult;
    }

    public void SetAttributeQueryService(string value) {
      FServer.AttributeQueryService = value;
    }

    public bool GetSignResponse() {
      bool localResult = FServer.SignResponse;
      return localResult;
    }

    public void SetSignResponse(bool value) {
      FServer.SignResponse = value;
    }

    public bool GetSignAssertions() {
      bool localResult = FServer.SignAssertions;
      return localResult;
    }

    public void SetSignAssertions(bool value) {
      FServer.SignAssertions = value;
    }

    public bool GetEncryptAssertions() {
      bool localResult = FServer.EncryptAssertions;
      return localResult;
    }

    public void SetEncryptAssertions(bool value) {
      FServer.EncryptAssertions = value;
    }

    public bool GetAllowIdPSso() {
      bool localResult = FServer.AllowIDPSSO;
      return localResult;
    }

    public void SetAllowIdPSso(bool value) {
      FServer.AllowIDPSSO = value;
    }

    /// <summary>
    /// Binding sets are exchanged as strings and converted to and from the server's representation
    /// by BindingConverter._8oA and _DpB.
    /// </summary>
    public string GetSingleLogoutBindings() {
      string localResult = BindingConverter._8oA(FServer.SingleLogoutServiceBindings);
      return localResult;
    }

    public void SetSingleLogoutBindings(string value) {
      FServer.SingleLogoutServiceBindings = BindingConverter._DpB(value);
    }

    public string GetSingleSignOnBindings() {
      string localResult = BindingConverter._8oA(FServer.SingleSignOnServiceBindings);
      return localResult;
    }

    public void SetSingleSignOnBindings(string value) {
      FServer.SingleSignOnServiceBindings = BindingConverter._DpB(value);
    }

    /// <summary>
    /// The preferred binding is exposed as an int and converted with BindingConverter._rFB and
    /// _fvc.
    /// </summary>
    public int GetPreferredSingleSignOnResponseBinding() {
      int localResult = BindingConverter._rFB(FServer.PreferredSingleSignOnResponseBinding);
      return localResult;
    }

    public void SetPreferredSingleSignOnResponseBinding(int value) {
      FServer.PreferredSingleSignOnResponseBinding = BindingConverter._fvc(value);
    }

    public int GetPreferredSingleLogoutResponseBinding() {
      int localResult = BindingConverter._rFB(FServer.PreferredSingleLogoutResponseBinding);
      return localResult;
    }

    public void SetPreferredSingleLogoutResponseBinding(int value) {
      FServer.PreferredSingleLogoutResponseBinding = BindingConverter._fvc(value);
    }

    public string GetIdPSsoPage() {
      string localResult = FServer.IDPSSOPage;
      return localResult;
    }

    public void SetIdPSsoPage(string value) {
      FServer.IDPSSOPage = value;
    }

    public string GetAuthFormTemplate() {
      string localResult = FServer.AuthFormTemplate;
      return localResult;
    }

    public void SetAuthFormTemplate(string value) {
      FServer.AuthFormTemplate = value;
    }

    public int GetLoginAttemptsLimit() {
      int localResult = FServer.LoginAttemptsLimit;
      return localResult;
    }

    public void SetLoginAttemptsLimit(int value) {
      FServer.LoginAttemptsLimit = value;
    }

    /// <summary>
    /// Stored only; StartServer turns it into FServer's client authentication settings.
    /// </summary>
    public int GetClientAuthLevel() {
      int localResult = ClientAuthLevel;
      return localResult;
    }

    public void SetClientAuthLevel(int value) {
      ClientAuthLevel = value;
    }

    /// <summary>
    /// Stored in CanonicalizationUri2 and used only when metadata is prepared.
    /// </summary>
    public string GetCanonicalizationUri() {
      string localResult = CanonicalizationUri2;
      return localResult;
    }

    public void SetCanonicalizationUri(string value) {
      CanonicalizationUri2 = value;
    }

    public string GetDigestMethodUri() {
      string localResult = DigestMethodUri;
      return localResult;
    }

    public void SetDigestMethodUri(string value) {
      DigestMethodUri = value;
    }

    public string GetSignatureMethodUri() {
      string localResult = SignatureMethodUri;
      return localResult;
    }

    public void SetSignatureMethodUri(string value) {
      SignatureMethodUri = value;
    }

    public string GetIdPSsoPageContent() {
      string localResult = FServer.IDPSSOPageContent;
      return localResult;
    }

    public void SetIdPSsoPageContent(string value) {
      FServer.IDPSSOPageContent = value;
    }

    /// <summary>
    /// The setter lets a caller overwrite the value OnSslError recorded.
    /// </summary>
    public int GetSslFailureFlag() {
      int localResult = SslFailureFlag;
      return localResult;
    }

    public void SetSslFailureFlag(int value) {
      SslFailureFlag = value;
    }

    public int GetSslErrorSeverity() {
      int localResult = SslErrorSeverity;
      return localResult;
    }

    public void SetSslErrorSeverity(int value) {
      SslErrorSeverity = value;
    }

    public LoggerInfo GetServerOptions() {
      LoggerInfo localResult = ServerOptions;
      return localResult;
    }

    /// <summary>
    /// Returns the ServerProfileSettings object typed as TlsOptions; StartServer applies it to the
    /// server.
    /// </summary>
    public TlsOptions GetServerProfileState() {
      TlsOptions localResult = ServerProfile;
      return localResult;
    }

    public CrlManagerOptions GetServerPolicy() {
      CrlManagerOptions localResult = ServerPolicy;
      return localResult;
    }

    /// <summary>
    /// Matches the name with _akc against each known setting and converts the value to text with
    /// the factory's helpers. Names not matched here go to ProviderSettings.GetSetting. BoundPort
    /// can be read here but has no branch in SetSetting.
    /// </summary>
    protected internal override string GetSetting(string PropName) {
      string localResult = default;
      if (ErrorUtils._akc(PropName, "AssertionsOneTimeUse")) localResult = GetFactory()._rsB(FServer.AssertionsOneTimeUse); else if (ErrorUtils._akc(PropName, "ServerName")) localResult = GetFactory()._wQA(FServer.ServerName); else if (ErrorUtils._akc(PropName, "MaxIssueInstantTimeDiff")) localResult = GetFactory()._P0A(FServer.MaxIssueInstantTimeDiff); else if (ErrorUtils._akc(PropName, "AssertionsTTL")) localResult = GetFactory()._P0A(FServer.AssertionsTTL); else if (ErrorUtils._akc(PropName, "DefaultPassiveAuthnContextClassRef")) localResult = GetFactory()._wQA(FServer.DefaultPassiveAuthnContextClassRef); else if (ErrorUtils._akc(PropName, "SubjectConfirmationMethod")) localResult = GetFactory()._wQA(FServer.SubjectConfirmationMethod); else if (ErrorUtils._akc(PropName, "DefaultNameIDPolicyFormat")) localResult = GetFactory()._wQA(FServer.DefaultNameIDPolicyFormat); else if (ErrorUtils._akc(PropName, "NotBeforeTimeout")) localResult = GetFactory()._P0A(FServer.NotBeforeTimeout); else if (ErrorUtils._akc(PropName, "PortRangeFrom")) localResult = GetFactory()._P0A(FServer.PortRangeFrom); else if (ErrorUtils._akc(PropName, "PortRangeTo")) localResult = GetFactory()._P0A(FServer.PortRangeTo); else if (ErrorUtils._akc(PropName, "BoundPort")) localResult = GetFactory()._P0A(FServer.BoundPort); else if (ErrorUtils._akc(PropName, "SessionTTL")) localResult = GetFactory()._P0A(FServer.SessionTTL); else if (ErrorUtils._akc(PropName, "SessionTimeout")) localResult = GetFactory()._P0A(FServer.SessionTimeout); else if (ErrorUtils._akc(PropName, "HandshakeTimeout")) localResult = GetFactory()._P0A(FServer.HandshakeTimeout); else if (ErrorUtils._akc(PropName, "TempPath")) localResult = GetFactory()._wQA(TempPath); else if (ErrorUtils._akc(PropName, "DualStack")) localResult = GetFactory()._rsB(DualStack); else if (ErrorUtils._akc(PropName, "OrganizationName")) localResult = GetFactory()._wQA(OrganizationName); else if (ErrorUtils._akc(PropName, "OrganizationDisplayName")) localResult = GetFactory()._wQA(OrganizationDisplayName); else if (ErrorUtils._akc(PropName, "OrganizationURL")) localResult = GetFactory()._wQA(OrganizationUrl); else if (ErrorUtils._akc(PropName, "OrganizationLang")) localResult = GetFactory()._wQA(OrganizationLang); else if (ErrorUtils._akc(PropName, "ContactPerson")) localResult = GetFactory()._wQA(ContactPerson); else if (ErrorUtils._akc(PropName, "SigAfterIssuer")) localResult = GetFactory()._rsB(SignatureAfterIssuer); else
        localResult = base.GetSetting(PropName);
      return localResult;
    }

    /// <summary>
    /// Mirror of GetSetting: parses the text with the factory's converters and writes it to FServer
    /// or to an adapter field. Organization and contact values take effect the next time metadata
    /// is prepared, and DualStack at the next StartServer.
    /// </summary>
    protected internal override void SetSetting(string PropName, string Value) {
      if (ErrorUtils._akc(PropName, "AssertionsOneTimeUse")) FServer.AssertionsOneTimeUse = GetFactory()._Nd(Value); else if (ErrorUtils._akc(PropName, "ServerName")) FServer.ServerName = GetFactory()._2wb(Value); else if (ErrorUtils._akc(PropName, "MaxIssueInstantTimeDiff")) FServer.MaxIssueInstantTimeDiff = GetFactory()._E1(Value); else if (ErrorUtils._akc(PropName, "AssertionsTTL")) FServer.AssertionsTTL = GetFactory()._E1(Value); else if (ErrorUtils._akc(PropName, "DefaultPassiveAuthnContextClassRef")) FServer.DefaultPassiveAuthnContextClassRef = GetFactory()._2wb(Value); else if (ErrorUtils._akc(PropName, "SubjectConfirmationMethod")) FServer.SubjectConfirmationMethod = GetFactory()._2wb(Value); else if (ErrorUtils._akc(PropName, "DefaultNameIDPolicyFormat")) FServer.DefaultNameIDPolicyFormat = GetFactory()._2wb(Value); else if (ErrorUtils._akc(PropName, "NotBeforeTimeout")) FServer.NotBeforeTimeout = GetFactory()._E1(Value); else if (ErrorUtils._akc(PropName, "PortRangeFrom")) FServer.PortRangeFrom = GetFactory()._E1(Value); else if (ErrorUtils._akc(PropName, "PortRangeTo")) FServer.PortRangeTo = GetFactory()._E1(Value); else if (ErrorUtils._akc(PropName, "SessionTTL")) FServer.SessionTTL = GetFactory()._E1(Value); else if (ErrorUtils._akc(PropName, "SessionTimeout")) FServer.SessionTimeout = GetFactory()._E1(Value); else if (ErrorUtils._akc(PropName, "HandshakeTimeout")) FServer.HandshakeTimeout = GetFactory()._E1(Value); else if (ErrorUtils._akc(PropName, "TempPath")) TempPath = GetFactory()._2wb(Value); else if (ErrorUtils._akc(PropName, "DualStack")) DualStack = GetFactory()._Nd(Value); else if (ErrorUtils._akc(PropName, "OrganizationName")) OrganizationName = GetFactory()._2wb(Value); else if (ErrorUtils._akc(PropName, "OrganizationDisplayName")) OrganizationDisplayName = GetFactory()._2wb(Value); else if (ErrorUtils._akc(PropName, "OrganizationURL")) OrganizationUrl = GetFactory()._2wb(Value); else if (ErrorUtils._akc(PropName, "OrganizationLang")) OrganizationLang = GetFactory()._2wb(Value); else if (ErrorUtils._akc(PropName, "ContactPerson")) ContactPerson = GetFactory()._2wb(Value); else if (ErrorUtils._akc(PropName, "SigAfterIssuer")) SignatureAfterIssuer = GetFactory()._Nd(Value); else base.SetSetting(PropName, Value);
    }

    /// <summary>
    /// Builds the adapter in order: SAML core initialisation, default field values, the owned
    /// stores with each Value aliasing its Store, then FServer with its helpers and event handlers.
    /// </summary>
    public SamlIdPServerAdapter(object owner, object context) : base(owner, context) {
      if (owner is ServerEventSink) EventSink = (ServerEventSink) owner;

      // Runs before any SAML object below is created.
      SBXMLSAMLCore.__Global.Initialize();

      SkipStart = false;
      TempPath = "";
      DualStack = false;
      // Severity starts at the non-fatal level 1.
      SslErrorSeverity = 1;
      FSessionMgr = new SBXMLSAMLCommon.TElMemorySessionManager();
      FAuthSource = new SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource();
      FArtifactStorage = new SBXMLSAMLCommon.TElMemoryArtifactStorage();
      ServerListStore = new CertificateCollection();
      // Each Value starts out pointing at its Store, so getters return the owned objects until a
      // setter assigns null.
      ServerListValue = ServerListStore;
      FNativeServerCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
      SigningListStore = new CertificateCollection();
      SigningListValue = SigningListStore;
      FNativeSigningCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
      SigningCertificateStore = new CertificateInfo();
      SigningCertificateValue = SigningCertificateStore;
      EncryptionCertificateStore = new CertificateInfo();
      EncryptionCertificateValue = EncryptionCertificateStore;
      MetaSigningCertificateStore = new CertificateInfo();
      MetaSigningCertificateValue = MetaSigningCertificateStore;
      ConfirmationCertificateStore = new CertificateInfo();
      ConfirmationCertificateValue = ConfirmationCertificateStore;
      CanonicalizationUri2 = "";
      // SignatureAfterIssuer defaults to true; the empty URIs mean the metadata signature handler
      // keeps its own methods.
      SignatureAfterIssuer = true;
      SignatureMethodUri = "";
      DigestMethodUri = "";
      // Both session events go to the one stage-checking handler; every other event has its own
      // handler.
      FServer = new TElSimpleSAMLIdPServer();
        FServer.SessionManager = FSessionMgr;
        FServer.AuthSource = FAuthSource;
        FServer.ArtifactStorage = FArtifactStorage;
        FServer.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(tsbtcpServerAcceptEventCallback);
        FServer.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(tsbtcpServerConnectEventCallback);
        FServer.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(OnTcpServerDisconnect);
        FServer.OnSSLError += new SBUtils.TSBErrorEvent(OnSslError);
        FServer.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(tsbsamlSessionEventCallback);
        FServer.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(tsbsamlSessionEventCallback);
        FServer.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(tsbsamlMetadataPreparedEventCallback);
        FServer.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(OnBindingXmlPrepared);
        FServer.OnBindingXMLReceived += new SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent(OnBindingXmlReceived);
        FServer.OnVerifyCredentials += new SBXMLSAMLCommon.TSBSAMLVerifyCredentialsEvent(OnVerifyCredentials);
        FServer.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(OnListeningStarted);
        FServer.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(OnListeningStopped);
        FServer.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(OnServerException);
      ServerOptions = new LoggerInfo();
      ServerProfile = new ServerProfileSettings();
      ServerPolicy = new CrlManagerOptions();

      ComponentRegistry._vlc()._TMB();
    }

    /// <summary>
    /// Releases each owned object by passing it by reference to _0RA and storing back what that
    /// call leaves. It starts with the server, then its helpers and certificate stores, and ends
    /// with the option objects, after which the base class releases its own.
    /// </summary>
    public override void ReleaseNativeHandles()
    {
      object objectVariable;
      objectVariable = FServer;
      ErrorUtils._0RA(ref objectVariable);
      FServer = (TElSimpleSAMLIdPServer) objectVariable;

      objectVariable = FSessionMgr;
      ErrorUtils._0RA(ref objectVariable);
      FSessionMgr = (SBXMLSAMLCommon.TElCustomSessionManager) objectVariable;

      objectVariable = FArtifactStorage;
      ErrorUtils._0RA(ref objectVariable);
      FArtifactStorage = (SBXMLSAMLCommon.TElCustomArtifactStorage) objectVariable;

      objectVariable = FNativeServerCertificates;
      ErrorUtils._0RA(ref objectVariable);
      FNativeServerCertificates = (SBCustomCertStorage.TElMemoryCertStorage) objectVariable;

      objectVariable = ServerListStore;
      ErrorUtils._0RA(ref objectVariable);
      ServerListStore = (CertificateCollection) objectVariable;

      objectVariable = FNativeSigningCertificates;
      ErrorUtils._0RA(ref objectVariable);
      FNativeSigningCertificates = (SBCustomCertStorage.TElMemoryCertStorage) objectVariable;

      objectVariable = SigningListStore;
      ErrorUtils._0RA(ref objectVariable);
      SigningListStore = (CertificateCollection) objectVariable;

      objectVariable = SigningCertificateStore;
      ErrorUtils._0RA(ref objectVariable);
      SigningCertificateStore = (CertificateInfo) objectVariable;

      objectVariable = EncryptionCertificateStore;
      ErrorUtils._0RA(ref objectVariable);
      EncryptionCertificateStore = (CertificateInfo) objectVariable;

      objectVariable = MetaSigningCertificateStore;
      ErrorUtils._0RA(ref objectVariable);
      MetaSigningCertificateStore = (CertificateInfo) objectVariable;

      objectVariable = ConfirmationCertificateStore;
      ErrorUtils._0RA(ref objectVariable);
      ConfirmationCertificateStore = (CertificateInfo) objectVariable;

      objectVariable = FAuthSource;
      ErrorUtils._0RA(ref objectVariable);
      FAuthSource = (SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource) objectVariable;

      objectVariable = ServerOptions;
      ErrorUtils._0RA(ref objectVariable);
      ServerOptions = (LoggerInfo) objectVariable;

      objectVariable = ServerProfile;
      ErrorUtils._0RA(ref objectVariable);
      ServerProfile = (ServerProfileSettings) objectVariable;

      objectVariable = ServerPolicy;
      ErrorUtils._0RA(ref objectVariable);
      ServerPolicy = (CrlManagerOptions) objectVariable;

      base.ReleaseNativeHandles();
    }

    /// <summary>
    /// Registers the shared AdapterDescriptor.Default.
    /// </summary>
    public static void RegisterDescriptor()
    {
      RegisterWith(AdapterDescriptor.Default);
    }

    public static void UnregisterDescriptor()
    {
      UnregisterWith(AdapterDescriptor.Default);
    }

    /// <summary>
    /// Applies the certificates first so the ones set on the adapter are on FServer before
    /// SaveMetadata runs; any failure is passed to ErrorLogger._5cb.
    /// </summary>
    public void SaveMetadataToFile(string fileName)
    {
      SamlIdPServerAdapter p = this;
      try {
        p.ApplyCertificates();
        p.FServer.SaveMetadata(fileName);
      } catch (Exception ex) {
        ErrorLogger._5cb(ex, "Failed to save the SAMP SP metadata to a file");
      }
    }

    /// <summary>
    /// Loads the provider's metadata from a file and registers it with FServer, returning the index
    /// FServer gives it. If loading or adding throws, the provider info is released through _0RA
    /// and the exception is rethrown.
    /// </summary>
    public int AddServiceProvider(string metadataFile)
    {
      TElSAMLServiceProviderInfo providerInfo = new TElSAMLServiceProviderInfo();
      try {
        providerInfo.LoadMetadata(metadataFile);
        return FServer.AddServiceProvider(providerInfo);
      } catch (Exception) {
        object objectVariable;
        objectVariable = providerInfo;
        ErrorUtils._0RA(ref objectVariable);
        providerInfo = (TElSAMLServiceProviderInfo) objectVariable;

        throw;
      }
    }

    /// <summary>
    /// Stream counterpart of SaveMetadataToFile, with the same order of steps and the same error
    /// handling.
    /// </summary>
    public void SaveMetadataToStream(Stream stream)
    {
      SamlIdPServerAdapter p = this;

      try {
        p.ApplyCertificates();
        p.FServer.SaveMetadata(stream);
      } catch (Exception ex) {
        ErrorLogger._5cb(ex, "Failed to save the SAMP SP metadata to a file");
      }
    }

    /// <summary>
    /// Removes by the index AddServiceProvider returned.
    /// </summary>
    public void RemoveServiceProvider(int index)
    {
      FServer.RemoveServiceProvider(index);
    }

    /// <summary>
    /// Builds an IdP-initiated SSO link for the service provider at spIndex, with a URL and relay
    /// state, and returns FServer's index for it. On failure the link is released through _0RA and
    /// the exception is rethrown.
    /// </summary>
    public int AddIdPSsoLink(int spIndex, string url, string relayState)
    {
      TElSAMLIdPSSOLink link = new TElSAMLIdPSSOLink();
      try {
        link.URL = url;
        link.RelayState = relayState;
        link.SPIndex = spIndex;
        return FServer.AddIdPSSOLink(link);
      } catch (Exception) {
        object objectVariable;
        objectVariable = link;
        ErrorUtils._0RA(ref objectVariable);
        link = (TElSAMLIdPSSOLink) objectVariable;

        throw;
      }
    }

    public void RemoveIdPSsoLink(int index)
    {
      FServer.RemoveIdPSSOLink(index);
    }

    /// <summary>
    /// Adds a user with no email identifier.
    /// </summary>
    public void AddAuthUser(string login, string password)
    {
      SamlIdPServerAdapter p = this;
      p.AddAuthUserWithEmail(login, "", password);
    }

    /// <summary>
    /// Stores login and password in the in-memory auth source. A non-empty email is also set as the
    /// user's identifier under the SAML 2.0 email name-id format.
    /// </summary>
    public void AddAuthUserWithEmail(string login, string email, string password)
    {
      FAuthSource.Add(login, password);
      if (email != null && email.Length > 0) {
        FAuthSource.SetIdentifier(login, "urn:oasis:names:tc:SAML:2.0:nameid-format:email", email);
      }
    }

    public void RemoveAuthUser(string login)
    {
      FAuthSource.Remove(login);
    }

    public void ClearAuthUsers()
    {
      FAuthSource.Clear();
    }

    /// <summary>
    /// Reads the organization and contact fields by name; an unknown name returns an empty string
    /// rather than failing.
    /// </summary>
    public string GetOrganizationSetting(string name)
    {
      string localResult;
      if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true)) {
        localResult = ContactPerson;
      } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true)) {
        localResult = OrganizationName;
      } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true)) {
        localResult = OrganizationDisplayName;
      } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true)) {
        localResult = OrganizationUrl;
      } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true)) {
        localResult = OrganizationLang;
      } else {
        localResult = "";
      }
      return localResult;
    }

    /// <summary>
    /// Writes the same fields and ignores unknown names; the new values are used the next time
    /// metadata is prepared.
    /// </summary>
    public void SetOrganizationSetting(string name, string value)
    {
      if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true)) {
        ContactPerson = value;
      } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true)) {
        OrganizationName = value;
      } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true)) {
        OrganizationDisplayName = value;
      } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true)) {
        OrganizationUrl = value;
      } else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true)) {
        OrganizationLang = value;
      }
    }

    /// <summary>
    /// Calls the _6H hook with FServer first, then lets FServer.ProcessGenericRequest fill
    /// initializedBytes, which _3oB turns into the returned array.
    /// </summary>
    public byte[] ProcessGenericRequest(byte[] request)
    {
      SamlIdPServerAdapter p = this;
      byte[] initializedBytes = null;
      p._6H(0, "SAMLSPServer.BeforeProcessGenericRequest.SAMLSPServer", FServer);
      p.FServer.ProcessGenericRequest(request, ref initializedBytes);

      byte[] localResult = ErrorUtils._3oB(initializedBytes);
      return localResult;
    }

    /// <summary>
    /// Pushes all adapter-held configuration to FServer and then activates it. Anything set on the
    /// adapter after this call waits for the next StartServer, apart from the properties that write
    /// straight to FServer.
    /// </summary>
    public void StartServer()
    {
      SamlIdPServerAdapter p = this;
      // Calling StartServer on a running server is reported through _iGc with code 0x100003.
      if (p.FServer.Active) {
        ErrorUtils._iGc(0x100003, "The server is already in active state");
      }

      p.ServerProfile.ApplyForServer(p.FServer);
      p.FServer.UseIPv6 = p.ServerOptions._f4B;
      p.FServer.SocketSettings.DualStack = p.DualStack;

      // A certificate list is copied into its native store only when non-empty; an empty list
      // leaves FServer's storage as it was.
      if (p.ServerListStore != null && p.ServerListStore._zl() > 0) {
        CertificateCopier.CopyCertificates(p.ServerListStore, (SBCustomCertStorage.TElCustomCertStorage) p.FNativeServerCertificates, true);
        p.FServer.CertStorage = p.FNativeServerCertificates;
      }

      if (p.SigningListStore != null && p.SigningListStore._zl() > 0) {
        CertificateCopier.CopyCertificates(p.SigningListStore, (SBCustomCertStorage.TElCustomCertStorage) p.FNativeSigningCertificates, true);
        p.FServer.SigningCertStorage = p.FNativeSigningCertificates;
      }

      p.ApplyCertificates();
      // ClientAuthLevel 0 turns client authentication off; 1 requests a certificate, and any other
      // value, for example 2, requires one.
      if (p.ClientAuthLevel == 0) {
        p.FServer.ClientAuthentication = false;
      } else {
        p.FServer.ClientAuthentication = true;
        if (p.ClientAuthLevel == 1) {
          p.FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
        } else {
          p.FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
        }
      }

      // Hook call with FServer after all configuration and before activation.
      p._6H(0, "SAMLIdPServer.BeforeStartServer.SAMLIdPServer", p.FServer);

      // With SkipStart set the server is fully configured but not started; a start failure is
      // passed to ErrorLogger._5cb.
      if (! p.SkipStart) {
        try {
          p.FServer.Active = true;
        } catch (Exception startError) {
          ErrorLogger._5cb(startError, "Failed to start the server");
        }
      }
    }

    /// <summary>
    /// Deactivates only a running server, and in every case clears both native certificate stores,
    /// so the next StartServer rebuilds them from the lists.
    /// </summary>
    public void StopServer()
    {
      try {
        if (FServer.Active) {
          try {
            FServer.Active = false;
          } catch (Exception stopError) {
            ErrorLogger._5cb(stopError, "Failed to stop the server");
          }
        }
      } finally {
        FNativeServerCertificates.Clear();
        FNativeSigningCertificates.Clear();
      }
    }

    /// <summary>
    /// Read-only; the server is started and stopped through StartServer and StopServer.
    /// </summary>
    public bool Active
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetActive();
      }
    }

    public string Url
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetUrl();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetUrl(value);
      }
    }

    public string Host
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetHost();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetHost(value);
      }
    }

    public int Port
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetPort();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetPort(value);
      }
    }

    public string MetadataUrl
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetMetadataUrl();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetMetadataUrl(value);
      }
    }

    public bool SignMetadata
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSignMetadata();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSignMetadata(value);
      }
    }

    public string SingleSignOnService
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSingleSignOnService();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSingleSignOnService(value);
      }
    }

    public string SingleLogoutService
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSingleLogoutService();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSingleLogoutService(value);
      }
    }

    public string ArtifactResolutionService
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetArtifactResolutionService();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetArtifactResolutionService(value);
      }
    }

    public string AttributeQueryService
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetAttributeQueryService();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetAttributeQueryService(value);
      }
    }

    public bool SignResponse
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSignResponse();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSignResponse(value);
      }
    }

    public bool SignAssertions
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSignAssertions();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSignAssertions(value);
      }
    }

    public bool EncryptAssertions
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetEncryptAssertions();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetEncryptAssertions(value);
      }
    }

    public string SingleLogoutServiceBindings
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSingleLogoutBindings();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSingleLogoutBindings(value);
      }
    }

    public string SingleSignOnServiceBindings
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSingleSignOnBindings();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSingleSignOnBindings(value);
      }
    }

    public bool AllowIdPSso
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetAllowIdPSso();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetAllowIdPSso(value);
      }
    }

    public string IdPSsoPage
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetIdPSsoPage();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetIdPSsoPage(value);
      }
    }

    public string IdPSsoPageContent
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetIdPSsoPageContent();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetIdPSsoPageContent(value);
      }
    }

    public string AuthFormTemplate
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetAuthFormTemplate();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetAuthFormTemplate(value);
      }
    }

    /// <summary>
    /// The getter returns null after null was assigned; the setter loads into the owned list rather
    /// than keeping the caller's collection.
    /// </summary>
    public CertificateCollection ServerCertificateList
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetServerListStore();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetServerListStore(value);
      }
    }

    public CertificateCollection SigningCertificateList
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSigningListStore();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSigningListStore(value);
      }
    }

    /// <summary>
    /// Assigning copies into the owned certificate object; it reaches FServer through
    /// ApplyCertificates.
    /// </summary>
    public CertificateInfo SigningCertificate
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSigningCertificateValue();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSigningCertificateValue(value);
      }
    }

    public CertificateInfo EncryptionCertificate
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetEncryptionCertificateValue();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetEncryptionCertificateValue(value);
      }
    }

    public CertificateInfo MetaSigningCertificate
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetMetaSigningCertificateValue();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetMetaSigningCertificateValue(value);
      }
    }

    public CertificateInfo ConfirmationCertificate
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetConfirmationCertificateValue();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetConfirmationCertificateValue(value);
      }
    }

    /// <summary>
    /// Int form of the binding, converted by BindingConverter in the underlying accessors.
    /// </summary>
    public int PreferredSingleLogoutResponseBinding
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetPreferredSingleLogoutResponseBinding();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetPreferredSingleLogoutResponseBinding(value);
      }
    }

    public int PreferredSingleSignOnResponseBinding
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetPreferredSingleSignOnResponseBinding();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetPreferredSingleSignOnResponseBinding(value);
      }
    }

    public int LoginAttemptsLimit
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetLoginAttemptsLimit();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetLoginAttemptsLimit(value);
      }
    }

    /// <summary>
    /// Exposes the remote/local flag that OnSslError records.
    /// </summary>
    public int SslFailureFlagValue
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSslFailureFlag();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSslFailureFlag(value);
      }
    }

    /// <summary>
    /// Exposes the severity, 1 or 2, that OnSslError records.
    /// </summary>
    public int SslErrorSeverityValue
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSslErrorSeverity();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSslErrorSeverity(value);
      }
    }

    /// <summary>
    /// StartServer reads its _f4B value into FServer.UseIPv6.
    /// </summary>
    public LoggerInfo Options
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetServerOptions();
      }
    }

    /// <summary>
    /// Profile that StartServer applies to the server.
    /// </summary>
    public TlsOptions State
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetServerProfileState();
      }
    }

    public CrlManagerOptions Policy
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetServerPolicy();
      }
    }

    /// <summary>
    /// Empty by default, which leaves the metadata signature handler's canonicalization unchanged.
    /// </summary>
    public string CanonicalizationUri
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetCanonicalizationUri();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetCanonicalizationUri(value);
      }
    }

    public string DigestMethodUri2
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetDigestMethodUri();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetDigestMethodUri(value);
      }
    }

    public string SignatureMethodUri2
    {
      get {
        SamlIdPServerAdapter p = this;
        return p.GetSignatureMethodUri();
      }
      set {
        SamlIdPServerAdapter p = this;
        p.SetSignatureMethodUri(value);
      }
    }

    /// <summary>
    /// Every instance uses the shared AdapterDescriptor.Default for the value conversions in
    /// GetSetting and SetSetting.
    /// </summary>
    public override ComponentHost.ValueConverter GetFactory()
    {
      return AdapterDescriptor.Default;
    }

    /// <summary>
    /// Delegates to _hLA on ProviderSettings.SettingsFactory.Instance.
    /// </summary>
    public static void RegisterWith(ComponentHost.ValueConverter factory)
    {
      ProviderSettings.SettingsFactory.Instance._hLA();
    }

    /// <summary>
    /// Delegates to _Tuc on ProviderSettings.SettingsFactory.Instance.
    /// </summary>
    public static void UnregisterWith(ComponentHost.ValueConverter factory)
    {
      ProviderSettings.SettingsFactory.Instance._Tuc();
    }

    /// <summary>
    /// Factory that reports SamlIdPServerAdapter as its managed type and creates instances with the
    /// given owner and context, so the constructor picks up the owner as event sink when it is one.
    /// </summary>
    public class AdapterDescriptor : ProviderSettings.SettingsFactory
    {
      /// <summary>
      /// Single shared instance; the protected constructor limits creation to this class and
      /// derived types.
      /// </summary>
      public static readonly AdapterDescriptor Default = new AdapterDescriptor();

      protected internal AdapterDescriptor() : base() { }

      public override System.Type GetManagedType()
      {
        return typeof(SamlIdPServerAdapter);
      }

      public override object CreateInstance(object owner, object context)
      {
        return new SamlIdPServerAdapter(owner, context);
      }

      public override void _hLA()
      {
        SamlIdPServerAdapter.RegisterWith(this);
      }

      public override void _Tuc()
      {
        SamlIdPServerAdapter.UnregisterWith(this);
      }
    }
  }
}
