/*
 * Wraps a separate Socket held in nh and forwards each connect, bind, send, receive, option, poll,
 * close and shutdown call to it, returning its result unchanged. The wrapper derives from Socket,
 * but every member shown here works on nh and not on the inherited socket, so nh must be assigned
 * before any call. Asynchronous work started with a Begin-style overload has to be finished with
 * the matching End overload on the same wrapper.
 */
namespace nsoftware.core {
	using System;
	using System.Net.Sockets;
	using Thread = System.Threading.Thread;
	
	internal class ipw50b1:System.Net.Sockets.Socket
	{
		/// <summary>
		/// The socket that every member delegates to; while it is null, each member throws
		/// NullReferenceException.
		/// </summary>
		public Socket nh;
		public virtual void b(System.Net.EndPoint remoteEndPoint)
		{
			nh.Connect(remoteEndPoint);
		}
		/// <summary>
		/// Pairs with b(IAsyncResult): the returned handle must be passed there to complete the
		/// connect and to surface its error.
		/// </summary>
		public virtual IAsyncResult a(System.Net.EndPoint remoteEndPoint, System.AsyncCallback callback, System.Object state)
		{
			IAsyncResult result = nh.BeginConnect(remoteEndPoint, callback, state);
			return result;
		}
		/// <summary>
		/// Pairs with a(IAsyncResult), which returns the number of bytes received.
		/// </summary>
		public virtual IAsyncResult a(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags flags, System.AsyncCallback callback, System.Object state)
		{
			IAsyncResult result = nh.BeginReceive(buffer, offset, size, flags, callback, state);
			return result;
		}
		public virtual IAsyncResult b(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags flags, System.AsyncCallback callback, System.Object state)
		{
			IAsyncResult result = nh.BeginSend(buffer, offset, size, flags, callback, state);
			return result;
		}
		public virtual void a(System.Net.EndPoint localEndPoint)
		{
			nh.Bind(localEndPoint);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool c()
		{
			bool result = nh.Blocking;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(bool blocking)
		{
			nh.Blocking = blocking;
		}
		public virtual void f()
		{
			nh.Close();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool b()
		{
			bool result = nh.Connected;
			return result;
		}
		public virtual System.Object a(System.Net.Sockets.SocketOptionLevel level, System.Net.Sockets.SocketOptionName name)
		{
			System.Object result = nh.GetSocketOption(level, name);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual System.Net.EndPoint d()
		{
			System.Net.EndPoint result = nh.LocalEndPoint;
			return result;
		}
		/// <summary>
		/// microSeconds is in microseconds, so 1000000 waits up to one second; mode selects whether
		/// readability, writability or an error condition is tested.
		/// </summary>
		public virtual bool a(int microSeconds, System.Net.Sockets.SelectMode mode)
		{
			bool result = nh.Poll(microSeconds, mode);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual System.Net.EndPoint e()
		{
			System.Net.EndPoint result = nh.RemoteEndPoint;
			return result;
		}
		public virtual int a(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags flags)
		{
			int result = nh.Send(buffer, offset, size, flags);
			return result;
		}
		public virtual void a(System.Net.Sockets.SocketOptionLevel level, System.Net.Sockets.SocketOptionName name, int value)
		{
			nh.SetSocketOption(level, name, value);
		}
		public virtual void a(System.Net.Sockets.SocketOptionLevel level, System.Net.Sockets.SocketOptionName name, System.Object value)
		{
			nh.SetSocketOption(level, name, value);
		}
		public virtual void b(IAsyncResult asyncResult)
		{
			nh.EndConnect(asyncResult);
		}
		/// <summary>
		/// Returns the number of bytes received; 0 means the remote side closed the connection.
		/// </summary>
		public virtual int a(IAsyncResult asyncResult)
		{
			int result = nh.EndReceive(asyncResult);
			return result;
		}
		public virtual void c(IAsyncResult asyncResult)
		{
			nh.EndSend(asyncResult);
		}
		public virtual void a(System.Net.Sockets.SocketShutdown how)
		{
			nh.Shutdown(how);
		}
	}
}
