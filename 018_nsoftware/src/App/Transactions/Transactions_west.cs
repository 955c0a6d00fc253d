/*
 * Defines composite fields for transaction lines: an invoice line carrying a link to another
 * transaction, a bar code block, and two line collections. Each composite builds a fixed-size
 * Children array of its sub-fields and keeps a running ChildCount. ItemGroupLines switches its
 * type key and element tag between assembly and group modes, and pushes that mode into every line
 * before building XML. ItemTextLines builds its XML from the lines alone.
 */
namespace App.Transactions
{
	using System;
	using Type = System.Type;

	internal sealed class InvoiceLineLink:ExtendedItemLine
	{
		/// <summary>
		/// Created in InitFields rather than in a constructor. The four LinkToTxn accessors below
		/// delegate to it.
		/// </summary>
		private LinkToTxn invoiceLink;
		
		public InvoiceLineLink():base()
		{
			Initialize("InvoiceLine", 1, 1, 2);
		}
		
		public InvoiceLineLink(System.String node):base()
		{
			Initialize("InvoiceLine", 1, 1, 2);
			SetValue(node);
			// Besides taking the node as its value, the node string is kept as CachedAlternate.
			this.CachedAlternate = node;
		}
		
		protected internal override void  InitFields()
		{
			base.InitFields();
			// The 6.0 required version is set on the link field only, not on the whole line.
			invoiceLink = new LinkToTxn(null, "LinkToTxn", "LinkToTxn", 1, 2, 1);
			invoiceLink.SetRequiredVersion("6.0");
			// Resetting ChildCount makes this class's list start at index 0, whatever
			// base.InitFields left behind.
			ChildCount = 0;
			// The size matches the 23 assignments that follow exactly. Adding a field without
			// enlarging the array throws IndexOutOfRangeException.
			Children= new QbField[23];
			this.Children[ChildCount++] = DateField;
			this.Children[ChildCount++] = this.ItemRef;
			this.Children[ChildCount++] = RefField;
			this.Children[ChildCount++] = Description;
			this.Children[ChildCount++] = SubRecord;
			this.Children[ChildCount++] = ExtraField;
			this.Children[ChildCount++] = base.OverrideUomSetRef;
			this.Children[ChildCount++] = this.Rate;
			this.Children[ChildCount++] = RatePercent;
			this.Children[ChildCount++] = PriceLevelRef;
			this.Children[ChildCount++] = ClassRef;
			this.Children[ChildCount++] = Amount;
			this.Children[ChildCount++] = SiteRef;
			this.Children[ChildCount++] = InventorySiteLocationRef;
			this.Children[ChildCount++] = SerialNumber;
			this.Children[ChildCount++] = LotNumber;
			this.Children[ChildCount++] = ServiceDate;
			this.Children[ChildCount++] = SalesTaxCodeRef;
			this.Children[ChildCount++] = IsTaxable;
			this.Children[ChildCount++] = OverrideItemAccountRef;
			this.Children[ChildCount++] = Other1;
			this.Children[ChildCount++] = Other2;
			this.Children[ChildCount++] = this.invoiceLink;
            // Four different names are set here: the list name, the element name InvoiceLineGroup,
            // the tag base InvoiceLineRet and the mod suffix InvoiceLineGroupRet.
            this.SetListName("InvoiceLine");
			((AddModField)this).SetElementName("InvoiceLineGroup");
			((AddModField)this).SetTagBase("InvoiceLineRet");
			SetModSuffix("InvoiceLineGroupRet");
		}
		

		public System.String GetLinkToTxnId()
		{
			return invoiceLink.GetTxnId();
		}
		
		public System.String GetLinkToTxnLineId()
		{
			return invoiceLink.GetTxnLineId();
		}
		
		public void  SetLinkToTxnId(System.String value)
		{
			invoiceLink.SetTxnId(value);
		}
		
		public void  SetLinkToTxnLineId(System.String value)
		{
			invoiceLink.SetTxnLineId(value);
		}
	}
	
	internal sealed class BarCodeBlock:CompositeField
	{
        internal TextField BarCodeValue;
        internal BoolField2 AssignEvenIfUsed;
        internal BoolField2 AllowOverride;

