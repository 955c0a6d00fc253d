using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{   // Start nsoftware.SecureBlackbox

[System.Runtime.InteropServices.ComVisible(false)]
public class AboutMailReaderTypeEditor : Core.TypeEditorBase 
{    // Start AboutMailReaderTypeEditor
    
	public AboutMailReaderTypeEditor()
	{
	}
}    // End of AboutMailReaderTypeEditor
    [Serializable()]
   public class SecureBlackboxMailWriterException : SecureBlackboxException
   {  // Start SecureBlackboxMailWriterException
      public SecureBlackboxMailWriterException()
      {
      }
      public SecureBlackboxMailWriterException(string msg)
          : base(msg)
      {
      }
      public SecureBlackboxMailWriterException(string msg, System.Exception e)
          : base(msg, e)
      {
      }
      // Exception wrapping
      internal SecureBlackboxMailWriterException(Core.SecureBlackboxErrorBase e) : base(e)
      {
      }
   } // SecureBlackboxMailWriterException
   public class MailWriterSupercoreInterceptEventArgs : System.EventArgs
   { // Start MailWriterSupercoreInterceptEventArgs
      /// <summary>
      /// Charset is the only member with a public setter besides the operation fields, so a handler
      /// can change the text encoding used for this event.
      /// </summary>
      internal string _charset;
      public int OpId  { get{ return _opId; } }
      internal int _opId;
      public string Id  { get{ return _id; } }
      internal string _id;
      public object Obj  { get{ return _obj; } }
      internal object _obj;
      public string Charset  { get{ return _charset; } set{ _charset = value; } }
      public MailWriterSupercoreInterceptEventArgs()
      {
      }
   } // MailWriterSupercoreInterceptEventArgs

   public class MailWriterErrorEventArgs : System.EventArgs
   { // Start MailWriterErrorEventArgs
      internal string Charset;
      public int ErrorCode  { get{ return _ErrorCode; } }
      internal int _ErrorCode;
      public string Description  { get{ return _Description; } }
      internal string _Description;
      public MailWriterErrorEventArgs()
      {
      }
   } // MailWriterErrorEventArgs

   public class MailWriterExternalSignEventArgs : System.EventArgs
   { // Start MailWriterExternalSignEventArgs
      internal string Charset;
      public string OperationId  { get{ return _OperationId; } }
      internal string _OperationId;
      public string HashAlgorithm  { get{ return _HashAlgorithm; } }
      internal string _HashAlgorithm;
      public string Pars  { get{ return _Pars; } }
      internal string _Pars;
      public string Data  { get{ return _Data; } }
      internal string _Data;
      /// <summary>
      /// This is the only value a handler returns here: the signature produced for Data under
      /// HashAlgorithm and Pars.
      /// </summary>
      public string SignedData  { get{ return _SignedData; } set{ _SignedData = value; } }
      internal string _SignedData;
      public MailWriterExternalSignEventArgs()
      {
      }
   } // MailWriterExternalSignEventArgs

   public class MailWriterNotificationEventArgs : System.EventArgs
   { // Start MailWriterNotificationEventArgs
      internal string Charset;
      public string EventID  { get{ return _EventID; } }
      internal string  _EventID;
      public string EventParam  { get{ return _EventParam; } }
      internal string _EventParam;
      public MailWriterNotificationEventArgs()
      {
      }
   } // MailWriterNotificationEventArgs

   public class MailWriterAsyncCompletedEventArgs : System.EventArgs
   { // Start MailWriterAsyncCompletedEventArgs
      public int ErrorCode  { get{ return _ErrorCode; } }
      internal int _ErrorCode;
      public string Description  { get{ return _Description; } }
      internal string _Description;
      public MailWriterAsyncCompletedEventArgs()
      {
      }
   } // MailWriterAsyncCompletedEventArgs
 } // End of nsoftware.SecureBlackbox

namespace nsoftware.SecureBlackbox
{    // Start nsoftware.SecureBlackbox

/// <summary>
/// This is a typed view over a list of ProtectedItem records. Every element is wrapped into a
/// MailAttachment on the way out and unwrapped on the way in.
/// </summary>
public sealed class MailAttachmentList : System.Collections.IList, ICloneable
{    // Start MailAttachmentList

   private System.Collections.IList m_List;
   private Core.MailAttachmentRecordList m_ListObj;
   /// <summary>
   /// readOnly is enforced only by this wrapper. The inner list is not marked read-only, so whoever
   /// holds that list can still change it.
   /// </summary>
   private bool readOnly;

   // Creates a new list and initializes it as empty.
   public MailAttachmentList()
   { // Start MailAttachmentList
      m_ListObj = new Core.MailAttachmentRecordList();
      m_List = m_ListObj;
      readOnly = false;
   } // MailAttachmentList

   // Wraps an existing, possibly non-empty list.
   internal MailAttachmentList(System.Collections.IList list, bool readOnly)
   { // Start MailAttachmentList
      // With a plain IList there is no record list behind the wrapper, and GetUnderlyingObject
      // returns null.
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
   } // MailAttachmentList

