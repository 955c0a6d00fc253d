/*
 * Carries one attribute change: a name, a modification kind (add, replace or delete as 0, 1 and
 * 2), the values as stored bytes and, when built from a string, that string too. An optional
 * AttributeConverter translates values in both directions. SetValues encodes caller bytes before
 * storing them as raw values, and GetValues decodes the raw values for the caller, with special
 * handling for names ending in "GUID" or "Sid". Without a converter, or when a conversion throws,
 * both directions pass the bytes through unchanged.
 */
using System;

namespace KerberosClient {
    internal class DirectoryAttribute : MailEntity {
        
        public const int AddOperation = 0;
        public const int ReplaceOperation = 1;
        public const int DeleteOperation = 2;

        private int modOp;
        private string attributeName;
        private byte[] rawValues;
        private string stringValue;
        private AttributeConverter converter;

        /// <summary>
        /// Goes through the string overload, so stringValue starts as "" rather than null.
        /// </summary>
        public DirectoryAttribute() : this("", "", 0){ }
        /// <summary>
        /// Name only: the values are EnvironmentInfo.EmptyBytes and stringValue stays null.
        /// </summary>
        public DirectoryAttribute(string attributeName) : this(attributeName, EnvironmentInfo.EmptyBytes, 0){ }
        public DirectoryAttribute(string attributeName, string value) : this(attributeName, value, 0) { }
        /// <summary>
        /// The string is kept twice: verbatim as stringValue, and as the bytes TextUtil._f9D
        /// returns for it, stored raw with no converter step because the converter is null in this
        /// chain.
        /// </summary>
        public DirectoryAttribute(String attributeName, String value, int modOp) : this(attributeName, TextUtil._f9D(value), modOp) {
            this.stringValue = value;
        }
        public DirectoryAttribute(String attributeName, byte[] values, int modOp) : this(null, attributeName, values, modOp) { }
        public DirectoryAttribute(AttributeConverter converter, String attributeName, byte[] values, int modOp){
            this.converter = converter;
            this.modOp = modOp;
            this.attributeName = attributeName;
            this.rawValues = values;
        }

        public int GetModificationOp(){
            return this.modOp;
        }

        public string GetAttributeName(){
            return this.attributeName;
        }

        public byte[] GetRawValues(){
            return this.rawValues;
        }

        public byte[] GetValues(){
            return this.DecodeValues(this.GetRawValues());
        }

        public string GetStringValue(){
            return this.stringValue;
        }

        /// <summary>
        /// Only 0, 1 and 2 pass, matching the three operation constants; the constructors store
        /// modOp without this check.
        /// </summary>
        public void SetModificationOp(int modOp){
            if ((modOp < 0) || (modOp > 2)) {
                throw new MailException(0xca, "Invalid ModOp value.");
            }
            this.modOp = modOp;
        }

        public void SetAttributeName(string attributeName){
            this.attributeName = attributeName;
        }

        /// <summary>
        /// Clearing stringValue keeps GetStringValue from returning text that no longer matches the
        /// bytes. SetValues and SetValueRange also end up here.
        /// </summary>
        public void SetRawValues(byte[] rawValues){
            this.rawValues = rawValues;
            this.stringValue = null;
        }

        public void SetValues(byte[] val){
            SetRawValues(EncodeValues(val));
        }

        public void SetValueRange(byte[] value, int start, int end){
            SetValues(TextUtil._xV(value, start, end));
        }

        public void SetValueConverter(AttributeConverter converter){
            this.converter = converter;
        }

