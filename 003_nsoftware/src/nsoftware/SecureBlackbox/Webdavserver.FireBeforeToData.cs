/*
 * Raises the server's before-operation, request, attribute, connection, copy, creation,
 * custom-request and data events to user handlers. Each Fire method does nothing when its handler
 * delegate is null. Otherwise it fills a fresh event-args object from its parameters, plus a
 * charset taken from obj.IP(), and calls the handler either directly or through invoker while
 * holding syncObj. Where the caller passed a one-element array, the handler's value is copied back
 * into element 0 so the caller can act on it. A handler exception is wrapped in a zi, offered to
 * the error handler bey, and then passed to obj.f.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;

using sbx220w;

namespace nsoftware.SecureBlackbox {
	public partial class Webdavserver : System.ComponentModel.Component, System.IDisposable, Qwp, QOH, za {

		/// <summary>
		/// Lets the BeforeDownloadObject handler weigh in on a download for one connection and
		/// path; element 0 of action seeds ea._Action and receives its final value afterward.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeDownloadObject(long connectionID, string path, int[] action)
		{
			// With no handler attached the method returns before touching action, so the caller
			// keeps the value it passed in. A null or empty array also goes unnoticed in that
			// case, but would throw at the read below once a handler exists.
			if (bef == null) return;
			WebdavserverBeforeDownloadObjectEventArgs ea = new WebdavserverBeforeDownloadObjectEventArgs();
			// Charset is read from obj.IP() on every firing rather than cached, so the args carry
			// the value current at the moment the event is raised.
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._Path = path;
			// Only slot 0 is used: passing new int[] { 3 } starts the handler at 3, and if the
			// handler changes nothing, 3 is written back at the end.
			ea._Action = action[0];

			try {
				// When invoker says the call must cross threads, the handler is marshaled there.
				// Otherwise, including when no invoker is set, it runs synchronously on the
				// calling thread.
				if (invoker != null && invoker.InvokeRequired)
				{
					// The wait below runs inside a lock on syncObj, the same object handed to zz.H
					// on every pass of the polling loop.
					lock (syncObj)
					{
						// The handler is queued with this component as sender and the same ea
						// instance, so changes it makes to ea are visible here once the call has
						// completed.
						IAsyncResult result = invoker.BeginInvoke(this.bef, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						// EndInvoke sits inside the try, so anything it throws goes through the
						// same catch as a direct handler call.
						invoker.EndInvoke(result);
					}
				}
				else {
					this.bef(this, ea);				
				}
      } catch (Exception e) {
				// A failure in the handler or in the marshaling calls is wrapped with a message
				// naming this event, followed by the original exception's message.
				zi x = new zi(e, -1, "An unhandled error occurred in the BeforeDownloadObject event handler: " + e.Message);

				// The error event is raised directly on the current thread, not through invoker,
				// and only if an error handler is attached. An exception thrown by that handler
				// leaves this catch block, which skips both obj.f and the write-back below.
				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  // obj.f receives the wrapped error after the error event, whether or not that event
			  // had a handler.
			  obj.f(x);
      }

			// The write-back follows the try/catch. So if obj.f returns normally after a failing
			// handler, the caller still gets whatever _Action held when the handler threw.
			action[0] = ea._Action;
		}


		/// <summary>
		/// Same flow for BeforeLockObject: connection ID and path go in, and the handler's _Action
		/// value is copied back into action[0] after the call.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeLockObject(long connectionID, string path, int[] action)
		{
			// Returning early leaves action[0] exactly as the caller set it.
			if (beg == null) return;
			WebdavserverBeforeLockObjectEventArgs ea = new WebdavserverBeforeLockObjectEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._Path = path;
			ea._Action = action[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.beg, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.beg(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the BeforeLockObject event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			// Runs even after a handled failure, so a change the handler made before throwing is
			// still reported to the caller.
			action[0] = ea._Action;
		}


		/// <summary>
		/// BeforeRefreshLock firing; the in/out value travels through action[0] as in the lock
		/// event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeRefreshLock(long connectionID, string path, int[] action)
		{
			// No handler means no args object is built and action is not read.
			if (beh == null) return;
			WebdavserverBeforeRefreshLockEventArgs ea = new WebdavserverBeforeRefreshLockEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._Path = path;
			ea._Action = action[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.beh, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.beh(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the BeforeRefreshLock event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			action[0] = ea._Action;
		}


		/// <summary>
		/// BeforeRemoveObject firing, with the same action[0] round trip as the other
		/// before-operation events.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeRemoveObject(long connectionID, string path, int[] action)
		{
			if (bei == null) return;
			WebdavserverBeforeRemoveObjectEventArgs ea = new WebdavserverBeforeRemoveObjectEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._Path = path;
			ea._Action = action[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.bei, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.bei(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the BeforeRemoveObject event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			// The caller sees the handler's choice only through this array slot.
			action[0] = ea._Action;
		}


		/// <summary>
		/// BeforeRenameObject carries two paths, both copied into the args before the handler runs.
		/// Only _Action is copied back, so the caller never sees path changes through this method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeRenameObject(long connectionID, string oldPath, string newPath, int[] action)
		{
			if (bej == null) return;
			WebdavserverBeforeRenameObjectEventArgs ea = new WebdavserverBeforeRenameObjectEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._OldPath = oldPath;
			ea._NewPath = newPath;
			// The action value is seeded last, after both paths; element 0 must exist once a
			// handler is attached.
			ea._Action = action[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.bej, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.bej(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the BeforeRenameObject event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			action[0] = ea._Action;
		}


		/// <summary>
		/// BeforeRequest uses a bool slot instead of an int. For example, true in accept[0] starts
		/// ea._Accept at true, and a handler that turns it to false leaves false in accept[0] on
		/// return.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeRequest(long connectionID, string HTTPMethod, string URL, bool[] accept)
		{
			// Without a handler the request's accept flag stays as the caller passed it.
			if (bek == null) return;
			WebdavserverBeforeRequestEventArgs ea = new WebdavserverBeforeRequestEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._HTTPMethod = HTTPMethod;
			ea._URL = URL;
			ea._Accept = accept[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.bek, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.bek(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the BeforeRequest event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			// The flag is written back even after a handler failure that obj.f returns from.
			accept[0] = ea._Accept;
		}


		/// <summary>
		/// BeforeSetAttributes firing; action[0] goes in and comes back like the other
		/// before-operation events.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeSetAttributes(long connectionID, string path, int[] action)
		{
			if (bel == null) return;
			WebdavserverBeforeSetAttributesEventArgs ea = new WebdavserverBeforeSetAttributesEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._Path = path;
			ea._Action = action[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.bel, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.bel(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the BeforeSetAttributes event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			action[0] = ea._Action;
		}


		/// <summary>
		/// BeforeUnlockObject firing; the handler's _Action value returns through action[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeUnlockObject(long connectionID, string path, int[] action)
		{
			if (bem == null) return;
			WebdavserverBeforeUnlockObjectEventArgs ea = new WebdavserverBeforeUnlockObjectEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._Path = path;
			ea._Action = action[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.bem, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.bem(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the BeforeUnlockObject event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			action[0] = ea._Action;
		}


		/// <summary>
		/// BeforeUploadObject firing; as with the download event, action[0] is read in and written
		/// back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeUploadObject(long connectionID, string path, int[] action)
		{
			if (ben == null) return;
			WebdavserverBeforeUploadObjectEventArgs ea = new WebdavserverBeforeUploadObjectEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._Path = path;
			ea._Action = action[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.ben, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.ben(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the BeforeUploadObject event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			// Last step, after any error handling, as in every event here that takes an array.
			action[0] = ea._Action;
		}


		/// <summary>
		/// ClearAttribute passes path, NS and name, and returns through operationStatus[0] rather
		/// than an action slot. The status is seeded from the caller's value, so a handler that
		/// ignores it returns it unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireClearAttribute(long connectionID, string path, string NS, string name, int[] operationStatus)
		{
			if (beo == null) return;
			WebdavserverClearAttributeEventArgs ea = new WebdavserverClearAttributeEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._Path = path;
			ea._NS = NS;
			ea._Name = name;
			ea._OperationStatus = operationStatus[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.beo, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.beo(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the ClearAttribute event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			// The status reaches the caller only through this element.
			operationStatus[0] = ea._OperationStatus;
		}


		/// <summary>
		/// Connect passes a connection ID, remote address and port. Nothing is returned to the
		/// caller through parameters, so there is no array to check or write back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionID, string remoteAddress, int remotePort)
		{
			// No handler means the connection is reported to no one, with no other effect here.
			if (bep == null) return;
			WebdavserverConnectEventArgs ea = new WebdavserverConnectEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._RemoteAddress = remoteAddress;
			ea._RemotePort = remotePort;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.bep, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.bep(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the Connect event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

		}


		/// <summary>
		/// CopyObject passes overwrite and depth in one direction only; operationStatus[0] is the
		/// sole value copied back to the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCopyObject(long connectionID, string oldPath, string newPath, bool overwrite, int depth, int[] operationStatus)
		{
			if (beq == null) return;
			WebdavserverCopyObjectEventArgs ea = new WebdavserverCopyObjectEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._OldPath = oldPath;
			ea._NewPath = newPath;
			ea._Overwrite = overwrite;
			ea._Depth = depth;
			// Seeding from the caller's status lets a handler that does nothing leave the caller's
			// default in place.
			ea._OperationStatus = operationStatus[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.beq, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.beq(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the CopyObject event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			operationStatus[0] = ea._OperationStatus;
		}


		/// <summary>
		/// CreateCalendar firing: path in, operationStatus[0] in and out.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCreateCalendar(long connectionID, string path, int[] operationStatus)
		{
			if (ber == null) return;
			WebdavserverCreateCalendarEventArgs ea = new WebdavserverCreateCalendarEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._Path = path;
			ea._OperationStatus = operationStatus[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.ber, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.ber(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the CreateCalendar event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			operationStatus[0] = ea._OperationStatus;
		}


		/// <summary>
		/// CreateCollection firing, with the same status round trip as CreateCalendar.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCreateCollection(long connectionID, string path, int[] operationStatus)
		{
			if (bes == null) return;
			WebdavserverCreateCollectionEventArgs ea = new WebdavserverCreateCollectionEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._Path = path;
			ea._OperationStatus = operationStatus[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.bes, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.bes(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the CreateCollection event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			operationStatus[0] = ea._OperationStatus;
		}


		/// <summary>
		/// CustomRequest passes the request method string along with the path; operationStatus[0]
		/// carries the outcome back as in the other status events.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCustomRequest(long connectionID, string requestMethod, string path, int[] operationStatus)
		{
			if (bet == null) return;
			WebdavserverCustomRequestEventArgs ea = new WebdavserverCustomRequestEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			ea._RequestMethod = requestMethod;
			ea._Path = path;
			ea._OperationStatus = operationStatus[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.bet, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.bet(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the CustomRequest event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

			// Written back after the try/catch, like every other status value here.
			operationStatus[0] = ea._OperationStatus;
		}


		/// <summary>
		/// Data hands a connection ID and byte buffer to the handler; nothing is written back
		/// through parameters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireData(long connectionID, byte[] buffer)
		{
			// With no handler attached the buffer is ignored entirely.
			if (beu == null) return;
			WebdavserverDataEventArgs ea = new WebdavserverDataEventArgs();
			ea.Charset = obj.IP();
			ea._ConnectionID = connectionID;
			// buffer gets no null or length check here, so a null or empty array reaches the
			// handler as given.
			ea._Buffer = buffer;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult result = invoker.BeginInvoke(this.beu, new Object[] { this, ea });
						while(!result.IsCompleted) zz.H(syncObj, 10); // block the current thread until complete
						invoker.EndInvoke(result);
					}
				}
				else {
					this.beu(this, ea);				
				}
      } catch (Exception e) {
				zi x = new zi(e, -1, "An unhandled error occurred in the Data event handler: " + e.Message);

				if (bey != null) {
					WebdavserverErrorEventArgs eea = new WebdavserverErrorEventArgs();
					eea._ErrorCode = x.p();
					eea._Description = x.W();
					bey(this, eea);
				}
			  
			  obj.f(x);
      }

		}
	}

}
