/*
 * Describes one target of encryption: an XML element path, an id, a MIME type and an encryption
 * type. The path may hold several comma-separated paths, which QHL treats as one element. Type 0
 * encrypts the whole element and type 1 only its content. The default is type 0 on "/", and Clone
 * builds an independent copy through the full constructor.
 */
using System;

namespace ipc220B {
    internal sealed class QHp : System.ICloneable {
        int encryptionType;
        jEW xmlElement = new jEW();
        jEW dataId = new jEW();
        jEW mimeType = new jEW();

        public QHp(string id, string element, int type, string mime) {
            encryptionType = type;
            xmlElement.W(element);
            dataId.W(id);
            mimeType.W(mime);
        }

        public QHp() {
            f();
        }

        public void f() {
            encryptionType = 0;
            xmlElement.W("/");
            dataId.a();
            mimeType.a();
        }

        public int L() {
            return encryptionType;
        }

        public string p() {
            return xmlElement.Q();
        }

        public void qk(int value) {
            encryptionType = value;
        }

        public void qz(string value) {
            xmlElement.W(value);
        }

        public string T() {
            return dataId.Q();
        }

        public void DA(string value) {
            dataId.W(value);
        }

        public string U() {
            return mimeType.Q();
        }

        public void DF(string value) {
            mimeType.W(value);
        }

        public object Clone() {
            return new QHp(dataId.Q(), xmlElement.Q(), encryptionType, mimeType.Q());
        }
    }
}
