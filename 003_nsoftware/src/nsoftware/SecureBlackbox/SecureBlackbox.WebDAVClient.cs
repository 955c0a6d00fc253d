/*
 * Wraps a core remote-file client component behind a public API for connecting to a server and for
 * copying, moving, renaming, deleting, locking, listing and transferring files and directories.
 * Each public operation first passes a lazy runtime license gate (rtk_pass), then forwards to the
 * core object in obj and rethrows its core exceptions as SecureBlackboxWebDAVClientException. Each
 * ...Async method runs the same forward in a Task and reports through a matching ...Completed
 * event, and asyncMethodName lets only one such call run at a time. The core component calls back
 * into the Fire... methods, which raise the public events and route handler exceptions to OnError
 * and obj.SetError. Properties pass settings straight to obj without the license gate.
 */
using System.Linq;
using System.IO;
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Implements the two core event interfaces and hands itself to the core component in the
	/// constructor, which is the object the Fire... methods below belong to; IDisposable releases
	/// that component through MyDispose.
	/// </summary>
	public class WebDAVClient : IDisposable, Core.IFileListEvents, Core.ISupercoreEvents {
 
private static readonly object licenseManagerLock = new object();


/// <summary>
/// The core component that does all protocol work. Every method, event argument builder and
/// property below dereferences it, so it must exist before any member is used; it is created in the
/// main constructor and disposed in MyDispose.
/// </summary>
private Core.WebDavClientComponent obj;
/// <summary>
/// Lock object created once per instance and passed to the core component at construction; no code
/// in this class locks on it directly.
/// </summary>
private object syncObj;
/// <summary>
/// Runtime license key passed to every lazy CheckLicense call. Null means no key was given; the
/// constructor sets it only when the checker does not report support, and the RuntimeLicense getter
/// and setter can fill or clear it later.
/// </summary>
private string rtk;
/// <summary>
/// Latched true once the license gate has passed, either in the constructor or by the first public
/// method call. After that no method checks again, even if RuntimeLicense is changed afterwards.
/// </summary>
private bool rtk_pass;
private static object httpCtx = null;
private License lob;
private static object GetHttpContextBase()
{
	return null;
}
private static object GetHttpContext()
{
	try
	{
		if(httpCtx != null)
			return httpCtx;
		return GetHttpContextBase();
		}
	catch
	{
		return null;
	}
}
/// <summary>
/// No container and no key: unless the checker reports support, the license check is deferred to
/// the first public method call, which then runs with a null rtk.
/// </summary>
public WebDAVClient()
:this(null, null)
{
}
/// <summary>
/// Takes a runtime key, which the main constructor checks at once unless the checker reports
/// support, in which case the key is not stored at all.
/// </summary>
public WebDAVClient(string rtk)
:this(null, rtk)
{
}
/// <summary>
/// Designer form: registers with the container but supplies no key, so licensing follows the same
/// deferred path as the parameterless constructor.
/// </summary>
public WebDAVClient(System.ComponentModel.IContainer container)
:this(container, null)
{
}
/// <summary>
/// Name of the Async operation in flight, or empty when none is running. Each Async method throws
/// while it is non-empty, sets it before starting its task and clears it in the task's finally
/// block; the synchronous methods neither read nor set it.
/// </summary>
private string asyncMethodName = "";
/// <summary>
/// Every other constructor chains here. The endpoint connection is made before the core component
/// exists, and the component defaults are set before either licensing branch can return early, so
/// the defaults are in place on every path out of the constructor.
/// </summary>
public WebDAVClient(System.ComponentModel.IContainer container, string rtk)
{
	// The container receives a ContainerHandle wrapping this instance rather than the instance
	// itself.
	if (container != null)
	container.Add(new ContainerHandle(this));
	Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
	try
	{
		this.syncObj = new object();
			// The component receives this instance, typed through the event interfaces the class
			// implements, together with the per-instance lock object.
			obj = new Core.WebDavClientComponent(this, syncObj);
		// These values match the DefaultValue attributes on AuthTypes, CurrentLocks, EncodeURL,
		// FIPSMode, LockTimeout, MoveToRename, OverwriteOnCopy, OverwriteOnMove, Password,
		// ResourceOwner and Username. A ComponentModel designer leaves a property out of generated
		// code when its value equals DefaultValue, so each constructor value and its attribute
		// must change together.
		obj.SetAuthFlags(0);
obj.SetLockStrings("");
obj.SetEncodeUrl(true);
obj.SetDirty(false);
obj.SetLockTimeout(1000000);
obj.SetMoveToRename(true);
obj.SetOverwriteOnCopy(false);
obj.SetOverwriteOnMove(false);
obj.SetPassword("");
obj.SetOwner("");
obj.SetUsername("");
	}
	catch(Core.SecureBlackboxException2 e) {}
	// When the checker reports support the gate is passed with no key, and the method returns
	// before rtk is stored, so rtk stays null even when a key was passed in.
	if (Core.LicenseChecker.IsSupported())
	{
		rtk_pass = true;
		return;
	}
	// With a key, it is stored, checked at once and, on success, pushed to the Neo endpoint. If
	// CheckLicense throws, the exception leaves the constructor. With neither branch taken,
	// rtk_pass stays false and the first public method runs CheckLicense with a null key.
	if (rtk != null)
	{
		this.rtk = rtk;
Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
		rtk_pass = true;
		Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
		return;
	}
}
/// <summary>
/// Called only from Dispose(true); releases lob when set and then the core component.
/// </summary>
private void MyDispose()
{
	if (lob != null)
	{
		lob.Dispose();
		lob = null;
	}
		if (obj != null)
			obj.Dispose();
	}
	
	#region Public methods
	
		/// <summary>
		/// Configuration passthrough. Only the exact, case-sensitive string NodeID is answered
		/// locally, by NodeIdentityProvider, without touching the core component; any other value,
		/// including empty or null, goes to obj.HandleConfig and its string result is returned
		/// unchanged.
		/// </summary>
		public string Config(string configurationString) {
			// Lazy license gate repeated in every public method: without an earlier pass it runs
			// CheckLicense with the current rtk and latches rtk_pass only if that call returns
			// normally. If it throws, rtk_pass stays false, so a caller can set RuntimeLicense and
			// call again to retry the check.
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID")
			{
				return NodeInfo.NodeIdentityProvider.GetNodeId();
			}
			// Only SecureBlackboxException2 is converted, into the client-specific exception built
			// from the original; exceptions of any other type pass through unchanged. Every
			// forwarding method below uses the same conversion.
			try { return obj.HandleConfig(configurationString); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Blocks the calling thread until obj.Connect returns; the URL string is passed on exactly
		/// as given, and Connected afterwards reports obj.IsHttpsActive from the same component.
		/// </summary>
		public void Connect(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.Connect(URL); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Template for every Async method below: license gate, single-flight check, record the
		/// method name, then run the same core call as the blocking method inside a task started
		/// with Task.Factory.StartNew.
		/// </summary>
		public System.Threading.Tasks.Task ConnectAsync(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			// Refuses to start while another Async call is unfinished. For example, calling
			// CopyAsync while ConnectAsync still runs throws InvalidOperationException naming
			// ConnectAsync, and no task is created for the copy.
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// Set before the task is created, so a further Async call made as soon as this method
			// returns already sees the name and is refused.
			asyncMethodName = "ConnectAsync";

			// A SecureBlackboxException2 raised by the work is caught here and reported through
			// ConnectCompleted; it faults the returned Task only when no handler is attached.
			// Exceptions of any other type still fault the task.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				// Holds a core failure so the finally block can fill the completion arguments from
				// it.
				Core.SecureBlackboxException2 __ex = null;

				try {
					// The blocking core call runs inside the task, so the calling thread is free
					// while the connection is made.
					obj.Connect(URL);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					// ConnectCompleted is read at the moment of failure and again in the finally
					// block, so a handler attached or removed while the task runs decides the
					// outcome at those points.
					if (ConnectCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					// Cleared before the completion event fires, so a ConnectCompleted handler may
					// start the next Async call from inside the handler without hitting the
					// in-flight check.
					asyncMethodName = "";
					// The event fires on success too; its args then keep their error fields unset,
					// and only a failure copies ErrorCode and Description from __ex.
					if (ConnectCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						// An exception thrown by the handler leaves the finally block and faults
						// the returned task.
						ConnectCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Forwards sourceURL and destURL to obj.Copy in that order; OverwriteOnCopy is a separate
		/// component setting read and written through its property.
		/// </summary>
		public void Copy(string sourceURL, string destURL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.Copy(sourceURL, destURL); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync with CopyCompleted. With that handler attached the task
		/// completes without a fault even when the copy failed, so awaiting the task alone does not
		/// reveal the error.
		/// </summary>
		public System.Threading.Tasks.Task CopyAsync(string sourceURL, string destURL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "CopyAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.Copy(sourceURL, destURL);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (CopyCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (CopyCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						CopyCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Sends a request with a caller-chosen method name and properties string to URL and
		/// returns the component's string result; method and properties are not checked here.
		/// </summary>
		public string CustomRequest(string URL, string method, string properties) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { return obj.CustomRequest(URL, method, properties); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same single-flight and license steps as ConnectAsync, but the task carries the string
		/// result of obj.CustomRequest.
		/// </summary>
		public System.Threading.Tasks.Task<string> CustomRequestAsync(string URL, string method, string properties) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "CustomRequestAsync";

			// If CustomRequest fails while a CustomRequestCompleted handler is attached, the task
			// completes normally with a null result and only the handler gets the error; without
			// a handler the task faults.
			return System.Threading.Tasks.Task.Factory.StartNew<string>(() => {
				Core.SecureBlackboxException2 __ex = null;
				string __retVal = null;

				try {
					__retVal = obj.CustomRequest(URL, method, properties);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (CustomRequestCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (CustomRequestCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						CustomRequestCompleted(this, args);
					}
				}
				// Reached only when the catch did not rethrow, meaning the request succeeded or a
				// CustomRequestCompleted handler took the error.
				return __retVal;
			});
		}

		/// <summary>
		/// Forwards to obj.DeleteDir; this class does not check whether URL names a directory or a
		/// file, since DeleteFile is a separate forward.
		/// </summary>
		public void DeleteDir(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.DeleteDir(URL); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync; DeleteDirCompleted receives the outcome and, when
		/// attached, takes any core failure instead of the task.
		/// </summary>
		public System.Threading.Tasks.Task DeleteDirAsync(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DeleteDirAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.DeleteDir(URL);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (DeleteDirCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (DeleteDirCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						DeleteDirCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Forwards to obj.DeleteFile; a core failure surfaces as
		/// SecureBlackboxWebDAVClientException on the calling thread.
		/// </summary>
		public void DeleteFile(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.DeleteFile(URL); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync with DeleteFileCompleted; the task faults on a core failure
		/// only when no handler is attached.
		/// </summary>
		public System.Threading.Tasks.Task DeleteFileAsync(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DeleteFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.DeleteFile(URL);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (DeleteFileCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (DeleteFileCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						DeleteFileCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// A core failure throws here instead of returning false, so a false result from this
		/// blocking form means the component answered no, not that the query failed.
		/// </summary>
		public bool DirExists(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { return obj.DirExists(URL); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same single-flight and license steps as ConnectAsync, with a Task&lt;bool&gt; carrying
		/// the obj.DirExists result.
		/// </summary>
		public System.Threading.Tasks.Task<bool> DirExistsAsync(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DirExistsAsync";

			// With a DirExistsCompleted handler attached, a failed check yields false, the same
			// as "not found", and the handler tells the two apart; without one the task faults.
			return System.Threading.Tasks.Task.Factory.StartNew<bool>(() => {
				Core.SecureBlackboxException2 __ex = null;
				bool __retVal = false;

				try {
					__retVal = obj.DirExists(URL);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (DirExistsCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (DirExistsCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						DirExistsCompleted(this, args);
					}
				}
				// Returns the initial false unless obj.DirExists returned normally.
				return __retVal;
			});
		}

		/// <summary>
		/// Forwards to obj.Disconnect; afterwards Connected reads the state back through
		/// obj.IsHttpsActive, and this class keeps no connection flag of its own.
		/// </summary>
		public void Disconnect() {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.Disconnect(); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync with DisconnectCompleted; like every Async method, it is
		/// refused while another Async call has not cleared asyncMethodName.
		/// </summary>
		public System.Threading.Tasks.Task DisconnectAsync() {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DisconnectAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.Disconnect();
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (DisconnectCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (DisconnectCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						DisconnectCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Generic action entry with no Async counterpart: actionID and actionParams go to
		/// obj.DoAction as given, and its string result is returned unchanged.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { return obj.DoAction(actionID, actionParams); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Argument order is remote first and local second, the reverse of UploadFile; swapping
		/// them hands a local path to the component as the remote name.
		/// </summary>
		public void DownloadFile(string remoteFile, string localFile) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.DownloadFile(remoteFile, localFile); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync with DownloadFileCompleted; both paths are captured by the
		/// task and passed to obj.DownloadFile when it runs.
		/// </summary>
		public System.Threading.Tasks.Task DownloadFileAsync(string remoteFile, string localFile) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DownloadFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.DownloadFile(remoteFile, localFile);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (DownloadFileCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (DownloadFileCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						DownloadFileCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Writes into a stream the caller owns; this class neither opens, seeks nor disposes
		/// localStream.
		/// </summary>
		public void DownloadStream(string remoteFile, Stream localStream) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.DownloadStream(remoteFile, localStream); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// The caller's stream is used from the task, so it must stay open and untouched until the
		/// task finishes or DownloadStreamCompleted fires.
		/// </summary>
		public System.Threading.Tasks.Task DownloadStreamAsync(string remoteFile, Stream localStream) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DownloadStreamAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.DownloadStream(remoteFile, localStream);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (DownloadStreamCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (DownloadStreamCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						DownloadStreamCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// As with DirExists, a core failure throws here, so false from this blocking form is the
		/// component's answer rather than an error.
		/// </summary>
		public bool FileExists(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { return obj.FileExists(URL); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same single-flight and license steps as ConnectAsync, with a Task&lt;bool&gt; carrying
		/// the obj.FileExists result.
		/// </summary>
		public System.Threading.Tasks.Task<bool> FileExistsAsync(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "FileExistsAsync";

			// With a FileExistsCompleted handler attached, a failed check returns false, the same
			// as a missing file, and only the handler shows the error; without one the task faults.
			return System.Threading.Tasks.Task.Factory.StartNew<bool>(() => {
				Core.SecureBlackboxException2 __ex = null;
				bool __retVal = false;

				try {
					__retVal = obj.FileExists(URL);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (FileExistsCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (FileExistsCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						FileExistsCompleted(this, args);
					}
				}
				// Stays at the initial false unless obj.FileExists returned normally.
				return __retVal;
			});
		}

		/// <summary>
		/// Returns the component's long value directly; failure throws instead of returning a
		/// sentinel size.
		/// </summary>
		public long GetFileSize(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { return obj.GetFileSize(URL); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same single-flight and license steps as ConnectAsync, with a Task&lt;long&gt; carrying
		/// the obj.GetFileSize result.
		/// </summary>
		public System.Threading.Tasks.Task<long> GetFileSizeAsync(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "GetFileSizeAsync";

			// With a handler attached, a failed size query returns 0, which is also a valid size
			// for an empty file, and the completion event tells the two apart; without one the
			// task faults.
			return System.Threading.Tasks.Task.Factory.StartNew<long>(() => {
				Core.SecureBlackboxException2 __ex = null;
				long __retVal = 0;

				try {
					__retVal = obj.GetFileSize(URL);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (GetFileSizeCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (GetFileSizeCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						GetFileSizeCompleted(this, args);
					}
				}
				// Holds the initial 0 unless obj.GetFileSize returned normally.
				return __retVal;
			});
		}

		/// <summary>
		/// Returns the listing as one string from obj.ListDir, with the two flags passed through to
		/// choose files and directories. FireListEntry and CurrentListEntry talk to the same
		/// component, so entry details are read from it rather than parsed from this string.
		/// </summary>
		public string ListDir(string URL, bool includeFiles, bool includeDirectories) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { return obj.ListDir(URL, includeFiles, includeDirectories); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Like CustomRequestAsync: when ListDirCompleted is attached and the listing fails, the
		/// task completes with a null string instead of faulting.
		/// </summary>
		public System.Threading.Tasks.Task<string> ListDirAsync(string URL, bool includeFiles, bool includeDirectories) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "ListDirAsync";

			return System.Threading.Tasks.Task.Factory.StartNew<string>(() => {
				Core.SecureBlackboxException2 __ex = null;
				string __retVal = null;

				try {
					__retVal = obj.ListDir(URL, includeFiles, includeDirectories);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (ListDirCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (ListDirCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						ListDirCompleted(this, args);
					}
				}
				// Null unless obj.ListDir returned normally.
				return __retVal;
			});
		}

		/// <summary>
		/// Same arguments as ListDir, forwarded to obj.ListDirRecursive; the result is likewise one
		/// string from the component.
		/// </summary>
		public string ListDirRecursive(string URL, bool includeFiles, bool includeDirectories) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { return obj.ListDirRecursive(URL, includeFiles, includeDirectories); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ListDirAsync; with ListDirRecursiveCompleted attached, a failure yields
		/// a null result rather than a faulted task.
		/// </summary>
		public System.Threading.Tasks.Task<string> ListDirRecursiveAsync(string URL, bool includeFiles, bool includeDirectories) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "ListDirRecursiveAsync";

			return System.Threading.Tasks.Task.Factory.StartNew<string>(() => {
				Core.SecureBlackboxException2 __ex = null;
				string __retVal = null;

				try {
					__retVal = obj.ListDirRecursive(URL, includeFiles, includeDirectories);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (ListDirRecursiveCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (ListDirRecursiveCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						ListDirRecursiveCompleted(this, args);
					}
				}
				return __retVal;
			});
		}

		/// <summary>
		/// Returns the string from obj.Lock. RefreshLock and Unlock each take a URL and a lockStr,
		/// and CurrentLocks reads and writes the component's lock strings, which the constructor
		/// starts empty.
		/// </summary>
		public string Lock(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { return obj.Lock(URL); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// With LockCompleted attached, a failed lock yields a null result, so the result has to be
		/// checked for null before it is handed to RefreshLock or Unlock.
		/// </summary>
		public System.Threading.Tasks.Task<string> LockAsync(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "LockAsync";

			return System.Threading.Tasks.Task.Factory.StartNew<string>(() => {
				Core.SecureBlackboxException2 __ex = null;
				string __retVal = null;

				try {
					__retVal = obj.Lock(URL);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (LockCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (LockCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						LockCompleted(this, args);
					}
				}
				return __retVal;
			});
		}

		/// <summary>
		/// Forwards to obj.MakeDir; any core failure is converted to the client-specific exception.
		/// </summary>
		public void MakeDir(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.MakeDir(URL); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync, raising MakeDirCompleted whether the call succeeded or
		/// failed.
		/// </summary>
		public System.Threading.Tasks.Task MakeDirAsync(string URL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "MakeDirAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.MakeDir(URL);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (MakeDirCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (MakeDirCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						MakeDirCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// The public name MoveFile maps onto obj.Move with the same source and destination pair;
		/// OverwriteOnMove is the component setting exposed next to it.
		/// </summary>
		public void MoveFile(string sourceURL, string destURL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.Move(sourceURL, destURL); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync; the task also calls obj.Move and raises MoveFileCompleted.
		/// </summary>
		public System.Threading.Tasks.Task MoveFileAsync(string sourceURL, string destURL) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "MoveFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.Move(sourceURL, destURL);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (MoveFileCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (MoveFileCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						MoveFileCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Passes URL and lockStr to obj.RefreshLock as given; no check is made here against
		/// CurrentLocks.
		/// </summary>
		public void RefreshLock(string URL, string lockStr) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.RefreshLock(URL, lockStr); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync with RefreshLockCompleted; both arguments are captured by
		/// the task and used when it runs.
		/// </summary>
		public System.Threading.Tasks.Task RefreshLockAsync(string URL, string lockStr) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "RefreshLockAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.RefreshLock(URL, lockStr);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (RefreshLockCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (RefreshLockCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						RefreshLockCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Takes a new name rather than a destination URL, unlike MoveFile; both arguments go
		/// straight to obj.Rename.
		/// </summary>
		public void Rename(string sourceURL, string newName) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.Rename(sourceURL, newName); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync with RenameCompleted.
		/// </summary>
		public System.Threading.Tasks.Task RenameAsync(string sourceURL, string newName) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "RenameAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.Rename(sourceURL, newName);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (RenameCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (RenameCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						RenameCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Synchronous only: there is no ResetAsync, and asyncMethodName is left as it is.
		/// </summary>
		public void Reset() {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.Reset(); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Passes URL and lockStr to obj.Unlock as given; like RefreshLock, it has an Async form
		/// with its own completion event.
		/// </summary>
		public void Unlock(string URL, string lockStr) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.Unlock(URL, lockStr); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync with UnlockCompleted.
		/// </summary>
		public System.Threading.Tasks.Task UnlockAsync(string URL, string lockStr) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "UnlockAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.Unlock(URL, lockStr);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (UnlockCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (UnlockCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						UnlockCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Local path first and remote name second, the reverse of DownloadFile.
		/// </summary>
		public void UploadFile(string localFile, string remoteFile) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.UploadFile(localFile, remoteFile); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// Same pattern as ConnectAsync; the local file is read by the component while the task
		/// runs, not when this method returns.
		/// </summary>
		public System.Threading.Tasks.Task UploadFileAsync(string localFile, string remoteFile) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "UploadFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.UploadFile(localFile, remoteFile);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (UploadFileCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (UploadFileCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						UploadFileCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Reads from a stream the caller owns; this class does not seek, close or dispose
		/// localStream.
		/// </summary>
		public void UploadStream(Stream localStream, string remoteFile) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			try { obj.UploadStream(localStream, remoteFile); } catch (Core.SecureBlackboxException2 ex) {
			throw new SecureBlackboxWebDAVClientException(ex);}
			
		}

		/// <summary>
		/// The stream is read from the task, so it must stay open and unchanged until the task ends
		/// or UploadStreamCompleted fires.
		/// </summary>
		public System.Threading.Tasks.Task UploadStreamAsync(Stream localStream, string remoteFile) {
			if (!rtk_pass)
			{
				Core.RuntimeLicenseStore.CheckLicense(704, typeof(WebDAVClient), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "UploadStreamAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 __ex = null;

				try {
					obj.UploadStream(localStream, remoteFile);
				}
				catch (Core.SecureBlackboxException2 ex) {
					__ex = ex;
					if (UploadStreamCompleted == null) throw new SecureBlackboxWebDAVClientException(ex);
				}
				finally {
					asyncMethodName = "";
					if (UploadStreamCompleted != null) {
						WebDAVClientAsyncCompletedEventArgs args = new WebDAVClientAsyncCompletedEventArgs();
						if (__ex != null)
						{
							args._ErrorCode = __ex.GetErrorCode();
							args._Description = __ex.GetDescription();
						}
						UploadStreamCompleted(this, args);
					}
				}
			});
		}
	#endregion
	
	#region Events
		/// <summary>
		/// One delegate type per event. All twenty-one Completed delegates share
		/// WebDAVClientAsyncCompletedEventArgs, while every other event has its own args type.
		/// </summary>
		public delegate void OnConnectCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnCopyCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnCustomRequestCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnDeleteDirCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnDeleteFileCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnDirExistsCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnDisconnectCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnDownloadFileCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnDownloadStreamCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnErrorHandler(object sender, WebDAVClientErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, WebDAVClientExternalSignEventArgs e);
		public delegate void OnFileExistsCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnGetFileSizeCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnListDirCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnListDirRecursiveCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnListEntryHandler(object sender, WebDAVClientListEntryEventArgs e);
		public delegate void OnLockCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnMakeDirCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnMoveFileCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnNotificationHandler(object sender, WebDAVClientNotificationEventArgs e);
		public delegate void OnOperationErrorHandler(object sender, WebDAVClientOperationErrorEventArgs e);
		public delegate void OnProgressHandler(object sender, WebDAVClientProgressEventArgs e);
		public delegate void OnRefreshLockCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnRenameCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, WebDAVClientSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertNeededHandler(object sender, WebDAVClientTLSCertNeededEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, WebDAVClientTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, WebDAVClientTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, WebDAVClientTLSHandshakeEventArgs e);
		public delegate void OnTLSPSKHandler(object sender, WebDAVClientTLSPSKEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, WebDAVClientTLSShutdownEventArgs e);
		public delegate void OnUnlockCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnUploadFileCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		public delegate void OnUploadStreamCompletedHandler(object sender, WebDAVClientAsyncCompletedEventArgs e);
		
		/// <summary>
		/// The On... events are raised only from the matching Fire... methods below, and only when
		/// a handler is attached; the Description texts are shown by designers and property grids.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Information about connection and request errors.")]
		public event OnErrorHandler OnError;
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		[Description("Passes the next directory listing entry to the application.")]
		public event OnListEntryHandler OnListEntry;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		[Description("Reports a protocol error.")]
		public event OnOperationErrorHandler OnOperationError;
		[Description("Fires periodically during the data transfer.")]
		public event OnProgressHandler OnProgress;
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK;
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		
		/// <summary>
		/// Completed events are raised from inside the Async tasks, so handlers run on the thread
		/// executing the task rather than on the caller's thread. Attaching one also changes how
		/// failures reach the caller, as described at ConnectAsync.
		/// </summary>
		public event OnConnectCompletedHandler ConnectCompleted;
		public event OnCopyCompletedHandler CopyCompleted;
		public event OnCustomRequestCompletedHandler CustomRequestCompleted;
		public event OnDeleteDirCompletedHandler DeleteDirCompleted;
		public event OnDeleteFileCompletedHandler DeleteFileCompleted;
		public event OnDirExistsCompletedHandler DirExistsCompleted;
		public event OnDisconnectCompletedHandler DisconnectCompleted;
		public event OnDownloadFileCompletedHandler DownloadFileCompleted;
		public event OnDownloadStreamCompletedHandler DownloadStreamCompleted;
		public event OnFileExistsCompletedHandler FileExistsCompleted;
		public event OnGetFileSizeCompletedHandler GetFileSizeCompleted;
		public event OnListDirCompletedHandler ListDirCompleted;
		public event OnListDirRecursiveCompletedHandler ListDirRecursiveCompleted;
		public event OnLockCompletedHandler LockCompleted;
		public event OnMakeDirCompletedHandler MakeDirCompleted;
		public event OnMoveFileCompletedHandler MoveFileCompleted;
		public event OnRefreshLockCompletedHandler RefreshLockCompleted;
		public event OnRenameCompletedHandler RenameCompleted;
		public event OnUnlockCompletedHandler UnlockCompleted;
		public event OnUploadFileCompletedHandler UploadFileCompleted;
		public event OnUploadStreamCompletedHandler UploadStreamCompleted;
		
		/// <summary>
		/// Called back by the core component and hidden from code completion. With no handler
		/// attached it does nothing. A handler exception is wrapped with code -1 and a message
		/// naming the event, reported to OnError if attached and then stored with obj.SetError; it
		/// is not rethrown here, although an exception from the OnError handler itself is not
		/// caught.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			if (OnSupercoreIntercept != null) {
				WebDAVClientSupercoreInterceptEventArgs e = new WebDAVClientSupercoreInterceptEventArgs();
				e.
Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				// The handler gets the core object untyped, as a plain Object.
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception __ex) {
					// Every Fire method uses -1 as the error code for a handler failure and passes
					// the original exception as the first constructor argument.
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							// SetError runs whether or not OnError was attached, so the component
							// receives the handler failure either way.
							obj.SetError(__localEx);
				}
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				WebDAVClientErrorEventArgs e = new WebDAVClientErrorEventArgs();
				e.
Charset = obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the Error event handler: " + __ex.Message);
							obj.SetError(__localEx);
				}
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				WebDAVClientExternalSignEventArgs e = new WebDAVClientExternalSignEventArgs();
				e.
Charset = obj.GetName();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					OnExternalSign(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
				// The write-back comes after the try/catch, so a value the handler set before
				// throwing still reaches the caller.
				signedData[0] = e._SignedData;
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireListEntry(string fileName) {
			if (OnListEntry != null) {
				WebDAVClientListEntryEventArgs e = new WebDAVClientListEntryEventArgs();
				e.
Charset = obj.GetName();
				e._FileName = fileName;
				try {
					OnListEntry(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the ListEntry event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				WebDAVClientNotificationEventArgs e = new WebDAVClientNotificationEventArgs();
				e.
Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the Notification event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOperationError(string URL, string status, string error, string description) {
			if (OnOperationError != null) {
				WebDAVClientOperationErrorEventArgs e = new WebDAVClientOperationErrorEventArgs();
				e.
Charset = obj.GetName();
				e._URL = URL;
				e._Status = status;
				e._Error = error;
				e._Description = description;
				try {
					OnOperationError(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the OperationError event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel) {
			if (OnProgress != null) {
				WebDAVClientProgressEventArgs e = new WebDAVClientProgressEventArgs();
				e.
Charset = obj.GetName();
				e._Total = total;
				e._Current = current;
				e._Cancel = cancel[0];
				try {
					OnProgress(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the Progress event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
				cancel[0] = e._Cancel;
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded != null) {
				WebDAVClientTLSCertNeededEventArgs e = new WebDAVClientTLSCertNeededEventArgs();
				e.
Charset = obj.GetName();
				e._Host = host;
				e._CANames = CANames;
				try {
					OnTLSCertNeeded(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null) {
				WebDAVClientTLSCertValidateEventArgs e = new WebDAVClientTLSCertValidateEventArgs();
				e.
Charset = obj.GetName();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try {
					OnTLSCertValidate(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
				accept[0] = e._Accept;
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished != null) {
				WebDAVClientTLSEstablishedEventArgs e = new WebDAVClientTLSEstablishedEventArgs();
				e.
Charset = obj.GetName();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				try {
					OnTLSEstablished(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
				abort[0] = e._Abort;
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake != null) {
				WebDAVClientTLSHandshakeEventArgs e = new WebDAVClientTLSHandshakeEventArgs();
				e.
Charset = obj.GetName();
				e._Host = host;
				e._Abort = abort[0];
				try {
					OnTLSHandshake(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
				abort[0] = e._Abort;
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(string host, string hint) {
			if (OnTLSPSK != null) {
				WebDAVClientTLSPSKEventArgs e = new WebDAVClientTLSPSKEventArgs();
				e.
Charset = obj.GetName();
				e._Host = host;
				e._Hint = hint;
				try {
					OnTLSPSK(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
			}
		}			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown != null) {
				WebDAVClientTLSShutdownEventArgs e = new WebDAVClientTLSShutdownEventArgs();
				e.
Charset = obj.GetName();
				e._Host = host;
				try {
					OnTLSShutdown(this, e);
				} catch (Exception __ex) {
					Core.SecureBlackboxException2 __localEx = new Core.SecureBlackboxException2(__ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + __ex.Message);
					if (OnError != null) {
						WebDAVClientErrorEventArgs args = new WebDAVClientErrorEventArgs();
						args._ErrorCode = __localEx.GetErrorCode();
						args._Description = __localEx.GetDescription();
						OnError(this, args);
					}
							obj.SetError(__localEx);
				}
			}
		}			
	#endregion

	#region Properties
		/// <summary>
		/// Reads and writes the core component's context object. The constructor passed syncObj to
		/// the component, but setting this property does not change the syncObj field.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			get { return obj.GetContext(); }
			set { obj.SetContext(value); }
		}

		/// <summary>
		/// Each read wraps the component's current handshake data in a new TLSConnectionInfo, so
		/// two reads return two wrapper objects; null data gives null.
		/// </summary>
		[Description("Returns the details of the underlying network connection.")]
		[ReadOnly(true)]
		[Category("WebDAVClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TLSConnectionInfo ConnectionInfo {
			get {
				try {
					Core.ConnectionInfoCore info = obj.GetHandshakeInfo();
					return info != null ? new TLSConnectionInfo(info) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxWebDAVClientException(ex);
				}
			}
		}
		/// <summary>
		/// The ComponentModel designer finds ShouldSerialize methods by name; returning false keeps
		/// this property out of generated designer code. The other ShouldSerialize methods below do
		/// the same for their properties.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			return false;
		}

		/// <summary>
		/// Wraps whatever entry the component currently holds in a new WebDAVListEntry on each
		/// read, or returns null when it holds none.
		/// </summary>
		[ReadOnly(true)]
		[Category("WebDAVClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Populates the details of a list entry.")]
		public WebDAVListEntry CurrentListEntry {
			get {
				try {
					Core.WebDavEntryData entry = obj.GetCurrentListEntry();
					return entry != null ? new WebDAVListEntry(entry) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxWebDAVClientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCurrentListEntry() {
			return false;
		}

		/// <summary>
		/// Read-only wrapper around the component's signing policy object.
		/// ShouldSerializeExternalCrypto keeps it out of designer code even though its visibility
		/// is Content.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("Provides access to external signing and DC parameters.")]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					Core.ExternalCryptoSettings settings = obj.GetSigningPolicy();
					return settings != null ? new ExternalCrypto(settings) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxWebDAVClientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}

		/// <summary>
		/// The getter wraps the component's list, passing false and 0 to CertificateList. The
		/// setter unwraps GetUnderlyingObject, and null passes null to the component. A value whose
		/// underlying object is not a CertificateList2 fails the cast with InvalidCastException.
		/// Failures here, as in the other certificate, CRL and OCSP list properties, are wrapped in
		/// SecureBlackboxException rather than the client-specific type.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("WebDAVClient")]
		[Description("Additional certificates for chain validation.")]
		public CertificateList KnownCertificates {
			get {
				try {
					Core.CertificateList2 list = obj.GetKnownCertificates();
					return list != null ? new CertificateList(list, false, 0) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetKnownCertificates(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Same getter and setter pattern as KnownCertificates, using CRLList and the component's
		/// CrlList.
		/// </summary>
		[Description("Additional CRLs for chain validation.")]
		[Category("WebDAVClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CRLList KnownCRLs {
			get {
				try {
					Core.CrlList list = obj.GetKnownCrls();
					return list != null ? new CRLList(list, false, 0) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetKnownCrls(value != null ? (Core.CrlList)value.GetUnderlyingObject() : null);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Same getter and setter pattern as KnownCertificates, using OCSPResponseList and the
		/// component's OcspResponseList.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("WebDAVClient")]
		[Description("Additional OCSP responses for chain validation.")]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					Core.OcspResponseList list = obj.GetKnownOcsps();
					return list != null ? new OCSPResponseList(list, false, 0) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetKnownOcsps(value != null ? (Core.OcspResponseList)value.GetUnderlyingObject() : null);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only wrapper around the component's protocol settings, built anew on each read;
		/// null data gives null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The proxy server settings.")]
		[Category("WebDAVClient")]
		[ReadOnly(true)]
		[Browsable(true)]
		public ProxySettings Proxy {
			get {
				try {
					Core.ProxyOptions options = obj.GetProtocolSettings();
					return options != null ? new ProxySettings(options) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxWebDAVClientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

		/// <summary>
		/// Read-only wrapper around the component's socket settings, built anew on each read.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public SocketSettings SocketSettings {
			get {
				try {
					Core.SocketSettingsStore settings = obj.GetSocketSettings();
					return settings != null ? new SocketSettings(settings) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxWebDAVClientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		/// <summary>
		/// Same pattern as KnownCertificates, backed by the component's client chain.
		/// </summary>
		[Description("The TLS client certificate chain.")]
		[Category("WebDAVClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TLSClientChain {
			get {
				try {
					Core.CertificateList2 list = obj.GetClientChain();
					return list != null ? new CertificateList(list, false, 0) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetClientChain(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Getter only, and the only list in this class built with true as the second
		/// CertificateList argument; every other list passes false.
		/// </summary>
		[Browsable(false)]
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("WebDAVClient")]
		public CertificateList TLSServerChain {
			get {
				try {
					Core.CertificateList2 list = obj.GetReceivedCertificates();
					return list != null ? new CertificateList(list, true, 0) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only wrapper around the component's session settings, built anew on each read.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Manages TLS layer settings.")]
		[ReadOnly(true)]
		public TLSSettings TLSSettings {
			get {
				try {
					Core.TlsSettingsData settings = obj.GetSessionSettings();
					return settings != null ? new TLSSettings(settings) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxWebDAVClientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		/// <summary>
		/// Same getter and setter pattern as KnownCertificates, backed by the component's trusted
		/// certificate list.
		/// </summary>
		[Browsable(false)]
		[Description("A list of trusted certificates for chain validation.")]
		[Category("WebDAVClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates {
			get {
				try {
					Core.CertificateList2 list = obj.GetTrustedCertificates();
					return list != null ? new CertificateList(list, false, 0) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetTrustedCertificates(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Integer passed to and from the component's auth flags without validation here; 0 is both
		/// the constructor's value and the DefaultValue.
		/// </summary>
		[Description("Defines allowed HTTP authentication types.")]
		[Category("WebDAVClient")]
		[DefaultValue(0)]
		[Browsable(true)]
		public int AuthTypes {
			get {
				try { return obj.GetAuthFlags(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetAuthFlags(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Read-only view of the component's base URL; this class never sets it.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The base URL.")]
		public string BaseURL {
			get {
				try { return obj.GetBaseUrl(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Reports obj.IsHttpsActive(); no separate connected flag is kept in this class.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("WebDAVClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Indicates whether the connection is active.")]
		[DefaultValue(false)]
		public bool Connected {
			get {
				try { return obj.IsHttpsActive(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// One string read from and written to the component's lock strings; the constructor starts
		/// it empty to match DefaultValue.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("WebDAVClient")]
		[Description("The list of current object locks.")]
		public string CurrentLocks {
			get {
				try { return obj.GetLockStrings(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetLockStrings(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Passed through to the component's encode-URL setting; the constructor sets it true to
		/// match DefaultValue.
		/// </summary>
		[Category("WebDAVClient")]
		[DefaultValue(true)]
		[Description("Enables or disables URL encoding.")]
		[Browsable(true)]
		public bool EncodeURL {
			get {
				try { return obj.GetEncodeUrl(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetEncodeUrl(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Backed by the component's Dirty setting, as the calls show; the constructor sets it
		/// false to match DefaultValue.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Reserved.")]
		[Category("WebDAVClient")]
		public bool FIPSMode {
			get {
				try { return obj.GetDirty(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetDirty(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Casts the component's integer straight to the enum. C# does not range-check such casts,
		/// so a value outside the enum's named members comes back as an unnamed enum value.
		/// </summary>
		[Category("WebDAVClient")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Specifies the depth of the current lock.")]
		[DefaultValue(WebDAVClientLockDepths.cwddZero)]
		public WebDAVClientLockDepths LockDepth {
			get {
				try { return (WebDAVClientLockDepths)obj.GetLockDepth(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Same unchecked integer-to-enum cast as LockDepth.
		/// </summary>
		[DefaultValue(WebDAVClientLockScopes.cwlsExclusive)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("WebDAVClient")]
		[Description("Specifies the scope of the current lock.")]
		[ReadOnly(true)]
		[Browsable(false)]
		public WebDAVClientLockScopes LockScope {
			get {
				try { return (WebDAVClientLockScopes)obj.GetLockScope(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Passed through unchanged with no range enforced here; 1000000 is the constructor's value
		/// and the DefaultValue.
		/// </summary>
		[Description("Specifies the timeout of the current lock.")]
		[Category("WebDAVClient")]
		[Browsable(true)]
		[DefaultValue(1000000)]
		public int LockTimeout {
			get {
				try { return obj.GetLockTimeout(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetLockTimeout(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Passed through to the component; the constructor sets it true to match DefaultValue.
		/// </summary>
		[DefaultValue(true)]
		[Browsable(true)]
		[Description("Enables move-to-rename operation handling mode.")]
		[Category("WebDAVClient")]
		public bool MoveToRename {
			get {
				try { return obj.GetMoveToRename(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetMoveToRename(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Passed through to the component; the constructor sets it false to match DefaultValue.
		/// </summary>
		[DefaultValue(false)]
		[Category("WebDAVClient")]
		[Description("Enables overwriting on copy.")]
		[Browsable(true)]
		public bool OverwriteOnCopy {
			get {
				try { return obj.GetOverwriteOnCopy(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetOverwriteOnCopy(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Passed through to the component; the constructor sets it false to match DefaultValue.
		/// </summary>
		[Description("Enables overwriting on move.")]
		[Category("WebDAVClient")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool OverwriteOnMove {
			get {
				try { return obj.GetOverwriteOnMove(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetOverwriteOnMove(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Read from and written to the component as a plain string; the constructor starts it
		/// empty to match DefaultValue.
		/// </summary>
		[Description("A password to authenticate to the server.")]
		[Category("WebDAVClient")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Password {
			get {
				try { return obj.GetPassword(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetPassword(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Read from and written to the component's owner setting, which the constructor starts
		/// empty.
		/// </summary>
		[DefaultValue("")]
		[Category("WebDAVClient")]
		[Browsable(true)]
		[Description("Indicates the resource owner.")]
		public string ResourceOwner {
			get {
				try { return obj.GetOwner(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetOwner(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}

		/// <summary>
		/// Read from and written to the component's username, which the constructor starts empty.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("WebDAVClient")]
		[Description("A username to authenticate to the server.")]
		public string Username {
			get {
				try { return obj.GetUsername(); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
			set {
				try { obj.SetUsername(value); } catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxWebDAVClientException(ex);}
			}
		}
	#endregion

		/// <summary>
		/// Not read by the license gate directly: the gate uses the rtk field, which this property
		/// reads, fills and clears. Unlike the public methods, it does not touch rtk_pass.
		/// </summary>
		[Category("WebDAVClient")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			get
			{
				// A non-empty cached key wins, and the license store is not asked again.
				if (rtk != null && rtk.Length > 0)
				{
					return rtk;
				}
				try
				{
					// Otherwise the key is looked up from the license store, and the code written
					// to lastError is discarded. If the lookup throws, the exception is swallowed
					// and rtk keeps its earlier value, null or empty.
					int lastError = 0;
					rtk = Core.RuntimeLicenseStore.GetLicenseKey(704, typeof(WebDAVClient), ref lastError);
				}
				catch (System.Exception ex)
				{
				}

				// A key that was found is also pushed to the Neo endpoint, as the constructor and
				// the setter do.
				if (!string.IsNullOrEmpty(rtk))
				{
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}

				// Null becomes an empty string, so this getter never returns null.
				if (rtk != null)
				{
					return rtk;
				}
				return "";
			}
			set
			{
				// The single character - clears the key: rtk becomes null and the endpoint gets an
				// empty key. rtk_pass is not reset, so a gate that has already passed stays
				// passed.
				if (value == "-")
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				// Null or empty values are ignored rather than clearing the key; for example,
				// setting an empty string after setting a key leaves that key in place.
				if (value != null && value.Length > 0)
				{
					rtk = value;
			Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}
		
	#region IDisposable
		/// <summary>
		/// Only a call with disposing set to true releases anything; a false call does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) { 
			if (disposing)
				MyDispose();
		}
		
		/// <summary>
		/// Releases the component through Dispose(true) and then tells the garbage collector not to
		/// finalize this instance.
		/// </summary>
		public void Dispose() { 
			Dispose(true); GC.SuppressFinalize(this);
		}
	#endregion
	}
}
