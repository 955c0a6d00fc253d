/*
 * Models a group line inside a transaction that has item lines, such as an invoice, estimate or
 * purchase order. It holds the group's item reference, quantity and its own child item lines. An
 * integer group type from 0 to 6 selects the transaction kind. SetGroupType rewrites the child
 * collection's element names, and the mod tags and the re-rendering in GetGroupUpdateAggregate
 * switch on the same value, so the three mappings must stay aligned. ParseAggregate reads a
 * returned group and sets the group type from the root element name before parsing the child
 * lines. GetOrSetField exposes per-line inventory site, serial and lot values by line index.
 */
using System;
using System.Windows.Forms;

namespace App.Transactions
{
	/// <summary>
	/// A helper class for TransactionWithItems.
	/// 
	/// You do NOT create a new instance of this class.
	/// 
	/// All of its content it exposed in InvoiceTxnWithItems, BillTxnWithItems, etc.
	/// </summary>
	internal sealed class ItemLineCollection : LineGroupBase
	{
        internal ItemLineCollection(object p, string itemRootElementName, string groupRootElementName, string retItemRootElementName, string retTxnRootElementName, int m, int h, int sinceQBXMLVersion) :
            base(p, itemRootElementName, groupRootElementName, retItemRootElementName, retTxnRootElementName, m, h, sinceQBXMLVersion)
        {
        }
        
        /// <summary>
        /// Each new ItemLineMod receives the collection's current ElementTag, TypeKey, ValueTag and
        /// IdKey as its list name, tag base, element name and mod suffix. Names changed later by
        /// SetGroupType therefore reach only lines added afterwards.
        /// </summary>
        public override void AddLine(string xmlStuff)
        {
            Lines.Add(new ItemLineMod(xmlStuff));

            ((ItemLineMod)Lines.W()).SetListName(ElementTag);
            ((AddModField)(ItemLineMod)Lines.W()).SetTagBase(this.TypeKey);
            ((AddModField)(ItemLineMod)Lines.W()).SetElementName(ValueTag);
            ((ItemLineMod)Lines.W()).SetModSuffix(IdKey);
        }
    }       // class

	
	/// <summary>
	/// A helper class for TransactionWithItems.
	/// 
	/// You do NOT create a new instance of this class.
	/// 
	/// All of its content it exposed in InvoiceTxnWithItems, BillTxnWithItems, etc.
	/// </summary>
	internal sealed class ItemLineGroup : QbRequestBase
	{
		internal ReferenceField ItemGroupRef;
		internal RateField Quantity;
		internal ItemLineCollection LineGroup;
		/// <summary>
		/// Group type code, as mapped in SetGroupType: 0 plain item line, 1 credit memo, 2
		/// estimate, 3 invoice, 4 purchase order, 5 sales order, 6 sales receipt.
		/// </summary>
		internal int GroupType = 0;
		internal string TxnLineId = "";
		internal string Description = "";
		internal bool PrintItemsInGroup = false;
		internal string TotalAmount = "";
		internal string UnitOfMeasure = "";

		public ItemLineGroup(object p, object pIC) : base(pIC)
		{
			ResetResponse();
		}

		/// <summary>
		/// Restores the defaults: new field objects, group type 0, and plain ItemLine element
		/// names. Rebuilding LineGroup also drops any lines already parsed into it.
		/// </summary>
		protected internal override void ResetState()
		{
			Quantity = new RateField(this, "", "Quantity", "Quantity", 1, 1, 2);
			ItemGroupRef = new ReferenceField(this, "", "ItemGroupRef", "ItemGroupRef", 1, 1, 2);
			// Defaults to plain item line names; SetGroupType switches them to a
			// transaction type.
			LineGroup = new ItemLineCollection(this, "ItemLine", "ItemLineGroup", "ItemLineRet", "ItemLineGroupRet", 1, 1, 2);

			PrintItemsInGroup = false;
			GroupType = 0;
			Description = "";
			TxnLineId = "";
			TotalAmount = "";
			UnitOfMeasure = "";
		}

