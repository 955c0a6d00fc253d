/*
 * Builds a form-data part whose content is either a byte range wrapped in an XRa save buffer or a
 * caller-supplied XXt, and either one is handed to ys. A separate string value is kept through C
 * and F.
 */
using System;
using System.Windows.Forms;

namespace ipw240T {
    // FormPart from a multipart-form message
    internal sealed class UFa : Uwo {
        // constructors
        public UFa() : this("", "", (XXt)null, (byte[])null) {}
        public UFa(string name, string fileName) : this(name, fileName, (XXt)null, (byte[])null) {}
        public UFa(string name, XXt data) : this(name, "", data, (byte[])null) {}
        public UFa(string name, byte[] bytes) : this(name, "", (XXt)null, bytes) {}

        private XRa _saveBuffer = null;

        public UFa(string name, string fileName, XXt data, byte[] bytes) {
            // Steps run in this order: file name, then name, then content, and "form-data" goes to
            // E last. Empty strings are skipped, and a non-empty byte array wins over data when
            // both are given.
            if (fileName.Length > 0) {
                this.Yn(fileName);
            }
            if (name.Length > 0) {
                 this.YO(name);
            }
            if (bytes != null && bytes.Length != 0) {
                 this.g(bytes);
            } else if (data != null) {
                this.b(data);
            }
            this.E("form-data");
        }

        protected internal override string YI() {
            return "";
        }

        // base class impl
        public override string Df() {
            return s;
        }

        // methods and properties
        public XXt o () {
            // Returns null while a save buffer is held, that is, after non-empty bytes were set,
            // and ky() otherwise.
            return (_saveBuffer!=null) ? null : ky();
        }

        public override void Yn (string value) {
            yW (value);
            XXN rh = new XXN(value);
            // The value goes through XXN and J before reaching the base, and E("form-data") is
            // then called again.
            base.Yn (rh.J());
            this.E ("form-data");
        }
        public void b(XXt value) {
            ys(value);
        }
        public void g(byte[] data) {
            p(data, 0, (data!=null) ? data.Length : 0);
        }
        public void p(byte[] data, int offset, int length) {
            // Any earlier save buffer is closed first, so with null data or zero length the part
            // ends up holding none.
            closeSaveBuffer();
            if (data!=null && length>0) {
                _saveBuffer=new XRa(data, offset, length);
                ys(_saveBuffer);
            }
        }
        
        // cleanup tmp buffers
        private void closeSaveBuffer() {
            if (_saveBuffer != null) {
                try {
                    // Failures from YM are ignored, so the field is still set to null afterwards.
                    _saveBuffer.YM();
                } catch (Exception) {
                }
                _saveBuffer = null;
            }
	    }
                
        private string _value = "";
        public string C() {
            return _value;
        }
        public void F(string value) {
            if (value == null) {
                _value = "";
            } else _value = value;
        }
        #region ICloneable Members

		public override object Clone() {
			// MemberwiseClone leaves the copy referring to the same _saveBuffer object.
			return this.MemberwiseClone();
		}

		#endregion
    }
}
