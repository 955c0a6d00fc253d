using System;

namespace App.Transactions
{
	internal sealed class IntPair
	{
		public int First;
		public int Second;

		public IntPair(int first, int second)
		{
			First = first;
			Second = second;
		}
	}

	/// <summary>
	/// This class is the representation of the
	/// CreditCardInfo object in QBXML.
	/// </summary>
	internal sealed class CreditCardInfo : ValueField, System.ICloneable
	{
		private TextField cardNumberField;
		private IntField expirationMonthField;
		private IntField expirationYearField;
		private TextField nameOnCardField;
		private TextField addressField;
		private TextField postalCodeField;

		/// <summary>
		/// Simple constructor, to be used if the user wants to just set each
		/// field manually, or through another constructor.
		/// </summary>
		public CreditCardInfo()
		{
			// The card fields are created through InitFields, which Initialize is expected to
			// call. The setters used below depend on those fields existing.
			this.Initialize("CreditCardInfo", 1, 1, 2);
		}


		/// <summary>
		/// A convenience constructor, allowing the user to set all the commonly-set
		/// fields of the object.
		/// </summary>
		/// <param name="creditCardNumber"> The number on the card. </param>
		/// <param name="expirationMonth"> The month the card expires. </param>
		/// <param name="expirationYear"> The year the card expires. </param>
		public CreditCardInfo(string creditCardNumber, int expirationMonth, int expirationYear) : this(creditCardNumber, expirationMonth, expirationYear, "", "")
		{
		}

		/// <summary>
		/// A convenience constructor, allowing the user to set all the commonly-set
		/// fields of the object.
		/// </summary>
		/// <param name="creditCardNumber"> The number on the card. </param>
		/// <param name="expirationMonth"> The month the card expires. </param>
		/// <param name="expirationYear"> The year the card expires. </param>
		/// <param name="creditCardAddress"> The buyer's address. </param>
		/// <param name="creditCardPostalCode"> The buyer's postal code. </param>
		public CreditCardInfo(string creditCardNumber, int expirationMonth, int expirationYear, string creditCardAddress, string creditCardPostalCode)
		{
			this.Initialize("CreditCardInfo", 1, 1, 2);
			SetCardNumber(creditCardNumber);
			SetExpirationMonth(expirationMonth);
			SetExpirationYear(expirationYear);
			SetAddress(creditCardAddress);
			SetPostalCode(creditCardPostalCode);
		}

		/// <summary>
		/// This allows you to clone the CreditCardInfo, so that you are
		/// passed an memberwise copy of itself.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// This method is for internal use, and should never be called.
		/// </summary>
		protected internal override void InitFields()
		{
			cardNumberField = new TextField(null, "", "CreditCardNumber", "CreditCardNumber", 1, 1, 2);
			expirationMonthField = new IntField(null, 0, "ExpirationMonth", "ExpirationMonth", 1, 1, 2);
			expirationYearField = new IntField(null, 0, "ExpirationYear", "ExpirationYear", 1, 1, 2);
			nameOnCardField = new TextField(null, "", "NameOnCard", "NameOnCard", 1, 1, 2);
			addressField = new TextField(null, "", "CreditCardAddress", "CreditCardAddress", 1, 1, 2);
			postalCodeField = new TextField(null, "", "CreditCardPostalCode", "CreditCardPostalCode", 1, 1, 2);
			// The child order fixes the element order in which the card fields are written.
			this.Children = new QbField[6];
			ChildCount = 6;
			this.Children[0] = cardNumberField;
			this.Children[1] = expirationMonthField;
			this.Children[2] = expirationYearField;
			this.Children[3] = nameOnCardField;
			this.Children[4] = addressField;
			this.Children[5] = postalCodeField;
			base.SetRequiredVersion("3.0");
			base.Flag();
		}

		/// <summary>
		/// Returns the credit card address
		/// </summary>
		/// <returns> The address. </returns>
		public string GetAddress()
		{
			return addressField.GetText();
		}

		/// <summary>
		/// Returns the expiration month
		/// </summary>
		/// <returns> The month the card expires. </returns>
		public int GetExpirationMonth()
		{
			return expirationMonthField.GetNumber();
		}

		/// <summary>
		/// Returns the expiration year
		/// </summary>
		/// <returns> The year of expiration. </returns>
		public int GetExpirationYear()
		{
			return expirationYearField.GetNumber();
		}

		/// <summary>
		/// Returns the name on the card
		/// </summary>
		/// <returns> The name. </returns>
		public string GetNameOnCard()
		{
			return nameOnCardField.GetText();
		}

		/// <summary>
		/// Returns the credit card number
		/// </summary>
		/// <returns> The card number. </returns>
		public string GetCardNumber()
		{
			return cardNumberField.GetText();
		}

		/// <summary>
		/// Returns the postal code
		/// </summary>
		/// <returns> The postal code for the billing address. </returns>
		public string GetPostalCode()
		{
			return postalCodeField.GetText();
		}

		/// <summary>
		/// Mutator for creditCardAddress.
		/// </summary>
		public void SetAddress(string value)
		{
			addressField.AssignValue(value);
		}

