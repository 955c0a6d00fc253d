/*
 * A typed collection of Core.TlsSettingsData items. CreateInstance makes a new empty
 * TLSSettingsListCore, and CreateItem makes a new TlsSettingsData. CopyFrom passes only a
 * TLSSettingsListCore source on to the base copy; any other source first calls
 * ValueUtilities.ThrowInvalidObjectType.
 */
using System.Collections;

namespace Core
{
  [ClassInfo("TLSSettingsList", "TLSSettings")]
  public class TLSSettingsListCore : ObjectCollection, IList
  {
    public override ObjectCollection CreateInstance()
    {
      ObjectCollection instance = (ObjectCollection) new TLSSettingsListCore();
      return instance;
    }

    public override CloneableItem CreateItem()
    {
      CloneableItem item = (CloneableItem) new TlsSettingsData();
      return item;
    }

    public TLSSettingsListCore()
    {
    }

    public override void DisposeManaged()
    {
      base.DisposeManaged();
    }

    public override void CopyFrom(ObjectCollection source)
    {
      if (!(source is TLSSettingsListCore))
        ValueUtilities.ThrowInvalidObjectType();
      base.CopyFrom(source);
    }
  }
}
