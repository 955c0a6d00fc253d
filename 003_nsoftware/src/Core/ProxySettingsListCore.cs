/*
 * A typed collection of Core.ProxyOptions items. CreateInstance gives a new empty
 * ProxySettingsListCore, and CreateItem gives a new ProxyOptions. CopyFrom accepts only another
 * ProxySettingsListCore, calling ValueUtilities.ThrowInvalidObjectType for any other source, and
 * then defers to the base copy.
 */
using System.Collections;

namespace Core
{
  [ClassInfo("ProxySettingsList", "ProxySettings")]
  public class ProxySettingsListCore : ObjectCollection, IList
  {
    public override ObjectCollection CreateInstance()
    {
      ObjectCollection instance = (ObjectCollection) new ProxySettingsListCore();
      return instance;
    }

    public override CloneableItem CreateItem()
    {
      CloneableItem item = (CloneableItem) new ProxyOptions();
      return item;
    }

    public ProxySettingsListCore()
    {
    }

    public override void DisposeManaged()
    {
      base.DisposeManaged();
    }

    public override void CopyFrom(ObjectCollection source)
    {
      if (!(source is ProxySettingsListCore))
        ValueUtilities.ThrowInvalidObjectType();
      base.CopyFrom(source);
    }
  }
}
