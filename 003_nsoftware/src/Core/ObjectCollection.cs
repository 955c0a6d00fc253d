/*
 * A non-generic IList that normally owns its entries: Add, Insert and SetItem store clones made
 * with CloneObject, and removing, clearing or overwriting an entry calls its ReleaseResources. In
 * read-only mode, entries are stored as plain references through AppendReadOnly and are never
 * released. The mode can change only while the collection is empty. Almost every operation calls
 * an empty virtual hook before and after it, so subclasses can check or react without overriding
 * the operation itself. Cloning the whole collection relies on a subclass overriding
 * CreateInstance.
 */
using System;
using System.Collections;

namespace Core {
    public class ObjectCollection : DisposableBase, IList {
        protected internal ObjectList itemList;
        protected internal object syncRoot;
        protected internal bool isReadOnly;

        /// <summary>
        /// Walks every slot, releasing each CloneableItem unless in read-only mode, where entries
        /// are borrowed references. The slot is nulled in the inner finally and the list is cleared
        /// in the outer finally, so a failing release still leaves the list empty.
        /// </summary>
        protected internal void ReleaseItems() {
            try {
                int index;
                CloneableItem item;

                int lastIndex = itemList.Count - 1;
                index = 0;
                // The do-while covers indices 0 to Count-1 and is skipped when the list is empty.
                // For example, Count 3 gives lastIndex 2, raised to 3, so indices 0, 1 and 2 are
                // visited.
                if (index <= lastIndex) {
                    lastIndex++;
                    do {
                        if (itemList[index] is CloneableItem) {
                            try {
                                item = itemList[index] as CloneableItem;
                                if (!isReadOnly) {
                                    item.ReleaseResources();
                                }
                            } finally {
                                itemList[index] = null;
                            }
                        }
                        index++;
                    }
                    while (index != lastIndex);
                }
            } finally {
                itemList.Clear();
            }
        }
        /// <summary>
        /// These paired hooks do nothing here; a "before" hook that throws stops its operation
        /// before the list is touched.
        /// </summary>
        protected internal virtual void OnAssigning(ObjectCollection source) {
        }
    
        protected internal virtual void OnAssigned(ObjectCollection source) {
        }
    
        protected internal virtual void OnClearing() {
        }
    
        protected internal virtual void OnCleared() {
        }
    
        protected internal virtual void OnCountRequested() {
        }
    
        protected internal virtual void OnCounted(int index) {
        }
    
        protected internal virtual void OnSettingCount(int index) {
        }
    
        protected internal virtual void OnCountSet(int index) {
        }
    
        protected internal virtual void OnGettingItem(int index) {
        }
    
        protected internal virtual void OnGotItem(int index, object value) {
        }
    
        protected internal virtual void OnSettingItem(int index, object value) {
        }
    
        protected internal virtual void OnItemSet(int index, object value) {
        }
    
        protected internal virtual void OnAdding(object value) {
        }
    
        protected internal virtual void OnAdded(int index, object value) {
        }
    
        protected internal virtual void OnContains(object value) {
        }
    
        protected internal virtual void OnContained(object value, bool found) {
        }
    
        protected internal virtual void OnIndexOf(object value) {
        }
    
        protected internal virtual void OnIndexFound(object value, int index) {
        }
    
        protected internal virtual void OnInserting(int index, object value) {
        }
    
        protected internal virtual void OnInserted(int index, object value) {
        }
    
        protected internal virtual void OnRemoving(object value) {
        }
    
        protected internal virtual void OnRemoved() {
        }
    
        protected internal virtual void OnRemovingAt(int index) {
        }
    
        protected internal virtual void OnRemovedAt(int index) {
        }

        /// <summary>
        /// The base version calls ValueUtilities.ThrowAbstractError and has no instance to return,
        /// so a subclass must override it for CloneCollection to work.
        /// </summary>
        public virtual ObjectCollection CreateInstance() {
            ObjectCollection result = null;
            ValueUtilities.ThrowAbstractError();
            return result;
        }

        /// <summary>
        /// The result holds deep copies, because CopyFrom clones every source entry.
        /// </summary>
        public virtual ObjectCollection CloneCollection() {
            ObjectCollection result = CreateInstance();
            result.CopyFrom(this);
            return result;
        }

        /// <summary>
        /// Returns null unless overridden, so growing through ResizeTo appends null entries by
        /// default.
        /// </summary>
        public virtual CloneableItem CreateItem() {
            CloneableItem result = null;
            return result;
        }

        public int GetCount() {
            OnCountRequested();
            int result = itemList.Count;
            OnCounted(result);
            return result;
        }

