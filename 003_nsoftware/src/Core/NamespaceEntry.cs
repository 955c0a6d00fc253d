/*
 * A cloneable pair of an XML namespace prefix and its URI. NewInstance and CopyFrom together let
 * code typed against CloneableItem produce an independent copy. Each property reads and writes
 * through its Get/Set method.
 */
namespace Core
{
    [ParamInfoAttribute("XMLNamespace", 1799, "")]
    public class NamespaceEntry : CloneableItem
    {
        public string prefix;

        public string namespaceUri;

        public override CloneableItem NewInstance()
        {
            CloneableItem result = new NamespaceEntry();
            return result;
        }

        /// <summary>
        /// The type test runs before the two casts, so the copy goes ahead only for another
        /// NamespaceEntry. Only the two string references are copied into this instance.
        /// </summary>
        public override void CopyFrom(CloneableItem source)
        {
            if (!(source is NamespaceEntry))
                ValueUtilities.ThrowInvalidObjectType();
            SetPrefix((source as NamespaceEntry).Prefix);
            SetNamespaceUri((source as NamespaceEntry).NamespaceUri);
        }

        public string GetPrefix()
        {
            return this.prefix;
        }
        public void SetPrefix(string value)
        {
            this.prefix = value;
        }

        public string GetNamespaceUri()
        {
            return this.namespaceUri;
        }
        public void SetNamespaceUri(string value)
        {
            this.namespaceUri = value;
        }

        /// <summary>
        /// Starts both values as empty strings rather than null.
        /// </summary>
        public NamespaceEntry()
        {
            this.prefix = "";
            this.namespaceUri = "";
        }

        /// <summary>
        /// Stores both arguments exactly as given, with no check, so either may be null.
        /// </summary>
        public NamespaceEntry(string prefix, string namespaceUri)
        {
            this.prefix = prefix;
            this.namespaceUri = namespaceUri;
        }

        public string Prefix
        {
            get
            {
                return this.GetPrefix();
            }
            set
            {
                this.SetPrefix(value);
            }
        }

        public string NamespaceUri
        {
            get
            {
                return this.GetNamespaceUri();
            }
            set
            {
                this.SetNamespaceUri(value);
            }
        }
    }
}
