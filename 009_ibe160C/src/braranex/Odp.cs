/*
 * Data holder with an Odd and an Odf reference, both starting null, plus an empty list.
 */
using System.Collections;
using braranex;

namespace braranex
{
	internal sealed class Odp
	{
		public Odd Q = null;

		public ArrayList Y = new ArrayList();

		public Odf cvh = null;

		public Odp()
		{
		}
	}
}