        /// <summary>
        /// Conversion happens only when there is a converter, TextUtil._6TA(attributeName) is false
        /// and raw has bytes. Any exception is swallowed and the raw bytes come back unchanged, for
        /// example when a Sid's count byte claims more sub-values than the array holds.
        /// </summary>
        private byte[] DecodeValues(byte[] raw){
            byte[] dest = raw;
            try {
                if ((converter != null) && (!TextUtil._6TA(attributeName))){
                    if (raw != null && raw.Length != 0) {
                        if (converter._EQg() && attributeName.EndsWith("GUID", StringComparison.OrdinalIgnoreCase)) {
                            dest = converter._WtC(TextUtil._PaG(raw));
                        } else if (converter._qrB() && attributeName.EndsWith("Sid", StringComparison.OrdinalIgnoreCase) && raw.Length >= 8) {
                            int idx = 0;
                            string v = "S";
                            v = (v + "-") + raw[idx++];
                            int cnt2 = raw[idx++];
                            v = (v + "-") + TextUtil._SkA(raw, idx, 6);
                            idx += 6;
                            for (int i = 0; i < cnt2; i++){
                                v = (v + "-") + TextUtil._g2e(raw, idx, 4);
                                idx += 4;
                            }
                            dest = converter._WtC(v);
                        }
                    }
                }
            }catch (Exception){
                
            }
            return dest;
        }

        /// <summary>
        /// Mirrors DecodeValues, with the same guards and the same rule of returning the input when
        /// anything throws.
        /// </summary>
        private byte[] EncodeValues(byte[] src){
            byte[] dest = src;
            try {
                if ((converter != null) && (!TextUtil._6TA(attributeName))){
                    if (src != null && src.Length != 0) {
                        if (converter._EQg() && attributeName.EndsWith("GUID", StringComparison.OrdinalIgnoreCase)) {
                            dest = TextUtil._2uE(converter._aIA(src));
                        } else if (converter._qrB() && attributeName.EndsWith("Sid", StringComparison.OrdinalIgnoreCase)) {
                            // For parts {"S","1","5","32","544"}, num is 2 and dest is 16 bytes.
                            // dest[0] is 1, dest[1] is 2, bytes 2 to 7 hold the authority from
                            // arr[2] high byte first, and each sub-value follows in four bytes,
                            // low byte first. Text that splits into fewer than three parts, or
                            // whose first part is not S, is left as given.
                            string[] arr = TextUtil._mlh(converter._aIA(src), "-", true, true);
                            if ((arr != null && arr.Length >= 3) && arr[0].Equals("S")) {
                                int num = arr.Length - 3;
                                dest = new byte[8 + (4 * num)];
                                dest[0] = (byte) (int.Parse(arr[1]) & 0xff);
                                dest[1] = (byte) num;
                                long lng = TextUtil._04D(arr[2]);
                                dest[2] = (byte)((lng >> 40) & 0xffL);
                                dest[3] = (byte)((lng >> 32) & 0xffL);
                                dest[4] = (byte)((lng >> 24) & 0xffL);
                                dest[5] = (byte)((lng >> 16) & 0xffL);
                                dest[6] = (byte)((lng >> 8) & 0xffL);
                                dest[7] = (byte)(lng & 0xffL);
                                for (int i = 0; i < num; i++){
                                    long lng2 = TextUtil._04D(arr[3 + i]);
                                    dest[8 + (i * 4)] = (byte) (lng2 & 0xffL);
                                    dest[8 + (i * 4) + 1] = (byte)((lng2 >> 8) & 0xffL);
                                    dest[8 + (i * 4) + 2] = (byte)((lng2 >> 16) & 0xffL);
                                    dest[8 + (i * 4) + 3] = (byte)((lng2 >> 24) & 0xffL);
                                }
                            }
                        }
                    }
                }
            }catch (Exception){
                
            }
            return dest;
        }

        /// <summary>
        /// Shallow copy: the clone shares the rawValues array and the converter, so a change to
        /// bytes inside the array shows in both.
        /// </summary>
        public override object Clone(){
            return base.MemberwiseClone();
        }

        /// <summary>
        /// Reports "UTF-8" when the converter's _lbc() is 3 or more; otherwise the base class
        /// decides.
        /// </summary>
        public override string GetDisplayName(){
            if ((converter != null) && (converter._lbc() >= 3)){
                return "UTF-8";
            }
            return base.GetDisplayName();
        }
    }
}
