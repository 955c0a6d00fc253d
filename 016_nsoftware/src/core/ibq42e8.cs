/*
 * Builds the request text for a query over records chosen by a numeric query type, sends it, and
 * splits the reply into per-record text and IDs. Criteria live in fields set through the Set
 * methods or the dw settings hook. SearchRequest validates the query type, then writes an opening
 * tag from getRequestElementName, one of three filter builders picked by the type, and a closing
 * tag, all wrapped by bs() and by(). Search passes that text to ax and hands the reply to
 * parseResponse, which runs the nested jc handler and stores its record list in br and its ID list
 * in bq. When the reply carries iterator attributes, their ID and remaining count are kept so that
 * GetNextResults can ask for the next batch with the same element name, MaxReturned and line-item
 * flags.
 */
using System;

namespace nsoftware.core {
  /// <summary>
  /// The object name derived from the query type drives both the request element (name plus
  /// QueryRq) and the record tag matched in the reply (name plus Ret). A new query type therefore
  /// needs a case in getObjectName and membership in IsListQuery or IsTransactionQuery before it
  /// gets any filter.
  /// </summary>
  internal class ibq42e8 : ibq42ci {

	// QueryType values
	public const int amf = 0;
	public const int amg = 1;
	public const int amh = 2;
	public const int ami = 3;
	public const int amj = 4;
	public const int amk = 5;
	public const int aml = 6;
	public const int amm = 7;
	public const int amn = 8;
	public const int amo = 9;
	public const int amp = 10;
	public const int amq = 11;
	public const int amr = 12;
	public const int ams = 13;
	public const int amt = 14;
	public const int amu = 15;
	public const int amv = 16;
	public const int amw = 17;
	public const int amx = 18;
	public const int amy = 19;
	public const int amz = 20;
	public const int ana = 21;
	public const int anb = 22;
	public const int anc = 23;
	public const int y = 24;
	public const int ane = 25;
	public const int aa = 26;
	public const int anf = 27;
	public const int ac = 28;
	public const int ang = 29;
	public const int ae = 30;
	public const int af = 31;
	/// <summary>
	/// Values 100 and 101 have no case in getObjectName, so their element names come from
	/// otherQuery, set through SetSpecialQueryType; 100 counts as a transaction query and 101 (ah)
	/// as a list query.
	/// </summary>
	public const int anh = 100;
	public const int ah = 101;
	// ItemType values
	public const int ani = 0;
	public const int anj = 1;
	public const int ak = 2;
	public const int ank = 3;
	public const int am = 4;
	public const int an = 5;
	public const int ao = 6;
	public const int anl = 7;
	public const int anm = 8;
	public const int ann = 9;
	public const int ano = 10;
	public const int at = 11;
	/// <summary>
	/// au (12) is the exclusive upper bound used by SetItemType, so item types 0 to 11 are
	/// accepted. The same constant is compared with the query type elsewhere, where 12 is the
	/// customer query.
	/// </summary>
	public const int au = 12;
	// PaidStatus values
	public const int anp = 1;
	public const int aw = 2;
	public const int anq = 3;
	// ActiveStatus values
	public const int anr = 1;
	public const int ans = 2;
	public const int a0 = 3;
	//Fields
	internal int ant;

	/// <summary>
	/// Object name used when the query type, or for item queries the item type, has no fixed name
	/// in getObjectName.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d otherQuery;
	private int maxResults;
	private nsoftware.core.j2cs.ibq42d modifiedDateStart;
	private nsoftware.core.j2cs.ibq42d modifiedDateEnd;
	private int activeStatus;
	private nsoftware.core.j2cs.ibq42d nameRangeStart;
	private nsoftware.core.j2cs.ibq42d nameRangeEnd;
	private nsoftware.core.j2cs.ibq42d nameContains;
	private nsoftware.core.j2cs.ibq42d nameStartsWith;
	private nsoftware.core.j2cs.ibq42d nameEndsWith;
	/// <summary>
	/// Zero counts as unset in buildListFilter, so a zero bound cannot be requested; a non-zero
	/// value goes through formatAmount.
	/// </summary>
	private int totalBalanceMin;
	private int totalBalanceMax;
	/// <summary>
	/// Always stored in the form produced by formatDate, unlike the modified-date bounds, which can
	/// be kept as given.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d txnDateStart;
	private nsoftware.core.j2cs.ibq42d txnDateEnd;
	private nsoftware.core.j2cs.ibq42d refNumberRangeStart;
	private nsoftware.core.j2cs.ibq42d refNumberRangeEnd;
	private nsoftware.core.j2cs.ibq42d refNumberContains;
	private nsoftware.core.j2cs.ibq42d refNumberStartsWith;
	private nsoftware.core.j2cs.ibq42d refNumberEndsWith;
	/// <summary>
	/// SetEntityName and SetEntityId each clear the other, so through those setters at most one of
	/// the two entity filters is ever written.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d entityName;
	private nsoftware.core.j2cs.ibq42d entityId;
	private nsoftware.core.j2cs.ibq42d accountName;
	private int paidStatus;
	/// <summary>
	/// IDs captured by jc during the last parse, one at most per record; read by GetResultId.
	/// </summary>
	protected internal nsoftware.core.j2cs.ibq42v bq;
	/// <summary>
	/// Record texts captured by jc during the last parse; counted by GetResultCount, read by
	/// GetResultAggregate, and null until the first parse.
	/// </summary>
	protected internal nsoftware.core.j2cs.ibq42v br;
	/// <summary>
	/// Returns every criterion, the query type and the iterator state to their defaults, but leaves
	/// bq and br alone, so results from the last search stay readable after Reset or aq.
	/// includeLineItems and iterateResults are the only flags that default to true. Because the
	/// query type goes back to 0, a search right after this throws code 201 until SetQueryType is
	/// called again.
	/// </summary>
	internal void ResetCriteria() {
		iterateResults = true;
		iteratorId = nsoftware.core.j2cs.ibq42d.a("");
		remainingCount = 0;
		itemType = 0;
		refNumberCaseSensitive = false;
		refNumber = nsoftware.core.j2cs.ibq42d.a("");
		includeLinkedTxns = false;
		includeLineItems = true;
		ant = 0;
		maxResults = 0;
		modifiedDateStart = nsoftware.core.j2cs.ibq42d.a("");
		modifiedDateEnd = nsoftware.core.j2cs.ibq42d.a("");
		activeStatus = 0;
		nameRangeStart = nsoftware.core.j2cs.ibq42d.a("");
		nameRangeEnd = nsoftware.core.j2cs.ibq42d.a("");
		nameContains = nsoftware.core.j2cs.ibq42d.a("");
		nameStartsWith = nsoftware.core.j2cs.ibq42d.a("");
		nameEndsWith = nsoftware.core.j2cs.ibq42d.a("");
		totalBalanceMin = 0;
		totalBalanceMax = 0;
		txnDateStart = nsoftware.core.j2cs.ibq42d.a("");
		txnDateEnd = nsoftware.core.j2cs.ibq42d.a("");
		refNumberRangeStart = nsoftware.core.j2cs.ibq42d.a("");
		refNumberRangeEnd = nsoftware.core.j2cs.ibq42d.a("");
		refNumberContains = nsoftware.core.j2cs.ibq42d.a("");
		refNumberStartsWith = nsoftware.core.j2cs.ibq42d.a("");
		refNumberEndsWith = nsoftware.core.j2cs.ibq42d.a("");
		entityName = nsoftware.core.j2cs.ibq42d.a("");
		entityId = nsoftware.core.j2cs.ibq42d.a("");
		accountName = nsoftware.core.j2cs.ibq42d.a("");
		paidStatus = 0;
		otherQuery = nsoftware.core.j2cs.ibq42d.a("");
		findWithChildren = false;
	}

