// Written from its caller (absent from the part): the item engine the Item component creates. An item
// is a list entry whose qbXML shape depends on its type (ItemService, ItemInventory ...): the engine
// keeps the component's values and writes and reads them in the elements of that type. Purchase
// values are kept in an ItemPurchaseInfo2, group and assembly lines in ItemGroupLines (ItemLine3) and
// the taxes of a sales tax group in ItemTextLines (SalesTaxItemRef).
namespace App.Transactions {
	internal sealed class ItemEngine : ListQueryBase {
		/// <summary>The item types, indexed as the component's ItemType; 0 is an item of unknown type.</summary>
		private static readonly string[] TypeNames = { "Item", "ItemService", "ItemInventory", "ItemNonInventory", "ItemPayment",
			"ItemDiscount", "ItemSalesTax", "ItemSubtotal", "ItemOtherCharge", "ItemInventoryAssembly", "ItemGroup",
			"ItemSalesTaxGroup", "ItemFixedAsset" };

		private int itemType;
		private string listId, editSequence, itemName, parentId, parentName, taxCodeId, taxCodeName, description, price,
			pricePercent, accountId, accountName, dateSold, quantityOnHand, reorderPoint, totalValue;
		private ItemPurchaseInfo2 purchase;
		private ItemGroupLines lines;
		private ItemTextLines salesTaxItems;

		public ItemEngine(object listener, object connection) : base(connection) {
			if (listener is IDataReceiver)
				Events = (IDataReceiver)listener;
			ResetState();
		}

		internal override string ObjectName() {
			return TypeNames[itemType];
		}

		protected internal override void ResetState() {
			itemType = 0;
			listId = editSequence = itemName = parentId = parentName = taxCodeId = taxCodeName = description = price = "";
			pricePercent = accountId = accountName = dateSold = quantityOnHand = reorderPoint = totalValue = "";
			purchase = new ItemPurchaseInfo2();
			lines = new ItemGroupLines(this, "ItemGroupLine", "", "ItemGroupLine", "", 1, 1, 2);
			salesTaxItems = new ItemTextLines(this, "ItemSalesTaxRef", "", "ItemSalesTaxRef", "", 1, 1, 2);
		}

		public NativeList GetLineItems() { return lines.GetLines(); }
		public NativeList GetSalesTaxItems() { return salesTaxItems.GetLines(); }
		public ItemPurchaseInfo2 GetPurchase() { return purchase; }
		public void SetPurchase(ItemPurchaseInfo2 value) { purchase = value == null ? new ItemPurchaseInfo2() : value; }
		public string GetRefId() { return listId; }
		public string GetAccountId() { return accountId; }
		public void SetAccountId(string value) { accountId = value; accountName = ""; }
		public string GetAccountName() { return accountName; }
		public void SetAccountName(string value) { accountName = value; accountId = ""; }
		public string GetDateSold() { return dateSold; }
		public void SetDateSold(string value) { dateSold = value; }
		public string GetDescription() { return description; }
		public void SetDescription(string value) { description = value; }
		public string GetQuantityOnHand() { return quantityOnHand; }
		public void SetQuantityOnHand(string value) { quantityOnHand = value; }
		public string GetReorderPoint() { return reorderPoint; }
		public void SetReorderPoint(string value) { reorderPoint = value; }
		public string GetTotalValue() { return totalValue; }
		public void SetTotalValue(string value) { totalValue = value; }
		public string GetItemName() { return itemName; }
		public void SetItemName(string value) { itemName = value; }
		public int GetItemType() { return itemType; }
		public string GetParentId() { return parentId; }
		public void SetParentId(string value) { parentId = value; parentName = ""; }
		public string GetParentName() { return parentName; }
		public void SetParentName(string value) { parentName = value; parentId = ""; }
		public string GetPrice() { return price; }
		public void SetPrice(string value) { price = value; pricePercent = ""; }
		public string GetPricePercent() { return pricePercent; }
		public void SetPricePercent(string value) { pricePercent = value; price = ""; }
		public string GetSalesTaxCodeId() { return taxCodeId; }
		public void SetSalesTaxCodeId(string value) { taxCodeId = value; taxCodeName = ""; }
		public string GetSalesTaxCodeName() { return taxCodeName; }
		public void SetSalesTaxCodeName(string value) { taxCodeName = value; taxCodeId = ""; }

