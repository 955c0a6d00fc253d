/*
 * Holds CryptoKey items on top of ItemCollectionBase, whose factory overrides yield a new
 * CryptoKeyList or CryptoKey, so callers using the base types get these concrete types. Typed
 * accessors cast stored items back to CryptoKey, and CopyFrom accepts only another CryptoKeyList.
 */
namespace App.OfficeEncryption
{
    [CryptoListAttribute("CryptoKeyList", "CryptoKey")]
    public class CryptoKeyList : ItemCollectionBase, System.Collections.IList
    {
        public override ItemCollectionBase CreateList()
        {
            ItemCollectionBase list = new CryptoKeyList();
            return list;
        }
        public override CryptoKeyBase CreateItem()
        {
            CryptoKeyBase item = new CryptoKey();
            return item;
        }
        public CryptoKey GetItem(int index)
        {
            CryptoKeyList self = this;
            // The cast assumes the item at index is a CryptoKey; any other type throws
            // InvalidCastException.
            CryptoKey item = (CryptoKey)self.GetItemAt(index);
            return item;
        }
        public CryptoKeyList()
        {
        }
        public override void Reset()
        {
            base.Reset();
        }
        public override void CopyFrom(ItemCollectionBase source)
        {
            // A null source also fails this check, so ThrowInvalidListType is called for it too.
            if (!((object)source is CryptoKeyList))
            {
                EncryptionHelpers.ThrowInvalidListType();
            }
            base.CopyFrom(source);
        }
        /// <summary>
        /// The read-only indexer passes through GetItem, so it keeps the same cast.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Item")]
        public CryptoKey this[int index]
        {
            get
            {
                CryptoKeyList self = this;
                return self.GetItem(index);
            }
        }
    }
}
