/*
 * Holds one KMIP key block (format type, compression type, key value, algorithm, length and
 * wrapping data) and converts it to and from a TElKMIPNode tree. Setters for the enumerated codes
 * accept only fixed ranges and throw EElKMIPError for anything else. Setters for the key value and
 * wrapping data free the current object and keep a fresh copy, so Clear and Destroy free what the
 * block holds. LoadFromNode clears the block, reads children in any order and builds the
 * structured key value only after the loop, because the factory needs the format type. SaveToNode
 * and LoadFromNode both require IsSet to hold.
 */
using System;
using SBKMIPConstants;
using SBUtils;
using SBBufferUtils;
using SBKMIPEncodingCommon;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPCommon
{
	/// <summary>
	/// Integer fields use 0 to mean "not set"; SaveToNode writes the optional ones only when they
	/// are greater than zero.
	/// </summary>
	public class TElKMIPKeyBlock : SBBaseClasses.TSBDisposableBase
	{
#region State

		/// <summary>
		/// Key format code, valid range 1..21; 0 after Clear means unset, and IsSet then fails.
		/// </summary>
		protected internal int FKeyFormatType;
		protected internal int FKeyCompressionType;
		/// <summary>
		/// Owned by the block; freed by Clear, Destroy and the setter. Null is a valid state.
		/// </summary>
		protected internal TElKMIPKeyValue FKeyValue;
		protected internal int FCryptographicAlgorithm;
		/// <summary>
		/// Never range-checked, unlike the other integer fields.
		/// </summary>
		protected internal int FCryptographicLength;
		protected internal TElKMIPKeyWrappingData FKeyWrappingData;

#endregion

#region Routines

		/// <summary>
		/// Accepts only 1..21; for example 22 throws and leaves the previous value in place.
		/// </summary>
		protected internal void SetKeyFormatType(int Value)
		{
			switch (Value)
			{
				default:
					throw new EElKMIPError("Unknown Key Format Type");
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
					FKeyFormatType = Value;
					break;
			}
		}

		/// <summary>
		/// Frees the current value first, so passing null leaves the block with no key value. The
		/// factory chooses the concrete subclass from Value, and Assign then copies its contents.
		/// The caller keeps ownership of Value.
		/// </summary>
		protected internal void SetKeyValue(TElKMIPKeyValue Value)
		{
			TElKMIPKeyValueFactory tmpKMIPKeyValueFactory = null;
			object tmp1;
			if (FKeyValue != null)
			{
				tmp1 = FKeyValue;
				SBUtils.__Global.FreeAndNil(ref tmp1);
				FKeyValue = (TElKMIPKeyValue)tmp1;
			}

			if (Value != null)
			{
				tmpKMIPKeyValueFactory = new TElKMIPKeyValueFactory();
				try
				{
					FKeyValue = tmpKMIPKeyValueFactory.CreateInstance(Value);
					FKeyValue.Assign(Value);
				}
				catch (Exception E)
				{
					// Failures are logged to the dumper only when one exists and its level is not
					// ddlNone; the exception is then rethrown unchanged.
					if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "SetKeyValue", E.Message);
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "SetKeyValue", "Key value with an error:");
						__Global.DumperKMIPKeyValue(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "SetKeyValue", Value);
					}

					throw;
				}
				finally
				{
					// The factory is freed whether creation succeeded or not.
					tmp1 = tmpKMIPKeyValueFactory;
					SBUtils.__Global.FreeAndNil(ref tmp1);
					tmpKMIPKeyValueFactory = (TElKMIPKeyValueFactory)tmp1;
				}
			}
		}

		/// <summary>
		/// Accepts only 1..4; any other code throws.
		/// </summary>
		protected internal void SetKeyCompressionType(int Value)
		{
			switch (Value)
			{
				default:
					throw new EElKMIPError("Unknown Key Compression Type");
				case 1:
				case 2:
				case 3:
				case 4:
					FKeyCompressionType = Value;
					break;
			}
		}

		/// <summary>
		/// Accepts only 1..27; any other code throws.
		/// </summary>
		protected internal void SetCryptographicAlgorithm(int Value)
		{
			switch (Value)
			{
				default:
					throw new EElKMIPError("Unknown Cryptographic Algorithm");
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
				case 27:
					FCryptographicAlgorithm = Value;
					break;
			}
		}

		/// <summary>
		/// Stores any value, including zero or negative. SaveToNode omits such values because it
		/// writes the length only when it is greater than zero.
		/// </summary>
		protected internal void SetCryptographicLength(int Value)
		{
			FCryptographicLength = Value;
		}

		/// <summary>
		/// Same copy semantics as SetKeyValue, except the copy is always a plain
		/// TElKMIPKeyWrappingData and not one chosen by a factory.
		/// </summary>
		protected internal void SetKeyWrappingData(TElKMIPKeyWrappingData Value)
		{
			object tmp0;
			if (FKeyWrappingData != null)
			{
				tmp0 = FKeyWrappingData;
				SBUtils.__Global.FreeAndNil(ref tmp0);
				FKeyWrappingData = (TElKMIPKeyWrappingData)tmp0;
			}

			if (Value != null)
			{
				FKeyWrappingData = new TElKMIPKeyWrappingData();
				FKeyWrappingData.Assign(Value);
			}
		}

		/// <summary>
		/// Frees both owned objects and zeroes every code, so IsSet is false afterwards until a
		/// format type is set.
		/// </summary>
		protected internal void Clear()
		{
			object tmp0;
			if (FKeyValue != null)
			{
				tmp0 = FKeyValue;
				SBUtils.__Global.FreeAndNil(ref tmp0);
				FKeyValue = (TElKMIPKeyValue)tmp0;
			}

			if (FKeyWrappingData != null)
			{
				tmp0 = FKeyWrappingData;
				SBUtils.__Global.FreeAndNil(ref tmp0);
				FKeyWrappingData = (TElKMIPKeyWrappingData)tmp0;
			}

			FKeyFormatType = 0;
			FKeyCompressionType = 0;
			FCryptographicAlgorithm = 0;
			FCryptographicLength = 0;
		}

