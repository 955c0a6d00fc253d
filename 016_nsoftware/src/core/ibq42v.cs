/*
 * Describes a received-payment record, named "ReceivePayment" by dz, as 18 field objects held in
 * the base array k, with l set to 18. d0 builds each field with two names, such as "Amount" and
 * "TotalAmount", and stores it in k at the slot given by the index constants. The public getters
 * and setters forward to those same objects. dw adds handling for the applied-transaction and
 * credit card properties, and de and dh route AppliedToTxnRet markup and indexed
 * AppliedToTransactions lookups to al.
 */
namespace nsoftware.core {
internal class ibq42v : ibq42b {
    /// <summary>
    /// 0, 1 and 2 are also the only values a(int) accepts for ApplyTo, though a(int) tests the
    /// literals rather than these constants.
    /// </summary>
    public const int asc = 0;
    public const int asd = 1;
    public const int ase = 2;
    /// <summary>
    /// Slot numbers in k. d0 mixes these names with bare numbers, and every bare number matches the
    /// constant of the field stored there.
    /// </summary>
    private const int IdIndex = 0;
    private const int TimeCreatedIndex = 1;
    private const int TimeModifiedIndex = 2;
    private const int EditSequenceIndex = 3;
    private const int TxnNumberIndex = 4;
    private const int CustomerIndex = 5;
    private const int ARAccountIndex = 6;
    private const int TxnDateIndex = 7;
    private const int RefNumberIndex = 8;
    private const int AmountIndex = 9;
    private const int PaymentMethodIndex = 10;
    private const int MemoIndex = 11;
    private const int DepositToAccountIndex = 12;
    private const int UnusedPaymentIndex = 13;
    private const int UnusedCreditsIndex = 14;
    private const int CreditCardTxnInfoIndex = 15;
    private const int SpecialFieldIndex = 16;
    private const int AppliedToTransactionsIndex = 17;
    /// <summary>
    /// Each field below is created in d0 and also stored in k, so the getters, the setters and the
    /// base class work on the same instance.
    /// </summary>
    internal ibq42q v;
    internal ibq42dn w;
    internal ibq42q x;
    internal ibq42q y;
    internal ibq42q z;
    internal ibq42a8 aa;
    internal ibq42a8 ab;
    internal ibq42co ac;
    internal ibq42q ad;
    internal ibq42gl ae;
    internal ibq42a8 af;
    internal ibq42q ag;
    internal ibq42a8 ah;
    internal ibq42gl ai;
    internal ibq42gl aj;
    internal ibq42gn ak;
    internal ibq42aa al;
    internal ibq42f am;
    /// <summary>
    /// ApplyTo value, kept in 0..2 by a(int) and reset to 0 by d0.
    /// </summary>
    internal int an;
    /// <summary>
    /// Raw text last written to AppliedToTransactionDetails through dw. Reads return it unchanged,
    /// and d0 resets it to empty.
    /// </summary>
    internal nsoftware.core.j2cs.ibq42d ao;
    internal override nsoftware.core.j2cs.ibq42d dz() {
        nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a("ReceivePayment");
        return result;
    }

    internal override int dc() {
        int result = -1;
        return result;
    }

    internal override int dd() {
        int result = -1;
        return result;
    }