		public BarCodeBlock(System.Object owner, System.String node, System.String parentNode, int required, int included, int returned)
			:base(owner, node, parentNode, required, included, returned)
		{
			BarCodeValue = new TextField(this, "", "BarCodeValue", "BarCodeValue", 1, 1, 2);
			AssignEvenIfUsed = new BoolField2(this, false, "AssignEvenIfUsed", "AssignEvenIfUsed", 1, 1, 2);
			AllowOverride = new BoolField2(this, false, "AllowOverride", "AllowOverride", 1, 1, 2);
			
			// Three slots for the three fields created above; the whole block then requires
			// version 12.0.
			Children= new QbField[3];
			this.Children[ChildCount++] = BarCodeValue;
			this.Children[ChildCount++] = AssignEvenIfUsed;
			this.Children[ChildCount++] = AllowOverride;
			
            SetRequiredVersion("12.0");

            this.Flag();
            
		}
		
		/// <summary>
		/// The add and mod open and close tags are identical, so the block serializes as a BarCode
		/// element in both cases.
		/// </summary>
		public override System.String OpenTag()
		{
			return "<BarCode>";
		}
		
		public override System.String CloseTag()
		{
			return "</BarCode>";
		}
		
		public override System.String OpenModTag()
		{
			return "<BarCode>";
		}
		
		public override System.String CloseModTag()
		{
			return "</BarCode>";
		}
		
		public void  SetBarCodeValue(System.String value)
		{
			BarCodeValue.AssignValue(value);
		}
		
        public void  SetAssignEvenIfUsed(bool value)
		{
			AssignEvenIfUsed.SetFlag(value);
		}
		
        public void  SetAllowOverride(bool value)
		{
			AllowOverride.SetFlag(value);
		}
		
		public System.String GetBarCodeValue()
		{
			return BarCodeValue.GetText();
		}
		
		public bool GetAssignEvenIfUsed()
		{
			return AssignEvenIfUsed.GetFlag();
		}
		
		public bool GetAllowOverride()
		{
			return AllowOverride.GetFlag();
		}
	}


    internal sealed class ItemGroupLines : LineGroupBase
    {
        /// <summary>
        /// Starts false. AddLine passes the current value into each new line, so lines added before
        /// SetAssemblyMode(true) begin in group mode.
        /// </summary>
        internal bool IsAssemblyLine = false;
        internal ItemGroupLines(object owner, string value, string node, string parentNode, string lineNode, int required, int included, int returned) : base(owner, value, node, parentNode, lineNode, required, included, returned) { }
        public override void AddLine(string node) { base.Lines.Add(new ItemLine3(node, IsAssemblyLine)); }
        internal override string BuildXml()
        {
            // Re-applies the current mode to every line. Lines created before a mode switch
            // therefore still serialize in the mode in effect at build time.
            for (int i = 0; i < base.Lines.L(); ++i) ((ItemLine3)base.Lines.s(i)).SetInventoryAssembly(GetIsAssemblyLine());
            return base.BuildXml();
        }
        public bool GetIsAssemblyLine() { return IsAssemblyLine; }
        public void SetAssemblyMode(bool assembly) { if (assembly) { this.SetTypeKey("ItemInventoryAssemblyLine"); this.SetElementTag("ItemInventoryAssemblyLine"); } else { this.SetTypeKey("ItemGroupLine"); this.SetElementTag("ItemGroupLine"); } IsAssemblyLine = assembly; }
        /// <summary>
        /// The mode is set before parsing, so the type key and element tag are already in place
        /// when ParseLines runs.
        /// </summary>
        internal void AssignLine(QbXmlRequest request, bool assembly) { SetAssemblyMode(assembly); this.ParseLines(request); }
    }

    internal sealed class ItemTextLines : LineGroupBase
    {
        internal ItemTextLines(object owner, string value, string node, string parentNode, string lineNode, int required, int included, int returned) : base(owner, value, node, parentNode, lineNode, required, included, returned) { }
        public override void AddLine(string node) { Lines.Add(new SalesTaxItemRef(node)); }
        /// <summary>
        /// Concatenates each SalesTaxItemRef's own XML without calling base.BuildXml. An empty
        /// collection yields an empty string.
        /// </summary>
        internal override string BuildXml() { string xml = ""; for (int i = 0; i < Lines.L(); ++i) xml += ((SalesTaxItemRef)(Lines.s(i))).BuildXml(); return xml; }
    }}
