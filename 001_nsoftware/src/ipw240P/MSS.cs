/*
 * Parses a WebDAV multistatus XML response with a small state machine and passes the results to
 * the owning MSx object. NW and NS, the start- and end-element callbacks, move state from 0
 * (before multistatus) through 1 (multistatus), 2 (response) and 3 (propstat) to 4 (prop), while
 * depth counts skipped elements or, in state 4, nesting below prop. When owner.U is true, known
 * DAV properties are collected into fields and reported once per propstat through owner.r;
 * otherwise each prop child is captured as raw XML and each response goes to owner.R. MSI drives a
 * form submission over the MNJ base and forwards transport callbacks to an Mgz owner.
 */
namespace ipw240P {
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;


using System.Diagnostics.CodeAnalysis;

sealed class MSS : MIy
{

  /*
   * private Variables
   */
  private MSx owner;
  /// <summary>
  /// Outside state 4 this counts unrecognised elements, so their children are ignored until the
  /// matching end tag brings it back to zero; in state 4 zero means the next start tag is a direct
  /// child of prop.
  /// </summary>
  private int depth = 0;

  /// <summary>
  /// Target for character data: vr and DH append only while it is non-null, and every start tag
  /// clears it.
  /// </summary>
  private eaT current = null;
  private eaT propBuffer = null;
  private euL responseXml;
  private eaT href = new eaT();
  private eaT status = new eaT();
  private eaT responseDescription = new eaT();
  private eaT displayName = new eaT();
  private eaT contentLanguage = new eaT();
  private eaT contentLength = new eaT();
  private eaT contentType = new eaT();
  private eaT lastModified = new eaT();
  private bool isCollection = false;
  private int state = 0;
  /// <summary>
  /// Owner property count when the current propstat opened, so its status reaches only the
  /// properties added inside it; -1 when no propstat is open.
  /// </summary>
  private int firstPropIndex = -1;
  /// <summary>
  /// Parallel lists of in-scope namespace declarations, kept aligned by index by Dv and vG and
  /// written out by BuildAttributes.
  /// </summary>
  private eaa nsNames = new eaa();
  private eaa nsValues = new eaa();
  private eaa lastAttributes = new eaa();

  internal MSS(MSx pObj,object bObj) : base(null, bObj)
  {
    owner = pObj;
    GB(false);
    Gp(true);
  }

  public override void vH(string s)
  {
    if (s == null || s.Length == 0)
      return;

    for (int j = 0; j < s.Length; j++)
    {
      char c = s[j];
      if (propBuffer != null)
        propBuffer.aj(c);
      if (responseXml != null)
        responseXml.w(c);
      // Each character goes into the open capture buffers before the base receives it, so the
      // buffers get the same text the base is given.
      base.vH(euT.Sy(s,j,j+1));
    }
  }

  public override void OL()
  {
    base.OL();
    // With state back at 0, the next document again waits for DAV:multistatus.
    state = 0;
  }

  /// <summary>
  /// Writes an xmlns:name="value" pair for each in-scope declaration, then each current attribute
  /// as prefix:name="value", or name="value" without a prefix; errors in the first loop are ignored
  /// and euS errors in the second go to ra.
  /// </summary>
  private string BuildAttributes(){
    eaT buff = new eaT();

    for (int k = 0; k < nsNames.Count; k++)
    {
        try
        {
            buff.aj(" xmlns:").aj((string)nsNames[k]).aj("=\"").aj((string)nsValues[k]).aj("\"");
        }
        catch (Exception)
        {
        }
    }

    for (int k = 0; k < xbw.Count; k++)
    {
      MIu att = (MIu)xbw[k];
      try
      {
        buff.aj(" ").aj(string.IsNullOrEmpty(att.k()) ? "" : att.k() + ":").aj(att.V()).aj("=\"").aj(att.q()).aj("\"");
      }
      catch (euS est)
      {
        ra(est);
      }

    }

    // NS rebuilds the property's attribute string from this copy when the property closes.
    lastAttributes = (eaa)xbw.Clone();
    return buff.Y();
  }

