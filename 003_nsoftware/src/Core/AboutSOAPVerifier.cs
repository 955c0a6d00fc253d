/*
 * Verifies and edits the signatures in a SOAP message through a component that loads the input
 * document, indexes its signatures, and then validates, extracts or removes them. Open and Close
 * bracket a session with BeginOperation and EndOperation. Verify, GetSignedData and Unsign each
 * work against FSOAPMessage's signature handlers and the NewSignatures list, using a position in
 * that list as a handler index. The shared Flags counter decides whether Verify must load the
 * document itself and whether Unsign must rebuild the signature list. A nested descriptor
 * singleton creates instances, and the second namespace holds the public exception and
 * event-argument types for an SSH client.
 */
using System;

namespace Core
{
    [TypeInfoAttribute("SOAPVerifier", 924, "")]
    public class SoapVerifier : SoapSignatureComponent
    {

        /// <summary>
        /// Listener is only assigned when input is a HostHandle; the as-cast leaves it null if that
        /// handle does not also implement ISignatureValidationEvents2.
        /// </summary>
        public SoapVerifier(object input, object param) : base(input, param)
        {
            if (input is HostHandle)
                Listener = input as ISignatureValidationEvents2;
            Label = "SOAPVerifier";
            // Label names the component as the same "SOAPVerifier" string used in the type
            // attribute above.
            Closing = true;
        }

        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        [MethodInfoAttribute("Open")]
        public void Open()
        {
            BeginOperation();
        }


        /// <summary>
        /// The command flag is passed straight to EndOperation, which ends the session that Open
        /// began.
        /// </summary>
        [MethodInfoAttribute("Close")]
        public void Close(bool command)
        {
            EndOperation(command);
        }

