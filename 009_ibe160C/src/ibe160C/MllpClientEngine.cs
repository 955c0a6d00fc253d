using System;

namespace ibe160C
{
    /// <summary>
    /// Handles MLLP framing of data sent and received over a connection.
    /// </summary>
    internal sealed class MllpClientEngine : TcpClientEngineBase
    {
        /// <summary>Output file name.</summary>
        private string outputFile = "";

        /// <summary>Output stream.</summary>
        private EngineStream outputStream = null;

        /// <summary>Output data buffer.</summary>
        private ur outputData = new ur();

        /// <summary>Output file stream of the current incoming transfer.</summary>
        private EngineStream outputFileStream = null;

        /// <summary>Work buffer.</summary>
        private ur workBuffer = new ur();

        /// <summary>Input file name.</summary>
        private string inputFile = "";

        /// <summary>Input data stream.</summary>
        private EngineStream inputStream = null;

        /// <summary>Input data.</summary>
        private byte[] inputData = um.X;

        /// <summary>What version of MLLP to use.</summary>
        private int version = 2;

        /// <summary>Start block character.</summary>
        private byte startBlockChar = 11;

        /// <summary>End block character.</summary>
        private byte endBlockChar = 28;

        /// <summary>EOL (message trailer) character.</summary>
        private byte eolChar = 13;

        /// <summary>Explicit commit Acknowledgement character.</summary>
        private byte ackChar = 6;

        /// <summary>Explicit commit Negative-acknowledgement character.</summary>
        private byte nakChar = 21;

        /// <summary>Whether a positive commit acknowledgement was received by this object.</summary>
        private bool ackReceived = false;

        /// <summary>Whether a negative commit acknowledgement was received by this object.</summary>
        private bool nakReceived = false;

        /// <summary>
        /// The state of receiving an incoming data transfer.
        /// </summary>
        /// <remarks>0 is the idle state waiting for a start block character, 1 is the packet start,
        /// 2 is the message text, and 3 is waiting for the EOL character.</remarks>
        private int state = 0;

        /// <summary>
        /// How many bytes were received of a particular incoming transfer.
        /// </summary>
        private int bytesReceived = -1;

        /// <summary>When the current incoming transfer times out.</summary>
        private long timeoutTime = -1L;

        /// <summary>How many seconds to wait to receive data before generating a timeout.</summary>
        private int receiveTimeout = 0;

        /// <summary>The level of logging and debugging messages to generate.</summary>
        private int logLevel = 1;

        /// <summary>printable value of <see cref="MllpClientEngine.startBlockChar"/>, in hex format.</summary>
        private string startBlockText = "0x0B";

        /// <summary>printable value of <see cref="MllpClientEngine.endBlockChar"/>, in hex format.</summary>
        private string endBlockText = "0x1C";

        /// <summary>printable value of <see cref="MllpClientEngine.eolChar"/>, in hex format.</summary>
        private string eolText = "0x0D";

        /// <summary>printable value of <see cref="MllpClientEngine.ackChar"/>, in hex format.</summary>
        private string ackText = "0x06";

        /// <summary>printable value of <see cref="MllpClientEngine.nakChar"/>, in hex format.</summary>
        private string nakText = "0x15";

        /// <summary>The associated server or client object.</summary>
        private Iur owner = null;

        #region mllpHandling(object server, object client)
        /// <summary>
        /// Initializes a new instance of the <see cref="MllpClientEngine"/> class.
        /// </summary>
        /// <param name="aa">The server object.</param>
        /// <param name="ab">The client object.</param>
        public MllpClientEngine(object aa, object ab) : base(aa, ab) 
        {
            // The owner is set only when the server object is an Iur. Without it, every Fire
            // method below does nothing.
            if (aa is Iur) 
            { 
                this.owner = (Iur)aa; 
            }            
        }
        #endregion

        #region string OutputFile
        /// <summary>
        /// Gets the name of the file that receives incoming data.
        /// </summary>
        /// <value>A string containing the output file name.</value>
        public string GetOutputFilename()
        {
            return this.outputFile;
        }

        /// <summary>
        /// Sets the name of the file that receives incoming data.
        /// </summary>
        /// <param name="aa"></param>
        public void SetOutputFilename(string aa)
        {
            outputFile = aa;
        }
        #endregion

