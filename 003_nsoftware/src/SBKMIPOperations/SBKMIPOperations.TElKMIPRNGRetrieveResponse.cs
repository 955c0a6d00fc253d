/*
 * Represents a response batch item whose payload is a single byte array, built on
 * TElKMIPResponseBatchItem for the shared header fields. Whether data is required depends on the
 * result status. When the status equals 1, the item is complete without data and SaveToNode writes
 * no payload; otherwise non-empty data is needed and is written as the only payload entry.
 * LoadFromNode does not throw on its own; it reports problems through ParsingError, passing
 * LiberalMode and the load-result fields by reference.
 */
using SBConstants;
using SBUtils;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPAttributes;
using SBKMIPEncodingCommon;

namespace SBKMIPOperations
{
	public class TElKMIPRNGRetrieveResponse : TElKMIPResponseBatchItem
	{
		
		protected internal byte[] FData;
		
		protected internal void SetData(byte[] Value)
		{
			FData = SBBufferUtils.__Global.CloneArray(Value);
		}

        override protected internal void Clear()
		{
			base.Clear();
			FData = SBUtils.__Global.EmptyArray();
		}
		
		public TElKMIPRNGRetrieveResponse(int ResultStatus, byte[] Data = null, byte[] UniqueID = null) : 
				base(37, ResultStatus, UniqueID)
		{
			FData = SBBufferUtils.__Global.CloneArray(Data);
		}

        /// <summary>
        /// For example, with the base fields set, status 1 and empty data give true, while any
        /// other status with empty data gives false; an unset base always gives false.
        /// </summary>
        public override bool IsSet()
		{
			bool ItemSet;
			if (base.IsSet())
			{
				if (FResultStatus == 1)
				{
					ItemSet = true;
				}
				else
				{
					ItemSet = FData != null && FData.Length > 0;
				}
			}
			else
			{
				ItemSet = false;
			}

			var Result = ItemSet;
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			// Check
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");

			// Save Node
			base.SaveToNode(ANode);
			// The base header is written first, and the payload child follows only for statuses
			// other than 1, matching IsSet.
			if (FResultStatus != 1)
			{
				
				int TempNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, 8, FData));
			}
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			bool DataEntFound = false;

			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();

				
				// A negative index skips the loop and leaves the data empty, so the final IsSet
				// check decides the outcome.
				int Idx = BaseLoadFromNode(ANode, true);
				if (Idx > -1)
				{
					TElKMIPNode PNode = ANode[Idx];
					for (int i = 0, loopTo = PNode.ChildNodesCount - 1; i <= loopTo; i++)
					{
						if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							// A second data entry is reported as a duplicate but still replaces
							// the first, so the last one is kept.
							if (DataEntFound)
								SBKMIPCommon.__Global.ParsingError(3, $"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								DataEntFound = true;

							FData = PNode[i].ValueAsByteArray;
                        }
                        else
							SBKMIPCommon.__Global.ParsingError(2, $"Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				
				if (!IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(5, $"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, $"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPRNGRetrieveResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			SetData((Source as TElKMIPRNGRetrieveResponse).Data);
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
	}
}
