/*
 * Wraps a SAML identity-provider server (TElSimpleSAMLIdPServer) for an owning vrk component. It
 * also keeps a lock-guarded pool of entries keyed by a long id, and a worker thread that runs
 * public-key operations. vrW builds the server in its constructor with in-memory session, artifact
 * and password stores, and forwards the server's network, SSL and session events to the owner. It
 * exposes the server's settings through getters and setters, some directly and some as named
 * values in td and s. Certificates set on vrW are copied into objects it owns and reach the server
 * only through ApplyCertificates, which Ia and both metadata savers call first. vrA runs one
 * TElPublicKeyCrypto operation on a thread and records whether it succeeded.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using SBArrayUtils;
using SBConstants;
using SBStrUtils;
using SBUtils;

namespace sbx200N
{
	/// <summary>
	/// Pool of vrs entries keyed by a long id. Entries released by M are kept for reuse by N until
	/// the pool holds more than maxEntries.
	/// </summary>
	public class vrT : DU
	{
		/// <summary>
		/// Holds only vrs objects; every method casts each element with as vrs and uses it without
		/// a null check.
		/// </summary>
		protected System.Collections.ArrayList entries;
		
		/// <summary>
		/// Every public method below takes this write lock for its whole body and releases it in
		/// finally, so N, g, M and F never interleave on entries.
		/// </summary>
		protected SBSharedResource.TElSharedResource entriesLock;
		
		/// <summary>
		/// Above this count, M removes a released entry instead of keeping it. N adds without
		/// checking the count, so the list can grow past it.
		/// </summary>
		protected int maxEntries;
		
		protected void LockEntries()
		{
			entriesLock.WaitToWrite();
		}
		
		protected void UnlockEntries()
		{
			entriesLock.Done();
		}

		public vrT() : base()
		{
		    entries = new System.Collections.ArrayList();
			entriesLock = new SBSharedResource.TElSharedResource();
			this.maxEntries = 100;
		}
		
		/// <summary>
		/// Empties the pool through F first, while the list and the lock still exist. Only then are
		/// the list and the lock passed to Di.L, with each result stored back.
		/// </summary>
		public override void oh()
		{
			vrT self = this;
			self.F();
			object obj = entries;
			Di.L(ref obj);
			entries = (System.Collections.ArrayList)obj;
			obj = entriesLock;
			Di.L(ref obj);
			entriesLock = (SBSharedResource.TElSharedResource)obj;
		}
		
		/// <summary>
		/// Stores data under id, reusing the first entry whose g() returns true before creating a
		/// new one. It does not look for an entry that already has this id, so two entries may
		/// share one; g and M then act on the first in list order. A reused entry gets F(false) and
		/// the new id, and data is passed to tG on the entry's own mZ, which is created when
		/// missing.
		/// </summary>
		public void N(long id, mZ data)
		{
			vrT self = this;
			self.LockEntries();
			try
			{
				vrs entry = null;
				for (int i = 0, last = entries.Count - 1; i <= last; i++)
				{
					if ((entries[i] as vrs).g())
					{
						entry = (entries[i] as vrs);
						break;
					}
				}

				if (entry != null)
				{
					entry.F(false);
					entry.j(id);
					// Null data on a reused entry releases its old data object and clears the
					// entry's reference to it.
					if (data == null)
					{
						if (entry.P() != null)
						{
							mZ oldData = entry.P();
							object obj = oldData;
							Di.L(ref obj);
							oldData = (mZ)obj;
							entry.c(null);
						}
					}
					else
					{
						if (entry.P() == null)
							entry.c(new mZ());
						entry.P().tG((Dy)data);
					}
				}
				else
				{
					// No reusable entry was found, so a new one is attached to this pool with
					// A(this), given its own mZ and appended at the end.
					entry = new vrs();
					entry.A(this);
					entry.F(false);
					entry.j(id);
					entry.c(new mZ());
					entry.P().tG((Dy)data);
					entries.Add((object)entry);
				}
			}
			finally
			{
				self.UnlockEntries();
			}
		}
		
		/// <summary>
		/// Searches linearly for the first entry whose M() equals id and returns its P(). The
		/// result is null for an unknown id and also for an entry that N last filled with null
		/// data.
		/// </summary>
		public mZ g(long id)
		{
			vrT self = this;
			self.LockEntries();
			try
			{
				vrs entry = null;
				for (int i = 0, last = entries.Count - 1; i <= last; i++)
					if ((entries[i] as vrs).M() == id)
					{
						entry = (entries[i] as vrs);
						break;
					}
				if (entry != null)
					return entry.P();
				else
					return null;
			}
			finally
			{
				self.UnlockEntries();
			}
		}
		
		/// <summary>
		/// Releases the first entry with this id. That entry always gets F(true), but it is taken
		/// out of the list only when the pool holds more than maxEntries. With the cap of 100: at
		/// 101 entries the match is removed, leaving 100; at 100 entries it stays in the list. An
		/// unknown id changes nothing.
		/// </summary>
		public void M(long id)
		{
			vrT self = this;
			self.LockEntries();
			try
			{
				int last = entries.Count - 1;
				int i = 0;
				while (i <= last)
				{
					if ((entries[i] as vrs).M() == id)
					{
						(entries[i] as vrs).F(true);
						if (entries.Count > this.maxEntries)
						{
							mZ entryData;
							object obj;
							// The entry's data, when present, goes through Di.L before the entry
							// itself. RemoveAt runs last, so index i still refers to that entry
							// during both calls.
							if ((entries[i] as vrs).P() != null)
							{
								entryData = (entries[i] as vrs).P();
								obj = entryData; Di.L(ref obj); entryData = (mZ)obj;
							}
							vrs removed = (entries[i] as vrs);
							obj = removed; Di.L(ref obj); removed = (vrs)obj;
							entries.RemoveAt(i);
						}
						break;
					}
					i++;
				}

			}
			finally
			{
				self.UnlockEntries();
			}
		}
		
		/// <summary>
		/// Passes each entry's data and then the entry to Di.L in list order, and clears the list
		/// afterwards. Reading the loop bound once is sound because nothing is removed before
		/// Clear.
		/// </summary>
		public void F()
		{
			vrT self = this;
			self.LockEntries();
			try
			{
				for (int i = 0, last = entries.Count - 1; i <= last; i++)
				{
					mZ entryData;
					object obj;
					if ((entries[i] as vrs).P() != null)
					{
						entryData = (entries[i] as vrs).P();
						obj = entryData; Di.L(ref obj); entryData = (mZ)obj;
					}
					vrs entry = (entries[i] as vrs);
					obj = entry; Di.L(ref obj); entry = (vrs)obj;
				}
				entries.Clear();
			}
			finally
			{
				self.UnlockEntries();
			}
		}
	}
	
	/// <summary>
	/// Holder of an owner, a long id, an mA certificate and a bool flag, each reached through the
	/// one-letter accessors below. The owner has only a setter, and the class has no logic of its
	/// own.
	/// </summary>
	internal sealed  class vrP
	{
		protected internal vrg owner;
		protected internal long id;
		protected internal mA certificate;
		protected internal bool flag;
		[System.Runtime.CompilerServices.SpecialName] public void w(vrg value) { this.owner = value; }
		[System.Runtime.CompilerServices.SpecialName] public long x()
		{
			return this.id;
		}
		
		[System.Runtime.CompilerServices.SpecialName] public void H(long value)
		{
			this.id = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName] public mA N()
		{
			return this.certificate;
		}
		
		[System.Runtime.CompilerServices.SpecialName] public void g(mA value)
		{
			this.certificate = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName] public bool K()
		{
			return this.flag;
		}
		
		[System.Runtime.CompilerServices.SpecialName] public void N(bool value)
		{
			this.flag = value;
		}
	}
	
	/// <summary>
	/// Component-facing side of the SAML IdP server. It keeps owned copies of certificates and
	/// certificate lists, starts and stops the server, and manages service providers, SSO links and
	/// users.
	/// </summary>
	public class vrW : fl
	{
		/// <summary>
		/// Factory for vrW. Its single Instance is what oB returns, and C builds a new vrW from
		/// owner and context.
		/// </summary>
		public class XU : fl.Ay
		{
			internal static readonly vrW.XU Instance;
			
			public XU() {}
            public override System.Type oR() { return typeof(vrW); }
			
			static XU()
			{
				Instance = new vrW.XU();
			}
			public override System.Object C(object owner, object context)
			{
				return new vrW(owner, context);
			}
			
			public override void on()
			{
				base.on();
			}
			
			public override void ov()
			{
				base.ov();
			}
		}

		/// <summary>
		/// Set only when the constructor's owner argument is a vrk. While it is null, every event
		/// handler skips the owner call.
		/// </summary>
		protected vrk owner;
		
		protected SBSAMLIdentityProvider.TElSimpleSAMLIdPServer server;
		
		protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;
		
		protected SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource authSource;
		
		protected SBXMLSAMLCommon.TElCustomArtifactStorage artifactStorage;
		
		/// <summary>
		/// serverCertList is the list vrW owns and copies into. serverCertListValue is what M()
		/// returns: either that same list, or null after y(null).
		/// </summary>
		protected lX serverCertList;
		
		protected lX serverCertListValue;
		
		/// <summary>
		/// Filled from serverCertList by Ia when the list is non-empty, and emptied again by IB.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage serverCertStorage;
		
		protected lX signingCertList;
		
		protected lX signingCertListValue;
		
		protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
		
		/// <summary>
		/// signingCert is the owned object that the setter r copies into. signingCertValue is what
		/// O() returns and becomes null after r(null). The encryption, metadata-signing and
		/// confirmation pairs below follow the same scheme.
		/// </summary>
		protected mA signingCert;
		
		protected mA signingCertValue;
		
		protected mA encryptionCert;
		
		protected mA encryptionCertValue;
		
		protected mA metaSigningCert;
		
		protected mA metaSigningCertValue;

		protected mA confirmationCert;
		
		protected mA confirmationCertValue;
		
		/// <summary>
		/// Set by HandleSslError to 0 for a local error and 1 for one reported by the remote side;
		/// In can also overwrite it.
		/// </summary>
		protected int errorOrigin;
		
		/// <summary>
		/// Set to 1 for a non-fatal SSL error and 2 for a fatal one; the constructor starts it at
		/// 1.
		/// </summary>
		protected int errorSeverity;
		
		protected string tempPath;
		
		/// <summary>
		/// Copied to server.SocketSettings.DualStack only when Ia starts the server, so a change
		/// made while running takes effect on the next start.
		/// </summary>
		protected bool dualStack;
		
		protected WE socketSettings;
		
		protected WP serverSettings;
		
		protected Zc extraSettings;
		
		/// <summary>
		/// Lets the owner decide on an incoming connection. accept is placed in the array from
		/// Di.xx, passed to FireAccept with the peer address and port, and read back with Di.xp.
		/// Without an owner, accept keeps the value the server passed in.
		/// </summary>
		protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
		{
			if (owner != null)
			{
				bool[] acceptRef = Di.xx(accept);
				owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = Di.xp(acceptRef);
			}
		}

		protected void HandleConnect(object sender, long threadId, SBSocket.TElSocket socket)
		{
			if (owner != null)
				owner.FireConnect(threadId, socket.RemoteIPAddress, socket.Port);
		}
		
		/// <summary>
		/// A disconnect whose sender is not a TElSimpleSAMLIdPServerSessionThread is reported with
		/// thread id -1.
		/// </summary>
		protected void HandleDisconnect(object sender)
		{
			if (owner != null)
			{
				long threadId;
				if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
					threadId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).ThreadId;
				else
					threadId = -1L;
				owner.FireDisconnect(threadId);
			}
		}
		
		/// <summary>
		/// Records severity and origin even when there is no owner, and before firing, so a handler
		/// can read them through IT() and Il(). The error text passed to FireError is empty.
		/// </summary>
		protected void HandleSslError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (fatal)
				errorSeverity = 2;
			else
				errorSeverity = 1;
			if (remote)
				errorOrigin = 1;
			else
				errorOrigin = 0;
			if (owner != null)
				owner.FireError(errorCode, "");
		}
		
		/// <summary>
		/// Serves both OnSessionCreate and OnSessionDestroy, and the session's Stage decides which
		/// event fires. A session being established fires SessionEstablished with its login, one
		/// being closed fires SessionClosed, and any other stage fires nothing.
		/// </summary>
		protected void HandleSession(object sender, SBXMLSAMLCommon.TElSAMLSession session)
		{
			SBSAMLIdentityProvider.TElSAMLIDPSession idpSession = (object)session as SBSAMLIdentityProvider.TElSAMLIDPSession;
			SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
			if (owner == null)
				return;
			if (idpSession.Stage == SBXMLSAMLCommon.__Global.stBeingEstablished)
				owner.FireSessionEstablished(thread.ThreadId, idpSession.Login);
			else
				if (idpSession.Stage == SBXMLSAMLCommon.__Global.stBeingClosed)
					owner.FireSessionClosed(thread.ThreadId);
		}
		
		/// <summary>
		/// Pushes each owned certificate's at_ into the server. It tests the owned mA objects
		/// rather than the ...Value fields, and the setters never null those objects, so after
		/// r(null) the server still receives signingCert.at_.
		/// </summary>
		protected void ApplyCertificates()
		{
			if (signingCert != null)
				server.SigningCertificate = signingCert.at_;
			if (encryptionCert != null)
				server.EncryptionCertificate = encryptionCert.at_;
			if (metaSigningCert != null)
				server.MetaSigningCertificate = metaSigningCert.at_;
			if (confirmationCert != null)
				server.ConfirmationCertificate = confirmationCert.at_;
		}

		public bool I()
		{
			return server.Active;
		}
		
		public string K()
		{
			return server.Host;
		}
		
        public void I(string value)
		{
			server.Host = value;
		}
		
		public string S()
		{
			return server.URL;
		}
		
        public void K(string value)
		{
			server.URL = value;
		}
		
		public int y()
		{
			return server.Port;
		}
		
        public void S(int value)
		{
			server.Port = value;
		}
		
		public lX M()
		{
			return serverCertListValue;
		}
		
        /// <summary>
        /// Passing the current value or the owned list itself does nothing. Any other list is
        /// passed to tW on the owned list, which then becomes the returned value. null clears the
        /// owned list and makes M() return null.
        /// </summary>
        public void y(lX value)
		{
			if ((value != serverCertListValue) && (value != this.serverCertList))
				if (value != null)
				{
					this.serverCertList.tW((DQ)value);
					serverCertListValue = this.serverCertList;
				}
				else {
					this.serverCertList.Clear();
					serverCertListValue = null;
				}
		}
		
		public lX r()
		{
			return signingCertListValue;
		}
		
        public void M(lX value)
		{
			if ((value != signingCertListValue) && (value != signingCertList))
				if (value != null)
				{
					signingCertList.tW((DQ)value);
					signingCertListValue = signingCertList;
				}
				else
				{
					signingCertList.Clear();
					signingCertListValue = null;
				}
		}
		
		public mA O()
		{
			return signingCertValue;
		}
		
        /// <summary>
        /// A new signing certificate is passed to tG on the owned signingCert. null invalidates the
        /// owned certificate's at_ and makes O() return null, while the owned object itself stays.
        /// </summary>
        public void r(mA value)
		{
			if (value != signingCertValue)
				if (value != null)
				{
					signingCert.tG((Dy)value);
					signingCertValue = signingCert;
				}
				else
				{
					if (signingCert.at_ != null)
						signingCert.at_.Invalidate();
					signingCertValue = null;
				}
		}
		
		public mA w()
		{
			return encryptionCertValue;
		}
		
        /// <summary>
        /// Same scheme as r, applied to the encryption certificate and read back through w().
        /// </summary>
        public void O(mA value)
		{
			if (value != encryptionCertValue)
				if (value != null)
				{
					encryptionCert.tG((Dy)value);
					encryptionCertValue = encryptionCert;
				}
				else
				{
					if (encryptionCert.at_ != null)
						encryptionCert.at_.Invalidate();
					encryptionCertValue = null;
				}
		}
		
		public mA T()
		{
			return metaSigningCertValue;
		}
		
        public void w(mA value)
		{
			if (value != metaSigningCertValue)
				if (value != null)
				{
					metaSigningCert.tG((Dy)value);
					metaSigningCertValue = metaSigningCert;
				}
				else
				{
					if (metaSigningCert.at_ != null)
						metaSigningCert.at_.Invalidate();
					metaSigningCertValue = null;
				}
		}
		
		public string P()
		{
			return server.MetadataURL;
		}
		
        public void T(string value)
		{
			server.MetadataURL = value;
		}
		
		public bool H()
		{
			return server.SignMetadata;
		}
		
        public void P(bool value)
		{
			server.SignMetadata = value;
		}
		
		public bool q()
		{
			return server.UseTLS;
		}
		
        public void H(bool value)
		{
			server.UseTLS = value;
		}
		
		public string V()
		{
			return server.SingleSignOnService;
		}
		
        public void q(string value)
		{
			server.SingleSignOnService = value;
		}
		
		public string E()
		{
			return server.SingleLogoutService;
		}
		
        public void V(string value)
		{
			server.SingleLogoutService = value;
		}
		
		public string j()
		{
			return server.ArtifactResolutionService;
		}
		
        public void E(string value)
		{
			server.ArtifactResolutionService = value;
		}
		
		public string x()
		{
			return server.AttributeQueryService;
		}
		
        public void j(string value)
		{
			server.AttributeQueryService = value;
		}
		
		public bool c()
		{
			return server.SignResponse;
		}
		
        public void x(bool value)
		{
			server.SignResponse = value;
		}
		
		public bool IU()
		{
			return server.SignAssertions;
		}
		
        public void c(bool value)
		{
			server.SignAssertions = value;
		}
		
		public bool II()
		{
			return server.EncryptAssertions;
		}
		
        public void IU(bool value)
		{
			server.EncryptAssertions = value;
		}
		
		public bool IK()
		{
			return server.AllowIDPSSO;
		}
		
        public void II(bool value)
		{
			server.AllowIDPSSO = value;
		}
		
		/// <summary>
		/// Binding sets reach the server as strings through vrf.g and vrf.T. The preferred-binding
		/// accessors below convert to and from int with vrf.w and vrf.j.
		/// </summary>
		public string IS()
		{
			return vrf.g(server.SingleLogoutServiceBindings);
		}

        public void IK(string value)
		{
			server.SingleLogoutServiceBindings = vrf.T(value);
		}
		
		public string Iy()
		{
			return vrf.g(server.SingleSignOnServiceBindings);
		}

        public void IS(string value)
		{
			server.SingleSignOnServiceBindings = vrf.T(value);
		}
		
		public int IM()
		{
			return vrf.w(server.PreferredSingleSignOnResponseBinding);
		}
		
        public void Iy(int value)
		{
			server.PreferredSingleSignOnResponseBinding = vrf.j(value);
		}
		
		public int Ir()
		{
			return vrf.w(server.PreferredSingleLogoutResponseBinding);
		}
		
        public void IM(int value)
		{
			server.PreferredSingleLogoutResponseBinding = vrf.j(value);
		}
		
		public string IO()
		{
			return server.IDPSSOPage;
		}
		
        public void Ir(string value)
		{
			server.IDPSSOPage = value;
		}
		
		public string IG()
		{
			return server.AuthFormTemplate;
		}
		
        public void IO(string value)
		{
			server.AuthFormTemplate = value;
		}
		
		public int Iw()
		{
			return server.LoginAttemptsLimit;
		}
		
        public void IG(int value)
		{
			server.LoginAttemptsLimit = value;
		}
		
		public string In()
		{
			return server.IDPSSOPageContent;
		}
		
        public void Iw(string value)
		{
			server.IDPSSOPageContent = value;
		}
		
		/// <summary>
		/// Not tied to the server: these return or overwrite the values last stored by
		/// HandleSslError.
		/// </summary>
		public int Il()
		{
			return errorOrigin;
		}
		
        public void In(int value)
		{
			errorOrigin = value;
		}
		
		public int IT()
		{
			return errorSeverity;
		}
		
        public void Il(int value)
		{
			errorSeverity = value;
		}
		
		public WE IP()
		{
			return this.socketSettings;
		}
		
		public Wf IH()
		{
			return serverSettings;
		}
		
		public Zc If()
		{
			return extraSettings;
		}
		
		public bool Iq()
		{
			return this.dualStack;
		}
		
        public void IT(bool value)
		{
			this.dualStack = value;
		}
		
		/// <summary>
		/// Reads an extra setting by name, comparing it with StringEquals against each listed key
		/// in turn. Numeric settings are widened to long before oi formats them, TempPath comes
		/// from the local field, and DualStack goes through hk_ to dualStack. Any other name is
		/// passed to base.td.
		/// </summary>
		protected override string td(string name)
		{
			vrW self = this;
			if (SBStrUtils.__Global.StringEquals(name, "AssertionsOneTimeUse", true))
				return self.oB().oi(self.server.AssertionsOneTimeUse);
			else
				if (SBStrUtils.__Global.StringEquals(name, "ServerName", true))
					return self.oB().oi(self.server.ServerName);
				else
					if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true))
						return self.oB().oi((long)self.server.MaxIssueInstantTimeDiff);
					else
						if (SBStrUtils.__Global.StringEquals(name, "AssertionsTTL", true))
							return self.oB().oi((long)self.server.AssertionsTTL);
						else
							if (SBStrUtils.__Global.StringEquals(name, "DefaultPassiveAuthnContextClassRef", true))
								return self.oB().oi(self.server.DefaultPassiveAuthnContextClassRef);
							else
								if (SBStrUtils.__Global.StringEquals(name, "SubjectConfirmationMethod", true))
									return self.oB().oi(self.server.SubjectConfirmationMethod);
								else
									if (SBStrUtils.__Global.StringEquals(name, "DefaultNameIDPolicyFormat", true))
										return self.oB().oi(self.server.DefaultNameIDPolicyFormat);
									else
										if (SBStrUtils.__Global.StringEquals(name, "NotBeforeTimeout", true))
											return self.oB().oi((long)self.server.NotBeforeTimeout);
										else
											if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true))
												return self.oB().oi((long)self.server.PortRangeFrom);
											else
												if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true))
													return self.oB().oi((long)self.server.PortRangeTo);
												else
													if (SBStrUtils.__Global.StringEquals(name, "BoundPort", true))
														return self.oB().oi((long)self.server.BoundPort);
													else
														if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true))
															return self.oB().oi((long)self.server.SessionTTL);
														else
															if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true))
																return self.oB().oi((long)self.server.SessionTimeout);
															else
																if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true))
																	return self.oB().oi((long)self.server.HandshakeTimeout);
																else
																	if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
																		return self.oB().oi(self.tempPath);
																	else
																		if (SBStrUtils.__Global.StringEquals(name, "DualStack", true))
																			return self.oB().oi(self.hk_);
																		else
																			return base.td(name);
		}
		
		/// <summary>
		/// Writes a setting by name, mirroring td. Numeric text is handed to tY together with the
		/// current server value, and the result is narrowed back to int. BoundPort has no branch
		/// here, so setting it falls through to base.s like any unknown name.
		/// </summary>
		protected override void s(string name, string value)
		{
			vrW self = this;
			if (SBStrUtils.__Global.StringEquals(name, "AssertionsOneTimeUse", true))
				self.server.AssertionsOneTimeUse = (self.oB().b(value, self.server.AssertionsOneTimeUse));
			else
				if (SBStrUtils.__Global.StringEquals(name, "ServerName", true))
					self.server.ServerName = self.oB().A(value);
				else
					if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true))
						self.server.MaxIssueInstantTimeDiff = (int)(self.oB().tY(value, self.server.MaxIssueInstantTimeDiff));
					else
						if (SBStrUtils.__Global.StringEquals(name, "AssertionsTTL", true))
							self.server.AssertionsTTL = (int)(self.oB().tY(value, self.server.AssertionsTTL));
						else
							if (SBStrUtils.__Global.StringEquals(name, "DefaultPassiveAuthnContextClassRef", true))
								self.server.DefaultPassiveAuthnContextClassRef = (self.oB().A(value));
							else
								if (SBStrUtils.__Global.StringEquals(name, "SubjectConfirmationMethod", true))
									self.server.SubjectConfirmationMethod = (self.oB().A(value));
								else
									if (SBStrUtils.__Global.StringEquals(name, "DefaultNameIDPolicyFormat", true))
										self.server.DefaultNameIDPolicyFormat = (self.oB().A(value));
									else
										if (SBStrUtils.__Global.StringEquals(name, "NotBeforeTimeout", true))
											self.server.NotBeforeTimeout = (int)(self.oB().tY(value, self.server.NotBeforeTimeout));
										else
											if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true))
												self.server.PortRangeFrom = (int)(self.oB().tY(value, self.server.PortRangeFrom));
											else
												if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true))
													self.server.PortRangeTo = (int)(self.oB().tY(value, self.server.PortRangeTo));
												else
													if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true))
														self.server.SessionTTL = (int)(self.oB().tY(value, self.server.SessionTTL));
													else
														if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true))
															self.server.SessionTimeout = (int)(self.oB().tY(value, self.server.SessionTimeout));
														else
															if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true))
																self.server.HandshakeTimeout = (int)(self.oB().tY(value, self.server.HandshakeTimeout));
															else
																if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
																	self.tempPath = (self.oB().A(value));
																else
																	if (SBStrUtils.__Global.StringEquals(name, "DualStack", true))
																		self.hk_ = (self.oB().b(value, self.hk_));
																	else
																		base.s(name, value);
		}
		
		/// <summary>
		/// SBXMLSAMLCore is initialized before any SAML object is made. Every owned certificate,
		/// list and storage is created here with its ...Value field pointing at it, so the getters
		/// return non-null objects until a setter receives null. The server is then wired to the
		/// in-memory session manager, password auth source and artifact storage, and both session
		/// events are routed to HandleSession.
		/// </summary>
		public vrW(object owner, object context) : base(owner, context)
		{
			if (owner is vrk)
				this.owner = (vrk)owner;
			SBXMLSAMLCore.__Global.Initialize();
			this.tempPath = "";
			this.dualStack = false;
			errorSeverity = 1;
			sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
			authSource = new SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource();
			artifactStorage = new SBXMLSAMLCommon.TElMemoryArtifactStorage();
			this.serverCertList = new lX();
			serverCertListValue = this.serverCertList;
			serverCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
			signingCertList = new lX();
			signingCertListValue = signingCertList;
			signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
			signingCert = new mA();
			signingCertValue = signingCert;
			encryptionCert = new mA();
			encryptionCertValue = encryptionCert;
			metaSigningCert = new mA();
			metaSigningCertValue = metaSigningCert;
			confirmationCert = new mA();
			confirmationCertValue = confirmationCert;
			server = new SBSAMLIdentityProvider.TElSimpleSAMLIdPServer();
			server.SessionManager = sessionManager;
			server.AuthSource = authSource;
			server.ArtifactStorage = artifactStorage;
			server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(HandleAccept);
			server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(HandleConnect);
			server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(this.HandleDisconnect);
			server.OnSSLError += new SBUtils.TSBErrorEvent(this.HandleSslError);
			server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(this.HandleSession);
			server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(this.HandleSession);
			this.socketSettings = new WE();
			serverSettings = new WP();
			extraSettings = new Zc();
			AZ.D().x();
		}
		
		/// <summary>
		/// Passes the server first, then the stores, certificate storages and lists, certificates,
		/// auth source and settings objects through Di.L, writing back each result. base.oh is
		/// called last.
		/// </summary>
		public override void oh()
		{
		    object obj = server;
			Di.L(ref obj); server = (SBSAMLIdentityProvider.TElSimpleSAMLIdPServer)obj;
			obj = sessionManager;
			Di.L(ref obj); sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager)obj;
			obj = artifactStorage;
			Di.L(ref obj); artifactStorage = (SBXMLSAMLCommon.TElCustomArtifactStorage)obj;
			obj = serverCertStorage;
			Di.L(ref obj); serverCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = this.serverCertList;
			Di.L(ref obj); this.serverCertList = (lX)obj;
			obj = signingCertStorage;
			Di.L(ref obj); signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = signingCertList;
			Di.L(ref obj); signingCertList = (lX)obj;
			obj = signingCert;
			Di.L(ref obj); signingCert = (mA)obj;
			obj = encryptionCert;
			Di.L(ref obj); encryptionCert = (mA)obj;
			obj = metaSigningCert;
			Di.L(ref obj); metaSigningCert = (mA)obj;
			obj = confirmationCert;
			Di.L(ref obj); confirmationCert = (mA)obj;
			obj = authSource;
			Di.L(ref obj); authSource = (SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource)obj;
			obj = this.socketSettings;
			Di.L(ref obj); this.socketSettings = (WE)obj;
			obj = serverSettings;
			Di.L(ref obj); serverSettings = (WP)obj;
			obj = extraSettings;
			Di.L(ref obj); extraSettings = (Zc)obj;
			base.oh();
		}
		
		/// <summary>
		/// Saves IdP metadata to a file after ApplyCertificates, so the file reflects the
		/// certificates set on this object. A failure is handed to fQ.S with a fixed message.
		/// </summary>
		public void IP(string fileName)
		{
			vrW self = this;
			try
			{
				self.ApplyCertificates();
				self.server.SaveMetadata(fileName);
			}
			catch (System.Exception ex)
			{
				fQ.S(ex, "Failed to save the SAMP SP metadata to a file");
			}
		}
		
		/// <summary>
		/// Loads a service provider's metadata from a file, registers it and returns what
		/// AddServiceProvider gives. If loading or registering throws, the new info object goes
		/// through Di.L and the exception is rethrown unchanged. On success the object is left with
		/// the server.
		/// </summary>
		public int IH(string fileName)
		{
			SBSAMLIdentityProvider.TElSAMLServiceProviderInfo info = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
			object obj;
			try
			{
				info.LoadMetadata(fileName);
				return server.AddServiceProvider(info);
			}
			catch (System.Exception)
			{
				obj = info; Di.L(ref obj); info = (SBSAMLIdentityProvider.TElSAMLServiceProviderInfo)obj;
				throw;
			}
		}
		
		/// <summary>
		/// Stream form of the file-based IP with the same certificate step and error handling; the
		/// empty finally does nothing.
		/// </summary>
		public void If(System.IO.Stream stream)
		{
			vrW self = this;
			try
			{
				self.ApplyCertificates();
				self.server.SaveMetadata(stream);
			}
			catch (System.Exception ex)
			{
				fQ.S(ex, "Failed to save the SAMP SP metadata to a file");
			}
			finally
			{
			}
		}
		
		public void Iq(int index)
		{
			server.RemoveServiceProvider(index);
		}
		
		/// <summary>
		/// Registers an IdP-initiated SSO link for the service provider at spIndex and returns
		/// AddIdPSSOLink's result. On failure the link goes through Di.L and the exception is
		/// rethrown.
		/// </summary>
		public int r(int spIndex, string url, string relayState)
		{
			SBSAMLIdentityProvider.TElSAMLIdPSSOLink link = new SBSAMLIdentityProvider.TElSAMLIdPSSOLink();
			object obj;
			try
			{
				link.URL = url;
				link.RelayState = relayState;
				link.SPIndex = spIndex;
				return server.AddIdPSSOLink(link);
			}
			catch (System.Exception)
			{
				obj = link; Di.L(ref obj); link = (SBSAMLIdentityProvider.TElSAMLIdPSSOLink)obj;
				throw;
			}
		}
		
		public void IV(int index)
		{
			server.RemoveIdPSSOLink(index);
		}
		
		/// <summary>
		/// Adds a user with an empty email, so Q skips the identifier step.
		/// </summary>
		public void E(string login, string password)
		{
			vrW self = this;
			self.Q(login, "", password);
		}
		
		/// <summary>
		/// Adds the login and password to the auth source. Only a non-null, non-empty email is also
		/// set as the login's identifier under the SAML 2.0 email NameID format. For example,
		/// Q("a", "", "p") adds the user but sets no identifier.
		/// </summary>
		public void Q(string login, string email, string password)
		{
			authSource.Add(login, password);
			string emailValue = email;
			int length;
			if (emailValue != null)
				length = emailValue.Length;
			else
				length = 0;
			if (length > 0)
				authSource.SetIdentifier(login, "urn:oasis:names:tc:SAML:2.0:nameid-format:email", email);
		}
		
		public void Ia(string login)
		{
			authSource.Remove(login);
		}
		
		public void IV()
		{
			authSource.Clear();
		}
		
		/// <summary>
		/// Starts the server, with Di.w called first when it is already active. Settings are
		/// applied in order: serverSettings, IPv6 use from socketSettings, then dual stack. Each
		/// certificate list is copied into its memory storage and attached only when E() is above
		/// 0, and ApplyCertificates runs last. O receives the server just before Active is set, and
		/// a start failure goes to fQ.S.
		/// </summary>
		public void Ia()
		{
			vrW self = this;
			if (self.server.Active)
				Di.w(1048579, "The server is already in active state");
			self.serverSettings.U(self.server);
			self.server.UseIPv6 = this.socketSettings.JJ();
			self.server.SocketSettings.DualStack = this.dualStack;
			if ((self.serverCertList != null) && (self.serverCertList.E() > 0))
			{
				lm.m(self.serverCertList, self.serverCertStorage, true);
				self.server.CertStorage = self.serverCertStorage;
			}

			if ((self.signingCertList != null) && (self.signingCertList.E() > 0))
			{
				lm.m(self.signingCertList, self.signingCertStorage, true);
				self.server.SigningCertStorage = self.signingCertStorage;
			}
			self.ApplyCertificates();
			try
			{
				self.O(0, "SAMLIdPServer.BeforeStartServer.SAMLIdPServer", self.server);
				self.server.Active = true;
			}
			catch (System.Exception ex)
			{
				fQ.S(ex, "Failed to start the server");
			}
		}
		
		/// <summary>
		/// Stops the server if it is running, handing a stop failure to fQ.S. Both memory
		/// certificate storages are cleared in finally whether or not the server was active or
		/// stopping failed, and Ia refills them from the lists on the next start.
		/// </summary>
		public void IB()
		{
			vrW self = this;
			try
			{
				if (self.server.Active)
				{
					try
					{
						self.server.Active = false;
					}
					catch (System.Exception ex)
					{
						fQ.S(ex, "Failed to stop the server");
					}
				}
			}
			finally
			{
				self.serverCertStorage.Clear();
				self.signingCertStorage.Clear();
			}
		}
		
		/// <summary>
		/// Named-setting alias for dualStack used by td and s, going through Iq and IT.
		/// </summary>
		[Dv] protected bool hk_
		{
			get
			{
				vrW self = this;
				return self.Iq();
			}
			
			set
			{
				vrW self = this;
				self.IT(value);
			}
		}

		/// <summary>
		/// Returns the shared XU instance, whose oi, A, b and tY methods td and s use for
		/// conversions.
		/// </summary>
		public override Dr.Az oB()
		{
			return vrW.XU.Instance;
		}
	}
	
	/// <summary>
	/// Thread that runs one TElPublicKeyCrypto operation chosen by operation. The caller sets the
	/// streams and counts through the one-letter setters, then reads H(), D() and P() once the
	/// thread reports back to crypto.
	/// </summary>
	internal sealed  class vrA : SBThreading.TElThread
	{
		internal bool succeeded;
		internal SBPublicKeyCrypto.TElPublicKeyCrypto crypto;
		internal SBPublicKeyCrypto.TSBPublicKeyOperation operation;
		internal System.IO.Stream inputStream;
		internal System.IO.Stream outputStream;
		internal System.IO.Stream signatureStream;
		internal int count;
		internal int signatureCount;
		internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult;
		internal bool useStreams;
		internal string errorMessage;
		/// <summary>
		/// Progress callback that asks for cancellation once the thread has been told to terminate.
		/// </summary>
		internal void HandleProgress(long total, long processed, object data, ref bool cancel)
		{
			vrA self = this; cancel = self.Terminated;
		}
		
		/// <summary>
		/// Clears the result state, then runs the operation chosen by operation, with or without
		/// streams as useStreams says. The verify operations store their result for P(). succeeded
		/// turns true only after the call returns, and an operation matching none of the branches
		/// runs nothing yet still counts as succeeded.
		/// </summary>
		protected override void Execute()
		{
			this.succeeded = false;
			errorMessage = "";
			try
			{
				// The detached-verify stream form reads the signature from signatureStream with
				// signatureCount and takes no output stream. Every other stream form uses
				// inputStream, outputStream and count.
				if (!useStreams)
				{
					if (this.operation == SBPublicKeyCrypto.__Global.cboEncrypt)
						crypto.InternalEncrypt();
					else
						if (this.operation == SBPublicKeyCrypto.__Global.cboDecrypt)
							crypto.InternalDecrypt();
						else
							if (this.operation == SBPublicKeyCrypto.__Global.cboSign)
								crypto.InternalSign();
							else
								if (this.operation == SBPublicKeyCrypto.__Global.cboSignDetached)
									crypto.InternalSignDetached();
								else
									if (this.operation == SBPublicKeyCrypto.__Global.cboVerify)
										verificationResult = crypto.InternalVerify();
									else
										if (this.operation == SBPublicKeyCrypto.__Global.cboVerifyDetached)
											verificationResult = crypto.InternalVerifyDetached();
				}
				else
					if (this.operation == SBPublicKeyCrypto.__Global.cboEncrypt)
						crypto.InternalEncrypt(this.inputStream, this.outputStream, count);
					else
						if (this.operation == SBPublicKeyCrypto.__Global.cboDecrypt)
							crypto.InternalDecrypt(this.inputStream, this.outputStream, count);
						else
							if (this.operation == SBPublicKeyCrypto.__Global.cboSign)
								crypto.InternalSign(this.inputStream, this.outputStream, count);
							else
								if (this.operation == SBPublicKeyCrypto.__Global.cboSignDetached)
									crypto.InternalSignDetached(this.inputStream, this.outputStream, count);
								else
									if (this.operation == SBPublicKeyCrypto.__Global.cboVerify)
										verificationResult = crypto.InternalVerify(this.inputStream, this.outputStream, count);
									else
										if (this.operation == SBPublicKeyCrypto.__Global.cboVerifyDetached)
											verificationResult = crypto.InternalVerifyDetached(this.inputStream, signatureStream, count, this.signatureCount);
				this.succeeded = true;
			}
			catch (System.Exception ex)
			{
				// DefaultExceptionHandler decides whether to rethrow, and when it does,
				// OnThreadTerminate is skipped. Otherwise the message is kept for D() and the
				// thread still reports to crypto.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) 
					throw;
				errorMessage = ex.Message;
			}
			crypto.OnThreadTerminate(this);
		}
		
		public vrA(bool createSuspended) : base(createSuspended)
		{
			crypto = null;
			this.inputStream = null;
			this.outputStream = null;
			signatureStream = null;
			useStreams = false;
			this.succeeded = false;
			errorMessage = "";
		}
		
		/// <summary>
		/// Goes through this(true), so the thread is created suspended and can be configured before
		/// it starts.
		/// </summary>
		public vrA(SBPublicKeyCrypto.TElPublicKeyCrypto publicKeyCrypto) : this(true)
		{
			crypto = publicKeyCrypto;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void r(System.IO.Stream value)
		{
			this.inputStream = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void U(System.IO.Stream value)
		{
			this.outputStream = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void M(System.IO.Stream value)
		{
			signatureStream = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void q(int value)
		{
			count = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void A(int value)
		{
			this.signatureCount = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void F(SBPublicKeyCrypto.TSBPublicKeyOperation value)
		{
			this.operation = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public SBPublicKeyCrypto.TSBPublicKeyVerificationResult P()
		{
			return verificationResult;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void S(bool value)
		{
			useStreams = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string D()
		{
			return errorMessage;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool H()
		{
			return this.succeeded;
		}

		public override MetaClass GetMetaClass()
		{
			return vrA.XQ.Instance;
		}
	    
		public sealed  class XQ : SBThreading.TElThread.MetaClass
		{
			internal static readonly vrA.XQ Instance;
			
			public XQ() {}

			public override System.Type get_ActualType()
			{
				return typeof(vrA);
			}
			
			static XQ()
			{
				Instance = new vrA.XQ();
			}
			
			public override System.Object @new(bool createSuspended)
			{
				return new vrA(createSuspended);
			}
		}
	}
	
	/// <summary>
	/// Exception type derived from ESecureBlackboxError that only passes its message to the base.
	/// </summary>
	internal sealed  class vrZ : SBBaseClasses.ESecureBlackboxError
	{
		public vrZ(string message) : base(message) {}
	}
}
