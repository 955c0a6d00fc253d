/*
 * Defines typed settings lists, a general object list and a settings record with validation
 * results. Each typed list overrides CreateList and CreateItem to return new instances of its own
 * list and entry types, and its CopyFrom checks the source's list type before calling the base
 * copy. ObjectCollection implements IList over a List<Object>, and ObjectList adds resizing and
 * helper methods on top of it. ConvertingEnumerator wraps any enumerator and converts each current
 * value through a delegate. SignatureSettings keeps its values in fields that are read and written
 * through Get and Set methods, properties, a string-keyed config pair and Reset routines that
 * restore the constructor's start values.
 */
namespace CadesSigning {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;

    /// <summary>
    /// The list creates XmlSignatureList and XAdESSignature instances, so every stored item is
    /// expected to cast to SignatureElementBase in GetXmlSignature.
    /// </summary>
    [AttributeNames("XMLSignatureList", "XMLSignature")]
    public class XmlSignatureList : global::CollectionBase, IList {
        /// <summary>
        /// Returns a fresh, empty XmlSignatureList typed as KeyListBase. The other typed lists
        /// below follow the same pattern with their own types.
        /// </summary>
        public override KeyListBase CreateList() {
            KeyListBase result = new XmlSignatureList();
            return result;
        }

        /// <summary>
        /// Returns a new XAdESSignature as the SettingsItem for this list. Changing the item type
        /// here also changes what GetXmlSignature and the indexer hand back.
        /// </summary>
        public override SettingsItem CreateItem() {
            SettingsItem result = new XAdESSignature();
            return result;
        }

        /// <summary>
        /// Fetches the raw entry with _tXc and casts it. A stored object of an incompatible type
        /// raises InvalidCastException at the cast, while a null entry comes back as null.
        /// </summary>
        public SignatureElementBase GetXmlSignature(int index) {
            XmlSignatureList self = this;
            SignatureElementBase result = (SignatureElementBase) self._tXc(index);
            return result;
        }

        /// <summary>
        /// Only another XmlSignatureList is accepted as source. Any other type is passed to
        /// ErrorUtils._OIc first, and base.CopyFrom runs only if that call returns.
        /// </summary>
        public override void CopyFrom(KeyListBase source) {
            if (!(source is XmlSignatureList))
                ErrorUtils._OIc();

            base.CopyFrom(source);
        }

        /// <summary>
        /// Read-only indexer, and every read goes through GetXmlSignature. IndexerName makes it
        /// appear as XmlSignatureItem instead of Item to other .NET languages.
        /// </summary>
        [IndexerName("XmlSignatureItem")]
        public SignatureElementBase this[
        int index]
        {
            get {
                XmlSignatureList self = this;
                return self.GetXmlSignature(index);
            }
        }
    }

    /// <summary>
    /// Base type for entries held by the typed lists. CopyFrom here copies nothing, so a subclass
    /// with its own state overrides it and chains to base, as SignatureSettings does.
    /// </summary>
    public class SettingsItem : ParameterBase {
        public virtual void CopyFrom(SettingsItem source) {
        }

        /// <summary>
        /// Factory used by Clone. This version calls ErrorUtils._lsb and returns null, so Clone
        /// yields an object only on types that override CreateEmpty to return a new instance.
        /// </summary>
        public virtual SettingsItem CreateEmpty() {
            SettingsItem result = null;
            ErrorUtils._lsb();
            return result;
        }

        /// <summary>
        /// Builds a copy in two steps: CreateEmpty makes an instance of the concrete type, then
        /// CopyFrom(this) fills it. Both overrides must therefore agree on the type, or the
        /// CopyFrom type check rejects the source.
        /// </summary>
        public virtual SettingsItem Clone() {
            SettingsItem result = CreateEmpty();
            result.CopyFrom(this);
            return result;
        }
        /// <summary>
        /// Same result as Clone but typed as Object, for callers that work with untyped values.
        /// </summary>
        public Object CloneObject() {
            Object result = Clone();
            return result;
        }

        /// <summary>
        /// Returns the empty string unless a subclass overrides it.
        /// </summary>
        public virtual String GetElementName() {
            String result = "";
            return result;
        }
    }

    /// <summary>
    /// Wraps another enumerator and passes each current value through a converter delegate. Moving
    /// and resetting go straight to the inner enumerator, and only Current is changed.
    /// </summary>
    public class ConvertingEnumerator : IEnumerator {
        /// <summary>
        /// Source of the raw values. Its position is the position of this wrapper.
        /// </summary>
        internal IEnumerator InnerEnumerator;

        /// <summary>
        /// Delegate applied to each non-null current value.
        /// </summary>
        internal ObjectFilterHandler Converter;

        /// <summary>
        /// Null is returned as null without calling Converter, so the delegate never sees null. Any
        /// other value is replaced by the delegate's result.
        /// </summary>
        protected internal object ConvertValue(
              Object value)
        {
            Object result;

            if (value == null)
                result = null;
            else
                result = Converter(value);

            return result;
        }

        /// <summary>
        /// Reads the inner Current on every call and converts it again. Results are not cached, so
        /// two reads of Current call the converter twice.
        /// </summary>
        protected internal object GetConvertedCurrent() {
            ConvertingEnumerator self = this;

            Object result = self.ConvertValue(InnerEnumerator.Current);
            return result;
        }

        /// <summary>
        /// Neither argument is checked here. A null converter only fails, with
        /// NullReferenceException, once a non-null value is read through Current.
        /// </summary>
        public ConvertingEnumerator(IEnumerator innerEnumerator, ObjectFilterHandler converter) {
            InnerEnumerator = innerEnumerator;
            Converter = converter;
        }

        /// <summary>
        /// Advances the inner enumerator only. No conversion happens until Current is read.
        /// </summary>
        public bool MoveNext() {
            bool result = InnerEnumerator.MoveNext();

            return result;
        }

        public void Reset() {
            InnerEnumerator.Reset();
        }

        public Object Current {
            get {
                ConvertingEnumerator self = this;

                return self.GetConvertedCurrent();
            }
        }
    }

