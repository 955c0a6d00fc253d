/*
 * Converts KMIP batch item responses between typed fields and a TElKMIPNode tree, for a
 * failure-only response and for the Create, Create Key Pair, Certify and Register operations. The
 * four operation classes share one shape. The constructor fixes the operation code and result
 * status and creates the owned template attribute objects. IsSet decides whether the item is
 * complete, and SaveToNode refuses incomplete items, lets the base class write the header, then
 * appends a Response Payload node unless the status is operation failed. LoadFromNode checks the
 * Batch Item tag, clears state, lets the base class parse the header and find the payload, then
 * walks the payload's children by tag. Parse problems go through ParsingError with LiberalMode and
 * the inherited FLoadResult and FLoadErrorMessage fields passed by reference.
 */
using System;
using SBKMIPCommon;
using SBKMIPAttributes;
using SBKMIPConstants;
using SBCustomCertStorage;
using SBUtils;
using SBConstants;
using SBX509;
using SBBufferUtils;
using SBKMIPEncodingCommon;

namespace SBKMIPOperations
{
    /// <summary>
    /// Batch item that carries only a failure: operation code 0, status operation failed, a result
    /// reason, an optional message and no payload.
    /// </summary>
    public class TElKMIPMessageFailedResponse : TElKMIPResponseBatchItem
	{
        /// <summary>
        /// ResultMessage defaults to an empty string and UniqueID to null. The reason goes through
        /// SetResultReason, while the message is stored straight into FResultMessage.
        /// </summary>
        public TElKMIPMessageFailedResponse(int ResultReason, string ResultMessage = "", byte[] UniqueID = null)
            : 
            base(0, TSBKMIPResultStatus.rsOperationFailed, UniqueID)
        {
            this.SetResultReason(ResultReason);
            FResultMessage = ResultMessage;
        }

        /// <summary>
        /// Parses the common batch item header only. The value BaseLoadFromNode returns is
        /// discarded, so a payload node, if present, is not read.
        /// </summary>
        public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
        {
            // A node with another tag is reported as Wrong Tag Name. The item's fields stay as
            // they were, because Clear runs only inside this branch.
            if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                // Clearing first keeps values from an earlier load from leaking into this one.
                this.Clear();

                this.BaseLoadFromNode(ANode, LiberalMode);

                // Completeness here depends only on the inherited IsSet, since this class adds no
                // fields of its own.
                if (!this.IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }
	}

    /// <summary>
    /// Create response. A successful result carries the new object's type, its unique identifier
    /// and, optionally, a template attribute.
    /// </summary>
    public class TElKMIPCreateResponse : TElKMIPResponseBatchItem
    {

        /// <summary>
        /// Enumeration value of the object type. 0 stands for unset, and IsSet treats it as missing
        /// unless the status is operation failed.
        /// </summary>
        protected internal int FObjectType;

        /// <summary>
        /// Unique identifier from the payload. An empty string stands for unset.
        /// </summary>
        protected internal string FUniqueIdentifier;

        /// <summary>
        /// Owned by this item: created in the constructor, cleared and refilled in place by Clear,
        /// LoadFromNode and Assign, and released in Destroy.
        /// </summary>
        protected internal TElKMIPTemplateAttribute FTemplateAttribute;
        /// <summary>
        /// Accepts only the nine listed object types. Any other value throws EElKMIPError and
        /// leaves FObjectType unchanged. Both the ObjectType setter and the four-argument
        /// constructor go through here.
        /// </summary>
        protected internal void SetObjectType(int Value)
        {
            switch (Value)
            {
                case TSBKMIPObjectType.otCertificate :
                case TSBKMIPObjectType.otSymmetricKey :
                case TSBKMIPObjectType.otPublicKey :
                case TSBKMIPObjectType.otPrivateKey :
                case TSBKMIPObjectType.otSplitKey :
                case TSBKMIPObjectType.otTemplate :
                case TSBKMIPObjectType.otSecretData :
                case TSBKMIPObjectType.otOpaqueObject :
                case TSBKMIPObjectType.otPGPKey :
                    FObjectType = Value;
                    break;
                default :
                    throw new EElKMIPError("Unknown Object Type");
            }
        }
        /// <summary>
        /// Returns to the same empty state the constructor creates. It keeps the same template
        /// attribute instance and clears its content rather than replacing it.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            FObjectType = 0;
            FUniqueIdentifier = "";
            FTemplateAttribute.Clear();
        }
        /// <summary>
        /// Leaves object type 0 and an empty identifier. For any status other than operation
        /// failed, the item therefore fails IsSet until both are assigned.
        /// </summary>
        public TElKMIPCreateResponse(int ResultStatus, byte[] UniqueID = null)
            : base(TSBKMIPOperation.OperationCreate, ResultStatus, UniqueID)
        {
            FTemplateAttribute = new TElKMIPTemplateAttribute();
            FObjectType = 0;
            FUniqueIdentifier = "";
        }
        /// <summary>
        /// Chaining to the two-argument constructor creates the template attribute first. An
        /// unlisted ObjectType then throws from SetObjectType partway through construction.
        /// </summary>
        public TElKMIPCreateResponse(int ResultStatus, int ObjectType, string UniqueIdentifier, byte[] UniqueID = null)
            : 
            this(ResultStatus, UniqueID)
        {
            this.SetObjectType(ObjectType);
            FUniqueIdentifier = UniqueIdentifier;
        }
        /// <summary>
        /// FreeAndNil takes a ref object, and C# cannot pass a field of another type as ref object.
        /// The field therefore goes through a local and is cast back before the base class is
        /// destroyed.
        /// </summary>
        public override void Destroy()
        {
            object Obj = FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FTemplateAttribute = (TElKMIPTemplateAttribute)Obj;
            base.Destroy();
        }

