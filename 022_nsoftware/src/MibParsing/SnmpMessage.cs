/*
 * Holds the fields of one SNMP message with version field 0, 1 or 3, and converts between those
 * fields and BER packets built with AsnBuffer. To send, EncodeMessage writes the version and
 * community, or the v3 header and USM parameters from BuildUsmParameters. It then adds the PDU
 * from EncodePdu and the bindings from engine.D(). For v3 it may encrypt the scoped PDU and then
 * patch the authentication digest into the finished bytes. Receiving takes two calls, ParseMessage
 * and then DecodeMessage, which refills engine.D(). Attach must come first, because both paths
 * dereference engine.
 */
using System;
using System.Security.Cryptography;

namespace MibParsing
{
  /// <summary>
  /// SNMP message (PACKET)
  /// </summary>
  internal sealed class SnmpMessage : ITimeoutProvider
  {

    /// <summary>
    /// Used only to seed SaltValue with a random starting point.
    /// </summary>
    private RandomNumberGenerator random = RandomNumberGenerator.Create();

    /// <summary>
    /// Set only by Attach; Reset skips its engine steps while this is null, but the encode and
    /// decode paths dereference it unconditionally.
    /// </summary>
    private IKeyProvider engine;

    public String AgentAddress;

    public String Enterprise;

    public int GenericTrap;

    public int SpecificTrap;

    public long TimeStamp;

    public String UserName = "";

    public String ContextEngineId = "";

    public String PrivacyPassword = "";

    public String TrapOid;

    public int Retries = 0;

    public int SnmpVersion;

    /// <summary>
    /// The v3 msgFlags byte: bit 1 is authentication, bit 2 privacy and bit 4 reportable, matching
    /// the bits EncodeMessage sets.
    /// </summary>
    public int SecurityFlags;

    internal int PduType;

    internal int ResponseStatus;

    /// <summary>
    /// DecodeMessage decrypts the scoped PDU only when this is 2, and sets it to 1 when decryption
    /// fails; Reset returns it to 0.
    /// </summary>
    internal int AuthState;

    internal int RequestId;

    internal int ErrorStatus;

    internal byte[] Community = FipsSettings.N;

    internal int EngineBoots;

    internal int EngineTime;

    internal int ErrorIndex;

    /// <summary>
    /// The v3 msgID, post-incremented on every v3 encode. Reset leaves it alone, so IDs keep rising
    /// across messages, but ParseMessage overwrites it with the received ID.
    /// </summary>
    internal int NextMessageId;

    internal int MaxMessageSize;

    internal int DefaultSecurityLevel;

    /// <summary>
    /// 3 is the USM security model; ParseMessage rejects any other value with error 316.
    /// </summary>
    internal int SecurityModelId;

    /// <summary>
    /// Reset runs while engine is still null, so engine.D() and gg() are not touched and
    /// MaxMessageSize keeps 16384 until an engine is attached and Reset runs again.
    /// </summary>
    public SnmpMessage() : base(new object())
    {
      NextMessageId = 1;
      SecurityFlags = 0;
      SecurityModelId = 3;
      MaxMessageSize = 16384;
      Reset(true);
    }

    /// <summary>
    /// Cipher gets the provider here, so a CipherBase assigned to Cipher after Attach would not
    /// have it.
    /// </summary>
    public void Attach(IKeyProvider provider)
    {
      engine = provider;
      Cipher.SetProvider(provider);
    }

    public CipherBase Cipher = new DefaultCipher();

    /// <summary>
    /// Running privacy-salt counter. It is seeded randomly on first use and incremented on each USM
    /// build, and Reset leaves it alone, so successive messages get different salts.
    /// </summary>
    internal long SaltValue = 0;

    /// <summary>
    /// Taken from the received security parameters; DecodeMessage uses this and AuthoritativeTime
    /// to rebuild the 16-byte IV.
    /// </summary>
    internal int AuthoritativeBoots = 0;

    internal int AuthoritativeTime = 0;

    internal byte[] AuthDigest;

    internal byte[] PrivacySalt;

    private AsnBuffer buffer = new AsnBuffer();

    internal int NextBindIndex;

