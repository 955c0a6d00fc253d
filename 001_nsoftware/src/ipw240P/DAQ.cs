/*
 * Builds and sends a multipart request on top of the base class SP, keeping form variables and
 * file variables in two lists until a submit runs. On submit (action 1) the variables are prepared
 * as parts of the helper B. When there is at least one part, B is pointed at a temporary file and
 * the content type is set with B's boundary before base action 2 runs. A few setting names are
 * handled here before the rest go to the base. Base callbacks are forwarded to an optional dBB
 * owner. currentAction, checked under a lock on bgm, lets only one submit or reset run at a time.
 */
using System;
using System.Windows.Forms;

namespace ipw240P
{
    internal sealed class daQ : SP 
    {
        protected internal ze B;
        /// <summary>
        /// Stays null unless the parent passed to the constructor is a dBB; every event forwarder
        /// checks for null, so events are then dropped.
        /// </summary>
        private dBB owner;
        /// <summary>
        /// Zero means idle; DoAction sets it to 1 or 2 while it runs and resets it in a finally
        /// block.
        /// </summary>
        private int currentAction = 0;
        private dSJ fileVars = new dSJ();
        private dSJ formVars = new dSJ();
        
        public daQ(object parent, object runtime) : base(parent, runtime)
        {
            if (parent is dBB) {
              owner = (dBB)parent;
            }
            B = new ze(null, runtime);
            B.EB(false);
            B.pW(-1);
            
        }

        public override void S(bool disposing)
        {
            if (B != null) 
              B.Dispose();
            base.S(disposing);
        }

        /// <summary>
        /// Checks a few setting names first; any other name falls through to the base
        /// implementation via BaseConfig.
        /// </summary>
        protected internal async override System.Threading.Tasks.Task<string> H(dxV setting)
        {
            if (setting.u("DontFoldHeaders"))
                return await B.H(setting);
            // FoldHeaders is stored inverted in B: setting it to true calls B.pQ(false), and
            // reading it returns the negation of B.py().
            if (setting.u("FoldHeaders"))
            {
                if (setting.Dj())
                    return (!B.py()).ToString() ?? "";
                B.pQ(!setting.DB());
                return "";
            } 
            if (setting.u("FileVarContentTransferEncoding")) 
            {
                // EB validates the index, so a value outside 0 to count-1 throws error 202 before
                // the encoding is read or written.
                int index = setting.QZ();
                if (setting.Dj())
                    return EB(index).Y();
                EB(index).l(setting.DN()); 
                return "";
            } 
            if (setting.u("HTTPMethod"))
            {
                // An empty stored method reads back as "POST".
                if (setting.Dj())
                    return EK().Length == 0 ? "POST" : EK();
                Ye(setting.DN());
                return "";
            }
            return await BaseConfig(setting);
        }
        
        /// <summary>
        /// Appends without checking the name, so adding the same name twice gives two entries.
        /// </summary>
        public async System.Threading.Tasks.Task MO(string name, string value)
        {
            this.fileVars.Add(new xx(name, value, (dSy)null, (byte[])null));
        }
        
        public async System.Threading.Tasks.Task Mx(string name, string value)
        {
            this.formVars.Add(new xI(name, value));
        }
        
        /// <summary>
        /// Action 0 calls jB directly and skips the busy check in DoAction.
        /// </summary>
        public async override System.Threading.Tasks.Task Mf()
        {
          await DoAction(0);
        }
        
        public async override System.Threading.Tasks.Task Nj()
        {
          await DoAction(2);
        }

        public async System.Threading.Tasks.Task h()
        {
            await DoAction(1);
        }
        
        /// <summary>
        /// Sets the URL first, so the submit that follows uses it.
        /// </summary>
        public async System.Threading.Tasks.Task EM(string url)
        {
            yE(url);
            
            await DoAction(1);
        }

        public xI EN(int index) {
          Ey(index);
          return (xI)(formVars[index]);
        }
        
