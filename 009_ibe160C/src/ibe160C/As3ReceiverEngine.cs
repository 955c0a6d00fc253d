/*
 * Receives AS3 requests over FTP on top of the AS2 receiver base class, with Q doing every
 * transfer. ReadRequest downloads the named remote file into a workspace file, records its path in
 * cmn and opens it through cmh for CmsOidNames. ProcessRequest runs the base processing, and
 * SendResponse writes the receipt to a local file and uploads it. The header names AS3-From,
 * AS3-To and AS3-Version are set in the constructor and again in Reset. FTP and SSL settings pass
 * straight to Q, and events reach the owner only when it implements IuP.
 */
namespace ibe160C {
using System;
using System.IO;

/// <summary> Peer Object to support the AS3Sender Control</summary>
internal sealed class As3ReceiverEngine:
	As2ReceiverEngine, Pu, JS
{
	internal FtpEngine Q = null;
	private bool skipSend = false;
	/// <summary>
	/// True only when ReadRequest had to create the workspace. kW reports it, and ProcessRequest
	/// clears it after the base processing returns.
	/// </summary>
	private bool createdWorkspace = false;
	private IuP events = null;

	public As3ReceiverEngine(object owner, object context): base(new Ift(), context)
	{
	    if (owner is IuP) {
			this.events = (IuP) owner;
		}
		Q = new FtpEngine(this, context);
		// Passive mode and transfer mode 2 are applied with errors ignored. Reset applies the same
		// defaults to its new FtpEngine.
		try {
		    Q.SetPassive(true);
			Q.SetTransferMode(2);
		}
		catch (EdiEngineException) {
		}
		pX = "AS3-From";
		pQ = "AS3-To";
		pp = "AS3-Version";
	}

	/// <summary>
	/// A new owner that does not implement IuP leaves the previous events target in place.
	/// </summary>
	public override void kf(object owner) {
		if (owner is IuP) {
			this.events = (IuP) owner;
		}
		base.kf(owner);
	}

    protected internal override bool kW()
    {
        return createdWorkspace;
    }

    public override void SetLocalHost(string value) {
		Q.SetLocalHost(value);
	}

	public override string GetLocalHost() {
		return Q.GetLocalHost();
	}

	public void SetMDNTo(string value) {
		cnf = value;
	}

	/// <summary>
	/// An empty name is rejected with error 1001 before Q is touched. The workspace is created when
	/// cng.m() is false, and the download goes to the name that cng.v(".as3") returns.
	/// </summary>
	public void ReadRequest(string fileName) {
		bool flag = !fileName.Equals("");
		if (!flag) {
			throw new EdiEngineException(1001, "You must set the request filename first.");
		}
		Q.SetRemoteFile(fileName);

		flag = cng.m();
		if (!flag) {
			cng.w();
			cng.v();
			createdWorkspace = true;
		}

		string localFile = cng.v(".as3");
		Q.SetLocalFile(localFile);
		Q.Download();
		// Download errors propagate unchanged; only reading the local file maps IOException to
		// 305. cmh is closed and cleared in the finally, so it never stays open after this call,
		// and a close failure becomes error 304.
		try {
			cmn = Q.GetLocalFile();
			cmh = new FileInputStream(Q.GetLocalFile());

			this.CmsOidNames();
			col.Clear();
		}
		catch (IOException) {
			throw new EdiEngineException(305, "Could not read file.");
		} finally {
			flag = cmh != null;
			if (flag) {
				try {
					cmh.EV();
					cmh = null;
				}
				catch (Exception) {
					throw new EdiEngineException(304, "Request file stream failed to close.");
				}
			}
		}
	}

	/// <summary>
	/// If the base processing throws, createdWorkspace keeps its value.
	/// </summary>
	public override void ProcessRequest() {
        base.ProcessRequest();
		createdWorkspace = false;
	}

	/// <summary>
	/// Checks run in this order: first the remote name (903), then the local file is written, then
	/// MDNTo (1002) and the connection (0). So a missing MDNTo or connection is reported only after
	/// the local .as3-mdn file exists.
	/// </summary>
	public void SendResponse(string remoteFile) {
        bool flag = !remoteFile.Equals("");
		if (!flag) {
			throw new EdiEngineException(903, "You must specify a remote file.");
		}
		flag = cng.A() || cng.m();
		if (!flag) {
			cng.w();
			cng.v();
		}
		string localFile = "";
		FileOutputStream output = null;
		try { //write the MDN to a local file.
			localFile = cng.v(".as3-mdn");
			output = new FileOutputStream(localFile);
			// The file holds the converted cnh.A() header bytes, then um.acy, then cnh.w(). Write
			// failures become error 304, and close failures are ignored.
			byte[] data = ibe160C.Pb.Dy(cnh.A());
			output.Q(data, 0, data.Length);

			output.Q(um.acy, 0, um.acy.Length);

			data = cnh.w();
			output.Q(data, 0, data.Length);
		}
		catch (IOException) {
			throw new EdiEngineException(304, "Could not write file.");
		} finally { 
			try {
				flag = output != null;
				if (flag) {
					output.EV();
				}
			}
			catch (IOException) {
			}
		}
		flag = GetMDNTo() != null && !GetMDNTo().Equals("");
		if (!flag) {
			throw new EdiEngineException(1002, "A response was not requested or MDNTo was not specified.");
		}
		flag = Q.of();
		if (!flag) {
			throw new EdiEngineException(0, "You must connect before.");
		}
		Q.SetLocalFile(localFile);
		Q.SetRemoteFile(remoteFile);
		Q.Upload();
		// The local copy is deleted after upload unless cng.A() is true.
		flag = cng.A();
		if (!flag) {
			new FilePath(localFile).P();
		}
    }

	/// <summary>
	/// The AS3 version and address accessors return or set the inherited AS2 values.
	/// </summary>
	public string GetAS3VersionIncoming() {
        return base.GetAS2VersionIncoming();
    }

	public string GetAS3VersionOutgoing() {
        return base.GetAS2Version();
    }

	public void SetAS3VersionOutgoing(string value) {
        base.SetAS2Version(value);
    }

	public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
		if (events != null) {
			events.FireConnectionStatus(connectionEvent, statusCode, description);
		}
    }

