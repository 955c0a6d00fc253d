/*
 * Acts as a client for a KMIP key-management server reached over HTTP or HTTPS. It registers,
 * generates, lists and removes keys and certificates, and runs sign, verify, encrypt and decrypt
 * with objects held on the server. Server-facing actions follow a common sequence:
 * ApplyConfiguration prepares the transport and message encoder, Authenticate starts a request
 * batch with password credentials, operations are queued on FClient, and SendRequest encodes and
 * posts the batch. The transport hands each reply to HandleTransportResponse, which decodes it and
 * lets FClient raise per-operation completion events; the callbacks write into shared fields such
 * as ResultIds, LastError, OutputData, CorrelationData, ObjectState, ValidityState and CacheStore.
 * Actions read those fields as soon as SendRequest returns and turn a non-empty LastError into a
 * raised error, while extra options are read and written by name through GetSetting and
 * SetSetting.
 */
using System;
using System.IO;
using SBAttributes;
using SBConstants;
using SBStrUtils;
using SBArrayUtils;
using SBBufferUtils;
using SBUtils;
using SBStreamsNative;
using SBStreams;
using SBDateUtils;
using SBX509;
using SBKMIPCommon;
using SBKMIPMessageEncoding;
using SBKMIPEncodingCommon;
using SBASN1Tree;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBRDN;
using SBTransportInterface;
using SBStringList;
using SBBlackboxCommon;
using SBHelperFunctions;
using SBSSLParameters;
using SBSSLExtensions;
using SBCryptoProv;
using SBHashFunction;
using SBHMAC;
using SBCustomCertStorage;
using SBRandom;
using SBSSLCommon;
using SBBlackboxCP;
using SBKMIPAttributes;
using SBKMIPOperations;
using SBKMIPTransports;
using SBKMIPMessage;
using SBKMIPMessageXMLEncoding;
using SBKMIPMessageJSONEncoding;
using SBKMIPClient;
using System.Collections.Generic;

namespace CadesSigning
{
    /// <summary>
    /// Component that combines a KMIP client, an HTTP transport and a message encoder. All server
    /// traffic goes through the queue-then-send cycle of Authenticate and SendRequest, and results
    /// come back only through the event callbacks wired in the constructor.
    /// </summary>
    [ComponentAttribute("KMIPClient", 4866, "")]
    public class KmipClient : ComponentBase
    {
        /// <summary>
        /// Receives TLS and notification events. It is set in the constructor only when the owner
        /// implements ITlsEvents, which is why every forwarder below checks it for null.
        /// </summary>
        protected internal ITlsEvents EventSink;
        
        /// <summary>
        /// Builds request batches and parses responses. Its completion events feed the callbacks
        /// below, which are the only place results are stored.
        /// </summary>
        protected internal TElKMIPClient FClient;
        /// <summary>
        /// Posts encoded requests; its OnGetResponse event routes each reply body to
        /// HandleTransportResponse.
        /// </summary>
        protected internal TElKMIPHTTPTransport FTransport;
        /// <summary>
        /// Encoder for the chosen wire format. It is rebuilt on every ApplyConfiguration call, so
        /// it stays null until the first action runs, and HandleTransportResponse decodes with
        /// whichever encoder is current.
        /// </summary>
        protected internal TElKMIPEncoder FEncoder;
        protected internal string HostName;
        protected internal int PortNumber;
        protected internal string UserName;
        protected internal string Password;
        /// <summary>
        /// Takes the values 0, 1 or 2 as enforced by SetEncoderKind. ApplyConfiguration maps 1 to
        /// the XML encoder, 2 to the JSON encoder and anything else to the TTLV encoder.
        /// </summary>
        protected internal int EncoderKind;
        /// <summary>
        /// Input, data and output each come from either a path or a stream; the actions require
        /// exactly one of the two for each source they use.
        /// </summary>
        protected internal string InputFilePath;
        protected internal string DataFilePath;
        protected internal string OutputFilePath;
        protected internal Stream InputStream;
        protected internal Stream DataStream;
        protected internal Stream OutputStream;
        /// <summary>
        /// Component-owned copies of a pinned certificate and a pinned request. The setters free
        /// the previous copy before storing a new one, and ReleaseResources frees whatever is left.
        /// </summary>
        protected internal CertificateInfo LockedCertificate;
        protected internal CertificateRequest LockedRequest;
        /// <summary>
        /// Cleared by SendRequest and set by its catch block, by a non-200 status, or by any
        /// failure callback. An empty value after a send is what every action treats as success.
        /// </summary>
        protected internal string LastError;
        /// <summary>
        /// Identifiers from the last successful create, key-pair, register, certify or locate
        /// callback. Apart from the constructor's null, only those callbacks write it, so callers
        /// read it only when LastError is empty.
        /// </summary>
        protected internal string[] ResultIds;
        /// <summary>
        /// Result bytes of the last Sign, Encrypt or Decrypt. The encrypt and decrypt callbacks
        /// append each chunk's output, while the sign callback replaces the whole array.
        /// </summary>
        protected internal byte[] OutputData;
        /// <summary>
        /// Correlation value returned by the server for a chunked operation. It is sent back with
        /// the next chunk and reset to empty at the start of each Sign, Encrypt and Decrypt.
        /// </summary>
        protected internal byte[] CorrelationData;
        /// <summary>
        /// Set by the signature-verify callback to 0, 2 or 4. The constructor and Verify start it
        /// at 1, a value the callback never assigns.
        /// </summary>
        protected internal int ValidityState;
        /// <summary>
        /// Filled by the get-attributes callback while IsListing is true, and cleared at the start
        /// of every GetList call.
        /// </summary>
        protected internal ObjectCollection CacheStore;
        /// <summary>
        /// Value of the last State attribute seen by the get-attributes callback. It is reset to 0
        /// before each response is scanned, so an object without a State attribute reads as 0.
        /// </summary>
        protected internal int ObjectState;
        /// <summary>
        /// True when the last get-attributes response carried a Deactivation Date; Remove uses it
        /// to choose between modifying and adding that attribute.
        /// </summary>
        protected internal bool HasDeactivationDate;
        /// <summary>
        /// True only during GetList's attribute pass, so get-attributes responses add cache entries
        /// then and leave CacheStore alone for Remove and GetObjectState.
        /// </summary>
        protected internal bool IsListing;
        /// <summary>
        /// Protocol version written by Authenticate into every request header; the constructor
        /// defaults it to 1 and 3.
        /// </summary>
        protected internal int MajorProtocolVersion;
        protected internal int MinorProtocolVersion;
        /// <summary>
        /// Paging values passed unchanged to every Locate call; both default to 0.
        /// </summary>
        protected internal int MaximumItems;
        protected internal int OffsetItems;
        /// <summary>
        /// Name mapped to a hash for Sign and Verify; it defaults to SHA1.
        /// </summary>
        protected internal string HashAlgorithm;
        /// <summary>
        /// Sent unchanged with every Encrypt and Decrypt chunk.
        /// </summary>
        protected internal byte[] IvCounterNonce;
        protected internal string BlockCipherMode;
        protected internal string PaddingMethod;
        /// <summary>
        /// Added to encrypt and decrypt parameters only when it is greater than zero.
        /// </summary>
        protected internal int TagLength;
        /// <summary>
        /// Records that RandomIv was assigned explicitly, so the RandomIV parameter is sent only
        /// after a caller has set it, even to false.
        /// </summary>
        protected internal bool HasRandomIv;
        protected internal bool RandomIv;
        /// <summary>
        /// Curve name used when generating keys and when loading EC key data in AddKey. A name that
        /// maps to -1 is skipped in both places.
        /// </summary>
        protected internal string Curve;
        /// <summary>
        /// Chunk size for Sign, Encrypt and Decrypt. Zero or less sends the whole input in one
        /// request; a positive value splits it into requests of at most this many bytes.
        /// </summary>
        protected internal int BlockSize;
        protected internal string TempPath;
        /// <summary>
        /// Validates the connection settings and prepares transport and encoder. Every
        /// server-facing action calls it before Authenticate; each call rebuilds the encoder and
        /// reapplies the transport settings.
        /// </summary>
        protected internal void ApplyConfiguration()
        {

            // Host, port and user name are checked before the transport is touched, so a
            // misconfigured component raises before any connection is attempted.
            if (ErrorUtils.IsEmpty(HostName))
            {
                ErrorUtils.RaiseError(1048578, "No host name or address provided");
            }

            if (PortNumber <= 0)
            {
                ErrorUtils.RaiseError(1048578, "Invalid port");
            }

            if (ErrorUtils.IsEmpty(UserName))
            {
                ErrorUtils.RaiseError(1048578, "The user name is empty");
            }

            FTransport.Host = HostName;
            FTransport.Port = PortNumber;
            // The shared transport, connection and TLS settings are copied onto the HTTP client on
            // every call, so changes made between actions take effect on the next one.
            HttpsClientConfigurator.ApplySettings(FTransport.HTTPClient, TransportSettings, ConnectionSettings, SecuritySettings);
            // The previous encoder is freed before a new one is created, so repeated calls keep
            // exactly one encoder alive.
            if (FEncoder != null)
            {
                object encoder = FEncoder;
                ErrorUtils.FreeAndNil(ref encoder);
                FEncoder = (TElKMIPEncoder)encoder;
            }

            // Example: EncoderKind 2 yields the JSON encoder, while the default 0 falls through to
            // the TTLV encoder.
            if (EncoderKind == 1)
            {
                FEncoder = new TElKMIPXMLEncoder();
            }
            else if (EncoderKind == 2)
            {
                FEncoder = new TElKMIPJSONEncoder();
            }
            else
            {
                FEncoder = new TElKMIPTTLVEncoder();
            }

            // TLS is turned off only when TlsMode is exactly 1; every other mode leaves it on.
            FTransport.HTTPClient.SSLEnabled = !(SecuritySettings.TlsMode == 1);
            // The content type has to match the encoder just created, which is why this line
            // follows the encoder choice.
            FTransport.HTTPClient.RequestParameters.ContentType = FEncoder.ContentType;
        }

        /// <summary>
        /// Starts a fresh request batch with the configured protocol version and attaches a
        /// password credential. Operations queued on FClient afterwards belong to this batch until
        /// SendRequest completes it, so it must precede them.
        /// </summary>
        protected internal void Authenticate()
        {

            FClient.InitRequest(MajorProtocolVersion, MinorProtocolVersion, false, false, 2, false);
            // The credential is freed in the finally block right after AddAuthentication, also
            // when adding it throws.
            TElKMIPPasswordCredential credential = new TElKMIPPasswordCredential(UserName, Password);
            try
            {
                FClient.AddAuthentication(credential);
            }
            finally
            {
                object obj = credential;
                ErrorUtils.FreeAndNil(ref obj);
                credential = (TElKMIPPasswordCredential)obj;
            }

        }

