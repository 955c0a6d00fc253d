/*
 * Defines an Invoice record and two list-field classes that produce XML-style tags. ibq42es lets
 * base.d0 run first, then replaces k with a fresh 43-slot array and fills every slot, mixing
 * fields inherited from ibq42gu with the nine it creates itself. dd points at the Items slot, cz
 * requires version 2.1 before modification, and the getters return amounts as cents and flags as
 * bool. ibq42eb and ibq42d0 both derive from ibq42bo and build their opening and closing tags in
 * c4 and c5, which c6 and c7 reuse. They differ in where the tag name comes from and in what ds
 * requires before it returns true.
 */
using nsoftware.core.j2cs;
using nsoftware.core;

//
// Invoice
//
namespace nsoftware.core
{
  internal class ibq42es : ibq42gu
  {
    private const int Field0Index = 0;
    private const int Field1Index = 1;
    private const int Field2Index = 2;
    private const int Field3Index = 3;
    private const int Field4Index = 4;
    private const int Field5Index = 5;
    private const int Field6Index = 6;
    private const int Field7Index = 7;
    private const int TemplateIndex = 8;
    private const int Field9Index = 9;
    private const int Field10Index = 10;
    private const int Field11Index = 11;
    private const int Field12Index = 12;
    private const int Field13Index = 13;
    private const int IsFinanceChargeIndex = 14;
    private const int Field15Index = 15;
    private const int Field16Index = 16;
    private const int Field17Index = 17;
    private const int Field18Index = 18;
    private const int Field19Index = 19;
    private const int Field20Index = 20;
    private const int Field21Index = 21;
    private const int Field22Index = 22;
    private const int Field23Index = 23;
    private const int Field24Index = 24;
    private const int Field25Index = 25;
    private const int AppliedAmountIndex = 26;
    private const int BalanceRemainingIndex = 27;
    private const int Field28Index = 28;
    private const int Field29Index = 29;
    private const int Field30Index = 30;
    private const int IsToBeEmailedIndex = 31;
    private const int Field32Index = 32;
    private const int SuggestedDiscountAmountIndex = 33;
    private const int SuggestedDiscountDateIndex = 34;
    private const int OtherIndex = 35;
    private const int LinkToTxnIdIndex = 36;
    private const int ItemsIndex = 37;
    private const int LinkedTxnListIndex = 38;
    private const int IsPaidIndex = 39;
    private const int Tax1TotalIndex = 40;
    private const int Tax2TotalIndex = 41;
    private const int ExchangeRateIndex = 42;
    /// <summary>
    /// FieldCount must stay one past the highest constant, 42. The FieldN constants name slots
    /// whose fields are not declared in this class but inherited, and d0 assigns all 43 slots.
    /// </summary>
    private const int FieldCount = 43;
    internal ibq42gl @as;
    internal ibq42gl at;
    internal ibq42e5 au;
    internal ibq42gl av;
    internal ibq42co aw;
    internal ibq42e5 ax;
    internal ibq42q ay;
    internal ibq42q az;
    internal ibq42e5 a0;
    internal override ibq42d dz()
    {
      ibq42d result = ibq42d.a("Invoice");
      return result;
    }

    internal override int dd()
    {
      // Returns ItemsIndex (37) rather than a literal, so moving the Items slot keeps dd in step
      // with it.
      int result = ItemsIndex;
      return result;
    }

    internal override int dc()
    {
      int result = -1;
      return result;
    }

