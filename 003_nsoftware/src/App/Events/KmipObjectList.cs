/*
 * Wraps a container node as a list of KmipElement items. The factory overrides supply a new list
 * and a new item, GetItem and the indexer give typed access by position, and IndexOfByName finds
 * an item's position by its name.
 */
namespace App.Events
{
    [ListElementAttribute("KMIPObjectList", "KMIPObject")]
    public class KmipObjectList : ContainerNode, System.Collections.IList
    {
        public override ContainerNode CreateList()
        {
            ContainerNode list = new KmipObjectList();
            return list;
        }

        public override KmipElementBase CreateItem()
        {
            KmipElementBase item = new KmipElement();
            return item;
        }

        /// <summary>
        /// The node from GetNode is cast to KmipElement, so a node of any other type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public KmipElement GetItem(int index)
        {
            KmipObjectList list = this;
            KmipElement item = (KmipElement)list.GetNode(index);
            return item;
        }

        public KmipObjectList() : base()
        {
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override void Add(ContainerNode node)
        {
            // Only KmipObjectList nodes pass this check, and any other node type is reported
            // through KmipErrors.RaiseInvalidElementType.
            if (!(node is KmipObjectList))
            {
                KmipErrors.RaiseInvalidElementType();
            }

            base.Add(node);
        }

        public int IndexOfByName(string name)
        {
            // The scan returns the first index whose Name matches, so with duplicate names the
            // later ones are never found, and an empty list returns -1.
            for (int index = 0; index < Count; index++)
            {
                if (SBStrUtils.__Global.StringEquals(GetItem(index).Name, name, true))
                {
                    return index;
                }
            }

            return -1;
        }

        [System.Runtime.CompilerServices.IndexerName("Item")]
        public KmipElement this[int index]
        {
            get
            {
                KmipObjectList list = this;
                return list.GetItem(index);
            }
        }
    }
}
