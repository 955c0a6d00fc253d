/*
 * Exposes a journal entry's credit lines, debit lines, header fields, QuickBooks connection
 * settings and operations as public members that forward to the shared ibq42f2 in obj. Each line
 * field goes through a small indexer class that holds that same instance and passes the index
 * through unchanged. Setters, indexers and methods rethrow ibq42ez as IBizQBJournalentryException,
 * while the plain property getters let it through unwrapped. The explicit ibq42da methods turn
 * incoming codes and texts into event args and call the OnError, OnStatus and OnWarning handlers.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Net.Sockets;
using System.Web;
using System.Web.UI;
using nsoftware.core;
using nsoftware.core.j2cs;
using System.Drawing.Design;



namespace nsoftware.IBizQB {
public partial class Journalentry {

    
    
    // Event delegates
    
    public delegate void OnErrorHandler(object sender, JournalentryErrorEventArgs e);
    /// <summary>
    /// The add and remove accessors are MethodImplOptions.Synchronized, which locks the instance,
    /// so concurrent += and -= on the backing delegate field cannot lose a handler.
    /// </summary>
    [DescriptionAttribute("Information about errors during data delivery.")]
    public event OnErrorHandler OnError {
        [MethodImplAttribute(MethodImplOptions.Synchronized)] add { bad += value; }
        [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { bad -= value; }
    }
    /// <summary>
    /// Each delegate takes the sender and an event-args class specific to this component, so
    /// handlers of different events are not interchangeable.
    /// </summary>
    public delegate void OnStatusHandler(object sender, JournalentryStatusEventArgs e);
    [DescriptionAttribute("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus {
        [MethodImplAttribute(MethodImplOptions.Synchronized)] add { bae += value; }
        [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { bae -= value; }
    }
    public delegate void OnWarningHandler(object sender, JournalentryWarningEventArgs e);
    [DescriptionAttribute("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning {
        [MethodImplAttribute(MethodImplOptions.Synchronized)] add { baf += value; }
        [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { baf -= value; }
    }

#region Events

    /// <summary>
    /// Backing fields for the three events; the ibq42da methods read them directly, and null means
    /// nobody is subscribed.
    /// </summary>
    private OnErrorHandler bad;
    private OnStatusHandler bae;
    private OnWarningHandler baf;

	//Event Firing Code
		void ibq42da.b(int errorCode, ibq42d description) {
			// With no OnError subscriber the method returns before building event args, so the
			// code and description are dropped.
			if (bad == null) return;
			JournalentryErrorEventArgs e = new JournalentryErrorEventArgs();
			e._ErrorCode = errorCode;
			e._Description = ibq42d.a(description);
			// A handler's exception is wrapped in ibq42ez and rethrown only when obj.ea() returns
			// false; otherwise it is discarded and the call returns normally.
			try { bad(this, e); } catch (Exception ex) { 
				ibq42ez o = new ibq42ez(ex);
				if (!obj.ea()) throw o;
			}
		}
		void ibq42da.a(ibq42d message) {
			// Status carries only a message; as with errors, no args are built when no handler is
			// attached.
			if (bae == null) return;
			JournalentryStatusEventArgs e = new JournalentryStatusEventArgs();
			e._Message = ibq42d.a(message);
			try { bae(this, e); } catch (Exception ex) { 
				ibq42ez o = new ibq42ez(ex);
				if (!obj.ea()) throw o;
			}
		}
		/// <summary>
		/// This overload differs from the status method by its leading int and feeds OnWarning with
		/// a code and description.
		/// </summary>
		void ibq42da.a(int code, ibq42d description) {
			if (baf == null) return;
			JournalentryWarningEventArgs e = new JournalentryWarningEventArgs();
			e._Code = code;
			e._Description = ibq42d.a(description);
			// Same rule as the error path: a handler's exception escapes only when obj.ea() is
			// false.
			try { baf(this, e); } catch (Exception ex) { 
				ibq42ez o = new ibq42ez(ex);
				if (!obj.ea()) throw o;
			}
		}

#endregion

   
   
    // Runtime Control Accessors


#region Indexers
    private CreditLineAccountIdIndexer _CreditLineAccountId;
    /// <summary>
    /// The setter lets callers swap in another indexer instance; the constructor supplies the
    /// initial one over obj.
    /// </summary>
    public CreditLineAccountIdIndexer CreditLineAccountId {
        get { return this._CreditLineAccountId; }
        set { _CreditLineAccountId = value; }
    }
    
    /// <summary>
    /// Stores the component's ibq42f2 and forwards the index unchanged, so any range check happens
    /// inside obj; only ibq42ez is translated, and other exception types pass through as they are.
    /// </summary>
    public class CreditLineAccountIdIndexer {
        private ibq42f2 obj;
        
        /// <summary>
        /// Internal, so only code in this assembly, here the Journalentry constructor, can create
        /// an indexer.
        /// </summary>
        internal CreditLineAccountIdIndexer(object obj) {
            // Takes object and casts, so a non-ibq42f2 argument throws InvalidCastException here,
            // while null is accepted and fails only on first use.
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetCreditLineAccountId(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetCreditLineAccountId(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private CreditLineAccountNameIndexer _CreditLineAccountName;
    /// <summary>
    /// Returns the instance created in the constructor; assigning null here makes any later
    /// CreditLineAccountName[i] throw NullReferenceException.
    /// </summary>
    public CreditLineAccountNameIndexer CreditLineAccountName {
        get { return this._CreditLineAccountName; }
        set { _CreditLineAccountName = value; }
    }
    
    public class CreditLineAccountNameIndexer {
        private ibq42f2 obj;
        
        internal CreditLineAccountNameIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetCreditLineAccountName(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetCreditLineAccountName(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private CreditLineAmountIndexer _CreditLineAmount;
    public CreditLineAmountIndexer CreditLineAmount {
        get { return this._CreditLineAmount; }
        set { _CreditLineAmount = value; }
    }
    
    public class CreditLineAmountIndexer {
        private ibq42f2 obj;
        
        internal CreditLineAmountIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        /// <summary>
        /// Amounts are plain int values passed to obj without ibq42d.a, unlike the string indexers;
        /// for example CreditLineAmount[0] = 250 becomes SetCreditLineAmount(0, 250).
        /// </summary>
        public int this[int index] {
            get {
                try {
                    return this.obj.GetCreditLineAmount(index);
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetCreditLineAmount(index, value);
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private CreditLineBillableStatusIndexer _CreditLineBillableStatus;
    public CreditLineBillableStatusIndexer CreditLineBillableStatus {
        get { return this._CreditLineBillableStatus; }
        set { _CreditLineBillableStatus = value; }
    }
    
    public class CreditLineBillableStatusIndexer {
        private ibq42f2 obj;
        
        internal CreditLineBillableStatusIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        /// <summary>
        /// Billable status is a free string here with no checks of its own; anything obj rejects
        /// comes back as IBizQBJournalentryException.
        /// </summary>
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetCreditLineBillableStatus(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetCreditLineBillableStatus(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private CreditLineClassNameIndexer _CreditLineClassName;
    public CreditLineClassNameIndexer CreditLineClassName {
        get { return this._CreditLineClassName; }
        set { _CreditLineClassName = value; }
    }
    
    /// <summary>
    /// Class name and class id are separate indexers over separate obj members; setting one here
    /// does not touch the other.
    /// </summary>
    public class CreditLineClassNameIndexer {
        private ibq42f2 obj;
        
        internal CreditLineClassNameIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetCreditLineClassName(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetCreditLineClassName(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private CreditLineClassIdIndexer _CreditLineClassId;
    public CreditLineClassIdIndexer CreditLineClassId {
        get { return this._CreditLineClassId; }
        set { _CreditLineClassId = value; }
    }
    
    public class CreditLineClassIdIndexer {
        private ibq42f2 obj;
        
        internal CreditLineClassIdIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetCreditLineClassId(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetCreditLineClassId(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    /// <summary>
    /// Hidden serialization and Browsable(false) keep the count out of the property grid and
    /// designer-generated code, so it is set only at runtime.
    /// </summary>
    [DescriptionAttribute("Credit line property: number of credit lines.")]
    [CategoryAttribute("JournalEntry")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [BrowsableAttribute(false)]
    public int CreditLineCount {
        // The getter has no try block, so any exception from obj.GetCreditLineCount() reaches the caller unwrapped.
        get {
            int ret = this.obj.GetCreditLineCount();
            return ret;
        }
        // Unlike the getter, the setter translates ibq42ez, so a count obj rejects surfaces as
        // IBizQBJournalentryException.
        set {
            try {
                this.obj.SetCreditLineCount(value);
            }catch(ibq42ez ex) {
                throw new IBizQBJournalentryException(ex);
            }
        }
    }
    private CreditLineEntityNameIndexer _CreditLineEntityName;
    public CreditLineEntityNameIndexer CreditLineEntityName {
        get { return this._CreditLineEntityName; }
        set { _CreditLineEntityName = value; }
    }
    
    /// <summary>
    /// Entity name and entity id are independent indexers, each with its own obj getter and setter.
    /// </summary>
    public class CreditLineEntityNameIndexer {
        private ibq42f2 obj;
        
        internal CreditLineEntityNameIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetCreditLineEntityName(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetCreditLineEntityName(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private CreditLineEntityIdIndexer _CreditLineEntityId;
    public CreditLineEntityIdIndexer CreditLineEntityId {
        get { return this._CreditLineEntityId; }
        set { _CreditLineEntityId = value; }
    }
    
    public class CreditLineEntityIdIndexer {
        private ibq42f2 obj;
        
        internal CreditLineEntityIdIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetCreditLineEntityId(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetCreditLineEntityId(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private CreditLineMemoIndexer _CreditLineMemo;
    public CreditLineMemoIndexer CreditLineMemo {
        get { return this._CreditLineMemo; }
        set { _CreditLineMemo = value; }
    }
    
    /// <summary>
    /// Memo text goes through ibq42d.a both ways and is passed on without length or content checks
    /// here.
    /// </summary>
    public class CreditLineMemoIndexer {
        private ibq42f2 obj;
        
        internal CreditLineMemoIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetCreditLineMemo(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetCreditLineMemo(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private DebitLineAccountIdIndexer _DebitLineAccountId;
    public DebitLineAccountIdIndexer DebitLineAccountId {
        get { return this._DebitLineAccountId; }
        set { _DebitLineAccountId = value; }
    }
    
    /// <summary>
    /// Mirrors the credit-line indexer of the same field but calls the Debit members of obj, so
    /// debit and credit values are stored through separate calls.
    /// </summary>
    public class DebitLineAccountIdIndexer {
        private ibq42f2 obj;
        
        internal DebitLineAccountIdIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetDebitLineAccountId(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetDebitLineAccountId(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private DebitLineAccountNameIndexer _DebitLineAccountName;
    public DebitLineAccountNameIndexer DebitLineAccountName {
        get { return this._DebitLineAccountName; }
        set { _DebitLineAccountName = value; }
    }
    
    public class DebitLineAccountNameIndexer {
        private ibq42f2 obj;
        
        internal DebitLineAccountNameIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetDebitLineAccountName(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetDebitLineAccountName(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private DebitLineAmountIndexer _DebitLineAmount;
    public DebitLineAmountIndexer DebitLineAmount {
        get { return this._DebitLineAmount; }
        set { _DebitLineAmount = value; }
    }
    
    public class DebitLineAmountIndexer {
        private ibq42f2 obj;
        
        internal DebitLineAmountIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        /// <summary>
        /// Int-valued like CreditLineAmount: the value is passed straight through, for example
        /// DebitLineAmount[1] = 40 becomes SetDebitLineAmount(1, 40).
        /// </summary>
        public int this[int index] {
            get {
                try {
                    return this.obj.GetDebitLineAmount(index);
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetDebitLineAmount(index, value);
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private DebitLineBillableStatusIndexer _DebitLineBillableStatus;
    public DebitLineBillableStatusIndexer DebitLineBillableStatus {
        get { return this._DebitLineBillableStatus; }
        set { _DebitLineBillableStatus = value; }
    }
    
    public class DebitLineBillableStatusIndexer {
        private ibq42f2 obj;
        
        internal DebitLineBillableStatusIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetDebitLineBillableStatus(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetDebitLineBillableStatus(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private DebitLineClassNameIndexer _DebitLineClassName;
    public DebitLineClassNameIndexer DebitLineClassName {
        get { return this._DebitLineClassName; }
        set { _DebitLineClassName = value; }
    }
    
    public class DebitLineClassNameIndexer {
        private ibq42f2 obj;
        
        internal DebitLineClassNameIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetDebitLineClassName(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetDebitLineClassName(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private DebitLineClassIdIndexer _DebitLineClassId;
    public DebitLineClassIdIndexer DebitLineClassId {
        get { return this._DebitLineClassId; }
        set { _DebitLineClassId = value; }
    }
    
    public class DebitLineClassIdIndexer {
        private ibq42f2 obj;
        
        internal DebitLineClassIdIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetDebitLineClassId(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetDebitLineClassId(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    [DescriptionAttribute("Debit line property: number of debit lines.")]
    [CategoryAttribute("JournalEntry")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [BrowsableAttribute(false)]
    public int DebitLineCount {
        // As with CreditLineCount, this getter has no try block, so an exception from
        // GetDebitLineCount reaches the caller unwrapped.
        get {
            int ret = this.obj.GetDebitLineCount();
            return ret;
        }
        set {
            try {
                this.obj.SetDebitLineCount(value);
            }catch(ibq42ez ex) {
                throw new IBizQBJournalentryException(ex);
            }
        }
    }
    private DebitLineEntityNameIndexer _DebitLineEntityName;
    public DebitLineEntityNameIndexer DebitLineEntityName {
        get { return this._DebitLineEntityName; }
        set { _DebitLineEntityName = value; }
    }
    
    public class DebitLineEntityNameIndexer {
        private ibq42f2 obj;
        
        internal DebitLineEntityNameIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetDebitLineEntityName(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetDebitLineEntityName(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private DebitLineEntityIdIndexer _DebitLineEntityId;
    public DebitLineEntityIdIndexer DebitLineEntityId {
        get { return this._DebitLineEntityId; }
        set { _DebitLineEntityId = value; }
    }
    
    public class DebitLineEntityIdIndexer {
        private ibq42f2 obj;
        
        internal DebitLineEntityIdIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetDebitLineEntityId(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetDebitLineEntityId(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
    private DebitLineMemoIndexer _DebitLineMemo;
    public DebitLineMemoIndexer DebitLineMemo {
        get { return this._DebitLineMemo; }
        set { _DebitLineMemo = value; }
    }
    
    public class DebitLineMemoIndexer {
        private ibq42f2 obj;
        
        internal DebitLineMemoIndexer(object obj) {
            this.obj = (ibq42f2) obj;
        }
        
        public string this[int index] {
            get {
                try {
                    return ibq42d.a(this.obj.GetDebitLineMemo(index));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
            set {
                try {
                    this.obj.SetDebitLineMemo(index, ibq42d.a(value));
                } catch(ibq42ez ex) {
                    throw new IBizQBJournalentryException(ex);
                }
            }
        }
    }
#endregion
#region Properties
/// <summary>
/// No setter, so the value can change only inside obj; hidden from the designer and property grid.
/// </summary>
[DescriptionAttribute("An alphanumerical identifier generated by the server.")]
[CategoryAttribute("JournalEntry")]
[DefaultValue("")]
[BrowsableAttribute(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string RefId {
        get {
            string ret = ibq42d.a(this.obj.GetRefId());
            return ret;
        }
        
    }

/// <summary>
/// Passed as a string with no format check here; obj decides validity, and a rejected value arrives
/// as IBizQBJournalentryException. The constructor seeds it through the same SetTransactionDate
/// call.
/// </summary>
[DescriptionAttribute("Date of transaction.")]
[CategoryAttribute("JournalEntry")]
[DefaultValue("")]
[BrowsableAttribute(true)]
    public string TransactionDate {
        get {
            string ret = ibq42d.a(this.obj.GetTransactionDate());
            return ret;
        }
        set {
            try {
                this.obj.SetTransactionDate(ibq42d.a(value));
            }catch(ibq42ez ex) {
                throw new IBizQBJournalentryException(ex);
            }
        }
    }
[DescriptionAttribute("Reference number for the transaction.")]
[CategoryAttribute("JournalEntry")]
[DefaultValue("")]
[BrowsableAttribute(true)]
    public string RefNumber {
        get {
            string ret = ibq42d.a(this.obj.GetRefNumber());
            return ret;
        }
        set {
            try {
                this.obj.SetRefNumber(ibq42d.a(value));
            }catch(ibq42ez ex) {
                throw new IBizQBJournalentryException(ex);
            }
        }
    }
/// <summary>
/// Read-only and not cached here, so each read calls obj.bh again.
/// </summary>
[DescriptionAttribute("Request aggregate for an Add.")]
[CategoryAttribute("JournalEntry")]
[DefaultValue("")]
[BrowsableAttribute(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBAddRequestAggregate {
        get {
            string ret = ibq42d.a(this.obj.bh());
            return ret;
        }
        
    }

[DescriptionAttribute("The last XML response aggregate received from QuickBooks.")]
[CategoryAttribute("JournalEntry")]
[DefaultValue("")]
[BrowsableAttribute(true)]
    public string QBResponseAggregate {
        // Reads through obj.bm but writes through obj.cx, the member the constructor also calls,
        // so the getter and setter use different obj members.
        get {
            string ret = ibq42d.a(this.obj.bm());
            return ret;
        }
        set {
            try {
                this.obj.cx(ibq42d.a(value));
            }catch(ibq42ez ex) {
                throw new IBizQBJournalentryException(ex);
            }
        }
    }
/// <summary>
/// Reads through obj.bw and writes through obj.aw, which the constructor also calls to set the
/// starting value.
/// </summary>
[DescriptionAttribute("An aggregate consisting of various QuickBooks connection properties.")]
[CategoryAttribute("JournalEntry")]
[DefaultValue("")]
[BrowsableAttribute(true)]
    public string QBConnectionString {
        get {
            string ret = ibq42d.a(this.obj.bw());
            return ret;
        }
        set {
            try {
                this.obj.aw(ibq42d.a(value));
            }catch(ibq42ez ex) {
                throw new IBizQBJournalentryException(ex);
            }
        }
    }
/// <summary>
/// Read-only and hidden from the designer; the value comes from obj.bv on every read.
/// </summary>
[DescriptionAttribute("The file currently open in QuickBooks.")]
[CategoryAttribute("JournalEntry")]
[DefaultValue("")]
[BrowsableAttribute(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBOpenCompanyFile {
        get {
            string ret = ibq42d.a(this.obj.bv());
            return ret;
        }
        
    }

[DescriptionAttribute("The mode of connection to QuickBooks.")]
[CategoryAttribute("JournalEntry")]
[DefaultValue(0)]
[BrowsableAttribute(true)]
    public JournalentryQBConnectionModes QBConnectionMode {
        // The getter casts obj.b5()'s int to the enum without checking, so an int with no matching
        // member yields an undefined enum value rather than an error; the setter casts the enum
        // back to int for obj.ar.
        get {
            JournalentryQBConnectionModes ret = (JournalentryQBConnectionModes)this.obj.b5();
            return ret;
        }
        set {
            try {
                this.obj.ar((int)value);
            }catch(ibq42ez ex) {
                throw new IBizQBJournalentryException(ex);
            }
        }
    }
[DescriptionAttribute("The Id of the next message to be sent to QuickBooks.")]
[CategoryAttribute("JournalEntry")]
[DefaultValue("")]
[BrowsableAttribute(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBRequestId {
        get {
            string ret = ibq42d.a(this.obj.bt());
            return ret;
        }
        set {
            try {
                this.obj.av(ibq42d.a(value));
            }catch(ibq42ez ex) {
                throw new IBizQBJournalentryException(ex);
            }
        }
    }
/// <summary>
/// DefaultValue only informs the designer; the constructor never calls cu, so the starting value is
/// whatever obj.bz returns.
/// </summary>
[DescriptionAttribute("The version of QBXML used in the outgoing message.")]
[CategoryAttribute("JournalEntry")]
[DefaultValue("3.0")]
[BrowsableAttribute(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBXMLVersion {
        get {
            string ret = ibq42d.a(this.obj.bz());
            return ret;
        }
        set {
            try {
                this.obj.cu(ibq42d.a(value));
            }catch(ibq42ez ex) {
                throw new IBizQBJournalentryException(ex);
            }
        }
    }
#endregion
#region Methods
    /// <summary>
    /// The whole configuration string goes to obj.by and its answer comes back as a string; any
    /// parsing of the string happens in obj.
    /// </summary>
    public string Config(string configurationString) {
        try {
            string ret = ibq42d.a(this.obj.by(ibq42d.a(configurationString)));
            return ret;
        } catch(ibq42ez ex) {
            throw new IBizQBJournalentryException(ex);
        }
    }
    
    /// <summary>
    ///Submits the new record to QuickBooks.
    ///</summary>
    public void Add() {
    // Each method below wraps one obj call and rethrows ibq42ez as IBizQBJournalentryException;
    // other exception types pass through unchanged.
    try {
        this.obj.dn();
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    ///Deletes the specified journal entry from QuickBooks.
    ///</summary>
    public void Delete() {
    try {
        this.obj.bn();
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    ///Retrieves information on a specific journal entry from QuickBooks.
    ///</summary>
    public void Get(string id) {
    // The id goes to obj.cv with no null or empty check here.
    try {
        this.obj.cv(ibq42d.a(id));
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    ///Resets all properties to their default values.
    ///</summary>
    public void Reset() {
    try {
        this.obj.a();
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    ///Opens a connection by starting a QuickBooks session.
    ///</summary>
    public void OpenQBConnection() {
    try {
        this.obj.b1();
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    ///Closes a connection by ending a QuickBooks session.
    ///</summary>
    public void CloseQBConnection() {
    try {
        this.obj.b2();
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    /// The XML string goes to obj.an unchecked; any rejection arrives as
    /// IBizQBJournalentryException.
    /// </summary>
    public void AXMImport(string XMLData) {
    try {
        this.obj.an(ibq42d.a(XMLData));
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    /// Returns obj.a3's result through ibq42d.a; on failure nothing is returned and the wrapped
    /// exception propagates.
    /// </summary>
    public string AXMExport() {
    try {
        string ret = ibq42d.a(this.obj.a3());
        return ret;
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    /// Takes no arguments and returns nothing, so a failure reaches the caller only as an
    /// exception.
    /// </summary>
    public void WebExport() {
    try {
        this.obj.bk();
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    ///Retrieves the status of a previous web export.
    ///</summary>
    public string CheckRequestStatus(string requestId) {
    // The request id goes to obj.at and the status comes back as a string.
    try {
        string ret = ibq42d.a(this.obj.at(ibq42d.a(requestId)));
        return ret;
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    ///Returns the value of the specified custom field within the response aggregate.
    ///</summary>
    public string GetCustomField(string fieldName) {
    try {
        string ret = ibq42d.a(this.obj.ao(ibq42d.a(fieldName)));
        return ret;
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    ///Sets the value of the specified custom field within the response aggregate.
    ///</summary>
    public void SetCustomField(string fieldName, string fieldValue) {
    try {
        // Name and value both pass through ibq42d.a, in that order, before reaching obj.b.
        this.obj.b(ibq42d.a(fieldName), ibq42d.a(fieldValue));
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
    /// <summary>
    ///Cancels the last operation.
    ///</summary>
    public void Cancel() {
    try {
        // Forwards to obj.az; like the other methods it adds no state checks of its own.
        this.obj.az();
    }
    catch(ibq42ez ex) {
        throw new IBizQBJournalentryException(ex);
    }        
    }
#endregion
}
}
