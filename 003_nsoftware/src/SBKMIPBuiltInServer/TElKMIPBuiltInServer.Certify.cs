/*
 * Runs the KMIP Certify and ReCertify operations on the built-in server. Both methods check the
 * request, fill in a temporary X.509 certificate and offer it to a before-hook that can reject it.
 * They then have FCACertificate sign it, store it in FStorage and pass the result through an
 * after-hook. Last, they save the certificate's attributes and links and call Certify or ReCertify
 * to build the response. DoCertify either signs a supplied certificate request, creating
 * identifiers for its key pair, or certifies a public key already in storage. DoReCertify issues a
 * new certificate from an existing certificate object and links the old and new objects both ways.
 */
using System;
using SBDumper;
using SBKMIPServer;
using SBKMIPOperations;
using SBKMIPAttributes;
using SBPKCS10;
using SBPublicKeyCrypto;
using SBX509Ex;

namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Builds and stores a new certificate object. The certificate comes either from the
		/// request bytes in RequestOperation.CertificateRequest or from a stored key named by
		/// UniqueIdentifier. Failures go through FailureResponse, which sets OperationStatus and
		/// returns early. The try/finally blocks free TempCert and CertificateRequest on every
		/// return path.
		/// </summary>
		protected internal override void DoCertify(TElKMIPCertifyRequest RequestOperation, ref int OperationStatus)
		{
            TElX509CertificateEx TempCert;
            TElCertificateRequest CertificateRequest;
            TElKMIPAttribute Attr;
            TElKMIPTemplateAttribute TemplateAttributes;
            TElPublicKeyMaterial KeyMaterial;
            int TempCertIndex;
            int PublicKeyIndex;
            int PrivateKeyIndex;
            int FoundIndex;
            int SearchFrom;
            int Usage;
            int ObjType;
            int ServerResult;
            short ObjectKind = 0;
            bool Archived = false;
            bool HasSubject;
            bool FromRequest;
            bool Rejected;
            string UID;
            string Key;
            string CertGroup;
            string PublicObject;
            string PrivateObject = null;
            DateTime DateTimeNow;
            object ToFree;

            // Logs the whole request only when a dumper is installed and its level is above none.
            // A null request buffer is dumped with length 0.
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", "Execution of the request to generate a Certificate object for a public key");
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", "Certificate Request Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.CertificateRequestType));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", "Certificate Request:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDump, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", RequestOperation.CertificateRequest, 0, RequestOperation.CertificateRequest == null ? 0 : RequestOperation.CertificateRequest.Length);
                if(RequestOperation.TemplateAttribute.Count > 0)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", "Template Attributes:");
                    for(int Index = 0; Index < RequestOperation.TemplateAttribute.Count; Index++) SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", RequestOperation.TemplateAttribute[Index]);
                }
                else
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", "Template Attributes: empty");
                }
            }
            
            // Key is a text buffer, not key material: it carries the error message that generation
            // or storage failures pass on to FailureResponse.
            OperationStatus = 0;
            Key = String.Empty;
            
            // Check if we have certificates
            if (FCACertificate == null)
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
                return;
            }
            
            // Get attributes
            Attr = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
            if (Attr != null)
            {
                Usage = (Attr as TElKMIPCryptographicUsageMaskAttribute).Value;
            }
            else
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Cryptographic usage mask is not set", RequestOperation.UniqueID, null);
                return;
            }
            
            // The indices start at -1 so that the link, attribute and rollback code below can tell
            // which storage entries were actually found or created.
            TempCertIndex = -1;
            PublicKeyIndex = -1;
            PrivateKeyIndex = -1;
            CertGroup = "";
            TempCert = new TElX509CertificateEx(null);
            try
            {
                UID = GenerateUniqueIdentifier("");
                // One timestamp is reused for ValidFrom and for the dates saved by
                // SaveBaseObjectAttributes, so they match exactly.
                DateTimeNow = SBDateUtils.__Global.DateTimeNow();
                HasSubject = false;
                Attr = RequestOperation.TemplateAttribute.GetItemByName("X.509 Certificate Identifier", 0);
                if (Attr != null)
                {
                    TempCert.SerialNumber = (Attr as TElKMIPX509CertificateIdentifierAttribute).CertificateSerialNumber;
                }
                
                // Errors while parsing the issuer name are swallowed, so a malformed issuer leaves
                // IssuerRDN as it was instead of failing the request.
                Attr = RequestOperation.TemplateAttribute.GetItemByName("X.509 Certificate Issuer", 0);
                if (Attr != null)
                {
                    try
                    {
                        byte[] IssuerName = (Attr as TElKMIPX509CertificateIssuerAttribute).IssuerDistinguishedName;
                        TempCert.IssuerRDN.LoadFromBuffer(IssuerName, 0, IssuerName == null ? 0 : IssuerName.Length, false);
                    }
                    catch (Exception)
                    {
                    }
                }
                
                // HasSubject becomes true only if the subject bytes parse without an exception. On
                // the stored-key path this decides whether the default common name is added later.
                Attr = RequestOperation.TemplateAttribute.GetItemByName("X.509 Certificate Subject", 0);
                if (Attr != null)
                {
                    try
                    {
                        byte[] SubjectName = (Attr as TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName;
                        TempCert.SubjectRDN.LoadFromBuffer(SubjectName, 0, SubjectName == null ? 0 : SubjectName.Length, false);
                        HasSubject = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                
                Attr = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Parameters", 0);
                if (Attr != null)
                {
                    // The hash algorithm is set only when Cryptographic Parameters are present.
                    // Otherwise TempCert keeps its own default.
                    TempCert.PreferredHashAlgorithm = SBKMIPCommon.__Global.HashAlgorithmFromKMIP((Attr as TElKMIPCryptographicParametersAttribute).HashAlgorithm);
                }
                
                // Key usage bits come from the required usage mask. The validity runs one year
                // from now. DoReCertify computes its validity from the original object instead.
                SBKMIPCommon.__Global.SetCertificateKeyUsage(Usage, TempCert);
                TempCert.ValidFrom = DateTimeNow;
                TempCert.ValidTo = SBDateUtils.__Global.DateTimeAddYears(TempCert.ValidFrom, 1);
                CertificateRequest = new TElCertificateRequest(null);
                try
                {
                    // A null request buffer makes ?.Length null, and the lifted comparison with 0
                    // is false, so a null buffer and an empty one both take the stored-key branch.
                    if (RequestOperation.CertificateRequest?.Length > 0)
                    {
                        FromRequest = true;
                        // With a request, the new objects share the Object Group from the template
                        // if one is given; otherwise a fresh group is generated.
                        Attr = RequestOperation.TemplateAttribute.GetItemByName("Object Group", 0);
                        if (Attr != null)
                        {
                            CertGroup = (Attr as TElKMIPObjectGroupAttribute).Value;
                        }
                        else
                        {
                            CertGroup = GenerateObjectGroup();
                        }
                        // Both key identifiers are derived from the certificate's UID. They name
                        // the key objects that end up in storage under the certificate's group,
                        // and they are used later for links and base attributes.
                        PrivateObject = GenerateUniqueIdentifier(UID);
                        PublicObject = GenerateUniqueIdentifier(UID);
                        try
                        {
                            // Only types 2 (binary buffer) and 3 (PEM) are loaded. Types 1 and 4
                            // get status 5 and anything else gets status 7. The returns inside
                            // this try still run both finally blocks, so the request and
                            // certificate objects are freed.
                            switch (RequestOperation.CertificateRequestType)
                            {
                                case 2:
                                    CertificateRequest.LoadFromBuffer(RequestOperation.CertificateRequest);
                                    break;
                                case 3:
                                    CertificateRequest.LoadFromBufferPEM(RequestOperation.CertificateRequest);
                                    break;
                                case 1:
                                    OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
                                    return;
                                case 4:
                                    OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
                                    return;
                                default:
                                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Invalid certificate request type", RequestOperation.UniqueID, null);
                                    return;
                            }
                            // Subject and extensions from the request replace any subject that
                            // came from the template attributes.
                            TempCert.SubjectRDN.Assign(CertificateRequest.Subject);
                            TempCert.Extensions.Assign(CertificateRequest.Extensions);
                        }
                        catch (Exception E)
                        {
                            OperationStatus = FailureResponse(RequestOperation.Operation, 10, E.Message, RequestOperation.UniqueID, null);
                            return;
                        }
                    }
                    else
                    {
                        FromRequest = false;
                        // Without a request, the identifier names an existing object. An empty
                        // identifier may be replaced by the ID placeholder when
                        // FCanUseIDPlaceholder allows it.
                        PublicObject = RequestOperation.UniqueIdentifier;
                        if (PublicObject == "" && FCanUseIDPlaceholder)
                            PublicObject = FIDPlaceholder;
                        if (PublicObject == "")
                        {
                            OperationStatus = FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
                            return;
                        }
                        // FindObject fills ObjectKind and Archived through its ref parameters. An
                        // index of -1 means nothing matched.
                        PublicKeyIndex = FindObject(PublicObject, ref ObjectKind, ref Archived);
                        if (PublicKeyIndex == -1)
                        {
                            OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
                            return;
                        }
                        if (Archived)
                        {
                            OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
                            return;
                        }
                        // If the Object Type attribute is missing or unreadable, the exception
                        // maps it to 0, which then fails the type check with status 12.
                        try
                        {
                            ObjType = GetIntegerAttributeValue(ObjectKind, PublicKeyIndex, "Object Type", 0);
                        }
                        catch (Exception)
                        {
                            ObjType = 0;
                        }
                        if (ObjType != 3)
                        {
                            OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be certified", RequestOperation.UniqueID, null);
                            return;
                        }
                        // The certificate joins the same group as the stored key: CertGroup is
                        // taken from the key's ID bytes and later given to FStorage.Add.
                        CertGroup = SBUtils.__Global.StringOfBytes(FStorage.get_KeyIDs(PublicKeyIndex));
                        if (!HasSubject)
                        {
                            // A certificate needs a subject, so when the template supplied none a
                            // common name of "KMIP" is added, with string type 19.
                            TempCert.SubjectRDN.Add(SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8("KMIP"), 19);
                        }
                        // PreserveKeyMaterial is set before the stored entry is attached as
                        // TempCert's key material. Generate later signs with
                        // TempCert.PublicKeyAlgorithm.
                        TempCert.PreserveKeyMaterial = true;
                        TempCert.SetKeyMaterial((object)FStorage[PublicKeyIndex] as TElPublicKeyMaterial);
                    }
                    Rejected = false;
                    // The before-hook sees the unsigned certificate and may set Rejected. It gets
                    // RequestOperation.UniqueIdentifier, which can be empty on the request path.
                    DoBeforeGenerateCertificate(RequestOperation.UniqueIdentifier, TempCert, null, ref Rejected);
                    if (Rejected)
                    {
                        OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
                        return;
                    }

                    try
                    {
                        // In the request path the CA generates the certificate from the request
                        // into TempCert. In the stored-key path TempCert generates itself, signed
                        // by the CA.
                        if (RequestOperation.CertificateRequest?.Length > 0)
                        {
                            FCACertificate.Generate(CertificateRequest, TempCert, true);
                        }
                        else
                        {
                            TempCert.Generate(FCACertificate, TempCert.PublicKeyAlgorithm, 0);
                        }
                        // With a request, both storage flags follow FromRequest (true). Without
                        // one they are false. An index of -1 means the add failed; it becomes
                        // status 10 with a fixed message.
                        TempCertIndex = FStorage.Add(TempCert, FromRequest, FromRequest, SBUtils.__Global.BytesOfString(CertGroup));
                        if (TempCertIndex == -1)
                        {
                            OperationStatus = 10;
                            Key = "Error saving data";
                        }
                    }
                    catch (Exception E)
                    {
                        OperationStatus = 10;
                        Key = E.Message;
                    }
                    // ServerResult starts as the outcome so far and the after-hook may change it.
                    // On failure a nonzero hook result replaces the code. If the hook returns 0
                    // the response still uses the original code, and OperationStatus keeps its
                    // value 10. On success a nonzero hook result turns the operation into a base
                    // failure.
                    ServerResult = OperationStatus;
                    DoAfterGenerateCertificate(ref UID, ref ServerResult);
                    if (OperationStatus != 0)
                    {
                        if (ServerResult != 0)
                        {
                            OperationStatus = FailureResponse(RequestOperation.Operation, ServerResult, Key, RequestOperation.UniqueID, null);
                        }
                        else
                        {
                            FailureResponse(RequestOperation.Operation, OperationStatus, Key, RequestOperation.UniqueID, null);
                        }
                        return;
                    }
                    if (ServerResult != 0)
                    {
                        OperationStatus = BaseFailureResponse(RequestOperation.Operation, ServerResult, RequestOperation.UniqueID);
                        return;
                    }
                }
                finally
                {
                    // The request object is freed here on every path, including the early returns
                    // above.
                    ToFree = CertificateRequest;
                    SBUtils.__Global.FreeAndNil(ref ToFree);
                }
                if (OperationStatus == 0)
                {
                    // From here on CertGroup holds the stored certificate's ID bytes, taken from
                    // FStorage. The same value is the group saved on every object and the key used
                    // to search for the key entries.
                    CertGroup = SBUtils.__Global.StringOfBytes(FStorage.get_CertificateIDs(TempCertIndex));
                    if (FromRequest)
                    {
                        PrivateKeyIndex = -1;
                        PublicKeyIndex = -1;
                        SearchFrom = 0;
                        // Walks the key entries that share the certificate's group until it has
                        // both a secret and a public entry, or FindKey returns -1. For example,
                        // with a public key at index 4 and a secret key at 7, the search from 0
                        // finds 4, the search from 5 finds 7, and the loop stops. Entries that are
                        // not TElPublicKeyMaterial are skipped.
                        do
                        {
                            FoundIndex = FStorage.FindKey(SBUtils.__Global.BytesOfString(CertGroup), SearchFrom);
                            SearchFrom = FoundIndex + 1;
                            KeyMaterial = FoundIndex > -1 ? (object)FStorage[FoundIndex] as TElPublicKeyMaterial : null;
                            if (KeyMaterial != null)
                            {
                                if (KeyMaterial.SecretKey)
                                {
                                    PrivateKeyIndex = FoundIndex;
                                }
                                else if (KeyMaterial.PublicKey)
                                {
                                    PublicKeyIndex = FoundIndex;
                                }
                            }
                        } while (FoundIndex != -1 && (PrivateKeyIndex == -1 || PublicKeyIndex == -1));
                    }
                    try
                    {
                        SaveRequestAtributes(0, TempCertIndex, RequestOperation.TemplateAttribute);
                        // Validity dates are read back from the stored certificate, because
                        // signing may have changed them from the values set on TempCert.
                        SaveBaseObjectAttributes(0, TempCertIndex, UID, CertGroup, Usage, DateTimeNow, FStorage[TempCertIndex].ValidFrom, FStorage[TempCertIndex].ValidTo);
                        // On the stored-key path PrivateObject is still null, so only the link of
                        // kind 258 to the requested public key is added. On the request path both
                        // key identifiers are linked.
                        if (!SBStrUtils.__Global.StringIsEmpty(PublicObject))
                        {
                            AddObjectLink(0, TempCertIndex, 258, PublicObject);
                        }
                        if (!SBStrUtils.__Global.StringIsEmpty(PrivateObject))
                        {
                            AddObjectLink(0, TempCertIndex, 259, PrivateObject);
                        }
                        // Only the request path created new key entries, so only those get the
                        // template attributes and base attributes under their generated
                        // identifiers.
                        if (FromRequest)
                        {
                            if (PrivateKeyIndex >= 0)
                            {
                                SaveRequestAtributes(1, PrivateKeyIndex, RequestOperation.TemplateAttribute);
                                SaveBaseObjectAttributes(1, PrivateKeyIndex, PrivateObject, CertGroup, Usage, DateTimeNow, FStorage[TempCertIndex].ValidFrom, FStorage[TempCertIndex].ValidTo);
                            }
                            if (PublicKeyIndex >= 0)
                            {
                                SaveRequestAtributes(1, PublicKeyIndex, RequestOperation.TemplateAttribute);
                                SaveBaseObjectAttributes(1, PublicKeyIndex, PublicObject, CertGroup, Usage, DateTimeNow, FStorage[TempCertIndex].ValidFrom, FStorage[TempCertIndex].ValidTo);
                            }
                        }
                        // Each key entry found gets a link of kind 257 back to the certificate
                        // UID. On the stored-key path PublicKeyIndex still holds the index from
                        // FindObject, so the existing key is linked too.
                        if (PrivateKeyIndex >= 0)
                        {
                            AddObjectLink(1, PrivateKeyIndex, 257, UID);
                        }
                        if (PublicKeyIndex >= 0)
                        {
                            AddObjectLink(1, PublicKeyIndex, 257, UID);
                        }
                        // The certificate's full attribute set is collected so Certify can build
                        // the response. It is freed even if Certify throws.
                        TemplateAttributes = GetAllObjectAttributes(0, TempCertIndex, null);
                        try
                        {
                            Certify(0, UID, TemplateAttributes, RequestOperation.UniqueID, null, null);
                        }
                        finally
                        {
                            ToFree = TemplateAttributes;
                            SBUtils.__Global.FreeAndNil(ref ToFree);
                        }
                    }
                    catch (Exception)
                    {
                        if (TempCertIndex >= 0)
                        {
                            FStorage.Remove(TempCertIndex);
                        }
                        if (FromRequest)
                        {
                            if (PrivateKeyIndex >= 0)
                                FStorage.RemoveKey(PrivateKeyIndex);
                            if (PublicKeyIndex >= 0)
                                FStorage.RemoveKey(PublicKeyIndex);
                        }
                        OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Error saving data", RequestOperation.UniqueID, null);
                    }
                }
            }
            finally
            {
                // TempCert is freed on every exit. Storage has already received the certificate
                // through FStorage.Add, which took TempCert as its argument.
                ToFree = TempCert;
                SBUtils.__Global.FreeAndNil(ref ToFree);
            }
		}
		
		/// <summary>
		/// Issues a new certificate for the key of an existing certificate object and links the old
		/// and new objects both ways. Serial, names, usage and validity carry over from the
		/// original unless the request or template changes them. All checks on the original object
		/// and its key run before any object is created.
		/// </summary>
		protected internal override void DoReCertify(TElKMIPReCertifyRequest RequestOperation, ref int OperationStatus)
		{
            TElX509CertificateEx TempCert;
            TElCertificateRequest CertificateRequest;
            TElKMIPAttribute Attr;
            TElKMIPTemplateAttribute TemplateAttributes;
            int TempCertIndex;
            int OrigIndex;
            int KeyIndex;
            int NameIndex;
            int Usage;
            int ObjType;
            int ServerResult;
            short OrigObjectKind = 0;
            short KeyObjectKind = 0;
            bool Archived = false;
            bool Rejected;
            string OrigObject;
            string PublicObject;
            string KeyGroup;
            string UID;
            string Key;
            byte[] NameValue;
            DateTime DateTimeNow;
            DateTime ActivationDate;
            DateTime DeactivationDate;
            object ToFree;
            
            // Logs the request, including Offset, only when a dumper is installed and its level is
            // above none.
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Execution of the request to renew an existing certificate for the same key pair");
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Certificate Request Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.CertificateRequestType));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Certificate Request:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDump, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", RequestOperation.CertificateRequest, 0, RequestOperation.CertificateRequest == null ? 0 : RequestOperation.CertificateRequest.Length);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Offset: " + SBStrUtils.__Global.IntToStr(RequestOperation.Offset));
                if(RequestOperation.TemplateAttribute.Count > 0)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Template Attributes:");
                    for(int Index = 0; Index < RequestOperation.TemplateAttribute.Count; Index++) SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", RequestOperation.TemplateAttribute[Index]);
                }
                else
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Template Attributes: empty");
                }
            }
            
            OperationStatus = 0;
            Key = String.Empty;
            TempCertIndex = -1;
            
            // Check if we have certificates
            if (FCACertificate == null)
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
                return;
            }
            // The object to renew comes from UniqueIdentifier. When that is empty and
            // FCanUseIDPlaceholder allows it, the ID placeholder is used instead.
            OrigObject = RequestOperation.UniqueIdentifier;
            if (OrigObject == "" && FCanUseIDPlaceholder)
                OrigObject = FIDPlaceholder;
            if (OrigObject == "")
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
                return;
            }
            OrigIndex = FindObject(OrigObject, ref OrigObjectKind, ref Archived);
            if (OrigIndex == -1)
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
                return;
            }
            if (Archived)
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
                return;
            }
            // An unreadable Object Type counts as 0. Only type 1 may be renewed; anything else
            // gets status 12.
            try
            {
                ObjType = GetIntegerAttributeValue(OrigObjectKind, OrigIndex, "Object Type", 0);
            }
            catch (Exception)
            {
                ObjType = 0;
            }
            if (ObjType != 1)
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
                return;
            }
            // The original is refused when it already has a link of kind 262. This method sets
            // that link on the original at the end, so an object can be renewed only once through
            // here.
            if (!SBStrUtils.__Global.StringIsEmpty(GetLinkIdentifier(OrigObjectKind, OrigIndex, 262)))
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
                return;
            }
            // The key to certify is the object behind the original's link of kind 258. FindObject
            // fills KeyObjectKind and reuses Archived, so the archived check below applies to the
            // key.
            PublicObject = GetLinkIdentifier(OrigObjectKind, OrigIndex, 258);
            KeyIndex = FindObject(PublicObject, ref KeyObjectKind, ref Archived);
            if (KeyIndex == -1)
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
                return;
            }
            if (Archived)
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
                return;
            }
            // A usage mask in the template overrides the original's. Otherwise the value stored on
            // the original object is reused.
            Attr = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
            if (Attr != null)
            {
                Usage = (Attr as TElKMIPCryptographicUsageMaskAttribute).Value;
            }
            else
            {
                Usage = GetIntegerAttributeValue(OrigObjectKind, OrigIndex, "Cryptographic Usage Mask", 0);
            }
            
            TempCert = new TElX509CertificateEx(null);
            try
            {
                UID = GenerateUniqueIdentifier("");
                DateTimeNow = SBDateUtils.__Global.DateTimeNow();
                // KeyGroup starts as the key's ID bytes. It is used as the certificate's group
                // when FStorage.Add is called.
                KeyGroup = SBUtils.__Global.StringOfBytes(FStorage.get_KeyIDs(KeyIndex));
                // Serial, issuer and subject are copied from the original. The names make a round
                // trip through DN strings, so TempCert gets its own name objects.
                TempCert.SerialNumber = FStorage[OrigIndex].SerialNumber;
                TempCert.IssuerRDN.LoadFromDNString(FStorage[OrigIndex].IssuerRDN.SaveToDNString(), true);
                TempCert.SubjectRDN.LoadFromDNString(FStorage[OrigIndex].SubjectRDN.SaveToDNString(), true);
                Attr = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Parameters", 0);
                if (Attr != null)
                {
                    TempCert.PreferredHashAlgorithm = SBKMIPCommon.__Global.HashAlgorithmFromKMIP((Attr as TElKMIPCryptographicParametersAttribute).HashAlgorithm);
                }
                SBKMIPCommon.__Global.SetCertificateKeyUsage(Usage, TempCert);
                // With a positive Offset the new validity starts Offset seconds from now and keeps
                // the original's length. For example, with Offset 3600 ValidFrom is one hour from
                // now. If the original ran from activation A to deactivation D, ValidTo becomes D
                // plus (ValidFrom minus A).
                if (RequestOperation.Offset > 0)
                {
                    // An offset is meaningless without the original's activation date, so a
                    // missing one ends the request with status 11.
                    try
                    {
                        ActivationDate = GetDateTimeAttributeValue(OrigObjectKind, OrigIndex, "Activation Date", 0);
                    }
                    catch (Exception)
                    {
                        OperationStatus = FailureResponse(RequestOperation.Operation, 11, "An offset cannot be used to specify new Process Start, Protect Stop and/or Deactivation Date attribute values since no Activation Date has been specified for the existing key", RequestOperation.UniqueID, null);
                        return;
                    }
                    TempCert.ValidFrom = SBDateUtils.__Global.DateTimeAddSeconds(DateTimeNow, RequestOperation.Offset);
                    try
                    {
                        DeactivationDate = GetDateTimeAttributeValue(OrigObjectKind, OrigIndex, "Deactivation Date", 0);
                        TempCert.ValidTo = DeactivationDate + (TempCert.ValidFrom - ActivationDate);
                    }
                    catch (Exception)
                    {
                        TempCert.ValidTo = SBDateUtils.__Global.DateTimeAddYears(TempCert.ValidFrom, 1);
                    }
                }
                else
                {
                    // With no offset the new certificate keeps the original's activation and
                    // deactivation dates. Missing dates fall back to now and to one year later.
                    try
                    {
                        TempCert.ValidFrom = GetDateTimeAttributeValue(OrigObjectKind, OrigIndex, "Activation Date", 0);
                    }
                    catch (Exception)
                    {
                        TempCert.ValidFrom = DateTimeNow;
                    }
                    try
                    {
                        TempCert.ValidTo = GetDateTimeAttributeValue(OrigObjectKind, OrigIndex, "Deactivation Date", 0);
                    }
                    catch (Exception)
                    {
                        TempCert.ValidTo = SBDateUtils.__Global.DateTimeAddYears(TempCert.ValidFrom, 1);
                    }
                }
                CertificateRequest = new TElCertificateRequest(null);
                try
                {
                    if (RequestOperation.CertificateRequest?.Length > 0)
                    {
                        try
                        {
                            // Request types are handled as in DoCertify: 2 and 3 are loaded, 1 and
                            // 4 get status 5, and anything else gets status 7. The returns still
                            // run both finally blocks.
                            switch (RequestOperation.CertificateRequestType)
                            {
                                case 2:
                                    CertificateRequest.LoadFromBuffer(RequestOperation.CertificateRequest);
                                    break;
                                case 3:
                                    CertificateRequest.LoadFromBufferPEM(RequestOperation.CertificateRequest);
                                    break;
                                case 1:
                                    OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
                                    return;
                                case 4:
                                    OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
                                    return;
                                default:
                                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Invalid certificate request type", RequestOperation.UniqueID, null);
                                    return;
                            }
                            // A supplied request must carry the same key as the object behind the
                            // original's link. A different key gets status 7.
                            if (!FStorage[KeyIndex].Equals(CertificateRequest.KeyMaterial, true))
                            {
                                OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Invalid certificate request key", RequestOperation.UniqueID, null);
                                return;
                            }
                            TempCert.SubjectRDN.Assign(CertificateRequest.Subject);
                            TempCert.Extensions.Assign(CertificateRequest.Extensions);
                        }
                        catch (Exception E)
                        {
                            OperationStatus = FailureResponse(RequestOperation.Operation, 10, E.Message, RequestOperation.UniqueID, null);
                            return;
                        }
                    }
                    else
                    {
                        // Without a request, the stored key is attached to TempCert and TempCert
                        // is signed by the CA in the generation step below.
                        TempCert.PreserveKeyMaterial = true;
                        TempCert.SetKeyMaterial((object)FStorage[KeyIndex] as TElPublicKeyMaterial);
                    }
                    Rejected = false;
                    // The before-hook gets only the original's identifier, not the new
                    // certificate. Setting Rejected stops the request with status 12.
                    DoBeforeReCertify(OrigObject, ref Rejected);
                    if (Rejected)
                    {
                        OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
                        return;
                    }
                    try
                    {
                        if (RequestOperation.CertificateRequest?.Length > 0)
                        {
                            FCACertificate.Generate(CertificateRequest, TempCert, true);
                        }
                        else
                        {
                            TempCert.Generate(FCACertificate, TempCert.PublicKeyAlgorithm, 0);
                        }
                        // If the key has no group IDs, a fresh group is generated so the stored
                        // certificate still has one.
                        if (string.IsNullOrEmpty(KeyGroup))
                        {
                            KeyGroup = GenerateObjectGroup();
                        }
                        // Both storage flags are false here, so no new key entries are expected.
                        // After a successful add, KeyGroup becomes the stored certificate's ID
                        // bytes and is saved as the group on the new object.
                        TempCertIndex = FStorage.Add(TempCert, false, false, SBUtils.__Global.BytesOfString(KeyGroup));
                        if (TempCertIndex == -1)
                        {
                            OperationStatus = 10;
                            Key = "Error saving data";
                        }
                        else
                        {
                            KeyGroup = SBUtils.__Global.StringOfBytes(FStorage.get_CertificateIDs(TempCertIndex));
                        }
                    }
                    catch (Exception E)
                    {
                        OperationStatus = 10;
                        Key = E.Message;
                    }
                    // Hook handling matches DoCertify. A nonzero hook result replaces a failure
                    // code or turns success into a base failure. A zero hook result on failure
                    // still sends a response with the original code, and OperationStatus keeps its
                    // value 10.
                    ServerResult = OperationStatus;
                    DoAfterReCertify(ref UID, ref ServerResult);
                    if (OperationStatus != 0)
                    {
                        if (ServerResult != 0)
                        {
                            OperationStatus = FailureResponse(RequestOperation.Operation, ServerResult, Key, RequestOperation.UniqueID, null);
                        }
                        else
                        {
                            FailureResponse(RequestOperation.Operation, OperationStatus, Key, RequestOperation.UniqueID, null);
                        }
                        return;
                    }
                    if (ServerResult != 0)
                    {
                        OperationStatus = BaseFailureResponse(RequestOperation.Operation, ServerResult, RequestOperation.UniqueID);
                        return;
                    }
                }
                finally
                {
                    // The request object is freed here, including on the early returns above.
                    ToFree = CertificateRequest;
                    SBUtils.__Global.FreeAndNil(ref ToFree);
                }
                if (OperationStatus == 0)
                {
                    try
                    {
                        SaveRequestAtributes(0, TempCertIndex, RequestOperation.TemplateAttribute);
                        SaveBaseObjectAttributes(0, TempCertIndex, UID, KeyGroup, Usage, DateTimeNow, FStorage[TempCertIndex].ValidFrom, FStorage[TempCertIndex].ValidTo);
                        // The new certificate links back to the original with kind 263 and to the
                        // key with kind 258.
                        AddObjectLink(0, TempCertIndex, 263, OrigObject);
                        AddObjectLink(0, TempCertIndex, 258, PublicObject);
                        // Copies the original's Name attributes by index 0, 1, 2 and so on, and
                        // stops at the first null or empty value. With two names, indices 0 and 1
                        // are copied and index 2 ends the loop.
                        NameIndex = 0;
                        do
                        {
                            NameValue = GetAttributeValue(0, OrigIndex, "Name", NameIndex);
                            if (NameValue?.Length > 0)
                            {
                                AddObjectAttribute(0, TempCertIndex, "Name", NameValue);
                            }
                            NameIndex++;
                        } while (NameValue?.Length > 0);
                        // The original gets a link of kind 262 to the new UID, which also blocks a
                        // second renewal of it through the check above. The key gets a link of
                        // kind 257 to the new certificate.
                        AddObjectLink(0, OrigIndex, 262, UID);
                        AddObjectLink(KeyObjectKind, KeyIndex, 257, UID);

                        // The new certificate's attributes feed the ReCertify response and are
                        // freed even if ReCertify throws.
                        TemplateAttributes = GetAllObjectAttributes(0, TempCertIndex, null);
                        try
                        {
                            ReCertify(0, UID, TemplateAttributes, RequestOperation.UniqueID, null, null);
                        }
                        finally
                        {
                            ToFree = TemplateAttributes;
                            SBUtils.__Global.FreeAndNil(ref ToFree);
                        }
                    }
                    catch (Exception)
                    {
                        if (TempCertIndex >= 0)
                        {
                            FStorage.Remove(TempCertIndex);
                        }
                        OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Error saving data", RequestOperation.UniqueID, null);
                    }
                }
            }
            finally
            {
                // TempCert is freed on every exit, including the early returns inside the try.
                ToFree = TempCert;
                SBUtils.__Global.FreeAndNil(ref ToFree);
            }
		}
	}
}
