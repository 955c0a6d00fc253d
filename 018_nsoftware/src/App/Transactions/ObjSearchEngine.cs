// Written from its caller (absent from the part): the search engine the Objsearch component creates. It
// builds a qbXML query for the query type from the SearchCriteria record (AccountRecord2), sends it,
// and keeps one TextTriple per returned object (its ID, its name or reference number, and its XML).
// Iterated searches (qbXML 5.0 and up) start with iterator="Start" and go on with GetNextResults.
namespace App.Transactions {
	internal sealed class ObjSearchEngine : QbRequestBase {
		private static readonly string[] QueryNames = { "", "Vendor", "Employee", "Bill", "Invoice", "CreditMemo", "VendorCredit",
			"SalesReceipt", "PurchaseOrder", "Check", "CreditCardCredit", "CreditCardCharge", "Customer", "Estimate", "SalesOrder",
			"TimeTracking", "ReceivePayment", "JournalEntry", "Item", "Account", "Deposit", "InventoryAdjustment", "PriceLevel",
			"Class", "CustomerType", "JobType", "PaymentMethod", "PayrollItemWage", "SalesTaxCode", "ShipMethod", "SalesRep", "VendorType" };
		private static readonly string[] ItemNames = { "Item", "ItemService", "ItemInventory", "ItemNonInventory", "ItemPayment",
			"ItemDiscount", "ItemSalesTax", "ItemSubtotal", "ItemOtherCharge", "ItemInventoryAssembly", "ItemGroup", "ItemSalesTaxGroup",
			"ItemFixedAsset", "ItemReceipt" };

		private AccountRecord2 criteria = new AccountRecord2();
		private NativeList results = new NativeList();
		private bool includeLineItems = true;
		private bool includeLinkedTxns = false;
		private bool iterateResults = true;
		private bool retrieveNamesOnly = false;
		private int maxResults = 0;
		private int queryType = 0;
		private string specialQueryType = "";
		private string iteratorId = "";
		private int remainingResults = 0;

		public ObjSearchEngine(object listener, object connection) : base(connection) {
			if (listener is IDataReceiver)
				Events = (IDataReceiver)listener;
			ResetState();
		}

		internal override string ObjectName() {
			return GetQueryName();
		}

		// A search builds its own query; the single-object requests of the base are not used.
		internal override string GetOpenTag() { return ""; }
		internal override string GetCloseTag() { return ""; }
		internal override string QueryOpenTag() { return ""; }
		internal override string QueryCloseTag() { return ""; }

		protected internal override void ResetState() {
			results = new NativeList();
			iteratorId = "";
			remainingResults = 0;
		}

		public NativeList GetResults() { return results; }
		public AccountRecord2 GetSearchCriteria() { return criteria; }
		public void SetSearchCriteria(AccountRecord2 value) { criteria = value == null ? new AccountRecord2() : value; }
		public bool IsIncludeLineItems() { return includeLineItems; }
		public void SetIncludeLineItems(bool value) { includeLineItems = value; }
		public bool IsIncludeLinkedTxns() { return includeLinkedTxns; }
		public void SetIncludeLinkedTxns(bool value) { includeLinkedTxns = value; }
		public bool IsIterateResults() { return iterateResults; }
		public void SetIterateResults(bool value) { iterateResults = value; }
		public bool IsRetrieveNamesOnly() { return retrieveNamesOnly; }
		public void SetRetrieveNamesOnly(bool value) { retrieveNamesOnly = value; }
		public int GetMaxResults() { return maxResults; }
		public void SetMaxResults(int value) { maxResults = value; }
		public int GetQueryType() { return queryType; }
		public string GetSpecialQueryType() { return specialQueryType; }
		public void SetSpecialQueryType(string value) { specialQueryType = value; }
		public int GetRemainingResults() { return remainingResults; }
		public string GetRequestAggregate() { return RequestXml; }
		public void SetRequestAggregate(string value) { RequestXml = value; }
		public string GetResponseAggregate() { return ResponseXml; }
		public void SetResponseAggregate(string value) { ImportQbxml(value); }
		public string Configure(string setting) { return Config(setting); }

