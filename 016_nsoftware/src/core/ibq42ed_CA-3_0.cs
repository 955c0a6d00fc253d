/*
 * Defines an Estimate record and a small checksum helper. The record class ibq42ed, when built
 * through its two-argument constructor, creates one field object per Estimate element in d0 and
 * configures some of them. It then stores each field in the inherited slot array k at the index
 * named by its constant, so slot order comes from the constants and not from construction order.
 * Typed getters and setters pass straight through to those field objects, cz gates modification on
 * a version check, and dw rewrites TransactionId queries onto Id before handing them to the base.
 * The static class ibq42p folds the printable characters of a text into two running sums and
 * compares the result, as decimal text, with an expected value.
 */
using nsoftware.core.j2cs;
using nsoftware.core;

//
// Estimate
//
namespace nsoftware.core
{
  internal class ibq42ed : ibq42r
  {
    //
    // Class "Constants"
    //

    private const int IdIndex = 0;
    private const int TimeCreatedIndex = 1;
    private const int TimeModifiedIndex = 2;
    private const int EditSequenceIndex = 3;
    private const int TransactionNumberIndex = 4;
    private const int CustomerIndex = 5;
    private const int ClassIndex = 6;
    private const int TemplateIndex = 7;
    private const int TransactionDateIndex = 8;
    private const int RefNumberIndex = 9;
    private const int BillingAddressIndex = 10;
    private const int IsActiveIndex = 11;
    private const int PONumberIndex = 12;
    private const int TermsIndex = 13;
    private const int DueDateIndex = 14;
    private const int SalesRepIndex = 15;
    private const int FOBIndex = 16;
    private const int SubtotalIndex = 17;
    private const int TaxItemIndex = 18;
    private const int SalesTaxPercentageIndex = 19;
    private const int SalesTaxTotalIndex = 20;
    private const int AmountIndex = 21;
    private const int MemoIndex = 22;
    private const int CustomerMessageIndex = 23;
    private const int CustomerSalesTaxIndex = 24;
    private const int ItemsIndex = 25;
    private const int LinkedTxnListIndex = 26;
    private const int Tax1TotalIndex = 27;
    private const int Tax2TotalIndex = 28;
    private const int ExchangeRateIndex = 29;
    /// <summary>
    /// FieldCount sizes k and must stay one past the highest index constant, 29; d0 fills every
    /// slot from 0 to 29, so adding a field means adding a constant, raising this count and
    /// assigning the new slot.
    /// </summary>
    private const int FieldCount = 30;

    internal ibq42q af;
    internal ibq42dn ag;
    internal ibq42q ah;
    internal ibq42q ai;
    internal ibq42q aj;
    internal ibq42a8 ak;
    internal ibq42q al;
    internal ibq42co am;
    internal ibq42co an;
    internal ibq42er ao;
    internal ibq42gl ap;
    internal ibq42a8 aq;
    internal ibq42gl ar;
    internal ibq42q @as;
    internal ibq42a8 at;
    internal ibq42a8 au;
    internal ibq42a8 av;
    internal ibq42bf aw;
    internal ibq42q ax;
    internal ibq42a8 ay;
    internal ibq42q az;
    internal ibq42a8 a0;
    internal ibq42gl a1;
    internal ibq42e5 a2;
    internal override ibq42d dz()
    {
      ibq42d result = ibq42d.a("Estimate");
      return result;
    }

    internal override int dd()
    {
      // 25 is the same value as ItemsIndex, the slot holding the line items, but it is written as
      // a literal, so it has to be changed by hand whenever ItemsIndex moves.
      int result = 25;
      return result;
    }

    internal override int dc()
    {
      int result = -1;
      return result;
    }

    /// <summary>
    /// This constructor does not itself call d0, unlike the two-argument one, so k and the field
    /// objects are only set up here if something else runs d0.
    /// </summary>
    public ibq42ed(object parent) : base(parent)
    {
    }

