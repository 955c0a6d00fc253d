/*
 * Exposes a caller-supplied list of TlsHandshake.ResourceRecord objects as a list of DNSRecord.
 * Wrap and Unwrap convert at every boundary: arguments lose their wrapper before they reach the
 * stored list, and stored objects gain one when they are read. Mutators check the read-only flag
 * first and throw NotSupportedException, while searches, reads and enumeration are always allowed.
 * DNSRecordEnumerator defers wrapping to each Current read, and Clone and AddRange use
 * DNSRecord.Clone so the lists never share records.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.IPWorks{
   public sealed class DNSRecordList : ICloneable, IList<DNSRecord>, IList{
      /// <summary>
      /// The list passed to the constructor, kept by reference. Every count, index and search goes
      /// to it.
      /// </summary>
      private IList m_List;
      /// <summary>
      /// Set once in the constructor and carried over by Clone. Every mutating member checks it
      /// first, so a blocked call changes nothing.
      /// </summary>
      private bool readOnly;

      internal DNSRecordList(IList list, bool readOnly){
         m_List = list;
         this.readOnly = readOnly;
      }

      public void Add(DNSRecord value){
         if (readOnly) {
           throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Add(UnwrapHelper(value));
      }

      public bool Contains(DNSRecord value){
         // Compares inner records, so a new DNSRecord built over a stored ResourceRecord instance
         // is found. A wrapper whose record was cloned is not found if the stored list compares by
         // reference.
         return m_List.Contains(UnwrapHelper(value));
      }

      public int IndexOf(DNSRecord value){
         return m_List.IndexOf(UnwrapHelper(value));
      }

      public void Insert(int index, DNSRecord value){
         if (readOnly) {
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Insert(index, UnwrapHelper(value));
      }

      /// <summary>
      /// Reports presence from a Contains call made before removal, because the underlying
      /// IList.Remove gives no result.
      /// </summary>
      public bool Remove(DNSRecord value){
         if (readOnly) {
             throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         bool contains = m_List.Contains(UnwrapHelper(value));
         m_List.Remove(UnwrapHelper(value));
         return contains;
      }

      /// <summary>
      /// The typed enumerator hands back DNSRecord objects, which Wrap returns unchanged. The loop
      /// also ends when index reaches array.Length. For example, 4 items, index 3 and a 5-slot
      /// array fill slots 3 and 4 and skip the rest silently.
      /// </summary>
      public void CopyTo(DNSRecord[] array, int index){
         IEnumerator e = GetEnumerator();
         while (e.MoveNext() && index < array.Length) {
            array.SetValue(WrapHelper(e.Current), index++);
         }
      }

      public IEnumerator<DNSRecord> GetEnumerator(){
         return new DNSRecordEnumerator(m_List.GetEnumerator(), Wrap);
      }

      /// <summary>
      /// The return value is the stored list's index for the appended record.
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
            // Each read wraps the stored record anew, and a null slot reads as null.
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
      /// Enumerates the stored list itself and wraps each record once. It also stops quietly when
      /// the array is full.
      /// </summary>
      public void CopyTo(Array array, int index){
         IEnumerator e = m_List.GetEnumerator();
         while (e.MoveNext() && index < array.Length) {
            array.SetValue(WrapHelper(e.Current), index++);
         }
      }

      /// <summary>
      /// Wrappers pass through. Other types fail the cast with InvalidCastException.
      /// </summary>
      private static object Wrap(object o){
         if (o is DNSRecord) {
            return o;
         }
         return new DNSRecord((TlsHandshake.ResourceRecord)o);
      }

      /// <summary>
      /// A stored ResourceRecord is returned as is. Any other object is cast to DNSRecord, so a
      /// foreign type raises InvalidCastException.
      /// </summary>
      private static object Unwrap(object o){
         if (o is TlsHandshake.ResourceRecord) {
            return o;
         }
         return ((DNSRecord)o).Unwrap();
      }

      private object WrapHelper(object o){
         // Keeps null slots null. Without this check, Wrap would produce a DNSRecord around a null
         // ResourceRecord.
         if (o != null){
            return Wrap(o);
         }
         return null;
      }

      private object UnwrapHelper(object o){
         // Guards against a null argument, which Unwrap would cast and dereference, throwing
         // NullReferenceException.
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
		int ICollection<DNSRecord>.Count{ 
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
      /// Adds a clone of each item, so later changes to coll's records do not reach this list. If
      /// this list is read-only, the first Add throws and nothing is added.
      /// </summary>
      public void AddRange(DNSRecordList coll){
         foreach (DNSRecord item in coll){
            this.Add((DNSRecord)item.Clone());
         }
      }

      public void Clear(){
         if (readOnly) {
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Clear();   
      }
      void  ICollection<DNSRecord>.Clear(){
         this.Clear();   
      }
      void IList.Clear(){
         this.Clear();   
      }
      
      /// <summary>
      /// Forwarded unchanged from the stored list, whatever the read-only flag says.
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
      bool ICollection<DNSRecord>.IsReadOnly{ 
         get {
            return this.IsReadOnly;
         }
      }
      bool IList.IsReadOnly{ 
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
      void IList<DNSRecord>.RemoveAt(int index){
         this.RemoveAt(index);
      }
      void IList.RemoveAt(int index){
         this.RemoveAt(index);
      }

      public DNSRecord this[int index] {
         get {
            // A null slot gives null, and any other slot gives a fresh DNSRecord wrapper.
            return (DNSRecord)WrapHelper(m_List[index]);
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
      /// Copies into a new list: every non-null record is cloned through DNSRecord.Clone and stored
      /// unwrapped, null slots are kept, and the read-only flag is copied.
      /// </summary>
      public object Clone() {
         Common.ObjectList copy = new Common.ObjectList();
         for (int i=0; i<this.Count; i++) {
             copy.Add(this[i] == null ? null : UnwrapHelper(((DNSRecord)this[i]).Clone()));
         }
         return new DNSRecordList(copy, this.readOnly);
      }
   }

   /// <summary>
   /// Converts items from the stored list's enumerator only when Current is read. It holds no items
   /// of its own.
   /// </summary>
   public class DNSRecordEnumerator : IEnumerator<DNSRecord> {
      private IEnumerator m_Enumerator;
      private TlsHandshake.WrapDelegate Wrap;

      internal DNSRecordEnumerator(IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
         m_Enumerator = enumerator;
         Wrap = wrap;
      }

      protected object WrapHelper(object o){
         if (o != null){
            return Wrap(o);
         }
         return null;
      }

      public DNSRecord Current {
            // A new wrapper is made on each read, even for the same position.
            get { return (DNSRecord)WrapHelper(m_Enumerator.Current);      }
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
         // Releases only the reference to the inner enumerator. Any later use of this enumerator
         // dereferences null.
         m_Enumerator = null;
      }
   }
}