    /// <summary>
    /// Adds helper methods over ObjectCollection: count resizing, forwarding add, insert and remove
    /// helpers, a last-item read and a bracketed text form. All of them act on the same backing
    /// list as the base class.
    /// </summary>
    public class ObjectList : ObjectCollection {
        protected internal int GetCount() {
            int result = Count;

            return result;
        }

        /// <summary>
        /// Resizes to exactly count items: a smaller count drops the tail, and a larger one pads
        /// with null. Example: with 5 items, SetCount(2) removes 3 items starting at index 2, and
        /// SetCount(7) appends 2 nulls.
        /// </summary>
        protected internal void SetCount(int count) {
            if (count < Count)
                RemoveRange(count, Count - count);
            else
                for (; count > Count;)
                    Add(null);
        }

        /// <summary>
        /// The argument order (item, index) differs from Insert. InsertItemAt takes (index, item)
        /// and forwards here, so an override of this method also changes InsertItemAt.
        /// </summary>
        protected internal virtual void InsertItem(Object item, int index) {
            Insert(index, item);
        }

        /// <summary>
        /// Adds the item and discards the index that Add returns.
        /// </summary>
        protected internal virtual void AddItem(Object item) {
            Add(item);
        }

        /// <summary>
        /// Forwards to AddRange, which inserts the whole collection at the end.
        /// </summary>
        protected internal virtual void AddCollection(
                         ICollection collection)
        {
            AddRange(collection);
        }

        protected internal virtual void InsertItemAt(int index,
                                             Object item) {
            InsertItem(item, index);
        }

        /// <summary>
        /// Replaces the item at index. The index must be below the current Count, because
        /// List&lt;T&gt; allows no writes past the end.
        /// </summary>
        protected internal virtual void SetItem(Object item,
                                            int index) {
            this[index] = item;
        }

        /// <summary>
        /// Removes only the first match found by IndexOf and reports whether one existed. Remove,
        /// by contrast, gives no signal for a missing item.
        /// </summary>
        protected internal virtual bool TryRemoveItem(Object item) {
            int index = IndexOf(item);
            bool result = index != -1;

            if (result)
                RemoveAt(index);

            return result;
        }

        protected internal virtual void RemoveItemAt(int index) {
            RemoveAt(index);
        }

        /// <summary>
        /// On an empty list this throws a plain Exception rather than the
        /// ArgumentOutOfRangeException the indexer would raise. Otherwise it returns the item at
        /// Count - 1.
        /// </summary>
        protected internal object GetLast() {
            if (Count == 0)
                throw new Exception();

            Object result = this[Count - 1];
            return result;
        }

        protected internal bool IsEmpty() {
            bool result = (Count == 0);
            return result;
        }

        protected internal Object GetItem(int index) {
            Object result = this[index];
            return result;
        }

        /// <summary>
        /// Returns the same value as GetItem, since both read the indexer.
        /// </summary>
        protected internal Object GetItemValue(int index) {
            Object result = this[index];
            return result;
        }

        public ObjectList() {
        }

        public ObjectList(ICollection collection) : base(collection) {
        }

        public ObjectList(int capacity) : base(capacity) {
        }

        /// <summary>
        /// Builds text like [a, b, c]. The separator is added before every item except the first,
        /// and an empty list gives []. A null item, such as one padded in by SetCount, makes the
        /// ToString call throw NullReferenceException.
        /// </summary>
        public virtual String ToString2() {
            StringBuilder builder = new StringBuilder();

            builder.Append('[');

            for (int index = 0; index < Count; index++) {
                if (index > 0)
                    builder.Append(", ");

                builder.Append(this[index].ToString());
            }

            builder.Append(']');
            String result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Copies the item references into a new ObjectList through the ICollection constructor.
        /// The items themselves are shared between the two lists, not cloned.
        /// </summary>
        public override Object Clone() {
            Object result = new ObjectList(this);
            return result;
        }
    }

    /// <summary>
    /// IList implementation backed by List&lt;Object&gt;, with each member forwarding to that list.
    /// The read-only and fixed-size flags are always false. The synchronized flag and SyncRoot are
    /// only stored and reported; no member here takes a lock.
    /// </summary>
    public class ObjectCollection : IList
    {
        /// <summary>
        /// Backing list created by every constructor. All reads and writes go through it.
        /// </summary>
        internal List<Object> Items;

        protected internal bool GetReadOnly() {
            bool result = false;
            return result;
        }

        protected internal bool GetFixedSize() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Reports the Synchronized field. Every constructor leaves it false, and no member of this
        /// class changes it.
        /// </summary>
        protected internal bool GetSynchronized() {
            bool result = Synchronized;
            return result;
        }

        internal bool Synchronized;

        protected internal int GetCapacity() {
            int result = Items.Capacity;

            return result;
        }

        /// <summary>
        /// Setting List&lt;T&gt;.Capacity below Count throws ArgumentOutOfRangeException. A larger
        /// value reallocates the backing array.
        /// </summary>
        protected internal void SetCapacity(int capacity) {
            Items.Capacity = capacity;
        }

        /// <summary>
        /// Object returned by SyncRoot. It is null until assigned through the SyncRoot setter.
        /// </summary>
        internal Object SyncRootObject;

        public ObjectCollection() {
            {
                Items = new List<Object>();
                Synchronized = false;
            }
        }

        /// <summary>
        /// Enumerates the source once, appending each element in order. A null source fails at
        /// GetEnumerator.
        /// </summary>
        public ObjectCollection(ICollection collection) {
            {
                Items = new List<Object>();
                Synchronized = false;
            }

            IEnumerator enumerator = collection.GetEnumerator();

            while (enumerator.MoveNext())
                Items.Add(enumerator.Current);
        }

        /// <summary>
        /// Presizes the backing list. Synchronized is not set here, so it keeps its default of
        /// false.
        /// </summary>
        public ObjectCollection(int capacity) {
            {
                Items = new List<Object>(capacity);
            }
        }

