/*
 * Posts outbound messages over HTTP and processes the reply in place, forwarding log, certificate,
 * connection, error, header, cookie and transfer notifications to an owner of type ONU when one
 * was given. Q sends a message built from T, S sends a PullRequest element, and u sends only the
 * two identifiers held in ccb. Each builds an OUA with Y, posts it through PostRequest and
 * releases it with I, then wraps OC() in xL as ccl, passes Oz() to CY and calls WP. BN keeps
 * whatever the base builds in ccb, and S and u take their identifiers from there.
 */
using System;

namespace braranex {
	

internal sealed class OOH : OOv {
	/// <summary>
	/// Null unless the constructor's owner is an ONU. Every forwarding method checks it, so without
	/// such an owner notifications reach only the base class, or nowhere.
	/// </summary>
	private ONU eventSink = null;




  //constructors
  public OOH(System.Object owner, System.Object context): base("AS4Client", owner, context)  {
    if (owner is ONU) {
      eventSink = (ONU) owner;
    }
    
  }

  /// <summary>
  /// The base result is stored in ccb before being returned. Q clears it through g, and S and u
  /// read its Y and t identifiers for their messages.
  /// </summary>
  protected internal override ORd BN(Mb document, Mg node, int first, int second)  {
    ccb = base.BN(document, node, first, second);
    return ccb;
  }

	public void Q()  {
    this.Ws();            

    // This check comes before anything is cleared, so a missing URL leaves U and ccb as they were.
    // PostRequest posts to this same OO() value.
    if (Mq.ED(this.OO()))  {
      this.g(0, "URL is required.");
      throw new Mz(1211, "URL is required.");
    }

    //clear existing receipt (if any)
    U = "";
    ccb.g();

    cda = 0;
    
    // Q passes T with empty identifiers and an empty extra part. In OOy.SendResponse, the last
    // argument is set by whether any unit reports RN(); here it is true, and in S and u it is
    // false.
    OUA message = Y(T, "", "", "", true);
    
    try {
      PostRequest(message);
  
      //build user message                    
      try {
        // This runs only after a successful post, and any failure in it is replaced by code 1206.
        Cn(message.w());
      }
      catch (System.Exception) {
        this.g(0, "Could not build user message.");
        throw new Mz(1206, "Could not build user message.");
      }                        
    }
    finally {
      if (message != null) {
        message.I();
      }
    }
    
    ccl = new xL(this.OC());
    CY(this.Oz());
    WP();
    
    //error received, build exception 
    if (cda == 1)  {
      Wo();
    }
    
    oC(Vf());
    on(ccc);
	}
  
	public void S()  {
    this.Ws();                   

    // The casts make this a reference comparison: ccb is cleared only when it is not the very same
    // object as ccc.
    if (!((Object) ccb == (Object) ccc)) {
      ccb.g();
    }

    // Without ok, the element carries only the cbl prefix. With ok, it gets an mpc attribute; for
    // example, prefix eb and ok "x" give <eb:PullRequest mpc="x"/>.
    String pullRequest = (Mq.ED(ok)) ? 
              OUM.g(("<{0}:PullRequest />"), cbl) : 
              OUM.t(("<{0}:PullRequest mpc=\"{1}\"/>"), cbl, ok); 

    OUA message = Y("", ccb.Y(), ccb.t(), pullRequest, false);
                                
    try {
      PostRequest(message);
    }
    finally {
      if (message != null) {
        message.I();
      }
    }                        

    cda = 0;
    ccl = new xL(this.OC());
    CY(this.Oz());
    WP();
    Wo();            
    oC(this.Wz());            
	}
	  
	public void u()  {
    this.Ws();

    // u has nothing else to send, because its message carries only ccb's two identifiers.
    if (ccb == null) {
      throw new Mz(705, "There is no receipt to send.");
    }
      
    OUA message = Y("", ccb.Y(), ccb.t(), "", false);

    try {
      PostRequest(message);
    }
    finally {
      if (message != null) {
        message.I();
      }
    }                        

    cda = 0;
    ccl = new xL(this.OC());
    CY(this.Oz());
    WP();
    
    //error received, build exception 
    if (cda == 1) {
      Wo();
    }

    oC(cbq);            
	}
      
