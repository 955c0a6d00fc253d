using System;
using System.Security;
using System.Security.Permissions;
using System.Text;
using nsoftware.core.j2cs;

namespace nsoftware.core {
//PacketParams
class ipn61ag : ipn61k {
      internal ipn61p hz = new ipn61p();

      /* the containing object */
      private ipn61ax ht;
      internal ipn61ag hu = null;  // response or request
      internal j2cs.ipn61f hv;

      /* ASN.1 Binary Encoding */

      internal byte[] ij = ipn61ae.b;   // MsgAuthenticationParameters
      internal byte[] ik = ipn61ae.b;   // MsgPrivacyParameters
      internal byte[] il = ipn61ae.b;   // ContextEngineId
      internal byte[] im = ipn61ae.b;   // ContextName

      /* minimal SNMP parameters */
      internal int hw;  // outgoing packet type (0 when nothing is to be sent)
      internal int hx = 0;  // transmission/reception error

      internal byte[] hy;

      /* SNMPv3 secure params */
      internal ipn61ay ia = null;    // SNMP security model
      internal ipn61an ib = null;    // entry from the time sync cache
      internal ipn61j ic = null;     // entry from the USM user table

      /* Message Processing Parameters */

      internal int id;   // SNMP version
      internal int ie = 0;  // MaxSize
      internal int ig = 0;  // MessageID
      internal int ih;  // MessageFlags
      internal int o;  // SecurityModel
      internal long ii;  // engine boots and engine time of the incoming packet

      internal System.Random io = new System.Random();


      /* PDU - Common */

      internal int z = 0;       // RequestId

      // Response PDU Parameters
      internal int aa = -1; // ErrorStatus
      internal int ab = -1; // ErrorIndex

      internal j2cs.ipn61i ac = j2cs.ipn61i.a(""); // Community

      // Incoming V1 Trap Parameters
      internal int ad = 0; // GenericTrapType
      internal int ae = 0; // SpecificTrapType

      internal int af = 0; // TimeStamp
      internal int ag = 0; // NonRepeaters (GetBulk)
      internal int ah = 0; // MaxRepetitions (GetBulk)

      internal j2cs.ipn61i ai = j2cs.ipn61i.a("");  // AgentAddress  // V1 TRAP ONLY
      internal j2cs.ipn61i aj = j2cs.ipn61i.a("");  // Enterprise    // V1 TRAP ONLY

      internal int ak;  // GenericTrapType   // V1 TRAP ONLY
      internal int al;                // SpecificTrapType  // V1 TRAP ONLY
      internal int am;    // TimeTicks    // V1 TRAP ONLY

      /* SNMP objects */
      internal int ao = 0;    // Total Objects
      internal j2cs.ipn61i[] ap = new j2cs.ipn61i[256];  // ObjectName
      internal int[] aq = new int[256];      // ObjectType
      internal byte[][] ar = new byte[256][];  // ObjectValue


      internal bool an;  // reportable flag
      internal int @as;  // incoming PDU type
      internal int at = 0;   // security level (0 none, 1 authentication, 2 authentication and privacy)
      internal int av;
      internal bool au = false;

      internal ipn61aj x = null;    // PDU
      internal ipn61aj ir = null;   // incoming VarBind list

      /* Parsed PDU Fields */
      internal ipn61aj ip;

      internal ipn61aj iq;


      private ipn61ag(ipn61ax owner, int unused) : base(((ipn61ae) owner).s) {
        ht = owner;
        ia = owner.hs;
      }

      /* constructor for outgoing packets */
      internal ipn61ag(ipn61ax owner) : this(owner, 0) {
        try {
          g(3 /* V3 */);
          ig = owner.ac();
        } catch (ipn61at) {
        }
      }

      internal ipn61ag(ipn61ax owner, j2cs.ipn61i host, int port, byte[] data) : this(owner, 0) {
        hz.ix = host;
        hz.b = port;
        hy = data;
        ip = new ipn61aj(data);
      }

      /* resets the packet, leaving the same object */
      internal new void y() {
        // The reset holds the shared lock so no other thread sees a half-cleared packet.
        lock (base.s) {
          base.y();
          try {
            i(ht.a8());  /* use the property (sets init time) */
          } catch (ipn61at) {
          }
          hv = new j2cs.ipn61f();
        }
      }

      /// <summary>
      /// Links this packet to the request it answers so a reply can update that request's engine ID
      /// and time.
      /// </summary>
      internal void e(ipn61ag request) {
        hv.c(request);
        request.hu = this;
      }


      /* -- properties -- */

      /* SNMP Version used for Outbound packets */
      public int q() {
        switch (id) {
          case 0:

            return 1;   /* V1 */
          case 1:

            return 2;   /* V2 */
          case 3:

            return 3;   /* V3 */
          default:
            return 0;
        }

      }

      public void g(int version) {
        switch (version) {
          case 1:

            id = 0;   /*V1*/
            break;
          case 2:

            id = 1;   /*V2*/
            break;
          case 3:

            id = 3;   /*V3*/
            break;
          default:
            throw new ipn61at(j2cs.ipn61i.a("Bad SNMP version value."));
        }
      }


      /* --- object set and get ---- */

      private void b(int index) {
        // Object indexes are 1-based; valid range is 1..count.
        if (index > ao || index < 1) {
          throw new ipn61g(301, j2cs.ipn61i.a("Bad Object Index."));
        }
      }


      /// <summary>
      /// Growing the count fills the new slots with an empty name, OctetString type and empty
      /// value; shrinking keeps the old data past the count.
      /// </summary>
      public void d(int count) {
        if (count > 256) {
          throw new ipn61g(302, j2cs.ipn61i.a("Value exceeds maximum number of objects allowed."));
        }
        for (int i = ao; i < count; i++) {
          ap[i] = ipn61ae.d;
          aq[i] = 4; // clear to OctetString as default
          ar[i] = ipn61ae.b;
        }
        ao = count;
      }


