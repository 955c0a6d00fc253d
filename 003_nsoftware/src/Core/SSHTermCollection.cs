/*
 * A typed object collection whose newly created items are KeyProxy objects, which is the type
 * SSHTermList converts its SSHTerm entries to.
 */
#pragma warning disable
using System.Collections;
using nsoftware.SecureBlackbox;

namespace Core {
  [ClassInfo("SSHTermList", "SSHTerm")]
  public class SSHTermCollection
    : ObjectCollection, IList {

    /// <summary>
    /// Constructs an object in a default state.
    /// </summary>
    public SSHTermCollection() {
    }

    public override ObjectCollection CreateInstance() {
      ObjectCollection result = new SSHTermCollection();
      return result;
    }

    public override CloneableItem CreateItem() {
      CloneableItem item = new KeyProxy();
      return item;
    }

    public override void DisposeManaged() {
      base.DisposeManaged();
    }

    /// <summary>
    /// Any source that is not an SSHTermCollection is rejected before the base class copies the
    /// items.
    /// </summary>
    public override void CopyFrom(ObjectCollection _spFrom) {
      if (!(_spFrom is SSHTermCollection)) ValueUtilities.ThrowInvalidObjectType();
      base.CopyFrom(_spFrom);
    }

  } // SSHTermCollection
} // Core