        /// <summary>
        /// Appends the value and returns its index, which is Count - 1 after the add, as IList.Add
        /// requires.
        /// </summary>
        public virtual int Add(Object Value) {
            Items.Add(Value);

            int result = Items.Count - 1;
            return result;
        }

        /// <summary>
        /// Appending is done as an insertion at Count, so the capacity growth in InsertRange
        /// applies here too.
        /// </summary>
        public virtual void AddRange(ICollection collection)
        {
            InsertRange(Count, collection);
        }

        public virtual bool Contains(Object value) {
            bool result = Items.Contains(value);

            return result;
        }

        public virtual void Clear() {
            Items.Clear();
        }

        /// <summary>
        /// Shallow copy: the new collection holds the same item references.
        /// </summary>
        public virtual Object Clone() {
            Object result = new ObjectCollection(this);
            return result;
        }

        /// <summary>
        /// Clips count to what remains after index, so a range past the end is shortened rather
        /// than rejected. Example: with 5 items, GetRange(3, 4) sets count to 2 and copies items 3
        /// and 4. The result is presized with the requested count, before clipping.
        /// </summary>
        public virtual ObjectCollection GetRange(int index, int count) {
            ObjectCollection result = new ObjectCollection(count);
            int offset;

            if (index + count > Count)
                count = Count - index;

            for (offset = 0; offset < count; ++offset)
                result.Add(this[index + offset]);

            return result;
        }

        public virtual int IndexOf(Object value) {
            int result = Items.IndexOf(value);

            return result;
        }

        /// <summary>
        /// Searches from startIndex to the end. List&lt;T&gt; throws ArgumentOutOfRangeException
        /// when startIndex is beyond Count.
        /// </summary>
        public virtual int IndexOfFrom(Object value, int startIndex)
        {
            int result = Items.IndexOf(value, startIndex);

            return result;
        }

        public virtual int IndexOfRange(Object value, int startIndex, int count) {
            int result = Items.IndexOf(value, startIndex, count);

            return result;
        }

        public virtual void Insert(int index, Object value) {
            Items.Insert(index, value);
        }

        /// <summary>
        /// Grows Capacity up front when the spare room is smaller than the incoming count. It then
        /// adds or inserts each element at a moving index, so the source order is kept.
        /// </summary>
        public virtual void InsertRange(int index, ICollection collection)
        {
            ObjectCollection self = this;

            // Example: Capacity 4 with Count 3 leaves 1 free slot, so adding 2 items sets Capacity
            // to 6 before any item is inserted.
            if (self.Capacity - Count < collection.Count)
                self.Capacity = self.Capacity + collection.Count;

            IEnumerator enumerator = collection.GetEnumerator();

            // Count grows with each insert, so index is compared with it again on every pass.
            // Example: inserting [x, y] at 1 into [a, b, c] gives [a, x, b, c] and then [a, x, y,
            // b, c].
            while (enumerator.MoveNext()) {
                if (index >= Count)
                    Items.Add(enumerator.Current);
                else
                    Items.Insert(index, enumerator.Current);

                ++index;
            }
        }

        public virtual int LastIndexOf(Object value)
        {
            int result = Items.LastIndexOf(value);

            return result;
        }

        /// <summary>
        /// List&lt;T&gt;.LastIndexOf searches backward from startIndex toward the start of the
        /// list.
        /// </summary>
        public virtual int LastIndexOfFrom(Object value, int startIndex)
        {
            int result = Items.LastIndexOf(value, startIndex);

            return result;
        }

        public virtual int LastIndexOfRange(Object value, int startIndex, int count)
        {
            int result = Items.LastIndexOf(value, startIndex, count);

            return result;
        }

        /// <summary>
        /// Removes the first equal item only; a missing item is ignored without error.
        /// </summary>
        public virtual void Remove(Object value) {
            Items.Remove(value);
        }

        public virtual void RemoveAt(int index) {
            Items.RemoveAt(index);
        }

        public virtual void RemoveRange(int index, int count)
        {
            Items.RemoveRange(index, count);
        }

        public virtual void ReverseAll()
        {
            Items.Reverse();
        }

        public virtual void ReverseRange(int index, int count)
        {
            Items.Reverse(index, count);
        }

        /// <summary>
        /// Uses the default comparer, so items must be mutually comparable. Incompatible items make
        /// List&lt;T&gt;.Sort throw InvalidOperationException.
        /// </summary>
        public virtual void SortItems() {
            Items.Sort();
        }

        /// <summary>
        /// A non-null IComparer is set up on a ComparerAdapter through _2WA, and that adapter is
        /// passed to List&lt;Object&gt;.Sort. A null comparer falls back to the default ordering.
        /// </summary>
        public virtual void Sort(IComparer comparer) {
            if (comparer != null) {
                ComparerAdapter adapter = new ComparerAdapter();

                try {
                    adapter._2WA(comparer);
                    Items.Sort(adapter);
                } finally {
                    adapter = null;
                }
            } else {
                Items.Sort();
            }
        }

        /// <summary>
        /// Same flow as Sort, but the adapter is set up from a typed IComparer&lt;T&gt; through
        /// _wvB&lt;T&gt;. The null case again uses the default ordering.
        /// </summary>
        public virtual void SortGeneric<T> (IComparer<T> comparer)
        {
            if (comparer != null) {
                ComparerAdapter adapter = new ComparerAdapter();

                try {
                    adapter._wvB<T>(comparer);
                    Items.Sort(adapter);
                } finally {
                    adapter = null;
                }
            } else {
                Items.Sort();
            }
        }

        /// <summary>
        /// Sorts only the count items starting at index, through the adapter set up by _2WA.
        /// </summary>
        public virtual void SortRange(int index, int count,
                                 IComparer comparer) {
            ComparerAdapter adapter = new ComparerAdapter();

            try {
                adapter._2WA(comparer);
                Items.Sort(index, count, adapter);
            } finally {
                adapter = null;
            }
        }

