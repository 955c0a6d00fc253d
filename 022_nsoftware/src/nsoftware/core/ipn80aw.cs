/*
 * Encodes outgoing SNMP messages and decodes incoming ones, holding one message's fields in the
 * class's fields. e(pdup) picks a PDU tag and writes one of two forms. The version 0/1 form
 * carries a community; the version 3 form carries a header, security parameters from
 * buildTimeRequestMsg and a scoped PDU that z may encrypt, with the authentication digest patched
 * into the finished bytes last. Receiving needs two calls in order: b(byte[]) resets state and
 * parses the header and security parameters into the shared packet, then d() decodes the PDU and
 * refills the owner's binding list. The owner from a(ipn80j) supplies bindings, engine ids and
 * times, so set it first.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.core {
/// <summary>
/// Class for handling SNMP packets.
/// </summary>
///
internal class ipn80aw : ipn80z {

  //properties
  public string j = ipn80bf.d; //context name
  /// <summary>
  /// When non-empty, e writes this, converted by ipn80m.d, as the context engine id of the scoped
  /// PDU; when empty, z.kr is written there instead.
  /// </summary>
  public string k = ipn80bf.d; //context engine id
  public string kl;  //agent address
  public string km;  //enterprise OID
  public int kn;  //generic trap type
  public int ko;  //specific trap type
  public long g;  //time stamp
  public long h;  //time stamp that could not be read as an integer
  public string i;  //trap OID
  /// <summary>
  /// Chooses the encoding: 0 and 1 use the community form and 3 the header form; b(byte[]) rejects
  /// any other received value with error 305.
  /// </summary>
  public int l; //version
  /// <summary>
  /// Bit 4 is set for every pdup except 10 and 11, bit 1 when z.ks is non-empty, and bit 2 when
  /// z.kt is non-empty as well; e tests bits 1 and 2 to decide on authentication and encryption.
  /// </summary>
  public int m;  //message flags
  public ipn80a7 z;


  internal int n;  //type of PDU
  internal byte[] q = ipn80bf.b;   //community
  internal int o;   //error code
  /// <summary>
  /// d decrypts the scoped PDU only when this is 2, and sets it to 1 when decryption fails; a(bool)
  /// resets it to 0.
  /// </summary>
  internal int p;
  /// <summary>
  /// Each built PDU takes the current value and then increments it, so consecutive builds carry
  /// consecutive ids; d overwrites it with the received id.
  /// </summary>
  internal int r;   //request id
  internal int s;   //error status
  internal int t;  //error index
  internal int u;  //message id
  internal int v;  //maximum message size
  internal int w;  //non-repeaters
  internal int x;  //max repetitions
  internal int y;  //security model
  /// <summary>
  /// Drawn afresh for each call to buildTimeRequestMsg and always in 2..2147483648; e copies its
  /// bytes into the finished packet when encrypting.
  /// </summary>
  internal long af = 0L; //privacy salt
  internal int ag = 0; //authoritative engine boots
  internal int ah = 0; //authoritative engine time
  internal int aa;
  /// <summary>
  /// Holds the placeholder ipn80ac.a while the packet is encoded, then the digest from z.e that
  /// replaces it; for a received packet, the value read from its security parameters.
  /// </summary>
  internal byte[] ab; //authentication parameters
  /// <summary>
  /// For an outgoing message, the salt bytes or the 16-byte block from buildTimeRequestMsg, passed
  /// to z.a when encrypting; for a received one, the value read from its security parameters.
  /// </summary>
  internal byte[] ac; //privacy parameters
  internal int ad;
  internal int ae;
  

   //global declarations
  private ipn80j owner;
  private RandomNumberGenerator random = RandomNumberGenerator.Create();
  /// <summary>
  /// Shared by both paths: e and a(bool) call packet.b() on it, b(byte[]) replaces it with the
  /// parsed input, and d reads from it.
  /// </summary>
  private ipn80d packet = new ipn80d();
  //---------------------------------------------------------------------------
  //CONSTRUCTOR SECTION
  //---------------------------------------------------------------------------
  public ipn80aw() : base(new System.Object())
  {
    owner = null;
    l = 0;
    r = 1;
    u = 1;
    m = 0;
    n = 0;
    y = 3;
    v = 16384;//length
    aa = 0;
    kl = ipn80bf.d;
    z =  new ipn80br();
    a(true);
  }

  

  /// <summary>
  /// Also passes the owner on to z through z.a.
  /// </summary>
  public void a(ipn80j owner)
  {
    this.owner = owner;
    z.a(owner);
  }
  /// <summary>
  /// Clears per-message fields before a new build or receive; with resetSecurity false, z.g() is
  /// skipped and z's state is kept. ad and ae become -1 in both cases.
  /// </summary>
  public void a(bool resetSecurity)
  {
    o = 0;
    n = 0;
    if (owner != null)
    {
      // Empties the owner's binding list and reloads the maximum message size from the owner;
      // skipped while no owner is set, as in the constructor.
      owner.i().Clear();
      v = owner.@as();
    }
    km = ipn80bf.d;
    ko = 0;
    kn = 0;
    g = 0;
    h = 0;
    s = 0;
    t = 0;
    x = 0;
    w = 0;
    packet.b();
    ab = ipn80bf.b;
    ac = ipn80bf.b;
    p = 0;
    aa = 0;
    if (resetSecurity)
    {
      z.g();
    }
    ae = -1;
    ad = -1;
  }
  public void f(int requestId)
  {
    r = requestId;
  }
  /// <summary>
  /// Returns the id the next built PDU will carry, or the id read from the last decoded response.
  /// </summary>
  public int b()
  {
    return r;
  }

  //---------------------------------------------------------------------------
  // private method building components of the header
  //---------------------------------------------------------------------------
  private ipn80d buildSecurityParameters(byte[] engineID,
    int engineBoots, int engineTime,
    byte[] userName, byte[] authParam,
    byte[] privSalt) 
      {

    // Encodes engine id, boots, time, user name, authentication parameters and salt in that order
    // and calls g() on it, then nests it in a second ipn80d on which m(4) is called; e adds the
    // result as one item of the message.
    ipn80d spEncodePDU = new ipn80d();
    spEncodePDU.a(engineID);
    spEncodePDU.j(engineBoots);
    spEncodePDU.j(engineTime);
    spEncodePDU.a(userName);
    spEncodePDU.a(authParam);
    spEncodePDU.a(privSalt);
    spEncodePDU.g();
    ipn80d spPDU = new ipn80d();
    spPDU.a(spEncodePDU);
    spPDU.m(4);
    return spPDU;
  }

  /// <summary>
  /// Reads four random bytes as an Int32 and clears the sign bit with int.MaxValue, giving
  /// 0..2147483647; bytes that read as -5 become 2147483643.
  /// </summary>
  private long nextSalt()
  {
    byte[] bytes = new byte[4];
    random.GetBytes(bytes);
    return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
  }

  //builds the security parameters with the engine time and a new privacy salt
  private ipn80d buildTimeRequestMsg(int inT) 
      {

    // currentTime packs engine boots in its upper 32 bits and engine time in its lower 32 bits;
    // for any pdup not listed below it stays 0 and z.d is not called.
    long currentTime = 0;

    z.f();
    switch (inT)
    {
      // pdup 1, 2, 3, 6 and 7 take the engine id from owner.jv; when z.ks is non-empty, owner.aq
      // must be non-zero or error 311 is thrown, and the time is owner.aq plus ipn80m.b(). pdup 8
      // and 9 also use owner.jv but time 0; 4, 5, 10 and 11 use owner.ao and ipn80m.b() alone.
      case 1:
      case 2:
      case 3:
      case 6:
      case 7:
        z.d(owner.jv);
        if(z.ks.Length > 0)
        {
          if(owner.aq == 0)
          {
            throw new ipn80f(311, "RemoteEngineTime must be known in order to complete the requested operation. Perform a discover first.");
          }
          currentTime = owner.aq + ipn80m.b();
        }
        break;
      case 8:
      case 9:
        z.d(owner.jv);
        currentTime = 0;
        break;
      case 4:
      case 5:
      case 10:
      case 11:
        z.d(owner.ao);
        currentTime = ipn80m.b();
        break;
    }

    // For example currentTime 0x0000000300000064 gives engineBoots 3 and engineTimePrivSalt 100.
    int engineBoots = (int) (currentTime >> 32);
    int engineTimePrivSalt = (int) (currentTime & 0xFFFFFFFFL);
    
    // The loop draws again while the salt is 0, then 1 is added, so a draw of 41 gives af 42.
    do {
      af = nextSalt();
    } while (af == 0 || af == -1);
    if (af == Int64.MaxValue) {
      af = Int64.MinValue;
    } else {
      af += 1;
    }

    if(z.ks.Length > 0)
    {
      // The placeholder marks where e later copies the digest; e finds it by searching the
      // finished bytes.
      ab = ipn80ac.a;
    }
    
    if(z.kt.Length > 0){
      // When z.kw is 2, ac becomes a 16-byte block with boots at offset 0, time at 4 and salt at
      // 8, yet only the salt bytes go into the security parameters; otherwise ac is the salt bytes
      // alone.
      if(z.kw == 2)
      {
        byte[] engineBootsByte = ipn80m.a(engineBoots);
        byte[] engineTimeByte = ipn80m.a(engineTimePrivSalt);
        byte[] privSaltByte = ipn80m.a(af);
        ac = new byte[16];
        nsoftware.core.j2cs.ipn80a.a(engineBootsByte, 0, ac, 0, engineBootsByte.Length);
        nsoftware.core.j2cs.ipn80a.a(engineTimeByte, 0, ac, 4, engineTimeByte.Length);
        nsoftware.core.j2cs.ipn80a.a(privSaltByte, 0, ac, 8, privSaltByte.Length);
        return buildSecurityParameters(z.kr, engineBoots,
        engineTimePrivSalt, z.ku, ab, privSaltByte);
      }else
      {
        ac = ipn80m.a(af);
      }
    }

    return buildSecurityParameters(z.kr, engineBoots,
      engineTimePrivSalt, z.ku, ab, ac);
  }
  /// <summary>
  /// Maps a request kind to the tag written before the PDU: 1, 8 and 9 share 160, and 5 gives 164
  /// for version 0 and 167 for versions 1 and 3; any other kind, or 5 with another version, gives
  /// -1.
  /// </summary>
  private int getStructType(int pdup)
  {
    switch (pdup) {
  
        case 8:
          return 160;
        case 9:
          return 160;
        case 1:
          return 160;
        case 2:
          return 161;
        case 3:
          return 163;
        case 4:
          return 162;
        case 5:
          switch (l) {
               
            case 0:
              return 164;
            case 1:
              return 167;
            case 3:
              return 167;
          }
                break;
        case 6:
          return 165;
        case 7:
          return 166;
        case 10:
        case 11:
          return 168;
      }
        return -1;
  }


   /*builds a SNMP packet
   * @pdup type of SNMP request
   * populates and returns a byte array that can be sent to agent
   */
 
  public byte[] e(int pdup) 
  {

    ipn80d pduPart = new ipn80d();
    int structType = getStructType(pdup);
        
    packet.b();

    // Records the message and request ids this build uses into owner.am and owner.an before both
    // are incremented below.
    owner.am = u;
    owner.an = r;

    switch (l)
    {
      // Version 0 and 1 messages hold only the version, the community and the tagged PDU, with no
      // header or security parameters.
      case 0:
      case 1:
        packet.j(l);
        packet.a(q);
        pduPart = buildPDUPart(pduPart, structType, false);
        packet.b(pduPart.i(), structType);
        break;
      case 3:
      {
        ipn80d message = new ipn80d();
        ipn80d scopedPDUData = new ipn80d();
        ipn80d securityParams = new ipn80d();

        bool emptyBindings = false;

        m = 0;
        if (!(pdup == 10 || pdup == 11)) {
          m = 4;
        }

        // pdup 8 and 11 never get the authentication or encryption bits; for other kinds, a
        // non-empty z.kt with an empty z.ks is rejected with error 330.
        if (pdup != 11 && pdup != 8) {
          if (z.ks.Length > 0) {
            m |= 1;
            if (z.kt.Length > 0) {
              m |= 2;
            }
          }
          else if (z.kt.Length > 0) {

            throw new ipn80f(330, "Encryption specified with no valid authentication password.");
          }
        }

        packet.j(l); //snmp version
        // Header order: message id, incremented after writing, then maximum size, the flags as a
        // one-byte string, and the security model.
        message.j(u++);
        message.j(v);
        message.a(new byte[] {(byte) m});
        message.j(y);
        message.g();
        packet.a(message);

        // Discovery clears owner.jv and z.kr and sends security parameters with every field empty
        // and no bindings.
        if (pdup == 8) {

          owner.jv = ipn80bf.b;
          packet.a(buildSecurityParameters(ipn80bf.b,
            0, 0, ipn80bf.b, ipn80bf.b, ipn80bf.b));
          z.kr = ipn80bf.b;
          emptyBindings = true;
        }
        else if (pdup == 9) {

          // Zeroing owner.aq makes the remote time unknown again, so later authenticated requests
          // throw 311 until it is set anew.
          emptyBindings = true;
          owner.aq = 0;
          packet.a(buildTimeRequestMsg(pdup));
        }
        else
        {
          packet.a(buildTimeRequestMsg(pdup));
        }

        pduPart = buildPDUPart(pduPart, structType, emptyBindings);

        if (k.Length > 0) {
          scopedPDUData.a(ipn80m.d(k));
        }
        else
        {
          scopedPDUData.a(z.kr);
        }

        scopedPDUData.a(ipn80m.d(j));
        scopedPDUData.b(pduPart.i(), structType);
        scopedPDUData.g();

        //if the user name isnt in the list, try an agent search
        if (z.b())
        {
          int e = owner.a(z.kr, z.ku);
          if(e > -1)
          {
            z.a(owner.@as[e]);
          }
        }

        //if privacy is requested encrypt the scoped pdu, except for discovery
        if ((m & 2) != 0 && pdup != 8)
        {
          byte[] de1 = z.a(scopedPDUData.i(), ac);
          securityParams.a(de1);
          packet.a(securityParams);
        }
        else
        {
          packet.a(scopedPDUData);
        }
        break;
      }
    }

    packet.g();
    
        //the authentication parameters are calculated over the complete
        //packet, so they are written into it last

        if (l == 3 && (m & 1) != 0 && pdup != 8)
        {
            byte[] convertedByteArray = packet.i();
            ab = z.e(convertedByteArray);
            ipn80bi itemIndex = new ipn80bi().d(convertedByteArray);
            int saltIndex = itemIndex.b(ipn80ac.a);
             if ((m & 2) != 0) {
                    
                    byte[] saltBytes = ipn80m.a(af);
                    nsoftware.core.j2cs.ipn80a.a(saltBytes, 0, convertedByteArray,
                            saltIndex + 14, 8);
              }

            nsoftware.core.j2cs.ipn80a.a(ab, 0, convertedByteArray, saltIndex, 12);
            return convertedByteArray;
        }
        return packet.i();
    }
    
    /**
     * builds the PDU of the given type
     *
     * @param bigParams the structure that receives the PDU fields
     * @param threeN the PDU tag
     * @param emptyBindings whether the variable bindings are left empty
     * @return the populated PDU
     */
    private ipn80d buildPDUPart(ipn80d bigParams, int threeN, bool emptyBindings) {
        // Resets bigParams, records the tag in n and writes that tag's fields before the bindings.
        // 160 and 161 first set each binding's type to 5, which buildPDUserData writes without a
        // value; 162 and 168 keep the current s instead of zeroing it; 165 writes w and x where
        // others write status and index; 164 writes km, kl under tag 64, kn, ko and g under tag
        // 67; -1 writes none.
        ipn80d changePDU = new ipn80d();
        bigParams.b();
        n = threeN;
        switch (threeN) {
          case 160:
          case 161:
            for (int index = 0; index < owner.i().a(); index++) {
              ((ipn80bs) owner.i().c(index)).a(5);
            }
            s = 0;
            bigParams.j(r++);
            bigParams.j(s);
            bigParams.j(t);
            break;
          case 163:
          case 166:
            s = 0;
            bigParams.j(r++);
            bigParams.j(s);
            bigParams.j(t);
            break;
          case 162:
          case 168:
            bigParams.j(r++);
            bigParams.j(s);
            bigParams.j(t);
            break;
          case 164:
            s = 0;
            bigParams.b(km);
            if (kl.Length == 0) {
              owner.f(owner.ar());
            }
            bigParams.a(kl, 64);
            bigParams.j(kn);
            bigParams.j(ko);
            // g takes the long form only when its upper 32 bits are set: 4294967296 takes the long
            // form, 100 the int form.
            if (g >> 32 != 0) {
              bigParams.a(g, 67);
            }
            else 
            {
              bigParams.b((int) g, 67);
            }
            break;
          case 167:
            s = 0; //no errors
            bigParams.j(r++);
            bigParams.j(s);
            bigParams.j(t);
            break;
          case 165:
            s = 0;
            bigParams.j(r++);
            bigParams.j(w);
            bigParams.j(x);
            break;
      }
      changePDU = buildPDUserData(changePDU, emptyBindings);
        bigParams.a(changePDU);
        return bigParams;
    }

    /**
     * builds the variable bindings from the owner's list
     *
     * @param packetDU structure that receives the variable bindings
     * @param emptyBindings whether the list is left empty
     * @return the sequence of variable bindings
     */
    private ipn80d buildPDUserData(ipn80d packetDU, bool emptyBindings) {

        // With emptyBindings the list stays empty. Otherwise each binding becomes an item of
        // item.d() and a value encoded by type; numeric values hold decimal text parsed by
        // convertToLong. Types 65, 66 and 71 are cast to int, so 4294967295 is passed as -1; 5 and
        // 128 to 130 get no value; 64 goes through ipn80m.a, 6 through ipn80m.c, and 4 and other
        // types keep their raw bytes.
        ipn80d retPacketDU = new ipn80d();
        if(emptyBindings)
        {
            packetDU.g();
            return packetDU;
        }
        
        for (int index = 0; index < owner.i().a(); index++) {

            ipn80bs item = (ipn80bs) owner.i().c(index);
            retPacketDU.b();
            retPacketDU.b(item.d());

            switch (item.a()) {

                case 2:
                    retPacketDU.b((int) convertToLong(item.b()), item.a());
                    break;
                case 65:
                case 66:
                case 71:
                    retPacketDU.a((int) convertToLong(item.b()), item.a());
                    break;
                case 67:
                    long retPacketDUVal = convertToLong(item.b());
                    if (retPacketDUVal >> 32 != 0) {
                        retPacketDU.a(retPacketDUVal, item.a());
                    } else {
                        retPacketDU.a((int) retPacketDUVal, item.a());
                    }
                    break;
                case 70:
                    retPacketDU.a(convertToLong(item.b()), item.a());
                    break;
                case 64:
                    retPacketDU.a(ipn80m.a(item.b()), item.a());
                    break;
                case 5:
                    retPacketDU.d(item.a());
                    break;
                case 4:
                    retPacketDU.a(item.b(), item.a());
                    break;
                case 6:
                    retPacketDU.b(ipn80m.c(item.b()));
                    break;
                case 128:
                case 129:
                case 130:
                    retPacketDU.d(item.a());
                    break;
                default:
                    retPacketDU.b(item.b(), item.a());
                    break;
            }
            retPacketDU.g();
            packetDU.a(retPacketDU);
        }
        packetDU.g();
        return packetDU;
    }

    /**
     * reads the received variable bindings into the owner's list
     * @param responseArray the sequence of variable bindings
     * @return the sequence, or null if a binding is missing
     */
    private ipn80d disassembleResponseArray(ipn80d responseArray) {
        // Clears the owner's list, then reads as many bindings as owner.af() reports, not as many
        // as the array holds; a missing item returns null with only the earlier bindings added.
        // Numbers are stored as decimal text, and types 128 to 130 as fixed error strings.
        ipn80d bstemp = new ipn80d();
        owner.i().Clear();
        for (int index = 0; index < owner.af(); index++) {

            bstemp = responseArray.i(index);

            if (bstemp == null) {
                return null;
            }

            ipn80bs binding = new ipn80bs();
            binding.a(bstemp.l(0));
            binding.a(bstemp.k(1));
            switch (binding.a()) {
                case 2:
                    binding.a(toNumericBytes((long) bstemp.b(1)));
                    break;
                case 65:
                case 66:
                case 71:
                    binding.a(toNumericBytes(bstemp.g(1)));
                    break;
                case 67:
                    // A type 67 value that fails to read as an int with error 446 is read again as
                    // a long; other ipn80f errors are caught and leave the value unset.
                    try {
                        binding.a(toNumericBytes(bstemp.g(1)));
                    } catch (ipn80f aqErr) {
                        if (aqErr.a() == 446) {
                            binding.a(toNumericBytes(bstemp.f(1)));
                        }
                    }
                    break;
                case 70:
                    binding.a(toNumericBytes(bstemp.f(1)));
                    break;
                case 64:
                    try {
                        binding.a(ipn80m.d(bstemp.h(1)));
                    } catch (Exception) {
                        throw new ipn80f(303, "The value must be an IP address in dotted format.");
                    }
                    break;
                case 6:
                    binding.a(ipn80m.d(bstemp.l(1)));
                    break;
                
                case 5:
                    packet.b();
                    binding.a(ipn80bf.b);
                    break;
                case 128:
                    binding.a(ipn80m.c("error: noSuchObject"));
                    break;
                case 129:
                    binding.a(ipn80m.c("error: noSuchInstance"));
                    break;
                case 130:
                    binding.a(ipn80m.c("error: endOfMibView"));
                    break;
                default:
                    binding.a(bstemp.a(1));
                    break;
            }
            owner.i().Add(binding);
        }
        return responseArray;
    }

    /**
     * the second part of the receiving process. Given the packet decoded by b(byte[]),
     * it populates the PDU values and the variable bindings
     */
    public void d() 
  {

        // Needs b(byte[]) first, which fills packet and the version. It locates the PDU, stores
        // its tag in n, reads that tag's fields and passes the bindings to
        // disassembleResponseArray; for an unlisted tag, tempIpnd stays empty.
        ipn80d decodeWhole = new ipn80d();
        ipn80d tempIpnd = new ipn80d();
        switch (l) {
            case 0:
            case 1:
                q = packet.a(1);
                decodeWhole = packet.c(2);
                n = decodeWhole.h();
                break;
            case 3:
            {
                ipn80d scopedPDU = packet.c(3);
                // The key is ac, or when z.kw is 2 a 16-byte block of the received boots ag, time
                // ah and ac; the result must decode to tag 48 or error 446 is raised. Any failure
                // sets p to 1 and o to 7, increments owner.jr, reports it through owner.a with
                // ipn80ac.h and throws 313.
                if (p == 2)
                {
                    try
                    {
                        if(z.kw == 2)
                        {
                            byte[] engineBootsByte = ipn80m.a(ag);
                            byte[] engineTimeByte = ipn80m.a(ah);
                            byte[] priv = new byte[16];
                            nsoftware.core.j2cs.ipn80a.a(engineBootsByte, 0, priv, 0, engineBootsByte.Length);
                            nsoftware.core.j2cs.ipn80a.a(engineTimeByte, 0, priv, 4, engineTimeByte.Length);
                            nsoftware.core.j2cs.ipn80a.a(ac, 0, priv, 8, ac.Length);
                            scopedPDU = new ipn80d(z.b(packet.a(3), priv));
                        }
                        else
                        {
                            scopedPDU = new ipn80d(z.b(packet.a(3), ac));
                        }
                        scopedPDU.n();
                        if (scopedPDU.m() != 48)
                        {
                            throw new ipn80f(446, "Decoding error.");
                        }
                        byte[] primaryByteArray = scopedPDU.a(0);
                        byte[] contextName = scopedPDU.a(1);
                        decodeWhole = scopedPDU.c(2);
                        n = decodeWhole.h();
                    }catch(Exception)
                    {
                        p = 1;
                        owner.jr++;
                        owner.a(ipn80ac.h, owner.jr);
                        o = 7;
                        throw new ipn80f(313, "Decryption of incoming packet failed (local user credentials are not the right ones or the packet is malformed).");
                    }
                    
                } else {
                    scopedPDU = packet.c(3);
                    byte[] primaryByteArray = scopedPDU.a(0);
                    byte[] contextName = scopedPDU.a(1);
                    decodeWhole = scopedPDU.c(2);
                    n = decodeWhole.h();
                }
                break;
            }
        }
        //read the PDU fields and the variable bindings
        switch (n) {
  
            case 160:
            case 161:
            case 162:
            case 163:
            case 166:
            case 168:
  
                r = decodeWhole.b(0);
                s = decodeWhole.b(1);
                t = decodeWhole.b(2);
  
                tempIpnd = decodeWhole.c(3);
                break;
            case 165:
                r = decodeWhole.b(0);
                w = decodeWhole.b(1);
                x = decodeWhole.b(2);
                tempIpnd = decodeWhole.c(3);
                break;
            case 164:
            case 167:
            // Version 0 reads km, kl, kn, ko and the time, falling back to h on error 446;
            // versions 1 and 3 read request id, status and index like other responses.
            switch (l) {
                case 0:
                    
                    km = decodeWhole.l(0);
                    kl = decodeWhole.h(1);
                    kn = decodeWhole.b(2);
                    ko = decodeWhole.b(3);
                    try {
                        g = decodeWhole.b(4);
                    } catch (ipn80f err) {
                        if (err.a() == 446) {
                            h = decodeWhole.f(4);
                            g = 0;
                        } else {
                            throw err;
                        }
                    }
                    tempIpnd = decodeWhole.c(5);
                    break;
                case 1:
                case 3:
                    r = decodeWhole.b(0);
                    s = decodeWhole.b(1);
                    t = decodeWhole.b(2);
                    tempIpnd = decodeWhole.c(3);
                    break;
            }
            break; 
        }//end switch
  
        disassembleResponseArray(tempIpnd);
    }
  /**
   * Decodes a received packet and reads its header and security parameters.
   *
   * @param receivedPacket byte array that was received
   */
  public void b(byte[] receivedPacket) 
  {
        ipn80d useInc = new ipn80d();
        ipn80d authenticationLevels = new ipn80d();
        // Clears all per-message state first, including z's through z.g() and the owner's
        // bindings, so nothing from an earlier message survives.
        a(true);
        packet = new ipn80d(receivedPacket);
    
        packet.n();
    
        l = packet.b(0);
        switch (l) {
            case 0:
            case 1:
                break;
            // Reads message id, maximum size, the first flag byte and the security model,
            // accepting only 3; then engine id goes to z.d, boots and time to ag, ah and z.a, user
            // name to z.ku, and authentication and privacy parameters to ab and ac.
            case 3:
                ab = ipn80bf.b;
                ac = ipn80bf.b;
                useInc = packet.c(1);
                u = useInc.b(0);
                v = useInc.b(1);
                m = useInc.a(2)[0];
                y = useInc.b(3);
                if (y != 3) {
                    throw new ipn80f(316, "Security model used in incoming packed is not supported.");
                }
                authenticationLevels = new ipn80d(packet.a(2));

                authenticationLevels.n();
                byte[] tweElementContents = authenticationLevels.a(0);
                z.d(tweElementContents);

                
                ag = (int) authenticationLevels.g(1);
                ah = (int) authenticationLevels.g(2);
                z.a((long) ag, ah);
                
                tweElementContents = authenticationLevels.a(3);
                z.ku = tweElementContents;

                ab = authenticationLevels.a(4);
                ac = authenticationLevels.a(5);
                
                break;
  
            // Version 2 and any unlisted value throw 305; versions 0 and 1 read nothing more here.
            case 2:
            default:
                throw new ipn80f(305, "Unsupported SNMP version (" + l + ").");
        }
    }

    /**
     * Converts the trapOID to string format
     *
     * @return a dotted notation formatted string to be parsed.
     */
    public String c() {
        // Version 0: when km is 1.3.6.1.6.3.1.1.5, kn+1 is appended, so kn 2 gives
        // 1.3.6.1.6.3.1.1.5.3; otherwise kn and ko, so km 1.3.6.1.4.1.9, kn 6, ko 3 gives
        // 1.3.6.1.4.1.9.6.3. Other versions read the owner's value for that OID.
        if (l == 0) {
            i = km;
            if (km.Equals("1.3.6.1.6.3.1.1.5")) {
                i = i + '.';
                i += (kn + 1);
            } else {
                i = i + '.';
                i += kn;
                i = i + '.';
                i += ko;

            }
        } else {
            i = owner.a("1.3.6.1.6.3.1.1.4.1.0", true);
        }
        return i;
    }

    /**
     * Returns the uptime of an agent converted to a numeric value.
     *
     * @return uptime timetick value as reported by agent
     */
    public long a() 
  {
        // Other versions parse the owner's value: empty gives 0, positive values of 2^32 or more
        // give 0, and negatives keep their low 32 bits, so -1 becomes 4294967295; non-numeric text
        // throws FormatException from Int64.Parse.
        if (l == 0) {
            return g;
        } else {
            String tmp4 = owner.a("1.3.6.1.2.1.1.3.0", true);
            if (tmp4.Length==0) {
                return 0;
            } else {
                long temp = Int64.Parse(tmp4);
                if (temp >> 32 > 0) {
                    return 0; //error of some kind
                } else {
                    return temp & 0xFFFFFFFFL;
                }
            }
        }
    }

    /**
     *
     * @return the agent address
     */
    public  String e() {
        return kl;
    }

    /**
     * Converts a bytearray number to a numeric value.
     *
     * @param num a bytearray represented number
     * @return the corresponding numeric in the form of a long
     */
    private static long convertToLong(byte[] num) {
        // ipn80m.a turns the bytes into text that is parsed as decimal, so "300" gives 300 and
        // "12x" raises 328; only FormatException is converted, so a value past the long range
        // throws OverflowException.
        String numasString = ipn80m.a(num);
        try {
            return Int64.Parse(numasString);
        } catch (FormatException) {
            throw new ipn80f(328, "Value \"" + numasString + "\" could not be converted to a numeric value.");
        }
    }

    /**
     * converts a number to its byte representation
     *
     * @param num long representation of the numeric value
     * @return the same number in byte representation
     */
    private static byte[] toNumericBytes(long num) {
        // Stores numbers as decimal text so convertToLong can read them back: 42 becomes the text
        // "42" passed through ipn80m.d.
        return ipn80m.d(num.ToString());
    }

}
}