    internal int CurrentBindIndex;

    /// <summary>
    /// NextMessageId, SaltValue, SecurityFlags, UserName and ContextEngineId survive a Reset.
    /// Passing false keeps the Cipher state, and ParseMessage always passes true.
    /// </summary>
    public void Reset(bool clearCipher)
    {
      PduType = ResponseStatus = 0;
      if (engine != null)
      {
        engine.D().Clear();
        MaxMessageSize = engine.gg();
      }
      Enterprise = "";
      SpecificTrap = GenericTrap = 0;
      TimeStamp = 0;
      ErrorStatus = ErrorIndex = EngineBoots = EngineTime = 0;
      buffer.w();
      AuthDigest = FipsSettings.N;
      PrivacySalt = FipsSettings.N;
      AgentAddress = "";
      Community = IKeyProvider.Y;
      RequestId = 1;
      AuthState = 0;
      SnmpVersion = 1;
      TrapOid = "";
      DefaultSecurityLevel = 0;
      if (clearCipher)
      {
        Cipher.Reset();
      }
      NextBindIndex = CurrentBindIndex = -1;
    }

    public void SetRequestId(int requestId)
    {
      RequestId = requestId;
    }

    public int GetRequestId()
    {
      return RequestId;
    }

    /// <summary>
    /// Writes the six USM fields in protocol order: engine ID, boots, time, user name,
    /// authentication parameters and privacy parameters. The finished buffer is then nested inside
    /// a wrapper, which ParseMessage undoes by re-parsing buffer.n(2).
    /// </summary>
    private AsnBuffer BuildSecurityParameters(byte[] engineId, int boots, int time, byte[] userName, byte[] digest, byte[] salt)
    {
      AsnBuffer parameters = new AsnBuffer();
      parameters.B(engineId);
      parameters.s(boots);
      parameters.s(time);
      parameters.B(userName);
      parameters.B(digest);
      parameters.B(salt);
      parameters.V();
      AsnBuffer wrapper = new AsnBuffer();
      wrapper.Kw(parameters);
      wrapper.a(4);
      return wrapper;
    }

