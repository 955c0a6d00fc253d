/*
 * Carries the reply to an RNG seed operation, whose only payload field is an integer data length,
 * serialized to and from a KMIP batch item. For a result status other than 1, IsSet requires the
 * length to be positive and SaveToNode writes it inside a payload node; with status 1 the length
 * is neither checked nor written. LoadFromNode reads the length once, reports repeats and unknown
 * tags through ParsingError, and rechecks IsSet.
 */
using SBKMIPConstants;
using SBBufferUtils;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;


namespace SBKMIPOperations 
{
    /// <summary>Represents a KMIP RNG Seed response message. </summary> 
    public class  TElKMIPRNGSeedResponse : TElKMIPResponseBatchItem
    {
	protected internal int FDataLength;

	protected internal override void Clear()
	{
		base.Clear();
		FDataLength = 0;
	}

	/// <summary>
	/// DataLength defaults to 0, so a new item with a status other than 1 stays unset until a
	/// positive length is given.
	/// </summary>
	public  TElKMIPRNGSeedResponse(int ResultStatus, int DataLength = 0, byte[] UniqueID = null) : base(38, ResultStatus, UniqueID)
	{
		FDataLength = DataLength;
	}



	public override  bool IsSet()
	{
		// Example: status 0 with DataLength 0 or -5 is unset; DataLength 16 passes.
		bool result = base.IsSet() && (FResultStatus != 1 ? FDataLength > 0 : true);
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
			// The length is written with type 2 and a null final argument.
			ANode[i].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DATA_LENGTH, 2, FDataLength, null));
		}
	}

	public override  void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
	{
		TElKMIPNode TempNode;
		int i = 0;
		int j = 0;
		bool ReadFields = false;
		if (CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
		{
			this.Clear();
			j = this.BaseLoadFromNode(ANode, true);
			if (j > -1)
			{
				TempNode = ANode[j];
				int i1 = TempNode.ChildNodesCount - 1;
				for (i = 0; i <= i1; i++)
				{
					if (CompareContent(TempNode[i].TagName, SB_KMIP_TAG_DATA_LENGTH))
					{
						if (ReadFields)
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						else
							ReadFields = true;
						// A repeated length is reported with code 3, and if ParsingError returns,
						// the later value replaces the earlier one.
						FDataLength = TempNode[i].ValueAsInteger;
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
		if (!(Source is TElKMIPRNGSeedResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		FDataLength = (Source as TElKMIPRNGSeedResponse).DataLength;
	}

	public int DataLength
	{
		get { return FDataLength; }
		set { FDataLength = value; }
}
}
}
