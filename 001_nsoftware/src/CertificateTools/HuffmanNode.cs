/*
 * Binary tree node linking a parent and two children; the constructor leaves symbol at its
 * default, the null character.
 */
using Asn1Support;

namespace CertificateTools
{
    internal class HuffmanNode
	{
		public HuffmanNode left;
		public HuffmanNode right;
		public HuffmanNode parent;
		public char symbol;

		internal HuffmanNode( HuffmanNode parentNode, HuffmanNode leftNode, HuffmanNode rightNode)
        {
			left = leftNode;
			right = rightNode;
			parent = parentNode;
		}
	}
}
