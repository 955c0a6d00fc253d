using System;
using SBBaseClasses;
using SBCustomCertStorage;
using SBCRLStorage;
using SBOCSPStorage;
using SBJAdESCore;
using SBTSPClient;
using SBX509;
using SBUtils;
using SBDateUtils;
using SBBufferUtils;
using SBStrUtils;

namespace SBJAdES
{
    /// <summary>Represents information about a JAdES signature.</summary>
    public partial class TElJAdESSignatureInfo : TSBDisposableBase
    {
        /// <summary>Adds chain validation values according to validation data flags.</summary>
		/// <param name="SigningCertificate">Signer certificate.</param>
		/// <param name="ValuesDetails">Bitmask of value features to be added. Possible values: VVOD_INCLUDE_CERTS = 1; VVOD_INCLUDE_CRLS = 2; VVOD_INCLUDE_OCSP = 4; 
        /// VVOD_INCLUDE_ATTR_CERTS = 8; VVOD_INCLUDE_ATTR_CRLS = 16; 
        /// VVOD_INCLUDE_ATTR_OCSP = 32; VVOD_ALLOW_CERTS_DUPLICATION = 64; VVOD_ALLOW_CRLS_DUPLICATION = 128; 
        /// VVOD_ALLOW_OCSP_DUPLICATION = 256.</param>
		/// <returns>Returns the validity status.</returns>
		/// <remarks>
		/// <para>You can use this method to extend signature to baseline-LT or baseline-LTA.</para>
		/// </remarks>
        public TSBJAdESValidity AddValidationDataValues(TElX509Certificate SigningCertificate, short ValuesDetails)
        {
            // Each bit of ValuesDetails maps to one boolean argument in order: 1, 2, 4 for
            // certificates, CRLs and OCSP; 8, 16, 32 for their attribute-certificate counterparts;
            // 64, 128, 256 for allowing duplicates. For example, 1 | 4 | 64 = 69 collects
            // certificates and OCSP responses and keeps certificates already in the signature.
            // Bits above 256 are ignored.
            TSBJAdESValidity result = this.AddValidationDataValues(SigningCertificate, (1 & ValuesDetails) > 0, (2 & ValuesDetails) > 0, (4 & ValuesDetails) > 0, (8 & ValuesDetails) > 0, (16 & ValuesDetails) > 0, (32 & ValuesDetails) > 0, (64 & ValuesDetails) > 0, (128 & ValuesDetails) > 0, (256 & ValuesDetails) > 0);
            return result;
        }