        #region Stream OutputStream
        /// <summary>
        /// Gets the output stream.
        /// </summary>
        /// <value>The stream that receives incoming data.</value>
        public EngineStream K()
        {
            return outputStream;
        }

        /// <summary>
        /// Sets the output stream.
        /// </summary>
        /// <param name="aa"></param>
        public void o(EngineStream aa)
        {
            outputStream = aa;
        }
        #endregion

        #region System::Byte[] OutputData
        /// <summary>
        /// Gets the received data.
        /// </summary>
        /// <value>The data collected by the class after the transfer ended.</value>
        public byte[] GetOutputDataB()
        {
            return outputData.m();
        }
        #endregion

        #region InputFile
        /// <summary>
        /// Gets the name of the file to send.
        /// </summary>
        /// <value>A string containing the input file name.</value>
        public string GetInputFilename()
        {
            return inputFile;
        }

        /// <summary>
        /// Sets the name of the file to send.
        /// </summary>
        /// <param name="aa"></param>
        public void SetInputFilename(string aa)
        {
            inputFile = aa;
        }
        #endregion

        #region Stream InputStream
        /// <summary>
        /// Gets the input stream.
        /// </summary>
        /// <value>The stream to be used for the next outgoing transfer.</value>
        public EngineStream T()
        {
            return inputStream;
        }

        /// <summary>
        /// Sets the input stream.
        /// </summary>
        /// <param name="aa"></param>
        public void C(EngineStream aa)
        {
            inputStream = aa;
        }
        #endregion

        #region System::Byte[] InputData
        /// <summary>
        /// Gets the input data.
        /// </summary>
        /// <returns>The data block to be sent out.</returns>
        public byte[] GetInputDataB()
        {
            return inputData;
        }

        /// <summary>
        /// Sets the input data.
        /// </summary>
        /// <param name="aa"></param>
        public void SetInputDataB(byte[] aa)
        {
            inputData = aa;
        }
        #endregion

        #region Int32 Version
        /// <summary>
        /// Gets the MLLP version being used.
        /// </summary>
        /// <value><see cref="MllpClientEngine.version"/></value>
        public int GetVersion()
        {
            return (version);
        }

        /// <summary>
        /// Sets the MLLP version.
        /// </summary>
        /// <param name="aa">The new value for the <see cref="MllpClientEngine.version"/></param>
        /// <exception cref="EdiEngineException">The value specified is neither 1 nor 2.</exception>
        public void SetVersion(int aa)
        {
            // Rejects any version other than 1 or 2, and leaves the current value unchanged when
            // it does.
            if (!(aa == 1 || aa == 2))
                throw new EdiEngineException(202, "Invalid value for Version; must be 1 (Version 1) or 2 (Version 2).");
            version = aa;
        }
        #endregion

        #region Timeout
        /// <summary>
        /// Gets the time at which the current incoming transfer times out.
        /// </summary>
        /// <value><see cref="MllpClientEngine.timeoutTime"/></value>
        public long F()
        {
            return (this.timeoutTime);
        }

        /// <summary>
        /// Sets the timeout of the current incoming transfer.
        /// </summary>
        /// <param name="aa">The value specified in seconds.</param>
        public void A(long aa)
        {
            // Stores an absolute deadline, not a duration: the current EngineClock.F() value plus seconds
            // times 1000. For example, 30 gives now + 30000. ch compares this deadline with
            // EngineClock.F().
            timeoutTime = EngineClock.F() + (aa * 1000);
        }
        #endregion

        #region Config(string ConfigurationString)
        /// <summary>
        /// Processes the specified configuration string, passing it on to the class's internal variables.
        /// </summary>
        /// <param name="iConfigStr">The configuration string.</param>
        /// <returns>System.String.</returns>
        protected internal override string  cs(qz iConfigStr)

