// Written from its callers (absent from the part): the price-level engine the Pricelevel component
// creates, and PriceLevelItemImpl, the per-item price its PriceLevelItem wraps. A price level is a
// list entry (qbXML 4.0 and up) that holds either a
// fixed percentage or a list of per-item prices (PriceLevelPerItem).
namespace App.Transactions {
	internal sealed class ComponentCore : ListQueryBase {
		internal TextField listId;
		internal TextField timeCreated;
		internal TextField timeModified;
		internal TextField editSequence;
		internal TextField name;
		internal BoolField2 isActive;
		internal EnumField priceLevelType;
		internal TextField fixedPercentage;
		internal PriceLevelItems perItem;

		internal override string ObjectName() {
			return "PriceLevel";
		}

		public ComponentCore(object owner, object connection) : base(connection) {
			if (owner is IDataReceiver)
				Events = (IDataReceiver)owner;
			ResetState();
			SetQbxmlVersion("4.0");
		}

		protected internal override void ResetState() {
			listId = new TextField(this, "", "Id", "ListID", 2, 0, 2);
			timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			name = new TextField(this, "", "Name", "Name", 0, 1, 2, 31);
			isActive = new BoolField2(this, true, "IsActive", "IsActive", 1, 1, 2);
			// The type is worked out by QuickBooks from what the level holds; it is only read back.
			priceLevelType = new EnumField(this, 0, "PriceLevelType", "PriceLevelType", 2, 2, 0, 2);
			priceLevelType.SetValueName("FixedPercentage", 1);
			priceLevelType.SetValueName("PerItem", 2);
			fixedPercentage = new TextField(this, "", "FixedPercentage", "PriceLevelFixedPercentage", 1, 1, 2);
			perItem = new PriceLevelItems(this, "PriceLevelPerItem", "", "PriceLevelPerItem", "PriceLevelPerItemRet", 1, 1, 2);
			// The per-item prices are written after the fields and read from the reply's elements (OnParsed).
			QbField[] all = { listId, timeCreated, timeModified, editSequence, name, isActive, priceLevelType, fixedPercentage };
			Fields = all;
			FieldCount = all.Length;
		}

		/// <summary>Price levels came with qbXML 4.0; an older version is refused.</summary>
		public override void SetQbxmlVersion(string value) {
			if (!AccountingConnection.IsVersionAtLeast(value, "4.0"))
				throw new QbStatus(752, "The Pricelevel component requires that QBXMLVersion be 4.0 or higher.");
			base.SetQbxmlVersion(value);
		}

		protected internal override string BuildRequestBody(int mode) {
			// Only an add (0) or a modification (1) carries the prices.
			return base.BuildRequestBody(mode) + (mode <= 1 ? perItem.RenderFor(mode) : "");
		}

		/// <summary>The per-item prices are read from the reply's PriceLevelPerItemRet elements.</summary>
		protected internal override void OnParsed(QbXmlRequest reply) {
			perItem.ParseLines(reply);
		}

		public string GetListId() { return listId.GetText(); }
		public string GetName() { return name.GetText(); }
		public void SetName(string value) { name.AssignValue(value); }
		public bool GetIsActive() { return isActive.GetFlag(); }
		public void SetIsActive(bool value) { isActive.SetFlag(value); }
		public int GetPriceLevelType() { return priceLevelType.GetNumber(); }
		public void SetPriceLevelType(int value) { priceLevelType.SetNumber(value); }
		public string GetFixedPercentage() { return fixedPercentage.GetText(); }
		public NativeList GetItems() { return perItem.GetLines(); }
		public void GetByName(string fullName) { BuildGetByName(fullName); }

		/// <summary>A level holds a fixed percentage or per-item prices, so setting the percentage empties the list.</summary>
		public void SetFixedPercentage(string value) {
			if (value.Length > 0)
				perItem.GetLines().Clear();
			fixedPercentage.AssignValue(value);
		}
	}

