/*
 * Builds a summary of one IMAP message from a fetch response line, and keeps a list type whose
 * items are such summaries. LoadFromResponse goes through the named items of the line: flags,
 * internal date, size and UID go into fields directly, and header items are parsed so that From,
 * To, Date, Subject and X-Priority fill their own fields. Other headers go through
 * ShouldStoreHeader and AddHeader into extraHeaders, keyed by the upper-cased name with hyphens
 * removed. CM copies one summary into another, and NotifyRemoved shifts the sequence number after
 * a message is removed.
 */
using sbx220v;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections;

namespace sbx220v {
/// <summary>
/// Holds the values taken from a fetch response; the getters read them back, and the date getters
/// pass the stored DateTime to ZS.sD.
/// </summary>
public class IMAPMessageInfo : ZH {
    protected internal System.DateTime messageDate;
    protected internal int flags;
    /// <summary>
    /// Created on first use by AddHeader or CM, so it stays null until a header is actually stored.
    /// </summary>
    protected internal dyt extraHeaders;
    protected internal string from;
    protected internal System.DateTime internalDate;
    protected internal long sequenceNumber;
    /// <summary>
    /// Ranges from 0 to 4 as set by SetPriority, with 2 as the default.
    /// </summary>
    protected internal int priority;
    protected internal string to;
    protected internal long size;
    protected internal string subject;
    protected internal int uid;
    /// <summary>
    /// Priority goes back to 2, the same default SetPriority falls back to, and extraHeaders is
    /// handed to ZS.sh by reference, which may replace it.
    /// </summary>
    protected internal void Reset() {
        this.messageDate = ZS.H();
        flags = 0;
        from = ZS.Q();
        internalDate = ZS.H();
        this.sequenceNumber = (long)0;
        this.priority = 2;
        to = ZS.Q();
        this.size = (long)0;
        subject = ZS.Q();
        uid = 0;
        object headersObj = extraHeaders;
        ZS.sh(ref headersObj);
        extraHeaders = (dyt)headersObj;
    }
    protected internal bool HeaderExists(string name) {
        bool found = false;
        if (extraHeaders == null)
            return found;
        // Walks indices 0 to Count-1 by bumping last past the end and looping until index meets
        // it. With Count 0 the if skips the loop and the result is false.
        int last = extraHeaders.get_Count() - 1;
        int index = 0;
        if (index <= last) {
            last++;
            do {
                // Stops at the first stored key whose name matches, ignoring case.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, extraHeaders.V(index).F())) {
                    found = true;
                    return found;
                }
                index++;
            } while(index != last);
        }
        return found;
    }
    /// <summary>
    /// An empty field list makes ShouldStoreHeader return false for every name, so this overload
    /// fills only the fixed fields and never adds to extraHeaders.
    /// </summary>
    protected internal void LoadFromResponse(SBIMAPClient.TElIMAPFetchResponseLine line) {
        IMAPMessageInfo self = this;
        string[] fields = null;
        SBUtils.__Global.SetLength(ref fields, 0);
        self.LoadFromResponse(line, fields);
    }
    protected internal void LoadFromResponse(SBIMAPClient.TElIMAPFetchResponseLine line, string[] fields) {
        IMAPMessageInfo self = this;
        // A null line clears every value instead of leaving data from an earlier load.
        if (line == null) {
            self.Reset();
            return;
        }
        // The sequence number is only taken from the line when none is set yet, so a later
        // response does not overwrite it.
        if(this.sequenceNumber == (long)0)
            this.sequenceNumber = line.ID;
        // Same loop shape as HeaderExists: for 3 items, last goes from 2 to 3 and the indices
        // visited are 0, 1 and 2.
        int last = line.Count - 1;
        int index = 0;
        if (index <= last) {
            last++;
            do {
                SBIMAPClient.TElIMAPFetchResponseItem item = line.Get(index);
                string itemName = item.Name;
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "FLAGS"))
                    flags = dtL.mw(item.Flags);
                else {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "INTERNALDATE"))
                        internalDate = item.DateTime;
                    else {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "RFC822.SIZE"))
                            this.size = item.Number;
                        else {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "UID"))
                                uid = (int)item.Number;
                            else {
                                // Matches both a whole-header item and a header-fields item such
                                // as "BODY[HEADER.FIELDS (FROM TO)]". Any other item name is
                                // ignored.
                                if (!SBStrUtils.__Global.StringStartsWith(itemName, "BODY[HEADER]", true)?SBStrUtils.__Global.StringStartsWith(itemName, "BODY[HEADER.FIELDS", true) : true ) {
                                    SBMIME.TElMessageHeader header = new SBMIME.TElMessageHeader();
                                    try {
                                        string charset = "utf-8";
                                        // The raw item value is converted with AnsiStringOfString
                                        // before parsing, and "utf-8" is passed by reference as
                                        // the charset.
                                        header.Parse(SBUtils.__Global.AnsiStringOfString(item.RawValue), ref charset, false);
                                        int lastField = header.MailAddressListCount - 1;
                                        int fieldIndex = 0;
                                        SBMIME.TElMailAddressList addressList;
                                        string fieldName;
                                        // Address-list fields are handled first, so From and To
                                        // come from the parsed address lists through dtL.mF rather
                                        // than from the plain field text.
                                        if (fieldIndex <= lastField) {
                                            lastField++;
                                            do {
                                                addressList = header.GetMailAddressList(fieldIndex);
                                                fieldName = addressList.FieldName;
                                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "From"))
                                                    from = dtL.mF(addressList);
                                                else {
                                                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "To"))
                                                        to = dtL.mF(addressList);
                                                    else {
                                                        if (self.ShouldStoreHeader(fieldName, fields))
                                                            self.AddHeader(fieldName, dtL.mF(addressList));
                                                    }
                                                }
                                                fieldIndex++;
                                            } while(fieldIndex != lastField);
                                        }
                                        // The plain fields are walked second. The Date value goes
                                        // through SetDate, Subject is kept as given, and
                                        // X-Priority is mapped by SetPriority.
                                        lastField = header.FieldsCount - 1;
                                        fieldIndex = 0;
                                        if (fieldIndex <= lastField) {
                                            lastField++;
                                            do {
                                                SBMIME.TElMessageHeaderField field = header.GetField(fieldIndex);
                                                fieldName = field.Name;
                                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Date"))
                                                    self.SetDate(field.Value);
                                                else {
                                                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Subject"))
                                                        subject = field.Value;
                                                    else {
                                                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "X-Priority"))
                                                            self.SetPriority(field.Value);
                                                        else {
                                                            // Any other field is stored only if the caller's
                                                            // list asks for it and it is not stored yet.
                                                            if (self.ShouldStoreHeader(fieldName, fields))
                                                                self.AddHeader(fieldName, dtL.mt(field));
                                                        }
                                                    }
                                                }
                                                fieldIndex++;
                                            } while(fieldIndex != lastField);
                                        }
                                    } finally {
                                        // The finally block runs even when Parse throws, so the
                                        // parsed header object is always handed to ZS.sh.
                                        object headerObj = header;
                                        ZS.sh(ref headerObj);
                                        header = (SBMIME.TElMessageHeader)headerObj;
                                    }
                                }
                            }
                        }
                    }
                }
                index++;
            } while(index != last);
        }
    }
    /// <summary>
    /// Decides whether a header name should go into extraHeaders. A null or empty list means no,
    /// and a one-entry list "*" means any header. Otherwise the name must appear in the list after
    /// both sides are normalized. In every accepting case the answer is still false when the
    /// normalized name is already stored, so duplicate headers keep their first value.
    /// </summary>
    protected internal bool ShouldStoreHeader(string name, string[] fields) {
        IMAPMessageInfo self = this;
        bool result = false;
        string[] fieldsCopy = f(fields);
        int fieldCount;
        if (fields != null)
            fieldCount = ((System.Array)fieldsCopy).Length;
        else {
            fieldCount = 0;
        }
        int count = fieldCount;
        if (count == 0)
            return result;
        // The name is normalized the same way AddHeader builds its keys: "Reply-To" becomes
        // "REPLYTO", which is what HeaderExists is then asked about.
        string normalized = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(name, "-", ""));
        // The "*" wildcard only counts when it is the sole entry. In a list such as {"*",
        // "Subject"} it is treated as an ordinary name.
        if (count == 1 && fields[0] == "*") {
            result = !self.HeaderExists(normalized);
            return result;
        }
        string[] fieldsCopy2 = fields;
        int fieldCount2;
        if (fields != null)
            fieldCount2 = ((System.Array)fieldsCopy2).Length;
        else {
            fieldCount2 = 0;
        }
        int last = fieldCount2 - 1;
        int index = 0;
        if (index <= last) {
            last++;
            do {
                // The hyphens are removed from the candidate and it is upper-cased, like the
                // name it is compared to. For example "X-Mailer", "XMAILER" and "x-mailer" all
                // become "XMAILER".
                string candidate = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(fields[index], "-", ""));
                if (SBStrUtils.__Global.StringEquals(candidate, normalized)) {
                    result = !self.HeaderExists(normalized);
                    return result;
                }
                index++;
            } while(index != last);
        }
        return result;
    }
    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    private static string[] f(string[] fields) {
        return fields;
    }
    protected internal void AddHeader(string name, string value) {
        if (extraHeaders == null)
            extraHeaders = new dyt();
        // Keys are upper-cased with hyphens removed, for example "X-Mailer" is stored as
        // "XMAILER".
        extraHeaders.y(SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(name, "-", "")), value);
    }
    public IMAPMessageInfo() : base() {
        IMAPMessageInfo self = this;
        // extraHeaders is set to null before Reset, so Reset hands ZS.sh a null reference on a new
        // object.
        extraHeaders = null;
        self.Reset();
    }
    public override void sG() {
        base.sG();
    }
    public override void CM(ZH source) {
        IMAPMessageInfo self = this;
        // A null source resets this object instead of copying.
        if (source == null) {
            self.Reset();
            return;
        }
        if (!(source is IMAPMessageInfo))
            ZS.O();
        base.CM(source);
        // Both dates are cloned through DateTimeClone, and the other values are assigned directly.
        this.messageDate = SBDateUtils.__Global.DateTimeClone((source as IMAPMessageInfo).messageDate);
        flags = (source as IMAPMessageInfo).flags;
        from = (source as IMAPMessageInfo).from;
        internalDate = SBDateUtils.__Global.DateTimeClone((source as IMAPMessageInfo).internalDate);
        this.sequenceNumber = (source as IMAPMessageInfo).sequenceNumber;
        this.priority = (source as IMAPMessageInfo).priority;
        to = (source as IMAPMessageInfo).to;
        this.size = (source as IMAPMessageInfo).size;
        subject = (source as IMAPMessageInfo).subject;
        uid = (source as IMAPMessageInfo).uid;
        // When the source has headers and this object has none, a new list is created and filled
        // from the source with CG. When both have lists, CG is called on the existing one. When
        // only this object has a list, it is passed to ZS.sh.
        if (extraHeaders == null) {
            if ((source as IMAPMessageInfo).extraHeaders != null) {
                extraHeaders = new dyt();
                extraHeaders.CG((ZC)(source as IMAPMessageInfo).extraHeaders);
            }
        }
        else {
            if ((source as IMAPMessageInfo).extraHeaders != null)
                extraHeaders.CG((ZC)(source as IMAPMessageInfo).extraHeaders);
            else {
                object headersObj = extraHeaders;
                ZS.sh(ref headersObj);
                extraHeaders = (dyt)headersObj;
            }
        }
    }
    public override ZH sp() {
        return new IMAPMessageInfo();
    }
    /// <summary>
    /// Only numbers above the removed one shift down by one: with sequence number 7, removing 3
    /// gives 6, while removing 7 or 9 leaves 7. A zero sequence number, meaning not yet set, is
    /// left alone.
    /// </summary>
    public void NotifyRemoved(long removedNumber) {
        if (this.sequenceNumber > (long)0 && this.sequenceNumber > removedNumber)
            this.sequenceNumber--;
    }
    /// <summary>
    /// "Priority" is answered from the numeric field, ignoring case, so priority 4 returns "4". Any
    /// other name is passed to the lookup as given, while the stored keys are upper-case without
    /// hyphens, as AddHeader writes them.
    /// </summary>
    public string GetField(string name) {
        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Priority"))
            return SBStrUtils.__Global.IntToStr(this.priority);
        else if (extraHeaders == null)
            return ZS.Q();
        else
            return extraHeaders.N(name);
    }
    /// <summary>
    /// The parsed RFC 822 date is written straight into messageDate by reference.
    /// </summary>
    public void SetDate(string value) {
        SBDateUtils.__Global.ParseRFC822TimeString(value, ref this.messageDate);
    }
    /// <summary>
    /// Maps the first space-separated word of an X-Priority value onto a reversed scale: "1" gives
    /// 4, "2" gives 3, "4" gives 1 and "5" gives 0. For "1 (Highest)" the first word is "1", so the
    /// priority becomes 4. "3" and any other word keep the default 2.
    /// </summary>
    public void SetPriority(string value) {
        this.priority = 2;
        // The early return leaves the default 2 in place.
        if (ZS.sf(value))
            return;
        string[] parts = SBStrUtils.__Global.StringSplit(value, ' ', true);
        string[] partsCopy = parts;
        int partCount;
        if (parts != null)
            partCount = ((System.Array)partsCopy).Length;
        else {
            partCount = 0;
        }
        // A value that splits into no parts also keeps the default.
        if (partCount == 0)
            return;
        string first = parts[0];
        if (first == "1")
            this.priority = 4;
        else {
            if (first == "2")
                this.priority = 3;
            else {
                if (first == "4")
                    this.priority = 1;
                else {
                    if (first == "5")
                        this.priority = 0;
                }
            }
        }
    }
    public string GetDate() {
        return ZS.sD(this.messageDate);
    }
    public int GetFlags() {
        return flags;
    }
    public string GetFrom() {
        return from;
    }
    public string GetInternalDate() {
        return ZS.sD(internalDate);
    }
    public int GetPriority() {
        return this.priority;
    }
    public string GetTo() {
        return to;
    }
    public long GetSize() {
        return this.size;
    }
    public string GetSubject() {
        return subject;
    }
    public int GetUID() {
        return uid;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int ReadFlags() {
        IMAPMessageInfo self = this;
        return self.GetFlags();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void WriteFlags(int value) {
        flags = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public long ReadSequenceNumber() {
        return this.sequenceNumber;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int ReadUID() {
        IMAPMessageInfo self = this;
        return self.GetUID();
    }
}
/// <summary>
/// A collection whose items are IMAPMessageInfo objects. sv creates a new, reset summary for the
/// base class.
/// </summary>
public class IMAPMessageInfoList : ZC , System.Collections.IList {
    protected internal IMAPMessageInfo GetItem(int index) {
        IMAPMessageInfoList self = this;
        // The as cast returns null for an element that is not an IMAPMessageInfo rather than
        // throwing.
        return self.Q(index) as IMAPMessageInfo;
    }
    public IMAPMessageInfoList() : base() {
    }
    public override void sG() {
        base.sG();
    }
    public override ZH sv() {
        return new IMAPMessageInfo();
    }
    public override ZC sl() {
        return new dFE();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public IMAPMessageInfo ItemAt(int index) {
        IMAPMessageInfoList self = this;
        return self.GetItem(index);
    }
}
}