        /// <summary>Adds chain validation values using default settings.</summary>
		/// <param name="SigningCertificate">Signer certificate.</param>
		/// <param name="IncludeCerts">Toggles collecting certificates for inclusion into the values.</param>
		/// <param name="IncludeCRLs">Toggles collecting CRLs for inclusion into the values.</param>
		/// <param name="IncludeOCSPResponses">Toggles collecting OCSP responses for inclusion into the values.</param>
		/// <param name="IncludeAttrCerts">Toggles collecting attribute certificates for inclusion into the values.</param>
		/// <param name="IncludeAttrCRLs">Toggles collecting attribute certificate CRLs for inclusion into the values.</param>
		/// <param name="IncludeAttrOCSPResponses">Toggles collecting attribute certificate OCSP responses for inclusion into the values.</param>
		/// <param name="AllowCertsDuplication">Toggles allowing certificates collected for inclusion to duplicate ones already present in signature.</param>
		/// <param name="AllowCRLsDuplication">Toggles allowing CRLs collected for inclusion to duplicate ones already present in signature.</param>
		/// <param name="AllowOCSPResponsesDuplication">Toggles allowing OCSP responses collected for inclusion to duplicate ones already present in signature.</param>
		/// <returns>Returns the validity status.</returns>
		/// <remarks><para>You can use this method to extend signature to baseline-LT or baseline-LTA.</para></remarks>
        public TSBJAdESValidity AddValidationDataValues(TElX509Certificate SigningCertificate, bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool IncludeAttrCerts, bool IncludeAttrCRLs, bool IncludeAttrOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication, bool AllowOCSPResponsesDuplication)
        {
            TSBJAdESValidity result = TSBJAdESValidity.jasvIncomplete;
            TElMemoryCertStorage ValueCerts;
            TElMemoryCRLStorage ValueCRLs;
            TElOCSPResponseStorage ValueOCSPResponses;
            TElX509Certificate Cert;
            int J;
            TSBJAdESValidity Validity;
            TSBCertificateValidity CertificateValidity;
            int CertificateValidityReason;
            object Tmp;

            // The last certificate validity is reset before the early exit, so a call that adds
            // nothing still leaves the state at chain-unvalidated rather than at a result from an
            // earlier call.
            FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
            FLastCertificateValidityReason = 0;
            // The attribute flags are not checked here. If none of the signer flags are set,
            // attribute values are never collected, even when attribute flags are set.
            if (!IncludeCerts && !IncludeCRLs && !IncludeOCSPResponses)
            {
                return result;
            }

            // The PKI cache must be loaded before the signing certificate lookup, because
            // GetSigningCertificate matches against the cached certificates.
            this.LoadPKICache();
            if (SigningCertificate == null)
            {
                SigningCertificate = this.GetSigningCertificate();
                if (SigningCertificate == null)
                {
                    throw new EElJAdESError(738572, "Signing certificate not found");
                }
            }

            ValueCerts = null;
            ValueCRLs = null;
            ValueOCSPResponses = null;
            if (IncludeCerts)
            {
                ValueCerts = new TElMemoryCertStorage(null);
            }

            if (IncludeCRLs)
            {
                ValueCRLs = new TElMemoryCRLStorage();
            }

            if (IncludeOCSPResponses)
            {
                ValueOCSPResponses = new TElOCSPResponseStorage();
            }

            try
            {
                // Timestamps are validated first only when the last validation was not valid. This
                // call collects nothing, because its storages are null; it exists so
                // FCertifiedSigningTime can be set before the chain is validated at that time.
                if (FLastValidity != TSBJAdESValidity.jasvValid)
                {
                    J = 0;
                    this.InternalValidateTimestamps(null, null, null, ref J);
                }

                // The chain is validated at the certified signing time rather than the current
                // time. Whatever the chain walk finds goes into whichever storages were created,
                // and null storages are skipped.
                result = this.ValidateCertificateAndCollectRevocationInfo(SigningCertificate, FCertifiedSigningTime, ValueCerts, ValueCRLs, ValueOCSPResponses);
                // When IgnoreChainValidationErrors is set, values are embedded even for an invalid
                // or incomplete chain, and that non-valid status is still returned.
                if ((result != TSBJAdESValidity.jasvValid) && !FOwner.IgnoreChainValidationErrors)
                {
                    return result;
                }

                if (ValueCerts != null)
                {
                    if (!AllowCertsDuplication)
                    {
                        // Without duplication, certificates already extracted from the signature
                        // are removed, so the signature does not carry the same certificate twice.
                        RemoveExtractedCertificates(ValueCerts);
                    }

                    this.AddCertificateValues(ValueCerts);
                }

                if ((ValueCRLs != null) && !AllowCRLsDuplication)
                {
                    RemoveExtractedCRLs(ValueCRLs);
                }

                if ((ValueOCSPResponses != null) && !AllowOCSPResponsesDuplication)
                {
                    RemoveExtractedOCSPResponses(ValueOCSPResponses);
                }

                // This runs even when both revocation storages are null. Only the certificate
                // block above is guarded by a null check.
                this.AddRevocationValues(ValueCRLs, ValueOCSPResponses);
                if (!FSignerAttrs.IsEmpty() && (FSignerAttrs.Certified.Count > 0))
                {
                    // Attribute values are collected only when the signer has certified
                    // attributes. If any of those exist but no attribute flag is set, the method
                    // returns the signer result unchanged.
                    if (!IncludeAttrCerts && !IncludeAttrCRLs && !IncludeAttrOCSPResponses)
                    {
                        return result;
                    }

                    // The signer-value storages are freed and replaced before the attribute pass.
                    // The signer values were already handed to AddCertificateValues and
                    // AddRevocationValues, and the attribute values must land in separate
                    // containers.
                    Tmp = ValueCerts;
                    SBUtils.__Global.FreeAndNil(ref Tmp);
                    ValueCerts = null;
                    Tmp = ValueCRLs;
                    SBUtils.__Global.FreeAndNil(ref Tmp);
                    ValueCRLs = null;
                    Tmp = ValueOCSPResponses;
                    SBUtils.__Global.FreeAndNil(ref Tmp);
                    ValueOCSPResponses = null;
                    if (IncludeAttrCerts)
                    {
                        ValueCerts = new TElMemoryCertStorage(null);
                    }

                    if (IncludeAttrCRLs)
                    {
                        ValueCRLs = new TElMemoryCRLStorage();
                    }

                    if (IncludeAttrOCSPResponses)
                    {
                        ValueOCSPResponses = new TElOCSPResponseStorage();
                    }

                    for (int i = 0, stop = FSignerAttrs.Certified.Count - 1; i <= stop; i++)
                    {
                        // The validity from before this attribute certificate's check is saved.
                        // After the check it is folded back into FLastCertificateValidity, so the
                        // final state reflects the worst result across the signer and all
                        // attribute certificates.
                        CertificateValidity = FLastCertificateValidity;
                        CertificateValidityReason = FLastCertificateValidityReason;
                        // GetX509Certificate yields a certificate that this loop owns, and the
                        // finally block frees it on every path, including the early return.
                        Cert = FSignerAttrs.Certified[i].X509AttrCert.GetX509Certificate();
                        try
                        {
                            Validity = this.ValidateCertificateAndCollectRevocationInfo(Cert,
                                FCertifiedSigningTime, ValueCerts, ValueCRLs, ValueOCSPResponses);
                            // The combined result only ever gets worse. Valid can drop to
                            // incomplete, and anything can drop to invalid. An incomplete
                            // attribute result never overrides an earlier invalid one.
                            if ((Validity == TSBJAdESValidity.jasvIncomplete) && (result == TSBJAdESValidity.jasvValid))
                            {
                                result = TSBJAdESValidity.jasvIncomplete;
                            }
                            else if (Validity == TSBJAdESValidity.jasvInvalid)
                            {
                                result = TSBJAdESValidity.jasvInvalid;
                            }

                            // The early return frees the storages in the outer finally. In that
                            // case none of the attribute values collected so far are embedded.
                            if ((result != TSBJAdESValidity.jasvValid) && !FOwner.IgnoreChainValidationErrors)
                            {
                                return result;
                            }

                            FLastCertificateValidity = __Global.ChooseWorstCertificateValidity(FLastCertificateValidity, CertificateValidity);
                            // Reasons are OR-ed, so flags from every checked certificate
                            // accumulate rather than being replaced.
                            FLastCertificateValidityReason |= CertificateValidityReason;
                            if (ValueCerts != null)
                            {
                                // Remove the attribute certificate itself from the collected values.
                                J = ValueCerts.IndexOf(Cert);
                                if (J >= 0)
                                {
                                    ValueCerts.Remove(J);
                                }
                            }
                        }
                        finally
                        {
                            Tmp = Cert;
                            SBUtils.__Global.FreeAndNil(ref Tmp);
                            Cert = null;
                        }
                    }

                    if (ValueCerts != null)
                    {
                        if (!AllowCertsDuplication)
                        {
                            RemoveExtractedCertificates(ValueCerts);
                        }

                        // Attribute certificates and their revocation data go into their own
                        // attribute containers, not into the signer's certificate or revocation
                        // values.
                        this.AddAttributeCertificateValues(ValueCerts);
                    }

                    if ((ValueCRLs != null) && !AllowCRLsDuplication)
                    {
                        RemoveExtractedCRLs(ValueCRLs);
                    }

                    if ((ValueOCSPResponses != null) && !AllowOCSPResponsesDuplication)
                    {
                        RemoveExtractedOCSPResponses(ValueOCSPResponses);
                    }

                    this.AddAttributeRevocationValues(ValueCRLs, ValueOCSPResponses);
                }
                
            }
            finally
            {
                // The storages are freed in every exit path. A null storage is passed as well,
                // which covers the flags that were not set.
                Tmp = ValueOCSPResponses;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                ValueOCSPResponses = null;
                Tmp = ValueCRLs;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                ValueCRLs = null;
                Tmp = ValueCerts;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                ValueCerts = null;
            }
            

            return result;
        }

