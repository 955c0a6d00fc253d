using System.Collections.Generic;
using SBXMLCore;

namespace SBOfficeXMLCore
{
	/// <summary>Whether a relationship targets a part of the package or an outside resource (absent from the first
	/// commit, named by the package, the Open XML package and the signature handler).</summary>
	public enum TSBOfficeOpenXMLTargetMode : int
	{
		Internal,
		External,
	}

	/// <summary>
	/// The OPC relationship model (absent from the first commit), written from its callers (the package, the Open XML
	/// document/package and the signature handlers): a Relationships element of the package relationships namespace
	/// holding Relationship elements (Id, Type, Target, TargetMode); Add/Delete/Clear mark the list modified so the
	/// package writes it back on Flush.
	/// </summary>
	public class TElOfficeOpenXMLRelationship
	{
		public string ID;
		public string RelationshipType;
		public string Target;
		public TSBOfficeOpenXMLTargetMode TargetMode;
	}

	public class TElOfficeOpenXMLRelationships : TElXMLCustomElement
	{
		public const string RelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";

		protected internal List<TElOfficeOpenXMLRelationship> FList = new List<TElOfficeOpenXMLRelationship>();

		public bool IsModified;

		public int Count { get { return FList.Count; } }

		public TElOfficeOpenXMLRelationship this[int Index] { get { return FList[Index]; } }

		public int Add(string ID, string Target, string RelationshipType)
		{
			TElOfficeOpenXMLRelationship R = new TElOfficeOpenXMLRelationship();
			R.ID = ID;
			R.Target = Target;
			R.RelationshipType = RelationshipType;
			R.TargetMode = TSBOfficeOpenXMLTargetMode.Internal;
			FList.Add(R);
			IsModified = true;
			return FList.Count - 1;
		}

		public void Delete(int Index)
		{
			FList.RemoveAt(Index);
			IsModified = true;
		}

		public override void Clear()
		{
			base.Clear();
			FList.Clear();
			IsModified = false;
		}

		public TElOfficeOpenXMLRelationship GetRelationshipByType(string RelationshipType)
		{
			foreach (TElOfficeOpenXMLRelationship R in FList)
				if (R.RelationshipType == RelationshipType)
					return R;
			return null;
		}

		public TElOfficeOpenXMLRelationship GetRelationshipById(string ID)
		{
			foreach (TElOfficeOpenXMLRelationship R in FList)
				if (R.ID == ID)
					return R;
			return null;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			FXMLElement = Element;
			if (Element == null || Element.LocalName != "Relationships" || Element.NamespaceURI != RelationshipsNamespace)
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Invalid relationships element");
			for (TElXMLDOMNode N = Element.FirstChild; N != null; N = N.NextSibling)
			{
				TElXMLDOMElement E = N as TElXMLDOMElement;
				if (E == null || E.LocalName != "Relationship")
					continue;
				Add(E.GetAttribute("Id"), E.GetAttribute("Target"), E.GetAttribute("Type"));
				if (E.GetAttribute("TargetMode") == "External")
					FList[FList.Count - 1].TargetMode = TSBOfficeOpenXMLTargetMode.External;
			}
			IsModified = false;
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Root = Document.CreateElementNS(RelationshipsNamespace, "Relationships");
			foreach (TElOfficeOpenXMLRelationship R in FList)
			{
				TElXMLDOMElement E = Document.CreateElementNS(RelationshipsNamespace, "Relationship");
				E.SetAttribute("Id", R.ID);
				E.SetAttribute("Type", R.RelationshipType);
				E.SetAttribute("Target", R.Target);
				if (R.TargetMode == TSBOfficeOpenXMLTargetMode.External)
					E.SetAttribute("TargetMode", "External");
				Root.AppendChild(E);
			}
			FXMLElement = Root;
			return Root;
		}
	}

	/// <summary>
	/// The [Content_Types].xml model (absent from the first commit), written from the package that reads and writes it:
	/// Default (extension) and Override (part name) entries; adding or changing an entry marks the model modified.
	/// </summary>
	public class TElOfficeOpenXMLDefault
	{
		internal TElOfficeOpenXMLContentTypes FOwner;
		string FContentType;
		public string Extension;
		public string ContentType { get { return FContentType; } set { FContentType = value; if (FOwner != null) FOwner.IsModified = true; } }
	}

