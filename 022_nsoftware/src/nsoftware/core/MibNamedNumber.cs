/*
 * Name/number pairs form a singly linked list through Next. Format walks from this entry to the
 * end of the list and renders each one as name(value).
 */
namespace nsoftware.core
{
    internal class MibNamedNumber {
        public string Format() {
            string text = "";
            MibNamedNumber item = this;
            while (item != null) {
                // The separator goes in only once text exists, so the result has no leading comma.
                // For up(1) then down(2) the result is "up(1), down(2)".
                if (text.Length > 0) {
                    text += ", ";
                }

                text = string.Concat(new object[] {
                    text,
                    item.Name,
                    "(",
                    item.Value,
                    ")"
                });
                item = item.Next;
            }

            return text;
        }

        internal int Value;

        internal string Name;

        internal MibNamedNumber Next;
    }
}
