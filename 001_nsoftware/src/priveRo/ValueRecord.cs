using System;

namespace priveRo {
    /**
      * Holder for a set of related text and number values.
      **/
    internal sealed class ValueRecord : ICloneable {
        private string firstText;
        private string secondText;
        private int firstNumber;
        private int secondNumber;
        private string thirdText;
        /// <summary>
        /// Counter is a public-to-assembly field outside the getter/setter pattern, starts at zero
        /// and is copied by Clone.
        /// </summary>
        internal long Counter = 0;

        /**
          * Constructor for the ValueRecord class.
          **/
        public ValueRecord()
        {
                // Every text field starts as an empty string rather than null, so a fresh record
                // can be read without null checks.
                firstText = "";
                secondText = "";
                firstNumber = 0;
                secondNumber = 0;
                thirdText = "";

        }

        /**
          * Method to get the value of firstText.
          **/
        public string GetFirstText()
        {
          return firstText;

        }


        /**
          * Method to get the value of secondText.
          **/
        public string GetSecondText()
        {
          return secondText;

        }


        /**
          * Method to get the value of firstNumber.
          **/
        public int GetFirstNumber()
        {
          return firstNumber;

        }


        /**
          * Method to get the value of secondNumber.
          **/
        public int GetSecondNumber()
        {
          return secondNumber;

        }


        /**
          * Method to get the value of thirdText.
          **/
        public string GetThirdText()
        {
          return thirdText;

        }


        /**
          * Method to set the value of firstText.
          **/
        public void SetFirstText(string value)
        {
                // Setters store the value as given with no check, so null can replace the
                // empty-string default. Callers of the text getters must then handle null
                // themselves.
                firstText = value;

        }


        /**
          * Method to set the value of secondText.
          **/
        public void SetSecondText(string value)
        {
                secondText = value;

        }


        /**
          * Method to set the value of firstNumber.
          **/
        public void SetFirstNumber(int value)
        {
                firstNumber = value;

        }


        /**
          * Method to set the value of secondNumber.
          **/
        public void SetSecondNumber(int value)
        {
                secondNumber = value;

        }


        /**
          * Method to set the value of thirdText.
          **/
        public void SetThirdText(string value)
        {
                thirdText = value;

        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone also takes the current Counter value.
        /// The strings are shared between the copies, but strings are immutable, so changing one
        /// copy through a setter never affects the other.
        /// </summary>
        public Object Clone() { return MemberwiseClone(); }
    }
}
