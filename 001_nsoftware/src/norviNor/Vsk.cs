using System;

namespace norviNor
{
	/* The Vsk class provides an HTTP data communication channel. */
	internal sealed class Vsk : Xzs
	{
		/* Private fields */
		private int busyAction = 0;
		private int encodingMode = 0;
		private VOe formVars = new VOe();
		private VXy multipart = null;
		private Vac owner = null;
		
		public Vsk(Object ao, Object ap) : base(ao, ap)
		{
			if (ao is Vac) {
                owner = (Vac)ao;
            }
			multipart = new VXy(null, ap);
			multipart.s(-1);
		}
		
		public override void Jz(bool disposing)
		{
			if (multipart != null) multipart.Dispose();
			base.Jz(disposing);
		}

		/* Add a form variable to the formVars collection and assign its name and value */

		public void g(string name, string value)
		{
			formVars.Add(new Xye(name, value));
		}

        public override void IL()
        {
            v(0);
        }

        public override void IT()
        {
            v(2);
        }

        /* Submits the form variables. */
        public void g()
        {
            v(1);
        }

        /* Submits the form variables to the specified URL. */
        public void c(string url)
        {
            this.Tu(url);
            v(1);
        }

		/* Encodes the collection of form parameters into a URL encoded string. */
		private string EncodeFormVars()
		{
			// Names and values are both encoded; '&' is written only between pairs, so zero fields
			// give an empty string and one field has no separator.
			Vhw builder = new Vhw();
			for (int i = 0; i < Q(); i++) {            
				Xye formVar = this.P(i);
				builder.DJ(VOf.b(3, formVar.b()));
				builder.DJ('=');
				builder.DJ(VOf.b(3, formVar.Q()));
				if (i < Q() - 1) {
					builder.DJ('&');
				}
			}
			return builder.w();
		}
		protected internal override string TV(VOd setting)
		{
			// Only this setting is handled here; when it is read, "false" is returned, and every
			// other setting goes to the base class.
			if (setting.m("usePlatformURLEncoder")) {
				if (setting.Q()) {
					return "false";
				}
			} else {
				return base.TV(setting);
			}
			return "";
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
		public void v(int action)
		{
			if (action == 0) {
				IC();
				return ;
			}
			// Only one action may run at a time; the check and the flag are set under the same
			// lock so two callers cannot both pass the check.
			lock (wkh) {
				if (this.busyAction != 0) {
                    throw new VOw(143, "Busy performing other action.");
				}
				Io();
				this.busyAction = action;
			}
			try {
				// Action 2 resets state rather than submitting: it clears the form variables,
				// resets the multipart builder and restores URL-encoded mode.
				if (action == 2) {
					formVars.Clear();
					multipart.be(5);
					base.uL(4);
					N(0);
					return ;
				}
				switch (encodingMode) {
					case  0:
						// Mode 0 sends the encoded fields as the request body, so "a b"="1" with
						// "c"="2" is sent as one string joined by '&' and posted.
						this.hG(VOf.hz(EncodeFormVars()));
						base.uL(2);
						break;
					case  1:
						// The multipart builder is reset before the parts are added, so parts from
						// an earlier submit are not sent again.
						multipart.be(5);
						VOe parts = multipart.Af();
						for (int i = 0; i < Q(); i++) {
							Xye formVar = this.P(i);
							// Each field value becomes the raw body of its own part, with the part
							// header naming the field.
							formVar.hS(VOf.hz(formVar.Q()));
							formVar.x(0);
							formVar.hE("Content-Disposition: form-data; name=\"" + formVar.b() + "\"\r\n");
							parts.Add(formVar);
						}
						multipart.be(4);
						// The boundary in the Content-Type header must match the one the builder
						// used to separate the parts, so it is read back from the same builder.
						this.Tr("multipart/form-data; boundary=\"" + multipart.AA() + "\"");
						this.hG(multipart.AP());
						base.uL(2);
						break;
					case  2:
						// Mode 2 sends no body: the encoded fields are appended to the URL after
						// '?' and a GET-style action is used instead.
						this.Tu(Je() + "?" + EncodeFormVars());
						base.uL(1);
						break;
				}
			} finally {
				// The busy flag is cleared in finally, so a failed submit does not leave the
				// channel locked against later actions.
				lock (wkh) {
					this.busyAction = 0;
				}
			}
		}

		/* Specifies the Content-Type of the data being sent. */
		public void N(int mode)
		{
			encodingMode = mode;
			switch (encodingMode) {
				case  0:
					this.Tr("application/x-www-form-urlencoded");
					break;
				case  1:
					this.Tr("multipart/form-data");
					break;
				case  2:
					this.Tr("");
					break;
			}
		}
		/* Specifies the Content-Type of the data being sent. */
		public int x()
		{
			return encodingMode;
		}

		/* Formparam at the specified index in FormVars. */
		public Xye P(int index)
		{
			this.w(index);
			return (Xye)formVars[index];
		}
		/* Checks the index into the FormVars collection. */
		internal void w(int index)
		{
			// Valid indexes run from 0 to Count - 1; a null slot in range is filled with an empty
			// parameter, so callers never get null.
			if (index < 0 || !(index < formVars.Count)) {
				throw new VOw(202, "Invalid FormVarIndex.");
			}
			if (formVars[index] == null) {
				formVars.U(new Xye(), index);
			}
		}
		
		/* Specifies the form parameters being submitted with the request. */
		public VOe E()
		{
			return formVars;
		}
		/* Specifies the number of form parameters being submitted with the request. */
		public int Q()
		{
			return formVars.Count;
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

		/* Fires once for each header we receive from the destination. */
		public override void WK(string field, string value)
		{
			// Header and cookie events are passed on only while wkf is null.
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
			if (owner != null) owner.FireStartTransfer(direction);
		}

		/* Fires repeatedly as data is transferred. */
		public override void MG(int direction, long bytesTransferred, byte[] text)
		{
			if (owner != null) owner.FireTransfer(direction, bytesTransferred, ((Vuh)this).y[direction].v(bytesTransferred), text);
		}

		/* Fires after a message body is completely sent or received. */
		public override void Tf(int direction)
		{
            if (owner != null) owner.FireEndTransfer(direction);
        }

		/* Fires in case of an error. */
		public override void WD(int code, string description)
		{
			if (owner != null) owner.FireError(code, description);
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
