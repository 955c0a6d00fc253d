/*
 * Verifies and removes signatures in an Office document handled by the OfficeSignatureComponent
 * base class. Verify and Unsign each open a component session, work on FDocument's signature
 * handlers and end the session in a finally block, so the session is closed even when a step
 * fails. An error that is already a SecureBlackboxErrorBase passes through unchanged; any other
 * exception is rewrapped with the message "Operation failed".
 */
using System;

namespace Core
{
	[TypeInfoAttribute("OfficeVerifier", 4356, "")]
	public class OfficeVerifier2 : OfficeSignatureComponent
	{
		/// <summary>
		/// Forwards the document-loaded flags only when a listener is set.
		/// </summary>
		protected internal override void OnDocumentLoaded(bool[] flags)
		{
			if (Listener != null) {
				(Listener as IDocumentLoadEvents).FireDocumentLoaded(flags);
			}
		}
		public OfficeVerifier2(object owner, object container) : base(owner, container)
		{
			if (owner is IDocumentLoadEvents) {
				// The owner is checked against IDocumentLoadEvents and stored as the listener
				// through the same interface.
				Listener = owner as IDocumentLoadEvents;
			}
			// Closing starts true; Verify turns it off only while it opens its own session.
			Label = "OfficeVerifier";
			Closing = true;
		}
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		[MethodInfoAttribute("Open")]
		public void Open(bool reopen)
		{
			OfficeVerifier2 self = this;
			self.BeginComponentSession(reopen);
		}
		[MethodInfoAttribute("Close")]
		public void Close(bool saveChanges)
		{
			OfficeVerifier2 self = this;
			self.EndSession(saveChanges);
		}
		[MethodInfoAttribute("Verify")]
		public void Verify()
		{
			OfficeVerifier2 self = this;
			{
				try {
					ClientAuthRequestedFlag = false;
					BindActiveStores();
					int i;
					{
						// Closing is saved and cleared so that BeginComponentSession runs with
						// Closing false. The finally block restores the previous value even if
						// opening throws.
						bool closing = Closing;
						Closing = false;
						try {
							self.BeginComponentSession(false);
						} finally {
							Closing = closing;
						}
					}
					{
						try {
							ClientAuthRequestedFlag = FDocument.SignatureHandlerCount > 0;
							// Walks handler indices 0 to count-1. For example, count 3 gives a
							// bound of 2, raised to 3, so ValidateSignatureAt sees 0, 1 and 2;
							// count 0 gives a bound of -1 and no pass at all.
							int bound = FDocument.SignatureHandlerCount - 1;
							i = 0;
							if (i <= bound) {
								bound++;
								do {
									self.ValidateSignatureAt(i);
									i++;
								} while (i != bound);
							}
							// After validation, the last NewSignatures entry becomes the active
							// signature and the stores are bound again for it.
							if (NewSignatures.Count > 0) {
								ActiveNewSignature = NewSignatures.GetEntry(NewSignatures.Count - 1);
								BindActiveStores();
								ApplyInfoTypes(ActiveNewSignature.FullUri, 262144);
							}
						} finally {
							// The session is ended without saving and native storages are cleared
							// whether or not validation threw.
							self.EndSession(false);
							self.ClearNativeStorages();
						}
					}
				} catch (SecureBlackboxErrorBase) {
					throw;
				} catch (Exception e) {
					StreamUtils.ThrowWithMessage(e, "Operation failed");
				}
			}
		}
		[MethodInfoAttribute("Unsign")]
		public void Unsign(string signatureName)
		{
			OfficeVerifier2 self = this;
			{
				try {
					// SigningData is emptied before the session is opened.
					SigningData = ValueUtilities.EmptyBytes();
					BindActiveStores();
					int index;
					bool success = false;
					self.BeginComponentSession(true);
					try {
						// The index is looked up in NewSignatures but then used to remove handlers
						// from FDocument.
						// An empty label selects all signatures (-1).
						if (ValueUtilities.IsNullOrEmptyString(signatureName)) {
							index = -1;
						} else {
							index = NewSignatures.IndexOf(TspHelpers.ToSequenceName(signatureName));
							if (index < 0) {
								TspHelpers.RaiseInvalidEntityLabel();
							}
						}
						// Valid indices run from -1 (all) up to count-1; for example, with two
						// handlers an index of 2 fails.
						if (index < -1 || index >= FDocument.SignatureHandlerCount)
							ValueUtilities.ThrowError("Failed to load signature data");
						if (index >= 0) {
							FDocument.RemoveSignature(index);
						} else {
							// Removes from the highest index down, so every remaining index stays
							// in range.
							while (FDocument.SignatureHandlerCount > 0) {
								FDocument.RemoveSignature(FDocument.SignatureHandlerCount - 1);
							}
						}
						success = true;
					} finally {
						// success is true only after the removal finished, and EndNestedSession
						// receives that value.
						self.EndNestedSession(success);
					}
				} catch (SecureBlackboxErrorBase) {
					throw;
				} catch (Exception e) {
					StreamUtils.ThrowWithMessage(e, "Operation failed");
				}
			}
		}
		public override ComponentBase.ValueConverter GetConverter()
		{
			return OfficeVerifier2.OfficeVerifierFactory.Instance90;
		}
		public class OfficeVerifierFactory : DefaultComponentFactory
		{
			public static readonly OfficeVerifierFactory Instance90;
			protected internal OfficeVerifierFactory()
			{
			}
			static OfficeVerifierFactory()
			{
				Instance90 = new OfficeVerifierFactory();
			}
			public override Type GetComponentType()
			{
				return typeof(OfficeVerifier2);
			}
			/// <summary>
			/// Each call builds a new OfficeVerifier2; Instance90 is the shared factory that
			/// GetConverter returns.
			/// </summary>
			public override object CreateComponent(object owner, object container)
			{
				return new OfficeVerifier2(owner, container);
			}
		}
	}
}
