/*
 * Represents the request batch item for a KMIP Encrypt operation, built and serialised the same
 * way as the decrypt request. It stores the target object's identifier, an optional cryptographic
 * parameters object, the data to encrypt, an IV/counter/nonce, a correlation value and two
 * sequence indicators. Setters and Assign pass byte arrays through CloneArray and give the request
 * its own parameters object, which Clear and Destroy release. SaveToNode emits the base header and
 * then a Request Payload holding only the non-empty or true fields. LoadFromNode clears the item
 * and rebuilds it from such a node, reporting problems through ParsingError.
 */
using SBKMIPEncodingCommon;
using static SBKMIPEncodingCommon.__Global;
using static SBBufferUtils.__Global;
using static SBUtils.__Global;
using SBKMIPCommon;
using static SBKMIPCommon.__Global;
using SBKMIPAttributes;
using System;
using SBKMIPConstants;

namespace SBKMIPOperations
{

    // Encrypt
    public class TElKMIPEncryptRequest : TElKMIPRequestBatchItem
    {
        /// Determines the object being encrypted. Specified by value of UniqueIdentifier attribute.
        /// Status: required
        protected internal string FUniqueIdentifier;

        /// Cryptographic Algorithm defines the encryption algorithm.
        /// Cryptographic Block Cipher Mode defines CBC, CTR etc.
        /// Others, depending on mode.
        /// Status: conditional, see Table 178
        protected internal TElKMIPCryptographicParameters FCryptographicParameters;

        /// Data to be encrypted.
        /// Status: required
        protected internal byte[] FData;

        /// Specific to particular encryption and modes (e.g., CTR).
        /// Status: conditional, see Table 178
        protected internal byte[] FIVCounterNonce;

        /// Specific to particular encryption and modes (e.g., XTS).
        /// Status: conditional, see Table 178
        protected internal byte[] FCorrelationValue;

        /// True if this request is the first in a sequence of similar calls.
        /// Status: optional
        protected internal bool FInitIndicator = false;

        /// True if this request is the last in a sequence of similar calls.
        /// Status: optional
        protected internal bool FFinalIndicator = false;

        /// <summary>
        /// Releases any parameters object held so far, then, for a non-null Value, creates a fresh
        /// instance and copies Value into it with Assign. The caller's object is therefore never
        /// stored, and null simply leaves the request without parameters of its own.
        /// </summary>
        protected internal void SetCryptographicParameters(TElKMIPCryptographicParameters Value)
        {
            if (FCryptographicParameters != null)
            {
                // The detour through an object local is needed because FreeAndNil takes its
                // argument by ref as object; the cast afterwards puts its result back into the
                // typed field.
                object parameters = FCryptographicParameters;
                FreeAndNil(ref parameters);
                FCryptographicParameters = (TElKMIPCryptographicParameters)parameters;
            }
            if (Value != null)
            {
                FCryptographicParameters = new TElKMIPCryptographicParameters();
                FCryptographicParameters.Assign(Value);
            }
        }

        /// <summary>
        /// Keeps what CloneArray returns instead of the caller's reference. The IV/counter/nonce
        /// and correlation value setters below work the same way.
        /// </summary>
        protected internal void SetData(byte[] Value)
        {
            FData = CloneArray(Value);
        }

        protected internal void SetIVCounterNonce(byte[] Value)
        {
            FIVCounterNonce = CloneArray(Value);
        }

        protected internal void SetCorrelationValue(byte[] Value)
        {
            FCorrelationValue = CloneArray(Value);
        }

        /// <summary>
        /// Empties every payload field after the base class has reset its own part. LoadFromNode
        /// relies on this so that fields missing from the incoming message do not keep values from
        /// earlier use.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            FUniqueIdentifier = "";
            FInitIndicator = false;
            FFinalIndicator = false;
            FData = EmptyArray();
            FIVCounterNonce = EmptyArray();
            FCorrelationValue = EmptyArray();
            if (FCryptographicParameters != null)
            {
                object parameters = FCryptographicParameters;
                FreeAndNil(ref parameters);
                FCryptographicParameters = (TElKMIPCryptographicParameters)parameters;
            }
        }

        /// <summary>
        /// The operation code passed to the base is the Encrypt one. UniqueID belongs to the base
        /// part, while UniqueIdentifier becomes the payload identifier. The defaults allow an empty
        /// item that LoadFromNode later fills.
        /// </summary>
        public TElKMIPEncryptRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base((int)BatchItemOperation.biEncrypt, UniqueID)
        {
            FCryptographicParameters = null;
            FData = EmptyArray();
            FIVCounterNonce = EmptyArray();
            FCorrelationValue = EmptyArray();
            FUniqueIdentifier = UniqueIdentifier;
        }

