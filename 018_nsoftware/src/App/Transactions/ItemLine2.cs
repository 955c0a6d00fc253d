/*
 * Models one item line of a transaction as a set of typed child fields, each with a tag and, for
 * many, the lowest version that supports it. InitFields creates the fields and reuses four
 * inherited slots: DateField for the line id, RefField for the item group, SubRecord for quantity
 * and ExtraField for unit of measure. It then lists all the fields in Children. Getters read
 * straight from the fields. Most setters first call EnsureEditable, which refuses changes when
 * UsesElement is true, and the serial and lot setters keep only one of the two.
 */
using System;
namespace App.Transactions
{
	internal class ItemLine2 : AddModField, System.ICloneable
	{
		protected internal ReferenceField ItemRef;
		protected internal ReferenceField InventorySiteRef;
		protected internal ReferenceField InventorySiteLocationRef;
		protected internal ReferenceField CustomerRef;
		protected internal ReferenceField ClassRef;
		protected internal ReferenceField SalesTaxCodeRef;
		protected internal ReferenceField OverrideItemAccountRef;
		protected internal TextField Description;
		protected internal TextField SerialNumber;
		protected internal TextField LotNumber;
		protected internal AmountField Amount;
		protected internal AmountField Cost;
		protected internal EnumField BillableStatus;
		protected internal LinkToTxn LinkToTxn;
		
		public ItemLine2()
		{
			this.Initialize("StandardItem", 1, 1, 2);
		}
		
		public ItemLine2(System.String LineId)
		{
			this.Initialize("StandardItem", 1, 1, 2);
			SetValue(LineId);
			base.CachedAlternate = LineId;
		}

		/// <summary>
		/// MemberwiseClone copies references, so the clone shares every field object with the
		/// original, including ItemRef, Amount and the Children array. A setter called on one
		/// changes both.
		/// </summary>
		public virtual System.Object Clone()
		{
			return this.MemberwiseClone();
		}
		
