using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;

// A line server on 127.0.0.1 for the mail/file engines: it sends the greeting, then answers each line it reads
// with reply(line) (null closes). Every line it read is kept in Log.
class LoopbackPeer {
  public readonly StringBuilder Log = new StringBuilder();
  public readonly int Port;
  public LoopbackPeer(string greeting, Func<string, string> reply) {
    TcpListener l = new TcpListener(IPAddress.Loopback, 0); l.Start();
    Port = ((IPEndPoint)l.LocalEndpoint).Port;
    new Thread(() => {
      try {
        l.Server.ReceiveTimeout = 10000;
        using (TcpClient c = l.AcceptTcpClient()) {
          c.ReceiveTimeout = 10000;
          NetworkStream s = c.GetStream(); StreamReader r = new StreamReader(s, Encoding.ASCII);
          string answer = greeting, line;
          while (answer != null) {
            byte[] b = Encoding.ASCII.GetBytes(answer); s.Write(b, 0, b.Length);
            if ((line = r.ReadLine()) == null) break;
            lock (Log) Log.Append(line).Append('\n');
            answer = reply(line);
          }
        }
      } catch (Exception) { } finally { l.Stop(); }
    }) { IsBackground = true }.Start();
  }
  // A component object whose constructor (behind the licence check) did not run: the listener the engine reports to.
  public static T Component<T>() { return (T)FormatterServices.GetUninitializedObject(typeof(T)); }
  public static void SetField(object o, string name, object value) {
    o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value);
  }
}