		public void SetQueryType(int value) {
			if (value < 0 || (value >= QueryNames.Length && value != 100 && value != 101))
				throw new QbStatus(104, "Invalid value for QueryType.");
			queryType = value;
		}

		public void Reset() {
			criteria = new AccountRecord2();
			ResetResponse();
		}

		private string GetQueryName() {
			if (queryType == 18)
				return criteria.GetItemType() == 0 && specialQueryType.Length > 0 ? specialQueryType : ItemNames[criteria.GetItemType()];
			if (queryType >= 100)
				return specialQueryType;
			return QueryNames[queryType];
		}

		/// <summary>Lists take name and balance filters; transactions take date, entity, account and reference filters.</summary>
		private bool IsListQuery() {
			return queryType == 1 || queryType == 2 || queryType == 12 || (queryType >= 18 && queryType <= 19) || (queryType >= 22 && queryType <= 31) || queryType == 101;
		}

		private static string Element(string name, string value) {
			return value.Length == 0 ? "" : "<" + name + ">" + QbXmlRequest.EscapeXml(value) + "</" + name + ">";
		}

		private static string Match(string filter, string element, string contains, string startsWith, string endsWith) {
			string criterion = contains.Length > 0 ? "Contains" : startsWith.Length > 0 ? "StartsWith" : endsWith.Length > 0 ? "EndsWith" : "";
			if (criterion.Length == 0)
				return "";
			return "<" + filter + "><MatchCriterion>" + criterion + "</MatchCriterion>" + Element(element, contains + startsWith + endsWith) + "</" + filter + ">";
		}

		private static string Range(string filter, string fromName, string from, string toName, string to) {
			return from.Length + to.Length == 0 ? "" : "<" + filter + ">" + Element(fromName, from) + Element(toName, to) + "</" + filter + ">";
		}

		private static string Reference(string filter, string listId, string fullName) {
			return listId.Length > 0 ? "<" + filter + ">" + Element("ListID", listId) + "</" + filter + ">"
				: fullName.Length > 0 ? "<" + filter + ">" + Element("FullName", fullName) + "</" + filter + ">" : "";
		}

		private string BuildFilters() {
			AccountRecord2 c = criteria;
			string s = maxResults > 0 ? "<MaxReturned>" + maxResults + "</MaxReturned>" : "";
			if (IsListQuery()) {
				string[] active = { "", "ActiveOnly", "InactiveOnly", "All" };
				s += Element("ActiveStatus", active[c.GetActiveStatus()]);
				s += Element("FromModifiedDate", c.GetTimeCreated()) + Element("ToModifiedDate", c.GetTimeModified());
				string name = Match("NameFilter", "Name", c.GetDescription(), c.GetNumber(), c.GetParentName());
				s += name.Length > 0 ? name : Range("NameRangeFilter", "FromName", c.GetName(), "ToName", c.GetFullName());
				if (queryType == 19 && c.GetAccountType() > 0)
					s += Element("AccountType", c.GetAccountTypeName());
				if (queryType == 1 || queryType == 12) {
					if (c.GetParentFullName().Length > 0 && c.GetSubLevelName().Length > 0)
						throw new QbStatus(501, "Only one of TotalBalanceMinimum and TotalBalanceMaximum may be specified");
					if (c.GetParentFullName().Length > 0)
						s += "<TotalBalanceFilter><Operator>GreaterThanEqual</Operator><Amount>" + c.GetParentFullName() + "</Amount></TotalBalanceFilter>";
					if (c.GetSubLevelName().Length > 0)
						s += "<TotalBalanceFilter><Operator>LessThanEqual</Operator><Amount>" + c.GetSubLevelName() + "</Amount></TotalBalanceFilter>";
				}
				return s;
			}
			if (c.GetMemo().Length > 0) {
				s = Element("RefNumber", c.GetMemo());
			} else {
				s += Range("ModifiedDateRangeFilter", "FromModifiedDate", c.GetTimeCreated(), "ToModifiedDate", c.GetTimeModified());
				s += Range("TxnDateRangeFilter", "FromTxnDate", c.GetAccountNumber(), "ToTxnDate", c.GetDate());
				s += Reference(queryType == 15 ? "TimeTrackingEntityFilter" : "EntityFilter", c.GetRefId(), c.GetRefName());
				if (queryType != 15) {
					s += Reference("AccountFilter", c.GetSecondRefId(), c.GetSecondRefName());
					string refNumber = Match("RefNumberFilter", "RefNumber", c.GetExtra1(), c.GetExtra5(), c.GetExtra2());
					s += refNumber.Length > 0 ? refNumber : Range("RefNumberRangeFilter", "FromRefNumber", c.GetExtra4(), "ToRefNumber", c.GetExtra3());
					string[] paid = { "", "All", "PaidOnly", "NotPaidOnly" };
					if (queryType == 3 || queryType == 4)
						s += Element("PaidStatus", paid[c.GetPaidStatus()]);
				}
			}
			if (queryType != 15 && !retrieveNamesOnly)
				s += "<IncludeLineItems>" + (includeLineItems ? "true" : "false") + "</IncludeLineItems>";
			if (queryType != 15 && includeLinkedTxns)
				s += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
			return s;
		}

