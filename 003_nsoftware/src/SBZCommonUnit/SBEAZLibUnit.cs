using SBZCommonUnit;

using SBArrayTypes;
using SBControlsTypes;
using SBConstants;
using SBUtils;


namespace SBZCommonUnit {
	/// <summary>
	/// Initializes or returns a value for the <see cref="ct_data"/> object.
	/// </summary>
	internal static class ct_data {
		/// <summary> Initializes or returns a value for the <see cref="ct_data"/> object. </summary>
		public static ct_data_s CtDataValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="Arrayfff"/> object.
	/// </summary>
	internal static class Arrayfff {
		/// <summary> Initializes or returns a value for the <see cref="Arrayfff"/> object. </summary>
		public static byte[] ByteBufferValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ArrayPtr"/> object.
	/// </summary>
	internal static class ArrayPtr {
		/// <summary> Initializes or returns a value for the <see cref="ArrayPtr"/> object. </summary>
		public static byte[] BytePtrBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ArrayWord"/> object.
	/// </summary>
	internal static class ArrayWord {
		/// <summary> Initializes or returns a value for the <see cref="ArrayWord"/> object. </summary>
		public static ushort[] WordBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ArrayWordPtr"/> object.
	/// </summary>
	internal static class ArrayWordPtr {
		/// <summary> Initializes or returns a value for the <see cref="ArrayWordPtr"/> object. </summary>
		public static ushort[] WordPtrBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ArrayInt"/> object.
	/// </summary>
	internal static class ArrayInt {
		/// <summary> Initializes or returns a value for the <see cref="ArrayInt"/> object. </summary>
		public static int[] IntBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ArrayIntPtr"/> object.
	/// </summary>
	internal static class ArrayIntPtr {
		/// <summary> Initializes or returns a value for the <see cref="ArrayIntPtr"/> object. </summary>
		public static int[] IntPtrBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ArrayuInt"/> object.
	/// </summary>
	internal static class ArrayuInt {
		/// <summary> Initializes or returns a value for the <see cref="ArrayuInt"/> object. </summary>
		public static uint[] UIntBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ArrayuIntPtr"/> object.
	/// </summary>
	internal static class ArrayuIntPtr {
		/// <summary> Initializes or returns a value for the <see cref="ArrayuIntPtr"/> object. </summary>
		public static uint[] UIntPtrBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ArrayCt"/> object.
	/// </summary>
	internal static class ArrayCt {
		/// <summary> Initializes or returns a value for the <see cref="ArrayCt"/> object. </summary>
		public static ct_data_s[] CtDataBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ArrayCtPtr"/> object.
	/// </summary>
	internal static class ArrayCtPtr {
		/// <summary> Initializes or returns a value for the <see cref="ArrayCtPtr"/> object. </summary>
		public static ct_data_s[] CtDataPtrBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="Bytef"/> object.
	/// </summary>
	internal static class Bytef {
		/// <summary> Initializes or returns a value for the <see cref="Bytef"/> object. </summary>
		public static byte[] BytefBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="short"/> object.
	/// </summary>
	internal static class @short {
		/// <summary> Initializes or returns a value for the <see cref="short"/> object. </summary>
		public static short ShortValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ulg"/> object.
	/// </summary>
	internal static class ulg {
		/// <summary> Initializes or returns a value for the <see cref="ulg"/> object. </summary>
		public static uint UlgValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ush"/> object.
	/// </summary>
	internal static class ush {
		/// <summary> Initializes or returns a value for the <see cref="ush"/> object. </summary>
		public static ushort UshValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="Pos"/> object.
	/// </summary>
	internal static class Pos {
		/// <summary> Initializes or returns a value for the <see cref="Pos"/> object. </summary>
		public static ushort PosValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="Posf"/> object.
	/// </summary>
	internal static class Posf {
		/// <summary> Initializes or returns a value for the <see cref="Posf"/> object. </summary>
		public static ushort[] PosBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="long"/> object.
	/// </summary>
	internal static class @long {
		/// <summary> Initializes or returns a value for the <see cref="long"/> object. </summary>
		public static int LongValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="IPos"/> object.
	/// </summary>
	internal static class IPos {
		/// <summary> Initializes or returns a value for the <see cref="IPos"/> object. </summary>
		public static uint IPosValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="Intf"/> object.
	/// </summary>
	internal static class Intf {
		/// <summary> Initializes or returns a value for the <see cref="Intf"/> object. </summary>
		public static int[] IntfBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="uch"/> object.
	/// </summary>
	internal static class uch {
		/// <summary> Initializes or returns a value for the <see cref="uch"/> object. </summary>
		public static byte UchValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="uchf"/> object.
	/// </summary>
	internal static class uchf {
		/// <summary> Initializes or returns a value for the <see cref="uchf"/> object. </summary>
		public static byte[] UchBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ushf"/> object.
	/// </summary>
	internal static class ushf {
		/// <summary> Initializes or returns a value for the <see cref="ushf"/> object. </summary>
		public static ushort[] UshBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="uIntf"/> object.
	/// </summary>
	internal static class uIntf {
		/// <summary> Initializes or returns a value for the <see cref="uIntf"/> object. </summary>
		public static uint[] UIntfBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="unsigned"/> object.
	/// </summary>
	internal static class unsigned {
		/// <summary> Initializes or returns a value for the <see cref="unsigned"/> object. </summary>
		public static uint UnsignedValue;
	}


	/// <summary>
	/// Class reference for the <see cref="TZStreamRec"/> type.
	/// </summary>
	internal static class PZStreamRec {
		/// <summary> Class reference for the <see cref="TZStreamRec"/> type. </summary>
		public static TZStreamRec ZStreamRecHolder;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="static_tree_desc"/> object.
	/// </summary>
	internal static class static_tree_desc {
		/// <summary> Initializes or returns a value for the <see cref="static_tree_desc"/> object. </summary>
		public static static_tree_desc_s StaticTreeDescValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="tree_desc"/> object.
	/// </summary>
	internal static class tree_desc {
		/// <summary> Initializes or returns a value for the <see cref="tree_desc"/> object. </summary>
		public static tree_desc_s TreeDescValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="ptr_table"/> object.
	/// </summary>
	internal static class ptr_table {
		/// <summary> Initializes or returns a value for the <see cref="ptr_table"/> object. </summary>
		public static ptr_table_s PtrTableValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="charf"/> object.
	/// </summary>
	internal static class charf {
		/// <summary> Initializes or returns a value for the <see cref="charf"/> object. </summary>
		public static byte[] CharfBuffer;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="block_state"/> object.
	/// </summary>
	internal static class block_state {
		/// <summary> Initializes or returns a value for the <see cref="block_state"/> object. </summary>
		public static byte BlockStateValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="internal_state"/> object.
	/// </summary>
	internal static class internal_state {
		/// <summary> Initializes or returns a value for the <see cref="internal_state"/> object. </summary>
		public static internal_state_s InternalStateValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="deflate_state"/> object.
	/// </summary>
	internal static class deflate_state {
		/// <summary> Initializes or returns a value for the <see cref="deflate_state"/> object. </summary>
		public static internal_state_s DeflateStateValue;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="internal_state_p"/> object.
	/// </summary>
	internal static class internal_state_p {
		/// <summary> Initializes or returns a value for the <see cref="internal_state_p"/> object. </summary>
		public static internal_state_s InternalStatePValue;
	}
}
