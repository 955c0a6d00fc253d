// The unit is built whole: its bodies stand behind this symbol.
#define SBS_XMLAD
using System;

using SBXMLAdES;
using SBLists;
using SBX509;
using SBUtils;
using SBDateUtils;
using SBStringList;
using SBXMLSec;
using SBXMLSig;
using SBXMLDefs;
using SBXMLCore;
using SBTSPClient;
using SBBaseClasses;
using SBCustomCertStorage;

namespace SBXMLAdESIntf
{
    /// <summary>
    /// Provides functions for generating XAdES signature.
    /// </summary>
    public class TElXAdESSigner : TElXAdESProcessor
    {
        protected internal ArrayList FCounterSignatures;

        protected internal TElCustomTSPClient FTSPClient;

        protected internal ArrayList FAllDataObjectsTSPClients;

        protected internal ArrayList FSignatureTSPClients;

        protected internal ArrayList FRefsOnlyTSPClients;

        protected internal ArrayList FSigAndRefsTSPClients;

        protected internal ArrayList FArchiveTSPClients;

        protected internal bool FIgnoreTimestampFailure;

        protected internal short FSigningCertificatesDigestMethod;

        protected internal short FSigPropReferenceDigestMethod;

        protected internal int FSigPropReferenceIndex;

        protected internal short FValidationDataRefsDigestMethod;

        protected internal short FValidationDataRefsDetails;

        protected internal short FValidationDataValuesDetails;

        protected internal short FTimestampValidationDataDetails;

        protected internal short FReferenceTimestampType;

        protected internal bool FIncludeTimestampValidationData;
#if SBS_XMLAD

        protected internal int TimestampDataObjects(TElXMLReferenceList AReferences, TElXMLCustomFormatter Formatter)
        {
            int i, k;
            int result = 0;
            FReferences = AReferences;
            int vMax = FAllDataObjectsTSPClients.Count - 1;
            i = 0;
            if (i <= vMax)
            {
                vMax++;
                do
                {
                    k = AddDataObjectsTimestamp(FAllDataObjectsTSPClients[i] as TElCustomTSPClient, null, Formatter);
                    if ((k != 0) && (!FIgnoreTimestampFailure))
                    {
                        result = k;
                        return result;
                    }

                    i++;
                } while (i != vMax);
            }
            return result;
        }
#endif
#if SBS_XMLAD

        protected internal int AddUnsignedObjects(TElXMLDOMElement SignedInfo, TElXMLDOMElement SignatureValue, TElXMLKeyInfo KeyInfo,
            TElXMLReferenceList AReferences, Object AObjects, TElXMLCustomFormatter Formatter)
        {
            int i, k;
            TSBXAdESValidity v;
            short vXAdESForm;
            bool vProhibitTimestampValidationData;
            bool vUsingDefaultValidationMoment;
            bool vValidationMomentAssigned;

            int result = 0;
            FSignedInfoElement = SignedInfo;
            FSignatureValueElement = SignatureValue;
            FKeyInfo = KeyInfo;
            FReferences = AReferences;
            FObjects = AObjects;
            vXAdESForm = FXAdESForm;
            if (FXAdESVersion == (short)1)
            {
                XAdESForm = (short)1;
            }
            else
            {
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(vXAdESForm))
                {
                    XAdESForm = (short)10;
                }
                else
                {
                    XAdESForm = (short)3;
                }
            }
            vProhibitTimestampValidationData = HasAnyValidationData();
            vUsingDefaultValidationMoment = false;
            vValidationMomentAssigned = false;
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
            }

