/*
 * Handles two KMIP requests on the built-in server: creating a public/private key pair, and
 * registering a certificate or key supplied by the client. Both handlers follow the same path:
 * optionally dump the request, read attributes from the request templates with fallbacks and
 * defaults, and let a DoBefore hook reject the request. They then store the object in FStorage and
 * let a DoAfter hook adjust the identifiers and status. On success they save the request and base
 * attributes under the new storage index and build the success response from the saved attributes.
 * OperationStatus is passed by reference; 0 means success, and any failure response replaces it
 * with the value FailureResponse returns.
 */
using System;
using SBKMIPServer;
using SBKMIPCommon;
using SBKMIPOperations;
using SBKMIPUtils;
using SBX509;
using SBKMIPAttributes;
using SBCustomCrypto;
using SBPublicKeyCrypto;
using SBUtils;
using SBDumper;
using SBUniversalCertStorage;

namespace SBKMIPBuiltInServer
{
	/* TElKMIPBuiltInServer */
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
        /// <summary>
        /// Generates a key pair in FStorage and gives it two identifiers: PublicKeyID for the
        /// public half and UniqueID for the private half. The two halves are linked to each other.
        /// The request's common template is shared by both keys, while each key also has its own
        /// template. On any early return, nothing has been added to FStorage yet.
        /// </summary>
        protected internal override void DoCreateKeyPair(TElKMIPCreateKeyPairRequest RequestOperation, ref int OperationStatus)
        {
            int Result;
            int NewPublicKeyID;
            int NewPrivateKeyID;
            int KeyIndex;
            string NewMessage;
            string UniqueID;
            string PublicKeyID;
            int StartIndex;
            int PublicMaskValue;
            int PrivateMaskValue;
            DateTime CurDate;
            DateTime ActivationDate;
            DateTime DeactivationDate;
            string ObjectGroup;
            int Algorithm;
            int Length;
            int EllipticCurve;
            TElKMIPAttribute Attr;
            TElKMIPTemplateAttribute CommonDataAttributes;
            TElKMIPTemplateAttribute ObjectDataAttributes;
            bool HandledByClient;
            int Max1;
            // Dumping runs only when a dumper exists and its level is not ddlNone. It only writes
            // trace output and does not change any value the handler uses later.
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateKeyPair", "Execution of the request to generate a new public/private key pair and register the two corresponding new Managed Cryptographic Objects");
                // Each of the three templates is logged in the same way: a heading followed by
                // every attribute, or a single "empty" line when the template has no attributes.
                if (RequestOperation.CommonTemplateAttribute.Count > 0)
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateKeyPair", "Common Template Attributes:");
                    Max1 = RequestOperation.CommonTemplateAttribute.Count - 1;
                    for (var i = 0; i <= Max1; i++)
                    {
                        SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateKeyPair", RequestOperation.CommonTemplateAttribute[i]);
                    }
	            }
                else
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateKeyPair", "Common Template Attributes: empty");
	            }
                if (RequestOperation.PrivateKeyTemplateAttribute.Count > 0)
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateKeyPair", "PrivateKey Template Attributes:");
                    Max1 = RequestOperation.PrivateKeyTemplateAttribute.Count - 1;
                    for (var i = 0; i <= Max1; i++)
                    {
                        SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateKeyPair", RequestOperation.PrivateKeyTemplateAttribute[i]);
                    }
	            }
                else
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateKeyPair", "PrivateKey Template Attributes: empty");
	            }
                if (RequestOperation.PublicKeyTemplateAttribute.Count > 0)
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateKeyPair", "PublicKey Template Attributes:");
                    Max1 = RequestOperation.PublicKeyTemplateAttribute.Count - 1;
                    for (var i = 0; i <= Max1; i++)
                    {
                        SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateKeyPair", RequestOperation.PublicKeyTemplateAttribute[i]);
                    }
	            }
                else
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateKeyPair", "PublicKey Template Attributes: empty");
	            }
            }
            // Assumes success until a check fails. NewPrivateKeyID and NewPublicKeyID stay at -1
            // until the storage search below finds each half, and the rollback code later tests
            // them against 0.
            OperationStatus = 0;
            NewPrivateKeyID = -1;
            NewPublicKeyID = -1;
            // The public identifier is generated first and then passed to the call that generates
            // the private one, so the two identifiers are always created as a pair and in this
            // order.
            PublicKeyID = GenerateUniqueIdentifier("");
            UniqueID = GenerateUniqueIdentifier(PublicKeyID);
            // CurDate is read once. It is used as the default activation date and is saved on both
            // keys, so both halves get exactly the same timestamp.
            CurDate = SBDateUtils.__Global.DateTimeNow();
            // The usage mask is looked up in the public key's own template first and in the common
            // template second. A mask only in the private template does not count for the public
            // key, and the request fails with status 1 if neither template has one.
            Attr = RequestOperation.PublicKeyTemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
            if (Attr != null)
            {
                PublicMaskValue = (Attr as TElKMIPCryptographicUsageMaskAttribute).Value;
            }
            else
            {
                Attr = RequestOperation.CommonTemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
                if (Attr != null)
                {
                    PublicMaskValue = (Attr as TElKMIPCryptographicUsageMaskAttribute).Value;
                }
                else
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Cryptographic usage mask is not set", RequestOperation.UniqueID, null);
                    return;
                }
            }
            // The private key mask uses the same lookup order: the private template first, then
            // the common template. For example, a common mask with no per-key masks gives both
            // keys the same value.
            Attr = RequestOperation.PrivateKeyTemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
            if (Attr != null)
            {
                PrivateMaskValue = (Attr as TElKMIPCryptographicUsageMaskAttribute).Value;
            }
            else
            {
                Attr = RequestOperation.CommonTemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
                if (Attr != null)
                {
                    PrivateMaskValue = (Attr as TElKMIPCryptographicUsageMaskAttribute).Value;
                }
                else
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Cryptographic usage mask is not set", RequestOperation.UniqueID, null);
                    return;
                }
            }
            // The algorithm is taken from the common template if it is there. Only when it is
            // absent does the code read the public template, and then compare that value with the
            // private template.
            Attr = RequestOperation.CommonTemplateAttribute.GetItemByName("Cryptographic Algorithm", 0);
            if (Attr != null)
            {
                Algorithm = (Attr as TElKMIPCryptographicAlgorithmAttribute).Value;
            }
            else
            {
                Attr = RequestOperation.PublicKeyTemplateAttribute.GetItemByName("Cryptographic Algorithm", 0);
                if (Attr != null)
                {
                    Algorithm = (Attr as TElKMIPCryptographicAlgorithmAttribute).Value;
                    // A private template with no algorithm is accepted and inherits the public
                    // one. A private template with a different value fails with status 7. If only
                    // the private template names an algorithm, the request fails as "not set" at
                    // the else branch below.
                    Attr = RequestOperation.PrivateKeyTemplateAttribute.GetItemByName("Cryptographic Algorithm", 0);
                    if (Attr != null &&
                        Algorithm != (Attr as TElKMIPCryptographicAlgorithmAttribute).Value)
                    {
                        OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Cryptographic algorithm in public and private attributes not same", RequestOperation.UniqueID, null);
                        return;
                    }
                }
                else
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Cryptographic algorithm is not set", RequestOperation.UniqueID, null);
                    return;
                }
            }
            // Length starts at 0, which means no length was given. It is resolved in the same
            // order as the algorithm, but a missing length is not an error: 0 is replaced by a
            // per-algorithm default after the algorithm is checked.
            Length = 0;
            Attr = RequestOperation.CommonTemplateAttribute.GetItemByName("Cryptographic Length", 0);
            if (Attr != null)
            {
                Length = (Attr as TElKMIPCryptographicLengthAttribute).Value;
            }
            else
            {
                Attr = RequestOperation.PublicKeyTemplateAttribute.GetItemByName("Cryptographic Length", 0);
                if (Attr != null)
                {
                    Length = (Attr as TElKMIPCryptographicLengthAttribute).Value;
                    Attr = RequestOperation.PrivateKeyTemplateAttribute.GetItemByName("Cryptographic Length", 0);
                    if (Attr != null &&
                        Length != (Attr as TElKMIPCryptographicLengthAttribute).Value)
                    {
                        OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Cryptographic length in public and private attributes not same", RequestOperation.UniqueID, null);
                        return;
                    }
                }
            }
            // Activation and deactivation dates are read only from the common template, so both
            // keys get the same dates. A missing activation date defaults to CurDate.
            Attr = RequestOperation.CommonTemplateAttribute.GetItemByName("Activation Date", 0);
            if (Attr != null)
            {
                ActivationDate = (Attr as TElKMIPActivationDateAttribute).Value;
            }
            else
            {
                ActivationDate = CurDate;
            }
            // A missing deactivation date becomes the empty date value rather than an error, and
            // it is saved as-is in SaveBaseObjectAttributes.
            Attr = RequestOperation.CommonTemplateAttribute.GetItemByName("Deactivation Date", 0);
            if (Attr != null)
            {
                DeactivationDate = (Attr as TElKMIPDeactivationDateAttribute).Value;
            }
            else
            {
                DeactivationDate = SBDateUtils.__Global.EmptyDateTime();
            }
            // The object group is passed to FStorage.CreateKey as the key ID bytes. If the request
            // does not name a group, GenerateObjectGroup supplies one.
            Attr = RequestOperation.CommonTemplateAttribute.GetItemByName("Object Group", 0);
            if (Attr != null)
            {
                ObjectGroup = (Attr as TElKMIPObjectGroupAttribute).Value;
            }
            else
            {
                ObjectGroup = GenerateObjectGroup();
            }
            // Converts the KMIP algorithm code to the storage's public-key algorithm. The code
            // treats 32767 as the result for "no mapping" and rejects such requests with status 7
            // in the else branch at the end of this block.
            Result = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(Algorithm);
            if (Result != 32767)
            {
                // For the three algorithm codes 26, 6 and 14, the curve comes from the domain
                // parameters in the common template. This sets FStorage.DefaultECCurve, which is
                // storage-wide state that stays set after this request returns.
                switch (Algorithm)
                {
                    case 26:
                    case 6:
                    case 14:
                        Attr = RequestOperation.CommonTemplateAttribute.GetItemByName("Cryptographic Domain Parameters", 0);
                        if (Attr != null)
                        {
                            FStorage.DefaultECCurve = SBKMIPCommon.__Global.EllipticCurveFromKMIP((Attr as TElKMIPCryptographicDomainParametersAttribute).RecommendedCurve);
                        }
                        else
                        {
                            // When no domain parameters are given for these algorithms, -1 is
                            // stored as the default curve before the hook runs.
                            FStorage.DefaultECCurve = -1;
                        }
                        break;
                    default:
                        break;
                }
                // Default lengths apply only when no template gave a length. The three
                // curve-branch codes get 521 and every other mapped algorithm gets 2048; for
                // example, a request with a non-curve algorithm and no length gets 2048.
                if (Length == 0)
                {
                    switch (Algorithm)
                    {
                        case 26:
                        case 6:
                        case 14:
                            Length = 521;
                            break;
                        default:
                            Length = 2048;
                            break;
                    }
                }
                // The hook receives the mapped algorithm, the length and the curve by reference,
                // so it can change any of them before the key is generated. Setting
                // HandledByClient rejects the request with status 12 before anything is stored.
                EllipticCurve = FStorage.DefaultECCurve;
                HandledByClient = false;
                DoBeforeGenerateKeyPair(ref Result, ref Length, ref EllipticCurve, ref HandledByClient);
			    if (HandledByClient)
			    {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
                    return;
			    }
                // Writes back the curve, which the hook may have changed, so that CreateKey
                // generates the key with the hook's choice.
                FStorage.DefaultECCurve = EllipticCurve;
                NewMessage = "";
                try
                {
                    // The storage index returned here is used only to read back the key ID the
                    // storage actually assigned. That ID replaces ObjectGroup, and it is this ID
                    // that is later saved as the Object Group attribute and used to find both
                    // halves.
                    KeyIndex = FStorage.CreateKey(Result, Length, SBUtils.__Global.BytesOfString(ObjectGroup));
                    ObjectGroup = SBUtils.__Global.StringOfBytes(this.FStorage[KeyIndex].KeyID);
                    StartIndex = 0;
                    // Scans the storage for entries with this key ID, each time continuing just
                    // past the previous hit. Entries holding a secret part are taken as the
                    // private key; entries with only a public part are taken as the public key.
                    // For example, if hits come at 4 (secret) and then 5 (public only), the loop
                    // ends with private=4 and public=5.
                    do
                    {
                        KeyIndex = FStorage.FindKey(SBUtils.__Global.BytesOfString(ObjectGroup), StartIndex);
                        StartIndex = KeyIndex + 1;
                        if (KeyIndex > -1 &&
                            FStorage[KeyIndex] is SBPublicKeyCrypto.TElPublicKeyMaterial)
                        {
                            // The secret check comes first, so an entry that has both secret and
                            // public parts counts as the private key and never as the public one.
                            if ((FStorage[KeyIndex] as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey)
                            {
                                NewPrivateKeyID = KeyIndex;
                            }
                            else if ((FStorage[KeyIndex] as SBPublicKeyCrypto.TElPublicKeyMaterial).PublicKey &&
                                !(FStorage[KeyIndex] as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey)
                            {
                                NewPublicKeyID = KeyIndex;
                            }
                        }
                    }
                    while (!(KeyIndex == -1 || (NewPrivateKeyID != -1 && NewPublicKeyID != -1)));
                    // If the scan ends without finding both halves, the status becomes 10. The
                    // finally block below then turns this into a failure response with this
                    // message.
                    if (NewPrivateKeyID == -1 ||
                        NewPublicKeyID == -1)
                    {
                        OperationStatus = 10;
                        NewMessage = "Illegal algorithm for public key";
                    }
                }
                catch (Exception E)
                {
                    // An exception from generating or scanning becomes status 10 with the
                    // exception text as the message, and it does not propagate out of the method.
                    OperationStatus = 10;
                    NewMessage = E.Message;
                }
                finally
                {
                    // Max1 carries a copy of the status into the after-hook. The hook can also
                    // replace both identifiers, and the replaced values are the ones saved and
                    // linked below.
                    Max1 = OperationStatus;
                    DoAfterGenerateKeyPair(ref UniqueID, ref PublicKeyID, ref Max1);
                    // Status rules after the hook. On failure, a nonzero Max1 replaces the code in
                    // the response and in OperationStatus; if the hook returned 0, the response
                    // still uses the original code, and OperationStatus keeps that code. On
                    // success, a nonzero Max1 turns the request into a failure through
                    // BaseFailureResponse.
                    if (OperationStatus != 0)
                    {
                        if (Max1 != 0)
                            OperationStatus = FailureResponse(RequestOperation.Operation, Max1, NewMessage, RequestOperation.UniqueID, null);
                        else
                            FailureResponse(RequestOperation.Operation, OperationStatus, NewMessage, RequestOperation.UniqueID, null);
                    }
                    else if (Max1 != 0)
                        OperationStatus = BaseFailureResponse(RequestOperation.Operation, Max1, RequestOperation.UniqueID);
                }
            }
            else
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Illegal algorithm for public key", RequestOperation.UniqueID, null);
                return;
            }
            // Attributes are saved only if every step above succeeded. Templates are saved before
            // the base attributes for each key; the per-key template comes after the common one,
            // so for a name present in both, the per-key value is written second.
            if (OperationStatus == 0)
            {
                try
                {
                    SaveRequestAtributes(1, NewPrivateKeyID, RequestOperation.CommonTemplateAttribute);
                    SaveRequestAtributes(1, NewPrivateKeyID, RequestOperation.PrivateKeyTemplateAttribute);
                    // Records the identifier, group, usage mask and dates for the private key
                    // under its storage index, using the shared CurDate as its time value.
                    SaveBaseObjectAttributes(1, NewPrivateKeyID, UniqueID, ObjectGroup, PrivateMaskValue, CurDate, ActivationDate, DeactivationDate);
                    // The private key is linked to PublicKeyID with link type 258, and the public
                    // key is linked back to UniqueID with link type 259, so each half refers to
                    // the other's identifier.
                    AddObjectLink(1, NewPrivateKeyID, 258, PublicKeyID);
                    SaveRequestAtributes(1, NewPublicKeyID, RequestOperation.CommonTemplateAttribute);
                    SaveRequestAtributes(1, NewPublicKeyID, RequestOperation.PublicKeyTemplateAttribute);
                    SaveBaseObjectAttributes(1, NewPublicKeyID, PublicKeyID, ObjectGroup, PublicMaskValue, CurDate, ActivationDate, DeactivationDate);
                    AddObjectLink(1, NewPublicKeyID, 259, UniqueID);
                    // Reads back the complete attribute sets of both halves so the response is
                    // built from what was actually saved, not from the request templates.
                    CommonDataAttributes = GetAllObjectAttributes(1, NewPrivateKeyID, null);
                    ObjectDataAttributes = GetAllObjectAttributes(1, NewPublicKeyID, null);
                    try
                    {
                        // The attribute sets are passed as CommonDataAttributes for the private
                        // key and ObjectDataAttributes for the public key, together with both
                        // identifiers. The finally block frees both sets whether or not the call
                        // throws.
                        CreateKeyPair(0, UniqueID, PublicKeyID, CommonDataAttributes, ObjectDataAttributes, RequestOperation.UniqueID, null, null);
                    }
                    finally
                    {
                        // FreeAndNil takes an object by reference, so each typed variable goes
                        // through an object temporary and is then set back from it, leaving the
                        // variable null.
                        object TempObject1 = CommonDataAttributes;
                        SBUtils.__Global.FreeAndNil(ref TempObject1);
                        CommonDataAttributes = (SBKMIPAttributes.TElKMIPTemplateAttribute)TempObject1;
                        TempObject1 = ObjectDataAttributes;
                        SBUtils.__Global.FreeAndNil(ref TempObject1);
                        ObjectDataAttributes = (SBKMIPAttributes.TElKMIPTemplateAttribute)TempObject1;
                    }
                }
                catch (Exception)
                {
                    // Any exception while saving or building the response removes both stored
                    // halves whose indices were found. The request then fails with status 256.
                    if (NewPrivateKeyID >= 0)
                    {
                        FStorage.RemoveKey(NewPrivateKeyID);
                    }
                    if (NewPublicKeyID >= 0)
                    {
                        FStorage.RemoveKey(NewPublicKeyID);
                    }
                OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Error saving data", RequestOperation.UniqueID, null);
                }
            }
        }

        /// <summary>
        /// Registers a client-supplied object. Certificates go through FStorage.Add, and symmetric,
        /// private and public keys go through FStorage.AddKey. CreatorObjectType records which of
        /// these two paths was used, so that attribute saving and rollback address the right store:
        /// 0 for certificates, 1 for keys.
        /// </summary>
        protected internal override void DoRegisterObject(TElKMIPRegisterRequest RequestOperation, ref int OperationStatus)
        {
            string NewMessage;
            string ObjectGroup, UniqueID;
            TElKMIPAttribute Attr;
            TElKMIPTemplateAttribute ObjectDataAttributes;
            int MaskValue, NewObjectID;
            DateTime CurTime, ActivationDate, DeactivationDate;
            short CreatorObjectType;
            SBX509.TElX509Certificate Certificate;
            SBCustomCrypto.TElKeyMaterial KeyMaterial;
            bool HandledByClient;
            int ObjectType;
            int Max;
            // Logs the object type, the registered object and every template attribute, with the
            // same dumper guard as the key pair handler.
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRegisterObject", "Execution of the request to register a Managed Object that was created by the client or obtained by the client through some other means");
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRegisterObject", "Object Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.ObjectType));
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRegisterObject", "Registered Object:");
                SBKMIPCommon.__Global.DumperKMIPObject(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRegisterObject", RequestOperation.RegisteredObject);
                if (RequestOperation.TemplateAttribute.Count > 0)
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRegisterObject", "Template Attributes:");
                    Max = RequestOperation.TemplateAttribute.Count - 1;
                    for (var i = 0; i <= Max; i++)
                    {
                        SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRegisterObject", RequestOperation.TemplateAttribute[i]);
                    }
                }
                else
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRegisterObject", "Template Attributes: empty");
	            }
            }
            // Only one identifier is generated here, but the after-hook may still replace it
            // before it is saved.
            OperationStatus = 0;
            NewObjectID = -1;
            UniqueID = GenerateUniqueIdentifier("");
            CurTime = SBDateUtils.__Global.DateTimeNow();
            NewMessage = "";
            // Unlike the key pair handler, there is a single template and no fallback for the
            // usage mask: if it is missing, the request fails with status 1 before the object is
            // inspected.
            Attr = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
            if (Attr != null)
            {
                MaskValue = (Attr as TElKMIPCryptographicUsageMaskAttribute).Value;
            }
            else
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Cryptographic usage mask is not set", RequestOperation.UniqueID, null);
                return;
            }
            // A missing activation date stays empty here rather than defaulting to the current
            // time. Each object-type branch fills in its own default once the object is stored.
            Attr = RequestOperation.TemplateAttribute.GetItemByName("Activation Date", 0);
            if (Attr != null)
            {
                ActivationDate = (Attr as TElKMIPActivationDateAttribute).Value;
            }
            else
            {
                ActivationDate = SBDateUtils.__Global.EmptyDateTime();
            }
            Attr = RequestOperation.TemplateAttribute.GetItemByName("Deactivation Date", 0);
            if (Attr != null)
            {
                DeactivationDate = (Attr as TElKMIPDeactivationDateAttribute).Value;
            }
            else
            {
                DeactivationDate = SBDateUtils.__Global.EmptyDateTime();
            }
            Attr = RequestOperation.TemplateAttribute.GetItemByName("Object Group", 0);
            if (Attr != null)
            {
                ObjectGroup = (Attr as TElKMIPObjectGroupAttribute).Value;
            }
            else
            {
                ObjectGroup = GenerateObjectGroup();
            }
            // Each supported type code must match the class of the registered object, otherwise
            // the request fails with status 7. Codes 5, 7, 8 and 9 are rejected with status 5, and
            // any other code with status 7.
            ObjectType = RequestOperation.ObjectType;
            if (ObjectType == 1)
            {
                // CreatorObjectType 0 selects the certificate store when attributes are saved and
                // when the object is removed during rollback.
                CreatorObjectType = 0;
                if (!(RequestOperation.RegisteredObject is TElKMIPCertificateObject))
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Object type does not match type of cryptographic object provided", RequestOperation.UniqueID, null);
                    return;
                }
                // Converts the KMIP certificate object to an X.509 certificate. A conversion
                // exception becomes a status 7 failure carrying the exception text.
                try
                {
                    Certificate = TElKMIPUtils.GetCertificate(RequestOperation.RegisteredObject as TElKMIPCertificateObject);
                }
                catch (Exception E)
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, E.Message, RequestOperation.UniqueID, null);
                    return;
                }
                // The outer try/finally frees the converted certificate on every exit, including
                // the return taken when the hook rejects the request.
                try
                {
                    HandledByClient = false;
                    // The hook sees the certificate and can change the object group. Setting
                    // HandledByClient rejects the request with status 12 without storing anything.
                    DoBeforeAddCertificate(Certificate, ref ObjectGroup, ref HandledByClient);
                    if (HandledByClient)
                    {
                        OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
                        return;
                    }
                    try
                    {
                        // A negative index from Add is treated as a storage failure with status
                        // 10, in the same way as an exception thrown by Add.
                        NewObjectID = FStorage.Add(Certificate, false, false, SBUtils.__Global.BytesOfString(ObjectGroup));
                        if (NewObjectID >= 0)
                        {
                            // The group is replaced by the ID the storage recorded for the
                            // certificate. Dates still empty are taken from the certificate's
                            // validity period, so a certificate valid from one date to another
                            // gets those as its activation and deactivation dates.
                            ObjectGroup = SBUtils.__Global.StringOfBytes(this.FStorage.get_CertificateIDs(NewObjectID));
                            if (SBDateUtils.__Global.IsEmptyDateTime(ActivationDate))
                                ActivationDate = FStorage[NewObjectID].ValidFrom;
                            if (SBDateUtils.__Global.IsEmptyDateTime(DeactivationDate))
                                DeactivationDate = FStorage[NewObjectID].ValidTo;
                        }
                        else
                        {
                            OperationStatus = 10;
                            NewMessage = "Error saving data";
                        }
                    }
                    catch (Exception E)
                    {
                        OperationStatus = 10;
                        NewMessage = E.Message;
                    }
                    finally
                    {
                        // Same status rules as in the key pair handler: the hook sees the status
                        // in Max, and a nonzero value either replaces the failure code or turns a
                        // success into a BaseFailureResponse.
                        Max = OperationStatus;
                        DoAfterAddCertificate(ref ObjectGroup, ref UniqueID, ref Max);
                        if (OperationStatus != 0)
                        {
                            if (Max != 0)
                                OperationStatus = FailureResponse(RequestOperation.Operation, Max, NewMessage, RequestOperation.UniqueID, null);
                            else
                                FailureResponse(RequestOperation.Operation, OperationStatus, NewMessage, RequestOperation.UniqueID, null);
                        }
                        else if (Max != 0)
                            OperationStatus = BaseFailureResponse(RequestOperation.Operation, Max, RequestOperation.UniqueID);
                    }
                }
                finally
                {
                    object TempObject = Certificate;
                    SBUtils.__Global.FreeAndNil(ref TempObject);
                    Certificate = (SBX509.TElX509Certificate)TempObject;
                }
            }
            else if (ObjectType == 2)
            {
                // All key types use CreatorObjectType 1 and are stored with AddKey; they differ
                // only in the converter they use and in the flag passed to AddKey.
                CreatorObjectType = 1;
                if (!(RequestOperation.RegisteredObject is TElKMIPSymmetricKeyObject))
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Object type does not match type of cryptographic object provided", RequestOperation.UniqueID, null);
                    return;
                }
                // A symmetric key whose key block has algorithm 0 is rejected before conversion
                // with status 7.
                if ((RequestOperation.RegisteredObject as TElKMIPSymmetricKeyObject).KeyBlock.CryptographicAlgorithm == 0)
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Cryptographic parameters is not set", RequestOperation.UniqueID, null);
                    return;
                }
                try
                {
                    KeyMaterial = TElKMIPUtils.GetSymmetricKey(RequestOperation.RegisteredObject as TElKMIPSymmetricKeyObject);
                }
                catch (Exception E)
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, E.Message, RequestOperation.UniqueID, null);
                    return;
                }
                try
                {
                    HandledByClient = false;
                    DoBeforeAddKey(KeyMaterial, ref ObjectGroup, ref HandledByClient);
                    if (HandledByClient)
                    {
                        OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
                        return;
                    }
                    try
                    {
                        // The second argument to AddKey is false for symmetric and public keys and
                        // true only in the private key branch.
                        NewObjectID = FStorage.AddKey(KeyMaterial, false, SBUtils.__Global.BytesOfString(ObjectGroup));
                        if (NewObjectID >= 0)
                        {
                            // After a successful add, the stored key ID becomes the group. An
                            // empty activation date becomes CurTime, while an empty deactivation
                            // date stays empty for keys.
                            ObjectGroup = SBUtils.__Global.StringOfBytes(this.FStorage[NewObjectID].KeyID);
                            if (SBDateUtils.__Global.IsEmptyDateTime(ActivationDate))
                                ActivationDate = CurTime;
                        }
                        else
                        {
                            OperationStatus = 10;
                            NewMessage = "Error saving data";
                        }
                    }
                    catch (Exception E)
                    {
                        OperationStatus = 10;
                        NewMessage = E.Message;
                    }
                    finally
                    {
                        Max = OperationStatus;
                        // The key after-hook follows the same contract as the certificate one: it
                        // can replace ObjectGroup and UniqueID, and its Max value decides the
                        // final status.
                        DoAfterAddKey(ref ObjectGroup, ref UniqueID, ref Max);
                        if (OperationStatus != 0)
                        {
                            if (Max != 0)
                                OperationStatus = FailureResponse(RequestOperation.Operation, Max, NewMessage, RequestOperation.UniqueID, null);
                            else
                                FailureResponse(RequestOperation.Operation, OperationStatus, NewMessage, RequestOperation.UniqueID, null);
                        }
                        else if (Max != 0)
                            OperationStatus = BaseFailureResponse(RequestOperation.Operation, Max, RequestOperation.UniqueID);
                    }
                }
                finally
                {
                    // Frees the converted key material on every exit from this branch, including a
                    // rejection by the hook.
                    object TempObject1 = KeyMaterial;
                    SBUtils.__Global.FreeAndNil(ref TempObject1);
                    KeyMaterial = (SBCustomCrypto.TElKeyMaterial)TempObject1;
                }
            }
            else if (ObjectType == 4)
            {
                // The private key branch repeats the symmetric key flow using GetPrivateKey, with
                // true passed to AddKey.
                CreatorObjectType = 1;
                if (!(RequestOperation.RegisteredObject is TElKMIPPrivateKeyObject))
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Object type does not match type of cryptographic object provided", RequestOperation.UniqueID, null);
                    return;
                }
                try
                {
                    KeyMaterial = TElKMIPUtils.GetPrivateKey(RequestOperation.RegisteredObject as TElKMIPPrivateKeyObject);
                }
                catch (Exception E)
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, E.Message, RequestOperation.UniqueID, null);
                    return;
                }
                try
                {
                    HandledByClient = false;
                    DoBeforeAddKey(KeyMaterial, ref ObjectGroup, ref HandledByClient);
                    if (HandledByClient)
                    {
                        OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
                        return;
                    }
                    try
                    {
                        NewObjectID = FStorage.AddKey(KeyMaterial, true, SBUtils.__Global.BytesOfString(ObjectGroup));
                        if (NewObjectID >= 0)
                        {
                            ObjectGroup = SBUtils.__Global.StringOfBytes(this.FStorage[NewObjectID].KeyID);
                            if (SBDateUtils.__Global.IsEmptyDateTime(ActivationDate))
                                ActivationDate = CurTime;
                        }
                        else
                        {
                            OperationStatus = 10;
                            NewMessage = "Error saving data";
                        }
                    }
                    catch (Exception E)
                    {
                        OperationStatus = 10;
                        NewMessage = E.Message;
                    }
                    finally
                    {
                        Max = OperationStatus;
                        DoAfterAddKey(ref ObjectGroup, ref UniqueID, ref Max);
                        if (OperationStatus != 0)
                        {
                            if (Max != 0)
                                OperationStatus = FailureResponse(RequestOperation.Operation, Max, NewMessage, RequestOperation.UniqueID, null);
                            else
                                FailureResponse(RequestOperation.Operation, OperationStatus, NewMessage, RequestOperation.UniqueID, null);
                        }
                        else if (Max != 0)
                            OperationStatus = BaseFailureResponse(RequestOperation.Operation, Max, RequestOperation.UniqueID);
                    }
                }
                finally
                {
                    object TempObject2 = KeyMaterial;
                    SBUtils.__Global.FreeAndNil(ref TempObject2);
                    KeyMaterial = (SBCustomCrypto.TElKeyMaterial)TempObject2;
                }
            }
            else if (ObjectType == 3)
            {
                // The public key branch repeats the same flow using GetPublicKey, with false
                // passed to AddKey.
                CreatorObjectType = 1;
                if (!(RequestOperation.RegisteredObject is TElKMIPPublicKeyObject))
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Object type does not match type of cryptographic object provided", RequestOperation.UniqueID, null);
                    return;
                }
                try
                {
                    KeyMaterial = TElKMIPUtils.GetPublicKey(RequestOperation.RegisteredObject as TElKMIPPublicKeyObject);
                }
                catch (Exception E)
                {
                    OperationStatus = FailureResponse(RequestOperation.Operation, 7, E.Message, RequestOperation.UniqueID, null);
                    return;
                }
                try
                {
                    HandledByClient = false;
                    DoBeforeAddKey(KeyMaterial, ref ObjectGroup, ref HandledByClient);
                    if (HandledByClient)
                    {
                        OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
                        return;
                    }
                    try
                    {
                        NewObjectID = FStorage.AddKey(KeyMaterial, false, SBUtils.__Global.BytesOfString(ObjectGroup));
                        if (NewObjectID >= 0)
                        {
                            ObjectGroup = SBUtils.__Global.StringOfBytes(this.FStorage[NewObjectID].KeyID);
                            if (SBDateUtils.__Global.IsEmptyDateTime(ActivationDate))
                                ActivationDate = CurTime;
                        }
                        else
                        {
                            OperationStatus = 10;
                            NewMessage = "Error saving data";
                        }
                    }
                    catch (Exception E)
                    {
                        OperationStatus = 10;
                        NewMessage = E.Message;
                    }
                    finally
                    {
                        Max = OperationStatus;
                        DoAfterAddKey(ref ObjectGroup, ref UniqueID, ref Max);
                        if (OperationStatus != 0)
                        {
                            if (Max != 0)
                                OperationStatus = FailureResponse(RequestOperation.Operation, Max, NewMessage, RequestOperation.UniqueID, null);
                            else
                                FailureResponse(RequestOperation.Operation, OperationStatus, NewMessage, RequestOperation.UniqueID, null);
                        }
                        else if (Max != 0)
                            OperationStatus = BaseFailureResponse(RequestOperation.Operation, Max, RequestOperation.UniqueID);
                    }
                }
                finally
                {
                    object TempObject3 = KeyMaterial;
                    SBUtils.__Global.FreeAndNil(ref TempObject3);
                    KeyMaterial = (SBCustomCrypto.TElKeyMaterial)TempObject3;
                }
            }
            else if (ObjectType == 5)
            {
                // These type codes are recognised but not handled, and fail with status 5 before
                // anything is stored.
                OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
                return;
            }
            else if (ObjectType == 7)
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
                return;
            }
            else if (ObjectType == 8)
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
                return;
            }
            else if (ObjectType == 9)
            {
                OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
                return;
            }
            else
            {
                // Any type code not listed above falls here and fails with status 7.
                OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Illegal object type", RequestOperation.UniqueID, null);
                return;
            }
            // Reached only after a storage branch; CreatorObjectType and NewObjectID were set by
            // that branch. Template attributes are saved first and base attributes second, so the
            // base values for identifier, group, mask and dates are written last.
            if (OperationStatus == 0)
            {
                try
                {
                    SaveRequestAtributes(CreatorObjectType, NewObjectID, RequestOperation.TemplateAttribute);
                    SaveBaseObjectAttributes(CreatorObjectType, NewObjectID, UniqueID, ObjectGroup, MaskValue, CurTime, ActivationDate, DeactivationDate);
                    // The response is built from the full attribute set read back from storage,
                    // and that set is freed whether or not RegisterObject throws.
                    ObjectDataAttributes = GetAllObjectAttributes(CreatorObjectType, NewObjectID, null);
                    try
                    {
                        RegisterObject(0, UniqueID, ObjectDataAttributes, RequestOperation.UniqueID, null, null);
                    }
                    finally
                    {
                        object TempObject4 = ObjectDataAttributes;
                        SBUtils.__Global.FreeAndNil(ref TempObject4);
                        ObjectDataAttributes = (SBKMIPAttributes.TElKMIPTemplateAttribute)TempObject4;
                    }
                }
                catch (Exception)
                {
                    // On an exception while saving, the stored object is removed from the store
                    // its CreatorObjectType names: Remove for certificates and RemoveKey for keys.
                    // The request then fails with status 256.
                    if (NewObjectID >= 0)
                    {
                        switch (CreatorObjectType)
                        {
                            case 0:
                                FStorage.Remove(NewObjectID);
                                break;
                            case 1:
                                FStorage.RemoveKey(NewObjectID);
                                break;
                        }
                    }
                    OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Error saving data", RequestOperation.UniqueID, null);
                }
            }
        }

	}  /* class TElKMIPBuiltInServer */
}  /* namespace */
