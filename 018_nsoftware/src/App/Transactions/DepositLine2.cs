/*
 * Models one deposit line as fifteen child fields: read-only transaction type and ID, entity,
 * account, payment method, class and amount, payment-transaction links, and override copies of
 * memo, check number and class. The setters for memo, check number and class write both the plain
 * field and its override twin. SetValue copies the parsed plain values into the twins, so each
 * pair stays equal unless an override is set separately. BuildChildren hands serialization to the
 * base class when a payment transaction ID is present.
 */
namespace App.Transactions {
/// <summary>
/// The <code>DepositLine</code> component represents a deposit line.
///
/// </summary>
internal sealed class DepositLine2 : AddModField, System.ICloneable {
	public DepositLine2() {
		this.Initialize("DepositLine", 1, 1, 2);
	}

	/// <summary>
	/// Does the same setup as the parameterless constructor, then loads the given value through the
	/// overridden SetValue, which also seeds the override fields.
	/// </summary>
	public DepositLine2(string d) {
		this.Initialize("DepositLine", 1, 1, 2);
		SetValue(d);
	}

	public object Clone() {
		return MemberwiseClone();
	}

	/// <summary>
	/// The tag base differs from the DepositLine name passed to Initialize.
	/// </summary>
	public override string GetTagBase() {
		return "DepositLineRet";
	}

