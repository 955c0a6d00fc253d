using System;

namespace MibParsing
{
    /// <summary>Charset an object's text value is coded in.</summary>
    internal interface ISnmpObjectType
    {
        string GetCharset();
    }

    /// <summary>
    /// One SNMP variable: its OID, its type (the BER tag, as SNMPObjectTypes numbers it) and its
    /// value bytes.
    /// </summary>
    internal class SnmpObjectCore : ISnmpObjectType, ICloneable
    {
        private string oid = "";
        private int objectType = 5; // NULL
        private byte[] value = new byte[0];
        internal string Charset = "";

        internal SnmpObjectCore() { }
        internal SnmpObjectCore(string oid) { SetOid(oid); }
        internal SnmpObjectCore(string oid, byte[] value) : this(oid) { SetValueBytes(value); }
        internal SnmpObjectCore(string oid, byte[] value, int objectType) : this(oid, value) { SetObjectType(objectType); }

        public string GetCharset() { return Charset; }

        internal string GetOid() { return oid; }
        internal void SetOid(string value) { oid = value == null ? "" : value.Trim(); }

        internal int GetObjectType() { return objectType; }
        internal void SetObjectType(int value)
        {
            if (TypeName(value) == null) throw new SnmpException(201, "Invalid SNMP object type: " + value + ".");
            objectType = value;
        }

        internal byte[] GetValueBytes() { return value; }
        internal void SetValueBytes(byte[] data) { value = data ?? new byte[0]; }
        internal void SetValue(byte[] data, int offset, int length)
        {
            byte[] copy = new byte[length];
            Array.Copy(data, offset, copy, 0, length);
            value = copy;
        }

        internal string v() { return oid; }
        internal void c(string value) { SetOid(value); }
        internal int n() { return objectType; }
        internal void X(int type) { SetObjectType(type); }
        internal byte[] X() { return value; }
        internal void g(byte[] data) { SetValueBytes(data); }

        internal string GetTypeString() { return TypeName(objectType); }

        internal static string TypeName(int type)
        {
            switch (type)
            {
                case 0x02: return "Integer";
                case 0x04: return "OctetString";
                case 0x05: return "Null";
                case 0x06: return "ObjectId";
                case 0x40: return "IPAddress";
                case 0x41: return "Counter32";
                case 0x42: return "Gauge32";
                case 0x43: return "TimeTicks";
                case 0x44: return "Opaque";
                case 0x45: return "NSAP";
                case 0x46: return "Counter64";
                case 0x47: return "UnsignedInteger32";
                case 0x80: return "NoSuchObject";
                case 0x81: return "NoSuchInstance";
                case 0x82: return "EndOfMibView";
            }
            return null;
        }

        public object Clone()
        {
            SnmpObjectCore copy = (SnmpObjectCore)MemberwiseClone();
            copy.value = (byte[])value.Clone();
            return copy;
        }
    }

    /// <summary>Enumerator that hands out each item through a wrapper.</summary>
    internal sealed class WrappingEnumerator : System.Collections.IEnumerator
    {
        private readonly System.Collections.IEnumerator inner;
        private readonly ObjectWrapper wrap;
        internal WrappingEnumerator(System.Collections.IEnumerator inner, ObjectWrapper wrap) { this.inner = inner; this.wrap = wrap; }
        public object Current { get { return wrap(inner.Current); } }
        public bool MoveNext() { return inner.MoveNext(); }
        public void Reset() { inner.Reset(); }
    }
}
