/*
 * Holds one error entry: code, severity, short description, description, reference to the message
 * in error, category, origin, detail and an active flag. Category and origin start as
 * Communication and ebms, the flag starts true, and every other field starts empty or 0. ToString
 * always shows code and severity, with the severity formatted by As4EngineBase.AK. It adds either
 * description only when Pb.Dp does not hold for it.
 */
namespace ibe160C {
	internal class Ivu : uK {
		private string errorCode = "";
		
		private string description = "";
		
		private string shortDescription = "";
		
		private string refToMessageInError = "";
		
		private string category = "Communication";
		
		private string origin = "ebms";
		
		private string errorDetail = "";
		
		private int severity = 0;
		
		private bool active = true;
		
		public Ivu() {
		}
		
		public Ivu(string code, int level) : this(code, level, "", "") {
		}
		
		/// <summary>
		/// Sets only code, severity, message reference and short description; every other field
		/// keeps its default, so category and origin stay Communication and ebms.
		/// </summary>
		public Ivu(string code, int level, string refMessage, string shortText) {
			this.errorCode = code;
			this.severity = level;
			this.refToMessageInError = refMessage;
			this.shortDescription = shortText;
		}
		
		public string w() {
			return this.category;
		}
		
		public void b(string value) {
			this.category = value;
		}
		
		public string S() {
			return this.errorCode;
		}
		
		public void A(string value) {
			this.errorCode = value;
		}
		
		public string i() {
			return this.description;
		}
		
		public void v(string value) {
			this.description = value;
		}
		
		public string l() {
			return this.refToMessageInError;
		}
		
		public void l(string value) {
			this.refToMessageInError = value;
		}
		
		public string q() {
			return this.origin;
		}
		
		public void C(string value) {
			this.origin = value;
		}
		
		public string d() {
			return this.errorDetail;
		}
		
		public void n(string value) {
			this.errorDetail = value;
		}
		
		public int b() {
			return this.severity;
		}
		
		public void w(int value) {
			this.severity = value;
		}
		
		public string j() {
			return this.shortDescription;
		}
		
		public void q(string value) {
			this.shortDescription = value;
		}
		
		public bool P() {
			return this.active;
		}
		
		public void P(bool value) {
			this.active = value;
		}
		
		public override string ToString() {
			string[] parts = new string[6];
			parts[0] = "errorCode: ";
			parts[1] = this.S();
			parts[2] = ", severity: ";
			parts[3] = As4EngineBase.AK(this.b());
			parts[4] = (Pb.Dp(this.j()) ? "" : (", ShortDescription: " + this.j()));
			parts[5] = (Pb.Dp(this.i()) ? "" : (", Description: " + this.i()));
			return string.Concat(parts);
		}
	}
}
