/*
 * Builds and runs chains of XML processing stages, and reads and writes XML Signature KeyInfo and
 * XML Encryption EncryptedData/EncryptedKey markup. Cmi keeps an ordered list of stages: data
 * enters at stage 0, each stage hands its output back through qn with its own index, and qn passes
 * it to the next stage or collects it in n after the last one. Cma is a Cmi whose last-stage
 * output is hashed instead of kept, and Cmu.F runs a one-stage Cmi to apply a transform. Cmm and
 * Cmp parse elements with oTe and rebuild the markup from the same fields. CmH gathers the
 * encrypted elements of a document, and Cmw decrypts a cipher stream once it has read the leading
 * IV.
 */
using System;

namespace lorrezo {
	/// <summary>
	/// Ordered chain of stages held in w; the final result collects in n.
	/// </summary>
	internal class Cmi: Cmo,CmJ {

		protected internal Cwo w = new Cwo();
		protected internal owz n = new owz();

		internal Cmi() {
			kC();
		}

		public int V() {
			return w.Count;
		}

		/// <summary>
		/// Adds a plain Cmk stage at the end of the chain. The pipe is passed to B and the stage's
		/// own position to I, so its later qn/xA callbacks can name it by index. D(true) is set
		/// only when h() returns a value.
		/// </summary>
		public void r(string input, int mode) {
			Cmk processor = new Cmk(null, new object());

			this.w.Add(processor);
			Cmk added = (Cmk) this.w[this.w.Count - 1];
			
			
			added.B(this);
			added.a(this.h());
			added.I(this.w.Count - 1);
			
			
			added.s(false);
			added.F(mode);
			added.J(input);

			if (((Cmo) added).h() != null) {
				added.D(true);
			}

		}

		/// <summary>
		/// Adds a transform stage, leaving the trailing N flag false.
		/// </summary>
		public void a(string transformMethod, string transformParam, bool preserveWhitespace, bool normalizeLineEndings, string transformOptions) {
			
			this.g(transformMethod, transformParam, preserveWhitespace, normalizeLineEndings, transformOptions, false);

		}

		/// <summary>
		/// Adds a CmV transform stage at the end of the chain. Unlike r, it gets the pipe as its
		/// owner. The method name goes through GetTransformMethod first, so an unknown name throws
		/// 602 before any setter after X runs, but only after the stage is already in w.
		/// </summary>
		public void g(string transformMethod, string transformParam, bool preserveWhitespace, bool normalizeLineEndings, string transformOptions, bool enable) {
			
			CmV transform = new CmV(this, new object());

			this.w.Add(transform);
			CmV added = (CmV) this.w[this.w.Count - 1];


			added.B(this);
			added.a(this.h());
			added.I(this.w.Count - 1);
			
			
			added.s(false);
			added.X(transformParam);
			added.r(this.GetTransformMethod(transformMethod));
			added.m(preserveWhitespace);
			added.W(normalizeLineEndings);
			added.s(transformOptions);
			added.N(enable);	

			
			if (((Cmo) added).h() != null) {
				added.D(true);
			}

		}

		public override void kp() {
			this.w.Clear();
			n.s();
		}

		/// <summary>
		/// Streams a piece of input into stage 0 with the caller's final flag. With no stages
		/// nothing is fed, but a final call still reaches Ed.
		/// </summary>
		public void X(string data, bool final) {
			
			if (this.w.Count > 0) {
				Cmk first = (Cmk) this.w[0];
				first.s(data, final);
			}

			if (final) {
				this.Ed();
			}

		}

		/// <summary>
		/// Gives the input to stage 0 through P and then calls its h(). Ed runs afterwards whether
		/// or not any stage exists.
		/// </summary>
		public void s(string input) {
			n.s();
			
			if (this.w.Count > 0) {
				Cmk first = (Cmk) this.w[0];
				first.P(input);
				first.h();
			}

			this.Ed();
		}

		public virtual string W() {
			return n.F();
		}

		/// <summary>
		/// Receives the output of stage index. Example with three stages: index 0 or 1 forwards to
		/// stage 1 or 2 with final false, and index 2 is the last, so the data is appended to n.
		/// </summary>
		public virtual void qn(int index, string data) {
			
			if (index < this.V() - 1) {
				Cmk next = (Cmk) this.w[index + 1];
				next.s(data, false);
			}
			else {
				n.s(data);
			}

		}

		/// <summary>
		/// Passes end-of-input on to the following stage as an empty final chunk. For the last
		/// stage nothing happens here, which Cma overrides to close its hash.
		/// </summary>
		public virtual void xA(int index) {
			
			if (index < this.V() - 1) {
				Cmk next = (Cmk) this.w[index + 1];
				next.s("", true);
			}

		}


		/// <summary>
		/// Maps the six supported method names to the codes 0 to 5 in the order they are tested.
		/// Any other name throws oeJ 602 with the name placed into the message.
		/// </summary>
		private int GetTransformMethod(string name) {
			int method = -1;
			owz value = new owz();
			value.I(name);
			if (value.X("EXC_C14N")) 
				method = 2;
			else if (value.X("EXC_C14N_COMMENTS")) 
				method = 3;
			else if (value.X("C14N")) 
				method = 0;
			else if (value.X("C14N_COMMENTS")) 
				method = 1;
			else if (value.X("C14N11")) 
				method = 4;
			else if (value.X("C14N11_COMMENTS")) 
				method = 5;
			else {
				 owz message = new owz();
				 message.I("The transform method '{0}' is not supported.");
				 message.iS("{0}", name);
				 throw new oeJ(602, message.F());
			}

			return method;

		}

