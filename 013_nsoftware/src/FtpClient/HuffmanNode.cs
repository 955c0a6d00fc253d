/*
 * Node type for the tree HuffmanTree.BuildHuffmanTree builds: a leaf holds a symbol and its
 * frequency, and an inner node holds the sum of its two children's weights. SetCodeLengths writes
 * each leaf's depth as that symbol's code length.
 */
#pragma warning disable

namespace FtpClient {
/// <summary>
/// A HuffmanNode is a tree node in a Huffman code translation tree.
/// </summary>
internal sealed class HuffmanNode {
    public int Weight;
    public int Symbol;
    public HuffmanNode Left;
    public HuffmanNode Right;

    public HuffmanNode(int weight, int symbol) {
        Weight = weight;
        this.Symbol = symbol;
        Left = null;
        Right = null;
    }

    public HuffmanNode(HuffmanNode left, HuffmanNode right) {
        Left = left;
        Right = right;
        Weight = left.Weight + right.Weight;
        this.Symbol = -1;
    }

    public void SetCodeLengths(byte[] lengths, int depth) {
        // A null Left marks a leaf, and Right is not checked. Children of the root get length 1.
        if (Left == null)
            lengths[this.Symbol] = (byte) depth;
        else {
            Left.SetCodeLengths(lengths, depth + 1);
            Right.SetCodeLengths(lengths, depth + 1);
        }
    }
}

}

#pragma warning restore
