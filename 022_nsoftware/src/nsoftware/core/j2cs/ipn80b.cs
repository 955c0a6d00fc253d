/*
 * ArrayList subclass with short-named add, get, remove and count methods, plus a bracketed
 * ToString and a Clone that returns the same subclass.
 */
using System;
using System.Text;
using System.Collections;

namespace nsoftware.core.j2cs
{
    internal class ipn80b : System.Collections.ArrayList
    {

        public ipn80b()
        {
        }

        public ipn80b(ICollection items) : base(items)
        {
        }

        internal virtual void a(Object item)
        {
            Add(item);
        }

        internal virtual void a(ICollection items)
        {
            AddRange(items);
        }

        internal Object a(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Same lookup as a(int).
        /// </summary>
        internal object c(int index)
        {
            return this[index];
        }

        internal virtual void b(int index)
        {
            RemoveAt(index);
        }

        internal int a()
        {
            return Count;
        }

        /// <summary>
        /// Joins element strings with ", " inside brackets; for example, items 1 and 2 give "[1,
        /// 2]".
        /// </summary>
        public override String ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append('[');
            for (int index = 0; index < Count; index++)
            {
                if (index > 0)
                {
                    builder.Append(", ");
                }

                builder.Append(this[index].ToString());
            } 

            builder.Append(']');
            return builder.ToString();
        }

        public override Object Clone()
        {
            // The new list holds the same element references.
            return new ipn80b(this);
        }

    }

}