        /// <summary>Adds timestamp validation values based on certificates and revocation information in the specified storages.</summary>
		/// <param name="Certs">Certificates.</param>
		/// <param name="CRLs">CRLs.</param>
		/// <param name="OCSPResponses">OCSP responses.</param>
        public void AddTimestampValidationData(TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses)
        {
            // Nothing is written when every storage is null or empty. An empty tstVD element is
            // never appended to the header.
            if (((Certs == null) || (Certs.Count == 0)) && ((CRLs == null) || (CRLs.Count == 0)) && ((OCSPResponses == null) || (OCSPResponses.Count == 0)))
            {
                return;
            }

            TElJAdESTimestampValidationData TSTVD = new TElJAdESTimestampValidationData();
            try
            {
                TElJAdESCertificateValue CertValue;
                TElJAdESPKIObject RevValue;

                if (Certs != null)
                {
                    for (int i = 0, stop = Certs.Count - 1; i <= stop; i++)
                    {
                        CertValue = new TElJAdESCertificateValue();
                        // The value is added to the container before its certificate is set, so
                        // the container owns it even if setting the certificate throws.
                        TSTVD.CertificateValues.Add(CertValue);
                        CertValue.X509Cert.SetX509Certificate(Certs[i]);
                    }
                }

                if (CRLs != null)
                {
                    for (int i = 0, stop = CRLs.Count - 1; i <= stop; i++)
                    {
                        RevValue = new TElJAdESPKIObject();
                        TSTVD.RevocationValues.CRLValues.Add(RevValue);
                        RevValue.SetCRL(CRLs[i]);
                    }
                }

                if (OCSPResponses != null)
                {
                    for (int i = 0, stop = OCSPResponses.Count - 1; i <= stop; i++)
                    {
                        RevValue = new TElJAdESPKIObject();
                        TSTVD.RevocationValues.OCSPValues.Add(RevValue);
                        RevValue.SetOCSPResponse(OCSPResponses[i]);
                    }
                }

                // This is checked a second time because storages with a nonzero count could still
                // produce an empty container.
                if (!TSTVD.IsEmpty())
                {
                    // The validation data goes into the unprotected header. Adding it does not
                    // change the signed content, which is what allows extending the signature
                    // after signing.
                    this.AppendUnprotectedEtsiParam("tstVD", 
                        TSTVD.SaveToJSON(FJAdESVersion));
                }
            }
            finally
            {
                object Tmp = TSTVD;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                TSTVD = null;
            }
        }