        {
            // Each key either returns its stored text when r() is true or sets a new value. Only
            // the low byte is kept; for example, 0x10B becomes 0x0B. The printable text is stored
            // as j() returns it and is not derived from the byte.
            if (iConfigStr.w("StartBlockChar"))
            {
                if (iConfigStr.r())
                {
                    return this.startBlockText;
                }
                else
                {
                    startBlockChar = (byte)(iConfigStr.m() & 0xFF);
                    this.startBlockText = iConfigStr.j();
                }
            }
            else if (iConfigStr.w("EndBlockChar"))
            {
                if (iConfigStr.r())
                {
                    return this.endBlockText;
                }
                else
                {
                    endBlockChar = (byte)(iConfigStr.m() & 0xFF);
                    this.endBlockText = iConfigStr.j();
                }
            }
            else if (iConfigStr.w("EOLChar"))
            {
                if (iConfigStr.r())
                {
                    return this.eolText;
                }
                else
                {
                    eolChar = (byte)(iConfigStr.m() & 0xFF);
                    this.eolText = iConfigStr.j();
                }
            }
            else if (iConfigStr.w("ACKChar"))
            {
                if (iConfigStr.r())
                {
                    return this.ackText;
                }
                else
                {
                    ackChar = (byte)(iConfigStr.m() & 0xFF);
                    this.ackText = iConfigStr.j();
                }
            }
            else if (iConfigStr.w("NAKChar"))
            {
                if (iConfigStr.r())
                {
                    return this.nakText;
                }
                else
                {
                    nakChar = (byte)(iConfigStr.m() & 0xFF);
                    this.nakText = iConfigStr.j();
                }
            }
            else if (iConfigStr.w("ReceiveTimeout"))
            {
                if (iConfigStr.r())
                {
                    return ("" + receiveTimeout);
                }
                else
                {
                    // Zero means Q never sets a per-packet deadline.
                    receiveTimeout = iConfigStr.m();
                }
            }
            else if (iConfigStr.w("LogLevel"))
            {
                if (iConfigStr.r())
                {
                    return "" + logLevel;
                }
                else
                {
                    // Messages with a level above this value are dropped in Log. With 0, nothing
                    // is logged.
                    logLevel = iConfigStr.m();
                }
            }
            else
            {
                // Unknown keys go to the base class. This method returns the base class's answer
                // for them.
                return base.cs(iConfigStr);
            }
            return "";
        }
        #endregion

        #region Reset()
        /// <summary>
        /// This is a lightweight reset as opposed to a full re-initialization.
        /// The object is placed in the non-listening state and all buffers and
        /// data members are cleared.
        /// </summary>
        public void Reset()
        {
            //Make sure the object is stopped first of all...

            base.ca();

            // Reset the rest to defaults.
            inputStream = null;
            inputFile = "";
            inputData = null;
            version = 2;

            // The framing bytes return to their defaults together with their printable texts
            // below, so each pair stays in step.
            startBlockChar = 11;
            endBlockChar = 28;
            eolChar = 13;
            ackChar = 6;
            nakChar = 21;

            ackReceived = false;
            nakReceived = false;
            startBlockText = "0x0B";
            this.endBlockText = "0x1C";
            eolText = "0x0D";
            ackText = "0x06";
            nakText = "0x15";

            outputStream = null;
            this.outputFile = "";
            // Received data from an earlier transfer is discarded.
            this.outputData.F();

            // Reset state
            this.state = 0;
            // -1 marks that no transfer is in progress. Case 0 sets it to 0 when a start character
            // arrives.
            this.bytesReceived = -1;

            this.receiveTimeout = 0;
            // Clears any pending deadline so that ch does not fire for a transfer that no longer
            // exists.
            this.timeoutTime = -1L;
            this.logLevel = 1;
        }

        #endregion

        #region SetInputStream(Stream InputStream)
        public void SetInputStream(EngineStream InputStream)
        {
            C(InputStream);
        }
        #endregion

        #region SetOutputStream(Stream OutputStream)
        public void SetOutputStream(EngineStream OutputStream)
        {
            o(OutputStream);
        }
        #endregion

