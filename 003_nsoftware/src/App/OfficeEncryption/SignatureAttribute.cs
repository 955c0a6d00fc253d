/*
 * A CryptoKeyBase item holding a named binary attribute value with an integer kind; Name2, Value
 * and Kind2 are thin properties over the Get and Set methods, and byte data set through the
 * setters or CopyFrom passes through ByteHelper on the way in.
 */
namespace App.OfficeEncryption {
    [global::SerializableTypeAttribute("SignatureAttribute", 276, "")]
    public class SignatureAttribute : global::CryptoKeyBase {
        protected internal string Name;
        protected internal byte[] Data;
        protected internal int Kind;
        /// <summary>
        /// Copies the name, a copy of the data and the kind.
        /// </summary>
        public override void CopyFrom(global::CryptoKeyBase a) {
            // The type guard calls EncryptionHelpers._06B on a mismatched source before any field
            // is read.
            if (!((object)a is SignatureAttribute)) {
                EncryptionHelpers._06B();
            }
            Name = ((object)a as SignatureAttribute).Name;
            Data = global::ByteHelper._lu(((object)a as SignatureAttribute).Data);
            Kind = ((object)a as SignatureAttribute).Kind;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new SignatureAttribute();
            return a;
        }
        public string GetName() {
            string a = Name;
            return a;
        }
        public void SetName(string a) {
            Name = a;
        }
        /// <summary>
        /// Returns the stored array itself, so a caller writing into it changes this attribute's
        /// data.
        /// </summary>
        public byte[] GetData() {
            byte[] a = Data;
            return a;
        }
        /// <summary>
        /// Incoming arrays go through ByteHelper._lu, the same call CopyFrom uses on the source's
        /// data.
        /// </summary>
        public void SetData(byte[] a) {
            Data = global::ByteHelper._lu(a);
        }
        /// <summary>
        /// Stores the result of ByteHelper._nBB over array a with arguments b and c.
        /// </summary>
        public void SetDataRange(byte[] a, int b, int c) {
            Data = global::ByteHelper._nBB(a, b, c);
        }
        public int GetKind() {
            int a = Kind;
            return a;
        }
        public void SetKind(int a) {
            Kind = a;
        }
        /// <summary>
        /// Starts with an empty name, data from EncryptionHelpers._hj and kind 0.
        /// </summary>
        public SignatureAttribute() : base() {
            Name = "";
            Data = EncryptionHelpers._hj();
            Kind = 0;
        }
        public override void ReleaseResources() {
            base.ReleaseResources();
        }
        public string Name2 {
            get {
                SignatureAttribute a = this;
                return a.GetName();
            }
            set {
                SignatureAttribute a = this;
                a.SetName(value);
            }
        }
        /// <summary>
        /// Value reads and writes Data through GetData and SetData, so its getter shares the stored
        /// array.
        /// </summary>
        public byte[] Value {
            get {
                SignatureAttribute a = this;
                return a.GetData();
            }
            set {
                SignatureAttribute a = this;
                a.SetData(value);
            }
        }
        public int Kind2 {
            get {
                SignatureAttribute a = this;
                return a.GetKind();
            }
            set {
                SignatureAttribute a = this;
                a.SetKind(value);
            }
        }
    }
}
