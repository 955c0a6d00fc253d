/*
 * Data record of a name, a syntax and a number, with Number defaulting to -1.
 */
namespace MibParsing
{
    internal sealed class ValueDefinition
	{
		#region Fields
        internal string Name;
        internal string Syntax;
        internal int Number = -1;
		#endregion
	} // class
} // MibParsing