        /// <summary>
        /// Index must lie in 0 to count-1. With three variables, index 3 throws 202. A null slot is
        /// replaced by a new empty xI, so EN never returns null.
        /// </summary>
        internal void Ey(int index) {
          if ((index < 0) || (index >= formVars.Count)) 
            throw new dxQ(202, "Invalid FormVarIndex.");
          if (formVars[index] == null) 
            formVars.t(new xI(), index);
        }
        
        public dSJ t() {
          return formVars;
        }
        
        public int Y() {
          return formVars.Count;
        }
        
        public xx EB(int index) {
          Ep(index);
          return (xx)(fileVars[index]);
        }
        
        /// <summary>
        /// Same check as Ey but for the file list, with its own message.
        /// </summary>
        internal void Ep(int index) {
          if ((index < 0) || (index >= fileVars.Count)) 
            throw new dxQ(202, "Invalid FileVarIndex.");
          if (fileVars[index] == null) 
            fileVars.t(new xx(), index);
        }
        
        public dSJ g() {
          return fileVars;
        }
        
        public int i() {
          return fileVars.Count;
        }
        
        /// <summary>
        /// These call the base action directly, so they skip the busy guard and the form and file
        /// handling in DoAction.
        /// </summary>
        public async override System.Threading.Tasks.Task BD(string url)
        {
          yE(url);
          await BaseAction(1);
        }
        
        public async override System.Threading.Tasks.Task BC(string url)
        {
          yE(url);
          await BaseAction(3);
        }
        
        public async override System.Threading.Tasks.Task BT(string url)
        {
          yE(url);
          await BaseAction(2);
        }
        
        public async override System.Threading.Tasks.Task BQ(string url)
        {
          yE(url);
          await BaseAction(6);
        }
        
        private async System.Threading.Tasks.Task DoAction(int action)
        {
          if (action == 0)
          {
            await jB();
            return;
          }

          // The check and the set happen under one lock, so two concurrent calls cannot both pass;
          // the second throws 532.
          lock (bgm)
          {
            if (currentAction != 0) throw new dxQ(532, "Busy performing current action.");
            Ma();
            currentAction = action;
          }
          
          dxL tempFile = null;
          Exception error = null;
          try
          {
            switch (action)
            {
              case 1:
                await B.EE(5);
                // Counts are taken once, before the loops, and EN and EB also replace null slots
                // with empty objects.
                int formCount = Y();
                int fileCount = i();
                dSJ parts = B.pL();
                for (int m = 0; m < formCount; ++m)
                {
                  xI formVar = EN(m);
                  formVar.SL(dxa.sg(formVar.s(), H()));
                  if (formVar.R()) 
                    formVar.yZ("");
                  formVar.i(0);
                  formVar.b("");
                  parts.Add(formVar);
                }
                
                for (int n = 0; n < fileCount; ++n)
                {
                  xx fileVar = EB(n);
                  // A file variable with no content type is sent as application/octet-stream.
                  if (fileVar.i().Length == 0) 
                    fileVar.yK("application/octet-stream");
                  // An empty Y() sets i(4) and clears b; otherwise b takes the value of Y().
                  if (fileVar.Y().Length == 0) 
                  {
                    fileVar.i(4);
                    fileVar.b("");
                  }
                  else 
                    fileVar.b(fileVar.Y());
                  parts.Add(fileVar);
                }
                
                // With no form or file variables, no temporary file is made and base action 2 runs
                // with the existing request settings.
                if ((formCount + fileCount) > 0)
                {
                  tempFile = dxL.e("ipw", "tmp");
                  B.pf(dxa.so(tempFile.i()));
                  await B.EE(3);

                  string contentType = yj();
                  // A non-empty yj() is kept and only gets the boundary added, for example
                  // multipart/mixed becomes multipart/mixed; boundary="..." with B's boundary.
                  if (contentType.Length > 0)
                    NK(contentType + "; boundary=\"" + B.pv() + "\"");
                  else
                    NK("multipart/form-data; boundary=\"" + B.pv() + "\"");
                    
                  t(tempFile.i());
                }

                await BaseAction(2);
                break;
              // A reset empties both variable lists before base action 4 runs.
              case 2:
                formVars.Clear();
                fileVars.Clear();
                await BaseAction(4);
                jf(60);
                break;
            }
          }
          catch (Exception ex) 
          {
            // The error is held rather than thrown, so the temporary file is still deleted and
            // currentAction is still reset before it surfaces.
            error = ex;
          }
          
          if (tempFile != null)
          {
            try {
              tempFile.c();  // get rid of temp file.
            }
            catch (Exception)
            {
              // A failed delete is reported through G instead of thrown, so it does not replace an
              // error held from the action.
              G(new dxQ(304, "Could not delete temporary file \"" + tempFile.s() + "\"."));
            }
          }
          
          try
          {
            if (bgi != null)
            {
              // When bgi reports 201, b(false, false) is awaited and any dxQ it throws is ignored,
              // so l() still runs.
              if (bgi.b() == 201)
              {
                try {
                  await b(false, false);
                }
                catch (dxQ) {} 
              }

              l();
            }
          }
          finally { currentAction = 0; J(); }

          if (error != null)
          {
            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace of the held
            // exception.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
          }
        }
        