      public int v() {
        return ao;
      }

      public void a(int index, j2cs.ipn61i name) {
        b(index);
        ap[--index] = ipn61h.g(name);
      }


      public j2cs.ipn61i c(int index) {
        return index > 0 && index <= ao ? ap[--index] : ipn61ae.d;
      }

      public void a(int index, int type) {
        b(index);
        aq[--index] = type;
      }


      public int e(int index) {
        return index > 0 && index <= ao ? aq[--index] : 0;
      }


      public void a(int index, byte[] value) {
        b(index);
        ar[--index] = ipn61h.d(value);
      }


      public byte[] f(int index) {
        return index > 0 && index <= ao ? ar[--index] : ipn61ae.b;
      }


      /* -- Incoming Trap properties -- */

      /// <summary>
      /// Gets the snmpTrapOID, or calculates it for SNMPv1 traps without it.
      /// </summary>
      /// <returns>Enterprise.(GenericTrapType + 1) for a standard trap, Enterprise.GenericTrapType.SpecificTrapType for any other trap</returns>
      public j2cs.ipn61i i() {
        j2cs.ipn61i trapOid;
        if (id == 0 /* V1 */) {
          // For v1, the enterprise value is compared with the generic-trap prefix; a generic trap
          // maps to prefix.(generic+1), e.g. type 0 gives .1, and any other trap to
          // enterprise.generic.specific.
          if (aj.c("1.3.6.1.6.3.1.1.5")) {
            /* standard generic trap */
            trapOid = j2cs.ipn61i.a(string.Concat(j2cs.ipn61i.a(j2cs.ipn61i.a(aj, j2cs.ipn61i.a("."))), ad + 1));
          }
          else {
            /* enterprise specific trap */
            trapOid = j2cs.ipn61i.a(string.Concat(j2cs.ipn61i.a(j2cs.ipn61i.a(aj, j2cs.ipn61i.a("."))), ad, ".", ae));
          }
        }
        else {
          /* V2 or V3 incoming trap received */
          byte[] value = this.a(j2cs.ipn61i.a("1.3.6.1.6.3.1.1.4.1.0"));   /* snmpTrapOID.0 */
          trapOid = ipn61h.c(value);
        }
        return trapOid;
      }

      /* trap time stamp */
      public int m() {
        int timeStamp;
        if (id == 0 /* V1 */) {
          timeStamp = af;
        }
        else {
          /* V2C or V3 incoming trap or inform received */
          byte[] value = this.a(j2cs.ipn61i.a("1.3.6.1.2.1.1.3.0"));   /* sysUpTime.0 from MIB-2 */
          // With no sysUpTime varbind the value is empty, so decoding runs on zero bytes.
          timeStamp = ipn61h.d(value, 0, value.Length);
        }
        return timeStamp;
      }

      /// <summary>
      /// Get the value of the SNMP object with the specified Object Identifier from the incoming Trap's varbind list.
      /// </summary>
      /// <returns>Byte array of the value.</returns>
      private byte[] a(j2cs.ipn61i oid) {
        int i;
        for (i = 0; i < ao; i++) {
          if (ap[i].c(j2cs.ipn61i.a(oid))) {
            return ar[i];
          }
        }
        return ipn61ae.b;
      }

      /* -- methods for encoding packets -- */
      private ipn61aj h() {
        ipn61aj result = new ipn61aj();
        result.b(ipn61h.b(ac));
        result.m(4);

        return result;
      }


      /// <summary>
      /// Flags byte: 1 for auth, 3 for auth and priv, plus 4 when reportable.
      /// </summary>
      private byte g() {
        byte flags = 0;
        switch (at) {
          case 1:
            flags = 1;
            break;
          case 2:
            flags = 3;
            break;
        }
        if (an) {
          flags |= 4;
        }
        return flags;
      }


      /* Sequence: HeaderData */
      private ipn61aj a(int flags) {
        ipn61aj header = new ipn61aj();
        header.d(ie);
        header.d(ig);
        /* Header flags */
        byte[] flagBytes = new byte[1];
        flagBytes[0] = ((byte) flags);
        header.a(flagBytes);
        /* Header models */
        header.d(3 /*V3SECMODEL_USM*/);
        header.d();

        return header;
      }

      /*USM Header*/
      private ipn61aj f() {
        int boots = 0;
        int time = 0;
        long engineTime = 0;
        switch (hw) {
          case 1:
          case 2:
          case 3:
          case 6:
          case 7:
            /* Outgoing requests: last known remote engine time + elapsed time since last enginetime for that remote snmp engine */
            if (hz.e.Length > 0) {
              // Zero means the remote engine time was never learned; the time-sync paths bump a
              // computed zero offset to 1 so that zero stays free to mean unknown.
              if (hz.h == 0) {
                throw new ipn61g(311, j2cs.ipn61i.a("RemoteEngineTime must be known in order to complete the requested operation. Perform a discover first."));
              }
              // The stored remote time is kept as an offset from the local clock, so adding
              // elapsed seconds gives the current remote engine time.
              engineTime = hz.h + j2cs.ipn61j.a() / 1000;
            }
            break;
          case 4:
          case 5:
          case 10:
          case 11:
            /* Outgoing responses/traps/reports */
            engineTime = hz.h + j2cs.ipn61j.a() / 1000;
            break;
        }
        // Engine time packs boots into the bits above 31 and time into the low 31 bits, e.g.
        // 0x80000005 gives boots 1, time 5.
        boots = (int) (engineTime >> 31);
        time = (int) (engineTime & 2147483647 /*0x7FFFFFFF*/);

        // A placeholder of known bytes reserves the 12-byte signature slot so it can be found and
        // overwritten after the whole message is encoded.
        byte[] authParams = hz.e.Length > 0 ? ipn61aq.a : ipn61ae.b;
        byte[] privParams = hz.f.Length > 0 ? ipn61aq.b : ipn61ae.b;
        ipn61aj result = a(hz.g, boots, time, hz.c, authParams, privParams);
        return result;
      }

