/*
 * Public exception type for the DraviNix components; it carries an integer error code and stores
 * the control name in Source. Constructors that take an EngineException copy its code and message.
 * The inner exception becomes the first non-EngineException in its chain. The code is written to
 * and read back from serialization data.
 */
using System;
using SysIO = System.IO;
using SysSec = System.Security;
using SysRun = System.Runtime;
using SysResC = System.Resources;
using SysRunInSvc = System.Runtime.InteropServices;
using SysRunCom = System.Runtime.CompilerServices;
using SysRunSer = System.Runtime.Serialization;
using SysCol = System.Collections;
using SysColGen = System.Collections.Generic;
using SysDiag = System.Diagnostics;
using SysGlo = System.Globalization;
using SysRes = System.Resources;
using SysTxt = System.Text;
using SysRef = System.Reflection;
using System.Security.Permissions;

using Records;

namespace nsoftware.DraviNix
{
  [System.Serializable]
  public class DraviNixException : System.SystemException
  {
    /// <summary>
    /// -1 means no code was given.
    /// </summary>
    private int code = -1;

    protected DraviNixException(SysRunSer.SerializationInfo si, SysRunSer.StreamingContext sc) : base(si, sc)
    {
      code = (int)si.GetValue("code", typeof(int));
    }

    [SysSec.SecurityCritical]
    public override void GetObjectData(SysRunSer.SerializationInfo info, SysRunSer.StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("code", code);
    }

    private static Exception GetOriginalException(Exception e)
    {
      // Walks InnerException past every EngineException layer. An EngineException wrapping an
      // IOException yields the IOException, and one with no inner exception yields null.
      for (; (e != null) && (e is EngineException); e = e.InnerException);
      return e;
    }

    public DraviNixException() { }

    public DraviNixException(string msg) : this(msg, null, "") { }

    public DraviNixException(string msg, string ctl) : this(msg, null, ctl) { }

    public DraviNixException(int code, string msg) : this(msg, null, "")
    {
      this.code = code;
    }

    public DraviNixException(int code, string msg, string ctl) : this(msg, null, ctl)
    {
      this.code = code;
    }

    internal DraviNixException(EngineException e) : this(e.GetMessage(), e, "") { }

    internal DraviNixException(EngineException e, string ctl) : this(e.GetMessage(), e, ctl) { }

    public DraviNixException(string msg, Exception e) : this(msg, e, "") { }

    /// <summary>
    /// code is set here only from an EngineException. The int-code constructors pass null and set
    /// code afterwards.
    /// </summary>
    public DraviNixException(string msg, Exception e, string ctl) : base(msg, GetOriginalException(e))
    {
      if ((e != null) && (e is EngineException))
      {
        this.code = ((EngineException)e).GetCode();
      }

      // ctl is stored as Source; constructors without a control name pass an empty string.
      this.Source = ctl;
    }

    public int Code
    {
        get
        {
            return code;
        }
    }
  }
}
