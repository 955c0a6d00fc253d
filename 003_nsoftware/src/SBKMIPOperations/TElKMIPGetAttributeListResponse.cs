/*
 * Carries the reply to a get-attribute-list operation: an object identifier plus an ordered list
 * of attribute names, serialized to and from a KMIP batch-item node. Both fields matter only when
 * the result status is not 1; with status 1 IsSet does not check them and SaveToNode writes no
 * payload. LoadFromNode reports malformed input through ParsingError with LiberalMode and the
 * load-result fields, while SaveToNode and Assign throw. The name list is created in the
 * constructor and freed in Destroy.
 */
using System;
using SBKMIPConstants;
using SBBufferUtils;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;


namespace SBKMIPOperations 
{

    public class TElKMIPGetAttributeListResponse : TElKMIPResponseBatchItem
    {
	protected internal string FUniqueIdentifier;
	protected internal SBStringList.TElStringList FAttributeNames;

	protected internal string GetAttributeNames(int Index)
	{
		string result;
		// Only the upper bound is checked here; a negative index reaches the list unchecked.
		if (Index < FAttributeNames.Count)
			result = FAttributeNames[Index];
		else
			throw new EElKMIPError("List index out of bounds");
		return result;
	}

	protected internal int GetAttributeNamesCount()
	{
		int result = FAttributeNames.Count;
		return result;
	}

	protected internal override void Clear()
	{
		base.Clear();
		FUniqueIdentifier = "";
		FAttributeNames.Clear();
	}

	public  TElKMIPGetAttributeListResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(12, ResultStatus, UniqueID)
	{
		FUniqueIdentifier = UniqueIdentifier;
		// The list is created here, after the base constructor has run.
		FAttributeNames = new SBStringList.TElStringList();
	}

	public override void Destroy()
	{
		{
			// FreeAndNil takes a ref object, so the list goes through a local and the nil result
			// is written back.
			object o = FAttributeNames; SBUtils.__Global.FreeAndNil(ref o);  FAttributeNames = (SBStringList.TElStringList)o; 
		}
		base.Destroy();
	}



	public override  bool IsSet()
	{
		// Example: status 0 with identifier "k1" and no names is unset; status 1 is set whatever
		// the fields hold, provided the base is set.
		bool result = base.IsSet() && (FResultStatus != 1 ? FUniqueIdentifier != "" && FAttributeNames.Count > 0 : true);
		return result;
	}

	public override  void SaveToNode(TElKMIPNode ANode)
	{
		if (!IsSet())
			throw new EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		if (FResultStatus != 1)
		{
			int i = 0;
			// p indexes the payload node; the identifier comes first, then each name in list
			// order.
			int p = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));
			ANode[p].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
			int i1 = FAttributeNames.Count - 1;
			for (i = 0; i <= i1; i++)
			{
				ANode[p].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_NAME, 7, FAttributeNames[i]));
			}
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
			// The returned index points at the response payload; -1 means none, leaving the fields
			// cleared so the IsSet check below reports it for a non-1 status.
			j = this.BaseLoadFromNode(ANode, true);
			if (j > -1)
			{
				TempNode = ANode[j];
				int i1 = TempNode.ChildNodesCount - 1;
				for (i = 0; i <= i1; i++)
				{
					if (CompareContent(TempNode[i].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
					{
						// A second identifier is reported with code 3, and the assignment below
						// still follows, so if ParsingError returns the last identifier wins.
						if (ReadFields)
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						else
							ReadFields = true;
						FUniqueIdentifier = TempNode[i].ValueAsString;
					}
					else if (CompareContent(TempNode[i].TagName, SB_KMIP_TAG_ATTRIBUTE_NAME))
					{
						// Names may repeat; each occurrence is appended in node order.
						this.AddAttributeName(TempNode[i].ValueAsString);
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
		if (!(Source is TElKMIPGetAttributeListResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		FUniqueIdentifier = (Source as TElKMIPGetAttributeListResponse).UniqueIdentifier;
		// The target keeps its own list instance and takes the source's contents through
		// TElStringList.Assign.
		FAttributeNames.Assign((Source as TElKMIPGetAttributeListResponse).FAttributeNames);
	}

	public string UniqueIdentifier
	{
		get { return FUniqueIdentifier; }
		set { FUniqueIdentifier = value; }
}

	[System.Runtime.CompilerServices.IndexerName("AttributeNames")]
	public string this[int Index] { get { return GetAttributeNames( Index); } }

	public int AttributeNamesCount { get { return GetAttributeNamesCount(); } }

	public void RemoveAttributeName(int Index)
	{
		FAttributeNames.RemoveAt(Index);
	}
	public int AddAttributeName(string AttributeName)
	{
		int result = FAttributeNames.Add(AttributeName);
		return result;
	}
	public void ClearAttributeNames()
	{
		FAttributeNames.Clear();
	}
}
}
