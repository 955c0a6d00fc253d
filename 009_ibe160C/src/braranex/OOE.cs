/*
 * Wraps one pH helper, cba. Most members set or read cba directly, and the Fire methods forward
 * events to an optional ONR owner. F(fileName) prepares a scratch .as3 file from bxa, hands it to
 * cba.Np(), then reads cba.g() through nr(). w(remoteFile) writes an .as3-mdn file from bxb and,
 * when cr() is set and cba.oL() is true, passes it to cba.qm(). BA() answers a few keys itself and
 * sends the rest to the base or to cba, and iE() rebuilds cba with the constructor's defaults.
 */
using System;
using System.Security.Cryptography;

namespace braranex {
	internal sealed class OOE : OOf, bU, fR {
		/// <summary>
		/// Replaced by iE(). YI and Yl check it for null; the other members use it directly.
		/// </summary>
		internal pH cba = null;

		private bool noDisconnect = false;
		/// <summary>
		/// Set when F() had to create bxa's scratch area. iy() reports it and iU() clears it.
		/// </summary>
		private bool scratchCreated = false;

		private ONR owner = null;

		/// <summary>
		/// Keeps the owner only when parent is an ONR. It builds cba, applies Yc(true) and Yn(2)
		/// while ignoring any Mz, and sets vD, vs and vz to the AS3-From, AS3-To and AS3-Version
		/// strings.
		/// </summary>
		public OOE(object parent, object context) : base(new OOx(), context) {
			if(parent is ONR) {
				this.owner = (ONR)parent;
			}
			cba = new pH(this, context);

			try {
				cba.Yc(true);
				cba.Yn(2);
			} catch (Mz) {
			}

			this.vD = "AS3-From";
			this.vs = "AS3-To";
			this.vz = "AS3-Version";
		}

		/// <summary>
		/// Rebinds the owner before the base handles the parent. A parent that is not an ONR leaves
		/// the previous owner in place.
		/// </summary>
		public override void ix(object parent) {
			if(parent is ONR) {
				this.owner = (ONR)parent;
			}
			base.ix(parent);
		}

		protected internal override bool iy() {
			return scratchCreated;
		}

		public override void iO(string value) {
			cba.By(value);
		}

		public override string iV() {
			return cba.NB();
		}

		public void Y(string value) {
			this.bwx = value;
		}

		/// <summary>
		/// An empty name throws Mz 1001 before any work is done. Scratch storage is prepared only
		/// when bxa.o() is false.
		/// </summary>
		public void F(string fileName) {
			if(fileName.Equals("")) {
				throw (new Mz(1001, "You must set the request filename first."));
			}
			cba.YD(fileName);
			if(!(bxa.o())) {
				bxa.X();
				bxa.kk();
				scratchCreated = true;
			}
			string tempFile = bxa.I(".as3");
			cba.YY(tempFile);
			cba.Np();

			// bwl and A both take cba.g(), nr() runs, and byd is cleared. An IOException becomes
			// Mz 305. The finally block closes and nulls A, and a failure to close throws Mz 304,
			// which replaces any exception already in flight.
			try {
				bwl = cba.g();
				this.A = new xf(cba.g());

				this.nr();
				byd.Clear();
			} catch (System.IO.IOException) {
				throw (new Mz(305, "Could not read file."));
			} finally {
				if(this.A != null) {
					try {
						this.A.NG();
						this.A = null;
					} catch (Exception) {
						throw (new Mz(304, "Request file stream failed to close."));
					}
				}
			}
		}

		public override void iU() {
			base.iU();
			scratchCreated = false;
		}

		/// <summary>
		/// Checks remoteFile, prepares scratch storage unless bxa.j() or bxa.o() holds, and writes
		/// Mq.EJ(bxb.X()), then Lq.i, then bxb.h(). A write IOException becomes Mz 304, while close
		/// errors are ignored. gJ(tempFile).h() runs after the upload only when bxa.j() is false.
		/// </summary>
		public void w(string remoteFile) {
			if(remoteFile.Equals("")) {
				throw (new Mz(903, "You must specify a remote file."));
			}
			if(!(bxa.j() || bxa.o())) {
				bxa.X();
				bxa.kk();
			}
			string tempFile = "";
			xp output = null;
			try {
				tempFile = bxa.I(".as3-mdn");
				output = new xp(tempFile);
				byte[] bytes = Mq.EJ(bxb.X());
				output.T(bytes, 0, bytes.Length);
				output.T(Lq.i, 0, Lq.i.Length);
				bytes = bxb.h();
				output.T(bytes, 0, bytes.Length);
			} catch (System.IO.IOException) {
				throw (new Mz(304, "Could not write file."));
			} finally {
				try {
					if(output != null) {
						output.NG();
					}
				} catch (System.IO.IOException) {
				}
			}
			// A null or empty cr() throws Mz 1002. The (object) cast makes the null test a
			// reference comparison.
			if((object)this.cr() == null || this.cr().Equals("")) {
				throw (new Mz(1002, "A response was not requested or MDNTo was not specified."));
			}
			if(!(cba.oL())) {
				throw (new Mz(0, "You must connect before."));
			}
			cba.YY(tempFile);
			cba.YD(remoteFile);
			cba.qm();
			if(!(bxa.j())) {
				new gJ(tempFile).h();
			}

		}

		public string Y() {
			return this.L();
		}

