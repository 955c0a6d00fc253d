using System;
using System.Globalization;
using SBOfficeXMLCore;
using SBXMLCore;

namespace SBOffice
{
	/// <summary>
	/// A fixed document of an XPS package (absent from the first commit), written from the XPS document that lists
	/// them: its part URI and its pages (the FixedDocument part's PageContent entries, read by ExtractPageInfos).
	/// </summary>
	public class TElOfficeOpenXPSFixedDocument : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElOfficeOpenXPSDocument FDocument;
		protected internal string FURI = "";
		protected internal TElXMLDOMDocument FXML;
		protected internal TElOfficeXMLFixedDocument FFixed = new TElOfficeXMLFixedDocument();

		public TElOfficeOpenXPSFixedDocument(TElOfficeOpenXPSDocument Document) : base()
		{
			FDocument = Document;
		}

		public string URI { get { return FURI; } }

		public int Count { get { return FFixed.Count; } }

		/// <summary>A page as the fixed document names it (its Source relative to the fixed document part).</summary>
		public TElOfficeXMLPageContent this[int Index] { get { return FFixed[Index]; } }

		/// <summary>Reads the pages of the fixed document part (a missing part has none).</summary>
		protected internal void ExtractPageInfos()
		{
			FFixed.Clear();
			SBOfficePackage.TElOfficePackagePart Part = FDocument.Package.GetPart(FURI);
			if (Part == null)
				return;
			System.IO.Stream Stream = Part.GetStream();
			try
			{
				Stream.Position = 0;
				FXML = new TElXMLDOMDocument();
				FXML.LoadFromStream(Stream);
				FFixed.LoadFromXML(FXML.DocumentElement);
			}
			finally
			{
				Part.CloseStream();
			}
		}
	}

	/// <summary>
	/// A signature definition (spot) of an XPS document (absent from the first commit), written from the XPS document and
	/// the XPS signature handler: the spot's id (a GUID), its page and position, the intent, signer, location and
	/// sign-by time; a signature handler is attached to it by the spot id.
	/// </summary>
	public class TElOfficeOpenXPSSignatureDefinition : TElOfficeOpenXMLSignatureView
	{
		protected internal string FSpotID = "";
		protected internal string FIntent = "";
		protected internal string FPageURI = "";
		protected internal string FSignBy = "";
		protected internal string FSigningLocation = "";
		protected internal string FSignerName = "";
		protected internal double FStartX;
		protected internal double FStartY;

		public TElOfficeOpenXPSSignatureDefinition(TElOfficeOpenXMLPackage APackage) : base(APackage) { }

		public string SpotID { get { return FSpotID; } }

		public Guid SpotIDGUID
		{
			get { return new Guid(FSpotID); }
			set { FSpotID = value.ToString(); }
		}

		public string Intent { get { return FIntent; } set { FIntent = value; } }
		public string SignerName { get { return FSignerName; } set { FSignerName = value; } }
		public string SigningLocation { get { return FSigningLocation; } set { FSigningLocation = value; } }
		public string PageURI { get { return FPageURI; } set { FPageURI = value; } }
		public double StartX { get { return FStartX; } set { FStartX = value; } }
		public double StartY { get { return FStartY; } set { FStartY = value; } }
		public string SignBy { get { return FSignBy; } }

		public DateTime SignByUTC
		{
			get
			{
				DateTime Result;
				return DateTime.TryParse(FSignBy, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out Result) ? Result : DateTime.MinValue;
			}
			set { FSignBy = value.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture); }
		}
	}
}
