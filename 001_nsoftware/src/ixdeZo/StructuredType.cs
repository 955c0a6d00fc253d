/*
 * Collects a dJr for each Property entry, counting from index 1 until i.XR fails, then passes the
 * saved i.Ws() string to i.XW. EntityType's own reads run after this constructor.
 */
namespace ixdeZo
{
    internal class StructuredType : dJy
    {
        public dSJ GetProperties()
        {
            return properties;
        }

        private dSJ properties = new dSJ();

        public StructuredType(string c, dFV i, int l) : base(c, i, l)
        {
            string m = i.Ws();
            int o = 1;
            while (i.XR(m + "/Property[" + o.ToString() + "]"))
            {
                properties.Add(new dJr(this.V(), i, l));
                o++;
            }
            i.XW(m);
        }
    }
}
