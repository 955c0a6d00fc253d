#pragma warning disable

namespace FtpClient {
/// <summary>
/// This class manages a heap of weighted nodes to facilitate Huffman trees.
/// </summary>
internal sealed class NodeHeap {
    internal HuffmanNode[] Heap;
    /// <summary>
    /// Stands in for a missing child so a real node always wins the comparison; real weights are
    /// expected to stay below it.
    /// </summary>
    public static int MaxWeight = 0x2FAF080; // 50,000,000

    /// <summary>
    /// Turns the binary tree rooted at node into a heap.
    /// </summary>
    private void Heapify(int node) {
            // Min-heap by Weight: the node swaps with the lighter child and continues downward.
            int leftWeight = 2*node + 1 < Size ? Heap[2*node + 1].Weight : MaxWeight;
            int rightWeight = 2*node + 2 < Size ? Heap[2*node + 2].Weight : MaxWeight;
            int smallest = node;
            if (leftWeight < Heap[node].Weight) smallest = 2*node + 1;
            if (rightWeight < Heap[smallest].Weight) smallest = 2*node + 2;
            if (smallest != node) {
                HuffmanNode temp = Heap[node];
                Heap[node] = Heap[smallest];
                Heap[smallest] = temp;
                Heapify(smallest);
            }
    }

    public int Size = 0;

    /// <summary>
    /// Builds a heap from the nonzero weights.
    /// </summary>
    ///
    /// <param name="weights"> the frequency of Huffman codes </param>
    /// <param name="capacity"> the number of Huffman codes </param>
    public NodeHeap(short[] weights, int capacity) {
        Heap = new HuffmanNode[capacity];
        Size = 0;
        // Symbols with zero frequency are left out, so they get no code.
        for (int f = 0; f < weights.Length; f++)
            if (weights[f] != 0)
                Heap[Size++] = new HuffmanNode(weights[f], f);

        // Fewer than two used symbols cannot form a tree; the caller catches error 132 and assigns
        // a single code instead.
        if (Size < 2) throw new EngineException(132, "Trivial heap exception.");

        for (int q = Size/2 - 1; q >= 0; q--)
            Heapify(q);
    }

    /// <summary>
    /// Removes the top key and returns it.
    /// </summary>
    public HuffmanNode Pop() {
            if (Size < 1) throw new EngineException(199, "extract attempted of empty heap");
            HuffmanNode top = Heap[0];
            Heap[0] = Heap[Size - 1];
            Size--;
            Heapify(0);
            return top;
    }

    /// <summary>
    /// Inserts the new key target into the heap.
    /// </summary>
    public void Push(HuffmanNode node) {
        if (Size == Heap.Length) throw new EngineException(199, "heap too large");
        Size++;
        int index = Size - 1;
        // Sifts the new node up while its parent is heavier.
        while ((index > 0) && (Heap[(index-1)/2].Weight > node.Weight)) {
            Heap[index] = Heap[(index-1)/2];
            index = (index - 1)/2;
        }
        Heap[index] = node;
    }

}

}

#pragma warning restore
