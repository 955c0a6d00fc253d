using System;
using System.Linq;

namespace norviNor
{
	/* The Vsj class provides an HTTP Post data communication channel. */
	internal sealed class Vsj : Xzs
	{
		protected internal VXy vsc;
		/* Private fields */
        private Vay owner;
        private int busyAction = 0;
		private VOe fileVars = new VOe();
		private VOe formVars = new VOe();
		
		public Vsj(Object ao, Object ap) : base(ao, ap)
		{
		    if (ao is Vay) {
                this.owner = (Vay) ao;
            }
            vsc = new VXy(null, ap);
			vsc.bT(false);
			vsc.s(-1);
		}
		
		public override void Jz(bool disposing)
		{
			if (vsc != null) vsc.Dispose();
			base.Jz(disposing);
		}
		protected internal override string TV(VOd setting)
		{
			if (setting.m("DontFoldHeaders")) {
				return vsc.TV(setting);
			}
			else if (setting.m("FoldHeaders")) {
				// The value read is the inverse of the builder's own flag, since this setting is
				// named the other way round.
				if (setting.Q()) return (!vsc.w()).ToString() ?? "";
				vsc.x(!setting.d());
			}
			else if (setting.m("FileVarContentTransferEncoding")) {
				int index = setting.j();
				if (setting.Q()) {
					return this.b(index).d();
				}
				this.b(index).l(setting.F());
			}
			else if (setting.m("HTTPMethod")) {
 				// With no method set, "POST" is reported.
 				if (setting.Q()) return this.Td().Length == 0?"POST":this.Td();
 				EP(setting.F());
 			}
			else {
				return base.TV(setting);
			}
			return "";
		}	

		/* Add a file variable to the fileVars collection and assign its name and value */

		public void g(string name, string fileName)
		{
			fileVars.Add(new XyO(name, fileName, (Vhl)null, (byte[])null));
		}

		/* Add a form variable to the formVars collection and assign its name and value */

		public void i(string name, string value)
		{
			formVars.Add(new Xye(name, value));
		}

		public override void IL()
		{
			Perform(0);
		}

		public override void IT()
		{
			Perform(2);
		}

		/* Posts the form and file variables. */
		public void pT()
		{
			Perform(1);
		}

		/* Posts the form and file variables to the specified URL. */
		public void l(string url)
		{
			this.Tu(url);
			Perform(1);
		}

        /* Form parameter at the specified index in FormVars. */
        public Xye U(int index)
        {
            Y(index);
            return (Xye)formVars[index];
        }
        /* Checks the index into the FormVars collection. */
        internal void Y(int index)
        {
            if (index < 0 || !(index < formVars.Count))
            {
                throw new VOw(202, "Invalid FormVarIndex.");
            }
            if (formVars[index] == null)
            {
                formVars.U(new Xye(), index);
            }
        }
        /* Specifies the form parameters being submitted with the request. */
        public VOe pu()
        {
            return formVars;
        }
        /* Specifies the number of form parameters being submitted with the request. */
        public int pp()
        {
            return formVars.Count;
        }
        /* Sets the number of form parameters being submitted with the request. */
        public void F(int count)
        {
            if (count < 0)
            {
                throw new VOw(202, "Invalid FormVarCount.");
            }
            formVars.c(count);
        }

        /* Returns the file at the specified index in FileVars. */
        public XyO b(int index)
        {
            this.s(index);
            return (XyO)fileVars[index];
        }
        /* Checks the index into the FileVars collection. */
        internal void s(int index)
        {
            if (index < 0 || !(index < fileVars.Count))
            {
                throw new VOw(202, "Invalid FileVarIndex.");
            }
            if (fileVars[index] == null)
            {
                fileVars.U(new XyO(), index);
            }
        }
        /* Specifies the files being sent with the request. */
        public VOe pX()
        {
            return fileVars;
        }
        /* Specifies the number of files being sent with the request. */
        public int pS()
        {
            return fileVars.Count;
        }

		/* Specifies the number of files being sent with the request. */
		private void SetFileVarCount(int count)
		{
			if (count < 0) {
                throw new VOw(202, "Invalid FileVarCount.");
			}
			// The collection is grown with new entries; a smaller count drops the entries past it.
			if (count > fileVars.Count) {
				for (int i = fileVars.Count; i < count; i++) {
					fileVars.Add(new XyO());
				}
			}
			else {
				fileVars.c(count);
			}
		}

		public override void up(string url)
		{
			this.Tu(url);
			base.uL(1);
		}
		public override void uX(string url)
		{
			this.Tu(url);
			base.uL(3);
		}

		public override void uS(string url)
		{
			this.Tu(url);
			base.uL(2);
		}
		public override void uu(string url)
		{
			this.Tu(url);
			base.uL(6);
		}
	