        /// <summary>
        /// Typed counterpart of SortRange, with the adapter set up by _wvB&lt;T&gt;.
        /// </summary>
        public virtual void SortRangeGeneric<T>(int index, int count,
                                    IComparer<T> comparer)
        {
            ComparerAdapter adapter = new ComparerAdapter();

            try {
                adapter._wvB<T>(comparer);
                Items.Sort(index, count, adapter);
            } finally {
                adapter = null;
            }
        }

        /// <summary>
        /// Returns the backing list's enumerator. Changing the collection during enumeration makes
        /// the next MoveNext throw InvalidOperationException.
        /// </summary>
        public virtual IEnumerator GetEnumerator() {
            IEnumerator result = Items.GetEnumerator();
            return result;
        }

        /// <summary>
        /// The Array parameter is cast to Object[]. An array whose runtime type cannot convert to
        /// Object[] fails with InvalidCastException before any copying.
        /// </summary>
        public virtual void CopyTo2(Array array) {
            Items.CopyTo((Object[]) array);
        }

        public virtual void CopyTo(Array AnArray, int index) {
            Items.CopyTo((Object[]) AnArray, index);
        }

        public virtual void CopyRangeTo(int index, Array array, int arrayIndex, int count)
        {
            Items.CopyTo(index, (Object[]) array, arrayIndex, count);
        }

        public int Capacity {
            get {
                ObjectCollection self = this;

                int result = self.GetCapacity();
                return result;
            }

            set {
                ObjectCollection self = this;

                self.SetCapacity(value);
            }
        }

        /// <summary>
        /// Indexes straight into the backing list. Out-of-range reads and writes throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Object this[int index] {
            get {
                return Items[index];
            }

            set {
                Items[index] = value;
            }
        }

        public bool IsReadOnly {
            get {
                ObjectCollection self = this;

                bool result = self.GetReadOnly();
                return result;
            }
        }

        public bool IsFixedSize {
            get {
                ObjectCollection self = this;

                bool result = self.GetFixedSize();
                return result;
            }
        }

        public int Count {
            get {
                return Items.Count;
            }
        }

        /// <summary>
        /// Settable, unlike the plain ICollection.SyncRoot contract, and null until assigned.
        /// </summary>
        public Object SyncRoot {
            get {
                return SyncRootObject;
            }

            set {
                SyncRootObject = value;
            }
        }

        public bool IsSynchronized {
            get {
                ObjectCollection self = this;

                bool result = self.GetSynchronized();
                return result;
            }
        }
    }

    /// <summary>
    /// Typed list whose entries are CrlManagerOptions. CreateItem and GetExternalCrypto must name
    /// the same type for the cast to succeed.
    /// </summary>
    [AttributeNames("ExternalCryptoList", "ExternalCrypto")]
    public class ExternalCryptoList : KeyListBase, IList {
        public override KeyListBase CreateList() {
            KeyListBase result = new ExternalCryptoList();
            return result;
        }

        public override SettingsItem CreateItem() {
            SettingsItem result = new CrlManagerOptions();
            return result;
        }

        /// <summary>
        /// Casts the entry read through _tXc. This backs the read-only ExternalCryptoItem indexer
        /// below.
        /// </summary>
        public CrlManagerOptions GetExternalCrypto(int index) {
            ExternalCryptoList self = this;
            CrlManagerOptions result = (CrlManagerOptions) self._tXc(index);
            return result;
        }

        public ExternalCryptoList() {
        }

        public override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// As in the other lists, a source of another list type is sent to ErrorUtils._OIc, and
        /// base.CopyFrom follows only if that call returns.
        /// </summary>
        public override void CopyFrom(KeyListBase source) {
            if (!(source is ExternalCryptoList))
                ErrorUtils._OIc();

            base.CopyFrom(source);
        }

        [IndexerName("ExternalCryptoItem")]
        public CrlManagerOptions this[
        int index]
        {
            get {
                ExternalCryptoList self = this;
                return self.GetExternalCrypto(index);
            }
        }
    }

    /// <summary>
    /// Settings record holding inputs such as digest algorithm, signing time, production place and
    /// policy fields. It also holds values written by UpdateValidationResult: log text, validity
    /// codes and reason. Values are set through typed setters, properties or the string-keyed
    /// SetConfig, and read back the same ways.
    /// </summary>
    public class SignatureSettings : SettingsItem {
        /// <summary>
        /// Starts at -1 in the constructor and in Reset, and is settable through Index.
        /// </summary>
        protected internal int IndexValue;

        protected internal int DepthValue;

        protected internal String NameValue;

        protected internal byte[] DataBytes;

        protected internal byte[] ExtraDataBytes;

        protected internal String TextValue;

        protected internal int ChainValidityCode;

        protected internal int ValidationReasonValue;

        protected internal int SignatureValidityCode;

        protected internal String ValidationLogText;

        protected internal DateTime SigningTimeValue;

        protected internal DateTime CertificateTimeValue;

        protected internal DateTime ValidationTimeValue;

        protected internal bool VerifiedFlag;

        protected internal bool RevokedFlag;

        protected internal byte[] SignatureBytes;

        protected internal String DigestAlgorithmValue;

        protected internal bool PssUsed;

        protected internal String ProductionPlaceValue;

        protected internal byte[] SigPolicyHashBytes;

        protected internal String SigPolicyHashAlgorithmValue;

        protected internal String SigPolicyIdValue;

        protected internal String SigPolicyUriValue;

        protected internal String PolicyDescriptionValue;

        protected internal String SigPolicyExplicitTextValue;

        /// <summary>
        /// Number list stored under the notice-number config names. It starts as an empty array.
        /// </summary>
        protected internal int[] PolicyUnNumbers;

        protected internal String PolicyUnOrganization;