		/// <summary>
		/// Does nothing unless h() returns a value. Otherwise it passes the stage count, each
		/// stage's r() text and then n to K, and gives each stage's CmC.J an empty string right
		/// after its text is read.
		/// </summary>
		protected internal virtual void Ed() {

			if (h() == null) 
				return;

			K(this.Gd("The pipe contains {0} XML processors.", this.w.Count));

			for (int i = 0; i < this.w.Count; i++) {
				
				Cmk processor = (Cmk) this.w[i];
				K(this.Gd("Input for processor {0}:", i));
				K(processor.r());
				((CmC) processor).J("");
				
			}

			K("Output for the last processor:");
			K(n.F());
		}

	}
	/// <summary>
	/// Pipe that replaces the output of the last stage with a digest. The data is hashed as it
	/// arrives, and byteCount tallies the encoded bytes fed to the hasher.
	/// </summary>
	internal sealed class Cma: Cmi {
		
		private Cuo hasher;
        /// <summary>
        /// Running total of bytes hashed. Callers can preset it with X, and e reads it back.
        /// </summary>
        private long byteCount;
        
        private owz algorithm = new owz();
        /// <summary>
        /// Copy of the last stage's output, filled only at log level 3 and emptied at the end of
        /// each Ed.
        /// </summary>
        private owz logOutput = new owz();

		public Cma() {
			hasher = new Cuo(null, new object());
			hasher.B(false);
			byteCount = 0L;
		}

		/// <summary>
		/// Selects the hasher mode from the algorithm name: SHA1 gives 0, SHA256 gives 2 and SHA512
		/// gives 4. Any other name throws 602. The name is kept in algorithm for Ed.
		/// </summary>
		public void r(string name) {

			algorithm.I(name);
			if (algorithm.X("SHA1")) {
			   hasher.m(0);
			} else if (algorithm.X("SHA256")) { 
				hasher.m(2);
			} else if (algorithm.X("SHA512")) {
				hasher.m(4);
			} else {
				owz message = new owz();
				message.I("The hash algorithm '{0}' is not supported.");
				message.iS("{0}", name);
				throw new oeJ(602, message.F());
			}
		}

		public void X(long count) {
			byteCount = count;
		}

		public long e() {
			return byteCount;
		}

		/// <summary>
		/// Output from the last stage is not kept. It is encoded with oeu.aT, counted into
		/// byteCount and pushed to the hasher as a non-final block. Output from earlier stages
		/// takes the normal forwarding path.
		/// </summary>
		public override void qn(int index, string data) {
			
			if (index == this.V() - 1) {

				this.AppendLogOutput(data);
				byte[] bytes = oeu.aT(data);

				byteCount += bytes.Length;
				hasher.V(bytes, false);

			} else {				
				base.qn(index, data);
			}

		}

		/// <summary>
		/// When the last stage finishes, an empty final block closes the hash, and the digest from
		/// Q() passes through oeu.e and oeu.al into n. So after the run, W() returns the encoded
		/// digest rather than the document text.
		/// </summary>
		public override void xA(int index) {
						
			if (index == this.V() - 1) {

				hasher.V(new byte[0], true);
				n.I(oeu.al(oeu.e((byte[]) hasher.Q())));
				
			} else { 
				base.xA(index);
			}

		}

		protected internal override void Ed() {
			
			if (this.h() == null) {
				return;
			}
			
			K(this.Gb("The digest method of the pipe is {0}.", algorithm.F()));
			K(this.Gd("There are {0} XML processors.", this.w.Count));

			for (int i = 0; i < this.w.Count; i++) {
				Cmk processor = (Cmk) this.w[i];
				K(this.Gd("Input for processor {0}:", i));
				K(processor.r());
				((CmC) processor).J("");
			}

			this.I("Output for the last processor:");
			this.I(this.logOutput.F());
			K("The digest value of the pipe:");
			K(n.F());
			this.logOutput.s();

		}


		/// <summary>
		/// Copies the text only when h() returns a value whose En() is 3, so it costs nothing at
		/// other levels.
		/// </summary>
		private void AppendLogOutput(string data) {

			if (this.h() != null && this.h().En() == 3) {
				this.logOutput.s(data);
			}
		}


	}
	/// <summary>
	/// Processor base that keeps the transform, whitespace, line-ending, logging and progress
	/// settings and handles the named settings in ub. Its fields back these settings: g is
	/// PreserveWhitespace, J is NormalizeLineEndings, mfx is ReadFromProgressEvent, l is
	/// WriteToProgressEvent and a is LogLevel.
	/// </summary>
	internal class Cmu: Cmk, Cmn {

		protected internal bool g;
		protected internal bool J;
		protected internal bool mfx;
		protected internal bool m;
		protected internal bool l;
		protected internal bool d;
		protected internal int a;
		/// <summary>
		/// Last byte count reported to G. ip reuses it when it fires progress.
		/// </summary>
		protected internal long mfy;
		/// <summary>
		/// Last percent fired, on the whole-operation scale. il reuses it.
		/// </summary>
		protected internal int mfz;
		protected internal int mga;
		protected internal int x;

		public virtual void FireStatus(string message) {
		}

		public virtual void FireProgress(long bytesProcessed, int percentDone, int operation, bool[] cancel) {
		}

		public bool e() {
			return this.g;
		}

		public void h(bool value) {
			this.g = value;
		}

		public bool F() {
			return this.J;
		}

		public void c(bool value) {
			this.J = value;
		}

		public bool Ex() {
			return this.mfx;
		}
		
		public void K(bool value) {
			this.mfx = value;
		}

		public bool EE() {
			return this.l;
		}

		public void P(bool value) {
			this.l = value;
		}

		public bool Ej() {
			return this.m;
		}

		public void xw(bool value) {
			this.m = value;
		}

		public bool ET() {
			return this.d;
		}

		public void xi(bool value) {
			this.d = value;
		}

		public int En() {
			return this.a;
		}

		public void r(int value) {
			this.a = value;
		}

		public long Ef() {
			return this.mfy;
		}