	/// <summary>
	/// These initial values match the defaults in ResetCriteria; the constructor calls
	/// ResetCriteria anyway, so the two places need to stay in step.
	/// </summary>
	private int itemType = 0;
	private bool refNumberCaseSensitive = false;
	private nsoftware.core.j2cs.ibq42d refNumber = nsoftware.core.j2cs.ibq42d.a("");
	private bool includeLinkedTxns = false;
	private bool includeLineItems = true;
	private bool findWithChildren = false;
	/// <summary>
	/// When true, and ar("5.0") holds with maxResults above zero, the first request carries
	/// iterator="Start"; GetNextResults refuses to run while this is false.
	/// </summary>
	private bool iterateResults = true;
	/// <summary>
	/// Copied from the iteratorRemainingCount attribute after each parse; GetNextResults needs it
	/// above zero.
	/// </summary>
	private int remainingCount = 0;
	private nsoftware.core.j2cs.ibq42d iteratorId = nsoftware.core.j2cs.ibq42d.a("");

	//constructors
	public ibq42e8(object A_0, object A_1) : base(A_1) {
		// A_1 goes to the base constructor. A_0 is stored in base.bo only when it is an ibq42de;
		// otherwise bo keeps whatever the base set. ResetCriteria runs last so that every
		// criterion starts from its default.
		if (A_0 is ibq42de) {
			base.bo = (ibq42de)A_0;
		}

		ResetCriteria();
	}

	//methods
	public void SetRefNumber(nsoftware.core.j2cs.ibq42d A_0) {
		refNumber = A_0;
	}

	public void SetIncludeLinkedTxns(bool A_0) {
		includeLinkedTxns = A_0;
	}

	public void SetIncludeLineItems(bool A_0) {
		includeLineItems = A_0;
	}

	public nsoftware.core.j2cs.ibq42d GetRefNumber() {
		nsoftware.core.j2cs.ibq42d result = refNumber;
		return result;
	}

	public bool GetIncludeLinkedTxns() {
		bool result = includeLinkedTxns;
		return result;
	}

	public bool GetIncludeLineItems() {
		bool result = includeLineItems;
		return result;
	}

	/// <summary>
	/// Stores the query type with no range check. An unknown value passes validateQueryType, gets
	/// no filter in SearchRequest, and takes otherQuery as its element name.
	/// </summary>
	public void SetQueryType(int A_0) {
		ant = A_0;
	}

	/// <summary>
	/// Zero leaves MaxReturned out of the first request and turns off the iterator attribute.
	/// GetNextResults writes MaxReturned with this value even when it is zero.
	/// </summary>
	public void SetMaxResults(int A_0) {
		maxResults = A_0;
	}

	/// <summary>
	/// When b() is 19 and b(10) is 'T', the value is kept unchanged; every other value is rewritten
	/// through formatDate. SetModifiedDateEnd follows the same rule.
	/// </summary>
	public void SetModifiedDateStart(nsoftware.core.j2cs.ibq42d A_0) {
		if ((((A_0.b() == 19) && (A_0.b(10) == 'T')))) {
			modifiedDateStart = A_0;
		}
		else {
			modifiedDateStart = formatDate(A_0);
		}
	}

	public void SetModifiedDateEnd(nsoftware.core.j2cs.ibq42d A_0) {
		if ((((A_0.b() == 19) && (A_0.b(10) == 'T')))) {
			modifiedDateEnd = A_0;
		}
		else {
			modifiedDateEnd = formatDate(A_0);
		}
	}

	/// <summary>
	/// Transaction dates, unlike modified dates, always go through formatDate and have no
	/// pass-through case.
	/// </summary>
	public void SetTransactionDateEnd(nsoftware.core.j2cs.ibq42d A_0) {
		txnDateEnd = formatDate(A_0);
	}

	public void SetTransactionDateStart(nsoftware.core.j2cs.ibq42d A_0) {
		txnDateStart = formatDate(A_0);
	}

	/// <summary>
	/// Accepts 0 to 3. A value outside that range throws ibq42cx with code 104 and leaves the
	/// stored status unchanged.
	/// </summary>
	public void SetActiveStatus(int A_0) {
		if ((((A_0 < 0) || (A_0 > 3)))) {
			throw new ibq42cx(104,nsoftware.core.j2cs.ibq42d.a("Illegal value for ActiveStatus"));
		}

		activeStatus = A_0;
	}

	public void SetNameRangeStart(nsoftware.core.j2cs.ibq42d A_0) {
		nameRangeStart = A_0;
	}

	public void SetNameRangeEnd(nsoftware.core.j2cs.ibq42d A_0) {
		nameRangeEnd = A_0;
	}

	public void SetNameContains(nsoftware.core.j2cs.ibq42d A_0) {
		nameContains = A_0;
	}

	public void SetNameStartsWith(nsoftware.core.j2cs.ibq42d A_0) {
		nameStartsWith = A_0;
	}

	public void SetNameEndsWith(nsoftware.core.j2cs.ibq42d A_0) {
		nameEndsWith = A_0;
	}

	public void SetTotalBalanceMinimum(int A_0) {
		totalBalanceMin = A_0;
	}

	public void SetTotalBalanceMaximum(int A_0) {
		totalBalanceMax = A_0;
	}

	public void SetRefNumberRangeStart(nsoftware.core.j2cs.ibq42d A_0) {
		refNumberRangeStart = A_0;
	}

	public void SetRefNumberRangeEnd(nsoftware.core.j2cs.ibq42d A_0) {
		refNumberRangeEnd = A_0;
	}

	public void SetRefNumberContains(nsoftware.core.j2cs.ibq42d A_0) {
		refNumberContains = A_0;
	}

	public void SetRefNumberStartsWith(nsoftware.core.j2cs.ibq42d A_0) {
		refNumberStartsWith = A_0;
	}

	public void SetRefNumberEndsWith(nsoftware.core.j2cs.ibq42d A_0) {
		refNumberEndsWith = A_0;
	}

	/// <summary>
	/// Clears entityId first, so a later search filters on the name only.
	/// </summary>
	public void SetEntityName(nsoftware.core.j2cs.ibq42d A_0) {
		entityId = nsoftware.core.j2cs.ibq42d.a("");
		entityName = A_0;
	}

	public void SetEntityId(nsoftware.core.j2cs.ibq42d A_0) {
		entityName = nsoftware.core.j2cs.ibq42d.a("");
		entityId = A_0;
	}

	public void SetAccountName(nsoftware.core.j2cs.ibq42d A_0) {
		accountName = A_0;
	}

	/// <summary>
	/// Accepts 0 to 3, like SetActiveStatus. The value 1 is stored but writes nothing in
	/// buildTransactionFilter.
	/// </summary>
	public void SetPaidStatus(int A_0) {
		if ((((A_0 < 0) || (A_0 > 3)))) {
			throw new ibq42cx(104,nsoftware.core.j2cs.ibq42d.a("Illegal value for PaidStatus"));
		}

		paidStatus = A_0;
	}

	/// <summary>
	/// The name stored here becomes the object name for query types without a fixed name. For
	/// example, type 100 gives a request element made of this name followed by QueryRq.
	/// </summary>
	public void SetSpecialQueryType(nsoftware.core.j2cs.ibq42d A_0) {
		otherQuery = A_0;
	}

	/// <summary>
	/// The bound is au (12), exclusive, so item types 0 to 11 are accepted, and each of them has a
	/// fixed name in getObjectName.
	/// </summary>
	public void SetItemType(int A_0) {
		if ((((A_0 < 0) || (A_0 >= au)))) {
			throw new ibq42cx(104,nsoftware.core.j2cs.ibq42d.a("Illegal value for ItemType."));
		}

		itemType = A_0;
	}

	public int GetQueryType() {
		int result = ant;
		return result;
	}

