/*
 * Gives integer codes 0 through 3 for signature levels, from baseline to long-term archived.
 */
namespace Core {
	public class SignatureLevel {
			public const int Baseline = 0;
			public const int Timestamped = 1;
			public const int LongTerm = 2;
			public const int LongTermArchived = 3;
	}
}