        #region SendData()
        /// <summary>
        /// Sends the input stream, input file or input data as one MLLP block.
        /// </summary>
        public void Send()
        {
            bool connected;

            connected = of();
            // Fails fast before anything is written.
            if (!connected) throw new EdiEngineException(1117, "Action impossible while not connected.");

            // Both flags are cleared before sending so the wait below reacts only to the reply to
            // this block.
            nakReceived = ackReceived = false;

            // Holding the lock keeps concurrent sends from interleaving their framing bytes.
            lock (this.adf())
            {
                this.ff();

                workBuffer.F();

                this.LogInfo("Beginning outgoing data transfer.");

                // Send the start block char
                var block = new byte[] { startBlockChar };
                // The frame is the start character, then the body, then the end character and EOL,
                // in that order.
                this.Bh(block);

                // Get ready to send the message itself
                if (this.T() != null)
                {
                    // We're sending from the input stream
                    this.LogVerbose("Sending data from the input stream.");
                    // Source priority is the input stream first, then the input file, then
                    // InputData.
                    Bg(T());

                }
                else if (GetInputFilename().Length > 0)
                {
                    // We're sending from a file
                    this.LogVerbose("Sending data from the input file \"" + GetInputFilename() + "\".");
                    Bp(GetInputFilename());

                }
                else
                {
                    // We're sending from our data element
                    this.LogVerbose("Sending data from InputData (" + inputData.Length + " bytes).");
                    Bh(this.GetInputDataB());
                }

                // Send the end block and EOL bytes
                block = new byte[] { endBlockChar, eolChar };
                Bh(block);

                //Make sure data was received properly, if in version 2 safe mode
                if (version == 2)
                {
                    // Wait for acknowledgement/negative-acknowledgement
                    //     (from the MLLP V2 specs):
                    //     <STX> <ACK or NAK> ([<additional information>])* <FS> <CR>
                    this.LogInfo("MLLP version 2 protocol in use; must wait for a commit acknowledgement.");

                    // The loop has no time limit. It ends only when ProcessData, driven through
                    // fp(), sets a flag, or when the connection drops.
                    while (!ackReceived && !nakReceived)
                    {
                        connected = of();
                        if (!connected)
                        {
                            throw new EdiEngineException(1120, "Connection dropped by remote host.");
                        }
                        fp();
                    }

                    // Whichever flag is set is logged before the outcome is checked, so a NAK is
                    // logged and then thrown.
                    this.LogInfo(ackReceived ? "Received a positive commit acknowledgement (ACK)." : "Received a negative commit acknowledgement (NAK).");

                    // Check for and report errors.
                    if (nakReceived)
                        throw new EdiEngineException(670, "Negative commit acknowledgement (NAK) received from server.");

                }

                this.LogInfo("Sent data successfully.");

            }


        }
        #endregion


