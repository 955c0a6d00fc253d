namespace ibe160C {
    // Growable list of the engines (an ArrayList with the engines' short names).
    internal class EngineArrayList : System.Collections.ArrayList {
        public EngineArrayList() {
        }

        public EngineArrayList(System.Collections.ICollection items) : base(items) {
        }

        /// <summary>Number of items.</summary>
        public int j() { return Count; }

        /// <summary>Item at index.</summary>
        public object q(int index) { return this[index]; }

        /// <summary>Item at index.</summary>
        public object T(int index) { return this[index]; }

        /// <summary>Last item.</summary>
        public object r() { return Count == 0 ? null : this[Count - 1]; }

        /// <summary>Appends an item.</summary>
        public void K(object item) { Add(item); }

        /// <summary>Appends an item.</summary>
        public void P(object item) { Add(item); }

        /// <summary>Appends all items of another list.</summary>
        public void H(EngineArrayList items) { if (items != null) AddRange(items); }

        /// <summary>Replaces the item at index.</summary>
        public void x(object item, int index) { this[index] = item; }

        /// <summary>Removes the item at index.</summary>
        public void y(int index) { RemoveAt(index); }

        /// <summary>Cuts the list to size items, or pads it with nulls.</summary>
        public void U(int size) {
            if (size < Count) RemoveRange(size, Count - size);
            while (Count < size) Add(null);
        }

        public override object Clone() { return new EngineArrayList(this); }
    }
}
