using System;
using System.ComponentModel;
namespace nsoftware.InEDI {
	public class RnifsenderConnectedEventArgs : System.EventArgs {
		/// <summary>
		/// Encoding used to turn the byte properties into text; null leaves the choice to the
		/// decoder.
		/// </summary>
		internal string Charset = null;
		
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode;

		public string Description {
			get { return _Description; }
		}
		internal string _Description;
		
		public RnifsenderConnectedEventArgs()  {}
	}

	public class RnifsenderDisconnectedEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode;

		public string Description {
			get { return _Description; }
		}
		internal string _Description;
		
		public RnifsenderDisconnectedEventArgs()  {}
	}

	public class RnifsenderEndTransferEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public int Direction {
			get { return _Direction; }
		}
		internal int _Direction;
		
		public RnifsenderEndTransferEventArgs()  {}
	}

	public class RnifsenderErrorEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode;

		public string Description {
			get { return _Description; }
		}
		internal string _Description;
		
		public RnifsenderErrorEventArgs()  {}
	}

	public class RnifsenderHeaderEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public string Field {
			get { return _Field; }
		}
		internal string _Field;

		public string Value {
			get { return _Value; }
		}
		internal string _Value;
		
		public RnifsenderHeaderEventArgs()  {}
	}

	public class RnifsenderSSLServerAuthenticationEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}
		internal byte[] _CertEncodedB;

		/// <summary>
		/// Decoded from CertEncodedB with Charset on every read.
		/// </summary>
		public string CertEncoded {
			get { return ibe160C.Kb.U(CertEncodedB, Charset); }
		}

		public string CertSubject {
			get { return _CertSubject; }
		}
		internal string _CertSubject;

		public string CertIssuer {
			get { return _CertIssuer; }
		}
		internal string _CertIssuer;

		public string Status {
			get { return _Status; }
		}
		internal string _Status;

		/// <summary>
		/// The only settable property in these event arguments, so a handler can give its decision
		/// back to the sender.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		internal bool _Accept;
		
		public RnifsenderSSLServerAuthenticationEventArgs()  {}
	}

	public class RnifsenderSSLStatusEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public string Message {
			get { return _Message; }
		}
		internal string _Message;
		
		public RnifsenderSSLStatusEventArgs()  {}
	}

	public class RnifsenderSetCookieEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public string Name {
			get { return _Name; }
		}
		internal string _Name;

		public string Value {
			get { return _Value; }
		}
		internal string _Value;

		public string Expires {
			get { return _Expires; }
		}
		internal string _Expires;

		public string Domain {
			get { return _Domain; }
		}
		internal string _Domain;

		public string Path {
			get { return _Path; }
		}
		internal string _Path;

		public bool Secure {
			get { return _Secure; }
		}
		internal bool _Secure;
		
		public RnifsenderSetCookieEventArgs()  {}
	}

	public class RnifsenderStartTransferEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public int Direction {
			get { return _Direction; }
		}
		internal int _Direction;
		
		public RnifsenderStartTransferEventArgs()  {}
	}

	public class RnifsenderTransferEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public int Direction {
			get { return _Direction; }
		}
		internal int _Direction;

		public long BytesTransferred {
			get { return _BytesTransferred; }
		}
		internal long _BytesTransferred;

		public int PercentDone {
			get { return _PercentDone; }
		}
		internal int _PercentDone;

		/// <summary>
		/// Raw bytes of the data in this transfer step; Text decodes them with Charset.
		/// </summary>
		public byte[] TextB {
			get { return _TextB; }
		}
		internal byte[] _TextB;

		public string Text {
			get { return ibe160C.Kb.U(TextB, Charset); }
		}
		
		public RnifsenderTransferEventArgs()  {}
	}

	public class RnifsenderRedirectEventArgs : System.EventArgs {
		internal string Charset = null;

		public string Location {
			get { return _Location; }
		}
		internal string _Location;

		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		internal bool _Accept;

		public RnifsenderRedirectEventArgs()  {}
	}

	// Enums name only the members the code names; other values are taken as numbers.
	public enum RnifsenderEncryptionTypes {
		etNoEncryption = 0
	}

	public enum RnifsenderGlobalUsageCodes {
		gucTest = 0
	}

	public enum RnifsenderResponseTypes {
		rtSync = 0
	}

	/// <summary>0 is RNIF 1.1 (RnifSenderEngine.F()).</summary>
	public enum RnifsenderRNIFVersions {
		v1 = 0
	}

	/// <summary>A file attached to the RNIF message; wraps the engine's part IEq.</summary>
	public sealed class RNIFAttachment {
		private ibe160C.IEq obj;

		internal RNIFAttachment(ibe160C.IEq obj) {
			this.obj = obj;
		}

		internal ibe160C.IEq Unwrap() {
			return obj;
		}
	}

	/// <summary>The attachments of the message (a view over the engine's list).</summary>
	public sealed class RNIFAttachmentList : System.Collections.ObjectModel.Collection<RNIFAttachment> {
		internal RNIFAttachmentList(ibe160C.EngineArrayList list, bool readOnly)
			: base(new EngineList<RNIFAttachment>(list, readOnly, item => new RNIFAttachment((ibe160C.IEq)item), a => a.Unwrap())) {
		}
	}

	/// <summary>A quality of service constraint; wraps the engine's IJA.</summary>
	public sealed class QOSSpecification {
		private ibe160C.IJA obj;

		internal QOSSpecification(ibe160C.IJA obj) {
			this.obj = obj;
		}

		internal ibe160C.IJA Unwrap() {
			return obj;
		}
	}

	/// <summary>The QOS constraints of the message (a view over the engine's list).</summary>
	public sealed class QOSSpecificationList : System.Collections.ObjectModel.Collection<QOSSpecification> {
		internal QOSSpecificationList(ibe160C.EngineArrayList list, bool readOnly)
			: base(new EngineList<QOSSpecification>(list, readOnly, item => new QOSSpecification((ibe160C.IJA)item), q => q.Unwrap())) {
		}
	}

	public class InEDIRnifsenderException : InEDIException {
		internal InEDIRnifsenderException(ibe160C.EdiEngineException e) : base(e) {
		}
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutRnifsenderTypeEditor : ibe160C.I {
		public override Object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, Object value) {
			return be(89, context, provider, value);
		}
	}

	/// <summary>Supplies licences for Rnifsender (id 89), as the other providers do.</summary>
	internal sealed class RnifsenderExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			if (context == null) return null;
			int trialStatus = 0;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string rtk = null;
				try {
					rtk = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {}
				if (rtk != null) {
					((Rnifsender)instance).RuntimeLicense = rtk;
					return new ibe160C.Y(System.Text.Encoding.Default.GetBytes(rtk + "\0"));
				}
			}
			string key = null;
			try {
				key = ibe160C.n.E(89, type, ref trialStatus);
			} catch (Exception) {}
			if (key != null) context.SetSavedLicenseKey(type, key);
			return new ibe160C.Y(null);
		}
	}
}
