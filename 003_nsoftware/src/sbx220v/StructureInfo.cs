/*
 * Holds five integers, six boolean flags and a string as plain fields. There are no methods, and
 * the fields start at the language defaults of zero, false and null.
 */
namespace sbx220v
{
	internal sealed class StructureInfo
	{
		protected internal int IntA;

		protected internal int IntB;

		protected internal int IntC;

		protected internal bool FlagA;

		protected internal bool FlagB;

		protected internal bool FlagC;

		protected internal bool FlagD;

		protected internal bool FlagE;

		protected internal int IntD;

		protected internal int IntE;

		protected internal string Text;

		protected internal bool FlagF;
	}
}