	protected internal override void InitFields() {
		txnType = new TextField((object) null, "", "TxnType", "TxnType", 2, 2, 0);
		txnId = new TextField((object) null, "", "Id", "TxnID", 2, 2, 0);
		DateField = new TextField((object) null, "", "LineId", "TxnLineID", 2, 0, 0);
		paymentTxnId = new TextField((object) null, "", "PaymentTxnID", "PaymentTxnID", 3, 3, 2);
		paymentTxnLineId = new TextField((object) null, "", "PaymentTxnLineID", "PaymentTxnLineID", 3, 3, 2);
		overrideMemo = new TextField((object) null, "", "OverrideMemo", "OverrideMemo", 3, 3, 1);
		overrideCheckNumber = new TextField((object) null, "", "OverrideCheckNumber", "OverrideCheckNumber", 3, 3, 1);
		overrideClassRef = new ReferenceField(null, "", "OverrideClassRef", "OverrideClassRef", 3, 3, 1);
		entity = new ReferenceField(null, "", "Entity", "EntityRef", 1, 1, 2);
		account = new ReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
		memo = new TextField((object) null, "", "Memo", "Memo", 1, 1, 2);
		checkNumber = new TextField((object) null, "", "CheckNumber", "CheckNumber", 1, 1, 2);
		paymentMethod = new ReferenceField(null, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
		classRef = new ReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
		amount = new AmountField((object) null, "", "Amount", "Amount", 1, 1, 2);
		// Slots are filled by post-increment, so ChildCount ends at 15, matching the array size.
		// The override fields are placed last even though they are created earlier.
		ChildCount = 0;
		Children = new QbField[15];
		Children[ChildCount++] = txnType;
		Children[ChildCount++] = txnId;
		Children[ChildCount++] = DateField;
		Children[ChildCount++] = paymentTxnId;
		Children[ChildCount++] = paymentTxnLineId;
		Children[ChildCount++] = entity;
		Children[ChildCount++] = account;
		Children[ChildCount++] = memo;
		Children[ChildCount++] = checkNumber;
		Children[ChildCount++] = paymentMethod;
		Children[ChildCount++] = classRef;
		Children[ChildCount++] = amount;
		Children[ChildCount++] = overrideMemo;
		Children[ChildCount++] = overrideCheckNumber;
		Children[ChildCount++] = overrideClassRef;
	}

	/// <summary>
	/// When a PaymentTxnID is present, the base class builds every child as usual.
	/// </summary>
	protected override internal string BuildChildren() {
		string d;
		bool l = paymentTxnId.IsEmpty();
		if(!l)
			return base.BuildChildren();
		d = "";
		d += paymentTxnId.BuildXml();
		l = !paymentTxnLineId.IsEmpty();
		if(!l)
			d += paymentTxnLineId.BuildXml();
		l = !overrideMemo.IsEmpty();
		if(!l)
			d += overrideMemo.BuildXml();
		l = !overrideCheckNumber.IsEmpty();
		if(!l)
			d += overrideCheckNumber.BuildXml();
		l = !overrideClassRef.IsEmpty();
		if(!l)
			d += overrideClassRef.BuildXml();
		return d;
	}

	internal override void SetValue(string d) {
		// Once the base class has parsed the value, the override fields are seeded from the parsed
		// memo, check number and class.
		base.SetValue(d);
		overrideMemo.SetValue(memo.GetText());
		overrideCheckNumber.SetValue(checkNumber.GetText());
		// The class override takes the formatted reference value rather than only the list ID or
		// the full name.
		overrideClassRef.SetValue(classRef.GetFormattedValue());
	}

	public void SetEntityId(string d) {
		entity.SetListId(d);
	}

	public void SetEntityName(string d) {
		entity.SetFullName(d);
	}

	public void SetAccountId(string d) {
		account.SetListId(d);
	}

	public void SetAccountName(string d) {
		account.SetFullName(d);
	}

	public void SetMemo(string d) {
		// Memo, check number and class each write their override twin too, which keeps both fields
		// in step.
		memo.AssignValue(d);
		overrideMemo.AssignValue(d);
	}

	public void SetCheckNumber(string d) {
		checkNumber.AssignValue(d);
		overrideCheckNumber.AssignValue(d);
	}

	public void SetPaymentMethodId(string d) {
		paymentMethod.SetListId(d);
	}

	public void SetPaymentMethodName(string d) {
		paymentMethod.SetFullName(d);
	}

	public void SetClassId(string d) {
		classRef.SetListId(d);
		overrideClassRef.SetListId(d);
	}

	public void SetClassName(string d) {
		classRef.SetFullName(d);
		overrideClassRef.SetFullName(d);
	}

	public void SetAmount(string d) {
		// Uses ParseAmount rather than AssignValue, so the text goes through the amount field's
		// own parsing.
		amount.ParseAmount(d);
	}

	public void SetPaymentTxnId(string d) {
		paymentTxnId.AssignValue(d);
	}

	public void SetPaymentTxnLineId(string d) {
		paymentTxnLineId.AssignValue(d);
	}

	/// <summary>
	/// Transaction type and ID have getters only; no setter in this class writes them.
	/// </summary>
	public string GetTxnType() {
		return txnType.GetText();
	}

	public string GetTxnId() {
		return txnId.GetText();
	}

	public string GetEntityId() {
		return entity.GetListId();
	}

	public string GetEntityName() {
		return entity.GetFullName();
	}

	public string GetAccountId() {
		return account.GetListId();
	}

	public string GetAccountName() {
		return account.GetFullName();
	}

	public string GetMemo() {
		return memo.GetText();
	}

	public string GetCheckNumber() {
		return checkNumber.GetText();
	}

	public string GetPaymentMethodId() {
		return paymentMethod.GetListId();
	}

	public string GetPaymentMethodName() {
		return paymentMethod.GetFullName();
	}

	public string GetClassId() {
		return classRef.GetListId();
	}

	public string GetClassName() {
		return classRef.GetFullName();
	}

	public string GetAmount() {
		return amount.GetText();
	}

	public string GetPaymentTxnId() {
		return paymentTxnId.GetText();
	}

	public string GetPaymentTxnLineId() {
		return paymentTxnLineId.GetText();
	}

	private TextField txnType;

	private TextField txnId;

	private TextField paymentTxnId;

	private TextField paymentTxnLineId;

	private TextField memo;

	private TextField checkNumber;

	private TextField overrideMemo;

	private TextField overrideCheckNumber;

	private ReferenceField entity;

	private ReferenceField account;

	private ReferenceField paymentMethod;

	private ReferenceField classRef;

	private ReferenceField overrideClassRef;

	private AmountField amount;
}
}
