/*
 * StringBuilder wrapper with chainable append overloads, a length getter and setter, and a default
 * capacity of 2048.
 */
using System;
using System.Text;

namespace nsoftware.core.j2cs
{
    [System.Reflection.DefaultMember("Item")]
    internal class ipn80d
    {
        private StringBuilder builder;

        public int b()
        {
            return builder.Length;
        }

        /// <summary>
        /// A larger length pads with '\0' characters, and a smaller one truncates.
        /// </summary>
        public void b(int length)
        {
            builder.Length = length;
        }

        internal ipn80d(String text) : this()
        {
            a(text);
        }

        internal ipn80d() : this(2048)
        {
        }

        internal ipn80d(int capacity)
        {
            builder = new StringBuilder(capacity);
        }

        internal void a(int length)
        {
            b(length);
        }
        /// <summary>
        /// Each append returns this, so calls can be chained.
        /// </summary>
        public virtual ipn80d a(Object value)
        {
            return a(value.ToString());
        }

        public virtual ipn80d a(ipn80d value)
        {
            return a(value.a());
        }

        public virtual ipn80d a(String value)
        {
            builder.Append(value);
            return this;
        }

        public virtual ipn80d a(char value)
        {
            builder.Append(value);
            return this;
        }
        public String a()
        {
            return builder.ToString();
        }

    }
}
