using System;
using System.Collections.Specialized;
using System.IO;

namespace braranex {
internal sealed class OOy : OOv {
	private bool usePrintWriter = true;
	private ONN eventSink = null;
  
  
  //constructors
  public OOy(System.Object owner, System.Object context): base("AS4Server", owner, context) {
    if (owner is ONN) {
      eventSink = (ONN) owner;
    }
    
  }
  
  
  public void k()  {
    if (cda >= 1)  {
      return;
    }
    
    this.Ws();        

    this.g(1, "Reading request.");

    //read request: stream
    if (ccl == null)  {
      // This runs only when no stream was supplied through h(fs). cco chooses the raw InputStream;
      // otherwise the request is wrapped in OOb. The 704 errors here are thrown outside the try,
      // so they keep their code.
      this.g(2, "Getting request stream from HTTP context.");

      // Get the HTTPContext
      System.Web.HttpContext context = System.Web.HttpContext.Current;
      
      if (context == null) {
        throw new Mz(704, "There is not a current HTTP Context.");
      }

      System.Web.HttpRequest request = context.Request;            
      if (request == null) {
        throw new Mz(704, "There is no valid HTTP session from which to read a request.");
      }
      
      this.g(1, "IP: " + request.UserHostAddress);

      try {
        if (cco == true) {
          ccl = (fs) request.InputStream;
        }
        else {
          ccl = (fs) (System.IO.Stream) new OOb(request);
        }            
      }
      catch(System.Exception ex) {
        throw new Mz(ex, 703, Mz.M(ex));
      }        
    }            

    // Headers are copied only into an empty ccn. Because this 704 check sits inside the try, a
    // missing context here surfaces as code 703 wrapping it.
    if (ccn.e() <= 0)  {
      try {
        this.g(2, "Reading request headers from HTTP context.");

        // Get the HTTPContext
        System.Web.HttpContext context = System.Web.HttpContext.Current;

        if (context == null) {
          throw new Mz(704, "There is not a current HTTP Context.");
        }                
                
        // HTTP request.
        System.Web.HttpRequest request = context.Request;
        
        System.Collections.Specialized.NameValueCollection headers = request.Headers;
          
        System.String[] names = headers.AllKeys;
        for(int index = 0 ; index < names.Length ; index ++) {
          System.String name = names[index];
          System.String value = headers.Get(name);

          ccn.Add(new ss(name, value));
        }
      }
      catch(System.Exception ex) {
        throw new Mz(ex, 703, Mz.M(ex));
      }                              
    }
  
    WP();            

    this.g(1, "Finished reading request.");
  }
  
  public void I()  {
    // The earlier acknowledgment check wins over N, and N of 0 sends nothing. Any other N, not
    // only 1 and 2, reaches h().
    if (cda >= 4) {
      this.g(2, "Request was already acknowledged, no Ack will be sent.");
      return;
    }

    if (N == 0)  {
      return;
    }

    if (N == 2)  {
      this.g(1, "200 OK returned to client (no receipt requested).");
    }
    else if (N == 1)  {
      this.g(1, "200 OK returned to client.\r\nAsynchronous receipt to sender requested.");
    }

    try {
      h();
    }
    finally {
      // This is set in finally, so even a failed write marks the request acknowledged and a later
      // call is skipped.
      cda = 4;
      K.X();
    }                            
  }
  
  public void X()  {
    // Reading and Wo run here only if the request has not reached state 2.
    if (cda < 2)  {
      kG();
    }

    on(ccc);
  }
  
  /// <summary>
  /// Lets a caller supply the body stream so that k skips HttpContext for it. Headers still come
  /// from the context unless ccn already has entries.
  /// </summary>
  public void h(fs stream)  {
    ccl = stream;
  }
  
  public fL j()  {
    return ccn;
  }
  
  
  protected internal override System.String BA(My setting)  {
    if (setting.k("UsePrintWriter"))  {
      if (setting.o())  {
        // Reading the setting returns the bool as text; writing it stores setting.e().
        return ((System.String) string.Concat("", usePrintWriter));
      }                    

      usePrintWriter = setting.e();
    }

    else return base.BA(setting);
    return "";
  }

  
  public System.String Q()  {
    return this.WR();
  }

  public void v(System.String data)  {
    CY(data);
  }  
  
  public void n()  {
    try {
      SendResponse();
    }
    finally {
      K.X();
    }
  }
  
