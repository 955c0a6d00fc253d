/*
 * Holds a SAML Advice element as a list of assertion-type children plus a separate Others list,
 * and moves it to and from an XML DOM. LoadFromXML clears the current state, then builds one
 * assertion object per recognised child and loads it. SaveToXML goes the other way and writes only
 * the assertion list under a new Advice element. Cleanup passes every held entry to FreeAndNil and
 * empties both lists. Clear and Destroy both run Cleanup before handing on to the base class. A
 * small typed collection of IdentifierElement items follows in the Core namespace.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Core;


namespace SBXMLSAMLCore
{
	  /// <summary>
	  /// This class represents a SAML Advice element.
	  /// </summary>
	  public class TElSAMLAdviceElement : TElSAMLElement
	  {
		    /// <summary>
		    /// Entries are added by LoadFromXML and AddAssertion, and each is passed to FreeAndNil
		    /// by Cleanup.
		    /// </summary>
		    protected internal SBLists.ArrayList FAssertions;

		    /// <summary>
		    /// Exposed through Others and freed by Cleanup, but LoadFromXML never adds to it and
		    /// SaveToXML never writes it.
		    /// </summary>
		    protected internal SBLists.ArrayList FOthers;

		    internal void Cleanup()
		    {
			      TElSAMLAssertionType One;
			      object Two;
			      int i;
			      int stop;
			      // Counted loop over the list: with Count 3, stop becomes 2, then 3, and i takes
			      // 0, 1 and 2. With an empty list the body is skipped.
			      stop = FAssertions.Count - 1;
			      i = 0;
			      if (i <= stop)
			      {
				        stop++;
				        do
				        {
					          One = FAssertions[i] as TElSAMLAssertionType;
					          object tempObj = One;
					          SBUtils.__Global.FreeAndNil(ref tempObj);
					          One = (TElSAMLAssertionType)tempObj;
					          i++;
				        } while(i != stop);
			      }
        
			      stop = FOthers.Count - 1;
			      i = 0;
			      if (i <= stop)
			      {
				        stop++;
				        do
				        {
					          Two = FOthers[i];
					          object tempObj2 = Two;
					          SBUtils.__Global.FreeAndNil(ref tempObj2);
					          Two = (object)tempObj2;
					          i++;
				        } while(i != stop);
			      }
        
			      // The lists are emptied only after every entry has been handed to FreeAndNil.
			      FAssertions.Clear();
			      FOthers.Clear();
		    }

		    protected internal TElSAMLAssertionType GetAssertion(int Index)
		    {
			      TElSAMLAssertionType result;
			      // An out-of-range index gives null rather than throwing.
			      if ((Index >= 0) && (Index < FAssertions.Count))
			      {
				        result = FAssertions[Index] as TElSAMLAssertionType;
			      }
			      else
			      {
				        result = null;
			      }
			      return result;
		    }

		    protected internal int GetAssertionCount()
		    {
			      int result;
			      result = FAssertions.Count;
			      return result;
		    }

		    public TElSAMLAdviceElement()
		    {
			      FAssertions = new SBLists.ArrayList();
			      FOthers = new SBLists.ArrayList();
		    }

		    public override void Destroy()
		    {
			      // Cleanup reads both lists, so it must run before they are freed.
			      Cleanup();
			      object tempObj = FAssertions;
			      SBUtils.__Global.FreeAndNil(ref tempObj);
			      FAssertions = (SBLists.ArrayList)tempObj;
			      object tempObj2 = FOthers;
			      SBUtils.__Global.FreeAndNil(ref tempObj2);
			      FOthers = (SBLists.ArrayList)tempObj2;
			      base.Destroy();
		    }

		    public override void Clear()
		    {
			      Cleanup();
			      base.Clear();
		    }

		    public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		    {
			      // Tracing runs only when a dumper exists and its level is not ddlNone.
			      if ((SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)) && (Element != null))
			      {
				        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAdviceElement", "LoadFromXML", "Element: " + Element.InnerXML);
			      }
			      if (Element == null)
			      {
				        throw new EElSAMLError(725003, "No XML element available.");
			      }
			      if (Element.LocalName != "Advice")
			      {
				        throw new EElSAMLError(725009, "Invalid XML element.");
			      }
			      // Earlier content is freed first, so a second load replaces the assertions
			      // instead of adding to them.
			      Clear();
			      FXMLElement = Element;
			      // Children that are not elements, or that lie outside the SAML 2.0 assertion
			      // namespace, are skipped.
			      for (SBXMLCore.TElXMLDOMNode x = Element.FirstChild; x != null; x = x.NextSibling)
			      {
				        if ((x is SBXMLCore.TElXMLDOMElement) && (x.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion"))
				        {
					          TElSAMLAssertionType a;
					          if (x.LocalName == "AssertionIDRef")
					          {
						            a = new TElSAMLAssertionIDRefElement();
					          }
					          else if (x.LocalName == "AssertionURIRef")
					          {
						            a = new TElSAMLAssertionURIRefElement();
					          }
					          else if (x.LocalName == "Assertion")
					          {
						            a = new TElSAMLAssertionElement();
					          }
					          else if (x.LocalName == "EncryptedAssertion")
					          {
						            a = new TElSAMLEncryptedAssertionElement();
					          }
					          else
					          {
						            // Any other local name in that namespace throws. Assertions
						            // already loaded from earlier siblings stay in the list.
						            throw new EElSAMLError(725009, "Invalid XML element.");
					          }
					          a.LoadFromXML(x as SBXMLCore.TElXMLDOMElement);
					          FAssertions.Add(a);
				        }
			      }
		    }

		    public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		    {
			      if ((SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)) && (Document != null))
			      {
				        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAdviceElement", "SaveToXML", "Document: " + Document.InnerXML);
			      }
			      SBXMLCore.TElXMLDOMElement el;
			      int i;
			      SBXMLCore.TElXMLDOMElement result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Advice", FCustomPrefix);
			      int stop = FAssertions.Count - 1;
			      i = 0;
			      if (i <= stop)
			      {
				        stop++;
				        do
				        {
					          (FAssertions[i] as TElSAMLAssertionType).CustomPrefix = FCustomPrefix;
					          // Each child's CustomPrefix is overwritten with this element's
					          // prefix before it is saved, so children always share the Advice
					          // prefix.
					          el = ((TElSAMLElement)(FAssertions[i] as TElSAMLAssertionType)).SaveToXML(Document, Formatter);
					          result.AppendChild(el);
					          i++;
				        } while(i != stop);
			      }
			      if ((SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)) && (result != null))
			      {
				        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAdviceElement", "SaveToXML", "Result: " + result.InnerXML);
			      }
			      return result;
		    }

		    public int AddAssertion(TElSAMLAssertionType Assertion)
		    {
			      // Returns whatever the list's Add returns.
			      int result = FAssertions.Add(Assertion);
			      return result;
		    }

		    public void RemoveAssertion(int Index)
		    {
			      // An out-of-range index is ignored. The entry is only removed from the list and
			      // is not passed to FreeAndNil as Cleanup would do.
			      if ((Index >= 0) && (Index < FAssertions.Count))
			      {
				        FAssertions.RemoveAt(Index);
			      }
		    }

		    public SBLists.ArrayList Others
		    {
			      get { return FOthers; }
		    }

		    [System.Runtime.CompilerServices.IndexerName("Assertions")]
		    public TElSAMLAssertionType this[int Index]
		    {
			      get { return GetAssertion(Index); }
		    }

		    public int AssertionCount
		    {
			      get { return GetAssertionCount(); }
		    }
	  }

}


namespace Core
{
	/// <summary>
	/// Narrows ObjectCollection so its items and cloned instances are IdentifierElement and
	/// ItemCollection.
	/// </summary>
	public class ItemCollection : ObjectCollection, System.Collections.IList
	{

		[System.Runtime.CompilerServices.IndexerName("Items")]
		new public IdentifierElement this[int index]
		{
			get { return GetTypedItem(index); }
		}

		public IdentifierElement GetTypedItem(int index)
		{
			ItemCollection collection = this;
			// The cast throws InvalidCastException if the stored item is not an IdentifierElement.
			IdentifierElement item = (IdentifierElement)collection.GetItem(index);
			return item;
		}

		/// <summary>
		/// Lets the base class create a copy of the right derived type.
		/// </summary>
		override public ObjectCollection CreateInstance()
		{
			ObjectCollection result = new ItemCollection();
			return result;
		}

		/// <summary>
		/// Lets the base class create new items as IdentifierElement.
		/// </summary>
		override public CloneableItem CreateItem()
		{
			CloneableItem result = new IdentifierElement();
			return result;
		}

		public ItemCollection()
		{
		}

		override public void DisposeManaged()
		{
			base.DisposeManaged();
		}

		override public void CopyFrom(ObjectCollection source)
		{
			// Calls ValueUtilities.ThrowInvalidObjectType for any source that is not an
			// ItemCollection, before the base copy runs.
			if (!(source is ItemCollection))
				ValueUtilities.ThrowInvalidObjectType();
			base.CopyFrom(source);
		}
	}
}
