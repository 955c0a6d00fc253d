/*
 * Carries the reply to a hash operation: optional data and correlation-value byte arrays wrapped
 * in a KMIP batch item. IsSet adds no condition of its own, so any base-valid item saves, and a
 * payload node is written whenever the result status is not 1, even when both arrays are empty and
 * it has no children. Loading clears first, accepts each tag once, and reports duplicates, unknown
 * tags and a wrong outer tag through ParsingError instead of throwing.
 */
using System;
using SBKMIPConstants;
using SBBufferUtils;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;


namespace SBKMIPOperations 
{

    public class  TElKMIPHashResponse : TElKMIPResponseBatchItem
    {
	protected internal byte[] FData;
	protected internal byte[] FCorrelationValue;

	protected internal void SetData(byte[] Value)
	{
		FData = CloneArray(Value);
	}

	protected internal void SetCorrelationValue(byte[] Value)
	{
		FCorrelationValue = CloneArray(Value);
	}

	protected internal override void Clear()
	{
		base.Clear();
		FData = SBUtils.__Global.EmptyArray();
		FCorrelationValue = SBUtils.__Global.EmptyArray();
	}

	public  TElKMIPHashResponse(int ResultStatus, byte[] UniqueID = null) : base(39, ResultStatus, UniqueID)
	{
		// Both arrays start from EmptyArray so the length checks and getters have a defined value
		// before any load.
		FData = SBUtils.__Global.EmptyArray();
		FCorrelationValue = SBUtils.__Global.EmptyArray();
	}



	public override  bool IsSet()
	{
		bool result = base.IsSet();
		return result;
	}

	public override  void SaveToNode(TElKMIPNode ANode)
	{
		if (!IsSet())
			throw new EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		if (FResultStatus != 1)
		{
			int i = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));
			// Null or empty arrays are skipped, so an item with no data writes an empty payload.
			if ((FData == null ? 0 : ((System.Array)FData).Length) > 0)
				ANode[i].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DATA, 8, FData));
			if ((FCorrelationValue == null ? 0 : ((System.Array)FCorrelationValue).Length) > 0)
				ANode[i].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CORRELATION_VALUE, 8, FCorrelationValue));
		}
	}

	public override  void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
	{
		TElKMIPNode TempNode;
		int i = 0;
		int j = 0;
		bool ReadFields1 = false;
		bool ReadFields2 = false;
		if (CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
		{
			this.Clear();
			// A result of -1 means no payload: both fields keep the values Clear gave them.
			j = this.BaseLoadFromNode(ANode, true);
			if (j > -1)
			{
				TempNode = ANode[j];
				int i1 = TempNode.ChildNodesCount - 1;
				for (i = 0; i <= i1; i++)
				{
					if (CompareContent(TempNode[i].TagName, SB_KMIP_TAG_DATA))
					{
						// ReadFields1 and ReadFields2 track data and correlation value separately,
						// so one of each is accepted and a second of either is reported with code
						// 3.
						if (ReadFields1)
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						else
							ReadFields1 = true;
						FData = TempNode[i].ValueAsByteArray;
					}
					else if (CompareContent(TempNode[i].TagName, SB_KMIP_TAG_CORRELATION_VALUE))
					{
						if (ReadFields2)
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						else
							ReadFields2 = true;
						FCorrelationValue = TempNode[i].ValueAsByteArray;
					}
					else
						SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			if (!IsSet())
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		else
			SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
	}

	public override  void Assign(TElKMIPResponseBatchItem Source)
	{
		if (!(Source is TElKMIPHashResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		// Going through the setters passes the source arrays through CloneArray instead of
		// assigning them directly.
		SetData((Source as TElKMIPHashResponse).Data);
		SetCorrelationValue((Source as TElKMIPHashResponse).CorrelationValue);
	}


	public byte[] Data
	{
		get { return FData; }
		set { SetData(value); }
}


	public byte[] CorrelationValue
	{
		get { return FCorrelationValue; }
		set { SetCorrelationValue(value); }
}
}
}
