// Written from its callers (absent from the part): an expense line of a check, bill, credit-card
// charge/credit or item receipt ("ExpenseLineAdd"/"ExpenseLineMod"/"ExpenseLineRet").
using System;

namespace App.Transactions {
	internal sealed class ExpenseLine : AddModField, ICloneable {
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
			RefField = new ReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
			ChildCount = 0;
			Children = new QbField[7];
			Children[ChildCount++] = DateField;
			Children[ChildCount++] = RefField;
			Children[ChildCount++] = new AmountField(null, "", "Amount", "Amount", 1, 1, 2);
			Children[ChildCount++] = new TextField(null, "", "Memo", "Memo", 1, 1, 2, 4095);
			Children[ChildCount++] = new ReferenceField(null, "", "Customer", "CustomerRef", 1, 1, 2);
			Children[ChildCount++] = new ReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
			Children[ChildCount++] = new ReferenceField(null, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
		}
	}
}
