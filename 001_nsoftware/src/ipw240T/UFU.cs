/*
 * A Uwo form-data part that keeps a data string of its own: the constructor passes the first
 * argument to YO, stores the second as that string and passes "form-data" to E.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;

namespace ipw240T {
    internal sealed class UFU : Uwo {
        public UFU() : this("", "") {}

        private bool _isMime = false;

        public UFU(string disposition, string data) {
            YO(disposition);
            this.o(data);
            this.E("form-data");
        }

        protected internal override string YI() {
            return "";
        }

        private String _data;
        public String w() {
            return _data;
        }
        public void o(String value) {
            _data = value;
        }

        public override void YQ(string value) {
            // Records XUq.WW's result for the value, which p reads back, and calls Q.Clear() after
            // the base call.
            _isMime = XUq.WW(value);
            base.YQ(value);
            Q.Clear();
        }
        /// <summary>
        /// Leaves _isMime and Q unchanged.
        /// </summary>
        public void V(string value) {
            base.YQ(value);
        }
        public bool p() {
            return this._isMime;
        }

        #region ICloneable Members

		public override object Clone() {
			return this.MemberwiseClone();
		}

		#endregion
    }
}
