/*
 * Connects a TElSimpleWebDAVServer to the owning Tvg component. It creates the server, attaches a
 * handler here to each server event listed in d(), and forwards each event to a matching Fire
 * method on the owner. Ref arguments are passed through Jx holder arrays, and the owner's answers
 * are copied back out of them. Most resource operations run in three steps: a Before handler that
 * may change the action, a main handler whose result goes through ie.Gt and ie.Gi, and an After
 * handler in which a status set through the "HTTPStatusCode" property wins. Per-connection byte
 * buffers (fev) and file entries (few) carry data between the owner and the server.
 */
using System;

namespace sbx240M
{
	public class TvM : TTx
	{
		/// <summary>
		/// The server instance created in WF. Every accessor, event hookup and request entry point
		/// in this class goes through it, so it must be assigned before d() runs.
		/// </summary>
		protected SBWebDAVServer.TElSimpleWebDAVServer x;

		/// <summary>
		/// User list owned by this object. It is cleared on reset, refilled by T, and copied into
		/// the server's user list when the server starts in Wg.
		/// </summary>
		protected TvT fes;

		/// <summary>
		/// The value X() returns. It is either the same object as fes or null after T(null), so
		/// callers must allow for null.
		/// </summary>
		protected TvT fet;

		/// <summary>
		/// Template file entry set through O. M(connectionId) stores it into few for one
		/// connection.
		/// </summary>
		protected Tyu feu;

		/// <summary>
		/// Per-connection byte storage keyed by connection id and an empty name. The read and write
		/// handlers and the Get/SetClientBuffer methods exchange data through it.
		/// </summary>
		protected Jw fev;

		/// <summary>
		/// Per-connection file entries, filled by M and reset through few.J() in ResetState.
		/// </summary>
		protected Tvc few;

		/// <summary>
		/// Shared by the constructor and xp. It clears the user list, resets few and fev, restores
		/// the list separator ett to CRLF, and re-attaches the server events. The separator is
		/// needed to split the owner's list strings in F and Be. It dereferences fes, few and fev,
		/// so those must exist before this runs.
		/// </summary>
		private void ResetState()
		{
			fes.Clear();
			few.J();
			fev.G();
			ett = "\r\n";
			d();
		}

		/// <summary>
		/// Creates the concrete WebDAV server, keeps a typed reference in x for later use, and
		/// returns it to the base class as an SSL server. DeleteWithProperties is turned on before
		/// anything else uses the server.
		/// </summary>
		protected override SBSSLServer.TElSimpleSSLServer WF()
		{
			SBSSLServer.TElSimpleSSLServer server = new SBWebDAVServer.TElSimpleWebDAVServer();
			x = (SBWebDAVServer.TElSimpleWebDAVServer)server;
			x.DeleteWithProperties = true;
			return server;
		}

		/// <summary>
		/// Records the owner only when it is a Tvg. Otherwise fae keeps its previous value, and the
		/// handlers below do nothing while fae is null.
		/// </summary>
		protected override void ij(object owner, object context)
		{
			if (owner is Tvg) fae = (Tvg)owner;
		}

