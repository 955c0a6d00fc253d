/*
 * Builds and parses RosettaNet business messages in one of two formats chosen by rnifVersion.
 * Format 0 is a binary object kept in rnifObject, and format 1 is nested multipart/related MIME
 * kept in httpBody. Most public members forward to the preamble, delivery header or service
 * header, and a value that several headers carry is written to each of them. Er builds a message
 * from those headers, serviceContent and the service header's attachment list. A version-1 message
 * is read by calling Fn and then EF, because EF uses the businessMessage and signed data that Fn
 * loads; version 0 is read by EF alone.
 */
using System;
using System.IO;

namespace braranex {
  internal sealed class OUN : fk {
    
    /// <summary>
    /// Preamble header. In version 0 it also supplies the values that PC and Lo return, and
    /// ParseRnif11Message fills it from MIME part 0.
    /// </summary>
    private OWz preamble = null;
    
    /// <summary>
    /// Delivery header. It is written only into version-1 messages, as part 1, and strict envelope
    /// parsing reads it back from there.
    /// </summary>
    private ORR deliveryHeader = null;
    
    /// <summary>
    /// Service header. It also owns the list from rN(), whose items BuildRnif20Message casts to OUU
    /// and appends as parts, and which EC clears.
    /// </summary>
    private OUs serviceHeader = null;
    
    /// <summary>
    /// Shared by building and parsing for the signed and pkcs7-mime layers. Its hash starts as
    /// "sha-256", and t changes it.
    /// </summary>
    private ig smime = null;
    
    /// <summary>
    /// Outermost version-1 entity. Er leaves the finished body and headers here, and Fn parses
    /// whatever Rs and RR have loaded into it.
    /// </summary>
    private AO httpBody = null;
    
    /// <summary>
    /// Inner business-message multipart, taken from httpBody's first part during Fn.
    /// ParseRnif20Message reads it from index 2 onward.
    /// </summary>
    private OUL businessMessage = null;
    
    /// <summary>
    /// Entity that ParseRnif20Message reads from: businessMessage, or a fresh OUL holding the
    /// decrypted payload.
    /// </summary>
    private OUL currentEntity = null;

    /// <summary>
    /// Set from smime.Vd() after signing or verifying. PE returns Lq.tm in place of null.
    /// </summary>
    private byte[] signatureData = Lq.tm;
    
    /// <summary>
    /// Only 0, 1 or 2 are accepted, as checked by e. With 0, every part sits in one multipart. With
    /// 1, the service content and attachments go into a separate payload that is passed through
    /// smime. With 2, the service header joins that payload as well. The EC call in the constructor
    /// sets this to 0.
    /// </summary>
    private int encryptionType = 2;
    
    /// <summary>
    /// Service content text. It is converted with Mq.EJ when building, and it is set through h when
    /// parsing either version.
    /// </summary>
    private String serviceContent = "";
    
    /// <summary>
    /// Joined with baseDirectory by Path.Combine to give the folder that serviceHeader receives
    /// while parsing attachments.
    /// </summary>
    private String attachmentDirectory = "";

    private String baseDirectory = "";
    
    /// <summary>
    /// When true, generated Content-IDs and attachment IDs are wrapped in angle brackets.
    /// </summary>
    private bool bracketContentIds = false;

    /// <summary>
    /// Read and written only through the PrependMessageWithCRLF setting in BA, and passed to
    /// httpBody.JH just before the version-1 build finishes.
    /// </summary>
    private bool prependCrLf = false;
    
    /// <summary>
    /// Only 0 and 1 are accepted. Method a stores the value before it validates it, so after a
    /// rejected value every CheckedVersion call throws 3004 until a valid value is set.
    /// </summary>
    private int rnifVersion = 1;
    
    /// <summary>
    /// Version-0 wire bytes. BuildRnif11Message writes them, ParseRnif11Message reads them, and LW
    /// and Rs expose them.
    /// </summary>
    private byte[] rnifObject = Lq.tm;

    /// <summary>
    /// When false, a multipart/signed inner part is accepted only if the outer content type also
    /// names multipart/signed.
    /// </summary>
    private bool lenientSignedType = true;
    
    /// <summary>
    /// ParseRnif20Message throws 1240 if the service header arrives in clear text, and it passes
    /// this flag to smime when decrypting.
    /// </summary>
    private bool requireEncryption = false;
    
    /// <summary>
    /// ParseRnif20Message throws 1240 when the body is not multipart/signed, and otherwise it
    /// passes this flag to smime for verification.
    /// </summary>
    private bool requireSignature = false;
    