		public void xq(long value) {
			this.mfy = value;
		}

		public int EC() {
			return this.mga;
		}

		public void xG(int value) {
			this.mga = value;
		}

		public int Ep() {
			return this.x;
		}

		public void xo(int value) {
			this.x = value;
		}

		/// <summary>
		/// A message fires only when its level is at or below a. With the default a of 1, level 0
		/// and 1 messages fire and level 2 is dropped.
		/// </summary>
		public void qf(string message, int level) {
			if (!(level > this.a)) {
				this.FireStatus(message);
			}
		}

		/// <summary>
		/// Maps a percent within a sub-step onto the overall range using integer math. Example:
		/// rangeStart 20, rangeEnd 60 and percent 50 give 20 + 40*50/100 = 40. The range and the
		/// result are kept for later ip/il calls.
		/// </summary>
		public void G(long bytesProcessed, int rangeStart, int rangeEnd, int percent, int operation, bool[] cancel) {

			this.mfy = bytesProcessed;
			this.mga = rangeStart;
			this.x = rangeEnd;
			this.mfz = this.mga + (this.x - this.mga) * percent / 100;
			this.FireProgress(this.mfy, this.mfz, operation, cancel);

		}

		public void ip(int percentDone, int operation, bool[] cancel) {
			this.mfz = percentDone;
			this.FireProgress(this.mfy, this.mfz, operation, cancel);
		}

		public void il(long bytesProcessed, int operation, bool[] cancel) {
			this.FireProgress(bytesProcessed, this.mfz, operation, cancel);
		}

		public void xM(string value) {
			((CmC)this).J(value);
		}

		public string El() {
			return this.r();
		}

		public void xH(string value) {
			this.V(value);
		}

		/// <summary>
		/// Reports at most one input source. A stream with bytes available wins and returns early,
		/// and any exception while probing the stream is ignored. After that, an input file named
		/// by g() is tried, then the XML text in r().
		/// </summary>
		protected internal void Q() {

			try {
				if (this.mfk != null && this.mfk.YH() > 0) {
					K("Input source is a stream. There are " + this.mfk.YH().ToString() + " available bytes.");
					return;
				}
			}
			catch (Exception) {}

			if (((oeV)this).I(((Cmk)this).g()) > 0) {
				K(this.GY("Input file is: ", ((Cmk)this).g()));
			}
			else if (((oeV)this).I(r()) > 0) {
				K("Input XML is:");
				K(r());
				K("End of Input XML.");
			}

		}

		private void ApplyTransform(string input, string transformType, string transformParam, string transformOptions, owz result) {
			this.F(input, transformType, transformParam, transformOptions, result);
		}

		public void F(string input, string transformType, string transformParam, string transformOptions, owz result) {
			bool isPath = 256 > ((oeV)this).I(input) && ((Cmk)this).a(input, "<", 0) < 0;
			Cmi pipe = new Cmi();
			pipe.a(transformType, transformParam, this.g, this.J, transformOptions);
			
			if (isPath) {
				pipe.s(input);
			}
			else {
				pipe.X(input, true);
			}

			result.I(pipe.W());
		
		}

		/// <summary>
		/// Restores the defaults: NormalizeLineEndings on, the other flags off, LogLevel 1 and
		/// progress counters at 0. The base kC runs first, and the processor then registers itself
		/// with Cmk.a as the Cmn.
		/// </summary>
		public override void kC() {

			base.kC();
			this.g = false;
			this.J = true;
			this.mfx = false;
			this.l = false;
			this.d = false;
			this.m = false;
			this.a = 1;
			this.mfy = 0L;
			this.mfz = 0;
			this.mga = 0;
			this.x = 0;
			((Cmk)this).a((Cmn)this);

		}

		public virtual void s() {}

		
		/// <summary>
		/// Splits the TransformOptions value in mfa on ',' into type, parameter and options, in
		/// that order. Example: "C14N,x,y" fills all three, while "C14N" leaves parameter and
		/// options untouched. No parts at all throws 602.
		/// </summary>
		private void SplitTransformOptions(owz type, owz parameter, owz options) {
			oeo parts = new oeo();
			type.s();
			parameter.s();			
			((Cmk)this).J(this.mfa.F(), ",", parts);
			if (parts.V() == 0) {
				throw new oeJ(602, "Transform type must not be empty");
			}
			type.I(parts.g(0));
			if (parts.V() > 1) {
				parameter.I(parts.g(1));
			}
			if (parts.V() > 2) {
				options.I(parts.g(2));
			}		
		}

		/// <summary>
		/// Any oeJ thrown while kC sets the defaults is swallowed, so construction does not fail on
		/// it.
		/// </summary>
		public Cmu(object owner, object syncRoot) : base(owner, syncRoot) {
			try {
				this.kC();
			}
			catch (oeJ) {
			}
		}

