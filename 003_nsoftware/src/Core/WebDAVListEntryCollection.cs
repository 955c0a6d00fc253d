/*
 * A typed object collection whose newly created items are WebDavEntryData objects, which is the
 * type WebDAVListEntryList converts its WebDAVListEntry entries to.
 */
#pragma warning disable
using System.Collections;
using nsoftware.SecureBlackbox;

namespace Core {
  [ClassInfo("WebDAVListEntryList", "WebDAVListEntry")]
  public class WebDAVListEntryCollection
    : ObjectCollection, IList {

    /// <summary>
    /// Constructs an object in a default state.
    /// </summary>
    public WebDAVListEntryCollection() {
    }

    public override ObjectCollection CreateInstance() {
      ObjectCollection _result = new WebDAVListEntryCollection();
      return _result;
    }

    public override CloneableItem CreateItem() {
      CloneableItem _before = new WebDavEntryData();
      return (_before);
    }

    public override void DisposeManaged() {
      base.DisposeManaged();
    }

    /// <summary>
    /// The type is checked first, so the base class only ever copies from another
    /// WebDAVListEntryCollection.
    /// </summary>
    public override void CopyFrom(ObjectCollection _spFrom) {
      if (!(_spFrom is WebDAVListEntryCollection)) ValueUtilities.ThrowInvalidObjectType();
      base.CopyFrom(_spFrom);
    }

  } // WebDAVListEntryCollection
} // Core
