/*
 * Keeps a generic named record as two index-aligned lists of element names and values, and builds
 * request markup around them from objectName and objectType. Pairs arrive through AddProperty, or
 * through a2 when cx loads markup that lacks "<QBXML>". f and dm write the pairs back out between
 * bs() and by(), the same wrapper that GetByName and QueuedRequest use. Aggregates gathered by
 * Queue are sent together by ProcessQueue, and a(response) checks the reply and leaves it loaded
 * in aaa. GetResultCount, GetResultAggregate and GetResultObjName then read entries under
 * /QBXML/QBXMLMsgsRs in that loaded reply.
 */
namespace nsoftware.core {
internal class ibq42ag : ibq42a7 {
    private nsoftware.core.j2cs.ibq42v fieldNames;
    private nsoftware.core.j2cs.ibq42v fieldValues;
    internal override nsoftware.core.j2cs.ibq42d dz() {
        nsoftware.core.j2cs.ibq42d result = objectName;
        return result;
    }

    /// <summary>
    /// Opening tags of a query by ID, which dj closes: with objectName "Customer" and the default
    /// objectType "List" this gives "&lt;CustomerQueryRq&gt;&lt;ListID&gt;", and dj gives
    /// "&lt;/ListID&gt;&lt;/CustomerQueryRq&gt;".
    /// </summary>
    internal override nsoftware.core.j2cs.ibq42d di() {
        nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<"), objectName), nsoftware.core.j2cs.ibq42d.a("QueryRq><")), objectType), nsoftware.core.j2cs.ibq42d.a("ID>"));
        return result;
    }

