/*
 * Handles teardown, PKI data extraction, countersigning, timestamping and validation-data
 * references for one JAdES signature and, through recursion, its countersignatures. Extraction
 * methods first call LoadPKICache, then copy from the shared caches, whose lengths are split by
 * the FExtracted*Count counters; ClearPKICache resets those counters and the loaded flag so the
 * next load starts over. Every timestamp method follows the same sequence: build hash functions
 * for the given clients, feed a fixed sequence of signature parts into them, request timestamps,
 * and append the result as an unprotected ETSI parameter under its own key. Reference and value
 * methods are thin wrappers that pick a parameter key and defaults for shared helpers.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SBJAdESCore;
using SBConstants;
using SBCAdES;
using SBCustomCertStorage;
using SBDC;
using SBJSON;
using SBLists;
using SBMessages;
using SBRandom;
using SBRSA;
using SBSHA;
using SBStrUtils;
using SBTSPClient;
using SBUtils;
using SBX509;
using SBCRL;
using SBCRLStorage;
using SBOCSPStorage;

namespace SBJAdES
{
    public partial class TElJAdESSignatureInfo : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Releases everything the signature info owns, then calls base.Destroy last. Each owned
        /// object goes through an object-typed local because a ref argument must match the
        /// parameter type exactly, and the local is cast back so the field ends up holding the
        /// helper's result. FSigningCertificate is only set to null, not freed, so this object does
        /// not release that certificate.
        /// </summary>
        public override void Destroy() { TElJAdESSignatureInfo __self = this;
            SBUtils.__Global.ReleaseString(ref FEncodedHeader);
            SBUtils.__Global.ReleaseString(ref FEncodedSignature);
            SBUtils.__Global.ReleaseString(ref FObjectType);
            SBUtils.__Global.ReleaseString(ref FContentType);

            object FProtectedHeader1 = FProtectedHeader;
            SBUtils.__Global.FreeAndNil(ref FProtectedHeader1);
            FProtectedHeader = (TElJsonObject)FProtectedHeader1;

            object FUnprotectedHeader1 = FUnprotectedHeader;
            SBUtils.__Global.FreeAndNil(ref FUnprotectedHeader1);
            FUnprotectedHeader = (TElJsonObject)FUnprotectedHeader1;

            // Clears the ETSI parameter entries before the list holding them is freed on the
            // following lines; after the free, the list field would no longer be usable for
            // clearing.
            __self.ClearUnprotectedEtsiParams();

            object FUnprotectedEtsiParams1 = FUnprotectedEtsiParams;
            SBUtils.__Global.FreeAndNil(ref FUnprotectedEtsiParams1);
            FUnprotectedEtsiParams = (ArrayList)FUnprotectedEtsiParams1;

            object FSignerCommitments1 = FSignerCommitments;
            SBUtils.__Global.FreeAndNil(ref FSignerCommitments1);
            FSignerCommitments = (TElJAdESSignerCommitments)FSignerCommitments1;

            object FProductionPlace1 = FProductionPlace;
            SBUtils.__Global.FreeAndNil(ref FProductionPlace1);
            FProductionPlace = (TElJAdESSigProductionPlace)FProductionPlace1;

            object FSignerAttrs1 = FSignerAttrs;
            SBUtils.__Global.FreeAndNil(ref FSignerAttrs1);
            FSignerAttrs = (TElJAdESSignerAttrs)FSignerAttrs1;

            object FSignedDataTimestamps1 = FSignedDataTimestamps;
            SBUtils.__Global.FreeAndNil(ref FSignedDataTimestamps1);
            FSignedDataTimestamps = (TElJAdESSignedDataTimestamps)FSignedDataTimestamps1;

            object FPolicyId1 = FPolicyId;
            SBUtils.__Global.FreeAndNil(ref FPolicyId1);
            FPolicyId = (TElJAdESSigPolicyId)FPolicyId1;

            object FSignedData1 = FSignedData;
            SBUtils.__Global.FreeAndNil(ref FSignedData1);
            FSignedData = (TElJAdESSigData)FSignedData1;

            FSigningCertificate = null;

            object FSigningCertificateInfo1 = FSigningCertificateInfo;
            SBUtils.__Global.FreeAndNil(ref FSigningCertificateInfo1);
            FSigningCertificateInfo = (TElJAdESSigningCertInfo)FSigningCertificateInfo1;

            object FCountersignatures1 = FCountersignatures;
            SBUtils.__Global.FreeAndNil(ref FCountersignatures1);
            FCountersignatures = (ArrayList)FCountersignatures1;

            object FSignedDataTSPInfos1 = FSignedDataTSPInfos;
            SBUtils.__Global.FreeAndNil(ref FSignedDataTSPInfos1);
            FSignedDataTSPInfos = (ArrayList)FSignedDataTSPInfos1;

            object FSignatureTSPInfos1 = FSignatureTSPInfos;
            SBUtils.__Global.FreeAndNil(ref FSignatureTSPInfos1);
            FSignatureTSPInfos = (ArrayList)FSignatureTSPInfos1;

            object FRefsOnlyTSPInfos1 = FRefsOnlyTSPInfos;
            SBUtils.__Global.FreeAndNil(ref FRefsOnlyTSPInfos1);
            FRefsOnlyTSPInfos = (ArrayList)FRefsOnlyTSPInfos1;

            object FSigAndRefsTSPInfos1 = FSigAndRefsTSPInfos;
            SBUtils.__Global.FreeAndNil(ref FSigAndRefsTSPInfos1);
            FSigAndRefsTSPInfos = (ArrayList)FSigAndRefsTSPInfos1;

            object FArchiveTSPInfos1 = FArchiveTSPInfos;
            SBUtils.__Global.FreeAndNil(ref FArchiveTSPInfos1);
            FArchiveTSPInfos = (ArrayList)FArchiveTSPInfos1;

            // The four timestamp index arrays are truncated to zero length rather than freed,
            // because they are arrays and not owned objects.
            SBUtils.__Global.SetLength(ref FSignatureTSPParamIndexes, 0);
            SBUtils.__Global.SetLength(ref FRefsOnlyTSPParamIndexes, 0);
            SBUtils.__Global.SetLength(ref FSigAndRefsTSPParamIndexes, 0);
            SBUtils.__Global.SetLength(ref FArchiveTSPParamIndexes, 0);

            // ClearPKICache calls Clear on the three cache storages, so it must run before they
            // are freed below. Reversing the order would call Clear on fields that may already be
            // null.
            __self.ClearPKICache();
            object FCachedCertificates1 = FCachedCertificates;
            SBUtils.__Global.FreeAndNil(ref FCachedCertificates1);
            FCachedCertificates = (TElMemoryCertStorage)FCachedCertificates1;

            object FCachedCRLs1 = FCachedCRLs;
            SBUtils.__Global.FreeAndNil(ref FCachedCRLs1);
            FCachedCRLs = (TElMemoryCRLStorage)FCachedCRLs1;

            object FCachedOCSPResponses1 = FCachedOCSPResponses;
            SBUtils.__Global.FreeAndNil(ref FCachedOCSPResponses1);
            FCachedOCSPResponses = (TElOCSPResponseStorage)FCachedOCSPResponses1;

            // Same ordering reason: ClearCertifiedCache runs while FCachedCertifiedRevs still
            // exists, and only then is that list freed and its companion arrays truncated.
            __self.ClearCertifiedCache();
            object FCachedCertifiedRevs1 = FCachedCertifiedRevs;
            SBUtils.__Global.FreeAndNil(ref FCachedCertifiedRevs1);
            FCachedCertifiedRevs = (ArrayList)FCachedCertifiedRevs1;

            SBUtils.__Global.SetLength(ref FCachedCertifiedRevIndexes, 0);
            SBUtils.__Global.SetLength(ref FCachedCertifiedRevTimes, 0);

            base.Destroy();
        }

        // Removes any cached signing PKI data (i.e. loaded certificates and revocation info).
        // Use this method to force loading the PKI data anew after they had been changed by external methods.
        public void ClearPKICache()
        {
            // The caches are emptied, not freed, so the same storage objects are reused when
            // LoadPKICache next runs.
            TElJAdESSignatureInfo __self = this; FCachedOCSPResponses.Clear();
            FCachedCRLs.Clear();
            FCachedCertificates.Clear();
            FCachedSigningCertificate = null;
            // These counters split FCachedCertificates into the signer, timestamp and OCSP ranges
            // that ExtractAllCertificates reads. They must fall back to zero together with the
            // cleared storages, or the index ranges would point past the end of an empty list.
            FExtractedCertificateCount = 0;
            FExtractedCertificateTSPCount = 0;
            FExtractedCertificateOCSPCount = 0;
            FExtractedCRLCount = 0;
            FExtractedOCSPResponseCount = 0;

            // With the flag false, the next LoadPKICache call rebuilds the caches rather than
            // reusing what was cleared here.
            FCacheLoaded = false;
            // Certified revocation data is derived from the PKI cache, so it is dropped at the
            // same time to keep the two caches consistent.
            __self.ClearCertifiedCache();
        }

        // Extracts the certificates of the signature into a certificate collection.
        public void ExtractAllCertificates(TElCustomCertStorage Certs)
        { TElJAdESSignatureInfo __self = this; 
            // Copies only the signature's own certificate range, skipping timestamp, OCSP and
            // countersignature certificates.
            __self.ExtractAllCertificates(Certs, false, false, false);
        }

        // Extracts the certificates of the signature into a certificate collection, optionally including timestamp, OCSP and countersignature certificates.
        public void ExtractAllCertificates(TElCustomCertStorage Certs, bool IncludeTimestampCerts, bool IncludeOCSPCerts, bool IncludeCSigCerts)
        { TElJAdESSignatureInfo __self = this; 
            int i; int j; 
            // Duplicate checks are done only when the target already held entries on entry. An
            // empty target receives every cached entry with no lookups.
            bool loadedFromCertStorage = Certs.Count > 0;
            // Fills the caches and counters if needed, and every index range below depends on it.
            __self.LoadPKICache();
            // The signature's own certificates sit at indices 0 to FExtractedCertificateCount-1 of
            // the shared cache.
            for (i = 0; i <= FExtractedCertificateCount-1; i++) if (loadedFromCertStorage ? !Certs.Contains(FCachedCertificates[i]) : true) Certs.Add(FCachedCertificates[i], true);

            // Timestamp certificates follow directly. For example, with counts 3, 2 and 1 for
            // signer, timestamp and OCSP, indices 0–2 are signer certificates, 3–4 are timestamp
            // certificates and 5 is the OCSP certificate.
            if (IncludeTimestampCerts)
                for (i = FExtractedCertificateCount; i <= FExtractedCertificateCount + FExtractedCertificateTSPCount-1; i++) if (loadedFromCertStorage ? !Certs.Contains(FCachedCertificates[i]) : true) Certs.Add(FCachedCertificates[i], true);

            if (IncludeOCSPCerts)
            {
                // j is the start of the OCSP certificate range: the signer count plus the
                // timestamp count, which is 5 in the 3/2/1 example.
                j = FExtractedCertificateCount + FExtractedCertificateTSPCount;
                for (i = j; i <= j + FExtractedCertificateOCSPCount-1; i++) if (loadedFromCertStorage ? !Certs.Contains(FCachedCertificates[i]) : true) Certs.Add(FCachedCertificates[i], true);
            }

            if (IncludeCSigCerts)
            {
                // Recurses into each countersignature with the same flags, so nested
                // countersignatures are walked too. By then the target usually holds entries, so
                // each nested call filters duplicates with Contains.
                for (i = 0; i <= FCountersignatures.Count-1; i++) ((TElJAdESSignatureInfo)(FCountersignatures[i])).ExtractAllCertificates(Certs, IncludeTimestampCerts, IncludeOCSPCerts, IncludeCSigCerts);
            }
        }

        // Extracts the CRLs of the signature into a CRL collection.
        public void ExtractAllCRLs(TElCustomCRLStorage CRLs)
        { TElJAdESSignatureInfo __self = this; 
            // Copies only this signature's CRLs, without recursing into countersignatures.
            __self.ExtractAllCRLs(CRLs, false);
        }

        // Extracts the CRLs of the signature into a CRL collection, optionally including those of countersignatures.
        public void ExtractAllCRLs(TElCustomCRLStorage CRLs, bool IncludeCSigCRLs)
        { TElJAdESSignatureInfo __self = this; 
            int i; 
            // As with certificates, duplicate filtering by IndexOf happens only when the target
            // was non-empty on entry.
            bool loadedFromCertStorage = CRLs.Count > 0;
            __self.LoadPKICache();
            // The first FExtractedCRLCount entries of the CRL cache are the ones copied.
            for (i = 0; i <= FExtractedCRLCount-1; i++) if (loadedFromCertStorage ? CRLs.IndexOf(FCachedCRLs[i]) < 0 : true) CRLs.Add(FCachedCRLs[i]);

            if (IncludeCSigCRLs)
            {
                // Recurses with the flag still set, so CRLs from countersignatures at every depth
                // are merged into the same storage.
                for (i = 0; i <= FCountersignatures.Count-1; i++) ((TElJAdESSignatureInfo)(FCountersignatures[i])).ExtractAllCRLs(CRLs, IncludeCSigCRLs);
            }
        }

        // Extracts the OCSP responses of the signature into an OCSP response collection.
        public void ExtractAllOCSPResponses(TElOCSPResponseStorage OCSPResponses)
        { TElJAdESSignatureInfo __self = this; 
            // Copies only this signature's OCSP responses, without countersignature recursion.
            __self.ExtractAllOCSPResponses(OCSPResponses, false);
        }

        // Extracts the OCSP responses of the signature into an OCSP response collection, optionally including those of countersignatures.
        public void ExtractAllOCSPResponses(TElOCSPResponseStorage OCSPResponses, bool IncludeCSigOCSPResponses)
        { TElJAdESSignatureInfo __self = this; 
            int i; 
            // Duplicates are recognised with IndexOfSameResponse, and only when the target already
            // held responses on entry.
            bool loadedFromCertStorage = OCSPResponses.Count > 0;
            __self.LoadPKICache();
            for (i = 0; i <= FExtractedOCSPResponseCount-1; i++) if (loadedFromCertStorage ? OCSPResponses.IndexOfSameResponse(FCachedOCSPResponses[i]) < 0 : true) OCSPResponses.Add(FCachedOCSPResponses[i], true);

            if (IncludeCSigOCSPResponses)
            {
                // Recurses into every countersignature, passing the flag on, so nested levels
                // contribute their responses as well.
                for (i = 0; i <= FCountersignatures.Count-1; i++) ((TElJAdESSignatureInfo)(FCountersignatures[i])).ExtractAllOCSPResponses(OCSPResponses, IncludeCSigOCSPResponses);
            }
        }

        /// <summary>
        /// Calculates a signature over the existing JAdES signature and adds it to the structure as a countersignature.
        /// </summary>
        /// <param name="SigningCert">The new signer's certificate.</param>
        /// <param name="SigningChain"> An array of certificates which can be used to build and verify the signer's certificate chain.</param>
        /// <param name="Settings"> Signature settings.</param>
        /// <returns>Returns the index of the newly added countersignature.</returns>
        public int Countersign(TElX509Certificate SigningCert, TElCustomCertStorage SigningChain, TElJAdESSignatureSettings Settings)
        { TElJAdESSignatureInfo __self = this; 
            TElJAdESSignatureInfo cSigInfo;
            int ret;
            object temp_0;
            // The countersignature is built as a separate signature info with the same owner and
            // linked back to this signature before signing.
            cSigInfo = new TElJAdESSignatureInfo(FOwner);
            try
            {
                cSigInfo.FOwnerSignature = this;
                // This changes the caller's settings object, which keeps DataBase64 set to true
                // after the call returns.
                Settings.DataBase64 = true;
                cSigInfo.InternalSign(SigningCert, SigningChain, Settings);
                // The returned value is the countersignature count read before the new cSig
                // parameter is appended.
                ret = FCountersignatures.Count;
                // Placing the computed signature into corresponding unsigned parameter
                TElJsonObject jo;
                jo = new TElJsonObject();
                try
                {
                    // The countersignature's payload is this signature's encoded signature value,
                    // so the countersignature covers that value. The countersignature's own JSON
                    // is then written into the same object.
                    jo.SetStringValue((string)("payload"), (string)(FEncodedSignature));
                    cSigInfo.SaveToJSON(jo);
                    // On success jo is handed to AppendUnprotectedEtsiParam and is not freed here.
                    // The catch block frees it only if building or appending fails, then rethrows.
                    __self.AppendUnprotectedEtsiParam((string)("cSig"), jo);
                }
                catch (Exception)
                {
                    temp_0 = jo;
                    SBUtils.__Global.FreeAndNil(ref temp_0);
                    jo = (TElJsonObject)temp_0;
                    throw;
                }
            }
            finally
            {
                // The temporary signature info is always freed, whether signing succeeded or not,
                // after its content has been serialized into jo.
                temp_0 = cSigInfo;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                cSigInfo = (TElJAdESSignatureInfo)temp_0;
            }
            return ret;
        }

        /// <summary>
        /// Asynchronously calculates a signature over the existing JAdES signature and adds it to the structure as a countersignature.
        /// </summary>
        /// <param name="SigningCert">The new signer's certificate.</param>
        /// <param name="SigningChain">An array of certificates which can be used to build and verify the signer's certificate chain.</param>
        /// <param name="Settings"> Signature settings.</param>
        /// <returns>Returns the asynchronous state produced by the signing operation; the settings object no longer holds it afterwards.</returns>
        public TElDCAsyncState InitiateAsyncCountersign(TElX509Certificate SigningCert, TElCustomCertStorage SigningChain, TElJAdESSignatureSettings Settings)
        { TElJAdESSignatureInfo __self = this; 
            // Asynchronous mode is switched on and any earlier state is cleared before signing, so
            // the state read afterwards can only come from this InternalSign call.
            Settings.FAsyncSigningMode = true;
            Settings.FAsyncState = null;

            TElJAdESSignatureInfo cSigInfo;
            object temp_0;
            cSigInfo = new TElJAdESSignatureInfo(FOwner);
            try
            {
                cSigInfo.FOwnerSignature = this;
                Settings.DataBase64 = true;
                cSigInfo.InternalSign(SigningCert, SigningChain, Settings);
                // Placing the computed signature into corresponding unsigned parameter
                TElJsonObject jo;
                jo = new TElJsonObject();
                try
                {
                    // The countersignature structure is assembled and appended exactly as in
                    // Countersign, including freeing jo only on failure.
                    jo.SetStringValue((string)("payload"), (string)(FEncodedSignature));
                    cSigInfo.SaveToJSON(jo);
                    __self.AppendUnprotectedEtsiParam((string)("cSig"), jo);
                }
                catch (Exception)
                {
                    temp_0 = jo;
                    SBUtils.__Global.FreeAndNil(ref temp_0);
                    jo = (TElJsonObject)temp_0;
                    throw;
                }
            }
            finally
            {
                temp_0 = cSigInfo;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                cSigInfo = (TElJAdESSignatureInfo)temp_0;
            }
            TElDCAsyncState ret;
            // The state is taken out of the settings and the field is cleared, so the caller
            // becomes its only holder. FAsyncSigningMode stays true on the settings object.
            ret = Settings.FAsyncState;
            Settings.FAsyncState = null;
            return ret;
        }


        /// <summary>
        /// Removes a countersignature.
        /// </summary>
        /// <param name="Index">The index of the countersignature to remove.</param>
        public void RemoveCountersignature(int Index)
        { TElJAdESSignatureInfo __self = this; 
            // Accepts indices 0 to Count-1; anything else, including any index when there are no
            // countersignatures, throws.
            if ((Index < 0) || (Index >= FCountersignatures.Count))
                throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
            TElJAdESSignatureInfo temp_ = (TElJAdESSignatureInfo)(FCountersignatures[Index]);
            // The slot is set to null before the object is freed, so the list never refers to a
            // freed object even if freeing throws.
            FCountersignatures[Index] = null;

            object temp__1 = temp_;
            SBUtils.__Global.FreeAndNil(ref temp__1);
            temp_ = (TElJAdESSignatureInfo)temp__1;
            // Removing the slot shifts later countersignatures down by one, so indices held from
            // earlier calls become stale.
            FCountersignatures.RemoveAt(Index);
        }

        // Adds a signature timestamp (that is, a timestamp over the signature value) to an existing JAdES signature.
        public int AddSignatureTimestamp(TElCustomTSPClient TSPClient)
        { TElJAdESSignatureInfo __self = this; 
            int Result;
            ArrayList TSPClients;
            // Wraps the single client in a temporary list so the multi-client method does the
            // work. The list is freed in the finally block even if timestamping throws.
            TSPClients = new ArrayList();
            try
            {
                TSPClients.Add(TSPClient);
                Result = __self.AddSignatureTimestamps(TSPClients);
            }
            finally
            {
                object temp_0 = TSPClients;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                TSPClients = (ArrayList)temp_0;
            }
            return Result;
        }

        // Adds a signature timestamp (that is, a timestamp over the signature value) to an existing JAdES signature.
        public int AddSignatureTimestamps(ArrayList TSPClients)
        { TElJAdESSignatureInfo __self = this; 
            int Result;
            ArrayList HashFuncs;
            TElJAdESSignatureTimestamps TSPRefs;
            TSPRefs = new TElJAdESSignatureTimestamps();
            HashFuncs = new ArrayList();
            try
            {

                // Builds the hash functions needed by the given clients into HashFuncs. Every Feed
                // call that follows pushes data into all of them.
                __self.AddUniqueHashFuncs(TSPClients, HashFuncs);
                // A signature timestamp covers only the encoded signature value.
                __self.FeedSignature(HashFuncs);
                // The return value of PerformTimestamping becomes the method's result. The tokens
                // it obtains are collected in TSPRefs.
                Result = __self.PerformTimestamping(TSPClients, HashFuncs, TSPRefs);
                // If no timestamp was obtained, nothing is written, and the unprotected header
                // stays unchanged.
                if (!((TElJAdESTimestampContainer)TSPRefs).IsEmpty())
                {
                    // Write timestamp to variable header
                    __self.AppendUnprotectedEtsiParam((string)("sigTst"), ((TElJAdESTimestampContainer)TSPRefs).SaveToJSON(FJAdESVersion));
                }
            }
            finally
            {
                // Runs on both success and failure: the hash function objects are cleared first,
                // then the list holding them is freed, and then the container. Only the JSON
                // produced by SaveToJSON was kept in the header.
                __Global.ClearHashFuncs(HashFuncs);
                object temp_0 = HashFuncs;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                HashFuncs = (ArrayList)temp_0;
                object temp_1 = TSPRefs;
                SBUtils.__Global.FreeAndNil(ref temp_1);
                TSPRefs = (TElJAdESSignatureTimestamps)temp_1;
            }
            return Result;
        }

        // Adds a signature references-only timestamp (that is, a timestamp over the unsigned data of the signature) to an existing JAdES signature using specified timestamping server.
        public int AddRefsOnlyTimestamp(TElCustomTSPClient TSPClient)
        { TElJAdESSignatureInfo __self = this; 
            int Result;
            ArrayList TSPClients;
            // Same single-client wrapper pattern as AddSignatureTimestamp, delegating to the
            // list-based method.
            TSPClients = new ArrayList();
            try
            {
                TSPClients.Add(TSPClient);
                Result = __self.AddRefsOnlyTimestamps(TSPClients);
            }
            finally
            {
                object temp_0 = TSPClients;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                TSPClients = (ArrayList)temp_0;
            }
            return Result;
        }

        // Adds references-only timestamps (that is, timestamps over the unsigned data of the signature) to an existing JAdES signature.
        public int AddRefsOnlyTimestamps(ArrayList TSPClients)
        { TElJAdESSignatureInfo __self = this; 
            int Result;
            // Throws before anything is allocated, so no header change or cleanup happens when the
            // flag is set.
            if (FEtsiUClearInstance)
                throw new EElJAdESError(738580, "Failed to add timestamp: no canonicalization method defined");
            ArrayList HashFuncs;
            TElJAdESRefsOnlyTimestamps TSPRefs;
            TSPRefs = new TElJAdESRefsOnlyTimestamps();
            HashFuncs = new ArrayList();
            try
            {
                __self.AddUniqueHashFuncs(TSPClients, HashFuncs);
                // A references-only timestamp covers only the unsigned data, fed with false and
                // -1, unlike the archive timestamp, which passes true.
                __self.FeedUnsignedData(HashFuncs, false, -1);
                Result = __self.PerformTimestamping(TSPClients, HashFuncs, TSPRefs);
                // An rfsTst parameter is added only when at least one timestamp was collected.
                if (!((TElJAdESTimestampContainer)TSPRefs).IsEmpty())
                {
                    // Write timestamp to variable header
                    __self.AppendUnprotectedEtsiParam((string)("rfsTst"), ((TElJAdESTimestampContainer)TSPRefs).SaveToJSON(FJAdESVersion));
                }
            }
            finally
            {
                __Global.ClearHashFuncs(HashFuncs);
                object temp_0 = HashFuncs;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                HashFuncs = (ArrayList)temp_0;
                object temp_1 = TSPRefs;
                SBUtils.__Global.FreeAndNil(ref temp_1);
                TSPRefs = (TElJAdESRefsOnlyTimestamps)temp_1;
            }
            return Result;
        }

        // Adds a signature&references (that is, a timestamp over the signature and unsigned data of the signature) to an existing JAdES signature using specified timestamping server.
        public int AddSigAndRefsTimestamp(TElCustomTSPClient TSPClient)
        { TElJAdESSignatureInfo __self = this; 
            int Result;
            ArrayList TSPClients;
            // Same single-client wrapper pattern, delegating to AddSigAndRefsTimestamps.
            TSPClients = new ArrayList();
            try
            {
                TSPClients.Add(TSPClient);
                Result = __self.AddSigAndRefsTimestamps(TSPClients);
            }
            finally
            {
                object temp_0 = TSPClients;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                TSPClients = (ArrayList)temp_0;
            }
            return Result;
        }

        // Adds signature&references timestamps (that is, timestamps over the signature and unsigned data of the signature) to an existing JAdES signature.
        public int AddSigAndRefsTimestamps(ArrayList TSPClients)
        { TElJAdESSignatureInfo __self = this; 
            int Result;
            // Same precondition as the references-only timestamp: throws before any allocation
            // when the flag is set.
            if (FEtsiUClearInstance)
                throw new EElJAdESError(738580, "Failed to add timestamp: no canonicalization method defined");
            ArrayList HashFuncs;
            TElJAdESSigAndRefsTimestamps TSPRefs;
            TSPRefs = new TElJAdESSigAndRefsTimestamps();
            HashFuncs = new ArrayList();
            try
            {
                __self.AddUniqueHashFuncs(TSPClients, HashFuncs);
                // Feeds the signature value, a dot separator and the unsigned data, in that order.
                // The timestamped digest depends on this exact sequence, so reordering or dropping
                // the dot yields a different hash.
                __self.FeedSignature(HashFuncs);
                __self.FeedDot(HashFuncs);
                __self.FeedUnsignedData(HashFuncs, false, -1);
                Result = __self.PerformTimestamping(TSPClients, HashFuncs, TSPRefs);
                if (!((TElJAdESTimestampContainer)TSPRefs).IsEmpty())
                {
                    // Write timestamp to variable header
                    __self.AppendUnprotectedEtsiParam((string)("sigRTst"), ((TElJAdESTimestampContainer)TSPRefs).SaveToJSON(FJAdESVersion));
                }
            }
            finally
            {
                __Global.ClearHashFuncs(HashFuncs);
                object temp_0 = HashFuncs;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                HashFuncs = (ArrayList)temp_0;

                object TSPRefs1 = TSPRefs;
                SBUtils.__Global.FreeAndNil(ref TSPRefs1);
                TSPRefs = (TElJAdESSigAndRefsTimestamps)TSPRefs1;
            }
            return Result;
        }

        // Adds an archive timestamp using specified timestamping server.
        public int AddArchiveTimestamp(TElCustomTSPClient TSPClient)
        { TElJAdESSignatureInfo __self = this; 
            int Result;
            ArrayList TSPClients;
            // Same single-client wrapper pattern, delegating to AddArchiveTimestamps.
            TSPClients = new ArrayList();
            try
            {
                TSPClients.Add(TSPClient);
                Result = __self.AddArchiveTimestamps(TSPClients);
            }
            finally
            {
                object temp_0 = TSPClients;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                TSPClients = (ArrayList)temp_0;
            }
            return Result;
        }

        // Adds archive timestamps to an existing JAdES signature.
        public int AddArchiveTimestamps(ArrayList TSPClients)
        { TElJAdESSignatureInfo __self = this; 
            int Result;
            // Archive timestamps need the same condition as the other unsigned-data timestamps and
            // throw early when it is not met.
            if (FEtsiUClearInstance)
                throw new EElJAdESError(738580, "Failed to add timestamp: no canonicalization method defined");
            ArrayList HashFuncs;
            TElJAdESArchiveTimestamps TSPRefs;
            TSPRefs = new TElJAdESArchiveTimestamps();
            HashFuncs = new ArrayList();
            try
            {
                __self.AddUniqueHashFuncs(TSPClients, HashFuncs);
                // Feeds signed data, protected header, signature and unsigned data, with a dot
                // between each part. The sequence must stay in exactly this order for the digest
                // to match what a verifier recomputes.
                __self.FeedSignedData(HashFuncs, FSignedDataType, FSignedData, FDataBase64);
                __self.FeedDot(HashFuncs);
                __self.FeedProtectedHeader(HashFuncs);
                __self.FeedDot(HashFuncs);
                __self.FeedSignature(HashFuncs);
                __self.FeedDot(HashFuncs);
                // Unlike the other timestamp kinds, the unsigned data is fed here with true as the
                // second argument.
                __self.FeedUnsignedData(HashFuncs, true, -1);
                Result = __self.PerformTimestamping(TSPClients, HashFuncs, TSPRefs);
                if (!((TElJAdESTimestampContainer)TSPRefs).IsEmpty())
                {
                    // Write timestamp to variable header
                    __self.AppendUnprotectedEtsiParam((string)("arcTst"), ((TElJAdESTimestampContainer)TSPRefs).SaveToJSON(FJAdESVersion));
                }
            }
            finally
            {
                __Global.ClearHashFuncs(HashFuncs);
                object temp_0 = HashFuncs;
                SBUtils.__Global.FreeAndNil(ref temp_0);
                HashFuncs = (ArrayList)temp_0;

                object temp_1 = TSPRefs;
                SBUtils.__Global.FreeAndNil(ref temp_1);
                TSPRefs = (TElJAdESArchiveTimestamps)temp_1;
            }
            return Result;
        }

        // Calculate attribute certificate references and write them to the unprotected signature header.
        public void AddAttributeCertificateIds(TElCustomCertStorage Certs)
        { TElJAdESSignatureInfo __self = this; 
            // Uses the default digest algorithm identifier 28932 and includes the key identifier.
            __self.AddAttributeCertificateIds(Certs, 28932, true);
        }

        // Calculate attribute certificate references and write them to the unprotected signature header.
        public void AddAttributeCertificateIds(TElCustomCertStorage Certs, int DigestAlgorithm, bool IncludeKeyId)
        { TElJAdESSignatureInfo __self = this; 
            // Attribute certificate references go under the axRefs key; AddCertificateIds uses the
            // same helper with xRefs.
            __self.AddCustomCertificateIds("axRefs", Certs, DigestAlgorithm, IncludeKeyId);
        }

        // Calculates attribute (signed entity) revocation references and writes them to the unprotected signature header.
        public void AddAttributeRevocationRefs(TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses)
        { TElJAdESSignatureInfo __self = this; 
            // Uses digest identifier 28932 and identifies OCSP responders by key.
            __self.AddAttributeRevocationRefs(CRLs, OCSPResponses, 28932, true);
        }

        // Calculates attribute (signed entity) revocation references and writes them to the unprotected signature header.
        public void AddAttributeRevocationRefs(TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses, int DigestAlgorithm, bool ResponderIdByKey)
        { TElJAdESSignatureInfo __self = this; 
            // Attribute revocation references are stored under arRefs, while the signer's own
            // references use rRefs.
            __self.AddCustomRevocationRefs("arRefs", CRLs, OCSPResponses, DigestAlgorithm, ResponderIdByKey);
        }

        // Calculate certificate references and write them to the unprotected signature header.
        public void AddCertificateIds(TElCustomCertStorage Certs)
        { TElJAdESSignatureInfo __self = this; 
            // Same defaults as the attribute variant: digest identifier 28932 with key identifiers
            // included.
            __self.AddCertificateIds(Certs, 28932, true);
        }

        // Calculate certificate references and write them to the unprotected signature header.
        public void AddCertificateIds(TElCustomCertStorage Certs, int DigestAlgorithm, bool IncludeKeyId)
        { TElJAdESSignatureInfo __self = this; 
            __self.AddCustomCertificateIds("xRefs", Certs, DigestAlgorithm, IncludeKeyId);
        }

        /// <summary>
        /// Writes signer revocation references using digest identifier 28932 and responder
        /// identification by key.
        /// </summary>
        public void AddRevocationRefs(TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses)
        { TElJAdESSignatureInfo __self = this; 
            __self.AddRevocationRefs(CRLs, OCSPResponses, 28932, true);
        }

        /// <summary>
        /// Stores CRL and OCSP references for the signer's chain under rRefs through the shared
        /// revocation-reference helper.
        /// </summary>
        public void AddRevocationRefs(TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses, int DigestAlgorithm, bool ResponderIdByKey)
        { TElJAdESSignatureInfo __self = this; 
            __self.AddCustomRevocationRefs("rRefs", CRLs, OCSPResponses, DigestAlgorithm, ResponderIdByKey);
        }

        /// <summary>
        /// Enables all six reference kinds with digest identifier 28932 and lets the signing
        /// certificate be looked up. Unlike AddCertificateIds, it passes false for key identifiers.
        /// </summary>
        public TSBJAdESValidity AddValidationDataRefs()
        { TElJAdESSignatureInfo __self = this; TSBJAdESValidity Result = TSBJAdESValidity.jasvIncomplete;
            Result = __self.AddValidationDataRefs(null, true, true, true, true, true, true, 28932, false, true);
            return Result;
        }

        /// <summary>
        /// Turns on all reference kinds, while the caller chooses the certificate, digest and
        /// identifier options.
        /// </summary>
        public TSBJAdESValidity AddValidationDataRefs(TElX509Certificate SigningCertificate, int DigestAlgorithm, bool IncludeCertKeyId, bool ResponderIdByKey)
        { TElJAdESSignatureInfo __self = this; TSBJAdESValidity Result = TSBJAdESValidity.jasvIncomplete;
            Result = __self.AddValidationDataRefs(SigningCertificate, true, true, true, true, true, true, DigestAlgorithm, IncludeCertKeyId, ResponderIdByKey);
            return Result;
        }

        /// <summary>
        /// Unpacks RefsDetails as bit flags. Bits 1, 2 and 4 select signer certificates, CRLs and
        /// OCSP responses; 8, 16 and 32 select the attribute versions; 64 enables key identifiers;
        /// a set 128 bit turns ResponderIdByKey off. For example, 5 enables certificates and OCSP
        /// only, with no key identifiers and responders identified by key.
        /// </summary>
        public TSBJAdESValidity AddValidationDataRefs(TElX509Certificate SigningCertificate, short RefsDetails, int DigestAlgorithm)
        { TElJAdESSignatureInfo __self = this; TSBJAdESValidity Result = TSBJAdESValidity.jasvIncomplete;
            Result = __self.AddValidationDataRefs(SigningCertificate, (1 & RefsDetails) > 0, (2 & RefsDetails) > 0, (4 & RefsDetails) > 0, (8 & RefsDetails) > 0, (16 & RefsDetails) > 0, (32 & RefsDetails) > 0, DigestAlgorithm, (64 & RefsDetails) > 0, (128 & RefsDetails) == 0);
            return Result;
        }

        /// <summary>
        /// Validates the signer's certificate, and then any certified attribute certificates,
        /// collecting the chain and revocation data into temporary storages and writing references
        /// built from them. Certificate validity tracking is reset first, so it only reflects this
        /// run. Every exit path, early returns included, passes through the finally block that
        /// frees the storages.
        /// </summary>
        public TSBJAdESValidity AddValidationDataRefs(TElX509Certificate SigningCertificate, bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool IncludeAttrCerts, bool IncludeAttrCRLs, bool IncludeAttrOCSPResponses, int DigestAlgorithm, bool IncludeCertKeyId, bool ResponderIdByKey)
        { TElJAdESSignatureInfo __self = this;  object temp_ = null;
            var Result = TSBJAdESValidity.jasvIncomplete;
            TElMemoryCertStorage Certs;
            TElMemoryCRLStorage CRLs;
            TElOCSPResponseStorage OCSPResponses;
            TElX509Certificate cert;
            int i; int j; 
            TSBJAdESValidity valRes;
            TSBCertificateValidity origCertValRes;
            int origCertValResDetails;
            FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
            FLastCertificateValidityReason = 0;
            // When none of the three signer flags is set, the method returns Incomplete straight
            // away, without loading caches. The attribute flags alone do not produce any
            // references.
            if (!IncludeCerts && !IncludeCRLs && !IncludeOCSPResponses)
                return Result;
            __self.LoadPKICache();

            #region Signer's certificate processing

            // With no certificate passed in, the signer's own certificate is resolved, and the
            // call throws if none can be found.
            if (SigningCertificate == null)
            {
                SigningCertificate = __self.GetSigningCertificate();
                if (SigningCertificate == null)
                    throw new EElJAdESError(738572, "Signing certificate not found");
            }

            Certs = null;
            CRLs = null;
            OCSPResponses = null;

            // A storage is created only for each enabled kind. Disabled kinds stay null and are
            // passed to the validator and reference writers as null.
            if (IncludeCerts)
                Certs = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            if (IncludeCRLs)
                CRLs = new TElMemoryCRLStorage();
            if (IncludeOCSPResponses)
                OCSPResponses = new TElOCSPResponseStorage();

            try
            {
                // Refresh timestamp verification status unless the signature was last found valid.
                if (FLastValidity != TSBJAdESValidity.jasvValid)
                {
                    j = 0;
                    // Timestamp verification is rerun only if the last recorded validity is not
                    // Valid. j is just a counter that the call needs.
                    __self.InternalValidateTimestamps(null, null, null, ref j);
                }

                // Validate the signer's certificate to collect all the revocation data into so-called "certified lists"
                Result = __self.ValidateCertificateAndCollectRevocationInfo(SigningCertificate, FCertifiedSigningTime, Certs, CRLs, OCSPResponses);
                // On a non-Valid result, the method stops before writing any references unless the
                // owner is set to ignore chain validation errors.
                if ((Result != TSBJAdESValidity.jasvValid) && !(bool)(FOwner.IgnoreChainValidationErrors))
                    return Result;
                if (Certs != null)
                    __self.AddCertificateIds(Certs, DigestAlgorithm, IncludeCertKeyId);
                // Called even when CRLs or OCSPResponses is null because its flag is off.
                __self.AddRevocationRefs(CRLs, OCSPResponses, DigestAlgorithm, ResponderIdByKey);
                #endregion

                #region Attribute certificates processing
                // Runs only when signer attributes exist and contain at least one certified
                // attribute entry.
                if (!FSignerAttrs.IsEmpty() && FSignerAttrs.Certified.Count > 0)
                {
                    // Signer references are already written at this point, so this return keeps
                    // them and skips only the attribute part.
                    if (!IncludeAttrCerts && !IncludeAttrCRLs && !IncludeAttrOCSPResponses)
                        return Result;

                    // The attribute certificates' validation data is collected into fresh storages.
                    temp_ = Certs; SBUtils.__Global.FreeAndNil(ref temp_); Certs = (TElMemoryCertStorage)temp_;
                    temp_ = CRLs; SBUtils.__Global.FreeAndNil(ref temp_); CRLs = (TElMemoryCRLStorage)temp_;
                    temp_ = OCSPResponses; SBUtils.__Global.FreeAndNil(ref temp_); OCSPResponses = (TElOCSPResponseStorage)temp_;
                    if (IncludeAttrCerts)
                        Certs = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
                    if (IncludeAttrCRLs)
                        CRLs = new TElMemoryCRLStorage();
                    if (IncludeAttrOCSPResponses)
                        OCSPResponses = new TElOCSPResponseStorage();

                    for (i = 0; i <= FSignerAttrs.Certified.Count-1; i++)
                    {
                        // The validity gathered so far is saved, because validating the attribute
                        // certificate overwrites the last-validity fields.
                        origCertValRes = FLastCertificateValidity;
                        origCertValResDetails = FLastCertificateValidityReason;
                        cert = FSignerAttrs.Certified[i].X509AttrCert.GetX509Certificate();
                        try
                        {
                            valRes = __self.ValidateCertificateAndCollectRevocationInfo(cert, FCertifiedSigningTime, Certs, CRLs, OCSPResponses);
                            // Combines results so the worst one wins. Valid plus Incomplete gives
                            // Incomplete, any Invalid gives Invalid, and an Incomplete result is
                            // not raised back by a later Valid one.
                            if (valRes == TSBJAdESValidity.jasvIncomplete && Result == TSBJAdESValidity.jasvValid)
                                Result = TSBJAdESValidity.jasvIncomplete;
                            else if (valRes == TSBJAdESValidity.jasvInvalid)
                                Result = TSBJAdESValidity.jasvInvalid;
                            if ((Result != TSBJAdESValidity.jasvValid) && !(bool)(FOwner.IgnoreChainValidationErrors))
                                return Result;
                            // Merges the saved validity into the one just computed and ORs the
                            // reason bits, so after the loop the fields hold the worst case across
                            // the signer and every attribute certificate.
                            FLastCertificateValidity = __Global.ChooseWorstCertificateValidity(FLastCertificateValidity, origCertValRes);
                            FLastCertificateValidityReason |= (int)origCertValResDetails;

                            // Exclude the attribute certificate from the certificate list to avoid duplicate references issued as certificate IDs
                            if (Certs != null)
                            {
                                // The attribute certificate is removed from the collected list so
                                // it is not also emitted as an ordinary certificate ID.
                                j = Certs.IndexOf(cert);
                                if (j >= 0)
                                    Certs.Remove(j);
                            }
                        }
                        finally
                        {
                            // The certificate obtained from the attribute certificate is freed on
                            // every iteration, including when the early return inside the try
                            // block is taken.
                            temp_ = cert;
                            SBUtils.__Global.FreeAndNil(ref temp_);
                            cert = (TElX509Certificate)temp_;
                        }
                    }

                    if (Certs != null)
                        __self.AddAttributeCertificateIds(Certs, DigestAlgorithm, IncludeCertKeyId);
                    __self.AddAttributeRevocationRefs(CRLs, OCSPResponses, DigestAlgorithm, ResponderIdByKey);
                }
                #endregion
            }
            finally
            {
                // Frees whichever storages currently exist: the signer's, or the attribute ones
                // that replaced them. Freeing a field that is already null is how disabled kinds
                // pass through.
                temp_ = OCSPResponses; SBUtils.__Global.FreeAndNil(ref temp_); OCSPResponses = (TElOCSPResponseStorage)temp_;
                temp_ = CRLs; SBUtils.__Global.FreeAndNil(ref temp_); CRLs = (TElMemoryCRLStorage)temp_;
                temp_ = Certs; SBUtils.__Global.FreeAndNil(ref temp_); Certs = (TElMemoryCertStorage)temp_;
            }
            return Result;
        }

        // Adds attribute certificate values to an existing signature.
        public void AddAttributeCertificateValues(TElCustomCertStorage Certs)
        { TElJAdESSignatureInfo __self = this; 
            // Attribute certificate values are stored under axVals through the same helper that
            // AddCertificateValues uses with xVals.
            __self.AddCustomCertificateValues("axVals", Certs);
        }

        // Adds attribute (signed entity) revocation values to an existing signature.
        public void AddAttributeRevocationValues(TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses)
        { TElJAdESSignatureInfo __self = this; 
            // Attribute revocation values use the arVals key; the signer's own values use rVals.
            __self.AddCustomRevocationValues("arVals", CRLs, OCSPResponses);
        }

        // Adds certificate values to an existing signature.
        public void AddCertificateValues(TElCustomCertStorage Certs)
        { TElJAdESSignatureInfo __self = this; 
            __self.AddCustomCertificateValues("xVals", Certs);
        }

        // Adds revocation values to an existing signature.
        public void AddRevocationValues(TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses)
        { TElJAdESSignatureInfo __self = this; 
            __self.AddCustomRevocationValues("rVals", CRLs, OCSPResponses);
        }

        // Adds validation data values to the signature's unsigned properties.
        public TSBJAdESValidity AddValidationDataValues()
        { TElJAdESSignatureInfo __self = this; TSBJAdESValidity Result = TSBJAdESValidity.jasvIncomplete;
            // Enables all six value kinds, resolves the signing certificate from a null argument,
            // and passes false for the last three options.
            Result = __self.AddValidationDataValues(null, true, true, true, true, true, true, false, false, false);
            return Result;
        }

        // Adds validation data values to the signature's unsigned properties.
        public TSBJAdESValidity AddValidationDataValues(TElX509Certificate SigningCertificate)
        { TElJAdESSignatureInfo __self = this; TSBJAdESValidity Result = TSBJAdESValidity.jasvIncomplete;
            // Same as the parameterless version except that the caller supplies the signing
            // certificate.
            Result = __self.AddValidationDataValues(SigningCertificate, true, true, true, true, true, true, false, false, false);
            return Result;
        }

        // Adds validation data values to the signature's unsigned properties.
        public TSBJAdESValidity AddValidationDataValues(TElX509Certificate SigningCertificate, bool IncludeCRLs, bool IncludeOCSPResponses)
        { TElJAdESSignatureInfo __self = this; TSBJAdESValidity Result = TSBJAdESValidity.jasvIncomplete;
            // Certificates are always included, and the attribute CRL and OCSP flags follow the
            // signer flags. Passing false for IncludeCRLs, for example, drops CRLs for both the
            // signer and its attribute certificates.
            Result = __self.AddValidationDataValues(SigningCertificate, true, IncludeCRLs, IncludeOCSPResponses, true, IncludeCRLs, IncludeOCSPResponses, false, false, false);
            return Result;
        }

    }
}
