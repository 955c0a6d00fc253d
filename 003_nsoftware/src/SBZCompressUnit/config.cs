using SBZCompressUnit;
using SBZCommonUnit;

using SBArrayTypes;
using SBControlsTypes;
using SBConstants;
using SBUtils;


namespace SBZCompressUnit {
	/// <summary>
	/// Initializes or returns a value for the <see cref="config"/> object.
	/// </summary>
	internal static class config {
		/// <summary> Initializes or returns a value for the <see cref="config"/> object. </summary>
		public static config_s ConfigValue;
	}
}