        /// <summary>
        /// Copies the data covered by one reference of one signature into SigningData. The
        /// signature is picked by its label and the reference by its zero-based position in that
        /// signature's reference list.
        /// </summary>
        [MethodInfoAttribute("GetSignedData")]
        public void GetSignedData(string index, int reference)
        {
            // SigningData is cleared before any lookup, so a failed call leaves it empty rather
            // than holding the previous result.
            SigningData = ValueUtilities.EmptyBytes();
            try
            {
                BeginOperation();
                try
                {
                    // The label is converted and looked up in NewSignatures. The position found
                    // there is then used directly as an index into FSOAPMessage's handlers, so the
                    // two lists must stay in the same order.
                    int signatureIndex = NewSignatures.IndexOf(TspHelpers.ToSequenceName(index));
                    if (signatureIndex < 0)
                    {
                        TspHelpers.RaiseInvalidEntityLabel();
                    }

                    // A label can exist in NewSignatures while the message has fewer handlers;
                    // this check keeps the indexer on the next line in range.
                    if (signatureIndex >= FSOAPMessage.SignatureHandlerCount)
                    {
                        ValueUtilities.ThrowError("Failed to load signature data");
                    }

                    var handler = FSOAPMessage[signatureIndex];
                    // Only handlers derived from TElXMLSOAPBaseSignatureHandler expose References,
                    // so any other handler type is rejected with a coded error before the cast.
                    if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
                    {
                        ValueUtilities.ThrowWithCode(33554436, "Unsupported signature type");
                    }

                    var signature = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
                    // Accepts 0 through Count-1; for a signature with 2 references, reference 2 or
                    // -1 fails here.
                    if ((reference < 0) || (reference >= signature.References.Count))
                    {
                        ValueUtilities.ThrowError("Index out of bounds");
                    }

                    var signatureReference = signature.References[reference];
                    // The referenced data is turned into a byte array using the proxy, the second
                    // input stream and the temporary directory, and the result becomes the
                    // method's output.
                    SigningData = StreamUtils.SaveBytesData(signatureReference.GetReferencedData(1), ProxyHost, InputStream2, TempDirectory);
                }
                finally
                {
                    // Runs on every exit from the inner block, whether the lookup succeeded or
                    // threw, so Flags is lowered even after an error.
                    Flags--;
                }
            }
            catch (SecureBlackboxErrorBase)
            {
                // Library errors pass through unchanged; any other exception is wrapped with a
                // generic message below.
                throw;
            }
            catch (Exception ex)
            {
                StreamUtils.ThrowWithMessage(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Validates every signature in the message, loading the document and signatures first when
        /// no operation is open.
        /// </summary>
        [MethodInfoAttribute("Verify")]
        public void Verify()
        {
            // Reset before anything else, so a load failure leaves the flag false.
            ClientAuthRequestedFlag = false;
            // Flags of zero means no session is active, so the input document and its signature
            // list must be loaded here. Inside an Open/Close session the already loaded message is
            // reused.
            if (Flags == 0)
            {
                LoadInputDocument();
                try
                {
                    LoadSignatures();
                    NotifyMessageLoaded();
                }
                catch (SecureBlackboxErrorBase)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Load errors other than library errors are reported as a failure to load the
                    // file.
                    StreamUtils.ThrowWithMessage(ex, "Failed to load the file");
                }
            }

            // Raised for the duration of validation and lowered in the finally block, so the
            // session count is the same after the call as before it.
            Flags++;
            try
            {
                // True exactly when the message holds at least one signature handler.
                ClientAuthRequestedFlag = FSOAPMessage.SignatureHandlerCount > 0;
                int i = 0;
                // The loop runs only when at least one handler exists. With 3 handlers count
                // starts at 2, the guard 0 <= 2 passes, count becomes 3, and ValidateSignature is
                // called for 0, 1 and 2. With 0 handlers count is -1 and the loop is skipped.
                int count = FSOAPMessage.SignatureHandlerCount - 1;
                if (i <= count)
                {
                    count++;
                    do
                    {
                        ValidateSignature(i);
                        i++;
                    } while (i != count);
                }
            }
            finally
            {
                Flags--;
                // Native storages are cleared on every exit, including when a validation throws.
                ClearNativeStorages();
            }
        }

        /// <summary>
        /// Removes one signature, picked by label, or every signature when the label is null or
        /// empty.
        /// </summary>
        [MethodInfoAttribute("Unsign")]
        public void Unsign(string index)
        {
            // As in GetSignedData, SigningData is emptied first.
            SigningData = ValueUtilities.EmptyBytes();
            try
            {
                bool ok = false;
                BeginOperation();
                try
                {
                    int SignatureIndex;
                    if (ValueUtilities.IsNullOrEmptyString(index))
                    {
                        // -1 is the marker for removing every signature.
                        SignatureIndex = -1;
                    }
                    else
                    {
                        SignatureIndex = NewSignatures.IndexOf(TspHelpers.ToSequenceName(index));
                        if (SignatureIndex < 0)
                        {
                            TspHelpers.RaiseInvalidEntityLabel();
                        }
                    }

                    // -1 passes this check as the remove-all case, while a label whose position
                    // exceeds the handler count is rejected.
                    if ((SignatureIndex < -1) || (SignatureIndex >= FSOAPMessage.SignatureHandlerCount))
                    {
                        ValueUtilities.ThrowError("Failed to load signature data");
                    }

                    if (SignatureIndex >= 0)
                    {
                        FSOAPMessage.RemoveSignature(SignatureIndex);
                    }
                    else
                    {
                        // Removal always takes the last handler, so the indexes of the remaining
                        // handlers do not shift while the loop empties the message.
                        while (FSOAPMessage.SignatureHandlerCount > 0)
                        {
                            FSOAPMessage.RemoveSignature(FSOAPMessage.SignatureHandlerCount - 1);
                        }
                    }

                    // When an enclosing session is still open after this call, the signature list
                    // is rebuilt so that its labels match the handlers that remain.
                    if (Flags > 1)
                    {
                        LoadSignatures();
                    }

                    ok = true;
                }
                finally
                {
                    // ok is only set after every step has finished, so a throw ends the operation
                    // with false.
                    EndOperation(ok);
                }
            }
            catch (SecureBlackboxErrorBase)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Exceptions that are not library errors are rethrown with a generic message,
                // while library errors pass through unchanged above.
                StreamUtils.ThrowWithMessage(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Every instance returns the same shared descriptor.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return SoapVerifierDescriptor.Instance75;
        }

        /// <summary>
        /// Descriptor that tells the component framework which type it builds and how to construct
        /// it.
        /// </summary>
        public class SoapVerifierDescriptor : SoapSignatureComponent.ComponentFactory
        {
            /// <summary>
            /// Assigned once in the static constructor and shared by all callers.
            /// </summary>
            public static readonly SoapVerifierDescriptor Instance75;

            static SoapVerifierDescriptor()
            {
                Instance75 = new SoapVerifierDescriptor();
            }

            protected internal SoapVerifierDescriptor()
            {
            }

            public override System.Type GetComponentType()
            {
                return typeof(SoapVerifier);
            }

            /// <summary>
            /// Passes both arguments unchanged to the SoapVerifier constructor, so input decides
            /// whether a listener is attached.
            /// </summary>
            public override object CreateComponent(object input, object param)
            {
                return new SoapVerifier(input, param);
            }
        }
    }
}
namespace nsoftware.SecureBlackbox
{
/// <summary>
/// This class provides editing capabilities for the component's About property.
/// </summary>
/// <exclude/>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutSOAPVerifierTypeEditor : Core.TypeEditorBase
    {
        public AboutSOAPVerifierTypeEditor() : base()
        {
        }
    }
    /// <summary>
    /// Exception type for SSH client errors. Besides the standard message and inner-exception
    /// constructors it has an internal one that wraps a library error object.
    /// </summary>
    [System.Serializable]
    public class SecureBlackboxSSHClientException : SecureBlackboxException
    {
        public SecureBlackboxSSHClientException() : base()
        {
        }
        public SecureBlackboxSSHClientException(string msg) : base(msg)
        {
        }
        public SecureBlackboxSSHClientException(string msg, Exception e) : base(msg, e)
        {
        }
        internal SecureBlackboxSSHClientException(Core.SecureBlackboxErrorBase e) : base(e)
        {
        }
    }
    /// <summary>
    /// Event arguments for an intercept call. OpId, Id and Obj are read-only to handlers, and
    /// Charset is the only member a handler can change.
    /// </summary>
    public class SSHClientSupercoreInterceptEventArgs : EventArgs
    {
        internal string _charset;
        internal int _opId;
        internal string _id;
        internal Object _obj;
        public int OpId { get { return _opId; } }
        public string Id { get { return _id; } }
        public Object Obj { get { return _obj; } }
        public string Charset { get { return _charset; } set { _charset = value; } }
        public SSHClientSupercoreInterceptEventArgs() : base() { }
    }
    /// <summary>
    /// From here on, each event-argument class stores its values in internal fields and exposes
    /// them through read-only properties, except where a property has a setter for the handler to
    /// fill in.
    /// </summary>
    public class SSHClientAuthAttemptEventArgs : EventArgs
    {
        internal string Charset;
        internal int _AuthType;
        public int AuthType { get { return _AuthType; } }
        public SSHClientAuthAttemptEventArgs() : base() { }
    }
    public class SSHClientAuthFailedEventArgs : EventArgs
    {
        internal string Charset;
        internal int _AuthenticationType;
        public int AuthenticationType { get { return _AuthenticationType; } }
        public SSHClientAuthFailedEventArgs() : base() { }
    }
    public class SSHClientAuthSucceededEventArgs : EventArgs
    {
        internal string Charset;
        public SSHClientAuthSucceededEventArgs() : base() { }
    }
    public class SSHClientBannerEventArgs : EventArgs
    {
        internal string Charset;
        internal byte[] _Text;
        internal byte[] _Language;
        public byte[] Text { get { return _Text; } }
        public byte[] Language { get { return _Language; } }
        public SSHClientBannerEventArgs() : base() { }
    }
    public class SSHClientCommandCompletedEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Command;
        internal int _ExitStatus;
        internal string _ExitMessage;
        internal string _ExitSignal;
        public string Command { get { return _Command; } }
        public int ExitStatus { get { return _ExitStatus; } }
        public string ExitMessage { get { return _ExitMessage; } }
        public string ExitSignal { get { return _ExitSignal; } }
        public SSHClientCommandCompletedEventArgs() : base() { }
    }
    public class SSHClientCommandStartEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Command;
        public string Command { get { return _Command; } }
        public SSHClientCommandStartEventArgs() : base() { }
    }
    public class SSHClientConnectEventArgs : EventArgs
    {
        internal string Charset;
        public SSHClientConnectEventArgs() : base() { }
    }
    public class SSHClientDataReceivedEventArgs : EventArgs
    {
        internal string Charset;
        internal int _Channel;
        internal int _BytesReceived;
        internal int _TotalBytesPending;
        public int Channel { get { return _Channel; } }
        public int BytesReceived { get { return _BytesReceived; } }
        public int TotalBytesPending { get { return _TotalBytesPending; } }
        public SSHClientDataReceivedEventArgs() : base() { }
    }
    public class SSHClientDataSentEventArgs : EventArgs
    {
        internal string Charset;
        internal int _BytesSent;
        internal int _BytesPending;
        public int BytesSent { get { return _BytesSent; } }
        public int BytesPending { get { return _BytesPending; } }
        public SSHClientDataSentEventArgs() : base() { }
    }
    public class SSHClientDisconnectEventArgs : EventArgs
    {
        internal string Charset;
        internal int _CloseReason;
        public int CloseReason { get { return _CloseReason; } }
        public SSHClientDisconnectEventArgs() : base() { }
    }
    public class SSHClientErrorEventArgs : EventArgs
    {
        internal string Charset;
        internal int _ErrorCode;
        internal string _Description;
        public int ErrorCode { get { return _ErrorCode; } }
        public string Description { get { return _Description; } }
        public SSHClientErrorEventArgs() : base() { }
    }
    public class SSHClientExternalSignEventArgs : EventArgs
    {
        internal string Charset;
        internal string _OperationId;
        internal string _HashAlgorithm;
        internal string _Pars;
        internal string _Data;
        internal string _SignedData;
        public string OperationId { get { return _OperationId; } }
        public string HashAlgorithm { get { return _HashAlgorithm; } }
        public string Pars { get { return _Pars; } }
        public string Data { get { return _Data; } }
        /// <summary>
        /// SignedData is the only settable member of this class; a handler can use it to return the
        /// result of the external signing.
        /// </summary>
        public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
        public SSHClientExternalSignEventArgs() : base() { }
    }
    public class SSHClientKnownKeyReceivedEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Algorithm;
        internal int _Bits;
        internal string _FingerprintSHA256;
        public string Algorithm { get { return _Algorithm; } }
        public int Bits { get { return _Bits; } }
        public string FingerprintSHA256 { get { return _FingerprintSHA256; } }
        public SSHClientKnownKeyReceivedEventArgs() : base() { }
    }
    public class SSHClientNotificationEventArgs : EventArgs
    {
        internal string Charset;
        internal string _EventID;
        internal string _EventParam;
        public string EventID { get { return _EventID; } }
        public string EventParam { get { return _EventParam; } }
        public SSHClientNotificationEventArgs() : base() { }
    }
    public class SSHClientPasswordChangeRequestEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Prompt;
        internal string _NewPassword;
        internal bool _Cancel;
        public string Prompt { get { return _Prompt; } }
        /// <summary>
        /// NewPassword and Cancel are both writable, so a handler can either supply a new password
        /// or cancel the change.
        /// </summary>
        public string NewPassword { get { return _NewPassword; } set { _NewPassword = value; } }
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
        public SSHClientPasswordChangeRequestEventArgs() : base() { }
    }
    public class SSHClientPrivateKeyNeededEventArgs : EventArgs
    {
        internal string Charset;
        internal bool _Skip;
        /// <summary>
        /// Skip is the only value a handler can set in this class.
        /// </summary>
        public bool Skip { get { return _Skip; } set { _Skip = value; } }
        public SSHClientPrivateKeyNeededEventArgs() : base() { }
    }
    public class SSHClientUnknownKeyReceivedEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Algorithm;
        internal int _Bits;
        internal string _FingerprintSHA256;
        internal int _Action;
        public string Algorithm { get { return _Algorithm; } }
        public int Bits { get { return _Bits; } }
        public string FingerprintSHA256 { get { return _FingerprintSHA256; } }
        /// <summary>
        /// Action is writable and Algorithm, Bits and the fingerprint are read-only, so a handler
        /// can set Action after inspecting the unknown key.
        /// </summary>
        public int Action { get { return _Action; } set { _Action = value; } }
        public SSHClientUnknownKeyReceivedEventArgs() : base() { }
    }
    /// <summary>
    /// Unlike the other event-argument classes here, this one has no Charset field; it carries only
    /// an error code and a description.
    /// </summary>
    public class SSHClientAsyncCompletedEventArgs : EventArgs
    {
        internal int _ErrorCode;
        internal string _Description;
        public int ErrorCode { get { return _ErrorCode; } }
        public string Description { get { return _Description; } }
        public SSHClientAsyncCompletedEventArgs() : base() { }
    }
}