	public class TElOfficeOpenXMLOverride
	{
		internal TElOfficeOpenXMLContentTypes FOwner;
		string FContentType;
		public string PartName;
		public string ContentType { get { return FContentType; } set { FContentType = value; if (FOwner != null) FOwner.IsModified = true; } }
	}

	public class TElOfficeOpenXMLContentTypeList<T> where T : class
	{
		internal TElOfficeOpenXMLContentTypes FOwner;
		internal List<T> FList = new List<T>();

		public int Count { get { return FList.Count; } }

		public T this[int Index] { get { return FList[Index]; } }

		public int Add(T Item)
		{
			if (Item is TElOfficeOpenXMLDefault)
				(Item as TElOfficeOpenXMLDefault).FOwner = FOwner;
			else if (Item is TElOfficeOpenXMLOverride)
				(Item as TElOfficeOpenXMLOverride).FOwner = FOwner;
			FList.Add(Item);
			FOwner.IsModified = true;
			return FList.Count - 1;
		}
	}

	public class TElOfficeOpenXMLContentTypes : TElXMLCustomElement
	{
		public const string ContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";

		public bool IsModified;

		public readonly TElOfficeOpenXMLContentTypeList<TElOfficeOpenXMLDefault> Defaults = new TElOfficeOpenXMLContentTypeList<TElOfficeOpenXMLDefault>();

		public readonly TElOfficeOpenXMLContentTypeList<TElOfficeOpenXMLOverride> Overrides = new TElOfficeOpenXMLContentTypeList<TElOfficeOpenXMLOverride>();

		public TElOfficeOpenXMLContentTypes()
		{
			Defaults.FOwner = this;
			Overrides.FOwner = this;
		}

		public override void Clear()
		{
			base.Clear();
			Defaults.FList.Clear();
			Overrides.FList.Clear();
			IsModified = false;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			FXMLElement = Element;
			if (Element == null || Element.LocalName != "Types" || Element.NamespaceURI != ContentTypesNamespace)
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Invalid content types element");
			for (TElXMLDOMNode N = Element.FirstChild; N != null; N = N.NextSibling)
			{
				TElXMLDOMElement E = N as TElXMLDOMElement;
				if (E == null)
					continue;
				if (E.LocalName == "Default")
				{
					TElOfficeOpenXMLDefault D = new TElOfficeOpenXMLDefault();
					D.Extension = E.GetAttribute("Extension");
					D.ContentType = E.GetAttribute("ContentType");
					Defaults.Add(D);
				}
				else if (E.LocalName == "Override")
				{
					TElOfficeOpenXMLOverride O = new TElOfficeOpenXMLOverride();
					O.PartName = E.GetAttribute("PartName");
					O.ContentType = E.GetAttribute("ContentType");
					Overrides.Add(O);
				}
			}
			IsModified = false;
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Root = Document.CreateElementNS(ContentTypesNamespace, "Types");
			foreach (TElOfficeOpenXMLDefault D in Defaults.FList)
			{
				TElXMLDOMElement E = Document.CreateElementNS(ContentTypesNamespace, "Default");
				E.SetAttribute("Extension", D.Extension);
				E.SetAttribute("ContentType", D.ContentType);
				Root.AppendChild(E);
			}
			foreach (TElOfficeOpenXMLOverride O in Overrides.FList)
			{
				TElXMLDOMElement E = Document.CreateElementNS(ContentTypesNamespace, "Override");
				E.SetAttribute("PartName", O.PartName);
				E.SetAttribute("ContentType", O.ContentType);
				Root.AppendChild(E);
			}
			FXMLElement = Root;
			return Root;
		}
	}

	/// <summary>
	/// The core properties part's content (absent from the first commit): the package only reads it, keeps it, and
	/// writes it back when modified, so the element is held as loaded (a copy in the model's own document).
	/// </summary>
	public class TElOfficeOpenXMLCoreProperties : TElXMLCustomElement
	{
		protected internal TElXMLDOMDocument FDocument;
		protected internal TElXMLDOMElement FProperties;

		public bool IsModified;

		public override void Clear()
		{
			base.Clear();
			FProperties = null;
			IsModified = false;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			FXMLElement = Element;
			FDocument = new TElXMLDOMDocument();
			FProperties = Element == null ? null : (TElXMLDOMElement)Element.CloneNode(true, FDocument);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			FXMLElement = FProperties == null ? null : (TElXMLDOMElement)FProperties.CloneNode(true, Document);
			return FXMLElement;
		}
	}
}
