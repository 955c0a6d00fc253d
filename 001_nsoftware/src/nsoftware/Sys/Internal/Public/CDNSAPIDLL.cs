using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace nsoftware.Sys.Internal.Public {
  /// <summary>The Windows DNS API (dnsapi.dll) calls of the core, written from their callers (DnsHelper,
  /// the DNS engine's UseDNSAPIDLL path). Windows only.</summary>
  internal static class CDNSAPIDLL {
    public delegate void DNSEntryCallback(string recordName, int recordClass, int ttl, int recordType, string section,
      string addresses, string nameServer, ArrayList data);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DnsRecordHeader {
      public IntPtr Next;
      public string Name;
      public ushort Type;
      public ushort DataLength;
      public uint Flags; // bits 0-1: section (1 answer, 2 authority, 3 additional)
      public uint Ttl;
      public uint Reserved;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DnsCacheEntry {
      public IntPtr Next;
      public string Name;
      public ushort Type;
      public ushort DataLength;
      public uint Flags;
    }

    [DllImport("dnsapi.dll", EntryPoint = "DnsQuery_W", CharSet = CharSet.Unicode)]
    private static extern int DnsQuery(string name, ushort type, uint options, IntPtr extra, out IntPtr results, IntPtr reserved);
    [DllImport("dnsapi.dll", EntryPoint = "DnsRecordListFree")]
    private static extern void DnsRecordListFree(IntPtr list, int freeType);
    [DllImport("dnsapi.dll", EntryPoint = "DnsFlushResolverCache")]
    private static extern int FlushResolverCache();
    [DllImport("dnsapi.dll", EntryPoint = "DnsGetCacheDataTable")]
    private static extern int GetCacheDataTable(out IntPtr table);

    private static readonly string[] Sections = { "question", "answer", "authority", "additional" };

    /// <summary>Queries name for recordType and hands each record to callback. The data list holds the
    /// address (A, AAAA) or the domain name (NS, MD, MF, CNAME, MB, MG, MR, PTR).</summary>
    public static void GetDNSRecords(string name, int recordType, DNSEntryCallback callback) {
      IntPtr list;
      int status = DnsQuery(name, (ushort)recordType, 0, IntPtr.Zero, out list, IntPtr.Zero);
      if (status != 0) throw new System.ComponentModel.Win32Exception(status);
      try {
        int dataOffset = Marshal.SizeOf(typeof(DnsRecordHeader));
        for (IntPtr p = list; p != IntPtr.Zero; ) {
          DnsRecordHeader h = (DnsRecordHeader)Marshal.PtrToStructure(p, typeof(DnsRecordHeader));
          IntPtr d = new IntPtr(p.ToInt64() + dataOffset);
          ArrayList data = new ArrayList();
          string address = "";
          switch (h.Type) {
            case 1: address = new IPAddress(BitConverter.GetBytes(Marshal.ReadInt32(d)) ).ToString(); data.Add(address); break;
            case 28: { byte[] b = new byte[16]; Marshal.Copy(d, b, 0, 16); address = new IPAddress(b).ToString(); data.Add(address); break; }
            case 2: case 3: case 4: case 5: case 7: case 8: case 9: case 12:
              data.Add(Marshal.PtrToStringUni(Marshal.ReadIntPtr(d))); break;
          }
          callback(h.Name, 1, (int)h.Ttl, h.Type, Sections[h.Flags & 3], address, "", data);
          p = h.Next;
        }
      } finally {
        DnsRecordListFree(list, 1);
      }
    }

    /// <summary>Lists the names in the resolver cache, one line each, handing each to callback.</summary>
    public static string DnsGetCacheDataTable(DNSEntryCallback callback) {
      IntPtr p;
      StringBuilder sb = new StringBuilder();
      if (GetCacheDataTable(out p) == 0) return "";
      while (p != IntPtr.Zero) {
        DnsCacheEntry e = (DnsCacheEntry)Marshal.PtrToStructure(p, typeof(DnsCacheEntry));
        sb.Append(e.Name).Append("\r\n");
        callback(e.Name, 1, 0, e.Type, "", "", "", new ArrayList());
        p = e.Next;
      }
      return sb.ToString();
    }

    public static bool DnsFlushResolverCache() { return FlushResolverCache() != 0; }
  }
}
