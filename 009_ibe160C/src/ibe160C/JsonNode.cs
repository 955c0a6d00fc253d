namespace ibe160C {
    // One node of a JSON document read by JsonDocumentReader: its name, its value (for strings, numbers, booleans),
    // its child nodes (object members and array items) and its next sibling.
    internal sealed class JsonNode {
        private string name;
        private string value = "";
        internal System.Collections.Generic.List<JsonNode> children = new System.Collections.Generic.List<JsonNode>();
        internal JsonNode next;

        public JsonNode(string name) {
            this.name = name ?? "";
        }

        /// <summary>Sets the node's value.</summary>
        internal void Value(string text) { value = text ?? ""; }

        /// <summary>The node's name (object member name; array items carry their array's name).</summary>
        public string j() { return name; }

        /// <summary>The node's value; "" for objects and arrays.</summary>
        public string o() { return value; }

        /// <summary>The first child node; null when none.</summary>
        public JsonNode T() { return children.Count == 0 ? null : children[0]; }

        /// <summary>The next sibling node; null when none.</summary>
        public JsonNode l() { return next; }

        /// <summary>The first child with the name; null when none.</summary>
        public JsonNode K(string childName) {
            foreach (JsonNode child in children) if (child.name == childName) return child;
            return null;
        }

        internal void Add(JsonNode child) {
            if (children.Count > 0) children[children.Count - 1].next = child;
            children.Add(child);
        }
    }
}
