/*
 * Integer codes for actions a validation event can take.
 */
namespace Core
{
    [ClassName("ValidationEventAction")]
	public class ValidationEventAction  /* enum */
	{
		public const int
			Continue = 0,
			Warn = 1,
			Fail = 2,
			Stop = 3,
			Abort = 4;
	}
}