    /// <summary>
    /// Kinds 1, 2, 3, 6 and 7 take the engine ID from engine.lm, and when authenticating they need
    /// a known engine.ln. Kinds 8 and 9 also use lm, but with time 0. Kinds 4, 5, 10 and 11 use
    /// engine.ll and EngineIdBuilder.v().
    /// </summary>
    private AsnBuffer BuildUsmParameters(int kind)
    {
      long time = 0;
      Cipher.ClearDerived();
      int boots, engineTime;
      switch (kind)
      {
        case 1:
        case 2:
        case 3:
        case 6:
        case 7:
          Cipher.SetSalt(engine.lm);
          if (Cipher.Password.Length > 0)
          {
            // Only authenticated messages need the remote time; without a password, time stays 0
            // and the value -1 from engine.w() or M() yields boots 0 and time 0.
            if (engine.ln == 0)
            {
              throw new SnmpException (311, "RemoteEngineTime must be known in order to complete the requested operation. Perform a discover first.");
            }
            time = engine.ln + EngineIdBuilder.v();
          }
          break;
        case 8:
        case 9:
          Cipher.SetSalt(engine.lm);
          time = 0;
          break;
        case 4:
        case 5:
        case 10:
        case 11:
          Cipher.SetSalt(engine.ll);
          time = EngineIdBuilder.v();
          break;
      }
      // A -1 from engine.w() or M() means the value is split from time. For example, time
      // 0x0000000500000064 gives boots 5 and engineTime 100.
      boots = 0;
      if (engine.w() == -1)
      {
        boots = (int) (time >> 32);
      }
      else
      {
        boots = engine.w();
      }
      engineTime = 0;
      if (engine.M() == -1)
      {
        engineTime = (int) (time & 0xffffffff);
      }
      else
      {
        engineTime = engine.M();
      }
      // The mask gives a value from 0 to 2147483647. For example, random bits reading as -5 become
      // 2147483643. The loop redraws only while the result is 0.
      while (SaltValue == 0 || SaltValue == -1)
      {
        byte[] randomBytes = new byte[4];
        random.GetBytes(randomBytes);
        SaltValue = BitConverter.ToInt32(randomBytes, 0) & Int32.MaxValue;
      }
      // The wrap from Int64.MaxValue to Int64.MinValue is explicit, so no OverflowException is
      // thrown in a checked context.
      if (SaltValue == Int64.MaxValue)
      {
        SaltValue = Int64.MinValue;
      }
      else
      {
        SaltValue++;
      }
      if (Cipher.Password.Length > 0)
      {
        // This places a placeholder in the authentication-parameters slot. EncodeMessage later
        // finds it using the same block-length test and overwrites it, so the two choices must
        // stay in step.
        AuthDigest = Cipher.GetBlockLength() == 0xc ? AuthDigestPrefixes.V : AuthDigestPrefixes.s;
      }
      if (Cipher.KeyMaterial.Length > 0)
      {
        // For CipherKind 2, 4 or 5 the kept PrivacySalt has 16 bytes: boots at offset 0, time at 4
        // and the salt at 8. Only saltBytes goes on the wire.
        if (Cipher.CipherKind == 2 || Cipher.CipherKind == 4 || Cipher.CipherKind == 5)
        {
          byte[] bootsBytes = EngineIdBuilder.P(boots);
          byte[] timeBytes = EngineIdBuilder.P(engineTime);
          byte[] saltBytes = EngineIdBuilder.c(SaltValue);
          PrivacySalt = new byte[16];
          MemoryUtil.p(bootsBytes, 0, PrivacySalt, 0, bootsBytes.Length);
          MemoryUtil.p(timeBytes, 0, PrivacySalt, 4, timeBytes.Length);
          MemoryUtil.p(saltBytes, 0, PrivacySalt, 8, saltBytes.Length);
          return BuildSecurityParameters(Cipher.Salt, boots, engineTime, Cipher.Iv, AuthDigest, saltBytes);
        }
        else
        {
          PrivacySalt = EngineIdBuilder.c(SaltValue);
        }
      }
      return BuildSecurityParameters(Cipher.Salt, boots, engineTime, Cipher.Iv, AuthDigest, PrivacySalt);
    }

    /// <summary>
    /// Maps a kind to its standard PDU tag. For kind 5, version 0 gives the v1 Trap tag 0xa4, and
    /// versions 1 or 3 give 0xa7. Any other version or kind returns -1.
    /// </summary>
    private int GetPduTag(int kind)
    {
      int value = kind;
      switch (value)
      {
        case 8:
          return 0xa0;
        case 9:
          return 0xa0;
        case 1:
          return 0xa0;
        case 2:
          return 0xa1;
        case 3:
          return 0xa3;
        case 4:
          return 0xa2;
        case 5:
          value = SnmpVersion;
          switch (value)
          {
            case 0:
              return 0xa4;
            case 1:
              return 0xa7;
            case 3:
              return 0xa7;
          }
          break;
        case 6:
          return 0xa5;
        case 7:
          return 0xa6;
        case 10:
        case 11:
          return 0xa8;
      }
      return -1;
    }

