/*
 * Builds and parses one batch item of a KMIP MAC request: an optional unique identifier, optional
 * cryptographic parameters, data, a correlation value, and init and final indicators. The
 * parameters object is optional. It stays null until it is set through the property, Assign or
 * LoadFromNode, and Clear frees it back to null. SaveToNode first checks IsSet, which looks only
 * at the base fields, then writes a request payload holding just the fields that have a value.
 * LoadFromNode clears the item, loads the base fields, then reads payload children by tag,
 * reporting repeats and unknown tags through ParsingError.
 */
using System;
using SBKMIPCommon;

namespace SBKMIPOperations
{
	public class TElKMIPMACRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// An empty string means no identifier, and SaveToNode then leaves the unique identifier
		/// node out.
		/// </summary>
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// Null means no parameters. When set, this item owns the object; it is created by
		/// SetCryptographicParameters or LoadFromNode and freed by Clear, Destroy or a later set.
		/// </summary>
		protected internal SBKMIPAttributes.TElKMIPCryptographicParameters FCryptographicParameters;
		protected internal byte[] FData;
		protected internal byte[] FCorrelationValue;
		protected internal bool FInitIndicator;
		protected internal bool FFinalIndicator;
		/// <summary>
		/// Frees any current parameters first, then stores a fresh copy built by Assign from Value;
		/// passing null leaves the item with no parameters. Value itself is never stored, so the
		/// caller keeps it.
		/// </summary>
		protected internal void SetCryptographicParameters(SBKMIPAttributes.TElKMIPCryptographicParameters Value)
		{
			if (FCryptographicParameters != null)
			{
				// FreeAndNil takes an object by ref, so the field goes through a temporary and the
				// null result is written back.
				object TempObj;
				TempObj = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) TempObj;
			}
			if (Value != null)
			{
				FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				FCryptographicParameters.Assign(Value);
			}
		}
		
		/// <summary>
		/// Stores a copy of Value; the Data getter returns this stored array, not a new copy.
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
			FUniqueIdentifier = "";
			FInitIndicator = false;
			FFinalIndicator = false;
			FData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
			// The parameters are dropped rather than emptied, so after Clear, including the one at
			// the start of LoadFromNode, CryptographicParameters is null.
			if (FCryptographicParameters != null)
			{
				object TempObj;
				TempObj = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) TempObj;
			}
		}
		
		/// <summary>
		/// UniqueIdentifier defaults to an empty string, which SaveToNode omits; UniqueID goes to
		/// the base item with a fixed code. No parameters object is created here.
		/// </summary>
		public TElKMIPMACRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(35, UniqueID)
		{
			FCryptographicParameters = null;
			FInitIndicator = false;
			FFinalIndicator = false;
			FData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
			FUniqueIdentifier = UniqueIdentifier;
		}
		
		public override void Destroy()
		{
			if (FCryptographicParameters != null)
			{
				object TempObj;
				TempObj = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) TempObj;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Only the base fields are checked, so an item with no identifier, parameters or data
		/// still passes, and SaveToNode writes a payload without those fields.
		/// </summary>
		public override bool IsSet()
		{
			bool Result;
			Result = base.IsSet();
			return Result;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int SaveThisBatchItemRes;
			if (!IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			SaveThisBatchItemRes = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			// The payload order is identifier, parameters, data, correlation value, then the two
			// indicators, each written only when present, non-empty or true.
			if (FUniqueIdentifier != "")
			{
				ANode[SaveThisBatchItemRes].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPEncodingCommon.TSBKMIPType.tkmTextString, FUniqueIdentifier));
			}
			if (FCryptographicParameters != null)
			{
				// AddChildNode(null) appends an empty child and returns its index; the parameters
				// fill that child.
				FCryptographicParameters.SaveToNode(ANode[SaveThisBatchItemRes][ANode[SaveThisBatchItemRes].AddChildNode(null)], false);
			}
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
			bool FFoundUniqueIdentifier = false;
			bool FFoundCryptographicParameters = false;
			bool FFoundData = false;
			bool FFoundCorrelationValue = false;
			bool FFoundInitIndicator = false;
			bool FFoundFinalIndicator = false;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clear frees any parameters, so a payload without a parameters node loads with
				// null parameters.
				Clear();
				LoadBatchItemRes = BaseLoadFromNode(ANode, true);
				if (LoadBatchItemRes > -1)
				{
					for (fcount = ANode[LoadBatchItemRes].ChildNodesCount - 1, i = 0; i <= fcount; i++)
					{
						// Each recognised tag sets its found flag; a second occurrence is reported
						// as a duplicate but still overwrites the earlier value.
						if (SBBufferUtils.__Global.CompareContent(ANode[LoadBatchItemRes][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (FFoundUniqueIdentifier)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FFoundUniqueIdentifier = true;
							}
							FUniqueIdentifier = ANode[LoadBatchItemRes][i].ValueAsString;
						}
						else if (SBBufferUtils.__Global.CompareContent(ANode[LoadBatchItemRes][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
						{
							if (FFoundCryptographicParameters)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FFoundCryptographicParameters = true;
							}
							// Each parameters node gets a fresh object, which replaces the current
							// reference.
							FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
							try
							{
								FCryptographicParameters.LoadFromNode(ANode[LoadBatchItemRes][i], false);
							}
							catch (Exception)
							{
								// On a failed load the new object is freed and the field ends up
								// null, so the item has no parameters and SaveToNode omits them;
								// the failure is reported as an invalid field.
								object TempObj;
								TempObj = FCryptographicParameters;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) TempObj;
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
							SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					// Reached when BaseLoadFromNode gives no index above -1; in that case no
					// payload field is read.
					SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.TSBKMIPError.keInvalidField, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// Because IsSet checks only the base fields, this check says nothing about the
				// payload contents.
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
			// Only another MAC request is accepted; other batch item types throw before anything
			// is copied.
			if (!(Source is TElKMIPMACRequest))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FUniqueIdentifier = (Source as TElKMIPMACRequest).UniqueIdentifier;
			this.SetData((Source as TElKMIPMACRequest).Data);
			this.SetCorrelationValue((Source as TElKMIPMACRequest).CorrelationValue);
			FInitIndicator = (Source as TElKMIPMACRequest).InitIndicator;
			FFinalIndicator = (Source as TElKMIPMACRequest).FinalIndicator;
			// The parameters are copied last: a null source value frees the current object and
			// leaves null, while any other value is stored as a new copy.
			this.SetCryptographicParameters((Source as TElKMIPMACRequest).CryptographicParameters);
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		/// <summary>
		/// The getter returns the owned object itself, which may be null; the setter stores a copy,
		/// never the object it is given.
		/// </summary>
		public SBKMIPAttributes.TElKMIPCryptographicParameters CryptographicParameters
		{
			get { return FCryptographicParameters; }
			set { this.SetCryptographicParameters(value); }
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