		/// <summary>
		/// Mutator for expirationMonth.  
		/// </summary>
		public void SetExpirationMonth(int value)
		{
			expirationMonthField.IncludeAndSet(value);
		}

		/// <summary>
		/// Mutator for expirationYear.
		/// </summary>
		public void SetExpirationYear(int value)
		{
			expirationYearField.IncludeAndSet(value);
		}

		/// <summary>
		/// Mutator for nameOnCard.
		/// </summary>
		public void SetNameOnCard(string value)
		{
			nameOnCardField.AssignValue(value);
		}

		/// <summary>
		/// Mutator for The credit card number.
		/// </summary>
		public void SetCardNumber(string value)
		{
			cardNumberField.AssignValue(value);
		}

		/// <summary>
		/// Mutator for creditCardPostalCode.
		/// </summary>
		public void SetPostalCode(string value)
		{
			postalCodeField.AssignValue(value);
		}
	}

	/// <summary>
	/// This class queries for all simple named lists that derive from the NameBase QBXML type,
	/// wherein the ListId field is used to identify the object.
	/// </summary>
	internal sealed class ListRecord : ListQueryBase
	{
		private TextField listIdField;
		private TextField timeCreatedField;
		private TextField timeModifiedField;
		private TextField editSequenceField;
		private TextField nameField;
		private TextField fullNameField;
		private BoolField2 isActiveField;
		private IntField sublevelField;
		private ReferenceField parentField;
		private BoolField2 isTaxableField;
		private TextField descriptionField;
		private ReferenceField salesRepEntityField;
		private TextField initialField;
		private TextField wageTypeField;
		private ReferenceField expenseAccountField;
		private IntField dueDayField;
		private IntField dueNextMonthDaysField;
		private IntField discountDayField;
		private RateField discountPercentField;
		private int listType = 0;

		public ListRecord(object listener, object connection) : base(connection)
		{
			if (listener is IDataReceiver)
				Events = (IDataReceiver)listener;
			ResetState();
		}

		protected internal override void ResetState()
		{
			// The array size must match the 19 fields added below; adding a field means growing
			// the array.
			Fields = new QbField[19];
			listIdField = new TextField(this, "", "Id", "ListID", 2, 0, 2);
			timeCreatedField = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			timeModifiedField = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			editSequenceField = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2);
			nameField = new TextField(this, "", "Name", "Name", 0, 2, 2);
			fullNameField = new TextField(this, "", "FullName", "FullName", 2, 2, 0);
			isActiveField = new BoolField2(this, true, "IsActive", "IsActive", 1, 1, 2);
			parentField = new ReferenceField(this, "", "Parent", "ParentRef", 2, 2, 2);
			sublevelField = new IntField(this, 0, "Sublevel", "Sublevel", 2, 2, 0);
			isTaxableField = new BoolField2(this, false, "IsTaxable", "IsTaxable", 2, 2, 2);
			descriptionField = new TextField(this, "", "Description", "Desc", 2, 2, 2);
			salesRepEntityField = new ReferenceField(this, "", "SalesRepEntity", "SalesRepEntityRef", 2, 1, 2);
			initialField = new TextField(this, "", "Initial", "Initial", 2, 1, 2);
			wageTypeField = new TextField(this, "", "WageType", "WageType", 2, 2, 2);
			expenseAccountField = new ReferenceField(this, "", "ExpenseAccount", "ExpenseAccountRef", 2, 2, 2);
			dueNextMonthDaysField = new IntField(this, 0, "DueNextMonthDays", "DueNextMonthDays", 2, 2, 2);
			discountPercentField = new RateField(this, "", "DiscountPercent", "DiscountPct", 2, 2, 2);
			// -1 is the default due day. The element names are given real values only in
			// GetMessageSetId for the terms list types.
			dueDayField = new IntField(this, -1, "DueDay ", "not set yet", 2, 2, 2);
			discountDayField = new IntField(this, 0, "DiscountDay", "not set yet", 2, 2, 2);
			FieldCount = 0;
			Fields[FieldCount++] = listIdField;
			Fields[FieldCount++] = timeCreatedField;
			Fields[FieldCount++] = timeModifiedField;
			Fields[FieldCount++] = editSequenceField;
			Fields[FieldCount++] = nameField;
			Fields[FieldCount++] = fullNameField;
			Fields[FieldCount++] = initialField;
			Fields[FieldCount++] = isActiveField;
			Fields[FieldCount++] = parentField;
			Fields[FieldCount++] = wageTypeField;
			Fields[FieldCount++] = expenseAccountField;
			Fields[FieldCount++] = isTaxableField;
			Fields[FieldCount++] = descriptionField;
			Fields[FieldCount++] = salesRepEntityField;
			Fields[FieldCount++] = sublevelField;
			Fields[FieldCount++] = dueDayField;
			Fields[FieldCount++] = dueNextMonthDaysField;
			Fields[FieldCount++] = discountDayField;
			Fields[FieldCount++] = discountPercentField;
		}

