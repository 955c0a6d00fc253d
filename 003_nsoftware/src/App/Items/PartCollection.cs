/*
 * A typed ElementList holding PartItem elements. CreateCollection and CreateItem let the base
 * class make new PartCollection and PartItem instances, and GetPart and the Parts indexer cast
 * stored items back to PartItem.
 */
namespace App.Items
{
    public class PartCollection : ElementList, System.Collections.IList
    {
        public override ElementList CreateCollection()
        {
            ElementList result = new PartCollection(); ;

            return result;
        }

        public override CryptoKeyBase CreateItem()
        {
            CryptoKeyBase result = new PartItem(); ;

            return result;
        }

        public PartItem GetPart(int index)
        {
            PartCollection self = this;

            PartItem part = (PartItem)self.GetItem(index);

            return part;
        }

        public PartCollection()
        {
        }

        public override void ReleaseNested()
        {
            base.ReleaseNested();
        }

        /// <summary>
        /// The type check runs first, so a list of a different kind never reaches base.CopyFrom;
        /// ApiHelper.ThrowInvalidType handles the mismatch.
        /// </summary>
        public override void CopyFrom(ElementList source)
        {
            if (!(source is PartCollection))
                ApiHelper.ThrowInvalidType();
            base.CopyFrom(source);
        }

        [System.Runtime.CompilerServices.IndexerName("Parts")]
        public PartItem this[int index]
        {
            get
            {
                PartCollection self = this;

                return self.GetPart(index);
            }
        }
    }
}
