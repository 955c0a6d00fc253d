/*
 * Holds one content-type mapping: an override flag, a path and a content type. The constructor
 * fills them from a DVk element and its DVO attributes, the get_/set_ pairs read and write them,
 * and copy duplicates all three fields.
 */
using System;

using ipz220c;

namespace ipz220c{
  internal sealed class DVJ {

    public bool isOverride;

    public string path;

    public string contentType;

    //Methods
    public DVJ() {
    }

    public DVJ(DVk resource) {

      // Only a DVk whose k() is exactly Override sets the flag; any other value leaves it false.
      if (resource.k().Equals("Override")) {
        isOverride = true;
      }
      for (int i = 0; i < resource.a.Count; i++) {
        DVO map = (DVO)resource.a[i];

        // Extension and PartName both feed path, so when both occur the later attribute in
        // resource.a wins.
        if (map.i.Equals("Extension") || map.i.Equals("PartName")) {
          path = map.d();
        }
        else if (map.i.Equals("ContentType")) {
          contentType = map.d();
        }
      }
    }

    public bool get_Override() {
      return isOverride;
    }

    public void set_Override(bool bOverride) {
      isOverride = bOverride;
    }

    public string get_Path() {
      return path;
    }

    public void set_Path(string sPath) {
      path = sPath;
    }

    public string get_ContentType() {
      return contentType;
    }
    public void set_ContentType(string sContentType) {
      contentType = sContentType;
    }

    public object copy() {
      DVJ copyOfContentType = new DVJ();
      copyOfContentType.set_Override(isOverride);
      copyOfContentType.set_Path(path);
      copyOfContentType.set_ContentType(contentType);

      return copyOfContentType;
    }
  }
}
