/*
 * Describes a vendor record as 29 field objects stored in the shared k array, plus a contact-name
 * helper ae built over five of those fields. The constructor keeps A_0 in bo when it is an ibq42e2
 * and then runs d0, which builds and registers the fields. Public getters and setters forward to
 * single fields, while the contact name goes through ae and is addressed by the pseudo-index -1 in
 * d1 and d2. bq and df both key off the EligibleFor1099 flag: bq checks the address, and df
 * decides the Address and TaxIdentity slots.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    
    internal class ibq42ds : ibq42fa
    {
        /// <summary>
        /// Returns the literal "Vendor". Unlike ibq42d8, this class does not override dj, dc or dd.
        /// </summary>
        override internal nsoftware.core.j2cs.ibq42d dz()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = nsoftware.core.j2cs.ibq42d.a("Vendor");
            return s;
        }
        /// <summary>
        /// Builds all 29 fields first, then the ae helper, then the extra s and q calls, and only
        /// after that fills k. k's size and l must both stay 29, and each slot from 0 to 28 is
        /// assigned exactly once.
        /// </summary>
        override protected internal void d0()
        {
            ((ibq42a7)this).k = new nsoftware.core.ibq42do[29];
            ((ibq42a7)this).l = 29;
            // af and ai are the only fields built with 2, 0, 2; most others here use 1, 1, 2. The
            // ibq42q fields that take a trailing value use 16, 41, 15, 25, 5, 21 or 99.
            this.af = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Id"), nsoftware.core.j2cs.ibq42d.a("ListID"), 2, 0, 2);
            this.ag = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TimeCreated"), nsoftware.core.j2cs.ibq42d.a("TimeCreated"), 2, 2, 0);
            this.ah = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TimeModified"), nsoftware.core.j2cs.ibq42d.a("TimeModified"), 2, 2, 0);
            this.ai = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("EditSequence"), nsoftware.core.j2cs.ibq42d.a("EditSequence"), 2, 0, 2, 16);
            // aj is the only field here whose first numeric argument is 0.
            this.aj = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("VendorName"), nsoftware.core.j2cs.ibq42d.a("Name"), 0, 1, 2, 41);
            this.ak = new nsoftware.core.ibq42e5(this, true, nsoftware.core.j2cs.ibq42d.a("IsActive"), nsoftware.core.j2cs.ibq42d.a("IsActive"), 1, 1, 2);
            this.al = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("CompanyName"), nsoftware.core.j2cs.ibq42d.a("CompanyName"), 1, 1, 2, 41);
            this.am = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Salutation"), nsoftware.core.j2cs.ibq42d.a("Salutation"), 1, 1, 2, 15);
            this.an = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("FirstName"), nsoftware.core.j2cs.ibq42d.a("FirstName"), 1, 1, 2, 25);
            this.ao = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("MiddleInitial"), nsoftware.core.j2cs.ibq42d.a("MiddleName"), 1, 1, 2, 5);
            this.ap = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("LastName"), nsoftware.core.j2cs.ibq42d.a("LastName"), 1, 1, 2, 25);
            // aq and a3 are the two fields built with 3 first, and their slots, 11 and 24, are
            // exactly the two indexes df accepts.
            this.aq = new nsoftware.core.ibq42er(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Address"), nsoftware.core.j2cs.ibq42d.a("VendorAddress"), 3, 1, 2);
            this.ar = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Phone"), nsoftware.core.j2cs.ibq42d.a("Phone"), 1, 1, 2, 21);
            this.@as = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("AltPhone"), nsoftware.core.j2cs.ibq42d.a("AltPhone"), 1, 1, 2, 21);
            this.at = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Fax"), nsoftware.core.j2cs.ibq42d.a("Fax"), 1, 1, 2, 21);
            this.au = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Email"), nsoftware.core.j2cs.ibq42d.a("Email"), 1, 1, 2, 99);
            // av, the "SeparateContact" field, sits in slot 16 and is also one of the five inputs
            // to ae. It can therefore be reached both by index and through the contact-name
            // methods.
            this.av = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("SeparateContact"), nsoftware.core.j2cs.ibq42d.a("Contact"), 1, 1, 2, 41);
            this.aw = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("AltContactName"), nsoftware.core.j2cs.ibq42d.a("AltContact"), 1, 1, 2, 41);
            this.ax = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("NameOnCheck"), nsoftware.core.j2cs.ibq42d.a("NameOnCheck"), 1, 1, 2, 41);
            this.ay = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("AccountNumber"), nsoftware.core.j2cs.ibq42d.a("AccountNumber"), 1, 1, 2, 99);
            this.a0 = new nsoftware.core.ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("VendorType"), nsoftware.core.j2cs.ibq42d.a("VendorTypeRef"), 1, 1, 2);
            this.a1 = new nsoftware.core.ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Terms"), nsoftware.core.j2cs.ibq42d.a("TermsRef"), 1, 1, 2);
            this.a2 = new nsoftware.core.ibq42gl(this, 0, nsoftware.core.j2cs.ibq42d.a("CreditLimit"), nsoftware.core.j2cs.ibq42d.a("CreditLimit"), 1, 1, 2);
            this.a3 = new nsoftware.core.ibq42dm(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TaxIdentity"), nsoftware.core.j2cs.ibq42d.a("VendorTaxIdent"), 3, 1, 2);
            // a4 starts from false and is the flag that bq and df consult. Its value therefore
            // decides both the address check in bq and df's answers for slots 11 and 24.
            this.a4 = new nsoftware.core.ibq42e5(this, false, nsoftware.core.j2cs.ibq42d.a("EligibleFor1099"), nsoftware.core.j2cs.ibq42d.a("IsVendorEligibleFor1099"), 1, 1, 2);
            this.a5 = new nsoftware.core.ibq42gl(this, 0, nsoftware.core.j2cs.ibq42d.a("Balance"), nsoftware.core.j2cs.ibq42d.a("Balance"), 2, 2, 2);
            this.a6 = new nsoftware.core.ibq42gl(this, 0, nsoftware.core.j2cs.ibq42d.a("OpeningBalance"), nsoftware.core.j2cs.ibq42d.a("OpenBalance"), 1, 2, 2);
            this.a7 = new nsoftware.core.ibq42co(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("OpeningBalanceDate"), nsoftware.core.j2cs.ibq42d.a("OpenBalanceDate"), 1, 2, 2);
            // Notes is created last but placed in slot 20, between AccountNumber and VendorType,
            // matching NotesIndex.
            this.az = new nsoftware.core.ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Notes"), nsoftware.core.j2cs.ibq42d.a("Notes"), 1, 1, 2);
            // ae receives av, am, an, ao and ap in that order. GetContactName, SetContactName and
            // d1 with index -1 all go through ae, so the contact name has no k slot of its own.
            this.ae = new nsoftware.core.ibq42ey(this.av, this.am, this.an, this.ao, this.ap);
            // The same "3.0" value is passed through s to exactly six fields: ak, a0, a1, a2, a3
            // and a4.
            this.ak.s(nsoftware.core.j2cs.ibq42d.a("3.0"));
            this.a0.s(nsoftware.core.j2cs.ibq42d.a("3.0"));
            this.a1.s(nsoftware.core.j2cs.ibq42d.a("3.0"));
            this.a2.s(nsoftware.core.j2cs.ibq42d.a("3.0"));
            this.a3.s(nsoftware.core.j2cs.ibq42d.a("3.0"));
            this.a4.s(nsoftware.core.j2cs.ibq42d.a("3.0"));
            // a4 also receives the name "IsVendorEligibleForT4A" through q, in addition to the
            // "IsVendorEligibleFor1099" it was constructed with.
            this.a4.q(nsoftware.core.j2cs.ibq42d.a("IsVendorEligibleForT4A"));
            ((ibq42a7)this).k[0] = this.af;
            ((ibq42a7)this).k[1] = this.ag;
            ((ibq42a7)this).k[2] = this.ah;
            ((ibq42a7)this).k[3] = this.ai;
            ((ibq42a7)this).k[4] = this.aj;
            ((ibq42a7)this).k[5] = this.ak;
            ((ibq42a7)this).k[6] = this.al;
            ((ibq42a7)this).k[7] = this.am;
            ((ibq42a7)this).k[8] = this.an;
            ((ibq42a7)this).k[9] = this.ao;
            ((ibq42a7)this).k[10] = this.ap;
            ((ibq42a7)this).k[11] = this.aq;
            ((ibq42a7)this).k[12] = this.ar;
            ((ibq42a7)this).k[13] = this.@as;
            ((ibq42a7)this).k[14] = this.at;
            ((ibq42a7)this).k[15] = this.au;
            ((ibq42a7)this).k[16] = this.av;
            ((ibq42a7)this).k[17] = this.aw;
            ((ibq42a7)this).k[18] = this.ax;
            ((ibq42a7)this).k[19] = this.ay;
            ((ibq42a7)this).k[21] = this.a0;
            ((ibq42a7)this).k[22] = this.a1;
            ((ibq42a7)this).k[23] = this.a2;
            ((ibq42a7)this).k[24] = this.a3;
            ((ibq42a7)this).k[25] = this.a4;
            ((ibq42a7)this).k[26] = this.a5;
            ((ibq42a7)this).k[27] = this.a6;
            ((ibq42a7)this).k[28] = this.a7;
            ((ibq42a7)this).k[20] = this.az;
        }
        /// <summary>
        /// Here bo is assigned before d0 runs, the reverse of ibq42d8's constructor, so d0 can see
        /// the ibq42e2 when one is supplied. Any other A_0, including null, leaves bo as the base
        /// set it.
        /// </summary>
        public ibq42ds(object A_0, object A_1) : 
                base(A_1)
        {
            if ((object)(A_0 as ibq42e2) != null)
            {
                this.bo = (nsoftware.core.ibq42e2)A_0;
            }
            this.d0();
        }
        /// <summary>
        /// EditSequence is readable and writable here, whereas ibq42d8 exposes no accessor for its
        /// EditSequence field.
        /// </summary>
        public nsoftware.core.j2cs.ibq42d GetEditSequence()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.ai.GetText();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetRefId()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.af.GetText();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetVendorName()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.aj.GetText();
            return s;
        }
        public bool GetIsActive()
        {
            bool s;
            s = this.ak.GetFlag();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetCompanyName()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.al.GetText();
            return s;
        }
        /// <summary>
        /// The contact name is read from ae, which was built over the separate-contact and
        /// name-part fields, rather than from a single field.
        /// </summary>
        public nsoftware.core.j2cs.ibq42d GetContactName()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.ae.a();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetAltContactName()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.aw.GetText();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetNameOnCheck()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.ax.GetText();
            return s;
        }
        /// <summary>
        /// Address is read and written as a whole through aq's aggregate methods rather than as
        /// text.
        /// </summary>
        public nsoftware.core.j2cs.ibq42d GetAddress()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.aq.GetAggregate();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetPhone()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.ar.GetText();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetAltPhone()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.@as.GetText();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetFax()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.at.GetText();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetEmail()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.au.GetText();
            return s;
        }
        /// <summary>
        /// Balance and CreditLimit come back as the int result of GetCents on their ibq42gl fields.
        /// Balance has no setter in this class, and neither OpeningBalance nor OpeningBalanceDate
        /// has any accessor here.
        /// </summary>
        public int GetBalance()
        {
            int s;
            s = this.a5.GetCents();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetTaxIdentity()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.a3.GetText();
            return s;
        }
        public bool GetEligibleFor1099()
        {
            bool s;
            s = this.a4.GetFlag();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetAccountNumber()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.ay.GetText();
            return s;
        }
        public int GetCreditLimit()
        {
            int s;
            s = this.a2.GetCents();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetVendorTypeName()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.a0.GetFullName();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetVendorTypeId()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.a0.GetListId();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetTermsName()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.a1.GetFullName();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetTermsId()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.a1.GetListId();
            return s;
        }
        public nsoftware.core.j2cs.ibq42d GetNotes()
        {
            nsoftware.core.j2cs.ibq42d s;
            s = this.az.GetText();
            return s;
        }
        /// <summary>
        /// RefId, EditSequence and Notes are written with SetTextUnmarked, while the other text
        /// setters in this class use SetText.
        /// </summary>
        public void SetRefId(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.af.SetTextUnmarked(A_0);
        }
        public void SetEditSequence(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.ai.SetTextUnmarked(A_0);
        }
        public void SetVendorName(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.aj.SetText(A_0);
        }
        public void SetIsActive(bool A_0)
        {
            this.ak.SetFlag(A_0);
        }
        public void SetCompanyName(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.al.SetText(A_0);
        }
        /// <summary>
        /// Uses the same helper as GetContactName; d1 with index -1 reaches ae through its b method
        /// instead.
        /// </summary>
        public void SetContactName(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.ae.a(A_0);
        }
        public void SetAltContactName(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.aw.SetText(A_0);
        }
        public void SetNameOnCheck(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.ax.SetText(A_0);
        }
        public void SetAddress(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.aq.SetAggregate(A_0);
        }
        public void SetPhone(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.ar.SetText(A_0);
        }
        public void SetAltPhone(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.@as.SetText(A_0);
        }
        public void SetFax(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.at.SetText(A_0);
        }
        public void SetEmail(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.au.SetText(A_0);
        }
        public void SetTaxIdentity(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.a3.SetText(A_0);
        }
        /// <summary>
        /// Setting this flag to true makes bq consult the address and makes df return 0 for the
        /// Address slot.
        /// </summary>
        public void SetEligibleFor1099(bool A_0)
        {
            this.a4.SetFlag(A_0);
        }
        public void SetAccountNumber(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.ay.SetText(A_0);
        }
        /// <summary>
        /// Takes an int and hands it to a2.SetCents; GetCreditLimit reads it back with GetCents.
        /// </summary>
        public void SetCreditLimit(int A_0)
        {
            this.a2.SetCents(A_0);
        }
        public void SetVendorTypeName(nsoftware.core.j2cs.ibq42d A_0)
        {
            // Vendor type and terms each accept either a name through SetFullName or an id through
            // SetListId, both on the same ibq42a8 field.
            this.a0.SetFullName(A_0);
        }
        public void SetVendorTypeId(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.a0.SetListId(A_0);
        }
        public void SetTermsName(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.a1.SetFullName(A_0);
        }
        public void SetTermsId(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.a1.SetListId(A_0);
        }
        public void SetNotes(nsoftware.core.j2cs.ibq42d A_0)
        {
            this.az.SetTextUnmarked(A_0);
        }
        /// <summary>
        /// Throws ibq42cx with code 109 only when EligibleFor1099 is set and
        /// aq.HasCityStateAndPostalCode() returns false. For example, a flagged vendor whose check
        /// returns false fails, while an unflagged vendor passes whatever the address holds. A_0
        /// does not affect the outcome.
        /// </summary>
        override protected internal void bq(int A_0)
        {
            if (this.a4.GetFlag() && !this.aq.HasCityStateAndPostalCode())
            {
                throw new ibq42cx(109);
            }
        }
        /// <summary>
        /// Slot 11 (Address) gives 0 when EligibleFor1099 is set, else 1. Slot 24 (TaxIdentity)
        /// gives 0 only when that flag is set and IsNonUSEdition() is true. For example, a flagged
        /// vendor with IsNonUSEdition() false gets 0 for slot 11 but 1 for slot 24. Any other index
        /// throws ibq42cx with code 904 naming the index.
        /// </summary>
        override protected internal int df(int A_0, int A_1)
        {
            int s;
            switch (A_0)
            {
                case 11:
                    s = this.a4.GetFlag() ? 0 : 1;
                    break;
                case 24:
                    s = this.a4.GetFlag() && this.IsNonUSEdition() ? 0 : 1;
                    break;
                default:
                    throw new ibq42cx(904, nsoftware.core.j2cs.ibq42d.a(new System.Text.StringBuilder("Internal error: Unknown usage for field ").Append(A_0).ToString()));

            }
            return s;
        }
        /// <summary>
        /// Only the pseudo-index -1 (ContactNameIndex) is accepted, and it forwards A_1 to ae.b.
        /// Any real slot from 0 to 28, or any other value, throws ibq42cx with code 902 naming it.
        /// </summary>
        override protected internal void d1(int A_0, int A_1)
        {
            if (A_0 == -1)
            {
                this.ae.b(A_1);
            }
            else
            {
                throw new ibq42cx(902, nsoftware.core.j2cs.ibq42d.a(new System.Text.StringBuilder("Invalid field index ").Append(A_0).ToString()));
            }
        }
        /// <summary>
        /// Maps -1 to the label "ContactName" and every other index, real slots included, to
        /// "Unknown". It therefore names only the ae-backed pseudo-field.
        /// </summary>
        override protected internal nsoftware.core.j2cs.ibq42d d2(int A_0)
        {
            nsoftware.core.j2cs.ibq42d s;
            switch (A_0)
            {
                case -1:
                    s = nsoftware.core.j2cs.ibq42d.a("ContactName");
                    break;
                default:
                    s = nsoftware.core.j2cs.ibq42d.a("Unknown");
                    break;

            }
            return s;
        }
        /// <summary>
        /// ae is the contact-name helper and is not stored in k; every other field here occupies
        /// exactly one k slot.
        /// </summary>
        internal ibq42ey ae;
        internal ibq42q af;
        internal ibq42q ag;
        internal ibq42q ah;
        internal ibq42q ai;
        internal ibq42q aj;
        internal ibq42e5 ak;
        internal ibq42q al;
        internal ibq42q am;
        internal ibq42q an;
        internal ibq42q ao;
        internal ibq42q ap;
        internal ibq42er aq;
        internal ibq42q ar;
        internal ibq42q @as;
        internal ibq42q at;
        internal ibq42q au;
        internal ibq42q av;
        internal ibq42q aw;
        internal ibq42q ax;
        internal ibq42q ay;
        internal ibq42q az;
        internal ibq42a8 a0;
        internal ibq42a8 a1;
        internal ibq42gl a2;
        internal ibq42dm a3;
        internal ibq42e5 a4;
        internal ibq42gl a5;
        internal ibq42gl a6;
        internal ibq42co a7;
        /// <summary>
        /// ContactNameIndex is -1, so it can never collide with a k slot. The other constants give
        /// slot positions that d0 and df repeat as literals.
        /// </summary>
        private const int ContactNameIndex = -1
            ;
        private const int IdIndex = 0
            ;
        private const int TimeCreatedIndex = 1
            ;
        private const int TimeModifiedIndex = 2
            ;
        private const int EditSequenceIndex = 3
            ;
        private const int VendorNameIndex = 4
            ;
        private const int IsActiveIndex = 5
            ;
        private const int CompanyNameIndex = 6
            ;
        private const int SalutationIndex = 7
            ;
        private const int FirstNameIndex = 8
            ;
        private const int MiddleInitialIndex = 9
            ;
        private const int LastNameIndex = 10
            ;
        private const int AddressIndex = 11
            ;
        private const int PhoneIndex = 12
            ;
        private const int AltPhoneIndex = 13
            ;
        private const int FaxIndex = 14
            ;
        private const int EmailIndex = 15
            ;
        private const int SeparateContactIndex = 16
            ;
        private const int AltContactNameIndex = 17
            ;
        private const int NameOnCheckIndex = 18
            ;
        private const int AccountNumberIndex = 19;
        private const int NotesIndex = 20;
        private const int VendorTypeIndex = 21
            ;
        private const int TermsIndex = 22;
        private const int CreditLimitIndex = 23;
        private const int TaxIdentityIndex = 24
            ;
        private const int EligibleFor1099Index = 25;
        private const int BalanceIndex = 26
            ;
        private const int OpeningBalanceIndex = 27;
        private const int OpeningBalanceDateIndex = 28;
    }
}