		/// <summary>
		/// All four tag methods and ObjectName return empty strings. The group's own XML comes from
		/// GetGroupUpdateAggregate and its mod tag helpers.
		/// </summary>
		internal override string QueryCloseTag()
		{
			return "";
		}

		internal override string QueryOpenTag()
		{
			return "";
		}

		internal override string GetOpenTag()
		{
			return "";
		}

		internal override string GetCloseTag()
		{
			return "";
		}

		internal override string ObjectName()
		{
			return "";
		}

		public void SetItemGroupRefListId(string s)
		{
			ItemGroupRef.SetListId(s);
		}

		public void SetItemGroupRefFullName(string s)
		{
			ItemGroupRef.SetFullName(s);
		}

		/// <summary>
		/// Uses IncludeAndSet, unlike the plain assignments to the string fields. Included is one
		/// of the two conditions GetGroupUpdateAggregate checks before writing Quantity.
		/// </summary>
		public void SetQuantity(string s)
		{
			Quantity.IncludeAndSet(s);
		}

		public void SetTxnLineId(string s)
		{
			TxnLineId = s;
		}

		public void SetDescription(string s)
		{
			Description = s;
		}

		/// <summary>
		/// Values outside 0 to 6 throw status 104 before anything changes. A valid value renames
		/// LineGroup's type key and element tag; for example, 3 gives InvoiceLineRet and
		/// InvoiceLine, and 0 (the default branch) gives ItemLineRet and ItemLine. The group
		/// element names given to the collection in ResetState are left as they were.
		/// </summary>
		public void SetGroupType(int s)
		{
			if (s<0 || s>=7)
				throw new QbStatus(104, "Invalid value for GroupType.");
			GroupType = s;
			switch(GroupType)
			{
				case 4:
					LineGroup.SetTypeKey("PurchaseOrderLineRet");
					LineGroup.SetElementTag("PurchaseOrderLine");
					break;
				case 2:
					LineGroup.SetTypeKey("EstimateLineRet");
					LineGroup.SetElementTag("EstimateLine");
					break;
				case 5:
					LineGroup.SetTypeKey("SalesOrderLineRet");
					LineGroup.SetElementTag("SalesOrderLine");
					break;
				case 6:
					LineGroup.SetTypeKey("SalesReceiptLineRet");
					LineGroup.SetElementTag("SalesReceiptLine");
					break;
				case 3:
					LineGroup.SetTypeKey("InvoiceLineRet");
					LineGroup.SetElementTag("InvoiceLine");
					break;
				case 1:
					LineGroup.SetTypeKey("CreditMemoLineRet");
					LineGroup.SetElementTag("CreditMemoLine");
					break;
				default:
					LineGroup.SetTypeKey("ItemLineRet");
					LineGroup.SetElementTag("ItemLine");
					break;
			}
		}

		public void SetUnitOfMeasure(string s)
		{
			UnitOfMeasure = s;
		}

		public string GetItemGroupRefListId()
		{
			return ItemGroupRef.GetListId();
		}

		public string GetItemGroupRefFullName()
		{
			return ItemGroupRef.GetFullName();
		}

		public string GetQuantity()
		{
			return Quantity.GetRate();
		}

		public string GetTxnLineId()
		{
			return TxnLineId;
		}

		public string GetDescription()
		{
			return Description;
		}

		public int GetGroupType()
		{
			return GroupType;
		}

		public bool GetPrintItemsInGroup()
		{
			return PrintItemsInGroup;
		}

		public string GetTotalAmount()
		{
			return TotalAmount;
		}

		public NativeList GetLineItems()
		{
			return (LineGroup.GetLines());
		}

		public string GetUnitOfMeasure()
		{
			return UnitOfMeasure;
		}

