#pragma warning disable 1591

namespace FtpClient {
  using System;
	using System.Threading.Tasks;
	
	/*
	 * Telnet Client Control.
	 */
	internal sealed class TelnetSession : FileAttachable {
		
		private int cpos = 1;    // parser state
		private bool paused = false;  // when set, incoming bytes are passed on unparsed
  	private ByteBuffer buffer = new ByteBuffer();  // data and suboption buffer

    private ITelnetEvents eventTarget = null;

    public TelnetSession(object baseClass, object target)
      : base(baseClass, target)
    {
      // Events are delivered only when the base object implements ITelnetEvents; otherwise every
      // Raise/Fire method does nothing.
      if (baseClass is ITelnetEvents)
        eventTarget = (ITelnetEvents) baseClass;

		  Initialize();
	  }

    public override async Task InitializeAsync() {
      Initialize();
    }

	/// <summary>
	/// Used to customize the object's behavior
	/// </summary>
	private void Initialize()
	{
		// Set some defaults
		cpos = 1;
		// A fresh buffer and state 1 drop any half-parsed sequence from a previous connection.
		paused = false;
		buffer = new ByteBuffer();
      // An EngineException from jR is ignored so construction and re-initialization still complete
      // and dsr is set below.
      try
      {
        jR(23);
      }
      catch (EngineException)
      {
      }
		dsr = 23;
	}

    public override async Task NegotiateAsync() {
      await SendStringAsync(mj());
    }

    public async Task SendStringAsync(string text) {
      xE(text);
      await xk(true);
    }

    internal override void ResetSession() {
      base.ResetSession();
      ((DataTransferBase)this).c = 0;
      ((ITimeoutProvider)this).K();
    }

    internal override void ApplyDefaults() {
      azb = DT();
      // Zero is replaced by 1, so azb is never left at 0 here.
      if (azb == 0) {
        azb = 1;
      }
    }

    public async Task WriteAsync(byte[] data, int offset, int count) {
      await WriteSegmentAsync(data, offset, count);
    }

    public async Task WriteBufferAsync(byte[] data) {
      await WriteSegmentAsync(data, 0, data.Length);
    }

    public async Task WriteSegmentAsync(byte[] data, int offset, int count) {
      await b(data, offset, count);
    }

    public async Task SendTextAsync(string text) {
      await WriteBufferAsync(ByteSlicer.cs(text));
    }

	/// <summary>
	/// Sends the TELNET command and its argument.
	/// </summary>
	/// <param name="command">
	/// The command to send.
	/// </param>
	/// <param name="option">
	/// The argument to the command.
	/// </param>
    public async Task SendOptionAsync(byte command, byte option) {
      // IAC command option, e.g. DO (253) option 1 gives 255 253 1.
      byte[] buf = new byte[]{255, command, option};
      await jZ(buf);
    }

    public void SetPaused(bool value) {
      paused = value;
    }

    public bool IsPaused() {
      return paused;
    }

	/// <summary>
	/// Sends arbitrary data.
	/// </summary> 
    public async Task SendDataAsync(byte[] data) {
      await WriteAsync(data, 0, data.Length);
    }

    public async Task SendCommandAsync(int command) {
      // The command is truncated to one byte by the cast, so only 0-255 are meaningful.
      byte[] buf = new byte[]{255, (byte) command};
      await jZ(buf);
    }

    public async Task SendPlainCommandAsync(int command) {
      await SendCommandAsync(command);
    }

    public async Task SendDoAsync(int option) {
      await SendOptionAsync(253, (byte) option);
    }

    public async Task SendDoRequestAsync(int option) {
      await SendOptionAsync(253, (byte) option);
    }

    public async Task SendDontAsync(int option) {
      await SendOptionAsync(254, (byte) option);
    }

    public async Task SendDontRequestAsync(int option) {
      await SendOptionAsync(254, (byte) option);
    }

    public async Task SendWillAsync(int option) {
      await SendOptionAsync(251, (byte) option);
    }

    public async Task SendWillRequestAsync(int option) {
      await SendOptionAsync(251, (byte) option);
    }

    public async Task SendWontAsync(int option) {
      await SendOptionAsync(252, (byte) option);
    }

    public async Task SendWontRequestAsync(int option) {
      await SendOptionAsync(252, (byte) option);
    }

    public async Task WriteFrameAsync(byte[] data) {
      await WriteEscapedAsync(data, 0, data.Length);
    }

    public async Task WriteEscapedAsync(byte[] data, int offset, int count) {
      await SendSubOptionAsync(data, offset, count);
    }

    public async Task WriteEscapedAllAsync(byte[] data) {
      await SendSubOptionAsync(data, 0, data.Length);
    }

	/// <summary>
	/// Sends a subnegotiation to the server.
	/// </summary>
    public async Task SendSubOptionAsync(byte[] data, int offset, int count) {
      ByteBuffer optionBuffer = new ByteBuffer();
      // Frame is IAC SB data IAC SE. The data bytes are copied as given, so any 255 inside them is
      // not doubled here.
      optionBuffer.L(255);
      optionBuffer.L(250);
      // The third argument is the end index, not a length: offset 2, count 3 copies bytes 2..4.
      optionBuffer.i(data, offset, count + offset);
      optionBuffer.L(255);
      optionBuffer.L(240);
      await jZ(optionBuffer.T());
    }

    private void Flush() {
      if (buffer.o() > 0) {
        RaiseDataIn(buffer.T());
        buffer.i();
      }
    }