        /// <summary>Adds timestamp validation values according to validation data parameters.</summary>
		/// <returns>Validation data validity.</returns>
        public TSBJAdESValidity AddTimestampValidationData()
        {
            // The defaults include certificates, CRLs and OCSP responses, and allow no duplicates.
            TSBJAdESValidity result = this.AddTimestampValidationData(true, true, true, false, false, false);
            return result;
        }

        /// <summary>Adds timestamp validation values according to validation data flags.</summary>
		/// <param name="Details">Value features. Possible values: VVOD_INCLUDE_CERTS = 1; VVOD_INCLUDE_CRLS = 2; VVOD_INCLUDE_OCSP = 4; VVOD_ALLOW_CERTS_DUPLICATION = 8; 
        /// VVOD_ALLOW_CRLS_DUPLICATION = 16; VVOD_ALLOW_OCSP_DUPLICATION = 32.</param>
		/// <returns>Validation data validity.</returns>
        public TSBJAdESValidity AddTimestampValidationData(short Details)
        {
            // This bit layout differs from AddValidationDataValues: 8, 16 and 32 here are the
            // duplication flags, not attribute flags. For example, 7 collects everything with no
            // duplicates, and 15 also allows duplicate certificates.
            TSBJAdESValidity result = this.AddTimestampValidationData((1 & Details) > 0, (2 & Details) > 0, (4 & Details) > 0, (8 & Details) > 0, (16 & Details) > 0, (32 & Details) > 0);
            return result;
        }

        /// <summary>Adds timestamp validation values using default settings.</summary>
		/// <param name="IncludeCerts">Toggles collecting certificates for inclusion into the values.</param>
		/// <param name="IncludeCRLs">Toggles collecting CRLs for inclusion into the values.</param>
		/// <param name="IncludeOCSPResponses">Toggles collecting OCSP responses for inclusion into the values.</param>
		/// <param name="AllowCertsDuplication">Toggles allowing certificates collected for inclusion to duplicate ones already present in signature.</param>
		/// <param name="AllowCRLsDuplication">Toggles allowing CRLs collected for inclusion to duplicate ones already present in signature.</param>
		/// <param name="AllowOCSPResponsesDuplication">Toggles allowing OCSP responses collected for inclusion to duplicate ones already present in signature.</param>
		/// <returns>Validity.</returns>
		/// <remarks><para>You can use this method to extend signature to baseline-LT or baseline-LTA.</para></remarks>
        public TSBJAdESValidity AddTimestampValidationData(bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication, bool AllowOCSPResponsesDuplication)
        {
            TSBJAdESValidity result = TSBJAdESValidity.jasvIncomplete;
            int J;
            TElMemoryCertStorage Certs;
            TElMemoryCRLStorage CRLs;
            TElOCSPResponseStorage OCSPResponses;
            object Tmp;

            FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
            FLastCertificateValidityReason = 0;
            if (!IncludeCerts && !IncludeCRLs && !IncludeOCSPResponses)
            {
                return result;
            }

            this.LoadPKICache();
            Certs = null;
            CRLs = null;
            OCSPResponses = null;
            if (IncludeCerts)
            {
                Certs = new TElMemoryCertStorage(null);
            }

            if (IncludeCRLs)
            {
                CRLs = new TElMemoryCRLStorage();
            }

            if (IncludeOCSPResponses)
            {
                OCSPResponses = new TElOCSPResponseStorage();
            }

            try
            {
                J = 0;
                // Unlike the signer path, the storages are passed here, so timestamp validation
                // itself gathers the timestamp authority's chain and revocation data.
                result = this.InternalValidateTimestamps(Certs, CRLs, OCSPResponses, ref J);
                if ((result != TSBJAdESValidity.jasvValid) && !FOwner.FIgnoreChainValidationErrors)
                {
                    return result;
                }

                if ((Certs != null) && !AllowCertsDuplication)
                {
                    // Timestamp validation data uses the Entries variants of duplicate removal,
                    // and anyValData uses the variants suffixed with 2. Each of the three kinds of
                    // validation data is de-duplicated with its own routine.
                    RemoveExtractedCertificateEntries(Certs);
                }

                if ((CRLs != null) && !AllowCRLsDuplication)
                {
                    RemoveExtractedCRLEntries(CRLs);
                }

                if ((OCSPResponses != null) && !AllowOCSPResponsesDuplication)
                {
                    RemoveExtractedOCSPEntries(OCSPResponses);
                }

                this.AddTimestampValidationData(Certs, CRLs, OCSPResponses);
            }
            finally
            {
                Tmp = OCSPResponses;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                OCSPResponses = null;
                Tmp = CRLs;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                CRLs = null;
                Tmp = Certs;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                Certs = null;
            }

            return result;
        }