	public override void FireError(int code, string description) {
		if (events != null) {
			events.FireError(code, description);
		}
    }

	public string GetAS3From() {
        return base.GetAS2From();
    }

	public string GetAS3To() {
        return this.GetAS2To();
    }

	public void SetFTPCommand(string value) {
        Q.@in(value);
    }

	/// <summary>
	/// GetFileSize, GetFileTime and the ListDirectory methods change Q's remote file. ReadRequest
	/// and SendResponse set it again themselves.
	/// </summary>
	public long GetFileSize(string remoteFile) {
		Q.SetRemoteFile(remoteFile);
		return Q.GetFileSize();
    }

	public string GetFileTime(string remoteFile) {
		Q.SetRemoteFile(remoteFile);
		return Q.GetFileTime();
    }

	public string GetFTPLastReply() {
        return Q.GetLastReply();
    }

	public string GetRemotePath() {
        return Q.GetRemotePath();
    }

	public void SetRemotePath(string value) {
        Q.SetRemotePath(value);
    }

	/// <summary>
	/// The new Q drops whatever was set on the old one, such as host, user and timeout. Passive
	/// mode, transfer mode 2 and the AS3 header names are then reapplied, and events is kept.
	/// </summary>
	public override void Reset() {
        base.Reset();
		Q = new FtpEngine(this, this.adf);

		try {
			Q.SetPassive(true);
			Q.SetTransferMode(2);
		}
		catch (EdiEngineException) {
		}
		pX = "AS3-From";
		pQ = "AS3-To";
		pp = "AS3-Version";
    }

    public void Abort()
    {
        if (skipSend) return;

        Q.Abort();
    }

	public void DeleteFile(string value) { //MDNTo
        Q.DeleteFile(value);
    }

	public void ListDirectory(string remoteFile) {
        Q.SetRemoteFile(remoteFile);
		Q.ListDirectory();
    }

	public void ListDirectoryLong(string remoteFile) {
		Q.SetRemoteFile(remoteFile);
		Q.ListDirectoryLong();
    }

	public void Logon() {
        Q.Logon();
    }

	public void Logoff() {
        Q.Logoff();
    }

