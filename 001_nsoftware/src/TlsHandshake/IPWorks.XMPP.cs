/*
 * Implements the operations of an XMPP session, which has a shared XML reader, pending-request
 * tracking and feature flags. Most methods only copy their arguments into a new state object, set
 * its State to -1, start it with an AsyncTaskMethodBuilder and return the builder's Task, so the
 * real work runs inside those state types. The synchronous core is ProcessIncomingXml. It loads a
 * stanza into the shared reader and decides whether the stanza answers the reply armed by
 * SetExpectedResponses or the id last issued by NextIqId or NextAuthId. It then dispatches to
 * feature parsing or the presence, message and iq handlers, and afterwards clears the expectation.
 * ProcessStreamFeatures and ParseRosterItem move the reader with relative XPath steps and must
 * step back with ".." after each child.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
    /// <summary>The class used by IPWorks XMPP control.</summary>
    internal partial class XmppSession: TransferSession, IRemoteCommands {

        /// <summary>
        /// Stores host as Jid, username as Group and password as Groups on a new
        /// LoginDigestMachine, then starts it. The caller receives the builder's Task, which
        /// completes when the machine finishes.
        /// </summary>
        public Task LoginDigest(string @host, string @username, string @password) {
            XmppSession.LoginDigestMachine machine = new XmppSession.LoginDigestMachine();
            machine.Client = this;

            machine.Jid = @host;

            machine.Group = @username;

            machine.Groups = @password;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            // State -1 marks the machine as not yet started. Start then calls its MoveNext on the
            // calling thread, so any work before the first incomplete await runs before this
            // method returns.
            machine.State = -1;
            machine.Builder.Start<XmppSession.LoginDigestMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Passes remoteJid as Target and description as Description to a new LoginPlaintextMachine
        /// and returns its Task.
        /// </summary>
        public Task LoginPlaintext(string @remoteJid, string @fileName, string @description) {
            XmppSession.LoginPlaintextMachine machine = new XmppSession.LoginPlaintextMachine();
            machine.Owner = this;

            machine.Target = @remoteJid;

            machine.Description = @description;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.LoginPlaintextMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Runs an AccountRegistrar whose Password field receives the iq argument.
        /// </summary>
        public Task StartSasl(string @iq) {
            XmppSession.AccountRegistrar machine = new XmppSession.AccountRegistrar();
            machine.Client = this;

            machine.Password = @iq;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.AccountRegistrar>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Passes authId as Index and xml as Server to an AddRosterItemMachine.
        /// </summary>
        public Task AddRosterItem(int @authId, string @xml) {
            XmppSession.AddRosterItemMachine machine = new XmppSession.AddRosterItemMachine();
            machine.Client = this;

            machine.Index = @authId;

            machine.Server = @xml;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.AddRosterItemMachine>(ref machine);
            return machine.Builder.Task;
        }
        
        /// <summary>
        /// Hands iq to a RemoveRosterItemMachine as its Jid.
        /// </summary>
        public Task RemoveRosterItem(string @iq) {
            XmppSession.RemoveRosterItemMachine machine = new XmppSession.RemoveRosterItemMachine();
            machine.Owner = this;

            machine.Jid = @iq;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.RemoveRosterItemMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Overrides the base single-argument form and routes the token into a LoginDataMachine as
        /// Recipient.
        /// </summary>
        public override Task AuthenticateAsync(string @token) {
            XmppSession.LoginDataMachine machine = new XmppSession.LoginDataMachine();
            machine.Owner = this;

            machine.Recipient = @token;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.LoginDataMachine>(ref machine);
            return machine.Builder.Task;
        }
        /// <summary>
        /// This overload takes a stream adapter plus text and feeds them to an AuthenticateMachine
        /// as SendStream and Description.
        /// </summary>
        public Task AuthenticateAsync(Common.StreamAdapter @shred, string @xml) {
            XmppSession.AuthenticateMachine machine = new XmppSession.AuthenticateMachine();
            machine.Owner = this;

            machine.SendStream = @shred;

            machine.Description = @xml;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.AuthenticateMachine>(ref machine);
            return machine.Builder.Task;
        }
        /// <summary>
        /// Starts a ConnectMachine with the adapter as Settings. Unlike SetCredentials below, this
        /// method does not itself write the credentials field.
        /// </summary>
        public override Task SetCredentialsAsync(Common.StreamAdapter @shred) {
            XmppSession.ConnectMachine machine = new XmppSession.ConnectMachine();
            machine.Owner = this;

            machine.Settings = @shred;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.ConnectMachine>(ref machine);
            return machine.Builder.Task;
        }
        /// <summary>
        /// Only records the adapter in the credentials field. No I/O happens here.
        /// </summary>
        public override void SetCredentials(Common.StreamAdapter @shred) {
            this.credentials = @shred;
        }

        /// <summary>
        /// Starts a ReceiveLoopMachine that receives nothing except this session as Owner.
        /// </summary>
        public override Task InterruptAsync() {
            XmppSession.ReceiveLoopMachine machine = new XmppSession.ReceiveLoopMachine();
            machine.Owner = this;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.ReceiveLoopMachine>(ref machine);
            return machine.Builder.Task;
        }
        
        /// <summary>
        /// Closes every pending request with the session's useBlocking setting and then empties the
        /// list. Each element is cast to FileTransferSink, so an element of any other type throws
        /// InvalidCastException, and a throwing TryClose also leaves the list uncleared.
        /// </summary>
        private void DetachRosterItems() {
            for (int i = 0; i < pendingRequests.Count; ++i) {
                ((FileTransferSink) pendingRequests[i]).TryClose(useBlocking);
            }

            // The list is cleared only after the loop, so removing items never shifts the indexes
            // the loop is walking.
            pendingRequests.Clear();
        }

        /// <summary>
        /// Arms a reply wait. The two arrays are read in parallel by ProcessIncomingXml, with entry
        /// k of expectedIq matched against the node value and entry k of expectedType against the
        /// node's local name. Both should therefore be non-null and the same length.
        /// </summary>
        private void SetExpectedResponses(string[] @expectedIq, string[] @expectedType) {
            this.expectedNames = @expectedIq;
            this.expectedNamespaces = @expectedType;
            this.awaitingReply = true;
            RecordActivity();
        }

        /// <summary>
        /// Starts a ConnectionMachine bound to this session and returns its Task.
        /// </summary>
        private Task ResetStreamAsync() {
            XmppSession.ConnectionMachine machine = new XmppSession.ConnectionMachine();
            machine.Client = this;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.ConnectionMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Pre-increments authCounter, so the first call uses 1. It turns the count into bytes,
        /// transforms them with StringUtil.Transform and stores the resulting string in
        /// lastRequestId. ProcessIncomingXml compares that value with incoming iq ids.
        /// </summary>
        private string NextAuthId() {
            byte[] num = StringUtil.IntToBytes(++authCounter);
            lastRequestId = StringUtil.BytesToString(StringUtil.Transform(8, num));
            return lastRequestId;
        }

        /// <summary>
        /// Works like NextAuthId but uses iqCounter. Both write the same lastRequestId, so only the
        /// id issued most recently by either method is matched.
        /// </summary>
        private string NextIqId() {
            byte[] num = StringUtil.IntToBytes(++iqCounter);
            lastRequestId = StringUtil.BytesToString(StringUtil.Transform(8, num));
            return lastRequestId;
        }

        /// <summary>
        /// Packs type as Target together with the element name, namespace and acknowledgement flag
        /// into a SendAuthIqMachine.
        /// </summary>
        private Task SendAuthIqAsync(string @type, string @elementName, string @elementNamespace, bool @requireAck) {
            XmppSession.SendAuthIqMachine machine = new XmppSession.SendAuthIqMachine();
            machine.Owner = this;

            machine.Target = @type;

            machine.ElementName = @elementName;

            machine.ElementNamespace = @elementNamespace;

            machine.RequireAck = @requireAck;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.SendAuthIqMachine>(ref machine);
            return machine.Builder.Task;
        }
        
	    /// <summary>
	    /// Passes the two string arrays to a SendMechanismsMachine as ExpectedNames and
	    /// ExpectedNamespaces, with type as StreamTo and isSession as Restart.
	    /// </summary>
	    private Task SendMechanismsAsync(string @type, string[] @names, string[] @values, bool @isSession) {
            XmppSession.SendMechanismsMachine machine = new XmppSession.SendMechanismsMachine();
            machine.Owner = this;

            machine.StreamTo = @type;

            machine.ExpectedNames = @names;

            machine.ExpectedNamespaces = @values;

            machine.Restart = @isSession;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.SendMechanismsMachine>(ref machine);
            return machine.Builder.Task;
	    }

        /// <summary>
        /// Starts a ReadMechanismMachine aimed at the given target.
        /// </summary>
        private Task ReadMechanismAsync(string @to) {
            XmppSession.ReadMechanismMachine machine = new XmppSession.ReadMechanismMachine();
            machine.Owner = this;

            machine.Target = @to;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.ReadMechanismMachine>(ref machine);
            return machine.Builder.Task;
        }
        
        /// <summary>
        /// Hands the subscriber string to an AcknowledgeMachine as Xml.
        /// </summary>
        private Task AcknowledgeAsync(string @subscriber) {
            XmppSession.AcknowledgeMachine machine = new XmppSession.AcknowledgeMachine();
            machine.Owner = this;

            machine.Xml = @subscriber;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.AcknowledgeMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Starts a SendPresenceState with no arguments beyond this session.
        /// </summary>
        private Task StartTlsAsync() {
            XmppSession.SendPresenceState machine = new XmppSession.SendPresenceState();
            machine.Owner = this;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.SendPresenceState>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// The handled flag travels to the CloseStreamMachine as IsHandled. ProcessIncomingXml
        /// passes false when a stream:error is not the awaited reply.
        /// </summary>
        private Task CloseStreamAsync(bool @handled) {
            XmppSession.CloseStreamMachine machine = new XmppSession.CloseStreamMachine();
            machine.Owner = this;

            machine.IsHandled = @handled;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.CloseStreamMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Starts a StopMachine bound to this session.
        /// </summary>
        private Task StopAsync3() {
            XmppSession.StopMachine machine = new XmppSession.StopMachine();
            machine.Client = this;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.StopMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Runs a ReportErrorStateMachine, and throwOnError is forwarded unchanged.
        /// </summary>
        private Task ShutdownAsync(bool @throwOnError) {
            XmppSession.ReportErrorStateMachine machine = new XmppSession.ReportErrorStateMachine();
            machine.Client = this;

            machine.ThrowOnError = @throwOnError;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.ReportErrorStateMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Reads the stream:features element the reader is positioned on. When streamVersion is
        /// below 1, nothing is parsed, but featuresReceived is still set at the end.
        /// </summary>
        private void ProcessStreamFeatures() {
            if (streamVersion >= 1) {
                // XPath positions are 1-based. The count is re-read on each test after ".." has
                // returned to the features element, so it counts that element's children.
                for (int i = 1; i <= reader.GetElements().Count; i++) {
                    reader.ValidateXPath("[" + i.ToString() + "]");
                    if (MatchElement("mechanisms", NamespaceSasl)) {
                        // The inner count is taken while inside the mechanisms element. The loop
                        // stops early once saslComplete is true, and each mechanism's text is
                        // stored with a "SASL/" prefix, so "PLAIN" becomes "SASL/PLAIN".
                        for (int j = 1; j <= reader.GetElements().Count && !saslComplete; j++) {
                            reader.ValidateXPath("mechanism[" + j.ToString() + "]");
                            saslMechanisms.Add("SASL/" + reader.GetNodeInnerText());
                            reader.ValidateXPath("..");
                        }
                    } else if (MatchElement("auth", AuthNamespace)) {
                        // An auth element adds both the plaintext and the digest entries, one
                        // after the other.
                        saslMechanisms.Add(AuthIqPlaintext);
                        saslMechanisms.Add(AuthIqDigest);
                    } else if (MatchElement("bind", BindNamespace)) {
                        bindSupported = true;
                    } else if (MatchElement("session", NamespaceSession)) {
                        sessionSupported = true;
                    } else if (MatchElement("starttls", NamespaceTls)) {
                        // When starttls is marked required, the method throws if IsIpv6Enabled
                        // returns false or if GetIpVersion returns 3. Both cases use
                        // TlsRequiredErrorCode, and the throw ends feature parsing, so
                        // featuresReceived stays unset.
                        if (reader.HasXPathMatch("required")) {
                            if (!IsIpv6Enabled()) {
                                throw new MailException(TlsRequiredErrorCode, "TLS required but component is operating in plaintext mode.");
                            }
                            if (GetIpVersion() == 3) {
                                throw new MailException(TlsRequiredErrorCode, "TLS required but SSL has been disabled.");
                            }
                        }
                        // tlsActive depends only on IsIpv6Enabled, whether or not TLS was marked
                        // required.
                        if (IsIpv6Enabled()) {
                            tlsActive = true;
                        }
                    } else if (MatchElement("compression", CompressNamespace)) {
                        // Each compression method's text is stored as is, with no prefix.
                        for (int k = 1; k <= reader.GetElements().Count; k++) {
                            reader.ValidateXPath("method[" + k.ToString() + "]");
                            compressionMethods.Add(reader.GetNodeInnerText());
                            reader.ValidateXPath("..");
                        }
                    }
                    // Returns from child i to the features element, so the next "[i+1]" step
                    // resolves against the right parent.
                    reader.ValidateXPath("..");
                }
            }
            featuresReceived = true;
        }

        /// <summary>
        /// Passing an empty namespace makes MatchElement skip its namespace test, so this checks
        /// the element name only.
        /// </summary>
        private bool IsElement(string @name) {
            return MatchElement(@name, "");
        }

        /// <summary>
        /// A non-empty ns must equal reader.GetNodeLocalName(), and name is compared with
        /// reader.GetNodeValue(). A null ns throws NullReferenceException at the Length check.
        /// </summary>
        private bool MatchElement(string @name, string @ns) {
            if (@ns.Length > 0 && !reader.GetNodeLocalName().Equals(@ns)) {
                return false;
            }
            return reader.GetNodeValue().Equals(@name);
        }

        /// <summary>
        /// Checks only the local name and ignores the node value.
        /// </summary>
        private bool IsNamespace(string @ns) {
            return reader.GetNodeLocalName().Equals(@ns);
        }

        /// <summary>
        /// Starts a RequestRosterMachine2 bound to this session.
        /// </summary>
        private Task RequestRosterAsync() {
            XmppSession.RequestRosterMachine2 machine = new XmppSession.RequestRosterMachine2();
            machine.Owner = this;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.RequestRosterMachine2>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Sets SecurityMode to 3 on every call, regardless of any other setting.
        /// </summary>
        internal override void UpdateIpVersionEffective() {
            SecurityMode = 3;
        }

        /// <summary>
        /// Starts the presence handler. ProcessIncomingXml blocks on it for each presence stanza.
        /// </summary>
        private Task HandlePresenceAsync() {
            XmppSession.HandlePresenceMachine machine = new XmppSession.HandlePresenceMachine();
            machine.Owner = this;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.HandlePresenceMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// The raw stanza text goes to the HandleMessageMachine as ServerName.
        /// </summary>
        private Task HandleMessageAsync(string @xml) {
            XmppSession.HandleMessageMachine machine = new XmppSession.HandleMessageMachine();
            machine.Owner = this;

            machine.ServerName = @xml;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.HandleMessageMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Starts the iq handler, which reads from the shared reader rather than from an argument.
        /// </summary>
        private Task HandleIqAsync() {
            XmppSession.HandleIqMachine machine = new XmppSession.HandleIqMachine();
            machine.Client = this;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.HandleIqMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Gives a SendFileStateMachine the sink and recipient.
        /// </summary>
        private Task UpdateRosterItemAsync(FileTransferSink @transfer, string @recipient) {
            XmppSession.SendFileStateMachine machine = new XmppSession.SendFileStateMachine();
            machine.Client = this;

            machine.Transfer = @transfer;

            machine.recipient = @recipient;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.SendFileStateMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Passes the stanza id and peer JID to a FileTransferStateMachine.
        /// </summary>
        private Task SendPresenceAsync(string @stanzaId, string @peerJid) {
            XmppSession.FileTransferStateMachine machine = new XmppSession.FileTransferStateMachine();
            machine.Owner = this;

            machine.StanzaId = @stanzaId;

            machine.PeerJid = @peerJid;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.FileTransferStateMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Forwards the sink, target and both flags to a RequestSender.
        /// </summary>
        private Task SendRosterPushAsync(FileTransferSink @session, string @target, bool @retry, bool @force) {
            XmppSession.RequestSender machine = new XmppSession.RequestSender();
            machine.Client = this;

            machine.Session = @session;

            machine.Target = @target;

            machine.Retry = @retry;

            machine.Force = @force;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.RequestSender>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Hands all five values to an IbbCloser.
        /// </summary>
        private Task ProcessRosterItemAsync(FileTransferSink @session, string @peer, bool @ok, bool @rethrow, bool @sendClose) {
            XmppSession.IbbCloser machine = new XmppSession.IbbCloser();
            machine.Client = this;

            machine.Session = @session;

            machine.Peer = @peer;

            machine.Ok = @ok;

            machine.Rethrow = @rethrow;

            machine.SendClose = @sendClose;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.IbbCloser>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Scans pendingRequests in order and returns the first match, or null if nothing matches.
        /// byMimeType selects whether MimeType or Description must equal key, and maxLength -1
        /// accepts any MaxLength. For example, key "a", false and -1 return the first sink whose
        /// Description is "a". The compared property of each sink checked must be non-null.
        /// </summary>
        private FileTransferSink FindRosterItem(string @key, bool @byMimeType, int @maxLength) {
            for (int i = 0; i < pendingRequests.Count; i++) {
                FileTransferSink sink = (FileTransferSink) pendingRequests[i];
                if (!@byMimeType && sink.Description.Equals(@key)) {
                    if (@maxLength == -1 || sink.MaxLength == @maxLength) {
                        return sink;
                    }
                }
                if (@byMimeType && sink.MimeType.Equals(@key)) {
                    if (@maxLength == -1 || sink.MaxLength == @maxLength) {
                        return sink;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Passes the three strings to a ChunkSenderStateMachine as IqId, IqType and RemoteJid.
        /// </summary>
        private Task SendSubscribeAsync(string @element, string @idStr, string @attributes) {
            XmppSession.ChunkSenderStateMachine machine = new XmppSession.ChunkSenderStateMachine();
            machine.Owner = this;

            machine.IqId = @element;

            machine.IqType = @idStr;

            machine.RemoteJid = @attributes;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.ChunkSenderStateMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Passes the three strings to a PendingOperationState as Id, To and ErrorCondition.
        /// </summary>
        private Task SendUnsubscribeAsync(string @element, string @idStr, string @attributes) {
            XmppSession.PendingOperationState machine = new XmppSession.PendingOperationState();
            machine.Owner = this;

            machine.Id = @element;

            machine.To = @idStr;

            machine.ErrorCondition = @attributes;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.PendingOperationState>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Passes the three strings to a DiscoInfoReplyStateMachine as RequestId, IqType and
        /// RequestTo.
        /// </summary>
        private Task SendRosterRequestAsync(string @element, string @idStr, string @attributes) {
            XmppSession.DiscoInfoReplyStateMachine machine = new XmppSession.DiscoInfoReplyStateMachine();
            machine.Owner = this;

            machine.RequestId = @element;

            machine.IqType = @idStr;

            machine.RequestTo = @attributes;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.DiscoInfoReplyStateMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Sets presenceType as the Type of a QueryResultStateMachine.
        /// </summary>
        private Task SendDiscoveryAsync(string presenceType) {
            XmppSession.QueryResultStateMachine machine = new XmppSession.QueryResultStateMachine();
            machine.Owner = this;

            machine.Type = presenceType;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.QueryResultStateMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Builds a RosterItem from one child of the current node. index is 0-based and is
        /// incremented into the 1-based XPath step, so 0 reads "[1]". Any element other than item
        /// throws a MailException with BadXmlErrorCode, which leaves the reader inside that child.
        /// </summary>
        private RosterItem ParseRosterItem(int @index) {
            RosterItem item = new RosterItem(this);
            reader.ValidateXPath( "[" + (++@index).ToString() + "]");
            if (!IsElement("item")) {
                string text = "XML data is invalid: expected \"item\" tag but found \"" + reader.GetNodeValue() + "\".";
                throw new MailException(BadXmlErrorCode, text);
            }
            item.Jid = CreateJid(reader.GetAttribute("jid"));
            item.Status = reader.GetAttribute("name");
            item.Show = reader.GetAttribute("ask");
            item.Description = reader.GetAttribute("nickname");
            // The subscription text selects Priority by its position in RosterSubscriptionValues.
            // The loop does not break, so a later equal entry overrides an earlier one. When
            // nothing matches, Priority keeps the value RosterItem's constructor gave it.
            string str = reader.GetAttribute("subscription");
            for (int i = 0; i < RosterSubscriptionValues.Length; i++) {
                if (StringUtil.AreEqual(str, RosterSubscriptionValues[i])) {
                    item.Priority = i;
                }
            }
            // The count is taken once, inside item, and is the number of group children to read.
            int num = reader.GetElements().Count;
            int @id = 1;
            while (@id <= num) {
                reader.ValidateXPath("[" + (@id).ToString() + "]");
                if (!IsElement("group")) {
                    string text2 = "XML data is invalid: expected \"group\" tag but found \"" + reader.GetNodeValue() + "\".";
                    throw new MailException(BadXmlErrorCode, text2);
                }
                // Appends each group's text to Nickname, with a comma before every group after the
                // first. Groups "A" and "B" on a null Nickname give "A,B", because string
                // concatenation treats null as empty.
                item.Nickname = item.Nickname + ((@id > 1) ? "," : "") + reader.GetNodeInnerText();
                reader.ValidateXPath("..");
                @id++;
            }
            
            // Steps back to the parent so the caller can ask for the next index.
            reader.ValidateXPath("..");
            return item;
        }

        /// <summary>
        /// Starts an AddRosterEntryMachine that receives the parsed item as Entry.
        /// </summary>
        private Task AddRosterEntryAsync(RosterItem @item) {
            XmppSession.AddRosterEntryMachine machine = new XmppSession.AddRosterEntryMachine();
            machine.Owner = this;

            machine.Entry = @item;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.AddRosterEntryMachine>(ref machine);
            return machine.Builder.Task;
        }
        
        /// <summary>
        /// Concatenates lastError and proxyUser, with null treated as empty, converts the result to
        /// bytes and applies two StringUtil.Transform passes in a fixed order before converting
        /// back to a string. Swapping the two passes changes the result.
        /// </summary>
        private string ComputeHandshakeDigest() {
            byte[] @digest = StringUtil.StringToBytes(lastError + proxyUser);
            @digest = StringUtil.Transform(7, @digest);
            @digest = StringUtil.Transform(8, @digest);
            return StringUtil.BytesToString(@digest);
        }
        
        /// <summary>
        /// Only buf reaches the FlushStateMachine, stored as buffer.
        /// </summary>
        public override Task SendPayloadAsync(byte[] @buf, bool @advance) {
            XmppSession.FlushStateMachine machine = new XmppSession.FlushStateMachine();
            machine.owner = this;

            machine.buffer = @buf;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.FlushStateMachine>(ref machine);
            return machine.builder.Task;
        }

        /// <summary>
        /// The text goes to a SendXmlMachine2 as streamTo.
        /// </summary>
        public Task SendXmlAsync(string insertData) {
            XmppSession.SendXmlMachine2 machine = new XmppSession.SendXmlMachine2();
            machine.agent = this;

            machine.streamTo = insertData;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.SendXmlMachine2>(ref machine);
            return machine.builder.Task;
        }

        /// <summary>
        /// Blocks the calling thread in two steps. It first reports the attributes through
        /// NotifyProgressAsync with type 1, and only after that completes does it run
        /// RequestRosterAsync2.
        /// </summary>
        public void SendStreamOpen(string @dbListAttributes) {
            Common.SyncExtensions.WaitSync(NotifyProgressAsync(1, @dbListAttributes, GetCancelToken()));
            Common.SyncExtensions.WaitSync(RequestRosterAsync2());
        }
        
        /// <summary>
        /// Starts a PendingStateMachine2 with the given text.
        /// </summary>
        public Task SendTextAsync(string @toDomain) {
            XmppSession.PendingStateMachine2 machine = new XmppSession.PendingStateMachine2();
            machine.agent = this;

            machine.Text = @toDomain;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.PendingStateMachine2>(ref machine);
            return machine.builder.Task;
        }

        /// <summary>
        /// Handles one complete stanza synchronously, blocking on each asynchronous handler it
        /// calls.
        /// </summary>
        public void ProcessIncomingXml(string xml) {
            ResponseText = xml;
            // The raw text is reported before the reader parses it, so observers see it even if
            // WriteElement then throws.
            Common.SyncExtensions.WaitSync(NotifyProgressAsync(1, xml, GetCancelToken()));
            // Loads the stanza into the shared reader. The three reads that follow come from its
            // root node.
            reader.WriteElement(xml, true);
            string text = reader.GetNodeValue();
            string text2 = reader.GetNodeNamespace();
            string text3 = reader.GetNodeLocalName();
            // Marks whether this stanza is the reply a caller is waiting for. It stays false when
            // awaitingReply is off.
            bool flag = false;
            if (awaitingReply) {
                // With expectation lists, the stanza matches when, for some index k, its local
                // name equals expectedNamespaces[k] and its value equals expectedNames[k]. For
                // example, with ["ns1","ns2"] and ["success","failure"], a failure element in ns2
                // matches at k = 1. If only expectedNames is set, reading
                // expectedNamespaces.Length throws.
                if ((expectedNames != null && expectedNames.Length != 0) || (expectedNamespaces != null && expectedNamespaces.Length != 0)) {
                    int num = 0;
                    while (num < expectedNamespaces.Length && !flag) {
                        if (StringUtil.AreEqual(text3, expectedNamespaces[num])) {
                            flag = StringUtil.AreEqual(text, expectedNames[num]);
                        }
                        num++;
                    }
                } else {
                    // Without lists, the reader goes back to the root. An iq matches only when its
                    // id equals lastRequestId and its type is result, so an iq with that id and
                    // type error does not match. Any non-iq stanza counts as the reply.
                    reader.ValidateXPath("/");
                    if (IsElement( "iq")) {
                        string sId = reader.GetAttribute( "id");
                        string sType = reader.GetAttribute( "type");
                        flag = (StringUtil.AreEqual(sId, lastRequestId) && StringUtil.AreEqual(sType, "result"));
                    } else {
                        flag = true;
                    }
                }
            }
            try {
                if ( StringUtil.AreEqual(text, "stream:features")) {
                    ProcessStreamFeatures();
                } else if ( StringUtil.AreEqual(text, "presence")) {
                    Common.SyncExtensions.WaitSync(HandlePresenceAsync());
                } else if ( StringUtil.AreEqual(text, "message")) {
                    Common.SyncExtensions.WaitSync(HandleMessageAsync(xml));
                } else if ( StringUtil.AreEqual(text, "iq")) {
                    Common.SyncExtensions.WaitSync(HandleIqAsync());
                } else if ( StringUtil.AreEqual(text, "stream:error") && !flag) {
                    Common.SyncExtensions.WaitSync(CloseStreamAsync(false));
                } else if ( StringUtil.AreEqual(text2, "stream:stream")) {
                    string text4 = "XML data is invalid: encountered unknown root element tag \"" + reader.GetNodeValue() + "\".";
                    OnError(new MailException(BadXmlErrorCode, text4));
                }
            } catch (MailException @event) {
                if (flag) {
                    OnError(@event);
                } else {
                    Common.SyncExtensions.WaitSync(ReportErrorAsync(@event));
                }
            }
            // The wait is released only by a matching stanza, so unrelated traffic never clears
            // it.
            if (awaitingReply && flag) {
                expectedNames = (expectedNamespaces = null);
                awaitingReply = false;
            }
            // Runs after every stanza that gets this far, whether or not it matched.
            NetworkHelpers.ResetHandle(waitHandle);
        }

        /// <summary>
        /// Forwards message as the Priority of a BuddyUpdateStateMachine.
        /// </summary>
        public Task SetPriorityAsync(int message) {
            XmppSession.BuddyUpdateStateMachine machine = new XmppSession.BuddyUpdateStateMachine();
            machine.Owner = this;

            machine.Priority = message;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.BuddyUpdateStateMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Gives a ConnectionStatusStateMachine the request, scheme, user and cancellation token.
        /// </summary>
        public override Task ConnectThroughProxyAsync(string @request, int @authenticationScheme, string @user, string @password, CancellationToken token) {
            XmppSession.ConnectionStatusStateMachine machine = new XmppSession.ConnectionStatusStateMachine();
            machine.Owner = this;

            machine.Request = @request;

            machine.Scheme = @authenticationScheme;

            machine.User = @user;

            machine.Token = token;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.ConnectionStatusStateMachine>(ref machine);
            return machine.Builder.Task;
        }
        
        /// <summary>
        /// Passes the code and message to a ConnectedNotifyStateMachine as Code and Message.
        /// </summary>
        public override Task SendReplyAsync(int @exceptionCode, string @exceptionMessage) {
            XmppSession.ConnectedNotifyStateMachine machine = new XmppSession.ConnectedNotifyStateMachine();
            machine.Owner = this;

            machine.Code = @exceptionCode;

            machine.Message = @exceptionMessage;

            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.State = -1;
            machine.Builder.Start<XmppSession.ConnectedNotifyStateMachine>(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Passes the code and message to a DisconnectStateMachine as Code and Reason.
        /// </summary>
        public override Task SendAuthenticationAsync(int @exceptionCode, string @exceptionMessage) {
            XmppSession.DisconnectStateMachine machine = new XmppSession.DisconnectStateMachine();
            machine.owner = this;

            machine.Code = @exceptionCode;

            machine.Reason = @exceptionMessage;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.DisconnectStateMachine>(ref machine);
            return machine.builder.Task;
        }

        /// <summary>
        /// Starts a DisconnectMachine bound to this session.
        /// </summary>
        public override Task ReadGreetingAsync() {
            XmppSession.DisconnectMachine machine = new XmppSession.DisconnectMachine();
            machine.owner = this;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.DisconnectMachine>(ref machine);
            return machine.builder.Task;
        }

        /// <summary>
        /// Awaits the progress notification and normalizes failures. SecurityException passes
        /// through, and every other exception becomes a MailException with the same message,
        /// keeping the code from a MailException or using 104 otherwise. For example,
        /// InvalidOperationException("x") becomes MailException(104, "x"), and a cancelled token
        /// also surfaces as code 104.
        /// </summary>
        public override async Task SendErrorAsync(int messageType, string messageXml, CancellationToken token) {
            try {
                await NotifyProgressAsync(messageType, messageXml, token);
            } catch (SecurityException e) {
                throw e;
            }
            catch (Exception e) {
                MailException mailError = e as MailException;
                throw new MailException(mailError == null ? 104 : mailError.Code, e.Message);
            }
        }

        /// <summary>
        /// Does nothing when no errorSink is set. Otherwise it blocks until FireError completes,
        /// using the session's cancellation token.
        /// </summary>
        public override void OnProxyError(int @code, string @description) {
            if (errorSink != null) {
                Common.SyncExtensions.WaitSync(errorSink.FireError(@code, @description, GetCancelToken()));
            }
        }

        /// <summary>
        /// Copies the eight arguments, in order, onto a MessageInStateMachine as MessageType,
        /// JidText, Flags, Subject, Body, Thread, Language and Id.
        /// </summary>
        public Task SendRegistrationAsync(string @fileName, string @fileDescription, int @fileSize, string @iqId, string @methodId, string @profileId, string @initiatorJID, string @recipientJID) {
            XmppSession.MessageInStateMachine machine = new XmppSession.MessageInStateMachine();
            machine.owner = this;

            machine.MessageType = @fileName;

            machine.JidText = @fileDescription;

            machine.Flags = @fileSize;

            machine.Subject = @iqId;

            machine.Body = @methodId;

            machine.Thread = @profileId;

            machine.Language = @initiatorJID;

            machine.Id = @recipientJID;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.MessageInStateMachine>(ref machine);
            return machine.builder.Task;
        }
        
        /// <summary>
        /// Shared notification path used by SendStreamOpen, ProcessIncomingXml and SendErrorAsync.
        /// It passes the type as TrailId and the XML as Target to a PITrailStateMachine.
        /// </summary>
        public override Task NotifyProgressAsync(int messageType, string messageXml, CancellationToken token) {
            XmppSession.PITrailStateMachine machine = new XmppSession.PITrailStateMachine();
            machine.owner = this;

            machine.TrailId = messageType;

            machine.Target = messageXml;

            machine.Token = token;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.PITrailStateMachine>(ref machine);
            return machine.builder.Task;
        }
                
        /// <summary>
        /// Passes the five values to an IqStateMachine as Type, Id, To, From and Flags.
        /// </summary>
        public Task SendDataFormAsync(string @id, string @response, string @fileHash, string @user, bool[] @accepted) {
            XmppSession.IqStateMachine machine = new XmppSession.IqStateMachine();
            machine.owner = this;

            machine.Type = @id;

            machine.Id = @response;

            machine.To = @fileHash;

            machine.From = @user;

            machine.Flags = @accepted;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.IqStateMachine>(ref machine);
            return machine.builder.Task;
        }
        
        /// <summary>
        /// Starts a FlushMachine bound to this session.
        /// </summary>
        public Task FlushAsync2() {
            XmppSession.FlushMachine machine = new XmppSession.FlushMachine();
            machine.agent = this;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.FlushMachine>(ref machine);
            return machine.builder.Task;
        }

        /// <summary>
        /// Feeds option, optionType and optionValue to a PresenceStateMachine as From, Show and
        /// Status.
        /// </summary>
        public Task SendChallengeAsync(string @option, int @optionType, string @optionValue) {
            XmppSession.PresenceStateMachine machine = new XmppSession.PresenceStateMachine();
            machine.owner = this;

            machine.From = @option;

            machine.Show = @optionType;

            machine.Status = @optionValue;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.PresenceStateMachine>(ref machine);
            return machine.builder.Task;
        }

        /// <summary>
        /// Passes msg and the flag array to a SendVCardMachine.
        /// </summary>
        public Task SendVCardAsync(string @msg, bool[] @response) {
            XmppSession.SendVCardMachine machine = new XmppSession.SendVCardMachine();
            machine.agent = this;

            machine.fileName = @msg;

            machine.subscriptions = @response;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.SendVCardMachine>(ref machine);
            return machine.builder.Task;
        }
        
        /// <summary>
        /// Maps messageType to direction, step to remoteName, recipientJID to fileName,
        /// downloadURLs to fileNames, fileHash to mimeType, fileSize to fileSize and accepted to
        /// flags on a SendIqQueryMachine.
        /// </summary>
        public Task SendIqQueryAsync(int @messageType, string @step, string @recipientJID, string[] @downloadURLs, string @fileHash, long @fileSize, bool[] @accepted) {
            XmppSession.SendIqQueryMachine machine = new XmppSession.SendIqQueryMachine();
            machine.agent = this;

            machine.direction = @messageType;

            machine.remoteName = @step;

            machine.fileName = @recipientJID;

            machine.fileNames = @downloadURLs;

            machine.mimeType = @fileHash;

            machine.fileSize = @fileSize;

            machine.flags = @accepted;

            machine.builder = AsyncTaskMethodBuilder.Create();
            machine.state = -1;
            machine.builder.Start<XmppSession.SendIqQueryMachine>(ref machine);
            return machine.builder.Task;
        }
    }
}
