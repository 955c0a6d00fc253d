/*
 * Checks a certificate's revocation status against OCSP and CRL data, and forwards validator
 * events to their handlers. PerformOCSPCheck first looks for a stored OCSP response. It then walks
 * the certificate's Authority Information Access entries and queries each OCSP responder, passing
 * every response to CheckOCSPResponse, which finds the certificate's entry, validates the response
 * and folds the status into the shared outputs. PerformCRLCheck collects complete and delta CRLs
 * into a temporary storage, validates each complete CRL, applies the highest-numbered valid delta
 * CRL when one is required, and stops at a revocation. Results return through ref parameters:
 * Reason gathers bit flags, and these checks only ever set Validity to cvInvalid.
 */
using System;
using SBX509;
using SBCRLStorage;
using SBOCSPCommon;
using SBTypes;
using SBBaseClasses;
using SBLists;
using SBConstants;
using SBUtils;
using SBCustomCertStorage;
using SBDateUtils;
using SBCertRetriever;

namespace SBCertValidator
{
    public partial class TElX509CertificateValidator : SBBaseClasses.TSBControlBase
    {
        /// <summary>
        /// Applies one OCSP response to Certificate. Found reports whether the response has an
        /// entry for the certificate and issuer pair, and is cleared again for an "unknown" status.
        /// Validity and Reason are only tightened: Validity is set to cvInvalid and flag bits are
        /// ORed into Reason, never cleared. The caller's own Validity decides the outcome when the
        /// status is good. OCSPCertifiedTime is the cached time of a stored response, or an empty
        /// date for one just fetched online.
        /// </summary>
        protected internal void CheckOCSPResponse(SBOCSPClient.TElOCSPResponse Response, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates,
            SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
            System.DateTime ValidityMoment, System.DateTime OCSPCertifiedTime, System.DateTime CACertifiedTime, System.DateTime LastValidityMoment,
            System.DateTime ValidationStartTime, SBLists.ArrayList ValidationStack,
            ref bool Found, ref bool OpenEnded, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
        {
            // The matching OCSPValidationEnd call sits in the finally block, so the logger sees a
            // begin/end pair even when validation throws.
            GetDefaultLogger().OCSPValidationBegin(Response, ValidityMoment);
            try
            {
                // FindResponse returns -1 when the certificate/issuer pair is absent; otherwise
                // idx is reused below to read the single response.
                int idx = Response.FindResponse(Certificate, CACertificate);
                Found = idx != -1;
                // OpenEnded is reset on every call. It becomes true only in the non-good status
                // branch below.
                OpenEnded = false;
                if (Found)
                {
                    GetDefaultLogger().AddLogEntry("OCSP response contains a status for the certificate being checked");
                    // The response is recorded as used as soon as it has an entry for the
                    // certificate, before its signature or timing is validated.
                    AddUsedOCSPResponse(Response);

                    // A failed validation marks the certificate invalid but does not return; the
                    // status entry is still examined and may add the revoked flag too.
                    if (ValidateOCSP(AdditionalCertificates, Certificate, CACertificate,
                        Response, ValidityMoment, OCSPCertifiedTime, CACertifiedTime, LastValidityMoment,
                        ValidationStartTime, ValidationStack, ref Reason))
                    {
                        GetDefaultLogger().AddLogEntry("OCSP response validated");
                    }
                    else
                    {
                        GetDefaultLogger().AddLogEntry("OCSP response validation failed");
                        TriggerOCSPError(Certificate, "", null, 2001);
                        Validity = TSBCertificateValidity.cvInvalid;
                        Reason |= 256;
                    }

                    // Status values as handled here: 0 leaves Validity untouched, 1 is logged as
                    // revoked, and 2 is logged as unknown.
                    SBOCSPClient.TElOCSPSingleResponse sr = Response[idx];
                    if (sr.CertStatus != 0)
                    {
                        // A revoked status only counts when no validity moment is given, or the
                        // moment is at or after RevocationTime. Example: revoked at T with
                        // ValidityMoment at T minus one day falls through both branches, so Found
                        // stays true and Validity is unchanged.
                        if (sr.CertStatus == 1 && (SBDateUtils.__Global.IsEmptyDateTime(ValidityMoment) ||
                            SBDateUtils.__Global.DateTimeCompare(ValidityMoment, sr.RevocationTime) >= 0)    // certificate revoked before validity moment
                            ) 
                        {
                            GetDefaultLogger().AddLogEntry("As per the OCSP response, the certificate is revoked");
                            TriggerOCSPError(Certificate, "", null, 2005);
                            // Reports the revocation with CRL reason flag 1 and the raw OCSP
                            // status, so handlers get the revocation time as well.
                            TriggerCertificateRevocationInfo(Certificate, TSBRevocationInfoSource.risOCSP, 1, sr.CertStatus, sr.RevocationTime);
                            Validity = TSBCertificateValidity.cvInvalid;
                            Reason |= 2;
                        }
                        else if (sr.CertStatus == 2)
                        {
                            GetDefaultLogger().AddLogEntry("As per the OCSP response, the status of the certificate is unknown");
                            // Clearing Found tells the caller that this response gave no usable
                            // answer, even though it had an entry for the certificate.
                            Found = false;
                        }

                        // OpenEnded is true when the single response carries no NextUpdate time.
                        OpenEnded = SBDateUtils.__Global.IsEmptyDateTime(sr.NextUpdate);
                    }
                }
                else
                {
                    GetDefaultLogger().AddLogEntry("OCSP entry not found for the certificate being checked");
                }
            }
            finally
            {
                GetDefaultLogger().OCSPValidationEnd(Response, Found, Validity, Reason);
            }
        }

        /// <summary>
        /// Runs the OCSP part of revocation checking for one certificate and issuer pair. It first
        /// tries a stored response, then each OCSP responder listed in the certificate's Authority
        /// Information Access extension. A response that validates ends the search early through
        /// return. OcspExistsForCert reports whether any OCSP source was found, and
        /// AtLeastOneSucceeded whether any response validated. FCurrentValidationStack is set only
        /// while a request is running.
        /// </summary>
        protected internal void PerformOCSPCheck(SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
            System.DateTime ValidityMoment, System.DateTime CACertifiedTime, System.DateTime LastValidityMoment, System.DateTime ValidationStartTime,
            SBLists.ArrayList ValidationStack,  ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool OcspExistsForCert, ref bool OcspOpenEnded, ref bool AtLeastOneSucceeded)
        {
            bool valid, foundOnPrimarySources, allTriedSourcesWorking;
            // valid receives CheckOCSPResponse's Found result. foundOnPrimarySources records that
            // the certificate named at least one OCSP responder. allTriedSourcesWorking is set
            // only after a fetched response passed without an invalid verdict.
            valid = foundOnPrimarySources = allTriedSourcesWorking = false;
            short serverStatus = 0;
            SBCustomCertStorage.TElMemoryCertStorage certs = null, intermediateCerts = null;
            SBOCSPClient.TElOCSPResponse response = null;
            // Starts as an empty array so the ReleaseArray call in the finally block has something
            // to release even if no request was made.
            byte[] responseData = SBUtils.__Global.EmptyArray();
            GetDefaultLogger().CertificateOCSPRevocationCheckBegin(Certificate, ValidityMoment);
            try
            {
                // Outputs are reset before anything can throw, so the end-log in the outer finally
                // never reports stale values from the caller.
                AtLeastOneSucceeded = false;
                OcspExistsForCert = false;
                OcspOpenEnded = false;

                System.DateTime cachedTime = default(System.DateTime);

                try
                {
                    // First lookup in local storage. The loop below repeats it with the flag
                    // false, which the log calls the second round of search. cachedTime receives
                    // the stored time of the match.
                    response = FindMatchingOCSP(Certificate, CACertificate, ValidityMoment, ValidationStartTime, true, ref cachedTime);

                    if (SBUtils.__Global.IsAlive(response))
                    {
                        GetDefaultLogger().AddLogEntry("Matching OCSP response found in local storage");
                        CheckOCSPResponse(response, AdditionalCertificates, Certificate, CACertificate, ValidityMoment, cachedTime,
                            CACertifiedTime, LastValidityMoment, ValidationStartTime,
                            ValidationStack, ref valid, ref OcspOpenEnded, ref Validity, ref Reason);

                        // The stored response counts as OCSP existing for the certificate even
                        // when it turns out unsuitable.
                        OcspExistsForCert = true;
                        TriggerAfterOCSPResponseUse(Certificate, CACertificate, response);
                        if (!valid)
                        {
                            GetDefaultLogger().AddLogEntry("...but it is not suitable for current validation");
                            // Nulling the response is what sends control into the online branch
                            // below. A valid stored response keeps it alive and skips online
                            // retrieval entirely.
                            response = null;
                        }
                        else
                            AtLeastOneSucceeded = true;
                    }

                    if (!SBUtils.__Global.IsAlive(response))
                    {
                        GetDefaultLogger().AddLogEntry("Getting OCSP status from online source(s), if they are specified in the certificate");
                        // Online retrieval needs the Authority Information Access extension to be
                        // present, marked by its bit in Included, and to hold at least one entry.
                        // Otherwise the method ends with no online attempt and no error for
                        // missing sources.
                        if (SBUtils.__Global.IsAlive(Certificate.Extensions) && SBUtils.__Global.IsAlive(Certificate.Extensions.AuthorityInformationAccess) &&
                            (Certificate.Extensions.Included & 8192) != 0 &&
                            Certificate.Extensions.AuthorityInformationAccess.Count > 0)
                        {
                            SBX509Ext.TElAccessDescription locationAccessDescriptor;
                            string locationURL = null;
                            SBOCSPClient.TElOCSPClient curClient;
                            SBOCSPClient.TElOCSPClient client = null;
                            int result;

                            for (int j = 0, stop1 = Certificate.Extensions.AuthorityInformationAccess.Count - 1; j <= stop1; j++)
                            {
                                locationAccessDescriptor = Certificate.Extensions.AuthorityInformationAccess[j];

                                // Only entries whose access method matches the OCSP OID are used;
                                // entries with any other access method are skipped without
                                // logging.
                                if (SBBufferUtils.__Global.CompareContent(locationAccessDescriptor.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
                                {
                                    OcspExistsForCert = true;
                                    foundOnPrimarySources = true;
                                    locationURL = locationAccessDescriptor.AccessLocation.UniformResourceIdentifier;
                                    GetDefaultLogger().AddLogEntry("OCSP responder found: " + locationURL);
                                    // curClient keeps the instance from TakeOCSPClient so that the
                                    // same object is added to FOCSPClients in the finally block,
                                    // even if the event handler swaps in a different client.
                                    curClient = TakeOCSPClient(locationURL);
                                    try
                                    {
                                        client = curClient;
                                        // The BeforeOCSPClientUse handler may replace client,
                                        // including with null, which leads to the "disabled or not
                                        // supported" branch.
                                        TriggerBeforeOCSPClientUse(Certificate, CACertificate, locationURL, ref client);
                                        // The local store is searched again for each responder
                                        // before any network request. This lets a response stored
                                        // while earlier responders were being processed be used
                                        // without a new request.
                                        response = this.FindMatchingOCSP(Certificate, CACertificate, ValidityMoment, ValidationStartTime, false, ref cachedTime);

                                        if (SBUtils.__Global.IsAlive(response))
                                        {
                                            GetDefaultLogger().AddLogEntry("Matching OCSP response found in local storage on the second round of search");
                                            CheckOCSPResponse(response, AdditionalCertificates, Certificate, CACertificate,
                                                ValidityMoment, cachedTime, CACertifiedTime, LastValidityMoment, ValidationStartTime,
                                                ValidationStack, ref valid, ref OcspOpenEnded, ref Validity, ref Reason);

                                            OcspExistsForCert = true;
                                            TriggerAfterOCSPResponseUse(Certificate, CACertificate, response);

                                            if (!valid)
                                            {
                                                GetDefaultLogger().AddLogEntry("...but it is not suitable for current validation");
                                                response = null;
                                            }
                                            else
                                            {
                                                AtLeastOneSucceeded = true;
                                                // Returning here still runs the finally blocks, so
                                                // curClient goes back to FOCSPClients and the
                                                // end-of-check log entry is written.
                                                return;
                                            }
                                        }

                                        if (!SBUtils.__Global.IsAlive(response))
                                        {
                                            if (SBUtils.__Global.IsAlive(client))
                                            {
                                                GetDefaultLogger().AddLogEntry("Retrieving OCSP response from " + locationURL);
                                                client.URL = locationURL;

                                                // Temporary storages hand the subject and issuer
                                                // certificates to the client. Both are detached from
                                                // the client and freed in the nested finally blocks,
                                                // so the client never keeps references to freed
                                                // storages.
                                                certs = new SBCustomCertStorage.TElMemoryCertStorage();
                                                object TempObj, TempObj1, TempObj2;
                                                try
                                                {
                                                    intermediateCerts = new SBCustomCertStorage.TElMemoryCertStorage();
                                                    try
                                                    {
                                                        certs.Add(Certificate, false);
                                                        intermediateCerts.Add(CACertificate, false);
                                                        client.CertStorage = certs;
                                                        client.IssuerCertStorage = intermediateCerts;

                                                        // A non-zero sentinel: if PerformRequest throws and
                                                        // the exception is swallowed below, result stays
                                                        // non-zero and the failure branch reports the error.
                                                        result = 79878;
                                                        try
                                                        {
                                                            // FCurrentValidationStack exposes the current
                                                            // validation stack only while the request runs. It
                                                            // is cleared in finally so it never outlives the
                                                            // call.
                                                            FCurrentValidationStack = ValidationStack;
                                                            try
                                                            {
                                                                result = client.PerformRequest(ref serverStatus, ref responseData);
                                                            }
                                                            finally
                                                            {
                                                                FCurrentValidationStack = null;
                                                            }

                                                            // The retry runs once, only when fallback is
                                                            // enabled, the request itself succeeded (result 0),
                                                            // and the server answered with status 6, 2 or 1, or
                                                            // with 0 but a status of 2 for the first
                                                            // certificate. It is skipped if the client already
                                                            // uses the fallback value 28929.
                                                            if (FUseOCSPAlgorithmFallback && result == 0 && (serverStatus == 6 || serverStatus == 2 || serverStatus == 1 ||
                                                                (serverStatus == 0 && client.get_CertStatus(0) == 2)) && client.HashAlgorithm != 28929)
                                                            {
                                                                GetDefaultLogger().AddLogEntry("Failed to retrieve OCSP response, got unauthorized server result, trying to retrieve again using SHA1 algorithm");
                                                                int hashAlg = client.HashAlgorithm;

                                                                FCurrentValidationStack = ValidationStack;
                                                                try
                                                                {
                                                                    // The client's own hash algorithm is saved and
                                                                    // restored in finally, so the switch to 28929
                                                                    // affects this retry only and not later uses of the
                                                                    // client.
                                                                    client.HashAlgorithm = 28929;
                                                                    result = client.PerformRequest(ref serverStatus, ref responseData);
                                                                }
                                                                finally
                                                                {
                                                                    client.HashAlgorithm = hashAlg;
                                                                    FCurrentValidationStack = null;
                                                                }
                                                            }
                                                        }
                                                        catch (Exception E)
                                                        {
                                                            // DefaultExceptionHandler decides whether the
                                                            // exception propagates; when it returns false, the
                                                            // failure is logged and reported as error 2003 and
                                                            // processing continues with the sentinel result.
                                                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                                                throw;

                                                            GetDefaultLogger().AddLogEntry("Failed to retrieve OCSP response: " + E.Message);
                                                            TriggerOCSPError(Certificate, locationURL, client, 2003);
                                                        }

                                                        // Only a successful call with server status 0 yields
                                                        // a response worth checking; every other combination
                                                        // goes to the error branch below.
                                                        if (result == 0 && serverStatus == 0)
                                                        {
                                                            GetDefaultLogger().AddLogEntry("OCSP response received, checking the certificate against it");
                                                            response = new SBOCSPClient.TElOCSPResponse();
                                                            try
                                                            {
                                                                // With FPromoteLongOCSPResponses set, the response
                                                                // is rebuilt from the raw bytes instead of copied
                                                                // from client.Response. A null buffer loads with
                                                                // length 0.
                                                                if (!FPromoteLongOCSPResponses)
                                                                    response.Assign(client.Response);
                                                                else
                                                                    response.Load(responseData, 0, (responseData == null) ? 0 : responseData.Length);

                                                                response.Source = TSBRevocationSource.rsOnline;
                                                                // An empty certified time is passed because a
                                                                // freshly fetched response has no cached time,
                                                                // unlike the stored responses above.
                                                                CheckOCSPResponse(response, AdditionalCertificates, Certificate, CACertificate, ValidityMoment, SBDateUtils.__Global.EmptyDateTime(),
                                                                    CACertifiedTime, LastValidityMoment, ValidationStartTime, ValidationStack, ref valid, ref OcspOpenEnded, ref Validity, ref Reason);

                                                                if (valid)
                                                                {
                                                                    // Only a valid response has its time refreshed in
                                                                    // the shared OCSP response cache.
                                                                    SBOCSPStorage.__Global.OCSPResponseCache().RefreshCachedTime(response);
                                                                }

                                                                if (!valid)
                                                                {
                                                                    TriggerOCSPError(Certificate, locationURL, client, 2004);

                                                                    // A fetched response that fails validation makes the
                                                                    // certificate invalid only when MandatoryOCSPCheck
                                                                    // is set; the 256 flag is added either way.
                                                                    if (MandatoryOCSPCheck)
                                                                        Validity = TSBCertificateValidity.cvInvalid;

                                                                    Reason |= 256;
                                                                }
                                                                else
                                                                    AtLeastOneSucceeded = true;

                                                                TriggerAfterOCSPResponseUse(Certificate, CACertificate, response);
                                                                // An invalid verdict or a valid response stops the
                                                                // search; otherwise the source counts as working and
                                                                // the next responder is still tried.
                                                                if (Validity == TSBCertificateValidity.cvInvalid || valid)
                                                                    return;
                                                                else
                                                                    allTriedSourcesWorking = true;
                                                            }
                                                            finally
                                                            {
                                                                // The response is freed on every path out of this
                                                                // block, including the returns above. Freeing goes
                                                                // through an object variable because FreeAndNil
                                                                // takes a ref object.
                                                                TempObj = response;
                                                                SBUtils.__Global.FreeAndNil(ref TempObj);
                                                                response = (SBOCSPClient.TElOCSPResponse)TempObj;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The description of the result code is wrapped in
                                                            // parentheses only when one exists, so an unknown
                                                            // code leaves no empty "()" in the log.
                                                            string errorStr = SBErrors.__Global.GetErrorDescription(result);

                                                            if (!SBStrUtils.__Global.StringIsEmpty(errorStr))
                                                                errorStr = " (" + errorStr + ")";

                                                            GetDefaultLogger().AddLogEntry("Failed to retrieve OCSP response (" + "operation result: " + SBStrUtils.__Global.IntToStr(result) + errorStr + ", response code: " +
                                                                SBOCSPCommon.__Global.GetOCSPServerErrorStr(serverStatus) + ")");
                                                            TriggerOCSPError(Certificate, locationURL, client, 2003);
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        // Detaches the issuer storage before freeing it, so
                                                        // the reused client holds no reference to a freed
                                                        // object.
                                                        client.IssuerCertStorage = null;
                                                        TempObj1 = intermediateCerts;
                                                        SBUtils.__Global.FreeAndNil(ref TempObj1);
                                                        intermediateCerts = (SBCustomCertStorage.TElMemoryCertStorage)TempObj1;
                                                    }
                                                }
                                                finally
                                                {
                                                    client.CertStorage = null;
                                                    TempObj2 = certs;
                                                    SBUtils.__Global.FreeAndNil(ref TempObj2);
                                                    certs = (SBCustomCertStorage.TElMemoryCertStorage)TempObj2;
                                                }
                                            }
                                            else
                                            {
                                                // A null client, from TakeOCSPClient or from the
                                                // event handler, is logged differently depending on
                                                // FOfflineMode. Both cases report error 2002.
                                                if (FOfflineMode)
                                                    GetDefaultLogger().AddLogEntry("OCSP responder type disabled or not supported, offline mode is enabled");
                                                else
                                                    GetDefaultLogger().AddLogEntry("OCSP responder type disabled or not supported, no suitable OCSP response retrievers found");
                                                TriggerOCSPError(Certificate, locationURL, null, 2002);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // Runs on every exit from the responder's processing,
                                        // including early returns and exceptions, so a taken
                                        // client is always added back to FOCSPClients.
                                        if (SBUtils.__Global.IsAlive(curClient))
                                            FOCSPClients.Add(curClient);
                                    }
                                }
                            }

                            // Reached only when no responder returned with a verdict. If
                            // responders were listed but none yielded a usable response, the 256
                            // flag is set, and Validity becomes cvInvalid only under
                            // MandatoryOCSPCheck. locationURL and client refer to the last
                            // responder tried.
                            if (foundOnPrimarySources && !allTriedSourcesWorking)
                            {
                                GetDefaultLogger().AddLogEntry("Failed to obtain an appropriate OCSP response from any of the sources");
                                TriggerOCSPError(Certificate, locationURL, client, 2004);
                                Reason |= 256;
                                if (MandatoryOCSPCheck)
                                    Validity = TSBCertificateValidity.cvInvalid;
                            }
                        }
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref responseData);
                }
            }
            finally
            {
                GetDefaultLogger().CertificateOCSPRevocationCheckEnd(Certificate, Validity, Reason, OcspExistsForCert);
            }
        }


        /// <summary>
        /// Runs the CRL part of revocation checking. CRLs are gathered into a temporary memory
        /// storage in an order chosen by FDeltaCRLPreference. Each complete CRL is then validated,
        /// its revocation status is merged with the best valid delta CRL when deltas are required,
        /// and the loop stops at the first revocation, or at a failed CRL under MandatoryCRLCheck.
        /// CrlExistsForCert and AtLeastOneSucceeded report back to the caller.
        /// </summary>
        protected internal void PerformCRLCheck(SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
            System.DateTime ValidityMoment, System.DateTime LastValidityMoment, System.DateTime ValidationStartTime,
            SBLists.ArrayList ValidationStack,
            ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool CrlExistsForCert, ref bool AtLeastOneSucceeded)
        {
            // The context is a value type, created with default and passed by ref to the helpers,
            // so they share one instance instead of copies.
            CrlValidationContext p = default(CrlValidationContext);
            p.Validator = this;
            p.Certificate = Certificate;
            p.ValidityMoment = ValidityMoment;
            p.CACertificate = CACertificate;
            p.ValidationStartTime = ValidationStartTime;
            p.ValidationStack = ValidationStack;
            // cachedTimes is filled by the retrieval helpers and read by the same index as crls,
            // with an empty date when an index has no entry.
            System.DateTime[] cachedTimes = null;
            int resultReason = 0;
            GetDefaultLogger().CertificateCRLRevocationCheckBegin(p.Certificate, p.ValidityMoment);
            try
            {
                AtLeastOneSucceeded = false;

                // A CRL counts as expected only when the distribution points extension exists and
                // its bit in Included is set.
                CrlExistsForCert = SBUtils.__Global.IsAlive(p.Certificate.Extensions) && SBUtils.__Global.IsAlive(p.Certificate.Extensions.CRLDistributionPoints) && (p.Certificate.Extensions.Included & 4096) != 0;
                if (CrlExistsForCert)
                    GetDefaultLogger().AddLogEntry("There does exist a CRL for the current certificate");
                else
                    GetDefaultLogger().AddLogEntry("No CRLs are provided for the current certificate");

                if (FLookupCRLByNameIfDPNotPresent)
                    GetDefaultLogger().AddLogEntry("We are configured to look for implicit DPs if no CRL distribution points are available");

                // The storage lives only for this call and is freed in the finally block below, so
                // CRLs taken from it must not be kept after the method returns.
                SBCRLStorage.TElCustomCRLStorage crls = new SBCRLStorage.TElMemoryCRLStorage();
                try
                {
                    int i;
                    SBCRL.TElAbstractCRL curCRL;
                    System.DateTime curCachedTime;
                    string locationUrl;

                    SBCRL.TElAbstractCRL bestDeltaCRL;
                    int indextodelta;
                    bool allSourcesWorking;
                    bool deltaCrlRequired = false;

                    try
                    {
                        GetDefaultLogger().AddLogEntry("Retrieving CRLs...");
                        SBUtils.__Global.SetLength(ref cachedTimes, 0);

                        locationUrl = "";
                        deltaCrlRequired = false;
                        bool foundOnPrimarySourcesCompleteCrl = false;
                        bool foundOnPrimarySourcesDeltaCrl = false;

                        // With complete CRLs preferred, deltas are fetched only when complete CRLs
                        // came from the certificate's own sources or when no complete CRL was
                        // collected at all.
                        if (FDeltaCRLPreference == TSBDeltaCRLPreference.dcpPreferCompleteCRL)
                        {
                            TryRetrieveCompleteCrls(ref p, crls, ref cachedTimes, ref locationUrl, ref Reason, ref foundOnPrimarySourcesCompleteCrl);

                            if (foundOnPrimarySourcesCompleteCrl ||
                                !ContainsCrlOfType(ref p, crls, 0, SBCRL.TSBCRLType.crtComplete))
                            {
                                deltaCrlRequired = TryRetrieveDeltaCrls(ref p, crls, true, true, 
                                    ref cachedTimes, ref Reason, ref foundOnPrimarySourcesDeltaCrl);
                            }
                        }
                        else
                        {
                            // Otherwise deltas are tried first, then complete CRLs, then deltas
                            // again with the other flag pair. The requirement survives the first
                            // pass only if no deltas came from primary sources, and becomes true
                            // if the second pass requires it. Example: first pass true with
                            // primary deltas found gives false; second pass false keeps false.
                            deltaCrlRequired = TryRetrieveDeltaCrls(ref p, crls, true, false, 
                                ref cachedTimes, ref Reason, ref foundOnPrimarySourcesDeltaCrl);
                            deltaCrlRequired &= !foundOnPrimarySourcesDeltaCrl;
                            TryRetrieveCompleteCrls(ref p, crls, ref cachedTimes, ref locationUrl, ref Reason, ref foundOnPrimarySourcesCompleteCrl);

                            deltaCrlRequired = (!TryRetrieveDeltaCrls(ref p, crls, false, true, ref cachedTimes, 
                                ref Reason, ref foundOnPrimarySourcesDeltaCrl)) ? deltaCrlRequired : true;
                        }

                        // Retrieval counts as working when at least one complete CRL was
                        // collected; delta CRLs alone do not count.
                        allSourcesWorking = ContainsCrlOfType(ref p, crls, 0, SBCRL.TSBCRLType.crtComplete);
                    }
                    catch (EElValidationFailedInternalError E)
                    {
                        if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                            SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                                "Base", "SBCertValidator", "TElX509CertificateValidator", "PerformCRLCheck", E);
                        GetDefaultLogger().AddLogEntry("There was a problem with retrieving CRLs: " + E.Message);
                        if (MandatoryCRLCheck)
                            Validity = TSBCertificateValidity.cvInvalid;
                        Reason |= 128;
                        return;
                    }

                    // When lookup by name is enabled and no distribution points exist, finding a
                    // complete CRL still marks CRLs as existing for the certificate.
                    if (!CrlExistsForCert && FLookupCRLByNameIfDPNotPresent && allSourcesWorking)
                        CrlExistsForCert = true;

                    // Expected CRLs without any complete CRL adds the 128 flag. Only under
                    // MandatoryCRLCheck does this end the check; otherwise the loop below runs but
                    // finds no complete CRL to validate.
                    if (CrlExistsForCert && !allSourcesWorking)
                    {
                        GetDefaultLogger().AddLogEntry("No CRLs have been successfully retrieved");
                        TriggerCRLError(p.Certificate, locationUrl, null, 1004);
                        Reason |= 128;
                        if (MandatoryCRLCheck)
                        {
                            Validity = TSBCertificateValidity.cvInvalid;
                            return;
                        }
                    }

                    GetDefaultLogger().AddLogEntry("Validating the CRLs we've downloaded (" + SBStrUtils.__Global.IntToStr(crls.Count) + ")");

                    for (i = 0; i < crls.Count; i++)
                    {
                        curCRL = crls[i];
                        // Delta CRLs are skipped here; they are only considered inside the delta
                        // search for a complete CRL that validated.
                        if (curCRL.CRLType != SBCRL.TSBCRLType.crtComplete)
                            continue;

                        // Guards against cachedTimes being null or shorter than crls; CRLs without
                        // a recorded time are validated with an empty cached time.
                        curCachedTime = (i >= 0 && i < (cachedTimes == null ? 0 : cachedTimes.Length)) ? cachedTimes[i] : SBDateUtils.__Global.EmptyDateTime();

                        AddUsedCrl(ref p, curCRL);

                        GetDefaultLogger().AddLogEntry("Validating CRL #" + SBStrUtils.__Global.IntToStr(i + 1));

                        // Validation writes into the shared Reason, so flags from every validated
                        // complete CRL accumulate there.
                        if (ValidateCRL(AdditionalCertificates, curCRL, p.ValidityMoment, curCachedTime, LastValidityMoment, p.ValidationStartTime, p.ValidationStack, ref Reason))
                        {
                            AtLeastOneSucceeded = true;
                            GetDefaultLogger().AddLogEntry("CRL #" + SBStrUtils.__Global.IntToStr(i + 1) + " validated successfully");
                            try
                            {
                                bool fatalErrorsFound = false;
                                bool revokedFound = false;
                                // Defaults passed to GetRevocationStatus, which fills these in
                                // from the CRL; the same variables are passed again for the delta
                                // CRL below.
                                int applicableRevReason = 1;
                                System.DateTime revocationTime = SBDateUtils.__Global.EmptyDateTime();

                                GetRevocationStatus(ref p, curCRL, ref fatalErrorsFound, ref revokedFound, ref applicableRevReason, ref revocationTime);

                                if (deltaCrlRequired)
                                {
                                    bestDeltaCRL = null;
                                    indextodelta = -1;

                                    for (int j = 0; j < crls.Count; j++)
                                    {
                                        if (crls[j].CRLType == SBCRL.TSBCRLType.crtDelta && 
                                            IsValidDeltaCrl(ref p, curCRL, crls[j]))
                                        {
                                            GetDefaultLogger().AddLogEntry("Validating delta CRL #" + SBStrUtils.__Global.IntToStr(j + 1));

                                            curCachedTime = (j >= 0 && j < (cachedTimes == null ? 0 : cachedTimes.Length)) ? cachedTimes[j] : SBDateUtils.__Global.EmptyDateTime();
                                            // Each delta is validated against a copy of Reason, so
                                            // flags from deltas that fail or are not chosen never
                                            // reach the caller. Only the chosen delta's reason is
                                            // copied back below.
                                            int deltaReason = Reason;
                                            if (ValidateCRL(AdditionalCertificates, crls[j], p.ValidityMoment, curCachedTime, LastValidityMoment, p.ValidationStartTime, p.ValidationStack, ref deltaReason))
                                            {
                                                AtLeastOneSucceeded = true;
                                                GetDefaultLogger().AddLogEntry("Delta CRL #" + SBStrUtils.__Global.IntToStr(j + 1) + " validated successfully");
                                                // Among the deltas that match the base CRL and
                                                // validate, the one with the highest CRL number
                                                // wins; for equal numbers the first one found is
                                                // kept.
                                                if (!SBUtils.__Global.IsAlive(bestDeltaCRL) || SBCRL.__Global.CompareCRLNumbers(crls[j].Extensions.CRLNumber.BinaryNumber, bestDeltaCRL.Extensions.CRLNumber.BinaryNumber) > 0)
                                                {
                                                    bestDeltaCRL = crls[j];
                                                    indextodelta = j;
                                                    resultReason = deltaReason;
                                                }
                                            }
                                            else
                                            {
                                                GetDefaultLogger().AddLogEntry("Delta CRL #" + SBStrUtils.__Global.IntToStr(j + 1) + " failed validation");
                                            }
                                        }
                                    }

                                    if (SBUtils.__Global.IsAlive(bestDeltaCRL))
                                    {
                                        // Reason is replaced, not ORed: the chosen delta was
                                        // validated starting from the Reason value current at that
                                        // point, so the earlier flags are already included.
                                        Reason = resultReason;

                                        AddUsedCrl(ref p, bestDeltaCRL);
                                        // Reuses the same revocation variables, so the delta CRL's
                                        // findings are applied on top of those read from the base
                                        // CRL.
                                        GetRevocationStatus(ref p, bestDeltaCRL, ref fatalErrorsFound, ref revokedFound, ref applicableRevReason, ref revocationTime);

                                        TriggerAfterCRLUse(p.Certificate, p.CACertificate, bestDeltaCRL);
                                        GetDefaultLogger().AddLogEntry("Applied delta CRL #" + SBStrUtils.__Global.IntToStr(indextodelta + 1));
                                    }
                                }

                                if (revokedFound)
                                {
                                    GetDefaultLogger().AddLogEntry("Certificate is marked as revoked");
                                    TriggerCRLError(p.Certificate, locationUrl, null, 1005);
                                    TriggerCertificateRevocationInfo(p.Certificate, TSBRevocationInfoSource.risCRL, applicableRevReason, 2, revocationTime);
                                    Validity = TSBCertificateValidity.cvInvalid;
                                    Reason |= 2;
                                    // The first revocation ends the loop, and remaining complete
                                    // CRLs are not validated. The finally block still fires the
                                    // AfterCRLUse event for the current CRL.
                                    break;
                                }
                            }
                            finally
                            {
                                TriggerAfterCRLUse(p.Certificate, p.CACertificate, curCRL);
                            }
                        }
                        else
                        {
                            GetDefaultLogger().AddLogEntry("CRL #" + SBStrUtils.__Global.IntToStr(i + 1) + " failed validation");
                            TriggerCRLError(p.Certificate, locationUrl, null, 1001);
                            Reason |= 128;
                            // A failed complete CRL adds the 128 flag. Without MandatoryCRLCheck
                            // the loop moves on to the next complete CRL, so a later one can still
                            // report the certificate as revoked.
                            if (MandatoryCRLCheck)
                            {
                                Validity = TSBCertificateValidity.cvInvalid;
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    object TempObj;
                    TempObj = crls;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    crls = (SBCRLStorage.TElCustomCRLStorage)TempObj;
                }
            }
            finally
            {
                GetDefaultLogger().CertificateCRLRevocationCheckEnd(p.Certificate, Validity, Reason, CrlExistsForCert);
            }
        }


        /// <summary>
        /// Lets the handler replace or clear the certificate retriever chosen for a location before
        /// it is used. Like the other Trigger methods, this does nothing when no handler is
        /// assigned.
        /// </summary>
        protected internal virtual void TriggerBeforeCertificateRetrieverUse(SBX509.TElX509Certificate Certificate, 
            SBX509Ext.TSBGeneralName NameType, string Location, ref SBCertRetriever.TElCustomCertificateRetriever Retriever)
        {
            if (FOnBeforeCertificateRetrieverUse != null)
                FOnBeforeCertificateRetrieverUse(this, Certificate, NameType, Location, ref Retriever);
        }

        /// <summary>
        /// Lets the handler replace the CRL retriever for Location; the ref value it leaves is what
        /// the caller uses.
        /// </summary>
        protected internal virtual void TriggerBeforeCRLRetrieverUse(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
            SBX509Ext.TSBGeneralName NameType, string Location, ref SBCertRetriever.TElCustomCRLRetriever Retriever)
        {
            if (FOnBeforeCRLRetrieverUse != null)
                FOnBeforeCRLRetrieverUse(this, Certificate, CACertificate, NameType, Location, ref Retriever);
        }

        /// <summary>
        /// PerformOCSPCheck calls this before each responder request; a handler that sets Client to
        /// null makes that responder count as disabled.
        /// </summary>
        protected internal virtual void TriggerBeforeOCSPClientUse(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
            string OCSPLocation, ref SBOCSPClient.TElOCSPClient Client)
        {
            if (FOnBeforeOCSPClientUse != null)
                FOnBeforeOCSPClientUse(this, Certificate, CACertificate, OCSPLocation, ref Client);
        }

        /// <summary>
        /// Only notifies; the handler gets Validity and Reason by value and cannot change them.
        /// </summary>
        protected internal virtual void TriggerBeforeProcessing(SBX509.TElX509Certificate Certificate, SBX509.TSBCertificateValidity Validity, int Reason)
        {
            if (FOnBeforeCertificateProcessing != null)
                FOnBeforeCertificateProcessing(this, Certificate, Validity, Reason);
        }

        /// <summary>
        /// Unlike the before-event, the handler receives Validity, Reason and DoContinue by ref and
        /// can overwrite all three.
        /// </summary>
        protected internal virtual void TriggerAfterProcessing(SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue)
        {
            if (FOnAfterCertificateProcessing != null)
                FOnAfterCertificateProcessing(this, Certificate, ref Validity, ref Reason, ref DoContinue);
        }

        protected internal virtual void TriggerBeforeValidation(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate)
        {
            if (FOnBeforeCertificateValidation != null)
                FOnBeforeCertificateValidation(this, Certificate, CACertificate);
        }

        /// <summary>
        /// The handler may change the verdict and whether validation continues, through the ref
        /// parameters.
        /// </summary>
        protected internal virtual void TriggerAfterValidation(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
            ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue)
        {
            if (FOnAfterCertificateValidation != null)
                FOnAfterCertificateValidation(this, Certificate, CACertificate,
                    ref Validity, ref Reason, ref DoContinue);
        }

        /// <summary>
        /// CACertificate is cleared first, so with no handler, or one that leaves it untouched, the
        /// caller always gets null instead of a stale value.
        /// </summary>
        protected internal virtual void TriggerCACertificateNeeded(SBX509.TElX509Certificate Certificate, ref SBX509.TElX509Certificate CACertificate)
        {
            CACertificate = null;
            if (FOnCACertificateNeeded != null)
                FOnCACertificateNeeded(this, Certificate, ref CACertificate);
        }

        /// <summary>
        /// Defaults to true, so a missing handler accepts the found CA certificate; only a handler
        /// can reject it by setting Result to false.
        /// </summary>
        protected internal virtual bool TriggerCACertificateFound(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, bool Trusted)
        {
            bool Result = true;
            if (FOnCACertificateFound != null)
                FOnCACertificateFound(this, Certificate, CACertificate, Trusted, ref Result);
            return Result;
        }

        /// <summary>
        /// The CRLs reference is passed through unchanged when no handler is assigned; a handler
        /// may replace it.
        /// </summary>
        protected internal virtual void TriggerCRLNeeded(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
            ref SBCRLStorage.TElCustomCRLStorage CRLs)
        {
            if (FOnCRLNeeded != null)
                FOnCRLNeeded(this, Certificate, CACertificate, ref CRLs);
        }

        protected internal virtual void TriggerCACertificateRetrieved(SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType,
            string Location, SBX509.TElX509Certificate CACertificate)
        {
            if (FOnCACertificateRetrieved != null)
                FOnCACertificateRetrieved(this, Certificate, NameType, Location, CACertificate);
        }

        protected internal virtual void TriggerCRLRetrieved(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
            SBX509Ext.TSBGeneralName NameType, string Location, SBCRL.TElAbstractCRL CRL)
        {
            if (FOnCRLRetrieved != null)
                FOnCRLRetrieved(this, Certificate, CACertificate, NameType, Location, CRL);
        }

        /// <summary>
        /// Fired after each complete CRL is processed, from a finally block, and once more for an
        /// applied delta CRL.
        /// </summary>
        protected internal virtual void TriggerAfterCRLUse(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBCRL.TElAbstractCRL CRL)
        {
            if (FOnAfterCRLUse != null)
                FOnAfterCRLUse(this, Certificate, CACertificate, CRL);
        }

        /// <summary>
        /// Fired for stored and fetched OCSP responses alike, after CheckOCSPResponse, whether or
        /// not the response turned out valid.
        /// </summary>
        protected internal virtual void TriggerAfterOCSPResponseUse(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
            SBOCSPClient.TElOCSPResponse Response)
        {
            if (FOnAfterOCSPResponseUse != null)
                FOnAfterOCSPResponseUse(this, Certificate, CACertificate, Response);
        }

        /// <summary>
        /// ErrorCode is the numeric code the CRL check passes, for example 1004 when no CRL was
        /// retrieved or 1005 for a revocation.
        /// </summary>
        protected internal virtual void TriggerCRLError(SBX509.TElX509Certificate Certificate, string Location,
            SBCertRetriever.TElCustomCRLRetriever Retriever, int ErrorCode)
        {
            if (FOnCRLError != null)
                FOnCRLError(this, Certificate, Location, Retriever, ErrorCode);
        }

        /// <summary>
        /// Client is null for errors that do not involve a responder request, such as a failed
        /// response validation or a missing client.
        /// </summary>
        protected internal virtual void TriggerOCSPError(SBX509.TElX509Certificate Certificate, string Location,
            SBOCSPClient.TElOCSPClient Client, int ErrorCode)
        {
            if (FOnOCSPError != null)
                FOnOCSPError(this, Certificate, Location, Client, ErrorCode);
        }

        /// <summary>
        /// The handler can overrule the signer check through the ref SignerValid; with no handler,
        /// the caller's value is left as it was.
        /// </summary>
        protected internal virtual void TriggerOCSPResponseSignerValid(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate,
            SBOCSPClient.TElOCSPResponse Response, SBX509.TElX509Certificate SignerCertificate, ref bool SignerValid)
        {
            if (FOnOCSPResponseSignerValid != null)
                FOnOCSPResponseSignerValid(this, Certificate, CACertificate, Response, SignerCertificate, ref SignerValid);
        }

        /// <summary>
        /// The result is inverted: it stays true unless a handler sets its flag to true. Example:
        /// no handler leaves Result false, so the method returns true.
        /// </summary>
        protected internal virtual bool TriggerCertificateFoundInCache(SBX509.TElX509Certificate Certificate, SBX509.TSBCertificateValidity Validity, int Reason)
        {
            bool Result;
            Result = false;
            if (FOnCertificateFoundInCache != null)
                FOnCertificateFoundInCache(this, Certificate, Validity, Reason, ref Result);

            return (!Result);
        }

        /// <summary>
        /// Reports where the revocation came from. The OCSP path passes reason flag 1 with the real
        /// OCSP status, and the CRL path passes the CRL reason with status 2.
        /// </summary>
        protected internal virtual void TriggerCertificateRevocationInfo(SBX509.TElX509Certificate Certificate, TSBRevocationInfoSource InfoSource,
            int CRLReasonFlag, short OCSPStatus, System.DateTime RevocationTime)
        {
            if (FOnCertificateRevocationInfo != null)
                FOnCertificateRevocationInfo(this, Certificate, InfoSource, CRLReasonFlag, OCSPStatus, RevocationTime);
        }
    }
}
