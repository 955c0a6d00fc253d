/*
 * Holds OData schema metadata: a three-string value, an entity set that records its entity type,
 * and an abstract schema element that stores namespace, name, documentation and a detail level.
 * Both concrete classes derive from huf and override Clone with MemberwiseClone, a shallow field
 * copy. The element constructor takes its values from an hCk source, so the entity set's
 * constructor runs the base reads first and then reads its own attribute.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
namespace ipw240p
{
    internal sealed class ODataTriple : huf
    {
        private string first;

        private string second;

        private string third;

        public ODataTriple() { }

        public ODataTriple(string e, string q, string r) { first = e; second = q; third = r; }

        public string GetSecond()
        {
            return second;
        }

        public string GetFirst()
        {
            return first;
        }

        public string GetThird()
        {
            return third;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    internal sealed class ODataEntitySet : SchemaElement
    {
        private string entityType = "";

        public ODataEntitySet() { }

        /// <summary>
        /// The base constructor has already read Name and any documentation before EntityType is
        /// read from the same source.
        /// </summary>
        public ODataEntitySet(string e, hCk d, int f) : base(e, d, f) { entityType = d.Ah("EntityType"); }

        public string GetEntityType()
        {
            return entityType;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    internal abstract class SchemaElement : huf
    {
        private string schemaNamespace = "";

        private string name = "";

        private string longDescription = "";

        private string summary = "";

        /// <summary>
        /// Remains 1 when the parameterless constructor is used; the reading constructor replaces
        /// it with the level passed in.
        /// </summary>
        protected internal int detailLevel = 1;

        public SchemaElement() { }

        public SchemaElement(string e, hCk i, int f)
        {
            schemaNamespace = e;
            name = i.Ah("Name");
            // Documentation is read only for levels below 2; at 2 or higher, summary and
            // longDescription stay empty strings.
            if (f < 2)
            {
                string c = i.Hd();
                if (i.oM(c + "/Documentation/Summary"))
                {
                    summary = i.HH();
                }
                if (i.oM(c + "/Documentation/LongDescription"))
                {
                    longDescription = i.HH();
                }
                // The value taken from Hd before the two lookups is handed back to oS once they
                // are done.
                i.oS(c);
            }

            detailLevel = f;
        }

        public string GetNamespace()
        {
            return schemaNamespace;
        }

        public string GetName()
        {
            return name;
        }

        public string GetLongDescription()
        {
            return longDescription;
        }

        public void SetLongDescription(string e)
        {
            longDescription = e;
        }

        public string GetSummary()
        {
            return summary;
        }

        public void SetSummary(string e)
        {
            summary = e;
        }

        protected internal string StripNamespace(string e)
        {
            // Needs both qw checks false and a dot right after the namespace. With namespace "Ns",
            // "Ns.Customer" passes 3 to qG, while "NsX.Customer" fails the dot check and is
            // returned as is.
            if (Zy.qw(e)==false && Zy.qw(schemaNamespace)==false
                && e.Length > schemaNamespace.Length && e[schemaNamespace.Length] == '.'
                && e.StartsWith(schemaNamespace, StringComparison.Ordinal))
            {
                e = huu.qG(e, schemaNamespace.Length + 1);
            }

            return e;
        }
    }
}
