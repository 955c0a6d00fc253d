/*
 * Builds and signs SOAP messages. When the J setting on eqd is 1 it uses a WS-Security handler
 * that writes into a security header; for any other J it uses a plain SOAP signature handler. The
 * Sign, SignExternal and SignAsyncBegin entry points (G, n, R) all go through SignInternal.
 * SignInternal creates the handler, prepares the header and an optional wsu timestamp, adds
 * references, and then signs locally, with HMAC, or by starting an async request. The handler's
 * prepare, before-sign and after-sign events call back into this class to format output, adjust
 * token references and run overridable hooks. SignAsyncEnd and ExtractAsyncData later parse an
 * async reply to finish gbn's last signature or read its extra data. Events go to emr when it is
 * set, otherwise to owner.
 */
using sbx240F;

using System;

namespace velsaNo
{
    /// <summary>
    /// Most fields below configure the WS-Security header, the wsu timestamp and the token types
    /// used by SignInternal and the event handlers; ResetDefaults sets every one of them except
    /// owner.
    /// </summary>
    [aU("SOAPQuickSigner", 921, "")]
    public class JkU : JMa
    {
        // Fields
        protected JMz owner;

        /// <summary>
        /// Passed to every WS-Security Sign and InitiateAsyncSign call, and exposed as an integer
        /// from 0 to 4 through Y, b and ac_.
        /// </summary>
        protected SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate embedCertificateMethod;

        /// <summary>
        /// ResetDefaults sets -1, which never passes the range check in SignInternal, so no
        /// existing header is picked by index.
        /// </summary>
        protected int securityHeaderIndex;

        /// <summary>
        /// Copied into the chosen security header's MustUnderstand only when aT.a reports false for
        /// it.
        /// </summary>
        protected string securityHeaderMustUnderstand;

        /// <summary>
        /// XML fragment that HandleFormatElement parses and inserts, as deep copies, next to the
        /// level-1 Signature element.
        /// </summary>
        protected string prependCustomXML;

        /// <summary>
        /// Any value other than "wsse" makes SignInternal drop the xmlns:wsse attribute on a newly
        /// added header and bind the secext namespace to JiH.FY of this prefix.
        /// </summary>
        protected string wssePrefix;

        /// <summary>
        /// Prefix bound to the wsu utility namespace on the timestamp token element.
        /// </summary>
        protected string wsuPrefix;

        /// <summary>
        /// Written to the timestamp's ID whenever a timestamp is built, even when empty.
        /// </summary>
        protected string wsuTimestampID;

        /// <summary>
        /// A timestamp is built only when aT.a is false for this text or for wsuTimestampExpires;
        /// each text controls only its own child.
        /// </summary>
        protected string wsuTimestampCreated;

        /// <summary>
        /// Expires text, handled with the same parse, shift and fallback rules as
        /// wsuTimestampCreated.
        /// </summary>
        protected string wsuTimestampExpires;

        /// <summary>
        /// Format used when a parsed Created time is written back as XML text.
        /// </summary>
        protected SBXMLUtils.TSBXMLDateTimeFormat wsuTimestampCreatedFormat;

        /// <summary>
        /// Format used when a parsed Expires time is written back as XML text.
        /// </summary>
        protected SBXMLUtils.TSBXMLDateTimeFormat wsuTimestampExpiresFormat;

        /// <summary>
        /// Minutes added to the parsed Created time when createdTimeIsUTC is set; always passed to
        /// the XML formatter as the offset.
        /// </summary>
        protected int createdTimeZoneOffset;

        /// <summary>
        /// Minutes added to the parsed Expires time when expiresTimeIsUTC is set; always passed to
        /// the XML formatter.
        /// </summary>
        protected int expiresTimeZoneOffset;

        /// <summary>
        /// When false, the parsed Created time is formatted without the minute shift.
        /// </summary>
        protected bool createdTimeIsUTC;

        /// <summary>
        /// When false, the parsed Expires time is formatted without the minute shift.
        /// </summary>
        protected bool expiresTimeIsUTC;

        /// <summary>
        /// Applied as TokenType to the first SecurityTokenReference in KeyInfo. S stores a URI for
        /// the short names X509v3, X509PKIPathv1 and PKCS7, and stores any other text as given.
        /// </summary>
        protected string securityTokenReferenceTokenType;

        /// <summary>
        /// Unknown lets SignInternal pick X509v3 for a single certificate or PKCS7 otherwise; any
        /// other value is used as the token type together with the whole certificate storage.
        /// </summary>
        protected SBXMLWSSCore.TSBXMLWSSETokenType binarySecurityTokenType;

        /// <summary>
        /// Set on each SignInternal call so that HandlePrepareSignature, which runs later inside
        /// the handler's signing, can pass it to self.e.
        /// </summary>
        protected bool externalSigning;

        // Methods
        private void ResetDefaults()
        {

            ((JMG)eqd).k = 1;
            ((JMG)eqd).f = 1;
            // Both k and f on eqd are set back to 1 just above; f is the value that K and n
            // expose.
            embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
            // -1 keeps SignInternal from choosing an existing header by index.
            securityHeaderIndex = -1;
            securityHeaderMustUnderstand = "";
            prependCustomXML = "";
            // Namespace declarations on a new header are rewritten only when wssePrefix differs
            // from this default.
            wssePrefix = "wsse";
            wsuPrefix = "wsu";
            wsuTimestampID = "";
            wsuTimestampCreated = "";
            wsuTimestampExpires = "";
            wsuTimestampCreatedFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
            wsuTimestampExpiresFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
            createdTimeZoneOffset = 0;
            expiresTimeZoneOffset = 0;
            createdTimeIsUTC = false;
            expiresTimeIsUTC = false;
            securityTokenReferenceTokenType = "";
            // Unknown makes SignInternal choose the token type from the number of certificates in
            // epx.
            binarySecurityTokenType = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
            externalSigning = false;
        }

        /// <summary>
        /// Keeps ownerObject only when it is a JMz. For any other object, or for null, owner is
        /// left unchanged, and the Fire forwarders use owner only when emr is null.
        /// </summary>
        protected virtual void SetOwner(object ownerObject)
        {

            if (ownerObject is JMz)
                owner = (JMz)ownerObject;
        }

