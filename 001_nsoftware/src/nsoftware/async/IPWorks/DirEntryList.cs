/*
 * Wraps a caller's list of CertificateTools.ResourceInfo items so callers work with DirEntry
 * objects. Wrap and Unwrap convert between the two forms whenever a value enters or leaves. The
 * read-only flag from construction is checked by every member that changes the list, and reads,
 * searches and enumeration ignore it. DirEntryEnumerator takes the same Wrap delegate and converts
 * lazily, while AddRange and Clone copy entries through DirEntry.Clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.IPWorks{
   /// <summary>
   /// List view over an internal list of CertificateTools.ResourceInfo items that exposes them as
   /// DirEntry. Wrappers are created on every read, so reference equality between two reads of one
   /// slot does not hold.
   /// </summary>
   public sealed class DirEntryList : ICloneable, IList<DirEntry>, IList{
      /// <summary>
      /// Holds the very list given to the constructor, not a copy. Another holder of that list sees
      /// every change made here.
      /// </summary>
      private IList m_List;
      /// <summary>
      /// Assigned only in the constructor and passed on by Clone.
      /// </summary>
      private bool readOnly;

      internal DirEntryList(IList list, bool readOnly){
         m_List = list;
         this.readOnly = readOnly;
      }

      public void Add(DirEntry value){
         if (readOnly) {
           throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Add(UnwrapHelper(value));
      }

      /// <summary>
      /// Unwraps first, so a DirEntry matches when its inner ResourceInfo is one the stored list
      /// considers equal. A null argument searches for a null slot.
      /// </summary>
      public bool Contains(DirEntry value){
         return m_List.Contains(UnwrapHelper(value));
      }

      public int IndexOf(DirEntry value){
         return m_List.IndexOf(UnwrapHelper(value));
      }

      public void Insert(int index, DirEntry value){
         if (readOnly) {
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Insert(index, UnwrapHelper(value));
      }

      /// <summary>
      /// The Contains result is taken before removal and returned, so the answer is true only if
      /// the entry was present.
      /// </summary>
      public bool Remove(DirEntry value){
         if (readOnly) {
             throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         bool contains = m_List.Contains(UnwrapHelper(value));
         m_List.Remove(UnwrapHelper(value));
         return contains;
      }

      /// <summary>
      /// Items from the typed enumerator are already DirEntry, and Wrap leaves them alone. The loop
      /// ends at the array's end without error. For example, 5 items, index 2 and a 4-slot array
      /// copy only the first two items.
      /// </summary>
      public void CopyTo(DirEntry[] array, int index){
         IEnumerator e = GetEnumerator();
         while (e.MoveNext() && index < array.Length) {
            array.SetValue(WrapHelper(e.Current), index++);
         }
      }

      /// <summary>
      /// Each entry is converted only when Current is read.
      /// </summary>
      public IEnumerator<DirEntry> GetEnumerator(){
         return new DirEntryEnumerator(m_List.GetEnumerator(), Wrap);
      }

      /// <summary>
      /// Returns the index the stored list assigns to the appended item.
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
            // Every read makes a new DirEntry unless the slot is null.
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
      /// Iterates the stored list directly and wraps each item once. It also halts silently when
      /// the array is full.
      /// </summary>
      public void CopyTo(Array array, int index){
         IEnumerator e = m_List.GetEnumerator();
         while (e.MoveNext() && index < array.Length) {
            array.SetValue(WrapHelper(e.Current), index++);
         }
      }

      /// <summary>
      /// DirEntry objects pass through. Any other type
      /// than ResourceInfo makes the cast throw InvalidCastException.
      /// </summary>
      private static object Wrap(object o){
         if (o is DirEntry) {
            return o;
         }
         return new DirEntry((CertificateTools.ResourceInfo)o);
      }

      /// <summary>
      /// A stored ResourceInfo is returned untouched. Anything else is cast to DirEntry, so an
      /// unrelated type throws InvalidCastException.
      /// </summary>
      private static object Unwrap(object o){
         if (o is CertificateTools.ResourceInfo) {
            return o;
         }
         return ((DirEntry)o).Unwrap();
      }

      private object WrapHelper(object o){
         // Null slots are returned as null. Otherwise Wrap would succeed in building a DirEntry
         // around a null ResourceInfo.
         if (o != null){
            return Wrap(o);
         }
         return null;
      }

      private object UnwrapHelper(object o){
         // Stops a null argument from reaching Unwrap, where the DirEntry cast would succeed and
         // the Unwrap call would throw NullReferenceException.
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
		int ICollection<DirEntry>.Count{ 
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
      /// Every entry of coll is cloned before it is added, so the lists hold separate ResourceInfo
      /// objects. An empty coll changes nothing, and on a read-only list the first Add throws
      /// before anything is stored.
      /// </summary>
      public void AddRange(DirEntryList coll){
         foreach (DirEntry item in coll){
            this.Add((DirEntry)item.Clone());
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
      void  ICollection<DirEntry>.Clear(){
         this.Clear();   
      }
      
      /// <summary>
      /// Reported by the stored list, separately from IsReadOnly.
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
      bool ICollection<DirEntry>.IsReadOnly{ 
         get {
            return this.IsReadOnly;
         }
      }
      bool IList.IsReadOnly{ 
         get {
            return this.IsReadOnly;
         }
      }

      /// <summary>
      /// Shares the read-only check with both explicit interface versions below, which simply call
      /// it.
      /// </summary>
      public void RemoveAt(int index){
         if (readOnly) {
             throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.RemoveAt(index);
      }
      void IList<DirEntry>.RemoveAt(int index){
         this.RemoveAt(index);
      }
      void IList.RemoveAt(int index){
         this.RemoveAt(index);
      }

      public DirEntry this[int index] {
         get {
            // A null slot yields null. Other slots yield a new wrapper each time.
            return (DirEntry)WrapHelper(m_List[index]);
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
      /// Builds an independent copy: each non-null entry is cloned and stored unwrapped, null slots
      /// stay null, and the copy keeps the read-only flag.
      /// </summary>
      public object Clone() {
         Common.ObjectList copy = new Common.ObjectList();
         for (int i=0; i<this.Count; i++) {
             copy.Add(this[i] == null ? null : UnwrapHelper(((DirEntry)this[i]).Clone()));
         }
         return new DirEntryList(copy, this.readOnly);
      }
   }

   /// <summary>
   /// Walks the stored list through its own enumerator and wraps items as Current is read.
   /// </summary>
   public class DirEntryEnumerator : IEnumerator<DirEntry> {
      private IEnumerator m_Enumerator;
      private TlsHandshake.WrapDelegate Wrap;

      internal DirEntryEnumerator(IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
         m_Enumerator = enumerator;
         Wrap = wrap;
      }

      protected object WrapHelper(object o){
         if (o != null){
            return Wrap(o);
         }
         return null;
      }

      public DirEntry Current {
            // Every read builds a separate DirEntry for the same stored item.
            get { return (DirEntry)WrapHelper(m_Enumerator.Current);      }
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
         // Only drops the inner enumerator. Any call made afterwards dereferences null.
         m_Enumerator = null;
      }
   }
}
