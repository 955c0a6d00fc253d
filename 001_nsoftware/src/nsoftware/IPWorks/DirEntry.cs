/*
 * Presents a ResourceInfo as a read-only set of directory-entry properties, each getter turning a
 * NativeException into an IPWorksException. DirEntryList stores the ResourceInfo returned by
 * Unwrap and builds a DirEntry around stored items on each read.
 */
using System;
using System.ComponentModel;
using CertificateTools;

namespace nsoftware.IPWorks {
   [TypeConverter(typeof(ExpandableObjectConverter))]
   public class DirEntry : System.ICloneable, System.IDisposable, IDescriptiveProps{
      private ResourceInfo obj;

      public DirEntry() {
         obj = new ResourceInfo();         
      }

      /// <summary>
      /// Keeps the given ResourceInfo by reference, so a wrapper created by a list shares the
      /// stored object. Disposing such a wrapper disposes the item held in the list, provided that
      /// object is IDisposable.
      /// </summary>
      internal DirEntry(ResourceInfo obj){
         this.obj = obj;
      }

      internal ResourceInfo Unwrap() {
         return obj;
      }

      #region Public Properties
      [DefaultValue("")]
      public string Entry {
         get { try { return obj.GetPath(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
      }
        
      [DefaultValue("")]
      public string FileName {
         // The value comes from the ResourceInfo's GetContentType.
         get { try { return obj.GetContentType(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
      }
        
      [DefaultValue(0)]
      public long FileSize {
         get { try { return obj.GetLength(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
      }
        
      [DefaultValue("")]
      public string FileTime {
         // The value comes from the ResourceInfo's GetETag.
         get { try { return obj.GetETag(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
      }
        
      [DefaultValue(false)]
      public bool IsDir {
         get { try { return obj.GetIsCollection(); } catch (NativeException ex) { throw new IPWorksException(ex); } }
      }
        
      #endregion


      #region IDispose
      public void Dispose() {
         if (this.obj != null && this.obj is System.IDisposable) {
            ((System.IDisposable)this.obj).Dispose();
         }
         // After this, Unwrap returns null and every property getter throws
         // NullReferenceException.
         this.obj = null;
      }
      #endregion

      #region ICloneable Members    
      public object Clone() {	    
         // The copy wraps a Clone of the ResourceInfo rather than sharing it.
         return new DirEntry((ResourceInfo)this.obj.Clone());
      }
      #endregion

      #region IDescriptiveProps Members

      [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps() {
         // Returns an empty array when the wrapped object does not implement IDescriptiveProps.
         if (this.obj is IDescriptiveProps) {
            return ((IDescriptiveProps)this.obj).GetDescriptiveProps();
         }
         return new string[0];
      }

      [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
      public bool GetShouldSerialize() {
         return this.obj is IDescriptiveProps && ((IDescriptiveProps)this.obj).GetShouldSerialize();
      }
      #endregion
   }
}
