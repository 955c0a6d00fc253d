using System;
using System.Collections;
using System.Text;
using System.Threading;

namespace NamedPipes {
  // Byte/string helpers of the async engines.
  internal class StringHelper {
    public static bool IsNullOrEmpty(string a) { return a == null || a.Length == 0; }
    public static Encoding GetDefaultEncoding() { return Encoding.Default; }
    public static Encoding GetEncoding(string charset) { return IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset); }
    public static byte[] EncodeDefault(string a) { return GetDefaultEncoding().GetBytes(a); }
    public static byte[] EncodeString(string a, string charset) { return GetEncoding(charset).GetBytes(a); }
    public static byte[] EncodeText(string a, string charset) { return EncodeString(a, charset); }
    public static string DecodeDefaultRange(byte[] b, int off, int len) { return GetDefaultEncoding().GetString(b, off, len); }
    public static string DecodeStringRange(byte[] b, int off, int len, string charset) { return GetEncoding(charset).GetString(b, off, len); }
    public static byte[] CopyRange(byte[] a, int off, int len) {
      byte[] r = new byte[len];
      Array.Copy(a, off, r, 0, len);
      return r;
    }
    public static byte[] SubArray(byte[] a, int off, int len) { return CopyRange(a, off, len); }
    public static byte[] Slice(byte[] a, int off, int len) { return CopyRange(a, off, len); }
    public static byte[] Copy(byte[] a) { return a == null ? null : (byte[])a.Clone(); }
    // substring from start to end (exclusive)
    public static string Slice(string a, int start, int end) { return a.Substring(start, end - start); }
    public static string SubstringRange(string a, int start, int end) { return Slice(a, start, end); }
    public static string SubstringFrom(string a, int start) { return a.Substring(start); }
    // big-endian bytes of an integer
    public static byte[] IntToBytes(long a, int size) {
      byte[] r = new byte[size];
      for (int i = size - 1; i >= 0; i--, a >>= 8) r[i] = (byte)a;
      return r;
    }
    public static byte[] Int32ToBytes(int a) { return IntToBytes(a, 4); }
    public static byte[] LongToBytes(long a, int size) { return IntToBytes(a, size); }
  }

  // Monitor waits and the Hashtable steps of the server's connection table.
  internal class ThreadWaiter {
    public static void Wait(object a, int ms) { Monitor.Wait(a, ms); }
    public static int GetCount(Hashtable a) { return a.Count; }
    public static IEnumerator GetKeys(Hashtable a) { return a.Keys.GetEnumerator(); }
    public static object GetItem(Hashtable a, object key) { return a[key]; }
    public static void SetItem(Hashtable a, object key, object value) { a[key] = value; }
  }
}
