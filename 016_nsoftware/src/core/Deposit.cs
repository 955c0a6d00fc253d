/*
 * Models a custom data field that can be attached to a list entry or a transaction, and a deposit
 * record with one cash-back line and any number of deposit lines. ibq42gm collects a field name,
 * value, owner kind and owner id through its setters, and dm turns them into a request body for a
 * mode number. dn and @do build a request with f, pass it to ax and hand the reply to b. @do picks
 * mode 5 with the wrapper tags from dk and dl, or mode 1, depending on a check of fieldValue
 * against the empty literal. ibq42f7 and ibq42bq declare the column layouts of the deposit-line
 * and cash-back tables. ibq42ej owns one of each plus its scalar fields, registers them all in the
 * base array k during d0, and maps its getters and setters onto fixed columns.
 */
namespace nsoftware.core {
    using nsoftware.core.j2cs;
    /// <summary>
    /// Holds one custom field and its owner, and writes them as request elements in dm.
    /// </summary>
    internal class ibq42gm:ibq42a7 {
        /// <summary>
        /// ags and agt equal the two extType values that dm branches on: 1 writes list-owner
        /// elements and 2 writes transaction-owner elements.
        /// </summary>
        public const int ags = 1;
        public const int agt = 2;
        internal ibq42d fieldName, fieldValue;
        /// <summary>
        /// The default 0 matches neither branch in dm, so no owner type or owner id is written
        /// until SetExtType gives 1 or 2.
        /// </summary>
        internal int extType = 0;
        internal ibq42d objectType = ibq42d.a(""), objectId = ibq42d.a("");
        internal ibq42gm(object A_0):base(A_0){
        }
        public void SetFieldName(ibq42d A_0) {
            fieldName = A_0;
        }
        public void SetFieldValue(ibq42d A_0) {
            fieldValue = A_0;
        }
        public void SetExtType(int A_0) {
            extType = A_0;
        }
        public void SetObjectType(ibq42d A_0) {
            objectType = A_0;
        }
        public void SetObjectId(ibq42d A_0) {
            objectId = A_0;
        }
        internal override ibq42d di() {
            ibq42d result = ibq42d.a("");
            return result;
        }
        internal override ibq42d dj() {
            ibq42d result = ibq42d.a("");
            return result;
        }
        internal override ibq42d dk() {
            ibq42d result = ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"),dz()),ibq42d.a("DelRq><")),dz()),ibq42d.a("Del>"));
            return result;
        }
        internal override ibq42d dl() {
            ibq42d result = ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("</"),dz()),ibq42d.a("Del></")),dz()),ibq42d.a("DelRq>"));
            return result;
        }
        /// <summary>
        /// Left empty because this class registers no fields, unlike ibq42ej.d0, which fills
        /// base.k.
        /// </summary>
        protected internal override void d0() {
        }
        /// <summary>
        /// Its value is used twice in dk and twice in dl, so changing it renames all four wrapper
        /// tags.
        /// </summary>
        internal override ibq42d dz() {
            ibq42d result = ibq42d.a("DataExt");
            return result;
        }
        protected internal override ibq42d dm(int A_0) {
            ibq42d xml = ibq42d.a("");
            xml = ibq42d.a(xml,ibq42d.a("<OwnerID>0</OwnerID>"));
            // The name check runs after OwnerID has been appended, but the exception leaves the
            // method, so the partly built xml is discarded.
            if (fieldName.c("")) {
                throw new ibq42cx(0x3e7,ibq42d.a("Field name cannot be empty."));
            }
            xml = ibq42d.a(xml,ibq42d.a(ibq42d.a(ibq42d.a("<DataExtName>"),fieldName),ibq42d.a("</DataExtName>")));
            if (extType == 1) {
                // When objectType passes g("Item"), the literal "Item" is written in place of
                // objectType's own value. Otherwise objectType goes in as set, and objectId is
                // always wrapped in ListObjRef/ListID.
                xml = ibq42d.a(xml,ibq42d.a(ibq42d.a(ibq42d.a("<ListDataExtType>"),objectType.g("Item") ? ibq42d.a("Item") : objectType),ibq42d.a("</ListDataExtType>")));
                xml = ibq42d.a(xml,ibq42d.a(ibq42d.a(ibq42d.a("<ListObjRef><ListID>"),objectId),ibq42d.a("</ListID></ListObjRef>")));
            } else if (extType == 2) {
                xml = ibq42d.a(xml,ibq42d.a(ibq42d.a(ibq42d.a("<TxnDataExtType>"),objectType),ibq42d.a("</TxnDataExtType>")));
                xml = ibq42d.a(xml,ibq42d.a(ibq42d.a(ibq42d.a(""),objectId),ibq42d.a("")));
            }
            // Only mode 5 leaves the value out, so fieldValue is read in modes 0 and 1 even when
            // it was never set.
            if (A_0 != 5) {
                xml = ibq42d.a(xml,ibq42d.a(ibq42d.a(ibq42d.a("<DataExtValue>"),fieldValue),ibq42d.a("</DataExtValue>")));
            }
            ibq42d result = xml;
            return result;
        }
        public override void dn() {
            // Mode 0 request, framed by the a8() and bj() pieces instead of the dk/dl wrappers.
            ibq42d request = f(0,a8(),bj());
            ibq42d response = ax(request);
            ibq42d parsed = b(response,0);
        }
        public override void @do() {
            ibq42d request = ibq42d.a("");
            // This check selects both the mode and the framing. Mode 5 is paired with dk()/dl(),
            // which makes dm omit DataExtValue, while mode 1 is paired with bl()/c0().
            if (fieldValue.c("")) {
                request = f(5,dk(),dl());
            } else {
                request = f(1,bl(),c0());
            }
            ibq42d response = ax(request);
            ibq42d parsed = b(response,1);
        }
    }
}
namespace nsoftware.core {
    using nsoftware.core.j2cs;
    /// <summary>
    /// Deposit-line table under the element name "DepositLine". The getters and setters in ibq42ej
    /// address a column by the third AddColumn argument, for example "EntityRef" or "Amount".
    /// </summary>
    internal class ibq42f7:ibq42fx {
        internal ibq42f7(object A_0,ibq42d A_1,ibq42d A_2,int A_3,int A_4,int A_5):base(A_0,A_1,A_2,A_3,A_4,A_5){
            abm = ibq42d.a("DepositLine");
            abn = ibq42d.a("Error: not initialized");
            // The first three columns share the flags 2,2,0,0, the same pattern that ibq42ej gives
            // its Id, TimeCreated and TimeModified fields. Every column from PaymentTxnId onward
            // uses 1,2,2,0 and has a setter in ibq42ej.
            AddColumn(ibq42br.aa,ibq42d.a("TransactionType"),ibq42d.a("TxnType"),2,2,0,0);
            AddColumn(ibq42br.aa,ibq42d.a("TransactionId"),ibq42d.a(""),2,2,0,0);
            AddColumn(ibq42br.aa,ibq42d.a("LineId"),ibq42d.a("TxnLineID"),2,2,0,0);
            AddColumn(ibq42br.aa,ibq42d.a("PaymentTxnId"),ibq42d.a("PaymentTxnID"),1,2,2,0);
            // ibq42br.y is given to every column whose tag ends in Ref, ibq42br.z only to Amount,
            // and ibq42br.aa to the plain text columns.
            AddColumn(ibq42br.y,ibq42d.a("Entity"),ibq42d.a("EntityRef"),1,2,2,0);
            AddColumn(ibq42br.y,ibq42d.a("Account"),ibq42d.a("AccountRef"),1,2,2,0);
            AddColumn(ibq42br.aa,ibq42d.a("Memo"),ibq42d.a("Memo"),1,2,2,0);
            AddColumn(ibq42br.aa,ibq42d.a("CheckNumber"),ibq42d.a("CheckNumber"),1,2,2,0);
            AddColumn(ibq42br.y,ibq42d.a("PaymentMethod"),ibq42d.a("PaymentMethodRef"),1,2,2,0);
            AddColumn(ibq42br.y,ibq42d.a("Class"),ibq42d.a("ClassRef"),1,2,2,0);
            AddColumn(ibq42br.z,ibq42d.a("Amount"),ibq42d.a("Amount"),1,2,2,0);
        }
        /// <summary>
        /// Reports true when abo.b() is positive or the table has any row, so a single row with
        /// every column empty still counts.
        /// </summary>
        internal override bool ds() {
            bool result;
            if (abo.b() > 0) {
                result = true;
            } else {
                result = GetRowCount() > 0;
            }
            return result;
        }
    }
}
namespace nsoftware.core {
    using nsoftware.core.j2cs;
    /// <summary>
    /// Cash-back table under "CashBackInfo". ibq42ej only ever reads and writes row 0 of it.
    /// </summary>
    internal class ibq42bq:ibq42fx {
        internal ibq42bq(object A_0,ibq42d A_1,ibq42d A_2,int A_3,int A_4,int A_5):base(A_0,A_1,A_2,A_3,A_4,A_5){
            abm = ibq42d.a("CashBackInfo");
            abn = ibq42d.a("Error: not initialized");
            AddColumn(ibq42br.aa,ibq42d.a("LineId"),ibq42d.a("TxnLineID"),2,2,0,0);
            AddColumn(ibq42br.y,ibq42d.a("Account"),ibq42d.a("AccountRef"),1,2,2,0);
            AddColumn(ibq42br.aa,ibq42d.a("Memo"),ibq42d.a("Memo"),1,2,2,0);
            AddColumn(ibq42br.z,ibq42d.a("Amount"),ibq42d.a("Amount"),1,2,2,0);
        }
        /// <summary>
        /// Unlike ibq42f7.ds, rows alone are not enough here: row 0 must have a value in
        /// AccountRef. For example, SetCashBackMemo alone creates row 0 through EnsureCashBackLine,
        /// yet this stays false unless abo.b() is positive.
        /// </summary>
        internal override bool ds() {
            bool result;
            if (abo.b() > 0) {
                result = true;
            } else if (GetRowCount() > 0 && HasValue(0,ibq42d.a("AccountRef"))) {
                result = true;
            } else {
                result = false;
            }
            return result;
        }
    }
}
namespace nsoftware.core {
    using nsoftware.core.j2cs;
    /// <summary>
    /// Deposit record: scalar fields plus the cash-back and deposit-line tables, all registered in
    /// base.k so the base class can process them as one list.
    /// </summary>
    internal class ibq42ej:ibq42b {
        private ibq42q idField, timeCreatedField, timeModifiedField, editSequenceField;
        private ibq42dn txnNumberField;
        private ibq42co txnDateField;
        private ibq42q memoField;
        private ibq42f7 depositLines;
        private ibq42a8 depositToAccountField;
        private ibq42bq cashBack;
        private ibq42gl depositTotalField;
        /// <summary>
        /// Index of the last slot that d0 filled in base.k, which is 10 for the eleven registered
        /// fields, and the value dd returns.
        /// </summary>
        private int lastFieldIndex;
        internal override ibq42d dz() {
            ibq42d result = ibq42d.a("Deposit");
            return result;
        }
        /// <summary>
        /// A_1 goes to the base constructor. A_0 is stored in bo only when it is an ibq42bw, and d0
        /// then builds and registers the fields.
        /// </summary>
        public ibq42ej(object A_0,object A_1):base(A_1){
            if (A_0 is ibq42bw) {
                ((ibq42ci)this).bo = (ibq42bw)A_0;
            }
            d0();
        }
        protected internal override void d0() {
            // 0xb gives 11 slots, exactly the number of assignments below. A new field needs both
            // a larger size and one more assignment, or the extra store runs past the array.
            ibq42do[] fields = new ibq42do[(0xb)];
            base.k = fields;
            idField = new ibq42q(this,ibq42d.a(""),ibq42d.a("Id"),ibq42d.a(""),2,2,0);
            timeCreatedField = new ibq42q(this,ibq42d.a(""),ibq42d.a("TimeCreated"),ibq42d.a("TimeCreated"),2,2,0);
            timeModifiedField = new ibq42q(this,ibq42d.a(""),ibq42d.a("TimeModified"),ibq42d.a("TimeModified"),2,2,0);
            editSequenceField = new ibq42q(this,ibq42d.a(""),ibq42d.a("EditSequence"),ibq42d.a("EditSequence"),2,2,0x2,0x10);
            txnNumberField = new ibq42dn(this,0,ibq42d.a("TransactionNumber"),ibq42d.a("TxnNumber"),2,2,0);
            txnDateField = new ibq42co(this,ibq42d.a(""),ibq42d.a("TransactionDate"),ibq42d.a("TxnDate"),1,2,0x2);
            memoField = new ibq42q(this,ibq42d.a(""),ibq42d.a("Memo"),ibq42d.a("Memo"),1,2,0x2,(0xfff));
            depositTotalField = new ibq42gl(this,0,ibq42d.a("DepositTotal"),ibq42d.a("DepositTotal"),2,2,0);
            depositToAccountField = new ibq42a8(this,ibq42d.a(""),ibq42d.a("DepositToAccount"),ibq42d.a("DepositToAccountRef"),0,2,0x2);
            cashBack = new ibq42bq(this,ibq42d.a("CashBackInfo"),ibq42d.a("CashBackInfo"),1,2,0x2);
            depositLines = new ibq42f7(this,ibq42d.a("DepositLine"),ibq42d.a("DepositLine"),1,2,0x2);
            // base.l serves as the running cursor and ends at 11, which is why lastFieldIndex is
            // base.l - 1.
            base.l = 0;
            // The slot order here differs from the construction order above: depositToAccountField
            // sits between txnDateField and memoField, and depositTotalField follows memoField.
            base.k[base.l++] = idField;
            base.k[base.l++] = timeCreatedField;
            base.k[base.l++] = timeModifiedField;
            base.k[base.l++] = editSequenceField;
            base.k[base.l++] = txnNumberField;
            base.k[base.l++] = txnDateField;
            base.k[base.l++] = depositToAccountField;
            base.k[base.l++] = memoField;
            base.k[base.l++] = depositTotalField;
            base.k[base.l++] = cashBack;
            base.k[base.l++] = depositLines;
            lastFieldIndex = base.l - 1;
            // The default version goes through this class's own cu, so its check applies. Any
            // ibq42ez raised from cu is swallowed and construction still finishes.
            try {
                cu(ibq42d.a("3.0"));
            } catch (ibq42ez) {
            }
        }
        /// <summary>
        /// Throws ibq42cx with code 0x3e7 when A_0.f("1.") returns 0, before base.cu sees the
        /// value. The message states that version 2.0 or higher is required.
        /// </summary>
        public override void cu(ibq42d A_0) {
            if (A_0.f("1.") == 0) {
                throw new ibq42cx(0x3e7,ibq42d.a("The Deposit component requires that QBXMLVersion be 2.0 or higher."));
            }
            base.cu(A_0);
        }
        public ibq42d GetRefId() {
            ibq42d result = idField.GetText();
            return result;
        }
        public ibq42d GetMemo() {
            ibq42d result = memoField.GetText();
            return result;
        }
        public ibq42d GetTransactionDate() {
            ibq42d result = txnDateField.GetText();
            return result;
        }
        /// <summary>
        /// The total is read as an int count of cents through GetCents, not as text.
        /// </summary>
        public int GetTotalDeposit() {
            int result = depositTotalField.GetCents();
            return result;
        }
        public ibq42d GetDepositToAccountName() {
            ibq42d result = depositToAccountField.GetFullName();
            return result;
        }
        public ibq42d GetDepositToAccountId() {
            ibq42d result = depositToAccountField.GetListId();
            return result;
        }
        /// <summary>
        /// All cash-back getters read row 0. Any ibq42ez from the table becomes an empty string, or
        /// 0 for the amount, so a caller cannot tell a failed read from an empty value.
        /// </summary>
        public ibq42d GetCashBackId() {
            try {
                return cashBack.GetText(0,ibq42d.a("TxnLineID"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetCashBackAccountName() {
            try {
                return cashBack.GetFullName(0,ibq42d.a("AccountRef"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetCashBackAccountId() {
            try {
                return cashBack.GetListId(0,ibq42d.a("AccountRef"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetCashBackMemo() {
            try {
                return cashBack.GetText(0,ibq42d.a("Memo"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public int GetCashBackAmount() {
            try {
                return cashBack.GetCents(0,ibq42d.a("Amount"));
            } catch (ibq42ez) {
                return 0x0;
            }
        }
        /// <summary>
        /// The getters below take the row index A_0 and, like the cash-back getters, turn any
        /// ibq42ez into "" or 0.
        /// </summary>
        public int GetDepositLineCount() {
            int result = depositLines.GetRowCount();
            return result;
        }
        public ibq42d GetDepositLinePaymentId(int A_0) {
            try {
                return depositLines.GetText(A_0,ibq42d.a("PaymentTxnID"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLineId(int A_0) {
            try {
                // The key passed here is the empty literal, which is the tag argument AddColumn
                // gave the TransactionId column, not the TxnLineID tag of the LineId column.
                return depositLines.GetText(A_0,ibq42d.a(""));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLineEntityName(int A_0) {
            try {
                return depositLines.GetFullName(A_0,ibq42d.a("EntityRef"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLineEntityId(int A_0) {
            try {
                return depositLines.GetListId(A_0,ibq42d.a("EntityRef"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLineAccountName(int A_0) {
            try {
                return depositLines.GetFullName(A_0,ibq42d.a("AccountRef"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLineAccountId(int A_0) {
            try {
                return depositLines.GetListId(A_0,ibq42d.a("AccountRef"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLineMemo(int A_0) {
            try {
                return depositLines.GetText(A_0,ibq42d.a("Memo"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLineCheckNumber(int A_0) {
            try {
                return depositLines.GetText(A_0,ibq42d.a("CheckNumber"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLinePaymentMethodName(int A_0) {
            try {
                return depositLines.GetFullName(A_0,ibq42d.a("PaymentMethodRef"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLinePaymentMethodId(int A_0) {
            try {
                return depositLines.GetListId(A_0,ibq42d.a("PaymentMethodRef"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLineClassName(int A_0) {
            try {
                return depositLines.GetFullName(A_0,ibq42d.a("ClassRef"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public ibq42d GetDepositLineClassId(int A_0) {
            try {
                return depositLines.GetListId(A_0,ibq42d.a("ClassRef"));
            } catch (ibq42ez) {
                return ibq42d.a("");
            }
        }
        public int GetDepositLineAmount(int A_0) {
            try {
                // Returns cents as an int, matching SetDepositLineAmount.
                return depositLines.GetCents(A_0,ibq42d.a("Amount"));
            } catch (ibq42ez) {
                return 0x0;
            }
        }
        /// <summary>
        /// Grows the table to one row only when it is empty. Later cash-back setters therefore
        /// reuse row 0 and keep the values that earlier calls wrote.
        /// </summary>
        private void EnsureCashBackLine() {
            if (cashBack.GetRowCount() == 0) {
                ((ibq42bo)cashBack).SetRowCount(1);
            }
        }
        public void SetTransactionDate(ibq42d A_0) {
            txnDateField.SetText(A_0);
        }
        public void SetMemo(ibq42d A_0) {
            memoField.SetText(A_0);
        }
        public void SetDepositToAccountName(ibq42d A_0) {
            depositToAccountField.SetFullName(A_0);
        }
        public void SetDepositToAccountId(ibq42d A_0) {
            depositToAccountField.SetListId(A_0);
        }
        public void SetCashBackAccountName(ibq42d A_0) {
            EnsureCashBackLine();
            cashBack.SetFullName(0,ibq42d.a("AccountRef"),A_0);
        }
        public void SetCashBackAccountId(ibq42d A_0) {
            EnsureCashBackLine();
            cashBack.SetListId(0,ibq42d.a("AccountRef"),A_0);
        }
        public void SetCashBackMemo(ibq42d A_0) {
            EnsureCashBackLine();
            cashBack.SetText(0,ibq42d.a("Memo"),A_0);
        }
        /// <summary>
        /// A_0 is in cents and is stored through SetCents in row 0.
        /// </summary>
        public void SetCashBackAmount(int A_0) {
            EnsureCashBackLine();
            cashBack.SetCents(0,ibq42d.a("Amount"),A_0);
        }
        /// <summary>
        /// The deposit-line setters never grow the table themselves, and this call is the only one
        /// here that changes its row count.
        /// </summary>
        public void SetDepositLineCount(int A_0) {
            ((ibq42bo)depositLines).SetRowCount(A_0);
        }
        /// <summary>
        /// Clears every other settable column of the row, then writes PaymentTxnID last. Amount is
        /// cleared through SetText with the empty literal rather than through SetCents. For
        /// example, a row with an amount of 500 cents has that amount blanked by this call.
        /// </summary>
        public void SetDepositLinePaymentId(int A_0, ibq42d A_1) {
            depositLines.SetFullName(A_0,ibq42d.a("EntityRef"),ibq42d.a(""));
            depositLines.SetListId(A_0,ibq42d.a("EntityRef"),ibq42d.a(""));
            depositLines.SetFullName(A_0,ibq42d.a("AccountRef"),ibq42d.a(""));
            depositLines.SetListId(A_0,ibq42d.a("AccountRef"),ibq42d.a(""));
            depositLines.SetText(A_0,ibq42d.a("Memo"),ibq42d.a(""));
            depositLines.SetText(A_0,ibq42d.a("CheckNumber"),ibq42d.a(""));
            depositLines.SetFullName(A_0,ibq42d.a("PaymentMethodRef"),ibq42d.a(""));
            depositLines.SetListId(A_0,ibq42d.a("PaymentMethodRef"),ibq42d.a(""));
            depositLines.SetFullName(A_0,ibq42d.a("ClassRef"),ibq42d.a(""));
            depositLines.SetListId(A_0,ibq42d.a("ClassRef"),ibq42d.a(""));
            depositLines.SetText(A_0,ibq42d.a("Amount"),ibq42d.a(""));
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),A_1);
        }
        /// <summary>
        /// This setter and each one after it first blank PaymentTxnID, so a line is either linked
        /// to a payment or described by its own columns. For example, SetDepositLinePaymentId(0,
        /// id) followed by SetDepositLineMemo(0, m) leaves row 0 with m and no payment id.
        /// </summary>
        public void SetDepositLineEntityName(int A_0, ibq42d A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetFullName(A_0,ibq42d.a("EntityRef"),A_1);
        }
        public void SetDepositLineEntityId(int A_0, ibq42d A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetListId(A_0,ibq42d.a("EntityRef"),A_1);
        }
        public void SetDepositLineAccountName(int A_0, ibq42d A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetFullName(A_0,ibq42d.a("AccountRef"),A_1);
        }
        public void SetDepositLineAccountId(int A_0, ibq42d A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetListId(A_0,ibq42d.a("AccountRef"),A_1);
        }
        public void SetDepositLineMemo(int A_0, ibq42d A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetText(A_0,ibq42d.a("Memo"),A_1);
        }
        public void SetDepositLineCheckNumber(int A_0, ibq42d A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetText(A_0,ibq42d.a("CheckNumber"),A_1);
        }
        public void SetDepositLinePaymentMethodName(int A_0, ibq42d A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetFullName(A_0,ibq42d.a("PaymentMethodRef"),A_1);
        }
        public void SetDepositLinePaymentMethodId(int A_0, ibq42d A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetListId(A_0,ibq42d.a("PaymentMethodRef"),A_1);
        }
        public void SetDepositLineClassName(int A_0, ibq42d A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetFullName(A_0,ibq42d.a("ClassRef"),A_1);
        }
        public void SetDepositLineClassId(int A_0, ibq42d A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetListId(A_0,ibq42d.a("ClassRef"),A_1);
        }
        /// <summary>
        /// A_1 is in cents and is written with SetCents after PaymentTxnID is cleared.
        /// </summary>
        public void SetDepositLineAmount(int A_0, int A_1) {
            depositLines.SetText(A_0,ibq42d.a("PaymentTxnID"),ibq42d.a(""));
            depositLines.SetCents(A_0,ibq42d.a("Amount"),A_1);
        }
        internal override int dc() {
            // A fixed -1, in contrast to dd, which reports lastFieldIndex.
            int result = -0x1;
            return result;
        }
        internal override int dd() {
            int result = lastFieldIndex;
            return result;
        }
        /// <summary>
        /// The cash-back lines are loaded from A_0 before the base class processes the same input.
        /// </summary>
        protected internal override void de(ibq42d A_0) {
            cashBack.LoadLines(A_0);
            base.de(A_0);
        }
        /// <summary>
        /// Two aggregate names are handled here and every other name goes to base.dw. When A_0.a()
        /// is true, the method returns the table's current aggregate. Otherwise it passes A_0.b()
        /// to the table's setter and returns an empty value.
        /// </summary>
        protected internal override ibq42d dw(ibq42bg A_0) {
            if (A_0.a(ibq42d.a("ItemsAggregate"))) {
                if (A_0.a()) {
                    return depositLines.GetItemsAggregate();
                }
                depositLines.SetItemsAggregate(A_0.b());
            } else if (A_0.a(ibq42d.a("CashBackItemsAggregate"))) {
                if (A_0.a()) {
                    return cashBack.GetItemsAggregate();
                }
                cashBack.SetItemsAggregate(A_0.b());
            } else {
                return base.dw(A_0);
            }
            return ibq42d.a("");
        }
    }
}
