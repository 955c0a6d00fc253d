using System.Collections;
using System.Threading;

namespace MibParsing
{
    /// <summary>Table look-ups and monitor waits the engines share.</summary>
    internal static class DictionaryHelper
    {
        internal static void O(Hashtable table, object key, object value) { table[key] = value; }
        internal static object f(Hashtable table, object key) { return key == null ? null : table[key]; }

        /// <summary>Waits on the monitor of obj (held by the caller) for up to ms milliseconds.</summary>
        internal static void MonitorWait(object obj, int ms) { Monitor.Wait(obj, ms); }
        internal static void Wait(object obj, int ms) { Monitor.Wait(obj, ms); }
        /// <summary>Wakes every waiter on obj (held by the caller).</summary>
        internal static void c(object obj) { Monitor.PulseAll(obj); }
        internal static Thread h() { return Thread.CurrentThread; }
    }
}
