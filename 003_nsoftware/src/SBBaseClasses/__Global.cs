// Written from its callers: the SBBaseClasses unit's __Global is absent from the first commit (only the members called).
namespace SBBaseClasses
{
	public partial class __Global
	{
		/// <summary>True when the caller must rethrow E: the exceptions the standard handler marks as not to be absorbed
		/// (null reference, out of memory, non-catchable and licence errors). Others are absorbed and the caller takes its failsafe path.</summary>
		public static bool DefaultExceptionHandler(System.Exception E, string ObjectID)
		{
			return new TElStandardExceptionHandler().HandleException(E);
		}
	}
}