   /// <summary>
   /// The unused int only gives this overload a different signature from the IList one.
   /// </summary>
   internal MailAttachmentList(Core.MailAttachmentRecordList list, bool readOnly, int dummy)
   { // Start MailAttachmentList
      m_ListObj = list;
      m_List = (System.Collections.IList)list;
      this.readOnly = readOnly;
   } // MailAttachmentList
   
   internal object GetUnderlyingObject() { return (object)m_ListObj; }

   // Generic methods.

   // Adds a new object to the list.
   public int Add(object value) 
   { // Start Add
      if (readOnly)
         throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Elements are stored unwrapped, so the inner list only ever holds records or nulls. Null
      // passes through unchanged.
      return m_List.Add(UnwrapHelper(value));
   } // Add

    // Checks whether the list contains a given object instance.
   public bool Contains(object value) 
   { // Start Contains
      // Lookup is done on the unwrapped record, so two wrappers around the same record compare as
      // the same element.
      return m_List.Contains(UnwrapHelper(value));
   } // Contains

    // Returns the index of a given object instance in the list.
   public int IndexOf(object value) 
   { // Start IndexOf
      return m_List.IndexOf(UnwrapHelper(value));
   } // IndexOf

   // Inserts a given object instance at a specified position.
   public void Insert(int index, object value) 
   { // Start Insert
      if (readOnly)
         throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
   } // Insert

   object System.Collections.IList.this[int index] 
   { // Start IList.this
      get { return WrapHelper(m_List[index]); }
      set 
      { // Start set
         if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List[index] = UnwrapHelper(value);
      } // set
   } // IList.this

   // Removes an object instance from the list
   public void Remove(object value)
   { // Start Remove
      if (readOnly)
         throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
   } // Remove

   // Copies this list to a one-dimensional Array instance at the specified index.
   public void CopyTo(System.Array array, int index) 
   { // Start CopyTo
      System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
      // Copying stops at the end of the array instead of throwing. Elements that do not fit are
      // skipped without any error.
      while (enumerator.MoveNext() && index < array.Length)
         array.SetValue(WrapHelper(enumerator.Current), index++);
   } // CopyTo

   // Type-safe helpers.

   // Wraps an object into the corresponding wrapper object.
   static private object Wrap(object o)
   { // Start Wrap
      // Values that are already wrappers are returned as they are.
      if (o is MailAttachment)
         return o;
      else
         return new MailAttachment((Core.ProtectedItem)o);
   } // Wrap

   // Unwraps an object from the corresponding wrapper class.
   static private object Unwrap(object o)
   { // Start Unwrap
      // Records are accepted as they are, so callers may pass either form. Any other type fails
      // the cast with InvalidCastException.
      if (o is Core.ProtectedItem)
         return o;
      else
         return ((MailAttachment)o).Unwrap();
   } // Unwrap

   // Safe calls to Wrap.
   private object WrapHelper(object o)
   { // Start WrapHelper
      if (o == null)
         return null;
      return MailAttachmentList.Wrap(o);
   } // WrapHelper

   // Safe calls to Unwrap.
   private object UnwrapHelper(object o)
   { // Start UnwrapHelper
      if (o == null)
         return null;
      else
         return MailAttachmentList.Unwrap(o);
   } // UnwrapHelper

   // Getters/setters redirection
 
   // Gets the number of elements actually contained in the list.
   public int Count
   { // Start Count
          get { return m_List.Count; }
   } // Count

   // Gets a value indicating whether access to the IList object is thread-safe.
   public bool IsSynchronized
   { // Start IsSynchronized
          get { return m_List.IsSynchronized; }
   } // IsSynchronized

   // Gets an object to be used for synchronizing access to the IList object.
   public object SyncRoot
   { // Start SyncRoot
          get { return m_List.SyncRoot; }
   } // SyncRoot

   // Safe type-specific helpers

   public void AddRange(MailAttachmentList coll)
   { // Start AddRange
      // Each element is cloned before it is added, so the two lists never share attachments. A
      // read-only target throws on the first element.
      foreach (MailAttachment o in coll)
         this.Add((MailAttachment)o.Clone());
   } // AddRange

   // Removes all the elements from the list.
   public void Clear()
   { // Start Clear
      if (readOnly)
         throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
   } // Clear

   // Gets a value indicating whether the list has a fixed size.
   public bool IsFixedSize
   { // Start IsFixedSize
      get { return m_List.IsFixedSize; }
   } // IsFixedSize

   // Gets a value indicating whether the list is read-only.
   public bool IsReadOnly
   { // Start IsReadOnly
      get { return readOnly; }
   } // IsReadOnly

   // Removes an object instance from the list
   public void RemoveAt(int index)
   { // Start RemoveAt
      if (readOnly)
         throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
   } // RemoveAt

   // Gets or sets the value at the specified index.
   public MailAttachment this[int index] { 
      // The wrapper is built anew on every read, so two reads of one index can give different
      // MailAttachment instances over the same record.
      get { return (MailAttachment)WrapHelper(m_List[index]); }
      set 
      { // Start set
         if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List[index] = UnwrapHelper(value);
      } // set
   } // IndexerDecl