  public override void NW(string pScheme, string pTag, string pLocalTag, bool pHasAttrs)
  {
    // Clearing the target first keeps text after any start tag out of the previously captured
    // value.
    current = null;

    if (depth > 0 && state != 4)
    {
      depth++;
      return;
    }

    // Scheme and tag are joined, so only names such as "DAV:response" in the DAV: namespace change
    // state.
    string fqt = pScheme + pTag;

    switch (state)
    {
      case 0: //waiting for start of multistatus
        if (fqt.Equals("DAV:multistatus"))
          state = 1;
        else
          depth++;
        break;

      case 1: //multistatus
        if (fqt.Equals("DAV:response"))
        {
          state = 2;

          owner.b();

          responseXml = new euL();

          href = new eaT();

          // Starts the response's XML with its opening tag plus namespace and attribute text;
          // characters fed through vH supply the rest.
          responseXml.i("<").i(pLocalTag).i(BuildAttributes()).i(">");
        }
        else
          depth++;
        break;

      case 2: //response
        if (fqt.Equals("DAV:href"))
        {
          current = href;
          // Raising depth means href's end tag is consumed by the skip branch in NS while state
          // stays 2.
          depth++;
        }
        else if (fqt.Equals("DAV:propstat"))
        {
          state = 3;
          firstPropIndex = owner.SV();
          status = new eaT();
        }
        else
          depth++;
        break;

      case 3: //propstat
        if (fqt.Equals("DAV:status"))
        {
          current = status;
          depth++;
        }
        else if (fqt.Equals("DAV:prop"))
          state = 4;
        else if (fqt.Equals("DAV:responsedescription"))
        {
          current = responseDescription;
          depth++;
        }
        else
          depth++;
        break;

      case 4: //inside a <prop> element
        // Only direct children of prop open a capture; deeper elements just raise depth.
        if (depth == 0)
        {
          // In U mode a buffer opens only for the five standard properties and for tags listed in
          // owner.wyk; other properties collect no text.
          if (owner.U)
          {
            if (fqt.Equals("DAV:displayname"))
              current = new eaT();
            else if (fqt.Equals("DAV:getcontentlanguage"))
              current = new eaT();
            else if (fqt.Equals("DAV:getcontentlength"))
              current = new eaT();
            else if (fqt.Equals("DAV:getcontenttype"))
              current = new eaT();
            else if (fqt.Equals("DAV:getlastmodified"))
              current = new eaT();
            else if (owner.wyk.n(pTag) >= 0)
              current = new eaT();
          }
          else
          {
            propBuffer = new eaT();
            // In raw mode the buffer starts with the child's opening tag, and NS later cuts the
            // inner content out of it.
            propBuffer.aj("<").aj(pLocalTag).aj(BuildAttributes()).aj(pHasAttrs ? "/>" : ">");
          }
        }
        depth++;
        break;
    }
  }