        /// <summary>
        /// Handles the current time out.
        /// </summary>
        /// <remarks>This procedure is called when a potentially
        /// incoming transfer contains partial or corrupted block of data. In
        /// both cases, the whole current incoming block should be ignored.</remarks>
        internal override void ch(int aa)
        {
            // Data received after the deadline is treated as stale. The check runs only when a
            // deadline is set (above 0) and has passed; returning to state 0 drops the partial
            // block.
            base.ch(aa);

            // Data received after our timeout is invalid, as it could contain fragments
            // of previous data blocks sent by the host in the few seconds after the timeout
            // and before that host realize it's been disconnected. So we just
            // ignore anything that comes in after a receiveTimeout even if we are still in the process
            // of handling an incoming transfer.
            if (F() > 0L && EngineClock.F() > F())
            {
                FireError(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
                state = 0;
            }
        }

        #region OnDataIn(byte[] Data, bool EOM)
        /// <summary>
        /// Handles incoming data.
        /// </summary>
        /// <param name="aa">The received data.</param>
        /// <param name="ab">Whether this is the end of a message.</param>
        /// <internalonly/>
        public override void Q(byte[] aa, bool ab)
        {
            try
            {
                // The deadline is pushed forward on every packet, so it limits the gap between
                // packets rather than the whole transfer.
                if (receiveTimeout > 0) A(receiveTimeout);
                this.ProcessData(aa);
            }
            catch (System.Exception sEx)
            {
                z(sEx);
            }
        }

        private void ProcessData(byte[] data)
        {
            int index;
            int found;
            byte[] partial;
            bool[] acknowledgement;

            // Read in the current set of data
            this.LogVerbose("Receiving " + data.Length + " bytes of data.");

            index = 0;

            // The state persists across calls, so one block can span several packets and one
            // packet can hold several blocks.
            while (index < data.Length)
            {
                // State machine here
                switch (this.state)
                {
                    case 0: // init/idle
                        // search for <STX> in this packet
                        found = FindByte(data, startBlockChar, index);
                        // found equals index only when the start character sits at the current
                        // position.
                        if (found != index)
                        {
                            // There's a block of data preceeding the message boundary marker
                            byte[] ignored = found < 0 ? Pb.o(data, index, data.Length - index) : Pb.o(data, index, found - index);

                            FireError(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + Pb.DB(ignored) + ").");
                            LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + Pb.DB(ignored) + ").");

                            // With no start character in the packet, the rest of the packet is
                            // discarded.
                            if (found < 0)
                                return;
                        }

                        this.LogVerbose("Received a start block character.");
                        this.bytesReceived = 0; // Reset
                        outputData.F();
                        // The index stays on the start character because case 1 compares 4 bytes
                        // beginning with it.
                        index = found;            // Point at it and flag we are in progress
                        this.state = 1;
                        break;

                    // Deciding between an ACK/NAK block and a message needs 4 bytes. Shorter
                    // pieces are kept in workBuffer across packets; for example, 2 bytes and then
                    // 3 bytes are tested together as 5.
                    case 1: // packet start
                        // Check whether the block is a commit acknowledgement
                        // (<start block> <ACK or NAK> <end block> <EOL>) or the start of a message.
                        if (workBuffer.H() + (data.Length - index) < 4)
                        {
                            // We don't have enough bytes to test yet,
                            // so we start accumulating bytes from this packet in the work buffer.
                            workBuffer.b(Pb.o(data, index, data.Length - index));

                            //Stop processing this packet.
                            index = data.Length;
                            continue;
                        }

                        // Prepend the work buffer, if it holds anything
                        if (workBuffer.H() > 0)
                        {
                            // The combined bytes replace data for the rest of this call, so
                            // processing restarts at index 0 of the merged array.
                            workBuffer.b(Pb.o(data, index, data.Length - index));
                            data = workBuffer.m();

                            // Clear out our working buffer
                            workBuffer.F();
                            // Our pointer starts back at 0...
                            index = 0;

                        }

                        // Get the part we need to test.
                        partial = Pb.o(data, index, 4);

                        // Needs an exact 4-byte match of start, ACK, end and EOL. Anything else is
                        // read as a message.
                        if (Pb.fx(partial, AckBlock()))
                        {
                            ackReceived = true;
                            state = 0;
                            this.l(true);
                            // Consumes the whole acknowledgement block and goes back to looking
                            // for the next start character.
                            index += 4;
                            continue;

                        }
                        if (Pb.fx(partial, NakBlock()))
                        {
                            nakReceived = true;
                            state = 0;
                            this.l(false);
                            index += 4;
                            continue;
                        }
                        // This is not an acknowledgement; the message starts here.
                        i();
                        // A new file is opened for each incoming message when an output file name
                        // is set.
                        if (GetOutputFilename().Length > 0)
                        {
                            if (outputFileStream != null) { try { outputFileStream.EV(); } catch (System.Exception) { } }
                            outputFileStream = new FileOutputStream(GetOutputFilename());
                        }
                        // Skips the start character so it does not become part of the message
                        // text.
                        index += 1;
                        state = 2;
                        break;

                    case 2: // hitting the text of the packet
                        // Find the end of the message
                        found = FindByte(data, this.endBlockChar, index);
                        // Without an end character, everything to the end of the packet is message
                        // text. Otherwise the text runs up to the end character.
                        var count = found < 0 ? data.Length - index : found - index;

                        // Copy all the text to the message
                        var text = Pb.o(data, index, count);

                        // Track how much we've received so far
                        bytesReceived = bytesReceived + count;

                        this.LogVerbose("Received " + count + " bytes of data.");

                        // Reports the running total for the message, not the size of this chunk.
                        this.K((long)bytesReceived, text);

                        // The chunk is marked complete only when the end character was found in
                        // it.
                        NotifyIncomingMessage(text, found >= 0);

                        // See if we found the end of the message
                        if (found >= 0)
                        {
                            this.LogVerbose("Received an end block character.");
                            state = 3;
                        }

                        // Skip past the end block character
                        index = found >= 0 ? found + 1 : data.Length;
                        break;

                    case 3: // post packet
                        // To start off as ACK=TRUE until proven otherwise.
                        acknowledgement = new bool[] { true };

                        // When the end character was the last byte of a packet, the loop has
                        // already stopped, and this check runs on the first byte of the next
                        // packet.
                        if (data[index] != eolChar)
                        {
                            // This violates the MLLP v1 spec...but we'll accept it with a warning.
                            FireError(671, "An EOL character was not received immediately after the end block character.");
                            LogInfo("An EOL character was not received immediately after the end block character.");
                            // A missing EOL turns the reply into a NAK. The byte is not consumed,
                            // so state 0 examines it again.
                            acknowledgement = new bool[] { false };
                        }
                        else
                        {
                            this.LogVerbose("Received an EOL character.");
                            index += 1;
                        }


                        Z();

                        // Send out a Acknowledgement message if using the safer protocol
                        if (version == 2)
                        {
                            // The handler receives the array and may change the decision before
                            // the reply is chosen.
                            this.m(acknowledgement);
                            if (acknowledgement[0])
                            {
                                this.LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                                BU(AckBlock());
                            }
                            else
                            {
                                this.LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                                BU(NakBlock());
                            }
                        }

                        this.LogInfo("Received data successfully.");

                        state = 0;
                        break;
                }
            }

            // The deadline is cleared only when the packet ends between blocks. A partial block
            // keeps its deadline.
            if (state == 0)
                timeoutTime = -1;
        }
        #endregion