        /// <summary>Adds an arbitrary revocation data values based on certificates and revocation information in the specified storages.</summary>
		/// <param name="Certs">Certificates.</param>
		/// <param name="CRLs">CRLs.</param>
		/// <param name="OCSPResponses">OCSP responses.</param>
        public void AddAnyValidationData(TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses)
        {
            // Nothing is written when every storage is null or empty. An empty anyValData element
            // is never appended.
            if (((Certs == null) || (Certs.Count == 0)) && ((CRLs == null) || (CRLs.Count == 0)) && ((OCSPResponses == null) || (OCSPResponses.Count == 0)))
            {
                return;
            }

            TElJAdESAnyValidationData ValData = new TElJAdESAnyValidationData();
            try
            {
                TElJAdESCertificateValue CertValue;
                TElJAdESPKIObject RevValue;

                if (Certs != null)
                {
                    for (int i = 0, stop = Certs.Count - 1; i <= stop; i++)
                    {
                        CertValue = new TElJAdESCertificateValue();
                        ValData.CertificateValues.Add(CertValue);
                        CertValue.X509Cert.SetX509Certificate(Certs[i]);
                    }
                }

                if (CRLs != null)
                {
                    for (int i = 0, stop = CRLs.Count - 1; i <= stop; i++)
                    {
                        RevValue = new TElJAdESPKIObject();
                        ValData.RevocationValues.CRLValues.Add(RevValue);
                        RevValue.SetCRL(CRLs[i]);
                    }
                }

                if (OCSPResponses != null)
                {
                    for (int i = 0, stop = OCSPResponses.Count - 1; i <= stop; i++)
                    {
                        RevValue = new TElJAdESPKIObject();
                        ValData.RevocationValues.OCSPValues.Add(RevValue);
                        RevValue.SetOCSPResponse(OCSPResponses[i]);
                    }
                }

                if (!ValData.IsEmpty())
                {
                    this.AppendUnprotectedEtsiParam("anyValData", 
                        ValData.SaveToJSON(FJAdESVersion));
                }
            }
            finally
            {
                object Tmp = ValData;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                ValData = null;
            }
        }

        /// <summary>Adds an arbitrary revocation data according to validation data parameters.</summary>
		/// <returns>Validation data validity.</returns>
        public TSBJAdESValidity AddAnyValidationData()
        {
            // A null certificate falls back to GetSigningCertificate in the full overload.
            TSBJAdESValidity result = this.AddAnyValidationData(null, true, true, true, false, false, false);
            return result;
        }

        /// <summary>Adds an arbitrary revocation data according to validation data parameters.</summary>
		/// <param name="Certificate">The signer certificate if the method is used while extending signature to baseline-LT or baseline-LTA.</param>
		/// <returns>Validation data validity.</returns>
		/// <remarks><para>You can use this method to extend signature to baseline-LT or baseline-LTA.</para></remarks>
        public TSBJAdESValidity AddAnyValidationData(TElX509Certificate Certificate)
        {
            TSBJAdESValidity result = this.AddAnyValidationData(Certificate, true, true, true, false, false, false);
            return result;
        }

        /// <summary>Adds an arbitrary revocation data according to validation data flags.</summary>
		/// <param name="Certificate">The signer certificate if the method is used while extending signature to baseline-LT or baseline-LTA.</param>
		/// <param name="Details">Value features. Possible values: VVOD_INCLUDE_CERTS = 1; VVOD_INCLUDE_CRLS = 2; VVOD_INCLUDE_OCSP = 4; VVOD_ALLOW_CERTS_DUPLICATION = 8; 
        /// VVOD_ALLOW_CRLS_DUPLICATION = 16; VVOD_ALLOW_OCSP_DUPLICATION = 32.</param>
		/// <returns>Validation data validity.</returns>
		/// <remarks><para>You can use this method to extend signature to baseline-LT or baseline-LTA.</para></remarks>
        public TSBJAdESValidity AddAnyValidationData(TElX509Certificate Certificate, short Details)
        {
            // This uses the same bit layout as the timestamp overload: 1, 2 and 4 include values,
            // and 8, 16 and 32 allow duplicates.
            TSBJAdESValidity result = this.AddAnyValidationData(Certificate, (1 & Details) > 0, (2 & Details) > 0, (4 & Details) > 0, (8 & Details) > 0, (16 & Details) > 0, (32 & Details) > 0);
            return result;
        }