        /// <summary>
        /// Returns true when ErrorUtils._akc matches name against any of the 14 listed names,
        /// checked in order with short-circuit OR. Any other name gives false.
        /// </summary>
        protected internal virtual bool IsUnknownProperty(String name) {
            bool result = ErrorUtils._akc(name, "UsePSS")
                       || ErrorUtils._akc(name, "PSSUsed")
                       || ErrorUtils._akc(name, "ProductionPlace")
                       || ErrorUtils._akc(name, "SigPolicyID")
                       || ErrorUtils._akc(name, "SigPolicyDescription")
                       || ErrorUtils._akc(name, "SigPolicyHash")
                       || ErrorUtils._akc(name, "SigPolicyHashAlgorithm")
                       || ErrorUtils._akc(name, "SigPolicyURI")
                       || ErrorUtils._akc(name, "SigPolicyExplicitText")
                       || ErrorUtils._akc(name, "SigPolicyNoticeNumbers")
                       || ErrorUtils._akc(name, "SigPolicyNoticeOrganization")
                       || ErrorUtils._akc(name, "PolicyExplicitText")
                       || ErrorUtils._akc(name, "PolicyUNNumbers")
                       || ErrorUtils._akc(name, "PolicyUNOrganization");
            return result;
        }

        /// <summary>
        /// Maps a config name to one field and formats that field through
        /// ComponentHost.ValueConverter._VrA. Each test of the form !A ? B : true equals A || B, so
        /// both names of a pair reach the same field; for example, UsePSS and PSSUsed both read
        /// PssUsed. Tests run in order, and the first match wins.
        /// </summary>
        protected internal virtual String GetConfig(String name) {
            String result = default(String);

            if (!ErrorUtils._akc(name, "UsePSS") ? ErrorUtils._akc(name, "PSSUsed") : true)
                result = ComponentHost.ValueConverter._VrA._rsB(PssUsed);
            else if (ErrorUtils._akc(name, "ProductionPlace"))
                result = ComponentHost.ValueConverter._VrA._wQA(ProductionPlaceValue);
            else if (ErrorUtils._akc(name, "SigPolicyID"))
                result = ComponentHost.ValueConverter._VrA._wQA(SigPolicyIdValue);
            else if (!ErrorUtils._akc(name, "SigPolicyDescription")
                         ? ErrorUtils._akc(name, "PolicyDescription") : true)
                result = ComponentHost.ValueConverter._VrA._wQA(PolicyDescriptionValue);
            else if (ErrorUtils._akc(name, "SigPolicyHash"))
                result = ComponentHost.ValueConverter._VrA._Iz(SigPolicyHashBytes);
            else if (ErrorUtils._akc(name, "SigPolicyHashAlgorithm"))
                result = ComponentHost.ValueConverter._VrA._wQA(SigPolicyHashAlgorithmValue);
            else if (ErrorUtils._akc(name, "SigPolicyURI"))
                result = ComponentHost.ValueConverter._VrA._wQA(SigPolicyUriValue);
            else if (!ErrorUtils._akc(name, "SigPolicyExplicitText")
                         ? ErrorUtils._akc(name, "PolicyExplicitText") : true)
                result = ComponentHost.ValueConverter._VrA._wQA(SigPolicyExplicitTextValue);
            else if (!ErrorUtils._akc(name, "SigPolicyNoticeNumbers")
                         ? ErrorUtils._akc(name, "PolicyUNNumbers") : true)
                result = ComponentHost.ValueConverter._VrA._QwA(PolicyUnNumbers);
            else if (!ErrorUtils._akc(name, "SigPolicyNoticeOrganization")
                         ? ErrorUtils._akc(name, "PolicyUNOrganization") : true)
                result = ComponentHost.ValueConverter._VrA._wQA(PolicyUnOrganization);
            else
                ErrorUtils._CkB("Unknown config property name: " + name);

            // An unmatched name goes to ErrorUtils._CkB with the name in the message. If that call
            // returns, the result stays null.
            return result;
        }

        /// <summary>
        /// Mirror of GetConfig: the same name tests, in the same order, choose the field, and the
        /// string is parsed through the matching ValueConverter._VrA method. The policy hash
        /// algorithm is also passed through AlgorithmCodec._RA. The notice numbers are parsed with
        /// an empty int array as the second argument. An unknown name reaches ErrorUtils._CkB and
        /// changes no field.
        /// </summary>
        protected internal virtual void SetConfig(String name, String value) {
            if (!ErrorUtils._akc(name, "UsePSS") ? ErrorUtils._akc(name, "PSSUsed") : true)
                PssUsed = ComponentHost.ValueConverter._VrA._Nd(value);
            else if (ErrorUtils._akc(name, "ProductionPlace"))
                ProductionPlaceValue = ComponentHost.ValueConverter._VrA._2wb(value);
            else if (ErrorUtils._akc(name, "SigPolicyID"))
                SigPolicyIdValue = ComponentHost.ValueConverter._VrA._2wb(value);
            else if (!ErrorUtils._akc(name, "SigPolicyDescription")
                         ? ErrorUtils._akc(name, "PolicyDescription") : true)
                PolicyDescriptionValue = ComponentHost.ValueConverter._VrA._2wb(value);
            else if (ErrorUtils._akc(name, "SigPolicyHash"))
                SigPolicyHashBytes = ComponentHost.ValueConverter._VrA._Z9B(value);
            else if (ErrorUtils._akc(name, "SigPolicyHashAlgorithm"))
                SigPolicyHashAlgorithmValue = AlgorithmCodec._RA(ComponentHost.ValueConverter._VrA._2wb(value));
            else if (ErrorUtils._akc(name, "SigPolicyURI"))
                SigPolicyUriValue = ComponentHost.ValueConverter._VrA._2wb(value);
            else if (!ErrorUtils._akc(name, "SigPolicyExplicitText")
                         ? ErrorUtils._akc(name, "PolicyExplicitText") : true)
                SigPolicyExplicitTextValue = ComponentHost.ValueConverter._VrA._2wb(value);
            else if (!ErrorUtils._akc(name, "SigPolicyNoticeNumbers")
                         ? ErrorUtils._akc(name, "PolicyUNNumbers") : true)
                PolicyUnNumbers = ComponentHost.ValueConverter._VrA._t8(value, new int[] { });
            else if (!ErrorUtils._akc(name, "SigPolicyNoticeOrganization")
                         ? ErrorUtils._akc(name, "PolicyUNOrganization") : true)
                PolicyUnOrganization = ComponentHost.ValueConverter._VrA._2wb(value);
            else
                ErrorUtils._CkB("Unknown config property name: " + name);
        }