    internal override nsoftware.core.j2cs.ibq42d dj() {
        nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("</"), objectType), nsoftware.core.j2cs.ibq42d.a("ID></")), objectName), nsoftware.core.j2cs.ibq42d.a("QueryRq>"));
        return result;
    }

    /// <summary>
    /// With objectName "Customer" this gives "&lt;CustomerQueryRq&gt;&lt;FullName&gt;". GetByName
    /// puts the name between it and FullNameQueryEnd, which returns
    /// "&lt;/FullName&gt;&lt;/CustomerQueryRq&gt;".
    /// </summary>
    internal nsoftware.core.j2cs.ibq42d FullNameQueryStart() {
        nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<"), objectName), nsoftware.core.j2cs.ibq42d.a("QueryRq><FullName>"));
        return result;
    }

    internal nsoftware.core.j2cs.ibq42d FullNameQueryEnd() {
        nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("</FullName></"), objectName), nsoftware.core.j2cs.ibq42d.a("QueryRq>"));
        return result;
    }

    /// <summary>
    /// Opening of a delete request, which dl closes: objectType "List" and objectName "Customer"
    /// give "&lt;ListDelRq&gt;&lt;ListDelType&gt;Customer&lt;/ListDelType&gt;", and dl returns
    /// "&lt;/ListDelRq&gt;".
    /// </summary>
    internal override nsoftware.core.j2cs.ibq42d dk() {
        nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<"), objectType), nsoftware.core.j2cs.ibq42d.a("DelRq><")), objectType), nsoftware.core.j2cs.ibq42d.a("DelType>")), objectName), nsoftware.core.j2cs.ibq42d.a("</")), objectType), nsoftware.core.j2cs.ibq42d.a("DelType>"));
        return result;
    }

    internal override nsoftware.core.j2cs.ibq42d dl() {
        nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("</"), objectType), nsoftware.core.j2cs.ibq42d.a("DelRq>"));
        return result;
    }

    private nsoftware.core.j2cs.ibq42d objectName = nsoftware.core.j2cs.ibq42d.a("");
    private nsoftware.core.j2cs.ibq42d objectType = nsoftware.core.j2cs.ibq42d.a("List");
    /// <summary>
    /// Holds the aggregates added by Queue. QueuedRequest wraps asb.b(), and ResetQueue, a() and
    /// ProcessQueue each swap in a new empty instance.
    /// </summary>
    internal nsoftware.core.j2cs.ibq42m asb = new nsoftware.core.j2cs.ibq42m();
    /// <summary>
    /// Only an ibq42fy owner is stored as bo, and other owners are ignored. d0 runs here so both
    /// field lists exist before AddProperty, GetProperty or a2 use them.
    /// </summary>
    public ibq42ag(object owner, object state) : base(state) {
        if (owner is ibq42fy) {
            ((ibq42ci) (this)).bo = (ibq42fy)owner;
        }
        d0();
    }

    public nsoftware.core.j2cs.ibq42d GetObjectName() {
        nsoftware.core.j2cs.ibq42d result = objectName;
        return result;
    }

    public void SetObjectName(nsoftware.core.j2cs.ibq42d value) {
        objectName = value;
    }

    public nsoftware.core.j2cs.ibq42d GetObjectType() {
        nsoftware.core.j2cs.ibq42d result = objectType;
        return result;
    }

    public void SetObjectType(nsoftware.core.j2cs.ibq42d value) {
        objectType = value;
    }

    /// <summary>
    /// Mode 0 makes dm write every pair. An ibq42ez raised while building is swallowed, and an
    /// empty result is returned instead.
    /// </summary>
    public nsoftware.core.j2cs.ibq42d g() {
        try {
            return f(0, a8(), bj());
        }
        catch (ibq42ez) {
            return nsoftware.core.j2cs.ibq42d.a("");
        }
    }

    protected internal override void d0() {
        fieldNames = new nsoftware.core.j2cs.ibq42v();
        fieldValues = new nsoftware.core.j2cs.ibq42v();
    }

    /// <summary>
    /// Appending to both lists in one call keeps the name at position n paired with the value at
    /// position n, which GetProperty and dm rely on.
    /// </summary>
    public void AddProperty(nsoftware.core.j2cs.ibq42d name, nsoftware.core.j2cs.ibq42d value) {
        fieldNames.f(name);
        fieldValues.f(value);
    }

    /// <summary>
    /// The name's position in fieldNames is used as the index into fieldValues. A name that is not
    /// found (-1) gives an empty result rather than an error.
    /// </summary>
    public nsoftware.core.j2cs.ibq42d GetProperty(nsoftware.core.j2cs.ibq42d name) {
        int position = fieldNames.b((object)name);
        nsoftware.core.j2cs.ibq42d result;
        if (position == -1) {
            result = nsoftware.core.j2cs.ibq42d.a("");
        }
        else {
            result = (nsoftware.core.j2cs.ibq42d)fieldValues.b(position);
        }
        return result;
    }

    /// <summary>
    /// Reads the root element's direct children into the field lists. Child i is selected by the
    /// 1-based path rootPath + "/[" + (i + 1) + "]": if aaa.a4() yields "Customer", the root path
    /// is "/Customer" and the first child is "/Customer/[1]". A child with no children of its own
    /// (ap() is 0) takes its value from s(), and any other child takes it from b().
    /// </summary>
    protected internal override void a2(nsoftware.core.j2cs.ibq42d xml, bool option) {
        try {
            aaa.aj();
            aaa.h(true);
            aaa.p(xml);
            aaa.j(nsoftware.core.j2cs.ibq42d.a("/"));
            nsoftware.core.j2cs.ibq42d rootPath = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("/"), aaa.a4());
            aaa.j(rootPath);
            int count = aaa.ap();
            nsoftware.core.j2cs.ibq42d[] names = new nsoftware.core.j2cs.ibq42d[count];
            nsoftware.core.j2cs.ibq42d[] values = new nsoftware.core.j2cs.ibq42d[count];
            for (int i = 0;i < count;i++) {
                aaa.j(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(rootPath, nsoftware.core.j2cs.ibq42d.a("/["))) + (i + 1) + "]"));
                names[i] = aaa.a4();
                if (aaa.ap() == 0) {
                    values[i] = aaa.s();
                }
                else {
                    values[i] = aaa.b();
                }
                fieldNames.f(new nsoftware.core.j2cs.ibq42d(nsoftware.core.j2cs.ibq42d.a(names[i])));
                fieldValues.f(new nsoftware.core.j2cs.ibq42d(nsoftware.core.j2cs.ibq42d.a(values[i])));
            }
        }
        catch (ibq42ez ex) {
            // Any parser failure becomes error 901, carrying the parser's message and the original
            // xml.
            throw new ibq42cx(901, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("Error in XML Parser:"), ex.dx()), xml);
        }
    }

    /// <summary>
    /// The layout is bs() + prefix + dm(mode) + suffix + by(). g passes a8() and bj() as prefix and
    /// suffix, with mode 0.
    /// </summary>
    protected internal override nsoftware.core.j2cs.ibq42d f(int mode, nsoftware.core.j2cs.ibq42d prefix, nsoftware.core.j2cs.ibq42d suffix) {
        nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(bs(), prefix), dm(mode)), suffix), by());
        return result;
    }

    /// <summary>
    /// Writes each pair as "&lt;name&gt;value&lt;/name&gt;" in list order. Pairs (Name, Acme) and
    /// (Phone, 555) give "&lt;Name&gt;Acme&lt;/Name&gt;&lt;Phone&gt;555&lt;/Phone&gt;" in mode 0,
    /// but only "&lt;Name&gt;Acme&lt;/Name&gt;" in mode 5, because setting i to the count ends the
    /// loop after the first pair. Empty lists give empty text.
    /// </summary>
    protected internal override nsoftware.core.j2cs.ibq42d dm(int mode) {
        nsoftware.core.j2cs.ibq42d xml = nsoftware.core.j2cs.ibq42d.a("");
        int i;
        for (i = 0;i < fieldNames.d();i++) {
            xml = nsoftware.core.j2cs.ibq42d.a(xml, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("<"), (nsoftware.core.j2cs.ibq42d)fieldNames.b(i)), nsoftware.core.j2cs.ibq42d.a(">")));
            xml = nsoftware.core.j2cs.ibq42d.a(xml, (nsoftware.core.j2cs.ibq42d)fieldValues.b(i));
            xml = nsoftware.core.j2cs.ibq42d.a(xml, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("</"), (nsoftware.core.j2cs.ibq42d)fieldNames.b(i)), nsoftware.core.j2cs.ibq42d.a(">")));
            if (mode == 5) {
                i = fieldNames.d();
            }
        }
        nsoftware.core.j2cs.ibq42d result = xml;
        return result;
    }

    public void GetByName(nsoftware.core.j2cs.ibq42d fullName) {
        // This check runs first, so with any other objectType no request is built (error 451). The
        // emptiness check and the request both use fullName.a(), not the raw argument.
        if (!objectType.c("List")) {
            throw new ibq42cx(451, nsoftware.core.j2cs.ibq42d.a("This method is only supported if objectType = List."));
        }
        fullName = fullName.a();
        if (fullName.c("")) {
            throw new ibq42cx(110, nsoftware.core.j2cs.ibq42d.a("A full name must be specified to GetByName."));
        }
        // With objectName "Customer" and name "Acme", the body is
        // "<CustomerQueryRq><FullName>Acme</FullName></CustomerQueryRq>" between bs() and by(). It
        // then goes to base.a with 3 as the second argument.
        nsoftware.core.j2cs.ibq42d request = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(bs(), FullNameQueryStart()), fullName), FullNameQueryEnd()), by());
        base.a(request, 3);
    }

    /// <summary>
    /// aaa is reset and aab receives c(value, 0)'s result. That result is loaded into aaa, the
    /// object the GetResult methods navigate, before being returned.
    /// </summary>
    public nsoftware.core.j2cs.ibq42d SendRawXML(nsoftware.core.j2cs.ibq42d value) {
        aaa.aj();
        aaa.h(true);
        aab = nsoftware.core.j2cs.ibq42d.a("");
        aab = c(value, 0);
        aaa.p(aab);
        nsoftware.core.j2cs.ibq42d result = aab;
        return result;
    }

    public override void a() {
        asb = new nsoftware.core.j2cs.ibq42m();
        aaa.aj();
        base.a();
    }

    public void ResetQueue() {
        asb = new nsoftware.core.j2cs.ibq42m();
    }

    public void Queue(nsoftware.core.j2cs.ibq42d aggregate) {
        asb.a(nsoftware.core.j2cs.ibq42d.a(aggregate));
    }

    /// <summary>
    /// aab is cleared, the wrapped queue goes to ax, and a(response) checks the reply. ResetQueue
    /// runs only after both succeed, so if either throws, the queued aggregates stay in place for
    /// the next ProcessQueue.
    /// </summary>
    public void ProcessQueue() {
        aab = nsoftware.core.j2cs.ibq42d.a("");
        nsoftware.core.j2cs.ibq42d request = QueuedRequest();
        nsoftware.core.j2cs.ibq42d response = ax(request);
        a(response);
        ResetQueue();
    }

    /// <summary>
    /// Also returned for reads of the QueueAggregate property in dw, so the request can be read
    /// without sending it.
    /// </summary>
    internal nsoftware.core.j2cs.ibq42d QueuedRequest() {
        nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(bs(), asb.b()), by());
        return result;
    }

    /// <summary>
    /// Loads a reply into aaa and checks it at two levels. On success, aaa still holds the reply
    /// for the GetResult methods.
    /// </summary>
    private void a(nsoftware.core.j2cs.ibq42d response) {
        try {
            aaa.aj();
            aaa.h(true);
            aaa.p(response);
        }
        catch (ibq42ez) {
            throw new ibq42cx(901, nsoftware.core.j2cs.ibq42d.a("Internal error in XML Parser (ParseForReturnedObject)"));
        }
        // The sign-on reply at /QBXML/SignonMsgsRs/SignonTicketRs is checked only when ch is
        // non-empty. Any error that check returns is thrown.
        if (!ch.c("")) {
            ibq42ez error = a(aaa, -1, nsoftware.core.j2cs.ibq42d.a("/QBXML/SignonMsgsRs/SignonTicketRs"));
            if (error != null) {
                throw error;
            }
        }
        try {
            aaa.j(nsoftware.core.j2cs.ibq42d.a(""));
        }
        catch (ibq42ez) {
            throw new ibq42cx(901, nsoftware.core.j2cs.ibq42d.a("Internal error in XML Parser (ParseForReturnedObject)"));
        }
        // Entries 1 to l() at the empty path are compared through h(i), and any named
        // messageSetStatusCode raises error 511.
        for (int count = aaa.l(), i = 1;i <= count;i++) {
            if (aaa.h(i).c("messageSetStatusCode")) {
                throw new ibq42cx(511, nsoftware.core.j2cs.ibq42d.a("The QBRequestId has been used previously for another request. Please use a different Id."));
            }
        }
    }

    /// <summary>
    /// index is 0-based: index 0 reads "/QBXML/QBXMLMsgsRs/[1]", and a missing position raises 902.
    /// The value b(1) there must be non-empty and made only of '0' to '9', so "0" or "3100" pass
    /// while "" or "-1" raise 901.
    /// </summary>
    public nsoftware.core.j2cs.ibq42d GetResultAggregate(int index) {
        nsoftware.core.j2cs.ibq42d path = nsoftware.core.j2cs.ibq42d.a("/QBXML/QBXMLMsgsRs/[" + (index + 1) + "]");
        try {
            aaa.j(path);
        }
        catch (ibq42ez) {
            throw new ibq42cx(902, nsoftware.core.j2cs.ibq42d.a("No aggregate exists at that index."));
        }
        if (((ibq42c4)(aaa)).b(1).c("")) {
            throw new ibq42cx(901, nsoftware.core.j2cs.ibq42d.a("Failure to parse error code"));
        }
        int i;
        for (i = 0;i < ((ibq42c4)(aaa)).b(1).b();i++) {
            if (((ibq42c4)(aaa)).b(1).b(i) < '0' || ((ibq42c4)(aaa)).b(1).b(i) > '9') {
                throw new ibq42cx(901, nsoftware.core.j2cs.ibq42d.a("Failure to parse error code"));
            }
        }
        // A digit string too long for int makes int.Parse throw OverflowException rather than
        // error 901.
        int statusCode = int.Parse(nsoftware.core.j2cs.ibq42d.a(((ibq42c4)(aaa)).b(1)));
        nsoftware.core.j2cs.ibq42d statusMessage = ((ibq42c4)(aaa)).b(3);
        // Only an error with nonzero g is thrown, so a result whose error has g of 0 still returns
        // its aggregate.
        ibq42ez error = ((ibq42ci) (this)).a(statusCode, statusMessage, -1);
        if (error != null && error.g != 0) {
            throw error;
        }
        try {
            return aaa.d(path);
        }
        catch (ibq42ez) {
            throw new ibq42cx(901, nsoftware.core.j2cs.ibq42d.a("Internal error in XML Parser (GetResultAggregate)."));
        }
    }

    /// <summary>
    /// Uses the same 0-based index as GetResultAggregate, but a missing position yields an empty
    /// name instead of an error, and no status code is checked.
    /// </summary>
    public nsoftware.core.j2cs.ibq42d GetResultObjName(int index) {
        nsoftware.core.j2cs.ibq42d path = nsoftware.core.j2cs.ibq42d.a("/QBXML/QBXMLMsgsRs/[" + (index + 1) + "]");
        try {
            aaa.j(path);
        }
        catch (ibq42ez) {
            return nsoftware.core.j2cs.ibq42d.a("");
        }
        nsoftware.core.j2cs.ibq42d elementName = GetXElement();
        nsoftware.core.j2cs.ibq42d result;
        // These tests run before any suffix is cut. Matching names map straight to "Item",
        // "CCCharge" or "CCCredit", and the nine list kinds all map to "QBLists".
        if (elementName.g("Item")) {
            result = nsoftware.core.j2cs.ibq42d.a("Item");
        }
        else if (elementName.g("CreditCardCharge")) {
            result = nsoftware.core.j2cs.ibq42d.a("CCCharge");
        }
        else if (elementName.g("CreditCardCredit")) {
            result = nsoftware.core.j2cs.ibq42d.a("CCCredit");
        }
        else if (elementName.g("Class") || elementName.g("CustomerType") || elementName.g("JobType") || elementName.g("PaymentMethod") || elementName.g("PayrollItemWage") || elementName.g("SalesTaxCode") || elementName.g("ShipMethod") || elementName.g("SalesRep") || elementName.g("VendorType")) {
            result = nsoftware.core.j2cs.ibq42d.a("QBLists");
        }
        else {
            // Other names lose a trailing "QueryRs" (7 characters) or "AddRs"/"ModRs" (5
            // characters), so "CustomerQueryRs" and "CustomerAddRs" both become "Customer". Names
            // with none of these suffixes come back unchanged.
            if (elementName.b("QueryRs")) {
                elementName = nsoftware.core.j2cs.ibq42d.a(elementName.a(0, elementName.b() - "QueryRs".Length));
            }
            else if (elementName.b("AddRs") || elementName.b("ModRs")) {
                elementName = nsoftware.core.j2cs.ibq42d.a(elementName.a(0, elementName.b() - 5));
            }
            result = elementName;
        }
        return result;
    }

    /// <summary>
    /// Counts the entries at the empty path with ap(). If selecting that path fails, 0 is returned
    /// instead of an error.
    /// </summary>
    public int GetResultCount() {
        try {
            aaa.j(nsoftware.core.j2cs.ibq42d.a(""));
        }
        catch (ibq42ez) {
            return 0;
        }
        return aaa.ap();
    }

    /// <summary>
    /// a() runs first, so every load empties the queue. Text containing "&lt;QBXML&gt;" is checked
    /// as a reply by a(xml), and other non-empty text is read into the field lists by a2.
    /// </summary>
    public override void cx(nsoftware.core.j2cs.ibq42d xml) {
        a();
        aab = xml;
        if (xml.f("<QBXML>") != -1) {
            a(xml);
        }
        else if (!xml.c("")) {
            a2(xml, false);
        }
    }

    /// <summary>
    /// Reads of QueueAggregate (property.a() true) return QueuedRequest(). Writes to it, and every
    /// other property, go to base.dw.
    /// </summary>
    protected internal override nsoftware.core.j2cs.ibq42d dw(ibq42bg property) {
        nsoftware.core.j2cs.ibq42d result;
        if (property.a(nsoftware.core.j2cs.ibq42d.a("QueueAggregate")) && property.a()) {
            result = QueuedRequest();
        }
        else {
            result = base.dw(property);
        }
        return result;
    }

    protected internal override void cz() {
    }

}

}
