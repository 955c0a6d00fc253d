/*
 * Names four integer mode values, numbered 0 through 3, as public constants.
 */
namespace Core {
	public class Mode2 {
			public const int Standard = 0;
			public const int Fast = 1;
			public const int Strict = 2;
			public const int Lenient = 3;
	}
}