        /// <summary>Adds an arbitrary revocation data using default settings.</summary>
		/// <param name="Certificate">The signer certificate if the method is used while extending signature to baseline-LT or baseline-LTA.</param>
		/// <param name="IncludeCerts">Toggles collecting certificates for inclusion into the values.</param>
		/// <param name="IncludeCRLs">Toggles collecting CRLs for inclusion into the values.</param>
		/// <param name="IncludeOCSPResponses">Toggles collecting OCSP responses for inclusion into the values.</param>
		/// <param name="AllowCertsDuplication">Toggles allowing certificates collected for inclusion to duplicate ones already present in signature.</param>
		/// <param name="AllowCRLsDuplication">Toggles allowing CRLs collected for inclusion to duplicate ones already present in signature.</param>
		/// <param name="AllowOCSPResponsesDuplication">Toggles allowing OCSP responses collected for inclusion to duplicate ones already present in signature.</param>
		/// <returns>Validity.</returns>
		/// <remarks><para>You can use this method to extend signature to baseline-LT or baseline-LTA.</para></remarks>
        public TSBJAdESValidity AddAnyValidationData(TElX509Certificate Certificate, bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication, bool AllowOCSPResponsesDuplication)
        {
            TSBJAdESValidity result = TSBJAdESValidity.jasvIncomplete;
            TElMemoryCertStorage Certs;
            TElMemoryCRLStorage CRLs;
            TElOCSPResponseStorage OCSPResponses;
            int J;
            object Tmp;

            FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
            FLastCertificateValidityReason = 0;
            if (!IncludeCerts && !IncludeCRLs && !IncludeOCSPResponses)
            {
                return result;
            }

            this.LoadPKICache();
            if (Certificate == null)
            {
                Certificate = this.GetSigningCertificate();
                if (Certificate == null)
                {
                    throw new EElJAdESError(738572, "Signing certificate not found");
                }
            }

            // The result is set to valid before validation runs, and the call below always
            // overwrites it. The early return above still reports incomplete.
            result = TSBJAdESValidity.jasvValid;
            Certs = null;
            CRLs = null;
            OCSPResponses = null;
            if (IncludeCerts)
            {
                Certs = new TElMemoryCertStorage(null);
            }

            if (IncludeCRLs)
            {
                CRLs = new TElMemoryCRLStorage();
            }

            if (IncludeOCSPResponses)
            {
                OCSPResponses = new TElOCSPResponseStorage();
            }

            try
            {
                // This mirrors AddValidationDataValues: timestamps are re-validated only to
                // establish FCertifiedSigningTime, and the supplied certificate is then checked at
                // that time.
                if (FLastValidity != TSBJAdESValidity.jasvValid)
                {
                    J = 0;
                    this.InternalValidateTimestamps(null, null, null, ref J);
                }

                result = this.ValidateCertificateAndCollectRevocationInfo(Certificate, FCertifiedSigningTime, Certs, CRLs, OCSPResponses);
                if ((result != TSBJAdESValidity.jasvValid) && !FOwner.FIgnoreChainValidationErrors)
                {
                    return result;
                }

                if ((Certs != null) && !AllowCertsDuplication)
                {
                    RemoveExtractedCertificates2(Certs);
                }

                if ((CRLs != null) && !AllowCRLsDuplication)
                {
                    RemoveExtractedCRLs2(CRLs);
                }

                if ((OCSPResponses != null) && !AllowOCSPResponsesDuplication)
                {
                    RemoveExtractedOCSPResponses2(OCSPResponses);
                }

                this.AddAnyValidationData(Certs, CRLs, OCSPResponses);
            }
            finally
            {
                Tmp = OCSPResponses;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                OCSPResponses = null;
                Tmp = CRLs;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                CRLs = null;
                Tmp = Certs;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                Certs = null;
            }

            return result;
        }