  public override void NS(string pScheme, string pTag, string pLocalTag, bool pHasAttrs)
  {
    if (depth > 0 && state != 4)
    {
      depth--;
      return;
    }

    switch (state)
    {
      case 1: //multistatus
        state = 0;
        break;

      case 2: //response
        state = 1;
        if (!owner.U)
        {
          // Raw mode reports each response as its href text plus the markup captured since the
          // response began.
          owner.R(href.Y(), responseXml.s());
        }
        href = null;
        responseXml = null;
        break;

      case 3: //propstat
        state = 2;
        if (owner.U)
        {
          owner.r(href.Y(), displayName.Y(), contentLanguage.Y(),
            (contentLength.h() == 0 ? 0 : euT.Jw(contentLength.Y())),
            contentType.Y(), lastModified.Y(), isCollection);
        }
        else
        {
          try
          {
            string statusCode = vf(status.Y());
            string statusDesc = vI(status.Y());
            // For "HTTP/1.1 404 Not Found" with responsedescription "gone", vf gives "404" and vI
            // "Not Found", so "Not Found: gone" is stored; a 200 status never gets the
            // description.
            if (!statusCode.Equals("200") && responseDescription.h() > 0)
            {
              statusDesc = statusDesc + ": " + responseDescription.Y();
            }

            if (firstPropIndex > -1 && status.h() > 0)
            {
              for (int k = firstPropIndex; k < owner.SV(); k++)
              {
                owner.u(k).WI(statusDesc);
              }
            }
          }
          catch (euS)
          {
          }
        }
        // Fields are renewed so values from one propstat never carry into the next.
        displayName = new eaT();
        contentLanguage = new eaT();
        contentLength = new eaT();
        contentType = new eaT();
        lastModified = new eaT();
        isCollection = false;
        if (owner.wyk.s()>0 && owner.U)
          owner.b();

        firstPropIndex = -1;
        status = new eaT();
        break;

      case 4: //inside a <prop> element
        // At depth 0 the closing tag is </prop> itself, so control returns to propstat.
        if (depth == 0)
          state = 3;
        else
        {
          depth--;

          // Depth back at 0 means a direct child of prop has just closed, so its collected value
          // is stored.
          if (depth == 0)
          {
            string fqt = pScheme + pTag;
            try
            {
              if(owner.U){
                if (fqt.Equals("DAV:displayname"))
                  displayName = current;
                else if (fqt.Equals("DAV:getcontentlanguage"))
                  contentLanguage = current;
                else if (fqt.Equals("DAV:getcontentlength"))
                  contentLength = current;
                else if (fqt.Equals("DAV:getcontenttype"))
                  contentType = current;
                else if (fqt.Equals("DAV:getlastmodified"))
                  lastModified = current;
                else if (owner.wyk.n(pTag) >= 0)
                {
                  // Tags listed in owner.wyk become a new owner property with tag, scheme and
                  // text; Cb(pos + 1) first grows the list by one.
                  int pos = owner.SV();
                  owner.Cb(pos + 1);
                  MBJ p = owner.u(pos);
                  p.Wr(pTag);
                  p.Wa(pScheme);
                  p.WK(current == null ? "" : current.Y());
                }
              }
              else
              {
                int pos = owner.SV();
                owner.Cb(pos + 1);
                MBJ p = owner.u(pos);
                String attsb = "";
                for (int j = 0; j < lastAttributes.Count; j++)
                {
                    if (j > 0)
                    {
                        attsb += " ";
                    }
                    MIu att = (MIu)lastAttributes[j];
                    // Attributes are joined with single spaces, and the saved list is cleared so
                    // they apply to this property only.
                    attsb = attsb + att.k() + ":" + att.V() + "=\"" + att.q() + "\"";
                }
                lastAttributes.Clear();

                // The prefix is the text before the first colon, "D" from "D:getetag", or ""
                // without one; ResolvePrefix maps it through the owner's namespace list.
                string pfx = pLocalTag.IndexOf(":", System.StringComparison.Ordinal) >= 0 ? euT.Sy(pLocalTag, 0, pLocalTag.IndexOf(":", System.StringComparison.Ordinal)) : "";
                p.WG(attsb);
                p.Wr(pTag);
                p.Wa(ResolvePrefix(pfx));

                string s = propBuffer.Y();
                // The value lies between the first '>' and the last '<':
                // "<D:getetag>abc</D:getetag>" gives j1 = 11 and j2 = 14, so "abc"; an empty
                // element leaves the value unset.
                int j1 = s.IndexOf(">", System.StringComparison.Ordinal) + 1;
                int j2 = s.LastIndexOf("<", System.StringComparison.Ordinal);

                if (j1 > 0 && j2 > j1)
                {
                  p.WK(euT.Sy(s,j1,j2));
                }                
                propBuffer = null;
              }
            }
            catch (euS)
            {
            }
          }
          else if (depth == 1 && owner.U)
          {
            string fqt = pScheme + pTag;

            if (fqt.Equals("DAV:collection"))
              isCollection = true;
          }
        }
        break;
    }

  }

