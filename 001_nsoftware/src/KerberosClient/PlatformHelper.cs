/*
 * Static helpers over .NET: time, Monitor waits, DNS lookups, dictionary access locked on
 * SyncRoot, list searches, socket endpoints, file paths, and readers and writers over DataSource
 * streams. Lookup failures either become MailException or are reduced to default values such as
 * false, 0 or "".
 */
using System;
using System.Threading;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;

namespace KerberosClient
{
  using IPWorks.KeyChecks;

  internal class PlatformHelper
  {
    public static long UnixTimeMillis()
    {
      // Ticks count 100-nanosecond units, so dividing the difference from the Unix epoch by 10000
      // gives milliseconds.
      return (DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks) / 10000;
    }

    public static void CopyArray(byte[] src, int offset, byte[] dest, int dest_offset, int len)
    {
      Array.Copy(src, offset, dest, dest_offset, len);
    }

    public static Thread CurrentThread() {
      return Thread.CurrentThread;
    }

    /// <summary>
    /// Monitor.PulseAll and Monitor.Wait require the caller to hold the lock on mon; otherwise they
    /// throw SynchronizationLockException.
    /// </summary>
    public static void PulseAll(Object mon) {
      Monitor.PulseAll(mon);
    }

    public static void WaitTimeout(Object mon, int timeout) {
      Monitor.Wait(mon, timeout);
    }

    public static void Wait(Object mon) {
      Monitor.Wait(mon);
    }

    public static String GetHostName()
    {
      return Dns.GetHostName();
    }

    public static bool IsIPv6(IPAddress addr)
    {
      return (addr.AddressFamily == AddressFamily.InterNetworkV6);
    }

    public static bool IsIPv6Address(String addressString)
    {
      try
      {
        IPAddress addr = null;
        // A string that does not parse, or any exception, gives false rather than an error.
        if(!IPAddress.TryParse(addressString, out addr))
          return false;
        return (addr.AddressFamily == AddressFamily.InterNetworkV6);
      }
      catch(Exception)
      {
        return false;
      }
    }

    public static IPAddress ResolveHostAddress(String hostname, bool wantV6)
    {
      IPAddress[] addrs = null;

      // DNS failures are wrapped in MailException, which takes its error code from the original
      // exception.
      try {
        addrs = Dns.GetHostAddresses(hostname);
      }
      catch(Exception ex) {
        throw new MailException(ex);
      }

      // Returns the first address of the wanted family, in the order DNS returned them. For
      // example, with a list of [v6, v4] and wantV6 false, the v4 address is returned.
      for(int ri = 0; ri < addrs.Length; ri++) {
        if(wantV6	&&  IsIPv6(addrs[ri])) {
          return addrs[ri];
        }
        else if(!wantV6	&& !IsIPv6(addrs[ri])) {
          return addrs[ri];
        }
      }

      // When no address of the wanted family exists, this throws MailException with code 0.
      throw new MailException(0, "Could not detect an IPv" + (wantV6 ? "6" : "4") + " address for hostname \"" + hostname + "\".");
    }

    public static String ResolveHostAddressString(String hostname, bool wantV6)
    { // HostnameToIP
      return ResolveHostAddress(hostname, wantV6).ToString();
    }

    public static String[] GetHostAddressStrings(String hostname)
    {
      // Returns one string per address. On a lookup failure or an empty result, the array holds a
      // single "", so it never has length zero.
      String[] addr = new String[] { "" };
      try {
        IPAddress[] addrs = null;
        addrs = Dns.GetHostAddresses(hostname);

        if(addrs.Length > 0)
          addr = new String[addrs.Length];
        for(int ri = 0; ri < addrs.Length; ri++)
          addr[ri] = addrs[ri].ToString();
      }
      catch(Exception) {
        addr = new String[] { "" };
      }
      return addr;
    }

    public static String GetLocalHostAddress(bool wantV6)
    { // GetIP
      return ResolveHostAddressString(GetHostName(), wantV6);
    }

    public static String GetLocalIPv4Address()
    { // GetLocalHostIP
      return GetLocalHostAddress(false);
    }

    public static Object DictionaryGet(IDictionary a, object k)
    {
      // These lock on SyncRoot, so they are serialized only against other code that locks the same
      // SyncRoot.
      lock(a.SyncRoot) {
        return a[k];
      }
    }

    public static void DictionarySet(IDictionary a, object k, object v)
    {
      lock(a.SyncRoot) {
        a[k] = v;
      }
    }

    public static void DictionaryRemove(IDictionary a, object k)
    {
      lock(a.SyncRoot) {
        a.Remove(k);
      }
    }

    public static void DictionaryClear(IDictionary a)
    {
      lock(a.SyncRoot) {
        a.Clear();
      }
    }

    public static bool DictionaryContains(IDictionary a, object k)
    {
      lock(a.SyncRoot) {
        return a.Contains(k);
      }
    }

    public static void ListInsert(ObjectList l, int index, object value)
    {
      l.Insert(index, value);
    }

    public static int ListIndexOf(ObjectList l, object value)
    {
      return ListIndexOfFrom(l, value, 0);
    }

    public static int ListIndexOfFrom(ObjectList l, object value, int startIndex)
    {
      for(int i = startIndex; i < l.Count; i++)
      {
        Object o = l[i];
        // Matches by Equals, and null matches null. The result is -1 when nothing matches,
        // including when startIndex is at or beyond Count.
        if((o == null && value == null) || (o != null && o.Equals(value)))
          return i;
      }

      return -1;
    }

