namespace ibe160C {
	// MIME entity whose parts are created as attachment parts
	internal sealed class IEg: MimeMessage {
		/// <summary>
		/// Parts made while parsing become attachment objects, so the service header can read them
		/// as attachments
		/// </summary>
		public IEg(object owner): base(null, owner) { }
		/// <summary>
		/// Called for each new part while parsing; the part is marked as parsed and owned by this
		/// entity
		/// </summary>
		protected internal override MimePart Ez() {
			return new IEq(false, (MimeMessage)this);
		}
	}
}
