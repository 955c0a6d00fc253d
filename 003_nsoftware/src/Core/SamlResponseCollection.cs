/*
 * Specializes the base object collection for responses. New lists and items come from the two
 * factory overrides. Reads go through GetResponse, which casts to ResponseCore, and through the
 * indexer, which has only a getter. CopyFrom type-checks its source before the base copy.
 */
using System.Collections;

namespace Core
{
    /// <summary>
    /// A strongly typed list of SAML responses.
    /// </summary>
    public class SamlResponseCollection
        : ObjectCollection, System.Collections.IList
    {
        public override ObjectCollection CreateInstance()
        {
            ObjectCollection collection = new SamlResponseCollection();
            return collection;
        }


        public override CloneableItem CreateItem()
        {
            // GetResponse casts stored items to ResponseCore, which is the type produced here.
            CloneableItem item = new ResponseCore();
            return item;
        }


        public ResponseCore GetResponse(int index)
        {
            SamlResponseCollection list = this;
            ResponseCore result = (ResponseCore)list.GetItem(index);
            return result;
        }


        public SamlResponseCollection()
        {
        }


        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }


        // Copies information from another list instance to the current instance.
        public override void CopyFrom(ObjectCollection source)
        {
            // Only another SamlResponseCollection passes; null and other collection types go to
            // ValueUtilities.ThrowInvalidObjectType.
            if (!((object)source is SamlResponseCollection))
                ValueUtilities.ThrowInvalidObjectType();
            base.CopyFrom(source);
        }


        /// <summary>
        /// Access individual items by their ordinal index.
        /// </summary>
        public ResponseCore this[int index]
        {
            get
            {
                SamlResponseCollection list = this;
                return list.GetResponse(index);
            }
        }
        

    }


}
