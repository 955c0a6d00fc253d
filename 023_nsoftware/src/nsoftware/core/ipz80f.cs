/*
 * Entry type that ipz80be stores in dm; an ipz80e subclass whose four constructors only forward
 * their arguments to the base class.
 */
using System.Security;
using nsoftware.core.j2cs;

#pragma warning disable 1591

namespace nsoftware.core
{
	internal class ipz80f : ipz80e
	{
		public ipz80f()
            : base()
		{

		}

		public ipz80f(string name)
            : base(name)
		{

		}

		public ipz80f(string name, string other)
            : base(name, other)
		{

		}

		public ipz80f(string name, j2cs.ipz80f other)
            : base(name, other)
		{

		}
	}
}