		public void Search() {
			if (queryType == 0)
				throw new QbStatus(201, "QueryType must be specified prior to search.");
			if (queryType == 22 && !IsVersionSupported("4.0"))
				throw new QbStatus(752, "QBXMLVersion must be 4.0 or greater for a Price Level search.");
			string name = GetQueryName();
			string filters = BuildFilters();
			if (retrieveNamesOnly && IsVersionSupported("4.0"))
				filters += IsListQuery() ? "<IncludeRetElement>ListID</IncludeRetElement><IncludeRetElement>FullName</IncludeRetElement>"
					: "<IncludeRetElement>TxnID</IncludeRetElement><IncludeRetElement>RefNumber</IncludeRetElement>";
			bool iterate = iterateResults && maxResults > 0 && IsVersionSupported("5.0");
			Send("<" + name + "QueryRq" + (iterate ? " iterator=\"Start\"" : "") + ">" + filters + "</" + name + "QueryRq>");
		}

		public void GetNextResults() {
			if (remainingResults <= 0)
				throw new QbStatus(201, "No results left to retrieve.");
			if (!iterateResults)
				throw new QbStatus(201, "You must set IterateResults to True to use this feature.");
			string name = GetQueryName();
			Send("<" + name + "QueryRq iterator=\"Continue\" iteratorID=\"" + iteratorId + "\"><MaxReturned>" + maxResults + "</MaxReturned></" + name + "QueryRq>");
		}

		private void Send(string query) {
			string request = BuildRequestMessage(3) + query + GetMessageFooter();
			RequestXml = IncludeEnvelope ? request : StripEnvelope(request);
			if (RequestMode != 1)
				ImportQbxml(SendRequest(request));
		}

		/// <summary>Reads a query reply: its status, the iterator state and one result per returned object.</summary>
		public void ImportQbxml(string xml) {
			ResetState();
			ResponseXml = xml;
			ExtractReturnedObject(xml, 5);
			iteratorId = Document.o("iteratorID");
			int.TryParse(Document.o("iteratorRemainingCount"), out remainingResults);
			NativeList found = Document.W();
			for (int i = 0; i < found.L(); i++) {
				RequestMessage record = (RequestMessage)found.i(i);
				string id = Child(record, "ListID", "TxnID");
				string name = Child(record, "FullName", "Name", "RefNumber");
				results.Add(new TextTriple(id, name, Document.Q(record)));
			}
		}

		private static string Child(RequestMessage record, params string[] names) {
			foreach (string name in names) {
				RequestMessage child = record.FindChild(name);
				if (child != null)
					return child.L();
			}
			return "";
		}
	}
}
