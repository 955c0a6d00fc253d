using System;
using System.ComponentModel;
using System.Collections.Generic;
using FtpClient;
using System.Threading.Tasks;
using System.Threading;

namespace nsoftware.async.GardeLia {
	///<summary>The Imap component can be used to access messages from a given mailbox on an IMAP server.</summary>
	public partial class Imap : System.ComponentModel.Component, IImapEvents, ISslEvents {


	#region Public Properties

		/// <summary>The message unique id that the current message is a reply to.</summary>
		///<remarks>
		/// This property includes the unique message identifier of the message being replied to.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the unique message identifier of the message being replied to.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable( false )]
		#endif
		public string MessageInReplyTo{ get{
			try {
				return obj.GetMessageInReplyTo();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The globally unique identifier of the message.</summary>
		///<remarks>
		/// This property includes the globally unique identifier of the message. (The RFC822.MessageId header).
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the globally unique identifier of the message.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable( false )]
		#endif
		public string MessageNetId{ get{
			try {
				return obj.GetMessageNetId();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}
		/// <summary>The collection of message parts associated with the message.</summary>
		///<remarks>
		/// This property includes a collection of message parts collected by FetchMessageInfo . Message parts may be retrieved with FetchMessagePart and FetchMessagePartHeaders .
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes a collection of message parts collected by FetchMessageInfo .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable( false )]
		#endif
		public MessagePartList MessageParts{ get{
			try {
				return new MessagePartList(obj.GetMessageParts(), true);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}
		/// <summary>The collection of recipients for the message.</summary>
		///<remarks>
		/// This property includes a collection of recipients for the current message.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes a collection of recipients for the current message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable( false )]
		#endif
		public MessageRecipientList MessageRecipients{ get{
			try {
				return new MessageRecipientList(obj.GetMessageRecipients(), true);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The reply-to addresses on the message.</summary>
		///<remarks>
		/// This property includes the email addresses to which replies to the message should be sent. (The RFC822.ReplyTo header).
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the email addresses to which replies to the message should be sent.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable( false )]
		#endif
		public string MessageReplyTo{ get{
			try {
				return obj.GetMessageReplyTo();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The message's sender.</summary>
		///<remarks>
		/// This property includes the address of the sender of the message. (The RFC822.Sender header).
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the address of the sender of the message.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable( false )]
		#endif
		public string MessageSender{ get{
			try {
				return obj.GetMessageSender();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}
		/// <summary>The set of messages to operate on.</summary>
		///<remarks>
		///  This property includes the set of messages on which operations will be performed.
		///This value should be a IMAP4 message set syntax. Sequence numbers or sequence number ranges should be used to specify messages by index. For example, first message: "1", messages 26-190: "26:190".
		///Alternatively, message UIDs or ranges of UIDs can be used to specify messages instead (use UIDMode to control this). For example, messages with UIDs equal to 100 and 101: "100,101". Multiple values may be separated by a comma (",").
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the set of messages to operate on.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable( true )]
		#endif
		public string MessageSet{ get{
			try {
				return obj.GetMessageSet();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetMessageSet(value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The size of the selected message.</summary>
		///<remarks>
		/// This property includes the size of the selected message. (The RFC822.Size header).
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the size of the selected message.")]
		[DefaultValue(0L)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable( false )]
		#endif
		public long MessageSize{ get{
			try {
				return obj.GetMessageSize();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The subject of the selected message.</summary>
		///<remarks>
		/// This property includes the subject of the message. (The RFC822.Subject header).
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the subject of the message.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable( false )]
		#endif
		public string MessageSubject{ get{
			try {
				return obj.GetMessageSubject();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>This property includes the body of the retrieved message.</summary>
		///<remarks>
		/// This property includes the body of the retrieved message. This property is populated after calling the method FetchMessageText .
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the body of the retrieved message.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false )]
		#endif
		public string MessageText{ get{
			try {
				return obj.GetMessageText();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetMessageText(value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}
		/// <summary>Whether to overwrite an existing file.</summary>
		///<remarks>
		/// This property indicates whether or not the component should overwrite files during transfer.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property indicates whether or not the component should overwrite files during transfer.")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable( true )]
		#endif
		public bool Overwrite{ get{
			try {
				return obj.GetOverwrite();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetOverwrite(value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The password used to authenticate to the mail server.</summary>
		///<remarks>
		/// This property includes the password to be used to authenticate to the MailServer .
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the password to be used to authenticate to the MailServer .")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable( true )]
		#endif
		public string Password{ get{
			try {
				return obj.GetPassword();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetPassword(value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>When set to True, the message "Seen" flag is not changed during reading.</summary>
		///<remarks>
		/// When set to True, the message \Seen flag is not changed during reading.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("When set to True, the message Seen flag is not changed during reading.")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false )]
		#endif
		public bool PeekMode{ get{
			try {
				return obj.GetPeekMode();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetPeekMode(value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The total number of new messages in this mailbox.</summary>
		///<remarks>
		/// This property includes the number of new messages in the Mailbox .
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the number of new messages in the Mailbox .")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable( true )]
		#endif
		public int RecentMessageCount{ get{
			try {
				return obj.GetRecentMessageCount();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The criteria by which to sort for the next message retrieval operation.</summary>
		///<remarks>
		/// This property sorts criteria to use for message retrieval operations.
		///
		///The string is format dependent on the server being used and may be a space-separated listing of criteria. Some common criteria are ARRIVAL, CC, DATE, FROM, SIZE, and SUBJECT.
		///
		///For this to have any effect the server hosting the Mailbox must support the SORT extension.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property sorts criteria to use for message retrieval operations.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable( true )]
		#endif
		public string SortCriteria{ get{
			try {
				return obj.GetSortCriteria();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetSortCriteria(value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The certificate to be accepted.</summary>
		///<remarks>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable( true )]
		#endif
		public Certificate SSLAcceptServerCert{ get{
			try {
				FtpClient.CertificateHandle2 retval = obj.GetSSLAcceptServerCert();
				return ((retval == null)? null : new Certificate(retval));
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
			
		}
 set { 
			try {
				obj.SetSSLAcceptServerCert(value == null ? null : value.Unwrap());
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
			
		}}
		#if !MONOANDROID
		[EditorBrowsable(EditorBrowsableState.Never)]
		#endif
		private bool ShouldSerializeSSLAcceptServerCert() { return this.SSLAcceptServerCert != null; }

		/// <summary>The certificate to be used during SSL negotiation.</summary>
		///<remarks>
		/// The certificate to be used during SSL negotiation.
		///
		///When this property is set and an SSL connection is started the specified certificate is sent to the server as proof of identity.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable( true )]
		#endif
		public Certificate SSLCert{ get{
			try {
				FtpClient.CertificateHandle2 retval = obj.GetSSLCert();
				return ((retval == null)? null : new Certificate(retval));
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
			
		}
 set { 
			try {
				obj.SetSSLCert(value == null ? null : value.Unwrap());
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
			
		}}
		#if !MONOANDROID
		[EditorBrowsable(EditorBrowsableState.Never)]
		#endif
		private bool ShouldSerializeSSLCert() { return this.SSLCert != null; }

		/// <summary>Select a security protocol implementation.</summary>
		///<remarks>
		/// This specifies the SSL/TLS implementation to use. The default is automatic selection.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DefaultValue(ImapSSLProviders.sslpAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable( true )]
		#endif
		public ImapSSLProviders SSLProvider{ get{
			try {
				return (ImapSSLProviders)obj.GetSSLProvider();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetSSLProvider((int)value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The server certificate for the last established connection.</summary>
		///<remarks>
		/// The server certificate for the last established connection.
		///
		///This is the server certificate for the last established secure connection. You can inspect it to determine the identity of the server.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable( true )]
		#endif
		public Certificate SSLServerCert{ get{
			try {
				FtpClient.CertificateHandle2 retval = obj.GetSSLServerCert();
				return ((retval == null)? null : new Certificate(retval));
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}
		#if !MONOANDROID
		[EditorBrowsable(EditorBrowsableState.Never)]
		#endif
		private bool ShouldSerializeSSLServerCert() { return false; }

		/// <summary>The SSL/TLS start mode to use.</summary>
		///<remarks>
		/// Determines how the component starts the SSL negotiation.
		///
		///Automatic: The component determines the setting based on the protocol and/or port used.
		///Implicit SSL: The SSL negotiation will begin immediately on connection.
		///Explicit SSL: The connection begins in non-SSL mode and sends an SSL startup command (e.g. STARTTLS), then the component begins the SSL negotiation.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("Determines how the component starts the SSL negotiation.")]
		[DefaultValue(ImapSSLStartModes.sslAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable( true )]
		#endif
		public ImapSSLStartModes SSLStartMode{ get{
			try {
				return (ImapSSLStartModes)obj.GetSSLStartMode();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetSSLStartMode((int)value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The byte index of the position to start fetching the message(s)  from.</summary>
		///<remarks>
		/// This property includes the byte index of the position where the transfer should start.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the byte index of the position where the transfer should start.")]
		[DefaultValue(0L)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false )]
		#endif
		public long StartByte{ get{
			try {
				return obj.GetStartByte();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetStartByte(value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>A timeout for the component.</summary>
		///<remarks>
		/// A timeout for the component, in seconds.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable( true )]
		#endif
		public int Timeout{ get{
			try {
				return ((FtpClient.ITimeoutProvider)obj).GetTimeout();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetTimeout(value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}
		/// <summary>When True, permanent message identifiers are used (UIDs).</summary>
		///<remarks>
		/// If True, this property indicates whether permanent message identifiers are used instead of the default temporary identifiers.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("If True, this property indicates whether permanent message identifiers are used instead of the default temporary identifiers.")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false )]
		#endif
		public bool UIDMode{ get{
			try {
				return obj.GetUIDMode();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetUIDMode(value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The UIDValidity value on the server.</summary>
		///<remarks>
		/// This property includes the UIDValidity parameter sent from the server in response to SelectMailbox command. It indicates whether all cached message ids for a Mailbox are valid.
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the UIDValidity parameter sent from the server in response to SelectMailbox command.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable( false )]
		#endif
		public string UIDValidity{ get{
			try {
				return obj.GetUIDValidity();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}

		/// <summary>The user name used to authenticate to the mail server.</summary>
		///<remarks>
		/// This property includes the username used to authenticate to the MailServer .
		/// </remarks>
		#if !MONOANDROID
		[Category("IMAP")]
		[Description("This property includes the username used to authenticate to the MailServer .")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable( true )]
		#endif
		public string User{ get{
			try {
				return obj.GetUser();
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
 set { 
			try {
				obj.SetUser(value);
			} catch(FtpClient.EngineException e) {
				throw new GardeLiaImapException(e);
			}
}
		}
	#endregion

	#region Public Methods
	
		/// <summary>Adds flags to the current set of flags on the selected message(s).</summary>
		
		public Task AddMessageFlags(string flags) {
			return AddMessageFlags(flags, CancellationToken.None);
		}
		
		
		public async Task AddMessageFlags(string flags, CancellationToken cancellationToken) {
			await obj.AddMessageFlags(flags, cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Appends the specified message to the selected mailbox.</summary>
		/// <remarks>
		/// Appends a message to the Mailbox .
		///
		///The message should be set using the MessageText property.
		/// </remarks>
		
		public Task AppendToMailbox() {
			return AppendToMailbox(CancellationToken.None);
		}
		
		
		public async Task AppendToMailbox(CancellationToken cancellationToken) {
			await obj.AppendToMailbox(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Requests the server to send any messages that have arrived in the mailbox since connection.</summary>
		
		public Task CheckMailbox() {
			return CheckMailbox(CancellationToken.None);
		}
		
		
		public async Task CheckMailbox(CancellationToken cancellationToken) {
			await obj.CheckMailbox(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Closes the current mailbox, and returns to the authentication state.</summary>
		
		public Task CloseMailbox() {
			return CloseMailbox(CancellationToken.None);
		}
		
		
		public async Task CloseMailbox(CancellationToken cancellationToken) {
			await obj.CloseMailbox(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>This method is a generalized way for the developer to interact with the class without having to push a given functionality to the main interface for every single nuance.</summary>
		
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}
		
		
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			return await obj.Config(configurationString, cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Establishes a connection to a IMAP server.</summary>
		
		public Task Connect() {
			return Connect(CancellationToken.None);
		}
		
		
		public async Task Connect(CancellationToken cancellationToken) {
			await obj.Connect(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Copies the selected message to a selected mailbox.</summary>
		
		public Task CopyToMailbox() {
			return CopyToMailbox(CancellationToken.None);
		}
		
		
		public async Task CopyToMailbox(CancellationToken cancellationToken) {
			await obj.CopyToMailbox(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Creates a new mailbox with the specified name.</summary>
		
		public Task CreateMailbox() {
			return CreateMailbox(CancellationToken.None);
		}
		
		
		public async Task CreateMailbox(CancellationToken cancellationToken) {
			await obj.CreateMailbox(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Deletes the selected message(s) from the mailbox.</summary>
		
		public Task DeleteFromMailbox() {
			return DeleteFromMailbox(CancellationToken.None);
		}
		
		
		public async Task DeleteFromMailbox(CancellationToken cancellationToken) {
			await obj.DeleteFromMailbox(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Deletes a mailbox with the specified name.</summary>
		
		public Task DeleteMailbox() {
			return DeleteMailbox(CancellationToken.None);
		}
		
		
		public async Task DeleteMailbox(CancellationToken cancellationToken) {
			await obj.DeleteMailbox(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Deletes the specified user from the Mailbox ACL (Access Control List).</summary>
		
		public Task DeleteMailboxACL(string user) {
			return DeleteMailboxACL(user, CancellationToken.None);
		}
		
		
		public async Task DeleteMailboxACL(string user, CancellationToken cancellationToken) {
			await obj.DeleteMailboxACL(user, cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Closes the connection.</summary>
		
		public Task Disconnect() {
			return Disconnect(CancellationToken.None);
		}
		
		
		public async Task Disconnect(CancellationToken cancellationToken) {
			await obj.Disconnect(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>This method processes events from the internal message queue.</summary>
		
		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}
		
		
		public async Task DoEvents(CancellationToken cancellationToken) {
			await obj.DoEvents(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Selects the specified mailbox in read-only mode.</summary>
		
		public Task ExamineMailbox() {
			return ExamineMailbox(CancellationToken.None);
		}
		
		
		public async Task ExamineMailbox(CancellationToken cancellationToken) {
			await obj.ExamineMailbox(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Expunges all messages with the \Deleted flag from the selected mailbox.</summary>
		
		public Task ExpungeMailbox() {
			return ExpungeMailbox(CancellationToken.None);
		}
		
		
		public async Task ExpungeMailbox(CancellationToken cancellationToken) {
			await obj.ExpungeMailbox(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Retrieves the headers of the specified message.</summary>
		/// <remarks>
		/// Retrieves the headers of the message specified by MessageSet .
		/// </remarks>
		
		public Task FetchMessageHeaders() {
			return FetchMessageHeaders(CancellationToken.None);
		}
		
		
		public async Task FetchMessageHeaders(CancellationToken cancellationToken) {
			await obj.FetchMessageHeaders(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Retrieves message information for the specified message.</summary>
		/// <remarks>
		/// Retrieves the structure and properties for the message specified by MessageSet .
		/// </remarks>
		
		public Task FetchMessageInfo() {
			return FetchMessageInfo(CancellationToken.None);
		}
		
		
		public async Task FetchMessageInfo(CancellationToken cancellationToken) {
			await obj.FetchMessageInfo(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Retrieves the specified part of a message.</summary>
		
		public Task FetchMessagePart(string partId) {
			return FetchMessagePart(partId, CancellationToken.None);
		}
		
		
		public async Task FetchMessagePart(string partId, CancellationToken cancellationToken) {
			await obj.FetchMessagePart(partId, cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Fetches headers for a specified part of a MIME2 message.</summary>
		/// <remarks>
		/// This method retrieves the headers for the body part specified by PartId of a message specified by MessageSet .
		/// </remarks>
		
		public Task FetchMessagePartHeaders(string partId) {
			return FetchMessagePartHeaders(partId, CancellationToken.None);
		}
		
		
		public async Task FetchMessagePartHeaders(string partId, CancellationToken cancellationToken) {
			await obj.FetchMessagePartHeaders(partId, cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Retrieves the message specified by message number.</summary>
		/// <remarks>
		/// Retrieves the message text and sets the property MessageText .
		/// </remarks>
		
		public Task FetchMessageText() {
			return FetchMessageText(CancellationToken.None);
		}
		
		
		public async Task FetchMessageText(CancellationToken cancellationToken) {
			await obj.FetchMessageText(cancellationToken).ConfigureAwait(false);
		}
		

		/// <summary>Returns the ACL (Access Control List) of the current Mailbox.</summary>
		/// <remarks>
		/// Returns the ACL (Access Control List) of the current mailbox.
		///
		///This uses the RFC 2086 GETACL command.
		///
		/// </remarks>
		
		public Task GetMailboxACL() {
			return GetMailboxACL(CancellationToken.None);
		}
	#endregion
	}
}
