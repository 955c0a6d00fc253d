using IPWorksSysInt;
using Common;
namespace TlsHandshake
{
	//Delegates
	internal delegate object WrapDelegate(object o);
}
