/*
 * Holds signature configuration entries as a list. ItemAt casts stored items to
 * XadesSignatureConfig, and CopyFrom checks that the source is an ItemList before copying.
 */
using System.Collections;

namespace Core
{
    public class ItemList : ConfigEntryList, IList
    {
        public ItemList()
        {
        }

        public XadesSignatureConfig ItemAt(int index)
        {
            ItemList list = this;
            // An entry of any other type makes this cast throw InvalidCastException.
            XadesSignatureConfig item = (XadesSignatureConfig)list.GetItem(index);
            return item;
        }

        public override void CopyFrom(ObjectCollection source)
        {
            if (source is ItemList == false)
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
        }
    }
}
