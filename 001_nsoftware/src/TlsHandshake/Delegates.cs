using nsoftware.Sys.Internal.Public;
using Common;
namespace TlsHandshake
{
	//Delegates
	internal delegate object WrapDelegate(object o);
}
