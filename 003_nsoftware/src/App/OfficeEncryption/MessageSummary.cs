/*
 * Holds a summary of one mail message filled from an IMAP FETCH response line: flags, internal
 * date, size, UID, sequence number, sender, recipient, subject, Date header, priority and chosen
 * extra headers. Load walks the response items by name and parses BODY[HEADER...] items with
 * TElMessageHeader, routing From, To, Date, Subject and X-Priority to dedicated fields and passing
 * every other header through MatchesFieldFilter to AddHeader. Extra headers live in HeaderTable
 * under dash-free upper-case keys, and a name already stored is not added again. Reset restores
 * defaults and CopyFrom duplicates another summary.
 */
using System;
namespace App.OfficeEncryption {
    public class MessageSummary : global::CryptoKeyBase {
        /// <summary>
        /// DateHeader holds the parsed Date header and InternalDate the INTERNALDATE item; Reset
        /// sets both from EncryptionHelpers._u4c.
        /// </summary>
        protected internal System.DateTime DateHeader;
        protected internal int FlagBits;
        /// <summary>
        /// HeaderTable stays null until AddHeader first needs it, and each reader in this class
        /// checks for null.
        /// </summary>
        protected internal global::HeaderCollection HeaderTable;
        protected internal string SenderAddress;
        protected internal System.DateTime InternalDate;
        /// <summary>
        /// Load copies the response line's ID only while this is still 0, so the first load sets it
        /// and DecrementSequence adjusts it later.
        /// </summary>
        protected internal long SequenceNumber;
        /// <summary>
        /// Kept in the range 0 to 4 by ParsePriority, with 2 as the default.
        /// </summary>
        protected internal int PriorityLevel;
        protected internal string RecipientAddress;
        protected internal long SizeBytes;
        protected internal string SubjectLine;
        protected internal int Uid;
        /// <summary>
        /// Priority 2 is the same level ParsePriority keeps for an X-Priority of 3 or an unknown
        /// value; HeaderTable goes through EncryptionHelpers._HHA by reference and whatever comes
        /// back is stored.
        /// </summary>
        protected internal void Reset() {
            DateHeader = EncryptionHelpers._u4c();
            FlagBits = 0;
            SenderAddress = EncryptionHelpers._qlc();
            InternalDate = EncryptionHelpers._u4c();
            SequenceNumber = 0L;
            PriorityLevel = 2;
            RecipientAddress = EncryptionHelpers._qlc();
            SizeBytes = 0L;
            SubjectLine = EncryptionHelpers._qlc();
            Uid = 0;
            object a = HeaderTable;
            EncryptionHelpers._HHA(ref a);
            HeaderTable = (global::HeaderCollection)a;
        }
        /// <summary>
        /// Compares a with each stored header name ignoring case; with no table yet the answer is
        /// false.
        /// </summary>
        protected internal bool ContainsHeader(string a) {
            int b;
            bool c = false;
            if (HeaderTable == null) {
                return c;
            }
            // The bound is raised to Count before the do-while, so indexes 0 to Count-1 are
            // visited and an empty table skips the loop.
            int d = HeaderTable.Count - 1;
            b = 0;
            if (b <= d) {
                d++;
                do {
                    if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(a, HeaderTable._Obb(b).Name)) {
                        c = true;
                        return c;
                    }
                    b++;
                } while (b != d);
            }
            return c;
        }
        /// <summary>
        /// An empty field list makes MatchesFieldFilter return false for every name, so only the
        /// dedicated fields get filled.
        /// </summary>
        protected internal void Load(global::SBIMAPClient.TElIMAPFetchResponseLine Source) {
            MessageSummary b = this;
            string[] a = null;
            global::SBUtils.__Global.SetLength(ref a, 0);
            b.Load(Source, a);
        }
        /// <summary>
        /// Does not reset first, so fields absent from this line keep earlier values; a null line
        /// resets everything. FieldNames picks extra headers: empty keeps none, a single "*" keeps
        /// any name not yet stored, and otherwise names are compared with dashes removed.
        /// </summary>
        protected internal void Load(global::SBIMAPClient.TElIMAPFetchResponseLine Source, string[] FieldNames) {
            MessageSummary n = this;
            if (Source == null) {
                n.Reset();
                return;
            }
            if (SequenceNumber == 0L) {
                SequenceNumber = Source.ID;
            }
            global::SBIMAPClient.TElIMAPFetchResponseItem a;
            int b, c;
            string d, e;
            global::SBMIME.TElMessageHeader f;
            global::SBMIME.TElMessageHeaderField g;
            global::SBMIME.TElMailAddressList h;
            string i;
            // Item names are compared ignoring case; names other than the four scalar items and
            // the two BODY[HEADER prefixes, such as BODY[TEXT], are skipped.
            int j = Source.Count - 1;
            b = 0;
            if (b <= j) {
                j++;
                do {
                    a = Source.Get(b);
                    d = a.Name;
                    if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(d, "FLAGS")) {
                        FlagBits = global::ImapFormatter._OcB(a.Flags);
                    } else if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(d, "INTERNALDATE")) {
                        InternalDate = a.DateTime;
                    } else if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(d, "RFC822.SIZE")) {
                        SizeBytes = a.Number;
                    } else if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(d, "UID")) {
                        Uid = (int)a.Number;
                    } else if (!global::SBStrUtils.__Global.StringStartsWith(d, "BODY[HEADER]", true) ? global::SBStrUtils.__Global.StringStartsWith(d, "BODY[HEADER.FIELDS", true) : true) {
                        f = new global::SBMIME.TElMessageHeader();
                        try {
                            // The charset goes in by reference as utf-8, so Parse may change it;
                            // the result is not used afterwards.
                            i = "utf-8";
                            f.Parse(global::SBUtils.__Global.AnsiStringOfString(a.RawValue), ref i, false);
                            // Address lists first: From and To overwrite Sender and Recipient, so
                            // a later list of the same name wins, and other address fields are
                            // stored as formatted address text when the filter allows.
                            int k = f.MailAddressListCount - 1;
                            c = 0;
                            if (c <= k) {
                                k++;
                                do {
                                    h = f.GetMailAddressList(c);
                                    e = h.FieldName;
                                    if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(e, "From")) {
                                        SenderAddress = global::ImapFormatter.FormatMailAddresses(h);
                                    } else if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(e, "To")) {
                                        RecipientAddress = global::ImapFormatter.FormatMailAddresses(h);
                                    } else if (n.MatchesFieldFilter(e, FieldNames)) {
                                        n.AddHeader(e, global::ImapFormatter.FormatMailAddresses(h));
                                    }
                                    c++;
                                } while (c != k);
                            }
                            // Plain fields next: Date goes to ParseDate, Subject is stored as the
                            // field value, X-Priority goes to ParsePriority, and the rest pass
                            // through the filter.
                            k = f.FieldsCount - 1;
                            c = 0;
                            if (c <= k) {
                                k++;
                                do {
                                    g = f.GetField(c);
                                    e = g.Name;
                                    if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(e, "Date")) {
                                        n.ParseDate(g.Value);
                                    } else if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(e, "Subject")) {
                                        SubjectLine = g.Value;
                                    } else if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(e, "X-Priority")) {
                                        n.ParsePriority(g.Value);
                                    } else if (n.MatchesFieldFilter(e, FieldNames)) {
                                        n.AddHeader(e, global::ImapFormatter.FormatHeaderField(g));
                                    }
                                    c++;
                                } while (c != k);
                            }
                        } finally {
                            // Runs even when parsing throws, sending the header object through
                            // EncryptionHelpers._HHA by reference.
                            object l = f;
                            EncryptionHelpers._HHA(ref l);
                            f = (global::SBMIME.TElMessageHeader)l;
                        }
                    }
                    b++;
                } while (b != j);
            }
        }
        /// <summary>
        /// Returns whether header a should be added. Example: for "X-Mailer" the key is "XMAILER";
        /// filter {"X-MAILER"} strips to "XMAILER" and matches, so the result is true unless that
        /// key is already stored, while an unmatched filter gives false.
        /// </summary>
        protected internal bool MatchesFieldFilter(string a, string[] b) {
            MessageSummary k = this;
            int c, d;
            string e, f;
            bool g = false;
            string[] h = b;
            int i;
            if (b != null) {
                i = ((System.Array)h).Length;
            } else {
                i = 0;
            }
            d = i;
            if (d == 0) {
                return g;
            }
            e = global::SBStrUtils.__Global.StringToUpper(global::SBStrUtils.__Global.StringReplace(a, new string('-', 1), ""));
            if (d != 1 ? false : b[0] == new string('*', 1)) {
                g = !k.ContainsHeader(e);
                return g;
            }
            if (b != null) {
                for (c = 0; c < b.Length; c++) {
                    // Filter entries lose their dashes but are not upper-cased before this
                    // comparison.
                    f = global::SBStrUtils.__Global.StringReplace(b[c], new string('-', 1), "");
                    if (global::SBStrUtils.__Global.StringEquals(f, e)) {
                        g = !k.ContainsHeader(e);
                        return g;
                    }
                }
            }
            return g;
        }
        /// <summary>
        /// Creates the table on first use and stores the value under a dash-free upper-case key, so
        /// "Content-Type" becomes "CONTENTTYPE", the form MatchesFieldFilter checks.
        /// </summary>
        protected internal void AddHeader(string a, string b) {
            if (HeaderTable == null) {
                HeaderTable = new global::HeaderCollection();
            }
            HeaderTable._DYb(global::SBStrUtils.__Global.StringToUpper(global::SBStrUtils.__Global.StringReplace(a, new string('-', 1), "")), b);
        }
        /// <summary>
        /// HeaderTable is set to null first, so Reset passes a null reference to
        /// EncryptionHelpers._HHA.
        /// </summary>
        public MessageSummary() : base() {
            MessageSummary a = this;
            HeaderTable = null;
            a.Reset();
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        /// <summary>
        /// A null source resets this summary; otherwise dates are duplicated with DateTimeClone and
        /// the other fields copied. The header table follows the source: created and filled when
        /// only the source has one, refilled through AssignList when both do, and passed to _HHA
        /// when only this one has one.
        /// </summary>
        public override void CopyFrom(global::CryptoKeyBase a) {
            MessageSummary c = this;
            if (a == null) {
                c.Reset();
                return;
            }
            if (!((object)a is MessageSummary)) {
                EncryptionHelpers._06B();
            }
            base.CopyFrom(a);
            DateHeader = global::SBDateUtils.__Global.DateTimeClone(((object)a as MessageSummary).DateHeader);
            FlagBits = ((object)a as MessageSummary).FlagBits;
            SenderAddress = ((object)a as MessageSummary).SenderAddress;
            InternalDate = global::SBDateUtils.__Global.DateTimeClone(((object)a as MessageSummary).InternalDate);
            SequenceNumber = ((object)a as MessageSummary).SequenceNumber;
            PriorityLevel = ((object)a as MessageSummary).PriorityLevel;
            RecipientAddress = ((object)a as MessageSummary).RecipientAddress;
            SizeBytes = ((object)a as MessageSummary).SizeBytes;
            SubjectLine = ((object)a as MessageSummary).SubjectLine;
            Uid = ((object)a as MessageSummary).Uid;
            if (HeaderTable == null) {
                if (((object)a as MessageSummary).HeaderTable != null) {
                    HeaderTable = new global::HeaderCollection();
                    HeaderTable.AssignList(((object)a as MessageSummary).HeaderTable);
                }
            } else if (((object)a as MessageSummary).HeaderTable != null) {
                HeaderTable.AssignList(((object)a as MessageSummary).HeaderTable);
            } else {
                object b = HeaderTable;
                EncryptionHelpers._HHA(ref b);
                HeaderTable = (global::HeaderCollection)b;
            }
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new MessageSummary();
            return a;
        }
        /// <summary>
        /// Lowers the number by one only when it is positive and above a: with 7, a = 3 gives 6,
        /// while a = 7, a = 9 or a stored 0 leave it unchanged.
        /// </summary>
        public void DecrementSequence(long a) {
            if (SequenceNumber <= 0L ? false : SequenceNumber > a) {
                SequenceNumber--;
            }
        }
        /// <summary>
        /// "Priority", in any case, returns the level as decimal text such as "4"; other names go
        /// to HeaderTable._h1B exactly as given, though AddHeader stores keys dash-free and
        /// upper-case, and with no table the result is EncryptionHelpers._qlc().
        /// </summary>
        public string GetHeaderValue(string a) {
            string b;
            if (global::SBStrUtils.__Global.StringEqualsIgnoreCase(a, "Priority")) {
                b = global::SBStrUtils.__Global.IntToStr(PriorityLevel);
            } else if (HeaderTable == null) {
                b = EncryptionHelpers._qlc();
            } else {
                b = HeaderTable._h1B(a);
            }
            return b;
        }
        /// <summary>
        /// The parser writes straight into DateHeader through the ref argument.
        /// </summary>
        public void ParseDate(string a) {
            global::SBDateUtils.__Global.ParseRFC822TimeString(a, ref DateHeader);
        }
        /// <summary>
        /// Maps the first space-separated token: "1" to 4, "2" to 3, "4" to 1, "5" to 0; "3", any
        /// other token, or text that EncryptionHelpers._HVb accepts leaves 2. Example: "1
        /// (Highest)" yields token "1" and level 4.
        /// </summary>
        public void ParsePriority(string a) {
            PriorityLevel = 2;
            if (EncryptionHelpers._HVb(a)) {
                return;
            }
            string[] b = global::SBStrUtils.__Global.StringSplit(a, ' ', true);
            string[] d = b;
            int e;
            if (b != null) {
                e = ((System.Array)d).Length;
            } else {
                e = 0;
            }
            if (e == 0) {
                return;
            }
            string c = b[0];
            if (c == new string('1', 1)) {
                PriorityLevel = 4;
            } else if (c == new string('2', 1)) {
                PriorityLevel = 3;
            } else if (c == new string('4', 1)) {
                PriorityLevel = 1;
            } else if (c == new string('5', 1)) {
                PriorityLevel = 0;
            }
        }
        /// <summary>
        /// Both date texts come from EncryptionHelpers._1T applied to the stored DateTime.
        /// </summary>
        public string GetDateHeaderText() {
            string a = EncryptionHelpers._1T(DateHeader);
            return a;
        }
        public int GetFlags() {
            int a = FlagBits;
            return a;
        }
        public string GetSender() {
            string a = SenderAddress;
            return a;
        }
        public string GetInternalDateText() {
            string a = EncryptionHelpers._1T(InternalDate);
            return a;
        }
        public int GetPriority() {
            int a = PriorityLevel;
            return a;
        }
        public string GetRecipient() {
            string a = RecipientAddress;
            return a;
        }
        public long GetSize() {
            long a = SizeBytes;
            return a;
        }
        public string GetSubject() {
            string a = SubjectLine;
            return a;
        }
        public int GetUid() {
            int a = Uid;
            return a;
        }
        public string DateHeaderText {
            get {
                MessageSummary a = this;
                return a.GetDateHeaderText();
            }
        }
        /// <summary>
        /// Flags is the only property here with a setter, which writes FlagBits directly.
        /// </summary>
        public int Flags {
            get {
                MessageSummary a = this;
                return a.GetFlags();
            }
            set {
                FlagBits = value;
            }
        }
        public string Sender {
            get {
                MessageSummary a = this;
                return a.GetSender();
            }
        }
        public string InternalDateText {
            get {
                MessageSummary a = this;
                return a.GetInternalDateText();
            }
        }
        /// <summary>
        /// Within this class SequenceNumber changes only through Reset, Load, CopyFrom and
        /// DecrementSequence.
        /// </summary>
        public long Sequence {
            get {
                return SequenceNumber;
            }
        }
        public int Priority {
            get {
                MessageSummary a = this;
                return a.GetPriority();
            }
        }
        public string Recipient {
            get {
                MessageSummary a = this;
                return a.GetRecipient();
            }
        }
        public long Size {
            get {
                MessageSummary a = this;
                return a.GetSize();
            }
        }
        public string Subject {
            get {
                MessageSummary a = this;
                return a.GetSubject();
            }
        }
        public int Uid2 {
            get {
                MessageSummary a = this;
                return a.GetUid();
            }
        }
    }
}
