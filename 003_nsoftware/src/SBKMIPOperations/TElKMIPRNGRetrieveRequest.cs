/*
 * Represents a request batch item that carries only a requested data length, written to and read
 * from a KMIP node tree. The length must be above zero: IsSet rejects anything else, so SaveToNode
 * throws, and LoadFromNode reports an error when the length is zero, negative or absent.
 */
namespace SBKMIPOperations
{
	public class TElKMIPRNGRetrieveRequest : TElKMIPRequestBatchItem
	{
		protected internal int FDataLength;
		protected internal override void Clear()
		{
			base.Clear();
			FDataLength = 0;
		}

		/// <summary>
		/// 37 is passed unchanged to the base constructor; the default length of 0 means a new
		/// instance cannot be saved until DataLength is set above zero.
		/// </summary>
		public TElKMIPRNGRetrieveRequest(int DataLength = 0, byte[] UniqueID = null) : base(37, UniqueID)
		{
			FDataLength = DataLength;
		}

		public override bool IsSet()
		{
			bool result = base.IsSet() && FDataLength > 0;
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
			// The length is always written, since IsSet has already confirmed it is positive.
			ANode[RPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA_LENGTH, 2, FDataLength, null));
		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			bool HasDataLength = false;
			int I = 0;
			int BINodeNum = 0;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clear sets the length to 0, so a payload without a Data Length tag fails the
				// IsSet check below.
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
							if (SBBufferUtils.__Global.CompareContent(RPNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA_LENGTH))
							{
								// On a duplicate, the tag's value still overwrites the earlier one
								// if ParsingError returns, so the last occurrence wins.
								if (HasDataLength)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									HasDataLength = true;
								}

								FDataLength = RPNode[I].ValueAsInteger;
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
			// A source of any other item type is rejected before the base copy runs.
			if ((!((Source) is TElKMIPRNGRetrieveRequest)))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}

			base.Assign(Source);
			FDataLength = (((Source) as TElKMIPRNGRetrieveRequest)).DataLength;
		}

		public int DataLength
		{
			get
			{
				return FDataLength;
			}

			set
			{
				FDataLength = value;
			}
		}
	} // TElKMIPRNGRetrieveRequest
} // namespace SBKMIPOperations
