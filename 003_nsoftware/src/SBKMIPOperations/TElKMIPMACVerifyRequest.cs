/*
 * Holds the fields of one MAC-verify request batch item and converts them to and from a KMIP node
 * tree. Callers fill the item through the constructor, the properties or Assign. SaveToNode then
 * writes the base part, followed by a request payload node that holds only the fields that are
 * set. LoadFromNode does the reverse: it starts from Clear and passes parse problems to
 * ParsingError together with FLoadResult and FLoadErrorMessage. The item owns its cryptographic
 * parameters object, which it creates internally, replaces in SetCryptographicParameters, and
 * releases in Clear, Destroy and on a failed load.
 */
using System;
namespace SBKMIPOperations
{
	public class TElKMIPMACVerifyRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// An empty string means no identifier, and SaveToNode then leaves the tag out.
		/// </summary>
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// Null when no parameters are set; SaveToNode writes a parameters node only when this is
		/// non-null.
		/// </summary>
		protected internal SBKMIPAttributes.TElKMIPCryptographicParameters FCryptographicParameters;
		protected internal byte[] FData;
		protected internal byte[] FMacData;
		protected internal byte[] FCorrelationValue;
		/// <summary>
		/// Both indicators are written only when true, so a false value and an absent tag load back
		/// the same way.
		/// </summary>
		protected internal bool FInitIndicator;
		protected internal bool FFinalIndicator;
		/// <summary>
		/// Frees any current parameters, then builds a new instance and copies Value into it with
		/// Assign, so the caller's object is not the one stored here; passing null leaves the field
		/// cleared.
		/// </summary>
		protected internal void SetCryptographicParameters(SBKMIPAttributes.TElKMIPCryptographicParameters Value)
		{
			if (FCryptographicParameters != null)
			{
				// The field goes through an object local because a ref argument must match the
				// parameter type exactly; whatever FreeAndNil leaves is cast back into the field.
				object tempRefParam = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref tempRefParam);
				FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) tempRefParam;
			}

			if (Value != null)
			{
				FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				FCryptographicParameters.Assign(Value);
			}
		}

		/// <summary>
		/// Stores what CloneArray returns rather than Value itself; the MacData and
		/// CorrelationValue setters follow the same pattern.
		/// </summary>
		protected internal void SetData(byte[] Value)
		{
			FData = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal void SetMacData(byte[] Value)
		{
			FMacData = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal void SetCorrelationValue(byte[] Value)
		{
			FCorrelationValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Resets the fields to the constructor's defaults and also frees the parameters object;
		/// LoadFromNode calls this first so nothing from an earlier load survives.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FInitIndicator = false;
			FFinalIndicator = false;
			FData = SBUtils.__Global.EmptyArray();
			FMacData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
			if (FCryptographicParameters != null)
			{
				object tempRefParam = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref tempRefParam);
				FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) tempRefParam;
			}
		}

		/// <summary>
		/// 36 is passed unchanged to the base constructor together with UniqueID; the byte arrays
		/// start empty rather than null.
		/// </summary>
		public TElKMIPMACVerifyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(36, UniqueID)
		{
			FCryptographicParameters = null;
			FInitIndicator = false;
			FFinalIndicator = false;
			FData = SBUtils.__Global.EmptyArray();
			FMacData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
			FUniqueIdentifier = UniqueIdentifier;
		}

		/// <summary>
		/// Releases the owned parameters object before the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			if (FCryptographicParameters != null)
			{
				object tempRefParam = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref tempRefParam);
				FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) tempRefParam;
			}

			base.Destroy();
		}

		/// <summary>
		/// Adds no requirement of its own, so any mix of this class's fields, all empty included,
		/// passes as far as this override checks.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet();
			return result;
		}

		/// <summary>
		/// Throws before writing anything if IsSet fails; otherwise the base writes its part into
		/// ANode and the payload is appended as a new child.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}

			base.SaveToNode(ANode);
			// AddChildNode returns the new child's index, and ANode[RPNode] uses it to reach the
			// payload node.
			int RPNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			if (FUniqueIdentifier != "")
			{
				ANode[RPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
			}

			if (FCryptographicParameters != null)
			{
				// AddChildNode(null) reserves a child slot and returns its index, and the
				// parameters object then writes itself into that slot.
				FCryptographicParameters.SaveToNode(ANode[RPNode][ANode[RPNode].AddChildNode(null)], false);
			}

			// Null and zero-length arrays are both skipped, so after a round trip an empty Data
			// looks the same as an absent one.
			if ((FData != null ? FData.Length : 0) > 0)
			{
				ANode[RPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, 8, FData));
			}

			if ((FMacData != null ? FMacData.Length : 0) > 0)
			{
				ANode[RPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MAC_DATA, 8, FMacData));
			}

			if ((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)
			{
				ANode[RPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, 8, FCorrelationValue));
			}

			if (FInitIndicator)
			{
				ANode[RPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));
			}

			if (FFinalIndicator)
			{
				ANode[RPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));
			}
		}

		/// <summary>
		/// Only a node tagged as a batch item is read; any other tag is reported as Wrong Tag Name,
		/// and Clear is not called.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			bool HasUniqueIdentifier = false;
			bool HasCryptographicParameters = false;
			bool HasData = false;
			bool HasMacData = false;
			bool HasCorrelationValue = false;
			bool HasInitIdicator = false;
			bool HasFinalIdicator = false;
			int I = 0;
			int BINodeNum = 0;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				// A negative result means no payload was found; a non-negative one is used as the
				// payload child's index in ANode.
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
							if (SBBufferUtils.__Global.CompareContent(RPNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								// A repeated tag is reported through ParsingError, but if that
								// call returns, the later value still overwrites the earlier one,
								// so the last occurrence wins.
								if (HasUniqueIdentifier)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									HasUniqueIdentifier = true;
								}

								FUniqueIdentifier = RPNode[I].ValueAsString;
							}
							else if (SBBufferUtils.__Global.CompareContent(RPNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
							{
								if (HasCryptographicParameters)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									HasCryptographicParameters = true;
								}

								// Each parameters tag gets a new instance; if its load throws,
								// that instance is freed and written back to the field before the
								// error is reported.
								FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
								try
								{
									FCryptographicParameters.LoadFromNode(RPNode[I], false);
								}
								catch (Exception)
								{
									object tempRefParam = FCryptographicParameters;
									SBUtils.__Global.FreeAndNil(ref tempRefParam);
									FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) tempRefParam;
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Cryptographic Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else if (SBBufferUtils.__Global.CompareContent(RPNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
							{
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
							else if (SBBufferUtils.__Global.CompareContent(RPNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MAC_DATA))
							{
								if (HasMacData)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									HasMacData = true;
								}

								FMacData = RPNode[I].ValueAsByteArray;
							}
							else if (SBBufferUtils.__Global.CompareContent(RPNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
							{
								if (HasCorrelationValue)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									HasCorrelationValue = true;
								}

								FCorrelationValue = RPNode[I].ValueAsByteArray;
							}
							else if (SBBufferUtils.__Global.CompareContent(RPNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR))
							{
								if (HasInitIdicator)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									HasInitIdicator = true;
								}

								FInitIndicator = RPNode[I].ValueAsBoolean;
							}
							else if (SBBufferUtils.__Global.CompareContent(RPNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR))
							{
								if (HasFinalIdicator)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									HasFinalIdicator = true;
								}

								FFinalIndicator = RPNode[I].ValueAsBoolean;
							}
							else
							{
								// Tags not matched above are reported with code 2, and the loop
								// carries on with the next child.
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


				// Runs whether or not a payload was found; because this class's IsSet adds
				// nothing, the outcome rests on the base check alone.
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

		/// <summary>
		/// Rejects a source of any other type before touching this item; the fields are then copied
		/// through the setters, so arrays pass through CloneArray and the parameters reach a new
		/// instance through Assign.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if ((!((Source) is TElKMIPMACVerifyRequest)))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}

			base.Assign(Source);
			FUniqueIdentifier = (((Source) as TElKMIPMACVerifyRequest)).UniqueIdentifier;
			SetData((((Source) as TElKMIPMACVerifyRequest)).Data);
			SetMacData((((Source) as TElKMIPMACVerifyRequest)).MacData);
			SetCorrelationValue((((Source) as TElKMIPMACVerifyRequest)).CorrelationValue);
			FInitIndicator = (((Source) as TElKMIPMACVerifyRequest)).InitIndicator;
			FFinalIndicator = (((Source) as TElKMIPMACVerifyRequest)).FinalIndicator;
			SetCryptographicParameters((((Source) as TElKMIPMACVerifyRequest)).CryptographicParameters);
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

		public SBKMIPAttributes.TElKMIPCryptographicParameters CryptographicParameters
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

		public byte[] MacData
		{
			get
			{
				return FMacData;
			}

			set
			{
				SetMacData(value);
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
	} // TElKMIPMACVerifyRequest
} // namespace SBKMIPOperations
