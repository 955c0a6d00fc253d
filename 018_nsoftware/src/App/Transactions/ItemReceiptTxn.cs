/*
 * Specializes the vendor transaction base for item receipts. ResetState keeps the base fields,
 * replaces the total amount and date fields, and adds a link-to-transaction id and a
 * linked-transaction list. It then lays out twenty field slots and records where the expense and
 * item line collections land. GetLineIndex and GetParentIndex report those positions.
 */
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Resources;

namespace App.Transactions
{
	internal sealed class ItemReceiptTxn : VendorTransaction
	{
		private TextField linkToTxnId;								

		internal override string ObjectName()
		{
			return "ItemReceipt";
		}

		internal override int GetParentIndex()
		{
			return itemLinesIndex;
		}

		internal override int GetLineIndex()
		{
			return expenseLinesIndex;
		}

		/// <summary>
		/// Both indexes stay -1 until ResetState runs. The constructor calls it, so after
		/// construction they hold 19 for item lines and 17 for expense lines.
		/// </summary>
		private int itemLinesIndex = -1;

		private int expenseLinesIndex = -1;

		public ItemReceiptTxn(object parent, object root) : base(root)
		{
			if (parent is IDataReceiver)
				Events = (IDataReceiver) parent;
			ResetState();
		}

		override protected internal void ResetState()
		{
			base.ResetState();								//Do the required minimum.

			Amount = new AmountField(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
			TxnDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			linkToTxnId = new TextField(this, "", "LinkToTxnID", "LinkToTxnID", 1, 2, 2);
			LinkedTxns = new TextElementList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);

			FieldCount = 0;
			Fields = new QbField[20];

			Fields[FieldCount++] = TxnId;
			Fields[FieldCount++] = TimeCreated;
			Fields[FieldCount++] = TimeModified;
			Fields[FieldCount++] = EditSequence;
			Fields[FieldCount++] = TransactionNumber;
			Fields[FieldCount++] = VendorRef;
			Fields[FieldCount++] = APAccountRef;
			Fields[FieldCount++] = TxnDate;
			Fields[FieldCount++] = Amount;
			Fields[FieldCount++] = CurrencyRef;
			Fields[FieldCount++] = RefNumber;
			Fields[FieldCount++] = Memo;
			Fields[FieldCount++] = IsTaxIncluded;
			Fields[FieldCount++] = ExchangeRate;
			Fields[FieldCount++] = linkToTxnId;
			Fields[FieldCount++] = LinkedTxns;
			Fields[FieldCount++] = ClearExpenseLines;
			Fields[FieldCount++] = ExpenseLines;

			// ExpenseLines is the 18th field added, so FieldCount is 18 here and the index is 17;
			// ItemLines follows ClearItemLines and ends at 19. Inserting a field earlier shifts
			// both indexes.
			expenseLinesIndex = FieldCount - 1;

			Fields[FieldCount++] = ClearItemLines;
			Fields[FieldCount++] = ItemLines;

			itemLinesIndex = FieldCount - 1;

			IsTaxIncluded.SetRequiredVersion("UK8.0");
		}

		public void SetLinkToTxnId(string newV)
		{
			linkToTxnId.AssignValue(newV);
		}

		public string GetLinkToTxnId()
		{
			return linkToTxnId.GetText();
		}

		public NativeList GetLinkedTransactions()
		{
			return LinkedTxns.GetLines();
		}

		/// <summary>
		/// This override is empty, so no version check is made before an item receipt is modified.
		/// </summary>
		protected internal override void ThrowUpdateUnsupported()
		{
		}
	}       // class
}
