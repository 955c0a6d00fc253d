/*
 * Iz is a cF subclass that holds four Kerberos settings, answers per-connection queries and relays
 * connection and SSL events to the handler in gom. Settings are read or written by name through H,
 * which delegates unknown names to the base class. Each per-connection call finds its IS object
 * through GetConnection, using the id string as the key. jQ creates an IS for each new socket, and
 * jr(int) runs the base shutdown step first and then calls s on every stored connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Runtime.Remoting;
using System.Threading.Tasks;

namespace ipw240P
{
	internal sealed partial class Iz : cF
	{
		public string t()
		{
			return this.Q;
		}

		public bool g(string value)
		{
			// string.Contains is an ordinal, case-sensitive substring test, and it throws
			// ArgumentNullException when value is null.
			return this.Q.Contains(value);
		}

		public override void MQ(string value)
		{
			I = value;
		}

		public override string NN()
		{
			return I;
		}

		public void J(string value)
		{
			l = value;
		}

		public string n()
		{
			return l;
		}

		public void m(string value)
		{
			gok = value;
		}

		public string V()
		{
			return gok;
		}

		public void F(string value)
		{
			gol = value;
		}

		public string R()
		{
			return gol;
		}

		public bool m()
		{
			return U;
		}

		/// <summary>
		/// These async methods contain no await, so they run synchronously. An exception from the
		/// lookup or the call comes back as a faulted task, not as a throw at the call site.
		/// </summary>
		public async Task<string> c(string connectionId, string name)
		{
			return GetConnection(connectionId).X(name);
		}

		public async Task<string> V(string connectionId, int index)
		{
			return GetConnection(connectionId).d(index);
		}

		public async Task<string> R(string connectionId, int index)
		{
			return GetConnection(connectionId).Y(index);
		}

		public async Task<int> k(string connectionId)
		{
			return GetConnection(connectionId).Y();
		}

		public async Task<string> X(string connectionId, string value)
		{
			return GetConnection(connectionId).R(value);
		}

		public async Task<string> b(string connectionId, int index)
		{
			return GetConnection(connectionId).t(index);
		}

		public async Task<string> m(string connectionId, int index)
		{
			return GetConnection(connectionId).n(index);
		}

		public async Task<int> R(string connectionId)
		{
			return GetConnection(connectionId).m();
		}

		public async Task<string> e(string connectionId, string value)
		{
			return GetConnection(connectionId).k(value);
		}

		public async Task<string> d(string connectionId, int index)
		{
			return GetConnection(connectionId).u(index);
		}

		public async Task<string> i(string connectionId, int index)
		{
			return GetConnection(connectionId).z(index);
		}

		public async Task<int> i(string connectionId)
		{
			return GetConnection(connectionId).V();
		}

		public async Task s(string connectionId, string name, string value)
		{
			GetConnection(connectionId).h(name, value);
		}

		public async Task b(string connectionId, int code, string description, byte[] data)
		{
			// Unlike its neighbours, this call returns a task, and it is awaited so its failures
			// reach the caller.
			await GetConnection(connectionId).b(code, description, data);
		}

		protected internal override async Task<string> H(dxV propName)
		{
			// Dj() picks the direction: true returns the stored value, false stores Dy(). For
			// example, "KerberosRealm" with Dj() true returns R(); with Dj() false it calls
			// F(Dy()) and falls through to return an empty string.
			if (propName.u("KerberosSPN"))
				if (propName.Dj())
					return NN();
				else
					MQ(propName.Dy());
			else if (propName.u("KerberosKeytabFile"))
				if (propName.Dj())
					return n();
				else
					J(propName.Dy());
			else if (propName.u("KerberosKDC"))
				if (propName.Dj())
					return V();
				else
					m(propName.Dy());
			else if (propName.u("KerberosRealm"))
				if (propName.Dj())
					return R();
				else
					F(propName.Dy());
			else
				return await base.H(propName);
			return "";
		}

		protected internal override od jQ(System.Net.Sockets.Socket socket, string connectionId)
		{
			// The same id is passed in both of the last two parameters.
			IS connection = new IS(this, socket, connectionId, connectionId);
			return connection;
		}

		protected internal override async Task pU(object e)
		{
			// The cast throws InvalidCastException if e is not an IS.
			IS connection = (IS) e;
			var savedState = ((Md)connection).q();
			await connection.b(true, false);
		}

		internal override async Task jr(int code)
		{
			// The base step runs before the loop, so the connections are visited only after it
			// completes.
			await base.jr(code);
			var connections = ((cF)this).Q;
			var keys = MM.R((IDictionary)connections);
			while (keys.MoveNext())
			{
				object key = keys.Current;
				// Each key is looked up again and null entries are skipped. The connections are
				// awaited one after another, not concurrently.
				IS connection = (IS) MM.y<object, object>(connections, key);
				if (connection != null)
					await connection.s();
			}
		}

		private IS GetConnection(object connectionId)
		{
			// A null from Sa passes through the cast, so a bad id shows up as a
			// NullReferenceException in the caller. A non-IS object throws InvalidCastException
			// here.
			return (IS)(object)this.Sa(connectionId);
		}

		protected internal override async Task jB(string connectionId, int code, string description)
		{
			// Every forwarder checks gom first, so when no handler is set, events are dropped
			// without error.
			if (gom != null)
				gom.R(connectionId, code, description);
		}

		protected internal override void jy(string connectionId, int code, bool[] accept)
		{
			// Arrays are reference types, so the handler can write a decision into accept and the
			// change is seen by whoever holds the same array.
			if (gom != null)
				gom.L(connectionId, code, accept);
		}

		protected internal override async Task jT(string connectionId, byte[] data, bool flag)
		{
			if (gom != null)
				gom.W(connectionId, data, flag);
		}

		protected internal override async Task jp(string connectionId, int code, string description)
		{
			if (gom != null)
				gom.f(connectionId, code, description);
		}

		protected internal override void jE(string connectionId, int code, string description)
		{
			if (gom != null)
				gom.m(connectionId, code, description);
		}

		public void R(string connectionId, string first, string second)
		{
			if (gom != null)
				gom.G(connectionId, first, second);
		}

		public void X(string connectionId, string first, string second, string third)
		{
			if (gom != null)
				gom.g(connectionId, first, second, third);
		}

		public void P(string connectionId, string first, string second, string third, bool[] accept)
		{
			if (gom != null)
				gom.U(connectionId, first, second, third, accept);
		}

		public void h(string connectionId, int code, string first, string second)
		{
			if (gom != null)
				gom.f(connectionId, code, first, second);
		}

		/// <summary>
		/// The object id is cast to string, so an id of any other type throws InvalidCastException.
		/// </summary>
		public override void jr(object connectionId, string message)
		{
			if (gom != null)
				gom.FireSSLStatus((string)connectionId, message);
		}

		public override void E(object connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (gom != null)
				gom.FireSSLClientAuthentication((string)connectionId, certEncoded, certSubject, certIssuer, status, accept);
		}

		public override void y(object connectionId, string first, string second, int[] numbers, string[] third, string[] fourth, string[] fifth)
		{
			if (gom != null)
				gom.FireSSLConnectionRequest((string)connectionId, first, second, numbers, third, fourth, fifth);
		}

		public void J(string connectionId, string first, string second, string third, string[] values)
		{
			if (gom != null)
				gom.j(connectionId, first, second, third, values);
		}

		public void f(string connectionId, string first, string second, string third, string fourth, string fifth, bool[] accept)
		{
			if (gom != null)
				gom.b(connectionId, first, second, third, fourth, fifth, accept);
		}
	}
}