    public byte[] EncodeMessage(int kind)
    {
      AsnBuffer pdu = new AsnBuffer();
      int tag = GetPduTag(kind);
      buffer.w();
      // These take the message and request IDs before they are post-incremented below, so engine
      // records the IDs this message actually carries.
      engine.lk = NextMessageId;
      engine.A = RequestId;
      switch (SnmpVersion)
      {
        case 0:
        case 1:
          buffer.s(SnmpVersion);
          buffer.B(Community);
          pdu = EncodePdu(pdu, tag, false);
          buffer.w(pdu.s(), tag);
          break;
        case 3:
          AsnBuffer header = new AsnBuffer();
          AsnBuffer scopedPdu = new AsnBuffer();
          AsnBuffer encryptedPdu = new AsnBuffer();
          bool discovery = false;
          // Kinds 4, 5, 10 and 11 encode as 0xa2, trap tags or 0xa8 and are sent unreportable; all
          // other kinds get flag 4.
          SecurityFlags = 0;
          switch (kind)
          {
            case 10:
            case 11:
            case 4:
            case 5:
              break;
            default:
              SecurityFlags = 4;
              break;
          }
          // Kinds 8 and 11 never get the auth or privacy bits. Otherwise a privacy key without an
          // authentication password throws 330.
          if (kind != 11)
          {
            if (kind != 8)
            {
              if (Cipher.Password.Length > 0)
              {
                SecurityFlags |= 1;
                if (Cipher.KeyMaterial.Length > 0)
                {
                  SecurityFlags |= 2;
                }
              }
              else
              {
                if (Cipher.KeyMaterial.Length > 0)
                {
                  throw new SnmpException (330, "Encryption specified with no valid authentication password.");
                }
              }
            }
          }
          buffer.s(SnmpVersion);
          header.s(NextMessageId++);
          header.s(MaxMessageSize);
          header.B(new byte[]{(byte) SecurityFlags});
          header.s(SecurityModelId);
          header.V();
          buffer.Kw(header);
          // Kind 8 sends empty security parameters and clears both engine.lm and Cipher.Salt; the
          // discovery flag also makes the binding list empty.
          if (kind == 8)
          {
            engine.lm = FipsSettings.N;
            buffer.Kw(BuildSecurityParameters(FipsSettings.N, 0, 0, FipsSettings.N, FipsSettings.N, FipsSettings.N));
            Cipher.Salt = FipsSettings.N;
            discovery = true;
          }
          else
          {
            if (kind == 9)
            {
              discovery = true;
              // Zeroing engine.ln before building the parameters means this discovery does not
              // reuse a stale remote time.
              engine.ln = 0;
              buffer.Kw(BuildUsmParameters(kind));
            }
            else
            {
              buffer.Kw(BuildUsmParameters(kind));
            }
          }
          pdu = EncodePdu(pdu, tag, discovery);
          // An empty ContextEngineId falls back to the engine ID in Cipher.Salt. UserName fills
          // the context-name slot, which DecodeMessage reads back into UserName.
          if (ContextEngineId.Length > 0)
          {
            scopedPdu.B(EngineIdBuilder.D(ContextEngineId));
          }
          else
          {
            scopedPdu.B(Cipher.Salt);
          }
          scopedPdu.B(EngineIdBuilder.D(UserName));
          scopedPdu.w(pdu.s(), tag);
          scopedPdu.V();
          if (Cipher.HasRequiredData())
          {
            // A cached entry for this engine ID and user, if engine.t finds one, replaces the
            // Cipher state. For kinds 4, 10 and 11 an Algorithm of 0 is replaced by
            // DefaultSecurityLevel.
            int index = engine.t(Cipher.Salt, Cipher.Iv);
            if (index > -1)
            {
              Cipher.CopyFrom(engine.lq[index]);
              if (Cipher.Algorithm == 0)
              {
                if (kind == 11 || kind == 10 || kind == 4)
                {
                  Cipher.Algorithm = DefaultSecurityLevel;
                }
              }
            }
          }
          if ((SecurityFlags & 2) != 0 && kind != 8)
          {
            // The scoped PDU is encrypted with PrivacySalt, which BuildUsmParameters filled just
            // before.
            byte[] encrypted = Cipher.Encrypt(scopedPdu.s(), PrivacySalt);
            encryptedPdu.B(encrypted);
            buffer.Kw(encryptedPdu);
          }
          else
          {
            buffer.Kw(scopedPdu);
          }
          break;
      }
      buffer.V();
      // The digest is computed over the whole packet while the placeholder is still in it. The
      // placeholder's offset is then found and the digest copied over it. With privacy on, 8 salt
      // bytes are also written 2 bytes past the placeholder's end.
      if (SnmpVersion == 3 && (SecurityFlags & 1) != 0 && kind != 8)
      {
        byte[] packet = buffer.s();
        AuthDigest = Cipher.ComputeKeyed(packet);
        ByteBuffer layout = new ByteBuffer().M(packet);
        byte[] prefix = Cipher.GetBlockLength() == 0xc ? AuthDigestPrefixes.V : AuthDigestPrefixes.s;
        int offset = layout.h(prefix);
        if ((SecurityFlags & 2) != 0)
        {
          byte[] saltBytes = EngineIdBuilder.c(SaltValue);
          MemoryUtil.p(saltBytes, 0, packet, (offset + prefix.Length) + 2, 8);
        }
        MemoryUtil.p(AuthDigest, 0, packet, offset, prefix.Length);
        return packet;
      }
      else
      {
        return buffer.s();
      }
    }