		protected internal override string ub(oei setting) {
			// A Transform setting is handled only when setting.I() is false. The type, parameter
			// and options come from the stored TransformOptions value, not from the setting. The
			// setting's own value L() is the input to transform, and the result is left in mez and
			// returned.
			if (setting.e("Transform") && !setting.I()) {

				owz type = new owz();
				owz parameter = new owz();
				owz options = new owz();

				SplitTransformOptions(type, parameter, options);
				
				if (type.a() == 0) {
					throw new oeJ(602, "Transform type must not be empty");
				}
				qC(type.F(), type);

				ApplyTransform(setting.L(), type.F(), parameter.F(), options.F(), this.mez);

				return this.mez.F();

			}
			else if (setting.e("TransformOptions")) {
				// With setting.I() true the stored options are returned. Otherwise the new value
				// is stored and an empty string is returned.
				if (setting.I()) {
					return this.mfa.F();
				}
				this.mfa.I(setting.L());
				return "";
			}
			else { 
				if (setting.e("LogLevel")) {
					// Each named setting follows the same pattern: setting.I() true returns the
					// current value as text, otherwise the value is stored and "" is returned
					// after the chain. Names not listed here go to the base ub.
					if (setting.I()) return En().ToString() ?? "";
					this.r(setting.e());
				}
				else if (setting.e("PreserveWhitespace")) {
					if (setting.I()) return e().ToString() ?? "";
					this.h(setting.y());
				}
				else if (setting.e("NormalizeLineEndings")) {
					if (setting.I()) return F().ToString() ?? "";
					this.c(setting.y());
				}
				else if (setting.e("ReadFromProgressEvent")) {
					if (setting.I()) return Ex().ToString() ?? "";
					this.K(setting.y());
				}
				else if (setting.e("WriteToProgressEvent")) {
					if (setting.I()) return EE().ToString() ?? "";
					this.P(setting.y());
				}
				else {
					return base.ub(setting);
				}
				return "";
			}
		}
	}
	/// <summary>
	/// KeyInfo model. S is the Id, mgb KeyName, C KeyValue, k X509Data, i and V RetrievalMethod URI
	/// and Type, a the comma-joined transforms, and A the certificate entries. u, when set,
	/// replaces the generated XML, and m is appended raw. J records whether a certificate was
	/// loaded.
	/// </summary>
	internal sealed class Cmm: Cmo {

		public bool J;
		
		public owz S = new owz();
		public owz mgb = new owz();
		public owz C = new owz();
		public owz k = new owz();
		public owz V = new owz();
		public owz i = new owz();
		public owz a = new owz();
		public owz u = new owz();
		public owz m = new owz();
		public oeo A = new oeo();

		public Cmm() {
			kp();
		}

		public override void kp() {

			S.s();
			mgb.s();
			C.s();
			k.s();
			V.s();
			i.s();
			a.s();
			u.s();
			m.s();
			A.W();
			J = false;

		}


