/*
 * Holds one certificate's trust data (issuer, serial, content id, respond-by date, response URL,
 * usage bits, status and rejection reason) together with the store settings used to open the
 * certificate through pA. Wc and WW fill issuer and serial from the store, Wc always and WW only
 * when they are empty, and then write the data as TrustRequest and TrustResponse text. Wu and Wm
 * parse such text back into the same fields. n picks one certificate out of a bundle by the issuer
 * and serial already set. Serials pass from WR's hex form to decimal text through WJ, and issuer
 * names are compared and rewritten using the E, S and T aliases.
 */
using System;

namespace braranex {
	
internal sealed class OOq : Lz {
  public OOq():this(true) {    
  }
  
  private dk issuerName = new dk();
  private dk serialNumber = new dk();
	private byte[] certificate = new byte[0];
  private dk contentId = new dk();
  private dk respondByDate = new dk();
  private dk responseUrl = new dk();
  /// <summary>
  /// This is a bit set: 1 is tlsClient, 2 tlsServer, 4 keyEncipherment and 8 digitalSignature,
  /// matching BuildCertUsage and ReadCertUsage. The default 15 sets all four bits.
  /// </summary>
  private int certUsage = 15;
  /// <summary>
  /// 0 means no status, 1 Accepted and 2 Rejected. BuildCertStatus writes nothing for any other
  /// value.
  /// </summary>
  private int certStatus = 0;
  private dk rejectionReason = new dk();
	private int storeType = 0;
	private byte[] store = Mq.EJ("MY");
	private System.String storePassword = "";
	private System.String subject = "";

  /// <summary>
  /// When asked, the content id starts as OOC.d() followed by ".p7b". The parameterless constructor
  /// always asks.
  /// </summary>
  public OOq(System.Boolean setContentId) {
    if (setContentId) contentId.d(OOC.d() + ".p7b");
  }

	public System.String L()  {
		return issuerName.h();
	}
	public System.String Y()  {
		return serialNumber.h();
	}
	public System.Byte[] b()  {
		return certificate;
	}
	public System.String j()  {
		return contentId.h();
	}
	public System.String t()  {
		return respondByDate.h();
	}
	public System.String e()  {
		return responseUrl.h();
	}
	public System.Int32 a()  {
		return certUsage;
	}
	public System.Int32 k()  {
		return certStatus;
	}
	public System.String Q()  {
		return rejectionReason.h();
	}
	public System.Boolean u()  {
		return k() == 1;
	}
	public System.Int32 n()  {
		return storeType;
	}
	public System.Byte[] F()  {
		return store;
	}
	public System.String I()  {
		return storePassword;
	}
	public System.String z()  {
		return subject;
	}
	public void c(string value)  {
		issuerName.d(value);
	}
	public void u(string value)  {
		serialNumber.d(value);
	}
	/// <summary>
	/// Opens data as a bundle with store type 12 and subject "*", lists its certificates, and takes
	/// the first whose serial (converted by WJ) and issuer match the values already set through u
	/// and c, so those must be set first. The match is written to certificateFile. If that
	/// succeeds, the record switches to store type 8 reading that file; if not, it keeps the bundle
	/// and selects the match by subject. No match throws code 508 listing every serial and issuer
	/// seen.
	/// </summary>
	public void n(System.Byte[] data, string certificateFile)  {
		this.certificate = data;
		subject = "*";
		store = this.certificate;
		storeType = 12;
		storePassword = "";
		
		pA cert = new pA(storeType, store, storePassword, subject);
		pA[] certs = cert.VJ();

    System.Boolean found = false;
    System.String contained = "";
		System.String error;
    for(System.Int32 index = 0 ; index < certs.Length ; index ++) {
      System.String serial = WJ(certs[index].WR());
      System.String issuer = certs[index].VK();

      contained = ((System.String) contained) + " Cert " + index + " (Serial=\"" + serial + 
      "\" Issuer=\"" + issuer + "\").";
      if (SerialsMatch(serial, Y()) && IssuersMatch(issuer, L()))  {
        found = true;
        subject = certs[index].Vs();
        cert = new pA(storeType, store, storePassword, subject);
        if (WriteFile(certificateFile, cert.Vd()))  {
          storeType = 8;
          store = Mq.EJ(certificateFile);
          subject = "*";
        }
        break;
      }
    }
		if (!found)  {
			error = ("CEM Error: Cannot find the certificate (Serial=\"" + 
      Y() + "\" Issuer=\"" + L() + 
      "\") in P7B file. P7B contains certificates: " + contained);
			throw new Mz(508, error);
		}
	}
	public void P(string value)  {
		contentId.d(value);
	}
	public void a(string value)  {
		respondByDate.d(value);
	}
	public void b(string value)  {
		responseUrl.d(value);
	}
	public void k(int value)  {
		certUsage = value;
	}
	public void h(int value)  {
		certStatus = value;
	}
	public void X(string value)  {
		rejectionReason.d(value);
	}
	public void o(bool accepted)  {
    if (accepted) {
      h(1);
    } else {
      h(2);
    }
  }
	public void R(int value)  {
    storeType = value;
	}
	public void v(System.Byte[] value)  {
		store = value;
	}
	public void g(byte[] data, int offset, int length)  {
		store = Mq.n(data, offset, length);
	}
	public void Q(string value)  {
		storePassword = value;
	}
	public void z(string value)  {
		subject = value;
	}
	
