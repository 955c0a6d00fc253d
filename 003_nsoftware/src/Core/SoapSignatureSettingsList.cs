/*
 * Collection of SoapSignatureSettings built on ItemList. The two factory overrides let the base
 * create lists and items of these concrete types, and the typed accessor and indexer cast what
 * GetItem returns.
 */
namespace Core {
  using System.Runtime.CompilerServices;



  [ClassInfoAttribute("SOAPSignatureList", "SOAPSignature")]
  public class SoapSignatureSettingsList : ItemList, System.Collections.IList {
    
    public override ObjectCollection CreateInstance() {
      ObjectCollection instance = new SoapSignatureSettingsList();
      return instance;
    }

    public override CloneableItem CreateItem() {
      CloneableItem item = new SoapSignatureSettings();
      return item;
    }
  
    public SoapSignatureSettings GetSettingsAt(int index) {
      SoapSignatureSettingsList self = this;
      SoapSignatureSettings settings = (SoapSignatureSettings) self.GetItem(index);
      return settings;
    }

    public SoapSignatureSettingsList() {
    }

    public override void DisposeManaged() {
      base.DisposeManaged();
    }

    public override void CopyFrom(ObjectCollection source) {
      // Only another SoapSignatureSettingsList is accepted, and the check runs before the base
      // copies any items.
      if (!(source is SoapSignatureSettingsList)) {
        ValueUtilities.ThrowInvalidObjectType();
      }
      base.CopyFrom(source);
    }
    /// <summary>
    /// IndexerName sets the name this indexer is exposed under to other .NET languages; it offers
    /// only a getter.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("SettingsItem")]
    public SoapSignatureSettings this[int index] {
      get {
        SoapSignatureSettingsList self = this;
        return self.GetSettingsAt(index);
      }
    }
  }
}