        /// <summary>
        /// Zero goes through Clear, giving one release pass and the Clearing/Cleared hooks.
        /// Otherwise it trims from the end through RemoveAt, releasing each item, or grows through
        /// Add. For example, going from 5 to 3 removes index 4, then index 3. Growing uses Add, so
        /// it throws in read-only mode.
        /// </summary>
        public void ResizeTo(int index) {
            ObjectCollection self = this;
            OnSettingCount(index);
            if (index == 0) {
                self.Clear();
            }
            else {
                while (index < self.GetCount()) {
                    self.RemoveAt(self.GetCount() - 1);
                }

                while (index > self.GetCount()) {
                    self.Add(CreateItem());
                }
            }

            OnCountSet(index);
        }

        public object GetItem(int index) {
            OnGettingItem(index);
            object result = itemList[index];
            OnGotItem(index, result);
            return result;
        }

        /// <summary>
        /// The old entry is released and dropped before the new value is stored. OnItemSet gets the
        /// stored clone, not the argument, and a null value leaves the slot empty.
        /// </summary>
        public void SetItem(int index, object value) {
            if (isReadOnly) {
                throw new SecureBlackboxErrorBase("The method is not supported for this collection configuration");
            }

            OnSettingItem(index, value);
            if (itemList[index] != null) {
                try {
                    (itemList[index] as CloneableItem).ReleaseResources();
                }
                finally {
                    itemList[index] = null;
                }
            }

            if (value != null) {
                itemList[index] = (value as CloneableItem).CloneObject();
            }

            OnItemSet(index, itemList[index]);
        }

        public bool IsReadOnlyCore() {
            bool result = false;
            return result;
        }

        public bool IsFixedSizeCore() {
            bool result = false;
            return result;
        }

        public object GetSyncRoot() {
            object result = syncRoot;
            return result;
        }

        public bool IsSynchronizedCore() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Setting the current value returns early even when entries exist. A real change needs an
        /// empty collection, because the mode decides whether existing entries are owned and
        /// released.
        /// </summary>
        public void SetReadOnlyMode(bool value) {
            if (value == isReadOnly) {
                return;
            }

            if (Count != 0) {
                throw new SecureBlackboxErrorBase("Failed to change property value for non-empty collection");
            }

            isReadOnly = value;
        }

        /// <summary>
        /// The caller keeps its own object; only a clone is stored, while null is stored as is. The
        /// return value is the new entry's index.
        /// </summary>
        public int Add(object Value) {

            if (isReadOnly) {
                throw new SecureBlackboxErrorBase("The method is not supported for this collection configuration");
            }

            OnAdding(Value);
            CloneableItem item;
            int result;
            if (Value == null) {
                result = itemList.Add(Value);
            }
            else {
                item = ((CloneableItem)Value).CloneObject() as CloneableItem;
                result = itemList.Add(item);
            }

            OnAdded(result, itemList[result]);
            return result;
        }

        /// <summary>
        /// Unlike RemoveAt, this neither releases the removed entry nor checks read-only mode.
        /// </summary>
        public void Remove(object value) {
            OnRemoving(value);
            itemList.Remove(value);
            OnRemoved();
        }

        public int AddItem(object value) {
            int result = Add(value);
            return result;
        }

        /// <summary>
        /// Stores the caller's object itself instead of a clone, so that object is later released
        /// like a cloned entry when it is removed, cleared or overwritten.
        /// </summary>
        public int AppendReference(object value) {
            if (isReadOnly) {
                throw new SecureBlackboxErrorBase("The method is not supported for this collection configuration");
            }

            OnAdding(value);
            int result = itemList.Add(value);
            OnAdded(result, itemList[result]);
            return result;
        }

        /// <summary>
        /// The only way to add entries in read-only mode; they are stored as references and this
        /// collection never releases them.
        /// </summary>
        public int AppendReadOnly(object value) {
            if (!isReadOnly) {
                throw new SecureBlackboxErrorBase("The method is not supported for this collection configuration");
            }

            OnAdding(value);
            int result = itemList.Add(value);
            OnAdded(result, itemList[result]);
            return result;
        }

        /// <summary>
        /// Searches the stored entries, which after Add or Insert are clones rather than the
        /// caller's objects.
        /// </summary>
        public bool Contains(object value) {
            OnContains(value);
            bool result = itemList.IndexOf(value) >= 0;
            OnContained(value, result);
            return result;
        }

        public int IndexOf(object value) {
            OnIndexOf(value);
            int result = itemList.IndexOf(value);
            OnIndexFound(value, result);
            return result;
        }

        /// <summary>
        /// Follows the same cloning rule as Add; OnInserted receives the stored entry at Idx.
        /// </summary>
        public void Insert(int Idx, object value) {

            if (isReadOnly) {
                throw new SecureBlackboxErrorBase("The method is not supported for this collection configuration");
            }

            OnInserting(Idx, value);
            if (value == null) {
                itemList.Insert(Idx, value);
            }
            else {
                CloneableItem item = (value as CloneableItem).CloneObject() as CloneableItem;
                itemList.Insert(Idx, item);
            }

            OnInserted(Idx, itemList[Idx]);
        }

