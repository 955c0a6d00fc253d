/*
 * Extends ArrayList with an Extract operation that removes an item and hands it back.
 */
using System;
using System.Collections;

namespace SBLists
{
    public class TSBObjectList : ArrayList
    {
        public TSBObjectList()
        {
            
        }

        public Object Extract(Object Item)
		{
			int i;
			Object p;

			p = null;
			i = IndexOf(Item);
			// When IndexOf finds no match, the list is left unchanged and Extract returns null.
			if (i >= 0)
			{
				p = Item;
				RemoveAt(i);
			}
			return p;
		}
    }
}