        public async override System.Threading.Tasks.Task G(int code, string description)
        {
            if (owner != null)
              owner.FireConnected(code, description);
        }

        public override void W(string connectionEvent, int code, string description, string extra)
        {
            if (owner != null) {
              owner.FireConnectionStatus(connectionEvent, code, description);
            }
        }
        
        public override void L(string location, bool[] accept)
        {
          if (owner != null)
            owner.FireRedirect(location, accept);
        }
        
        public async override System.Threading.Tasks.Task a(int code, string description)
        {
           // The base handler runs before the owner hears of the disconnect.
           await BaseDisconnected(code, description);
           if (owner != null)
             owner.FireDisconnected(code, description);
        }

        public override void FireError(int code, string description)
        {
          if (owner != null)
            owner.FireError(code, description);
        }

        public override void K(string field, string value)
        {
          // Header and cookie events reach the owner only while bgi is null.
          if ((owner != null) && (bgi == null))
            owner.FireHeader(field, value);
        }

        public override void M(string name, string value, string expires, string domain, string path, bool secure)
        {
          if ((owner != null) && (bgi == null))
            owner.FireSetCookie(name, value, expires, domain, path, secure);
        }

        public override void NZ(int direction)
        {
          if (owner != null) {
            // Direction 0 is reported as upload progress starting at 0 rather than as a
            // start-of-transfer event.
            if (direction == 0)
              owner.FireUploadProgress(0);
            else
              owner.FireStartTransfer(direction);
          }
        }
          
        public async override System.Threading.Tasks.Task G(int direction, long bytesTransferred, byte[] text) 
        {
          if (owner != null) {
            // The percentage comes from the per-direction tracker in gyl, indexed by direction.
            int percentDone = gyl[direction].J(bytesTransferred);
            if (direction == 0) 
              owner.FireUploadProgress(percentDone);
            else
              owner.FireTransfer(direction, bytesTransferred, percentDone, text);
          }
        }
        
        public override void yU(int direction)
        {
          if (owner != null) {
            // Direction 0 ends as upload progress 100 instead of an end-of-transfer event.
            if (direction == 0)
              owner.FireUploadProgress(100);     
            else
              owner.FireEndTransfer(direction);
          }
        }
        
        public override void O(int logLevel, string message, string logType)
        {
            if (owner != null) {
              owner.FireLog(logLevel, message, logType);
            }
        }
        
        public override void r(string httpVersion, int statusCode, string description)
        {
          if (owner != null)
            owner.FireStatus(httpVersion, statusCode, description);
        }
        
        /// <summary>
        /// These wrappers let other methods reach the base H, BH and a, which this class overrides
        /// or hides.
        /// </summary>
        private System.Threading.Tasks.Task<string> BaseConfig(dxV setting) 
        { 
          return base.H(setting); 
        } 
        private System.Threading.Tasks.Task BaseAction(int action) 
        { 
          return base.BH(action); 
        } 
        private System.Threading.Tasks.Task BaseDisconnected(int code, string description) 
        { 
          return base.a(code, description); 
        } 
    }
}
