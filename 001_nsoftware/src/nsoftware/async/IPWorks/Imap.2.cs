/*
 * Exposes IMAP message data, connection settings and mailbox commands on the Imap component, with
 * each member forwarding to the inner obj instance. Every property getter and setter here calls
 * one obj method and rethrows any Xal as an IPWorksImapException, so callers catch a single
 * exception type. The async commands move the blocking obj call onto the thread pool with Task.Run
 * and link the caller's CancellationToken to Interrupt for the length of that call. Each
 * token-less overload passes CancellationToken.None, which never fires. The designer attributes
 * decide which properties appear in the property grid and which get written into generated
 * initialization code.
 */
namespace nsoftware.async.IPWorks {
	using nsoftware.IPWorks;
	using System;
	using System.ComponentModel;
	using norviNor;
	using System.Runtime.InteropServices;
	using System.Threading;
	using System.Threading.Tasks;

	public partial class Imap : System.ComponentModel.Component, norviNor.XXu, norviNor.XVs {
		#pragma warning disable 0067

		/// <summary>
		/// Read-only message field: ReadOnly and Browsable(false) keep it out of the designer grid,
		/// and Hidden stops the designer from writing it into generated code. DefaultValue("") is
		/// only designer metadata and does not initialize anything.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes the unique message identifier of the message being replied to.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string MessageInReplyTo { 
			get {
				// The original Xal is passed to the IPWorksImapException constructor. Exceptions
				// of any other type are not caught and reach the caller unchanged.
				try {
					return this.obj.WS();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		[DefaultValue("")]
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes the globally unique identifier of the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string MessageNetId { 
			get {
				try {
					return this.obj.WO();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Each read builds a new MessagePartList around the result of hz(), so two reads give two
		/// different list objects; compare contents rather than references.
		/// </summary>
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes a collection of message parts collected by FetchMessageInfo .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public MessagePartList MessageParts { 
			get {
				try {
					return new MessagePartList(this.obj.hz(), true);
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Like MessageParts, each read returns a newly constructed MessageRecipientList, so
		/// holding one instance does not tie the caller to later reads.
		/// </summary>
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes a collection of recipients for the current message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public MessageRecipientList MessageRecipients { 
			get {
				try {
					return new MessageRecipientList(this.obj.hB(), true);
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		[DefaultValue("")]
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes the email addresses to which replies to the message should be sent.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string MessageReplyTo { 
			get {
				try {
					return this.obj.WC();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		[DefaultValue("")]
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes the address of the sender of the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string MessageSender { 
			get {
				try {
					return this.obj.WV();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Read-write and Browsable(true), so a value set in the designer is written into generated
		/// code. The setter makes no format check; the string goes straight to gx.
		/// </summary>
		[DefaultValue("")]
		[Category("IMAP")]
		[Description("This property includes the set of messages to operate on.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string MessageSet { 
			get {
				try {
					return this.obj.Wu();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.gx( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// The DefaultValue is written as 0L so its boxed type matches the long property; with an
		/// int 0 the designer's equality test against the property value would not match.
		/// </summary>
		[DefaultValue(0L)]
		[Category("IMAP")]
		[Description("This property includes the size of the selected message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		public long MessageSize { 
			get {
				try {
					return this.obj.WT();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		[DefaultValue("")]
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes the subject of the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string MessageSubject { 
			get {
				try {
					return this.obj.Wk();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Unlike most message fields this one has a setter, but Hidden visibility means it can
		/// only be set in code at runtime, never persisted by the designer.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes the body of the retrieved message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageText { 
			get {
				try {
					return this.obj.WI();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.gd( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Plain boolean pass-through; whatever is stored is read back through WD(), with nothing
		/// cached in this class.
		/// </summary>
		[DefaultValue(false)]
		[Category("IMAP")]
		[Description("This property indicates whether or not the component should overwrite files during transfer.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public bool Overwrite { 
			get {
				try {
					return this.obj.WD();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.gs( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Visible serialization means a value entered in the designer is emitted into the
		/// generated initialization code whenever it differs from the empty default.
		/// </summary>
		[DefaultValue("")]
		[Category("IMAP")]
		[Description("This property includes the password to be used to authenticate to the MailServer .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string Password { 
			get {
				try {
					return this.obj.WM();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.gM( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Read-write but hidden from the grid and from designer serialization, so it only takes
		/// effect when set in code.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(false)]
		[Category("IMAP")]
		[Description("When set to True, the message Seen flag is not changed during reading.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool PeekMode { 
			get {
				try {
					return this.obj.hM();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.U( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// DefaultValue(0) is an int to match this int property, in contrast to the 0L used for the
		/// long properties.
		/// </summary>
		[DefaultValue(0)]
		[Category("IMAP")]
		[Description("This property includes the number of new messages in the Mailbox .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		public int RecentMessageCount { 
			get {
				try {
					return this.obj.Wa();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// The string is forwarded as given to gJ and returned from WR(); this class does no
		/// parsing of it.
		/// </summary>
		[DefaultValue("")]
		[Category("IMAP")]
		[Description("This property sorts criteria to use for message retrieval operations.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string SortCriteria { 
			get {
				try {
					return this.obj.WR();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.gJ( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// The Editor attribute names a designer type editor by assembly-qualified string, loaded
		/// only at design time. Content visibility makes the designer serialize the certificate's
		/// own members instead of a reference.
		/// </summary>
		[Category("IMAP")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Browsable(true) ]
		public Certificate SSLAcceptServerCert { 
			get {
				try {
					// A null from fb() maps to null; otherwise every read wraps the result in a
					// new Certificate.
					Qr o = this.obj.fb();
					return (o == null) ? null : new Certificate(o);
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					// Unwrap hands the inner object to Tg, and assigning null passes null so the
					// setting can be cleared.
					this.obj.Tg( value == null ? null : value.Unwrap() );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// With no DefaultValue on a certificate property, the designer calls this method to decide
		/// whether to serialize it. It returns true whenever a certificate is set, and because it
		/// reads the property, an Xal raised there surfaces as IPWorksImapException during
		/// serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return (SSLAcceptServerCert != null);
		}

		[Category("IMAP")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Browsable(true) ]
		public Certificate SSLCert { 
			get {
				try {
					Qr o = this.obj.fi();
					return (o == null) ? null : new Certificate(o);
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			// The setter casts obj to nh before calling Ti, while the getter calls fi on obj
			// directly; the catch below only handles Xal, so an InvalidCastException from the cast
			// would not be rewrapped.
			set {
				try {
					((nh)this.obj).Ti( value == null ? null : value.Unwrap() );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Same rule as for SSLAcceptServerCert: the certificate is serialized only when the getter
		/// returns non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return (SSLCert != null);
		}

		/// <summary>
		/// Hidden and not browsable, so the flag is only changed from code; the designer neither
		/// shows nor persists it.
		/// </summary>
		[DefaultValue(false)]
		[Category("IMAP")]
		[Description("Whether TLS/SSL is enabled.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SSLEnabled { 
			get {
				try {
					return this.obj.bj();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.gU( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// The getter casts the int from fH() straight to the enum, so a number with no named
		/// member still comes back as that enum value without an error.
		/// </summary>
		[DefaultValue(ImapSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[Category("IMAP")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ImapSSLProviders SSLProvider { 
			get {
				try {
					return (ImapSSLProviders) this.obj.fH();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				// The enum is cast back to int and passed through the nh cast, following the same
				// pattern as the SSLCert setter.
				try {
					((nh)this.obj).TT( (int) value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Read-only; null when fT() returns null, otherwise a new Certificate wrapper on each
		/// read.
		/// </summary>
		[Category("IMAP")]
		[Description("The server certificate for the last established connection.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLServerCert { 
			get {
				try {
					Qr o = this.obj.fT();
					return (o == null) ? null : new Certificate(o);
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Always false, so the designer never writes this read-only runtime value into generated
		/// code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>
		/// The enum is stored as an int on obj, with the same cast in both directions as
		/// SSLProvider.
		/// </summary>
		[DefaultValue(ImapSSLStartModes.sslNone)]
		[ Browsable(true) ]
		[Category("IMAP")]
		[Description("Determines how the component starts the SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ImapSSLStartModes SSLStartMode { 
			get {
				try {
					return (ImapSSLStartModes) this.obj.bm();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.gK( (int) value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// A long offset with a matching 0L default, hidden from the grid, so it is set only in
		/// code before a transfer.
		/// </summary>
		[DefaultValue(0L)]
		[Category("IMAP")]
		[Description("This property includes the byte index of the position where the transfer should start.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public long StartByte { 
			get {
				try {
					return this.obj.ha();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.N( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// The default of 60 is designer metadata only; the unit and any range checks are decided
		/// inside er and eL, not here.
		/// </summary>
		[DefaultValue(60)]
		[Category("IMAP")]
		[Description("A timeout for the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ Browsable(true) ]
		public int Timeout { 
			get {
				try {
					return this.obj.eL();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.er( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Hidden boolean; the value lives on obj and is read back from Wj() each time, so it is
		/// only as current as the inner object.
		/// </summary>
		[DefaultValue(false)]
		[Category("IMAP")]
		[Description("If True, this property indicates whether permanent message identifiers are used instead of the default temporary identifiers.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool UIDMode { 
			get {
				try {
					return this.obj.Wj();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.gy( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Read-only string filled in on the inner object; this wrapper only fetches and rewraps
		/// errors.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes the UIDValidity parameter sent from the server in response to SelectMailbox command.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string UIDValidity { 
			get {
				try {
					return this.obj.WG();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}

		/// <summary>
		/// Visible and serialized like Password, with the value forwarded unchanged to gp.
		/// </summary>
		[DefaultValue("")]
		[Category("IMAP")]
		[Description("This property includes the username used to authenticate to the MailServer .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string User { 
			get {
				try {
					return this.obj.WB();
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
			set {
				try {
					this.obj.gp( value );
				} catch(norviNor.Xal e) {
					throw new IPWorksImapException(e);
				}
			}
		}


		/// <summary>
		/// CancellationToken.None never cancels, so registering on it does nothing and Interrupt is
		/// never called for this overload.
		/// </summary>
		public Task AddMessageFlags(string flags) { return AddMessageFlags(flags, CancellationToken.None); }
		/// <summary>
		/// Registering before the work means a token that is already canceled calls Interrupt right
		/// away, before Task.Run starts. The using declaration disposes the registration when the
		/// method ends, so a cancel after completion does not interrupt a later call. Cancellation
		/// does not itself produce OperationCanceledException here: the task ends when bz returns
		/// or throws, and an Xal from the pool thread is rethrown at the await and rewrapped.
		/// </summary>
		public async Task AddMessageFlags(string flags, CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.bz(flags));
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task AppendToMailbox() { return AppendToMailbox(CancellationToken.None); }
		/// <summary>
		/// Same pattern as AddMessageFlags: blocking call on the thread pool, token linked to
		/// Interrupt while it runs.
		/// </summary>
		public async Task AppendToMailbox(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.cv());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task CheckMailbox() { return CheckMailbox(CancellationToken.None); }
		public async Task CheckMailbox(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.cF());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task CloseMailbox() { return CloseMailbox(CancellationToken.None); }
		public async Task CloseMailbox(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.cG());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		/// <summary>
		/// The only command here with a result; the string returned by cI is passed back through
		/// Task&lt;string&gt;.
		/// </summary>
		public Task<string> Config(string configurationString) { return Config(configurationString, CancellationToken.None); }
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				return await Task.Run(() => this.obj.cI(configurationString));
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		/// <summary>
		/// A cancel during the connect attempt calls Interrupt; the task then completes as soon as
		/// cr returns or throws.
		/// </summary>
		public Task Connect() { return Connect(CancellationToken.None); }
		public async Task Connect(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.cr());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task CopyToMailbox() { return CopyToMailbox(CancellationToken.None); }
		public async Task CopyToMailbox(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.eA());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task CreateMailbox() { return CreateMailbox(CancellationToken.None); }
		public async Task CreateMailbox(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.eG());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task DeleteFromMailbox() { return DeleteFromMailbox(CancellationToken.None); }
		public async Task DeleteFromMailbox(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.eN());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task DeleteMailbox() { return DeleteMailbox(CancellationToken.None); }
		public async Task DeleteMailbox(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.eP());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task DeleteMailboxACL(string user) { return DeleteMailboxACL(user, CancellationToken.None); }
		public async Task DeleteMailboxACL(string user, CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.eT(user));
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		/// <summary>
		/// Disconnect is also cancelable through Interrupt, in the same way as the other commands.
		/// </summary>
		public Task Disconnect() { return Disconnect(CancellationToken.None); }
		public async Task Disconnect(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.eU());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task DoEvents() { return DoEvents(CancellationToken.None); }
		public async Task DoEvents(CancellationToken cancellationToken) {
			// A token that cannot be canceled skips the registration and Task.Run, and the work
			// runs on the continuation instead.
			if (!cancellationToken.CanBeCanceled)
			{
				// Task.Yield returns an incomplete task to the caller first; fs then runs on the
				// captured SynchronizationContext if one exists, otherwise on the thread pool.
				await Task.Yield();
				this.obj.fs();
			}
			else
			{
				using var _ = cancellationToken.Register(() => Interrupt());
				try {
					// A cancelable token takes the same Task.Run and Interrupt path as the other
					// commands.
					await Task.Run(() => this.obj.fs());
				} catch(norviNor.Xal ex) {
					throw new IPWorksImapException(ex);
				}
			}
		}

		public Task ExamineMailbox() { return ExamineMailbox(CancellationToken.None); }
		public async Task ExamineMailbox(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.fx());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task ExpungeMailbox() { return ExpungeMailbox(CancellationToken.None); }
		public async Task ExpungeMailbox(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.gl());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task FetchMessageHeaders() { return FetchMessageHeaders(CancellationToken.None); }
		public async Task FetchMessageHeaders(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.gp());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		public Task FetchMessageInfo() { return FetchMessageInfo(CancellationToken.None); }
		public async Task FetchMessageInfo(CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.gr());
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		/// <summary>
		/// partId is captured by the lambda and passed unchanged to gu on the pool thread.
		/// </summary>
		public Task FetchMessagePart(string partId) { return FetchMessagePart(partId, CancellationToken.None); }
		public async Task FetchMessagePart(string partId, CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.gu(partId));
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		/// <summary>
		/// Same flow as FetchMessagePart, except the part id goes to gz.
		/// </summary>
		public Task FetchMessagePartHeaders(string partId) { return FetchMessagePartHeaders(partId, CancellationToken.None); }
		public async Task FetchMessagePartHeaders(string partId, CancellationToken cancellationToken) {
			using var _ = cancellationToken.Register(() => Interrupt());
			try {
				await Task.Run(() => this.obj.gz(partId));
			} catch(norviNor.Xal ex) {
				throw new IPWorksImapException(ex);
			}
		}

		/// <summary>
		/// Token-less overload that forwards to the CancellationToken overload with
		/// CancellationToken.None, like every other command here.
		/// </summary>
		public Task FetchMessageText() { return FetchMessageText(CancellationToken.None); }
	}
}