      private static ipn61aj a(byte[] engineId, int boots, int time, byte[] userName, byte[] authParams, byte[] privParams) {
        ipn61aj parameters = new ipn61aj();
        parameters.a(engineId);
        parameters.d(boots);
        parameters.d(time);
        parameters.a(userName);
        parameters.a(authParams);
        parameters.a(privParams);
        parameters.d();

        ipn61aj result = new ipn61aj();
        result.a(parameters);
        result.m(4);

        return result;
      }


      /// <summary>
      /// Encode the VarBind list (AKA Object List)
      /// </summary>
      /// <returns>An ASN.1 construct</returns>
      private ipn61aj e() {
        ipn61aj varBinds = new ipn61aj();

        for (int i = 0; i < ao; i++) {
          ipn61aj varBind = new ipn61aj();
          varBind.b(ap[i]);
          int type = aq[i];
          byte[] value = ar[i];

          switch (type) {
            case 128: /* Context Specific primitive 0x0 exception  noSuchObject*/
            case 129: /* Context Specific primitive 0x1 exception noSuchInstance */
            case 130: /* Context Specific primitive 0x2 exception endOfMibView*/
              // Exception varbinds are encoded as a tag with zero length and no contents.
              byte[] exception = new byte[2];
              exception[0] = (byte) type;
              varBind.b(exception);
              break;
            case 2: /*Universal primtiive 0x02 BER Integer / SMI Integer */
              // Numeric values are stored as decimal text and parsed back to numbers on encode.
              varBind.b((int) a(value), type);
              break;
            case 4: /*Universal primtiive 0x04 BER Octet String / SMI Octet String */
              varBind.b(value, type);
              break;
            case 6: /*Universal primtiive 0x06 ObjectIdentifier / ObjectIdentifier ONLY */
              varBind.a(ipn61h.a(value), type);
              break;
            case 65: /*Application Specific constructed 0x01 SMI Counter */
            case 66: /* Application Specific constructed 0x02 SMI Gauge */
            case 67: /* Application Specific constructed 0x03 SMI TimeTicks */
            case 71: /* Application Specific constructed 0X07 SMI Unsigned32 */
              varBind.a((int) a(value), type);
              break;
            case 70:  /* Application Specific constructed 0X06 SMI Counter64*/
              varBind.a(a(value), type);
              break;
            case 64:  /*Application Specific constructed 0x00 SMI Ipaddress */
              varBind.b(ipn61h.a(value), type);
              break;
            case 5:   /* NULL */
              varBind.c(type);
              break;
            default:
              varBind.a(value, type);
              break;
          }
          varBind.d();
          varBinds.b(varBind.b());
        }
        varBinds.d();
        return varBinds;
      }


      /// <summary>
      /// Encode the full PDU based on PDU type and protocol.
      /// </summary>
      /// <returns>An ASN.1 construct</returns>
      private ipn61aj d() {
        ipn61aj pdu = new ipn61aj();

        int pduType = 0;

        switch (hw) {
          case 1: /* Get */
          case 2: /* GetNext */
          case 3:  /* Set */
          case 7: /* Inform */
          case 8: /* Discovery */
          case 9: /* Time synchronization */
          case 10: /* Report */
          case 11: /* Report */

            /* header */
            pdu.d(z);
            pdu.d(0);
            pdu.d(0);
            break;
          case 4:  /* Response */
            pdu.d(z);
            pdu.d(aa);
            pdu.d(ab);
            break;
          case 5:  /* Trap */
            if (id == 0) {
              pdu.b(aj);
              // An empty agent address on a v1 trap falls back to the owner's local address.
              if (ai.b() == 0) {
                if (!ht.ax()) {
                  ht.a(true);
                }
                ai = j2cs.ipn61i.a(ht.an());
              }
              pdu.b(ai, 64);
              pdu.d(ak);
              pdu.d(al);
              pdu.b(am, 67);
            }
            else {
              pdu.d(z);
              pdu.d(0);
              pdu.d(0);
            }
            break;
          case 6:  /* GetBulk */
            pdu.d(z);
            pdu.d(ag);
            pdu.d(ah);
            break;
        }

        /* PDU type */
        switch (hw) {
          case 1:
          case 8:
          case 9:
            pduType = 160; /* PDUTYPE_GET */
            break;
          case 2:
            pduType = 161; /* PDUTYPE_GETNEXT */
            break;
          case 3:
            pduType = 163; /* PDUTYPE_SET */
            break;
          case 4:
            pduType = 162; /* PDUTYPE_RESPONSE */
            break;
          case 5:
            pduType = id == 0 /* V1 */ ? 164 : 167; /* PDUTYPE_TRAPv1 or PDUTYPE_TRAPv2 */
            break;
          case 6:
            pduType = 165; /* PDUTYPE_GETBULK */
            break;
          case 7:
            pduType = 166; /* PDUTYPE_INFORMREQUEST */
            break;
          case 10:
          case 11:
            pduType = 168; /* PDUTYPE_REPORT */
            break;
        }

        pdu.m(pduType);
        // Discovery and time-sync requests carry a fixed varbind list instead of the stored
        // objects.
        pdu.a(hw == 8 || hw == 9 ? ipn61aq.j : this.e());
        return pdu;
      }

      /// <summary>
      /// Encode the Scoped PDU.
      /// </summary>
      /// <returns>An ASN.1 construct</returns>
      private ipn61aj c() {
        ipn61aj scopedPdu = new ipn61aj();
        // An empty context engine ID falls back to the remote engine ID.
        scopedPdu.a(il.Length != 0 ? il : hz.g);
        scopedPdu.a(im);
        scopedPdu.a(d());
        scopedPdu.d();
        return scopedPdu;
      }