        #region NotifyIncomingMessage(byte[] receivedMessageData, bool completeMessage)

        private void NotifyIncomingMessage(byte[] receivedMessageData, bool completeMessage)
        {
            // Output priority is the output stream first, then the output file, then OutputData.
            if (this.K() != null)
            {
                this.LogInfo("Writing received data to the output stream.");

                //send to stream
                this.K().cz(receivedMessageData);
            }
            else if (outputFileStream != null)
            {

                try
                {
                    this.LogInfo("Writing received data to the output file \"" + GetOutputFilename() + "\".");

                    // Write to file as we go
                    outputFileStream.cz(receivedMessageData);
                }
                catch
                {
                    // Close the file if writing failed.
                    try { outputFileStream.EV(); } catch (System.Exception) { }
                    outputFileStream = null;
                    // The file is closed and dropped before the exception is rethrown, so later
                    // chunks fall through to OutputData.
                    throw;
                }
                finally
                {
                    // If this is the last block...
                    if (completeMessage && outputFileStream != null)
                    {
                        // ...make sure the file is closed...
                        try { outputFileStream.EV(); } catch (System.Exception) { }
                        outputFileStream = null;
                    }

                }
            }
            else
            {
                this.LogInfo("Writing received data to OutputData.");

                // Write to the output buffer
                outputData.b(receivedMessageData);
            }


        }
        #endregion


        #region FireConnected(int StatusCode, string Description);
        /// <summary>
        /// Raises the Connected event of the owner.
        /// </summary>
        /// <param name="iStatusCode">The status code.</param>
        /// <param name="strDescription">The description.</param>
        /// <exclude/>
        public override void k(int iStatusCode, string strDescription)
        {
            this.LogInfo("Remote host connected.");
            if (owner == null) return;
            owner.FireConnected(iStatusCode, strDescription);
        }
        #endregion

        #region FireConnectionStatus(string ConnectionEvent, int StatusCode, string Description)
        /// <summary>
        /// Raises the ConnectionStatus event of the owner.
        /// </summary>
        /// <param name="connectionEvent">The connection event.</param>
        /// <param name="statusCode">The status code.</param>
        /// <param name="description">The description.</param>
        /// <exclude/>
        public override void O(string connectionEvent, int statusCode, string description, string bundleName)
        {
            if (owner == null) return;
            owner.FireConnectionStatus(connectionEvent, statusCode, description);
        }
        #endregion

        #region FireError(int ErrorCode, string Description)
        /// <summary>
        /// Raises the Error event of the owner.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="description"></param>
        /// <exclude/>
        public override void FireError(int errorCode, string description)
        {
            if (owner == null) return;
            owner.FireError(errorCode, description);
        }
        #endregion


