/*
 * A list of ChildItem elements built on ElementList. The factory overrides tell the base class
 * which collection and item types to create, and the typed accessor and indexer cast stored items
 * back to ChildItem.
 */
namespace App.Items
{
    public class ChildCollection : ElementList, System.Collections.IList
    {
        public override ElementList CreateCollection()
        {
            ElementList result = new ChildCollection(); ;

            return result;
        }

        public override CryptoKeyBase CreateItem()
        {
            CryptoKeyBase result = new ChildItem(); ;

            return result;
        }

        public ChildItem GetChild(int index)
        {
            ChildCollection self = this;

            ChildItem child = (ChildItem)self.GetItem(index);

            return child;
        }

        public ChildCollection()
        {
        }

        public override void ReleaseNested()
        {
            base.ReleaseNested();
        }

        /// <summary>
        /// Only another ChildCollection is accepted. Any other ElementList goes to
        /// ApiHelper.ThrowInvalidType before the base copy runs.
        /// </summary>
        public override void CopyFrom(ElementList source)
        {
            if (!(source is ChildCollection))
                ApiHelper.ThrowInvalidType();
            base.CopyFrom(source);
        }

        [System.Runtime.CompilerServices.IndexerName("Children")]
        public ChildItem this[int index]
        {
            get
            {
                ChildCollection self = this;

                return self.GetChild(index);
            }
        }
    }
}