      private ipn61aj b() {
        ipn61aj scopedPdu = new ipn61aj();
        scopedPdu.a(il.Length != 0 ? il : hz.g);
        scopedPdu.a(im);
        scopedPdu.a(d());
        scopedPdu.d();

        return scopedPdu;
      }


      internal byte[] p() {
        ipn61aj message = new ipn61aj();

        message.d(id);


        switch (id) {
          case 0 /* V1 */:
          case 1 /* V2 */:
            message.a(h());
            message.a(d());
            message.d();

            return message.b();
          case 3 /* V3 */:
            {
              ipn61aj scopedPdu;
              byte[] salt = null;
              byte[] signature;

              /* Engine ID Discovery - handle specially */
              if (hw == 8 /* Discovery */ ) {
                // The engine ID and time are cleared so the reply repopulates them.
                hz.g = ipn61ae.b;
                hz.h = 0;
                message.a(this.a(4)); /* reportable flag set */
                message.a(a(ipn61ae.b, 0, 0, ipn61ae.b, ipn61ae.b, ipn61ae.b));
                message.a(b());
                message.d();
                return message.b();
              }

              byte flags = g();

              switch (hw) {
                case 9: /* Time synchronization */
                  // Time synchronization clears the known remote time so a fresh value is learned
                  // from the reply report.
                  hz.h = 0;
                  break;
                case 11: /* Report */
                  // Reports must never have the reportable flag set, otherwise two engines could
                  // exchange reports forever.
                  flags = this.a(flags, 4, false);
                  break;
                case 10: /* Report */
                  flags = this.a(flags, 4, false);
                  break;
              }

              message.a(this.a(flags));
              message.a(f());

              scopedPdu = c();

              // Encryption happens only when the priv flag is set and a privacy key is present;
              // the encrypted bytes replace the scoped PDU as an octet string.
              if ((flags & 2 /* PrivBit */) != 0 && hz.f.Length != 0) {
                ia.a(hz);
                salt = new byte[8];
                using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create()) {
                  random.GetBytes(salt);
                }
                byte[] encrypted = ia.a(scopedPdu.b(), salt);
                scopedPdu = new ipn61aj();
                scopedPdu.b(encrypted);
                scopedPdu.m(4);
              }

              message.a(scopedPdu);
              message.d();
              byte[] data = message.b();

              // Signing must come after encryption and after the full message is encoded, because
              // the signature covers the final bytes including the encrypted PDU.
              if ((flags & 1 /* AuthBit */) != 0 && hz.e.Length != 0) {
                var search = new ipn61ai().b(data);
                // The auth placeholder is located by searching the encoded bytes; the privacy
                // parameters follow it at offset 14, which is the 12-byte signature plus a 2-byte
                // tag and length header.
                int signatureOffset = search.c(ipn61aq.a) /* location of auth sig */;

                if (salt != null) {
                  // The salt is written into the reserved privacy-parameter slot before signing so
                  // the signature covers it.
                  j2cs.ipn61j.a(salt, 0, data, signatureOffset + 14, 8); /* location of priv params */
                }

                ia.a(hz);
                signature = ia.c(data);
                j2cs.ipn61j.a(signature, 0, data, signatureOffset, 12); /* insert sig */
              }

              return data;
            }
        }//}switch
        throw new ipn61at();
      }

      /* -- METHODS FOR PACKET DECODING -- */

      /// <summary>
      /// Parse the message header and setup neccessary authentication and privacy keys.
      /// </summary>
      internal void k() {
        // Steps run in order: header, security and authentication, PDU, dispatch to the owner,
        // then engine and time checks; the security step needs the header fields and the PDU step
        // needs the decryption keys.
        try {
          w();
          n();
          l();
          s();
          u();
        } catch (ipn61at error) {
          // Time-window failures are reported as events rather than stored as the pending error.
          if (hx == 9) {
            ht.ad(error.b(), error.p());
          }
          else {
            base.a(error);
          }
        }
      }


      /// <summary>
      /// For incoming packets, parse the ASN.1 encoded PDU to it's appropriate fields.
      /// </summary>
      internal void l() {
        try {
          switch (id) {
            case 0:
            case 1: // V1 & V2 common
              x = ip.l(2 /* getting the PDU field */);
              break;
            case 3: // V3
              a();
              il = iq.k(0);
              im = iq.k(1);
              x = iq.l(2);
              break;
          }

          @as = x.g();

          switch (@as) {
            case 162:   /* PDUTYPE_RESPONSE */
            case 168:   /* PDUTYPE_REPORT */
              aa = x.g(1);
              ab = x.g(2);
              z = x.g(0);
              ir = x.l(3);
              break;
            case 160: /* PDUTYPE_GET */
            case 161: /* PDUTYPE_GETNEXT */
            case 163: /* PDUTYPE_SET */
            case 166: /* PDUTYPE_INFORMREQUEST */
              z = x.g(0);
              ir = x.l(3);
              break;
            case 165: /* PDUTYPE_GETBULK */
              z = x.g(0);
              ag = x.g(1);
              ah = x.g(2);

              ir = x.l(3);
              break;
            case 164: /* PDUTYPE_TRAPV1 */
            case 167: /* PDUTYPE_TRAPV2 */
              if (id == 0 /* V1 */) {
                /* must be a trap */
                z = -1;

                aj = x.e(0);
                ai = x.b(1);
                ad = x.g(2);
                ae = x.g(3);
                af = x.g(4);

                ir = x.l(5);
              }
              else {
                z = x.g(0);
                ir = x.l(3);
              }
              break;
            default: /* unrecognized */
              throw new ipn61g(306, j2cs.ipn61i.a("Unknown PDU type."));
          }

          /* MESSAGE HANDLING */
          this.a(ir);

          switch (@as) {
            case 164:
            case 167:
              if (id != 0) {
                // For v2 and v3 traps, the agent address is taken from a varbind when one is
                // present.
                for (int i = 0; i < ao; i++) {
                  if (ap[i].c(j2cs.ipn61i.a(ipn61aq.i))) {
                    ai = ipn61h.c(ar[i]);
                  }
                }
              }
              break;
          }
        } catch (ipn61at error) {
          // Any parse failure is marked malformed unless a more specific result was already set.
          if (hx == 0 /* OnNoError */) {
            hx = 8 /* OnMalformed */;
          }
          throw error;
        }
      }