    /// <summary>
    /// Creates the headers, smime and both MIME entities, then calls EC to reset the state. Any
    /// exception from EC is caught, so EC alone cannot make construction fail.
    /// </summary>
    public OUN(Object owner) : base(owner) {
      serviceHeader = new OUs(owner);
      deliveryHeader = new ORR(owner);
      preamble = new OWz(owner);
      smime = new ig(null, owner);
      smime.At(true);
      smime.AJ("sha-256");
      httpBody = new AO(null, owner);
      httpBody.o(true);
      businessMessage = new OUL(owner);
      businessMessage.o(true);
      try {
        EC();
      }
      catch (Exception) {} 
    }
    
    public fL P() {
      return serviceHeader.rN();
    }
    
    public String L() {
      return serviceContent;
    }
    
    public int Y() {
      return encryptionType;
    }
    
    public bool F() {
      return bracketContentIds;
    }
    
    public void R(bool value) {
      bracketContentIds = value;
    }
    
    public bool o() {
      return preamble.k();
    }
    
    /// <summary>
    /// Sets all three headers together, because o reads the value back from the preamble only.
    /// </summary>
    public void F(bool value) {
      preamble.I(value);
      serviceHeader.h(value);
      deliveryHeader.Y(value);
    }
    
    /// <summary>
    /// Every version-dependent member goes through this call, so a bad rnifVersion throws here
    /// before any branch runs. This is why the "" and -1 fallbacks after the two version checks are
    /// never returned.
    /// </summary>
    private int CheckedVersion() {
      ValidateVersion();
      return rnifVersion;
    }
    
    /// <summary>
    /// The new version is passed on to the three headers only after it validates. A rejected value
    /// stays in rnifVersion but does not reach the headers.
    /// </summary>
    public void a(int value) {
      rnifVersion = value;
      ValidateVersion();
      preamble.X(value);
      serviceHeader.X(value);
      deliveryHeader.X(value);
    }
    
    public bool u() {
      return requireEncryption;
    }
    
    public void I(bool value) {
      requireEncryption = value;
    }
    
    public bool Q() {
      return requireSignature;
    }
    
    public void L(bool value) {
      requireSignature = value;
    }
    
    public String k() {
      return smime.z();
    }
    
    public pA j() {
      // Returns the first certificate in smime.Vi(), or null when that list is empty. Method c
      // replaces the list with at most one entry.
      if (smime.Vi().e() == 0) {
        return null;
      }
      return (pA)smime.Vi().g(0);
    }
    
    public pA z() {
      return smime.P();
    }
    
    public pA PA() {
      return smime.o();
    }
    
    public String PP() {
      return smime.VR();
    }
    
    public bool PL() {
      return smime.Vx();
    }
    
    public void v(bool value) {
      smime.Al(value);
    }
    
    public byte[] PE() {
      return signatureData != null ? signatureData : Lq.tm;
    }

    public String PY() {
      return ((ORO)preamble).X();
    }
    
    public String Pr() {
      return preamble.t();
    }
    
    public String PF() {
      return preamble.h();
    }
    
    public String Pm() {
      return deliveryHeader.X();
    }

    /// <summary>
    /// Version 1 reads from the delivery header and version 0 from the preamble, because the
    /// version-0 format carries no delivery header. PH, Pv, Pu and Lo split by version in the same
    /// way.
    /// </summary>
    public String PC() {
      if (CheckedVersion() == 1) {
        return deliveryHeader.L();
      }
      if (CheckedVersion() == 0) {
        return preamble.X();
      }
      return "";
    }
    
    public String PH() {
      if (CheckedVersion() == 1) {
        return deliveryHeader.w();
      }
      if (CheckedVersion() == 0) {
        return serviceHeader.Gr();
      }
      return "";
    }
    
    public String Pi() {
      return serviceHeader.GG();
    }

    public String Po() {
      return serviceHeader.GA();
    }

    public String Ps() {
      return serviceHeader.Gf();
    }
    
    public String PN() {
      return deliveryHeader.d();
    }
    
    public String Pv() {
      if (CheckedVersion() == 1) {
        return deliveryHeader.a();
      }
      if (CheckedVersion() == 0) {
        return serviceHeader.rZ();
      }
      return "";
    }
    
    public String PB() {
      return serviceHeader.GT();
    }
 
    public String PT() {
      return deliveryHeader.n();
    }
    
