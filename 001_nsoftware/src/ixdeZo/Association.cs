/*
 * Builds an association from two ends: i.XW is given the saved i.Ws() string plus "/End[1]", then
 * "/End[2]", and an AssociationEnd is built from this.V() and i after each call.
 */
namespace ixdeZo
{
    internal sealed class Association : dJy
    {
        private AssociationEnd firstEnd;
        private AssociationEnd secondEnd;

        public Association(string c, dFV i) : base(c, i, 1)
        {
            string l = i.Ws();
            i.XW(l + "/End[1]");
            this.firstEnd = new AssociationEnd(this.V(), i);
            i.XW(l + "/End[2]");
            this.secondEnd = new AssociationEnd(this.V(), i);
            // Passes the saved i.Ws() string back to i.XW once both ends are built.
            i.XW(l);
        }

        public AssociationEnd GetEnd(string c)
        {
            // The first end is tested first, so when zz.b holds for both roles the first end is
            // returned; null comes back when neither matches.
            if (zz.b(c, this.firstEnd.GetRole()))
                return firstEnd;
            else if (zz.b(c, this.secondEnd.GetRole()))
                return secondEnd;
            else
                return null;
        }
    }
}
