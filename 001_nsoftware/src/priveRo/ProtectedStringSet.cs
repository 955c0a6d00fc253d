/*
 * Holds four string values, each kept in its own jRw holder and read or written through paired Get
 * and Set methods that pass straight to that holder.
 */
using System;

namespace priveRo
{
    internal sealed class ProtectedStringSet : ICloneable
    {
        /// <summary>
        /// Each holder is created by its field initializer before either constructor body runs, so
        /// the getters and setters never meet a null field, even after the parameterless
        /// constructor.
        /// </summary>
        private jRw first = new jRw();
        private jRw second = new jRw();
        private jRw third = new jRw();
        private jRw fourth = new jRw();

        public ProtectedStringSet()
        {
        }

        public ProtectedStringSet(string firstValue, string secondValue, string thirdValue, string fourthValue)
        {
            first.s(firstValue);
            second.s(secondValue);
            third.s(thirdValue);
            fourth.s(fourthValue);
        }

        public string GetFirst()
        {
            return first.u();
        }

        public void SetFirst(string value)
        {
            first.s(value);
        }

        public string GetSecond()
        {
            return second.u();
        }

        public void SetSecond(string value)
        {
            second.s(value);
        }

        public string GetThird()
        {
            return third.u();
        }

        public void SetThird(string value)
        {
            third.s(value);
        }

        public string GetFourth()
        {
            return fourth.u();
        }

        public void SetFourth(string value)
        {
            fourth.s(value);
        }

        public object Clone()
        {
            // Copies only the four field references, so the clone and the original share the same
            // jRw holders rather than getting separate ones.
            return MemberwiseClone();
        }
    }
}