		/* Executes the specified action. */
		private void Perform(int action)
		{
			if (action == 0) {
				IC();
				return ;
			}
			lock (wkh) {
				if (busyAction != 0) throw new VOw(532, "Busy performing current action.");
				Io();
				busyAction = action;
			}
            VOO tempFile = null;
			try {
				switch (action) {
					case 2:
						// Action 2 resets state: both form and file counts go to zero before the
						// base reset.
						F(0);
						SetFileVarCount(0);
						base.uL(4);
						break;
					case 1:
						vsc.be(5);
						int formCount = pp();
						int fileCount = pS();
						VOe parts = vsc.Af();
						for (int i = 0; i < formCount; i++) {
							Xye formVar = U(i);
							formVar.hS(VOf.Uc(formVar.Q(), ue()));
							// Where this check passes, the part's content type is cleared.
							if (formVar.E()) {
								formVar.Tz("");
							}
							formVar.x(0);
							formVar.hP("");
							parts.Add(formVar);
						}
						for (int i = 0; i < fileCount; i++) {
							XyO fileVar = this.b(i);
							// A file part with no content type is sent as
							// application/octet-stream.
							if (fileVar.h().Length == 0) {
								fileVar.TL("application/octet-stream");
							}
							// With no transfer encoding given, the part is set to mode 4 with an
							// empty header value; otherwise the given encoding goes into the part
							// header.
							if (fileVar.d().Length == 0) {
								fileVar.x(4);
								fileVar.hP("");
							}
							else {
								fileVar.hP(fileVar.d());
							}
							parts.Add(fileVar);
						}
						// The multipart body is built only when there is at least one form or file
						// variable; otherwise the request is sent without a body.
						if (formCount + fileCount > 0) {
                            // The body is written to a temporary file first and then sent from
                            // that file; the file is deleted in finally whether or not the send
                            // succeeds.
                            tempFile = VOO.U("ipw", "tmp");
							vsc.v(VOf.hz(tempFile.P()));
							vsc.be(3);
							this.Tr("multipart/form-data; boundary=\"" + vsc.AA() + "\"");
							E(tempFile.P());
						}
						base.uL(2);
						break;
				}
			} finally {
                if (tempFile != null) {
                    try
                    {
                        tempFile.Y();
                    }
                    catch (System.Exception) {
                        // A failed delete is reported through DB instead of being thrown, so it
                        // does not hide the result of the post.
                        DB(new VOw(304, "Could not delete temporary file \"" + tempFile.m() + "\"."));
                    }
                }
				lock (wkh) {
					try {
						if (wkf != null) {
							// When wkf reports 201, P(false, false) is called and any VOw it
							// throws is ignored, so cleanup goes on.
							if (wkf.P() == 201) {
								try {
									this.P(false, false);
								}
								catch (VOw) {
								}
							}
							((VOn)this).x();
						}
					} finally {
						// The busy flag and Iq run in an inner finally, so they run even if the
						// cleanup above throws.
						busyAction = 0;
						Iq();
					}
				}
			}
		}

		/* Fires when a connection to the server has completed (or failed). */
		public override void WS(int code, string description)
		{
			if (owner != null) {
				owner.FireConnected(code, description);
			}
		}
		/* Fires to report on the connection with the firewall. */
		public override void Vq(string connectionEvent, int code, string description, string extra)
		{
			if (owner != null) {
				owner.FireConnectionStatus(connectionEvent, code, description);
			}
		}
		/* Fires when a redirect is received. */
		public override void Wq(string location, bool[] accept)
		{
			if (owner != null) owner.FireRedirect(location, accept);;
		}
		/* Fires when a connection is closed. */
		public override void Wy(int code, string description)
		{
			base.Wy(code, description);
			if (owner != null) {
				owner.FireDisconnected(code, description);
			}
		}
		/* Fires in case of an error. */
		public override void WD(int code, string description)
		{
			if (owner != null) owner.FireError(code, description);
		}
		/* Fires once for each header we receive from the destination. */
		public override void WK(string field, string value)
		{
			if (owner != null && wkf == null) owner.FireHeader(field, value);
		}
		/* Fires when the server sends a cookie header. */
		public override void q(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (owner != null && wkf == null) owner.FireSetCookie(name, value, expires, domain, path, secure);
		}
		/* Fires a single time just before a message body is sent or received. */
		public override void Ta(int direction)
		{
			if (owner != null) {
				// Direction 0 is the upload; its start, progress and end are reported as upload
				// progress percentages of 0, the computed value and 100.
				if (direction == 0) owner.FireUploadProgress(0); else owner.FireStartTransfer(direction);
			}
		}

		/* Fires repeatedly as a message body is sent or received. */
		public override void MG(int direction, long bytesTransferred, byte[] text)
		{
			if (owner != null) {
				int percentDone = ((Vuh)this).y[direction].v(bytesTransferred);
				if (direction == 0) owner.FireUploadProgress(percentDone); else owner.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
        }

		/* Fires when a message body has been completely sent or received. */
		public override void Tf(int direction)
		{
			if (owner != null) {
				if (direction == 0) owner.FireUploadProgress(100); else owner.FireEndTransfer(direction);
			}
		}
		/* Displays the connection-level messages. */
		public override void Mn(int level, string message, string logType)
		{
			if (owner != null) {
				owner.FireLog(level, message, logType);
			}
		}
		/* Reports the status of the connection. */
		public override void MW(string httpVersion, int statusCode, string description)
		{
			if (owner != null) owner.FireStatus(httpVersion, statusCode, description);
		}
	}
}