  public override void Dx(String pName, eaT pValue)
  {
    // The buffer is emptied first so the length test at the end shows whether any case produced
    // text.
    pValue.Y(0);
    if (pName.Equals("lt"))
    {
      pValue.aj("<");
    }
    else if (pName.Equals("gt"))
    {
      pValue.aj(">");
    }
    else if (pName.Equals("amp"))
    {
      pValue.aj("&");
    }
    else if (pName.Equals("apos"))
    {
      pValue.aj("'");
    }
    else if (pName.Equals("quot"))
    {
      pValue.aj("\"");
    }
    else if(pName.StartsWith("#", System.StringComparison.Ordinal))
    {
      try
      {
        char c;
        c = (char) Int32.Parse(euT.JC(pName,1));
        pValue.aj(c); 
      }
      catch (Exception)
      {
      }

    }

    // Unresolved entities are kept as their literal "&name;" text.
    if (pValue.h() == 0)
    {
      pValue.aj("&" + pName + ";");
    }

  }

  private string ResolvePrefix(string s)
  {
    for (int k = 0; k < owner.c().Count; k++)
    {
      MIr ast = (MIr)owner.c()[k];
      if (ast.X().Equals(s))
      {
        return ast.V();
      }
    }
    return "";
  }

  /// <summary>
  /// Returns the second token eaH reads from the status line, or "200" if reading throws.
  /// </summary>
  protected internal string vf(string pStatusLine)
  {
    eaH t = new eaH(pStatusLine);
    try
    {
      t.i(); // discard protocol version
      return t.i(); // return response in string format
    } catch (Exception)
    {
    }
    return "200";
  }

  protected internal string vI(string pStatusLine)
  {
    eaH t = new eaH(pStatusLine);
    try
    {
      t.i(); // discard protocol version
      string responseStr = t.i();

      // The description starts one character after the code: in "HTTP/1.1 207 Multi-Status" the
      // code is found at 9, end is 13, giving "Multi-Status"; with nothing after the code, or on
      // an exception, "OK" is returned.
      int end = pStatusLine.IndexOf(responseStr, System.StringComparison.Ordinal) + responseStr.Length + 1;
      if (end < pStatusLine.Length)
        return euT.JC(pStatusLine,end);

      return "OK";
    }
    catch (Exception)
    {
      return "OK";
    }
  }


  /// <summary>
  /// The owner's shared list gains an MIr only if no entry has this pNameSpace as V(); the local
  /// lists add pUri or overwrite its stored value.
  /// </summary>
  public override void Dv(string pUri, string pNameSpace)
  {
    /* do not add to namespace list if the namespace is already defined.  */
    eaa allns = owner.c();
    bool found = false;
    for(int k=0; k < allns.Count; k++)
    {
      if(((MIr)allns[k]).V().Equals(pNameSpace))
      {
        found = true;
      }
    }

    if(!found)
      owner.c().Add(new MIr(pNameSpace, pUri));

    int index = nsNames.IndexOf(pUri);
    if(index < 0)
    {
      nsNames.Add(pUri);
      nsValues.Add(pNameSpace);
    }
    else
    {
      nsValues.l(pNameSpace, index);
    }

  }

  /// <summary>
  /// Removes the same index from both lists to keep them aligned.
  /// </summary>
  public override void vG(string pUri)
  {
    int index = nsNames.IndexOf(pUri);
    if(index > -1)
    {
      nsNames.RemoveAt(index);
      nsValues.RemoveAt(index);
    }
  }

  public override void vr(string pData)
  {
    if (current != null) {
      current.aj(pData);
    }
  }

  public override void DH(string pName, string pValue)
  {
    if (current != null) {
      if (pName.Equals("CDATA")) {
        current.aj(pValue);
      }
    }
  }

}

/// <summary>
/// Every relay below does nothing when the creating object is not an Mgz.
/// </summary>
sealed class MSI : MNJ
{