		// Adjusts which fields are used for the current list type.
		internal void GetMessageSetId()
		{
			// Sets every list-specific field back to its baseline mode first, so settings left
			// over from a previous list type never carry over. The switch below then enables only
			// the fields for the current type.
			nameField.ReturnMode = 0;
			initialField.ReturnMode = 2;
			parentField.ReturnMode = 2;
			isTaxableField.ReturnMode = 2;
			descriptionField.ReturnMode = 2;
			salesRepEntityField.ReturnMode = 2;
			wageTypeField.ReturnMode = 2;
			expenseAccountField.ReturnMode = 2;
			dueDayField.ReturnMode = 2;
			dueNextMonthDaysField.ReturnMode = 2;
			discountDayField.ReturnMode = 2;
			discountPercentField.ReturnMode = 2;
			nameField.DefaultMode = 1;
			initialField.DefaultMode = 2;
			parentField.DefaultMode = 2;
			isTaxableField.DefaultMode = 2;
			descriptionField.DefaultMode = 2;
			salesRepEntityField.DefaultMode = 2;
			wageTypeField.DefaultMode = 2;
			expenseAccountField.DefaultMode = 2;

			switch (GetListType()) {
				case 1:
				case 2:
				case 3:
				case 9:
					parentField.ReturnMode = 1;
					break;
				case 5:
					wageTypeField.ReturnMode = 0;
					expenseAccountField.ReturnMode = 0;
					break;
				case 6:
					isTaxableField.ReturnMode = 0;
					descriptionField.ReturnMode = 1;
					break;
				// SalesRep records use Initial instead of Name, so the name field is turned off
				// and Initial plus the sales rep entity are used.
				case 8:
					nameField.ReturnMode = 2;
					initialField.ReturnMode = 0;
					salesRepEntityField.ReturnMode = 0;
					nameField.DefaultMode = 2;
					initialField.DefaultMode = 1;
					salesRepEntityField.DefaultMode = 1;
					break;
				case 10:
					descriptionField.ReturnMode = 1;
					descriptionField.DefaultMode = 1;
					break;
				// Date-driven and standard terms share the due-day and discount-day fields but
				// send them under different element names. Those names are set here because the
				// constructor leaves them as "not set yet".
				case 12:
					dueDayField.ReturnMode = 0;
					dueNextMonthDaysField.ReturnMode = 1;
					discountDayField.ReturnMode = 1;
					discountPercentField.ReturnMode = 1;
					dueDayField.SetName("DayOfMonthDue");
					discountDayField.SetName("DiscountDayOfMonth");
					break;
				case 11:
					dueDayField.ReturnMode = 0;
					discountDayField.ReturnMode = 1;
					discountPercentField.ReturnMode = 1;
					dueDayField.SetName("StdDueDays");
					discountDayField.SetName("StdDiscountDays");
					break;
			}
		}

		/// <summary>
		/// Using this property it is possible to recieve the type of simple
		/// named list to use.
		/// </summary>
		/// <value> The type of the list </value>
		public int GetListType()
		{
			return listType;
		}

		/// <summary>
		/// This property is used to get the QBXML-defined salesRepEntityRef utilized solely by SalesReps.
		/// </summary>
		public string GetSalesRepName()
		{
			return salesRepEntityField.GetFullName();
		}

		/// <summary>
		/// This property may only be used to get the salesRepEntityRef, as FullName
		/// is a read-only field. This field is used when referring to QuickBooks Desktop SalesRep.
		/// </summary>
		public string GetSalesRepListId()
		{
			return salesRepEntityField.GetListId();
		}

		/// <summary>
		/// Wheteher or not the object is taxable.
		/// </summary>
		public bool GetIsTaxable()
		{
			return isTaxableField.GetFlag();
		}

		/// <summary>
		/// The QuickBooks Desktop description of the SalesTaxCode.
		/// </summary>
		public string GetDescription()
		{
			return descriptionField.GetText();
		}

		/// <summary>
		/// The Payroll wage type for the item.
		/// </summary>
		public string GetWageType()
		{
			return wageTypeField.GetText();
		}

		/// <summary>
		/// This property is used to get the QBXML-defined accountRef utilized solely by PayrollItemWages.
		/// </summary>
		public string GetExpenseAccountFullName()
		{
			return expenseAccountField.GetFullName();
		}

		/// <summary>
		/// This property may only be used to get the ExpenseAccount.FullName,
		/// as FullName is a read-only field. This field is used when referring
		/// to QuickBooks Desktop PayrollItemWage.
		/// </summary>
		public string GetExpenseAccountListId()
		{
			return expenseAccountField.GetListId();
		}

		/// <summary>
		/// This property may only be used to get the QBXML DiscountPercent in the
		/// terms lists.
		/// </summary>
		public string GetDiscountPercent()
		{
			return discountPercentField.GetRate();
		}

		/// <summary>
		/// This property may only be used to get the QBXML DueDay in the
		/// terms lists.
		/// </summary>
		public int GetDueDay()
		{
			return dueDayField.GetNumber();
		}

		/// <summary>
		/// This property may only be used to get the QBXML DiscountDay in the
		/// terms lists.
		/// </summary>
		public int GetDiscountDay()
		{
			return discountDayField.GetNumber();
		}

		/// <summary>
		/// Mutator for isActive.
		/// </summary>
		public void SetIsActive(bool value)
		{
			isActiveField.IncludeAndSet(value);
		}