		/// <summary>
		/// Builds every child field. A subclass override such as the one in ExtendedItemLine calls
		/// this first and then rebuilds Children.
		/// </summary>
		protected internal override void  InitFields()
		{
			// The line id lives in the inherited DateField slot under the TxnLineID tag, which is
			// why ExtendedItemLine.BuildChildren reads base.DateField for it.
			base.DateField = new TextField((System.Object) null, (System.String) "", "LineId", "TxnLineID", (System.Int32) 2, 0, 2);
			this.ItemRef = new ReferenceField(null, (System.String) "", "Item", "ItemRef", (System.Int32) 1, 1, 2);
			// The inherited RefField holds the item group, SubRecord the quantity and ExtraField
			// the unit of measure; the getters and setters below use these slots.
			RefField = new ReferenceField(null, (System.String) "", "ItemGroup", "ItemGroupRef", (System.Int32) 1, 1, 2);
			this.InventorySiteRef = new ReferenceField(null, (System.String) "", "InventorySiteRef", "InventorySiteRef", (System.Int32) 1, 1, 2);
			this.InventorySiteLocationRef = new ReferenceField(null, (System.String) "", "InventorySiteLocationRef", "InventorySiteLocationRef", (System.Int32) 1, 1, 2);
			SerialNumber = new TextField((System.Object) null, (System.String) "", "SerialNumber", "SerialNumber", (System.Int32) 1, 1, 2);
			LotNumber = new TextField((System.Object) null, (System.String) "", "LotNumber", "LotNumber", (System.Int32) 1, 1, 2);
			this.Description = new TextField((System.Object) null, (System.String) "", "Desc", "Desc", (System.Int32) 1, 1, 2);
			SubRecord = new RateField((System.Object) null, (System.String) "", "Quantity", "Quantity", (System.Int32) 1, 1, 2);
			base.ExtraField = new TextField((System.Object) null, (System.String) "", "UnitOfMeasure", "UnitOfMeasure", (System.Int32) 1, 1, 2);
			Cost = new AmountField((System.Object) null, (System.String) "", "Cost", "Cost", (System.Int32) 1, 1, 2);
			this.Amount = new AmountField((System.Object) null, (System.String) "", "Amount", "Amount", (System.Int32) 1, 1, 2);
			this.CustomerRef = new ReferenceField(null, (System.String) "", "Customer", "CustomerRef", (System.Int32) 1, 1, 2);
			this.ClassRef = new ReferenceField(null, (System.String) "", "Class", "ClassRef", (System.Int32) 1, 1, 2);
			this.SalesTaxCodeRef = new ReferenceField(null, (System.String) "", "SalesTaxCode", "SalesTaxCodeRef", (System.Int32) 1, 1, 2);
			// BillableStatus is an enum field whose names for 1 to 3 are registered below. It
			// starts excluded until SetBillableStatus calls IncludeAndSet.
			BillableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", (System.Int32) 1, 1, 2, 3);
			this.OverrideItemAccountRef = new ReferenceField(null, (System.String) "", "OverrideItemAccount", "OverrideItemAccountRef", (System.Int32) 1, 1, 2);
			LinkToTxn = new LinkToTxn(null, "LinkToTxn", "LinkToTxn", (System.Int32) 1, 2, 2);
			// Each SetRequiredVersion call records the lowest version for that field. Fields
			// without such a call get no version here.
			base.ExtraField.SetRequiredVersion((System.String) "7.0");
			SalesTaxCodeRef.SetRequiredVersion((System.String) "6.0");
			BillableStatus.SetRequiredVersion((System.String) "2.0");
			OverrideItemAccountRef.SetRequiredVersion((System.String) "2.0");
			LinkToTxn.SetRequiredVersion((System.String) "4.0");
			InventorySiteRef.SetRequiredVersion((System.String) "10.0");
			SerialNumber.SetRequiredVersion((System.String) "11.0");
			LotNumber.SetRequiredVersion((System.String) "11.0");
			InventorySiteLocationRef.SetRequiredVersion((System.String) "12.0");
			BillableStatus.SetIncluded(false);
			BillableStatus.SetValueName((System.String) "Billable", (System.Int32) 1);
			BillableStatus.SetValueName((System.String) "NotBillable", (System.Int32) 2);
			BillableStatus.SetValueName((System.String) "HasBeenBilled", (System.Int32) 3);
			// Children has exactly 18 slots, one per entry below, so adding a child without
			// enlarging the array throws IndexOutOfRangeException.
			base.ChildCount = 0;
			base.Children = new QbField[18];
			base.Children[base.ChildCount++] = base.DateField;
			base.Children[base.ChildCount++] = this.ItemRef;
			base.Children[base.ChildCount++] = RefField;
			base.Children[base.ChildCount++] = this.InventorySiteRef;
			base.Children[base.ChildCount++] = this.InventorySiteLocationRef;
			base.Children[base.ChildCount++] = SerialNumber;
			base.Children[base.ChildCount++] = LotNumber;
			base.Children[base.ChildCount++] = this.Description;
			base.Children[base.ChildCount++] = SubRecord;
			base.Children[base.ChildCount++] = base.ExtraField;
			base.Children[base.ChildCount++] = Cost;
			base.Children[base.ChildCount++] = this.Amount;
			base.Children[base.ChildCount++] = this.CustomerRef;
			base.Children[base.ChildCount++] = this.ClassRef;
			base.Children[base.ChildCount++] = SalesTaxCodeRef;
			base.Children[base.ChildCount++] = BillableStatus;
			base.Children[base.ChildCount++] = OverrideItemAccountRef;
			base.Children[base.ChildCount++] = LinkToTxn;
		}
		
		public System.String GetItemName()
		{
			return this.ItemRef.GetFullName();
		}
		
		public System.String GetItemId()
		{
			return this.ItemRef.GetListId();
		}
		
		public System.String GetInventorySiteName()
		{
			return this.InventorySiteRef.GetFullName();
		}
		
		public System.String GetInventorySiteId()
		{
			return this.InventorySiteRef.GetListId();
		}
		
