/*
 * Holds the fields of a KMIP Sign request batch item and converts them to and from a TElKMIPNode
 * tree. SaveToNode writes the inherited batch item fields, then appends a request payload node
 * that gets a child only for each non-empty value or true flag. LoadFromNode does the reverse: it
 * first calls Clear, then walks the payload children by tag and reports problems through
 * ParsingError using the inherited FLoadResult and FLoadErrorMessage. Parameters set through the
 * property or Assign go into a fresh instance that this item owns; Clear, Destroy and each
 * replacement free it.
 */
using System;
using System.Security.Cryptography;
using SBBufferUtils;
using SBConstants;
using SBKMIPAttributes;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using SBKMIPConstants;
using SBKMIPCommon;
using SBTypes;
using SBUtils;

namespace SBKMIPOperations
{
	public class TElKMIPSignRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// An empty string means the Unique Identifier element is left out of the payload;
		/// LoadFromNode leaves it empty when the tag is absent.
		/// </summary>
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// Null means no Cryptographic Parameters element. A non-null value is an instance owned by
		/// this item, freed by Clear, Destroy and SetCryptographicParameters.
		/// </summary>
		protected internal TElKMIPCryptographicParameters FCryptographicParameters;
		/// <summary>
		/// An empty array means no Data element is written.
		/// </summary>
		protected internal byte[] FData;
		protected internal byte[] FCorrelationValue;
		/// <summary>
		/// The two indicators are written only when true, so a false flag and a missing element
		/// load back the same way.
		/// </summary>
		protected internal bool FInitIndicator;
		protected internal bool FFinalIndicator;

		/// <summary>
		/// Frees the current instance first. A non-null Value is then copied into a new instance
		/// through Assign, so the caller's object is never stored. A null Value leaves the field
		/// cleared.
		/// </summary>
		protected internal void SetCryptographicParameters(TElKMIPCryptographicParameters Value)
		{
			if (FCryptographicParameters !=  null)
			{
				object TempObj = FCryptographicParameters;
				// FreeAndNil takes an object by ref, so the field goes through a local and is read
				// back afterwards. The same pattern appears in Clear, Destroy and LoadFromNode.
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FCryptographicParameters = (TElKMIPCryptographicParameters)TempObj;
			}
			if (Value !=  null)
			{
				FCryptographicParameters = new TElKMIPCryptographicParameters();
				FCryptographicParameters.Assign(Value);
			}
		}

		protected internal void SetData(byte[] Value)
		{
			FData = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal void SetCorrelationValue(byte[] Value)
		{
			FCorrelationValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Resets every field to the constructor's defaults and frees the parameters. LoadFromNode
		/// calls it first so values from an earlier load do not survive.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			this.FUniqueIdentifier = "";
			this.FInitIndicator = false;
			this.FFinalIndicator = false;
			this.FData = SBUtils.__Global.EmptyArray<byte>();
			this.FCorrelationValue = SBUtils.__Global.EmptyArray<byte>();
			if (FCryptographicParameters !=  null)
			{
				object TempObj2 = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				FCryptographicParameters = (TElKMIPCryptographicParameters)TempObj2;
			}
		}

		/// <summary>
		/// UniqueIdentifier is the key reference written into the payload. UniqueID is a separate
		/// byte array passed to the base item together with the Sign operation code.
		/// </summary>
		public TElKMIPSignRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(SBKMIPCommon.__Global.SB_KMIP_OP_SIGN, UniqueID)
		{
			this.FCryptographicParameters = null;
			this.FInitIndicator = false;
			this.FFinalIndicator = false;
			this.FData = SBUtils.__Global.EmptyArray<byte>();
			this.FCorrelationValue = SBUtils.__Global.EmptyArray<byte>();
			this.FUniqueIdentifier = UniqueIdentifier;
		}

		/// <summary>
		/// Frees the owned parameters before the base tears down.
		/// </summary>
		public override void Destroy()
		{
			if (FCryptographicParameters !=  null)
			{
				object TempObj3 = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref TempObj3);
				FCryptographicParameters = (TElKMIPCryptographicParameters)TempObj3;
			}
			base.Destroy();
		}