#endregion

		public TElKMIPKeyBlock() : base()
		{
			// Nulled before Clear so that Clear finds nothing to free on a new object.
			FKeyValue = null;
			FKeyWrappingData = null;

			Clear();
		}

		/// <summary>
		/// An out-of-range format type makes the constructor throw.
		/// </summary>
		public TElKMIPKeyBlock(int KeyFormatType) : this()
		{
			SetKeyFormatType(KeyFormatType);
		}

		/// <summary>
		/// Owned children are freed before the base class teardown.
		/// </summary>
		public override void Destroy()
		{
			object tmp0;
			if (FKeyValue != null)
			{
				tmp0 = FKeyValue;
				SBUtils.__Global.FreeAndNil(ref tmp0);
				FKeyValue = (TElKMIPKeyValue)tmp0;
			}

			if (FKeyWrappingData != null)
			{
				tmp0 = FKeyWrappingData;
				SBUtils.__Global.FreeAndNil(ref tmp0);
				FKeyWrappingData = (TElKMIPKeyWrappingData)tmp0;
			}

			base.Destroy();
		}

		public bool IsSet()
		{
			// A format type is mandatory and the key value is optional, but a present key value
			// must report IsSet itself. Example: format 1 with no key value gives true; format 0
			// gives false whatever else is set.
			bool Result = FKeyFormatType > 0 && (FKeyValue != null ? FKeyValue != null && FKeyValue.IsSet() : true);

			return Result;
		}

		/// <summary>
		/// Throws before touching ANode if the block is incomplete. It then turns ANode into the
		/// key block structure and appends children in a fixed order: format type, compression, key
		/// value, algorithm, length, wrapping data.
		/// </summary>
		public void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Key Block");
			}

			ANode.TagName = (byte[])SB_KMIP_TAG_KEY_BLOCK;
			ANode.TagType = 1;

			ANode.AddChildNode(new TElKMIPNode((byte[])SB_KMIP_TAG_KEY_FORMAT_TYPE, 5, FKeyFormatType, null));

			if (FKeyCompressionType > 0)
			{
				ANode.AddChildNode(new TElKMIPNode((byte[])SB_KMIP_TAG_KEY_COMPRESSION_TYPE, 5, FKeyCompressionType, null));
			}

			if (FKeyValue != null)
			{
				// AddChildNode(null) returns the index of a new empty child, which the key value
				// then fills in place.
				FKeyValue.SaveToNode(ANode[ANode.AddChildNode(null)]);
			}

			if (FCryptographicAlgorithm > 0)
			{
				ANode.AddChildNode(new TElKMIPNode((byte[])SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM, 5, FCryptographicAlgorithm, null));
			}

			if (FCryptographicLength > 0)
			{
				ANode.AddChildNode(new TElKMIPNode((byte[])SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH, 2, FCryptographicLength, null));
			}

			if (FKeyWrappingData != null)
			{
				FKeyWrappingData.SaveToNode(ANode[ANode.AddChildNode(null)]);
			}
		}

		/// <summary>
		/// Rejects any node not tagged as a key block. Clear runs before reading, so values from an
		/// earlier load never mix in.
		/// </summary>
		public void LoadFromNode(TElKMIPNode ANode)
		{
			int IntValue = 0;
			int AttributeCounter = 0;
			int ValueAttributeIndex = -1;
			TElKMIPKeyValueFactory tmpKMIPKeyValueFactory = null;

			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_KEY_BLOCK))
			{
				Clear();

				// Children may come in any order; when a tag repeats, the later one overwrites the
				// earlier. Unknown tags are skipped without error.
				for (AttributeCounter = 0; AttributeCounter < ANode.ChildNodesCount; AttributeCounter++)
				{
					if (SBBufferUtils.__Global.CompareContent(ANode[AttributeCounter].TagName, SB_KMIP_TAG_KEY_FORMAT_TYPE))
					{ // Key Format Type
						IntValue = ANode[AttributeCounter].ValueAsInteger;
						// Checks the same range as SetKeyFormatType, so invalid input throws here
						// with the same message.
						switch (IntValue)
						{
							default:
								throw new EElKMIPError("Unknown Key Format Type");
							case 1:
							case 2:
							case 3:
							case 4:
							case 5:
							case 6:
							case 7:
							case 8:
							case 9:
							case 10:
							case 11:
							case 12:
							case 13:
							case 14:
							case 15:
							case 16:
							case 17:
							case 18:
							case 19:
							case 20:
							case 21:
								SetKeyFormatType(IntValue);
								break;
						}
					}
					else if (SBBufferUtils.__Global.CompareContent(ANode[AttributeCounter].TagName, SB_KMIP_TAG_KEY_COMPRESSION_TYPE))
					{ // Key Compression Type
						IntValue = ANode[AttributeCounter].ValueAsInteger;
						switch (IntValue)
						{
							default:
								throw new EElKMIPError("Unknown Key Compression Type");
							case 1:
							case 2:
							case 3:
							case 4:
								SetKeyCompressionType(IntValue);
								break;
						}
					}
					else if (SBBufferUtils.__Global.CompareContent(ANode[AttributeCounter].TagName, SB_KMIP_TAG_KEY_VALUE))
					{ // Key Value
						// A byte-array child is kept as raw wrapped key bytes right away. Any
						// other form only records its index, because parsing it needs the format
						// type, which may appear after the key value.
						if (ANode[AttributeCounter].TagType == 8)
						{
							FKeyValue = new TElKMIPWrappedKeyValue(ANode[AttributeCounter].ValueAsByteArray);
						}
						else
						{
							ValueAttributeIndex = AttributeCounter;
						}
					}
					else if (SBBufferUtils.__Global.CompareContent(ANode[AttributeCounter].TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM))
					{ // Cryptographic Algorithm
						IntValue = ANode[AttributeCounter].ValueAsInteger;
						switch (IntValue)
						{
							default:
								throw new EElKMIPError("Unknown Cryptographic Algorithm");
							case 1:
							case 2:
							case 3:
							case 4:
							case 5:
							case 6:
							case 7:
							case 8:
							case 9:
							case 10:
							case 11:
							case 12:
							case 13:
							case 14:
							case 15:
							case 16:
							case 17:
							case 18:
							case 19:
							case 20:
							case 21:
							case 22:
							case 23:
							case 24:
							case 25:
							case 26:
							case 27:
								SetCryptographicAlgorithm(IntValue);
								break;
						}
					}
					else if (SBBufferUtils.__Global.CompareContent(ANode[AttributeCounter].TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH))
					{ // Cryptographic Length
						SetCryptographicLength(ANode[AttributeCounter].ValueAsInteger);
					}
					else if (SBBufferUtils.__Global.CompareContent(ANode[AttributeCounter].TagName, SB_KMIP_TAG_KEY_WRAPPING_DATA))
					{ // Key Wrapping Data
						// Wrapping data parses itself from its own child node.
						FKeyWrappingData = new TElKMIPKeyWrappingData();
						FKeyWrappingData.LoadFromNode(ANode[AttributeCounter]);
					}
				}

				// A structured key value is parsed only when a format type was also seen. Without
				// one, the value is dropped, and the IsSet check below throws because the format
				// type is still 0.
				if (ValueAttributeIndex > -1 && FKeyFormatType > 0)
				{
					tmpKMIPKeyValueFactory = new TElKMIPKeyValueFactory();
					try
					{
						// The factory chooses the key value class from the format type and the
						// node; LoadFromNode then fills it in. On failure the whole parent node is
						// dumped before the exception is rethrown.
						FKeyValue = tmpKMIPKeyValueFactory.CreateInstance(FKeyFormatType, ANode[ValueAttributeIndex]);
						FKeyValue.LoadFromNode(ANode[ValueAttributeIndex]);
					}
					catch (Exception E)
					{
						if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "LoadFromNode", E.Message);
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "LoadFromNode", "Node with an error:");
							SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPKeyBlock", "LoadFromNode", ANode);
						}

						throw;
					}
					finally
					{
						object tmp0 = tmpKMIPKeyValueFactory;
						SBUtils.__Global.FreeAndNil(ref tmp0);
						tmpKMIPKeyValueFactory = (TElKMIPKeyValueFactory)tmp0;
					}
				}

				// Catches a missing format type and a key value that loaded but reports itself
				// unset.
				if (!IsSet())
				{
					throw new EElKMIPError("Invalid Key Block");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Source must be non-null. Scalar codes are copied straight into the fields, bypassing the
		/// range checks. Key value and wrapping data are copied through their setters, so the two
		/// blocks never share child objects.
		/// </summary>
		public void Assign(TElKMIPKeyBlock Source)
		{
			Clear();
			FKeyFormatType = Source.KeyFormatType;
			FKeyCompressionType = Source.KeyCompressionType;
			FCryptographicAlgorithm = Source.CryptographicAlgorithm;
			FCryptographicLength = Source.CryptographicLength;
			SetKeyValue(Source.KeyValue);
			SetKeyWrappingData(Source.KeyWrappingData);
		}

		public int KeyFormatType
		{
			get
			{
				return FKeyFormatType;
			}
			set
			{
				SetKeyFormatType(value);
			}
		}
		
		public int KeyCompressionType
		{
			get
			{
				return FKeyCompressionType;
			}
			set
			{
				SetKeyCompressionType(value);
			}
		}

		/// <summary>
		/// The getter returns the owned instance, and the block will free it later; the setter
		/// stores a copy instead of the passed object.
		/// </summary>
		public TElKMIPKeyValue KeyValue
		{
			get
			{
				return FKeyValue;
			}
			set
			{
				SetKeyValue(value);
			}
		}

		public int CryptographicAlgorithm
		{
			get
			{
				return FCryptographicAlgorithm;
			}
			set
			{
				SetCryptographicAlgorithm(value);
			}
		}

		public int CryptographicLength
		{
			get
			{
				return FCryptographicLength;
			}
			set
			{
				SetCryptographicLength(value);
			}
		}

		public TElKMIPKeyWrappingData KeyWrappingData
		{
			get
			{
				return FKeyWrappingData;
			}
			set
			{
				SetKeyWrappingData(value);
			}
		}
	}
}