            int vMax = FCounterSignatures.Count - 1;
            i = 0;
            if (i <= vMax)
            {
                vMax++;
                do
                {
                    AddCounterSignature(FCounterSignatures[i] as TElXMLSigProcessor, Formatter);
                    i++;
                } while (i != vMax);
            }
            if (TSPClient != null)
            {
                k = AddSignatureTimestamp(TSPClient, Formatter);
                if ((k != 0) && (!FIgnoreTimestampFailure))
                {
                    result = k;
                    return result;
                }
            }
            vMax = FSignatureTSPClients.Count - 1;
            i = 0;
            if (i <= vMax)
            {
                vMax++;
                do
                {
                    k = AddSignatureTimestamp(FSignatureTSPClients[i] as TElCustomTSPClient, Formatter);
                    if ((k != 0) && (!FIgnoreTimestampFailure))
                    {
                        result = k;
                        return result;
                    }

                    i++;
                } while (i != vMax);
            }
            if ((FXAdESVersion == (short)4) && (!vProhibitTimestampValidationData) && ((SBXMLAdES.__Global.XAdESFormGreaterOrEqual(vXAdESForm,(short)5)) || (FIncludeTimestampValidationData)) && (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SignatureTimestamps.Count > 0) && (FTimestampValidationDataDetails != 0))
            {
                AllowGracePeriod();
                vUsingDefaultValidationMoment = true;
                v = AddTimestampValidationData(FTimestampValidationDataDetails, Formatter);
                if ((v != TSBXAdESValidity.xsvValid) && (!FIgnoreChainValidationErrors))
                {
                    throw new EElXMLAdESError(726286, "Collected validation information is not complete");
                }
            }
            try
            {
                if ((SBXMLAdES.__Global.XAdESFormGreaterOrEqual(vXAdESForm,(short)5)) && (!vProhibitTimestampValidationData) && (FValidationDataRefsDetails != 0))
                {
                    if (!vUsingDefaultValidationMoment)
                    {
                        AllowGracePeriod();
                        vUsingDefaultValidationMoment = true;
                        if (SBDateUtils.__Global.DateTimeEquals(FValidationMoment, DateTime.MinValue))
                        {
                            FValidationMoment = SBDateUtils.__Global.UTCNow();
                            vValidationMomentAssigned = true;
                        }
                    }
                    if (SBXMLAdES.__Global.IsExtendedXAdESForm(vXAdESForm))
                    {
                        FXAdESForm = (short)11;
                    }
                    else
                    {
                        FXAdESForm = (short)4;
                    }
                    v = AddValidationDataRefs(null, FValidationDataRefsDetails, FValidationDataRefsDigestMethod, Formatter);
                    if ((v != TSBXAdESValidity.xsvValid) && (!FIgnoreChainValidationErrors))
                    {
                        throw new EElXMLAdESError(726286, "Collected validation information is not complete");
                    }
                }

                if (((FReferenceTimestampType == 2) || (FReferenceTimestampType == 0)) && (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(vXAdESForm,(short)6)) && (TSPClient != null) && (!vProhibitTimestampValidationData))
                {
                    k = AddSigAndRefsTimestamp(TSPClient, Formatter);
                    if ((k != 0) && (!FIgnoreTimestampFailure))
                    {
                        result = k;
                        return result;
                    }
                }
                vMax = FSigAndRefsTSPClients.Count - 1;
                i = 0;
                if (i <= vMax)
                {
                    vMax++;
                    do
                    {
                        k = AddSigAndRefsTimestamp(FSigAndRefsTSPClients[i] as TElCustomTSPClient, Formatter);
                        if ((k != 0) && (!FIgnoreTimestampFailure))
                        {
                            result = k;
                            return result;
                        }

                        i++;
                    } while (i != vMax);
                }
                if ((FReferenceTimestampType == 1 || FReferenceTimestampType == 0) &&
                    SBXMLAdES.__Global.XAdESFormGreaterOrEqual(vXAdESForm,(short)6) &&
                    TSPClient != null &&
                    (!vProhibitTimestampValidationData) && NeedsCertificateRefsV2())
                {
                    k = AddRefsOnlyTimestamp(TSPClient, Formatter);
                    if (k != 0 && !FIgnoreTimestampFailure)
                    {
                        result = k;
                        return result;
                    }
                }
                vMax = FRefsOnlyTSPClients.Count - 1;
                i = 0;
                if (i <= vMax)
                {
                    vMax++;
                    do
                    {
                        k = AddRefsOnlyTimestamp(FRefsOnlyTSPClients[i] as TElCustomTSPClient, Formatter);
                        if ((k != 0) && (!FIgnoreTimestampFailure))
                        {
                            result = k;
                            return result;
                        }

                        i++;
                    } while (i != vMax);
                }
                if ((FXAdESVersion == (short)4) && (!vProhibitTimestampValidationData) && ((SBXMLAdES.__Global.XAdESFormGreaterOrEqual(vXAdESForm,(short)7)) || (FIncludeTimestampValidationData)) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0)) && (FTimestampValidationDataDetails != 0))
                {
                    AllowGracePeriod();
                    vUsingDefaultValidationMoment = true;
                    v = AddTimestampValidationData(FTimestampValidationDataDetails, Formatter);
                    if ((v != TSBXAdESValidity.xsvValid) && (!FIgnoreChainValidationErrors))
                    {
                        throw new EElXMLAdESError(726286, "Collected validation information is not complete");
                    }
                }
                if ((SBXMLAdES.__Global.XAdESFormGreaterOrEqual(vXAdESForm,(short)7)) && (!vProhibitTimestampValidationData) && (FValidationDataValuesDetails != 0))
                {
                    if (!vUsingDefaultValidationMoment)
                    {
                        AllowGracePeriod();
                    }
                    if (SBXMLAdES.__Global.IsExtendedXAdESForm(vXAdESForm))
                    {
                        FXAdESForm = (short)13;
                    }
                    else
                    {
                        FXAdESForm = (short)6;
                    }
                    v = AddValidationDataValues(null, FValidationDataValuesDetails, Formatter);
                    if ((v != TSBXAdESValidity.xsvValid) && (!FIgnoreChainValidationErrors))
                    {
                        throw new EElXMLAdESError(726286, "Collected validation information is not complete");
                    }
                }
                if (((vXAdESForm == (short)8) || (vXAdESForm == (short)16)) && (TSPClient != null) && (!vProhibitTimestampValidationData))
                {
                    k = AddArchiveTimestamp(TSPClient, Formatter);
                    if ((k != 0) && (!FIgnoreTimestampFailure))
                    {
                        result = k;
                        return result;
                    }
                }
                vMax = FArchiveTSPClients.Count - 1;
                i = 0;
                if (i <= vMax)
                {
                    vMax++;
                    do
                    {
                        k = AddArchiveTimestamp(FArchiveTSPClients[i] as TElCustomTSPClient, Formatter);
                        if ((k != 0) && (!FIgnoreTimestampFailure))
                        {
                            result = k;
                            return result;
                        }

                        i++;
                    } while (i != vMax);
                }
                if ((FXAdESVersion == (short)4) && (!vProhibitTimestampValidationData) && ((SBXMLAdES.__Global.XAdESFormGreaterOrEqual(vXAdESForm,(short)8)) || (FIncludeTimestampValidationData)) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.ArchiveTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.ArchiveTimestampsV141.Count > 0)) && (FTimestampValidationDataDetails != 0))
                {
                    AllowGracePeriod();
                    v = AddTimestampValidationData(FTimestampValidationDataDetails, Formatter);
                    if ((v != TSBXAdESValidity.xsvValid) && (!FIgnoreChainValidationErrors))
                    {
                        throw new EElXMLAdESError(726286, "Collected validation information is not complete");
                    }
                }
            }
            finally
            {
                if (vValidationMomentAssigned)
                {
                    FValidationMoment = DateTime.MinValue;
                }
            }

            return result;
        }