	/// <summary>The per-item prices of a level: each line read or added is a PriceLevelItemImpl.</summary>
	internal sealed class PriceLevelItems : LineGroupBase {
		internal PriceLevelItems(object owner, string elementTag, string valueTag, string typeKey, string idKey, int a, int b, int c) : base(owner, elementTag, valueTag, typeKey, idKey, a, b, c) {
		}

		public override void AddLine(string value) {
			Lines.Add(new PriceLevelItemImpl(value));
		}
	}

	/// <summary>One item's price: a custom price, a custom percentage, or a percentage relative to another price.</summary>
	internal class PriceLevelItemImpl : AddModField, System.ICloneable {
		private ReferenceField itemRef;
		private AmountField customPrice;
		private RateField customPricePercent;
		private RateField adjustPercentage;
		private EnumField adjustRelativeTo;

		public PriceLevelItemImpl() {
			Initialize("PriceLevelPerItem", 1, 1, 2);
		}

		public PriceLevelItemImpl(string value) : this() {
			SetValue(value);
		}

		public object Clone() {
			return this.MemberwiseClone();
		}

		protected internal override void InitFields() {
			itemRef = new ReferenceField(null, "", "Item", "ItemRef", 1, 1, 2);
			customPrice = new AmountField(null, "", "CustomPrice", "CustomPrice", 1, 1, 2);
			customPricePercent = new RateField(null, "", "CustomPricePercent", "CustomPricePercent", 1, 1, 2);
			adjustPercentage = new RateField(null, "", "AdjustPercentage", "AdjustPercentage", 1, 1, 2);
			adjustRelativeTo = new EnumField(null, 0, "AdjustRelativeTo", "AdjustRelativeTo", 1, 1, 2, 3);
			adjustRelativeTo.SetValueName("StandardPrice", 1);
			adjustRelativeTo.SetValueName("Cost", 2);
			adjustRelativeTo.SetValueName("CurrentCustomPrice", 3);
			QbField[] children = { itemRef, customPrice, customPricePercent, adjustPercentage, adjustRelativeTo };
			Children = children;
			ChildCount = children.Length;
		}

		// The per-item element has the same name in an add and in a modification.
		public override string OpenTag() { return "<" + GetTagName() + ">"; }
		public override string CloseTag() { return "</" + GetTagName() + ">"; }
		public override string OpenModTag() { return OpenTag(); }
		public override string CloseModTag() { return CloseTag(); }

		public string GetItemId() { return itemRef.GetListId(); }
		public void SetItemId(string value) { itemRef.SetListId(value); }
		public string GetItemName() { return itemRef.GetFullName(); }
		public void SetItemName(string value) { itemRef.SetFullName(value); }
		public string GetCustomPrice() { return customPrice.GetText(); }
		public string GetCustomPricePercent() { return customPricePercent.GetRate(); }
		public string GetAdjustPercentage() { return adjustPercentage.GetRate(); }
		public int GetAdjustRelativeTo() { return adjustRelativeTo.GetNumber(); }
		public void SetAdjustRelativeTo(int value) { adjustRelativeTo.IncludeAndSet(value); }

		/// <summary>The three ways to price an item exclude each other, as Rate and RatePercent do on a line.</summary>
		public void SetCustomPrice(string value) {
			customPrice.ParseAmount(value);
			customPricePercent.SetIncluded(false);
			customPricePercent.AssignRate("");
			adjustPercentage.SetIncluded(false);
			adjustPercentage.AssignRate("");
		}

		public void SetCustomPricePercent(string value) {
			customPricePercent.IncludeAndSet(value);
			customPrice.SetIncluded(false);
			customPrice.SetText("");
			adjustPercentage.SetIncluded(false);
			adjustPercentage.AssignRate("");
		}

		public void SetAdjustPercentage(string value) {
			adjustPercentage.IncludeAndSet(value);
			customPrice.SetIncluded(false);
			customPrice.SetText("");
			customPricePercent.SetIncluded(false);
			customPricePercent.AssignRate("");
		}
	}
}
