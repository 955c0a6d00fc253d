/*
 * Creates a MibNode tagged with node type 4, recording the tokenizer's module and file.
 */
namespace nsoftware.core
{
    internal class MibDefinedNode : MibNode {
        internal MibDefinedNode(MibTokenizer tokenizer, string name) : base(tokenizer, name, 4) {
        }
    }
}