    /// <summary>
    /// Rebuilds pdu from empty. Request-type tags post-increment RequestId, so the next encode
    /// carries the next ID.
    /// </summary>
    private AsnBuffer EncodePdu(AsnBuffer pdu, int tag, bool discovery)
    {
      int index;
      AsnBuffer varBinds = new AsnBuffer();
      pdu.w();
      PduType = tag;
      switch (PduType)
      {
        case 0xa0:
        case 0xa1:
          // For 0xa0 and 0xa1 each binding first receives 0x5 through X before EncodeVarBinds
          // runs.
          for (index = 0; index < engine.D().P(); index++)
          {
            ((SnmpObjectCore) engine.D().c(index)).X(0x5);
          }
          ErrorStatus = 0;
          pdu.s(RequestId++);
          pdu.s(ErrorStatus);
          pdu.s(ErrorIndex);
          break;
        case 0xa3:
        case 0xa6:
        case 0xa7:
          ErrorStatus = 0;
          pdu.s(RequestId++);
          pdu.s(ErrorStatus);
          pdu.s(ErrorIndex);
          break;
        // 0xa2 and 0xa8 keep the current ErrorStatus and ErrorIndex; the other request tags zero
        // ErrorStatus first.
        case 0xa2:
        case 0xa8:
          pdu.s(RequestId++);
          pdu.s(ErrorStatus);
          pdu.s(ErrorIndex);
          break;
        case 0xa4:
          ErrorStatus = 0;
          pdu.U(Enterprise);
          if (AgentAddress.Length == 0)
          {
            engine.fI(engine.gc());
          }
          pdu.T(AgentAddress, 0x40);
          pdu.s(GenericTrap);
          pdu.s(SpecificTrap);
          // TimeStamp goes through O only when its upper 32 bits are set. For example, 5000 uses
          // K, while 0x100000000 uses O.
          if ((TimeStamp >> 32) != 0)
          {
            pdu.O(TimeStamp, 0x43);
          }
          else
          {
            pdu.K((int) TimeStamp, 0x43);
          }
          break;
        // GetBulk puts EngineBoots and EngineTime in the non-repeaters and max-repetitions slots,
        // and DecodeMessage reads them back into the same fields.
        case 0xa5:
          ErrorStatus = 0;
          pdu.s(RequestId++);
          pdu.s(EngineBoots);
          pdu.s(EngineTime);
          break;
        default:
          break;
      }
      varBinds = EncodeVarBinds(varBinds, discovery);
      pdu.Kw(varBinds);
      return pdu;
    }

    /// <summary>
    /// A discovery message gets an empty list. Otherwise each binding's OID is written first,
    /// followed by a value encoded according to the tag n() returns.
    /// </summary>
    private AsnBuffer EncodeVarBinds(AsnBuffer varBinds, Boolean discovery)
    {
      AsnBuffer entry = new AsnBuffer();
      int index;
      long value;
      if (discovery)
      {
        varBinds.V();
        return varBinds;
      }
      for (index = 0; index < engine.D().P(); index++)
      {
        SnmpObjectCore binding = (SnmpObjectCore) engine.D().c(index);
        entry.w();
        entry.U(binding.v());
        switch (binding.n())
        {
          case 0x2:
            entry.K((int) ParseLong(binding.X()), binding.n());
            break;
          case 0x41:
          case 0x42:
          case 0x47:
            entry.Y((int) ParseLong(binding.X()), binding.n());
            break;
          // TimeTicks above 32 bits, such as 4294967296, go through O; smaller values go through
          // Y.
          case 0x43:
            value = ParseLong(binding.X());
            if ((value >> 32) == 0)
            {
              entry.Y((int) value, binding.n());
            }
            else
            {
              entry.O(value, binding.n());
            }
            break;
          case 0x46:
            entry.O(ParseUnsignedLong(binding.X()), binding.n());
            break;
          case 0x40:
            entry.T(EngineIdBuilder.E(binding.X()), binding.n());
            break;
          case 0x5:
            entry.z(binding.n());
            break;
          case 0x4:
            entry.E(binding.X(), binding.n());
            break;
          case 0x6:
            entry.U(EngineIdBuilder.s(binding.X()));
            break;
          // The noSuchObject, noSuchInstance and endOfMibView exceptions are written with no
          // content, the same way as NULL.
          case 0x80:
          case 0x81:
          case 0x82:
            entry.z(binding.n());
            break;
          default:
            entry.w(binding.X(), binding.n());
            break;
        }
        entry.V();
        varBinds.Kw(entry);
      }
      varBinds.V();
      return varBinds;
    }

