using SBZUncompressUnit;
using SBZCommonUnit;

using SBArrayTypes;
using SBControlsTypes;
using SBConstants;
using SBUtils;


namespace SBZUncompressUnit {
	/// <summary>
	/// Initializes or returns a value for the <see cref="TArrShr"/> object.
	/// </summary>
	internal static class TArrShr {
		/// <summary> Initializes or returns a value for the <see cref="TArrShr"/> object. </summary>
		public static uint[] ShrArray;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="PArrShr"/> object.
	/// </summary>
	internal static class PArrShr {
		/// <summary> Initializes or returns a value for the <see cref="PArrShr"/> object. </summary>
		public static uint[] ShrPtrArray;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TArrShr288"/> object.
	/// </summary>
	internal static class TArrShr288 {
		/// <summary> Initializes or returns a value for the <see cref="TArrShr288"/> object. </summary>
		public static uint[] Shr288Array;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="PArrShr288"/> object.
	/// </summary>
	internal static class PArrShr288 {
		/// <summary> Initializes or returns a value for the <see cref="PArrShr288"/> object. </summary>
		public static uint[] Shr288PtrArray;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="PCode"/> object.
	/// </summary>
	internal static class PCode {
		/// <summary> Initializes or returns a value for the <see cref="PCode"/> object. </summary>
		public static code CodePtr;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TArrCds"/> object.
	/// </summary>
	internal static class TArrCds {
		/// <summary> Initializes or returns a value for the <see cref="TArrCds"/> object. </summary>
		public static code[] CdsArray;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="PArrCds"/> object.
	/// </summary>
	internal static class PArrCds {
		/// <summary> Initializes or returns a value for the <see cref="PArrCds"/> object. </summary>
		public static code[] CdsPtrArray;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TArrCds31"/> object.
	/// </summary>
	internal static class TArrCds31 {
		/// <summary> Initializes or returns a value for the <see cref="TArrCds31"/> object. </summary>
		public static code[] Cds31Array;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="PArrCds31"/> object.
	/// </summary>
	internal static class PArrCds31 {
		/// <summary> Initializes or returns a value for the <see cref="PArrCds31"/> object. </summary>
		public static code[] Cds31PtrArray;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TArrCds511"/> object.
	/// </summary>
	internal static class TArrCds511 {
		/// <summary> Initializes or returns a value for the <see cref="TArrCds511"/> object. </summary>
		public static code[] Cds511Array;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="PArrCds511"/> object.
	/// </summary>
	internal static class PArrCds511 {
		/// <summary> Initializes or returns a value for the <see cref="PArrCds511"/> object. </summary>
		public static code[] Cds511PtrArray;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="inflate_state"/> object.
	/// </summary>
	internal static class inflate_state {
		/// <summary> Initializes or returns a value for the <see cref="inflate_state"/> object. </summary>
		public static inflate_state_s InflateStateValue;
	}
}
