/*
 * Keeps a list of attributes as three parallel lists, one entry per index: the attribute type
 * bytes, the attribute's encoded bytes, and a list of its values. SetCount, Remove, Copy and Clear
 * change all three lists together so they stay the same length. LoadFromBuffer reads a single
 * ASN.1 SET (tag 49) through ProcessAttributes, and SaveToBuffer writes one through
 * SaveAttributes. SortLexicographically first encodes any attribute whose encoded bytes are empty.
 * It then sorts all three lists by those encoded bytes.
 */
using System;

using SBASN1Tree;
using SBBaseClasses;
using SBBufferUtils;
using SBConstants;
using SBLists;
using SBUtils;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBPKCS7Utils.__Global;

namespace SBPKCS7Utils
{
	// TElPKCS7Attributes class
	public class TElPKCS7Attributes : TSBDisposableBase
	{
		/// <summary>
		/// Attribute type bytes for each index. SortLexicographically writes them as the content of
		/// a tag-6 (OID) field.
		/// </summary>
		internal TElByteArrayList FAttributes;
		/// <summary>
		/// Encoded attribute for each index. An empty entry means it has not been built yet and is
		/// filled on demand.
		/// </summary>
		internal TElByteArrayList FRawAttributeSequences;
		/// <summary>
		/// Holds one TElByteArrayList per index with that attribute's values. Destroy, Remove and
		/// Clear free each list.
		/// </summary>
		internal ArrayList FValues;

		/// <summary>
		/// Quicksorts the range [L, R] by encoded bytes using CompareZeroPadded. It swaps entries
		/// in all three lists at the same indexes so they stay aligned. It recurses on the left
		/// part and loops on the right part.
		/// </summary>
		internal void QuickSort(int L, int R)
		{
			int I;
			int J;
			int P;
			byte[] T;
			byte[] Temp = null;

			SetLength(ref Temp, 0);

		    do {
		        I = L;
		        J = R;
		        // The pivot is the midpoint, e.g. L=0, R=5 gives P=2. T is read once here, so
		        // later swaps do not change the pivot value.
		        P = (L + R) >> 1;
		        T = get_RawAttributeSequences(P);
		        do {
		            while (CompareZeroPadded(get_RawAttributeSequences(I), T) < 0)
			            I++;
		            while (CompareZeroPadded(get_RawAttributeSequences(J), T) > 0)
			            J--;
		            if (I <= J)
		            {
				        
				        if (I != J)
				        {
			              Temp = get_RawAttributeSequences(I);
			              set_RawAttributeSequences(I, get_RawAttributeSequences(J));
			              set_RawAttributeSequences(J, CloneArray(Temp));

			              Temp = GetAttribute(I);
			              SetAttribute(I, GetAttribute(J));
			              SetAttribute(J, CloneArray(Temp));

			              object Tmp = FValues[I];
			              FValues[I] = FValues[J];
			              FValues[J] = Tmp;
			            }
			            I++;
			            J--;
			        }
		        } while (I <= J);
		     
		        if (L < J)
		            QuickSort(L, J);

		        L = I;
		    } while (I < R);
		}