	public int GetMaxResults() {
		int result = maxResults;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetModifiedDateStart() {
		nsoftware.core.j2cs.ibq42d result = modifiedDateStart;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetModifiedDateEnd() {
		nsoftware.core.j2cs.ibq42d result = modifiedDateEnd;
		return result;
	}

	public int GetActiveStatus() {
		int result = activeStatus;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetNameRangeStart() {
		nsoftware.core.j2cs.ibq42d result = nameRangeStart;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetNameRangeEnd() {
		nsoftware.core.j2cs.ibq42d result = nameRangeEnd;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetNameContains() {
		nsoftware.core.j2cs.ibq42d result = nameContains;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetNameStartsWith() {
		nsoftware.core.j2cs.ibq42d result = nameStartsWith;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetNameEndsWith() {
		nsoftware.core.j2cs.ibq42d result = nameEndsWith;
		return result;
	}

	public int GetTotalBalanceMinimum() {
		int result = totalBalanceMin;
		return result;
	}

	public int GetTotalBalanceMaximum() {
		int result = totalBalanceMax;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetTransactionDateStart() {
		nsoftware.core.j2cs.ibq42d result = txnDateStart;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetTransactionDateEnd() {
		nsoftware.core.j2cs.ibq42d result = txnDateEnd;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetRefNumberRangeStart() {
		nsoftware.core.j2cs.ibq42d result = refNumberRangeStart;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetRefNumberRangeEnd() {
		nsoftware.core.j2cs.ibq42d result = refNumberRangeEnd;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetRefNumberContains() {
		nsoftware.core.j2cs.ibq42d result = refNumberContains;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetRefNumberStartsWith() {
		nsoftware.core.j2cs.ibq42d result = refNumberStartsWith;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetRefNumberEndsWith() {
		nsoftware.core.j2cs.ibq42d result = refNumberEndsWith;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetEntityName() {
		nsoftware.core.j2cs.ibq42d result = entityName;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetEntityId() {
		nsoftware.core.j2cs.ibq42d result = entityId;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetAccountName() {
		nsoftware.core.j2cs.ibq42d result = accountName;
		return result;
	}

	public int GetPaidStatus() {
		int result = paidStatus;
		return result;
	}

	public nsoftware.core.j2cs.ibq42d GetSpecialQueryType() {
		nsoftware.core.j2cs.ibq42d result = otherQuery;
		return result;
	}

	public int GetItemType() {
		int result = itemType;
		return result;
	}

	/// <summary>
	/// Returns 0 before any parse, while br is still null.
	/// </summary>
	public int GetResultCount() {
		int result = br == null?0:br.d();
		return result;
	}

	/// <summary>
	/// Throws code 302 while br is null, or when index is negative or not below bq.d(). Otherwise
	/// it returns the ID at that position in bq.
	/// </summary>
	public nsoftware.core.j2cs.ibq42d GetResultId(int index) {
		if ((br == null)) {
			throw new ibq42cx(302,nsoftware.core.j2cs.ibq42d.a("Array index out of bounds."));
		}

		if ((((index < 0) || (index >= bq.d())))) {
			throw new ibq42cx(302,nsoftware.core.j2cs.ibq42d.a("Array index out of bounds."));
		}

		nsoftware.core.j2cs.ibq42d result = (nsoftware.core.j2cs.ibq42d)bq.b(index);
		return result;
	}

	/// <summary>
	/// Same checks as GetResultId, but bounded by br.d(). Returns the captured record text, whose
	/// tags jc rebuilt from A_1.d() between bracket bytes, so the text can differ from the raw
	/// reply.
	/// </summary>
	public nsoftware.core.j2cs.ibq42d GetResultAggregate(int index) {
		if ((br == null)) {
			throw new ibq42cx(302,nsoftware.core.j2cs.ibq42d.a("Array index out of bounds."));
		}

		if ((((index < 0) || (index >= br.d())))) {
			throw new ibq42cx(302,nsoftware.core.j2cs.ibq42d.a("Array index out of bounds."));
		}

		nsoftware.core.j2cs.ibq42d result = (nsoftware.core.j2cs.ibq42d)br.b(index);
		return result;
	}

	public void aq() {
		ResetCriteria();
	}

	/// <summary>
	/// Passes the value through ibq42co.dq and returns its GetText(), so the stored form is
	/// whatever ibq42co produces.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d formatDate(nsoftware.core.j2cs.ibq42d A_0) {
		
        ibq42co qbDate = new ibq42co();
        qbDate.dq(A_0);
        
        nsoftware.core.j2cs.ibq42d result = qbDate.GetText();
		return result;
	}


	/// <summary>
	/// Only type 0 and a few types guarded by ar(...) checks can fail here; every other value,
	/// unknown ones included, passes. Example: type 14 with ar("2.1") false throws code 752, and
	/// with it true passes.
	/// </summary>
	private void validateQueryType() {
		switch (ant) {
			case 0 : throw new ibq42cx(201,nsoftware.core.j2cs.ibq42d.a("QueryType must be specified prior to search."));
			case 22 :  {
				if ((!ar(nsoftware.core.j2cs.ibq42d.a("4.0")))) {
					throw new ibq42cx(752,nsoftware.core.j2cs.ibq42d.a("QBXMLVersion must be 4.0 or greater for a Price Level search."));
				}

				break;

			}

			case 14 :  {
				if ((!ar(nsoftware.core.j2cs.ibq42d.a("2.1")))) {
					throw new ibq42cx(752,nsoftware.core.j2cs.ibq42d.a("QBXMLVersion must be 2.1 or greater for a Sales Order search."));
				}

				break;

			}

			case 20 :
			case 21 :  {
				if ((!ar(nsoftware.core.j2cs.ibq42d.a("2.0")))) {
					throw new ibq42cx(752,nsoftware.core.j2cs.ibq42d.a("QBXMLVersion must be 2.0 or greater for this QueryType."));
				}

				break;

			}

			case 16 :  {
				if ((!ar(nsoftware.core.j2cs.ibq42d.a("1.1")))) {
					throw new ibq42cx(752,nsoftware.core.j2cs.ibq42d.a("QBXMLVersion must be 1.1 or greater for this QueryType."));
				}

				break;

			}

			// Types 15, 17, 18 and 19 have explicit empty cases and behave the same as types with
			// no case at all.
			case 15 : {
				break;

			}

			case 17 : {
				break;

			}

			case 18 : {
				break;

			}

			case 19 : {
				break;

			}

		}
	}

	/// <summary>
	/// Clears iteratorId and remainingCount before building, so a fresh search drops any earlier
	/// iteration even if the request is never sent. For type 4 the element is InvoiceQueryRq and
	/// the filter comes from buildTransactionFilter.
	/// </summary>
	public nsoftware.core.j2cs.ibq42d SearchRequest() {
		validateQueryType();
		iteratorId = nsoftware.core.j2cs.ibq42d.a("");
		remainingCount = 0;
		nsoftware.core.j2cs.ibq42d result = bs();
		result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<"),getRequestElementName()));
		// The iterator attribute needs all three conditions: ar("5.0"), iterateResults and a
		// positive maxResults. With maxResults at 0 the search is a single request with no
		// iteration.
		if ((((ar(nsoftware.core.j2cs.ibq42d.a("5.0"))) && (iterateResults) && (GetMaxResults() > 0)))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(" iterator=\"Start\""));
		}

		result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(">"));
		// Time tracking (15) is tested first because IsTransactionQuery excludes it and
		// IsListQuery does not include it, so it needs its own builder. Types that match none of
		// the three branches get no filter.
		if (ant == 15) {
			result = nsoftware.core.j2cs.ibq42d.a(result, buildTimeTrackingFilter());
		}
		else if (IsListQuery()) {
			result = nsoftware.core.j2cs.ibq42d.a(result, buildListFilter());
		}
		else if (IsTransactionQuery()) {
			result = nsoftware.core.j2cs.ibq42d.a(result, buildTransactionFilter());
		}

		// OwnerID is written only when ar("2.0") holds, bx() is false, and the type is not 15,
		// 100, 101 or 22 to 31. Example: types 4 and 18 get it under those conditions; type 24
		// never does.
		if (ar(nsoftware.core.j2cs.ibq42d.a("2.0")) && !bx() && (ant != 15) && (ant != 100) && (ant != ah) && (ant != 22) && (ant != 23) && (ant != y) && (ant != 25) && (ant != aa) && (ant != 27) && (ant != ac) && (ant != 29) && (ant != ae) && (ant != af)) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<OwnerID>0</OwnerID>"));
		}

		result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("</"),getRequestElementName()),nsoftware.core.j2cs.ibq42d.a(">")));
		result = nsoftware.core.j2cs.ibq42d.a(result, by());
		return result;
	}

	public void Search() {
		nsoftware.core.j2cs.ibq42d vXml = SearchRequest();
		nsoftware.core.j2cs.ibq42d vResponse = ax(vXml);
		@as(nsoftware.core.j2cs.ibq42d.a("Parsing XML Response."));
		parseResponse(vResponse);
	}

	public void Reset() {
		ResetCriteria();
	}

	/// <summary>
	/// Maps the query type to the object name shared by the request and response element names. For
	/// type 18 the name comes from itemType instead; for example, itemType 2 gives ItemInventory.
	/// Types without a case, such as 100 and 101, fall back to otherQuery.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d getObjectName() {
		nsoftware.core.j2cs.ibq42d msgName;
		int switchExpr0 = ant;
		switch (switchExpr0) {
			case 12:
				msgName = nsoftware.core.j2cs.ibq42d.a("Customer");
				break;
			case 1:
				msgName = nsoftware.core.j2cs.ibq42d.a("Vendor");
				break;
			case 2:
				msgName = nsoftware.core.j2cs.ibq42d.a("Employee");
				break;
			case 3:
				msgName = nsoftware.core.j2cs.ibq42d.a("Bill");
				break;
			case 4:
				msgName = nsoftware.core.j2cs.ibq42d.a("Invoice");
				break;
			case 7:
				msgName = nsoftware.core.j2cs.ibq42d.a("SalesReceipt");
				break;
			case 8:
				msgName = nsoftware.core.j2cs.ibq42d.a("PurchaseOrder");
				break;
			case 5:
				msgName = nsoftware.core.j2cs.ibq42d.a("CreditMemo");
				break;
			case 6:
				msgName = nsoftware.core.j2cs.ibq42d.a("VendorCredit");
				break;
			case 9:
				msgName = nsoftware.core.j2cs.ibq42d.a("Check");
				break;
			case 10:
				msgName = nsoftware.core.j2cs.ibq42d.a("CreditCardCredit");
				break;
			case 11:
				msgName = nsoftware.core.j2cs.ibq42d.a("CreditCardCharge");
				break;
			case 13:
				msgName = nsoftware.core.j2cs.ibq42d.a("Estimate");
				break;
			case 14:
				msgName = nsoftware.core.j2cs.ibq42d.a("SalesOrder");
				break;
			case 15:
				msgName = nsoftware.core.j2cs.ibq42d.a("TimeTracking");
				break;
			case 16:
				msgName = nsoftware.core.j2cs.ibq42d.a("ReceivePayment");
				break;
			case 17:
				msgName = nsoftware.core.j2cs.ibq42d.a("JournalEntry");
				break;
			case 19:
				msgName = nsoftware.core.j2cs.ibq42d.a("Account");
				break;
			case 20:
				msgName = nsoftware.core.j2cs.ibq42d.a("Deposit");
				break;
			case 21:
				msgName = nsoftware.core.j2cs.ibq42d.a("InventoryAdjustment");
				break;
			case 22:
				msgName = nsoftware.core.j2cs.ibq42d.a("PriceLevel");
				break;

			case 18:
				int switchExpr1 = itemType;
				switch (switchExpr1) {
					case 0:
						msgName = nsoftware.core.j2cs.ibq42d.a("Item");
						break;
					case 1:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemService");
						break;
					case 2:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemInventory");
						break;
					case 3:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemNonInventory");
						break;
					case 4:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemPayment");
						break;
					case 5:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemDiscount");
						break;
					case 6:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemSalesTax");
						break;
					case 7:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemSubtotal");
						break;
					case 8:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemOtherCharge");
						break;
					case 9:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemInventoryAssembly");
						break;
					case 10:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemGroup");
						break;
					case 11:
						msgName = nsoftware.core.j2cs.ibq42d.a("ItemSalesTaxGroup");
						break;
					default:
						msgName = otherQuery;
						break;
				}
				break;

			case 23:
				msgName = nsoftware.core.j2cs.ibq42d.a("Class");
				break;
			case 24:
				msgName = nsoftware.core.j2cs.ibq42d.a("CustomerType");
				break;
			case 25:
				msgName = nsoftware.core.j2cs.ibq42d.a("JobType");
				break;
			case 26:
				msgName = nsoftware.core.j2cs.ibq42d.a("PaymentMethod");
				break;
			case 27:
				msgName = nsoftware.core.j2cs.ibq42d.a("PayrollItemWage");
				break;
			case 28:
				msgName = nsoftware.core.j2cs.ibq42d.a("SalesTaxCode");
				break;
			case 29:
				msgName = nsoftware.core.j2cs.ibq42d.a("ShipMethod");
				break;
			case 30:
				msgName = nsoftware.core.j2cs.ibq42d.a("SalesRep");
				break;
			case 31:
				msgName = nsoftware.core.j2cs.ibq42d.a("VendorType");
				break;
			default:
				msgName = otherQuery;
				break;
		}

		return msgName;
	}

	private nsoftware.core.j2cs.ibq42d getResponseElementName() {
		nsoftware.core.j2cs.ibq42d result;
		// Item queries match record tags through the Item*Ret pattern that jc.a handles, so each
		// item subtype's record tag is accepted rather than a single fixed name.
		if ((ant == 18)) {
			result = nsoftware.core.j2cs.ibq42d.a("Item*Ret");
		}
		else {
			// Example: type 4 gives InvoiceRet, the tag that jc collects as one record.
			result = nsoftware.core.j2cs.ibq42d.a(getObjectName(), nsoftware.core.j2cs.ibq42d.a("Ret"));
		}

		return result;
	}

	private nsoftware.core.j2cs.ibq42d getRequestElementName() {
		nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(getObjectName(), nsoftware.core.j2cs.ibq42d.a("QueryRq"));
		return result;
	}

	/// <summary>
	/// True for 1, 2, 12, 18, 19, 22 to 31 and 101; these are the types that SearchRequest sends
	/// through buildListFilter.
	/// </summary>
	internal bool IsListQuery() {
		bool result = (ant == au) || (ant == 1) || (ant == 2) || (ant == ah) || (ant == 18) || (ant == 22) || (ant == 18) || (ant == 22) || (ant == 23) || (ant == y) || (ant == 25) || (ant == aa) || (ant == 27) || (ant == ac) || (ant == 29) || (ant == ae) || (ant == af) || (ant == 19);
		return result;
	}

	internal bool IsTransactionQuery() {
		// Covers 3 to 11, 13, 14, 16, 17, 20, 21 and 100; the final test removes 15, even though
		// it lies in 13 to 17. Example: 14 is inside 13 to 17 and is not 15, so the result is
		// true; 12 fails the first range and matches no other term, so the result is false.
		bool result = (((ant > 2) && (ant < au)) || (ant == 100) || (ant == 20) || (ant == 21) || ((ant >= 13) && (ant <= 17))) && (ant != 15);
		return result;
	}

	/// <summary>
	/// Converts the integer through ibq42gl.SetCentsUnmarked and returns dr(), the text placed
	/// inside the Amount element.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d formatAmount(int A_0) {
		
        ibq42gl amount = new ibq42gl();
        amount.SetCentsUnmarked(A_0);
        
		nsoftware.core.j2cs.ibq42d result = amount.dr();
		return result;
	}

	/// <summary>
	/// Writes nothing unless at least one bound passes the check; either bound may appear alone
	/// inside ModifiedDateRangeFilter. The time-tracking and transaction builders use this, while
	/// list queries write the two bounds without the wrapper.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d buildModifiedDateFilter() {
		nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a("");
		if (((!modifiedDateStart.c("")) || (!modifiedDateEnd.c("")))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<ModifiedDateRangeFilter>"));
			if ((!modifiedDateStart.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<FromModifiedDate>"),modifiedDateStart),nsoftware.core.j2cs.ibq42d.a("</FromModifiedDate>")));
			}

			if ((!modifiedDateEnd.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<ToModifiedDate>"),modifiedDateEnd),nsoftware.core.j2cs.ibq42d.a("</ToModifiedDate>")));
			}

			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("</ModifiedDateRangeFilter>"));
		}

		return result;
	}

	/// <summary>
	/// Same shape as buildModifiedDateFilter, for the transaction-date bounds.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d buildTxnDateFilter() {
		nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a("");
		if (((!txnDateStart.c("")) || (!txnDateEnd.c("")))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<TxnDateRangeFilter>"));
			if ((!txnDateStart.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<FromTxnDate>"),txnDateStart),nsoftware.core.j2cs.ibq42d.a("</FromTxnDate>")));
			}

			if ((!txnDateEnd.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<ToTxnDate>"),txnDateEnd),nsoftware.core.j2cs.ibq42d.a("</ToTxnDate>")));
			}

			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("</TxnDateRangeFilter>"));
		}

		return result;
	}

	/// <summary>
	/// Writes MaxReturned, the modified-date range, the transaction-date range, then a
	/// TimeTrackingEntityFilter by name and one by ID. Name and ID values go through ibq42i.b;
	/// dates do not.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d buildTimeTrackingFilter() {
		nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a("");
		if ((maxResults != 0)) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(("<MaxReturned>" + maxResults) + ("</MaxReturned>")));
		}

		result = nsoftware.core.j2cs.ibq42d.a(result, buildModifiedDateFilter());
		result = nsoftware.core.j2cs.ibq42d.a(result, buildTxnDateFilter());
		if ((!entityName.c(""))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<TimeTrackingEntityFilter><FullName>"),ibq42i.b(entityName)),nsoftware.core.j2cs.ibq42d.a("</FullName></TimeTrackingEntityFilter>")));
		}

		if ((!entityId.c(""))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<TimeTrackingEntityFilter><ListID>"),ibq42i.b(entityId)),nsoftware.core.j2cs.ibq42d.a("</ListID></TimeTrackingEntityFilter>")));
		}

		return result;
	}

	/// <summary>
	/// Writes its elements in this order: MaxReturned, ActiveStatus, modified-date bounds, one name
	/// filter, then a balance filter for the customer and vendor types.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d buildListFilter() {
		nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a("");
		if ((maxResults != 0)) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(("<MaxReturned>" + maxResults) + ("</MaxReturned>")));
		}

		if ((activeStatus == 1)) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<ActiveStatus>ActiveOnly</ActiveStatus>"));
		}

		if ((activeStatus == 2)) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<ActiveStatus>InactiveOnly</ActiveStatus>"));
		}

		if ((activeStatus == 3)) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<ActiveStatus>All</ActiveStatus>"));
		}

