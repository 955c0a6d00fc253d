/*
 * Adapts the base object collection to name ID mapping requests. CreateInstance and CreateItem
 * tell the base class what to build when it needs a new list or a new item.
 * GetNameIdMappingRequest and the getter-only indexer return stored items as
 * NameIdMappingRequestCore. CopyFrom accepts only a source of this same collection type before the
 * base class copies it.
 */
using System.Collections;

namespace Core
{
    /// <summary>
    /// A strongly typed list of SAML name ID mapping requests.
    /// </summary>
    public class SamlNameIdMappingRequestCollection
        : ObjectCollection, System.Collections.IList
    {
        public override ObjectCollection CreateInstance()
        {
            ObjectCollection collection = new SamlNameIdMappingRequestCollection();
            return collection;
        }


        public override CloneableItem CreateItem()
        {
            CloneableItem item = new NameIdMappingRequestCore();
            return item;
        }


        public NameIdMappingRequestCore GetNameIdMappingRequest(int index)
        {
            SamlNameIdMappingRequestCollection list = this;
            // Items are cast, not converted, so a stored item of another type makes this throw
            // InvalidCastException.
            NameIdMappingRequestCore result = (NameIdMappingRequestCore)list.GetItem(index);
            return result;
        }


        public SamlNameIdMappingRequestCollection()
        {
        }


        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }


        // Copies information from another list instance to the current instance.
        public override void CopyFrom(ObjectCollection source)
        {
            // This check runs before base.CopyFrom, so a mismatched or null source is handed to
            // ValueUtilities.ThrowInvalidObjectType first.
            if (!((object)source is SamlNameIdMappingRequestCollection))
                ValueUtilities.ThrowInvalidObjectType();
            base.CopyFrom(source);
        }


        /// <summary>
        /// Access individual items by their ordinal index.
        /// </summary>
        public NameIdMappingRequestCore this[int index]
        {
            get
            {
                SamlNameIdMappingRequestCollection list = this;
                return list.GetNameIdMappingRequest(index);
            }
        }
        

    }


}