        /// <summary>
        /// Copies every field from another SignatureSettings, then calls base.CopyFrom. DataBytes,
        /// ExtraDataBytes and SignatureBytes go through ErrorUtils._3oB. The policy hash and notice
        /// number arrays are assigned directly, so source and copy then refer to the same array
        /// objects.
        /// </summary>
        public override void CopyFrom(SettingsItem source) {
            if (!(source is
                  SignatureSettings))
                ErrorUtils._OIc();

            SignatureSettings other = source as
                      SignatureSettings;

            IndexValue = other.IndexValue;
            DepthValue = other.DepthValue;
            NameValue = other.NameValue;
            DataBytes = ErrorUtils._3oB(other.DataBytes);
            ExtraDataBytes = ErrorUtils._3oB(other.ExtraDataBytes);
            TextValue = other.TextValue;
            ChainValidityCode = other.ChainValidityCode;
            ValidationReasonValue = other.ValidationReasonValue;
            SignatureValidityCode = other.SignatureValidityCode;
            ValidationLogText = other.ValidationLogText;
            SigningTimeValue = other.SigningTimeValue;
            CertificateTimeValue = other.CertificateTimeValue;
            ValidationTimeValue = other.ValidationTimeValue;
            VerifiedFlag = other.VerifiedFlag;
            RevokedFlag = other.RevokedFlag;
            SignatureBytes = ErrorUtils._3oB(other.SignatureBytes);
            DigestAlgorithmValue = other.DigestAlgorithmValue;

            PssUsed = other.PssUsed;

            ProductionPlaceValue = other.ProductionPlaceValue;

            SigPolicyHashBytes = other.SigPolicyHashBytes;

            SigPolicyHashAlgorithmValue = other.SigPolicyHashAlgorithmValue;

            SigPolicyIdValue = other.SigPolicyIdValue;

            SigPolicyUriValue = other.SigPolicyUriValue;

            PolicyDescriptionValue = other.PolicyDescriptionValue;

            SigPolicyExplicitTextValue = other.SigPolicyExplicitTextValue;

            PolicyUnNumbers = other.PolicyUnNumbers;

            PolicyUnOrganization = other.PolicyUnOrganization;

            // The base CopyFrom runs last, after all of this type's fields are set.
            base.CopyFrom(source);
        }

        public int GetIndex() {
            int result = IndexValue;

            return result;
        }

        public void SetIndex(int index) {
            IndexValue = index;
        }

        public int GetDepth() {
            int result = DepthValue;

            return result;
        }

        public String GetName() {
            String result = NameValue;

            return result;
        }

        public byte[] GetData() {
            byte[] result = DataBytes;

            return result;
        }

        public byte[] GetExtraData() {
            byte[] result = ExtraDataBytes;

            return result;
        }

        public String GetText() {
            String result = TextValue;

            return result;
        }

        public int GetValidationReason() {
            int result = ValidationReasonValue;

            return result;
        }

        public int GetChainValidityCode() {
            int result = ChainValidityCode;

            return result;
        }

        public int GetSignatureValidityCode() {
            int result = SignatureValidityCode;

            return result;
        }

        public String GetValidationLog() {
            String result = ValidationLogText;

            return result;
        }

        /// <summary>
        /// Formats the stored DateTime as text through ErrorUtils._KrA. SetSigningTime parses text
        /// back with ErrorUtils._emA.
        /// </summary>
        public String GetSigningTime() {
            String result = ErrorUtils._KrA(SigningTimeValue);
            return result;
        }

        public void SetSigningTime(String value) {
            SigningTimeValue = ErrorUtils._emA(value);
        }

        public String GetCertificateTime() {
            String result = ErrorUtils._KrA(CertificateTimeValue);
            return result;
        }

        public String GetValidationTime() {
            String result = ErrorUtils._KrA(ValidationTimeValue);
            return result;
        }

        public bool GetVerified() {
            bool result = VerifiedFlag;

            return result;
        }

        public bool GetRevoked() {
            bool result = RevokedFlag;

            return result;
        }

        public byte[] GetSignatureValue() {
            byte[] result = SignatureBytes;

            return result;
        }

        public String GetDigestAlgorithm() {
            String result = DigestAlgorithmValue;

            return result;
        }

        /// <summary>
        /// When ErrorUtils._bM accepts the value, the default SHA256 is stored. Any other value is
        /// stored as returned by AlgorithmCodec._RA.
        /// </summary>
        public void SetDigestAlgorithm(String value) {
            if (ErrorUtils._bM(value))
                DigestAlgorithmValue = "SHA256";
            else
                DigestAlgorithmValue = AlgorithmCodec._RA(value);
        }

        public String GetProductionPlace() {
            String result = ProductionPlaceValue;
            return result;
        }

        public void SetProductionPlace(String value) {
            ProductionPlaceValue = value;
        }

        /// <summary>
        /// Encodes the whole policy hash array, from offset 0 over its full length, through
        /// ErrorUtils._dXb. A null array is passed with length 0.
        /// </summary>
        public String GetSigPolicyHash() {
            byte[] data = SigPolicyHashBytes;
            int offset = 0;
            byte[] hash = SigPolicyHashBytes;
            int length;

            if (hash != null)
                length = hash.Length;
            else
                length = 0;

            String result = ErrorUtils._dXb(data, offset,
                                  length);
            return result;
        }

        /// <summary>
        /// Stores the bytes that AlgorithmCodec._MZc returns for the text. GetSigPolicyHash
        /// produces text from them with ErrorUtils._dXb.
        /// </summary>
        public void SetSigPolicyHash(String value) {
            SigPolicyHashBytes = AlgorithmCodec._MZc(value);
        }

        public String GetSigPolicyHashAlgorithm() {
            String result = SigPolicyHashAlgorithmValue;
            return result;
        }