    /// <summary>
    /// Byte-at-a-time parser whose state lives in cpos and buffer, so an IAC sequence split across
    /// two calls resumes where the previous call stopped. States: 1 data, 2 after IAC (255), 5-8
    /// awaiting the option byte of DO/DONT/WILL/WONT, 3 collecting subnegotiation bytes, 4 after
    /// IAC inside a subnegotiation.
    /// </summary>
    public override async Task ReceiveAsync(byte[] data, bool flag) {
      int i;
      byte val;
      
      for (i = 0; i < data.Length; i++) {
        // Checked per byte so that a command handler that pauses takes effect at once; the rest of
        // this chunk, IAC bytes included, is delivered as data unparsed.
        if (paused) {
          // Parsing is paused, pass on what we have and quit
          buffer.i(data, i, data.Length);
          Flush();
          return;
        }

        val = data[i];
        switch (cpos)
        {
        /*** Normal State ***/
        case 1: // normal state
          if (val == 255)
            cpos = 2;
          else
            buffer.w(val);
          break;
        /*** Telnet Control Code State ***/
        case 2: // Getting telnet control code
          // A doubled 255 is a literal 255 data byte, not a command.
          if (val == 255) {  // another 255 as data so escape
            buffer.w(255);
            cpos = 1;
          }
          else {  // we've got a control code, flush the buffer
            // Pending data is delivered before any command event so listeners see data and
            // commands in stream order. The same buffer then collects subnegotiation bytes, so it
            // must be empty before state 3.
            Flush();
            if (val == 253)     // followed by another arg
              cpos = 5;
            else if (val == 254)     // followed by another arg
              cpos = 6;
            else if (val == 251)    // followed by another arg
              cpos = 7;
            else if (val == 252)     // followed by another arg
              cpos = 8;
            else if (val == 250) {   // followed by several
              cpos = 3;
            }
            else {  // A telnet command with no argument
              RaiseCommand(val);
              cpos = 1;
            }
          }
          break;
        /*** Processing Options Subcommands ***/
        case 5:  // A do option
          RaiseDo(val);
          cpos = 1;
          break;
        case 6:  // A dont option
          RaiseDont(val);
          cpos = 1;
          break; 
        case 7:  // A will option
          RaiseWill(val);
          cpos = 1;
          break;
        case 8:  // A wont option
          RaiseWont(val);
          cpos = 1;
          break;
        /*** SubOption Negotiation Character Collection State  ***/
        case 3:  // subnegotiation check
          // Inside a subnegotiation a single 255 is not stored yet; the next byte decides whether
          // it was an escape or the start of IAC SE (255 240).
          if (val == 255) // possible end of subnegotiation
            cpos = 4;
          else
            buffer.w(val);
          break;
        /*** End of SubOption Negotiation Dispatch State ***/
  	    case 4: // subnegotiation, check for end
          if (val == 255) {  // still not sub finished, escape
            buffer.w(255);
            cpos = 3;
          }
          else if (val == 240) { // end of subnegotiation
            // An empty subnegotiation (IAC SB IAC SE) raises no event.
            if (buffer.o() > 0) {   // fire when we've received something
              RaiseSubOption(buffer.T());
              buffer.i();
            }
            cpos = 1;
          }
          else {
            // Any byte other than 255 or 240 after IAC inside a subnegotiation aborts the rest of
            // this chunk. cpos stays 4 and the collected bytes stay in buffer.
            v(new EngineException(4001, "Invalid server response."));
            return;
          }
          break;
        } // switch
      } // for loop
        
      // Whatever plain data is left at the end of the chunk is delivered now rather than held for
      // the next call. Bytes gathered in a subnegotiation that is still open stay in the buffer
      // until the subnegotiation completes.
      if (cpos != 3 && cpos != 4)
        Flush();
    }

    // *** Event firing methods ***

    public void RaiseCommand(int command)
    {
        if (eventTarget != null)
            eventTarget.FireCommand(command);
    }

    public override async Task NotifyConnectedAsync(int statusCode, string description)
    {
        if (eventTarget != null)
            eventTarget.FireConnected(statusCode, description);
    }

    public override void NotifyConnectionStatus(string connectionEvent, int statusCode, string description, string detail)
    {
        if (eventTarget != null)
            eventTarget.FireConnectionStatus(connectionEvent, statusCode, description);
    }

    public override async Task NotifyDisconnectedAsync(int statusCode, string description)
    {
        if (eventTarget != null)
            eventTarget.FireDisconnected(statusCode, description);
    }

    public void RaiseDataIn(byte[] buf)
    {
        if (eventTarget != null)
            eventTarget.FireDataIn(buf);
    }

    public void RaiseDo(int option)
    {
        if (eventTarget != null)
            eventTarget.FireDo(option);
    }

    public void RaiseDont(int option)
    {
        if (eventTarget != null)
            eventTarget.FireDont(option);
    }

    public override void RaiseError(int errorCode, string description)
    {
        if (eventTarget != null)
            eventTarget.FireError(errorCode, description);
    }

    public override async Task ReadyToSendAsync()
    {
        // The base handling completes before the listener is told it may send.
        await base.ReadyToSendAsync();
        if (eventTarget != null)
            eventTarget.FireReadyToSend();
    }

    public void RaiseSubOption(byte[] arguments)
    {
        if (eventTarget != null)
            eventTarget.FireSubOption(arguments);
    }

    public void RaiseWill(int option)
    {
        if (eventTarget != null)
            eventTarget.FireWill(option);
    }

    public void RaiseWont(int option)
    {
        if (eventTarget != null)
            eventTarget.FireWont(option);
    }
  }
}

#pragma warning restore 1591
