/*
 * Models a journal entry transaction as a table of thirteen field slots, the last of which holds a
 * collection of debit and credit lines. JournalEntryTxn builds that table in ResetState, which its
 * constructor calls, and hands a parsed request to the line collection through OnParsed.
 * JournalLineCollection wraps each line's XML in a JournalLine2, whose constructor decides from
 * that XML whether the line is a debit or a credit. That choice later names the line's opening and
 * closing tags. Several fields are gated by version strings, and modifying a journal entry is
 * refused below version 6.0.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Resources;

namespace App.Transactions
{
	/// <summary>
	/// Passes empty item and group element names, and JournalCreditLine and JournalDebitLine in the
	/// positions where ItemLineCollection passes its return element names.
	/// </summary>
	internal sealed class JournalLineCollection : LineGroupBase
	{
		internal JournalLineCollection(object parent, int m, int h, int sinceQBXMLVersion) :
			base(parent, "", "", "JournalCreditLine", "JournalDebitLine", m, h, sinceQBXMLVersion)
		{
		}

		/// <summary>
		/// Each XML chunk becomes one JournalLine2. Its debit or credit type is read from the chunk
		/// text by the JournalLine2 constructor, not from which element name matched.
		/// </summary>
		public override void AddLine(string xmlStuff)
		{
			Lines.Add(new JournalLine2(xmlStuff));
		}

		public NativeList GetLines()
		{
			return Lines;
		}
	}

	/// <summary> A helper class for GeneralJournalEntry.
	/// 
	/// You do NOT create a new instance of this class.  
	/// 
	/// All of its content it exposed in GeneralJournalEntry
	/// 
	/// </summary>
	internal sealed class JournalEntryTxn : TransactionOperation
	{
		internal TextField TxnId;								
		internal IntField TransactionNumber;							
		internal TextField TimeCreated;								
		internal TextField TimeModified;								
		internal TextField EditSequence;						
		internal DateField TransactionDate;						
		internal TextField RefNumber;
		internal JournalLineCollection JournalLines = null;
		internal BoolField IsAdjustment;
		internal BoolField2 IsAmountsEnteredInHomeCurrency;
		internal BoolField2 IsHomeCurrencyAdjustment;
		internal ReferenceField Currency;

		internal override string ObjectName()
		{
			return "JournalEntry";
		}

		internal override int GetParentIndex()
		{
			return -1;
		}

		internal override int GetLineIndex()
		{
			return -1;
		}
		
		/// <summary>
		/// Recreates every field object, so calling it again discards all values set or parsed
		/// before.
		/// </summary>
		override protected internal void ResetState()
		{
			Fields = new QbField[13];
			FieldCount = 13;
			TxnId = new TextField(this, "", "Id", "TxnID", 2, 0, 0);
			EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 0);
			TransactionNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			RefNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			TransactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 3, 2, 2);
			TimeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);		//Actually a system.datatime
			TimeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);		//Actually a system.datatime
			JournalLines = new JournalLineCollection(this, 0, 1, 2);
			IsAdjustment = new BoolField(this, 0, "Adjustment", "IsAdjustment", 1, 1, 2);

			IsHomeCurrencyAdjustment = new BoolField2(this, false, "IsHomeCurrencyAdjustment", "IsHomeCurrencyAdjustment", 1, 2, 2);
			IsAmountsEnteredInHomeCurrency = new BoolField2(this, false, "IsAmountsEnteredInHomeCurrency", "IsAmountsEnteredInHomeCurrency", 1, 1, 2);
			ExchangeRate = new RateField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);

			//solo a partir de mod 8.0
			IsHomeCurrencyAdjustment.SetRequiredVersion("8.0");
			IsAmountsEnteredInHomeCurrency.SetRequiredVersion("8.0");
			ExchangeRate.SetRequiredVersion("8.0");
			Currency.SetRequiredVersion("8.0");

			IsAdjustment.SetRequiredVersion("3.0");

			// The slot indexes, not the order of these assignments, fix the layout:
			// TransactionDate sits at 5 and RefNumber at 6, even though RefNumber is assigned
			// first.
			Fields[0] = TxnId;
			Fields[1] = TimeCreated;
			Fields[2] = TimeModified;
			Fields[3] = EditSequence;
			Fields[4] = TransactionNumber;
			Fields[6] = RefNumber;
			Fields[5] = TransactionDate;
			Fields[7] = IsAdjustment;
			Fields[12] = JournalLines;
			Fields[10] = Currency;
			Fields[11] = ExchangeRate;
			Fields[9] = IsAmountsEnteredInHomeCurrency;
			Fields[8] = IsHomeCurrencyAdjustment;

		}       //


		/// <summary>
		/// Events is attached only when the parent implements IDataReceiver; any other parent,
		/// including null, leaves it unset. ResetState runs last so the field table exists before
		/// any getter or setter is used.
		/// </summary>
		public JournalEntryTxn(object parent, object root) : base(root)
		{
			if (parent is IDataReceiver)
				base.Events = (IDataReceiver) parent;
			ResetState();
		}

		public string GetTxnId()
		{
			return TxnId.GetText();
		}

		public string GetRefNumber()
		{
			return RefNumber.GetText();
		}

		public string GetTransactionDate()
		{
			return TransactionDate.GetText();
		}

		public int GetIsAdjustment()
		{
			return IsAdjustment.GetState();
		}

		public NativeList GetJournalLines()
		{
			return JournalLines.GetLines();
		}

		public void SetAdjustmentFlag(int value)
		{
			IsAdjustment.SetState(value);
		}

		public void SetTransactionDate(string value)
		{
			TransactionDate.AssignValue(value);
		}

		public void SetRefNumber(string value)
		{
			RefNumber.AssignValue(value);
		}

		/// <summary>
		/// Hands the same parsed request to JournalLines so its debit and credit lines are built
		/// from it.
		/// </summary>
		override protected internal void OnParsed(QbXmlRequest iTemp)
		{
			JournalLines.ParseLines(iTemp);
		}
		/// <summary>
		/// Only usage code 5 is known: it yields 1 when version 2.0 is supported and 0 otherwise.
		/// Any other code throws status 904 naming the code; for example, i = 7 gives the message
		/// "Internal error: Unknown usage for field 7".
		/// </summary>
		override protected internal int ThrowSpecialUsageError(int i, int j)
		{
			switch (i)
			{
			case 5: 
				return IsVersionSupported("2.0") ?  1 : 0;
		
			default:
				throw (new QbStatus(904, "Internal error: Unknown usage for field " + i));
			}
		}
		
		/// <summary>
		/// Guards modification. With version 5.0, IsVersionSupported("6.0") is false and status 752
		/// is thrown; at 6.0 or above the method returns without effect.
		/// </summary>
		override protected internal void ThrowUpdateUnsupported()
		{
			if (!IsVersionSupported("6.0"))
			{
				throw (new QbStatus(752, "QBXMLVersion must be 6.0 or higher to modify Journal Entry transactions."));
			}
		}
	}

	/// <summary> A helper class for GeneralJournalEntry.
	/// 
	/// You do NOT create a new instance of this class.  
	/// 
	/// All of its content it exposed in GeneralJournalEntry
	/// 
	/// </summary>
	internal sealed class JournalLine2 : AddModField, ICloneable
	{
		internal TextField Memo;
		internal EnumField BillableStatus;
		internal EnumField LineType;
		internal ReferenceField Account;
		internal ReferenceField Entity;
		internal ReferenceField Class;
		internal AmountField Amount;
		internal ReferenceField TaxItem;

		public JournalLine2()													
		{	
			Initialize("Earnings", 1, 1, 2);
		}

		/// <summary>
		/// Parses the chunk first, then sets the line type by a plain, case-sensitive text search:
		/// any chunk without "&lt;JournalCreditLine" is a debit. For example, a JournalDebitLine
		/// chunk gives IndexOf -1, so the type is 0 (Debit); a credit chunk gives 0 or more, so the
		/// type is 1 (Credit).
		/// </summary>
		public JournalLine2(string xmlStuff) : this()
		{
			SetValue(xmlStuff);
			//xmlStuff will contain
			//	<JournalDebitLine xmlns=""> ...  </JournalDebitLine>
			//	or
			//	<JournalCreditLine xmlns=""> ... </JournalCreditLine>

			if (xmlStuff.IndexOf("<JournalCreditLine")<0)
				SetLineType(0);								//Debit
			else
				SetLineType(1);								//Credit
		}

		/// <summary>
		/// MemberwiseClone is shallow. The clone and the original share the same field objects, so
		/// setting the memo on one changes it on both.
		/// </summary>
		public object Clone()										
		{ 
			return this.MemberwiseClone(); 
		}

		/// <summary>
		/// Builds the nine child fields in the order held in Children. LineType is named Debit for
		/// 0 and Credit for 1, and GetTagBase formats those names into the element tag. TaxItem
		/// requires version 6.0 and BillableStatus requires 3.0.
		/// </summary>
		override protected internal void InitFields()
		{
			DateField = new TextField(null, "", "LineId", "TxnLineID", 2, 0, 0);
			LineType = new EnumField(null, 0, "JournalLineType", "JournalLineType", 2, 1, 1, 2);

			Account = new ReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
			Amount = new AmountField(null, "", "Amount", "Amount", 1, 1, 2);

			Memo = new TextField(null, "", "Memo", "Memo", 1, 1, 2);

			Entity = new ReferenceField(null, "", "Entity", "EntityRef", 1, 1, 2);
			Class = new ReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);

			BillableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			TaxItem = new ReferenceField(null, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);

			TaxItem.SetRequiredVersion("6.0");

			BillableStatus.SetRequiredVersion("3.0");
			// BillableStatus starts excluded. SetBillableStatus goes through IncludeAndSet, which
			// is the shown path away from this default.
			BillableStatus.SetIncluded(false);

			BillableStatus.SetValueName("Billable", 1);
			BillableStatus.SetValueName("NotBillable", 2);
			BillableStatus.SetValueName("HasBeenBilled", 3);
			

			LineType.SetValueName("Debit", 0);
			LineType.SetValueName("Credit", 1);

			ChildCount = 0;
			// The array is sized for exactly the nine children added below. Adding a child without
			// growing it throws IndexOutOfRangeException at the extra assignment.
			this.Children = new QbField[9];

			Children[ChildCount++] = DateField;
			Children[ChildCount++] = LineType;
			Children[ChildCount++] = Account;
			Children[ChildCount++] = Amount;
			Children[ChildCount++] = Memo;
			Children[ChildCount++] = Entity;
			Children[ChildCount++] = Class;
			Children[ChildCount++] = TaxItem;
			Children[ChildCount++] = BillableStatus;
		}       //

		public override string OpenTag()
		{
			return "<" + GetTagBase() + ">";
		}

		public override string CloseTag()
		{
			return "</" + GetTagBase() + ">";
		}

		/// <summary>
		/// Modify tags do not depend on the line type: debit and credit lines both use
		/// JournalLineMod.
		/// </summary>
		public override string OpenModTag()
		{
			return "<JournalLineMod>";
		}

		public override string CloseModTag()
		{
			return "</JournalLineMod>";
		}

		/// <summary>
		/// With the value names set in InitFields, a line of type 1 opens with
		/// &lt;JournalCreditLine&gt; and a line of type 0 opens with &lt;JournalDebitLine&gt;.
		/// </summary>
		public override string GetTagBase()
		{
			return "Journal" + LineType.GetFormattedValue() + "Line";
		}

		public string GetAccountFullName()
		{
			return Account.GetFullName();
		}

		public string GetAccountListId()
		{
			return Account.GetListId();
		}

		public string GetAmount()
		{
			return Amount.GetText();
		}
		public string GetMemo()
		{
			return Memo.GetText();
		}

		public string GetEntityFullName()
		{
			return Entity.GetFullName();
		}

		public string GetEntityListId()
		{
			return Entity.GetListId();
		}
	
		public string GetClassFullName()
		{
			return Class.GetFullName();
		}
		public string GetClassListId()
		{
			return Class.GetListId();
		}
	
		public int GetBillableStatus()
		{
			return BillableStatus.GetNumber();
		}

		public string GetTaxItemListId()
		{
			return TaxItem.GetListId();
		}

		public string GetTaxItemFullName()
		{
			return TaxItem.GetFullName();
		}
	
		public int GetLineType()
		{
			return LineType.GetNumber();
		}

		public void SetAccountFullName(string s)
		{
			Account.SetFullName(s);
		}

		public void SetAccountListId(string s)
		{
			Account.SetListId(s);
		}

		public void SetAmount(string s)
		{
			Amount.ParseAmount(s);
		}
		public void SetMemo(string v)
		{
			Memo.AssignValue(v);
		}

		public void SetEntityFullName(string v)
		{
			Entity.SetFullName(v);
		}

		public void SetEntityListId(string v)
		{
			Entity.SetListId(v);
		}
	
		public void SetClassFullName(string v)
		{
			Class.SetFullName(v);
		}
		public void SetClassListId(string v)
		{
			Class.SetListId(v);
		}
	
		public void SetBillableStatus(int v)
		{
			BillableStatus.IncludeAndSet(v);
		}

		public void SetTaxItemListId(string v)
		{
			TaxItem.SetListId(v);
		}

		public void SetTaxItemFullName(string v)
		{
			TaxItem.SetFullName(v);
		}
	
		/// <summary>
		/// Goes through IncludeAndSet, as the string constructor does, so the type chosen there or
		/// here is what GetTagBase formats.
		/// </summary>
		public void SetLineType(int v)
		{
			LineType.IncludeAndSet(v);
		}
		
	}



}
