/*
 * Base class for ipn80i that holds an index and a list, set to 0 and null.
 */
using System.Collections;

namespace nsoftware.core.j2cs
{
    internal class ipn80n
    {
        private int index;

        private System.Collections.ArrayList items;

        internal ipn80n()
        {
            index = 0;
            items = null;
        }

    }
}