  /// <summary>
  /// Returns true only when pA opens from the current store, password and subject and Vi() yields
  /// at least one byte. Any exception counts as false.
  /// </summary>
  public bool rG()  {
    try {
      pA cert = new pA(storeType, store, storePassword, subject);
      return cert.Vi().Length > 0;
    } catch (System.Exception) {
      return false;
    }
  }
  public System.Boolean rY()  {
    // && binds tighter than ||, so this holds when a certificate loads, or when both the issuer
    // and serial text are non-empty.
    return (rG() || issuerName.Q() > 0 && serialNumber.Q() > 0);
  }

  /// <summary>
  /// Copies the text fields, numbers, store settings and subject into a fresh instance, with store
  /// passed through Mq.k. If any step throws, base.Clone is returned instead.
  /// </summary>
  public override object Clone()  {
    try {
      OOq copy = new OOq();
      copy.issuerName.d(issuerName.h());
      copy.serialNumber.d(serialNumber.h());
      copy.contentId.d(contentId.h());
      copy.respondByDate.d(respondByDate.h());
      copy.responseUrl.d(responseUrl.h());
      copy.rejectionReason.d(rejectionReason.h());
      copy.certUsage = certUsage;
      copy.certStatus = certStatus;
      copy.storeType = storeType;
      copy.store = Mq.k(store);
      copy.storePassword = storePassword;
      copy.subject = subject;
      return copy;
    } catch (System.Exception) {
    }
    return base.Clone();
  }  
  
	/// <summary>
	/// Reloads the certificate first, so issuer, serial and certificate bytes are overwritten from
	/// the store even if they were set earlier, and then writes the TrustRequest fragment.
	/// </summary>
	public string Wc(bool normalizeIssuer)  {
		LoadCertificate(normalizeIssuer);
		
		xU xml = new xU();
		xml.Tm("  <TrustRequest>\r\n");
		xml.Tm(BuildCertUsage());
		xml.Tm("    <RespondByDate>" + respondByDate.h() + "</RespondByDate>\r\n");
		xml.Tm("    <ResponseURL>" + responseUrl.h() + "</ResponseURL>\r\n");
		xml.Tm("    <EndEntity>\r\n");
		xml.Tm("      <CertificateIdentifier>\r\n");
		xml.Tm("        <ds:X509IssuerName>" + issuerName.h() + "</ds:X509IssuerName>\r\n");
		xml.Tm("        <ds:X509SerialNumber>" + serialNumber.h() + 
    "</ds:X509SerialNumber>\r\n");
		xml.Tm("      </CertificateIdentifier>\r\n");
		xml.Tm("      <CertificateContentID>\r\n");
		xml.Tm("        " + contentId.h() + "\r\n");
		xml.Tm("      </CertificateContentID>\r\n");
		xml.Tm("    </EndEntity>\r\n");
		xml.Tm("  </TrustRequest>\r\n");
	    
		return xml.X();
	}
    
  
	/// <summary>
	/// Unlike Wc, this fills issuer and serial only when they are empty, so values set directly or
	/// read by Wm are kept in the TrustResponse.
	/// </summary>
	public string WW(bool normalizeIssuer)  {
		xU xml = new xU();
		LoadCertificateReference(normalizeIssuer);
    
		xml.Tm("  <TrustResponse>\r\n");
		xml.Tm(BuildCertStatus());
		xml.Tm("    <CertificateReference>\r\n");
		xml.Tm("      <ds:X509IssuerName>" + issuerName.h() + "</ds:X509IssuerName>\r\n");
		xml.Tm("      <ds:X509SerialNumber>" + serialNumber.h() + 
    "</ds:X509SerialNumber>\r\n");
		xml.Tm("    </CertificateReference>\r\n");
		xml.Tm("  </TrustResponse>\r\n");

		return xml.X();
	}
	/// <summary>
	/// Reads a TrustRequest back into the fields. The usage bits are rebuilt from scratch, and the
	/// text fields are filled through t from their paths.
	/// </summary>
	public void Wu(string text)  {
    Mb document = new Mb(null, new object());
    document.dU(true);
    document.P(text);
    ReadCertUsage(document);
    
    document.t("/TrustRequest/RespondByDate", respondByDate);
    document.t("/TrustRequest/ResponseURL", responseUrl);
    document.t("/TrustRequest/EndEntity/CertificateIdentifier/" + 
                                "X509IssuerName", issuerName);
    document.t("/TrustRequest/EndEntity/CertificateIdentifier/" + 
                                "X509SerialNumber", 
             serialNumber);
    document.t("/TrustRequest/EndEntity/CertificateContentID", contentId);  
  }
  
