/*
 * Runs an XMPP session's command entry points and its SASL, compression and stream-restart
 * exchanges. Each public command copies some of its arguments into a state-machine struct, sets
 * its state to -1, starts it through an AsyncTaskMethodBuilder and returns the builder's task.
 * SelectAuthMethodAsync matches the configured auth methods against the server's advertised
 * mechanisms and then calls either SendStreamHeaderAsync or SetPresenceAsync. Request/response
 * steps go through SendMechanismsAsync, which registers the expected reply names and namespaces,
 * sends, then reads until no reply is pending or the connection drops. On a drop it closes or
 * resets the stream, then either re-authenticates or throws.
 */
using System;
#pragma warning disable CS0168
#pragma warning disable CS0219
#pragma warning disable CS1587
#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS0105
#pragma warning disable CS8618

namespace TlsHandshake {
   #region XmppSession
   internal partial class XmppSession : TransferSession, IRemoteCommands {

      /// <summary>
      /// Copies all seven arguments and the session into the machine. A state of -1 marks it as not
      /// yet run, and Start runs it on the caller's thread until its first incomplete await, so the
      /// returned task may already be complete.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ConnectAsyncMachine))]
      public System.Threading.Tasks.Task ConnectAsync(int fileId, string fileName, string remotePath, long offset, int blockSize, byte[] data, bool[] dataFlags) {
         ConnectAsyncMachine machine = new ConnectAsyncMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.agent = this;
         machine.fileId = fileId;
         machine.fileName = fileName;
         machine.remotePath = remotePath;
         machine.offset = offset;
         machine.blockSize = blockSize;
         machine.data = data;
         machine.dataFlags = dataFlags;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// The four arguments go into the machine under different field names (TransferId, From, To,
      /// Success), with this session as owner.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(EndTransferStateMachine))]
      public System.Threading.Tasks.Task BeginHandshakeAsync(int transferId, string from, string to, bool success) {
         EndTransferStateMachine machine = new EndTransferStateMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.owner = this;
         machine.TransferId = transferId;
         machine.From = from;
         machine.To = to;
         machine.Success = success;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// Builds the escaped copy one character at a time. For example, a&lt;b&amp;"c" becomes
      /// a&amp;lt;b&amp;amp;&amp;quot;c&amp;quot;. A null text throws on text.Length, and any
      /// character outside the five cases is copied unchanged.
      /// </summary>
      private string EscapeXml(string text) {
         Common.TextBuilder builder = new Common.TextBuilder();
         for (int i = 0; i < text.Length; i++) {
            char c = text[i];
            switch (c) {
               case '<':
                  builder.AppendString("&lt;");
                  // The continue skips the plain AppendChar below, so an escaped character is
                  // never also written raw.
                  continue;
               case '>':
                  builder.AppendString("&gt;");
                  continue;
               case '\'':
                  builder.AppendString("&apos;");
                  continue;
               case '"':
                  builder.AppendString("&quot;");
                  continue;
               case '&':
                  builder.AppendString("&amp;");
                  continue;
            }
            builder.AppendChar(c);
         }
         return builder.ToText();
      }

      /// <summary>
      /// Lets callers pass an optional builder; a null builder makes the call a no-op.
      /// </summary>
      private static void AppendIfNotNull(Common.TextBuilder builder, string text) {
         if (builder != null) {
            builder.AppendString(text);
         }
      }

      private static void AppendCharIfNotNull(Common.TextBuilder builder, char c) {
         if (builder != null) {
            builder.AppendChar(c);
         }
      }

      /// <summary>
      /// Only the path and the session reach the machine; the cancellation token is not stored, so
      /// cancelling it has no effect on the machine.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendRawMachine))]
      public System.Threading.Tasks.Task RemoveFile(string path, System.Threading.CancellationToken cancellationToken) {
         SendRawMachine machine = new SendRawMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.owner = this;
         machine.path = path;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// No argument and no owner are stored, so the task's outcome depends only on the machine's
      /// own code.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(EmptyAsyncStateMachine))]
      public System.Threading.Tasks.Task CopyFile(string source, string destination, System.Threading.CancellationToken cancellationToken) {
         EmptyAsyncStateMachine machine = new EmptyAsyncStateMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// Same pattern: the machine gets no arguments and no session reference.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(EmptyStateMachine))]
      public System.Threading.Tasks.Task RemoveDirectory(string path, System.Threading.CancellationToken cancellationToken) {
         EmptyStateMachine machine = new EmptyStateMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// The path is stored in the machine's Markup field and the token is dropped.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendElementMachine))]
      public System.Threading.Tasks.Task ChangeDirectory(string path, System.Threading.CancellationToken cancellationToken) {
         SendElementMachine machine = new SendElementMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.owner = this;
         machine.Markup = path;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// No owner is set on this machine; the command goes into Name and the argument array into
      /// Result.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(AuthenticateMachine2))]
      public System.Threading.Tasks.Task ExecuteCommand(string command, string[] arguments, System.Threading.CancellationToken cancellationToken) {
         AuthenticateMachine2 machine = new AuthenticateMachine2();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.Name = command;
         machine.Result = arguments;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// Of the five parameters only the tag is passed on, together with the session as agent.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ElementWriterStateMachine))]
      public System.Threading.Tasks.Task OpenFile(string path, string mode, string tag, bool append, System.Threading.CancellationToken cancellationToken) {
         ElementWriterStateMachine machine = new ElementWriterStateMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.agent = this;
         machine.tagName = tag;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// Only elementName and the session reach the machine.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendQueryMachine))]
      public System.Threading.Tasks.Task ChangeAttributes(string path, string mode, string elementName, bool recursive, System.Threading.CancellationToken cancellationToken) {
         SendQueryMachine machine = new SendQueryMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.owner = this;
         machine.ElementName = elementName;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// The path is handed over as InstructionText.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(OpenStreamMachine))]
      public System.Threading.Tasks.Task GetFileSize(string path, System.Threading.CancellationToken cancellationToken) {
         OpenStreamMachine machine = new OpenStreamMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.owner = this;
         machine.InstructionText = path;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CloseStreamMachine2))]
      public System.Threading.Tasks.Task CreateDirectory(string path, System.Threading.CancellationToken cancellationToken) {
         CloseStreamMachine2 machine = new CloseStreamMachine2();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.owner = this;
         machine.path = path;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// The source becomes the machine's name and the destination its content.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CdataWriterStateMachine))]
      public System.Threading.Tasks.Task RenameFile(string source, string destination, System.Threading.CancellationToken cancellationToken) {
         CdataWriterStateMachine machine = new CdataWriterStateMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.agent = this;
         machine.name = source;
         machine.content = destination;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// The path is handed over as DeclarationText.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(RosterMachine))]
      public System.Threading.Tasks.Task ListDirectory(string path, System.Threading.CancellationToken cancellationToken) {
         RosterMachine machine = new RosterMachine();
         machine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
         machine.owner = this;
         machine.DeclarationText = path;
         machine.state = -1;
         machine.builder.Start(ref machine);
         return machine.builder.Task;
      }

      /// <summary>
      /// Pre-encoded bytes of the stream closing tag.
      /// </summary>
      private static byte[] StreamCloseTag = StringUtil.GetBytes("</stream:stream>");
      private static string[] EmptyStrings = new string[0];
      /// <summary>
      /// These name arrays pair index-for-index with the namespace array that follows, so both must
      /// keep the same length and order.
      /// </summary>
      private static string[] SaslResultNames = new string[]{"success", "challenge", "failure"};
      private static string[] SaslResultNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};
      private static string[] SaslOutcomeNames = new string[]{"success", "failure"};
      private static string[] SaslOutcomeNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};
      private static string[] SaslStepNames = new string[]{"success", "challenge", "failure"};
      private static string[] SaslStepNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};
      private static string[] SaslChallengeNames = new string[]{"success", "challenge", "failure"};
      private static string[] SaslChallengeNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};
      /// <summary>
      /// SendMechanismsAsync tests these two arrays by reference, so passing these exact instances
      /// has a different effect from passing equal copies.
      /// </summary>
      private static string[] StreamErrorNames = new string[]{"stream:error"};
      private static string[] StreamNamespaces = new string[]{"http://etherx.jabber.org/streams"};
      private static string[] SaslTerminalNames = new string[]{"success", "challenge", "failure"};
      private static string[] SaslTerminalNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};
      /// <summary>
      /// Index-aligned with PresenceStatusTexts: index 2 pairs "away" with "Away.", so both arrays
      /// must keep five entries in the same order.
      /// </summary>
      private static string[] PresenceShowValues = new string[]{"offline", "chat", "away", "xa", "dnd"};
      private static string[] PresenceStatusTexts = new string[]{"Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb."};
      private static string[] AuthMechanismNames = new string[]{"SASL/DIGEST-MD5", "AuthIQ/Digest", "SASL/PLAIN", "AuthIQ/Plaintext", "SASL/NTLM", "SASL/GSSAPI", "SASL/X-FACEBOOK-PLATFORM", "SASL/X-MESSENGER-OAUTH2", "SASL/EXTERNAL", "SASL/CRAM-MD5"};
      /// <summary>
      /// Internal, so code elsewhere in the assembly can index into it.
      /// </summary>
      internal static string[] RosterSubscriptionValues = new string[]{"none", "to", "from", "both", "remove"};
      private static string[] MessageTypeNames = new string[]{"normal", "chat", "groupchat", "headline", "error"};

      /// <summary>
      /// Preference follows the order of authMethods, not the server's list. The first configured
      /// method that the server advertises, compared case-insensitively, decides the path.
      /// </summary>
      private async System.Threading.Tasks.Task SelectAuthMethodAsync() {
         bool useDigest, usePlaintext;
         for (int i = 0; i < this.authMethods.Length; i++) {
            for (int j = 0; j < this.saslMechanisms.Count; j++) {
               if (StringUtil.EqualsIgnoreCase(this.authMethods[i], (string)this.saslMechanisms[j])) {
                  // A matched method that is in neither the SASL group nor the AuthIQ group still
                  // reaches the return below without sending anything.
                  if (StringUtil.EqualsIgnoreCase(this.authMethods[i], SaslDigestMd5) || StringUtil.EqualsIgnoreCase(this.authMethods[i], SaslPlain) || StringUtil.EqualsIgnoreCase(this.authMethods[i], SaslNtlm) || StringUtil.EqualsIgnoreCase(this.authMethods[i], SaslGssapi) || StringUtil.EqualsIgnoreCase(this.authMethods[i], SaslFacebookPlatform) || StringUtil.EqualsIgnoreCase(this.authMethods[i], SaslMessengerOAuth2) || StringUtil.EqualsIgnoreCase(this.authMethods[i], SaslExternal) || StringUtil.EqualsIgnoreCase(this.authMethods[i], SaslCramMd5)) {
                     await this.SendStreamHeaderAsync(this.authMethods[i]).ConfigureAwait(false);
                  }
                  else if (StringUtil.EqualsIgnoreCase(this.authMethods[i], AuthIqDigest) || StringUtil.EqualsIgnoreCase(this.authMethods[i], AuthIqPlaintext)) {
                     // Exactly one of the two flags is true here, because the matched method
                     // equals only one of the two constants.
                     await this.SetPresenceAsync(StringUtil.EqualsIgnoreCase(this.authMethods[i], AuthIqDigest), StringUtil.EqualsIgnoreCase(this.authMethods[i], AuthIqPlaintext)).ConfigureAwait(false);
                  }
                  // Returning after the first match stops later configured methods from being
                  // tried.
                  return;
               }
            }
         }
         // Fallback when nothing matched: the AuthIQ methods do not need to be advertised. Both
         // flags can end up true. For example, authMethods holding both AuthIqDigest and
         // AuthIqPlaintext gives SetPresenceAsync(true, true).
         useDigest = false; usePlaintext = false;
         for (int i = 0; i < this.authMethods.Length; i++) {
            if (StringUtil.EqualsIgnoreCase(this.authMethods[i], AuthIqDigest)) {
               useDigest = true;
            } else if (StringUtil.EqualsIgnoreCase(this.authMethods[i], AuthIqPlaintext)) {
               usePlaintext = true;
            }
         }
         // With no matched SASL method and no AuthIQ method configured, authentication cannot go
         // on.
         if (!useDigest && !usePlaintext) {
            string message = "Cannot authenticate using current AuthMethods.";
            throw new MailException(ErrorNotSupported, message);
         }
         await this.SetPresenceAsync(useDigest, usePlaintext).ConfigureAwait(false);
      }

      private async System.Threading.Tasks.Task NegotiateCompressionAsync() {
         // The loop does not stop after a match, so a "zlib" entry listed twice runs the whole
         // compress, authenticate and start-session sequence twice.
         for (int i = 0; i < this.compressionMethods.Count; i++) {
            if (StringUtil.EqualsIgnoreCase("zlib", (string)this.compressionMethods[i])) {
               await this.ReadMechanismAsync("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>").ConfigureAwait(false);
               // Replaces the codec in tlsState only after the compress request's exchange has
               // returned, so that request is not itself deflated.
               this.tlsState = new DeflateCodec();
               await this.AuthenticateAsync().ConfigureAwait(false);
               await this.StartSessionAsync().ConfigureAwait(false);
            }
         }
      }

      /// <summary>
      /// Single-reply convenience: wraps the name and namespace into one-element arrays, so the
      /// reference checks against StreamErrorNames and StreamNamespaces never match from this path.
      /// </summary>
      private async System.Threading.Tasks.Task SendMechanismsAsync(string target, string elementName, string elementNamespace, bool requireAck) {
         await this.SendMechanismsAsync(target, new string[]{elementName}, new string[]{elementNamespace}, requireAck).ConfigureAwait(false);
      }

      private async System.Threading.Tasks.Task SendMechanismsAsync(string streamTo, string[] expectedNames, string[] expectedNamespaces, bool restart) {
         // The expectations must be registered before sending, so a fast reply is already
         // recognised when it arrives.
         this.SetExpectedResponses(expectedNames, expectedNamespaces);
         await this.AcknowledgeAsync(streamTo).ConfigureAwait(false);
         // Pumps reads until awaitingReply is cleared or the connection is lost; a dropped
         // connection ends the loop instead of spinning.
         while (this.awaitingReply && this.IsConnected()) {
            await this.StartAsync().ConfigureAwait(false);
         }
         // Disconnect handling is skipped when the caller passed the stream-error name array or
         // the stream namespace array itself.
         if (!(this.IsConnected() || expectedNames == StreamErrorNames || expectedNamespaces == StreamNamespaces)) {
            // Moves the reader to the document root so the stream:error test below looks at the
            // top-level element.
            this.reader.SetPath("/");
            if (this.IsElement("stream:error")) {
               await this.CloseStreamAsync(true).ConfigureAwait(false);
            } else {
               await this.ResetStreamAsync().ConfigureAwait(false);
            }
            // With restart set, a dropped connection leads to a new authentication attempt instead
            // of an error.
            if (restart) {
               await this.AuthenticateAsync().ConfigureAwait(false);
            } else {
               throw new MailException(ErrorAuthenticationFailed, "Server disconnected.");
            }
         }
         // Runs whenever no exception was thrown, and resets LastActivityTicks to 0.
         this.LastActivityTicks = 0L;
      }

      /// <summary>
      /// Sends the markup with no expected replies and restart off, so a disconnect during this
      /// exchange throws ErrorAuthenticationFailed unless the connection dropped with a stream
      /// error.
      /// </summary>
      private async System.Threading.Tasks.Task ReadMechanismAsync(string target) {
         await this.SendMechanismsAsync(target, EmptyStrings, EmptyStrings, false).ConfigureAwait(false);
      }

      [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
      private partial struct ConnectionMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
         /// <summary>
         /// Follows the builder convention, where -1 means not started.
         /// </summary>
         public int State;
         public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
         public XmppSession Client;
         /// <summary>
         /// Holds the pending await across suspensions, so the machine can pick up its result when
         /// it resumes.
         /// </summary>
         private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
      }
   }
   #endregion
}