		/// <summary>
		/// Attaches a handler to each server event. Several method names are overloaded (d, p, Q,
		/// U, m, Y, I), and C# picks the overload whose parameter list matches each event's
		/// delegate type. For example, OnBeforeCreateCollection gets d(object, string, ref int),
		/// and OnAfterRenameResource gets the four-argument d.
		/// </summary>
		protected virtual void d()
		{
			x.OnQueryQuota += D;
			x.OnAuthAttempt += p;
			x.OnBeforeRequest += e;
			x.OnPreparedHeaders += B;
			x.OnBeforeCustomRequest += I;
			x.OnCustomRequest += Q;
			x.OnAfterCustomRequest += J;
			x.OnBeforeLockResource += C;
			x.OnLockResource += N;
			x.OnAfterLockResource += U;
			x.OnBeforeRefreshLock += G;
			x.OnRefreshLock += c;
			x.OnAfterRefreshLock += h;
			x.OnBeforeUnlockResource += k;
			x.OnUnlockResource += V;
			x.OnAfterUnlockResource += T;
			x.OnBeforeCreateCollection += d;
			x.OnCreateCollection += p;
			x.OnAfterCreateCollection += R;
			x.OnBeforeCreateCalendar += Q;
			x.OnCreateCalendar += m;
			x.OnAfterCreateCalendar += l;
			x.OnBeforeRenameResource += f;
			x.OnRenameResource += Y;
			x.OnAfterRenameResource += d;
			x.OnBeforeCopyResource += b;
			x.OnCopyResource += I;
			x.OnAfterCopyResource += U;
			x.OnBeforeRemoveResource += w;
			x.OnRemoveResource += X;
			x.OnAfterRemoveResource += a;
			x.OnBeforeDownloadResource += Z;
			x.OnDownloadResource += P;
			x.OnReadResource += j;
			x.OnDownloadResourceCompleted += BN;
			x.OnBeforeUploadResource += BB;
			x.OnUploadResource += L;
			x.OnWriteResource += BC;
			x.OnUploadResourceCompleted += BU;
			x.OnListSubresources += F;
			x.OnListProperties += Be;
			x.OnBeforeWriteProperties += Bh;
			x.OnWriteProperty += Y;
			x.OnAfterWriteProperties += Bk;
			x.OnBeforeReadProperties += BG;
			x.OnReadProperty += Q;
			x.OnAfterReadProperties += BF;
			x.OnRemoveProperty += m;
		}

