/*
 * Extends Odd with four Odd references and one Odf reference, all starting null, plus two lists
 * that start empty.
 */
using System.Collections;
using braranex;

namespace braranex
{
	internal sealed class Ods : Odd
	{
		public Odd K = null;

		public ArrayList j = new ArrayList();

		public Odf M = null;

		public Odd o = null;

		public Odd J = null;

		public Odd C = null;

		public ArrayList m = new ArrayList();

		public Ods()
		{
		}
	}
}
