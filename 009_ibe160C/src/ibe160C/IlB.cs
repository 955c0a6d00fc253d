/*
 * Gives a node child storage as a doubly linked list tracked by first, last and count. QR sets the
 * child's parent and appends it after the current last child. EQ does the same, except that
 * position 1 makes the node the only child and resets count to 1. The sibling links are kept
 * through y and l, so next and previous stay consistent in both directions. The type code 0
 * matches the factory's plain container.
 */
using System.IO.Compression;
namespace ibe160C {
internal class Ilb : Ivz {
	private Ivz first = null;
	private Ivz last = null;
	private int count = 0;
	public override int Qf() {
		return count;
	}
	public override Ivz QJ() {
		return first;
	}
	public override Ivz Qu() {
		return last;
	}
	public override int QW() {
		return 0;
	}
	public override void QR(Ivz node) {
		node.G(this);
		InsertAfter(last, node);
	}
	public override void EQ(Ivz node, int position) {
		node.G(this);
		if ((position == 1)) {
			first = last = node;
			count = 1;
		}
		else {
			QR(node);
		}
	}
	private void InsertAfter(Ivz anchor, Ivz node) {
		count = count + 1;
		// An empty list or a null anchor sends the node to the front. Count is already raised
		// before this branch.
		bool check = ((((first == null)) || (((last == null))) || (((anchor == null))))) == true;
		if ((check) == true) {
			InsertFirst(node);
			return;
		}
		Ivz following = anchor.G();
		anchor.y(node);
		node.y(following);
		// Only an anchor that had no successor hands the last position to the new node.
		check = ((following == null)) == true;
		if ((check) == true) {
			last = node;
		}
	}
	private void InsertFirst(Ivz node) {
		Ivz head = first;
		if ((head == null)) {
			first = last = node;
			node.l(null);
			node.y(null);
		}
		else {
			node.y(head);
			node.l(null);
			head.l(node);
			first = node;
		}
	}
}
}