		/// <summary>
		/// Reads the status an owner handler set for this request. It returns 0 when sender is not
		/// a TElSimpleWebDAVServerThread, and After handlers read that 0 as "no override".
		/// </summary>
		protected int k(object thread)
		{
			int result;
			if (thread is SBWebDAVServer.TElSimpleWebDAVServerThread)
			{
				result = ((SBWebDAVServer.TElSimpleWebDAVServerThread)thread).UserStatusCode;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Stores a user status on the sender thread. Senders of any other type are ignored
		/// silently.
		/// </summary>
		protected void G(object thread, int statusCode)
		{
			if (thread is SBWebDAVServer.TElSimpleWebDAVServerThread)
			{
				((SBWebDAVServer.TElSimpleWebDAVServerThread)thread).UserStatusCode = statusCode;
			}
		}

		/// <summary>
		/// Linear search over the server's threads for the one whose ConnectionId matches. Only the
		/// first match is updated and the loop stops there; if nothing matches, nothing changes.
		/// The do-while runs index from 0 to ThreadCount-1: with 3 threads, lastIndex goes from 2
		/// to 3 and the loop visits 0, 1 and 2. With 0 threads the loop is skipped.
		/// </summary>
		protected void k(long connectionId, int statusCode)
		{
			int lastIndex = x.ThreadCount - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do
				{
					SBWebDAVServer.TElSimpleWebDAVServerThread serverThread = x[index] as SBWebDAVServer.TElSimpleWebDAVServerThread;
					if (serverThread.ConnectionId == connectionId)
					{
						serverThread.UserStatusCode = statusCode;
						break;
					}
					index++;
				}
				while (index != lastIndex);
			}
		}

		/// <summary>
		/// Authentication hook. accept makes a round trip through a holder array even when there is
		/// no owner, and then the server's own decision stands. Otherwise the owner can flip it.
		/// </summary>
		protected virtual void p(object sender, long connectionId, string method, string uri, string authMethod, string username, string password, ref bool accept)
		{
			bool[] acceptHolder = Jx.Wo(accept);
			if (fae != null)
			{
				((Tvg)fae).FireAuthAttempt(connectionId, method, uri, authMethod, username, password, acceptHolder);
			}
			accept = Jx.Ws(acceptHolder);
		}

		/// <summary>
		/// Quota query. available and used change only when an owner exists. Each value goes out
		/// and comes back through its own holder.
		/// </summary>
		protected virtual void D(object sender, long connectionId, string user, ref long available, ref long used)
		{
			if (fae != null)
			{
				long[] availableHolder = Jx.Wx(available);
				long[] usedHolder = Jx.Wx(used);
				((Tvg)fae).FireQueryQuota(connectionId, user, availableHolder, usedHolder);
				available = Jx.WW(availableHolder);
				used = Jx.WW(usedHolder);
			}
		}

		/// <summary>
		/// Converts the request's Method enum value to a verb string for the owner. Values 0–7 map
		/// to fixed verbs, 8 takes CustomMethod, and any other value passes null. If the owner
		/// rejects the request, the response becomes 405 Method Not Allowed. When the owner
		/// accepts, statusCode and statusText are left as the server set them.
		/// </summary>
		protected void e(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams requestParams, ref bool accept, ref int statusCode, ref string statusText)
		{
			string method = null;
			if (fae != null)
			{
				switch ((int)requestParams.Method)
				{
				case 0:
					method = "GET";
					break;
				case 1:
					method = "POST";
					break;
				case 2:
					method = "HEAD";
					break;
				case 3:
					method = "OPTIONS";
					break;
				case 4:
					method = "DELETE";
					break;
				case 5:
					method = "TRACE";
					break;
				case 6:
					method = "PUT";
					break;
				case 7:
					method = "CONNECT";
					break;
				case 8:
					method = requestParams.CustomMethod;
					break;
				}
				bool[] acceptHolder = Jx.Wo(accept);
				((Tvg)fae).FireBeforeRequest(connectionId, method, requestParams.URL, acceptHolder);
				accept = Jx.Ws(acceptHolder);
				if (!accept)
				{
					statusCode = 405;
					statusText = "Method Not Allowed";
				}
			}
		}

		/// <summary>
		/// Only the connection id reaches the owner. The prepared header list is not passed on, so
		/// the owner cannot change it here.
		/// </summary>
		protected virtual void B(object sender, long connectionId, SBStringList.TElStringList headers)
		{
			if (fae != null)
			{
				((Tvg)fae).FireHeadersPrepared(connectionId);
			}
		}

		/// <summary>
		/// Before-step pattern used by all the Before handlers below. The action value goes into an
		/// int holder, the owner may replace it, and the holder's value is written back to the
		/// server.
		/// </summary>
		protected void I(object sender, string url, string method, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeCustomRequest(server.B(sender), url, method, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		/// <summary>
		/// Main-step pattern. result is converted with ie.Gt before the owner sees it, and the
		/// owner's value is converted back with ie.Gi.
		/// </summary>
		protected void Q(object sender, string url, string method, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireCustomRequest(server.B(sender), url, method, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// After-step pattern shared by every After handler. The thread's user status is first
		/// reset to 0, so a value left over from an earlier event cannot leak in. The owner is then
		/// fired; during that call it may set "HTTPStatusCode", which b routes into the thread. A
		/// nonzero user status replaces result outright; otherwise ie.G combines the owner's holder
		/// value with the original result.
		/// </summary>
		protected void J(object sender, string url, string method, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterCustomRequest(server.B(sender), url, method, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		protected void C(object sender, string path, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeLockObject(server.B(sender), path, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		/// <summary>
		/// The lock scope reaches the owner as a bool that is true only for lsExclusive, and the
		/// depth is converted by TyJ.n. The token the owner writes back replaces lockToken.
		/// </summary>
		protected void N(object sender, string path, string owner, SBWebDAVCommon.TSBWebDAVLockScope scope, SBWebDAVCommon.TSBWebDAVDepth depth, long timeout, ref string lockToken)
		{
			TvM server = this;
			if (fae != null)
			{
				string[] tokenHolder = Jx.Wr(lockToken);
				((Tvg)fae).FireLockObject(server.B(sender), path, owner, scope == SBWebDAVCommon.TSBWebDAVLockScope.lsExclusive, TyJ.n(depth), timeout, tokenHolder);
				lockToken = Jx.Wt(tokenHolder);
			}
		}

		/// <summary>
		/// Same status precedence as the After step in J: a nonzero user status wins, otherwise
		/// ie.G merges the values.
		/// </summary>
		protected void U(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterLockObject(server.B(sender), path, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		protected void G(object sender, string path, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeRefreshLock(server.B(sender), path, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		/// <summary>
		/// The owner decides success through a bool holder that starts at the server's value.
		/// </summary>
		protected void c(object sender, string path, string lockToken, long timeout, ref bool success)
		{
			TvM server = this;
			if (fae != null)
			{
				bool[] successHolder = Jx.Wo(success);
				((Tvg)fae).FireRefreshLock(server.B(sender), path, lockToken, timeout, successHolder);
				success = Jx.Ws(successHolder);
			}
		}

		/// <summary>
		/// Same After-step precedence as J.
		/// </summary>
		protected void h(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterRefreshLock(server.B(sender), path, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		protected void k(object sender, string path, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeUnlockObject(server.B(sender), path, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		/// <summary>
		/// The owner can accept or refuse the unlock for the given token through the success
		/// holder.
		/// </summary>
		protected void V(object sender, string path, string lockToken, ref bool success)
		{
			TvM server = this;
			if (fae != null)
			{
				bool[] successHolder = Jx.Wo(success);
				((Tvg)fae).FireUnlockObject(server.B(sender), path, lockToken, successHolder);
				success = Jx.Ws(successHolder);
			}
		}

		/// <summary>
		/// Same After-step precedence as J.
		/// </summary>
		protected void T(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterUnlockObject(server.B(sender), path, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		protected void d(object sender, string path, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeCreateCollection(server.B(sender), path, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		protected void p(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireCreateCollection(server.B(sender), path, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// Same After-step precedence as J.
		/// </summary>
		protected void R(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterCreateCollection(server.B(sender), path, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		protected void Q(object sender, string path, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeCreateCalendar(server.B(sender), path, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		protected void m(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireCreateCalendar(server.B(sender), path, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// Same After-step precedence as J.
		/// </summary>
		protected void l(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterCreateCalendar(server.B(sender), path, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		protected void f(object sender, string path, string newPath, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeRenameObject(server.B(sender), path, newPath, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		protected void Y(object sender, string path, string newPath, bool overwrite, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireRenameObject(server.B(sender), path, newPath, overwrite, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// Same After-step precedence as J, with the source and destination paths passed through.
		/// </summary>
		protected void d(object sender, string path, string newPath, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterRenameObject(server.B(sender), path, newPath, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		protected void b(object sender, string path, string destination, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeCopyObject(server.B(sender), path, destination, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		protected void I(object sender, string path, string destination, bool overwrite, SBWebDAVCommon.TSBWebDAVDepth depth, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireCopyObject(server.B(sender), path, destination, overwrite, TyJ.n(depth), resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// Same After-step precedence as J.
		/// </summary>
		protected void U(object sender, string path, string destination, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterCopyObject(server.B(sender), path, destination, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		protected void w(object sender, string path, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeRemoveObject(server.B(sender), path, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		protected void X(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireRemoveObject(server.B(sender), path, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// Same After-step precedence as J.
		/// </summary>
		protected void a(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterRemoveObject(server.B(sender), path, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		/// <summary>
		/// path is a ref parameter, but only its value is passed to the owner, so the owner cannot
		/// redirect the download here.
		/// </summary>
		protected void Z(object sender, ref string path, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeDownloadObject(server.B(sender), path, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		protected void P(object sender, string path, long position, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireDownloadObject(server.B(sender), path, position, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// Supplies download data. The owner handler is expected to place bytes under this
		/// connection's key in fev (for example through SetClientBuffer) during FireReadObject.
		/// Those bytes are then copied into the server's buffer. bytesRead is set to 0 first
		/// because it is an out parameter, and it stays 0 without an owner.
		/// </summary>
		protected void j(object sender, ref byte[] buffer, int count, out int bytesRead, ref int result)
		{
			TvM server = this;
			bytesRead = 0;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				try
				{
					((Tvg)fae).FireReadObject(server.B(sender), count, resultHolder);
					byte[] data = fev.G(server.B(sender), "");
					byte[] dataCopy = data;
					int length;
					if (data != null)
					{
						length = ((System.Array)dataCopy).Length;
					}
					else
					{
						length = 0;
					}
					// Takes the smallest of the stored length, the requested count and the
					// destination size. For example, 10 stored bytes, count 4 and an 8-byte buffer
					// give 4. A null data array or buffer gives 0.
					bytesRead = Math.Min(length, Math.Min(count, buffer != null ? ((System.Array)buffer).Length : 0));
					// Copies at most count bytes, limited to the size of the destination. Any
					// further bytes the owner supplied are not copied.
					SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, bytesRead);
					result = ie.Gi(Jx.Wi(resultHolder));
				}
				finally
				{
					// Runs even if the owner or the copy throws, so the per-connection entry is
					// handled by fev.k for every read.
					fev.k(server.B(sender), "");
				}
			}
		}

		protected void BN(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireDownloadObjectCompleted(server.B(sender), path, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// As in Z, the ref path is only read; the owner sees it but cannot change it.
		/// </summary>
		protected void BB(object sender, ref string path, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeUploadObject(server.B(sender), path, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		/// <summary>
		/// The owner receives a bool that is true only when uploadStatus equals 2.
		/// </summary>
		protected void L(object sender, string path, long position, uint uploadStatus, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireUploadObject(server.B(sender), path, position, uploadStatus == 2, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// Stores the incoming chunk in fev under this connection's key before firing, so the owner
		/// can fetch it through GetClientBuffer during FireWriteObject. A null chunk is stored with
		/// count 0. fev.k in the finally block runs even if the owner throws. result is written
		/// only when firing succeeds.
		/// </summary>
		protected void BC(object sender, byte[] data, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				byte[] dataCopy = data;
				int length;
				if (data != null)
				{
					length = ((System.Array)dataCopy).Length;
				}
				else
				{
					length = 0;
				}
				int count = length;
				fev.G(server.B(sender), "", data, 0, count);
				try
				{
					((Tvg)fae).FireWriteObject(server.B(sender), resultHolder);
				}
				finally
				{
					fev.k(server.B(sender), "");
				}
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		protected void BU(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireUploadObjectCompleted(server.B(sender), path, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		protected void BG(object sender, string path, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeBrowse(server.B(sender), path, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		/// <summary>
		/// The owner returns every subresource name in one string, separated by ett (CRLF by
		/// default). The names are added to subresources only when the owner's status is exactly 1.
		/// For example, "a\r\nb" adds "a" and "b". The status is still converted with ie.Gi and
		/// returned for any value.
		/// </summary>
		protected void F(object sender, string path, bool deep, SBStringList.TElStringList subresources, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				string[] listHolder = Jx.Wr("");
				((Tvg)fae).FireListSubObjects(server.B(sender), path, deep, listHolder, resultHolder);
				int status = Jx.Wi(resultHolder);
				if (status == 1)
				{
					string text = Jx.Wt(listHolder);
					string[] names = Jx.y(text, ett, true);
					string[] namesCopy = names;
					int length;
					if (names != null)
					{
						length = ((System.Array)namesCopy).Length;
					}
					else
					{
						length = 0;
					}
					int lastIndex = length - 1;
					int index = 0;
					if (index <= lastIndex)
					{
						lastIndex++;
						do
						{
							subresources.Add(names[index]);
							index++;
						}
						while (index != lastIndex);
					}
				}
				result = ie.Gi(status);
			}
		}

		/// <summary>
		/// Same splitting as F, but this event has no result, so the owner's list is always added
		/// when an owner exists.
		/// </summary>
		protected void Be(object sender, string path, SBStringList.TElStringList properties)
		{
			TvM server = this;
			if (fae != null)
			{
				string[] listHolder = Jx.Wr("");
				((Tvg)fae).FireListAttributes(server.B(sender), path, listHolder);
				string[] names = Jx.y(Jx.Wt(listHolder), server.ett, true);
				string[] namesCopy = names;
				int length;
				if (names != null)
				{
					length = ((System.Array)namesCopy).Length;
				}
				else
				{
					length = 0;
				}
				int lastIndex = length - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						properties.Add(names[index]);
						index++;
					}
					while (index != lastIndex);
				}
			}
		}

		/// <summary>
		/// The value holder starts empty rather than at the incoming value. The owner's answer, or
		/// an empty string, always replaces value.
		/// </summary>
		protected void Q(object sender, string path, string namespaceUri, string name, ref string value, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				string[] valueHolder = Jx.Wr("");
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireReadAttribute(server.B(sender), path, namespaceUri, name, valueHolder, resultHolder);
				value = Jx.Wt(valueHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// Same After-step precedence as J.
		/// </summary>
		protected void BF(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterBrowse(server.B(sender), path, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		protected void Bh(object sender, string path, ref int action)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] actionHolder = Jx.Wv(action);
				((Tvg)fae).FireBeforeSetAttributes(server.B(sender), path, actionHolder);
				action = Jx.Wi(actionHolder);
			}
		}

		protected void Y(object sender, string path, string namespaceUri, string name, string value, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireSetAttribute(server.B(sender), path, namespaceUri, name, value, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		protected void m(object sender, string path, string namespaceUri, string name, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				int[] resultHolder = Jx.Wv(ie.Gt(result));
				((Tvg)fae).FireClearAttribute(server.B(sender), path, namespaceUri, name, resultHolder);
				result = ie.Gi(Jx.Wi(resultHolder));
			}
		}

		/// <summary>
		/// Same After-step precedence as J.
		/// </summary>
		protected void Bk(object sender, string path, ref int result)
		{
			TvM server = this;
			if (fae != null)
			{
				server.G(sender, 0);
				int[] resultHolder = Jx.Wv(ie.GL(result));
				((Tvg)fae).FireAfterSetAttributes(server.B(sender), path, resultHolder);
				int userStatus = server.k(sender);
				if (userStatus != 0)
				{
					result = userStatus;
				}
				else
				{
					result = ie.G(Jx.Wi(resultHolder), result);
				}
			}
		}

		public TvT X()
		{
			return fet;
		}

		/// <summary>
		/// Assigning the current fet does nothing. A non-null list is copied into the owned fes
		/// through ib, and fet then points at fes rather than at the caller's object. null clears
		/// fes and makes X() return null.
		/// </summary>
		public void T(TvT users)
		{
			if (users != fet)
			{
				if (users != null)
				{
					fes.ib(users);
					fet = fes;
				}
				else
				{
					fes.Clear();
					fet = null;
				}
			}
		}

		public string n()
		{
			return x.DocumentRoot;
		}

		public void V(string value)
		{
			x.DocumentRoot = value;
		}

		public string y()
		{
			return x.MetadataRoot;
		}

		public void u(string value)
		{
			x.MetadataRoot = value;
		}

		public string q()
		{
			return x.AuthRealm;
		}

		public void d(string value)
		{
			x.AuthRealm = value;
		}

		/// <summary>
		/// Packs the server's auth flags into a bit mask: 1 for Basic, 2 for Digest. Both enabled
		/// gives 3.
		/// </summary>
		public int G()
		{
			int authTypes = 0;
			if (x.AuthBasic)
			{
				authTypes |= 1;
			}
			if (x.AuthDigest)
			{
				authTypes |= 2;
			}
			return authTypes;
		}

		/// <summary>
		/// Inverse of G(): each bit sets its own flag. For example, a(2) turns Basic off and Digest
		/// on, and bits above 2 are ignored.
		/// </summary>
		public void a(int authTypes)
		{
			x.AuthBasic = ((authTypes & 1) == 1);
			x.AuthDigest = ((authTypes & 2) == 2);
		}

		/// <summary>
		/// The server keeps milliseconds and this accessor uses seconds. Integer division drops the
		/// remainder, so 1500 ms reads back as 1.
		/// </summary>
		public int O()
		{
			return x.MetadataFlushTimeout / 1000;
		}

		/// <summary>
		/// C(30) stores 30000 ms.
		/// </summary>
		public void C(int seconds)
		{
			x.MetadataFlushTimeout = seconds * 1000;
		}

		public Tyu S()
		{
			return feu;
		}

		/// <summary>
		/// Passes the current entry to Jx.xg before replacing it. With null the field is left as
		/// whatever Jx.xg wrote back. Otherwise a new Tyu is built and filled from the argument
		/// through ig, so later changes to the argument's own object are not seen here.
		/// </summary>
		public void O(Tyu fileEntry)
		{
			object current = feu;
			Jx.xg(ref current);
			feu = (Tyu)current;
			if (fileEntry != null)
			{
				feu = new Tyu();
				feu.ig(fileEntry);
			}
		}

		protected override string iU(string name)
		{
			return base.iU(name);
		}

		/// <summary>
		/// Handles a property write by splitting name with Jx.xU. Names that do not give exactly
		/// two parts return at once, and base.b is not called for them. The second part is parsed
		/// as a connection id, and an empty or unparsable part gives -1. For "HTTPStatusCode", the
		/// converted value is stored on the matching thread, where the After handlers read it. Any
		/// other two-part name goes to base.b.
		/// </summary>
		protected override void b(string name, string value)
		{
			TvM server = this;
			string[] parts = Jx.xU(name);
			string[] partsCopy = parts;
			int partCount;
			if (parts != null)
			{
				partCount = ((System.Array)partsCopy).Length;
			}
			else
			{
				partCount = 0;
			}
			if (partCount != 2)
			{
				return;
			}
			string idPart = parts[1];
			int idLength;
			if (idPart != null)
			{
				idLength = idPart.Length;
			}
			else
			{
				idLength = 0;
			}
			string propertyName;
			long connectionId;
			if (idLength > 0)
			{
				propertyName = parts[0];
				connectionId = SBStrUtils.__Global.StrToInt64Def(parts[1], -1L);
			}
			else
			{
				propertyName = parts[0];
				connectionId = -1L;
			}
			if (Jx.P(propertyName, "HTTPStatusCode"))
			{
				server.k(connectionId, xh().ib(value, 0));
			}
			else
			{
				base.b(name, value);
			}
		}

		/// <summary>
		/// Base reset first, then this class's state, so d() re-attaches events after the base has
		/// run.
		/// </summary>
		protected override void xp()
		{
			TvM server = this;
			base.xp();
			server.ResetState();
		}

		/// <summary>
		/// fes, few and fev must be created before ResetState, which clears them. fet starts
		/// pointing at fes.
		/// </summary>
		public TvM(object owner, object context) : base(owner, context)
		{
			TvM server = this;
			fes = new TvT();
			fet = fes;
			few = new Tvc();
			fev = new Jw();
			server.ResetState();
		}

		/// <summary>
		/// Hands each owned helper to Jx.xg and stores whatever comes back, before letting the base
		/// class do the same for its own state.
		/// </summary>
		public override void xg()
		{
			object users = fes;
			Jx.xg(ref users);
			fes = (TvT)users;
			object buffers = fev;
			Jx.xg(ref buffers);
			fev = (Jw)buffers;
			object fileEntries = few;
			Jx.xg(ref fileEntries);
			few = (Tvc)fileEntries;
			base.xg();
		}

		/// <summary>
		/// Before the base start runs, the server's user list is rebuilt from fes. UniqueUsernames
		/// comes from fes.oN(), the list is cleared, and each entry's A value is added in order; an
		/// empty fes leaves no users. The base start runs last, so the server starts with these
		/// users.
		/// </summary>
		public override void Wg()
		{
			TvM server = this;
			x.Users.UniqueUsernames = fes.oN();
			x.Users.Clear();
			int lastIndex = fes.get_Count() - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do
				{
					x.Users.AddUniversalUser(fes.w(index).A);
					index++;
				}
				while (index != lastIndex);
			}
			server.B(0, "CWebDAVServer.BeforeStartServer.WebDAVServer", server.fac);
			base.Wg();
		}

		/// <summary>
		/// Metadata is flushed before the base stop runs, while the server is still available.
		/// </summary>
		public override void Wb()
		{
			TvM server = this;
			server.B(0, "CWebDAVServer.BeforeStopServer.WebDAVServer", server.fac);
			x.FlushMetadata();
			base.Wb();
		}

		[JM("GetClientBuffer")]
		public byte[] R(long connectionId)
		{
			return fev.G(connectionId, "");
		}

		public void BT(long connectionId, string fileName, System.IO.Stream stream)
		{
		}

		public byte[] J(long connectionId, string name)
		{
			return Jx.H();
		}

		public string q(long connectionId, string name)
		{
			return "";
		}

		public string n(long connectionId, string name)
		{
			return "";
		}

		/// <summary>
		/// On failure the exception goes to ie.q. If that call returns, the method yields null.
		/// </summary>
		public string C(long connectionId, string headerName)
		{
			string result = default(string);
			try
			{
				result = x.GetResponseHeader(connectionId, headerName);
			}
			catch (Exception ex)
			{
				ie.q(ex, "Failed to read the response data");
			}
			return result;
		}

		public bool Bo(long connectionId, string name, string value)
		{
			return false;
		}

		public string l(long connectionId)
		{
			return "";
		}

		public void C(long connectionId, string name, string value, string extra)
		{
		}

		public void a(long connectionId, string name, string value, string extra)
		{
		}

		public void H(long connectionId, byte[] data, string contentType, string extra)
		{
		}

		public void g(long connectionId, System.IO.Stream stream, bool closeStream, string contentType, string extra)
		{
		}

		public void V(long connectionId, int statusCode)
		{
		}

		/// <summary>
		/// Handles one request outside a live socket. The id must not belong to an existing client
		/// thread (the id is narrowed to int for this check), and the request must be non-empty.
		/// Each failed check is reported through Jx.w before the server processes the bytes and
		/// returns its response.
		/// </summary>
		public byte[] S(long connectionId, byte[] request)
		{
			if (x.GetClientThreadByID((int)connectionId) != null)
			{
				Jx.w(1048577, "Connection with the specified ID already exists");
			}
			byte[] requestCopy = request;
			int length;
			if (request != null)
			{
				length = ((System.Array)requestCopy).Length;
			}
			else
			{
				length = 0;
			}
			if (length == 0)
			{
				Jx.w(1048577, "No input data");
			}
			return x.ProcessGenericRequest(connectionId, request);
		}

		/// <summary>
		/// Stream form of S with the same id check. Headers for which Jx.xY holds are reported
		/// through Jx.w. The server reads from input and writes to output.
		/// </summary>
		public void n(long connectionId, string headers, System.IO.Stream input, System.IO.Stream output)
		{
			if (x.GetClientThreadByID((int)connectionId) != null)
			{
				Jx.w(1048577, "Connection with the specified ID already exists");
			}
			if (Jx.xY(headers))
			{
				Jx.w(1048577, "No request headers provided");
			}
			x.ProcessGenericRequest(connectionId, headers, input, output);
		}

		/// <summary>
		/// Stores data under the same fev key that j reads and BC fills. This is how an owner hands
		/// download bytes to the read handler.
		/// </summary>
		[JM("SetClientBuffer")]
		public void R(long connectionId, byte[] data)
		{
			fev.G(connectionId, "", data);
		}

		/// <summary>
		/// Stores the current feu template for the connection. Set it through O before calling
		/// this.
		/// </summary>
		[JM("SetClientFileEntry")]
		public void M(long connectionId)
		{
			few.G(connectionId, feu);
		}

		/// <summary>
		/// Returns the shared Am descriptor. b also uses it, through ib, to convert the
		/// "HTTPStatusCode" property value to an int.
		/// </summary>
		public override JP.AX xh()
		{
			return Am.S;
		}

		/// <summary>
		/// Descriptor and factory for TvM. It reports the type, and Q builds a new instance with
		/// the given owner and context. The single shared instance S is created in the static
		/// constructor, before any member of Am is used.
		/// </summary>
		public class Am : TTx.AP
		{
			internal static readonly Am S;

			public Am()
			{
			}

			public override System.Type xz()
			{
				return typeof(TvM);
			}

			static Am()
			{
				S = new Am();
			}

			public override object Q(object owner, object context)
			{
				return new TvM(owner, context);
			}

			public override void Wv()
			{
				base.Wv();
			}

			public override void Wi()
			{
				base.Wi();
			}
		}
	}
}