        /// <summary>Finds and retrieves signer certificate.</summary>
		/// <returns>Signer certificate as TElX509Certificate.</returns>
        public TElX509Certificate GetSigningCertificate()
        {
            TElX509Certificate result = null;
            // The cache is returned as is. After the first call, a changed FSigningCertificateInfo
            // or a lookup that failed earlier is not retried, because a null result is cached too
            // and is re-searched only while it stays null.
            if (FCachedSigningCertificate != null)
            {
                result = FCachedSigningCertificate;
                return result;
            }
            this.LoadPKICache();
            if ((FSigningCertificateInfo != null) && (FSigningCertificateInfo.Certificates.Count > 0))
            {
                result = FSigningCertificateInfo.Certificates[0];
                // Where an equal certificate exists in the PKI cache, the cached instance is
                // preferred over the one held in the signing certificate info.
                int I = FCachedCertificates.IndexOf(result);
                if (I >= 0)
                {
                    result = FCachedCertificates[I];
                }
            }
            
            TElCertificateLookup Lookup;
            object Tmp;
            // The lookup order is embedded certificate, then digest lookup, then issuer and serial
            // lookup, then URL retrieval. Each step runs only while the result is still null.
            if ((result == null) && (FSigningCertificateInfo != null) && (FSigningCertificateInfo.DigestCount > 0))
            {
                Lookup = new TElCertificateLookup(null);
                try
                {
                    Lookup.Criteria = 0x1000;
                    Lookup.Options = 7;
                    // Only the first digest and its algorithm are used for the lookup, even when
                    // DigestCount is greater than 1.
                    Lookup.CertificateHash = FSigningCertificateInfo[0];
                    Lookup.CertificateHashAlgorithm = FSigningCertificateInfo.get_DigestAlgorithms(0);
                    this.DoCertificateNeeded(Lookup, ref result);
                }
                finally
                {
                    Tmp = Lookup;
                    SBUtils.__Global.FreeAndNil(ref Tmp);
                    Lookup = null;
                }
            }

            // The issuer and serial lookup runs only when bit 4 of Included is set.
            if ((result == null) && (FSigningCertificateInfo != null) && ((FSigningCertificateInfo.Included & 4) > 0))
            {
                Lookup = new TElCertificateLookup(null);
                try
                {
                    Lookup.Criteria = 0x401;
                    Lookup.Options = 7;
                    Lookup.IssuerRDN.Assign(FSigningCertificateInfo.IssuerRDN);
                    // The serial number is cloned so that the lookup cannot alter the array held
                    // by the signing certificate info.
                    Lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(FSigningCertificateInfo.SerialNumber);
                    this.DoCertificateNeeded(Lookup, ref result);
                }
                finally
                {
                    Tmp = Lookup;
                    SBUtils.__Global.FreeAndNil(ref Tmp);
                    Lookup = null;
                }
            }

            if ((result == null) && (FSigningCertificateInfo != null) && !SBStrUtils.__Global.StringIsEmpty(FSigningCertificateInfo.URL))
            {
                this.DoRetrieveCertificate(FSigningCertificateInfo.URL, null, ref result);
            }

            FCachedSigningCertificate = result;
            return result;
        }

        /// <summary>Checks if the signature conforms to the JAdES-B-B baseline profile.</summary>
		/// <returns>Returns <B>True</B> if the signature is Baseline-B-compliant.</returns>
        public bool IsBaselineB()
        {
            // Baseline-B is decided only by the presence of a claimed signing time.
            bool result = !SBDateUtils.__Global.IsEmptyDateTime(FClaimedSigningTime);
            return result;
        }

        /// <summary>Checks if the signature conforms to the JAdES-B-T baseline profile.</summary>
		/// <returns>Returns <B>True</B> if the signature is Baseline-T-compliant.</returns>
        public bool IsBaselineT()
        {
            bool result = this.IsBaselineB() && (this.SignatureTimestampCount > 0);
            return result;
        }

