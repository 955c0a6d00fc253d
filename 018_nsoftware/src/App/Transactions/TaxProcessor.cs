/*
 * Models accounting records, namely statement charges, time tracking entries, vendors and vendor
 * credits, as sets of typed field objects that setters fill and base classes serialize and parse.
 * Each record's ResetState builds fresh field objects and stores them in base.Fields with
 * base.FieldCount, and the slot numbers chosen there are what GetParentIndex, GetLineIndex and
 * ThrowSpecialUsageError refer to. Version limits are attached per field with SetRequiredVersion
 * or SetOptionalVersion, while ThrowUpdateUnsupported and SetQbxmlVersion reject whole operations
 * by throwing QbStatus. AmountField holds amounts as text, and ParseAmount pads them to at least
 * two decimals. WordList and ParseStopException are small standalone helpers.
 */
using System;
using System.Web;

namespace App.Transactions
{
	/// <summary>
	/// Exposes a statement charge as 23 registered fields. GetParentIndex and GetLineIndex both
	/// return -1, which is not a slot of Fields, unlike VendorCredit's 16 and 18. The constructor
	/// also calls SetIncludeLineItems(false).
	/// </summary>
	internal sealed class StatementCharge : TransactionOperation
	{
		internal ReferenceField customerRef;

		internal DateField transactionDate;

		internal TextField refNumber;

		internal ReferenceField itemRef;

		/// <summary>
		/// A RateField rather than an AmountField, so it is read with GetRate and written with
		/// AssignRate instead of the text accessors.
		/// </summary>
		internal RateField quantity;

		internal TextField description;

		internal ReferenceField arAccountRef;

		internal ReferenceField classRef;

		internal DateField billedDate;

		internal DateField dueDate;

		internal ReferenceField overrideItemAccountRef;

		internal TextField unitOfMeasure;

		internal AmountField amount;

		internal AmountField balanceRemaining;

		internal AmountField rate;

		internal TextField txnId;

		internal TextField timeCreated;

		internal TextField timeModified;

		internal TextField editSequence;

		internal TextField txnNumber;

		internal ReferenceField overrideUomSetRef;

		/// <summary>
		/// A BoolField2 built with false as its initial value; it is read through GetFlag and has
		/// no public setter here.
		/// </summary>
		internal BoolField2 isPaid;

		internal override int GetParentIndex()
		{
			return -1;
		}

		internal override int GetLineIndex()
		{
			return -1;
		}

		internal override string ObjectName()
		{
			return "Charge";
		}

		/// <summary>
		/// Events is assigned before ResetState runs. ResetState must run before
		/// SetIncludeLineItems and before any getter or setter, because until then every field
		/// reference is null.
		/// </summary>
		public StatementCharge(object eventSink, object context) : base(context)
		{
			if (eventSink is IDataReceiver)
			{
				base.Events = (IDataReceiver)eventSink;
			}
			this.ResetState();
			base.SetIncludeLineItems(false);
		}

