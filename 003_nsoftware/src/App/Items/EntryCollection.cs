/*
 * A list of IdpEntryRecord elements on top of ElementList. CreateCollection and CreateItem tell
 * the base class which types to create, and GetEntry and the indexer, published under the name
 * Entries, cast stored items back to IdpEntryRecord.
 */
namespace App.Items
{
    public class EntryCollection : ElementList, System.Collections.IList
    {
        public override ElementList CreateCollection()
        {
            ElementList result = new EntryCollection(); ;

            return result;
        }

        public override CryptoKeyBase CreateItem()
        {
            CryptoKeyBase result = new IdpEntryRecord(); ;

            return result;
        }

        public IdpEntryRecord GetEntry(int index)
        {
            EntryCollection self = this;

            IdpEntryRecord entry = (IdpEntryRecord)self.GetItem(index);

            return entry;
        }

        public EntryCollection()
        {
        }

        public override void ReleaseNested()
        {
            base.ReleaseNested();
        }

        /// <summary>
        /// A source that is not an EntryCollection is rejected through ApiHelper.ThrowInvalidType,
        /// so the base copy only ever sees a matching list.
        /// </summary>
        public override void CopyFrom(ElementList source)
        {
            if (!(source is EntryCollection))
                ApiHelper.ThrowInvalidType();
            base.CopyFrom(source);
        }

        [System.Runtime.CompilerServices.IndexerName("Entries")]
        public IdpEntryRecord this[int index]
        {
            get
            {
                EntryCollection self = this;

                return self.GetEntry(index);
            }
        }
    }
}