    protected internal override void d0()
    {
      // base.d0 runs first so the inherited fields slotted below already exist; whatever k held
      // afterwards is then discarded by the new 43-slot array.
      base.d0();
      ((ibq42a7)this).k = new ibq42do[FieldCount];
      ((ibq42a7)this).l = FieldCount;
      @as = new ibq42gl(this, 0, ibq42d.a("AppliedAmount"), ibq42d.a("AppliedAmount"), 2, 2, 0);
      at = new ibq42gl(this, 0, ibq42d.a("BalanceRemaining"), ibq42d.a("BalanceRemaining"), 2, 2, 0);
      au = new ibq42e5(this, false, ibq42d.a("IsFinanceCharge"), ibq42d.a("IsFinanceCharge"), 2, 2, 2);
      av = new ibq42gl(this, 0, ibq42d.a("SuggestedDiscountAmount"), ibq42d.a("SuggestedDiscountAmount"), 2, 2, 0);
      aw = new ibq42co(this, ibq42d.a(""), ibq42d.a("SuggestedDiscountDate"), ibq42d.a("SuggestedDiscountDate"), 2, 2, 0);
      acf = new ibq42cv(this, ibq42d.a("LinkedTxnList"), ibq42d.a("LinkedTxn"), 2, 2, 0);
      ax = new ibq42e5(this, false, ibq42d.a("IsPaid"), ibq42d.a("IsPaid"), 2, 2, 0);
      acg = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Template"), ibq42d.a("TemplateRef"), 1, 1, 2);
      // LinkToTxnID, Other and IsToBeEmailed each receive "6.0" through r and are slotted straight
      // away; the remaining slots are filled after the line-item setup.
      ay = new ibq42q(this, ibq42d.a(""), ibq42d.a("LinkToTxnID"), ibq42d.a("LinkToTxnID"), 1, 2, 2);
      az = new ibq42q(this, ibq42d.a(""), ibq42d.a("Other"), ibq42d.a("Other"), 1, 1, 2);
      a0 = new ibq42e5(this, false, ibq42d.a("IsToBeEmailed"), ibq42d.a("IsToBeEmailed"), 1, 1, 2);
      ay.r(ibq42d.a("6.0"));
      az.r(ibq42d.a("6.0"));
      a0.r(ibq42d.a("6.0"));
      ((ibq42a7)this).k[LinkToTxnIdIndex] = ay;
      ((ibq42a7)this).k[OtherIndex] = az;
      ((ibq42a7)this).k[IsToBeEmailedIndex] = a0;
      // Template receives "3.0" through r. The casts of ace to ibq42ct that follow need ace to be
      // an ibq42ct at runtime, or C# throws InvalidCastException.
      acg.r(ibq42d.a("3.0"));
      ((ibq42ct)ace).SetLineElementName(ibq42d.a("InvoiceLine"));
      ((ibq42ct)ace).SetGroupLineElementName(ibq42d.a("InvoiceLineGroup"));
      ((ibq42ct)ace).a = true;
      ((ibq42a7)this).k[Field0Index] = ady;
      ((ibq42a7)this).k[Field1Index] = aea;
      ((ibq42a7)this).k[Field2Index] = ((ibq42a5)this).d;
      ((ibq42a7)this).k[Field3Index] = base.e;
      ((ibq42a7)this).k[Field4Index] = adz;
      ((ibq42a7)this).k[Field5Index] = ((ibq42a5)this).f;
      ((ibq42a7)this).k[Field7Index] = aes;
      ((ibq42a7)this).k[Field10Index] = ((ibq42a5)this).g;
      ((ibq42a7)this).k[Field9Index] = aeb;
      ((ibq42a7)this).k[Field20Index] = aec;
      ((ibq42a7)this).k[Field17Index] = aed;
      ((ibq42a7)this).k[ItemsIndex] = ace;
      ((ibq42a7)this).k[Field12Index] = aee;
      ((ibq42a7)this).k[Field11Index] = aef;
      ((ibq42a7)this).k[Field21Index] = aeg;
      ((ibq42a7)this).k[Field22Index] = aeh;
      ((ibq42a7)this).k[Field23Index] = aei;
      ((ibq42a7)this).k[Field25Index] = aej;
      ((ibq42a7)this).k[AppliedAmountIndex] = @as;
      ((ibq42a7)this).k[BalanceRemainingIndex] = at;
      ((ibq42a7)this).k[Field28Index] = aek;
      ((ibq42a7)this).k[Field29Index] = ael;
      ((ibq42a7)this).k[Field30Index] = aem;
      ((ibq42a7)this).k[Field18Index] = aen;
      ((ibq42a7)this).k[Field13Index] = aev;
      ((ibq42a7)this).k[IsFinanceChargeIndex] = au;
      ((ibq42a7)this).k[Field15Index] = aet;
      ((ibq42a7)this).k[Field16Index] = aeu;
      ((ibq42a7)this).k[SuggestedDiscountAmountIndex] = av;
      ((ibq42a7)this).k[SuggestedDiscountDateIndex] = aw;
      ((ibq42a7)this).k[Field32Index] = aeo;
      ((ibq42a7)this).k[Field24Index] = aep;
      ((ibq42a7)this).k[Field19Index] = aeq;
      ((ibq42a7)this).k[Field6Index] = aer;
      ((ibq42a7)this).k[LinkedTxnListIndex] = acf;
      ((ibq42a7)this).k[IsPaidIndex] = ax;
      ((ibq42a7)this).k[Tax1TotalIndex] = ((ibq42b)this).b;
      ((ibq42a7)this).k[Tax2TotalIndex] = ((ibq42b)this).c;
      ((ibq42a7)this).k[ExchangeRateIndex] = abr;
      ((ibq42a7)this).k[TemplateIndex] = acg;
    }

