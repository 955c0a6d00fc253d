/*
 * Declares ipz80b5 as an ipz80e subtype with no members of its own; each of its four constructors
 * passes its arguments unchanged to the matching base constructor.
 */
using nsoftware.core.j2cs;

#pragma warning disable 1591

namespace nsoftware.core
{
	internal class ipz80b5 : ipz80e
	{

		public ipz80b5()
            : base()
		{

		}

		public ipz80b5(string name)
            : base(name)
		{

		}

		public ipz80b5(string name, string other)
            : base(name, other)
		{

		}

		public ipz80b5(string name, j2cs.ipz80f other)
            : base(name, other)
		{

		}
	}
}
