using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Fires when a certificate or CRL needs to be downloaded.</summary>
	public class PDFVerifierChainElementDownloadEventArgs : EventArgs
	{
		/// <summary>
		/// The fields are internal so the component can fill them in before the event is raised; a
		/// handler sees them only through the public properties.
		/// </summary>
		internal string Charset;
		internal int _Kind;
		internal string _CertRDN;
		internal string _CACertRDN;
		internal string _Location;
		internal int _Action;

		/// <summary>
		///   Holds the value of the chain element being downloaded.
		/// </summary>
		public int Kind
		{
			get { return _Kind; }
		}

		/// <summary>
		///   Contains the subject name of the certificate being downloaded.
		/// </summary>
		public string CertRDN
		{
			get { return _CertRDN; }
		}

		/// <summary>
		///   Contains the subject name of the certificate that issued the certificate or CRL being downloaded.
		/// </summary>
		public string CACertRDN
		{
			get { return _CACertRDN; }
		}

		/// <summary>
		///   Contains the location of the resource to be downloaded.
		/// </summary>
		public string Location
		{
			get { return _Location; }
		}

		/// <summary>
		///   Specifies the action to be taken by the component after the event is processed by the application.
		/// </summary>
		public int Action
		{
			// Action is the only member a handler can write, and the component reads it back after
			// the handler returns to choose what to do next.
			get { return _Action; }
			set { _Action = value; }
		}
	}
#pragma warning restore
}