  private int busyMode = 0;
  private int encodingType = 0;
  private eaa formVars = new eaa();
  private MyV mimeEncoder = null;
  private Mgz owner = null;

  public MSI(object eObj,object uObj):base (eObj,uObj)
  {
    if (eObj is Mgz)
    { owner = (Mgz) eObj;
    }
    mimeEncoder = new MyV(null,uObj);
    mimeEncoder.i(-1);
  }

  public override void WE(bool gc)
  {
    if (mimeEncoder!=null)  mimeEncoder.Dispose();
    base.WE(gc);
  }


  public void DG(string pName,string pValue)
  {
    formVars.Add(new MBy(pName, pValue));
  }

  public override void TB()
  {
    R(0);
  }

  public override void TC()
  {
    R(2);
  }

  public void h()
  {
    R(1);
  }

  public void s(string al)
  {
    WS(al);
    R(1);
  }

  /// <summary>
  /// Joins name=value pairs with '&amp;', each part passed through euT.m(3, ...); variables a=1 and
  /// b=2 give "a=1&amp;b=2" if that encoding leaves them unchanged.
  /// </summary>
  private string BuildQuery()
  {
    eaT buf = new eaT();
    for (int j = 0; j < i(); j++)
    {
      MBy pr = c(j);
      buf.aj(euT.m(3,pr.Y()));
      buf.aj('=');
      buf.aj(euT.m(3,pr.WC()));
      
      if (j < (i() - 1))
      {
        buf.aj('&');
      }
    }
    return buf.Y();
  }

  /// <summary>
  /// usePlatformURLEncoder reads as "false" and ignores writes; other keys go to the base.
  /// </summary>
  protected internal override string WB(euk pConfig)
  {
    if (pConfig.P("usePlatformURLEncoder"))
    {
      if (pConfig.h())
      {
        return "false";
      }
    }
    else
    {
      return base.WB(pConfig);
    }
    return "";
  }

  public override void Sv(string al)
  {
    WS(al);
    SL(1);
  }

  public override void SH(string al)
  {
    WS(al);
    SL(3);
  }

  public override void SG(string al)
  {
    WS(al);
    SL(2);
  }

  public override void Sx(string al)
  {
    WS(al);
    SL(6);
  }

  /// <summary>
  /// Mode 0 only calls Tp; other modes claim the busy flag under xtx, so a concurrent action fails
  /// with error 143, and the finally block frees the flag even on an exception.
  /// </summary>
  public void R(int pMode)
  {
    if (pMode == 0)  //wd_ready
    {
      Tp();
    }
    else
    {
      lock(xtx)
      {
        if (busyMode != 0) throw new euS(143, "Busy performing other action.");


        Ty();

        busyMode=pMode;
      }

      try
      {

        // Delete clears the variables and resets encoding to URL-encoded, then returns early; the
        // finally block still runs.
        if (pMode == 2) //wd_delete
        {
          formVars.Clear();
          mimeEncoder.Lj(5); //mpiNone

          SL(4);
          l(0); //wd_urlencoded
          Wp(60);
          return;
        }

        switch (encodingType)
        {
          case 0: //wd_urlencoded
            gp(euT.JL(BuildQuery()));
            SL(2);
            break;

          // Each variable gets a Content-Disposition header naming its field, and the content type
          // carries the encoder's boundary.
          case 1: //wd_multipart
            mimeEncoder.Lj(5); //mpiNone
            eaa parts = mimeEncoder.Fr();
            for (int j = 0; j < i(); j++)
            {
              MBy var = c(j);
              var.en(euT.JL(var.WC()));
              var.o(0);
              var.s("Content-Disposition: form-data; name=\"" + var.Y() + "\"\r\n");
              parts.Add(var);
            }

            mimeEncoder.Lj(4); //mpiFormVar
            go("multipart/form-data; boundary=\"" + mimeEncoder.FF() + "\"");
            gp(mimeEncoder.FO());
            SL(2);
            break;

          // The query is appended to the URL after "?" instead of being sent as a body.
          case 2: //wd_inurl
            WS(TD() + "?" + BuildQuery());
            SL(1);
            break;
        default:
	        break;
        }

      }
      finally
      {
        lock(xtx)
        {
          busyMode = 0;
        }
      }
    }
  }

