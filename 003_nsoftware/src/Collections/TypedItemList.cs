/*
 * Specializes the owned item list so its factory overrides produce TypedItemList and TypedItem
 * instances, and adds a read-only indexer that returns stored items as TypedItem.
 */
using System.Collections;

namespace Collections
{
    public class TypedItemList :  OwnedItemList,  System.Collections.IList {
        public override OwnedItemList CreateEmpty() {return new TypedItemList();}
        public override CryptoKeyBase CreateItem() {return new TypedItem();}
        public   TypedItemList() : base() {}
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        [System.Runtime.CompilerServices.IndexerName("TypedItems")]
        public TypedItem this[int index] {
            get {return GetTypedItem(index);}
        }
        /// <summary>
        /// The item from GetItemAt is cast directly, so any item that is not a TypedItem throws
        /// InvalidCastException.
        /// </summary>
        protected internal  TypedItem GetTypedItem(int index) {
            TypedItemList list = (TypedItemList)this;
            return ((TypedItem)(list.GetItemAt(index)));
        }
    }
}
