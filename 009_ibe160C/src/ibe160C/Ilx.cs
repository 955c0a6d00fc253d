using System;

namespace ibe160C
{
    /// <summary>
    /// A class representing an AS2 message disposition notification (receipt).
    /// </summary>
    /// <remarks>
    /// The receipt is parsed from a MIME message. If the message is signed, the signature protocol
    /// is recorded and the signed content is parsed. The human-readable text, the disposition
    /// notification, the Received-Content-MIC and the Original-Message-ID are extracted.
    /// </remarks>
    internal sealed class Ilx : uK
    {
        private string dispositionNotification = "";
        private string humanReadableText = "";
        private string receivedContentMic = "";
        private string originalMessageId = "";
        private string mimeMessage = "";
        /// <summary>
        /// Starts as uO.r until a constructor or K replaces it.
        /// </summary>
        private byte[] messageData = uO.r;
        private string extraValue = "";
        private bool isSigned = false;
        private string protocol = "";
        private EngineArrayList attachments = new EngineArrayList();
        private int currentAttachment = 0;

        #region Ilx()
        /// <summary>
        /// Initializes a new instance of the <see cref="Ilx"/> class.
        /// </summary>
        public Ilx()
        {
        }
        #endregion

        #region Ilx(string strMimeMessage, byte[] oaMessageData)
        /// <summary>
        /// Initializes a new instance of the <see cref="Ilx"/> class.
        /// </summary>
        /// <param name="strMimeMessage">A string representing the entire MIME message, including the MIME headers.</param>
        /// <param name="oaMessageData">The binary representation of the MIME message.</param>
        public Ilx(string strMimeMessage, byte[] oaMessageData)
            : this(strMimeMessage, oaMessageData, true)
        {
        }
        #endregion

