/*
 * Builds a SAML AuthnRequest for the identity provider's single sign-on endpoint chosen by index,
 * and writes it into the pending HTTP response through one of three outgoing bindings. The
 * endpoint's Binding value picks the path. A value of 8 sends a Redirect URL with a 302, 16 writes
 * a posted page with a 200, and 32 stores the serialized request in the artifact storage and
 * redirects with an artifact instead. Before any of that, the request is filled from the
 * provider's configuration fields and passed through two prepared events, which may change the
 * request and the relay state. The new request ID is stored in FCurrentSession, and only a run
 * that finishes without returning early marks the session stage and saves it.
 */
namespace SBSAMLServiceProvider {
    public partial class TElSAMLServiceProvider : SBXMLSAMLCommon.TElSAMLBaseProvider {
        /// <summary>
        /// SSOServiceIndex selects the IdP endpoint through GetIDPSSO. RelayState is optional: a
        /// null or empty value falls back to a composed URL, as described in the binding branches.
        /// Errors go through ReportError and SetResponseStatus, and each early return skips the
        /// session-stage change and the save at the end.
        /// </summary>
        protected internal void SendAuthnRequest(
            int SSOServiceIndex,
            string RelayState
        ) {
            TElSAMLServiceProvider xr = this;
            SBXMLCore.TElXMLDOMDocument X;
            SBXMLCore.TElXMLDOMElement Tmp;
            SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Req;
            SBXMLSAMLBind.TElSAMLBinding B;
            // Starts as null because the outer finally block reads it, and it is only assigned
            // when an XML signature handler is created.
            SBXMLSAMLCore.TElSAMLSignatureHandler M = null;
            SBXMLSAMLMetadata.TElSAMLEndpoint E;
            string R;
            string RS;
            // Initialized because it is released by reference after the binding branches, and no
            // branch assigns it when the binding value is unmatched.
            byte[] V = null;
            object Obj;
            // Every dumper block uses the same guard. Logging happens only when a dumper exists
            // and its level is not ddlNone, so the message strings are not built otherwise.
            if ((
                (SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone
            )) {
                SBDumper.__Global.Dumper().WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug,
                    xr.InternalObjectID,
                    "SAMLSP",
                    "SBSAMLServiceProvider",
                    "TElSAMLServiceProvider",
                    "SendAuthnRequest",
                    "Preparing and sending AuthnRequest"
                );
            }
            // Looks up the IdP SSO endpoint at SSOServiceIndex, with 8 passed as the second
            // argument. A null result is treated as a bad index or an unusable service.
            E = xr.GetIDPSSO(
                SSOServiceIndex,
                8
            );
            if (E == null) {
                // Example: index 3 with no usable endpoint reports error 749595 with text ending
                // in "(3)", sets status 500 and returns before any request object exists. Nothing
                // needs freeing, and the session is neither moved on nor saved.
                xr.ReportError(
                    749595,
                    ("The SSO service index is bad or the service cannot be used (" + SBStrUtils.__Global.IntToStr(
                        SSOServiceIndex
                    )) + ")",
                    true,
                    false
                );
                xr.SetResponseStatus(500);
                return;
            }
            byte[] ArtVal;
            SBXMLSAMLBind.TElSAMLArtifact Art;
            int ArtPtr;
            // The endpoint's binding code drives all of the branching below. The values 8, 16 and
            // 32 each have a path. Any other value still builds and serializes the request but
            // writes nothing to the response.
            short Bind = E.Binding;
            if ((
                (SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone
            )) {
                SBDumper.__Global.Dumper().WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug,
                    xr.InternalObjectID,
                    "SAMLSP",
                    "SBSAMLServiceProvider",
                    "TElSAMLServiceProvider",
                    "SendAuthnRequest",
                    (("Using endpoint " + E.Location) + " and binding ") + SBStrUtils.__Global.IntToStr(Bind)
                );
            }
            // The try/finally that starts here frees Req on every exit, including the early error
            // returns inside the binding branches. It also frees the signature handler if Req
            // still holds one.
            Req = new SBXMLSAMLProtocol.TElSAMLAuthnRequestElement();
            try {
                // A fresh ID is written to the session before it is copied into the request. The
                // session state saved at the end therefore records the ID of the request that was
                // built.
                FCurrentSession.AuthnRequestID = SBXMLSAMLCore.__Global.GenerateID();
                Req.ID = FCurrentSession.AuthnRequestID;
                Req.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
                Req.Destination = E.Location;
                // The ACS URL and ProtocolBinding tell the IdP how to answer, using
                // FPreferredIDPToSPBinding. They are independent of Bind, which only governs how
                // this request leaves.
                Req.AssertionConsumerServiceURL = SBXMLSAMLCommon.__Global.ComposeEndpointURL(
                    FURL,
                    FACS
                );
                Req.ProtocolBinding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(
                    FPreferredIDPToSPBinding
                );
                if ((
                    (SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone
                )) {
                    SBDumper.__Global.Dumper().WriteString(
                        SBDumper.TSBDumperDetailLevel.ddlDebug,
                        xr.InternalObjectID,
                        "SAMLSP",
                        "SBSAMLServiceProvider",
                        "TElSAMLServiceProvider",
                        "SendAuthnRequest",
                        "AuthnRequest ID: " + Req.ID
                    );
                    SBDumper.__Global.Dumper().WriteString(
                        SBDumper.TSBDumperDetailLevel.ddlDebug,
                        xr.InternalObjectID,
                        "SAMLSP",
                        "SBSAMLServiceProvider",
                        "TElSAMLServiceProvider",
                        "SendAuthnRequest",
                        "AuthnRequest Destination: " + Req.Destination
                    );
                }
                Req.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
                // A null FIssuer counts as length 0, the same as an empty one. In both cases the
                // issuer falls back to the URL composed from FURL and FMetadataURL.
                string _tmp47 = FIssuer;
                int _tmp48;
                if (_tmp47 != null) {
                    _tmp48 = _tmp47.Length;
                }
                else {
                    _tmp48 = 0;
                }
                if (_tmp48 > 0) {
                    Req.Issuer.Value = FIssuer;
                }
                else {
                    Req.Issuer.Value = SBXMLSAMLCommon.__Global.ComposeEndpointURL(
                        FURL,
                        FMetadataURL
                    );
                }
                // The NameID policy carries FIDPAllowCreateIdentifier, with UseAllowCreate set to
                // true. ChooseNameIDFormat then works on this same policy object, so it must run
                // after the policy is assigned to Req.
                Req.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
                Req.NameIDPolicy.AllowCreate = FIDPAllowCreateIdentifier;
                Req.NameIDPolicy.UseAllowCreate = true;
                xr.ChooseNameIDFormat(Req.NameIDPolicy);
                // A requested authentication context is added only when FRequireAuthnContextClass
                // is non-empty, with null counting as empty. The context then holds that single
                // class in its list, with RefType and Comparison both set to 1.
                string _tmp49 = FRequireAuthnContextClass;
                int _tmp50;
                if (_tmp49 != null) {
                    _tmp50 = _tmp49.Length;
                }
                else {
                    _tmp50 = 0;
                }
                if (_tmp50 > 0) {
                    Req.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
                    Req.RequestedAuthnContext.RefType = 1;
                    Req.RequestedAuthnContext.Comparison = 1;
                    Req.RequestedAuthnContext.List.Add(
                        FRequireAuthnContextClass
                    );
                }
                // Signing is split by binding. For every binding except 8, a signature handler
                // with the signing certificate and certificate storage is attached to the request
                // itself. The binding-8 branch instead signs through the binding's KeyMaterial and
                // ForceSign. DoSignatureHandlerPrepared runs before Req takes the handler.
                if (FSignAuthnRequests && Bind != 8) {
                    M = new SBXMLSAMLCore.TElSAMLSignatureHandler();
                    M.Certificate = FSigningCertificate;
                    M.CertStorage = FCertStorage;
                    xr.DoSignatureHandlerPrepared(
                        M,
                        false
                    );
                    Req.Handler = M;
                    Req.Signed = true;
                }
                // Both prepared events run before serialization, so any change a handler makes to
                // Req reaches the XML. The second event also sees the endpoint and gets the relay
                // state by reference through RS. From here on, RS is the value the bindings use.
                if (FOnRequestPrepared != null) {
                    FOnRequestPrepared(
                        this,
                        Req
                    );
                }
                RS = RelayState;
                if (FOnAuthnRequestPrepared != null) {
                    FOnAuthnRequestPrepared(
                        this,
                        Req,
                        E,
                        ref RS
                    );
                }
                // X is the document the request is written into. Its own try/finally frees it on
                // every exit from the branches below.
                X = new SBXMLCore.TElXMLDOMDocument();
                try {
                    // SaveToXML builds the element in X, and AppendChild makes it the document
                    // root. This is the single point where Req, with any signing settings set
                    // above, becomes XML, so later changes to Req would not reach any binding.
                    Tmp = Req.SaveToXML(
                        X
                    );
                    X.AppendChild(
                        Tmp
                    );
                    // R must be assigned here because it is released by reference after the
                    // branches, and an unmatched binding never sets it.
                    R = null;
                    if (Bind == 8) {
                        B = new SBXMLSAMLBind.TElSAMLRedirectBinding();
                        try {
                            // The binding's OnXMLPrepared event is wired to FOnBindingXMLPrepared,
                            // so user code sees the XML this binding produces.
                            B.OnXMLPrepared += FOnBindingXMLPrepared;
                            (B as SBXMLSAMLBind.TElSAMLRedirectBinding).URL = E.Location;
                            // This relay state rule is shared by all three branches. A non-empty
                            // RS wins. Otherwise, if a current request exists, the URL composed
                            // from FURL and that request's URL is used. With neither, the
                            // binding's RelayState is not assigned.
                            string _tmp52 = RS;
                            int _tmp53;
                            if (_tmp52 != null) {
                                _tmp53 = _tmp52.Length;
                            }
                            else {
                                _tmp53 = 0;
                            }
                            if (_tmp53 > 0) {
                                (B as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState = RS;
                            }
                            else {
                                if (FCurrentRequest != null) {
                                    (B as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState = SBXMLSAMLCommon.__Global.ComposeEndpointURL(
                                        FURL,
                                        FCurrentRequest.URL
                                    );
                                }
                            }
                            // With signing on, the Redirect binding gets the signing key and
                            // ForceSign. No signature handler was attached to Req for this
                            // binding, so this is where its signing comes from.
                            if (FSignAuthnRequests) {
                                (B as SBXMLSAMLBind.TElSAMLRedirectBinding).KeyMaterial = FSigningKey;
                                (B as SBXMLSAMLBind.TElSAMLRedirectBinding).ForceSign = true;
                            }
                            // FOnBeforeBindingUse can still change the binding, including its
                            // KeyMaterial. That is why the missing-key check comes after this
                            // event rather than before it.
                            if (FOnBeforeBindingUse != null) {
                                FOnBeforeBindingUse(
                                    this,
                                    B,
                                    SBXMLSAMLCommon.TSBSAMLBindingMode.sbmOutgoingRequest
                                );
                            }
                            // A null key ends the run. The message is written to the response as
                            // UTF-8, the stream is rewound to 0, and status 500 with text/plain is
                            // set. The return skips the session update, while the finally blocks
                            // still free B, X and Req.
                            if (FSignAuthnRequests && (B as SBXMLSAMLBind.TElSAMLRedirectBinding).KeyMaterial == null) {
                                xr.ReportError(
                                    749584,
                                    "Configuration incomplete: No signing key provided for Redirect binding",
                                    true,
                                    false
                                );
                                V = SBStrUtils.__Global.StrToUTF8(
                                    "Configuration incomplete: No signing key provided for Redirect binding"
                                );
                                FResponse.Write(
                                    V,
                                    0,
                                    ((V != null)
                                        ? V.Length
                                        : 0)
                                );
                                FResponse.Position = 0;
                                xr.SetResponseStatus(500);
                                FCurrentResponse.ContentType = "text/plain";
                                return;
                            }
                            // For this binding, the string SaveRequest returns is both written to
                            // the body and used as the Location of the redirect.
                            R = B.SaveRequest(
                                X
                            );
                            if ((
                                (SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone
                            )) {
                                SBDumper.__Global.Dumper().WriteString(
                                    SBDumper.TSBDumperDetailLevel.ddlDebug,
                                    xr.InternalObjectID,
                                    "SAMLSP",
                                    "SBSAMLServiceProvider",
                                    "TElSAMLServiceProvider",
                                    "SendAuthnRequest",
                                    "Res: " + R
                                );
                            }
                            V = SBStrUtils.__Global.StrToUTF8(
                                R
                            );
                            FResponse.Write(
                                V,
                                0,
                                ((V != null)
                                    ? V.Length
                                    : 0)
                            );
                            // The 302 status and Location are only set when a current response
                            // object exists. The body write above happens either way.
                            if (FCurrentResponse != null) {
                                xr.SetResponseStatus(302);
                                FCurrentResponse.Location = R;
                            }
                        }
                        finally {
                            Obj = B;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            B = null;
                        }
                    }
                    else {
                        // For binding 16, the binding is put in spmServer mode before the relay
                        // state and the before-use event are applied.
                        if (Bind == 16) {
                            B = new SBXMLSAMLBind.TElSAMLPOSTBinding();
                            try {
                                B.OnXMLPrepared += FOnBindingXMLPrepared;
                                (B as SBXMLSAMLBind.TElSAMLPOSTBinding).URL = E.Location;
                                (B as SBXMLSAMLBind.TElSAMLPOSTBinding).Mode = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer;
                                string _tmp55 = RS;
                                int _tmp56;
                                if (_tmp55 != null) {
                                    _tmp56 = _tmp55.Length;
                                }
                                else {
                                    _tmp56 = 0;
                                }
                                if (_tmp56 > 0) {
                                    (B as SBXMLSAMLBind.TElSAMLPOSTBinding).RelayState = RS;
                                }
                                else {
                                    if (FCurrentRequest != null) {
                                        (B as SBXMLSAMLBind.TElSAMLPOSTBinding).RelayState = SBXMLSAMLCommon.__Global.ComposeEndpointURL(
                                            FURL,
                                            FCurrentRequest.URL
                                        );
                                    }
                                }
                                if (FOnBeforeBindingUse != null) {
                                    FOnBeforeBindingUse(
                                        this,
                                        B,
                                        SBXMLSAMLCommon.TSBSAMLBindingMode.sbmOutgoingRequest
                                    );
                                }
                                // Here R is written as the body and served as text/html with
                                // status 200, and no Location is set. This binding gets no key, so
                                // any signing comes from the handler attached to Req.
                                R = B.SaveRequest(
                                    X
                                );
                                if ((
                                    (SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone
                                )) {
                                    SBDumper.__Global.Dumper().WriteString(
                                        SBDumper.TSBDumperDetailLevel.ddlDebug,
                                        xr.InternalObjectID,
                                        "SAMLSP",
                                        "SBSAMLServiceProvider",
                                        "TElSAMLServiceProvider",
                                        "SendAuthnRequest",
                                        "Res: " + R
                                    );
                                }
                                V = SBStrUtils.__Global.StrToUTF8(
                                    R
                                );
                                FResponse.Write(
                                    V,
                                    0,
                                    ((V != null)
                                        ? V.Length
                                        : 0)
                                );
                                FCurrentResponse.ContentType = "text/html";
                                xr.SetResponseStatus(200);
                            }
                            finally {
                                Obj = B;
                                SBUtils.__Global.FreeAndNil(ref Obj);
                                B = null;
                            }
                        }
                        else {
                            // Binding 32 needs FArtifactStorage, because the serialized request is
                            // kept there instead of being sent. Without it, the same 500
                            // text/plain error path as the missing-key case is taken, and the
                            // return skips the session update.
                            if (Bind == 32) {
                                if (FArtifactStorage == null) {
                                    xr.ReportError(
                                        749584,
                                        "Configuration incomplete: artifact storage component is not assigned",
                                        true,
                                        false
                                    );
                                    V = SBStrUtils.__Global.StrToUTF8(
                                        "Configuration incomplete: artifact storage component is not assigned"
                                    );
                                    FResponse.Write(
                                        V,
                                        0,
                                        ((V != null)
                                            ? V.Length
                                            : 0)
                                    );
                                    FResponse.Position = 0;
                                    xr.SetResponseStatus(500);
                                    FCurrentResponse.ContentType = "text/plain";
                                    return;
                                }
                                // The artifact is initialized with the URL composed from FURL and
                                // FMetadataURL and gets endpoint index 1. It takes FSourceID only
                                // when that array is non-empty, so null and empty both leave the
                                // artifact's own source ID in place.
                                Art = new SBXMLSAMLBind.TElSAMLArtifact();
                                try {
                                    Art.Initialize(
                                        SBXMLSAMLCommon.__Global.ComposeEndpointURL(
                                            FURL,
                                            FMetadataURL
                                        )
                                    );
                                    Art.EndPointIndex = 1;
                                    byte[] _tmp57 = FSourceID;
                                    int _tmp58;
                                    if (_tmp57 != null) {
                                        _tmp58 = _tmp57.Length;
                                    }
                                    else {
                                        _tmp58 = 0;
                                    }
                                    if (_tmp58 > 0) {
                                        Art.SourceID = FSourceID;
                                    }
                                    // The artifact is encoded in two calls. The first runs on an
                                    // empty buffer with ArtPtr at 0, and the value it leaves in
                                    // ArtPtr then becomes the buffer's length. The second call is
                                    // made on the resized buffer.
                                    ArtPtr = 0;
                                    ArtVal = SBUtils.__Global.EmptyArray();
                                    Art.SaveToBuffer(
                                        ref ArtVal,
                                        ref ArtPtr
                                    );
                                    SBUtils.__Global.SetLength(
                                        ref ArtVal,
                                        ArtPtr
                                    );
                                    Art.SaveToBuffer(
                                        ref ArtVal,
                                        ref ArtPtr
                                    );
                                    // At trace level, the encoded artifact bytes are dumped in
                                    // full.
                                    if ((
                                        (SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone
                                    )) {
                                        SBDumper.__Global.Dumper().WriteString(
                                            SBDumper.TSBDumperDetailLevel.ddlTrace,
                                            xr.InternalObjectID,
                                            "SAMLSP",
                                            "SBSAMLServiceProvider",
                                            "TElSAMLServiceProvider",
                                            "SendAuthnRequest",
                                            "Artifact:"
                                        );
                                        SBDumper.__Global.Dumper().WriteBinary(
                                            SBDumper.TSBDumperDetailLevel.ddlTrace,
                                            xr.InternalObjectID,
                                            "SAMLSP",
                                            "SBSAMLServiceProvider",
                                            "TElSAMLServiceProvider",
                                            "SendAuthnRequest",
                                            ArtVal,
                                            0,
                                            ((ArtVal != null)
                                                ? ArtVal.Length
                                                : 0)
                                        );
                                    }
                                    // The artifact leaves through a Redirect binding that follows
                                    // the same relay state rule. SaveArtifact receives only the
                                    // encoded artifact bytes, not X, so the request XML is not
                                    // part of R.
                                    B = new SBXMLSAMLBind.TElSAMLRedirectBinding();
                                    try {
                                        B.OnXMLPrepared += FOnBindingXMLPrepared;
                                        (B as SBXMLSAMLBind.TElSAMLRedirectBinding).URL = E.Location;
                                        if (!string.IsNullOrEmpty(RS)) {
                                            (B as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState = RS;
                                        }
                                        else if (FCurrentRequest != null) {
                                            (B as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState = SBXMLSAMLCommon.__Global.ComposeEndpointURL(
                                                FURL,
                                                FCurrentRequest.URL
                                            );
                                        }
                                        if (FOnBeforeBindingUse != null) {
                                            FOnBeforeBindingUse(
                                                this,
                                                B,
                                                SBXMLSAMLCommon.TSBSAMLBindingMode.sbmOutgoingRequest
                                            );
                                        }
                                        R = B.SaveArtifact(
                                            ArtVal
                                        );
                                        if ((
                                            (SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone
                                        )) {
                                            SBDumper.__Global.Dumper().WriteString(
                                                SBDumper.TSBDumperDetailLevel.ddlDebug,
                                                xr.InternalObjectID,
                                                "SAMLSP",
                                                "SBSAMLServiceProvider",
                                                "TElSAMLServiceProvider",
                                                "SendAuthnRequest",
                                                "Res: " + R
                                            );
                                        }
                                        // Once R exists, the encoded bytes are released. RS is
                                        // then reused to hold the whole request document as text.
                                        // The relay state it carried was already copied into the
                                        // binding, so overwriting it loses nothing.
                                        SBUtils.__Global.ReleaseArray(ref ArtVal);
                                        RS = SBXMLSAMLCommon.__Global.XMLDocToStr(
                                            X
                                        );
                                        if ((
                                            (SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone
                                        )) {
                                            SBDumper.__Global.Dumper().WriteString(
                                                SBDumper.TSBDumperDetailLevel.ddlDebug,
                                                xr.InternalObjectID,
                                                "SAMLSP",
                                                "SBSAMLServiceProvider",
                                                "TElSAMLServiceProvider",
                                                "SendAuthnRequest",
                                                "BodyS: " + RS
                                            );
                                            SBDumper.__Global.Dumper().WriteString(
                                                SBDumper.TSBDumperDetailLevel.ddlTrace,
                                                xr.InternalObjectID,
                                                "SAMLSP",
                                                "SBSAMLServiceProvider",
                                                "TElSAMLServiceProvider",
                                                "SendAuthnRequest",
                                                "Artifact.MessageHandle:"
                                            );
                                            SBDumper.__Global.Dumper().WriteBinary(
                                                SBDumper.TSBDumperDetailLevel.ddlTrace,
                                                xr.InternalObjectID,
                                                "SAMLSP",
                                                "SBSAMLServiceProvider",
                                                "TElSAMLServiceProvider",
                                                "SendAuthnRequest",
                                                Art.MessageHandle,
                                                0,
                                                ((Art.MessageHandle != null)
                                                    ? Art.MessageHandle.Length
                                                    : 0)
                                            );
                                        }
                                        // The request text is added to FArtifactStorage keyed by
                                        // Art.MessageHandle, and the local string is released
                                        // right after. The response for this binding is a 302 to
                                        // R, with no body written.
                                        FArtifactStorage.Add(
                                            Art.MessageHandle,
                                            RS
                                        );
                                        SBUtils.__Global.ReleaseString(ref RS);
                                        xr.SetResponseStatus(302);
                                        FCurrentResponse.Location = R;
                                    }
                                    finally {
                                        Obj = B;
                                        SBUtils.__Global.FreeAndNil(ref Obj);
                                        B = null;
                                    }
                                }
                                finally {
                                    // Art is freed after B, because the inner finally runs first.
                                    // Both are freed even if SaveArtifact or the storage call
                                    // raises.
                                    Obj = Art;
                                    SBUtils.__Global.FreeAndNil(ref Obj);
                                    Art = null;
                                }
                            }
                        }
                    }
                    // Reached after any binding branch, including an unmatched one, where R and V
                    // still hold the null from their initializers.
                    SBUtils.__Global.ReleaseString(ref R);
                    SBUtils.__Global.ReleaseArray(ref V);
                }
                finally {
                    Obj = X;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    X = null;
                }
            }
            finally {
                // M is freed only while Req still holds a handler. A request that was never given
                // a handler leaves M null. Req itself is freed in every case.
                if (Req.Handler != null) {
                    Obj = M;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    M = null;
                }
                Obj = Req;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Req = null;
            }
            // Reached only when no early return or exception occurred. The session moves to
            // spsAuthnRequestPrepared and is saved with the AuthnRequestID set above, even when an
            // unmatched binding wrote nothing to the response.
            xr.ChangeSessionStage(TSBSAMLSPStage.spsAuthnRequestPrepared);
            xr.SaveSessionState(
                FCurrentSession
            );
        }
    }
}