    /// <summary>
    /// Allocates k with FieldCount slots and records the count in l before any slot is written,
    /// then builds the fields, configures them and finally places each one in k.
    /// </summary>
    protected internal override void d0()
    {
      ((ibq42a7)this).k = new ibq42do[FieldCount];
      ((ibq42a7)this).l = FieldCount;
      // Construction order here is free to differ from slot order; only the index constants used
      // in the assignments at the end decide where each field lands.
      af = new ibq42q(this, ibq42d.a(""), ibq42d.a("Id"), ibq42d.a(""), 2, 0, 2);
      ah = new ibq42q(this, ibq42d.a(""), ibq42d.a("TimeCreated"), ibq42d.a("TimeCreated"), 2, 2, 0);
      ai = new ibq42q(this, ibq42d.a(""), ibq42d.a("TimeModified"), ibq42d.a("TimeModified"), 2, 2, 0);
      aj = new ibq42q(this, ibq42d.a(""), ibq42d.a("EditSequence"), ibq42d.a("EditSequence"), 2, 0, 2, 16);

      ag = new ibq42dn(this, 0, ibq42d.a("TransactionNumber"), ibq42d.a("TxnNumber"), 2, 2, 0);
      ak = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Customer"), ibq42d.a("CustomerRef"), 0, 1, 2);
      al = new ibq42q(this, ibq42d.a(""), ibq42d.a("RefNumber"), ibq42d.a("RefNumber"), 1, 1, 2, 20);
      am = new ibq42co(this, ibq42d.a(""), ibq42d.a("TransactionDate"), ibq42d.a("TxnDate"), 1, 1, 2);
      an = new ibq42co(this, ibq42d.a(""), ibq42d.a("DueDate"), ibq42d.a("DueDate"), 1, 1, 2);
      ao = new ibq42er(this, ibq42d.a(""), ibq42d.a("BillingAddress"), ibq42d.a("BillAddress"), 1, 1, 2);
      a1 = new ibq42gl(this, 0, ibq42d.a("Amount"), ibq42d.a("TotalAmount"), 2, 2, 0);
      ap = new ibq42gl(this, 0, ibq42d.a("Subtotal"), ibq42d.a("Subtotal"), 2, 2, 0);
      aq = new ibq42a8(this, ibq42d.a(""), ibq42d.a("TaxItem"), ibq42d.a("ItemSalesTaxRef"), 1, 1, 2);
      ar = new ibq42gl(this, 0, ibq42d.a("SalesTaxTotal"), ibq42d.a("SalesTaxTotal"), 2, 2, 0);
      // ace is created as an ibq42b0, which the later casts that set the EstimateLine and
      // EstimateLineGroup element names depend on.
      ace = new ibq42b0(this, ibq42d.a("Items"), ibq42d.a("Items Tag Undefined"), 0, 1, 2);
      @as = new ibq42q(this, ibq42d.a(""), ibq42d.a("Memo"), ibq42d.a("Memo"), 1, 1, 2, 4095);
      at = new ibq42a8(this, ibq42d.a(""), ibq42d.a("CustomerMessage"), ibq42d.a("CustomerMsgRef"), 1, 1, 2);
      au = new ibq42a8(this, ibq42d.a(""), ibq42d.a("SalesRep"), ibq42d.a("SalesRepRef"), 1, 1, 2);
      av = new ibq42a8(this, ibq42d.a(""), ibq42d.a("CustomerSalesTax"), ibq42d.a("CustomerSalesTaxCodeRef"), 1, 1, 2);
      ax = new ibq42q(this, ibq42d.a(""), ibq42d.a("FOB"), ibq42d.a("FOB"), 1, 1, 2, 13);
      ay = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Class"), ibq42d.a("ClassRef"), 1, 1, 2);
      az = new ibq42q(this, ibq42d.a(""), ibq42d.a("PONumber"), ibq42d.a("PONumber"), 1, 1, 2, 25);
      a0 = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Terms"), ibq42d.a("TermsRef"), 1, 1, 2);
      // acf, abr and acg are not declared in this class; they are inherited members that d0 fills
      // in here and later slots like the rest.
      acf = new ibq42cv(this, ibq42d.a("LinkedTxnList"), ibq42d.a("LinkedTxn"), 2, 2, 0);
      a2 = new ibq42e5(this, true, ibq42d.a("IsActive"), ibq42d.a("IsActive"), 1, 1, 2);
      ((ibq42b)this).b = new ibq42gl(this, 0, ibq42d.a("Tax1Total"), ibq42d.a("Tax1Total"), 1, 1, 2);
      ((ibq42b)this).c = new ibq42gl(this, 0, ibq42d.a("Tax2Total"), ibq42d.a("Tax2Total"), 1, 1, 2);
      abr = new ibq42q(this, ibq42d.a(""), ibq42d.a("ExchangeRate"), ibq42d.a("ExchangeRate"), 1, 1, 2);
      acg = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Template"), ibq42d.a("TemplateRef"), 1, 1, 2);
      ((ibq42b)this).b.r(ibq42d.a("CA2.0"));
      ((ibq42b)this).c.r(ibq42d.a("CA2.0"));
      // Tax1Total, Tax2Total and ExchangeRate each receive "CA2.0" through r, while Template and
      // IsActive receive "3.0"; these calls only work after the fields above have been
      // constructed.
      abr.r(ibq42d.a("CA2.0"));
      acg.r(ibq42d.a("3.0"));
      a2.r(ibq42d.a("3.0"));
      // TaxItem, SalesTaxTotal and, a few lines below, SalesTaxPercentage receive "EXCLUDE"
      // through q, while CustomerSalesTax receives "CustomerTaxCodeRef", which differs from the
      // "CustomerSalesTaxCodeRef" it was constructed with.
      aq.q(ibq42d.a("EXCLUDE"));
      ar.q(ibq42d.a("EXCLUDE"));
      av.q(ibq42d.a("CustomerTaxCodeRef"));
      // aw is built after the r and q calls but still before the slot assignments, and that is all
      // it needs to land at SalesTaxPercentageIndex.
      aw = new ibq42bf(this, 0, ibq42d.a("SalesTaxPercentage"), ibq42d.a("SalesTaxPercentage"), 2, 2, 2);
      aw.q(ibq42d.a("EXCLUDE"));
      ((ibq42b0)ace).SetLineElementName(ibq42d.a("EstimateLine"));
      ((ibq42b0)ace).SetGroupLineElementName(ibq42d.a("EstimateLineGroup"));
      ((ibq42a7)this).k[IdIndex] = af;
      ((ibq42a7)this).k[TimeCreatedIndex] = ah;
      ((ibq42a7)this).k[TimeModifiedIndex] = ai;
      ((ibq42a7)this).k[EditSequenceIndex] = aj;
      ((ibq42a7)this).k[TransactionNumberIndex] = ag;
      ((ibq42a7)this).k[CustomerIndex] = ak;
      ((ibq42a7)this).k[RefNumberIndex] = al;
      ((ibq42a7)this).k[TransactionDateIndex] = am;
      ((ibq42a7)this).k[DueDateIndex] = an;
      ((ibq42a7)this).k[ItemsIndex] = ace;
      ((ibq42a7)this).k[BillingAddressIndex] = ao;
      ((ibq42a7)this).k[SubtotalIndex] = ap;
      ((ibq42a7)this).k[TaxItemIndex] = aq;
      ((ibq42a7)this).k[SalesTaxTotalIndex] = ar;
      ((ibq42a7)this).k[MemoIndex] = @as;
      ((ibq42a7)this).k[CustomerMessageIndex] = at;
      ((ibq42a7)this).k[SalesRepIndex] = au;
      ((ibq42a7)this).k[PONumberIndex] = az;
      ((ibq42a7)this).k[TermsIndex] = a0;
      ((ibq42a7)this).k[CustomerSalesTaxIndex] = av;
      ((ibq42a7)this).k[SalesTaxPercentageIndex] = aw;
      ((ibq42a7)this).k[FOBIndex] = ax;
      ((ibq42a7)this).k[ClassIndex] = ay;
      ((ibq42a7)this).k[AmountIndex] = a1;
      ((ibq42a7)this).k[LinkedTxnListIndex] = acf;
      ((ibq42a7)this).k[Tax1TotalIndex] = ((ibq42b)this).b;
      ((ibq42a7)this).k[Tax2TotalIndex] = ((ibq42b)this).c;
      ((ibq42a7)this).k[ExchangeRateIndex] = abr;
      ((ibq42a7)this).k[TemplateIndex] = acg;
      ((ibq42a7)this).k[IsActiveIndex] = a2;
    }