		/// <summary>
		/// Mutator for parentFullName.
		/// </summary>
		public void SetParentListId(string value)
		{
			parentField.SetListId(value);
		}

		/// <summary>
		/// Mutator for parentListID.
		/// </summary>
		public void SetParentFullName(string value)
		{
			parentField.SetFullName(value);
		}

		/// <summary>
		/// Mutator for name.  Sets both the Name and the Initial element, since
		///  SalesRep QBXML only includes the Initial element.
		/// </summary>
		public void SetDisplayName(string value)
		{
			// Writes both fields, so the name reads back the same whether or not the list type is
			// SalesRep.
			initialField.AssignValue(value);
			nameField.AssignValue(value);
		}

		/// <summary>
		/// Mutator for salesRepEntityListID.
		/// </summary>
		public void SetSalesRepName(string value)
		{
			salesRepEntityField.SetFullName(value);
		}

		/// <summary>
		/// Mutator for salesRepEntityFullName.
		/// </summary>
		public void SetSalesRepListId(string value)
		{
			salesRepEntityField.SetListId(value);
		}

		/// <summary>
		/// Mutator for isTaxed.
		/// </summary>
		public void SetIsTaxable(bool value)
		{
			isTaxableField.IncludeAndSet(value);
		}

		/// <summary>
		/// Mutator for description.
		/// </summary>
		public void SetDescription(string value)
		{
			descriptionField.AssignValue(value);
		}

		/// <summary>
		/// Mutator for WageType.
		/// </summary>
		public void SetWageType(string value)
		{
			wageTypeField.AssignValue(value);
		}

		/// <summary>
		/// Mutator for AccountFullName.
		/// </summary>
		public void SetExpenseAccountListId(string value)
		{
			expenseAccountField.SetListId(value);
		}

		/// <summary>
		/// Mutator for AccountListId.
		/// </summary>
		public void SetExpenseAccountFullName(string value)
		{
			expenseAccountField.SetFullName(value);
		}

		/// <summary>
		/// Using this property it is possible to set the type of simple named list to use.
		/// </summary>
		/// <param name="type"> The type of the list </param>
		public void SetListType(int type)
		{
			// Accepts only 0 through 12, the same range ResolveListTypeName maps to names;
			// anything outside throws status 104 and leaves the current list type unchanged.
			if (!(type < 0 ? false : type < 13))
				throw new QbStatus(104, "Illegal value for ListType.");
			listType = type;
		}

		/// <summary>
		/// Mutator for QBXML DueDay in the
		/// terms lists.
		/// </summary>
		public void SetDueDay(int value)
		{
			dueDayField.IncludeAndSet(value);
		}

		/// <summary>
		/// Mutator for DiscoundDay in the
		/// terms lists.
		/// </summary>
		public void SetDiscountDay(int value)
		{
			discountDayField.IncludeAndSet(value);
		}

		/// <summary>
		/// Mutator for QBXML DiscountPercent in the
		/// terms lists.
		/// </summary>
		public void SetDiscountPercent(string value)
		{
			discountPercentField.AssignRate(value);
		}

		/// <summary>
		/// Accessor for IDFieldName.
		/// </summary>
		public string GetListId()
		{
			return listIdField.GetText();
		}

		/// <summary>
		/// Accessor for isActive.
		/// </summary>
		public bool GetIsActive()
		{
			return isActiveField.GetFlag();
		}

		/// <summary>
		/// Accessor for parentListID.
		/// </summary>
		public string GetParentListId()
		{
			return parentField.GetListId();
		}

		/// <summary>
		/// Accessor for parentFullName.
		/// </summary>
		public string GetParentFullName()
		{
			return parentField.GetFullName();
		}

		/// <summary>
		/// Accessor for name.
		/// </summary>
		public string GetDisplayName()
		{
			// For the SalesRep type (8) the display name comes from the Initial field, matching
			// how SetDisplayName writes both fields.
			if (GetListType() == 8)
				return initialField.GetText();
			else
				return nameField.GetText();
		}

		internal override string ObjectName()
		{
			return this.ResolveListTypeName(GetListType());
		}

		// Used to convert between tag name and numbers for switch statement
		internal string ResolveListTypeName(int type)
		{
			switch (type) {
				case 0:
					return "ERROR: Not Set";
				case 1:
					return "Class";
				case 2:
					return "CustomerType";
				case 3:
					return "JobType";
				case 4:
					return "PaymentMethod";
				case 5:
					return "PayrollItemWage";
				case 6:
					return "SalesTaxCode";
				case 7:
					return "ShipMethod";
				case 8:
					return "SalesRep";
				case 9:
					return "VendorType";
				case 10:
					return "Vehicle";
				case 11:
					return "StandardTerms";
				case 12:
					return "DateDrivenTerms";
				default:
					return "ERROR: Not Set";
			}
		}

		protected internal override bool IsOwnElement(string elementName)
		{
			int i = 1;
			for (; i <= 13; i++) {
				if (elementName.Equals(this.ResolveListTypeName(i))) {
					SetListType(i);
					return true;
				}
			}

			return false;
		}