      /// <summary>
      /// Passes the parsed packet to the containing object.
      /// </summary>
      internal void s() {
        ht.e(this);
      }


      /// <summary>
      /// Decodes the VarBind data and stores the data retrieved in the object.
      /// </summary>
      internal void a(ipn61aj varBinds) {
        // At most 256 varbinds are read, matching the array sizes; parsing stops at the first
        // missing index.
        ao = 0;
        for (; ao < 256; ao++) {
          ipn61aj varBind;
          try {
            varBind = varBinds.l(ao);
          }
          catch (ipn61at error) {
            if (error.b() == 447 /* index out of range */) {
              break;
            }
            throw error;
          }
          ap[ao] = varBind.e(0);
          int type = varBind.a(1);
          aq[ao] = type;
          switch (type) {
            case 128: /* noSuchObject */
              ar[ao] = ipn61h.a(j2cs.ipn61i.a("Error: noSuchObject"));
              break;
            case 129: /* noSuchInstance */
              ar[ao] = ipn61h.a(j2cs.ipn61i.a("Error: noSuchInstance"));
              break;
            case 130: /* endOfMibView */
              ar[ao] = ipn61h.a(j2cs.ipn61i.a("Error: endOfMibView"));
              break;
            case 2: /* Integer */
              ar[ao] = a((long) varBind.g(1));
              break;
            case 4: /* OctetString */
              ar[ao] = varBind.k(1);
              break;
            case 6: /* Object Identifier */
              ar[ao] = ipn61h.b(varBind.e(1));
              break;
            case 65:  /* Counter */
            case 66:  /* Gauge */
            case 67:  /* TimeTicks */
            case 71: /* Unsigned32 */
              ar[ao] = a(varBind.j(1));
              break;
            case 70:  /* Counter64 */
              ar[ao] = a(varBind.i(1));
              break;
            case 64:  /* IpAddress */  /* Convert from hex to dotted string */
              try {
                ar[ao] = ipn61h.b(varBind.b(1));
              }
              catch (System.Exception) {
                throw new ipn61g(303);
              }
              break;
            case 5: /* NULL */
              ar[ao] = ipn61ae.b;
              break;
            default:
              ar[ao] = varBind.k(1);
              break;
          } //}switch
        }//}for
      }


      /// <summary>
      /// Converts the stored decimal text to a 64 bit value.
      /// </summary>
      private static long a(byte[] value) {
        j2cs.ipn61i text = ipn61h.a(value);
        // Empty text converts to 0 instead of failing.
        if (text.b() == 0) {
          return 0;
        }
        try {
          return long.Parse(j2cs.ipn61i.a(text));
        }
        catch (System.FormatException) {
          throw new ipn61g(327, j2cs.ipn61i.a(j2cs.ipn61i.a(j2cs.ipn61i.a("Value \""), text), j2cs.ipn61i.a("\" could not be converted to a numeric value.")));
        }
      }


      /// <summary>
      /// Decrypts the scoped PDU when privacy is in use; otherwise the scoped PDU is read directly
      /// from the message.
      /// </summary>
      private void a() {
        if (at == 2) {
          try {
            iq = new ipn61aj(ia.c(ip.k(3), ik));
            iq.i();
          }
          catch (ipn61at) {
            at = 1;
            ht.hr++;
            this.a(ipn61aq.h, ht.hr);
            hx = 7 /* OnDecrypt */;
            throw new ipn61g(313);
          }
        }
        else {
          iq = ip.l(3);
        }
      }

