/*
 * A typed collection of SshKey items on top of ObjectCollection: the two factory overrides return
 * a fresh SSHKeyList2 and a fresh SshKey, and GetKeyAt and the indexer both cast the stored item
 * back to SshKey.
 */
using Core;

namespace Core {
[ClassInfo("SSHKeyList", "SSHKey")]
public class SSHKeyList2 : ObjectCollection, System.Collections.IList
{
    public override ObjectCollection CreateInstance()
    {
        ObjectCollection result;
        result = new SSHKeyList2();
        return result;
    }

    public override CloneableItem CreateItem()
    {
        CloneableItem result;
        result = new SshKey();
        return result;
    }

    public SshKey GetKeyAt(int index)
    {
        SSHKeyList2 list = this;
        SshKey result;
        result = (SshKey)list.GetItem(index);
        return result;
    }

    public SSHKeyList2()
    {
    }
    public override void DisposeManaged()
    {
        base.DisposeManaged();
    }

    public  override void  CopyFrom( ObjectCollection source )
    {
        // Only another SSHKeyList2 gets through; any other ObjectCollection, or null (for which
        // the is test is false), goes to ThrowInvalidObjectType before the base copy runs.
        if (!(source is SSHKeyList2)) 
            ValueUtilities.ThrowInvalidObjectType();
        base.CopyFrom(source);
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public SshKey this[int index] 
    {
        get { 
    		SSHKeyList2 list = this; 
    		return list.GetKeyAt(index); 
    	}
    }
}

}