        /// <summary>
        /// Stored through AlgorithmCodec._RA, as SetConfig does for the same field, so both paths
        /// store the same form.
        /// </summary>
        public void SetSigPolicyHashAlgorithm(String value) {
            SigPolicyHashAlgorithmValue = AlgorithmCodec._RA(value);
        }

        public String GetSigPolicyId() {
            String result = SigPolicyIdValue;
            return result;
        }

        public void SetSigPolicyId(String value) {
            SigPolicyIdValue = value;
        }

        public String GetSigPolicyUri() {
            String result = SigPolicyUriValue;
            return result;
        }

        public void SetSigPolicyUri(String value) {
            SigPolicyUriValue = value;
        }

        /// <summary>
        /// Sets the start value of every field. Reset assigns the same values, so a change here
        /// must be repeated there.
        /// </summary>
        public SignatureSettings() {
            IndexValue = -1;
            DepthValue = -1;
            NameValue = "";
            DataBytes = ErrorUtils._G3b();
            ExtraDataBytes = ErrorUtils._G3b();
            TextValue = "";
            ChainValidityCode = 3;
            ValidationReasonValue = 0;
            SignatureValidityCode = 1;
            ValidationLogText = "";
            SigningTimeValue = ErrorUtils._CV();
            CertificateTimeValue = ErrorUtils._CV();
            ValidationTimeValue = ErrorUtils._CV();
            VerifiedFlag = false;
            RevokedFlag = false;
            SignatureBytes = ErrorUtils._G3b();
            DigestAlgorithmValue = "SHA256";

            PssUsed = false;

            ProductionPlaceValue = "";

            SigPolicyHashBytes = ErrorUtils._G3b();

            SigPolicyHashAlgorithmValue = "";

            SigPolicyIdValue = "";

            SigPolicyUriValue = "";

            PolicyDescriptionValue = "";

            SigPolicyExplicitTextValue = "";

            PolicyUnNumbers = new int[]{};

            PolicyUnOrganization = "";
        }

        public override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// Restores every field to the constructor's start values. This covers the index, data
        /// arrays and policy fields, not only the validation results.
        /// </summary>
        public override void Reset() {
            IndexValue = -1;
            DepthValue = -1;
            NameValue = "";
            DataBytes = ErrorUtils._G3b();
            ExtraDataBytes = ErrorUtils._G3b();
            TextValue = "";
            ChainValidityCode = 3;
            ValidationReasonValue = 0;
            SignatureValidityCode = 1;
            ValidationLogText = "";
            SigningTimeValue = ErrorUtils._CV();
            CertificateTimeValue = ErrorUtils._CV();
            ValidationTimeValue = ErrorUtils._CV();
            VerifiedFlag = false;
            RevokedFlag = false;
            SignatureBytes = ErrorUtils._G3b();
            DigestAlgorithmValue = "SHA256";

            PssUsed = false;

            ProductionPlaceValue = "";

            SigPolicyHashBytes = ErrorUtils._G3b();

            SigPolicyHashAlgorithmValue = "";

            SigPolicyIdValue = "";

            SigPolicyUriValue = "";

            PolicyDescriptionValue = "";

            SigPolicyExplicitTextValue = "";

            PolicyUnNumbers = new int[]{};

            PolicyUnOrganization = "";
        }

        /// <summary>
        /// Clears only the log and the three validation codes to their start values. Times, flags,
        /// signature bytes and settings are kept.
        /// </summary>
        public void ResetValidation() {
            ValidationLogText = "";
            ChainValidityCode = 3;
            ValidationReasonValue = 0;
            SignatureValidityCode = 1;
        }

        /// <summary>
        /// Appends AValidationLog to the existing log rather than replacing it, so repeated calls
        /// build up text until ResetValidation or Reset clears it. The validity is mapped by
        /// AlgorithmMapper.ConvertCertificateValidity and the reason by AlgorithmMapper._Tib before
        /// storing.
        /// </summary>
        public void UpdateValidationResult(String AValidationLog,
                                           SBX509.TSBCertificateValidity AValidity,
                                           int AReason) {
            ValidationLogText = ValidationLogText + AValidationLog;
            ChainValidityCode = AlgorithmMapper.ConvertCertificateValidity(AValidity);

            ValidationReasonValue = AlgorithmMapper._Tib(AReason);
        }

        /// <summary>
        /// The only settable public int property of this type. Depth and the validation values are
        /// read-only from outside.
        /// </summary>
        public int Index {
            get {
                SignatureSettings self = this;

                int result = self.GetIndex();
                return result;
            }

            set {
                SignatureSettings self = this;

                self.SetIndex(value);
            }
        }

        public int Depth {
            get {
                SignatureSettings self = this;

                int result = self.GetDepth();
                return result;
            }
        }

        public String Name {
            get {
                SignatureSettings self = this;

                String result = self.GetName();
                return result;
            }
        }

        public byte[] Data {
            get {
                SignatureSettings self = this;

                byte[] result = self.GetData();
                return result;
            }
        }

        public byte[] ExtraData {
            get {
                SignatureSettings self = this;

                byte[] result = self.GetExtraData();
                return result;
            }
        }

        public String Text {
            get {
                SignatureSettings self = this;

                String result = self.GetText();
                return result;
            }
        }

        /// <summary>
        /// ElementName gives this value the name ChainValidity, matching the property rather than
        /// the backing field ChainValidityCode.
        /// </summary>
        [ElementName("ChainValidity")]
        public int ChainValidity {
            get {
                SignatureSettings self = this;

                int result = self.GetChainValidityCode();
                return result;
            }
        }

        public int ValidationReason {
            get {
                SignatureSettings self = this;

                int result = self.GetValidationReason();
                return result;
            }
        }

        [ElementName("SignatureValidity")]
        public int SignatureValidity {
            get {
                SignatureSettings self = this;

                int result = self.GetSignatureValidityCode();
                return result;
            }
        }

        public String ValidationLog {
            get {
                SignatureSettings self = this;

                String result = self.GetValidationLog();
                return result;
            }
        }