        /// <summary>
        /// A failed status needs no payload, so only the base check applies. Otherwise the type
        /// must be above 0 and the identifier non-empty. Example: operation failed with type 0 and
        /// an empty identifier passes whenever the base check does, but a success status with a
        /// type and an empty identifier does not.
        /// </summary>
        public override bool IsSet()
        {
            bool Result = base.IsSet() && ((FResultStatus == TSBKMIPResultStatus.rsOperationFailed) || ((FObjectType > 0 && FUniqueIdentifier != "")));
            return Result;
        }
        /// <summary>
        /// The base class adds its header nodes to ANode before the Response Payload node is
        /// appended. Inside the payload, the object type comes before the identifier, and the
        /// optional template attribute comes last.
        /// </summary>
        public override void SaveToNode(TElKMIPNode ANode)
        {
            // Throwing here stops a success response from being written without its required
            // payload fields.
            if (!this.IsSet())
            {
                throw new EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);

            // With a failed status no payload node is written, even if the typed fields hold
            // values.
            if (FResultStatus != TSBKMIPResultStatus.rsOperationFailed)
            {
                // AddChildNode returns the new child's index, and that index is used to reach the
                // payload for every later child.
                int ResponsePayload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));

                ANode[ResponsePayload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE, TSBKMIPTTLVType.ttEnumeration, FObjectType, null));

