/*
 * Holds a record of two flags, a byte size and eight text fields, each text field in its own
 * TextBuffer. Both constructors start with ResetFields, so every field has a known value before
 * any setter runs, and the full constructor then fills eight of the eleven fields. Clone gives the
 * copy separate buffers, so edits to one record do not change the other.
 */
using System;
namespace CertificateTools {
  
  internal class StorageObjectInfo : System.ICloneable {
    
    private bool flagged = false;
    
    /// <summary>
    /// Unlike the other fields, enabled defaults to true, both here and in ResetFields.
    /// </summary>
    private bool enabled = true;
    
    private long sizeBytes = 0;
    
    private  TextBuffer  title = new  TextBuffer ();
    
    private  TextBuffer  container = new  TextBuffer ();
    
    private  TextBuffer  objectKey = new  TextBuffer ();
    
    private  TextBuffer  checksum = new  TextBuffer ();
    
    private  TextBuffer  location = new  TextBuffer ();
    
    private  TextBuffer  prefix = new  TextBuffer ();
    
    private  TextBuffer  versionId = new  TextBuffer ();
    
    private  TextBuffer  label = new  TextBuffer ();

    /// <summary>
    /// The field initializers already give these values, and ResetFields sets them again.
    /// </summary>
    public StorageObjectInfo() {
      this.ResetFields();
    }

    /// <summary>
    /// The arguments map in order to object key, container, size, prefix, title, location, checksum
    /// and version id. Flagged, enabled and label keep what ResetFields gave them: false, true and
    /// a cleared label.
    /// </summary>
    public StorageObjectInfo(string e, string o, long @as, string by, string ce, string dn, string @do, string id) {
      this.ResetFields();
      this.SetObjectKey(e);
      this.SetContainer(o);
      this.SetSizeBytes(@as);
      this.SetPrefix(by);
      this.SetTitle(ce);
      this.SetLocation(dn);
      this.SetChecksum(@do);
      this.SetVersionId(id);
    }

    // Reset the current object.
    public void ResetFields() {
      // ResetFields can be called on a live record to reuse it. The flags go back to false and
      // true and the size to 0, and the eight buffers are cleared rather than replaced, so the
      // same buffer objects stay in place.
      this.flagged = false;
      this.enabled = true;
      this.sizeBytes = 0;
      this.title.Clear();
      this.container.Clear();
      this.objectKey.Clear();
      this.checksum.Clear();
      this.location.Clear();
      this.prefix.Clear();
      this.versionId.Clear();
      this.label.Clear();
    }

    public bool GetFlagged() {
      return this.flagged;
    }

    public void SetFlagged(bool e) {
      this.flagged = e;
    }

    public string GetTitle() {
      return this.title.GetString();
    }

    public void SetTitle(string e) {
      this.title.Set(e);
    }

    public string GetContainer() {
      return this.container.GetString();
    }

    public void SetContainer(string e) {
      this.container.Set(e);
    }

    public bool GetEnabled() {
      return this.enabled;
    }

    public void SetEnabled(bool e) {
      this.enabled = e;
    }

    public string GetObjectKey() {
      return this.objectKey.GetString();
    }

    public void SetObjectKey(string e) {
      this.objectKey.Set(e);
    }

    public string GetChecksum() {
      return this.checksum.GetString();
    }

    public void SetChecksum(string e) {
      this.checksum.Set(e);
    }

    public string GetLocation() {
      return this.location.GetString();
    }

    public void SetLocation(string e) {
      this.location.Set(e);
    }

    public long GetSizeBytes() {
      return this.sizeBytes;
    }

    public void SetSizeBytes(long e) {
      this.sizeBytes = e;
    }

    public string GetPrefix() {
      return this.prefix.GetString();
    }

    public void SetPrefix(string e) {
      this.prefix.Set(e);
    }

    public string GetVersionId() {
      return this.versionId.GetString();
    }

    public void SetVersionId(string e) {
      this.versionId.Set(e);
    }

    public string GetLabel() {
      return this.label.GetString();
    }

    public void SetLabel(string e) {
      this.label.Set(e);
    }

    /// <summary>
    /// Copy with its own TextBuffers holding the same text as the original.
    /// </summary>
    public virtual object Clone() {
      // Make a shallow copy of the current Object
      StorageObjectInfo copy = (StorageObjectInfo)this.MemberwiseClone();
      // MemberwiseClone already copied the two flags and the size; each buffer is then replaced
      // with a new one holding the same text.
      copy.title = new  TextBuffer ();
      copy.title.Set(this.title.GetString());
      copy.container = new  TextBuffer ();
      copy.container.Set(this.container.GetString());
      copy.objectKey = new  TextBuffer ();
      copy.objectKey.Set(this.objectKey.GetString());
      copy.checksum = new  TextBuffer ();
      copy.checksum.Set(this.checksum.GetString());
      copy.location = new  TextBuffer ();
      copy.location.Set(this.location.GetString());
      copy.prefix = new  TextBuffer ();
      copy.prefix.Set(this.prefix.GetString());
      copy.versionId = new  TextBuffer ();
      copy.versionId.Set(this.versionId.GetString());
      copy.label = new  TextBuffer ();
      copy.label.Set(this.label.GetString());
      return copy;
    }
  }
}