    /// <summary>
    /// owner is kept in bo only when it is an ibq42cn; for any other type, and for null, bo is left
    /// as the base constructor set it. d0 runs last, after that check.
    /// </summary>
    public ibq42ed(object owner, object parent) : base(parent)
    {
      if (owner is ibq42cn)
      {
        bo = (ibq42cn)owner;
      }

      d0();
    }

    protected internal override void cz()
    {
      // Throws error 752 whenever base.ar("3.0") returns false; the invoice class follows the same
      // pattern with "2.1".
      if (!base.ar(ibq42d.a("3.0")))
      {
        throw new ibq42cx(752, ibq42d.a("QBXMLVersion must be 3.0 or higher to modify Estimates."));
      }
    }

    /// <summary>
    /// Getters read values straight from the field objects: text through GetText, references
    /// through GetFullName or GetListId, the address through GetAggregate and money as int through
    /// GetCents. Their letters do not line up with the setters for the same field; for example n()
    /// reads RefNumber while b(value) writes it.
    /// </summary>
    public ibq42d d()
    {
      ibq42d result = aj.GetText();
      return result;
    }

    public ibq42d e()
    {
      ibq42d result = af.GetText();
      return result;
    }

    public ibq42d z()
    {
      ibq42d result = ak.GetFullName();
      return result;
    }

