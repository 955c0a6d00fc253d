/*
 * Wraps a KMIP server (TElKMIPSimpleServer) as a configurable component. It holds the port,
 * encoder choice, storage file, protocol version, users and certificates, and applies them to the
 * server in Start. Server events reach callbacks that forward them to an IServerEvents sink taken
 * from the owner at construction; each callback turns library values into local names or strings
 * and copies any reject, validate or key changes back. During certificate generation, a snapshot
 * is cached per connection id, the sink is fired, handlers read or replace it through
 * LoadClientCert, SaveClientCert and LoadClientCertRequest, and the caches are cleared afterwards.
 */
using System;
using SBKMIPMessageEncoding;
using SBKMIPMessageXMLEncoding;
using SBKMIPMessageJSONEncoding;
using SBKMIPSimpleServer;
using SBKMIPCommon;
using SBKMIPServerTransports;
using SBStrUtils;
using SBX509;
using SBX509Ext;
using SBPublicKeyCrypto;
using SBPKCS10;
using SBCustomCertStorage;
using SBTCPServer;

namespace CadesSigning
{
    /// <summary>
    /// Marks the class as the KMIPServer component; it derives ProviderSettings, so the GetSetting
    /// and SetSetting overrides below add names on top of the base ones.
    /// </summary>
    [Component("KMIPServer", 4867, "")]
    public class KmipBuiltInServer : ProviderSettings
    {
        /// <summary>
        /// Single-bit masks tested and toggled against Cert.Extensions.Included in the certificate
        /// callback; each selects one extension, so setting or clearing one with | or &amp; ~
        /// leaves the other bits as they were.
        /// </summary>
        private const int SubjectKeyIdentifierExtension = 2;
        private const int CertificatePoliciesExtension = 16;
        private const int CrlDistributionPointsExtension = 4096;
        private const int AuthorityInformationAccessExtension = 8192;
        /// <summary>
        /// Assigned as the whole Included value of a rebuilt distribution point, so each rebuilt
        /// point carries only its name field.
        /// </summary>
        private const int DistributionPointNameField = 1;

        /// <summary>
        /// Backing delegates for the public events further down, filled by their add and remove
        /// accessors.
        /// </summary>
        protected internal LoginHandler authAttemptHandler;
        protected internal UserRejectHandler requestHandler;
        protected internal ObjectRemoveHandler destroyActionHandler;
        protected internal KeyParametersHandler beforeGenerateKeyHandler;
        protected internal ConnectionHandler beforeGenerateCertHandler;
        protected internal ConnectionClosedHandler afterGenerateKeyHandler;
        protected internal ConnectionEventHandler afterGenerateCertHandler;
        /// <summary>
        /// Set in the constructor only when the owner implements IServerEvents; while it is null,
        /// every callback except the credential check leaves its outputs unchanged.
        /// </summary>
        protected internal IServerEvents eventSink;

        /// <summary>
        /// Created once in the constructor and kept for the object's lifetime: Start configures and
        /// starts it, Stop stops it, Release frees it.
        /// </summary>
        protected internal TElKMIPSimpleServer FServer;
        /// <summary>
        /// Rebuilt on each Start from encoderType, and the previous instance is freed first; it
        /// stays null until the first Start.
        /// </summary>
        protected internal TElKMIPEncoder FEncoder;
        protected internal int port;
        protected internal int encoderType;
        protected internal string storageFileName;
        protected internal CertificateInfo caCertificate;
        protected internal CertificateInfo clientCertificate;
        protected internal CertificateRequest clientCertRequest;
        /// <summary>
        /// Per-connection scratch slots keyed by connection id. The generation callbacks fill them
        /// before firing the sink and clear them afterwards, and the Load and Save actions give
        /// handlers access in between.
        /// </summary>
        protected internal CertificateCache certificateCache;
        protected internal RequestCache requestCache;
        /// <summary>
        /// userList is the owned collection that the credential check reads; userListStore is what
        /// the UserList getter returns, either userList itself or null after a null assignment.
        /// </summary>
        protected internal UserCollection userList;
        protected internal UserCollection userListStore;
        /// <summary>
        /// certificateList is owned and is copied into the native storage at Start;
        /// certificateListStore is what the getter returns, either certificateList or null.
        /// </summary>
        protected internal CertificateCollection certificateList;
        protected internal CertificateCollection certificateListStore;
        /// <summary>
        /// Memory store built from certificateList on each Start and handed to FServer; Stop and
        /// Release free it.
        /// </summary>
        protected internal TElMemoryCertStorage FNativeCertStorage;
        /// <summary>
        /// Kept here and passed to FServer only through InitServer in Start, so a change made while
        /// running takes effect at the next start. The constructor defaults give version 1.3.
        /// </summary>
        protected internal int majorProtocolVersion;
        protected internal int minorProtocolVersion;
        protected internal LoggerInfo serverSettings;
        protected internal TlsOptions serverOptions;
        protected internal CrlManagerOptions serviceSettings;
        protected internal bool dualStack;

        // Events
        protected internal void OnServerError(string ErrorString)
        {
            // Forwards the server's error text to the sink with code 0.
            if (null != eventSink)
                eventSink.FireError(0, ErrorString);
        }

        /// <summary>
        /// Reports each incoming request to the sink. The user name is that of the first password
        /// credential, or empty when there is none or the list is null; the operation code is
        /// mapped to its local form. The sink may change Reject; without a sink Reject keeps the
        /// value the server passed in.
        /// </summary>
        protected internal void tsbKMIPBuiltInRequestEventCallback(Object Sender, long ConnectionId, int Operation, TElKMIPCredentialList Authentications, ref bool Reject)
        {
            int i;
            string username = "";

            if (Authentications != null)
            {

                int lastIndex = Authentications.Count - 1;
                for (i = 0; i <= lastIndex; i++)
                {

                    if (Authentications[i] is TElKMIPPasswordCredential)
                    {
                        // Stops at the first password credential; any later ones are ignored.
                        username = (Authentications[i] as TElKMIPPasswordCredential).Username;
                        break;
                    }
                }
            }

            if (null != eventSink)
            {
                // Reject is wrapped in an array so the sink can write a new value, which is then
                // read back into the ref parameter.
                bool[] rejectArr = ErrorUtils.ToBoolArray(Reject);
                eventSink.FireRequest(
                  ConnectionId,
                  global::AlgorithmMapper.KmipOperationToLocal(Operation),
                  username,
                  rejectArr
                );
                Reject = ErrorUtils.FromBoolArray(rejectArr);
            }
        }

