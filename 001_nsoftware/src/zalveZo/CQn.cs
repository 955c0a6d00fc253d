/*
 * Implements the client side of Telnet on top of the rl base: outgoing calls become Telnet byte
 * sequences, and incoming bytes are parsed into plain data and protocol events. Sends build
 * IAC-prefixed packets (commands, DO/DONT/WILL/WONT, subnegotiations) and pass them to ps, while
 * plain data goes through h. Incoming reads go through v, a state machine whose state and buffer
 * persist across reads, so a sequence split between two reads still parses. Each parsed item is
 * forwarded to the CSn owner through its Fire methods, and events are dropped when there is no
 * owner. Reset restores the parser and the Telnet value 23, and runs at construction and from km.
 */
using nsoftware.IPWorks;

namespace zalveZo {
  internal sealed class CQn : nsoftware.IPWorks.Internal.rl {
    /// <summary>
    /// Parser state: 1 plain data, 2 just after IAC (255), 5 to 8 awaiting the option after DO,
    /// DONT, WILL or WONT, 3 inside a subnegotiation, and 4 after IAC inside a subnegotiation.
    /// </summary>
    int state = 1;
    bool transparent = false;
    /// <summary>
    /// Holds plain data waiting to be delivered, or the body of a subnegotiation while state is 3
    /// or 4; it never holds both, because the switch to state 3 flushes plain data first.
    /// </summary>
    nsoftware.IPWorks.Internal.Cpb buffer = new nsoftware.IPWorks.Internal.Cpb();
    CSn owner = null;

    public CQn(object aa, object ab) : base(aa, ab) {
      // The owner is set only when aa is a CSn; otherwise every event method below does nothing.
      if (aa is CSn) {
        this.owner = (CSn)aa;
      }
      Reset();
    }

    public async override System.Threading.Tasks.Task km() {
      Reset();
    }

    private void Reset() {
      this.state = 1;
      this.transparent = false;
      this.buffer = new nsoftware.IPWorks.Internal.Cpb();
      this.mW(0);
      // A failure from vZ is ignored, so gfd is still set to 23 below.
      try {
        this.vZ(23); //TELNET
      } catch (nsoftware.IPWorks.Internal.CpJ) {
      }
      this.gfd = 23;
    }

    public async override System.Threading.Tasks.Task kq() {
      await this.c(this.Bl());
    }

    public async System.Threading.Tasks.Task c(string host) {
      this.IN(host);
      await this.IP(true);
    }

    internal override void Ij() {
      base.Ij();
      this.cli = 0;
      ((nsoftware.IPWorks.Internal.vz)this).M();
    }

    internal override void kk() {
      this.clk = this.sr();
      // A zero result from sr is replaced with 1, so clk is never zero.
      if (this.clk == 0) {
        this.clk = 1;
      }
    }

    public async System.Threading.Tasks.Task V(byte[] data, int offset, int length) {
      await this.M(data, offset, length);
    }

    public async System.Threading.Tasks.Task D(byte[] data) {
      await this.M(data, 0, data.Length);
    }

    public async System.Threading.Tasks.Task M(byte[] data, int offset, int length) {
      await this.h(data, offset, length);
    }

    public async System.Threading.Tasks.Task F(string text) {
      await this.D(nsoftware.IPWorks.Internal.CpX.se(text));
    }

    public async System.Threading.Tasks.Task X(byte command, byte option) {
      byte[] packet;
      // For example, X(253, 1) sends the three bytes 255 253 1, meaning IAC DO option 1.
      packet = new byte[] {255, command, option};
      await this.ps(packet);
    }

    public void e(bool value) {
      this.transparent = value;
    }

    public bool o() {
      return this.transparent;
    }

    public async System.Threading.Tasks.Task l(byte[] data) {
      await this.V(data, 0, data.Length);
    }

    public async System.Threading.Tasks.Task B(int command) {
      byte[] packet;
      packet = new byte[] {255, (byte)command};
      await this.ps(packet);
    }

    public async System.Threading.Tasks.Task g(int command) {
      await this.B(command);
    }

    /// <summary>
    /// a and R both send DO; w and M send DONT; Z and Dc send WILL (251); DD and DU send WONT
    /// (252).
    /// </summary>
    public async System.Threading.Tasks.Task a(int option) {
      await this.X(253, (byte)option);
    }

    public async System.Threading.Tasks.Task R(int option) {
      await this.X(253, (byte)option);
    }

    public async System.Threading.Tasks.Task w(int option) {
      await this.X(254, (byte)option);
    }

    public async System.Threading.Tasks.Task M(int option) {
      await this.X(254, (byte)option);
    }

    public async System.Threading.Tasks.Task Z(int option) {
      await this.X(251, (byte)option);
    }

    public async System.Threading.Tasks.Task Dc(int option) {
      await this.X(251, (byte)option);
    }

    public async System.Threading.Tasks.Task DD(int option) {
      await this.X(252, (byte)option);
    }

    public async System.Threading.Tasks.Task DU(int option) {
      await this.X(252, (byte)option);
    }

    public async System.Threading.Tasks.Task DF(byte[] data) {
      await this.J(data, 0, data.Length);
    }

    public async System.Threading.Tasks.Task J(byte[] data, int offset, int length) {
      await this.n(data, offset, length);
    }

    public async System.Threading.Tasks.Task DI(byte[] data) {
      await this.n(data, 0, data.Length);
    }