        #region Ilx(string strMimeMessage, byte[] oaMessageData, bool bDecodeData)
        /// <summary>
        /// Initializes a new instance of the <see cref="Ilx"/> class.
        /// </summary>
        /// <param name="strMimeMessage">A string representing the entire MIME message, including the MIME headers.</param>
        /// <param name="oaMessageData">The binary representation of the MIME message.</param>
        /// <param name="bDecodeData">Whether a Content-Encoding of the message should be decoded first.</param>
        internal Ilx(string strMimeMessage, byte[] oaMessageData, bool bDecodeData)
        {
            // Decode the message first, if requested.
            if (bDecodeData && Pb.Dp(strMimeMessage) == false)
            {
                // Parse the headers of the MIME message.
                EngineArrayList oaAttributes = new EngineArrayList();
                // The headers are parsed only when decoding is requested and the message text is
                // not empty.
                MimeHeaders.F(oaAttributes, strMimeMessage);
                // Check whether the data is encoded (compressed).
                HeaderField contentEncoding = MimeHeaders.P(oaAttributes, "Content-Encoding");
                if (contentEncoding != null)
                {
                    MemoryOutputStream oDecoder = new MemoryOutputStream();
                    // The data is replaced only when decoding succeeds. Otherwise both the data
                    // and the headers stay exactly as passed in.
                    if (As2SenderEngine.m(oaMessageData, contentEncoding.C(), oDecoder) == true)
                    {
                        oaMessageData = oDecoder.x();
                        // Update the headers with the new length.
                        oaAttributes.P(contentEncoding);
                        // The Content-Encoding header has been removed above, so the rebuilt
                        // headers no longer ask for decoding. Content-Length gets the decoded
                        // size; for example, 100 compressed bytes that expand to 400 give "400".
                        HeaderField contentLength = MimeHeaders.P(oaAttributes, "Content-Length");
                        if (contentLength != null) { contentLength.w("" + oaMessageData.Length); }
                        // The header text is rebuilt from the edited list, so the parser below
                        // sees the decoded length.
                        strMimeMessage = MimeHeaders.G(oaAttributes);
                    }
                }
            }
            // From here on the fields hold the decoded message when decoding happened.
            this.mimeMessage = strMimeMessage;
            this.messageData = oaMessageData;

            // Parse the MIME structure.
            MimeMessage mimeParser = new MimeMessage(null, new object());
            // The parser's own rendering replaces the stored message text after parsing.
            mimeParser.K(this.mimeMessage);
            mimeParser.A(this.messageData);
            mimeParser.j();
            this.mimeMessage = mimeParser.KO();
            this.attachments.Clear();
            // The attachment list is refilled on every parse, so it always reflects this message
            // only.
            this.attachments.H(mimeParser.Km());

            // A case-insensitive search over the whole message text, not only the Content-Type
            // header.
            this.isSigned = this.mimeMessage.ToLower().IndexOf("multipart/signed") != -1;
            if (this.isSigned)
            {
                // Find the signature protocol in the Content-Type parameters.
                this.protocol = "";
                EngineArrayList oaHeaders = new EngineArrayList();
                MimeHeaders.F(oaHeaders, this.mimeMessage);
                string contentType = tO.S(oaHeaders, "Content-Type");
                // Keeps what follows the first ';'. If there is no ';', IndexOf gives -1, the
                // start becomes 0 and the whole value is parsed.
                contentType = Pb.fE(contentType, contentType.IndexOf(";") + 1);
                EngineArrayList oaParameters = MimeHeaderParameter.v(contentType);
                for (int i = 0; i < oaParameters.j(); i++)
                {
                    MimeHeaderParameter parameter = (MimeHeaderParameter)oaParameters.q(i);
                    // If several protocol parameters appear, the last one wins.
                    if (parameter.b("protocol")) { this.protocol = parameter.S(); }
                }
                // Continue with the signed content.
                MimePart signedPart = mimeParser.Bm(0);
                // The parser is reloaded with part 0, so the searches below run over the signed
                // content rather than the outer multipart.
                mimeParser.K(signedPart.i());
                mimeParser.A(signedPart.w());
                mimeParser.j();
            }

            // The first text part holds the human-readable text.
            for (int i = 0; i < mimeParser.KU().j(); i++)
            {
                // Only the first part whose type starts with "text/" is used.
                if (mimeParser.Bm(i).x().ToLower().StartsWith("text/"))
                {
                    this.humanReadableText = Pb.Dj(mimeParser.Bm(i).w());
                    break;
                }
            }

            // Find the disposition notification part.
            for (int i = 0; i < mimeParser.KU().j(); i++)
            {
                // Requires an exact, case-insensitive match of the full content type.
                if (mimeParser.Bm(i).x().ToLower().Equals("message/disposition-notification"))
                {
                    this.dispositionNotification = Pb.Dj(mimeParser.Bm(i).w());
                    break;
                }
            }

            // Read the fields of the disposition notification.
            EngineArrayList oaFields = new EngineArrayList();
            // When no notification part was found, an empty string is parsed and both fields below
            // come back from an empty list.
            MimeHeaders.F(oaFields, this.dispositionNotification);
            this.receivedContentMic = tO.S(oaFields, "Received-Content-MIC");
            string messageId = tO.S(oaFields, "Original-Message-ID");
            int start = 0;
            int end = messageId.Length;
            // When the ID starts with "<", both the first and the last character are removed. For
            // example, "<id1@host>" becomes "id1@host". The last character is dropped without
            // checking what it is.
            if (messageId.StartsWith("<"))
            {
                start++;
                end--;
            }
            this.originalMessageId = Pb.W(messageId, start, end);
        }
        #endregion

        #region Ilx(string strMimeMessage, byte[] oaMessageData, string sDisposition, string sText, string sReceivedMic)
        /// <summary>
        /// Initializes a new instance of the <see cref="Ilx"/> class.
        /// </summary>
        /// <param name="strMimeMessage">A string representing the entire MIME message, including the MIME headers.</param>
        /// <param name="oaMessageData">The binary representation of the MIME message.</param>
        /// <param name="sDisposition">The disposition notification.</param>
        /// <param name="sText">The human-readable text.</param>
        /// <param name="sReceivedMic">The Received-Content-MIC value.</param>
        public Ilx(string strMimeMessage, byte[] oaMessageData, string sDisposition, string sText, string sReceivedMic)
        {
            this.mimeMessage = strMimeMessage;
            this.messageData = oaMessageData;
            this.dispositionNotification = sDisposition;
            this.humanReadableText = sText;
            this.receivedContentMic = sReceivedMic;

            // Fills attachments from the message headers, not from MIME parts.
            this.SetMimeMessage();
        }
        #endregion

        #region string MimeMessage
        /// <summary>
        /// Gets or sets the MIME message.
        /// </summary>
        /// <value>A string containing the MIME message.</value>
        public string A()
        {
            return this.mimeMessage;
        }

        public void U(string value)
        {
            this.mimeMessage = value;
        }
        #endregion

        #region byte[] MessageData
        /// <summary>
        /// Gets or sets the message data.
        /// </summary>
        /// <value>The binary message data.</value>
        public byte[] w()
        {
            return this.messageData;
        }

        public void K(byte[] value)
        {
            this.messageData = value;
        }
        #endregion

