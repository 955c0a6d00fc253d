/*
 * Carries the reply to a MAC operation: the identifier of the object used, the computed MAC bytes
 * and an optional correlation value, serialized to and from a KMIP batch item. When the result
 * status is not 1, IsSet demands a non-empty identifier and SaveToNode writes a payload holding it
 * followed by whichever byte arrays are non-empty; with status 1 no payload is written.
 * LoadFromNode clears, reads the payload children with a separate duplicate flag per field, then
 * checks IsSet, sending every problem to ParsingError together with LiberalMode.
 */
using System;
using SBKMIPConstants;
using SBBufferUtils;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;


namespace SBKMIPOperations 
{

    /// <summary>Represents a KMIP MAC response message. </summary> 
    public class  TElKMIPMACResponse : TElKMIPResponseBatchItem
    {
	protected internal string FUniqueIdentifier;
	protected internal byte[] FMACData;
	protected internal byte[] FCorrelationValue;

	protected internal void SetMACData(byte[] Value)
	{
		FMACData = CloneArray(Value);
	}

	protected internal void SetCorrelationValue(byte[] Value)
	{
		FCorrelationValue = CloneArray(Value);
	}

	protected internal override void Clear()
	{
		base.Clear();
		FUniqueIdentifier = "";
		FMACData = SBUtils.__Global.EmptyArray();
		FCorrelationValue = SBUtils.__Global.EmptyArray();
	}

	/// <summary>
	/// The identifier defaults to "", so a new item with a status other than 1 fails IsSet until
	/// UniqueIdentifier is assigned. The byte arrays are not set here.
	/// </summary>
	public  TElKMIPMACResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(35, ResultStatus, UniqueID)
	{
		FUniqueIdentifier = UniqueIdentifier;
	}



	public override  bool IsSet()
	{
		// Example: status 0 with identifier "" is unset and SaveToNode throws; status 1 skips the
		// identifier check.
		bool result = base.IsSet() && (FResultStatus != 1 ? FUniqueIdentifier != "" : true);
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
			ANode[i].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
			// Null and empty arrays both count as length zero and are left out, so MAC data is
			// optional at this level.
			if ((FMACData == null ? 0 : ((System.Array)FMACData).Length) > 0)
				ANode[i].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_MAC_DATA, 8, FMACData));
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
		bool ReadFields3 = false;
		if (CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
		{
			this.Clear();
			// When no payload index comes back, the fields stay as Clear left them and the IsSet
			// check below catches the empty identifier.
			j = this.BaseLoadFromNode(ANode, true);
			if (j > -1)
			{
				TempNode = ANode[j];
				int i1 = TempNode.ChildNodesCount - 1;
				for (i = 0; i <= i1; i++)
				{
					if (CompareContent(TempNode[i].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
					{
						// Each field has its own flag; a repeat is reported with code 3, and if
						// ParsingError returns, the later value replaces the earlier one.
						if (ReadFields1)
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						else
							ReadFields1 = true;
						FUniqueIdentifier = TempNode[i].ValueAsString;
					}
					else if (CompareContent(TempNode[i].TagName, SB_KMIP_TAG_MAC_DATA))
					{
						if (ReadFields2)
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						else
							ReadFields2 = true;
						FMACData = TempNode[i].ValueAsByteArray;
					}
					else if (CompareContent(TempNode[i].TagName, SB_KMIP_TAG_CORRELATION_VALUE))
					{
						if (ReadFields3)
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						else
							ReadFields3 = true;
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
		if (!(Source is TElKMIPMACResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		// The identifier string is assigned directly, while the byte arrays go through their
		// setters and CloneArray.
		FUniqueIdentifier = (Source as TElKMIPMACResponse).UniqueIdentifier;
		SetMACData((Source as TElKMIPMACResponse).MACData);
		SetCorrelationValue((Source as TElKMIPMACResponse).CorrelationValue);
	}

	/// <summary>Specifies the unique identifier of the matching object.</summary> 
	public string UniqueIdentifier
	{
		get { return FUniqueIdentifier; }
		set { FUniqueIdentifier = value; }
}

	/// <summary>Specifies the computed MAC.</summary> 
	public byte[] MACData
	{
		get { return FMACData; }
		set { SetMACData(value); }
}

	/// <summary>Specifies the CorrelationValue of the request.</summary> 
	public byte[] CorrelationValue
	{
		get { return FCorrelationValue; }
		set { SetCorrelationValue(value); }
}
}
}