    public String Pu() {
      if (CheckedVersion() == 1) {
        return deliveryHeader.c();
      }
      if (CheckedVersion() == 0) {
        return serviceHeader.b();
      }
      return "";
    }
    
    public bool PQ() {
      return deliveryHeader.h();
    }
    
    public String PG() {
      return ((ORO)serviceHeader).X();
    }
    
    public bool Px() {
      return serviceHeader.rj();
    }
    
    public String PD() {
      return serviceHeader.rl();
    }
    
    public String PW() {
      return serviceHeader.rC();
    }
    
    public String Pk() {
      return serviceHeader.rw();
    }

    public String Pj() {
      return serviceHeader.S();
    }
    
    public bool Pz() {
      return serviceHeader.rp();
    }
    
    public String LA() {
      return serviceHeader.rq();
    }
    
    public String LP() {
      return serviceHeader.rb();
    }
    
    public String LL() {
      return serviceHeader.o();
    }
    
    public String LE() {
      return serviceHeader.e();
    }
    
    public bool LY() {
      return serviceHeader.I();
    }
    
    public String Lr() {
      return serviceHeader.rT();
    }
    
    public String LF() {
      return serviceHeader.rr();
    }
    
    public String Lm() {
      return serviceHeader.rG();
    }
    
    public String LC() {
      return serviceHeader.rA();
    }

    public String LH() {
      return serviceHeader.rf();
    }

    public String Li() {
      return serviceHeader.rd();
    }
    
    /// <summary>
    /// Version 1 reads this value from the service header, and version 0 reads it from the
    /// preamble.
    /// </summary>
    public int Lo() {
      if (CheckedVersion() == 1) {
        return serviceHeader.rK();
      }
      if (CheckedVersion() == 0) {
        return preamble.P();
      }
      return -1;
    }
    
    public String Ls() {
      return serviceHeader.ry();
    }
    
    public String LN() {
      return serviceHeader.rm();
    }
    
    public String Lv() {
      return serviceHeader.rS();
    }
    
    public String LB() {
      return serviceHeader.rU();
    }

    public String LT() {
      return serviceHeader.rV();
    }
    
    public fL Lu() {
      return serviceHeader.rX();
    }
    
    public bool LQ() {
      return serviceHeader.rH();
    }
    
    public String LG() {
      return serviceHeader.ro();
    }
    
    public String Lx() {
      return serviceHeader.re();
    }
    
    public String LD() {
      return serviceHeader.rI();
    }
    
    public void h(String value) {
      serviceContent = value;
    }
    
    /// <summary>
    /// A value outside 0 to 2, such as 3 or -1, throws 3004 and leaves encryptionType unchanged.
    /// </summary>
    public void e(int value) {
      if (value < 0 || value >= 3) {
        throw new Mz(3004, "Invalid encryption type value.");
      }
      encryptionType = value;
    }

    public void d(String value) {
      smime.u(value);
    }
    
    /// <summary>
    /// Clears the list first, so a null certificate leaves the list empty. This is how EC resets
    /// it.
    /// </summary>
    public void c(pA certificate) {
      smime.Vi().Clear();
      if (certificate != null) {
        smime.Vi().e(certificate);
      }
    }
    
    /// <summary>
    /// A non-null certificate must pass Vm() or the method throws 223 before smime is touched. Null
    /// is allowed, which lets EC clear the value.
    /// </summary>
    public void Y(pA certificate) {
      if (certificate != null && !certificate.Vm()) {
        throw new Mz(223, "Certificate must have a private key.");
      }
      smime.o(certificate);
    }
    
    public void n(pA certificate) {
      smime.S(certificate);
    }
    
    public void t(String value) {
      smime.AJ(value);
    }
    
    /// <summary>
    /// The header text is forwarded only when Mq.ED(value) is false, and it is passed with true as
    /// the second argument. Parsing calls the same L method with false.
    /// </summary>
    public void Q(String value) {
      if (!Mq.ED(value)) preamble.L(value, true);
    }

    public void b(String value) {
      preamble.a(value);
    }
    
    public void M(String value) {
      preamble.Y(value);
    }

    public void z(String value) {
      if (!Mq.ED(value)) deliveryHeader.L(value, true);
    }

    /// <summary>
    /// Version 0 returns the stored object bytes. Version 1 returns httpBody.on(), the same call
    /// used elsewhere to take an entity's bytes.
    /// </summary>
    public byte[] LW() {
      return CheckedVersion() == 0 ? rnifObject : httpBody.on();
    }

