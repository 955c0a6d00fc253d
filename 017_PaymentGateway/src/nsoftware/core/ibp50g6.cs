/*
 * Internal subclass adding no members; its constructor passes both arguments unchanged to the base
 * constructor.
 */
using System;


namespace nsoftware.core
{
internal class ibp50g6:ibp50mf
{
	public ibp50g6(Object first, Object second):base(first, second)
	{
	}
}

}
