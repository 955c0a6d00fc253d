/*
 * Acts as a client for a binary request/response protocol. Bind credentials, addressing and
 * delivery options are held as plain fields, turned into request bodies through an ips61e8
 * instance, and sent behind a 16-byte header. Every request goes through a(int, byte[]), which
 * stamps a fresh sequence number and then blocks under base.t until the incoming-data handler
 * a(byte[], bool) has parsed a response with that same sequence. Most requests need a bind from
 * v() first; the send methods e and a(byte[]) bind and unbind around themselves when not already
 * bound. Sent packets, responses and connection events are forwarded to the owner when it is an
 * ips61a0.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
internal class ips61ep : ips61r {
  private ips61n systemId = ips61n.a("");
  private ips61n password = ips61n.a("");
  /// <summary>
  /// Index into interfaceVersions, limited to 0..2 by d(int); the mapped value, not the index, goes
  /// into the bind body.
  /// </summary>
  private int interfaceVersionIndex = 0;
  /// <summary>
  /// Set only after a bind response with zero status has come back, and cleared by s() or by the
  /// b(int, ips61n) callback; bl() and the listener forwarding both depend on it.
  /// </summary>
  private bool bound = false;
  /// <summary>
  /// Index into serviceTypes; b(int) keeps it inside the table, so the lookups in e, a(byte[]) and
  /// c(ips61n) stay in range.
  /// </summary>
  private int serviceTypeIndex = 0;
  private ips61n systemType = ips61n.a("");
  private int sourceTon = 0;
  private int destinationTon = 0;
  private int sourceNpi = 1;
  private int destinationNpi = 1;
  /// <summary>
  /// Number of used slots in recipientAddresses and recipientTypes; e reads exactly this many
  /// entries when it builds a multi-recipient request.
  /// </summary>
  private int recipientCount = 0;
  private ips61n[] recipientAddresses = new ips61n[255];
  /// <summary>
  /// Per-recipient type: type 0 is sent with destinationTon and destinationNpi, type 1 with the
  /// address only; a(int, int) accepts only these two values.
  /// </summary>
  private int[] recipientTypes = new int[255];
  /// <summary>
  /// esmClass, messageModeIndex, messageTypeBits and networkFeatureBits are combined by
  /// EsmClassValue into the single byte sent with each submission.
  /// </summary>
  private int esmClass = 0;
  private int messageModeIndex = 0;
  private int messageTypeBits = 0;
  private int networkFeatureBits = 0;
  /// <summary>
  /// registeredDelivery, smeAcknowledgement and intermediateNotification are packed together by
  /// RegisteredDeliveryValue.
  /// </summary>
  private int registeredDelivery = 0;
  private int smeAcknowledgement = 0;
  private bool intermediateNotification = false;
  private ips61n validityPeriod = ips61n.a("");
  private ips61n scheduleDeliveryTime = ips61n.a("");
  private ips61n senderAddress = ips61n.a("");
  private int priority = 1;
  private int protocolId = 0;
  private int dataCoding = 0;
  private ips61n messageId = ips61n.a("");
  /// <summary>
  /// The whole last response, header included; a(int, byte[]) returns it, and callers parse it with
  /// a new ips61e8.
  /// </summary>
  private byte[] responsePdu = ips61dx.b;
  private int responseCommandId = 0;
  /// <summary>
  /// Status and sequence are copied from offsets 8 and 12 of the last complete response; a(int,
  /// byte[]) waits on responseSequence and throws when responseStatus is not zero.
  /// </summary>
  private int responseStatus = 0;
  private int responseSequence = 0;
  /// <summary>
  /// True while the next chunk expected is a 16-byte header, false while a body of known length is
  /// expected.
  /// </summary>
  private bool awaitingHeader = true;
  /// <summary>
  /// Incremented before each send, so the first request carries 1; responses are matched to
  /// requests by this value.
  /// </summary>
  private int sequenceNumber = 0;
  private static int[] interfaceVersions = {0, 1, 2};
  private static ips61n[] serviceTypes = {ips61n.a("CMT "), ips61n.a("CPT "), ips61n.a("VMN "), ips61n.a("VMA "), ips61n.a("WAP "), ips61n.a("USSD")};
  private static int[] registeredDeliveryMasks = {16384, 24576, 4096, 12288};
  /// <summary>
  /// Values ORed into the esm byte, chosen by messageModeIndex.
  /// </summary>
  private static int[] messageModes = {115, 125, 120, 100};
  private ips61e8 pduWriter;
  private ips61a0 listener;
  /// <summary>
  /// Four zero bytes written into the status slot of every outgoing header.
  /// </summary>
  private static byte[] emptyStatus = {0, 0, 0, 0};
  /// <summary>
  /// Configures the base before use, and any ips61a7 raised during that setup is swallowed. It
  /// passes 16 to an, the header size that a(byte[], bool) expects first, and sets defaults through
  /// g(ips61n) and g(int). When owner is not an ips61a0, listener stays null and every forwarding
  /// callback does nothing.
  /// </summary>
  public ips61ep(object owner, object context) : base(owner, context) {
    try {
      base.g(false);
      base.k(ips61dx.b);
      this.an(16);
      this.s(10);
      base.g(true);
      this.g(ips61n.a(""));
      this.g(2775);
     } catch (ips61a7) {}
    if (owner is ips61a0) {
      this.listener = (ips61a0) owner;
     }
   }
  /// <summary>
  /// Rejected with 621 while bl() is true, so the system id cannot change under an active bind; h
  /// and d(int) follow the same pattern with 622 and 623.
  /// </summary>
  public void d(ips61n value) {
    if (bl()) {
      throw new ips61by(621);
     }
    this.systemId = value;
   }
  public ips61n e() {
    ips61n result = this.systemId;
    return result;
   }
  public void h(ips61n value) {
    if (bl()) {
      throw new ips61by(622);
     }
    this.password = value;
   }
  public ips61n f() {
    ips61n result = this.password;
    return result;
   }
  /// <summary>
  /// g(ips61n)/z() and g(int)/c() only pass through to base members; j() hands their current values
  /// to b when it connects.
  /// </summary>
  public void g(ips61n value) {
    ba(value);
   }
  public ips61n z() {
    ips61n result = bn();
    return result;
   }
  public void g(int value) {
    au(value);
   }
  public int c() {
    int result = bm();
    return result;
   }
  /// <summary>
  /// Accepts only 0, 1 or 2, the indexes of interfaceVersions; any other value raises 625.
  /// </summary>
  public void d(int value) {
    if (bl()) {
      throw new ips61by(623);
     }
    if (value < 0 || value > 2) {
      throw new ips61by(625);
     }
    this.interfaceVersionIndex = value;
   }
  public int y() {
    int result = this.interfaceVersionIndex;
    return result;
   }
  /// <summary>
  /// True only when the base check passes and a bind has succeeded, so a connection without a bind
  /// counts as not bound for e and a(byte[]).
  /// </summary>
  public bool bl() {
    bool result = base.bl() && this.bound;
    return result;
   }
  public void a(ips61n value) {
    this.validityPeriod = value;
   }
  public ips61n q() {
    ips61n result = this.validityPeriod;
    return result;
   }
  public void i(ips61n value) {
    this.scheduleDeliveryTime = value;
   }
  public ips61n l() {
    ips61n result = this.scheduleDeliveryTime;
    return result;
   }
  /// <summary>
  /// Accepts 0 to 3, and the value goes unchanged into the priority byte written by e.
  /// </summary>
  public void e(int value) {
    if (value < 0 || value > 3) {
      ips61n message = ips61n.a("Message Priority must be between 0 and " + 3);
      throw new ips61by(624, message);
     }
    this.priority = value;
   }
  public int d() {
    int result = this.priority;
    return result;
   }
  public ips61n k() {
    ips61n result = this.messageId;
    return result;
   }
  public void b(int value) {
    // The upper limit comes from serviceTypes.Length, so with six entries the allowed range is 0
    // to 5.
    if (value < 0 || value >= ips61ep.serviceTypes.Length) {
      ips61n message = ips61n.a("service type must be between 0 and " + (ips61ep.serviceTypes.Length - 1));
      throw new ips61by(624, message);
     }
    this.serviceTypeIndex = value;
   }
  public int r() {
    int result = this.serviceTypeIndex;
    return result;
   }
  public void k(ips61n value) {
    // Length is measured with value.d() and must not exceed 12.
    if (value.d() > 12) {
      ips61n message = ips61n.a("system type cannot be longer than 12 bytes");
      throw new ips61by(624, message);
     }
    this.systemType = value;
   }
  public ips61n i() {
    ips61n result = this.systemType;
    return result;
   }
  /// <summary>
  /// Only the count changes; slots beyond the old count keep whatever they already held.
  /// </summary>
  public void c(int value) {
    if (value < 0 || value > 255) {
      ips61n message = ips61n.a("recipient count must be between 0 and " + 255);
      throw new ips61by(624, message);
     }
    this.recipientCount = value;
   }
  public int g() {
    int result = this.recipientCount;
    return result;
   }
  /// <summary>
  /// Stores into the given slot without changing recipientCount.
  /// </summary>
  public void d(int index, ips61n address) {
    if (index < 0 || index > this.recipientCount) {
      throw new ips61by(626);
     }
    this.recipientAddresses[index] = address;
   }
  public ips61n h(int index) {
    if (index < 0 || index > this.recipientCount) {
      throw new ips61by(626);
     }
    ips61n result = this.recipientAddresses[index];
    return result;
   }
  public void a(int index, int recipientType) {
    if (index < 0 || index > this.recipientCount) {
      throw new ips61by(626);
     }
    if (recipientType != 0 && recipientType != 1) {
      ips61n message = ips61n.a("recipient type can only be 0 or 1");
      throw new ips61by(624, message);
     }
    this.recipientTypes[index] = recipientType;
   }
  public int m(int index) {
    if (index < 0 || index > this.recipientCount) {
      throw new ips61by(626);
     }
    int result = this.recipientTypes[index];
    return result;
   }
  /// <summary>
  /// Replaces the list with one type-0 recipient, which is exactly the case where e sends command 4
  /// instead of 33; older slots stay in the arrays but are no longer read.
  /// </summary>
  public void j(ips61n address) {
    this.recipientCount = 1;
    this.recipientAddresses[0] = address;
    this.recipientTypes[0] = 0;
   }
  public ips61n p() {
    ips61n result = this.recipientAddresses[0];
    return result;
   }
  /// <summary>
  /// Falls back to c1() whenever senderAddress is empty, that is when d() is 0; every request body
  /// takes its sender from here.
  /// </summary>
  public ips61n n() {
    ips61n result = this.senderAddress.d() > 0 ? this.senderAddress : this.c1();
    return result;
   }
  public void b(ips61n value) {
    this.senderAddress = value;
   }
  public int t() {
    int result = this.sourceTon;
    return result;
   }
  public void l(int value) {
    this.sourceTon = value;
   }
  public int m() {
    int result = this.sourceNpi;
    return result;
   }
  public void f(int value) {
    this.sourceNpi = value;
   }
  public int u() {
    int result = this.destinationTon;
    return result;
   }
  public void k(int value) {
    this.destinationTon = value;
   }
  public int x() {
    int result = this.destinationNpi;
    return result;
   }
  public void j(int value) {
    this.destinationNpi = value;
   }
  public int w() {
    int result = this.dataCoding;
    return result;
   }
  public void n(int value) {
    this.dataCoding = value;
   }
  public int h() {
    int result = this.protocolId;
    return result;
   }
  public void i(int value) {
    this.protocolId = value;
   }
  /// <summary>
  /// Handles named settings. When setting.a() is true, the current value is returned as text;
  /// otherwise the value from setting.b(), or from setting.f() for SenderAddress, is stored and
  /// ips61dx.d is returned. Reading SenderAddress returns n(), so it reports the c1() fallback.
  /// Unmatched names go to the base implementation.
  /// </summary>
  protected internal override ips61n a(ips61a setting) {
    ips61n result;
    if (setting.a(ips61n.a("SourceTON"))) {
      if (setting.a()) {
        result = ips61n.a(ips61n.a(ips61dx.d) + this.t());
       } else {
        this.l(setting.b());
        result = ips61dx.d;
       }
     } else if (setting.a(ips61n.a("SourceNPI"))) {
      if (setting.a()) {
        result = ips61n.a(ips61n.a(ips61dx.d) + this.m());
       } else {
        this.f(setting.b());
        result = ips61dx.d;
       }
     } else if (setting.a(ips61n.a("DestinationTON"))) {
      if (setting.a()) {
        result = ips61n.a(ips61n.a(ips61dx.d) + this.u());
       } else {
        this.k(setting.b());
        result = ips61dx.d;
       }
     } else if (setting.a(ips61n.a("DestinationNPI"))) {
      if (setting.a()) {
        result = ips61n.a(ips61n.a(ips61dx.d) + this.x());
       } else {
        this.j(setting.b());
        result = ips61dx.d;
       }
     } else if (setting.a(ips61n.a("SenderAddress"))) {
      if (setting.a()) {
        result = this.n();
       } else {
        this.b(setting.f());
        result = ips61dx.d;
       }
     } else if (setting.a(ips61n.a("DataCoding"))) {
      if (setting.a()) {
        result = ips61n.a(ips61n.a(ips61dx.d) + this.w());
       } else {
        this.n(setting.b());
        result = ips61dx.d;
       }
     } else if (setting.a(ips61n.a("ProtocolId"))) {
      if (setting.a()) {
        result = ips61n.a(ips61n.a(ips61dx.d) + this.h());
       } else {
        this.i(setting.b());
        result = ips61dx.d;
       }
     } else {
      result = base.a(setting);
     }
    return result;
   }
  /// <summary>
  /// Appends at index recipientCount and then increments it; with 255 entries already present, the
  /// call fails with 624 and nothing changes.
  /// </summary>
  public void a(int recipientType, ips61n address) {
    if (this.recipientCount < 255) {
      this.recipientAddresses[this.recipientCount] = address;
      this.recipientTypes[this.recipientCount] = recipientType;
      this.recipientCount++;
     } else {
      ips61n message = ips61n.a("already at max recipient count");
      throw new ips61by(624, message);
     }
   }
  /// <summary>
  /// Stores the credentials directly, bypassing the 621/622 checks in d and h, then binds at once
  /// through v().
  /// </summary>
  public void a(ips61n user, ips61n secret) {
    this.systemId = user;
    this.password = secret;
    this.v();
   }
  /// <summary>
  /// Under base.t, passes z() and c() to b, then keeps calling da() until base.bl() reports true;
  /// the loop has no timeout of its own.
  /// </summary>
  public void j() {
    lock (base.t) {
      this.bp();
      this.b(this.z(), this.c());
      while (!base.bl()) {
        this.da();
       }
     }
   }
  /// <summary>
  /// Connects first if base.bl() is false, then sends command 2 with systemId, password,
  /// systemType, the mapped interface version, sourceTon, sourceNpi and a trailing 0. bound is set
  /// only after a(int, byte[]) returns, and that call throws on a non-zero status, so a refused
  /// bind leaves bound false.
  /// </summary>
  public void v() {
    lock (base.t) {
      if (!base.bl()) {
        this.j();
       }
      this.pduWriter = new ips61e8();
      this.pduWriter.a(this.systemId);
      this.pduWriter.a(this.password);
      this.pduWriter.a(this.systemType);
      this.pduWriter.b(ips61ep.interfaceVersions[this.interfaceVersionIndex], 1);
      this.pduWriter.b(this.sourceTon, 1);
      this.pduWriter.b(this.sourceNpi, 1);
      this.pduWriter.b(0, 1);
      this.a(2, this.pduWriter.c());
      this.bound = true;
      this.c(0, ips61n.a("OK."));
     }
   }
  /// <summary>
  /// Sends command 6 with ips61e8.d as the body and clears bound once the response has arrived.
  /// </summary>
  public void s() {
    this.pduWriter = new ips61e8();
    this.a(6, ips61e8.d);
    this.bound = false;
   }
  /// <summary>
  /// The finally block makes sure base.ad() runs and the da() loop waits for base.bl() to turn
  /// false, even when the unbind request throws.
  /// </summary>
  public void ad() {
    lock (base.t) {
      this.bp();
      try {
        if (this.bound) {
          this.s();
         }
       } finally {
        base.ad();
        while (base.bl()) {
          this.da();
         }
       }
     }
   }
  /// <summary>
  /// Command 21 with an ips61e8.d body; like every request, it blocks until the matching response
  /// arrives.
  /// </summary>
  public void o() {
    lock (base.t) {
      this.pduWriter = new ips61e8();
      this.a(21, ips61e8.d);
     }
   }
  /// <summary>
  /// Header layout: bytes 0-3 hold the total length, 4-7 the command id, 8-11 a zero status, 12-15
  /// the new sequence number, then the body follows. A 10-byte body sent after sequence 4 gets
  /// length 26 and sequence 5. The packet is sent before base.t is taken, then the thread calls
  /// da() until a(byte[], bool) has stored a response with that sequence. A non-zero status becomes
  /// ips61by 620 with the DescribeStatus text.
  /// </summary>
  public byte[] a(int commandId, byte[] body) {
    byte[] packet = new byte[body.Length + 16];
    ips61o.a(ips61e8.a(packet.Length, 4), 0, packet, 0, 4);
    ips61o.a(ips61e8.a(commandId, 4), 0, packet, 4, 4);
    ips61o.a(ips61ep.emptyStatus, 0, packet, 8, 4);
    ips61o.a(ips61e8.a(this.sequenceNumber = this.sequenceNumber + 1, 4), 0, packet, 12, 4);
    ips61o.a(body, 0, packet, 16, body.Length);
    this.c8();
    base.g(packet);
    this.c(1, packet);
    lock (base.t) {
      this.bp();
      while (this.responseSequence != this.sequenceNumber) {
        this.da();
       }
      if (this.responseStatus != 0) {
        ips61n description = this.DescribeStatus(this.responseStatus);
        throw new ips61by(620, description);
       }
     }
    return this.responsePdu;
   }
  /// <summary>
  /// Limits text to 255 as measured by d(). Binds on demand and unbinds at the end only if it made
  /// that bind itself, so a caller's own bind is left open.
  /// </summary>
  public ips61n e(ips61n text) {
    if (text.d() > 255) {
      ips61n message = ips61n.a("message body cannot be longer than " + 255);
      throw new ips61by(627, message);
     }
    lock (base.t) {
      bool wasBound = this.bl();
      if (!wasBound) {
        this.v();
       }
      this.pduWriter = new ips61e8();
      this.pduWriter.a(ips61ep.serviceTypes[this.serviceTypeIndex]);
      this.pduWriter.b(this.sourceTon, 1);
      this.pduWriter.b(this.sourceNpi, 1);
      this.pduWriter.a(this.n());
      int commandId;
      // Exactly one type-0 recipient uses command 4 with a single TON/NPI/address group; any other
      // list, an empty one included, uses command 33 with a count byte and one entry per
      // recipient.
      if (this.recipientCount == 1 && this.recipientTypes[0] == 0) {
        commandId = 4;
        this.pduWriter.b(this.destinationTon, 1);
        this.pduWriter.b(this.destinationNpi, 1);
        this.pduWriter.a(this.recipientAddresses[0]);
       } else {
        commandId = 33;
        this.pduWriter.b(this.recipientCount, 1);
        for (int i = 0; i < this.recipientCount; i++) {
          // Each entry starts with a flag byte: 1 followed by TON, NPI and address for type 0, or
          // 2 followed only by the address for type 1.
          if (this.recipientTypes[i] == 0) {
            this.pduWriter.b(1, 1);
            this.pduWriter.b(this.destinationTon, 1);
            this.pduWriter.b(this.destinationNpi, 1);
            this.pduWriter.a(this.recipientAddresses[i]);
           } else {
            this.pduWriter.b(2, 1);
            this.pduWriter.a(this.recipientAddresses[i]);
           }
         }
       }
      // After the addresses come the esm byte, protocol id, priority, schedule time, validity
      // period, registered delivery, a 0, data coding, another 0 and finally the text.
      this.pduWriter.b(this.EsmClassValue(), 1);
      this.pduWriter.b(this.h(), 1);
      this.pduWriter.b(this.priority, 1);
      this.pduWriter.a(this.scheduleDeliveryTime);
      this.pduWriter.a(this.validityPeriod);
      this.pduWriter.b(this.RegisteredDeliveryValue(), 1);
      this.pduWriter.b(0, 1);
      this.pduWriter.b(this.dataCoding, 1);
      this.pduWriter.b(0, 1);
      this.pduWriter.b(text);
      byte[] responseBytes = this.a(commandId, this.pduWriter.c());
      ips61e8 response = new ips61e8(responseBytes);
      this.messageId = response.a();
      // For command 33 the response also lists recipients that failed. Each one is reported
      // through base.a with its status text instead of being thrown, so the call still returns the
      // message id.
      if (commandId == 33) {
        int failedCount = response.b(1);
        for (int j = 0; j < failedCount; j++) {
          int failedTon = response.b(1);
          int failedNpi = response.b(1);
          ips61n failedAddress = response.a();
          int errorStatus = response.b(4);
          ips61n description = this.DescribeStatus(errorStatus);
          base.a(new ips61by(620, description));
         }
       }
      // If the send throws, execution never reaches this point, and a bind made on demand stays
      // open.
      if (!wasBound) {
        this.ad();
       }
     }
    ips61n result = this.messageId;
    return result;
   }
  /// <summary>
  /// Accepts at most 65535 bytes. Unlike e, it always targets recipientAddresses[0] only and sends
  /// command 259, passing a fixed 16 and then the data together with 1060 to pduWriter.
  /// </summary>
  public ips61n a(byte[] data) {
    if (data.Length > 65535) {
      ips61n message = ips61n.a("data body cannot be longer than " + 65535);
      throw new ips61by(627, message);
     }
    lock (base.t) {
      bool wasBound = this.bl();
      if (!wasBound) {
        this.v();
       }
      this.pduWriter = new ips61e8();
      this.pduWriter.a(ips61ep.serviceTypes[this.serviceTypeIndex]);
      this.pduWriter.b(this.sourceTon, 1);
      this.pduWriter.b(this.sourceNpi, 1);
      this.pduWriter.a(this.n());
      this.pduWriter.b(this.destinationTon, 1);
      this.pduWriter.b(this.destinationNpi, 1);
      this.pduWriter.a(this.recipientAddresses[0]);
      this.pduWriter.b(this.EsmClassValue(), 1);
      this.pduWriter.b(this.RegisteredDeliveryValue(), 1);
      this.pduWriter.b(16, 1);
      this.pduWriter.a(1060, data);
      byte[] responseBytes = this.a(259, this.pduWriter.c());
      ips61e8 response = new ips61e8(responseBytes);
      this.messageId = response.a();
      if (!wasBound) {
        this.ad();
       }
     }
    ips61n result = this.messageId;
    return result;
   }
  /// <summary>
  /// Sends command 3 with the queried id and the sender. If the returned final date is empty, the
  /// result is state and error joined by a colon: state 2 with error 0 gives "2:0". Otherwise the
  /// date is returned. Unlike e, it does not bind on demand.
  /// </summary>
  public ips61n f(ips61n queriedId) {
    lock (base.t) {
      this.pduWriter = new ips61e8();
      this.pduWriter.a(queriedId);
      this.pduWriter.b(this.sourceTon, 1);
      this.pduWriter.b(this.sourceNpi, 1);
      this.pduWriter.a(this.n());
      byte[] responseBytes = this.a(3, this.pduWriter.c());
      ips61e8 response = new ips61e8(responseBytes);
      queriedId = response.a();
      ips61n finalDate = response.a();
      int messageState = response.b(1);
      int errorCode = response.b(1);
      ips61n result;
      if (finalDate.d() == 0) {
        result = ips61n.a(messageState + ":" + errorCode);
       } else {
        result = finalDate;
       }
      return result;
     }
   }
  /// <summary>
  /// Command 8 carries the service type, the id, the sender and the first recipient; the response
  /// body is not read.
  /// </summary>
  public void c(ips61n cancelledId) {
    lock (base.t) {
      this.pduWriter = new ips61e8();
      this.pduWriter.a(ips61ep.serviceTypes[this.serviceTypeIndex]);
      this.pduWriter.a(cancelledId);
      this.pduWriter.b(this.sourceTon, 1);
      this.pduWriter.b(this.sourceNpi, 1);
      this.pduWriter.a(this.n());
      this.pduWriter.b(this.destinationTon, 1);
      this.pduWriter.b(this.destinationNpi, 1);
      this.pduWriter.a(this.recipientAddresses[0]);
      this.a(8, this.pduWriter.c());
     }
   }
  /// <summary>
  /// Command 7: two empty values sit where e would put scheduleDeliveryTime and validityPeriod,
  /// followed by registered delivery, a 0 and the new text of at most 255.
  /// </summary>
  public void b(ips61n replacedId, ips61n text) {
    if (text.d() > 255) {
      ips61n message = ips61n.a("message body cannot be longer than " + 255);
      throw new ips61by(627, message);
     }
    lock (base.t) {
      this.pduWriter = new ips61e8();
      this.pduWriter.a(replacedId);
      this.pduWriter.b(this.sourceTon, 1);
      this.pduWriter.b(this.sourceNpi, 1);
      this.pduWriter.a(this.n());
      this.pduWriter.a(ips61n.a(""));
      this.pduWriter.a(ips61n.a(""));
      this.pduWriter.b(this.RegisteredDeliveryValue(), 1);
      this.pduWriter.b(0, 1);
      this.pduWriter.b(text);
      this.a(7, this.pduWriter.c());
     }
   }
  /// <summary>
  /// Reads responses in two steps. In header mode the first four bytes give the total length, and
  /// anything below 16 throws 620 with the status 2 text. The 16 header bytes are copied into a
  /// fresh responsePdu and, if a body follows, an receives its length, for example 21 - 16 = 5. The
  /// next chunk fills offset 16 onward, and an is set back to 16.
  /// </summary>
  public override void a(byte[] chunk, bool last) {
    if (this.awaitingHeader) {
      int length = ips61e8.a(chunk, 0, 4);
      if (length < 16) {
        throw new ips61by(620, this.DescribeStatus(2));
       }
      this.responsePdu = new byte[length];
      ips61o.a(chunk, 0, this.responsePdu, 0, 16);
      if (length > 16) {
        this.awaitingHeader = false;
        this.an(length - 16);
       }
     } else {
      ips61o.a(chunk, 0, this.responsePdu, 16, chunk.Length);
      this.awaitingHeader = true;
      this.an(16);
     }
    // Reached only when a full PDU sits in responsePdu; updating responseSequence here is what
    // releases the wait loop in a(int, byte[]).
    if (this.awaitingHeader) {
      this.responseCommandId = ips61e8.a(this.responsePdu, 4, 4);
      this.responseStatus = ips61e8.a(this.responsePdu, 8, 4);
      this.responseSequence = ips61e8.a(this.responsePdu, 12, 4);
      this.c(0, this.responsePdu);
     }
   }
  public override void a(ips61n address, int port, ips61n description, ips61n extra) {
    if (this.listener != null) {
      this.listener.d(address, port, description);
     }
   }
  /// <summary>
  /// Forwards only while bound, so events raised before the bind completes are not reported.
  /// </summary>
  public override void c(int code, ips61n description) {
    if (this.listener != null && this.bound) {
      this.listener.h(code, description);
     }
   }
  /// <summary>
  /// Forwards while bound, then always clears bound, so later bl() checks fail and ad() skips the
  /// unbind request.
  /// </summary>
  public override void b(int code, ips61n description) {
    if (this.listener != null && this.bound) {
      this.listener.i(code, description);
     }
    this.bound = false;
   }
  /// <summary>
  /// direction is 1 for packets sent by a(int, byte[]) and 0 for complete responses passed on by
  /// a(byte[], bool).
  /// </summary>
  public void c(int direction, byte[] packet) {
    if (this.listener != null) {
      this.listener.a(direction, packet);
     }
   }
  /// <summary>
  /// With every bit field at its default and messageModeIndex 0, the result is 0 | 115 | 0 | 0 =
  /// 115. messageTypeBits lands at bit 4 and networkFeatureBits at bit 6, with no masking.
  /// </summary>
  private int EsmClassValue() {
    int result = this.esmClass | ips61ep.messageModes[this.messageModeIndex] | (this.messageTypeBits << 4) | (this.networkFeatureBits << 6);
    return result;
   }
  /// <summary>
  /// registeredDelivery fills the low bits, smeAcknowledgement is shifted by 2, and intermediate
  /// notification sets bit 4: with 1, 1 and true the value is 1 | 4 | 16 = 21.
  /// </summary>
  private int RegisteredDeliveryValue() {
    int result = this.registeredDelivery | (this.smeAcknowledgement << 2) | ((this.intermediateNotification ? 1 : 0) << 4);
    return result;
   }
  /// <summary>
  /// Maps a response status to text for ips61by messages; any code not listed yields a generic
  /// description.
  /// </summary>
  private ips61n DescribeStatus(int status) {
    ips61n result;
    switch (status) {
      case 0:
        result = ips61n.a("no error");
        break;
      case 1:
        result = ips61n.a("message length is invalid");
        break;
      case 2:
        result = ips61n.a("command length is invalid");
        break;
      case 3:
        result = ips61n.a("command id is invalid");
        break;
      case 4:
        result = ips61n.a("invalid bind status");
        break;
      case 5:
        result = ips61n.a("already bound");
        break;
      case 6:
        result = ips61n.a("invalid priority value");
        break;
      case 7:
        result = ips61n.a("invalid registered delivery value");
        break;
      case 8:
        result = ips61n.a("MC error (system unavailable)");
        break;
      case 10:
        result = ips61n.a("invalid source address");
        break;
      case 11:
        result = ips61n.a("invalid desination address");
        break;
      case 12:
        result = ips61n.a("invalid message id");
        break;
      case 13:
        result = ips61n.a("bind operation failed");
        break;
      case 14:
        result = ips61n.a("invalid password");
        break;
      case 15:
        result = ips61n.a("invalid user id");
        break;
      case 17:
        result = ips61n.a("cancel operation failed");
        break;
      case 18:
        result = ips61n.a("replace operation failed");
        break;
      case 19:
        result = ips61n.a("message queue full");
        break;
      case 21:
        result = ips61n.a("invalid service type");
        break;
      case 51:
        result = ips61n.a("invalid number of recipients");
        break;
      case 52:
        result = ips61n.a("invalid distribution list name");
        break;
      case 64:
        result = ips61n.a("invalid recipient type");
        break;
      case 66:
        result = ips61n.a("submit with replace option invalid");
        break;
      case 67:
        result = ips61n.a("invalid esm class");
        break;
      case 68:
        result = ips61n.a("cannot submit to distribution list");
        break;
      case 69:
        result = ips61n.a("submit operation failed");
        break;
      case 72:
        result = ips61n.a("invalid source TON (Type Of Number)");
        break;
      case 73:
        result = ips61n.a("invalid source NPI (Numbering Plan Indicator)");
        break;
      case 80:
        result = ips61n.a("invalid destination TON (Type Of Number)");
        break;
      case 81:
        result = ips61n.a("invalid destination NPI (Numbering Plan Indicator)");
        break;
      case 83:
        result = ips61n.a("invalid system type");
        break;
      case 84:
        result = ips61n.a("invalid replace if present value");
        break;
      case 85:
        result = ips61n.a("invalid number of messages");
        break;
      case 88:
        result = ips61n.a("message throttled (exceeded message limit)");
        break;
      case 97:
        result = ips61n.a("invalid scheduled delivery value");
        break;
      case 98:
        result = ips61n.a("invalid expiration date");
        break;
      case 99:
        result = ips61n.a("invalid message id");
        break;
      case 100:
        result = ips61n.a("receiver temporary application error (retry message)");
        break;
      case 101:
        result = ips61n.a("receiver permanent application error (do not retry message)");
        break;
      case 102:
        result = ips61n.a("receiver reject errpr (message rejected)");
        break;
      case 103:
        result = ips61n.a("query operation failed");
        break;
      case 192:
        result = ips61n.a("error in TLV options");
        break;
      case 193:
        result = ips61n.a("TLV not allowed for this PDU");
        break;
      case 194:
        result = ips61n.a("invalid TLV length");
        break;
      case 195:
        result = ips61n.a("missing an expected TLV");
        break;
      case 196:
        result = ips61n.a("invalid TLV value");
        break;
      case 254:
        result = ips61n.a("delivery failure");
        break;
      case 255:
        result = ips61n.a("unknown error");
        break;
      case 256:
        result = ips61n.a("unauthorized use of service type");
        break;
      case 257:
        result = ips61n.a("operation prohibited due to use");
        break;
      case 258:
        result = ips61n.a("service type unavailable");
        break;
      case 259:
        result = ips61n.a("service type denied due to use");
        break;
      case 260:
        result = ips61n.a("invalid data coding scheme");
        break;
      case 261:
        result = ips61n.a("invalid source address sub unit");
        break;
      case 262:
        result = ips61n.a("invalid desination address sub unit");
        break;
      case 263:
        result = ips61n.a("invalid broadcast frequency interval");
        break;
      case 264:
        result = ips61n.a("invalid broadcast alias name");
        break;
      case 265:
        result = ips61n.a("invalid broadcast area format");
        break;
      case 266:
        result = ips61n.a("invalid number of broadcast areas");
        break;
      case 267:
        result = ips61n.a("invalid broadcast content type");
        break;
      case 268:
        result = ips61n.a("invalid broadcast message class");
        break;
      case 269:
        result = ips61n.a("broadcast operation failed");
        break;
      case 270:
        result = ips61n.a("query broadcast operation failed");
        break;
      case 271:
        result = ips61n.a("cancel broadcast operation failed");
        break;
      default:
        result = ips61n.a("no error description available");
        break;
     }
    return result;
   }
 }

}
