// Absent from the first commit: the conversion error (Assign from an object of another class) the TLS extension
// units raise, written from those callers.
namespace SBBaseClasses
{
	public class EConvertError : ESecureBlackboxError
	{
		public EConvertError(string AMessage) : base(AMessage) { }
	}
}