    /// <summary>
    /// Wraps data as IAC SB data IAC SE (255 250 … 255 240), without doubling any 255 byte inside
    /// data.
    /// </summary>
    public async System.Threading.Tasks.Task n(byte[] data, int offset, int length) {
      nsoftware.IPWorks.Internal.Cpb packet = new nsoftware.IPWorks.Internal.Cpb();
      packet.F(255);
      packet.F(250);
      // The third argument is the end position, offset plus length, so exactly length bytes of
      // data are copied.
      packet.c(data, offset, length + offset);
      packet.F(255);
      packet.F(240);
      await this.ps(packet.X());
    }

    private void FlushData() {
      // Delivers buffered plain data to the owner as one DataIn event and empties the buffer; an
      // empty buffer fires nothing.
      if (this.buffer.V() > 0) {
        this.De(this.buffer.X());
        this.buffer.s();
      }
    }

    /// <summary>
    /// Trace of the bytes 65, 255, 253, 1: 65 is buffered, 255 moves to state 2, 253 flushes 65
    /// through De and moves to state 5, and 1 fires Do(1) and returns to state 1.
    /// </summary>
    public async override System.Threading.Tasks.Task v(byte[] data, bool flag) {
      for (int i = 0; i < data.Length; i++) {
        // In transparent mode no Telnet parsing happens: the rest of the read, from i onward, is
        // delivered as data and the loop ends.
        if (this.transparent) {
          this.buffer.c(data, i, data.Length);
          this.FlushData();
          break;
        }
        byte b;
        b = data[i];
        int current;
        current = this.state;
        switch (current) {
        // normal
        case 1:
          if (b == 255) {
            this.state = 2;
          }
          else {
            this.buffer.T(b);
          }
          break;

        // iac mode
        // next byte will either be regular data, or signal the start of a telnet command or option.
        case 2:
          // IAC IAC is an escaped data byte, so a single 255 is kept as data.
          if (b == 255) {
            this.buffer.T(255);
            this.state = 1;
          }
          else {
            // Plain data before a command is delivered first, so events reach the owner in stream
            // order.
            this.FlushData();
            if (b == 253)  { // DO
              this.state = 5;
            }
            else if (b == 254)  { // DONT
              this.state = 6;
            }
            else if (b == 251)  { // WILL
              this.state = 7;
            }
            else if (b == 252)  { // WONT
              this.state = 8;
            }
            else if (b == 250)  { // SB
              this.state = 3;
            }
            else {
              // Any other byte after IAC is a command with no option and is reported through Dh.
              this.Dh(b);
              this.state = 1;
            }
          }
          break;

        // do mode
        // supports DO, DONT, WILL, WONT
        case 5:
          this.Dl(b);
          this.state = 1;
          break;
        case 6:
          this.Dk(b);
          this.state = 1;
          break;
        case 7:
          this.Dq(b);
          this.state = 1;
          break;
        case 8:
          this.DB(b);
          this.state = 1;
          break;

        // sub negotation mode
        case 3:
          if (b == 255) {
            this.state = 4;
            break;
          }
          else {
            this.buffer.T(b);
            break;
          }
        case 4:
          if (b == 255) {
            this.buffer.T(255);
            this.state = 3;
            break;
          }
          else if (b == 240) {
            // An empty subnegotiation (IAC SB IAC SE) fires no SubOption event.
            if (this.buffer.V() > 0) {
              this.DP(this.buffer.X());
              this.buffer.s();
            }
            this.state = 1;
            break;
          }
          else {
            // Any byte other than 255 or 240 after IAC inside a subnegotiation is reported as
            // error 4001, and the rest of this read is discarded.
            this.A(new nsoftware.IPWorks.Internal.CpJ(4001, "Invalid server response."));
            return;
          }
        }
      }
      // Delivers any plain data left at the end of the read. Bytes of a subnegotiation that is
      // still open stay in the buffer until it completes.
      if (this.state != 3 && this.state != 4)
        this.FlushData();
    }

    public void Dh(int command) {
      if (this.owner != null) {
        this.owner.FireCommand(command);
      }
    }

    public async override System.Threading.Tasks.Task A(int code, string description) {
      if (this.owner != null) {
        this.owner.FireConnected(code, description);
      }
    }

    public override void L(string connectionEvent, int statusCode, string description, string extra) {
      if (this.owner != null) {
        this.owner.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public async override System.Threading.Tasks.Task j(int code, string description) {
      if (this.owner != null) {
        this.owner.FireDisconnected(code, description);
      }
    }

    public void De(byte[] data) {
      if (this.owner != null) {
        this.owner.FireDataIn(data);
      }
    }

    public void Dl(int option) {
      if (this.owner != null) {
        this.owner.FireDo(option);
      }
    }

    public void Dk(int option) {
      if (this.owner != null) {
        this.owner.FireDont(option);
      }
    }

    public override void m(int code, string description) {
      if (this.owner != null) {
        this.owner.FireError(code, description);
      }
    }

    public async override System.Threading.Tasks.Task kh() {
      // The base handling runs before the owner hears ReadyToSend.
      await this.BaseReadyToSend();
      if (this.owner != null) {
        this.owner.FireReadyToSend();
      }
    }

    public void DP(byte[] data) {
      if (this.owner != null) {
        this.owner.FireSubOption(data);
      }
    }

    public void Dq(int option) {
      if (this.owner != null) {
        this.owner.FireWill(option);
      }
    }

    public void DB(int option) {
      if (this.owner != null) {
        this.owner.FireWont(option);
      }
    }

    private async System.Threading.Tasks.Task BaseReadyToSend() => await base.kh();
  } // CQn
} // zalveZo