    /// <summary>
    /// Incoming or outgoing bytes go to rnifObject for version 0, or into httpBody for version 1,
    /// where Fn and EF then parse them.
    /// </summary>
    public void Rs(byte[] value) {
      if (CheckedVersion() == 0) {
        rnifObject = value;
      }
      else {
        httpBody.Jo(value);
      }
    }
    
    /// <summary>
    /// Only version 1 has separate header text. Version 0 returns an empty string here, and RR
    /// ignores its value.
    /// </summary>
    public String Lk() {
      return CheckedVersion() == 1 ? httpBody.oE() : "";
    }

    public void RR(String value) {
      if (CheckedVersion() == 1) {
        httpBody.JF(value);
      }
    }
    
    /// <summary>
    /// Writes the same value to the delivery header and the preamble, so both formats see it. Ra,
    /// RL, Rh, Fd and FO also fan out to several headers.
    /// </summary>
    public void RF(String value) {
      deliveryHeader.F(value);
      preamble.S(value);
    }
    
    public void Ra(String value) {
      deliveryHeader.b(value);
      serviceHeader.mS(value);
    }

    public void RI(String value) {
      serviceHeader.mv(value);
    }
    
    public void RO(String value) {
      serviceHeader.mu(value);
    }
    
    public void RJ(String value) {
      serviceHeader.mo(value);
    }
    
    public void RG(String value) {
      deliveryHeader.X(value);
    }
    
    public void RL(String value) {
      deliveryHeader.j(value);
      serviceHeader.me(value);
    }
    
    public void Rv(String value) {
      serviceHeader.mk(value);
    }
    
    public void Rx(String value) {
      deliveryHeader.a(value);
    }
    
    public void Rh(String value) {
      deliveryHeader.Nh(value);
      serviceHeader.I(value);
    }
    
    public void Rp(bool value) {
      deliveryHeader.NY(value);
    }
    
    public void RU(String value) {
      if (!Mq.ED(value)) serviceHeader.L(value, true);
    }

    public void Re(bool value) {
      serviceHeader.Tn(value);
    }
    
    public void Rd(String value) {
      serviceHeader.TQ(value);
    }
    
    public void Rc(String value) {
      serviceHeader.TI(value);
    }
    
    public void RY(String value) {
      serviceHeader.Te(value);
    }
      
    public void RW(String value) {
      serviceHeader.e(value);
    }
    
    public void Rn(bool value) {
      serviceHeader.Tk(value);
    }

    public void Rt(String value) {
      serviceHeader.TS(value);
    }
    
    public void RK(String value) {
      serviceHeader.Tv(value);
    }
    
    public void RQ(String value) {
      serviceHeader.S(value);
    }

    public void Rb(String value) {
      serviceHeader.v(value);
    }

    public void RM(bool value) {
      serviceHeader.u(value);
    }
    
    public void Rz(String value) {
      serviceHeader.o(value);
    }
    
    public void Fs(String value) {
      serviceHeader.j(value);
    }
    
    public void FR(String value) {
      serviceHeader.L(value);
    }
    
    public void FF(String value) {
      serviceHeader.c(value);
    }
    
    public void Fa(String value) {
      serviceHeader.Y(value);
    }
    
    public void FI(String value) {
      serviceHeader.d(value);
    }
    
    public void FO(int value) {
      serviceHeader.Tu(value);
      preamble.v(value);
    }
    
    public void FJ(String value) {
      serviceHeader.To(value);
    }
    
    public void FG(String value) {
      serviceHeader.Tj(value);
    }
    
    public void FL(String value) {
      serviceHeader.TL(value);
    }
    
    public void Fv(String value) {
      serviceHeader.Tc(value);
    }
    
    public void Fx(String value) {
      serviceHeader.TY(value);
    }
    
    public void Fh(bool value) {
      serviceHeader.Td(value);
    }
    
    public void Fp(String value) {
      serviceHeader.mn(value);
    }
    
    public void FU(String value) {
      serviceHeader.mQ(value);
    }
    
    public void Fe(String value) {
      serviceHeader.mI(value);
    }
    
    public String Lj() {
      return serviceHeader.X();
    }
    
    public void Fd(String value) {
      deliveryHeader.h(value);
      serviceHeader.k(value);
    }
    
    public bool Lz() {
      return lenientSignedType;
    }

    public void Fc(bool value) {
      lenientSignedType = value;
    }
    
