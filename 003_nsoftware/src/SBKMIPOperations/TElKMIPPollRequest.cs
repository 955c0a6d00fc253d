/*
 * Represents the Poll request batch item, whose payload carries a single asynchronous correlation
 * value. IsSet requires that value to be non-empty on top of the base check. As a result,
 * SaveToNode throws for an item without one, and LoadFromNode reports code 5 when parsing leaves
 * it empty. The value goes through CloneArray on construction, assignment and the setter, while
 * the getter returns the stored array.
 */
using SBKMIPEncodingCommon;
using static SBKMIPEncodingCommon.__Global;
using static SBBufferUtils.__Global;
using static SBUtils.__Global;
using SBKMIPCommon;
using static SBKMIPCommon.__Global;
using SBKMIPConstants;

namespace SBKMIPOperations
{

    // Batch Item Templates

    // Poll batch item - Request
    // Requests that the server return any outstanding asynchronous Response Batch Items.
    // Status: required
    public class TElKMIPPollRequest : TElKMIPRequestBatchItem
    {
        /// Asynchronous Correlation Value to be included in all outstanding batch items under Multi-Batch processing.
        /// Status: optional (required for Multi-Batch processing)
        protected internal byte[] FAsyncCorrelationValue;

        protected internal void SetAsyncCorrelationValue(byte[] Value)
        {
            FAsyncCorrelationValue = CloneArray(Value);
        }

        protected internal override void Clear()
        {
            base.Clear();
            FAsyncCorrelationValue = EmptyArray();
        }

        public TElKMIPPollRequest(byte[] AsynchronousCorrelationValue = null, byte[] UniqueID = null) : base((int)BatchItemOperation.biPoll, UniqueID)
        {
            FAsyncCorrelationValue = CloneArray(AsynchronousCorrelationValue);
        }

        /// <summary>
        /// A null array and a zero-length one both count as length 0. An item built with the
        /// default null correlation value is therefore not set until a value is supplied.
        /// </summary>
        public override bool IsSet()
        {
            return base.IsSet() && (FAsyncCorrelationValue != null ? FAsyncCorrelationValue.Length : 0) > 0;
        }

        public override void SaveToNode(TElKMIPNode ANode)
        {
            if (!IsSet())
                throw new EElKMIPError("Invalid Batch Item");
            base.SaveToNode(ANode);
            int requestPayloadIndex = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REQUEST_PAYLOAD));
            // Written unconditionally because IsSet above has already guaranteed a non-empty
            // value.
            ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE, (int)EncodingType.etLongString, FAsyncCorrelationValue));
        }

        /// <summary>
        /// Accepts only the correlation value tag inside the payload; any other tag reports code 2.
        /// A second correlation value reports code 3 and, if ParsingError returns, replaces the
        /// first. An item left without a value fails IsSet and reports code 5.
        /// </summary>
        public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
        {
            int i;
            bool asyncCorrelationValueIsSet = false;
            if (CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
            {
                // Clear empties the value first, so a reused instance that receives a payload
                // without it is caught by the IsSet check below.
                Clear();
                int requestPayloadIndex = BaseLoadFromNode(ANode, true);
                if (requestPayloadIndex > -1)
                {
                    TElKMIPNode requestPayload = ANode[requestPayloadIndex];
                    for (i = 0; i <= requestPayload.ChildNodesCount - 1; i++)
                    {
                        if (CompareContent(requestPayload[i].TagName, SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE))
                        {
                            if (asyncCorrelationValueIsSet)
                                ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            else
                                asyncCorrelationValueIsSet = true;
                            FAsyncCorrelationValue = requestPayload[i].ValueAsByteArray;
                        }
                        else
                            ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                    }
                }
                else
                {
                    ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }

                if (!IsSet())
                    ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
            else
            {
                ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }

        /// <summary>
        /// Type-checked like the other request classes. The value is copied in through
        /// SetAsyncCorrelationValue rather than shared with Source.
        /// </summary>
        public override void Assign(TElKMIPRequestBatchItem Source)
        {
            if (!(Source is TElKMIPPollRequest))
                throw new EElKMIPError("Invalid type cast");
            base.Assign(Source);
            SetAsyncCorrelationValue(((TElKMIPPollRequest)Source).AsyncCorrelationValue);
        }

        public byte[] AsyncCorrelationValue
        {
            get
            {
                return FAsyncCorrelationValue;
            }
            set
            {
                SetAsyncCorrelationValue(value);
            }
        }

    }
}