		/// <summary>
		/// Must use the same GroupType mapping as SetGroupType and GetModCloseTag, or the
		/// opening tag, closing tag and child lines will disagree.
		/// </summary>
		private string GetModOpenTag()
		{
			switch ( GetGroupType())
			{
				case 4:
					return "<PurchaseOrderLineGroupMod>";
				case 2:
					return "<EstimateLineGroupMod>";
				case 5:
					return "<SalesOrderLineGroupMod>";
				case 6:
					return "<SalesReceiptLineGroupMod>";
				case 3:
					return "<InvoiceLineGroupMod>";
				case 1:
					return "<CreditMemoLineGroupMod>";
				default:
					return "<ItemGroupLineMod>";
			}
		}

		private string GetModCloseTag()
		{
			switch ( GetGroupType())
			{
				case 4:
					return "</PurchaseOrderLineGroupMod>";
				case 2:
					return "</EstimateLineGroupMod>";
				case 5:
					return "</SalesOrderLineGroupMod>";
				case 6:
					return "</SalesReceiptLineGroupMod>";
				case 3:
					return "</InvoiceLineGroupMod>";
				case 1:
					return "</CreditMemoLineGroupMod>";
				default:
					return "</ItemGroupLineMod>";
			}
		}

		/// <summary>
		/// Builds the modify XML in this order: the mod open tag, TxnLineID, ItemGroupRef, Quantity
		/// when it is empty or included, UnitOfMeasure when non-empty, the child lines, and the
		/// matching close tag. For type 3 the result starts
		/// &lt;InvoiceLineGroupMod&gt;&lt;TxnLineID&gt; and ends with &lt;/InvoiceLineGroupMod&gt;.
		/// </summary>
		public string GetGroupUpdateAggregate()
		{
			string s = "";
			s += this.GetModOpenTag();
			s = s + "<TxnLineID>"+TxnLineId+"</TxnLineID>";
			
			s += ItemGroupRef.BuildXml();

			if (Quantity.IsEmpty() || Quantity.Included)
				s += Quantity.BuildXml();

			if (UnitOfMeasure.Length>0)
				s = s + "<UnitOfMeasure>" +UnitOfMeasure+ "</UnitOfMeasure>";

			// Child lines are written only when LineGroup.IsEmpty() returns true. They are
			// rendered with RenderFor(1) and wrapped in a single <Dummy> root so the sibling line
			// elements form one document. The result is handed to linesRequest and re-read into a
			// list that uses the Mod element name for the current group type, and that list's
			// RenderFor(1) output is appended.
			if (LineGroup.IsEmpty())
			{
				QbXmlRequest linesRequest = new QbXmlRequest();
				linesRequest.t(true);
				linesRequest.Z("<Dummy>" + LineGroup.RenderFor(1) + "</Dummy>");

				// Each case pairs a line element name with its Mod name for the same group type as
				// GetModOpenTag. The default case, for group type 0, uses ItemLine and
				// ItemLineMod.
				switch ( GetGroupType())
				{
					case 4:
						TL purchaseOrderLines = new TL(this, "PurchaseOrderLine", "", "PurchaseOrderLineMod", "", 1, 1, 2);
						purchaseOrderLines.ParseLines(linesRequest);
						s += purchaseOrderLines.RenderFor(1);
						break;
					case 2:
						ItemList estimateLines = new ItemList(this, "EstimateLine", "", "EstimateLineMod", "", 1, 1, 2);
						estimateLines.ParseLines(linesRequest);
						s += estimateLines.RenderFor(1);
						break;
					case 5:
						SalesOrderLineList salesOrderLines = new SalesOrderLineList(this, "SalesOrderLine", "", "SalesOrderLineMod", "", 1, 1, 2);
						salesOrderLines.ParseLines(linesRequest);
						s += salesOrderLines.RenderFor(1);
						break;
					case 6:
						XmlElementField salesReceiptLines = new XmlElementField(this, "SalesReceiptLine", "", "SalesReceiptLineMod", "", 1, 1, 2);
						salesReceiptLines.ParseLines(linesRequest);
						s += salesReceiptLines.RenderFor(1);
						break;
					case 3:
						XmlElementField invoiceLines = new XmlElementField(this, "InvoiceLine", "", "InvoiceLineMod", "", 1, 1, 2);
						invoiceLines.ParseLines(linesRequest);
						s += invoiceLines.RenderFor(1);
						break;
					case 1:
						XmlElementField creditMemoLines = new XmlElementField(this, "CreditMemoLine", "", "CreditMemoLineMod", "", 1, 1, 2);
						creditMemoLines.ParseLines(linesRequest);
						s += creditMemoLines.RenderFor(1);
						break;
					default:
						TextReferenceList itemLines = new TextReferenceList(this, "ItemLine", "", "ItemLineMod", "", 1, 1, 2);
						itemLines.ParseLines(linesRequest);
						s += itemLines.RenderFor(1);
						break;
				}
			}

			s += GetModCloseTag();

			return s;
		}

