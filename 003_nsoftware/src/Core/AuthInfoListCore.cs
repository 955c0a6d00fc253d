/*
 * A typed collection of Core.AuthInfoData items. CreateInstance returns a new empty
 * AuthInfoListCore, and CreateItem returns a new AuthInfoData. CopyFrom calls
 * ValueUtilities.ThrowInvalidObjectType unless the source is also an AuthInfoListCore, then hands
 * the copy to the base class.
 */
using System.Collections;

namespace Core
{
  [ClassInfo("AuthInfoList", "AuthInfo")]
  public class AuthInfoListCore : ObjectCollection, IList
  {
    public override ObjectCollection CreateInstance()
    {
      ObjectCollection instance = (ObjectCollection) new AuthInfoListCore();
      return instance;
    }

    public override CloneableItem CreateItem()
    {
      CloneableItem item = (CloneableItem) new AuthInfoData();
      return item;
    }

    public AuthInfoListCore()
    {
    }

    public override void DisposeManaged()
    {
      base.DisposeManaged();
    }

    public override void CopyFrom(ObjectCollection source)
    {
      if (!(source is AuthInfoListCore))
        ValueUtilities.ThrowInvalidObjectType();
      base.CopyFrom(source);
    }
  }
}