   // Returns the enumerator to iterate over elements of this list in a type-safe manner.
   System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() 
   { // Start GetEnumerator
      // Enumeration wraps lazily, and elements are never null-checked here, unlike WrapHelper.
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(MailAttachmentList.Wrap));
   } // GetEnumerator

   // Make a deep copy of the current instance.
   public object Clone() 
   { // Start Clone
      // The clone is backed by a plain ObjectList holding the unwrapped clones, not by a record list,
      // so GetUnderlyingObject on the clone returns null.
      Core.ObjectList list = new Core.ObjectList();
      for (int n = 0; n < this.Count; n++)
         list.Add(this[n] == null ? null : UnwrapHelper(this[n].Clone()));
      // The read-only flag carries over to the copy.
      return new MailAttachmentList((System.Collections.IList)list, readOnly);
   } // Clone
   
} // MailAttachmentList

}   // End of nsoftware.SecureBlackbox

   // Inner class that holds the list of elements and processes
   // index-based access to list elements.
namespace Core
{   // Start Core
      
/// <summary>
/// This collection creates ProtectedItem records. CreateInstance and CreateItem let the base
/// collection build fresh lists and elements of the right type.
/// </summary>
public class MailAttachmentRecordList : ObjectCollection, System.Collections.IList
{    // Start MailAttachmentRecordList
      
   // Index-based access to list elements.
   internal protected ProtectedItem GetRecordAt(int n)
   { // Start GetRecordAt
      MailAttachmentRecordList thiss = this;
     // The cast fails with InvalidCastException if some other item type was stored at this index.
     return (ProtectedItem)thiss.GetItem(n);
   } // GetRecordAt

   public override ObjectCollection CreateInstance()
   { // Start CreateInstance
      return new MailAttachmentRecordList();
} // CreateInstance

   public override CloneableItem CreateItem()
   { // Start CreateItem
      return new ProtectedItem();
   } // CreateItem
   public MailAttachmentRecordList() : base()
   {
   } // MailAttachmentRecordList
   public override void DisposeManaged()
   { // Start DisposeManaged
      base.DisposeManaged();
   } // DisposeManaged

   // Redirector returning proper object.
   [System.Runtime.CompilerServices.IndexerName("Records")]
   public ProtectedItem this[int n]
   { // Start this[]
      get { MailAttachmentRecordList thiss = this; return thiss.GetRecordAt(n); } 
   } // this[]
} // MailAttachmentRecordList

}   // End of Core

namespace nsoftware.SecureBlackbox
{       // Start nsoftware.SecureBlackbox

// Typed MailAddress list wrapper class.
public sealed class MailAddressList : System.Collections.IList, ICloneable
{     // Start MailAddressList

   private System.Collections.IList m_List;
   private Core.MailAddressRecordList m_ListObj;
   private bool readOnly;

   // Creates a new list and initializes it as empty.
   public MailAddressList()
   { // Start MailAddressList
      m_ListObj = new Core.MailAddressRecordList();
      m_List = m_ListObj;
      readOnly = false;
   } // MailAddressList

   // Wraps an existing, possibly non-empty list.
   internal MailAddressList(System.Collections.IList list, bool readOnly)
   { // Start MailAddressList
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
   } // MailAddressList

   /// <summary>
   /// The unused int only gives this overload a different signature from the IList one.
   /// </summary>
   internal MailAddressList(Core.MailAddressRecordList list, bool readOnly, int dummy)
   { // Start MailAddressList
      m_ListObj = list;
      m_List = (System.Collections.IList)list;
      this.readOnly = readOnly;
   } // MailAddressList
   
   internal object GetUnderlyingObject() { return (object)m_ListObj; }

   // Generic methods.

   // Adds a new object to the list.
   public int Add(object value) 
   { // Start Add
      if (readOnly)
         throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Addresses are stored as records, and null is stored as null.
      return m_List.Add(UnwrapHelper(value));
   } // Add

    // Checks whether the list contains a given object instance.
   public bool Contains(object value) 
   { // Start Contains
      return m_List.Contains(UnwrapHelper(value));
   } // Contains

    // Returns the index of a given object instance in the list.
   public int IndexOf(object value) 
   { // Start IndexOf
      return m_List.IndexOf(UnwrapHelper(value));
   } // IndexOf

   // Inserts a given object instance at a specified position.
   public void Insert(int index, object value) 
   { // Start Insert
      if (readOnly)
         throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
   } // Insert

   object System.Collections.IList.this[int index] 
   { // Start IList.this
      get { return WrapHelper(m_List[index]); }
      set 
      { // Start set
         if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List[index] = UnwrapHelper(value);
      } // set
   } // IList.this

   // Removes an object instance from the list
   public void Remove(object value)
   { // Start Remove
      if (readOnly)
         throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
   } // Remove