    /// <summary>
    /// The suffix comes from gb.F() modulo 100000; for example, a remainder of 4217 is passed to
    /// Mq.Ea. The ID has the form prefix, a fixed literal, the suffix and ".cid", and it is wrapped
    /// in angle brackets when bracketContentIds is set.
    /// </summary>
    private String MakeContentId(String prefix) {
      String suffix = Mq.Ea((int)(gb.F() % 100000L));
      if (bracketContentIds) {
        return "<" + prefix + ".IPWorksRNIF." + suffix + ".cid>";
      }
      return prefix + ".IPWorksRNIF." + suffix + ".cid";
    }
    
    private void ValidateVersion() {
      if (rnifVersion < 0 || rnifVersion >= 2) {
        throw new Mz(3004, "Invalid RNIF version value.");
      }
    }
    
    private void BuildRnif20Message() {
      // message is the business-message multipart. payload is either that same object or, when
      // encryptionType is not 0, a separate multipart that smime processes and that ends up as a
      // single part of message.
      AO message = new AO(null, A);
      // These two IDs are kept because one of them becomes the start parameter of the payload
      // header.
      String serviceHeaderId = MakeContentId("service-headers");
      String serviceContentId = MakeContentId("service-content");
      sk preamblePart = new sk("Content-Type: application/XML\r\nContent-Location: RN-Preamble\r\nContent-Description: RosettaNet-Preamble-Header\r\nContent-ID: " + MakeContentId("preamble"), 3, preamble.c());
      sk deliveryPart = new sk("Content-Type: application/XML\r\nContent-Location: RN-Delivery-Header\r\nContent-Description: RosettaNet-Delivery-Header\r\nContent-ID: " + MakeContentId("delivery-header"), 3, ((ORO)deliveryHeader).c());
      sk serviceHeaderPart = new sk("Content-Type: application/XML\r\nContent-Location: RN-Service-Header\r\nContent-Description: RosettaNet-Service-Header\r\nContent-ID: " + serviceHeaderId, 3, serviceHeader.c());
      sk serviceContentPart = new sk("Content-Type: application/XML\r\nContent-Location: RN-Service-Content\r\nContent-Description: RosettaNet-Service-Content\r\nContent-ID: " + serviceContentId, 3, Mq.EJ(serviceContent));
      // The preamble and delivery header always stay outside the payload, as parts 0 and 1, which
      // is where ParseRnif20Envelope reads them.
      message.oX().e(preamblePart);
      message.oX().e(deliveryPart);
      String start = "";
      String description = "";
      AO payload = message;
      if (encryptionType != 0) {
        payload = new AO(null, A);
      }
      // Type 2 puts the service header inside the payload and makes it the start part. Types 0 and
      // 1 place it in message as part 2, where ParseRnif20Message first looks, and make the
      // service content the start part.
      if (encryptionType == 2) {
        start = serviceHeaderId;
        description = "Content-Description: This is the payload container.\r\n";
        payload.oX().e(serviceHeaderPart);
      }
      else {
        start = serviceContentId;
        description = "Content-Description: This is the payload.\r\n";
        message.oX().e(serviceHeaderPart);
      }
      // The service content always goes into the payload, which for type 0 is message itself. Type
      // 0 therefore gives the order preamble, delivery header, service header, content, then
      // attachments.
      payload.oX().e(serviceContentPart);
      fL attachments = serviceHeader.rN();
      int index = 0;
      // Each attachment's Content-ID comes from its own ID, bracketed when required. An attachment
      // with empty data but a non-empty NO() has NO() passed to its o method before it is added.
      while (index < attachments.e()) {
        OUU attachment = (OUU)attachments.g(index);
        if (bracketContentIds) {
          ((sk)attachment).t("<" + attachment.b() + ">");
        }
        else {
          ((sk)attachment).t(attachment.b());
        }
        if (attachment.P().Length == 0 && attachment.NO().Length > 0) {
          attachment.o(attachment.NO(), true);
        }
        payload.oX().e(attachment);
        index += 1;
      }
      xL input = null;
      xN output = null;
      // The payload gets its own boundary and is turned into bytes. Those bytes go to smime as
      // input, together with a header naming the start part, and what smime writes to output
      // becomes one part of message, headed by smime.VW() plus the description.
      if (encryptionType != 0) {
        payload.X("boundary-IPWRNIF-Payload");
        payload.M();
        String header = "Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/XML\";\r\n\tboundary=\"boundary-IPWRNIF-Payload\";\r\n\tstart=\"" + start + "\"";
        input = new xL(payload.on());
        output = new xN();
        smime.AB(header);
        smime.w(input);
        smime.t(output);
        smime.L(false, false, true, 0);
        sk encryptedPart = new sk(smime.VW() + description, 3, output.L());
        message.oX().e(encryptedPart);
      }
      message.X("boundary-IPWRNIF-Msg");
      message.M();
      httpBody.a();
      httpBody.X("boundary-IPWRNIF-HTTP-Body");
      httpBody.JW("multipart/related");
      // When z() is not null, the whole message is passed through smime with the signing flags,
      // signatureData takes smime.Vd(), and the output becomes the body part. Otherwise the
      // message bytes are added unchanged. Either branch adds one part, and ParseRnif20Envelope
      // rejects more than one.
      if (z() != null) {
        smime.h(true);
        input = new xL(message.on());
        output = new xN();
        smime.AB("Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\tboundary=\"boundary-IPWRNIF-Msg\"\r\n");
        smime.w(input);
        smime.t(output);
        smime.L(false, true, false, 1);
        signatureData = smime.Vd();
        httpBody.oX().e(new sk(smime.VW() + "Content-Description: This is a Signed RosettaNet Business Message.\r\n", 3, output.L()));
        // The type parameter in this outer header is what the lenientSignedType check in
        // ParseRnif20Envelope looks at.
        httpBody.JF("Mime-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/signed\"");
      }
      else {
        httpBody.oX().e(new sk("Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\tboundary=\"boundary-IPWRNIF-Msg\"\r\nContent-Description: This is the RosettaNet Business Message.\r\n", 3, message.on()));
        httpBody.JF("Mime-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/related\"");
      }
      httpBody.JH(prependCrLf);
      httpBody.M();
    }
    
