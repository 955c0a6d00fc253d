/*
 * Holds three text values, two integers and an internal long handle, read and written through
 * paired Get and Set methods. Clone gives an independent entry with the same field values.
 */
using System;

namespace ipw240T
{
    internal sealed class WebSocketEntry : System.ICloneable
    {

		private string firstText;

		private string secondText;

		private int firstNumber;

		private int secondNumber;

		private string thirdText;

        /// <summary>
        /// Has no getter or setter, so only code in the same assembly reads or writes it; starts at
        /// zero.
        /// </summary>
        internal long handle = 0L;

        public WebSocketEntry()
        {
            // Text fields start empty rather than null, but the setters store any value given,
            // null included.
            this.firstText = "";
            this.secondText = "";
            this.firstNumber = 0;
            this.secondNumber = 0;
            this.thirdText = "";
        }

        public string GetFirstText()
        {
            return this.firstText;
        }

        public string GetSecondText()
        {
            return this.secondText;
        }

        public int GetFirstNumber()
        {
            return this.firstNumber;
        }

        public int GetSecondNumber()
        {
            return this.secondNumber;
        }

        public string GetThirdText()
        {
            return this.thirdText;
        }

        public void SetFirstText(string value)
        {
            this.firstText = value;
        }

        public void SetSecondText(string value)
        {
            this.secondText = value;
        }

        public void SetFirstNumber(int value)
        {
            this.firstNumber = value;
        }

        public void SetSecondNumber(int value)
        {
            this.secondNumber = value;
        }

        public void SetThirdText(string value)
        {
            this.thirdText = value;
        }

        public object Clone()
        {
            // The shallow copy carries all six fields, handle included, and shares the same string
            // references.
            return this.MemberwiseClone();
        }
    }
}