  //private functions
  private void PostRequest(OUA message)  {
    // Headers gathered by vD go to Db and the method is set to POST. The body comes straight from
    // Ct() when Op() is true, or else is written into an OUb first. Any failure, an Mz included,
    // is rewrapped as code 1212, and the buffer is released with e() on every path.
    OUb buffer = null;

    dk headers = new dk();        

    try {          
      message.vD(headers);
      
      //setup http request for post
      Db(headers.h());
      message.vc(((fN) this).Q("POST"));
      
      if (this.Op() == true) {
        F(message.Ct());
      }
      else {
        buffer = new OUb(oF, "");
        message.vk(buffer.R());
        message.Cn();
        buffer.M();

        F(buffer.c());
      }
      
      if (N == 1) {
        oa(message.w());        
      }
  
      a(OO());
    }
    catch (System.Exception ex) {
      String error = "Unable to post request: " + Mz.M(ex);
      this.g(0, error);

      throw new Mz(1212, error);
    }
    finally {
      if (buffer != null) {
        buffer.e();
      }
    }
  }

  /// <summary>
  /// Each of the three settings returns its current value as text when setting.o() is true, and
  /// otherwise stores the new value and returns an empty string. Any other setting goes to the
  /// base.
  /// </summary>
  protected internal override System.String BA(My setting)  {
    if (setting.k("AuthScheme"))  {
      if (setting.o())  {
        return ((System.String) string.Concat(Ot(), ""));
      }                    

      EZ(setting.b());
    }
    else if (setting.k("User"))  {
      if (setting.o())  {
        return ((System.String) string.Concat(OM(), ""));
      }                    

      Ey(setting.v());
    }
    else if (setting.k("Password"))  {
      if (setting.o())  {
        return ((System.String) string.Concat(Ob(), ""));
      }                    

      Eh(setting.v());
    }

    else return base.BA(setting);
    return "";
  }        
        
  protected internal override void lB()  {
    base.lB();
  }
    
  protected internal override void NT()  {
    base.NT();
  }
    

  //following methods are for internal use only

  //use event sink for firelog
  public override void BZ(System.String level, System.String message)  {
    // Logs reach the base before the sink, certificate notifications reach the sink before the
    // base, and the remaining notifications reach only the sink.
    base.BZ(level, message);
    
    if (eventSink != null) {
      eventSink.FireLog(level, message);
    }
  }
  
  //use event sink for fireRecipientInfo
  public override void BA(System.String issuer, System.String serialNumber, System.String subject, System.String algorithm)  {
    if (eventSink != null) {
      eventSink.FireRecipientInfo(issuer, serialNumber, subject, algorithm);
    }
    
    base.BA(issuer, serialNumber, subject, algorithm);
  }
  
  //use event sink for fireSignerCertInfo
  public override void BC(System.String issuer, System.String serialNumber, System.String subject)  {
    if (eventSink != null) {
      eventSink.FireSignerCertInfo(issuer, serialNumber, subject);
    }
    
    base.BC(issuer, serialNumber, subject);
  }
    
  //use event sink for fireConnected
  public override void i(System.Int32 statusCode, System.String description)  {
    if (eventSink != null) {
      eventSink.FireConnected(statusCode, description);
    }
  }
  
  //use event sink for fireDisconnected
  public override void G(System.Int32 statusCode, System.String description)  {
    if (eventSink != null) {
      eventSink.FireDisconnected(statusCode, description);
    }
  }
  
  //use event sink for fireEndTransfer
  public override void FireEndTransfer(System.Int32 direction)  {
    if (eventSink != null) {
      eventSink.FireEndTransfer(direction);
    }
  }
  
  //use event sink for fireError
  public override void FireError(System.Int32 errorCode, System.String description)  {
    if (eventSink != null) {
      eventSink.FireError(errorCode, description);
    }
  }
  
  //use event sink for fireHeader
  public override void FireHeader(System.String field, System.String value)  {
    if (eventSink != null) {
      eventSink.FireHeader(field, value);
    }
  }
  
  //use event sink for fireSetCookie
  public override void B(System.String name, System.String value, System.String expires, System.String domain, System.String path, System.Boolean secure)  {
    if (eventSink != null) {
      eventSink.FireSetCookie(name, value, expires, domain, path, secure);
    }
  }                        
  //use event sink for fireStartTransfer
  public override void FireStartTransfer(System.Int32 direction)  {
    if (eventSink != null) {
      eventSink.FireStartTransfer(direction);
    }
  }
  
  //use event sink for fireTransfer
  public override void FireTransfer(System.Int32 direction, System.Int64 bytesTransferred, System.Int32 percentDone, System.Byte[] text)  {
    if (eventSink != null) {
      eventSink.FireTransfer(direction, bytesTransferred, percentDone, text);
    }
  }
}

}