    public static int ListLastIndexOf(ObjectList l, object value)
    {
      for (int i = l.Count - 1; i >= 0; i--)
      {
        Object o = l[i];
        if ((o == null && value == null) || (o != null && o.Equals(value)))
          return i;
      }

      return -1;
    }

    public static IEnumerator GetDictionaryEnumerator(IDictionary d)
    {
      // A Hashtable is shallow-cloned first, so its key enumeration is not invalidated if the
      // original changes during the walk. Other dictionaries are enumerated live.
      if(d is Hashtable)
      {
        d = (IDictionary)((Hashtable)d).Clone();
      }
      return GetKeysEnumerator(d.Keys);
    }

    public static IEnumerator GetKeysEnumerator(ICollection c)
    {
      return c.GetEnumerator();
    }

    public static int DictionaryCount(IDictionary d)
    {
      return d.Count;
    }

    public static int GetLocalPort(Socket peer) {
      // A missing socket or endpoint gives 0 or "". The cast requires the endpoint to be an
      // IPEndPoint.
      if(peer == null)
        return 0;
      if(peer.LocalEndPoint == null)
        return 0;
      return ((IPEndPoint)peer.LocalEndPoint).Port;
    }

    public static String GetLocalAddress(Socket peer) {
      if(peer == null)
        return "";
      if(peer.LocalEndPoint == null)
        return "";
      return ((IPEndPoint)peer.LocalEndPoint).Address.ToString();
    }

    public static bool MovePath(FilePath a, FilePath b) {
      return MovePathInternal(a._1eE(), b._1eE());
    }

    public static bool MovePathInternal(String src, String dest) {
      FilePath destfile = new FilePath(dest);
      FilePath srcfile = new FilePath(src);

      // When srcfile._qGA() holds, Directory.Move places the source inside dest under _3ig() and
      // the method returns true. Otherwise _20b's result is returned, with the target inside dest
      // when destfile._qGA() holds.
      if(srcfile._qGA()) {
        System.IO.Directory.Move(src, System.IO.Path.Combine(dest, srcfile._3ig()));
      }
      else {
        if(destfile._qGA()) {
          return srcfile._20b(new FilePath(System.IO.Path.Combine(dest, srcfile._3ig())));
        }
        else {
          return srcfile._20b(destfile);
        }
      }

      return true;
    }

    public static String CombinePath(String path1, String path2) {
      // A null or empty side returns the other side, and a path2 starting with a slash or
      // backslash is returned unchanged. Otherwise the two are joined with "/", and each "/" is
      // then replaced with the value built from FilePath._dKe. For example, "dir" and "file"
      // become "dir" + that separator + "file".
      if(path1 == null || path1.Length == 0)
        return path2;
      if(path2 == null || path2.Length == 0)
        return path1;

      if(path2.StartsWith("\\", StringComparison.Ordinal) || path2.StartsWith("/", StringComparison.Ordinal))
        return path2;

      path1 = path1.Replace("\\\\", "/");
      path2 = path2.Replace("\\\\", "/");
      String path = path1;
      if(!path.EndsWith("/", StringComparison.Ordinal)) path += "/";
      path += path2;
      return path.Replace("/",FilePath._dKe.Replace("\\\\", "\\\\\\\\"));
    }

    public static String GetRemoteAddress(Socket client) {
      if(client == null || client.RemoteEndPoint == null)
        return "";
      return ((IPEndPoint)client.RemoteEndPoint).Address.ToString();
    }

    public static int GetRemotePort(Socket client) {
      if(client == null || client.RemoteEndPoint == null)
        return 0;
      return ((IPEndPoint)client.RemoteEndPoint).Port;
    }

    public static bool IsValidPath(String path) { // strictDirectory
      try {
        FilePath f = new FilePath(path);
        return f._9Yc();
      }
      catch(Exception) {
        return false;
      }
    }

    public static TextReader CreateTextReader(DataSource r)
    {
      return new StreamReader(DataSource._w1E(r));
    }

    public static TextReader CreateTextReaderEncoding(DataSource r, String encoding)
    {
      try {
        // If anything in the first attempt throws, including an unknown encoding name, a reader or
        // writer with StreamReader's or StreamWriter's default UTF-8 encoding is returned instead.
        return new StreamReader(DataSource._w1E(r), Encoding.GetEncoding(encoding));
      }
      catch {
        return new StreamReader(DataSource._w1E(r));
      }
    }

    public static TextWriter CreateTextWriter(DataSource w)
    {
      return new StreamWriter(DataSource._w1E(w));
    }

    public static TextWriter CreateTextWriterEncoding(DataSource w, String encoding)
    {
      try {
        return new StreamWriter(DataSource._w1E(w), Encoding.GetEncoding(encoding));
      }
      catch {
        return new StreamWriter(DataSource._w1E(w));
      }
    }

    /// <summary>
    /// This tries the stream's position first, then the source's own count. IOException and
    /// NotSupportedException (a stream that cannot seek) are caught, and 0 is returned when both fail.
    /// </summary>
    public static long GetRemainingLength(DataSource s)
    {
      try {
        Stream st = s._aqB;
        return st.Length - st.Position;
      }
      catch(IOException) { }
      catch(NotSupportedException) { }
      try {
        return s._3cf();
      }
      catch(IOException) { }
      catch(NotSupportedException) { }
      // Exceptions other than the two caught here still propagate.
      return 0;
    }

    public static bool IsPathSafe(String path)
    {
      // Null, empty, or containing a NUL character gives false before FilePath's _9Yc check runs.
      if(path==null || path.Length==0) return false;
      if(path.IndexOf('\0')>=0)   return false;
      FilePath f = new FilePath(path);
      return f._9Yc();
    }
  }
}
