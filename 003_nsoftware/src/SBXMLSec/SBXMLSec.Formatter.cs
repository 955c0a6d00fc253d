/*
 * Lets callers hook into XML building by tracking the current element depth and a slash-separated
 * path of prefixed element names while elements and text are appended or inserted. Each override
 * first checks whether the matching event handler is assigned, and falls back to the base
 * formatter when it is not. When a handler is set, the override extends FPath with the parent's
 * name and raises FLevel, calls the handler, then restores both in a finally block. Only after
 * that does it place the handler's returned text around the child. InternalPush, InternalPop and
 * InternalClear keep the same path and level state for callers that walk the tree themselves.
 */
using SBDumper;
using SBUtils;
using SBStrUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLSec;

namespace SBXMLSec 
{
	// --------------- TElXMLFormatter ---------------
	public class TElXMLFormatter : SBXMLCore.TElXMLCustomFormatter
	{
		/// <summary>
		/// Nesting depth reported to the handlers; each override raises it by one around its
		/// handler call and lowers it again afterwards.
		/// </summary>
		protected internal int FLevel;
		/// <summary>
		/// Names of the enclosing elements, each preceded by '/', for example
		/// "/ds:Signature/ds:SignedInfo"; starts empty and is restored to its earlier value after
		/// each override.
		/// </summary>
		protected internal string FPath;
		/// <summary>
		/// Optional handler called for each appended or inserted element; it may return text to
		/// place before the element and text to add at the end of it.
		/// </summary>
		protected internal  TSBXMLFormatElementEvent FOnFormatElement;
		/// <summary>
		/// Optional handler that may rewrite text before it is added, given the text type, level
		/// and path.
		/// </summary>
		protected internal  TSBXMLFormatTextEvent FOnFormatText;
		/// <summary>
		/// Builds the path segment for an element: a null element gives the empty XML string, and
		/// the signature, encryption, XAdES and related namespaces map to fixed prefixes. For
		/// example, LocalName "SignedInfo" in the signature namespace gives "ds:SignedInfo". Any
		/// other namespace falls back to NodeName, so a segment from an unlisted namespace depends
		/// on the prefix used in the document.
		/// </summary>
		protected internal string GetElementName(SBXMLCore.TElXMLDOMElement Element)
		{
			string Result;
			if (Element == null) {
				Result = SBXMLDefs.__Global.EmptyXMLString;
				return Result;
			}
			
			// Comparison is exact and case-sensitive, so a namespace URI differing by even a
			// trailing character falls through to NodeName.
			if (Element.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")
				Result = "ds:" + Element.LocalName;
			else if (Element.NamespaceURI == "http://www.w3.org/2001/04/xmlenc#")
				Result = "xenc:" + Element.LocalName;
			else if (Element.NamespaceURI == "http://www.w3.org/2002/07/decrypt#")
				Result = "http://www.w3.org/2002/07/decrypt#:" + Element.LocalName;
			else if (Element.NamespaceURI == "http://www.w3.org/2001/10/xml-exc-c14n#")
				Result = "ec:" + Element.LocalName;
			else if (Element.NamespaceURI == "http://www.w3.org/2002/06/xmldsig-filter2")
				Result = "xf:" + Element.LocalName;
			else if (Element.NamespaceURI == "http://uri.etsi.org/01903/v1.1.1#")
				Result = "xades_v111:" + Element.LocalName;
			else if (Element.NamespaceURI == "http://uri.etsi.org/01903/v1.2.2#")
				Result = "xades_v122:" + Element.LocalName;
			else if (Element.NamespaceURI == "http://uri.etsi.org/01903/v1.3.2#")
				Result = "xades_v132:" + Element.LocalName;
			else if (Element.NamespaceURI == "http://uri.etsi.org/01903/v1.4.1#")
				Result = "xades_v141:" + Element.LocalName;
			else
				Result = Element.NodeName;
			return Result;
		}

		/// <summary>
		/// Appends an existing DOM element under Parent and lets the element handler add
		/// surrounding text. With FPath "/ds:Signature", a parent named SignedInfo in the signature
		/// namespace and FLevel 1, the handler sees path "/ds:Signature/ds:SignedInfo" and level 2.
		/// FPath and FLevel are then back to "/ds:Signature" and 1 before any node is added.
		/// </summary>
		protected internal override void InternalAppendElement(SBXMLCore.TElXMLDOMElement Parent, SBXMLCore.TElXMLDOMElement Child)
		{
			if (FOnFormatElement != null)
			{
				string StartData = SBXMLDefs.__Global.EmptyXMLString;
				string EndData = SBXMLDefs.__Global.EmptyXMLString;
				string OldPath;
				// The old path is saved so that it can be restored even if the handler throws.
				OldPath = FPath;
				try
				{
					// A null Parent still adds a "/" with an empty segment here.
					FPath = FPath + "/" + GetElementName(Parent);
					FLevel++;
				  //DBG
				  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				  {
				    if (Child != null)
				      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				        "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Child: " + Child.NodeName);
				    if (Parent != null)
				      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				        "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Parent: " + Parent.NodeName);
				    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				      "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Path: " + FPath);
				    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				      "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Level: " + SBStrUtils.__Global.IntToStr(Level));
				  } //~DBG
				  try
					{
						// StartData and EndData start as the empty XML string; the handler may
						// replace them through ref.
						FOnFormatElement(this, Child, FLevel, FPath, ref StartData, ref EndData);
					}
					finally
					{
						// Restoring here rather than after the appends means the text placement
						// below runs at the caller's own depth.
						FPath = OldPath;
						FLevel--;
					}
					// StartData is added to Parent before Child is attached, so it lands in front
					// of the child among Parent's children.
					if (StartData != null && (StartData.Length) > 0)
						SBXMLUtils.__Global.AddTextToXMLElement(StartData, Parent);
					Parent.AppendChild(Child);
					// EndData goes inside Child after its existing content, not after the child in
					// Parent.
					if (EndData != null && (EndData.Length) > 0)
						SBXMLUtils.__Global.AddTextToXMLElement(EndData, Child);
				}
				finally
				{ //try
        	// The temporary strings are handed to ReleaseString in every case, including when the
        	// handler throws.
        	SBUtils.__Global.ReleaseString(ref StartData);
        	SBUtils.__Global.ReleaseString(ref EndData);
        	SBUtils.__Global.ReleaseString(ref OldPath);
				} //FINALLY
			}
			else
				base.InternalAppendElement(Parent, Child);
		}


		/// <summary>
		/// Builds the DOM element from a custom element and attaches it. The custom element's
		/// SaveToXML runs with this formatter while the level and path are already raised, so
		/// formatting calls it makes for nested content see the deeper path. It returns the built
		/// element, or null when SaveToXML produced none.
		/// </summary>
		protected internal override SBXMLCore.TElXMLDOMElement InternalAppendElement(SBXMLCore.TElXMLDOMElement Parent, SBXMLCore.TElXMLCustomElement Child, SBXMLCore.TElXMLDOMDocument Document)
		{
			SBXMLCore.TElXMLDOMElement Result;
			if (FOnFormatElement != null)
			{
			  string OldPath;
				string StartData = SBXMLDefs.__Global.EmptyXMLString;
				string EndData = SBXMLDefs.__Global.EmptyXMLString;
				OldPath = FPath;
				try
				{
					// A null Parent leaves the path unchanged here, unlike the other overrides,
					// which add an empty segment.
					if (Parent != null)
						FPath = FPath + "/" + GetElementName(Parent);
					FLevel++;
					try
					{
						Result = Child.SaveToXML(Document, this);
					  //DBG
					  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					  {
					    if (Result != null)
					      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
					        "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Child: " + Result.NodeName);
					    if (Parent != null)
					      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
					        "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Parent: " + Parent.NodeName);
					    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
					      "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Path: " + FPath);
					    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
					      "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Level: " + SBStrUtils.__Global.IntToStr(Level));
					  } //~DBG
					  // Returning from inside the try still runs both finally blocks, so the path
					  // and level are restored, the strings are released, and the handler is not
					  // called.
					  if (Result == null)
							return Result;
						FOnFormatElement(this, Result, FLevel, FPath, ref StartData, ref EndData);
					}
					finally
					{
						FPath = OldPath;
						FLevel--;
					}
					// Without a Parent the built element stays detached and StartData is dropped.
					// EndData is still added to the element itself.
					if (Parent != null)
					{
						if (StartData != null && (StartData.Length) > 0)
							SBXMLUtils.__Global.AddTextToXMLElement(StartData, Parent);
						Parent.AppendChild(Result);
					}
					if (EndData != null && (EndData.Length) > 0)
						SBXMLUtils.__Global.AddTextToXMLElement(EndData, Result);
				}
				finally
				{ //try
        	SBUtils.__Global.ReleaseString(ref StartData);
        	SBUtils.__Global.ReleaseString(ref EndData);
        	SBUtils.__Global.ReleaseString(ref OldPath);
				} //FINALLY
			}
			else
				Result = base.InternalAppendElement(Parent, Child, Document);
			return Result;
		}

		/// <summary>
		/// Appends a child element that carries text. This path is taken when either handler is
		/// set. The text is put into Child first, while the level and path are raised, so the
		/// element handler then sees the child with its text. If only the text handler is set, no
		/// element handler runs and StartData and EndData stay empty, so only the child is
		/// attached.
		/// </summary>
		protected internal override void InternalAppendElementWithText(SBXMLCore.TElXMLDOMElement Parent, SBXMLCore.TElXMLDOMElement Child, string ChildText, short ChildTextType)
		{
			if (FOnFormatElement != null || FOnFormatText != null)
			{
			  string OldPath;
				string StartData = SBXMLDefs.__Global.EmptyXMLString;
				string EndData = SBXMLDefs.__Global.EmptyXMLString;
				OldPath = FPath;
				try
				{
					FPath = FPath + "/" + GetElementName(Parent);
					FLevel++;
					try
					{
						// AppendText is given this formatter, so how the text is written follows
						// this formatter's settings.
						SBXMLCore.TElXMLCustomFormatter.AppendText(this, Child, ChildText, ChildTextType);
						if (FOnFormatElement != null)
						{
						  //DBG
						  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						  {
						    if (Child != null)
						      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
						        "SBXMLSec", "TElXMLFormatter", "InternalAppendElementWithText", "Child: " + Child.NodeName);
						    if (Parent != null)
						      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
						        "SBXMLSec", "TElXMLFormatter", "InternalAppendElementWithText", "Parent: " + Parent.NodeName);
						    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
						      "SBXMLSec", "TElXMLFormatter", "InternalAppendElementWithText", "Path: " + FPath);
						    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
						      "SBXMLSec", "TElXMLFormatter", "InternalAppendElementWithText", "Level: " + SBStrUtils.__Global.IntToStr(Level));
						  } //~DBG
						  FOnFormatElement(this, Child, FLevel, FPath, ref StartData, ref EndData);
						}
					}
					finally
					{
						FPath = OldPath;
						FLevel--;
					}
					// When Parent is null, Child keeps its text and any EndData but is not
					// attached anywhere.
					if (Parent != null)
					{
						if (StartData != null && (StartData.Length) > 0)
							SBXMLUtils.__Global.AddTextToXMLElement(StartData, Parent);
						Parent.AppendChild(Child);
					}
					if (EndData != null && (EndData.Length) > 0)
						SBXMLUtils.__Global.AddTextToXMLElement(EndData, Child);
				}
				finally
				{ //try
        	SBUtils.__Global.ReleaseString(ref StartData);
        	SBUtils.__Global.ReleaseString(ref EndData);
        	SBUtils.__Global.ReleaseString(ref OldPath);
				} //FINALLY
			}
			else
				base.InternalAppendElementWithText(Parent, Child, ChildText, ChildTextType);
		}


		/// <summary>
		/// Adds text to Parent after the text handler has had a chance to replace it. The handler
		/// receives a copy through NewText, so the caller's Text argument is left unchanged. The
		/// handler sees the path including Parent's own name, and the depth one deeper than the
		/// caller's.
		/// </summary>
		protected internal override void InternalAppendText(SBXMLCore.TElXMLDOMElement Parent, string Text, short TextType)
		{
			if (FOnFormatText != null)
			{
			  string OldPath;
				string NewText = Text;
				OldPath = FPath;
				try
				{
					FPath = FPath + "/" + GetElementName(Parent);
					FLevel++;
				  //DBG
				  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				  {
				    if (Parent != null)
				      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				        "SBXMLSec", "TElXMLFormatter", "InternalAppendText", "Parent: " + Parent.NodeName);
				    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				      "SBXMLSec", "TElXMLFormatter", "InternalAppendText", "Text: " + Text);
				    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				      "SBXMLSec", "TElXMLFormatter", "InternalAppendText", "Path: " + FPath);
				    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				      "SBXMLSec", "TElXMLFormatter", "InternalAppendText", "Level: " + SBStrUtils.__Global.IntToStr(Level));
				  } //~DBG
					try
					{
						FOnFormatText(this, ref NewText, TextType, FLevel, FPath);
					}
					finally
					{
						FPath = OldPath;
						FLevel--;
					}
					// The text is added even if the handler set NewText to an empty string; only
					// the base path is skipped.
					SBXMLUtils.__Global.AddTextToXMLElement(NewText, Parent);
				}
				finally
				{ //try
        	SBUtils.__Global.ReleaseString(ref NewText);
        	SBUtils.__Global.ReleaseString(ref OldPath);
				} //FINALLY
			}
			else
				base.InternalAppendText(Parent, Text, TextType);
		}

		/// <summary>
		/// Works like the element-append override, but places Child before ChildRef inside Parent.
		/// StartData goes before ChildRef as well, so the order among Parent's children becomes
		/// StartData, Child, ChildRef.
		/// </summary>
		protected internal override void InternalInsertBefore(SBXMLCore.TElXMLDOMElement Parent, SBXMLCore.TElXMLDOMNode ChildRef, SBXMLCore.TElXMLDOMElement Child)
		{
			if (FOnFormatElement != null)
			{
			  string OldPath;
				string StartData = SBXMLDefs.__Global.EmptyXMLString;
				string EndData = SBXMLDefs.__Global.EmptyXMLString;
				OldPath = FPath;
				try
				{
					FPath = FPath + "/" + GetElementName(Parent);
					FLevel++;
				  //DBG
				  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				  {
				    if (Child != null)
				      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				        "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Child: " + Child.NodeName);
				    if (ChildRef != null)
				      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				        "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "ChildRef: " + ChildRef.NodeName);
				    if (Parent != null)
				      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				        "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Parent: " + Parent.NodeName);
				    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				      "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Path: " + FPath);
				    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
				      "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Level: " + SBStrUtils.__Global.IntToStr(Level));
				  } //~DBG
					try
					{
						FOnFormatElement(this, Child, FLevel, FPath, ref StartData, ref EndData);
					}
					finally
					{
						FPath = OldPath;
						FLevel--;
					}
					// With a null Parent nothing is inserted, and only EndData is added to Child.
					if (Parent != null)
					{
						if (StartData != null && (StartData.Length) > 0)
							SBXMLUtils.__Global.InsertTextBeforeXMLElement(StartData, Parent, ChildRef);
						Parent.InsertBefore(Child, ChildRef);
					}
					if (EndData != null && (EndData.Length) > 0)
						SBXMLUtils.__Global.AddTextToXMLElement(EndData, Child);
				}
				finally
				{ //try
        	SBUtils.__Global.ReleaseString(ref StartData);
        	SBUtils.__Global.ReleaseString(ref EndData);
        	SBUtils.__Global.ReleaseString(ref OldPath);
				} //FINALLY
			}
			else
				base.InternalInsertBefore(Parent, ChildRef, Child);
		}


		/// <summary>
		/// Insert counterpart of the custom-element append. It builds the element with SaveToXML at
		/// the raised level and returns null early, without calling the handler, when nothing was
		/// built. The built element is placed before ChildRef, with StartData in front of it.
		/// </summary>
		protected internal override SBXMLCore.TElXMLDOMElement InternalInsertBefore(SBXMLCore.TElXMLDOMElement Parent, SBXMLCore.TElXMLDOMNode ChildRef, SBXMLCore.TElXMLCustomElement Child, SBXMLCore.TElXMLDOMDocument Document)
		{
			SBXMLCore.TElXMLDOMElement Result;
			if (FOnFormatElement != null)
			{
			  string OldPath;
				string StartData = SBXMLDefs.__Global.EmptyXMLString;
				string EndData = SBXMLDefs.__Global.EmptyXMLString;
				OldPath = FPath;
				try
				{
					// Unlike the matching append overload, this one extends the path even when
					// Parent is null, giving a trailing "/" segment.
					FPath = FPath + "/" + GetElementName(Parent);
					FLevel++;
					try
					{
						Result = Child.SaveToXML(Document, this);
					  //DBG
					  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					  {
					    if (Result != null)
					      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
					        "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Child: " + Result.NodeName);
					    if (ChildRef != null)
					      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
					        "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "ChildRef: " + ChildRef.NodeName);
					    if (Parent != null)
					      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
					        "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Parent: " + Parent.NodeName);
					    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
					      "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Path: " + FPath);
					    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "XML",
					      "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Level: " + SBStrUtils.__Global.IntToStr(Level));
					  } //~DBG
					  if (Result == null)
							return Result;
						FOnFormatElement(this, Result, FLevel, FPath, ref StartData, ref EndData);
					}
					finally
					{
						FPath = OldPath;
						FLevel--;
					}
					if (Parent != null)
					{
						if (StartData != null && (StartData.Length) > 0)
							SBXMLUtils.__Global.InsertTextBeforeXMLElement(StartData, Parent, ChildRef);
						Parent.InsertBefore(Result, ChildRef);
					}
					if (EndData != null && (EndData.Length) > 0)
						SBXMLUtils.__Global.AddTextToXMLElement(EndData, Result);
				}
				finally
				{ //try
        	SBUtils.__Global.ReleaseString(ref StartData);
        	SBUtils.__Global.ReleaseString(ref EndData);
        	SBUtils.__Global.ReleaseString(ref OldPath);
				} //FINALLY
			}
			else
				Result = base.InternalInsertBefore(Parent, ChildRef, Child, Document);
			return Result;
		}

		/// <summary>
		/// Resets the depth and path, for example before a new document is formatted.
		/// </summary>
		protected internal override void InternalClear()
		{
			FLevel = 0;
			FPath = SBXMLDefs.__Global.EmptyXMLString;
		}

		/// <summary>
		/// Steps one level deeper for callers that walk the tree themselves. A null element raises
		/// the level but adds no path segment.
		/// </summary>
		protected internal override void InternalPush(SBXMLCore.TElXMLDOMElement Element)
		{
			FLevel++;
			if (Element != null)
				FPath = FPath + "/" + GetElementName(Element);
		}

		/// <summary>
		/// Steps one level back and removes the last path segment by cutting at the last '/'. For
		/// "/ds:Signature/ds:SignedInfo" the '/' at index 13 is found, leaving "/ds:Signature". A
		/// path with no '/' becomes empty, and an empty or null path also stays empty.
		/// </summary>
		protected internal override void InternalPop()
		{
			FLevel--;
			int i;
			i = ((FPath == null) ? 0 : FPath.Length) - 1;
			while ((i >= 0) && (FPath[i] != '/'))
				i--;
			if (i >= 0)
				FPath = SBStrUtils.__Global.StringSubstring(FPath, 0, i - 0);
			else
				FPath = "";
		}

		/// <summary>
		/// A new formatter starts at the top, with depth 0 and an empty path.
		/// </summary>
		public TElXMLFormatter()
		{
			FPath = SBXMLDefs.__Global.EmptyXMLString;
			FLevel = 0;
		}

		/// <summary>
		/// FPath is released before the base class is destroyed.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FPath);
			base.Destroy();
		}

		public /* property */ TSBXMLFormatElementEvent OnFormatElement { get { return FOnFormatElement; } set { FOnFormatElement = value; } }
		public /* property */ TSBXMLFormatTextEvent OnFormatText { get { return FOnFormatText; } set { FOnFormatText = value; } }
		/// <summary>
		/// Public setters let a caller set the starting depth and path, for example when only part
		/// of a tree is being built.
		/// </summary>
		public /* property */ int Level { get { return FLevel; } set { FLevel = value; } }
		public /* property */ string Path { get { return FPath; } set { FPath = value; } }
	}

}