    private void ParseRnif20Envelope(bool strict) {
      httpBody.I();
      String contentType = httpBody.oj();
      // strict controls only the content-type checks and the reading of the preamble and delivery
      // header. With strict false, a different outer type passes.
      if (strict && !Mq.Wa(contentType, "multipart/related")) {
        throw new Mz(3005, "Unable to parse response: Invalid MIME content type header.");
      }
      String outerType = httpBody.oo();
      if (httpBody.oX().e() > 1) {
        throw new Mz(3005, "Too many parts in MIME entity.");
      }
      String partType = httpBody.JE(0).I();
      // For a signed part, the part's headers and body are handed to smime for ParseRnif20Message
      // to verify. httpBody is then reloaded from that part, so JE(0) now refers to the content
      // nested inside the signature.
      if (Mq.Wa(partType, "multipart/signed")) {
        if (!lenientSignedType && outerType.IndexOf("multipart/signed") < 0) {
          throw new Mz(3005, "Unable to parse response: Invalid MIME content type header.");
        }
        smime.AA(httpBody.JE(0).t());
        xL input = new xL(httpBody.JE(0).v());
        xN output = new xN();
        smime.w(input);
        smime.t(output);
        httpBody.JF(httpBody.JE(0).t());
        httpBody.Jo(httpBody.JE(0).v());
        httpBody.I();
      }
      // The first part, possibly unwrapped from its signature, becomes businessMessage. Its parts
      // 0 and 1 are read as the preamble and delivery header only in strict mode.
      businessMessage.JF(httpBody.JE(0).t());
      businessMessage.Jo(httpBody.JE(0).v());
      businessMessage.I();
      contentType = businessMessage.oj();
      if (strict) {
        if (!Mq.Wa(contentType, "multipart/related")) {
          throw new Mz(3005, "Unable to parse response: Invalid MIME content type header.");
        }
        preamble.L(Mq.EY(businessMessage.JE(0).v()), false);
        deliveryHeader.L(Mq.EY(businessMessage.JE(1).v()), false);
      }
    }
    
