/*
 * Assembles qbXML request text for list records and defines the field objects that decide, for
 * each operation code, whether and how a value is written. ListQueryBase wraps a ListID or
 * FullName in a <Name>QueryRq element, adds the shared request XML and, under one version and
 * ticket condition, an OwnerID element; it also supplies ListDelRq tags. AccountRecord builds its
 * account fields in ResetState, which its constructor calls after setting Events, and registers
 * them in the shared Fields array. In the field classes, ResolveReturn and CanEmit gate output,
 * RenderFor sets CurrentOperation around one BuildXml call, and composite fields write their
 * children between tags chosen by that operation.
 */
using System;
namespace App.Transactions {
	/// <summary>
	/// Base for list records: a by-ID query is formed from GetOpenTag plus the ID plus GetCloseTag,
	/// and a by-name query from the FullName pair; subclasses supply ObjectName.
	/// </summary>
	abstract class ListQueryBase : QbRequestBase {
		internal override string GetOpenTag() {
			return "<"+ObjectName()+"QueryRq><ListID>";
		}
		internal override string GetCloseTag() {
			string iz = "</ListID>";
			iz += GetRequestXml();
			// OwnerID 0 is added only when IsVersionSupported("2.0") holds and no authentication
			// ticket is present; it goes after the shared request XML and before the closing
			// QueryRq tag.
			if (IsVersionSupported("2.0") && !HasAuthenticationTicket()) iz += "<OwnerID>0</OwnerID>";
			iz += "</"+ObjectName()+"QueryRq>";
			return iz;
		}
		internal virtual string BeginFullNameQuery() {
			return "<"+ObjectName()+"QueryRq><FullName>";
		}
		internal virtual string EndFullNameQuery() {
			string qz = "</FullName>";
			qz += GetRequestXml();
			// Applies the same OwnerID rule as GetCloseTag, so ID and name queries end the same
			// way.
			if (IsVersionSupported("2.0") && !HasAuthenticationTicket()) qz += "<OwnerID>0</OwnerID>";
			qz += "</"+ObjectName()+"QueryRq>";
			return qz;
		}
		internal override string QueryOpenTag() {
			// For AccountRecord this yields <ListDelRq><ListDelType>Account</ListDelType>, which
			// QueryCloseTag closes with </ListDelRq>.
			return "<ListDelRq><ListDelType>"+ObjectName()+"</ListDelType>";
		}
		internal override string QueryCloseTag() {
			return "</ListDelRq>";
		}
		/// <summary>
		/// Hook that lets subclasses reshape the processed full name before it goes inside
		/// FullName; here it returns the input unchanged.
		/// </summary>
		internal virtual string FormatName(string p) {
			return p;
		}
		public ListQueryBase(object p) : base(p) {}
		/// <summary>
		/// Empty override, so list records do not throw here; AccountRecord replaces it with a
		/// version check.
		/// </summary>
		protected internal override void ThrowUpdateUnsupported() {}
		/// <summary>
		/// Trims the name, passes it through QbXmlRequest.P, rejects an empty result with status
		/// 110, then sends the full envelope (BuildRequestMessage(3) through GetMessageFooter) to
		/// SendRequest with the same code 3. A null name fails at Trim, before the 110 check.
		/// </summary>
		public virtual void BuildGetByName(string fullName) {
			fullName = QbXmlRequest.P(fullName.Trim());
			if (fullName.Equals("")) throw new QbStatus(110, "A full name must be specified to GetByName.");
			string fn1 = FormatName(fullName);
			string r1 = ""+BuildRequestMessage(3)+BeginFullNameQuery()+fn1+EndFullNameQuery()+GetMessageFooter();
			SendRequest(r1, 3);
		}
		/// <summary>
		/// Validates the name the same way as BuildGetByName but returns the text instead of
		/// sending it; the envelope is wrapped around the query only when IncludeEnvelope is true.
		/// </summary>
		public string BuildGetByNameQuery(string fullName) {
			fullName = QbXmlRequest.P(fullName.Trim());
			if (fullName.Equals("")) throw new QbStatus(110, "A full name must be specified to GetByName.");
			string fn1 = FormatName(fullName);
			if (IncludeEnvelope) {
				return ""+BuildRequestMessage(3)+BeginFullNameQuery()+fn1+EndFullNameQuery()+GetMessageFooter();
			}
			return BeginFullNameQuery()+fn1+EndFullNameQuery();
		}
		/// <summary>
		/// Handles the GetByName setting: when p.Q() is false it returns an empty string, otherwise
		/// it builds the query from p.F(). Any other setting goes to the base class.
		/// </summary>
		protected internal override string GetOrSetField(ConnectorSettings p) {
			if (p.G("GetByName")) {
				if (!p.Q()) return "";
				return BuildGetByNameQuery(p.F());
			}
			return base.GetOrSetField(p);
		}
	}
	/// <summary>
	/// Account list record; ResetState creates every field with its public name and XML tag, sets
	/// version gates and AccountType value names, then registers the fields.
	/// </summary>
	sealed class AccountRecord : ListQueryBase {
		internal TextField ListId;
		internal TextField TimeCreated;
		internal TextField TimeModified;
		internal TextField EditSequence;
		internal TextField AccountName;
		internal TextField FullName;
		internal TextField AccountNumber;
		internal TextField BankNumber;
		internal TextField Description;
		internal TextField TaxLineInfo;
		internal TextField CashFlowClassification;
		internal TextField TaxLineId;
		internal AmountField NonInclusiveBalance;
		internal AmountField TotalBalance;
		internal AmountField OpeningBalance;
		internal BoolField2 IsActive;
		internal BoolField2 IsTaxAccount;
		internal ReferenceField ParentRef;
		internal ReferenceField SalesTaxCodeRef;
		internal IntField Sublevel;
		internal EnumField AccountType;
		internal DateField OpeningBalanceDate;
		internal TextField SpecialAccountType;
		internal ReferenceField CurrencyRef;
		internal override string ObjectName() {
			return "Account";
		}
		protected internal override void ResetState() {
			// Fields is reallocated with 30 slots and FieldCount restarts, so each ResetState call
			// discards the previous field objects; 24 fields are registered below, leaving 6 slots
			// spare.
			Fields = new QbField[30]; FieldCount = 0;
			ListId = new TextField(this, "", "Id", "ListID", 2, 0, 0);
			TimeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			TimeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 0, 16);
			AccountName = new TextField(this, "", "AccountName", "Name", 0, 1, 2, 31);
			FullName = new TextField(this, "", "FullName", "FullName", 2, 2, 0, 159);
			IsActive = new BoolField2(this, true, "IsActive", "IsActive", 1, 1, 2);
			ParentRef = new ReferenceField(this, "", "Parent", "ParentRef", 1, 1, 2);
			Sublevel = new IntField(this, 0, "Sublevel", "Sublevel", 2, 2, 0);
			AccountType = new EnumField(this, 0, "AccountType", "AccountType", 0, 1, 2, 18);
			SpecialAccountType = new TextField(this, "", "SpecialAccountType", "SpecialAccountType", 2, 2, 2);
			AccountNumber = new TextField(this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 7);
			BankNumber = new TextField(this, "", "BankNumber", "BankNumber", 1, 1, 2, 25);
			Description = new TextField(this, "", "Description", "Desc", 1, 1, 2, 200);
			NonInclusiveBalance = new AmountField(this, "", "NonInclusiveBalance", "Balance", 2, 2, 0);
			// NonInclusiveBalance is written under the Balance tag, while TotalBalance has the
			// public name Balance and the TotalBalance tag; GetTotalBalance reads TotalBalance.
			TotalBalance = new AmountField(this, "", "Balance", "TotalBalance", 2, 2, 0);
			TaxLineInfo = new TextField(this, "", "TaxLineInfo", "TaxLineInfoRet", 2, 2, 0);
			CashFlowClassification = new TextField(this, "", "CashFlowClassification", "CashFlowClassification", 2, 2, 0);
			OpeningBalance = new AmountField(this, "", "OpeningBalance", "OpenBalance", 1, 1, 2);
			OpeningBalanceDate = new DateField(this, "", "OpeningBalanceDate", "OpenBalanceDate", 1, 1, 2);
			SalesTaxCodeRef = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			TaxLineId = new TextField(this, "", "TaxLineId", "TaxLineID", 1, 1, 2);
			IsTaxAccount = new BoolField2(this, false, "IsTaxAccount", "IsTaxAccount", 2, 2, 0);
			CurrencyRef = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
			// QbField.CanEmit asks the owner IsVersionSupported(RequiredVersion), so under that
			// check these three fields are left out below 6.0, 7.0 and 8.0 respectively.
			SalesTaxCodeRef.SetRequiredVersion("6.0");
			TaxLineId.SetRequiredVersion("7.0");
			CurrencyRef.SetRequiredVersion("8.0");
			// Flag only sets a marker that IsFlagged reports; it does not change emission inside
			// QbField.
			IsActive.Flag();
			BankNumber.Flag();
			SalesTaxCodeRef.Flag();
			TaxLineId.Flag();
			CurrencyRef.Flag();
			// Numbers 1 to 17 name account types; 18, named "???", is the value that OnParsed
			// detects and replaces with 0.
			AccountType.SetValueName("AccountsPayable", 1);
			AccountType.SetValueName("AccountsReceivable", 2);
			AccountType.SetValueName("Bank", 3);
			AccountType.SetValueName("CostOfGoodsSold", 4);
			AccountType.SetValueName("CreditCard", 5);
			AccountType.SetValueName("Equity", 6);
			AccountType.SetValueName("Expense", 7);
			AccountType.SetValueName("FixedAsset", 8);
			AccountType.SetValueName("Income", 9);
			AccountType.SetValueName("LongTermLiability", 10);
			AccountType.SetValueName("OtherAsset", 11);
			AccountType.SetValueName("OtherCurrentAsset", 12);
			AccountType.SetValueName("OtherCurrentLiability", 13);
			AccountType.SetValueName("OtherExpense", 14);
			AccountType.SetValueName("OtherIncome", 15);
			AccountType.SetValueName("NonPosting", 16);
			AccountType.SetValueName("Suspense", 17);
			AccountType.SetValueName("???", 18);
			// This registration order fixes the order of Fields and differs from the order of the
			// declarations; IsTaxAccount comes last.
			Fields[FieldCount++] = ListId;
			Fields[FieldCount++] = TimeCreated;
			Fields[FieldCount++] = TimeModified;
			Fields[FieldCount++] = EditSequence;
			Fields[FieldCount++] = AccountName;
			Fields[FieldCount++] = FullName;
			Fields[FieldCount++] = IsActive;
			Fields[FieldCount++] = ParentRef;
			Fields[FieldCount++] = Sublevel;
			Fields[FieldCount++] = AccountType;
			Fields[FieldCount++] = SpecialAccountType;
			Fields[FieldCount++] = AccountNumber;
			Fields[FieldCount++] = BankNumber;
			Fields[FieldCount++] = Description;
			Fields[FieldCount++] = NonInclusiveBalance;
			Fields[FieldCount++] = TotalBalance;
			Fields[FieldCount++] = TaxLineInfo;
			Fields[FieldCount++] = CashFlowClassification;
			Fields[FieldCount++] = OpeningBalance;
			Fields[FieldCount++] = OpeningBalanceDate;
			Fields[FieldCount++] = SalesTaxCodeRef;
			Fields[FieldCount++] = TaxLineId;
			Fields[FieldCount++] = CurrencyRef;
			Fields[FieldCount++] = IsTaxAccount;
		}
		public AccountRecord(object p, object dz1) : base(dz1) {
			// Events is set only when the first argument is an IDataReceiver; any other value
			// leaves it unset.
			if (p is IDataReceiver) Events = (IDataReceiver)p;
			// Every field reference is null until ResetState runs, so no accessor can be used
			// before this call.
			ResetState();
		}
		public void SetActive(bool p) {
			IsActive.SetFlag(p);
		}
		public void SetParentName(string p) {
			ParentRef.SetFullName(p);
		}
		public void SetParentId(string p) {
			ParentRef.SetListId(p);
		}
		public void SetAccountName(string p) {
			AccountName.AssignValue(p);
		}
		public void SetAccountNumber(string p) {
			AccountNumber.AssignValue(p);
		}
		public void SetBankNumber(string p) {
			BankNumber.AssignValue(p);
		}
		public void SetOpeningBalance(string p) {
			// The opening balance goes through ParseAmount, while the other setters here use
			// AssignValue.
			OpeningBalance.ParseAmount(p);
		}
		public void SetOpeningBalanceDate(string p) {
			OpeningBalanceDate.AssignValue(p);
		}
		public void SetDescription(string p) {
			Description.AssignValue(p);
		}
		public void SetAccountType(int p) {
			AccountType.IncludeAndSet(p);
		}
		public string GetListId() {
			return ListId.GetText();
		}
		public bool GetIsActive() {
			return IsActive.GetFlag();
		}
		public string GetParentName() {
			return ParentRef.GetFullName();
		}
		public string GetParentId() {
			return ParentRef.GetListId();
		}
		public string GetAccountName() {
			return AccountName.GetText();
		}
		public string GetAccountNumber() {
			return AccountNumber.GetText();
		}
		public string GetBankNumber() {
			return BankNumber.GetText();
		}
		public string GetTotalBalance() {
			return TotalBalance.GetText();
		}
		public string GetOpeningBalance() {
			return OpeningBalance.GetText();
		}
		public string GetOpeningBalanceDate() {
			return OpeningBalanceDate.GetText();
		}
		public string GetDescription() {
			return Description.GetText();
		}
		public int GetAccountType() {
			return AccountType.GetNumber();
		}
		/// <summary>
		/// Modifying accounts needs qbXML 6.0 or higher; older versions raise status 421.
		/// </summary>
		protected internal override void ThrowUpdateUnsupported() {
			if (IsVersionSupported("6.0")) return;
			throw new QbStatus(421, "QBXMLVersion must be 6.0 or higher to modify Accounts.");
		}
		/// <summary>
		/// After a response is parsed, type 18 raises error 104 through FireError and the type is
		/// then set to 0, which has no value name.
		/// </summary>
		protected internal override void OnParsed(QbXmlRequest p) {
			if (GetAccountType()==18) {
				FireError(104, "QuickBooks has returned an undocumented Account Type.");
				SetAccountType(0);
			}
		}
	}
	/// <summary>
	/// Integer codes that CompositeField.BuildChildren compares with ResolveReturn results: 0 means
	/// the child must satisfy the required check, and 0 or 1 lets it be written when CanEmit
	/// passes. 2 is the value that GetValueFor treats as suppressed.
	/// </summary>
	internal class FieldKinds {
		public static int KindTag = 0;
		public static int KindValue = 1;
		public static int KindList = 2;
		public static int KindGroup = 3;
		public static int KindRef = 4;
		public static int KindAmount = 5;
		public static int KindDate = 6;		
	}
	/// <summary>
	/// Base field: holds the owner, the public and tag names, and three mode codes. ResolveReturn
	/// picks a mode for an operation code, CanEmit decides by version and level whether to write,
	/// and RenderFor calls the subclass's BuildXml.
	/// </summary>
	abstract class QbField : FieldKinds {
		internal abstract void SetValue(string input);
		internal abstract string GetFormattedValue();
		internal abstract bool IsEmpty();
		internal abstract string BuildXml();
		public QbRequestBase GetOwner() {
			return owner;
		}
		protected internal void SetOwner(object d) {
			if (d is QbRequestBase) owner = (QbRequestBase)d;
		}
		/// <summary>
		/// With no owner, the query, edit and write checks return false while the read check
		/// returns true; with an owner, each check delegates to one owner method.
		/// </summary>
		public bool OwnerAllowsQuery() {
			if (owner==null) return false;
			return owner.GetConnectionString();
		}
		public bool OwnerAllowsEdit() {
			if (owner==null) return false;
			return owner.IsQbposMode();
		}
		public bool OwnerAllowsWrite() {
			if (owner==null) return false;
			return owner.IsBuildingRequest();
		}
		public bool OwnerAllowsRead() {
			if (owner==null) return true;
			return owner.IsEnforceMaxLength();
		}
		internal void SetReturnMode(int m) {
			ReturnMode = m;
		}
		internal int GetReturnMode() {
			return ReturnMode;
		}
		internal int GetDefaultMode() {
			return DefaultMode;
		}
		QbRequestBase owner = null;
		/// <summary>
		/// RenderFor sets this for one BuildXml call and then writes -1 back; BuildXml and
		/// BuildChildren switch on it.
		/// </summary>
		protected internal int   CurrentOperation = -1;
		private string    qbName;
		protected internal string   IncludeMode;
		protected internal string   AlternateValue;
		protected internal string   FieldName;
		internal string     RequiredVersion;
		internal string     MinVersion = "";
		protected internal int   ReturnMode;
		protected internal int   DefaultMode;
		protected internal int   Requirement;
		protected internal int   Level;
		internal string	    OptionalVersion = "";
		protected internal bool  Included;
		private bool pending = false;
		private bool locked = false;
		bool flagged = false;
		internal QbField() {
		}
		/// <summary>
		/// h is the public field name and l the XML tag; v, y and z become ReturnMode, DefaultMode
		/// and Requirement. Level starts at 1, so CanEmit falls through to its per-operation rules.
		/// </summary>
		internal QbField(object d, string h, string l, int v, int y, int z) {
			owner = null;
			if (d is QbRequestBase) owner = (QbRequestBase)d;
			Level = 1; IncludeMode=""; AlternateValue = ""; RequiredVersion=""; MinVersion="";
			qbName = l; FieldName = h;
			ReturnMode = v; DefaultMode = y; Requirement = z;
			Included = false;
		}
		internal int Subscriptions() {
			return Requirement;
		}
		internal virtual bool IsIncluded() {
			return Included;
		}
		internal void SetIncluded(bool p) {
			Included = p;
		}
		public void SetIncludeMode(string p) {
			IncludeMode = p;
		}
		public void SetAlternateValue(string p) {
			AlternateValue = p;
		}
		public void Flag() {
			flagged = true;
		}
		public bool IsFlagged() {
			return flagged;
		}
		public void MarkPending() {
			pending=true;
		}
		public bool IsPending() {
			return pending;
		}
		public void ClearPending() {
			pending=false;
		}
		public void Lock() {
			locked=true;
		}
		public bool IsLockedState() {
			return locked;
		}
		internal int GetLevel() {
			return Level;
		}
		internal void SetLevel(int p) {
			Level = p;
		}
		/// <summary>
		/// Each exclude mode returns 2 only when OwnerAllowsEdit holds, and three of the four also
		/// need a version check. Otherwise operations 7, 8 and 0 use ReturnMode, 5 and 6 give 0 for
		/// the Id field and 2 for every other field, 2 gives 1, and other codes such as 1 use
		/// DefaultMode. Example: with ReturnMode 1 and DefaultMode 2, operation 0 resolves to 1 and
		/// operation 1 to 2.
		/// </summary>
		internal virtual int ResolveReturn(int p) {
			if (IncludeMode.Equals("EXCLUDEALL") && OwnerAllowsEdit()) return 2;
			if (IncludeMode.Equals("EXCLUDE") && OwnerAllowsEdit() && owner.IsQbxmlVersionAtLeast("6.0")) return 2;
			if (IncludeMode.Equals("EXCLUDEOLD") && OwnerAllowsEdit() && owner.IsQbxmlVersionAtLeast("6.0")) return 2;
			if (IncludeMode.Equals("EXCLUDEUNIFIED") && OwnerAllowsEdit() && owner.IsVersionSupported("7.0")) return 2;
			if (p==7 || p==8) return ReturnMode;
			if (p==5 || p==6) return (FieldName.Equals("Id")) ? 0 : 2;
			if (p==2) return 1;
			if (p==0) return ReturnMode;
			return DefaultMode;
		}
		/// <summary>
		/// The version checks run first, and any exception from them counts as false. Level 0 never
		/// emits and Level 2 always does. At Level 1, operations 7 and 1 also emit a field marked
		/// Included, while 8 and every other code depend on IsEmpty alone.
		/// </summary>
		internal virtual bool CanEmit(int p) {
			try {
				if (owner!=null) {
					if (!owner.IsVersionSupported(RequiredVersion)) return false;
					if (!owner.IsQbxmlVersionAtLeast(MinVersion)) return false;
					if (p == 1) {
						if (!OptionalVersion.Equals("")) {
							if (!owner.IsVersionSupported(OptionalVersion)) return false;
						}
					}
				}
			}
			catch (System.Exception) { return false; }
			if (Level == 0) return false;
			if (Level == 2) return true;
			if (p == 8) return IsEmpty();
			if (p == 7) return IsEmpty() || Included;
			if (p != 1) return IsEmpty();
			else return IsEmpty() || Included;
		}
		internal void SetRequiredVersion(string p) {
			RequiredVersion = p;
		}
		internal void SetOptionalVersion(string p) {
			OptionalVersion = p;
		}
		internal void SetMinVersion(string p) {
			MinVersion = p;
		}
		internal string RenderFor(int p) {
			CurrentOperation = p;
			string tmpval = BuildXml();
			CurrentOperation = -1;
			return tmpval;
		}
		/// <summary>
		/// ResolveReturn is checked before CanEmit, so a field that resolves to 2 returns an empty
		/// string without any version check.
		/// </summary>
		internal string GetValueFor(int p) {
			int how = ResolveReturn(p);
			if (how == 2) return ""; 
			if (CanEmit(p)) return RenderFor(p);
			else return "";
		}
		/// <summary>
		/// When p equals q the field is treated as required for this operation and must pass
		/// CanEmit, or status 201 names it; when they differ this behaves like GetValueFor.
		/// </summary>
		internal string GetRequiredValue(int p, int q) {
			if (p == q && !CanEmit(p)) throw new QbStatus(201, "Required field "+this.GetFieldName()+" not specified.");
			return GetValueFor(p);
		}
		/// <summary>
		/// With no owner, or when the owner supports 7.0, the plain tag name is used. Below 7.0, a
		/// non-empty AlternateValue wins when OwnerAllowsQuery holds; otherwise, when
		/// OwnerAllowsEdit holds, a non-empty IncludeMode becomes the tag.
		/// </summary>
		internal virtual string GetTagName() {
			if (GetOwner()==null) return qbName;
			if (GetOwner().IsVersionSupported("7.0")) return qbName;
			if (OwnerAllowsQuery() && !AlternateValue.Equals("")) return AlternateValue;
			if (OwnerAllowsEdit()) return IncludeMode.Equals("") ? qbName : IncludeMode;
			else return qbName;
		}
		internal void SetName(string p) {
			qbName = p;
		}
		internal virtual string GetFieldName() {
			return FieldName;
		}
	}
	/// <summary>
	/// Field made of Children[0..ChildCount). Rendering wraps the children's XML in tags chosen by
	/// CurrentOperation, and SetValue spreads a parsed XML string across the children by tag name.
	/// </summary>
	class CompositeField : QbField {
		public QbField[] Children;
		public int ChildCount = 0;
		internal CompositeField() {}
		internal CompositeField(object d, string h, string l, int y, int z, int aa) : base(d,h,l,y,z,aa) {}
		/// <summary>
		/// Returns true as soon as any child returns true; with zero children it returns false.
		/// </summary>
		internal override bool IsEmpty() {
			for (int i = 0; i < ChildCount; i++) {
				if (Children[i].IsEmpty()) return true;     // Found a nonempty template in our list
			}
			return false;                       // all were empty
		}
		/// <summary>
		/// A NativeException raised while building gives an empty string instead.
		/// </summary>
		internal override string GetFormattedValue() {
			try {
				return BuildXml();
			}
			catch(NativeException) { return "";}
		}
		/// <summary>
		/// Matches by public field name, not by tag, and uses the first match; an unknown name
		/// gives an empty string, while SetChildValue throws status 211 in that case.
		/// </summary>
		public string GetChildValue(string p) {
			for (int i = 0; i < ChildCount; i++) {
				if (p.Equals(Children[i].GetFieldName())) return Children[i].GetFormattedValue();
			}
			return "";
		}
		public void SetChildValue(string a, string b) {
			for (int i = 0; i < ChildCount; i++) {
				if (a.Equals(Children[i].GetFieldName())) {
					Children[i].SetValue(b);
					return;
				}
			}
			throw new QbStatus(211, "Unsupported field: ", a);
		}
		/// <summary>
		/// Null slots are skipped. A child that resolves to KindTag and whose IsEmpty is false
		/// raises status 201. Children that resolve to KindTag or KindValue are rendered when
		/// CanEmit passes, and any other mode is skipped.
		/// </summary>
		protected internal virtual string BuildChildren() {
			string tmpval = "";
			for (int i = 0; i < ChildCount; i++) {
				if (Children[i] != null) {
					int how = Children[i].ResolveReturn(CurrentOperation);
					if (how == FieldKinds.KindTag && ! Children[i].IsEmpty()) {
						throw new QbStatus(201, "Required field "+Children[i].GetFieldName()+" not specified.");
					}
					if ((how == FieldKinds.KindValue || how == FieldKinds.KindTag) && Children[i].CanEmit(CurrentOperation)) {
						tmpval += Children[i].RenderFor(CurrentOperation);
					}
				}
			}
			return tmpval;
		}
		/// <summary>
		/// Operation 1 uses the modify tags, 0 the open and close tags, and 7 and 8 a bare element
		/// named by GetTagName; any other code, including -1, writes the children with no wrapper.
		/// </summary>
		internal override string BuildXml() {
			XmlBuilder buf = new XmlBuilder();
			
			switch (CurrentOperation) {
				case 1: buf.H(OpenModTag()); break;
				case 0: buf.H(OpenTag()); break;
				case 7:
				case 8: buf.H("<"+GetTagName()+">"); break;
				       
			}
			
			buf.H(BuildChildren());
			
			switch (CurrentOperation) {
				case 1: buf.H(CloseModTag()); break;
				case 0: buf.H(CloseTag()); break;
				case 7:
				case 8: buf.H("</"+GetTagName()+">"); break;
			}
			return buf.x();
		}
		
		public virtual string OpenTag() {
			return "<"+GetTagName()+">";
		}
		public virtual string CloseTag() {
			return "</"+GetTagName()+">";
		}
		/// <summary>
		/// The modify tags fall back to the plain tags; AddModField overrides them with an Add or
		/// Mod suffix.
		/// </summary>
		public virtual string OpenModTag() {
			return OpenTag();
		}
		public virtual string CloseModTag() {
			return CloseTag();
		}
		/// <summary>
		/// An empty string passes "" to every child. Otherwise d is wrapped in a DummyTag root so
		/// several sibling elements parse as one document, and each top-level element goes to the
		/// first child with the same tag name; elements with no matching child are ignored.
		/// </summary>
		internal override void SetValue(string d) {
			int i = 0;
			if (d.Length == 0) {
				for (i = 0; i < ChildCount; i++) {
					Children[i].SetValue("");
				}
			}
			else {
				QbXmlRequest z = new QbXmlRequest();
				z.sP();
				try {
					z.t(true);
					z.Z("<DummyTag>"+d+"</DummyTag>");
				}
				catch (NativeException) {
					// Any parse failure is reported as status 901 in place of the NativeException.
					throw new QbStatus(901, "Unable to parse input string.");
				}
				if (z.hX("/DummyTag")) {
					NativeList r = z.W();
					for (i = 0; i < r.L(); i++) {
						RequestMessage aa = (RequestMessage)r.i(i);
						// compare the tag with GetQBName to find a match for each one
						for (int ii = 0; ii < ChildCount; ii++) {
							if (aa.U().Equals(Children[ii].GetTagName())) {
								// The child receives aa.L() when aa.h() is 0 and z.U(aa)
								// otherwise; the break means only the first child with that tag is
								// set.
								if (aa.h()==0) Children[ii].SetValue(aa.L());
								else Children[ii].SetValue(z.U(aa));
								break;
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Composite field with cached qbXML: while no child IsIncluded, the cached string is returned
	/// instead of being rebuilt.
	/// </summary>
	class ValueField : CompositeField {
		protected internal string CachedValue="";
		protected internal string CachedAlternate="";
		internal ValueField(object d, string h, string l, int y, int z, int aa) : base(d,h,l,y,z,aa) {
			InitFields();
		}
		/// <summary>
		/// Parameterless form: empty name, ReturnMode 1, DefaultMode 1, Requirement 2, and no
		/// owner.
		/// </summary>
		internal ValueField() {
			Initialize("", 1, 1, 2);
		}
		/// <summary>
		/// Resets the same state the QbField constructor sets, leaves the owner as it is, then runs
		/// InitFields.
		/// </summary>
		public void Initialize(string a, int b, int c, int d) {
			Level = 1; IncludeMode=""; AlternateValue = ""; RequiredVersion=""; MinVersion="";
			SetName(a); FieldName = a;
			ReturnMode = b; DefaultMode = c; Requirement = d;
			Included = false;
			InitFields();
		}
		/// <summary>
		/// Sets p as the owner of this field and of each child before building, so version and mode
		/// checks ask p; the finally block makes the SetOwner(null) calls even when BuildXml
		/// throws.
		/// </summary>
		public virtual string BuildWithOwner(object p) {
			base.SetOwner(p);
			for (int i=0; i<ChildCount; i++) Children[i].SetOwner(p);
			String tmpVal = "";
			try {
				tmpVal = BuildXml();
			}
			finally {
				for (int i=0; i<ChildCount; i++) Children[i].SetOwner(null);
				base.SetOwner(null);
			}
			return tmpVal;
		}
		/// <summary>
		/// Empty here; it is called from the constructors and from Initialize.
		/// </summary>
		protected internal virtual void InitFields() {
			
		}
		/// <summary>
		/// Counts as included when any child is; this field's own Included flag is not checked.
		/// </summary>
		internal override bool IsIncluded() {
			for (int i = 0; i < ChildCount; i++) {
				if (Children[i].IsIncluded()) return true;
			}
			return false;
		}
		/// <summary>
		/// CachedValue takes priority over CachedAlternate, and both are skipped once any child is
		/// included. Otherwise the field builds with operation 7, a bare element named by
		/// GetTagName, and CurrentOperation stays 7 afterwards.
		/// </summary>
		public string GetAggregate() {
			// returns qbXML transmitted
			if (CachedValue.Length > 0 && ! IsIncluded()) return CachedValue;
			if (CachedAlternate.Length > 0 && ! IsIncluded()) return CachedAlternate;
			CurrentOperation = 7;
			return BuildXml();
		}
		/// <summary>
		/// Follows the same cache rule as GetAggregate, but builds through BuildWithOwner so that
		/// obj_ref answers the version and mode checks.
		/// </summary>
		public string GetValueWithOwner(object obj_ref) {
			if (CachedValue.Length > 0 && ! IsIncluded()) return CachedValue;
			if (CachedAlternate.Length > 0 && ! IsIncluded()) return CachedAlternate;
			CurrentOperation = 7;
			return BuildWithOwner(obj_ref);
		}
		/// <summary>
		/// SetValue parses p into the children first; if it throws, neither cache changes. On
		/// success p becomes CachedValue and CachedAlternate is cleared.
		/// </summary>
		public virtual void SetCachedValue(string p) {
			SetValue(p);
			CachedValue = p;
			CachedAlternate = "";
		}
	}
	/// <summary>
	/// Add/modify aggregate with four named parts. When RefField exists and its IsEmpty is true,
	/// rendering uses BuildAddOrMod under ElementName; otherwise it uses the composite build under
	/// ListName, with an Add or Mod suffix in both cases.
	/// </summary>
	class AddModField : ValueField {
		protected internal ReferenceField RefField;
		protected internal TextField DateField;
		protected internal TextField ExtraField;
		protected internal RateField SubRecord;
		internal string ListName; 
		internal string ElementName;
		internal string TagBase;
		internal string ModSuffix;
		internal AddModField(object d, string h, string l, int y, int z, int aa) : base(d,h,l,y,z,aa) {
			// The ValueField constructor has already run InitFields, so with this class it runs
			// twice and an override must tolerate repeated calls.
			InitFields();
		}
		internal AddModField() {
			Initialize("", 1, 1, 2);
		}
		public string GetListName() {
			return ListName;
		}
		public virtual string GetTagBase() {
			return TagBase;
		}
		public string GetElementName() {
			return ElementName;
		}
		/// <summary>
		/// The tag is always TagBase, bypassing the version, AlternateValue and IncludeMode rules
		/// of QbField.GetTagName.
		/// </summary>
		internal override string GetTagName() {
			return GetTagBase();
		}
		public void SetListName(string p) {
			ListName = p;
		}
		public void SetTagBase(string p) {
			TagBase = p;
		}
		public void SetElementName(string p) {
			ElementName = p;
		}
		public void SetModSuffix(string p) {
			ModSuffix = p;
		}
		protected internal bool UsesElement() {
			if (RefField==null) return false;
			if (!RefField.IsEmpty()) return false;
			return true;
		}
		/// <summary>
		/// Example: with ElementName "Line" and UsesElement true, this yields &lt;LineAdd&gt;; with
		/// UsesElement false, ListName is used instead.
		/// </summary>
		public override string OpenTag() {
			string tmpval;
			tmpval = "<"+(UsesElement() ?  GetElementName() : GetListName())+"Add>";
			return tmpval;
		}
		public override string CloseTag() { 
			string tmpval;
			tmpval = "</"+(UsesElement() ?  GetElementName() : GetListName())+"Add>";
			return tmpval; 
		}
		public override string OpenModTag() {
			string tmpval;
			tmpval = "<"+(UsesElement() ?  GetElementName() : GetListName())+"Mod>";
			return tmpval;
		}
		public override string CloseModTag() { 
			string tmpval;
			tmpval = "</"+(UsesElement() ?  GetElementName() : GetListName())+"Mod>";
			return tmpval; 
		}
		/// <summary>
		/// A non-empty CachedValue is returned while no child is included; past that point the
		/// cache is cleared, so the next call rebuilds.
		/// </summary>
		internal override string BuildXml() {
			if (CachedValue.Length > 0 && ! IsIncluded()) return CachedValue;
			CachedValue = "";
			if (UsesElement()) return BuildAddOrMod();
			return base.BuildXml();
		}
		/// <summary>
		/// Operation 0 gets the Add tags and any other code the Mod tags. DateField and ExtraField
		/// are written only when IsEmpty and CanEmit both pass, while RefField and SubRecord need
		/// only IsEmpty. All four parts must be assigned, and their BuildXml is called directly
		/// rather than through RenderFor.
		/// </summary>
		protected internal string BuildAddOrMod() {
			string oa = "";                                               
			oa += (CurrentOperation==0) ? OpenTag() : OpenModTag();
			if (DateField.IsEmpty() && DateField.CanEmit(CurrentOperation)) oa += DateField.BuildXml();
			if (RefField.IsEmpty()) oa += RefField.BuildXml();
			if (SubRecord.IsEmpty()) oa += SubRecord.BuildXml();
			if (ExtraField.IsEmpty() && ExtraField.CanEmit(CurrentOperation)) oa += ExtraField.BuildXml();
			oa += (CurrentOperation==0) ? CloseTag() : CloseModTag();
			return oa;
		}
		/// <summary>
		/// Unlike CompositeField.SetValue, d is parsed without a DummyTag wrapper, and the elements
		/// z.W() lists after selecting "/[1]" are matched to children by tag. Each matched child
		/// then has SetIncluded(false).
		/// </summary>
		internal override void SetValue(string d) {
			int i = 0;                              // General purpose iteration variable
			if (d.Length == 0) {
				for (i = 0; i < ChildCount; i++) {
					Children[i].SetValue("");
				}
			}
			else {
				QbXmlRequest z = new QbXmlRequest();
				z.sP();
				try {
					z.t(true);
					z.Z(d);
				}
				catch (NativeException) {
					throw new QbStatus(901, "Unable to parse input string.");
				}
				if (z.hX("/[1]")) {
					NativeList r = z.W();
					for (i = 0; i < r.L(); i++) {
						RequestMessage aa = (RequestMessage)r.i(i);
						// compare the tag with GetQBName to find a match for each one
						for (int ii = 0; ii < ChildCount; ii++) {
							if (aa.U().Equals(Children[ii].GetTagName())) {
								if (aa.h()==0) Children[ii].SetValue(aa.L());
								else Children[ii].SetValue(z.U(aa));
								// Clearing Included right after the assignment keeps a value
								// loaded this way from counting as included in IsIncluded by this
								// flag.
								Children[ii].SetIncluded(false);
								break;
							}
						}
					}
				}
			}
		}
		public string GetDateValue() {
			return DateField.GetText();
		}
		public void SetDateValue(string d) {
			DateField.AssignValue(d);
		}
	}
}