    /// <summary>
    /// Allocates the 18 slots and sets l to 18 before building the fields. The assignments
    /// afterwards fill each slot from 0 through 17 once, so none is left null.
    /// </summary>
    protected internal override void d0() {
        base.k = new ibq42do[18];
        base.l = 18;
        v = new ibq42q((object)(this), nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Id"), nsoftware.core.j2cs.ibq42d.a(""), 2, 2, 0);
        w = new ibq42dn((object)(this), 0, nsoftware.core.j2cs.ibq42d.a("TransactionNumber"), nsoftware.core.j2cs.ibq42d.a("TxnNumber"), 2, 2, 0);
        ad = new ibq42q((object)(this), nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("RefNumber"), nsoftware.core.j2cs.ibq42d.a("RefNumber"), 1, 2, 2, 20);
        ac = new ibq42co((object)(this), nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TransactionDate"), nsoftware.core.j2cs.ibq42d.a("TxnDate"), 1, 2, 2);
        x = new ibq42q((object)(this), nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TimeCreated"), nsoftware.core.j2cs.ibq42d.a("TimeCreated"), 2, 2, 0);
        y = new ibq42q((object)(this), nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TimeModified"), nsoftware.core.j2cs.ibq42d.a("TimeModified"), 2, 2, 0);
        z = new ibq42q((object)(this), nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("EditSequence"), nsoftware.core.j2cs.ibq42d.a("EditSequence"), 2, 2, 0, SpecialFieldIndex);
        aa = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Customer"), nsoftware.core.j2cs.ibq42d.a("CustomerRef"), 0, 2, 2);
        ab = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("ARAccount"), nsoftware.core.j2cs.ibq42d.a("ARAccountRef"), 1, 2, 2);
        af = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("PaymentMethod"), nsoftware.core.j2cs.ibq42d.a("PaymentMethodRef"), 1, 2, 2);
        ag = new ibq42q((object)(this), nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Memo"), nsoftware.core.j2cs.ibq42d.a("Memo"), 1, 2, 2, 4095);
        ah = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("DepositToAccount"), nsoftware.core.j2cs.ibq42d.a("DepositToAccountRef"), 1, 2, 2);
        ae = new ibq42gl((object)(this), 0, nsoftware.core.j2cs.ibq42d.a("Amount"), nsoftware.core.j2cs.ibq42d.a("TotalAmount"), 1, 2, 2);
        ai = new ibq42gl((object)(this), 0, nsoftware.core.j2cs.ibq42d.a("UnusedPayment"), nsoftware.core.j2cs.ibq42d.a("UnusedPayment"), 2, 2, 0);
        aj = new ibq42gl((object)(this), 0, nsoftware.core.j2cs.ibq42d.a("UnusedCredits"), nsoftware.core.j2cs.ibq42d.a("UnusedCredits"), 2, 2, 0);
        am = new ibq42f(this, nsoftware.core.j2cs.ibq42d.a("CreditCardTxnInfo"), nsoftware.core.j2cs.ibq42d.a("CreditCardTxnInfo"), 1, 2, 2);
        am.r(nsoftware.core.j2cs.ibq42d.a("4.1"));
        am.af();
        am.q(nsoftware.core.j2cs.ibq42d.a("EXCLUDE"));
        ak = new ibq42gn(this);
        al = new ibq42aa((object)(this), nsoftware.core.j2cs.ibq42d.a("AppliedToTransactions"), nsoftware.core.j2cs.ibq42d.a("Undefined"), 2, 2, 0);
        an = 0;
        ao = nsoftware.core.j2cs.ibq42d.a("");
        // Slot numbers follow the private constants: slot 9 (AmountIndex) holds ae and slot 5
        // (CustomerIndex) holds aa. Moving a field means changing both the constant and this
        // assignment.
        base.k[0] = v;
        base.k[1] = x;
        base.k[2] = y;
        base.k[3] = z;
        base.k[4] = w;
        base.k[8] = ad;
        base.k[7] = ac;
        base.k[9] = ae;
        base.k[13] = ai;
        base.k[UnusedCreditsIndex] = aj;
        base.k[12] = ah;
        base.k[6] = ab;
        base.k[10] = af;
        base.k[5] = aa;
        base.k[11] = ag;
        base.k[SpecialFieldIndex] = ak;
        base.k[AppliedToTransactionsIndex] = al;
        base.k[CreditCardTxnInfoIndex] = am;
    }

    /// <summary>
    /// Only an ibq42bs owner is kept as bo. d0 runs last, so every getter and setter below finds
    /// its field already built.
    /// </summary>
    public ibq42v(object owner, object state) : base(state) {
        if (owner is ibq42bs) {
            ((ibq42ci) (this)).bo = (ibq42bs)owner;
        }
        d0();
    }

    public int e() {
        int result = an;
        return result;
    }

    /// <summary>
    /// Values outside 0..2 raise error 104 before the assignment, so a bad call such as a(3) leaves
    /// an unchanged.
    /// </summary>
    public void a(int value) {
        if (value != 0 && value != 1 && value != 2) {
            throw new ibq42cx(104, nsoftware.core.j2cs.ibq42d.a("Bad value for enumerated field ApplyTo."));
        }
        an = value;
    }

    public nsoftware.core.j2cs.ibq42d c() {
        nsoftware.core.j2cs.ibq42d result = v.a();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d g() {
        nsoftware.core.j2cs.ibq42d result = ad.a();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d d() {
        nsoftware.core.j2cs.ibq42d result = ac.a();
        return result;
    }

    /// <summary>
    /// The reference fields are read in pairs through b() and c(): q and p read aa, l and j read
    /// ab, f and b read ah, and n and h read af.
    /// </summary>
    public nsoftware.core.j2cs.ibq42d q() {
        nsoftware.core.j2cs.ibq42d result = aa.b();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d p() {
        nsoftware.core.j2cs.ibq42d result = aa.c();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d l() {
        nsoftware.core.j2cs.ibq42d result = ab.b();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d j() {
        nsoftware.core.j2cs.ibq42d result = ab.c();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d o() {
        nsoftware.core.j2cs.ibq42d result = ag.a();
        return result;
    }

    /// <summary>
    /// k and i return ints from the Amount field ae and the UnusedPayment field ai.
    /// </summary>
    public int k() {
        int result = ae.a();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d f() {
        nsoftware.core.j2cs.ibq42d result = ah.b();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d b() {
        nsoftware.core.j2cs.ibq42d result = ah.c();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d n() {
        nsoftware.core.j2cs.ibq42d result = af.b();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d h() {
        nsoftware.core.j2cs.ibq42d result = af.c();
        return result;
    }

    public int i() {
        int result = ai.a();
        return result;
    }

    public nsoftware.core.j2cs.ibq42d m() {
        nsoftware.core.j2cs.ibq42d result = am.dr();
        return result;
    }

    /// <summary>
    /// g, j and b(string) write single-value fields through bp or b. The reference fields are
    /// written in pairs through a and b: k and f for aa, h and i for ab, m and a for ah, and l and
    /// d for af.
    /// </summary>
    public void g(nsoftware.core.j2cs.ibq42d value) {
        ad.bp(value);
    }

    public void j(nsoftware.core.j2cs.ibq42d value) {
        ac.bp(value);
    }

    public void k(nsoftware.core.j2cs.ibq42d value) {
        aa.a(value);
    }

    public void f(nsoftware.core.j2cs.ibq42d value) {
        aa.b(value);
    }

    public void h(nsoftware.core.j2cs.ibq42d value) {
        ab.a(value);
    }

    public void i(nsoftware.core.j2cs.ibq42d value) {
        ab.b(value);
    }

    public void b(nsoftware.core.j2cs.ibq42d value) {
        ag.b(value);
    }

    public void b(int value) {
        ae.a(value);
    }

    public void m(nsoftware.core.j2cs.ibq42d value) {
        ah.a(value);
    }

    public void a(nsoftware.core.j2cs.ibq42d value) {
        ah.b(value);
    }

    public void l(nsoftware.core.j2cs.ibq42d value) {
        af.a(value);
    }

    public void d(nsoftware.core.j2cs.ibq42d value) {
        af.b(value);
    }

    public void c(nsoftware.core.j2cs.ibq42d value) {
        am.a(value);
    }

    /// <summary>
    /// Handles three names and two name prefixes itself and passes everything else to base.dw. When
    /// property.a() is false, a handled branch stores property.b() and the method ends with an
    /// empty result; when it is true, the branch returns the stored value. Count reads return
    /// al.p() as text, such as "3", while Count writes fall through to base.dw. The prefixes
    /// "CreditCardTxnInfo/CreditCardTxnInputInfo/" (41 characters) and
    /// ".../CreditCardTxnResultInfo/" (42 characters) are cut off, so
    /// ".../CreditCardTxnInputInfo/Amount" reaches am as "Amount".
    /// </summary>
    protected internal override nsoftware.core.j2cs.ibq42d dw(ibq42bg property) {
        if (property.a(nsoftware.core.j2cs.ibq42d.a("AppliedToTransactionDetails"))) {
            if (!property.a()) {
                ao = property.b();
            }
            else {
                return ao;
            }
        }
        else if (property.a(nsoftware.core.j2cs.ibq42d.a("AppliedToTransactions.Count"))) {
            if (property.a()) {
                return nsoftware.core.j2cs.ibq42d.a("" + al.p());
            }
            return base.dw(property);
        }
        else if (property.a(nsoftware.core.j2cs.ibq42d.a("CreditCardTxnInfo"))) {
            if (!property.a()) {
                c(property.b());
            }
            else {
                return m();
            }
        }
        else if (property.f().g("CreditCardTxnInfo/CreditCardTxnInputInfo/")) {
            if (!property.a()) {
                am.b(nsoftware.core.j2cs.ibq42d.a(property.f().a(41)), property.b());
            }
            else {
                return am.m(nsoftware.core.j2cs.ibq42d.a(property.f().a(41)));
            }
        }
        else if (property.f().g("CreditCardTxnInfo/CreditCardTxnResultInfo/")) {
            if (!property.a()) {
                am.b(nsoftware.core.j2cs.ibq42d.a(property.f().a(42)), property.b());
            }
            else {
                return am.m(nsoftware.core.j2cs.ibq42d.a(property.f().a(42)));
            }
        }
        else {
            return base.dw(property);
        }
        return nsoftware.core.j2cs.ibq42d.a("");
    }

    /// <summary>
    /// Hands the AppliedToTxnRet block, tags included, to slot 17 (al) through dq. Without an
    /// opening tag nothing happens, and an opening tag with no closing one raises 901 with the xml.
    /// For example, in "&lt;X&gt;&lt;AppliedToTxnRet&gt;a&lt;/AppliedToTxnRet&gt;&lt;/X&gt;" start
    /// is 3 and the end tag begins at 21. Adding its 18 characters gives end 39, and xml.a(3, 39)
    /// is "&lt;AppliedToTxnRet&gt;a&lt;/AppliedToTxnRet&gt;".
    /// </summary>
    protected internal override void de(nsoftware.core.j2cs.ibq42d xml) {
        int start = xml.f("<AppliedToTxnRet>");
        if (start == -1) {
        }
        else {
            nsoftware.core.j2cs.ibq42d endTag = nsoftware.core.j2cs.ibq42d.a("</AppliedToTxnRet>");
            int end = xml.d(nsoftware.core.j2cs.ibq42d.a(endTag));
            // The -1 test comes before the length is added, so a missing closing tag leaves end at
            // -1 for the check below.
            if (end != -1)
                end += endTag.b();
            if (end == -1) {
                throw new ibq42cx(901, nsoftware.core.j2cs.ibq42d.a("Malformed XML : AppliedToTxnRet"), xml);
            }
            base.k[AppliedToTransactionsIndex].dq(nsoftware.core.j2cs.ibq42d.a(xml.a(start, end)));
        }
    }

    /// <summary>
    /// Indexed lookups for AppliedToTransactions are answered by al.a(index, field), with the index
    /// passed through unchanged. Other names go to base.dh.
    /// </summary>
    internal override nsoftware.core.j2cs.ibq42d dh(nsoftware.core.j2cs.ibq42d name, nsoftware.core.j2cs.ibq42d field, int index) {
        nsoftware.core.j2cs.ibq42d result;
        if (name.c("AppliedToTransactions")) {
            result = al.a(index, field);
        }
        else {
            result = base.dh(name, field, index);
        }
        return result;
    }

}

}
