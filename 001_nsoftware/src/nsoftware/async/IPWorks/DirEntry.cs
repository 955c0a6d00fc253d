/*
 * Exposes one CertificateTools.ResourceInfo as directory-entry properties. Each getter makes a
 * single call on the wrapped object and turns TlsHandshake.MailException into IPWorksException.
 * The internal constructor adopts the object without copying, and Unwrap returns that same
 * instance for DirEntryList to store.
 */
using System;
using System.ComponentModel;
namespace nsoftware.@async.IPWorks {
   /// <summary>
   /// Wrapper over CertificateTools.ResourceInfo for one directory entry. The getters rethrow
   /// TlsHandshake.MailException as IPWorksException, so callers only ever see the library's
   /// exception.
   /// </summary>
   public class DirEntry : ICloneable, IDisposable, TlsHandshake.IDescriptor
   {
      /// <summary>
      /// Set by either constructor and cleared by Dispose. Every property reads through it.
      /// </summary>
      private CertificateTools.ResourceInfo obj;

      public DirEntry() {
         obj = new CertificateTools.ResourceInfo();
      }

      internal DirEntry(CertificateTools.ResourceInfo obj) {
         this.obj = obj;
      }

      internal CertificateTools.ResourceInfo Unwrap() {
         return obj;
      }

            /// <summary> Directory entry info line. </summary>
      [DefaultValue("")]
      public string Entry {
         get {
      try {
            // The value is obj.GetPath(). FileName and FileTime below likewise return what
            // GetContentType and GetETag report.
            return obj.GetPath();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> File name or path. </summary>
      [DefaultValue("")]
      public string FileName {
         get {
      try {
            return obj.GetContentType();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> File size. </summary>
      [DefaultValue(0)]
      public long FileSize {
         get {
      try {
            // Kept as long so sizes beyond the int range pass through without truncation.
            return obj.GetLength();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> File time. </summary>
      [DefaultValue("")]
      public string FileTime {
         get {
      try {
            return obj.GetETag();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }
            /// <summary> True if the entry is a directory. </summary>
      [DefaultValue(false)]
      public bool IsDir {
         get {
      try {
            // The value is obj.GetIsCollection().
            return obj.GetIsCollection();
         }catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e);
         }
            }
      }

      public void Dispose() {
         // The inner object is disposed only if it implements IDisposable at run time. The field
         // is then cleared, so a repeated Dispose does nothing.
         if (obj != null && (object)obj is IDisposable) {
            ((IDisposable)(object)obj).Dispose();
         }
         obj = null;
      }
      public object Clone() {
         // Wraps a clone of the inner object, so the two entries do not share state. It throws
         // NullReferenceException after Dispose.
         return new DirEntry((CertificateTools.ResourceInfo)obj.Clone());
      }

      [EditorBrowsable(EditorBrowsableState.Advanced)]    
      public string[] GetDescriptiveProps(){
         // Forwards to the inner object when it implements IDescriptor. Otherwise it returns an
         // empty array, not null.
         if ((object)obj is TlsHandshake.IDescriptor) {
            return  ((TlsHandshake.IDescriptor)(object)obj).GetDescriptiveProps();
         }
         return new string[0];
      }

      [EditorBrowsable(EditorBrowsableState.Advanced)]    
      public bool GetShouldSerialize(){
         if ((object)obj is TlsHandshake.IDescriptor) {
            // Returns false when the inner object is not an IDescriptor.
            return ((TlsHandshake.IDescriptor)(object)obj).GetShouldSerialize();
         }
         return false;
      }
   }
}