    /// <summary>
    /// Empties engine.D() and then reads engine.DC() entries. If an entry is missing it returns
    /// null, and the bindings already added stay in engine.D().
    /// </summary>
    private AsnBuffer DecodeVarBinds(AsnBuffer varBinds)
    {
      AsnBuffer entry = new AsnBuffer();
      // When engine.kw is set, 32-bit unsigned types are read with T instead of E.
      Boolean unsignedValues = engine != null && engine.kw;
      engine.D().Clear();
      for (int index = 0; index < engine.DC(); index++)
      {
        entry = varBinds.Y(index);
        if (entry == null)
        {
          return null;
        }
        SnmpObjectCore binding = new SnmpObjectCore();
        binding.c(entry.f(0));
        binding.X(entry.M(1));
        switch (binding.n())
        {
          case 0x2:
            binding.g(FormatLong(entry.O(1)));
            break;
          case 0x41:
          case 0x42:
          case 0x47:
            binding.g(FormatLong(unsignedValues ? entry.T(1) : entry.E(1)));
            break;
          case 0x43:
            try
            {
              binding.g(FormatLong(unsignedValues ? entry.T(1) : entry.E(1)));
            }
            catch (SnmpException e)
            {
              if (e.GetErrorCode() == 446)
              {
                binding.g(FormatLong(entry.i(1)));
              }
            }
            break;
          // Counter64 is read as a long and printed unsigned, so -1 appears as
          // 18446744073709551615.
          case 0x46:
            binding.g(FormatUnsigned(entry.i(1)));
            break;
          case 0x40:
            try
            {
              binding.g(EngineIdBuilder.D(entry.c(1)));
            }
            catch (System.Exception)
            {
              throw new SnmpException (303, "The value must be an IP address in dotted format.");
            }
            break;
          case 0x6:
            binding.g(EngineIdBuilder.D(entry.f(1)));
            break;
          case 0x5:
            buffer.w();
            binding.g(FipsSettings.N);
            break;
          case 0x80:
            binding.g(EngineIdBuilder.R("error: noSuchObject"));
            break;
          case 0x81:
            binding.g(EngineIdBuilder.R("error: noSuchInstance"));
            break;
          case 0x82:
            binding.g(EngineIdBuilder.R("error: endOfMibView"));
            break;
          default:
            binding.g(entry.n(1));
            break;
        }
        engine.D().Add(binding);
      }
      return varBinds;
    }