		public string R() {
			return this.t();
		}

		public void I(string value) {
			base.Y(value);
		}

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if(this.owner != null) {
				this.owner.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public override void FireError(int code, string description) {
			if(this.owner != null) {
				this.owner.FireError(code, description);
			}
		}

		public string d() {
			return base.c();
		}

		public string g() {
			return this.n();
		}

		public void c(string value) {
			cba.YH(value);
		}

		/// <summary>
		/// R, u, e and z each pass the name to cba.YD before calling their cba operation.
		/// </summary>
		public long R(string remoteFile) {
			cba.YD(remoteFile);
			return cba.qD();
		}

		public string u(string remoteFile) {
			cba.YD(remoteFile);
			return cba.qE();
		}

		public string h() {
			return cba.n();
		}

		public string c() {
			return cba.qx();
		}

		public void X(string value) {
			cba.Yj(value);
		}

		/// <summary>
		/// Resets the base first, then creates a new cba on ((Lq)this).A with the constructor's
		/// defaults. Settings made on the old cba are not kept, and scratchCreated is left
		/// unchanged.
		/// </summary>
		public override void iE() {
			base.iE();
			cba = new pH(this, ((Lq)this).A);

			try {
				cba.Yc(true);
				cba.Yn(2);
			} catch (Mz) {
			}

			this.vD = "AS3-From";
			this.vs = "AS3-To";
			this.vz = "AS3-Version";
		}

		public void Q() {
			if(noDisconnect) {
				return;
			}
			cba.Nr();
		}

		public void j(string value) {
			cba.L(value);
		}

		public void e(string remoteFile) {
			cba.YD(remoteFile);
			cba.NZ();
		}

		public void z(string remoteFile) {
			cba.YD(remoteFile);
			cba.qA();
		}

		public void a() {
			cba.qN();
		}

		public void I() {
			cba.qB();
		}

		/// <summary>
		/// SignatureType and EncryptionType only answer reads; a write returns "" without storing
		/// anything. Unlisted keys go to cba.BA rather than to the base.
		/// </summary>
		protected internal override string BA(My config) {
			if(config.k("SignatureType")) {
				if(config.o()) {
					return nb();
				}
			} else if(config.k("EncryptionType")) {
				if(config.o()) {
					return cb();
				}
			} else if(config.k("UseIPv6")) {
				if(config.o()) {
					return "" + cba.Jq();
				}
				cba.e(config.e());

			} else if(config.k("LogFilename")) {
				if(config.o()) {
					return nL();
				}
				Bj(config.g());
			} else if(config.k("Timeout")) {
				if(config.o()) {
					return "" + ((fk)cba).n();
				}
				cba.Bq(config.b());

			} else if(config.k("LogOptions")) {
				base.BA(config);
			} else if(config.k("LogDebug")) {
				base.BA(config);
			} else if(config.k("RequireEncrypt")) {
				base.BA(config);
			} else if(config.k("RequireSign")) {
				base.BA(config);
			} else {
				return cba.BA(config);
			}

			return "";
		}

		internal override void Bx() {
			cba.Bx();
		}

		public bool w() {
			return cba.oL();
		}

		public void Yp(bool value) {
			cba.Ya(value);
		}

		public string v() {
			return cba.qK();
		}

		public void YY(string value) {
			cba.Yv(value);
		}

		public string S() {
			return cba.qV();
		}

		public void YN(string value) {
			cba.YG(value);
		}

		public string e() {
			return cba.oB();
		}

		public void YH(string value) {
			cba.Q(value);
		}

		public int X() {
			return cba.oq();
		}

		public void YF(int value) {
			cba.mC(value);
		}

		public int z() {
			return ((fk)cba).n();
		}

		public void Yw(int value) {
			cba.Bq(value);
		}

		public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
			if(this.owner != null) {
				this.owner.FireDirList(dirEntry, fileName, isDir, fileSize, fileTime);
			}
		}

		public void FireEndTransfer(int direction) {
			if(this.owner != null) {
				this.owner.FireEndTransfer(direction);
			}
		}

		public void FirePITrail(int direction, string message) {
			if(this.owner != null) {
				this.owner.FirePITrail(direction, message);
			}
		}

		public void FireStartTransfer(int direction) {
			if(this.owner != null) {
				this.owner.FireStartTransfer(direction);
			}
		}

		/// <summary>
		/// Declared with new, so these methods hide the base methods. A call made through a
		/// base-typed reference does not reach them.
		/// </summary>
		public new void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if(this.owner != null) {
				this.owner.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}

		public new void FireSSLStatus(string message) {
			if(this.owner != null) {
				this.owner.FireSSLStatus(message);
			}
		}

		public new void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if(this.owner != null) {
				this.owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public void YI(sW value) {
			if(cba != null) {
				cba.mK(value);
			}
		}

		public sW RY() {
			return cba.oJ();
		}

		public void Yl(bool value) {
			if(cba != null) {
				cba.Yc(value);
			}
		}

		public bool RR() {
			return cba.qW();
		}

		public void Yc(pA value) {
			cba.mB(value);
		}

		public pA RN() {
			return cba.Jr();
		}

		public void YA(pA value) {
			cba.BC(value);
		}

		public pA Rd() {
			return cba.JG();
		}

		public int Rf() {
			return cba.Jy();
		}

		public void YR(int value) {
			cba.mu(value);
		}

	}
}