      /// <summary>
      /// Extract the sequence UsmSecurityParametersSequence.
      /// </summary>
      internal void n() {
        if (id != 3) {
          return;
        }

        bool authenticated = !((ih & 1) == 0);
        /* Auth bit of flag */
        bool encrypted = !((ih & 2) == 0);
        /* Priv bit of flag */
        /* Check for errors related to security model */
        if (authenticated && ij.Length == 0) {
          throw new ipn61g(310);
        }
        if (encrypted && ik.Length == 0) {
          throw new ipn61g(323);
        }
        // Privacy without authentication is not a valid USM level, so the packet is rejected
        // before any key lookup.
        if (encrypted && !authenticated) {
          throw new ipn61g(320, j2cs.ipn61i.a("Bad packet. Encryption can only be used on authenticated packets."));
        }
        /* Do user lookup */
        ib = ht.b(hz.g);
        if (ib != null) {
          hz.h = ib.d;
          /* Server Time*/
          ic = ib.b(hz.c);
          /* USM User */
        }
        if (ic != null) {
          hz.a(ic);
        }

        // The security level is derived from the flags: 0 none, 1 auth, 2 auth and priv.
        if (authenticated) {
          at++;
          if (encrypted) {
            at++;
          }
        }
        int[] authPriv;

        int[] level = new int[1];
        level[0] = at;

        // The owner may change the level through the one-element array; -1 means the user is
        // unknown.
        authPriv = level;  /* use the auth/priv methods, receives the result in authPriv[0] */
        ht.k(hz, authPriv);
        if (authPriv[0] == -1) {
          at = 0;
          ht.ho++;
          this.a(ipn61aq.e, ht.ho);
          hx = 5 /* OnUnknownClient */;
          throw new ipn61g(308, j2cs.ipn61i.a(string.Concat("User \"", j2cs.ipn61i.a(ipn61h.a(hz.c)), "\" not known. Packet discarded.")));
        }
        else {
          ht.l(hz, authPriv[0]);
        }

        // An authentication protocol of zero is treated as the first protocol.
        if (hz.d == 0) {
          hz.d = 1; /* default to MD5 */
        }

        switch (at) {
          case 1: /* authNoPriv */
          case 2: /* authPriv */
            // Encrypted packets for a user with no privacy key cannot be decrypted, so the level
            // is lowered to auth only and a report is prepared.
            if (at == 2 && hz.f.Length == 0) {
              ht.hn++;
              at = 1;
              this.a(ipn61aq.c, ht.hn);
              hx = 1 /* OnEncode */;
              throw new ipn61g(326);
            }

            // A user with no auth key is handled as noAuth even if the packet was flagged
            // authenticated.
            if (hz.e.Length == 0) {
              at = 0;
            }
            else {
              // Before verifying, the received signature is overwritten with the placeholder,
              // because the signature was computed over the message with that slot filled by the
              // placeholder.
              int signatureOffset = new ipn61ai().a(hy).c(ij);
              j2cs.ipn61j.a(ipn61aq.a, 0, hy, signatureOffset, 12);

              ia.a(hz);
              // On verification failure the security level drops to none so any report sent back
              // is ubribemexated.
              if (!ia.b(hy, ij)) {
                at = 0;
                ht.hq++;
                this.a(ipn61aq.g, ht.hq);
                hx = 6 /* OnAuthorize */;
                throw new ipn61g(308, j2cs.ipn61i.a("User authentication failed (signature of incoming packet could not be verified with the local user credentials)."));
              }
            }
            break;
        }
      }


      /// <summary>
      /// Update the time sync cache then perform time window checks if needed.
      /// </summary>
      internal void r() {
        // The incoming boots and time are unpacked with the same 31-bit split used when sending.
        int boots = (int) (ii >> 31);
        int time = (int) (ii & 2147483647 /*0x7FFFFFFF*/);
        int localBoots = 0;
        int localTime = 0;

        bool inTimeWindow;
        long localEngineTime = 0;

        if (at > 0) {
          if (ib == null) {
            // With no cache entry for the remote engine, an authenticated packet is accepted and
            // its time is used to create the entry.
            inTimeWindow = true; /* create a new timesync entry, assume value is right */
          }
          else {
            if (hz.h == 0) {
              inTimeWindow = false;
            }
            else {
              localEngineTime = j2cs.ipn61j.a() / 1000 + hz.h;
              localBoots = (int) (localEngineTime >> 31);
              localTime = (int) (localEngineTime & 2147483647 /*0x7FFFFFFF*/);

              // Cache entries with a value other than 1 accept anything not older than the window:
              // higher boots, or equal boots with time at most the window behind local time.
              if (ib.e != 1) {
                // Boots at the maximum value mean the clock is exhausted, so the check always
                // fails until a resync.
                if (localBoots != 2147483647 /*0x7FFFFFFF*/) {
                  if (boots > localBoots) {
                    inTimeWindow = true;
                  }
                  else if (boots == localBoots) {
                    inTimeWindow = localTime - ht.hb <= time;
                  }
                  else {
                    inTimeWindow = false; /* too old */
                  }
                }
                else {
                  inTimeWindow = false; /* must resync so always fail this check */
                }
              }
              else {/* the time must lie inside the window on both sides */
                // Entries with value 1 need equal boots and a time within the window on both
                // sides, e.g. with local time 1000 and window 150, 850..1150 passes.
                inTimeWindow = localBoots != 2147483647 /*0x7FFFFFFF*/ && boots == localBoots && localTime - ht.hb <= time && time <= localTime + ht.hb;
              }
            }
            if (!inTimeWindow) /* if resync check failed */ {
              hx = 2 /* OnNotInTimeWindow */;
            }
          }
        }
        else {
          inTimeWindow = false; /* always assume out of time window unless confirmed otherwise */
        }

        bool[] accept;

        bool[] result = new bool[1];
        result[0] = inTimeWindow;

        accept = result;
        // The owner may overrule the time-window result through the one-element array.
        ht.m(this, ib == null, accept);

        if (accept[0]) {
          hx = 0; /* reset */
          if (ib == null) {
            if (at > 0) {
              /* Not using time cache for incoming requests, but for receiving responses do it */
              hz.h = ii - j2cs.ipn61j.a() / 1000;
              if (hz.h == 0) {
                hz.h++;
              }
              ht.a(hz);
            }
            else {

              try {
                ht.c(hz.g, boots, time);
              }
              catch (ipn61at) {
              }
            }
          }
          else {
            // Only entries with value 2 follow the remote clock, and only forward, so a replayed
            // older time cannot move it back.
            if (ib.e == 2) {
              if (boots > localBoots || boots == localBoots && time > localTime) {
                ib.d = ii - j2cs.ipn61j.a() / 1000;
                if (ib.d == 0) {
                  ib.d++;
                }
              }
            }
          }
        }
        else {/* failed the time win check */
          switch (hx) {
            case 2:
              throw new ipn61g(324); /* incoming request out of time window*/
            // Result 3 is let through without an error even though the window check failed.
            case 3:
              break;
            case 4:
              throw new ipn61g(333); /* incoming response out of time window */
          }
        }//}if timewindow passes
      }


