namespace ibe160C {
    // One node of a JSON document read by Yz: its name, its value (for strings, numbers, booleans),
    // its child nodes (object members and array items) and its next sibling.
    internal sealed class Yd {
        private string name;
        private string value = "";
        internal System.Collections.Generic.List<Yd> children = new System.Collections.Generic.List<Yd>();
        internal Yd next;

        public Yd(string name) {
            this.name = name ?? "";
        }

        /// <summary>Sets the node's value.</summary>
        internal void Value(string text) { value = text ?? ""; }

        /// <summary>The node's name (object member name; array items carry their array's name).</summary>
        public string j() { return name; }

        /// <summary>The node's value; "" for objects and arrays.</summary>
        public string o() { return value; }

        /// <summary>The first child node; null when none.</summary>
        public Yd T() { return children.Count == 0 ? null : children[0]; }

        /// <summary>The next sibling node; null when none.</summary>
        public Yd l() { return next; }

        /// <summary>The first child with the name; null when none.</summary>
        public Yd K(string childName) {
            foreach (Yd child in children) if (child.name == childName) return child;
            return null;
        }

        internal void Add(Yd child) {
            if (children.Count > 0) children[children.Count - 1].next = child;
            children.Add(child);
        }
    }
}
