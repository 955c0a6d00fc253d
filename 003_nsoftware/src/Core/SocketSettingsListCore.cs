/*
 * A typed collection of Core.SocketSettingsStore items. CreateInstance yields a new empty
 * SocketSettingsListCore, and CreateItem yields a new SocketSettingsStore. Before the base copy
 * runs, CopyFrom checks that the source is a SocketSettingsListCore and otherwise calls
 * ValueUtilities.ThrowInvalidObjectType.
 */
using System.Collections;

namespace Core
{
  [ClassInfo("SocketSettingsList", "SocketSettings")]
  public class SocketSettingsListCore : ObjectCollection, IList
  {
    public override ObjectCollection CreateInstance()
    {
      ObjectCollection instance = (ObjectCollection) new SocketSettingsListCore();
      return instance;
    }

    public override CloneableItem CreateItem()
    {
      CloneableItem item = (CloneableItem) new SocketSettingsStore();
      return item;
    }

    public SocketSettingsListCore()
    {
    }

    public override void DisposeManaged()
    {
      base.DisposeManaged();
    }

    public override void CopyFrom(ObjectCollection source)
    {
      if (!(source is SocketSettingsListCore))
        ValueUtilities.ThrowInvalidObjectType();
      base.CopyFrom(source);
    }
  }
}