  /// <summary>
  /// Types other than 0, 1 and 2 are stored without changing the content type.
  /// </summary>
  public void l(int pEncType)
  {
    encodingType = pEncType;
    switch (encodingType)
    {
      case 0: //ecUrlEncoded
        go("application/x-www-form-urlencoded");
        break;
      case 1: //ecMultipart
        go("multipart/form-data");
        break;
      case 2: //ecPlain
        go("");
        break;
    }
  }

  public int Y()
  {
    return encodingType;
  }

  public MBy c(int pFormVarIndex)
  {
    b(pFormVarIndex);
    return (MBy)formVars[pFormVarIndex];
  }

  /// <summary>
  /// Throws error 202 for an index outside the list and fills a null slot with an empty MBy, so c
  /// never returns null.
  /// </summary>
  internal void b(int pFormVarIndex)
  {
    if (pFormVarIndex < 0 || pFormVarIndex >= (formVars.Count))
    {
      throw new euS(202, "Invalid FormVarIndex.");
    }
    if (formVars[pFormVarIndex] == null)
    {
      formVars.l(new MBy(), pFormVarIndex);
    }
  }

  public eaa g()
  {
    return formVars;
  }

  public int i()
  {
    return formVars.Count;
  }

  public override void QB(int pStatusCode,string pDescription)
  {
    if (owner!=null)
    {
      owner.FireConnected(pStatusCode,pDescription);
    }
  }

  public override void NN(string pEvent,int pStatusCode,string pDescription,string pDetail)
  {
    if (owner!=null)
    {
      owner.FireConnectionStatus(pEvent,pStatusCode,pDescription);
    }
  }

  public override void QE(string pLocation,bool[] pCancel)
  {
    if (owner!=null) owner.FireRedirect(pLocation,pCancel);
  }

  public override void QQ(int pStatusCode,string pDescription)
  {
    base.QQ(pStatusCode,pDescription);
    if (owner!=null)
    {
      owner.FireDisconnected(pStatusCode,pDescription);
    }
  }

  /// <summary>
  /// Header and cookie events are passed on only while xtt is null.
  /// </summary>
  public override void Qp(string pField,string pValue)
  {
    if ((owner!=null) && (xtt==null)) owner.FireHeader(pField,pValue);
  }

  public override void jM(string pName,string pValue,string pExpires,string pDomain,string pPath,bool pSecure)
  {
    if ((owner!=null) && (xtt==null)) owner.FireSetCookie(pName,pValue,pExpires,pDomain,pPath,pSecure);
  }

  public override void WT(int pDirection)
  {
    if (owner!=null) owner.FireStartTransfer(pDirection);
  }

  public override void BT(int pDirection, long pBytesTransferred,byte[] pText)
  {
    if (owner!=null) owner.FireTransfer(pDirection, pBytesTransferred, vnm[pDirection].X(pBytesTransferred), pText);
  }

  public override void WW(int pDirection)
  {
    if (owner!=null) owner.FireEndTransfer(pDirection);
  }

  public override void FireError(int ErrorCode, string Description)
  {
    if (owner!=null) owner.FireError(ErrorCode, Description);
  }

  public override void BS(int pLogLevel, string pMessage, string pLogType)
  {
    if (owner!=null)
    {
      owner.FireLog(pLogLevel,pMessage,pLogType);
    }
  }

  public override void BW(string pMessage, int pStatusCode, string pDescription)
  {
    if (owner!=null) owner.FireStatus(pMessage, pStatusCode,pDescription);
  }

}

}
