using System.Collections.Generic;
using System.IO;
using SBOfficeCommon;
using SBOfficePackage;
using SBOfficeSecurity;
using SBXMLCore;

namespace SBOffice
{
	/// <summary>
	/// The OpenDocument document (absent from the first commit), written from its callers (the office document's signing
	/// side and the Office signer/verifier engines): an ODF package whose XML-DSig signatures are the Signature elements
	/// of META-INF/documentsignatures.xml (ODF 1.2 part 3, 4.2), one TElOpenOfficeSignatureHandler each. A signature
	/// is added to that entry when its handler signs; Close writes the package back into the stream.
	/// </summary>
	public class TElOpenOfficeDocument : SBBaseClasses.TSBDisposableBase
	{
		public const string SignaturesPath = "META-INF/documentsignatures.xml";
		public const string SignaturesNamespace = "urn:oasis:names:tc:opendocument:xmlns:digitalsignature:1.0";

		protected internal TElOpenOfficePackage FPackage;
		protected internal TElXMLDOMDocument FSignatures;
		protected internal List<TElOpenOfficeSignatureHandler> FSignatureHandlers = new List<TElOpenOfficeSignatureHandler>();

		public TElOpenOfficePackage Package { get { return FPackage; } }

		public void Open(Stream Stream, bool OwnStream, bool ReadOnly)
		{
			TElOpenOfficePackage Pkg = new TElOpenOfficePackage();
			Pkg.Open(Stream, OwnStream, ReadOnly);
			Open(Pkg);
		}

		/// <summary>Takes an opened package and loads the signatures it holds.</summary>
		public void Open(TElOpenOfficePackage Package)
		{
			FPackage = Package;
			byte[] Data = Package.ReadEntry(SignaturesPath);
			if (Data == null)
				return;
			FSignatures = new TElXMLDOMDocument();
			FSignatures.LoadFromStream(new MemoryStream(Data));
			for (TElXMLDOMNode N = FSignatures.DocumentElement.FirstChild; N != null; N = N.NextSibling)
				if (N is TElXMLDOMElement && ((TElXMLDOMElement)N).LocalName == "Signature")
				{
					TElOpenOfficeSignatureHandler Handler = new TElOpenOfficeSignatureHandler(null);
					Handler.LoadFromElement(this, (TElXMLDOMElement)N);
					FSignatureHandlers.Add(Handler);
				}
		}

		/// <summary>The document-signatures element new signatures go into (created with the entry).</summary>
		protected internal TElXMLDOMElement SignaturesElement
		{
			get
			{
				if (FSignatures == null)
				{
					FSignatures = new TElXMLDOMDocument();
					TElXMLDOMElement Root = FSignatures.CreateElementNS(SignaturesNamespace, "document-signatures");
					Root.SetAttribute("version", "1.2");
					FSignatures.AppendChild(Root);
				}
				return FSignatures.DocumentElement;
			}
		}

		/// <summary>Writes the signatures entry (deleted when no signature is left).</summary>
		protected internal void SaveSignatures()
		{
			if (FSignatures == null || FSignatureHandlers.Count == 0)
			{
				FPackage.DeleteStream(SignaturesPath);
				FSignatures = null;
				return;
			}
			MemoryStream S = new MemoryStream();
			FSignatures.SaveToStream(S);
			FPackage.WriteEntry(SignaturesPath, S.ToArray());
		}

		public bool Signable { get { return FPackage != null && !FPackage.IsReadOnly; } }

		public bool IsSigned { get { return FSignatureHandlers.Count > 0; } }

		public int SignatureHandlerCount { get { return FSignatureHandlers.Count; } }

		public TElOpenOfficeSignatureHandler this[int Index]
		{
			get
			{
				if (Index < 0 || Index >= FSignatureHandlers.Count)
					throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
				return FSignatureHandlers[Index];
			}
		}

		public int AddSignature(TElOpenOfficeSignatureHandler Handler)
		{
			Handler.Reset();
			Handler.FDocument = this;
			FSignatureHandlers.Add(Handler);
			return FSignatureHandlers.Count - 1;
		}

		public void RemoveSignature(int Index)
		{
			TElOpenOfficeSignatureHandler Handler = this[Index];
			if (Handler.FSignatureElement != null)
				Handler.FSignatureElement.ParentNode.RemoveChild(Handler.FSignatureElement);
			FSignatureHandlers.RemoveAt(Index);
			SaveSignatures();
		}

		public void Close()
		{
			if (FPackage == null)
				return;
			FPackage.Flush();
			FPackage.Close();
			FPackage = null;
			FSignatures = null;
			FSignatureHandlers.Clear();
		}
	}
}