    public ibq42d s()
    {
      ibq42d result = ak.GetListId();
      return result;
    }

    public ibq42d n()
    {
      ibq42d result = al.GetText();
      return result;
    }

    public ibq42d f()
    {
      ibq42d result = am.GetText();
      return result;
    }

    /// <summary>
    /// b() returns DueDate, while the overload b(ibq42d) sets RefNumber and b(int) sets
    /// SalesTaxTotal.
    /// </summary>
    public ibq42d b()
    {
      ibq42d result = an.GetText();
      return result;
    }

    public ibq42d k()
    {
      ibq42d result = ao.GetAggregate();
      return result;
    }

    public int m()
    {
      int result = ap.GetCents();
      return result;
    }

    public ibq42d w()
    {
      ibq42d result = aq.GetFullName();
      return result;
    }

    public ibq42d c()
    {
      ibq42d result = aq.GetListId();
      return result;
    }

    public int g()
    {
      int result = ar.GetCents();
      return result;
    }

    public ibq42d r()
    {
      ibq42d result = @as.GetText();
      return result;
    }

    public ibq42d t()
    {
      ibq42d result = at.GetFullName();
      return result;
    }

    public ibq42d q()
    {
      ibq42d result = at.GetListId();
      return result;
    }

    public ibq42d h()
    {
      ibq42d result = au.GetFullName();
      return result;
    }

    public ibq42d l()
    {
      ibq42d result = au.GetListId();
      return result;
    }

    public ibq42d j()
    {
      ibq42d result = az.GetText();
      return result;
    }

    public ibq42d i()
    {
      ibq42d result = a0.GetListId();
      return result;
    }

    public ibq42d o()
    {
      ibq42d result = a0.GetFullName();
      return result;
    }

    public int p()
    {
      int result = a1.GetCents();
      return result;
    }

    /// <summary>
    /// The Id and EditSequence setters call SetTextUnmarked, whereas the other text setters call
    /// SetText, so the two kinds should not be swapped when editing these.
    /// </summary>
    public void o(ibq42d value)
    {
      af.SetTextUnmarked(value);
    }

    public void r(ibq42d value)
    {
      aj.SetTextUnmarked(value);
    }

    public void q(ibq42d value)
    {
      ak.SetFullName(value);
    }

    public void f(ibq42d value)
    {
      ak.SetListId(value);
    }

    public void b(ibq42d value)
    {
      al.SetText(value);
    }

    public void s(ibq42d value)
    {
      am.SetText(value);
    }

    public void h(ibq42d value)
    {
      an.SetText(value);
    }