    /// <summary>
    /// Must follow ParseMessage, which loads buffer and the security fields this reads.
    /// ContextEngineId and UserName are filled from the scoped PDU.
    /// </summary>
    public void DecodeMessage()
    {
      AsnBuffer pdu = new AsnBuffer();
      AsnBuffer varBinds = new AsnBuffer();
      switch (SnmpVersion)
      {
        case 0:
        case 1:
          Community = buffer.n(1);
          pdu = buffer.K(2);
          PduType = pdu.K();
          break;
        case 3:
          byte[] contextEngine = null;
          byte[] contextName = null;
          AsnBuffer scopedPdu = buffer.K(3);
          if (AuthState == 2)
          {
            try
            {
              // This mirrors the encode side. The 16-byte IV is the received boots, then time,
              // then the 8-byte salt, all taken from the message's security parameters.
              if (Cipher.CipherKind == 2 || Cipher.CipherKind == 4 || Cipher.CipherKind == 5)
              {
                byte[] bootsBytes = EngineIdBuilder.P(AuthoritativeBoots);
                byte[] timeBytes = EngineIdBuilder.P(AuthoritativeTime);
                byte[] iv = new byte[16];
                MemoryUtil.p(bootsBytes, 0, iv, 0, bootsBytes.Length);
                MemoryUtil.p(timeBytes, 0, iv, 4, timeBytes.Length);
                MemoryUtil.p(PrivacySalt, 0, iv, 8, PrivacySalt.Length);
                scopedPdu = new AsnBuffer(Cipher.Decrypt(buffer.n(3), iv));
              }
              else
              {
                scopedPdu = new AsnBuffer(Cipher.Decrypt(buffer.n(3), PrivacySalt));
              }
              scopedPdu.T();
              // A decrypted PDU that does not start with 0x30 is treated as a failure; the 446
              // thrown here is caught below.
              if (scopedPdu.Y() != 0x30)
              {
                throw new SnmpException (446, "Decoding error.");
              }
              contextEngine = scopedPdu.n(0);
              contextName = scopedPdu.n(1);
              pdu = scopedPdu.K(2);
              PduType = pdu.K();
            }
            catch (System.Exception)
            {
              // Any decryption failure marks the message ubribemexated, increments the
              // usmStatsDecryptionErrors counter and reports it, sets status 7, and throws 313.
              AuthState = 1;
              engine.ld++;
              engine.X("1.3.6.1.6.3.15.1.1.6.0", engine.ld);
              ResponseStatus = 7;
              throw new SnmpException (313, "Decryption of incoming packet failed (local user credentials are not the right ones or the packet is malformed).");
            }
          }
          else
          {
            scopedPdu = buffer.K(3);
            contextEngine = scopedPdu.n(0);
            contextName = scopedPdu.n(1);
            pdu = scopedPdu.K(2);
            PduType = pdu.K();
          }
          ContextEngineId = EngineIdBuilder.s(contextEngine);
          UserName = EngineIdBuilder.s(contextName);
          break;
      }
      switch (PduType)
      {
        case 0xa0:
        case 0xa1:
        case 0xa2:
        case 0xa3:
        case 0xa6:
        case 0xa8:
          RequestId = pdu.O(0);
          ErrorStatus = pdu.O(1);
          ErrorIndex = pdu.O(2);
          varBinds = pdu.K(3);
          break;
        case 0xa5:
          RequestId = pdu.O(0);
          EngineBoots = pdu.O(1);
          EngineTime = pdu.O(2);
          varBinds = pdu.K(3);
          break;
        case 0xa4:
          Enterprise = pdu.f(0);
          AgentAddress = pdu.c(1);
          GenericTrap = pdu.O(2);
          SpecificTrap = pdu.O(3);
          try
          {
            TimeStamp = pdu.O(4);
            // A TimeTicks with its top bit set reads as negative through O, so it is read again
            // with i. A 446 error from O also falls back to i.
            if (TimeStamp < 0)
            {
              TimeStamp = pdu.i(4);
            }
          }
          catch (SnmpException e)
          {
            if (e.GetErrorCode() == 446)
            {
              TimeStamp = pdu.i(4);
            }
            else
            {
              throw e;
            }
          }
          varBinds = pdu.K(5);
          break;
        case 0xa7:
          RequestId = pdu.O(0);
          ErrorStatus = pdu.O(1);
          ErrorIndex = pdu.O(2);
          varBinds = pdu.K(3);
          break;
      }
      DecodeVarBinds(varBinds);
    }

