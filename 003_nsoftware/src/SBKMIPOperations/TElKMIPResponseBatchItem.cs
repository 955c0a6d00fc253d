/*
 * Represents one batch item of a KMIP response. It holds the operation, result status, reason,
 * message, batch item ID, asynchronous correlation value and an optional owned message extension,
 * and writes them to or reads them from a TElKMIPNode tree. Operation and status come from the
 * constructor, and loading checks the node against them rather than replacing them. LoadFromNode
 * calls Clear and then BaseLoadFromNode, which walks the children, flags duplicates and unknown
 * tags, and returns the response-payload index. Each problem goes to ParsingError with LiberalMode
 * and the LoadResult and LoadErrorMessage fields, which callers read afterwards.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBBufferUtils;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBEncoding;
using SBJSON;
using SBMessages;
using SBMIME;
using SBTSPServer;
using SBWinCertStorage;
using SBXMLCore;
using SBXMLDefs;
using SBXMLEnc;
using SBKMIPOperations;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPEncodingCommon;

namespace SBKMIPOperations
{
    public class TElKMIPResponseBatchItem : TSBDisposableBase
    {
        /// <summary>
        /// Outcome of the last load, reset to 1 by Clear and the constructor, and handed by
        /// reference to every ParsingError call together with FLoadErrorMessage.
        /// </summary>
        protected internal int FLoadResult;
        protected internal string FLoadErrorMessage;
        /// <summary>
        /// Status and operation are never read from a node; BaseLoadFromNode only compares the
        /// node's values with these.
        /// </summary>
        protected internal int FResultStatus;
        protected internal int FOperation;
        protected internal byte[] FUniqueID;
        protected internal int FResultReason;
        protected internal string FResultMessage;
        protected internal byte[] FAsynchronousCorrelationValue;
        /// <summary>
        /// Owned by this item; null means no extension child is written.
        /// </summary>
        protected internal TElKMIPMessageExtension FMessageExtension;
        protected internal void SetResultStatus(int Value)
        {
            // Accepts 0 to 3 inclusive; for example 4 or -1 raise an error and leave the old
            // status in place.
            if ((int)(Value) >= (int)(0) && (int)(Value) <= (int)(3))
            {
                FResultStatus = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Result Status");
            }
        }
        
        protected internal void SetResultReason(int Value)
        {
            // Accepts 1 to 21 and 256; 0, 22 or 255 raise an error. Clear and the loader write the
            // field directly, so they can still leave 0 or -1 in it.
            if (Value == 256 || ((int)(Value) >= (int)(1) && (int)(Value) <= (int)(21)))
            {
                FResultReason = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Result Reason");
            }
        }
        
        protected internal void SetUniqueID(byte[] Value)
        {
            FUniqueID = (byte[])(SBBufferUtils.__Global.CloneArray(Value));
        }
        
        protected internal void SetAsynchronousCorrelationValue(byte[] Value)
        {
            FAsynchronousCorrelationValue = (byte[])(SBBufferUtils.__Global.CloneArray(Value));
        }
        
        /// <summary>
        /// Frees any current extension, then stores a fresh copy of Value built with Assign, so the
        /// caller keeps its own instance; null just removes the extension.
        /// </summary>
        protected internal void SetMessageExtension(TElKMIPMessageExtension Value)
        {
            if (FMessageExtension != null)
            {
                object tmpRefParamVar0 = FMessageExtension;
                SBUtils.__Global.FreeAndNil(ref tmpRefParamVar0);
                FMessageExtension = (TElKMIPMessageExtension)(tmpRefParamVar0);
            }
            if (Value != null)
            {
                FMessageExtension = new TElKMIPMessageExtension("");
                FMessageExtension.Assign(Value);
            }
        }
        
        /// <summary>
        /// Returns the index of the response-payload child, or -1 when there is none or the tag is
        /// wrong, leaving the payload itself undecoded. LiberalMode is passed on to every
        /// ParsingError call.
        /// </summary>
        protected internal int BaseLoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            int Result = 0;
            int TempOp = 0;
            int TempRS = 0;
            bool bOp = false;
            bool bRS = false;
            bool bRReason = false;
            bool bUID = false;
            bool bResultMessage = false;
            bool bACV = false;
            bool bME = false;
            bool bPayload = false;
            // The booleans record which tags have been seen, so a second occurrence is reported as
            // a duplicate with code 3; the later value still overwrites the earlier one.
            Result = -1;
            bOp = false;
            bRS = false;
            bRReason = false;
            bUID = false;
            bResultMessage = false;
            bACV = false;
            bME = false;
            bPayload = false;
            if (SBBufferUtils.__Global.CompareContent((byte[])(ANode.TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)))
            {
                // -1 marks "not seen". TempOp and TempRS are locals, but FResultReason is the
                // field itself, so it reads -1 afterwards if the node has no reason.
                TempOp = -1;
                TempRS = -1;
                FResultReason = -1;
                for (int i = 0, stop = ANode.ChildNodesCount - 1; i <= stop; i++)
                {
                    if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPERATION)))
                    {
                        if (bOp)
                        {
                            SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                        else
                        {
                            bOp = true;
                        }
                        // The operation goes into a local only; it feeds the checks below and is
                        // never stored in FOperation.
                        TempOp = ANode[i].ValueAsInteger;
                    }
                    else if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESULT_STATUS)))
                    {
                        if (bRS)
                        {
                            SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                        else
                        {
                            bRS = true;
                        }
                        TempRS = ANode[i].ValueAsInteger;
                    }
                    else if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESULT_REASON)))
                    {
                        if (bRReason)
                        {
                            SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                        else
                        {
                            bRReason = true;
                        }
                        FResultReason = ANode[i].ValueAsInteger;
                        // The reason is stored before being checked, so if ParsingError returns, a
                        // value such as 300 stays in FResultReason.
                        if (!((((int)(FResultReason) >= (int)(1) && (int)(FResultReason) <= (int)(21)) || FResultReason == 256)))
                        {
                            SBKMIPCommon.__Global.ParsingError(4, "Unknown Result Reason", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                    else if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID)))
                    {
                        if (bUID)
                        {
                            SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                        else
                        {
                            bUID = true;
                        }
                        // The batch item ID and correlation value keep the arrays from
                        // ValueAsByteArray, without the CloneArray their setters use.
                        FUniqueID = ANode[i].ValueAsByteArray;
                    }
                    else if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESULT_MESSAGE)))
                    {
                        if (bResultMessage)
                        {
                            SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                        else
                        {
                            bResultMessage = true;
                        }
                        FResultMessage = ANode[i].ValueAsString;
                    }
                    else if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE)))
                    {
                        if (bACV)
                        {
                            SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                        else
                        {
                            bACV = true;
                        }
                        FAsynchronousCorrelationValue = ANode[i].ValueAsByteArray;
                    }
                    else if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MESSAGE_EXTENSION)))
                    {
                        if (bME)
                        {
                            SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                        else
                        {
                            bME = true;
                        }
                        // A new extension is created for each occurrence. If its LoadFromNode
                        // throws, the exception becomes a code 5 parsing error and the extension
                        // stays attached with whatever it holds.
                        FMessageExtension = new TElKMIPMessageExtension("");
                        try
                        {
                            FMessageExtension.LoadFromNode(ANode[i]);
                        }
                        catch (Exception)
                        {
                            SBKMIPCommon.__Global.ParsingError(5, "Invalid Message Extension", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                    else if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD)))
                    {
                        if (bPayload)
                        {
                            SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                        else
                        {
                            bPayload = true;
                        }
                        // Only the payload's position is recorded; its content is not parsed here.
                        Result = i;
                    }
                    else
                    {
                        // Every tag outside the recognised set is reported with code 2 rather than
                        // skipped.
                        SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                    }
                }
                // These checks run in order once all children are read. For example, an item built
                // with status 0 and operation 10 passes all of them on a node carrying status 0,
                // operation 10 and a payload. The same node without a payload fails the last
                // check.
                if (TempRS == -1)
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
                // The node's status is compared with the status given at construction; a node
                // without a status has TempRS -1, so it fails here as well as above.
                if (TempRS != FResultStatus)
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Wrong Result Status", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
                if (FResultStatus != 1 && TempOp == -1)
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
                // With status 1 a reason is required and the operation and payload may be missing;
                // with any other status both are required.
                if (FResultStatus == 1 && FResultReason == -1)
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
                // An item built with operation 0 accepts any operation; otherwise the node must
                // match, and a missing operation, still -1, does not.
                if (FOperation != 0 && TempOp != FOperation)
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Wrong Operation", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
                if (FResultStatus != 1 && Result == -1)
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
            return Result;
        }
        
        /// <summary>
        /// Resets everything read from a node but keeps FOperation and FResultStatus, which the
        /// loader compares against. The extension is freed and LoadResult returns to 1.
        /// </summary>
        protected internal virtual void Clear()
        {
            FResultReason = 0;
            FUniqueID = (byte[])(SBUtils.__Global.EmptyArray());
            FAsynchronousCorrelationValue = (byte[])(SBUtils.__Global.EmptyArray());
            FResultMessage = "";
            if (FMessageExtension != null)
            {
                object tmpRefParamVar1 = FMessageExtension;
                SBUtils.__Global.FreeAndNil(ref tmpRefParamVar1);
                FMessageExtension = (TElKMIPMessageExtension)(tmpRefParamVar1);
            }
            FLoadResult = 1;
            FLoadErrorMessage = "";
        }

        /// <summary>
        /// Operation and status are stored without the range check the ResultStatus setter applies.
        /// UniqueID defaults to null and is passed through CloneArray, while the reason and
        /// correlation value keep their defaults of 0 and null.
        /// </summary>
        public TElKMIPResponseBatchItem(int Operation, int ResultStatus, byte[] UniqueID = null)
        {
            FOperation = Operation;
            FResultStatus = ResultStatus;
            FUniqueID = (byte[])(SBBufferUtils.__Global.CloneArray(UniqueID));
            FMessageExtension = null;
            FLoadResult = 1;
            FLoadErrorMessage = "";
            FResultMessage = "";
        }
        
        public override void Destroy()
        {
            if (FMessageExtension != null)
            {
                object tmpRefParamVar2 = FMessageExtension;
                SBUtils.__Global.FreeAndNil(ref tmpRefParamVar2);
                FMessageExtension = (TElKMIPMessageExtension)(tmpRefParamVar2);
            }
            base.Destroy();
        }
        
        public virtual bool IsSet()
        {
            bool Result = false;
            // && binds before ||: status 1 needs a positive reason, and any other status needs an
            // operation from 1 to 41. For example, status 1 with reason 4 is set, status 1 with
            // reason 0 is not, and status 0 with operation 42 is not.
            Result = FResultStatus == 1 && FResultReason > 0 || (FResultStatus != 1 && ((int)(FOperation) >= (int)(1) && (int)(FOperation) <= (int)(41)));
            return Result;
        }
        
        public virtual void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            // Children follow a fixed order: operation, batch item ID, status, reason, message,
            // correlation value, extension. Only the status is always written; each other child is
            // skipped when out of range, empty or absent.
            ANode.TagName = (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM);
            ANode.TagType = (byte)(1);
            if ((int)(FOperation) >= (int)(1) && (int)(FOperation) <= (int)(41))
            {
                ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPERATION), 5, FOperation));
            }
            if ((FUniqueID != null ? (int)FUniqueID.Length : 0) > 0)
            {
                ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID), 8, FUniqueID));
            }
            ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESULT_STATUS), 5, FResultStatus));
            // Both 0 from Clear and -1 from a load without a reason fail this test, so neither is
            // written.
            if (FResultReason > 0)
            {
                ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESULT_REASON), 5, FResultReason));
            }
            if (FResultMessage != "")
            {
                ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESULT_MESSAGE), 7, FResultMessage));
            }
            if ((FAsynchronousCorrelationValue != null ? (int)FAsynchronousCorrelationValue.Length : 0) > 0)
            {
                ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE), 8, FAsynchronousCorrelationValue));
            }
            if (FMessageExtension != null)
            {
                // The extension writes itself into a new child appended under this node.
                FMessageExtension.SaveToNode(ANode[ANode.AddChildNode()]);
            }
        }
        
        public virtual void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            // The payload index from BaseLoadFromNode is discarded here. A wrong tag is reported
            // before Clear, so the existing fields stay as they were.
            if (SBBufferUtils.__Global.CompareContent((byte[])(ANode.TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)))
            {
                Clear();
                BaseLoadFromNode(ANode, LiberalMode);
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }
        
        public virtual void Assign(TElKMIPResponseBatchItem Source)
        {
            // Clear first frees the old extension and sets LoadResult to 1. The reason is copied
            // straight into the field, bypassing the ResultReason setter's range check, while the
            // arrays and the extension go through their setters.
            Clear();
            FResultStatus = Source.ResultStatus;
            FOperation = Source.Operation;
            SetUniqueID(Source.UniqueID);
            FResultReason = Source.ResultReason;
            FResultMessage = Source.ResultMessage;
            SetAsynchronousCorrelationValue(Source.AsynchronousCorrelationValue);
            SetMessageExtension(Source.MessageExtension);
        }
        
        /// <summary>
        /// Read-only; it is set only by the constructor or Assign.
        /// </summary>
        public int Operation
        {
            get
            {
                return FOperation;
            }

        }
        
        public int ResultStatus
        {
            get
            {
                return FResultStatus;
            }

            set
            {
                SetResultStatus(value);
            }
        }
        
        public byte[] UniqueID
        {
            get
            {
                return FUniqueID;
            }

            set
            {
                SetUniqueID(value);
            }
        }
        
        public int ResultReason
        {
            get
            {
                return FResultReason;
            }

            set
            {
                SetResultReason(value);
            }
        }
        
        public string ResultMessage
        {
            get
            {
                return FResultMessage;
            }

            set
            {
                FResultMessage = value;
            }
        }
        
        public byte[] AsynchronousCorrelationValue
        {
            get
            {
                return FAsynchronousCorrelationValue;
            }

            set
            {
                SetAsynchronousCorrelationValue(value);
            }
        }
        
        public TElKMIPMessageExtension MessageExtension
        {
            get
            {
                return FMessageExtension;
            }

            set
            {
                SetMessageExtension(value);
            }
        }
        
        /// <summary>
        /// Read after LoadFromNode to see how parsing went; it holds 1 after construction or Clear.
        /// </summary>
        public int LoadResult
        {
            get
            {
                return FLoadResult;
            }

        }
        
        public string LoadErrorMessage
        {
            get
            {
                return FLoadErrorMessage;
            }

        }
        
    }

}
