/*
 * Extends StructuredType with key names and navigation properties. After the base constructor has
 * collected properties, it walks the PropertyRef entries under Key from index 1 until i.XR fails,
 * then walks the NavigationProperty entries the same way and builds a dJB for each. Finally it
 * passes the saved i.Ws() string to i.XW.
 */
namespace ixdeZo
{
    internal sealed class EntityType : StructuredType
    {
        public string[] GetKeys()
        {
            return keys;
        }

        public dSJ GetNavigationProperties()
        {
            return this.navigationProperties;
        }

        /// <summary>
        /// Stays null, not an empty array, when no PropertyRef entry is found.
        /// </summary>
        private string[] keys = null;
        private dSJ navigationProperties = new dSJ();

        public EntityType(string c, dFV i, int l) : base(c, i, l)
        {
            string m = i.Ws();
            int o = 1;
            dSJ p = new dSJ();
            // Indexes start at 1. With two entries, o takes the values 1 and 2, and the loop stops
            // when i.XR fails for 3, so keys gets length 2.
            while (i.XR(m + "/Key/PropertyRef[" + o.ToString() + "]"))
            {
                p.Add(i.fO("Name"));
                o = o + 1;
            }
            if (p.Count > 0)
            {
                keys = new string[p.Count];
                for (int w = 0; w < p.Count; w = w + 1)
                    keys[w] = (string)p[w];
            }
            o = 1;
            while (i.XR(m + "/NavigationProperty[" + o.ToString() + "]"))
            {
                this.navigationProperties.Add(new dJB(this.V(), i, l));
                o = o + 1;
            }
            i.XW(m);
        }
    }
}
