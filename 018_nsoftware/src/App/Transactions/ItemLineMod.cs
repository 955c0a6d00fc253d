namespace App.Transactions
{
	/// <summary>
	///   A bit misleading this name.  The fact is that this static nested class is used by TransactionWithItems, and is therefore used by all GenericXXX and XXXTxn classes.  A ILG is a line in a transaction and can therefore be an item line or a group line.  If it is a group line we store it into a IAB object, where it is stored in the ItemLineGroup field of the ILG.
	/// </summary>
	internal sealed class ItemLineMod : ExtendedItemLine
	{
		private BoolField isManuallyClosed;
		private AmountField invoicedAmount;

        public ItemLineMod()
        {
            Initialize("Items Undefined", 1, 1, 2);
        }

        public ItemLineMod(string xmlStuff)
        { 
            Initialize("Items Undefined", 1, 1, 2);
            SetValue(xmlStuff);
            // The raw input XML is kept as well as being parsed.
            CachedAlternate = xmlStuff;
        }


        public override string GetTagBase()
        {
            string s = base.GetTagBase();
            // Falls back to ItemLineMod when no tag base has been set.
            return s == null ? "ItemLineMod" : s;
        }

        internal override string BuildXml()
	    {
		    // Forces operation mode 1 before building, so this line always renders with that mode.
		    CurrentOperation = 1;
		    return base.BuildXml();
	    }
		override protected internal void InitFields()
		{
            base.InitFields();

            isManuallyClosed = new BoolField(null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
		    invoicedAmount = new AmountField(null, "", "InvoicedAmount", "Invoiced", 2, 2, 0);

			ChildCount = 0;
			// Twenty-six slots for the twenty-six children listed; the order here is the element
			// order in the output.
			Children = new QbField[26];

		    Children[ChildCount++] = DateField;
		    Children[ChildCount++] = ItemRef;
		    Children[ChildCount++] = RefField;
		    Children[ChildCount++] = Description;
		    Children[ChildCount++] = SubRecord;
		    Children[ChildCount++] = ExtraField;
		    Children[ChildCount++] = OverrideUomSetRef;
		    Children[ChildCount++] = Rate;
		    Children[ChildCount++] = RatePercent;
		    Children[ChildCount++] = PriceLevelRef;
		    Children[ChildCount++] = Cost;
		    Children[ChildCount++] = CustomerRef;
		    Children[ChildCount++] = ClassRef;
		    Children[ChildCount++] = Amount;
		    Children[ChildCount++] = ServiceDate;
		    Children[ChildCount++] = SalesTaxCodeRef;
		    Children[ChildCount++] = BillableStatus;
		    Children[ChildCount++] = OverrideItemAccountRef;
		    Children[ChildCount++] = Other1;
		    Children[ChildCount++] = Other2;
		    Children[ChildCount++] = invoicedAmount;
		    Children[ChildCount++] = InventorySiteRef;
		    Children[ChildCount++] = InventorySiteLocationRef;
		    Children[ChildCount++] = SerialNumber;
		    Children[ChildCount++] = LotNumber;
		    Children[ChildCount++] = isManuallyClosed;
        }

        public string GetInvoicedAmount()
        {
            return invoicedAmount.GetText();
        }

        public int GetIsManuallyClosed()
        {
            return isManuallyClosed.GetState();
        }

        public void SetIsManuallyClosed(int newVal)
        {
            isManuallyClosed.SetState(newVal);
        }
	}//class
}