		/// <summary>
		/// Reads one returned group aggregate. Child elements are matched by exact, case-sensitive
		/// name (TxnLineID, Quantity, UnitOfMeasure, TotalAmount, Desc, ItemGroupRef); other names
		/// are skipped, and a repeated name keeps its last value.
		/// </summary>
		public void ParseAggregate(string s)
		{
			QbXmlRequest tempI = new QbXmlRequest();
			tempI.t(true);
			tempI.Z(s);
			tempI.he("/[1]");

			RequestMessage tempIC = tempI.ajf;
			string s1 = tempIC.U();
			NativeList mi = tempIC.M();
			for (int i=0; i<mi.L(); i++)
			{
				RequestMessage temp = (RequestMessage)(mi.i(i));
				string s2 = temp.U();
				if (s2.Equals("TxnLineID"))
					SetTxnLineId(temp.L());
				else if (s2.Equals("Quantity"))
					Quantity.SetValue(temp.L());
				else if (s2.Equals("UnitOfMeasure"))
					this.UnitOfMeasure = temp.L();
				else if (s2.Equals("TotalAmount"))
					this.TotalAmount = temp.L();
				else if (s2.Equals("Desc"))
					this.SetDescription(temp.L());
				else  if (s2.Equals("ItemGroupRef"))
				{
					ItemGroupRef.SetValue(tempI.U(temp));
				}
			}
			// Parsing marks Quantity as not included. SetQuantity, through IncludeAndSet, is the
			// shown path that includes it again.
			Quantity.SetIncluded(false);

			// The root element name picks the group type by prefix: InvoiceLineGroupRet starts
			// with InvoiceLineGroup and gives 3, and an unmatched name gives 0. This must run
			// before LineGroup.ParseLines, because SetGroupType renames the collection and AddLine
			// copies those names onto each line as it is created.
			if (s1.StartsWith("PurchaseOrderLineGroup"))this.SetGroupType(4);
			else if (s1.StartsWith("EstimateLineGroup"))this.SetGroupType(2);
			else if (s1.StartsWith("SalesOrderLineGroup"))this.SetGroupType(5);
			else if (s1.StartsWith("SalesReceiptLineGroup"))this.SetGroupType(6);
			else if (s1.StartsWith("InvoiceLineGroup"))this.SetGroupType(3);
			else if (s1.StartsWith("CreditMemoLineGroup"))this.SetGroupType(1);
			else this.SetGroupType(0);

			//The string is formatted for either an ItemLineRet or an ItemLineGroupRet.
			LineGroup.ParseLines(tempI);
		}