        /// <summary>
        /// Builds a JiU preloaded with eqd.lw(), elb and elc. A settings.J of 2 gives reference.J
        /// 1, a settings.J of 1 gives reference.J 3, and any other J leaves the reference's own
        /// value. W then fills in the URI and ID.
        /// </summary>
        protected JiU CreateReference()
        {

            JMG settings = (JMG)eqd;
            JiU reference = new JiU();
            reference.qy(eqd.lw());
            reference.aq(elb);
            reference.aa(elc);
            if (settings.J == 2)
                reference.J = 1;
            else if (settings.J == 1)
                reference.J = 3;
            return reference;
        }

        /// <summary>
        /// Returns a WS-Security handler when settings.J is 1 and a plain SOAP signature handler
        /// for every other J. Both are created with a null component and take KeyName from
        /// settings.V. SignInternal's later as casts depend on this choice.
        /// </summary>
        protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler CreateSignatureHandler()
        {

            JMG settings = (JMG)eqd;
            SBXMLSOAPSecurity.TElXMLWSSSignatureHandler wssHandler;
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler;

            if (settings.J == 1)
            {
                wssHandler = new SBXMLSOAPSecurity.TElXMLWSSSignatureHandler((SBBaseClasses.TSBComponentBase)null);
                handler = wssHandler;
            }
            else
            {
                SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler soapHandler = new SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler((SBBaseClasses.TSBComponentBase)null);
                handler = soapHandler;
            }
            handler.KeyName = settings.V;
            return handler;
        }

        /// <summary>
        /// Hook that returns the XAdES processor handed to each handler. It returns null in this
        /// class; SignInternal and SignAsyncEnd both call it right after setting OwnXAdESProcessor
        /// to true.
        /// </summary>
        protected virtual SBXMLAdESIntf.TElXAdESSigner CreateXAdESProcessor()
        {

            return null;
        }

        /// <summary>
        /// Hook that runs at the end of HandlePrepareSignature, after the format and resolve events
        /// are attached to signer; empty here.
        /// </summary>
        protected virtual void DoPrepareSignature(SBXMLSig.TElXMLSigner signer)
        {


        }

        /// <summary>
        /// Hook that runs at the end of HandleBeforeSign, after token references and emq's target
        /// node are set; empty here.
        /// </summary>
        protected virtual void DoBeforeSign(SBXMLSig.TElXMLSigner signer)
        {


        }

        /// <summary>
        /// Hook that runs from HandleAfterSign; empty here.
        /// </summary>
        protected virtual void DoAfterSign(SBXMLSig.TElXMLSigner signer)
        {


        }

