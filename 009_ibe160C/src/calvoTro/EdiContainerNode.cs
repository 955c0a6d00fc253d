/*
 * Keeps an ordered, doubly linked list of child nodes through firstChild, lastChild and the
 * sibling links in EdiNode, along with a running childCount. AppendChild sets the parent and
 * splices the node in after the current last child. When the list is empty, it falls back to
 * InsertFirst.
 */
namespace calvoTro
{
	internal class EdiContainerNode: EdiNode
	{
		private EdiNode firstChild;

		private EdiNode lastChild;

		private int childCount;

		public EdiContainerNode()
		{
			this.firstChild = (null);
			lastChild = (null);
			this.childCount = 0;
		}

		public override void Reset()
		{
			base.Reset();
			this.firstChild = (null);
			lastChild = (null);
			this.childCount = 0;
		}

		public override int GetChildCount()
		{
			return(this.childCount);
		}

		public override EdiNode GetFirstChild()
		{
			return(this.firstChild);
		}

		public override EdiNode GetLastChild()
		{
			return(lastChild);
		}

		public override int GetNodeType()
		{
			return(0);
		}

		public override void AppendChild(EdiNode node)
		{
			node.SetParent(this);
			this.InsertAfter(lastChild, node);
		}

		/// <summary>
		/// Position 1 makes the node the only child and sets the count to one without touching
		/// earlier children; any other position appends.
		/// </summary>
		public override void InsertChild(EdiNode node, int position)
		{
			node.SetParent(this);
			if(position == 1)
			{
				this.firstChild = lastChild = node;
				this.childCount = 1;
			} else
			{
				this.AppendChild(node);
			}
		}

		/// <summary>
		/// The count grows before linking. SetNextSibling also sets the back link, and a null
		/// follower means the new node becomes lastChild.
		/// </summary>
		private void InsertAfter(EdiNode after, EdiNode node)
		{
			this.childCount++;
			if (this.firstChild != (null) && lastChild != (null) && after != (null))
			{
				EdiNode next = after.GetNextSibling();
				after.SetNextSibling(node);
				node.SetNextSibling(next);
				if (next == (null))
				{
					lastChild = node;
				}
			} else
			{
				InsertFirst(node);
			}
		}

		private void InsertFirst(EdiNode node)
		{
			EdiNode first = this.firstChild;
			if(first == (null))
			{
				lastChild = node;
				this.firstChild = lastChild;
				node.SetPreviousSibling((null));
				node.SetNextSibling((null));
			} else
			{
				node.SetNextSibling(first);
				node.SetPreviousSibling((null));
				first.SetPreviousSibling(node);
				this.firstChild = node;
			}
		}
	}
}
