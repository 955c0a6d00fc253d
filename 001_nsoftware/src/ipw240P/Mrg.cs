/*
 * Holds a type string, a byte value, an optional original string, a mode number and an optional
 * MrI link; the type is kept in val and returned by GetValue. With a link set, the Filt accessors
 * convert between the raw bytes and the link's text form for types ending in "GUID" or "Sid". If a
 * check fails or a step throws, the bytes are returned unchanged. SS reports "UTF-8" when the
 * link's c() is at least 3.
 */
using System;
using ipw240P;

namespace ipw240P {
    internal sealed class Mrg : euQ
    {
        /// <summary>
        /// Only SetModOp limits the mode to 0..2; the constructors store op without checking.
        /// </summary>
        private int modOp;
        private String val;
        private byte[] valBytes;
        private MrI ldap;

        public Mrg()  :  this("", "", 0) {
        }

        public Mrg(String type) :  this(type, euW.b, 0) {
        }

        public Mrg(String type, String val) :  this(type, val, 0) {
        }

        /// <summary>
        /// The string is turned into bytes by euT.JL and also kept in gvalStr, which GetStringValue
        /// returns until SetBytes replaces the bytes. Every constructor that takes a string value
        /// passes through here.
        /// </summary>
        public Mrg(String type, String val, int op)  :  this(type, euT.JL(val), op) {
            this.gvalStr = val;
        }

        public Mrg(String type, byte[] val, int op)  :  this((MrI)null, type, val, op) {
        }

        private String gvalStr = null;
        public Mrg(MrI ldap, String type, byte[] val, int op) {
            this.ldap = ldap;
            this.modOp = op;
            this.val = type;
            this.valBytes = val;
        }

        public int GetModOp() {
            return modOp;
        }

        public String GetValue() {
            return val;
        }

        public byte[] GetBytes() {
            return valBytes;
        }

        public byte[] GetBytesFilt() {
            return GetValueBytesFilt(GetBytes());
        }

        public String GetStringValue() {
            return gvalStr;
        }

        public void SetModOp(int modOp) {
            if (modOp < 0 || modOp > 2) {
                throw new euS(202, "Invalid ModOp value.");
            }
            this.modOp = modOp;
        }

        public void SetValue(String val) {
            this.val = val;
        }

        /// <summary>
        /// Replacing the bytes drops the remembered string, so GetStringValue then returns null.
        /// </summary>
        public void SetBytes(byte[] val) {
            this.valBytes = val;
            this.gvalStr = null;
        }

        /// <summary>
        /// Converts from the link's text form back to raw bytes first (see GetValueBytesNonFilt).
        /// The offset/count overload takes its slice through euT.V before that.
        /// </summary>
        public void SetBytesFilt(byte[] val) {
            SetBytes(GetValueBytesNonFilt(val));
        }

        public void SetBytesFilt(byte[] val, int offset, int count) {
            SetBytesFilt(euT.V(val, offset, count));
        }

        public void SetLDAP(MrI ldap) {
            this.ldap = ldap;
        }

        /// <summary>
        /// Converts raw bytes to the link's form. A GUID passes through euT.Jr and then ldap.Xd. A
        /// SID of at least 8 bytes becomes "S-" plus the revision from byte 0, then bytes 2..7
        /// through euT.Sq, then as many 4-byte groups through euT.SH as byte 1 says. Any exception,
        /// such as a group count that runs past the array, is swallowed and the raw bytes come
        /// back.
        /// </summary>
        private byte[] GetValueBytesFilt(byte[] val) {
            byte[] term = val;
            try {
                if (ldap != null && !euT.JD(this.val) && val != null && val.Length > 0) {
                    if (ldap.kH() && this.val.EndsWith("GUID", StringComparison.Ordinal)) {
                        term = ldap.Xd(euT.Jr(val));
                    }
                    else if (ldap.kS() && this.val.EndsWith("Sid", StringComparison.Ordinal) && val.Length >= 8) {
                        int offset = 0;
                        String strsid = "S";
                        strsid += "-" + val[offset++];
                        int nr = val[offset++];
                        strsid += "-" + euT.Sq(val, offset, 6);
                        offset += 6;
                        for (int i = 0; i < nr; i++) {
                            strsid += "-" + euT.SH(val, offset, 4);
                            offset += 4;
                        }
                        term = ldap.Xd(strsid);
                    }
                }
            }
            catch (Exception) {
            }
            return term;
        }

        /// <summary>
        /// Reverses the SID layout. The text from ldap.XG is split on "-" and must start with "S"
        /// and have at least three parts. The output is the revision byte, the sub-part count, six
        /// bytes of the third part high byte first, then each later part as four bytes low byte
        /// first. For "S-1-5-21", la is 1, so term has 12 bytes with term[0] = 1 and term[1] = 1.
        /// Errors are swallowed and the input is returned.
        /// </summary>
        private byte[] GetValueBytesNonFilt(byte[] val) {
            byte[] term = val;
            try {
                if (ldap != null && !euT.JD(this.val) && val != null && val.Length > 0) {
                    if (ldap.kH() && this.val.EndsWith("GUID", StringComparison.Ordinal)) {
                        term = euT.JY(ldap.XG(val));
                    }
                    else if (ldap.kS() && this.val.EndsWith("Sid", StringComparison.Ordinal)) {
                        String[] sid = euT.h(ldap.XG(val), "-", true, true);
                        if (sid != null && sid.Length >= 3 && sid[0].Equals("S")) {
                            int la = sid.Length - 3;
                            term = new byte[8 + (4 * la)];
                            term[0] = (byte)(int.Parse(sid[1]) & 0xFF);
                            term[1] = (byte)la;
                            long ath = euT.Jw(sid[2]);
                            term[2] = (byte)((ath >> 40) & 0xFF);
                            term[3] = (byte)((ath >> 32) & 0xFF);
                            term[4] = (byte)((ath >> 24) & 0xFF);
                            term[5] = (byte)((ath >> 16) & 0xFF);
                            term[6] = (byte)((ath >> 8) & 0xFF);
                            term[7] = (byte)((ath >> 0) & 0xFF);
                            for (int i = 0; i < la; i++) {
                                long ath2 = euT.Jw(sid[3 + i]);
                                term[8 + (i * 4)] = (byte)((ath2) & 0xFF);
                                term[8 + (i * 4) + 1] = (byte)((ath2 >> 8) & 0xFF);
                                term[8 + (i * 4) + 2] = (byte)((ath2 >> 16) & 0xFF);
                                term[8 + (i * 4) + 3] = (byte)((ath2 >> 24) & 0xFF);
                            }
                        }
                    }
                }
            }
            catch (Exception) {
            }
            return term;
        }

        public override object Clone() {
            return MemberwiseClone();
        }

        /// <summary>
        /// Gives "UTF-8" only when a link is set and its c() is at least 3; otherwise base.SS()
        /// decides.
        /// </summary>
        public override String SS() {
            if (ldap != null && (ldap.c() >= 3)) {
                return "UTF-8";
            }
            return base.SS();
        }
    }
}