        /// <summary>
        /// Release is skipped in read-only mode because those entries are owned elsewhere. Nulling
        /// in finally means a failing release still ends with the slot removed.
        /// </summary>
        public void RemoveAt(int idx) {
            OnRemovingAt(idx);
            if (itemList[idx] != null) {
                try {
                    if (!isReadOnly) {
                        (itemList[idx] as CloneableItem).ReleaseResources();
                    }
                }
                finally {
                    itemList[idx] = null;
                }
            }

            itemList.RemoveAt(idx);
            OnRemovedAt(idx);
        }

        public IEnumerator GetEnumerator() {
            IEnumerator result = itemList.GetEnumerator();
            return result;
        }

        /// <summary>
        /// Copies the stored references, not clones, into Arr starting at Idx; for example, Count 2
        /// and Idx 3 fill Arr[3] and Arr[4]. Reading Count also fires the count hooks.
        /// </summary>
        public void CopyTo(Array Arr, int Idx) {
            int index;

            int lastIndex = Count - 1;
            index = 0;
            if (index <= lastIndex) {
                lastIndex++;
                do {
                    Arr.SetValue(itemList[index], Idx + index);
                    index++;
                }
                while (index != lastIndex);
            }
        }

        public object this[int Index] {
            get {
                ObjectCollection self = this;
                return self.GetItem(Index);
            }
            set {
                ObjectCollection self = this;
                self.SetItem(Index, value);
            }
        }

        public bool IsReadOnly {
            get {
                ObjectCollection self = this;
                return self.IsReadOnlyCore();
            }
        }

        public bool IsFixedSize {
            get {
                ObjectCollection self = this;
                return self.IsFixedSizeCore();
            }
        }

        public object SyncRoot {
            get {
                ObjectCollection self = this;
                return self.GetSyncRoot();
            }
        }

        public bool IsSynchronized {
            get {
                ObjectCollection self = this;
                return self.IsSynchronizedCore();
            }
        }

        public bool IsReadOnlyMode {
            // The getter reads the field directly, while the setter goes through SetReadOnlyMode
            // and its empty-collection rule.
            get { return isReadOnly; }
            set {
                ObjectCollection self = this;
                self.SetReadOnlyMode(value);
            }
        }

        public int Count {
            get {
                ObjectCollection self = this;
                return self.GetCount();
            }
        }

        /// <summary>
        /// Another route to ResizeTo, with the same hooks and release behaviour.
        /// </summary>
        public void SetCount(int index) {
            ObjectCollection self = this;
            self.ResizeTo(index);
        }

        /// <summary>
        /// Starts empty and writable, so Add, Insert and SetItem work at once.
        /// </summary>
        public ObjectCollection() {
            itemList = new ObjectList();
            syncRoot = new object();
            isReadOnly = false;
        }

        /// <summary>
        /// Clear runs first so owned entries are released while the list still exists. The list and
        /// the sync object are then disposed and nulled before base disposal.
        /// </summary>
        public override void DisposeManaged() {
            Clear();
            object holder = itemList;
            ValueUtilities.DisposeAndNull(ref holder);
            itemList = (ObjectList)holder;
            holder = syncRoot;
            ValueUtilities.DisposeAndNull(ref holder);
            syncRoot = (object)holder;
            base.DisposeManaged();
        }

        public void Clear() {
            ObjectCollection self = this;
            OnClearing();
            self.ReleaseItems();
            OnCleared();
        }

        /// <summary>
        /// The self check matters: without it, ReleaseItems would empty the source before anything
        /// could be copied. Existing entries are released only after OnAssigning, and every source
        /// entry must be a CloneableItem. A null entry also fails the is-test, so it reaches
        /// ThrowContainerExpected.
        /// </summary>
        public virtual void CopyFrom(ObjectCollection source) {
            ObjectCollection self = this;
            if ((object)source == (object)this) {
                return;
            }

            if (isReadOnly) {
                throw new SecureBlackboxErrorBase("The method is not supported for this collection configuration");
            }

            OnAssigning(source);
            self.ReleaseItems();
            int index;
            CloneableItem item;

            int lastIndex = source.itemList.Count - 1;
            index = 0;
            if (index <= lastIndex) {
                lastIndex++;
                do {
                    if (!(source.itemList[index] is CloneableItem)) {
                        ValueUtilities.ThrowContainerExpected();
                    }

                    item = (source.itemList[index] as CloneableItem).CloneObject() as CloneableItem;
                    itemList.Add(item);
                    index++;
                }
                while (index != lastIndex);
            }

            OnAssigned(source);
        }

        /// <summary>
        /// Returns the same deep copy as CloneCollection, typed as object.
        /// </summary>
        public object CloneAsObject() {
            object result = CloneCollection();
            return result;
        }
    }
}
