using System;
namespace CertificateTools {
  
  // A name/value pair of metadata.
  internal class MetadataHeader : System.ICloneable {
    
    private  TextBuffer  name = new  TextBuffer ();
    
    private  TextBuffer  value = new  TextBuffer ();

    public MetadataHeader() {
    }

    public MetadataHeader(string e, string o) {
      this.SetHeaderName(e);
      this.SetHeaderValue(o);
    }

    public string GetHeaderName() {
      return this.name.GetString();
    }

    // An "x-amz-meta-" or "x-goog-meta-" prefix is removed when the name is set.
    public void SetHeaderName(string e) {
      this.name.Set(e);
      // Only one prefix is stripped; 11 and 12 are the prefix lengths, e.g. "x-amz-meta-color"
      // becomes "color".
      if (this.name.StartsWith("x-amz-meta-")) {
        this.name.RemoveStart(11);
        return;
      }
      if (this.name.StartsWith("x-goog-meta-")) {
        this.name.RemoveStart(12);
      }
    }

    public string GetHeaderValue() {
      return this.value.GetString();
    }

    public void SetHeaderValue(string e) {
      this.value.Set(e);
    }

    /// <summary>
    /// The clone gets TextBuffers of its own, so a Set on either leaves the other unchanged.
    /// </summary>
    public virtual object Clone() {
      MetadataHeader copy = (MetadataHeader)this.MemberwiseClone();
      copy.name = new TextBuffer();
      copy.name.Set(this.name.GetString());
      copy.value = new TextBuffer();
      copy.value.Set(this.value.GetString());
      return copy;
    }
  }
}