    private void ParseRnif20Message() {
      // httpBody is multipart/signed here only if Fn unwrapped a signature. In that case smime
      // already holds the input and verifies it.
      String contentType = httpBody.oj();
      if (Mq.Wa(contentType, "multipart/signed")) {
        smime.e(false, true, false, requireSignature);
      }
      else {
        if (requireSignature) {
          throw new Mz(1240, "A signature was expected and not provided.");
        }
      }
      signatureData = smime.Vd();
      // Index 2 skips the preamble and delivery header. For example, a type-1 message has a clear
      // header at 2 and the encrypted part at 3; the content is then decrypted part 0, and
      // attachments start at part 1.
      int index = 2;
      currentEntity = businessMessage;
      String serviceHeaderXml = "";
      String partType = currentEntity.JE(index).I();
      bool headerFound = false;
      // An XML part at this index is a clear-text service header, as written for types 0 and 1,
      // which requireEncryption forbids.
      if (Mq.Wa(partType, "application/XML")) {
        if (requireEncryption) {
          throw new Mz(1240, "Encryption was expected, and an unencrypted message was received.");
        }
        serviceHeaderXml = Mq.EY(currentEntity.JE(index++).v());
        partType = currentEntity.JE(index).I();
        headerFound = true;
      }
      // The encrypted part is decrypted into output, which is parsed as a new OUL, and indexing
      // restarts at 0. If no clear header was found (type 2), the header must be the first
      // decrypted part, or 3003 is thrown.
      if (Mq.Wa(partType, "application/pkcs7-mime")) {
        smime.AA(businessMessage.JE(index).t());
        xL input = new xL(businessMessage.JE(index).v());
        xN output = new xN();
        smime.w(input);
        smime.t(output);
        smime.e(true, false, requireEncryption, false);
        currentEntity = new OUL(A);
        currentEntity.JB(smime.VV());
        currentEntity.Jo(output.L());
        currentEntity.I();
        index = 0;
        partType = currentEntity.JE(index).I();
        if (!headerFound) {
          if (!Mq.Wa(partType, "application/XML")) {
            throw new Mz(3003, "Cannot find service header.");
          }
          serviceHeaderXml = Mq.EY(currentEntity.JE(index++).v());
        }
      }
      // The next part must be the XML service content. Every part after it is handed to
      // serviceHeader as an attachment.
      if (!Mq.Wa(partType, "application/XML")) {
        throw new Mz(3005, "Unable to parse response: Invalid MIME content type header.");
      }
      h(Mq.EY(currentEntity.JE(index++).v()));
      // serviceHeader receives the entity, the first attachment index and the combined folder
      // before its XML is parsed. The finally block clears these again, even when parsing throws.
      try {
        serviceHeader.d(currentEntity, index, Path.Combine(baseDirectory, attachmentDirectory));
        serviceHeader.L(serviceHeaderXml, false);
      }
      finally {
        serviceHeader.d(null, 0, "");
      }
    }
    
    private void ParseRnif11Message() {
      // The layout mirrors BuildRnif11Message: the marker 65792 in 4 bytes, then the content
      // length in 4 bytes, the content from offset 8, a 4-byte signature length, and then the
      // signature. Each field is length-checked before it is read.
      if (rnifObject == null || rnifObject.Length < 4 || Mq.WX(rnifObject, 0) != 65792) {
        throw new Mz(3009, "Invalid version number.");
      }
      if (rnifObject.Length < 8) {
        throw new Mz(3010, "Unable get content length: Bad RosettaNet Object format.");
      }
      int contentLength = Mq.WX(rnifObject, 4);
      // For example, a contentLength of 100 needs at least 108 bytes here, at least 112 bytes for
      // the signature length, and at least 112 plus signatureLength bytes in all.
      if (rnifObject.Length < contentLength + 8) {
        throw new Mz(3010, "Invalid content length: Bad RosettaNet Object format.");
      }
      String content = ue.R(rnifObject, 8, contentLength);
      // The content starts with the MIME header block, which ends at the first blank line. The
      // body begins 4 bytes later.
      int headerEnd = content.IndexOf("\r\n\r\n");
      if (headerEnd < 0) {
        throw new Mz(3005, "Cannot find mime header: Invalid MIME.");
      }
      AO entity = new AO(null, A);
      entity.JF(Mq.p(content, 0, headerEnd));
      entity.Jo(Mq.Wh(Mq.WJ(content, headerEnd + 4), ue.d()));
      entity.I();
      // Parts 0, 1 and 2 are the preamble, service header and service content, in the order
      // BuildRnif11Message writes them. Later parts are not read.
      preamble.L(ue.n(entity.JE(0).v()), false);
      serviceHeader.L(ue.n(entity.JE(1).v()), false);
      h(ue.n(entity.JE(2).v()));
      if (rnifObject.Length < contentLength + 12) {
        throw new Mz(3010, "Unable get signature length: Bad RosettaNet Object format.");
      }
      int signatureLength = Mq.WX(rnifObject, contentLength + 8);
      if (rnifObject.Length < signatureLength + contentLength + 12) {
        throw new Mz(3010, "Invalid signature length: Bad RosettaNet Object format.");
      }
      // A signature length of 0 means the object is unsigned. Otherwise smime gets the exact
      // content bytes and the signature bytes separately, and signatureData is refreshed.
      if (signatureLength > 0) {
        smime.X(Mq.n(rnifObject, 8, contentLength), Mq.n(rnifObject, contentLength + 12, signatureLength));
        signatureData = smime.Vd();
      }
    }
    