		if ((!modifiedDateStart.c(""))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<FromModifiedDate>"),modifiedDateStart),nsoftware.core.j2cs.ibq42d.a("</FromModifiedDate>")));
		}

		if ((!modifiedDateEnd.c(""))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<ToModifiedDate>"),modifiedDateEnd),nsoftware.core.j2cs.ibq42d.a("</ToModifiedDate>")));
		}

		// Only one name filter is written, chosen in this order: contains, starts-with, ends-with,
		// then range. Example: with both nameContains and nameStartsWith set, only the Contains
		// filter appears.
		if ((!nameContains.c(""))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<NameFilter><MatchCriterion>Contains</MatchCriterion><Name>"),ibq42i.b(nameContains)),nsoftware.core.j2cs.ibq42d.a("</Name></NameFilter>")));
		}
		else if ((!nameStartsWith.c(""))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<NameFilter><MatchCriterion>StartsWith</MatchCriterion><Name>"),ibq42i.b(nameStartsWith)),nsoftware.core.j2cs.ibq42d.a("</Name></NameFilter>")));
		}
		else if ((!nameEndsWith.c(""))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<NameFilter><MatchCriterion>EndsWith</MatchCriterion><Name>"),ibq42i.b(nameEndsWith)),nsoftware.core.j2cs.ibq42d.a("</Name></NameFilter>")));
		}
		else if ((!nameRangeStart.c("")) || (!nameRangeEnd.c(""))) {
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<NameRangeFilter>"));
			if ((!nameRangeStart.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<FromName>"),ibq42i.b(nameRangeStart)),nsoftware.core.j2cs.ibq42d.a("</FromName>")));
			}

			if ((!nameRangeEnd.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<ToName>"),ibq42i.b(nameRangeEnd)),nsoftware.core.j2cs.ibq42d.a("</ToName>")));
			}

			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("</NameRangeFilter>"));
		}

		// Balance filters apply only to types 12 and 1; other list types ignore both bounds. Zero
		// counts as unset, and having both bounds non-zero throws code 501 at build time.
		if (((ant == au) || (ant == 1))) {
			if ((((totalBalanceMin != 0) && (totalBalanceMax != 0)))) {
				throw new ibq42cx(501,nsoftware.core.j2cs.ibq42d.a("Only one of TotalBalanceMinimum and TotalBalanceMaximum may be specified"));
			}

			if ((totalBalanceMin != 0)) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<TotalBalanceFilter><Operator>GreaterThanEqual</Operator><Amount>"),formatAmount(totalBalanceMin)),nsoftware.core.j2cs.ibq42d.a("</Amount></TotalBalanceFilter>")));
			}

			if ((totalBalanceMax != 0)) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<TotalBalanceFilter><Operator>LessThanEqual</Operator><Amount>"),formatAmount(totalBalanceMax)),nsoftware.core.j2cs.ibq42d.a("</Amount></TotalBalanceFilter>")));
			}
		}