        /// <summary>
        /// Completes the batch started by Authenticate, encodes it and posts it. It does not throw
        /// for encoding or transport errors; the outcome is left in LastError, which the response
        /// callbacks may also set while the reply is processed.
        /// </summary>
        protected internal void SendRequest()
        {

            int statusCode;
            // Clearing LastError first is what lets callers tell this request's failure from an
            // earlier one.
            LastError = "";
            TElKMIPNode node = new TElKMIPNode();
            TElKMIPRequestMessage request;
            MemoryStream buffer = new MemoryStream();
            object obj;
            try
            {
                request = new TElKMIPRequestMessage();
                try
                {
                    // CompleteRequest fills the message from the queued operations; the message is
                    // then serialized into a node and freed, leaving only the node for the
                    // encoder.
                    FClient.CompleteRequest(ref request);
                    request.SaveToNode(node);
                }
                finally
                {
                    obj = request;
                    ErrorUtils.FreeAndNil(ref obj);
                    request = (TElKMIPRequestMessage)obj;
                }

                // The encoded bytes go into a memory buffer that PerformRequest sends. The reply
                // reaches HandleTransportResponse through the transport event, while the return
                // value here is only the HTTP status.
                FEncoder.Encode(node, (Stream)buffer);
                statusCode = FTransport.PerformRequest((Stream)buffer);
                // Any HTTP status other than 200 becomes LastError, with the status code included
                // in the text.
                if (statusCode != 200)
                {
                    LastError = "Invalid request message (StatusCode: " + ErrorUtils.IntToStr(statusCode) + "): " + SBUtils.__Global.StringOfBytes(SBStreams.__Global.StreamReadAll((Stream)buffer));
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from completing, encoding or posting are turned into LastError, so
                // callers check one place for every kind of failure.
                LastError = ex.Message;
                return;
            }
            finally
            {
                // Node and buffer are freed on every path, including both early returns above.
                obj = node;
                ErrorUtils.FreeAndNil(ref obj);
                node = (TElKMIPNode)obj;
                obj = buffer;
                ErrorUtils.FreeAndNil(ref obj);
                buffer = (MemoryStream)obj;
            }

        }

        /// <summary>
        /// Returns the server's result message, or the numeric result reason as a string when the
        /// message is empty. Example: an empty message with reason 4 yields the text 4.
        /// </summary>
        protected internal string GetErrorMessage(TElKMIPResponseBatchItem Response)
        {
            string message = Response.ResultMessage;
            if (ErrorUtils.IsEmpty(message))
            {
                message = ErrorUtils.IntToStr(Response.ResultReason);
            }

            return message;
        }

        /// <summary>
        /// Sends one Locate request for a single kind of object. objectKind takes the flag values
        /// 1, 2, 4 or 8 from GetList, mapped to type codes 1, 2, 3 and 4; any other value sends
        /// Locate without attributes, so no type filter applies.
        /// </summary>
        protected internal void LocateObjects(int objectKind)
        {

            KmipClient self = this;
            // Starts the batch; this method does not call ApplyConfiguration, so the caller must
            // have done so first.
            self.Authenticate();
            TElKMIPAttributesList attributes = new TElKMIPAttributesList();
            try
            {
                int kind = objectKind;
                switch (kind)
                {
                    case 1:
                        attributes.AddObjectType(1);
                        FClient.Locate(attributes, MaximumItems, OffsetItems, 1, 0, null);
                        break;
                    case 2:
                        attributes.AddObjectType(2);
                        FClient.Locate(attributes, MaximumItems, OffsetItems, 1, 0, null);
                        break;
                    // Example: GetList with flag 4 set arrives here and filters on type code 3.
                    case 4:
                        attributes.AddObjectType(3);
                        FClient.Locate(attributes, MaximumItems, OffsetItems, 1, 0, null);
                        break;
                    case 8:
                        attributes.AddObjectType(4);
                        FClient.Locate(attributes, MaximumItems, OffsetItems, 1, 0, null);
                        break;
                    default:
                        FClient.Locate(null, MaximumItems, OffsetItems, 1, 0, null);
                        break;
                }

                // The locate callback replaces ResultIds with the identifiers found, so each call
                // overwrites the previous call's list.
                self.SendRequest();
            }
            finally
            {
                object obj = attributes;
                ErrorUtils.FreeAndNil(ref obj);
                attributes = (TElKMIPAttributesList)obj;
            }

        }

        /// <summary>
        /// Registers a certificate on the server, optionally preceded by its private key and by its
        /// public key, links the objects to each other and tags all of them with Id, then returns
        /// the certificate's identifier. Each object goes in its own request, and when a later
        /// registration fails, keys registered earlier are removed before the error is raised.
        /// </summary>
        protected internal string RegisterCertificate(TElX509Certificate Cert, bool AddPrivateKey, string Id)
        {

            KmipClient self = this;
            TElKMIPObject kmipObject;
            TElKMIPTemplateAttribute template;
            byte[] certData = null;
            // Configuration is applied once up front; each registration step afterwards only calls
            // Authenticate.
            self.ApplyConfiguration();
            int certSize;
            string privateKeyId = "";
            string publicKeyId = "";
            object obj;
            // The private key is sent only when requested and when the key material actually holds
            // a secret part.
            if (AddPrivateKey && Cert.KeyMaterial.SecretKey)
            {
                kmipObject = new TElKMIPPrivateKeyObject();
                try
                {
                    ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(Cert.KeyMaterial.Algorithm);
                    ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.CryptographicLength = Cert.KeyMaterial.Bits;
                    // DSA and DH keys are sent in transparent form built from their parameters;
                    // every other algorithm, RSA and EC included, is sent as a plaintext blob from
                    // SaveSecret.
                    if (Cert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
                    {
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 8;
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPTransparentDSAPrivateKeyValue(((TElDSAKeyMaterial)((object)Cert.KeyMaterial)).P, ((TElDSAKeyMaterial)((object)Cert.KeyMaterial)).Q, ((TElDSAKeyMaterial)((object)Cert.KeyMaterial)).G, ((TElDSAKeyMaterial)((object)Cert.KeyMaterial)).X);
                    }
                    else if (Cert.KeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
                    {
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 12;
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPTransparentDHPrivateKeyValue(((TElDHKeyMaterial)((object)Cert.KeyMaterial)).P, ((TElDHKeyMaterial)((object)Cert.KeyMaterial)).G, ((TElDHKeyMaterial)((object)Cert.KeyMaterial)).X);
                    }
                    else
                    {
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 1;
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(Cert.KeyMaterial.SaveSecret());
                    }

                    // EC keys take the else branch above, so the key value here is a plaintext
                    // value and the cast holds; the curve is attached to it as domain parameters.
                    if (Cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
                    {
                        ((TElKMIPPlaintextKeyValue)((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyValue).Attributes.AddCryptographicDomainParameters(0, SBKMIPCommon.__Global.KMIPEllipticCurve(((TElECKeyMaterial)((object)Cert.KeyMaterial)).Curve));
                    }

                    // Authenticate runs after the key object is built and starts a batch that
                    // holds just this registration.
                    self.Authenticate();
                    template = new TElKMIPTemplateAttribute();
                    try
                    {
                        // 911 is the usage mask sent with key objects throughout this class. The
                        // Id is stored as a common attribute named by the object-property id
                        // string, the same name the get-attributes callback matches when listing.
                        template.AddCryptographicUsageMask(911);
                        template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID), Id);
                        FClient.RegisterObject(4, kmipObject, template, null);
                        self.SendRequest();
                    }
                    finally
                    {
                        obj = template;
                        ErrorUtils.FreeAndNil(ref obj);
                        template = (TElKMIPTemplateAttribute)obj;
                    }

                }
                finally
                {
                    obj = kmipObject;
                    ErrorUtils.FreeAndNil(ref obj);
                    kmipObject = (TElKMIPObject)obj;
                }

                // On success the register callback has placed the new identifier in ResultIds[0].
                if (ErrorUtils.IsEmpty(LastError))
                {
                    privateKeyId = ResultIds[0];
                }
                else
                {
                    ErrorUtils.RaiseError(20971521, LastError);
                }
            }

            // The public part is registered whenever the key material has one, whatever the value
            // of AddPrivateKey.
            if (Cert.KeyMaterial.PublicKey)
            {
                kmipObject = new TElKMIPPublicKeyObject();
                try
                {
                    ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(Cert.KeyMaterial.Algorithm);
                    ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.CryptographicLength = Cert.KeyMaterial.Bits;
                    // Same format choice as for the private key, using the public value Y or the
                    // output of SavePublic.
                    if (Cert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
                    {
                        ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 9;
                        ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPTransparentDSAPublicKeyValue(((TElDSAKeyMaterial)((object)Cert.KeyMaterial)).P, ((TElDSAKeyMaterial)((object)Cert.KeyMaterial)).Q, ((TElDSAKeyMaterial)((object)Cert.KeyMaterial)).G, ((TElDSAKeyMaterial)((object)Cert.KeyMaterial)).Y);
                    }
                    else if (Cert.KeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
                    {
                        ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 13;
                        ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPTransparentDHPublicKeyValue(((TElDHKeyMaterial)((object)Cert.KeyMaterial)).P, ((TElDHKeyMaterial)((object)Cert.KeyMaterial)).G, ((TElDHKeyMaterial)((object)Cert.KeyMaterial)).Y);
                    }
                    else
                    {
                        ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 1;
                        ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(Cert.KeyMaterial.SavePublic());
                    }

                    if (Cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
                    {
                        ((TElKMIPPlaintextKeyValue)((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyValue).Attributes.AddCryptographicDomainParameters(0, SBKMIPCommon.__Global.KMIPEllipticCurve(((TElECKeyMaterial)((object)Cert.KeyMaterial)).Curve));
                    }

                    self.Authenticate();
                    template = new TElKMIPTemplateAttribute();
                    try
                    {
                        template.AddCryptographicUsageMask(911);
                        template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID), Id);
                        // When a private key was registered above, the public key is linked to it
                        // with link type 259.
                        if (!ErrorUtils.IsEmpty(privateKeyId))
                        {
                            template.AddLink(259, privateKeyId, 0);
                        }

                        FClient.RegisterObject(3, kmipObject, template, null);
                        self.SendRequest();
                    }
                    finally
                    {
                        obj = template;
                        ErrorUtils.FreeAndNil(ref obj);
                        template = (TElKMIPTemplateAttribute)obj;
                    }

                }
                finally
                {
                    obj = kmipObject;
                    ErrorUtils.FreeAndNil(ref obj);
                    kmipObject = (TElKMIPObject)obj;
                }

                if (ErrorUtils.IsEmpty(LastError))
                {
                    publicKeyId = ResultIds[0];
                }
                else
                {
                    // The private key registered above is removed before raising, so a failed
                    // public-key step does not leave it behind on the server.
                    if (!ErrorUtils.IsEmpty(privateKeyId))
                    {
                        self.Remove(privateKeyId);
                    }

                    ErrorUtils.RaiseError(20971521, LastError);
                }
            }

            // A new batch for the certificate step; the link update on the private key and the
            // certificate registration are both queued in it.
            self.Authenticate();
            // The first SaveToBuffer call runs with a zero size so certSize receives the needed
            // length; the buffer is then resized, filled by the second call and trimmed to the
            // final size.
            certSize = 0;
            Cert.SaveToBuffer(ref certData, ref certSize);
            certData = ErrorUtils.ResizeBuffer(certData, certSize);
            Cert.SaveToBuffer(ref certData, ref certSize);
            certData = ErrorUtils.ResizeBuffer(certData, certSize);
            kmipObject = new TElKMIPCertificateObject(1, certData);
            string certificateId = default(string);
            try
            {
                template = new TElKMIPTemplateAttribute();
                try
                {
                    // The certificate's usage mask is derived from the certificate itself rather
                    // than from the fixed key mask.
                    template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(Cert));
                    template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID), Id);
                    // When a public key exists the certificate links to it with type 258, and if a
                    // private key was also registered, the same link is added to the private key
                    // in this batch.
                    if (!ErrorUtils.IsEmpty(publicKeyId))
                    {
                        template.AddLink(258, publicKeyId, 0);
                        if (!ErrorUtils.IsEmpty(privateKeyId))
                        {
                            FClient.AddAttribute(new TElKMIPLinkAttribute(258, publicKeyId, 0), privateKeyId, null);
                        }
                    }

                    FClient.RegisterObject(1, kmipObject, template, null);
                    self.SendRequest();
                }
                finally
                {
                    obj = template;
                    ErrorUtils.FreeAndNil(ref obj);
                    template = (TElKMIPTemplateAttribute)obj;
                }

                // ResultIds[0] here comes from the register callback; the constructor wires no
                // callback for the add-attribute reply.
                if (ErrorUtils.IsEmpty(LastError))
                {
                    certificateId = ResultIds[0];
                }
                else
                {
                    // On failure both keys registered earlier are removed, private key first,
                    // before the error is raised.
                    if (!ErrorUtils.IsEmpty(privateKeyId))
                    {
                        self.Remove(privateKeyId);
                    }

                    if (!ErrorUtils.IsEmpty(publicKeyId))
                    {
                        self.Remove(publicKeyId);
                    }

                    ErrorUtils.RaiseError(20971521, LastError);
                }

            }
            finally
            {
                obj = kmipObject;
                ErrorUtils.FreeAndNil(ref obj);
                kmipObject = (TElKMIPObject)obj;
            }

            return certificateId;
        }

        /// <summary>
        /// Has the server issue a certificate for a public key and returns the certificate's
        /// identifier. With an empty keyId it first creates a key pair on the server and certifies
        /// its public key; otherwise keyId is taken as the public key to certify. subject is an
        /// encoded distinguished name and usageMask goes into the certify template.
        /// </summary>
        protected internal string CertifyInternal(string keyId, string keyAlgorithm, string hashAlgorithm, int keyLength, byte[] subject, string id, int usageMask)
        {

            KmipClient self = this;
            TElKMIPTemplateAttribute template;
            string privateKeyId = null;
            string publicKeyId = null;
            // Only public-key algorithm names are accepted here; an unknown name raises before any
            // traffic is sent.
            if (global::AlgorithmMapper.PublicKeyAlgorithmFromName(keyAlgorithm) == -1)
            {
                ErrorUtils.RaiseError(20971523, "Unsupported key algorithm");
            }

            string error;
            int curve;
            TElKMIPCryptographicParametersAttribute parameters;
            object obj;
            // Key-pair generation uses the fixed key usage mask, the Id attribute, the algorithm,
            // the Curve setting when it maps to a known curve, and keyLength when it is positive.
            if (ErrorUtils.IsEmpty(keyId))
            {
                self.ApplyConfiguration();
                self.Authenticate();
                template = new TElKMIPTemplateAttribute();
                try
                {
                    template.AddCryptographicUsageMask(911);
                    template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID), id);
                    if (global::AlgorithmMapper.PublicKeyAlgorithmFromName(keyAlgorithm) != -1)
                    {
                        template.AddCryptographicAlgorithm(global::AlgorithmMapper.PublicKeyAlgorithmFromName(keyAlgorithm));
                    }
                    else
                    {
                        template.AddCryptographicAlgorithm(global::AlgorithmMapper.SymmetricAlgorithmFromName(keyAlgorithm));
                    }

                    curve = global::AlgorithmMapper.CurveFromName(Curve);
                    if (curve != -1)
                    {
                        template.AddCryptographicDomainParameters(0, curve);
                    }

                    if (keyLength > 0)
                    {
                        template.AddCryptographicLength(keyLength);
                    }

                    FClient.CreateKeyPair(template, (TElKMIPTemplateAttribute)null, (TElKMIPTemplateAttribute)null, (TElKMIPMessageExtension)null);
                    self.SendRequest();
                }
                finally
                {
                    obj = template;
                    ErrorUtils.FreeAndNil(ref obj);
                    template = (TElKMIPTemplateAttribute)obj;
                }

                // The key-pair callback stores the private key's identifier at index 0 and the
                // public key's at index 1.
                if (ErrorUtils.IsEmpty(LastError))
                {
                    privateKeyId = ResultIds[0];
                    publicKeyId = ResultIds[1];
                }
                else
                {
                    ErrorUtils.RaiseError(20971521, LastError);
                }

            }
            else
            {
                // A supplied keyId is used directly as the public key to certify; no keys are
                // created, so none are removed on failure.
                publicKeyId = keyId;
            }

            // Configuration and authentication are repeated so the certify request starts its own
            // batch after the key-pair request.
            self.ApplyConfiguration();
            self.Authenticate();
            template = new TElKMIPTemplateAttribute();
            try
            {
                template.AddCryptographicUsageMask(usageMask);
                template.AddCryptographicAlgorithm(global::AlgorithmMapper.PublicKeyAlgorithmFromName(keyAlgorithm));
                // The hashing algorithm is added as cryptographic parameters only when its name
                // maps to a known hash; otherwise the template carries no hash.
                if (global::AlgorithmMapper.HashAlgorithmFromName(hashAlgorithm) != -1)
                {
                    parameters = new TElKMIPCryptographicParametersAttribute();
                    try
                    {
                        parameters.HashingAlgorithm = global::AlgorithmMapper.HashAlgorithmFromName(hashAlgorithm);
                        template.Add(parameters);
                    }
                    finally
                    {
                        obj = parameters;
                        ErrorUtils.FreeAndNil(ref obj);
                        parameters = (TElKMIPCryptographicParametersAttribute)obj;
                    }

                }

                if (keyLength > 0)
                {
                    template.AddCryptographicLength(keyLength);
                }

                // The encoded subject goes into the template as the X.509 subject attribute of the
                // certificate to be issued.
                template.AddX509CertificateSubject(subject, new byte[0][]);
                FClient.Certify(publicKeyId, template, (TElKMIPMessageExtension)null);
                self.SendRequest();
            }
            finally
            {
                obj = template;
                ErrorUtils.FreeAndNil(ref obj);
                template = (TElKMIPTemplateAttribute)obj;
            }

            string result = default(string);
            if (ErrorUtils.IsEmpty(LastError))
            {
                result = ResultIds[0];
            }
            else
            {
                // LastError is copied first because Remove calls SendRequest, which clears
                // LastError; the copy keeps the certify failure for the raised error.
                error = LastError;
                // Only keys created by this call are removed; a caller-supplied key is left
                // untouched.
                if (ErrorUtils.IsEmpty(keyId))
                {
                    self.Remove(privateKeyId);
                    self.Remove(publicKeyId);
                }

                ErrorUtils.RaiseError(20971521, error);
            }

            return result;
        }

        /// <summary>
        /// Asks the server for one object's State attribute and returns it. The value reaches
        /// ObjectState through the get-attributes callback, which resets it to 0 first, so a
        /// response without a State attribute yields 0.
        /// </summary>
        protected internal int GetObjectState(string uniqueId)
        {
            KmipClient self = this;
            string[] names = null;
            self.ApplyConfiguration();
            self.Authenticate();
            SBUtils.__Global.SetLength(ref names, 1);
            names[0] = "State";
            FClient.GetAttributes(uniqueId, names, null);
            self.SendRequest();
            if (!ErrorUtils.IsEmpty(LastError))
            {
                ErrorUtils.RaiseError(20971521, LastError);
            }

            int state = ObjectState;
            return state;
        }

        /// <summary>
        /// Called by the transport with the response body. It rewinds the stream, decodes it with
        /// the current encoder into a node, loads a response message from the node and passes it to
        /// FClient, which raises the completion events handled below.
        /// </summary>
        protected internal void HandleTransportResponse(object sender, Stream response)
        {
            // The stream is rewound so decoding starts at the first byte of the reply.
            SBStreams.__Global.SetStreamPosition(response, 0L);
            TElKMIPResponseMessage message = new TElKMIPResponseMessage();
            TElKMIPNode node = new TElKMIPNode();
            try
            {
                FEncoder.Decode(response, node);
                message.LoadFromNode(node, true);
                FClient.ProcessResponse(message);
            }
            finally
            {
                // Message and node are freed even when decoding or processing throws.
                object obj = message;
                ErrorUtils.FreeAndNil(ref obj);
                message = (TElKMIPResponseMessage)obj;
                obj = node;
                ErrorUtils.FreeAndNil(ref obj);
                node = (TElKMIPNode)obj;
            }

        }

        /// <summary>
        /// A failed-message response only records its error text, taken from the result message or
        /// reason.
        /// </summary>
        protected internal void tsbKMIPMessageFailedEventCallback(object Sender, TElKMIPMessageFailedResponse Response)
        {
            KmipClient self = this;
            LastError = self.GetErrorMessage(Response);
        }

        /// <summary>
        /// Each completion callback checks ResultStatus: 0 stores the result and any other value
        /// sets LastError. These callbacks are the only writers of ResultIds apart from the
        /// constructor.
        /// </summary>
        protected internal void tsbKMIPCreateObjectCompletedEventCallback(object Sender, TElKMIPCreateResponse Response)
        {
            KmipClient self = this;
            if (Response.ResultStatus == 0)
            {
                ResultIds = ErrorUtils.ResizeArray(ResultIds, 1);
                ResultIds[0] = Response.UniqueIdentifier;
            }
            else
            {
                LastError = self.GetErrorMessage(Response);
            }

        }

        /// <summary>
        /// Index 0 receives the private key and index 1 the public key; CertifyInternal reads both
        /// in that order, while GenerateKey returns only index 0.
        /// </summary>
        protected internal void tsbKMIPCreateKeyPairCompletedEventCallback(object Sender, TElKMIPCreateKeyPairResponse Response)
        {
            KmipClient self = this;
            if (Response.ResultStatus == 0)
            {
                ResultIds = ErrorUtils.ResizeArray(ResultIds, 2);
                ResultIds[0] = Response.PrivateKeyUniqueIdentifier;
                ResultIds[1] = Response.PublicKeyUniqueIdentifier;
            }
            else
            {
                LastError = self.GetErrorMessage(Response);
            }

        }

        protected internal void tsbKMIPCertifyCompletedEventCallback(object Sender, TElKMIPCertifyResponse Response)
        {
            KmipClient self = this;
            if (Response.ResultStatus == 0)
            {
                ResultIds = ErrorUtils.ResizeArray(ResultIds, 1);
                ResultIds[0] = Response.UniqueIdentifier;
            }
            else
            {
                LastError = self.GetErrorMessage(Response);
            }

        }

        protected internal void tsbKMIPRegisterObjectCompletedEventCallback(object Sender, TElKMIPRegisterResponse Response)
        {
            KmipClient self = this;
            if (Response.ResultStatus == 0)
            {
                ResultIds = ErrorUtils.ResizeArray(ResultIds, 1);
                ResultIds[0] = Response.UniqueIdentifier;
            }
            else
            {
                LastError = self.GetErrorMessage(Response);
            }

        }

        /// <summary>
        /// ResultIds is resized to the returned count and filled in order. Example: three
        /// identifiers give last = 2 and copy indices 0 to 2; with a count of zero the loop body
        /// never runs.
        /// </summary>
        protected internal void tsbKMIPLocateCompletedEventCallback(object Sender, TElKMIPLocateResponse Response)
        {

            KmipClient self = this;
            int index, last;
            if (Response.ResultStatus == 0)
            {
                ResultIds = ErrorUtils.ResizeArray(ResultIds, Response.UniqueIdentifiersCount);
                last = Response.UniqueIdentifiersCount - 1;
                for (index = 0; index <= last; index++) ResultIds[index] = Response[index];
            }
            else
            {
                LastError = self.GetErrorMessage(Response);
            }

        }

        protected internal void tsbKMIPGetObjectCompletedEventCallback(object Sender, TElKMIPGetResponse Response)
        {
        }

        /// <summary>
        /// Scans the returned attributes, keeping the last value seen for each kind, and updates
        /// ObjectState and HasDeactivationDate for Remove and GetObjectState. During GetList it
        /// also turns the attributes into a KMIPObject entry in CacheStore.
        /// </summary>
        protected internal void tsbKMIPGetAttributesCompletedEventCallback(object Sender, TElKMIPGetAttributesResponse Response)
        {

            KmipClient self = this;
            int index, objectType, cryptoAlgorithm, signatureAlgorithm, keyLength;
            string objectId = null;
            if (Response.ResultStatus == 0)
            {
                // State, deactivation flag and the per-object values are reset first, so values
                // from an earlier object never carry over.
                ObjectState = 0;
                HasDeactivationDate = false;
                objectType = -1;
                cryptoAlgorithm = -1;
                signatureAlgorithm = -1;
                keyLength = 0;
                KMIPObject item;
                int last = Response.Attributes.Count - 1;
                // Attributes matching no branch are ignored; a common attribute counts only when
                // its name equals the object-property id name used when objects were tagged.
                for (index = 0; index <= last; index++) if (Response.Attributes[index] is TElKMIPObjectTypeAttribute)
                    {
                        objectType = (Response.Attributes[index] as TElKMIPObjectTypeAttribute).Value;
                    }
                    else if (Response.Attributes[index] is TElKMIPCommonAttribute && SBStrUtils.__Global.StringEquals(((TElKMIPCommonAttribute)((object)Response.Attributes[index])).Name, SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID)))
                    {
                        objectId = (Response.Attributes[index] as TElKMIPCommonAttribute).Value;
                    }
                    else if (Response.Attributes[index] is TElKMIPCryptographicAlgorithmAttribute)
                    {
                        cryptoAlgorithm = (Response.Attributes[index] as TElKMIPCryptographicAlgorithmAttribute).Value;
                    }
                    else if (Response.Attributes[index] is TElKMIPDigitalSignatureAlgorithmAttribute)
                    {
                        signatureAlgorithm = (Response.Attributes[index] as TElKMIPDigitalSignatureAlgorithmAttribute).Value;
                    }
                    else if (Response.Attributes[index] is TElKMIPCryptographicLengthAttribute)
                    {
                        keyLength = (Response.Attributes[index] as TElKMIPCryptographicLengthAttribute).Value;
                    }
                    else if (Response.Attributes[index] is TElKMIPStateAttribute)
                    {
                        ObjectState = (Response.Attributes[index] as TElKMIPStateAttribute).Value;
                    }
                    else if (Response.Attributes[index] is TElKMIPDeactivationDateAttribute)
                    {
                        HasDeactivationDate = true;
                    }

                // Only type codes 1 to 4 produce a cache entry; any other code, including -1 when
                // no Object Type attribute came back, adds nothing.
                if (IsListing)
                {
                    switch (objectType)
                    {
                        case 2:
                            item = new KMIPObject(Response.UniqueIdentifier, global::AlgorithmMapper.ObjectTypeName(objectType), signatureAlgorithm, cryptoAlgorithm, keyLength, objectId);
                            CacheStore.AddObject(item);
                            break;
                        case 3:
                        case 4:
                            item = new KMIPObject(Response.UniqueIdentifier, global::AlgorithmMapper.ObjectTypeName(objectType), signatureAlgorithm, cryptoAlgorithm, keyLength, objectId);
                            CacheStore.AddObject(item);
                            break;
                        case 1:
                            item = new KMIPObject(Response.UniqueIdentifier, global::AlgorithmMapper.ObjectTypeName(objectType), signatureAlgorithm, cryptoAlgorithm, keyLength, objectId);
                            CacheStore.AddObject(item);
                            break;
                    }
                }
            }
            else
            {
                // A failed item also leaves ObjectState and HasDeactivationDate unchanged from
                // before.
                LastError = self.GetErrorMessage(Response);
            }

        }

        /// <summary>
        /// Destroy success stores nothing; only a failure is recorded.
        /// </summary>
        protected internal void tsbKMIPDestroyObjectCompletedEventCallback(object Sender, TElKMIPDestroyResponse Response)
        {
            KmipClient self = this;
            if (Response.ResultStatus != 0)
            {
                LastError = self.GetErrorMessage(Response);
            }

        }

        /// <summary>
        /// Returns a new array holding first followed by second, treating null as empty. Example: a
        /// 3-byte first and a null second give a 3-byte copy of first, and two nulls give an empty
        /// array.
        /// </summary>
        private static byte[] AppendBytes(byte[] first, byte[] second)
        {
            int firstLength = (first != null) ? first.Length : 0;
            int secondLength = (second != null) ? second.Length : 0;
            byte[] result = new byte[firstLength + secondLength];
            if (firstLength > 0) Array.Copy(first, 0, result, 0, firstLength);
            if (secondLength > 0) Array.Copy(second, 0, result, firstLength, secondLength);
            return result;
        }

        /// <summary>
        /// Each encrypt chunk's output is appended to OutputData and the correlation value is
        /// replaced, so after the last chunk OutputData holds every chunk's output in order.
        /// </summary>
        protected internal void tsbKMIPEncryptCompletedEventCallback(object Sender, TElKMIPEncryptResponse Response)
        {
            KmipClient self = this;
            if (Response.ResultStatus == 0)
            {
                CorrelationData = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
                OutputData = AppendBytes(OutputData, Response.Data);
            }
            else
            {
                LastError = self.GetErrorMessage(Response);
            }

        }

        /// <summary>
        /// Same append rule as encryption, so chunked decryption collects each chunk's output in
        /// order.
        /// </summary>
        protected internal void tsbKMIPDecryptCompletedEventCallback(object Sender, TElKMIPDecryptResponse Response)
        {
            KmipClient self = this;
            if (Response.ResultStatus == 0)
            {
                CorrelationData = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
                OutputData = AppendBytes(OutputData, Response.Data);
            }
            else
            {
                LastError = self.GetErrorMessage(Response);
            }

        }

        /// <summary>
        /// Signing replaces OutputData instead of appending, so with chunked input only the last
        /// response's signature data remains.
        /// </summary>
        protected internal void tsbKMIPSignCompletedEventCallback(object Sender, TElKMIPSignResponse Response)
        {
            KmipClient self = this;
            if (Response.ResultStatus == 0)
            {
                CorrelationData = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
                OutputData = SBBufferUtils.__Global.CloneArray(Response.SignatureData);
            }
            else
            {
                LastError = self.GetErrorMessage(Response);
            }

        }

        /// <summary>
        /// Maps the validity indicator: 1 becomes 0, 2 stays 2, and anything else becomes 4. A
        /// failed response also sets 4 together with LastError.
        /// </summary>
        protected internal void tsbKMIPSignatureVerifyCompletedEventCallback(object Sender, TElKMIPSignatureVerifyResponse Response)
        {
            KmipClient self = this;
            if (Response.ResultStatus == 0)
            {
                switch (Response.ValidityIndicator)
                {
                    case 1:
                        ValidityState = 0;
                        break;
                    case 2:
                        ValidityState = 2;
                        break;
                    default:
                        ValidityState = 4;
                        break;
                }

            }
            else
            {
                LastError = self.GetErrorMessage(Response);
                ValidityState = 4;
            }

        }

        /// <summary>
        /// Forwards an external signing request to the owner; without an EventSink nothing happens.
        /// </summary>
        protected internal override void OnExternalSign(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
        {
            if (EventSink != null)
            {
                EventSink.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
            }

        }

        /// <summary>
        /// On the server hello, a non-empty PSK identity hint from the peer extensions is stored in
        /// TlsIdentityHints and reported as a notification; other dispositions and empty hints are
        /// ignored.
        /// </summary>
        protected internal override void HandleExtensionsReceived(object Sender, TSBSSLExtensionDisposition Disposition)
        {
            if (Disposition == TSBSSLExtensionDisposition.tedServerHello)
            {
                // The peer extensions are cast to the server-side extension type because the hint
                // comes from the server.
                string hint = ((TElServerSSLExtensions)((object)FTransport.HTTPClient.PeerExtensions)).PSKIdentityHint;
                if (!ErrorUtils.IsEmpty(hint))
                {
                    TlsIdentityHints.PskIdentityHint = hint;
                    if (EventSink != null)
                    {
                        EventSink.FireNotification("TLSExtensions.PreSharedIdentityHint", hint);
                    }
                }

            }

        }

        /// <summary>
        /// The TLS event overrides below pass their arguments straight to EventSink when it is set,
        /// so the owner can fill the accept or abort arrays.
        /// </summary>
        protected internal override void OnNotification(string eventId, string eventParam)
        {
            if (EventSink != null)
            {
                EventSink.FireNotification(eventId, eventParam);
            }

        }

        protected internal override void OnTlsCertValidate(string serverHost, string serverIp, bool[] accept)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSCertValidate(serverHost, serverIp, accept);
            }

        }

