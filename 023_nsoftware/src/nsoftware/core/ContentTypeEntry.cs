/*
 * Holds one content-type mapping (key, content type and override flag), filled from a parsed
 * element's attributes or through the setters.
 */
namespace nsoftware.core {
  using System;
  using System.Security.Principal;
  using nsoftware.RalnoLor;
  class ContentTypeEntry{
    public bool isOverride = false;
    public string key;
    public string contentType;
    public ContentTypeEntry() : base() {}
    public ContentTypeEntry(ipz82ct element) : base() {
      // Only an element whose g() equals "Override" sets the flag; any other element leaves it
      // false.
      if (element.g().Equals("Override")) {
        isOverride = true;
      }
      for(int i = 0; i < element.hw.a(); i++) {
        ipz82az attribute = (ipz82az) element.hw.c(i);
        // Extension and PartName both set the key, so if both appear the later attribute wins;
        // other attributes are ignored, and unmatched fields stay null.
        if ((attribute.hm.Equals("Extension")) || (attribute.hm.Equals("PartName"))) {
          key = attribute.a();
        }
        else if (attribute.hm.Equals("ContentType")) {
          contentType = attribute.a();
        }
      }
    }
    public bool IsOverride() {
      return isOverride;
    }
    public void SetOverride(bool value) {
      isOverride = value;
    }
    public string GetKey() {
      return key;
    }
    public void SetKey(string value) {
      key = value;
    }
    public string GetContentType() {
      return contentType;
    }
    public void SetContentType(string value) {
      contentType = value;
    }
    public object Clone() {
      // Uses the parameterless constructor, so nothing is parsed; the setters then copy all three
      // fields.
      ContentTypeEntry copy = new ContentTypeEntry();
      copy.SetOverride(isOverride);
      copy.SetKey(key);
      copy.SetContentType(contentType);
      return copy;
    }
  }
}