    /// <summary>
    /// owner is stored in bo only when it is an ibq42f5, which excludes null; d0 then runs
    /// regardless.
    /// </summary>
    public ibq42es(object owner, object parent) : base(parent)
    {
      if (owner is ibq42f5)
      {
        bo = (ibq42f5)owner;
      }

      d0();
    }

    protected internal override void cz()
    {
      // Throws error 752 whenever ar("2.1") returns false, so invoices can be modified under a
      // lower version than estimates.
      if (!ar(ibq42d.a("2.1")))
      {
        throw new ibq42cx(752, ibq42d.a("QBXMLVersion must be 2.1 or higher to modify invoices."));
      }
    }

    /// <summary>
    /// Amounts are returned as int cents through GetCents and flags as bool through GetFlag. Of
    /// these fields, only IsFinanceCharge has a setter here.
    /// </summary>
    public int GetAppliedAmount()
    {
      int result = @as.GetCents();
      return result;
    }

    public int GetBalanceRemaining()
    {
      int result = at.GetCents();
      return result;
    }

    public bool GetIsFinanceCharge()
    {
      bool result = au.GetFlag();
      return result;
    }

    public bool GetIsPaid()
    {
      bool result = ax.GetFlag();
      return result;
    }

    public void SetIsFinanceCharge(bool value)
    {
      // Passes value to au.b; IsPaid has no matching setter in this class.
      au.b(value);
    }
  }

  internal class ibq42eb : ibq42bo
  {
    internal ibq42eb(object parent, ibq42d name, ibq42d tagName, int option1, int option2, int option3) : base(parent, name, tagName, option1, option2, option3)
    {
    }

    protected internal override ibq42d c4()
    {
      // The opening tag is built from "<", ac() and ">", and c5 builds the closing one the same
      // way from "</", so both tags follow whatever ac() returns.
      ibq42d result = ibq42d.a(ibq42d.a(ibq42d.a("<"), ac()), ibq42d.a(">"));
      return result;
    }

    protected internal override ibq42d c5()
    {
      ibq42d result = ibq42d.a(ibq42d.a(ibq42d.a("</"), ac()), ibq42d.a(">"));
      return result;
    }

    /// <summary>
    /// c6 and c7 simply return c4 and c5, so any change to those two also changes these.
    /// </summary>
    protected internal override ibq42d c6()
    {
      ibq42d result = c4();
      return result;
    }

    protected internal override ibq42d c7()
    {
      ibq42d result = c5();
      return result;
    }

    internal override ibq42d c3()
    {
      ibq42d result = ac();
      return result;
    }

    internal override bool ds()
    {
      // Returns true as soon as at least one row exists; the contents of the rows are not checked.
      bool result = GetRowCount() > 0;
      return result;
    }
  }

  internal class ibq42d0 : ibq42bo
  {
    internal ibq42d0(object parent, ibq42d name, ibq42d tagName, int option1, int option2, int option3) : base(parent, name, tagName, option1, option2, option3)
    {
      // Registers two columns, "FullName" and one named "Id" whose second string is "ListID"; ds
      // looks them up by "FullName" and "ListID", not by "Id".
      AddColumn(ibq42br.aa, ibq42d.a("FullName"), ibq42d.a("FullName"), 1, 1, 2, 0);
      AddColumn(ibq42br.aa, ibq42d.a("Id"), ibq42d.a("ListID"), 1, 1, 2, 0);
    }

    protected internal override ibq42d c4()
    {
      // The tag is fixed as ItemSalesTaxRef and does not use the tagName passed to the
      // constructor.
      ibq42d result = ibq42d.a("<ItemSalesTaxRef>");
      return result;
    }

    protected internal override ibq42d c5()
    {
      ibq42d result = ibq42d.a("</ItemSalesTaxRef>");
      return result;
    }

    protected internal override ibq42d c6()
    {
      ibq42d result = c4();
      return result;
    }

    protected internal override ibq42d c7()
    {
      ibq42d result = c5();
      return result;
    }

    internal override ibq42d c3()
    {
      ibq42d result = ibq42d.a("ItemSalesTaxRef");
      return result;
    }

    internal override bool ds()
    {
      // Requires at least one row and a value in row 0 under "FullName" or "ListID". With three
      // rows where only row 1 has a FullName, the result is false.
      bool result = GetRowCount() > 0 && (HasValue(0, ibq42d.a("FullName")) || HasValue(0, ibq42d.a("ListID")));
      return result;
    }
  }
}