		return result;
	}

	/// <summary>
	/// Has two exclusive shapes. A set refNumber gives a lookup by reference number alone, which
	/// ignores MaxReturned, dates, entity, account, the other ref-number filters and paid status.
	/// Otherwise every set criterion is written in a fixed order.
	/// </summary>
	private nsoftware.core.j2cs.ibq42d buildTransactionFilter() {
		nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a("");
		nsoftware.core.j2cs.ibq42d result2;
		if ((!refNumber.c(""))) {
			// A case-sensitive lookup needs ar("4.0"). The flag is only set through the
			// RefNumberCaseSensitive setting in dw.
			if (((refNumberCaseSensitive) && (!ar(nsoftware.core.j2cs.ibq42d.a("4.0"))))) {
				throw new ibq42cx(752,nsoftware.core.j2cs.ibq42d.a("QBXMLVersion must be 4.0 or greater to use case-sensitive reference numbers."));
			}

			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(((refNumberCaseSensitive)?"<RefNumberCaseSensitive>":"<RefNumber>")));
			result = nsoftware.core.j2cs.ibq42d.a(result, ibq42i.b(refNumber));
			result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(((refNumberCaseSensitive)?"</RefNumberCaseSensitive>":"</RefNumber>")));
			// IncludeLineItems is written as true or false whenever bx() is false, while
			// IncludeLinkedTxns appears only when it is true.
			if ((!bx())) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<IncludeLineItems>" + ((GetIncludeLineItems())?"true":"false") + "</IncludeLineItems>"));
			}

			if ((includeLinkedTxns)) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<IncludeLinkedTxns>true</IncludeLinkedTxns>"));
			}

			result2 = result;
		}
		else {
			if ((maxResults != 0)) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(("<MaxReturned>" + maxResults) + ("</MaxReturned>")));
			}

			result = nsoftware.core.j2cs.ibq42d.a(result, buildModifiedDateFilter());
			result = nsoftware.core.j2cs.ibq42d.a(result, buildTxnDateFilter());
			if ((!entityName.c(""))) {
				// findWithChildren switches both the name filter and the ID filter to their
				// WithChildren element form.
				if ((findWithChildren)) {
					result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<EntityFilter><FullNameWithChildren>"),ibq42i.b(entityName)),nsoftware.core.j2cs.ibq42d.a("</FullNameWithChildren></EntityFilter>")));
				}
				else {
					result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<EntityFilter><FullName>"),ibq42i.b(entityName)),nsoftware.core.j2cs.ibq42d.a("</FullName></EntityFilter>")));
				}
			}

			if ((!entityId.c(""))) {
				// Searching by ID needs ar("2.0"). The check runs only when entityId is set, after
				// the earlier elements are already built.
				if ((!ar(nsoftware.core.j2cs.ibq42d.a("2.0")))) {
					throw new ibq42cx(752,nsoftware.core.j2cs.ibq42d.a("QBXMLVersion must be 2.0 or greater to search by EntityId."));
				}

				if ((findWithChildren)) {
					result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<EntityFilter><ListIDWithChildren>"),ibq42i.b(entityId)),nsoftware.core.j2cs.ibq42d.a("</ListIDWithChildren></EntityFilter>")));
				}
				else {
					result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<EntityFilter><ListID>"),ibq42i.b(entityId)),nsoftware.core.j2cs.ibq42d.a("</ListID></EntityFilter>")));
				}
			}

			if ((!accountName.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<AccountFilter><FullName>"),ibq42i.b(accountName)),nsoftware.core.j2cs.ibq42d.a("</FullName></AccountFilter>")));
			}

			// Same first-match priority as the name filter: contains, starts-with, ends-with, then
			// range.
			if ((!refNumberContains.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<RefNumberFilter><MatchCriterion>Contains</MatchCriterion><RefNumber>"),ibq42i.b(refNumberContains)),nsoftware.core.j2cs.ibq42d.a("</RefNumber></RefNumberFilter>")));
			}
			else if ((!refNumberStartsWith.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<RefNumberFilter><MatchCriterion>StartsWith</MatchCriterion><RefNumber>"),ibq42i.b(refNumberStartsWith)),nsoftware.core.j2cs.ibq42d.a("</RefNumber></RefNumberFilter>")));
			}
			else if ((!refNumberEndsWith.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<RefNumberFilter><MatchCriterion>EndsWith</MatchCriterion><RefNumber>"),ibq42i.b(refNumberEndsWith)),nsoftware.core.j2cs.ibq42d.a("</RefNumber></RefNumberFilter>")));
			}
			else if ((!refNumberRangeStart.c("")) || (!refNumberRangeEnd.c(""))) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<RefNumberRangeFilter>"));
				if ((!refNumberRangeStart.c(""))) {
					result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<FromRefNumber>"),ibq42i.b(refNumberRangeStart)),nsoftware.core.j2cs.ibq42d.a("</FromRefNumber>")));
				}

				if ((!refNumberRangeEnd.c(""))) {
					result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<ToRefNumber>"),ibq42i.b(refNumberRangeEnd)),nsoftware.core.j2cs.ibq42d.a("</ToRefNumber>")));
				}

				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("</RefNumberRangeFilter>"));
			}

			// Paid status applies only to types 4 and 3. A paidStatus of 2 gives PaidOnly, 3 gives
			// NotPaidOnly, and 0 or 1 give nothing.
			if (((ant == 4) || (ant == 3))) {
				if ((paidStatus == 2)) {
					result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<PaidStatus>PaidOnly</PaidStatus>"));
				}

				if ((paidStatus == 3)) {
					result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<PaidStatus>NotPaidOnly</PaidStatus>"));
				}
			}

			if ((!bx())) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<IncludeLineItems>" + ((GetIncludeLineItems())?"true":"false") + "</IncludeLineItems>"));
			}

			if ((includeLinkedTxns)) {
				result = nsoftware.core.j2cs.ibq42d.a(result, nsoftware.core.j2cs.ibq42d.a("<IncludeLinkedTxns>true</IncludeLinkedTxns>"));
			}

			result2 = result;
		}

		return result2;
	}

	private void parseResponse(nsoftware.core.j2cs.ibq42d A_0) {
		
        // A new jc is made for each reply, so results never pile up across calls. Status 0 parses
        // records; status 1 returns without parsing, leaving bq and br as the new jc's unfilled
        // lists; any higher status throws through a(vRes, aoh, 4). qbParser.a(bx()) decides
        // whether the SignonMsgsRs status is checked first.
        ibq42e8.jc qbParser = new ibq42e8.jc();
        qbParser.a(bx());
		int vRes = qbParser.b(A_0,getResponseElementName());
        if (vRes > 1) {
            throw a(vRes, qbParser.aoh, 4);
        }
        
        bq = qbParser.e;
        br = qbParser.d;        
        // The iterator ID and count are copied only after b returns without throwing, so
        // GetNextResults always continues from the latest batch.
        SetIteratorId(qbParser.n);
        SetRemainingResults(qbParser.o);
	}

	/// <summary>
	/// Handles settings by name through A_0.a(name). When A_0.a() is true the current value is
	/// returned as text; otherwise the new value from A_0.g() or A_0.b() is stored and ibq42d.a("")
	/// is returned. Names not listed here go to base.dw.
	/// </summary>
	protected internal override nsoftware.core.j2cs.ibq42d dw(ibq42bg A_0) {
		// SearchAggregate can only be read and returns the text SearchRequest builds; reading it
		// also clears iteratorId and remainingCount as a side effect.
		if ((A_0.a(nsoftware.core.j2cs.ibq42d.a("SearchAggregate")))) {
			if ((A_0.a())) {
				return SearchRequest();
			}

		}
		else if ((A_0.a(nsoftware.core.j2cs.ibq42d.a("RefNumberCaseSensitive")))) {
			if ((!A_0.a())) {
				refNumberCaseSensitive = A_0.g();
			}
			else {
				return nsoftware.core.j2cs.ibq42d.a((refNumberCaseSensitive)? "True":"False");
			}

		}
		else if ((A_0.a(nsoftware.core.j2cs.ibq42d.a("EntityID")))) {
			// Goes through SetEntityId, so setting an ID also clears entityName.
			if ((!A_0.a())) {
				SetEntityId(A_0.b());
			}
			else {
				return GetEntityId();
			}

		}
		else if ((A_0.a(nsoftware.core.j2cs.ibq42d.a("IterateResults")))) {
			if ((!A_0.a())) {
				iterateResults = A_0.g();
			}
			else {
				return nsoftware.core.j2cs.ibq42d.a((iterateResults)? "True":"False");
			}

		}
		else if ((A_0.a(nsoftware.core.j2cs.ibq42d.a("IteratorId")))) {
			// Setting IteratorId by hand lets GetNextResults continue an iteration, although
			// remainingCount must also be above zero.
			if ((!A_0.a())) {
				SetIteratorId(A_0.b());
			}
			else {
				return GetIteratorId();
			}

		}
		else if ((A_0.a(nsoftware.core.j2cs.ibq42d.a("FindWithChildren")))) {
			// The read check comes first here; any other call stores A_0.g().
			if ((A_0.a())) {
				return nsoftware.core.j2cs.ibq42d.a((findWithChildren)? "True":"False");
			}

			findWithChildren = A_0.g();
		}
		else {
			return base.dw(A_0);
		}

		return nsoftware.core.j2cs.ibq42d.a("");
	}

	public void SetIteratorId(nsoftware.core.j2cs.ibq42d A_0) {
		iteratorId = A_0;
	}

	public void SetRemainingResults(int A_0) {
		remainingCount = A_0;
	}

	public nsoftware.core.j2cs.ibq42d GetIteratorId() {
		nsoftware.core.j2cs.ibq42d result = iteratorId;
		return result;
	}

	public int GetRemainingResults() {
		int result = remainingCount;
		return result;
	}

	/// <summary>
	/// Continues an iteration started by an iterated search. The checks run in order: the cb.l()
	/// and zu condition (code 999), a remaining count above zero (201), ar("5.0") (752),
	/// iterateResults (201), a set query type (201), and a type that supports iteration (201).
	/// </summary>
	public void GetNextResults() {
		if ((cb.l().c("")) && (zu.c(""))) {
			throw new ibq42cx(999,nsoftware.core.j2cs.ibq42d.a("You must open a persistant connection before calling this method."));
		}

		if ((GetRemainingResults() <= 0)) {
			throw new ibq42cx(201,nsoftware.core.j2cs.ibq42d.a("No results left to retrieve."));
		}

		if ((!ar(nsoftware.core.j2cs.ibq42d.a("5.0")))) {
			throw new ibq42cx(752,nsoftware.core.j2cs.ibq42d.a("QBXMLVersion must be at least 5.0 to use this feature."));
		}

		if ((!iterateResults)) {
			throw new ibq42cx(201,nsoftware.core.j2cs.ibq42d.a("You must set the IterateResults configuration setting to True to use this feature."));
		}

		if ((ant == 0)) {
			throw new ibq42cx(201,nsoftware.core.j2cs.ibq42d.a("QueryType must be specified prior to search."));
		}

		// Types 2, 10, 19 and 22 to 31 are refused; for example, 24 lies in 22 to 31 and throws.
		if (((ant == 2) || (ant == 10) || (ant == 19) || (((ant >= 22) && (ant <= af))))) {
			throw new ibq42cx(201,nsoftware.core.j2cs.ibq42d.a("This QueryType does not support Iterator Queries."));
		}

		nsoftware.core.j2cs.ibq42d vReq = bs();
		vReq = nsoftware.core.j2cs.ibq42d.a(vReq, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<"),getRequestElementName()));
		vReq = nsoftware.core.j2cs.ibq42d.a(vReq, nsoftware.core.j2cs.ibq42d.a(" iterator=\"Continue\" iteratorID=\""));
		vReq = nsoftware.core.j2cs.ibq42d.a(vReq, nsoftware.core.j2cs.ibq42d.a(GetIteratorId(),nsoftware.core.j2cs.ibq42d.a("\">")));
		// The continuation carries no filter criteria, only MaxReturned and the line-item and
		// linked-transaction flags. IncludeLineItems is written only when true here, unlike in
		// buildTransactionFilter.
		vReq = nsoftware.core.j2cs.ibq42d.a(vReq, nsoftware.core.j2cs.ibq42d.a(("<MaxReturned>" + GetMaxResults()) + ("</MaxReturned>")));
		if ((IsTransactionQuery())) {
			if ((!bx()) && (GetIncludeLineItems())) {
				vReq = nsoftware.core.j2cs.ibq42d.a(vReq, nsoftware.core.j2cs.ibq42d.a("<IncludeLineItems>true</IncludeLineItems>"));
			}

			if ((GetIncludeLinkedTxns())) {
				vReq = nsoftware.core.j2cs.ibq42d.a(vReq, nsoftware.core.j2cs.ibq42d.a("<IncludeLinkedTxns>true</IncludeLinkedTxns>"));
			}
		}

		// Unlike in SearchRequest, OwnerID is written here with no condition.
		vReq = nsoftware.core.j2cs.ibq42d.a(vReq, nsoftware.core.j2cs.ibq42d.a("<OwnerID>0</OwnerID>"));
		vReq = nsoftware.core.j2cs.ibq42d.a(vReq, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("</"),getRequestElementName()),nsoftware.core.j2cs.ibq42d.a(">")));
		vReq = nsoftware.core.j2cs.ibq42d.a(vReq, by());
		// The reply replaces bq, br, iteratorId and remainingCount through parseResponse.
		nsoftware.core.j2cs.ibq42d vResp = ax(vReq);
		@as(nsoftware.core.j2cs.ibq42d.a("Parsing XML Response."));
		parseResponse(vResp);
	}


   	// qbParser
    internal class jc : ibq42cj {

		/// <summary>
		/// jc receives ibq42c4 callbacks: start, text and end copy each matching record into a
		/// buffer and pick out one ID per record, while b first checks status attributes by text
		/// search and only then runs the parser. ba compares depth with this value to read the
		/// iterator attributes.
		/// </summary>
		private const int IteratorDepth = 3;

		/// <summary>
		/// Status message found by checkStatus; parseResponse passes it to the exception it raises
		/// for statuses above 1.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d aoh;
		private nsoftware.core.j2cs.ibq42d response;
		private nsoftware.core.j2cs.ibq42d recordElement;
		/// <summary>
		/// awaitingRecord, inRecord, seekingId and captureId act as a small state machine: waiting
		/// for a record tag, copying a record, looking for the tag before the ID text, and taking
		/// the next text chunk as the ID.
		/// </summary>
		private bool awaitingRecord;
		private bool inRecord;
		private bool seekingId;
		private bool captureId;
		private ibq42ap recordBuffer;
		private ibq42c4 parser;
		/// <summary>
		/// Set in bd when a record ends with an ID still pending. b throws it after the parser
		/// returns, so every record has been collected by then.
		/// </summary>
		private ibq42ez parseError;
		/// <summary>
		/// Turns on the extra SignonMsgsRs status check in b.
		/// </summary>
		public void a(bool A_0) {
			checkSignon = A_0;
		}

		/// <summary>
		/// Record texts, one for each matched record; parseResponse stores this list in br.
		/// </summary>
		public nsoftware.core.j2cs.ibq42v d = new nsoftware.core.j2cs.ibq42v();
		/// <summary>
		/// IDs, at most one per record; parseResponse stores this list in bq.
		/// </summary>
		public nsoftware.core.j2cs.ibq42v e = new nsoftware.core.j2cs.ibq42v();

		private bool checkSignon = false;
		private int depth = 0;
		/// <summary>
		/// n and o hold the iterator ID and remaining count read in ba; b resets both at the start
		/// of each parse.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d n = nsoftware.core.j2cs.ibq42d.a("");
		public int o = 0;
		
		/// <summary>
		/// Byte values for the bracket and slash characters used to rebuild tags in recordBuffer.
		/// </summary>
		private byte openBracket = 60;
		private byte closeBracket = 62;
		private byte slash = 47;
		


		public jc() {
		}

		/// <summary>
		/// Decides whether a tag is the record element: true when recordElement.c(A_0) holds, or,
		/// for the Item*Ret pattern, when the tag passes both g("Item") and b("Ret").
		/// </summary>
		public bool a(nsoftware.core.j2cs.ibq42d A_0) {
			bool result;
			if (recordElement.c(nsoftware.core.j2cs.ibq42d.a(A_0))) {
				result = true;
			}
			else if (recordElement.c("Item*Ret")) {
				result = ((A_0.g("Item"))  && (A_0.b("Ret")));
			}
			else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Start-tag callback. depth is only ever increased in this class, so the iterator
		/// attributes are read once, at the third start tag of the reply. If reading or parsing
		/// either attribute throws, n falls back to ibq42d.a("") and o to 0.
		/// </summary>
		public void ba(nsoftware.core.j2cs.ibq42d A_0, nsoftware.core.j2cs.ibq42d A_1, nsoftware.core.j2cs.ibq42d A_2, bool A_3) {
			depth++;
			if ((depth == IteratorDepth)) {
				try {
					n = parser.o(nsoftware.core.j2cs.ibq42d.a("iteratorID"));
				}
				catch (System.Exception) {
					n = nsoftware.core.j2cs.ibq42d.a("");
				}

				try {
					o = int.Parse(nsoftware.core.j2cs.ibq42d.a(parser.o(nsoftware.core.j2cs.ibq42d.a("iteratorRemainingCount"))));
				}
				catch (System.Exception) {
					o = 0;
				}

			}

			// Outside a record, only a tag accepted by a(A_1) starts one; the buffer opens with
			// that tag and the ID search begins.
			if ((awaitingRecord)) {
				if ((a(A_1))) {
					recordBuffer = new ibq42ap();
					awaitingRecord = false;
					inRecord = true;
					seekingId = true;
					captureId = false;
					recordBuffer.a(new byte[]{openBracket});
					recordBuffer.e(A_1.d());
					recordBuffer.a(closeBracket);
				}

			}
			else if ((inRecord)) {
				// Inside a record, the first tag that passes c("") or c("ListID") marks the next
				// text chunk as the ID; later tags are only copied.
				if (((seekingId) && (A_1 != null))) {
					if ((A_1.c("") || A_1.c("ListID"))) {
						seekingId = false;
						captureId = true;
					}
				}

				recordBuffer.a(openBracket);
				recordBuffer.e(A_1.d());
				recordBuffer.a(closeBracket);
			}
		}

		/// <summary>
		/// Text callback. Text is copied into the buffer while a record is open. The first chunk
		/// after the ID tag is added to e through ibq42bt.c, and captureId is cleared so only one
		/// ID is taken per record.
		/// </summary>
		public void bb(byte[] A_0) {
			if (inRecord) {
				recordBuffer.e(A_0);
			}

			if ((captureId)) {
				e.f(ibq42bt.c(A_0));
				captureId = false;
			}
		}

		public void bc(nsoftware.core.j2cs.ibq42d A_0) {

		}

		/// <summary>
		/// End-tag callback. Each closing tag is copied while a record is open. When it closes the
		/// record element, the buffer text goes into d and the handler waits for the next record.
		/// If the ID tag was seen but no text followed, parseError is recorded, but the record is
		/// still kept.
		/// </summary>
		public void bd(nsoftware.core.j2cs.ibq42d A_0, nsoftware.core.j2cs.ibq42d A_1, nsoftware.core.j2cs.ibq42d A_2, bool A_3) {
			if (inRecord) {
				recordBuffer.a(openBracket);
				recordBuffer.a(slash);
				recordBuffer.e(A_1.d());
				recordBuffer.a(closeBracket);
				if ((a(A_1))) {
					if ((captureId)) {
						parseError = new ibq42cx(901,nsoftware.core.j2cs.ibq42d.a("Internal Error: Failed to find ID."));
					}

					d.f(recordBuffer.d());
					awaitingRecord = true;
					inRecord = false;
				}
			}
		}

		public void be(nsoftware.core.j2cs.ibq42d A_0) {

		}

		public void bf(int A_0, nsoftware.core.j2cs.ibq42d A_1) {

		}

		public void bg(nsoftware.core.j2cs.ibq42d A_0, nsoftware.core.j2cs.ibq42d[] A_1) {

		}

		public void bh(nsoftware.core.j2cs.ibq42d A_0) {

		}

		public void bi(nsoftware.core.j2cs.ibq42d A_0) {

		}

		public void bj(nsoftware.core.j2cs.ibq42d A_0) {

		}

		public void bk(nsoftware.core.j2cs.ibq42d A_0, nsoftware.core.j2cs.ibq42d A_1) {

		}

		public void bl(nsoftware.core.j2cs.ibq42d A_0, nsoftware.core.j2cs.ibq42d A_1) {

		}

		/// <summary>
		/// Turns a -1 search result into an exception, so checkStatus stops at the first missing
		/// marker; b reports that as code 901.
		/// </summary>
		public int a(int A_0) {
			if ((A_0 == -1)) {
				throw new System.Exception("Failure to parse string.");
			}

			int result = A_0;
			return result;
		}

		/// <summary>
		/// Finds A_1, then QueryRs after it, then the status attributes after that. The offsets 12
		/// and 15 are the lengths of statusCode=" and statusMessage=", so sCE and sME land on the
		/// first character of each value. A code other than "0" is parsed and returned, and its
		/// message is stored in aoh after ibq42i.c.
		/// </summary>
		private int checkStatus(nsoftware.core.j2cs.ibq42d A_0, nsoftware.core.j2cs.ibq42d A_1) {
			nsoftware.core.j2cs.ibq42d vOut;
			int vErr = 0;
			int pS = a(A_0.f(nsoftware.core.j2cs.ibq42d.a(A_1)));
			int qS = a(A_0.b("QueryRs",pS));
			int sCE = a(A_0.b("statusCode=\"",qS)) + 12;
			int sCEnd = a(A_0.b("\"",sCE));
			vOut = nsoftware.core.j2cs.ibq42d.a(A_0.a(sCE,sCEnd));
			if ((!vOut.c("0"))) {
				vErr = int.Parse(nsoftware.core.j2cs.ibq42d.a(vOut));
				int sME = a(A_0.b("statusMessage=\"",qS)) + 15;
				int sMEnd = a(A_0.b("\"",sME));
				aoh = ibq42i.c(nsoftware.core.j2cs.ibq42d.a(A_0.a(sME,sMEnd)));
			}

			return vErr;
		}

		/// <summary>
		/// Resets the per-parse state, then checks status. With checkSignon set, the SignonMsgsRs
		/// status is checked first, and the query status only when that one was 0. Any exception in
		/// these checks, including a missing marker or a non-numeric code, becomes code 901.
		/// </summary>
		public int b(nsoftware.core.j2cs.ibq42d A_0, nsoftware.core.j2cs.ibq42d A_1) {
			int vErr = 0;
			nsoftware.core.j2cs.ibq42d vXml;
			try {
				response = A_0;
				recordElement = A_1;
				awaitingRecord = true;
				inRecord = false;
				depth = 0;
				n = nsoftware.core.j2cs.ibq42d.a("");
				o = 0;
				
				// When b() exceeds 1000, only a(0,1000) is used for the status checks; the parser
				// still receives the full A_0.
				if ((A_0.b() > 1000)) {
					vXml = new nsoftware.core.j2cs.ibq42d(A_0.a(0,1000));
				}
				else {
					vXml = A_0;
				}

				if ((checkSignon)) {
					vErr = checkStatus(vXml,nsoftware.core.j2cs.ibq42d.a("SignonMsgsRs"));
				}

				if ((vErr == 0)) {
					vErr = checkStatus(vXml,nsoftware.core.j2cs.ibq42d.a(""));
				}

				
			}
			catch (System.Exception) {
				throw new ibq42cx(901,nsoftware.core.j2cs.ibq42d.a("XML Parser Error in Search."),nsoftware.core.j2cs.ibq42d.a(""));
			}

			// Records are parsed only for status 0; any non-zero status returns without filling d
			// or e.
			if ((vErr == 0)) {
				parseError = null;
				parser = new ibq42c4(this,this);
				// h(false) and j(true) are set before p(A_0) runs the parser over the full reply,
				// with this object receiving the callbacks.
				parser.h(false);
				parser.j(true);
				parser.p(A_0);
				
				if (((object)parseError != null)) {
					throw parseError;
				}
			}

			return vErr;
		}
	}
  }
}
