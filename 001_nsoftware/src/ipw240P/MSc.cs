/*
 * Sends form and file variables as one multipart body through the MNJ base and relays its
 * callbacks to an MLJ owner. Run is the entry point: under a busy flag it either clears the
 * variables or builds MIME parts with encoder t, writes the encoded body to a temporary file and
 * hands its path to the base. Afterwards it deletes the file, tidies the connection and frees the
 * flag. WB handles header folding, per-file transfer encoding and the HTTP method before deferring
 * to the base. Upload direction reports through FireUploadProgress, others through transfer
 * events.
 */
namespace ipw240P {
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;


using System.Diagnostics.CodeAnalysis;

sealed class MSc : MNJ
{

  private int busyMode = 0;
  /// <summary>
  /// Encoder that assembles the parts; WE disposes it with this object.
  /// </summary>
  protected internal MyV t = null;
  private eaa fileVars = new eaa();
  private eaa formVars = new eaa();
  private MLJ owner;


  public MSc(object hObj, object nObj):base(hObj, nObj)
  {
    if (hObj is MLJ)
    { owner = (MLJ)hObj;
    }
    t = new MyV(null,nObj);
    t.LU(false);
    t.i(-1); //any line length
  }

  public override void WE(bool gc)
  {
    if (t!=null) t.Dispose();
    base.WE(gc);
  }


  protected internal override string WB(euk pConfig)
  {
    if (pConfig.P("DontFoldHeaders"))
    {
      return t.WB(pConfig);
    }
    if (pConfig.P("FoldHeaders"))
    {
      if (pConfig.h())
      {
        return (t.q()==false).ToString();
      }
      t.R(!pConfig.J());
      return "";
    }

    // Reads or writes the transfer encoding of the file variable at the given index; vK throws
    // error 202 for a bad index.
    if (pConfig.P("FileVarContentTransferEncoding"))
    {
      int i = pConfig.b();
      if (pConfig.h())
      {
        return vK(i).l();
      }
      else
      {
        vK(i).V(pConfig.R());
        return "";
      }
    }



  if (pConfig.P("HTTPMethod"))
    {
      if (pConfig.h())
      {
        // With no method set, the reported method is "POST".
        return JO().Length == 0 ? "POST" : JO();
      }
      It(pConfig.R());
      return "";
    }

    return base.WB(pConfig);
  }

  public void V(string pName, string pValue)
  {
    fileVars.Add(new MBo(pName, pValue, null, null));
  }

  public void X(string pName, string pValue)
  {
    formVars.Add(new MBy(pName, pValue));
  }

  public override void TB()
  {
    Run(0);
  }

  public override void TC()
  {
    Run(2);
  }

  public void b()
  {
    Run(1);
  }

  public void va(string al)
  {
    WS(al);
    Run(1);
  }


  public MBy vf(int pFormVarIndex)
  {
    vI(pFormVarIndex);
    return (MBy)formVars[pFormVarIndex];
  }

  internal void vI(int pFormVarIndex)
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

  public eaa X()
  {
    return formVars;
  }

  public int h()
  {
    return formVars.Count;
  }

  public MBo vK(int pFileVarIndex)
  {
    vL(pFileVarIndex);
    return (MBo)fileVars[pFileVarIndex];
  }

  internal void vL(int pFileVarIndex)
  {
    if (pFileVarIndex < 0 || pFileVarIndex >= (fileVars.Count))
    {
      throw new euS(202, "Invalid FileVarIndex.");
    }
    if (fileVars[pFileVarIndex] == null)
    {
      fileVars.l(new MBo(), pFileVarIndex);
    }
  }

  public eaa m()
  {
    return fileVars;
  }

  public int R()
  {
    return fileVars.Count;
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

  private void Run(int pMode)
  {
    if (pMode == 0) //wd_ready
    {
      Tp();
    }
    else
    {
      lock (xtx)
      {
        // A second action while one is running fails with error 532.
        if (busyMode != 0)
                  throw new euS(532, "Busy performing current action.");

        Ty();
        busyMode = pMode;
      }

	  eaV tempFile = null;
	  try
      {
        switch (pMode)
        {
          case 2: // wd_delete
            formVars.Clear();
            fileVars.Clear();
            SL(4);
            Wp(60);
            break;


          case 1: // wd_put
            t.Lj(5);
            int formVarCount = h();
            int fileVarCount = R();
            eaa parts = t.Fr();
            for (int i = 0; i < formVarCount; i++)
            {
              MBy var = vf(i);
              var.en(euT.Ja(var.WC(), SW()));
              if (var.WT())
              {
                var.u(""); //nil
              }

              var.o(0);
              var.R("");
              parts.Add(var);
            }


            for (int j = 0; j < fileVarCount; j++)
            {
              MBo var = vK(j);
              // File parts default to application/octet-stream; with no transfer encoding they use
              // o(4), otherwise that encoding is passed to R.
              if (var.m().Length == 0)
              {
                var.WL("application/octet-stream");
              }
              if (var.l().Length == 0)
              { //mposAutomatic
                var.o(4); //mpNone
                var.R("");
              }
              else
              { //mposSpecific
                var.R(var.l());
              }
              parts.Add(var);
            }

            // With no variables no body is built, but SL(2) still runs.
            if (formVarCount + fileVarCount > 0)
            {

              tempFile = eaV.OL("ipw", "tmp");
              t.LW(euT.JL(tempFile.V()));

              t.Lj(3);

              // A content type from JJ() gets the boundary appended; otherwise multipart/form-data
              // is used.
              string boundarynum = JJ();
              if (boundarynum.Length > 0)
                go(boundarynum + "; boundary=\"" + t.FF() + "\"");  // may add charset
              else
                go("multipart/form-data; boundary=\"" + t.FF() + "\"");
              X(tempFile.V());
            }

            SL(2);
            break;
        }

      }
      finally
      {
        // The temporary file is deleted whether or not the request succeeded; a failed delete is
        // passed to ra as error 304.
        if (tempFile != null)
        {
          try
          {
            tempFile.m();
          }
          catch (Exception)
          {
            ra(new euS(304, "Could not delete temporary file \"" + tempFile.w() + "\"."));
          }
        }
        lock (xtx)
        {
          try
          {
            // When xtt.b() is 201, q(false, false) is tried with errors ignored before gf(); the
            // inner finally clears the flag and calls TN even if these throw.
            if (xtt != null)
            {
              if (xtt.b() == 201 /*cstHTTP11*/)
              {
                try
                {
                  q(false, false);
                }
                catch (euS)
                {
                }
              }
              gf();
            }
          }
          finally
          {
            busyMode = 0;
            TN();
          }
        }

      }
    }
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

  public override void FireError(int ErrorCode, string Description)
  {
    if (owner!=null) owner.FireError(ErrorCode, Description);
  }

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
    if (owner!=null)
    {
      // Direction 0 reports its start, progress and end as upload progress 0, the tracked
      // percentage and 100.
      if (pDirection == 0) owner.FireUploadProgress(0);
      else owner.FireStartTransfer(pDirection);
    }
  }

  public override void BT(int pDirection, long pBytesTransferred,byte[] pText)
  {
    if (owner!=null)
    {
      int pc = vnm[pDirection].X(pBytesTransferred);
      if (pDirection == 0) owner.FireUploadProgress(pc);
      else owner.FireTransfer(pDirection, pBytesTransferred, pc, pText);
    }
  }

  public override void WW(int pDirection)
  {
    if (owner!=null)
    {
      if (pDirection == 0) owner.FireUploadProgress(100);
      else owner.FireEndTransfer(pDirection);
    }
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
