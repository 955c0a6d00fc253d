/*
 * Builds a plain-text MIME message with optional file attachments for an `ActionRunner` send. Part
 * 0 of `mimeMessage` holds the body text. A send first claims `currentAction` under `syncRoot`.
 * `ComposeAsync` then appends the attachments as parts and places the encoded result either in a
 * temporary file, whose path becomes the local path, or in the body string; after that
 * `DelayAsync4(3)` is awaited. A `finally` block clears `prepared`, deletes any temporary file and
 * frees the action slot. Transfer and error callbacks go to `ITransferEvents` only when the events
 * object implements it.
 */
using Common;
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	#pragma warning disable CS0169

	internal class MessageComposer : ActionRunner {
		internal const int StateIdle = 0;
		internal const int StateBusy = 1;
		/// <summary>
		/// Stays null when the events object does not implement `ITransferEvents`, and every
		/// forwarding method below then does nothing.
		/// </summary>
		private ITransferEvents EventInterface;
		/// <summary>
		/// Is 0 when idle and 1 while a send runs; `RunActionAsync` reads and writes it inside
		/// `lock (syncRoot)`.
		/// </summary>
		private int currentAction;
		private MimeMessage mimeMessage;
		/// <summary>
		/// Is true from the end of composing until the send's `finally` block runs; while it is
		/// set, `SetBodyString`, `AddAttachmentByNameAsync` and `BuildMessageAsync` throw error
		/// 166.
		/// </summary>
		private bool prepared;
		private LocalFile tempFile;
		private bool overrideFilename;
		/// <summary>
		/// Holds the value from `GetRootCharset` after composing, and `GetBodyText` appends it to
		/// the base body text.
		/// </summary>
		private string extraHeaders = "";
		private ObjectList attachments = new ObjectList();
		/// <summary>
		/// Sets the encoding kind for part 0, except when the charset is ISO-2022-JP, which forces
		/// kind 0.
		/// </summary>
		private int messageTextEncoding = 1;

		public MessageComposer(object events, object context) : base(events, context) {
			if (events is ITransferEvents) {
				EventInterface = (ITransferEvents)events;
			}
			Initialize();
		}

		/// <summary>
		/// Rebuilds all state from scratch: a new attachment list, and a new `MimeMessage` holding
		/// one empty part that later serves as part 0 for the body text.
		/// </summary>
		private void Initialize() {
			SetTimeout8(60);
			currentAction = 0;
			extraHeaders = "";
			prepared = false;
			tempFile = null;
			attachments = new ObjectList();
			messageTextEncoding = 1;
			overrideFilename = false;
			mimeMessage = new MimeMessage(null, syncRoot);
			mimeMessage.SetMaxParts(maxParts);
			try {
				mimeMessage.GetParts().Add(new MimePart());
			} catch (MailException) {
			}
		}

		/// <summary>
		/// Reinitializing here discards earlier attachments and body text.
		/// </summary>
		public override async Task ConnectAsync() {
			Initialize();
		}

		/// <summary>
		/// Disposes the current `MimeMessage` but keeps the reference in the field.
		/// </summary>
		public override void OnGuiAvailable(bool value) {
			if (mimeMessage != null) {
				mimeMessage.Dispose();
			}
			base.OnGuiAvailable(value);
		}

		/// <summary>
		/// A flag entry is a query that returns the current value; any other entry stores the value
		/// and returns an empty string. The attachment keys index `attachments` directly, so the
		/// entry must name an existing, non-null item. Unknown keys go to the base class.
		/// </summary>
		protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry) {
			if (entry.KeyEquals("MessageTextEncoding")) {
				if (entry.IsFlag())
					return messageTextEncoding.ToString();
				messageTextEncoding = entry.GetInt();
				return "";
			}
			if (entry.KeyEquals("OverrideFilename")) {
				if (entry.IsFlag())
					return GetOverrideFilename().ToString();
				SetOverrideFilename(entry.GetBool());
				return "";
			}
			if (entry.KeyEquals("AttachmentType")) {
				int typeIndex = entry.GetIndex();
				if (entry.IsFlag())
					return ((Attachment)attachments[typeIndex]).GetAttachmentType();
				((Attachment)attachments[typeIndex]).SetAttachmentType(entry.GetValue());
				return "";
			}
			if (entry.KeyEquals("AttachmentEncoding")) {
				int encodingIndex = entry.GetIndex();
				if (entry.IsFlag())
					return ((Attachment)attachments[encodingIndex]).GetEncoding().ToString();
				((Attachment)attachments[encodingIndex]).SetEncoding(entry.GetInt());
				return "";
			}
			return await base.ProcessOptionAsync(entry).ConfigureAwait(false);
		}

		/// <summary>
		/// Adds an attachment that carries only a name; the other arguments are empty or null.
		/// </summary>
		public async Task AddAttachmentByNameAsync(string attachmentName) {
			if (prepared) {
				throw new MailException(166, "Busy performing current action.");
			}
			await AddAttachmentAsync(new Attachment(attachmentName, "", (StreamAdapter)null, "")).ConfigureAwait(false);
		}

		public override async Task SendMessageAsync() {
			await RunActionAsync(1).ConfigureAwait(false);
		}

		public override async Task InterruptAsync() {
			await RunActionAsync(0).ConfigureAwait(false);
		}

		public override bool IsIdle4() {
			return currentAction == 0;
		}

		public override int GetState() {
			return currentAction;
		}

		protected internal override void ClearFields() {
			if (attachments != null) {
				attachments.Clear();
			}
			base.ClearFields();
		}

		protected internal virtual bool ShouldUseTempFile() {
			return true;
		}

		protected internal async Task ComposeAsync() {
			if (!prepared) {
				await BuildMessageAsync(ShouldUseTempFile()).ConfigureAwait(false);
			}
		}

		public void SetTemplate(string boundary) {
			mimeMessage.SetBoundary(boundary);
		}

		private async Task BuildMessageAsync(bool useTempFile) {
			if (prepared) {
				throw new MailException(166, "Busy performing current action.");
			}
			mimeMessage.RemovePart(1);
			ObjectList parts = mimeMessage.GetParts();
			// Attachments are appended in list order after the parts that remain once
			// `RemovePart(1)` has run.
			for (int i = 0; i < GetAttachmentCount2(); i++) {
				Attachment attachment = (Attachment)attachments[i];
				if (overrideFilename) {
					attachment.SetDisplayName(attachment.GetFileName());
				}
				parts.Add(attachment);
			}
			// With attachments, the whole MIME content takes the place of the body; without any,
			// the body is only the part 0 text and the local path is cleared.
			if (GetAttachmentCount2() > 0) {
				if (useTempFile) {
					tempFile = LocalFile.CreateTemp("ipw", "tmp");
					mimeMessage.SetRootBody(StringUtil.ToBytes(tempFile.GetPath()));
					await mimeMessage.RunActionAsync(3).ConfigureAwait(false);
					extraHeaders = mimeMessage.GetRootCharset();
					// The body string becomes only the MIME preamble here; the encoded content
					// sits in the temporary file set as the local path.
					base.SetBodyString("\r\nThis is a message encoded in MIME format.\r\n\r\n");
					SetLocalPath(tempFile.GetPath());
				}
				else {
					await mimeMessage.SaveMemoryAsync().ConfigureAwait(false);
					extraHeaders = mimeMessage.GetRootCharset();
					// In memory, the body is the preamble followed by the root body decoded with
					// the current charset.
					base.SetBodyString("\r\nThis is a message encoded in MIME format.\r\n\r\n" + StringUtil.GetString(mimeMessage.GetRootBody(), encodingHelper.GetCharset()));
				}
			}
			else {
				extraHeaders = "";
				// Calls the base setter, so part 0 is not re-encoded by this class's override.
				base.SetBodyString(GetBodyString());
				SetLocalPath("");
			}
			prepared = true;
		}

		/// <summary>
		/// Action 0 interrupts, action 1 sends, and any other value is ignored.
		/// </summary>
		private async Task RunActionAsync(int action) {
			if (action == 0) {
				await InterruptInternalAsync().ConfigureAwait(false);
				return;
			}
			if (action != 1) {
				return;
			}
			// The check and the claim happen under one lock, so a second concurrent send throws
			// 166 instead of also proceeding.
			lock (syncRoot) {
				if (currentAction != 0) {
					throw new MailException(166, "Busy performing current action.");
				}
				ResetSession();
				currentAction = action;
			}
			try {
				await ComposeAsync().ConfigureAwait(false);
				await DelayAsync4(3).ConfigureAwait(false);
			}
			finally {
				// Runs whether composing or sending failed or succeeded. A failed delete is
				// reported rather than thrown, so `currentAction` is still reset to 0.
				prepared = false;
				if (tempFile != null) {
					try {
						tempFile.Delete();
					}
					catch (Exception) {
						await ReportExceptionAsync(new MailException(304, "Could not delete temporary file \"" + tempFile.GetName() + "\".")).ConfigureAwait(false);
					}
					tempFile = null;
				}
				lock (syncRoot) {
					currentAction = 0;
				}
			}
		}

		public override string GetBodyText() {
			return base.GetBodyText() + extraHeaders;
		}

		public Attachment GetAttachment(int index) {
			EnsureAttachment(index);
			return (Attachment)attachments[index];
		}

		/// <summary>
		/// An index outside `0..Count-1` throws 202; for example, with 3 attachments, index 3
		/// fails. A null slot inside the range is filled with a new empty `Attachment`.
		/// </summary>
		internal void EnsureAttachment(int index) {
			if (index < 0 || index >= attachments.Count) {
				throw new MailException(202, "Invalid FileAttachmentIndex.");
			}
			if (attachments[index] == null) {
				attachments.SetItem(new Attachment(), index);
			}
		}

		public ObjectList GetAttachments2() {
			return attachments;
		}

		public int GetAttachmentCount2() {
			return attachments.Count;
		}

		public bool GetOverrideFilename() {
			return overrideFilename;
		}

		public void SetOverrideFilename(bool value) {
			overrideFilename = value;
		}

		public async Task AddAttachmentAsync(Attachment attachment) {
			attachments.Add(attachment);
		}

		public void AddAttachment(Attachment attachment) {
			attachments.Add(attachment);
		}

		public async Task RemoveAttachmentAsync(int index) {
			attachments.RemoveAt(index);
		}

		public void RemoveAttachmentAt(int index) {
			attachments.RemoveAt(index);
		}

		/// <summary>
		/// Decodes part 0 with the current charset and returns an empty string if the part cannot
		/// be read.
		/// </summary>
		public override string GetBodyString() {
			try {
				return StringUtil.GetString(mimeMessage.GetPartAt(0).GetBodyBytes(), encodingHelper.GetCharset());
			}
			catch (MailException) {
				return "";
			}
		}

		/// <summary>
		/// The body text always goes into part 0 as `text/plain`. A charset parameter is added
		/// whenever a charset is set. Null text stores `LicenseChecker.Empty` instead of encoded
		/// bytes.
		/// </summary>
		public override void SetBodyString(string text) {
			if (prepared) {
				throw new MailException(166, "Busy performing current action.");
			}
			if (StringUtil.EqualsIgnoreCase("ISO-2022-JP", encodingHelper.GetCharset())) {
				mimeMessage.SetPartEncodingKind(0, 0);
				mimeMessage.SetPartContentId(0, "charset=\"" + encodingHelper.GetCharset() + "\"");
			}
			else {
				if (encodingHelper.GetCharset().Length > 0) {
					mimeMessage.SetPartContentId(0, "charset=\"" + encodingHelper.GetCharset() + "\"");
				}
				mimeMessage.SetPartEncodingKind(0, messageTextEncoding);
			}
			mimeMessage.SetPartContentType(0, "text/plain");
			mimeMessage.SetPartBodyBytes(0, text == null ? LicenseChecker.Empty : encodingHelper.GetBytes(text));
		}

		public override async Task ConnectThroughProxyAsync(string status, int code, string detail, string extra, System.Threading.CancellationToken cancellationToken) {
			if (EventInterface != null) {
				await EventInterface.FireConnectionStatus(status, code, detail, cancellationToken).ConfigureAwait(false);
			}
		}

		public override async Task NotifyProgressAsync(int code, string piTrail, System.Threading.CancellationToken cancellationToken) {
			if (EventInterface != null) {
				await EventInterface.FirePITrail(code, piTrail, cancellationToken).ConfigureAwait(false);
			}
		}

		public override async Task FlushAsync(int transferId, System.Threading.CancellationToken cancellationToken) {
			if (EventInterface != null) {
				await EventInterface.FireStartTransfer(transferId, cancellationToken).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Keeps the latest chunk in `contentBytes` and computes the percentage from the segment of
		/// this transfer at the given offset.
		/// </summary>
		public override async Task WriteAtPositionAsync(int transferId, long offset, byte[] data, System.Threading.CancellationToken cancellationToken) {
			contentBytes = data;
			if (EventInterface != null) {
				await EventInterface.FireTransfer(transferId, offset, Segments[transferId].ComputePercentDone(offset), data, cancellationToken).ConfigureAwait(false);
			}
		}

		public override async Task CloseAsync(int transferId, System.Threading.CancellationToken cancellationToken) {
			if (EventInterface != null) {
				await EventInterface.FireEndTransfer(transferId, cancellationToken).ConfigureAwait(false);
			}
		}

		public override async Task ReportErrorAsync(int errorCode, string message, System.Threading.CancellationToken cancellationToken) {
			if (EventInterface != null) {
				await EventInterface.FireError(errorCode, message, cancellationToken).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Blocks the caller until the error event handler finishes, because this override is
		/// synchronous.
		/// </summary>
		public override void OnProxyError(int errorCode, string message) {
			if (EventInterface != null) {
				SyncExtensions.WaitSync(EventInterface.FireError(errorCode, message, GetCancellationToken()));
			}
		}
	}
}