		protected internal override string BuildRequestBody(int mode)
		{
			GetMessageSetId();

			// The list type must be set before the request is built, and PayrollItemWage (type 5)
			// needs version 2.0. The same checks are repeated in SendGet and BuildGetByName.
			if (this.GetListType() == 0)
				throw new QbStatus(999, "You must set the ListType before attempting this transaction.");
			if (this.GetListType() == 5 && !this.IsVersionSupported("2.0"))
				throw new QbStatus(752, "QBXMLVersion must be 2.0 or greater to add a PayrollItemWage.");

			return base.BuildRequestBody(mode);
		}

		public override void SendGet(string id)
		{
			if (this.GetListType() == 0)
				throw new QbStatus(999, "You must set the ListType before attempting this transaction.");
			if (this.GetListType() == 5 && !this.IsVersionSupported("2.0"))
				throw new QbStatus(752, "QBXMLVersion must be 2.0 or greater for PayrollItemWage.");

			base.SendGet(id);
		}

		public override void BuildGetByName(string name)
		{
			if (this.GetListType() == 0)
				throw new QbStatus(999, "You must set the ListType before attempting this transaction.");
			if (this.GetListType() == 5 && !this.IsVersionSupported("2.0"))
				throw new QbStatus(752, "QBXMLVersion must be 2.0 or greater for PayrollItemWage.");

			base.BuildGetByName(name);
		}

		protected internal override void ThrowUpdateUnsupported()
		{
			GetMessageSetId();

			// Updates are allowed only for SalesRep (8) and Vehicle (10), and they also need
			// version 3.0.
			if (this.GetListType() != 8 && this.GetListType() != 10)
				throw new QbStatus(999, "Updates only supported for the SalesRep and Vehicle ListTypes.");
			if (!IsVersionSupported("3.0"))
				throw new QbStatus(752, "QBXMLVersion must be 3.0 or higher to modify SalesReps.");
		}

		public override void ProcessResponseXml(string xml)
		{
			base.ResetResponse();

			// Figure out what kind of list this is so we can set the value for us.
			if (xml.IndexOf("<" + this.GetRootElementName() + ">") != -1)
				xml = ExtractReturnedObject(xml, 0);

			QbXmlRequest pr = new QbXmlRequest();
			string key = "";

			// If the response cannot be parsed to find its root element, it falls back to the base
			// parsing and skips list type detection.
			try {
				pr.t(true);
				pr.U(xml);
				pr.he("/");
				key = pr.sq();
			} catch (NativeException) {
				base.ProcessResponseXml(xml);
				return;
			}

			// Strips the trailing "Ret" so the element name matches a list type name, for example
			// "SalesTaxCodeRet" becomes "SalesTaxCode".
			int i = key.LastIndexOf("Ret");
			if (i != -1)
				key = TextUtility.s(key, 0, i);

			// Resets to 0 first, so an element that matches no known list type leaves the object
			// in the "not set" state. Later calls then throw status 999.
			this.SetListType(0);
			for (i = 0; i < 13; i++)
			{
				if (key.Equals(this.ResolveListTypeName(i)))
					this.SetListType(i);
			}

			// Field modes depend on the list type, so they must be recomputed after the type is
			// detected and before ParseText reads the fields.
			this.GetMessageSetId();

			this.ResponseXml = xml;

			if (!xml.Equals(""))
				ParseText(xml, false);
		}

		internal override string GetCloseTag()
		{
			return "</ListID></" + ObjectName() + "QueryRq>";
		}

		internal override string EndFullNameQuery()
		{
			return "</FullName></" + ObjectName() + "QueryRq>";
		}

