/*
 * A MibObject whose Increment is 4 rather than the default 1.
 */
namespace MibParsing
{
    internal sealed class PrivateSubtree : MibObject
	{
        internal PrivateSubtree(MibLexer lexer, string name)
            : base(lexer, name, 4)
		{
		}
	} // class
} // MibParsing
