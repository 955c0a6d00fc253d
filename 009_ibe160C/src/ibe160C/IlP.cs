namespace ibe160C
{
    /// <summary>
    /// The class representing an EDI schema item independant of its type (segment or loop).
    /// </summary>
    internal class IlP : uK
    {
        /// <summary>
        /// Set only through Qu, which QD calls when this item is added as a child. It stays null
        /// for a root item.
        /// </summary>
        private IlP parent;
        private int minOccurs;
        private int maxOccurs;
        private int itemType;
        private bool used;
        private int balance;
        private EngineArrayList children = new EngineArrayList();
        private string name = "";
        private string xmlNamespace = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="IlP"/> class.
        /// </summary>
        public IlP()
        {
            // Type code 1 is the default. QL replaces it. Code elsewhere tests for 2 and 3 when
            // telling sub-item kinds apart.
            itemType = 1;
            parent = null;
            minOccurs = 1;
            maxOccurs = 1;
            this.used = false;
            // -1 is the starting balance. QL sets it back to -1 as well.
            balance = -1;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="iType">Loop or segment.</param>
        public void QL(int iType)
        {
            // Clears the sub-items first so that a reused item keeps nothing from an earlier
            // schema. The removed children still keep their parent link to this item.
            this.children.Clear();
            name = "";
            xmlNamespace = "";
            parent = null;
            minOccurs = 1;
            maxOccurs = 1;
            this.used = false;
            balance = -1;
            // The type code is set last, after every other field has gone back to its default.
            itemType = iType;
        }

        /// <summary>
        /// Gets the type code of this item (segment or loop).
        /// </summary>
        /// <value>The type code set on initialization.</value>
        public int T()
        {
            return itemType;
        }

        /// <summary>
        /// Gets the segment ID / tag for segments/loops.
        /// </summary>
        /// <returns>A string representing the segment ID / tag.</returns>
        public virtual string ps()
        {
            return "";
        }

        /// <summary>
        /// Gets the loop / segment "name".
        /// </summary>
        /// <returns>A string representing the loop / segment "name".</returns>
        public string o()
        {
            return name;
        }

        /// <summary>
        /// Sets the loop / segment "name".
        /// </summary>
        public void QI(string value)
        {
            name = value;
        }

        /// <summary>
        /// Gets the minimum number of time this item can occur.
        /// </summary>
        /// <returns>An integer value.</returns>
        public int v()
        {
            return minOccurs;
        }

        /// <summary>
        /// Sets the minimum number of time this item can occur.
        /// </summary>
        public void QY(int value)
        {
            minOccurs = value;
        }

        /// <summary>
        /// Gets the maximum number of time this item can occur.
        /// </summary>
        /// <returns>An integer value.</returns>
        public int C()
        {
            return maxOccurs;
        }

        /// <summary>
        /// Sets the maximum number of time this item can occur.
        /// </summary>
        public void QN(int value)
        {
            maxOccurs = value;
        }

        /// <summary>
        /// Determines whether this item is optional or not.
        /// </summary>
        /// <returns>true if this item is optional, otherwise false.</returns>
        public bool e()
        {
            // An item is optional when its minimum is zero or below. For example, [0,1] is
            // optional and [1,1] is required.
            return this.v() <= 0;
        }

        /// <summary>
        /// Determines whether this item is used or not.
        /// </summary>
        /// <returns>true if this item is used, otherwise false.</returns>
        public bool K()
        {
            return this.used;
        }

        /// <summary>
        /// Sets whether this item is used or not.
        /// </summary>
        /// <param name="bUsed">true if the item is used.</param>
        public void QB(bool bUsed)
        {
            this.used = bUsed;
        }

        /// <summary>
        /// Gets this item's balance counter used during EDI generation.
        /// </summary>
        /// <returns>An integer value.</returns>
        public int l()
        {
            return balance;
        }

        /// <summary>
        /// Sets this item's balance counter used during EDI generation.
        /// </summary>
        /// <param name="value">The balance value.</param>
        public void Qf(int value)
        {
            balance = value;
        }

        /// <summary>
        /// Gets the XML namespace for this loop / segment.
        /// </summary>
        /// <returns>A string value.</returns>
        public string b()
        {
            return xmlNamespace;
        }

        /// <summary>
        /// Sets the XML namespace for this loop / segment.
        /// </summary>
        public void QJ(string value)
        {
            xmlNamespace = value;
        }

        /// <summary>
        /// Gets the parent item of this item.
        /// </summary>
        /// <returns>A <see cref="IlP"/> object; possibly null.</returns>
        public IlP F()
        {
            return parent;
        }

        /// <summary>
        /// Sets the parent item of this item.
        /// </summary>
        protected internal void Qu(IlP parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Gets the number of sub-items (loops and segments).
        /// </summary>
        /// <returns>An integer value; possibly 0.</returns>
        public int S()
        {
            return this.children.j();
        }

        /// <summary>
        /// Adds a new sub-item.
        /// </summary>
        /// <param name="item">The new item.</param>
        /// <remarks>This procedure sets the parent item of the new item as well.</remarks>
        public void QD(IlP item)
        {
            // The parent is set before the child goes into the list, so the child already points
            // here once it is visible.
            item.Qu(this);
            this.children.Add(item);
        }

        /// <summary>
        /// Gets a sub-item at a specified index.
        /// </summary>
        /// <param name="index">the index of the sub-item to retrieve, between 0 and N - 1 where N
        /// is the current item's child count.</param>
        /// <returns>An `IlP` value; possibly null.</returns>
        public IlP QM(int index)
        {
            return (IlP)this.children.T(index);
        }

        /// <summary>
        /// Gets a sub-item (loop or segment) at a specified index.
        /// </summary>
        /// <param name="index">The index of the sub-item to retrieve.</param>
        /// <returns>A <see cref="EdifactSegment"/> value.</returns>
        public EdifactSegment QW(int index)
        {
            // The cast goes through object so the compiler accepts a conversion to an unrelated
            // type. If the item is not of that type, it throws InvalidCastException at run time.
            return (EdifactSegment)(object)QM(index);
        }

        /// <summary>
        /// Gets a sub-item (loop or segment) at a specified index.
        /// </summary>
        /// <param name="index">The index of the sub-item to retrieve.</param>
        /// <returns>A <see cref="IJq"/> value.</returns>
        public IJq Qa(int index)
        {
            return (IJq)(object)QM(index);
        }

        /// <summary>
        /// Gets a sub-item (loop or segment) at a specified index.
        /// </summary>
        /// <param name="index">The index of the sub-item to retrieve.</param>
        /// <returns>A <see cref="Ilg"/> value.</returns>
        public Ilg Qz(int index)
        {
            return (Ilg)(object)QM(index);
        }

        /// <summary>
        /// Determines whether the sub-item at the specified index is a segment.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>If the segment is found at the specified index, true; otherwise, false</returns>
        public bool ps(int index)
        {
            IlP item = QM(index);
            // The null check makes an empty slot give false instead of throwing. Type code 2 is
            // the only one accepted here.
            return item != null && item.T() == 2;
        }

        /// <summary>
        /// Determines whether the sub-item at the specified index is a loop.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>If the loop is found at the specified index, true; otherwise, false.</returns>
        public bool pc(int index)
        {
            IlP item = QM(index);
            // Type code 3 is the only one accepted here.
            return item != null && item.T() == 3;
        }

        /// <summary>
        /// Reports the occurrence of an error due to a missing segment or loop.
        /// </summary>
        /// <param name="failedValidation">The target item of the error.</param>
        /// <param name="position">The number of segments read so far.</param>
        /// <param name="strSegment">The string representation of the segment violating the schema; or null
        /// if the item involved in the error is not a segment.</param>
        public void o(Ivw failedValidation, int position, string strSegment)
        {
            string message;
            // With no target, nothing is reported.
            if (failedValidation == null) { return; }
            // A non-optional segment or loop failed to show up at the specified location.
            message = "The " + (this.T() == 2 ? "loop" : "segment") + " " + this.o() +
              " with tag " + this.ps() + " is required, but was not found.";
            // The segment text is appended only when Iul.w returns false for it.
            if(Iul.w(strSegment) == false) { message += "(Error processing segment: " + strSegment + ")"; }
            // Code 30 is used only for type code 1. Every other type reports code 31.
            if(this.T() == 1) { failedValidation.s(30, message, position, strSegment, "000", "3", "", 0); }
            else { failedValidation.s(31, message, position, strSegment, "000", "I7", "", 0); }
        }

        /// <summary>
        /// Reports the occurrence of an error due to a segment or loop reaching its maximum or minimum occurence count.
        /// </summary>
        /// <param name="failedValidation">The target item of the error.</param>
        /// <param name="count">The current number of occurences of the segment or loop.</param>
        /// <param name="position">The number of segments read so far.</param>
        /// <param name="strSegment">The string representation of the segment violating the schema; or null
        /// if the item involved in the error is not a segment.</param>
        public void C(Ivw failedValidation, int count, int position, string strSegment)
        {
            string message;
            if (failedValidation == null) { return; }
            // The limits are tested in order, so when both could apply only the maximum check
            // reports.
            message = (this.T() == 2 ? "Loop" : "Segment") + " " + this.o();
            // Determines if the item exceeded its maximum occurences, or fell short of its minimum.
            if (this.C() > 0 && count == (this.C() + 1))
            {
                // Item maxed out.
                message += " has more occurences that allowed by schema (" + this.C() + ")";
                // Fires only when the count is exactly one past the maximum, so an overflow is
                // reported once, when the limit is first crossed. With a maximum of 3, a count of
                // 4 reports and 5 does not. A maximum of zero or below skips this check.
                failedValidation.s(32, message, position, strSegment, "000", this.T() == 2 ? "4" : "5", "", 0);
            }
            else if (count < this.v())
            {
                // Item with too few occurences.
                message += " has fewer occurences that allowed by schema (" + this.v() + ")";
                // Reached only when the maximum check did not fire. With a minimum of 2, a count
                // of 1 reports.
                failedValidation.s(33, message, position, strSegment, "000", this.T() == 2 ? "I7" : "I8", "", 0);
            }
        }

        /// <summary>
        /// Converts the current item into a printable representation.
        /// </summary>
        /// <returns>A string value can be "[segment name][min occurences,max occurences]" for segments,
        /// or "{[loop name][min occurences,max occurences]}" for loops.</returns>
        public override string ToString()
        {
            // For example, an item with tag "N1", minimum 0 and maximum 2 prints "N1[0,2]".
            return this.ps() + "[" + this.v() + "," + this.C() + "]";
        }

        /// <summary>
        /// Serializes this item into an XML element.
        /// </summary>
        /// <returns>An <see cref="XmlElementNode"/> value; possibly null.</returns>
        public virtual XmlElementNode pc() { return null; }

        /// <summary>
        /// Serializes all the child items into an XML element.
        /// </summary>
        /// <param name="parentElement">The XML element that will receive the child items.</param>
        protected internal void pE(XmlElementNode parentElement)
        {
            // Children are written in list order, so the XML keeps the schema order.
            for (int i = 0; i < this.S(); i++)
            {
                // The base pc() returns null, and whatever it returns is handed to y as it is.
                parentElement.y(QM(i).pc());
            }
        }
    }
};
