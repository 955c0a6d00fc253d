/*
 * One node of the transaction-set layout, with an id, min and max occurrence counts, and child
 * entries. An entry counts as a loop exactly when it has children, so adding the first child
 * changes how the tree builder treats it.
 */
namespace braranex {

    internal sealed class TransactionSetEntry : Lz {

        private int minOccurs = 0;
        private int maxOccurs = 1;
        private dk id = new dk();

        private fL children = new fL();

		/// <summary>
		/// Defaults are min 0 and max 1, which apply when the schema omits min or max.
		/// </summary>
		public TransactionSetEntry()
		{
			minOccurs = 0;
			this.maxOccurs = 1;
		}

		public string GetId()
		{
			return id.h();
		}

		public void SetId(string value)
		{
			id.d(value);
		}

		public int GetMin()
		{
			return minOccurs;
		}

		public void SetMin(int value)
		{
			minOccurs = value;
		}

		public int GetMax()
		{
			return maxOccurs;
		}

		public void SetMax(int value)
		{
			maxOccurs = value;
		}

		public fL GetChildren()
		{
			return children;
		}

		public void AddChild(TransactionSetEntry child)
		{
			children.Add((object)child);
		}

		public bool IsLoop()
		{
			return children.e() > 0;
		}
    }
}