                ANode[ResponsePayload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, TSBKMIPTTLVType.ttTextString, FUniqueIdentifier));

                if (FTemplateAttribute.IsSet())
                {
                    // AddChildNode(null) adds a child slot, and the node at the returned index is
                    // handed to the template attribute's SaveToNode with the default attribute
                    // type. An empty template attribute is left out entirely.
                    FTemplateAttribute.SaveToNode(ANode[ResponsePayload][ANode[ResponsePayload].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
                }
            }
        }
        /// <summary>
        /// The Found flags serve only to detect a tag that appears twice in the payload. The fields
        /// themselves are filled in child order.
        /// </summary>
        public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
        {
            int i = 0;
            bool ObjectTypeFound = false;
            bool UniqueIdentifierFound = false;
            bool TemplateAttributeFound = false;
            
            if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                this.Clear();

                // The returned value is used as an index into ANode's children. A negative value
                // skips the payload loop and leaves the cleared fields, so a non-failed status
                // then fails the IsSet check below.
                int ResponsePayloadIndex = this.BaseLoadFromNode(ANode, LiberalMode);
                if (ResponsePayloadIndex > -1)
                {
                    TElKMIPNode ResponsePayload = ANode[ResponsePayloadIndex];

                    for (i = 0; i <= ResponsePayload.ChildNodesCount - 1; i++)
                    {
                        if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE))
                        {
                            // A repeat is reported, and if ParsingError returns, the later value
                            // still overwrites the earlier one below.
                            if (ObjectTypeFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                ObjectTypeFound = true;
                            }

                            // The value is stored before the switch checks it. If the error below
                            // is only recorded, an unlisted type remains in FObjectType.
                            FObjectType = ResponsePayload[i].ValueAsInteger;

                            // Holds the same nine types as SetObjectType. Unlike SetObjectType, an
                            // unlisted one is reported as laeItemNotFound through ParsingError
                            // instead of being thrown directly.
                            switch (FObjectType)
                            {
                                case TSBKMIPObjectType.otCertificate :
                                case TSBKMIPObjectType.otSymmetricKey :
                                case TSBKMIPObjectType.otPublicKey :
                                case TSBKMIPObjectType.otPrivateKey :
                                case TSBKMIPObjectType.otSplitKey :
                                case TSBKMIPObjectType.otTemplate :
                                case TSBKMIPObjectType.otSecretData :
                                case TSBKMIPObjectType.otOpaqueObject :
                                case TSBKMIPObjectType.otPGPKey :
                                        break;
                                default :
                                    {
                                        SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeItemNotFound, "Unknown Object Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                                        break;
                                    }
                            }
                        }
                        else if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                        {
                            if (UniqueIdentifierFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                UniqueIdentifierFound = true;
                            }

                            // Read as text with no check for emptiness. An empty value leaves the
                            // item unset for a non-failed status.
                            FUniqueIdentifier = ResponsePayload[i].ValueAsString;
                        }
                        else if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
                        {
                            if (TemplateAttributeFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                TemplateAttributeFound = true;
                            }

                            // Any exception from the template attribute parser is caught and
                            // turned into an Invalid Attribute parse error. It is then handled
                            // under the same LiberalMode rules as the other errors.
                            try
                            {
                                FTemplateAttribute.LoadFromNode(ResponsePayload[i]);
                            }
                            catch (Exception)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else
                        {
                            // Tags other than object type, unique identifier and template
                            // attribute are reported as unknown fields. Their content is not read.
                            SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }

                // Runs after every child has been read. A success response that lacks the type or
                // the identifier is therefore reported even when each child parsed without error.
                if (!this.IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                // Only the tag is checked on this path. The item is not cleared, so earlier field
                // values remain.
                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }
        /// <summary>
        /// Source must be a TElKMIPCreateResponse. Any other type, and null, fail the is test and
        /// throw before anything is copied.
        /// </summary>
        public override void Assign(TElKMIPResponseBatchItem Source)
        {
            if (!(Source is TElKMIPCreateResponse))
            {
                throw new EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);

            // Copies the source's value straight into the field without passing through
            // SetObjectType.
            FObjectType = (Source as TElKMIPCreateResponse).ObjectType;
            FUniqueIdentifier = (Source as TElKMIPCreateResponse).UniqueIdentifier;

            // The owned template attribute is filled from the source's through Assign instead of
            // taking the source's instance, so each item keeps its own object.
            FTemplateAttribute.Assign((Source as TElKMIPCreateResponse).TemplateAttribute);
        }

        /// <summary>
        /// The setter validates through SetObjectType, and the getter returns 0 while the type is
        /// unset.
        /// </summary>
        public int ObjectType
        {
            get { return FObjectType; }
            set { this.SetObjectType(value); }
        }

        /// <summary>
        /// No validation. An empty string counts as unset in IsSet.
        /// </summary>
        public string UniqueIdentifier
        {
            get { return FUniqueIdentifier; }
            set { FUniqueIdentifier = value; }
        }

        /// <summary>
        /// Read-only reference to the owned object that callers fill in place. SaveToNode writes it
        /// only when its own IsSet is true.
        /// </summary>
        public TElKMIPTemplateAttribute TemplateAttribute
        {
            get { return FTemplateAttribute; }
        }
    }

    /// <summary>
    /// Create Key Pair response. A successful result carries the unique identifiers of the new
    /// private and public keys and an optional template attribute for each.
    /// </summary>
    public class TElKMIPCreateKeyPairResponse : TElKMIPResponseBatchItem
    {

        /// <summary>
        /// Must be non-empty, together with the public key identifier, for a non-failed status to
        /// count as set.
        /// </summary>
        protected internal string FPrivateKeyUniqueIdentifier;

        protected internal string FPublicKeyUniqueIdentifier;

        /// <summary>
        /// Separate owned template attributes for the private and public key, each created in the
        /// constructor and released in Destroy.
        /// </summary>
        protected internal TElKMIPTemplateAttribute FPrivateKeyTemplateAttribute;

        protected internal TElKMIPTemplateAttribute FPublicKeyTemplateAttribute;
        /// <summary>
        /// Empties both identifiers and clears both template attributes in place, keeping the
        /// instances the constructor created.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            FPrivateKeyUniqueIdentifier = "";
            FPublicKeyUniqueIdentifier = "";
            FPrivateKeyTemplateAttribute.Clear();
            FPublicKeyTemplateAttribute.Clear();
        }
        /// <summary>
        /// Both identifiers default to empty strings. A success response built without them
        /// therefore fails IsSet until both properties are assigned.
        /// </summary>
        public TElKMIPCreateKeyPairResponse(int ResultStatus, string PrivateKeyUniqueIdentifier = "", string PublicKeyUniqueIdentifier = "", byte[] UniqueID = null)
            : 
            base(TSBKMIPOperation.OperationCreateKeyPair, ResultStatus, UniqueID)
        {
            FPrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier;
            FPublicKeyUniqueIdentifier = PublicKeyUniqueIdentifier;

            FPrivateKeyTemplateAttribute = new TElKMIPTemplateAttribute();
            FPublicKeyTemplateAttribute = new TElKMIPTemplateAttribute();
        }
        /// <summary>
        /// Uses the same ref object round trip as the Create response, once per template attribute,
        /// before the base class is destroyed.
        /// </summary>
        public override void Destroy()
        {
            object PrivateObj = FPrivateKeyTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref PrivateObj);
            FPrivateKeyTemplateAttribute = (TElKMIPTemplateAttribute)PrivateObj;
            
            object PublicObj = FPublicKeyTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref PublicObj);
            FPublicKeyTemplateAttribute = (TElKMIPTemplateAttribute)PublicObj;
            
            base.Destroy();
        }

        /// <summary>
        /// Reads the identifiers through their properties, which return the fields directly.
        /// Example: a success status with a private identifier and an empty public one is not set.
        /// </summary>
        public override bool IsSet()
        {
            bool Result = base.IsSet() && ((FResultStatus == TSBKMIPResultStatus.rsOperationFailed) || ((PrivateKeyUniqueIdentifier != "" && PublicKeyUniqueIdentifier != "")));
            return Result;
        }
        /// <summary>
        /// Payload order is private identifier, public identifier, then each non-empty template
        /// attribute. The private one is saved with tatPrivate and the public one with tatPublic.
        /// </summary>
        public override void SaveToNode(TElKMIPNode ANode)
        {
            if (!this.IsSet())
            {
                throw new EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);

            if (FResultStatus != TSBKMIPResultStatus.rsOperationFailed)
            {
                int ResponsePayload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));

                ANode[ResponsePayload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER, TSBKMIPTTLVType.ttTextString, FPrivateKeyUniqueIdentifier));

                ANode[ResponsePayload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER, TSBKMIPTTLVType.ttTextString, FPublicKeyUniqueIdentifier));

                if (FPrivateKeyTemplateAttribute.IsSet())
                {
                    // The child slot comes from AddChildNode(null), and the template attribute
                    // writes itself into the node at the returned index.
                    FPrivateKeyTemplateAttribute.SaveToNode(ANode[ResponsePayload][ANode[ResponsePayload].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatPrivate);
                }

                if (FPublicKeyTemplateAttribute.IsSet())
                {
                    FPublicKeyTemplateAttribute.SaveToNode(ANode[ResponsePayload][ANode[ResponsePayload].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatPublic);
                }
            }
        }
        /// <summary>
        /// Follows the same walk as the Create response over four expected tags. Each tag has its
        /// own Found flag for duplicate detection.
        /// </summary>
        public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
        {
            int i = 0;
            bool PrivateKeyIdentifierFound = false;
            bool PublicKeyIdentifierFound = false;
            bool PrivateKeyTemplateAttributeFound = false;
            bool PublicKeyTemplateAttributeFound = false;
            
            if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                this.Clear();

                // A negative index skips the payload loop. For a non-failed status, the cleared
                // identifiers then make the IsSet check below fail.
                int ResponsePayloadIndex = this.BaseLoadFromNode(ANode);
                if (ResponsePayloadIndex > -1)
                {
                    TElKMIPNode ResponsePayload = ANode[ResponsePayloadIndex];

                    for (i = 0; i <= ResponsePayload.ChildNodesCount - 1; i++)
                    {
                        if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER))
                        {
                            if (PrivateKeyIdentifierFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                PrivateKeyIdentifierFound = true;
                            }

                            // On a repeated tag the last value read wins once ParsingError has
                            // returned.
                            FPrivateKeyUniqueIdentifier = ResponsePayload[i].ValueAsString;
                        }
                        else if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER))
                        {
                            if (PublicKeyIdentifierFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                PublicKeyIdentifierFound = true;
                            }

                            FPublicKeyUniqueIdentifier = ResponsePayload[i].ValueAsString;
                        }
                        else if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE))
                        {
                            if (PrivateKeyTemplateAttributeFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                PrivateKeyTemplateAttributeFound = true;
                            }

                            // An exception from the private key template parser becomes an Invalid
                            // Attribute parse error instead of leaving this method.
                            try
                            {
                                FPrivateKeyTemplateAttribute.LoadFromNode(ResponsePayload[i]);
                            }
                            catch (Exception)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
                        {
                            if (PublicKeyTemplateAttributeFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                PublicKeyTemplateAttributeFound = true;
                            }

                            // The public key template follows the same rule: an exception from its
                            // parser becomes an Invalid Attribute parse error.
                            try
                            {
                                FPublicKeyTemplateAttribute.LoadFromNode(ResponsePayload[i]);
                            }
                            catch (Exception)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else
                        {
                            // Any tag outside the four expected ones is reported as an unknown
                            // field, and its content is not read.
                            SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }

                // Checks that both identifiers arrived when the status is not operation failed.
                if (!this.IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }
        /// <summary>
        /// Source must be a TElKMIPCreateKeyPairResponse. Other types and null throw before any
        /// field is copied.
        /// </summary>
        public override void Assign(TElKMIPResponseBatchItem Source)
        {
            if (!(Source is TElKMIPCreateKeyPairResponse))
            {
                throw new EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);

            FPrivateKeyUniqueIdentifier = (Source as TElKMIPCreateKeyPairResponse).PrivateKeyUniqueIdentifier;
            FPublicKeyUniqueIdentifier = (Source as TElKMIPCreateKeyPairResponse).PublicKeyUniqueIdentifier;

            // Both owned template attributes are filled from the source's through Assign. The
            // instances held by this item are not replaced.
            FPrivateKeyTemplateAttribute.Assign((Source as TElKMIPCreateKeyPairResponse).PrivateKeyTemplateAttribute);
            FPublicKeyTemplateAttribute.Assign((Source as TElKMIPCreateKeyPairResponse).PublicKeyTemplateAttribute);
        }

        public string PrivateKeyUniqueIdentifier
        {
            get { return FPrivateKeyUniqueIdentifier; }
            set { FPrivateKeyUniqueIdentifier = value; }
        }

        public string PublicKeyUniqueIdentifier
        {
            get { return FPublicKeyUniqueIdentifier; }
            set { FPublicKeyUniqueIdentifier = value; }
        }

        /// <summary>
        /// Read-only reference to the owned private key template. SaveToNode includes it only when
        /// its IsSet is true.
        /// </summary>
        public TElKMIPTemplateAttribute PrivateKeyTemplateAttribute
        {
            get { return FPrivateKeyTemplateAttribute; }
        }

        /// <summary>
        /// Read-only reference to the owned public key template, written with tatPublic when it is
        /// set.
        /// </summary>
        public TElKMIPTemplateAttribute PublicKeyTemplateAttribute
        {
            get { return FPublicKeyTemplateAttribute; }
        }
    }

    /// <summary>
    /// Certify response. A successful result carries a unique identifier and an optional template
    /// attribute.
    /// </summary>
    public class TElKMIPCertifyResponse : TElKMIPResponseBatchItem
    {

        /// <summary>
        /// Empty means unset. This is the only field IsSet requires for a non-failed status.
        /// </summary>
        protected internal string FUniqueIdentifier;

        /// <summary>
        /// Owned template attribute, created in the constructor and released in Destroy.
        /// </summary>
        protected internal TElKMIPTemplateAttribute FTemplateAttribute;
        protected internal override void Clear()
        {
            base.Clear();
            FUniqueIdentifier = "";
            FTemplateAttribute.Clear();
        }
        /// <summary>
        /// The identifier defaults to an empty string, so a success response built without one
        /// stays incomplete.
        /// </summary>
        public TElKMIPCertifyResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null)
            : 
            base(TSBKMIPOperation.OperationCertify, ResultStatus, UniqueID)
        {
            FUniqueIdentifier = UniqueIdentifier;
            FTemplateAttribute = new TElKMIPTemplateAttribute();
        }
        /// <summary>
        /// Same ref object round trip through FreeAndNil as in the other responses, before the base
        /// class is destroyed.
        /// </summary>
        public override void Destroy()
        {
            object Obj = FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FTemplateAttribute = (TElKMIPTemplateAttribute)Obj;
            base.Destroy();
        }

        /// <summary>
        /// Example: a success status with an empty UniqueIdentifier is not set, while operation
        /// failed needs only the base check.
        /// </summary>
        public override bool IsSet()
        {
            bool Result = base.IsSet() && ((FResultStatus == TSBKMIPResultStatus.rsOperationFailed) || ((FUniqueIdentifier != "")));
            return Result;
        }
        /// <summary>
        /// Writes the identifier, then the optional template attribute with the default type,
        /// inside a Response Payload node. Both are skipped for a failed status.
        /// </summary>
        public override void SaveToNode(TElKMIPNode ANode)
        {
            if (!this.IsSet())
            {
                throw new EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);

            if (FResultStatus != TSBKMIPResultStatus.rsOperationFailed)
            {

                int ResponsePayload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));

                ANode[ResponsePayload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, TSBKMIPTTLVType.ttTextString, FUniqueIdentifier));

                if (FTemplateAttribute.IsSet())
                {
                    FTemplateAttribute.SaveToNode(ANode[ResponsePayload][ANode[ResponsePayload].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
                }

            }
        }
        /// <summary>
        /// Walks the payload for only the identifier and template attribute tags. Anything else is
        /// reported as an unknown field.
        /// </summary>
        public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
        {
            int i = 0;
            bool UniqueIdentifierFound = false;
            bool TemplateAttributeFound = false;
            
            if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                this.Clear();

                // A negative payload index skips the loop, leaving the cleared identifier for the
                // IsSet check below.
                int ResponsePayloadIndex = this.BaseLoadFromNode(ANode);
                if (ResponsePayloadIndex > -1)
                {
                    TElKMIPNode ResponsePayload = ANode[ResponsePayloadIndex];

                    for (i = 0; i <= ResponsePayload.ChildNodesCount - 1; i++)
                    {
                        if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                        {
                            if (UniqueIdentifierFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                UniqueIdentifierFound = true;
                            }

                            FUniqueIdentifier = ResponsePayload[i].ValueAsString;
                        }
                        else if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
                        {
                            if (TemplateAttributeFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                TemplateAttributeFound = true;
                            }

                            // An exception from the template attribute parser is turned into an
                            // Invalid Attribute parse error.
                            try
                            {
                                FTemplateAttribute.LoadFromNode(ResponsePayload[i]);
                            }
                            catch (Exception)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else
                        {
                            SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }

                // A success response without an identifier is reported here even if each child
                // parsed.
                if (!this.IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }
        /// <summary>
        /// Source must be a TElKMIPCertifyResponse. Other types and null throw before copying.
        /// </summary>
        public override void Assign(TElKMIPResponseBatchItem Source)
        {
            if (!(Source is TElKMIPCertifyResponse))
            {
                throw new EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);

            FUniqueIdentifier = (Source as TElKMIPCertifyResponse).UniqueIdentifier;

            // Copies into the item's own template attribute rather than sharing the source's
            // instance.
            FTemplateAttribute.Assign((Source as TElKMIPCertifyResponse).TemplateAttribute);
        }

        public string UniqueIdentifier
        {
            get { return FUniqueIdentifier; }
            set { FUniqueIdentifier = value; }
        }

        public TElKMIPTemplateAttribute TemplateAttribute
        {
            get { return FTemplateAttribute; }
        }
    }

    /// <summary>
    /// Register response, with the same payload layout as the Certify response (an identifier plus
    /// an optional template attribute) under the Register operation code.
    /// </summary>
    public class TElKMIPRegisterResponse : TElKMIPResponseBatchItem
    {

        /// <summary>
        /// Empty means unset and makes IsSet fail for any status other than operation failed.
        /// </summary>
        protected internal string FUniqueIdentifier;

        protected internal TElKMIPTemplateAttribute FTemplateAttribute;
        protected internal override void Clear()
        {
            base.Clear();
            FUniqueIdentifier = "";
            FTemplateAttribute.Clear();
        }
        /// <summary>
        /// The identifier defaults to an empty string, and the template attribute is created here
        /// and owned until Destroy.
        /// </summary>
        public TElKMIPRegisterResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null)
            : 
            base(TSBKMIPOperation.OperationRegister, ResultStatus, UniqueID)
        {
            FUniqueIdentifier = UniqueIdentifier;
            FTemplateAttribute = new TElKMIPTemplateAttribute();
        }
        /// <summary>
        /// Releases the owned template attribute through a local object variable, because
        /// FreeAndNil needs ref object, then destroys the base class.
        /// </summary>
        public override void Destroy()
        {
            object Obj = FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FTemplateAttribute = (TElKMIPTemplateAttribute)Obj;
            base.Destroy();
        }

        /// <summary>
        /// Only the identifier is required beyond the base check, and only when the status is not
        /// operation failed.
        /// </summary>
        public override bool IsSet()
        {
            bool Result = base.IsSet() && ((FResultStatus == TSBKMIPResultStatus.rsOperationFailed) || ((FUniqueIdentifier != "")));
            return Result;
        }
        /// <summary>
        /// Throws for an incomplete item before anything is added to ANode. The payload is written
        /// only for a non-failed status.
        /// </summary>
        public override void SaveToNode(TElKMIPNode ANode)
        {
            if (!this.IsSet())
            {
                throw new EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);

            if (FResultStatus != TSBKMIPResultStatus.rsOperationFailed)
            {

                int ResponsePayload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));

                ANode[ResponsePayload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, TSBKMIPTTLVType.ttTextString, FUniqueIdentifier));

                if (FTemplateAttribute.IsSet())
                {
                    FTemplateAttribute.SaveToNode(ANode[ResponsePayload][ANode[ResponsePayload].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
                }

            }
        }
        /// <summary>
        /// Reads the identifier and optional template attribute from the payload. Repeated or
        /// unknown tags are reported through ParsingError.
        /// </summary>
        public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
        {
            int i = 0;
            bool UniqueIdentifierFound = false;
            bool TemplateAttributeFound = false;
            
            if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                this.Clear();

                // A negative payload index leaves the fields cleared, so the IsSet check decides
                // the outcome.
                int ResponsePayloadIndex = this.BaseLoadFromNode(ANode);
                if (ResponsePayloadIndex > -1)
                {
                    TElKMIPNode ResponsePayload = ANode[ResponsePayloadIndex];

                    for (i = 0; i <= ResponsePayload.ChildNodesCount - 1; i++)
                    {
                        if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                        {
                            if (UniqueIdentifierFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                UniqueIdentifierFound = true;
                            }

                            FUniqueIdentifier = ResponsePayload[i].ValueAsString;
                        }
                        else if (SBBufferUtils.__Global.CompareContent(ResponsePayload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
                        {
                            if (TemplateAttributeFound)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                TemplateAttributeFound = true;
                            }

                            try
                            {
                                // Parser exceptions from the template attribute are caught here
                                // and reported as Invalid Attribute.
                                FTemplateAttribute.LoadFromNode(ResponsePayload[i]);
                            }
                            catch (Exception)
                            {
                                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else
                        {
                            SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }

                // Runs after the loop, so a missing identifier on a success response is always
                // reported here.
                if (!this.IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }
        /// <summary>
        /// Source must be a TElKMIPRegisterResponse. Other types and null throw before anything is
        /// copied.
        /// </summary>
        public override void Assign(TElKMIPResponseBatchItem Source)
        {
            if (!(Source is TElKMIPRegisterResponse))
            {
                throw new EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);

            FUniqueIdentifier = (Source as TElKMIPRegisterResponse).UniqueIdentifier;

            // Fills the owned template attribute from the source's through Assign, keeping this
            // item's own instance.
            FTemplateAttribute.Assign((Source as TElKMIPRegisterResponse).TemplateAttribute);
        }

        /// <summary>
        /// No validation. An empty string counts as unset in IsSet.
        /// </summary>
        public string UniqueIdentifier
        {
            get { return FUniqueIdentifier; }
            set { FUniqueIdentifier = value; }
        }

        /// <summary>
        /// Read-only reference to the owned object. SaveToNode writes it only when its IsSet is
        /// true.
        /// </summary>
        public TElKMIPTemplateAttribute TemplateAttribute
        {
            get { return FTemplateAttribute; }
        }
    }

}