      /// <summary>
      /// Checks to ensure that the received Packet is valid and matches the configuration requirements of the Client or Server.  Checks include EngineTime, SecurityLevel and Report Messages.
      /// </summary>
      internal void u() {
        if (id != 3) {
          return;
        }

        // An unknown remote engine marks the packet for engine-ID discovery handling instead of
        // rejecting it at once.
        if (ib == null) // unknown remote engine, must be a response
        {
          hx = 4; /* Unknown EngineID */
          /* Any numbered PDU type is valid here */
        }
        else {
          switch (@as) {
            case 162:   /* PDUTYPE_RESPONSE */
            case 164:   /* PDUTYPE_TRAPV1 */
            case 167:   /* PDUTYPE_TRAPV2 */
            case 168:   /* PDUTYPE_REPORT */
              // Responses, traps and reports are expected only from entries with value 2, and
              // requests only from entries with value 1; anything else is treated as an unknown
              // engine.
              if (ib.e != 2) {
                hx = 4; /* Unknown EngineID */
                throw new ipn61g(333); /* incoming response out of time window */
              }
              break;
            case 160: /* PDUTYPE_GET */
            case 161: /* PDUTYPE_GETNEXT */
            case 163: /* PDUTYPE_SET */
            case 165: /* PDUTYPE_GETBULK */
            case 166: /* PDUTYPE_INFORMREQUEST */
              if (ib.e != 1) {
                hx = 4; /* Unknown EngineID */
                throw new ipn61g(333); /* incoming response out of time window */
              }
              break;
          }//}switch
        }//}else

        r();
      }


      /// <summary>
      /// Decides whether an incoming report is accepted by default: always for mode 3, and for mode
      /// 2 only when it answers our discovery, or a time sync on an authenticated packet.
      /// </summary>
      internal bool[] t() {
        bool accept;
        switch (ht.he) {
          case 3:
            accept = true;
            break;
          case 2:
            // && binds tighter than ||, so the security level applies only to the time-sync case.
            accept = hu != null && (hu.hw == 8 || hu.hw == 9 && at > 0);
            break;
          default:
            accept = false;
            break;
        }
        bool[] result = new bool[1];
        result[0] = accept;
        return result;
      }


      /// <summary>
      /// Replaces the object list with one Counter object holding the given count, which becomes
      /// the body of the report.
      /// </summary>
      internal void a(j2cs.ipn61i name, int count) {
        ao = 1;
        aq[0] = 65;
        ap[0] = name;
        ar[0] = ipn61h.a(j2cs.ipn61i.a(string.Concat("", count)));
      }


      /// <summary>
      /// Fetch packet cfg info if needed and dispatch the packet appropriately.
      /// </summary>
      internal void j() {
        // The current packet is published on the owner while events fire and restored afterwards,
        // so nested dispatch leaves the outer packet in place.
        ipn61ag previous = ht.hh;
        ht.hh = this;
        bool[] accept;
        switch (hx) {
          /* OnEncode or OnUnknownClient or OnAuthorize or OnDecrypt or OnMalformed */
          /* FIRE THE ERROR EVENT AND IF ACCEPTED ANSWER WITH A REPORT */
          case 1:
          case 5:
          case 6:
          case 7:
          case 8:
            var reportable = new bool[1];
            // The default for sending a report comes from the reportable bit of the incoming
            // flags; the event may change it.
            reportable[0] = !((ih & 4) == 0);
            accept = reportable;
            ht.t(this, accept);
            // The pending error is cleared because it has been reported through the event and
            // answered with a report.
            base.a(null /*cancel pending exception*/);
            if (accept[0]) {
              hw = 11;
            }
            break;
          case 4:
            switch (@as) {
              case 160: /* PDUTYPE_GET */
              case 161: /* PDUTYPE_GETNEXT */
              case 163: /* PDUTYPE_SET */
              case 165: /* PDUTYPE_GETBULK */
              case 166: /* PDUTYPE_INFORMREQUEST */
                ht.hp++;
                var reportableRequest = new bool[1];
                reportableRequest[0] = !((ih & 4) == 0);
                accept = reportableRequest;
                ht.x(this, accept);
                base.a(null /*cancel pending exception*/);
                if (accept[0]) {
                  hz.g = ht.g();
                  // A discovery report has to carry the local engine ID and time so the requester
                  // can learn them.
                  hz.h = ((ipn61an) ht.hg.b(0)).d;
                  this.a(ipn61aq.f, ht.hp);
                  /* report add engine id */
                  hw = 10;
                }
                break;

              case 168: /* PDUTYPE_REPORT*/
                accept = t();
                ht.s(this, accept);
                base.a(null /*cancel pending exception*/);
                if (accept[0]) {
                  j2cs.ipn61i address;
                  if (hu != null) {
                    // The learned engine ID is copied to the request that caused the report so it
                    // can be resent with it.
                    hu.hz.g = hz.g;
                    ((ipn61an) ht.hg.b(1 /* remote snmpEngineID */)).iw = hz.g;
                    address = hu.hz.ix;
                  }
                  else {
                    address = hz.ix;
                  }
                  ipn61an entry = ht.i(address);
                  if (entry == null) {
                    ht.a(hz);
                  }
                  else {
                    entry.iw = hz.g;/* Update the user's engine id */
                  }
                }
                break;
              default:/* Invalid or unknown EngineId */
                ht.ad(320, j2cs.ipn61i.a("Invalid or unknown EngineId in packet. Packet ignored."));
                break;
            } //inner switch
            break;

          case 2:
            switch (@as) {
              case 160: /* PDUTYPE_GET */
              case 161: /* PDUTYPE_GETNEXT */
              case 163: /* PDUTYPE_SET */
              case 165: /* PDUTYPE_GETBULK */
              case 166: /* PDUTYPE_INFORMREQUEST */
                var reportableTimed = new bool[1];
                reportableTimed[0] = !((ih & 4) == 0);
                accept = reportableTimed;
                ht.y(this, accept);
                base.a(null /*cancel pending exception*/);
                if (accept[0]) {
                  hw = 10;
                }/* Report message must be generated */
                break;
              case 168: /*PDUTYPE_REPORT*/
                accept = t();
                ht.r(this, accept);
                base.a(null /*cancel pending exception*/);
                if (accept[0]) {
                  // The remote engine time is stored as an offset from the local clock; a zero
                  // offset is bumped to 1 because zero means unknown.
                  long offset = ii - j2cs.ipn61j.a() / 1000;
                  if (offset == 0) {
                    offset++;
                  }

                  if (hu != null) {
                    hu.hz.h = offset;
                  } /* IF for response messages */

                  ipn61an timeEntry = ht.b(hz.g);
                  if (timeEntry == null) {
                    timeEntry = ht.h(hz.g);
                  }
                  timeEntry.d = offset;
                }
                break;
              default:
                ht.ad(320, j2cs.ipn61i.a("Invalid packet timing paramters. Packet ignored."));
                break;
            } //inner switch
            break;
          default:

            switch (@as) {
              case 160: /* PDUTYPE_GET */
                ht.b(this);
                // ErrorStatus stays -1 only when the packet was not fully parsed, and then no
                // response is sent.
                if (aa != -1 /* This param is only absent if error in the first place (incomplete packet) */) {
                  hw = 4; /* Server sends PDUTYPE_RESPONSE(162) */
                }
                break;
              case 161: /* PDUTYPE_GETNEXT */
                ht.c(this);
                if (aa != -1 /* This param is only absent if error in the first place (incomplete packet) */) {
                  hw = 4; /* Server sends PDUTYPE_RESPONSE(162) */
                }
                break;
              case 162: /* PDUTYPE_RESPONSE */
                ht.v(this);
                break;
              case 166: /* PDUTYPE_INFORMREQUEST */
                ht.u(this);
                if (aa != -1 /* This param is only absent if error in the first place (incomplete packet) */) {
                  hw = 4; /* Server sends PDUTYPE_RESPONSE(162) */
                }
                break;
              case 163: /* PDUTYPE_SET */
                ht.d(this);
                if (aa != -1 /* This param is only absent if error in the first place (incomplete packet) */) {
                  hw = 4; /* Server sends PDUTYPE_RESPONSE(162) */
                }
                break;
              case 165: /* PDUTYPE_GETBULK */
                ht.a(this);
                if (aa != -1 /* This param is only absent if error in the first place (incomplete packet) */) {
                  hw = 4; /* Server sends PDUTYPE_RESPONSE(162) */
                }
                break;
              case 164: /* PDUTYPE_TRAPV1 */
              case 167: /* PDUTYPE_TRAPV2 */
                ht.w(this);
                break;
              case 168: /* PDUTYPE_REPORT */
                ht.g(this);
                break;
              default:
                aa = -1;
                break;
            } //inner switch
            break;
        }//}outer switch

        if (dn != null) {
          var ignored = new bool[1];
          ht.t(this, ignored);
        }

        // Any outgoing packet type set during dispatch is sent once, and the type is always reset
        // to 0 so it is not sent again.
        if (hw != 0) {
          try {
            ht.f(this);  /* Fire external events for generation and transmission of this outgoing packet */
          }
          catch (ipn61at error) {
            ht.ad(error.b(), error.p());
          }
          finally {
            hw = 0;
          }
        }

        ht.hh = previous;
      }


