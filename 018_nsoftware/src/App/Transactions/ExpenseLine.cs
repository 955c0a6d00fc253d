// Written from its callers (absent from the part): an expense line of a check, bill, credit-card
// charge/credit or item receipt ("ExpenseLineAdd"/"ExpenseLineMod"/"ExpenseLineRet"). Its members
// are the ones the component's ExpenseLine calls; like ItemLine2, several hide AddModField's names.
using System;

namespace App.Transactions {
	internal class ExpenseLine : AddModField, ICloneable {
		protected internal ReferenceField accountRef;
		protected internal AmountField amount;
		protected internal TextField Memo;
		protected internal ReferenceField CustomerRef;
		protected internal ReferenceField ClassRef;
		protected internal ReferenceField SalesTaxCodeRef;
		protected internal EnumField billableStatus;

		public ExpenseLine() {
			Initialize("ExpenseLine", 1, 1, 2);
		}

		/// <summary>A line read from its "ExpenseLineRet" XML.</summary>
		public ExpenseLine(string xml) : this() {
			SetValue(xml);
		}

		public object Clone() {
			return MemberwiseClone();
		}

		protected internal override void InitFields() {
			DateField = new TextField(null, "", "LineId", "TxnLineID", 2, 0, 0);
			// RefField stays null: an expense line is never written in the short group form.
			SetListName("ExpenseLine");
			accountRef = new ReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
			amount = new AmountField(null, "", "Amount", "Amount", 1, 1, 2);
			Memo = new TextField(null, "", "Memo", "Memo", 1, 1, 2, 4095);
			CustomerRef = new ReferenceField(null, "", "Customer", "CustomerRef", 1, 1, 2);
			ClassRef = new ReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
			SalesTaxCodeRef = new ReferenceField(null, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			billableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			billableStatus.SetIncluded(false);
			billableStatus.SetValueName("Billable", 1);
			billableStatus.SetValueName("NotBillable", 2);
			billableStatus.SetValueName("HasBeenBilled", 3);
			ChildCount = 0;
			Children = new QbField[8];
			Children[ChildCount++] = DateField;
			Children[ChildCount++] = accountRef;
			Children[ChildCount++] = amount;
			Children[ChildCount++] = Memo;
			Children[ChildCount++] = CustomerRef;
			Children[ChildCount++] = ClassRef;
			Children[ChildCount++] = SalesTaxCodeRef;
			Children[ChildCount++] = billableStatus;
		}

		public new string BuildAddOrMod() { return accountRef.GetListId(); }
		public new void SetOptionalVersion(string value) { accountRef.SetListId(value); }
		public new string Flag() { return accountRef.GetFullName(); }
		public new void SetRequiredVersion(string value) { accountRef.SetFullName(value); }
		public string Amount() { return amount.GetText(); }
		public new void SetCachedValue(string value) { amount.ParseAmount(value); }
		public int BillableStatus() { return billableStatus.GetNumber(); }
		public new void SetReturnMode(int value) { billableStatus.IncludeAndSet(value); }
		public string ClassFullName() { return ClassRef.GetListId(); }
		public void SetClassListId(string value) { ClassRef.SetListId(value); }
		public new string GetOwner() { return ClassRef.GetFullName(); }
		public new void SetIncludeMode(string value) { ClassRef.SetFullName(value); }
		public string CustomerFullName() { return CustomerRef.GetListId(); }
		public new void SetDateValue(string value) { CustomerRef.SetListId(value); }
		public string CustomerListId() { return CustomerRef.GetFullName(); }
		public void SetCustomerFullName(string value) { CustomerRef.SetFullName(value); }
		public new string OwnerAllowsEdit() { return Memo.GetText(); }
		public new void SetTagBase(string value) { Memo.AssignValue(value); }
		public string SalesTaxCodeFullName() { return SalesTaxCodeRef.GetListId(); }
		public new void GetChildValue(string value) { SalesTaxCodeRef.SetListId(value); }
		public new string IsPending() { return SalesTaxCodeRef.GetFullName(); }
		public void SetSalesTaxCodeFullName(string value) { SalesTaxCodeRef.SetFullName(value); }
	}
}
