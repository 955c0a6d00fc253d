/*
 * Pairs a name with a string value. Both are set at construction, and Clone copies them into a new
 * pair.
 */
namespace ScriptHosting
{
    internal class NamedValue
    {
        // Fields
        private string value;
        private string name;

        // Methods
        public NamedValue()
        {
        }

        public NamedValue(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string GetValue()
        {
            return this.value;
        }

        public string GetName()
        {
            return this.name;
        }

        public NamedValue Clone()
        {
            return new NamedValue(this.name, this.value);
        }
    }
}