#endif
#if SBS_XMLAD

        protected internal void SetSigningCertificates(TElCustomCertStorage Value)
        {
            if (FSigningCertificates != Value)
            {
                if (FOwnSigningCertificates)
                {
                    Object X = FSigningCertificates;
                    SBUtils.__Global.FreeAndNil(ref X);
                    FSigningCertificates = (TElCustomCertStorage)X;
                }

                FOwnSigningCertificates = false;
                FSigningCertificates = Value;
            }
        }
#endif
#if SBS_XMLAD

        protected internal void SetTSPClient(TElCustomTSPClient Value)
        {
            if (FTSPClient != Value)
            {
                FTSPClient = Value;
                if ((FTSPClient != null) && ((FXAdESForm == (short)1) || (FXAdESForm == (short)2) || (FXAdESForm == (short)3)))
                {
                    FXAdESForm = (short)4;
                }
                if ((FTSPClient != null) && ((FXAdESForm == (short)9) || (FXAdESForm == (short)10)))
                {
                    FXAdESForm = (short)11;
                }
            }
        }
#endif
#if SBS_XMLAD

        protected internal void SetXAdESForm(short Value)
        {
            if (((Value == (short)1) && (FXAdESVersion != (short)1)) || ((Value == (short)2) || (Value == (short)3)) && (FXAdESVersion == (short)1))
            {
                throw new EElXMLAdESError(726280, "XAdES form not supported by this XAdES version.");
            }

            if (((FXAdESVersion == (short)1) || (FXAdESVersion == (short)2)) && SBXMLAdES.__Global.IsExtendedXAdESForm(Value))
            {
                throw new EElXMLAdESError(726280, "XAdES form not supported by this XAdES version.");
            }

            FXAdESForm = Value;
        }
#endif
#if SBS_XMLAD

        protected internal void SetXAdESVersion(short Value)
        {
            FXAdESVersion = Value;
            if (FXAdESForm == (short)1 && FXAdESVersion != (short)1)
            {
                FXAdESForm = (short)3;
            }
            if (FXAdESVersion == (short)1 || FXAdESVersion == (short)2)
            {
                FXAdESForm = SBXMLAdES.__Global.XAdESFormToStandardForm(FXAdESForm);
            }
            if ((FXAdESForm == (short)2 || FXAdESForm == (short)3) && FXAdESVersion == (short)1)
            {
                FXAdESForm = (short)1;
            }
        }
