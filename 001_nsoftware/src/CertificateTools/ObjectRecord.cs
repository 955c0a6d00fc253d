/*
 * Holds a record made of a status code, a content length and five text fields (etag, name, path,
 * owner, content type), each text field in its own TextBuffer. It offers plain get/set accessors
 * and a Clone that keeps the copies independent.
 */
using System;
namespace CertificateTools {
  
  internal class ObjectRecord : System.ICloneable {
    
    /// <summary>
    /// Both numeric fields start at 0 and keep that value when the parameterless constructor is
    /// used.
    /// </summary>
    private int statusCode = 0;
    
    private long contentLength = 0;
    
    private  TextBuffer  etag = new  TextBuffer ();
    
    private  TextBuffer  name = new  TextBuffer ();
    
    private  TextBuffer  path = new  TextBuffer ();
    
    private  TextBuffer  owner = new  TextBuffer ();
    
    private  TextBuffer  contentType = new  TextBuffer ();

    public ObjectRecord() {
    }

    /// <summary>
    /// The argument order differs from the field order: status code, name, path, content length,
    /// etag, content type, owner. For example, ObjectRecord(200, n, p, 5, t, c, w) sets the owner
    /// to w.
    /// </summary>
    public ObjectRecord(int e, string o, string @as, long by, string ce, string dn, string @do) {
      this.statusCode = e;
      this.name.Set(o);
      this.path.Set(@as);
      this.contentLength = by;
      this.etag.Set(ce);
      this.contentType.Set(dn);
      this.owner.Set(@do);
    }

    public string GetEtag() {
      return this.etag.GetString();
    }

    public string GetName() {
      return this.name.GetString();
    }

    public string GetPath() {
      return this.path.GetString();
    }

    public string GetOwner() {
      return this.owner.GetString();
    }

    public string GetContentType() {
      return this.contentType.GetString();
    }

    public int GetStatusCode() {
      return this.statusCode;
    }

    public long GetContentLength() {
      return this.contentLength;
    }

    public void SetEtag(string e) {
      this.etag.Set(e);
    }

    public void SetName(string e) {
      this.name.Set(e);
    }

    public void SetPath(string e) {
      this.path.Set(e);
    }

    public void SetOwner(string e) {
      this.owner.Set(e);
    }

    public void SetContentType(string e) {
      this.contentType.Set(e);
    }

    public void SetStatusCode(int e) {
      this.statusCode = e;
    }

    public void SetContentLength(long e) {
      this.contentLength = e;
    }

    /// <summary>
    /// Copy with its own TextBuffers holding the same text as the original.
    /// </summary>
    public object Clone() {
      // Make a shallow copy of the current Object
      ObjectRecord copy = (ObjectRecord)this.MemberwiseClone();
      // MemberwiseClone already copied the two numeric fields, so only the five buffers need
      // replacing; otherwise the shallow copy would share them with the original.
      copy.etag = new  TextBuffer ();
      copy.etag.Set(this.etag.GetString());
      copy.name = new  TextBuffer ();
      copy.name.Set(this.name.GetString());
      copy.path = new  TextBuffer ();
      copy.path.Set(this.path.GetString());
      copy.owner = new  TextBuffer ();
      copy.owner.Set(this.owner.GetString());
      copy.contentType = new  TextBuffer ();
      copy.contentType.Set(this.contentType.GetString());
      return copy;
    }
  }
}