		[System.Runtime.CompilerServices.IndexerName("Attributes")]
		public byte[] this[int Index]
		{
			get
			{
				return GetAttribute(Index);
			}
			set
			{
				SetAttribute(Index, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElByteArrayList get_Values(int Index)
		{
			return GetValues(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_RawAttributeSequences(int Index)
		{
			return GetRawAttributeSequence(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_RawAttributeSequences(int Index, byte[] value)
		{
			SetRawAttributeSequence(Index, value);
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
			set
			{
				SetCount(value);
			}
		}

		/// <summary>
		/// Shrinking removes trailing entries from all three lists. Growing pads with empty arrays
		/// and new value lists, so each new index has a list that Copy can add to.
		/// </summary>
		internal void SetCount(int Value)
		{
			if (Value < FAttributes.Count)
			{
				while (FAttributes.Count > Value)
					FAttributes.Delete(FAttributes.Count - 1);

				while (FRawAttributeSequences.Count > Value)
					FRawAttributeSequences.Delete(FRawAttributeSequences.Count - 1);
			    
			    FValues.RemoveRange(Value, FValues.Count - Value);
			}
			else if (Value > FAttributes.Count)
			{
				while (FAttributes.Count < Value)
					FAttributes.Add(EmptyArray());

				while (FRawAttributeSequences.Count < Value)
					FRawAttributeSequences.Add(EmptyArray());
					
				while (FValues.Count < Value)
					FValues.Add(new TElByteArrayList());
			}
		}

		internal int GetCount()
		{
			return FAttributes.Count;
		}

		/// <summary>
		/// An index at or past Count gives an empty array, not an exception.
		/// </summary>
		public byte[] GetAttribute(int Index)
		{
			byte[] Result = null;
			if (Index < FAttributes.Count)
				Result = CloneArray(FAttributes[Index]);
			else
			 	SetLength(ref Result, 0);

			return Result;
		}

		/// <summary>
		/// An index at or past Count is ignored; this does not grow the list.
		/// </summary>
		public void SetAttribute(int Index, byte[] Value)
		{
			if (Index < FAttributes.Count)
				FAttributes[Index] = CloneArray(Value);
		}

		/// <summary>
		/// Returns the stored list itself without CloneArray, so a caller's edits change this
		/// object. An index at or past Count gives null.
		/// </summary>
		public TElByteArrayList GetValues(int Index)
		{
			TElByteArrayList Result;
			if (Index < FValues.Count)
				Result = FValues[Index] as TElByteArrayList;
			else
				Result = null;
			return Result;
		}

		public byte[] GetRawAttributeSequence(int Index)
		{
			byte[] Result = null;
			if (Index < FRawAttributeSequences.Count)
				Result = CloneArray(FRawAttributeSequences[Index]);
			else
			 	SetLength(ref Result, 0);

			return Result;
		}

		public void SetRawAttributeSequence(int Index, byte[] Value)
		{
			if (Index < FRawAttributeSequences.Count)
				FRawAttributeSequences[Index] = CloneArray(Value);
		}

		public TElPKCS7Attributes() : base()
		{
			FAttributes = new TElByteArrayList();
			FRawAttributeSequences = new TElByteArrayList();
			FValues = new ArrayList();
		}

		/// <summary>
		/// Each value list is freed before the ArrayList that holds it.
		/// </summary>
		public override void Destroy()
		{
			TElByteArrayList Value;

			object tmpObject = FAttributes;
			FreeAndNil(ref tmpObject);
			FAttributes = (TElByteArrayList)tmpObject;
			tmpObject = FRawAttributeSequences;
			FreeAndNil(ref tmpObject);
			FRawAttributeSequences = (TElByteArrayList)tmpObject;
			while (FValues.Count > 0)
			{
				Value = FValues[0] as TElByteArrayList;
				FValues.RemoveAt(0);
				tmpObject = Value;
				FreeAndNil(ref tmpObject);
				Value = (TElByteArrayList)tmpObject;
			}
			tmpObject = FValues;
			FreeAndNil(ref tmpObject);
			FValues = (ArrayList)tmpObject;

			base.Destroy();
		}

		/// <summary>
		/// Deletes the index from all three lists and frees its value list. Returns false when the
		/// index is at or past Count.
		/// </summary>
		public bool Remove(int Index)
		{
			TElByteArrayList Value;
			object tmpObject;
			bool Result;
			if (Index < FAttributes.Count)
			{
				FAttributes.Delete(Index);
				FRawAttributeSequences.Delete(Index);
				Value = FValues[Index] as TElByteArrayList;
				FValues.RemoveAt(Index);
				tmpObject = Value;
				FreeAndNil(ref tmpObject);
				Value = (TElByteArrayList)tmpObject;
				Result = true;
			}
			else
				Result = false;
			return Result;
		}

		/// <summary>
		/// Appends this object's entries after Dest's existing ones. For example, if Dest has 2
		/// entries and this has 3, Dest grows to 5 and entries 2 to 4 are filled. A null Dest does
		/// nothing.
		/// </summary>
		public void Copy(TElPKCS7Attributes Dest)
		{
			int I;
			int J;
			int C;

			if (Dest == null)
				return ;

			C = Dest.Count;
			// Growing through the Count setter gives each new slot an empty value list, which the
			// inner loop then fills.
			Dest.Count = C + FAttributes.Count;
			for (I = 0; I <= FAttributes.Count - 1; I++)
			{
				Dest.FAttributes[C + I] = CloneArray(FAttributes[I]);
				Dest.FRawAttributeSequences[C + I] = CloneArray(FRawAttributeSequences[I]);
				for (J = 0; J <= get_Values(I).Count - 1; J++)
					Dest.get_Values(C + I).Add(CloneArray(get_Values(I)[J]));
			}
		}

		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			TElASN1ConstrainedTag Root;
			bool Result;

			Root = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// 49 is the tag of the outer SET that wraps all attributes.
				SaveAttributes(Root, this, 49);
				Result = Root.SaveToBuffer(ref Buffer, ref Size);
			}
			finally
			{
				object tmpObject = Root;
				FreeAndNil(ref tmpObject);
				Root = (TElASN1ConstrainedTag)tmpObject;
			}

			return Result;
		}

		/// <summary>
		/// Returns true only when the buffer parses to exactly one top-level field, that field is a
		/// SET (49), and ProcessAttributes returns 0.
		/// </summary>
		public bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag Root;
			bool Result;

			Result = false;
			Root = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Root.LoadFromBuffer(Buffer, StartIndex, Size))
				{
					if (Root.Count == 1 && Root.GetField(0).CheckType(49, true))
					{
						if (ProcessAttributes(Root.GetField(0), this) == 0)
							Result = true;
					}
				}
			}
			finally
			{
				object tmpObject = Root;
				FreeAndNil(ref tmpObject);
				Root = (TElASN1ConstrainedTag)tmpObject;
			}

			return Result;
		}

		/// <summary>
		/// Returns the first index whose type bytes match Name by CompareContent, or -1 when none
		/// match.
		/// </summary>
		public int FindAttribute(byte[] Name)
		{
			int I;
			int Result;
			
			Result = -1;
			for (I = 0; I <= FAttributes.Count - 1; I++)
			{
				if (CompareContent(FAttributes[I], Name))
				{
					Result = I;
					return Result;
				}
			}
			return Result;
		}

		public void SortLexicographically()
		{
			int I;
			int J;
			TElASN1ConstrainedTag C;
			TElASN1ConstrainedTag A;
			TElASN1SimpleTag FA;
			byte[] Buf = null;
			int BufSize;

			if (Count == 0)
				return ;

			for (I = 0; I <= Count - 1; I++)
			{
				// An attribute with no encoded bytes is built as a SEQUENCE (48) holding the type
				// as an OID (6) and a SET (49) of its values.
				if ((get_RawAttributeSequences(I) == null ? 0 : get_RawAttributeSequences(I).Length) == 0)
				{
					C = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						C.TagId = 48;
						FA = TElASN1CustomTag.op_Implicit(C.GetField(C.AddField(false)));
						FA.TagId = 6;
						FA.Content = FAttributes[I];
						A = TElASN1CustomTag.op_Implicit(C.GetField(C.AddField(true)));
						A.TagId = 49;
						for (J = 0; J <= get_Values(I).Count - 1; J++)
						{
							FA = TElASN1CustomTag.op_Implicit(A.GetField(A.AddField(false)));
							// Values are written without an added header, so each stored value
							// must already be a complete encoding.
							FA.WriteHeader = false;
							FA.Content = get_Values(I)[J];
						}
						// The first save, with size 0, finds the needed size. The buffer is then
						// resized and saved again to get the bytes.
						BufSize = 0;
						C.SaveToBuffer(ref Buf, ref BufSize);
						SetLength(ref Buf, BufSize);
						C.SaveToBuffer(ref Buf, ref BufSize);
						SetLength(ref Buf, BufSize);
						this.set_RawAttributeSequences(I, CloneArray(Buf));
					}
					finally
					{
						object tmpObject = C;
						FreeAndNil(ref tmpObject);
						C = (TElASN1ConstrainedTag)tmpObject;
					}

				}
			}

			// Encoding comes before sorting so that every entry has bytes to compare.
			QuickSort(0, Count - 1);

			ReleaseArray(ref Buf);
		}

		/// <summary>
		/// Uses the same encoding as SortLexicographically but does not sort. Entries that already
		/// have encoded bytes are left as they are, even if their type or values have changed.
		/// </summary>
		public void RecalculateRawAttributeSequences()
		{
			int I;
			int J;
			TElASN1ConstrainedTag C;
			TElASN1ConstrainedTag A;
			TElASN1SimpleTag FA;
			byte[] Buf = null;
			int BufSize;

			for (I = 0; I <= Count - 1; I++)
			{
				if ((get_RawAttributeSequences(I) == null ? 0 : get_RawAttributeSequences(I).Length) == 0)
				{
					C = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						C.TagId = 48;
						FA = TElASN1CustomTag.op_Implicit(C.GetField(C.AddField(false)));
						FA.TagId = 6;
						FA.Content = FAttributes[I];
						A = TElASN1CustomTag.op_Implicit(C.GetField(C.AddField(true)));
						A.TagId = 49;
						for (J = 0; J <= get_Values(I).Count - 1; J++)
						{
							FA = TElASN1CustomTag.op_Implicit(A.GetField(A.AddField(false)));
							FA.WriteHeader = false;
							FA.Content = get_Values(I)[J];
						}
						BufSize = 0;
						C.SaveToBuffer(ref Buf, ref BufSize);
						SetLength(ref Buf, BufSize);
						C.SaveToBuffer(ref Buf, ref BufSize);
						SetLength(ref Buf, BufSize);
						this.set_RawAttributeSequences(I, CloneArray(Buf));
					}
					finally
					{
						object tmpObject = C;
						FreeAndNil(ref tmpObject);
						C = (TElASN1ConstrainedTag)tmpObject;
					}

				}
			}
		}

