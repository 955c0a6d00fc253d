/*
 * Provides small collection and byte-array helpers. The byte-array helpers always return new
 * arrays: copying goes through a single range copy, slicing clamps its bounds first, and text
 * encoding falls back to UTF-8 when no encoding name is given, wrapping any failure in
 * CollectionException. A collection view forwards count and synchronization members to an inner
 * ICollection and passes each element through a converter delegate during copying and enumeration.
 * A comparer adapter calls whichever comparer was set, an index-based enumerator walks an
 * ObjectList, and two constant classes define integer levels and bit flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;

namespace Collections
{
	/// <summary>
	/// Typed read-only view that exposes OwnedItemList items as strings. CreateEmpty returns a new
	/// StringList, so code holding only an OwnedItemList can get an empty list of the same concrete
	/// type.
	/// </summary>
	[ListDescriptor("StringList", "string")]
	public class StringList : OwnedItemList
	{
		protected internal string GetItem(int i) => default;
		protected internal int GetCount3() => default;

		public override OwnedItemList CreateEmpty() => new StringList();

		public StringList() : base() { }

		public override void ReleaseResources() => base.ReleaseResources();

		public string this[int index] => this.GetItem(index);
		public int Count => this.GetCount3();
	}
}

namespace Collections
{
	/// <summary>
	/// Same shape as StringList, except that each item is a byte array.
	/// </summary>
	[ListDescriptor("ByteArrayList", "ByteArray")]
	public class ByteArrayList : OwnedItemList
	{
		protected internal byte[] GetItem(int i) => default;
		protected internal int GetCount2() => default;

		public override OwnedItemList CreateEmpty() => new ByteArrayList();

		public ByteArrayList() : base() { }

		public override void ReleaseResources() => base.ReleaseResources();

		public byte[] this[int index] => this.GetItem(index);
		public int Count => this.GetCount2();
	}
}

namespace Collections
{
	public class ByteArrays
	{
		/// <summary>
		/// Allocates exactly Count bytes and copies them from Start without clamping, so an
		/// out-of-range Start or Count throws from Array.Copy; Slice clamps both before calling
		/// this.
		/// </summary>
		internal static byte[] CopyRange(byte[] Source, int Start, int Count)
		{
			byte[] Result = new byte[Count];
			SystemUtils.CopyArray(Source, Start, Result, 0, Count);
			return Result;
		}

		/// <summary>
		/// Null input and zero-length input both produce a new empty array, so the result is never
		/// null and is never Source itself.
		/// </summary>
		public static byte[] CopyAll(byte[] Source)
		{
			int Length = (Source != null) ? Source.Length : 0;
			byte[] Result;
			if (Length == 0)
				Result = Empty();
			else
				Result = CopyRange(Source, 0, Length);
			return Result;
		}

		public static byte[] Slice(byte[] Source, int Start, int Count)
		{
			int Length = (Source != null) ? Source.Length : 0;
			if (Length == 0)
				return Empty();
			// Clamps Start into 0..Length. For example, with Length 10 a Start of 12 becomes 10,
			// and the check below then cuts Count to 0, so an empty array is returned.
			if (Start < 0)
				Start = 0;
			else if (Start > Length)
				Start = Length;
			if (Count < 0)
				Count = 0;
			// Trims Count so the range ends at Length. For example, with Length 10, Start 8 and
			// Count 5, Count becomes 2 and bytes 8 and 9 are returned.
			if (Start + Count > Length)
				Count = Length - Start;
			return CopyRange(Source, Start, Count);
		}

		public static byte[] EncodeString(string Text, string EncodingName)
		{
			try
			{
				int NameLength = (EncodingName != null) ? EncodingName.Length : 0;
				// A null or empty name selects UTF-8. Any other name is looked up with
				// Encoding.GetEncoding, which throws for names it does not know.
				if (NameLength == 0)
					return System.Text.Encoding.UTF8.GetBytes(Text);
				else
					return System.Text.Encoding.GetEncoding(EncodingName).GetBytes(Text);
			}
			catch (Exception E)
			{
				// An unknown encoding name and a null Text both reach this point and surface as a
				// CollectionException that wraps the original exception.
				throw new CollectionException(E);
			}
		}

		/// <summary>
		/// Allocates a new zero-length array on every call.
		/// </summary>
		public static byte[] Empty() => new byte[0];

		public ByteArrays() { }
	}
}

namespace Collections
{
	public class SystemUtils
	{
		public static void CopyArray(byte[] Source, int SourceIndex, byte[] Dest, int DestIndex, int Count) =>
			Array.Copy(Source, SourceIndex, Dest, DestIndex, Count);

		/// <summary>
		/// Monitor.Wait requires the caller to hold Obj's lock. It releases the lock while waiting
		/// up to Timeout milliseconds and reacquires it before returning.
		/// </summary>
		public static void WaitOn(Object Obj, int Timeout) => Monitor.Wait(Obj, Timeout);

		public SystemUtils() { }
	}
}

namespace Collections
{
	/// <summary>
	/// Wraps another ICollection without copying it. Count and the synchronization members forward
	/// to Inner, and elements are converted only as CopyTo or an enumerator reads them.
	/// </summary>
	public class TransformingCollection : ICollection
	{
		internal ICollection Inner;
		protected internal bool IsTransformed;
		protected internal ObjectTransformHandler ElementConverter;
		protected internal ObjectTransformHandler ReverseConverter;

		/// <summary>
		/// Null elements skip the converter and stay null, so the delegate never receives null.
		/// </summary>
		protected internal Object ConvertElement(Object i)
		{
			Object Result;
			if (i == null)
				Result = null;
			else
				Result = ElementConverter(i);
			return Result;
		}


		protected internal Object ConvertReverse(Object i)
		{
			Object Result;
			if (i == null)
				Result = null;
			else
				Result = ReverseConverter(i);
			return Result;
		}

		protected internal int GetCount() => this.Inner.Count;

		protected internal bool GetIsSynchronized() => this.Inner.IsSynchronized;

		protected internal Object GetSyncRoot() => this.Inner.SyncRoot;

		public TransformingCollection(ICollection ACollection, ObjectTransformHandler AElementConverter, ObjectTransformHandler AReverseConverter, bool ATransformed)
		{
			this.Inner = ACollection;
			this.ElementConverter = AElementConverter;
			this.ReverseConverter = AReverseConverter;
			this.IsTransformed = ATransformed;
		}

		public void CopyTo(Array arr, int index)
		{
			IEnumerator Enumerator = this.Inner.GetEnumerator();
			// Stops at whichever runs out first, the inner items or the array slots, so a short
			// target array is filled to its end instead of throwing. For example, copying 5 items
			// into a 4-slot array from index 1 writes 3 of them.
			while (Enumerator.MoveNext() && index < arr.Length)
			{
				arr.SetValue(this.ConvertElement(Enumerator.Current), index);
				index++;
			}
		}

		public IEnumerator GetEnumerator()
		{
			// Enumeration uses only the forward converter.
			IEnumerator Result = (new TransformingEnumerator(Inner.GetEnumerator(), ElementConverter)) as IEnumerator;
			return Result;
		}

		public int Count => this.GetCount();

		public bool IsSynchronized => this.GetIsSynchronized();

		public Object SyncRoot => this.GetSyncRoot();
	}
}

namespace Collections
{
	/// <summary>
	/// Presents a single IComparer&lt;object&gt; that is backed by either a non-generic comparer or
	/// a generic one.
	/// </summary>
	internal class ComparerAdapter : IComparer<object>
	{
		protected IComparer NonGenericComparer;
		protected IComparer<object> GenericComparer;

		public ComparerAdapter() : base() 
		{
			NonGenericComparer = null;
			GenericComparer = null;
		}

		public void SetComparer(IComparer AComparer) => NonGenericComparer = AComparer;

		public void SetGenericComparer<T0>(IComparer<T0> AComparer)
		{
			// The as cast yields null for any comparer that is not an IComparer<object>, so
			// GenericComparer is null in that case.
			if (!(AComparer is IComparer<object>))
				CollectionHelper.Unused("Only IComparer<Object> parameter is supported");
			GenericComparer = AComparer as IComparer<object>;
		}

		public int Compare(Object X, Object Y)
		{
			int Result;
			// The non-generic comparer takes precedence when both are set. One of the two must be
			// set before Compare; otherwise the call goes to a null GenericComparer and throws
			// NullReferenceException.
			if (NonGenericComparer != null)
				Result = NonGenericComparer.Compare(X, Y);
			else
				Result = GenericComparer.Compare(X, Y);
			return Result;
		}
	}
}

namespace Collections
{
	/// <summary>
	/// Index starts at -1 so that the first MoveNext moves to item 0; Reset returns to that state.
	/// </summary>
	public class ListEnumerator : IEnumerator
	{
		protected internal ObjectList List;
		protected internal int Index;

		/// <summary>
		/// Past the end, Current returns null instead of throwing.
		/// </summary>
		protected internal Object GetCurrent() => (this.Index < this.List.Count) ? List[Index] : null;

		public ListEnumerator(ObjectList AOwner) : base()
		{
			this.List = AOwner;
			this.Index = -1;
		}

		public void Reset() => this.Index = -1;

		public bool MoveNext()
		{
			// Index increases on every call, even after the end is reached. Count is read again on
			// each call, so items added or removed during enumeration are taken into account.
			Index++;
			bool Result = Index < List.Count;
			return Result;
		}

		public object Current => this.GetCurrent();
	}
}

namespace Collections
{
	/// <summary>
	///  A selector that specifies an AdES signature level to look for in a signature.
	/// </summary>
	[ConstantGroup("AdESSignatureLevels")]
	public class AdESSignatureLevels
	{
		/// <summary>
		/// Consecutive values from 0 to 28. LastLevel repeats the highest value, so a loop from
		/// Level0 through LastLevel visits all 29.
		/// </summary>
		public const int Level0 = 0;
		public const int Level1 = 1;
		public const int Level2 = 2;
		public const int Level3 = 3;
		public const int Level4 = 4;
		public const int Level5 = 5;
		public const int Level6 = 6;
		public const int Level7 = 7;
		public const int Level8 = 8;
		public const int Level9 = 9;
		public const int Level10 = 10;
		public const int Level11 = 11;
		public const int Level12 = 12;
		public const int Level13 = 13;
		public const int Level14 = 14;
		public const int Level15 = 15;
		public const int Level16 = 16;
		public const int Level17 = 17;
		public const int Level18 = 18;
		public const int Level19 = 19;
		public const int Level20 = 20;
		public const int Level21 = 21;
		public const int Level22 = 22;
		public const int Level23 = 23;
		public const int Level24 = 24;
		public const int Level25 = 25;
		public const int Level26 = 26;
		public const int Level27 = 27;
		public const int Level28 = 28;
		public const int LastLevel = 28;
	}
}

namespace Collections
{
	[ConstantGroup("SelectedInfoTypes")]
	public class SelectedInfoTypes
	{
		/// <summary>
		/// Single-bit values that combine with bitwise OR. The composite values are unions: 1792 is
		/// 256|512|1024, 28672 is 4096|8192|16384, and 30495 is the five lowest flags plus both of
		/// those groups.
		/// </summary>
		public const int Option1 = 1;
		public const int Option2 = 2;
		public const int Option4 = 4;
		public const int Option8 = 8;
		public const int Option16 = 16;
		public const int Option256 = 256;
		public const int Option512 = 512;
		public const int Option1024 = 1024;
		public const int Option1792 = 1792;
		public const int Option4096 = 4096;
		public const int Option8192 = 8192;
		public const int Option16384 = 16384;
		public const int Option28672 = 28672;
		public const int Option65536 = 65536;
		public const int Option131072 = 131072;
		public const int Option262144 = 262144;
		public const int Option30495 = 30495;
	}
}