    private void BuildRnif11Message() {
      bk writer = new bk();
      AO message = new AO(null, A);
      sk preamblePart = new sk("Content-Type: Application/XML; RNSubType=\"preamble-header\"\r\nContent-Description: Preamble of business message", 3, preamble.c());
      sk serviceHeaderPart = new sk("Content-Type: Application/XML; RNSubType=\"service-header\"\r\nContent-Description: Service headr of business message", 3, serviceHeader.c());
      sk serviceContentPart = new sk("Content-Type: Application/XML; RNSubType=\"service-content\"\r\nContent-Description: Service content of business message", 3, Mq.EJ(serviceContent));
      message.oX().e(preamblePart);
      message.oX().e(serviceHeaderPart);
      message.oX().e(serviceContentPart);
      message.JF("MIME-Version: 1.0\r\nContent-Type: Multipart/Related;\r\n\tboundary=\"boundary-IPWRNIF-Msg\";\r\n\ttype=\"Application/x-RosettaNet\"\r\nContent-Description: RosettaNet business message");
      message.X("boundary-IPWRNIF-Msg");
      message.M();
      // The marker 65792 is the one ParseRnif11Message checks. The length counts the multipart's
      // header text plus its body, which are written right after it.
      writer.e(65792, 4);
      writer.e(message.oE().Length + message.on().Length, 4);
      writer.b(message.oE());
      writer.M(message.on());
      // A signature covers the same header-plus-body sequence written above. An unsigned object
      // ends with a length of 0, which the parser treats as unsigned.
      if (z() != null) {
        bk signedContent = new bk();
        signedContent.b(message.oE());
        signedContent.M(message.on());
        byte[] signature = smime.AD(signedContent.k());
        writer.e(signature.Length, 4);
        writer.M(signature);
      }
      else {
        writer.e(0, 4);
      }
      rnifObject = writer.k();
    }

    /// <summary>
    /// Handles only PrependMessageWithCRLF and passes other settings to the base class. When
    /// setting.o() is true, the current flag is returned as text. Otherwise setting.e() is stored
    /// and an empty string is returned.
    /// </summary>
    protected internal override String BA(My setting) {
      if (setting.k("PrependMessageWithCRLF")) {
        if (setting.o()) {
          return "" + prependCrLf;
        }
        prependCrLf = setting.e();
      }
      else {
        return base.BA(setting);
      }
      return "";
    }
    
    /// <summary>
    /// Writes the result to rnifObject for version 0, or to httpBody for version 1.
    /// </summary>
    public void Er() {
      if (CheckedVersion() == 0) {
        BuildRnif11Message();
      }
      else if (CheckedVersion() == 1) {
        BuildRnif20Message();
      }
    }
    
    /// <summary>
    /// Only version 1 has an envelope step. This step must run before EF.
    /// </summary>
    public void Fn(bool strict) {
      if (CheckedVersion() == 0) {
      }
      else if (CheckedVersion() == 1) {
        ParseRnif20Envelope(strict);
      }
    }
    
    public void EF() {
      if (CheckedVersion() == 0) {
        ParseRnif11Message();
      }
      else if (CheckedVersion() == 1) {
        ParseRnif20Message();
      }
    }
    
    public void Ft(String value) {
      if (attachmentDirectory.EndsWith("/") || attachmentDirectory.EndsWith("\\")) {
        attachmentDirectory = value;
      }
      else {
        attachmentDirectory = value + "\\";
      }
    }
    
    public String Em() {
      return attachmentDirectory;
    }
    
    public void FK(String value) {
      if (baseDirectory.EndsWith("/") || baseDirectory.EndsWith("\\")) {
        baseDirectory = value;
      }
      else {
        baseDirectory = value + "\\";
      }
    }
    
    /// <summary>
    /// Resets the encryption type to 0 and clears both entities, smime, all three certificates, the
    /// headers and the attachment list. It leaves rnifVersion, serviceContent, the directories and
    /// the require flags as they are.
    /// </summary>
    public void EC() {
      e(0);
      httpBody.Q();
      businessMessage.Q();
      smime.b();
      Y(null);
      n(null);
      c(null);
      preamble.mH();
      deliveryHeader.mH();
      serviceHeader.mH();
      serviceHeader.rN().Clear();
    }
  }
}
