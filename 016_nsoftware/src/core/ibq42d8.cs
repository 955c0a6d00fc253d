/*
 * Describes a time-tracking record as a fixed table of 15 field objects and exposes typed getters
 * and setters over some of them. The constructor passes A_1 to the base and runs d0, which builds
 * the fields and fills the shared k array in slot order. After that it keeps A_0 in bo when A_0 is
 * an ibq42u. Each public accessor forwards to one field object. df answers per slot for the
 * Customer and ServiceItem entries, using the IsBillable flag.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    
    internal class ibq42d8 : ibq42b
    {
        /// <summary>
        /// Hands three parts to nested ibq42d.a calls in this order: the literal
        /// "&lt;/TxnID&gt;&lt;/", the result of dz(), then the literal "QueryRq&gt;". Editing dz()
        /// therefore changes this result as well.
        /// </summary>
        override internal nsoftware.core.j2cs.ibq42d dj()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("</TxnID></"), this.dz()), nsoftware.core.j2cs.ibq42d.a("QueryRq>"));
            return s;
        }
        /// <summary>
        /// Returns the literal "TimeTracking". dj reuses this value, so changing it alters both
        /// results.
        /// </summary>
        override internal nsoftware.core.j2cs.ibq42d dz()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = nsoftware.core.j2cs.ibq42d.a("TimeTracking");
            return s;
        }
        /// <summary>
        /// Returns -1 here, whereas ibq42o's override of the same method returns 11.
        /// </summary>
        override internal int dc()
        {
            int s;
            s = -1;
            return s;
        }
        /// <summary>
        /// Also returns -1, paired with dc; ibq42o returns 12 for this one.
        /// </summary>
        override internal int dd()
        {
            int s;
            s = -1;
            return s;
        }
        /// <summary>
        /// Allocates k with 15 slots and sets l to the same 15, builds every field object, and only
        /// then stores each one. The slot each object lands in must match the Index constants
        /// below, because df switches on those same numbers. Adding a slot means changing the array
        /// size, l, a field, a k assignment and a constant together.
        /// </summary>
        override protected internal void d0()
        {
            ((ibq42a7)this).k = new nsoftware.core.ibq42do[15];
            ((ibq42a7)this).l = 15;
            // Every field receives this record as its first argument. The numeric arguments vary:
            // p, q, r, s and ac use 2, 2, 0, while t through ab end in 2, 2. s and aa take an
            // extra trailing value, 16 and 4095.
            this.p = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Id"), nsoftware.core.j2cs.ibq42d.a(""), 2, 2, 0);
            this.q = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TimeCreated"), nsoftware.core.j2cs.ibq42d.a("TimeCreated"), 2, 2, 0);
            this.r = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TimeModified"), nsoftware.core.j2cs.ibq42d.a("TimeModified"), 2, 2, 0);
            this.s = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("EditSequence"), nsoftware.core.j2cs.ibq42d.a("EditSequence"), 2, 2, 0, 16);
            this.t = new nsoftware.core.ibq42co(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TransactionDate"), nsoftware.core.j2cs.ibq42d.a("TxnDate"), 0, 2, 2);
            this.u = new nsoftware.core.ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Employee"), nsoftware.core.j2cs.ibq42d.a("EntityRef"), 0, 2, 2);
            // v and w are the only fields here built with 3 as their first numeric argument, and
            // their slots, 6 and 7, are exactly the indexes df accepts.
            this.v = new nsoftware.core.ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Customer"), nsoftware.core.j2cs.ibq42d.a("CustomerRef"), 3, 2, 2);
            this.w = new nsoftware.core.ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("ServiceItem"), nsoftware.core.j2cs.ibq42d.a("ItemServiceRef"), 3, 2, 2);
            // ad is declared last among the fields but sits in slot 8, between w and x, because
            // slot order follows RateIndex rather than field letters.
            this.ad = new nsoftware.core.ibq42e1(this, 0, nsoftware.core.j2cs.ibq42d.a("Rate"), nsoftware.core.j2cs.ibq42d.a("Rate"), 1, 2, 2);
            this.x = new nsoftware.core.ibq42fk(this, 0, nsoftware.core.j2cs.ibq42d.a("Duration"), nsoftware.core.j2cs.ibq42d.a("Duration"), 0, 2, 2);
            this.y = new nsoftware.core.ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Class"), nsoftware.core.j2cs.ibq42d.a("ClassRef"), 1, 2, 2);
            this.z = new nsoftware.core.ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("PayrollWageItem"), nsoftware.core.j2cs.ibq42d.a("PayrollItemWageRef"), 1, 2, 2);
            this.aa = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Notes"), nsoftware.core.j2cs.ibq42d.a("Notes"), 1, 2, 2, 4095);
            this.ab = new nsoftware.core.ibq42e5(this, true, nsoftware.core.j2cs.ibq42d.a("IsBillable"), nsoftware.core.j2cs.ibq42d.a("IsBillable"), 1, 2, 2);
            this.ac = new nsoftware.core.ibq42e5(this, false, nsoftware.core.j2cs.ibq42d.a("IsBilled"), nsoftware.core.j2cs.ibq42d.a("IsBilled"), 2, 2, 0);
            ((ibq42a7)this).k[0] = this.p;
            ((ibq42a7)this).k[1] = this.q;
            ((ibq42a7)this).k[2] = this.r;
            ((ibq42a7)this).k[3] = this.s;
            ((ibq42a7)this).k[4] = this.t;
            ((ibq42a7)this).k[5] = this.u;
            ((ibq42a7)this).k[6] = this.v;
            ((ibq42a7)this).k[7] = this.w;
            ((ibq42a7)this).k[8] = this.ad;
            ((ibq42a7)this).k[9] = this.x;
            ((ibq42a7)this).k[10] = this.y;
            ((ibq42a7)this).k[11] = this.z;
            ((ibq42a7)this).k[12] = this.aa;
            ((ibq42a7)this).k[13] = this.ab;
            ((ibq42a7)this).k[14] = this.ac;
        }
        /// <summary>
        /// d0 runs before bo is touched, so d0 sees bo as the base constructor left it. A_0
        /// replaces bo only when it is an ibq42u; for any other object or null, bo is left
        /// unchanged.
        /// </summary>
        public ibq42d8(object A_0, object A_1) : 
                base(A_1)
        {
            this.d0();
            if ((object)(A_0 as ibq42u) != null)
            {
                this.bo = (nsoftware.core.ibq42u)A_0;
            }
        }
        /// <summary>
        /// Setters forward the value unchanged to one field. Employee, customer, service item and
        /// payroll wage item each accept either a name through SetFullName or an id through
        /// SetListId, both on the same field object.
        /// </summary>
        public void SetTransactionDate(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.t.SetTextUnmarked(A_0);
        }
        public void SetEmployeeName(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.u.SetFullName(A_0);
        }
        public void SetEmployeeId(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.u.SetListId(A_0);
        }
        public void SetCustomerName(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.v.SetFullName(A_0);
        }
        public void SetCustomerId(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.v.SetListId(A_0);
        }
        public void SetServiceItemName(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.w.SetFullName(A_0);
        }
        public void SetServiceItemId(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.w.SetListId(A_0);
        }
        public void SetPayrollWageItemName(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.z.SetFullName(A_0);
        }
        public void SetPayrollWageItemId(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.z.SetListId(A_0);
        }
        /// <summary>
        /// Unlike the text setters, Duration is handed to the ibq42fk field through its a method.
        /// </summary>
        public void SetDuration(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.x.a(A_0);
        }
        public void SetNotes(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.aa.SetTextUnmarked(A_0);
        }
        /// <summary>
        /// IsBillable is the flag df reads, so setting it changes what df returns for slots 6 and
        /// 7.
        /// </summary>
        public void SetIsBillable(bool A_0)
        {
            this.ab.b(A_0);
        }
        /// <summary>
        /// Getters read straight from the field objects; this one reads p, the "Id" field. No
        /// getter or setter in this class reaches q, r, s, ad or y.
        /// </summary>
        public nsoftware.core.j2cs.ibq42d GetRefId()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.p.GetText();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetTransactionDate()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.t.GetText();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetEmployeeName()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.u.GetFullName();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetEmployeeId()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.u.GetListId();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetCustomerName()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.v.GetFullName();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetServiceItemName()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.w.GetFullName();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetServiceItemId()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.w.GetListId();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetPayrollWageItemName()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.z.GetFullName();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetPayrollWageItemId()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.z.GetListId();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetCustomerId()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.v.GetListId();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetDuration()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.x.GetText();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetNotes()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.aa.GetText();
            return s;
        }
        public bool GetIsBillable()
        {
            bool s;
            s = this.ab.GetFlag();
            return s;
        }
        /// <summary>
        /// IsBilled has a getter but no setter in this class.
        /// </summary>
        public bool GetIsBilled()
        {
            bool s;
            s = this.ac.GetFlag();
            return s;
        }
        /// <summary>
        /// Only indexes 6 (Customer) and 7 (ServiceItem) are accepted, and both give 0 when
        /// IsBillable is set and 1 otherwise. For example, df(7, 0) after SetIsBillable(false)
        /// returns 1. Any other index throws ibq42cx with code 904 and a message naming that index.
        /// </summary>
        override protected internal int df(int A_0, int A_1)
        {
            int s;
            switch (A_0)
            {
                case 6:
                    s = this.ab.GetFlag() ? 0 : 1;
                    break;
                case 7:
                    s = this.ab.GetFlag() ? 0 : 1;
                    break;
                default:
                    throw new ibq42cx(904, nsoftware.core.j2cs.ibq42d.a(new System.Text.StringBuilder("Internal error: Unknown usage for field ").Append(A_0).ToString()));

            }
            return s;
        }
        /// <summary>
        /// Field objects, one per k slot: p through ac fill slots 0 to 7 and 9 to 14, and ad fills
        /// slot 8.
        /// </summary>
        internal ibq42q p;
        internal ibq42q q;
        internal ibq42q r;
        internal ibq42q s;
        internal ibq42co t;
        internal ibq42a8 u;
        internal ibq42a8 v;
        internal ibq42a8 w;
        internal ibq42fk x;
        internal ibq42a8 y;
        internal ibq42a8 z;
        internal ibq42q aa;
        internal ibq42e5 ab;
        internal ibq42e5 ac;
        internal ibq42e1 ad;
        /// <summary>
        /// These constants record each field's slot in k. d0 and df use the same numbers as
        /// literals, so both must be kept in step with them by hand.
        /// </summary>
        private const int IdIndex = 0
            ;
        private const int TimeCreatedIndex = 1
            ;
        private const int TimeModifiedIndex = 2
            ;
        private const int EditSequenceIndex = 3
            ;
        private const int TransactionDateIndex = 4
            ;
        private const int EmployeeIndex = 5
            ;
        private const int CustomerIndex = 6
            ;
        private const int ServiceItemIndex = 7
            ;
        private const int RateIndex = 8
            ;
        private const int DurationIndex = 9
            ;
        private const int ClassIndex = 10
            ;
        private const int PayrollWageItemIndex = 11
            ;
        private const int NotesIndex = 12
            ;
        private const int IsBillableIndex = 13
            ;
        private const int IsBilledIndex = 14
            ;
    }
}
