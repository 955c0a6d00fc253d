/*
 * Holds a name, a kind and a value as strings, with copy and comparison helpers that treat null
 * the same way the other record classes here do.
 */
using System;

namespace CertificateTools {
    internal class LabeledValue {
        public LabeledValue() : this("", "", "") {
        }

        /// <summary>
        /// Two-argument form leaves the value empty.
        /// </summary>
        public LabeledValue(string a, string e)
            : this(a, e, "") {
        }

        public LabeledValue(string a, string b, string c) {
            name = a;
            kind = b;
            value = c;
        }

        public string GetName() {
            return name;
        }

        public string GetKind() {
            return kind;
        }

        public string GetValue() {
            return value;
        }

        public void SetName(string e) {
            name = e;
        }

        public void SetKind(string e) {
            kind = e;
        }

        public void SetValue(string e) {
            value = e;
        }

        public object Clone() {
            return MemberwiseClone();
        }

        /// <summary>
        /// Null gives null; a non-null object of another type gives a new instance with all three
        /// fields empty rather than an error.
        /// </summary>
        public static LabeledValue FromObject(object obj) {
            if (obj == null) return null;

            LabeledValue result = new LabeledValue();

            if (obj is LabeledValue) {
                LabeledValue source = (LabeledValue)obj;
                result.name = source.name;
                result.kind = source.kind;
                result.value = source.value;
            }
            return result;
        }

        /// <summary>
        /// Null counts as an all-empty instance, so AreEqual(null, new LabeledValue()) is true;
        /// other types throw InvalidCastException on the cast, and strings compare
        /// case-sensitively.
        /// </summary>
        public static bool AreEqual(object obj1, object obj2) {
            LabeledValue first = obj1 == null ? new LabeledValue() : (LabeledValue)obj1;
            LabeledValue second = obj2 == null ? new LabeledValue() : (LabeledValue)obj2;

            return first.name.Equals(second.name)
                && first.kind.Equals(second.kind)
                && first.value.Equals(second.value)
                ;
        }

        private string name;
        private string kind;
        private string value;
    }
}
