using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A container that stores an integer code and its bytes, with optional related containers.
	/// </summary>
	internal class ProtocolError {
		/// <summary>The code.</summary>
		public int Code;
		/// <summary>The bytes that may be assigned to the code.</summary>
		public byte[] Data;

		/// <summary>
		/// All related containers start null. Only Code and Data are set by the constructor.
		/// </summary>
		public PaDataList PaData;

		public CredentialList Credentials;

		public ToggleState Flag;

		public TypedKey Key;

		public Message Message;

		public SectionHolder Section;

		public TypedKey SessionKey;

		public EnvelopeHolder Envelope;

		public MessageWrapper Wrapper;

		public ClientContext Context;

		public PrincipalInfo Info;

		public TransmitState Settings;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProtocolError"/> class.
		/// </summary>
		public ProtocolError() {
		}

		/// <summary>
		/// Create a new container from integer code and bytes.
		/// </summary>
		public ProtocolError(int code, byte[] data) {
			Code = code;
			// The array reference is stored as given, so later changes to it show here.
			Data = data;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString() {
			
			// Uses the name for Code and appends "[Empty]" when Data is null or zero length.
			string s = ErrorNames.GetName(Code);
			if (Data == null || Data.Length == 0) {
				s += "[Empty]";
			}
			return s;
		}
	}
}
