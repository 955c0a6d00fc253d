/*
 * Provides internal static classes that each keep one public static slot for an array, stream,
 * date or object, starting at null or the default DateTime. Because the slots are static, a value
 * stored by one caller stays visible to all other code in the assembly, on every thread, until
 * something overwrites it. A separate namespace adds a similar slot typed as
 * TElOfficePowerPointRecordHeader.
 */
using System;
using System.IO;

using System.Runtime.InteropServices.ComTypes;
#pragma warning disable CS0675, CS0414, CS0169, CS1911, CS3024, CS0162, CS0164
namespace App.Events{
	internal static class BoolArrayHolder{
		/// <summary>
		/// Null until assigned, so readers must check for null before indexing.
		/// </summary>
		public static bool[] Items = null;
	}

	internal static class ByteArrayHolder{
		public static byte[] Items = null;
	}
	
	internal static class ShortArrayHolder{
		public static short[] Items = null;
	}

	internal static class FlagArrayHolder
	{
		public static bool[] Items = null;
	}
	internal static class IntArrayHolder
	{
		public static int[] Items = null;
	}
	internal static class CharArrayHolder
	{
		public static char[] Items = null;
	}
	
	internal static class StringArrayHolder{
		public static string[] Items = null;
	}
	
	internal static class StringListHolder
	{
		public static string[] Items = null;
	}
}
namespace SBOfficeBinaryCore
{
	using App.Events;
	internal static class TElOfficeArtRecordHeader
	{
		public static TElOfficePowerPointRecordHeader PowerPointHeader = null;
	}
}
namespace App.Events
{
	internal static class ByteJaggedHolder
	{
		public static byte[][] Items = null;
	}
	internal static class LongArrayHolder
	{
		public static long[] Items = null;
	}
	internal static class DateTimeHolder
	{
		/// <summary>
		/// DateTime is a value type, so an unset slot reads as DateTime.MinValue rather than null.
		/// </summary>
		public static DateTime Value = default(DateTime);
	}
	internal static class ObjectHolder
	{
		public static object Value = null;
	}
	internal static class DateTimeArrayHolder
	{
		public static DateTime[] Items = null;
	}
	internal static class StreamHolder
	{
		/// <summary>
		/// Holds a reference only, and nothing here opens, disposes or resets the stream.
		/// </summary>
		public static System.IO.Stream Stream = null;
	}
	internal static class SecondStreamHolder
	{
		public static System.IO.Stream Stream = null;
	}
	internal static class ObjectSlotHolder
	{
		public static object Value = null;
	}
	internal static class ObjectCellHolder
	{
		public static object Value = null;
	}
	internal static class RecordRefHolder
	{
		public static OpaqueRecordRef Record = null;
	}
	internal static class ObjectBoxHolder
	{
		public static object Value = null;
	}
	internal static class ObjectPinHolder
	{
		public static object Value = null;
	}
}
