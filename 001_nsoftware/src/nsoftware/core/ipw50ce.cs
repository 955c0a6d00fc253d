/*
 * Wraps one TCP stream socket for event-style use: it resolves remote and local hosts, then either
 * connects or adopts a socket that is already open. Incoming data goes into a circular buffer and
 * is handed to virtual hooks, split on a configurable terminator. Sending is done either in one
 * non-blocking attempt or in a loop that waits for write readiness. All mutable state is guarded
 * by the lock object ho shared with the base class, and each async callback compares its
 * AsyncState with the current socket or resolve token so stale completions do nothing. ipw50bq is
 * a per-connection subclass that forwards the hooks to a server object ipw50ba by slot index.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace nsoftware.core
{

/// <summary>
/// Holds connection settings while no socket exists and applies them to the socket after connect.
/// Most setters for remote/local endpoints throw once a socket is present, while option setters
/// also apply the value to a live socket.
/// </summary>
internal class ipw50ce:ipw50al {

   /// <summary>
   /// Values stored in mode: 0 means a caller is blocked until connect or send completes, 1 means
   /// completion is only reported through hooks.
   /// </summary>
   private const int WaitMode = 0;
   private const int EventMode = 1;

   private int mode;

   private ipw50b1 socket;
   private Socket initialSocket;

   private String remoteHost = "";
   private int remotePort = 0;
   /// <summary>
   /// A fresh object per resolve request, passed as the async state, so a late result from an
   /// earlier request is recognised and dropped; cleared when its callback finishes.
   /// </summary>
   private object remoteResolveState;
   private IPAddress remoteAddress;

   private String localHost = "";
   private int localPort = 0;
   private object localResolveState;
   private IPAddress localAddress;

   private int sendBufferSize = 2048;
   private int receiveBufferSize = 2048;
   /// <summary>
   /// Terminator that splits received bytes into lines; changing it through b(Byte[]) re-runs
   /// delivery over already buffered data.
   /// </summary>
   private byte[] eol = ipw50q.j;
   private int maxLineLength = 2048;
   /// <summary>
   /// Ring buffer of maxLineLength + 1 bytes; one slot is always left unused so that readPos ==
   /// writePos means empty rather than full.
   /// </summary>
   private byte[] buffer;
   /// <summary>
   /// readPos is the start of undelivered data, scanPos is how far the terminator search has
   /// advanced (then the end of the next chunk), and writePos is where the next received byte
   /// lands.
   /// </summary>
   private int readPos = 0;
   private int scanPos = 0;
   private int writePos = 0;
   private bool linger = true;
   private bool keepAlive = true;
   private bool acceptData = true;

   private int bytesSent = 0;

   /// <summary>
   /// Set when a receive may be started; y() clears it before issuing one, so at most one receive
   /// is outstanding.
   /// </summary>
   private bool receivePending = false;

   /// <summary>
   /// Cleared when a send could not finish; set again by the write-ready callback a(IAsyncResult),
   /// and a(Byte[],...) sends nothing while it is false.
   /// </summary>
   private bool readyToSend = true;
   private ipw50p connectWatcher = null;
   /// <summary>
   /// Set by the delivering thread once nothing more can be handed out; another thread calling q()
   /// waits for this flag.
   /// </summary>
   private bool dataDelivered = false;

   private AsyncCallback remoteResolveCallback;
   private AsyncCallback localResolveCallback;
   private AsyncCallback connectCallback;
   private AsyncCallback receiveCallback;
   private AsyncCallback sendReadyCallback;

   /// <summary>
   /// The delegates are built once here so every async call on this object uses the same callback
   /// instances.
   /// </summary>
   internal ipw50ce(Socket existingSocket,Object lockObject):base(lockObject) {
      initialSocket = existingSocket;
      buffer = new byte[(System.Int32)(maxLineLength + 1)];
      remoteResolveCallback = new AsyncCallback(d);
      localResolveCallback = new AsyncCallback(c);
      connectCallback = new AsyncCallback(b);
      receiveCallback = new AsyncCallback(e);
      sendReadyCallback = new AsyncCallback(a);
   }
   internal bool j() {
      return socket == null;
   }
   /// <summary>
   /// Accepts either a raw Socket, which gets wrapped, or an existing wrapper; any other value
   /// leaves the socket unchanged.
   /// </summary>
   internal void a(Object value) {
      if (value is Socket) {
         socket = new ipw50b1((Socket)value);
      }
      else if (value is ipw50b1) {
         socket = (ipw50b1)value;
      }
   }
   internal void a(ipw50b1 value) {
      socket = value;
   }
   internal Object h() {
      return socket.nh;
   }
   internal ipw50b1 d() {
      return socket;
   }
   /// <summary>
   /// Reports the peer address of the live connection when there is one, otherwise the configured
   /// host name; lookup failures are rethrown wrapped in ipw50ax.
   /// </summary>
   public nsoftware.core.j2cs.ipw50v p() {
      lock(ho) {
         if (socket != null && socket.b()) {
            try {
               return nsoftware.core.j2cs.ipw50v.a(((IPEndPoint)socket.e()).Address.ToString());
            }
            catch (Exception ex) {
               throw new ipw50ax(ex);
            }
         }
         return nsoftware.core.j2cs.ipw50v.a(remoteHost);
      }
   }
   /// <summary>
   /// Sets the remote host and blocks until it has an address: an empty host clears it, an IP
   /// literal is parsed directly, and any other name goes through an async DNS lookup whose
   /// callback d(IAsyncResult) fills remoteAddress or hp.
   /// </summary>
   internal void b(String host) {
      lock(ho) {
         if (socket == null) {
            // The new token makes any resolve still in flight for an older host stale, since its
            // callback compares against this object.
            remoteResolveState = new object();
            remoteAddress = null;
            remoteHost = host != null ? host : "";
            if (remoteHost.Length == 0) {
               return;
            }
            // FormatException just means the text is a host name rather than an address, so it
            // falls through to DNS.
            try {
               remoteAddress = IPAddress.Parse(remoteHost);
               return;
            }
            catch (FormatException) {
            }
            // hp is cleared so the wait loop below ends only on this lookup's success or failure.
            hp = null;
            Dns.BeginResolve(remoteHost, remoteResolveCallback, remoteResolveState);
            // With base.d positive the wait goes through base.b from a start time in milliseconds;
            // otherwise it polls via ab(100) until the callback sets one of the two fields.
            if (base.d > 0) {
               long start = DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
               while (remoteAddress == null && hp == null) {
                  base.b(start);
               }
            }
            else {
               while (remoteAddress == null && hp == null) {
                  ab(100);
               }
            }
         }
         else {
            throw new ipw50ax(101);
         }
      }
   }
   /// <summary>
   /// Resolve completion: keeps only the first address of the answer, or stores a wrapped error in
   /// hp, which ends the wait loop in b(String).
   /// </summary>
   internal void d(IAsyncResult result) {
      lock(ho) {
         if (result.AsyncState != remoteResolveState) {
            return;
         }
         try {
            remoteAddress = Dns.EndResolve(result).AddressList[0];
         }
         catch (Exception ex) {
            hp = new ipw50ax(ex);
         }
         nsoftware.core.j2cs.ipw50b.a(ho);
         remoteResolveState = null;
      }
   }
   internal int v() {
      lock(ho) {
         if (socket != null && socket.b()) {
            try {
               return ((IPEndPoint)socket.e()).Port;
            }
            catch (Exception ex) {
               throw new ipw50ax(ex);
            }
         }
         return remotePort;
      }
   }
   internal void d(System.Int32 port) {
      lock(ho) {
         if (socket == null) {
            remotePort = port;
         }
         else {
            throw new ipw50ax(100);
         }
      }
   }
   /// <summary>
   /// Local address of a live connection, else the configured local host, else the machine's own
   /// host name from Dns.GetHostName.
   /// </summary>
   internal String e() {
      lock(ho) {
         if (socket != null && socket.b()) {
            try {
               return ((IPEndPoint)socket.d()).Address.ToString();
            }
            catch (Exception ex) {
               throw new ipw50ax(ex);
            }
         }
         else if (localHost.Length > 0) {
            return localHost;
         }
         else {
            return Dns.GetHostName();
         }
      }
   }
   /// <summary>
   /// Same flow as b(String) for the local bind address, with c(IAsyncResult) as the callback; used
   /// by k() to bind before connecting.
   /// </summary>
   internal void a(String host) {
      lock(ho) {
         if (socket == null) {
            localAddress = null;
            localResolveState = new Object();
            localHost = host != null ? host : "";
            if (localHost.Length == 0) {
               return;
            }
            try {
               localAddress = IPAddress.Parse(localHost);
               return;
            }
            catch (FormatException) {
            }
            hp = null;
            Dns.BeginResolve(localHost, localResolveCallback, localResolveState);
            if (base.d > 0) {
               long start = DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
               while (localAddress == null && hp == null) {
                  base.b(start);
               }
            }
            else {
               while (localAddress == null && hp == null) {
                  ab(100);
               }
            }
         }
         else {
            throw new ipw50ax(1119);
         }
      }
   }
   internal void c(IAsyncResult result) {
      lock(ho) {
         if (result.AsyncState != localResolveState) {
            return;
         }
         try {
            localAddress = Dns.EndResolve(result).AddressList[0];
         }
         catch (Exception ex) {
            hp = new ipw50ax(ex);
         }
         nsoftware.core.j2cs.ipw50b.a(ho);
         localResolveState = null;
      }
   }
   internal int r() {
      lock(ho) {
         if (socket != null && socket.b()) {
            try {
               return ((IPEndPoint)socket.d()).Port;
            }
            catch (Exception ex) {
               throw new ipw50ax(ex);
            }
         }
         return localPort;
      }
   }
   internal void g(System.Int32 port) {
      lock(ho) {
         if (socket == null) {
            localPort = port;
         }
         else {
            throw new ipw50ax(106);
         }
      }
   }
   /// <summary>
   /// Changing the limit re-runs q() so buffered data is re-split; the buffer itself grows only
   /// when y() next starts a receive.
   /// </summary>
   protected internal void c(System.Int32 length) {
      lock(ho) {
         maxLineLength = length;
         q();
      }
   }
   protected internal System.Int32 w() {
      lock(ho) {
         return maxLineLength;
      }
   }
   /// <summary>
   /// A live socket gets the new size at once, with failures ignored; the stored value is applied
   /// again by o() on the next connect.
   /// </summary>
   protected internal void b(System.Int32 size) {
      lock(ho) {
         if (socket != null && socket.b()) {
            try {
               socket.a(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, size);
            }
            catch {
            }
         }
         sendBufferSize = size;
      }
   }
   protected internal System.Int32 f() {
      lock(ho) {
         return sendBufferSize;
      }
   }
   protected internal void e(System.Int32 size) {
      lock(ho) {
         if (socket != null && socket.b()) {
            try {
               socket.a(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
            }
            catch {
            }
         }
         receiveBufferSize = size;
      }
   }
   protected internal System.Int32 t() {
      lock(ho) {
         return receiveBufferSize;
      }
   }
   protected internal void b(Byte[] value) {
      lock(ho) {
         eol = value;
         q();
      }
   }
   protected internal Byte[] l() {
      lock(ho) {
         return eol;
      }
   }
   /// <summary>
   /// true requests a lingering close with a 100-second timeout, false sets linger with a zero
   /// timeout; CloseSocket also skips the graceful shutdown when this is false.
   /// </summary>
   internal void a(bool value) {
      lock(ho) {
         if (socket != null && socket.b()) {
            try {
               socket.a(SocketOptionLevel.Socket,
                SocketOptionName.Linger,
                new LingerOption(true, value ? 100 : 0) );
            }
            catch {
            }
         }
         linger = value;
      }
   }
   internal bool x() {
      return linger;
   }
   internal void c(bool value) {
      lock(ho) {
         if (socket != null && socket.b()) {
            try {
               socket.a(SocketOptionLevel.Socket,
                SocketOptionName.KeepAlive,value ? 1 : 0);
            }
            catch {
            }
         }
         keepAlive = value;
      }
   }
   internal bool g() {
      lock(ho) {
         return keepAlive;
      }
   }
   internal bool c() {
      lock(ho) {
         return acceptData;
      }
   }
   /// <summary>
   /// Re-enabling acceptance immediately delivers whatever accumulated while it was off.
   /// </summary>
   internal void d(bool value) {
      lock(ho) {
         acceptData = value;
         if (value) {
            q();
         }
      }
   }
   internal bool m() {
      lock(ho) {
         return socket != null && socket.b();
      }
   }
   internal bool z() {
      return !m();
   }
   /// <summary>
   /// Connecting while a socket already exists throws; a start of 0 (base.d is 0) selects the
   /// non-waiting mode in a(bool,long).
   /// </summary>
   internal void b(bool connect) {
      lock(ho) {
         if (connect && socket != null) {
            throw new ipw50ax(socket.b() ? 104 : 1105);
         }
         long start = base.d == 0 ? 0 : DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
         a(connect,start);
      }
   }
   /// <summary>
   /// Connect in wait mode loops on base.b(start) until m() reports a connected socket; any ipw50ax
   /// closes the half-made socket before rethrowing. Disconnect closes and reports through the
   /// a(ipw50ax) hook with a null error.
   /// </summary>
   internal void a(bool connect, long start) {
      if (connect) {
         mode = start != 0 ? 0 : 1;
         try {
            k();
            if (mode == 0) {
               while (!m()) {
                  base.b(start);
               }
            }
         }
         catch (ipw50ax ex) {
            CloseSocket();
            throw ex;
         }
      }
      else if (socket != null) {
         CloseSocket();
         a((ipw50ax) null);
      }
   }
   /// <summary>
   /// Starts a connection: the buffer indexes reset to empty, and the socket is the supplied one,
   /// or a new TCP stream socket in the remote address's family (IPv4 if none).
   /// </summary>
   internal void k() {
      hp = null;
      readPos = scanPos = writePos = 0;
      socket = (object)initialSocket is ipw50b1 ? (ipw50b1)(object)initialSocket : new ipw50b1(initialSocket != null ? initialSocket : new Socket(remoteAddress != null ? remoteAddress.AddressFamily : AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
      // A socket that is already connected (for example an accepted one) gets a background thread
      // running the watcher with connectCallback instead of a connect call.
      if (socket.b()) {
         connectWatcher = new ipw50p(socket, connectCallback);
         Thread t = new Thread(new ThreadStart(connectWatcher.a));
         t.IsBackground = true;
         t.Start();
      }
      else if (remoteAddress == null) {
         throw new ipw50ax(102);
      }
      else {
         try {
            // Binds locally only when a local address or port was set; a port alone binds on
            // IPAddress.Any.
            if (localAddress != null) {
               socket.a(new IPEndPoint(localAddress, localPort));
            }
            else if (localPort != 0) {
               socket.a(new IPEndPoint(IPAddress.Any, localPort));
            }
            EndPoint remoteEndPoint = new IPEndPoint(remoteAddress, remotePort);
            socket.a(remoteEndPoint,connectCallback,socket);
         }
         catch (Exception e) {
            // Dropping the socket here lets a later connect attempt start over instead of throwing
            // because a socket exists.
            socket = null;
            throw new ipw50ax(e);
         }
      }
   }
   /// <summary>
   /// Connect completion, also reached through the watcher for adopted sockets.
   /// </summary>
   internal void b(IAsyncResult result) {
      lock(ho) {
         if (result.AsyncState != socket) {
            return;
         }
         // Only an asynchronous completion needs its connect ended here; a failure there is
         // reported through d(ipw50ax) and the socket is forgotten.
         if (!result.CompletedSynchronously) {
            try {
               socket.b(result);
            }
            catch (Exception ex) {
               d(new ipw50ax(ex));
               socket = null;
               return;
            }
         }
         // On success options are applied and the first receive is started; the null check covers
         // a hook called from o() that closed the socket.
         if (socket.b()) {
            o();
            if (socket != null) {
               receivePending = true;
               y();
            }
         }
         else {
            d(new ipw50ax(700));
         }
      }
   }
   /// <summary>
   /// Advances scanPos by step (0 on the first pass, 1 after) and tells whether at least eol.Length
   /// bytes remain between scanPos and writePos to test for a terminator.
   /// </summary>
   internal bool f(System.Int32 step) {
      scanPos = a(scanPos,step);
      bool enoughData = a(writePos,-scanPos) >= eol.Length;
      return enoughData;
   }
   /// <summary>
   /// Copies count bytes starting at readPos into target, in two pieces when the data wraps past
   /// the end of the buffer.
   /// </summary>
   internal void a(Byte[] target, System.Int32 count) {
      if (writePos > readPos) {
         Array.Copy(buffer,readPos,target,0,count);
      }
      else if (readPos + count <= buffer.Length) {
         Array.Copy(buffer,readPos,target,0,count);
      }
      else {
         Array.Copy(buffer,readPos,target,0,buffer.Length - readPos);
         int remaining = count - (buffer.Length - readPos);
         Array.Copy(buffer,0,target,buffer.Length - readPos,remaining);
      }
   }
   /// <summary>
   /// Moves a position around the ring with one wrap; with a 2049-byte buffer, a(2040,20) gives 11
   /// and a(100,-2000) gives 149, which is how distances like a(writePos,-readPos) come out
   /// positive.
   /// </summary>
   internal System.Int32 a(System.Int32 position, System.Int32 offset) {
      int result = position + offset;
      if (result < 0) {
         result += (System.Int32)buffer.Length;
      }
      else if (result >= (System.Int32)buffer.Length) {
         result -= (System.Int32)buffer.Length;
      }
      int wrapped = result;
      return wrapped;
   }
   /// <summary>
   /// Finds the next complete line: for eol CR LF and buffered bytes a b CR LF at 0..3, scanning
   /// stops at 2, the match ends at pos 4, and the line is 4 - 0 - 2 = 2 bytes long.
   /// </summary>
   internal Byte[] s() {
      if (eol.Length == 0) {
         return null;
      }
      for (int step = 0; f(step); step = 1) {
         int pos = scanPos;
         int matched = 0;
         while (matched < eol.Length && buffer[pos] == eol[matched]) {
            pos = a(pos,1);
            matched++;
         }
         if (matched == eol.Length) {
            // The copy starts at readPos and excludes the terminator; scanPos moves past it, and
            // q() then sets readPos to scanPos.
            int length = a(pos,-readPos) - eol.Length;
            byte[] line = new byte[(System.Int32)length];
            a(line,length);
            scanPos = pos;
            return line;
         }
      }
      return null;
   }
   /// <summary>
   /// Fallback when no line is complete: a full maxLineLength chunk is handed out as a partial
   /// line, or, with an empty terminator, everything buffered is returned.
   /// </summary>
   internal Byte[] u() {
      if (a(writePos,-readPos) >= maxLineLength) {
         byte[] chunk = new byte[(System.Int32)maxLineLength];
         a(chunk,maxLineLength);
         scanPos = a(readPos,maxLineLength);
         return chunk;
      }
      else if (eol.Length == 0 && readPos != writePos) {
         int length = a(writePos,-readPos);
         byte[] data = new byte[(System.Int32)length];
         a(data,length);
         scanPos = writePos;
         return data;
      }
      else {
         return null;
      }
   }
   /// <summary>
   /// Delivery loop, which must run with ho held.
   /// </summary>
   internal void q() {
      object current = socket;
      if (current == null) {
         return;
      }
      // When the caller is not base.e (and base.e is set), this thread does not deliver; it calls
      // ipw50b.a on ho, with and without a 1000 argument, until the delivering side sets
      // dataDelivered or the socket changes.
      if (Thread.CurrentThread != base.e && base.e != null) {
         dataDelivered = false;
         while (!dataDelivered && current == socket) {
            nsoftware.core.j2cs.ipw50b.a(ho);
            nsoftware.core.j2cs.ipw50b.a(ho,1000);
         }
      }
      else {
         // Stops when acceptance is turned off or a hook replaces or closes the socket; complete
         // lines go out with isLine true and forced chunks with false.
         while (current == socket && acceptData) {
            byte[] data = s();
            if (data != null) {
               readPos = scanPos;
               a(data,true);
            }
            else {
               data = u();
               if (data != null) {
                  readPos = scanPos;
                  a(data,false);
               }
               else {
                  // Reached only when nothing is left, which releases any thread waiting in the
                  // branch above.
                  if (!dataDelivered) {
                     dataDelivered = true;
                     nsoftware.core.j2cs.ipw50b.a(ho);
                  }
                  break;
               }
            }
         }
      }
   }
   /// <summary>
   /// Contiguous free space from writePos, keeping one slot empty: with 2049 bytes, read 0 and
   /// write 0 give 2048, read 100 and write 2000 give 49, read 2000 and write 100 give 1899.
   /// </summary>
   internal int i() {
      int free;
      if (writePos >= readPos) {
         free = buffer.Length - writePos;
         if (readPos == 0) {
            free--;
         }
      }
      else {
         free = readPos - writePos - 1;
      }
      return free;
   }
   /// <summary>
   /// Issues the next receive into the free space at writePos, first growing the ring when
   /// maxLineLength has been raised.
   /// </summary>
   internal void y() {
      if (!receivePending) {
         return;
      }
      receivePending = false;
      if (buffer.Length + 1 < maxLineLength) {
         byte[] grown = new byte[(System.Int32)(maxLineLength + 1)];
         // Unwrapped data keeps its indexes in the larger array; wrapped data is moved so it
         // starts at index 0, and the indexes shift to match.
         if (readPos <= writePos) {
            Array.Copy(buffer,readPos,grown,readPos,writePos - readPos);
         }
         else {
            int tailLength = buffer.Length - readPos;
            Array.Copy(buffer,readPos,grown,0,tailLength);
            Array.Copy(buffer,0,grown,tailLength,writePos);
            readPos = 0;
            scanPos = 0;
            writePos += tailLength;
         }
         buffer = grown;
      }
      try {
         socket.a(buffer,writePos,i(),0,receiveCallback,socket);
      }
      catch (Exception ex) {
         // A failed receive is reported through the c(ipw50ax) hook and the connection is closed,
         // with errors from closing ignored.
         c(new ipw50ax(ex));
         try {
            a(false,0);
         }
         catch {
         }
      }
   }
   /// <summary>
   /// Receive completion: each positive count advances writePos, delivers what is complete and
   /// re-arms the receive.
   /// </summary>
   internal void e(IAsyncResult result) {
      lock(ho) {
         if (result.AsyncState != socket) {
            return;
         }
         // The first data ends the watcher started by k() for an adopted socket.
         if (connectWatcher != null) {
            connectWatcher.c = true;
            connectWatcher = null;
         }
         int received = 0;
         ipw50ax error = null;
         try {
            received = socket.a(result);
         }
         catch (Exception ex) {
            error = new ipw50ax(ex);
         }
         if (received > 0) {
            writePos = a(writePos,received);
            q();
            receivePending = true;
            y();
         }
         else {
            // On end of stream or error, the terminator goes back to ipw50q.j and its setter
            // flushes what remains buffered before the socket is closed and the disconnect hook
            // gets the error (null on a plain close).
            b(ipw50q.j);
            if (result.AsyncState == socket) {
               CloseSocket();
               a(error);
            }
         }
      }
   }
   /// <summary>
   /// Shuts down both directions only when linger is on, then closes; errors from either step go to
   /// the c(ipw50ax) hook, and the socket field is always cleared.
   /// </summary>
   private void CloseSocket() {
      try {
         if (linger) {
            socket.a(SocketShutdown.Both);
         }
      }
      catch (Exception e) {
         c(new ipw50ax(e));
      }
      try {
         socket.f();
      }
      catch (Exception e) {
         c(new ipw50ax(e));
      }
      socket = null;
   }
   internal System.Int32 n() {
      return bytesSent;
   }
   internal void a(Byte[] data) {
      a(data,0,data.Length,0L,0);
   }
   internal void a(Byte[] data, long start, System.Int32 flags) {
      a(data,0,data.Length,start,flags);
   }
   /// <summary>
   /// Non-blocking send: one attempt, where a SocketException with ErrorCode 10035 counts as
   /// nothing sent. If anything is left, a zero-length send is queued so a(IAsyncResult) can report
   /// readiness, and the error 135 is thrown.
   /// </summary>
   internal void b(Byte[] data, System.Int32 offset, System.Int32 count, long start, System.Int32 flags) {
      mode = 1;
      try {
         bytesSent = socket.a(data,offset,count,0);
      }
      catch (Exception e) {
         if (!(e is SocketException) || ((SocketException)e).ErrorCode != 10035) {
            throw new ipw50ax(e);
         }
      }
      if (bytesSent != count) {
         readyToSend = false;
         try {
            socket.b(ipw50q.j,0,0,0,sendReadyCallback,socket);
         }
         catch (Exception e2) {
            throw new ipw50ax(e2);
         }
         throw new ipw50ax(135);
      }
   }
   /// <summary>
   /// Waiting send: repeats until all count bytes go out, waiting on base.b(start) whenever the
   /// socket cannot take more; the finally records how many bytes left even when an exception ends
   /// the loop.
   /// </summary>
   internal void c(Byte[] data, System.Int32 offset, System.Int32 count, long start, System.Int32 flags) {
      mode = 0;
      int position = offset;
      int remaining = count;
      int sent = 0;
      try {
         while (true) {
            try {
               sent = socket.a(data,position,remaining,0);
               position += sent;
               remaining -= sent;
            }
            catch (Exception e) {
               if (!(e is SocketException) || ((SocketException)e).ErrorCode != 10035) {
                  throw new ipw50ax(e);
               }
            }
            if (remaining == 0) {
               break;
            }
            readyToSend = false;
            try {
               socket.b(ipw50q.j,0,0,0,sendReadyCallback,socket);
            }
            catch (Exception e2) {
               throw new ipw50ax(e2);
            }
            while (!readyToSend) {
               base.b(start);
            }
            // The connection closed while waiting, so the send stops with an error.
            if (socket == null) {
               throw new ipw50ax(1117);
            }
         }
      }
      finally {
         bytesSent = position - offset;
         mode = 1;
      }
   }
   /// <summary>
   /// Send entry point, where start 0 picks the one-shot path; while an earlier partial send awaits
   /// readiness it returns at once with bytesSent 0.
   /// </summary>
   internal void a(Byte[] data, System.Int32 offset, System.Int32 count, long start, System.Int32 flags) {
      lock(ho) {
         if (socket == null) {
            throw new ipw50ax(1117);
         }
         bytesSent = 0;
         if (!readyToSend) {
            return;
         }
         try {
            if (start == 0) {
               b(data,offset,count,start,flags);
            }
            else {
               c(data,offset,count,start,flags);
            }
         }
         catch (ipw50ax e) {
            // The 135 raised for a partial non-blocking send keeps the connection open; other
            // failures close it before rethrowing.
            if (e.b() != 135 && socket != null && socket.b()) {
               CloseSocket();
            }
            throw e;
         }
         finally {
            // Unless flags is 1, the a(int, Byte[]) hook always hears what was sent, including
            // after a failure.
            if (flags != 1) {
               Byte[] sentData;
               if (bytesSent < data.Length) {
                  sentData = new byte[(System.Int32)bytesSent];
                  Array.Copy(data,offset,sentData,0,bytesSent);
               }
               else {
                  sentData = data;
               }
               a(bytesSent,sentData);
            }
         }
      }
   }
   /// <summary>
   /// Write-readiness callback: completes the zero-byte send, polls the socket for writability
   /// until it answers, then under the lock marks sending possible. A blocked sender is woken
   /// through ipw50b.a in wait mode, and otherwise the a() hook runs.
   /// </summary>
   internal void a(IAsyncResult result) {
      if (result.AsyncState != socket) {
         return;
      }
      try {
         socket.c(result);
      }
      catch (Exception) {
      }
      try {
         do {
            if (socket.a(10000,SelectMode.SelectWrite)) {
               break;
            }
         } while (true);
      }
      catch (Exception) {
      }
      lock(ho) {
         if (result.AsyncState != socket) {
            return;
         }
         readyToSend = true;
         if (mode == 0) {
            nsoftware.core.j2cs.ipw50b.a(ho);
         }
         else {
            a();
         }
      }
   }
   /// <summary>
   /// Applies stored options to a freshly connected socket; when setting one fails, the field is
   /// refreshed from the socket where that succeeds, so getters show the real value.
   /// </summary>
   internal void o() {
      socket.a(false);
      try {
         socket.a(SocketOptionLevel.Socket,SocketOptionName.KeepAlive,keepAlive ? 1 : 0);
      }
      catch {
         try {
            keepAlive = (bool)socket.a(SocketOptionLevel.Socket,SocketOptionName.KeepAlive);
         }
         catch {
         }
      }
      try {
         socket.a(SocketOptionLevel.Socket,SocketOptionName.SendBuffer,sendBufferSize);
      }
      catch {
         try {
            sendBufferSize = (int)socket.a(SocketOptionLevel.Socket,SocketOptionName.SendBuffer);
         }
         catch {
         }
      }
      try {
         socket.a(SocketOptionLevel.Socket,SocketOptionName.ReceiveBuffer,receiveBufferSize);
      }
      catch {
         try {
            receiveBufferSize = (int)socket.a(SocketOptionLevel.Socket,SocketOptionName.ReceiveBuffer);
         }
         catch {
         }
      }
      try {
         socket.a(SocketOptionLevel.Socket,SocketOptionName.Linger, new LingerOption(true, linger ? 100 : 0));
      }
      catch {
         try {
            linger = (bool)socket.a(SocketOptionLevel.Socket,SocketOptionName.Linger);
         }
         catch {
         }
      }
      // In wait mode the connecting caller is woken; then the connected hook runs with no error,
      // and a() runs if that hook left the socket open.
      if (mode == 0) {
         nsoftware.core.j2cs.ipw50b.a(ho);
      }
      b((ipw50ax) null);
      if (socket != null) {
         a();
      }
   }
   /// <summary>
   /// Connect failure: in wait mode the first error is kept in hp for the waiting caller; the
   /// connected hook always receives it.
   /// </summary>
   internal void d(ipw50ax error) {
      if (mode == 0 && hp == null) {
         hp = error;
      }
      b(error);
      nsoftware.core.j2cs.ipw50b.a(ho);
   }
   /// <summary>
   /// Hooks with empty bodies; ipw50bq overrides a(), a(Byte[],bool), b, a(ipw50ax) and c, so
   /// a(int) and a(int,Byte[]) stay no-ops there.
   /// </summary>
   public virtual void a(int value) {}
   public virtual void b(ipw50ax error) {}
   public virtual void a(ipw50ax error) {}
   public virtual void a(Byte[] data, bool isLine) {}
   public virtual void c(ipw50ax error) {}
   public virtual void a() {}
   public virtual void a(int count, Byte[] data) {}
}
/// <summary>
/// One server-side connection, identified by its slot index in owner.ir; events are forwarded to
/// the owner with that index and the lock is the owner's ho.
/// </summary>
internal class ipw50bq:ipw50ce {
   private ipw50ba owner;
   private System.Int32 index;
   internal ipw50bq(System.Int32 connectionIndex,Socket existingSocket,ipw50ba server):base(existingSocket,server.ho) {
      owner = server;
      index = connectionIndex;
      s(((ipw50al)server).d);
   }
   public override void a() {
      owner.k(index);
   }
   public override void a(Byte[] data, bool isLine) {
      owner.a(index,data,isLine);
   }
   /// <summary>
   /// Connected hook: on error the slot is freed; if owner.c() is false the slot is freed and the
   /// connection dropped; otherwise the owner's count jc rises and the owner is notified.
   /// </summary>
   public override void b(ipw50ax error) {
      if (error != null) {
         owner.ir[index] = null;
      }
      else if (!owner.c()) {
         try {
            owner.ir[index] = null;
            a(false,0L);
         }
         catch (ipw50ax) {
         }
      }
      else {
         if (error == null) {
            owner.jc++;
         }
         owner.b(index,error);
      }
      nsoftware.core.j2cs.ipw50b.a(owner.ho);
   }
   /// <summary>
   /// Disconnect hook: runs only while the slot is still set, so the count jc drops once per
   /// connection even if this is reached again.
   /// </summary>
   public override void a(ipw50ax error) {
      if (owner.ir[index] != null) {
         owner.jc--;
         owner.a(index,error);
         owner.ir[index] = null;
         nsoftware.core.j2cs.ipw50b.a(owner.ho);
      }
   }
   public override void c(ipw50ax error) {
      owner.c(index,error);
   }
}
}