      /* MESSAGE HANDLING */
      internal void w() {
        try {
          ip.i();
          id = ip.g(0);

          switch (id) {
            case 0:
            case 1: // V1 & V2 common
              ac = ipn61h.a(ip.k(1));
              x = ip.l(2);
              break;
            case 3: // V3
              var header = ip.l(1);
              ie = header.g(0);
              ig = header.g(1);
              // The message flags come as a one-byte octet string: bit 1 auth, bit 2 priv, bit 4
              // reportable.
              ih = header.k(2)[0];

              o = header.g(3);

              // Only the user-based security model (3) is supported; others are counted and
              // answered with a report.
              if (o != 3 /*V3SECMODEL_USM*/) {
                ht.hn++;
                this.a(ipn61aq.c, ht.hn);
                hx = 1 /* OnEncode */;
                throw new ipn61g(316, j2cs.ipn61i.a("Security model used in incoming packed is not supported."));
              }

              var securityParameters = new ipn61aj(ip.k(2));
              securityParameters.i();

              hz.g = securityParameters.k(0);
              // The boots and time are packed into one value with boots above bit 31, matching the
              // layout used when sending.
              ii = ((long) securityParameters.g(1) << 31) + (securityParameters.g(2) & 2147483647 /*0x7FFFFFFF*/);
              hz.c = securityParameters.k(3);
              ij = securityParameters.k(4);
              ik = securityParameters.k(5);
              break;
            default: /* unrecognized version */
              throw new ipn61g(305, j2cs.ipn61i.a(string.Concat("Unsupported SNMP version (", id, ").")));
          }
        } catch (ipn61at error) {
          // Parse errors are marked as malformed unless a more specific result was already set.
          if (hx == 0) {
            hx = 8;
          }

          // An index-out-of-range error while parsing usually means the packet was cut short, so
          // the message points at the packet size limit.
          if (error is ipn61y && error.dh == 447 /*subscriptOutofRange*/) {
            throw new ipn61g(317, j2cs.ipn61i.a(string.Concat("MaxPacketSize (", ht.av(), ") might be too small.")));
          }
          throw error;
        }
      }


      /* utilities */
      private static byte[] a(long value) {
        byte[] result = ipn61h.b(j2cs.ipn61i.a(value.ToString()));
        return result;
      }


      private byte a(byte flags, int mask, bool set) {
        byte result = set ? ((byte) (flags | mask)) : ((byte) (flags & ~mask));
        return result;
      }
}//class
}//namespace