        #region SetMessageData(byte[] iRawData, int iIndex, int iCount)
        /// <summary>
        /// Sets the message data from a part of a byte array.
        /// </summary>
        /// <param name="iRawData">The source array.</param>
        /// <param name="iIndex">The index of the first byte to copy.</param>
        /// <param name="iCount">The number of bytes to copy.</param>
        public void b(byte[] iRawData, int iIndex, int iCount)
        {
            // Copies iCount bytes starting at iIndex.
            messageData = Pb.o(iRawData, iIndex, iCount);
        }
        #endregion

        #region DispositionNotification
        /// <summary>
        /// Gets the disposition notification.
        /// </summary>
        /// <value>A string containing the content of the message/disposition-notification part.</value>
        public string m()
        {
            return this.dispositionNotification;
        }
        #endregion

        #region HumanReadableText
        /// <summary>
        /// Gets the human-readable text.
        /// </summary>
        /// <value>A string containing the content of the first text part.</value>
        public string d()
        {
            return this.humanReadableText;
        }
        #endregion

        #region OriginalMessageId
        /// <summary>
        /// Gets the original message ID.
        /// </summary>
        /// <value>A string containing the Original-Message-ID of the receipt, without the leading bracket.</value>
        public string H()
        {
            return this.originalMessageId;
        }
        #endregion

        #region ReceivedContentMIC
        /// <summary>
        /// Gets the Received-Content-MIC value.
        /// </summary>
        /// <value>A string containing the Received-Content-MIC of the receipt.</value>
        public string n()
        {
            return this.receivedContentMic;
        }
        #endregion

        #region IsSignedMessage
        /// <summary>
        /// Gets whether this message is a signed message or not.
        /// </summary>
        /// <value>true if this message is a multipart/signed message, false otherwise.</value>
        public bool G()
        {
            return this.isSigned;
        }
        #endregion

        #region Protocol
        /// <summary>
        /// Gets the protocol used to compute the signature of the message.
        /// </summary>
        /// <value>A string containing the protocol used to compute the signature of the message.</value>
        public string e()
        {
            return this.protocol;
        }
        #endregion

        #region ExtraValue

        /// <summary>
        /// Sets an additional string value associated with the message.
        /// </summary>
        public void H(string value)
        {
            this.extraValue = value;
        }

        /// <summary>
        /// Gets the additional string value associated with the message.
        /// </summary>
        public string b()
        {
            return this.extraValue;
        }
        #endregion

        #region AttachmentCount
        /// <summary>
        /// Gets number of attachments.
        /// </summary>
        /// <value>A nonzero value is the MIME message has any attachments, zero otherwise.</value>
        public int i()
        {
            return this.attachments.j();
        }
        #endregion

        #region CurrentAttachmentIndex
        /// <summary>
        /// Gets/Sets the currently active attachment.
        /// </summary>
        /// <value>A zero-based index of the attachment.</value>
        /// <remarks>Use this property to specify which of the attachments in a MIME message is presently
        /// the target of the attachment file name and content type functions.</remarks>
        public int r()
        {
            return this.currentAttachment;
        }

        public void q(int value)
        {
            this.currentAttachment = value;
        }
        #endregion

        #region AttachmentFileName
        /// <summary>
        /// Gets the attachment file name.
        /// </summary>
        /// <value>A string containing the file name of the current attachment; empty if the index is invalid.</value>
        public string q()
        {
            // An out-of-range index gives an empty string instead of throwing.
            if (this.currentAttachment < 0 || this.currentAttachment >= this.attachments.j())
            {
                return "";
            }
            return ((HeaderField)this.attachments.T(this.currentAttachment)).v();
        }
        #endregion

        #region AttachmentContentType
        /// <summary>
        /// Gets the attachment content type.
        /// </summary>
        /// <value>A string containing the Content-Type of the current attachment; empty if the index is invalid.</value>
        public string tJ()
        {
            // Uses the same range rule as the file name getter.
            if (this.currentAttachment < 0 || this.currentAttachment >= this.attachments.j())
            {
                return "";
            }
            return ((HeaderField)this.attachments.T(this.currentAttachment)).C();
        }
        #endregion

        #region SetMimeMessage()
        // Breaks the MIME message into its headers.
        private void SetMimeMessage()
        {
            attachments.Clear();
            // An empty message leaves the attachment list empty.
            if (Pb.Dp(mimeMessage)) { return; }
            MimeHeaders.F(attachments, mimeMessage);
        }
        #endregion
    }
}
