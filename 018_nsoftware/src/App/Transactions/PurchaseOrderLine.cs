/*
 * Models one purchase order line as an extended item line with five fields of its own: a manual
 * close state, a manufacturer part number, a received quantity, a print-in-group flag and a total
 * amount. InitFields creates these fields and lists them with the inherited fields in a fixed
 * child array. The getters read the fields, and the two setters call EnsureEditable before they
 * write.
 */
namespace App.Transactions {
	/// <summary>
	/// A Purchase Order Line item.
	/// </summary>
	internal sealed class PurchaseOrderLine : ExtendedItemLine    {

    private BoolField manuallyClosed;
    private TextField manufacturerPartNumber;
    private RateField receivedQuantity;
    private BoolField2 printItemsInGroup;
    private AmountField totalAmount;
    
		public PurchaseOrderLine() {
      Initialize("PurchaseOrderLine", 1, 1, 2);
		}
    public PurchaseOrderLine(string value)
    {
    Initialize("PurchaseOrderLine", 1, 1, 2);
    // The text is applied only after the same Initialize call the parameterless constructor makes,
    // and the unchanged string is then kept in CachedAlternate.
    SetValue(value);
    CachedAlternate = value;
    }

		protected internal override void InitFields() {
			// Base fields are set up first, because the child list below reads several of them,
			// such as DateField and ItemRef.
			base.InitFields();
      manuallyClosed = new BoolField(null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
      manufacturerPartNumber = new TextField(null, "", "PartNumber", "ManufacturerPartNumber", 1, 1, 2);
      receivedQuantity = new RateField(null, "", "ReceivedQuantity", "ReceivedQuantity", 2, 2, 0);
      totalAmount = new AmountField(null, "", "TotalAmount", "TotalAmount", 1, 1, 0);
      printItemsInGroup = new BoolField2(null, false, "IsPrintItemsInGroup", "IsPrintItemsInGroup", 1, 1, 0);
      manufacturerPartNumber.SetRequiredVersion("7.0");
      // The count is reset and exactly 22 slots are allocated, one for each assignment below, so
      // adding a child means raising this size or the last assignment runs past the array.
      ChildCount = 0;
      Children = new QbField[22];
      // The children mix inherited fields with this class's five in one fixed order, so the
      // class's own fields sit between inherited ones rather than at the end.
      Children[ChildCount++] = DateField;
      Children[ChildCount++] = ItemRef;
      Children[ChildCount++] = RefField;
      Children[ChildCount++] = manufacturerPartNumber;
      Children[ChildCount++] = Description;
      Children[ChildCount++] = SubRecord;
      Children[ChildCount++] = ExtraField;
      Children[ChildCount++] = OverrideUomSetRef;
      Children[ChildCount++] = printItemsInGroup;
      Children[ChildCount++] = totalAmount;
      Children[ChildCount++] = Rate;
      Children[ChildCount++] = ClassRef;
      Children[ChildCount++] = Amount;
      Children[ChildCount++] = InventorySiteLocationRef;
      Children[ChildCount++] = CustomerRef;
      Children[ChildCount++] = ServiceDate;
      Children[ChildCount++] = SalesTaxCodeRef;
      Children[ChildCount++] = receivedQuantity;
      Children[ChildCount++] = manuallyClosed;
      Children[ChildCount++] = OverrideItemAccountRef;
      Children[ChildCount++] = Other1;
      Children[ChildCount++] = Other2;
    }

    public string GetManufacturerPartNumber()
    {
      return manufacturerPartNumber.GetText();
    }

    /// <summary>
    /// Returns the close state as an integer from BoolField, whereas the print-in-group flag comes
    /// back from BoolField2 as a bool.
    /// </summary>
    public int GetManuallyClosed()
    {
      return manuallyClosed.GetState();
    }

    public string GetReceivedQuantity()
    {
    return receivedQuantity.GetRate();
    }

    public bool GetPrintItemsInGroup()
    {
    return printItemsInGroup.GetFlag();
    }
    public string GetTotalAmount()
    {
    return totalAmount.GetText();
    }

    public void SetManufacturerPartNumber(string value)
    {
    EnsureEditable();
    manufacturerPartNumber.AssignValue(value);
    }

    public void SetManualCloseFlag(int value)
    {
    EnsureEditable();
    manuallyClosed.SetState(value);
    }
	}
}
