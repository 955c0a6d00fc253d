/*
 * Async wrappers that run operations of the inner object, each serialized through its own
 * semaphore guard. Every method follows one order: RTKCheck, wait on its guard unless the
 * component is disposed, give the caller's token to obj.m, await the inner call, then in finally
 * give obj.m CancellationToken.None and release the guard. Any Xal is passed to
 * CheckCancelException and then rethrown wrapped in IPWorksGrpcException. Because each operation
 * has its own guard, two calls of the same operation wait for each other, but calls of different
 * operations are not ordered by these guards.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using norviNor;

namespace nsoftware.@async.IPWorks {
	[LicenseProvider(typeof(GrpcExtraValues))]
	[DefaultEvent("OnTransfer")]
	public partial class Grpc : Component, Xuc, XVs {

			internal async Task<bool> DoHasXPath(string XPath, CancellationToken cancellationToken)
			{
				RTKCheck();
				// WaitAsync sits before the try block. If the token cancels the wait, the
				// exception leaves without reaching finally, so no Release runs for a guard that
				// was never taken.
				if (!disposed) await HasXPathGuard.WaitAsync(cancellationToken);
				try {
					obj.m(cancellationToken);
					return await obj.Ds(XPath);
				} catch (Xal e) {
					// Only Xal exceptions pass through CheckCancelException and get wrapped. Any
					// other exception type propagates unchanged, though finally still runs.
					CheckCancelException(e);
					throw new IPWorksGrpcException(e);
				} finally {
					// This runs on every exit path, including after the wrapped throw, so
					// CancellationToken.None is set before the guard is freed for the next waiter.
					obj.m(CancellationToken.None);
					if (!disposed) HasXPathGuard.Release();
				}
			}

			internal async Task DoInterrupt(CancellationToken cancellationToken)
			{
				RTKCheck();
				if (!disposed) await InterruptGuard.WaitAsync(cancellationToken);
				try {
					obj.m(cancellationToken);
					await obj.ez();
				} catch (Xal e) {
					CheckCancelException(e);
					throw new IPWorksGrpcException(e);
				} finally {
					obj.m(CancellationToken.None);
					if (!disposed) InterruptGuard.Release();
				}
			}

			/// <summary>
			/// URL is passed to BH unchanged, with no checks in this method.
			/// </summary>
			internal async Task DoPost(string URL, CancellationToken cancellationToken)
			{
				RTKCheck();
				if (!disposed) await PostGuard.WaitAsync(cancellationToken);
				try {
					obj.m(cancellationToken);
					await obj.BH(URL);
				} catch (Xal e) {
					CheckCancelException(e);
					throw new IPWorksGrpcException(e);
				} finally {
					obj.m(CancellationToken.None);
					if (!disposed) PostGuard.Release();
				}
			}

			internal async Task<bool> DoReadBool(CancellationToken cancellationToken)
			{
				RTKCheck();
				if (!disposed) await ReadBoolGuard.WaitAsync(cancellationToken);
				try {
					obj.m(cancellationToken);
					return await obj.GI();
				} catch (Xal e) {
					CheckCancelException(e);
					throw new IPWorksGrpcException(e);
				} finally {
					obj.m(CancellationToken.None);
					if (!disposed) ReadBoolGuard.Release();
				}
			}

			internal async Task<byte[]> DoReadBytes(CancellationToken cancellationToken)
			{
				RTKCheck();
				if (!disposed) await ReadBytesGuard.WaitAsync(cancellationToken);
				try {
					obj.m(cancellationToken);
					return await obj.GJ();
				} catch (Xal e) {
					CheckCancelException(e);
					throw new IPWorksGrpcException(e);
				} finally {
					obj.m(CancellationToken.None);
					if (!disposed) ReadBytesGuard.Release();
				}
			}

			/// <summary>
			/// The double value comes back as a string from GT, not as a numeric type.
			/// </summary>
			internal async Task<string> DoReadDouble(CancellationToken cancellationToken)
			{
				RTKCheck();
				if (!disposed) await ReadDoubleGuard.WaitAsync(cancellationToken);
				try {
					obj.m(cancellationToken);
					return await obj.GT();
				} catch (Xal e) {
					CheckCancelException(e);
					throw new IPWorksGrpcException(e);
				} finally {
					obj.m(CancellationToken.None);
					if (!disposed) ReadDoubleGuard.Release();
				}
			}

			internal async Task<int> DoReadFieldNumber(CancellationToken cancellationToken)
			{
				RTKCheck();
				if (!disposed) await ReadFieldNumberGuard.WaitAsync(cancellationToken);
				try {
					obj.m(cancellationToken);
					return await obj.Gn();
				} catch (Xal e) {
					CheckCancelException(e);
					throw new IPWorksGrpcException(e);
				} finally {
					obj.m(CancellationToken.None);
					if (!disposed) ReadFieldNumberGuard.Release();
				}
			}

			internal async Task<int> DoReadFixed32(CancellationToken cancellationToken)
			{
				RTKCheck();
				if (!disposed) await ReadFixed32Guard.WaitAsync(cancellationToken);
				try {
					obj.m(cancellationToken);
					return await obj.Gq();
				} catch (Xal e) {
					CheckCancelException(e);
					throw new IPWorksGrpcException(e);
				} finally {
					obj.m(CancellationToken.None);
					if (!disposed) ReadFixed32Guard.Release();
				}
			}

			/// <summary>
			/// Fixed64 reads are returned as long, while DoReadFixed32 returns int.
			/// </summary>
			internal async Task<long> DoReadFixed64(CancellationToken cancellationToken)
			{
				RTKCheck();
				if (!disposed) await ReadFixed64Guard.WaitAsync(cancellationToken);
				try {
					obj.m(cancellationToken);
					return await obj.GL();
				} catch (Xal e) {
					CheckCancelException(e);
					throw new IPWorksGrpcException(e);
				} finally {
					obj.m(CancellationToken.None);
					if (!disposed) ReadFixed64Guard.Release();
				}
			}

			/// <summary>
			/// Like DoReadDouble, the float value is returned as a string.
			/// </summary>
			internal async Task<string> DoReadFloat(CancellationToken cancellationToken)
			{
				RTKCheck();
				if (!disposed) await ReadFloatGuard.WaitAsync(cancellationToken);
				try {
					obj.m(cancellationToken);
					return await obj.Gu();
				} catch (Xal e) {
					CheckCancelException(e);
					throw new IPWorksGrpcException(e);
				} finally {
					obj.m(CancellationToken.None);
					if (!disposed) ReadFloatGuard.Release();
				}
			}
	}
}
