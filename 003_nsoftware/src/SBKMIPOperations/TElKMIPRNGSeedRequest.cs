/*
 * Represents a request batch item that carries a block of seed data, written to and read from a
 * KMIP node tree. The data must be non-empty: IsSet rejects a null or zero-length array, so in
 * that case SaveToNode throws and LoadFromNode reports an error. Values set through the
 * constructor, Data or Assign pass through CloneArray, while loaded values are taken from the node
 * as returned.
 */
namespace SBKMIPOperations
{
	public class TElKMIPRNGSeedRequest : TElKMIPRequestBatchItem
	{
		protected internal byte[] FData;
		protected internal void SetData(byte[] Value)
		{
			FData = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal override void Clear()
		{
			base.Clear();
			FData = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// 38 is passed unchanged to the base constructor; with the default null Data, the item
		/// fails IsSet until data is supplied.
		/// </summary>
		public TElKMIPRNGSeedRequest(byte[] Data = null, byte[] UniqueID = null) : base(38, UniqueID)
		{
			FData = SBBufferUtils.__Global.CloneArray(Data);
		}

		public override bool IsSet()
		{
			// The null check makes a null array count as empty, whatever CloneArray returns for
			// null input.
			bool result = base.IsSet() && ((FData != null ? FData.Length : 0) > 0);
			return result;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}

			base.SaveToNode(ANode);
			int RPNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[RPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, 8, FData));
		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			bool HasData = false;
			int I = 0;
			int BINodeNum = 0;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clear resets Data to empty, so a payload without a Data tag fails the IsSet
				// check below.
				Clear();
				BINodeNum = this.BaseLoadFromNode(ANode, true);
				if (BINodeNum > - 1)
				{
					SBKMIPEncodingCommon.TElKMIPNode RPNode = ANode[BINodeNum];
					int stop = RPNode.ChildNodesCount - 1;
					if (I <= stop)
					{
						stop++;
						do
						{
							if (SBBufferUtils.__Global.CompareContent(RPNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
							{
								// A repeated Data tag is reported, and if ParsingError returns,
								// the last value wins.
								if (HasData)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									HasData = true;
								}

								FData = RPNode[I].ValueAsByteArray;
							}
							else
							{
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}


							I++;
						} while (!(I == stop));
					}
				}
				else
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}


				if (!IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if ((!((Source) is TElKMIPRNGSeedRequest)))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}

			base.Assign(Source);
			// Copies through SetData, so the source's array passes through CloneArray, as it does
			// when set from the constructor.
			SetData((((Source) as TElKMIPRNGSeedRequest)).Data);
		}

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
	} // TElKMIPRNGSeedRequest
} // namespace SBKMIPOperations