		public void SetItemType(int value) {
			if (value < 0 || value >= TypeNames.Length)
				throw new QbStatus(104, "Invalid value for ItemType.");
			itemType = value;
			// Assembly lines name an ItemInventoryRef, group lines an ItemRef.
			lines.SetAssemblyMode(value == 9);
		}

		private static string E(string tag, string value) {
			return value.Length == 0 ? "" : "<" + tag + ">" + QbXmlRequest.EscapeXml(value) + "</" + tag + ">";
		}

		private static string Ref(string tag, string id, string name) {
			return id.Length > 0 ? "<" + tag + "><ListID>" + QbXmlRequest.EscapeXml(id) + "</ListID></" + tag + ">" : name.Length > 0 ? "<" + tag + "><FullName>" + QbXmlRequest.EscapeXml(name) + "</FullName></" + tag + ">" : "";
		}

		private static string Group(string tag, string body) {
			return body.Length == 0 ? "" : "<" + tag + ">" + body + "</" + tag + ">";
		}

		/// <summary>The item's elements in the order its type takes them; mode 0 adds, 1 modifies.</summary>
		protected internal override string BuildRequestBody(int mode) {
			// A deletion names only the item.
			if (mode == 5)
				return E("ListID", listId);
			if (itemType == 0)
				throw new QbStatus(201, "ItemType must be specified.");
			string mod = mode == 1 ? "Mod" : "";
			string s = mode == 1 ? E("ListID", listId) + E("EditSequence", editSequence) : "";
			s += E("Name", itemName) + Ref("ParentRef", parentId, parentName);
			string purchaseRefs;
			switch (itemType) {
			case 1: case 3: case 8:
				s += Ref("SalesTaxCodeRef", taxCodeId, taxCodeName);
				purchaseRefs = E("PurchaseDesc", purchase.GetPurchaseDescription()) + E("PurchaseCost", purchase.GetPurchaseCost())
					+ Ref("ExpenseAccountRef", purchase.GetExpenseAccountListId(), purchase.GetExpenseAccountFullName())
					+ Ref("PrefVendorRef", purchase.GetVendorListId(), purchase.GetVendorFullName());
				// With purchase values the item is bought and sold; otherwise one description, price and account serve.
				if (purchaseRefs.Length > 0)
					s += Group("SalesAndPurchase" + mod, E("SalesDesc", description) + E("SalesPrice", price) + Ref("IncomeAccountRef", accountId, accountName) + purchaseRefs);
				else
					s += Group("SalesOrPurchase" + mod, E("Desc", description) + E("Price", price) + E("PricePercent", pricePercent) + Ref("AccountRef", accountId, accountName));
				break;
			case 2: case 9:
				s += Ref("SalesTaxCodeRef", taxCodeId, taxCodeName) + E("SalesDesc", description) + E("SalesPrice", price) + Ref("IncomeAccountRef", accountId, accountName)
					+ E("PurchaseDesc", purchase.GetPurchaseDescription()) + E("PurchaseCost", purchase.GetPurchaseCost())
					+ Ref("COGSAccountRef", purchase.GetCogsAccountListId(), purchase.GetCogsAccountFullName())
					+ Ref("PrefVendorRef", purchase.GetVendorListId(), purchase.GetVendorFullName())
					+ Ref("AssetAccountRef", purchase.GetAssetAccountListId(), purchase.GetAssetAccountFullName())
					+ E(itemType == 9 ? "BuildPoint" : "ReorderPoint", reorderPoint);
				// The stock on hand and its value are given only when the item is created.
				if (mode == 0)
					s += E("QuantityOnHand", quantityOnHand) + E("TotalValue", totalValue) + E("InventoryDate", purchase.GetPurchaseDate());
				if (itemType == 9)
					s += lines.RenderFor(mode);
				break;
			case 4:
				s += E("ItemDesc", description) + Ref("DepositToAccountRef", accountId, accountName);
				break;
			case 5:
				s += E("ItemDesc", description) + Ref("SalesTaxCodeRef", taxCodeId, taxCodeName) + E("DiscountRate", price) + E("DiscountRatePercent", pricePercent) + Ref("AccountRef", accountId, accountName);
				break;
			case 6:
				s += E("ItemDesc", description) + E("TaxRate", pricePercent) + Ref("TaxVendorRef", purchase.GetVendorListId(), purchase.GetVendorFullName());
				break;
			case 10:
				s += E("ItemDesc", description) + lines.RenderFor(mode);
				break;
			case 11:
				s += E("ItemDesc", description) + salesTaxItems.RenderFor(mode);
				break;
			case 12:
				s += E("PurchaseDesc", purchase.GetPurchaseDescription()) + E("PurchaseDate", purchase.GetPurchaseDate()) + E("PurchaseCost", purchase.GetPurchaseCost())
					+ Ref("AssetAccountRef", purchase.GetAssetAccountListId(), purchase.GetAssetAccountFullName())
					+ Group("FixedAssetSalesInfo" + mod, E("SalesDesc", description) + E("SalesDate", dateSold) + E("SalesPrice", price));
				break;
			default:
				s += E("ItemDesc", description);
				break;
			}
			return s;
		}