	/// <summary>
	/// Reads a TrustResponse: the CertStatus text decides certStatus, and issuer, serial and
	/// rejection reason are filled from their paths.
	/// </summary>
	public void Wm(string text)  {
    Mb document = new Mb(null, new object());
    document.dU(true);
    document.P(text);
    ReadCertStatus(document);

    document.t("/TrustResponse/CertificateReference/" + 
                                "X509IssuerName", issuerName);
    document.t("/TrustResponse/CertificateReference/" + 
                                "X509SerialNumber", 
             serialNumber);
    document.t("/TrustResponse/ReasonForRejection", rejectionReason);
  }    

	private string BuildCertUsage()  {
    xU xml = new xU();
  
    // Elements always come out in bit order 1, 2, 4, 8; for example, a value of 9 (1|8) emits
    // tlsClient and then digitalSignature.
    if (((certUsage & 1) == 1)) xml.Tm("    <CertUsage>tlsClient</CertUsage>\r\n");
    if (((certUsage & 2) == 2)) xml.Tm("    <CertUsage>tlsServer</CertUsage>\r\n");
    if (((certUsage & 4) == 4)) 
      xml.Tm("    <CertUsage>keyEncipherment</CertUsage>\r\n");
    if (((certUsage & 8) == 8)) 
      xml.Tm("    <CertUsage>digitalSignature</CertUsage>\r\n");
    
    return xml.X();
	}

  
	private string BuildCertStatus()  {
		xU xml = new xU();
    // Status 0 still emits an empty CertStatus element. The rejection reason is written only for
    // status 2, and only when it is non-empty.
    if ((certStatus == 0)) xml.Tm("    <CertStatus></CertStatus>\r\n");
    if ((certStatus == 1)) xml.Tm("    <CertStatus>Accepted</CertStatus>\r\n");
    if ((certStatus == 2)) {
      xml.Tm("    <CertStatus>Rejected</CertStatus>\r\n");
      if (rejectionReason.Q() > 0) {
        xml.Tm("    <ReasonForRejection>" + 
             rejectionReason.h() + 
             "</ReasonForRejection>\r\n");
      }
    }
		return xml.X();
	}    
	private void ReadCertUsage(Mb document)  {
    string path = "/TrustRequest";
    
    // This is reset first, so input with no TrustRequest element or no recognized CertUsage child
    // ends at 0 rather than the default 15. Unknown usage values are ignored; tlsServer plus
    // keyEncipherment gives 2|4 = 6.
    certUsage = 0;
		if(document.dB(path))  {
      
			document.dx(path);
			for(int count = document.Hu() , index = 0 ; index < count ; index++)  {
				
				Mg node = (Mg) document.HT().d(index);
				string name = node.t();
				
				if(Mq.Wa(name, "CertUsage"))  {
					string usage = node.n();
					
					if(Mq.Wa(usage, "tlsClient"))  {
						certUsage |= 1;
					}
					else if(Mq.Wa(usage, "tlsServer"))  {
						certUsage |= 2;
					}
					else if(Mq.Wa(usage, "keyEncipherment"))  {
						certUsage |= 4;
					}
					else if(Mq.Wa(usage, "digitalSignature"))  {
						certUsage |= 8;
					}
				}
			}
		}
	}    
  
