using System;

namespace CertificateTools {
  // The state of a counted read: ImapClient sets it while it reads a literal (the bytes still owed)
  // and its data handler counts down and pauses input at zero; Pop3Client keeps a lone "." in the
  // body while it is active. Absent here, written from its callers.
  internal static class BlockingSupport {
    private static volatile bool active;
    private static int remaining;

    public static bool IsActive() { return active; }
    // Blocking reads are always available to the synchronous engines.
    public static bool IsAvailable() { return true; }
    public static void _1ld(bool value) { active = value; }
    public static void _wdb(int count) { System.Threading.Interlocked.Exchange(ref remaining, count); }
    public static int _yFe() { return System.Threading.Volatile.Read(ref remaining); }
  }
}
