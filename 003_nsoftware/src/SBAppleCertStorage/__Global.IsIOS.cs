/*
 * Holds an internal platform flag for the same partial static class.
 */
namespace SBAppleCertStorage
{
	public static partial class __Global
    {
		/// <summary>
		/// This is a mutable static rather than a const, so code in this assembly can set it at run
		/// time; until then it is false.
		/// </summary>
		internal static bool IsIOS;
	}
}