		public System.String GetInventorySiteLocationName()
		{
			return this.InventorySiteLocationRef.GetFullName();
		}
		
		public System.String GetInventorySiteLocationId()
		{
			return this.InventorySiteLocationRef.GetListId();
		}
		
		public System.String GetDescription()
		{
			return this.Description.GetText();
		}
		
		/// <summary>
		/// Quantity is read with GetRate because it is stored in the RateField created for
		/// SubRecord.
		/// </summary>
		public System.String GetQuantity()
		{
			return this.SubRecord.GetRate();
		}
		
		public System.String GetUnitOfMeasure()
		{
			return base.ExtraField.GetText();
		}
		
		public System.String GetClassName()
		{
			return this.ClassRef.GetFullName();
		}
		
		public System.String GetClassId()
		{
			return this.ClassRef.GetListId();
		}
		
		public System.String GetAmount()
		{
			return this.Amount.GetText();
		}

		public System.String GetSalesTaxCodeName()
		{
			return this.SalesTaxCodeRef.GetFullName();
		}
		
		public System.String GetSalesTaxCodeId()
		{
			return this.SalesTaxCodeRef.GetListId();
		}
		
		public System.String GetOverrideItemAccountName()
		{
			return this.OverrideItemAccountRef.GetFullName();
		}
		
		public System.String GetOverrideItemAccountId()
		{
			return this.OverrideItemAccountRef.GetListId();
		}
		
		public System.String GetItemGroupName()
		{
			return RefField.GetFullName();
		}
		
		public System.String GetItemGroupId()
		{
			return RefField.GetListId();
		}
		
		/// <summary>
		/// Returns the number as registered in InitFields: 1 Billable, 2 NotBillable, 3
		/// HasBeenBilled.
		/// </summary>
		public int GetBillableStatus()
		{
			return BillableStatus.GetNumber();
		}
		
		public System.String GetCost()
		{
			return this.Cost.GetText();
		}
		
		public System.String GetCustomerId()
		{
			return this.CustomerRef.GetListId();
		}
		
		public System.String GetCustomerName()
		{
			return this.CustomerRef.GetFullName();
		}
		
		public System.String GetLinkToTxnId()
		{
			return this.LinkToTxn.GetTxnId();
		}

		public System.String GetLinkToTxnLineId()
		{
			return this.LinkToTxn.GetTxnLineId();
		}

		public System.String GetSerialNumber()
		{
			return SerialNumber.GetText();
		}
		
		public System.String GetLotNumber()
		{
			return LotNumber.GetText();
		}
		
		/// <summary>
		/// EnsureEditable comes first, so a group line throws QbStatus 818 before the reference is
		/// touched.
		/// </summary>
		public void  SetItemName(System.String ItemName)
		{
			EnsureEditable();
			this.ItemRef.SetFullName(ItemName);
		}
		
		public void  SetItemId(System.String ItemId)
		{
			EnsureEditable();
			// The id setters go through SetListId, and the name setters go through
			// SetFullName.
			this.ItemRef.SetListId(ItemId);
		}
		
		public void  SetInventorySiteName(System.String InventorySite)
		{
			EnsureEditable();
			InventorySiteRef.SetFullName(InventorySite);
		}

		public void  SetInventorySiteId(System.String InventorySite)
		{
			EnsureEditable();
			InventorySiteRef.SetListId(InventorySite);
		}
		
		public void  SetInventorySiteLocationName(System.String InventorySiteLocation)
		{
			EnsureEditable();
			this.InventorySiteLocationRef.SetFullName(InventorySiteLocation);
		}
		
		public void  SetInventorySiteLocationId(System.String InventorySiteLocation)
		{
			EnsureEditable();
			this.InventorySiteLocationRef.SetListId(InventorySiteLocation);
		}
		
		/// <summary>
		/// The description, quantity, unit of measure, item group and LinkToTxn setters skip
		/// EnsureEditable, so they succeed even when UsesElement is true.
		/// </summary>
		public void  SetDescription(System.String Desc)
		{
			this.Description.AssignValue(Desc);
		}

