/*
 * Holds fields used with ipz82bg. The constructor passes a three-byte default to a(byte[]), which
 * hands it, together with the eight-byte array f, to ipz82bg.a.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
internal class UnixEntryInfo {
    public String od;
    public long b;
    public long c;
    public long d;
    public long e;
    public byte[] f;
    public String g = "";
    public String h = "";
    public bool i = false;

    public UnixEntryInfo()
    {
        f = new byte[8];
        byte[] defaultMode = new byte[3];
        defaultMode[0] = 54; 
        defaultMode[1] = 52; 
        defaultMode[2] = 52; 
        a(defaultMode);
    }

    internal void a(byte[] mode)
    {
        ipz82bg.a(mode, f);
    }
    /// <summary>
    /// For each of f[4], f[5] and f[6] that exceeds 48, the value minus 48 has its lowest bit set
    /// and 48 is added back. For example, 52 becomes 53, 55 stays 55 and 48 is left unchanged.
    /// </summary>
    internal void a() {
        bool isSet = f[4] - 48 > 0;
        if (isSet) f[4] = (byte)(48 + ((f[4] - 48) | 1));
        isSet = f[5] - 48 > 0;
        if (isSet) f[5] = (byte)(48 + ((f[5] - 48) | 1));
        isSet = f[6] - 48 > 0;
        if (isSet) f[6] = (byte)(48 + ((f[6] - 48) | 1));
    }
}
}