    public void k(ibq42d value)
    {
      ao.SetAggregate(value);
    }

    /// <summary>
    /// a(int) sets Subtotal in the same int unit that m() returns, while the overload a(ibq42d)
    /// sets the SalesRep ListID.
    /// </summary>
    public void a(int value)
    {
      ap.SetCents(value);
    }

    public void j(ibq42d value)
    {
      aq.SetFullName(value);
    }

    public void m(ibq42d value)
    {
      aq.SetListId(value);
    }

    public void b(int value)
    {
      ar.SetCents(value);
    }

    public void n(ibq42d value)
    {
      @as.SetText(value);
    }

    public void i(ibq42d value)
    {
      at.SetFullName(value);
    }

    public void p(ibq42d value)
    {
      at.SetListId(value);
    }

    public void c(ibq42d value)
    {
      au.SetFullName(value);
    }

    public void a(ibq42d value)
    {
      au.SetListId(value);
    }

    public void g(ibq42d value)
    {
      az.SetText(value);
    }

    public void d(ibq42d value)
    {
      a0.SetListId(value);
    }

    public void l(ibq42d value)
    {
      a0.SetFullName(value);
    }

    /// <summary>
    /// Rewrites queries on TransactionId, and on its "ro-" form, into queries on Id before
    /// delegating to base.dw, so callers can use either name.
    /// </summary>
    protected internal override ibq42d dw(ibq42bg query)
    {
      ibq42d result;
      if (query.a(ibq42d.a("TransactionId")))
      {
        // When query.a() holds, the query is replaced by the bare name "Id"; otherwise a new query
        // is built from "Id=" and query.b().
        if (query.a())
        {
          query = new ibq42bg(ibq42d.a("Id"));
          result = base.dw(query);
        }
        else
        {
          query = new ibq42bg(ibq42d.a(ibq42d.a("Id="), query.b()));
          result = base.dw(query);
        }
      }
      else if (query.a(ibq42d.a("ro-TransactionId")))
      {
        // The "ro-TransactionId" form maps the same way, onto "ro-Id" or "ro-Id=" plus query.b().
        if (query.a())
        {
          query = new ibq42bg(ibq42d.a("ro-Id"));
          result = base.dw(query);
        }
        else
        {
          query = new ibq42bg(ibq42d.a(ibq42d.a("ro-Id="), query.b()));
          result = base.dw(query);
        }
      }
      else
      {
        // Any query that matches neither name reaches the base unchanged.
        result = base.dw(query);
      }

      return result;
    }
  }

  internal class ibq42p
  {
    /// <summary>
    /// Walks every character of text. Characters below 32 or above 127 are skipped but still
    /// advance index, so the key position follows the original index. Each kept character, combined
    /// with key[index % 12], is added to sum1, and sum1 is then added to sum2, with both sums
    /// reduced modulo 0xFFF1. The result is sum1 shifted left 12 bits plus sum2. For empty text the
    /// loop never runs and the result is (1 &lt;&lt; 12) + 0 = 4096. Both sums stay below 0xFFF1,
    /// so the result fits in an int.
    /// </summary>
    internal static int a(ibq42d text)
    {
      int[] key = new int[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
      int sum1 = 1;
      int sum2 = 0;
      int index;
      int ch;
      for (index = 0; index < text.b(); index++)
      {
        ch = text.b(index);
        if (ch < 32 || ch > 127)
        {
          continue;
        }

        sum1 = ((sum1 + (ch ^ key[index % key.Length])) % 0xFFF1);
        sum2 = ((sum2 + sum1) % 0xFFF1);
      }

      int result = (sum1 << 12) + sum2;
      return result;
    }

    /// <summary>
    /// Computes a(text), turns the number into decimal text and throws ibq42cx with code 999 when c
    /// does not accept that text against expected; no value is returned on success.
    /// </summary>
    internal static void a(ibq42d text, ibq42d expected)
    {
      int checksum = a(text);
      ibq42d actual = ibq42d.a("" + checksum);
      if (!actual.c(ibq42d.a(expected)))
      {
        throw new ibq42cx(999, ibq42d.a("Checksum mismatch."));
      }
    }
  }
}