    /// <summary>
    /// Reset(true) clears the previous message's fields and cipher state before the new bytes are
    /// read. Version 0 and 1 stop after reading the version, and the rest is left to DecodeMessage.
    /// </summary>
    public void ParseMessage(byte[] packet)
    {
      AsnBuffer header = new AsnBuffer();
      AsnBuffer security = new AsnBuffer();
      Reset(true);
      buffer = new AsnBuffer(packet);
      buffer.T();
      SnmpVersion = buffer.O(0);
      switch (SnmpVersion)
      {
        case 0:
        case 1:
          break;
        case 3:
          AuthDigest = FipsSettings.N;
          PrivacySalt = FipsSettings.N;
          header = buffer.K(1);
          NextMessageId = header.O(0);
          MaxMessageSize = header.O(1);
          SecurityFlags = header.n(2)[0];
          SecurityModelId = header.O(3);
          if (SecurityModelId != 3)
          {
            throw new SnmpException (316, "Security model used in incoming packed is not supported.");
          }
          // The USM field is nested, matching the wrapper BuildSecurityParameters adds, so its
          // bytes are parsed again as a separate AsnBuffer.
          security = new AsnBuffer(buffer.n(2));
          security.T();
          byte[] value = security.n(0);
          // The engine ID, boots and time go into Cipher, and the user name is stored in
          // Cipher.Iv.
          Cipher.SetSalt(value);
          AuthoritativeBoots = (int) security.E(1);
          AuthoritativeTime = (int) security.E(2);
          Cipher.SetCounter((long) AuthoritativeBoots, AuthoritativeTime);
          value = security.n(3);
          Cipher.Iv = value;
          AuthDigest = security.n(4);
          PrivacySalt = security.n(5);
          break;
        default:
          throw new SnmpException (305, "Unsupported SNMP version (" + SnmpVersion + ").");
      }
    }

    public String GetTrapOid()
    {
      if (SnmpVersion == 0)
      {
        // For the standard traps OID, a GenericTrap of 0 gives 1.3.6.1.6.3.1.1.5.1. For another
        // enterprise such as 1.3.6.1.4.1.99, with generic 6 and specific 3, the result is
        // 1.3.6.1.4.1.99.6.3.
        TrapOid = Enterprise;
        if (Enterprise.Equals("1.3.6.1.6.3.1.1.5"))
        {
          TrapOid = TrapOid + '.';
          TrapOid = TrapOid + (GenericTrap + 1);
        }
        else
        {
          TrapOid = TrapOid + '.';
          TrapOid = TrapOid + GenericTrap;
          TrapOid = TrapOid + '.';
          TrapOid = TrapOid + SpecificTrap;
        }
      }
      else
      {
        // For v2c and v3 the OID comes from the snmpTrapOID.0 binding, looked up through engine.E.
        TrapOid = engine.E("1.3.6.1.6.3.1.1.4.1.0", true);
      }
      return TrapOid;
    }

    public long GetTimeStamp()
    {
      if (SnmpVersion == 0)
      {
        return TimeStamp;
      }
      else
      {
        // sysUpTime.0 is read from the bindings. An empty value gives 0, and non-numeric text
        // makes long.Parse throw.
        String text = engine.E("1.3.6.1.2.1.1.3.0", true);
        if (text.Length == 0)
        {
          return 0;
        }
        else
        {
          return long.Parse(text);
        }
      }
    }

    public String GetAgentAddress()
    {
      return AgentAddress;
    }

    private static long ParseLong(byte[] data)
    {
      // For example, "42" parses to 42. Only a FormatException becomes error 328; an overflowing
      // value throws OverflowException.
      String text = EngineIdBuilder.E(data);
      try
      {
        return long.Parse(text);
      }
      catch (System.FormatException)
      {
        throw new SnmpException (328, "Value \"" + text + "\" could not be converted to a numeric value.");
      }
    }

    private static long ParseUnsignedLong(byte[] data)
    {
      String text = EngineIdBuilder.E(data);
      try
      {
        return long.Parse(text);
      }
      catch (System.Exception)
      {
        try
        {
          return (long) ulong.Parse(text);
        }
        catch (System.FormatException)
        {
          throw new SnmpException (328, "Value \"" + text + "\" could not be converted to a numeric value.");
        }
      }
    }

    private static byte[] FormatLong(long value)
    {
      return EngineIdBuilder.D(value.ToString());
    }

    private static byte[] FormatUnsigned(long value)
    {
      return EngineIdBuilder.D(((ulong) value).ToString());
    }

  }

}
