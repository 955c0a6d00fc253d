/*
 * Builds and parses one batch item of a KMIP hash request, which carries cryptographic parameters,
 * the data to hash, a correlation value, and init and final indicators. SaveToNode refuses to
 * write unless IsSet holds. When it does write, it appends a request payload node under the given
 * node and fills it with only the fields that hold a value. LoadFromNode calls Clear and the base
 * loader, then walks the payload children by tag, keeping the last value of any repeated field and
 * reporting repeats and unknown tags through ParsingError. Arrays given through setters or Assign
 * are stored as copies, while the getters return the stored arrays themselves.
 */
using System;
using SBKMIPCommon;

namespace SBKMIPOperations
{
	/// <summary>
	/// The parameters object is created in the constructor and owned by this item; Clear empties it
	/// in place, and Destroy frees it.
	/// </summary>
	public class TElKMIPHashRequest : TElKMIPRequestBatchItem
	{
		protected internal SBKMIPAttributes.TElKMIPCryptographicParameters FCryptographicParameters;
		/// <summary>
		/// Empty after construction and Clear; SaveToNode leaves the data node out while this is
		/// empty or null.
		/// </summary>
		protected internal byte[] FData;
		protected internal byte[] FCorrelationValue;
		protected internal bool FInitIndicator;
		protected internal bool FFinalIndicator;
		/// <summary>
		/// Stores a copy of Value, so later changes to the caller's array do not reach this item.
		/// </summary>
		protected internal void SetData(byte[] Value)
		{
			FData = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		protected internal void SetCorrelationValue(byte[] Value)
		{
			FCorrelationValue = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		protected internal override void Clear()
		{
			base.Clear();
			FData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
			FInitIndicator = false;
			FFinalIndicator = false;
			// Relies on the parameters object existing; the field is null only after Destroy.
			FCryptographicParameters.Clear();
		}
		
		/// <summary>
		/// Starts with an empty parameters object, empty arrays and both indicators false; UniqueID
		/// goes to the base item together with a fixed code.
		/// </summary>
		public TElKMIPHashRequest(byte[]  UniqueID = null) : base(39, UniqueID)
		{
			FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
			FData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
			FInitIndicator = false;
			FFinalIndicator = false;
		}
		
		public override void Destroy()
		{
			object TempObj;
			// FreeAndNil takes an object by ref, so the field goes through a temporary and the
			// null result is written back.
			TempObj = FCryptographicParameters;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) TempObj;
			base.Destroy();
		}
		
		public override bool IsSet()
		{
			bool Result;
			// A hash item counts as set only when both the base fields and the cryptographic
			// parameters are set, so SaveToNode throws for an item whose parameters were never
			// filled in.
			Result = base.IsSet() && FCryptographicParameters.IsSet();
			return Result;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int SaveThisBatchItemRes;
			if (!IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			// AddChildNode returns the index of the new payload node, and every later field is
			// added under that node.
			SaveThisBatchItemRes = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			if (FCryptographicParameters != null)
			{
				// AddChildNode(null) appends an empty child and returns its index; the parameters
				// then write themselves into that child.
				FCryptographicParameters.SaveToNode(ANode[SaveThisBatchItemRes][ANode[SaveThisBatchItemRes].AddChildNode(null)], false);
			}
			// Empty or null arrays and false indicators are left out of the payload, so loading
			// the result gives back empty arrays and false again.
			if ((FData == null ? 0 : ((Array) FData).Length) > 0)
			{
				ANode[SaveThisBatchItemRes].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, SBKMIPEncodingCommon.TSBKMIPType.tkmByteString, FData));
			}
			if ((FCorrelationValue == null ? 0 : ((Array) FCorrelationValue).Length) > 0)
			{
				ANode[SaveThisBatchItemRes].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, SBKMIPEncodingCommon.TSBKMIPType.tkmByteString, FCorrelationValue));
			}
			if (FInitIndicator)
			{
				ANode[SaveThisBatchItemRes].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));
			}
			if (FFinalIndicator)
			{
				ANode[SaveThisBatchItemRes].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));
			}
		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			int i;
			int LoadBatchItemRes;
			int fcount;
			bool FFoundCryptographicParameters = false;
			bool FFoundData = false;
			bool FFoundCorrelationValue = false;
			bool FFoundInitIndicator = false;
			bool FFoundFinalIndicator = false;
			// Any node without the batch item tag leaves the current fields untouched and is only
			// reported as a wrong tag.
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				// The result is used as the index of the payload child to walk; only values above
				// -1 lead to reading fields.
				LoadBatchItemRes = BaseLoadFromNode(ANode, true);
				if (LoadBatchItemRes > -1)
				{
					for (fcount = ANode[LoadBatchItemRes].ChildNodesCount - 1, i = 0; i <= fcount; i++)
					{
						if (SBBufferUtils.__Global.CompareContent(ANode[LoadBatchItemRes][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
						{
							// A repeated field is reported as a duplicate, but the loop still
							// reads it, so the last occurrence wins.
							if (FFoundCryptographicParameters)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FFoundCryptographicParameters = true;
							}
							// A new parameters object replaces the one left by Clear. If it fails
							// to load, it is freed and replaced by an empty object, so a later
							// IsSet call on this item reports it as not set.
							FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
							try
							{
								FCryptographicParameters.LoadFromNode(ANode[LoadBatchItemRes][i], false);
							}
							catch (Exception)
							{
								object TempObj;
								TempObj = FCryptographicParameters;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keInvalidField, "Invalid Cryptographic Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBBufferUtils.__Global.CompareContent(ANode[LoadBatchItemRes][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (FFoundData)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FFoundData = true;
							}
							FData = ANode[LoadBatchItemRes][i].ValueAsByteArray;
						}
						else if (SBBufferUtils.__Global.CompareContent(ANode[LoadBatchItemRes][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (FFoundCorrelationValue)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FFoundCorrelationValue = true;
							}
							FCorrelationValue = ANode[LoadBatchItemRes][i].ValueAsByteArray;
						}
						else if (SBBufferUtils.__Global.CompareContent(ANode[LoadBatchItemRes][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR))
						{
							if (FFoundInitIndicator)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FFoundInitIndicator = true;
							}
							FInitIndicator = ANode[LoadBatchItemRes][i].ValueAsBoolean;
						}
						else if (SBBufferUtils.__Global.CompareContent(ANode[LoadBatchItemRes][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR))
						{
							if (FFoundFinalIndicator)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FFoundFinalIndicator = true;
							}
							FFinalIndicator = ANode[LoadBatchItemRes][i].ValueAsBoolean;
						}
						else
						{
							// Unknown tags are reported, and the fields read so far are kept.
							SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keInvalidField, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// This also flags a payload without usable cryptographic parameters, since IsSet
				// requires them.
				if (!IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keInvalidField, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keInvalidField, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}
		
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			// Only another hash request is accepted; any other batch item type throws before any
			// field is copied.
			if (!(Source is TElKMIPHashRequest))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			// The parameters are copied into the existing object, and the two setters clone the
			// arrays, so the arrays are not shared with Source.
			FCryptographicParameters.Assign((Source as TElKMIPHashRequest).CryptographicParameters);
			this.SetData((Source as TElKMIPHashRequest).Data);
			this.SetCorrelationValue((Source as TElKMIPHashRequest).CorrelationValue);
			FInitIndicator = (Source as TElKMIPHashRequest).InitIndicator;
			FFinalIndicator = (Source as TElKMIPHashRequest).FinalIndicator;
		}

		public SBKMIPAttributes.TElKMIPCryptographicParameters CryptographicParameters
		{
			get { return FCryptographicParameters; }
		}

		public byte[] Data
		{
			get { return FData; }
			set { this.SetData(value); }
		}

		public byte[] CorrelationValue
		{
			get { return FCorrelationValue; }
			set { this.SetCorrelationValue(value); }
		}

		public bool InitIndicator
		{
			get { return FInitIndicator; }
			set { FInitIndicator = value; }
		}

		public bool FinalIndicator
		{
			get { return FFinalIndicator; }
			set { FFinalIndicator = value; }
		}
	}
}
