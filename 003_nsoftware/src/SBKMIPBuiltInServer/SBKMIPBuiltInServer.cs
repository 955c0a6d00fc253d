/*
 * Keeps per-operation state for multi-part KMIP work, keyed by correlation value, and writes
 * search parameters to the dumper. Each Saving list holds parallel lists that share one index per
 * entry. Add appends to every list and returns that index. Lookups scan the correlation values for
 * the first entry CompareContent reports equal and read the same index from the other lists, and
 * removals delete that index from all of them. The encrypt list also gathers data chunks per entry
 * through ModifyData. TElKMIPSearchParam carries a name, a count and one typed value or range
 * chosen by DataType, which DumperKMIPSearchParam writes out line by line.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SBKMIPBuiltInServer
{
	using SBUtils;
	using SBDumper;
	using SBX509;
	using SBConstants;
	using SBRDN;
	using SBStrUtils;

	public class __Global
	{
		public const int SB_KMIP_DEFAULT_CERT_CRYPTO_LENGTH = 32;
		
		public const int SB_KMIP_DEFAULT_PUBLICKEY_CRYPTO_LENGTH = 2048;
		
		public const int SB_KMIP_DEFAULT_ECKEY_CRYPTO_LENGTH = 521;
		
		public const string SB_KMIP_CUSTOM_ATTRIBUTE_LIST_NAME = "Custom Attribute List";
		
		public const int SB_KMIP_DEFAULT_GROUP_LENGTH = 10;
		
		public const int SB_KMIP_DEFAULT_ID_LENGTH = 10;
		
		public const int SB_KMIP_DEFAULT_CORRELATION_LENGTH = 10;
		
		public const string SIllegalHashAlgorithm = "Illegal hash algorithm";
		
		public const string SIllegalHMACAlgorithm = "Illegal HMAC algorithm";
		
		public const string SIncorrectAttributes = "Incorrect attributes for search";
		
		public const string SErrorSavingData = "Error saving data";
		
		public const string SIllegalCryptoAlgorithm = "Illegal crypto algorithm";
		
		public const string SMismatchedCryptoAlgorithm = "Mismatched crypto algorithm";
		
		public const string SMultiPartPublicKeyEncryptNotSupport = "Multi-part encryption with public key not supported";
		
		public const string SMultiPartCCMEncryptNotSupport = "Multi-part encryption in CCM mode not supported";
		
		public const string SMultiPartPrivateKeyDecryptNotSupport = "Multi-part decryption with private key not supported";
		
		public const string SMultiPartCCMDecryptNotSupport = "Multi-part decryption in CCM mode not supported";
		
		public const string SMultiPartSignatureVerifyNotSupport = "Multi-part signature verify not supported";
		
		public const string SIllegalObjectType = "Illegal object type";

		public const string SEmptyStoreFileName = "StoreFileName must not be empty";

		/// <summary>
		/// Writes a search parameter to the global dumper, one line per field; nothing is written
		/// when no dumper is set or its level is ddlNone. Dumper() is fetched again for every line
		/// rather than held in a local.
		/// </summary>
		internal static void DumperKMIPSearchParam(TSBDumperDetailLevel Level, string ObjectId, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, TElKMIPSearchParam SearchParam)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Name: " + SearchParam.Name);
				SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Count: " + SBStrUtils.__Global.IntToStr(SearchParam.Count));
				SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Multiple: " + SBUtils.__Global.SBBoolToStr(SearchParam.Multiple));
				// DataType picks what is written: 0 a string, 1 an integer range, 2 a date-time
				// range, 3 a boolean and 4 a byte array; any other value stops after the Multiple
				// line.
				switch (SearchParam.DataType)
				{
					case 0:
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: String");
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + SearchParam.StringValue);
						break;
					case 1:
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: Integer");
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Min value: " + SBStrUtils.__Global.IntToStr(SearchParam.MinIntValue));
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Max value: " + SBStrUtils.__Global.IntToStr(SearchParam.MaxIntValue));
						break;
					case 2:
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: DateTime");
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Min value: " + SBDateUtils.__Global.DateTimeToString(SearchParam.MinDateTimeValue));
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Max value: " + SBDateUtils.__Global.DateTimeToString(SearchParam.MaxDateTimeValue));
						break;
					case 3:
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: Boolean");
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + SBUtils.__Global.SBBoolToStr(SearchParam.BoolValue));
						break;
					case 4:
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: ByteArray");
						SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value:");
						// A null ByteValue is given a length of 0 instead of being dereferenced.
						SBDumper.__Global.Dumper().WriteBinary(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, SearchParam.ByteValue, 0, SearchParam.ByteValue != null ? SearchParam.ByteValue.Length : 0);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Describes one attribute search condition: Name, Count and Multiple are set for every type,
	/// while DataType decides which value field is meaningful, with the Min/Max pairs forming a
	/// range for integers and date-times.
	/// </summary>
	public class TElKMIPSearchParam : SBBaseClasses.TSBDisposableBase
	{
		internal string FName;
		
		internal int FCount;
		
		internal short FDataType;
		
		internal string FStringValue;
		
		internal int FMinIntValue;
		
		internal int FMaxIntValue;
		
		internal DateTime FMinDateTimeValue;
		
		internal DateTime FMaxDateTimeValue;
		
		internal bool FBoolValue;
		
		internal byte[] FByteValue;
		
		internal bool FMultiple;
		
		/// <summary>
		/// Backs the ByteValue setter and stores what CloneArray returns for the given array.
		/// </summary>
		internal void SetByteValue(byte[] Value)
		{
			this.FByteValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		public string Name
		{
			get { return FName; }
			set { FName = value; }
		}

		public int Count
		{
			get { return FCount; }
			set { FCount = value; }
		}

		public short DataType
		{
			get { return FDataType; }
			set { FDataType = value; }
		}

		public string StringValue
		{
			get { return FStringValue; }
			set { FStringValue = value; }
		}

		public int MinIntValue
		{
			get { return FMinIntValue; }
			set { FMinIntValue = value; }
		}

		public int MaxIntValue
		{
			get { return FMaxIntValue; }
			set { FMaxIntValue = value; }
		}

		public DateTime MinDateTimeValue
		{
			get { return FMinDateTimeValue; }
			set { FMinDateTimeValue = value; }
		}

		public DateTime MaxDateTimeValue
		{
			get { return FMaxDateTimeValue; }
			set { FMaxDateTimeValue = value; }
		}

		public bool BoolValue
		{
			get { return FBoolValue; }
			set { FBoolValue = value; }
		}

		public byte[] ByteValue
		{
			get { return FByteValue; }
			set { this.SetByteValue(value); }
		}

		public bool Multiple
		{
			get { return FMultiple; }
			set { FMultiple = value; }
		}

		public TElKMIPSearchParam() : base()
		{
		}
	}

	/// <summary>
	/// Derives from __Global with no members of its own, so the constants and the dump helper are
	/// reachable through Unit as well.
	/// </summary>
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}

	/// <summary>
	/// Holds an object's index, kind and type; the setters make no checks on the values.
	/// </summary>
	public class TElKMIPStorageObject : SBBaseClasses.TSBDisposableBase
	{
		internal int FObjectIndex;
		
		internal short FObjectKind;
		
		internal int FObjectType;

		public int ObjectIndex
		{
			get { return FObjectIndex; }
			set { FObjectIndex = value; }
		}

		public short ObjectKind
		{
			get { return FObjectKind; }
			set { FObjectKind = value; }
		}

		public int ObjectType
		{
			get { return FObjectType; }
			set { FObjectType = value; }
		}

		public TElKMIPStorageObject() : base()
		{
		}
	}

	/// <summary>
	/// Tracks multi-part encryption state in four parallel lists: entry i is FCorrelationValues[i],
	/// FIVs[i], FDatas[i] and FCryptoList[i], so every change must touch all four at the same
	/// index.
	/// </summary>
	public class TElKMIPSavingEncryptList : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBLists.TElByteArrayList FCorrelationValues;
		
		protected internal SBLists.TElByteArrayList FIVs;
		
		protected internal SBLists.TElByteArrayList FDatas;
		
		protected internal SBLists.ArrayList FCryptoList;

		/// <summary>
		/// Returns null for an index at or past the end instead of throwing; with 3 entries, index
		/// 3 gives null.
		/// </summary>
		protected internal SBCustomCrypto.TElCustomCrypto GetCryptos(int Index)
		{
			SBCustomCrypto.TElCustomCrypto result;
			if (Index < FCryptoList.Count)
				result = FCryptoList[Index] as SBCustomCrypto.TElCustomCrypto;
			else
				result = null;
			return result;
		}

		/// <summary>
		/// Count comes from the correlation values, which match the other lists while all four stay
		/// in step.
		/// </summary>
		protected internal int GetCount()
		{
			int result = FCorrelationValues.Count;
			return result;
		}

		public TElKMIPSavingEncryptList() : base()
		{
			FCorrelationValues = new SBLists.TElByteArrayList();
			FIVs = new SBLists.TElByteArrayList();
			FDatas = new SBLists.TElByteArrayList();
			FCryptoList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Clears the entries, then frees each list. FreeAndNil takes an object by reference, so
		/// each field is copied to a local of type object, passed in, and the result is cast back
		/// into the field.
		/// </summary>
		public override void Destroy()
		{
			if (FCorrelationValues.Count > 0)
				this.Clear();
			object list = FCorrelationValues;
			SBUtils.__Global.FreeAndNil(ref list);
			FCorrelationValues = list as SBLists.TElByteArrayList;
			list = FIVs;
			SBUtils.__Global.FreeAndNil(ref list);
			FIVs = list as SBLists.TElByteArrayList;
			list = FDatas;
			SBUtils.__Global.FreeAndNil(ref list);
			FDatas = list as SBLists.TElByteArrayList;
			list = FCryptoList;
			SBUtils.__Global.FreeAndNil(ref list);
			FCryptoList = list as SBLists.ArrayList;
			base.Destroy();
		}

		/// <summary>
		/// Appends one entry to all four lists and returns the index reported by the correlation
		/// list. Data starts as an empty array and grows through ModifyData. Duplicate correlation
		/// values are accepted, but the lookups only find the first.
		/// </summary>
		public int Add(byte[] CorrelationValue, byte[] IV, SBCustomCrypto.TElCustomCrypto Crypto)
		{
			int result;
			result = FCorrelationValues.Add(CorrelationValue);
			FIVs.Add(IV);
			FDatas.Add(SBUtils.__Global.EmptyArray());
			FCryptoList.Add(Crypto);
			return result;
		}

		/// <summary>
		/// Frees the crypto object at Index before dropping it, then deletes the same index from
		/// the other three lists so they stay aligned.
		/// </summary>
		public void Remove(int Index)
		{
			(FCryptoList[Index] as SBCustomCrypto.TElCustomCrypto).Free();
			FCryptoList.RemoveAt(Index);
			FCorrelationValues.Delete(Index);
			FIVs.Delete(Index);
			FDatas.Delete(Index);
		}

		public void Clear()
		{
			FCryptoList.Clear();
			this.CorrelationValues.Clear();
			FIVs.Clear();
			FDatas.Clear();
		}

		/// <summary>
		/// Scans from index 0 and returns the crypto object of the first match, or null. stop
		/// becomes Count after the increment, so with 3 entries i runs 0, 1, 2; an empty list skips
		/// the loop.
		/// </summary>
		public SBCustomCrypto.TElCustomCrypto GetCryptoByCorrelationValue(byte[] CorrelationValue)
		{
			int i;
			SBCustomCrypto.TElCustomCrypto result;
			result = null;
			int stop = FCorrelationValues.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						result = FCryptoList[i] as SBCustomCrypto.TElCustomCrypto;
						break;
					}
				i++; } while (i != stop);
			}
			return result;
		}

		/// <summary>
		/// Same scan as GetCryptoByCorrelationValue, but returns the IV at the match, or an empty
		/// array when nothing matches.
		/// </summary>
		public byte[] GetIVByCorrelationValue(byte[] CorrelationValue)
		{
			int i;
			byte[] result;
			result = SBUtils.__Global.EmptyArray();
			int stop = FCorrelationValues.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						result = FIVs[i];
						break;
					}
				i++; } while (i != stop);
			}
			return result;
		}

		/// <summary>
		/// Returns the data gathered so far for the first matching entry, or an empty array when no
		/// entry matches.
		/// </summary>
		public byte[] GetDataByCorrelationValue(byte[] CorrelationValue)
		{
			int i;
			byte[] result;
			result = SBUtils.__Global.EmptyArray();
			int stop = FCorrelationValues.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						result = FDatas[i];
						break;
					}
				i++; } while (i != stop);
			}
			return result;
		}

		/// <summary>
		/// Appends Data after the matching entry's stored data: 16 stored bytes plus 8 new bytes
		/// leave 24 bytes, in that order. An unknown correlation value changes nothing.
		/// </summary>
		public void ModifyData(byte[] CorrelationValue, byte[] Data)
		{
			int i;
			int stop = FCorrelationValues.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						FDatas[i] = SBBufferUtils.__Global.SBConcatArrays(FDatas[i], Data);
						break;
					}
				i++; } while (i != stop);
			}
		}

		/// <summary>
		/// Deletes the first match from all four lists. The crypto object is read at i after the
		/// other three lists shrink, which still finds the right one because FCryptoList has not
		/// shifted yet; it is freed before it is removed.
		/// </summary>
		public void RemoveByCorrelationValue(byte[] CorrelationValue)
		{
			int i;
			int stop = FCorrelationValues.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						FCorrelationValues.Delete(i);
						FIVs.Delete(i);
						FDatas.Delete(i);
						(FCryptoList[i] as SBCustomCrypto.TElCustomCrypto).Free();
						FCryptoList.RemoveAt(i);
						break;
					}
				i++; } while (i != stop);
			}
		}

		/// <summary>
		/// IndexerName gives the indexer the name Cryptos for other .NET languages; it reads
		/// through GetCryptos, so indexes at or past the end give null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Cryptos")]
		public SBCustomCrypto.TElCustomCrypto this[int Index]
		{
			get { return GetCryptos(Index); }
		}

		/// <summary>
		/// Returns the list itself, which shares its indexes with IVs, Datas and the crypto list.
		/// </summary>
		public SBLists.TElByteArrayList CorrelationValues
		{
			get { return FCorrelationValues; }
		}

		public SBLists.TElByteArrayList IVs
		{
			get { return FIVs; }
		}

		public SBLists.TElByteArrayList Datas
		{
			get { return FDatas; }
		}

		public int Count
		{
			get { return GetCount(); }
		}

	}

	/// <summary>
	/// Tracks multi-part signing state in three parallel lists: correlation value, crypto object
	/// and hash function share one index per entry.
	/// </summary>
	public class TElKMIPSavingSignList : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBLists.TElByteArrayList FCorrelationValues;
		
		protected internal SBLists.ArrayList FCryptoList;
		
		protected internal SBLists.ArrayList FHashList;

		protected internal SBCustomCrypto.TElCustomCrypto GetCryptos(int Index)
		{
			SBCustomCrypto.TElCustomCrypto result;
			if (Index < FCryptoList.Count)
				result = FCryptoList[Index] as SBCustomCrypto.TElCustomCrypto;
			else
				result = null;
			return result;
		}

		/// <summary>
		/// Same bounds rule as GetCryptos, applied to the hash list.
		/// </summary>
		protected internal SBHashFunction.TElHashFunction GetHashes(int Index)
		{
			SBHashFunction.TElHashFunction result;
			if (Index < FHashList.Count)
				result = FHashList[Index] as SBHashFunction.TElHashFunction;
			else
				result = null;
			return result;
		}

		protected internal int GetCount()
		{
			int result = FCorrelationValues.Count;
			return result;
		}

		public TElKMIPSavingSignList() : base()
		{
			FCorrelationValues = new SBLists.TElByteArrayList();
			FCryptoList = new SBLists.ArrayList();
			FHashList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Clears the entries, then frees the three lists through a local object variable, since
		/// FreeAndNil takes a ref object.
		/// </summary>
		public override void Destroy()
		{
			if (FCorrelationValues.Count > 0)
				this.Clear();
			object list = FCorrelationValues;
			SBUtils.__Global.FreeAndNil(ref list);
			FCorrelationValues = list as SBLists.TElByteArrayList;
			list = FCryptoList;
			SBUtils.__Global.FreeAndNil(ref list);
			FCryptoList = list as SBLists.ArrayList;
			list = FHashList;
			SBUtils.__Global.FreeAndNil(ref list);
			FHashList = list as SBLists.ArrayList;
			base.Destroy();
		}

		/// <summary>
		/// Appends the hash before the crypto object; both go to the end, so they land at the index
		/// returned from the correlation list.
		/// </summary>
		public int Add(byte[] CorrelationValue, SBCustomCrypto.TElCustomCrypto Crypto, SBHashFunction.TElHashFunction Hash)
		{
			int result;
			result = FCorrelationValues.Add(CorrelationValue);
			FHashList.Add(Hash);
			FCryptoList.Add(Crypto);
			return result;
		}

		/// <summary>
		/// Frees and removes the hash and crypto object at Index, then deletes the correlation
		/// value, keeping the three lists aligned.
		/// </summary>
		public void Remove(int Index)
		{
			(FHashList[Index] as SBHashFunction.TElHashFunction).Free();
			FHashList.RemoveAt(Index);
			(FCryptoList[Index] as SBCustomCrypto.TElCustomCrypto).Free();
			FCryptoList.RemoveAt(Index);
			FCorrelationValues.Delete(Index);
		}

		public void Clear()
		{
			FHashList.Clear();
			FCryptoList.Clear();
			this.CorrelationValues.Clear();
		}

		/// <summary>
		/// Returns the crypto object of the first entry whose correlation value matches, or null;
		/// an empty list skips the loop.
		/// </summary>
		public SBCustomCrypto.TElCustomCrypto GetCryptoByCorrelationValue(byte[] CorrelationValue)
		{
			int i;
			SBCustomCrypto.TElCustomCrypto result;
			result = null;
			int stop = FCorrelationValues.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						result = FCryptoList[i] as SBCustomCrypto.TElCustomCrypto;
						break;
					}
				i++; } while (i != stop);
			}
			return result;
		}

		/// <summary>
		/// Same scan, returning the hash function of the first match, or null.
		/// </summary>
		public SBHashFunction.TElHashFunction GetHashFuncByCorrelationValue(byte[] CorrelationValue)
		{
			int i;
			SBHashFunction.TElHashFunction result;
			result = null;
			int stop = FCorrelationValues.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						result = FHashList[i] as SBHashFunction.TElHashFunction;
						break;
					}
				i++; } while (i != stop);
			}
			return result;
		}

		/// <summary>
		/// Removes the first match from all three lists. The hash and crypto lists are read at i
		/// after the correlation value is deleted, which still finds the right objects because only
		/// the correlation list has shifted.
		/// </summary>
		public void RemoveByCorrelationValue(byte[] CorrelationValue)
		{
			int i;
			int stop = FCorrelationValues.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						FCorrelationValues.Delete(i);
						(FHashList[i] as SBHashFunction.TElHashFunction).Free();
						FHashList.RemoveAt(i);
						(FCryptoList[i] as SBCustomCrypto.TElCustomCrypto).Free();
						FCryptoList.RemoveAt(i);
						break;
					}
				i++; } while (i != stop);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Cryptos")]
		public SBCustomCrypto.TElCustomCrypto this[int Index]
		{
			get { return GetCryptos(Index); }
		}

		/// <summary>
		/// Method form of indexed hash access, with the same null result for indexes at or past the
		/// end.
		/// </summary>
		public SBHashFunction.TElHashFunction get_Hashes(int Index)
		{
			return GetHashes(Index);
		}

		public SBLists.TElByteArrayList CorrelationValues
		{
			get { return FCorrelationValues; }
		}

		public int Count
		{
			get { return GetCount(); }
		}
	}

	/// <summary>
	/// Tracks multi-part hashing state: each correlation value is paired with the hash function at
	/// the same index.
	/// </summary>
	public class TElKMIPSavingHashList : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBLists.TElByteArrayList FCorrelationValues;
		
		protected internal SBLists.ArrayList FHashList;

		protected internal SBHashFunction.TElHashFunction GetHashes(int Index)
		{
			SBHashFunction.TElHashFunction result;
			if (Index < FHashList.Count)
				result = FHashList[Index] as SBHashFunction.TElHashFunction;
			else
				result = null;
			return result;
		}

		protected internal int GetCount()
		{
			int result = FCorrelationValues.Count;
			return result;
		}

		public TElKMIPSavingHashList() : base()
		{
			FCorrelationValues = new SBLists.TElByteArrayList();
			FHashList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Clears the entries, then frees both lists with the same object-local pattern as the
		/// other saving lists.
		/// </summary>
		public override void Destroy()
		{
			if (FCorrelationValues.Count > 0)
				this.Clear();
			object list = FCorrelationValues;
			SBUtils.__Global.FreeAndNil(ref list);
			FCorrelationValues = list as SBLists.TElByteArrayList;
			list = FHashList;
			SBUtils.__Global.FreeAndNil(ref list);
			FHashList = list as SBLists.ArrayList;
			base.Destroy();
		}

		/// <summary>
		/// Appends both parts and returns the new entry's index; duplicate correlation values are
		/// kept, but only the first is found by the lookups.
		/// </summary>
		public int Add(byte[] CorrelationValue, SBHashFunction.TElHashFunction Hash)
		{
			int result;
			result = FCorrelationValues.Add(CorrelationValue);
			FHashList.Add(Hash);
			return result;
		}

		/// <summary>
		/// Frees the hash function at Index, then removes it and its correlation value.
		/// </summary>
		public void Remove(int Index)
		{
			(FHashList[Index] as SBHashFunction.TElHashFunction).Free();
			FHashList.RemoveAt(Index);
			FCorrelationValues.Delete(Index);
		}

		public void Clear()
		{
			FHashList.Clear();
			this.CorrelationValues.Clear();
		}

		/// <summary>
		/// Returns the hash function of the first matching entry, or null when none matches or the
		/// list is empty.
		/// </summary>
		public SBHashFunction.TElHashFunction GetHashFuncByCorrelationValue(byte[] CorrelationValue)
		{
			int i;
			SBHashFunction.TElHashFunction result;
			result = null;
			int stop = FCorrelationValues.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						result = FHashList[i] as SBHashFunction.TElHashFunction;
						break;
					}
				i++; } while (i != stop);
			}
			return result;
		}

		/// <summary>
		/// Deletes the first match: the correlation value goes first, then the hash function at the
		/// same i is freed and removed.
		/// </summary>
		public void RemoveByCorrelationValue(byte[] CorrelationValue)
		{
			int i;
			int stop = FCorrelationValues.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						FCorrelationValues.Delete(i);
						(FHashList[i] as SBHashFunction.TElHashFunction).Free();
						FHashList.RemoveAt(i);
						break;
					}
				i++; } while (i != stop);
			}
		}

		/// <summary>
		/// Named Hashes for other .NET languages; indexes at or past the end give null through
		/// GetHashes.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Hashes")]
		public SBHashFunction.TElHashFunction this[int Index]
		{
			get { return GetHashes(Index); }
		}

		public SBLists.TElByteArrayList CorrelationValues
		{
			get { return FCorrelationValues; }
		}

		public int Count
		{
			get { return GetCount(); }
		}
	}
}
