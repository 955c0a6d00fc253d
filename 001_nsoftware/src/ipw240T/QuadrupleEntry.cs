using System;
namespace ipw240T
{
    /// <summary>
    /// Holds four independent text values, each kept in its own IER holder and reached through a
    /// matching Get and Set pair.
    /// </summary>
    internal sealed class QuadrupleEntry : System.ICloneable
    {
        /// <summary>
        /// Each holder is created with the record, so the getters and setters never dereference
        /// null, even after the parameterless constructor.
        /// </summary>
        private IER first = new IER();
        private IER second = new IER();
        private IER third = new IER();
        private IER fourth = new IER();
        public QuadrupleEntry()
        {
        }
        /// <summary>
        /// Fills all four holders in order; each argument is stored exactly as a later Set call
        /// would store it.
        /// </summary>
        public QuadrupleEntry(string firstValue, string secondValue, string thirdValue, string fourthValue)
        {
            first.q(firstValue);
            second.q(secondValue);
            this.third.q(thirdValue);
            fourth.q(fourthValue);
        }
        public string GetFirst()
        {
            return first.x();
        }
        public void SetFirst(string value)
        {
            first.q(value);
        }
        public string GetSecond()
        {
            return second.x();
        }
        public void SetSecond(string value)
        {
            second.q(value);
        }
        public string GetThird()
        {
            return this.third.x();
        }
        public void SetThird(string value)
        {
            this.third.q(value);
        }
        public string GetFourth()
        {
            return fourth.x();
        }
        public void SetFourth(string value)
        {
            fourth.q(value);
        }
        public object Clone()
        {
            // Sealed classes have no subclasses, so the base cloning method is safe.
            // Sealing the class allows the user to cast the returned object
            // to the class that Clone() was called on.
            return this.MemberwiseClone();
        }
    }
}