		/// <summary>
		/// Parses the KeyInfo under basePath into the fields. PGPData throws 602 before anything is
		/// read. A certificate is loaded only when one is passed in, and J changes only in that
		/// case.
		/// </summary>
		public void o(Cmu processor, oTe parser, string keyInfoXml, string basePath, oQm certificate, bool requireKey) {

			K("Parsing KeyInfo element:");
			K(keyInfoXml);
			parser.z(true);
			parser.Yv(keyInfoXml);

			bool hasPgpData = parser.hc(((Cmo)this).m("{0}{1}", basePath, "/KeyInfo/PGPData"));
			if (hasPgpData) {
				throw new oeJ(602, "PGPData format is not supported.");
			}

			this.K(parser, ((Cmo)this).m("{0}{1}", basePath, "/KeyInfo"), "id", S);
			h(parser, ((Cmo)this).m("{0}{1}", basePath, "/KeyInfo/KeyName"), mgb);
			K(parser, ((Cmo)this).m("{0}{1}", basePath, "/KeyInfo/RetrievalMethod"), "URI", i);
			K(parser, ((Cmo)this).m("{0}{1}", basePath, "/KeyInfo/RetrievalMethod"), "Type", V);
			Q(parser, ((Cmo)this).m("{0}{1}", basePath, "/KeyInfo/X509Data"), k);
			Q(parser, ((Cmo)this).m("{0}{1}", basePath, "/KeyInfo/KeyValue"), C);

			if (k.a() > 0) {
				// Only the inner content of X509Data was captured, so it is re-wrapped here, and r
				// later emits k as-is.
				k.I(this.Gb("<X509Data>{0}</X509Data>", k.F()));
				
			}

			owz transformsPath;
			
			A.W();
			string path = ((Cmo)this).m("{0}{1}", basePath, "/KeyInfo/X509Data/X509Certificate");
			if (parser.hc(path)) {
				int index = 1;
				// Certificate entries use 1-based positions: [1], [2] and so on are read until hc
				// reports no match, so a gap stops the scan.
				path = h("{0}{1}[{2}]", basePath, "/KeyInfo/X509Data/X509Certificate", index);
				while (parser.hc(path)) {
					parser.hK(path);
					A.r(parser.ta());
					index++;
					path = h("{0}{1}[{2}]", basePath, "/KeyInfo/X509Data/X509Certificate", index);
				}
			}

			int transformCount = -1;
			if (parser.hc(((Cmo)this).m("{0}{1}", basePath, "/KeyInfo/RetrievalMethod/Transforms"))) {
				parser.hK(((Cmo)this).m("{0}{1}", basePath, "/KeyInfo/RetrievalMethod/Transforms"));
				transformCount = parser.z();
			}

			transformsPath = new owz();
			transformsPath.I(((Cmo)this).m("{0}{1}", basePath, "/KeyInfo/RetrievalMethod/Transforms"));
			int baseLength = transformsPath.a();
			// Each child of Transforms is reached by 1-based position. Its Algorithm goes through
			// qv, and the results are joined with commas into a, the same form r splits again.
			// transformCount stays -1 when there is no Transforms element, so the loop is skipped.
			for (int t = 0; t < transformCount; t++) {
				transformsPath.sd(baseLength);
				transformsPath.s(this.Gd("/[{0}]", t + 1));
				parser.hK(transformsPath.F());
				string algorithm = parser.W("Algorithm");
				owz transform = new owz();
				this.qv(algorithm, transform);
				if (a.a() > 0) {
					a.s(",");
				}
				a.s(transform.F());
			}
			if (certificate != null) { 
				if (k.a() > 0 || C.a() > 0) {

					owz keyData = new owz();
					// X509Data is preferred over KeyValue when both are present.
					if (k.a() > 0) {
						keyData.s(k.F());
					} else {
						keyData.s(C.F());
					}

					try {
					    certificate.r(oeu.ab(keyData.F()));
					    certificate.W(17);
					    certificate.m("*");
					} catch (Exception ex) {
						// A load failure fires error 611 (only when a processor is given), clears
						// J and returns.
						if (processor != null) processor.FireError(611, "Failed to parse certificate: " + oeJ.V(ex));
						this.J = false;
						return;
					}
					this.J = true;

				} else if (requireKey) {
					// With no key material, an error is raised only when requireKey is set.
					// Otherwise J keeps its earlier value.
					if (processor != null) processor.FireError(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
					this.J = false;
				}
			}
		}


		/// <summary>
		/// Writes the KeyInfo XML into output. A preset u is copied verbatim, and consume clears it
		/// so the next call builds the element from the fields instead.
		/// </summary>
		public void r(owz output, bool consume) {

			if (this.u.a() > 0) {

				output.sH(this.u);
				
				if (consume) {
					this.u.s();
				}

			} else {

				owz start = new owz();
				owz end = new owz();
				owz content = new owz();

				// With an Id, the opening tag goes into content instead of start, so the element
				// is always written. Without one, it is written only if some child content exists.
				if (this.S.a() > 0) {
					content.s(((Cmo)this).m("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">", "http://www.w3.org/2000/09/xmldsig#", this.S.F()));
				} else {
					start.s(this.Gb("<KeyInfo xmlns=\"{0}\">", "http://www.w3.org/2000/09/xmldsig#"));
				}

				if (this.mgb.a() > 0) {
					content.s(this.Gb("<KeyName>{0}</KeyName>", this.mgb.F()));
				}
				if (this.C.a() > 0) {
					content.s(this.Gb("<KeyValue>{0}</KeyValue>", this.C.F()));
				}
				if (this.i.a() > 0 || this.V.a() > 0 || this.a.a() > 0) {
					content.s("<RetrievalMethod");
					if (this.i.a() > 0) {
						content.s(this.Gb(" URI=\"{0}\"", this.i.F()));
					}
					if (this.V.a() > 0) {
						content.s(this.Gb(" Type=\"{0}\"", this.V.F()));
					}
					// With transforms the RetrievalMethod gets a Transforms block and a closing
					// tag. Without them it is self-closing.
					if (this.a.a() > 0) {
						content.s(">");
						oeo transforms = new oeo();
						((Cmo)this).J(this.a.F(), ",", transforms);
						if (transforms.V() > 0) {
							content.s("<Transforms>");
							for (int index = 0; index < transforms.V(); index++) {
								owz algorithm = new owz();
								this.qv(transforms.g(index), algorithm);
								content.s(this.Gb("<Transform Algorithm=\"{0}\"></Transform>", algorithm.F()));
							}
							content.s("</Transforms>");
						}
						content.s("</RetrievalMethod>");
					} else {
						content.s("/>");
					}
				}
				if (this.k.a() > 0) {
					content.s(this.k.F());
				}
				if (this.m.a() > 0) {
					content.s(this.m.F());
				}
				end.s("</KeyInfo>");
				if (content.a() > 0) {
					output.s(start.F());
					output.s(content.F());
					output.s(end.F());
				}
			}
		}

	}
	/// <summary>
	/// Model of an EncryptedData or EncryptedKey element, chosen by mge. n is the Id, mgc the Type,
	/// W the MimeType (data only), q the EncryptionMethod, f the digest, k the MGF, r the
	/// OAEPparams, l the CipherValue, g the KeyInfo and mgd the DataReference ids.
	/// </summary>
	internal sealed class Cmp: Cmo,ICloneable {		

		public bool mge;
		public owz n = new owz();
		public owz f = new owz();
		public owz q = new owz();
		public owz mgc = new owz();
		public Cmm g = new Cmm();
		public owz l = new owz();
		public owz W = new owz();
		public owz k = new owz();
		public owz r = new owz();
		public oeo mgd = new oeo();
		public owz Y = new owz();

		public Cmp() {
			kp();
		}        

		public override void kp() {
	
			n.s();
			q.s();
			f.s();
			mgc.s();
			l.s();
			Y.s();
			g.kp();
			k.s();
			r.s();
			mgd.W();
			mge = false;
		}

		/// <summary>
		/// Parses the element under /EncryptedKey or /EncryptedData. The OAEP digest, MGF, params
		/// and ReferenceList are read only for keys, and MimeType only for data. KeyInfo is parsed
		/// without a certificate or a required key, so it never raises the 611 error.
		/// </summary>
		public void qC(string xml, bool isKey) {

			mge = isKey;

			owz pathFormat = new owz();
			if (isKey) {
				pathFormat.I("/EncryptedKey{0}");
			} else {
				pathFormat.I("/EncryptedData{0}");
			}

			oTe parser = new oTe(null, new object());
			
			parser.z(true);
			parser.Yv(xml);
			
			K(parser, this.Gb(pathFormat.F(), ""), "Id", n);
			K(parser, this.Gb(pathFormat.F(), ""), "Type", mgc);

			if (!isKey) {
				K(parser, this.Gb(pathFormat.F(), ""), "MimeType", W);
			}
			K(parser, this.Gb(pathFormat.F(), "/EncryptionMethod"), "Algorithm", q);
			if (isKey) {
				K(parser, this.Gb(pathFormat.F(), "/EncryptionMethod/DigestMethod"), "Algorithm", f);
				K(parser, this.Gb(pathFormat.F(), "/EncryptionMethod/MGF"), "Algorithm", k);
				h(parser, this.Gb(pathFormat.F(), "/EncryptionMethod/OAEPparams"), r);
			}
			g.o(null, parser, xml, this.Gb(pathFormat.F(), ""), null, false);
			h(parser, this.Gb(pathFormat.F(), "/CipherData/CipherValue"), l);

			if (isKey) {
				if (parser.hc("/EncryptedKey/ReferenceList/DataReference")) {
					parser.hK("/EncryptedKey/ReferenceList");
					int count = parser.z();
					for (int i = 0; i < count; i++) {
						owz uri = new owz();
						K(parser, this.Gd("/EncryptedKey/ReferenceList/[{0}]", i + 1), "URI", uri);
						if (uri.a() > 0) {
							// A leading '#' in a DataReference URI is dropped with y(1). The
							// method a puts it back when writing.
							if (uri.sg(0) == '#') {
								uri.y(1);
							}
							mgd.r(uri.F());
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes everything up to the open CipherValue. Callers append the cipher text and then
		/// call a, which is how m builds a whole element.
		/// </summary>
		public void V(owz output) {
			
			owz elementName = new owz();
			if (mge) {
				elementName.I("EncryptedKey");
			} else {
				elementName.I("EncryptedData");
			}

			owz idAttribute = new owz();
			if (n.a() > 0) {
				idAttribute.I(this.Gb("Id=\"{0}\" ", n.F()));
			}
			owz typeAttribute = new owz();
			if (mgc.a() > 0) {
				typeAttribute.I(this.Gb("Type=\"{0}\"", mgc.F()));
			}
			output.s(this.m("<{0} {1}", elementName.F(), idAttribute.F()));
			if (typeAttribute.a() == 0) {
				output.s(this.Gb("xmlns='{0}'", "http://www.w3.org/2001/04/xmlenc#"));
			} else {
				output.s(this.m("xmlns='{0}' {1}", "http://www.w3.org/2001/04/xmlenc#", typeAttribute.F()));
			}
			if (!mge && W.a() > 0) {
				output.s(this.Gb(" MimeType=\"{0}\"", W.F()));
			}
			output.s(" >");
			if (q.a() > 0) {
				if (mge) {
					owz algorithm = new owz();
					algorithm.I(q.F());
					// rsa-oaep-mgf1p has no way to state a digest other than the default or a
					// non-default MGF. A SHA-384/SHA-512 digest or an MGF other than mgf1sha1
					// therefore switches to the XML Encryption 1.1 rsa-oaep identifier, while
					// SHA-256 alone keeps mgf1p.
					if (Cmo.GM(algorithm.F(), "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p")) {
						if (Cmo.GM(f.F(), "http://www.w3.org/2001/04/xmldsig-more#sha384") || Cmo.GM(f.F(), "http://www.w3.org/2001/04/xmlenc#sha512")) {
							algorithm.I("http://www.w3.org/2009/xmlenc11#rsa-oaep");
						}
						if (k.a() > 0 && !Cmo.GM(k.F(), "http://www.w3.org/2009/xmlenc11#mgf1sha1")) {
							algorithm.I("http://www.w3.org/2009/xmlenc11#rsa-oaep");
						}
					}

					output.s(this.Gb("<EncryptionMethod Algorithm=\"{0}\">", algorithm.F()));
					// DigestMethod and MGF are written only when they differ from the SHA-1
					// defaults.
					if (f.a() > 0 && !Cmo.GM(f.F(), "http://www.w3.org/2000/09/xmldsig#sha1")) {
						output.s(this.m("<ds:DigestMethod xmlns:ds=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2000/09/xmldsig#", f.F()));
					}
					if (k.a() > 0 && !Cmo.GM(k.F(), "http://www.w3.org/2009/xmlenc11#mgf1sha1")) {
						owz mgfElement = new owz();
						mgfElement.I(this.m("<xenc11:MGF xmlns:xenc11=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2009/xmlenc11#", k.F()));
						output.s(mgfElement.F());
					}
					if (r.a() > 0) {
						output.s(this.Gb("<OAEPparams>{0}</OAEPparams>", r.F()));
					}
					output.s("</EncryptionMethod>");
				}
				else {
					output.s(this.Gb("<EncryptionMethod Algorithm='{0}'/>", q.F()));
				}
			}

			owz keyInfo = new owz();
			// consume is true, so a preset KeyInfo text is written once and cleared.
			g.r(keyInfo, true);
			output.s(keyInfo.F());
			output.s("<CipherData><CipherValue>");
		}

		/// <summary>
		/// Closes CipherValue and CipherData. For keys it lists each stored id as a '#'-prefixed
		/// DataReference, then closes the element that mge names.
		/// </summary>
		public void a(owz output) {

			owz elementName = new owz();

			if (mge) {
				elementName.I("EncryptedKey");
			}
			else {
				elementName.I("EncryptedData");
			}

			output.s("</CipherValue></CipherData>");

			// Write the ReferenceList
			if (mge && mgd.V() > 0) {
					

				output.s("<ReferenceList>");
				for (int i = 0; i < mgd.V(); i++) {
					output.s(this.Gb("<DataReference URI=\"#{0}\" />", mgd.g(i)));
				}
				output.s("</ReferenceList>");
			}

			output.s(this.Gb("</{0}>", elementName.F()));

		}

		public void m(owz output) {

			this.V(output);
			output.s(l.F());
			this.a(output);

		}

		/// <summary>
		/// Field-by-field copy into a new Cmp, including the nested KeyInfo strings and flag.
		/// </summary>
		public object Clone() {
			Cmp copy = new Cmp();
			copy.n.I(this.n.F());
			copy.q.I(this.q.F());
			copy.f.I(this.f.F());
			copy.k.I(this.k.F());
			copy.r.I(this.r.F());
			copy.mgc.I(this.mgc.F());
			copy.l.I(this.l.F());
			for (int i = 0; i < this.mgd.V(); i++) {
				copy.mgd.r(this.mgd.g(i));
			}
			copy.Y.I(this.Y.F());
			copy.mge = this.mge;
			copy.g.S.I(this.g.S.F());
			copy.g.mgb.I(this.g.mgb.F());
			copy.g.C.I(this.g.C.F());
			copy.g.k.I(this.g.k.F());
			copy.g.V.I(this.g.V.F());
			copy.g.i.I(this.g.i.F());
			copy.g.a.I(this.g.a.F());
			copy.g.u.I(this.g.u.F());
			copy.g.m.I(this.g.m.F());
			copy.g.J = this.g.J;

			return copy;
		}

	}
	/// <summary>
	/// Walks a document and collects the full text of every EncryptedData and EncryptedKey element,
	/// using the parse events delivered to wj.
	/// </summary>
	internal sealed class CmH: Cmk {

		private bool inEncryptedData;
		private bool inEncryptedKey;

		private oeo encryptedDataList = new oeo();
		private oeo encryptedKeyList = new oeo();

		private owz encryptedDataXml = new owz();
		private owz encryptedKeyXml = new owz();

		public CmH(): base(null, new object()) {
		}

		/// <summary>
		/// Clears both output lists and the scan state, then runs h() between progress calls of 0
		/// and 100. Each element collected by wj is copied into dataList or keyList in document
		/// order.
		/// </summary>
		public void h(oeo dataList, oeo keyList) {

			K("Finding all <EncryptedData> and <EncryptedKey> elements.");
			this.encryptedDataXml.s();
			this.encryptedKeyXml.s();
			this.encryptedDataList.W();
			this.encryptedKeyList.W();
			inEncryptedData = false;
			inEncryptedKey = false;
			dataList.W();
			keyList.W();
			this.GE(0, 0);
			h();
			this.GE(100, 0);
			K(this.Gd("Found {0} <EncryptedData> elements.", encryptedDataList.V()));

			for (int i = 0; i < this.encryptedDataList.V(); i++) {
				dataList.r(this.encryptedDataList.g(i));
				K(this.Gd("Encrypted Data {0}:", i));
				K(encryptedDataList.g(i));

			}
			K(this.Gd("Found {0} <EncryptedKey> elements.", this.encryptedKeyList.V()));
			for (int i = 0; i < this.encryptedKeyList.V(); i++) {
				keyList.r(this.encryptedKeyList.g(i));
				K(this.Gd("Encrypted Key {0}:", i));
				K(this.encryptedKeyList.g(i));
			}
			K("Finished finding all <EncryptedData> and <EncryptedKey> elements.");

		}

		/// <summary>
		/// Tracks element nesting by event type: 1 opens an element and 2 closes one. Text inside
		/// an EncryptedData goes to its buffer, and text inside an EncryptedKey goes to the key
		/// buffer. Each event's encoded length is first reported through Gj.
		/// </summary>
		protected internal override void wj(int eventType, string text, string prefix, string elementName, string namespaceUri) {

			this.Gj(oeu.aT(text).Length, 0);			
			if (eventType == 2) {

				if (this.e(elementName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
					inEncryptedData = false;
					encryptedDataXml.s(text);
					encryptedDataList.r(encryptedDataXml.F());
					encryptedDataXml.s();
					return;

				} else if (this.e(elementName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")) {
					inEncryptedKey = false;
					this.encryptedKeyXml.s(text);
					encryptedKeyList.r(encryptedKeyXml.F());
					encryptedKeyXml.s();

					// An EncryptedKey nested in an EncryptedData is kept both as its own entry and
					// inside the enclosing data text.
					if (inEncryptedData) {
						encryptedDataXml.s(text);
					}
					return;
				}
			}
			else if (eventType == 1) { 

				bool isEncryptedData = e(elementName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
				bool isEncryptedKey = e(elementName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
				if (isEncryptedData) {
					inEncryptedData = true;
					encryptedDataXml.s(text);
				}
				if (isEncryptedKey) {
					inEncryptedKey = true;
					encryptedKeyXml.s(text);
					if (inEncryptedData) {
						encryptedDataXml.s(text);
					}
				}
				if (isEncryptedData || isEncryptedKey) {
					return;
				}
			}

			Cur current = this.Q();
			string currentName = current == null? "" : current.c();
			// Type-0 events whose current element is CipherValue are left out of the EncryptedData
			// text when not inside a key, so collected data elements carry an empty CipherValue.
			bool isCipherValue = inEncryptedData && !inEncryptedKey && !(eventType != 0) && e(currentName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
			if (inEncryptedData && !isCipherValue) { 
				encryptedDataXml.s(text);
			}	
			if (inEncryptedKey) {
				this.encryptedKeyXml.s(text);
			}
		}

	}
	/// <summary>
	/// Processor with fixed defaults: ES returns "3DES", the getters return false or "", and the
	/// setters ignore their values.
	/// </summary>
	internal class CmB: Cmu, CJB {

		public CmB(object owner, object syncRoot) : base(owner, syncRoot) {}

		public virtual void FireEncryptedDataInfo(string name, int index, string value) { }

		public virtual void xu(string value) {}

		public virtual string ES() {
			return "3DES";
		}

		public virtual void xb(bool value) {}

		public virtual bool ER() {
			return false;
		}

		public virtual void xY(string value) {}

		public virtual string Ev() {
			return "";
		}

		public virtual void xk(string value) {}

		public virtual string EZ() {
			return "";
		}
    }
	/// <summary>
	/// Streaming decryptor: the first ivLength input bytes form the IV and the rest is decrypted.
	/// The plain text goes to processor.qT when a target is set, otherwise to output.
	/// </summary>
	internal sealed class Cmw: CmG {
		
		private Cmk processor;
		private CaQ desCipher;
		private CaB aesCipher;
		private Cud tripleDesCipher;
		private int ivLength;
		/// <summary>
		/// 0 while the IV is still being collected, 1 once decryption has started.
		/// </summary>
		private int state;
        private oeS pending = new oeS();
        private oeS iv = new oeS();
        private owz decryptedLog = new owz();
        private oeB output = new oeB();

		public Cmw(): base(null, new object()) {
		}

		/// <summary>
		/// Resets the state and picks the cipher from the algorithm name. AES names use the AES
		/// cipher with a key size of 128, 192 or 256 as Gu matches, and a 16-byte IV. The GCM names
		/// use a 12-byte IV and extra settings. DES throws when oeV.key is set, and any other name
		/// falls back to triple DES; both use an 8-byte IV.
		/// </summary>
		public void s(Cmk target, oeS key, string algorithm) {
			
			processor = target;
            output.bj();

			if (target != null) {
                a(((Cmo) target).h());
			}
			
			this.S.I(algorithm);
            this.iv.Q();
            decryptedLog.s();
            K("Starting to decrypt data.");
			K(this.Gb("Algorithm: {0}.", algorithm));
			state = 0;

			if (this.V()) {
				this.aesCipher = new CaB(null, new object());
                int keySize = 128;
				if (Gu(this.S.F(), "AES192")) {
					keySize = 192;
				}
				if (Gu(this.S.F(), "AES256")) {
					keySize = 256;
				}
				aesCipher.P(4);
				aesCipher.J(keySize);
				aesCipher.c(key.e());
				ivLength = 16;
				if (this.W()) {
					ivLength = 12;
					this.aesCipher.z(true);
					this.aesCipher.hA(128);
					this.aesCipher.K(6);
				}
			}
			else if (GM(this.S.F(), "DES")) {
				if (oeV.key)  throw new oeJ("DES is not supported in FIPS compliant mode.");
				this.desCipher = new CaQ(null, new object());
				this.desCipher.P(4);
				this.desCipher.c(key.e());
				ivLength = 8;
			}
			else {
				tripleDesCipher = new Cud(null, new object());
				tripleDesCipher.P(4);
				tripleDesCipher.c(key.e());
				ivLength = 8;
			}

		}

		/// <summary>
		/// The incoming text goes through oeu.ab and olS, and the result is appended to pending
		/// before a non-final pass.
		/// </summary>
		public override void Yv(string data) {

			olS decoder = new olS(null, this.Y);
			decoder.K(oeu.ab(data));
			decoder.P(1);
			decoder.t();
			this.pending.a(decoder.Q());
			ProcessPending(false);

		}

		public override void kf() {

			this.ProcessPending(true);
			K("Decrypting finished.");
			I(this.Gb("Decrypt result: {0}", this.decryptedLog.F()));

		}

		/// <summary>
		/// Drains all of pending into chunk. While in state 0, bytes go first to the IV. Example
		/// with ivLength 16: a 10-byte call only fills the IV to 10, and a following 30-byte call
		/// takes 6 more, sets the IV and decrypts the other 24. If the IV never fills, nothing is
		/// decrypted, even on the final call.
		/// </summary>
		private void ProcessPending(bool final) {
			int count = this.pending.B();
			oeS chunk = new oeS();
			chunk.N(this.pending.e(), count);
			this.GT(this.pending, count);
			int current = this.state;
			if (current != 0) {
				if (current == 1) { 
					DecryptChunk(chunk.e(), final);
				}
			}
			else {
				int needed = chunk.B() > ivLength - iv.B() ? ivLength - iv.B() : chunk.B();
				if (needed > 0) {
					this.iv.a(chunk.e(), needed);
					this.GT(chunk, needed);
				}
				if (this.iv.B() == ivLength) {
					SetIv(this.iv.e());
					state = 1;
					DecryptChunk(chunk.e(), final);
				}
			}

		}

		private void SetIv(byte[] value) {

			if (this.V()) {
				this.aesCipher.h(value);
			}
			else if (GM(this.S.F(), "DES")) {
				if (oeV.key) throw new oeJ("DES is not supported in FIPS compliant mode.");
				desCipher.h(value);
			}
			else {
				tripleDesCipher.h(value);
			}

		}

		/// <summary>
		/// An empty result is neither logged nor forwarded. At log level 3 it is also added to
		/// decryptedLog for kf to report.
		/// </summary>
		private void DecryptChunk(byte[] data, bool final) {
			byte[] result = null;
			if (this.V()) {
				result = this.aesCipher.V(data, final);
			}
			else if (GM(this.S.F(), "DES")) {
				if (oeV.key) throw new oeJ("DES is not supported in FIPS compliant mode.");
				result = this.desCipher.V(data, final);
			}
			else {
				result = this.tripleDesCipher.V(data, final);
			}
			
			if (result.Length != 0) {
				this.LogDecrypted(result);
				if (this.processor != null) {
					this.processor.qT(0, oeu.aR(result));
				}
				else {
					this.output.e(result);
				}
			}
		}

		private void LogDecrypted(byte[] data) {

			if (this.h() != null && this.h().En() == 3) {
				this.decryptedLog.s(oeu.aR(data));
			}

		}

	}
	/// <summary>
	/// Base for Cmw that holds the algorithm name in S and classifies it.
	/// </summary>
	internal class CmG: Cmo {

		protected internal owz S = new owz();

		public CmG(object owner, object syncRoot) : base(owner, syncRoot) {
		}

		/// <summary>
		/// True for the AES128, AES192 and AES256 names and for their GCM variants, as tested by
		/// GM.
		/// </summary>
		protected internal bool V() {
			return !(!Cmo.GM(this.S.F(), "AES128") && 
				!Cmo.GM(this.S.F(), "AES192") && 
					!Cmo.GM(this.S.F(), "AES256")) || this.W();
		}

		/// <summary>
		/// True only for the three GCM names. It makes Cmw use a 12-byte IV.
		/// </summary>
		protected internal bool W() {
			return Cmo.GM(this.S.F(), "AES128GCM") || 
				Cmo.GM(this.S.F(), "AES192GCM") || 
					Cmo.GM(this.S.F(), "AES256GCM");
		}



	}

}