  private void SendResponse()  {
    U = "";
    // Captured before cda is reset to 0, because the reset would lose the value 2 this test needs.
    System.Boolean wasPullRequest = (cda == 2);
    cda = 0;
    
    System.Boolean hasUserMessage = false;
    
    //complete ebms message?
    if (cbz != null) {        
      for(System.Int32 index = 0 ; index < cbz.e() ; index ++) {
        ORW unit = (ORW) cbz.d(index);
        if (unit.RN())  {
          hasUserMessage = true;
          break;
        }
      }
    }                                    
    

    // When a pull request yields no unit with RN() and bit 1 of Wd() is set, an EBMS:0006 error
    // naming ok is queued in cca before the message is built. A Wd() of 3 adds it; a Wd() of 2
    // does not.
    if (wasPullRequest == true && hasUserMessage == false && 1 == (1 & Wd()))  {
      ORU error = new ORU("EBMS:0006", 0, "The MPC " + ok + " is empty!", "EmptyMessagePartitionChannel");
      error.e(Wz());            
      cca.Add(error);
    }
    
    System.String receiptId = "";
    System.String receiptRef = "";
    // ccb's identifiers go into the response only when N is 0 and ccb.o() is false; otherwise both
    // stay empty.
    if (N == 0 && ccb != null && ccb.o() == false)  {
      receiptId = ccb.Y();
      receiptRef = ccb.t();
    }

    OUA message = Y(cbn, receiptId, receiptRef, "", hasUserMessage);
      
    OUb buffer = null;
    
    try {
      dk headers = new dk();
      message.vD(headers);
      
      // Unlike the client's PostRequest, the body is always built into an OUb, and o sends that
      // buffer's length as Content-Length.
      buffer = new OUb(oF, "");
      message.vk(buffer.R());
      message.Cn();
      buffer.M();
      
      if (N == 1)  {
        oa(message.w());
      }

      o(headers.ToString(), buffer);
    }
    catch(System.Exception ex) {
      System.String error = "Could not send response: " + Mz.M(ex);
      this.g(0, error);
      
      throw new Mz(1206, error);
    }
    finally {
      if (message != null) {
        message.I();
      }
      if (buffer != null) {
        buffer.e();        
      }
    }
  }
  
  protected internal override void lB()  {
    base.lB();

    cbp = "";
    y = "";
  }  
  
  
  //following methods are for internal use only

  //use event sink for firelog
  public override void BZ(System.String level, System.String message)  {
    // Logs reach the base before the sink, certificate notifications reach the sink before the
    // base, and FireError and BB reach only the sink.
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
        
  //use event sink for fireError
  public override void FireError(System.Int32 errorCode, System.String description)  {
    if (eventSink != null) {
      eventSink.FireError(errorCode, description);
    }
  }
  
  //use event sink for fireTokebribeMexation
  public override void BB(System.String user, System.String[] values, System.String token, System.Boolean[] accept)  {
    if (eventSink != null) {
      eventSink.FireTokebribeMexation(user, values, token, accept);
    }
  }

        

  //send the sync response to an http response object
  protected internal void o(System.String headerText, OUb body)  {
    // Copies the header lines parsed by Aq onto the response, sets Content-Length from body.I(),
    // and streams the body in 4096-byte chunks until Read returns 0 or less, closing the input
    // either way. A failing CompleteRequest is only logged. Other failures are rethrown as the
    // same Mz or wrapped with code 771, while a missing context or response throws 721 before the
    // try.
    Mz failure = null;
    
    // Get the HTTPContext
    System.Web.HttpContext context = System.Web.HttpContext.Current;
    if (context == null)  {
      throw new Mz(721, "There is no HTTP environment in which to send a response.");
    }
    
    System.Web.HttpResponse response = context.Response;
    if (response == null) {
      throw new Mz(721, "There is no HTTP session in which to send a response.");
    }

    try {
      //copy headers from resp into response object
      Aq headers = new Aq();
      headers.u(headerText);      
      headers.R();
      
      for(System.Int32 index = 0 ; index < headers.S() ; index ++) {
        response.AddHeader(headers.F(index), headers.I(index));
      }

      response.AddHeader("Content-Length", string.Concat("", body.I()));
      

      //pull from input stream
      System.IO.Stream input = (System.IO.Stream) body.c();

      System.Byte[] chunk = new System.Byte[4096];

      try {
        while(true) {
          System.Int32 count = input.Read(chunk, 0, chunk.Length);
          if (count <= 0) {
            break;
          }

          // Write to Response.OutputStream
          response.OutputStream.Write(chunk, 0, count);
        }
      }
      finally {
        if (input != null) input.Close();
      }
      
      // Send HTTP response
      response.Flush();

      // Complete the HTTP request. Do not simply close the connection!
      try {
        context.ApplicationInstance.CompleteRequest();
      }
      catch (System.Exception ex) {
        this.g(0, "Error in closing response: " + ex.Message);
      }            
    }
    
    catch (System.Exception ex) {
      this.g(0, Mz.M(ex));

      if (ex is Mz) {
        failure = (Mz) ex;
      }
      else {
        System.String error = "Cannot send response: " + 
                          Mz.M(ex);
        failure = new Mz(ex, 771, error);
      }              
    }
    
    if (failure != null) {
      throw failure;
    }                              
  }

  protected internal void h()  {
    // Get the HTTPContext
    System.Web.HttpContext context = System.Web.HttpContext.Current;
    if (context == null)  {
      throw new Mz(721, "There is no HTTP environment in which to send a response.");
    }
    
    System.Web.HttpResponse response = context.Response;
    if (response == null) {
      throw new Mz(721, "There is no HTTP session in which to send a response.");
    }

    try {
      response.StatusCode = 200;                        
      // Without ccp, the body is the six characters "200 OK", matching the Content-Length of 6;
      // with ccp, the body is empty.
      if (!ccp)  {
        response.AddHeader("Content-Length", "6");
        response.Write("200 OK");
      }
      else {
        response.AddHeader("Content-Length", "0");
      }
      
      // Send HTTP response
      response.Flush();
                                
      // Complete the HTTP request. Do not simply close the connection!
      try {
        context.ApplicationInstance.CompleteRequest();
      }
      catch (System.Exception ex) {
        this.g(0, "Error in closing response: " + ex.Message);
      }            
    }
    catch (System.Exception ex) {
      throw new Mz(771, Mz.M(ex));
    }
  }
  
  public void kG()  {
    // Reads the request through k and then calls Wo; X calls this only while cda is below 2.
    k();
    Wo();
  }
}

}