        /// <summary>
        /// Lets the sink veto a destroy. Target and Operation both go through KmipValueToLocal, and
        /// Reject round-trips through an array as in the request callback.
        /// </summary>
        protected internal void OnDestroyAction(Object Sender, long ConnectionId, string UniqueIdentifier, int Target, int Operation, ref bool Reject)
        {
            if (null != eventSink)
            {
                bool[] rejectArr = ErrorUtils.ToBoolArray(Reject);
                eventSink.FireDestroyAction(ConnectionId, UniqueIdentifier, global::AlgorithmMapper.KmipValueToLocal(Target), global::AlgorithmMapper.KmipValueToLocal(Operation), rejectArr);
                Reject = ErrorUtils.FromBoolArray(rejectArr);
            }
        }

        /// <summary>
        /// Decides whether a client's credentials pass. It takes the first password credential,
        /// finds the first registered user with a matching name and sets Validate from that user's
        /// password check; with no matching user, Validate keeps its incoming value. The sink then
        /// receives the name and password and has the last word. Example: one registered user and a
        /// credential with that name but a wrong password make Validate false before the sink runs.
        /// </summary>
        protected internal void tsbKMIPBuiltIbribeMexationValidateEventCallback(Object Sender, long ConnectionId, TElKMIPCredentialList Authentications, ref bool Validate)
        {
            int i;
            bool[] validateArr;
            // Both stay empty when no password credential is present, so the user lookup then
            // searches for an empty name.
            string username = "";
            string password = "";

            int lastIndex = Authentications.Count - 1;
            for (i = 0; i <= lastIndex; i++)
            {

                if (Authentications[i] is TElKMIPPasswordCredential)
                {
                    username = (Authentications[i] as TElKMIPPasswordCredential).Username;
                    password = (Authentications[i] as TElKMIPPasswordCredential).Password;
                    break;
                }
            }

            // Check if there is a user registered!!
            lastIndex = userList.Count - 1;
            for (i = 0; i <= lastIndex; i++)
            {

                // StringEquals is called with its flag set to true. The first matching entry wins,
                // and entries after it with the same name are never checked.
                if (SBStrUtils.__Global.StringEquals(userList[i].UserName, username, true))
                {
                    Validate = userList[i].NativeUser.IsValidPassword(password);
                    break;
                }
            }

            if (null != eventSink)
            {
                validateArr = ErrorUtils.ToBoolArray(Validate);
                eventSink.FireAuthAttempt(ConnectionId, username, password, validateArr);
                Validate = ErrorUtils.FromBoolArray(validateArr);
            }
        }

        /// <summary>
        /// Exposes the key type, length and hash of a pending key generation to the sink as local
        /// names and a number. Whatever the sink leaves is mapped back to library codes through the
        /// ref parameters; without a sink all three stay unchanged.
        /// </summary>
        protected internal void OnBeforeGenerateKey(Object Sender, long ConnectionId, ref int KeyType, ref int KeyLength, ref int HashAlgorithm)
        {
            if (null != eventSink)
            {
                string[] keyTypeArr = ErrorUtils.ToStringArray(AlgorithmMapper.KeyAlgorithmToLocal(KeyType));
                int[] keyLengthArr = ErrorUtils.ToIntArray(KeyLength);
                string[] hashAlgorithmArr = ErrorUtils.ToStringArray(AlgorithmMapper.HashAlgorithmToLocal(HashAlgorithm));
                eventSink.FireBeforeGenerateKey(ConnectionId, keyTypeArr, keyLengthArr, hashAlgorithmArr);
                KeyType = AlgorithmMapper.LocalToKeyAlgorithm(ErrorUtils.FromStringArray(keyTypeArr));
                KeyLength = ErrorUtils.FromIntArray(keyLengthArr);
                HashAlgorithm = AlgorithmMapper.LocalToHashAlgorithm(ErrorUtils.FromStringArray(hashAlgorithmArr));
            }
        }

