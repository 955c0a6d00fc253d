using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MibParsing
{
    /// <summary>
    /// BER writer and reader of the SNMP messages. Writing appends TLVs; V()/a(tag) wrap what was
    /// written. Reading: T() opens the outer TLV and splits its content into elements, addressed
    /// by index.
    /// </summary>
    internal sealed class AsnBuffer
    {
        private MemoryStream ms = new MemoryStream();
        private int tag = -1;
        private List<int[]> items = new List<int[]>(); // {tag, contentStart, contentLength, start, end}
        private byte[] data;

        internal AsnBuffer() { }
        internal AsnBuffer(byte[] packet) { ms.Write(packet, 0, packet.Length); }

        // ---- writing ----
        internal void w() { ms = new MemoryStream(); items.Clear(); tag = -1; data = null; }
        internal byte[] s() { return ms.ToArray(); }
        internal void Kw(AsnBuffer other) { byte[] b = other.s(); ms.Write(b, 0, b.Length); }

        internal void w(byte[] content, int t) { WriteTlv(ms, t, content); }
        internal void V() { a(0x30); }
        internal void a(int t)
        {
            byte[] content = ms.ToArray();
            ms = new MemoryStream();
            WriteTlv(ms, t, content);
        }

        internal void s(int v) { K(v, 0x02); }
        internal void K(int v, int t) { w(SignedBytes(v), t); }
        internal void Y(int v, int t) { w(UnsignedBytes((ulong)(uint)v), t); }
        internal void O(long v, int t) { w(UnsignedBytes((ulong)v), t); }
        internal void B(byte[] b) { E(b, 0x04); }
        internal void E(byte[] b, int t) { w(b ?? new byte[0], t); }
        internal void z(int t) { w(new byte[0], t); }

        internal void T(string ip, int t)
        {
            byte[] b = new byte[4];
            string[] parts = ip.Split('.');
            if (parts.Length != 4) throw new SnmpException(303, "The value must be an IP address in dotted format.");
            for (int k = 0; k < 4; k++) b[k] = (byte)int.Parse(parts[k]);
            w(b, t);
        }

        internal void U(string oid)
        {
            string[] parts = oid.Trim().TrimStart('.').Split('.');
            if (parts.Length < 2) throw new SnmpException(301, "Invalid OID: \"" + oid + "\".");
            MemoryStream c = new MemoryStream();
            try
            {
                WriteSubId(c, ulong.Parse(parts[0]) * 40 + ulong.Parse(parts[1]));
                for (int k = 2; k < parts.Length; k++) WriteSubId(c, ulong.Parse(parts[k]));
            }
            catch (FormatException) { throw new SnmpException(301, "Invalid OID: \"" + oid + "\"."); }
            w(c.ToArray(), 0x06);
        }

        private static void WriteSubId(MemoryStream c, ulong v)
        {
            byte[] tmp = new byte[10];
            int n = 0;
            do { tmp[n++] = (byte)(v & 0x7f); v >>= 7; } while (v != 0);
            for (int k = n - 1; k >= 0; k--) c.WriteByte((byte)(tmp[k] | (k > 0 ? 0x80 : 0)));
        }

        private static byte[] SignedBytes(long v)
        {
            int n = 8;
            while (n > 1 && ((v >> ((n - 1) * 8 - 1)) == 0 || (v >> ((n - 1) * 8 - 1)) == -1)) n--;
            byte[] b = new byte[n];
            for (int k = 0; k < n; k++) b[n - 1 - k] = (byte)(v >> (k * 8));
            return b;
        }

        private static byte[] UnsignedBytes(ulong v)
        {
            List<byte> b = new List<byte>();
            do { b.Insert(0, (byte)v); v >>= 8; } while (v != 0);
            if ((b[0] & 0x80) != 0) b.Insert(0, 0);
            return b.ToArray();
        }

        private static void WriteTlv(MemoryStream m, int t, byte[] content)
        {
            m.WriteByte((byte)t);
            int len = content.Length;
            if (len < 0x80) m.WriteByte((byte)len);
            else
            {
                int n = len > 0xffffff ? 4 : len > 0xffff ? 3 : len > 0xff ? 2 : 1;
                m.WriteByte((byte)(0x80 | n));
                for (int k = n - 1; k >= 0; k--) m.WriteByte((byte)(len >> (k * 8)));
            }
            m.Write(content, 0, content.Length);
        }

        // ---- reading ----
        /// <summary>Opens the outer TLV and splits its content into elements.</summary>
        internal void T()
        {
            data = ms.ToArray();
            items.Clear();
            int[] outer = ReadTlv(data, 0);
            tag = outer[0];
            int pos = outer[1], end = outer[1] + outer[2];
            while (pos < end)
            {
                int[] e = ReadTlv(data, pos);
                if (e[1] + e[2] > end) throw Decoding();
                items.Add(new int[] { e[0], e[1], e[2], pos, e[1] + e[2] });
                pos = e[1] + e[2];
            }
        }

        private static SnmpException Decoding() { return new SnmpException(446, "Decoding error."); }

        /// <summary>{tag, contentStart, contentLength} of the TLV at pos.</summary>
        private static int[] ReadTlv(byte[] d, int pos)
        {
            if (pos + 2 > d.Length) throw Decoding();
            int t = d[pos];
            int len = d[pos + 1];
            int p = pos + 2;
            if ((len & 0x80) != 0)
            {
                int n = len & 0x7f;
                if (n == 0 || n > 4 || p + n > d.Length) throw Decoding();
                len = 0;
                for (int k = 0; k < n; k++) len = (len << 8) | d[p++];
            }
            if (len < 0 || p + len > d.Length) throw Decoding();
            return new int[] { t, p, len };
        }

        /// <summary>Opens the buffer on first read (an element is opened only when it is read).</summary>
        private void Ensure() { if (data == null) T(); }

        private int[] Item(int index)
        {
            Ensure();
            if (index < 0 || index >= items.Count) throw Decoding();
            return items[index];
        }

        /// <summary>Tag of the opened TLV.</summary>
        internal int K() { Ensure(); return tag; }
        internal int Y() { Ensure(); return tag; }
        internal int M(int index) { return Item(index)[0]; }

        internal byte[] n(int index)
        {
            int[] e = Item(index);
            byte[] b = new byte[e[2]];
            Array.Copy(data, e[1], b, 0, e[2]);
            return b;
        }

        /// <summary>Element index as a buffer of its own.</summary>
        internal AsnBuffer K(int index)
        {
            int[] e = Item(index);
            byte[] b = new byte[e[4] - e[3]];
            Array.Copy(data, e[3], b, 0, b.Length);
            return new AsnBuffer(b);
        }

        /// <summary>Like K(index), but null when there is no such element.</summary>
        internal AsnBuffer Y(int index)
        {
            Ensure();
            if (index < 0 || index >= items.Count) return null;
            return K(index);
        }

        /// <summary>Signed value of element index as a long.</summary>
        internal long E(int index)
        {
            byte[] b = n(index);
            if (b.Length == 0 || b.Length > 8) throw Decoding();
            long v = (sbyte)b[0];
            for (int k = 1; k < b.Length; k++) v = (v << 8) | b[k];
            return v;
        }

        internal int O(int index)
        {
            long v = E(index);
            if (v > int.MaxValue || v < int.MinValue) throw Decoding();
            return (int)v;
        }

        /// <summary>Unsigned 32-bit value of element index.</summary>
        internal long T(int index)
        {
            long v = i(index);
            if (v < 0 || v > 0xffffffffL) throw Decoding();
            return v;
        }

        /// <summary>Unsigned 64-bit value of element index (the same bits in a long).</summary>
        internal long i(int index)
        {
            byte[] b = n(index);
            int k = 0;
            while (k < b.Length - 1 && b[k] == 0) k++;
            if (b.Length == 0 || b.Length - k > 8) throw Decoding();
            ulong v = 0;
            for (; k < b.Length; k++) v = (v << 8) | b[k];
            return (long)v;
        }

        internal string c(int index)
        {
            byte[] b = n(index);
            if (b.Length != 4) throw Decoding();
            return b[0] + "." + b[1] + "." + b[2] + "." + b[3];
        }

        internal string f(int index)
        {
            byte[] b = n(index);
            if (b.Length == 0) throw Decoding();
            StringBuilder sb = new StringBuilder();
            ulong v = 0;
            bool first = true;
            foreach (byte x in b)
            {
                v = (v << 7) | (ulong)(x & 0x7f);
                if ((x & 0x80) != 0) continue;
                if (first)
                {
                    ulong a0 = v < 80 ? v / 40 : 2;
                    sb.Append(a0).Append('.').Append(v - a0 * 40);
                    first = false;
                }
                else sb.Append('.').Append(v);
                v = 0;
            }
            return sb.ToString();
        }
    }
}
