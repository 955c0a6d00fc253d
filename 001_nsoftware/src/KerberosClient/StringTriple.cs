/*
 * Groups three strings fixed at construction, each "" when none are given. The fields are declared
 * in a different order, but each getter returns its matching constructor argument.
 */
namespace KerberosClient {
    internal class StringTriple : MailEntity {
        private string thirdValue;
        private string firstValue;
        private string secondValue;
        public StringTriple() {
            this.firstValue = "";
            this.secondValue = "";
            this.thirdValue = "";
        }
        public StringTriple(string first, string second, string third) {
            this.firstValue = first;
            this.secondValue = second;
            this.thirdValue = third;
        }
        public string GetFirstValue() {
            return this.firstValue;
        }
        public string GetSecondValue() {
            return this.secondValue;
        }
        public string GetThirdValue() {
            return this.thirdValue;
        }
        /// <summary>
        /// Strings are immutable, so the shallow copy cannot be changed through the original.
        /// </summary>
        public override object Clone() {
            return base.MemberwiseClone();
        }
    }
}
