/*
 * Forms a linked list of named numbers; Describe walks along Next from this component, writing
 * each as Name(Number) joined by ", ", so a 1 then b 2 gives "a(1), b(2)".
 */
using System.Runtime.CompilerServices;
namespace Records {
    internal sealed class OidComponent2 {
        internal int Number;
        internal string Name;
        internal OidComponent2 Next;
        public string Describe() {
            OidComponent2 component;
            string description;
            component = this;
            description = "";
            for (; component != null; component = component.Next) {
                if (description.Length > 0) {
                    description += ", ";
                }
                description = description + component.Name + "(" + component.Number.ToString() + ")";
            }
            return description;
        }
    }
}
