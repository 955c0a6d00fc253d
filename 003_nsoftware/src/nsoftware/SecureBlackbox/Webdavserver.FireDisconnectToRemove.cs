/*
 * Raises the WebDAV server component's events. Each Fire method builds an event-args object from
 * its parameters and calls the stored handler delegate. The handler runs directly, or is marshaled
 * through invoker while syncObj is held when invoker says that is required. After the call, fields
 * the handler may change are copied back into one-element arrays that the caller passed in. A
 * handler exception is wrapped in zi with code -1, sent to the Error handler bey if one is
 * attached (except in FireError), and then handed to obj.f.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace nsoftware.SecureBlackbox {
	public partial class Webdavserver : Component, IDisposable, sbx220w.Qwp, sbx220w.QOH, sbx220w.za {
		/// <summary>
		/// Raises bev with only the connection ID, so nothing flows back to the caller.
		/// EditorBrowsable Never hides this public method from IntelliSense listings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID) {
			// Holds the exact object locked below, so the finally releases that same object even
			// if the syncObj field is reassigned while the handler runs.
			object localSync;
			// The cast to object makes this a plain reference test on the delegate. With no
			// subscriber, the method returns without building any arguments.
			if ((object)bev!=null) {
				WebdavserverDisconnectEventArgs e = new WebdavserverDisconnectEventArgs();
				// Every args object gets Charset from obj.IP() before its event fields are filled.
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				try {
					// When invoker reports that marshaling is required, the handler runs on
					// invoker's thread through BeginInvoke. Otherwise it runs synchronously on the
					// calling thread.
					if ((invoker!=null)&&invoker.InvokeRequired) {
						// syncObj stays held for the whole marshaled call, so two Fire methods on
						// the marshaled path cannot run their handlers at the same time.
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							// The loop that follows repeats until the marshaled call completes,
							// calling zz.H with syncObj and 10 on each pass. The method therefore
							// returns only after the handler has finished.
							IAsyncResult ar = invoker.BeginInvoke(bev,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							// EndInvoke rethrows an exception raised by the marshaled handler, so
							// the catch below handles failures from both the marshaled and the
							// direct path.
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						// Direct call: an exception from the handler lands straight in the catch
						// below.
						bev(this,e);
					}
				} catch (System.Exception ex) {
					// The wrapper carries code -1 and a message that names the event and appends
					// the original exception message.
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the Disconnect event handler: "+ex.Message);
					// bey is called directly here, not through invoker and not under syncObj. An
					// exception it throws is not caught and leaves FireDisconnect.
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					// obj.f receives the wrapper whether or not an Error handler was attached.
					obj.f(ise);
				}
			}
		}

		/// <summary>
		/// Raises bew with the path and restart offset. operationStatus is a one-element in/out
		/// slot: element 0 is the handler's starting value, and whatever the handler leaves is
		/// written back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDownloadObject(long connectionID, string path, long restartAt, int[] operationStatus) {
			object localSync;
			if ((object)bew!=null) {
				WebdavserverDownloadObjectEventArgs e = new WebdavserverDownloadObjectEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._Path = path;
				e._RestartAt = restartAt;
				// Indexing element 0 happens before the try, so a null or empty array throws
				// before any handler runs.
				e._OperationStatus = operationStatus[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bew,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bew(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the DownloadObject event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				// The copy-back sits after the catch, so it also runs when the handler threw. For
				// example, with status 0 in, if the handler sets 2 and then throws, the caller
				// still gets 2 along with the reported error.
				operationStatus[0] = e._OperationStatus;
			}
		}

		/// <summary>
		/// Same marshaling and error route as FireDownloadObject, without the restart offset. The
		/// handler can again rewrite operationStatus[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDownloadObjectCompleted(long connectionID, string path, int[] operationStatus) {
			object localSync;
			if ((object)bex!=null) {
				WebdavserverDownloadObjectCompletedEventArgs e = new WebdavserverDownloadObjectCompletedEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._Path = path;
				e._OperationStatus = operationStatus[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bex,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bex(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the DownloadObjectCompleted event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				// Runs after the catch as well, so the caller sees the last status the handler set
				// even on failure.
				operationStatus[0] = e._OperationStatus;
			}
		}

		/// <summary>
		/// Raises bey itself, carrying a connection ID, an error code and a description. Nothing is
		/// copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(long connectionID, int errorCode, string description) {
			object localSync;
			if ((object)bey!=null) {
				WebdavserverErrorEventArgs e = new WebdavserverErrorEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bey,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bey(this,e);
					}
				} catch (System.Exception ex) {
					// A failure inside the Error handler is wrapped and passed only to obj.f,
					// never back to bey, so a throwing Error handler is not called a second time.
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the Error event handler: "+ex.Message);
					obj.f(ise);
				}
			}
		}

		/// <summary>
		/// Hands the operation ID, hash algorithm, parameters and data to bez, and returns the
		/// handler's SignedData in signedData[0]. The incoming element 0 is the handler's starting
		/// value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			object localSync;
			if ((object)bez!=null) {
				WebdavserverExternalSignEventArgs e = new WebdavserverExternalSignEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bez,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bez(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the ExternalSign event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				// If the handler threw before setting SignedData, the caller gets the value it
				// passed in, unchanged.
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// Reports a file name and error code to bfa, and nothing is copied back. If bfa itself
		/// throws, bey is raised too, so one call can reach both handlers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileError(long connectionID, string fileName, int errorCode) {
			object localSync;
			if ((object)bfa!=null) {
				WebdavserverFileErrorEventArgs e = new WebdavserverFileErrorEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._FileName = fileName;
				e._ErrorCode = errorCode;
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bfa,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bfa(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the FileError event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
			}
		}

		/// <summary>
		/// Raises bfb with only the connection ID. Like FireDisconnect, it returns nothing to the
		/// caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadersPrepared(long connectionID) {
			object localSync;
			if ((object)bfb!=null) {
				WebdavserverHeadersPreparedEventArgs e = new WebdavserverHeadersPreparedEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bfb,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bfb(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the HeadersPrepared event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
			}
		}

		/// <summary>
		/// attributes is a single in/out string slot: the handler sees attributes[0] as its
		/// starting value, and its final Attributes is written back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireListAttributes(long connectionID, string path, string[] attributes) {
			object localSync;
			if ((object)bfc!=null) {
				WebdavserverListAttributesEventArgs e = new WebdavserverListAttributesEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._Path = path;
				e._Attributes = attributes[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bfc,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bfc(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the ListAttributes event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				// Written after the catch, so a value the handler set before throwing still
				// reaches the caller.
				attributes[0] = e._Attributes;
			}
		}

		/// <summary>
		/// Two in/out slots: objects[0] and operationStatus[0] both go into the args and come back.
		/// Both arrays must have at least one element, because both are read before the try.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireListSubObjects(long connectionID, string path, bool recursive, string[] objects, int[] operationStatus) {
			object localSync;
			if ((object)bfd!=null) {
				WebdavserverListSubObjectsEventArgs e = new WebdavserverListSubObjectsEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._Path = path;
				e._Recursive = recursive;
				e._Objects = objects[0];
				e._OperationStatus = operationStatus[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bfd,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bfd(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the ListSubObjects event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				// Both write-backs run after the catch, Objects first and then OperationStatus. If
				// the handler set Objects and then failed, that partial value still reaches the
				// caller.
				objects[0] = e._Objects;
				operationStatus[0] = e._OperationStatus;
			}
		}

		/// <summary>
		/// Passes the path, owner, exclusive flag, depth and timeout to bfe. The token travels in
		/// through token[0] and the handler's final Token comes back there.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLockObject(long connectionID, string path, string owner, bool exclusive, int depth, long timeout, string[] token) {
			object localSync;
			if ((object)bfe!=null) {
				WebdavserverLockObjectEventArgs e = new WebdavserverLockObjectEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._Path = path;
				e._Owner = owner;
				e._Exclusive = exclusive;
				e._Depth = depth;
				e._Timeout = timeout;
				e._Token = token[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bfe,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bfe(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the LockObject event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				// Runs even after a handler exception, so the caller may receive a token the
				// handler assigned before failing.
				token[0] = e._Token;
			}
		}

		/// <summary>
		/// The only method here without a connection ID. It forwards an event ID and parameter
		/// string to bff and returns nothing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			object localSync;
			if ((object)bff!=null) {
				WebdavserverNotificationEventArgs e = new WebdavserverNotificationEventArgs();
				e.Charset = obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bff,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bff(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the Notification event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
			}
		}

		/// <summary>
		/// available and used are both in/out long slots. For example, if the caller passes {0} and
		/// {0} and the handler sets 1000 and 250, then available[0] is 1000 and used[0] is 250
		/// after return.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireQueryQuota(long connectionID, string username, long[] available, long[] used) {
			object localSync;
			if ((object)bfg!=null) {
				WebdavserverQueryQuotaEventArgs e = new WebdavserverQueryQuotaEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._Username = username;
				// Both slots are read before the try, so a missing element fails before either
				// handler path starts.
				e._Available = available[0];
				e._Used = used[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bfg,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bfg(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the QueryQuota event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				// Both values are copied back in this order after the catch, so partial results
				// survive a handler exception.
				available[0] = e._Available;
				used[0] = e._Used;
			}
		}

		/// <summary>
		/// Passes path, NS and name to bfh. value[0] and operationStatus[0] each travel into the
		/// handler and back, and each array needs at least one element.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadAttribute(long connectionID, string path, string NS, string name, string[] value, int[] operationStatus) {
			object localSync;
			if ((object)bfh!=null) {
				WebdavserverReadAttributeEventArgs e = new WebdavserverReadAttributeEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._Path = path;
				e._NS = NS;
				e._Name = name;
				e._Value = value[0];
				e._OperationStatus = operationStatus[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bfh,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bfh(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the ReadAttribute event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				// The value and the status return together, even when the handler failed part way.
				value[0] = e._Value;
				operationStatus[0] = e._OperationStatus;
			}
		}

		/// <summary>
		/// Gives bfi a size and the connection ID, and carries operationStatus[0] in and back out.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadObject(long connectionID, int size, int[] operationStatus) {
			object localSync;
			if ((object)bfi!=null) {
				WebdavserverReadObjectEventArgs e = new WebdavserverReadObjectEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._Size = size;
				e._OperationStatus = operationStatus[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bfi,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bfi(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the ReadObject event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				operationStatus[0] = e._OperationStatus;
			}
		}

		/// <summary>
		/// lockFound is a one-element bool slot. The handler starts from lockFound[0], and its
		/// final LockFound is written back there.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRefreshLock(long connectionID, string path, string token, long timeout, bool[] lockFound) {
			object localSync;
			if ((object)bfj!=null) {
				WebdavserverRefreshLockEventArgs e = new WebdavserverRefreshLockEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._Path = path;
				e._Token = token;
				e._Timeout = timeout;
				e._LockFound = lockFound[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bfj,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bfj(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the RefreshLock event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				// Copied back after the catch, so a throwing handler that already set LockFound
				// still reports it.
				lockFound[0] = e._LockFound;
			}
		}

		/// <summary>
		/// The path goes in, and operationStatus[0] goes in and comes back. A handler failure takes
		/// the same route through bey and then obj.f as in the other methods.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRemoveObject(long connectionID, string path, int[] operationStatus) {
			object localSync;
			if ((object)bfk!=null) {
				WebdavserverRemoveObjectEventArgs e = new WebdavserverRemoveObjectEventArgs();
				e.Charset = obj.IP();
				e._ConnectionID = connectionID;
				e._Path = path;
				e._OperationStatus = operationStatus[0];
				try {
					if ((invoker!=null)&&invoker.InvokeRequired) {
						System.Threading.Monitor.Enter(localSync = syncObj);
						try {
							IAsyncResult ar = invoker.BeginInvoke(bfk,new Object[] { this,e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
						finally {
							System.Threading.Monitor.Exit(localSync);
						}
					} else {
						bfk(this,e);
					}
				} catch (System.Exception ex) {
					sbx220w.zi ise = new sbx220w.zi(ex,-1,"An unhandled error occurred in the RemoveObject event handler: "+ex.Message);
					if ((object)bey!=null) {
						WebdavserverErrorEventArgs errorEvent = new WebdavserverErrorEventArgs();
						errorEvent._ErrorCode = ise.p();
						errorEvent._Description = ise.W();
						bey(this,errorEvent);
					}
					obj.f(ise);
				}
				// The caller reads the status the handler left, or its own starting value if the
				// handler never changed it.
				operationStatus[0] = e._OperationStatus;
			}
		}
	}
}