#endif
#if SBS_XMLAD

        protected internal void SetQualifyingProperties(TElXMLQualifyingProperties Value)
        {
            if (Value == FQualifyingProperties)
            {
                return ;
            }
            if (FOwnQualifyingProperties)
            {
                Object X = FQualifyingProperties;
                SBUtils.__Global.FreeAndNil(ref X);
                FQualifyingProperties = (TElXMLQualifyingProperties)X;
            }
            FOwnQualifyingProperties = false;
            FQualifyingProperties = Value;
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Creates and initializes an instance of TElXAdESSigner.
        /// Use this constructor to create a new instance of TElXAdESSigner
        /// without specifying an owner for it.
        /// </summary>
        public TElXAdESSigner()
            : this(null)
        {
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Creates and initializes an instance of TElXAdESSigner.
        /// </summary>
        /// <param name="AOwner">
        /// The owner of the component.
        /// </param>
        public TElXAdESSigner(Component AOwner)
        {
            FPolicyId = new TElXMLSignaturePolicyId((short)1);
            FProductionPlace = new TElXMLSignatureProductionPlace((short)1);
            FProductionPlaceV2 = new TElXMLSignatureProductionPlaceV2((short)3);
            FSignerRole = new TElXMLSignerRole((short)1);
            FSignerRoleV2 = new TElXMLSignerRoleV2((short)3);
            FQualifyingPropertiesReferences = new TElXMLQualifyingPropertiesReferenceList();
            FXAdESVersion = (short)1;
            FXAdESForm = (short)1;
            FCounterSignatures = new ArrayList();
            FAllDataObjectsTSPClients = new ArrayList();
            FSignatureTSPClients = new ArrayList();
            FRefsOnlyTSPClients = new ArrayList();
            FSigAndRefsTSPClients = new ArrayList();
            FArchiveTSPClients = new ArrayList();
            FSigningCertificates = null;
            FOwnSigningCertificates = false;
            FSigningCertificatesDigestMethod = (short)1;
            FSigPropReferenceDigestMethod = (short)1;
            FValidationDataRefsDigestMethod = (short)1;
            FValidationDataRefsDetails = 63;
            FValidationDataValuesDetails = 63;
            FTimestampValidationDataDetails = 7;
            FIncludeTimestampValidationData = false;
            FReferenceTimestampType = (short)0;
            FSigPropReferenceIndex = -1;
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Frees all the memory allocated for internal component objects.
        /// </summary>
        public override void Destroy()
        {
            Object X;

            X = FCounterSignatures;
            SBUtils.__Global.FreeAndNil(ref X);
            FCounterSignatures = (ArrayList)X;
            X = FAllDataObjectsTSPClients;
            SBUtils.__Global.FreeAndNil(ref X);
            FAllDataObjectsTSPClients = (ArrayList)X;
            X = FSignatureTSPClients;
            SBUtils.__Global.FreeAndNil(ref X);
            FSignatureTSPClients = (ArrayList)X;
            X = FRefsOnlyTSPClients;
            SBUtils.__Global.FreeAndNil(ref X);
            FRefsOnlyTSPClients = (ArrayList)X;
            X = FSigAndRefsTSPClients;
            SBUtils.__Global.FreeAndNil(ref X);
            FSigAndRefsTSPClients = (ArrayList)X;
            X = FArchiveTSPClients;
            SBUtils.__Global.FreeAndNil(ref X);
            FArchiveTSPClients = (ArrayList)X;
            X = FPolicyId;
            SBUtils.__Global.FreeAndNil(ref X);
            FPolicyId = (TElXMLSignaturePolicyId)X;
            X = FProductionPlace;
            SBUtils.__Global.FreeAndNil(ref X);
            FProductionPlace = (TElXMLSignatureProductionPlace)X;
            X = FProductionPlaceV2;
            SBUtils.__Global.FreeAndNil(ref X);
            FProductionPlaceV2 = (TElXMLSignatureProductionPlaceV2)X;
            X = FSignerRole;
            SBUtils.__Global.FreeAndNil(ref X);
            FSignerRole = (TElXMLSignerRole)X;
            X = FSignerRoleV2;
            SBUtils.__Global.FreeAndNil(ref X);
            FSignerRoleV2 = (TElXMLSignerRoleV2)X;
            X = FQualifyingPropertiesReferences;
            SBUtils.__Global.FreeAndNil(ref X);
            FQualifyingPropertiesReferences = (TElXMLQualifyingPropertiesReferenceList)X;
            base.Destroy();
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Clears the signature properties.
        /// </summary>
        public void Clear()
        {
            Object X;

            FIncluded = 0;
            FXAdESOptions = 0;
            FSigningTime = DateTime.MinValue;
            FPolicyId.Clear();
            FProductionPlace.Clear();
            FProductionPlaceV2.Clear();
            FSignerRole.Clear();
            FSignerRoleV2.Clear();
            if (FOwnQualifyingProperties)
            {
                X = FQualifyingProperties;
                SBUtils.__Global.FreeAndNil(ref X);
                FQualifyingProperties = (TElXMLQualifyingProperties)X;
            }
            else
            {
                FQualifyingProperties = null;
            }
            FOwnQualifyingProperties = false;
            FQualifyingPropertiesReferences.Clear();
            if (FOwnSigningCertificates)
            {
                X = FSigningCertificates;
                SBUtils.__Global.FreeAndNil(ref X);
                FSigningCertificates = (TElCustomCertStorage)X;
            }
            else
            {
                FSigningCertificates = null;
            }
            FOwnSigningCertificates = false;
            FSigningCertificatesDigestMethod = (short)1;
            FSigPropReferenceDigestMethod = (short)1;
            FValidationDataRefsDigestMethod = (short)1;
            FValidationDataRefsDetails = 63;
            FValidationDataValuesDetails = 63;
            FTimestampValidationDataDetails = 7;
            FIncludeTimestampValidationData = false;
            FReferenceTimestampType = (short)0;
            FSigPropReferenceIndex = -1;
            FAllDataObjectsTSPClients.Clear();
            FSignatureTSPClients.Clear();
            FRefsOnlyTSPClients.Clear();
            FSigAndRefsTSPClients.Clear();
            FArchiveTSPClients.Clear();
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Generates qualifying properties element.
        /// </summary>
        public void Generate()
        {
            FQualifyingPropertiesReferences.Clear();
            if (FOwnQualifyingProperties)
            {
                Object X = FQualifyingProperties;
                SBUtils.__Global.FreeAndNil(ref X);
                FQualifyingProperties = (TElXMLQualifyingProperties)X;
            }
            else
            {
                FQualifyingProperties = null;
            }
            FQualifyingProperties = new TElXMLQualifyingProperties(FXAdESVersion);
            FOwnQualifyingProperties = true;
            FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XAdESForm = FXAdESForm;
            TElXMLSignedSignatureProperties oSignedSignatureProperties = FQualifyingProperties.SignedProperties.SignedSignatureProperties;
            if (!SBDateUtils.__Global.DateTimeEquals(FSigningTime, DateTime.MinValue))
            {
                oSignedSignatureProperties.SignedTimeUTC = FSigningTime;
            }
            else if (FXAdESVersion == (short)1)
            {
                oSignedSignatureProperties.SignedTimeUTC = SBDateUtils.__Global.UTCNow();
            }
            if ((2 & FIncluded) > 0)
            {
                oSignedSignatureProperties.SignatureProductionPlace.Assign(FProductionPlace);
            }
            else
            {
                oSignedSignatureProperties.SignatureProductionPlace.Clear();
            }
            if ((8 & FIncluded) > 0)
            {
                oSignedSignatureProperties.SignatureProductionPlaceV2.Assign(FProductionPlaceV2);
            }
            else
            {
                oSignedSignatureProperties.SignatureProductionPlaceV2.Clear();
            }
            if ((1 & FIncluded) > 0)
            {
                oSignedSignatureProperties.SignerRole.Assign(FSignerRole);
            }
            else
            {
                oSignedSignatureProperties.SignerRole.Clear();
            }
            if ((4 & FIncluded) > 0)
            {
                oSignedSignatureProperties.SignerRoleV2.Assign(FSignerRoleV2);
            }
            else
            {
                oSignedSignatureProperties.SignerRoleV2.Clear();
            }
            if (FPolicyId.IsEmpty())
            {
                if ((FXAdESVersion == (short)1) || (FXAdESForm == (short)3) || (FXAdESForm == (short)10))
                {
                    oSignedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyImplied = true;
                }
            }
            else
            {
                oSignedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyImplied = false;
                oSignedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyId.Assign(FPolicyId);
            }
            oSignedSignatureProperties.SigningCertificate.Clear();
            if (FSigningCertificates != null)
            {
                int i, k;
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
                {
                    k = FSigningCertificates.Count - 1;
                    i = 0;
                    if (i <= k)
                    {
                        k++;
                        do
                        {
                            oSignedSignatureProperties.SigningCertificateV2.AddCertificate(FSigningCertificates[i], FSigningCertificatesDigestMethod, FXAdESVersion);
                            i++;
                        } while (i != k);
                    }
                }
                else
                {
                    k = FSigningCertificates.Count - 1;
                    i = 0;
                    if (i <= k)
                    {
                        k++;
                        do
                        {
                            oSignedSignatureProperties.SigningCertificate.AddCertificate(FSigningCertificates[i], FSigningCertificatesDigestMethod, (1 & FXAdESOptions) == 1, FXAdESVersion);
                            i++;
                        } while (i != k);
                    }
                }
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Generates qualifying properties element.
        /// </summary>
        /// <param name="AXAdESForm">Target XAdES form.</param>
        public void Generate(short AXAdESForm)
        {
            FXAdESForm = AXAdESForm;
            Generate();
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Adds a counter signature to the generated signature.
        /// </summary>
        /// <param name="Signer">Object that performed the signing of signature values to be counter signed.</param>
        /// <param name="Formatter"> </param>
        public override void AddCounterSignature(TElXMLProcessor Signer, TElXMLCustomFormatter Formatter)
        {
            if (!(Signer is TElXMLSigner))
            {
                throw new EElXMLAdESError(726287, "Signer processor expected");
            }
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                FCounterSignatures.Add(Signer);
            }
            else
            {
                base.AddCounterSignature(Signer, Formatter);
            }
        }
#endif
#if SBS_XMLAD

        public void AddAllDataObjectsTimestamp(TElCustomTSPClient ATSPClient)
        {
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                FAllDataObjectsTSPClients.Add(ATSPClient);
            }
            else
            {
                throw new EElXMLAdESError(726293, "Cannot add AllDataObjectsTimeStamp to the signed xml document");
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Adds a timestamp value of the signature value to the signed XML document.
        /// </summary>
        /// <param name="ATSPClient">TSP client to use for timestamping.</param>
        /// <param name="Formatter"> </param>
        public override int AddSignatureTimestamp(TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter)
        {
            int result;

            result = 0;
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                FSignatureTSPClients.Add(ATSPClient);
            }
            else
            {
                result = AddUnsignedPropertiesTimestamp(ATSPClient, 1, Formatter);
            }
            return result;
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Adds a Refs-Only timestamp containing hash values of all the entries of <b>SigningCertificate</b>,
        /// <b>CompleteCertificateRefs</b>, and <b>CompleteRevocationRefs</b> to the signed XML document.
        /// </summary>
        /// <param name="ATSPClient">TSP client to use for timestamping.</param>
        /// <param name="Formatter"> </param>
        public override int AddRefsOnlyTimestamp(TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter)
        {
            int result;

            result = 0;
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                FRefsOnlyTSPClients.Add(ATSPClient);
            }
            else
            {
                result = AddUnsignedPropertiesTimestamp(ATSPClient, 2, Formatter);
            }
            return result;
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Adds a timestamp containing hash values of the signature and all the entries of <b>SigningCertificate</b>,
        /// <b>CompleteCertificateRefs</b>, and <b>CompleteRevocationRefs</b> to the signed XML document.
        /// </summary>
        /// <param name="ATSPClient">TSP client to use for timestamping.</param>
        /// <param name="Formatter"> </param>
        public override int AddSigAndRefsTimestamp(TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter)
        {
            int result;

            result = 0;
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                FSigAndRefsTSPClients.Add(ATSPClient);
            }
            else
            {
                result = AddUnsignedPropertiesTimestamp(ATSPClient, 3, Formatter);
            }
            return result;
        }
#endif
#if SBS_XMLAD

        public override int AddArchiveTimestamp(TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter)
        {
            int result;

            result = 0;
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                FArchiveTSPClients.Add(ATSPClient);
            }
            else
            {
                result = AddUnsignedPropertiesTimestamp(ATSPClient, 7, Formatter);
            }
            return result;
        }
#endif
#if SBS_XMLAD
        public TElXMLSignaturePolicyId PolicyId
        {
            get
            {
                return FPolicyId;
            }
            set
            {
                FPolicyId = value;
            }
        }

        public TElXMLSignatureProductionPlace ProductionPlace
        {
            get
            {
                return FProductionPlace;
            }
            set
            {
                FProductionPlace = value;
            }
        }

        public TElXMLSignatureProductionPlaceV2 ProductionPlaceV2
        {
            get
            {
                return FProductionPlaceV2;
            }
            set
            {
                FProductionPlaceV2 = value;
            }
        }

        public TElXMLSignerRole SignerRole
        {
            get
            {
                return FSignerRole;
            }
            set
            {
                FSignerRole = value;
            }
        }

        public TElXMLSignerRoleV2 SignerRoleV2
        {
            get
            {
                return FSignerRoleV2;
            }
            set
            {
                FSignerRoleV2 = value;
            }
        }
#endif
#if SBS_XMLAD

        public TElXMLQualifyingProperties QualifyingProperties
        {
            get
            {
                return FQualifyingProperties;
            }
            set
            {
                SetQualifyingProperties(value);
            }
        }
#endif
#if SBS_XMLAD

        public TElXMLQualifyingPropertiesReferenceList QualifyingPropertiesReferences
        {
            get
            {
                return FQualifyingPropertiesReferences;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Indicates whether the component owns the signing certificates storage.
        /// </summary>
        public bool OwnSigningCertificates
        {
            get
            {
                return FOwnSigningCertificates;
            }
            set
            {
                FOwnSigningCertificates = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Selects the type(s) of timestamp values to generate if
        /// there are timestamps pending at the moment of contents generation.
        /// </summary>
        public short ReferenceTimestampType
        {
            get
            {
                return FReferenceTimestampType;
            }
            set
            {
                FReferenceTimestampType = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Selects the digest method for calculating reference digests.
        /// </summary>
        public short ValidationDataRefsDigestMethod
        {
            get
            {
                return FValidationDataRefsDigestMethod;
            }
            set
            {
                FValidationDataRefsDigestMethod = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Selects the validation data to be embedded in the validation data refs.
        /// </summary>
        public short ValidationDataRefsDetails
        {
            get
            {
                return FValidationDataRefsDetails;
            }
            set
            {
                FValidationDataRefsDetails = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Selects the validation data to embedd in the validation data values.
        /// </summary>
        public short ValidationDataValuesDetails
        {
            get
            {
                return FValidationDataValuesDetails;
            }
            set
            {
                FValidationDataValuesDetails = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Determines what data should be included into the timestamp validation data.
        /// </summary>
        public short TimestampValidationDataDetails
        {
            get
            {
                return FTimestampValidationDataDetails;
            }
            set
            {
                FTimestampValidationDataDetails = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Determines whether TimestampValidationData should be included into profile -T signatures.
        /// </summary>
        public bool IncludeTimestampValidationData
        {
            get
            {
                return FIncludeTimestampValidationData;
            }
            set
            {
                FIncludeTimestampValidationData = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Specifies the storage containing certificates that will be embedded in the component's SigningCertificate property.
        /// </summary>
        public TElCustomCertStorage SigningCertificates
        {
            get
            {
                return FSigningCertificates;
            }
            set
            {
                SetSigningCertificates(value);
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Specifies the time of signing.
        /// </summary>
        public DateTime SigningTime
        {
            get
            {
                return FSigningTime;
            }
            set
            {
                FSigningTime = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Selects the digest method for calculating certificate digests in the SigningCertificate property.
        /// </summary>
        public short SigningCertificatesDigestMethod
        {
            get
            {
                return FSigningCertificatesDigestMethod;
            }
            set
            {
                FSigningCertificatesDigestMethod = value;
            }
        }
#endif
#if SBS_XMLAD

        public short SignedPropertiesReferenceDigestMethod
        {
            get
            {
                return FSigPropReferenceDigestMethod;
            }
            set
            {
                FSigPropReferenceDigestMethod = value;
            }
        }
#endif
#if SBS_XMLAD

        public int SignedPropertiesReferenceIndex
        {
            get
            {
                return FSigPropReferenceIndex;
            }
            set
            {
                FSigPropReferenceIndex = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Specifies what qualifying properties should be included in the signature.
        /// </summary>
        public int Included
        {
            get
            {
                return FIncluded;
            }
            set
            {
                FIncluded = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Contains a TSP client that will be used to embed various timestamps in the generated signature.
        /// </summary>
        public TElCustomTSPClient TSPClient
        {
            get
            {
                return FTSPClient;
            }
            set
            {
                SetTSPClient(value);
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Specifies what to do if a timestamp value cannot be generated.
        /// </summary>
        public bool IgnoreTimestampFailure
        {
            get
            {
                return FIgnoreTimestampFailure;
            }
            set
            {
                FIgnoreTimestampFailure = value;
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Determines  the  XAdES form of the generated XML signature.
        /// </summary>
        public short XAdESForm
        {
            get
            {
                return FXAdESForm;
            }
            set
            {
                SetXAdESForm(value);
            }
        }
#endif
#if SBS_XMLAD

        /// <summary>
        /// Specifies  the  version of the XAdES standard to use in the generated XML signature.
        /// </summary>
        public short XAdESVersion
        {
            get
            {
                return FXAdESVersion;
            }
            set
            {
                SetXAdESVersion(value);
            }
        }
#endif
#if SBS_XMLAD

        internal int AddDataObjectsTimestamp(TElCustomTSPClient ATSPClient, TElStringList RefURIs, TElXMLCustomFormatter Formatter)
        {
            TElXMLTimestamp uUnsignedProperty = null;
            TElXMLTimestamp_v1_2_2 uUnsignedProperty122 = null;
            TElXMLGenericTimestamp uUnsignedPropertyG;
            TElXMLHashDataInfo uHashDataInfo;
            TElXMLInclude oInclude;
            TElXMLDOMNode SignedProperties;
            TElXMLDOMDocument oDocument;
            string ReferenceURI;
            Object X;
            int i, k;
            int result = 0;
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                return result;
            }
            if (RefURIs == null)
            {
                ReferenceURI = "AllDataObjectsTimeStamp";
            }
            else
            {
                ReferenceURI = "IndividualDataObjectsTimeStamp";
            }
            oDocument = FQualifyingProperties.XMLElement.OwnerDocument;
            if (FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement == null)
            {
                TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.SignedProperties.XMLElement, FQualifyingProperties.SignedProperties.SignedDataObjectProperties, oDocument);
                TElXMLCustomFormatter.Push(Formatter, FQualifyingProperties.SignedProperties.XMLElement);
            }
            switch (FXAdESVersion)
            {
                case (short)1:
#region XAdESv1_1_1
                    uUnsignedProperty = new TElXMLTimestamp(FXAdESVersion, ReferenceURI);
                    k = FReferences.Count - 1;
                    i = 0;
                    if (i <= k)
                    {
                        k++;
                        do
                        {
                            uHashDataInfo = new TElXMLHashDataInfo(FXAdESVersion);
                            uHashDataInfo.TransformChain.Free();
                            uHashDataInfo.TransformChain = FReferences.get_ReferenceDefault(i).TransformChain.CloneTransforms(SBXMLAdES.__Global.GetXAdESNamespaceURI(FXAdESVersion));
                            uHashDataInfo.URI = FReferences.get_ReferenceDefault(i).URI;
                            uHashDataInfo.URIData = FReferences.get_ReferenceDefault(i).URIData;
                            uHashDataInfo.URINode = FReferences.get_ReferenceDefault(i).URINode;
                            uUnsignedProperty.HashDataInfos.Add(uHashDataInfo);
                            i++;
                        } while (i != k);
                    }
                    result = uUnsignedProperty.Timestamp(ATSPClient, FCryptoProviderManager, null);
                    if (result != 0)
                    {
                        X = uUnsignedProperty;
                        SBUtils.__Global.FreeAndNil(ref X);
                        uUnsignedProperty = (TElXMLTimestamp)X;
                        return result;
                    }
                    DoBeforeSaveUnsignedProperty(uUnsignedProperty);
                    SignedProperties = FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement.LastChild;
                    if ((SignedProperties != null) && (SignedProperties.NodeType == 3))
                    {
                        TElXMLCustomFormatter.InsertBefore(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, SignedProperties, uUnsignedProperty, oDocument);
                    }
                    else
                    {
                        TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, uUnsignedProperty, oDocument);
                    }
                    X = uUnsignedProperty;
                    SBUtils.__Global.FreeAndNil(ref X);
                    uUnsignedProperty = (TElXMLTimestamp)X;
                    break;
#endregion
                case (short)2:
#region XAdESv1_2_2
                    uUnsignedProperty122 = new TElXMLTimestamp_v1_2_2(FXAdESVersion, ReferenceURI);
                    k = FReferences.Count - 1;
                    i = 0;
                    if (i <= k)
                    {
                        k++;
                        do
                        {
                            oInclude = new TElXMLInclude(FXAdESVersion);
                            oInclude.ReferencedData = true;
                            oInclude.URI = ("#" + FReferences.get_ReferenceDefault(i).ID);
                            oInclude.URIReference = FReferences.get_ReferenceDefault(i);
                            uUnsignedProperty122.Includes.Add(oInclude);
                            i++;
                        } while (i != k);
                    }
                    result = uUnsignedProperty122.Timestamp(ATSPClient, FCryptoProviderManager, null);
                    if (result != 0)
                    {
                        X = uUnsignedProperty122;
                        SBUtils.__Global.FreeAndNil(ref X);
                        uUnsignedProperty122 = (TElXMLTimestamp_v1_2_2)X;
                        return result;
                    }
                    DoBeforeSaveUnsignedProperty(uUnsignedProperty122);
                    SignedProperties = FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement.LastChild;
                    if ((SignedProperties != null) && (SignedProperties.NodeType == 3))
                    {
                        TElXMLCustomFormatter.InsertBefore(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, SignedProperties, uUnsignedProperty122, oDocument);
                    }
                    else
                    {
                        TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, uUnsignedProperty122, oDocument);
                    }
                    X = uUnsignedProperty122;
                    SBUtils.__Global.FreeAndNil(ref X);
                    uUnsignedProperty122 = (TElXMLTimestamp_v1_2_2)X;
                    break;
#endregion
                case (short)3:
                case (short)4:
#region XAdESv1_3_2 + v1_4_1
                    uUnsignedPropertyG = new TElXMLGenericTimestamp((short)3, ReferenceURI);
                    uUnsignedPropertyG.CryptoProviderManager = FCryptoProviderManager;
                    uUnsignedPropertyG.TSPClients.Add(ATSPClient);
                    k = FReferences.Count - 1;
                    i = 0;
                    if (i <= k)
                    {
                        k++;
                        do
                        {
                            uUnsignedPropertyG.AddTimestampData(FReferences.get_ReferenceDefault(i));
                            i++;
                        } while (i != k);
                    }
                    result = uUnsignedPropertyG.Timestamp();
                    if (result != 0)
                    {
                        X = uUnsignedPropertyG;
                        SBUtils.__Global.FreeAndNil(ref X);
                        uUnsignedPropertyG = (TElXMLGenericTimestamp)X;
                        return result;
                    }
                    DoBeforeSaveUnsignedProperty(uUnsignedPropertyG);
                    SignedProperties = FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement.LastChild;
                    if ((SignedProperties != null) && (SignedProperties.NodeType == 3))
                    {
                        TElXMLCustomFormatter.InsertBefore(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, SignedProperties, uUnsignedPropertyG, oDocument);
                    }
                    else
                    {
                        TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, uUnsignedPropertyG, oDocument);
                    }
                    X = uUnsignedPropertyG;
                    SBUtils.__Global.FreeAndNil(ref X);
                    uUnsignedPropertyG = (TElXMLGenericTimestamp)X;
                    break;
                    #endregion
                default:
                    break;
            }
            SBUtils.__Global.ReleaseString(ref ReferenceURI);
            return result;
        }
#endif
#if SBS_XMLAD

        internal bool HasAnyValidationData()
        {
            bool exists;
            TElXMLUnsignedSignatureProperties properties;

            properties = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
            exists = !properties.CompleteCertificateRefs.IsEmpty() ||
                !properties.CompleteRevocationRefs.IsEmpty() ||
                ((FXAdESVersion != (short)1) && !properties.AttributeCertificateRefs.IsEmpty()) ||
                ((FXAdESVersion != (short)1) && !properties.AttributeRevocationRefs.IsEmpty()) ||
                !properties.CertificateValues.IsEmpty() ||
                !properties.RevocationValues.IsEmpty() ||
                ((FXAdESVersion >= (short)3) && !properties.AttrAuthoritiesCertValues.IsEmpty()) ||
                ((FXAdESVersion >= (short)3) && !properties.AttributeRevocationValues.IsEmpty());
            return exists;
        }
#endif
#if SBS_XMLAD

        internal bool NeedsCertificateRefsV2()
        {
            bool satisfies;
            TElXMLUnsignedSignatureProperties properties;

            properties = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
            satisfies = (properties.CompleteCertificateRefs.XMLElement != null) ||
                (properties.CompleteRevocationRefs.XMLElement != null) ||
                ((FXAdESVersion != (short)1) && ((properties.AttributeCertificateRefs.XMLElement != null) || (properties.AttributeRevocationRefs.XMLElement != null))) ||
                ((FXAdESVersion != (short)1) && (FXAdESVersion != (short)2) && ((properties.CompleteCertificateRefsV2.XMLElement != null) || (properties.AttributeCertificateRefsV2.XMLElement != null)));
            return satisfies;
        }
#endif
    }
}
