/*
 * XmlVerifier checks the signatures in an XML document. RunVerification loads the input and
 * signatures only when Flags is 0. It then validates every entry of FVerifiers in order and binds
 * the last entry of NewSignatures as the active signature. Unsign removes one or all signatures
 * between BeginOperation and EndOperation. Each event is sent to Listener if it is set, otherwise
 * to EventSink, and dropped if neither is set. Public methods rethrow SecureBlackboxErrorBase
 * unchanged and wrap other exceptions with a message.
 */
using System;
using System.Linq;
namespace Core {
[TypeInfoAttribute("XMLVerifier",1796,"")]
public class XmlVerifier : XmlSignatureProcessor {
	/// <summary>
	/// Set by AttachOwner only when the owner implements IXmlSignatureEvents; it is consulted only
	/// when Listener is null.
	/// </summary>
	protected internal IXmlSignatureEvents EventSink;
	internal void ResetOptions() {}
	protected internal virtual void AttachOwner(object owner) {
		if (owner is IXmlSignatureEvents) {
			EventSink = (IXmlSignatureEvents) owner;
		}
	}
	/// <summary>
	/// The detached flag is passed unchanged to every ValidateSignatureAt call.
	/// </summary>
	protected internal void RunVerification(bool detached) {
		XmlVerifier self = this;
		ClientAuthRequestedFlag = false;
		int index;
		// A nonzero Flags skips loading, and the signatures already in FVerifiers are validated as
		// they are.
		if (Flags == 0) {
			self.LoadInputDocument();
			try {
				self.LoadSignatures();
				self.NotifyDocumentLoaded();
			}
			catch(SecureBlackboxErrorBase) {
				throw;
			}
			catch(global::System.Exception ex) {
				StreamUtils.ThrowWithMessage(ex,"Failed to load the file");
			}
		}
		// Flags is raised for the validation pass and lowered in the finally block, so its value
		// is restored even when validation throws.
		Flags++;
		try {
			ClientAuthRequestedFlag = FVerifiers.Count > 0;
			int last = FVerifiers.Count - 1;
			index = 0;
			// With Count 3, last becomes 2 and then 3, so indices 0, 1 and 2 are validated. With
			// Count 0, last is -1 and the loop is skipped.
			if (index <= last) {
				last++;
				do {
					self.ValidateSignatureAt(index,detached);
					index++;
				}
				while (index != last);
			}
			// Only the most recently added new signature becomes active and has its stores and
			// info types applied.
			if (NewSignatures.Count > 0) {
				ActiveNewSignature = NewSignatures.GetEntry(NewSignatures.Count - 1);
				((XmlSignatureWriter) (object) this).BindActiveStores();
				((XmlSignatureWriter) (object) this).ApplyInfoTypes(ActiveNewSignature.FullUri,131072);
			}
		}
		finally {
			Flags--;
			self.ClearNativeStorages();
			// dataBytes is cleared when a file name is set, or when there is no name but a stream
			// exists. It is kept only when there is neither a name nor a stream.
			if (ValueUtilities.IsNullOrEmptyString(dataFileName) ? StreamUtils.IsNotNull(dataStream) : true) {
				dataBytes = ValueUtilities.EmptyBytes();
			}
		}
	}
	/// <summary>
	/// cancel is an array so the handler can write its decision back to the caller. The other Raise
	/// and Notify methods below use the same Listener-then-EventSink precedence.
	/// </summary>
	protected internal override void RaiseDocumentLoaded(bool[] cancel) {
		if (Listener != null) {
			((object) Listener as IReferenceValidationEvents).FireDocumentLoaded(cancel);
		} else if (EventSink != null) {
			EventSink.FireDocumentLoaded(cancel);
		}
	}
	protected internal override void RaiseReferenceValidated(int referenceIndex,string id,string uri,string refType,bool digestValid) {
		if (Listener != null) {
			((object) Listener as IReferenceValidationEvents).FireReferenceValidated(referenceIndex,id,uri,refType,digestValid);
		} else if (EventSink != null) {
			EventSink.FireReferenceValidated(referenceIndex,id,uri,refType,digestValid);
		}
	}
	protected internal override void NotifySignatureFound(int index,string entityLabel,string issuerRDN,byte[] serialNumber,byte[] subjectKeyID,bool certFound,bool[] validateSignature,bool[] validateChain) {
		if (Listener != null) {
			((object) Listener as IReferenceValidationEvents).FireSignatureFound(index,entityLabel,issuerRDN,serialNumber,subjectKeyID,certFound,validateSignature,validateChain);
		} else if (EventSink != null) {
			EventSink.FireSignatureFound(index,entityLabel,issuerRDN,serialNumber,subjectKeyID,certFound,validateSignature,validateChain);
		}
	}
	protected internal override void NotifySignatureValidated(int index,string entityLabel,string issuerRDN,byte[] serialNumber,byte[] subjectKeyID,int validationResult,bool[] abort) {
		if (Listener != null) {
			((object) Listener as IReferenceValidationEvents).FireSignatureValidated(index,entityLabel,issuerRDN,serialNumber,subjectKeyID,validationResult,abort);
		} else if (EventSink != null) {
			EventSink.FireSignatureValidated(index,entityLabel,issuerRDN,serialNumber,subjectKeyID,validationResult,abort);
		}
	}
	protected internal override void RaiseResolveReference(int referenceIndex,string uri) {
		if (Listener != null) {
			((object) Listener as IReferenceValidationEvents).FireResolveReference(referenceIndex,uri);
		} else if (EventSink != null) {
			EventSink.FireResolveReference(referenceIndex,uri);
		}
	}
	protected internal override void NotifyNotification(string eventId,string eventParam) {
		if (Listener != null) {
			Listener.FireNotification(eventId,eventParam);
		} else if (EventSink != null) {
			EventSink.FireNotification(eventId,eventParam);
		}
	}
	protected internal override void NotifyError(int errorCode,string description) {
		if (Listener != null) {
			Listener.FireError(errorCode,description);
		} else if (EventSink != null) {
			EventSink.FireError(errorCode,description);
		}
	}
	protected internal override string GetConfig(string name) {
		XmlVerifier self = this;
		string result;
		// The name is matched case-insensitively. Any other name is resolved by the base class.
		if (ValueUtilities.EqualsIgnoreCase(name,"SignatureCompliance")) {
			result = self.GetConverter().FormatString(self.GetSignatureFormatName());
		} else {
			result = base.GetConfig(name);
		}
		return result;
	}
	protected internal override void ClearState() {
		XmlVerifier self = this;
		base.ClearState();
		self.ResetOptions();
	}
	/// <summary>
	/// AttachOwner is virtual, so a subclass override runs here, before that subclass's own
	/// constructor body.
	/// </summary>
	public XmlVerifier(object owner,object context) : base(owner,context) {
		XmlVerifier self = this;
		self.AttachOwner(owner);
		Label = "XMLVerifier";
		Closing = true;
		self.ResetOptions();
	}
	[MethodInfoAttribute("Open")]
	public void Open() {
		XmlVerifier self = this;
		self.BeginOperation();
	}
	[MethodInfoAttribute("Close")]
	public void Close(bool saveChanges) {
		XmlVerifier self = this;
		self.EndOperation(saveChanges);
	}
	[MethodInfoAttribute("Verify")]
	public void Verify() {
		XmlVerifier self = this;
		try {
			self.RunVerification(false);
		}
		catch(SecureBlackboxErrorBase) {
			throw;
		}
		catch(global::System.Exception ex) {
			StreamUtils.ThrowWithMessage(ex,"Failed to verify data");
		}
	}
	[MethodInfoAttribute("VerifyDetached")]
	public void VerifyDetached() {
		XmlVerifier self = this;
		try {
			self.RunVerification(true);
		}
		catch(SecureBlackboxErrorBase) {
			throw;
		}
		catch(global::System.Exception ex) {
			StreamUtils.ThrowWithMessage(ex,"Failed to verify data");
		}
	}
	[MethodInfoAttribute("Unsign")]
	public void Unsign(string sigLabel) {
		XmlVerifier self = this;
		SigningData = ValueUtilities.EmptyBytes();
		try {
			SBXMLSig.TElXMLVerifier verifier;
			int i;
			int sigIndex;
			bool success = false;
			self.BeginOperation();
			try {
				// An empty label selects all signatures (-1). Any other label is mapped to a
				// sequence name and looked up among NewSignatures; no match raises the
				// invalid-label error.
				if (ValueUtilities.IsNullOrEmptyString(sigLabel)) {
					sigIndex = -1;
				} else {
					// The position found in NewSignatures is then used as an index into
					// FVerifiers.
					sigIndex = NewSignatures.IndexOf(TspHelpers.ToSequenceName(sigLabel));
					if (sigIndex < 0) {
						TspHelpers.RaiseInvalidEntityLabel();
					}
				}
				// This accepts -1 or any index below FVerifiers.Count. For example, with Count 2,
				// index 2 is rejected.
				if ((sigIndex < -1) ? true : (sigIndex >= FVerifiers.Count)) {
					ValueUtilities.ThrowError("Failed to load signature data");
				}
				if (sigIndex >= 0) {
					verifier = FVerifiers[sigIndex] as SBXMLSig.TElXMLVerifier;
					verifier.RemoveSignature();
				} else {
					// Removal runs from the last index down to 0. With Count 3, i takes the values
					// 2, 1 and 0, and the loop stops when i reaches -1.
					int stop = 0;
					i = FVerifiers.Count - 1;
					if (i >= stop) {
						stop--;
						do {
							verifier = FVerifiers[i] as SBXMLSig.TElXMLVerifier;
							verifier.RemoveSignature();
							i--;
						}
						while (i != stop);
					}
				}
				// The signature list is rebuilt only when Flags shows an operation beyond the one
				// begun here.
				if (Flags > 1) {
					self.LoadSignatures();
				}
				success = true;
			}
			finally {
				// success stays false if any step above throws, so EndOperation receives false in
				// that case.
				self.EndOperation(success);
			}
		}
		catch(SecureBlackboxErrorBase) {
			throw;
		}
		catch(global::System.Exception ex) {
			StreamUtils.ThrowWithMessage(ex,"Operation failed");
		}
	}
	public override ComponentBase.ValueConverter GetConverter() {
		return XmlVerifier.XmlVerifierDescriptor.Instance81;
	}
	public class XmlVerifierDescriptor : XmlSignatureProcessor.ComponentFactory {
		/// <summary>
		/// Created once by the static constructor. GetConverter returns this shared instance.
		/// </summary>
		public static readonly XmlVerifier.XmlVerifierDescriptor Instance81;
		protected internal XmlVerifierDescriptor() {}
		static XmlVerifierDescriptor() {
			XmlVerifier.XmlVerifierDescriptor.Instance81 = new XmlVerifier.XmlVerifierDescriptor();
		}
		public override System.Type GetComponentType() {
			return typeof (XmlVerifier);
		}
		public override object CreateComponent(object owner,object context) {
			return new XmlVerifier(owner,context);
		}
	}
}
}