		private static string Text(QbXmlRequest doc, string path) {
			return doc.hN(path) ? doc.SelectElement(path).L() : "";
		}

		/// <summary>Reads an item's Ret element: its type from the element name, then the values where that type keeps them.</summary>
		protected internal override void ParseText(string xml, bool strict) {
			QbXmlRequest doc = new QbXmlRequest();
			doc.t(true);
			doc.Z(xml);
			doc.he("/[1]");
			string root = doc.sq();
			ResetState();
			int type = System.Array.IndexOf(TypeNames, root.EndsWith("Ret") ? root.Substring(0, root.Length - 3) : root);
			SetItemType(type < 0 ? 0 : type);
			string r = "/" + root + "/";
			listId = Text(doc, r + "ListID");
			editSequence = Text(doc, r + "EditSequence");
			itemName = Text(doc, r + "Name");
			parentId = Text(doc, r + "ParentRef/ListID");
			parentName = Text(doc, r + "ParentRef/FullName");
			taxCodeId = Text(doc, r + "SalesTaxCodeRef/ListID");
			taxCodeName = Text(doc, r + "SalesTaxCodeRef/FullName");
			string sale = doc.hN(r + "SalesOrPurchase") ? r + "SalesOrPurchase/" : doc.hN(r + "SalesAndPurchase") ? r + "SalesAndPurchase/" : r;
			string account = itemType == 4 ? "DepositToAccountRef" : sale == r + "SalesOrPurchase/" || itemType == 5 ? "AccountRef" : "IncomeAccountRef";
			description = Text(doc, sale + "Desc") + Text(doc, sale + "SalesDesc") + Text(doc, sale + "ItemDesc") + Text(doc, r + "FixedAssetSalesInfo/SalesDesc");
			price = Text(doc, sale + "Price") + Text(doc, sale + "SalesPrice") + Text(doc, r + "DiscountRate") + Text(doc, r + "FixedAssetSalesInfo/SalesPrice");
			pricePercent = Text(doc, sale + "PricePercent") + Text(doc, r + "DiscountRatePercent") + Text(doc, r + "TaxRate");
			accountId = Text(doc, sale + account + "/ListID");
			accountName = Text(doc, sale + account + "/FullName");
			dateSold = Text(doc, r + "FixedAssetSalesInfo/SalesDate");
			quantityOnHand = Text(doc, r + "QuantityOnHand");
			reorderPoint = Text(doc, r + "ReorderPoint") + Text(doc, r + "BuildPoint");
			totalValue = Text(doc, r + "TotalValue");
			purchase.SetPurchaseDescription(Text(doc, sale + "PurchaseDesc"));
			purchase.SetPurchaseCost(Text(doc, sale + "PurchaseCost"));
			purchase.SetPurchaseDate(Text(doc, r + "PurchaseDate") + Text(doc, r + "InventoryDate"));
			string vendor = itemType == 6 ? r + "TaxVendorRef/" : sale + "PrefVendorRef/";
			purchase.SetVendorListId(Text(doc, vendor + "ListID"));
			purchase.SetVendorFullName(Text(doc, vendor + "FullName"));
			purchase.SetExpenseAccountListId(Text(doc, sale + "ExpenseAccountRef/ListID"));
			purchase.SetExpenseAccountFullName(Text(doc, sale + "ExpenseAccountRef/FullName"));
			purchase.SetCogsAccountListId(Text(doc, r + "COGSAccountRef/ListID"));
			purchase.SetCogsAccountFullName(Text(doc, r + "COGSAccountRef/FullName"));
			purchase.SetAssetAccountListId(Text(doc, r + "AssetAccountRef/ListID"));
			purchase.SetAssetAccountFullName(Text(doc, r + "AssetAccountRef/FullName"));
			if (itemType == 9 || itemType == 10)
				lines.AssignLine(doc, itemType == 9);
			if (itemType == 11)
				salesTaxItems.ParseLines(doc);
		}
	}
}
