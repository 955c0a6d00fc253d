/*
 * Declares the tokenizer mode enum with class-level aliases for its members, and the sorted-list
 * error text.
 */
using SBUtils;
using SBConstants;
using SBTypes;
using SBStrUtils;

namespace SBStringList
{
	public enum TSBTokenizerMode {tAll, tNext, tRest};

	public static class __Global
	{
		/// <summary>
		/// These constants mirror the enum members, so code can name them without the enum prefix.
		/// </summary>
		public const TSBTokenizerMode tAll = TSBTokenizerMode.tAll; 
	    public const TSBTokenizerMode tNext = TSBTokenizerMode.tNext; 
		public const TSBTokenizerMode tRest = TSBTokenizerMode.tRest;
		public const string SSortedListError = "Insertion not allowed on sorted list. Use Add instead.";
	};
} // namespace SBStringList
