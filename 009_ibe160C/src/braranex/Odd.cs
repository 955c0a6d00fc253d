/*
 * Inherits OdL's static values and adds one int field and one string field.
 */
using braranex;

namespace braranex
{
	internal class Odd : OdL
	{
		public int x;

		public string e;

		public Odd()
		{
		}
	}
}
