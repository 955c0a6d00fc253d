namespace Core
{
    using System.Collections;
    using nsoftware.SecureBlackbox;

    /// <summary>
    /// Typed list whose items are MessagePartData; it backs the default MultipartMessagePartList
    /// constructor.
    /// </summary>
    public class PartList : ObjectCollection, IList
    {
        /// <summary>
        /// Creates a new empty list instance.
        /// </summary>
        /// <returns>The new list.</returns>
        public override ObjectCollection CreateInstance()
        {
            ObjectCollection instance;
            instance = new PartList();
            return instance;
        }

        /// <summary>
        /// Creates a new instance of the item in the list.
        /// </summary>
        /// <returns>The new item. </returns>
        public override CloneableItem CreateItem()
        {
            CloneableItem item;
            item = new MessagePartData();
            return item;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PartList()
        {
        }

        /// <summary>
        /// Releases managed resources.
        /// </summary>
        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        protected internal MessagePartData GetPartAt(int index)
        {
            PartList list;
            MessagePartData part;

            list = this;
            // The cast throws if the stored item is not a MessagePartData.
            part = (MessagePartData)list.GetItem(index);
            return part;
        }

        /// <summary>
        /// Enables you to access elements of a MultipartMessagePartList with [index] notation.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("PartItem")]
        public new MessagePartData this[int index]
        {
            get
            {
                PartList list;
                list = this;
                return list.GetPartAt(index);
            }
        }
    }
}
