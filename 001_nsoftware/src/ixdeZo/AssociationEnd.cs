/*
 * Reads one association end from i: the Role and Type strings through i.fO, then a numeric
 * multiplicity code and an on-delete code, and finally passes the starting i.Ws() string back to
 * i.XW.
 */
using System;
namespace ixdeZo
{
    internal sealed class AssociationEnd : dJy
    {
        public string GetRole()
        {
            return role;
        }

        public string GetTypeName()
        {
            // The stored name is passed through this.Y rather than returned as it was read.
            return this.Y(this.typeName);
        }

        public int GetMultiplicity()
        {
            return multiplicity;
        }

        public int GetOnDelete()
        {
            return onDelete;
        }

        private string role = "";
        private string typeName = "";
        /// <summary>
        /// Codes: 1 when the Multiplicity text is "1", 2 when it is "*", and 0 for any other value.
        /// </summary>
        private int multiplicity = 0;
        private int onDelete = 0;

        public AssociationEnd(string c, dFV i) : base(c, i, 1)
        {
            string l = i.Ws();
            role = i.fO("Role");
            typeName = i.fO("Type");
            string m = i.fO("Multiplicity");
            if (zz.b(m, "1"))
            {
                multiplicity = 1;
            }
            else if (zz.b(m, "*"))
            {
                multiplicity = 2;
            }
            else
            {
                multiplicity = 0;
            }
            // onDelete keeps its initial 0 unless i.XR holds for the OnDelete string; it becomes 1
            // only when zz.b matches Action against "Cascade".
            if (i.XR(i.Ws() + "/OnDelete"))
            {
                string t = i.fO("Action");
                if (zz.b(t, "Cascade"))
                {
                    onDelete = 1;
                }
                else
                {
                    onDelete = 0;
                }
            }
            i.XW(l);
        }
    }
}