		/// <summary>
		/// Adds no checks of its own, so both SaveToNode and LoadFromNode accept whatever the base
		/// considers set.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet();
			return result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			// Throws before anything is written, so ANode is left untouched for an unset item.
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError( "Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			// The payload node is appended after the base fields. Its returned index is used to
			// reach it for every child below.
			int ReqPayLoad = ANode.AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			if (this.FUniqueIdentifier != "")
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_TEXT_STRING, FUniqueIdentifier));
			}
			if (FCryptographicParameters !=  null)
			{
				// AddChildNode(null) appends an empty child and returns its index; the parameters
				// then write themselves into that child.
				FCryptographicParameters.SaveToNode(ANode[ReqPayLoad][ANode[ReqPayLoad].AddChildNode(null)], false);
			}
			// Children keep this order: identifier, parameters, data, correlation value, init,
			// final. For example, 3 data bytes with InitIndicator true and all else default give a
			// payload with only Data and Init Indicator.
			if (FData != null && FData.Length > 0)
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTE_STRING, FData));
			}
			if (FCorrelationValue != null && FCorrelationValue.Length > 0)
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTE_STRING, FCorrelationValue));
			}
			if (FInitIndicator)
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));
			}
			if (FFinalIndicator)
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));
			}
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			int ChildCount = 0, i = 0;
			bool UniqueIdentifierEncountered = false;
			bool CryptographicParametersEncountered = false;
			bool DataEncountered = false;
			bool CorrelationValueEncountered = false;
			bool InitIndicatorEncountered = false;
			bool FinalIndicatorEncountered = false;
			// Only a batch item node is accepted; any other tag goes straight to the "Wrong Tag
			// Name" error and leaves all fields as they were.
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				// BaseLoadFromNode returns the payload node's index, or -1 when there is none. i
				// is then reused as the loop counter.
				i = BaseLoadFromNode(ANode, true);
				if (i > -1)
				{
					TElKMIPNode PayLoadNode = ANode[i];
					ChildCount = PayLoadNode.ChildNodesCount;
					int tempVar = ChildCount - 1;
					for (i = 0;i <= tempVar;i++)
					{
						if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							// A repeated tag is reported, but the assignment below still runs, so
							// the last occurrence wins.
							if (UniqueIdentifierEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								UniqueIdentifierEncountered = true;
							}
							FUniqueIdentifier = PayLoadNode[i].ValueAsString;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
						{
							if (CryptographicParametersEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								CryptographicParametersEncountered = true;
							}
							// A new instance is created on every occurrence of the tag, including
							// duplicates.
							FCryptographicParameters = new TElKMIPCryptographicParameters();
							try
							{
								FCryptographicParameters.LoadFromNode(PayLoadNode[i], false);
							}
							catch (Exception)
							{
								// Any failure while parsing the parameters frees the partial
								// object, leaving the field null, and reports the failure through
								// ParsingError instead of letting the exception through.
								object TempObj4 = FCryptographicParameters;
								SBUtils.__Global.FreeAndNil(ref TempObj4);
								FCryptographicParameters = (TElKMIPCryptographicParameters)TempObj4;
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValidityValidation, "Invalid Cryptographic Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (DataEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								DataEncountered = true;
							}
							FData = PayLoadNode[i].ValueAsByteArray;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (CorrelationValueEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								CorrelationValueEncountered = true;
							}
							FCorrelationValue = PayLoadNode[i].ValueAsByteArray;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR))
						{
							if (InitIndicatorEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								InitIndicatorEncountered = true;
							}
							FInitIndicator = PayLoadNode[i].ValueAsBoolean;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR))
						{
							if (FinalIndicatorEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FinalIndicatorEncountered = true;
							}
							FFinalIndicator = PayLoadNode[i].ValueAsBoolean;
						}
						else
						{
							// Any tag not matched above is reported as unknown and its value is
							// ignored.
							SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keUnknownTagOrField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValidityValidation, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// Runs even after payload errors, so an incomplete item can be reported twice.
				if (!IsSet())
				{
					SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValidityValidation, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValidityValidation, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		/// <summary>
		/// Only another TElKMIPSignRequest is accepted. The base fields are copied first, then each
		/// own field through the same setters the properties use.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPSignRequest))
			{
				throw new SBKMIPConstants.EElKMIPError( "Invalid type cast");
			}
			base.Assign(Source);
			this.FUniqueIdentifier = (Source as TElKMIPSignRequest).UniqueIdentifier;
			this.SetData((Source as TElKMIPSignRequest).Data);
			this.SetCorrelationValue((Source as TElKMIPSignRequest).CorrelationValue);
			this.FInitIndicator = (Source as TElKMIPSignRequest).InitIndicator;
			this.FFinalIndicator = (Source as TElKMIPSignRequest).FinalIndicator;
			// Goes through SetCryptographicParameters, so this item gets its own instance and a
			// null source clears the field.
			this.SetCryptographicParameters((Source as TElKMIPSignRequest).CryptographicParameters);
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		/// <summary>
		/// The getter returns the owned instance itself, so changes made to it show up in later
		/// SaveToNode output.
		/// </summary>
		public TElKMIPCryptographicParameters CryptographicParameters
		{
			get { return FCryptographicParameters;}
			set { SetCryptographicParameters(value); }
		}

		/// <summary>
		/// The setter passes the value through CloneArray; the getter returns the stored array as
		/// it is.
		/// </summary>
		public byte[] Data
		{
			get { return FData;}
			set { SetData(value); }
		}

		public byte[] CorrelationValue
		{
			get { return FCorrelationValue;}
			set { SetCorrelationValue(value); }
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