        /// <summary>
        /// The parameters object is released first, then the base class tears down its part.
        /// </summary>
        public override void Destroy()
        {
            if (FCryptographicParameters != null)
            {
                object parameters = FCryptographicParameters;
                FreeAndNil(ref parameters);
                FCryptographicParameters = (TElKMIPCryptographicParameters)parameters;
            }
            base.Destroy();
        }

        /// <summary>
        /// Defers entirely to the base class, so none of the encrypt payload fields take part in
        /// deciding whether SaveToNode may run.
        /// </summary>
        public override bool IsSet()
        {
            return base.IsSet();
        }

        /// <summary>
        /// Adds the base header to ANode and then a single Request Payload child. Its children
        /// follow a fixed order: identifier, parameters, data, IV/counter/nonce, correlation value,
        /// init indicator, final indicator. Each one appears only when the string is non-empty, the
        /// object non-null, the array longer than zero or the flag true. For instance, an
        /// identifier plus 32 bytes of Data with both flags false produces a payload with exactly
        /// two children.
        /// </summary>
        public override void SaveToNode(TElKMIPNode ANode)
        {
            // An item whose base part is not set raises an error here, before anything is added to
            // ANode.
            if (!IsSet())
                throw new EElKMIPError("Invalid Batch Item");
            base.SaveToNode(ANode);
            int requestPayloadIndex = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REQUEST_PAYLOAD));
            if (FUniqueIdentifier != "")
                ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, (int)EncodingType.etTextString, FUniqueIdentifier));
            if (FCryptographicParameters != null)
                FCryptographicParameters.SaveToNode(ANode[requestPayloadIndex][ANode[requestPayloadIndex].AddChildNode(null)], false);
            // A null array and an empty one give the same length of 0 here, so both are left out.
            // The IV/counter/nonce and the correlation value use the same guard.
            if ((FData != null ? FData.Length : 0) > 0)
                ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DATA, (int)EncodingType.etLongString, FData));
            if ((FIVCounterNonce != null ? FIVCounterNonce.Length : 0) > 0)
                ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_IVCOUNTERNONCE, (int)EncodingType.etLongString, FIVCounterNonce));
            if ((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)
                ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CORRELATION_VALUE, (int)EncodingType.etLongString, FCorrelationValue));
            // Only true is written. A saved false is simply missing, and Clear restores false when
            // such a payload is loaded.
            if (FInitIndicator != default)
                ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));
            if (FFinalIndicator != default)
                ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));
        }

        /// <summary>
        /// Rebuilds the request from a Batch Item node by walking the payload children and matching
        /// each on its tag. A tag seen twice is reported with code 3, and if ParsingError returns,
        /// the second value replaces the first. Unrecognised tags report code 2. A wrong outer tag,
        /// an absent payload or a result that fails IsSet reports code 5. Every call passes
        /// LiberalMode along.
        /// </summary>
        public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
        {
            int i;
            bool uniqueIdentifierIsSet = false;
            bool cryptographicParametersIsSet = false;
            bool dataIsSet = false;
            bool IVCounterNonceIsSet = false;
            bool correlationValueIsSet = false;
            bool initIndicatorIsSet = false;
            bool finalIndicatorIsSet = false;
            if (CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
            {
                // Clear comes before the base fields and the payload are read. Otherwise anything
                // missing from this message would keep an earlier value.
                Clear();
                // BaseLoadFromNode parses the header and returns the position of the Request
                // Payload child. An index below zero is treated as a missing payload in the else
                // branch.
                int requestPayloadIndex = BaseLoadFromNode(ANode, true);
                if (requestPayloadIndex > -1)
                {
                    TElKMIPNode requestPayload = ANode[requestPayloadIndex];
                    for (i = 0; i <= requestPayload.ChildNodesCount - 1; i++)
                    {
                        if (CompareContent(requestPayload[i].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                        {
                            if (uniqueIdentifierIsSet)
                                ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            else
                                uniqueIdentifierIsSet = true;
                            FUniqueIdentifier = requestPayload[i].ValueAsString;
                        }
                        else if (CompareContent(requestPayload[i].TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
                        {
                            if (cryptographicParametersIsSet)
                                ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            else
                                cryptographicParametersIsSet = true;
                            // Each parameters child is loaded into a newly created object. An
                            // exception during loading is caught, the object is released, and the
                            // failure turns into a code 5 parsing error.
                            FCryptographicParameters = new TElKMIPCryptographicParameters();
                            try
                            {
                                FCryptographicParameters.LoadFromNode(requestPayload[i], false);
                            }
                            catch (Exception)
                            {
                                object parameters = FCryptographicParameters;
                                FreeAndNil(ref parameters);
                                FCryptographicParameters = (TElKMIPCryptographicParameters)parameters;
                                ParsingError(5, "Invalid Cryptographic Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else if (CompareContent(requestPayload[i].TagName, SB_KMIP_TAG_DATA))
                        {
                            if (dataIsSet)
                                ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            else
                                dataIsSet = true;
                            FData = requestPayload[i].ValueAsByteArray;
                        }
                        else if (CompareContent(requestPayload[i].TagName, SB_KMIP_TAG_IVCOUNTERNONCE))
                        {
                            if (IVCounterNonceIsSet)
                                ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            else
                                IVCounterNonceIsSet = true;
                            FIVCounterNonce = requestPayload[i].ValueAsByteArray;
                        }
                        else if (CompareContent(requestPayload[i].TagName, SB_KMIP_TAG_CORRELATION_VALUE))
                        {
                            if (correlationValueIsSet)
                                ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            else
                                correlationValueIsSet = true;
                            FCorrelationValue = requestPayload[i].ValueAsByteArray;
                        }
                        else if (CompareContent(requestPayload[i].TagName, SB_KMIP_TAG_INIT_INDICATOR))
                        {
                            if (initIndicatorIsSet)
                                ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            else
                                initIndicatorIsSet = true;
                            FInitIndicator = requestPayload[i].ValueAsBoolean;
                        }
                        else if (CompareContent(requestPayload[i].TagName, SB_KMIP_TAG_FINAL_INDICATOR))
                        {
                            if (finalIndicatorIsSet)
                                ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            else
                                finalIndicatorIsSet = true;
                            FFinalIndicator = requestPayload[i].ValueAsBoolean;
                        }
                        else
                            ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                    }
                }
                else
                {
                    ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }

                // Runs once the whole payload has been read, so the verdict reflects the final
                // state. A missing payload can lead to code 5 being reported twice.
                if (!IsSet())
                    ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
            else
            {
                // The current values are left untouched when the node is not a Batch Item, because
                // Clear only runs inside the matching branch.
                ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }

        /// <summary>
        /// Only another encrypt request is accepted; anything else raises "Invalid type cast". The
        /// arrays are copied in through the Set methods and the parameters through
        /// SetCryptographicParameters, so nothing ends up shared with Source.
        /// </summary>
        public override void Assign(TElKMIPRequestBatchItem Source)
        {
            if (!(Source is TElKMIPEncryptRequest))
                throw new EElKMIPError("Invalid type cast");
            base.Assign(Source);
            FUniqueIdentifier = ((TElKMIPEncryptRequest)Source).UniqueIdentifier;
            SetData(((TElKMIPEncryptRequest)Source).Data);
            SetIVCounterNonce(((TElKMIPEncryptRequest)Source).IVCounterNonce);
            SetCorrelationValue(((TElKMIPEncryptRequest)Source).CorrelationValue);
            FInitIndicator = ((TElKMIPEncryptRequest)Source).InitIndicator;
            FFinalIndicator = ((TElKMIPEncryptRequest)Source).FinalIndicator;
            // When Source carries no parameters, this call just releases the ones held here.
            SetCryptographicParameters(((TElKMIPEncryptRequest)Source).CryptographicParameters);
        }

        public string UniqueIdentifier
        {
            get
            {
                return FUniqueIdentifier;
            }
            set
            {
                FUniqueIdentifier = value;
            }
        }

        /// <summary>
        /// The getter exposes the owned object directly, so edits through it change this request.
        /// Setting the property stores a new object filled from the given one.
        /// </summary>
        public TElKMIPCryptographicParameters CryptographicParameters
        {
            get
            {
                return FCryptographicParameters;
            }
            set
            {
                SetCryptographicParameters(value);
            }
        }

        /// <summary>
        /// The getter returns the stored array, so writing into it changes what SaveToNode later
        /// emits. The setter goes through SetData, and the IV/counter/nonce and correlation value
        /// properties follow the same pattern.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return FData;
            }
            set
            {
                SetData(value);
            }
        }

        public byte[] IVCounterNonce
        {
            get
            {
                return FIVCounterNonce;
            }
            set
            {
                SetIVCounterNonce(value);
            }
        }

        public byte[] CorrelationValue
        {
            get
            {
                return FCorrelationValue;
            }
            set
            {
                SetCorrelationValue(value);
            }
        }

        /// <summary>
        /// A plain flag. It reaches the saved payload only when true.
        /// </summary>
        public bool InitIndicator
        {
            get
            {
                return FInitIndicator;
            }
            set
            {
                FInitIndicator = value;
            }
        }

        public bool FinalIndicator
        {
            get
            {
                return FFinalIndicator;
            }
            set
            {
                FFinalIndicator = value;
            }
        }

    }
}
