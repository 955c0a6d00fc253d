using System;
using System.Drawing;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.MessagePart event. 
	///</summary>
	public class IMAPMessagePartEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// Ids, names and header values are kept as raw strings. This class does not parse
		/// Parameters or ContentType.
		/// </summary>
		internal string _PartId;
		
		/// <summary>
		/// A byte count held in a long, so a value above 2,147,483,647 still fits.
		/// </summary>
		internal long _Size;
		
		internal string _ContentType;
		
		internal string _FileName;
		
		internal string _ContentEncoding;
		
		internal string _Parameters;
		
		internal string _MultipartMode;
		
		internal string _ContentId;
		
		internal string _ContentDisposition;
		

		// The part's MIME part id.
		public string PartId { get { return _PartId; } }

		// The part's size in bytes.
		public long Size { get { return _Size; } }

		// The part's content type.
		public string ContentType { get { return _ContentType; } }

		// The part's file name.
		public string FileName { get { return _FileName; } }

		// The part's content encoding.
		public string ContentEncoding { get { return _ContentEncoding; } }

		// The part's parameters.
		public string Parameters { get { return _Parameters; } }

		// The part's multipart mode.
		public string MultipartMode { get { return _MultipartMode; } }

		// The part's content id.
		public string ContentId { get { return _ContentId; } }

		// The part's content disposition.
		public string ContentDisposition { get { return _ContentDisposition; } }


      /// <summary>
      /// A new instance holds null strings and zero Size until filled within the assembly.
      /// </summary>
      public IMAPMessagePartEventArgs() {}
	}
}
