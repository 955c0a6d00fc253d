namespace ibe160C {
    // One MIME header field: a name and a value.
    internal sealed class HeaderField {
        private string name;
        private string value;

        public HeaderField() : this("", "") {
        }

        public HeaderField(string name, string value) {
            this.name = name ?? "";
            this.value = value ?? "";
        }

        /// <summary>The field's name.</summary>
        public string v() { return name; }

        /// <summary>The field's value.</summary>
        public string C() { return value; }

        /// <summary>Sets the field's value.</summary>
        public void w(string value) { this.value = value ?? ""; }

        public override string ToString() { return name + ": " + value; }
    }
}