		/// <summary>
		/// Empties all three lists and frees each value list.
		/// </summary>
		public void Clear()
		{
			FAttributes.Clear();
			FRawAttributeSequences.Clear();
			while (FValues.Count > 0)
			{
				TElByteArrayList tmpValue = FValues[0] as TElByteArrayList;
				FValues.RemoveAt(0);
				object tmpObject = tmpValue;
				FreeAndNil(ref tmpObject);
				tmpValue = (TElByteArrayList)tmpObject;
			}

		}


		/// <summary>
		/// Compares two byte arrays as if the shorter one were padded with trailing zeros; null
		/// counts as empty. For example, {1,2} and {1,2,0} compare equal, and {1} against {2,0}
		/// gives 1-2 = -1. Only the sign of the result matters.
		/// </summary>
		internal static int CompareZeroPadded(byte[] A, byte[] B)
		{
			int LA;
			int LB;
			int LMax;
			byte[] NA = null;
			byte[] NB = null;
			int I;
			int Result;

			LA = (A == null ? 0 : A.Length);
			LB = (B == null ? 0 : B.Length);
			LMax = (int)Max((long)LA, (long)LB);

			SetLength(ref NA, LMax);
			SetLength(ref NB, LMax);
			SBMove(A, 0, NA, 0, LA);
			SBMove(B, 0, NB, 0, LB);
			FillChar(NA, LMax - LA, (byte)0, LA);
			FillChar(NB, LMax - LB, (byte)0, LB);

			Result = 0;
			for (I = 0; I <= LMax - 1; I++)
			{
				Result = NA[I] - NB[I];
				if (Result != 0)
					break;
			}

			ReleaseArray(ref NA);
			ReleaseArray(ref NB);

			return Result;
		}

	}
}