   // Copies this list to a one-dimensional Array instance at the specified index.
   public void CopyTo(System.Array array, int index) 
   { // Start CopyTo
      System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
      // Copying stops at the end of the array, and extra elements are skipped without any error.
      while (enumerator.MoveNext() && index < array.Length)
         array.SetValue(WrapHelper(enumerator.Current), index++);
   } // CopyTo

   // Type-safe helpers.

   // Wraps an object into the corresponding wrapper object.
   static private object Wrap(object o)
   { // Start Wrap
      // Existing MailAddress wrappers pass through, which is what a cloned list stores.
      if (o is MailAddress)
         return o;
      else
         return new MailAddress((Core.MailAddressRecord)o);
   } // Wrap

   // Unwraps an object from the corresponding wrapper class.
   static private object Unwrap(object o)
   { // Start Unwrap
      // Records pass through unchanged. Any other type fails the cast with InvalidCastException.
      if (o is Core.MailAddressRecord)
         return o;
      else
         return ((MailAddress)o).Unwrap();
   } // Unwrap

   // Safe calls to Wrap.
   private object WrapHelper(object o)
   { // Start WrapHelper
      if (o == null)
         return null;
      return MailAddressList.Wrap(o);
   } // WrapHelper

   // Safe calls to Unwrap.
   private object UnwrapHelper(object o)
   { // Start UnwrapHelper
      if (o == null)
         return null;
      else
         return MailAddressList.Unwrap(o);
   } // UnwrapHelper

   // *** Getters/setters redirection ***
 
   // Gets the number of elements actually contained in the list.
   public int Count
   { // Start Count
          get { return m_List.Count; }
   } // Count

   // Gets a value indicating whether access to the IList object is thread-safe.
   public bool IsSynchronized
   { // Start IsSynchronized
          get { return m_List.IsSynchronized; }
   } // IsSynchronized

   // Gets an object to be used for synchronizing access to the IList object.
   public object SyncRoot
   { // Start SyncRoot
          get { return m_List.SyncRoot; }
   } // SyncRoot

   // Safe type-specific helpers

   public void AddRange(MailAddressList coll)
   { // Start AddRange
      // Each element is cloned before it is added, so the two lists never share addresses.
      foreach (MailAddress o in coll)
         this.Add((MailAddress)o.Clone());
   } // AddRange

   // Removes all the elements from the list.
   public void Clear()
   { // Start Clear
      if (readOnly)
         throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
   } // Clear

   // Gets a value indicating whether the list has a fixed size.
   public bool IsFixedSize
   { // Start IsFixedSize
      get { return m_List.IsFixedSize; }
   } // IsFixedSize

   // Gets a value indicating whether the list is read-only.
   public bool IsReadOnly
   { // Start IsReadOnly
      get { return readOnly; }
   } // IsReadOnly

   // Removes an object instance from the list
   public void RemoveAt(int index)
   { // Start RemoveAt
      if (readOnly)
         throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
   } // RemoveAt

   // Gets or sets the value at the specified index.
   public MailAddress this[int index] { 
      get { return (MailAddress)WrapHelper(m_List[index]); }
      set 
      { // Start set
         if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List[index] = UnwrapHelper(value);
      } // set
   } // IndexerDecl

   // Returns the enumerator to iterate over elements of this list in a type-safe manner.
   System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() 
   { // Start GetEnumerator
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(MailAddressList.Wrap));
   } // GetEnumerator

   // Make a deep copy of the current instance.
   public object Clone() 
   { // Start Clone
      // The clone is backed by an ObjectList of the unwrapped clones, so GetUnderlyingObject on the
      // clone returns null.
      Core.ObjectList list = new Core.ObjectList();
      for (int n = 0; n < this.Count; n++)
         list.Add(this[n] == null ? null : UnwrapHelper(this[n].Clone()));
      return new MailAddressList((System.Collections.IList)list, readOnly);
   } // Clone
   
} // MailAddressList

}   // End of nsoftware.SecureBlackbox

   // Inner class that holds the list of elements and processes
   // index-based access to list elements.
namespace Core
{   // Start Core
      
/// <summary>
/// This collection creates MailAddressRecord records for the base collection's factory methods.
/// </summary>
public class MailAddressRecordList : ObjectCollection, System.Collections.IList
{    // Start MailAddressRecordList
      
   // Index-based access to list elements.
   internal protected MailAddressRecord GetRecordAt(int n)
   { // Start GetRecordAt
      MailAddressRecordList thiss = this;
     // The cast fails with InvalidCastException if a different item type sits at this index.
     return (MailAddressRecord)thiss.GetItem(n);
   } // GetRecordAt

   public override ObjectCollection CreateInstance()
   { // Start CreateInstance
      return new MailAddressRecordList();
} // CreateInstance

   public override CloneableItem CreateItem()
   { // Start CreateItem
      return new MailAddressRecord();
   } // CreateItem
   public MailAddressRecordList() : base()
   {
   } // MailAddressRecordList
   public override void DisposeManaged()
   { // Start DisposeManaged
      base.DisposeManaged();
   } // DisposeManaged