		public void  SetQuantity(System.String Quantity)
		{
			SubRecord.AssignRate(Quantity);
		}

		public void  SetUnitOfMeasure(System.String UnitOfMeasure)
		{
			base.ExtraField.AssignValue(UnitOfMeasure);
		}
		
		public void  SetClassName(System.String Class)
		{
			EnsureEditable();
			this.ClassRef.SetFullName(Class);
		}
		
		public void  SetClassId(System.String Class)
		{
			EnsureEditable();
			this.ClassRef.SetListId(Class);
		}
		
		public void  SetAmount(System.String Amount)
		{
			EnsureEditable();
			this.Amount.ParseAmount(Amount);
		}

		public void  SetSalesTaxCodeName(System.String SalesTaxCode)
		{
			EnsureEditable();
			SalesTaxCodeRef.SetFullName(SalesTaxCode);
		}
		
		public void  SetSalesTaxCodeId(System.String SalesTaxCode)
		{
			EnsureEditable();
			SalesTaxCodeRef.SetListId(SalesTaxCode);
		}
		
		public void  SetOverrideItemAccountName(System.String OverrideItemAccount)
		{
			EnsureEditable();
			OverrideItemAccountRef.SetFullName(OverrideItemAccount);
		}
		
		public void  SetOverrideItemAccountId(System.String OverrideItemAccount)
		{
			EnsureEditable();
			OverrideItemAccountRef.SetListId(OverrideItemAccount);
		}
		
		public void  SetItemGroupName(System.String ItemGroup)
		{
			RefField.SetFullName(ItemGroup);
		}

		public void  SetItemGroupId(System.String ItemGroup)
		{
			RefField.SetListId(ItemGroup);
		}

		/// <summary>
		/// IncludeAndSet is used because InitFields leaves this field excluded; the registered
		/// values are 1 to 3.
		/// </summary>
		public void  SetBillableStatus(int BillableStatus)
		{
			EnsureEditable();
			this.BillableStatus.IncludeAndSet(BillableStatus);
		}

		public void  SetCost(System.String Cost)
		{
			EnsureEditable();
			this.Cost.ParseAmount(Cost);
		}
		
		public void  SetCustomerId(System.String Customer)
		{
			EnsureEditable();
			this.CustomerRef.SetListId(Customer);
		}
		
		public void  SetCustomerName(System.String Customer)
		{
			EnsureEditable();
			this.CustomerRef.SetFullName(Customer);
		}

		/// <summary>
		/// The transaction id and the line id are set separately on the same LinkToTxn child.
		/// </summary>
		public void  SetLinkToTxnId(System.String LinkToTxn)
		{
			this.LinkToTxn.SetTxnId(LinkToTxn);
		}

		public void  SetLinkToTxnLineId(System.String LinkToTxn)
		{
			this.LinkToTxn.SetTxnLineId(LinkToTxn);
		}

		/// <summary>Sets the serial number and clears the lot number.</summary>
		public void  SetSerialNumber(System.String serialNumber)
		{
			// EnsureEditable runs before the lot number is cleared, so a refused call changes
			// neither field.
			EnsureEditable();
			LotNumber.SetIncluded(false);
			LotNumber.SetValue("");
			SerialNumber.AssignValue(serialNumber);
		}

		/// <summary>Sets the lot number and clears the serial number.</summary>
		public void  SetLotNumber(System.String LotNumber)
		{
			EnsureEditable();
			SerialNumber.SetIncluded(false);
			SerialNumber.SetValue("");
			this.LotNumber.AssignValue(LotNumber);
		}

		/// <summary>
		/// Guards the setters above. When the base UsesElement check is true, each guarded change
		/// fails with QbStatus 818 and no field is modified.
		/// </summary>
		protected internal void  EnsureEditable()
		{
			if (base.UsesElement())
				throw new QbStatus(818, "You must use the LineItemGroups component to edit group lines.");
		}
	}
}
