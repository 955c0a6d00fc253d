/*
 * Gives the shared object collection its message-specific pieces. The factory overrides make the
 * base class produce SamlMessageCollection lists and MessageCore items. GetMessage and the indexer
 * cast stored items back to MessageCore, and CopyFrom insists on a source of this same type.
 */
using System.Collections;

namespace Core
{
    /// <summary>
    /// A strongly typed list of SAML messages.
    /// </summary>
    public class SamlMessageCollection
        : ObjectCollection, System.Collections.IList
    {
        public override ObjectCollection CreateInstance()
        {
            ObjectCollection collection = new SamlMessageCollection();
            return collection;
        }


        public override CloneableItem CreateItem()
        {
            CloneableItem item = new MessageCore();
            return item;
        }


        public MessageCore GetMessage(int index)
        {
            SamlMessageCollection list = this;
            // The cast throws InvalidCastException if the stored item is not a MessageCore; the
            // index is passed to GetItem unchanged.
            MessageCore result = (MessageCore)list.GetItem(index);
            return result;
        }


        public SamlMessageCollection()
        {
        }


        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }


        // Copies information from another list instance to the current instance.
        public override void CopyFrom(ObjectCollection source)
        {
            // A null source, or a collection of another item type, fails this test and reaches
            // ValueUtilities.ThrowInvalidObjectType.
            if (!((object)source is SamlMessageCollection))
                ValueUtilities.ThrowInvalidObjectType();
            base.CopyFrom(source);
        }


        /// <summary>
        /// Access individual items by their ordinal index.
        /// </summary>
        public MessageCore this[int index]
        {
            get
            {
                SamlMessageCollection list = this;
                return list.GetMessage(index);
            }
        }
        

    }


}
