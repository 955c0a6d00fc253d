/*
 * Defines a vendor credit record on top of ibq42fc. d0 lets the base run its own setup, adds
 * Amount and LinkedTxn fields, and lays out a new 17-slot k table. dm refuses to proceed when both
 * ax() and GetExpenseCount() are zero.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    
    internal class ibq42o : ibq42fc
    {
        override internal nsoftware.core.j2cs.ibq42d dz()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = nsoftware.core.j2cs.ibq42d.a("VendorCredit");
            return s;
        }
        /// <summary>
        /// Returns 11, and dd returns 12; these are the slots d0 gives to acq and ace.
        /// </summary>
        override internal int dc()
        {
            int s;
            s = 11;
            return s;
        }
        override internal int dd()
        {
            int s;
            s = 12;
            return s;
        }
        /// <summary>
        /// base.d0() runs first, and any k and l it set are then replaced by a new 17-slot array,
        /// with slot 12 assigned before slot 11. Slots 14 and 15 read b and c through a cast to
        /// ibq42b. In C#, that cast picks ibq42b's own members even if a class in between hides
        /// them, so k[14] need not hold the same object as k[6].
        /// </summary>
        override protected internal void d0()
        {
            base.d0();
            ((ibq42a7) this).k = new nsoftware.core.ibq42do[17];
            ((ibq42a7) this).l = 17;
            this.aco = new nsoftware.core.ibq42gl(this, 0, nsoftware.core.j2cs.ibq42d.a("Amount"), nsoftware.core.j2cs.ibq42d.a("CreditAmount"), 2, 2, 0);
            this.acf = new nsoftware.core.ibq42cv(this, nsoftware.core.j2cs.ibq42d.a("LinkedTxnList"), nsoftware.core.j2cs.ibq42d.a("LinkedTxn"), 2, 2, 0);
            ((ibq42a7) this).k[0] = this.ach;
            ((ibq42a7) this).k[1] = this.acj;
            ((ibq42a7) this).k[2] = this.ack;
            ((ibq42a7) this).k[3] = this.acl;
            ((ibq42a7) this).k[4] = this.aci;
            ((ibq42a7) this).k[5] = this.a;
            ((ibq42a7) this).k[6] = this.b;
            ((ibq42a7) this).k[7] = this.acm;
            ((ibq42a7) this).k[8] = this.aco;
            ((ibq42a7) this).k[9] = this.acp;
            ((ibq42a7) this).k[10] = this.acn;
            ((ibq42a7) this).k[12] = this.ace;
            ((ibq42a7) this).k[11] = this.acq;
            ((ibq42a7) this).k[13] = this.acf;
            ((ibq42a7) this).k[14] = ((nsoftware.core.ibq42b)this).b;
            ((ibq42a7) this).k[15] = ((nsoftware.core.ibq42b)this).c;
            ((ibq42a7) this).k[16] = this.abr;
        }
        /// <summary>
        /// bo is taken from A_0 only when A_0 is an ibq42cw, and this happens before d0 runs.
        /// </summary>
        public ibq42o(object A_0, object A_1) : 
                base(A_1)
        {
            if ((object)(A_0 as ibq42cw) != null)
            {
                this.bo = (nsoftware.core.ibq42cw)A_0;
            }
            this.d0();
        }
        /// <summary>
        /// Throws ibq42cx with code 999, before calling base.dm, when both ax() and
        /// GetExpenseCount() return 0. For example, one expense with ax() of 0 passes through to
        /// the base.
        /// </summary>
        override protected internal nsoftware.core.j2cs.ibq42d dm(int A_0)
        {
            nsoftware.core.j2cs.ibq42d s;
            if (this.ax() == 0 && this.GetExpenseCount() == 0)
            {
                throw new ibq42cx(999, nsoftware.core.j2cs.ibq42d.a("You must include Items or Expenses in a Vendor Credit."));
            }
            s = base.dm(A_0);
            return s;
        }
        private const int FieldIndex0 = 0;
        private const int FieldIndex1 = 1;
        private const int FieldIndex2 = 2;
        private const int FieldIndex3 = 3;
        private const int FieldIndex4 = 4;
        private const int FieldIndex5 = 5;
        private const int FieldIndex6 = 6;
        private const int FieldIndex7 = 7;
        private const int FieldIndex8 = 8;
        private const int FieldIndex9 = 9;
        private const int FieldIndex10 = 10;
        private const int FieldIndex11 = 11
            ;
        private const int FieldIndex12 = 12
            ;
        private const int FieldIndex13 = 13
            ;
        private const int FieldIndex14 = 14
            ;
        private const int FieldIndex15 = 15
            ;
        private const int FieldIndex16 = 16
            ;
    }
}