        #region FireDisconnected(int StatusCode, string Description)
        /// <summary>
        /// Raises the Disconnected event of the owner.
        /// </summary>
        /// <param name="iStatusCode">The status code.</param>
        /// <param name="strDescription">A string describing the status.</param>
        /// <internalonly/>
        public override void V(int iStatusCode, string strDescription)
        {
            base.V(iStatusCode, strDescription);

            LogInfo("Remote host disconnected.");

            // The other end has closed the connection and we are still in the process
            // of handling an incoming transfer. Since the connection is gone, abandon
            // the transfer.
            if (state != 0
                && (outputFileStream != null))
            {
                // The error is reported only when a block is in progress and a file is open. The
                // partial file is then closed.
                FireError(672, "A network interruption forced the closure of the file stream.");
                // Close the file stream.
                try
                {
                    outputFileStream.EV();
                }
                catch (System.Exception)
                {
                }
                outputFileStream = null;
            }

            if (owner == null) return;
            owner.FireDisconnected(iStatusCode, strDescription);
        }
        #endregion

        #region FireLog(int LogLevel, string LogMessage, string logType)
        /// <summary>
        /// Raises the Log event of the owner.
        /// </summary>
        /// <param name="logLevel">The log level.</param>
        /// <param name="logMessage">The log message.</param>
        /// <param name="logType">Type of the log.</param>
        /// <exclude/>
        public void T(int logLevel, string logMessage, string logType)
        {
            if (owner == null) return;
            owner.FireLog(logLevel, logMessage, logType);
        }
        #endregion

        #region FireAckIn(bool acknowledgement)
        /// <summary>
        /// Raises the AckIn event of the owner.
        /// </summary>
        /// <param name="aa">if set to <c>true</c> [acknowledgement].</param>
        /// <exclude/>
        public void l(bool aa)
        {
            if (owner == null) return;
            owner.FireAckIn(aa);
        }
        #endregion

        #region FireAckOut(bool acknowledgement)
        /// <summary>
        /// Raises the AckOut event of the owner.
        /// </summary>
        /// <param name="aa">The acknowledgement flag, which the handler may change.</param>
        /// <exclude/>
        public void m(bool[] aa)
        {
            if (owner == null) return;
            owner.FireAckOut(aa);
        }
        #endregion

        #region FireStartTransfer()
        /// <summary>
        /// Raises the StartTransfer event of the owner.
        /// </summary>
        /// <exclude/>
        public void i()
        {
            if (owner == null) return;
            owner.FireStartTransfer();
        }
        #endregion

        #region FireTransfer(long bytesTransferred, byte[] text)
        /// <summary>
        /// Raises the Transfer event of the owner.
        /// </summary>
        /// <param name="bytesTransferred">The bytes transferred.</param>
        /// <param name="text">The text.</param>
        /// <exclude/>
        public void K(long bytesTransferred, byte[] text)
        {
            if (owner == null) return;
            owner.FireTransfer(bytesTransferred, text);
        }
        #endregion

        #region FireEndTransfer()
        /// <summary>
        /// Raises the EndTransfer event of the owner.
        /// </summary>
        /// <exclude/>
        public void Z()
        {
            if (owner == null) return;
            owner.FireEndTransfer();
        }
        #endregion


        #region fnFindChar
        // Find a character in a byte array.
        // Returns the position or -1 if it's not
        // there.
        private int FindByte(byte[] data, byte value, int start)
        {
            // Returns -1 for null or empty data and for a start at or past the end.
            if (data == null || data.Length == 0 || start >= data.Length) return -1;

            for (int i = start; i < data.Length; i++)
            {
                if (data[i] == value) return i;
            }

            return -1;
        }
        #endregion

        #region AckBlock & NakBlock

        private byte[] AckBlock()
        {
            // <start block> <ACK> <end block> <EOL>
            return new byte[] { startBlockChar, ackChar, endBlockChar, eolChar };
        }


        private byte[] NakBlock()
        {
            // <start block> <NAK> <end block> <EOL>
            return new byte[] { startBlockChar, nakChar, endBlockChar, eolChar };
        }
        #endregion

        #region Log functions

        // These are the logging functions, that use the
        //  Log event.
        private void LogInfo(string logMessage)
        {
            Log(1, logMessage, "INFO");
        }

        private void LogVerbose(string logMessage)
        {
            Log(2, logMessage, "VERBOSE");
        }

        private void Log(int level, string logMessage, string logType)
        {
            // Level 1 is INFO and level 2 is VERBOSE. A message is sent only when its level is at
            // most logLevel.
            if (level > this.logLevel)
                return;

            T(level, logMessage, logType);

        }
        #endregion

    }
}