		/// <summary>
		/// Builds new field objects on each call, so anything previously set or parsed is dropped.
		/// Calling it again resets the whole charge.
		/// </summary>
		protected internal override void ResetState()
		{
			this.timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			this.customerRef = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
			this.transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			this.refNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2);
			this.itemRef = new ReferenceField(this, "", "Item", "ItemRef", 0, 1, 2);
			this.quantity = new RateField(this, "", "Quantity", "Quantity", 1, 1, 2);
			this.rate = new AmountField(this, "", "Rate", "Rate", 1, 1, 2);
			this.description = new TextField(this, "", "Desc", "Desc", 1, 1, 2);
			this.arAccountRef = new ReferenceField(this, "", "ARAccount", "ARAccountRef", 1, 1, 2);
			this.classRef = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			this.billedDate = new DateField(this, "", "BilledDate", "BilledDate", 1, 1, 2);
			this.dueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);
			this.overrideItemAccountRef = new ReferenceField(this, "", "OverrideItemAccount", "OverrideItemAccountRef", 1, 1, 2);
			this.unitOfMeasure = new TextField(this, "", "UnitOfMeasure", "UnitOfMeasure", 1, 1, 2);
			this.txnId = new TextField(this, "", "Id", "TxnID", 2, 0, 2);
			this.editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2);
			this.overrideUomSetRef = new ReferenceField(this, "", "OverrideUOMSet", "OverrideUOMSetRef", 2, 1, 2);
			this.balanceRemaining = new AmountField(this, "", "BalanceRemaining", "BalanceRemaining", 2, 2, 0);
			this.txnNumber = new TextField(this, "", "TransactionNumber", "TxnNumber", 2, 2, 0);
			this.isPaid = new BoolField2(this, false, "IsPaid", "IsPaid", 2, 2, 0);
			// LinkedTxns lives on the base class but is rebuilt and registered here, in the last
			// slot, and it is read back through GetLinkedTransactions.
			base.LinkedTxns = new TextElementList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.amount = new AmountField(this, "", "Amount", "Amount", 1, 1, 2);
			// Version limits are attached to the field objects just created. Calling ResetState
			// again therefore has to reapply them, which is why they sit here and not in the
			// constructor.
			this.unitOfMeasure.SetRequiredVersion("7.0");
			this.overrideUomSetRef.SetRequiredVersion("7.0");
			this.overrideItemAccountRef.SetRequiredVersion("3.0");
			// The array length of 23 must match the number of registrations below. A new field
			// needs both a bigger array and a registration, or the write past the end throws
			// IndexOutOfRangeException.
			base.Fields = new QbField[23];
			base.FieldCount = 0;
			QbField[] fields;
			int position;
			int index;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.txnId;
			// Each pair writes at the current FieldCount and then increments it, so registration
			// order is slot order: txnId gets 0, timeCreated 1, and so on up to LinkedTxns at 22.
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.timeCreated;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.timeModified;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.editSequence;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.txnNumber;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.customerRef;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.transactionDate;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.refNumber;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.itemRef;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.quantity;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.unitOfMeasure;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.overrideUomSetRef;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.rate;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.amount;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.balanceRemaining;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.description;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.arAccountRef;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.classRef;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.billedDate;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.dueDate;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.overrideItemAccountRef;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = this.isPaid;
			base.FieldCount = index + 1;
			(fields = base.Fields)[(position = (index = base.FieldCount))] = base.LinkedTxns;
			base.FieldCount = index + 1;
		}

		/// <summary>
		/// A no-op when version 3.0 is supported; otherwise it throws QbStatus 752, which stops the
		/// modify operation.
		/// </summary>
		protected internal override void ThrowUpdateUnsupported()
		{
			if (!base.IsVersionSupported("3.0"))
			{
				throw new QbStatus(752, "QBXMLVersion must be 3.0 or higher to modify Statement Charges.");
			}
		}

		/// <summary>
		/// The check runs before delegating. A value below 2.0 throws QbStatus 752 and never
		/// reaches base.SetQbxmlVersion, so the version already stored is not changed by this call.
		/// </summary>
		public override void SetQbxmlVersion(string value)
		{
			if (!AccountingConnection.IsVersionAtLeast(value, "2.0"))
			{
				throw new QbStatus(752, "The StatementCharge component requires that QBXMLVersion be 2.0 or higher.");
			}
			base.SetQbxmlVersion(value);
		}

		/// <summary>
		/// Each reference has paired accessors. GetFullName and GetListId read two parts of the
		/// same ReferenceField, and the matching setters below write into that same object.
		/// </summary>
		public string GetCustomerName()
		{
			return this.customerRef.GetFullName();
		}

		public string GetCustomerId()
		{
			return this.customerRef.GetListId();
		}

		public string GetARAccountName()
		{
			return this.arAccountRef.GetFullName();
		}

		public string GetARAccountId()
		{
			return this.arAccountRef.GetListId();
		}

		public string GetAmount()
		{
			return this.amount.GetText();
		}

		public string GetBalanceRemaining()
		{
			return this.balanceRemaining.GetText();
		}

		public string GetBilledDate()
		{
			return this.billedDate.GetText();
		}

		public string GetClassName()
		{
			return this.classRef.GetFullName();
		}

		public string GetClassId()
		{
			return this.classRef.GetListId();
		}

		public string GetDescription()
		{
			return this.description.GetText();
		}

		public string GetDueDate()
		{
			return this.dueDate.GetText();
		}

		public bool IsPaid()
		{
			return this.isPaid.GetFlag();
		}

		public string GetItemId()
		{
			return this.itemRef.GetListId();
		}

		public string GetItemName()
		{
			return this.itemRef.GetFullName();
		}

		/// <summary>
		/// Returns the list held by LinkedTxns as rebuilt in ResetState. It is read-only from here,
		/// with no setter counterpart.
		/// </summary>
		public NativeList GetLinkedTransactions()
		{
			return base.LinkedTxns.GetLines();
		}

		/// <summary>
		/// Quantity text comes from RateField.GetRate, not GetText like the other scalar getters.
		/// </summary>
		public string GetQuantity()
		{
			return this.quantity.GetRate();
		}

		public string GetRate()
		{
			return this.rate.GetText();
		}

		public string GetRefNumber()
		{
			return this.refNumber.GetText();
		}

		public string GetTransactionDate()
		{
			return this.transactionDate.GetText();
		}

		public string GetTxnId()
		{
			return this.txnId.GetText();
		}

		/// <summary>
		/// SetListId and SetFullName both write into the same customerRef object, so the two
		/// setters act on one reference rather than on two separate fields.
		/// </summary>
		public void SetCustomerId(string value)
		{
			this.customerRef.SetListId(value);
		}

		public void SetCustomerName(string value)
		{
			this.customerRef.SetFullName(value);
		}

		public void SetARAccountId(string value)
		{
			this.arAccountRef.SetListId(value);
		}

		public void SetARAccountName(string value)
		{
			this.arAccountRef.SetFullName(value);
		}

		/// <summary>
		/// Goes through AmountField.SetText, which stores the string as given. Unlike
		/// Vendor.SetCreditLimit, no ParseAmount padding or validation is applied, so "5" stays
		/// "5".
		/// </summary>
		public void SetAmount(string value)
		{
			this.amount.SetText(value);
		}

		public void SetBilledDate(string value)
		{
			this.billedDate.AssignValue(value);
		}

		public void SetClassId(string value)
		{
			this.classRef.SetListId(value);
		}

		public void SetClassName(string value)
		{
			this.classRef.SetFullName(value);
		}

		public void SetDescription(string value)
		{
			this.description.AssignValue(value);
		}

		public void SetDueDate(string value)
		{
			this.dueDate.AssignValue(value);
		}

		public void SetItemId(string value)
		{
			this.itemRef.SetListId(value);
		}

		public void SetItemName(string value)
		{
			this.itemRef.SetFullName(value);
		}

		/// <summary>
		/// AssignRate is the RateField counterpart to the AssignValue used by the text and date
		/// setters.
		/// </summary>
		public void SetQuantity(string value)
		{
			this.quantity.AssignRate(value);
		}

		public void SetRate(string value)
		{
			this.rate.SetText(value);
		}

		public void SetRefNumber(string value)
		{
			this.refNumber.AssignValue(value);
		}

		public void SetTransactionDate(string value)
		{
			this.transactionDate.AssignValue(value);
		}
	}

	/// <summary>
	/// Stores an amount as text. amountText is the current value returned by GetText and
	/// GetFormattedValue, and initialText keeps the constructor's value so that IsEmpty can compare
	/// against it.
	/// </summary>
	internal class AmountField : QbField
	{
		protected internal string amountText;

		protected internal string initialText;

		internal AmountField()
		{
		}

		/// <summary>
		/// Both strings start as initialValue. Right after construction the two texts are equal, so
		/// IsEmpty returns false.
		/// </summary>
		internal AmountField(object owner, string initialValue, string name, string tag, int requirement, int level, int includeMode) : base(owner, name, tag, requirement, level, includeMode)
		{
			this.amountText = initialValue;
			this.initialText = initialValue;
		}

		/// <summary>
		/// Routes through the virtual SetValue, which stores the raw string with no validation or
		/// padding.
		/// </summary>
		internal void SetText(string value)
		{
			this.SetValue(value);
		}

		/// <summary>
		/// Checks that value holds digits, at most one '.', an optional leading '-' and an optional
		/// trailing '%', then pads it to at least two decimal places. Examples: "7" gives "7.00",
		/// "12.5" gives "12.50", "3." gives "3.00", "10%" gives "10.00%", and "1.234" stays
		/// unchanged. A null or empty value leaves the text empty.
		/// </summary>
		internal void ParseAmount(string value)
		{
			// Both this call and the clearing below run before validation. A rejected value such
			// as "1,000" therefore leaves amountText empty and the field marked included when
			// QbStatus 106 is thrown.
			base.SetIncluded(true);
			this.amountText = "";
			bool condition = value != null && value.Length != 0;
			if (condition)
			{
				int dotIndex = -1;
				bool isPercent = false;
				// A leading '-' is skipped by starting the scan at index 1. A '-' anywhere else
				// fails the digit test and throws.
				int i = (value[0] == '-') ? 1 : 0;
				while (i < value.Length)
				{
					char c = value[i];
					condition = (c == '.');
					if (condition)
					{
						// A second '.' throws, so "1.2.3" is rejected when the scan reaches index
						// 3.
						condition = (dotIndex != -1);
						if (condition)
						{
							throw new QbStatus(106, "Failure to parse " + value + " as dollar amount.");
						}
						dotIndex = i;
					}
					else
					{
						condition = (c < '0' || c > '9');
						if (condition)
						{
							// A non-digit is accepted only if it is '%' in the last position. "5%"
							// passes, while "%5" or "5%%" throws QbStatus 106.
							condition = (c != '%' || i != value.Length - 1);
							if (condition)
							{
								throw new QbStatus(106, "Failure to parse " + value + " as dollar amount.");
							}
							isPercent = true;
						}
					}
					i++;
				}
				base.SetIncluded(true);
				this.amountText = value;
				condition = isPercent;
				if (condition)
				{
					// The '%' is removed before the decimal checks, so the lengths compared below
					// count digits only. dotIndex still lines up because the '%' was the last
					// character.
					this.amountText = this.amountText.Substring(0, this.amountText.Length - 1);
				}
				// With no dot, ".00" is appended. With a dot as the last character, "00" is
				// appended. With one digit after the dot, "0" is appended. Two or more decimals
				// are left alone. For "1.5%", dotIndex is 1, the stripped text "1.5" has length 3,
				// and 1 == 3 - 2 gives "1.50".
				condition = (dotIndex == -1);
				if (condition)
				{
					this.amountText += ".00";
				}
				else
				{
					condition = (dotIndex == this.amountText.Length - 1);
					if (condition)
					{
						this.amountText += "00";
					}
					else
					{
						condition = (dotIndex == this.amountText.Length - 2);
						if (condition)
						{
							this.amountText += "0";
						}
					}
				}
				condition = isPercent;
				if (condition)
				{
					// Restores the '%' after padding, so "1.5%" ends up as "1.50%".
					this.amountText += "%";
				}
			}
		}

		internal override void SetValue(string value)
		{
			this.amountText = value;
		}

		/// <summary>
		/// BuildXml emits this text unchanged between the tags.
		/// </summary>
		internal override string GetFormattedValue()
		{
			return this.amountText;
		}

		internal string GetText()
		{
			return this.amountText;
		}

		/// <summary>
		/// Returns true when the current text differs from the text given at construction. For
		/// example, an initial "" with the text now "5.00" gives true, while unchanged text gives
		/// false.
		/// </summary>
		internal override bool IsEmpty()
		{
			return !this.amountText.Equals(this.initialText);
		}

		/// <summary>
		/// Wraps the formatted value in an opening and a closing tag. If GetTagName() returns
		/// "Amount" and the text is "12.50", the result is &lt;Amount&gt;12.50&lt;/Amount&gt;.
		/// </summary>
		internal override string BuildXml()
		{
			return string.Concat(new string[]
			{
				"<",
				GetTagName(),
				">",
				GetFormattedValue(),
				"</",
				GetTagName(),
				">"
			});
		}
	}

	/// <summary>
	/// An AmountField whose IsEmpty also depends on the owning object. TimeTrackingTransaction uses
	/// it for its rate.
	/// </summary>
	internal sealed class ConditionalAmountField : AmountField
	{
		internal ConditionalAmountField(object owner, string initialValue, string name, string tag, int requirement, int level, int includeMode) : base(owner, initialValue, name, tag, requirement, level, includeMode)
		{
		}

		/// <summary>
		/// Returns true only when the owner has an authentication ticket and the base comparison
		/// also returns true. Without a ticket, &amp;&amp; short-circuits and the base check is not
		/// evaluated.
		/// </summary>
		internal override bool IsEmpty()
		{
			return ((QbField)this).GetOwner().HasAuthenticationTicket() && base.IsEmpty();
		}
	}

	/// <summary>
	/// A time tracking entry with 16 fields. Its billable status is kept both as an EnumField and
	/// as the two flags isBillable and isBilled, and SetBillableStatus keeps them in step.
	/// ThrowSpecialUsageError decides the customer and service item slots from isBillable.
	/// </summary>
	internal sealed class TimeTrackingTransaction : TransactionOperation
	{
		internal TextField txnId;

		internal TextField timeCreated;

		internal TextField timeModified;

		internal TextField editSequence;

		internal DateField transactionDate;

		internal ReferenceField employeeRef;

		internal ReferenceField customerRef;

		internal ReferenceField serviceItemRef;

		internal HoursField duration;

		internal ReferenceField classRef;

		internal ReferenceField payrollItemRef;

		internal TextField notes;

		internal BoolField isBillable;

		internal BoolField isBilled;

		internal ConditionalAmountField rate;

		internal EnumField billableStatus;

		/// <summary>
		/// Builds its closing text from ObjectName, giving
		/// "&lt;/TxnID&gt;&lt;/TimeTrackingQueryRq&gt;".
		/// </summary>
		internal override string GetCloseTag()
		{
			return "</TxnID></" + this.ObjectName() + "QueryRq>";
		}

		internal override string ObjectName()
		{
			return "TimeTracking";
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
		/// FieldCount is set to 16 up front and the slots are filled by explicit index. Slots 6 and
		/// 7 (customerRef and serviceItemRef, both built with requirement 3) are the ones
		/// ThrowSpecialUsageError handles, so moving these fields means updating that switch.
		/// </summary>
		protected internal override void ResetState()
		{
			base.Fields = new QbField[16];
			base.FieldCount = 16;
			this.txnId = new TextField(this, "", "Id", "TxnID", 2, 0, 0);
			this.timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 0, 16);
			this.transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 0, 1, 2);
			this.employeeRef = new ReferenceField(this, "", "Employee", "EntityRef", 0, 0, 2);
			this.customerRef = new ReferenceField(this, "", "Customer", "CustomerRef", 3, 1, 2);
			this.serviceItemRef = new ReferenceField(this, "", "ServiceItem", "ItemServiceRef", 3, 1, 2);
			this.rate = new ConditionalAmountField(this, "", "Rate", "Rate", 1, 2, 2);
			this.duration = new HoursField(this, 0, "Duration", "Duration", 0, 0, 2);
			this.classRef = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			this.payrollItemRef = new ReferenceField(this, "", "PayrollWageItem", "PayrollItemWageRef", 1, 1, 2);
			this.notes = new TextField(this, "", "Notes", "Notes", 1, 1, 2, 4095);
			this.isBillable = new BoolField(this, 0, "IsBillable", "IsBillable", 1, 1, 2);
			this.isBilled = new BoolField(this, 0, "IsBilled", "IsBilled", 2, 1, 0);
			this.billableStatus = new EnumField(this, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			// billableStatus starts out excluded and is switched on by IncludeAndSet in
			// SetBillableStatus.
			this.billableStatus.SetIncluded(false);
			// These names map to the numbers 1 to 3 that SetBillableStatus branches on and that
			// GetBillableStatus returns.
			this.billableStatus.SetValueName("Billable", 1);
			this.billableStatus.SetValueName("NotBillable", 2);
			this.billableStatus.SetValueName("HasBeenBilled", 3);
			this.billableStatus.SetRequiredVersion("6.0");
			this.isBillable.SetMinVersion("5.0");
			this.isBilled.SetMinVersion("5.0");
			base.Fields[0] = this.txnId;
			base.Fields[1] = this.timeCreated;
			base.Fields[2] = this.timeModified;
			base.Fields[3] = this.editSequence;
			base.Fields[4] = this.transactionDate;
			base.Fields[5] = this.employeeRef;
			base.Fields[6] = this.customerRef;
			base.Fields[7] = this.serviceItemRef;
			base.Fields[8] = this.rate;
			base.Fields[9] = this.duration;
			base.Fields[10] = this.classRef;
			base.Fields[11] = this.payrollItemRef;
			base.Fields[12] = this.notes;
			base.Fields[13] = this.billableStatus;
			base.Fields[14] = this.isBillable;
			base.Fields[15] = this.isBilled;
		}

		/// <summary>
		/// ResetState runs before Events is assigned, the reverse of the other constructors in this
		/// file. All fields exist once it returns.
		/// </summary>
		public TimeTrackingTransaction(object eventSink, object context) : base(context)
		{
			this.ResetState();
			if (eventSink is IDataReceiver)
			{
				base.Events = (IDataReceiver)eventSink;
			}
		}

		public void SetTransactionDate(string value)
		{
			this.transactionDate.AssignValue(value);
		}

		public void SetEmployeeId(string value)
		{
			this.employeeRef.SetListId(value);
		}

		public void SetEmployeeName(string value)
		{
			this.employeeRef.SetFullName(value);
		}

		public void SetCustomerId(string value)
		{
			this.customerRef.SetListId(value);
		}

		public void SetCustomerName(string value)
		{
			this.customerRef.SetFullName(value);
		}

		public void SetServiceItemId(string value)
		{
			this.serviceItemRef.SetListId(value);
		}

		public void SetServiceItemName(string value)
		{
			this.serviceItemRef.SetFullName(value);
		}

		public void SetPayrollItemId(string value)
		{
			this.payrollItemRef.SetListId(value);
		}

		public void SetPayrollItemName(string value)
		{
			this.payrollItemRef.SetFullName(value);
		}

		/// <summary>
		/// Passes the string to HoursField.SetValue, and GetDuration reads it back through GetText.
		/// </summary>
		public void SetDuration(string value)
		{
			this.duration.SetValue(value);
		}

		public void SetNotes(string value)
		{
			this.notes.AssignValue(value);
		}

		public string GetTxnId()
		{
			return this.txnId.GetText();
		}

		public string GetTransactionDate()
		{
			return this.transactionDate.GetText();
		}

		public string GetEmployeeName()
		{
			return this.employeeRef.GetFullName();
		}

		public string GetEmployeeId()
		{
			return this.employeeRef.GetListId();
		}

		public string GetCustomerName()
		{
			return this.customerRef.GetFullName();
		}

		public string GetServiceItemName()
		{
			return this.serviceItemRef.GetFullName();
		}

		public string GetServiceItemId()
		{
			return this.serviceItemRef.GetListId();
		}

		public string GetPayrollItemName()
		{
			return this.payrollItemRef.GetFullName();
		}

		public string GetPayrollItemId()
		{
			return this.payrollItemRef.GetListId();
		}

		public string GetCustomerId()
		{
			return this.customerRef.GetListId();
		}

		public string GetDuration()
		{
			return this.duration.GetText();
		}

		public string GetNotes()
		{
			return this.notes.GetText();
		}

		/// <summary>
		/// Returns the EnumField number, which is 0 at reset and otherwise whatever
		/// SetBillableStatus last stored.
		/// </summary>
		public int GetBillableStatus()
		{
			return this.billableStatus.GetNumber();
		}

		/// <summary>
		/// For slots 6 and 7 it returns 0 when isBillable's state is 1 and 1 otherwise. After
		/// SetBillableStatus(1) both slots give 0, and after SetBillableStatus(2) both give 1. Any
		/// other slot throws QbStatus 904.
		/// </summary>
		protected internal override int ThrowSpecialUsageError(int fieldIndex, int usage)
		{
			switch (fieldIndex)
			{
				case 6:
					return (this.isBillable.GetState() == 1) ? 0 : 1;
				case 7:
					return (this.isBillable.GetState() == 1) ? 0 : 1;
				default:
					throw new QbStatus(904, "Internal error: Unknown usage for field " + fieldIndex);
			}
		}

		/// <summary>
		/// Modifying requires version 6.0, the same version billableStatus requires. Below that,
		/// QbStatus 752 is thrown.
		/// </summary>
		protected internal override void ThrowUpdateUnsupported()
		{
			if (!base.IsVersionSupported("6.0"))
			{
				throw new QbStatus(752, "QBXMLVersion must be 6.0 or higher to modify Time Tracking transactions.");
			}
		}

		/// <summary>
		/// Includes and stores the status, clears both flags to 0, then sets one flag per status. 1
		/// sets isBillable to 1, 2 sets isBillable to 2, and 3 sets isBilled to 1. Any other number
		/// is still stored in billableStatus but leaves both flags at 0.
		/// </summary>
		public void SetBillableStatus(int status)
		{
			this.billableStatus.IncludeAndSet(status);
			this.isBillable.SetState(0);
			this.isBilled.SetState(0);
			bool matched = status == 1;
			if (matched)
			{
				this.isBillable.SetState(1);
			}
			matched = (status == 2);
			if (matched)
			{
				this.isBillable.SetState(2);
			}
			matched = (status == 3);
			if (matched)
			{
				this.isBilled.SetState(1);
			}
		}
	}

	/// <summary>
	/// A vendor list record with 38 field slots plus a ContactFieldGroup that is not in Fields. It
	/// is reached through the -1 index hooks and through GetContactName and SetContactName.
	/// GetOrSetField adds named settings for the prefill account list and the contact lists.
	/// </summary>
	internal sealed class Vendor : ListQueryBase
	{
		internal ContactFieldGroup contactName;

		internal TextField listId;

		internal TextField timeCreated;

		internal TextField timeModified;

		internal TextField editSequence;

		internal TextField vendorName;

		internal BoolField2 isActive;

		internal TextField companyName;

		internal TextField salutation;

		internal TextField firstName;

		internal TextField middleName;

		internal TextField lastName;

		internal AddressBlock vendorAddress;

		internal AddressBlock shipAddress;

		internal TextField phone;

		internal TextField altPhone;

		internal TextField fax;

		internal TextField email;

		internal TextField cc;

		internal TextField contact;

		internal TextField altContact;

		internal AdditionalContactRefList additionalContactRefs;

		internal ContactsRetList contactsRet;

		internal TextField nameOnCheck;

		internal TextField accountNumber;

		internal TextField notes;

		internal ReferenceField vendorTypeRef;

		internal ReferenceField termsRef;

		internal AmountField creditLimit;

		internal TaxIdField taxIdentity;

		internal BoolField2 isEligibleFor1099;

		internal AmountField balance;

		internal AmountField openBalance;

		internal DateField openBalanceDate;

		internal ReferenceField billingRateRef;

		internal TextField externalGuid;

		internal TextField salesTaxCountry;

		internal LineItemList2 prefillAccountRefs;

		internal ReferenceField currencyRef;

		internal override string ObjectName()
		{
			return "Vendor";
		}

		/// <summary>
		/// All 38 slots 0 to 37 are filled. notes goes into slot 24 out of written order, between
		/// accountNumber at 23 and vendorTypeRef at 25. Slots 11 (vendorAddress) and 28
		/// (taxIdentity), the two fields built with requirement 3, are the cases handled by
		/// ThrowSpecialUsageError.
		/// </summary>
		protected internal override void ResetState()
		{
			base.Fields = new QbField[38];
			base.FieldCount = 38;
			this.listId = new TextField(this, "", "Id", "ListID", 2, 0, 2);
			this.timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			this.vendorName = new TextField(this, "", "VendorName", "Name", 0, 1, 2, 41);
			this.isActive = new BoolField2(this, true, "IsActive", "IsActive", 1, 1, 2);
			this.companyName = new TextField(this, "", "CompanyName", "CompanyName", 1, 1, 2, 41);
			this.salutation = new TextField(this, "", "Salutation", "Salutation", 1, 1, 2, 15);
			this.firstName = new TextField(this, "", "FirstName", "FirstName", 1, 1, 2, 25);
			this.middleName = new TextField(this, "", "MiddleInitial", "MiddleName", 1, 1, 2, 5);
			this.lastName = new TextField(this, "", "LastName", "LastName", 1, 1, 2, 25);
			this.vendorAddress = new AddressBlock(this, "", "Address", "VendorAddress", 3, 1, 2);
			this.shipAddress = new AddressBlock(this, "", "Address", "ShipAddress", 1, 1, 2);
			this.phone = new TextField(this, "", "Phone", "Phone", 1, 1, 2, 21);
			this.altPhone = new TextField(this, "", "AltPhone", "AltPhone", 1, 1, 2, 21);
			this.fax = new TextField(this, "", "Fax", "Fax", 1, 1, 2, 21);
			this.email = new TextField(this, "", "Email", "Email", 1, 1, 2, 99);
			this.cc = new TextField(this, "", "Cc", "Cc", 1, 1, 2, 99);
			this.contact = new TextField(this, "", "SeparateContact", "Contact", 1, 1, 2, 41);
			this.altContact = new TextField(this, "", "AltContactName", "AltContact", 1, 1, 2, 41);
			this.additionalContactRefs = new AdditionalContactRefList(this, "AdditionalContactRef", "", "AdditionalContactRef", "", 1, 1, 2);
			this.contactsRet = new ContactsRetList(this, "ContactsRet", "", "ContactsRet", "", 1, 1, 2);
			this.nameOnCheck = new TextField(this, "", "NameOnCheck", "NameOnCheck", 1, 1, 2, 41);
			this.accountNumber = new TextField(this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 99);
			this.vendorTypeRef = new ReferenceField(this, "", "VendorType", "VendorTypeRef", 1, 1, 2);
			this.termsRef = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			this.creditLimit = new AmountField(this, "", "CreditLimit", "CreditLimit", 1, 1, 2);
			this.taxIdentity = new TaxIdField(this, "", "TaxIdentity", "VendorTaxIdent", 3, 1, 2);
			this.isEligibleFor1099 = new BoolField2(this, false, "EligibleFor1099", "IsVendorEligibleFor1099", 1, 1, 2);
			this.balance = new AmountField(this, "", "Balance", "Balance", 2, 2, 2);
			this.openBalance = new AmountField(this, "", "OpeningBalance", "OpenBalance", 1, 2, 2);
			this.openBalanceDate = new DateField(this, "", "OpeningBalanceDate", "OpenBalanceDate", 1, 2, 2);
			this.notes = new TextField(this, "", "Notes", "Notes", 1, 1, 2);
			// The group wraps five fields that are already registered. It has to be built after
			// them, because it takes the field objects themselves.
			this.contactName = new ContactFieldGroup(this.contact, this.salutation, this.firstName, this.middleName, this.lastName);
			this.billingRateRef = new ReferenceField(this, "", "BillingRate", "BillingRateRef", 1, 1, 2);
			this.externalGuid = new TextField(this, "", "ExternalGUID", "ExternalGUID", 1, 1, 2);
			this.salesTaxCountry = new TextField(this, "", "SalesTaxCountry", "SalesTaxCountry", 1, 1, 2);
			this.prefillAccountRefs = new LineItemList2(this, "PrefillAccount", "", "", "PrefillAccountRef", "PrefillAccountRef", 1, 1, 2);
			this.currencyRef = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
			this.billingRateRef.SetRequiredVersion("6.0");
			this.salesTaxCountry.SetRequiredVersion("6.0");
			this.externalGuid.SetRequiredVersion("8.0");
			this.prefillAccountRefs.SetRequiredVersion("8.0");
			this.currencyRef.SetRequiredVersion("8.0");
			this.isActive.SetOptionalVersion("3.0");
			this.vendorTypeRef.SetOptionalVersion("3.0");
			this.termsRef.SetOptionalVersion("3.0");
			this.creditLimit.SetOptionalVersion("3.0");
			this.taxIdentity.SetOptionalVersion("3.0");
			this.isEligibleFor1099.SetOptionalVersion("3.0");
			// Passes an alternate tag string to the 1099 flag field; the field keeps its own tag
			// as well.
			this.isEligibleFor1099.SetIncludeMode("IsVendorEligibleForT4A");
			((QbField)this.shipAddress).SetRequiredVersion("11.0");
			this.cc.SetRequiredVersion("12.0");
			this.additionalContactRefs.SetRequiredVersion("12.0");
			this.additionalContactRefs.SetOptionalVersion("12.0");
			this.contactsRet.SetRequiredVersion("13.0");
			this.contactsRet.SetOptionalVersion("13.0");
			this.notes.Flag();
			this.contact.Flag();
			this.altContact.Flag();
			this.isActive.Flag();
			this.vendorTypeRef.Flag();
			this.creditLimit.Flag();
			this.billingRateRef.Flag();
			this.externalGuid.Flag();
			this.salesTaxCountry.Flag();
			this.prefillAccountRefs.Flag();
			this.currencyRef.Flag();
			base.Fields[0] = this.listId;
			base.Fields[1] = this.timeCreated;
			base.Fields[2] = this.timeModified;
			base.Fields[3] = this.editSequence;
			base.Fields[4] = this.vendorName;
			base.Fields[5] = this.isActive;
			base.Fields[6] = this.companyName;
			base.Fields[7] = this.salutation;
			base.Fields[8] = this.firstName;
			base.Fields[9] = this.middleName;
			base.Fields[10] = this.lastName;
			base.Fields[11] = this.vendorAddress;
			base.Fields[12] = this.shipAddress;
			base.Fields[13] = this.phone;
			base.Fields[14] = this.altPhone;
			base.Fields[15] = this.fax;
			base.Fields[16] = this.email;
			base.Fields[17] = this.cc;
			base.Fields[18] = this.contact;
			base.Fields[19] = this.altContact;
			base.Fields[20] = this.additionalContactRefs;
			base.Fields[21] = this.contactsRet;
			base.Fields[22] = this.nameOnCheck;
			base.Fields[23] = this.accountNumber;
			base.Fields[25] = this.vendorTypeRef;
			base.Fields[26] = this.termsRef;
			base.Fields[27] = this.creditLimit;
			base.Fields[28] = this.taxIdentity;
			base.Fields[29] = this.isEligibleFor1099;
			base.Fields[30] = this.balance;
			base.Fields[31] = this.openBalance;
			base.Fields[32] = this.openBalanceDate;
			base.Fields[24] = this.notes;
			base.Fields[33] = this.billingRateRef;
			base.Fields[34] = this.externalGuid;
			base.Fields[35] = this.salesTaxCountry;
			base.Fields[36] = this.prefillAccountRefs;
			base.Fields[37] = this.currencyRef;
		}

		public Vendor(object eventSink, object context) : base(context)
		{
			if (eventSink is IDataReceiver)
			{
				base.Events = (IDataReceiver)eventSink;
			}
			this.ResetState();
		}

		public string GetListId()
		{
			return this.listId.GetText();
		}

		public string GetVendorName()
		{
			return this.vendorName.GetText();
		}

		public bool IsActive()
		{
			return this.isActive.GetFlag();
		}

		public string GetCompanyName()
		{
			return this.companyName.GetText();
		}

		public string GetContactName()
		{
			return this.contactName.BuildFullValue();
		}

		public string GetAltContactName()
		{
			return this.altContact.GetText();
		}

		public string GetNameOnCheck()
		{
			return this.nameOnCheck.GetText();
		}

		public string GetVendorAddress()
		{
			return this.vendorAddress.GetAddressXml();
		}

		public string GetShipAddress()
		{
			return this.shipAddress.GetAddressXml();
		}

		public string GetPhone()
		{
			return this.phone.GetText();
		}

		public string GetAltPhone()
		{
			return this.altPhone.GetText();
		}

		public string GetFax()
		{
			return this.fax.GetText();
		}

		public string GetEmail()
		{
			return this.email.GetText();
		}

		public string GetBalance()
		{
			return this.balance.GetText();
		}

		public string GetTaxIdentity()
		{
			return this.taxIdentity.GetText();
		}

		public bool IsEligibleFor1099()
		{
			return this.isEligibleFor1099.GetFlag();
		}

		public string GetAccountNumber()
		{
			return this.accountNumber.GetText();
		}

		public string GetCreditLimit()
		{
			return this.creditLimit.GetText();
		}

		public string GetVendorTypeName()
		{
			return this.vendorTypeRef.GetFullName();
		}

		public string GetVendorTypeId()
		{
			return this.vendorTypeRef.GetListId();
		}

		public string GetTermsName()
		{
			return this.termsRef.GetFullName();
		}

		public string GetTermsId()
		{
			return this.termsRef.GetListId();
		}

		public string GetNotes()
		{
			return this.notes.GetText();
		}

		public int GetAdditionalContactRefCount()
		{
			return this.additionalContactRefs.Count();
		}

		public string GetAdditionalContactName(int index)
		{
			return this.additionalContactRefs.GetContactName(index);
		}

		public string GetAdditionalContactValue(int index)
		{
			return this.additionalContactRefs.GetContactValue(index);
		}

		public int GetContactsRetCount()
		{
			return this.contactsRet.Count();
		}

		public string GetContactsRet(int index)
		{
			return this.contactsRet.GetText(index);
		}

		public void SetVendorName(string value)
		{
			this.vendorName.AssignValue(value);
		}

		public void SetActive(bool value)
		{
			this.isActive.SetFlag(value);
		}

		public void SetCompanyName(string value)
		{
			this.companyName.AssignValue(value);
		}

		/// <summary>
		/// Hands the whole value to the ContactFieldGroup built over contact, salutation,
		/// firstName, middleName and lastName. GetContactName reads it back through BuildFullValue
		/// on that same group.
		/// </summary>
		public void SetContactName(string value)
		{
			this.contactName.ClearAndParse(value);
		}

		public void SetAltContactName(string value)
		{
			this.altContact.AssignValue(value);
		}

		public void SetNameOnCheck(string value)
		{
			this.nameOnCheck.AssignValue(value);
		}

		public void SetVendorAddress(string value)
		{
			this.vendorAddress.SetAddress(value);
		}

		public void SetShipAddress(string value)
		{
			this.shipAddress.SetAddress(value);
		}

		public void SetPhone(string value)
		{
			this.phone.AssignValue(value);
		}

		public void SetAltPhone(string value)
		{
			this.altPhone.AssignValue(value);
		}

		public void SetFax(string value)
		{
			this.fax.AssignValue(value);
		}

		public void SetEmail(string value)
		{
			this.email.AssignValue(value);
		}

		public void SetTaxIdentity(string value)
		{
			this.taxIdentity.AssignValue(value);
		}

		public void SetEligibleFor1099(bool value)
		{
			this.isEligibleFor1099.SetFlag(value);
		}

		public void SetAccountNumber(string value)
		{
			this.accountNumber.AssignValue(value);
		}

		/// <summary>
		/// Unlike the text setters, this one goes through ParseAmount. "1500" is stored as
		/// "1500.00", and "1,500" throws QbStatus 106 after clearing the previous limit.
		/// </summary>
		public void SetCreditLimit(string value)
		{
			this.creditLimit.ParseAmount(value);
		}

		public void SetVendorTypeId(string value)
		{
			this.vendorTypeRef.SetListId(value);
		}

		public void SetVendorTypeName(string value)
		{
			this.vendorTypeRef.SetFullName(value);
		}

		public void SetTermsId(string value)
		{
			this.termsRef.SetListId(value);
		}

		public void SetTermsName(string value)
		{
			this.termsRef.SetFullName(value);
		}

		public void SetNotes(string value)
		{
			this.notes.AssignValue(value);
		}

		/// <summary>
		/// Resize is what allows later index-based sets; GetOrSetField refuses indexes at or beyond
		/// the current count.
		/// </summary>
		public void SetAdditionalContactRefCount(int count)
		{
			this.additionalContactRefs.Resize(count);
		}

		public void SetAdditionalContactName(int index, string value)
		{
			this.additionalContactRefs.SetContactName(index, value);
		}

		public void SetAdditionalContactValue(int index, string value)
		{
			this.additionalContactRefs.SetContactValue(index, value);
		}

		public void SetContactsRetCount(int count)
		{
			this.contactsRet.Resize(count);
		}

		public void SetContactsRet(int index, string value)
		{
			this.contactsRet.SetText(index, value);
		}

		/// <summary>
		/// Throws QbStatus 109 when the 1099 flag is set, the vendor address is not complete, and
		/// the version is at least 7.9. The mode argument is not consulted.
		/// </summary>
		protected internal override void OnBeforeBuild(int mode)
		{
			if (this.isEligibleFor1099.GetFlag() && !this.vendorAddress.IsComplete() && base.IsQbxmlVersionAtLeast("7.9"))
			{
				throw new QbStatus(109);
			}
		}

		/// <summary>
		/// For slot 11 (vendorAddress) it returns 0 when the 1099 flag is set, otherwise 1. For
		/// slot 28 (taxIdentity) it returns 0 only when the flag is set and IsQbposMode() is true.
		/// Any other slot throws QbStatus 904.
		/// </summary>
		protected internal override int ThrowSpecialUsageError(int fieldIndex, int usage)
		{
			switch (fieldIndex)
			{
			case 11:
				return this.isEligibleFor1099.GetFlag() ? 0 : 1;
			case 28:
				if (this.isEligibleFor1099.GetFlag() && base.IsQbposMode())
				{
					return 0;
				}
				return 1;
			default:
				throw new QbStatus(904, "Internal error: Unknown usage for field " + fieldIndex);
			}
		}

		/// <summary>
		/// Index -1 stands for the contact name group, and the value is passed to its
		/// SetLevelAndId. Any other index throws QbStatus 902.
		/// </summary>
		protected internal override void ThrowInvalidFieldIndex(int fieldIndex, int value)
		{
			if (fieldIndex != -1)
			{
				throw new QbStatus(902, "Invalid field index " + fieldIndex);
			}
			this.contactName.SetLevelAndId(value);
		}

		/// <summary>
		/// Mirrors ThrowInvalidFieldIndex: -1 gives "ContactName" and every other index gives
		/// "Unknown".
		/// </summary>
		protected internal override string InvalidFieldName(int fieldIndex)
		{
			if (fieldIndex != -1)
			{
				return "Unknown";
			}
			return "ContactName";
		}

		/// <summary>
		/// The prefill list is emptied with EnsureCount(0) before parsing, and the list fields are
		/// parsed before the base class handles the rest of the response.
		/// </summary>
		protected internal override void OnParsed(QbXmlRequest response)
		{
			this.prefillAccountRefs.EnsureCount(0);
			this.prefillAccountRefs.ParseLines(response);
			this.additionalContactRefs.ParseLines(response);
			this.contactsRet.ParseLines(response);
			base.OnParsed(response);
		}

		/// <summary>
		/// Tests each setting name in turn with setting.G. In each branch, Q() chooses between
		/// returning the getter's result as a string and applying the value from F(), A() or M(),
		/// in which case "" is returned. Names that match no branch go to base.GetOrSetField.
		/// </summary>
		protected internal override string GetOrSetField(ConnectorSettings setting)
		{
			// The setter path leaves this if without returning and reaches the final return "".
			if (setting.G("ShipAddress"))
			{
				if (!setting.Q())
				{
					this.SetShipAddress(setting.F());
				}
				else
				{
					return this.GetShipAddress();
				}
			}
			else if (setting.G("PrefillAccountCount"))
			{
				if (setting.Q())
				{
					return "" + this.prefillAccountRefs.Count();
				}
				// The count setting goes through EnsureCount with the integer from setting.A().
				this.prefillAccountRefs.EnsureCount(setting.A());
				return "";
			}
			else if (setting.G("PrefillAccountId"))
			{
				int index = setting.U();
				if (setting.Q())
				{
					return this.prefillAccountRefs.GetValue(index);
				}
				this.prefillAccountRefs.SetName(index, setting.F());
				return "";
			}
			else if (setting.G("PrefillAccountName"))
			{
				int index = setting.U();
				if (setting.Q())
				{
					return this.prefillAccountRefs.GetName(index);
				}
				this.prefillAccountRefs.SetValue(index, setting.F());
				return "";
			}
			else if (setting.G("AdditionalContactRefCount"))
			{
				if (setting.Q())
				{
					return "" + this.GetAdditionalContactRefCount();
				}
				this.SetAdditionalContactRefCount(setting.A());
				return "";
			}
			else if (setting.G("AdditionalContactRefContactName"))
			{
				int index = setting.U();
				// An index outside 0 to count - 1 returns "" and writes nothing, for both get and
				// set. For example, with a count of 2, index 2 is ignored.
				// SetAdditionalContactRefCount has to come first.
				if (index < 0 || index >= this.GetAdditionalContactRefCount())
				{
					return "";
				}
				if (setting.Q())
				{
					return this.GetAdditionalContactName(index);
				}
				this.SetAdditionalContactName(index, setting.F());
				return "";
			}
			else if (setting.G("AdditionalContactRefContactValue"))
			{
				int index = setting.U();
				if (index < 0 || index >= this.GetAdditionalContactRefCount())
				{
					return "";
				}
				if (setting.Q())
				{
					return this.GetAdditionalContactValue(index);
				}
				this.SetAdditionalContactValue(index, setting.F());
				return "";
			}
			else if (setting.G("ContactsRetCount"))
			{
				if (setting.Q())
				{
					return "" + this.GetContactsRetCount();
				}
				this.SetContactsRetCount(setting.A());
				return "";
			}
			else if (setting.G("ContactsRetAggregate"))
			{
				int index = setting.U();
				// The same bounds rule as the additional contact branches, checked against
				// GetContactsRetCount.
				if (index < 0 || index >= this.GetContactsRetCount())
				{
					return "";
				}
				if (setting.Q())
				{
					return this.GetContactsRet(index);
				}
				this.SetContactsRet(index, setting.F());
				return "";
			}
			else
			{
				if (setting.G("SendContactsRet"))
				{
					if (setting.Q())
					{
						// Concatenating a bool with "" gives "True" or "False".
						return "" + this.contactsRet.IsIncluded();
					}
					this.contactsRet.SetIncluded(setting.M());
					return "";
				}
				return base.GetOrSetField(setting);
			}
			// Reached only after the ShipAddress setter path, since every other branch returns.
			return "";
		}
	}

	/// <summary>
	/// Starts from the shared VendorTransaction fields and then replaces Fields with its own
	/// 23-slot layout. GetParentIndex gives 16 (ExpenseLines) and GetLineIndex gives 18
	/// (ItemLines), so these values and the slot assignments must change together.
	/// </summary>
	internal sealed class VendorCredit : VendorTransaction
	{
		internal override string ObjectName()
		{
			return "VendorCredit";
		}

		internal override int GetParentIndex()
		{
			return 16;
		}

		internal override int GetLineIndex()
		{
			return 18;
		}

		protected internal override void ResetState()
		{
			// base.ResetState runs first so that the inherited field objects exist before this
			// method reads them. Its Fields array is then discarded and replaced.
			base.ResetState();
			base.Fields = new QbField[23];
			base.FieldCount = 23;
			// Replaces the inherited Amount with one tagged CreditAmount, which is placed in slot
			// 8.
			this.Amount = new AmountField(this, "", "Amount", "CreditAmount", 2, 2, 0);
			base.LinkedTxns = new TextElementList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.IsTaxIncluded.SetRequiredVersion("8.0");
			this.SalesTaxCodeRef.SetRequiredVersion("8.0");
			this.ExchangeRate.SetRequiredVersion("8.0");
			base.Fields[0] = base.TxnId;
			base.Fields[1] = this.TimeCreated;
			base.Fields[2] = this.TimeModified;
			base.Fields[3] = this.EditSequence;
			base.Fields[4] = this.TransactionNumber;
			base.Fields[5] = this.VendorRef;
			base.Fields[6] = this.APAccountRef;
			base.Fields[7] = base.TxnDate;
			base.Fields[8] = this.Amount;
			base.Fields[9] = this.CurrencyRef;
			base.Fields[10] = this.RefNumber;
			base.Fields[11] = this.Memo;
			base.Fields[12] = this.IsTaxIncluded;
			base.Fields[13] = this.SalesTaxCodeRef;
			base.Fields[14] = this.ExchangeRate;
			base.Fields[15] = this.ClearExpenseLines;
			base.Fields[16] = this.ExpenseLines;
			base.Fields[17] = this.ClearItemLines;
			base.Fields[18] = this.ItemLines;
			base.Fields[19] = base.LinkedTxns;
			base.Fields[20] = base.Total;
			base.Fields[21] = this.Balance;
			base.Fields[22] = this.ExchangeRateText;
		}

		public VendorCredit(object eventSink, object context) : base(context)
		{
			if (eventSink is IDataReceiver)
			{
				base.Events = (IDataReceiver)eventSink;
			}
			this.ResetState();
		}

		/// <summary>
		/// Throws QbStatus 999 when each of ItemLines and ExpenseLines has null lines or an L() of
		/// 0, unless mode is 1. Otherwise the request is built by the base class.
		/// </summary>
		protected internal override string BuildRequestBody(int mode)
		{
			if ((this.ItemLines.GetLines() == null || this.ItemLines.GetLines().L() == 0) && (this.ExpenseLines.GetLines() == null || this.ExpenseLines.GetLines().L() == 0) && mode != 1)
			{
				throw new QbStatus(999, "You must include Items or Expenses in a Vendor Credit.");
			}
			return base.BuildRequestBody(mode);
		}

		public NativeList GetLinkedTransactions()
		{
			return base.LinkedTxns.GetLines();
		}

		protected internal override void ThrowUpdateUnsupported()
		{
			if (!base.IsVersionSupported("8.0"))
			{
				throw new QbStatus(752, "QBXMLVersion must be 8.0 or higher to modify Vendor Credits.");
			}
		}
	}

	/// <summary>
	/// A fixed 10-slot word buffer. Add writes at Count but increments Count only while it is below
	/// 9, so after nine words every further word overwrites Items[9] and Count stays 9.
	/// </summary>
	internal sealed class WordList
	{
		public string[] Items;

		public int Count;

		internal WordList()
		{
			this.Items = new string[10];
			this.Count = 0;
		}

		internal void Add(string word)
		{
			this.Items[this.Count] = word;
			if (this.Count < 9)
			{
				this.Count++;
			}
		}

		/// <summary>
		/// Joins Items[first] through Items[last] inclusive with single spaces. With Items a, b, c,
		/// Join(0, 2) gives "a b c". If first &gt;= last, only Items[first] is returned. An index
		/// above 9 throws IndexOutOfRangeException from the array.
		/// </summary>
		internal string Join(int first, int last)
		{
			string text = this.Items[first];
			while (first < last)
			{
				first++;
				text = text + " " + this.Items[first];
			}
			return text;
		}
	}

	/// <summary>
	/// Carries no message or data, so only its type carries meaning to whoever catches it.
	/// </summary>
	internal sealed class ParseStopException : Exception
	{
		public ParseStopException()
		{
		}
	}
}
