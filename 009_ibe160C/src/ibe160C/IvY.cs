/*
 * A MimePart subclass in which every public method only passes its arguments to an inherited
 * method and returns that result. The three-string constructor stores data through EO, applies the
 * content type through q only when it is non-empty, and always passes the name to S.
 */
namespace ibe160C {
	internal sealed class IvY : MimePart {
		public IvY(bool flag, MimeMessage settings) : base(flag, settings) {
		}
		
		public IvY() : this("", "", "") {
		}
		
		public IvY(string data) : this(data, "", "") {
		}
		
		public IvY(string data, string contentType) : this(data, contentType, "") {
		}
		
		public IvY(string data, string contentType, string name) {
			this.EO(data);
			if (contentType.Length > 0) {
				this.q(contentType);
			}
			this.S(name);
		}
		
		public byte[] F() {
			return this.w();
		}
		
		public EngineStream G() {
			return this.kT();
		}
		
		public EngineStream P() {
			return this.ku();
		}
		
		public void v(byte[] content) {
			this.Ib(content);
		}
		
		public void U(byte[] content, int offset, int length) {
			this.N(content, offset, length);
		}
		
		public void o(EngineStream stream) {
			this.IA(stream);
		}
		
		public void x(EngineStream stream) {
			this.If(stream);
		}
	}
}