		public override void ResetResponse()
		{
			// Clearing the response also clears the list type, so the next response must state its
			// type again.
			this.SetListType(0);

			base.ResetResponse();
		}
	}

	/// <summary>
	/// This class sends generic or raw QBXML requests and parses the responses
	/// into element name/value parts.
	/// </summary>
	internal sealed class QueryRequest : QbRequestBase
	{
		private NativeList fieldNames;
		private NativeList fieldValues;
		private string objectName = "";
		private string objectType = "List";
		private NativeList results = new NativeList(); // 2d array storing data.

		/// <summary>
		/// If the setting is true, as it is by default, then the response from QBXML will be
		/// parsed for you.
		/// </summary>
		private bool parseResponse = true;

		/// <summary>
		/// If this is true, DO get all the line items when the object type is Txn.
		/// </summary>
		private bool includeLineItems = false;

		/// <summary>
		/// If this is true, DO get all the linked txns when the object type is Txn.
		/// </summary>
		private bool includeLinkedTxns = false;

		/// <summary>
		/// Raw QBXML which you can build up at any time to send as a request.
		/// </summary>
		internal XmlBuilder requestBuilder = new XmlBuilder();

		public QueryRequest(object listener, object connection) : base(connection)
		{
			if (listener is IDataReceiver)
				Events = (IDataReceiver)listener;
			ResetState();
		}

		/// <summary>
		/// Used for internal use.
		/// </summary>
		internal override string ObjectName()
		{
			return objectName;
		}

		/// <summary>
		/// Used for internal use.
		/// </summary>
		internal override string GetOpenTag()
		{
			return "<" + objectName + "QueryRq><" + objectType + "ID>";
		}

		/// <summary>
		/// Used for internal use.
		/// </summary>
		internal override string GetCloseTag()
		{
			// The IncludeLineItems and IncludeLinkedTxns flags are added only for the Txn object
			// type, after the ID element and before the closing tag.
			string empty = "</" + objectType + "ID>";
			if (objectType.Equals("Txn")) {
				if (includeLineItems)
					empty += "<IncludeLineItems>true</IncludeLineItems>";
				if (this.includeLinkedTxns)
					empty += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
			}
			return empty + "</" + objectName + "QueryRq>";
		}

		/// <summary>
		/// Used for internal use.
		/// </summary>
		internal string GetRequestXml()
		{
			return "<" + objectName + "QueryRq><FullName>";
		}

		/// <summary>
		/// Used for internal use.
		/// </summary>
		internal string BuildFullNameEnd()
		{
			return "</FullName>" + base.GetRequestXml() + "</" + objectName + "QueryRq>";
		}

		/// <summary>
		/// Used for internal use.
		/// </summary>
		internal override string QueryOpenTag()
		{
			return "<" + objectType + "DelRq><" + objectType + "DelType>" + objectName + "</" + objectType + "DelType>";
		}

		/// <summary>
		/// Used for internal use.
		/// </summary>
		internal override string QueryCloseTag()
		{
			return "</" + objectType + "DelRq>";
		}

		/// <summary>
		/// Returns the list of element name/value parts parsed from the response.
		/// </summary>
		public NativeList GetResults()
		{
			return results;
		}

		public string GetObjectName()
		{
			return objectName;
		}

		public void SetObjectName(string name)
		{
			objectName = name;
		}

		public string GetObjectType()
		{
			return objectType;
		}

		public void SetObjectType(string type)
		{
			objectType = type;
		}

		protected internal override void ResetState()
		{
			this.fieldNames = new NativeList();
			fieldValues = new NativeList();
			results = new NativeList();
		}

		public void AddResponseField(string name, string value)
		{
			this.fieldNames.Add(name);
			fieldValues.Add(value);
		}

		public string GetResponseValue(string name)
		{
			// A name that was never added returns an empty string instead of throwing.
			int index = this.fieldNames.IndexOf(name);
			if (index == -1)
				return "";
			else
				return (string)fieldValues.s(index);
		}

		public bool IsValidField(string name)
		{
			return Document.hN(name);
		}

		protected internal override void ParseText(string xml, bool strict)
		{
			try {
				results = new NativeList();
				Document.sP();
				Document.t(true);
				Document.Z(xml);
				Document.he("/[1]");
				NativeList elements = Document.W();
				// Elements with no children keep their text value; elements with children keep
				// their inner XML as the value.
				for (int i = 0; i < elements.L(); i++) {
					RequestMessage element = (RequestMessage)elements.i(i);
					string name = element.U();
					string value = "";
					if (element.h() == 0)
						value = element.L();
					else
						value = Document.U(element);
					this.fieldNames.h(name);
					fieldValues.h(value);
				}
				ParseResults();
			} catch (NativeException ex) {
				throw new QbStatus(901, "Error in XML Parser:" + ex.A(), xml);
			}
		}

		protected internal override string BuildRequest(int mode, string prefix, string suffix)
		{
			return BuildRequestMessage(mode) + prefix + BuildRequestBody(mode) + suffix + base.GetMessageFooter();
		}

		protected internal override string BuildRequestBody(int mode)
		{
			XmlBuilder builder = new XmlBuilder();
			for (int i = 0; i < this.fieldNames.L(); i++) {
				builder.H("<" + (string)this.fieldNames.s(i) + ">");
				builder.H((string)fieldValues.s(i));
				builder.H("</" + (string)this.fieldNames.s(i) + ">");
				// In mode 5, setting i to the count ends the loop, so only the first name/value
				// pair is written into the request body.
				if (mode == 5)
					i = this.fieldNames.L();
			}
			return builder.x();
		}

		/// <summary>
		/// Sends a request to retrieve the list element with the given full name.
		/// Only supported when the object type is List.
		/// </summary>
		/// <param name="fullName"> The name of the element to seek out. </param>
		public void IsVersionSupported(string fullName)
		{
			// A lookup by full name is only possible for List objects. Names made only of
			// whitespace are rejected after trimming.
			if (!objectType.Equals("List"))
				throw new QbStatus(451, "This method is only supported if objectType = List.");
			fullName = fullName.Trim();
			if (fullName.Equals(""))
				throw new QbStatus(110, "A full name must be specified to GetByName.");
			string request = BuildRequestMessage(3) + GetRequestXml() + fullName + BuildFullNameEnd() + base.GetMessageFooter();
			SendRequest(request, 3);
		}

		public string SendRawXML(string xml)
		{
			// An empty request is rejected before anything is sent. The response is parsed only
			// when the ParseResponse setting is true, which is the default.
			if (xml.Length == 0)
				throw new QbStatus(201, "You cannot send an empty request with the SendRawXML method.");
			this.ResponseXml = "";
			this.ResponseXml = SendRawRequest(xml, 0);
			if (this.parseResponse) {
				Document.sP();
				Document.t(true);
				Document.Z(this.ResponseXml);
				ParseResults();
			}
			return this.ResponseXml;
		}

		public override void ResetResponse()
		{
			results = new NativeList();
			requestBuilder = new XmlBuilder();
			Document.sP();
			base.ResetResponse();
		}

		/// <summary>
		/// Resets the Raw XML var. Used internally.
		/// </summary>
		public void ResetQueue()
		{
			requestBuilder = new XmlBuilder();
		}

		/// <summary>
		/// Takes a line of XML and appends it to the end of the class' internal buffer. This buffer is used when
		/// the class' send method is called in order to send that data as a request to QuickBooks.
		/// </summary>
		/// <param name="xml"> line of XML data, in QBXML format, that is appended to the string buffer that is sent as a request to QuickBooks. </param>
		public void AddRequestPart(string xml)
		{
			// Each part has its envelope removed before it is appended, so GetRootElementName can
			// wrap all parts in a single envelope.
			requestBuilder.H(StripEnvelope(xml));
		}

		/// <summary>
		/// This method sends the data that has been added to the class' internal XML data buffer to QuickBooks,
		/// parses the response and then clears the buffer.
		/// </summary>
		public void ProcessQueue()
		{
			this.ResponseXml = "";
			string request = GetRootElementName();
			RequestXml = request;
			// The request is sent and parsed only when RequestMode is 0. In every mode the buffer
			// is cleared afterward, so the queued parts are sent at most once.
			if (RequestMode == 0) {
				string response = SendRequest(request);
				ParseReturnedObject(response);
			}
			this.ResetQueue();
		}

		/// <summary>
		/// This method is used to build a complete XML request by wrapping it in the appropriate XML document.
		/// </summary>
		/// <returns> complete xml document ready for processing. </returns>
		internal string GetRootElementName()
		{
			return base.GetRequestXml() + requestBuilder.x() + base.GetMessageFooter();
		}

		private void ParseReturnedObject(string response)
		{
			NativeException error;
			try {
				Document.sP();
				Document.t(true);
				Document.Z(response);
			} catch (NativeException) {
				throw new QbStatus(901, "Internal error in XML Parser (ParseForReturnedObject)");
			}

			// The signon ticket response is checked only when a final session ticket is set; a
			// login error found there is thrown before the message set is read.
			if (!QboeFinalSessionTicket.Equals("")) {
				error = ParseLoginResponse(Document, -1, "/" + base.GetRootElementName() + "/SignonMsgsRs/SignonTicketRs");
				if (error != null)
					throw error;
			}

			try {
				Document.he("/" + base.GetRootElementName() + "/" + base.GetRootElementName() + "MsgsRs");
			} catch (NativeException) {
				throw new QbStatus(901, "Internal error in XML Parser (ParseForReturnedObject)");
			}

			// Any child named messageSetStatusCode is treated as a reused request id and rejected
			// with status 511 before any results are parsed.
			int count = Document.j();
			for (int i = 0; i < count; i++) {
				if (Document.f(i).Equals("messageSetStatusCode"))
					throw new QbStatus(511, "The QBRequestId has been used previously for another request. Please use a different Id.");
			}

			this.ParseResults(false);
		}

		/// <summary>
		/// This is used to determine the appropriate response object that
		/// corresponds to the raw request object.  It does so by converting the
		/// response element name to its object name.  If there
		/// is no respective response object it just returns the given name unmodified.
		/// </summary>
		/// <returns> The name of the given XML element. </returns>
		private string GetResponseObjectName(string name)
		{
			// Order matters. The prefix checks run before the suffix checks, so "ItemQueryRs" maps
			// to "Item" and never to "ItemQuery".
			if (name.StartsWith("Item"))
				name = "Item";
			else if (name.StartsWith("CreditCardCharge"))
				name = "CCCharge";
			else if (name.StartsWith("CreditCardCredit"))
				name = "CCCredit";
			else {
				// Simple named list types all map to the shared "QBLists" object name rather than
				// their own names.
				if (name.StartsWith("Class") || name.StartsWith("CustomerType") || name.StartsWith("JobType") || name.StartsWith("PaymentMethod") || name.StartsWith("PayrollItemWage") || name.StartsWith("SalesTaxCode") || name.StartsWith("ShipMethod") || name.StartsWith("SalesRep") || name.StartsWith("VendorType"))
					return "QBLists";
				if (name.StartsWith("BillToPay") || name.StartsWith("ItemAssembliesCanBuild") || name.StartsWith("ListDeleted") || name.StartsWith("ReceivePaymentToDeposit") || name.StartsWith("Preferences") || name.StartsWith("SalesTaxPaymentCheck") || name.StartsWith("TxnDeleted"))
					return "QBObject";
				// For example, "InvoiceQueryRs" becomes "Invoice". The AddRs and ModRs suffixes
				// are both 5 characters, and Ret is 3.
				if (name.EndsWith("QueryRs"))
					return TextUtility.s(name, 0, name.Length - "QueryRs".Length);
				if (name.EndsWith("AddRs") || name.EndsWith("ModRs"))
					return TextUtility.s(name, 0, name.Length - 5);
				if (name.EndsWith("Ret"))
					return TextUtility.s(name, 0, name.Length - 3);
			}
			return name;
		}

		private void ParseResults()
		{
			this.ParseResults(true);
		}

		/// <summary>
		/// This method is used to parse the response from QuickBooks. It stores each
		/// returned element as a name/value part in the results list.
		/// </summary>
		/// <exception cref="QbStatus"> If there is an error parsing the document, a "901" is thrown. </exception>
		private void ParseResults(bool raiseErrors)
		{
			results = new NativeList();
			string path = "/" + base.GetRootElementName() + "/" + base.GetRootElementName() + "MsgsRs/";
			// When the MsgsRs path is absent, the document is treated as a bare object. Only a
			// root element ending in "Ret" yields a part; otherwise results stay empty.
			if (!Document.hX(path)) {
				Document.he("/");
				if (Document.sq().EndsWith("Ret"))
					results.h(new ResponsePart(GetResponseObjectName(Document.sq()), Document.ss()));
			} else {
				NativeList elements = Document.W();
				for (int i = 0; i < elements.L(); i++) {
					RequestMessage element = (RequestMessage)elements.i(i);
					string name = GetResponseObjectName(element.U());
					string statusCode = Document.G(element, "statusCode");
					if (statusCode.Length == 0)
						throw new QbStatus(901, "Failure to parse error code");
					// Every character must be an ASCII digit, so int.Parse below never sees a
					// sign, spaces or an empty string. Very long digit runs could still overflow
					// int.
					for (int j = 0; j < statusCode.Length; j++) {
						if (statusCode[j] < '0' || statusCode[j] > '9')
							throw new QbStatus(901, "Failure to parse error code");
					}
					int code = int.Parse(statusCode);
					string message = Document.G(element, "statusMessage");
					NativeException error = CreateResponseException(code, message, -1);
					string body = Document.U(element);
					// Only a non-null error with a non-zero code counts as a failure. When errors
					// are not raised, the failing element is still stored, wrapped in the root and
					// MsgsRs envelope so it can be parsed later as a standalone response.
					if (error != null && error.G() != 0) {
						if (raiseErrors) {
							if (IsIgnoredWarning(code))
								this.RaiseWarning(code, error.A());
							else
								throw error;
						}
						body = "<" + base.GetRootElementName() + "><" + base.GetRootElementName() + "MsgsRs>" + Document.Q(element) + "</" + base.GetRootElementName() + "MsgsRs></" + base.GetRootElementName() + ">";
					}
					try {
						results.h(new ResponsePart(name, body));
					} catch (NativeException) {
						throw new QbStatus(901, "Internal error in XML Parser (ParseResults).");
					}
				}
			}
		}

		/// <summary>
		/// This method allows you to parse a returned response object in XML format from
		/// QuickBooks.  Once QuickBooks has returned a response, perhaps stored in a file,
		/// you are free to parse the results using this method.  It will parse both errors and
		/// returned objects from the response.
		/// </summary>
		public override void ProcessResponseXml(string xml)
		{
			ResetResponse();
			this.ResponseXml = xml;
			// If the text contains the full root element it is handled as a complete response;
			// otherwise non-empty text is parsed as a fragment.
			if (xml.IndexOf("<" + base.GetRootElementName() + ">") != -1)
				ParseReturnedObject(xml);
			else if (!xml.Equals(""))
				ParseText(xml, false);
		}

		protected internal override string GetOrSetField(ConnectorSettings setting)
		{
			// QueueAggregate is read-only: it returns the envelope-wrapped request that is
			// currently queued. The other settings here are read when queried and written
			// otherwise.
			if (setting.G("QueueAggregate")) {
				if (setting.Q())
					return GetRootElementName();
			} else if (setting.G("ParseResponse")) {
				if (setting.Q())
					return "" + this.parseResponse;
				this.parseResponse = setting.M();
				return "";
			} else if (setting.G("IncludeLineItems")) {
				if (setting.Q())
					return "" + includeLineItems;
				includeLineItems = setting.M();
				return "";
			} else if (setting.G("IncludeLinkedTxns")) {
				if (setting.Q())
					return "" + this.includeLinkedTxns;
				this.includeLinkedTxns = setting.M();
				return "";
			}
			return base.GetOrSetField(setting);
		}

		/// <summary>
		/// Intentionally empty, so update requests are never rejected for generic queries.
		/// </summary>
		protected internal override void ThrowUpdateUnsupported()
		{
		}
	}

	/// <summary>
	/// This class represents a simple name/value pair for a QBXML element and value.
	/// </summary>
	internal sealed class ResponsePart : System.ICloneable
	{
		public object Clone()
		{
			return MemberwiseClone();
		}

		public ResponsePart() : this("", "")
		{
		}

		private string body = "";
		private string name = "";

		public ResponsePart(string name, string body)
		{
			this.body = body;
			this.name = name;
		}

		public string GetBody()
		{
			return body;
		}

		public string GetName()
		{
			return this.name;
		}
	}

	internal sealed class SslEventSink : IClientManager
	{
		public void FireSSLStatus(string a)
		{
		}

		public void FireSSLServerAuthentication(byte[] a, string b, string c, string d, bool[] f)
		{
		}

		public SslEventSink()
		{
		}
	}

}
