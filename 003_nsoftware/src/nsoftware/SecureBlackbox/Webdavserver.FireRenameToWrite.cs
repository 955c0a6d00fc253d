/*
 * Raises the server's events for renames, resource access, attribute changes, TLS steps, unlocks,
 * uploads and writes, and exposes a set of its properties as thin wrappers over obj. Each Fire
 * method builds an event-args object from its scalar arguments and from element 0 of its
 * one-element array arguments, runs the handler either directly or through invoker, and then
 * copies the handler's changes back into those arrays so the caller sees them as out values. A
 * handler exception is wrapped, reported through the bey Error event if one is attached, and then
 * passed to obj.f. The property accessors wrap objects returned by obj in public types and turn
 * sbx220w.zi exceptions into SecureBlackbox exceptions.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Security.Permissions;

	public partial class Webdavserver : System.ComponentModel.Component, IDisposable, sbx220w.Qwp, sbx220w.QOH, sbx220w.za {
		/// <summary>
		/// operationStatus acts as an in/out parameter. Element 0 seeds the args' OperationStatus,
		/// and it receives the handler's value afterwards. If bfl is null, the method does nothing
		/// and the array is left as the caller passed it. If a handler is attached and the array is
		/// empty, indexing it throws before the try block, so the exception reaches the caller and
		/// is not reported through the Error event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRenameObject(long connectionID, string oldPath, string newPath, bool overwrite, int[] operationStatus) {
			// syncLock stays null unless the marshalled path assigns syncObj to it, so the finally
			// block exits the monitor only on the path that entered it.
			Object syncLock = null;

			if (bfl != null) { //do not call extra blank events
				WebdavserverRenameObjectEventArgs wrenameobject = new WebdavserverRenameObjectEventArgs();
				wrenameobject.Charset = obj.IP();
				wrenameobject._ConnectionID = connectionID;
				wrenameobject._OldPath = oldPath;
				wrenameobject._NewPath = newPath;
				wrenameobject._Overwrite = overwrite;
				wrenameobject._OperationStatus = operationStatus[0];
				try {
					// A null invoker, or one that reports no invoke is required, makes the handler
					// run synchronously on the calling thread. Otherwise the handler is queued
					// through BeginInvoke.
					if (invoker != null && invoker.InvokeRequired) {
						try {
							// syncObj is assigned to syncLock while the argument to Enter is
							// evaluated, so the lock that is released later is exactly the object
							// that was locked here.
							System.Threading.Monitor.Enter(syncLock = syncObj);
							// The wait loop that follows keeps this thread here until the queued
							// handler has completed. Because of that, the values copied back after
							// the try block are the ones the handler left, not the values from
							// before the call.
							IAsyncResult ar = invoker.BeginInvoke(bfl, new Object[] {this, wrenameobject});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							// EndInvoke is paired with the BeginInvoke above and finishes that
							// asynchronous call once IsCompleted is true.
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfl(this, wrenameobject);
					}
				} catch(Exception ex) {
					// Any exception thrown inside the try block is wrapped here. That covers a
					// direct handler call as well as the marshalled path. The wrapper takes the
					// original exception, -1, and a message that names this event and adds the
					// original message.
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the RenameObject event handler: " + ex.Message);
					// The Error event runs on the current thread, not through invoker, and outside
					// any try. An exception it throws leaves the method before obj.f and the
					// copy-back run.
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					// obj.f receives the wrapped exception whether or not an Error handler is
					// attached, and always after that handler if there is one.
					obj.f(xex);
				}
				// The copy-back runs whenever the catch block finishes normally. If the handler
				// threw partway through, operationStatus[0] gets whatever the args held at that
				// moment, which may still be the caller's original value.
				operationStatus[0] = wrenameobject._OperationStatus;
			}
		}

		/// <summary>
		/// Two in/out arrays are used here: allow and redirectURI. For example, if the caller
		/// passes allow = {true} and the handler sets Allow to false, allow[0] is false on return.
		/// If the handler leaves RedirectURI alone, redirectURI[0] comes back with the value the
		/// caller supplied. Without a handler, neither array is touched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResourceAccess(long connectionID, string HTTPMethod, string URI, bool[] allow, string[] redirectURI) {
			Object syncLock = null;

			if (bfm != null) { //do not call extra blank events
				WebdavserverResourceAccessEventArgs wresourceaccess = new WebdavserverResourceAccessEventArgs();
				wresourceaccess.Charset = obj.IP();
				wresourceaccess._ConnectionID = connectionID;
				wresourceaccess._HTTPMethod = HTTPMethod;
				wresourceaccess._URI = URI;
				// Both arrays are read before the try block, so an empty allow or redirectURI
				// throws straight to the caller once a handler is attached.
				wresourceaccess._Allow = allow[0];
				wresourceaccess._RedirectURI = redirectURI[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bfm, new Object[] {this, wresourceaccess});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfm(this, wresourceaccess);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the ResourceAccess event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
				// Both out values are written back even after a reported handler failure. Each one
				// holds either the handler's last assignment or the caller's seed value.
				allow[0] = wresourceaccess._Allow;
				redirectURI[0] = wresourceaccess._RedirectURI;
			}
		}

		/// <summary>
		/// Path, NS, name and value are passed to the handler as inputs only. The single value
		/// returned through an array is the operation status, seeded from and written back to
		/// operationStatus[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetAttribute(long connectionID, string path, string NS, string name, string value, int[] operationStatus) {
			Object syncLock = null;

			if (bfn != null) { //do not call extra blank events
				WebdavserverSetAttributeEventArgs wsetattribute = new WebdavserverSetAttributeEventArgs();
				wsetattribute.Charset = obj.IP();
				wsetattribute._ConnectionID = connectionID;
				wsetattribute._Path = path;
				wsetattribute._NS = NS;
				wsetattribute._Name = name;
				wsetattribute._Value = value;
				wsetattribute._OperationStatus = operationStatus[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bfn, new Object[] {this, wsetattribute});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfn(this, wsetattribute);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the SetAttribute event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
				// Only operationStatus is returned to the caller. The path, namespace, name and
				// value given to the handler are not copied back.
				operationStatus[0] = wsetattribute._OperationStatus;
			}
		}

		/// <summary>
		/// accept is in/out. With no handler attached, accept[0] keeps the caller's value, so
		/// whatever the caller puts there is the outcome when nobody subscribes. With a handler,
		/// the Accept value it leaves is returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(long connectionID, bool[] accept) {
			Object syncLock = null;

			if (bfo != null) { //do not call extra blank events
				WebdavserverTLSCertValidateEventArgs wtlscertvalidate = new WebdavserverTLSCertValidateEventArgs();
				wtlscertvalidate.Charset = obj.IP();
				wtlscertvalidate._ConnectionID = connectionID;
				wtlscertvalidate._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bfo, new Object[] {this, wtlscertvalidate});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfo(this, wtlscertvalidate);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
				// A handler that throws before setting Accept returns the caller's original seed
				// here, provided the catch block completes.
				accept[0] = wtlscertvalidate._Accept;
			}
		}

		/// <summary>
		/// A notification only. It takes no arrays and returns nothing, but a failing handler is
		/// still wrapped, reported through bey and passed to obj.f like the other events.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(long connectionID) {
			Object syncLock = null;

			if (bfp != null) { //do not call extra blank events
				WebdavserverTLSEstablishedEventArgs wtlsestablished = new WebdavserverTLSEstablishedEventArgs();
				wtlsestablished.Charset = obj.IP();
				wtlsestablished._ConnectionID = connectionID;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bfp, new Object[] {this, wtlsestablished});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfp(this, wtlsestablished);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
			}
		}

		/// <summary>
		/// serverName is an input. abort[0] seeds Abort and receives the handler's final value, so
		/// a caller that starts with false sees true only if the handler sets it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
			Object syncLock = null;

			if (bfq != null) { //do not call extra blank events
				WebdavserverTLSHandshakeEventArgs wtlshandshake = new WebdavserverTLSHandshakeEventArgs();
				wtlshandshake.Charset = obj.IP();
				wtlshandshake._ConnectionID = connectionID;
				wtlshandshake._ServerName = serverName;
				wtlshandshake._Abort = abort[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bfq, new Object[] {this, wtlshandshake});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfq(this, wtlshandshake);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
				// abort is written back after the handler or after a reported failure, never when
				// bfq is null.
				abort[0] = wtlshandshake._Abort;
			}
		}

		/// <summary>
		/// identity is an input. PSK and ciphersuite are both in/out strings, read from element 0
		/// before the handler runs and written back afterwards. If no handler is attached, both
		/// arrays keep whatever the caller placed in them.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
			Object syncLock = null;

			if (bfr != null) { //do not call extra blank events
				WebdavserverTLSPSKEventArgs wtlspsk = new WebdavserverTLSPSKEventArgs();
				wtlspsk.Charset = obj.IP();
				wtlspsk._ConnectionID = connectionID;
				wtlspsk._Identity = identity;
				wtlspsk._PSK = PSK[0];
				wtlspsk._Ciphersuite = ciphersuite[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bfr, new Object[] {this, wtlspsk});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfr(this, wtlspsk);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
				// Both strings are copied back together, so a handler that sets only PSK still
				// returns the caller's original ciphersuite value.
				PSK[0] = wtlspsk._PSK;
				ciphersuite[0] = wtlspsk._Ciphersuite;
			}
		}

		/// <summary>
		/// A notification with only the connection ID. Nothing flows back to the caller, and
		/// handler exceptions take the same wrap, Error event and obj.f route.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(long connectionID) {
			Object syncLock = null;

			if (bfs != null) { //do not call extra blank events
				WebdavserverTLSShutdownEventArgs wtlsshutdown = new WebdavserverTLSShutdownEventArgs();
				wtlsshutdown.Charset = obj.IP();
				wtlsshutdown._ConnectionID = connectionID;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bfs, new Object[] {this, wtlsshutdown});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfs(this, wtlsshutdown);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
			}
		}

		/// <summary>
		/// path and token are inputs. lockFound[0] seeds LockFound, and it returns the handler's
		/// final value, or the caller's value if no handler is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireUnlockObject(long connectionID, string path, string token, bool[] lockFound) {
			Object syncLock = null;

			if (bft != null) { //do not call extra blank events
				WebdavserverUnlockObjectEventArgs wunlockobject = new WebdavserverUnlockObjectEventArgs();
				wunlockobject.Charset = obj.IP();
				wunlockobject._ConnectionID = connectionID;
				wunlockobject._Path = path;
				wunlockobject._Token = token;
				wunlockobject._LockFound = lockFound[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bft, new Object[] {this, wunlockobject});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bft(this, wunlockobject);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the UnlockObject event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
				lockFound[0] = wunlockobject._LockFound;
			}
		}

		/// <summary>
		/// restartAt and append are passed to the handler as inputs only and are not returned. The
		/// operation status alone comes back through operationStatus[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireUploadObject(long connectionID, string path, long restartAt, bool append, int[] operationStatus) {
			Object syncLock = null;

			if (bfu != null) { //do not call extra blank events
				WebdavserverUploadObjectEventArgs wuploadobject = new WebdavserverUploadObjectEventArgs();
				wuploadobject.Charset = obj.IP();
				wuploadobject._ConnectionID = connectionID;
				wuploadobject._Path = path;
				wuploadobject._RestartAt = restartAt;
				wuploadobject._Append = append;
				wuploadobject._OperationStatus = operationStatus[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bfu, new Object[] {this, wuploadobject});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfu(this, wuploadobject);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the UploadObject event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
				// The status is written back under the same rule as the other events: after the
				// handler finishes or after its failure has been reported.
				operationStatus[0] = wuploadobject._OperationStatus;
			}
		}

		/// <summary>
		/// Same in/out handling as the upload event, but the handler receives only the connection
		/// ID and path, along with the seeded status.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireUploadObjectCompleted(long connectionID, string path, int[] operationStatus) {
			Object syncLock = null;

			if (bfv != null) { //do not call extra blank events
				WebdavserverUploadObjectCompletedEventArgs wuploadobjectcompleted = new WebdavserverUploadObjectCompletedEventArgs();
				wuploadobjectcompleted.Charset = obj.IP();
				wuploadobjectcompleted._ConnectionID = connectionID;
				wuploadobjectcompleted._Path = path;
				wuploadobjectcompleted._OperationStatus = operationStatus[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bfv, new Object[] {this, wuploadobjectcompleted});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfv(this, wuploadobjectcompleted);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the UploadObjectCompleted event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
				operationStatus[0] = wuploadobjectcompleted._OperationStatus;
			}
		}

		/// <summary>
		/// The handler receives only the connection ID and the seeded status. No path is passed
		/// with this event, and operationStatus[0] is updated from the args afterwards.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWriteObject(long connectionID, int[] operationStatus) {
			Object syncLock = null;

			if (bfw != null) { //do not call extra blank events
				WebdavserverWriteObjectEventArgs wwriteobject = new WebdavserverWriteObjectEventArgs();
				wwriteobject.Charset = obj.IP();
				wwriteobject._ConnectionID = connectionID;
				wwriteobject._OperationStatus = operationStatus[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						try {
							System.Threading.Monitor.Enter(syncLock = syncObj);
							IAsyncResult ar = invoker.BeginInvoke(bfw, new Object[] {this, wwriteobject});
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						} finally {
							if (syncLock != null) System.Threading.Monitor.Exit(syncLock);
						}
					} else {
						bfw(this, wwriteobject);
					}
				} catch(Exception ex) {
					sbx220w.zi xex = new sbx220w.zi(ex, - 1, "An unhandled error occurred in the WriteObject event handler: " + ex.Message);
					if (bey != null) {
						WebdavserverErrorEventArgs ey = new WebdavserverErrorEventArgs();
						ey._ErrorCode = xex.p();
						ey._Description = xex.W();
						bey(this, ey);
					}
					obj.f(xex);
				}
				operationStatus[0] = wwriteobject._OperationStatus;
			}
		}

		/// <summary>
		/// Each read builds a new WebDAVListEntry around the object obj.p() returns, so two reads
		/// give different wrapper instances. A null result stays null. The setter passes
		/// value.Unwrap() to obj.d, or null for a null value. An sbx220w.zi exception from either
		/// accessor becomes a SecureBlackboxWebdavserverException.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("WebDAVServer")]
		[Description("A container for current file entry details.")]
		public WebDAVListEntry ClientFileEntry {
			get {
				try {
					sbx220w.Qwv retVal = obj.p();
					return retVal == null ? null : new WebDAVListEntry(retVal);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxWebdavserverException(ex);
				}
			}

			set {
				try {
					obj.d(value == null ? null : (sbx220w.Qwv)value.Unwrap());
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxWebdavserverException(ex);
				}
			}
		}
		/// <summary>
		/// The designer serializes this property only when the getter returns non-null. Because the
		/// getter is called here, its exception can surface during serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeClientFileEntry() {
			return !(ClientFileEntry == null);
		}

		/// <summary>
		/// A read-only property with no setter. Each read wraps obj.QO()'s result in a new
		/// ExternalCrypto, or returns null if that result is null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("Provides access to external signing and DC parameters.")]
		[Category("WebDAVServer")]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					sbx220w.QOQ retVal = obj.QO();
					return retVal == null ? null : new ExternalCrypto(retVal);
				} catch(sbx220w.zi ex) {
					throw new SecureBlackboxWebdavserverException(ex);
				}
			}

		}
		/// <summary>
		/// Returning false means the designer never writes this property's content, even though it
		/// is marked for Content serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}

		/// <summary>
		/// A read-only property. Each read wraps obj.QQ()'s result in a new TLSClientEntry, and a
		/// null result gives null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		[Description("Populates the pinned client details.")]
		[Category("WebDAVServer")]
		public TLSClientEntry PinnedClient {
			get {
				try {
					sbx220w.QOv retVal = obj.QQ();
					return retVal == null ? null : new TLSClientEntry(retVal);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxWebdavserverException(ex);
				}
			}
			
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedClient() {
			return false;
		}

		/// <summary>
		/// This property translates sbx220w.zi into the general SecureBlackboxException rather than
		/// the WebDAV-specific one. It also builds its CertificateList with true as the second
		/// constructor argument, where ServerCertificates passes false.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Contains the certificate chain of the pinned client.")]
		[Category("WebDAVServer")]
		public CertificateList PinnedClientChain {
			get {
				try {
					sbx220w.QnT retVal = obj.Qn();
					return retVal == null ? null : new CertificateList(retVal, true, 0);
				} catch(sbx220w.zi ex) {
					throw new SecureBlackboxException(ex);
				}
			}

		}

		[Browsable(false)]
		[Description("The server's TLS certificates.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVServer")]
		public CertificateList ServerCertificates {
			get {
				try {
					// obj is cast to sbx220w.QOp before J is called. That cast throws
					// InvalidCastException, which the catch block does not handle, if obj does not
					// implement that type.
					sbx220w.QnT retVal = ((sbx220w.QOp) obj).J();
					return retVal == null ? null : new CertificateList(retVal, false, 0);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxException(ex);
				}
			}

			// The setter hands obj.U the value's underlying object, or null for a null value. It
			// uses GetUnderlyingObject where ClientFileEntry uses Unwrap.
			set {
				try {
					obj.U(value == null ? null : (sbx220w.QnT) value.GetUnderlyingObject());
				} catch(sbx220w.zi ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// A read-only property. Each read returns a new SocketSettings wrapper around obj.i()'s
		/// result, and ShouldSerializeSocketSettings keeps the designer from writing it.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Description("Manages network connection settings.")]
		[Category("WebDAVServer")]
		public SocketSettings SocketSettings {
			get {
				try {
					sbx220w.Db retVal = obj.i();
					return retVal == null ? null : new SocketSettings(retVal);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxWebdavserverException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		/// <summary>
		/// A read-only property. Each read returns a new TLSSettings wrapper around obj.b()'s
		/// result. Designer serialization is suppressed by the method below.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Manages TLS layer settings.")]
		[Category("WebDAVServer")]
		public TLSSettings TLSSettings {
			get {
				try {
					sbx220w.zQ retVal = obj.b();
					return retVal == null ? null : new TLSSettings(retVal);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxWebdavserverException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		/// <summary>
		/// The getter wraps obj.R()'s result in a UserAccountList, and the setter passes the list's
		/// underlying object, or null, to obj.Q. Both accessors translate sbx220w.zi into
		/// SecureBlackboxException.
		/// </summary>
		[Description("Provides a list of registered users.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVServer")]
		[Browsable(false)]
		public UserAccountList Users {
			get {
				try {
					sbx220w.QJs retVal = obj.R();
					return retVal == null ? null : new UserAccountList(retVal, false, 0);
				} catch(sbx220w.zi ex) {
					throw new SecureBlackboxException(ex);
				}
			}

			set {
				try {
					obj.Q(value == null ? null : (sbx220w.QJs) value.GetUnderlyingObject());
				} catch(sbx220w.zi ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// A read-only property with no setter. It returns obj.n() directly, turning sbx220w.zi
		/// into SecureBlackboxWebdavserverException.
		/// </summary>
		[Description("Indicates whether the server is active and is listening to new connections.")]
		[ReadOnly(true)]
		[Category("WebDAVServer")]
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Active {
			get {
				try {
					return obj.n();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxWebdavserverException(ex);
				}
			}
		}

		/// <summary>
		/// Reads and writes go straight to obj.S() and obj.J(value) with no caching. Either
		/// accessor can throw SecureBlackboxWebdavserverException when obj raises sbx220w.zi.
		/// </summary>
		[Description("Enables or disables basic authentication.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("WebDAVServer")]
		public bool AuthBasic {
			get {
				try {
					return obj.S();
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxWebdavserverException(ex);
				}
			}

			set {
				try {
					obj.J(value);
				} catch (sbx220w.zi ex) {
					throw new SecureBlackboxWebdavserverException(ex);
				}
			}
		}

	}
}