        protected internal override void OnTlsCertNeeded(string host, string caNames)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSCertNeeded(host, caNames);
            }

        }

        protected internal override void OnTlsHandshakeStarted(string host, string address)
        {
        }

        protected internal override void OnTlsHandshake(string host, bool[] abort)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSHandshake(host, abort);
            }

        }

        protected internal override void OnTlsEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
            }

        }

        protected internal override void OnTlsShutdown(string host)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSShutdown(host);
            }

        }

        /// <summary>
        /// Status and details are joined with a semicolon into a single notification parameter.
        /// </summary>
        protected internal override void OnCertificateStatus(string status, string details)
        {
            if (EventSink != null)
            {
                EventSink.FireNotification("TLSExtensions.CertificateStatus", status + ";" + details);
            }

        }

        public string GetHostName()
        {
            string value = HostName;
            return value;
        }

        public void SetHostName(string value)
        {

            HostName = value;
        }

        public int GetPort()
        {
            int value = PortNumber;
            return value;
        }

        public void SetPort(int value)
        {

            PortNumber = value;
        }

        public string GetUserName()
        {
            string value = UserName;
            return value;
        }

        public void SetUserName(string value)
        {

            UserName = value;
        }

        public string GetPassword()
        {
            string value = Password;
            return value;
        }

        public void SetPassword(string value)
        {

            Password = value;
        }

        public int GetEncoderKind()
        {
            int value = EncoderKind;
            return value;
        }

        /// <summary>
        /// Only 0, 1 and 2 are accepted; anything else raises and leaves EncoderKind unchanged. A
        /// new value takes effect at the next ApplyConfiguration.
        /// </summary>
        public void SetEncoderKind(int value)
        {

            if (value >= 0 && value <= 2)
            {
                EncoderKind = value;
            }
            else
            {
                ErrorUtils.RaiseError(1048580, "Unsupported encoder type");
            }

        }

        public string GetInputFilePath()
        {
            string value = InputFilePath;
            return value;
        }

        public void SetInputFilePath(string value)
        {

            InputFilePath = value;
        }

        public string GetDataFilePath()
        {
            string value = DataFilePath;
            return value;
        }

        public void SetDataFilePath(string value)
        {

            DataFilePath = value;
        }

        public string GetOutputFilePath()
        {
            string value = OutputFilePath;
            return value;
        }

        public void SetOutputFilePath(string value)
        {

            OutputFilePath = value;
        }

        public Stream GetInputStream()
        {
            Stream value = InputStream;
            return value;
        }

        public void SetInputStream(Stream value)
        {

            InputStream = value;
        }

        public Stream GetDataStream()
        {
            Stream value = DataStream;
            return value;
        }

        public void SetDataStream(Stream value)
        {

            DataStream = value;
        }

        public Stream GetOutputStream()
        {
            Stream value = OutputStream;
            return value;
        }

        public void SetOutputStream(Stream value)
        {

            OutputStream = value;
        }

        public CertificateInfo GetLockedCertificate()
        {
            CertificateInfo value = LockedCertificate;
            return value;
        }

        /// <summary>
        /// Keeps a component-owned copy: for a different object, the old copy is freed and a new
        /// CertificateInfo is filled from value through CopyFrom, so the stored reference is never
        /// the caller's object. Passing the stored instance does nothing, and passing null just
        /// clears it.
        /// </summary>
        public void SetLockedCertificate(CertificateInfo value)
        {

            if ((object)value != (object)LockedCertificate)
            {
                if (LockedCertificate != null)
                {
                    try
                    {
                        object obj = LockedCertificate;
                        ErrorUtils.FreeAndNil(ref obj);
                        LockedCertificate = (CertificateInfo)obj;
                    }
                    finally
                    {
                        // The finally clears the field even if freeing throws, so no freed object
                        // stays referenced.
                        LockedCertificate = null;
                    }

                }

                if (value != null)
                {
                    LockedCertificate = new CertificateInfo();
                    LockedCertificate.CopyFrom((SettingsItem)value);
                }

            }

        }

        public CertificateRequest GetLockedRequest()
        {
            CertificateRequest value = LockedRequest;
            return value;
        }

        /// <summary>
        /// Same copy-on-assign rule as SetLockedCertificate, applied to the pinned request.
        /// </summary>
        public void SetLockedRequest(CertificateRequest value)
        {

            if ((object)value != (object)LockedRequest)
            {
                if (LockedRequest != null)
                {
                    try
                    {
                        object obj = LockedRequest;
                        ErrorUtils.FreeAndNil(ref obj);
                        LockedRequest = (CertificateRequest)obj;
                    }
                    finally
                    {
                        LockedRequest = null;
                    }

                }

                if (value != null)
                {
                    LockedRequest = new CertificateRequest();
                    LockedRequest.CopyFrom((SettingsItem)value);
                }

            }

        }

        public ObjectCollection GetCacheStore()
        {
            ObjectCollection value = CacheStore;
            return value;
        }

        public int GetValidityState()
        {
            int value = ValidityState;
            return value;
        }

        public bool GetRandomIv()
        {
            bool value = RandomIv;
            return value;
        }

        /// <summary>
        /// Assigning any value, false included, sets HasRandomIv, which is what makes Encrypt and
        /// Decrypt send the RandomIV parameter.
        /// </summary>
        public void SetRandomIv(bool value)
        {

            HasRandomIv = true;
            RandomIv = value;
        }

        /// <summary>
        /// The session accessors delegate to the base component's session storage.
        /// </summary>
        public CertificateCollection GetSession()
        {
            KmipClient self = this;
            CertificateCollection session = self.LoadActiveSession();
            return session;
        }

        public void SetSession(CertificateCollection value)
        {

            KmipClient self = this;
            self.StoreActiveSession(value);
        }

        public CertificateCollection GetPendingSession()
        {
            KmipClient self = this;
            CertificateCollection session = self.LoadPendingSession();
            return session;
        }

        /// <summary>
        /// Returns a setting by name, compared with SameText, formatted through the client factory;
        /// names not listed here are passed to the base class.
        /// </summary>
        protected internal override string GetSetting(string name)
        {

            KmipClient self = this;
            string result;
            if (ErrorUtils.SameText(name, "MajorProtocolVersion"))
            {
                result = GetClientFactory().IntToString(MajorProtocolVersion);
            }
            else if (ErrorUtils.SameText(name, "MinorProtocolVersion"))
            {
                result = GetClientFactory().IntToString(MinorProtocolVersion);
            }
            else if (ErrorUtils.SameText(name, "MaximumItems"))
            {
                result = GetClientFactory().IntToString(MaximumItems);
            }
            else if (ErrorUtils.SameText(name, "OffsetItems"))
            {
                result = GetClientFactory().IntToString(OffsetItems);
            }
            else if (ErrorUtils.SameText(name, "HashAlgorithm"))
            {
                result = GetClientFactory().EncodeString(HashAlgorithm);
            }
            else if (ErrorUtils.SameText(name, "IVCounterNonce"))
            {
                result = GetClientFactory().BytesToString(IvCounterNonce);
            }
            else if (ErrorUtils.SameText(name, "BlockCipherMode"))
            {
                result = GetClientFactory().EncodeString(BlockCipherMode);
            }
            else if (ErrorUtils.SameText(name, "TagLength"))
            {
                result = GetClientFactory().IntToString(TagLength);
            }
            else if (ErrorUtils.SameText(name, "PaddingMethod"))
            {
                result = GetClientFactory().EncodeString(PaddingMethod);
            }
            else if (ErrorUtils.SameText(name, "RandomIV"))
            {
                result = GetClientFactory().BoolToString(self.GetRandomIv());
            }
            else if (ErrorUtils.SameText(name, "Curve"))
            {
                result = GetClientFactory().EncodeString(Curve);
            }
            else if (ErrorUtils.SameText(name, "BlockSize"))
            {
                result = GetClientFactory().IntToString(BlockSize);
            }
            else if (ErrorUtils.SameText(name, "TempPath"))
            {
                result = GetClientFactory().EncodeString(TempPath);
            }
            else
            {
                result = base.GetSetting(name);
            }

            return result;
        }

        /// <summary>
        /// Parses and stores a setting by name through the client factory; unknown names go to the
        /// base class. Stored values take effect the next time an action reads them.
        /// </summary>
        protected internal override void SetSetting(string name, string value)
        {

            KmipClient self = this;
            if (ErrorUtils.SameText(name, "MajorProtocolVersion"))
            {
                MajorProtocolVersion = GetClientFactory().StringToInt(value);
            }
            else if (ErrorUtils.SameText(name, "MinorProtocolVersion"))
            {
                MinorProtocolVersion = GetClientFactory().StringToInt(value);
            }
            else if (ErrorUtils.SameText(name, "MaximumItems"))
            {
                MaximumItems = GetClientFactory().StringToInt(value);
            }
            else if (ErrorUtils.SameText(name, "OffsetItems"))
            {
                OffsetItems = GetClientFactory().StringToInt(value);
            }
            else if (ErrorUtils.SameText(name, "HashAlgorithm"))
            {
                HashAlgorithm = GetClientFactory().DecodeString(value);
            }
            else if (ErrorUtils.SameText(name, "IVCounterNonce"))
            {
                // The decoded bytes are cloned before being stored.
                IvCounterNonce = SBBufferUtils.__Global.CloneArray(GetClientFactory().StringToBytes(value));
            }
            else if (ErrorUtils.SameText(name, "BlockCipherMode"))
            {
                BlockCipherMode = GetClientFactory().DecodeString(value);
            }
            else if (ErrorUtils.SameText(name, "TagLength"))
            {
                TagLength = GetClientFactory().StringToInt(value);
            }
            else if (ErrorUtils.SameText(name, "PaddingMethod"))
            {
                PaddingMethod = GetClientFactory().DecodeString(value);
            }
            else if (ErrorUtils.SameText(name, "RandomIV"))
            {
                // RandomIV goes through SetRandomIv so that HasRandomIv is set as well.
                self.SetRandomIv(GetClientFactory().StringToBool(value));
            }
            else if (ErrorUtils.SameText(name, "Curve"))
            {
                Curve = GetClientFactory().DecodeString(value);
            }
            else if (ErrorUtils.SameText(name, "BlockSize"))
            {
                BlockSize = GetClientFactory().StringToInt(value);
            }
            else if (ErrorUtils.SameText(name, "TempPath"))
            {
                TempPath = GetClientFactory().DecodeString(value);
            }
            else
            {
                base.SetSetting(name, value);
            }

        }

        /// <summary>
        /// Creates the transport and client, routes transport replies to HandleTransportResponse
        /// and each client completion event to its callback, then sets defaults: host localhost,
        /// port 5696, TTLV encoding, user anonymous, protocol version 1.3, SHA1 hashing and no
        /// chunking.
        /// </summary>
        public KmipClient(object owner, object context) : base(owner, context)
        {

            KmipClient self = this;
            // EventSink stays null when the owner does not implement ITlsEvents.
            if (owner is ITlsEvents)
            {
                EventSink = (ITlsEvents)owner;
            }

            FTransport = new TElKMIPHTTPTransport();
            // The handlers are attached before any action can run, since results reach fields only
            // through them.
            FTransport.OnGetResponse += new TSBKMIPGetResponseEvent(HandleTransportResponse);
            self.SetupHTTPClientEvents(FTransport.HTTPClient);
            FClient = new TElKMIPClient();
            FClient.OnMessageFailed += new TSBKMIPMessageFailedEvent(tsbKMIPMessageFailedEventCallback);
            FClient.OnCreateObjectCompleted += new TSBKMIPCreateObjectCompletedEvent(tsbKMIPCreateObjectCompletedEventCallback);
            FClient.OnCreateKeyPairCompleted += new TSBKMIPCreateKeyPairCompletedEvent(tsbKMIPCreateKeyPairCompletedEventCallback);
            FClient.OnCertifyCompleted += new TSBKMIPCertifyCompletedEvent(tsbKMIPCertifyCompletedEventCallback);
            FClient.OnRegisterObjectCompleted += new TSBKMIPRegisterObjectCompletedEvent(tsbKMIPRegisterObjectCompletedEventCallback);
            FClient.OnLocateCompleted += new TSBKMIPLocateCompletedEvent(tsbKMIPLocateCompletedEventCallback);
            FClient.OnGetObjectCompleted += new TSBKMIPGetObjectCompletedEvent(tsbKMIPGetObjectCompletedEventCallback);
            FClient.OnGetAttributesCompleted += new TSBKMIPGetAttributesCompletedEvent(tsbKMIPGetAttributesCompletedEventCallback);
            FClient.OnEncryptCompleted += new TSBKMIPEncryptCompletedEvent(tsbKMIPEncryptCompletedEventCallback);
            FClient.OnDecryptCompleted += new TSBKMIPDecryptCompletedEvent(tsbKMIPDecryptCompletedEventCallback);
            FClient.OnSignCompleted += new TSBKMIPSignCompletedEvent(tsbKMIPSignCompletedEventCallback);
            FClient.OnSignatureVerifyCompleted += new TSBKMIPSignatureVerifyCompletedEvent(tsbKMIPSignatureVerifyCompletedEventCallback);
            FClient.OnDestroyObjectCompleted += new TSBKMIPDestroyObjectCompletedEvent(tsbKMIPDestroyObjectCompletedEventCallback);
            HostName = "localhost";
            PortNumber = 5696;
            EncoderKind = 0;
            UserName = "anonymous";
            Password = "";
            InputFilePath = "";
            DataFilePath = "";
            OutputFilePath = "";
            InputStream = null;
            DataStream = null;
            OutputStream = null;
            LockedCertificate = null;
            LockedRequest = null;
            LastError = "";
            ResultIds = null;
            OutputData = SBUtils.__Global.EmptyArray();
            CorrelationData = SBUtils.__Global.EmptyArray();
            // 1 is a value the verify callback never assigns, so ValidityIndicator reads 1 until a
            // verify result arrives.
            ValidityState = 1;
            CacheStore = new ObjectCollection();
            IsListing = false;
            MajorProtocolVersion = 1;
            MinorProtocolVersion = 3;
            MaximumItems = 0;
            OffsetItems = 0;
            HashAlgorithm = "SHA1";
            IvCounterNonce = SBUtils.__Global.EmptyArray();
            BlockCipherMode = "";
            TagLength = 0;
            PaddingMethod = "";
            HasRandomIv = false;
            RandomIv = false;
            Curve = "";
            BlockSize = 0;
            TempPath = "";
            ConnectionSettings = new ChainValidityResult();
            TransportSettings = new LoggerInfo();
            SecuritySettings = new TlsOptions();
            Telemetry = new CrlManagerOptions();
            ComponentRegistry.GetInstance().EnsureLoaded();
        }

        /// <summary>
        /// Frees transport, client, cache, settings objects, encoder and pinned copies, then lets
        /// the base class release its own resources last.
        /// </summary>
        public override void ReleaseResources()
        {

            object obj = FTransport;
            ErrorUtils.FreeAndNil(ref obj);
            FTransport = (TElKMIPHTTPTransport)obj;
            obj = FClient;
            ErrorUtils.FreeAndNil(ref obj);
            FClient = (TElKMIPClient)obj;
            obj = CacheStore;
            ErrorUtils.FreeAndNil(ref obj);
            CacheStore = (ObjectCollection)obj;
            obj = ConnectionSettings;
            ErrorUtils.FreeAndNil(ref obj);
            ConnectionSettings = (ChainValidityResult)obj;
            obj = TransportSettings;
            ErrorUtils.FreeAndNil(ref obj);
            TransportSettings = (LoggerInfo)obj;
            obj = SecuritySettings;
            ErrorUtils.FreeAndNil(ref obj);
            SecuritySettings = (TlsOptions)obj;
            obj = Telemetry;
            ErrorUtils.FreeAndNil(ref obj);
            Telemetry = (CrlManagerOptions)obj;
            if (FEncoder != null)
            {
                obj = FEncoder;
                ErrorUtils.FreeAndNil(ref obj);
                FEncoder = (TElKMIPEncoder)obj;
            }

            if (LockedCertificate != null)
            {
                obj = LockedCertificate;
                ErrorUtils.FreeAndNil(ref obj);
                LockedCertificate = (CertificateInfo)obj;
            }

            if (LockedRequest != null)
            {
                obj = LockedRequest;
                ErrorUtils.FreeAndNil(ref obj);
                LockedRequest = (CertificateRequest)obj;
            }

            base.ReleaseResources();
        }

        /// <summary>
        /// Register and unregister pass the shared factory instance to RegisterWith and
        /// UnregisterWith.
        /// </summary>
        public static void RegisterFactory()
        {
            RegisterWith(KmipClient.KmipClientFactory.Instance);
        }

        public static void UnregisterFactory()
        {
            UnregisterWith(KmipClient.KmipClientFactory.Instance);
        }

        /// <summary>
        /// Parses subject as a distinguished-name string, encodes it and asks CertifyInternal for a
        /// certificate, creating a key pair first when keyId is empty; the usage mask comes from
        /// GetCertificateKeyUsage with no certificate.
        /// </summary>
        [ActionAttribute("GenerateCert")]
        public string GenerateCert(string keyId, string keyAlgorithm, string hashAlgorithm, int keyLength, string subject, string id)
        {
            KmipClient self = this;

            TElRelativeDistinguishedName rdn = new TElRelativeDistinguishedName();
            try
            {
                rdn.LoadFromDNString(subject, true);
                return self.CertifyInternal(keyId, keyAlgorithm, hashAlgorithm, keyLength, rdn.SaveToBuffer(), id, SBKMIPCommon.__Global.GetCertificateKeyUsage(null));
            }
            finally
            {
                // The RDN is freed in finally after CertifyInternal has used its encoded bytes,
                // also when an error is raised.
                object obj = rdn;
                ErrorUtils.FreeAndNil(ref obj);
                rdn = (TElRelativeDistinguishedName)obj;
            }

        }

        /// <summary>
        /// Sends the pinned certificate request to the server for certification and returns the new
        /// certificate's identifier; the usage mask is derived from the request and the Id
        /// attribute is attached.
        /// </summary>
        [ActionAttribute("GenerateCertFromRequest")]
        public string GenerateCertFromRequest(string id)
        {

            KmipClient self = this;
            if (LockedRequest == null)
            {
                ErrorUtils.RaiseError(1048578, "This operation requires a certificate request to be pinned");
            }

            self.ApplyConfiguration();
            self.Authenticate();
            TElKMIPTemplateAttribute template = new TElKMIPTemplateAttribute();
            object obj;
            try
            {
                template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateRequesKeyUsage(LockedRequest.NativeRequest));
                template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID), id);
                // The request is certified with an empty identifier, the value 2 and the pinned
                // request's raw bytes.
                FClient.Certify("", 2, LockedRequest.RequestBytes, template, (TElKMIPMessageExtension)null);
                self.SendRequest();
            }
            finally
            {
                obj = template;
                ErrorUtils.FreeAndNil(ref obj);
                template = (TElKMIPTemplateAttribute)obj;
            }

            string result = default(string);
            if (ErrorUtils.IsEmpty(LastError))
            {
                result = ResultIds[0];
            }
            else
            {
                ErrorUtils.RaiseError(20971521, LastError);
            }

            return result;
        }

        /// <summary>
        /// Builds a new certificate modelled on the pinned one: its public-key algorithm, signature
        /// hash, key size, subject and key usage are handed to CertifyInternal, with keyId naming
        /// an existing public key or left empty to generate a pair.
        /// </summary>
        [ActionAttribute("GenerateCertFromPinned")]
        public string GenerateCertFromPinned(string keyId, string id)
        {

            KmipClient self = this;
            if (LockedCertificate == null)
            {
                ErrorUtils.RaiseError(1048578, "The locked certificate is not assigned");
            }

            string result = self.CertifyInternal(keyId, LockedCertificate.PublicKeyAlgorithm, LockedCertificate.SignatureHashName, LockedCertificate.PublicKeySize, LockedCertificate.NativeCertificate.SubjectRDN.SaveToBuffer(), id, SBKMIPCommon.__Global.GetCertificateKeyUsage(LockedCertificate.NativeCertificate));
            return result;
        }

        /// <summary>
        /// Generates a key on the server and returns its identifier. Public-key algorithms produce
        /// a key pair and the private key's identifier is returned; symmetric algorithms produce a
        /// single object.
        /// </summary>
        [ActionAttribute("GenerateKey")]
        public string GenerateKey(string keyAlgorithm, int keyLength, string id)
        {

            KmipClient self = this;
            // The name must map to a public-key or a symmetric algorithm; the public-key mapping
            // is checked first and wins when both match.
            if (global::AlgorithmMapper.PublicKeyAlgorithmFromName(keyAlgorithm) == -1 && global::AlgorithmMapper.SymmetricAlgorithmFromName(keyAlgorithm) == -1)
            {
                ErrorUtils.RaiseError(20971523, "Unsupported key algorithm");
            }

            self.ApplyConfiguration();
            self.Authenticate();
            TElKMIPTemplateAttribute template = new TElKMIPTemplateAttribute();
            int curve;
            object obj;
            try
            {
                template.AddCryptographicUsageMask(911);
                template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID), id);
                if (global::AlgorithmMapper.PublicKeyAlgorithmFromName(keyAlgorithm) != -1)
                {
                    template.AddCryptographicAlgorithm(global::AlgorithmMapper.PublicKeyAlgorithmFromName(keyAlgorithm));
                }
                else
                {
                    template.AddCryptographicAlgorithm(global::AlgorithmMapper.SymmetricAlgorithmFromName(keyAlgorithm));
                }

                curve = global::AlgorithmMapper.CurveFromName(Curve);
                if (curve != -1)
                {
                    template.AddCryptographicDomainParameters(0, curve);
                }

                if (keyLength > 0)
                {
                    template.AddCryptographicLength(keyLength);
                }

                if (global::AlgorithmMapper.PublicKeyAlgorithmFromName(keyAlgorithm) != -1)
                {
                    FClient.CreateKeyPair(template, (TElKMIPTemplateAttribute)null, (TElKMIPTemplateAttribute)null, (TElKMIPMessageExtension)null);
                }
                else
                {
                    // Symmetric keys are created with CreateObject and type code 2, which the
                    // create callback answers with one identifier.
                    FClient.CreateObject(2, template, (TElKMIPMessageExtension)null);
                }

                self.SendRequest();
            }
            finally
            {
                obj = template;
                ErrorUtils.FreeAndNil(ref obj);
                template = (TElKMIPTemplateAttribute)obj;
            }

            string result = default(string);
            if (ErrorUtils.IsEmpty(LastError))
            {
                result = ResultIds[0];
            }
            else
            {
                ErrorUtils.RaiseError(20971521, LastError);
            }

            return result;
        }

        /// <summary>
        /// Loads a certificate from exactly one of InputFile or Input, using password for protected
        /// data, and registers it through RegisterCertificate; returns the certificate's
        /// identifier.
        /// </summary>
        [ActionAttribute("AddCertificate")]
        public string AddCertificate(string password, bool addPrivateKey, string id)
        {

            KmipClient self = this;
            // These three checks, repeated in AddKey, Sign, Verify, Encrypt and Decrypt, require
            // exactly one of path or stream and, for a path, an existing file.
            if (ErrorUtils.IsEmpty(InputFilePath) && InputStream == null)
            {
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !(InputStream == null))
            {
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !File.Exists(InputFilePath))
            {
                ErrorUtils.RaiseError(20971522, "The input file does not exist");
            }

            TElX509Certificate cert = new TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
            try
            {
                int status;
                if (!ErrorUtils.IsEmpty(InputFilePath))
                {
                    status = cert.LoadFromFileAuto(InputFilePath, password);
                }
                else
                {
                    status = cert.LoadFromStreamAuto(InputStream, password, 0);
                }

                // A nonzero load status is raised with the status itself as the error code.
                if (status != 0)
                {
                    ErrorUtils.RaiseError(status, "Failed to load the certificate");
                }

                return self.RegisterCertificate(cert, addPrivateKey, id);
            }
            finally
            {
                // The loaded certificate is freed after registration, also when registration
                // raises.
                object obj = cert;
                ErrorUtils.FreeAndNil(ref obj);
                cert = (TElX509Certificate)obj;
            }

        }

        /// <summary>
        /// Registers the pinned certificate, with its keys as RegisterCertificate decides, without
        /// reading any input.
        /// </summary>
        [ActionAttribute("AddPinned")]
        public string AddPinned(bool addPrivateKey, string id)
        {

            KmipClient self = this;
            if (LockedCertificate == null)
            {
                ErrorUtils.RaiseError(1048578, "This operation requires a certificate to be pinned");
            }

            string result = self.RegisterCertificate(LockedCertificate.NativeCertificate, addPrivateKey, id);
            return result;
        }

        /// <summary>
        /// Reads key bytes from the input and registers them as one key object, choosing the format
        /// by trial: symmetric key, then RSA private and public, DSA private and public, and
        /// finally EC private and public, keeping the first load that succeeds. Load failures are
        /// swallowed so the next format can be tried; if none loads, an invalid-key error is
        /// raised.
        /// </summary>
        [ActionAttribute("AddKey")]
        public string AddKey(string id)
        {

            KmipClient self = this;
            if (ErrorUtils.IsEmpty(InputFilePath) && InputStream == null)
            {
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !(InputStream == null))
            {
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !File.Exists(InputFilePath))
            {
                ErrorUtils.RaiseError(20971522, "The input file does not exist");
            }

            // Configuration runs before the input is read; only Authenticate is called later.
            self.ApplyConfiguration();
            Stream stream;
            byte[] keyData;
            bool loaded;
            TElSymmetricKeyMaterial symmetricKey;
            TElPublicKeyMaterial publicKey;
            TElKMIPObject kmipObject;
            TElKMIPTemplateAttribute template;
            int objectType, curve;
            object obj;
            if (!ErrorUtils.IsEmpty(InputFilePath))
            {
                stream = ErrorLogger.OpenForReading(InputFilePath);
                try
                {
                    keyData = SBStreams.__Global.StreamReadAll(stream);
                }
                finally
                {
                    obj = stream;
                    ErrorUtils.FreeAndNil(ref obj);
                    stream = (Stream)obj;
                }

            }
            else
            {
                // A caller-supplied stream is read but not freed here; its owner keeps it.
                stream = InputStream;
                keyData = SBStreams.__Global.StreamReadAll(stream);
            }

            loaded = false;
            kmipObject = null;
            // objectType starts at 9 and is replaced by 2, 3 or 4 once a format loads; it is sent
            // only when something loaded.
            objectType = 9;
            symmetricKey = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
            try
            {
                try
                {
                    // Example: bytes the symmetric loader rejects throw here, the empty catch
                    // leaves loaded false, and the RSA attempts follow.
                    symmetricKey.Load(keyData, 0, (keyData != null) ? (keyData.Length) : (0));
                    objectType = 2;
                    kmipObject = new TElKMIPSymmetricKeyObject();
                    ((TElKMIPSymmetricKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 1;
                    ((TElKMIPSymmetricKeyObject)((object)kmipObject)).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(symmetricKey.Algorithm);
                    ((TElKMIPSymmetricKeyObject)((object)kmipObject)).KeyBlock.CryptographicLength = symmetricKey.Bits;
                    ((TElKMIPSymmetricKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(symmetricKey.Key);
                    loaded = true;
                }
                catch (Exception)
                {
                }

            }
            finally
            {
                obj = symmetricKey;
                ErrorUtils.FreeAndNil(ref obj);
                symmetricKey = (TElSymmetricKeyMaterial)obj;
            }

            if (!loaded)
            {
                // RSA material is tried as a private key first; on success the raw input bytes are
                // sent as they are rather than a re-encoding.
                publicKey = new TElRSAKeyMaterial();
                try
                {
                    try
                    {
                        publicKey.LoadSecret(keyData, 0, (keyData != null) ? (keyData.Length) : (0));
                        objectType = 4;
                        kmipObject = new TElKMIPPrivateKeyObject();
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 3;
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.CryptographicLength = publicKey.Bits;
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(keyData);
                        loaded = true;
                    }
                    catch (Exception)
                    {
                    }

                    // Each public-key attempt runs only when the private-key attempt of the same
                    // algorithm failed.
                    if (!loaded)
                    {
                        try
                        {
                            publicKey.LoadPublic(keyData, 0, (keyData != null) ? (keyData.Length) : (0));
                            objectType = 3;
                            kmipObject = new TElKMIPPublicKeyObject();
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 3;
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.CryptographicLength = publicKey.Bits;
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(keyData);
                            loaded = true;
                        }
                        catch (Exception)
                        {
                        }

                    }

                }
                finally
                {
                    obj = publicKey;
                    ErrorUtils.FreeAndNil(ref obj);
                    publicKey = (TElPublicKeyMaterial)obj;
                }

            }

            if (!loaded)
            {
                // DSA keys are sent in transparent form built from their P, Q, G and X or Y
                // parameters.
                publicKey = new TElDSAKeyMaterial();
                try
                {
                    try
                    {
                        publicKey.LoadSecret(keyData, 0, (keyData != null) ? (keyData.Length) : (0));
                        objectType = 4;
                        kmipObject = new TElKMIPPrivateKeyObject();
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 8;
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.CryptographicLength = publicKey.Bits;
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPTransparentDSAPrivateKeyValue(((TElDSAKeyMaterial)((object)publicKey)).P, ((TElDSAKeyMaterial)((object)publicKey)).Q, ((TElDSAKeyMaterial)((object)publicKey)).G, ((TElDSAKeyMaterial)((object)publicKey)).X);
                        loaded = true;
                    }
                    catch (Exception)
                    {
                    }

                    if (!loaded)
                    {
                        try
                        {
                            publicKey.LoadPublic(keyData, 0, (keyData != null) ? (keyData.Length) : (0));
                            objectType = 3;
                            kmipObject = new TElKMIPPublicKeyObject();
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 9;
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.CryptographicLength = publicKey.Bits;
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPTransparentDSAPublicKeyValue(((TElDSAKeyMaterial)((object)publicKey)).P, ((TElDSAKeyMaterial)((object)publicKey)).Q, ((TElDSAKeyMaterial)((object)publicKey)).G, ((TElDSAKeyMaterial)((object)publicKey)).Y);
                            loaded = true;
                        }
                        catch (Exception)
                        {
                        }

                    }

                }
                finally
                {
                    obj = publicKey;
                    ErrorUtils.FreeAndNil(ref obj);
                    publicKey = (TElPublicKeyMaterial)obj;
                }

            }

            if (!loaded)
            {
                publicKey = new TElECKeyMaterial();
                try
                {
                    // The Curve setting, when it maps to a known curve, is set on the EC material
                    // before loading; the key's curve and its D or Q value are then sent in
                    // transparent form.
                    curve = global::AlgorithmMapper.CurveFromName(Curve);
                    if (curve != -1)
                    {
                        ((TElECKeyMaterial)((object)publicKey)).Curve = SBKMIPCommon.__Global.EllipticCurveFromKMIP(curve);
                    }

                    try
                    {
                        publicKey.LoadSecret(keyData, 0, (keyData != null) ? (keyData.Length) : (0));
                        objectType = 4;
                        kmipObject = new TElKMIPPrivateKeyObject();
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 20;
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.CryptographicLength = publicKey.Bits;
                        ((TElKMIPPrivateKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPTransparentECPrivateKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve(((TElECKeyMaterial)((object)publicKey)).Curve), ((TElECKeyMaterial)((object)publicKey)).D);
                        loaded = true;
                    }
                    catch (Exception)
                    {
                    }

                    if (!loaded)
                    {
                        try
                        {
                            publicKey.LoadPublic(keyData, 0, (keyData != null) ? (keyData.Length) : (0));
                            objectType = 3;
                            kmipObject = new TElKMIPPublicKeyObject();
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyFormatType = 21;
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.CryptographicLength = publicKey.Bits;
                            ((TElKMIPPublicKeyObject)((object)kmipObject)).KeyBlock.KeyValue = new TElKMIPTransparentECPublicKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve(((TElECKeyMaterial)((object)publicKey)).Curve), ((TElECKeyMaterial)((object)publicKey)).Q);
                            loaded = true;
                        }
                        catch (Exception)
                        {
                        }

                    }

                }
                finally
                {
                    obj = publicKey;
                    ErrorUtils.FreeAndNil(ref obj);
                    publicKey = (TElPublicKeyMaterial)obj;
                }

            }

            string result = default(string);
            // The key object built by the successful attempt is registered with the fixed key
            // usage mask and the Id attribute.
            if (loaded)
            {
                self.Authenticate();
                template = new TElKMIPTemplateAttribute();
                try
                {
                    template.AddCryptographicUsageMask(911);
                    template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID), id);
                    FClient.RegisterObject(objectType, kmipObject, template, null);
                    self.SendRequest();
                }
                finally
                {
                    obj = template;
                    ErrorUtils.FreeAndNil(ref obj);
                    template = (TElKMIPTemplateAttribute)obj;
                }

                if (ErrorUtils.IsEmpty(LastError))
                {
                    result = ResultIds[0];
                }
                else
                {
                    ErrorUtils.RaiseError(20971521, LastError);
                }

            }
            else
            {
                ErrorUtils.RaiseError(20971524, "Invalid key");
            }

            return result;
        }

        /// <summary>
        /// Destroys an object on the server. It first reads State and Deactivation Date; when State
        /// is 2 it sets the deactivation date to one minute before now, modifying the attribute if
        /// present or adding it otherwise, and only then sends the destroy request. Each step is
        /// its own request and any failure raises.
        /// </summary>
        [ActionAttribute("Remove")]
        public void Remove(string uniqueId)
        {

            KmipClient self = this;
            string[] names = null;
            // An empty identifier raises before any request is sent.
            if (ErrorUtils.IsEmpty(uniqueId))
            {
                ErrorUtils.RaiseError(1048577, "No unique identified specified");
            }

            self.ApplyConfiguration();
            self.Authenticate();
            SBUtils.__Global.SetLength(ref names, 2);
            names[0] = "State";
            names[1] = "Deactivation Date";
            FClient.GetAttributes(uniqueId, names, null);
            self.SendRequest();
            if (!ErrorUtils.IsEmpty(LastError))
            {
                ErrorUtils.RaiseError(20971521, LastError);
            }

            // ObjectState and HasDeactivationDate were just set by the get-attributes callback for
            // this object.
            if (ObjectState == 2)
            {
                self.ApplyConfiguration();
                self.Authenticate();
                // Subtracting a minute gives a date that is already in the past when the request
                // is sent.
                TElKMIPAttribute attribute = new TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeAddMinutes(SBDateUtils.__Global.DateTimeNow(), -1));
                try
                {
                    if (HasDeactivationDate)
                    {
                        FClient.ModifyAttribute(attribute, uniqueId, null);
                    }
                    else
                    {
                        FClient.AddAttribute(attribute, uniqueId, null);
                    }

                    self.SendRequest();
                }
                finally
                {
                    object obj = attribute;
                    ErrorUtils.FreeAndNil(ref obj);
                    attribute = (TElKMIPAttribute)obj;
                }

                if (!ErrorUtils.IsEmpty(LastError))
                {
                    ErrorUtils.RaiseError(20971521, LastError);
                }

            }

            self.ApplyConfiguration();
            self.Authenticate();
            FClient.DestroyObject(uniqueId, null);
            self.SendRequest();
            if (!ErrorUtils.IsEmpty(LastError))
            {
                ErrorUtils.RaiseError(20971521, LastError);
            }

        }

        /// <summary>
        /// Fills ObjectCache with objects on the server. objectTypes is a bit set: each of the
        /// flags 1, 2, 4 and 8 triggers its own Locate, and a value of zero or less lists
        /// everything in one Locate. Found identifiers are gathered, then their attributes are
        /// fetched in one batch and turned into cache entries by the get-attributes callback.
        /// </summary>
        [ActionAttribute("GetList")]
        public void GetList(int objectTypes)
        {

            KmipClient self = this;
            int index;
            TElStringList ids;
            string[] names = null;
            // The cache is cleared first, so a failed call leaves it empty rather than holding the
            // previous list.
            CacheStore.Clear();
            self.ApplyConfiguration();
            ids = new TElStringList();
            try
            {
                int last;
                // Example: objectTypes 5 has flags 1 and 4 set, so two Locate requests go out for
                // type codes 1 and 3 and their identifiers are added in that order.
                if (objectTypes > 0)
                {
                    if ((objectTypes & 1) != 0)
                    {
                        self.LocateObjects(1);
                        if (ErrorUtils.IsEmpty(LastError))
                        {
                            // ResultIds is copied at once because the next LocateObjects call
                            // overwrites it; a null array counts as empty.
                            string[] found = ResultIds;
                            last = ((found != null) ? (found.Length) : (0)) - 1;
                            for (index = 0; index <= last; index++) ids.Add(ResultIds[index]);
                        }
                        else
                        {
                            ErrorUtils.RaiseError(20971521, LastError);
                        }

                    }

                    if ((objectTypes & 2) != 0)
                    {
                        self.LocateObjects(2);
                        if (ErrorUtils.IsEmpty(LastError))
                        {
                            string[] found = ResultIds;
                            last = ((found != null) ? (found.Length) : (0)) - 1;
                            for (index = 0; index <= last; index++) ids.Add(ResultIds[index]);
                        }
                        else
                        {
                            ErrorUtils.RaiseError(20971521, LastError);
                        }

                    }

                    if ((objectTypes & 4) != 0)
                    {
                        self.LocateObjects(4);
                        if (ErrorUtils.IsEmpty(LastError))
                        {
                            string[] found = ResultIds;
                            last = ((found != null) ? (found.Length) : (0)) - 1;
                            for (index = 0; index <= last; index++) ids.Add(ResultIds[index]);
                        }
                        else
                        {
                            ErrorUtils.RaiseError(20971521, LastError);
                        }

                    }

                    if ((objectTypes & 8) != 0)
                    {
                        self.LocateObjects(8);
                        if (ErrorUtils.IsEmpty(LastError))
                        {
                            string[] found = ResultIds;
                            last = ((found != null) ? (found.Length) : (0)) - 1;
                            for (index = 0; index <= last; index++) ids.Add(ResultIds[index]);
                        }
                        else
                        {
                            ErrorUtils.RaiseError(20971521, LastError);
                        }

                    }

                }
                else
                {
                    self.LocateObjects(0);
                    if (ErrorUtils.IsEmpty(LastError))
                    {
                        string[] found = ResultIds;
                        last = ((found != null) ? (found.Length) : (0)) - 1;
                        for (index = 0; index <= last; index++) ids.Add(ResultIds[index]);
                    }
                    else
                    {
                        ErrorUtils.RaiseError(20971521, LastError);
                    }

                }

                // With no identifiers found, no attribute request is sent and the cache stays
                // empty.
                if (ids.Count > 0)
                {
                    // IsListing makes the get-attributes callback add entries; the finally resets
                    // it even on error, so later attribute queries leave the cache alone.
                    IsListing = true;
                    try
                    {
                        // The five requested attributes supply the type, signature algorithm,
                        // cryptographic algorithm, length and Id tag each cache entry is built
                        // from.
                        names = ErrorUtils.ResizeArray(names, 5);
                        names[0] = "Object Type";
                        names[1] = "Digital Signature Algorithm";
                        names[2] = "Cryptographic Algorithm";
                        names[3] = "Cryptographic Length";
                        names[4] = SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID);
                        // One Authenticate followed by a GetAttributes per identifier puts all
                        // queries in a single batch sent by one SendRequest; each response item
                        // triggers the callback once.
                        self.Authenticate();
                        last = ids.Count - 1;
                        for (index = 0; index <= last; index++) FClient.GetAttributes(ids[index], names, null);
                        self.SendRequest();
                        if (!ErrorUtils.IsEmpty(LastError))
                        {
                            ErrorUtils.RaiseError(20971521, LastError);
                        }

                    }
                    finally
                    {
                        IsListing = false;
                    }

                }

            }
            finally
            {
                object obj = ids;
                ErrorUtils.FreeAndNil(ref obj);
                ids = (TElStringList)obj;
            }

        }

        /// <summary>
        /// Signs the input with the key named by uniqueId and writes the signature to OutputFile or
        /// Output. With BlockSize above zero the data goes in chunks, each in its own request,
        /// carrying the previous correlation value and first and last markers; otherwise it goes in
        /// one request.
        /// </summary>
        [ActionAttribute("Sign")]
        public void Sign(string uniqueId)
        {

            KmipClient self = this;
            if (ErrorUtils.IsEmpty(uniqueId))
            {
                ErrorUtils.RaiseError(1048577, "No unique identified specified");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) && InputStream == null)
            {
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !(InputStream == null))
            {
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !File.Exists(InputFilePath))
            {
                ErrorUtils.RaiseError(20971522, "The input file does not exist");
            }

            // The output also needs exactly one of path or stream; no existence check applies to
            // it.
            if (ErrorUtils.IsEmpty(OutputFilePath) && OutputStream == null)
            {
                ErrorUtils.RaiseError(1048578, "Neither output filename nor output stream have been provided");
            }

            if (ErrorUtils.IsEmpty(OutputFilePath) == false && !(OutputStream == null))
            {
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            }

            int offset, chunkSize;
            Stream input, output;
            byte[] data;
            TElKMIPCryptographicParameters parameters;
            bool isFirst, isLast;
            object obj;
            if (!ErrorUtils.IsEmpty(InputFilePath))
            {
                input = ErrorLogger.OpenForReading(InputFilePath);
                try
                {
                    data = SBStreams.__Global.StreamReadAll(input);
                }
                finally
                {
                    obj = input;
                    ErrorUtils.FreeAndNil(ref obj);
                    input = (Stream)obj;
                }

            }
            else
            {
                input = InputStream;
                data = SBStreams.__Global.StreamReadAll(input);
            }

            self.ApplyConfiguration();
            // Output and correlation state are reset so nothing from an earlier operation leaks
            // into this one.
            OutputData = SBUtils.__Global.EmptyArray();
            CorrelationData = SBUtils.__Global.EmptyArray();
            offset = 0;
            // The do-while sends at least one request, so empty input still produces one Sign call
            // with zero bytes and then stops, since offset 0 already reaches length 0.
            do
            {
                isFirst = false;
                isLast = false;
                chunkSize = (data != null) ? (data.Length) : (0);
                // isFirst is set only on the opening chunk of input longer than BlockSize, and
                // isLast only on a later chunk that reaches the end; input no longer than one
                // block goes in a single request with both false. Example: 25 bytes with BlockSize
                // 10 give chunks of 10, 10 and 5, flagged first, neither and last.
                if (BlockSize > 0 && offset == 0 && BlockSize < chunkSize)
                {
                    isFirst = true;
                }

                if (BlockSize > 0 && offset != 0 && offset + BlockSize >= chunkSize)
                {
                    isLast = true;
                }

                // Each chunk starts its own batch, so every chunk is a separate request.
                self.Authenticate();
                parameters = new TElKMIPCryptographicParameters();
                try
                {
                    try
                    {
                        // The HashAlgorithm setting is mapped twice, to a library hash and then to
                        // a KMIP hash code.
                        parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(AlgorithmMapper.GetHashAlgorithm(HashAlgorithm));
                        if (BlockSize > 0)
                        {
                            // The final chunk is clipped to the bytes remaining.
                            chunkSize = (int)SBUtils.__Global.Min((long)BlockSize, (long)(((data != null) ? (data.Length) : (0)) - offset));
                            FClient.Sign(uniqueId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, chunkSize), CorrelationData, isFirst, isLast, null);
                        }
                        else
                        {
                            FClient.Sign(uniqueId, parameters, data, CorrelationData, isFirst, isLast, null);
                        }

                        // offset advances before SendRequest, so the exit test sees the new
                        // position together with any LastError set by the send.
                        offset += chunkSize;
                        self.SendRequest();
                    }
                    catch (Exception ex)
                    {
                        // An exception while queuing stops the loop; break still runs the finally
                        // that frees the parameters.
                        LastError = ex.Message;
                        break;
                    }

                }
                finally
                {
                    obj = parameters;
                    ErrorUtils.FreeAndNil(ref obj);
                    parameters = (TElKMIPCryptographicParameters)obj;
                }

            } while (!(offset >= ((data != null) ? (data.Length) : (0)) || !ErrorUtils.IsEmpty(LastError)));
            if (ErrorUtils.IsEmpty(LastError))
            {
                // The result is written once after all chunks; a file is created and closed here,
                // while a supplied stream is written but left open for its owner.
                if (!ErrorUtils.IsEmpty(OutputFilePath))
                {
                    output = ErrorLogger.CreateForWriting(OutputFilePath);
                    try
                    {
                        SBStreams.__Global.StreamWrite(output, OutputData);
                    }
                    finally
                    {
                        obj = output;
                        ErrorUtils.FreeAndNil(ref obj);
                        output = (Stream)obj;
                    }

                }
                else
                {
                    output = OutputStream;
                    try
                    {
                        SBStreams.__Global.StreamWrite(output, OutputData);
                    }
                    finally
                    {
                    }

                }

            }
            else
            {
                ErrorUtils.RaiseError(20971521, LastError);
            }

        }

        /// <summary>
        /// Checks a signature held in the input against data from DataFile or Data using the key
        /// named by uniqueId; the verdict arrives through the verify callback in ValidityIndicator.
        /// There is no chunking: both are read whole and sent in one request.
        /// </summary>
        [ActionAttribute("Verify")]
        public void Verify(string uniqueId)
        {

            KmipClient self = this;
            if (ErrorUtils.IsEmpty(uniqueId))
            {
                ErrorUtils.RaiseError(1048577, "No unique identified specified");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) && InputStream == null)
            {
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !(InputStream == null))
            {
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !File.Exists(InputFilePath))
            {
                ErrorUtils.RaiseError(20971522, "The input file does not exist");
            }

            // The signed data has its own source, with the same exactly-one rule as the input.
            if (ErrorUtils.IsEmpty(DataFilePath) && DataStream == null)
            {
                ErrorUtils.RaiseError(1048578, "Neither data filename nor a data stream have been provided");
            }

            if (ErrorUtils.IsEmpty(DataFilePath) == false && !(DataStream == null))
            {
                ErrorUtils.RaiseError(1048578, "Either data filename or data stream should be specified, but not both");
            }

            if (ErrorUtils.IsEmpty(DataFilePath) == false && !File.Exists(DataFilePath))
            {
                ErrorUtils.RaiseError(20971522, "Data file does not exist");
            }

            // ValidityState goes back to 1 so a verdict from an earlier call does not survive a
            // failed one.
            ValidityState = 1;
            OutputData = SBUtils.__Global.EmptyArray();
            CorrelationData = SBUtils.__Global.EmptyArray();
            Stream dataStream, signatureStream;
            byte[] data, signature;
            TElKMIPCryptographicParameters parameters;
            object obj;
            if (!ErrorUtils.IsEmpty(InputFilePath))
            {
                signatureStream = ErrorLogger.OpenForReading(InputFilePath);
                try
                {
                    signature = SBStreams.__Global.StreamReadAll(signatureStream);
                }
                finally
                {
                    obj = signatureStream;
                    ErrorUtils.FreeAndNil(ref obj);
                    signatureStream = (Stream)obj;
                }

            }
            else
            {
                signatureStream = InputStream;
                signature = SBStreams.__Global.StreamReadAll(signatureStream);
            }

            if (!ErrorUtils.IsEmpty(DataFilePath))
            {
                dataStream = ErrorLogger.OpenForReading(DataFilePath);
                try
                {
                    data = SBStreams.__Global.StreamReadAll(dataStream);
                }
                finally
                {
                    obj = dataStream;
                    ErrorUtils.FreeAndNil(ref obj);
                    dataStream = (Stream)obj;
                }

            }
            else
            {
                dataStream = DataStream;
                data = SBStreams.__Global.StreamReadAll(dataStream);
            }

            self.ApplyConfiguration();
            self.Authenticate();
            parameters = new TElKMIPCryptographicParameters();
            try
            {
                // The hashing algorithm from the HashAlgorithm setting is the only cryptographic
                // parameter sent.
                parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(AlgorithmMapper.GetHashAlgorithm(HashAlgorithm));
                FClient.SignatureVerify(uniqueId, parameters, data, signature, null, false, false, null);
                self.SendRequest();
            }
            finally
            {
                obj = parameters;
                ErrorUtils.FreeAndNil(ref obj);
                parameters = (TElKMIPCryptographicParameters)obj;
            }

            // An error response sets both LastError and ValidityState 4; raising here reports the
            // message.
            if (!ErrorUtils.IsEmpty(LastError))
            {
                ErrorUtils.RaiseError(20971521, LastError);
            }

        }

        /// <summary>
        /// Encrypts the input with the key named by uniqueId and writes the result to OutputFile or
        /// Output, using the same chunking and first and last flag rules as Sign; each chunk's
        /// output is appended to OutputData by the encrypt callback.
        /// </summary>
        [ActionAttribute("Encrypt")]
        public void Encrypt(string uniqueId)
        {

            KmipClient self = this;
            if (ErrorUtils.IsEmpty(uniqueId))
            {
                ErrorUtils.RaiseError(1048577, "No unique identified specified");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) && InputStream == null)
            {
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !(InputStream == null))
            {
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !File.Exists(InputFilePath))
            {
                ErrorUtils.RaiseError(20971522, "The input file does not exist");
            }

            if (ErrorUtils.IsEmpty(OutputFilePath) && OutputStream == null)
            {
                ErrorUtils.RaiseError(1048578, "Neither output filename nor output stream have been provided");
            }

            if (ErrorUtils.IsEmpty(OutputFilePath) == false && !(OutputStream == null))
            {
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            }

            int offset, chunkSize;
            Stream input, output;
            byte[] data;
            TElKMIPCryptographicParameters parameters;
            bool isFirst, isLast;
            object obj;
            if (!ErrorUtils.IsEmpty(InputFilePath))
            {
                input = ErrorLogger.OpenForReading(InputFilePath);
                try
                {
                    data = SBStreams.__Global.StreamReadAll(input);
                }
                finally
                {
                    obj = input;
                    ErrorUtils.FreeAndNil(ref obj);
                    input = (Stream)obj;
                }

            }
            else
            {
                input = InputStream;
                data = SBStreams.__Global.StreamReadAll(input);
            }

            self.ApplyConfiguration();
            OutputData = SBUtils.__Global.EmptyArray();
            CorrelationData = SBUtils.__Global.EmptyArray();
            offset = 0;
            do
            {
                isFirst = false;
                isLast = false;
                chunkSize = (data != null) ? (data.Length) : (0);
                if (BlockSize > 0 && offset == 0 && BlockSize < chunkSize)
                {
                    isFirst = true;
                }

                if (BlockSize > 0 && offset != 0 && offset + BlockSize >= chunkSize)
                {
                    isLast = true;
                }

                self.Authenticate();
                parameters = new TElKMIPCryptographicParameters();
                try
                {
                    try
                    {
                        // Block mode, padding, tag length and RandomIV are added only when set, so
                        // unset options are absent from the request.
                        if (!ErrorUtils.IsEmpty(BlockCipherMode))
                        {
                            parameters.BlockCipherMode = global::AlgorithmMapper.BlockCipherModeFromName(BlockCipherMode);
                        }

                        if (!ErrorUtils.IsEmpty(PaddingMethod))
                        {
                            parameters.PaddingMethod = global::AlgorithmMapper.PaddingMethodFromName(PaddingMethod);
                        }

                        if (TagLength > 0)
                        {
                            parameters.TagLength = TagLength;
                        }

                        if (HasRandomIv)
                        {
                            parameters.RandomIV = RandomIv;
                        }

                        if (BlockSize > 0)
                        {
                            chunkSize = (int)SBUtils.__Global.Min((long)BlockSize, (long)(((data != null) ? (data.Length) : (0)) - offset));
                            // IvCounterNonce is sent with every chunk alongside the current
                            // correlation value.
                            FClient.Encrypt(uniqueId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, chunkSize), IvCounterNonce, CorrelationData, isFirst, isLast, null);
                        }
                        else
                        {
                            FClient.Encrypt(uniqueId, parameters, data, IvCounterNonce, CorrelationData, isFirst, isLast, null);
                        }

                        offset += chunkSize;
                        self.SendRequest();
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                        break;
                    }

                }
                finally
                {
                    obj = parameters;
                    ErrorUtils.FreeAndNil(ref obj);
                    parameters = (TElKMIPCryptographicParameters)obj;
                }

            } while (!(offset >= ((data != null) ? (data.Length) : (0)) || !ErrorUtils.IsEmpty(LastError)));
            // Output is written only when every chunk succeeded; otherwise the first error raised
            // is reported.
            if (ErrorUtils.IsEmpty(LastError))
            {
                if (!ErrorUtils.IsEmpty(OutputFilePath))
                {
                    output = ErrorLogger.CreateForWriting(OutputFilePath);
                    try
                    {
                        SBStreams.__Global.StreamWrite(output, OutputData);
                    }
                    finally
                    {
                        obj = output;
                        ErrorUtils.FreeAndNil(ref obj);
                        output = (Stream)obj;
                    }

                }
                else
                {
                    output = OutputStream;
                    try
                    {
                        SBStreams.__Global.StreamWrite(output, OutputData);
                    }
                    finally
                    {
                    }

                }

            }
            else
            {
                ErrorUtils.RaiseError(20971521, LastError);
            }

        }

        /// <summary>
        /// Mirrors Encrypt: the same input and output rules, optional parameters and chunking, with
        /// the decrypt callback appending each chunk's output to OutputData.
        /// </summary>
        [ActionAttribute("Decrypt")]
        public void Decrypt(string uniqueId)
        {

            KmipClient self = this;
            if (ErrorUtils.IsEmpty(uniqueId))
            {
                ErrorUtils.RaiseError(1048577, "No unique identified specified");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) && InputStream == null)
            {
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !(InputStream == null))
            {
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            }

            if (ErrorUtils.IsEmpty(InputFilePath) == false && !File.Exists(InputFilePath))
            {
                ErrorUtils.RaiseError(20971522, "The input file does not exist");
            }

            if (ErrorUtils.IsEmpty(OutputFilePath) && OutputStream == null)
            {
                ErrorUtils.RaiseError(1048578, "Neither output filename nor output stream have been provided");
            }

            if (ErrorUtils.IsEmpty(OutputFilePath) == false && !(OutputStream == null))
            {
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            }

            int offset, chunkSize;
            Stream input, output;
            byte[] data;
            TElKMIPCryptographicParameters parameters;
            bool isFirst, isLast;
            object obj;
            if (!ErrorUtils.IsEmpty(InputFilePath))
            {
                input = ErrorLogger.OpenForReading(InputFilePath);
                try
                {
                    data = SBStreams.__Global.StreamReadAll(input);
                }
                finally
                {
                    obj = input;
                    ErrorUtils.FreeAndNil(ref obj);
                    input = (Stream)obj;
                }

            }
            else
            {
                input = InputStream;
                data = SBStreams.__Global.StreamReadAll(input);
            }

            self.ApplyConfiguration();
            OutputData = SBUtils.__Global.EmptyArray();
            CorrelationData = SBUtils.__Global.EmptyArray();
            offset = 0;
            do
            {
                isFirst = false;
                isLast = false;
                chunkSize = (data != null) ? (data.Length) : (0);
                if (BlockSize > 0 && offset == 0 && BlockSize < chunkSize)
                {
                    isFirst = true;
                }

                if (BlockSize > 0 && offset != 0 && offset + BlockSize >= chunkSize)
                {
                    isLast = true;
                }

                self.Authenticate();
                parameters = new TElKMIPCryptographicParameters();
                try
                {
                    try
                    {
                        // Optional parameters follow the same only-when-set rule as Encrypt.
                        if (!ErrorUtils.IsEmpty(BlockCipherMode))
                        {
                            parameters.BlockCipherMode = global::AlgorithmMapper.BlockCipherModeFromName(BlockCipherMode);
                        }

                        if (!ErrorUtils.IsEmpty(PaddingMethod))
                        {
                            parameters.PaddingMethod = global::AlgorithmMapper.PaddingMethodFromName(PaddingMethod);
                        }

                        if (TagLength > 0)
                        {
                            parameters.TagLength = TagLength;
                        }

                        if (HasRandomIv)
                        {
                            parameters.RandomIV = RandomIv;
                        }

                        if (BlockSize > 0)
                        {
                            chunkSize = (int)SBUtils.__Global.Min((long)BlockSize, (long)(((data != null) ? (data.Length) : (0)) - offset));
                            // Each chunk is a copy of the slice at offset, sent with the nonce and
                            // the correlation value from the previous response.
                            FClient.Decrypt(uniqueId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, chunkSize), IvCounterNonce, CorrelationData, isFirst, isLast, null);
                        }
                        else
                        {
                            FClient.Decrypt(uniqueId, parameters, data, IvCounterNonce, CorrelationData, isFirst, isLast, null);
                        }

                        offset += chunkSize;
                        self.SendRequest();
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                        break;
                    }

                }
                finally
                {
                    obj = parameters;
                    ErrorUtils.FreeAndNil(ref obj);
                    parameters = (TElKMIPCryptographicParameters)obj;
                }

            } while (!(offset >= ((data != null) ? (data.Length) : (0)) || !ErrorUtils.IsEmpty(LastError)));
            if (ErrorUtils.IsEmpty(LastError))
            {
                if (!ErrorUtils.IsEmpty(OutputFilePath))
                {
                    output = ErrorLogger.CreateForWriting(OutputFilePath);
                    try
                    {
                        SBStreams.__Global.StreamWrite(output, OutputData);
                    }
                    finally
                    {
                        obj = output;
                        ErrorUtils.FreeAndNil(ref obj);
                        output = (Stream)obj;
                    }

                }
                else
                {
                    output = OutputStream;
                    try
                    {
                        SBStreams.__Global.StreamWrite(output, OutputData);
                    }
                    finally
                    {
                    }

                }

            }
            else
            {
                ErrorUtils.RaiseError(20971521, LastError);
            }

        }

        /// <summary>
        /// The public properties are thin wrappers over the Get and Set methods above, so setters
        /// keep their rules, such as the encoder range check.
        /// </summary>
        public string Host
        {
            get
            {
                KmipClient self = this;
                return self.GetHostName();
            }

            set
            {
                KmipClient self = this;
                self.SetHostName(value);
            }

        }

        public int Port
        {
            get
            {
                KmipClient self = this;
                return self.GetPort();
            }

            set
            {
                KmipClient self = this;
                self.SetPort(value);
            }

        }

        public string Login
        {
            get
            {
                KmipClient self = this;
                return self.GetUserName();
            }

            set
            {
                KmipClient self = this;
                self.SetUserName(value);
            }

        }

        public string Secret
        {
            get
            {
                KmipClient self = this;
                return self.GetPassword();
            }

            set
            {
                KmipClient self = this;
                self.SetPassword(value);
            }

        }

        /// <summary>
        /// Exposed under the element name KMIPEncoderType; values outside 0 to 2 raise through
        /// SetEncoderKind.
        /// </summary>
        [ElementNameAttribute("KMIPEncoderType")]
        public int EncoderType
        {
            get
            {
                KmipClient self = this;
                return self.GetEncoderKind();
            }

            set
            {
                KmipClient self = this;
                self.SetEncoderKind(value);
            }

        }

        public string InputFile
        {
            get
            {
                KmipClient self = this;
                return self.GetInputFilePath();
            }

            set
            {
                KmipClient self = this;
                self.SetInputFilePath(value);
            }

        }

        public string DataFile
        {
            get
            {
                KmipClient self = this;
                return self.GetDataFilePath();
            }

            set
            {
                KmipClient self = this;
                self.SetDataFilePath(value);
            }

        }

        public string OutputFile
        {
            get
            {
                KmipClient self = this;
                return self.GetOutputFilePath();
            }

            set
            {
                KmipClient self = this;
                self.SetOutputFilePath(value);
            }

        }

        public Stream Input
        {
            get
            {
                KmipClient self = this;
                return self.GetInputStream();
            }

            set
            {
                KmipClient self = this;
                self.SetInputStream(value);
            }

        }

        public Stream Data
        {
            get
            {
                KmipClient self = this;
                return self.GetDataStream();
            }

            set
            {
                KmipClient self = this;
                self.SetDataStream(value);
            }

        }

        public Stream Output
        {
            get
            {
                KmipClient self = this;
                return self.GetOutputStream();
            }

            set
            {
                KmipClient self = this;
                self.SetOutputStream(value);
            }

        }

        /// <summary>
        /// Assigning stores a component-owned copy, as SetLockedCertificate describes.
        /// </summary>
        public CertificateInfo PinnedCertificate
        {
            get
            {
                KmipClient self = this;
                return self.GetLockedCertificate();
            }

            set
            {
                KmipClient self = this;
                self.SetLockedCertificate(value);
            }

        }

        public CertificateRequest PinnedRequest
        {
            get
            {
                KmipClient self = this;
                return self.GetLockedRequest();
            }

            set
            {
                KmipClient self = this;
                self.SetLockedRequest(value);
            }

        }

        /// <summary>
        /// Read-only; rebuilt by each GetList call.
        /// </summary>
        public ObjectCollection ObjectCache
        {
            get
            {
                KmipClient self = this;
                return self.GetCacheStore();
            }
        }

        /// <summary>
        /// Read-only result of the last Verify.
        /// </summary>
        public int ValidityIndicator
        {
            get
            {
                KmipClient self = this;
                return self.GetValidityState();
            }
        }

        public CertificateCollection ActiveSession
        {
            get
            {
                KmipClient self = this;
                return self.GetSession();
            }

            set
            {
                KmipClient self = this;
                self.SetSession(value);
            }

        }

        public CertificateCollection PendingSession
        {
            get
            {
                KmipClient self = this;
                return self.GetPendingSession();
            }
        }

        /// <summary>
        /// All value conversions in GetSetting and SetSetting go through this single factory
        /// instance.
        /// </summary>
        public override ComponentHost.ValueConverter GetClientFactory()
        {
            return KmipClient.KmipClientFactory.Instance;
        }

        /// <summary>
        /// Registration and unregistration delegate to the component registry on ComponentFactory.
        /// </summary>
        public static void RegisterWith(ComponentHost.ValueConverter factory)
        {
            ComponentBase.ComponentFactory.Registry.RegisterComponent();
        }

        public static void UnregisterWith(ComponentHost.ValueConverter factory)
        {
            ComponentBase.ComponentFactory.Registry.UnregisterComponent();
        }

        /// <summary>
        /// Factory that creates KmipClient components; one Instance is built in the static
        /// constructor, and its register methods route back to KmipClient.RegisterWith and
        /// UnregisterWith.
        /// </summary>
        public class KmipClientFactory : ComponentBase.ComponentFactory
        {
            public new readonly static KmipClient.KmipClientFactory Instance;
            protected internal KmipClientFactory()
            {
            }

            static KmipClientFactory()
            {
                Instance = new KmipClient.KmipClientFactory();
            }

            public override Type GetComponentType()
            {
                return typeof(KmipClient);
            }

            /// <summary>
            /// Creates a new client with the given owner and context; the owner becomes EventSink
            /// when it implements ITlsEvents.
            /// </summary>
            public override object CreateComponent(object owner, object context)
            {
                return new KmipClient(owner, context);
            }

            public override void RegisterComponent()
            {
                KmipClient.RegisterWith(this);
            }

            public override void UnregisterComponent()
            {
                KmipClient.UnregisterWith(this);
            }

        }

    }
}