		/// <summary>
		/// Handles per-line inventory site, site location, serial and lot values by line index.
		/// Each branch is entered when qbUtil.G accepts either of its two name strings, and any
		/// other name goes to the base class.
		/// </summary>
		protected internal override string GetOrSetField(ConnectorSettings qbUtil)
		{
			int itemNumber;
			ItemLine2 iab;

			// InvoicedAmount is only read here. This branch is taken only when qbUtil.Q() is also
			// true, and it casts the line to ItemLineMod to read the amount.
			if (qbUtil.G("LineItems.InvoicedAmount") && qbUtil.Q())
			{
				return (((ItemLineMod)(LineGroup.GetLines().i(qbUtil.U()))).GetInvoicedAmount());
			}
			else if (qbUtil.G("ItemLineInventorySiteName") 
				|| qbUtil.G("LineItems.InventorySiteName"))
			{
				itemNumber = qbUtil.U();
				// An index outside the line list returns an empty string without reading or
				// writing; with three lines, index 3 or -1 yields "". Inside the range, qbUtil.Q()
				// chooses between returning the line's value and storing qbUtil.F() into it, and
				// the store path also returns an empty string.
				if (itemNumber < 0 || itemNumber >= LineGroup.GetLines().L())
					return "";
				iab = (ItemLine2)(LineGroup.GetLines().i(itemNumber));
				if (qbUtil.Q())
					return (iab.GetInventorySiteName());
				else
				{
					iab.SetInventorySiteName(qbUtil.F());
					return "";
				}
			}
			else if (qbUtil.G("ItemLineInventorySiteId") 
				|| qbUtil.G("LineItems.InventorySiteId"))
			{
				itemNumber = qbUtil.U();
				if (itemNumber < 0 || itemNumber >= LineGroup.GetLines().L())
					return "";
				iab = (ItemLine2)(LineGroup.GetLines().i(itemNumber));
				if (qbUtil.Q())
				{
					return (iab.GetInventorySiteId());
				}
				else
				{
					iab.SetInventorySiteId(qbUtil.F());
					return "";
				}
			}
			else if (qbUtil.G("ItemLineInventorySiteLocationName") 
				|| qbUtil.G("LineItems.InventorySiteLocationName"))
			{
				itemNumber = qbUtil.U();
				if (itemNumber < 0 || itemNumber >= LineGroup.GetLines().L())
					return "";
				iab = (ItemLine2)(LineGroup.GetLines().i(itemNumber));
				if (qbUtil.Q())
					return (iab.GetInventorySiteLocationName());
				else
				{
					iab.SetInventorySiteLocationName(qbUtil.F());
					return "";
				}
			}
			else if (qbUtil.G("ItemLineInventorySiteLocationId") 
				|| qbUtil.G("LineItems.InventorySiteLocationId"))
			{
				itemNumber = qbUtil.U();
				if (itemNumber < 0 || itemNumber >= LineGroup.GetLines().L())
					return "";
				iab = (ItemLine2)(LineGroup.GetLines().i(itemNumber));
				if (qbUtil.Q())
				{
					return (iab.GetInventorySiteLocationId());
				}
				else
				{
					iab.SetInventorySiteLocationId(qbUtil.F());
					return "";
				}
			}
			else if (qbUtil.G("ItemLineSerialNumber") 
				|| qbUtil.G("LineItems.SerialNumber"))
			{
				itemNumber = qbUtil.U();
				if (itemNumber < 0 || itemNumber >= LineGroup.GetLines().L())
					return "";
				iab = (ItemLine2)(LineGroup.GetLines().i(itemNumber));
				if (qbUtil.Q())
				{
					return (iab.GetSerialNumber());
				}
				else
				{
					iab.SetSerialNumber(qbUtil.F());
					return "";
				}
			}
			else if (qbUtil.G("ItemLineLotNumber") 
				|| qbUtil.G("LineItems.LotNumber"))
			{
				itemNumber = qbUtil.U();
				if (itemNumber < 0 || itemNumber >= LineGroup.GetLines().L())
					return "";
				iab = (ItemLine2)(LineGroup.GetLines().i(itemNumber));
				if (qbUtil.Q())
					return (iab.GetLotNumber());
				else
				{
					iab.SetLotNumber(qbUtil.F());
					return "";
				}
			}
			else return base.GetOrSetField(qbUtil);
		}
	}
}
