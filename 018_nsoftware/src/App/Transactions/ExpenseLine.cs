// Written from its callers (absent from the part): an expense line of a check, bill, credit-card
// charge/credit or item receipt ("ExpenseLineAdd"/"ExpenseLineMod"/"ExpenseLineRet"). Its members
// are the ones the component's ExpenseLine calls.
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

		public string GetAccountId() { return accountRef.GetListId(); }
		public void SetAccountId(string value) { accountRef.SetListId(value); }
		public string GetAccountName() { return accountRef.GetFullName(); }
		public void SetAccountName(string value) { accountRef.SetFullName(value); }
		public string Amount() { return amount.GetText(); }
		public void SetAmount(string value) { amount.ParseAmount(value); }
		public int BillableStatus() { return billableStatus.GetNumber(); }
		public void SetBillableStatus(int value) { billableStatus.IncludeAndSet(value); }
		public string GetClassId() { return ClassRef.GetListId(); }
		public void SetClassId(string value) { ClassRef.SetListId(value); }
		public string GetClassName() { return ClassRef.GetFullName(); }
		public void SetClassName(string value) { ClassRef.SetFullName(value); }
		public string GetCustomerId() { return CustomerRef.GetListId(); }
		public void SetCustomerId(string value) { CustomerRef.SetListId(value); }
		public string GetCustomerName() { return CustomerRef.GetFullName(); }
		public void SetCustomerName(string value) { CustomerRef.SetFullName(value); }
		public string GetMemo() { return Memo.GetText(); }
		public void SetMemo(string value) { Memo.AssignValue(value); }
		public string GetTaxCodeId() { return SalesTaxCodeRef.GetListId(); }
		public void SetTaxCodeId(string value) { SalesTaxCodeRef.SetListId(value); }
		public string GetTaxCodeName() { return SalesTaxCodeRef.GetFullName(); }
		public void SetTaxCodeName(string value) { SalesTaxCodeRef.SetFullName(value); }
	}
}