        /// <summary>
        /// Runs one complete signing pass and returns the async state when asynchronous is true,
        /// otherwise null. Steps: validate settings, create the handler and store it in gbo, add it
        /// to gbn, wire the three handler events, set up the header and timestamp, add references,
        /// then sign or start the async request. self.q in the outer finally receives true only
        /// when the try block finished without an exception.
        /// </summary>
        protected SBDC.TElDCAsyncState SignInternal(bool external, bool asynchronous)
        {

            JkU self = this;
            SBDC.TElDCAsyncState asyncState = null;
            // emy and settings.eqt both receive aT.P(), and gbo is cleared before the new handler
            // is stored in it.
            emy = aT.P();
            JMG settings = (JMG)eqd;
            settings.lC();
            settings.eqt = aT.P();
            gbo = null;

            // Stored in a field because HandlePrepareSignature needs it later, during the
            // handler's signing.
            externalSigning = external;

            // A J of 0 goes to aT.Ed before any handler is built.
            if (settings.J == 0)
                aT.Ed(1048578, "No signature type is specified");

            // The certificate checks apply only to local synchronous signing without settings.c.
            // External signing, async signing and any call with settings.c set skip them. With J
            // of 1, settings.c signs with an HMAC key built from eld.
            if (!externalSigning && !asynchronous && !settings.c)
            {

                // Both epu and the certificate returned by epu.sT() must pass zq.ka, and that
                // certificate must report a private key.
                if (!zq.ka(epu) || !zq.ka(epu.sT()))
                    aT.Ed(1048578, "No signing certificate is provided");

                if (!epu.sT().PrivateKeyExists)
                    aT.Ed(1048581, "The certificate does not have an associated private key");
            }
            // Stays false unless the try block below completes, and is handed to self.q in the
            // outer finally.
            bool succeeded = false;

            self.f();


            try
            {

                // Stored in gbo at once so HandleBeforeSign can tell which handler type is running
                // and find its header.
                SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = self.CreateSignatureHandler();
                gbo = handler;


                try
                {

                    // The handler is added to gbn before the subscriptions below. Those still take
                    // effect because they are attached before any Sign or InitiateAsyncSign call.
                    gbn.AddSignature((SBXMLSOAP.TElXMLSOAPCustomSignatureHandler)handler, true);

                    handler.OnPrepareSignature += new SBXMLSOAP.TSBXMLSOAPPrepareSignatureEvent(this.HandlePrepareSignature);

                    handler.OnBeforeSign += new SBXMLSOAP.TSBXMLSOAPBeforeSignEvent(this.HandleBeforeSign);

                    handler.OnAfterSign += new SBXMLSOAP.TSBXMLSOAPAfterSignEvent(this.HandleAfterSign);
                    int index;

                    // Security header setup applies only to the WS-Security handler.
                    if (handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
                    {

                        // An index from 0 to SecurityHeaderCount-1 reuses that existing header.
                        // For example, with two headers, 1 picks the second, while -1 or 2 leave
                        // the handler's header as it was.
                        if (securityHeaderIndex >= 0 && securityHeaderIndex < gbn.SecurityHeaderCount)
                            ((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).SecurityHeader = gbn.get_SecurityHeaders(securityHeaderIndex);

                        // When zq.ka is false for the handler's header, a new header is appended
                        // to gbn and used. Only such a new header gets the prefix change below.
                        if (zq.ka(((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).SecurityHeader) == false)
                        {

                            index = gbn.AddSecurityHeader();
                            ((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).SecurityHeader = gbn.get_SecurityHeaders(index);

                            // For a prefix such as "s", the default xmlns:wsse declaration is
                            // removed and the secext namespace is bound through JiH.FY(wssePrefix)
                            // instead.
                            if (!SBStrUtils.__Global.StringEquals(wssePrefix, "wsse"))
                            {

                                ((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).SecurityHeader.XMLElement.RemoveAttributeNS("", "xmlns:wsse");
                                SBXMLUtils.__Global.AddPrefixes(((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).SecurityHeader.XMLElement, JiH.FY(wssePrefix), "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
                            }
                        }

                        // MustUnderstand is set on whichever header was chosen, whether existing
                        // or new.
                        if (aT.a(securityHeaderMustUnderstand) == false)
                            (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.HeaderBlock.MustUnderstand = securityHeaderMustUnderstand;
                    }

                    // A wsu timestamp is added only for the WS-Security handler, and only when
                    // Created or Expires text is given. If just one is given, only that child is
                    // created.
                    if (handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler && (aT.a(wsuTimestampCreated) == false || aT.a(wsuTimestampExpires) == false))
                    {

                        SBXMLWSSCore.TElXMLWSUTimestamp timestamp = new SBXMLWSSCore.TElXMLWSUTimestamp();

                        try
                        {

                            (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.AddToken(timestamp);
                            // The wsu prefix is bound on the timestamp element itself, after it
                            // joins the header.
                            SBXMLUtils.__Global.AddPrefixes(timestamp.XMLElement, JiH.FY(wsuPrefix), "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");

                            timestamp.ID = wsuTimestampID;

                            if (aT.a(wsuTimestampCreated) == false)
                            {

                                timestamp.CreateCreated();

                                try
                                {

                                    // aT.e turns the configured text into a DateTime. If that or
                                    // the formatting throws, the catch writes the configured text
                                    // unchanged.
                                    System.DateTime time = aT.e(wsuTimestampCreated);

                                    // With createdTimeIsUTC true and createdTimeZoneOffset 120, a
                                    // parsed 10:00 becomes 12:00 before formatting, and 120 is
                                    // also passed to DateTimeToXMLString. With the flag false,
                                    // 10:00 is formatted as is, with the same offset argument.
                                    if (createdTimeIsUTC)
                                        time = SBDateUtils.__Global.DateTimeAddMinutes(time, createdTimeZoneOffset);
                                    timestamp.Created.Value = SBXMLUtils.__Global.DateTimeToXMLString(time, wsuTimestampCreatedFormat, createdTimeZoneOffset);
                                }
                                catch (System.Exception )
                                {

                                    timestamp.Created.Value = wsuTimestampCreated;
                                }
                            }

                            if (aT.a(wsuTimestampExpires) == false)
                            {

                                timestamp.CreateExpires();

                                try
                                {

                                    // Same parse, shift and fallback rules as Created, using the
                                    // Expires fields.
                                    System.DateTime time = aT.e(wsuTimestampExpires);

                                    if (expiresTimeIsUTC)
                                        time = SBDateUtils.__Global.DateTimeAddMinutes(time, expiresTimeZoneOffset);
                                    timestamp.Expires.Value = SBXMLUtils.__Global.DateTimeToXMLString(time, wsuTimestampExpiresFormat, expiresTimeZoneOffset);
                                }
                                catch (System.Exception )
                                {

                                    timestamp.Expires.Value = wsuTimestampExpires;
                                }
                            }
                        }
                        catch (System.Exception )
                        {

                            // On any failure while building the timestamp, it is passed to aT.j
                            // and the original exception is rethrown unchanged.
                            object obj = timestamp;
                            aT.j(ref obj);
                            timestamp = (SBXMLWSSCore.TElXMLWSUTimestamp)obj;

                            throw;
                        }
                    }

                    // References queued in elf by W, M or P replace the default reference. When
                    // elf is empty, the envelope Body is referenced directly instead.
                    if (elf.get_Count() > 0)
                    {

                        string signatureNamespace;

                        if (settings.J == 1)
                            signatureNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
                        else
                            signatureNamespace = "http://schemas.xmlsoap.org/soap/security/2000-12";
                        // Binds the prefix soap_cur_ver to the envelope's own namespace URI, so
                        // the path built by P resolves for whatever namespace gbn's envelope uses.
                        // The finally removes emk's last entry whether JiH.y returns or throws.
                        emk.h(new JVa("soap_cur_ver", gbn.Envelope.NamespaceURI));

                        try
                        {

                            // JiH.y is given the queued elf list, the handler's References
                            // collection, and the namespace chosen above.
                            JiH.y(elf, handler.References, eme, aT.P(), emk, "", signatureNamespace, "");
                        }
                        finally
                        {

                            emk.RemoveAt(emk.get_Count() - 1);
                        }
                    }
                    else
                    {

                        // Default case: a single reference to the envelope Body, with its digest
                        // method derived from the same settings.lw() value that CreateReference
                        // uses for queued references.
                        index = handler.AddReference((SBXMLCore.TElXMLCustomElement)gbn.Envelope.Body, true);

                        handler.References[index].DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(JfV.kj(settings.lw()));
                    }
                    self.qq(true);
                    handler.OwnXAdESProcessor = true;

                    // Subclasses can supply a XAdES processor here, and the handler is marked as
                    // owning it.
                    handler.XAdESProcessor = CreateXAdESProcessor();

                    // With ems as set in the constructor, the handler is published under the name
                    // "SOAPSigner.BeforeSign.SignatureHandler".
                    self.U(0, (ems + ".BeforeSign.SignatureHandler"), (object)handler);

                    try
                    {

                        if (asynchronous)
                        {

                            // Only asmPKCS1 is possible: an epy.PI() other than 0 goes to aT.Ed
                            // with "Unsupported async sign method".
                            SBDC.TSBDCAsyncSignMethod asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;

                            if (epy.PI() == 0)
                                asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                            else
                                aT.Ed(1048578, "Unsupported async sign method");
                            
                            // The request signer and the parameters exist only for this call; both
                            // are passed to aT.j in the finally whether or not initiation
                            // succeeds.
                            SBDCSec.TElDCClientPSKRequestSignatureHandler requestSigner = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                            
                            SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();

                            try
                            {

                                // A null or empty epy.fac adds nothing; otherwise it is added as a
                                // UTF-8 parameter under the fixed name on the next lines.
                                string extraParams = epy.fac;
                                int length;

                                if (extraParams != null)
                                    length = extraParams.Length;
                                else
                                    length = 0;

                                if (length > 0)
                                    parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(epy.fac), 0);
                                // The request authenticates with epy.h() and epy.G() as key ID and
                                // secret and asks for the certificate chain. It carries epy.PO()
                                // as DocumentID, the same value SignAsyncEnd and ExtractAsyncData
                                // pass to Jfi.L.
                                requestSigner.KeyID = epy.h();
                                requestSigner.KeySecret = epy.G();
                                parameters.AsyncSignMethod = asyncMethod;
                                parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                                parameters.SecurityParameters.SignatureHandler = requestSigner;
                                parameters.SecurityParameters.UseAuthenticatedRequests = true;
                                parameters.SecurityParameters.HashAlgorithm = epy.faa;
                                parameters.PublicKeyAlgorithm = epy.fab;
                                parameters.DocumentID = epy.PO();

                                // The token choice mirrors the synchronous path. With
                                // binarySecurityTokenType Unknown, exactly one certificate in epx
                                // gives X509v3 for epx[0], and any other count, such as 0 or 3,
                                // gives PKCS7 over the whole storage. A set type is used as is,
                                // with the whole storage.
                                if (settings.J == 1)
                                {

                                    if (binarySecurityTokenType == SBXMLWSSCore.TSBXMLWSSETokenType.Unknown)
                                        if (epx.Count == 1)
                                            asyncState = (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(parameters, epx[0], embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, settings.gbm, SBStrUtils.__Global.StrToUTF8(epy.PP()));
                                        else
                                            asyncState = (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(parameters, (SBCustomCertStorage.TElCustomCertStorage)epx, embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, settings.gbm, SBStrUtils.__Global.StrToUTF8(epy.PP()));
                                    else
                                        asyncState = (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(parameters, (SBCustomCertStorage.TElCustomCertStorage)epx, embedCertificateMethod, binarySecurityTokenType, settings.gbm, SBStrUtils.__Global.StrToUTF8(epy.PP()));
                                }
                                else
                                    asyncState = (handler as SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler).InitiateAsyncSign(parameters, (SBCustomCertStorage.TElCustomCertStorage)epx, emm, l, emn, SBStrUtils.__Global.StrToUTF8(epy.PP()));
                            }
                            finally
                            {

                                object obj = parameters;
                                aT.j(ref obj);
                                parameters = (SBDCSec.TElDCParameters)obj;

                                obj = requestSigner;
                                aT.j(ref obj);
                                requestSigner = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
                            }
                        }
                        else if (settings.J == 1)
                        {

                            // The HMAC path is taken only with the WS-Security handler and
                            // settings.c set. It uses key bytes from eld rather than a
                            // certificate, which is why the certificate checks were skipped.
                            if (settings.c)
                            {

                                SBXMLSec.TElXMLKeyInfoHMACData hmacKeyData = new SBXMLSec.TElXMLKeyInfoHMACData(true);

                                hmacKeyData.Key.Key = SBBufferUtils.__Global.CloneArray(eld);

                                try
                                {

                                    (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign((SBXMLSec.TElXMLKeyInfoData)hmacKeyData, (short)3, false);
                                }
                                finally
                                {

                                    // The HMAC key data is passed to aT.j after Sign returns or
                                    // throws.
                                    object obj = hmacKeyData;
                                    aT.j(ref obj);
                                    hmacKeyData = (SBXMLSec.TElXMLKeyInfoHMACData)obj;
                                }
                            }
                            else
                            if (binarySecurityTokenType == SBXMLWSSCore.TSBXMLWSSETokenType.Unknown)
                                if (epx.Count == 1)
                                    (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign(epx[0], embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, settings.gbm);
                                else
                                    (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign((SBCustomCertStorage.TElCustomCertStorage)epx, embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, settings.gbm);
                            else
                                (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign((SBCustomCertStorage.TElCustomCertStorage)epx, embedCertificateMethod, binarySecurityTokenType, settings.gbm);
                        }
                        else
                            (handler as SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler).Sign((SBCustomCertStorage.TElCustomCertStorage)epx, emm, l, emn);
                    }
                    catch (System.Exception ex)
                    {

                        // Any exception from signing is passed to zq.Ep with the message "Failed
                        // to sign the message".
                        zq.Ep(ex, "Failed to sign the message");
                    }
                }
                finally
                {

                    ((oU)self).f();
                }

                // When emf is above 1, self.I receives the index of gbn's last signature handler.
                if (emf > 1)
                    self.I(gbn.SignatureHandlerCount - 1);
                succeeded = true;
            }
            finally
            {

                self.q(succeeded);
            }
            // This is null for synchronous and external signing, since only the async branch
            // assigns it.
            return asyncState;
        }

        /// <summary>
        /// emq.L formats the text first, then FireFormatText receives the array from aT.qF. Arrays
        /// are passed by reference, so whatever the listeners write into its elements is what aT.qR
        /// turns back into text.
        /// </summary>
        protected void HandleFormatText(object sender, ref string text, short textType, int level, string path)
        {

            emq.L(ref text, textType, level, path);
            string[] lines = aT.qF(text);
            FireFormatText(lines, (int)textType, level, path);
            text = aT.qR(lines);
        }

        /// <summary>
        /// Before formatting, the level-1 Signature element gets JiH.P applied with V and, when
        /// set, copies of prependCustomXML inserted into emq.I(). After formatting and the
        /// FireFormatElement round trip, a non-empty level-1 start whitespace is also written into
        /// emq.I() as text.
        /// </summary>
        protected void HandleFormatElement(object sender, SBXMLCore.TElXMLDOMElement element, int level, string path, ref string startTagWhitespace, ref string endTagWhitespace)
        {

            SBXMLCore.TElXMLDOMNodeList nodes;

            SBXMLCore.TElXMLDOMNode node;

            if (level == 1 && element.LocalName == "Signature")
            {

                if (!aT.a(V))
                    JiH.P(element, V);

                // Custom XML is added only when emq.I() is a DOM element.
                if (aT.a(prependCustomXML) == false && emq.I() is SBXMLCore.TElXMLDOMElement)
                {

                    // The fragment is parsed against the Signature element's own document so its
                    // nodes can be inserted there.
                    nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(prependCustomXML, element.OwnerDocument);

                    // NodeType 3 is a DOM text node. When emq.I() ends in such a node and aT.a
                    // holds for aT.b of its value, the copies go before that node so it stays
                    // last; otherwise they are appended.
                    if (zq.ka(nodes))
                        if (zq.ka(emq.I().LastChild) && emq.I().LastChild.NodeType == (short)3 && aT.a(aT.b(emq.I().LastChild.NodeValue)))
                        {

                            node = nodes.GetFirstNode();
                            while (zq.ka(node))
                            {
                                // CloneNode(true) inserts deep copies, so the parsed list stays
                                // intact and can still be walked with GetNextNode.
                                emq.I().InsertBefore(node.CloneNode(true), emq.I().LastChild);
                                node = nodes.GetNextNode(node);
                            }
                        }
                        else
                        {

                            node = nodes.GetFirstNode();
                            while (zq.ka(node))
                            {
                                emq.I().AppendChild(node.CloneNode(true));
                                node = nodes.GetNextNode(node);
                            }
                        }
                }
            }

            // emq.L computes both whitespace strings. Listeners then edit them through the two
            // arrays, which are read back into the ref parameters.
            emq.L(element, level, path, ref startTagWhitespace, ref endTagWhitespace);
            string[] startLines = aT.qF(startTagWhitespace);
            string[] endLines = aT.qF(endTagWhitespace);
            // JiH.FX(element) supplies the hasChildElements flag.
            FireFormatElement(startLines, endLines, level, path, JiH.FX(element));
            startTagWhitespace = aT.qR(startLines);
            endTagWhitespace = aT.qR(endLines);

            // This applies only at level 1, with non-empty start whitespace, when emq.I(true) is
            // true. The text goes before a trailing text node of emq.I() if it has one; otherwise
            // it is appended, followed by a newline and emq.q(0).
            if (level == 1 && startTagWhitespace != null && startTagWhitespace.Length > 0 && emq.I(true) && emq.I() is SBXMLCore.TElXMLDOMElement)
                if (zq.ka(emq.I().LastChild) && emq.I().LastChild.NodeType == (short)3 && aT.a(aT.b(emq.I().LastChild.NodeValue)))
                    SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, (SBXMLCore.TElXMLDOMElement)emq.I(), emq.I().LastChild);
                else
                {

                    SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, (SBXMLCore.TElXMLDOMElement)emq.I());
                    SBXMLUtils.__Global.AddTextToXMLElement("\n" + emq.q(0), (SBXMLCore.TElXMLDOMElement)emq.I());
                }
        }

        /// <summary>
        /// Called when the handler prepares its signer. self.e receives the externalSigning flag
        /// stored by SignInternal, and the signer's format and resolve events are routed to this
        /// class. DoPrepareSignature runs last so overrides see those subscriptions in place.
        /// </summary>
        protected void HandlePrepareSignature(object sender, SBXMLSig.TElXMLSigner signer)
        {
            JkU self = this;

            self.e(signer, externalSigning);

            signer.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(this.HandleFormatText);

            signer.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(this.HandleFormatElement);

            signer.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(this.U);
            DoPrepareSignature(signer);
        }

        /// <summary>
        /// Adjusts the signer just before signing. It applies settings.Q as the ID and
        /// securityTokenReferenceTokenType as the TokenType of the first SecurityTokenReference in
        /// KeyInfo. Then it hands emq the security header element or the last SOAP Signature
        /// element, and finally calls DoBeforeSign.
        /// </summary>
        protected void HandleBeforeSign(object sender, SBXMLSig.TElXMLSigner signer)
        {
            JkU self = this;

            JMG settings = (JMG)eqd;

            self.U(signer);

            int last, i;

            if (!aT.a(settings.Q))
            {

                // The loop walks i from 0 to Count-1: last is raised by one so the do-while stops
                // at Count. With an empty KeyInfo, last is -1 and the loop is skipped. Only the
                // first matching token reference gets the ID.
                last = signer.Signature.KeyInfo.Count - 1;
                i = 0;
                if (i <= last)
                {

                    last++;
                    do
                    {

                        if (signer.Signature.KeyInfo[i] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference)
                        {

                            ((signer.Signature.KeyInfo[i] as SBXMLWSSCore.TElXMLWSSESecurityTokenReference)).ID = settings.Q;
                            break;
                        }
                        i++;
                    }
                    while (i != last);
                }
            }

            if (!aT.a(securityTokenReferenceTokenType))
            {

                // Same walk as above. For example, if KeyInfo holds one other entry and then two
                // token references, only index 1 gets the TokenType.
                last = signer.Signature.KeyInfo.Count - 1;
                i = 0;
                if (i <= last)
                {

                    last++;
                    do
                    {

                        if (signer.Signature.KeyInfo[i] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference)
                        {

                            ((signer.Signature.KeyInfo[i] as SBXMLWSSCore.TElXMLWSSESecurityTokenReference)).TokenType = securityTokenReferenceTokenType;
                            break;
                        }
                        i++;
                    }
                    while (i != last);
                }
            }
            SBXMLCore.TElXMLDOMNode node = null;

            // For the WS-Security handler, the node is its security header element, or null when
            // zq.ka is false for that header.
            if (gbo is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
            {

                if (zq.ka(((gbo as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).SecurityHeader))
                    node = ((gbo as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).SecurityHeader.XMLElement;
            }
            else
            if (gbo is SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)
            {

                // For the plain SOAP handler, the header's children are searched from last to
                // first for an element (NodeType 1) named Signature in the 2000-12 SOAP security
                // namespace. If none matches, node ends up null.
                node = gbn.Envelope.Header.XMLElement;
                if (zq.ka(node))
                {
                    node = node.LastChild;
                    while (zq.ka(node))
                    {
                        if (node.NodeType == (short)1 && node.LocalName == "Signature" && node.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12")
                        {
                            break;
                        }
                        node = node.PreviousSibling;
                    }
                }
            }
            // emq receives the chosen node, possibly null, before DoBeforeSign runs.
            emq.L(node, (SBXMLCore.TElXMLDOMNode)null);

            DoBeforeSign(signer);
        }

        /// <summary>
        /// Forwards straight to the DoAfterSign hook.
        /// </summary>
        protected void HandleAfterSign(object sender, SBXMLSig.TElXMLSigner signer) => DoAfterSign(signer);

        /// <summary>
        /// Resolve notifications go to emr, cast to JMX, when emr is set. Only when emr is null do
        /// they go to owner; with both null, nothing is raised. The forwarders below use the same
        /// order.
        /// </summary>
        protected override void EF(int referenceIndex, string uri)
        {


            if (emr != null)
                ((emr as JMX)).FireResolveReference(referenceIndex, uri);
            else
            if (owner != null)
                owner.FireResolveReference(referenceIndex, uri);
        }

        /// <summary>
        /// External-sign requests use the same routing, with emr cast to JkJ.
        /// </summary>
        protected override void u(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {


            if (emr != null)
                ((emr as JkJ)).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
            else
            if (owner != null)
                owner.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
        }

        /// <summary>
        /// Same routing; the text array is passed on as is, so edits made by the receiver are
        /// visible to HandleFormatText afterwards.
        /// </summary>
        protected virtual void FireFormatText(string[] text, int textType, int level, string path)
        {

            if (emr != null)
                ((emr as JkJ)).FireFormatText(text, textType, level, path);
            else
            if (owner != null)
                owner.FireFormatText(text, textType, level, path);
        }

        /// <summary>
        /// Same routing; the receiver's edits to both whitespace arrays reach HandleFormatElement.
        /// </summary>
        protected virtual void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements)
        {

            if (emr != null)
                ((emr as JkJ)).FireFormatElement(startTagWhitespace, endTagWhitespace, level, path, hasChildElements);
            else
            if (owner != null)
                owner.FireFormatElement(startTagWhitespace, endTagWhitespace, level, path, hasChildElements);
        }

        /// <summary>
        /// Notifications go to emr without a cast, falling back to owner.
        /// </summary>
        protected override void Ey(string eventId, string eventParam)
        {

            if (emr != null)
                emr.FireNotification(eventId, eventParam);
            else
            if (owner != null)
                owner.FireNotification(eventId, eventParam);
        }

        /// <summary>
        /// Errors use the same emr-then-owner order.
        /// </summary>
        protected override void Eg(int errorCode, string description)
        {

            if (emr != null)
                emr.FireError(errorCode, description);
            else
            if (owner != null)
                owner.FireError(errorCode, description);
        }

        /// <summary>
        /// Maps embedCertificateMethod to 0–4 in the order InSignature, InBinarySecurityToken,
        /// InSignedBinarySecurityToken, InBinarySecurityTokenAndSignature, None. Any enum value
        /// outside those five reads as 1.
        /// </summary>
        public int Y()
        {

            switch (embedCertificateMethod)
            {
                case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature:
                    {

                        return 0;
                    }
                case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken:
                    {

                        return 1;
                    }
                case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken:
                    {

                        return 2;
                    }
                case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature:
                    {

                        return 3;
                    }
                case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None:
                    {

                        return 4;
                    }
            }
            return 1;
        }

        /// <summary>
        /// Inverse of Y. Any integer outside 0–4, such as 7 or -1, stores InBinarySecurityToken,
        /// the same value ResetDefaults uses, so reading it back gives 1.
        /// </summary>
        public void b([ar("WSSEmbedCertificateMethod")] int value)
        {

            switch (value)
            {
                case 0:
                    {

                        embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature;
                        break;
                    }
                case 1:
                    {

                        embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
                        break;
                    }
                case 2:
                    {

                        embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken;
                        break;
                    }
                case 3:
                    {

                        embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature;
                        break;
                    }
                case 4:
                    {

                        embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None;
                        break;
                    }
                default:
                    {

                        embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
                        break;
                    }
            }
        }

        /// <summary>
        /// Getter and setter for securityHeaderIndex. f stores any value unchecked, and
        /// SignInternal simply ignores a value outside the header range.
        /// </summary>
        public int b() => securityHeaderIndex;

        public void f(int value) => securityHeaderIndex = value;

        /// <summary>
        /// K and n read and write the f field of eqd viewed as JMG, which ResetDefaults sets to 1.
        /// </summary>
        public int K() => ((JMG)eqd).f;

        public void n([ar("SOAPSignatureType")] int value) => ((JMG)eqd).f = value;

        /// <summary>
        /// a and s do the same for the n_ field.
        /// </summary>
        public int a() => ((JMG)eqd).n_;

        public void s([ar("XMLCanonicalizationMethod")] int value) => ((JMG)eqd).n_ = value;

        /// <summary>
        /// w and e go through eqd.lw() and eqd.M. lw() supplies CreateReference's first value and
        /// the default body reference's digest method.
        /// </summary>
        public string w() => eqd.lw();

        public void e(string value) => eqd.M(value);

        /// <summary>
        /// Returns a named setting as text through xT().xA, testing names with aT.EW in a fixed
        /// order; unknown names go to base.EQ. Enum values are turned into text first; for example,
        /// a BinarySecurityTokenType of Unknown reads as "Default".
        /// </summary>
        protected override string EQ(string name)
        {

            JkU self = this;

            if (aT.EW(name, "PrependCustomXML"))
                return xT().xA(prependCustomXML);
            else
            if (aT.EW(name, "SecurityHeaderMustUnderstand"))
                return xT().xA(securityHeaderMustUnderstand);
            else
            if (aT.EW(name, "WSSEPrefix"))
                return xT().xA(wssePrefix);
            else
            if (aT.EW(name, "WSUPrefix"))
                return xT().xA(wsuPrefix);
            else
            if (aT.EW(name, "WSUTimestampID"))
                return xT().xA(wsuTimestampID);
            else
            if (aT.EW(name, "WSUTimestampCreated"))
                return xT().xA(wsuTimestampCreated);
            else
            if (aT.EW(name, "WSUTimestampExpires"))
                return xT().xA(wsuTimestampExpires);
            else
            if (aT.EW(name, "WSUTimestampCreatedFormat"))
                return xT().xA(SBXMLUtils.__Global.DateTimeFormatToString(wsuTimestampCreatedFormat));
            else
            if (aT.EW(name, "WSUTimestampExpiresFormat"))
                return xT().xA(SBXMLUtils.__Global.DateTimeFormatToString(wsuTimestampExpiresFormat));
            else
            if (aT.EW(name, "WSUTimestampCreatedTimeZoneOffset"))
                return xT().xA((long)createdTimeZoneOffset);
            else
            if (aT.EW(name, "WSUTimestampExpiresTimeZoneOffset"))
                return xT().xA((long)expiresTimeZoneOffset);
            else
            if (aT.EW(name, "WSUTimestampCreatedTimeIsUTC"))
                return xT().xA(createdTimeIsUTC);
            else
            if (aT.EW(name, "WSUTimestampExpiresTimeIsUTC"))
                return xT().xA(expiresTimeIsUTC);
            else
            if (aT.EW(name, "SecurityTokenReferenceTokenType"))
                return xT().xA(securityTokenReferenceTokenType);
            else
            if (aT.EW(name, "BinarySecurityTokenType"))
                return xT().xA(self.TokenTypeToString(binarySecurityTokenType));
            else
            if (aT.EW(name, "SecurityHeaderIndex"))
                return xT().xA((long)securityHeaderIndex);
            else
                return base.EQ(name);
        }

        /// <summary>
        /// Counterpart of EQ: the text is converted through xT() and parsed into the field, and
        /// unknown names go to base.S. Some settings do not read back as written. For example,
        /// setting SecurityTokenReferenceTokenType to "PKCS7" later returns the PKCS7 token-type
        /// URI, and an unlisted BinarySecurityTokenType goes to aT.Ed.
        /// </summary>
        protected override void S(string name, string value)
        {

            JkU self = this;

            if (aT.EW(name, "PrependCustomXML"))
                prependCustomXML = xT().L(value);
            else
            if (aT.EW(name, "SecurityHeaderMustUnderstand"))
                securityHeaderMustUnderstand = xT().L(value);
            else
            if (aT.EW(name, "WSSEPrefix"))
                wssePrefix = xT().L(value);
            else
            if (aT.EW(name, "WSUPrefix"))
                wsuPrefix = xT().L(value);
            else
            if (aT.EW(name, "WSUTimestampID"))
                wsuTimestampID = xT().L(value);
            else
            if (aT.EW(name, "WSUTimestampCreated"))
                wsuTimestampCreated = xT().L(value);
            else
            if (aT.EW(name, "WSUTimestampExpires"))
                wsuTimestampExpires = xT().L(value);
            else
            if (aT.EW(name, "WSUTimestampCreatedFormat"))
                wsuTimestampCreatedFormat = JiH.FH(xT().L(value));
            else
            if (aT.EW(name, "WSUTimestampExpiresFormat"))
                wsuTimestampExpiresFormat = JiH.FH(xT().L(value));
            else
            if (aT.EW(name, "WSUTimestampCreatedTimeZoneOffset"))
                createdTimeZoneOffset = xT().K(value);
            else
            if (aT.EW(name, "WSUTimestampExpiresTimeZoneOffset"))
                expiresTimeZoneOffset = xT().K(value);
            else
            if (aT.EW(name, "WSUTimestampCreatedTimeIsUTC"))
                createdTimeIsUTC = xT().q(value);
            else
            if (aT.EW(name, "WSUTimestampExpiresTimeIsUTC"))
                expiresTimeIsUTC = xT().q(value);
            else
            if (aT.EW(name, "SecurityTokenReferenceTokenType"))
                securityTokenReferenceTokenType = self.TokenTypeNameToURI(xT().L(value));
            else
            if (aT.EW(name, "BinarySecurityTokenType"))
                binarySecurityTokenType = self.StringToTokenType(xT().L(value));
            else
            if (aT.EW(name, "SecurityHeaderIndex"))
                securityHeaderIndex = xT().K(value);
            else
                base.S(name, value);
        }

        /// <summary>
        /// base.xN runs first, so ResetDefaults runs afterwards and its values, including k and f
        /// on eqd, are the ones left in place.
        /// </summary>
        protected override void xN()
        {

            JkU self = this;
            base.xN();
            self.ResetDefaults();
        }

        // Constructors
        public JkU(object ownerObject, object parent) : base(ownerObject, parent)
        {

            JkU self = this;
            // owner is set first. ems is then fixed to "SOAPSigner", which prefixes the names
            // passed to self.U in SignInternal, SignAsyncEnd and ExtractAsyncData.
            SetOwner(ownerObject);
            ems = "SOAPSigner";
            self.ResetDefaults();
        }

        public override void xC()
        {

            base.xC();
        }

        // Methods
        [ae("AddReference")]
        public int W(string uri, string customId, bool autoGenerateId)
        {

            // Queues a reference in elf and returns what elf.h gives back. Queued references
            // replace the default body reference when SignInternal runs; uri can be a path such as
            // the one P builds for the Body.
            JkU self = this;
            JiU reference = self.CreateReference();
            reference.ag(uri);
            reference.aq(elb);
            reference.aa(elc);
            reference.au(customId);
            reference.aE(autoGenerateId);
            return elf.h(reference);
        }

        [ae("AddDataReference")]
        public int M(string dataUri, byte[] data)
        {

            // Queues a reference that carries dataUri and the raw data bytes. Unlike W, it takes
            // its first value from settings.F rather than eqd.lw(), and it applies no J mapping.
            JMG settings = (JMG)eqd;
            JiU reference = new JiU();
            reference.qy(settings.F);
            reference.aq(elb);
            reference.aa(elc);
            reference.qH(dataUri);
            reference.qS(data);
            return elf.h(reference);
        }

        [ae("AddBodyReference")]
        public int P(string customId, bool autoGenerateId)
        {

            // References the Body through the soap_cur_ver prefix, which SignInternal binds to the
            // envelope's namespace just before handling queued references.
            JkU self = this;
            return self.W("/soap_cur_ver:Envelope/soap_cur_ver:Body", customId, autoGenerateId);
        }

        [ae("Sign")]
        public void G()
        {

            // Synchronous signing with local keys. Exceptions of type aY are rethrown unchanged;
            // any other goes to zq.Ep with "Failed to sign data".
            JkU self = this;
            try
            {

                self.SignInternal(false, false);
            }
            catch (aY)
            {

                throw;
            }
            catch (System.Exception ex)
            {

                zq.Ep(ex, "Failed to sign data");
            }
        }

        [ae("SignExternal")]
        public void n()
        {

            // Same wrapper as G, but SignInternal is told to sign externally. That skips the
            // certificate checks and reaches the signer through HandlePrepareSignature.
            JkU self = this;
            try
            {

                self.SignInternal(true, false);
            }
            catch (aY)
            {

                throw;
            }
            catch (System.Exception ex)
            {

                zq.Ep(ex, "Failed to sign data");
            }
        }

        [ae("SignAsyncBegin")]
        public string R()
        {
            // Starts async signing and returns the state as text. When epy.Pd() is 4 the state is
            // saved with the JSON encoding, otherwise with the XML one; the stream and the state
            // are both passed to aT.j afterwards. SignAsyncEnd later completes gbn's last
            // signature handler.
            JkU self = this;
            SBDC.TElDCAsyncState asyncState;
            System.IO.MemoryStream stream;
            string result = default;

            try
            {

                asyncState = null;

                try
                {

                    asyncState = self.SignInternal(false, true);
                    stream = new System.IO.MemoryStream();

                    try
                    {

                        if (epy.Pd() == 4)
                            asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                        else
                            asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                        // The stream's bytes are decoded as UTF-8 into the returned text.
                        result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                    }
                    finally
                    {

                        object obj = stream;
                        aT.j(ref obj);
                        stream = (System.IO.MemoryStream)obj;
                    }
                }
                finally
                {

                    object obj = asyncState;
                    aT.j(ref obj);
                    asyncState = (SBDC.TElDCAsyncState)obj;
                }
            }
            catch (aY)
            {

                throw;
            }
            catch (System.Exception ex)
            {

                zq.Ep(ex, "Failed to sign data");
            }
            return result;
        }

        [ae("SignAsyncEnd")]
        public void X(string asyncReply)
        {

            // Completes an async signature. The reply is parsed with the same epy.PO() document ID
            // and the same Pd() test for 4 that SignAsyncBegin used. It is then applied to
            // whichever handler is last in gbn at that time.
            JkU self = this;
            bool succeeded;
            SBDC.TElDCAsyncState asyncState;
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler customHandler;
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler;
            System.Exception error;

            try
            {

                succeeded = false;
                self.f();
                try
                {

                    // At least one signature handler must exist, otherwise aT.Ed is called.
                    if (gbn.SignatureHandlerCount <= 0)
                        aT.Ed(33554435, "No signature found to complete the asynchronous signing");
                    asyncState = Jfi.L(asyncReply, epy.PO(), epy.Pd() == 4);
                    try
                    {

                        try
                        {

                            customHandler = gbn[gbn.SignatureHandlerCount - 1];
                            self.U(0, (ems + ".BeforeCompleteAsyncSign.SignatureHandler"), (object)customHandler);

                            if (customHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)
                            {

                                handler = (customHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
                                // The XAdES processor is set again here because completion happens
                                // in a later call than the one that created the handler.
                                handler.OwnXAdESProcessor = true;

                                handler.XAdESProcessor = CreateXAdESProcessor();
                            }
                            gbn.CompleteAsyncSign(customHandler, asyncState);
                        }
                        catch (System.Exception innerEx)
                        {

                            error = innerEx;
                            // Failures while completing go to zq.Ep with the same message
                            // SignInternal uses.
                            zq.Ep(error, "Failed to sign the message");
                        }
                    }
                    finally
                    {

                        object obj = asyncState;
                        aT.j(ref obj);
                        asyncState = (SBDC.TElDCAsyncState)obj;
                        ((oU)self).f();
                    }
                    // succeeded is handed to self.q in the finally, as in SignInternal.
                    succeeded = true;
                }
                finally
                {

                    self.q(succeeded);
                }
            }
            catch (aY)
            {

                throw;
            }
            catch (System.Exception ex)
            {

                error = ex;
                zq.Ep(error, "Operation failed");
            }
        }

        [ae("ExtractAsyncData")]
        public string h(string asyncReply)
        {

            // Parses a reply the same way as X and returns the extra data stored in its state as
            // UTF-8 text, without touching any signature handler.
            JkU self = this;
            SBDC.TElDCAsyncState asyncState;
            byte[] data;

            string result = default;

            try
            {

                asyncState = Jfi.L(asyncReply, epy.PO(), epy.Pd() == 4);
                try
                {

                    // The parsed state is published under ems plus
                    // ".BeforeExtractAsyncData.AsyncState" before its data is read.
                    self.U(0, (ems + ".BeforeExtractAsyncData.AsyncState"), (object)asyncState);
                    data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);
                    result = SBStrUtils.__Global.UTF8ToStr(data);
                }
                finally
                {

                    object obj = asyncState;
                    aT.j(ref obj);
                    asyncState = (SBDC.TElDCAsyncState)obj;
                }
            }
            catch (aY)
            {

                throw;
            }
            catch (System.Exception ex)
            {

                zq.Ep(ex, "Operation failed");
            }
            return result;
        }

        // Properties
        [ar("WSSEmbedCertificateMethod")]
        public int ac_
        {

            // ac_ reads and writes the embedding method through Y and b, so it uses the same 0–4
            // numbering and fallback.
            get
            {

                JkU self = this;
                return self.Y();
            }
            set
            {

                JkU self = this;
                self.b(value);
            }
        }

        // Methods
        public override aN.sd xT() => JkU.Ha.Instance;

        /// <summary>
        /// Returns the short name for three token types; Unknown and every other value read as
        /// "Default".
        /// </summary>
        private string TokenTypeToString(SBXMLWSSCore.TSBXMLWSSETokenType tokenType)
        {

            if (tokenType == SBXMLWSSCore.TSBXMLWSSETokenType.X509v3)
                return "X509v3";
            else
            if (tokenType == SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1)
                return "X509PKIPathv1";
            else
            if (tokenType == SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7)
                return "PKCS7";
            else
                return "Default";
        }

        /// <summary>
        /// Accepts the short name, compared with aT.EW, or the exact URI from WSSETokenTypeToURI
        /// for each of the three types. "Default", or a value for which aT.a holds, gives Unknown.
        /// Anything else is passed to aT.Ed as an invalid value.
        /// </summary>
        private SBXMLWSSCore.TSBXMLWSSETokenType StringToTokenType(string value)
        {

            SBXMLWSSCore.TSBXMLWSSETokenType tokenType;
            if ((aT.EW(value, "X509v3") || value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509v3)))
                tokenType = SBXMLWSSCore.TSBXMLWSSETokenType.X509v3;
            else
            if ((aT.EW(value, "X509PKIPathv1") || value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1)))
                tokenType = SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1;
            else
            if ((aT.EW(value, "PKCS7") || value == SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7)))
                tokenType = SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7;
            else
            if (aT.EW(value, "Default") || aT.a(value))
                tokenType = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
            else
            {

                tokenType = SBXMLWSSCore.TSBXMLWSSETokenType.Unknown;
                aT.Ed(1048580, "Invalid value");
            }
            return tokenType;
        }

        /// <summary>
        /// Turns the three short names into their URIs and returns any other value unchanged, so a
        /// URI or custom type string is stored as given.
        /// </summary>
        private string TokenTypeNameToURI(string value)
        {

            if (aT.EW(value, "X509v3"))
                return SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509v3);
            else
            if (aT.EW(value, "X509PKIPathv1"))
                return SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.X509PKIPathv1);
            else
            if (aT.EW(value, "PKCS7"))
                return SBXMLWSSCore.__Global.WSSETokenTypeToURI(SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7);
            else
                return value;
        }

        // Other
        public class Ha : JMa.HX
        {
            /// <summary>
            /// Single shared instance, created by the static constructor and returned by xT.
            /// </summary>
            internal static readonly JkU.Ha Instance;
            public Ha()
            {
            }

            /// <summary>
            /// xH reports JkU as the type this helper serves, and p builds a new JkU from the same
            /// two constructor arguments.
            /// </summary>
            public override System.Type xH() => typeof(JkU);

            static Ha() => velsaNo.JkU.Ha.Instance = new JkU.Ha();

            public override object p(object ownerObject, object parent) => new JkU(ownerObject, parent);
        }
    }
}