	private void ReadCertStatus(Mb document)  {
    dk status = new dk();
    document.t("/TrustResponse/CertStatus", status);
    
    // Any text other than Accepted or Rejected leaves the status at 0.
    certStatus = 0;
    if (status.t("Accepted")) certStatus = 1;
    else if (status.t("Rejected")) certStatus = 2;
	}
	

  /// <summary>
  /// Always reads the certificate bytes, issuer and serial from the store, and optionally renames
  /// issuer attributes. Any failure becomes code 508. An empty content id is then set to OOC.d(),
  /// without the ".p7b" suffix the constructor adds.
  /// </summary>
  private void LoadCertificate(bool normalizeIssuer)  {
    try {
      pA cert = new pA(storeType, store, storePassword, subject);
      certificate = cert.Vi();
      issuerName.d((normalizeIssuer) ? NormalizeDistinguishedName(cert.VK()) : cert.VK());
      serialNumber.d(WJ(cert.WR()));
    }
    catch(System.Exception ex) {
      throw new Mz(508, 
                   "Failed to initialize certificate" + 
                   " information: " + Mz.M(ex));
    }
    
    if (contentId.Q() == 0) {
      contentId.d(OOC.d());
    }
  }
  
  /// <summary>
  /// The store is opened only when issuer or serial is empty, and at most once for both.
  /// </summary>
  private void LoadCertificateReference(bool normalizeIssuer)  {
    try {
      pA cert = null;
      if (issuerName.Q() == 0) {
        cert = new pA(storeType, store, storePassword, subject);
        issuerName.d((normalizeIssuer) ? NormalizeDistinguishedName(cert.VK()) : cert.VK());
      }
      if (serialNumber.Q() == 0) {
        if (cert == null) cert = new pA(storeType, store, storePassword, subject);
        serialNumber.d(WJ(cert.WR()));
      }
    }
    catch(System.Exception ex) {
      throw new Mz(508, 
                   "Failed to initialize certificate" + 
                   " information: " + Mz.M(ex));
    }
    
    if (contentId.Q() == 0) {
      contentId.d(OOC.d());
    }
  }

  /// <summary>
  /// Rewrites the attribute names E, S and T as EMAIL, ST and TITLE, so "CN=v,S=w" becomes
  /// "CN=v,ST=w"; other names keep their original spelling. A part that does not split into exactly
  /// two pieces on = is dropped, but its separating comma is still written.
  /// </summary>
  private string NormalizeDistinguishedName(string name)  {
    string[] parts = Mq.S(name, ",", true, false);
    
    xU result = new xU();
    
    for(int index = 0 ; index < parts.Length ; index ++) {
      if (index > 0)
        result.Tm(",");
    
      string[] pair = Mq.S(parts[index], "=", true, false);
        
      if (pair.Length == 2) {
        string key = pair[0].Trim().ToUpper();
        
        if (key.Equals("E")) {
          result.Tm("EMAIL");
        }
        else if (key.Equals("S")) {
          result.Tm("ST");
        }
        else if (key.Equals("T")) {
          result.Tm("TITLE");
        }
        else {
          result.Tm(pair[0]);
        }
        result.Tm("=");
        result.Tm(pair[1]);
      }
    }
    return result.X();
  }
  
