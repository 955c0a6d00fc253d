namespace Core {
    using System;

    [TypeInfoAttribute("CertificateValidator", 265, "")]
    public class CertificateValidator2 : ProviderSettings {
        /// <summary>
        /// Set only when the owner given to the constructor implements
        /// ICertificateValidationEvents. Every notification path checks it for null, so without a
        /// listener most callbacks only raise intercepts, and the caller's lists are never re-read
        /// in the middle of a run.
        /// </summary>
        protected internal ICertificateValidationEvents Listener;
        /// <summary>
        /// Holds the caller-facing lists and result numbers under generic names. ThirdSegment is
        /// the trusted list, ActiveSegment the blocked list, SecondSegment the known certificates,
        /// ActiveCursor the known CRLs and ActiveMarker the known OCSP responses. ExtraSegment,
        /// SecondCursor and SecondMarker receive the used certificates, CRLs and OCSP responses.
        /// SecondCount is the final validity result, FirstCount the reason code, Increment the
        /// revocation mode and Offset the delta CRL preference.
        /// </summary>
        protected internal LayoutState State;

        /// <summary>
        /// Recreated on every InitializeValidator call, with all event handlers attached again.
        /// Properties that the getters, setters and configuration keys forward to it exist only on
        /// this object, so they return to the new validator's defaults after a reset.
        /// </summary>
        protected internal SBCertValidator.TElX509CertificateValidator FValidator;
        /// <summary>
        /// Internal memory storages that ApplySettingsToValidator fills from the caller's lists and
        /// then registers with the validator. They are emptied only in InitializeValidator. The
        /// retriever callbacks copy late additions into FKnownCertificates and FKnownCRLs.
        /// </summary>
        protected internal SBCustomCertStorage.TElMemoryCertStorage FTrustedCertificates;
        protected internal SBCustomCertStorage.TElMemoryCertStorage FBlockedCertificates;
        protected internal SBCustomCertStorage.TElMemoryCertStorage FKnownCertificates;
        protected internal SBCRLStorage.TElMemoryCRLStorage FKnownCRLs;

        /// <summary>
        /// The certificate to validate. It is a separate entry built by SetCertificate, and the
        /// Validate methods and UpdateQualifiedStatusNow throw when it is null.
        /// </summary>
        protected internal CertificateEntry Certificate;
        /// <summary>
        /// Reusable entries that SetCurrentCertificates refills on each validator event.
        /// CurrentCertificate and CurrentCaCertificate either point at these holders or are null,
        /// so a caller that keeps the returned object sees its contents change from event to event.
        /// </summary>
        protected internal CertificateEntry CurrentCertHolder;
        protected internal CertificateEntry CurrentCaCertHolder;
        protected internal CertificateEntry CurrentCertificate;
        protected internal CertificateEntry CurrentCaCertificate;

        /// <summary>
        /// The per-certificate verdict in the component's integer form, filled by the After*
        /// callbacks just before the Listener fires. The Listener may change them through
        /// SetChainValidity and SetValidationReason, and the callback then writes them back to the
        /// validator. They are reset to 3 and 0 at the start and end of each run.
        /// </summary>
        protected internal int ChainValidity;
        protected internal int ValidationReason;
        /// <summary>
        /// The moment the chain is validated for. InitializeValidator sets it to the current UTC
        /// time and the Validate methods do not refresh it, so repeated runs on one instance use
        /// the same moment unless ValidationTimeText is set.
        /// </summary>
        protected internal DateTime ValidationTime;
        /// <summary>
        /// Set by Terminate. It only takes effect when an After* callback with a Listener writes
        /// DoContinue = !StopRequested. ApplySettingsToValidator clears it when each run starts.
        /// </summary>
        protected internal bool StopRequested;
        /// <summary>
        /// A single reusable certificate. tsbcaCertificateNeededEventCallback clones a matching
        /// issuer into it and hands it back to the validator, so each match overwrites the previous
        /// one.
        /// </summary>
        protected internal SBX509.TElX509Certificate FKnownCert;
        /// <summary>
        /// Connection settings applied to every HTTP or LDAP client that the validator or
        /// UpdateQualifiedStatus uses. RetrievalOptions is declared as ProxyOptions, and the field
        /// named ProxyOptions is a TlsSettingsData, so these field names do not follow their types.
        /// </summary>
        protected internal ProxyOptions RetrievalOptions;
        protected internal SocketSettingsStore NetworkOptions;
        protected internal TlsSettingsData ProxyOptions;
        /// <summary>
        /// Inputs and outputs of the qualified-status lookup. Custom and default trusted-list
        /// settings go in; the matched list, provider, service, history instance, status code and
        /// trusted and qualified flags come out.
        /// </summary>
        protected internal QualifiedInfoCore TrustedListState;

        /// <summary>
        /// Non-null only while OnDownloadTslHandler or OnStoreTslHandler is inside its Listener
        /// notification. GetConfig and SetConfig read and write it for TSLContent and
        /// TSLContentHex.
        /// </summary>
        protected internal System.IO.Stream TslStream;

        /// <summary>
        /// Backing fields for the public events further down; only the events' add and remove
        /// accessors change them.
        /// </summary>
        protected internal CertificateEventHandler2 CrlNeededDelegate;
        protected internal CertificateEvent CACertificateNeededDelegate;
        protected internal CertificateLocationEvent BeforeCrlDownloadDelegate;
        protected internal CertificateDownloadEvent CrlDownloadedDelegate;
        protected internal CertificateDownloadEvent2 BeforeCaDownloadDelegate;
        protected internal LocationEvent CaDownloadedDelegate;
        protected internal CertificateRequestEvent BeforeOcspDownloadDelegate;
        protected internal CertificateLocationEvent2 OcspDownloadedDelegate;
        protected internal CertValidationEvent BeforeCertificateProcessingDelegate;
        protected internal CertValidityEvent AfterCertificateProcessingDelegate;
        protected internal CertificateEventHandler BeforeCertificateValidationDelegate;
        protected internal CertificateValidityEventHandler AfterCertificateValidationDelegate;

        /// <summary>
        /// Lets typed fields go through DisposeAndNull, which takes an object reference. The field
        /// is placed in an object variable, disposed, and whatever DisposeAndNull leaves in that
        /// variable is cast back into the field.
        /// </summary>
        private void Free<T>(ref T item) where T : class {
            object holder = item;
            ValueUtilities.DisposeAndNull(ref holder);
            item = (T)holder;
        }

        /// <summary>
        /// Returns the component to its initial state; the constructor and ClearState call it.
        /// Disposing the old validator before building a new one means the handlers attached below
        /// always belong to the current instance.
        /// </summary>
        internal void InitializeValidator() {
            this.Free(ref FValidator);

            FValidator = new SBCertValidator.TElX509CertificateValidator();
            // Each validator event is routed to the matching tsb* callback below. This wiring is
            // the only path from a running validation to the Listener and to lists the caller adds
            // to during the run.
            FValidator.OnCRLNeeded += new SBCertValidator.TSBCRLNeededEvent(this.tsbcrlNeededEventCallback);
            FValidator.OnCRLRetrieved += new SBCertValidator.TSBCRLRetrievedEvent(this.tsbcrlRetrievedEventCallback);
            FValidator.OnBeforeCRLRetrieverUse += new SBCertValidator.TSBBeforeCRLRetrieverUseEvent(this.tsbBeforeCRLRetrieverUseEventCallback);
            FValidator.OnBeforeCertificateRetrieverUse += new SBCertValidator.TSBBeforeCertificateRetrieverUseEvent(this.tsbBeforeCertificateRetrieverUseEventCallback);
            FValidator.OnCACertificateRetrieved += new SBCertValidator.TSBCACertificateRetrievedEvent(this.tsbcaCertificateRetrievedEventCallback);
            FValidator.OnBeforeOCSPClientUse += new SBCertValidator.TSBBeforeOCSPClientUseEvent(this.tsbBeforeOCSPClientUseEventCallback);
            FValidator.OnBeforeCertificateProcessing += new SBCertValidator.TSBBeforeCertificateProcessingEvent(this.tsbBeforeCertificateProcessingEventCallback);
            FValidator.OnAfterCertificateProcessing += new SBCertValidator.TSBAfterCertificateProcessingEvent(this.tsbAfterCertificateProcessingEventCallback);
            FValidator.OnBeforeCertificateValidation += new SBCertValidator.TSBBeforeCertificateValidationEvent(this.tsbBeforeCertificateValidationEventCallback);
            FValidator.OnAfterCertificateValidation += new SBCertValidator.TSBAfterCertificateValidationEvent(this.tsbAfterCertificateValidationEventCallback);
            FValidator.OnCACertificateNeeded += new SBCertValidator.TSBCACertificateNeededEvent(this.tsbcaCertificateNeededEventCallback);
            FValidator.OnCACertificateFound += new SBCertValidator.TSBCACertificateFoundEvent(this.tsbcaCertificateFoundEventCallback);
            FValidator.OnAfterCRLUse += new SBCertValidator.TSBAfterCRLUseEvent(this.tsbAfterCRLUseEventCallback);
            FValidator.OnAfterOCSPResponseUse += new SBCertValidator.TSBAfterOCSPResponseUseEvent(this.tsbAfterOCSPResponseUseEventCallback);
            FValidator.OnOCSPResponseSignerValid += new SBCertValidator.TSBOCSPResponseSignerValidEvent(this.tsbocspResponseSignerValidEventCallback);
            FValidator.OnCRLError += new SBCertValidator.TSBCertificateValidatorCRLErrorEvent(this.tsbCertificateValidatorCRLErrorEventCallback);
            FValidator.OnOCSPError += new SBCertValidator.TSBCertificateValidatorOCSPErrorEvent(this.tsbCertificateValidatorOCSPErrorEventCallback);

            // FKnownCert is replaced as well, so an issuer handed out earlier by
            // CACertificateNeeded does not survive the reset.
            this.Free(ref FKnownCert);
            FKnownCert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);

            // These reset calls need the option objects and State to exist already, which is why
            // the constructor creates them before calling this method.
            RetrievalOptions.ResetDefaults();
            NetworkOptions.ResetDefaults();
            ProxyOptions.ResetToDefaults();
            State.Reset();

            // entities
            this.SetCertificate(null);
            // Passing nulls also allocates fresh, empty holders. The non-null branch of
            // SetCurrentCertificates assigns into the holders without creating them, so this call
            // must run before any validator callback can fire.
            this.SetCurrentCertificates(null, null);

            // No TSL notification is running after a reset, so no stream is exposed.
            TslStream = null;

            // collections
            FTrustedCertificates.Clear();
            // This is the only place the internal storages are emptied; between resets they keep
            // whatever ApplySettingsToValidator and the retriever callbacks copied into them.
            FBlockedCertificates.Clear();
            FKnownCertificates.Clear();
            FKnownCRLs.Clear();

            // special state fields
            TrustedListState.ClearState();
            // The validation moment is fixed here, at reset time, and not at each Validate call.
            ValidationTime = SBDateUtils.__Global.DateTimeUtcNow();
        }

        /// <summary>
        /// Prepares the validator for one run and is called by each Validate method before
        /// validation. It clears the validator's lists, its OCSP responses and its log, and empties
        /// the used-material outputs in State so results never mix with an earlier run. It then
        /// copies the caller's lists in, maps the revocation mode and delta CRL preference, and
        /// resets the per-run result fields.
        /// </summary>
        protected internal void ApplySettingsToValidator() {
            FValidator.ClearTrustedCertificates();
            FValidator.ClearBlockedCertificates();
            FValidator.ClearKnownCertificates();
            FValidator.ClearKnownCRLs();
            FValidator.ClearKnownOCSPResponses();
            // Because the log is cleared here, LogText shows only the most recent run.
            FValidator.InternalLogger.Log.Clear();

            // DebriefValidator refills these output lists at the end of the run.
            State.ExtraSegment.Clear();
            State.SecondCursor.Clear();
            State.SecondMarker.Clear();

            // The trusted, blocked and known lists go first into the internal memory storages and
            // from there into the validator; the caller's list objects are never registered with
            // the validator directly.
            StorageCopier.CopyCertificates(State.ThirdSegment, FTrustedCertificates, false, false);
            StorageCopier.CopyCertificates(State.ActiveSegment, FBlockedCertificates, false, false);
            StorageCopier.CopyCertificates(State.SecondSegment, FKnownCertificates, false, false);
            StorageCopier.CopyCRLs(State.ActiveCursor, FKnownCRLs, false);
            FValidator.AddTrustedCertificates(FTrustedCertificates);
            FValidator.AddBlockedCertificates(FBlockedCertificates);
            FValidator.AddKnownCertificates(FKnownCertificates);
            FValidator.AddKnownCRLs(FKnownCRLs);
            // A null OCSP list is treated as empty, and each response's NativeResponse is
            // registered one at a time.
            if (State.ActiveMarker != null) {
                int lastIndex = State.ActiveMarker.Count - 1;
                for (int i = 0; i <= lastIndex; i++) {
                    FValidator.AddKnownOCSPResponses(State.ActiveMarker[i].NativeResponse);
                }
            }

            // State.Increment (RevocationCheck) picks the revocation policy. 0 turns checking off;
            // 2, 3 and 4 make CRL, OCSP or both mandatory; 5, 6 and 7 check CRL, OCSP or both
            // without mandatory per-method checks but still set MandatoryRevocationCheck. 1 and
            // any other value fall to default, which matches 7 except that it prefers OCSP. For
            // example, 3 sets CheckOCSP and MandatoryOCSPCheck and prefers OCSP.
            switch (State.Increment) {
                // RevocationCheckPreference is not assigned in this case and keeps its previous
                // value.
                case 0:
                    FValidator.CheckCRL = false;
                    FValidator.CheckOCSP = false;
                    FValidator.MandatoryCRLCheck = false;
                    FValidator.MandatoryOCSPCheck = false;
                    FValidator.MandatoryRevocationCheck = false;
                    break;
                // CRL only, and mandatory; OCSP is not consulted.
                case 2:
                    FValidator.CheckCRL = true;
                    FValidator.CheckOCSP = false;
                    FValidator.MandatoryCRLCheck = true;
                    FValidator.MandatoryOCSPCheck = false;
                    FValidator.MandatoryRevocationCheck = true;
                    FValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
                    break;
                // OCSP only, and mandatory; CRLs are not consulted.
                case 3:
                    FValidator.CheckCRL = false;
                    FValidator.CheckOCSP = true;
                    FValidator.MandatoryCRLCheck = false;
                    FValidator.MandatoryOCSPCheck = true;
                    FValidator.MandatoryRevocationCheck = true;
                    FValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
                    break;
                // Both methods are checked and both are mandatory.
                case 4:
                    FValidator.CheckCRL = true;
                    FValidator.CheckOCSP = true;
                    FValidator.MandatoryCRLCheck = true;
                    FValidator.MandatoryOCSPCheck = true;
                    FValidator.MandatoryRevocationCheck = true;
                    FValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpCheckBoth;
                    break;
                // Unlike case 2, a missing CRL is not made mandatory per method, although
                // MandatoryRevocationCheck stays true.
                case 5:    // best effort CRL
                    FValidator.CheckCRL = true;
                    FValidator.CheckOCSP = false;
                    FValidator.MandatoryCRLCheck = false;
                    FValidator.MandatoryOCSPCheck = false;
                    FValidator.MandatoryRevocationCheck = true;
                    FValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
                    break;
                // Mirrors case 5 for OCSP.
                case 6:    // best effor OCSP
                    FValidator.CheckCRL = false;
                    FValidator.CheckOCSP = true;
                    FValidator.MandatoryCRLCheck = false;
                    FValidator.MandatoryOCSPCheck = false;
                    FValidator.MandatoryRevocationCheck = true;
                    FValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
                    break;
                // Differs from the default branch only in preferring CRLs over OCSP.
                case 7: // best effort all
                    FValidator.CheckCRL = true;
                    FValidator.CheckOCSP = true;
                    FValidator.MandatoryCRLCheck = false;
                    FValidator.MandatoryOCSPCheck = false;
                    FValidator.MandatoryRevocationCheck = true;
                    FValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
                    break;
                // Also reached by the value 1, which has no case of its own.
                default: // best effor all
                    FValidator.CheckCRL = true;
                    FValidator.CheckOCSP = true;
                    FValidator.MandatoryCRLCheck = false;
                    FValidator.MandatoryOCSPCheck = false;
                    FValidator.MandatoryRevocationCheck = true;
                    FValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
                    break;
            }
            // Offset holds the DeltaCRLPreference configuration value. Only 1 selects complete
            // CRLs; every other value, 0 included, prefers delta CRLs.
            if (State.Offset == 1) {
                FValidator.DeltaCRLPreference = SBCertValidator.TSBDeltaCRLPreference.dcpPreferCompleteCRL;
            } else {
                FValidator.DeltaCRLPreference = SBCertValidator.TSBDeltaCRLPreference.dcpPreferDeltaCRL;
            }

            // The trusted-list settings are copied on every run, so changes made between runs take
            // effect at the next validation.
            FValidator.UseDefaultTrustedLists = TrustedListState.UseDefaultTrustedLists;
            FValidator.CustomTrustedLists.Text = TrustedListState.CustomTrustedLists;

            // The per-run results start from the same values DebriefValidator leaves behind: no
            // current certificates, ChainValidity 3 and reason 0. SecondCount 3 and FirstCount 0
            // stand as the published result until the run finishes.
            CurrentCertificate = null;
            CurrentCaCertificate = null;
            ChainValidity = 3;
            ValidationReason = 0;
            State.SecondCount = 3;
            State.FirstCount = 0;
            // A Terminate call made before validation starts is therefore discarded.
            StopRequested = false;
        }

        /// <summary>
        /// Publishes a run's outcome. It is called from the finally block of each Validate method,
        /// so it also runs when the validator throws; Validity then still holds the cvStorageError
        /// value the caller set at the start. It copies the validator's used certificates, CRLs and
        /// OCSP responses into State's output lists, clears the per-event state and stores the
        /// converted validity and reason.
        /// </summary>
        protected internal int DebriefValidator(SBX509.TSBCertificateValidity Validity, int Reason) {
            // The reason only passes through a ValidationResult2 before being read back out;
            // HasReason works on the same struct.
            ValidationResult2 result = default;
            result.ReasonCode = Reason;

            // The validator's used-material collections are read only here, after the run, into
            // lists that ApplySettingsToValidator emptied when the run started.
            StorageCopier.CopyCertificates(FValidator.UsedCertificates, State.ExtraSegment, false);
            StorageCopier.CopyCRLs(FValidator.UsedCRLs, State.SecondCursor, false, false);
            // Each used OCSP response is wrapped in a new OcspResponseHolder before it is appended
            // to the output list.
            if (FValidator.UsedOCSPResponses.Count > 0) {
                int lastIndex = FValidator.UsedOCSPResponses.Count - 1;
                for (int i = 0; i <= lastIndex; i++) {
                    OcspResponseHolder response;
                    response = new OcspResponseHolder();
                    // If Assign throws, the half-built holder is disposed and the exception goes
                    // on, so a failed holder is never appended to SecondMarker.
                    try {
                        response.NativeResponse.Assign(FValidator.UsedOCSPResponses[i] as SBOCSPClient.TElOCSPResponse);
                    } catch (Exception) {
                        this.Free(ref response);
                        throw;
                    }
                    // Reached only after Assign succeeded.
                    State.SecondMarker.AppendReference(response);
                }
            }

            // Current certificates are meaningful only inside a notification, so they are cleared
            // once the run ends.
            CurrentCertificate = null;
            CurrentCaCertificate = null;
            ChainValidity = 3;
            ValidationReason = 0;

            // The validator's enum verdict becomes the integer that the Validate methods return
            // and ValidationDetails exposes; the reason goes through PassThroughInt into
            // ValidityReasonCode.
            State.SecondCount = CryptoHelpers.ConvertCertificateValidity(Validity);
            State.FirstCount = CryptoHelpers.PassThroughInt(result.ReasonCode);
            return State.SecondCount;
        }


        /// <summary>
        /// Records the certificate pair of the current validator event for GetCurrentCertificate
        /// and GetCurrentCaCertificate. A non-null certificate is assigned into the existing
        /// holder, which InitializeValidator has already created. A null one disposes the holder,
        /// puts an empty one in its place and clears the exposed reference. For example, an event
        /// with a certificate but no CA leaves CurrentCertificate pointing at the refilled holder
        /// and CurrentCaCertificate null.
        /// </summary>
        protected internal void SetCurrentCertificates(SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate CACert) {
            if (Cert != null) {
                CurrentCertHolder.AssignCert(Cert, false);
                CurrentCertificate = CurrentCertHolder;
            } else {
                // The holder is replaced rather than emptied, so an entry a caller kept from an
                // earlier event is disposed at this point.
                this.Free(ref CurrentCertHolder);
                CurrentCertHolder = new CertificateEntry();
                CurrentCertificate = null;
            }
            // The CA side is handled independently, so an event can set one certificate and clear
            // the other.
            if (CACert != null) {
                CurrentCaCertHolder.AssignCert(CACert, false);
                CurrentCaCertificate = CurrentCaCertHolder;
            } else {
                this.Free(ref CurrentCaCertHolder);
                CurrentCaCertHolder = new CertificateEntry();
                CurrentCaCertificate = null;
            }
        }

        /// <summary>
        /// Asks the process-wide TSL manager whether Certificate is listed as trusted or qualified
        /// at ValidationTime, and writes the answer into TrustedListState. The manager is shared,
        /// so for the length of the call it is locked, its OfflineMode is replaced with this
        /// component's, and this component's download and store handlers are attached. The finally
        /// block undoes all three.
        /// </summary>
        protected internal void UpdateQualifiedStatus(SBX509.TElX509Certificate Certificate) {
            SBHTTPSClient.TElHTTPSClient client;
            SBCertValidator.TElX509CertificateValidator customValidator;
            bool qualified = false;
            bool trusted = false;

            // Results of an earlier lookup are discarded first, so an exception later in this
            // method leaves the state empty rather than stale.
            TrustedListState.ClearState();

            // A null certificate yields ServiceStatusCode 1 and no lookup.
            if (!StreamUtils.IsNotNull(Certificate)) {
                TrustedListState.ServiceStatusCode = 1;
                return;
            }
            TrustedListState.ServiceStatusCode = 0;
            // A client for downloads is created only when UsesCustomLists reports true; otherwise
            // null is passed to the manager.
            if (TrustedListState.UsesCustomLists()) {
                client = new SBHTTPSClient.TElHTTPSClient();
            } else {
                client = null;
            }
            // FValidator is passed to the manager for checking only when HasCustomLists reports
            // true.
            if (TrustedListState.HasCustomLists()) {
                customValidator = FValidator;
            } else {
                customValidator = null;
            }
            try {
                // The client gets the same proxy, socket and TLS settings as the validator's own
                // retrievals, and SetupCookieCaching is applied to it as well.
                if (StreamUtils.IsNotNull(client)) {
                    HttpProxyConfigurator.ApplySettings(client, NetworkOptions, RetrievalOptions, ProxyOptions);
                    SetupCookieCaching(client);
                }

                // Holds the manager's own offline setting so the finally block can restore it.
                bool savedOfflineMode = false;
                // Lock is taken before the try, so the Unlock in the finally runs only once the
                // lock is held.
                SBTrustedList.__Global.TSLManager().Lock();
                try {
                    savedOfflineMode = SBTrustedList.__Global.TSLManager().OfflineMode;
                    // The OfflineMode property reads FValidator.OfflineMode, so the lookup follows
                    // the same offline setting as validation.
                    SBTrustedList.__Global.TSLManager().OfflineMode = this.OfflineMode;
                    // Removing before adding leaves exactly one subscription of each handler, even
                    // if one had been left attached; with standard delegate removal, removing an
                    // absent handler has no effect.
                    SBTrustedList.__Global.TSLManager().OnDownloadTSL -= new SBTrustedList.TSBTSLManagerDownloadTSLEvent(this.OnDownloadTslHandler);
                    SBTrustedList.__Global.TSLManager().OnStoreTSL -= new SBTrustedList.TSBTSLManagerStoreTSLEvent(this.OnStoreTslHandler);
                    SBTrustedList.__Global.TSLManager().OnDownloadTSL += new SBTrustedList.TSBTSLManagerDownloadTSLEvent(this.OnDownloadTslHandler);
                    SBTrustedList.__Global.TSLManager().OnStoreTSL += new SBTrustedList.TSBTSLManagerStoreTSLEvent(this.OnStoreTslHandler);
                    // The ref arguments fill TrustedListState's list, provider, service and
                    // history instance; the trusted and qualified flags come back in the locals.
                    string status = SBTrustedList.__Global.TSLManager().GetQualifiedStatusEx(Certificate, null, TrustedListState.DefaultListsFlag, TrustedListState.FCustomTrustedLists, client, customValidator, ValidationTime, ref TrustedListState.TrustServiceList, ref TrustedListState.TrustServiceProvider, ref TrustedListState.FTSPService, ref TrustedListState.FTSPServiceHistoryInstance, ref trusted, ref qualified);
                    // The manager's status string is turned into the number exposed through
                    // TrustedListState.
                    TrustedListState.ServiceStatusCode = TslConfigProperties.ServiceStatusToCode(status);
                    TrustedListState.QualifiedFlag = qualified;
                    TrustedListState.TrustedFlag = trusted;
                } finally {
                    // Restored before Unlock, so the next caller that takes the lock sees the
                    // manager's own setting and handlers.
                    SBTrustedList.__Global.TSLManager().OfflineMode = savedOfflineMode;
                    SBTrustedList.__Global.TSLManager().OnDownloadTSL -= new SBTrustedList.TSBTSLManagerDownloadTSLEvent(this.OnDownloadTslHandler);
                    SBTrustedList.__Global.TSLManager().OnStoreTSL -= new SBTrustedList.TSBTSLManagerStoreTSLEvent(this.OnStoreTslHandler);
                    SBTrustedList.__Global.TSLManager().Unlock();
                }
            } finally {
                // The client created above is disposed after the lookup, whether or not the lookup
                // succeeded.
                this.Free(ref client);
            }
        }

        /// <summary>
        /// Raised when the validator needs CRLs for Certificate issued by CACertificate. With a
        /// Listener, the pair is recorded and the Listener told, and any CRLs then in KnownCrlList
        /// are copied into the storage returned to the validator. CRLs added to that list during
        /// the notification are supplied this way.
        /// </summary>
        protected internal void tsbcrlNeededEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, ref SBCRLStorage.TElCustomCRLStorage CRLs) {
            this.RaiseIntercept(0, "CertificateValidator.CRLNeeded.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.CRLNeeded.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.CRLNeeded.CACertificate", CACertificate);

            // A missing storage is replaced with a new memory storage, so there is always one to
            // fill, with or without a Listener.
            if (CRLs == null) {
                CRLs = new SBCRLStorage.TElMemoryCRLStorage();
            }
            if (Listener != null) {
                this.SetCurrentCertificates(Certificate, CACertificate);
                Listener.FireCRLNeeded(CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate));
                // A null or empty list copies nothing, and the storage goes back as the validator
                // passed it, or as newly created above.
                if (State.ActiveCursor != null && (State.ActiveCursor.Count > 0)) {
                    StorageCopier.CopyCRLs(State.ActiveCursor, CRLs, false);
                }
            }
        }

        /// <summary>
        /// Raised before the validator downloads a CRL from Location. With a Listener and a
        /// retriever, the Listener is told about the download. If KnownCrlList changed size during
        /// that notification and is not empty, the whole list is copied into FKnownCRLs. For
        /// example, 2 CRLs before and 3 after copies all 3; 2 before and 0 after copies nothing,
        /// and so does swapping one entry for another, which keeps the count at 2.
        /// </summary>
        protected internal void tsbBeforeCRLRetrieverUseEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location, ref SBCertRetriever.TElCustomCRLRetriever Retriever) {
            // HTTP and LDAP retrievers get this component's network, retrieval and TLS settings; a
            // retriever without a client, or of any other type, is left unchanged.
            if ((Retriever is SBHTTPCRL.TElHTTPCRLRetriever) && !((Retriever as SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient == null)) {
                HttpProxyConfigurator.ApplySettings((Retriever as SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient, NetworkOptions, RetrievalOptions, ProxyOptions);
            } else if ((Retriever is SBLDAPCRL.TElLDAPCRLRetriever) && !((Retriever as SBLDAPCRL.TElLDAPCRLRetriever).LDAPSClient == null)) {
                TlsSettingsApplier.ApplySettings((Retriever as SBLDAPCRL.TElLDAPCRLRetriever).LDAPSClient, NetworkOptions, RetrievalOptions, ProxyOptions);
            }

            // The intercepts run after the settings are applied, so anything they inspect or
            // change sees the configured client.
            this.RaiseIntercept(0, "CertificateValidator.BeforeCRLRetrieverUse.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.BeforeCRLRetrieverUse.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.BeforeCRLRetrieverUse.CACertificate", CACertificate);
            this.RaiseIntercept(0, "CertificateValidator.BeforeCRLRetrieverUse.Retriever", Retriever);
            if (Listener != null) {
                this.SetCurrentCertificates(Certificate, CACertificate);
                if (Retriever != null) {
                    int origCount;
                    int nowCount;
                    // A null list counts as 0 entries both before and after the notification.
                    if (State.ActiveCursor != null) {
                        origCount = State.ActiveCursor.Count;
                    } else {
                        origCount = 0;
                    }
                    Listener.FireBeforeCRLDownload(CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), Location);
                    if (this.State.ActiveCursor != null) {
                        nowCount = State.ActiveCursor.Count;
                    } else {
                        nowCount = 0;
                    }
                    // The whole list is copied, including entries that were already there before
                    // the notification.
                    if ((nowCount != origCount) && (nowCount != 0)) {
                        StorageCopier.CopyCRLs(State.ActiveCursor, FKnownCRLs, false);
                    }
                }
            }
        }

        /// <summary>
        /// Raised before the validator downloads a CA certificate from Location; it follows the
        /// same pattern as the CRL retriever callback. HTTP and LDAP clients are configured, the
        /// Listener receives BeforeCACertificateDownload, and if the known list (SecondSegment)
        /// changed size and is not empty, the whole list is copied into FKnownCertificates.
        /// </summary>
        protected internal void tsbBeforeCertificateRetrieverUseEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location, ref SBCertRetriever.TElCustomCertificateRetriever Retriever) {
            // A retriever of another type, or one without a client, is used as it is.
            if ((Retriever is SBHTTPCertRetriever.TElHTTPCertificateRetriever) && !((Retriever as SBHTTPCertRetriever.TElHTTPCertificateRetriever).HTTPClient == null)) {
                HttpProxyConfigurator.ApplySettings((Retriever as SBHTTPCertRetriever.TElHTTPCertificateRetriever).HTTPClient, NetworkOptions, RetrievalOptions, ProxyOptions);
            } else if ((Retriever is SBLDAPCertRetriever.TElLDAPCertificateRetriever) && !((Retriever as SBLDAPCertRetriever.TElLDAPCertificateRetriever).LDAPSClient == null)) {
                TlsSettingsApplier.ApplySettings((Retriever as SBLDAPCertRetriever.TElLDAPCertificateRetriever).LDAPSClient, NetworkOptions, RetrievalOptions, ProxyOptions);
            }
            this.RaiseIntercept(0, "CertificateValidator.BeforeCertificateRetrieverUse.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.BeforeCertificateRetrieverUse.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.BeforeCertificateRetrieverUse.Retriever", Retriever);
            if (Listener != null) {
                // Passing null clears the current CA certificate, because this event carries only
                // the subject certificate.
                this.SetCurrentCertificates(Certificate, null);
                if (Retriever != null) {
                    int origCount;
                    int nowCount;
                    // A null list counts as 0 entries, so creating a list with entries during the
                    // notification also triggers the copy.
                    if (State.SecondSegment != null) {
                        origCount = State.SecondSegment.Count;
                    } else {
                        origCount = 0;
                    }
                    Listener.FireBeforeCACertificateDownload(CryptoHelpers.GetCertSubjectDNString(Certificate), Location);
                    if (this.State.SecondSegment != null) {
                        nowCount = State.SecondSegment.Count;
                    } else {
                        nowCount = 0;
                    }
                    if ((nowCount != origCount) && (nowCount != 0)) {
                        StorageCopier.CopyCertificates(State.SecondSegment, FKnownCertificates, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Raised before the validator queries an OCSP responder at OCSPLocation. Only HTTP OCSP
        /// clients are configured. With a Listener and a client, if KnownOcspList changed size and
        /// is not empty, every response in it is registered with the validator again through
        /// AddKnownOCSPResponses, including those ApplySettingsToValidator already registered.
        /// </summary>
        protected internal void tsbBeforeOCSPClientUseEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, string OCSPLocation, ref SBOCSPClient.TElOCSPClient OCSPClient) {
            if ((OCSPClient is SBHTTPOCSPClient.TElHTTPOCSPClient) && !((OCSPClient as SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient == null)) {
                HttpProxyConfigurator.ApplySettings((OCSPClient as SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient, NetworkOptions, RetrievalOptions, ProxyOptions);
            }
            this.RaiseIntercept(0, "CertificateValidator.BeforeOCSPClientUse.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.BeforeOCSPClientUse.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.BeforeOCSPClientUse.CACertificate", CACertificate);
            this.RaiseIntercept(0, "CertificateValidator.BeforeOCSPClientUse.OCSPClient", OCSPClient);
            if (Listener != null) {
                int origCount;
                int nowCount;
                // Unlike the other retriever callbacks, the pair is recorded even when OCSPClient
                // is null.
                this.SetCurrentCertificates(Certificate, CACertificate);
                if (OCSPClient != null) {
                    if (this.State.ActiveMarker != null) {
                        origCount = State.ActiveMarker.Count;
                    } else {
                        origCount = 0;
                    }
                    Listener.FireBeforeOCSPDownload(CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), OCSPLocation);
                    if (this.State.ActiveMarker != null) {
                        nowCount = State.ActiveMarker.Count;
                    } else {
                        nowCount = 0;
                    }
                    // Same size test as the CRL and certificate callbacks, so a list that shrinks
                    // to 0 or keeps its count adds nothing.
                    if ((nowCount != origCount) && (nowCount != 0)) {
                        int lastIndex = State.ActiveMarker.Count - 1;
                        for (int i = 0; i <= lastIndex; i++) {
                            FValidator.AddKnownOCSPResponses(State.ActiveMarker[i].NativeResponse);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the Listener review and override the validator's verdict on one certificate.
        /// Without a Listener the by-ref parameters are left untouched.
        /// </summary>
        protected internal void tsbAfterCertificateProcessingEventCallback(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue) {
            this.RaiseIntercept(0, "CertificateValidator.AfterCertificateProcessing.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.AfterCertificateProcessing.Certificate", Certificate);
            if (Listener != null) {
                // StopRequested starts from the validator's own DoContinue, so the validator's
                // choice stands unless the Listener calls Terminate or sets the value through
                // these fields.
                StopRequested = !DoContinue;
                // The verdict is stored in integer form, where SetChainValidity and
                // SetValidationReason can change it during the notification.
                ChainValidity = CryptoHelpers.ConvertCertificateValidity(Validity);
                ValidationReason = CryptoHelpers.PassThroughInt(Reason);
                this.SetCurrentCertificates(Certificate, null);
                // Unlike the other callbacks, the subject name comes straight from
                // Certificate.SubjectRDN rather than through GetCertSubjectDNString.
                Listener.FireAfterCertificateProcessing(Certificate.SubjectRDN.SaveToDNString(), ChainValidity, ValidationReason);
                // The possibly changed integer verdict is converted back to the validator's enum.
                Validity = CryptoHelpers.ConvertCertificateValidity(ChainValidity);
                // On the way back the reason goes through NormalizeFlags instead of
                // PassThroughInt.
                Reason = CryptoHelpers.NormalizeFlags(ValidationReason);
                // For example, DoContinue true followed by a Terminate call in the Listener gives
                // StopRequested true, so the validator receives DoContinue false.
                DoContinue = !StopRequested;
            }
        }

        /// <summary>
        /// Same review step as tsbAfterCertificateProcessingEventCallback, but for the check of
        /// Certificate against its issuer, so both names are recorded and reported. Without a
        /// Listener, Validity, Reason and DoContinue pass back unchanged.
        /// </summary>
        protected internal void tsbAfterCertificateValidationEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue) {
            this.RaiseIntercept(0, "CertificateValidator.AfterCertificateValidation.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.AfterCertificateValidation.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.AfterCertificateValidation.CACertificate", CACertificate);
            if (Listener != null) {
                // As above: StopRequested, ChainValidity and ValidationReason are seeded from the
                // validator, exposed to the Listener, and then written back converted.
                StopRequested = !DoContinue;
                ChainValidity = CryptoHelpers.ConvertCertificateValidity(Validity);
                ValidationReason = CryptoHelpers.PassThroughInt(Reason);
                this.SetCurrentCertificates(Certificate, CACertificate);
                Listener.FireAfterCertificateValidation(CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), ChainValidity, ValidationReason);
                Validity = CryptoHelpers.ConvertCertificateValidity(ChainValidity);
                Reason = CryptoHelpers.NormalizeFlags(ValidationReason);
                DoContinue = !StopRequested;
            }
        }

        /// <summary>
        /// Supplies an issuer the validator could not find. After the Listener is told, the known
        /// list (SecondSegment) is scanned in order, and the first entry IsIssuerCertificate
        /// accepts is cloned into FKnownCert and returned; later matches are ignored. For example,
        /// if entries 0 and 2 both issued Certificate, only entry 0 is used.
        /// </summary>
        protected internal void tsbcaCertificateNeededEventCallback(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TElX509Certificate CACertificate) {
            this.RaiseIntercept(0, "CertificateValidator.CACertificateNeeded.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.CACertificateNeeded.Certificate", Certificate);
            // Cleared first, so with no Listener, no list or no match the validator gets no
            // issuer.
            CACertificate = null;
            if (Listener != null) {
                this.SetCurrentCertificates(Certificate, null);
                Listener.FireCACertificateNeeded(CryptoHelpers.GetCertSubjectDNString(Certificate));
                // The list is read after the notification, so a certificate the Listener adds to
                // it can be found in the same event.
                if (State.SecondSegment != null) {
                    int lastIndex = State.SecondSegment.Count - 1;
                    for (int i = 0; i <= lastIndex; i++) {
                        if (SBCustomCertStorage.__Global.IsIssuerCertificate(Certificate, State.SecondSegment[i].NativeCertificate, true)) {
                            // The returned object is this component's FKnownCert and is
                            // overwritten by the next match.
                            State.SecondSegment[i].NativeCertificate.Clone(FKnownCert, false);
                            CACertificate = FKnownCert;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A notification only: the downloaded CRL goes to the intercept, while the Listener
        /// receives the subject names and Location.
        /// </summary>
        protected internal void tsbcrlRetrievedEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location, SBCRL.TElAbstractCRL CRL) {
            this.RaiseIntercept(0, "CertificateValidator.CRLRetrieved.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.CRLRetrieved.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.CRLRetrieved.CACertificate", CACertificate);
            this.RaiseIntercept(0, "CertificateValidator.CRLRetrieved.CRL", CRL);
            if (Listener != null) {
                this.SetCurrentCertificates(Certificate, CACertificate);
                Listener.FireCRLDownloaded(CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), Location);
            }
        }

        /// <summary>
        /// A notification only; the Listener gets the subject certificate's name and Location,
        /// although both certificates are recorded as current.
        /// </summary>
        protected internal void tsbcaCertificateRetrievedEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location, SBX509.TElX509Certificate CACertificate) {
            this.RaiseIntercept(0, "CertificateValidator.CACertificateRetrieved.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.CACertificateRetrieved.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.CACertificateRetrieved.CACertificate", CACertificate);
            if (Listener != null) {
                this.SetCurrentCertificates(Certificate, CACertificate);
                Listener.FireCACertificateDownloaded(CryptoHelpers.GetCertSubjectDNString(Certificate), Location);
            }
        }

        /// <summary>
        /// Reports the validator's verdict before processing, converted to integer form; nothing
        /// the Listener changes here is written back.
        /// </summary>
        protected internal void tsbBeforeCertificateProcessingEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TSBCertificateValidity Validity, int Reason) {
            this.RaiseIntercept(0, "CertificateValidator.BeforeCertificateProcessing.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.BeforeCertificateProcessing.Certificate", Certificate);
            if (Listener != null) {
                this.SetCurrentCertificates(Certificate, null);
                Listener.FireBeforeCertificateProcessing(CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.ConvertCertificateValidity(Validity), CryptoHelpers.PassThroughInt(Reason));
            }
        }

        /// <summary>
        /// Records the pair and tells the Listener; this event has no result to write back.
        /// </summary>
        protected internal void tsbBeforeCertificateValidationEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate) {
            this.RaiseIntercept(0, "CertificateValidator.BeforeCertificateValidation.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.BeforeCertificateValidation.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.BeforeCertificateValidation.CACertificate", CACertificate);
            if (Listener != null) {
                this.SetCurrentCertificates(Certificate, CACertificate);
                Listener.FireBeforeCertificateValidation(CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate));
            }
        }

        /// <summary>
        /// Every CA certificate found is accepted, whether trusted or not; the Listener is not
        /// consulted.
        /// </summary>
        protected internal void tsbcaCertificateFoundEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, bool Trusted, ref bool Proceed) {
            this.RaiseIntercept(0, "CertificateValidator.CACertificateFound.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.CACertificateFound.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.CACertificateFound.CACertificate", CACertificate);
            // Set unconditionally, even when the intercepts above changed it.
            Proceed = true;
        }

        /// <summary>
        /// Intercept only: no Listener notification and no state change.
        /// </summary>
        protected internal void tsbAfterCRLUseEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBCRL.TElAbstractCRL CRL) {
            this.RaiseIntercept(0, "CertificateValidator.AfterCRLUse.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.AfterCRLUse.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.AfterCRLUse.CACertificate", CACertificate);
            this.RaiseIntercept(0, "CertificateValidator.AfterCRLUse.CRL", CRL);
        }

        /// <summary>
        /// Intercept only, like the CRL counterpart above.
        /// </summary>
        protected internal void tsbAfterOCSPResponseUseEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBOCSPClient.TElOCSPResponse Response) {
            this.RaiseIntercept(0, "CertificateValidator.AfterOCSPResponseUse.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.AfterOCSPResponseUse.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.AfterOCSPResponseUse.CACertificate", CACertificate);
            this.RaiseIntercept(0, "CertificateValidator.AfterOCSPResponseUse.OCSPResponse", Response);
        }

        /// <summary>
        /// Answers the validator from configuration alone, ignoring the signer certificate passed
        /// in.
        /// </summary>
        protected internal void tsbocspResponseSignerValidEventCallback(object Sender, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBOCSPClient.TElOCSPResponse Response, SBX509.TElX509Certificate SignerCertificate, ref bool SignerValid) {
            this.RaiseIntercept(0, "CertificateValidator.OCSPResponseSignerValid.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.OCSPResponseSignerValid.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.OCSPResponseSignerValid.CACertificate", CACertificate);
            this.RaiseIntercept(0, "CertificateValidator.OCSPResponseSignerValid.SignerCertificate", SignerCertificate);
            this.RaiseIntercept(0, "CertificateValidator.OCSPResponseSignerValid.OCSPResponse", Response);

            // True exactly when IgnoreBadOCSPChains is set, and false otherwise.
            SignerValid = FValidator.IgnoreBadOCSPChains;
        }

        /// <summary>
        /// Turns a CRL retrieval failure into a Listener error instead of an exception; without a
        /// Listener, nothing beyond the intercepts happens.
        /// </summary>
        protected internal void tsbCertificateValidatorCRLErrorEventCallback(object Sender, SBX509.TElX509Certificate Certificate, string Location, SBCertRetriever.TElCustomCRLRetriever Retriever, int ErrorCode) {
            this.RaiseIntercept(0, "CertificateValidator.CRLError.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.CRLError.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.CRLError.Retriever", Retriever);
            if (Listener != null) {
                this.SetCurrentCertificates(Certificate, null);
                // For example, ErrorCode 5 at location L produces the message "CRL error 5
                // (location: L)"; the numeric first argument goes to FireError unchanged.
                Listener.FireError(28311556, "CRL error " + SBStrUtils.__Global.IntToStr(ErrorCode) + " (location: " + Location + ")");
            }
        }

        /// <summary>
        /// Same as the CRL error callback, but for OCSP failures, with its own error number and an
        /// "OCSP error" message.
        /// </summary>
        protected internal void tsbCertificateValidatorOCSPErrorEventCallback(object Sender, SBX509.TElX509Certificate Certificate, string Location, SBOCSPClient.TElOCSPClient Client, int ErrorCode) {
            this.RaiseIntercept(0, "CertificateValidator.OCSPError.Validator", FValidator);
            this.RaiseIntercept(0, "CertificateValidator.OCSPError.Certificate", Certificate);
            this.RaiseIntercept(0, "CertificateValidator.OCSPError.OCSPClient", Client);
            if (Listener != null) {
                this.SetCurrentCertificates(Certificate, null);
                Listener.FireError(28311557, "OCSP error " + SBStrUtils.__Global.IntToStr(ErrorCode) + " (location: " + Location + ")");
            }
        }

        /// <summary>
        /// Leaves Validity and Reason exactly as they were passed in.
        /// </summary>
        protected internal void tsbCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason) {
        }

        /// <summary>
        /// Attached to the TSL manager only during UpdateQualifiedStatus. It exposes the manager's
        /// stream through TslStream while the Listener handles the DownloadTSL notification, so the
        /// Listener can read or replace the content with TSLContent or TSLContentHex. Without a
        /// Listener the stream is never exposed.
        /// </summary>
        protected internal void OnDownloadTslHandler(object sender, string name, System.IO.Stream stream) {
            if (Listener != null) {
                TslStream = stream;
                try {
                    Listener.FireNotification("DownloadTSL", name);
                } finally {
                    // Cleared in a finally block so the stream is hidden again even if the
                    // Listener throws.
                    TslStream = null;
                }
            }
        }

        /// <summary>
        /// Same pattern for the StoreTSL notification, giving the Listener the stream the manager
        /// is about to store.
        /// </summary>
        protected internal void OnStoreTslHandler(object sender, string name, System.IO.Stream stream) {
            if (Listener != null) {
                TslStream = stream;
                try {
                    Listener.FireNotification("StoreTSL", name);
                } finally {
                    TslStream = null;
                }
            }
        }

        /// <summary>
        /// Forwarded straight to FValidator, so the value is lost when InitializeValidator replaces
        /// the validator.
        /// </summary>
        public bool GetUseSystemStorages() {
            bool value = FValidator.UseSystemStorages;
            return value;
        }

        public void SetUseSystemStorages(bool value) {
            FValidator.UseSystemStorages = value;
        }

        /// <summary>
        /// Formatted by FormatDateTime; the setter below parses with ParseDateTime.
        /// </summary>
        public string GetValidationTimeText() {
            string value = ValueUtilities.FormatDateTime(ValidationTime);
            return value;
        }

        /// <summary>
        /// A text that parses to the zero date makes the Validate methods use the current UTC time
        /// when they are called.
        /// </summary>
        public void SetValidationTimeText(string value) {
            ValidationTime = ValueUtilities.ParseDateTime(value);
        }

        /// <summary>
        /// Stored in State.Increment and mapped onto the validator only in
        /// ApplySettingsToValidator, so a change takes effect at the next run; the value meanings
        /// are listed at that switch.
        /// </summary>
        public int GetRevocationCheck() {
            int value = State.Increment;
            return value;
        }

        public void SetRevocationCheck(int value) {
            State.Increment = value;
        }

        /// <summary>
        /// Also copied onto the TSL manager during UpdateQualifiedStatus.
        /// </summary>
        public bool GetOfflineMode() {
            bool value = FValidator.OfflineMode;
            return value;
        }

        public void SetOfflineMode(bool value) {
            FValidator.OfflineMode = value;
        }

        /// <summary>
        /// Forwarded to the validator; reset along with it.
        /// </summary>
        public int GetMaxValidationTime() {
            int value = FValidator.MaxValidationTime;
            return value;
        }

        public void SetMaxValidationTime(int value) {
            FValidator.MaxValidationTime = value;
        }

        /// <summary>
        /// The same validator flag the UseValidationCache configuration key reads and writes.
        /// </summary>
        public bool GetCacheValidationResults() {
            bool value = FValidator.CacheValidationResults;
            return value;
        }

        public void SetCacheValidationResults(bool value) {
            FValidator.CacheValidationResults = value;
        }

        /// <summary>
        /// Also reachable through the RevocationMomentGracePeriod configuration key.
        /// </summary>
        public int GetRevocationMomentGracePeriod() {
            int value = FValidator.RevocationMomentGracePeriod;
            return value;
        }

        public void SetRevocationMomentGracePeriod(int value) {
            FValidator.RevocationMomentGracePeriod = value;
        }

        /// <summary>
        /// Answers configuration names that no property covers, mostly by formatting a validator
        /// flag through the converter. Names are tested in order with StringEquals(..., true) or
        /// EqualsIgnoreCase, so the first match wins; unmatched names go to the base class.
        /// </summary>
        protected internal override string GetConfig(string name) {
            string result = default;
            if (SBStrUtils.__Global.StringEquals(name, "IgnoreSystemTrust", true)) {
                result = GetConverter().FormatBool(FValidator.IgnoreSystemTrust);
            } else if (SBStrUtils.__Global.StringEquals(name, "CheckStrongAlgorithmForTrusted", true)) {
                result = GetConverter().FormatBool(FValidator.CheckStrongAlgorithmForTrusted);
            } else if (SBStrUtils.__Global.StringEquals(name, "CheckValidityPeriodForTrusted", true)) {
                result = GetConverter().FormatBool(FValidator.CheckValidityPeriodForTrusted);
            } else if (SBStrUtils.__Global.StringEquals(name, "IgnoreCAKeyUsage", true)) {
                result = GetConverter().FormatBool(FValidator.IgnoreCAKeyUsage);
            } else if (SBStrUtils.__Global.StringEquals(name, "IgnoreRevocationKeyUsage", true)) {
                result = GetConverter().FormatBool(FValidator.IgnoreRevocationKeyUsage);
            } else if (SBStrUtils.__Global.StringEquals(name, "IgnoreSSLKeyUsage", true)) {
                result = GetConverter().FormatBool(FValidator.IgnoreSSLKeyUsage);
            } else if (SBStrUtils.__Global.StringEquals(name, "IgnoreBadOCSPChains", true)) {
                result = GetConverter().FormatBool(FValidator.IgnoreBadOCSPChains);
            } else if (SBStrUtils.__Global.StringEquals(name, "IgnoreCRLIssuerKeyID", true)) {
                result = GetConverter().FormatBool(FValidator.IgnoreCRLIssuerKeyID);
            } else if (SBStrUtils.__Global.StringEquals(name, "IgnoreCABasicConstraints", true)) {
                result = GetConverter().FormatBool(FValidator.IgnoreCABasicConstraints);
            } else if (SBStrUtils.__Global.StringEquals(name, "IgnoreCANameConstraints", true)) {
                result = GetConverter().FormatBool(FValidator.IgnoreCANameConstraints);
            } else if (SBStrUtils.__Global.StringEquals(name, "ValidateInvalidCertificates", true)) {
                result = GetConverter().FormatBool(FValidator.ValidateInvalidCertificates);
            } else if (SBStrUtils.__Global.StringEquals(name, "ForceCompleteChainValidationForTrusted", true)) {
                result = GetConverter().FormatBool(FValidator.ForceCompleteChainValidationForTrusted);
            } else if (SBStrUtils.__Global.StringEquals(name, "ForceRevocationCheckForRoot", true)) {
                result = GetConverter().FormatBool(FValidator.ForceRevocationCheckForRoot);
            } else if (SBStrUtils.__Global.StringEquals(name, "RevocationMomentGracePeriod", true)) {
                // Integer settings use FormatLong, while flags use FormatBool.
                result = GetConverter().FormatLong(FValidator.RevocationMomentGracePeriod);
            } else if (SBStrUtils.__Global.StringEquals(name, "DeltaCRLPreference", true)) {
                // Read from State.Offset rather than the validator, because
                // ApplySettingsToValidator maps it onto the validator's enum only at run time.
                result = GetConverter().FormatLong(State.Offset);
            } else if (SBStrUtils.__Global.StringEquals(name, "ImplicitlyTrustSelfSignedCertificates", true)) {
                result = GetConverter().FormatBool(FValidator.ImplicitlyTrustSelfSignedCertificates);
            } else if (SBStrUtils.__Global.StringEquals(name, "LookupCRLByNameIfDPNotPresent", true)) {
                result = GetConverter().FormatBool(FValidator.LookupCRLByNameIfDPNotPresent);
            } else if (SBStrUtils.__Global.StringEquals(name, "SkipSubjectNameIfAltNameExists", true)) {
                result = GetConverter().FormatBool(FValidator.SkipSubjectNameIfAltNameExists);
            } else if (SBStrUtils.__Global.StringEquals(name, "WeakAlgorithmHandlingMode", true)) {
                // The validator's enum is converted to the integer form that SetConfig accepts
                // back.
                result = GetConverter().FormatLong(CryptoHelpers.ConvertWeakAlgorithmHandlingMode(FValidator.WeakAlgorithmHandlingMode));
            } else if (SBStrUtils.__Global.StringEquals(name, "CrossCertificationValidationStrategy", true)) {
                result = GetConverter().FormatLong(CryptoHelpers.ConvertCrossCertificationValidationStrategy(FValidator.CrossCertificationValidationStrategy));
            } else if (SBStrUtils.__Global.StringEquals(name, "CacheValidityTime", true)) {
                result = GetConverter().FormatLong(FValidator.CacheValidityTime);
            } else if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true)) {
                // The custom trusted-list text exactly as stored by SetConfig.
                result = GetConverter().FormatString(TrustedListState.CustomTrustedLists);
            } else if (SBStrUtils.__Global.StringEquals(name, "TSLContent", true)) {
                // Useful only inside a DownloadTSL or StoreTSL notification; anywhere else
                // TslStream is null and an empty string is returned. The stream's bytes are read
                // and decoded as UTF-8.
                if (StreamUtils.IsNotNull(TslStream)) {
                    try {
                        result = GetConverter().FormatString(SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(TslStream)));
                    } catch (Exception ex) {
                        StreamUtils.RethrowIfError(ex);
                    }
                } else {
                    result = GetConverter().FormatString("");
                }
            } else if (SBStrUtils.__Global.StringEquals(name, "TSLContentHex", true)) {
                // Same stream and the same notification-only rule, but the bytes are formatted by
                // FormatBytes instead of decoded.
                if (StreamUtils.IsNotNull(TslStream)) {
                    try {
                        result = GetConverter().FormatBytes(StreamUtils.ReadAllBytes(TslStream));
                    } catch (Exception ex) {
                        StreamUtils.RethrowIfError(ex);
                    }
                } else {
                    result = GetConverter().FormatString("");
                }
            } else if (TslConfigProperties.IsTslConfigProperty(name)) {
                result = TrustedListState.GetConfigProp(name);
            } else if (SBStrUtils.__Global.StringEquals(name, "UseMicrosoftCTL", true)) {
                result = GetConverter().FormatBool(FValidator.UseMicrosoftCTL);
            } else if (SBStrUtils.__Global.StringEquals(name, "UseEnvStorages", true)) {
                result = GetConverter().FormatBool(FValidator.UseEnvStorages);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrust")) {
                result = GetConverter().FormatBool(FValidator.EvaluateSystemTrust);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSSL")) {
                result = GetConverter().FormatBool(FValidator.EvaluateSystemTrustForSSL);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSelfSignedCertificates")) {
                result = GetConverter().FormatBool(FValidator.EvaluateSystemTrustForSelfSignedCertificates);
            } else if (SBStrUtils.__Global.StringEquals(name, "IgnoreOCSPNoCheckExtension", true)) {
                result = GetConverter().FormatBool(FValidator.IgnoreOCSPNoCheckExtension);
            } else if (SBStrUtils.__Global.StringEquals(name, "UseValidationCache", true)) {
                // UseValidationCache is a second name for the CacheValidationResults flag.
                result = GetConverter().FormatBool(FValidator.CacheValidationResults);
            } else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainLoops", true)) {
                result = GetConverter().FormatBool(FValidator.IgnoreChainLoops);
            } else if (SBStrUtils.__Global.StringEquals(name, "DislikeOpenEndedOCSPs", true)) {
                result = GetConverter().FormatBool(FValidator.DislikeOpenEndedOCSPs);
            } else {
                // Anything not matched above goes to the base class.
                result = base.GetConfig(name);
            }

            return result;
        }

        /// <summary>
        /// Mirror of GetConfig for the writable names. Values are parsed with the converter and
        /// stored on the validator, in State.Offset or in TrustedListState. Trusted-list result
        /// names have no branch here and go to the base class with every other unmatched name.
        /// </summary>
        protected internal override void SetConfig(string name, string value) {
            if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreSystemTrust")) {
                FValidator.IgnoreSystemTrust = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "CheckStrongAlgorithmForTrusted")) {
                FValidator.CheckStrongAlgorithmForTrusted = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "CheckValidityPeriodForTrusted")) {
                FValidator.CheckValidityPeriodForTrusted = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreCAKeyUsage")) {
                FValidator.IgnoreCAKeyUsage = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreRevocationKeyUsage")) {
                FValidator.IgnoreRevocationKeyUsage = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreSSLKeyUsage")) {
                FValidator.IgnoreSSLKeyUsage = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreBadOCSPChains")) {
                FValidator.IgnoreBadOCSPChains = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreCRLIssuerKeyID")) {
                FValidator.IgnoreCRLIssuerKeyID = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreCABasicConstraints")) {
                FValidator.IgnoreCABasicConstraints = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreCANameConstraints")) {
                FValidator.IgnoreCANameConstraints = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ValidateInvalidCertificates")) {
                FValidator.ValidateInvalidCertificates = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ForceCompleteChainValidationForTrusted")) {
                FValidator.ForceCompleteChainValidationForTrusted = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ForceRevocationCheckForRoot")) {
                FValidator.ForceRevocationCheckForRoot = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "RevocationMomentGracePeriod")) {
                FValidator.RevocationMomentGracePeriod = GetConverter().ParseIntValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "DeltaCRLPreference")) {
                // Stored without a range check; ApplySettingsToValidator treats 1 as complete CRLs
                // and any other value as delta CRLs.
                State.Offset = GetConverter().ParseIntValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "ImplicitlyTrustSelfSignedCertificates")) {
                FValidator.ImplicitlyTrustSelfSignedCertificates = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "LookupCRLByNameIfDPNotPresent")) {
                FValidator.LookupCRLByNameIfDPNotPresent = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SkipSubjectNameIfAltNameExists")) {
                FValidator.SkipSubjectNameIfAltNameExists = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "WeakAlgorithmHandlingMode")) {
                // The integer is converted back to the validator's enum, the reverse of the
                // GetConfig branch.
                FValidator.WeakAlgorithmHandlingMode = CryptoHelpers.ConvertWeakAlgorithmHandlingModeBack(GetConverter().ParseIntValue(value));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "CrossCertificationValidationStrategy")) {
                FValidator.CrossCertificationValidationStrategy = CryptoHelpers.ConvertCrossCertificationValidationStrategyBack(GetConverter().ParseIntValue(value));
            } else if (ValueUtilities.EqualsIgnoreCase(name, "CacheValidityTime")) {
                FValidator.CacheValidityTime = GetConverter().ParseIntValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "CustomTSLs")) {
                // Stored through FormatRaw and copied to the validator's CustomTrustedLists at the
                // next run.
                TrustedListState.CustomTrustedLists = GetConverter().FormatRaw(value);
            } else if (SBStrUtils.__Global.StringEquals(name, "TSLContent", true)) {
                if (StreamUtils.IsNotNull(TslStream)) {
                    try {
                        SBStreams.__Global.StreamSetSize(TslStream, 0L);
                        SBStreams.__Global.StreamWrite(TslStream, SBStrUtils.__Global.StrToUTF8(value));
                    } catch (Exception ex) {
                        // Any failure is raised again through ThrowWithCode with an "Invalid
                        // value" message.
                        StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
                    }
                }
            } else if (SBStrUtils.__Global.StringEquals(name, "TSLContentHex", true)) {
                // value is parsed into bytes by the converter; a parse failure is reported the
                // same way as a write failure.
                if (StreamUtils.IsNotNull(TslStream)) {
                    try {
                        SBStreams.__Global.StreamSetSize(TslStream, 0L);
                        SBStreams.__Global.StreamWrite(TslStream, GetConverter().ParseBytesValue(value));
                    } catch (Exception ex) {
                        StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
                    }
                }
            } else if (ValueUtilities.EqualsIgnoreCase(name, "UseMicrosoftCTL")) {
                FValidator.UseMicrosoftCTL = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "UseEnvStorages")) {
                FValidator.UseEnvStorages = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrust")) {
                FValidator.EvaluateSystemTrust = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSSL")) {
                FValidator.EvaluateSystemTrustForSSL = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "EvaluateSystemTrustForSelfSignedCertificates")) {
                FValidator.EvaluateSystemTrustForSelfSignedCertificates = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreOCSPNoCheckExtension")) {
                FValidator.IgnoreOCSPNoCheckExtension = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "UseValidationCache")) {
                FValidator.CacheValidationResults = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreChainLoops")) {
                FValidator.IgnoreChainLoops = GetConverter().ParseBoolValue(value);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "DislikeOpenEndedOCSPs")) {
                FValidator.DislikeOpenEndedOCSPs = GetConverter().ParseBoolValue(value);
            } else {
                // Unmatched names go to the base class.
                base.SetConfig(name, value);
            }
        }

        /// <summary>
        /// The base state is cleared first, then the validator is rebuilt, so every setting held on
        /// FValidator returns to its default.
        /// </summary>
        protected internal override void ClearState() {
            base.ClearState();
            InitializeValidator();
        }

        /// <summary>
        /// Returns the component's own entry, not the one the caller passed in.
        /// </summary>
        public CertificateEntry GetCertificate() {
            CertificateEntry value = Certificate;
            return value;
        }

        /// <summary>
        /// The old entry is disposed first. A non-null value has its native certificate cloned into
        /// a new CertificateEntry, so the component keeps its own entry. A null value leaves
        /// Certificate as DisposeAndNull left it, and the Validate methods reject that.
        /// </summary>
        public void SetCertificate(CertificateEntry value) {
            this.Free(ref Certificate);
            if (StreamUtils.IsNotNull(value)) {
                Certificate = new CertificateEntry();
                value.NativeCertificate.Clone(Certificate.NativeCertificate, true);
            }
        }

        /// <summary>
        /// Returns the State list itself, so entries the caller adds are seen at the next run and,
        /// during notifications, by CACertificateNeeded and the certificate retriever callback.
        /// </summary>
        public CertificateList2 GetCertificateList() {
            CertificateList2 value = State.SecondSegment;
            return value;
        }

        /// <summary>
        /// Stores the reference; the list is copied into FKnownCertificates only when a run starts
        /// or by the retriever callback.
        /// </summary>
        public void SetCertificateList(CertificateList2 value) {
            State.SecondSegment = value;
        }

        /// <summary>
        /// The list copied into FTrustedCertificates at each run.
        /// </summary>
        public CertificateList2 GetTrustedList() {
            CertificateList2 value = State.ThirdSegment;
            return value;
        }

        public void SetTrustedList(CertificateList2 value) {
            State.ThirdSegment = value;
        }

        /// <summary>
        /// The list copied into FBlockedCertificates at each run.
        /// </summary>
        public CertificateList2 GetBlockedList() {
            CertificateList2 value = State.ActiveSegment;
            return value;
        }

        public void SetBlockedList(CertificateList2 value) {
            State.ActiveSegment = value;
        }

        /// <summary>
        /// Also read by the CRL callbacks during a run.
        /// </summary>
        public CrlList GetCrlList() {
            CrlList value = State.ActiveCursor;
            return value;
        }

        public void SetCrlList(CrlList value) {
            State.ActiveCursor = value;
        }

        /// <summary>
        /// Also re-read by the OCSP client callback during a run.
        /// </summary>
        public OcspResponseList GetOcspList() {
            OcspResponseList value = State.ActiveMarker;
            return value;
        }

        public void SetOcspList(OcspResponseList value) {
            State.ActiveMarker = value;
        }

        /// <summary>
        /// The reason code stored by DebriefValidator; 0 until the first run ends.
        /// </summary>
        public int GetValidityReasonCode() {
            int value = State.FirstCount;
            return value;
        }

        /// <summary>
        /// The final validity stored by DebriefValidator, equal to the last Validate return value.
        /// </summary>
        public int GetValidationDetails() {
            int value = State.SecondCount;
            return value;
        }

        /// <summary>
        /// Filled at the end of a run and emptied when the next run starts.
        /// </summary>
        public CertificateList2 GetUsedCertificates() {
            CertificateList2 value = State.ExtraSegment;
            return value;
        }

        public CrlList GetUsedCrls() {
            CrlList value = State.SecondCursor;
            return value;
        }

        public OcspResponseList GetUsedOcspResponses() {
            OcspResponseList value = State.SecondMarker;
            return value;
        }

        /// <summary>
        /// Meaningful only inside a notification; DebriefValidator sets it to null when the run
        /// ends.
        /// </summary>
        public CertificateEntry GetCurrentCertificate() {
            CertificateEntry value = CurrentCertificate;
            return value;
        }

        public CertificateEntry GetCurrentCaCertificate() {
            CertificateEntry value = CurrentCaCertificate;
            return value;
        }

        /// <summary>
        /// The per-event verdict, not the final result; see ValidationDetails for that.
        /// </summary>
        public int GetChainValidity() {
            int value = ChainValidity;
            return value;
        }

        /// <summary>
        /// A value set during an After* notification is written back to the validator when the
        /// Listener returns.
        /// </summary>
        public void SetChainValidity(int value) {
            ChainValidity = value;
        }

        public int GetValidationReason() {
            int value = ValidationReason;
            return value;
        }

        public void SetValidationReason(int value) {
            ValidationReason = value;
        }

        /// <summary>
        /// The validator's log text, cleared at the start of each run.
        /// </summary>
        public string GetLogText() {
            string value = FValidator.InternalLogger.Log.Text;
            return value;
        }

        /// <summary>
        /// Returns the live object; changes apply to clients configured from then on.
        /// </summary>
        public ProxyOptions GetRetrievalOptions() {
            ProxyOptions value = RetrievalOptions;
            return value;
        }

        public SocketSettingsStore GetNetworkOptions() {
            SocketSettingsStore value = NetworkOptions;
            return value;
        }

        public TlsSettingsData GetProxyOptions() {
            TlsSettingsData value = ProxyOptions;
            return value;
        }

        /// <summary>
        /// Returns default, which is null for this list type; SetEmptyList discards its argument.
        /// </summary>
        public CertificateList2 GetEmptyList() {
            CertificateList2 value = default;
            return value;
        }

        public void SetEmptyList(CertificateList2 value) {
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public CertificateList2 GetNullList() {
            CertificateList2 value = default;
            return value;
        }

        /// <summary>
        /// Holds both the trusted-list settings and the results of the last qualified-status
        /// lookup.
        /// </summary>
        public QualifiedInfoCore GetTrustedListState() {
            QualifiedInfoCore value = TrustedListState;
            return value;
        }

        /// <summary>
        /// Also decides whether Validate follows validation with UpdateQualifiedStatus.
        /// </summary>
        public bool GetCheckTrustedLists() {
            bool value = FValidator.CheckTrustedLists;
            return value;
        }

        public void SetCheckTrustedLists(bool value) {
            FValidator.CheckTrustedLists = value;
        }

        /// <summary>
        /// Builds the storages, option objects, State and TrustedListState before calling
        /// InitializeValidator, because that method resets and clears all of them.
        /// </summary>
        public CertificateValidator2(object owner, object context) : base(owner, context) {
            // An owner that does not implement the events interface leaves Listener null, and
            // validation then runs without notifications.
            if (owner is ICertificateValidationEvents) {
                Listener = (ICertificateValidationEvents)owner;
            }
            FTrustedCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            FBlockedCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            FKnownCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            FKnownCRLs = new SBCRLStorage.TElMemoryCRLStorage();
            // InitializeValidator disposes this certificate and replaces it with a new one
            // straight away.
            FKnownCert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
            RetrievalOptions = new ProxyOptions();
            NetworkOptions = new SocketSettingsStore();
            ProxyOptions = new TlsSettingsData();
            State = new LayoutState();
            TrustedListState = new QualifiedInfoCore();

            // Creates the validator and attaches its callbacks; it must run after every object it
            // resets exists.
            this.InitializeValidator();

            // Called last, after the component is fully initialized.
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }

        /// <summary>
        /// Disposes everything the component created. Listener and TslStream are only references
        /// and are not disposed here.
        /// </summary>
        public override void DisposeManaged() {
            this.Free(ref FValidator);
            this.Free(ref FTrustedCertificates);
            this.Free(ref FBlockedCertificates);
            this.Free(ref FKnownCertificates);
            this.Free(ref FKnownCRLs);
            this.Free(ref FKnownCert);
            this.Free(ref Certificate);
            this.Free(ref CurrentCertHolder);
            this.Free(ref CurrentCaCertHolder);
            this.Free(ref State);
            this.Free(ref RetrievalOptions);
            this.Free(ref NetworkOptions);
            this.Free(ref ProxyOptions);
            this.Free(ref TrustedListState);
            // Runs after this class's members are freed.
            base.DisposeManaged();
        }

        /// <summary>
        /// Passes the shared factory to RegisterFactory, which calls Open2 on
        /// ProviderSettings.ProviderFactory.Instance and does not use its argument.
        /// </summary>
        public static void RegisterFactoryInstance() {
            RegisterFactory(CertificateValidator2.CertificateValidatorFactory.Instance);
        }

        /// <summary>
        /// The reverse of RegisterFactoryInstance, through Close2.
        /// </summary>
        public static void UnregisterFactoryInstance() {
            UnregisterFactory(CertificateValidator2.CertificateValidatorFactory.Instance);
        }

        /// <summary>
        /// Runs a general chain validation of Certificate and returns the converted validity, which
        /// is also stored as ValidationDetails. Only this method follows up with a qualified-status
        /// lookup, and only when CheckTrustedLists is set and the validator returned normally.
        /// </summary>
        [MethodInfoAttribute("Validate")]
        [return: LabelAttribute("ChainValidity")]
        public int Validate() {
            // Checked before any state is touched, so a failed call leaves the previous results in
            // place.
            if (Certificate == null) {
                ValueUtilities.ThrowWithCode(1048578, "No certificate provided");
            }
            // Starts at cvStorageError, so if the validator throws before setting it,
            // DebriefValidator still records a failure value.
            SBX509.TSBCertificateValidity L_Validity = SBX509.TSBCertificateValidity.cvStorageError;
            int L_Reason = 0;
            // Trusted-list results from the previous run are cleared even when CheckTrustedLists
            // is off.
            TrustedListState.ClearState();
            this.ApplySettingsToValidator();
            try {
                this.RaiseIntercept(0, "CertificateValidator.BeforeValidate.Validator", FValidator);
                // A zero date, which InitializeValidator never leaves, is replaced by the current
                // UTC time and kept for later runs.
                if (ValueUtilities.IsZeroDate(ValidationTime)) {
                    ValidationTime = SBDateUtils.__Global.DateTimeUtcNow();
                }
                FValidator.Validate(Certificate.NativeCertificate, null, true, ValidationTime, ref L_Validity, ref L_Reason);
                this.RaiseIntercept(0, "CertificateValidator.AfterValidate.Validator", FValidator);
            } finally {
                // In the finally block, so used material and results are published even when the
                // validator throws.
                this.DebriefValidator(L_Validity, L_Reason);
            }
            // Reached only when validation did not throw; the lookup uses the same ValidationTime.
            if (FValidator.CheckTrustedLists) {
                this.UpdateQualifiedStatus(Certificate.NativeCertificate);
            }
            // Returns the value DebriefValidator stored, not L_Validity itself.
            return State.SecondCount;
        }

        /// <summary>
        /// Only sets StopRequested. It stops a run when the next After* callback with a Listener
        /// turns it into DoContinue false; before a run starts it has no effect, because
        /// ApplySettingsToValidator clears the flag.
        /// </summary>
        [MethodInfoAttribute("Terminate")]
        public void Terminate() {
            StopRequested = true;
        }

        /// <summary>
        /// Same sequence as Validate, but the validator also checks Certificate for use with
        /// emailAddress; no qualified-status lookup follows.
        /// </summary>
        [MethodInfoAttribute("ValidateForSMIME")]
        [return: LabelAttribute("ChainValidity")]
        public int ValidateForSMIME(string emailAddress) {
            if (Certificate == null) {
                ValueUtilities.ThrowWithCode(1048578, "No certificate provided");
            }
            SBX509.TSBCertificateValidity L_Validity = SBX509.TSBCertificateValidity.cvStorageError;
            int L_Reason = 0;
            TrustedListState.ClearState();
            this.ApplySettingsToValidator();
            try {
                this.RaiseIntercept(0, "CertificateValidator.BeforeValidate.Validator", FValidator);
                if (ValueUtilities.IsZeroDate(ValidationTime)) {
                    ValidationTime = SBDateUtils.__Global.DateTimeUtcNow();
                }
                // Takes the same null, true and ValidationTime arguments as Validate, plus the
                // email address.
                FValidator.ValidateForSMIME(Certificate.NativeCertificate, emailAddress, null, true, ValidationTime, ref L_Validity, ref L_Reason);
                this.RaiseIntercept(0, "CertificateValidator.AfterValidate.Validator", FValidator);
            } finally {
                this.DebriefValidator(L_Validity, L_Reason);
            }
            return State.SecondCount;
        }

        /// <summary>
        /// Same sequence as Validate, but the validator also checks Certificate against domainName
        /// and ipAddress; no qualified-status lookup follows.
        /// </summary>
        [MethodInfoAttribute("ValidateForSSL")]
        [return: LabelAttribute("ChainValidity")]
        public int ValidateForSSL(string domainName, string ipAddress) {
            if (Certificate == null) {
                ValueUtilities.ThrowWithCode(1048578, "No certificate provided");
            }
            SBX509.TSBCertificateValidity L_Validity = SBX509.TSBCertificateValidity.cvStorageError;
            int L_Reason = 0;
            TrustedListState.ClearState();
            this.ApplySettingsToValidator();
            try {
                this.RaiseIntercept(0, "CertificateValidator.BeforeValidate.Validator", FValidator);
                if (ValueUtilities.IsZeroDate(ValidationTime)) {
                    ValidationTime = SBDateUtils.__Global.DateTimeUtcNow();
                }
                // The certificate is always checked in the server role (hrServer).
                FValidator.ValidateForSSL(Certificate.NativeCertificate, domainName, ipAddress, SBTypes.TSBHostRole.hrServer, null, true, ValidationTime, ref L_Validity, ref L_Reason);
                this.RaiseIntercept(0, "CertificateValidator.AfterValidate.Validator", FValidator);
            } finally {
                this.DebriefValidator(L_Validity, L_Reason);
            }
            return State.SecondCount;
        }

        /// <summary>
        /// ResetCertificateCache is static, so the cache is cleared for every validator in the
        /// process, not just this one; the intercept still receives this component's validator.
        /// </summary>
        [MethodInfoAttribute("ResetCache")]
        public void ResetCache() {
            this.RaiseIntercept(0, "CertificateValidator.BeforeResetCache.Validator", FValidator);
            SBCertValidator.TElX509CertificateValidator.ResetCertificateCache();
        }

        /// <summary>
        /// Removes cache records older than CacheValidityTime, measured from the current UTC time;
        /// this is also static and shared by all validators.
        /// </summary>
        [MethodInfoAttribute("RefreshCache")]
        public void RefreshCache() {
            this.RaiseIntercept(0, "CertificateValidator.BeforeRefreshCache.Validator", FValidator);
            SBCertValidator.TElX509CertificateValidator.ClearOutdatedCacheRecords(SBDateUtils.__Global.DateTimeUtcNow(), FValidator.CacheValidityTime);
        }

        /// <summary>
        /// Runs the qualified-status lookup on its own, without validating, at the current
        /// ValidationTime.
        /// </summary>
        public void UpdateQualifiedStatusNow() {
            if (Certificate == null) {
                ValueUtilities.ThrowWithCode(1048578, "No certificate provided");
            }
            this.UpdateQualifiedStatus(Certificate.NativeCertificate);
        }

        /// <summary>
        /// Turns a public trusted-list field name into a configuration name and reads it through
        /// GetConfig. Field names match without regard to case. Fields routed through
        /// GetTslQualifiedName get a non-empty qualifier appended in brackets. For example, field
        /// "SchemeName" with qualifier "en" reads "TSLSchemeName[en]", and with a null or empty
        /// qualifier it reads "TSLSchemeName".
        /// </summary>
        public string GetTslFieldValue(string field, string qualifier) {
            // The context carries the qualifier and this component to GetTslQualifiedName; fields
            // read with plain GetConfig ignore the qualifier.
            TslQueryContext context = default;
            context.Qualifier = qualifier;
            context.Owner = this;
            string result;
            if (ValueUtilities.EqualsIgnoreCase(field, "VersionIdentifier")) {
                result = GetConfig("TSLVersionIdentifier");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "SequenceNumber")) {
                result = GetConfig("TSLSequenceNumber");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "Type")) {
                result = GetConfig("TSLType");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "SchemeName")) {
                result = GetTslQualifiedName(ref context, "TSLSchemeName");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "SchemeOperatorName")) {
                result = GetTslQualifiedName(ref context, "TSLSchemeOperatorName");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "SchemeOperatorAddress")) {
                result = GetConfig("TSLSchemeOperatorAddress");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "SchemeInformationURI")) {
                result = GetTslQualifiedName(ref context, "TSLSchemeInformationURI");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "StatusDeterminationApproach")) {
                result = GetConfig("TSLStatusDeterminationApproach");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "SchemeTypeCommunityRules")) {
                result = GetTslQualifiedName(ref context, "TSLSchemeTypeCommunityRules");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "SchemeTerritory")) {
                result = GetConfig("TSLSchemeTerritory");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "Policies")) {
                result = GetTslQualifiedName(ref context, "TSLPolicies");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "LegalNotices")) {
                result = GetTslQualifiedName(ref context, "TSLLegalNotices");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "HistoricalInformationPeriod")) {
                result = GetConfig("TSLHistoricalInformationPeriod");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "ListIssueDateTime")) {
                result = GetConfig("TSLListIssueDateTime");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "NextUpdate")) {
                result = GetConfig("TSLNextUpdate");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "DistributionPoints")) {
                result = GetConfig("TSLDistributionPoints");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "SchemeExtensions")) {
                result = GetConfig("TSLSchemeExtensions");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPXML")) {
                result = GetConfig("TSLTSPXML");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPName")) {
                result = GetTslQualifiedName(ref context, "TSLTSPName");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPTradeName")) {
                result = GetTslQualifiedName(ref context, "TSLTSPTradeName");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPInformationURI")) {
                result = GetTslQualifiedName(ref context, "TSLTSPInformationURI");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPAddress")) {
                result = GetConfig("TSLTSPAddress");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPInformationExtensions")) {
                result = GetConfig("TSLTSPInformationExtensions");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPServiceXML")) {
                result = GetConfig("TSLTSPServiceXML");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPServiceTypeIdentifier")) {
                result = GetConfig("TSLTSPServiceTypeIdentifier");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPServiceName")) {
                result = GetTslQualifiedName(ref context, "TSLTSPServiceName");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPServiceStatus")) {
                result = GetConfig("TSLTSPServiceStatus");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPServiceStatusStartingTime")) {
                result = GetConfig("TSLTSPServiceStatusStartingTime");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPSchemeServiceDefinitionURI")) {
                result = GetTslQualifiedName(ref context, "TSLTSPSchemeServiceDefinitionURI");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPServiceDefinitionURI")) {
                result = GetTslQualifiedName(ref context, "TSLTSPServiceDefinitionURI");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPServiceSupplyPoints")) {
                result = GetConfig("TSLTSPServiceSupplyPoints");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPServiceInformationExtensions")) {
                result = GetConfig("TSLTSPServiceInformationExtensions");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPServiceQualifiers")) {
                result = GetConfig("TSLTSPServiceQualifiers");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPAdditionalServiceInformation")) {
                result = GetConfig("TSLTSPAdditionalServiceInformation");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPHistoryInstance")) {
                result = GetConfig("TSLTSPHistoryInstance");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPHistoryInstanceXML")) {
                result = GetConfig("TSLTSPHistoryInstanceXML");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPHistoryInstanceServiceTypeIdentifier")) {
                result = GetConfig("TSLTSPHistoryInstanceServiceTypeIdentifier");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPHistoryInstanceServiceName")) {
                result = GetTslQualifiedName(ref context, "TSLTSPHistoryInstanceServiceName");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPHistoryInstanceServiceStatus")) {
                result = GetConfig("TSLTSPHistoryInstanceServiceStatus");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPHistoryInstanceServiceStatusStartingTime")) {
                result = GetConfig("TSLTSPHistoryInstanceServiceStatusStartingTime");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPHistoryInstanceServiceInformationExtensions")) {
                result = GetConfig("TSLTSPHistoryInstanceServiceInformationExtensions");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPHistoryInstanceQualifiers")) {
                result = GetConfig("TSLTSPHistoryInstanceQualifiers");
            } else if (ValueUtilities.EqualsIgnoreCase(field, "TSPHistoryInstanceAdditionalServiceInformation")) {
                result = GetConfig("TSLTSPHistoryInstanceAdditionalServiceInformation");
            } else {
                // An unknown field yields an empty string rather than an exception.
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Setting goes through SetCertificate, which stores a separate entry; getting returns that
        /// entry.
        /// </summary>
        public CertificateEntry CertificateValue {
            get {
                return this.GetCertificate();
            }
            set {
                this.SetCertificate(value);
            }
        }

        /// <summary>
        /// The list copied into the validator's trusted storage (State.ThirdSegment).
        /// </summary>
        public CertificateList2 TrustedList {
            get {
                return this.GetTrustedList();
            }
            set {
                this.SetTrustedList(value);
            }
        }

        /// <summary>
        /// Despite its name, this reads and writes State.SecondSegment, the list copied into
        /// FKnownCertificates and searched by CACertificateNeeded; the list that goes into the
        /// trusted storage is TrustedList.
        /// </summary>
        public CertificateList2 TrustedCertificateList {
            get {
                return this.GetCertificateList();
            }
            set {
                this.SetCertificateList(value);
            }
        }

        /// <summary>
        /// The list copied into the blocked storage (State.ActiveSegment).
        /// </summary>
        public CertificateList2 BlockedList {
            get {
                return this.GetBlockedList();
            }
            set {
                this.SetBlockedList(value);
            }
        }

        /// <summary>
        /// Known CRLs (State.ActiveCursor), also re-read by the CRL callbacks during a run.
        /// </summary>
        public CrlList KnownCrlList {
            get {
                return this.GetCrlList();
            }
            set {
                this.SetCrlList(value);
            }
        }

        /// <summary>
        /// Known OCSP responses (State.ActiveMarker), also re-read by the OCSP client callback.
        /// </summary>
        public OcspResponseList KnownOcspList {
            get {
                return this.GetOcspList();
            }
            set {
                this.SetOcspList(value);
            }
        }

        /// <summary>
        /// Forwarded to the validator, so it resets along with it.
        /// </summary>
        public bool UseSystemStorages {
            get {
                return this.GetUseSystemStorages();
            }
            set {
                this.SetUseSystemStorages(value);
            }
        }

        /// <summary>
        /// Text form of ValidationTime; see the Get and Set methods for the zero-date rule.
        /// </summary>
        public string ValidationTimeText {
            get {
                return this.GetValidationTimeText();
            }
            set {
                this.SetValidationTimeText(value);
            }
        }

        /// <summary>
        /// Revocation mode applied at the next run; the switch in ApplySettingsToValidator lists
        /// what each value does.
        /// </summary>
        [LabelAttribute("RevocationCheck")]
        public int RevocationCheck {
            get {
                return this.GetRevocationCheck();
            }
            set {
                this.SetRevocationCheck(value);
            }
        }

        /// <summary>
        /// Also used for the TSL manager during a qualified-status lookup.
        /// </summary>
        public bool OfflineMode {
            get {
                return this.GetOfflineMode();
            }
            set {
                this.SetOfflineMode(value);
            }
        }

        /// <summary>
        /// Forwarded to the validator.
        /// </summary>
        public int MaxValidationTime {
            get {
                return this.GetMaxValidationTime();
            }
            set {
                this.SetMaxValidationTime(value);
            }
        }

        /// <summary>
        /// Shared with the UseValidationCache configuration key.
        /// </summary>
        public bool CacheValidationResults {
            get {
                return this.GetCacheValidationResults();
            }
            set {
                this.SetCacheValidationResults(value);
            }
        }

        /// <summary>
        /// Forwarded to the validator; Validate reads it to decide on the qualified-status lookup.
        /// </summary>
        public bool CheckTrustedLists {
            get {
                return this.GetCheckTrustedLists();
            }
            set {
                this.SetCheckTrustedLists(value);
            }
        }

        /// <summary>
        /// The final validity from the last run, which shares its label with ValidationReasonCode
        /// below even though the two read different fields.
        /// </summary>
        [LabelAttribute("CertificateValidationDetails")]
        public int ValidationDetails {
            get {
                return this.GetValidationDetails();
            }
        }

        /// <summary>
        /// The final reason code from the last run.
        /// </summary>
        public int ValidityReasonCode {
            get {
                return this.GetValidityReasonCode();
            }
        }

        /// <summary>
        /// Valid from the end of one run until the start of the next.
        /// </summary>
        public CertificateList2 UsedCertificates {
            get {
                return this.GetUsedCertificates();
            }
        }

        /// <summary>
        /// Valid from the end of one run until the start of the next.
        /// </summary>
        public CrlList UsedCrls {
            get {
                return this.GetUsedCrls();
            }
        }

        /// <summary>
        /// Valid from the end of one run until the start of the next.
        /// </summary>
        public OcspResponseList UsedOcspResponses {
            get {
                return this.GetUsedOcspResponses();
            }
        }

        /// <summary>
        /// Non-null only while a notification is running.
        /// </summary>
        public CertificateEntry CurrentCertificateHolder {
            get {
                return this.GetCurrentCertificate();
            }
        }

        /// <summary>
        /// Non-null only inside notifications whose event carries a CA certificate.
        /// </summary>
        public CertificateEntry CurrentCaCertificateHolder {
            get {
                return this.GetCurrentCaCertificate();
            }
        }

        /// <summary>
        /// The per-event verdict; after a run DebriefValidator resets it to 3.
        /// </summary>
        [LabelAttribute("ChainValidity")]
        public int ChainValidityResult {
            get {
                return this.GetChainValidity();
            }
        }

        /// <summary>
        /// The per-event reason, reset to 0 after a run.
        /// </summary>
        [LabelAttribute("CertificateValidationDetails")]
        public int ValidationReasonCode {
            get {
                return this.GetValidationReason();
            }
        }

        /// <summary>
        /// Log of the most recent run only.
        /// </summary>
        public string LogText {
            get {
                return this.GetLogText();
            }
        }

        /// <summary>
        /// Read-only property, but the returned object can be changed in place.
        /// </summary>
        public ProxyOptions RetrievalOptionsValue {
            get {
                return this.GetRetrievalOptions();
            }
        }

        /// <summary>
        /// Read-only property, but the returned object can be changed in place.
        /// </summary>
        public SocketSettingsStore NetworkOptionsValue {
            get {
                return this.GetNetworkOptions();
            }
        }

        /// <summary>
        /// Read-only property, but the returned object can be changed in place.
        /// </summary>
        public TlsSettingsData ProxyOptionsValue {
            get {
                return this.GetProxyOptions();
            }
        }

        /// <summary>
        /// Always reads as null, and assignments are ignored.
        /// </summary>
        public CertificateList2 EmptyList {
            get {
                return this.GetEmptyList();
            }
            set {
                this.SetEmptyList(value);
            }
        }

        /// <summary>
        /// Always null.
        /// </summary>
        public CertificateList2 NullList {
            get {
                return this.GetNullList();
            }
        }

        /// <summary>
        /// Each event's add and remove only update the backing delegate field. Delegate.Combine
        /// with a null field yields value itself, and removing the last handler leaves null again.
        /// </summary>
        [EventInfoAttribute("CRLNeeded")]
        public event CertificateEventHandler2 CRLNeeded {
            add {
                CrlNeededDelegate = Delegate.Combine(CrlNeededDelegate, value) as CertificateEventHandler2;
            }
            remove {
                CrlNeededDelegate = Delegate.Remove(CrlNeededDelegate, value) as CertificateEventHandler2;
            }
        }

        /// <summary>
        /// Same accessor pattern as CRLNeeded, with its own backing field.
        /// </summary>
        [EventInfoAttribute("CACertificateNeeded")]
        public event CertificateEvent CACertificateNeeded {
            add {
                CACertificateNeededDelegate = Delegate.Combine(CACertificateNeededDelegate, value) as CertificateEvent;
            }
            remove {
                CACertificateNeededDelegate = Delegate.Remove(CACertificateNeededDelegate, value) as CertificateEvent;
            }
        }

        /// <summary>
        /// Same accessor pattern, backed by BeforeCrlDownloadDelegate.
        /// </summary>
        [EventInfoAttribute("BeforeCRLDownload")]
        public event CertificateLocationEvent BeforeCRLDownload {
            add {
                BeforeCrlDownloadDelegate = Delegate.Combine(BeforeCrlDownloadDelegate, value) as CertificateLocationEvent;
            }
            remove {
                BeforeCrlDownloadDelegate = Delegate.Remove(BeforeCrlDownloadDelegate, value) as CertificateLocationEvent;
            }
        }

        [EventInfoAttribute("CRLDownloaded")]
        public event CertificateDownloadEvent CRLDownloaded {
            add {
                CrlDownloadedDelegate = Delegate.Combine(CrlDownloadedDelegate, value) as CertificateDownloadEvent;
            }
            remove {
                CrlDownloadedDelegate = Delegate.Remove(CrlDownloadedDelegate, value) as CertificateDownloadEvent;
            }
        }

        /// <summary>
        /// Same accessor pattern, backed by BeforeCaDownloadDelegate.
        /// </summary>
        [EventInfoAttribute("BeforeCACertificateDownload")]
        public event CertificateDownloadEvent2 BeforeCACertificateDownload {
            add {
                BeforeCaDownloadDelegate = Delegate.Combine(BeforeCaDownloadDelegate, value) as CertificateDownloadEvent2;
            }
            remove {
                BeforeCaDownloadDelegate = Delegate.Remove(BeforeCaDownloadDelegate, value) as CertificateDownloadEvent2;
            }
        }

        [EventInfoAttribute("CACertificateDownloaded")]
        public event LocationEvent CACertificateDownloaded {
            add {
                CaDownloadedDelegate = Delegate.Combine(CaDownloadedDelegate, value) as LocationEvent;
            }
            remove {
                CaDownloadedDelegate = Delegate.Remove(CaDownloadedDelegate, value) as LocationEvent;
            }
        }

        [EventInfoAttribute("BeforeOCSPDownload")]
        public event CertificateRequestEvent BeforeOCSPDownload {
            add {
                BeforeOcspDownloadDelegate = Delegate.Combine(BeforeOcspDownloadDelegate, value) as CertificateRequestEvent;
            }
            remove {
                BeforeOcspDownloadDelegate = Delegate.Remove(BeforeOcspDownloadDelegate, value) as CertificateRequestEvent;
            }
        }

        [EventInfoAttribute("OCSPDownloaded")]
        public event CertificateLocationEvent2 OCSPDownloaded {
            add {
                OcspDownloadedDelegate = Delegate.Combine(OcspDownloadedDelegate, value) as CertificateLocationEvent2;
            }
            remove {
                OcspDownloadedDelegate = Delegate.Remove(OcspDownloadedDelegate, value) as CertificateLocationEvent2;
            }
        }

        [EventInfoAttribute("BeforeCertificateProcessing")]
        public event CertValidationEvent BeforeCertificateProcessing {
            add {
                BeforeCertificateProcessingDelegate = Delegate.Combine(BeforeCertificateProcessingDelegate, value) as CertValidationEvent;
            }
            remove {
                BeforeCertificateProcessingDelegate = Delegate.Remove(BeforeCertificateProcessingDelegate, value) as CertValidationEvent;
            }
        }

        /// <summary>
        /// Same accessor pattern, backed by AfterCertificateProcessingDelegate.
        /// </summary>
        [EventInfoAttribute("AfterCertificateProcessing")]
        public event CertValidityEvent AfterCertificateProcessing {
            add {
                AfterCertificateProcessingDelegate = Delegate.Combine(AfterCertificateProcessingDelegate, value) as CertValidityEvent;
            }
            remove {
                AfterCertificateProcessingDelegate = Delegate.Remove(AfterCertificateProcessingDelegate, value) as CertValidityEvent;
            }
        }

        [EventInfoAttribute("BeforeCertificateValidation")]
        public event CertificateEventHandler BeforeCertificateValidation {
            add {
                BeforeCertificateValidationDelegate = Delegate.Combine(BeforeCertificateValidationDelegate, value) as CertificateEventHandler;
            }
            remove {
                BeforeCertificateValidationDelegate = Delegate.Remove(BeforeCertificateValidationDelegate, value) as CertificateEventHandler;
            }
        }

        /// <summary>
        /// Same accessor pattern, backed by AfterCertificateValidationDelegate.
        /// </summary>
        [EventInfoAttribute("AfterCertificateValidation")]
        public event CertificateValidityEventHandler AfterCertificateValidation {
            add {
                AfterCertificateValidationDelegate = Delegate.Combine(AfterCertificateValidationDelegate, value) as CertificateValidityEventHandler;
            }
            remove {
                AfterCertificateValidationDelegate = Delegate.Remove(AfterCertificateValidationDelegate, value) as CertificateValidityEventHandler;
            }
        }

        /// <summary>
        /// Every component uses the single factory instance as its value converter, so all parsing
        /// and formatting in GetConfig and SetConfig goes through CertificateValidatorFactory.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter() {
            return CertificateValidator2.CertificateValidatorFactory.Instance;
        }

        /// <summary>
        /// Calls Open2 on ProviderSettings.ProviderFactory.Instance; the factory argument is not
        /// read.
        /// </summary>
        public static void RegisterFactory(ComponentBase.ValueConverter factory) {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }

        /// <summary>
        /// Calls Close2 on ProviderSettings.ProviderFactory.Instance; the factory argument is not
        /// read.
        /// </summary>
        public static void UnregisterFactory(ComponentBase.ValueConverter factory) {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }

        /// <summary>
        /// True when every bit of flag is set in ReasonCode. For example, ReasonCode 6 with flag 2
        /// gives 6 &amp; 2 = 2, so true; with flag 3 it gives 2, not 3, so false. A flag of 0
        /// always yields true.
        /// </summary>
        internal static bool HasReason(ref CertificateValidator2.ValidationResult2 result, int flag) {
            bool r = (flag & result.ReasonCode) == flag;
            return r;
        }

        /// <summary>
        /// Builds the configuration name for a qualified field and reads it from the owning
        /// component.
        /// </summary>
        internal static string GetTslQualifiedName(ref CertificateValidator2.TslQueryContext context, string name) {
            string result;
            // A null Qualifier counts as length 0, so null and "" both read the plain name.
            if (((context.Qualifier != null) ? context.Qualifier.Length : 0) > 0) {
                result = context.Owner.GetConfig(name + "[" + context.Qualifier + "]");
            } else {
                result = context.Owner.GetConfig(name);
            }
            return result;
        }

        /// <summary>
        /// Singleton factory. CreateComponent builds a CertificateValidator2 for an owner and
        /// context, and GetComponentType reports that type.
        /// </summary>
        public class CertificateValidatorFactory : ProviderSettings.ProviderFactory {
            /// <summary>
            /// Assigned once, in the static constructor below.
            /// </summary>
            public static readonly CertificateValidatorFactory Instance;

            static CertificateValidatorFactory() {
                Instance = new CertificateValidator2.CertificateValidatorFactory();
            }

            /// <summary>
            /// Protected internal, so outside the assembly and subclasses only Instance is
            /// available.
            /// </summary>
            protected internal CertificateValidatorFactory() {
            }

            public override Type GetComponentType() {
                return typeof(CertificateValidator2);
            }

            public override object CreateComponent(object owner, object context) {
                return new CertificateValidator2(owner, context);
            }

            /// <summary>
            /// Hands this factory to the outer class's static RegisterFactory.
            /// </summary>
            public override void Open2() {
                CertificateValidator2.RegisterFactory(this);
            }

            /// <summary>
            /// Hands this factory to the outer class's static UnregisterFactory.
            /// </summary>
            public override void Close2() {
                CertificateValidator2.UnregisterFactory(this);
            }
        }

        /// <summary>
        /// Carries only the reason code; DebriefValidator fills it and HasReason tests its bits.
        /// </summary>
        internal struct ValidationResult2 {
            public int ReasonCode;
        }

        /// <summary>
        /// Bundles the qualifier with the component whose GetConfig answers the query.
        /// </summary>
        internal struct TslQueryContext {
            public string Qualifier;
            public CertificateValidator2 Owner;
        }
    }
}