        /// <summary>
        /// Lets the sink edit a certificate before it is generated. The certificate's fields are
        /// flattened into a CertificateInfo cached under the connection id, any request is cached
        /// too, the sink is fired, and the cached data, possibly edited, is written back onto Cert.
        /// Multi-valued extensions travel as '|'-joined strings. A finally clears the caches for
        /// this connection, so the data exists only while the event runs.
        /// </summary>
        protected internal void tsbKMIPBuiltInBeforeGenerateCertificateEventCallback(Object Sender, long ConnectionId, SBX509Ex.TElX509CertificateEx Cert, SBPKCS10.TElCertificateRequest CertRequest)
        {
            if (null != eventSink)
            {
                int i;
                TElDistributionPoint distPoint;
                TElGeneralName generalName;
                TElAccessDescription accessDesc;
                string uri = "";
                string allCDP = "";
                string allOCSP = "";
                string allPolicies = "";
                string[] arr;
                CertificateInfo certData;
                CertificateRequest reqData;
                int lastIndex;
                object obj;

                if (Cert != null)
                {

                    certData = new CertificateInfo();
                    try
                    {
                        certData.SerialNumber = Cert.SerialNumber;
                        certData.SubjectDn = Cert.SubjectRDN.SaveToDNString();
                        certData.SubjectKeyId = Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier;
                        certData.SignatureHashName = AlgorithmMapper.SbHashAlgorithmToLocal(Cert.PreferredHashAlgorithm);
                        certData.KeyUsage = AlgorithmMapper.ConvertKeyUsage(Cert.Extensions);

                        allCDP = "";
                        // Collected only when the CRL distribution points bit is set; otherwise
                        // the field is stored as an empty string.
                        if ((Cert.Extensions.Included & CrlDistributionPointsExtension) == CrlDistributionPointsExtension)
                        {
                            lastIndex = Cert.Extensions.CRLDistributionPoints.Count - 1;
                            for (i = 0; i <= lastIndex; i++)
                            {
                                // Get all URIs
                                distPoint = Cert.Extensions.CRLDistributionPoints[i];
                                int lastName = distPoint.Name.Count - 1;
                                for (int j = 0; j <= lastName; j++)
                                {
                                    generalName = distPoint.Name[j];
                                    // DNS, URI and IP names are kept as text. Any other name type
                                    // yields an empty string, which the length check below skips.
                                    switch (generalName.NameType)
                                    {
                                        case TSBGeneralName.gnDNSName:
                                            uri = generalName.DNSName;
                                            break;
                                        case TSBGeneralName.gnUniformResourceIdentifier:
                                            uri = generalName.UniformResourceIdentifier;
                                            break;
                                        case TSBGeneralName.gnIPAddress:
                                            uri = generalName.IpAddress;
                                            break;
                                        default:
                                            uri = "";
                                            break;
                                    }
                                    if ((uri != null ? uri.Length : 0) > 0)
                                    {
                                        // Each name is followed by '|'. Example: names a and b
                                        // give "a|b|", and the trim below turns that into "a|b".
                                        allCDP = allCDP + uri + "|";
                                    }
                                }
                            }

                            if ((allCDP != null ? allCDP.Length : 0) > 0)
                            {
                                // Drops the trailing '|' by keeping all characters but the last.
                                allCDP = SBStrUtils.__Global.StringSubstring(allCDP, 0, (allCDP != null ? allCDP.Length : 0) - 1);
                            }
                        }

                        certData.CrlDistributionPoints = allCDP;

                        allOCSP = "";
                        if ((Cert.Extensions.Included & AuthorityInformationAccessExtension) == AuthorityInformationAccessExtension)
                        {
                            // Get all URIs
                            lastIndex = Cert.Extensions.AuthorityInformationAccess.Count - 1;
                            for (i = 0; i <= lastIndex; i++)
                            {
                                // Only access descriptions whose method equals the OCSP access
                                // method OID are collected; all others are skipped.
                                if (SBBufferUtils.__Global.CompareContent(Cert.Extensions.AuthorityInformationAccess[i].AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
                                {
                                    accessDesc = Cert.Extensions.AuthorityInformationAccess[i];
                                    if (accessDesc.AccessLocation.NameType == TSBGeneralName.gnDNSName)
                                    {
                                        uri = accessDesc.AccessLocation.DNSName;
                                    }
                                    else
                                        if (accessDesc.AccessLocation.NameType == TSBGeneralName.gnUniformResourceIdentifier)
                                    {
                                        uri = accessDesc.AccessLocation.UniformResourceIdentifier;
                                    }
                                    else
                                        if (accessDesc.AccessLocation.NameType == TSBGeneralName.gnIPAddress)
                                    {
                                        uri = accessDesc.AccessLocation.IpAddress;
                                    }
                                    else
                                    {
                                        uri = "";
                                    }
                                    if ((uri != null ? uri.Length : 0) > 0)
                                    {
                                        allOCSP = allOCSP + uri + "|";
                                    }
                                }
                            }

                            if ((allOCSP != null ? allOCSP.Length : 0) > 0)
                            {
                                allOCSP = SBStrUtils.__Global.StringSubstring(allOCSP, 0, (allOCSP != null ? allOCSP.Length : 0) - 1);
                            }
                        }

                        certData.OcspUrls = allOCSP;

                        allPolicies = "";
                        if ((Cert.Extensions.Included & CertificatePoliciesExtension) == CertificatePoliciesExtension)
                        {
                            lastIndex = Cert.Extensions.CertificatePolicies.Count - 1;
                            for (i = 0; i <= lastIndex; i++)
                            {
                                // Each policy identifier is turned into its text form by OIDToStr
                                // and followed by '|', then trimmed like the lists above.
                                allPolicies = allPolicies + SBStrUtils.__Global.OIDToStr(Cert.Extensions.CertificatePolicies[i].PolicyIdentifier) + "|";
                            }

                            if ((allPolicies != null ? allPolicies.Length : 0) > 0)
                            {
                                allPolicies = SBStrUtils.__Global.StringSubstring(allPolicies, 0, (allPolicies != null ? allPolicies.Length : 0) - 1);
                            }
                        }

                        certData.PolicyOids = allPolicies;
                        // Dates are stored as longs through DateTimeToLong and turned back with
                        // LongToDateTime when written onto Cert.
                        certData.ValidFrom = ErrorUtils.DateTimeToLong(Cert.ValidFrom);
                        certData.ValidTo = ErrorUtils.DateTimeToLong(Cert.ValidTo);

                        // Stored under the connection id, so a handler can fetch it with
                        // LoadClientCert and put back changes with SaveClientCert.
                        certificateCache.StoreData(ConnectionId, certData);
                    }
                    finally { obj = certData; ErrorUtils.Free(ref obj); certData = (CertificateInfo)obj; }
                }

                if (CertRequest != null)
                {

                    reqData = new CertificateRequest();
                    try
                    {

                        // The native request is copied into a new CertificateRequest, which
                        // LoadClientCertRequest hands out during the event.
                        reqData.NativeRequest.Assign(CertRequest);

                        requestCache.StoreData(ConnectionId, reqData);
                    }
                    finally { obj = reqData; ErrorUtils.Free(ref obj); reqData = (CertificateRequest)obj; }

                }

                try
                {

                    // Handlers run here, with the caches filled for this connection id.
                    eventSink.FireBeforeGenerateCert(ConnectionId);

                    if (Cert != null)
                    {

                        // Loading out certificate data
                        certData = certificateCache.GetData(ConnectionId);

                        // Setting the fields values
                        if (certData != null)
                        {
                            // Cached data, read back after the sink returns, replaces the
                            // certificate fields; when GetData yields null, Cert is left as it
                            // was.
                            Cert.SerialNumber = certData.SerialNumber;
                            Cert.SubjectRDN.LoadFromDNString(certData.SubjectDn, true);
                            byte[] keyId = certData.SubjectKeyId;
                            // An empty or null key id turns the subject key identifier extension
                            // off; otherwise the extension is switched on and given a copy of the
                            // bytes.
                            if ((keyId != null ? keyId.Length : 0) == 0)
                            {

                                Cert.Extensions.Included = Cert.Extensions.Included & ~SubjectKeyIdentifierExtension;

                            }
                            else
                            {

                                Cert.Extensions.Included = Cert.Extensions.Included | SubjectKeyIdentifierExtension;
                                Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier = ByteArrayHelper.Copy(certData.SubjectKeyId);

                            }

                            Cert.PreferredHashAlgorithm = AlgorithmMapper.LocalToSbHashAlgorithm(certData.SignatureHashName);

                            // Key usage is written back onto the extensions by
                            // ConvertKeyUsageBack.
                            AlgorithmMapper.ConvertKeyUsageBack(certData.KeyUsage, Cert.Extensions);

                            //CDP
                            allCDP = certData.CrlDistributionPoints;
                            // Empty text removes the extension. Otherwise each '|' piece becomes
                            // one distribution point: "a|b" sets the count to 2, with point 0
                            // named a and point 1 named b.
                            if ((allCDP != null ? allCDP.Length : 0) == 0)
                            {

                                Cert.Extensions.Included = Cert.Extensions.Included & ~CrlDistributionPointsExtension;

                            }
                            else
                            {

                                arr = SBStrUtils.__Global.StringSplit(allCDP, '|', true);
                                // If splitting yields no pieces, the extension is switched off as
                                // well.
                                if ((arr != null ? arr.Length : 0) > 0)
                                {

                                    Cert.Extensions.Included = Cert.Extensions.Included | CrlDistributionPointsExtension;
                                    Cert.Extensions.CRLDistributionPoints.Count = (arr != null ? arr.Length : 0);

                                    if (arr != null)
                                    {
                                        for (i = 0; i < arr.Length; i++)
                                        {
                                            distPoint = Cert.Extensions.CRLDistributionPoints[i];
                                            // Each point is rebuilt with exactly one URI name, so
                                            // a DNS or IP name read earlier comes back as a URI
                                            // holding the same text.
                                            distPoint.Included = DistributionPointNameField;
                                            distPoint.Name.Clear();
                                            distPoint.Name.Add();
                                            distPoint.Name[0].NameType = TSBGeneralName.gnUniformResourceIdentifier;
                                            distPoint.Name[0].UniformResourceIdentifier = arr[i];
                                        }
                                    }
                                }
                                else
                                {

                                    Cert.Extensions.Included = Cert.Extensions.Included & ~CrlDistributionPointsExtension;

                                }
                            }

                            //OCSP
                            allOCSP = certData.OcspUrls;
                            // Same rebuild for OCSP: each piece becomes one access description
                            // with the OCSP access method and a URI location.
                            if ((allOCSP != null ? allOCSP.Length : 0) == 0)
                            {

                                Cert.Extensions.Included = Cert.Extensions.Included & ~AuthorityInformationAccessExtension;

                            }
                            else
                            {

                                arr = SBStrUtils.__Global.StringSplit(allOCSP, '|', true);
                                if ((arr != null ? arr.Length : 0) > 0)
                                {

                                    Cert.Extensions.Included = Cert.Extensions.Included | AuthorityInformationAccessExtension;
                                    Cert.Extensions.AuthorityInformationAccess.Count = (arr != null ? arr.Length : 0);

                                    if (arr != null)
                                    {
                                        for (i = 0; i < arr.Length; i++)
                                        {
                                            accessDesc = Cert.Extensions.AuthorityInformationAccess[i];
                                            accessDesc.AccessMethod = (byte[])SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
                                            accessDesc.AccessLocation.NameType = TSBGeneralName.gnUniformResourceIdentifier;
                                            accessDesc.AccessLocation.UniformResourceIdentifier = arr[i];

                                        }
                                    }
                                }
                                else
                                {

                                    Cert.Extensions.Included = Cert.Extensions.Included & ~AuthorityInformationAccessExtension;
                                }
                            }

                            // CP
                            allPolicies = certData.PolicyOids;
                            // Each piece is parsed back into an OID with StrToOID; empty text
                            // drops the policies extension.
                            if ((allPolicies != null ? allPolicies.Length : 0) == 0)
                            {

                                Cert.Extensions.Included = Cert.Extensions.Included & ~CertificatePoliciesExtension;

                            }
                            else
                            {

                                arr = SBStrUtils.__Global.StringSplit(allPolicies, '|', true);
                                if ((arr != null ? arr.Length : 0) > 0)
                                {

                                    Cert.Extensions.Included = Cert.Extensions.Included | CertificatePoliciesExtension;
                                    Cert.Extensions.CertificatePolicies.Count = (arr != null ? arr.Length : 0);

                                    if (arr != null)
                                    {
                                        for (i = 0; i < arr.Length; i++)
                                        {
                                            Cert.Extensions.CertificatePolicies[i].PolicyIdentifier = SBStrUtils.__Global.StrToOID(arr[i]);

                                        }
                                    }
                                }
                                else
                                {

                                    Cert.Extensions.Included = Cert.Extensions.Included & ~CertificatePoliciesExtension;

                                }
                            }

                            Cert.ValidFrom = ErrorUtils.LongToDateTime(certData.ValidFrom);
                            Cert.ValidTo = ErrorUtils.LongToDateTime(certData.ValidTo);
                        }
                    }
                }
                finally
                {

                    // Runs even when the sink throws, so data from this event is not left for a
                    // later event with the same connection id. The request cache is cleared only
                    // when a request was cached.
                    certificateCache.Clear(ConnectionId);
                    if (CertRequest != null)
                    {

                        requestCache.Clear(ConnectionId);

                    }

                }
            }
        }

        /// <summary>
        /// Reports the new key's identifier to the sink; the key material itself is not passed on.
        /// </summary>
        protected internal void tsbKMIPBuiltInAfterGenerateKeyEventCallback(Object Sender, long ConnectionId, string UniqueIdentifier, TElPublicKeyMaterial Key)
        {
            if (null != eventSink)
            {
                eventSink.FireAfterGenerateKey(ConnectionId, UniqueIdentifier);
            }
        }

        /// <summary>
        /// Clones the generated certificate into a CertificateInfo cached under the connection id
        /// and fires the sink, so a handler can read it through LoadClientCert. A finally then
        /// clears the cache.
        /// </summary>
        protected internal void tsbKMIPBuiltInAfterGenerateCertificateEventCallback(Object Sender, long ConnectionId, string UniqueIdentifier, TElX509Certificate Cert)
        {

            if (null != eventSink)
            {

                if (Cert != null)
                {

                    CertificateInfo certData = new CertificateInfo();
                    try
                    {
                        Cert.Clone(certData.NativeCertificate, true);
                        certificateCache.StoreData(ConnectionId, certData);
                    }
                    finally { object obj = certData; ErrorUtils.Free(ref obj); certData = (CertificateInfo)obj; }
                }

                try
                {

                    eventSink.FireAfterGenerateCert(ConnectionId, UniqueIdentifier);

                }
                finally { certificateCache.Clear(ConnectionId); }
            }
        }

        protected internal void OnListeningStarted(Object Sender, string LocalAddress, int LocalPort)
        {
            if (null != eventSink)
            {
                // The notification text is the local address and the port, joined by ':'.
                eventSink.FireNotification("ListeningStarted", LocalAddress + ":" + ErrorUtils.IntToString(LocalPort));
            }
        }

        protected internal void OnListeningStopped(Object Sender, string LocalAddress, int LocalPort)
        {
            if (null != eventSink)
            {
                eventSink.FireNotification("ListeningStopped", LocalAddress + ":" + ErrorUtils.IntToString(LocalPort));
            }
        }

        // Properties
        public int GetPort()
        {
            int ret = port;
            return ret;
        }

        public void SetPort(int value)
        {
            // Only stored; the server reads the port in Start, so a change while running applies
            // after a restart.
            port = value;
        }

        public int GetEncoderType()
        {
            int ret = encoderType;
            return ret;
        }

        public void SetEncoderType(int value)
        {
            // Accepts 0, 1 or 2. Start maps 1 to XML, 2 to JSON and anything else to TTLV; other
            // values raise error 1048580 and keep the old type.
            if ((value >= 0) && (value <= 2))
            {
                encoderType = value;
            }
            else
            {
                ErrorUtils.RaiseError(1048580, "Unsupported encoder type");
            }
        }

        public string GetStorageFileName()
        {
            string ret = storageFileName;
            return ret;
        }

        public void SetStorageFileName(string value)
        {
            // Start refuses to run while this is empty.
            storageFileName = value;
        }

        public UserCollection GetUserList()
        {
            // Returns null after a null assignment, even though the owned list still exists.
            UserCollection ret = userListStore;
            return ret;
        }

        public void SetUserList(UserCollection value)
        {
            // Copies the given collection into the owned userList instead of keeping the caller's
            // instance, so passing the instance the getter returned does nothing. Null clears the
            // owned list and makes the getter return null.
            if (value != userListStore)
            {
                if (value != null)
                {
                    userList.Assign(value);
                    userListStore = userList;
                }
                else
                {
                    userList.Clear();
                    userListStore = null;
                }
            }
        }

        public CertificateInfo GetCaCertificate()
        {
            CertificateInfo ret = caCertificate;
            return ret;
        }

        public void SetCaCertificate(CertificateInfo value)
        {
            // Keeps a private copy: the old copy is freed and set to null, then a new
            // CertificateInfo is filled by CopyFrom. Passing the instance currently held does
            // nothing, and null leaves no CA certificate.
            if (value != caCertificate)
            {
                if (caCertificate != null)
                {
                    try
                    {
                        object obj = caCertificate; ErrorUtils.Free(ref obj); caCertificate = (CertificateInfo)obj;
                    }
                    finally { caCertificate = null; }
                }

                if (value != null)
                {
                    caCertificate = new CertificateInfo();
                    caCertificate.CopyFrom(value);
                }
            }
        }

        public CertificateCollection GetCertificateList()
        {
            CertificateCollection ret = certificateListStore;
            return ret;
        }

        public void SetCertificateList(CertificateCollection value)
        {
            // Same owned-copy scheme as SetUserList; the owned list is what Start copies into the
            // native certificate storage.
            if (value != certificateListStore)
            {
                if (value != null)
                {
                    certificateList.Assign(value);
                    certificateListStore = certificateList;
                }
                else
                {
                    certificateList.Clear();
                    certificateListStore = null;
                }
            }
        }

        public CertificateInfo GetClientCertificate()
        {
            CertificateInfo ret = clientCertificate;
            return ret;
        }

        public void SetClientCertificate(CertificateInfo value)
        {
            // Same copy scheme as SetCaCertificate. During BeforeGenerateCert a handler can set
            // this and call SaveClientCert to push an edited certificate into the cache.
            if (value != clientCertificate)
            {
                if (clientCertificate != null)
                {
                    try
                    {
                        object obj = clientCertificate; ErrorUtils.Free(ref obj); clientCertificate = (CertificateInfo)obj;
                    }
                    finally { clientCertificate = null; }
                }

                if (value != null)
                {
                    clientCertificate = new CertificateInfo();
                    clientCertificate.CopyFrom(value);
                }
            }
        }

        public CertificateRequest GetClientCertRequest()
        {
            CertificateRequest ret = clientCertRequest;
            return ret;
        }

        public bool IsActive()
        {
            // Reads FServer.Active directly, so it reflects the server's live state.
            bool ret = FServer.Active;
            return ret;
        }

        public LoggerInfo GetServerSettings()
        {
            LoggerInfo ret = serverSettings;
            return ret;
        }

        public TlsOptions GetServerOptions()
        {
            TlsOptions ret = serverOptions;
            return ret;
        }

        public CrlManagerOptions GetServiceSettings()
        {
            CrlManagerOptions ret = serviceSettings;
            return ret;
        }

        protected internal override string GetSetting(string name)
        {
            string ret;
            // Answers the names handled here and passes any other name to the base class. Values
            // are formatted through the factory's converters: the protocol versions and DualStack
            // come from fields, and the other flags are read live from FServer.
            if (ErrorUtils.SameText(name, "MajorProtocolVersion"))
            {
                ret = GetFactory().IntToString(majorProtocolVersion);
            }
            else if (ErrorUtils.SameText(name, "MinorProtocolVersion"))
            {
                ret = GetFactory().IntToString(minorProtocolVersion);
            }
            else if (ErrorUtils.SameText(name, "AuthBasic"))
            {
                ret = GetFactory().BoolToString(FServer.AuthBasic);
            }
            else if (ErrorUtils.SameText(name, "AuthDigest"))
            {
                ret = GetFactory().BoolToString(FServer.AuthDigest);
            }
            else if (ErrorUtils.SameText(name, "SSLMode"))
            {
                ret = GetFactory().BoolToString(FServer.SSLMode);
            }
            else if (ErrorUtils.SameText(name, "UseChunkedTransfer"))
            {
                ret = GetFactory().BoolToString(FServer.UseChunkedTransfer);
            }
            else if (ErrorUtils.SameText(name, "UseCompression"))
            {
                ret = GetFactory().BoolToString(FServer.UseCompression);
            }
            else if (ErrorUtils.SameText(name, "DualStack"))
            {
                ret = GetFactory().BoolToString(dualStack);
            }
            else
            {
                ret = base.GetSetting(name);
            }
            return ret;
        }

        protected internal override void SetSetting(string name, string value)
        {
            // Mirror of GetSetting. The server flags are written straight to FServer, while the
            // protocol versions and DualStack are only stored until Start.
            if (ErrorUtils.SameText(name, "MajorProtocolVersion"))
            {
                majorProtocolVersion = GetFactory().StringToInt(value);
            }
            else if (ErrorUtils.SameText(name, "MinorProtocolVersion"))
            {
                minorProtocolVersion = GetFactory().StringToInt(value);
            }
            else if (ErrorUtils.SameText(name, "AuthBasic"))
            {
                FServer.AuthBasic = GetFactory().StringToBool(value);
            }
            else if (ErrorUtils.SameText(name, "AuthDigest"))
            {
                FServer.AuthDigest = GetFactory().StringToBool(value);
            }
            else if (ErrorUtils.SameText(name, "SSLMode"))
            {
                FServer.SSLMode = GetFactory().StringToBool(value);
            }
            else if (ErrorUtils.SameText(name, "UseChunkedTransfer"))
            {
                FServer.UseChunkedTransfer = GetFactory().StringToBool(value);
            }
            else if (ErrorUtils.SameText(name, "UseCompression"))
            {
                FServer.UseCompression = GetFactory().StringToBool(value);
            }
            else if (ErrorUtils.SameText(name, "DualStack"))
            {
                dualStack = GetFactory().StringToBool(value);
            }
            else
            {
                base.SetSetting(name, value);
            }
        }

        /// <summary>
        /// Builds the owned collections and caches, creates the server and hooks each of its events
        /// to the callbacks above, then sets the defaults: port 5696, TTLV encoding, an empty
        /// storage name, protocol 1.3 and no dual stack.
        /// </summary>
        public KmipBuiltInServer(object Owner, object AOwner) : base(Owner, AOwner)
        {
            // An owner that does not implement IServerEvents leaves eventSink null, which silences
            // the callbacks.
            if (Owner is IServerEvents) eventSink = (IServerEvents)Owner;

            certificateList = new CertificateCollection();
            certificateListStore = certificateList;
            clientCertificate = null;
            clientCertRequest = null;
            caCertificate = null;
            certificateCache = new CertificateCache();
            requestCache = new RequestCache();
            userList = new UserCollection();
            userListStore = userList;

            // Created without an owner, and the event hooks are attached once here for the
            // server's whole lifetime.
            FServer = new TElKMIPSimpleServer(null);
            FServer.OnError += new SBKMIPServerTransports.TSBKMIPErrorEvent(this.OnServerError);
            FServer.OnRequest += new SBKMIPBuiltInServer.TSBKMIPBuiltInRequestEvent(this.tsbKMIPBuiltInRequestEventCallback);
            FServer.OnDestroyAction += new SBKMIPBuiltInServer.TSBKMIPBuiltInDestroyActionEvent(this.OnDestroyAction);
            FServer.ObribeMexationValidate += new SBKMIPBuiltInServer.TSBKMIPBuiltIbribeMexationValidateEvent(this.tsbKMIPBuiltIbribeMexationValidateEventCallback);
            FServer.OnBeforeGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateKeyEvent(this.OnBeforeGenerateKey);
            FServer.OnBeforeGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateCertificateEvent(this.tsbKMIPBuiltInBeforeGenerateCertificateEventCallback);
            FServer.OnAfterGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateKeyEvent(this.tsbKMIPBuiltInAfterGenerateKeyEventCallback);
            FServer.OnAfterGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateCertificateEvent(this.tsbKMIPBuiltInAfterGenerateCertificateEventCallback);
            FServer.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(this.OnListeningStarted);
            FServer.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(this.OnListeningStopped);

            port = 5696;
            encoderType = 0;
            storageFileName = "";
            majorProtocolVersion = 1;
            minorProtocolVersion = 3;
            dualStack = false;

            serverSettings = new LoggerInfo();
            serverOptions = new TlsOptions();
            serviceSettings = new CrlManagerOptions();

            ComponentRegistry.GetInstance().Initialize();
        }

        public override void Release()
        {
            // Runs the base release first, then frees each owned object.
            base.Release();

            object obj = certificateCache; ErrorUtils.Free(ref obj); certificateCache = (CertificateCache)obj;
            obj = requestCache; ErrorUtils.Free(ref obj); requestCache = (RequestCache)obj;
            obj = userList; ErrorUtils.Free(ref obj); userList = (UserCollection)obj;
            obj = certificateList; ErrorUtils.Free(ref obj); certificateList = (CertificateCollection)obj;
            obj = FNativeCertStorage; ErrorUtils.Free(ref obj); FNativeCertStorage = (TElMemoryCertStorage)obj;
            obj = FServer; ErrorUtils.Free(ref obj); FServer = (TElKMIPSimpleServer)obj;
            obj = serverSettings; ErrorUtils.Free(ref obj); serverSettings = (LoggerInfo)obj;
            obj = serverOptions; ErrorUtils.Free(ref obj); serverOptions = (TlsOptions)obj;
            obj = serviceSettings; ErrorUtils.Free(ref obj); serviceSettings = (CrlManagerOptions)obj;
            // FEncoder exists only after a Start, hence the null check.
            if (FEncoder != null)
            {
                obj = FEncoder; ErrorUtils.Free(ref obj); FEncoder = (TElKMIPEncoder)obj;
            }
        }

        public static void Register()
        {
            // Registers the shared factory instance.
            RegisterFactory(KmipBuiltInServer.ServerFactory.Instance18);
        }

        public static void Unregister()
        {
            UnregisterFactory(KmipBuiltInServer.ServerFactory.Instance18);
        }

        // Methods
        [Action("Start")]
        public void Start()
        {
            // Checks run in order: an empty storage name raises 1048578, then an already active
            // server raises 1048579. Next the encoder is rebuilt, the CA certificate and a fresh
            // certificate store are attached, and settings are applied; InitServer must run before
            // Start(port).
            KmipBuiltInServer self = this;
            if (ErrorUtils.IsEmpty(storageFileName))
            {
                ErrorUtils.RaiseError(1048578, "The storage filename is empty");
            }

            if (FServer.Active)
            {
                ErrorUtils.RaiseError(1048579, "The server is already in active state");
            }

            // An encoder left over from an earlier start is freed before a new one is built.
            if (FEncoder != null)
            {
                object obj = FEncoder; ErrorUtils.Free(ref obj); FEncoder = (TElKMIPEncoder)obj;
            }

            switch (encoderType)
            {
                case 1: FEncoder = new TElKMIPXMLEncoder(); break;
                case 2: FEncoder = new TElKMIPJSONEncoder(); break;
                default: FEncoder = new TElKMIPTTLVEncoder(); break;
            }

            FServer.Encoder = FEncoder;

            // The server gets the native certificate of the held copy; with no CA certificate set,
            // the server's CA is cleared.
            if (caCertificate != null)
            {
                FServer.CACertificate = caCertificate.NativeCertificate;
            }
            else
            {
                FServer.CACertificate = null;
            }

            // A new memory store is filled from the owned certificate list on each start, so later
            // changes to CertificateList do not reach a running server.
            FNativeCertStorage = new TElMemoryCertStorage(null);
            CertificateCopier.CopyCertificates(certificateList, FNativeCertStorage, true);

            FServer.CertStorage = FNativeCertStorage;

            // Logging and TLS options are applied from the two settings objects.
            global::AlgorithmMapper.ApplySettings(FServer, self.ServerSettingsProperty, self.ServerOptionsProperty);

            FServer.DualStack = dualStack;

            // Opens the storage file with the configured protocol version before listening on the
            // port.
            FServer.InitServer(storageFileName, majorProtocolVersion, minorProtocolVersion, null);

            FServer.Start(port);
        }

        [Action("Stop")]
        public void Stop()
        {
            // Does nothing when the server is not active. A failure while stopping is reported
            // through ErrorLogger and not rethrown; in that case the cert storage free is skipped.
            if (FServer.Active)
            {
                try
                {
                    FServer.Stop();
                    object obj = FNativeCertStorage; ErrorUtils.Free(ref obj); FNativeCertStorage = (TElMemoryCertStorage)obj;
                }
                catch (System.Exception E)
                {
                    ErrorLogger.ReportError(E, "Failed to stop the server");
                }
            }
        }

        /// <summary>
        /// Makes ClientCertificate refer to the data cached for the connection, which
        /// BeforeGenerateCert and AfterGenerateCert fill only while their events run.
        /// </summary>
        [Action("GetClientCert")]
        public void LoadClientCert(long ConnectionId)
        {
            clientCertificate = certificateCache.GetData(ConnectionId);
        }

        /// <summary>
        /// Stores the current ClientCertificate under the connection id; BeforeGenerateCert reads
        /// it back after the sink returns and applies it to the certificate.
        /// </summary>
        [Action("SetClientCert")]
        public void SaveClientCert(long ConnectionId)
        {
            certificateCache.StoreData(ConnectionId, clientCertificate);
        }

        /// <summary>
        /// Sets ClientCertRequest from the request cache, which is filled only during
        /// BeforeGenerateCert and only when a request was supplied.
        /// </summary>
        [Action("GetClientCertRequest")]
        public void LoadClientCertRequest(long ConnectionId)
        {
            clientCertRequest = requestCache.GetData(ConnectionId);
        }

        /// <summary>
        /// The property wrappers below route through the Get and Set methods, so checks such as the
        /// encoder range apply either way.
        /// </summary>
        public int Port
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetPort();
            }

            set
            {
                KmipBuiltInServer self = this;
                self.SetPort(value);
            }
        }

