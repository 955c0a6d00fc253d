/*
 * Connects an X.509 certificate validator, and the HTTP and LDAPS clients of the retrievers it
 * uses, to a set of host callbacks. PrepareCertificateValidatorForTLS subscribes the handlers
 * below to the validator. Before a CRL retriever, certificate retriever or OCSP client runs, its
 * client is configured from the stored settings and its TLS events are hooked through
 * PrepareClientForTLS. Each validator handler publishes the certificate, CA, CRL, OCSP response or
 * signer it concerns through SetCurrentStates and clears them in a finally block, so the
 * get_Current getters are meaningful only while a callback runs. Callbacks reply through int
 * arrays that are read back afterwards, and validity values round-trip through Ftstate and FState
 * so handlers can change them.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using Thread=System.Threading.Thread;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Windows.Forms;
using SBConstants;
namespace taltalin {
    //Default loader component
    public class DJc : taltalin.pr {
        
        /// <summary>
        /// Host callbacks; each stays null until an add_ method combines a handler in, and every
        /// handler below checks its delegate before calling it.
        /// </summary>
        protected DJS FOnValidationDataNeeded;
        protected DJr FOnRetrieverUse;
        protected DJu FOnProgress;
        protected DJn FOnError;
        protected DJm FOnTLSPrepare;
        protected DJW FOnTLSEstablished;
        protected DJY FOnTLSShutdown;
        protected DJo FOnCertificateNeeded;
        /// <summary>
        /// Passed together with each retriever's HTTP or LDAPS client to Wo.J or DDr.b before that
        /// client is used; ys sets them to null.
        /// </summary>
        protected Hp FClientConfiguration;
        protected Hr FHttp;
        protected HE FTlsSettings;
        /// <summary>
        /// Its G(), P() and c() lists are counted before and after retriever callbacks to detect
        /// entries the handler added; the object and each list may be null, and every use checks
        /// for that.
        /// </summary>
        protected DJT FExtensions;
        /// <summary>
        /// Hold the validity and validation result in DJz form while a progress callback runs; the
        /// after-processing and after-validation handlers convert them back, so a handler may
        /// change the outcome through set_tstate and set_State.
        /// </summary>
        protected int Ftstate;
        protected int FState;
        /// <summary>
        /// The five current fields are filled only for the duration of a callback and reset to null
        /// in its finally block, so the getters return null outside callbacks.
        /// </summary>
        protected SBX509.TElX509Certificate FCurrentCert;
        protected SBX509.TElX509Certificate FCurrentCACert;
        protected SBCRL.TElAbstractCRL FCurrentCRL;
        protected SBOCSPClient.TElOCSPResponse FCurrentOCSPResponse;
        protected SBX509.TElX509Certificate FCurrentCertToValidate;
        /// <summary>
        /// Single reusable certificate into which a matching CA certificate is cloned; created in
        /// the constructor and released in ys.
        /// </summary>
        protected SBX509.TElX509Certificate FCACertificateBuffer;
        /// <summary>
        /// Storage from which OnCertificateNeededEx hands out certificates one at a time to a TLS
        /// client; cleared whenever a client is prepared or unprepared.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage FJunkCertificates;
        /// <summary>
        /// Index of the next certificate to hand out from FJunkCertificates; -1 means the host has
        /// not yet been asked for the current client.
        /// </summary>
        protected int FIssuerIndex;
        /// <summary>
        /// Replaces all five current fields at once, so passing null clears a value instead of
        /// keeping the previous one.
        /// </summary>
        protected void SetCurrentStates(SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate ACACert,
            SBCRL.TElAbstractCRL crl, SBOCSPClient.TElOCSPResponse ocspResponse, SBX509.TElX509Certificate certToValidate) {
            this.FCurrentCert = certificate;
            FCurrentCACert = ACACert;
            FCurrentCRL = crl;
            FCurrentOCSPResponse = ocspResponse;
            this.FCurrentCertToValidate = certToValidate;
        }
        
        /// <summary>
        /// A null CRLStorage is replaced with a new memory storage before anything else, so the
        /// validator receives a storage even when no handler is attached.
        /// </summary>
        protected void FCertificateValidator_OnCRLNeeded(object Sender, SBX509.TElX509Certificate Cert,
            SBX509.TElX509Certificate CACert, ref SBCRLStorage.TElCustomCRLStorage CRLStorage) {
            DJc Self = this;
            if (CRLStorage == null) CRLStorage = new SBCRLStorage.TElMemoryCRLStorage();
            if (this.FOnValidationDataNeeded != null) {
                Self.SetCurrentStates(Cert, CACert, null, null, null);
                try {
                    // Request kind 2 is used for CRLs here and kind 1 for CA certificates in the
                    // handler below, so the host can tell the two requests apart.
                    this.FOnValidationDataNeeded(2, DJz.yI(Cert), DJz.yI(CACert));
                    //since at the moment we don't have any other chance to provide CRL
                    //retrievers to our validator, we will upload CRLs obtained while
                    //processing OnProgress events.
                    if ((FExtensions != null) && (FExtensions.G() != null) && (FExtensions.G().get_Count() > 0))
                        DDa.w(FExtensions.G(), CRLStorage, false);
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }
        
        /// <summary>
        /// Supplies a CA certificate the validator did not find itself: the host is asked first,
        /// then the certificates in FExtensions.P() are searched.
        /// </summary>
        protected void FCertificateValidator_OnCACertificateNeeded(object Sender,
            SBX509.TElX509Certificate Cert, ref SBX509.TElX509Certificate ACACert) {
            DJc Self = this;
            // ACACert starts as null, so the validator receives no CA certificate unless a match
            // is found below.
            ACACert = null;
            if (this.FOnValidationDataNeeded != null) {
                Self.SetCurrentStates(Cert, null, null, null, null);
                try {
                    this.FOnValidationDataNeeded(1, DJz.yI(Cert), "");
                    if ((FExtensions != null) && (FExtensions.P() != null)) {
                        int i, ICount;
                        // ICount is the last index, so an empty list gives -1 and the loop does
                        // not run.
                        ICount = FExtensions.P().get_Count() - 1;
                        for (i = 0; i <= ICount; i++) {
                            // The first certificate in P() that IsIssuerCertificate accepts as the
                            // issuer of Cert is used, and the loop stops there.
                            if (SBCustomCertStorage.__Global.IsIssuerCertificate(Cert,
                              FExtensions.P().Q(i).ms(), true)) {
                                // The match is cloned into FCACertificateBuffer instead of being
                                // returned directly, so every call hands back the same buffer
                                // object, overwritten on each match.
                                FExtensions.P().Q(i).ms().
                                  Clone(FCACertificateBuffer, false);
                                ACACert = FCACertificateBuffer;
                                break;
                            }
                        }
                    }
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }
        
        /// <summary>
        /// Runs before the validator uses a CRL retriever. The retriever's client is set up first,
        /// whether or not a handler is attached, and then the host may inspect the retriever or
        /// drop it.
        /// </summary>
        protected void FCertificateValidator_OnBeforeCRLRetrieverUse(object Sender,
            SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate CACert,
            SBX509Ext.TSBGeneralName DistributionPoint, string BaseURL,
            ref SBCRLStorage.TElCustomCRLRetriever Retriever) {
            DJc Self = this;
            // An HTTP retriever's client is configured with the stored settings and hooked for TLS
            // events, and an LDAP retriever's LDAPS client gets the same through DDr.b; other
            // retriever types pass through unchanged.
            if ((Retriever is SBHTTPCRL.TElHTTPCRLRetriever) && ((Retriever as
                SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient != null)) {
                Wo.J((Retriever as
                    SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient, this.FClientConfiguration,
                    this.FHttp, this.FTlsSettings);
                Self.PrepareClientForTLS(
                    (SBSimpleSSL.TElCustomSimpleSSLClient)(Retriever as SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient);
            } else if ((Retriever is SBLDAPCRL.TElLDAPCRLRetriever) && ((Retriever as
                SBLDAPCRL.TElLDAPCRLRetriever).LDAPSClient != null)) {
                DDr.b((Retriever as
                        SBLDAPCRL.TElLDAPCRLRetriever).LDAPSClient, this.FClientConfiguration, this.FHttp, this.FTlsSettings);
                Self.PrepareClientForTLS(
                    (SBSimpleSSL.TElCustomSimpleSSLClient)(Retriever as SBLDAPCRL.TElLDAPCRLRetriever).LDAPSClient);
            }
            // The host is asked only when a retriever exists, and its answer comes back in the
            // Operation array.
            if ((this.FOnRetrieverUse != null) && (Retriever != null)) {
                Self.SetCurrentStates(Cert, CACert, null, null, null);
                try {
                    int PrevValueCount;
                    // Counting the list before and after the callback is how additions by the
                    // handler are detected; a missing list counts as 0.
                    if ((FExtensions != null) && (FExtensions.G() != null)) PrevValueCount =
                      FExtensions.G().get_Count(); else PrevValueCount = 0;
                    int[] Operation = pW.o(0);
                    this.FOnRetrieverUse(2, DJz.yI(Cert),
                        DJz.yI(CACert), BaseURL, Operation);
                    int NewValueCount;
                    if ((FExtensions != null) && (FExtensions.G() != null)) NewValueCount =
                      FExtensions.G().get_Count(); else NewValueCount = 0;
                    // FExtensions.S() runs only when the count changed and is not 0 afterwards: 0
                    // before and 2 after triggers it, while 2 before and 2 after, or 2 before and
                    // 0 after, does not.
                    if ((FExtensions != null) && (NewValueCount != PrevValueCount) && (NewValueCount != 0)) FExtensions.S();
                    int OperationValue = pW.WM(Operation);
                    // An answer of 2 replaces the retriever with null; any other value leaves it
                    // in place.
                    if (OperationValue == 2) Retriever = null;
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }

        protected void FCertificateValidator_OnBeforeCertificateRetrieverUse(object Sender,
            SBX509.TElX509Certificate Cert, SBX509Ext.TSBGeneralName CAName, string BaseURL,
            ref SBCertRetriever.TElCustomCertificateRetriever Retriever) {
            DJc Self = this;
            
            // Same preparation as in the CRL handler, applied to HTTP and LDAP certificate
            // retrievers.
            if ((Retriever is SBHTTPCertRetriever.TElHTTPCertificateRetriever) && ((Retriever as
                SBHTTPCertRetriever.TElHTTPCertificateRetriever).HTTPClient != null)) {
                Wo.J((Retriever as
                        SBHTTPCertRetriever.TElHTTPCertificateRetriever).HTTPClient, this.FClientConfiguration, this.FHttp, this.FTlsSettings);
                Self.PrepareClientForTLS((SBSimpleSSL.TElCustomSimpleSSLClient)(Retriever as
                        SBHTTPCertRetriever.TElHTTPCertificateRetriever).HTTPClient);
            }
            else if ((Retriever is SBLDAPCertRetriever.TElLDAPCertificateRetriever) && ((Retriever as
                        SBLDAPCertRetriever.TElLDAPCertificateRetriever).LDAPSClient != null)) {
                DDr.b((Retriever as
                        SBLDAPCertRetriever.TElLDAPCertificateRetriever).LDAPSClient, this.FClientConfiguration, this.FHttp, this.FTlsSettings);
                Self.PrepareClientForTLS(
                    (SBSimpleSSL.TElCustomSimpleSSLClient)(Retriever as SBLDAPCertRetriever.TElLDAPCertificateRetriever).LDAPSClient);
            }
            
            if ((this.FOnRetrieverUse != null) && (Retriever != null)) {
                Self.SetCurrentStates(Cert, null, null, null, null);
                try {
                    int PrevValueCount;
                    if ((FExtensions != null) && (FExtensions.P() != null)) PrevValueCount =
                      FExtensions.P().get_Count(); else PrevValueCount = 0;
                    int[] Operation = pW.o(0);
                    // Kind 1 marks a certificate retriever; no CA certificate is known at this
                    // point, so an empty string takes its place.
                    this.FOnRetrieverUse(1, DJz.yI(Cert), "", BaseURL, Operation);
                    int NewValueCount;
                    if ((FExtensions != null) && (FExtensions.P() != null)) NewValueCount =
                      FExtensions.P().get_Count(); else NewValueCount = 0;
                    // A change in P() triggers FExtensions.t() under the same condition that
                    // triggers S() in the CRL handler.
                    if ((FExtensions != null) && (NewValueCount != PrevValueCount) && (NewValueCount != 0)) FExtensions.t();
                    int OperationValue = pW.WM(Operation);
                    if (OperationValue == 2) Retriever = null;
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }

        protected void FCertificateValidator_OnBeforeOCSPClientUse(object Sender,
            SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate CACert, string BaseURL,
            ref SBOCSPClient.TElOCSPClient ClientInstance) {
            DJc Self = this;
            // OCSP clients have only the HTTP branch to prepare; there is no LDAP case here.
            if ((ClientInstance is SBHTTPOCSPClient.TElHTTPOCSPClient) && ((ClientInstance as
                SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient != null)) {
                Wo.J((ClientInstance as
                    SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient, this.FClientConfiguration,
                    this.FHttp, this.FTlsSettings);
                Self.PrepareClientForTLS(
                    (SBSimpleSSL.TElCustomSimpleSSLClient)(ClientInstance as SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient);
            }
            if ((this.FOnRetrieverUse != null) && (ClientInstance != null)) {
                Self.SetCurrentStates(Cert, CACert, null, null, null);
                try {
                    int PrevValueCount;
                    if ((FExtensions != null) && (FExtensions.c() != null)) PrevValueCount =
                      FExtensions.c().get_Count(); else PrevValueCount = 0;
                    int[] Operation = pW.o(0);
                    // Kind 3 marks an OCSP client.
                    this.FOnRetrieverUse(3, DJz.yI(Cert),
                        DJz.yI(CACert),
                        BaseURL, Operation);
                    int NewValueCount;
                    if ((FExtensions != null) && (FExtensions.c() != null)) NewValueCount =
                      FExtensions.c().get_Count(); else NewValueCount = 0;
                    // On a change, every entry of c() is passed to the sending validator, not only
                    // the new ones; with 1 entry before and 3 after, indices 0, 1 and 2 are all
                    // added.
                    if ((FExtensions != null) && (NewValueCount != PrevValueCount) && (NewValueCount != 0)) {
                        int i, ICount;
                        ICount = FExtensions.c().get_Count() - 1;
                        for (i = 0; i <= ICount; i++) {
                            (Sender as SBCertValidator.TElX509CertificateValidator).
                              AddKnownOCSPResponses(FExtensions.c().f(i).h);
                        }
                    }
                    int OperationValue = pW.WM(Operation);
                    if (OperationValue == 2) ClientInstance = null;
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }

        /// <summary>
        /// Runs after the validator finishes one certificate; without a progress handler it does
        /// nothing and all ref parameters keep their values.
        /// </summary>
        protected void FCertificateValidator_OnAfterCertificateProcessing(object Sender,
            SBX509.TElX509Certificate Cert, ref SBX509.TSBCertificateValidity Validity,
            ref int ValidationResult, ref bool Generic) {
            DJc Self = this;
            if (this.FOnProgress != null) {
                int[] Answer = pW.o(0);
                // Validity and ValidationResult are stored before the callback so the handler can
                // read them through get_tstate and get_State.
                Ftstate = DJz.yO(Validity);
                this.FState = DJz.yE(ValidationResult);
                Self.SetCurrentStates(Cert, null, null, null, null);
                try {
                    this.FOnProgress("CertProcessingCompleted",
                        DJz.yI(Cert), "", Answer);
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
                // The answer and the possibly changed Ftstate and FState are read after the
                // current fields are cleared, then written back into the validator's ref
                // parameters.
                int AnswerValue = pW.WM(Answer);
                Validity = DJz.yC(Ftstate);
                ValidationResult = DJz.ys(this.FState);
                // An answer of 1 sets Generic, 2 clears it, and 0 or any other value keeps the
                // validator's value.
                if (AnswerValue == 1) Generic = true; else if (AnswerValue == 2) Generic = false;
            }
        }

        /// <summary>
        /// Follows the after-processing handler, with the signer certificate exposed as the current
        /// CA certificate and Valid as the flag the answer controls.
        /// </summary>
        protected void FCertificateValidator_OnAfterCertificateValidation(object Sender,
            SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate ASignerCert,
            ref SBX509.TSBCertificateValidity Validity, ref int ValidationResult, ref bool Valid) {
            DJc Self = this;
            if (this.FOnProgress != null) {
                int[] Answer = pW.o(0);
                Ftstate = DJz.yO(Validity);
                this.FState = DJz.yE(ValidationResult);
                Self.SetCurrentStates(Cert, ASignerCert, null, null, null);
                try {
                    this.FOnProgress("CertValidationCompleted",
                        DJz.yI(Cert), DJz.yI(ASignerCert), Answer);
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
                int AnswerValue = pW.WM(Answer);
                Validity = DJz.yC(Ftstate);
                ValidationResult = DJz.ys(this.FState);
                // For Valid, 1 forces true, 2 forces false, and anything else leaves it as it was.
                if (AnswerValue == 1) Valid = true;
                else if (AnswerValue == 2) Valid = false;
            }
        }

        /// <summary>
        /// Answers a TLS server's request for a client certificate from FJunkCertificates. Only the
        /// first request after PrepareClientForTLS, when FIssuerIndex is -1, asks the host, passing
        /// the acceptable CA names joined into one string with each followed by CR LF.
        /// </summary>
        protected void FSSLCertificateValidator_OnCertificateNeededEx(object Sender, ref SBX509.TElX509Certificate Cert) {
            Cert = null;
            if (FIssuerIndex < 0 && this.FOnCertificateNeeded != null) {
                string UniqueID = DDS.wD.o().u(Sender);
                string DNString = "";
                int i, ICount;
                ICount = (Sender as SBSimpleSSL.TElCustomSimpleSSLClient).Extensions.AcceptableCACount - 1;
                for (i = 0; i <= ICount; i++) {
                    DNString += (Sender as SBSimpleSSL.TElCustomSimpleSSLClient).Extensions[i].SaveToDNString() + "\r\n";
                }
                this.FOnCertificateNeeded(UniqueID, DNString);
                // Setting the index to 0 means later requests on the same client skip the callback
                // and continue through the stored certificates.
                FIssuerIndex = 0;
            }
            // Without a handler the index still moves from -1 to 0, so stored certificates are
            // handed out anyway.
            if (FIssuerIndex < 0) FIssuerIndex = 0;
            // Each call returns the next stored certificate: with two stored, successive calls
            // return entries 0 and 1, and every later call returns null.
            if (FIssuerIndex < FJunkCertificates.Count) {
                Cert = FJunkCertificates[FIssuerIndex];
                FIssuerIndex += 1;
            }
        }

        protected void client1_OnTLSPrepare(object Sender) {
            if (this.FOnTLSPrepare != null) {
                string UniqueID = DDS.wD.o().u(Sender);
                bool[] Generic = pW.Wq(false);
                this.FOnTLSPrepare(UniqueID, Generic);
            }
        }

        protected void client1_OnTLSEstablished(object Sender) {
            if (this.FOnTLSEstablished != null) {
                // theDetails is filled for Sender through DDS.wD and handed to pW.e in the finally
                // block, so that step also runs when the handler throws.
                DDk theDetails = new DDk();
                try {
                    DDS.wD.o().G(Sender, theDetails);
                    bool[] Generic = pW.Wq(false);
                    this.FOnTLSEstablished(theDetails.J, theDetails.D, theDetails.a,
                        theDetails.l, Generic);
                }
                finally
                {
                    object tempObject = theDetails;
                    pW.e(ref tempObject);
                    theDetails = (DDk)tempObject;
                }
            }
        }

        protected void client1_OnTLSShutdown(object Sender) {
            if (this.FOnTLSShutdown != null) {
                string UniqueID = DDS.wD.o().u(Sender);
                this.FOnTLSShutdown(UniqueID);
            }
        }

        protected void FSSLCertificateValidator_OnCRLRetrieved(object Sender,
            SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate ACert,
            SBX509Ext.TSBGeneralName DistributionPointName, string URL,
            SBCRL.TElAbstractCRL BaseCRL) {
            DJc Self = this;
            if (this.FOnProgress != null) {
                // The retrieved base CRL is exposed through get_CurrentCRL only while the callback
                // runs.
                Self.SetCurrentStates(Cert, ACert, BaseCRL, null, null);
                try {
                    int[] Operation = pW.o(0);
                    this.FOnProgress("CRLRetrieved", DJz.yI(Cert),
                        DJz.yI(ACert), Operation);
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }

        protected void FSSLCertificateValidator_OnCACertificateRetrieved(object Sender,
            SBX509.TElX509Certificate Cert, SBX509Ext.TSBGeneralName Location, string URL,
            SBX509.TElX509Certificate ACert) {
            DJc Self = this;
            if (this.FOnProgress != null) {
                // The retrieved certificate is published as the current CA certificate and passed
                // as the second argument.
                Self.SetCurrentStates(Cert, ACert, null, null, null);
                try {
                    int[] Operation = pW.o(0);
                    this.FOnProgress("CertRetrieved", DJz.yI(Cert),
                        DJz.yI(ACert), Operation);
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }

        protected void FSSLCertificateValidator_OnBeforeCertificateProcessing(object Sender,
            SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity,
            int ValidationResult) {
            DJc Self = this;
            if (this.FOnProgress != null) {
                Self.SetCurrentStates(Cert, null, null, null, null);
                try {
                    int[] Operation = pW.o(0);
                    // Validity and result are stored for the handler to read, but nothing is
                    // written back because these parameters are not passed by ref.
                    Ftstate = DJz.yO(Validity);
                    this.FState = DJz.yE(ValidationResult);
                    this.FOnProgress("CertProcessingStarted", DJz.yI(Cert), "", Operation);
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }
        
        protected void FSSLCertificateValidator_OnBeforeCertificateValidation(object Sender,
            SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate ACert) {
            DJc Self = this;
            if (this.FOnProgress != null) {
                Self.SetCurrentStates(Cert, ACert, null, null, null);
                try {
                    int[] Operation = pW.o(0);
                    this.FOnProgress("CertValidationStarted", DJz.yI(Cert),
                        DJz.yI(ACert), Operation);
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }
        
        protected void FSSLCertificateValidator_OnCACertificateFound(object Sender,
            SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate ACACert,
            bool IsExternalCert, ref bool Valid) {
            DJc Self = this;
            // With a handler, an answer of 1 accepts the CA certificate, 2 rejects it, and other
            // values keep the incoming Valid; without a handler the certificate is accepted.
            if (this.FOnProgress != null) {
                Self.SetCurrentStates(Cert, ACACert, null, null, null);
                try {
                    int[] Operation = pW.o(0);
                    this.FOnProgress("CACertLocated", DJz.yI(Cert),
                        DJz.yI(ACACert), Operation);
                    int OperationValue = pW.WM(Operation);
                    if (OperationValue == 1) Valid = true;
                    else if (OperationValue == 2) Valid = false;
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
            else Valid = true;
        }

        protected void FSSLCertificateValidator_OnAfterCRLUse(object Sender,
            SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate ACert, SBCRL.TElAbstractCRL CRL) {
            DJc Self = this;
            if (this.FOnProgress != null) {
                // The CRL that was checked is exposed alongside the certificate and its CA.
                Self.SetCurrentStates(Cert, ACert, CRL, null, null);
                try {
                    int[] Operation = pW.o(0);
                    this.FOnProgress("CRLCheckCompleted", DJz.yI(Cert),
                        DJz.yI(ACert), Operation);
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }
        
        protected void FSSLCertificateValidator_OnAfterOCSPResponseUse(object Sender,
            SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate ACert,
            SBOCSPClient.TElOCSPResponse OCSPResponse) {
            DJc Self = this;
            if (this.FOnProgress != null) {
                // The OCSP response is published in FCurrentOCSPResponse while the
                // certificate-to-validate slot stays null.
                Self.SetCurrentStates(Cert, ACert, null, OCSPResponse, null);
                try {
                    int[] Operation = pW.o(0);
                    this.FOnProgress("OCSPCheckCompleted", DJz.yI(Cert),
                        DJz.yI(ACert), Operation);
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }
        
        protected void FSSLCertificateValidator_OnOCSPResponseSignerValid(object Sender,
            SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate ACert,
            SBOCSPClient.TElOCSPResponse OCSPResponse, SBX509.TElX509Certificate Signer, ref bool Valid) {
            DJc Self = this;
            if (this.FOnProgress != null) {
                // The response signer goes into the certificate-to-validate slot; this is the only
                // handler that fills it.
                Self.SetCurrentStates(Cert, ACert, null, OCSPResponse, Signer);
                try {
                    int[] Operation;
                    // The default answer follows IgnoreBadOCSPChains: 1 when it is set, so an
                    // unchanged answer accepts the signer, and 0 otherwise, which keeps Valid as
                    // given. Without a handler, Valid is set directly from that property.
                    if ((Sender as SBCertValidator.TElX509CertificateValidator).IgnoreBadOCSPChains)
                        Operation = pW.o(1); else Operation = pW.o(0);
                    this.FOnProgress("NonCompliantOCSPIssuer", DJz.yI(Cert),
                        DJz.yI(ACert), Operation);
                    int OperationValue = pW.WM(Operation);
                    if (OperationValue == 1) Valid = true;
                    else if (OperationValue == 2) Valid = false;
                } finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
            else Valid = (Sender as SBCertValidator.TElX509CertificateValidator).IgnoreBadOCSPChains;
        }

        protected void FSSLCertificateValidator_OnCRLError(object Sender, SBX509.TElX509Certificate Cert,
            string URL, SBCRLStorage.TElCustomCRLRetriever Retriever, int ErrorCode) {
            DJc Self = this;
            if (this.FOnError != null) {
                Self.SetCurrentStates(Cert, null, null, null, null);
                try {
                    // The message combines the error code and the URL; code 5 gives "CRL error 5
                    // (location: " followed by the URL and a closing parenthesis.
                    this.FOnError(28311556, "CRL error " + SBStrUtils.__Global.IntToStr(ErrorCode) + " (location: " + URL + ")");
                }
                finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }

        protected void FSSLCertificateValidator_OnOCSPError(object Sender, SBX509.TElX509Certificate Cert,
            string URL, SBOCSPClient.TElOCSPClient Client, int ErrorCode) {
            DJc Self = this;
            if (this.FOnError != null) {
                Self.SetCurrentStates(Cert, null, null, null, null);
                try {
                    // Same message format as the CRL error handler, with "OCSP error" as the
                    // prefix.
                    this.FOnError(28311557, "OCSP error " + SBStrUtils.__Global.IntToStr(ErrorCode) + " (location: " + URL + ")");
                }
                finally {
                    Self.SetCurrentStates(null, null, null, null, null);
                }
            }
        }
        
        /* code for the client to operate with TLS module */
        protected void PrepareClientForTLS(SBSimpleSSL.TElCustomSimpleSSLClient client) {
            DJc Self = this;
            // Unhooking first keeps each handler attached only once when the same client is
            // prepared repeatedly, since removing a handler that is not attached has no effect.
            Self.UnprepareClientFromTLS(client);
            client.OnTLSPrepare += new SBSSLClient.TSBTLSPrepareEvent(this.client1_OnTLSPrepare);
            client.OnTLSEstablished += new SBSSLClient.TSBTLSEstablishedEvent(this.client1_OnTLSEstablished);
            client.OnTLSShutdown += new SBSSLClient.TSBTLSShutdownEvent(this.client1_OnTLSShutdown);
            client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(this.FSSLCertificateValidator_OnCertificateNeededEx);
            // Clearing the storage and resetting the index to -1 makes the next certificate
            // request ask the host again instead of reusing certificates meant for an earlier
            // client.
            FJunkCertificates.Clear();
            FIssuerIndex = -1;
        }
        
        /* coupling code */
        protected void UnprepareClientFromTLS(SBSimpleSSL.TElCustomSimpleSSLClient client) {
            client.OnTLSPrepare -= new SBSSLClient.TSBTLSPrepareEvent(this.client1_OnTLSPrepare);
            client.OnTLSEstablished -= new SBSSLClient.TSBTLSEstablishedEvent(this.client1_OnTLSEstablished);
            client.OnTLSShutdown -= new SBSSLClient.TSBTLSShutdownEvent(this.client1_OnTLSShutdown);
            client.OnCertificateNeededEx -= new SBSSLClient.TSBCertificateNeededExEvent(this.FSSLCertificateValidator_OnCertificateNeededEx);
            FJunkCertificates.Clear();
            FIssuerIndex = -1;
        }
        
        /// <summary>
        /// Stores the settings and extension objects as given and creates the CA buffer and
        /// certificate storage with no owner; ys releases both.
        /// </summary>
        public DJc(Hp AClientConfiguration, Hr AHttp, HE ATLSSettings,  DJT AExtensions) {
            FClientConfiguration = AClientConfiguration;
            FHttp = AHttp;
            FTlsSettings = ATLSSettings;
            FExtensions = AExtensions;
            Ftstate = 0;
            FState = 0;
            FCurrentCert = null;
            FCurrentCACert = null;
            FCurrentCRL = null;
            FCurrentOCSPResponse = null;
            FCurrentCertToValidate = null;
            FCACertificateBuffer = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
            FJunkCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
        }
        
        public override void ys()
        {
            // The references are dropped and the two objects created in the constructor are passed
            // to pW.e before base.ys runs.
            FClientConfiguration = null;
            FHttp = null;
            FTlsSettings = null;
            object tempObject = FCACertificateBuffer;
            pW.e(ref tempObject);
            FCACertificateBuffer = (SBX509.TElX509Certificate)tempObject;
            tempObject = FJunkCertificates;
            pW.e(ref tempObject);
            FJunkCertificates = (SBCustomCertStorage.TElMemoryCertStorage)tempObject;
            base.ys();
        }
        
        public void PrepareCertificateValidatorForTLS(SBCertValidator.TElX509CertificateValidator certificateValidator) {
            // A null validator is ignored, and nothing is subscribed.
            if (certificateValidator == null) return;
            // Removing first keeps each of the seventeen handlers attached only once when the same
            // validator is prepared twice.
            this.UnprepareCertificateValidatorFromTLS(certificateValidator);
            //prepare validator for validation
            certificateValidator.OnCRLNeeded += new SBCertValidator.TSBCRLNeededEvent(this.FCertificateValidator_OnCRLNeeded);
            certificateValidator.OnCRLRetrieved += new SBCertValidator.TSBCRLRetrievedEvent(this.FSSLCertificateValidator_OnCRLRetrieved);
            certificateValidator.OnBeforeCRLRetrieverUse += new SBCertValidator.TSBBeforeCRLRetrieverUseEvent(this.FCertificateValidator_OnBeforeCRLRetrieverUse);
            certificateValidator.OnBeforeCertificateRetrieverUse += new SBCertValidator.TSBBeforeCertificateRetrieverUseEvent(this.FCertificateValidator_OnBeforeCertificateRetrieverUse);
            certificateValidator.OnCACertificateRetrieved += new SBCertValidator.TSBCACertificateRetrievedEvent(this.FSSLCertificateValidator_OnCACertificateRetrieved);
            certificateValidator.OnBeforeOCSPClientUse += new SBCertValidator.TSBBeforeOCSPClientUseEvent(this.FCertificateValidator_OnBeforeOCSPClientUse);
            certificateValidator.OnBeforeCertificateProcessing += new SBCertValidator.TSBBeforeCertificateProcessingEvent(this.FSSLCertificateValidator_OnBeforeCertificateProcessing);
            certificateValidator.OnAfterCertificateProcessing += new SBCertValidator.TSBAfterCertificateProcessingEvent(this.FCertificateValidator_OnAfterCertificateProcessing);
            certificateValidator.OnBeforeCertificateValidation += new SBCertValidator.TSBBeforeCertificateValidationEvent(this.FSSLCertificateValidator_OnBeforeCertificateValidation);
            certificateValidator.OnAfterCertificateValidation += new SBCertValidator.TSBAfterCertificateValidationEvent(this.FCertificateValidator_OnAfterCertificateValidation);
            certificateValidator.OnCACertificateNeeded += new SBCertValidator.TSBCACertificateNeededEvent(this.FCertificateValidator_OnCACertificateNeeded);
            certificateValidator.OnCACertificateFound += new SBCertValidator.TSBCACertificateFoundEvent(this.FSSLCertificateValidator_OnCACertificateFound);
            certificateValidator.OnAfterCRLUse += new SBCertValidator.TSBAfterCRLUseEvent(this.FSSLCertificateValidator_OnAfterCRLUse);
            certificateValidator.OnAfterOCSPResponseUse += new SBCertValidator.TSBAfterOCSPResponseUseEvent(this.FSSLCertificateValidator_OnAfterOCSPResponseUse);
            certificateValidator.OnOCSPResponseSignerValid += new SBCertValidator.TSBOCSPResponseSignerValidEvent(this.FSSLCertificateValidator_OnOCSPResponseSignerValid);
            certificateValidator.OnCRLError += new SBCertValidator.TSBCertificateValidatorCRLErrorEvent(this.FSSLCertificateValidator_OnCRLError);
            certificateValidator.OnOCSPError += new SBCertValidator.TSBCertificateValidatorOCSPErrorEvent(this.FSSLCertificateValidator_OnOCSPError);
        }
        
        public void UnprepareCertificateValidatorFromTLS(SBCertValidator.TElX509CertificateValidator certificateValidator) {
            // Ftstate and FState are reset before the null check, so they change even when no
            // validator is passed.
            Ftstate = 3;
            FState = 0;
            if (certificateValidator == null) return;
            //unprepare validator from validation
            certificateValidator.OnCRLNeeded -= new SBCertValidator.TSBCRLNeededEvent(this.FCertificateValidator_OnCRLNeeded);
            certificateValidator.OnCRLRetrieved -= new SBCertValidator.TSBCRLRetrievedEvent(this.FSSLCertificateValidator_OnCRLRetrieved);
            certificateValidator.OnBeforeCRLRetrieverUse -= new SBCertValidator.TSBBeforeCRLRetrieverUseEvent(this.FCertificateValidator_OnBeforeCRLRetrieverUse);
            certificateValidator.OnBeforeCertificateRetrieverUse -= new SBCertValidator.TSBBeforeCertificateRetrieverUseEvent(this.FCertificateValidator_OnBeforeCertificateRetrieverUse);
            certificateValidator.OnCACertificateRetrieved -= new SBCertValidator.TSBCACertificateRetrievedEvent(this.FSSLCertificateValidator_OnCACertificateRetrieved);
            certificateValidator.OnBeforeOCSPClientUse -= new SBCertValidator.TSBBeforeOCSPClientUseEvent(this.FCertificateValidator_OnBeforeOCSPClientUse);
            certificateValidator.OnBeforeCertificateProcessing -= new SBCertValidator.TSBBeforeCertificateProcessingEvent(this.FSSLCertificateValidator_OnBeforeCertificateProcessing);
            certificateValidator.OnAfterCertificateProcessing -= new SBCertValidator.TSBAfterCertificateProcessingEvent(this.FCertificateValidator_OnAfterCertificateProcessing);
            certificateValidator.OnBeforeCertificateValidation -= new SBCertValidator.TSBBeforeCertificateValidationEvent(this.FSSLCertificateValidator_OnBeforeCertificateValidation);
            certificateValidator.OnAfterCertificateValidation -= new SBCertValidator.TSBAfterCertificateValidationEvent(this.FCertificateValidator_OnAfterCertificateValidation);
            certificateValidator.OnCACertificateNeeded -= new SBCertValidator.TSBCACertificateNeededEvent(this.FCertificateValidator_OnCACertificateNeeded);
            certificateValidator.OnCACertificateFound -= new SBCertValidator.TSBCACertificateFoundEvent(this.FSSLCertificateValidator_OnCACertificateFound);
            certificateValidator.OnAfterCRLUse -= new SBCertValidator.TSBAfterCRLUseEvent(this.FSSLCertificateValidator_OnAfterCRLUse);
            certificateValidator.OnAfterOCSPResponseUse -= new SBCertValidator.TSBAfterOCSPResponseUseEvent(this.FSSLCertificateValidator_OnAfterOCSPResponseUse);
            certificateValidator.OnOCSPResponseSignerValid -= new SBCertValidator.TSBOCSPResponseSignerValidEvent(this.FSSLCertificateValidator_OnOCSPResponseSignerValid);
            certificateValidator.OnCRLError -= new SBCertValidator.TSBCertificateValidatorCRLErrorEvent(this.FSSLCertificateValidator_OnCRLError);
            certificateValidator.OnOCSPError -= new SBCertValidator.TSBCertificateValidatorOCSPErrorEvent(this.FSSLCertificateValidator_OnOCSPError);
        }
        
        /// <summary>
        /// These getters return whatever the running callback published, and null outside a
        /// callback.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SBX509.TElX509Certificate get_CurrentCert() { return FCurrentCert; }
        [System.Runtime.CompilerServices.SpecialName]
        public SBX509.TElX509Certificate get_CurrentCACert() { return FCurrentCACert; }
        [System.Runtime.CompilerServices.SpecialName]
        public SBCRL.TElAbstractCRL get_CurrentCRL() { return FCurrentCRL; }
        [System.Runtime.CompilerServices.SpecialName]
        public SBOCSPClient.TElOCSPResponse get_CurrentOCSPResponse() { return FCurrentOCSPResponse; }
        [System.Runtime.CompilerServices.SpecialName]
        public SBX509.TElX509Certificate get_CurrentCertToValidate() { return FCurrentCertToValidate; }
        /// <summary>
        /// Exposes the storage from which OnCertificateNeededEx hands out certificates;
        /// PrepareClientForTLS and UnprepareClientFromTLS clear it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SBCustomCertStorage.TElMemoryCertStorage get_JunkCertificates() { return FJunkCertificates; }
        [System.Runtime.CompilerServices.SpecialName]
        public int get_tstate() { return Ftstate; }
        /// <summary>
        /// Lets a progress handler change the validity that the after-processing and
        /// after-validation handlers write back to the validator.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_tstate(int value) { Ftstate = value; }
        [System.Runtime.CompilerServices.SpecialName]
        public int get_State() { return FState; }
        /// <summary>
        /// Lets a progress handler change the validation result written back after processing or
        /// validation.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_State(int value) { FState = value; }
        
        /// <summary>
        /// Delegate.Combine appends the handler, so several subscribers run in the order they were
        /// added, and combining with a null field simply stores the new handler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void add_OnValidationDataNeeded(DJS value) { FOnValidationDataNeeded = (DJS) System.Delegate.Combine(FOnValidationDataNeeded, value); }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void add_OnRetrieverUse(DJr value) { FOnRetrieverUse = (DJr) System.Delegate.Combine(FOnRetrieverUse, value); }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void add_OnProgress(DJu value) { FOnProgress = (DJu) System.Delegate.Combine(FOnProgress, value); }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void add_OnError(DJn value) { FOnError = (DJn) System.Delegate.Combine(FOnError, value); }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void add_OnTLSPrepare(DJm value) { FOnTLSPrepare = (DJm) System.Delegate.Combine(FOnTLSPrepare, value); }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void add_OnTLSEstablished(DJW value) { FOnTLSEstablished = (DJW) System.Delegate.Combine(FOnTLSEstablished, value); }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void add_OnTLSShutdown(DJY value) { FOnTLSShutdown = (DJY) System.Delegate.Combine(FOnTLSShutdown, value); }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void add_OnCertificateNeeded(DJo value) { FOnCertificateNeeded = (DJo) System.Delegate.Combine(FOnCertificateNeeded, value); }

    }
}