	/// <summary>
	/// SignatureType and EncryptionType are read-only: setting them changes nothing and returns "".
	/// UseIPv6, LogFilename, Timeout and MaskSensitive are read or written directly. LogOptions,
	/// LogDebug, RequireEncrypt and RequireSign are passed to the base handler, and every other
	/// keyword goes to Q.cs, whose answer is returned.
	/// </summary>
	protected internal override string cs(qz entry) {
        bool flag = entry.w("SignatureType");
		if (flag) {
			flag = !entry.r();
			if (!flag) {
				return GetSignatureType();
			}
		} else {
			flag = entry.w("EncryptionType");
			if (flag) {
				flag = !entry.r();
				if (!flag) {
					return base.GetEncryptionType();
				}
			} else {
				flag = entry.w("UseIPv6");
				if (flag) {
					flag = !entry.r();
					if (!flag) {
						return String.Concat("", Q.vo());
					}
					Q.Tx(entry.x());
				} else {
					flag = entry.w("LogFilename");
					if (flag) {
						flag = !entry.r();
						if (!flag) {
							return GetLogFilename();
						}
						SetLogFilename(entry.U());
					} else {
						flag = entry.w("Timeout");
						if (flag) {
							flag = !entry.r();
							if (!flag) {
								return String.Concat("", Q.GetTimeout());
							}
							Q.SetTimeout(entry.m());
						} else {
							flag = entry.w("MaskSensitive");
							if (flag) {
								flag = !entry.r();
								if (!flag) {
									return String.Concat("", Q.vY());
								}
								Q.TQ(entry.x());
							} else {
								flag = entry.w("LogOptions");
								if (flag) {
									base.cs(entry);
								} else {
									flag = entry.w("LogDebug");
									if (flag) {
										base.cs(entry);
									} else {
										flag = entry.w("RequireEncrypt");
										if (flag) {
											base.cs(entry);
										} else {
											flag = entry.w("RequireSign");
											if (flag) {
												base.cs(entry);
											} else {
												return Q.cs(entry);
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

		return "";
    }

	internal override void cY() {
        Q.cY();
    }

	public bool IsConnected() {
        return Q.of();
    }

	public void SetConnected(bool value) {
        Q.@is(value);
    }

	public string GetUser() {
        return Q.GetUser();
    }

	public void SetUser(string value) {
        Q.SetUser(value);
    }

	public string GetPassword() {
        return Q.GetPassword();
    }

	public void SetPassword(string value) {
        Q.SetPassword(value);
    }

	public string GetRemoteHost() {
        return ((TcpClientEngineBase) Q).GetRemoteHost();
    }

	public void SetRemoteHost(string value) {
        Q.SetRemoteHost(value);
    }

	public int GetRemotePort() {
        return Q.GetRemotePort();
    }

	public void SetRemotePort(int value) {
        Q.SetRemotePort(value);
    }

	public int GetTimeout() {
        return Q.GetTimeout();
    }

	public void SetTimeout(int value) {
        Q.SetTimeout(value);
    }

	public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
		// Each Fire method passes its arguments unchanged to the IuP owner when one is set.
		if (events != null) {
			events.FireDirList(dirEntry, fileName, isDir, fileSize, fileTime);
		}
    }

	public void FireEndTransfer(int direction) {
		if (events != null) {
			events.FireEndTransfer(direction);
		}
    }

	public void FirePITrail(int direction, string message) {
		if (events != null) {
			events.FirePITrail(direction, message);
		}
    }

	public void FireStartTransfer(int direction) {
		if (events != null) {
			events.FireStartTransfer(direction);
		}
    }

	public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
		if (events != null) {
			events.FireTransfer(direction, bytesTransferred, percentDone, text);
		}
    }

	public void FireSSLStatus(string message) {
		if (events != null) {
			events.FireSSLStatus(message);
		}
    }

	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		if (events != null) {
			events.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}
    }

	public void SetFirewall(FirewallSettings value) {
		// SetFirewall and SetPassive skip the call when Q is null.
		if (Q != null) {
			Q.Bx(value);
		}
    }

	public FirewallSettings GetFirewall() {
        return ((TcpClientEngineBase) Q).oo();
    }

	public void SetPassive(bool value) {
		if (Q != null) {
			Q.SetPassive(value);
		}
    }

	public bool IsPassive() {
        return Q.IsPassive();
    }

	public void SetSSLAcceptServerCert(CertificateObject value) {
        Q.Tm(value);
    }

	public CertificateObject GetSSLAcceptServerCert() {
        return Q.vm();
    }

	public void SetSSLCert(CertificateObject value) {
        Q.cR(value);
    }

	public CertificateObject GetSSLServerCert() {
        return Q.vQ();
    }

	public int GetSSLStartMode() {
        return Q.GetSSLStartMode();
    }

	public void SetSSLStartMode(int value) {
        Q.SetSSLStartMode(value);
    }

}
}