        /// <summary>
        /// Exposed as text: reads format through GetSigningTime, and writes parse through
        /// SetSigningTime.
        /// </summary>
        public String SigningTime {
            get {
                SignatureSettings self = this;

                String result = self.GetSigningTime();
                return result;
            }

            set {
                SignatureSettings self = this;

                self.SetSigningTime(value);
            }
        }

        public String CertificateTime {
            get {
                SignatureSettings self = this;

                String result = self.GetCertificateTime();
                return result;
            }
        }

        public String ValidationTime {
            get {
                SignatureSettings self = this;

                String result = self.GetValidationTime();
                return result;
            }
        }

        public bool Verified {
            get {
                SignatureSettings self = this;

                bool result = self.GetVerified();
                return result;
            }
        }

        public bool Revoked {
            get {
                SignatureSettings self = this;

                bool result = self.GetRevoked();
                return result;
            }
        }

        public byte[] SignatureValue {
            get {
                SignatureSettings self = this;

                byte[] result = self.GetSignatureValue();
                return result;
            }
        }

        /// <summary>
        /// Writes go through SetDigestAlgorithm, so the stored value can differ from the value
        /// assigned.
        /// </summary>
        public String DigestAlgorithm {
            get {
                SignatureSettings self = this;

                String result = self.GetDigestAlgorithm();
                return result;
            }

            set {
                SignatureSettings self = this;

                self.SetDigestAlgorithm(value);
            }
        }

        public String ProductionPlace {
            get {
                SignatureSettings self = this;

                String result = self.GetProductionPlace();
                return result;
            }

            set {
                SignatureSettings self = this;

                self.SetProductionPlace(value);
            }
        }

        /// <summary>
        /// Text form of the hash bytes. Reading and writing use different conversions, in
        /// GetSigPolicyHash and SetSigPolicyHash.
        /// </summary>
        public String SigPolicyHash {
            get {
                SignatureSettings self = this;

                String result = self.GetSigPolicyHash();
                return result;
            }

            set {
                SignatureSettings self = this;

                self.SetSigPolicyHash(value);
            }
        }

        public String SigPolicyHashAlgorithm {
            get {
                SignatureSettings self = this;

                String result = self.GetSigPolicyHashAlgorithm();
                return result;
            }

            set {
                SignatureSettings self = this;

                self.SetSigPolicyHashAlgorithm(value);
            }
        }

        public String SigPolicyId {
            get {
                SignatureSettings self = this;

                String result = self.GetSigPolicyId();
                return result;
            }

            set {
                SignatureSettings self = this;

                self.SetSigPolicyId(value);
            }
        }

        public String SigPolicyUri {
            get {
                SignatureSettings self = this;

                String result = self.GetSigPolicyUri();
                return result;
            }

            set {
                SignatureSettings self = this;

                self.SetSigPolicyUri(value);
            }
        }
    }

    /// <summary>
    /// Typed list whose new entries are ChainValidityResult items. It defines no typed accessor or
    /// indexer of its own.
    /// </summary>
    [AttributeNames("ProxySettingsList", "ProxySettings")]
    public class ProxySettingsList : KeyListBase, IList {
        public override KeyListBase CreateList() {
            KeyListBase result = new ProxySettingsList();

            return result;
        }

        public override SettingsItem CreateItem() {
            SettingsItem result = new ChainValidityResult();
            return result;
        }

        public ProxySettingsList() {
        }

        public override void Initialize() {
            base.Initialize();
        }

        public override void CopyFrom(KeyListBase source) {
            if (!(source is ProxySettingsList))
                ErrorUtils._OIc();

            base.CopyFrom(source);
        }
    }

    /// <summary>
    /// Typed list creating LoggerInfo entries. Like ProxySettingsList, it has no typed accessor.
    /// </summary>
    [AttributeNames("SocketSettingsList", "SocketSettings")]
    public class SocketSettingsList : KeyListBase, IList {
        public override KeyListBase CreateList() {
            KeyListBase result = new SocketSettingsList();

            return result;
        }

        public override SettingsItem CreateItem() {
            SettingsItem result = new LoggerInfo();
            return result;
        }

        public SocketSettingsList() {
        }

        public override void Initialize() {
            base.Initialize();
        }

        public override void CopyFrom(KeyListBase source) {
            if (!(source is SocketSettingsList))
                ErrorUtils._OIc();

            base.CopyFrom(source);
        }
    }

    /// <summary>
    /// Typed list creating TlsOptions entries. Its CopyFrom accepts only another TLSSettingsList.
    /// </summary>
    [AttributeNames("TLSSettingsList", "TLSSettings")]
    public class TLSSettingsList : KeyListBase, IList {
        public override KeyListBase CreateList() {
            KeyListBase result = new TLSSettingsList();
            return result;
        }

        public override SettingsItem CreateItem() {
            SettingsItem result = new TlsOptions();
            return result;
        }

        public TLSSettingsList() {
        }

        public override void Initialize() {
            base.Initialize();
        }

        public override void CopyFrom(KeyListBase source) {
            if (!(source is TLSSettingsList))
                ErrorUtils._OIc();

            base.CopyFrom(source);
        }
    }

    /// <summary>
    /// Typed list creating AuthInfo entries, following the same CreateList, CreateItem and CopyFrom
    /// pattern as the lists above.
    /// </summary>
    [AttributeNames("AuthInfoList", "AuthInfo")]
    public class AuthInfoList : KeyListBase, IList {
        public override KeyListBase CreateList() {
            KeyListBase result = new AuthInfoList();

            return result;
        }

        public override SettingsItem CreateItem() {
            SettingsItem result = new AuthInfo();
            return result;
        }

        public AuthInfoList() {
        }

        public override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// Runs the type check before base.CopyFrom, as each list in this file does.
        /// </summary>
        public override void CopyFrom(KeyListBase source) {
            if (!(source is AuthInfoList))
                ErrorUtils._OIc();

            base.CopyFrom(source);
        }
    }
}