        /// <summary>
        /// Exposed under the element name KMIPEncoderType.
        /// </summary>
        [ElementName("KMIPEncoderType")]
        public int EncoderType
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetEncoderType();
            }

            set
            {
                KmipBuiltInServer self = this;
                self.SetEncoderType(value);
            }
        }

        public string StorageFileName
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetStorageFileName();
            }

            set
            {
                KmipBuiltInServer self = this;
                self.SetStorageFileName(value);
            }
        }

        public UserCollection UserList
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetUserList();
            }

            set
            {
                KmipBuiltInServer self = this;
                self.SetUserList(value);
            }
        }

        public CertificateInfo CaCertificate
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetCaCertificate();
            }

            set
            {
                KmipBuiltInServer self = this;
                self.SetCaCertificate(value);
            }
        }

        public CertificateCollection CertificateList
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetCertificateList();
            }

            set
            {
                KmipBuiltInServer self = this;
                self.SetCertificateList(value);
            }
        }

        public CertificateInfo ClientCertificate
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetClientCertificate();
            }

            set
            {
                KmipBuiltInServer self = this;
                self.SetClientCertificate(value);
            }
        }

        /// <summary>
        /// Read-only: the value changes only through LoadClientCertRequest.
        /// </summary>
        public CertificateRequest ClientCertRequest
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetClientCertRequest();
            }
        }

        public bool Active
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.IsActive();
            }
        }

        /// <summary>
        /// These three settings objects are created in the constructor and are read-only
        /// references; callers change their contents, and Start applies the first two.
        /// </summary>
        public LoggerInfo ServerSettingsProperty
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetServerSettings();
            }
        }

        public TlsOptions ServerOptionsProperty
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetServerOptions();
            }
        }

        public CrlManagerOptions ServiceSettingsProperty
        {
            get
            {
                KmipBuiltInServer self = this;
                return self.GetServiceSettings();
            }
        }

        //Events
        [EventAlias("AuthAttempt")]
        public event LoginHandler AuthAttempt
        {
            add
            {
                // Handlers are combined into the backing field by hand; the same add and remove
                // pattern repeats for each event below.
                authAttemptHandler = System.Delegate.Combine(authAttemptHandler, value) as LoginHandler;
            }

            remove
            {
                authAttemptHandler = System.Delegate.Remove(authAttemptHandler, value) as LoginHandler;
            }
        }

        [EventAlias("Request")]
        public event UserRejectHandler Request
        {
            add
            {
                requestHandler = System.Delegate.Combine(requestHandler, value) as UserRejectHandler;
            }

            remove
            {
                requestHandler = System.Delegate.Remove(requestHandler, value) as UserRejectHandler;
            }
        }

        [EventAlias("DestroyAction")]
        public event ObjectRemoveHandler DestroyAction
        {
            add
            {
                destroyActionHandler = System.Delegate.Combine(destroyActionHandler, value) as ObjectRemoveHandler;
            }

            remove
            {
                destroyActionHandler = System.Delegate.Remove(destroyActionHandler, value) as ObjectRemoveHandler;
            }
        }

        [EventAlias("BeforeGenerateKey")]
        public event KeyParametersHandler BeforeGenerateKey
        {
            add
            {
                beforeGenerateKeyHandler = System.Delegate.Combine(beforeGenerateKeyHandler, value) as KeyParametersHandler;
            }

            remove
            {
                beforeGenerateKeyHandler = System.Delegate.Remove(beforeGenerateKeyHandler, value) as KeyParametersHandler;
            }
        }

        [EventAlias("BeforeGenerateCert")]
        public event ConnectionHandler BeforeGenerateCert
        {
            add
            {
                beforeGenerateCertHandler = System.Delegate.Combine(beforeGenerateCertHandler, value) as ConnectionHandler;
            }

            remove
            {
                beforeGenerateCertHandler = System.Delegate.Remove(beforeGenerateCertHandler, value) as ConnectionHandler;
            }
        }

        [EventAlias("AfterGenerateKey")]
        public event ConnectionClosedHandler AfterGenerateKey
        {
            add
            {
                afterGenerateKeyHandler = System.Delegate.Combine(afterGenerateKeyHandler, value) as ConnectionClosedHandler;
            }

            remove
            {
                afterGenerateKeyHandler = System.Delegate.Remove(afterGenerateKeyHandler, value) as ConnectionClosedHandler;
            }
        }

        [EventAlias("AfterGenerateCert")]
        public event ConnectionEventHandler AfterGenerateCert
        {
            add
            {
                afterGenerateCertHandler = System.Delegate.Combine(afterGenerateCertHandler, value) as ConnectionEventHandler;
            }

            remove
            {
                afterGenerateCertHandler = System.Delegate.Remove(afterGenerateCertHandler, value) as ConnectionEventHandler;
            }
        }

        public override ComponentHost.ValueConverter GetFactory()
        {
            // The settings conversions in GetSetting and SetSetting go through this shared
            // instance.
            return KmipBuiltInServer.ServerFactory.Instance18;
        }

        public static void RegisterFactory(ComponentHost.ValueConverter factory)
        {
            // Calls Register on the base SettingsFactory instance.
            ProviderSettings.SettingsFactory.Instance.Register();
        }

        public static void UnregisterFactory(ComponentHost.ValueConverter factory)
        {
            ProviderSettings.SettingsFactory.Instance.Unregister();
        }

        /// <summary>
        /// Creates KmipBuiltInServer components. One shared instance is built in the static
        /// constructor, and the constructor is protected internal, so outside code uses Instance18.
        /// </summary>
        public class ServerFactory : ProviderSettings.SettingsFactory
        {
            public static readonly KmipBuiltInServer.ServerFactory Instance18;
            static ServerFactory()
            {
                Instance18 = new KmipBuiltInServer.ServerFactory();
            }

            protected internal ServerFactory()
            {

            }

            public override System.Type GetManagedType()
            {
                return typeof(KmipBuiltInServer);
            }

            public override object CreateInstance(object owner, object aowner)
            {
                // Passes both owners through, so the first one decides whether events reach a
                // sink.
                return new KmipBuiltInServer(owner, aowner);
            }

            public override void Register()
            {
                KmipBuiltInServer.RegisterFactory(this);
            }

            public override void Unregister()
            {
                KmipBuiltInServer.UnregisterFactory(this);
            }
        }
    }
}