        /// <summary>Checks if the signature conforms to the JAdES-B-LT baseline profile.</summary>
		/// <returns>Returns <B>True</B> if the signature is Baseline-LT-compliant.</returns>
        public bool IsBaselineLT()
        {
            bool result = this.IsBaselineT();
            if (!result)
            {
                return result;
            }
            // RefTime becomes the earliest non-empty archive timestamp time. With no archive
            // timestamps it stays empty, and the certificate is validated at an empty time.
            DateTime RefTime = SBDateUtils.__Global.EmptyDateTime();
            for (int i = 0, stop = this.ArchiveTimestampCount - 1; i <= stop; i++)
            {
                // An empty RefTime is always replaced. An empty timestamp time does not replace a
                // set RefTime. For example, times 10:00, empty, 09:00 give 09:00.
                if ((!SBDateUtils.__Global.IsEmptyDateTime(RefTime) && !SBDateUtils.__Global.IsEmptyDateTime(this.get_ArchiveTimestamps(i).Time) && (SBDateUtils.__Global.DateTimeCompare(RefTime, this.get_ArchiveTimestamps(i).Time) > 0)) || SBDateUtils.__Global.IsEmptyDateTime(RefTime))
                {
                    RefTime = this.get_ArchiveTimestamps(i).Time;
                }
            }

            result = false;
            try
            {
                // Offline mode is forced so that the check uses only data already in the signature
                // and the cache. That is what shows the long-term data is complete. The previous
                // mode is restored even when validation throws.
                bool oldOfflineMode = FOwner.FOfflineMode;
                try
                {
                    FOwner.FOfflineMode = true;
                    result = this.ValidateCertificate(this.GetSigningCertificate(), RefTime) == TSBJAdESValidity.jasvValid;
                }
                finally
                {
                    FOwner.FOfflineMode = oldOfflineMode;
                }
            }
            catch (Exception E)
            {
                // Exceptions are swallowed, leaving the result false, unless the default handler
                // asks for a rethrow.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, FOwner.InternalObjectID))
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>Checks if the signature conforms to the JAdES-B-LTA baseline profile.</summary>
		/// <returns>Returns <B>True</B> if the signature is Baseline-LTA-compliant.</returns>
        public bool IsBaselineLTA()
        {
            // The archive timestamp count is checked first, so the costlier offline validation in
            // IsBaselineLT is skipped when there are no archive timestamps.
            bool result = (this.ArchiveTimestampCount > 0) && this.IsBaselineLT();
            return result;
        }

        /// <summary>Upgrades a Baseline-B signature to a Baseline-T-compliant one.</summary>
		/// <param name="TSPClient">The TSP client instance to use for requesting signature timestamp.</param>
        public void UpgradeToBaselineT(TElCustomTSPClient TSPClient)
        {
            // A signature that is already at the T level or above is rejected rather than silently
            // left as it is.
            if (this.IsBaselineT())
            {
                throw new EElJAdESError(738588, "Signature cannot be upgraded to the specified level");
            }
            this.AddSignatureTimestamp(TSPClient);
        }

        /// <summary>Upgrades a Baseline-B signature to a Baseline-LT-compliant one.</summary>
        public void UpgradeToBaselineLT()
        {
            if (this.IsBaselineLT())
            {
                throw new EElJAdESError(738588, "Signature cannot be upgraded to the specified level");
            }
            this.AddValidationDataValues(null, true, true);
            // Timestamp validation data comes after the signer values. Both go into the
            // unprotected header before any archive timestamp is added.
            this.AddTimestampValidationData(true, true, true, false, false, false);
        }

        /// <summary>Upgrades a Baseline-B signature to a Baseline-LT-compliant one.</summary>
		/// <param name="TSPClient">The TSP client instance to use for requesting signature timestamp if necessary.</param>
        public void UpgradeToBaselineLT(TElCustomTSPClient TSPClient)
        {
            if (this.IsBaselineLT())
            {
                throw new EElJAdESError(738588, "Signature cannot be upgraded to the specified level");
            }
            // The signature timestamp is requested only if one is missing, so the TSP client may
            // go unused.
            if (!this.IsBaselineT())
            {
                this.AddSignatureTimestamp(TSPClient);
            }
            this.AddValidationDataValues(null, true, true);
            this.AddTimestampValidationData(true, true, true, false, false, false);
        }

        /// <summary>Upgrades a Baseline-B signature to a Baseline-LTA-compliant one.</summary>
		/// <param name="TSPClient">The TSP client instance to use for requesting signature timestamp.</param>
		/// <param name="ArchivalTSPClient">The TSP client instance to use for requesting archive timestamp.</param>
        public void UpgradeToBaselineLTA(TElCustomTSPClient TSPClient, TElCustomTSPClient ArchivalTSPClient)
        {
            if (this.IsBaselineLTA())
            {
                throw new EElJAdESError(738588, "Signature cannot be upgraded to the specified level");
            }
            if (!this.IsBaselineT())
            {
                this.AddSignatureTimestamp(TSPClient);
            }
            this.AddValidationDataValues(null, true, true);
            this.AddTimestampValidationData(true, true, true, false, false, false);
            // The archive timestamp is added last, so it covers the validation data added just
            // before it.
            this.AddArchiveTimestamp(ArchivalTSPClient);
        }

        /// <summary>Upgrades a Baseline-B signature to a Baseline-LTA-compliant one.</summary>
		/// <param name="ArchivalTSPClient">The TSP client instance to use for requesting archive timestamp.</param>
        public void UpgradeToBaselineLTA(TElCustomTSPClient ArchivalTSPClient)
        {
            if (this.IsBaselineLTA())
            {
                throw new EElJAdESError(738588, "Signature cannot be upgraded to the specified level");
            }
            // No signature timestamp is added here. Without one, IsBaselineT, and therefore the
            // LTA check, stays false even after this upgrade.
            this.AddValidationDataValues(null, true, true);
            this.AddTimestampValidationData(true, true, true, false, false, false);
            this.AddArchiveTimestamp(ArchivalTSPClient);
        }

        /// <summary>Validates the signature represented by the current object.</summary>
		/// <param name="Reasons">Error flags.</param>
		/// <returns><see cref="TSBJAdESValidity">Signature validity</see>.</returns>
        public TSBJAdESValidity Validate(ref int Reasons)
        {
            // Passing null makes the full overload search for the signer certificate, and all four
            // flags are enabled.
            TSBJAdESValidity result = this.Validate(null, true, true, true, true, ref Reasons);
            return result;
        }

        /// <summary>Validates the signature represented by the current object.</summary>
		/// <param name="SigningCertificate">Signing certificate to use (see remarks).</param>
		/// <param name="Reasons">Error flags.</param>
		/// <returns>Signature validity.</returns>
		/// <remarks>
		/// <para>The <b>SigningCertificate</b> parameter can be used to specify the certificate of the signer.
		/// If <b>nil</b> is passed, the default search algorithm will be employed. (The same as is used by
		/// <see cref="TElJAdESSignatureInfo.Validate(SBX509.TElX509Certificate,bool,bool,bool,bool,ref int)"/>.)</para>
		/// </remarks>
        public TSBJAdESValidity Validate(TElX509Certificate SigningCertificate, ref int Reasons)
        {
            TSBJAdESValidity result = this.Validate(SigningCertificate, true, true, true, true, ref Reasons);
            return result;
        }
    }
}
