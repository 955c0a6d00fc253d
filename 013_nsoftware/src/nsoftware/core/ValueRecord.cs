/*
 * Holds three numbers and six texts, set once in a constructor and then only read through one
 * getter each, since no member here assigns them afterwards; Clone gives a separate record with
 * the same values.
 */
namespace nsoftware.core {
    class ValueRecord : ips81hu {
        private int firstNumber;
        private string firstText;
        private string secondText;
        private string thirdText;
        private string fourthText;
        private string fifthText;
        private int secondNumber;
        private int thirdNumber;
        private string sixthText;

        /// <summary>
        /// Stores each argument in the field of matching position unchanged, so a null text stays
        /// null and its getter returns null.
        /// </summary>
        public ValueRecord(int number1, string text1, string text2, string text3, string text4, string text5, int number2, int number3, string text6) {
            firstNumber = number1;
            firstText = text1;
            secondText = text2;
            thirdText = text3;
            fourthText = text4;
            fifthText = text5;
            secondNumber = number2;
            thirdNumber = number3;
            sixthText = text6;
        }

        /// <summary>
        /// Sets every number to 0 and every text to an empty string, so no getter of a default
        /// record returns null.
        /// </summary>
        public ValueRecord() {
            firstNumber = 0;
            firstText = "";
            secondText = "";
            thirdText = "";
            fourthText = "";
            fifthText = "";
            secondNumber = 0;
            thirdNumber = 0;
            sixthText = "";
        }

        public int GetFirstNumber() {
            return firstNumber;
        }

        public string GetFirstText() {
            return firstText;
        }

        public string GetSecondText() {
            return secondText;
        }

        public string GetThirdText() {
            return thirdText;
        }

        public string GetFourthText() {
            return fourthText;
        }

        public string GetFifthText() {
            return fifthText;
        }

        public int GetSecondNumber() {
            return secondNumber;
        }

        public int GetThirdNumber() {
            return thirdNumber;
        }

        public string GetSixthText() {
            return sixthText;
        }

        /// <summary>
        /// MemberwiseClone copies each field; the fields are ints and immutable strings, so neither
        /// record can alter the other's values.
        /// </summary>
        public override object Clone() {
            return this.MemberwiseClone();
        }
    }
}
