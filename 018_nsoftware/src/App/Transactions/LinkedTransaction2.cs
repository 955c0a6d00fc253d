/*
 * Holds a linked transaction as six typed child fields, registered in Children in a fixed order by
 * InitFields and read back as text through one getter per field. The string constructor makes the
 * same Initialize call as the default constructor, then passes its argument to SetValue.
 */
using System;

namespace App.Transactions
{
	internal sealed class LinkedTransaction2 : AddModField, System.ICloneable
	{
		internal TextField TxnId;
		internal TextField TxnType;
		internal DateField TxnDate;
		internal TextField RefNumber;
		internal TextField LinkType;
		internal AmountField Amount;

		public LinkedTransaction2()
		{
			Initialize("LinkedTxn", 1, 1, 2);
		}

		public LinkedTransaction2(string h)
		{
			Initialize("LinkedTxn", 1, 1, 2);
			SetValue(h);
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone refers to the same field instances as
		/// the original.
		/// </summary>
		public System.Object Clone()
		{
			return MemberwiseClone();
		}

		protected internal override void InitFields()
		{
			base.InitFields();
			TxnId = new TextField(null, "", "TxnId", "TxnID", 2, 2, 0);
			TxnType = new TextField(null, "", "TxnType", "TxnType", 2, 2, 0);
			TxnDate = new DateField(null, "", "TxnDate", "TxnDate", 2, 2, 0);
			RefNumber = new TextField(null, "", "RefNumber", "RefNumber", 2, 2, 0);
			LinkType = new TextField(null, "", "LinkType", "LinkType", 2, 2, 0);
			Amount = new AmountField(null, "", "Amount", "Amount", 2, 2, 0);
			// ChildCount restarts at zero and the array has exactly six slots, one per field;
			// registering a seventh field would need a larger array.
			ChildCount = 0;
			Children = new QbField[6];
			Children[ChildCount++] = TxnId;
			Children[ChildCount++] = TxnType;
			Children[ChildCount++] = TxnDate;
			Children[ChildCount++] = RefNumber;
			Children[ChildCount++] = LinkType;
			Children[ChildCount++] = Amount;
		}

		public System.String GetTxnId()
		{
			return TxnId.GetText();
		}

		public System.String GetTxnType()
		{
			return TxnType.GetText();
		}

		/// <summary>
		/// The date comes back as text, not as a parsed date.
		/// </summary>
		public System.String GetTxnDate()
		{
			return TxnDate.GetText();
		}

		public System.String GetRefNumber()
		{
			return RefNumber.GetText();
		}

		public System.String GetLinkType()
		{
			return LinkType.GetText();
		}

		public System.String GetAmount()
		{
			return Amount.GetText();
		}
	}
}
