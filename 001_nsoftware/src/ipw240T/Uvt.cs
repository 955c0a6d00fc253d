/*
 * Builds an attachment part. Every constructor leads to the four-argument one, which applies
 * disposition, file name, type and content in that order and then passes "attachment" to E. The Yn
 * override calls only yW, so base.Yn is reached through YO once content is present and through Yf
 * when non-null content is set.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;

namespace ipw240T {
    // Attachment from a multipart message
    internal sealed class Uvt : Uwo {
        // constructors
        public Uvt() : this("", "", (XXt)null, "") {}
        public Uvt(string type) : this(type, "", (XXt)null, "") {}
        /// <summary>
        /// The arguments are passed in swapped order so that fileName fills the first parameter of
        /// the four-argument constructor.
        /// </summary>
        public Uvt(string type, string fileName) : this(fileName, type, (XXt)null, "") {}
        public Uvt(string type, XXt data) : this("", type, data, "") {}
        public Uvt(string type, XXt data, string disposition) : this("", type, data, disposition) {}
        public Uvt(string fileName, string type, XXt data, string disposition) {
            // disposition must go before the file name so that fileName will not be overwritten when
            // the disposition updates the parameters list
            if (disposition.Length > 0) {
                this.i(disposition);
            }
            if (fileName.Length > 0) {
                this.Yn(fileName);
            }
            if (type.Length > 0) {
                this.YO(type);
            }
            if (data != null) {
                this.Yf(data);
            }
            this.E("attachment");
        }

        // base class impl
        public override string Df() {
            return s; 
        }

        // methods and properties
        public byte[] o () {
            return kE();
        }
        public XXt l () {
            return ky();
        }
        
        public override void YO (string value) {
            base.YO(value);
            // During construction l() is still null here, because content is set after the type,
            // so this branch runs only when YO is called later.
            if(this.l() != null) {
                base.Yn(value);
            }
        }
        public override void Yn (string value) {
            yW (value);
        }
        public void Yf (XXt value) {
            if (value != null) {
                // A null value skips base.Yn but is still passed to ys.
                base.Yn(this.p());
            }
            ys(value);
        }
        public void YQ (byte[] value) {
            yB (value);
        }
        public void b (byte[] data, int offset, int length) {
            S (data, offset, length);
        }

        #region ICloneable Members

		public override object Clone() {
			return this.MemberwiseClone();
		}

		#endregion
    }
}
