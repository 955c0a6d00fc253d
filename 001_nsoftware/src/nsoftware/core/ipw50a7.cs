/*
 * Holds three ipw50v values and an int as plain fields, with no behaviour of its own.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class ipw50a7
	{
		internal ipw50v a;
		internal ipw50v b;
		internal int c;
		internal ipw50v d;
	}
}