   // Redirector returning proper object.
   [System.Runtime.CompilerServices.IndexerName("Records")]
   public MailAddressRecord this[int n]
   { // Start this[]
      get { MailAddressRecordList thiss = this; return thiss.GetRecordAt(n); } 
   } // this[]
} // MailAddressRecordList

}   // End of Core

namespace nsoftware.SecureBlackbox
{   // MailSecurityInfo

/// <summary>
/// This is a read-only view of the signing, encryption and chain-validation results held in a
/// MailSecurityRecord. None of its properties has a setter.
/// </summary>
public class MailSecurityInfo: System.ICloneable, System.IDisposable, Core.IDesignerProperties
{    // Start MailSecurityInfo
   private Core.MailSecurityRecord obj;
   internal Core.MailSecurityRecord Unwrap() { return obj; }
   public MailSecurityInfo() : base()
   {
      obj = new Core.MailSecurityRecord();
   } // MailSecurityInfo

   internal MailSecurityInfo(Core.MailSecurityRecord obj) : base()
   {
      this.obj = obj;
   } // MailSecurityInfo

   [System.ComponentModel.DefaultValue(0)]
   public int ChainValidationDetails 
   {     // Start ChainValidationDetails
      get 
      { // Start get
         // Every getter on this wrapper turns the core error type into the public
         // SecureBlackboxException, so callers only need to catch the public type.
         try { return obj.GetChainDetails(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
    }     // End of ChainValidationDetails
    
   [System.ComponentModel.DefaultValue(ChainValidities.cvtValid)]
   public ChainValidities ChainValidationResult 
   {     // Start ChainValidationResult
      get 
      { // Start get
         // The stored integer is cast straight to the enum with no range check, so an unknown code
         // comes back as an unnamed enum value.
         try { return (ChainValidities) obj.GetChainResult(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
    }     // End of ChainValidationResult
    
   [System.ComponentModel.DefaultValue("")]
   public string ClaimedSigningTime 
   {     // Start ClaimedSigningTime
      get 
      { // Start get
         try { return obj.GetSigningTime(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
    }     // End of ClaimedSigningTime
    
   [System.ComponentModel.DefaultValue(false)]
   public bool Encrypted 
   {     // Start Encrypted
      get 
      { // Start get
         try { return obj.IsEncrypted(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
    }     // End of Encrypted
    
   [System.ComponentModel.DefaultValue("")]
   public string EncryptionAlgorithm 
   {     // Start EncryptionAlgorithm
      get 
      { // Start get
         try { return obj.GetEncryptionAlgorithm(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
    }     // End of EncryptionAlgorithm
    
   [System.ComponentModel.DefaultValue("")]
   public string HashAlgorithm 
   {     // Start HashAlgorithm
      get 
      { // Start get
         try { return obj.GetHashAlgorithm(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
    }     // End of HashAlgorithm
    
   [System.ComponentModel.DefaultValue(SignatureValidities.svtValid)]
   public SignatureValidities SignatureValidationResult 
   {     // Start SignatureValidationResult
      get 
      { // Start get
         // The stored integer is cast straight to the enum with no range check.
         try { return (SignatureValidities) obj.GetSignatureResult(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
    }     // End of SignatureValidationResult
    
   [System.ComponentModel.DefaultValue(false)]
   public bool Signed 
   {     // Start Signed
      get 
      { // Start get
         try { return obj.IsSigned(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
    }     // End of Signed
    
   [System.ComponentModel.DefaultValue("")]
   public string ValidationLog 
   {     // Start ValidationLog
      get 
      { // Start get
         try { return obj.GetValidationLog(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
    }     // End of ValidationLog
    
   public void Dispose()
   { // Start dispose
      // Disposal is idempotent: after the first call obj is null and later calls do nothing. Any
      // other member used after disposal dereferences null.
      if (obj != null)
         if (obj != null)
            ((System.IDisposable)obj).Dispose();
      obj = null;
   } // dispose

   // Make a deep copy of the current instance of MailSecurityInfo.
   public object Clone()
   { // Start Clone
      // Clone copies the underlying record through CloneObject, so the two wrappers never share
      // state.
      return new MailSecurityInfo((Core.MailSecurityRecord)obj.CloneObject());
   } // Clone

   [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
   public string[] GetDescriptiveProps()
   { // Start GetDescriptiveProps
      // When the record has no designer metadata, an empty array is returned instead of null.
      if ((object)obj is Core.IDesignerProperties)
         return ((Core.IDesignerProperties)(object)obj).GetDescriptiveProps();
      else
         return new string[]   {};
   } // GetDescriptiveProps

   [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
   public bool GetShouldSerialize()
   { // Start GetShouldSerialize
      // The result is false whenever the record does not implement the designer interface.
      return (object)obj is Core.IDesignerProperties && ((Core.IDesignerProperties)(object)obj).GetShouldSerialize();
   } // GetShouldSerialize

}   // MailSecurityInfo

}   // End of nsoftware.SecureBlackbox

namespace Core
{   // Start Core

/// <summary>
/// This holds the per-message security results. The fields are filled elsewhere through the
/// protected internal access; the public side only reads them.
/// </summary>
public class MailSecurityRecord : CloneableItem
{     // Start MailSecurityRecord
   protected internal int ChainDetailsCode;
   protected internal int ChainResultCode;
   protected internal System.DateTime SigningTimeValue;
   protected internal bool EncryptedFlag;
   protected internal string EncryptionAlgorithmName;
   protected internal string HashAlgorithmName;
   protected internal int SignatureResultCode;
   protected internal bool SignedFlag;
   protected internal string ValidationLogText;

   protected internal void Initialize()
   { // Start Initialize
      ChainDetailsCode = 0;
      // The chain result and signature result start at these fixed codes rather than at zero. The
      // public wrapper casts them to ChainValidities and SignatureValidities, so they must stay
      // within those enums.
      ChainResultCode = 3;
      // An unset signing time is the zero date. GetSigningTime formats whatever value is stored,
      // so an unsigned record still returns a formatted string.
      SigningTimeValue = ValueUtilities.ZeroDate();
      EncryptedFlag = false;
      EncryptionAlgorithmName = ValueUtilities.Empty();
      HashAlgorithmName = ValueUtilities.Empty();
      SignatureResultCode = 1;
      SignedFlag = false;
      ValidationLogText = ValueUtilities.Empty();
   } // Initialize
   
   public override void CopyFrom(CloneableItem source)
   { // Start CopyFrom
    MailSecurityRecord thiss = this;
      // A null source resets every field to the defaults set by Initialize instead of throwing.
      if (source == null)
      { // Start if
         thiss.Initialize();
         return;
      } // if
      // A source of any other record type is passed to the shared invalid-type thrower before any
      // field is touched.
      if (!((object)source is MailSecurityRecord))
         ValueUtilities.ThrowInvalidObjectType();
      base.CopyFrom(source);
      ChainDetailsCode = ((MailSecurityRecord)source).ChainDetailsCode;
      ChainResultCode = ((MailSecurityRecord)source).ChainResultCode;
      // The signing time goes through the date clone helper, while all the other fields are plain
      // value or string copies.
      SigningTimeValue = SBDateUtils.__Global.DateTimeClone(((MailSecurityRecord)source).SigningTimeValue);
      EncryptedFlag = ((MailSecurityRecord)source).EncryptedFlag;
      EncryptionAlgorithmName = ((MailSecurityRecord)source).EncryptionAlgorithmName;
      HashAlgorithmName = ((MailSecurityRecord)source).HashAlgorithmName;
      SignatureResultCode = ((MailSecurityRecord)source).SignatureResultCode;
      SignedFlag = ((MailSecurityRecord)source).SignedFlag;
      ValidationLogText = ((MailSecurityRecord)source).ValidationLogText;
   } // CopyFrom

   public override CloneableItem NewInstance()
   { // Start NewInstance
      CloneableItem tmp = new MailSecurityRecord();
      return tmp;
   } // NewInstance

   public MailSecurityRecord() : base()
   {
   MailSecurityRecord thiss = this;
      thiss.Initialize();
   } // MailSecurityRecord

   public override void DisposeManaged()
   { // Start DisposeManaged
      base.DisposeManaged();
   } // DisposeManaged

   public int GetChainDetails()
   { // Start GetChainDetails
      int tmp = this.ChainDetailsCode;
      return tmp;
   } // GetChainDetails

   public int GetChainResult()
   { // Start GetChainResult
      int tmp = this.ChainResultCode;
      return tmp;
   } // GetChainResult

   public string GetSigningTime()
   { // Start GetSigningTime
      string tmp = ValueUtilities.FormatDateTime(this.SigningTimeValue);
      return tmp;
   } // GetSigningTime

   public bool IsEncrypted()
   { // Start IsEncrypted
      bool tmp = this.EncryptedFlag;
      return tmp;
   } // IsEncrypted

   public string GetEncryptionAlgorithm()
   { // Start GetEncryptionAlgorithm
      string tmp = this.EncryptionAlgorithmName;
      return tmp;
   } // GetEncryptionAlgorithm

   public string GetHashAlgorithm()
   { // Start GetHashAlgorithm
      string tmp = this.HashAlgorithmName;
      return tmp;
   } // GetHashAlgorithm

   public int GetSignatureResult()
   { // Start GetSignatureResult
      int tmp = this.SignatureResultCode;
      return tmp;
   } // GetSignatureResult

   public bool IsSigned()
   { // Start IsSigned
      bool tmp = this.SignedFlag;
      return tmp;
   } // IsSigned

   public string GetValidationLog()
   { // Start GetValidationLog
      string tmp = this.ValidationLogText;
      return tmp;
   } // GetValidationLog
   public int ChainDetails
   { // Start ChainDetails
      get
         { MailSecurityRecord thiss = this; return thiss.GetChainDetails(); } 
   } // ChainDetails
   public int ChainResult
   { // Start ChainResult
      get
         { MailSecurityRecord thiss = this; return thiss.GetChainResult(); } 
   } // ChainResult
   public string SigningTime
   { // Start SigningTime
      get
         { MailSecurityRecord thiss = this; return thiss.GetSigningTime(); } 
   } // SigningTime
   public bool Encrypted
   { // Start Encrypted
      get
         { MailSecurityRecord thiss = this; return thiss.IsEncrypted(); } 
   } // Encrypted
   public string EncryptionAlgorithm
   { // Start EncryptionAlgorithm
      get
         { MailSecurityRecord thiss = this; return thiss.GetEncryptionAlgorithm(); } 
   } // EncryptionAlgorithm
   public string HashAlgorithm
   { // Start HashAlgorithm
      get
         { MailSecurityRecord thiss = this; return thiss.GetHashAlgorithm(); } 
   } // HashAlgorithm
   public int SignatureResult
   { // Start SignatureResult
      get
         { MailSecurityRecord thiss = this; return thiss.GetSignatureResult(); } 
   } // SignatureResult
   public bool Signed
   { // Start Signed
      get
         { MailSecurityRecord thiss = this; return thiss.IsSigned(); } 
   } // Signed
   public string ValidationLog
   { // Start ValidationLog
      get
         { MailSecurityRecord thiss = this; return thiss.GetValidationLog(); } 
   } // ValidationLog
} // MailSecurityRecord
}   // End of Core

namespace nsoftware.SecureBlackbox
{   // MailAddress

/// <summary>
/// This is a public wrapper over MailAddressRecord. Setters route through the record, so the same
/// trimming and unquoting rules apply to both.
/// </summary>
public class MailAddress: System.ICloneable, System.IDisposable, Core.IDesignerProperties
{    // Start MailAddress
   private Core.MailAddressRecord obj;
   internal Core.MailAddressRecord Unwrap() { return obj; }
   public MailAddress(string address) : base()
   {
      obj = new Core.MailAddressRecord(address);
   } // MailAddress

   public MailAddress(string displayName, string address) : base()
   {
      obj = new Core.MailAddressRecord(displayName, address);
   } // MailAddress

   /// <summary>
   /// The given record is adopted without copying, so changes made through either object are
   /// visible through the other.
   /// </summary>
   internal MailAddress(Core.MailAddressRecord obj) : base()
   {
      this.obj = obj;
   } // MailAddress

   [System.ComponentModel.DefaultValue("")]
   public string Address 
   {     // Start Address
      get 
      { // Start get
         try { return obj.GetAddress(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
      set 
      { // Start set
         // An empty or bracket-only address makes the record throw, and that error is rethrown
         // here as SecureBlackboxException.
         try { obj.SetAddress(value); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // set

    }     // End of Address
    
   [System.ComponentModel.DefaultValue("")]
   public string DisplayName 
   {     // Start DisplayName
      get 
      { // Start get
         try { return obj.GetDisplayName(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
      set 
      { // Start set
         try { obj.SetDisplayName(value); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // set

    }     // End of DisplayName
    
   [System.ComponentModel.DefaultValue("")]
   public string GroupName 
   {     // Start GroupName
      get 
      { // Start get
         try { return obj.GetGroupName(); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // get
 
      set 
      { // Start set
         try { obj.SetGroupName(value); }
         catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
      } // set

    }     // End of GroupName
    
   public void Dispose()
   { // Start dispose
      // A second call finds obj null and does nothing.
      if (obj != null)
         if (obj != null)
            ((System.IDisposable)obj).Dispose();
      obj = null;
   } // dispose

   // Make a deep copy of the current instance of MailAddress.
   public object Clone()
   { // Start Clone
      // The copy gets its own record, so editing the clone leaves the original unchanged.
      return new MailAddress((Core.MailAddressRecord)obj.CloneObject());
   } // Clone

   [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
   public string[] GetDescriptiveProps()
   { // Start GetDescriptiveProps
      if ((object)obj is Core.IDesignerProperties)
         return ((Core.IDesignerProperties)(object)obj).GetDescriptiveProps();
      else
         return new string[]   {};
   } // GetDescriptiveProps

   [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
   public bool GetShouldSerialize()
   { // Start GetShouldSerialize
      return (object)obj is Core.IDesignerProperties && ((Core.IDesignerProperties)(object)obj).GetShouldSerialize();
   } // GetShouldSerialize

}   // MailAddress

}   // End of nsoftware.SecureBlackbox

namespace Core
{   // Start Core

public class MailAddressRecord : CloneableItem
{     // Start MailAddressRecord
   protected internal string AddressValue;
   protected internal string DisplayNameValue;
   protected internal string GroupNameValue;
   
   protected internal void Initialize()
   { // Start Initialize
      AddressValue = ValueUtilities.Empty();
      DisplayNameValue = ValueUtilities.Empty();
      GroupNameValue = ValueUtilities.Empty();
   } // Initialize

   public override void CopyFrom(CloneableItem source)
   { // Start CopyFrom
    MailAddressRecord thiss = this;
      // A null source resets this record to its initial empty state instead of throwing.
      if (source == null)
      { // Start if
         thiss.Initialize();
         return;
      } // if
      if (!((object)source is MailAddressRecord))
         ValueUtilities.ThrowInvalidObjectType();
      // Only the three strings are copied here; the base CopyFrom is not called. The values are
      // shared by reference, which is harmless because .NET strings are immutable.
      AddressValue = ((MailAddressRecord)source).AddressValue;
      DisplayNameValue = ((MailAddressRecord)source).DisplayNameValue;
      GroupNameValue = ((MailAddressRecord)source).GroupNameValue;
   } // CopyFrom

   public override CloneableItem NewInstance()
   { // Start NewInstance
      CloneableItem tmp = new MailAddressRecord();
      return tmp;
   } // NewInstance

   public MailAddressRecord() : base()
   {
   MailAddressRecord thiss = this;
      thiss.Initialize();
   } // MailAddressRecord

   public MailAddressRecord(string address) : base()
   {
   MailAddressRecord thiss = this;
      thiss.Initialize();
   // The constructor trims, strips angle brackets, then trims again, but unlike SetAddress it
   // never rejects an empty result. A record built from an empty or whitespace-only string
   // therefore keeps an empty address.
   AddressValue = SBStrUtils.__Global.StringTrim(CommonHelpers.UnwrapAngleBrackets(SBStrUtils.__Global.StringTrim(address)));
   } // MailAddressRecord
   
   public MailAddressRecord(string displayName, string address) : base()
   {
   MailAddressRecord thiss = this;
      thiss.Initialize();
   // The display name gets the same trim, transform, trim sequence, but with unquoting instead of
   // bracket removal, so an outer pair of quotes is dropped. An empty or null display name is
   // accepted.
   DisplayNameValue = SBStrUtils.__Global.StringTrim(CommonHelpers.UnquoteString(SBStrUtils.__Global.StringTrim(displayName)));
   AddressValue = SBStrUtils.__Global.StringTrim(CommonHelpers.UnwrapAngleBrackets(SBStrUtils.__Global.StringTrim(address)));
   } // MailAddressRecord

   public override void DisposeManaged()
   { // Start DisposeManaged
   // The fields are reset to empty before the base disposal runs, so a disposed record reads back
   // as empty strings rather than keeping its old values.
   MailAddressRecord thiss = this;
      thiss.Initialize();
      base.DisposeManaged();
   } // DisposeManaged
   
   public bool IsComplete()
   { // Start IsComplete
      // The result is true only when both the address and the display name are null or empty.
      bool tmp = ValueUtilities.IsNullOrEmptyString(AddressValue) && ValueUtilities.IsNullOrEmptyString(DisplayNameValue);
      return tmp;
   } // IsComplete

   public string GetAddress()
   { // Start GetAddress
      string tmp = this.AddressValue;
      return tmp;
   } // GetAddress

   public string GetDisplayName()
   { // Start GetDisplayName
      string tmp = this.DisplayNameValue;
      return tmp;
   } // GetDisplayName

   public string GetGroupName()
   { // Start GetGroupName
      string tmp = this.GroupNameValue;
      return tmp;
   } // GetGroupName

   public void SetAddress(string address)
   { // Start SetAddress
      string temp = SBStrUtils.__Global.StringTrim(CommonHelpers.UnwrapAngleBrackets(SBStrUtils.__Global.StringTrim(address)));
      // The check runs on the normalised value, so null, "", "   " and "<>" are all rejected.
      // AddressValue is left unchanged when the call throws.
      if (ValueUtilities.IsNullOrEmptyString(temp))
         ValueUtilities.ThrowWithCode(1048577, "A mail address is required");
      AddressValue = temp;
   } // SetAddress

   public void SetDisplayName(string displayName)
   { // Start SetDisplayName
      DisplayNameValue = SBStrUtils.__Global.StringTrim(CommonHelpers.UnquoteString(SBStrUtils.__Global.StringTrim(displayName)));
   } // SetDisplayName

   public void SetGroupName(string groupName)
   { // Start SetGroupName
      // Group names are normalised exactly like display names and may likewise be empty.
      GroupNameValue = SBStrUtils.__Global.StringTrim(CommonHelpers.UnquoteString(SBStrUtils.__Global.StringTrim(groupName)));
   } // SetGroupName
   public string Address
   { // Start Address
     get
         { MailAddressRecord thiss = this; return thiss.GetAddress(); } 
      set
         { MailAddressRecord thiss = this; thiss.SetAddress(value); } 
   } // Address
   public string DisplayName
   { // Start DisplayName
     get
         { MailAddressRecord thiss = this; return thiss.GetDisplayName(); } 
      set
         { MailAddressRecord thiss = this; thiss.SetDisplayName(value); } 
   } // DisplayName
   public string GroupName
   { // Start GroupName
     get
         { MailAddressRecord thiss = this; return thiss.GetGroupName(); } 
      set
         { MailAddressRecord thiss = this; thiss.SetGroupName(value); } 
   } // GroupName
} // MailAddressRecord
}   // End of Core
