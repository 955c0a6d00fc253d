/*
 * Presents an internal list of TlsHandshake.LockInfo items as a list of DAVResource wrappers.
 * Every write or search unwraps its argument to the inner object before it reaches the stored
 * list, and every read wraps the stored object on the way out. A flag fixed at construction blocks
 * all mutators with NotSupportedException but leaves reads allowed. DAVResourceEnumerator applies
 * the same Wrap conversion during foreach, one item at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.IPWorks{
   public sealed class DAVResourceList : ICloneable, IList<DAVResource>, IList{
      /// <summary>
      /// Assigned straight from the constructor argument without copying, so changes made through
      /// this list appear in the caller's list, and the reverse.
      /// </summary>
      private IList m_List;
      /// <summary>
      /// Set only by the constructor. Clone passes it on, so a copy of a read-only list is
      /// read-only too.
      /// </summary>
      private bool readOnly;

      internal DAVResourceList(IList list, bool readOnly){
         m_List = list;
         this.readOnly = readOnly;
      }

      public void Add(DAVResource value){
         if (readOnly) {
           throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Add(UnwrapHelper(value));
      }

      /// <summary>
      /// Matching compares inner objects, so two distinct DAVResource wrappers over the same
      /// LockInfo instance both count as present. A null argument looks for a null slot.
      /// </summary>
      public bool Contains(DAVResource value){
         return m_List.Contains(UnwrapHelper(value));
      }

      public int IndexOf(DAVResource value){
         return m_List.IndexOf(UnwrapHelper(value));
      }

      public void Insert(int index, DAVResource value){
         if (readOnly) {
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Insert(index, UnwrapHelper(value));
      }

      /// <summary>
      /// IList.Remove returns nothing, so a separate Contains call records whether the item was
      /// present just before it is removed.
      /// </summary>
      public bool Remove(DAVResource value){
         if (readOnly) {
             throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         bool contains = m_List.Contains(UnwrapHelper(value));
         m_List.Remove(UnwrapHelper(value));
         return contains;
      }

      /// <summary>
      /// The typed enumerator already yields DAVResource objects, and Wrap passes those through
      /// unchanged, so WrapHelper adds no second layer. Copying stops when the array runs out. For
      /// example, 3 items, a 2-slot array and index 0 copy only the first two and raise no error.
      /// </summary>
      public void CopyTo(DAVResource[] array, int index){
         IEnumerator e = GetEnumerator();
         while (e.MoveNext() && index < array.Length) {
            array.SetValue(WrapHelper(e.Current), index++);
         }
      }

      public IEnumerator<DAVResource> GetEnumerator(){
         // Wrap is handed over as a delegate, so each item is converted only when Current is read,
         // not all at once.
         return new DAVResourceEnumerator(m_List.GetEnumerator(), Wrap);
      }

      /// <summary>
      /// Returns whatever position the stored list reports for the new item.
      /// </summary>
      public int Add(object value){
         if (readOnly) {
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         return m_List.Add(UnwrapHelper(value));
      }

      public bool Contains(object value){
         return m_List.Contains(UnwrapHelper(value));
      }

      public int IndexOf(object value){
         return m_List.IndexOf(UnwrapHelper(value));
      }

      public void Insert(int index, object value){
         if (readOnly) {
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Insert(index, UnwrapHelper(value));
      }

      object IList.this[int index]{
         get{ 
            // Builds a fresh wrapper on each read, so two reads of one slot give different
            // DAVResource objects over the same inner item.
            return WrapHelper(m_List[index]);
         }
         set{ 
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List[index] = UnwrapHelper(value);
         }
      }

      public void Remove(object value){
         if (readOnly) {
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Remove(UnwrapHelper(value));
      }
 
      /// <summary>
      /// Walks the stored list directly, so each item is wrapped exactly once. It stops early in
      /// the same way when the array is full.
      /// </summary>
      public void CopyTo(Array array, int index){
         IEnumerator e = m_List.GetEnumerator();
         while (e.MoveNext() && index < array.Length) {
            array.SetValue(WrapHelper(e.Current), index++);
         }
      }

      /// <summary>
      /// Items that are already DAVResource pass through. Anything else must be LockInfo, or the
      /// cast throws
      /// InvalidCastException.
      /// </summary>
      private static object Wrap(object o){
         if (o is DAVResource) {
            return o;
         }
         return new DAVResource((TlsHandshake.LockInfo)o);
      }

      /// <summary>
      /// Stored LockInfo objects pass through. Anything else is cast to DAVResource, so any other
      /// type throws InvalidCastException.
      /// </summary>
      private static object Unwrap(object o){
         if (o is TlsHandshake.LockInfo) {
            return o;
         }
         return ((DAVResource)o).Unwrap();
      }

      private object WrapHelper(object o){
         // Without this check, Wrap would turn a null slot into a DAVResource around a null
         // LockInfo, because casting null succeeds. With it, null slots read back as null.
         if (o != null){
            return Wrap(o);
         }
         return null;
      }

      private object UnwrapHelper(object o){
         // Without this check, Unwrap would cast null to DAVResource and call Unwrap on it, which
         // throws NullReferenceException.
         if (o != null){
            return Unwrap(o);
         }
         return null;
      }


		public int Count { 
         get {
            return m_List.Count;
         }
      }
		int ICollection<DAVResource>.Count{ 
         get {
            return this.Count;
         }
      }
		int ICollection.Count{ 
         get {
            return this.Count;
         }
      }

      public bool IsSynchronized {
         get {
            return m_List.IsSynchronized;
         }
      }

      public object SyncRoot {
         get {
            return m_List.SyncRoot;
         }
      }

      /// <summary>
      /// Each item is cloned before it is added, so the two lists do not share inner objects. An
      /// empty coll adds nothing, and on a read-only list the first Add throws before anything is
      /// added.
      /// </summary>
      public void AddRange(DAVResourceList coll){
         foreach (DAVResource res in coll){
            this.Add((DAVResource)res.Clone());
         }
      }

      public void Clear(){
         if (readOnly) {
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Clear();   
      }
      void IList.Clear(){
         this.Clear();   
      }
      void ICollection<DAVResource>.Clear(){
         this.Clear();   
      }
      /// <summary>
      /// Taken from the stored list and unrelated to the read-only flag.
      /// </summary>
      public bool IsFixedSize { 
         get {
            return m_List.IsFixedSize;
         }
      }

      public bool IsReadOnly { 
         get {
            return readOnly;
         }
      }
      bool IList.IsReadOnly{ 
         get {
            return this.IsReadOnly;
         }
      }
      bool ICollection<DAVResource>.IsReadOnly{ 
         get {
            return this.IsReadOnly;
         }
      }

      public void RemoveAt(int index){
         if (readOnly) {
             throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.RemoveAt(index);
      }
      void IList<DAVResource>.RemoveAt(int index){
         this.RemoveAt(index);
      }
      void IList.RemoveAt(int index){
         this.RemoveAt(index);
      }

      public DAVResource this[int index] {
         get {
            return (DAVResource)WrapHelper(m_List[index]);
         }
         set {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List[index] = UnwrapHelper(value);
         }
      }

      IEnumerator IEnumerable.GetEnumerator() {
         return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
      }
      /// <summary>
      /// Makes a deep copy: each non-null item is cloned through its wrapper and then unwrapped, so
      /// the copy holds new LockInfo objects. Null slots stay null.
      /// </summary>
      public object Clone() {
         Common.ObjectList copy = new Common.ObjectList();
         for (int i=0; i<this.Count; i++) {
             copy.Add(this[i] == null ? null : UnwrapHelper(((DAVResource)this[i]).Clone()));
         }
         return new DAVResourceList(copy, this.readOnly);
      }
   }

   public class DAVResourceEnumerator : IEnumerator<DAVResource> {
      private IEnumerator m_Enumerator;
      private TlsHandshake.WrapDelegate Wrap;

      internal DAVResourceEnumerator(IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
         m_Enumerator = enumerator;
         Wrap = wrap;
      }

      protected object WrapHelper(object o){
         if (o != null){
            return Wrap(o);
         }
         return null;
      }

      /// <summary>
      /// Every read of Current creates a new wrapper for the same stored item. A null item stays
      /// null.
      /// </summary>
      public DAVResource Current {
            get { return (DAVResource)WrapHelper(m_Enumerator.Current);      }
      }
      object IEnumerator.Current {
         get { return WrapHelper(m_Enumerator.Current);      }
      }

      public bool MoveNext() {
         return m_Enumerator.MoveNext();
      }

      public void Reset() {
         m_Enumerator.Reset();
      }
      public void Dispose() {
         // Drops the stored enumerator. Later calls to MoveNext, Reset or Current dereference
         // null.
         m_Enumerator = null;
      }
   }
}
