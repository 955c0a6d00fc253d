/*
 * Delegate type taking an object, an int, a string and another int.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public delegate void bbX(object p0, int p1, string p2, int p3);
}
