/*
 * Keeps NamespaceEntry items in an ObjectCollection. The base class calls the factory overrides to
 * build new collections and items of the right types. The typed getter and the indexer cast stored
 * items back to NamespaceEntry. CopyFrom accepts only another NamespaceCollection.
 */
using System.Runtime.CompilerServices;

namespace Core{
[ClassInfoAttribute("XMLNamespaceList", "XMLNamespace")]
public class NamespaceCollection : ObjectCollection, System.Collections.IList
{
    public override ObjectCollection CreateInstance()
    {
        ObjectCollection Result = new NamespaceCollection();
        return Result;
    }

    public override CloneableItem CreateItem()
    {
        CloneableItem Result = new NamespaceEntry();
        return Result;
    }

    public NamespaceEntry GetNamespace(int index)
    {
        NamespaceCollection collection = this;
        NamespaceEntry entry = (NamespaceEntry)(collection.GetItem(index));
        return entry;
    }

    public NamespaceCollection() : base()
    {
    }

    public override void DisposeManaged()
    {
        base.DisposeManaged();
    }

    /// <summary>
    /// Any other collection type is rejected before the base copy runs, so items of other types
    /// never enter this collection.
    /// </summary>
    public override void CopyFrom(ObjectCollection source)
    {
        if (!(source is NamespaceCollection))
        {
            ValueUtilities.ThrowInvalidObjectType();
        }

        base.CopyFrom(source);
    }

    /// <summary>
    /// The indexer is read-only, delegates to GetNamespace and is exposed under the name
    /// Namespaces.
    /// </summary>
    [IndexerName("Namespaces")]
    public NamespaceEntry this[int index]
    {
        get
        {
            NamespaceCollection collection = this;
            return collection.GetNamespace(index);
        }
    }

}
}
