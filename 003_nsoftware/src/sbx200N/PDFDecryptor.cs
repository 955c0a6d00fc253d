/*
 * Decrypts a PDF document. Decrypt clears the output buffer, and LoadDocument builds a
 * TElPDFDocument, wires its decryption-info and temporary-stream callbacks and opens the input.
 * The inherited T step then runs, and CloseDocument closes the document with a success flag and
 * passes it through Di.L. Library callbacks arrive through the os and e overrides and go to the
 * event sink when one was supplied. The bad signature list lives as long as the component and is
 * handed to Di.L in oh.
 */
using System;
using SBPDF;

namespace sbx200N
{
	[fW("PDFDecryptor", 2054, "")]
	public class PDFDecryptor : vXc
	{
		/// <summary>
		/// Set only when the constructor's _Event is a vXU; while it is null, every Fire call in
		/// this class is skipped.
		/// </summary>
		protected vXU eventSink;
		protected Zc badSignatureList;

		protected override void os(bool[] cancel)
		{
			if (eventSink != null)
				eventSink.FireDecryptionInfoNeeded(cancel);
		}

		protected override void e(string recipient, byte[] issuer, byte[] serialNumber, bool found)
		{
			if (eventSink != null)
				eventSink.FireRecipientFound(recipient, issuer, serialNumber, found);
		}

		protected void LoadDocument()
		{
			V();
			dtu = new SBPDF.TElPDFDocument();
			object item;
			try
			{
				dtu.OwnActivatedSecurityHandlers = true;
				// Handlers are attached before Open so that callbacks raised while the file is
				// being opened reach this component.
				dtu.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(w);
				dtu.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(T);
				dtu.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(T);
				O(0, "CPDFDecryptor.BeforeOpenDocument.PDFDocument", dtu);
				dtu.Open(dtv);
				O(0, "CPDFDecryptor.AfterOpenDocument.PDFDocument", dtu);
			}
			catch (Exception ex)
			{
				// On an open failure, the document and dur both go through Di.L and b(false) runs
				// before fQ.S receives the exception.
				item = dtu;
				Di.L(ref item);
				dtu = (SBPDF.TElPDFDocument)item;
				b(false);
				item = dur;
				Di.L(ref item);
				dur = (SBCustomCertStorage.TElCustomCertStorage)item;
				fQ.S(ex, "Failed to load the file");
			}
			// A file that is neither encrypted nor already decrypted is rejected after the same
			// cleanup.
			if (!dtu.Encrypted && !dtu.Decrypted)
			{
				item = dtu;
				Di.L(ref item);
				dtu = (SBPDF.TElPDFDocument)item;
				b(false);
				item = dur;
				Di.L(ref item);
				dur = (SBCustomCertStorage.TElCustomCertStorage)item;
				Di.w(26214403, "The file is not encrypted");
			}
		}

		protected void CloseDocument(bool success)
		{
			try
			{
				try
				{
					dtu.Close(success);
				}
				catch (Exception ex)
				{
					// A failed Close downgrades success, so the finally block passes false to b.
					success = false;
					fQ.S(ex, "Failed to save the file");
				}
			}
			finally
			{
				object item = dtu;
				Di.L(ref item);
				dtu = (SBPDF.TElPDFDocument)item;
				item = dur;
				Di.L(ref item);
				dur = (SBCustomCertStorage.TElCustomCertStorage)item;
				b(success);
			}
		}

		public string InFile
		{
			get
			{
				return dtx;
			}

			set
			{
				dtx = value;
			}
		}

		public System.IO.Stream InStream
		{
			get
			{
				return dtz;
			}
			set
			{
				dtz = value;
			}
		}

		public byte[] OutBuffer
		{
			get
			{
				return dub;
			}
		}

		public Zc BadSignatureList
		{
			get
			{
				return badSignatureList;
			}
		}

		public PDFDecryptor(object _Event, object _Owner) : base(_Event, _Owner)
		{
			if (_Event is vXU)
				eventSink = (vXU)_Event;
			badSignatureList = new Zc();
			viv.I();
			AZ.D().x();
		}

		public override void oh()
		{
			object item = badSignatureList;
			Di.L(ref item);
			badSignatureList = (Zc)item;
			base.oh();
		}

		[fZ("Decrypt")]
		public void Decrypt()
		{
			// success stays false if T or the notification throws, so CloseDocument receives false
			// in that case.
			bool success = false;
			dub = Di.w();
			this.LoadDocument();
			try
			{
				this.T();
				if (eventSink != null)
					eventSink.FireNotification("DocumentLoaded", "");
				success = true;
			}
			finally
			{
				this.CloseDocument(success);
			}
		}

		public override Dr.Az oB()
		{
			return PDFDecryptor.ComponentClass.Instance;
		}

		public class ComponentClass : vXc.UU
		{
			internal static readonly PDFDecryptor.ComponentClass Instance;

			static ComponentClass()
			{
				Instance = new PDFDecryptor.ComponentClass();
			}

			public override System.Type oR()
			{
				return typeof(PDFDecryptor);
			}

			public override object C(object _Event, object _Owner)
			{
				return new PDFDecryptor(_Event, _Owner);
			}
		}
	}
}