  /// <summary>
  /// Strings of 16 or more characters are read two characters at a time from the end, so the buffer
  /// holds the bytes last-first. The second loop restores their order behind a leading 0 byte
  /// before Np is built; for example, "00000000000001FF" becomes seven 00 bytes, then 01, FF.
  /// Shorter strings go through Mq.El. A failure becomes code 508, and its message may show only
  /// the part of hex not yet consumed.
  /// </summary>
  public static string WJ(string hex)  {
    try {
      if (hex.Length >= 16)  {    
        byte[] bytes = new byte[1];      
        bk buffer = new bk();
        
        while (hex.Length > 0)  {
          string pair = Mq.WJ(hex, hex.Length - 2);
          hex = Mq.p(hex, 0, hex.Length - 2);
          bytes[0] = (byte) Mq.Ex(pair);
          buffer.M(bytes);
        }
        
        bytes = new byte[buffer.b() + 1];
        bytes[0] = (byte) 0;        
        for(int index = 1 ; index < bytes.Length ; index += 1) {
          bytes[index] = (byte) buffer.n(buffer.b() - index);
        }
        
        Np number = new Np(bytes);
        return number.ToString();
      }
      return string.Concat("", Mq.El(hex));
    }
    catch (System.Exception) {
    }
    throw new Mz(508, 
                 "Failed to convert" + 
                 " hex string to decimal string (hex=" + hex + ").");
  }

  /// <summary>
  /// Both values are trimmed and the shorter is left-padded with zeros before Mq.Wa compares them,
  /// so "FF" and "00FF" both become "00FF".
  /// </summary>
  private bool SerialsMatch(string first, string second) {
    first = first.Trim();
    second = second.Trim();
    
    while (first.Length < second.Length)
      first = "0" + first;
    
    while (second.Length < first.Length)
      second = "0" + second;
      
    return Mq.Wa(first, second);
  }
  
  /// <summary>
  /// The comparison ignores order. Both names need the same number of comma parts, and each part of
  /// the first needs a part of the second with an exactly equal value and a matching attribute
  /// name.
  /// </summary>
  private bool IssuersMatch(string first, string second) {
    string[] firstParts = Mq.S(first, ",", true, false);
    string[] secondParts = Mq.S(second, ",", true, false);
    
    if (firstParts.Length != secondParts.Length) return false;
    
    string[] firstKeys = new string[firstParts.Length];
    string[] firstValues = new string[firstParts.Length];
    string[] secondKeys = new string[secondParts.Length];
    string[] secondValues = new string[secondParts.Length];
    
    for(int index = 0 ; index < firstParts.Length ; index ++) {
      string[] pair = Mq.S(firstParts[index], "=", true, false);
      firstKeys[index] = pair[0];
      firstValues[index] = pair[1];
    }
    for(int index = 0 ; index < secondParts.Length ; index ++) {
      string[] pair = Mq.S(secondParts[index], "=", true, false);
      secondKeys[index] = pair[0];
      secondValues[index] = pair[1];
    }
            
    for(int index = 0 ; index < firstParts.Length ; index ++) {
      bool matched = false;
      for(int other = 0 ; other < secondParts.Length ; other ++) {
        if (firstValues[index].Equals(secondValues[other]) && AttributeNamesMatch(firstKeys[index], secondKeys[other])) {
          matched = true;
          break;
        }
      }
      if (!matched) return false;
    }
    
    return true;
  }
  
  /// <summary>
  /// Names are compared after ToUpper, and E/EMAIL, S/ST and T/TITLE count as equal in either
  /// order, the same aliases NormalizeDistinguishedName rewrites.
  /// </summary>
  private static bool AttributeNamesMatch(string first, string second) {
    first = first.ToUpper();
    second = second.ToUpper();
    
    if (first.Equals(second)) return true;
      
    if (first.Equals("EMAIL")) {
      if (second.Equals("E")) return true;
    }
    if (first.Equals("E")) {
      if (second.Equals("EMAIL")) return true;
    }

    if (first.Equals("S")) {
      if (second.Equals("ST")) return true;
    }
    if (first.Equals("ST")) {
      if (second.Equals("S")) return true;
    }

    
    if (first.Equals("T")) {
      if (second.Equals("TITLE")) return true;
    }
    if (first.Equals("TITLE")) {
      if (second.Equals("T")) return true;
    }
    
    return false;
  }
  
  /// <summary>
  /// Returns true only after BZ, Ns and NG all complete. On any failure it tries NG once more,
  /// ignores that error too, and returns false, so n keeps reading from the bundle.
  /// </summary>
  private bool WriteFile(string path, byte[] data) {
    xp file = null;
    try {
      file = new xp(path);
      file.BZ(data);
      file.Ns();
      file.NG();
      file = null;
      return true;
    }
    catch(System.Exception) {
      try {
        if (file != null) {
          file.NG();
          file = null;
        }
      }
      catch(System.Exception) {
      }
    }
    return false;
  }
}

}
